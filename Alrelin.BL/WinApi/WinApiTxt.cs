/*
 * Sends EM_EXLINEFROMCHAR with the caret position to the text box and returns the reply, which for
 * a rich edit control is the zero-based line holding that character.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Alrelin.BL.WinApi
{
  public class WinApiTxt
  {
    private enum EM : int
    {
      WM_USER = 1024,
      EM_EXLINEFROMCHAR = 0x0436,
      EM_LINEINDEX = 0x00BB
    }

    [DllImport(@"user32.dll", CharSet = CharSet.Auto)]
    private static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

    public static int GetCursorIndex(TextBoxBase textBox)
    {
      return SendMessage(textBox.Handle, (uint)EM.EM_EXLINEFROMCHAR, 0, textBox.SelectionStart);
    }
  }
}
