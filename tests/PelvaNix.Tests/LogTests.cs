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
    /// <summary>Job 4: the operation log of reports, through the gateway as the host calls it.</summary>
    public class LogTests
    {
        private static DataRow LoggedRow(int iReportId)
        {
            CBaton oBaton = new CBaton();
            DataSet oRows = new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL
            {
                Query = "SELECT * FROM REPORT_OPERATION_LOG WHERE REPORT_ID = {0}", Parameter = new List<string> { iReportId.ToString() }
            } });
            return oRows.Tables[0].Rows.Cast<DataRow>().SingleOrDefault();
        }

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

            ObjectInfo oLogged = Assert.Single(oResponse.ObjectInfo);
            Assert.Equal(7, oLogged.ProcessId);
            DataRow oRow = LoggedRow(oLogged.ObjectId);
            Assert.NotNull(oRow);
            Assert.Equal("Report reader L", oRow["USER_NAME"]);
            Assert.Equal("922001", oRow["OBJECT_ID"]);
            Assert.Equal("Register L", oRow["REPORT_NAME"]);
            Assert.Equal(new System.DateTime(2026, 12, 1, 10, 15, 0), oRow["LOG_TIME"]);
        }

        [Fact]
        public void OperationLogNamesTheUserFromTheUserMasterAndRefusesABadToken()
        {
            ReportOperationLog oLog = new ReportOperationLog
            {
                PROCESS_ID = 1, OPERATION_TYPE = 3, OBJECT_ID = 922002, OBJECT_TYPE = 12, USER_ID = 1, USER_NAME = "Someone else",
                LOG_TIME = "2026-12-01 11:00:00", DESCRIPTION = "Printed", REPORT_NAME = "Register L2"
            };
            ProcessResponse oRefused = new GateWay.CReports().OperationLogReport(new ReportOperationLogRequest { Token = "not-a-token", reportOperationLogs = new List<ReportOperationLog> { oLog } });
            Assert.Empty(oRefused.ObjectInfo ?? new List<ObjectInfo>());

            ProcessResponse oResponse = new GateWay.CReports().OperationLogReport(new ReportOperationLogRequest { Token = TestSession.Open(9221), reportOperationLogs = new List<ReportOperationLog> { oLog } });
            Assert.Equal("Administrator", LoggedRow(Assert.Single(oResponse.ObjectInfo).ObjectId)["USER_NAME"]);
        }
    }
}
