/*
 * Turns a set of extent rules into per-folder rule entries and passes them to
 * ManagePersonalFolderRule. First the input must be non-null and pass
 * ValidateExtentPersonalFolderRule. Then, for each rule id, two queries run together: one returns
 * the folder's result rows and one returns that rule's property definition. Result rows that
 * survive the excluded-criteria filter and match the rule's property, operator and type are
 * grouped by FOLDER_ID into one list, shared across every rule id. Reasons for failure go to
 * moBaton.Messages. The return is SUCCESS when the loop and the final call finish without
 * throwing.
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
        /// Returns NOTSET when the input is null, when validation fails or when anything throws.
        /// The reason is left in moBaton.Messages rather than in the return code.
        /// </summary>
        public CEnumerator.ReturnCode ExtentPersonalFolderRule(ExtentPersonalFolderRule oExtentPersonalFolderRule)
        {
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.NOTSET;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;

            //LIST
            List<string> oSQL = null;
            List<string> oParams = null;

            bool bRsltflg = true;

            DataSet oDs = null;

            DataRow[] oDrSingle = null;

            // Accumulates across all rule ids in the loop below. It holds one entry per distinct
            // FOLDER_ID, and each entry holds one rule per matching criteria row.
            List<PersonalFolder> oLstPersonalFolder = new List<PersonalFolder>();

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);

                oDB = new CDBManager(ref moBaton);

                // Returning from inside the try still runs the finally block, so the diagnostic
                // OUT entry is written on this path too.
                if (oExtentPersonalFolderRule == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER,
                                                               CEnumerator.MessageBankMsgCodes.PERSONALFLDR_REQ));
                    return eRC;
                }

                // ValidateExtentPersonalFolderRule adds its own message when it fails, so none is
                // added here.
                if (ValidateExtentPersonalFolderRule(oExtentPersonalFolderRule) != CEnumerator.ReturnCode.SUCCESS)
                    return eRC;

                // Fresh SQL and parameter lists are built for every rule id, so N ids mean N
                // separate GetData round trips.
                for (int i = 0; i < oExtentPersonalFolderRule.ExtentRuleIds.Count; i++)
                {
                    oSQL = new List<string>();
                    oParams = new List<string>();
                    // Both templates take the folder id as their first positional parameter. The
                    // rule id is appended only after the first statement is built, so only the
                    // second statement receives it.
                    oParams.Add(oExtentPersonalFolderRule.FolderId.ToString());

                    oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONALFOLDER, CEnumerator.PersonalFolderSQL.PersonalFolderResultDataTypeGroup, oParams));

                    oParams.Add(oExtentPersonalFolderRule.ExtentRuleIds[i].ToString());

                    oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONALFOLDER, CEnumerator.PersonalFolderSQL.ExtentPersonalFolderRule, oParams));

                    oDs = new DataSet();

                    // The code reads the first returned table as the folder's result rows,
                    // carrying PF_CRITERIA_ID, FOLDER_ID and the property columns. It reads the
                    // second table as the extent rule's definition row.
                    oDs = oDB.GetData(oSQL);
                    if ((oDs != null && oDs.Tables.Count > 0) && ((oDs.Tables[0].Rows.Count > 0)))
                    {
                        // Rows whose PF_CRITERIA_ID appears in ExcludedChildRuleIds are removed
                        // before matching, so excluded criteria never reach the folder list. A
                        // null or empty exclusion list skips this step.
                        if (oExtentPersonalFolderRule.ExcludedChildRuleIds != null && oExtentPersonalFolderRule.ExcludedChildRuleIds.Count > 0)
                        {
                            for (int j = 0; j < oExtentPersonalFolderRule.ExcludedChildRuleIds.Count; j++)
                            {
                                oDrSingle = oDs.Tables[0].Select("PF_CRITERIA_ID=" + oExtentPersonalFolderRule.ExcludedChildRuleIds[j]);
                                if (oDrSingle != null)
                                {
                                    for (int k = 0; k < oDrSingle.Length; k++)
                                        oDs.Tables[0].Rows.Remove(oDrSingle[k]);
                                    // AcceptChanges commits the removals, so the next exclusion
                                    // Select and the property match below both work on the trimmed
                                    // table.
                                    oDs.Tables[0].AcceptChanges();
                                }
                            }
                        }


                        // Only the first row of the second table is used. Its PROPERTY_ID,
                        // OPERATOR and PROPERTY_TYPE are joined with AND into one filter, so a
                        // result row is kept only if it equals the rule on all three. If that
                        // table has no rows, Rows[0] throws and the catch reports a generic
                        // exception.
                        oDrSingle = oDs.Tables[0].Select("PROPERTY_ID = " + oDs.Tables[1].Rows[0]["PROPERTY_ID"].ToString() + " AND OPERATOR=" + oDs.Tables[1].Rows[0]["OPERATOR"].ToString() + " AND PROPERTY_TYPE=" + oDs.Tables[1].Rows[0]["PROPERTY_TYPE"].ToString());

                        if (oDrSingle != null && oDrSingle.Length != 0)
                        {
                            for (int l = 0; l < oDrSingle.Length; l++)
                            {

                                // The list starts empty, so the very first match takes this
                                // branch. It builds the same entry as the final else, with
                                // PROCESS_ID taken from the row index (the first matching row
                                // gives 1).
                                if (oLstPersonalFolder.Count == 0)
                                {
                                    oLstPersonalFolder.Add(new PersonalFolder()
                                    {
                                        PROCESS_ID = l + 1,
                                        personalFolderHeader = new PersonalFolderHeader()
                                        {
                                            FOLDER_ID = Convert.ToInt32(oDrSingle[l]["FOLDER_ID"])
                                        },
                                        personalFolderRules = new List<PersonalFolderRule>(){ new PersonalFolderRule(){
                            // Every rule built in this method gets OPERATION_ID 11. PROPERTY_VALUE
                            // comes from the extent rule row, so all rules added for one rule id
                            // share the same value.
                            OPERATION_ID = 11
                                ,PF_CRITERIA_ID = Convert.ToInt32(oDrSingle[l]["PF_CRITERIA_ID"])
                            ,PROPERTY_VALUE=oDs.Tables[1].Rows[0]["PROPERTY_VALUE"].ToString()
                          }}
                                    });
                                }
                                else if (oLstPersonalFolder.Exists(x => x.personalFolderHeader.FOLDER_ID == Convert.ToInt32(oDrSingle[l]["FOLDER_ID"])))
                                {
                                    // Exists has just confirmed a match, and an entry is added
                                    // only when no entry has that FOLDER_ID, so SingleOrDefault
                                    // finds exactly one. Example: for ids 5 and 7, rule 5 matches
                                    // folders 10 and 12 and rule 7 matches folder 10. Folder 10
                                    // then ends with two rules and folder 12 with one.
                                    PersonalFolder personalFlderLst = oLstPersonalFolder.Where(x => x.personalFolderHeader.FOLDER_ID == Convert.ToInt32(oDrSingle[l]["FOLDER_ID"])).SingleOrDefault();

                                    if (personalFlderLst != null)
                                    {
                                        // If the entry's rules list is null or empty, it is
                                        // replaced by a new list holding this rule. Otherwise the
                                        // rule is appended, so earlier rules from other rule ids
                                        // are kept.
                                        if (personalFlderLst.personalFolderRules != null && personalFlderLst.personalFolderRules.Count > 0)
                                        {
                                            personalFlderLst.personalFolderRules.Add(new PersonalFolderRule()
                                            {
                                                OPERATION_ID = 11
                                                ,
                                                PF_CRITERIA_ID = Convert.ToInt32(oDrSingle[l]["PF_CRITERIA_ID"])
                                                ,
                                                PROPERTY_VALUE = oDs.Tables[1].Rows[0]["PROPERTY_VALUE"].ToString()
                                            });
                                        }
                                        else
                                        {
                                            personalFlderLst.personalFolderRules = new List<PersonalFolderRule>(){ new PersonalFolderRule(){
                            OPERATION_ID = 11
                              ,PF_CRITERIA_ID = Convert.ToInt32(oDrSingle[l]["PF_CRITERIA_ID"])
                            ,PROPERTY_VALUE=oDs.Tables[1].Rows[0]["PROPERTY_VALUE"].ToString()
                          }};
                                        }
                                    }
                                }
                                else
                                {
                                    // A folder not yet in the list gets a new entry. PROCESS_ID is
                                    // the row's position within this rule id's matches, so entries
                                    // created under different rule ids can share a PROCESS_ID.
                                    oLstPersonalFolder.Add(new PersonalFolder()
                                    {
                                        PROCESS_ID = l + 1,
                                        personalFolderHeader = new PersonalFolderHeader()
                                        {
                                            FOLDER_ID = Convert.ToInt32(oDrSingle[l]["FOLDER_ID"])
                                        },
                                        personalFolderRules = new List<PersonalFolderRule>(){ new PersonalFolderRule(){
                            OPERATION_ID = 11
                            ,PF_CRITERIA_ID = Convert.ToInt32(oDrSingle[l]["PF_CRITERIA_ID"])
                            ,PROPERTY_VALUE=oDs.Tables[1].Rows[0]["PROPERTY_VALUE"].ToString()
                          }}
                                    });
                                }
                            }
                        }
                    }
                }

                // This call is made even when no rows matched and the list is empty. Its return
                // value is not read, so only the flag below decides the result.
                ManagePersonalFolderRule(oLstPersonalFolder);
                // bRsltflg keeps its initial true throughout, so reaching this line without an
                // exception yields SUCCESS.
                if (bRsltflg)
                    eRC = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter. eRC stays NOTSET, so callers
                // see a failure.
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
                oParams = null;
                oSQL = null;
                oDs = null;
                oLstPersonalFolder = null;
            }

            return eRC;
        }
        #endregion
    }
}
