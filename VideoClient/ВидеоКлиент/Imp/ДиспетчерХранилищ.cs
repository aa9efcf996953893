/*
 * Keeps the registry of connected storages, keyed by host, and guards it with a reader-writer
 * lock. Connecting goes through подключить, which picks a disk or a folder storage by the runtime
 * type of the source. It then either logs that the storage is already connected or hands a new
 * storage to подключение. That method registers the storage, runs the shared connect callback,
 * builds its display, places it in the tree and initialises it. Lookups, snapshots and the bulk
 * shutdown and removal all take the same lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Domination.Net;
using commonUtils;
using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Editors;
using ВидеоКлиент.utils.Convertors;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Collections.Generic;
using RaltefenLocker = vi.NamedReaderWriterLock;
using vi;

namespace ВидеоКлиент.Imp
{
        public class ДиспетчерХранилищ
        {
                /// <summary>
                /// Guards СписокХранилищ: reads take ReadLock and changes take WriteLock.
                /// </summary>
                private readonly RaltefenLocker SyncRoot = new RaltefenLocker("ДиспетчерХранилищ.SyncRoot", false);
                /// <summary>
                /// Holds one storage per host key; a later registration under an equal key replaces
                /// the earlier one.
                /// </summary>
                private readonly Dictionary<Host, Хранилище> СписокХранилищ = new Dictionary<Host, Хранилище>();
                private IФабрикаОтображений фабрикаОтображений;
                /// <summary>
                /// Callback run for each newly connected storage before its display is created.
                /// </summary>
                private ДействиеСХранилищемHandler общиеДействияПриПодключенииХранилищ;
                private СистемныеОбъекты системныеОбъекты;

                public ДиспетчерХранилищ(IФабрикаОтображений фабрикаОтображений, СистемныеОбъекты системныеОбъекты,
                                                                 ДействиеСХранилищемHandler общиеДействияПриПодключенииХранилищ)
                {
                        this.фабрикаОтображений = фабрикаОтображений;
                        this.системныеОбъекты = системныеОбъекты;
                        this.общиеДействияПриПодключенииХранилищ = общиеДействияПриПодключенииХранилищ;
                }

                public Винт найтиВинт(uint номерУстройства)
                {
                        // Builds the lookup key from the device number alone. An entry found under
                        // it that is not a Винт also yields null.
                        HddDescription path = new HddDescription(номерУстройства);
                        using (ReadLock.Lock(SyncRoot))
                        {
                                Хранилище результат;

                                if (СписокХранилищ.TryGetValue(path, out результат))
                                {
                                        return результат as Винт;
                                }
                                return null;
                        }
                }

                public void подключитьВинт(HddDescription hdd)
                {
                        Винт винт = найтиВинт(hdd.Index);

                        if (винт != null)
                        {
                                // A duplicate connection is not an error: it is logged as a
                                // warning event carrying the existing disk's marker, and nothing
                                // else changes.
                                var сообщЕшка = string.Format(Сообщение.ХранилищеУжеПодключёно, hdd);
                                системныеОбъекты.logSystem.log_добавитьСобытие(
                                        new Событие(сообщЕшка, ТипСобытияEnum.Внимание, винт.Маркер, null));
                        }
                        else
                        {
                                подключение(new Винт(hdd, системныеОбъекты));
                        }
                }

                public void подключить(FileSystemSource path)
                {
                        HddDescription драйв = path as HddDescription;
                        PathString папка = path as PathString;

                        // Sources that are neither HddDescription nor PathString fall through both
                        // branches and are ignored.
                        if (драйв != null)
                        {
                                подключитьВинт(драйв);
                        }
                        else if (папка != null)
                        {
                                подключитьХранилище(папка);
                        }
                }

                public void подключитьХранилище(PathString path)
                {
                        Хранилище винт = Найти(path);

                        if (винт != null)
                        {
                                var сообщЕшка = string.Format(Сообщение.ХранилищеУжеПодключёно, path);
                                системныеОбъекты.logSystem.log_добавитьСобытие(
                                        new Событие(сообщЕшка, ТипСобытияEnum.Внимание, винт.Маркер, null));
                        }
                        else
                        {
                                подключение(new ХранилищеИзПапки(path, системныеОбъекты));
                        }
                }

                private void подключение(Хранилище хранилище)
                {
                        // Only the registry update happens under the write lock; the callback,
                        // display, tree and Init steps below run after it is released.
                        using (WriteLock.Lock(SyncRoot))
                        {
                                СписокХранилищ[хранилище.Host] = хранилище;
                        }
                        общиеДействияПриПодключенииХранилищ(хранилище);
                        фабрикаОтображений.создатьОтображение(хранилище);
                        // A null parent places the storage at the top level of the tree.
                        фабрикаОтображений.добавитьОбъектВДерево(null, хранилище);
                        // Init comes last, after the storage is registered, displayed and placed
                        // in the tree.
                        хранилище.Init();
                }

                /// <summary>
                /// Удаляем хранилище из списка хранилищ
                /// </summary>
                public void удалить(Хранилище хранилище)
                {
                        using (WriteLock.Lock(SyncRoot))
                        {
                                // Removes only the registry entry; unlike УдалитьВсех, Done is not
                                // called here.
                                СписокХранилищ.Remove(хранилище.Host);
                        }
                }

                public void ВыключитьВсех()
                {
                        using (ReadLock.Lock(SyncRoot))
                        {
                                // Runs under the read lock, so the registry cannot change while
                                // each storage stops record viewing.
                                foreach (var хран in СписокХранилищ.Values)
                                {
                                        хран.выключитьПросмотрЗаписи();
                                }
                        }
                }

                public void УдалитьВсех()
                {
                        using (WriteLock.Lock(SyncRoot))
                        {
                                foreach (var хран in СписокХранилищ.Values)
                                {
                                        // Each storage is shut down with Done before the registry
                                        // is emptied, all under one write lock.
                                        хран.Done();
                                }
                                СписокХранилищ.Clear();
                        }
                }

                public Хранилище Найти(FileSystemSource путь)
                {
                        // Null or empty paths return null without taking the lock.
                        if (путь == null || путь.IsEmpty)
                        {
                                return null;
                        }
                        using (ReadLock.Lock(SyncRoot))
                        {
                                Хранилище хранилище;
                                if (СписокХранилищ.TryGetValue(путь, out хранилище))
                                {
                                        return хранилище;
                                }
                                return null;
                        }
                }

                public ICollection все()
                {
                        using (ReadLock.Lock(SyncRoot))
                        {
                                // Returns a copy of the values so callers can iterate after the
                                // lock is released.
                                return new ArrayList(СписокХранилищ.Values);
                        }
                }

                public bool этоПапкаВинта(PathString path)
                {
                        using (ReadLock.Lock(SyncRoot))
                        {
                                foreach (Винт винт in СписокХранилищ.Values.OfType<Винт>())
                                {
                                        // Case-insensitive prefix test of the path against each
                                        // disk's folder; for example, "d:\video\cam1" matches a
                                        // disk folder "D:\Video".
                                        if (path.ToString().ToUpper().StartsWith(винт.Папка.ToString().ToUpper()))
                                        {
                                                return true;
                                        }
                                }
                        }
                        return false;
                }
        }
}
