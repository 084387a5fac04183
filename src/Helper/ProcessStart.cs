using System.Diagnostics;

namespace Helper
{
    public class ProcessStart
    {
        // runs the command line through cmd.exe, without a window, and waits for it to end
        public static void startProcess(string command)
        {
            ProcessStartInfo info = new ProcessStartInfo("cmd.exe", "/c " + command);
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }
    }
}
