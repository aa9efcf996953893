/*
 * Base for configured reactions to signals from a source (Сервер, Видеовход, Шлейф or contact
 * types). Each instance holds source-specific event arguments plus a time-zone mask, and
 * subclasses supply the action and extra XML data. check fires OnEvent only when a manager is set,
 * the mask lies in an enabled time zone at the given moment, and the stored arguments intersect
 * the incoming ones. Deserialize first rebuilds the arguments from the source marker, then reads
 * the mask, the argument data and the subclass data.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Diagnostics;

using commonUtils;

using ВидеоКлиент.utils;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Editors;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Convertors.События;
using ВидеоКлиент.utils.Editors.События;

using vi;

using ListViewEx;

namespace ВидеоКлиент.Imp.События
{
   public abstract class LocalEvent: ListViewEx.IУправлениеИконкой
   {
      private LocalEventArgs аргументыСобытия;

      [TypeConverterAttribute(typeof(NoTitleConvertor))]
      [EditorAttribute(typeof(МаскаВременныхЗонEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public ФлагиВременныхЗон МаскаВременныхЗон
      {
         get { return маскаВременныхЗон; }
         set
         {
            маскаВременныхЗон = value;
         }
      }
      private ФлагиВременныхЗон маскаВременныхЗон;

      /// <summary>
      /// Injected through the write-only property; while it is null, check never fires.
      /// </summary>
      private МенеджерЛокальныхСобытий менеджерЛокальныхСобытий;
      
      [TypeConverterAttribute(typeof(МаркерConverter))]
      [EditorAttribute(typeof(МаркерОбъектаСОповещениемEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public МаркерИсточника МаркерИсточника
      {
         get { return АргументыСобытия.МаркерИсточника; }
         set
         {
            // The getter reads the current arguments' marker, so this compares source types.
            // Switching a Сервер marker to a Шлейф one installs fresh АргументыСобытияДляШлейфа,
            // while a marker of the same type keeps the existing arguments and only updates the
            // marker.
            if (МаркерИсточника.Тип != value.Тип)
            {
               АргументыСобытия = выбратьСоответствующиеИсточникуАргументы(value);
            }
            АргументыСобытия.МаркерИсточника = value;
         }
      }

      public abstract LocalEvent Clone();

      
      public LocalEventArgs АргументыСобытия
      {
         get { return аргументыСобытия; }
         set { аргументыСобытия = value; }
      }

      /// <summary>
      /// Fires OnEvent with the stored arguments, bypassing both the time-zone and intersection
      /// tests; calls to it compile only in DEBUG builds.
      /// </summary>
      [Conditional("DEBUG")]
      public void RaiseEventForDebug(IИсточникСигнала sender)
      {
         OnEvent(sender, АргументыСобытия);
      }
      #region Сериализация

      protected abstract void serialize(XmlSerializeHelper serializeHelper);
      protected abstract void deserialize(XmlDeserializeHelper deserializeHelper);

      #endregion

      public МенеджерЛокальныхСобытий МенеджерЛокальныхСобытий
      {
         set { менеджерЛокальныхСобытий = value; }
      }

      protected LocalEvent(LocalEventArgs аргументыСобытия,
                           ФлагиВременныхЗон маскаВременныхЗон)
      {
         this.аргументыСобытия = аргументыСобытия;
         this.маскаВременныхЗон = маскаВременныхЗон;
      }

      #region ПроверкаИОбработка
      /// <summary>
      /// The incoming arguments, not the stored ones, are passed on to OnEvent.
      /// </summary>
      public void check(IИсточникСигнала sender, LocalEventArgs происходящее, DateTime now)
      {
         if (менеджерЛокальныхСобытий == null ||
             !менеджерЛокальныхСобытий.ВходитВоВключённуюВременнуюЗону(маскаВременныхЗон, now))
            return;
         if (АргументыСобытия.пересекает(происходящее))
         {
             OnEvent(sender, происходящее);
         }
      }

      public bool вызываетсяИсточником(IИсточникСигнала sender)
      {
         // True only for a non-null sender whose marker compares equal to this event's source
         // marker.
         return sender != null && sender.Маркер.CompareTo(МаркерИсточника) == 0;
      }

      protected abstract void OnEvent(IИсточникСигнала sender, LocalEventArgs происходящее);

      /// <summary>
      /// The mask is stored as its unsigned integer text; the marker writes straight into the node,
      /// and subclass data comes last.
      /// </summary>
      public void Serialize(XmlNode node, XmlDocument doc)
      {
         var serializeHelper = new XmlSerializeHelper( node , doc );
         serializeHelper.serialize("TimeZones" , ((uint)МаскаВременныхЗон).ToString());
         МаркерИсточника.serialize( node , doc );
         АргументыСобытия.serialize( serializeHelper);
         serialize( serializeHelper);
      }

      public void Deserialize(XmlNode node)
      {
         // Nodes whose name ends with this tag use the old camera marker layout and always get
         // camera arguments.
         if (node.Name.EndsWith("ЛокСобытиеТревогаНаКамере"))
         {
            var oldImp = АргументыСобытияДляКамеры.deserializeМаркерOldImp( node );
            АргументыСобытия = new АргументыХранимогоСобытияДляКамеры( oldImp );
         }
         else
         {
            var маркер = РасширенныйМаркерИсточника.deserialize( node );
            АргументыСобытия = выбратьСоответствующиеИсточникуАргументы( маркер );
         }
         var deserializeHelper = new XmlDeserializeHelper( node );
         // A missing or unreadable TimeZones value is swallowed, leaving the mask the instance
         // already had.
         try
         {
            МаскаВременныхЗон = (ФлагиВременныхЗон)deserializeHelper.deserializeInt( "TimeZones" );
         }
         catch (Exception)
         {
         }
         АргументыСобытия.deserialize( deserializeHelper );
         deserialize( deserializeHelper );
      }

      /// <summary>
      /// Unknown types yield АргументыСобытияNull instead of null, so АргументыСобытия stays usable
      /// after a type change; the five Con* types share contact arguments.
      /// </summary>
      private LocalEventArgs выбратьСоответствующиеИсточникуАргументы(МаркерИсточника новыйИсточник)
      {
         switch (новыйИсточник.Тип)
         {
            case ТипИсточникаEnum.Видеовход:
               return new АргументыХранимогоСобытияДляКамеры( новыйИсточник );
            case ТипИсточникаEnum.Сервер:
               return new АргументыСобытияДляСервера( новыйИсточник );
            case ТипИсточникаEnum.Шлейф:
               return new АргументыСобытияДляШлейфа( новыйИсточник );
            case ТипИсточникаEnum.ConAction:
            case ТипИсточникаEnum.ConCondition:
            case ТипИсточникаEnum.ConEvent:
            case ТипИсточникаEnum.ConMonitoring:
            case ТипИсточникаEnum.ConParameter:
               return new АргументыСобытияДляКонтакта( новыйИсточник );
            default:
               return new АргументыСобытияNull();
         }
      }
      #endregion
      int IУправлениеИконкой.ImageIndex
      {
         get { return ИнспекторОбъектов.получитьИконкуПоТипу( МаркерИсточника.Тип ); }
      }

      /// <summary>
      /// Returns null for a null source or any unmatched type, which the subclasses' Новое
      /// factories pass on as a null event; Видеовход sources also supply their detector zone
      /// names.
      /// </summary>
      protected static LocalEventArgs создатьАргументыСобытияДля( IИсточникСигнала источник )
      {
         if (источник == null)
            return null;
         if (источник is Сервер)
            return new АргументыСобытияДляСервера( источник.Маркер );
         if (источник is Видеовход)
            return new АргументыХранимогоСобытияДляКамеры( источник.Маркер , ((Видеовход)источник).НазванияЗонДетектора );
         if (источник is ВидеоКлиент.Imp.Hardware.Контакт ||
             источник is ВидеоКлиент.Imp.Hardware.Pin ||
             источник is IGPIOPin)
            return new АргументыСобытияДляКонтакта( источник.Маркер );
         if (источник is ВидеоКлиент.Imp.Hardware.Шлейф)
            return new АргументыСобытияДляШлейфа( источник.Маркер );
         return null;
      }
   }
}
