/*
 * Validates an issue-group update request before it is applied, and reports every problem it finds
 * as an error message on moBaton.Messages. First it checks that the request exists, then the
 * caller's update permission on the stored group, then that the group name is unique within its
 * order. After that it checks each optional header field and each user list (resolve,
 * notification, closure) that the request supplies. All of these checks run so that every error is
 * reported in one pass. The request must change at least one of them, and the method returns
 * OperationCompleted only when no check has cleared the shared blnValidate flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.DefectManagement;


namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region Validate UpdateIssueGroup
        /// <summary>
        /// Returns OperationFaulted on a null request, on a failed security check, on a duplicate
        /// name, on an empty request or on any exception. Otherwise it returns OperationCompleted
        /// only if every supplied field and user list passed. The messages it adds are the only
        /// detail a caller gets about which check failed.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateIssueGroup(IssueGroup oUpdateIssueGroup)
        {
            // Starts as faulted and is raised to completed only at the end, so every early return
            // and the catch path report failure without setting it again.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.OperationFaulted;

            // The Enter trace is written inside the try and the Exit trace in the finally, so each
            // call that gets past construction logs a matching pair, early returns included.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);


            CDBManager oDB = null;

            String sSQL = String.Empty;
            List<String> oExceptionList = null;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSetMapper oDSMapper = new DataSetMapper();

            DataSet oDataSet = null;

            int nIssueGroupID = -1;

            string sGroupName = string.Empty;

            // blnPerform records whether the request carries anything to change. blnValidate
            // records whether every check on those changes passed. Both are read once, after all
            // sections have run.
            bool blnPerform = false;
            bool blnValidate = true;

            int nOrderID = -1;

            List<IssueGroupResolveUser> loIssueGroupResolveUser = null;
            List<IssueGroupNotificationUser> loIssueGroupNotificationUser = null;
            List<IssueGroupClosureUser> loIssueGroupClosureUser = null;

            string sUserCSV = string.Empty;
            DataSet oDSResult = null;
            List<string> oParamList = null;
            List<SQL> oRetreiveList;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                oDB = new CDBManager(ref moBaton);
                new CTools(ref moBaton);

                //Check null
                if (oUpdateIssueGroup == null)
                {
                    // Uses message 2 of the DEFECT_MGT module. oExceptionList is still null here;
                    // it is only filled in the catch block.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 2, oExceptionList, 1),
                         "",
                         -1,
                         -1,
                         "",
                         1,
                         null,
                         CEnumerator.MessageType.Error);

                    return eReturnCode;
                }

                // Casting the nullable ID throws InvalidOperationException when it has no value.
                // The catch block then turns that into message 1 instead of a validation message.
                nIssueGroupID = (int)oUpdateIssueGroup.issueGroupHeader.ISSUE_GROUP_ID;

                //Get order id to check the security level later
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "ISSUE_GROUP_ID", CEnumerator.DBManager.DataTypes.dtINT, nIssueGroupID.ToString(), CEnumerator.DBManager.DBOperators.dbEQ);
                // Reads the group's current ORDER_ID from ISSUE_GROUP_HDR into nOrderID, which
                // starts at -1. That value is used only as a fallback when the request leaves
                // ORDER_ID null.
                oDB.GetFieldValue<int>("ISSUE_GROUP_HDR", "ORDER_ID", ref nOrderID, oDataSet);

                //Check the security
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Update permission is checked against the stored group ID and the login name.
                // Anything other than PerformAccepted returns faulted, and no message is added in
                // this method.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.ISSUE_GROUP, (int)oUpdateIssueGroup.issueGroupHeader.ISSUE_GROUP_ID, CEnumerator.IssueList.Security.PERFORM_UPDATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.PerformAccepted)
                {
                    return eReturnCode;
                }


                //Check unique Name
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "GROUP_NAME", CEnumerator.DBManager.DataTypes.dtSTR, oUpdateIssueGroup.issueGroupHeader.GROUP_NAME.ToString(), CEnumerator.DBManager.DBOperators.dbEQ);
                // The not-equal filter on ISSUE_GROUP_ID leaves the group itself out of the count,
                // so keeping its own name is not a clash.
                CSQLManager.MakeParm(ref oDataSet, "ISSUE_GROUP_ID", CEnumerator.DBManager.DataTypes.dtINT, ((int)oUpdateIssueGroup.issueGroupHeader.ISSUE_GROUP_ID).ToString(), CEnumerator.DBManager.DBOperators.dbNEQ);
                // Scopes uniqueness to one order: the order from the request if given, else the
                // stored one. For example, if group 12 in order 40 is renamed "Paint" while group
                // 15 in order 40 is already named "Paint", the count is 1 and message 11 is
                // raised.
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.dtINT, oUpdateIssueGroup.issueGroupHeader.ORDER_ID == null ? nOrderID.ToString() : ((int)oUpdateIssueGroup.issueGroupHeader.ORDER_ID).ToString(), CEnumerator.DBManager.DBOperators.dbEQ);

                // A duplicate name returns at once, so none of the field or user-list checks below
                // run for that request.
                if (oDB.GetRowCount("ISSUE_GROUP_HDR", "GROUP_NAME", oDataSet) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 11, oExceptionList, 1),
                         "",
                         -1,
                         -1,
                         "",
                         1,
                         null,
                         CEnumerator.MessageType.Error);

                    return eReturnCode;
                }

                //Check Origin
                if ((oUpdateIssueGroup.issueGroupHeader.ORIGIN_ID != null) && (oUpdateIssueGroup.issueGroupHeader.ORIGIN_ID != int.MinValue))
                {
                    // Both null and int.MinValue mean the field was not supplied. Any other value
                    // marks the request as carrying a change, even if the lookup below then fails.
                    blnPerform = true;

                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.dtINT, ((int)oUpdateIssueGroup.issueGroupHeader.ORIGIN_ID).ToString(), CEnumerator.DBManager.DBOperators.dbEQ);


                    if (oDB.GetRowCount("ORIGIN", "ORIGIN_ID", oDataSet) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 14, oExceptionList, 1),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        CEnumerator.MessageType.Error);

                        // The flag is cleared instead of returning, so the remaining sections
                        // still run and add their own messages in the same call.
                        blnValidate = false;
                    }
                }

                //Check Area
                if ((oUpdateIssueGroup.issueGroupHeader.ORD_AREA_ID != null) && (oUpdateIssueGroup.issueGroupHeader.ORD_AREA_ID != int.MinValue))
                {
                    blnPerform = true;

                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.dtINT, ((int)oUpdateIssueGroup.issueGroupHeader.ORD_AREA_ID).ToString(), CEnumerator.DBManager.DBOperators.dbEQ);
                    // The area must exist under the effective order, using the same fallback to
                    // nOrderID as the name check. An area ID that belongs to a different order
                    // therefore fails with message 15.
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.dtINT, oUpdateIssueGroup.issueGroupHeader.ORDER_ID == null ? nOrderID.ToString() : ((int)oUpdateIssueGroup.issueGroupHeader.ORDER_ID).ToString(), CEnumerator.DBManager.DBOperators.dbEQ);
                    if (oDB.GetRowCount("ORDER_AREA", "ORD_AREA_ID", oDataSet) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 15, oExceptionList, 1),
                         "",
                         -1,
                         -1,
                         "",
                         1,
                         null,
                         CEnumerator.MessageType.Error);

                        blnValidate = false;
                    }
                }

               

                
                //Check Approver
                if ((oUpdateIssueGroup.issueGroupHeader.APPROVER != null) && (oUpdateIssueGroup.issueGroupHeader.APPROVER != int.MinValue))
                {
                    blnPerform = true;

                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.dtINT, ((int)oUpdateIssueGroup.issueGroupHeader.APPROVER).ToString(), CEnumerator.DBManager.DBOperators.dbEQ);


                    // Whether the approver is acceptable is decided by oUtility.IsValidUser on the
                    // approver ID alone. A false result adds message 21.
                    if (!oUtility.IsValidUser((int)oUpdateIssueGroup.issueGroupHeader.APPROVER))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 21, oExceptionList, 1),
                         "",
                         -1,
                         -1,
                         "",
                         1,
                         null,
                         CEnumerator.MessageType.Error);

                        blnValidate = false;
                    }
                }

                //Check Required Specialisation
                if ((oUpdateIssueGroup.issueGroupHeader.SPECIALISATION_ID != null) && (oUpdateIssueGroup.issueGroupHeader.SPECIALISATION_ID != int.MinValue))
                {
                    blnPerform = true;

                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.dtINT, ((int)oUpdateIssueGroup.issueGroupHeader.SPECIALISATION_ID).ToString(), CEnumerator.DBManager.DBOperators.dbEQ);


                    // Fewer than one matching row in SPECIALISATION_MASTER raises message 123.
                    if (oDB.GetRowCount("SPECIALISATION_MASTER", "SPECIALISATION_ID", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 123, oExceptionList, 1),
                         "",
                         -1,
                         -1,
                         "",
                         1,
                         null,
                         CEnumerator.MessageType.Error);

                        blnValidate = false;
                    }
                }

                //Check Vendor ID
                if ((oUpdateIssueGroup.issueGroupHeader.VENDOR_ID != null) && (oUpdateIssueGroup.issueGroupHeader.VENDOR_ID != int.MinValue))
                {
                    blnPerform = true;

                    oDataSet = new DataSet();
                    // The vendor ID is matched against ORIGIN_ID in the ORIGIN table, and a
                    // missing row raises message 124.
                    CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.dtINT, ((int)oUpdateIssueGroup.issueGroupHeader.VENDOR_ID).ToString(), CEnumerator.DBManager.DBOperators.dbEQ);


                    if (oDB.GetRowCount("ORIGIN", "ORIGIN_ID", oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 124, oExceptionList, 1),
                         "",
                         -1,
                         -1,
                         "",
                         1,
                         null,
                         CEnumerator.MessageType.Error);

                        blnValidate = false;
                    }
                }

                //Check Resolve Users
                if (oUpdateIssueGroup.issueGroupResolveUsers != null && oUpdateIssueGroup.issueGroupResolveUsers.Count > 0)
                {
                    blnPerform = true;

                    // Only rows whose operation is the resolve-user add are checked below. Removal
                    // rows take part only in the set difference further down.
                    loIssueGroupResolveUser = oUpdateIssueGroup.issueGroupResolveUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_DEFAULT_RESOLVE_USER_ADD).ToList();

                    //if user is added, check the user
                    if (loIssueGroupResolveUser != null && loIssueGroupResolveUser.Count > 0)
                    {
                        for (int i = 0; i < loIssueGroupResolveUser.Count; i++) {

                            // Rows without a USER_ID skip the validity check, but they still count
                            // in the distinct check below.
                            if (loIssueGroupResolveUser[i].USER_ID != null)
                            {

                                if (!oUtility.IsValidUser((int)loIssueGroupResolveUser[i].USER_ID))
                                {
                                    // An invalid added user clears the flag without adding a
                                    // message in this method.
                                    blnValidate = false;
                                }
                            }
                        }

                        //Check distinct user
                        if (oUpdateIssueGroup.issueGroupResolveUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_DEFAULT_RESOLVE_USER_ADD).Count() != oUpdateIssueGroup.issueGroupResolveUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_DEFAULT_RESOLVE_USER_ADD).Select(x => x.USER_ID).Distinct().Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 26, oExceptionList, 1),
                             "",
                             -1,
                             -1,
                             "",
                             1,
                             null,
                             CEnumerator.MessageType.Error);

                            blnValidate = false;
                        }

                        //Check user that is removed
                        {
                            if (oUpdateIssueGroup.issueGroupResolveUsers.Any(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_DEFAULT_RESOLVE_USER_ADD))
                            {
                                // Except returns the distinct added IDs that are not also being
                                // removed. For example, adds {5, 7, 7} with removes {7} leave {5}.
                                IEnumerable<int?> vExceptIdentity = oUpdateIssueGroup.issueGroupResolveUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_DEFAULT_RESOLVE_USER_ADD).Select(x => x.USER_ID).ToList().Except(oUpdateIssueGroup.issueGroupResolveUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_DEFAULT_RESOLVE_USER_REMOVE).Select(x => x.USER_ID).ToList());

                                // More than one remaining added user raises message 121. Exactly
                                // one or none goes on to the query below. For example, adds {5, 8}
                                // with no removes leave two IDs and fail here.
                                if (vExceptIdentity.Count() > 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 121, oExceptionList, 1),
                                     "",
                                     -1,
                                     -1,
                                     "",
                                     1,
                                     null,
                                     CEnumerator.MessageType.Error);

                                    blnValidate = false;
                                }
                                else
                                {

                                    sUserCSV = string.Empty;
                                    // Holds the single remaining ID, or an empty string when every
                                    // added user is also removed. An empty string skips the query.
                                    sUserCSV = string.Join(",", vExceptIdentity);

                                    //Check it does not exists in EID and Special User
                                    if (sUserCSV.Length > 0)
                                    {

                                        // A fresh CDBManager is built for this query and replaces
                                        // oDB, which the finally block later clears.
                                        oDB = new CDBManager(ref moBaton);
                                        CTools oTools = new CTools(ref moBaton);

                                        oDSResult = new DataSet();

                                        //Check Become User belong to EID
                                        oParamList = new List<string>();
                                        oParamList.Add(sUserCSV);
                                        oParamList.Add(oUpdateIssueGroup.issueGroupHeader.ISSUE_GROUP_ID.ToString());
                                        // Fetches query 84 of the DEFECT_MGT module, passing the
                                        // user CSV and the group ID as its two parameters in that
                                        // order.
                                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGT, 84, oParamList);

                                        oRetreiveList = new List<SQL>();
                                        oRetreiveList.Add(new SQL { Query = sSQL });

                                        oDSResult = new DataSet();
                                        oDSResult = oDB.GetData(oRetreiveList, false);

                                        // Only the COUNT column of the first row of the first
                                        // table is read. Any value other than "0" raises message
                                        // 78, while an empty or missing result counts as passing.
                                        if (oDSResult != null && oDSResult.Tables.Count > 0 && oDSResult.Tables[0].Rows.Count > 0 && !oDSResult.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 78, oExceptionList, 1),
                                             "",
                                             -1,
                                             -1,
                                             "",
                                             1,
                                             null,
                                             CEnumerator.MessageType.Error);

                                            blnValidate = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //Check Notification
                if (oUpdateIssueGroup.issueGroupNotificationUsers != null && oUpdateIssueGroup.issueGroupNotificationUsers.Count > 0)
                {
                    // The notification section follows the same steps as the resolve section, with
                    // its own add/remove operation IDs and messages 27 and 79.
                    blnPerform = true;

                    loIssueGroupNotificationUser = oUpdateIssueGroup.issueGroupNotificationUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_NOTIFICATION_USER_ADD).ToList();

                    //if user is added, check the user
                    if (loIssueGroupNotificationUser != null && loIssueGroupNotificationUser.Count > 0)
                    {
                        for (int i = 0; i < loIssueGroupNotificationUser.Count; i++)
                        {

                            if (loIssueGroupNotificationUser[i].USER_ID != null)
                            {

                                // As with resolve users, an invalid user here clears the flag
                                // without a message of its own.
                                if (!oUtility.IsValidUser((int)loIssueGroupNotificationUser[i].USER_ID))
                                {
                                    blnValidate = false;
                                }
                            }
                        }

                        //Check distinct user
                        if (oUpdateIssueGroup.issueGroupNotificationUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_NOTIFICATION_USER_ADD).Count() != oUpdateIssueGroup.issueGroupNotificationUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_NOTIFICATION_USER_ADD).Select(x => x.USER_ID).Distinct().Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 27, oExceptionList, 1),
                             "",
                             -1,
                             -1,
                             "",
                             1,
                             null,
                             CEnumerator.MessageType.Error);

                            blnValidate = false;
                        }

                        //Check user that is removed
                        if (oUpdateIssueGroup.issueGroupNotificationUsers.Any(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_NOTIFICATION_USER_ADD))
                        {
                            sUserCSV = string.Empty;
                            // Unlike the resolve section, there is no limit on how many users may
                            // remain. For example, adds {3, 4, 6} with removes {4} give "3,6", and
                            // all of them are passed to query 85.
                            sUserCSV = string.Join(",", oUpdateIssueGroup.issueGroupNotificationUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_NOTIFICATION_USER_ADD).Select(x => x.USER_ID).ToList().Except(oUpdateIssueGroup.issueGroupNotificationUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_NOTIFICATION_USER_REMOVE).Select(x => x.USER_ID).ToList()).ToArray());

                            if (sUserCSV.Length > 0)
                            {

                                oDB = new CDBManager(ref moBaton);
                                CTools oTools = new CTools(ref moBaton);

                                oDSResult = new DataSet();

                                //Check Become User belong to EID
                                oParamList = new List<string>();
                                oParamList.Add(sUserCSV);
                                oParamList.Add(oUpdateIssueGroup.issueGroupHeader.ISSUE_GROUP_ID.ToString());
                                // Query 85 takes the same parameter order as query 84: the user
                                // CSV, then the group ID.
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGT, 85, oParamList);

                                oRetreiveList = new List<SQL>();
                                oRetreiveList.Add(new SQL { Query = sSQL });

                                oDSResult = new DataSet();
                                oDSResult = oDB.GetData(oRetreiveList, false);

                                // A non-zero COUNT raises message 79 and clears the flag.
                                if (oDSResult != null && oDSResult.Tables.Count > 0 && oDSResult.Tables[0].Rows.Count > 0 && !oDSResult.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 79, oExceptionList, 1),
                                     "",
                                     -1,
                                     -1,
                                     "",
                                     1,
                                     null,
                                     CEnumerator.MessageType.Error);

                                    blnValidate = false;
                                }
                            }
                        }
                    }
                }

                //Check Closure
                if (oUpdateIssueGroup.issueGroupClosureUsers != null && oUpdateIssueGroup.issueGroupClosureUsers.Count > 0)
                {
                    // The closure section mirrors the notification section, using the closure
                    // add/remove operation IDs, query 86 and messages 28 and 80.
                    blnPerform = true;

                    loIssueGroupClosureUser = oUpdateIssueGroup.issueGroupClosureUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_CLOSURE_USER_ADD).ToList();

                    //if user is added, check the user
                    if (loIssueGroupClosureUser != null && loIssueGroupClosureUser.Count > 0)
                    {
                        for (int i = 0; i < loIssueGroupClosureUser.Count; i++)
                        {

                            if (loIssueGroupClosureUser[i].USER_ID != null)
                            {

                                if (!oUtility.IsValidUser((int)loIssueGroupClosureUser[i].USER_ID))
                                {
                                    blnValidate = false;
                                }
                            }
                        }

                        //Check distinct user
                        if (oUpdateIssueGroup.issueGroupClosureUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_CLOSURE_USER_ADD).Count() != oUpdateIssueGroup.issueGroupClosureUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_CLOSURE_USER_ADD).Select(x => x.USER_ID).Distinct().Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 28, oExceptionList, 1),
                             "",
                             -1,
                             -1,
                             "",
                             1,
                             null,
                             CEnumerator.MessageType.Error);

                            blnValidate = false;
                        }

                        //Check user that is removed
                        if (oUpdateIssueGroup.issueGroupClosureUsers.Any(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_CLOSURE_USER_ADD))
                        {
                            sUserCSV = string.Empty;
                            // Builds the CSV of added closure users minus removed ones. Any number
                            // of IDs may remain, and an empty result skips the query.
                            sUserCSV = string.Join(",", oUpdateIssueGroup.issueGroupClosureUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_CLOSURE_USER_ADD).Select(x => x.USER_ID).ToList().Except(oUpdateIssueGroup.issueGroupClosureUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.ISSUE_GROUP_OPERATION_CLOSURE_USER_REMOVE).Select(x => x.USER_ID).ToList()).ToArray());

                            if (sUserCSV.Length > 0)
                            {

                                oDB = new CDBManager(ref moBaton);
                                CTools oTools = new CTools(ref moBaton);

                                oDSResult = new DataSet();

                                //Check Become User belong to EID
                                oParamList = new List<string>();
                                oParamList.Add(sUserCSV);
                                oParamList.Add(oUpdateIssueGroup.issueGroupHeader.ISSUE_GROUP_ID.ToString());
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MGT, 86, oParamList);

                                oRetreiveList = new List<SQL>();
                                oRetreiveList.Add(new SQL { Query = sSQL });

                                oDSResult = new DataSet();
                                oDSResult = oDB.GetData(oRetreiveList, false);

                                // A non-zero COUNT in the first row raises message 80.
                                if (oDSResult != null && oDSResult.Tables.Count > 0 && oDSResult.Tables[0].Rows.Count > 0 && !oDSResult.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 80, oExceptionList, 1),
                                     "",
                                     -1,
                                     -1,
                                     "",
                                     1,
                                     null,
                                     CEnumerator.MessageType.Error);

                                    blnValidate = false;
                                }
                            }
                        }
                    }
                }

                // A request that supplied no optional field and no non-empty user list is rejected
                // with message 35, even if its name check passed.
                if (!blnPerform)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 35, oExceptionList, 1),
                    "",
                    -1,
                    -1,
                    "",
                    1,
                    null,
                    CEnumerator.MessageType.Error);

                    return eReturnCode;
                }

                // Reached only when something was supplied. The result is completed unless some
                // section cleared blnValidate.
                if (blnValidate)
                {
                    eReturnCode = CEnumerator.ReturnCode.OperationCompleted;
                }

                return eReturnCode;

            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter list for message 1, so the caller sees
                // the failure as an error message rather than an exception. Control then falls
                // through to the final return, which is still faulted.
                oExceptionList = new List<string>();
                oExceptionList.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MGT, 1, oExceptionList, 1),
                     "",
                     -1,
                     -1,
                     "",
                     1,
                     null,
                     CEnumerator.MessageType.Error);

            }
            finally
            {


                // Runs on every exit path, including the early returns inside the try, so the Exit
                // trace pairs with the Enter trace.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDB = null;
                oExceptionList = null;
                oUtility = null;
            }

            // Reached only after the catch block, so it returns the initial OperationFaulted.
            return eReturnCode;
        }
        #endregion
    }
}
