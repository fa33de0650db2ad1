/*
 * Checks the runtime layer that every business call sits on, against a live database. The SQL bank
 * returns query templates with {0} placeholders. GetSQL fills those placeholders as text, and
 * CDBManager.GetData binds them as parameters instead. Bank entries and messages that are missing
 * still name their module and number. A tinyint column keeps its type and its place in the result.
 * A transaction begun on a CDBManager is shared through its CBaton until it is rolled back.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Xunit;
using DBManager = Wrench_Shared.CEnumerator.DBManager;
using Modules = Wrench_Shared.CEnumerator.Modules;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>The rules of the core runtime that every job rests on: the banks, parameters and transactions.</summary>
    public class CoreRuntimeTests
    {
        [Fact]
        public void BankQueryFillsPlaceholdersAsGivenOrBindsThemAsParameters()
        {
            // Entry 7 of the BizLogic bank serves as the template. Left unfilled it still holds
            // {0}. Given a list, GetSQL splices the text in exactly as written, quotes included.
            string sTemplate = CSQLManager.GetSQL(Modules.BizLogic, 7);
            Assert.Contains("{0}", sTemplate);
            Assert.Contains("'ADMIN'", CSQLManager.GetSQL(Modules.BizLogic, 7, new List<string> { "'ADMIN'" }));

            CBaton oBaton = new CBaton();
            CDBManager oDBManager = new CDBManager(ref oBaton);
            // Passed to GetData through Parameter, the same {0} is bound as a value rather than
            // spliced, and the lookup still finds the administrator row.
            DataSet oFound = oDBManager.GetData(new List<SQL> { new SQL { Query = sTemplate, Parameter = new List<string> { "admin" } } }, false);
            Assert.Equal("Administrator", oFound.Tables[0].Rows[0]["USER_NAME"].ToString());

            // The quote-breaking text is bound whole as one value, so it matches no login and the
            // table comes back empty instead of holding every row.
            DataSet oInjected = oDBManager.GetData(new List<SQL> { new SQL { Query = sTemplate, Parameter = new List<string> { "x' OR '1'='1" } } }, false);
            Assert.Empty(oInjected.Tables[0].Rows);
        }

        [Fact]
        public void QueryMissingFromTheBankNamesModuleAndNumber()
        {
            // An unknown number raises NucleusException. Its message carries the number and the
            // module, and the module is compared in lower case so its casing in the text does not
            // matter.
            NucleusException oError = Assert.Throws<NucleusException>(() => CSQLManager.GetSQL(Modules.BizLogic, 987654));
            Assert.Contains("987654", oError.Message);
            Assert.Contains("bizlogic", oError.Message.ToLowerInvariant());
        }

        [Fact]
        public void MessageWithNoTextNamesModuleAndNumberAndCarriesItsArguments()
        {
            // For a message number with no text, GetMessage returns text instead of throwing. That
            // text names module and number and carries the given argument.
            string sMessage = CMsgManager.GetMessage(Modules.BizLogic, 987654, new List<string> { "PROJECT-7" });
            Assert.Contains("987654", sMessage);
            Assert.Contains("bizlogic", sMessage.ToLowerInvariant());
            Assert.Contains("PROJECT-7", sMessage);
        }

        [Fact]
        public void TinyIntColumnIsReadAsAByteInItsPlace()
        {
            CBaton oBaton = new CBaton();
            CDBManager oDBManager = new CDBManager(ref oBaton);
            // The insert and the read run inside a transaction that is rolled back, so row 67080
            // never outlives the test.
            Assert.Equal(ReturnCode.Success, oDBManager.DBTransaction(DBManager.DBTransactionCode.Begin));
            Assert.Equal(ReturnCode.Success, oDBManager.ExecuteSQL(new List<SQL> { new SQL { Query = "INSERT INTO RISK_ACTION_NOTIFICATION (RISK_ACTION_ID, NOTIFY_USER_ID, NOTIFICATION_TYPE) VALUES (67080, 1, 2)", Parameter = new List<string>() } }));
            DataTable oFound = oDBManager.GetData(new List<SQL> { new SQL { Query = "SELECT NOTIFY_USER_ID, NOTIFICATION_TYPE, RISK_ACTION_ID FROM RISK_ACTION_NOTIFICATION WHERE RISK_ACTION_ID = {0}", Parameter = new List<string> { "67080" } } }).Tables[0];
            Assert.Equal(ReturnCode.Success, oDBManager.DBTransaction(DBManager.DBTransactionCode.Rollback));

            Assert.Equal(new[] { "NOTIFY_USER_ID", "NOTIFICATION_TYPE", "RISK_ACTION_ID" }, oFound.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Field<byte> throws on a type mismatch, so this proves the column arrives as a byte.
            // The assertion above shows the columns keep the order of the SELECT list.
            Assert.Equal((byte)2, oFound.Rows[0].Field<byte>("NOTIFICATION_TYPE"));
            Assert.Equal(67080, oFound.Rows[0].Field<int>("RISK_ACTION_ID"));
        }

        [Fact]
        public void RolledBackTransactionLeavesTheDatabaseAsItWas()
        {
            CBaton oBaton = new CBaton();
            CDBManager oWriter = new CDBManager(ref oBaton);
            int iBefore = oWriter.GetRowCount("USER_MSTR", "USER_ID");

            Assert.Equal(ReturnCode.Success, oWriter.DBTransaction(DBManager.DBTransactionCode.Begin));
            DataSet oParms = new DataSet();
            CSQLManager.MakeParm(ref oParms, "LOGIN_NAME", DBManager.DataTypes.String, "ROLLED.BACK");
            CSQLManager.MakeParm(ref oParms, "USER_NAME", DBManager.DataTypes.String, "Rolled back");
            Assert.Equal(ReturnCode.Success, oWriter.ExecuteSQL(CSQLManager.GetSQL("USER_MSTR", oParms)));
            // A second CDBManager on the same baton counts the uncommitted row, so the open
            // transaction travels with the baton, not with the manager.
            Assert.Equal(iBefore + 1, new CDBManager(ref oBaton).GetRowCount("USER_MSTR", "USER_ID"));
            Assert.Equal(ReturnCode.Success, oWriter.DBTransaction(DBManager.DBTransactionCode.Rollback));

            Assert.Equal(iBefore, oWriter.GetRowCount("USER_MSTR", "USER_ID"));
        }
    }
}
