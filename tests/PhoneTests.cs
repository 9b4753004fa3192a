/*
 * Drives command pages through an opened device form and checks the entries they leave in
 * Device.Log and the radio or volume state they change. Each test clears the log right before the
 * action it checks, so only that action's entries are compared. Tests that change device state
 * either restore it or set it first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iPhoneUI;
using iPhoneUI.Commands;
using Microsoft.WindowsMobile.Status;
using Xunit;

public class PhoneTests
{
    /// <summary>
    /// Entries one vibration is expected to log, in this order.
    /// </summary>
    static readonly string[] Vibration = { "led 1 on", "led 1 off" };

    [Fact]
    public void RestartResetsOnlyWhenAnsweredYes()
    {
        using (var form = Device.Open())
        {
            // No must log nothing and Yes must log only the reset, so one form covers both
            // answers.
            foreach (DialogResult answer in new[] { DialogResult.No, DialogResult.Yes })
            {
                Device.ClearLog();
                // The Restart dialog has to be answered while GotoPage is still running, so this
                // timer's ticks answer it; disposing the timer when GotoPage returns keeps it from
                // answering a later dialog.
                using (var timer = new Timer { Interval = 100 })
                {
                    timer.Tick += (sender, e) =>
                    {
                        // ToList snapshots OpenForms so the loop doesn't enumerate the collection
                        // while dialogs close.
                        foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Text == "Restart").ToList())
                            open.DialogResult = answer;
                    };
                    timer.Start();
                    form.GotoPage("Restart");
                }
                Assert.Equal(answer == DialogResult.Yes ? new[] { "power state reset" } : new string[0], Device.Log());
            }
        }
    }

    [Fact]
    public void TogglesSwitchEachRadioTheOtherWayThenVibrate()
    {
        using (var form = Device.Open())
        {
            var radios = new[]
            {
                new { Name = "Wifi", Device = "wifi", On = (Func<bool>)(() => SystemState.WiFiStatePowerOn) },
                new { Name = "Bluetooth", Device = "bluetooth", On = (Func<bool>)(() => SystemState.BluetoothStatePowerOn) },
                new { Name = "Phone", Device = "phone", On = (Func<bool>)(() => !SystemState.PhoneRadioOff) },
            };
            foreach (var radio in radios)
            {
                bool before = radio.On();
                // The first pass flips the radio and the second flips it back, so the device ends
                // as it started; wifi starting on expects off with "radio wifi off" then the
                // vibration, then on with "radio wifi on".
                for (int i = 1; i <= 2; i++)
                {
                    Device.ClearLog();
                    form.GotoPage("Toggle" + radio.Name);
                    bool on = i == 1 ? !before : before;
                    Assert.Equal(on, radio.On());
                    Assert.Equal(new[] { "radio " + radio.Device + (on ? " on" : " off") }.Concat(Vibration), Device.Log());
                }
            }
        }
    }

    [Fact]
    public void VolumnSetsTheVolumeLowThenVibrates()
    {
        using (var form = Device.Open())
        {
            // Starting from HIGH makes the switch to LOW visible.
            WidgetHostForm.Volume = WidgetHostForm.Volumes.HIGH;
            Device.ClearLog();
            form.GotoPage("Volumn");
            Assert.Equal(WidgetHostForm.Volumes.LOW, WidgetHostForm.Volume);
            Assert.Equal(new[] { "volume 0x33333333" }.Concat(Vibration), Device.Log());
        }
    }

    [Fact]
    public void VolumeReadsTheSixLevelsAndAnythingElseAsOff()
    {
        foreach (WidgetHostForm.Volumes level in Enum.GetValues(typeof(WidgetHostForm.Volumes)))
        {
            WidgetHostForm.Volume = level;
            Assert.Equal(level, WidgetHostForm.Volume);
        }
        // A value outside the levels must read back as OFF.
        WidgetHostForm.Volume = (WidgetHostForm.Volumes)0x33336666;
        Assert.Equal(WidgetHostForm.Volumes.OFF, WidgetHostForm.Volume);
    }

    [Fact]
    public void OptionsShowsTheSettingsMenuThenVibrates()
    {
        using (var form = Device.Open())
        {
            Device.ClearLog();
            form.GotoPage("Options");
            // Single fails unless exactly one form is titled Settings; it is closed afterwards so
            // later tests don't find it.
            Form settings = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Settings");
            Assert.True(settings.Visible);
            Assert.Equal(Vibration, Device.Log());
            settings.Close();
        }
    }

    [Fact]
    public void FacebookOpensTheBrowserThenVibrates()
    {
        using (var form = Device.Open())
        {
            Device.ClearLog();
            form.GotoPage("Facebook");
            var watch = Stopwatch.StartNew();
            // The browser entry can arrive after GotoPage returns, so messages are pumped in 50 ms
            // steps for up to 5 seconds.
            while (!Device.Log().Contains("browser http://www.facebook.com") && watch.ElapsedMilliseconds < 5000)
                Device.Pump(50);
            // Sorting both sides ignores the order the entries were logged in.
            Assert.Equal(new[] { "browser http://www.facebook.com" }.Concat(Vibration).OrderBy(l => l), Device.Log().OrderBy(l => l));
        }
    }

    [Fact]
    public void ExitDeviceClosesTheShellThenVibrates()
    {
        // No using block, since the page itself should hide the shell; Pump lets that be processed
        // before Visible is read.
        var form = Device.Open();
        Device.ClearLog();
        form.GotoPage("ExitDevice");
        Device.Pump(100);
        Assert.False(form.Visible);
        Assert.Equal(Vibration, Device.Log());
    }

    [Fact]
    public void VibrateDrivesLedOneForTheConfiguredTime()
    {
        // Both VibratePhone methods must block for the time in Vibration.txt and return within one
        // more second, so 400 in the file accepts 400 to 1400 ms.
        int milliseconds = int.Parse(File.ReadAllText(Path.Combine(Device.Folder, "Vibration.txt")));
        foreach (Action vibrate in new Action[] { WidgetHostForm.VibratePhone, StartProcessCmdLet.VibratePhone })
        {
            Device.ClearLog();
            var watch = Stopwatch.StartNew();
            vibrate();
            Assert.InRange(watch.ElapsedMilliseconds, milliseconds, milliseconds + 1000);
            Assert.Equal(Vibration, Device.Log());
        }
    }
}
