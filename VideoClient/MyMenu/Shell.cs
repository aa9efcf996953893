using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace MyMenu
{
    /// <summary>
    /// Static holder for Windows shell, shlwapi, kernel32, user32 and gdi32 declarations; the
    /// instance constructor adds nothing, every member is static or nested.
    /// </summary>
    public class Shell
    {
        /// <summary>
        /// Fixed buffer length in characters used by the by-value arrays in STRRET and
        /// WIN32_FIND_DATA; changing it changes the marshalled struct size.
        /// </summary>
        public const int MAX_PATH = 260;

        public Shell()
        {
        }

        /// <summary>
        /// Flags for IShellFolder.EnumObjects; combine folders and nonfolders to list both kinds of
        /// item.
        /// </summary>
        [Flags] // http://msdn.microsoft.com/en-us/library/bb773205%28VS.85%29.aspx
        public enum BrowseFlags : uint
        {
            SHCONTF_FOLDERS = 0x0020,
            SHCONTF_NONFOLDERS = 0x0040,
            SHCONTF_INCLUDEHIDDEN = 0x0080,
            SHCONTF_INIT_ON_FIRST_NEXT = 0x0100,
            SHCONTF_NETPRINTERSRCH = 0x0200,
            SHCONTF_SHAREABLE = 0x0400,
            SHCONTF_STORAGE = 0x0800
        } //BrowseFlags

        ////////////////////////////////////////////////////////////////////////////////
        [Flags]
        public enum SHGDN: uint // http://msdn.microsoft.com/en-us/library/bb776482%28v=vs.85%29.aspx
        {
            /// <summary>
            /// Zero means the plain display name; the other values are bits to be ORed with it.
            /// </summary>
            SHGDN_NORMAL      = 0x0000,
            SHGDN_INFOLDER    = 0x0001,
            SHGDN_FOREDITING  = 0x1000,
            SHGDN_FORADDRESSBAR = 0x4000, //drawn
            SHGDN_FORPARSING  = 0x8000
        }
        ////////////////////////////////////////////////////////////////////////////////
        public enum SLGP_FLAGS: uint // http://msdn.microsoft.com/en-us/library/bb762158%28v=VS.85%29.aspx
        {
            /// <summary>
            /// Passed to IShellLink.GetPath to choose the form of the returned target path.
            /// </summary>
            SLGP_SHORTPATH = 0x0001,
            SLGP_UNCPRIORITY = 0x0002,
            SLGP_RAWPATH = 0x0004,
        }
        ////////////////////////////////////////////////////////////////////////////////
        public struct STRRET
        {
            /// UINT->unsigned int
            public uint uType;

            /// MAX_PATH->260
            [MarshalAs(
                System.Runtime.InteropServices.UnmanagedType.ByValArray,
                SizeConst = MAX_PATH)]
            // ReSharper disable InconsistentNaming
            public char[] cStr;
            // ReSharper restore InconsistentNaming
        } //STRRET

        /// <summary>
        /// Special folder ids passed as nFolder to SHGetFolderLocation; the gaps in the numbering
        /// are ids not declared here.
        /// </summary>
        public const int CSIDL_DESKTOP             = 0; //{00021400-0000-0000-C000-000000000046}
        public const int CSIDL_PROGRAMS            = 2;
        public const int CSIDL_CONTROLS            = 3; //{20D04FE0-3AEA-1069-A2D8-08002B30309D}
        public const int CSIDL_PRINTERS            = 4;
        public const int CSIDL_DOCUMENTS           = 5;
        public const int CSIDL_FAVORITES           = 6;
        public const int CSIDL_STARTUP             = 7;
        public const int CSIDL_RECENT              = 8;
        public const int CSIDL_SENDTO              = 9;
        public const int CSIDL_BITBUCKET           = 10;
        public const int CSIDL_STARTMENU           = 11;
        public const int CSIDL_DESKTOPFOLDER       = 16;
        public const int CSIDL_DRIVES              = 17; // my computer //{20D04FE0-3AEA-1069-A2D8-08002B30309D}
        public const int CSIDL_NETWORK             = 18; // my network place //{208D2C60-3AEA-1069-A2D7-08002B30309D}
        public const int CSIDL_NETHOOD             = 19;
        public const int CSIDL_FONTS               = 20;
        public const int CSIDL_SHELLNEW            = 21;

        /// <summary>
        /// Interface ids passed by ref to BindToObject, SHBindToParent and GetUIObjectOf; they are
        /// static fields, not constants, so they can be passed by ref.
        /// </summary>
        public static Guid IID_IShellFolder = new Guid(0x000214E6, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46);
        public static Guid IID_IShellLink = new Guid(0x000214F9, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46);

        /// <summary>
        /// GIL values are flag bits for IExtractIcon.GetIconLocation and can be combined.
        /// </summary>
        public const int GIL_OPENICON = 0x0001; // Allows containers to specify an "open" look for the icon.
        public const int GIL_FORSHELL = 0x0002; // Icon is to be displayed in a ShellFolder.
        public const int GIL_ASYNC = 0x0020; //passed to IExtractIcon::GetIconLocation if you are no allowed to block
        public const int GIL_DEFAULTICON = 0x0040; // Returns the default icon location if the ShellFolder does not have one
        public const int GIL_FORSHORTCUT = 0x0080;
        // ReSharper disable InconsistentNaming
        public const string ID_IExtractIcon = "000214FA-0000-0000-C000-000000000046";
        // ReSharper restore InconsistentNaming
        // http://msdn.microsoft.com/en-us/library/bb762196%28v=VS.85%29.aspx
        public const int SHDID_ROOT_REGITEM = 1;
        /// <summary>
        /// Description ids returned in SHDESCRIPTIONID.descID when SHGDFIL_DESCRIPTIONID is
        /// requested.
        /// </summary>
        public const int SHDID_FS_FILE = 2;
        public const int SHDID_FS_DIRECTORY = 3;
        public const int SHDID_FS_OTHER = 4;
        public const int SHDID_COMPUTER_DRIVE35 = 5;
        public const int SHDID_COMPUTER_DRIVE525 = 6;
        public const int SHDID_COMPUTER_REMOVABLE = 7;
        public const int SHDID_COMPUTER_FIXED = 8;
        public const int SHDID_COMPUTER_NETDRIVE = 9;
        public const int SHDID_COMPUTER_CDROM = 10;
        public const int SHDID_COMPUTER_RAMDISK = 11;
        public const int SHDID_COMPUTER_OTHER = 12;
        public const int SHDID_NET_DOMAIN = 13;
        public const int SHDID_NET_SERVER = 14;
        public const int SHDID_NET_SHARE = 15;
        public const int SHDID_NET_RESTOFNET = 16;
        public const int SHDID_NET_OTHER = 17;
        public const int SHDID_COMPUTER_IMAGING = 18;
        public const int SHDID_COMPUTER_AUDIO = 19;
        public const int SHDID_COMPUTER_SHAREDDOCS = 20;
        /// <summary>
        /// SFGAO values are attribute bits tested against the mask filled by GetAttributesOf.
        /// </summary>
        public const uint SFGAO_HASSUBFOLDER = 0x80000000;
        public const uint SFGAO_FILESYS = 0x40000000;
        public const uint SFGAO_LINK = 0x00010000; // is shortcut
        /// <summary>
        /// Format selectors for SHGetDataFromIDList; they are enumerated values, not bits.
        /// </summary>
        public const uint SHGDFIL_FINDDATA = 0x00000001;
        public const uint SHGDFIL_NETRESOURCE = 0x00000002;
        public const uint SHGDFIL_DESCRIPTIONID = 0x00000003;

        // http://msdn.microsoft.com/en-us/library/bb776894%28v=vs.85%29.aspx
        public const string CLID_Desctop = "::{00021400-0000-0000-C000-000000000046}";
        /// <summary>
        /// Parsing names of shell folders, in the "::{clsid}" form that ParseDisplayName accepts.
        /// </summary>
        public const string CLID_MyComp   = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
        public const string CLID_Net = "::{208D2C60-3AEA-1069-A2D7-08002B30309D}";

        #region IMalloc decleration

		/// <summary>
		/// Shell allocator interface; memory that the shell hands back, such as item id lists, is
		/// released through Free.
		/// </summary>
		[ComImport()]
		[Guid("00000002-0000-0000-C000-000000000046")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IMalloc 
		{
			/// <summary>
			/// PreserveSig everywhere here keeps native return values and stops failures being
			/// raised as COMException.
			/// </summary>
			[PreserveSig]
			IntPtr Alloc (
				IntPtr cb
				);

			[PreserveSig]
			IntPtr Realloc (
				IntPtr pv,
				IntPtr cb
				);

			[PreserveSig]
			void Free (
				IntPtr pv
				);

			[PreserveSig]
			IntPtr GetSize (
				IntPtr pv
				);

			[PreserveSig]
			int DidAlloc (
				IntPtr pv
				);

			[PreserveSig]
			void HeapMinimize();
		}



		/// <summary>
		/// Returns an HRESULT and fills the shell's IMalloc.
		/// </summary>
		[DllImport("Shell32.dll")]
		internal static extern int SHGetMalloc(ref IMalloc malloc);
        
        #endregion

        #region IEnumIDList declaration
        /// <summary>
        /// Walks the item ids of a folder; each id from Next is owned by the caller, who must free
        /// it.
        /// </summary>
        [ComImport()]
		[Guid("000214F2-0000-0000-C000-000000000046")]
		/*
		 * Enumerates the pointers the lets us 
		 * list the contents of a system folder
		 */
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IEnumIDList 
		{
			/// <summary>
			/// Next returns S_OK (0) while items remain and S_FALSE (1) at the end, so check for 0
			/// and not just for non-failure.
			/// </summary>
			[PreserveSig]
			int Next( 
				int cElt, 
				ref IntPtr rgelt,
				out int pCeltFetched);
        
			[PreserveSig]    
			void Skip(
				int cElt);

			[PreserveSig]
			void Reset();

			[PreserveSig]    
			void Clone(
				out IEnumIDList pEnum);
    
		}
        #endregion

        #region IShellFolder Declaration

		/// <summary>
		/// Method order must match the native vtable; reordering or removing any method breaks
		/// every call after it.
		/// </summary>
		[ComImport()]
		[Guid("000214E6-0000-0000-c000-000000000046")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IShellFolder 
		{
			/// <summary>
			/// The id list written through idList belongs to the caller and must be freed.
			/// </summary>
			[PreserveSig]
			int ParseDisplayName(
				IntPtr hWnd, 
				IntPtr bindingContext,
				string displayName, 
				out int chEaten,
				ref IntPtr idList,
				ref int attributes);
            

			/// <summary>
			/// enumList can come back null even when the HRESULT is success, for example for an
			/// empty folder, so check it before use.
			/// </summary>
			[PreserveSig]
			int EnumObjects(
				IntPtr hWnd,
				BrowseFlags flags,
				ref IEnumIDList enumList 
				);


			/// <summary>
			/// idList is relative to this folder, not an absolute id list.
			/// </summary>
			[PreserveSig]
			int BindToObject(
				IntPtr idList,  
				IntPtr bindingContext,
				ref Guid refiid,
				out IShellFolder folder);
            
			[PreserveSig]
			int BindToStorage(
				ref IntPtr idList, 
				IntPtr bindingContext, 
				ref Guid riid, 
				IntPtr pVoid);
         
			[PreserveSig]
			int CompareIDs(
				int lparam, 
				IntPtr idList1, 
				IntPtr idList2);

			[PreserveSig]
			int CreateViewObject(
				IntPtr hWnd, 
				Guid riid, 
				IntPtr pVoid);
         
    
			/// <summary>
			/// attributes is both input and output: set the bits you ask for before the call and
			/// read back the bits that hold.
			/// </summary>
			[PreserveSig]
			int GetAttributesOf(              
				int count, 
				ref IntPtr idList, 
				ref ulong attributes);

			/// <summary>
			/// Used here with the IExtractIcon interface id to get an icon extractor for one child
			/// item.
			/// </summary>
			[PreserveSig]
			int GetUIObjectOf(
				IntPtr hWnd,   
				int count,
				ref IntPtr idList,
				ref Guid riid,
				out int arrayInOut, //must be zero, I have no idea what for
				ref IExtractIcon extractIcon);
    

			/// <summary>
			/// The result can be held in STRRET in several forms, so turn it into a string with
			/// StrRetToBufW and do not read cStr directly.
			/// </summary>
			[PreserveSig]
			int GetDisplayNameOf(
				IntPtr idList, 
				SHGDN flags, 
				ref STRRET strRet);

			[PreserveSig]
			int SetNameOf(
				IntPtr hWnd,
				IntPtr idList, 
				[MarshalAs(UnmanagedType.LPWStr)] string name,
				SHGDN flags,
				ref IntPtr pItemIDList);
		}

        #endregion
        
        #region IExtractIcon Declaration
		/// <summary>
		/// GetIconLocation gives a file and an index; Extract then makes the icon handles, which
		/// the caller frees with DestroyIcon.
		/// </summary>
		[ComImport()]
		[Guid("000214FA-0000-0000-C000-000000000046")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IExtractIcon 
		{
			[PreserveSig]
			uint GetIconLocation(
				uint Flags,
				StringBuilder iconFile,
				uint stringSize,
				out uint iconIndex, 
				out uint flags
				);
			
			[PreserveSig]
			uint Extract(
				string fileName, 
				uint iconIndex, 
				ref IntPtr iconLarge, 
				ref IntPtr iconSmall, 
				uint iconSize
				);
		}
        #endregion

        #region IShellLink Declaration

		// http://msdn.microsoft.com/en-us/library/bb774950%28v=VS.85%29.aspx, IShellLinkW('unicode Windows 2000 or later')
		[ComImport()]
		[Guid("000214F9-0000-0000-C000-000000000046")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IShellLink
		{
			/// <summary>
			/// Only GetPath is declared, so any other IShellLinkW method added must keep the native
			/// vtable order.
			/// </summary>
			[PreserveSig]
			int GetPath(
				StringBuilder pszFile,
				int cch,
				IntPtr pfd,
				SLGP_FLAGS fFlags
				);
		}

        #endregion

        #region ITEMIDLIST Declaration
	    /// <summary>
        /// At Shell link, this is the first member of the Shell link's structure.
        /// It contains the identifier list (IDList) to the target object inside the shell namespace.
        /// The optional parameter contains the IDList which allows the shell to point at items inside itself for display
        /// purposes (for example, Control Panel within My Computer). The first item is the higher level object that the link
        /// refers to. Needs to be null-terminated.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct ITEMIDLIST
		{
			/// <summary>
			/// The list is a run of SHITEMID entries ending in one whose cb is 0.
			/// </summary>
			public SHITEMID mkid;
		}
	    #endregion

        #region SHDESCRIPTIONID Declaration
        /// <summary>
        /// Receives the description identifier and the class identifier of a shell item.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SHDESCRIPTIONID
        {
            /// <summary>
            /// Holds one of the SHDID_ values.
            /// </summary>
            public uint descID;
            public Guid CLID;
        }
        #endregion

        #region SHITEMID Declaration
        /// <summary>
        /// An item identifier. The actual structure is an item identifier list (ITEMIDLIST), which consists of multiple,
        /// non-contiguous SHITEMID structures.
        /// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SHITEMID
		{
            /// <summary>
            /// Size of the identifier, in bytes, including cb itself.
            /// </summary>
			public ushort cb;
			/// <summary>
            /// Variable-length item identifier.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=1)]
			public byte[] abID;
		}
        #endregion

        #region WIN32_FIND_DATA Declaration
        /// <summary>
        /// Sequential layout with by-value char arrays; the marshalled layout must match the native
        /// struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WIN32_FIND_DATA
        {
            public uint dwFileAttributes;
            public FILETIME ftCreationTime;
            public FILETIME ftLastAccessTime;
            public FILETIME ftLastWriteTime;
            public uint nFileSizeHigh; // The high-order DWORD value of the file size, in bytes.
            public uint nFileSizeLow; // The low-order DWORD value of the file size, in bytes.
            public uint dwReserved0;
            public uint dwReserved1;
            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_PATH)]
            // ReSharper disable InconsistentNaming
            public char[] cFileName;
            // ReSharper restore InconsistentNaming
            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            // ReSharper disable InconsistentNaming
            public char[] cAlternateFileName;
            // ReSharper restore InconsistentNaming
        } //WIN32_FIND_DATA
        #endregion

        #region FILETIME
        /// <summary>
        /// To convert FILETIME into DateTime use DateTime.FromFileTime(peekattribs.ftLastAccessTime.dwLowDateTime);
        /// </summary>
        public struct FILETIME 
        {      
            /// <summary>
            /// The two halves make a 64-bit count: combine them as ((long)high &lt;&lt; 32) | low
            /// before calling DateTime.FromFileTime.
            /// </summary>
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        };
        #endregion

        #region FORMAT_MESSAGE Declaration
        // http://msdn.microsoft.com/en-us/library/ms679351%28v=VS.85%29.aspx
        public enum FORMAT_MESSAGE_FLAGS: uint
        {
            /// <summary>
            /// Bits for FormatMessageW; ALLOCATE_BUFFER makes the system allocate the output, which
            /// must then be released with LocalFree.
            /// </summary>
            FORMAT_MESSAGE_ALLOCATE_BUFFER = 0x00000100,
            FORMAT_MESSAGE_IGNORE_INSERTS = 0x00000200,
            FORMAT_MESSAGE_FROM_STRING = 0x00000400,
            FORMAT_MESSAGE_FROM_HMODULE = 0x00000800,
            FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000,
            FORMAT_MESSAGE_ARGUMENT_ARRAY = 0x00002000,
            /// <summary>
            /// Max width 0xFF means line breaks in the message text are not kept as written.
            /// </summary>
            FORMAT_MESSAGE_MAX_WIDTH_MASK = 0x000000FF
        }
        #endregion

        #region ICONINFO Declaration
        /// <summary>
        /// The mask and colour bitmaps GetIconInfo fills are new GDI objects, which the caller must
        /// release with DeleteObject.
        /// </summary>
        public struct ICONINFO //Contains information about an icon or a cursor.
        {
              public bool fIcon;         //Specifies whether this structure defines an icon or a cursor.
              public uint xHotspot;   //horizontal hotspot for a cursor, reserved 
              public uint yHotspot;   //vertical hotspot for a cursor, reserved
              public IntPtr hbmMask;     //AND mask bitmap for an icon or a cursor
              public IntPtr hbmColor;    //OR mask bitmap for an icon or a cursor
        }
        #endregion

        #region BITMAP Declaration
        /// <summary>
        /// Filled by GetObject; pass the marshalled size of this struct as cbBuffer.
        /// </summary>
        public struct BITMAP //Defines the width, height, color format, and bit values of a device-independent bitmap (DIB).
        {
            /// <summary>
            /// The type member must be 0.
            /// </summary>
            public Int32 bmType;       //The bitmap type. This member must be zero.
            public Int32 bmWidth;      //The width, in pixels, of the bitmap. The width must be greater than zero.
            public Int32 bmHeight;     //The height, in pixels, of the bitmap. The height must be greater than zero.
            /// <summary>
            /// The line width is even, so for example a 33-pixel 1-bit row takes 6 bytes, not 5.
            /// </summary>
            public Int32 bmWidthBytes; //The number of bytes in each scan line. This value must be divisible by 2, because
                                       //Windows assumes that the bit values of a bitmap form words.
            public UInt16 bmPlanes;       //The count of color planes.
            /// <summary>
            /// Bits per pixel, such as 32 for a bitmap with alpha.
            /// </summary>
            public UInt16 bmBitsPixel;    //The number of bits required to indicate the color of a pixel.
            public IntPtr bmBits;      //A pointer to the location of the bit values for the bitmap.
        };
        #endregion

        #region Import PInvoke
        /// <summary>
        /// Gives the root IShellFolder of the namespace; child folders are bound from it.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetDesktopFolder(
            ref IShellFolder folder);

        [DllImport("shlwapi.dll")]
        internal static extern int StrRetToBufW(
            ref STRRET pstr, //Pointer to a STRRET structure that contains the string to convert.
            IntPtr pidl, //Alternate: ITEMIDLIST struct
            IntPtr pszBuf, // unmanaged pointer, The buffer to fill. -> StringBuilder
            uint cchBuf // Size of the conversion buffer, in characters.
        );

        /// <param name="hwndOwner">Always zero, handle of the window (Void *)</param>
        /// <returns>formaly IntPtr non zero if the funtion fails</returns>
        [DllImport("Shell32.Dll", EntryPoint = "SHGetFolderLocation")]
        public static extern int SHGetFolderLocation(
            IntPtr hwndOwner,
            int nFolder, 
            IntPtr hToken, 
            uint dwReserved, 
            out IntPtr ppidl); // The address of an item identifier list that specifies a special folder's location relative to the root of the namespace.
        // ITEMIDLIST is the pidl type.

        [DllImport("Shell32.Dll")]
        public static extern int SHBindToParent(
            IntPtr pidl,
            ref Guid riid,
            out IShellFolder folder,
            out IntPtr ppidlLas
            );

    
        // ReSharper disable InconsistentNaming
        [DllImport("Shell32.Dll", CharSet = CharSet.Unicode)]
        public static extern bool SHGetPathFromIDList(
            IntPtr pidl,
            StringBuilder Path
            );
        // ReSharper disable InconsistentNaming

        // ReSharper disable InconsistentNaming
        [DllImport("Shell32.Dll", EntryPoint = "#25")]
        public static extern IntPtr ILCombine(
            IntPtr pidl1,
            IntPtr pidl2);
		// ReSharper disable InconsistentNaming

		// ReSharper disable InconsistentNaming
		[DllImport("Shell32.Dll", EntryPoint = "#165")]
		public static extern int SHCreateDirectory(
			IntPtr hwnd
			,[MarshalAs(UnmanagedType.LPWStr)] string Path
			);
		// ReSharper disable InconsistentNaming

        // ReSharper disable InconsistentNaming
        [DllImport("Shell32.Dll", EntryPoint = "#21")]
        public static extern bool ILIsEqual(
            IntPtr pidl1,
            IntPtr pidl2);
        // ReSharper disable InconsistentNaming


        // ReSharper disable InconsistentNaming
		[DllImport("Shell32.Dll", EntryPoint = "#153")]
		public static extern IntPtr ILGetNext(
			IntPtr pidl);
	    // ReSharper restore InconsistentNaming

		// ReSharper disable InconsistentNaming
		[DllImport("Shell32.Dll", EntryPoint = "#19")]
		public static extern IntPtr ILCloneFirst(
			IntPtr pidl);
        // ReSharper restore InconsistentNaming

        // ReSharper disable InconsistentNaming
        [DllImport("Shell32.Dll", EntryPoint = "#155")]
        public static extern void ILFree(
            IntPtr pidl);
        // ReSharper restore InconsistentNaming

        [DllImport("comctl32.dll")]
        // ReSharper disable InconsistentNaming
        public static extern int ImageList_ReplaceIcon(
            IntPtr himl,
            int i,
            IntPtr hicon);
        // ReSharper restore InconsistentNaming

        [DllImport("user32.dll")]
        //  ReSharper disable InconsistentNaming
        public static extern bool DestroyIcon(IntPtr hIcon);
        //  ReSharper restore InconsistentNaming

        // http://msdn.microsoft.com/en-us/library/ms679351%28v=VS.85%29.aspx
        [DllImport("Kernel32.dll")]
        public static extern uint FormatMessageW(
            FORMAT_MESSAGE_FLAGS dwFlags, 
            IntPtr lpSource, 
            int dwMessageId, 
            int dwLanguageId, 
            ref IntPtr lpBuffer, 
            uint nSize,
            IntPtr Arguments);

        /// <summary>
        /// Releases buffers FormatMessageW allocated; a null return means success.
        /// </summary>
        [DllImport("Kernel32.dll")] //Frees the specified local memory object and invalidates its handle.
        public static extern IntPtr LocalFree(IntPtr hMem); //return value is NULL if the function succeeds
       // need call User32.dll : DestroyIcon for icon 

        /// <summary>
        /// Retrieves information about the specified icon or cursor.
        /// http://msdn.microsoft.com/en-us/library/ms648070%28v=VS.85%29.aspx
        /// </summary>
        /// <param name="hIcon">in, A handle to the icon or cursor.</param>
        /// <param name="piconinfo">out, A pointer to an ICONINFO structure that receives information.</param>
        /// <returns></returns>
        [DllImport("User32.dll")]
        public static extern bool GetIconInfo(IntPtr hIcon, ref ICONINFO piconinfo);


        /// <summary>
        /// Retrieves information for the specified graphics object (logical pen, bitmap, pallet, etc.)
        /// http://msdn.microsoft.com/en-us/library/dd144871%28v=VS.85%29.aspx
        /// </summary>
        /// <param name="hgdiobj">in, Handle to the graphics object of interest. </param>
        /// <param name="cbBuffer">in, Size of the buffer into which the information is to be written</param>
        [DllImport("gdi32.dll")]
        public static extern Int32 GetObject(IntPtr hgdiobj, Int32 cbBuffer, ref BITMAP buf);


        /// <summary>
        /// Copies the bitmap-bits of a device-dependent bitmap into a buffer supplied by the application.
        /// Use the GetDIBits function to get the bitmap-bits of a device-independent bitmap. The converse of this function is SetBitmapBits.
        /// http://msdn.microsoft.com/en-us/library/dd183382%28v=VS.85%29.aspx
        /// </summary>
        /// <param name="hbmp">in, Handle to the bitmap.</param>
        /// <param name="cbBuffer">in, Number of bytes to copy from the bitmap.</param>
        /// <param name="lpvBits">out, Pointer to a buffer to receive the bitmap-bit. The pixels, in order, are stored as bit fields
        /// packed together in each byte, ordered from the high bit to the low bit.
        /// </param>
        /// <returns></returns>
        [DllImport("gdi32.dll")]
        public static extern Int32 GetBitmapBits(IntPtr hbmp, Int32 cbBuffer, IntPtr lpvBits);

        /// <summary>
        /// Releases GDI handles such as the bitmaps GetIconInfo returns.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        #endregion

        /// <summary>
        /// Turns an HRESULT or Win32 error code into system message text in the language of
        /// cultureInfo.
        /// </summary>
        public static string hresult2string(int hr, CultureInfo cultureInfo)
        {
            IntPtr p = IntPtr.Zero;
            // The return value is not checked; if the call fails, p stays zero.
            FormatMessageW(FORMAT_MESSAGE_FLAGS.FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_FLAGS.FORMAT_MESSAGE_ALLOCATE_BUFFER | FORMAT_MESSAGE_FLAGS.FORMAT_MESSAGE_IGNORE_INSERTS | FORMAT_MESSAGE_FLAGS.FORMAT_MESSAGE_MAX_WIDTH_MASK, IntPtr.Zero, hr, cultureInfo.LCID, ref p, 0, IntPtr.Zero);

            // With p zero this gives null, and null is what is returned.
            var s = Marshal.PtrToStringAuto(p);
            // Frees the buffer only after the string has been copied into managed memory.
            LocalFree(p);

            return s;
        }
	}
}
