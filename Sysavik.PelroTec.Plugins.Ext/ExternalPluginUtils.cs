/*
 * Path helpers: they expand %NAME% environment variables, combine a file name with a base
 * directory, and strip that base directory off again to give a relative name.
 */
using System.IO;

namespace Sysavik.PelroTec.Plugins.Ext
{
    public static class ExternalPluginUtils
    {
        public static string ExpandEnvironmentVariables(string s)
        {
            // A null or empty string, or one with no percent sign, is returned unchanged without
            // calling Environment.
            if (!string.IsNullOrEmpty(s) && s.IndexOf('%') >= 0)
            {
                return System.Environment.ExpandEnvironmentVariables(s);
            }
            return s;
        }

        public static string GetFullFileName(string baseDir, string file)
        {
            baseDir = ExpandEnvironmentVariables(baseDir);
            file = ExpandEnvironmentVariables(file);

            if (!string.IsNullOrEmpty(baseDir))
            {
                return Path.Combine(baseDir, file);
            }
            return file;
        }

        public static string GetRelationFileName(string baseDir, string file)
        {
            if (!string.IsNullOrEmpty(baseDir))
            {
                // Adding a trailing separator keeps a partial folder name from matching. With a
                // backslash separator, base "C:\Tools" turns "C:\Tools\ping.exe" into "ping.exe"
                // but leaves "C:\ToolsOld\x.exe" whole.
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir = baseDir + Path.DirectorySeparatorChar;
                }
                if (file.StartsWith(baseDir, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    return file.Substring(baseDir.Length);
                }
            }
            return file;
        }
    }
}
