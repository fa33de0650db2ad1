/*
 * Turns a work breakdown structure tagging rule into a list of documents to tag plus a batch of
 * SQL statements, and describes the input tables of a notification request.
 * BasicCriteriaProcessing filters the caller's rule dataset by task, rule and rule text, and joins
 * the matching document ids into a comma list. It adds one insert statement per filled criterion
 * column of each row and, when the rule's ACT_DATE_MODE is 1 and the rule is not routing-only,
 * keeps the latest relevant date in the caller's finish-date string. It then adds one update
 * statement for the criteria the rule text itself names; it builds the SQL but runs none, and the
 * caller gets the list through a ref parameter. GetSchemaManageNotificationExtendToChild returns
 * an empty DataSet of seven input tables whose columns are declared through CTools, and both
 * methods run between a Trace and a Final diagnostic call on the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Diagnostics;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region DECLARATIONS
#endregion

#region USER DEFINED METHODS         

        /// <summary>
        /// Processes the basic criteria and returns the documents which need to be tagged.
        /// </summary>
        /// <param name="iTaskID">Indicates the task id</param>
        /// <param name="iRuleID">Indicates the rule id</param>
        /// <param name="sRuleText">Indicates the rule text</param>
        /// <param name="iApplyOnlyWhileRouting">Indicates whether apply only while routing the document</param>
        /// <param name="oDsRuleDetails">Indicates the rule information dataset</param>
        /// <param name="sDocIds">Out parameter which contains the documents which need to be tagged</param>
        /// <returns>Returns true, if the basic criteria processing is done</returns>
        private bool BasicCriteriaProcessing(int iTaskID, int iRuleID, string sRuleText, int iApplyOnlyWhileRouting, DataSet oDsRuleDetails, ref string sDocIds, ref List<string> sQuery, ref string sActFinishDate, bool bCallFromWF = false)
        {
            // The result stays false until the last step of the try block, so every early return
            // and every caught exception reports failure, and true only means the inputs were
            // usable, not that any criterion matched. sDocIds and sQuery are replaced, not
            // appended to, once matching rule rows are found. sActFinishDate is never reset here,
            // so a value passed in by the caller takes part in the latest-date comparison below.
            bool bReturnValue = false;
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDocument oDoc = new CDocument(ref moBaton);
            CTools oTools = null;
            List<string> sParams = null;
            List<string> sParam = new List<string>();
            List<string> sFieldList = null;
            List<string> sCriteriaList = null;
            DataRow[] oRow = null;
            DataSet oDsParm = null;
            string sUserRev = string.Empty;
            string sIntStatus = string.Empty;
            string sLcsCode = string.Empty;
            string sStageName = string.Empty;
            string sAppStatus = string.Empty;
            string sWFTeamId = string.Empty;
            string sAssocType = string.Empty;
            string sWFMode = string.Empty;
            string sIsAttach = string.Empty;
            string sGenoKey = string.Empty;
            string sLinkType = string.Empty;
            string sExtnStatus = string.Empty;
            DataSet _dsParm = null;
            CDBManager oDbMgr = new CDBManager(ref moBaton);
            // Any value other than 1, including this initial -1, skips the finish-date tracking at
            // the end of each loop pass.
            int iDateMode = -1;

            try
            {
                // Paired with the Final call in the finally block, which runs on every exit, the
                // early returns below included.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Trace);

                //Basic Validation
                if (iTaskID <= 0 || iRuleID <= 0 || oDsRuleDetails == null || oDsRuleDetails.Tables.Count == 0)
                    return bReturnValue;

                //Further Validation on the rule information dataset
                if (iApplyOnlyWhileRouting == 1 & bCallFromWF)
                {
                    // The workflow table is used only when the rule applies only while routing and
                    // the call comes from workflow; any other combination uses RULES_INFO, and a
                    // missing or empty chosen table ends the method with false.
                    if (!oDsRuleDetails.Tables.Contains("RULES_INFO_WF") || oDsRuleDetails.Tables["RULES_INFO_WF"].Rows.Count == 0)
                        return bReturnValue;
                }
                else
                {
                    if (!oDsRuleDetails.Tables.Contains("RULES_INFO") || oDsRuleDetails.Tables["RULES_INFO"].Rows.Count == 0)
                        return bReturnValue;
                }

                //Select the rule information data for the specific task and rule id based on the rule text              
                //Task 2732: Move to CMS :: WBS Tagging Rules Part 2
                if (bCallFromWF && iApplyOnlyWhileRouting == 1)
                    oRow = oDsRuleDetails.Tables["RULES_INFO_WF"].Select("TASK_ID = " + iTaskID + " AND RULE_ID = " + iRuleID + " AND " + sRuleText + "");
                else
                    oRow = oDsRuleDetails.Tables["RULES_INFO"].Select("TASK_ID = " + iTaskID + " AND RULE_ID = " + iRuleID + " AND " + sRuleText + "");

                // sRuleText is appended verbatim to the DataTable.Select filter, so it must be a
                // valid DataColumn expression over that table's columns; a malformed one throws
                // and lands in the catch block with a false result. No matching row also yields
                // false, and both out lists then keep the caller's values.
                if (oRow == null || oRow.Length == 0)
                    return bReturnValue;

                //759034:SFT Actual Date Mode
                _dsParm = new DataSet();
                // The act date mode is read per rule from ORDER_RULE, keyed by RULE_ID passed as a
                // numeric parameter, and gates the finish-date tracking inside the loop.
                CSQLManager.MakeParm(ref _dsParm, "RULE_ID", CEnumerator.DBManager.DataTypes.NumberColumn, iRuleID.ToString());
                oDbMgr.GetFieldValue<int>("ORDER_RULE", "ACT_DATE_MODE", ref iDateMode, _dsParm);

                // Cleared only after all validation has passed, so an early return leaves the
                // caller's document list and query list as they were.
                sDocIds = string.Empty;
                sQuery = new List<string>();

                // Every matching row is visited, and a row can add up to twelve statements, one
                // per filled criterion column, so repeated criterion values across rows produce
                // repeated statements.
                for (int r = 0; r <= oRow.Length - 1; r++)
                {
                    //To assemble the documents which should be tagged with the wbs
                    if (oRow[r]["IDOC_ID"].ToString().Length > 0)
                    {
                        // Builds a comma list with no leading separator; rows with IDOC_ID 101,
                        // blank and 205 give "101,205", since a blank id is skipped rather than
                        // leaving an empty slot.
                        if (sDocIds.Length == 0)
                            sDocIds = oRow[r]["IDOC_ID"].ToString();
                        else
                            sDocIds = sDocIds + "," + oRow[r]["IDOC_ID"].ToString();
                    }

                    //To assemble the USER_REV_NO_VALUE to the dataset
                    if (oRow[r]["USER_REV_NO_VALUE"].ToString().Length > 0)
                    {
                        // The string locals such as sUserRev hold only the current row's value and
                        // are cleared when that row's column is blank, so after the loop they
                        // reflect the last row, which the basic-criteria step below relies on.
                        sUserRev = oRow[r]["USER_REV_NO_VALUE"].ToString();
                        sFieldList = new List<string>();
                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS Search Value 
                        sFieldList.Add("6");
                        sFieldList.Add(sUserRev.ToString());
                        // Each insert is built from four values in this order: task id, rule id,
                        // the criterion type code and the row's value. The codes used in this loop
                        // are all distinct, running from 1 to 13 with 12 unused.
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaDetailsBACodes, sFieldList));
                    }
                    else
                        sUserRev = string.Empty;

                    //To assemble the APP_STAT_CODE to the dataset
                    if (oRow[r]["APP_STAT_CODE"].ToString().Length > 0)
                    {
                        sAppStatus = oRow[r]["APP_STAT_CODE"].ToString();
                        sFieldList = new List<string>();

                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS Application Status
                        sFieldList.Add("4");
                        sFieldList.Add(sAppStatus);
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaDetailsBACodes, sFieldList));
                    }
                    else
                        sAppStatus = string.Empty;

                    //To assemble the INTR_STAT_CODE to the dataset
                    if (oRow[r]["INTR_STAT_CODE"].ToString().Length > 0)
                    {
                        sIntStatus = oRow[r]["INTR_STAT_CODE"].ToString();
                        sFieldList = new List<string>();

                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS Internal Status
                        sFieldList.Add("5");
                        sFieldList.Add(sIntStatus);
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaDetailsBACodes, sFieldList));
                    }
                    else
                        sIntStatus = string.Empty;

                    //To assemble the LCS_CODE to the dataset
                    if (oRow[r]["LCS_CODE"].ToString().Length > 0)
                    {
                        sLcsCode = oRow[r]["LCS_CODE"].ToString();
                        sFieldList = new List<string>();

                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS Lifecycle Code
                        sFieldList.Add("3");
                        sFieldList.Add(sLcsCode);
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaDetailsBACodes, sFieldList));
                    }
                    else
                        sLcsCode = string.Empty;

                    //To assemble the WF_TEAM_ID to the dataset
                    if (oRow[r]["WF_TEAM_ID"].ToString().Length > 0)
                    {
                        sWFTeamId = oRow[r]["WF_TEAM_ID"].ToString();
                        sFieldList = new List<string>();

                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS Participant Team ID
                        sFieldList.Add("1");
                        sFieldList.Add(sWFTeamId);
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaDetailsBACodes, sFieldList));
                    }
                    else
                        sWFTeamId = string.Empty;

                    //To assemble the STAGE_NAME to the dataset
                    if (oRow[r]["STAGE_NAME"].ToString().Length > 0)
                    {
                        sStageName = oRow[r]["STAGE_NAME"].ToString();
                        sFieldList = new List<string>();

                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS Stage Name
                        sFieldList.Add("2");
                        sFieldList.Add(sStageName);
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaDetailsBACodes, sFieldList));
                    }
                    else
                        sStageName = string.Empty;

                    //To assemble the STAGE_MODE to the dataset
                    if (oRow[r]["WF_STAGE_MODE"].ToString().Length > 0)
                    {
                        sWFMode = oRow[r]["WF_STAGE_MODE"].ToString();
                        sFieldList = new List<string>();

                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS Workflow Mode
                        sFieldList.Add("7");
                        sFieldList.Add(sWFMode);
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaDetailsBACodes, sFieldList));
                    }
                    else
                        sWFMode = string.Empty;

                    //Defect 3125: WBS tagging rules processing not allowing duplicating same rule for Radar milestones
                    //To assemble the DOCUMENT_ATTACHED to the dataset
                    if (oRow[r]["DOCUMENT_ATTACHED"].ToString().Length > 0)
                    {
                        sIsAttach = oRow[r]["DOCUMENT_ATTACHED"].ToString();
                        sFieldList = new List<string>();

                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS Document_Attached
                        sFieldList.Add("8");
                        // Unlike the other columns, the attached, association-type and link-type
                        // criteria use the InsCriteriaAssocInfo statement and pass only task id,
                        // rule id and code, so the column's own value is not part of that
                        // statement.
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaAssocInfo, sFieldList));
                    }
                    else
                        sIsAttach = string.Empty;
                    //Defect 3125 ends

                    //To assemble the DOC_GENO_KEY to the dataset
                    if (oRow[r]["DOC_GENO_KEY"].ToString().Length > 0)
                    {
                        sGenoKey = oRow[r]["DOC_GENO_KEY"].ToString();
                        sFieldList = new List<string>();

                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS GenoKey
                        sFieldList.Add("9");
                        sFieldList.Add(sGenoKey);
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaDetailsBACodes, sFieldList));
                    }
                    else
                        sGenoKey = string.Empty;

                    //To assemble the ASSOCIATION_TYPE to the dataset
                    if (oRow[r]["ASSOCIATION_TYPE"].ToString().Length > 0)
                    {
                        sAssocType = oRow[r]["ASSOCIATION_TYPE"].ToString();
                        sFieldList = new List<string>();

                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS Association Type
                        sFieldList.Add("10");
                        // Same three-value form as the attached criterion; sAssocType is still
                        // captured for the rule-text match after the loop.
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaAssocInfo, sFieldList));
                    }
                    else
                        sAssocType = string.Empty;

                    //To assemble the LINK_TYPE to the dataset
                    if (oRow[r]["LINK_TYPE"].ToString().Length > 0)
                    {
                        sLinkType = oRow[r]["LINK_TYPE"].ToString();
                        sFieldList = new List<string>();

                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS Link Type
                        sFieldList.Add("11");
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaAssocInfo, sFieldList));
                    }
                    else
                        sLinkType = string.Empty;

                    //To assemble the EXTENDED_STATUS to the dataset
                    if (oRow[r]["EXTENDED_STATUS"].ToString().Length > 0)
                    {
                        // sExtnStatus has no matching check in the basic-criteria step below, so
                        // extended status only feeds this insert.
                        sExtnStatus = oRow[r]["EXTENDED_STATUS"].ToString();
                        sFieldList = new List<string>();

                        sFieldList.Add(iTaskID.ToString());
                        sFieldList.Add(iRuleID.ToString());
                        //WBS Extended Status
                        sFieldList.Add("13");
                        sFieldList.Add(sExtnStatus);
                        sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.InsCriteriaDetailsBACodes, sFieldList));
                    }
                    else
                        sExtnStatus = string.Empty;

                    // Finish-date tracking runs only for rules not limited to routing whose
                    // ACT_DATE_MODE is 1. Each of the three column checks tests whether the rule
                    // text mentions the column, so a rule naming several of them compares all
                    // their dates against one running maximum.
                    if (iApplyOnlyWhileRouting != 1 && iDateMode == 1)
                    {
                        //STAGE_NAME Condition                                  
                        if (sRuleText.Contains("STAGE_NAME"))
                        {
                            // The first non-blank STAGE_DATE is taken as is; later rows replace it
                            // only when Convert.ToDateTime ranks their date later, so the string
                            // ends as the latest stage date seen. A date string that cannot be
                            // parsed throws and is reported through the catch block.
                            if (sActFinishDate.Trim().Length == 0 && oRow[r]["STAGE_DATE"].ToString().Trim().Length > 0)
                                sActFinishDate = oRow[r]["STAGE_DATE"].ToString();
                            else
                            {
                                if (sActFinishDate.Trim().Length > 0 && oRow[r]["STAGE_DATE"].ToString().Trim().Length > 0
                                    && Convert.ToDateTime(oRow[r]["STAGE_DATE"].ToString()) > Convert.ToDateTime(sActFinishDate))
                                    sActFinishDate = oRow[r]["STAGE_DATE"].ToString();
                            }
                        }
                        //Defect 3293: WBS tagging rules condition XMS_AUTO_RELEASE Not Found is applying irrelevant wbs
                        //LCS_CODE Condition
                        if (sRuleText.Contains("LCS_CODE"))
                        {
                            // Same latest-date rule, using the lifecycle code's edit time.
                            if (sActFinishDate.Trim().Length == 0 && oRow[r]["LCS_CODE_EDITED_ON"].ToString().Trim().Length > 0)
                                sActFinishDate = oRow[r]["LCS_CODE_EDITED_ON"].ToString();
                            else
                            {
                                if (sActFinishDate.Trim().Length > 0 && oRow[r]["LCS_CODE_EDITED_ON"].ToString().Trim().Length > 0
                                    && Convert.ToDateTime(oRow[r]["LCS_CODE_EDITED_ON"].ToString()) > Convert.ToDateTime(sActFinishDate))
                                    sActFinishDate = oRow[r]["LCS_CODE_EDITED_ON"].ToString();
                            }
                        }
                        //Defect 3293 ends
                        //APP_STAT_CODE Condition 
                        if (sRuleText.Contains("APP_STAT_CODE"))
                        {
                            // Same again for the application status edit time; the kept value is
                            // the row's original string, not a reformatted date.
                            if (sActFinishDate.Trim().Length == 0 && oRow[r]["APP_STAT_CODE_EDITED_ON"].ToString().Trim().Length > 0)
                                sActFinishDate = oRow[r]["APP_STAT_CODE_EDITED_ON"].ToString();
                            else
                            {
                                if (sActFinishDate.Trim().Length > 0 && oRow[r]["APP_STAT_CODE_EDITED_ON"].ToString().Trim().Length > 0
                                 && Convert.ToDateTime(oRow[r]["APP_STAT_CODE_EDITED_ON"].ToString()) > Convert.ToDateTime(sActFinishDate))
                                    sActFinishDate = oRow[r]["APP_STAT_CODE_EDITED_ON"].ToString();
                            }
                        }
                    }
                }

                // Reset before the basic-criteria step; each MakeParm call below adds a column
                // only when the last row's value appears in the rule text as an equality, while
                // the parameter value itself is taken from the first row, oRow[0].
                oDsParm = null;
                // Text values are passed through CompileSQL before being looked for after an
                // opening quote in the rule text; numeric columns further down are looked for
                // bare, without quotes.
                oTools = new CTools(ref moBaton);

                //Basic Criteria

                if ((sUserRev.Length > 0) && (sRuleText.Trim().ToUpper().Contains("USER_REV_NO_VALUE = '" + oTools.CompileSQL(sUserRev.ToUpper()))))
                    CSQLManager.MakeParm(ref oDsParm, "USER_REV_NO_VALUE", CEnumerator.DBManager.DataTypes.CharColumn, oRow[0]["USER_REV_NO_VALUE"].ToString());

                // Only the user revision check upper-cases both the rule text and the value, so it
                // is case-insensitive while this and the other text checks are case-sensitive. No
                // closing quote is required, so a value that is a prefix of the quoted literal
                // also matches, e.g. AB against 'ABC'.
                if (sAppStatus.Length > 0 && (sRuleText.Trim().Contains("APP_STAT_CODE = '" + oTools.CompileSQL(sAppStatus))))
                    CSQLManager.MakeParm(ref oDsParm, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.CharColumn, oRow[0]["APP_STAT_CODE"].ToString());

                if (sIntStatus.Length > 0 && (sRuleText.Trim().Contains("INTR_STAT_CODE = '" + oTools.CompileSQL(sIntStatus))))
                    CSQLManager.MakeParm(ref oDsParm, "INTR_STAT_CODE", CEnumerator.DBManager.DataTypes.CharColumn, oRow[0]["INTR_STAT_CODE"].ToString());

                if (sLcsCode.Length > 0 && (sRuleText.Trim().Contains("LCS_CODE = '" + oTools.CompileSQL(sLcsCode))))
                    CSQLManager.MakeParm(ref oDsParm, "LCS_CODE", CEnumerator.DBManager.DataTypes.CharColumn, oRow[0]["LCS_CODE"].ToString());

                // STAGE_NAME is compared through CompileSQL, like the status and code columns
                // above.
                if (sStageName.Length > 0 && sRuleText.Trim().Contains("STAGE_NAME = '" + oTools.CompileSQL(sStageName)))
                    CSQLManager.MakeParm(ref oDsParm, "STAGE_NAME", CEnumerator.DBManager.DataTypes.CharColumn, oRow[0]["STAGE_NAME"].ToString());

                // The search string is built with exactly one space on each side of the equals
                // sign, so a last-row WF_TEAM_ID of 12 matches rule text containing WF_TEAM_ID =
                // 12 but not WF_TEAM_ID=12.
                if (sWFTeamId.Length > 0 && sRuleText.Trim().Contains("WF_TEAM_ID = " + sWFTeamId))
                    CSQLManager.MakeParm(ref oDsParm, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.NumberColumn, oRow[0]["WF_TEAM_ID"].ToString());

                if (sWFMode.Length > 0 && sRuleText.Trim().Contains("WF_STAGE_MODE = " + sWFMode))
                    CSQLManager.MakeParm(ref oDsParm, "WF_STAGE_MODE", CEnumerator.DBManager.DataTypes.NumberColumn, oRow[0]["WF_STAGE_MODE"].ToString());

                if (sIsAttach.Length > 0 && sRuleText.Trim().Contains("DOCUMENT_ATTACHED = " + sIsAttach))
                    CSQLManager.MakeParm(ref oDsParm, "DOCUMENT_ATTACHED", CEnumerator.DBManager.DataTypes.NumberColumn, oRow[0]["DOCUMENT_ATTACHED"].ToString());

                if (sGenoKey.Length > 0 && sRuleText.Trim().Contains("DOC_GENO_KEY = " + sGenoKey))
                    CSQLManager.MakeParm(ref oDsParm, "DOC_GENO_KEY", CEnumerator.DBManager.DataTypes.NumberColumn, oRow[0]["DOC_GENO_KEY"].ToString());

                if (sAssocType.Length > 0 && sRuleText.Trim().Contains("ASSOCIATION_TYPE = " + sAssocType))
                    CSQLManager.MakeParm(ref oDsParm, "ASSOCIATION_TYPE", CEnumerator.DBManager.DataTypes.NumberColumn, oRow[0]["ASSOCIATION_TYPE"].ToString());

                if (sLinkType.Length > 0 && sRuleText.Trim().Contains("LINK_TYPE = " + sLinkType))
                    CSQLManager.MakeParm(ref oDsParm, "LINK_TYPE", CEnumerator.DBManager.DataTypes.NumberColumn, oRow[0]["LINK_TYPE"].ToString());

                // oDsParm is tested for null and for rows because no criterion may have matched,
                // in which case no update statement is queued.
                if (oDsParm != null && oDsParm.Tables.Count > 0 && oDsParm.Tables[0].Rows.Count > 0)
                {
                    // The update takes three values: a SET clause that GetSetStatement builds from
                    // the collected parameters using the caller's client time zone, then task id
                    // and rule id. It is appended after all inserts, so the list holds the inserts
                    // first and the update last.
                    sParam = new List<string>();
                    //Defect 2524: WBS Tagging not working properly When Radar doesn't have a generated id
                    sParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParm));
                    sParam.Add(iTaskID.ToString());
                    sParam.Add(iRuleID.ToString());

                    sQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_WBS, CEnumerator.SQLAction.UpdCriteriaInfo, sParam));
                }

                // Reached even when no document id, insert or update was produced.
                bReturnValue = true;
            }
            catch (Exception ex)
            {
                //Rev 1.0 - Retrieve log message
                sParams = new List<string>();
                sParams.Add(ex.Message);
                // The exception text goes into moBaton.Messages and false is returned; sDocIds and
                // sQuery may already hold partial results if the failure came after they were
                // reset.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_WBS, 1, sParams));
            }
            finally
            {
                // Runs on every exit path, including the early validation returns, so the Final
                // diagnostic always pairs with the Trace call.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Final);
                oTools = null;
                sParams = null;
                sParam = null;
                sFieldList = null;
                sCriteriaList = null;
                oRow = null;
                oDsParm = null;
            }

            return bReturnValue;
        }
        #endregion END USER DEFINED METHODS
        #region SCHEMA METHODS
        /// <summary>
        /// This function contains the list of passed input and the fields/tables which will be used for manipulation
        /// </summary>
        /// <remarks>This will populate the following database return values: Input List, Return fields, Return tables
        /// </remarks>
        public DataSet GetSchemaManageNotificationExtendToChild()
        {
        	// Returns structure only, no rows: seven input tables, one for the main request and
        	// one each for adding, updating and deleting task notifications and task rule
        	// notifications. There is no catch block, so a failure while defining a column
        	// propagates to the caller after the finally block logs the Final diagnostic.
        	CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
        	DataSet oDsSchema = new DataSet();
        	DataTable oDt;
        
        	try
        	{
        		oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Trace);
        		CTools oComTools = new CTools(ref moBaton);
        
        		// INPUT_MAIN holds the process id, task id and extend-to-child value; TASK_ID is
        		// the only column in the schema declared with false as the fourth
        		// AddInputDataColumn argument, and PROCESS_ID here is the only one given a fifth
        		// argument.
        		oDt = new DataTable();
        		oDt.TableName = "INPUT_MAIN";
        		oComTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true, true);
        		oComTools.AddInputDataColumn(ref oDt, "TASK_ID", CEnumerator.DBManager.DataTypes.NumberColumn, false);
        		oComTools.AddInputDataColumn(ref oDt, "EXTEND_TO_CHILD", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oDsSchema.Tables.Add(oDt);
        
        		// The add tables take a LOGIN_NAME and an event type, while the update and delete
        		// tables identify the existing entry by NOTIFICATION_ID; BEFORE_EVENT and
        		// AFTER_EVENT are declared as datetime columns.
        		oDt = new DataTable();
        		oDt.TableName = "INPUT_ADD_TASK_NOTIFICATION";
        		oComTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.CharColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "NOTIFICATION_EVENT_TYPE", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "ON_EVENT", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "BEFORE_EVENT", CEnumerator.DBManager.DataTypes.DatetimeColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "AFTER_EVENT", CEnumerator.DBManager.DataTypes.DatetimeColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "ON_DELAY_EVENT", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oDsSchema.Tables.Add(oDt);
        
        		oDt = new DataTable();
        		oDt.TableName = "INPUT_UPDATE_TASK_NOTIFICATION";
        		oComTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "ON_EVENT", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "BEFORE_EVENT", CEnumerator.DBManager.DataTypes.DatetimeColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "AFTER_EVENT", CEnumerator.DBManager.DataTypes.DatetimeColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "ON_DELAY_EVENT", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oDsSchema.Tables.Add(oDt);
        
        		oDt = new DataTable();
        		oDt.TableName = "INPUT_DELETE_TASK_NOTIFICATION";
        		oComTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oDsSchema.Tables.Add(oDt);

        		// The rule variant of the add table differs from the task one only by the extra
        		// RULE_ID column, and the rule update and delete tables match the task ones column
        		// for column.
        		oDt = new DataTable();
        		oDt.TableName = "INPUT_ADD_TASK_RULE_NOTIFICATION";
        		oComTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.CharColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "RULE_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "NOTIFICATION_EVENT_TYPE", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "ON_EVENT", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "BEFORE_EVENT", CEnumerator.DBManager.DataTypes.DatetimeColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "AFTER_EVENT", CEnumerator.DBManager.DataTypes.DatetimeColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "ON_DELAY_EVENT", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oDsSchema.Tables.Add(oDt);

        		oDt = new DataTable();
        		oDt.TableName = "INPUT_UPDATE_TASK_RULE_NOTIFICATION";
        		oComTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "ON_EVENT", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "BEFORE_EVENT", CEnumerator.DBManager.DataTypes.DatetimeColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "AFTER_EVENT", CEnumerator.DBManager.DataTypes.DatetimeColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "ON_DELAY_EVENT", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oDsSchema.Tables.Add(oDt);

        		oDt = new DataTable();
        		oDt.TableName = "INPUT_DELETE_TASK_RULE_NOTIFICATION";
        		oComTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oComTools.AddInputDataColumn(ref oDt, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.NumberColumn, true);
        		oDsSchema.Tables.Add(oDt);

        		// The primary key is set after all tables are added and only on INPUT_MAIN, so
        		// PROCESS_ID must be unique and non-null there and rows can be looked up with
        		// Rows.Find; the other tables allow repeated process ids.
        		oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
        	}
        	finally
        	{
        		// Clearing oDt only drops the local reference; the tables stay owned by oDsSchema,
        		// which is still returned.
        		oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Final);
        		oDiagnostic = null;
        		oDt = null;
        	}
        	return oDsSchema;
        }
        #endregion

    }
}
