/*
 * Turns a project's approval-status-code edits, and an optional customer change, into a list of
 * SQL statements that one ExecuteSQL call runs together. ManageApprovalStatusCode first reads the
 * order's PROJECT_ENQUIRY flag and its stored customer. It then queues statements in a fixed
 * order: the trans-code update for a changed customer, removals, inserts, the project customer
 * update, and finally the per-row updates. GetSchemaManageLifecycle builds the four-table input
 * layout, and ValidateDataManageLifecycle checks that layout table by table. Both
 * ManageApprovalStatusCode and ValidateDataManageLifecycle catch exceptions and report them
 * through moBaton.Messages with a FAILURE result rather than rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

using Wrench_Radar;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        ///  Manages the approval status code for a given project.
        ///  - Validates the input dataset using `ValidateManageApprovalStatusCode`.
        ///  - Checks if a project exists based on `ORDER_ID` in the input dataset.
        ///  - Compares the customer name in the input dataset with the existing project's customer name.
        ///    - If the customer name is different, it creates SQL statements to update the project's customer name and approval status codes.
        ///  - Handles additions, removals, and updates of approval status codes based on the input dataset.
        ///  - Executes the generated SQL statements using `CDBManager`.
        ///  - Returns a `CEnumerator.ReturnCode.SUCCESS` on success or `CEnumerator.ReturnCode.FAILURE` on failure.
        ///  
        ///  Input
        ///    - oDsInput: A DataSet containing the input data for managing the approval status code.
        /// </summary>
        /// <returns>A CEnumerator.ReturnCode,</returns>
        public CEnumerator.ReturnCode ManageApprovalStatusCode(DataSet oDsInput)
        {
            // The exit diagnosis sits in the finally block, so it fires on every return path,
            // including the early returns inside try.
            CDiagnostics loAppDiag = new CDiagnostics(ref moBaton);
            
            CDBManager loDbMngr = null;
            // Stays FAILURE on every path except a successful ExecuteSQL or the no-op case, so an
            // early return and a caught exception both report FAILURE.
            CEnumerator.ReturnCode leRC = CEnumerator.ReturnCode.FAILURE;
            
            DataSet loDs = null;
            DataSet loDs1 = null;
            
            List<string> loMsgLst = null;
            List<string> loParms = null;
            List<string> loSQLLst = null;
            
            string sName = string.Empty;
            
            string lcCustName = string.Empty;
            bool lbIsDiff = false;
            
            int lnOrderId = -1;
            // Stays -1 until ORDER_MASTER.PROJECT_ENQUIRY is read; 0 selects the master-project
            // branch below and any other value the project-enquiry branch.
            int lnProjEnq = -1;
            int lnValue = 0;

            try
            {
                loAppDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);

                // Updating 'Approval Status Code' of an existing Project
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out lnOrderId))
                {
                    // This throw is caught by the method's own catch block, so the caller gets
                    // FAILURE and the "Unable to Save Information" message carrying this text
                    // instead of an exception. A non-numeric ORDER_ID such as "12a" also lands
                    // here.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WRBIZLOGIC, 2));     // Given Info Not Enough
                }

                //Validating Input Data
                if (ValidateManageApprovalStatusCode(oDsInput) == CEnumerator.ReturnCode.FAILURE) { return leRC; }

                // One manager instance serves both the lookups below and the final ExecuteSQL.
                loDbMngr = new CDBManager(ref moBaton);

                // Collects every change statement; nothing is written until the single ExecuteSQL
                // call at the end, so an early return leaves the stored approval codes as they
                // were.
                loSQLLst = new List<string>();
                loDs = new DataSet();

                // To check if project exists
                CSQLManager.MakeParm(ref loDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, lnOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                // A FAILURE from this lookup is reported as a missing project; on success, the
                // value read into lnProjEnq chooses the customer branch below.
                if (loDbMngr.GetFieldValue<int>("ORDER_MASTER", "PROJECT_ENQUIRY", ref lnProjEnq, loDs) == CEnumerator.ReturnCode.FAILURE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRBIZLOGIC, 221));         // Project Does Not Exist
                    return leRC;
                }

                // Checking if customer is being modified for the Existing Project
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CUSTOMER") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString().Length > 0)
                {
                    // Master project: the stored customer comes from ORDER_MASTER.CUSTOMER. The
                    // return code of that read is not checked, so if it yields nothing, lcCustName
                    // stays empty and the customer change is refused with message 298.
                    if (lnProjEnq == 0)     // Master Project
                    {
                        loDs = new DataSet();
                        CSQLManager.MakeParm(ref loDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, lnOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        loDbMngr.GetFieldValue<string>("ORDER_MASTER", "CUSTOMER", ref lcCustName, loDs);

                        if (lcCustName.Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRBIZLOGIC, 298));     // Cannot Update Customer for a Master Project
                            return leRC;
                        }
                    }
                    else        // Project Enquiry
                    {
                        // Project enquiry: CUSTOMER is preferred, and CUSTOMER_NAME is the
                        // fallback when CUSTOMER is empty. If no row comes back, lcCustName stays
                        // empty, so any non-empty input customer counts as a change.
                        loDs1 = new DataSet();
                        loParms = new List<string>();
                        loParms.Add(lnOrderId.ToString());
                        loDs1 = loDbMngr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WRBIZLOGIC, CEnumerator.SQL.COMMON_SQLS_HOL_PRJENQ_DATA, loParms), "CUSTOMER,CUSTOMER_NAME"), false);

                        if (loDs1 != null && loDs1.Tables.Count > 0 && loDs1.Tables[0].Rows.Count > 0)
                        {
                            if (loDs1.Tables[0].Rows[0]["CUSTOMER"].ToString().Length > 0)
                            {
                                lcCustName = loDs1.Tables[0].Rows[0]["CUSTOMER"].ToString();
                            }
                            else
                            {
                                lcCustName = loDs1.Tables[0].Rows[0]["CUSTOMER_NAME"].ToString();
                            }
                        }
                    }

                    // Ordinal, case-sensitive comparison: input "abc" against stored "ABC" counts
                    // as different and queues both customer statements.
                    if (!oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString().Equals(lcCustName))
                    {
                        lcCustName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString();

                        // To Update Trans Approval Status Codes
                        loParms = new List<string>();
                        loParms.Add(lnOrderId.ToString());

                        // Queued first, ahead of the removals and inserts; the matching
                        // UPDATE_PROJECT_CUSTOMER statement is added only after the insert loop.
                        loSQLLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRBIZLOGIC, CEnumerator.SQL.UPDT_TRANS_APP_STAT_CODES, loParms));

                        // The flag defers the project customer update until after the inserts;
                        // lcCustName now holds the input value that statement needs.
                        lbIsDiff = true;
                    }
                }

                //Deleting Approval Status Codes
                if (oDsInput.Tables.Contains("REMOVE_APP_STATUS_CODE") && oDsInput.Tables["REMOVE_APP_STATUS_CODE"].Rows.Count > 0)
                {
                    // One REMOVE_APP_STATUS_CODE statement per row, keyed by order id and
                    // APP_STAT_CODE; duplicate rows produce duplicate statements.
                    for (int lnI = 0; lnI < oDsInput.Tables["REMOVE_APP_STATUS_CODE"].Rows.Count; lnI++)
                    {
                        loParms = new List<string>();
                        loParms.Add(lnOrderId.ToString());
                        loParms.Add(oDsInput.Tables["REMOVE_APP_STATUS_CODE"].Rows[lnI]["APP_STAT_CODE"].ToString());

                        loSQLLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRBIZLOGIC, CEnumerator.SQL.REMOVE_APP_STATUS_CODE, loParms));
                    }
                }

                //Inserting Approval Status Code
                if (oDsInput.Tables.Contains("ADD_APP_STATUS_CODE") && oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count > 0)
                {
                    for (int lnI = 0; lnI < oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count; lnI++)
                    {
                        // A fresh parameter set per row keeps one insert's columns out of the
                        // next. ORDER_ID, APP_STAT_CODE, DESCRIPTION, CLIENT_CODE,
                        // PERCENTAGE_APPROVAL and FIRST_ANTICIPATED are sent for every row, even
                        // when empty.
                        loDs = new DataSet();
                        CSQLManager.MakeParm(ref loDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, lnOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref loDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.STRING_TYPE, oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[lnI]["APP_STAT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref loDs, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING_TYPE, oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[lnI]["DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref loDs, "CLIENT_CODE", CEnumerator.DBManager.DataTypes.STRING_TYPE, oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[lnI]["CLIENT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        
                        CSQLManager.MakeParm(ref loDs, "PERCENTAGE_APPROVAL", CEnumerator.DBManager.DataTypes.DECIMAL_TYPE, oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[lnI]["PERCENTAGE_APPROVAL"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref loDs, "FIRST_ANTICIPATED", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[lnI]["FIRST_ANTICIPATED"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        // REVISION_REQUIRED is optional: a DBNull or empty value leaves the column
                        // out of the insert entirely instead of sending an empty integer.
                        if (oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[lnI]["REVISION_REQUIRED"] != DBNull.Value && oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[lnI]["REVISION_REQUIRED"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref loDs, "REVISION_REQUIRED", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[lnI]["REVISION_REQUIRED"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }

                        // Builds the ORDER_APP_STATUS_CODES statement from the parameter set
                        // collected for this row.
                        loSQLLst.Add(CSQLManager.GetSQL("ORDER_APP_STATUS_CODES", loDs));
                    }
                }

                // Worked order for one removal, one insert, a changed customer and one update row
                // with FIRST_ANTICIPATED 1: trans-code update, removal, insert, project customer
                // update, previous-flag update, row update. That makes six statements in one
                // ExecuteSQL call.
                if (lbIsDiff)
                {
                    loParms = new List<string>();
                    loParms.Add(lnOrderId.ToString());
                    loParms.Add(lcCustName);

                    loSQLLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRBIZLOGIC, CEnumerator.SQL.UPDATE_PROJECT_CUSTOMER, loParms));
                }

                //Updating Approval Status Code
                if (oDsInput.Tables.Contains("UPDATE_APP_STATUS_CODE") && oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows.Count > 0)
                {
                    for (int lnI = 0; lnI < oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows.Count; lnI++)
                    {
                        // Only columns present in the row go into the SET clause. DESCRIPTION is
                        // skipped when empty, so it cannot be cleared this way. CLIENT_CODE is
                        // written whenever it is not DBNull, including an empty string.
                        loDs = new DataSet();

                        if (oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["DESCRIPTION"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref loDs, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING_TYPE, oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }

                        if (oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["CLIENT_CODE"] != System.DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref loDs, "CLIENT_CODE", CEnumerator.DBManager.DataTypes.STRING_TYPE, oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["CLIENT_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }

                        // DBNull.ToString() is an empty string, so a DBNull PERCENTAGE_APPROVAL
                        // falls into the else branch and is written as 0. FIRST_ANTICIPATED and
                        // REVISION_REQUIRED behave the same below, so these three columns are part
                        // of every row's update.
                        if (oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["PERCENTAGE_APPROVAL"] != System.DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref loDs, "PERCENTAGE_APPROVAL", CEnumerator.DBManager.DataTypes.DECIMAL_TYPE, oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["PERCENTAGE_APPROVAL"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }
                        else if (oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["PERCENTAGE_APPROVAL"].ToString() == string.Empty)
                        {
                            CSQLManager.MakeParm(ref loDs, "PERCENTAGE_APPROVAL", CEnumerator.DBManager.DataTypes.DECIMAL_TYPE, "0", CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }

                        if (oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["FIRST_ANTICIPATED"] != System.DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref loDs, "FIRST_ANTICIPATED", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["FIRST_ANTICIPATED"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }
                        else if (oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["FIRST_ANTICIPATED"].ToString() == string.Empty)
                        {
                            CSQLManager.MakeParm(ref loDs, "FIRST_ANTICIPATED", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, "0", CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }

                        if (oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["REVISION_REQUIRED"] != System.DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref loDs, "REVISION_REQUIRED", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["REVISION_REQUIRED"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }
                        else if (oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["REVISION_REQUIRED"].ToString() == string.Empty)
                        {
                            CSQLManager.MakeParm(ref loDs, "REVISION_REQUIRED", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, "0", CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }

                        // TryParse writes 0 when parsing fails, so lnValue reflects only the
                        // current row, and a DBNull value reads as 0.
                        int.TryParse(oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["FIRST_ANTICIPATED"].ToString(), out lnValue);

                        // When this row is marked first-anticipated, the order-wide
                        // UPDATE_PREV_APPSTATUSCODEALG statement is placed in the list ahead of
                        // this row's own update statement.
                        if (lnValue == 1)
                        {
                            // This query to update previous approval status code when anticipated alg is set to 1
                            loParms = new List<string>();
                            loParms.Add(lnOrderId.ToString());

                            loSQLLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRBIZLOGIC, CEnumerator.SQL.UPDATE_PREV_APPSTATUSCODEALG, loParms));
                        }

                        // GetSetStatement turns the collected parameters into a SET fragment using
                        // the client time zone from moBaton. UPDATE_APP_STATUS_CODE then takes
                        // that fragment, the code and the order id, in that parameter order.
                        if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                        {
                            // Generating SetStatement
                            sName = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDs);

                            loParms = new List<string>();
                            loParms.Add(sName);
                            loParms.Add(oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows[lnI]["APP_STAT_CODE"].ToString());
                            loParms.Add(lnOrderId.ToString());

                            loSQLLst.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRBIZLOGIC, CEnumerator.SQL.UPDATE_APP_STATUS_CODE, loParms));
                        }
                    }
                }

                // An empty list means nothing was requested and yields WRN_NO_OP_PERFORMED instead
                // of SUCCESS; a failing ExecuteSQL leaves leRC at FAILURE.
                if (loSQLLst.Count > 0)
                {
                    if (loDbMngr.ExecuteSQL(loSQLLst) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        leRC = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    leRC = CEnumerator.ReturnCode.WRN_NO_OP_PERFORMED;
                    // No Actions Have Been Performed As No Updates Are Found
                }
            }
            catch (Exception loEx)
            {
                // The exception text is wrapped into message 1 for the caller; leRC remains
                // FAILURE because success is only set after ExecuteSQL.
                loMsgLst = new List<string>();
                loMsgLst.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRBIZLOGIC, 1, loMsgLst));       // Unable to Save Information
            }
            finally
            {
                loAppDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);

                loAppDiag = null;
                loDbMngr = null;
                loDs = null;
                loMsgLst = null;
                loParms = null;
                loSQLLst = null;
                loDs1 = null;
            }

            return leRC;
        }

        /// <summary>
        /// Defines Schema to be used to Manage Lifecycles
        /// </summary>
        /// <returns>Schema for Lifecycles management</returns>
        public DataSet GetSchemaManageLifecycle()
        {
            CDiagnostics loAppDiag = new CDiagnostics(ref moBaton);

            DataSet loDs = null;
            DataTable loDt = null;

            try
            {
                loAppDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);

                // There is no catch block here, so an exception from building the schema reaches
                // the caller after the finally block logs the exit.
                CTools loTools = new CTools(ref moBaton);

                // DataSet to Handle into the Method
                loDs = new DataSet();

                // INPUT_MAIN carries the process and order identifiers; PROCESS_ID becomes its
                // primary key at the end.
                loDt = new DataTable();
                loDt.TableName = "INPUT_MAIN";
                loTools.AddInputDataColumn(ref loDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, false);
                loTools.AddInputDataColumn(ref loDt, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, false);
                loDs.Tables.Add(loDt);

                loDt = null;
                loDt = new DataTable();
                // The add, update and remove tables all carry PROCESS_ID and STATUS_CODE;
                // ValidateDataManageLifecycle checks the same column lists.
                loDt.TableName = "ADD_LCS";
                loTools.AddInputDataColumn(ref loDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, false);
                loTools.AddInputDataColumn(ref loDt, "STATUS_CODE", CEnumerator.DBManager.DataTypes.STRING_TYPE, false);
                loTools.AddInputDataColumn(ref loDt, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "ESTIMATED_EFFORT", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "STATUS_DESC", CEnumerator.DBManager.DataTypes.STRING_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STRING_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "AGING_DAYS", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "USE_EXISTING_REV_SERIES", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "RESTRICT_OVERRIDING_ON_TRANSMITTAL", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, true);
                loDs.Tables.Add(loDt);

                loDt = null;
                loDt = new DataTable();
                loDt.TableName = "UPDATE_LCS";
                loTools.AddInputDataColumn(ref loDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, false);
                loTools.AddInputDataColumn(ref loDt, "STATUS_CODE", CEnumerator.DBManager.DataTypes.STRING_TYPE, false);
                // In UPDATE_LCS, REV_SERIES_ID and ESTIMATED_EFFORT are declared with the string
                // type, whereas ADD_LCS declares them as integers.
                loTools.AddInputDataColumn(ref loDt, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.STRING_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "ESTIMATED_EFFORT", CEnumerator.DBManager.DataTypes.STRING_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "STATUS_DESC", CEnumerator.DBManager.DataTypes.STRING_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STRING_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "AGING_DAYS", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "USE_EXISTING_REV_SERIES", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, true);
                loTools.AddInputDataColumn(ref loDt, "RESTRICT_OVERRIDING_ON_TRANSMITTAL", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, true);
                loDs.Tables.Add(loDt);

                loDt = null;
                loDt = new DataTable();
                loDt.TableName = "REMOVE_LCS";
                loTools.AddInputDataColumn(ref loDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER_TYPE, false);
                loTools.AddInputDataColumn(ref loDt, "STATUS_CODE", CEnumerator.DBManager.DataTypes.STRING_TYPE, false);
                loDs.Tables.Add(loDt);

                // Setting PrimaryKey makes the DataTable enforce unique, non-null key values. A
                // second ADD_LCS row with the same STATUS_CODE throws a ConstraintException, while
                // UPDATE_LCS and REMOVE_LCS have no key and accept duplicates.
                loDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                loDs.Tables["ADD_LCS"].PrimaryKey = new DataColumn[] { loDs.Tables["ADD_LCS"].Columns["STATUS_CODE"] };
            }
            finally
            {
                loAppDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);

                loAppDiag = null;
                loDt = null;
            }

            return loDs;
        }

        /// <summary>
        /// Validate the Input given for Manage Lifecycles
        /// </summary>
        /// <param name="oDsInput">DataSet for Manage Lifecycles Input</param>
        /// <returns>Returns Success / Failure.</returns>
        private CEnumerator.ReturnCode ValidateDataManageLifecycle(DataSet oDsInput)
        {
            CDiagnostics loAppDiag = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode leRC = CEnumerator.ReturnCode.FAILURE;

            string sName = string.Empty;

            string lsProperties = string.Empty;
            string lsPKey = string.Empty;
            List<CMessage> loMsgLst = null;

            List<string> loMsgs = null;

            bool lbMainVal = false;
            bool lbAddVal = false;
            bool lbUpdVal = false;
            bool lbRemVal = false;

            try
            {
                loAppDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);

                // Validate Input
                if (oDsInput != null)
                {
                    loMsgLst = new List<CMessage>();

                    // validate all four tables.. Should have 4 tables
                    if (oDsInput.Tables.Count < 4)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRUTILITIES, 36));
                        return leRC;
                    }

                    CTools loTools = new CTools(ref moBaton);

                    // Validating INPUT_MAIN
                    sName = "INPUT_MAIN";
                    lsProperties = "PROCESS_ID,ORDER_ID";
                    lsPKey = "PROCESS_ID,ORDER_ID";
                    // INPUT_MAIN is always validated with PROCESS_ID and ORDER_ID as key columns.
                    lbMainVal = loTools.ValidateInputDataTable(CEnumerator.Modules.WRBIZLOGIC, ref loMsgLst, ref oDsInput, sName, lsProperties, lsPKey);

                    // Validating ADD_LCS
                    sName = "ADD_LCS";
                    lsProperties = "PROCESS_ID,STATUS_CODE,REV_SERIES_ID,ESTIMATED_EFFORT,STATUS_DESC,TRANS_TYPE_CODE,AGING_DAYS,USE_EXISTING_REV_SERIES,RESTRICT_OVERRIDING_ON_TRANSMITTAL";
                    // Key columns are passed only when the table exists and has rows; an absent or
                    // empty table is validated with an empty key list.
                    if (oDsInput.Tables.Contains("ADD_LCS") && oDsInput.Tables["ADD_LCS"].Rows.Count > 0)
                    {
                        lsPKey = "PROCESS_ID,STATUS_CODE";
                    }
                    else
                    {
                        lsPKey = string.Empty;
                    }
                    lbAddVal = loTools.ValidateInputDataTable(CEnumerator.Modules.WRBIZLOGIC, ref loMsgLst, ref oDsInput, sName, lsProperties, lsPKey);

                    // Validating UPDATE_LCS
                    sName = "UPDATE_LCS";
                    lsProperties = "PROCESS_ID,STATUS_CODE,REV_SERIES_ID,ESTIMATED_EFFORT,STATUS_DESC,TRANS_TYPE_CODE,AGING_DAYS,USE_EXISTING_REV_SERIES,RESTRICT_OVERRIDING_ON_TRANSMITTAL";
                    if (oDsInput.Tables.Contains("UPDATE_LCS") && oDsInput.Tables["UPDATE_LCS"].Rows.Count > 0)
                    {
                        lsPKey = "PROCESS_ID,STATUS_CODE";
                    }
                    else
                    {
                        lsPKey = string.Empty;
                    }
                    lbUpdVal = loTools.ValidateInputDataTable(CEnumerator.Modules.WRBIZLOGIC, ref loMsgLst, ref oDsInput, sName, lsProperties, lsPKey);

                    // Validating REMOVE_LCS
                    sName = "REMOVE_LCS";
                    lsProperties = "PROCESS_ID,STATUS_CODE";
                    if (oDsInput.Tables.Contains("REMOVE_LCS") && oDsInput.Tables["REMOVE_LCS"].Rows.Count > 0)
                    {
                        lsPKey = "PROCESS_ID,STATUS_CODE";
                    }
                    else
                    {
                        lsPKey = string.Empty;
                    }
                    lbRemVal = loTools.ValidateInputDataTable(CEnumerator.Modules.WRBIZLOGIC, ref loMsgLst, ref oDsInput, sName, lsProperties, lsPKey);

                    // All four validations run regardless of earlier results, so messages for
                    // every table are gathered in one pass; SUCCESS needs all four to pass.
                    if (lbMainVal && lbAddVal && lbUpdVal && lbRemVal)
                    {
                        leRC = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRBIZLOGIC, 2));   //  Given Info Not Enough
                }
            }
            catch (Exception loEx)
            {
                loMsgs = new List<string>();
                loMsgs.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRBIZLOGIC, 1, loMsgs));  // Unable To Save Information
            }
            finally
            {
                // Validation messages are flushed in finally, so they reach moBaton both on the
                // normal path and after an exception.
                if (loMsgLst != null && loMsgLst.Count > 0) { moBaton.Messages.AddRange(loMsgLst); }  // Add Validation Messages

                loAppDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);

                loAppDiag = null;
                loMsgLst = null;
                lsProperties = null;
                loMsgs = null;
            }

            return leRC;
        }
    }
}
