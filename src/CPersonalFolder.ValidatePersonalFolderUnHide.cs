/*
 * Checks that a folder can be unhidden for the current user. It runs
 * PERSONAL_FOLDER_UNHIDE_VALIDATE once and requires the first returned table to contain a row.
 * PersonalFolderUnHide calls this before it runs its delete statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.PersonalFolder;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        #region Methods Private/Public
     
        /// <summary>
        /// Returns SUCCESS when the check passes and NOTSET otherwise, with the reason added to
        /// moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode ValidatePersonalFolderUnHide(PersonalFolder oPersonalFolderHide)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.NOTSET;

            CDBManager oDB = null;

            //LIST
            List<string> oParams = null;
            List<string> oSQL = null;

            bool bRsltflg = true;


            //DATASET
            DataSet oDs = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);

                oDB = new CDBManager(ref moBaton);

                if (oPersonalFolderHide == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                               CEnumerator.MessageBankMsgCodes.PERSONALFLDR_REQ));
                    return eRC;
                }
                oSQL = new List<string>();
                oParams = new List<string>();

                // The user id goes first and the folder id second, the reverse of
                // PersonalFolderUnHide's own statement. The template reads its parameters by
                // position, so this order matters.
                oParams.Add(this.moBaton.iUserId.ToString());
                oParams.Add(oPersonalFolderHide.personalFolderHeader.FOLDER_ID.ToString());
                //SQL
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONALFOLDER, CEnumerator.PersonalFolderSQL.PERSONAL_FOLDER_UNHIDE_VALIDATE, oParams));

                oDs = new DataSet();

                oDs = oDB.GetData(oSQL);

                // No row means nothing matched this user and folder, which is reported as
                // PERSONALFLDR_NO_FOLDER.
                if ((oDs != null && oDs.Tables.Count > 0) && ((oDs.Tables[0].Rows.Count < 1)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                                CEnumerator.MessageBankMsgCodes.PERSONALFLDR_NO_FOLDER));
                    return eRC;
                }

                // bRsltflg is never changed, so passing the row check yields SUCCESS.
                if (bRsltflg)
                    eRC = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the message parameter, and eRC stays NOTSET.
                oSQL = new List<string>();
                oSQL.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                              CEnumerator.MessageBankMsgCodes.GENERIC_EXCEPTION, oSQL));
            }
            finally
            {

                // The finally block also runs on the early returns, so the diagnostic OUT entry is
                // written on every path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiag = null;
                oDB = null;
                oSQL = null;
                oParams = null;
                oDs = null;

            }

            return eRC;
        }

        #endregion
    }
}
