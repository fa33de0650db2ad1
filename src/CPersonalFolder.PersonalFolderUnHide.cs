/*
 * Reverses a folder hide for the current user. After the null check and
 * ValidatePersonalFolderUnHide pass, it runs the PERSONAL_FOLDER_HIDDEN_DELETE statement for the
 * folder id and user id. If that succeeds, it writes an UNHIDE_FOLDER log entry and clears that
 * user's folder structure cache. A failed execution or an exception leaves NOTSET.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.PersonalFolder;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        #region Methods Private/Public

        public CEnumerator.ReturnCode PersonalFolderUnHide(PersonalFolder oPersonalFolderUnHide)
        {
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.NOTSET;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;

            //LIST
            List<string> oSQL = null;
            List<string> oParams = null;

            bool bRsltflg = true;

            string sQLog = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);

                oDB = new CDBManager(ref moBaton);

                if (oPersonalFolderUnHide == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                               CEnumerator.MessageBankMsgCodes.PERSONALFLDR_REQ));
                    return eRC;
                }

                // The validator adds its own message when it fails, so this line only stops the
                // operation.
                if (ValidatePersonalFolderUnHide(oPersonalFolderUnHide) != CEnumerator.ReturnCode.SUCCESS)
                    return eRC;
                oSQL = new List<string>();
                oParams = new List<string>();

                #region Prepare Parameters for the update

                // Template parameters are positional, so this order (folder id, then user id) must
                // match the delete template. ValidatePersonalFolderUnHide passes the same two
                // values in the opposite order.
                oParams.Add(oPersonalFolderUnHide.personalFolderHeader.FOLDER_ID.ToString());

                oParams.Add(this.moBaton.iUserId.ToString());

                #endregion

                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONALFOLDER, CEnumerator.PersonalFolderSQL.PERSONAL_FOLDER_HIDDEN_DELETE, oParams));

                if (oSQL.Count > 0)
                {
                    // A failed execution returns NOTSET at once, with no log entry and no cache
                    // change.
                    if (oDB.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.SUCCESS)
                    {

                        // ManageLog fills sQLog, which LogOperation then records, so the two calls
                        // must stay in this order.
                        ManageLog(oPersonalFolderUnHide, CEnumerator.PersonalFolder.Operations.UNHIDE_FOLDER, ref sQLog);

                        LogOperation(CEnumerator.PersonalFolder.Operations.UNHIDE_FOLDER,
                            Convert.ToInt32(oPersonalFolderUnHide.personalFolderHeader.FOLDER_ID),
                            sQLog);

                        eRC = CEnumerator.ReturnCode.SUCCESS;

                        // Only the acting user's cache is cleared; other users' cached folder
                        // structures stay as they are.
                        ClearPersonalFolderStructureUserCache(new List<int>() { moBaton.iUserId });
                    }
                    else
                        return eRC;
                }


                // bRsltflg is never changed, so this sets SUCCESS whenever the execution above
                // succeeded.
                if (bRsltflg)
                    eRC = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message parameter, and eRC stays NOTSET.
                oSQL = new List<string>();
                oSQL.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                              CEnumerator.MessageBankMsgCodes.GENERIC_EXCEPTION, oSQL));
            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiag = null;
                oDB = null;
                oParams = null;
                oSQL = null;
            }

            return eRC;
        }
        #endregion

    }
}
