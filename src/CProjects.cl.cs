/*
 * Builds and returns an empty DataSet whose tables describe the expected input for managing areas
 * and their resources: an INPUT_MAIN table, plus tables for adding, updating and removing areas
 * and for adding and removing area resources. CTools.AddInputDataColumn creates the columns, and
 * entry and exit calls on CDiagnostics bracket the work. Both helpers are built over the same
 * moBaton field. The result holds no rows, so callers fill it.
 */
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region variable
        #endregion


        /// <summary>
        /// Returns a schema only, with six tables that each start with a PROCESS_ID column added
        /// through the one-argument form.
        /// </summary>
        public DataSet GetSchemaManageArea()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDS = null;
            DataTable oDT = null;
            CTools oTool = new CTools(ref moBaton);

            try
            {
                // This pairs with the EXIT call in finally, so EXIT still runs when building a
                // table throws.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                oDS = new DataSet();
                oDT = new DataTable();
                oDT.TableName = "INPUT_MAIN";
                oTool.AddInputDataColumn(ref oDT, "PROCESS_ID");
                oTool.AddInputDataColumn(ref oDT, "ORDER_ID");

                // The DataSet keeps this table, so oDT can be pointed at a fresh DataTable next
                // without touching tables already added.
                oDS.Tables.Add(oDT);

                oDT = new DataTable();
                oDT.TableName = "ADD_AREA";
                oTool.AddInputDataColumn(ref oDT, "PROCESS_ID");
                oTool.AddInputDataColumn(ref oDT, "SL_NO", CEnumerator.DBManager.DataTypes.STRING, true);
                oTool.AddInputDataColumn(ref oDT, "AREA_CODE", CEnumerator.DBManager.DataTypes.STRING1);
                oTool.AddInputDataColumn(ref oDT, "AREA_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING1);
                oTool.AddInputDataColumn(ref oDT, "FILTER_TASK_RES_AREA", CEnumerator.DBManager.DataTypes.STRING, true);
                oTool.AddInputDataColumn(ref oDT, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oTool.AddInputDataColumn(ref oDT, "PARENT_ORD_AREA_ID", CEnumerator.DBManager.DataTypes.STRING, true);
                oTool.AddInputDataColumn(ref oDT, "WEIGHTAGE", CEnumerator.DBManager.DataTypes.NUMERIC, true);
                oDS.Tables.Add(oDT);

                oDT = new DataTable();
                oDT.TableName = "UPDATE_AREA";
                oTool.AddInputDataColumn(ref oDT, "PROCESS_ID");
                oTool.AddInputDataColumn(ref oDT, "SL_NO", CEnumerator.DBManager.DataTypes.STRING, true);
                oTool.AddInputDataColumn(ref oDT, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTool.AddInputDataColumn(ref oDT, "AREA_CODE", CEnumerator.DBManager.DataTypes.STRING1, true);
                oTool.AddInputDataColumn(ref oDT, "AREA_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING1, true);
                oTool.AddInputDataColumn(ref oDT, "FILTER_TASK_RES_AREA", CEnumerator.DBManager.DataTypes.STRING, true);
                oTool.AddInputDataColumn(ref oDT, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.STRING1, true);
                oTool.AddInputDataColumn(ref oDT, "WEIGHTAGE", CEnumerator.DBManager.DataTypes.NUMERIC, true);
                oTool.AddInputDataColumn(ref oDT, "EXTEND_TO_CHILD", CEnumerator.DBManager.DataTypes.STRING, true);
                oDS.Tables.Add(oDT);

                oDT = new DataTable();
                oDT.TableName = "REMOVE_AREA";
                oTool.AddInputDataColumn(ref oDT, "PROCESS_ID");
                oTool.AddInputDataColumn(ref oDT, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTool.AddInputDataColumn(ref oDT, "DELETE_SUB_AREA", CEnumerator.DBManager.DataTypes.STRING, true);
                oDS.Tables.Add(oDT);


                oDT = new DataTable();
                oDT.TableName = "ADD_AREA_RESOURCES";
                oTool.AddInputDataColumn(ref oDT, "PROCESS_ID");
                oTool.AddInputDataColumn(ref oDT, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTool.AddInputDataColumn(ref oDT, "USER_GROUP_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTool.AddInputDataColumn(ref oDT, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING1);
                oTool.AddInputDataColumn(ref oDT, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.STRING, false, false, "0");

                oDS.Tables.Add(oDT);

                oDT = new DataTable();
                oDT.TableName = "REMOVE_AREA_RESOURCES";
                oTool.AddInputDataColumn(ref oDT, "PROCESS_ID");
                // ORD_AREA_ID and USER_GROUP_ID use the one-argument form here, like PROCESS_ID.
                // ADD_AREA_RESOURCES adds them with an explicit Integer type.
                oTool.AddInputDataColumn(ref oDT, "ORD_AREA_ID");
                oTool.AddInputDataColumn(ref oDT, "USER_GROUP_ID");
                oTool.AddInputDataColumn(ref oDT, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING1);
                oTool.AddInputDataColumn(ref oDT, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.STRING, false, false, "0");
                oDS.Tables.Add(oDT);

                // Keys are set after all tables exist and are looked up by name, so renaming a
                // table or column above must be mirrored here. An ADO.NET primary key column
                // rejects nulls and duplicates, so a second INPUT_MAIN row with the same
                // PROCESS_ID is refused.
                oDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                // ADD_AREA is keyed by AREA_CODE rather than PROCESS_ID. Several rows may share
                // one PROCESS_ID, but adding a second row with AREA_CODE "A1" throws a
                // ConstraintException.
                oDS.Tables["ADD_AREA"].PrimaryKey = new DataColumn[] { oDS.Tables["ADD_AREA"].Columns["AREA_CODE"] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);

                oDiag = null;
                oDT = null;

            }
            // This is reached only if nothing escaped the try block. Otherwise the exception
            // propagates after finally runs and no DataSet is returned.
            return oDS;
        }


    }
}
