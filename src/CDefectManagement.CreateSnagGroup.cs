/*
 * Creates a snag group for an order and stores it through the database manager. It checks the
 * incoming contract, reserves a new group id, and builds a list of SQL statements: one header
 * insert plus one insert for each resolve, notification and closure user, all keyed by that id.
 * The whole list is handed to ExecuteSQL in a single call. On success it writes the id back into
 * the caller's header and logs a project operation. Every failure is reported as a message on
 * moBaton, and the method returns FUNCTION_FAILURE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using PelvaNix;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Utilities.CEnumeratorIO.FolderIO;
using static Wrench_Utilities.CEnumeratorIO.FileIO;
using static Wrench_Utilities.CTools;
using static Wrench_Shared.CEnumerator.Messaging;
using static Wrench_Shared.CEnumerator.Comments;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.DefectManagement;
using Identifiers = Wrench_Shared.CEnumerator.DefectManagement.Identifiers;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// Returns SQL_SUCCESSFUL only when the statement batch executes with that code. A null
        /// contract, failed validation, any other execution result or an exception all return
        /// FUNCTION_FAILURE.
        /// </summary>
        public CEnumerator.ReturnCode CreateSnagGroup(Wrench_DataContract.DefectManagement.SnagGroup oCreateSnagGroup)
        {
            // Starts as failure so that early returns and the catch path need no extra assignment.
            // It is also the value that the validation result is compared against below.
            CEnumerator.ReturnCode enumReturnCode = CEnumerator.ReturnCode.FUNCTION_FAILURE;
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oMessageArguments = null;
            List<string> oCreateSnagGroupQry = null;
            CTools oTools = null;
            int iId = -1;
            DataSet oParms = null;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FUNCTION_ENTRY);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // A null contract adds a DATACONTRACT_EMPTY message and returns at once; the
                // finally block still records the exit diagnosis.
                if (oCreateSnagGroup == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, EnumMessages.DATACONTRACT_EMPTY));
                    return enumReturnCode;
                }

                // Only a FUNCTION_FAILURE result from validation stops creation; any other return
                // code lets it continue.
                if (ValidateCreateSnagGroup(oCreateSnagGroup) == enumReturnCode)
                {
                    return enumReturnCode;
                }

                oCreateSnagGroupQry = new List<string>();
                // The id is reserved before any SQL is built, so the header and every user row
                // share the same SNAG_GROUP_ID. If execution later fails, the id is never written
                // back to the contract.
                iId = GetNextId(Identifiers.SNAG_GROUP_ID, 1);

                oParms = new DataSet();
                CSQLManager.MakeParm(ref oParms, "SNAG_GROUP_ID", CEnumerator.DBManager.DataTypes.NUMBER, iId.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                // ORDER_ID must have a value: on a null nullable, .Value throws, and the catch
                // block turns that into a CATCH_EXCEPTION_FAILURE message.
                CSQLManager.MakeParm(ref oParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                CSQLManager.MakeParm(ref oParms, "GROUP_NAME", CEnumerator.DBManager.DataTypes.TEXT, oCreateSnagGroup.snagGroupHeader.GROUP_NAME.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);

                // Optional header fields are added to the parameter set only when they hold a
                // value; absent ones are simply left out.
                if (oCreateSnagGroup.snagGroupHeader.ORD_AREA_ID.HasValue)
                {
                    CSQLManager.MakeParm(ref oParms, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                }
                if (oCreateSnagGroup.snagGroupHeader.ORIGIN_ID.HasValue)
                {
                    CSQLManager.MakeParm(ref oParms, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                }
                // These fields call ToString on the nullable itself rather than on .Value. When a
                // value is present, both give the same text.
                if (oCreateSnagGroup.snagGroupHeader.APPROVER.HasValue)
                {
                    CSQLManager.MakeParm(ref oParms, "APPROVER", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.APPROVER.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                }
                if (oCreateSnagGroup.snagGroupHeader.SPECIALISATION_ID.HasValue)
                {
                    CSQLManager.MakeParm(ref oParms, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.SPECIALISATION_ID.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                }
                if (oCreateSnagGroup.snagGroupHeader.VENDOR_ID.HasValue)
                {
                    CSQLManager.MakeParm(ref oParms, "VENDOR_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupHeader.VENDOR_ID.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                }

                // Both the creator and the last editor are the current user from moBaton, each
                // stamped with the current time to the second in the Oracle date format.
                CSQLManager.MakeParm(ref oParms, "CREATED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                CSQLManager.MakeParm(ref oParms, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.SEC, false, CEnumerator.Utilities.CustomDateFormat.ORACLE), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                CSQLManager.MakeParm(ref oParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                CSQLManager.MakeParm(ref oParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.SEC, false, CEnumerator.Utilities.CustomDateFormat.ORACLE), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);

                // The header statement is always added first, ahead of the user rows that carry
                // its SNAG_GROUP_ID, and the list order is the order passed to ExecuteSQL.
                oCreateSnagGroupQry.Add(CSQLManager.GetSQL("SNAG_GROUP_HDR", oParms));

                // Each user list is optional, and a null or empty list adds no rows. For example,
                // 2 resolve users, no notification users and 1 closure user give 4 statements: the
                // header, 2 resolve rows and 1 closure row.
                if (oCreateSnagGroup.snagGroupResolveUsers != null && oCreateSnagGroup.snagGroupResolveUsers.Count > 0)
                {
                    for (int row = 0; row < oCreateSnagGroup.snagGroupResolveUsers.Count; row++)
                    {
                        // A fresh DataSet for each row keeps the previous row's parameters from
                        // carrying over.
                        oParms = new DataSet();
                        CSQLManager.MakeParm(ref oParms, "SNAG_GROUP_ID", CEnumerator.DBManager.DataTypes.NUMBER, iId.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                        // An entry without a USER_ID throws here, before ExecuteSQL is reached, so
                        // no statement from the batch is executed.
                        CSQLManager.MakeParm(ref oParms, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupResolveUsers[row].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                        oCreateSnagGroupQry.Add(CSQLManager.GetSQL("SNAG_GROUP_RESOLVE_USERS", oParms));
                    }
                }

                if (oCreateSnagGroup.snagGroupNotificationUsers != null && oCreateSnagGroup.snagGroupNotificationUsers.Count > 0)
                {
                    for (int row = 0; row < oCreateSnagGroup.snagGroupNotificationUsers.Count; row++)
                    {
                        oParms = new DataSet();
                        CSQLManager.MakeParm(ref oParms, "SNAG_GROUP_ID", CEnumerator.DBManager.DataTypes.NUMBER, iId.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                        // Same per-row pattern as the resolve users, writing into the notification
                        // user statement.
                        CSQLManager.MakeParm(ref oParms, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupNotificationUsers[row].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                        oCreateSnagGroupQry.Add(CSQLManager.GetSQL("SNAG_GROUP_NOTIFICATION_USERS", oParms));
                    }
                }

                if (oCreateSnagGroup.snagGroupClosureUsers != null && oCreateSnagGroup.snagGroupClosureUsers.Count > 0)
                {
                    for (int row = 0; row < oCreateSnagGroup.snagGroupClosureUsers.Count; row++)
                    {
                        oParms = new DataSet();
                        CSQLManager.MakeParm(ref oParms, "SNAG_GROUP_ID", CEnumerator.DBManager.DataTypes.NUMBER, iId.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                        // Same per-row pattern again, for the closure user statement.
                        CSQLManager.MakeParm(ref oParms, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, oCreateSnagGroup.snagGroupClosureUsers[row].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.WITHOUT_QUOTES);
                        oCreateSnagGroupQry.Add(CSQLManager.GetSQL("SNAG_GROUP_CLOSURE_USERS", oParms));
                    }
                }

                // The count is always at least 1 at this point, because the header statement is
                // added unconditionally.
                if (oCreateSnagGroupQry.Count > 0)
                {
                    // Any result other than SQL_SUCCESSFUL leaves the return code at failure, with
                    // no id written back and no log entry.
                    if (oDBManager.ExecuteSQL(oCreateSnagGroupQry) == CEnumerator.ReturnCode.SQL_SUCCESSFUL)
                    {
                        // The new id is written into the caller's header object, so the caller can
                        // read it after a successful call.
                        oCreateSnagGroup.snagGroupHeader.SNAG_GROUP_ID = iId;

                        CProjects oProjects = new CProjects(ref moBaton);
                        // The operation is logged against the order's ORDER_ID, with a text that
                        // includes the group name.
                        oProjects.LogOperation(CEnumerator.Project.Operations.SNAG_GROUP, CEnumerator.Objects.SNAG_GROUP, oCreateSnagGroup.snagGroupHeader.ORDER_ID.Value, 0, "Snag Group '" + oCreateSnagGroup.snagGroupHeader.GROUP_NAME.ToString() + "' has been created.");

                        enumReturnCode = CEnumerator.ReturnCode.SQL_SUCCESSFUL;
                    }
                }
            }
            catch (Exception oException)
            {
                // The exception text becomes the message argument, and the return code stays at
                // failure.
                oMessageArguments = new List<string>();
                oMessageArguments.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DEFECT_MANAGEMENT, EnumMessages.CATCH_EXCEPTION_FAILURE, oMessageArguments));
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early returns and the
                // exception path, and pairs with the entry diagnosis above.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FUNCTION_EXIT);
                oDiagnosis = null;
                oDBManager = null;
                oCreateSnagGroupQry = null;
                oTools = null;
                oMessageArguments = null;
            }

            // Reached after an exception or a finished attempt, and returns whichever code was
            // last set.
            return enumReturnCode;
        }
    }
}
