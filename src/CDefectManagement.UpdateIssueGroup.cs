/*
 * Updates an issue group and its resolve, notification and closure user lists, and also provides a
 * null and permission check for removing a group. UpdateIssueGroup checks the request, runs
 * ValidateUpdateIssueGroup, then reads the stored group to get its ORDER_ID and GROUP_NAME. It
 * then builds a list of SQL statements: one header UPDATE, followed by the user inserts and
 * deletes. The list goes to ExecuteSQL in a single call, and a project log entry is written only
 * if that call succeeds. Both methods share moBaton, which holds the message list, user id, time
 * zone and login name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using CDataContract = Wrench_DataContract;
using CEnumerator = Wrench_Shared.CEnumerator;
using CMessage = Wrench_Shared.CMessage;
using CMessageBank = Wrench_MessageBank.CMsgManager;
using CSQLMgr = Wrench_SQLBank.CSQLManager;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// Returns SUCCESS only when the statement batch executes with SUCCESS. Every other path
        /// returns NOT_DEFINED_YET, and on some of those paths a message is added to
        /// moBaton.Messages.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateIssueGroup(CDataContract.DefectManagement.IssueGroup oUpdateIssueGroup)
        {
            // Starts as NOT_DEFINED_YET and is changed only on the success branch near the end.
            // Early returns, a failed execute and caught exceptions all leave this value.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.NOT_DEFINED_YET;
            // The diagnostics object gets moBaton by ref. Its ON_ENTRY call in the try and ON_EXIT
            // call in the finally bracket the whole method, including early returns.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> oIDs = null;
            List<string> oErrMsgs = null;
            List<string> oSql = null;
            Wrench_Utilities.CTools oTools = null;
            int iIssueGroupID = -1;
            DataSet oInParameters = null;
            List<String> oParameters = null;

            List<CDataContract.DefectManagement.IssueGroupResolveUser> oIssueGroupResolveUsersForDelete = null;
            List<CDataContract.DefectManagement.IssueGroupResolveUser> oIssueGroupResolveUsersForInsert = null;
            List<CDataContract.DefectManagement.IssueGroupNotificationUser> oIssueGroupNotificationUsersForDelete = null;
            List<CDataContract.DefectManagement.IssueGroupNotificationUser> oIssueGroupNotificationUsersForInsert = null;
            List<CDataContract.DefectManagement.IssueGroupClosureUser> oIssueGroupClosureUsersForDelete = null;
            List<CDataContract.DefectManagement.IssueGroupClosureUser> oIssueGroupClosureUsersForInsert = null;

            // Set from the stored ORDER_ID column and passed to the log as the project id.
            // int.TryParse writes 0 when parsing fails, so an empty or non-numeric ORDER_ID
            // produces 0, not -1.
            int iProjId = -1;
            string sIssueGroupName = string.Empty;
            DataSet ds = null;
            string sSql = string.Empty;
            List<CDataContract.Utilities.SQL> oSqlList = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_ENTRY);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);

                // If some of the required fields are missing, simply return.
                if (oUpdateIssueGroup == null)
                {
                    // A null request adds module message 2 and returns before any database read.
                    moBaton.Messages.Add(CMessageBank.GetMessage(CEnumerator.Modules.ISSUE_GROUP, 2));
                    return eReturnCode;
                }
                // The validator's OperationFaulted result stops the update here. No message is
                // added at this point.
                if (ValidateUpdateIssueGroup(oUpdateIssueGroup) == Wrench_Shared.CEnumerator.ReturnCode.OperationFaulted)
                {
                    return eReturnCode;
                }
                
                // Reading .Value on a null ISSUE_GROUP_ID, or reaching through a null
                // issueGroupHeader, throws. The catch below then turns that into message 1, and no
                // SQL runs.
                iIssueGroupID = oUpdateIssueGroup.issueGroupHeader.ISSUE_GROUP_ID.Value;

                oParameters = new List<string>();
                oParameters.Add(iIssueGroupID.ToString());
                // The GET_ISSUE_GROUP query gets the group ID as its only parameter. It is wrapped
                // in a one-item SQL contract list because that is the form GetData takes.
                sSql = CSQLMgr.GetSQL(CEnumerator.Modules.ISSUE_GROUP, (int)CEnumerator.IssueGroup.SQLs.GET_ISSUE_GROUP);
                oSqlList = new List<CDataContract.Utilities.SQL>();
                oSqlList.Add(new CDataContract.Utilities.SQL() { Query = sSql, Parameter = oParameters });

                ds = new DataSet();
                ds = oDBManager.GetData(oSqlList, false);
                // No data set, no table, or no row means the stored group was not found. Message 3
                // is added and nothing is written.
                if (ds == null || ds.Tables.Count < 1 || ds.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMessageBank.GetMessage(CEnumerator.Modules.ISSUE_GROUP, 3));
                    return eReturnCode;
                }
                else
                {
                    // Example: an ORDER_ID of "42" gives iProjId = 42. A DBNull value becomes an
                    // empty string, which fails to parse and gives 0.
                    int.TryParse(ds.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iProjId);
                    // The log text uses the name read from the database before the update, not the
                    // new name in the request.
                    sIssueGroupName = ds.Tables[0].Rows[0]["GROUP_NAME"].ToString();
                }

                // Collects every statement in order: the header update first, then resolve,
                // notification and closure statements. Nothing runs until the single ExecuteSQL
                // call, so an exception while building the list means no statement is executed.
                oSql = new List<string>();

                // Update only required parameters
                oInParameters = new DataSet();

                // GROUP_NAME is always put in the SET list, unlike the optional fields below.
                CSQLMgr.MakeParm(ref oInParameters, "GROUP_NAME", CEnumerator.DBManager.DataTypes.CHAR, oUpdateIssueGroup.issueGroupHeader.GROUP_NAME.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                // Each optional column is added only when the request value is non-null. A null
                // therefore leaves the stored column as it is; it does not clear it.
                if (oUpdateIssueGroup.issueGroupHeader.ORD_AREA_ID != null)
                    CSQLMgr.MakeParm(ref oInParameters, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateIssueGroup.issueGroupHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                if (oUpdateIssueGroup.issueGroupHeader.ORIGIN_ID != null)
                    CSQLMgr.MakeParm(ref oInParameters, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateIssueGroup.issueGroupHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                // APPROVER is converted with ToString directly, while the other optional fields go
                // through .Value.
                if (oUpdateIssueGroup.issueGroupHeader.APPROVER != null)
                    CSQLMgr.MakeParm(ref oInParameters, "APPROVER", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateIssueGroup.issueGroupHeader.APPROVER.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                if (oUpdateIssueGroup.issueGroupHeader.SPECIALISATION_ID != null)
                    CSQLMgr.MakeParm(ref oInParameters, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateIssueGroup.issueGroupHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);                
                if (oUpdateIssueGroup.issueGroupHeader.VENDOR_ID != null)
                    CSQLMgr.MakeParm(ref oInParameters, "VENDOR_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateIssueGroup.issueGroupHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                // Every update stamps the editor from moBaton.iUserId and the time from GetDate at
                // minute accuracy, even when no optional field is set.
                CSQLMgr.MakeParm(ref oInParameters, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                CSQLMgr.MakeParm(ref oInParameters, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                // Get SET Statement
                string sSetStatement = CSQLMgr.GetSetStatement(moBaton.clientTimeZone, oInParameters);

                // The SET clause comes first and the group ID second. That is the order in which
                // both are handed to the UPDATE_ISSUE_GROUP_SimpleSetStatement template.
                oIDs = new List<string>();
                oIDs.Add(sSetStatement);
                oIDs.Add(iIssueGroupID.ToString());
                oSql.Add(CSQLMgr.GetSQL(CEnumerator.Modules.ISSUE_GROUP, (int)CEnumerator.IssueGroup.SQLs.UPDATE_ISSUE_GROUP_SimpleSetStatement, oIDs));

                // The list is split by OPERATION_ID into INSERT and DELETE entries. An entry with
                // any other OPERATION_ID adds no statement.
                if (oUpdateIssueGroup.issueGroupResolveUsers != null && oUpdateIssueGroup.issueGroupResolveUsers.Count > 0)
                {
                    // Each insert comes from the ADD_ISSUE_GROUP_RESOLVE_USER template with the
                    // group ID and the user ID, in that order.
                    oIssueGroupResolveUsersForInsert = oUpdateIssueGroup.issueGroupResolveUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueGroupResolveUsersOperation.INSERT).ToList();
                    if (oIssueGroupResolveUsersForInsert != null && oIssueGroupResolveUsersForInsert.Count > 0)
                    {
                        for (int iIndex = 0; iIndex < oIssueGroupResolveUsersForInsert.Count; iIndex++)
                        {
                            // A fresh list is made for each user, so the previous user's values
                            // are not carried into the next template call.
                            oIDs = new List<string>();
                            oIDs.Add(iIssueGroupID.ToString());
                            // A null USER_ID throws here and aborts the whole update before
                            // anything is executed.
                            oIDs.Add(oIssueGroupResolveUsersForInsert[iIndex].USER_ID.Value.ToString());
                            oSql.Add(CSQLMgr.GetSQL(CEnumerator.Modules.ISSUE_GROUP, (int)CEnumerator.IssueGroup.SQLs.ADD_ISSUE_GROUP_RESOLVE_USER, oIDs));
                        }
                    }
                    

                    // All inserts for this list are added before its deletes. If the same user
                    // appears with both operations, the insert statement comes first in the batch.
                    oIssueGroupResolveUsersForDelete = oUpdateIssueGroup.issueGroupResolveUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueGroupResolveUsersOperation.DELETE).ToList();
                    if (oIssueGroupResolveUsersForDelete != null && oIssueGroupResolveUsersForDelete.Count > 0)
                    {
                        for (int iIndex = 0; iIndex < oIssueGroupResolveUsersForDelete.Count; iIndex++)
                        {
                            // A new parameter DataSet is made for each user so that earlier header
                            // or user parameters are not carried over. The statement is then
                            // generated from the table name plus the ISSUE_GROUP_ID and USER_ID
                            // equality parameters.
                            oInParameters = new DataSet();
                            CSQLMgr.MakeParm(ref oInParameters, "ISSUE_GROUP_ID", CEnumerator.DBManager.DataTypes.NUMBER, iIssueGroupID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLMgr.MakeParm(ref oInParameters, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oIssueGroupResolveUsersForDelete[iIndex].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            oSql.Add(CSQLMgr.GetSQL("ISSUE_GROUP_RESOLVE_USERS", oInParameters));
                        }
                    }
                }


                // Notification users follow the same insert-then-delete pattern as resolve users,
                // using their own operation enumeration and template.
                if (oUpdateIssueGroup.issueGroupNotificationUsers != null && oUpdateIssueGroup.issueGroupNotificationUsers.Count > 0)
                {
                    oIssueGroupNotificationUsersForInsert = oUpdateIssueGroup.issueGroupNotificationUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueGroupNotificationUsersOperation.INSERT).ToList();
                    if (oIssueGroupNotificationUsersForInsert != null && oIssueGroupNotificationUsersForInsert.Count > 0)
                    {
                        for (int iIndex = 0; iIndex < oIssueGroupNotificationUsersForInsert.Count; iIndex++)
                        {
                            oIDs = new List<string>();
                            oIDs.Add(iIssueGroupID.ToString());
                            oIDs.Add(oIssueGroupNotificationUsersForInsert[iIndex].USER_ID.Value.ToString());
                            oSql.Add(CSQLMgr.GetSQL(CEnumerator.Modules.ISSUE_GROUP, (int)CEnumerator.IssueGroup.SQLs.ADD_ISSUE_GROUP_NOTIFY_USER, oIDs));
                        }
                    }

                    // Deletes match on the group ID and the user ID from the request entry.
                    oIssueGroupNotificationUsersForDelete = oUpdateIssueGroup.issueGroupNotificationUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueGroupNotificationUsersOperation.DELETE).ToList();
                    if (oIssueGroupNotificationUsersForDelete != null && oIssueGroupNotificationUsersForDelete.Count > 0)
                    {
                        for (int iIndex = 0; iIndex < oIssueGroupNotificationUsersForDelete.Count; iIndex++)
                        {
                            oInParameters = new DataSet();
                            CSQLMgr.MakeParm(ref oInParameters, "ISSUE_GROUP_ID", CEnumerator.DBManager.DataTypes.NUMBER, iIssueGroupID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLMgr.MakeParm(ref oInParameters, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oIssueGroupNotificationUsersForDelete[iIndex].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            oSql.Add(CSQLMgr.GetSQL("ISSUE_GROUP_NOTIFICATION_USERS", oInParameters));
                        }
                    }
                }

                // Closure users repeat the same pattern, with the ADD_ISSUE_GROUP_CLOSURE_USER
                // template and the ISSUE_GROUP_CLOSURE_USERS table.
                if (oUpdateIssueGroup.issueGroupClosureUsers != null && oUpdateIssueGroup.issueGroupClosureUsers.Count > 0)
                {
                    oIssueGroupClosureUsersForInsert = oUpdateIssueGroup.issueGroupClosureUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueGroupClosureUsersOperation.INSERT).ToList();
                    if (oIssueGroupClosureUsersForInsert != null && oIssueGroupClosureUsersForInsert.Count > 0)
                    {
                        for (int iIndex = 0; iIndex < oIssueGroupClosureUsersForInsert.Count; iIndex++)
                        {
                            oIDs = new List<string>();
                            oIDs.Add(iIssueGroupID.ToString());
                            oIDs.Add(oIssueGroupClosureUsersForInsert[iIndex].USER_ID.Value.ToString());
                            oSql.Add(CSQLMgr.GetSQL(CEnumerator.Modules.ISSUE_GROUP, (int)CEnumerator.IssueGroup.SQLs.ADD_ISSUE_GROUP_CLOSURE_USER, oIDs));
                        }
                    }

                    oIssueGroupClosureUsersForDelete = oUpdateIssueGroup.issueGroupClosureUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueGroupClosureUsersOperation.DELETE).ToList();
                    if (oIssueGroupClosureUsersForDelete != null && oIssueGroupClosureUsersForDelete.Count > 0)
                    {
                        for (int iIndex = 0; iIndex < oIssueGroupClosureUsersForDelete.Count; iIndex++)
                        {
                            // A fresh DataSet per closure user, for the same reason as in the
                            // resolve-user deletes.
                            oInParameters = new DataSet();
                            CSQLMgr.MakeParm(ref oInParameters, "ISSUE_GROUP_ID", CEnumerator.DBManager.DataTypes.NUMBER, iIssueGroupID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLMgr.MakeParm(ref oInParameters, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oIssueGroupClosureUsersForDelete[iIndex].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            oSql.Add(CSQLMgr.GetSQL("ISSUE_GROUP_CLOSURE_USERS", oInParameters));
                        }
                    }
                }
                
                // The header update is always added, so the count check passes here. If ExecuteSQL
                // returns anything other than SUCCESS, the method returns NOT_DEFINED_YET and this
                // branch adds no message.
                if (oSql.Count > 0 && oDBManager.ExecuteSQL(oSql) == CEnumerator.ReturnCode.SUCCESS)
                {
                    // Writes the group ID back onto the caller's request object after a successful
                    // execute.
                    oUpdateIssueGroup.issueGroupHeader.ISSUE_GROUP_ID = iIssueGroupID;
                    
                    // The log entry goes under the PROJECT object, using iProjId and the group
                    // name read before the update.
                    CProjects oLog = new CProjects(ref moBaton);
                    oLog.LogOperation(CEnumerator.Project.Operations.UPDATE_ISSUE_GROUP, CEnumerator.Objects.PROJECT, iProjId, 0, "Issue Group '" + sIssueGroupName + "' has been updated.");
                    // This is the only place the result becomes SUCCESS, and it is reached only
                    // after both the execute and the log call complete without throwing.
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception err)
            {
                // Any exception in the try, including null dereferences while building statements,
                // is reported as module message 1 carrying the exception text. The method then
                // returns NOT_DEFINED_YET.
                oErrMsgs = new List<string>();
                oErrMsgs.Add(err.Message);
                moBaton.Messages.Add(CMessageBank.GetMessage(CEnumerator.Modules.ISSUE_GROUP, 1, oErrMsgs));                
            }
            finally
            {
                // Runs on every exit path, so the ON_EXIT diagnosis pairs with ON_ENTRY even after
                // an early return.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_EXIT);
                #region Cleanup
                // The cleanup region clears each local reference before the method returns.
                oDiagnostics = null;
                oDBManager = null;
                oIDs = null;
                oSql = null;
                oTools = null;
                oErrMsgs = null;
                oInParameters = null;
                oIssueGroupResolveUsersForDelete = null;
                oIssueGroupResolveUsersForInsert = null;
                oIssueGroupNotificationUsersForDelete = null;
                oIssueGroupNotificationUsersForInsert = null;
                oIssueGroupClosureUsersForDelete = null;
                oIssueGroupClosureUsersForInsert = null;

                oParameters = null;
                ds = null;
                oSqlList = null;
                #endregion
            }            

            // Returns the result that was set inside the try, or NOT_DEFINED_YET.
            return eReturnCode;
        }
        

        #region "Private Classes"

        /// <summary>
        /// Checks a removal request. It returns SUCCESS only when the request is non-null and the
        /// security check for the group returns GRANTED; any other path returns NOT_DEFINED_YET.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveIssueGroup(CDataContract.DefectManagement.IssueGroup oRemoveIssueGroup)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.NOT_DEFINED_YET;
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            List<string> oErrMsgs = null;
            CUtility oUtility = new CUtility(ref moBaton);
            Wrench_Utilities.DataSetMapper objDSMapper = new Wrench_Utilities.DataSetMapper();

            try
            {

                // Diagnosis entry is recorded before the null check, so ON_EXIT in the finally
                // matches it on every path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_ENTRY);

                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                // If some of the required fields are missing, simply return.
                if (oRemoveIssueGroup == null)
                {
                    // A null request adds module message 2, the same message UpdateIssueGroup uses
                    // for a null request.
                    moBaton.Messages.Add(CMessageBank.GetMessage(CEnumerator.Modules.ISSUE_GROUP, 2));
                    return eReturnCode;
                }
                int iIssueGroupID = oRemoveIssueGroup.issueGroupHeader.ISSUE_GROUP_ID.Value;

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The check uses the ISSUE_GROUP object, the group ID, the TASK_MAKE task and the
                // login name. If the answer is not GRANTED, the method returns without adding a
                // message of its own.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.ISSUE_GROUP, (int)oRemoveIssueGroup.issueGroupHeader.ISSUE_GROUP_ID, CEnumerator.IssueList.Security.TASK_MAKE, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                    return eReturnCode;
                // Reached only when the request is non-null, the group ID can be read and access
                // is granted.
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception err)
            {
                // Exceptions, such as a null header or ID, become module message 1 with the
                // exception text, and the result stays NOT_DEFINED_YET.
                oErrMsgs = new List<string>();
                oErrMsgs.Add(err.Message);
                moBaton.Messages.Add(CMessageBank.GetMessage(CEnumerator.Modules.ISSUE_GROUP, 1, oErrMsgs));
            }
            finally
            {
                // Records the ON_EXIT diagnosis whether the method ends through a return, normal
                // completion or a caught exception.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_EXIT);
                #region Cleanup
                oDiagnostics = null;
                oErrMsgs = null;
                oUtility = null;
                objDSMapper = null;
                #endregion
            }

            // Returns SUCCESS or NOT_DEFINED_YET, as set in the try.
            return eReturnCode;
        }
        #endregion
    }
}
