/*
 * Checks what the widgets draw by rendering the device form to a bitmap and testing pixels: the
 * status bar for each device state, the clock, the page dots and the update timer. Device state
 * comes from environment variables that StatusBar and RenderWith set for one render and then
 * delete, so no test leaks state into another. Ink, Same and Shows are the pixel probes the
 * assertions are built on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using iPhoneUI;
using iPhoneUI.Shell;
using iPhoneUI.Widgets;
using Xunit;

public class WidgetTests
{
    /// <summary>
    /// Background colour of the Home page; Ink treats any other pixel as drawn.
    /// </summary>
    static readonly Color Home = Color.FromArgb(16, 32, 64);
    static readonly Rectangle Operator = Rectangle.FromLTRB(40, 0, 158, 24);
    static readonly Rectangle Battery = Rectangle.FromLTRB(410, 0, 480, 24);

    /// <summary>
    /// The status bar drawn with the device state given as NAME=value pairs.
    /// </summary>
    static Bitmap StatusBar(params string[] state)
    {
        // Only the text between the first and second '=' becomes the value.
        foreach (string pair in state)
            Environment.SetEnvironmentVariable(pair.Split('=')[0], pair.Split('=')[1]);
        try
        {
            using (var form = Device.Open())
                return Device.Render(form);
        }
        finally
        {
            // Setting a variable to null deletes it, so later renders see the default state again.
            foreach (string pair in state)
                Environment.SetEnvironmentVariable(pair.Split('=')[0], null);
        }
    }

    /// <summary>
    /// The open form drawn while the device variable has the value.
    /// </summary>
    static Bitmap RenderWith(WidgetHostForm form, string name, string value)
    {
        // Draws an already open form, with whatever the test has changed on it, under one extra
        // variable.
        Environment.SetEnvironmentVariable(name, value);
        try
        {
            return Device.Render(form);
        }
        finally
        {
            Environment.SetEnvironmentVariable(name, null);
        }
    }

    /// <summary>
    /// Stops at the first differing pixel; an empty area counts as the same.
    /// </summary>
    static bool Same(Bitmap a, Bitmap b, Rectangle area)
    {
        for (int x = area.Left; x < area.Right; x++)
            for (int y = area.Top; y < area.Bottom; y++)
                if (a.GetPixel(x, y) != b.GetPixel(x, y))
                    return false;
        return true;
    }

    /// <summary>
    /// The bounds of what is drawn over the Home background within the area.
    /// </summary>
    internal static Rectangle Ink(Bitmap bitmap, Rectangle area, Func<Color, bool> inked = null)
    {
        // The box starts inverted so the first drawn pixel sets every edge; right and bottom are
        // exclusive, so one drawn pixel at (5, 7) gives (5, 7, 1, 1), and none leaves right at -1
        // and returns Empty.
        int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
        for (int x = area.Left; x < area.Right; x++)
            for (int y = area.Top; y < area.Bottom; y++)
                if (inked != null ? inked(bitmap.GetPixel(x, y)) : bitmap.GetPixel(x, y).ToArgb() != Home.ToArgb())
                {
                    left = Math.Min(left, x); top = Math.Min(top, y);
                    right = Math.Max(right, x + 1); bottom = Math.Max(bottom, y + 1);
                }
        return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right, bottom);
    }

    static bool Shows(Bitmap bitmap, int x, int y, int r, int g, int b)
    {
        return bitmap.GetPixel(x, y).ToArgb() == Color.FromArgb(r, g, b).ToArgb();
    }

    [Fact]
    public void StatusBarShowsTheDeviceState()
    {
        using (var plain = StatusBar())
        {
            // With no variables set, something is drawn mid-bar, cyan shows at (396, 17), and the
            // yellow, green, blue, magenta, brown and battery-red pixels are all absent.
            Assert.NotEqual(Rectangle.Empty, Ink(plain, Rectangle.FromLTRB(205, 0, 260, 24)));
            Assert.False(Shows(plain, 238, 17, 255, 255, 0));
            Assert.True(Shows(plain, 396, 17, 0, 255, 255));
            Assert.False(Shows(plain, 326, 14, 0, 255, 0) || Shows(plain, 362, 16, 0, 0, 255) || Shows(plain, 295, 15, 255, 0, 255) || Shows(plain, 19, 13, 128, 64, 0));
            Assert.Equal(Rectangle.Empty, Ink(plain, Battery, c => c.R > 150 && c.G < 80));
            using (var form = Device.Open())
            using (var low = RenderWith(form, "DEVICE_BATTERY", "7"))
                Assert.False(Same(plain, low, Battery));
            using (var charging = StatusBar("DEVICE_BATTERY_STATE=Charging"))
                Assert.True(Ink(charging, Battery).Width > Ink(plain, Battery).Width);
            using (var critical = StatusBar("DEVICE_BATTERY_STATE=Critical"))
                Assert.NotEqual(Rectangle.Empty, Ink(critical, Battery, c => c.R > 150 && c.G < 80));
        }
        // A long operator name is cut with an ellipsis: 17 letters draw the same as 13 plus "...".
        using (var cut = StatusBar("DEVICE_OPERATOR=ABCDEFGHIJKLMNOPQ"))
        using (var expected = StatusBar("DEVICE_OPERATOR=ABCDEFGHIJKLM..."))
            Assert.True(Same(cut, expected, Operator));
        // With sync on, whose teal mark shows at (176, 17), 14 letters already draw as 10 plus
        // "...".
        using (var cut = StatusBar("DEVICE_OPERATOR=ABCDEFGHIJKLMN", "DEVICE_SYNC=1"))
        using (var expected = StatusBar("DEVICE_OPERATOR=ABCDEFGHIJ...", "DEVICE_SYNC=1"))
        {
            Assert.True(Same(cut, expected, Operator));
            Assert.True(Shows(cut, 176, 17, 0, 128, 128));
        }
        // Headset and no-service bring the magenta and brown pixels, and sound None turns (396,
        // 17) orange; Vibrate makes it purple and File draws nothing there.
        using (var icons = StatusBar("DEVICE_HEADSET=1", "DEVICE_NOSERVICE=1", "DEVICE_SOUND=None"))
        {
            Assert.True(Shows(icons, 295, 15, 255, 0, 255) && Shows(icons, 19, 13, 128, 64, 0) && Shows(icons, 396, 17, 255, 128, 0));
        }
        using (var vibrate = StatusBar("DEVICE_SOUND=Vibrate"))
            Assert.True(Shows(vibrate, 396, 17, 128, 0, 255));
        using (var silent = StatusBar("DEVICE_SOUND=File"))
            Assert.Equal(Rectangle.Empty, Ink(silent, Rectangle.FromLTRB(390, 5, 410, 30)));
    }

    [Fact]
    public void StatusBarShowsFlightModeAndTheLock()
    {
        using (var form = Device.Open())
        using (var named = StatusBar("DEVICE_OPERATOR=Flight Mode"))
        {
            // With the phone radio toggled and a blank operator, the operator area must match an
            // operator named Flight Mode; the toggle in finally restores the radio.
            form.GotoPage("TogglePhone");
            try
            {
                using (var off = RenderWith(form, "DEVICE_OPERATOR", " "))
                    Assert.True(Same(named, off, Operator));
            }
            finally
            {
                form.GotoPage("TogglePhone");
            }
            ((TopBar)Device.HostWidgets(form)["TopBar"]).Locked = true;
            using (var locked = Device.Render(form))
                Assert.True(Shows(locked, 238, 17, 255, 255, 0));
        }
    }

    [Fact]
    public void StatusBarRedrawsWhenARadioChanges()
    {
        using (var form = Device.Open())
        {
            var buffer = Device.Field<Bitmap>(form, "m_buffer");
            // Update timers are stopped so a change in the buffer can only come from the radio
            // toggle; 600 ms of pumping lets that redraw arrive.
            Device.StopUpdateTimers(form);
            bool before = Shows(buffer, 326, 14, 0, 255, 0);
            form.GotoPage("ToggleWifi");
            try
            {
                Device.Pump(600);
                Assert.NotEqual(before, Shows(buffer, 326, 14, 0, 255, 0));
            }
            finally
            {
                form.GotoPage("ToggleWifi");
            }
        }
    }

    /// <summary>
    /// The text drawn in the font is centred and as wide as the same text drawn on its own.
    /// </summary>
    static void AssertCentredText(Rectangle ink, string text, Font font)
    {
        // The centre must lie within 4 pixels of 240 and the width within 2 pixels of the same
        // text drawn alone on the Home colour, which Ink measures against.
        Assert.InRange(ink.Left + ink.Width / 2, 236, 244);
        using (var alone = new Bitmap(480, 200))
        using (var graphics = Graphics.FromImage(alone))
        using (var brush = new SolidBrush(Color.White))
        {
            graphics.Clear(Home);
            graphics.DrawString(text, font, brush, 0, 0);
            Assert.InRange(ink.Width - Ink(alone, new Rectangle(0, 0, 480, 200)).Width, -2, 2);
        }
    }

    [Fact]
    public void ClockShowsTheTimeAndTheDateCentred()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
        // Both cultures are tried because day and month names differ; the UI culture is restored
        // in finally.
        foreach (string name in new[] { "en-US", "fr-FR" })
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
            try
            {
                using (var form = Device.Open())
                using (var shot = Device.Render(form))
                using (var timeFont = ShellConfig.CreateFont(39, FontStyle.Regular))
                using (var dateFont = ShellConfig.CreateFont(9, FontStyle.Regular))
                {
                    DateTime now = DateTime.Now;
                    DateTimeFormatInfo format = Thread.CurrentThread.CurrentUICulture.DateTimeFormat;
                    // The time is drawn as HH:mm at size 39 and the date as the culture's day
                    // name, a comma and "MMMM d" at size 9.
                    AssertCentredText(Ink(shot, Rectangle.FromLTRB(0, 20, 375, 110)), now.ToString("HH:mm"), timeFont);
                    AssertCentredText(Ink(shot, Rectangle.FromLTRB(0, 125, 480, 170)), format.GetDayName(now.DayOfWeek) + ", " + now.ToString("MMMM d", format), dateFont);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }

    [Fact]
    public void PageDotsShowOneDotAPageWithTheCurrentOneActive()
    {
        using (var form = Device.Open())
        {
            var dots = (PageNavigator)Device.HostWidgets(form)["PageNavigator"];
            // Three dots, index 2 current: ink spans 204 to 264 on row 619 with dots 12 wide every
            // 24 pixels, and only the one at 252 is white.
            dots.Count = 3;
            dots.CurrentIndex = 2;
            using (var shot = Device.Render(form))
            {
                Assert.Equal(new Rectangle(204, 619, 60, 12), Ink(shot, Rectangle.FromLTRB(0, 600, 480, 640)));
                Assert.Equal(new Rectangle(252, 619, 12, 12), Ink(shot, Rectangle.FromLTRB(0, 600, 480, 640), c => c.ToArgb() == Color.White.ToArgb()));
            }
            // A single page draws no dots.
            dots.Count = 1;
            using (var shot = Device.Render(form))
                Assert.Equal(Rectangle.Empty, Ink(shot, Rectangle.FromLTRB(0, 600, 480, 640)));
        }
    }

    [Fact]
    public void UpdateTimerRedrawsTheWidgetUntilSuspended()
    {
        using (var form = Device.Open())
        {
            Widget clock = Device.CurrentPage(form).Widgets["Clock"];
            var buffer = Device.Field<Bitmap>(form, "m_buffer");
            Device.StopUpdateTimers(form);
            // Paints a red mark into the back buffer, pumps for 300 ms and reports whether a
            // redraw painted it back to the Home colour.
            Func<bool> redrawn = () =>
            {
                buffer.SetPixel(5, 60, Color.Red);
                Device.Pump(300);
                return buffer.GetPixel(5, 60).ToArgb() == Home.ToArgb();
            };
            // A 50 ms timer redraws the clock; Suspend stops those redraws and Resume brings them
            // back.
            clock.SetUpdateTimer(50);
            Assert.True(redrawn());
            clock.Suspend();
            Assert.False(redrawn());
            clock.Resume();
            Assert.True(redrawn());
        }
    }
}
