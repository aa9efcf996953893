/*
 * Timer rule that, when it fires, queues a message built from its own ToString to the recipients
 * held in its e-mail arguments. The e-mail system arrives through a write-only property set from
 * outside. Serialization reads and writes only the e-mail arguments.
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
	/// Timer rule that queues an e-mail to the recipients, as СобытиеТревогиEmail does for a
	/// signal source.
	/// </summary>
	public class СобытиеТревогиEmailПоТаймеру : TimerEvent, IСобытиеТревогиEmail
	{
		private IEmailSystem emailSystem;
		private АргументыТревогиEmail аргументыТревогиEmail;

		/// <summary>
		/// The e-mail arguments object is kept as passed; Адресаты reads and writes through it.
		/// </summary>
		public СобытиеТревогиEmailПоТаймеру(АргументыТаймера аргументыТаймера, АргументыТревогиEmail аргументыТревогиEmail)
			: base(аргументыТаймера)
		{
			this.аргументыТревогиEmail = аргументыТревогиEmail;
		}

		public IEmailSystem EmailSystem
		{
			set { emailSystem = value; }
		}

		[TypeConverter(typeof(EmailAddressConverter))]
		public string Адресаты
		{
			get { return аргументыТревогиEmail.Адресаты; }
			set { аргументыТревогиEmail.Адресаты = value; }
		}

		/// <summary>
		/// The timer arguments are cloned, but the e-mail arguments are passed to the new rule as
		/// they are.
		/// </summary>
		public override TimerEvent Clone()
		{
			return new СобытиеТревогиEmailПоТаймеру(АргументыСобытия.Clone(), аргументыТревогиEmail);
		}

		/// <summary>
		/// Until EmailSystem has been assigned, firing sends nothing and raises no error.
		/// </summary>
		protected override void OnEvent()
		{
			if (emailSystem != null)
				emailSystem.BufferMessage(Адресаты, ToString());
		}

		protected override void serialize(XmlSerializeHelper serializehelper)
		{
			аргументыТревогиEmail.serialize(serializehelper);
		}

		protected override void deserialize(XmlDeserializeHelper deserializehelper)
		{
			аргументыТревогиEmail.deserialize(deserializehelper);
		}
	}
}
