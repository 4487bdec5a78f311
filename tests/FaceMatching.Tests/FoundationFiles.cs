using System;
using System.IO;

namespace FaceMatching.Tests
{
    /// <summary>
    /// Installs the data files that ship with part 005 (LorvolinASE231\*.xml beside the test
    /// output) into %ProgramData%\LorvolinASE231, as the installer would.
    /// </summary>
    internal static class FoundationFiles
    {
        public static string DataDir
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LorvolinASE231"); }
        }

        /// <summary>
        /// The test output folder (where the referenced projects' files are copied).
        /// </summary>
        public static string OutputDir
        {
            get { return Path.GetDirectoryName(typeof(FoundationFiles).Assembly.Location); }
        }

        public static void Install()
        {
            Directory.CreateDirectory(DataDir);
            foreach (string file in Directory.GetFiles(Path.Combine(OutputDir, "LorvolinASE231"), "*.xml"))
            {
                File.Copy(file, Path.Combine(DataDir, Path.GetFileName(file)), true);
            }
        }
    }
}
