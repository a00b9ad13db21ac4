// Stands in for the maker's common library (Ixtevik.Common), which is not in this tree:
// the helpers the view models call on times and on the machine's processor, and the chapter editor's check of a
// window position against the screens.
using System;
using System.IO;
using Microsoft.Win32;

namespace Ixtevik.Common
{
    public static class PixUtility
    {
        private static readonly Lazy<bool> s_isCeleron = new Lazy<bool>(() =>
            ProcessorName().IndexOf("Celeron", StringComparison.OrdinalIgnoreCase) >= 0);

        /// <summary>Local time of a Unix time (seconds since 1970-01-01 UTC).</summary>
        public static DateTime ToLocalTime(long unixTime)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
        }

        /// <summary>Whether a window at this position and size overlaps one of the screens.</summary>
        public static bool IntersectsWithScreens(System.Windows.Point position, System.Windows.Size size)
        {
            var window = new System.Drawing.Rectangle((int)position.X, (int)position.Y, (int)size.Width, (int)size.Height);
            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                if (screen.Bounds.IntersectsWith(window))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Whether this machine's processor is a Celeron (read once).</summary>
        public static bool IsCeleronProcessor()
        {
            return s_isCeleron.Value;
        }

        // Windows names the processor in the registry; elsewhere /proc/cpuinfo does.
        private static string ProcessorName()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
                {
                    string name = key?.GetValue("ProcessorNameString") as string;
                    if (!string.IsNullOrEmpty(name))
                    {
                        return name;
                    }
                }
            }
            catch (Exception)
            {
            }
            try
            {
                foreach (string line in File.ReadLines("/proc/cpuinfo"))
                {
                    if (line.StartsWith("model name", StringComparison.Ordinal))
                    {
                        return line.Substring(line.IndexOf(':') + 1).Trim();
                    }
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }
    }
}
