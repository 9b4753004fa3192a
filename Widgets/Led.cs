/*
 * Passes a settings block to the native NLedSetDevice to switch an LED on or off.
 */
using System.Runtime.InteropServices;

namespace iPhoneUI.Widgets
{
    /// <summary>
    /// Switches one of the phone's notification LEDs; LED 1 is the vibrator.
    /// </summary>
    public class Led
    {
        public enum LedState
        {
            Off,
            On
        }

        private const int NLED_SETTINGS_INFO_ID = 2;

        /// <summary>
        /// Sequential layout keeps the fields in the order the native structure expects, so they
        /// must not be reordered.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NLED_SETTINGS_INFO
        {
            public int LedNum;
            public int OffOnBlink;
            public int TotalCycleTime;
            public int OnTime;
            public int OffTime;
            public int MetaCycleOn;
            public int MetaCycleOff;
        }

        [DllImport("coredll.dll")]
        private static extern bool NLedSetDevice(int nDeviceId, ref NLED_SETTINGS_INFO pInput);

        public void SetLedStatus(int led, LedState state)
        {
            NLED_SETTINGS_INFO info = new NLED_SETTINGS_INFO();
            info.LedNum = led;
            // Off is 0 and On is 1; the timing fields are left at 0.
            info.OffOnBlink = (int)state;
            NLedSetDevice(NLED_SETTINGS_INFO_ID, ref info);
        }
    }
}
