/*
 * Declares P/Invoke entry points in User32 and gdi32 for sending window messages and painting
 * through device contexts. It also holds the message codes, header flags, system color indices and
 * native structure layouts those calls use. The class keeps no state. Pens and brushes made with
 * CreatePen or CreateSolidBrush belong to the caller, who frees them with DeleteObject. Objects
 * from GetStockObject and GetSysColorBrush belong to the system and are not deleted. SelectObject
 * returns the object it replaced.
 */
using System;
using System.Runtime.InteropServices;
using IntPtr = System.IntPtr;
using System.Drawing;

namespace ВидеоКлиент.utils {
	class Win32 {
		[DllImport("User32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static IntPtr SendMessage( IntPtr hWnd, uint uMsg, IntPtr wParam, IntPtr lParam );
		[DllImport("User32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static bool InvalidateRect( IntPtr hWnd, IntPtr lpRect, bool bErase );
		[DllImport("User32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static bool FillRect( IntPtr hdc, ref Rectangle rect, IntPtr brush );
		[DllImport("User32.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Unicode)]
		public extern static int DrawText( IntPtr hdc, string str, int str_count, ref System.Drawing.Rectangle rect, uint format );
		[DllImport("gdi32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static IntPtr SelectObject( IntPtr hdc, IntPtr obj );
		[DllImport("User32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static IntPtr GetSysColorBrush( int index );
		[DllImport("User32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static uint GetSysColor( int index );
		[DllImport("gdi32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static bool DeleteObject( IntPtr obj );
		[DllImport("gdi32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static IntPtr CreatePen( int penStyle, int width, /*COLORREF*/uint color );
		[DllImport("gdi32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static IntPtr CreateSolidBrush( /*COLORREF*/uint color );
		[DllImport("gdi32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static IntPtr GetStockObject( int index );
		[DllImport("gdi32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static /*COLORREF*/uint SetBkColor( IntPtr hdc, uint color );
		[DllImport("gdi32.dll", CallingConvention=CallingConvention.StdCall)]
		public extern static uint SetTextColor( IntPtr hdc, uint color ); 

		public const uint WM_DRAWITEM = 0x002B;

		/// <summary>
		/// A flag for HDITEM.fmt that makes a header item owner-drawn, so the header sends
		/// WM_DRAWITEM to its parent.
		/// </summary>
		public const uint HDF_OWNERDRAW = 0x00008000;

		public const uint HDM_FIRST = 0x1200;
		/// <summary>
		/// 0x1200 + 12 = 0x120C, the header message that applies an HDITEM to one item.
		/// </summary>
		public const uint HDM_SETITEM = (HDM_FIRST+12);

		/// <summary>
		/// Bits for HDITEM.mask that tell HDM_SETITEM which fields to read.
		/// </summary>
		public const uint HDI_FORMAT = (0x00000004);
		public const uint HDI_TEXT = (0x00000002);
		public const uint HDI_BITMAP = (0x00000010);
		public const uint HDI_LPARAM = (0x00000008);

		/// <summary>
		/// Content flags for HDITEM.fmt.
		/// </summary>
		public const int HDF_STRING = 0x4000;
		public const int HDF_BITMAP = 0x2000;
		public const int HDF_BITMAP_ON_RIGHT = 0x1000;


		public const uint LVM_FIRST = 0x1000;
		/// <summary>
		/// 0x1000 + 31 = 0x101F, the list-view message that returns the window handle of its header
		/// control.
		/// </summary>
		public const uint LVM_GETHEADER = (LVM_FIRST + 31);


		public const int COLOR_ACTIVECAPTION = 2;
		public const int COLOR_CAPTIONTEXT = 9;
		public const int COLOR_WINDOWFRAME = 6;
		public const int COLOR_BTNFACE = 15;
		public const int COLOR_BTNTEXT = 18;






		/// <summary>
		/// Matches the native structure that WM_DRAWITEM points to in lParam. rcItem uses Rectangle
		/// in place of the native RECT, so its Width and Height fields hold the right and bottom
		/// edges; the same holds for the ref Rectangle passed to FillRect and DrawText.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Unicode )]
		public struct DRAWITEMSTRUCT {
			public uint CtlType;
			public uint CtlID;
			public uint itemID;
			public uint itemAction;
			public uint itemState;
			public IntPtr hwndItem;
			public IntPtr hDC;
			public System.Drawing.Rectangle rcItem;
			public IntPtr itemData;
		}

		/// <summary>
		/// Matches the native header item. Only the fields named in mask are read, and pszText is
		/// marshalled as Unicode.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, CharSet=CharSet.Unicode )]
		public struct HDITEM {
			public uint mask;
			public int cxy;
			public string pszText;
			public IntPtr hbm;
			public int cchTextMax;
			public uint fmt;
			public IntPtr lParam;
			public int iImage;
			public int iOrder;
			public uint type;
			public IntPtr pvFilter;
		}
	}
}
