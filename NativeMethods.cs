using System;
using System.Runtime.InteropServices;
using System.Text;

namespace iPhoneUI
{
	/// <summary>
	/// The field order matches the native blend function layout, so do not reorder it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct BlendFunction
	{
		public byte BlendOp;
		public byte BlendFlags;
		public byte SourceConstantAlpha;
		public byte AlphaFormat;
	}

	/// <summary>
	/// The layout must match the native file info struct. The string sizes are fixed by SizeConst.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct SHFILEINFO
	{
		/// <summary>
		/// This is the size passed as cbFileInfo to SHGetFileInfo.
		/// </summary>
		public static int BufferSize
		{
			get
			{
				return Marshal.SizeOf(new SHFILEINFO());
			}
		}

		/// <summary>
		/// The bool argument is ignored. It exists only so all fields can be initialised in a
		/// struct constructor.
		/// </summary>
		public SHFILEINFO(bool b)
		{
			hIcon = IntPtr.Zero;
			iIcon = 0;
			dwAttributes = 0;
			szDisplayName = "";
			szTypeName = "";
		}
		public IntPtr hIcon;
		public int iIcon;
		public uint dwAttributes;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = NativeMethods.MAX_PATH)]
		public String szDisplayName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		public String szTypeName;
	};

	internal static class NativeMethods
	{
		/// <summary>
		/// AC_SRC_ALPHA makes AlphaBlend use the per-pixel alpha in the source.
		/// </summary>
		public const byte AC_SRC_OVER = 0x00;
		public const byte AC_SRC_ALPHA = 0x01;

		[DllImport("coredll.dll", SetLastError = true)]
		public static extern int AlphaBlend(
		  IntPtr hdcDest,                    // handle to destination DC
		  int xDest,                         // x-coord of destination upper-left corner
		  int yDest,                         // y-coord of destination upper-left corner
		  int cxDest,                        // destination width
		  int cyDest,                        // destination height
		  IntPtr hdcSrc,                     // handle to source DC
		  int xSrc,                          // x-coord of source upper-left corner
		  int ySrc,                          // y-coord of source upper-left corner
		  int cxSrc,                         // source width
		  int cySrc,                         // source height
		  BlendFunction blendFunction);       // alpha-blending function

		public const int MAX_PATH = 260;
		/// <summary>
		/// Add SHGFI_ICON to request an hIcon. That handle must later be released with DestroyIcon.
		/// </summary>
		public const uint SHGFI_ICON = 0x000000100;     // get icon
		/// <summary>
		/// Large icon is the zero value, so leaving out SHGFI_SMALLICON gives a large icon.
		/// </summary>
		public const uint SHGFI_LARGEICON = 0x000000000;     // get large icon
		public const uint SHGFI_SMALLICON = 0x000000001;     // get small icon

		/// <summary>
		/// cbMax limits how much szTarget receives, so size the StringBuilder to at least that
		/// much.
		/// </summary>
		[DllImport("coredll.dll", SetLastError = true)]
		public extern static bool SHGetShortcutTarget(string szShortcut, StringBuilder szTarget, int cbMax);

		[DllImport("coredll.dll", SetLastError = true)]
		public extern static IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

		[DllImport("coredll.dll", SetLastError = true)]
		public extern static bool DestroyIcon(IntPtr hIcon);

        // Response Value
        // Returns an error code if the call is unsuccessful. Any value that is not zero indicates an error by MSF, providers, the server, or the network.
        [DllImport("sms.dll")]
        public extern static int SmsGetPhoneNumber(ref SMS_ADDRESS psmsaAddress);
	}

    /// <summary>
    /// The type of address used for an SMS address
    /// </summary>
    internal enum SMS_ADDRESS_TYPE
    {
        SMSAT_UNKNOWN = 0,
        SMSAT_INTERNATIONAL = 1,
        SMSAT_NATIONAL = 2,
        SMSAT_NETWORKSPECIFIC = 3,
        SMSAT_SUBSCRIBER = 4,
        SMSAT_ALPHANUMERIC = 5,
        SMSAT_ABBREVIATED = 6
    }

    /// <summary>
    /// Defines an SMS address
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SMS_ADDRESS
    {
        /// <summary>
        /// The enum maps to a 32-bit field that comes before the fixed 256-character address.
        /// </summary>
        public SMS_ADDRESS_TYPE smsatAddressType;  // type of phone # stored
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ptsAddress;                  // the phone # stored    
    }
}
