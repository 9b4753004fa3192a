/*
 * Checks the shell's layout and navigation: the start screen's geometry and pixels, swiping
 * between pages, the idle lock and the Lock page, plus the placement, drag and image-scaling
 * helpers. Form tests go through Device to open the form, send mouse events, pump messages and
 * read private fields; the helper tests call PlaceWidget, DragState and ScaleSourceRectangle
 * directly.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using iPhoneUI;
using iPhoneUI.Widgets;
using Xunit;

public class ShellTests
{
    /// <summary>
    /// A complete horizontal swipe along the row at y 300.
    /// </summary>
    static void Drag(WidgetHostForm form, int from, int to)
    {
        Device.Mouse(form, "Down", from, 300);
        Device.Mouse(form, "Move", to, 300);
        Device.Mouse(form, "Up", to, 300);
    }

    [Fact]
    public void StartOpensTheHomePageBelowTheStatusBar()
    {
        using (var form = Device.Open())
        using (var shot = Device.Render(form))
        {
            Rectangle topBar = Device.HostWidgets(form)["TopBar"].ClientArea;
            Assert.Equal(new Size(480, 640), form.ClientSize);
            Assert.Equal(new Rectangle(0, 0, 480, 17), topBar);
            // The page takes what is left below the 17-pixel top bar: 640 - 17 = 623.
            Assert.Equal(new Rectangle(0, 17, 480, 623), form.PageBounds);
            Assert.Equal("Home", Device.CurrentPage(form).Name);
            Assert.Equal(Color.FromArgb(16, 32, 64), shot.GetPixel(240, 400));
            Assert.NotEqual(Rectangle.Empty, WidgetTests.Ink(shot, Rectangle.FromLTRB(0, 36, 480, 110)));
            // In the dots row, x 222 falls in the first, active white dot and 246 in the second,
            // grey one.
            Assert.Equal(Color.FromArgb(255, 255, 255), shot.GetPixel(222, 625));
            Assert.Equal(Color.FromArgb(128, 128, 128), shot.GetPixel(246, 625));
        }
    }

    [Fact]
    public void SwipeMovesBetweenPagesThatAreBuiltOnce()
    {
        using (var form = Device.Open())
        {
            var dots = (PageNavigator)Device.HostWidgets(form)["PageNavigator"];
            Page home = Device.CurrentPage(form);
            Device.Mouse(form, "Down", 400, 300);
            Device.Mouse(form, "Move", 300, 300);
            // Mid-drag, 100 pixels left of the press, the date's centre sits near 240 - 100 = 140,
            // so the page follows the finger.
            using (var shot = Device.Render(form))
            {
                Rectangle date = WidgetTests.Ink(shot, Rectangle.FromLTRB(0, 125, 480, 170));
                Assert.InRange(date.Left + date.Width / 2, 136, 144);
            }
            // Releasing after only 100 pixels keeps Home, as the same Page object.
            Device.Mouse(form, "Up", 300, 300);
            Assert.Same(home, Device.CurrentPage(form));

            Drag(form, 400, 100);
            Assert.Equal("Apps", Device.CurrentPage(form).Name);
            Assert.Equal(1, dots.CurrentIndex);
            Assert.Equal(2, dots.Count);
            Drag(form, 100, 400);
            Assert.Same(home, Device.CurrentPage(form));
            Assert.Equal(0, dots.CurrentIndex);
            Drag(form, 400, 100);
            // After three swipes the page map holds exactly Home then Apps, so each page is built
            // only once.
            Assert.Equal(new[] { "Home", "Apps" }, Device.Field<IDictionary<string, Page>>(form, "m_pageMap").Keys);
        }
    }

    [Fact]
    public void IdleTimeoutLocksPagesOtherThanHome()
    {
        // The idle timeout is cut to 600 ms by editing the shell XML before the form opens; idling
        // past it on Home logs nothing.
        using (var form = Device.Open(xml => xml.Replace("TimeOut=\"20000\"", "TimeOut=\"600\"")))
        {
            Device.ClearLog();
            Device.Pump(800);
            Assert.Empty(Device.Log());
            form.GotoPage("Apps");
            Device.Pump(300);
            // Mouse movement 300 ms into Apps restarts the timeout, so 300 ms later Apps still
            // shows; another 600 ms without input returns to Home and logs the idle power state.
            Device.Mouse(form, "Move", 10, 10);
            Device.Pump(300);
            Assert.Equal("Apps", Device.CurrentPage(form).Name);
            Device.Pump(600);
            Assert.Equal("Home", Device.CurrentPage(form).Name);
            Assert.Equal(new[] { "power state idle" }, Device.Log());
        }
    }

    [Fact]
    public void LockShowsHomeBeforeAnyPageOfThatName()
    {
        // Even with a page named Lock in the config, going to Lock shows Home, logs idle and never
        // builds that page.
        using (var form = Device.Open(xml => xml.Replace("</shell>", "<page Name=\"Lock\" Background=\"Backgrounds/Apps.png\" /></shell>")))
        {
            form.GotoPage("Apps");
            Device.ClearLog();
            form.GotoPage("Lock");
            Assert.Equal("Home", Device.CurrentPage(form).Name);
            Assert.Equal(new[] { "power state idle" }, Device.Log());
            Assert.DoesNotContain("Lock", Device.Field<IDictionary<string, Page>>(form, "m_pageMap").Keys);
        }
    }

    [Fact]
    public void PlaceWidgetSnapsToTheEdgesAndFillsBetween()
    {
        // Bounds run from y 10 to 610 and each widget is placed against those already placed: Top
        // widgets stack down from 10, Bottom ones up from 610 (570, then 560), Fill takes the 60
        // to 560 gap, and None keeps its own 5 by 50 size at the origin. Snapped widgets get the
        // full 480 width.
        var bounds = new Rectangle(0, 10, 480, 600);
        var placed = new List<Widget>();
        var expected = new[]
        {
            new { Snap = SnapStyle.Top, Height = 20, Area = new Rectangle(0, 10, 480, 20) },
            new { Snap = SnapStyle.Top, Height = 30, Area = new Rectangle(0, 30, 480, 30) },
            new { Snap = SnapStyle.Bottom, Height = 40, Area = new Rectangle(0, 570, 480, 40) },
            new { Snap = SnapStyle.Bottom, Height = 10, Area = new Rectangle(0, 560, 480, 10) },
            new { Snap = SnapStyle.Fill, Height = 0, Area = new Rectangle(0, 60, 480, 500) },
            new { Snap = SnapStyle.None, Height = 50, Area = new Rectangle(0, 0, 5, 50) },
        };
        foreach (var e in expected)
        {
            var widget = new PageNavigator { SnapStyle = e.Snap, Size = new Size(5, e.Height) };
            WidgetFactory.PlaceWidget(bounds, placed, widget);
            Assert.Equal(e.Area, widget.ClientArea);
            placed.Add(widget);
        }
    }

    [Fact]
    public void DragStateFollowsOnlyPressedMovesAlongItsAxis()
    {
        // A move must pass 6 pixels along the axis to start following, and the delta must pass 240
        // to give a direction.
        var drag = new DragState { StartThreshold = 6, CommitThreshold = 240, ContraintAxis = DragAxis.Horizontal };
        drag.Move(10, 10);
        Assert.Equal(Point.Empty, drag.DragAxisDelta);
        drag.Start(300, 300);
        // dx is exactly 6, not past the start threshold, and dy doesn't count, so nothing moves
        // yet.
        drag.Move(306, 310);
        Assert.Equal(Point.Empty, drag.DragAxisDelta);
        drag.Move(310, 350);
        // Only the x part of the move survives.
        Assert.Equal(new Point(10, 0), drag.DragAxisDelta);
        Assert.Equal(DragDirection.None, drag.Direction);
        // A delta of -240 is not past the commit threshold; -241 at x 59 gives Left and +241 gives
        // Right.
        drag.Move(60, 300);
        Assert.Equal(DragDirection.None, drag.Direction);
        drag.Move(59, 300);
        Assert.Equal(DragDirection.Left, drag.Direction);
        drag.Move(541, 300);
        Assert.Equal(DragDirection.Right, drag.Direction);
        // After Reset, moves are ignored until the next Start.
        drag.Reset();
        drag.Move(10, 10);
        Assert.Equal(Point.Empty, drag.DragAxisDelta);

        drag.ContraintAxis = DragAxis.Vertical;
        drag.Start(300, 300);
        drag.Move(0, 0);
        // On the vertical axis only y counts: -300 is Up, +300 is Down.
        Assert.Equal(new Point(0, -300), drag.DragAxisDelta);
        Assert.Equal(DragDirection.Up, drag.Direction);
        drag.Move(0, 600);
        Assert.Equal(DragDirection.Down, drag.Direction);
    }

    [Fact]
    public void ScaleSourceRectangleMapsTheClipOntoTheImage()
    {
        using (var image = new Bitmap(240, 320))
        {
            // The 240 by 320 image is half the 480 by 640 destination, so clip 48,64,96,128 halves
            // to 24,32,48,64; the clip is taken relative to the destination origin, so a clip
            // equal to an offset destination maps to the whole image.
            Assert.Equal(new Rectangle(24, 32, 48, 64), image.ScaleSourceRectangle(new Rectangle(0, 0, 480, 640), new Rectangle(48, 64, 96, 128)));
            Assert.Equal(new Rectangle(0, 0, 240, 320), image.ScaleSourceRectangle(new Rectangle(10, 20, 480, 640), new Rectangle(10, 20, 480, 640)));
        }
    }
}
