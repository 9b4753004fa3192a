/*
 * Declares COM interop for imaging-library images: the IImage interface, plus enums and the
 * ImageInfo struct that it fills. Every interface method keeps PreserveSig, so each call returns
 * the raw HRESULT as a UInt32 instead of throwing. Callers must therefore check that value
 * themselves.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;


namespace iPhoneUI
{
	[ComImport]
	[Guid("327ABDA9-072B-11d3-9D7B-0000F81EF32E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[ComVisible(true)]
	public interface IImage
	{
		/// <summary>
		/// Calls through a ComImport interface follow vtable order, so these methods must stay in
		/// this declared order.
		/// </summary>
		[PreserveSig]
		UInt32 GetPhysicalDimension([Out] out Size size);
		[PreserveSig]
		UInt32 GetImageInfo([Out] out ImageInfo info);
		[PreserveSig]
		UInt32 SetImageFlags(UInt32 flags);
		[PreserveSig]
		UInt32 Draw(IntPtr hdc, ref Rectangle dstRect, IntPtr srcRect);
		[PreserveSig]
		UInt32 PushIntoSink();
		[PreserveSig]
		UInt32 GetThumbnail(UInt32 thumbWidth, UInt32 thumbHeight, [Out] out IImage thumbImage);
	}

	/// <summary>
	/// Members take 0, 1, 2 and so on in declaration order, and that number is what the native side
	/// receives.
	/// </summary>
	public enum InterpolationHint
	{
		InterpolationHintDefault,
		InterpolationHintNearestNeighbor,
		InterpolationHintBilinear,
		InterpolationHintAveraging,
		InterpolationHintBicubic
	};

	/// <summary>
	/// Numbered from 0 in declaration order, like InterpolationHint.
	/// </summary>
	public enum BufferDisposalFlag
	{
		BufferDisposalFlagNone,
		BufferDisposalFlagGlobalFree,
		BufferDisposalFlagCoTaskMemFree,
		BufferDisposalFlagUnmapView
	};

	/// <summary>
	/// Each format packs an index in the low byte, bits per pixel in bits 8 to 15, and property
	/// flags above that. For example, 16bppRGB565 is 6 | 0x1000 | 0x20000 = 0x21006.
	/// </summary>
	public enum PixelFormatID
	{
		PixelFormatIndexed = 0x00010000, // Indexes into a palette
		PixelFormatGDI = 0x00020000, // Is a GDI-supported format
		PixelFormatAlpha = 0x00040000, // Has an alpha component
		PixelFormatPAlpha = 0x00080000, // Pre-multiplied alpha
		PixelFormatExtended = 0x00100000, // Extended color 16 bits/channel
		PixelFormatCanonical = 0x00200000,

		/// <summary>
		/// Both names share the value 0, so they cannot be told apart at run time.
		/// </summary>
		PixelFormatUndefined = 0,
		PixelFormatDontCare = 0,

		PixelFormat1bppIndexed = (1 | (1 << 8) | PixelFormatIndexed | PixelFormatGDI),
		PixelFormat4bppIndexed = (2 | (4 << 8) | PixelFormatIndexed | PixelFormatGDI),
		PixelFormat8bppIndexed = (3 | (8 << 8) | PixelFormatIndexed | PixelFormatGDI),
		PixelFormat16bppRGB555 = (5 | (16 << 8) | PixelFormatGDI),
		PixelFormat16bppRGB565 = (6 | (16 << 8) | PixelFormatGDI),
		PixelFormat16bppARGB1555 = (7 | (16 << 8) | PixelFormatAlpha | PixelFormatGDI),
		PixelFormat24bppRGB = (8 | (24 << 8) | PixelFormatGDI),
		PixelFormat32bppRGB = (9 | (32 << 8) | PixelFormatGDI),
		PixelFormat32bppARGB = (10 | (32 << 8) | PixelFormatAlpha | PixelFormatGDI | PixelFormatCanonical),
		PixelFormat32bppPARGB = (11 | (32 << 8) | PixelFormatAlpha | PixelFormatPAlpha | PixelFormatGDI),
		PixelFormat48bppRGB = (12 | (48 << 8) | PixelFormatExtended),
		PixelFormat64bppARGB = (13 | (64 << 8) | PixelFormatAlpha | PixelFormatCanonical | PixelFormatExtended),
		PixelFormat64bppPARGB = (14 | (64 << 8) | PixelFormatAlpha | PixelFormatPAlpha | PixelFormatExtended),
		/// <summary>
		/// One above the highest format index, 14; it is not a packed format value.
		/// </summary>
		PixelFormatMax = 15
	};

	/// <summary>
	/// The layout must match the imaging library's image info struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ImageInfo
	{
		public Guid RawDataFormat;
		public PixelFormatID PixelFormat;
		public UInt32 Width;
		public UInt32 Height;
		public UInt32 TileWidth;
		public UInt32 TileHeight;
		public double Xdpi;
		public double Ydpi;
		public UInt32 Flags;
	}
}
