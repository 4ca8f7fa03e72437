using System.IO;

namespace MyUtilities
{
    /// <summary>
    /// File and folder helpers.
    /// </summary>
    public class IOUtils
    {
        public static void ensureDirectoryExists(string path)
        {
            // CreateDirectory does nothing when the folder exists.
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Creates an empty file when it is missing; returns true only when it was created.
        /// </summary>
        public static bool ensureFileExists(string path)
        {
            if (File.Exists(path))
            {
                return false;
            }
            File.WriteAllText(path, "");
            return true;
        }

        public static void writeToFileString(string path, string text)
        {
            File.WriteAllText(path, text);
        }

        public static string LoadFileContentsAsString(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
