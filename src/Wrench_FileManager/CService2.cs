using System.IO;
using System.Threading.Tasks;
using Wrench_Shared;

namespace Wrench_FileManager
{
    /// <summary>
    /// File service of parts: the files the file manager keeps for a part, in the folder
    /// PARTS/&lt;part id&gt; under its root.
    /// </summary>
    public class CService2
    {
        #region Data Members

        private CBaton moBaton;

        #endregion

        #region Constructor

        /// <summary>A part file service of the session.</summary>
        public CService2(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        #endregion

        #region Methods

        /// <summary>Deletes every file kept for the part (its folder).</summary>
        public Task DeleteAllPartDocumentsAsync(int iPartId)
        {
            return Task.Run(() =>
            {
                string sFolder = Path.Combine(CFileManager.RootPath, "PARTS", iPartId.ToString());
                if (Directory.Exists(sFolder))
                {
                    Directory.Delete(sFolder, true);
                }
            });
        }

        #endregion
    }
}
