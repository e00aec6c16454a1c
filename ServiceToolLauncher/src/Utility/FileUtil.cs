using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Utility {
    public static class FileUtil {
        private const int ERROR_CANCELLED = 1223;

        /// <summary>
        /// Starts a program with administrator rights (the "runas" verb, which raises the UAC prompt).
        /// workDir null means the program's own folder. Returns false when the user declines the
        /// prompt; other start failures are thrown.
        /// </summary>
        public static bool RunElevated(string path, string arguments, string workDir, bool waitExit) {
            var pi = new ProcessStartInfo {
                FileName = path,
                Arguments = arguments ?? string.Empty,
                WorkingDirectory = workDir ?? Path.GetDirectoryName(path),
                UseShellExecute = true,
                Verb = "runas",
            };
            try {
                Process process = Process.Start(pi);
                if (process == null) {
                    return false;
                }
                if (waitExit) {
                    process.WaitForExit();
                }
                return true;
            } catch (Win32Exception e) when (e.NativeErrorCode == ERROR_CANCELLED) {
                return false;
            }
        }

        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB", "PB" };

        /// <summary>
        /// A byte count in the largest unit (1024 steps) that keeps it at 1 or more, with up to two
        /// decimals: 512 -> "512 B", 1536 -> "1.5 KB".
        /// </summary>
        public static string ToReadableSize(long size) {
            double value = size;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < Units.Length - 1) {
                value /= 1024;
                unit++;
            }
            return value.ToString("0.##", CultureInfo.InvariantCulture) + " " + Units[unit];
        }
    }
}
