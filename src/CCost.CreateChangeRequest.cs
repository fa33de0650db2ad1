/*
 * Validates and stores a cost change request, made up of a header and optional detail rows.
 * CreateChangeRequest first checks for null, then runs ValidateCreateChangeRequest, gets a new id
 * from GetNextId and builds a parameter DataSet for COST_CHANGE_REQUEST_HDR. It runs that
 * statement, logs the operation and hands any detail rows to CreateChangeRequestItem. Validation
 * rejects a duplicate reference number, a type other than NewVessel or EditCost, an undefined
 * status, a future date, or an order that is missing or not permitted. When the header has no
 * positive ORDER_ID, validation derives one from the first detail row and writes it back into the
 * header, and the insert then reads it. Failures add a message to moBaton.Messages and return
 * Failure, except security denials, which add no message here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Cost;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.Cost;
using ChangeRequest = Wrench_DataContract.Cost.ChangeRequest;
using ChangeRequestStatus = Wrench_Shared.CEnumerator.Cost.ChangeRequestStatus;
namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Returns Success only when every check passes. As a side effect it may overwrite the
        /// header ORDER_ID with one looked up from the first detail row, so it must run before
        /// anything reads that field.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateChangeRequest(ChangeRequest oCreateChangeRequest)
        {
            // Starts as Failure so that every early return and the catch path report failure; only
            // the final assignment before the catch sets Success.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics doDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oMsgParms = null;
            List<string> oParms = null;
            string lsSQL = string.Empty;
            int liOrderId = -1;
            DataSet loData = null;
            DataSet loRefNoData = null;
            DataSet loOrderData = null;
            // The initial value is replaced by the parsed server date before it is compared; if
            // parsing fails, TryParse sets it to DateTime.MinValue.
            DateTime ldChangeRequestDate = DateTime.Now;
            try
            {
                doDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                if (oCreateChangeRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 2, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                    return oReturnCode;
                }
                loData = new DataSet();
                // changeRequestHeader is used without a null check, so a request without a header
                // throws here and is reported through the catch block.
                CSQLManager.MakeParm(ref loData, "CHANGE_REQUEST_REF_NO", DataTypes.String, oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REF_NO, DBOperators.Equals);
                // Any existing header row with an equal CHANGE_REQUEST_REF_NO rejects the request,
                // which keeps reference numbers from being inserted twice through this path.
                if (oDBManager.GetRowCount("COST_CHANGE_REQUEST_HDR", "CHANGE_REQUEST_REF_NO", loData) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Cost, 48, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                    return oReturnCode;
                }
                // Only NewVessel and EditCost are accepted; a null type makes .Value throw, and
                // the catch block reports it.
                if (oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_TYPE.Value != (int)ChangeRequestType.NewVessel
                    && oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_TYPE.Value != (int)ChangeRequestType.EditCost)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Cost, 49, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                    return oReturnCode;
                }
                // Any integer that is not a declared ChangeRequestStatus member is rejected, as is
                // a null status, through the exception .Value throws.
                if (!Enum.IsDefined(typeof(ChangeRequestStatus), oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_STATUS.Value))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Cost, 50, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                    return oReturnCode;
                }
                // Today's date at day accuracy comes from CTools, so the comparison below uses
                // only date parts.
                DateTime.TryParse(new CTools(ref moBaton).GetDate(TimeAccuracy.Day, false, CustomDateFormat.None), out ldChangeRequestDate);
                // A supplied date later than today is rejected; for example, if today is the 10th,
                // a request dated the 11th fails, while the 10th, an earlier date or no date at
                // all passes.
                if (oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_DATE.HasValue
                    && ldChangeRequestDate.Date < oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_DATE.Value.Date)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Cost, 51, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                    return oReturnCode;
                }
                // The order is resolved in one of two ways: from an explicit positive ORDER_ID in
                // the header, or from the first detail row's OBJECT_ID. A header ORDER_ID of zero
                // or below falls through to the detail branch.
                if (oCreateChangeRequest.changeRequestHeader.ORDER_ID.HasValue
                    && oCreateChangeRequest.changeRequestHeader.ORDER_ID.Value > 0)
                {
                    loData = new DataSet();
                    CSQLManager.MakeParm(ref loData, "ORDER_ID", DataTypes.Number, oCreateChangeRequest.changeRequestHeader.ORDER_ID.Value.ToString(), DBOperators.Equals);
                    // The given order must already exist in ORDER_MASTER.
                    if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", loData) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Cost, 80, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                        return oReturnCode;
                    }

                    // The current login needs CreateChangeRequest access on the order's cost
                    // sheets; any result other than Granted returns Failure without adding a
                    // message here.
                    if ((new CSecurity(ref moBaton)).CheckSecurity(Objects.CostSheets, oCreateChangeRequest.changeRequestHeader.ORDER_ID.Value, CEnumerator.Cost.Security.CreateChangeRequest, moBaton.msLoginName, false) != SecurityAccess.Granted)
                    {
                        return oReturnCode;
                    }
                }
                else if (oCreateChangeRequest.changeRequestDetail != null
                    && oCreateChangeRequest.changeRequestDetail.Count > 0)
                {
                    // Only detail row zero is used to find the order; OBJECT_ID on the other rows
                    // is not checked in this method.
                    if (oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_TYPE == (int)ChangeRequestType.NewVessel)
                    {
                        oParms = new List<string>();
                        oParms.Add(oCreateChangeRequest.changeRequestDetail[0].OBJECT_ID.Value.ToString());
                        // Cost statement 27, given the object id, must return a row with an
                        // ORDER_ID column for the request to go on.
                        lsSQL = CSQLManager.GetSQL(Modules.Cost, 27, oParms);
                        loOrderData = oDBManager.GetData(lsSQL, false);
                        if (loOrderData == null || loOrderData.Tables.Count < 1 || loOrderData.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Cost, 54, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                            return oReturnCode;
                        }
                        // A DBNull or non-numeric ORDER_ID makes TryParse leave liOrderId at 0,
                        // and the next check rejects that.
                        Int32.TryParse(loOrderData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out liOrderId);
                        if (liOrderId < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Cost, 80, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                            return oReturnCode;
                        }
                        // Written back into the request because CreateChangeRequest reads
                        // ORDER_ID.Value to build the header row.
                        oCreateChangeRequest.changeRequestHeader.ORDER_ID = liOrderId;
                        if ((new CSecurity(ref moBaton)).CheckSecurity(Objects.CostSheets, oCreateChangeRequest.changeRequestHeader.ORDER_ID.Value, CEnumerator.Cost.Security.CreateChangeRequest, moBaton.msLoginName, false) != SecurityAccess.Granted)
                        {
                            return oReturnCode;
                        }
                    }
                    else if (oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_TYPE == (int)ChangeRequestType.EditCost)
                    {
                        oParms = new List<string>();
                        oParms.Add(oCreateChangeRequest.changeRequestDetail[0].OBJECT_ID.Value.ToString());
                        // EditCost looks the order up with Cost statement 28 instead, and reports
                        // a missing row with message 55 rather than 54.
                        lsSQL = CSQLManager.GetSQL(Modules.Cost, 28, oParms);
                        loRefNoData = new DataSet();
                        // The empty DataSet made just above is replaced by the query result, which
                        // may be null and is checked next.
                        loRefNoData = oDBManager.GetData(lsSQL, false);
                        if (loRefNoData == null || loRefNoData.Tables.Count < 1 || loRefNoData.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Cost, 55, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                            return oReturnCode;
                        }
                        Int32.TryParse(loRefNoData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out liOrderId);
                        if (liOrderId < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Cost, 80, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                            return oReturnCode;
                        }
                        // Same write-back as in the NewVessel branch, so both branches leave the
                        // header with a positive ORDER_ID.
                        oCreateChangeRequest.changeRequestHeader.ORDER_ID = liOrderId;
                        if ((new CSecurity(ref moBaton)).CheckSecurity(Objects.CostSheets, oCreateChangeRequest.changeRequestHeader.ORDER_ID.Value, CEnumerator.Cost.Security.CreateChangeRequest, moBaton.msLoginName, false) != SecurityAccess.Granted)
                        {
                            return oReturnCode;
                        }
                    }
                }
                else
                {
                    // Reached when the header has no positive ORDER_ID and there are no detail
                    // rows, so no order can be found.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Cost, 80, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                    return oReturnCode;
                }

                oReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch(Exception loEx)
            {
                // An exception becomes common message 1 carrying its text; oReturnCode stays
                // Failure.
                oMsgParms = new List<string>();
                oMsgParms.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 1, oMsgParms, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
            }
            finally
            {
                // Runs on every path, including early returns, so each Enter diagnosis has a
                // matching Exit.
                doDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                doDiag = null;
                oDBManager = null;
                loData = null;
                oMsgParms = null;
                oParms = null;
                loOrderData = null;
                loRefNoData = null;
            }
            return oReturnCode;
        }
        /// <summary>
        /// Returns Success only after the header row is stored and any detail rows are created; on
        /// success the request's header carries the new CHANGE_REQUEST_ID.
        /// </summary>
        public CEnumerator.ReturnCode CreateChangeRequest(ChangeRequest oCreateChangeRequest)
        {
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics doDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools loTools = null;
            List<string> oMsgParms = null;
            List<string> oSQLs = null;
            DataSet loData = null;
            int liChangeRequestId = -1;
            try
            {
                doDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                if (oCreateChangeRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 2, null, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
                    return oReturnCode;
                }
                // Validation must run first because it may fill in ORDER_ID, which the header
                // parameters read below.
                if (ValidateCreateChangeRequest(oCreateChangeRequest) == CEnumerator.ReturnCode.Failure)
                {
                    return oReturnCode;
                }
                // The new id is taken before any row is written, so it is used up even if the
                // insert later fails.
                liChangeRequestId = GetNextId(CEnumerator.Cost.Identifiers.CostChangeRequestId, 1);
                loTools = new CTools(ref moBaton);
                oSQLs = new List<string>();
                // loData starts null and is passed by ref; each MakeParm call adds one named
                // column value for the statement GetSQL builds from them.
                CSQLManager.MakeParm(ref loData, "CHANGE_REQUEST_ID", DataTypes.Number, liChangeRequestId.ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref loData, "CHANGE_REQUEST_REF_NO", DataTypes.String, oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REF_NO, DBOperators.Equals);
                CSQLManager.MakeParm(ref loData, "CHANGE_REQUEST_TYPE", DataTypes.Number, oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_TYPE.Value.ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref loData, "CHANGE_REQUEST_STATUS", DataTypes.Number, oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_STATUS.Value.ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref loData, "CHANGE_REQUEST_REMARKS", DataTypes.String, oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REMARKS, DBOperators.Equals);
                if (oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_DATE.HasValue)
                {
                    // A supplied request date is stored as CREATED_ON; without one, today's date
                    // from CTools is used.
                    CSQLManager.MakeParm(ref loData, "CREATED_ON", DataTypes.DateTime, oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_DATE.Value.ToString(), DBOperators.Equals);
                }
                else
                {
                    CSQLManager.MakeParm(ref loData, "CREATED_ON", DataTypes.DateTime, loTools.GetDate(TimeAccuracy.Day, false, CustomDateFormat.None), DBOperators.Equals);
                }
                // Safe to read .Value here only because successful validation ensures a positive
                // ORDER_ID in both the header and the detail branches.
                CSQLManager.MakeParm(ref loData, "ORDER_ID", DataTypes.Number, oCreateChangeRequest.changeRequestHeader.ORDER_ID.Value.ToString(), DBOperators.Equals);
                // The creator, the system creator and the last editor are all set to the current
                // baton user.
                CSQLManager.MakeParm(ref loData, "CREATED_USER_ID", DataTypes.Number, moBaton.iUserId.ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref loData, "CREATED_USER_ID_SYS", DataTypes.Number, moBaton.iUserId.ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref loData, "LAST_EDITED_USER_ID", DataTypes.Number, moBaton.iUserId.ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref loData, "LAST_EDITED_ON", DataTypes.DateTime, loTools.GetDate(TimeAccuracy.Day, false, CustomDateFormat.None), DBOperators.Equals);
                // CATEGORY_ID is left out of the parameters entirely when it is null.
                if (oCreateChangeRequest.changeRequestHeader.CATEGORY_ID.HasValue)
                {
                    CSQLManager.MakeParm(ref loData, "CATEGORY_ID", DataTypes.Number, oCreateChangeRequest.changeRequestHeader.CATEGORY_ID.Value.ToString(), DBOperators.Equals);
                }
                oSQLs.Add(CSQLManager.GetSQL("COST_CHANGE_REQUEST_HDR", loData));
                // The header statement is run as a one-item batch; on failure this method adds no
                // message of its own.
                if (oDBManager.ExecuteSQL(oSQLs) == CEnumerator.ReturnCode.Failure)
                {
                    return oReturnCode;
                }

                // Set after the header is stored so that CreateChangeRequestItem and the caller
                // see the new id.
                oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_ID = liChangeRequestId;
                LogOperation(CEnumerator.Cost.Operations.CreateChangeRequest, liChangeRequestId, "Change Request " + oCreateChangeRequest.changeRequestHeader.CHANGE_REQUEST_REF_NO + " created");

                // Detail rows are written only when present; if they fail, Failure is returned,
                // but nothing in this method removes the header row already stored.
                if (oCreateChangeRequest.changeRequestDetail != null
                    && oCreateChangeRequest.changeRequestDetail.Count > 0
                    && CreateChangeRequestItem(oCreateChangeRequest) == CEnumerator.ReturnCode.Failure)
                {
                    return oReturnCode;
                }
                oReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception loEx)
            {
                oMsgParms = new List<string>();
                oMsgParms.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Common, 1, oMsgParms, 1), "", -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure, null);
            }
            finally
            {
                // The Exit diagnosis runs on every path, including early returns and exceptions.
                doDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                doDiag = null;
                oDBManager = null;
                loData = null;
                oMsgParms = null;
                loTools = null;
                oSQLs = null;
            }
            return oReturnCode;
        }
    }
}
