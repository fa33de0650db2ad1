/*
 * Checks the report operation log written through the gateway's CReports, and the bulk-operation
 * and log readers of a signed-in CUtility. Gateway calls carry their token in the request and
 * answer a ProcessResponse: ObjectInfo holds one entry per log written, and ProcessDetails holds
 * the status and errors. The written rows are then read straight from REPORT_OPERATION_LOG.
 * CUtility calls sign in first and read refusals from the session's baton.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Report;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;

namespace PelvaNix.Tests
{
    /// <summary>The operation log of reports, through the gateway as the host calls it.</summary>
    public class LogTests
    {
        /// <summary>
        /// Reads the log row written under a report id. SingleOrDefault answers null when there is
        /// none and throws when more than one row matches.
        /// </summary>
        private static DataRow LoggedRow(int iReportId)
        {
            CBaton oBaton = new CBaton();
            DataSet oRows = new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL
            {
                Query = "SELECT * FROM REPORT_OPERATION_LOG WHERE REPORT_ID = {0}", Parameter = new List<string> { iReportId.ToString() }
            } });
            return oRows.Tables[0].Rows.Cast<DataRow>().SingleOrDefault();
        }

        /// <summary>
        /// Writes one log through the gateway. The answered object is the new report id with the
        /// request's process id, and the row holds the request's values.
        /// </summary>
        [Fact]
        public void OperationLogReportWritesOneRowPerLogAndAnswersItsId()
        {
            ReportOperationLogRequest oRequest = new ReportOperationLogRequest
            {
                Token = TestSession.Open(9220),
                reportOperationLogs = new List<ReportOperationLog> { new ReportOperationLog
                {
                    PROCESS_ID = 7, OPERATION_TYPE = 3, OBJECT_ID = 922001, OBJECT_TYPE = 12, USER_NAME = "Report reader L",
                    LOG_TIME = "2026-12-01 10:15:00", DESCRIPTION = "Exported the register L", IP_ADDRESS = "10.0.0.9", REPORT_NAME = "Register L"
                } }
            };
            ProcessResponse oResponse = new GateWay.CReports().OperationLogReport(oRequest);

            // Single asserts one ObjectInfo for the one log. It echoes PROCESS_ID 7 and gives the
            // new REPORT_ID as ObjectId.
            ObjectInfo oLogged = Assert.Single(oResponse.ObjectInfo);
            Assert.Equal(7, oLogged.ProcessId);
            DataRow oRow = LoggedRow(oLogged.ObjectId);
            Assert.NotNull(oRow);
            Assert.Equal("Report reader L", oRow["USER_NAME"]);
            // OBJECT_ID was given as a number but is stored as text, so it is compared as the
            // string "922001".
            Assert.Equal("922001", oRow["OBJECT_ID"]);
            Assert.Equal("Register L", oRow["REPORT_NAME"]);
            // LOG_TIME is sent as text and read back as a DateTime, so the gateway stores it
            // parsed.
            Assert.Equal(new System.DateTime(2026, 12, 1, 10, 15, 0), oRow["LOG_TIME"]);
        }

        /// <summary>
        /// With a bad token nothing is written. With a valid one, the stored USER_NAME is taken
        /// from the user master for USER_ID 1 rather than the name in the request.
        /// </summary>
        [Fact]
        public void OperationLogNamesTheUserFromTheUserMasterAndRefusesABadToken()
        {
            ReportOperationLog oLog = new ReportOperationLog
            {
                PROCESS_ID = 1, OPERATION_TYPE = 3, OBJECT_ID = 922002, OBJECT_TYPE = 12, USER_ID = 1, USER_NAME = "Someone else",
                LOG_TIME = "2026-12-01 11:00:00", DESCRIPTION = "Printed", REPORT_NAME = "Register L2"
            };
            // The same log object is reused for both calls, so only the token differs between
            // them.
            ProcessResponse oRefused = new GateWay.CReports().OperationLogReport(new ReportOperationLogRequest { Token = "not-a-token", reportOperationLogs = new List<ReportOperationLog> { oLog } });
            // A refused call may leave ObjectInfo null, so it is treated as an empty list before
            // Assert.Empty.
            Assert.Empty(oRefused.ObjectInfo ?? new List<ObjectInfo>());

            ProcessResponse oResponse = new GateWay.CReports().OperationLogReport(new ReportOperationLogRequest { Token = TestSession.Open(9221), reportOperationLogs = new List<ReportOperationLog> { oLog } });
            // The request says "Someone else", but the row holds the user master's name for
            // USER_ID 1.
            Assert.Equal("Administrator", LoggedRow(Assert.Single(oResponse.ObjectInfo).ObjectId)["USER_NAME"]);
        }

        /// <summary>
        /// A batch whose second log has no process id stops there: the log before it is written, and the call reports a
        /// failure, not the success of the log before it.
        /// </summary>
        [Fact]
        public void OperationLogBatchStoppedByALogWithoutProcessIdReportsAFailure()
        {
            // A full log, written before the batch reaches the second one.
            ReportOperationLog oFirst = new ReportOperationLog { PROCESS_ID = 1, OPERATION_TYPE = 3, OBJECT_ID = 922201, OBJECT_TYPE = 12, USER_NAME = "Report reader M",
                LOG_TIME = "2026-12-02 10:00:00", DESCRIPTION = "Exported the register M", REPORT_NAME = "Register M" };
            // This log leaves PROCESS_ID unset, and that stops the batch.
            ReportOperationLog oSecond = new ReportOperationLog { OPERATION_TYPE = 3, OBJECT_ID = 922202, OBJECT_TYPE = 12, USER_NAME = "Report reader M",
                LOG_TIME = "2026-12-02 10:05:00", DESCRIPTION = "Printed the register M", REPORT_NAME = "Register M" };
            ProcessResponse oResponse = new GateWay.CReports().OperationLogReport(new ReportOperationLogRequest { Token = TestSession.Open(9222), reportOperationLogs = new List<ReportOperationLog> { oFirst, oSecond } });
            // Exactly one object is answered, and it is the first log, so processing stops at the
            // second log without undoing the first.
            Assert.Equal("Register M", LoggedRow(Assert.Single(oResponse.ObjectInfo).ObjectId)["REPORT_NAME"]);
            ProcessDetail oDetail = Assert.Single(oResponse.ProcessDetails);
            // The single process detail carries Failure and its errors, not the first log's
            // success.
            Assert.Equal((int)CEnumerator.ReturnCode.Failure, oDetail.ProcessStatus);
            Assert.NotEmpty(oDetail.Errors);
        }

        /// <summary>
        /// The same sign-in for tests that never read the baton.
        /// </summary>
        private static CUtility SignedIn(int iLoginId)
        {
            return SignedIn(iLoginId, out CBaton _);
        }

        /// <summary>
        /// Signs the login in and builds CUtility over that baton. The baton is returned through
        /// the out parameter so refusals can be read from it.
        /// </summary>
        private static CUtility SignedIn(int iLoginId, out CBaton oBaton)
        {
            oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(CEnumerator.ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return new CUtility(ref oBaton);
        }

        /// <summary>
        /// Takes two bulk-operation ids, records progress on the first, reads it back with its
        /// login, lists both, and has a progress row without an id refused.
        /// </summary>
        [Fact]
        public void BulkOperationsAreFollowedFromStartToProgressAndListed()
        {
            CUtility oUtility = SignedIn(15400, out CBaton oBaton);
            int iFirst = -1, iSecond = -1;
            // Both ids are for DOCUMENT, with the values 3 and 4 passed as they stand. Each call
            // fills its ref int, which starts at -1.
            Assert.Equal(CEnumerator.ReturnCode.Success, oUtility.GetBulkOperationIdentifier(CEnumerator.Objects.DOCUMENT, 3, ref iFirst));
            Assert.Equal(CEnumerator.ReturnCode.Success, oUtility.GetBulkOperationIdentifier(CEnumerator.Objects.DOCUMENT, 4, ref iSecond));
            // The progress schema comes from CUtility, and the row is filled by column name, so
            // column order does not matter here.
            DataSet oProgress = oUtility.GetSchemaBulkOperation();
            DataRow oRow = oProgress.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1; oRow["BULK_OPERATION_ID"] = iFirst; oRow["TOTAL_COUNT"] = 10; oRow["PROCESS_COUNT"] = 4; oRow["REMARKS"] = "4 of 10 done";
            oProgress.Tables["INPUT_MAIN"].Rows.Add(oRow);
            Assert.Equal(CEnumerator.ReturnCode.Success, oUtility.UpdateBulkOperation(oProgress));

            DataSet oDetails = null;
            Assert.Equal(CEnumerator.ReturnCode.Success, oUtility.GetBulkOperationDetails(iFirst, ref oDetails));
            // Compared as one array in the order of the names: total 10, processed 4, the remarks,
            // and the login that took the id.
            Assert.Equal(new object[] { 10, 4, "4 of 10 done", "ADMIN" },
                         new[] { "TOTAL_COUNT", "PROCESS_COUNT", "REMARKS", "LOGIN_NAME" }.Select(c => oDetails.Tables[0].Rows[0][c]).ToArray());
            DataSet oList = null;
            // The list takes a SQL-style condition text, built here from the two ids.
            Assert.Equal(CEnumerator.ReturnCode.Success, oUtility.GetBulkOperationList("BULK_OPERATION_ID IN (" + iFirst + ", " + iSecond + ")", ref oList));
            // The list answers the later id first, so the expected order is second, then first.
            Assert.Equal(new[] { iSecond, iFirst }, oList.Tables[0].Rows.Cast<DataRow>().Select(r => (int)r["BULK_OPERATION_ID"]));

            // A progress naming no bulk operation is refused with its message (the check's messages reach the baton).
            oProgress.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"] = System.DBNull.Value;
            // The same DataSet is reused with its one row's id set to DBNull. The update is
            // refused before anything is written.
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oUtility.UpdateBulkOperation(oProgress));
            Assert.Contains(oBaton.Messages, m => m.Message == "Column BULK_OPERATION_ID of input table INPUT_MAIN has no value in row 1.");
        }

        /// <summary>
        /// Seeds one master-operation log and one checklist-operation log, reads each back through
        /// CUtility, and has an object-type query that does not match refused.
        /// </summary>
        [Fact]
        public void OperationLogsOfAUserAndOfAChecklistAreReadBack()
        {
            CUtility oUtility = SignedIn(15401);
            // The log is seeded for USER_ID 1. The read below is by the ADMIN login and finds this
            // row.
            TestSession.Query("INSERT INTO MASTER_OPERATION_LOG (OPERATION_LOG_ID, OPERATION_TYPE, MASTER_ID, OBJECT_ID, USER_ID, LOG_TIME, DESCRIPTION) VALUES (15401, 1, 88, 15401, 1, '2099-01-01', 'Made user L') RETURNING OPERATION_LOG_ID");
            TestSession.Query("INSERT INTO CHECKLIST_OPERATION_LOG (OPERATION_LOG_ID, OPERATION_TYPE, CHECKLIST_ITEM_ID, OBJECT_TYPE, USER_ID, LOG_TIME, DESCRIPTION) VALUES (15401, 1, 5, 106, 1, getdate(), 'Checked item L') RETURNING OPERATION_LOG_ID");
            DataSet oLogs = null;
            // The null and the 1 are passed as they stand. Single asserts that only the seeded log
            // matches.
            Assert.Equal(CEnumerator.ReturnCode.Success, oUtility.GetUserOperationLogs("ADMIN", ref oLogs, null, 1));
            Assert.Equal("Made user L", oLogs.Tables[0].Rows.Cast<DataRow>().Single()["DESCRIPTION"]);

            // 106 matches the OBJECT_TYPE of the seeded checklist log, and the list names the log
            // ids to read.
            Assert.Equal(CEnumerator.ReturnCode.Success, oUtility.GetObjectLogDetails(106, 0, new List<int> { 15401 }, ref oLogs));
            Assert.Equal("Checked item L", oLogs.Tables["OBJECT_LOG_DETAILS"].Rows.Cast<DataRow>().Single()["DESCRIPTION"]);
            // The same log id with object type 5 is not answered as a success.
            Assert.NotEqual(CEnumerator.ReturnCode.Success, oUtility.GetObjectLogDetails(5, 0, new List<int> { 15401 }, ref oLogs));
        }

        /// <summary>
        /// A bulk-operation id with no record fails, and the reason is posted to the baton.
        /// </summary>
        [Fact]
        public void BulkOperationDetailsOfAnIdWithNoRecordAreRefused()
        {
            CUtility oUtility = SignedIn(15402, out CBaton oBaton);
            DataSet oDetails = null;
            Assert.Equal(CEnumerator.ReturnCode.Failure, oUtility.GetBulkOperationDetails(915402, ref oDetails));
            Assert.Contains(oBaton.Messages, m => m.Message == "The request failed: The bulk operation does not exist.");
        }
    }
}
