using System;
using System.IO;
using System.Linq;

namespace Utility {
    public static class PathUtil {
        /// <summary>
        /// The exe's folder, against which relative paths are taken.
        /// </summary>
        private static string ExeDir {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// A relative path is taken from the exe's folder; a rooted one is only normalized.
        /// </summary>
        public static string GetAbsolutePath(string path) {
            return GetAbsolutePath(path, ExeDir);
        }

        /// <summary>
        /// A relative path is taken from baseDir; a rooted one is only normalized.
        /// </summary>
        public static string GetAbsolutePath(string path, string baseDir) {
            return Path.GetFullPath(Path.IsPathRooted(path) ? path : Path.Combine(baseDir, path));
        }

        /// <summary>
        /// The path of target as seen from the folder baseDir ("sub\file.txt", "..\other\file.txt").
        /// A target on another root (drive) is returned whole.
        /// </summary>
        public static string GetRelativePath(string baseDir, string target) {
            char[] seps = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string[] b = Path.GetFullPath(baseDir).Split(seps, StringSplitOptions.RemoveEmptyEntries);
            string full = Path.GetFullPath(target);
            string[] t = full.Split(seps, StringSplitOptions.RemoveEmptyEntries);
            int common = 0;
            while (common < b.Length && common < t.Length && string.Equals(b[common], t[common], StringComparison.OrdinalIgnoreCase)) {
                common++;
            }
            if (common == 0 && Path.GetPathRoot(full) != Path.DirectorySeparatorChar.ToString()) {
                return full;
            }
            var parts = Enumerable.Repeat("..", b.Length - common).Concat(t.Skip(common));
            return string.Join(Path.DirectorySeparatorChar.ToString(), parts);
        }
    }
}
