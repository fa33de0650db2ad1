/*
 * Applies a list of personal folder rules one at a time through the single-rule overload of
 * ManagePersonalFolderRule, passing false, and folds their return codes into one result. Progress
 * is recorded on the shared moBaton.Messages, whose process id and status are set for each item.
 * Diagnostics entry and exit wrap the whole run. A null list or a thrown exception adds a module
 * message and yields FAILURE.
 */
using System;
using System.Collections.Generic;

using Wrench_DataContract.PersonalFolder;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using System.Data.SqlClient;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        #region Wrench_BIZ_PersonalFolder_Service
        // Name: cImportRules.ManagePersonalFolderRule
        // Version: v.03.000
        // Purpose: manage the list of personal folder rules
        public CEnumerator.ReturnCode ManagePersonalFolderRule(List<PersonalFolder> oManagePersonalFolderRule)
        {
            // Starts at FAILURE, so an empty list, which skips the loop, also returns FAILURE.
            var rc = CEnumerator.ReturnCode.FAILURE;

            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            List<string> lstMsg = null;

            string
                strLogin = string.Empty;

            try
            {
                // Paired with the Exit call in finally, which runs on every path, including the
                // early return for a null list.
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CDBManager cDb = new CDBManager(ref moBaton);
                CTools cTools = new CTools(ref moBaton);
                List<string> lstRetMsg = new List<string>();

                if(oManagePersonalFolderRule is null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.CBIZ_PERSONALFOLDER, 2),
                        string.Empty);
                    return rc;
                }

                for (int idx = 0; idx < oManagePersonalFolderRule.Count; ++idx)
                {
                    //Add process id to messages
                    moBaton.Messages.ProcessId = (int)oManagePersonalFolderRule[idx].PROCESS_ID;

                    // The first item's result is kept, and any later non-success result replaces it,
                    // so an earlier failure carries forward.
                    var itemRc = ManagePersonalFolderRule(oManagePersonalFolderRule[idx], false);
                    // Example: results SUCCESS, FAILURE, SUCCESS set rc to SUCCESS, then FAILURE,
                    // and the last SUCCESS leaves FAILURE in place.
                    if (idx == 0 || itemRc != CEnumerator.ReturnCode.SUCCESS) rc = itemRc;

                    // Each item overwrites the status, so after the loop it holds only the last
                    // item's code.
                    moBaton.Messages.ProcessStatus = (int)itemRc;
                }
            }
            catch (Exception ex)
            {
                // The caught exception's text is passed into message 1, and rc is set to FAILURE.
                rc = CEnumerator.ReturnCode.FAILURE;
                lstMsg = new List<string>();
                lstMsg.Add(ex.Message);

                moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.CBIZ_PERSONALFOLDER, 1, forParams: lstMsg),
                        string.Empty);
            }

            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                diagnostics = null;
                lstMsg = null;
            }

            return rc;
        }
        #endregion
    }
}
