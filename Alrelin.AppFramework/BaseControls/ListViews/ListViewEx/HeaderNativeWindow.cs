/*
 * Subclasses a list view's header window to stop column resizing. It drops every cursor-setting
 * message. On a left click or double click it hit-tests the point and discards the message when it
 * lands on a column divider. All other messages go to the default handler.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Alrelin.AppFramework.BaseControls.ListViews.ListViewEx {
	/// <summary>
	/// Header control
	/// </summary>
	internal class HeaderNativeWindow : NativeWindow {
		internal const int HHT_ONDIVIDER = 0x4;


		internal enum Messages {
			LVM_FIRST = 0x1000,
			LVM_GETHEADER = LVM_FIRST + 31,
			HDM_FIRST = 0x1200,
			HDM_HITTEST = HDM_FIRST + 6,
			WM_SETCURSOR = 0x0020,
			WM_LBUTTONDOWN = 0x0201,
			WM_LBUTTONDBLCLK = 0x0203,
		}

		/// <summary>
		/// Attaches to an existing header window handle instead of creating one.
		/// </summary>
		internal HeaderNativeWindow(IntPtr hHeader) {
			AssignHandle(hHeader);
		}

		[DllImport("User32.dll")]
		internal extern static int SendMessage(IntPtr hWnd, Messages uMsg, int wParam, IntPtr lParam);

		private struct HDHITTESTINFO {
			public Point pt;
			public int flags;
			public int iItem;
		}

		protected override void WndProc(ref Message m) {
			switch ((Messages)m.Msg) {
				case Messages.WM_SETCURSOR:
					return;
				case Messages.WM_LBUTTONDOWN:
				case Messages.WM_LBUTTONDBLCLK:
					// The low and high 16-bit words of LParam hold x and y, and the Int16 casts
					// keep them signed, so 0xFFFF becomes -1.
					var x = (Int16)(int)m.LParam;
					var y = (Int16)((int)(m.LParam) >> 16);
					var pt = new Point(x, y);
					var hdhti = new HDHITTESTINFO();
					hdhti.pt = pt;
					// The buffer is unmanaged because HDM_HITTEST writes flags and iItem back into
					// it, and those values are read back afterwards.
					var hditsLParam = Marshal.AllocHGlobal(Marshal.SizeOf(hdhti));
					try {
						Marshal.StructureToPtr(hdhti, hditsLParam, true);
						SendMessage(m.HWnd, Messages.HDM_HITTEST, 0, hditsLParam);
						hdhti = (HDHITTESTINFO)Marshal.PtrToStructure(hditsLParam, typeof(HDHITTESTINFO));
					} catch (Exception ex) {
						Extentions.Loging.Log.AddLog(ex);
					} finally {
						if (hditsLParam != IntPtr.Zero)
							Marshal.FreeHGlobal(hditsLParam);
					}

					// If the hit test threw, flags stays 0 and the click passes through.
					if (hdhti.flags == HHT_ONDIVIDER) {
						// Don't allow divider dragging.
						return;
					}

					break;
			}

			base.WndProc(ref m);
		}
	}
}
