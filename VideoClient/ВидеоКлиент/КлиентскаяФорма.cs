using ВидеоКлиент.Логика;

namespace ВидеоКлиент
{
	/// <summary>
	/// The client's form: the main form as the client program and the ActiveX control use it. Its
	/// "log in automatically" item keeps the user's password for the next start.
	/// </summary>
	public class КлиентскаяФорма : главнаяФорма
	{
		public КлиентскаяФорма()
		{
		}

		public КлиентскаяФорма(IУправляемаяФорма управляемаяФорма)
			: base(управляемаяФорма)
		{
		}

		public КлиентскаяФорма(IУправляемаяФорма управляемаяФорма, bool oneInstance, string profile, IRestarter restarter)
			: base(управляемаяФорма, oneInstance, profile, restarter)
		{
		}

		/// <summary>
		/// The client's sound output and Orion link, unless a host program gives its own (as the
		/// ActiveX control does).
		/// </summary>
		protected override void создатьВнутреннийОбъекты()
		{
			InitSoundFunc = InitSoundFunc ?? (() => new global::ExportPanel.SoundWrapper(Handle, 3200, 16000, 1));
			InitOrionConnectionFunc = InitOrionConnectionFunc
				?? ((удалённо, host, selfIP, reply, debug) => new global::ExportPanel.OrionConnectionWrapper(удалённо, host, selfIP, reply, debug));
			base.создатьВнутреннийОбъекты();
		}

		protected override void наляпатьКонтролы()
		{
			// The client's export panel, unless a host program gives its own.
			CreateExportPanel = CreateExportPanel ?? (() => new ПанельЭкспорта());
			base.наляпатьКонтролы();
			menuItem_Autologin.Checked = настройки.ПоследнийПароль != null;
			// Checked stores the password of this login for the next start; unchecked forgets it.
			menuItem_Autologin.Click += (sender, e) =>
			{
				var включить = !menuItem_Autologin.Checked;
				настройки.ПоследнийПароль = включить ? Пароль : null;
				menuItem_Autologin.Checked = включить;
			};
		}
	}
}
