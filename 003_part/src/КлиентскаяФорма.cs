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
