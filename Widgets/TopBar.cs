/*
 * Draws the phone's status bar: a background strip, then the clock or a lock icon, the battery
 * percentage, the operator name, a flight-mode label and icons for Bluetooth, Wi-Fi, headset, ring
 * mode and no service. State comes from three sources: SystemState properties, a native
 * power-status reading kept in _currentStatus and _prevStatus, and the ring sound type read
 * through SndGetSound. OnSetOwner registers for state changes, reads power once, runs Layout to
 * place every icon rectangle relative to Location, and starts a one-second timer. Each OnDraw that
 * touches the bar reads power again and redraws from the current values. The Win32 namespace below
 * supplies the power-status struct, its enums and the native call that fills it.
 */
using System;
using System.Drawing;
using iPhoneUI.Shell;
using System.Reflection;
using System.Globalization;
using System.Runtime.InteropServices;
using System.IO;
using iPhoneUI.Win32;
using System.Timers;

using Microsoft.WindowsMobile.Status;

namespace iPhoneUI.Widgets
{
    public class TopBar : TextWidget
    {
        // Get Dependency Libs
        #region Resource Assemblies
        private Assembly _resourceAssembly;
        #endregion Resource Assemblies

        #region Resource Members
        private Bitmap m_topbar;
		/// <summary>
		/// Icons are loaded with per-pixel alpha so they blend over the bar background; m_topbar
		/// alone is created as a plain Bitmap.
		/// </summary>
		private IImage m_bluetoothImage;
		private IImage m_wifiImage;
		private IImage m_headsetImage;
		private IImage m_muteImage;
		private IImage m_soundImage;
		private IImage m_airplaneImage;
		private IImage m_vibrateImage;
		private IImage m_toplockImage;
		private IImage m_activesyncImage;
		private IImage m_veryhighImage;
		private IImage m_highImage;
		private IImage m_mediumImage;
		private IImage m_lowImage;
		private IImage m_verylowImage;
        #endregion Resource Members

        #region Point & Rectangle Members
        /// <summary>
        /// Covers the bar from Location.X to the owner's right edge; OnDraw skips all drawing when
        /// the clip area misses it.
        /// </summary>
        private Rectangle m_middleRectangle;
		private Rectangle m_bluetoothRectangle;
        private Rectangle m_wifiRectangle;
		private Rectangle m_headsetRectangle;
		private Rectangle m_muteRectangle;
		private Rectangle m_soundRectangle;
		private Rectangle m_airplaneRectangle;
		private Rectangle m_vibrateRectangle;
		private Rectangle m_toplockRectangle;
		private Rectangle m_activesyncRectangle;
		private Rectangle m_veryhighRectangle;
		private Rectangle m_highRectangle;
		private Rectangle m_mediumRectangle;
		private Rectangle m_lowRectangle;
		private Rectangle m_verylowRectangle;
		#endregion Point & Rectangle Members

		/// <summary>
		/// When true, OnDraw shows the lock icon in place of the clock.
		/// </summary>
		private bool m_locked;
		private Font m_fontBattery;

		[DllImport("coredll.dll")]
		public static extern void AudioUpdateFromRegistry();

		/// <summary>
		/// Sequential layout with two fixed MAX_PATH-length text buffers, so the native sound call
		/// receives a block of the size it expects; sstType follows the two buffers.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		private struct SNDFILEINFO
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = NativeMethods.MAX_PATH)]
			public string szPathName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = NativeMethods.MAX_PATH)]
			public string szDisplayName;
			/// <summary>
			/// (<see cref="SND_SOUNDTYPE"/>) Describes the sound type being used.
			/// </summary>
			public SND_SOUNDTYPE sstType;
		}
		/// <summary>
		/// Members take the values 0 to 5 by position and are passed to the native call as numbers,
		/// so reordering or inserting members changes which event is queried.
		/// </summary>
		private enum SND_EVENT
		{
			All,
			RingLine1,
			RingLine2,
			KnownCallerLine1,
			RoamingLine1,
			RingVoip
		}
		/// <summary>
		/// On is 0, File 1, Vibrate 2 and None 3 by position; the ring-mode checks compare sstType
		/// against these, so the order has to match the native values.
		/// </summary>
		public enum SND_SOUNDTYPE
		{
			On,
			File,
			Vibrate,
			None
		}

		[DllImport("aygshell.dll", SetLastError = true)]
		private static extern uint SndSetSound(SND_EVENT seSoundEvent, ref SNDFILEINFO pSoundFileInfo, bool fSuppressUI);
		[DllImport("aygshell.dll", SetLastError = true)]
		private static extern int SndGetSound(SND_EVENT seSoundEvent, ref SNDFILEINFO pSoundFileInfo);

		/// <summary>
		/// Snapshots from GetSystemPowerStatus; OnDraw runs UpdateDisplay before it reads
		/// _currentStatus, so the battery text follows the battery.
		/// </summary>
		private SYSTEM_POWER_STATUS_EX2 _prevStatus = null;
		private SYSTEM_POWER_STATUS_EX2 _currentStatus = null;

        #region Initialization
        public TopBar()
        {
            // Initialization Code
            Font = ShellConfig.CreateFont(8f, FontStyle.Regular);
			FontBattery = ShellConfig.CreateFont(7f,FontStyle.Bold);

			m_topbar = ShellConfig.CreateImage("Topbar/Topbar.png");
			m_toplockImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Toplock.png");
			m_bluetoothImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Bluetooth.png");
			m_wifiImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Wifi.png");
			m_headsetImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Headset.png");
			m_muteImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Mute.png");
			m_soundImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Sound.png");
			m_airplaneImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Signal/Airplane.png");
			m_vibrateImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Vibrate.png");
			m_activesyncImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/ActiveSync.png");
			m_veryhighImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Signal/VeryHigh.png");
			m_highImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Signal/High.png");
			m_mediumImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Signal/Medium.png");
			m_lowImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Signal/Low.png");
			m_verylowImage = ShellConfig.CreatePerPixelAlphaImage("Topbar/Signal/VeryLow.png");
			

        	// Assemblies
        	_resourceAssembly = this.GetType().Assembly;
			
        }
        #endregion Initialization
		private void UpdateDisplay()
		{
			// Moves the last reading into _prevStatus before taking a new one, so the two fields
			// always hold consecutive readings.
			_prevStatus = _currentStatus;
			_currentStatus = CoreDLL.GetSystemPowerStatus();

			// Update display as appropriate
			DisplayBatteryStatus();
		}

		private void DisplayBatteryStatus()
		{
			// The first reading, while _prevStatus is still null, counts as a change; later
			// readings count only when BatteryLifePercent differs.
			if (_prevStatus == null ||
				_prevStatus.BatteryLifePercent != _currentStatus.BatteryLifePercent)
			{
				String.Format("{0:#00}%", _currentStatus.BatteryLifePercent);
			}
		}

		/// <summary>
		/// InVibrateMode, IsMuted and IsOn each query the sound for SND_EVENT.All afresh and test
		/// one sstType value; for the same reading at most one of the three is true, and a File
		/// type makes all three false.
		/// </summary>
		bool InVibrateMode()
		{
			// A fresh struct starts with sstType On (0), and the return value of SndGetSound is
			// not read, so the result depends on the native call filling f.
			SNDFILEINFO f = new SNDFILEINFO();
			SndGetSound(SND_EVENT.All, ref f);
			return f.sstType == SND_SOUNDTYPE.Vibrate;
		}

		bool IsMuted()
		{
			SNDFILEINFO f = new SNDFILEINFO();
			SndGetSound(SND_EVENT.All, ref f);
			return f.sstType == SND_SOUNDTYPE.None;
		}

		bool IsOn()
		{
			SNDFILEINFO f = new SNDFILEINFO();
			SndGetSound(SND_EVENT.All, ref f);
			return f.sstType == SND_SOUNDTYPE.On;
		}

		protected override void OnSetOwner()
		{
			// Set the topbar to it's smallest possible size
			SetInitialSize(new Size(0, 13));			
			// Registers the status properties the bar depends on; OnDraw reads SystemState
			// directly and does not use the change notifications.
			RegisterSystemStateChange(SystemProperty.PhoneMessageCount);			
			RegisterSystemStateChange(SystemProperty.PhoneUnreadPagedMessageCount);
			RegisterSystemStateChange(SystemProperty.PhoneNoService);
			RegisterSystemStateChange(SystemProperty.BluetoothStatePowerOn);
			RegisterSystemStateChange(SystemProperty.CradlePresent);
			RegisterSystemStateChange(SystemProperty.WiFiStatePowerOn);
			RegisterSystemStateChange(SystemProperty.HeadsetPresent);
			RegisterSystemStateChange(SystemProperty.PhoneOperatorName);
			RegisterSystemStateChange(SystemProperty.PhoneSignalStrength);
			RegisterSystemStateChange(SystemProperty.PhoneNetwork);
			// The power status is read before Layout, and again on every draw.
			UpdateDisplay();
			// Layout reads Owner.Width, so it runs here, after the owner is set and before the
			// timer starts the redraws.
			Layout();
			// The time is redrawn every second so that it keeps the time.
			SetUpdateTimer(1000);
			base.OnSetOwner();
		}

		protected override void Layout()
		{
			// The middle rectangle spans from Location.X to the owner's right edge at the bar's
			// height; an owner width of 480 with Location.X 0 gives a width of 480.
			int width = Owner.Width - Location.X;
			m_middleRectangle = new Rectangle(Location.X, Location.Y, width, Size.Height);
			
			// Mute, sound and vibrate share one slot at X+380; at most one of them is drawn, since
			// each tests a different value of the same sstType.
			m_muteRectangle = new Rectangle(Location.X + 380, Location.Y, 33, 35);
			m_soundRectangle = new Rectangle(Location.X + 380, Location.Y, 33, 35);
			
			m_vibrateRectangle = new Rectangle(Location.X + 380, Location.Y, 33, 35);

			// Offsets are fixed pixel positions from Location; the Wi-Fi and lock rectangles sit a
			// few pixels higher (Y-3 and Y-1) than the rest.
			m_bluetoothRectangle = new Rectangle(Location.X + 350, Location.Y, 32, 33);
			
			m_wifiRectangle = new Rectangle(Location.X + 310, Location.Y - 3, 33, 35);
			
			m_headsetRectangle = new Rectangle(Location.X + 280, Location.Y, 30, 30);

			m_toplockRectangle = new Rectangle(Location.X + 222, Location.Y - 1, 33, 36);
    		
			m_activesyncRectangle = new Rectangle(Location.X + 160, Location.Y, 33, 34);
			
			// The airplane rectangle and all five signal rectangles share the left slot at X+2.
			m_airplaneRectangle = new Rectangle(Location.X + 2, Location.Y, 35, 26);
			 
			m_veryhighRectangle = new Rectangle(Location.X + 2, Location.Y, 40, 30);
			
			m_highRectangle = new Rectangle(Location.X + 2, Location.Y, 40, 30);

			m_mediumRectangle = new Rectangle(Location.X + 2, Location.Y, 40, 30);

			m_lowRectangle = new Rectangle(Location.X + 2, Location.Y, 40, 30);

			m_verylowRectangle = new Rectangle(Location.X + 2, Location.Y, 40, 30);

			base.Layout();
		}

		/// <summary>
		/// Adds nothing to the base handling; new values show up when the one-second timer next
		/// redraws the bar.
		/// </summary>
		protected override void OnSystemStateChanged(SystemState property, object newValue)
		{
			base.OnSystemStateChanged(property, newValue);
		}

        protected override void OnDispose()
        {
            // Releases the background and the battery font; the FontBattery setter also disposes
            // the font it replaces.
            SafeDisposer.SafeDispose(m_topbar);
            SafeDisposer.SafeDispose(m_fontBattery);
            base.OnDispose();
        }
        /// Lock Status
        public bool Locked
        {
            get { return m_locked; }
            set { m_locked = value; }
        }
        /// <summary>
        /// Font of the battery percentage; replacing it disposes the old one.
        /// </summary>
        public Font FontBattery
        {
            get { return m_fontBattery; }
            set
            {
                SafeDisposer.SafeDispose(m_fontBattery);
                m_fontBattery = value;
            }
        }
		#region OnDraw
        protected override void OnDraw(Canvas canvas, Rectangle clipBounds)
        {
			#region Clip Test
            // Nothing is drawn unless the clip area overlaps the bar; all drawing, the icons
            // included, sits inside this test.
            if(m_middleRectangle.IntersectsWith(clipBounds))
			{
				// The background goes at the canvas origin (0, 0), not at Location, at full
				// opacity 255.
				canvas.AlphaBlend(m_topbar, 255, 0, 0);
				// Both brushes are created on each draw and disposed at the end of the using
				// block; redBrush serves only the critical battery state.
				using (Brush brush = new SolidBrush(ForeColor))
				using (Brush redBrush = new SolidBrush(Color.Red))
				{

					#region Time
					string text;
					if (Locked)
					{
						canvas.AlphaBlend(m_toplockImage, m_toplockRectangle);
					}
					else
					{
						// Invariant culture with HH gives a 24-hour clock, such as 09:41, whatever
						// the phone's language.
						text = DateTime.Now.ToString("HH:mm",CultureInfo.InvariantCulture);
						canvas.DrawString(text, Font, brush, Location.X + 210, Location.Y + 4);
					}
					#endregion

					#region Battery
					// Charging prefixes the percentage with a dot; Critical draws it in red, also
					// while charging; every other state uses the fore colour. All three read
					// _currentStatus.BatteryLifePercent, read afresh here.
					UpdateDisplay();
					if(SystemState.PowerBatteryState.HasFlag(BatteryState.Charging))
					{
						// The {0:#00} format pads to at least two digits: 7 gives .07%, 85 gives
						// .85% and 100 gives .100%.
						canvas.DrawString(String.Format(".{0:#00}%", _currentStatus.BatteryLifePercent), FontBattery, SystemState.PowerBatteryState.HasFlag(BatteryState.Critical) ? redBrush : brush, Location.X + 420, Location.Y + 4);
					}
					else if(SystemState.PowerBatteryState.HasFlag(BatteryState.Critical))
					{
						canvas.DrawString(String.Format("{0:#00}%", _currentStatus.BatteryLifePercent), FontBattery, redBrush, Location.X + 420, Location.Y + 4);
					}
					else
					{
						canvas.DrawString(String.Format("{0:#00}%", _currentStatus.BatteryLifePercent), FontBattery, brush, Location.X + 420, Location.Y + 4);
					}
					#endregion 

					#region ActiveSync
					String name;
					// While syncing, the ActiveSync icon is drawn at X+160 and the name limit is
					// 13: longer names become their first 10 characters plus "...", so a
					// 20-character name shows as 13.
					if(SystemState.ActiveSyncStatus == ActiveSyncStatus.Synchronizing)
					{
						// A null operator name becomes empty, so the Length test and Substring do
						// not throw.
						name = SystemState.PhoneOperatorName ?? String.Empty;
						if(name.Length > 13) name = name.Substring(0,10) + "...";
						canvas.DrawString(name, Font, brush, Location.X + 45, Location.Y + 4);
						canvas.AlphaBlend(m_activesyncImage, m_activesyncRectangle);
					}
					else
					{
						name = SystemState.PhoneOperatorName ?? String.Empty;
						// Without the icon the limit is 16: longer names become their first 13
						// characters plus "...", exactly 16, and a name of 16 characters is left
						// whole.
						if(name.Length > 16) name = name.Substring(0,13) + "...";
						canvas.DrawString(name, Font, brush, Location.X + 45, Location.Y + 4);
					}
					#endregion

					#region Flight Mode
					// The label is drawn at the same point as the operator name and after it, so
					// it paints over the name while the radio is off.
					if(SystemState.PhoneRadioOff)
					{
						canvas.DrawString("Flight Mode", Font, brush, Location.X + 45, Location.Y + 4);
					}
					#endregion
				}
				#endregion

				#region Topbar Icons
					// Each icon is drawn only while its state holds; nothing marks the off state,
					// so the bar background shows through.
					if (SystemState.BluetoothStatePowerOn) canvas.AlphaBlend(m_bluetoothImage, m_bluetoothRectangle);
					if (SystemState.WiFiStatePowerOn) canvas.AlphaBlend(m_wifiImage, m_wifiRectangle);
					if (SystemState.HeadsetPresent) canvas.AlphaBlend(m_headsetImage, m_headsetRectangle);
					// These three checks make separate native sound queries, one each per draw.
					if (IsOn()) canvas.AlphaBlend(m_soundImage, m_soundRectangle);
					if (IsMuted()) canvas.AlphaBlend(m_muteImage, m_muteRectangle);
					if (InVibrateMode()) canvas.AlphaBlend(m_vibrateImage, m_vibrateRectangle);
					// No service shows the airplane image in the left slot that the signal
					// rectangles also use.
					if (SystemState.PhoneNoService) canvas.AlphaBlend(m_airplaneImage, m_airplaneRectangle);
				#endregion
				}
			}
		#endregion

	}
}

#region Structs

namespace iPhoneUI.Win32
{
	/// <summary>
	/// Byte-sized to fit the one-byte field of SYSTEM_POWER_STATUS_EX2; Unknown is an alias for
	/// 0xFF, so both names compare equal.
	/// </summary>
	public enum ACLineStatus : byte
	{
		/// <summary>
		/// Offline
		/// </summary>
		AC_LINE_OFFLINE = 0x00,

		/// <summary>
		/// Online
		/// </summary>
		AC_LINE_ONLINE = 0x01,

		/// <summary>
		/// Backup power
		/// </summary>
		AC_LINE_BACKUP_POWER = 0x02,

		/// <summary>
		/// Unknown
		/// </summary>
		AC_LINE_UNKNOWN = 0xFF,

		Unknown = AC_LINE_UNKNOWN
	}

	/// <summary>
	/// Byte-sized to match the struct's last field; as with any enum, values outside the named ones
	/// can still arrive from the native call.
	/// </summary>
	public enum BatteryChemistry : byte
	{
		/// <summary>
		/// Alkaline
		/// </summary>
		BATTERY_CHEMISTRY_ALKALINE = 0x01,

		/// <summary>
		/// Nickel-cadmium (NiCd)
		/// </summary>
		BATTERY_CHEMISTRY_NICD = 0x02,

		/// <summary>
		/// Nickel metal hydride (NiMH)
		/// </summary>
		BATTERY_CHEMISTRY_NIMH = 0x03,

		/// <summary>
		/// Lithium-ion (Li-ion)
		/// </summary>
		BATTERY_CHEMISTRY_LION = 0x04,

		/// <summary>
		/// Lithium-ion polymer (Li-ion polymer)
		/// </summary>
		BATTERY_CHEMISTRY_LIPOLY = 0x05,

		/// <summary>
		/// Zinc-air (Zn-air)
		/// </summary>
		BATTERY_CHEMISTRY_ZINCAIR = 0x06,

		/// <summary>
		/// Unknown
		/// </summary>
		BATTERY_CHEMISTRY_UNKNOWN = 0xff
	}

	/// <summary>
	/// The values are bits except Unknown: 0xFF sets every bit, so a bitwise test for Charging also
	/// succeeds on an Unknown reading. Low is listed last but is 0x02 in value.
	/// </summary>
	public enum BatteryFlag : byte
	{
		/// <summary>
		/// High (&gt;66% charged)
		/// </summary>
		BATTERY_FLAG_HIGH = 0x01,

		/// <summary>
		/// Critical (&lt;5% charged)
		/// </summary>
		BATTERY_FLAG_CRITICAL = 0x04,

		/// <summary>
		/// Charging
		/// </summary>
		BATTERY_FLAG_CHARGING = 0x08,

		/// <summary>
		/// No battery
		/// </summary>
		BATTERY_FLAG_NO_BATTERY = 0x80,

		/// <summary>
		/// Unknown status
		/// </summary>
		BATTERY_FLAG_UNKNOWN = 0xFF,

		/// <summary>
		/// Low (&lt; 33% charged)
		/// </summary>
		BATTERY_FLAG_LOW = 0x02
	}

	/// <summary>
	/// The layout must match the native power status struct, so do not reorder the fields.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class SYSTEM_POWER_STATUS_EX2
	{
		/// <summary>
		/// The three byte-sized enums and bytes make the first four fields one byte each, so
		/// BatteryLifeTime starts at offset 4 and BatteryFullLifeTime at 8.
		/// </summary>
		public ACLineStatus ACLineStatus;
		public BatteryFlag BatteryFlag;
		public byte BatteryLifePercent;
		public byte Reserved1;
		public uint BatteryLifeTime;
		public uint BatteryFullLifeTime;
		/// <summary>
		/// Reserved2 fills offset 12, so the backup-battery bytes take 13 to 15 and
		/// BackupBatteryLifeTime starts at 16.
		/// </summary>
		public byte Reserved2;
		public BatteryFlag BackupBatteryFlag;
		public byte BackupBatteryLifePercent;
		public byte Reserved3;
		public uint BackupBatteryLifeTime;
		public uint BackupBatteryFullLifeTime;
		public uint BatteryVoltage;
		public uint BatteryCurrent;
		public uint BatteryAverageCurrent;
		public uint BatteryAverageInterval;
		public uint BatterymAHourConsumed;
		public uint BatteryTemperature;
		public uint BackupBatteryVoltage;
		/// <summary>
		/// The nine uints from offset 16 end at 52, so this byte sits at 52; the 53 bytes are
		/// rounded up to 4-byte alignment, giving Marshal.SizeOf 56.
		/// </summary>
		public BatteryChemistry BatteryChemistry;
	}

	/// <summary>
	/// The phone's system calls that the widgets read.
	/// </summary>
	public static class CoreDLL
	{
		/// <summary>
		/// The class instance is passed by reference and [Out] copies the native fields back into
		/// it; fUpdate set to true asks for a fresh reading in place of a cached one.
		/// </summary>
		[DllImport("coredll.dll")]
		private static extern uint GetSystemPowerStatusEx2([Out] SYSTEM_POWER_STATUS_EX2 pSystemPowerStatusEx2, uint dwLen, bool fUpdate);

		/// <summary>
		/// A fresh reading of the battery and power line.
		/// </summary>
		public static SYSTEM_POWER_STATUS_EX2 GetSystemPowerStatus()
		{
			SYSTEM_POWER_STATUS_EX2 status = new SYSTEM_POWER_STATUS_EX2();
			// A new instance on every call, so the object UpdateDisplay moves into _prevStatus is
			// never overwritten; dwLen is Marshal.SizeOf(status), 56 bytes by this layout.
			GetSystemPowerStatusEx2(status, (uint)Marshal.SizeOf(status), true);
			return status;
		}
	}
}
#endregion
