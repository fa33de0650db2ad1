/*
 * Validates one time-log entry, held in the first row of an INPUT_MAIN table, before it is
 * written. It reports the outcome as a return code and appends the reasons to moBaton.Messages.
 * Each check reads the row and looks values up through CDBManager, either as filtered row counts
 * or as queries fetched from CSQLManager by module and number. A failed check either stops at once
 * or clears a shared pass flag and carries on, so several problems can be reported together. The
 * order matters: the target user id and login name are resolved first, the parent-task check
 * decides whether the stand-alone task check runs, and the overlap checks come last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Microsoft.Exchange.WebServices.Data;
using static Wrench_Shared.CEnumerator;
using System.Xml.Serialization;
using System.Web.Services.Description;
namespace PelvaNix
{
        public partial class CTimeSheet
    {
        /// <summary>
        /// Returns WriteSuccessful only when no check fails. Each early return, each check that
        /// clears bCheck and any exception leave the starting DBNoData in place. Callers read the
        /// reasons from moBaton.Messages, which this method only appends to. The input needs an
        /// INPUT_MAIN table with at least one row, and only its first row is read.
        /// </summary>
        public CEnumerator.ReturnCode ValidateTimeRequest(DataSet oDsInput, bool bAdminUser = false, int iOpeartionId = -1)
        {
            // The entry diagnosis here is paired with the Exit call in the finally block, so both
            // run on every path, including early returns and exceptions.
            CDiagnostics objWrenchDiag = new CDiagnostics(ref moBaton);
            CDBManager objDBMgr = null;
            System.Collections.Generic.List<string> ilstTemp = null;
            System.Collections.Generic.List<string> iarrTemp = null;
            string sLoginNamefromDB = string.Empty;
            // The starting value doubles as the failure result. No early return changes it, so
            // anything that ends before the final success assignment reports DBNoData.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.DBNoData;
            DataSet dsPM = null;
            System.Collections.Generic.List<string> arrsInput = null;
            string sSql = string.Empty;
            int iActivityId = -1;
            int iSubActivityId = -1;
            // Soft-failure flag. Checks that set it false keep going so more messages can be
            // collected, and only the final test reads it.
            bool bCheck = true;
            DataSet dsResult = null;
            DataSet dsTRL = null;
            DataSet dsProjRes = null;
            int iTaskId = 0;
            int iParentId = 0;
            int iOrderId = 0;
            // -1 marks that no revision number was given. It changes only when DOC_INT_REV_NO is
            // non-blank, and a non-numeric value parses to 0, which then counts as a given
            // revision.
            int iCount = -1;
            int iDocCnt = 0;
            int iOriginId = 0;
            int iRecentRevCnt = 0;
            // Starts at -1 so that, when the activity/order query returns no row, the count stays
            // below 1 and that check fails.
            int iActivityCnt = -1;
            // Stays -1 when the REQUEST_ID column is absent, while a blank or non-numeric value
            // makes TryParse set it to 0. Either way, any value below 1 takes the new-entry path.
            int iRequestId = -1;
            decimal dDuration = 0;
            int iRefStatus = 0;
            // Id of the user the time is logged for. It comes from the stored request when one is
            // given, otherwise from the input USER_ID column, and is compared with moBaton.iUserId
            // near the end.
            int iLoggedInUserId = -1;
            // Set only when the task is confirmed as a child of the given parent summary task. It
            // then skips the stand-alone task/order check.
            bool bIsSumTask = false;
            DataSet dsResults1 = new DataSet();
            // Used only for the UTC offset text passed to the overlap queries; the time-zone test
            // at the end builds its own CUtility.
            CUtility Util = new CUtility(ref moBaton);
            int iRequestTypeId = 0;
            CUtility objUtility = null;

            try
            {
                CTools objTools = new CTools(ref moBaton);

                objWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Function);

                // Missing input is a hard stop: no data set, no INPUT_MAIN table or an empty one
                // each add the same message and return DBNoData before any database work.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null));
                    return iReturnCode;
                }
                objDBMgr = new CDBManager(ref moBaton);

                dsPM = new DataSet();
                iarrTemp = new System.Collections.Generic.List<string>();
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REQUEST_ID"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_ID"].ToString(), out iRequestId);
                }
                if (iRequestId > 0)
                {
                    arrsInput = new System.Collections.Generic.List<string>();
                    arrsInput.Add(iRequestId.ToString());
                    // BIZLOGIC query 89 receives the request id and must return a row with STATUS
                    // and USER_ID columns, which are read by name below.
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 89, arrsInput);

                    dsPM = objDBMgr.GetData(sSql);

                    if (dsPM != null && dsPM.Tables.Count > 0 && dsPM.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsPM.Tables[0].Rows[0]["STATUS"].ToString(), out iRefStatus);
                        // The stored request's user overrides any USER_ID in the input, because
                        // the input column is only read when no request id is given.
                        int.TryParse(dsPM.Tables[0].Rows[0]["USER_ID"].ToString(), out iLoggedInUserId);

                        // An existing request must still be open. Example: REQUEST_ID "15" whose
                        // stored status is Approved, Rejected or Cancelled returns at once, while
                        // any other stored status passes through the switch.
                        switch (iRefStatus)
                        {
                            case (int)CEnumerator.TRLRequestStatus.Approved:
                            case (int)CEnumerator.TRLRequestStatus.Rejected:
                            case (int)CEnumerator.TRLRequestStatus.Cancelled: // Approved, Rejected, Cancelled
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 161, null));
                                bCheck = false;
                                return iReturnCode;
                        }
                    }
                    else
                    {
                        // A request id with no stored row is a hard stop.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 148, null)); //FAILED VALIDATION : BIZ0029
                        bCheck = false;
                        return iReturnCode;
                    }
                }
                // Start:Get DOC_INT_REV_NO, IDOC_ID

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iDocCnt);
                // IDOC_ID, DOC_INT_REV_NO and the other columns read below are accessed by name
                // without a Contains test. A missing column makes the DataRow indexer throw
                // ArgumentException, which lands in the catch block and yields the generic error
                // message with DBNoData.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString(), out iCount);
                }

                // End:Get_DOC_INT_REV_NO, IDOC_ID

                dsPM = new DataSet();

                // For a new entry, the target user comes from the input row. If neither the
                // request nor the input supplies one, the user lookup below runs with -1.
                if (iRequestId < 1 && oDsInput.Tables[0].Columns.Contains("USER_ID"))
                {
                    int.TryParse(oDsInput.Tables[0].Rows[0]["USER_ID"].ToString(), out iLoggedInUserId);
                }

                CSQLManager.MakeParm(ref dsPM, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iLoggedInUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS); // Check for valid user id

                // Fills sLoginNamefromDB, which the order-resource check later matches against
                // LOGIN_NAME. An unknown user id is a hard stop.
                if (objDBMgr.GetFieldValue<string>("USER_MSTR", "LOGIN_NAME", ref sLoginNamefromDB, dsPM) != CEnumerator.ReturnCode.DBSuccess)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 86, null)); //USER ID NOT FOUND : BIZ0028
                    return iReturnCode;
                }
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString(), out iActivityId);
                // An ACTIVITY_ID of 0 or less, including blank or non-numeric input, skips the
                // master lookup. An unknown positive id is a soft failure.
                if (iActivityId > 0)
                {
                    dsPM = new DataSet();
                    CSQLManager.MakeParm(ref dsPM, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INTEGER, iActivityId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    if (objDBMgr.GetRowCount("TSHT_ACTIVITY_MASTER", "ACTIVITY_DESCRIPTION", dsPM) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 87, null))
                            ;//TSHT_ACTIVITY_MASTER : BIZ0022
                        bCheck = false;
                    }
                }
                // A DBNull value prints as an empty string, so the length test skips it and
                // dDuration stays 0. A non-numeric value also leaves 0.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString().Length > 0) { decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), out dDuration); }

                // Example: "1.5" passes, while "0", "-2", blank or "abc" all arrive here as 0 or
                // less and end the validation.
                if (dDuration <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 164, null));//Invalid Duration value: BIZ0050
                    return iReturnCode;
                }

                // ORIGIN_ID must be non-blank and exist in ORIGIN, and both failures are soft. The
                // same column is read again later for the order/origin and overlap checks.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString().Length > 0)
                {
                    dsPM = new DataSet();
                    CSQLManager.MakeParm(ref dsPM, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                    if (objDBMgr.GetRowCount("ORIGIN", "ORIGIN_ID", dsPM) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMEREQUEST, 287, null));//ORIGIN : TIMREQ0018
                        bCheck = false;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 128, null)); //ORIGIN ID CANNOT BE BLANK: BIZ0007
                    bCheck = false;
                }

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString(), out iSubActivityId);

                // The sub-activity must belong to the given activity, because both ids filter the
                // details table. With ACTIVITY_ID blank, the lookup runs with activity 0.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString().Length > 0 && iSubActivityId > 0)
                {
                    dsPM = new DataSet();
                    CSQLManager.MakeParm(ref dsPM, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref dsPM, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INTEGER, iActivityId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    // Fewer than one matching detail row means the activity/sub-activity pair is
                    // not on record.
                    if (objDBMgr.GetRowCount("TSHT_ACTIVITY_DETAILS", "SUB_ACTIVITY_DESCRIPTION", dsPM) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 89, null));//TSHT_ACTIVITY_DETAILS : BIZ0024
                        bCheck = false;
                    }
                }

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                // A positive order id triggers an existence check, which is soft, and a
                // resource-profile check for the target user, which is hard.
                if (iOrderId > 0)
                {
                    dsPM = new DataSet();
                    CSQLManager.MakeParm(ref dsPM, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                    if (objDBMgr.GetRowCount("ORDER_MASTER", "ORDER_ID", dsPM) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 90, null));//PROJECT ORDERS : BIZ0025
                        bCheck = false;
                    }
                    
                    dsPM = new DataSet();
                    arrsInput = new System.Collections.Generic.List<string>();
                    arrsInput.Add(iLoggedInUserId.ToString());
                    // BIZLOGIC query 90, given the target user id, returns that user's
                    // resource-profile rows, each carrying an ORDER_ID read as int below.
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 90, arrsInput);
                    dsPM = objDBMgr.GetData(sSql);
                    // A target user with no resource-profile rows at all is a hard stop, even when
                    // the order itself was found.
                    if (dsPM == null || dsPM.Tables.Count == 0 || (dsPM.Tables.Count > 0 && dsPM.Tables[0].Rows.Count == 0))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 155, null));//SELECTED USER DOES NOT HAVE RESOURCE PROFILE: BIZ0043
                        return iReturnCode;
                    }

                    // Passes when a profile row has the requested ORDER_ID, or when any row has
                    // ORDER_ID 0 or less. Example: rows for orders 12 and 0 with a request for
                    // order 7 pass by the second rule, while rows 12 and 30 alone stop here.
                    if (dsPM.Tables[0].AsEnumerable().Where(x => x.Field<int>("ORDER_ID") == iOrderId).ToList().Count == 0)
                    {
                        if (dsPM.Tables[0].AsEnumerable().Where(x => x.Field<int>("ORDER_ID") <= 0).ToList().Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 155, null));//SELECTED USER DOES NOT HAVE RESOURCE PROFILE: BIZ0043
                            return iReturnCode;
                        }
                    }
                }
                // A positive task id must exist in WBS_DETAILS. Its order and its link to a parent
                // are checked further down.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                if (iTaskId > 0)
                {
                    dsPM = new DataSet();
                    CSQLManager.MakeParm(ref dsPM, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    if (objDBMgr.GetRowCount("WBS_DETAILS", "TASK_ID", dsPM) < 1)//WBS_MASTER
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 91, null)); // Task ID is not present in WBS_DETAILS : BIZ0026
                        bCheck = false;
                    }
                }

                // The parent must exist with IS_SUMMARY = 1, and only then are the order and child
                // checks below made.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"].ToString(), out iParentId);
                if (iParentId > 0)
                {
                    dsPM = new DataSet();
                    CSQLManager.MakeParm(ref dsPM, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iParentId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref dsPM, "IS_SUMMARY", CEnumerator.DBManager.DataTypes.INTEGER, "1", CEnumerator.DBManager.DBOperators.EQUALS);
                    if (objDBMgr.GetRowCount("WBS_DETAILS", "TASK_ID", dsPM) < 1)//WBS_MASTER
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 129, null)); // Parent Task ID is not present in WBS_DETAILS : BIZ0039
                        bCheck = false;
                    }
                    else
                    {
                        // A confirmed parent task needs a positive order id. The WBS order
                        // comparison below still runs and also fails for order 0 unless the stored
                        // order is 0.
                        if (iParentId > 0 && iOrderId <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 130, null)); // Order Id can not be null or zero in TRLWrapper : BIZ0040
                            bCheck = false;
                        }

                        dsResult = new DataSet();

                        sSql = string.Empty;
                        ilstTemp = new System.Collections.Generic.List<string>();
                        ilstTemp.Add(iParentId.ToString());

                        // WBS query 125 gives the order the parent task belongs to, and the ids
                        // are compared as text. For example, order 7 against a stored "7" matches
                        // but "8" does not. No row skips the comparison.
                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 125, ilstTemp);
                        dsResult = objDBMgr.GetData(sSql);

                        // WBS_0028 : Selected task doesnt not belong to the selected project.
                        if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                        {
                            if (iOrderId.ToString() != dsResult.Tables[0].Rows[0]["ORDER_ID"].ToString())
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 102, null)); //Parent Task does not belong to order id : BIZ0028
                                bCheck = false;
                            }
                        }

                        // When a task is also given, it must have this parent as its PARENT_ID. A
                        // match marks it as a summary child and skips the stand-alone check that
                        // follows this block.
                        if (iTaskId > 0)
                        {
                            dsPM = new DataSet();
                            CSQLManager.MakeParm(ref dsPM, "PARENT_ID", CEnumerator.DBManager.DataTypes.INTEGER, iParentId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref dsPM, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (objDBMgr.GetRowCount("WBS_DETAILS", "TASK_ID", dsPM) < 1)//WBS_MASTER
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 129, null)); // Parent Task ID is not present in WBS_DETAILS : BIZ0039
                                bCheck = false;
                            }
                            else
                            {
                                bIsSumTask = true;
                            }
                        }
                    }
                }

                // Runs for a task with no confirmed parent link, including when the parent check
                // failed. The task then needs an order and must belong to it, using the same WBS
                // query as the parent check.
                if (iTaskId > 0 && !bIsSumTask)
                {
                    dsPM = new DataSet();

                    if (iOrderId <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 90, null));//PROJECT ORDERS : BIZ0025
                        bCheck = false;
                    }

                    dsResult = new DataSet();

                    sSql = string.Empty;
                    ilstTemp = new System.Collections.Generic.List<string>();
                    ilstTemp.Add(iTaskId.ToString());

                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, 125, ilstTemp);
                    dsResult = objDBMgr.GetData(sSql);

                    // WBS_0028 : Selected task doesnt not belong to the selected project.
                    if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                    {
                        // Example: task 40 whose stored ORDER_ID is "8", sent with order 7, fails
                        // here because "7" differs from "8".
                        if (iOrderId.ToString() != dsResult.Tables[0].Rows[0]["ORDER_ID"].ToString())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 102, null)); //Task does not belong to order id : BIZ0028
                            bCheck = false;
                        }
                    }
                }


                // Blank times are a soft failure, and parsing still runs below.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString().Length == 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 133, null));//START TIME OR END TIME CANNOT BE BLANK : BIZ0045
                    bCheck = false;
                }
                // validate start time and end time
                DateTime dtStartTime;
                DateTime dtEndTime;
                // A failed parse leaves DateTime.MinValue. A valid start with an unparseable end
                // therefore compares as start greater than end and adds the ordering message as
                // well.
                DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString(), out dtStartTime);
                DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString(), out dtEndTime);

                // Equal start and end times pass; only a start strictly after the end fails.
                if (dtStartTime > dtEndTime)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 134, null));//START DATE CANNOT BE GREATER THAN END DATE : BIZ0046
                    bCheck = false;
                }

                // validate Document tables
                if (iDocCnt == 0 && iCount >= 0)
                {
                    // A revision number given without a document id is a soft failure. With
                    // neither given, nothing in the document section runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 39, null));//DOCUMENT ID CANNOT BE NULL MESSAGE : BIZ0002
                    bCheck = false;
                }

                // A positive document id must exist in DOC_INFO and, when an order is given, be
                // linked to that order.
                if (iDocCnt > 0)
                {
                    dsPM = new DataSet();
                    CSQLManager.MakeParm(ref dsPM, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iDocCnt.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    if (objDBMgr.GetRowCount("DOC_INFO", "IDOC_ID", dsPM) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 94, null)); // DOC_INFO : BIZ0038
                        bCheck = false;
                    }
                    if (iOrderId > 0)
                    {
                        dsPM = new DataSet();
                        CSQLManager.MakeParm(ref dsPM, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iDocCnt.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsPM, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        if (objDBMgr.GetRowCount("DOC_INFO", "IDOC_ID", dsPM) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 105, null)); // DOCUMENT ID IS NOT YET ASSOCIATED TO ORDER_ID : BIZ0041
                            bCheck = false;
                        }
                    }
                    // With a revision number given, DSHEET query 120 returns CNT for the document
                    // and revision. No row adds one message and leaves iRecentRevCnt at 0, so the
                    // zero test adds a second. A row with CNT 0 adds only the second.
                    if (iCount >= 0)
                    {

                        dsTRL = new DataSet();
                        sSql = string.Empty;
                        ilstTemp = new System.Collections.Generic.List<string>();

                        ilstTemp.Add(iDocCnt.ToString());
                        ilstTemp.Add(iCount.ToString());

                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.DSHEET, 120, ilstTemp);
                        dsTRL = objDBMgr.GetData(sSql);
                        if (dsTRL != null && dsTRL.Tables.Count > 0 && dsTRL.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(dsTRL.Tables[0].Rows[0]["CNT"].ToString(), out iRecentRevCnt);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DSHEET, 258, null)); // RECNT_REV_NO : DSHT0112
                            bCheck = false;
                        }
                        if (iRecentRevCnt == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 95, null));//RECENT REV NO : BIZ0032
                            bCheck = false;
                        }
                    }
                }
                // validate origin id

                if (iActivityId > 0 && iOrderId > 0)
                {
                    // Both an activity and an order are needed for this check. BIZLOGIC query 27
                    // returns a COUNT of links between the order and the activity.
                    dsResults1 = new DataSet();
                    sSql = string.Empty;
                    ilstTemp = new System.Collections.Generic.List<string>();

                    ilstTemp.Add(iOrderId.ToString());
                    ilstTemp.Add(iActivityId.ToString());
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 27, ilstTemp);
                    dsResults1 = objDBMgr.GetData(sSql);
                    if (dsResults1 != null && dsResults1.Tables.Count > 0 && dsResults1.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsResults1.Tables[0].Rows[0]["COUNT"].ToString(), out iActivityCnt);
                    }
                    if (iActivityCnt < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 47, null));//ACTIVITY ID IS NOT YET ASSOCIATED TO ORDER_ID : BIZ0023
                        bCheck = false;
                    }
                }
                // Two order/origin checks share this block. Query 83 must return a row for the
                // order and origin, and query 87, given the order, origin and both parsed times,
                // must return none. The times enter the SQL text through DateTime.ToString(), so
                // they take the current culture's format.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString().Length > 0 && iOrderId > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString(), out iOriginId);

                    arrsInput = new System.Collections.Generic.List<string>();
                    arrsInput.Add(iOrderId.ToString());
                    arrsInput.Add(iOriginId.ToString());

                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 83, arrsInput);

                    dsResult = new DataSet();
                    dsResult = objDBMgr.GetData(sSql);

                    if (dsResult == null || dsResult.Tables.Count <= 0 || dsResult.Tables[0].Rows.Count <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 70, ilstTemp));
                        bCheck = false;
                    }
                    //start : BIZ0045 - validation
                    arrsInput = new System.Collections.Generic.List<string>();
                    arrsInput.Add(iOrderId.ToString());
                    arrsInput.Add(iOriginId.ToString());
                    arrsInput.Add(dtStartTime.ToString());
                    arrsInput.Add(dtEndTime.ToString());

                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 87, arrsInput);

                    dsResult = new DataSet();
                    dsResult = objDBMgr.GetData(sSql);

                    if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 137, null));//ABSENSE ORIGIN CANNOT BE USED WITH EXISTING ACTIVITY ID(S) : BIZ0048
                        bCheck = false;
                    }
                    //end :  
                }
                // Any row returned by query 88 for the task is a soft failure.
                if (iTaskId > 0)
                {
                    arrsInput = new System.Collections.Generic.List<string>();
                    arrsInput.Add(iTaskId.ToString());

                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 88, arrsInput);

                    dsResult = new DataSet();
                    dsResult = objDBMgr.GetData(sSql);

                    if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 91, null));//WBS_ID PRESENT IN TIMECUBE_RES_LOGS : BIZ0026
                        bCheck = false;
                    }
                }
                //start: BIZ0090 : validation
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_TYPE"].ToString(), out iRequestTypeId);
                // Only the RemoteLogin and Manual request types are accepted. A blank or
                // non-numeric REQUEST_TYPE parses to 0 and is tested as 0.
                if (iRequestTypeId != (int)CEnumerator.TRLAttributeType.RemoteLogin && iRequestTypeId != (int)CEnumerator.TRLAttributeType.Manual)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 138, null));//Error during source validation:Source is neither manual nor remote : BIZ0047
                    bCheck = false;
                }

                //end: BIZ0090 : validation

                if (iOrderId > 0)
                {
                    // The resource check runs only when the order has
                    // RESTRICT_TIMELOG_FOR_PROJ_RES = 1. Any row count other than exactly 1 skips
                    // it.
                    dsPM = new DataSet();
                    CSQLManager.MakeParm(ref dsPM, "RESTRICT_TIMELOG_FOR_PROJ_RES", CEnumerator.DBManager.DataTypes.INTEGER, "1", CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref dsPM, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                    if (objDBMgr.GetRowCount("ORDER_MASTER", "ORDER_ID", dsPM) == 1)
                    {
                        dsPM = new DataSet();
                        CSQLManager.MakeParm(ref dsPM, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsPM, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLoginNamefromDB, CEnumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsPM, "ALLOW_TIMELOG", CEnumerator.DBManager.DataTypes.INTEGER, "1", CEnumerator.DBManager.DBOperators.EQUALS);
                        // The target user's login name, looked up earlier, must be listed for the
                        // order with ALLOW_TIMELOG = 1.
                        if (objDBMgr.GetRowCount("ORDER_RESOURCES", "ORDER_ID", dsPM) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 36, null));//USER HAS NO ACCESS TO THIS ORDER ID : BIZ0021
                            bCheck = false;
                        }
                    }
                }

                // validate user _id
                if (iLoggedInUserId != moBaton.iUserId)
                {
                    // Logging time for a user other than the caller (moBaton.iUserId) needs an
                    // order, and without one it is a soft failure.
                    if (iOrderId > 0)
                    {
                        arrsInput = new System.Collections.Generic.List<string>();
                        // Doubling single quotes lets the caller's login name sit inside a SQL
                        // string literal. The same list is passed to the message so it can fill
                        // both placeholders.
                        arrsInput.Add(moBaton.msLoginName?.Replace("'", "''"));
                        arrsInput.Add(iLoggedInUserId.ToString());
                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 86, arrsInput);
                        dsProjRes = new DataSet();
                        dsProjRes = objDBMgr.GetData(sSql);
                        // Fails only when a row comes back with CNT other than "1"; an empty or
                        // missing result adds no message here.
                        if (dsProjRes != null && dsProjRes.Tables.Count > 0 && dsProjRes.Tables[0].Rows.Count > 0 && dsProjRes.Tables[0].Rows[0]["CNT"].ToString() != "1")
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 136, arrsInput));//PROJECT RESOURCE {0} HAS NO ACCESS TO ADD LOG FOR USER ID {1} : BIZ0044
                            bCheck = false;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 135, null));//PROJECT RESOURCE ID CANNOT BE NULL FOR EXTERN TIME LOGGING : BIZ0047
                        bCheck = false;
                    }
                }
                //end : BIZ0079

                // Check if the same user pair exists
                if (iOrderId > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString().Length > 0
                    && oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString().Length > 0
                    && oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString().Length > 0)
                {
                    // Runs only when an order, an origin and both times are present. The ids and
                    // times are parsed again here, so an unparseable time goes in as
                    // DateTime.MinValue text.
                    int iCheckOrigin = 0;
                    int iResultCount = 0;
                    DataSet dsBasic = new DataSet();
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString(), out iCheckOrigin);
                    DateTime dtTimeStart;
                    DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString(), out dtTimeStart);
                    DateTime dtTimeEnd;
                    DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString(), out dtTimeEnd);


                    ilstTemp = new System.Collections.Generic.List<string>();
                    ilstTemp.Add(iOrderId.ToString());
                    ilstTemp.Add(iCheckOrigin.ToString());
                    // The overlap query, like the summary-task query below, uses the id of the
                    // user the time is logged for (iLoggedInUserId), which may differ from the
                    // caller's own id.
                    ilstTemp.Add(iLoggedInUserId.ToString());
                    ilstTemp.Add(dtTimeStart.ToString());
                    ilstTemp.Add(dtTimeEnd.ToString());
                    ilstTemp.Add(iActivityId.ToString());
                    ilstTemp.Add(iParentId.ToString());
                    ilstTemp.Add(iTaskId.ToString());
                    ilstTemp.Add(iRequestId.ToString());
                    // Both overlap queries end with the UTC offset text that CUtility derives from
                    // the id of moBaton.clientTimeZone.
                    ilstTemp.Add(Util.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));

                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 97, ilstTemp);
                    dsBasic = new DataSet();
                    dsBasic = objDBMgr.GetData(sSql);
                    // A positive CNT from query 97 means a matching log already exists. A null
                    // result also fails, while a result with no rows passes.
                    if (dsBasic != null && dsBasic.Tables.Count > 0 && dsBasic.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsBasic.Tables[0].Rows[0]["CNT"].ToString(), out iResultCount);
                        if (iResultCount > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 158, null));//Log already exists for entered day: BIZ0051
                            bCheck = false;
                        }
                    }
                    else if (dsBasic == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 158, null));//DEFAULT MESSAGE : BIZ0051
                        bCheck = false;
                    }

                    // Check if the same project does not fall within tasks times logged for the same day: BIZ0083
                    string sTemp = string.Empty;
                    // The summary check uses the task id when one is given, otherwise the parent
                    // id.
                    if (iTaskId > 0 || iParentId > 0)
                    {
                        dsBasic = new DataSet();
                        ilstTemp = new System.Collections.Generic.List<string>();
                        if (iTaskId > 0)
                        {
                            ilstTemp.Add(iTaskId.ToString());
                        }
                        else
                        {
                            ilstTemp.Add(iParentId.ToString());
                        }

                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 106, ilstTemp);
                        dsBasic = objDBMgr.GetData(sSql);

                        if (dsBasic != null && dsBasic.Tables.Count > 0 && dsBasic.Tables[0].Rows.Count > 0)
                        {
                            // Builds a comma-separated list of the distinct non-null PARENT_ID
                            // values returned by query 106. Example: rows with parent ids 5, 5,
                            // null and 9 give "5,9". An empty list skips the follow-up query.
                            sTemp = string.Join(",", dsBasic.Tables[0].AsEnumerable().Where(x => x.Field<int?>("PARENT_ID") != null).Select(x => x.Field<int>("PARENT_ID")).Distinct().ToList());
                        }
                        if (sTemp.Length > 0)
                        {
                            ilstTemp = new System.Collections.Generic.List<string>();
                            ilstTemp.Add(iOrderId.ToString());
                            ilstTemp.Add(iCheckOrigin.ToString());
                            ilstTemp.Add(iLoggedInUserId.ToString());
                            ilstTemp.Add(dtTimeStart.ToString());
                            ilstTemp.Add(dtTimeEnd.ToString());
                            ilstTemp.Add(iRequestId.ToString());
                            ilstTemp.Add(sTemp);
                            ilstTemp.Add(iActivityId.ToString());
                            ilstTemp.Add(iParentId.ToString());
                            ilstTemp.Add(iTaskId.ToString());
                            ilstTemp.Add(Util.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                            // Query 104 gets the overlap values plus that id list. A positive CNT
                            // is a hard stop, returned even if softer checks above already failed.
                            sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 104, ilstTemp);

                            dsBasic = objDBMgr.GetData(sSql);
                            if (dsBasic != null && dsBasic.Tables.Count > 0 && dsBasic.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(dsBasic.Tables[0].Rows[0]["CNT"].ToString(), out iResultCount);
                                if (iResultCount > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 163, null));//Time can not be logged for a summary task and/or its child task(s): BIZ0049
                                    return iReturnCode;
                                }
                            }
                        }
                    }
                }

                objUtility = new CUtility(ref moBaton);
                // A blank TIME_ZONE is accepted. A non-blank one that IsValidTimeZone rejects
                // clears bCheck without adding a message here.
                if (oDsInput.Tables[0].Rows[0]["TIME_ZONE"].ToString().Length > 0 && !objUtility.IsValidTimeZone(oDsInput.Tables[0].Rows[0]["TIME_ZONE"].ToString()))
                {
                    bCheck = false;
                }

                // Success requires that no soft check above cleared the flag, and this is the only
                // place the return code is upgraded.
                if (bCheck)
                {

                    iReturnCode = CEnumerator.ReturnCode.WriteSuccessful;//WVALIDATION SUCCESS
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes a generic BIZLOGIC message carrying ex.Message. The method
                // then returns the unchanged DBNoData code after the finally block.
                iarrTemp = new System.Collections.Generic.List<string>();
                iarrTemp.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, iarrTemp));
            }
            finally
            {
                // Runs on every exit path, writing the exit diagnosis before the local references
                // are dropped.
                objWrenchDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                objWrenchDiag = null;
                objDBMgr = null;
                dsPM = null;
                ilstTemp = null;
                iarrTemp = null;
                arrsInput = null;
                sSql = string.Empty;
                dsTRL = null;
                dsProjRes = null;
                dsResult = null;
                dsResults1 = null;
            }
            // Reached after a full pass or after the catch. Early returns inside the try also pass
            // through finally first.
            return iReturnCode;
        }
    }
    }
