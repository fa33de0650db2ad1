/*
 * Applies a batch of system changes to one order inside a single database transaction, and also
 * builds the empty input schema for attaching and detaching order documents. ManageSystem checks
 * the input and opens a transaction. It then queues SQL statements in a fixed order: system
 * removals, system inserts, system updates, resource removals and inserts, and vendor removals and
 * inserts. Along the way it gathers custom property rows into one dataset keyed by PROCESS_ID. The
 * queued statements run together, then the properties are saved one process id at a time, and a
 * failed step or an exception before the commit leads the finally block to roll back.
 * GetSchemaManageDocument returns a three-table dataset, keyed on PROCESS_ID, for callers to fill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Utilities.CTools;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Manage System

        /// <summary>
        /// Returns Success only after the queued statements and custom properties are written and
        /// the commit succeeds. It returns NoDBTransaction when the input held nothing to write,
        /// and Failure otherwise, with messages added to moBaton.Messages. The caller's ADD_SYSTEM
        /// table is changed in place: an ORD_SYS_ID column is added if missing and filled with the
        /// newly allocated ids.
        /// </summary>
        public ReturnCode ManageSystem(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager objDb = null;
            CCustomProperties objCustomProps = null;
            // Stays Failure until every write succeeds; the finally block reads it to choose
            // between commit and rollback, so any path that leaves it unchanged ends in rollback.
            ReturnCode eRetVal = ReturnCode.Failure;
            // Becomes Success only when Begin succeeds, and is set to Failure before each commit
            // or rollback attempt, so the open transaction is ended at most once.
            ReturnCode eDBTransaction = ReturnCode.NoDBTransaction;
            CTools oTools = null;
            DataSet oDsInfo = null;
            DataSet oDSCustomProperties = null;
            DataSet oDSTempData = null;
            DataRow[] drCustomRows = null;
            DataRow oDRCustomProps = null;
            List<string> osMessageParams = null;
            List<string> parms = null;
            List<string> oList = null;
            string sSetStmt = string.Empty;
            string sLoginName = string.Empty;
            string sVendorCode = string.Empty;
            int iInputCount = -1;
            int iProcessId = -1;
            int iSysId = -1;
            // Reused for two unrelated values: the part group id found for an added system, and
            // the user group id of a resource removal.
            int iCount = -1;
            int projectID = -1;
            int iOrderSysId = -1;
            bool IsNoCustomProp = false;

            try
            {
                // Start Diagnostics
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // Check input dataset is null or not and assign table into data rows
                if (oDsInput == null || oDsInput.Tables.Count < 8 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out projectID))
                {
                    // Thrown inside the try, so the catch turns it into a message and the method
                    // returns Failure; no transaction is open yet, so nothing is rolled back. For
                    // example, an input with seven tables, or an ORDER_ID of "abc", ends here.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.ORDERS, 2, null, 1));
                }

                // Validation failure returns before the transaction starts; eDBTransaction is
                // still NoDBTransaction, so the finally block neither commits nor rolls back.
                if (ValidateManageSystem(oDsInput) == ReturnCode.Failure)
                {
                    return eRetVal;
                }

                // Collects every insert, update and delete; none runs until ExecuteSQL near the
                // end, so statements take effect in the order they are queued here.
                oList = new List<string>();
                objDb = new CDBManager(ref moBaton);

                // Only the exact string "1" skips custom properties; a missing column, an empty
                // value, "0" or "true" all leave them to be processed.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Equals("1"))
                {
                    IsNoCustomProp = true;
                }
                else
                {
                    IsNoCustomProp = false;
                }

                // Opened before any statement is built, so that a failure in any later step still
                // has a transaction for the finally block to roll back.
                eDBTransaction = objDb.DBTransaction(DBTransactionCode.Begin);
                if (eDBTransaction == ReturnCode.Failure)
                {
                    // A failed Begin leaves eDBTransaction at Failure, so the finally block makes
                    // no rollback attempt.
                    return ReturnCode.Failure;
                }
                
                if (oDsInput.Tables.Contains("REMOVE_SYSTEM") && oDsInput.Tables["REMOVE_SYSTEM"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["REMOVE_SYSTEM"].Rows.Count; i++)
                    {
                        // int.TryParse leaves 0 in iSysId when ORD_SYS_ID is empty or not a
                        // number, and the three statements below are still queued with that 0.
                        int.TryParse(oDsInput.Tables["REMOVE_SYSTEM"].Rows[i]["ORD_SYS_ID"].ToString(), out iSysId);

                        parms = new List<string>();
                        parms.Add(iSysId.ToString());
                        // Each removed system queues three statements, in the order 2045, 2046,
                        // 2042, all built from the same id.
                        oList.Add(CSQLManager.GetSQL(Modules.ORDERS, 2045, parms));

                        parms = new List<string>();
                        parms.Add(iSysId.ToString());
                        oList.Add(CSQLManager.GetSQL(Modules.ORDERS, 2046, parms));

                        parms = new List<string>();
                        parms.Add(iSysId.ToString());
                        oList.Add(CSQLManager.GetSQL(Modules.ORDERS, 2042, parms));
                    }
                }

                // Added systems are queued after every removal, so their inserts run after the
                // delete statements.
                if (oDsInput.Tables.Contains("ADD_SYSTEM") && oDsInput.Tables["ADD_SYSTEM"].Rows.Count > 0)
                {
                    // The property dataset is created here only when systems are added; the update
                    // branch creates it otherwise. objCustomProps is set together with it in both
                    // places, and the save loop near the end relies on that.
                    oDSCustomProperties = new DataSet();
                    objCustomProps = new CCustomProperties(ref moBaton);

                    //Gathering required input data - custom properties
                    oDSCustomProperties = objCustomProps.GetSchemaSaveCustomProperties();

                    //adding order system id
                    if (oDsInput.Tables.Contains("ADD_SYSTEM"))
                    {
                        // Ensures the new id can be written back into each row at the end of the
                        // loop; without the column that assignment would throw.
                        if (!oDsInput.Tables["ADD_SYSTEM"].Columns.Contains("ORD_SYS_ID"))
                        {
                            oDsInput.Tables["ADD_SYSTEM"].Columns.Add("ORD_SYS_ID", typeof(int));
                        }
                    }

                    for (int i = 0; i < oDsInput.Tables["ADD_SYSTEM"].Rows.Count; i++)
                    {
                        // One new ORD_SYS_ID for each added row, requested before the row's
                        // parameters are built.
                        iOrderSysId = GetNextId(Project.Identifiers.ORD_SYS_ID, 1);

                        oDsInfo = new DataSet();

                        //Populate EQUIP Parameters 
                        if (ManageSystemLevel(oDsInput, ref oDsInfo, i) != ReturnCode.Success)
                        {
                            // ManageSystemLevel fills oDsInfo for row i through the ref parameter;
                            // any result other than Success returns Failure with the transaction
                            // still open, so the finally block rolls it back.
                            return eRetVal;
                        }

                        // The order id and the newly allocated id come from this method. The other
                        // values are copied from the ADD_SYSTEM row, except DESCRIPTION, which is
                        // looked up from the system code.
                        CSQLManager.MakeParm(ref oDsInfo, "ORDER_ID", DataTypes.Int, projectID.ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "ORD_SYS_ID", DataTypes.Int, iOrderSysId.ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "PART_ID", DataTypes.Int, oDsInput.Tables["ADD_SYSTEM"].Rows[i]["PART_ID"].ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "SYSTEM_CODE", DataTypes.String, oDsInput.Tables["ADD_SYSTEM"].Rows[i]["SYSTEM_CODE"].ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "DESCRIPTION", DataTypes.String, GetSystemDescription(oDsInput.Tables["ADD_SYSTEM"].Rows[i]["SYSTEM_CODE"].ToString()), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "UOM", DataTypes.String, oDsInput.Tables["ADD_SYSTEM"].Rows[i]["UOM"].ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "QTY", DataTypes.Int, oDsInput.Tables["ADD_SYSTEM"].Rows[i]["QTY"].ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "FILTER_TASK_RES_SYSTEM", DataTypes.Int, oDsInput.Tables["ADD_SYSTEM"].Rows[i]["FILTER_TASK_RES_SYSTEM"].ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "WF_TEAM_ID", DataTypes.Int, oDsInput.Tables["ADD_SYSTEM"].Rows[i]["WF_TEAM_ID"].ToString(), DBOperators.Equals);

                        // PARENT_ORD_SYS_ID is passed only when the row has one; a DBNull parent
                        // adds no parameter for that column.
                        if (oDsInput.Tables["ADD_SYSTEM"].Rows[i]["PARENT_ORD_SYS_ID"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsInfo, "PARENT_ORD_SYS_ID", DataTypes.Int, oDsInput.Tables["ADD_SYSTEM"].Rows[i]["PARENT_ORD_SYS_ID"].ToString(), DBOperators.Equals);
                        }
                        oList.Add(CSQLManager.GetSQL("ORDER_SYSTEM", oDsInfo));

                        // Written into the caller's own row, so after the call the caller's
                        // dataset shows which id each new system received.
                        oDsInput.Tables["ADD_SYSTEM"].Rows[i]["ORD_SYS_ID"] = iOrderSysId;

                        // Properties for an added system are gathered only when skipping is off
                        // and ORDER_CUSTOM_PROPERTY has rows; otherwise no group lookup is made,
                        // so an unknown group cannot fail the call.
                        if (!IsNoCustomProp && oDsInput.Tables.Contains("ORDER_CUSTOM_PROPERTY") && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                        {
                            oDsInfo = new DataSet();

                            CSQLManager.MakeParm(ref oDsInfo, "GROUP_CODE", DataTypes.String, oDsInput.Tables["ADD_SYSTEM"].Rows[i]["SYSTEM_CODE"].ToString(), DBOperators.Equals);

                            // Looks up GROUP_ID in PART_GROUP_MSTR where GROUP_CODE equals the
                            // system code. Property rows for an added system are matched on this
                            // group id, because the new ORD_SYS_ID does not appear in the input.
                            if (objDb.GetFieldValue<int>("PART_GROUP_MSTR", "GROUP_ID", ref iCount, oDsInfo) == ReturnCode.Success)
                            {
                                drCustomRows = null;
                                // Takes only OBJECT_TYPE 34 rows whose OBJECT_ID equals the group
                                // id; for group id 12 the filter reads OBJECT_TYPE = 34 AND
                                // OBJECT_ID = 12.
                                drCustomRows = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = 34 AND OBJECT_ID = " + iCount);

                                if (drCustomRows != null && drCustomRows.Length > 0)
                                {
                                    // Properties are gathered only when the schema dataset has
                                    // exactly two tables; otherwise this system's properties are
                                    // skipped without error.
                                    if (oDSCustomProperties != null && oDSCustomProperties.Tables.Count == 2)
                                    {
                                        oDRCustomProps = null;
                                        oDRCustomProps = oDSCustomProperties.Tables["INPUT_MAIN"].NewRow();
                                        // PROCESS_ID ties this INPUT_MAIN row to the
                                        // INPUT_PROPERTIES rows added below. The first added
                                        // system gets 1 and the second gets 2, and a system
                                        // without matching properties leaves its number unused.
                                        oDRCustomProps["PROCESS_ID"] = i + 1;
                                       // For equip=> "OBJECT_TYPE = 36" is constant, instead of user order value
                                        oDRCustomProps["OBJECT_TYPE"] = 36; 
                                        // The saved properties point at the new system row, not at
                                        // the group id used to find them.
                                        oDRCustomProps["OBJECT_ID"] = iOrderSysId;
                                        oDSCustomProperties.Tables["INPUT_MAIN"].Rows.Add(oDRCustomProps);

                                        for (int j = 0; j < drCustomRows.Length; j++)
                                        {
                                            oDRCustomProps = oDSCustomProperties.Tables["INPUT_PROPERTIES"].NewRow();

                                            oDRCustomProps["PROCESS_ID"] = i + 1;
                                            oDRCustomProps["CHAR_FIELD"] = drCustomRows[j]["CHAR_FIELD"].ToString();
                                            oDRCustomProps["CHAR_VALUE"] = drCustomRows[j]["CHAR_VALUE"].ToString();
                                            // LOV_ID is copied as the raw cell value, so a DBNull
                                            // stays DBNull, while the two character fields are
                                            // turned into strings.
                                            oDRCustomProps["LOV_ID"] = drCustomRows[j]["LOV_ID"];

                                            oDSCustomProperties.Tables["INPUT_PROPERTIES"].Rows.Add(oDRCustomProps);
                                        }

                                        oDSCustomProperties.AcceptChanges();
                                    }
                                }
                            }
                            else
                            {
                                // A failed group lookup adds message 231 and returns Failure;
                                // nothing queued has run yet, and the finally block rolls back the
                                // open transaction.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ORDERS, 231, null, 1));
                                return eRetVal;
                            }
                        }
                    }
                }

                if (oDsInput.Tables.Contains("UPDATE_SYSTEM") && oDsInput.Tables["UPDATE_SYSTEM"].Rows.Count > 0)
                {
                    // The dataset filled in the add loop is reused, so when both ADD_SYSTEM
                    // and UPDATE_SYSTEM rows are present both sets of properties reach the save
                    // step.
                    if (oDSCustomProperties == null)
                    {
                        // Reached only when no systems were added; the schema comes from the same
                        // call as in the add branch.
                        oDSCustomProperties = new DataSet();
                        objCustomProps = new CCustomProperties(ref moBaton);

                        //Gathering required input data - custom properties
                        oDSCustomProperties = objCustomProps.GetSchemaSaveCustomProperties();
                    }
                    // Counts every ADD_SYSTEM row, including rows without properties, so update
                    // process ids never collide with add ids; with three added systems, the first
                    // updated system gets PROCESS_ID 4.
                    int iProcessOffset = oDsInput.Tables.Contains("ADD_SYSTEM") ? oDsInput.Tables["ADD_SYSTEM"].Rows.Count : 0;

                    for (int i = 0; i < oDsInput.Tables["UPDATE_SYSTEM"].Rows.Count; i++)
                    {
                        oDsInfo = new DataSet();
                        // PART_ID, UOM, QTY and FILTER_TASK_RES_SYSTEM are included only when
                        // their cell is non-empty, so a blank or DBNull cell leaves that stored
                        // column unchanged.
                        if (oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["PART_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInfo, "PART_ID", DataTypes.Int, oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["PART_ID"].ToString(), DBOperators.Equals);
                        }
                        if (oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["UOM"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInfo, "UOM", DataTypes.String, oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["UOM"].ToString(), DBOperators.Equals);
                        }
                        if (oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["QTY"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInfo, "QTY", DataTypes.String, oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["QTY"].ToString(), DBOperators.Equals);
                        }
                        if (oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["FILTER_TASK_RES_SYSTEM"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInfo, "FILTER_TASK_RES_SYSTEM", DataTypes.String, oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["FILTER_TASK_RES_SYSTEM"].ToString(), DBOperators.Equals);
                        }
                        // WF_TEAM_ID has three cases. A non-empty value is set, a non-null empty
                        // string passes a null value instead of being skipped, and DBNull adds no
                        // parameter, so the column is untouched.
                        if (oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["WF_TEAM_ID"] != DBNull.Value && oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["WF_TEAM_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsInfo, "WF_TEAM_ID", DataTypes.Int, oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["WF_TEAM_ID"].ToString(), DBOperators.Equals);
                        }
                        else if (oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["WF_TEAM_ID"] != DBNull.Value && oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["WF_TEAM_ID"].ToString() == string.Empty)
                        {
                            CSQLManager.MakeParm(ref oDsInfo, "WF_TEAM_ID", DataTypes.Int, null, DBOperators.Equals);
                        }

                        // An update is queued only when at least one parameter row exists; a row
                        // that changes no column still goes on to the property step below.
                        if (oDsInfo != null && oDsInfo.Tables.Count > 0 && oDsInfo.Tables[0].Rows.Count > 0)
                        {
                            // The SET clause is built from the collected parameters using the
                            // client time zone, then placed with the row's ORD_SYS_ID into
                            // statement 1013.
                            sSetStmt = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsInfo);

                            parms = new List<string>();
                            parms.Add(sSetStmt);
                            parms.Add(oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["ORD_SYS_ID"].ToString());
                            oList.Add(CSQLManager.GetSQL(Modules.ORDERS, 1013, parms));
                        }

                        if (!IsNoCustomProp && oDsInput.Tables.Contains("ORDER_CUSTOM_PROPERTY") && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                        {
                            drCustomRows = null;
                            // Updated systems match properties on their existing ORD_SYS_ID rather
                            // than a group id. The (int) cast needs a boxed int in that cell, and
                            // DBNull or any other type throws into the catch, which ends in
                            // rollback.
                            drCustomRows = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = 34 AND OBJECT_ID = " + (int)oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["ORD_SYS_ID"]);

                            if (drCustomRows != null && drCustomRows.Length > 0)
                            {
                                if (oDSCustomProperties != null && oDSCustomProperties.Tables.Count == 2)
                                {
                                    oDRCustomProps = null;
                                    oDRCustomProps = oDSCustomProperties.Tables["INPUT_MAIN"].NewRow();
                                    // PROCESS_ID continues after the ids used for added systems,
                                    // because the schema dataset built for added systems is
                                    // reused above.
                                    oDRCustomProps["PROCESS_ID"] = iProcessOffset + i + 1;
                                    oDRCustomProps["OBJECT_TYPE"] = 36;
                                    oDRCustomProps["OBJECT_ID"] = (int)oDsInput.Tables["UPDATE_SYSTEM"].Rows[i]["ORD_SYS_ID"]; 
                                    oDSCustomProperties.Tables["INPUT_MAIN"].Rows.Add(oDRCustomProps);

                                    for (int j = 0; j < drCustomRows.Length; j++)
                                    {
                                        oDRCustomProps = oDSCustomProperties.Tables["INPUT_PROPERTIES"].NewRow();

                                        oDRCustomProps["PROCESS_ID"] = iProcessOffset + i + 1;
                                        oDRCustomProps["CHAR_FIELD"] = drCustomRows[j]["CHAR_FIELD"].ToString();
                                        oDRCustomProps["CHAR_VALUE"] = drCustomRows[j]["CHAR_VALUE"].ToString();
                                        oDRCustomProps["LOV_ID"] = drCustomRows[j]["LOV_ID"];

                                        oDSCustomProperties.Tables["INPUT_PROPERTIES"].Rows.Add(oDRCustomProps);
                                    }

                                    oDSCustomProperties.AcceptChanges();
                                }
                            }
                        }
                    }
                }

                // Resource removals are queued only after every system change.
                if (oDsInput.Tables.Contains("REMOVE_SYSTEM_RESOURCES") && oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows.Count; i++)
                    {
                        // TryParse yields 0 for a blank or non-numeric ORD_SYS_ID or
                        // USER_GROUP_ID.
                        int.TryParse(oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows[i]["ORD_SYS_ID"].ToString(), out iSysId);
                        int.TryParse(oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows[i]["USER_GROUP_ID"].ToString(), out iCount);
                        // Single quotes are doubled because the login name goes into statement
                        // 2060 as text; a'b becomes a''b.
                        sLoginName = oDsInput.Tables["REMOVE_SYSTEM_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString().Replace("'", "''");

                        parms = new List<string>();
                        parms.Add(iSysId.ToString());
                        parms.Add(iCount.ToString());
                        parms.Add(sLoginName);
                        oList.Add(CSQLManager.GetSQL(Modules.ORDERS, 2060, parms));
                    }
                }

                if (oDsInput.Tables.Contains("ADD_SYSTEM_RESOURCES") && oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows.Count; i++)
                    {
                        oDsInfo = new DataSet();
                        // Each resource row becomes one ORDER_SYSTEM_RESOURCES insert under this
                        // order, with ORD_SYS_ID read from the resource row itself rather than
                        // from ADD_SYSTEM.
                        CSQLManager.MakeParm(ref oDsInfo, "ORDER_ID", DataTypes.Int, projectID.ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "ORD_SYS_ID", DataTypes.Int, oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows[i]["ORD_SYS_ID"].ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "USER_GROUP_ID", DataTypes.Int, oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows[i]["USER_GROUP_ID"].ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "LOGIN_NAME", DataTypes.String, oDsInput.Tables["ADD_SYSTEM_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString(), DBOperators.Equals);

                        oList.Add(CSQLManager.GetSQL("ORDER_SYSTEM_RESOURCES", oDsInfo));
                    }
                }

                if (oDsInput.Tables.Contains("REMOVE_SYSTEM_VENDORS") && oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].Rows.Count; i++)
                    {
                        int.TryParse(oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].Rows[i]["ORD_SYS_ID"].ToString(), out iSysId);
                        // Quotes in VENDOR_CODE are doubled in the same way as login names above.
                        sVendorCode = oDsInput.Tables["REMOVE_SYSTEM_VENDORS"].Rows[i]["VENDOR_CODE"].ToString().Replace("'", "''");

                        parms = new List<string>();
                        parms.Add(iSysId.ToString());
                        parms.Add(sVendorCode);
                        oList.Add(CSQLManager.GetSQL(Modules.ORDERS, 2061, parms));
                    }
                }

                if (oDsInput.Tables.Contains("ADD_SYSTEM_VENDORS") && oDsInput.Tables["ADD_SYSTEM_VENDORS"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["ADD_SYSTEM_VENDORS"].Rows.Count; i++)
                    {
                        oDsInfo = new DataSet();
                        // One ORDER_SYSTEM_VENDORS insert per row, using the order id read from
                        // INPUT_MAIN.
                        CSQLManager.MakeParm(ref oDsInfo, "ORDER_ID", DataTypes.Int, projectID.ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "ORD_SYS_ID", DataTypes.Int, oDsInput.Tables["ADD_SYSTEM_VENDORS"].Rows[i]["ORD_SYS_ID"].ToString(), DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsInfo, "VENDOR_CODE", DataTypes.String, oDsInput.Tables["ADD_SYSTEM_VENDORS"].Rows[i]["VENDOR_CODE"].ToString(), DBOperators.Equals);
                        oList.Add(CSQLManager.GetSQL("ORDER_SYSTEM_VENDORS", oDsInfo));
                    }
                }

                // Created here so the commit and rollback paths can log through it; paths that
                // fail earlier leave it null, which the rollback branch handles.
                oTools = new CTools(ref moBaton);

                // There is work when any statement is queued, or when the property dataset has at
                // least one row in each of its two tables. Here the tables are read by position,
                // and in the save loop by name.
                if (oList.Count > 0 || (oDSCustomProperties != null && oDSCustomProperties.Tables.Count == 2 && oDSCustomProperties.Tables[0].Rows.Count > 0 && oDSCustomProperties.Tables[1].Rows.Count > 0))
                {
                    // With only properties to save, ExecuteSQL is skipped; a failed ExecuteSQL
                    // leaves eRetVal at Failure, so no properties are saved and the transaction is
                    // rolled back.
                    if (oList.Count == 0 || objDb.ExecuteSQL(oList) == ReturnCode.Success)
                    {
                        if (oDSCustomProperties != null && oDSCustomProperties.Tables.Count == 2 && oDSCustomProperties.Tables[0].Rows.Count > 0 && oDSCustomProperties.Tables[1].Rows.Count > 0)
                        {
                            // Each INPUT_MAIN row is one process id; with two added and one
                            // updated system all carrying properties, the loop reads ids 1, 2 and
                            // 3 and saves each group separately.
                            iInputCount = oDSCustomProperties.Tables["INPUT_MAIN"].Rows.Count;
                            for (int j = 0; j < iInputCount; j++)
                            {
                                oDSTempData = null;
                                oDSTempData = new DataSet();

                                int.TryParse(oDSCustomProperties.Tables["INPUT_MAIN"].Rows[j]["PROCESS_ID"].ToString(), out iProcessId);
                                // Given the process id and the whole property dataset; its result
                                // is what SaveCustomProperties receives for that id.
                                oDSTempData = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDSCustomProperties, true);

                                // The first failing save stops the loop and returns Failure with
                                // the transaction still open, so the finally block rolls back.
                                if (objCustomProps.SaveCustomProperties(ref oDSTempData) != ReturnCode.Success)
                                {
                                    return eRetVal;
                                }
                            }
                        }

                        eRetVal = ReturnCode.Success;
                    }
                }
                else
                {
                    // Nothing to write and no properties to save gives NoDBTransaction rather
                    // than Success, so the finally block rolls back the transaction opened above.
                    eRetVal = ReturnCode.NoDBTransaction;
                }

                if (eRetVal == ReturnCode.Success && eDBTransaction == ReturnCode.Success)
                {
                    // Marked as ended before the commit is tried, so the finally block neither
                    // commits again nor rolls back, whatever the commit returns.
                    eDBTransaction = ReturnCode.Failure;

                    if (objDb.DBTransaction(DBTransactionCode.Commit) != ReturnCode.Success)
                    {
                        // A failed commit is logged and the method returns Failure; no rollback
                        // follows.
                        oTools.TransactionErrorLogger("Method Name : Manage System" + "\t" + " Transaction Commit Failed");
                        return ReturnCode.Failure;
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception text becomes the only parameter of message 1; the method does not
                // rethrow but returns eRetVal after the finally block.
                osMessageParams = new List<string>();
                osMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ORDERS, 1, osMessageParams, 1));
            }
            finally
            {
                if (eRetVal == ReturnCode.Success)
                {
                    if (eDBTransaction == ReturnCode.Success)
                    {
                        eDBTransaction = ReturnCode.Failure;

                        if (objDb.DBTransaction(DBTransactionCode.Commit) != ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : Manage System" + "\t" + " Transaction Commit Failed");
                            eRetVal = ReturnCode.Failure;
                        }
                    }
                }
                else
                {
                    // Rolls back only while the transaction is open and not yet ended: after a
                    // failed step, an exception, or the NoDBTransaction result.
                    if (eDBTransaction == ReturnCode.Success)
                    {
                        eDBTransaction = ReturnCode.Failure;

                        if (objDb.DBTransaction(DBTransactionCode.Rollback) != ReturnCode.Success)
                        {
                            // oTools is still null when the failure came before it was created,
                            // for example inside the add loop.
                            if (oTools == null)
                                oTools = new CTools(ref moBaton);
                            oTools.TransactionErrorLogger("Method Name :Manage System" + "\t" + " Transaction Rollback Failed");
                            // This change reaches the caller only on paths that return at the end
                            // of the method; a return inside the try has already fixed its value
                            // before the finally block runs.
                            eRetVal = ReturnCode.Failure;
                        }
                    }
                }

                //End Diagnostics
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);

                oDiag = null;
                objDb = null;
                oTools = null;
                objCustomProps = null;
                oDRCustomProps = null;
                drCustomRows = null;
                oDsInfo = null;
                osMessageParams = null;
                parms = null;
                oList = null;
                oDSCustomProperties = null;
                oDSTempData = null;
            }

            // Returns the value left by the try, catch and finally blocks: Success,
            // NoDBTransaction or Failure.
            return eRetVal;
        }

        #endregion

        #region Schema Manage Document

        /// <summary>
        /// Builds an empty input dataset with three tables: INPUT_MAIN with PROCESS_ID and
        /// ORDER_ID, and the attach and detach tables, each with PROCESS_ID and IDOC_ID. No rows
        /// are added.
        /// </summary>
        public DataSet GetSchemaManageDocument()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDSSchema = null;
            DataTable oDTSchemaMain = null;

            // There is no catch, so an exception while building the tables reaches the caller
            // after the exit diagnostic is written.
            try
            {
                // Start Diagnostics
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);
                oDSSchema = new DataSet();

                // Get order header
                oDTSchemaMain = new DataTable();
                // Table names come from shared constants, so callers must use the same constants
                // to find each table.
                oDTSchemaMain.TableName = Wrench_Utilities.Constants.InputGeneric.INPUT_MAIN;
                oTools.AddInputDataColumn(ref oDTSchemaMain, Wrench_Utilities.Constants.InputGeneric.PROCESS_ID, DataTypes.Int, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDTSchemaMain, "ORDER_ID", DataTypes.Int, false, false, null, null, null, false, false);
                oDSSchema.Tables.Add(oDTSchemaMain);
                // Cleared after adding, so the next table is built in a fresh DataTable while the
                // dataset keeps its own reference.
                oDTSchemaMain = null;

                // Get order attachments
                oDTSchemaMain = new DataTable();
                oDTSchemaMain.TableName = Wrench_Utilities.Constants.Orders.ATTACH_DOCUMENT;
                oTools.AddInputDataColumn(ref oDTSchemaMain, Wrench_Utilities.Constants.InputGeneric.PROCESS_ID, DataTypes.Int, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDTSchemaMain, Wrench_Utilities.Constants.Project.IDOC_ID, DataTypes.Int, false, false, null, null, null, false, false);
                oDSSchema.Tables.Add(oDTSchemaMain);
                oDTSchemaMain = null;

                // Detach document properties
                oDTSchemaMain = new DataTable();
                oDTSchemaMain.TableName = Wrench_Utilities.Constants.Orders.DETACH_DOCUMENT;
                oTools.AddInputDataColumn(ref oDTSchemaMain, Wrench_Utilities.Constants.InputGeneric.PROCESS_ID, DataTypes.Int, false, false, null, null, null, false, false);
                oTools.AddInputDataColumn(ref oDTSchemaMain, Wrench_Utilities.Constants.Project.IDOC_ID, DataTypes.Int, false, false, null, null, null, false, false);
                oDSSchema.Tables.Add(oDTSchemaMain);

                // Only INPUT_MAIN is keyed on PROCESS_ID, so adding two rows with the same
                // PROCESS_ID there throws a ConstraintException, while the attach and detach
                // tables accept repeated ids.
                oDSSchema.Tables[Wrench_Utilities.Constants.InputGeneric.INPUT_MAIN].PrimaryKey =
                new DataColumn[] { oDSSchema.Tables[Wrench_Utilities.Constants.InputGeneric.INPUT_MAIN].Columns[Wrench_Utilities.Constants.InputGeneric.PROCESS_ID] };
            }
            finally
            {
                //End Diagnostics
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oDTSchemaMain = null;
            }

            // The caller receives the table structure only and fills in the rows itself.
            return oDSSchema;
        }
        #endregion
    }
}
