/*
 * Defines and checks the input tables for a project's manage-system request. GetSchemaManageSystem
 * returns an empty DataSet with eight named tables: INPUT_MAIN, then an add, update and remove
 * table for systems, and add and remove tables for system resources and system vendors. Their
 * columns are defined through CTools.AddInputDataColumn. ValidateDataManageSystem takes a filled
 * DataSet and passes each of the same eight table names, with a column list and a key column list,
 * to CTools.ValidateInputDataTable. It gathers the resulting messages in a local list and appends
 * them to moBaton.Messages at the end. Both methods bracket their work with CDiagnostics Start and
 * End calls on the shared moBaton.
 */
using System;
using System.Data;
using System.Collections.Generic;

using System.Data.SqlClient;

using Wrench_Shared;
using Wrench_DataContract;

using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using System.Resources;
using System.Data.OleDb;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region methods which derive InputData

        /// <summary>
        /// Builds the eight tables in a fixed order and returns them in one DataSet. There is no
        /// catch, so any exception from column creation or Tables.Add reaches the caller after the
        /// finally block has run.
        /// </summary>
        public DataSet GetSchemaManageSystem()
        {
            // Created before the try so that the finally block can always report the End trigger,
            // even when an early step throws.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet oDsReturn = null;
            DataTable oDtInputMain = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oTools = new CTools(ref moBaton);
                oDsReturn = new DataSet();
                oDtInputMain = new DataTable();
                // Tables.Add raises DuplicateNameException when a name is already in the DataSet,
                // so every table added here needs a distinct name.
                oDtInputMain.TableName = "INPUT_MAIN"; //Required
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "ORDER_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oDsReturn.Tables.Add(oDtInputMain);
               
                // A new DataTable must be made for each table. The previous instance now belongs
                // to oDsReturn, and adding that same instance again, or to another DataSet,
                // throws.
                oDtInputMain = null;
                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "ADD_SYSTEM"; //Optional, Over Ride
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "SYSTEM_CODE", CEnumerator.DBManager.DataTypes.DBString, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "PART_ID", CEnumerator.DBManager.DataTypes.DBInt, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "UOM", CEnumerator.DBManager.DataTypes.DBString, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "QTY", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "FILTER_TASK_RES_SYSTEM", CEnumerator.DBManager.DataTypes.DBInt, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.DBInt, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "PARENT_ORD_SYS_ID", CEnumerator.DBManager.DataTypes.DBInt, true, false);
                oDsReturn.Tables.Add(oDtInputMain);

                oDtInputMain = null;
                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "UPDATE_SYSTEM"; //Optional, Over Ride
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "PART_ID", CEnumerator.DBManager.DataTypes.DBInt, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "UOM", CEnumerator.DBManager.DataTypes.DBString, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "QTY", CEnumerator.DBManager.DataTypes.DBString, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "FILTER_TASK_RES_SYSTEM", CEnumerator.DBManager.DataTypes.DBInt, true, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.DBString, true, false);
                oDsReturn.Tables.Add(oDtInputMain);

                oDtInputMain = null;
                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "REMOVE_SYSTEM"; //Optional, Over Ride
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.DBString, false, false);
                oDsReturn.Tables.Add(oDtInputMain);

                // A single-column key on PROCESS_ID means INPUT_MAIN accepts each PROCESS_ID only
                // once. Setting PrimaryKey also makes the column non-null and unique, so adding a
                // second row with PROCESS_ID 7 raises ConstraintException.
                oDsReturn.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]{ oDsReturn.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};

                oDtInputMain = null;
                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "ADD_SYSTEM_RESOURCES"; //Optional, Over Ride
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "USER_GROUP_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DBString, false, false);
                oDsReturn.Tables.Add(oDtInputMain);

                oDtInputMain = null;
                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "REMOVE_SYSTEM_RESOURCES"; //Optional, Over Ride
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "USER_GROUP_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DBString, false, false);
                oDsReturn.Tables.Add(oDtInputMain);

                oDtInputMain = null;
                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "ADD_SYSTEM_VENDORS"; //Optional, Over Ride
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "VENDOR_CODE", CEnumerator.DBManager.DataTypes.DBString, false, false);
                oDsReturn.Tables.Add(oDtInputMain);

                oDtInputMain = null;
                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "REMOVE_SYSTEM_VENDORS"; //Optional, Over Ride
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.DBInt, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "VENDOR_CODE", CEnumerator.DBManager.DataTypes.DBString, false, false);
                oDsReturn.Tables.Add(oDtInputMain);                
                
                oDsReturn.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsReturn.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                // Makes SYSTEM_CODE unique within ADD_SYSTEM on its own. Two rows with the same
                // SYSTEM_CODE are rejected even when their PROCESS_ID or QTY differ.
                oDsReturn.Tables["ADD_SYSTEM"].PrimaryKey = new DataColumn[] { oDsReturn.Tables["ADD_SYSTEM"].Columns["SYSTEM_CODE"] };

            }
            finally
            {
                // Runs on both success and exception, so Start and End diagnostics always come in
                // pairs.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oTools = null;
                oDtInputMain = null;
            }

            // Reached only when every step in the try block succeeded, so the caller always
            // receives the full eight-table DataSet from here.
            return oDsReturn;
        }

        /// <summary>
        /// Starts at Failure and turns to Success only when the DataSet is present, has at least
        /// eight tables, and all eight table checks return true. Messages go to moBaton.Messages
        /// instead of being thrown.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageSystem(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failure;
            string sTableNames = string.Empty;
            string sColumnNames = string.Empty;
            string sPrimaryColumnNames = string.Empty;
            // Collects the messages from every ValidateInputDataTable call by reference. It is
            // appended to moBaton.Messages only in the finally block, after any message added in
            // the catch.
            List<CMessage> oMessages = null;
            List<string> aMessageArgs = null;
            Boolean bValidate = false;
            Boolean bValidate1 = false;
            Boolean bValidate2 = false;
            Boolean bValidate3 = false;
            Boolean bValidate4 = false;
            Boolean bValidate5 = false;
            Boolean bValidate6 = false;
            Boolean bValidate7 = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A null DataSet adds Projects message 2 and leaves the result at Failure.
                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    // Only the number of tables is checked here, not their names. A DataSet with
                    // eight tables of any names passes this step and relies on the per-table
                    // checks. With fewer, Common message 36 is added and Failure is returned, and
                    // the finally block still runs.
                    if (oDsInput.Tables.Count < 8)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 36));
                        return eRetCode;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    //INPUT_MAIN
                    sTableNames = "INPUT_MAIN";
                    sColumnNames = "PROCESS_ID,ORDER_ID";
                    // Unlike the other tables, INPUT_MAIN always gets a non-empty key list,
                    // whether or not it has rows.
                    sPrimaryColumnNames = "PROCESS_ID,ORDER_ID";

                    bValidate = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oMessages, ref oDsInput, sTableNames, sColumnNames, sPrimaryColumnNames);

                    //ADD_SYSTEM
                    sTableNames = "ADD_SYSTEM";
                    sColumnNames = "PROCESS_ID,SYSTEM_CODE,PART_ID,UOM,QTY,FILTER_TASK_RES_SYSTEM,WF_TEAM_ID,PARENT_ORD_SYS_ID ";
                    // The key list is passed only when the table exists and has rows; otherwise it
                    // is an empty string. An absent or empty table is therefore checked with no
                    // key columns, and what that means is decided inside ValidateInputDataTable.
                    if (oDsInput.Tables.Contains("ADD_SYSTEM") && oDsInput.Tables["ADD_SYSTEM"].Rows.Count > 0)
                    {
                        // The key list for a filled ADD_SYSTEM is PROCESS_ID, SYSTEM_CODE and QTY.
                        sPrimaryColumnNames = "PROCESS_ID,SYSTEM_CODE,QTY";
                    }
                    else
                    {
                        sPrimaryColumnNames = string.Empty;
                    }
                    bValidate1 = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oMessages, ref oDsInput, sTableNames, sColumnNames, sPrimaryColumnNames);

                    //UPDATE_SYSTEM
                    sTableNames = "UPDATE_SYSTEM";
                    sColumnNames = "PROCESS_ID,ORD_SYS_ID,PART_ID,UOM,QTY,FILTER_TASK_RES_SYSTEM,WF_TEAM_ID";
                    if (oDsInput.Tables.Contains("UPDATE_SYSTEM") && oDsInput.Tables["UPDATE_SYSTEM"].Rows.Count > 0)
                    {
                        // Rows to update are identified by PROCESS_ID together with ORD_SYS_ID.
                        sPrimaryColumnNames = "PROCESS_ID,ORD_SYS_ID";
                    }
                    else
                    {
                        sPrimaryColumnNames = string.Empty;
                    }
                    bValidate2 = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oMessages, ref oDsInput, sTableNames, sColumnNames, sPrimaryColumnNames);

                    //REMOVE_SYSTEM
                    sTableNames = "REMOVE_SYSTEM";
                    sColumnNames = "PROCESS_ID,ORD_SYS_ID";
                    if (oDsInput.Tables.Contains("REMOVE_SYSTEM") && oDsInput.Tables["REMOVE_SYSTEM"].Rows.Count > 0)
                    {
                        // Same key pair as UPDATE_SYSTEM, and here the column list and key list
                        // are identical.
                        sPrimaryColumnNames = "PROCESS_ID,ORD_SYS_ID";
                    }
                    else
                    {
                        sPrimaryColumnNames = string.Empty;
                    }
                    bValidate3 = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oMessages, ref oDsInput, sTableNames, sColumnNames, sPrimaryColumnNames);

                    //ADD_SYSTEM_RESOURCES
                    sTableNames = "ADD_SYSTEM_RESOURCES";
                    sColumnNames = "PROCESS_ID,ORD_SYS_ID,USER_GROUP_ID,LOGIN_NAME";
                    if (oDsInput.Tables.Contains("ADD_SYSTEM_RESOURCES") && oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows.Count > 0)
                    {
                        // All four columns form the key list, so each resource row is identified
                        // by its whole content.
                        sPrimaryColumnNames = "PROCESS_ID,ORD_SYS_ID,USER_GROUP_ID,LOGIN_NAME";
                    }
                    else
                    {
                        sPrimaryColumnNames = string.Empty;
                    }
                    bValidate4 = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oMessages, ref oDsInput, sTableNames, sColumnNames, sPrimaryColumnNames);

                    //REMOVE_SYSTEM_RESOURCES
                    sTableNames = "REMOVE_SYSTEM_RESOURCES";
                    sColumnNames = "PROCESS_ID,ORD_SYS_ID,USER_GROUP_ID,LOGIN_NAME";
                    if (oDsInput.Tables.Contains("REMOVE_SYSTEM_RESOURCES") && oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows.Count > 0)
                    {
                        // Mirrors ADD_SYSTEM_RESOURCES, with the same columns and the same full
                        // key list.
                        sPrimaryColumnNames = "PROCESS_ID,ORD_SYS_ID,USER_GROUP_ID,LOGIN_NAME";
                    }
                    else
                    {
                        sPrimaryColumnNames = string.Empty;
                    }
                    bValidate5 = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oMessages, ref oDsInput, sTableNames, sColumnNames, sPrimaryColumnNames);

                    //ADD_SYSTEM_VENDORS
                    sTableNames = "ADD_SYSTEM_VENDORS";
                    sColumnNames = "PROCESS_ID,ORD_SYS_ID,VENDOR_CODE";
                    if (oDsInput.Tables.Contains("ADD_SYSTEM_VENDORS") && oDsInput.Tables["ADD_SYSTEM_VENDORS"].Rows.Count > 0)
                    {
                        // Vendor rows use all three columns as the key list.
                        sPrimaryColumnNames = "PROCESS_ID,ORD_SYS_ID,VENDOR_CODE";
                    }
                    else
                    {
                        sPrimaryColumnNames = string.Empty;
                    }
                    bValidate6 = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oMessages, ref oDsInput, sTableNames, sColumnNames, sPrimaryColumnNames);

                    //REMOVE_SYSTEM_VENDORS
                    sTableNames = "REMOVE_SYSTEM_VENDORS";
                    sColumnNames = "PROCESS_ID,ORD_SYS_ID,VENDOR_CODE";
                    if (oDsInput.Tables.Contains("REMOVE_SYSTEM_VENDORS") && oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].Rows.Count > 0)
                    {
                        // Mirrors ADD_SYSTEM_VENDORS.
                        sPrimaryColumnNames = "PROCESS_ID,ORD_SYS_ID,VENDOR_CODE";
                    }
                    else
                    {
                        sPrimaryColumnNames = string.Empty;
                    }
                    bValidate7 = oTools.ValidateInputDataTable(CEnumerator.Modules.Projects, ref oMessages, ref oDsInput, sTableNames, sColumnNames, sPrimaryColumnNames);


                    // Every check runs before this test, even after an earlier one fails, so one
                    // call reports messages for all tables. For example, if only
                    // ADD_SYSTEM_VENDORS fails, bValidate6 is false and the result stays Failure,
                    // while messages from the other seven checks are still kept.
                    if (bValidate && bValidate1 && bValidate2 && bValidate3 && bValidate4 && bValidate5 && bValidate6 && bValidate7)
                    {
                        eRetCode = CEnumerator.ReturnCode.Success;
                    }
                }

                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 2));
                }
            }
            catch (Exception e)
            {
                // The exception text becomes the argument of Projects message 1, and the result
                // stays Failure. Messages already gathered in oMessages are still appended by the
                // finally block.
                aMessageArgs = new List<string>();
                aMessageArgs.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 1, aMessageArgs));
            }
            finally
            {
                // Runs on every exit path, including the early returns, so messages from the table
                // checks are never lost. At the table-count return the list is still empty and
                // nothing is added.
                if (oMessages != null && oMessages.Count > 0)
                    moBaton.Messages.AddRange(oMessages);

                // Ends the diagnostics scope opened at the start. This runs after the messages are
                // flushed and before the method returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oMessages = null;
                sColumnNames = null;
                aMessageArgs = null;
            }
            // Returns Success only when the test above passed; every other path leaves Failure.
            return eRetCode;
        }

        #endregion

    }
}
