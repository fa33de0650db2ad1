/*
 * Adds and removes the users assigned to a timesheet approver, and lists the existing assignments.
 * ManageTimeSheetApprovers first runs ValidateManageTimeSheetApprovers. It then fetches names for
 * every ID in the request, builds one SQL statement per user entry, runs them all in a single
 * ExecuteSQL call and logs a summary of the names added and removed. All three methods report
 * problems by adding messages to moBaton.Messages rather than by throwing. Each method catches its
 * own exceptions and turns them into a DATABASE_CALL_FAILED message that carries the exception
 * text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using CEnum = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region "TIMESHEET APPROVERS"

        /// <summary>
        /// Returns Completed only when validation passes and ExecuteSQL reports Completed; every
        /// other path leaves the initial Failed, with the reason added to moBaton.Messages.
        /// </summary>
        public CEnum.ReturnCode ManageTimeSheetApprovers(TimeSheetApprovers oTimeSheetApprovers)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CEnum.ReturnCode eReturnCode = CEnum.ReturnCode.Failed;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oDataSet = null, oDataSetTimesheetApprovers = null;
            DataRow[] oDataRows = null;
            List<string> oParam = null, oParamReq = null, oParamPost = null;
            string sRequestUser = string.Empty, sPostUser = string.Empty, sOldValue = string.Empty, sNewValue = string.Empty,
                sRequestUsers = string.Empty, sPostUsers = string.Empty;
            int? iRowsAffected;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Entry);

                // A null request is reported here without calling validation, so no security check
                // or database query runs.
                if (oTimeSheetApprovers == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)Wrench_Shared.CEnumerator.CMessage24.Mst_TimeSheetApproverNotPassed, null, 1), "");
                }
                else if (ValidateManageTimeSheetApprovers(oTimeSheetApprovers) != CEnum.ReturnCode.Failed)
                {
                    #region "List of userIDs to be fetched"

                    // Builds one comma-separated ID list covering every user in the request plus
                    // the approver, so a single query returns every name this method needs; for
                    // users 5, 7, 5 and approver 3 the list is "5,7,3".
                    sRequestUsers = string.Join(",", oTimeSheetApprovers.oTimeSheetApproverUsers.Select(x => x.USER_ID.ToString()).Distinct().ToList());
                    sRequestUsers += "," + oTimeSheetApprovers.oTimeSheetApproverHeader.APPROVER_USER_ID;

                    oParamReq = new List<string>();
                    oParamReq.Add(sRequestUsers);

                    // Runs the same names query as validation; the result from validation is not
                    // reused, so this is a second round trip.
                    oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnum.Modules.Masters, (int)CUserMasterSQLs.UserMasterSQLsEnum.GetTimeSheetApproversNames, oParamReq), false);
                    if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)Wrench_Shared.CEnumerator.CMessage24.Mst_TimeSheetApproverNamesNotExist, null, 1), "");
                    }
                    else
                    {
                        #region "Fetching the Approver's details"

                        // Validation has already confirmed the approver's ID is in this result
                        // set, which is why row 0 is read without a length check.
                        oDataRows = oDataSet.Tables[0].Select("USER_ID = " + oTimeSheetApprovers.oTimeSheetApproverHeader.APPROVER_USER_ID);

                        sRequestUser = oDataRows[0]["LOGIN_NAME"].ToString();
                        oDataRows = null;
                        #endregion "Fetching the Approver's details"

                        #region "Fetching and assigning user info"
                        // Collects every insert and delete statement so that all of them go to the
                        // database together in one ExecuteSQL call further down.
                        List<string> oPostQry = new List<string>();                        
                        for (int i = 0; i < oTimeSheetApprovers.oTimeSheetApproverUsers.Count; i++)
                        {
                            // An OPERATION_ID of 0 marks the entry as an add; any other value is
                            // treated as a removal, so callers must send exactly 0 for additions.
                            if (oTimeSheetApprovers.oTimeSheetApproverUsers[i].OPERATION_ID == 0)
                            {  //ADD   
                                oDataRows = oDataSet.Tables[0].Select("USER_ID = " + oTimeSheetApprovers.oTimeSheetApproverUsers[i].USER_ID);
                                sRequestUser = oDataRows[0]["LOGIN_NAME"].ToString();                               
                                // Each added user's display name is appended with a trailing ";",
                                // which is trimmed off before logging.
                                sNewValue += oDataRows[0]["USER_NAME"].ToString() + ";";

                                // A fresh parameter DataSet is created for each user so that
                                // MakeParm never mixes in the approver/user pair from the previous
                                // iteration.
                                oDataSetTimesheetApprovers = new DataSet();

                                CSQLManager.MakeParm(ref oDataSetTimesheetApprovers, "APPROVER_USER_ID", CEnum.DBManager.DataTypes.Int, oTimeSheetApprovers.oTimeSheetApproverHeader.APPROVER_USER_ID.ToString(), CEnum.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDataSetTimesheetApprovers, "USER_ID", CEnum.DBManager.DataTypes.Int, oTimeSheetApprovers.oTimeSheetApproverUsers[i].USER_ID.ToString(), CEnum.DBManager.DBOperators.Equal);

                                // Builds a statement against the TSHT_APROVERS_MST table from the
                                // two parameters above, the approver ID and the user ID.
                                oPostQry.Add(CSQLManager.GetSQL("TSHT_APROVERS_MST", oDataSetTimesheetApprovers));
                            }
                            else
                            {
                                oDataRows = oDataSet.Tables[0].Select("USER_ID = " + oTimeSheetApprovers.oTimeSheetApproverUsers[i].USER_ID);
                                // Removed users' names are kept in their own buffer so the log can
                                // report additions and removals as separate phrases.
                                sPostUsers += oDataRows[0]["USER_NAME"].ToString() + ";";
                                // Delete 
                                oParamPost = new List<string>();
                                oParamPost.Add(oTimeSheetApprovers.oTimeSheetApproverHeader.APPROVER_USER_ID.ToString());
                                oParamPost.Add(oTimeSheetApprovers.oTimeSheetApproverUsers[i].USER_ID.ToString());
                                // The delete statement takes its parameters by position, approver
                                // ID first and user ID second, so the order of the two Add calls
                                // above matters.
                                oPostQry.Add(CSQLManager.GetSQL(CEnum.Modules.Masters, (int)CEnum.CommonSQLs.DeleteTimesheetApprover, oParamPost));
                            }
                        }
                        // Validation rejects an empty user list, and every entry adds one
                        // statement, so this list is non-empty whenever the loop has run.
                        if (oPostQry.Count > 0)
                        {
                            eReturnCode = oDBManager.ExecuteSQL(oPostQry);
                        }

                        // Logging happens only after the database reports Completed, so a failed
                        // write leaves no audit entry.
                        if (eReturnCode == CEnum.ReturnCode.Completed)
                        {
                            if (sNewValue.Length > 0)
                            {
                                // Drops the trailing ";" and adds a suffix, e.g. "Ann;Bob;"
                                // becomes "Ann;Bob users added".
                                sNewValue = sNewValue.Substring(0, sNewValue.Length - 1) + " users added";
                            }
                            if (sPostUsers.Length > 0)
                            {
                                // Joins the removals onto any additions with ";", e.g. "Ann;Bob
                                // users added;Cy users removed", or gives just "Cy users removed"
                                // when nothing was added.
                                sNewValue = (sNewValue.Length > 0 ? sNewValue + ";" : "") + sPostUsers.Substring(0, sPostUsers.Length - 1) + " users removed";
                            }                            
                            // The entry is recorded as a Modify against the approver's ID; 70 is
                            // the same object code passed to the security checks.
                            LogOperation(CEnum.Masters.Operations.Modify, 70, oTimeSheetApprovers.oTimeSheetApproverHeader.APPROVER_USER_ID, sNewValue);
                            eReturnCode = CEnum.ReturnCode.Completed;
                        }
                        #endregion "Fetching and assigning user info"
                    #endregion "List of userIDs to be fetched"
                    }
                }
            }
            catch (Exception oExp)
            {
                // The exception text is passed as the message parameter, so callers see it inside
                // the DATABASE_CALL_FAILED message.
                oParam = new List<string>();
                oParam.Add(oExp.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)CEnum.CommonMessages.DATABASE_CALL_FAILED, oParam, 1), "");
            }
            finally
            {
                // The exit diagnosis runs on every path, including early returns and exceptions,
                // so it stays paired with the entry call.
                oCDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                oCDiagnostics = null;
                oDBManager = null;
                oDataRows = null;
                oParam = null;
                oDataSet = null;
                oDataSetTimesheetApprovers = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Returns Completed only if every check passes. Input, security, header and user-list
        /// failures return at once. The later database checks all run, so that one call can report
        /// every missing user, every duplicate and every conflict together.
        /// </summary>
        private CEnum.ReturnCode ValidateManageTimeSheetApprovers(TimeSheetApprovers oTimeSheetApprovers)
        {
            CEnum.ReturnCode eReturnCode = CEnum.ReturnCode.Failed;
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet oDataSet = new DataSet(), oDataSetExists = new DataSet(), oDataSetUnqiue = new DataSet(), oDataSetUser = new DataSet(), oDataSetOperation = new DataSet();
            List<string> oParam = null, oParamReq = null;
            List<CMessage> oDataMessages = new List<CMessage>();
            bool bValidated = true;
            string sRequest = string.Empty;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Entry);

                #region "Input data validations"
                // Any messages that ValidateInputData produced are copied into moBaton.Messages
                // before returning, so the caller sees why the input was rejected.
                if (!oTools.ValidateInputData(oTimeSheetApprovers, ref oDataMessages))
                {
                    if (oDataMessages != null && oDataMessages.Count > 0)
                        moBaton.Messages.AddRange(oDataMessages);
                    return eReturnCode;
                }
                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // A denied Modify permission returns Failed without adding a message here; this
                // needs the login name already set on moBaton.
                if (oCSecurity.CheckSecurity(CEnum.Objects.TimeSheetApprover, 70, CEnum.Masters.Security.Modify, moBaton.msLoginName) != CEnum.SecurityAccess.Granted)
                {
                    return eReturnCode;
                }

                if (oTimeSheetApprovers == null)
                {
                    bValidated = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)Wrench_Shared.CEnumerator.CMessage24.Mst_TimeSheetApproverNotPassed, null, 1), "");
                    return eReturnCode;
                }

                // An approver ID below 1 is rejected. The user list is checked as well before
                // returning, so both problems can be reported together.
                if (oTimeSheetApprovers.oTimeSheetApproverHeader == null || (oTimeSheetApprovers.oTimeSheetApproverHeader.APPROVER_USER_ID.ToString().Length == 0 || oTimeSheetApprovers.oTimeSheetApproverHeader.APPROVER_USER_ID < 1))
                {
                    bValidated = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)Wrench_Shared.CEnumerator.CMessage24.Mst_TimeSheetApproverDetailNotPassed, null, 1), "");
                }

                if (oTimeSheetApprovers.oTimeSheetApproverUsers == null || oTimeSheetApprovers.oTimeSheetApproverUsers.Count < 1)
                {
                    bValidated = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)Wrench_Shared.CEnumerator.CMessage24.Mst_TimeSheetApproverUsersNotPassed, null, 1), "");
                }

                // Stops here because the database checks below dereference the header and the user
                // list, which may be null at this point.
                if (!bValidated)
                    return eReturnCode;
                #endregion "Input data validations"

                #region "Check for valid user"                

                // Same ID list as ManageTimeSheetApprovers builds, e.g. "5,7,3"; Distinct removes
                // repeats before the approver ID is appended.
                sRequest = string.Join(",", oTimeSheetApprovers.oTimeSheetApproverUsers.Select(x => x.USER_ID.ToString()).Distinct().ToList());
                sRequest += "," + oTimeSheetApprovers.oTimeSheetApproverHeader.APPROVER_USER_ID.ToString();
                
                oParamReq = new List<string>();
                oParamReq.Add(sRequest);

                // Any user or approver ID with no row in this result is treated as unknown.
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnum.Modules.Masters, (int)CUserMasterSQLs.UserMasterSQLsEnum.GetTimeSheetApproversNames, oParamReq), false);

                if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)Wrench_Shared.CEnumerator.CMessage24.Mst_TimeSheetApproverNamesNotExist, null, 1), "");
                    return eReturnCode;
                }

                // One message is added if the approver's ID has no row.
                if (oTimeSheetApprovers.oTimeSheetApproverHeader.APPROVER_USER_ID > 0)
                    if (oDataSet.Tables[0].Select("USER_ID = " + oTimeSheetApprovers.oTimeSheetApproverHeader.APPROVER_USER_ID).Length == 0)
                    {
                        bValidated = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)Wrench_Shared.CEnumerator.CMessage24.Mst_TimeSheetUserNamesNotExist, null, 1), "");
                    }

                // One message is added for each user entry whose ID has no row, so two missing
                // users produce two messages.
                for (int i = 0; i < oTimeSheetApprovers.oTimeSheetApproverUsers.Count; i++)
                {
                    if (oDataSet.Tables[0].Select("USER_ID = " + oTimeSheetApprovers.oTimeSheetApproverUsers[i].USER_ID).Length == 0)
                    {
                        bValidated = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)Wrench_Shared.CEnumerator.CMessage24.Mst_TimeSheetApproverUserNamesNotExist, null, 1), "");
                    }
                }
                #endregion "Check for valid user"

                #region "Duplicate user check"
                // Groups the entries by USER_ID and keeps the keys that occur more than once, so a
                // user listed both as an add and as a removal also counts as a duplicate.
                var duplicates = oTimeSheetApprovers.oTimeSheetApproverUsers.GroupBy(i => new { i.USER_ID })
                      .Where(g => g.Count() > 1).Select(g => g.Key);

                if (duplicates != null && duplicates.Count() > 0)
                {
                    bValidated = false;
                    oParam = new List<string>();
                    // Duplicate IDs are joined into one parameter, e.g. users 5, 5, 7, 7 give
                    // "User ID (5,7)".
                    oParam.Add("User ID (" + string.Join(",", duplicates.Select(a => a.USER_ID).ToArray()) + ")");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Common, (int)Wrench_Shared.CEnumerator.CMessage24.ApproverNotHave, oParam, 1), "");
                }
                #endregion

                List<string> oTimesheetUsersList = new List<string>();

                #region "Check Timesheet Users exists in tsht_aprovers_mst"

                // Only entries with OPERATION_ID 0 (additions) are checked here; if there are none
                // the string is empty and the query is skipped.
                sRequest = string.Join(",", oTimeSheetApprovers.oTimeSheetApproverUsers.Where(x => x.OPERATION_ID == 0).Select(x => x.USER_ID.ToString()).Distinct().ToList());

                if (sRequest.Length > 0)
                {
                    oParamReq = new List<string>();
                    oParamReq.Add(sRequest);

                    // Any row returned counts as a conflict, and the USER_NAME of each returned
                    // row is listed in one message.
                    oDataSetExists = oDBManager.GetData(CSQLManager.GetSQL(CEnum.Modules.Masters, (int)CUserMasterSQLs.UserMasterSQLsEnum.GetTimeSheetExistingUsers, oParamReq), false);

                    if (oDataSetExists != null && oDataSetExists.Tables.Count > 0 && oDataSetExists.Tables[0].Rows.Count > 0)                    
                    {
                        bValidated = false;
                        oParam = new List<string>();
                        oParam.Add(string.Join(",", oDataSetExists.Tables[0].AsEnumerable().Select(s => s.Field<string>("USER_NAME")).ToArray()));
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)Wrench_Shared.CEnumerator.CMessage24.Mst_TimeSheetUsersExists, oParam, 1), "");
                    }
                }
                #endregion "Check Timesheet Users exists in tsht_aprovers_mst"

                #region "Check the Operator is Add but not assigned appover's & validate delete Appover"


                // Rebuilds the same list of added IDs, this time paired with the approver ID as a
                // second positional parameter.
                sRequest = string.Join(",", oTimeSheetApprovers.oTimeSheetApproverUsers.Where(x => x.OPERATION_ID == 0).Select(x => x.USER_ID.ToString()).Distinct().ToList());

                if (sRequest.Length > 0)
                {
                    oParamReq = new List<string>();
                    oParamReq.Add(sRequest);
                    oParamReq.Add(oTimeSheetApprovers.oTimeSheetApproverHeader.APPROVER_USER_ID.ToString());

                    // As above, any returned row fails validation, and the returned user names are
                    // joined into the message parameter.
                    oDataSetUser = oDBManager.GetData(CSQLManager.GetSQL(CEnum.Modules.Masters, (int)CUserMasterSQLs.UserMasterSQLsEnum.ValidateUserApprovers, oParamReq), false);

                    if (oDataSetUser != null && oDataSetUser.Tables.Count > 0 && oDataSetUser.Tables[0].Rows.Count > 0)
                    {
                        bValidated = false;
                        oParam = new List<string>();
                        oParam.Add(string.Join(",", oDataSetUser.Tables[0].AsEnumerable().Select(s => s.Field<string>("USER_NAME")).ToArray()));
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)Wrench_Shared.CEnumerator.CMessage24.Mst_UserNotApprover, oParam, 1), "");
                    }
                }
                #endregion "Check the Operator is Add but not assigned appover's"

                // bValidated is still true only if none of the checks after the early returns
                // found a problem.
                if (bValidated)
                {
                    eReturnCode = CEnum.ReturnCode.Completed;
                }
            }
            catch (Exception oExp)
            {
                // An exception leaves eReturnCode at Failed, and its text is carried in the
                // DATABASE_CALL_FAILED message.
                oParam = new List<string>();
                oParam.Add(oExp.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)CEnum.CommonMessages.DATABASE_CALL_FAILED, oParam, 1), "");
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                oCDiagnostics = null;
                oDBManager = null;
                oDataSet = null;
                oParam = null; 
                oDataSetExists = null;
                oDataSetUnqiue = null;                
                oDataSetUser = null;
                oDataSetOperation = null;
                oDataMessages = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Returns the DataResponse produced by GetData. A denied Fetch permission returns an empty
        /// DataResponse, and a null result from GetData is returned as null along with a
        /// NoRecordsFound message.
        /// </summary>
        public DataResponse GetTimeSheetApprovers(DataRequest oDataRequest)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CUtility oCUtility = new CUtility(ref moBaton);
            DataResponse oResponse = new DataResponse();
            List<string> oParam = null, oParamReq = null;
            Dictionary<string, string> oQryNames = null;
            string sFilter = string.Empty;
            
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Entry);
                
                oDBManager = new CDBManager(ref moBaton);
                CSecurity oCSecurity = new CSecurity(ref moBaton);
                
                // Uses the same object code 70 as the Modify check in validation, but asks for
                // Fetch permission.
                if (oCSecurity.CheckSecurity(CEnum.Objects.TimeSheetApprover, 70, CEnum.Masters.Security.Fetch, moBaton.msLoginName) != CEnum.SecurityAccess.Granted)
                {
                    return oResponse;
                }

                oCUtility = new CUtility(ref moBaton);

                #region FILTER
                // Optional filter criteria become a SQL condition wrapped as " AND ( ... )", so it
                // can be appended after the query's own conditions.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilter = oCUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilter.Length > 0)
                        sFilter = " AND " + "( " + sFilter + " )";
                }
                #endregion FILTERS

                oQryNames = new Dictionary<string, string>();

                oParam = new List<string>();

                // The first two positional parameters supply an operator and a value, ">" and "0";
                // the third is the filter, or an empty string.
                oParam.Add(">");
                oParam.Add("0");

                // An empty string is still added when there is no filter, so the parameter list
                // always has three entries.
                if (sFilter.Length > 0)
                    oParam.Add(sFilter);
                else
                    oParam.Add(string.Empty);

                // The dictionary key gives a name to the query, which GetData runs to fill the
                // response.
                oQryNames.Add("TimeSheetApprovers", CSQLManager.GetSQL(CEnum.Modules.Masters, (int)CUserMasterSQLs.UserMasterSQLsEnum.TimesheetApprovers, oParam));

                oResponse = oDBManager.GetData(oQryNames, false);
                if (oResponse == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)CEnum.CommonMessages.NoRecordsFound, null, 1), "");
                    return oResponse;
                }
                // ProcessStatus is set to Completed only on this success path; a denied check, a
                // null result or an exception leaves it unchanged.
                moBaton.Messages.ProcessStatus = (int)CEnum.ReturnCode.Completed;
            }
            catch (Exception oExp)
            {
                oParam = new List<string>();
                oParam.Add(oExp.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.Masters, (int)CEnum.CommonMessages.DATABASE_CALL_FAILED, oParam, 1), "");
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                oCDiagnostics = null;
                oDBManager = null;
                oParam = null;
                oParamReq = null;
                oCUtility = null;
            }
            return oResponse;
        }

        #endregion "TIMESHEET APPROVERS"
    }
}
