/*
 * Represents a data folder on disk and builds file paths inside it. Assigning the folder creates
 * the directory if it is missing. A folder comes from a full path, from a special system folder
 * combined with Shugar.DataPathTail, or as a named subfolder of an existing storage through
 * CreateSibling.
 */
using System;
using System.IO;

namespace Utilities.Helpers
{
    public class FileStorage
    {
        protected virtual void dataFolderChanged()
        { }

        private string dataFolder;
        public string DataFolder
        {
            get { return dataFolder; }
            private set
            {
                if (dataFolder != value)
                {
                    dataFolder = value;
                    if (!Directory.Exists(dataFolder))
                        Directory.CreateDirectory(dataFolder);
                }
                // The hook runs on every assignment, even when the value is unchanged.
                dataFolderChanged();
            }
        }

        /// <summary>
        /// Leaves DataFolder null until it is set. CreateSibling&lt;T&gt; needs this constructor
        /// for its new() constraint.
        /// </summary>
        public FileStorage()
        { }

        public FileStorage(string fullPath)
        {
            DataFolder = fullPath;
        }

        public FileStorage(Environment.SpecialFolder where, bool ByVersion)
            : this(Path.Combine(Environment.GetFolderPath(where), Shugar.DataPathTail(ByVersion)))
        {
        }

        public FileStorage(Environment.SpecialFolder where)
            : this(where, false)
        {
        }

        public string GetFilePath(string fileName)
        {
            return Path.Combine(DataFolder, fileName);
        }

        public FileStorage CreateSibling(string name)
        {
            return CreateSibling<FileStorage>(name);
        }

        public T CreateSibling<T>(string name) where T : FileStorage, new()
        {
            var child = new T();
            // The child's folder is nested inside this one. For DataFolder C:\Data and name Logs,
            // the child gets C:\Data\Logs, which is created on assignment.
            child.DataFolder = Path.Combine(DataFolder, name);

            return child;
        }
    }
}
