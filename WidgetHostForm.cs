/*
 * Hosts the shell's full-screen window. It builds the configured host widgets once, shows one page
 * at a time in the area below them, and switches pages when a page raises Navigate or when
 * GotoPage is called. GotoPage also treats a fixed set of names as device actions (exit, lock,
 * restart, radio toggles, volume, settings) that run instead of a page switch, most of them
 * followed by a timed LED pulse. Painting goes through an off-screen bitmap holding the page with
 * the host widgets drawn on top. An inactivity timer is restarted by mouse events and switched off
 * on the Home page; when it fires, it returns to Home and forces the idle power state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;
using iPhoneUI.Widgets;
using iPhoneUI.Shell;

namespace iPhoneUI {
	public class WidgetHostForm : Form, IWidgetOwner {
		/// <summary>
		/// Its designer interval of 20000 ms is replaced in the constructor by the configured
		/// TimeOut; Enabled is set from the current page name, so it runs only off the Home page.
		/// </summary>
		private Timer timeoutTimer;
		
		[DllImport("aygshell.dll")]
		static extern uint SndPlaySync(string pszSoundFile, uint dwFlags);
		
		[DllImport("coredll.dll")]
        internal static extern int SetSystemPowerState(string psState, int StateFlags, int Options);
        const int POWER_FORCE = 0x1000;
        const int POWER_STATE_IDLE = 0x00100000;
        const int POWER_STATE_RESET = 0x00800000;

        /// <summary>
        /// The ossvcs.dll radio functions are imported by ordinal rather than by name;
        /// GetWirelessDevice fills pDevice with the head of a native linked list of RDD nodes that
        /// FreeDeviceList must release.
        /// </summary>
        [DllImport("ossvcs.dll", EntryPoint = "#276", CharSet = CharSet.Unicode)]
        private static extern uint GetWirelessDevice(ref IntPtr pDevice, int pDevVal);

        /// <summary>
        /// The field order and types must match the native list node, because SetDeviceState reads
        /// each node with Marshal.PtrToStructure and follows pNext to the next one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RDD
        {
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pszDeviceName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pszDisplayName;
            public uint dwState;
            public uint dwDesired;
            public int DeviceType;
            public IntPtr pNext;
        }

        [StructLayout(LayoutKind.Auto)]
        private struct RADIODEVSTATE
        {
            public const int RADIODEVICES_ON = 1;
            public const int RADIODEVICES_OFF = 0;
        }

        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
        private struct RADIODEVTYPE
        {
            public const int RADIODEVICES_MANAGED = 1;
            public const int RADIODEVICES_PHONE = 2;
            public const int RADIODEVICES_BLUETOOTH = 3;
        }

        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Unicode)]
        private struct SAVEACTION
        {
            public const int RADIODEVICES_DONT_SAVE = 0;
            public const int RADIODEVICES_PRE_SAVE = 1;
            public const int RADIODEVICES_POST_SAVE = 2;
        }

        [DllImport("ossvcs.dll", EntryPoint = "#273", CharSet = CharSet.Unicode)]
        private static extern uint ChangeRadioState(ref RDD pDevice, int dwState,
            int saveAction);

        [DllImport("ossvcs.dll", EntryPoint = "#280", CharSet = CharSet.Unicode)]
        private static extern uint FreeDeviceList(IntPtr pDevice);

        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern int waveOutSetVolume(IntPtr device, int volume);

        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern int waveOutGetVolume(IntPtr device, ref int volume);
		
		
		private IContainer components = null;
		public enum Volumes
		{
		    OFF = 0x0,
            LOW = 0x33333333,
            NORMAL = 0x66666666,
            MEDIUM = unchecked((int)0x99999999),
            HIGH = unchecked((int)0xCCCCCCCC),
            VERY_HIGH = -1
		};
		
		/// <summary>
		/// Host widgets and the paint buffer are owned by this form and released here with the
		/// designer components.
		/// </summary>
		protected override void Dispose(bool disposing)
        {
			if(disposing)
            {
				if(components != null)
                {
					components.Dispose();
				}
				SafeDisposer.DisposeAll(m_hostWidgets.Values);
				SafeDisposer.SafeDispose(m_buffer);
			}
			base.Dispose(disposing);
		}
		
		#region Designer generated code
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WidgetHostForm));
			this.timeoutTimer = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// timeoutTimer
			// 
			this.timeoutTimer.Interval = 20000;
			this.timeoutTimer.Tick += new System.EventHandler(this.timeoutTimer_Tick);
			// 
			// WidgetHostForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(480, 640);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimizeBox = false;
			this.Name = "WidgetHostForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Reads the first line of Vibration.txt, stored beside the executing assembly, as a count
        /// of milliseconds, then holds LED 1 on for that long. Example: a line "500" gives a 500 ms
        /// pulse. The calling thread is blocked for that time, and a missing file or a non-numeric
        /// line throws.
        /// </summary>
        public static void VibratePhone()
        {
			string assemblyDirectory = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
			string configPath = Path.Combine(assemblyDirectory, "Vibration.txt");
                
            string line;
                using (StreamReader file = new StreamReader(configPath))
                {
                    line = file.ReadLine();
                }
            System.Console.WriteLine(line);
            Led led = new Led();
            led.SetLedStatus(1, Led.LedState.On);
                        //sleep from value in vibration.txt
			System.Threading.Thread.Sleep(Int32.Parse(line));
			
			led.SetLedStatus(1, Led.LedState.Off);
        }


        /// <summary>
        /// Returns false only when the device list cannot be fetched, or when a radio is being
        /// switched on and the last matching ChangeRadioState call failed. If no device has the
        /// requested type, err keeps the 0 from GetWirelessDevice and the result is true.
        /// </summary>
        private bool SetDeviceState(int dwDevice, int dwState)
        {
            IntPtr pDevice = IntPtr.Zero;
            RDD rdd;
            uint err = GetWirelessDevice(ref pDevice, 0);
            if (err != 0)
                return false;

            // The head pointer is kept because pDevice is advanced during the walk, and
            // FreeDeviceList needs the start of the list.
            IntPtr pDeviceList = pDevice;
            while (pDevice != IntPtr.Zero)
            {
                // Every node of the requested type is changed, not only the first one.
                rdd = (RDD)Marshal.PtrToStructure(pDevice, typeof(RDD));
                if (rdd.DeviceType == dwDevice)
                {
                    err = ChangeRadioState(ref rdd, dwState, SAVEACTION.RADIODEVICES_PRE_SAVE);
                }
                pDevice = rdd.pNext;
            }
            FreeDeviceList(pDeviceList);
            if (err == 0 || dwState == RADIODEVSTATE.RADIODEVICES_OFF)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The getter maps a reading to an enum member only on an exact match; any other level
        /// reads as OFF. Example: 0x33333333 gives LOW, 0x40004000 gives OFF. The setter passes the
        /// member's integer straight to waveOutSetVolume.
        /// </summary>
        public static Volumes Volume
        {
        get
        {
            int i = 0;
            waveOutGetVolume(IntPtr.Zero, ref i);
            switch (i) {
                case ((int) Volumes.OFF): return Volumes.OFF;
                case ((int) Volumes.LOW): return Volumes.LOW;
                case ((int) Volumes.NORMAL): return Volumes.NORMAL;
                case ((int) Volumes.MEDIUM): return Volumes.MEDIUM;
                case ((int) Volumes.HIGH): return Volumes.HIGH;
                case ((int) Volumes.VERY_HIGH): return Volumes.VERY_HIGH;
                default: return Volumes.OFF;
                }
        }
        set
        {
            waveOutSetVolume(IntPtr.Zero, (int)value);
        }
        }
		
		/// <summary>
		/// Pages are created on first visit and cached by name, so a page keeps its state when it
		/// is revisited.
		/// </summary>
		private IDictionary<string, Page> m_pageMap = new Dictionary<string, Page>();
		private IDictionary<string, Widget> m_hostWidgets = new Dictionary<string, Widget>();
		
		private WidgetHostForm() {
		}

		/// <summary>
		/// The configuration receives the form size first, so later scaling, page creation and
		/// widget placement use the real screen dimensions.
		/// </summary>
		public WidgetHostForm(ShellConfig shellConfig) {
			System.Diagnostics.Debug.Assert(shellConfig != null);
			InitializeComponent();

			m_shellConfig = shellConfig;
			m_shellConfig.SetConfiguration(Width, Height);

			m_pageFactory = new PageFactory(this);
			// The buffer is sized once to the form; OnPaint draws everything into it.
			m_buffer = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);

			foreach(WidgetConfig widgetConfig in m_shellConfig.HostConfig.Widgets) {
				Widget widget = WidgetFactory.CreateWidget(this, widgetConfig);
				// Each widget is placed against the widgets already added, so the order of the
				// configuration list decides the layout. Add throws if two widgets share a name.
				WidgetFactory.PlaceWidget(ClientRectangle, m_hostWidgets.Values, widget);
				m_hostWidgets.Add(widgetConfig.Name, widget);
			}

			timeoutTimer.Interval = m_shellConfig.HostConfig.TimeOut;
		}

		/// <summary>
		/// The listed names are actions rather than pages. Lock and Restart skip the vibration
		/// pulse. Any other name is looked up as a page in the shell configuration.
		/// </summary>
		public void GotoPage(string name) {

			if( name == "ExitDevice")
            	{
			ExitDevice( );
			VibratePhone();
		}
		else if( name == "Facebook")
            	{
                	FaceBook( );
			VibratePhone();
		}
		else if( name == "Lock")
            	{
			Lock( );
		}
		else if( name == "Options")
            	{
			Options( );
			VibratePhone();
		}
		else if( name == "Restart")
            	{
			Restart( );
		}
		else if( name == "ToggleBluetooth")
            	{
			ToggleBluetooth( );
			VibratePhone();
		}
		else if( name == "TogglePhone")
            	{
				TogglePhone( );
			VibratePhone();
		}

		else if( name == "ToggleWifi")
            	{
			ToggleWifi( );
			VibratePhone();
		}
		else if( name == "Volumn")
            	{
			Volumn( );
			VibratePhone();
		}

			else
			{
				// The old page is unhooked and suspended before the switch. Otherwise it would
				// keep running, and revisiting it would attach a second Navigate handler.
				if(m_currentPage != null) {
					m_currentPage.Navigate -= m_currentPage_Navigate;
					m_currentPage.Suspend();
				}

				if(!m_pageMap.ContainsKey(name))
					m_pageMap.Add(name, m_pageFactory.CreatePage(m_shellConfig.GetPage(name), PageBounds));
				m_currentPage = m_pageMap[name];

				m_currentPage.Navigate += m_currentPage_Navigate;

				// The new page configures the shared host widgets for itself. A reference to a
				// name that is not a host widget throws KeyNotFoundException.
				foreach(WidgetRefConfig widgetRefConfig in m_currentPage.WidgetRefs) {
					m_hostWidgets[widgetRefConfig.Name].SetProperties(widgetRefConfig.Properties);
				}

				//the home page (springboard) does not timeout
				timeoutTimer.Enabled = m_currentPage.Name != "Home";
					
				// The page is resumed only after its widgets are configured, and a full repaint
				// follows.
				m_currentPage.Resume();
				Invalidate();

			}
		}

        public Size ScaleSize(Size size) {
			return ShellConfig.ScaleSize(size);
		}

		public int ScaleX(int x) {
			return ShellConfig.ScaleX(x);
		}

		public int ScaleY(int y) {
			return ShellConfig.ScaleY(y);
		}
		

		void m_currentPage_Navigate(object sender, NavigationEventArgs args) {
			GotoPage(args.Target);
		}
		
		/// <summary>
		/// Application.Exit closes the message loop; the GotoPage branch still calls VibratePhone
		/// after this returns.
		/// </summary>
		private void ExitDevice()
        {
            Application.Exit();
        }
        /// <summary>
        /// Starts the device browser on a fixed web address, as a separate process.
        /// </summary>
        private void FaceBook()
        {
            System.Diagnostics.Process.Start("/Windows/IExplore.exe", "http://www.facebook.com");
        }
        /// <summary>
        /// Goes to Home first, which also stops the inactivity timer, then forces the idle power
        /// state.
        /// </summary>
        private void Lock()
        {
            GotoPage("Home");
            SetSystemPowerState(null, POWER_STATE_IDLE, POWER_FORCE);
        }
        private void Options()
        {
			var settings = new SettingsMenu();
			settings.Show();
        }
        private void Restart()
        {
            // The second button, No, is the default, so dismissing the dialog without choosing
            // does not reset the device.
            DialogResult result = MessageBox.Show("Are you sure you want to restart device?", "Restart", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.Yes)
            {
                SetSystemPowerState(null, POWER_STATE_RESET, POWER_FORCE);
            }
        }
        /// <summary>
        /// Each toggle reads the current state from SystemState and requests the opposite through
        /// SetDeviceState, ignoring its result.
        /// </summary>
        private void ToggleBluetooth()
        {
            if (SystemState.BluetoothStatePowerOn)
                SetDeviceState(RADIODEVTYPE.RADIODEVICES_BLUETOOTH, RADIODEVSTATE.RADIODEVICES_OFF);
            else
                SetDeviceState(RADIODEVTYPE.RADIODEVICES_BLUETOOTH, RADIODEVSTATE.RADIODEVICES_ON);
        }
        private void TogglePhone()
        {
            if (SystemState.PhoneRadioOff)
                SetDeviceState(RADIODEVTYPE.RADIODEVICES_PHONE, RADIODEVSTATE.RADIODEVICES_ON);
            else
                SetDeviceState(RADIODEVTYPE.RADIODEVICES_PHONE, RADIODEVSTATE.RADIODEVICES_OFF);
        }
        private void ToggleWifi()
        {
            if (SystemState.WiFiStatePowerOn)
                SetDeviceState(RADIODEVTYPE.RADIODEVICES_MANAGED, RADIODEVSTATE.RADIODEVICES_OFF);
            else
                SetDeviceState(RADIODEVTYPE.RADIODEVICES_MANAGED, RADIODEVSTATE.RADIODEVICES_ON);
        }

        /// <summary>
        /// Always sets the fixed LOW level rather than stepping through the levels.
        /// </summary>
        private void Volumn()
        {
            waveOutSetVolume(IntPtr.Zero, (int)Volumes.LOW);
        }
		private void Navigate(object sender, NavigationEventArgs args) {
			if(!string.IsNullOrEmpty(args.Target))
				GotoPage(args.Target);
		}
		
		public Rectangle PageBounds {
			get {
				// Pages fill the area below the lowest host widget that is not snapped to the
				// bottom; bottom widgets are drawn over the page. Max throws on an empty
				// sequence, so at least one such host widget must be configured. Example: widgets
				// ending at 40 on a 640-high form give a page rectangle from y=40, 600 high.
				int bottom = m_hostWidgets.Values.Where(w => w.SnapStyle != SnapStyle.Bottom).Max(w => w.ClientArea.Bottom);
				return new Rectangle(0, bottom, ClientRectangle.Width, Height - bottom);
			}
		}

		/// <summary>
		/// Explicit implementation for widgets, returning the form's own width.
		/// </summary>
		int IWidgetOwner.Width { get { return Width; } }

		/// <summary>
		/// Every pointer event restarts the inactivity countdown and forwards the coordinates to
		/// the current page, so a page must already be shown.
		/// </summary>
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) {
			ResetTimeoutTimer();
			m_currentPage.OwnerMouseDown(e.X, e.Y);
			base.OnMouseDown(e);
		}
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e) {
			ResetTimeoutTimer();
			m_currentPage.OwnerMouseUp(e.X, e.Y);
			base.OnMouseUp(e);
		}
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e) {
			ResetTimeoutTimer();
			m_currentPage.OwnerMouseMove(e.X, e.Y);
			base.OnMouseMove(e);
		}

		/// <summary>
		/// Widgets and pages call this to mark a region dirty; OnPaint redraws only that clip area
		/// later.
		/// </summary>
		public void Update(Rectangle rectangle) {
			Invalidate(rectangle);
		}

		protected override void OnPaint(PaintEventArgs e) {
			// Page first, then host widgets, so the widgets appear over the page. Bottom-snapped
			// widgets therefore cover the lower part of the page.
			using (var g = Graphics.FromImage(m_buffer)) {
				g.Clear(Color.Black);
				m_currentPage.Draw(g, e.ClipRectangle);
				var canvas = new Canvas(g);
				foreach (var widget in m_hostWidgets.Values) {
					widget.Draw(canvas, e.ClipRectangle);
				}
			}
			// Only the clip rectangle is copied from the buffer to the screen.
			e.Graphics.DrawImage(m_buffer, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Left empty so the form is not erased before OnPaint. OnPaint covers the clip area from
		/// the buffer, and erasing first would show a black frame between paints.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e) {
			//noop
		}

        protected override void OnActivated(EventArgs e)
        {
            if (m_currentPage != null)
                m_currentPage.Resume();
			Invalidate();
			timeoutTimer.Enabled = m_currentPage.Name != "Home";
			base.OnActivated(e);
        }

		/// <summary>
		/// The timer is stopped while another window is active, so the device does not lock in the
		/// background. OnActivated re-enables it for non-Home pages.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
        {
			timeoutTimer.Enabled = false;
			if (m_currentPage != null) m_currentPage.Suspend();
			base.OnDeactivate(e);
        }


        /// <summary>
        /// Switching Enabled off and on restarts the countdown from the full interval. It does
        /// nothing when the timer is off, so Home stays untimed.
        /// </summary>
        void ResetTimeoutTimer() {
          if (timeoutTimer.Enabled) {
            timeoutTimer.Enabled = false;
            timeoutTimer.Enabled = true;
          }
        }
		/// <summary>
		/// Fires after a full interval with no mouse input on a non-Home page.
		/// </summary>
		private void timeoutTimer_Tick(object sender, EventArgs e)
        {
            Lock();
			
        }

		ShellConfig m_shellConfig;
		PageFactory m_pageFactory;
		Page m_currentPage;
		Bitmap m_buffer;		
	}
}
