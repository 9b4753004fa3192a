/*
 * Runs a configured file as a command. Execute launches FullPath, passing Arguments when they are
 * non-empty, and then calls VibratePhone. Each launcher writes failures to debug output and
 * swallows them, so VibratePhone runs even when nothing started. VibratePhone reads a millisecond
 * count from Vibration.txt and holds Led 1 on for that long.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using iPhoneUI.Shell;
using System.Reflection;
using System.Threading;
using iPhoneUI.Widgets;


namespace iPhoneUI.Commands
{
    public class StartProcessCmdLet : ICmdLet
    {
        string m_FullPath;
        string m_Arguments;

        [DllImport("aygshell.dll")]
        private static extern uint SndPlaySync(string pszSoundFile, uint dwFlags);

        public static void VibratePhone()
        {
            // The file is looked up in the directory of the executing assembly's code base, not in
            // the current directory.
            string path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            path = Path.Combine(path, "Vibration.txt");
            string content;

            // Only the first line is read, and it must parse as an int. A missing file or a
            // non-numeric line throws out of VibratePhone and Execute.
            using (StreamReader sr = new StreamReader(path))
            {
                content = sr.ReadLine();
            }

            Console.WriteLine(content);

           var led= new Led();

            led.SetLedStatus(1, Led.LedState.On);
            // Blocks the calling thread for the whole duration; for example, 200 in the file keeps
            // the LED on for 200 ms.
            Thread.Sleep(int.Parse(content)); //Milliseconds
            led.SetLedStatus(1, Led.LedState.Off);

        }

        public StartProcessCmdLet()
        {
        }

        public string FullPath
        {
            set { m_FullPath = value; }
            get { return m_FullPath; }
        }

        public string Arguments
        {
            set { m_Arguments = value; }
            get { return m_Arguments; }
        }

        public bool IsValid
        {
            // False when FullPath is null or the file is absent, since File.Exists returns false
            // for both.
            get { return File.Exists(FullPath); }
        }

        public void Execute()
        {
            // Null and empty Arguments both take the single-argument path, which picks a launcher
            // by the file extension.
            if (string.IsNullOrEmpty(Arguments))
                Start(FullPath);
            else
                Start(FullPath, Arguments);
            VibratePhone();
        }

        static void Start(string path)
        {
            // The match ignores case, so "APP.EXE" goes to StartProcess and any other extension
            // goes to StartLink.
            if (Path.GetExtension(path).Equals(".exe", StringComparison.OrdinalIgnoreCase))
                StartProcess(path);
            else
                StartLink(path);
        }

        static void StartLink(string FileName)
        {
            // Unlike the other two launchers, no File.Exists check comes before the start.
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = FileName;
                Process p = new Process();
                p.StartInfo = psi;
                p.Start();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        static void StartProcess(string FileName)
        {
            try
            {
                if (!File.Exists(FileName))
                    return;

                ProcessStartInfo psi = new ProcessStartInfo();
                // Only this launcher sets UseShellExecute explicitly.
                psi.UseShellExecute = true;
                psi.FileName = FileName;
                Process p = new Process();
                p.StartInfo = psi;
                p.Start();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Used only when Arguments is non-empty; it returns silently if the file does not exist.
        /// </summary>
        static void Start(string FileName, string args)
        {
            try
            {
                if (!File.Exists(FileName))
                    return;

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = FileName;
                psi.Arguments = args;
                Process p = new Process();
                p.StartInfo = psi;
                p.Start();

            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }


    }
}
