// Stand-in for the phone's Microsoft.WindowsMobile.Status library: the members the program uses.
// The radios are read from the native stand-in (ossvcs), the rest of the device's state from the
// DEVICE_* variables (see README).
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Status
{
    public enum SystemProperty
    {
        PhoneMessageCount,
        PhoneVoicemailCount,
        PhoneUnreadPagedMessageCount,
        PhoneNoService,
        BluetoothStatePowerOn,
        CradlePresent,
        WiFiStatePowerOn,
        HeadsetPresent,
        PhoneOperatorName,
        PhoneSignalStrength,
        PhoneNetwork
    }

    /// <summary>
    /// The library's BatteryState is a flags enum that also has NotPresent and Low; this stub has
    /// only three values, so DEVICE_BATTERY_STATE set to Low throws in Enum.Parse.
    /// </summary>
    public enum BatteryState
    {
        Normal,
        Charging,
        Critical
    }

    public enum ActiveSyncStatus
    {
        None,
        Synchronizing
    }

    public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

    public class ChangeEventArgs : EventArgs
    {
        public ChangeEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; private set; }
    }

    /// <summary>
    /// Raises Changed on the UI thread when the property's value changes; a timer polls it.
    /// </summary>
    public class SystemState : IDisposable
    {
        private readonly SystemProperty m_property;
        private readonly Timer m_timer = new Timer();
        private object m_value;

        public event ChangeEventHandler Changed;

        public SystemState(SystemProperty property, bool trackChanges)
        {
            m_property = property;
            m_value = Read(property);
            m_timer.Interval = 250;
            m_timer.Tick += Poll;
            m_timer.Enabled = trackChanges;
        }

        private void Poll(object sender, EventArgs e)
        {
            object value = Read(m_property);
            if (Equals(value, m_value))
                return;
            m_value = value;
            if (Changed != null)
                Changed(this, new ChangeEventArgs(value));
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }

        /// <summary>
        /// Only these five properties are read in this stub; any other gives null, so a SystemState
        /// on, for example, PhoneMessageCount never raises Changed, unlike the library, which
        /// reports that property's value and its changes.
        /// </summary>
        private static object Read(SystemProperty property)
        {
            switch (property)
            {
                case SystemProperty.PhoneNoService: return PhoneNoService;
                case SystemProperty.BluetoothStatePowerOn: return BluetoothStatePowerOn;
                case SystemProperty.WiFiStatePowerOn: return WiFiStatePowerOn;
                case SystemProperty.HeadsetPresent: return HeadsetPresent;
                case SystemProperty.PhoneOperatorName: return PhoneOperatorName;
                default: return null;
            }
        }

        public static bool BluetoothStatePowerOn { get { return RadioOn(3); } }
        public static bool WiFiStatePowerOn { get { return RadioOn(1); } }
        public static bool PhoneRadioOff { get { return !RadioOn(2); } }
        public static bool HeadsetPresent { get { return Flag("DEVICE_HEADSET"); } }
        public static bool PhoneNoService { get { return Flag("DEVICE_NOSERVICE"); } }
        public static string PhoneOperatorName { get { return Environment.GetEnvironmentVariable("DEVICE_OPERATOR") ?? "Carrier"; } }

        public static BatteryState PowerBatteryState
        {
            get
            {
                string state = Environment.GetEnvironmentVariable("DEVICE_BATTERY_STATE");
                return string.IsNullOrEmpty(state) ? BatteryState.Normal : (BatteryState)Enum.Parse(typeof(BatteryState), state, true);
            }
        }

        public static ActiveSyncStatus ActiveSyncStatus
        {
            get { return Flag("DEVICE_SYNC") ? ActiveSyncStatus.Synchronizing : ActiveSyncStatus.None; }
        }

        private static bool Flag(string name)
        {
            return Environment.GetEnvironmentVariable(name) == "1";
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RDD
        {
            public IntPtr pszDeviceName;
            public IntPtr pszDisplayName;
            public uint dwState;
            public uint dwDesired;
            public int DeviceType;
            public IntPtr pNext;
        }

        [DllImport("ossvcs.dll", EntryPoint = "#276")]
        private static extern uint GetWirelessDevice(ref IntPtr pDevice, int pDevVal);

        [DllImport("ossvcs.dll", EntryPoint = "#280")]
        private static extern uint FreeDeviceList(IntPtr pDevice);

        private static bool RadioOn(int deviceType)
        {
            IntPtr list = IntPtr.Zero;
            bool on = false;
            GetWirelessDevice(ref list, 0);
            for (IntPtr device = list; device != IntPtr.Zero; )
            {
                RDD rdd = (RDD)Marshal.PtrToStructure(device, typeof(RDD));
                if (rdd.DeviceType == deviceType)
                    on = rdd.dwState != 0;
                device = rdd.pNext;
            }
            FreeDeviceList(list);
            return on;
        }
    }
}
