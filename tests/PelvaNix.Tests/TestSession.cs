using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;

// The tests share one database, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace PelvaNix.Tests
{
    /// <summary>
    /// Opens a session of the administrator as Login does once a licence seat is allotted (no licence ships): the
    /// LOGIN_DETAILS row and the token of GenerateToken. Each test class takes its own login ids.
    /// </summary>
    public static class TestSession
    {
        public static string Open(int iLoginId)
        {
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
            {
                Query = "INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES ({0}, {1}, {2}, {3}, {4})",
                Parameter = new List<string> { iLoginId.ToString(), "ADMIN", "127.0.0.1", "tests", "1" }
            } });
            return new CAccessControl(ref oBaton).GenerateToken("1", iLoginId.ToString(), "ADMIN", "127.0.0.1", "");
        }
    }
}
