/*
 * Handles the booking codes tied to one order, using three entry points that share one input
 * shape. GetSchemaManageTimeSheetBookingCode describes that shape: INPUT_MAIN with PROCESS_ID and
 * ORDER_ID, plus tables for codes to add, update and remove. ManageTimeSheetBookingCode checks the
 * input, makes sure a PROCESS_DETAILS table exists, and runs ValidateManageTimeSheetBookingCode.
 * It then queues the remove statements, then the inserts, then the updates, and sends them all in
 * one ExecuteSQL call. Validation adds its error messages to moBaton.Messages and returns Normal
 * only when every check passed; an exception in either method becomes an Unhandled message and the
 * method returns Fail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Reflection.Emit;
using System.Xml.Schema;
using System.Xml.Serialization;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_Radar;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;


namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// SAAS-322 : Ability to manage (add,update,remove) booking codes in timelog.
        /// Serves Manage function in Manage Timesheet Booking Code API (documented).
        /// </summary>
        /// <param name="oDsInput">Dataset that has the inputs.</param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateManageTimeSheetBookingCode(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager DBManager = null;
            // rc starts at Fail and is set to Normal only at the very end, so every early return
            // and any caught exception report Fail.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Fail;
            DataSet oDS = null;
            List<string> FunctionParameters = null;
            List<string> ListOfString = null;
            List<string> SQLString = null;
            string strMsgKey = string.Empty;
            string strMsgValue = string.Empty;
            string strMsg = string.Empty;
            int intOrderId = -1;
            bool blnValidationsPassed = true;
            // Holds the distinct requested codes, each prefixed with N and wrapped in the
            // single-quote marker, for the SQL bank to turn into a list.
            List<string> freedForSelect = new List<string>();
            DataSet dsInputs = null;
            // Distinct BOOKING_CODE_IDs from the remove table; filled inside the add branch for
            // the existence query, and rebuilt in the remove branch.
            List<int> lstIds = new List<int>();
            SubObject oSO = new SubObject();
            // The default of 1 does not survive: int.TryParse below overwrites it, and a
            // PROCESS_ID that fails to parse leaves it at 0.
            int intProcessId = 1;
            CTools oTool = new CTools(ref moBaton);
            DataTable dtProcessDetails = new DataTable();
            try
            {
                
                // Entry is paired with the Exit call in finally, which runs on every path,
                // including the early returns below.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //Checking for the Existing of orderid input field in the oDsInput dataset
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out intOrderId))
                {
                    // Thrown for a null dataset, fewer than four tables, a missing or empty
                    // INPUT_MAIN, or an ORDER_ID that is not an int; the catch block turns it into
                    // an Unhandled message carrying the exception text.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Project, 2));
                }

                //Validations for input parameterr
                if ((int)this.ValidateDataValidateManageTimeSheetBookingCode(oDsInput) == (int)CEnumerator.ReturnCode.Fail)
                {
                    // If the data-level checks fail, validation stops here, before PROCESS_DETAILS
                    // is touched or any query runs.
                    return rc;
                }

                // The remove check below writes rows into PROCESS_DETAILS, so the table is created
                // when the caller did not send it. When called from ManageTimeSheetBookingCode the
                // table already exists and this block is skipped.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    dtProcessDetails = new DataTable();
                    dtProcessDetails.TableName = "PROCESS_DETAILS";
                    dtProcessDetails = oTool.CreateTableProcessDetails();
                    oDsInput.Tables.Add(dtProcessDetails);
                }

                // The DB manager is created only after the input shape and data checks have
                // passed.
                DBManager = new CDBManager(ref moBaton);

                //Validation :: Project Existance
                oDS = new DataSet();
                CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, intOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                // ORDER_MASTER rows are counted with ORDER_ID equal to the order id. Zero means
                // the order does not exist, and validation stops at once with
                // Generic_Record_Missing and no further checks.
                if (DBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDS) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, (int)CEnumerator.Project.InformationCodes.Generic_Record_Missing), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                    return rc;
                }

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out intProcessId);

                CSecurity oSec = new CSecurity(ref moBaton);
                // The login must have Update access on this order. Any result other than
                // GrantAccess returns Fail, and this method adds no message of its own for it.
                if (oSec.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.Project, intOrderId, CEnumerator.Project.Security.Update, moBaton.msLoginName) != CEnumerator.SecurityAccess.GrantAccess)
                {
                    return rc;
                }

                //Validations for Add function 
                if (oDsInput.Tables.Contains("ADD_BOOKING_CODE") && oDsInput.Tables["ADD_BOOKING_CODE"].Rows.Count > 0)
                {
                    //Validation to check if there are duplicates in input to add booking code
                    lstIds = new List<int>();
                    // Distinct ids of codes removed in the same request become the third parameter
                    // of the existence query below.
                    if (oDsInput.Tables.Contains("REMOVE_BOOKING_CODE") && oDsInput.Tables["REMOVE_BOOKING_CODE"].Rows.Count > 0)
                    {
                        lstIds = oDsInput.Tables["REMOVE_BOOKING_CODE"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID")).Distinct().ToList();
                    }
                    // Duplicates are found by comparing the distinct BOOKING_CODE count with the
                    // row count as strings. Codes A, A, B give "2" against "3" and fail. Distinct
                    // on strings is case-sensitive, so "A" and "a" count as different codes.
                    if (oDsInput.Tables["ADD_BOOKING_CODE"].AsEnumerable().Select(x => x.Field<string>("BOOKING_CODE")).Distinct().ToArray().Length.ToString() != oDsInput.Tables["ADD_BOOKING_CODE"].Rows.Count.ToString())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, (int)CEnumerator.Project.InformationCodes.Booking_Code_Not_allow_Duplicates), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        blnValidationsPassed = false;
                    }

                    //Validation to check if booking code already exists in system 
                    freedForSelect = oDsInput.Tables["ADD_BOOKING_CODE"].AsEnumerable().Select(x => "N*_NCS_SINGLE_QUOTES_*" + x.Field<string>("BOOKING_CODE") + "*_NCS_SINGLE_QUOTES_*").Distinct().ToList();
                    FunctionParameters = new List<string>();
                    ListOfString = new List<string>();
                    // The parameter order is the order id, then the quoted code list, then the
                    // remove id list.
                    FunctionParameters.Add(intOrderId.ToString());
                    FunctionParameters.Add(string.Join(",", freedForSelect));
                    if (lstIds.Count > 0)
                    {
                        FunctionParameters.Add(string.Join(",", lstIds));
                    }
                    else
                    {
                        // With no removals, "-1" is passed instead, so the query always gets three
                        // parameters.
                        FunctionParameters.Add("-1");
                    }
                    ListOfString.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Project.SQLs.Select_ORDER_TIMELOG_BOOKINGCODE, FunctionParameters));
                    dsInputs = new DataSet();
                    dsInputs = DBManager.GetData(ListOfString);
                    // Any returned row means at least one requested code matched. One message
                    // covers all matches.
                    if (dsInputs != null && dsInputs.Tables.Count > 0 && dsInputs.Tables[0].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, (int)CEnumerator.Project.InformationCodes.Booking_Code_Already_exists_in_system), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        blnValidationsPassed = false;
                    }

                    //Validation for status must be 1 or 2
                    if (oDsInput.Tables["ADD_BOOKING_CODE"].AsEnumerable().Where(x => x.Field<int>("STATUS") != 1 && x.Field<int>("STATUS") != 2).ToList().Count > 0)
                    {
                        // Reached when any add row has a STATUS other than 1 or 2. A null STATUS
                        // never gets this far, because Field<int> throws on it and the catch
                        // reports the exception.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, (int)CEnumerator.Project.InformationCodes.Booking_Code_Status_Not_valid), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        blnValidationsPassed = false;
                    }
                }

                //Validations for Update function 
                if (oDsInput.Tables.Contains("UPDATE_BOOKING_CODE") && oDsInput.Tables["UPDATE_BOOKING_CODE"].Rows.Count > 0)
                {
                    //Validation to check if booking code already exists in system 
                    freedForSelect = oDsInput.Tables["UPDATE_BOOKING_CODE"].AsEnumerable().Select(x => "N*_NCS_SINGLE_QUOTES_*" + x.Field<string>("BOOKING_CODE") + "*_NCS_SINGLE_QUOTES_*").Distinct().ToList();
                    FunctionParameters = new List<string>();
                    ListOfString = new List<string>();
                    FunctionParameters.Add(intOrderId.ToString());
                    // This query gets only the order id. Its result must carry BOOKING_CODE and
                    // BOOKING_CODE_ID columns, because the join below reads both.
                    ListOfString.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Project.SQLs.Select_ORDER_TIMELOG_BOOKINGCODE_Update, FunctionParameters));
                    dsInputs = new DataSet();
                    dsInputs = DBManager.GetData(ListOfString);
                    if (dsInputs != null && dsInputs.Tables.Count > 0 && dsInputs.Tables[0].Rows.Count > 0)
                    {
                        // Stored rows are joined to update rows on the code text, and any pair
                        // with different ids is flagged. Renaming id 7 to text already held by id
                        // 9 fails, while resending id 7's own current text passes.
                        if (dsInputs.Tables[0].AsEnumerable().Join(oDsInput.Tables["UPDATE_BOOKING_CODE"].AsEnumerable(), a => a.Field<string>("BOOKING_CODE"), b => b.Field<string>("BOOKING_CODE"), (a, b) => new { a, b }).Where(a => a.a.Field<int>("BOOKING_CODE_ID") != a.b.Field<int>("BOOKING_CODE_ID")).Select(a => a.a.Field<string>("BOOKING_CODE")).ToList().Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, (int)CEnumerator.Project.InformationCodes.Booking_Code_Already_exists_in_system), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                            blnValidationsPassed = false;
                        }

                    }

                    //Validation for status must be 1 or 2
                    if (oDsInput.Tables["UPDATE_BOOKING_CODE"].AsEnumerable().Where(x => !x.IsNull("STATUS") && x.Field<int>("STATUS") != 1 && x.Field<int>("STATUS") != 2).ToList().Count > 0)
                    {
                        // Unlike the add check, rows with a null STATUS are skipped here, because
                        // the update builder below also leaves a null STATUS out of the statement.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, (int)CEnumerator.Project.InformationCodes.Booking_Code_Status_Not_valid), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        blnValidationsPassed = false;
                    }
                }

                //Validation for Remove function 
                if (oDsInput.Tables.Contains("REMOVE_BOOKING_CODE") && oDsInput.Tables["REMOVE_BOOKING_CODE"].Rows.Count > 0)
                {
                    // Rebuilt from the remove rows alone, so it no longer depends on whether the
                    // add branch ran.
                    lstIds = oDsInput.Tables["REMOVE_BOOKING_CODE"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID")).Distinct().ToList();
                    FunctionParameters = new List<string>();
                    ListOfString = new List<string>();
                    FunctionParameters = new List<string>();
                    // The query gets only the distinct ids joined by commas. For remove ids 4, 4
                    // and 8 the parameter is "4,8".
                    FunctionParameters.Add(string.Join(",", lstIds));
                    ListOfString.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Project.SQLs.validchargeable, FunctionParameters));
                    dsInputs = new DataSet();
                    dsInputs = DBManager.GetData(ListOfString);

                    //Validation for booking code must exist in timelog only
                    if (dsInputs != null && dsInputs.Tables.Count > 0 && dsInputs.Tables[0].Rows.Count > 0)
                    {
                        List<SubObject> lstErrorInfo = new List<SubObject>();
                        // Each returned row blocks the removal and gets its own PROCESS_DETAILS
                        // entry with the code's id and text, the stage "booking code validation"
                        // and status Fail. This lets the caller see which codes failed.
                        for (int i = 0; i < dsInputs.Tables[0].Rows.Count; i++)
                        {
                            oTool.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], intProcessId, "booking code validation", CEnumerator.Objects.BookingCode, (int)dsInputs.Tables[0].Rows[i]["BOOKING_CODE_ID"], dsInputs.Tables[0].Rows[i]["BOOKING_CODE"].ToString(), CEnumerator.ReturnCode.Fail, CMsgManager.GetMessage(CEnumerator.Modules.Project, (int)CEnumerator.Project.InformationCodes.Booking_code_validation), -1, CEnumerator.ErrorType.Error);
                        }
                        // One summary message is added no matter how many codes failed.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, (int)CEnumerator.Project.InformationCodes.Booking_code_validation), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
                        blnValidationsPassed = false;
                    }
                }


                // Checks only clear the flag and never return, so the add, update and remove
                // checks all report before the result is decided.
                if (blnValidationsPassed)
                {
                    rc = CEnumerator.ReturnCode.Normal;
                }


            }
            catch (Exception exc)
            {
                ListOfString = new List<string>();
                ListOfString.Add(exc.Message);
                // Exceptions are not rethrown. The caller sees Fail plus the exception text in
                // moBaton.Messages.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, (int)CEnumerator.Project.InformationCodes.Unhandled, ListOfString), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every exit path, including the order-missing and security returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                DBManager = null;
                oDS = null;
                ListOfString = null;
                FunctionParameters = null;
                freedForSelect = null;
                SQLString = null;
                dsInputs = null;
            }
            return rc;
        }        

        /// <summary>
        /// SAAS-322 : Ability to manage (add,update,remove) booking codes in timelog.
        /// Serves DataSchema function in Manage Timesheet Booking Code API (documented).
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaManageTimeSheetBookingCode()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTool = null;
            DataSet dsSchema = null;
            DataTable dtSchema = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oTool = new CTools(ref moBaton);
                // Only a schema: the tables have columns but no rows.
                dsSchema = new DataSet();
                //Main
                dtSchema = new DataTable();
                dtSchema.TableName = "INPUT_MAIN";
                oTool.AddInputDataColumn(ref dtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTool.AddInputDataColumn(ref dtSchema, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int);
                dsSchema.Tables.Add(dtSchema);
                // PROCESS_ID is INPUT_MAIN's primary key, so a dataset built from this schema
                // rejects two INPUT_MAIN rows with the same PROCESS_ID.
                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };


                //Input_ADD_BOOKING_CODE
                dtSchema = new DataTable();
                dtSchema.TableName = "ADD_BOOKING_CODE";
                oTool.AddInputDataColumn(ref dtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTool.AddInputDataColumn(ref dtSchema, "BOOKING_CODE", CEnumerator.DBManager.DataTypes.Text, false);
                oTool.AddInputDataColumn(ref dtSchema, "BOOKING_CODE_DESC", CEnumerator.DBManager.DataTypes.Text, false);
                oTool.AddInputDataColumn(ref dtSchema, "STATUS", CEnumerator.DBManager.DataTypes.Int);
                dsSchema.Tables.Add(dtSchema);

                //Input_UPDATE_BOOKING_CODE
                dtSchema = new DataTable();
                dtSchema.TableName = "UPDATE_BOOKING_CODE";
                oTool.AddInputDataColumn(ref dtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTool.AddInputDataColumn(ref dtSchema, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.Int);
                // The update table passes true for the code, description and status columns, and
                // every one of them may be null. The manage method leaves a null field out of that
                // row's update.
                oTool.AddInputDataColumn(ref dtSchema, "BOOKING_CODE", CEnumerator.DBManager.DataTypes.Text, true);
                oTool.AddInputDataColumn(ref dtSchema, "BOOKING_CODE_DESC", CEnumerator.DBManager.DataTypes.Text, true);
                oTool.AddInputDataColumn(ref dtSchema, "STATUS", CEnumerator.DBManager.DataTypes.Int, true);
                dsSchema.Tables.Add(dtSchema);

                //Input_REMOVE_BOOKING_CODE
                dtSchema = new DataTable();
                dtSchema.TableName = "REMOVE_BOOKING_CODE";
                oTool.AddInputDataColumn(ref dtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                // Removal needs only the id; the code text is not read for removals.
                oTool.AddInputDataColumn(ref dtSchema, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.Int);
                dsSchema.Tables.Add(dtSchema);
            }
            finally
            {
                // There is no catch here, so an exception reaches the caller after this Exit
                // diagnosis runs.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oTool = null;
                dtSchema = null;
            }
            return dsSchema;
        }

        /// <summary>
        /// SAAS-322 : Ability to manage (add,update,remove) booking codes in timelog.
        /// Serves Manage function in Manage Timesheet Booking Code API (documented).
        /// </summary>
        /// <param name="oDsInput">Dataset that has the inputs.</param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode ManageTimeSheetBookingCode(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager DBManager = null;
            // rc stays Fail unless the batch executes with Normal or there is nothing to run.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Fail;
            DataSet oDS = null;
            List<string> ListOfString = null;
            List<string> FunctionParameters = null;
            List<string> SQLString = null;
            int intOrderId = -1;
            int intLastBookingCodeId = -1;
            int intProcessId = -1;
            int intTotalRows = -1;
            string strSetStatement = string.Empty;
            DataTable dtProcessDetails = new DataTable();
            CTools oTool = new CTools(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //Checking for the Existing of orderid input field in the oDsInput dataset
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out intOrderId))
                {
                    // This repeats the validator's input check so the order id is available here
                    // as well. The thrown exception is caught below and reported as Unhandled.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Project, 2));
                }

                // Created before validation so the validator's remove check can write into it. The
                // caller's own dataset gains the table, so the failure rows are visible to the
                // caller afterwards.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {

                    dtProcessDetails = new DataTable();
                    dtProcessDetails.TableName = "PROCESS_DETAILS";
                    dtProcessDetails = oTool.CreateTableProcessDetails();
                    oDsInput.Tables.Add(dtProcessDetails);
                }

                // Nothing is queued or written unless full validation passes. Its messages are
                // already in moBaton.
                if ((int)this.ValidateManageTimeSheetBookingCode(oDsInput) == (int)CEnumerator.ReturnCode.Fail)
                {
                    return rc;
                }

                // One list holds the remove statements, then the inserts, then the updates, and
                // they are sent together in one ExecuteSQL call.
                ListOfString = new List<string>();

                //Delete :: statement
                if (oDsInput.Tables.Contains("REMOVE_BOOKING_CODE") && oDsInput.Tables["REMOVE_BOOKING_CODE"].Rows.Count > 0)
                {

                    FunctionParameters = new List<string>();
                    // The distinct remove ids joined by commas are the single parameter shared by
                    // the next three statements.
                    FunctionParameters.Add(string.Join(",", oDsInput.Tables["REMOVE_BOOKING_CODE"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID")).Distinct().ToList()));

                    ListOfString.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Project.SQLs.Update_ORDER_TIMESHEET_BOOKINGCODE, FunctionParameters));
                    ListOfString.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Project.SQLs.Update_ORDER_TIMESHEET_BOOKINGCODE_MAP, FunctionParameters));
                    ListOfString.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Project.SQLs.Update_ORDER_TIMESHEET_BOOKINGCODE_ADDL_WORK_DETAILS, FunctionParameters));

                    FunctionParameters = new List<string>();
                    // The detail statement takes the order id first, then the same id list.
                    FunctionParameters.Add(intOrderId.ToString());
                    FunctionParameters.Add(string.Join(",", oDsInput.Tables["REMOVE_BOOKING_CODE"].AsEnumerable().Select(x => x.Field<int>("BOOKING_CODE_ID")).Distinct().ToList()));
                    ListOfString.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Project.SQLs.Update_ORDER_TIMESHEET_BOOKINGCODE_DETAIL, FunctionParameters));

                }


                //Add :: statement
                if (oDsInput.Tables.Contains("ADD_BOOKING_CODE") && oDsInput.Tables["ADD_BOOKING_CODE"].Rows.Count > 0)
                {
                    intTotalRows = oDsInput.Tables["ADD_BOOKING_CODE"].Rows.Count;
                    // GetNextId is asked for as many ids as there are add rows, and its result is
                    // used as the first id. Row i gets that value plus i, so 3 rows with a
                    // returned 100 get ids 100, 101 and 102.
                    intLastBookingCodeId = GetNextId(CEnumerator.Project.Identifiers.ORDER_TIMELOG_BOOKINGCODE, intTotalRows);                    
                    for (int i = 0; i < intTotalRows; i++)
                    {
                        // A fresh parameter set is built for each row, so one code's values never
                        // carry over to the next insert.
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, intOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDS, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.Int, (intLastBookingCodeId + i).ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDS, "BOOKING_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_BOOKING_CODE"].Rows[i]["BOOKING_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDS, "BOOKING_CODE_DESC", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_BOOKING_CODE"].Rows[i]["BOOKING_CODE_DESC"].ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDS, "STATUS", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["ADD_BOOKING_CODE"].Rows[i]["STATUS"].ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        // The insert is built from the table name and the five parameters set
                        // above.
                        ListOfString.Add(CSQLManager.GetSQL("ORDER_TIMELOG_BOOKINGCODE", oDS));
                    }
                }


                //Update :: statement
                if (oDsInput.Tables.Contains("UPDATE_BOOKING_CODE") && oDsInput.Tables["UPDATE_BOOKING_CODE"].Rows.Count > 0)
                {
                    intTotalRows = oDsInput.Tables["UPDATE_BOOKING_CODE"].Rows.Count;                    

                    for (int i = 0; i < intTotalRows; i++)
                    {
                        // Only non-null fields are added to the parameter set. A null field is
                        // left out of the SET clause, so that column keeps its stored value.
                        oDS = new DataSet();
                        if (oDsInput.Tables["UPDATE_BOOKING_CODE"].Rows[i]["BOOKING_CODE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDS, "BOOKING_CODE", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["UPDATE_BOOKING_CODE"].Rows[i]["BOOKING_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        }
                        if (oDsInput.Tables["UPDATE_BOOKING_CODE"].Rows[i]["BOOKING_CODE_DESC"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDS, "BOOKING_CODE_DESC", CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["UPDATE_BOOKING_CODE"].Rows[i]["BOOKING_CODE_DESC"].ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        }
                        if (oDsInput.Tables["UPDATE_BOOKING_CODE"].Rows[i]["STATUS"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDS, "STATUS", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["UPDATE_BOOKING_CODE"].Rows[i]["STATUS"].ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        }
                        // A row whose three fields are all null produces no parameters and no
                        // statement.
                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                        {
                            // The SET clause is built from the parameters with the client time
                            // zone. The order id and the row's BOOKING_CODE_ID then select the row
                            // to change.
                            strSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);
                            FunctionParameters = new List<string>();
                            FunctionParameters.Add(strSetStatement);
                            FunctionParameters.Add(intOrderId.ToString());
                            FunctionParameters.Add(oDsInput.Tables["UPDATE_BOOKING_CODE"].Rows[i]["BOOKING_CODE_ID"].ToString());
                            ListOfString.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, (int)CEnumerator.Project.SQLs.Update_ORDER_TIMELOG_BOOKINGCODE, FunctionParameters));
                        }
                    }                    
                }

                DBManager = new CDBManager(ref moBaton);
                // The list can be empty when no table had rows or when every update row held only
                // nulls. Either case returns Skip.
                if (ListOfString.Count > 0)
                {
                    // Any result other than Normal leaves rc at Fail, and no message is added
                    // here.
                    if (DBManager.ExecuteSQL(ListOfString) == CEnumerator.ReturnCode.Normal)
                    {
                        rc = CEnumerator.ReturnCode.Normal;
                    }
                }
                else
                {
                    rc = CEnumerator.ReturnCode.Skip;
                }

            }
            catch (Exception exc)
            {
                ListOfString = new List<string>();
                ListOfString.Add(exc.Message);
                // Exceptions are not rethrown; the caller sees Fail plus the exception text.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, (int)CEnumerator.Project.InformationCodes.Unhandled, ListOfString), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // The Exit diagnosis runs on every path, including the early return after failed
                // validation.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                DBManager = null;
                oDS = null;
                ListOfString = null;
                FunctionParameters = null;
                SQLString = null;
            }
            return rc;
        }        
    }
}
