using ВидеоКлиент.Логика;

namespace ВидеоКлиент
{
	/// <summary>
	/// The client's form: the main form as the client program and the ActiveX control use it.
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
	}
}
