using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using Clients;
using packetParser;
using ВидеоКлиент.utils.Convertors.События;

namespace ВидеоКлиент.Логика
{
	/// <summary>
	/// Takes the server's list of macros when it arrives: for an SDK client it sends the list on
	/// (id, caption length, caption in 1251, as the server sends it) and stops listening; for the
	/// events dialog it is the macro names service of the dialog's lists (МакросConverter).
	/// </summary>
	public partial class ПолучательСпискаМакросов : IСписокИмёнМакросовService
	{
		private readonly ListViewEx.ListViewEx[] списки;
		private readonly ISynchronizeInvoke synchronizeInvoke;
		private IEnumerable<SMacrosHeader> списокМакросов = new SMacrosHeader[0];

		public ПолучательСпискаМакросов(ListViewEx.ListViewEx[] списки, ISynchronizeInvoke synchronizeInvoke)
		{
			this.списки = списки;
			this.synchronizeInvoke = synchronizeInvoke;
			foreach (var список in списки)
				список.AddService(typeof(IСписокИмёнМакросовService), this);
		}

		public IEnumerable<SMacrosHeader> СписокМакросов
		{
			get { return списокМакросов; }
			set { списокМакросов = value != null ? value.ToList() : new List<SMacrosHeader>(); }
		}

		public void сервер_ПолучилиСписокМакросов(TControlClient sender, IEnumerable<SMacrosHeader> macrosList)
		{
			СписокМакросов = macrosList;
			if (client != null)
			{
				сервер.ПолучилиСписокМакросов -= сервер_ПолучилиСписокМакросов;
				client.SendRawPacket(new TPacket(закодировать(списокМакросов), 0, EPacketType.ptMacrosList));
				return;
			}
			if (списки == null)
				return;
			if (synchronizeInvoke != null && synchronizeInvoke.InvokeRequired)
			{
				synchronizeInvoke.BeginInvoke(new MacrosListChangedHandler(сервер_ПолучилиСписокМакросов), new object[] { sender, списокМакросов });
				return;
			}
			foreach (var список in списки)
				список.Refresh();
		}

		private static byte[] закодировать(IEnumerable<SMacrosHeader> список)
		{
			var encoding = Encoding.GetEncoding(1251);
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				foreach (var макрос in список)
				{
					byte[] caption = encoding.GetBytes(макрос.caption ?? string.Empty);
					writer.Write(макрос.macros_id);
					writer.Write(caption.Length);
					writer.Write(caption);
				}
				// An empty list goes as one zero byte, as the server sends it.
				if (stream.Length == 0)
					writer.Write((byte)0);
				writer.Flush();
				return stream.ToArray();
			}
		}
	}
}
