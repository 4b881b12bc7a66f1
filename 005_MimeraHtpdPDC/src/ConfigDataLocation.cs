/*
 * Holds one process-wide base directory that callers can replace. It defaults to the entry
 * assembly's folder, or to the current directory when that folder is not available.
 */
using System;
using System.IO;
using System.Reflection;

namespace Mimera.Htpd.PDC
{
    /// <summary>
    /// Explicitly need to initialize (set BasePath)
    /// </summary>
    public static class ConfigDataLocation
    {
        private static string basePath = GetDefaultBasePath();
        public static string BasePath 
        { 
            get { return basePath; } 
            // Relative values are resolved against the current directory at the moment they are
            // set, so later directory changes do not move the stored path.
            set { basePath = Path.GetFullPath(value); } 
        }

        private static string GetDefaultBasePath()
        {
            string basePath = null;
            // GetEntryAssembly can return null when there is no managed entry point, so the
            // current directory serves as the fallback.
            if (Assembly.GetEntryAssembly() != null)
            {
                basePath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }
            if (basePath == null)
            {
                basePath = Environment.CurrentDirectory;
            }

            return basePath;
        }
    }
}
