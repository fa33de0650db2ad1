/*
 * Updates a snag group's header and its resolve, notification and closure user links, and checks
 * whether the current user may remove a group. The update first validates the input and reads the
 * group's stored row, which supplies the order ID and name used for the audit entry. It then
 * builds one list of SQL statements in a fixed order: the header update, then for each user list
 * its additions followed by its removals. The whole list goes to a single ExecuteSQL call, and the
 * operation is logged only when that call succeeds. Both methods report failure by adding a
 * message to moBaton and returning GeneralError.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

// Namespace References
using PelvaNix;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// Returns Success only when the batch of statements executes successfully; every other
        /// path, including validation failures, a missing group row and any exception, returns
        /// GeneralError.
        /// </summary>
        public CEnumerator.ReturnCode UpdateSnagGroup(Wrench_DataContract.DefectManagement.SnagGroup oUpdateSnagGroup)
        {
            // Starting at GeneralError means each early return and the catch path report failure
            // without setting rc again; only the successful ExecuteSQL branch changes it.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.GeneralError;
            // Created outside the try block so the finally block can always record the exit point,
            // even when construction of the other helpers fails.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oParameters = null;
            List<string> oSQLStatement = null;
            CTools oTools = null;

            int iSnagGroupID = -1;
            DataSet oDSGetInfo = null;
            List<string> lsParams = null;
            List<Wrench_DataContract.DefectManagement.SnagGroupResolveUser> lSelectedSnagGroupResolveUsers = null;
            List<Wrench_DataContract.DefectManagement.SnagGroupResolveUser> lSelectedSnagGroupResolveUsersForDelete = null;
            List<Wrench_DataContract.DefectManagement.SnagGroupNotificationUser> lSelectedSnagGroupNotificationUsers = null;
            List<Wrench_DataContract.DefectManagement.SnagGroupNotificationUser> lSelectedSnagGroupNotificationUsersForDelete = null;
            List<Wrench_DataContract.DefectManagement.SnagGroupClosureUser> lSelectedSnagGroupClosureUsers = null;
            List<Wrench_DataContract.DefectManagement.SnagGroupClosureUser> lSelectedSnagGroupClosureUsersForDelete = null;

            int iSnagOrderID = -1;
            string sSnagGroupName = string.Empty;
            DataSet dsParameterList = null;
            string sConditionStatement = string.Empty;
            List<Wrench_DataContract.Utilities.SQL> oSQLList = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // A null request is rejected with message 2 before any database access.
                if (oUpdateSnagGroup == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CDefectManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return rc;
                }

                // Only a GeneralError result stops the update here; any other return code from the
                // validation lets processing continue.
                if (ValidateUpdateSnagGroup(oUpdateSnagGroup) == CEnumerator.ReturnCode.GeneralError)
                {
                    return rc;
                }

                // The group ID keys every statement built below, and it is the only header field
                // the code reads without a null check. If it has no value, reading Value throws
                // and the catch block reports the exception text.
                iSnagGroupID = oUpdateSnagGroup.snagGroupHeader.SNAG_GROUP_ID.Value;

                lsParams = new List<string>();
                lsParams.Add(iSnagGroupID.ToString());

                // SQL 2 takes the group ID as its single parameter; the first row of its first
                // table is read for ORDER_ID and GROUP_NAME.
                sConditionStatement = CSQLManager.GetSQL(CEnumerator.Modules.CDefectManagement, 2);

                oSQLList = new List<Wrench_DataContract.Utilities.SQL>();
                oSQLList.Add(new Wrench_DataContract.Utilities.SQL { Query = sConditionStatement, Parameter = lsParams });

                oDSGetInfo = new DataSet();
                oDSGetInfo = oDBManager.GetData(oSQLList);

                // When the group cannot be found, message 3 is added and nothing is written, so an
                // update never runs against a missing group.
                if (oDSGetInfo == null || oDSGetInfo.Tables.Count < 1 || oDSGetInfo.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CDefectManagement, 3), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return rc;
                }

                // If ORDER_ID is not a whole number, TryParse sets iSnagOrderID to 0 rather than
                // keeping -1. The value is used only in the audit log call.
                int.TryParse(oDSGetInfo.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iSnagOrderID);
                // The name is taken from the stored row before the update, so the log message
                // shows the group's old name even when GROUP_NAME is being changed.
                sSnagGroupName = oDSGetInfo.Tables[0].Rows[0]["GROUP_NAME"].ToString();

                oSQLStatement = new List<string>();
                //Insert/Update the new values into the database
                dsParameterList = new DataSet();
                if (oUpdateSnagGroup.snagGroupHeader.GROUP_NAME != null)
                CSQLManager.MakeParm(ref dsParameterList, "GROUP_NAME", CEnumerator.DBManager.DataTypes.dString, oUpdateSnagGroup.snagGroupHeader.GROUP_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Optional header fields that are null are left out of the SET clause, so the
                // stored value stays as it is rather than being cleared. The two edit stamps are
                // always written.
                if (oUpdateSnagGroup.snagGroupHeader.ORD_AREA_ID!= null)
                CSQLManager.MakeParm(ref dsParameterList, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.dNumber, oUpdateSnagGroup.snagGroupHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oUpdateSnagGroup.snagGroupHeader.ORIGIN_ID != null)
                    CSQLManager.MakeParm(ref dsParameterList, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.dNumber, oUpdateSnagGroup.snagGroupHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oUpdateSnagGroup.snagGroupHeader.APPROVER != null)
                    CSQLManager.MakeParm(ref dsParameterList, "APPROVER", CEnumerator.DBManager.DataTypes.dNumber, oUpdateSnagGroup.snagGroupHeader.APPROVER.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oUpdateSnagGroup.snagGroupHeader.SPECIALISATION_ID != null)
                    CSQLManager.MakeParm(ref dsParameterList, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.dNumber, oUpdateSnagGroup.snagGroupHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oUpdateSnagGroup.snagGroupHeader.VENDOR_ID != null)
                    CSQLManager.MakeParm(ref dsParameterList, "VENDOR_ID", CEnumerator.DBManager.DataTypes.dNumber, oUpdateSnagGroup.snagGroupHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // Because these two stamps are always added, the parameter set passed to
                // GetSetStatement is never empty.
                CSQLManager.MakeParm(ref dsParameterList, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.dNumber, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsParameterList, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.dDate, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.None), CEnumerator.DBManager.DBOperators.Equal);


                // GetSetStatement turns the collected parameter rows into the SET text, using the
                // client's time zone for the date-typed LAST_EDITED_ON value.
                string strSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParameterList);

                oParameters = new List<string>();
                oParameters.Add(strSetStatement);
                oParameters.Add(iSnagGroupID.ToString());

                // SQL 1001 takes the SET text and the group ID. It is added first, so the header
                // change comes before any link changes in the batch.
                oSQLStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.CDefectManagement, 1001, oParameters));
                               
                               
                // Each user list is split by OPERATION_ID into additions and removals; entries
                // with any other operation code produce no statement. For example, two
                // ResolveUsersAdd entries and one ResolveUsersRemove entry give two SQL 2001
                // statements followed by one removal statement.
                if (oUpdateSnagGroup.snagGroupResolveUsers != null && oUpdateSnagGroup.snagGroupResolveUsers.Count > 0)
                {
                    lSelectedSnagGroupResolveUsers = oUpdateSnagGroup.snagGroupResolveUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.SnagGroupOperations.ResolveUsersAdd).ToList();
                    if (lSelectedSnagGroupResolveUsers != null && lSelectedSnagGroupResolveUsers.Count > 0)
                    {
                        for (int i = 0; i < lSelectedSnagGroupResolveUsers.Count(); i++)
                        {
                            oParameters = new List<string>();
                            oParameters.Add(iSnagGroupID.ToString());
                            // A null USER_ID throws here and is caught below. Because ExecuteSQL
                            // has not yet run, none of the statements built so far reach the
                            // database.
                            oParameters.Add(lSelectedSnagGroupResolveUsers[i].USER_ID.Value.ToString());
                            oSQLStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.CDefectManagement, 2001, oParameters));
                        }
                    }

                    lSelectedSnagGroupResolveUsersForDelete = oUpdateSnagGroup.snagGroupResolveUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.SnagGroupOperations.ResolveUsersRemove).ToList();

                    if (lSelectedSnagGroupResolveUsersForDelete != null && lSelectedSnagGroupResolveUsersForDelete.Count > 0)
                    {
                        for (int j = 0; j < lSelectedSnagGroupResolveUsersForDelete.Count(); j++)
                        {
                            // A fresh DataSet is needed for each removal. Reusing dsParameterList
                            // would carry over the header SET parameters or the previous user's
                            // conditions.
                            dsParameterList = new DataSet();
                            CSQLManager.MakeParm(ref dsParameterList, "SNAG_GROUP_ID", CEnumerator.DBManager.DataTypes.dNumber, iSnagGroupID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParameterList, "USER_ID", CEnumerator.DBManager.DataTypes.dNumber, lSelectedSnagGroupResolveUsersForDelete[j].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            // The statement is built from the table name and the two Equal
                            // conditions, so it is limited to this group ID and this user ID.
                            oSQLStatement.Add(CSQLManager.GetSQL("SNAG_GROUP_RESOLVE_USERS", dsParameterList));
                        }
                    }
                }

                // Notification users follow the same pattern as resolve users, with SQL 2002 for
                // additions and the SNAG_GROUP_NOTIFICATION_USERS table for removals.
                if (oUpdateSnagGroup.snagGroupNotificationUsers != null && oUpdateSnagGroup.snagGroupNotificationUsers.Count > 0)
                {
                    lSelectedSnagGroupNotificationUsers = oUpdateSnagGroup.snagGroupNotificationUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.SnagGroupOperations.NotificationUsersAdd).ToList();
                    if (lSelectedSnagGroupNotificationUsers != null && lSelectedSnagGroupNotificationUsers.Count > 0)
                    {
                        for (int k = 0; k < lSelectedSnagGroupNotificationUsers.Count(); k++)
                        {
                            oParameters = new List<string>();
                            oParameters.Add(iSnagGroupID.ToString());
                            oParameters.Add(lSelectedSnagGroupNotificationUsers[k].USER_ID.Value.ToString());

                            oSQLStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.CDefectManagement, 2002, oParameters));
                        }
                    }

                    lSelectedSnagGroupNotificationUsersForDelete = oUpdateSnagGroup.snagGroupNotificationUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.SnagGroupOperations.NotificationUsersRemove).ToList();
                    if (lSelectedSnagGroupNotificationUsersForDelete != null && lSelectedSnagGroupNotificationUsersForDelete.Count > 0)
                    {
                        for (int l = 0; l < lSelectedSnagGroupNotificationUsersForDelete.Count(); l++)
                        {
                            // Rebuilt for each user for the same reason as the resolve-user
                            // removals.
                            dsParameterList = new DataSet();
                            CSQLManager.MakeParm(ref dsParameterList, "SNAG_GROUP_ID", CEnumerator.DBManager.DataTypes.dNumber, iSnagGroupID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParameterList, "USER_ID", CEnumerator.DBManager.DataTypes.dNumber, lSelectedSnagGroupNotificationUsersForDelete[l].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            oSQLStatement.Add(CSQLManager.GetSQL("SNAG_GROUP_NOTIFICATION_USERS", dsParameterList));
                        }
                    }
                }
                

                // Closure users follow the same pattern as well, with SQL 2003 for additions and
                // the SNAG_GROUP_CLOSURE_USERS table for removals.
                if (oUpdateSnagGroup.snagGroupClosureUsers != null && oUpdateSnagGroup.snagGroupClosureUsers.Count > 0)
                {
                    lSelectedSnagGroupClosureUsers = oUpdateSnagGroup.snagGroupClosureUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.SnagGroupOperations.ClosureUsersAdd).ToList();
                    if (lSelectedSnagGroupClosureUsers != null && lSelectedSnagGroupClosureUsers.Count > 0)
                    {
                        for (int m = 0; m < lSelectedSnagGroupClosureUsers.Count(); m++)
                        {
                            oParameters = new List<string>();
                            oParameters.Add(iSnagGroupID.ToString());
                            oParameters.Add(lSelectedSnagGroupClosureUsers[m].USER_ID.Value.ToString());

                            oSQLStatement.Add(CSQLManager.GetSQL(CEnumerator.Modules.CDefectManagement, 2003, oParameters));
                        }
                    }

                    lSelectedSnagGroupClosureUsersForDelete = oUpdateSnagGroup.snagGroupClosureUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.SnagGroupOperations.ClosureUsersRemove).ToList();
                    if (lSelectedSnagGroupClosureUsersForDelete != null && lSelectedSnagGroupClosureUsersForDelete.Count > 0)
                    {
                        for (int n = 0; n < lSelectedSnagGroupClosureUsersForDelete.Count(); n++)
                        {
                            // Rebuilt for each user so each removal carries only its own group and
                            // user pair.
                            dsParameterList = new DataSet();
                            CSQLManager.MakeParm(ref dsParameterList, "SNAG_GROUP_ID", CEnumerator.DBManager.DataTypes.dNumber, iSnagGroupID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsParameterList, "USER_ID", CEnumerator.DBManager.DataTypes.dNumber, lSelectedSnagGroupClosureUsersForDelete[n].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            oSQLStatement.Add(CSQLManager.GetSQL("SNAG_GROUP_CLOSURE_USERS", dsParameterList));
                        }
                    }

                }
                if(oSQLStatement.Count()>0)
                {
                    // Every collected statement is passed in one call. When the call fails, rc
                    // stays GeneralError and no audit entry is written.
                    if (oDBManager.ExecuteSQL(oSQLStatement) == CEnumerator.ReturnCode.Success)
                    {
                        CProjects oProjects = new CProjects(ref moBaton);
                        // The entry is logged against the group's order ID read earlier and uses
                        // the name as it was before the update.
                        oProjects.LogOperation(CEnumerator.Project.Operations.SnagGroupEdited, CEnumerator.Objects.SnagGroup, iSnagOrderID, 0, "Snag Group '" + sSnagGroupName + "' has been updated.");
                        rc = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception message is the only parameter of message 1, which the caller sees
                // through moBaton.Messages.
                oParameters = new List<string>();
                oParameters.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CDefectManagement, 1, oParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // The finally block also runs on the early returns inside the try block, so the
                // exit point is recorded on every path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnostics = null;
                oDBManager = null;
                oSQLStatement = null;
                oTools = null;
                oParameters = null;

                dsParameterList = null;
                oDSGetInfo = null;
                lsParams = null;
                lSelectedSnagGroupResolveUsers = null;
                lSelectedSnagGroupResolveUsersForDelete = null;
                lSelectedSnagGroupNotificationUsers = null;
                lSelectedSnagGroupNotificationUsersForDelete = null;
                lSelectedSnagGroupClosureUsers = null;
                lSelectedSnagGroupClosureUsersForDelete = null;
                oSQLList = null;
            }


            return rc;
        }

        /// <summary>
        /// Returns Success only when the request is not null and the security check grants full
        /// access to this group. A denied check adds no message of its own.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveSnagGroup(Wrench_DataContract.DefectManagement.SnagGroup oRemoveSnagGroup)
        {
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.GeneralError;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            
            string sSQL = string.Empty;
            List<string> oParameters = null;

            CUtility oUtility = new CUtility(ref moBaton);
            DataSetMapper oDataSetMapper = new DataSetMapper();

            string sConditionStatement = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // A null request is rejected with message 2, the same message the update method
                // uses.
                if (oRemoveSnagGroup == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CDefectManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return rc;
                }

                // Like the update, this throws when SNAG_GROUP_ID has no value, and the catch
                // block reports it.
                int iSnagGroupID = oRemoveSnagGroup.snagGroupHeader.SNAG_GROUP_ID.Value;

                //Only users with full snag list access can remove the snag group
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The group ID is passed as the object ID for the Security_SnagList check together
                // with the login name. Any access level other than Full returns GeneralError.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Security_SnagList, oRemoveSnagGroup.snagGroupHeader.SNAG_GROUP_ID.Value, CEnumerator.SnagList.Security.Full, moBaton.msLoginName) != CEnumerator.SecurityAccess.Full)
                {
                    return rc;
                }


                // Reached only after the null check and the security check both pass.
                rc = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of message 1, as in the update
                // method.
                List<string> oErrorParameters = new List<string>();
                oErrorParameters.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CDefectManagement, 1, oErrorParameters), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Records the exit point on every path, including both early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnostics = null;                
                oParameters = null;
            }
            return rc;
        }

    }
}
