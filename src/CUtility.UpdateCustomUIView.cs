/*
 * Builds and runs batches of SQL statements that change or delete a custom UI view, driven by
 * named tables in a DataSet. UpdateCustomUIView checks the input, then queues a removal statement
 * for each row of INPUT_REMOVE_PROPERTY_DTL, an optional rename taken from INPUT_MAIN, and an
 * insert for each row of INPUT_ADD_PROPERTY_DTL, and passes the whole list to
 * CDBManager.ExecuteSQL in one call. Removal runs RemoveCustomUIView, then
 * ValidateRemoveCustomUIView, then ValidateDataRemoveCustomUIView; the middle step looks up the
 * view and refuses non-admin users, recording the refusal in a PROCESS_DETAILS table.
 * GetSchemaRemoveCustomUIView returns the empty INPUT_MAIN shape that removal expects. Apart from
 * that schema builder, the methods turn exceptions into messages on moBaton.Messages and return
 * FAIL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_SQLBank.CSQLManager.SQL;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region UpdateCustomUIView
        /// <summary>
        /// Returns EXECUTED only when at least one statement was queued and ExecuteSQL reports
        /// EXECUTED. An input that passes validation but asks for no change (no remove rows, an
        /// empty name, no add rows) returns FAIL and adds no message here.
        /// </summary>
        public CEnumerator.ReturnCode UpdateCustomUIView(DataSet oDsInput)
        {
            // Starts as FAIL so every early return and the catch path report failure without
            // setting it again.
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.FAIL;
            CDiagnostics oDgTracker = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = null;
            DataSet oDsData = null;
            List<string> oParmSql = null;
            List<string> oParm = null;
            List<string> oParmLog = null;
            int nCustUIViewId = -1;

            string sProcessDate = string.Empty;

            try
            {
                oDgTracker.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // At least three tables are required, but only INPUT_MAIN is checked by name; the
                // remove and add tables are tested again with Contains below, because this count
                // alone does not prove they are present.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Default Error Message
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 2));
                    return RetVal;
                }

                // Only a FAIL result stops the update here; any other return code from
                // ValidateUpdateCustomUIView lets it continue.
                if (ValidateUpdateCustomUIView(oDsInput) == CEnumerator.ReturnCode.FAIL)
                { return RetVal; }

                oParmSql = new List<string>();
                oDbMgr = new CDBManager(ref moBaton);

                // A missing or non-numeric ID leaves nCustUIViewId at 0, not -1, because TryParse
                // writes 0 on failure. That 0 then goes into every statement built below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString(), out nCustUIViewId);
                
                // Removals are queued first. If ExecuteSQL runs the list in order, a property that
                // is both removed and re-added in the same call is deleted before it is inserted.
                if (oDsInput.Tables.Contains("INPUT_REMOVE_PROPERTY_DTL") &&  oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"].Rows.Count > 0)
                {

                    for (int i = 0; i < oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"].Rows.Count; i++)
                    {
                        int nPropertyId = -1;
                        int nPropertyType = -1;
                        // A PROPERTY_ID or PROPERTY_TYPE that does not parse becomes 0 rather than
                        // the -1 default, because TryParse zeroes its out value on failure.
                        int.TryParse(oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"].Rows[i]["PROPERTY_ID"].ToString(), out nPropertyId);
                        int.TryParse(oDsInput.Tables["INPUT_REMOVE_PROPERTY_DTL"].Rows[i]["PROPERTY_TYPE"].ToString(), out nPropertyType);

                        // A new list is made for each row so that one row's values do not carry
                        // into the next. The view ID, property ID and type are passed to the
                        // RemovePropertyFromCUIView template by position.
                        oParmLog = new List<string>(); 
                        oParmLog.Add(nCustUIViewId.ToString());     //param 1
                        oParmLog.Add(nPropertyId.ToString());            //param2  
                        oParmLog.Add(nPropertyType.ToString());            //param3  
                        oParmSql.Add(CSQLManager.GetSQL(Modules.UTILITY, (int)SQLBankUtility.RemovePropertyFromCUIView, oParmLog));
                    }
                }

                // The rename is queued only when CUST_UI_VIEW_NAME is non-empty. A DBNull value
                // converts to an empty string through ToString, so it also skips the rename.
                if (!string.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString()))
                {
                    sProcessDate = string.Empty;

                    oDsData = new DataSet();
                    CSQLManager.MakeParm(ref oDsData, "CUST_UI_VIEW_NAME", CEnumerator.DBManager.DataTypes.CHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    // sProcessDate receives the text that GetSetStatement builds from the one name
                    // parameter and the client time zone. It becomes param 1 of UpdateCUIView,
                    // ahead of the view ID.
                    sProcessDate = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsData);
                   
                    oParmLog = new List<string>();
                    oParmLog.Add(sProcessDate);     //param 1
                    oParmLog.Add(nCustUIViewId.ToString());     //param 2
                    oParmSql.Add(CSQLManager.GetSQL(Modules.UTILITY, (int)SQLBankUtility.UpdateCUIView, oParmLog));
                }

                if (oDsInput.Tables.Contains("INPUT_ADD_PROPERTY_DTL") && oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows.Count > 0)
                {
                    // Each add row gets a fresh parameter DataSet. The seven MakeParm calls map
                    // input columns to column names, including PROPERTY_NAME to
                    // CUST_UI_VIEW_PROPERTY_DISPLAY_NAME; all use the current view ID.
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows.Count; i++)
                    {
                        // Param List 1
                        oDsData = new DataSet();
                        CSQLManager.MakeParm(ref oDsData, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.INT, (nCustUIViewId).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsData, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[i]["PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsData, "CUST_UI_VIEW_PROPERTY_DISPLAY_NAME", CEnumerator.DBManager.DataTypes.CHAR, oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[i]["PROPERTY_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsData, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[i]["PROPERTY_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsData, "MANDATORY", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[i]["MANDATORY"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsData, "PROPERTY_GROUP_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[i]["PROPERTY_GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsData, "DISPLAY_ORDER", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["INPUT_ADD_PROPERTY_DTL"].Rows[i]["DISPLAY_ORDER"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                        // Unlike the other statements, this one is built from the name of the
                        // CSQLManager.SQL.CUSTOM_UI_VIEW_DTL enum member and the parameter
                        // DataSet, not from a numbered SQL bank template with positional values.
                        oParmSql.Add(CSQLManager.GetSQL(Enum.GetName(typeof(CSQLManager.SQL), CSQLManager.SQL.CUSTOM_UI_VIEW_DTL), oDsData));
                    }
                }

                // All queued statements go to ExecuteSQL in a single call. With an empty list, the
                // short-circuit && means ExecuteSQL is never called and RetVal stays FAIL.
                if (oParmSql.Count > 0 && oDbMgr.ExecuteSQL(oParmSql) == CEnumerator.ReturnCode.EXECUTED)
                {
                    RetVal = CEnumerator.ReturnCode.EXECUTED;
                }
            }
            catch (Exception ex)
            {
                // An exception becomes UTILITY message 1 with the exception text as its parameter;
                // RetVal stays FAIL.
                oParmLog = new List<string>();
                oParmLog.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, oParmLog));
            }
            finally
            {
                // This block runs on every exit, including the early returns inside try, so each
                // Begin diagnosis call is paired with an End.
                oDgTracker.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDgTracker = null;
                oParmLog = null;
                oDbMgr = null;
                oDsData = null;
                oParmSql = null;
                oParm = null;
            }
            return RetVal;
        }
        #endregion UpdateCustomUIView


        #region remove CustomUIView

        /// <summary>
        /// Builds the input shape for RemoveCustomUIView: one INPUT_MAIN table with PROCESS_ID and
        /// CUST_UI_VIEW_ID columns. There is no catch, so an exception reaches the caller after the
        /// finally block has run.
        /// </summary>
        public DataSet GetSchemaRemoveCustomUIView()
        {
            CDiagnostics oDgTracker = new CDiagnostics(ref moBaton);
            DataSet oDsOutput = null;
            DataTable oDtbl = null;

            try
            {
                oDgTracker.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                CTools oclsTools = new CTools(ref this.moBaton);
                oDtbl = new DataTable();
                oDsOutput = new DataSet();

                oDtbl.TableName = "INPUT_MAIN";
                oclsTools.AddInputDataColumn(ref oDtbl, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oclsTools.AddInputDataColumn(ref oDtbl, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.INT);
                oDsOutput.Tables.Add(oDtbl);
                // With PROCESS_ID as the primary key, adding a second row with the same PROCESS_ID
                // throws a constraint exception.
                oDsOutput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsOutput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDgTracker.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDgTracker = null;
                oDtbl = null;
            }
            return oDsOutput;
        }


        /// <summary>
        /// Checks only the table shape. A null DataSet yields message 2 and zero tables yields
        /// message 36; otherwise CTools.ValidateInputDataTable checks INPUT_MAIN against the
        /// mandatory and unique column lists. Returns EXECUTED only when that check passes.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveCustomUIView(DataSet oDsInput)
        {
            CDiagnostics oDgTracker = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.FAIL;
            string sInputData = string.Empty;
            string sInputMandatoryCol = string.Empty;
            string sInputUniqueCol = string.Empty;

            List<CMessage> oMsgCol = null;
            List<string> oParm = null;

            try
            {
                oDgTracker.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                if (oDsInput != null)
                {
                    oMsgCol = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 36));
                        return RetVal;
                    }
                    else
                    {
                        
                        CTools oclsTools = new CTools(ref this.moBaton);
                        sInputData = "INPUT_MAIN";
                        sInputMandatoryCol = "PROCESS_ID,CUST_UI_VIEW_ID";
                        sInputUniqueCol = "PROCESS_ID,CUST_UI_VIEW_ID";
                        // Messages from this check collect in oMsgCol and are copied to
                        // moBaton.Messages in finally, so they are reported whether the check
                        // passes or fails.
                        if (oclsTools.ValidateInputDataTable(Modules.UTILITY, ref oMsgCol, ref oDsInput, sInputData, sInputMandatoryCol, sInputUniqueCol))
                        {
                            RetVal = CEnumerator.ReturnCode.EXECUTED;
                        }
                    }
                    
                }
                else
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 2));
                }
            }
            catch (Exception ex)
            {
                oParm = new List<string>();
                oParm.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, oParm)); //Database Error
            }
            finally
            {
                // Also runs after the early return for zero tables; oMsgCol is still empty then,
                // so nothing is added.
                if (oMsgCol != null && oMsgCol.Count > 0)
                {
                    this.moBaton.Messages.AddRange(oMsgCol);
                }
                oDgTracker.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oParm = null;
                oMsgCol = null;
                oDgTracker = null;
            }
            return RetVal;
        }


        /// <summary>
        /// Checks the input shape, looks up the view by ID, and allows removal only for admin
        /// users. If the lookup returns no row, the admin check is skipped and validation passes.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveCustomUIView(DataSet oDsInput)
        {
            CDiagnostics oDgTracker = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.FAIL;
            CTools oclsTools = null;
            List<string> oParmLog = null;
            List<string> oParamList = null;
            List<string> oParmSql = null;
            DataSet oDsData = null;
            DataTable odtbProcessDetails = null;

            bool lValidationOk = true;
            int lCUIViewID = -1;
            int ProcessID = -1;
            try
            {
                oDgTracker.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                CDBManager oDbMgr = new CDBManager(ref moBaton);
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Default Error Message
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 2));
                    return RetVal;
                }

                if (ValidateDataRemoveCustomUIView(oDsInput) != CEnumerator.ReturnCode.EXECUTED)
                { return RetVal; }

                CDBManager oDbMg = new CDBManager(ref moBaton);
                oclsTools = new CTools(ref this.moBaton);
                odtbProcessDetails = new DataTable();
                // When PROCESS_DETAILS is absent, the new table itself is added to oDsInput. When
                // it already exists, a separate new table is made, and its rows reach oDsInput
                // only through the Merge on failure.
                if (oDsInput.Tables.Contains("PROCESS_DETAILS") == false)
                {
                    odtbProcessDetails = oclsTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(odtbProcessDetails);
                }
                else
                {
                    odtbProcessDetails = oclsTools.CreateTableProcessDetails();
                }

                // IDs that do not parse become 0, which is then used in the lookup and in any
                // failure record.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString(), out lCUIViewID);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out ProcessID);

                oParmLog = new List<string>();
                oParmLog.Add(lCUIViewID.ToString());   //param1

                oParmSql = new List<string>();
                // The lookup comes from the GetCUIViewByID template, narrowed by FilterFields to
                // CREATED_BY and CUST_UI_VIEW_NAME; only the name is read below.
                oParmSql.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.UTILITY, (int)SQLBankUtility.GetCUIViewByID, oParmLog), "CREATED_BY,CUST_UI_VIEW_NAME"));

                oDsData = new DataSet();
                oDsData = oDbMg.GetData(oParmSql);
                if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                {
                    oclsTools = new CTools(ref this.moBaton);

                    // A non-admin login gets message 315. The text of that message, the last one
                    // added, is recorded with the process ID, view ID, view name and FAIL as a
                    // "View Remove" entry.
                    if (!oclsTools.IsAdminUser(moBaton.msLoginName))
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 315));
                        oclsTools.FillProcessDetails(odtbProcessDetails, ProcessID, "View Remove", CEnumerator.Objects.VIEW, lCUIViewID, oDsData.Tables[0].Rows[0]["CUST_UI_VIEW_NAME"].ToString(), CEnumerator.ReturnCode.FAIL, this.moBaton.Messages[this.moBaton.Messages.Count - 1].ToString());
                        lValidationOk = false;
                    }
                }

                if (lValidationOk)
                {
                    RetVal = CEnumerator.ReturnCode.EXECUTED;
                }
                else
                {
                    RetVal = CEnumerator.ReturnCode.FAIL;
                    // On refusal the process details are merged into the caller's DataSet, so the
                    // caller can see which process failed and why.
                    oDsInput.Merge(odtbProcessDetails); // Get erroes details from tool
                }
            }
            catch (Exception ex)
            {
                oParmLog = new List<string>();
                oParmLog.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, oParmLog));
            }
            finally
            {
                oDgTracker.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDgTracker = null;
                oParmLog = null;
                oclsTools = null;
                oParamList = null;
                oParmSql = null;
                oDsData = null;
                odtbProcessDetails = null;
            }
            return RetVal;
        }


        /// <summary>
        /// Removes a custom UI view and its dependent rows. Validation, including the admin check,
        /// runs first; then six delete statements for the view ID are queued and run in one
        /// ExecuteSQL call.
        /// </summary>
        public CEnumerator.ReturnCode RemoveCustomUIView(DataSet oDsInput)
        {
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.FAIL;
            CDiagnostics oDgTracker = new CDiagnostics(ref moBaton);
            CDBManager oDbMgr = null;
            List<string> oParmSql = null;
            List<string> oParmLog = null;
            CTools oTools = null;

            int nCuiViewId = -1;
            try
            {
                oDgTracker.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Default Error Message
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 2));
                    return RetVal;
                }

                if (ValidateRemoveCustomUIView(oDsInput) == CEnumerator.ReturnCode.FAIL)
                { return RetVal; }

                oParmSql = new List<string>();
                oDbMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref this.moBaton);

                if (oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0)
                {
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString(), out nCuiViewId);

                    oParmLog = new List<string>();
                    oParmLog.Add(nCuiViewId.ToString());     //param 1
                    // All six templates share one parameter list holding only the view ID. The
                    // detail, property, user, group and file rows are queued before the view row
                    // itself, so dependent rows come first in the batch.
                    oParmSql.Add(CSQLManager.GetSQL(Modules.UTILITY, (int)SQLBankUtility.RemoveCustomUIViewDtl, oParmLog));
                    oParmSql.Add(CSQLManager.GetSQL(Modules.UTILITY, (int)SQLBankUtility.RemovePropertyFromCUIViewDtl, oParmLog));
                    oParmSql.Add(CSQLManager.GetSQL(Modules.UTILITY, (int)SQLBankUtility.RemoveCustomUIViewUsers, oParmLog));
                    oParmSql.Add(CSQLManager.GetSQL(Modules.UTILITY, (int)SQLBankUtility.RemoveCustomUIViewGroup, oParmLog));
                    oParmSql.Add(CSQLManager.GetSQL(Modules.UTILITY, (int)SQLBankUtility.RemoveCustomUIViewFile, oParmLog));
                    oParmSql.Add(CSQLManager.GetSQL(Modules.UTILITY, (int)SQLBankUtility.RemoveCustomUIView, oParmLog));
                }

                // Returns EXECUTED only when ExecuteSQL reports EXECUTED for the whole list.
                if (oParmSql.Count > 0 && oDbMgr.ExecuteSQL(oParmSql) == CEnumerator.ReturnCode.EXECUTED)
                {
                    RetVal = CEnumerator.ReturnCode.EXECUTED;
                }
            }
            catch (Exception ex)
            {
                // An exception becomes UTILITY message 1 carrying the exception text; RetVal stays
                // FAIL.
                oParmLog = new List<string>();
                oParmLog.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, oParmLog)); //Database Error
            }
            finally
            {
                oDgTracker.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDgTracker = null;
                oParmLog = null;
                oDbMgr = null;
                oParmSql = null;
            }
            return RetVal;
        }

        #endregion remove CustomUIView
    }
}
