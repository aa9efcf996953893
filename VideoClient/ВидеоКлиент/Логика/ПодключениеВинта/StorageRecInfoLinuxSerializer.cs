/*
 * Fills a StorageRecInfoLinux with placeholder objects for cameras, contacts, controllers, loop
 * groups, loops and pins, read from a settings tree through a ServerRegistryScanner.
 * DeserializeVideo and DeserializeHW move the scanner to the "video" or "hw" section and pass each
 * known child section to a reader, skipping unknown elements. deserializeGroup does the shared
 * work: each child named like "[n]" becomes a placeholder that a delegate builds for index n,
 * named from its caption, while indices outside the section's fixed range are skipped. After
 * reading, gaps in the camera and contact indices are filled with new placeholders up to a limit.
 */
using System;
using System.Collections;
using System.Linq;
using Domination.Net;
using commonUtils;
using ВидеоКлиент.Imp;
using vi;
using ВидеоКлиент.Imp.Hardware;
using System.Collections.Generic;

namespace ВидеоКлиент.Логика.ПодключениеВинта
{
    public class StorageRecInfoLinuxSerializer
    {
        /// <summary>
        /// Builds the placeholder for index src, so deserializeGroup can create cameras, contacts,
        /// pins or loops without knowing which; extra data such as host or controller address is
        /// bound in by whoever supplies the delegate.
        /// </summary>
        public delegate IЗаглушка new_ЗаглушкаDelegate(int src);

        #region Индексы

        /// <summary>
        /// Inclusive upper bounds for the "[n]" indices accepted in each section; cameras may use 0
        /// to 15, so "[16]" is skipped. The contact bound also sets how far contacts are padded, to
        /// four contacts, 0 to 3.
        /// </summary>
        private const int МаксимальноВозможныйИндексКамеры = 15;
        private const int МаксимальноВозможныйИндексКонтакта = 3;
        private const int МаксимальноВозможныйИндексКонтроллёра = 255;
        private const int МаксимальноВозможныйИндексInPin = 6;
        private const int МаксимальноВозможныйИндексOutPin = 7;
        private const int МаксимальноВозможныйИндексГруппыШлейфов = 2;
        private const int МаксимальноВозможныйИндексШлейфа = 23;

        #endregion

        private PathString host;
        private StorageRecInfoLinux info;

        #region Свойства

        public StorageRecInfoLinux Info
        {
            get { return info; }
        }

        #endregion

        #region Конструкторы

        public StorageRecInfoLinuxSerializer(PathString host, StorageRecInfoLinux info)
        {
            this.host = host;
            this.info = info;
        }

        #endregion

        #region Видео


        
        
        /// <summary>
        /// Requires a "video" element, then reads forward to the first "input" element, which holds
        /// the cameras, skipping anything before it. Only that first "input" is read before
        /// returning. Throws if there is no "video" element or no "input" inside the rest of the
        /// input.
        /// </summary>
        public void DeserializeVideo(ServerRegistryScanner scanner)
        {
            if (!scanner.MoveToElement("video"))
                throw new Exception("Неверный формат файла настроек");
            while (scanner.Read())
            {
                if (scanner.ElementType == ServerRegistryScanner.ElementTypes.Element)
                {
                    if (scanner.ElementName != "input")
                        scanner.Skip();
                    else
                    {
                        deserializeGroup(info.Камеры, new_ВидеоЗаглушка, "input", scanner, МаксимальноВозможныйИндексКамеры);
                        // Cameras are padded only up to the highest camera index actually read,
                        // not to the fixed bound: reading cameras 0 and 3 adds 1 and 2, and
                        // reading none leaves max at -1 so nothing is added.
                        int max = -1;
                        foreach (ВидеоЗаглушка камера in info.Камеры)
                            max = Math.Max(max, камера.ПорядковыйНомер);
                        добавитьОтсутствующиеЗаглушки(info.Камеры, new_ВидеоЗаглушка, max);
                        return;
                    }
                }
            }
            throw new Exception("Нет информации о камерах.");
        }

        private IЗаглушка new_ВидеоЗаглушка(int src)
        {
            return new ВидеоЗаглушка((Host)host, src);
        }

        #endregion

        #region Контакты и Устройства


        /// <summary>
        /// Unlike DeserializeVideo this does not stop at the section's end; it reads until the
        /// scanner has no more elements. "contacts" holds the contact list and "com1" the
        /// controllers, and each is read as often as it appears.
        /// </summary>
        public void DeserializeHW(ServerRegistryScanner scanner)
        {
            if (!scanner.MoveToElement("hw"))
                throw new Exception("Неверный формат файла настроек");
            while (scanner.Read())
            {
                if (scanner.ElementType == ServerRegistryScanner.ElementTypes.Element)
                {
                    if (scanner.ElementName == "contacts")
                        deserializeContacts(scanner);
                    else if (scanner.ElementName == "com1")
                        deserializeDevices(scanner);
                    else
                        scanner.Skip();
                }
            }
        }

        /// <summary>
        /// Reads children until the end element named groupName, or until input runs out. It
        /// appends one placeholder per in-range "[n]" child to group, keeping duplicates, and
        /// returns the quote-stripped value of a direct "caption" child, or null when there is
        /// none.
        /// </summary>
        private static string deserializeGroup(ArrayList group, new_ЗаглушкаDelegate new_Заглушка, string groupName, ServerRegistryScanner scanner, int максимальноВозможныйИндекс)
        {
            string caption = null;
            while (scanner.Read())
            {
                if (scanner.ElementType == ServerRegistryScanner.ElementTypes.Element)
                {
                    string elementName = scanner.ElementName;
                    if (!elementName.StartsWith("["))
                    {
                        if (elementName == "caption")
                            caption = scanner.ElementValue.Trim(new char[] { '\"' });
                        scanner.Skip();
                    }
                    else
                    {
                        int src = parseIndex(elementName);
                        if (src < 0 || src > максимальноВозможныйИндекс)
                            scanner.Skip();
                        else
                        {
                            // The name comes from the child's caption or its nested "text". The
                            // scanner must then reach the child's end element, otherwise the file
                            // is treated as malformed.
                            IЗаглушка заглушка = new_Заглушка(src);
                            заглушка.Имя = readCaptionTextOrCaption(scanner);
                            group.Add(заглушка);
                            if (!scanner.MoveToEndElement(elementName))
                                throw new Exception("Неверный формат файла настроек");
                        }
                    }
                }
                else if (scanner.ElementType == ServerRegistryScanner.ElementTypes.EndElement && scanner.ElementName == groupName)
                    break;
            }
            return caption;
        }

        private void deserializeContacts(ServerRegistryScanner scanner)
        {
            // The fixed bound is passed here rather than the highest index read, so contacts are
            // always padded to indices 0 to 3 even when the file lists fewer.
            deserializeGroup(info.Контакты, new_КонтактЗаглушка, "contacts", scanner, МаксимальноВозможныйИндексКонтакта);
            добавитьОтсутствующиеЗаглушки(info.Контакты, new_КонтактЗаглушка, МаксимальноВозможныйИндексКонтакта);
        }

        private IЗаглушка new_КонтактЗаглушка(int src)
        {
            return new КонтактЗаглушка((Host)host, src);
        }

        /// <summary>
        /// Each "[addr]" child with addr from 0 to 255 is one controller. Its "type", "caption",
        /// "in", "out" and "[g]" children are collected first, and the controller is stored only if
        /// its type was recognised.
        /// </summary>
        private void deserializeDevices(ServerRegistryScanner scanner)
        {
            while (scanner.Read())
            {
                if (scanner.ElementType == ServerRegistryScanner.ElementTypes.Element)
                {
                    string elementName = scanner.ElementName;
                    if (!elementName.StartsWith("["))
                    {
                        scanner.Skip();
                        continue;
                    }
                    int addr = parseIndex(elementName);
                    if (addr < 0 || addr > МаксимальноВозможныйИндексКонтроллёра)
                    {
                        scanner.Skip();
                        continue;
                    }
                    // Collected for one controller. pins receives in-pins, out-pins and the loops
                    // of every loop group alike; groupsShlafes receives the loop group
                    // placeholders.
                    IЗаглушка заглушка = null;
                    ArrayList pins = new ArrayList();
                    ArrayList groupsShlafes = new ArrayList();
                    string name = null;
                    while (scanner.Read())
                    {
                        if (scanner.ElementType == ServerRegistryScanner.ElementTypes.Element)
                        {
                            if (scanner.ElementName == "type")
                            {
                                // Values "1" and "2" choose the controller class. Any other value
                                // leaves the inner loop at once, so later children are not read
                                // and the controller is dropped.
                                if (scanner.ElementValue == "1")
                                    заглушка = new ВэрсЗаглушка((Host)host, addr);
                                else if (scanner.ElementValue == "2")
                                    заглушка = new АдамЗаглушка((Host)host, addr);
                                else
                                    break;
                                continue;
                            }
                            if (scanner.ElementName == "caption")
                            {
                                name = scanner.ElementValue.Trim(new char[] { '\"' });
                                continue;
                            }
                            if (scanner.ElementName == "out")
                            {
                                ЗаглушкаFactory f = new ЗаглушкаFactory(host, addr);
                                // The factory is bound to this controller's address so a
                                // one-argument delegate can still build per-controller
                                // placeholders.
                                deserializeGroup(pins, f.new_OutPinЗаглушка, "out", scanner, МаксимальноВозможныйИндексOutPin);
                                continue;
                            }
                            if (scanner.ElementName == "in")
                            {
                                ЗаглушкаFactory f = new ЗаглушкаFactory(host, addr);
                                deserializeGroup(pins, f.new_InPinЗаглушка, "in", scanner, МаксимальноВозможныйИндексInPin);
                                continue;
                            }
                            if (scanner.ElementName.StartsWith("["))
                            {
                                deserializeShlafesGroups(groupsShlafes, pins, scanner, addr);
                                continue;
                            }
                            scanner.Skip();
                            continue;
                        }
                        if (scanner.ElementType == ServerRegistryScanner.ElementTypes.EndElement && scanner.ElementName == elementName)
                            break;
                    }
                    // The target lists depend on the type. For type "1" the groups go to
                    // ГруппыШлейфов and everything in pins goes to Шлейфы. For type "2" pins go to
                    // Pins and the groups are not kept.
                    if (заглушка != null)
                    {
                        заглушка.Имя = name;
                        info.Контролёры.Add(заглушка);
                        if (заглушка is ВэрсЗаглушка)
                        {
                            info.ГруппыШлейфов.AddRange(groupsShlafes);
                            info.Шлейфы.AddRange(pins);
                        }
                        else if (заглушка is АдамЗаглушка)
                            info.Pins.AddRange(pins);
                    }
                    // After the inner loop the scanner must still find the controller's end
                    // element, else the file is treated as malformed.
                    if (!scanner.MoveToEndElement(elementName))
                        throw new Exception("Неверный формат файла настроек");
                }
                else if (scanner.ElementType == ServerRegistryScanner.ElementTypes.EndElement && scanner.ElementName == "com1")
                    break;
            }
        }

        /// <summary>
        /// Reads one "[g]" loop group of the controller at addr, skipping the whole group when g is
        /// outside 0 to 2. Its loops, 0 to 23, are appended to the shared шлейфы list, and the
        /// group's own caption becomes its name.
        /// </summary>
        private void deserializeShlafesGroups(ArrayList группыШлейфов, ArrayList шлейфы, ServerRegistryScanner scanner, int addr)
        {
            string groupName = scanner.ElementName;
            int id = parseIndex(scanner.ElementName);
            if (id < 0 || id > МаксимальноВозможныйИндексГруппыШлейфов)
            {
                scanner.Skip();
                return;
            }
            IЗаглушка группа = new ГруппаШлейфовЗаглушка(host, addr, id);
            ЗаглушкаFactory f = new ЗаглушкаFactory(host, addr);
            группа.Имя = deserializeGroup(шлейфы, f.new_ШлейфЗаглушка, groupName, scanner, МаксимальноВозможныйИндексШлейфа);
            группыШлейфов.Add(группа);
            if (!scanner.MoveToEndElement(groupName))
                throw new Exception("Неверный формат файла настроек");
        }

        /// <summary>
        /// Holds the host and a controller address so its methods fit new_ЗаглушкаDelegate, which
        /// passes only the pin or loop index.
        /// </summary>
        private class ЗаглушкаFactory
        {
            private PathString host;
            private int addr;

            public ЗаглушкаFactory(PathString host, int addr)
            {
                this.host = host;
                this.addr = addr;
            }

            public IЗаглушка new_InPinЗаглушка(int src)
            {
                return new InPinЗаглушка((Host)host, addr, src);
            }

            public IЗаглушка new_OutPinЗаглушка(int src)
            {
                return new OutPinЗаглушка((Host)host, addr, src);
            }

            public IЗаглушка new_ШлейфЗаглушка(int src)
            {
                return new ШлейфЗаглушка((Host)host, addr, src);
            }
        }

        private class СортировщикЗаглушекПоИндексу : IComparer
        {
            public int Compare(object x, object y)
            {
                return ((IЗаглушка)x).ПорядковыйНомер.CompareTo(((IЗаглушка)y).ПорядковыйНомер);
            }
        }

        /// <summary>
        /// Sorts the list, then walks positions 0 to the bound. A missing tail is appended; where
        /// the entry at position i has a higher number, a placeholder for i is inserted and the
        /// pass restarts after re-sorting. With numbers 0 and 2 and bound 3, the first pass inserts
        /// 1 and the second appends 3, giving 0,1,2,3. Entries above the bound are kept.
        /// </summary>
        public static void добавитьОтсутствующиеЗаглушки(ArrayList заглушки, new_ЗаглушкаDelegate new_Заглушка, int максимальноВозможныйИндекс)
        {
            bool corrected = false;
            while (!corrected)
            {
                corrected = true;
                заглушки.Sort(new СортировщикЗаглушекПоИндексу());
                for (int i = 0; i <= максимальноВозможныйИндекс; ++i)
                {
                    if (i >= заглушки.Count)
                        заглушки.Add(new_Заглушка(заглушки.Count));
                    else if (((IЗаглушка)заглушки[i]).ПорядковыйНомер > i)
                    {
                        заглушки.Insert(i, new_Заглушка(i));
                        corrected = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// прочитать значение элемента caption или значение элемента text внутри элемента caption
        /// </summary>
        private static string readCaptionTextOrCaption(ServerRegistryScanner scanner)
        {
            // Returns null when no caption is reached; an empty caption or text also ends as null.
            if (!scanner.MoveToElement("caption"))
                return null;
            string title = scanner.ElementValue.Trim(new char[] { '\"' });
            // A nested "text" value overrides the caption's own value; without one, the rest of
            // the caption element is skipped.
            if (!scanner.MoveToElement("text"))
                scanner.Skip();
            else
                title = scanner.ElementValue.Trim(new char[] { '\"' });
            return title == string.Empty ? null : title;
        }

        /// <summary>
        /// Strips the brackets and parses the number, so "[12]" gives 12. A non-numeric index such
        /// as "[x]" makes int.Parse throw, and no caller catches it.
        /// </summary>
        private static int parseIndex(string value)
        {
            return int.Parse(value.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }));
        }

        #endregion
    }
}
