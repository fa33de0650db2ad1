/*
 * Finds workflow tasks that match a document for auto task linkage. GetMatchingTask reads the
 * first document row and checks the link settings. It then builds a SQL filter from " AND ..."
 * fragments, runs statement 190 and keeps the tasks that ValidateMatchingTasks does not flag.
 * GetSchemaMatchingTasks and ValidateDataGetMatchingTask define and check the input layout, made
 * of the INPUT_MAIN and DOCUMENT_CUSTOM_PROPERTY tables. Text values in the filter are wrapped in
 * the *_NCS_SINGLE_QUOTES_* token rather than apostrophes, and EscapeFilterLiteral doubles tokens
 * and apostrophes found inside user values. Both private ReturnCode methods report problems as
 * messages on moBaton and return Error on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Newtonsoft.Json;
using Wrench_Radar;
using System.Data.SqlTypes;
using System.Web;
using System.Data.SqlClient;
using System.Linq.Expressions;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Get Matching Task

        /// <summary>
        /// Auto Task Linkage : Get Matching Task 
        /// </summary>
        /// <param name="iProcessId"></param>
        /// <param name="sCharValue"></param>
        /// <param name="sLovIds"></param>
        /// <param name="iLovType"></param>
        /// <param name="oDsDocDetails"></param>
        /// <param name="oDsMatchingTasks"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode GetMatchingTask(int iProcessId, int iParentTaskId, string sCharValue, string sLovIds, int iLovType, DataSet oDsDocDetails, ref DataSet oDsMatchingTasks)
        {
            CDiagnostics oDiag = null;
            CDBManager oDBMngr = null;
            // Starts as Error. Only reaching the end of the try block sets Done, so every early
            // return and the catch path report Error.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Error;
            DataSet oDsTasks = null;
            List<string> oSqlStmts = null;
            List<string> oParameters = null;
            List<string> sResult = new List<string>();
            DataTable oDtMatchingTasks = null;
            int iAllowOverlink = 0;
            string sSqlLov = string.Empty;
            string filter = string.Empty;
            // Holds -1 when the first matching row has no PARENT_TASK_ID. In that case any
            // positive iParentTaskId fails the parent check further down.
            int iParentTaskIdFiltered = -1;
            try
            {
                oDiag = new CDiagnostics(ref moBaton);
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                int iWfLinkValue = 0;
                // Only the first row of the first table is read, so oDsDocDetails must hold at
                // least one row. int.TryParse writes 0 to the out value when parsing fails, which
                // also replaces the -1 defaults below. For example, a blank ORDER_ID gives
                // iOrderId = 0, not -1.
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["AUTO_TSK_LINK"].ToString(), out iWfLinkValue);

                int iWfLinkBasedOn = 0;
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["AUTO_TSK_LINK_BASED_ON"].ToString(), out iWfLinkBasedOn);

                int iPropId = 0;
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["AUTO_TSK_PROPERTY_ID"].ToString(), out iPropId);

                int iDefTskGeno = 0;
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["DEF_TSK_GENO"].ToString(), out iDefTskGeno);

                int iOrderId = -1;
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                int iGenoKey = -1;
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);

                int iDocWfTeamId = -1;
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["DOC_WF_TEAM_ID"].ToString(), out iDocWfTeamId);

                int iDocAreaCode_Id = -1;
                int.TryParse(oDsDocDetails.Tables[0].Rows[0]["AREACODE_ID"].ToString(), out iDocAreaCode_Id);

                string sDocNo = oDsDocDetails.Tables[0].Rows[0]["DOC_NO"].ToString();
                string sCltDocNo = oDsDocDetails.Tables[0].Rows[0]["CLIENT_DOC_NO"].ToString();
                string sVendorDocNo = oDsDocDetails.Tables[0].Rows[0]["VENDOR_DOC_NO"].ToString();
                string sSheetNo = oDsDocDetails.Tables[0].Rows[0]["SHEET_NO"].ToString();

                // AUTO_TSK_LINK must be positive. The value 1 makes ORDER_ID mandatory, 2 makes it
                // optional and also widens the group list passed to the query.
                if (iWfLinkValue <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWM, 185), "", -1, -1, ""); //Workflow Auto Link Based on Definitions Value must be more than 0.
                    return iRetCode;
                }

                if (iWfLinkBasedOn == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWM, 186), "", -1, -1, ""); //Workflow Auto Link Based on cannot be 0.
                    return iRetCode;
                }

                oDBMngr = new CDBManager(ref moBaton);

                // If the config value cannot be read, message 572 is logged and processing still
                // continues with whatever iAllowOverlink now holds.
                if (oDBMngr.GetFieldValue("CONFIG_DOC", "CHK_DEF_TSK_GENO_FOR_AUTO_LINK", ref iAllowOverlink) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 572), "", -1, -1, "");
                }

                // Check if GENO_KEY Entered
                if (iAllowOverlink == 1)
                {
                    // The filter uses DEF_TSK_GENO from the document, not GENO_KEY, and restricts
                    // WD.GENO_KEY to that value.
                    if (iDefTskGeno > 0)
                    {
                        filter = filter + " AND WD.GENO_KEY = " + iDefTskGeno;
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 309), "", -1, -1, ""); //Workflow Auto Link Based on Definition is empty.
                        return iRetCode;
                    }

                }

                // Check if ORDER_ID Entered
                if (iWfLinkValue == 1)
                {
                    if (iOrderId > 0)
                    {
                        filter = filter + " AND WH.ORDER_ID = " + iOrderId;
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 304), "", -1, -1, ""); //Master Baseline ShouldBe Specified
                        return iRetCode;
                    }
                }
                else
                {
                    // For any AUTO_TSK_LINK value other than 1 or 2, no ORDER_ID filter is added.
                    if (iWfLinkValue == 2)
                    {
                        if (iOrderId > 0)
                        {
                            filter = filter + " AND WH.ORDER_ID = " + iOrderId;
                        }
                    }
                }

                //Document Match
                if (iWfLinkBasedOn == (int)CEnumerator.SettingLinkBasedOn.DocumentNo)
                {
                    // Trim() on a null value throws, and the exception ends up in the catch block
                    // as message 1. The same applies to the other text checks below.
                    if (sDocNo.Trim().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 305), "", -1, -1, ""); //Val For Tag Match Shouldnt Be Empty
                        return iRetCode;
                    }

                    // The document number is escaped before it is wrapped in quote tokens, so an
                    // apostrophe inside the value cannot close the literal early.
                    filter = filter + " AND WD.DOC_NO = *_NCS_SINGLE_QUOTES_*" + EscapeFilterLiteral(sDocNo) + "*_NCS_SINGLE_QUOTES_*";
                }

                //Client No. Match
                if (iWfLinkBasedOn == (int)CEnumerator.SettingLinkBasedOn.ClientDocNo)
                {
                    if (sCltDocNo.Trim().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 306), "", -1, -1, ""); //Val For Tag Match Shouldnt Be Empty
                        return iRetCode;
                    }

                    filter = filter + " AND WD.CLIENT_DOC_NO = *_NCS_SINGLE_QUOTES_*" + EscapeFilterLiteral(sCltDocNo) + "*_NCS_SINGLE_QUOTES_*";
                }

                //Vendor Doc. No. Match
                if (iWfLinkBasedOn == (int)CEnumerator.SettingLinkBasedOn.VendorDocNo)
                {
                    if (sVendorDocNo.Trim().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 307), "", -1, -1, ""); //Val For Tag Match Shouldnt Be Empty
                        return iRetCode;
                    }

                    filter = filter + " AND WD.VENDOR_DOC_NO = *_NCS_SINGLE_QUOTES_*" + EscapeFilterLiteral(sVendorDocNo) + "*_NCS_SINGLE_QUOTES_*";
                }

                //DOC and SHEET Match
                if (iWfLinkBasedOn == (int)CEnumerator.SettingLinkBasedOn.DocumentAndSheet)
                {
                    if (sDocNo.Trim().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 305), "", -1, -1, ""); //Val For Tag Match Shouldnt Be Empty
                        return iRetCode;
                    }

                    // Only DOC_NO is checked for blank. An empty SHEET_NO still adds a comparison
                    // against an empty literal.
                    filter = filter + " AND WD.DOC_NO = *_NCS_SINGLE_QUOTES_*" + EscapeFilterLiteral(sDocNo) + "*_NCS_SINGLE_QUOTES_*" + " AND WD.SHEET_NO = *_NCS_SINGLE_QUOTES_*" + EscapeFilterLiteral(sSheetNo) + "*_NCS_SINGLE_QUOTES_*";
                }

                //Other DataField
                if (iWfLinkBasedOn == (int)CEnumerator.SettingLinkBasedOn.OtherDataField)
                {
                    if (iLovType == (int)CEnumerator.SettingADFType.Text)
                    {
                        if (sCharValue.Trim().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 310), "", -1, -1, ""); //Val For Tag Match Shouldnt Be Empty
                            return iRetCode;
                        }

                        // The custom column name is built from the property id. For example,
                        // iPropId 12 gives TSK_CUSTOM.CHAR_12_001. Only the compared value is
                        // escaped, not the column name.
                        filter = filter + " AND TSK_CUSTOM.CHAR_" + iPropId + "_001 = *_NCS_SINGLE_QUOTES_*" + EscapeFilterLiteral(sCharValue) + "*_NCS_SINGLE_QUOTES_*";
                    }
                    else
                    {
                        // Non-text data fields need both a property id of at least 1 and a
                        // non-empty LOV id list. A null sLovIds throws here and is reported
                        // through the catch block.
                        if (iPropId < 1 || sLovIds.Length < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 310), "", -1, -1, ""); //Val For Tag Match Shouldnt Be Empty
                            return iRetCode;
                        }

                        oParameters = new List<string>();
                        oParameters.Add(sLovIds);
                        oParameters.Add(iPropId.ToString());

                        sSqlLov = CSQLManager.GetSQL(CEnumerator.Modules.BWS, 191, oParameters);

                        // Statement 191 comes back with real apostrophes. They are swapped for the
                        // token so the whole filter follows one quoting convention before it is
                        // placed inside statement 190.
                        sSqlLov = sSqlLov.Replace("'", "*_NCS_SINGLE_QUOTES_*");

                        filter = filter + " AND " + sSqlLov;

                    }
                }

                if (iWfLinkBasedOn == (int)CEnumerator.SettingLinkBasedOn.AreaCode)
                {
                    if (iDocAreaCode_Id < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 393), "", -1, -1, ""); //AREACODE Shouldnt Be Empty
                        return iRetCode;
                    }

                    filter = filter + " AND WD.AREACODE_ID = " + iDocAreaCode_Id;
                }

                // Statement 190 takes three parameters in this order: the accumulated filter, the
                // process id, and the group list.
                oParameters = new List<string>();
                oParameters.Add(filter);
                oParameters.Add(iProcessId.ToString());
                // if iWfLinkValue == 2 GROUP 1 From BCG
                // Else GROUP 0 From BCG
                if (iWfLinkValue == 2)
                {
                    oParameters.Add("0,1");
                }
                else
                {
                    oParameters.Add("0");
                }

                oSqlStmts = new List<string>();
                oSqlStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.BWS, 190, oParameters));

                // Get Matching Task
                oDsTasks = new DataSet();
                oDsTasks = oDBMngr.GetData(oSqlStmts, false);

                // When the query returns no rows, this block is skipped and the method returns
                // Done without adding anything to oDsMatchingTasks. Callers must check the table
                // count, not only the return code.
                if (oDsTasks != null && oDsTasks.Tables.Count > 0 && oDsTasks.Tables[0].Rows.Count > 0)
                {
                    oDsTasks.Tables[0].TableName = "MATCHING_TASKS";

                    // NOT_MATCHING is added when the query does not return it, so
                    // ValidateMatchingTasks has a column to mark rows in and the row filter below
                    // can refer to it.
                    if (!oDsTasks.Tables["MATCHING_TASKS"].Columns.Contains("NOT_MATCHING"))
                    {
                        oDsTasks.Tables["MATCHING_TASKS"].Columns.Add("NOT_MATCHING", typeof(Int32));
                    }

                    if (ValidateMatchingTasks(oDsDocDetails, ref oDsTasks) != CEnumerator.ReturnCode.Done)
                    {
                        return iRetCode;
                    }

                    oDtMatchingTasks = new DataTable();
                    oDtMatchingTasks = oDsTasks.Tables["MATCHING_TASKS"].Clone();
                    oDtMatchingTasks.TableName = "MATCHING_TASKS";


                    // Rows are kept when NOT_MATCHING is null or any value other than 1. ToTable
                    // copies the visible rows into a new table that is independent of oDsTasks.
                    oDsTasks.Tables["MATCHING_TASKS"].DefaultView.RowFilter = "ISNULL(NOT_MATCHING,0) <> 1";
                    oDtMatchingTasks = oDsTasks.Tables["MATCHING_TASKS"].DefaultView.ToTable();
                    // The caller must pass a non-null DataSet. It must not already contain a
                    // MATCHING_TASKS table, because DataSet.Tables.Add throws on a duplicate name.
                    // The table is added before the empty check, so an Error return can still
                    // leave an empty table here.
                    oDsMatchingTasks.Tables.Add(oDtMatchingTasks);

                    if (oDtMatchingTasks.Rows.Count == 0)
                    {
                        return iRetCode;
                    }

                    // Only the first remaining row is used for the parent check. Other rows are
                    // assumed to share the same parent.
                    if (oDtMatchingTasks.Rows[0]["PARENT_TASK_ID"] != DBNull.Value && oDtMatchingTasks.Rows[0]["PARENT_TASK_ID"].ToString().Length > 0)
                    {
                        int.TryParse(oDtMatchingTasks.Rows[0]["PARENT_TASK_ID"].ToString(), out iParentTaskIdFiltered);
                    }

                    // A parent id of zero or less skips this check.
                    if (iParentTaskId > 0 && iParentTaskId != iParentTaskIdFiltered)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 385), "", -1, -1, ""); //Parent Task Id Specified is not matching on Workflow Breakdown Structure
                        return iRetCode;
                    }
                }

                iRetCode = CEnumerator.ReturnCode.Done;
            }
            catch (Exception ex)
            {
                sResult = new List<string>();
                sResult.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 1, sResult), "", -1, -1, ""); //An error has occured. Error Details: {0}
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBMngr = null;
                oSqlStmts = null;
                sResult = null;
                // These assignments only clear local references. The caller's datasets are not
                // affected.
                oDsDocDetails = null;
                oParameters = null;
                oDsTasks = null;
            }

            return iRetCode;
        }

        /// <summary>
        /// Makes a value safe to place between quote tokens. Null and empty values are returned as
        /// they are.
        /// </summary>
        private static string EscapeFilterLiteral(string sValue)
        {
            const string sQuoteToken = "*_NCS_SINGLE_QUOTES_*";
            if (string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }
            // Existing tokens are doubled first, then each apostrophe becomes two tokens. Doing it
            // the other way round would double the new tokens again. For example, "A'B" becomes
            // "A", then two tokens, then "B".
            return sValue.Replace(sQuoteToken, sQuoteToken + sQuoteToken).Replace("'", sQuoteToken + sQuoteToken);
        }

        /// <summary>
        /// Auto Task Linkage : Get Schema Matching Tasks
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaMatchingTasks()
        {
            // Unlike the other methods in this file, this one has no catch block, so any exception
            // reaches the caller.
            CDiagnostics oDiag = null;
            DataSet oDsInput = new DataSet();
            DataTable oDtInputMain = null;

            try
            {
                oDiag = new CDiagnostics(ref moBaton);
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);

                #region dataset INPUT_MAIN

                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "INPUT_MAIN";

                // Only PROCESS_ID is non-nullable in INPUT_MAIN. Every other document column may
                // be left empty in the layout.
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "DOC_NO", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "DOC_DESCRIPTION", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "SHEET_NO", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "DOC_WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "CLIENT_DOC_NO", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "VENDOR_DOC_NO", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "DOC_ORIGIN_TYPE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "DOC_ORIGIN", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "AREACODE_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "PARENT_TASK_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);

                oDsInput.Tables.Add(oDtInputMain);

                #endregion

                #region dataset DOCUMENT_CUSTOM_PROPERTY

                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "DOCUMENT_CUSTOM_PROPERTY";

                // PROCESS_ID, OBJECT_ID, OBJECT_TYPE and CHAR_FIELD are non-nullable. CHAR_VALUE
                // and LOV_ID allow null, so a property row can carry either a text value or a list
                // value.
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.Text, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.Text, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "LOV_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);

                oDsInput.Tables.Add(oDtInputMain);

                #endregion

                // The primary key makes PROCESS_ID unique. Adding a second INPUT_MAIN row with the
                // same process id throws a ConstraintException.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDtInputMain = null;
            }

            return oDsInput;
        }

        /// <summary>
        /// Validate DataSet for Get Matching Tasks
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataGetMatchingTask(DataSet oDsInput)
        {
            CDiagnostics oDiag = null;
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Error;
            string sFields = string.Empty;
            string sKeys = string.Empty;
            string sDtTableName = string.Empty;
            List<CMessage> oMsgs = null;
            List<string> sResult = null;

            bool bInputMainOk = false;
            bool bDocChkOk = false;

            try
            {
                oDiag = new CDiagnostics(ref moBaton);
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A dataset with no tables is rejected with message 2 before either table is
                // validated.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 2), "", -1, -1, ""); //No Input
                    return iRetCode;
                }

                CTools oTools = new CTools(ref moBaton);
                oMsgs = new List<CMessage>();

                #region dataset INPUT_MAIN
                sDtTableName = "INPUT_MAIN";
                sFields = "PROCESS_ID,DOC_NO,DOC_DESCRIPTION,GENO_KEY,SHEET_NO,ORDER_ID,DOC_WF_TEAM_ID,CLIENT_DOC_NO,VENDOR_DOC_NO,DOC_ORIGIN_TYPE,DOC_ORIGIN,AREACODE_ID,SYSTEM_ID,PARENT_TASK_ID";
                // GENO_KEY is required here even though the schema marks it as nullable.
                sKeys = "PROCESS_ID,GENO_KEY";
                bInputMainOk = oTools.ValidateInputDataTable(CEnumerator.Modules.BWS, ref oMsgs, ref oDsInput, sDtTableName, sFields, sKeys);
                #endregion

                #region dataset DOCUMENT_CUSTOM_PROPERTY
                sDtTableName = "DOCUMENT_CUSTOM_PROPERTY";
                sFields = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE,LOV_ID";
                // DataSet.Tables returns null for a missing name. When the property table is
                // absent or has no rows, the key list is emptied so no property columns are
                // required.
                if (oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"] != null && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    sKeys = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
                }
                else
                {
                    sKeys = string.Empty;
                }
                // Each call appends its findings to oMsgs. The finally block copies them to the
                // baton, including when an exception is thrown.
                bDocChkOk = oTools.ValidateInputDataTable(CEnumerator.Modules.BWS, ref oMsgs, ref oDsInput, sDtTableName, sFields, sKeys);
                #endregion

                // Done is returned only when both tables pass. Both validations have already run
                // by this point, so problems from both tables are reported together.
                if ((bInputMainOk && bDocChkOk) == true)
                {
                    iRetCode = CEnumerator.ReturnCode.Done;
                }

            }
            catch (Exception ex)
            {
                sResult = new List<string>();
                sResult.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BWS, 1, sResult), "", -1, -1, ""); //An error has occured. Error Details: {0}
            }
            finally
            {
                if (oMsgs != null && oMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(oMsgs);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oMsgs = null;
                oDiag = null;
                sResult = null;
            }

            return iRetCode;
        }

        #endregion
    }
}
