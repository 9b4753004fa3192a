using System.Runtime.InteropServices;

namespace iPhoneUI.Win32
{
	/// <summary>
	/// The phone's system calls that the widgets read.
	/// </summary>
	public static class CoreDLL
	{
		[DllImport("coredll.dll")]
		private static extern uint GetSystemPowerStatusEx2([Out] SYSTEM_POWER_STATUS_EX2 pSystemPowerStatusEx2, uint dwLen, bool fUpdate);

		/// <summary>
		/// A fresh reading of the battery and power line.
		/// </summary>
		public static SYSTEM_POWER_STATUS_EX2 GetSystemPowerStatus()
		{
			SYSTEM_POWER_STATUS_EX2 status = new SYSTEM_POWER_STATUS_EX2();
			GetSystemPowerStatusEx2(status, (uint)Marshal.SizeOf(status), true);
			return status;
		}
	}
}
