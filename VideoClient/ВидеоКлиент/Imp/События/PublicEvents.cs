/*
 * Concrete alarm reactions: four signal-driven subclasses of LocalEvent and two timer-driven
 * subclasses of TimerEvent, each wrapping one payload object whose fields the editable properties
 * read and write. When fired, each hands its payload to a dispatcher, log, sound or email
 * subsystem injected through a setter, and skips any subsystem that was never set. Signal-driven
 * events come from static Новое factories that return null for sources they cannot match. Timer
 * events poll their АргументыТаймера in Tick; the daily timer fires once a day by moving its own
 * start point, and timer settings round-trip through XML as a type name plus a time.
 */
using System;
using System.ComponentModel;

using commonUtils;

using ВидеоКлиент.utils;
using ВидеоКлиент.utils.Convertors;
using ВидеоКлиент.utils.Convertors.События;
using ВидеоКлиент.utils.Editors;
using ВидеоКлиент.Логика;
using ВидеоКлиент.utils.Editors.События;

using vi;

namespace ВидеоКлиент.Imp.События
{
   /// <summary>
   /// Sends an alarm camera to ДиспетчерТрВида when the base class fires; ТревожнаяКамера,
   /// Удержание and Приоритет all read and write fields of the single АргументыВыводаКамеры.
   /// </summary>
   public class СобытиеТревожногоВида : LocalEvent, IСобытиеТревожногоВида
   {
      private ДиспетчерТрВида диспетчер;
      private АргументыВыводаКамеры аргументыВывода;

      #region Свойства
      public ДиспетчерТрВида Диспетчер
      {
         set { диспетчер = value; }
      }

      [TypeConverterAttribute(typeof(МаркерConverter))]
      [EditorAttribute(typeof(МаркерКамерыEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public МаркерИсточника ТревожнаяКамера
      {
         get { return аргументыВывода.камера; }
         set { аргументыВывода.камера = value; }
      }

      [EditorAttribute(typeof(ВремяEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public TimeSpan Удержание
      {
         get { return аргументыВывода.удержание; }
         set { аргументыВывода.удержание = value; }
      }

      [TypeConverterAttribute(typeof(ПриоритетКамерыConvertor))]
      public int Приоритет
      {
         get { return аргументыВывода.приоритет; }
         set { аргументыВывода.приоритет = value; }
      }
      #endregion
      #region Конструкторы
      /// <summary>
      /// Empty instance: null-source arguments, all time zones, empty camera marker, zero hold and
      /// priority 1.
      /// </summary>
      public СобытиеТревожногоВида()
         : this( new АргументыСобытияNull() , ФлагиВременныхЗон.Все , new АргументыВыводаКамеры( МаркерИсточника.Empty , TimeSpan.Zero , 1 ) )
      { }


      public СобытиеТревожногоВида( LocalEventArgs аргументыСобытия , ФлагиВременныхЗон маскаВременныхЗон ,
                                    АргументыВыводаКамеры аргументыВывода )
         : base( аргументыСобытия , маскаВременныхЗон )
     { this.аргументыВывода = аргументыВывода; }

      public static СобытиеТревожногоВида Новое( IИсточникСигнала источник )
      {
         var args = создатьАргументыСобытияДля( источник );
         if (args == null)
            return null;
         // A Видеовход source uses its own marker as the alarm camera; any other source gets a
         // marker for input 0 on the same host. The hold is 10 seconds and the priority 1.
         var маркер = источник is Видеовход ?
                          источник.Маркер
                                  : new МаркерИсточника( источник.Host , 0, ТипИсточникаEnum.Видеовход );
         var arg = new АргументыВыводаКамеры( маркер , new TimeSpan( 0 , 0 , 10 ) , 1 );
         return new СобытиеТревожногоВида( args, ФлагиВременныхЗон.Все , arg );
      }

      #endregion
      #region Методы

      public override LocalEvent Clone()
      {
         // Only the event arguments go through Clone; the output-arguments field is handed to the
         // copy directly.
         return new СобытиеТревожногоВида( АргументыСобытия.Clone(), МаскаВременныхЗон, аргументыВывода );
      }

      /// <summary>
      /// The happening itself is ignored; only the sender and the configured output reach the
      /// dispatcher.
      /// </summary>
      protected override void OnEvent(IИсточникСигнала sender, LocalEventArgs происходящее)
      {
         if (диспетчер != null)
            диспетчер.обработать( sender, аргументыВывода );
      }

      protected override void serialize(XmlSerializeHelper serializeHelper)
      {
         аргументыВывода.serialize(serializeHelper);      
      }

      protected override void deserialize(XmlDeserializeHelper deserializeHelper)
      {
         аргументыВывода.deserialize(deserializeHelper);
      }
      #endregion
   }
 
   /// <summary>
   /// Opens a named view through IДиспетчерОткрытияВидовПоТревоге; the five editable properties all
   /// map onto one АргументыУдержанияВида.
   /// </summary>
   public class СобытиеОткрытияВида : LocalEvent, IСобытиеОткрытияВида
   {
      private ВидеоКлиент.Логика.IДиспетчерОткрытияВидовПоТревоге диспетчер;
      private АргументыУдержанияВида аргументыУдержанияВида;
      
      #region Свойства
      public ВидеоКлиент.Логика.IДиспетчерОткрытияВидовПоТревоге Диспетчер
      {
         set { диспетчер = value; }
      }

      [TypeConverterAttribute(typeof(ИмяОткрываемогоВидаConverter))]
      [EditorAttribute( typeof( ВидеоКлиент.utils.Editors.ИмяОткрываемогоВидаEditor ),
                        typeof(System.Drawing.Design.UITypeEditor) )]
      public string ИмяОткрываемогоВида
      {
         get { return аргументыУдержанияВида.имяВида; }
         set { аргументыУдержанияВида.имяВида = value; }
      }

      [EditorAttribute(typeof(ВремяEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public TimeSpan Удержание
      {
         get { return аргументыУдержанияВида.удержание; }
         set { аргументыУдержанияВида.удержание = value; }
      }

      [TypeConverterAttribute(typeof(ПриоритетКамерыConvertor))]
      public int Приоритет
      {
         get { return аргументыУдержанияВида.приоритет; }
         set { аргументыУдержанияВида.приоритет = value; }
      }

      [TypeConverterAttribute(typeof(NoTitleConvertor))]
      [EditorAttribute(typeof(CheckBoxPaintedEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public bool Разворачивать
      {
         get { return аргументыУдержанияВида.разворачивать; }
         set { аргументыУдержанияВида.разворачивать = value; }

      }

      [TypeConverterAttribute(typeof(NoTitleConvertor))]
      [EditorAttribute(typeof(CheckBoxPaintedEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public bool УходитьИзАрхива
      {
         get { return аргументыУдержанияВида.уходитьИзАрхивногоВида; }
         set { аргументыУдержанияВида.уходитьИзАрхивногоВида = value; }

      }

      #endregion
      #region Конструкторы
      public СобытиеОткрытияВида()
         : this( new АргументыСобытияNull() , ФлагиВременныхЗон.Все ,
                  new АргументыУдержанияВида( string.Empty , TimeSpan.Zero , 1 , true , true ) )
      { }


      public СобытиеОткрытияВида( LocalEventArgs аргументыСобытия , ФлагиВременныхЗон маскаВременныхЗон , 
                                  АргументыУдержанияВида аргументыУдержанияВида )
         : base( аргументыСобытия , маскаВременныхЗон )
     { this.аргументыУдержанияВида = аргументыУдержанияВида; }

      public static СобытиеОткрытияВида Новое( IИсточникСигнала источник )
      {
         var args = создатьАргументыСобытияДля( источник);
         if (args == null)
            return null;
         // New events start with no view name, a 10 second hold, priority 1 and both flags set.
         var arg = new АргументыУдержанияВида( string.Empty , new TimeSpan( 0 , 0 , 10 ) , 1 , true , true );
         return new СобытиеОткрытияВида( args , ФлагиВременныхЗон.Все , arg );
      }

      #endregion
      #region Методы

      public override LocalEvent Clone()
      {
         return new СобытиеОткрытияВида( АргументыСобытия.Clone() , МаскаВременныхЗон , аргументыУдержанияВида );
      }

      protected override void OnEvent(IИсточникСигнала sender, LocalEventArgs происходящее)
      {
         // Passes sender.Маркер, so sender must be non-null whenever a dispatcher is set.
         if (диспетчер != null)
            диспетчер.открытьВид( sender.Маркер , аргументыУдержанияВида );
      }

      protected override void serialize(XmlSerializeHelper serializeHelper)
      {
         аргументыУдержанияВида.serialize( serializeHelper);
      }

      protected override void deserialize(XmlDeserializeHelper deserializeHelper)
      {
         аргументыУдержанияВида.deserialize( deserializeHelper );
      }
      #endregion
   }

   /// <summary>
   /// Logs a server event and plays a sound when the base class fires; Звук and УровеньТревоги live
   /// in one АргументыТревогиСоЗвуком.
   /// </summary>
   public class СобытиеТревогиСоЗвуком : LocalEvent, IСобытиеТревогиСоЗвуком, IОбъектСУровенемТревоги
   {
      private ILogSystem logSystem;
      private АргументыТревогиСоЗвуком аргументыТревогиСоЗвуком;
      public ILogSystem LogSystem
      {
         set { logSystem = value; }
      }

      /// <summary>
      /// Set from outside; the private getter lets only playSound read it, and null means no sound
      /// is played.
      /// </summary>
      public ISoundSystem SoundSystem {
         private get; set;
      }
      #region Оформление

      [ListViewEx.Watermark("По умолчанию")]
      [EditorAttribute(typeof(ВыборWavФайлаEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public string Звук
      {
         get { return аргументыТревогиСоЗвуком.Звук; }
         set { аргументыТревогиСоЗвуком.Звук = value; }
      }

      [TypeConverterAttribute(typeof(ТипСобытияConvertor))]
      [EditorAttribute(typeof(УровеньТревогиEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public ТипСобытияEnum УровеньТревоги
      {
         get { return аргументыТревогиСоЗвуком.Важность; }
         set { аргументыТревогиСоЗвуком.Важность = value; }
      }
      #endregion

      #region Конструкторы
      /// <summary>
      /// Defaults: null-source arguments, all time zones, empty sound name and level Ref.
      /// </summary>
      public СобытиеТревогиСоЗвуком()
         : this( new АргументыСобытияNull() , ФлагиВременныхЗон.Все , 
                  new АргументыТревогиСоЗвуком( string.Empty , ТипСобытияEnum.Ref ) )
         {}


      public СобытиеТревогиСоЗвуком( LocalEventArgs аргументыСобытия , ФлагиВременныхЗон маскаВременныхЗон , 
                                    АргументыТревогиСоЗвуком аргументыТревогиСоЗвуком )
         : base( аргументыСобытия , маскаВременныхЗон )
         {this.аргументыТревогиСоЗвуком = аргументыТревогиСоЗвуком;}

      public static СобытиеТревогиСоЗвуком Новое( IИсточникСигнала источник )
      {
         // Same source matching as the other factories; returns null when no arguments can be
         // built.
         var args = создатьАргументыСобытияДля( источник );
         if (args == null)
            return null;
         var arg = new АргументыТревогиСоЗвуком( string.Empty , ТипСобытияEnum.Ref );
         return new СобытиеТревогиСоЗвуком( args , ФлагиВременныхЗон.Все , arg );
      }

      #endregion
      #region Методы

      public override LocalEvent Clone()
      {
         return new СобытиеТревогиСоЗвуком( АргументыСобытия.Clone() , МаскаВременныхЗон ,
                          аргументыТревогиСоЗвуком );
      }

      /// <summary>
      /// Returns without effect on a null happening or an Unknown level. With a log system, a
      /// non-empty message is logged and then the sound plays; an empty message neither logs nor
      /// plays. Without a log system the sound plays whatever the message would have been.
      /// </summary>
      protected override void OnEvent( IИсточникСигнала sender, LocalEventArgs происходящее)
      {
         if (происходящее == null)
            return;
         if (УровеньТревоги == ТипСобытияEnum.Unknown)
            return;
         if (logSystem != null)
         {
            var message = происходящее.ПостроитьСообщение( sender );
            if (!string.Empty.Equals (message))
            {
               // Needs a non-null sender with a Сервер, since both are dereferenced to build the
               // entry's marker and time.
               var a = new СобытиеНаСервере( message , УровеньТревоги ,
                                          sender.Маркер , sender.Сервер.Now );
               logSystem.log_добавитьСобытие( a );
               playSound();
            }
            return;
         }
         playSound();
      }

      protected void playSound()
      {
         if (SoundSystem != null)
            SoundSystem.Play( Звук );
      }

      protected override void serialize(XmlSerializeHelper serializeHelper)
      {
         аргументыТревогиСоЗвуком.serialize( serializeHelper );
      }

      protected override void deserialize(XmlDeserializeHelper deserializeHelper)
      {
         аргументыТревогиСоЗвуком.deserialize( deserializeHelper );
      }
      #endregion
   }

   /// <summary>
   /// Buffers an email to the configured recipients when the base class fires.
   /// </summary>
   public class СобытиеТревогиEmail : LocalEvent, IСобытиеТревогиEmail
   {
      private IEmailSystem emailSystem;
      private АргументыТревогиEmail аргументыТревогиEmail;
      public IEmailSystem EmailSystem
      {
         set { emailSystem = value; }
      }

      #region Оформление
      [TypeConverterAttribute(typeof(EmailAddressConverter))]
      [Editor(typeof(ListViewEx.StringEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public string Адресаты
      {
         get { return аргументыТревогиEmail.Адресаты; }
         set { аргументыТревогиEmail.Адресаты = value; }
      }
      #endregion

      #region Конструкторы
      public СобытиеТревогиEmail()
         : this( new АргументыСобытияNull() , ФлагиВременныхЗон.Все ,
                  АргументыТревогиEmail.NewEmpty() )
      {}

      public СобытиеТревогиEmail( LocalEventArgs аргументыСобытия , ФлагиВременныхЗон маскаВременныхЗон ,
                                   АргументыТревогиEmail аргументыТревогиEmail)
         : base( аргументыСобытия, маскаВременныхЗон)
      { this.аргументыТревогиEmail = аргументыТревогиEmail; }

      /// <summary>
      /// Builds the event with empty email arguments, then sets the recipients through the property
      /// so they land in those arguments.
      /// </summary>
      public static СобытиеТревогиEmail Новое( IИсточникСигнала источник, string адресат )
      {
         var args = создатьАргументыСобытияДля( источник );
         if (args == null)
            return null;
         var email = new СобытиеТревогиEmail( args , ФлагиВременныхЗон.Все , АргументыТревогиEmail.NewEmpty() );
         email.Адресаты = адресат;
         return email;
      }

      #endregion
      #region Методы

      public override LocalEvent Clone()
      {
         return new СобытиеТревогиEmail( АргументыСобытия.Clone() , МаскаВременныхЗон ,
                           аргументыТревогиEmail );
      }

      /// <summary>
      /// Skips a null happening, a missing email system or an empty message; otherwise the built
      /// message goes to BufferMessage with the recipient string.
      /// </summary>
      protected override void OnEvent(IИсточникСигнала sender, LocalEventArgs происходящее)
      {
         if (происходящее == null)
            return;
         if (emailSystem == null)
            return;
         var message = происходящее.ПостроитьСообщение( sender );
         if (string.Empty.Equals( message ))
            return;
         emailSystem.BufferMessage( Адресаты, message);
      }

      protected override void serialize(XmlSerializeHelper serializeHelper)
      {
         аргументыТревогиEmail.serialize( serializeHelper );
      }

      protected override void deserialize(XmlDeserializeHelper deserializeHelper)
      {
         аргументыТревогиEmail.deserialize( deserializeHelper );
      }
      #endregion
   }

   /// <summary>
   /// Holds the time of day a timer is set for and the moment from which it watches; subclasses
   /// decide in check whether now has reached it.
   /// </summary>
   public abstract class АргументыТаймера
   {
      public TimeSpan Time
      {
         get { return time; }
      }
      protected TimeSpan time;
      protected DateTime началоСлежения;

      /// <summary>
      /// Keeps only hours, minutes and seconds, so days and fractions drop: 1.02:30:15.500 becomes
      /// 02:30:15.
      /// </summary>
      protected АргументыТаймера( TimeSpan time, DateTime началоСлежения )
      { this.time = new TimeSpan(time.Hours, time.Minutes, time.Seconds);
         this.началоСлежения = началоСлежения; }

      public abstract АргументыТаймера Clone();

      public void serialize(XmlSerializeHelper serializehelper)
      {
         // Stores the runtime type name so deserialize can rebuild the same subclass; Время holds
         // TimeSpan text that TimeSpan.Parse reads back.
         serializehelper.serialize("Период", GetType().ToString());
         serializehelper.serialize("Время", time.ToString());
      }

      /// <summary>
      /// Never returns null. Bad time text, an unknown or unrelated type, no (TimeSpan, DateTime)
      /// constructor, or an exception inside it all yield a ПустойТаймер.
      /// </summary>
      public static АргументыТаймера deserialize(XmlDeserializeHelper deserializeHelper)
      {
         var result = (АргументыТаймера)new ПустойТаймер();
         TimeSpan time = TimeSpan.Zero;
         try
         {
            time = TimeSpan.Parse(deserializeHelper.deserializeString("Время"));
         }
         catch (Exception)
         {
            return result;
         }
         try
         {
            // The stored name has no assembly part, so Type.GetType resolves it only from the
            // calling assembly or mscorlib.
            var типТаймера = Type.GetType( deserializeHelper.deserializeString( "Период" ) );
            if ( типТаймера == null || !typeof( АргументыТаймера ).IsAssignableFrom( типТаймера ))
            {
               return result;
            }
            var конструкторТаймера = типТаймера.GetConstructor( new[] { typeof( TimeSpan ), typeof( DateTime ) } );
            if ( конструкторТаймера == null)
            {
               return result;
            }
            // The start point is not saved, so the rebuilt timer watches from DateTime.Now; a
            // daily time already passed today fires on the first Tick after loading.
            result = (АргументыТаймера)конструкторТаймера.Invoke( new object[] { time, DateTime.Now } );
         }
         catch (Exception)
         {}
         return result;
      }

      public abstract bool check( DateTime now );
      
   }

   /// <summary>
   /// Fallback timer: it starts at DateTime.MaxValue and check always returns false, so an event
   /// holding it never fires; ToString gives an error text for display.
   /// </summary>
   public class ПустойТаймер: АргументыТаймера
   {
      public ПустойТаймер()
         :base (TimeSpan.Zero, DateTime.MaxValue)
      {}

      public override АргументыТаймера Clone()
      {
         return new ПустойТаймер();
      }

      public override bool check(DateTime now)
      {
         return false;
      }

      public override string ToString()
      {
         return "Ошибка";
      }
   }

   [EditorAttribute(typeof(ЕжедневныйТаймерEditor), typeof(System.Drawing.Design.UITypeEditor))]
   public class ЕжедневныйТаймер : АргументыТаймера
   {
      public ЕжедневныйТаймер(TimeSpan time, DateTime началоСлежения)
         : base(time, началоСлежения)
      {
      }

      /// <summary>
      /// Copies the current start point, so a clone made after a firing also waits until the next
      /// day.
      /// </summary>
      public override АргументыТаймера Clone()
      {
         return new ЕжедневныйТаймер(Time, началоСлежения);
      }

      /// <summary>
      /// Example: time 08:00 and start Monday 00:00. A tick at 07:59 returns false; one at 08:00:05
      /// returns true and moves the start to Tuesday 08:00, so later Monday ticks fail the first
      /// test. A timer created at 10:00 for 08:00 fires on its first tick, because that time of day
      /// has already passed.
      /// </summary>
      public override bool check(DateTime now)
      {
         if (now >= началоСлежения)
         {
            if (now.TimeOfDay >= time)
            {
               // событие
               // заводим таймер на следующие сутки
               началоСлежения = now.Date.Add(time).AddDays(1);
               return true;
            }
         }
         return false;
      }

      public override string ToString()
      {
         return "Ежедневно в "+ time;
      }
   }

   /// <summary>
   /// Base for actions driven by a timer instead of a signal source; the owner calls Tick with the
   /// current time and subclasses act in OnEvent.
   /// </summary>
   public abstract class TimerEvent: ListViewEx.IУправлениеИконкой
   {
      protected АргументыТаймера аргументыТаймера;
      
      protected abstract void OnEvent();
      public abstract TimerEvent Clone();
      protected abstract void serialize(XmlSerializeHelper serializehelper);
      protected abstract void deserialize(XmlDeserializeHelper deserializehelper);
     
      public АргументыТаймера АргументыСобытия
      {
         get { return аргументыТаймера; }
         set { аргументыТаймера = value; }
      }

      /// <summary>
      /// Returns fixed text in place of a source marker, since there is no signal source.
      /// </summary>
      public string МаркерИсточника { get { return "Таймер"; } }

      #region Методы
      public TimerEvent(АргументыТаймера аргументыТаймера)
      {
         this.аргументыТаймера = аргументыТаймера;
      }

      /// <summary>
      /// check may change timer state, as the daily timer moves its start, so only the first Tick
      /// past the set time on a given day triggers OnEvent.
      /// </summary>
      public void Tick(DateTime now)
      {
         if (аргументыТаймера.check(now))
            OnEvent();
      }
      public override string ToString()
      {
         return аргументыТаймера.ToString();
      }

      /// <summary>
      /// Timer settings go first and subclass data second, the same order Deserialize reads them.
      /// </summary>
      public void Serialize(XmlSerializeHelper serializehelper)
      {
         АргументыСобытия.serialize(serializehelper);
         serialize(serializehelper);
      }

      public void Deserialize(XmlDeserializeHelper deserializehelper)
      {
         // The static deserialize never returns null, so afterwards the event holds either the
         // saved timer or a ПустойТаймер that never fires.
         АргументыСобытия = АргументыТаймера.deserialize(deserializehelper);
         deserialize(deserializehelper);
      }
      #endregion

      int ListViewEx.IУправлениеИконкой.ImageIndex
      {
         get { return 38; }
      }
   }

   /// <summary>
   /// Timer-driven counterpart of СобытиеТревожногоВида: same output fields and dispatcher, but it
   /// fires from Tick.
   /// </summary>
   public class СобытиеТревожногоВидаПоТаймеру : TimerEvent, IСобытиеТревожногоВида
   {
      /// <summary>
      /// Defaults: a daily timer at midnight watching from now, empty camera marker, one hour hold,
      /// priority 1.
      /// </summary>
      public СобытиеТревожногоВидаПоТаймеру()
         : this(new ЕжедневныйТаймер(TimeSpan.Zero, DateTime.Now), 
         new АргументыВыводаКамеры(vi.МаркерИсточника.Empty, TimeSpan.FromHours(1), 1)  )
      { }

      // конструктор
      public СобытиеТревожногоВидаПоТаймеру(АргументыТаймера аргументыТаймера, АргументыВыводаКамеры аргументыВывода)
         : base(аргументыТаймера)
      {
         this.аргументыВывода = аргументыВывода;
      }

      public override TimerEvent Clone()
      {
         // Only the timer is cloned, so the copy's daily start point moves independently of the
         // original.
         return new СобытиеТревожногоВидаПоТаймеру( 
                        АргументыСобытия.Clone() , аргументыВывода );
      }

      #region Свойства
      public ДиспетчерТрВида Диспетчер
      {
         set { диспетчер = value; }
      }

      private ДиспетчерТрВида диспетчер;
      [TypeConverterAttribute(typeof(МаркерConverter))]
      [EditorAttribute(typeof(МаркерКамерыEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public vi.МаркерИсточника ТревожнаяКамера
      {
         get { return аргументыВывода.камера; }
         set { аргументыВывода.камера = value; }
      }

      private  АргументыВыводаКамеры аргументыВывода;

      [EditorAttribute(typeof(ВремяEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public TimeSpan Удержание
      {
         get { return аргументыВывода.удержание; }
         set { аргументыВывода.удержание = value; }
      }

      [TypeConverterAttribute(typeof(ПриоритетКамерыConvertor))]
      public int Приоритет
      {
         get { return аргументыВывода.приоритет; }
         set { аргументыВывода.приоритет = value; }
      }
      #endregion

      protected override void OnEvent()
      {
         // There is no signal source here, so null goes to the dispatcher as the sender.
         if (диспетчер != null)
            диспетчер.обработать( null , аргументыВывода );
      }

      protected override void serialize(XmlSerializeHelper serializehelper)
      {
         аргументыВывода.serialize(serializehelper);
      }

      protected override void deserialize(XmlDeserializeHelper deserializehelper)
      {
         аргументыВывода.deserialize( deserializehelper );
      }
   }

   /// <summary>
   /// Timer-driven counterpart of СобытиеОткрытияВида, firing from Tick with the same view-hold
   /// fields.
   /// </summary>
   public class СобытиеОткрытияВидаПоТаймеру : TimerEvent, IСобытиеОткрытияВида
   {
      /// <summary>
      /// Defaults: a daily timer at midnight watching from now, no view name, one hour hold,
      /// priority 1, both flags set.
      /// </summary>
      public СобытиеОткрытияВидаПоТаймеру()
         : this(new ЕжедневныйТаймер(TimeSpan.Zero, DateTime.Now),
         new АргументыУдержанияВида( string.Empty , TimeSpan.FromHours( 1 ) , 1 , true , true ) )
      { }

      // конструктор
      public СобытиеОткрытияВидаПоТаймеру(АргументыТаймера аргументыТаймера, АргументыУдержанияВида аргументыУдержанияВида)
         : base(аргументыТаймера)
      {
         this.аргументыУдержанияВида = аргументыУдержанияВида;
      }

      public override TimerEvent Clone()
      {
         return new СобытиеОткрытияВидаПоТаймеру(
                     АргументыСобытия.Clone(), аргументыУдержанияВида);
      }

      #region Свойства
      public ВидеоКлиент.Логика.IДиспетчерОткрытияВидовПоТревоге Диспетчер
      {
         set { диспетчер = value; }
      }

      private ВидеоКлиент.Логика.IДиспетчерОткрытияВидовПоТревоге диспетчер;
      private  АргументыУдержанияВида аргументыУдержанияВида;
      
      [TypeConverterAttribute(typeof(ИмяВидаConverter))]
      [EditorAttribute(typeof(ИмяВидаEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public string ИмяОткрываемогоВида
      {
         get { return аргументыУдержанияВида.имяВида; }
         set { аргументыУдержанияВида.имяВида = value; }
      }

      [EditorAttribute(typeof(ВремяEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public TimeSpan Удержание
      {
         get { return аргументыУдержанияВида.удержание; }
         set { аргументыУдержанияВида.удержание = value; }
      }

      [TypeConverterAttribute(typeof(ПриоритетКамерыConvertor))]
      public int Приоритет
      {
         get { return аргументыУдержанияВида.приоритет; }
         set { аргументыУдержанияВида.приоритет = value; }
      }

      [TypeConverterAttribute(typeof(NoTitleConvertor))]
      [EditorAttribute(typeof(CheckBoxPaintedEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public bool Разворачивать
      {
         get { return аргументыУдержанияВида.разворачивать; }
         set { аргументыУдержанияВида.разворачивать = value; }

      }

      [TypeConverterAttribute(typeof(NoTitleConvertor))]
      [EditorAttribute(typeof(CheckBoxPaintedEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public bool УходитьИзАрхива
      {
         get { return аргументыУдержанияВида.уходитьИзАрхивногоВида; }
         set { аргументыУдержанияВида.уходитьИзАрхивногоВида = value; }

      }
      #endregion

      protected override void OnEvent()
      {
         // null goes in place of a source marker, since the timer has no source.
         if (диспетчер != null)
            диспетчер.открытьВид(null, аргументыУдержанияВида );
      }

      protected override void serialize(XmlSerializeHelper serializehelper)
      {
         аргументыУдержанияВида.serialize(serializehelper);
      }

      protected override void deserialize(XmlDeserializeHelper deserializehelper)
      {
         аргументыУдержанияВида.deserialize(deserializehelper);
      }
   }
}
