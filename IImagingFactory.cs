using System;
using System.Runtime.InteropServices;

namespace iPhoneUI
{
	/// <summary>
	/// The imaging library's factory. The COM vtable order is fixed, so methods must not be
	/// reordered; the ones after CreateImageFromFile are not used and left out.
	/// </summary>
	[ComImport]
	[Guid("327ABDA7-072B-11D3-9D7B-0000F81EF32E")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IImagingFactory
	{
		void CreateImageFromStream(IntPtr stream, out IImage image);
		void CreateImageFromFile([MarshalAs(UnmanagedType.LPWStr)] string filename, out IImage image);
	}
}
