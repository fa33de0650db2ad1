// Stands in for the satellite document server's Document.asmx, with the operations the proxy
// src/WrenchSatelliteDocumentServer/Document.cs calls, in its parameter names. A satellite server runs this same
// library against the same database; so does this stand-in: each call opens the caller's session from its token
// (CAccessControl.ManageLogin, as a gateway does, which also sets the server the token names) and runs the library's
// CDocument.CopyToVault, CopyFromVault or CheckOrCopyFile there. Operations answer 1 on success and -1 with the
// session's messages on failure, as the callers read. Our own code, written from the callers (CDocument.ProcessReplicationRequests, .CheckOrCopyFile, .CopyFromVault, .CopyToVault).
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;

namespace PelvaNix.StandIns
{
    /// <summary>
    /// The document service of the satellite servers.
    /// </summary>
    public sealed class CDocumentService
    {
        #region Operations
        /// <summary>Opens the session of the token; its refusal comes back in saMessages.</summary>
        public void InitializeService(string sToken, ref string[] saMessages)
        {
            CBaton oBaton = null;
            saMessages = Open(sToken, ref oBaton) ? new string[0] : Messages(oBaton);
        }

        /// <summary>Stores the file of sFileUrl in the vault as the file iFileId (relayed along aServerPath).</summary>
        public int CopyToVault(ref string sToken, string sFileUrl, int iFileId, string sOriginalFileName, ref long lFileSizeByte, ref string[] saMessages, int[] aServerPath)
        {
            long lSize = lFileSizeByte;
            int iResult = Run(sToken, ref saMessages, oDocument => oDocument.CopyToVault(sFileUrl, iFileId, sOriginalFileName, ref lSize, aServerPath?.ToList()));
            lFileSizeByte = lSize;
            return iResult;
        }

        /// <summary>Copies the vault file iFileId to the server iServerId (relayed along aServerPath); its URL comes back.</summary>
        public int CopyFromVault(ref string sToken, int iFileId, int iServerId, int[] aServerPath, ref string sFileUrl, int iFileOperation, ref string[] saMessages)
        {
            string sUrl = sFileUrl ?? string.Empty;
            int iResult = Run(sToken, ref saMessages, oDocument => oDocument.CopyFromVault(iFileId, iServerId, ref sUrl, aServerPath?.ToList(), (CEnumerator.Document.FileOperation)iFileOperation));
            sFileUrl = sUrl;
            return iResult;
        }

        /// <summary>Checks that a file is on the server iTargetServerId, copying it there when asked (relayed along aServerPath).</summary>
        public int CheckOrCopyFile(ref string sToken, int iTargetServerId, string sSourcePath, string sTargetPath, bool bIfNotExistsCopyPaste, bool bRemoveSourceFile, ref int[] aServerPath)
        {
            List<int> oPath = aServerPath?.ToList() ?? new List<int>();
            string[] saMessages = null;
            int iResult = Run(sToken, ref saMessages, oDocument => oDocument.CheckOrCopyFile(iTargetServerId, sSourcePath, sTargetPath, bIfNotExistsCopyPaste, bRemoveSourceFile, ref oPath));
            aServerPath = oPath.ToArray();
            return iResult;
        }
        #endregion

        #region Private
        /// <summary>
        /// Opens the token's session on a new baton, as a gateway does.
        /// </summary>
        private static bool Open(string sToken, ref CBaton oBaton)
        {
            bool bIdle = false;
            oBaton = new CBaton();
            return new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle) == CEnumerator.ReturnCode.Success;
        }

        /// <summary>
        /// Runs a library call in the token's session: 1 when it succeeds, else -1 with the session's messages.
        /// </summary>
        private static int Run(string sToken, ref string[] saMessages, Func<CDocument, CEnumerator.ReturnCode> oCall)
        {
            CBaton oBaton = null;
            try
            {
                if (!Open(sToken, ref oBaton))
                {
                    saMessages = Messages(oBaton);
                    return (int)CEnumerator.ReturnCode.Failure;
                }
                bool bDone = oCall(new CDocument(ref oBaton)) == CEnumerator.ReturnCode.Success;
                saMessages = Messages(oBaton);
                return bDone ? (int)CEnumerator.ReturnCode.Success : (int)CEnumerator.ReturnCode.Failure;
            }
            catch (Exception oException)
            {
                saMessages = Messages(oBaton).Concat(new[] { oException.Message }).ToArray();
                return (int)CEnumerator.ReturnCode.Failure;
            }
        }

        /// <summary>
        /// The texts of the session's messages.
        /// </summary>
        private static string[] Messages(CBaton oBaton)
        {
            return oBaton == null ? new string[0] : oBaton.Messages.Select(m => m.ToString()).ToArray();
        }
        #endregion
    }
}
