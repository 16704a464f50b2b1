/*
 * Remembers, for each caller-chosen key, the folder of the last accepted file or folder choice,
 * and opens the next dialog under that key in that folder. File dialogs learn the folder through a
 * FileOk handler attached when they are built. The folder browser records it only after ShowDialog
 * returns OK. All keys share one static dictionary, which lives only as long as the process.
 */
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Forms
{
    /// <summary>
    /// File and folder dialogs that open in the folder last chosen under the same key.
    /// </summary>
    public static class SmartFileDialog
    {
        private static readonly Dictionary<string, string> lastFolders = new Dictionary<string, string>();

        /// <summary>
        /// A path that names an existing folder is stored as it is; any other path stores its
        /// parent, e.g. "C:\data\run1.csv" stores "C:\data". A null or empty path leaves the old
        /// entry in place.
        /// </summary>
        private static void remember(string key, string path)
        {
            if (!String.IsNullOrEmpty(path))
                lastFolders[key] = Directory.Exists(path) ? path : Path.GetDirectoryName(path);
        }

        private static T prepare<T>(T dialog, string key) where T : FileDialog
        {
            string folder;
            if (lastFolders.TryGetValue(key, out folder))
                dialog.InitialDirectory = folder;
            // The handler reads FileName at the moment the user confirms, so a cancelled dialog
            // stores nothing.
            dialog.FileOk += (s, e) => remember(key, dialog.FileName);
            return dialog;
        }

        public static SaveFileDialog getSaveFileDialog(string key)
        {
            return prepare(new SaveFileDialog(), key);
        }

        public static OpenFileDialog getOpenFileDialog(string key)
        {
            return prepare(new OpenFileDialog(), key);
        }

        public static DialogResult getFolderBrowserDialog(IWin32Window owner, string key, out string path)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                string folder;
                if (lastFolders.TryGetValue(key, out folder))
                    dialog.SelectedPath = folder;
                DialogResult result = dialog.ShowDialog(owner);
                // The out path is set even on Cancel, and may then be the folder that was pre-set.
                path = dialog.SelectedPath;
                if (result == DialogResult.OK)
                    remember(key, path);
                return result;
            }
        }
    }
}
