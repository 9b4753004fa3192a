/*
 * Checks the command objects against the real shell form: navigation switches the page, and
 * starting a program runs it with or without arguments and logs a vibration whether or not the
 * file exists.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using iPhoneUI.Commands;
using Xunit;

public class CommandTests
{
    /// <summary>
    /// A program that writes its arguments to a file beside it, and that file.
    /// </summary>
    static string Program(string name, out string output)
    {
        // The folder is wiped on each call, so the output file holds only lines from this test's
        // runs.
        string folder = Path.Combine(Path.GetTempPath(), "iPhoneUI.Tests");
        string path = Path.Combine(folder, name);
        output = Path.Combine(folder, "out");
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        Directory.CreateDirectory(folder);
        // $* joins the arguments with spaces, so a call with none appends the line [].
        File.WriteAllText(path, "#!/bin/sh\necho \"[$*]\" >> \"" + output + "\"\n");
        Process.Start("chmod", "+x " + path).WaitForExit();
        return path;
    }

    static string[] Wait(string output, int lines)
    {
        var watch = Stopwatch.StartNew();
        // Ends once enough lines exist or after five seconds; a timeout then fails the assertion,
        // or throws if nothing was written at all.
        while ((!File.Exists(output) || File.ReadAllLines(output).Length < lines) && watch.ElapsedMilliseconds < 5000)
            Device.Pump(50);
        return File.ReadAllLines(output);
    }

    [Fact]
    public void NavigationCmdLetSwitchesItsOwnerToItsPage()
    {
        using (var form = Device.Open())
        {
            new NavigationCmdLet { Owner = form, Page = "Apps" }.Execute();
            Assert.Equal("Apps", Device.CurrentPage(form).Name);
        }
    }

    [Fact]
    public void StartProcessCmdLetLaunchesWithAndWithoutArgumentsThenVibrates()
    {
        string output;
        var command = new StartProcessCmdLet { FullPath = Program("tool.exe", out output), Arguments = "one two" };
        Device.ClearLog();
        command.Execute();
        // The vibration is read right after Execute returns, before waiting on the program's
        // output.
        Assert.Equal(new[] { "led 1 on", "led 1 off" }, Device.Log());
        command.Arguments = null;
        command.Execute();
        // The two programs run independently and may append in either order, so the lines are
        // sorted before comparing.
        Assert.Equal(new[] { "[one two]", "[]" }, Wait(output, 2).OrderByDescending(l => l));
    }

    [Fact]
    public void StartProcessCmdLetOpensOtherFilesThroughTheShellAndSkipsMissingOnes()
    {
        string output;
        var command = new StartProcessCmdLet { FullPath = Program("tool.sh", out output) };
        Assert.True(command.IsValid);
        command.Execute();
        Assert.Equal(new[] { "[]" }, Wait(output, 1));

        foreach (string arguments in new[] { null, "one" })
        {
            command = new StartProcessCmdLet { FullPath = Path.Combine(Path.GetDirectoryName(output), "missing.exe"), Arguments = arguments };
            Assert.False(command.IsValid);
            Device.ClearLog();
            command.Execute();
            Assert.Equal(new[] { "led 1 on", "led 1 off" }, Device.Log());
        }
    }
}
