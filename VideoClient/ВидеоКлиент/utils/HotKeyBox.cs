using System.Collections.Generic;
using System.Windows.Forms;

namespace ВидеоКлиент.utils
{
	/// <summary>
	/// Field that takes a hot key: the key pressed in it (with Ctrl/Shift/Alt) becomes the value;
	/// Delete or Backspace clears it. A key already bound to another event is refused.
	/// </summary>
	public class HotKeyBox : TextBox
	{
		private readonly KeysConverter converter = new KeysConverter();
		private ICollection<Keys> занятые = new Keys[0];
		private Keys горячаяКлавиша;
		private bool перехват = true;

		public HotKeyBox()
		{
			ReadOnly = true;
			BackColor = System.Drawing.SystemColors.Window;
			ShortcutsEnabled = false;
		}

		/// <summary>The chosen key with its modifiers; Keys.None when none.</summary>
		public Keys ГорячаяКлавиша
		{
			get { return горячаяКлавиша; }
			set
			{
				горячаяКлавиша = value;
				Text = value == Keys.None ? "Нет" : converter.ConvertToString(value);
			}
		}

		/// <summary>Keys bound already (the current value stays allowed) and the value to start from.</summary>
		public void Init(ICollection<Keys> занятыеКлавиши, Keys значение)
		{
			занятые = занятыеКлавиши ?? new Keys[0];
			ГорячаяКлавиша = значение;
		}

		/// <summary>Stops taking keys (the edit is over).</summary>
		public void Unhook()
		{
			перехват = false;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return перехват || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!перехват)
				return;
			e.Handled = e.SuppressKeyPress = true;
			switch (e.KeyCode)
			{
				case Keys.ShiftKey:
				case Keys.ControlKey:
				case Keys.Menu:
					return;
				case Keys.Delete:
				case Keys.Back:
					ГорячаяКлавиша = Keys.None;
					return;
			}
			if (e.KeyData != горячаяКлавиша && занятые.Contains(e.KeyData))
			{
				Text = converter.ConvertToString(e.KeyData) + " - занята";
				return;
			}
			ГорячаяКлавиша = e.KeyData;
		}
	}
}
