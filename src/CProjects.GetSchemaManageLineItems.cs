/*
 * Builds and returns an empty DataSet that describes the input tables for managing order line
 * items: a main table with PROCESS_ID as its primary key, plus one table for each operation (add,
 * update, remove, link and detach documents, accept, regret, open). Each table is created in turn,
 * given its columns through CTools.AddInputDataColumn and added to the DataSet. No rows are added,
 * so the caller fills it. Diagnostics calls wrap the work in a try/finally.
 */
using System;
using System.Data;
using CEnumerator = Wrench_Shared.CEnumerator;
using Wrench_Utilities;

namespace PelvaNix
{
  public partial class CProjects
  {
    /// <summary>
    /// This method is used to get the schema for manage line item method
    /// </summary>
    public DataSet GetSchemaManageLineItems()
    {
      // Variable Declaration
      Wrench_Utilities.CDiagnostics oDiagnostics;
      // CTools and CDiagnostics both receive this.moBaton by reference, so they work on the same
      // instance state as this class.
      Wrench_Utilities.CTools oTools;
      DataSet oSchema;
      // This one variable is reused for every table. Each table must be added to oSchema before
      // the variable is given a new DataTable.
      DataTable dtNew;

      // Start Diagnostics
      oDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);

      // Setting default values
      oSchema = null;
      // If an exception is thrown, control never reaches the return, so this null is never handed
      // to a caller.
      dtNew = null;

      // Code Execution
      try
      {
        // This call is inside the try, so the OutMethod call in finally still runs if it throws.
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InMethod);

        // Object Instantiation
        oTools = new CTools(ref this.moBaton);
        oSchema = new DataSet();

        // INPUT_MAIN
        dtNew = new DataTable();
        dtNew.TableName = "INPUT_MAIN";

        // Once all tables are added, PROCESS_ID is made the primary key of INPUT_MAIN. After that
        // the table rejects two rows with the same PROCESS_ID.
        oTools.AddInputDataColumn(ref dtNew, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oSchema.Tables.Add(dtNew);

        // ADD_LINE_ITEMS
        dtNew = new DataTable();
        // Every operation table has a PROCESS_ID column. No DataRelation links these tables to
        // INPUT_MAIN, so callers must match the values themselves.
        dtNew.TableName = "ADD_LINE_ITEMS";


        oTools.AddInputDataColumn(ref dtNew, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        // OBJECT_ID passes true as the fourth argument, while PROCESS_ID and OBJECT_TYPE pass
        // false. The meaning of that flag depends on AddInputDataColumn.
        oTools.AddInputDataColumn(ref dtNew, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
        oTools.AddInputDataColumn(ref dtNew, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, true, false);
        oTools.AddInputDataColumn(ref dtNew, "UOM", CEnumerator.DBManager.DataTypes.String, true, false);
        oTools.AddInputDataColumn(ref dtNew, "CUSTOMER_PART_NUMBER", CEnumerator.DBManager.DataTypes.String, true, false);
        oTools.AddInputDataColumn(ref dtNew, "QUANTITY", CEnumerator.DBManager.DataTypes.Integer, true, false);
        oTools.AddInputDataColumn(ref dtNew, "RESPONSE_DATE", CEnumerator.DBManager.DataTypes.Date, true, false);
        oTools.AddInputDataColumn(ref dtNew, "REQUIRED_DELIVERY_DATE", CEnumerator.DBManager.DataTypes.Date, true, false);
        oTools.AddInputDataColumn(ref dtNew, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.String, true, false);
        oTools.AddInputDataColumn(ref dtNew, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.Date, true, false);
        oSchema.Tables.Add(dtNew);

        // UPDATE_LINE_ITEMS
        dtNew = new DataTable();
        // Update rows find an existing item by ORD_LINE_ITEM_ID, where add rows use OBJECT_ID and
        // OBJECT_TYPE.
        dtNew.TableName = "UPDATE_LINE_ITEMS";

        oTools.AddInputDataColumn(ref dtNew, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "ORD_LINE_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "CUSTOMER_PART_NUMBER", CEnumerator.DBManager.DataTypes.String, true, false);
        // QUANTITY and the date columns below are declared as String here, while ADD_LINE_ITEMS
        // declares them as Integer and Date. Values for the same field are therefore typed
        // differently in the two tables.
        oTools.AddInputDataColumn(ref dtNew, "QUANTITY", CEnumerator.DBManager.DataTypes.String, true, false);
        oTools.AddInputDataColumn(ref dtNew, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, true, false);
        oTools.AddInputDataColumn(ref dtNew, "UOM", CEnumerator.DBManager.DataTypes.String, true, false);
        oTools.AddInputDataColumn(ref dtNew, "RESPONSE_DATE", CEnumerator.DBManager.DataTypes.String, true, false);
        oTools.AddInputDataColumn(ref dtNew, "REQUIRED_DELIVERY_DATE", CEnumerator.DBManager.DataTypes.String, true, false);
        oTools.AddInputDataColumn(ref dtNew, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.String, true, false);
        oTools.AddInputDataColumn(ref dtNew, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.String, true, false);

        oSchema.Tables.Add(dtNew);

        // REMOVE_LINE_ITEMS
        dtNew = new DataTable();
        dtNew.TableName = "REMOVE_LINE_ITEMS";

        oTools.AddInputDataColumn(ref dtNew, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "ORD_LINE_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);

        oSchema.Tables.Add(dtNew);

        // LINK_LINE_ITEMS_DOCS
        dtNew = new DataTable();
        // LINK_LINE_ITEMS_DOCS and DETACH_LINE_ITEMS_DOCS have the same three columns. They differ
        // only by table name, so the name is what tells the operations apart.
        dtNew.TableName = "LINK_LINE_ITEMS_DOCS";

        oTools.AddInputDataColumn(ref dtNew, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "ORD_LINE_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);

        oSchema.Tables.Add(dtNew);

        // DETACH_LINE_ITEMS_DOCS
        dtNew = new DataTable();
        dtNew.TableName = "DETACH_LINE_ITEMS_DOCS";

        oTools.AddInputDataColumn(ref dtNew, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "ORD_LINE_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);

        oSchema.Tables.Add(dtNew);

        // ACCEPT_LINE_ITEMS
        dtNew = new DataTable();
        // ACCEPT, REGRET, OPEN and REMOVE all hold only PROCESS_ID and ORD_LINE_ITEM_ID, one row
        // per line item.
        dtNew.TableName = "ACCEPT_LINE_ITEMS";

        oTools.AddInputDataColumn(ref dtNew, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "ORD_LINE_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);

        oSchema.Tables.Add(dtNew);

        // REGRET_LINE_ITEMS
        dtNew = new DataTable();
        dtNew.TableName = "REGRET_LINE_ITEMS";

        oTools.AddInputDataColumn(ref dtNew, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "ORD_LINE_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);

        oSchema.Tables.Add(dtNew);

        // OPEN_LINE_ITEMS
        dtNew = new DataTable();
        dtNew.TableName = "OPEN_LINE_ITEMS";

        oTools.AddInputDataColumn(ref dtNew, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
        oTools.AddInputDataColumn(ref dtNew, "ORD_LINE_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);

        // This is the last table added. The primary key is set on INPUT_MAIN only after this,
        // while that table is still empty.
        oSchema.Tables.Add(dtNew);


        // Setting primary key to "INPUT_MAIN"
        oSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
      }
      finally
      {
        // Ending Diagnostics
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OutMethod);

        // Releasing object
        oDiagnostics = null;
        // Clearing the local variable does not affect the tables, because oSchema still holds
        // them.
        dtNew = null;
      }

      // This is reached only when the try block finishes. The caller gets nine tables, and only
      // INPUT_MAIN has a primary key.
      return oSchema;
    }
  }
}
