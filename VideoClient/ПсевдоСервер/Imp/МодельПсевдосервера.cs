using System;
using vi;

namespace ПсевдоСервер.Imp
{
	/// <summary>
	/// The client as a server (the pseudo-server) for its own connections: it lets in the user the
	/// client itself is logged in as, and tells the client's address, its port and caption.
	/// </summary>
	public class МодельПсевдосервера : IServerModel
	{
		private readonly Func<Tuple<string, string>> пользовательКлиента;
		private readonly Func<string> заголовок;

		public МодельПсевдосервера(string ip, int port, Func<Tuple<string, string>> пользовательКлиента, Func<string> заголовок)
		{
			IP = ip;
			Port = port;
			this.пользовательКлиента = пользовательКлиента;
			this.заголовок = заголовок;
		}

		/// <summary>The rights of the client's user for its name and password; null for anyone else.</summary>
		public ISecurity getSecurity(string login, string password)
		{
			var пользователь = пользовательКлиента();
			return login == пользователь.Item1 && password == пользователь.Item2 ? new ПраваПользователяКлиента() : null;
		}

		public string IP { get; }
		public int Port { get; }
		/// <summary>The client has no server number of its own.</summary>
		public string INN => string.Empty;
		public Version Version => ВидеоКлиент.VersionInfo.Instance;
		/// <summary>The multi-view (input 0) is the client's video panel, on while the client runs.</summary>
		public bool video_input_0_enabled => true;
		public string Caption => заголовок();
	}

	/// <summary>The client's user sees on the pseudo-server what he sees in the client: everything.</summary>
	public class ПраваПользователяКлиента : ISecurity, IObjectSecurity, IObjectsSecurity, IMiscSecurity
	{
		public IObjectSecurity NVR => this;
		public bool MultiView => true;
		public IObjectsSecurity Cameras => this;
		public IObjectsSecurity Sound => this;
		public IMiscSecurity Misc => this;
		public bool Read => true;
		public bool Play => true;
		public IObjectSecurity this[int index] => this;
		public int ReadMask => -1;
		public int PlayMask => -1;
		public IObjectSecurity Log => this;
		public IObjectSecurity Devices => this;
		public IObjectSecurity MBSound1 => this;
		public IObjectSecurity MBSound2 => this;
	}
}
