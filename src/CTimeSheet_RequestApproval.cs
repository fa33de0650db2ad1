/*
 * Validates a batch of time requests for approval, writes operation log rows, builds the input
 * schema for resubmitting a timesheet, and cancels timesheet lines by setting their status to 0.
 * ValidateApproveTimeRequest runs its checks in order: table count, then the structural checks of
 * ValidateDataApproveTimeRequest, then duplicate REQUEST_ID values, then a database lookup of each
 * request's status and approver rights. Every method shares moBaton: errors are appended to
 * moBaton.Messages, and each method brackets its work with WrenchBizEnter and WrenchBizExit
 * diagnosis calls. The methods that catch exceptions turn them into message 1 and return
 * BIZ_LOGIC_ERROR rather than rethrowing, while GetSchemaReSubmitTimeSheet has no catch and lets
 * exceptions reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_Radar;
using System.Net.Mail;
using System.Linq;
using Wrench_DataContract;
using Wrench_FileManager;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        #region "Approve Time Request"
        
        /// <summary>
        /// Checks the structure of the INPUT_MAIN and APPROVE_DTL tables through
        /// CTools.ValidateInputDataTable and returns Ok only when both pass. eRc starts as
        /// BIZ_LOGIC_ERROR, so an early return or an exception reports failure. Messages from the
        /// validator are gathered in a local list and moved to moBaton.Messages in the finally
        /// block, so they are still reported if an exception occurs after one table was checked.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataApproveTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRc = CEnumerator.ReturnCode.BIZ_LOGIC_ERROR;
            string sTableName = string.Empty;
            string sPkFields = string.Empty;
            string sXmlPath = string.Empty;
            List<Wrench_Shared.CMessage> oMessages = null;
            List<string> osMessagePara = null;
            bool IsMainDataValid = false;
            bool IsApproveDtlValid = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchBizEnter);
                // Only one table is required here, but ValidateApproveTimeRequest has already
                // required two before calling this method.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                            CEnumerator.Modules.BIZ_TIMESHEET, 2, null),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);
                    return eRc;
                }

                CTools oTools = new CTools(ref moBaton);
                oMessages = new List<Wrench_Shared.CMessage>();
                sTableName = "INPUT_MAIN";
                sXmlPath = "PROCESS_ID";
                sPkFields = "PROCESS_ID";

                // INPUT_MAIN is checked with PROCESS_ID as its key field list; the result is kept
                // rather than returned at once, so both tables are always validated and their
                // messages are collected in one pass.
                IsMainDataValid = oTools.ValidateInputDataTable(
                    CEnumerator.Modules.BIZ_TIMESHEET,
                    ref oMessages,
                    ref oDsInput,
                    sTableName,
                    "PROCESS_ID",
                    "PROCESS_ID");

                sTableName = "APPROVE_DTL";
                sXmlPath = "PROCESS_ID,REQUEST_ID";
                sPkFields = "PROCESS_ID,REQUEST_ID";

                // APPROVE_DTL is checked with the composite key PROCESS_ID,REQUEST_ID, passed as
                // one comma-separated string.
                IsApproveDtlValid = oTools.ValidateInputDataTable(
                    CEnumerator.Modules.BIZ_TIMESHEET,
                    ref oMessages,
                    ref oDsInput,
                    sTableName,
                    "PROCESS_ID,REQUEST_ID",
                    "PROCESS_ID,REQUEST_ID");

                // A failure in either table leaves eRc at BIZ_LOGIC_ERROR.
                if (IsMainDataValid && IsApproveDtlValid)
                {
                    eRc = CEnumerator.ReturnCode.Ok;
                }

            }
            catch (Exception ex)
            {
                // The exception text becomes the only parameter of message 1.
                osMessagePara = new List<string>();
                osMessagePara.Add(ex.Message);
                moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                            CEnumerator.Modules.BIZ_TIMESHEET, 1, osMessagePara),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);
            }
            finally
            {
                // The null check is needed because the early return for missing tables happens
                // before oMessages is created, and this finally block still runs on that path.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchBizExit);
                oDiag = null;
                oMessages = null;
                osMessagePara = null;
            }
            return eRc;
        }

        /// <summary>
        /// Decides whether the current user may approve every request listed in APPROVE_DTL. It
        /// returns BIZ_LOGIC_ERROR early on missing tables, structural errors, duplicate request
        /// ids, a blocked status or missing request data. The approver checks in the row loop do
        /// not return early: they mark the batch invalid and keep going, so one message 153 can be
        /// added for each failing request. Ok is returned only when every check passes.
        /// </summary>
        private CEnumerator.ReturnCode ValidateApproveTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDb = null;
            CEnumerator.ReturnCode eRc = CEnumerator.ReturnCode.BIZ_LOGIC_ERROR;
            DataSet oDS = new DataSet();
            bool IsValid = true;
            string sSql = string.Empty;
            string sTableName = string.Empty;
            string sPkFields = string.Empty;
            string sXmlPath = string.Empty;
            string sEmpName = string.Empty;
            List<string> sqryCol = null;
            List<string> osMessagePara = null;
            string iRequestIds = string.Empty;
            int iRequestId = 0;
            List<string> sInputs = null;
            string sLoginName = string.Empty;
            DataSet oDSR = null;
            int iStatus = -1;
            int iOrderID = -1;
            // The workflow object is used only for requests that have no positive ORDER_ID.
            CWorkflow oWorkflow = new CWorkflow(ref moBaton);
            

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchBizEnter);
                oDb = new CDBManager(ref moBaton);

                // validate inputs
                if (oDsInput == null || oDsInput.Tables.Count < 2)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                            CEnumerator.Modules.BIZ_TIMESHEET, 2, null),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);
                    return eRc;
                }

                // ValidateDataApproveTimeRequest returns only Ok or BIZ_LOGIC_ERROR, so this
                // comparison works the same as checking for anything other than Ok.
                if (ValidateDataApproveTimeRequest(oDsInput) == CEnumerator.ReturnCode.BIZ_LOGIC_ERROR)
                {
                    eRc = CEnumerator.ReturnCode.BIZ_LOGIC_ERROR;
                    return eRc;
                }

                // check for duplicate requestid in approve datatable
                if (oDsInput.Tables["APPROVE_DTL"].AsEnumerable().Select(x => x.Field<int>("REQUEST_ID")).ToList().Count !=
                    oDsInput.Tables["APPROVE_DTL"].AsEnumerable().Select(x => x.Field<int>("REQUEST_ID"))
                            .Distinct().ToList().Count)
                {
                    // Counting all REQUEST_ID values against the distinct ones finds repeats: for
                    // ids 7, 9, 7 the counts are 3 and 2, so the whole batch is rejected with
                    // message 33 of BIZ_TIMEREQUEST, given one empty parameter.
                    osMessagePara = new List<string>();
                    osMessagePara.Add(string.Empty);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_TIMEREQUEST,
                        33, osMessagePara),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);
                    IsValid = false;
                    return eRc;
                }

                // validate access - status or approver
                iRequestIds = string.Empty;
                // Joins the request ids into one comma-separated string such as "7,9,12", which is
                // the single substitution value for both SQL statements below.
                iRequestIds = string.Join<int>(",", oDsInput.Tables["APPROVE_DTL"].AsEnumerable().Select(x =>
                                                                   x.Field<int>("REQUEST_ID")).ToList());
                // The string is empty only when APPROVE_DTL has no rows; in that case the access
                // checks are skipped, IsValid stays true and Ok is returned.
                if (iRequestIds.Length > 0)
                {
                    sqryCol = new List<string>();
                    sInputs = new List<string>();
                    oDSR = new DataSet();
                    sqryCol.Add(iRequestIds);
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_TIMESHEET, 89, sqryCol);
                    sInputs.Add(sSql);
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_TIMESHEET, 103, sqryCol);
                    sInputs.Add(sSql);
                    // Both statements are sent in one GetData call. The code reads table 0 for
                    // each request's REQUEST_ID, STATUS and ORDER_ID, and table 1 for approver
                    // rows keyed by REQUEST_ID, so the order in which the statements are added
                    // matters.
                    oDSR = oDb.GetData(sInputs, false);

                    // Both result tables must exist and table 0 must hold at least one request
                    // row; otherwise the else branch reports message 148.
                    if (oDSR != null && oDSR.Tables.Count > 1 && oDSR.Tables[0].Rows.Count > 0)
                    {
                        // If any request has STATUS 1 or 5, the whole batch is rejected with
                        // message 147 before any approver check runs.
                        if (oDSR.Tables[0].AsEnumerable().Where(x => x.Field<int>("STATUS") == 1 ||
                                    x.Field<int>("STATUS") == 5).ToList().Count > 0)
                        {

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_TIMESHEET,
                                147, null),
                                "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);
                            IsValid = false;
                            return eRc;
                        }

                        // Every returned request is checked. int.TryParse sets its output to 0
                        // when parsing fails, so a null or non-numeric ORDER_ID becomes 0 and the
                        // row is sent to the workflow branch.
                        for (int row = 0; row < oDSR.Tables[0].Rows.Count; row++)
                        {
                            int.TryParse(oDSR.Tables[0].Rows[row]["REQUEST_ID"].ToString(), out iRequestId);
                            int.TryParse(oDSR.Tables[0].Rows[row]["STATUS"].ToString(), out iStatus);
                            int.TryParse(oDSR.Tables[0].Rows[row]["ORDER_ID"].ToString(), out iOrderID);
                            // Requests linked to an order are checked against the approver rows in
                            // table 1; all other requests are checked through the workflow.
                            if (iOrderID > 0)
                            {
                                // When table 1 has no rows, requests linked to an order pass this
                                // check unchanged.
                                if (oDSR.Tables[1].Rows.Count > 0)    // check APPROVERs from Order settings
                                {
                                    // check if the login user is not in Approvers List
                                    if (oDSR.Tables[1].AsEnumerable().Where(x => x.Field<int>("REQUEST_ID") == iRequestId &&
                                        x.Field<int>("TIME_SHEET_OVER_TIME_APPROVER") == moBaton.iUserId).ToList().Count == 0 &&
                                        iStatus == 4)
                                    {
                                        // Only STATUS 4 rows can fail here. For example, if
                                        // request 9 has status 4 and its approver rows list users
                                        // 3 and 5 while moBaton.iUserId is 4, message 153 is added
                                        // and the batch is marked invalid.
                                        moBaton.Messages.Add(
                                            CMsgManager.GetMessage(
                                                CEnumerator.Modules.BIZ_TIMESHEET,
                                                153,
                                                null),
                                                "", -1, -1, "", 1, null,
                                                CEnumerator.MessageType.Err, null);
                                        IsValid = false;
                                    }
                                   
                                }

                                
                            }
                            else
                            {
                                // A new DataSet is passed by reference to IsActiveUser for each
                                // row. IsActiveUser is called before the status test, so it runs
                                // for every row, but only a STATUS 4 request whose login name is
                                // not active adds message 153.
                                oDS = new DataSet();
                                // check if the login user is not have access rights of Edit Approval type Time Request
                                if (oWorkflow.IsActiveUser(iRequestId,
                                                     CEnumerator.Objects.TimeRequest,
                                                     moBaton.msLoginName,
                                                     ref oDS,
                                                     false) == false && iStatus == 4)
                                {
                                    moBaton.Messages.Add(
                                        CMsgManager.GetMessage(
                                            CEnumerator.Modules.BIZ_TIMESHEET,
                                            153,
                                            null),
                                            "", -1, -1, "", 1, null,
                                            CEnumerator.MessageType.Err, null);
                                    IsValid = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when the lookup returned fewer than two tables or no rows for
                        // the listed request ids.
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                            CEnumerator.Modules.BIZ_TIMESHEET,
                            148,
                            null),
                            "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.Err, null);
                        IsValid = false;
                        return eRc;
                    }
                }


                // IsValid can only have been cleared by the per-row approver checks at this point,
                // because every other failure has already returned.
                if (IsValid)
                {
                    eRc = CEnumerator.ReturnCode.Ok;
                }

            }
            catch (Exception ex)
            {
                osMessagePara = new List<string>();
                osMessagePara.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(
                        CEnumerator.Modules.BIZ_TIMESHEET, 1, osMessagePara),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);
                
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchBizExit);


                oDiag = null;
                 oDb = null;
                 sqryCol = null;
                osMessagePara = null;
                 sInputs = null;
                 oDS = null;
            }
            return eRc;
        }

        /// <summary>
        /// Inserts one row into TIMESHEET_OPERATION_LOG for an operation on an object. The row id
        /// comes from GetNextID, and the column values are built as typed parameters in a DataSet
        /// by CSQLManager.MakeParm. CSQLManager.GetSQL then turns them into the statement. The
        /// operation and object enums are stored as their integer values. The row also records the
        /// current user id, the current time and the workstation id.
        /// </summary>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.TimeRequest.Operations eOperation,
                                                   CEnumerator.Objects eObjects,
                                                   int iObject_ID,
                                                   string sDescription)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDb = null;
            CTools oCTool = null;
            CEnumerator.ReturnCode eRc = CEnumerator.ReturnCode.BIZ_LOGIC_ERROR;
            DataSet oDS = null;
            List<string> osMessagePara = null;
            List<string> qryCol = null;
            string sSql = string.Empty;
            int iNextId = 0;
            string sParm = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchBizEnter);

                // An object id below 1 is rejected by throwing. The exception is caught below,
                // reported as message 1 with its Message text as the parameter, and the method
                // returns BIZ_LOGIC_ERROR.
                if (iObject_ID < 1)
                {
                    throw new NucleusException(
                       CMsgManager.GetMessage(
                           CEnumerator.Modules.BIZ_TIMESHEET, 2, null));
                }

                //------------------------Create DB Manager Object--------------------
                oDb = new CDBManager(ref moBaton);
                oCTool = new CTools(ref moBaton);
                qryCol = new List<string>();

                // The id is fetched from the TIME_SHEET_OPERATION_LOG identifier before the
                // statement is built, so it is requested even if the insert later fails.
                iNextId = GetNextID(CEnumerator.TimeSheet.Identifiers.TIME_SHEET_OPERATION_LOG, 1);

                // make the query string
                oDS = new DataSet();
                CSQLManager.MakeParm(ref oDS, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.INTEGER, iNextId.ToString(), CEnumerator.DBManager.DBOperators.OP_EQUAL);
                CSQLManager.MakeParm(ref oDS, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.OP_EQUAL);
                CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)eObjects).ToString(), CEnumerator.DBManager.DBOperators.OP_EQUAL);
                CSQLManager.MakeParm(ref oDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObject_ID.ToString(), CEnumerator.DBManager.DBOperators.OP_EQUAL);
                CSQLManager.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.OP_EQUAL);
                // LOG_TIME is passed as a DATEANDTIME value taken from CTools.GetDate, with
                // date-and-time accuracy and the ShortMonth custom format.
                CSQLManager.MakeParm(ref oDS, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATEANDTIME,
                                         oCTool.GetDate(CEnumerator.TimeAccuracy.DateAndTimeAccuracy,
                                                       false, CEnumerator.Utilities.CustomDateFormat.ShortMonth), CEnumerator.DBManager.DBOperators.OP_EQUAL);
                sParm = sDescription;
                CSQLManager.MakeParm(ref oDS, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sParm, CEnumerator.DBManager.DBOperators.OP_EQUAL);
                // The IP_ADDRESS column is filled from moBaton.msWorkStationID.
                CSQLManager.MakeParm(ref oDS, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.OP_EQUAL);
                
                qryCol.Add(CSQLManager.GetSQL("TIMESHEET_OPERATION_LOG", oDS));

                if (qryCol.Count > 0)
                {
                    // A failed insert is reported with message 26 of BIZ_TIMEREQUEST and leaves
                    // eRc at BIZ_LOGIC_ERROR.
                    if (oDb.ExecuteSQL(qryCol) != CEnumerator.ReturnCode.Ok)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(
                                CEnumerator.Modules.BIZ_TIMEREQUEST, 26, null),
                                "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);

                        return eRc;
                    }
                    eRc = CEnumerator.ReturnCode.Ok;
                }
                else
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                            CEnumerator.Modules.BIZ_TIMESHEET, 48, null),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);
                }

            }
            catch (Exception ex)
            {
                osMessagePara = new List<string>();
                osMessagePara.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.BIZ_TIMESHEET, 1, osMessagePara),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);
                // Any exception, including the one thrown for an invalid object id, ends with
                // BIZ_LOGIC_ERROR.
                eRc = CEnumerator.ReturnCode.BIZ_LOGIC_ERROR;
            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchBizExit);
                oDiag = null;
                oDb = null;
                oDS = null;
                oCTool = null;
                osMessagePara = null;
                qryCol = null;
            }
            return eRc;
        }
        
        #endregion

        #region "Resubmit Timesheet"

        /// <summary>
        /// Returns an empty DataSet describing the input a resubmit call expects: INPUT_MAIN with
        /// one PROCESS_ID row, RESUBMIT_DTL with one row per timesheet line, and
        /// TIME_SHEET_CUSTOM_PROPERTY with the extra property values. Columns are added through
        /// CTools.AddInputDataColumn with a name, a DataTypes value and two flags. The method has
        /// no catch, so an exception reaches the caller after the exit diagnosis runs.
        /// </summary>
        public DataSet GetSchemaReSubmitTimeSheet()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools;
            DataSet dsSchema = new DataSet();
            DataTable oDT = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchBizEnter);
                oTools = new CTools(ref moBaton);
                oDT = new DataTable();
                oDT.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDT, "PROCESS_ID",
                                            CEnumerator.DBManager.DataTypes.INTEGER, true, true);

                dsSchema.Tables.Add(oDT);
                // With PROCESS_ID as the primary key, the DataTable rejects a second row with the
                // same PROCESS_ID and rejects a null PROCESS_ID.
                dsSchema.Tables["INPUT_MAIN"].PrimaryKey =
                        new DataColumn[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                oDT = null;
                oDT = new DataTable();
                oDT.TableName = "RESUBMIT_DTL";
                oTools.AddInputDataColumn(ref oDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                oTools.AddInputDataColumn(ref oDT, "TL_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                // Apart from PROCESS_ID, TL_ID and GROUP_ID, every detail column is declared as
                // DataTypes.STRING, including ORDER_ID, DURATION and the time fields, so callers
                // supply them as text.
                oTools.AddInputDataColumn(ref oDT, "TL_DATE", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "ORDER_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "REMARKS", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "START_TIME", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "END_TIME", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "DURATION", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "TASK_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "IDOC_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "COMPLETION_PERCENT", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "TIME_ZONE_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "BILLABLE", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "IS_OVERTIME", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "IS_BOOKING", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "TASK_GENO_KEY", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "SUB_ACTIVITY", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "GROUP_ID", CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                oTools.AddInputDataColumn(ref oDT, "GROUP_CODE", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);

                dsSchema.Tables.Add(oDT);
                // The key is TL_ID alone, not PROCESS_ID with TL_ID, so each timesheet line id can
                // appear only once in the detail table.
                dsSchema.Tables["RESUBMIT_DTL"].PrimaryKey =
                   new DataColumn[] { dsSchema.Tables["RESUBMIT_DTL"].Columns["TL_ID"] };

                // This table gets no primary key, so one timesheet line can have many property
                // rows. They are tied to PROCESS_ID and TL_ID only by value.
                oDT = new DataTable();
                oDT.TableName = "TIME_SHEET_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref oDT, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                oTools.AddInputDataColumn(ref oDT, "TL_ID", CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                oTools.AddInputDataColumn(ref oDT, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                oTools.AddInputDataColumn(ref oDT, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                oTools.AddInputDataColumn(ref oDT, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDT, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDT, "LOV_ID", CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                dsSchema.Tables.Add(oDT);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchBizExit);
                oDiag = null;
                oTools = null;
                oDT = null;
            }
            return dsSchema;
        }

        /// <summary>
        /// Sets STATUS to 0 for the timesheet lines whose ids appear in the comma-separated list
        /// sTlids. After checking the list's format, it builds a SET clause from a STATUS parameter
        /// and executes SQL statement 1011, with the SET clause and the id list as substitution
        /// values. It returns Ok only when the statement runs without error.
        /// </summary>
        private CEnumerator.ReturnCode CancelTimesheet(string sTlids)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDb = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode eRc = CEnumerator.ReturnCode.BIZ_LOGIC_ERROR;
            DataSet oDS = null;
            string sSql = string.Empty;
            string sParm = string.Empty;
            List<string> osMessagePara = null;
            List<string> qryCol = null;
            string sTLIDs = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchBizEnter);
                //------------------------Create DB Manager Object--------------------
                CTools oCTool = new CTools(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);

                // -----------------Validate Inputs----------------------------------
                if (sTlids.Length < 1 ||   // if no TasklinK valid IDs
                    !Regex.IsMatch(sTlids, @"^\s*\d+(\s*,\s*\d+)*\s*$"))
                {
                    // The id list is placed into the SQL text as it is given, so only digits
                    // separated by commas, with optional whitespace, are accepted. For example,
                    // "12, 15,18" passes, while "", "12,,15" and "12;15" are rejected with message
                    // 2.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                            CEnumerator.Modules.BIZ_TIMESHEET, 2, null),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);
                    return eRc;
                }

                // ----- Build Parameters for the mysql query---------- 

                qryCol = new List<string>();

                // mark the status of cancelled timesheets 0
                // build query for cancel in mysql query
                // execute the query
                oDS = new DataSet();
                // The new status 0 is built as an INTEGER parameter, then turned into a SET clause
                // by GetSetStatement using the client time zone from moBaton.
                CSQLManager.MakeParm(ref oDS, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, 0.ToString(), CEnumerator.DBManager.DBOperators.OP_EQUAL);
                sParm = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);
                // The SET clause and then the id list are added in this order as the substitution
                // values for statement 1011.
                qryCol.Add(sParm);
                qryCol.Add(sTlids);

                sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_TIMESHEET, 1011, qryCol);

                // The single-statement ExecuteSQL overload is used; a failure is reported with
                // message 26 of BIZ_TIMEREQUEST and leaves eRc at BIZ_LOGIC_ERROR.
                if (oDb.ExecuteSQL(sSql) != CEnumerator.ReturnCode.Ok)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(
                            CEnumerator.Modules.BIZ_TIMEREQUEST, 26, null),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);
                    return eRc;
                }
                eRc = CEnumerator.ReturnCode.Ok;

            }
            catch (Exception ex)
            {
                osMessagePara = new List<string>();
                osMessagePara.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(
                        CEnumerator.Modules.BIZ_TIMESHEET, 1, osMessagePara),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.Err, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchBizExit);
                oDiag = null;
                oDb = null;
                qryCol = null;
                osMessagePara = null;
                oDS = null;
            }
            return eRc;
        }

        #endregion
    }
}
