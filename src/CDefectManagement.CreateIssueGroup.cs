/*
 * Creates an issue group as one batch of SQL: a header row plus one row for each resolve,
 * notification and closure user, all keyed by a single new id. The request is null-checked and
 * passed to ValidateCreateIssueGroup before any id is fetched. Each row is built as a parameter
 * DataSet and turned into SQL text by CSQLManager.GetSQL, and the whole list goes to
 * CDBManager.ExecuteSQL in one call. Only when that call succeeds is the new id written back into
 * the request header and a project operation logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using static Wrench_Shared.CEnumerator;
using System.Data.SqlClient;
using Newtonsoft.Json;

namespace PelvaNix {
	public partial class CDefectManagement {
        public ReturnCode CreateIssueGroup(Wrench_DataContract.DefectManagement.IssueGroup oCreateIssueGroup) {
            // Only the success path changes this value, so early returns, exceptions and a failed
            // execution all yield UNKNOWN_FAILURE.
            ReturnCode oReturn = ReturnCode.UNKNOWN_FAILURE;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oErrors = null;
            List<string> oSQLs = null;
            CTools oTools = null;
            int NewId = -1;
            DataSet odsInput = null;
            try {
                // Pairs with the END call in the finally block, which also runs on the early
                // returns below.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.BEGIN);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // if request is null, report an error.
                if (oCreateIssueGroup == null) {
                    // A null request is reported through moBaton.Messages before any id is fetched
                    // or SQL is built.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DEFECT_MANAGEMENT, (int)DefectManagement.MessageIds.REQUEST_OBJECT_NULL), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.UNKNOWN_FAILURE, null);
                    return oReturn;
                }
                // then validate the request.
                if (ValidateCreateIssueGroup(oCreateIssueGroup) != ReturnCode.True) {
                    // This method adds no message of its own when validation fails.
                    return oReturn;
                }
                // if it validates, then perform the insert process.
                oSQLs = new List<string>();
                // Fetched only after validation, so rejected requests never reach GetNextId. The
                // same NewId goes into the header and every child row, which links them.
                NewId = GetNextId(DefectManagement.Identifiers.ISSUE_GROUP_ID);
                // first the inserts to the header.
                odsInput = new DataSet();
                CSQLManager.MakeParm(ref odsInput, "ISSUE_GROUP_ID", DBManager.DataTypes.INT, NewId.ToString(), DBManager.DBOperators.EQUAL);
                // ORDER_ID and GROUP_NAME are always added. If ORDER_ID has no value, .Value
                // throws, and the catch block reports the exception message.
                CSQLManager.MakeParm(ref odsInput, "ORDER_ID", DBManager.DataTypes.INT, oCreateIssueGroup.issueGroupHeader.ORDER_ID.Value.ToString(), DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref odsInput, "GROUP_NAME", DBManager.DataTypes.STRING, oCreateIssueGroup.issueGroupHeader.GROUP_NAME.ToString(), DBManager.DBOperators.EQUAL);
                // The optional columns from here to VENDOR_ID get a parameter only when they hold
                // a value. A null field adds nothing to the DataSet.
                if (oCreateIssueGroup.issueGroupHeader.ORD_AREA_ID.HasValue) {
                    CSQLManager.MakeParm(ref odsInput, "ORD_AREA_ID", DBManager.DataTypes.INT, oCreateIssueGroup.issueGroupHeader.ORD_AREA_ID.Value.ToString(), DBManager.DBOperators.EQUAL);
                }
                if (oCreateIssueGroup.issueGroupHeader.ORIGIN_ID.HasValue) {
                    CSQLManager.MakeParm(ref odsInput, "ORIGIN_ID", DBManager.DataTypes.INT, oCreateIssueGroup.issueGroupHeader.ORIGIN_ID.Value.ToString(), DBManager.DBOperators.EQUAL);
                }
                if (oCreateIssueGroup.issueGroupHeader.APPROVER.HasValue) {
                    // ToString is called on the nullable itself, which gives the same digits as
                    // the other fields once HasValue is true.
                    CSQLManager.MakeParm(ref odsInput, "APPROVER", DBManager.DataTypes.INT, oCreateIssueGroup.issueGroupHeader.APPROVER.ToString(), DBManager.DBOperators.EQUAL);
                }
                if (oCreateIssueGroup.issueGroupHeader.SPECIALISATION_ID.HasValue) {
                    CSQLManager.MakeParm(ref odsInput, "SPECIALISATION_ID", DBManager.DataTypes.INT, oCreateIssueGroup.issueGroupHeader.SPECIALISATION_ID.Value.ToString(), DBManager.DBOperators.EQUAL);
                }
                if (oCreateIssueGroup.issueGroupHeader.VENDOR_ID.HasValue) {
                    CSQLManager.MakeParm(ref odsInput, "VENDOR_ID", DBManager.DataTypes.INT, oCreateIssueGroup.issueGroupHeader.VENDOR_ID.Value.ToString(), DBManager.DBOperators.EQUAL);
                }
                CSQLManager.MakeParm(ref odsInput, "CREATED_BY", DBManager.DataTypes.INT, moBaton.iUserId.ToString(), DBManager.DBOperators.EQUAL);
                // CREATED_ON and LAST_EDITED_ON come from two separate GetDate calls at minute
                // accuracy, so a new group starts with its created and edited stamps matching its
                // user.
                CSQLManager.MakeParm(ref odsInput, "CREATED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate(TimeAccuracy.MINUTE), DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref odsInput, "LAST_EDITED_BY", DBManager.DataTypes.INT, moBaton.iUserId.ToString(), DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref odsInput, "LAST_EDITED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate(TimeAccuracy.MINUTE), DBManager.DBOperators.EQUAL);
                // The header statement goes into the list first, ahead of every child row that
                // refers to its id.
                oSQLs.Add(CSQLManager.GetSQL("ISSUE_GROUP_HDR", odsInput));
                // next up, make the input and inputs for the users.
                if (oCreateIssueGroup.issueGroupResolveUsers != null && oCreateIssueGroup.issueGroupResolveUsers.Count > 0) {
                    for (int x = 0; x < oCreateIssueGroup.issueGroupResolveUsers.Count; x++) {
                        // A fresh DataSet for each row keeps the previous user's parameters out of
                        // this statement. For example, three resolve users give three separate
                        // statements.
                        odsInput = new DataSet();
                        CSQLManager.MakeParm(ref odsInput, "ISSUE_GROUP_ID", DBManager.DataTypes.INT, NewId.ToString(), DBManager.DBOperators.EQUAL);
                        // A user entry with no USER_ID makes .Value throw. The exception stops the
                        // whole create before anything is executed.
                        CSQLManager.MakeParm(ref odsInput, "USER_ID", DBManager.DataTypes.INT, oCreateIssueGroup.issueGroupResolveUsers[x].USER_ID.Value.ToString(), DBManager.DBOperators.EQUAL);
                        oSQLs.Add(CSQLManager.GetSQL("ISSUE_GROUP_RESOLVE_USERS", odsInput));
                    }
                }
                // Notification users follow the same pattern as resolve users but target a
                // different table. A null or empty list adds no statements.
                if (oCreateIssueGroup.issueGroupNotificationUsers != null && oCreateIssueGroup.issueGroupNotificationUsers.Count > 0) {
                    for (int x = 0; x < oCreateIssueGroup.issueGroupNotificationUsers.Count; x++) {
                        odsInput = new DataSet();
                        CSQLManager.MakeParm(ref odsInput, "ISSUE_GROUP_ID", DBManager.DataTypes.INT, NewId.ToString(), DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsInput, "USER_ID", DBManager.DataTypes.INT, oCreateIssueGroup.issueGroupNotificationUsers[x].USER_ID.Value.ToString(), DBManager.DBOperators.EQUAL);
                        oSQLs.Add(CSQLManager.GetSQL("ISSUE_GROUP_NOTIFICATION_USERS", odsInput));
                    }
                }
                // Closure users are handled the same way. All three user lists are optional.
                if (oCreateIssueGroup.issueGroupClosureUsers != null && oCreateIssueGroup.issueGroupClosureUsers.Count > 0) {
                    for (int x = 0; x < oCreateIssueGroup.issueGroupClosureUsers.Count; x++) {
                        odsInput = new DataSet();
                        CSQLManager.MakeParm(ref odsInput, "ISSUE_GROUP_ID", DBManager.DataTypes.INT, NewId.ToString(), DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsInput, "USER_ID", DBManager.DataTypes.INT, oCreateIssueGroup.issueGroupClosureUsers[x].USER_ID.Value.ToString(), DBManager.DBOperators.EQUAL);
                        oSQLs.Add(CSQLManager.GetSQL("ISSUE_GROUP_CLOSURE_USERS", odsInput));
                    }
                }
                // The header statement means the count is always at least one here. Any result
                // other than SUCCESSFULLY_COMPLETED leaves oReturn as UNKNOWN_FAILURE, and this
                // method adds no message for it.
                if (oSQLs.Count > 0 && oDBManager.ExecuteSQL(oSQLs) == ReturnCode.SUCCESSFULLY_COMPLETED) {
                    // The caller's request object carries the new id back, but only after a
                    // successful execution.
                    oCreateIssueGroup.issueGroupHeader.ISSUE_GROUP_ID = NewId;
                    CProjects oProject = new CProjects(ref moBaton);
                    // Logged against the order as Objects.TASK, passing 0 as the fourth argument,
                    // with the group name in the text.
                    oProject.LogOperation(Project.Operations.DEFECT_MGMT_ISSUE_GROUP_CREATED, Objects.TASK, oCreateIssueGroup.issueGroupHeader.ORDER_ID.Value, 0, "Issue Group '" + oCreateIssueGroup.issueGroupHeader.GROUP_NAME.ToString() + "' has been created.");
                    oReturn = ReturnCode.SUCCESSFULLY_COMPLETED;
                }
            }
            catch (Exception ex) {
                // The exception text is passed in a list so the message template can include it.
                oErrors = new List<string>();
                oErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DEFECT_MANAGEMENT, (int)DefectManagement.MessageIds.CREATE_ISSUE_GROUP_EXCEPTION, oErrors), "", -1, -1, "", 1, null, MessageType.ERROR, null, ReturnCode.UNKNOWN_FAILURE, null);
            }
            finally {
                // Runs on every exit path, including the early returns, so the diagnostic END
                // always matches the BEGIN.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                oSQLs = null;
                oTools = null;
                oErrors = null;
            }
            return oReturn;
        }
    }
}
