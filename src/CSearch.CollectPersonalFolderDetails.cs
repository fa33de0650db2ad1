/*
 * Builds one search SQL string for each folder row in the input set and appends it to sFolderInfo.
 * It first reads the company's project-security settings for the logged-in user. It then loads
 * each FOLDER_ID's definition, checks that the folder is static, and picks a query template by
 * owner sub-type, using the view mode and any custom criteria. It fills the live-criteria tags,
 * optionally wraps the query in a project-security template, and finally wraps it in a search
 * template. The call returns Successful only after every row is handled; an early Failed leaves
 * the strings built so far in sFolderInfo.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{   
    public partial class CSearch
    {
        /// <summary>
        /// sFolderInfo is always replaced with a new list, so anything the caller passed in is
        /// discarded. Each entry corresponds to one input folder that produced a query; folders
        /// that yield no SQL are skipped without an entry.
        /// </summary>
        private CEnumerator.ReturnCode CollectPersonalFolderDetails(DataSet oDsInput, ref List<string> sFolderInfo)
        {
            // ResourceError is what the caller sees for empty input and for any exception, because
            // only the end of the try block sets Successful.
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.ResourceError;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            CPersonalFolder oPF = new CPersonalFolder(ref moBaton);
            CDBManager oDBMgr = null;
            List<string> sMsg = null;
            List<string> sArgs = null;
            List<string> lstSQLArgs = null;
            List<string> sSingleFolderSQL = null;
            DataSet odsResult = null;
            DataSet odsCompany = null;
            int iFolderType = -1;
            int iViewMode = -1;
            int iOwnerType = -1;
            int iSecurity = -1;
            int iShowProIndDocs = -1;
            int iCriteriaId = -1;

            sFolderInfo = new List<string>();
            List<string> sCustomFolderSQL = new List<string>();

            string sRule_Inter = string.Empty;
            string sReferenceWS = string.Empty;

            // The tag strings use the enum member names. For example, the Workspace member gives
            // "_#WRENCH_TAG_START#_Workspace_#WRENCH_TAG_END#_", which is later replaced in each
            // folder query.
            string sWorkSpaceID = "_#WRENCH_TAG_START#_" + CEnumerator.PersonalFolder.LiveCriteria.Workspace.ToString() + "_#WRENCH_TAG_END#_";
            string sAlertID = "_#WRENCH_TAG_START#_" + CEnumerator.PersonalFolder.LiveCriteria.Alert.ToString() + "_#WRENCH_TAG_END#_";
            // The date is taken once, before the loop, so every folder's alert tag gets the same
            // timestamp.
            string sCurrDate = oTool.GetDate(CEnumerator.TimeAccuracy.Accurate, false, CEnumerator.Utilities.CustomDateFormat.YouForgotWhatYouAre3);
            string sSearchSQLString = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEnter);

                // An empty input returns ResourceError before any database access, with
                // sFolderInfo already set to an empty list.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEARCH, 2), "");
                    return functionReturnValue;
                }

                oDBMgr = new CDBManager(ref moBaton);
                odsResult = new DataSet();
                odsCompany = new DataSet();

                lstSQLArgs = new List<string>();
                sSingleFolderSQL = new List<string>();
                lstSQLArgs.Add(moBaton.msLoginName);
                sSingleFolderSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.LOGIN, 2, lstSQLArgs), headerFields: "ENABLE_PROJ_SECURITY,SHOW_PROJ_INDEPENDENT_DOCS"));
                // If no company row comes back, iSecurity and iShowProIndDocs stay at -1, and the
                // project-security wrap further down is not applied.
                odsCompany = oDBMgr.GetData(sSingleFolderSQL, false);
                if (odsCompany != null && odsCompany.Tables.Count > 0 && odsCompany.Tables[0].Rows.Count > 0)
                {
                    // A value that does not parse makes TryParse write 0, which also counts as
                    // "not enabled", since only 1 turns the option on.
                    int.TryParse(odsCompany.Tables[0].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iSecurity);
                    int.TryParse(odsCompany.Tables[0].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowProIndDocs);

                }

                for (int N = 0, loopTo = oDsInput.Tables[0].Rows.Count - 1; N <= loopTo; N++)
                {
                    lstSQLArgs = new List<string>();
                    sSingleFolderSQL = new List<string>();
                    lstSQLArgs.Add(oDsInput.Tables[0].Rows[N]["FOLDER_ID"].ToString());
                    sSingleFolderSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.LOGIN, 50, lstSQLArgs), headerFields: "RULE_INTERNAL,OBJECT_SUB_TYPE,OBJECT_TYPE,VIEW_MODE,SYS_CRITERIA_ID"));
                    odsResult = oDBMgr.GetData(sSingleFolderSQL, false);
                    // A single missing folder row ends the whole call with Failed. Folders already
                    // processed keep their entries in sFolderInfo.
                    if (odsResult == null || odsResult.Tables.Count == 0 || odsResult.Tables[0].Rows.Count == 0)
                        return CEnumerator.ReturnCode.Failed;
                    // The criteria id is reset for each folder so that a value from the previous
                    // row cannot carry over.
                    iCriteriaId = -1;
                    int.TryParse(odsResult.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iFolderType);
                    int.TryParse(odsResult.Tables[0].Rows[0]["VIEW_MODE"].ToString(), out iViewMode);
                    int.TryParse(odsResult.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iOwnerType);
                    sRule_Inter = odsResult.Tables[0].Rows[0]["RULE_INTERNAL"].ToString();
                    // A null, empty or zero SYS_CRITERIA_ID ends as -1, which selects the standard
                    // private template. A non-numeric value becomes 0 through TryParse and is then
                    // mapped to -1 as well.
                    if (odsResult.Tables[0].Rows[0]["SYS_CRITERIA_ID"] != DBNull.Value && odsResult.Tables[0].Rows[0]["SYS_CRITERIA_ID"].ToString().Length > 0)
                    {
                        int.TryParse(odsResult.Tables[0].Rows[0]["SYS_CRITERIA_ID"].ToString(), out iCriteriaId);
                    }
                    if (iCriteriaId == 0)
                    {
                        iCriteriaId = -1;
                    }
                    // Any folder that is not a static folder, including one whose OBJECT_TYPE
                    // failed to parse to 0, aborts the call with Failed.
                    if (iFolderType != (int)CEnumerator.PersonalFolder.FolderCategory.StaticFolder)
                    {
                        return CEnumerator.ReturnCode.Failed;
                    }
                    // Only a stored -1 maps to Private here. A sub-type that does not parse
                    // becomes 0 and matches whichever case, if any, has that value.
                    if (iOwnerType == -1)
                    {
                        iOwnerType = (int)CEnumerator.PersonalFolder.FolderSubCategory.Private;
                    }
                    // The reference condition stands in for the folder rule when RULE_INTERNAL is
                    // empty, and it is always used by the Common view modes.
                    sReferenceWS = "DOC_INFO.IDOC_ID =-1";
                    if (sRule_Inter.Length == 0)
                    {
                        sRule_Inter = sReferenceWS;
                    }
                    // Argument order for the template is a blank first value, the folder id, the
                    // rule text, then the folder id for Separated modes or "-1" for Simple modes.
                    // After that come the owner-specific values.
                    lstSQLArgs = new List<string>();
                    lstSQLArgs.Add(" ");
                    lstSQLArgs.Add(oDsInput.Tables[0].Rows[N]["FOLDER_ID"].ToString());
                    if (iViewMode == (int)CEnumerator.PersonalFolder.ViewMode.Separated)
                    {
                        // Single quotes in the rule are replaced by a placeholder token before the
                        // rule is passed as an argument to the template.
                        lstSQLArgs.Add(sRule_Inter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        lstSQLArgs.Add(oDsInput.Tables[0].Rows[N]["FOLDER_ID"].ToString());
                    }
                    else if (iViewMode == (int)CEnumerator.PersonalFolder.ViewMode.Simple)
                    {
                        lstSQLArgs.Add(sRule_Inter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        lstSQLArgs.Add("-1");
                    }
                    else if (iViewMode == (int)CEnumerator.PersonalFolder.ViewMode.Common_Separated)
                    {
                        lstSQLArgs.Add(sReferenceWS);
                        lstSQLArgs.Add(oDsInput.Tables[0].Rows[N]["FOLDER_ID"].ToString());
                    }
                    else if (iViewMode == (int)CEnumerator.PersonalFolder.ViewMode.Common_Simple)
                    {
                        lstSQLArgs.Add(sReferenceWS);
                        lstSQLArgs.Add("-1");
                    }
                    // Private adds the login name and Project adds only the owner type. The
                    // remaining cases add an owner type and an option value. An unmatched sub-type
                    // adds nothing.
                    switch (iOwnerType)
                    {
                        case (int)CEnumerator.PersonalFolder.FolderSubCategory.Private:
                            {
                                lstSQLArgs.Add(moBaton.msLoginName.ToString());
                                break;
                            }

                        case (int)CEnumerator.PersonalFolder.FolderSubCategory.Company:
                            {
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.FolderOwnerType.Company_Department).ToString());
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.CompanyOptions.Department).ToString());
                                break;
                            }

                        case (int)CEnumerator.PersonalFolder.FolderSubCategory.Public:
                            {
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.FolderOwnerType.Public).ToString());
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.CompanyOptions.Public).ToString());
                                break;
                            }

                        case (int)CEnumerator.PersonalFolder.FolderSubCategory.Department:
                            {
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.FolderOwnerType.Department).ToString());
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.GroupOptions.Department).ToString());
                                break;
                            }

                        case (int)CEnumerator.PersonalFolder.FolderSubCategory.Team:
                            {
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.FolderOwnerType.Team).ToString());
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.GroupOptions.Team).ToString());
                                break;
                            }

                        case (int)CEnumerator.PersonalFolder.FolderSubCategory.System:
                            {
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.FolderOwnerType.System).ToString());
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.GroupOptions.System).ToString());
                                break;
                            }

                        case (int)CEnumerator.PersonalFolder.FolderSubCategory.User_Group:
                            {
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.FolderOwnerType.User_Group).ToString());
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.GroupOptions.User_Group).ToString());
                                break;
                            }

                        case (int)CEnumerator.PersonalFolder.FolderSubCategory.Project:
                            {
                                lstSQLArgs.Add(((int)CEnumerator.PersonalFolder.FolderOwnerType.Project).ToString());
                                break;
                            }
                    }
                    sSingleFolderSQL = new List<string>();
                    if (iOwnerType == (int)CEnumerator.PersonalFolder.FolderSubCategory.Private)
                    {
                        // Six empty strings are added to fill the remaining positions of template
                        // 43 when there is no custom criteria.
                        if (iCriteriaId == -1)
                        {
                            lstSQLArgs.Add(string.Empty);
                            lstSQLArgs.Add(string.Empty);
                            lstSQLArgs.Add(string.Empty);
                            lstSQLArgs.Add(string.Empty);
                            lstSQLArgs.Add(string.Empty);
                            lstSQLArgs.Add(string.Empty);
                            sSearchSQLString = CSQLManager.GetSQL(CEnumerator.Modules.PERSONALFOLDER, 43, lstSQLArgs);
                            // For example, with 250 rows in CUSTOM_CHAR_MSTR the FORCESCAN table
                            // hint is removed, while at 300 or more it stays in the query.
                            if (oDBMgr.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID", null) < 300)
                                sSearchSQLString = sSearchSQLString.Replace("WITH (FORCESCAN)", "");
                            sSingleFolderSQL.Add(sSearchSQLString);
                        }
                        else if (oPF.GetCustomPersonalFolderSQL(iCriteriaId, string.Empty, lstSQLArgs, ref sCustomFolderSQL, "") == CEnumerator.ReturnCode.Successful)
                        {
                            // Only the first custom SQL is used. If the custom call does not
                            // succeed or returns nothing, sSingleFolderSQL stays empty and the
                            // folder is skipped below.
                            if (sCustomFolderSQL.Count > 0)
                                sSingleFolderSQL.Add(sCustomFolderSQL[0]);
                        }
                    }
                    else if (iOwnerType == (int)CEnumerator.PersonalFolder.FolderSubCategory.Company || iOwnerType == (int)CEnumerator.PersonalFolder.FolderSubCategory.Public || iOwnerType == (int)CEnumerator.PersonalFolder.FolderSubCategory.Department || iOwnerType == (int)CEnumerator.PersonalFolder.FolderSubCategory.Team)
                    {
                        // Company, public, department and team folders also pass the current user
                        // id as the last argument of template 74.
                        lstSQLArgs.Add(moBaton.iUserId.ToString());
                        sSingleFolderSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONALFOLDER, 74, lstSQLArgs));
                    }
                    else if (iOwnerType == (int)CEnumerator.PersonalFolder.FolderSubCategory.System || iOwnerType == (int)CEnumerator.PersonalFolder.FolderSubCategory.User_Group)
                    {
                        sSingleFolderSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONALFOLDER, 78, lstSQLArgs));
                    }
                    else if (iOwnerType == (int)CEnumerator.PersonalFolder.FolderSubCategory.Project)
                    {
                        sSingleFolderSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONALFOLDER, 76, lstSQLArgs));
                    }
                    // A folder whose sub-type matched no template produces no query and is skipped
                    // without failing the call.
                    if (sSingleFolderSQL.Count == 0)
                    {
                        continue;
                    }
                    if (sSingleFolderSQL.Count > 0)
                    {
                        // The tag replacement runs on the only query in the list, so workspace
                        // tags receive the login name and alert tags receive the timestamp taken
                        // before the loop.
                        sSingleFolderSQL[0] = sSingleFolderSQL[0].Replace(sWorkSpaceID, moBaton.msLoginName);
                        sSingleFolderSQL[0] = sSingleFolderSQL[0].Replace(sAlertID, sCurrDate);
                    }

                    // With project security enabled, the folder query is embedded as an argument,
                    // with its quotes replaced, in template 46 or 45. Which one is chosen depends
                    // on SHOW_PROJ_INDEPENDENT_DOCS, and both templates also receive the login
                    // name.
                    if (iSecurity == 1)
                    {
                        sArgs = new List<string>();
                        sArgs.Add(sSingleFolderSQL[0].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        sArgs.Add(moBaton.msLoginName);
                        sSingleFolderSQL = new List<string>();
                        if (iShowProIndDocs == 1)
                        {
                            sSingleFolderSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, 46, sArgs));
                        }
                        else
                        {
                            sSingleFolderSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, 45, sArgs));
                        }
                    }
                    // System and user-group folders are wrapped in search template 5 and all
                    // others in template 6. Quotes are replaced again because the whole query
                    // becomes an argument.
                    if (iOwnerType == (int)CEnumerator.PersonalFolder.FolderSubCategory.System || iOwnerType == (int)CEnumerator.PersonalFolder.FolderSubCategory.User_Group)
                    {
                        lstSQLArgs = new List<string>();
                        lstSQLArgs.Add(sSingleFolderSQL[0].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        sFolderInfo.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEARCH, 5, lstSQLArgs));
                    }
                    else
                    {
                        lstSQLArgs = new List<string>();
                        lstSQLArgs.Add(sSingleFolderSQL[0].Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        sFolderInfo.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEARCH, 6, lstSQLArgs));
                    }
                }
                // Successful is reached only if the loop finishes without an early Failed return
                // or an exception.
                functionReturnValue = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception excep)
            {
                // The exception text is passed as the message parameter, and the return value
                // stays ResourceError.
                sMsg = new List<string>();
                sMsg.Add(excep.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEARCH, 1, sMsg));

            }
            finally
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);
                sMsg = null;
                sArgs = null;
                sSingleFolderSQL = null;
                lstSQLArgs = null;
                odsResult = null;
                odsCompany = null;
                oDBMgr = null;
                oDiag = null;
                oPF = null;
                sCustomFolderSQL = null;
            }
            return functionReturnValue;

        }

    }
}
