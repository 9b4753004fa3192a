/*
 * Gives the tests one way to open the shell the way Program.Main does, drive it with pumped
 * messages and direct mouse calls, reach its private fields by reflection, and read back the log.
 * Tests in this assembly run one at a time, since they share the log file, environment variables
 * and files beside the executable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using iPhoneUI;
using iPhoneUI.Shell;
using iPhoneUI.Widgets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens the shell as Program does and reads what the phone's stand-ins were asked to do.
/// </summary>
static class Device
{
    /// <summary>
    /// CodeBase is a file URI; going through Uri gives a plain local path to the program's folder.
    /// </summary>
    public static readonly string Folder = Path.GetDirectoryName(new Uri(typeof(WidgetHostForm).Assembly.CodeBase).LocalPath);
    static readonly string LogPath = Path.Combine(Path.GetTempPath(), "iPhoneUI.Tests.log");

    static Device()
    {
        // DEVICE_LOG names the file that Log reads back.
        Environment.SetEnvironmentVariable("DEVICE_LOG", LogPath);
    }

    public static void ClearLog()
    {
        // File.Delete does nothing when the file is absent, so clearing an empty log does not
        // throw.
        File.Delete(LogPath);
    }

    public static string[] Log()
    {
        return File.Exists(LogPath) ? File.ReadAllLines(LogPath) : new string[0];
    }

    /// <summary>
    /// The shipped shell, or a copy of it beside the exe changed by edit.
    /// </summary>
    public static WidgetHostForm Open(Func<string, string> edit = null)
    {
        string path = Path.Combine(Folder, "Shell.xml");
        if (edit != null)
        {
            // The copy sits beside Shell.xml so its image names resolve against the same folder.
            string copy = Path.Combine(Folder, "Shell.test.xml");
            File.WriteAllText(copy, edit(File.ReadAllText(path)));
            path = copy;
        }
        var form = new WidgetHostForm(new ShellConfig(path));
        form.StartPosition = FormStartPosition.Manual;
        form.GotoPage("Home");
        form.Show();
        // Pumping lets the shown form handle its queued messages before the test touches it.
        Pump(100);
        return form;
    }

    public static void Pump(int milliseconds)
    {
        var watch = Stopwatch.StartNew();
        // do-while runs DoEvents at least once, even for 0 milliseconds.
        do
        {
            Application.DoEvents();
            Thread.Sleep(5);
        } while (watch.ElapsedMilliseconds < milliseconds);
    }

    public static Bitmap Render(Form form)
    {
        var bitmap = new Bitmap(form.Width, form.Height);
        form.DrawToBitmap(bitmap, new Rectangle(Point.Empty, form.Size));
        return bitmap;
    }

    public static void Mouse(Form form, string action, int x, int y)
    {
        // Calls the form's protected OnMouseDown, OnMouseMove or OnMouseUp directly, as action
        // names them, with the left button and one click.
        typeof(Control).GetMethod("OnMouse" + action, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
    }

    public static T Field<T>(object instance, string name)
    {
        // The field is looked up on WidgetHostForm; a wrong name gives a null FieldInfo and a
        // NullReferenceException here.
        return (T)typeof(WidgetHostForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(instance);
    }

    /// <summary>
    /// Leaves the widgets' redraws to state changes alone.
    /// </summary>
    public static void StopUpdateTimers(WidgetHostForm form)
    {
        foreach (Widget widget in HostWidgets(form).Values.Concat(CurrentPage(form).Widgets.Values))
            widget.SetUpdateTimer(int.MaxValue);
    }

    public static IDictionary<string, Widget> HostWidgets(WidgetHostForm form)
    {
        return Field<IDictionary<string, Widget>>(form, "m_hostWidgets");
    }

    public static Page CurrentPage(WidgetHostForm form)
    {
        return Field<Page>(form, "m_currentPage");
    }
}
