using System.Diagnostics;
using System.IO;

namespace BelviLix.Plugins
{
    /// <summary>
    /// Runs the vendor's updater program for this plug-in.
    /// </summary>
    public class Updater
    {
        private readonly string updaterExe;
        private readonly string arguments;

        public Updater(string updaterExe, string product, string pluginName, string registrySubKey, bool silent)
        {
            this.updaterExe = updaterExe;
            this.arguments = $"\"{product}\" \"{pluginName}\" \"{registrySubKey}\" {silent}";
        }

        /// <summary>The updater's exit code: above 0 while an update is being installed; 0 without the updater.</summary>
        public int Check(bool showUpToDate)
        {
            if (!File.Exists(updaterExe))
            {
                return 0;
            }
            using (Process process = Process.Start(new ProcessStartInfo(updaterExe, $"{arguments} {showUpToDate}") { UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
