/*
 * Checks an extent rule request before ExtentPersonalFolderRule acts on it. One GetData call runs
 * three queries: one keyed by the folder id, one taking the folder id with the current user, and
 * one looking up the distinct extent rule ids for that folder. Each returned table is then tested
 * in order. The first failing test adds its message and returns NOTSET. SUCCESS means all three
 * tests passed, and any exception leaves NOTSET with a generic message.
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

        public CEnumerator.ReturnCode ValidateExtentPersonalFolderRule(ExtentPersonalFolderRule oExtentPersonalFolderRule)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.NOTSET;

            CDBManager oDB = null;

            //LIST
            List<string> oParams = null;
            List<string> oSQL = null;

            DataSet oDs = null;

            string sExtentRules = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);

                oDB = new CDBManager(ref moBaton);

                if (oExtentPersonalFolderRule == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                               CEnumerator.MessageBankMsgCodes.PERSONALFLDR_REQ));
                    return eRC;
                }

                // Duplicates are removed before joining, so ids 5, 7, 5 give "5,7". The distinct
                // count checked against the third table below is computed the same way.
                sExtentRules = string.Join(",", oExtentPersonalFolderRule.ExtentRuleIds.Select(c => c).Distinct().ToArray());
                oSQL = new List<string>();
                oParams = new List<string>();

                oParams.Add(oExtentPersonalFolderRule.FolderId.ToString());

                // The first query receives only the folder id, and its SQL passes through
                // FilterFields with FOLDER_ID before it is queued.
                oSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PERSONALFOLDER, CEnumerator.PersonalFolderSQL.PFPTD_ID_VALIDATION, oParams), "FOLDER_ID"));

                // The user id is appended to the same list, so the second query receives the
                // folder id and then the user id.
                oParams.Add(this.moBaton.iUserId.ToString());

                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONALFOLDER, CEnumerator.PersonalFolderSQL.PERSONAL_FOLDER_ID_VALIDATION, oParams));

                // A new list resets the parameters, so the third query receives the folder id and
                // the joined rule ids but not the user id.
                oParams = new List<string>();

                oParams.Add(oExtentPersonalFolderRule.FolderId.ToString());

                oParams.Add(sExtentRules);

                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONALFOLDER, CEnumerator.PersonalFolderSQL.ExtentPersonalFolderRule, oParams));

                oDs = new DataSet();

                oDs = oDB.GetData(oSQL);
                // An empty first table is reported as PERSONALFLDR_RULE_NO_EXIST and stops
                // validation.
                if ((oDs != null && oDs.Tables.Count > 0) && ((oDs.Tables[0].Rows.Count < 1)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                                CEnumerator.MessageBankMsgCodes.PERSONALFLDR_RULE_NO_EXIST));
                    return eRC;
                }

                // The second table, from the folder and user query, must contain a row; otherwise
                // PERSONALFLDR_NO_FOLDER is reported.
                if (oDs.Tables[1].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                                CEnumerator.MessageBankMsgCodes.PERSONALFLDR_NO_FOLDER));
                    return eRC;
                }

                // Each distinct rule id must come back as exactly one row. For ids 5, 7, 5 the
                // distinct count is 2, so a third table with one row fails with
                // PERSONALFLDR_TECHDATA_PROVIDER_MISSING.
                if (oExtentPersonalFolderRule.ExtentRuleIds.Select(c => c).Distinct().Count() != oDs.Tables[2].Rows.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                                CEnumerator.MessageBankMsgCodes.PERSONALFLDR_TECHDATA_PROVIDER_MISSING));
                    return eRC;
                }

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
