using System;
using System.Configuration;
using System.IO;
using Wrench_Shared;

namespace Wrench_FileManager
{
    /// <summary>
    /// The local file store of the library: a folder given by the host setting FileManagerRoot
    /// (the system temporary folder when it is not set), with a temporary area beneath it.
    /// </summary>
    public partial class CFileManager
    {
        #region Private Members

        private const string TEMP_FOLDER = "Temp";
        private CBaton moBaton;

        #endregion

        #region Constructor

        /// <summary>A file manager working for the session of the baton.</summary>
        /// <param name="roBaton">Baton of the session.</param>
        public CFileManager(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion

        #region Public Methods

        /// <summary>The temporary folder of the file store (made when missing), ending with a separator.</summary>
        public string GetTempFilePath()
        {
            string sPath = Path.Combine(RootPath, TEMP_FOLDER);
            Directory.CreateDirectory(sPath);
            return sPath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? sPath : sPath + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Deletes the files of a folder last written before a time; with bIncludeSubFolders, those of
        /// its sub-folders too, removing the sub-folders left empty.
        /// </summary>
        /// <param name="sPath">Folder to clear.</param>
        /// <param name="dtBefore">Files written before this time are deleted.</param>
        /// <param name="bIncludeSubFolders">Whether sub-folders are cleared as well.</param>
        /// <returns>The number of files deleted.</returns>
        public int ClearFiles(string sPath, DateTime dtBefore, bool bIncludeSubFolders)
        {
            int iDeleted = 0;
            if (string.IsNullOrEmpty(sPath) || !Directory.Exists(sPath))
            {
                return iDeleted;
            }
            foreach (string sFile in Directory.GetFiles(sPath))
            {
                try
                {
                    if (File.GetLastWriteTime(sFile) < dtBefore)
                    {
                        File.Delete(sFile);
                        iDeleted++;
                    }
                }
                catch (IOException)
                {
                    // a file still in use stays for the next clearing
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            if (bIncludeSubFolders)
            {
                foreach (string sFolder in Directory.GetDirectories(sPath))
                {
                    iDeleted += ClearFiles(sFolder, dtBefore, true);
                    if (Directory.GetFileSystemEntries(sFolder).Length == 0)
                    {
                        Directory.Delete(sFolder);
                    }
                }
            }
            return iDeleted;
        }

        #endregion
    }
}
