using System.Runtime.InteropServices; // DllImportAttribute

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Reads the live state of the modifier keys through GetKeyState, independent of the message
	/// queue.
	/// </summary>
	public class Keyboard
	{
		[DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		public static extern short GetKeyState(int nVirtKey);

		#region КОНСТАНТЫ

		public const int VK_SHIFT = 0x10;
		public const int VK_CONTROL = 0x11;
		public const int VK_MENU = 0x12;
		#endregion

		/// <summary>
		/// Проверяет на то, что нажата клавиша Control
		/// </summary>
		/// <returns>Если нажат - то true; иначе - false</returns>
		public static bool нажатControl
		{
			get
			{
				// The high bit (0x8000) of the returned short is set while the key is down; the
				// low bit only reports toggle state.
				return (GetKeyState(VK_CONTROL) & 32768) != 0;
			}
		}

		/// <summary>
		/// Проверяет на то, что нажата клавиша Shift
		/// </summary>
		/// <returns>Если нажат - то true; иначе - false</returns>
		public static bool нажатShift
		{
			get
			{
				return (GetKeyState(VK_SHIFT) & 32768) != 0;
			}
		}

		/// <summary>
		/// Проверяет на то, что нажата клавиша Alt
		/// </summary>
		/// <returns>Если нажат - то true; иначе - false</returns>
		public static bool нажатAlt
		{
			get
			{
				return (GetKeyState(VK_MENU) & 32768) != 0;
			}
		}
	}
}
