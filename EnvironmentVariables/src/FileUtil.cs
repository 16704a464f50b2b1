using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace EnvironmentVariables
{
    public static class FileUtil
    {
        private static readonly char[] invalidFileNameChars =
            Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").Distinct().ToArray();

        /// <summary>
        /// Replaces every character that is not allowed in a file name (on any system) by '_'.
        /// </summary>
        public static string toValidFileName(string name)
        {
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                if (chars[i] < 32 || invalidFileNameChars.Contains(chars[i]))
                    chars[i] = '_';
            return new string(chars);
        }

        /// <summary>
        /// True when the folder exists; with createIfMissing a missing folder is created first.
        /// </summary>
        public static bool checkDestination(string dir, bool createIfMissing)
        {
            if (String.IsNullOrEmpty(dir))
                return false;
            if (Directory.Exists(dir))
                return true;
            if (!createIfMissing)
                return false;
            try
            {
                Directory.CreateDirectory(dir);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string getDirectory(string file)
        {
            return Path.GetDirectoryName(file);
        }

        public static string getFileName(string path, bool trimExtension = false)
        {
            return trimExtension ? Path.GetFileNameWithoutExtension(path) : Path.GetFileName(path);
        }

        /// <summary>
        /// Waits up to the given number of seconds for a file that another writer holds; true as
        /// soon as it can be opened for reading.
        /// </summary>
        public static bool waitForFileToGetAvailable(string path, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                try
                {
                    using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                        return true;
                }
                catch (FileNotFoundException)
                {
                    return false;
                }
                catch (DirectoryNotFoundException)
                {
                    return false;
                }
                catch (IOException)
                {
                    if (DateTime.Now >= end)
                        return false;
                    Thread.Sleep(100);
                }
            }
        }
    }
}
