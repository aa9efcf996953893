/*
 * Saves a snapshot of a video cell as a JPEG file. сделатьСнимок checks the folder and builds a
 * unique file name from the caption and the server or player time. When the cell has no camera or
 * its server has no video client for it, the cell writes the image itself. Otherwise the object
 * registers as the server's image listener and starts a one-shot 250 ms timer. Under SyncRoot,
 * whichever comes first, a matching pkTIMG frame or the timer, stops the timer, removes the
 * listener and sets картинкаСохранена. The frame bytes are written directly, and a timeout or
 * failed write falls back to ячейка.GetImage(fullName, 0).
 */
using System;
using System.IO;
using System.Timers;
using System.Collections;

using packetParser;
using Buffers;
using vi;
using Domination.VideoOutput;
using Connections;
using ВидеоКлиент.Imp;
using Clients;
using Domination.Net;

namespace ВидеоКлиент.Логика {
   public class МеханизмСозданияСнимка : OnImageListener {
      /// <summary>
      /// Time to wait for a frame from the server before falling back to the cell's own image.
      /// </summary>
      private const int TIMEOUT_MS = 250;

      private NamedObject SyncRoot;

      /// <summary>
      /// Set by whichever of OnImage or the timer wins, so the other one returns without writing.
      /// </summary>
      private bool картинкаСохранена;
      private int камера_ПорядковыйНомер;
      private Сервер сервер;
      private String fullName;
      private IVideoCell ячейка;
      private String путьДляСнимков;
      private ILogSystem logSystem;
      private ДиспетчерСерверов диспетчерСерверов;
      private bool вРеальномВремени;
      private DateTime датаВПлеере;
      private TimeSpan времяВПлеере;
      private System.Timers.Timer таймер;

      public МеханизмСозданияСнимка(IVideoCell ячейка, String путьДляСнимков, ILogSystem logSystem, ДиспетчерСерверов диспетчерСерверов, Boolean вРеальномВремени, DateTime датаВПлеере, TimeSpan времяВПлеере) {
         this.ячейка = ячейка;
         this.путьДляСнимков = путьДляСнимков;
         this.logSystem = logSystem;
         this.диспетчерСерверов = диспетчерСерверов;
         this.вРеальномВремени = вРеальномВремени;
         this.датаВПлеере = датаВПлеере;
         this.времяВПлеере = времяВПлеере;
         SyncRoot = new NamedObject("МеханизмСозданияСнимка_SycRoot (ячейка = " + ячейка.GetDebugID() + ")");
         камера_ПорядковыйНомер = ячейка.SourceNo;
      }

      public void сделатьСнимок() {
         if (!Directory.Exists(путьДляСнимков)) {
            String сообщение = Сообщение.ПутьДляСнимковНеЗадан;
            logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.Ошибка));
             return;
         }

         String imageFileName = построитьИмяДляСнимка(ячейка);
         if (imageFileName == null) {
            String сообщение = "Не удалось построить имя для файла со снимком.";
            logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.Предупреждение));
             return;
         }
         // Example: for name "Вход" the file is "Вход" plus the extension; if that exists the loop
         // tries "Вход_0", then "Вход_1", and so on until a free name is found.
         fullName = путьДляСнимков + Path.DirectorySeparatorChar + imageFileName + StringConsts.jpg_extension;

         Int32 count = 0;
         while (File.Exists(fullName)) {
            fullName = путьДляСнимков + Path.DirectorySeparatorChar + imageFileName + "_" + (count++) + StringConsts.jpg_extension;
         }

         Видеовход камера = ячейка.Tag as Видеовход;
         if (камера == null) {
             ячейка.GetImage(fullName, 2000);
             return;
         }
         if (камера.Сервер.найтиВидеоКлиента(камера.ПорядковыйНомер) == null) {
             ячейка.GetImage(fullName, 2000);
             return;
         }
         this.сервер = камера.Сервер;
         таймер = new System.Timers.Timer(TIMEOUT_MS);
         таймер.AutoReset = false;
         таймер.Elapsed += таймер_Elapsed;
         картинкаСохранена = false;
         // Registration and timer start happen under the lock, so a frame that arrives at once
         // cannot run OnImage's cleanup before the timer is running.
         using (TimedLock.Lock(SyncRoot)) {
            сервер.setOnImageListener(this);
            таймер.Start();
         }
         // For cameras that send frames only on request, a single frame is asked for so one can
         // arrive within the timeout.
         if (камера.ПолучатьКадрыПоЗапросу) {
            камера.ЗапроситьОтдельныйКадр();
         }
      }

      void таймер_Elapsed(object sender, ElapsedEventArgs e) {
         using (TimedLock.Lock(SyncRoot)) {
            if (картинкаСохранена) {
               return;
            }
            таймер.Stop();
            таймер.Elapsed -= таймер_Elapsed;
            сервер.removeOnImageListener(this);
            картинкаСохранена = true;
         }
         // The fallback runs outside the lock, after the listener is removed.
         ячейка.GetImage(fullName, 0);
      }

      public void OnImage(TClient sender, TBuffer buffer) {
         // Only full image packets from this cell's source number count; anything else is ignored
         // and the listener stays registered.
         if (buffer.PacketType == EPacketType.pkTIMG && buffer.ImageHeader.source == камера_ПорядковыйНомер) {
             using (TimedLock.Lock(SyncRoot)) {
                 if (картинкаСохранена) {
                     return;
                 }
                 таймер.Stop();
                 таймер.Elapsed -= таймер_Elapsed;
                 сервер.removeOnImageListener(this);
                 картинкаСохранена = true;
             }
             if (!save(buffer)) {
                ячейка.GetImage(fullName, 0);
            }
         }
      }

      /// <summary>
      /// Writes DataSize bytes of the buffer, overwriting any file of that name. A failure is
      /// logged as a warning and returns false, so the caller falls back to the cell's image.
      /// </summary>
      private Boolean save(TBuffer buffer) {
         try {
			 using (FileStream fs = new FileStream(fullName, FileMode.Create)) {
               fs.Write(buffer.buffer, 0, buffer.DataSize);
            }
         } catch (Exception e) {
            String сообщение = "Ошибка сохранения снимка в файл \"" + fullName + "\" : " + e.Message;
            logSystem.log_добавитьСобытие(new Событие(сообщение, ТипСобытияEnum.Предупреждение));
             return false;
         }
         return true;
      }

      /// <summary>
      /// Without a caption the name is StringConsts.Камера plus the source number. With one,
      /// invalid path characters and volume and directory separators become '_', so "Двор/Север"
      /// becomes "Двор_Север". A time suffix is added from the connected server's clock when live,
      /// or from the player's date plus time offset. No suffix is added when the server is not
      /// found.
      /// </summary>
      private String построитьИмяДляСнимка(IVideoCell ячейка) {
         String имяДляСнимка = ячейка.Caption;
         if (имяДляСнимка == null) {
            имяДляСнимка = StringConsts.Камера + " " + ячейка.SourceNo;
         } else {
            ArrayList invalidChars = new ArrayList(Path.GetInvalidPathChars());
            invalidChars.Add(Path.VolumeSeparatorChar);
            invalidChars.Add(Path.DirectorySeparatorChar);
            invalidChars.Add(Path.AltDirectorySeparatorChar);
            char[] name_chars = new Char[имяДляСнимка.Length];
            имяДляСнимка.CopyTo(0, name_chars, 0, name_chars.Length);
            for (int i = 0; i < name_chars.Length; i++) {
               if (invalidChars.Contains(name_chars[i])) {
                  name_chars[i] = '_';
               }
            }
            имяДляСнимка = new String(name_chars);
         }
         DateTime? текущееВремя = default(DateTime?);
         if (вРеальномВремени) {
            NetAddress address = ячейка.Host as NetAddress;
            if (address != null) {
               var server = диспетчерСерверов.найти(address, СостоянияСерверов.Подключённый) as IСервер;
               if (server != null) {
                  текущееВремя = server.Now;
               }
            }
         } else {
            текущееВремя = датаВПлеере + времяВПлеере;
         }
         if (текущееВремя.HasValue) {
            имяДляСнимка += " " + текущееВремя.Value.ToString("yyyy-MM-dd HH-mm-ss");
         }
         return имяДляСнимка;
      }
   } // МеханизмСозданияСнимка

}
