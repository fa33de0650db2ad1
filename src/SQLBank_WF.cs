using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Workflow preference look-ups that CProjects.GetProductLineFromPrefsMemory.cs runs on a connection of its own (it is made without a baton).
    /// </summary>
    public class SQLBank_WF
    {
        #region Private Members

        private CBaton moBaton = new CBaton();

        #endregion

        #region Methods

        /// <summary>
        /// The order line items (ORD_LINE_ITEM_ID) in the scope of the given product lines for a preference mode
        /// (1 or 8); an empty table when there are none.
        /// </summary>
        /// <param name="lsProductLineIds">Product line ids.</param>
        /// <param name="iMode">MODE_CODE of the preference.</param>
        public DataTable GetProductLineScope(List<string> lsProductLineIds, int iMode)
        {
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<SQL> oSQLs = new List<SQL>();
            oSQLs.Add(new SQL
            {
                Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WF, 1),
                Parameter = new List<string> { string.Join(",", lsProductLineIds), iMode.ToString() },
                TableName = "PRODUCT_LINE_SCOPE"
            });
            DataSet oDs = oDBManager.GetData(oSQLs, false);
            return oDs != null && oDs.Tables.Count > 0 ? oDs.Tables[0] : new DataTable();
        }

        #endregion
    }
}
