/*
 * Applies one order's changes to its order-type items and saves custom properties for those items.
 * It also builds, checks and runs the input for refreshing an order's workflow. ManageProjectTypes
 * turns REMOVE_ORDER_TYPE, ADD_ORDER_TYPE and UPDATE_ORDER_TYPE rows into SQL strings and runs
 * them as one list. It also collects matching ORDER_CUSTOM_PROPERTY rows into a single
 * custom-property dataset, keyed by PROCESS_ID, and saves each process id in turn.
 * GetSchemaRefreshWorkflow describes the five input tables that ValidateDataRefreshWorkflow
 * checks. RefreshWorkflow runs that check, then a security check, before the
 * RefreshWorkflow_ToUsers and RefreshWorkflow_CcUsers steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;

using System.Security.Cryptography;
using System.Web;
using Wrench_SQLBank;
using Newtonsoft.Json;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_Radar;
using Newtonsoft.Json.Bson;
using static Wrench_Shared.CEnumerator.ProcessDefaults;
using System.Security.Policy;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns Error on any failed step, Success when SQL was run or properties were saved, and
        /// None when the input held nothing to do. The input needs at least four tables and a
        /// non-empty INPUT_MAIN, and only the first INPUT_MAIN row is read. Failures are reported
        /// through moBaton.Messages, not thrown to the caller.
        /// </summary>
        public CEnumerator.ReturnCode ManageProjectTypes(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Error;
            List<string> arrFieldName = null;
            List<string> asSqlExecute = null;
            string sModified = String.Empty;
            CCustomProperties oCustomProperties = null;
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet oDsTemp = new DataSet();
            DataSet oDsCustomInput = new DataSet();
            DataRow[] drArrayProperties = null;
            DataRow drRow = null;
            DataSet oDsOutput;
            int iOrderTypeItemId = -1, iOrderTypeId = -1, iOrderId = -1;
            bool bOrderTypeIdsPresent = false;
            bool bSkipCustomProperties = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBManager = new CDBManager(ref moBaton);

                // The exception thrown here is caught by this method's own catch block, so the
                // caller gets an ApplicationError message and Error.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ProjectsBL,
                        (int)CEnumerator.Messages.MissingInputData));
                }

                // Any validator result other than Successful ends the call with Error, and no
                // message is added at this point.
                if (ValidateManageProjectTypes(oDsInput) != CEnumerator.ReturnCode.Successful)
                {
                    return oReturnCode;
                }

                // If ORDER_ID does not parse, TryParse sets iOrderId to 0, not the -1 it started
                // with, and that 0 goes into every statement built below.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                asSqlExecute = new List<string>();

                // Only the exact string "1" turns skipping on; "0", "true", an empty value or a
                // missing column all keep custom properties in play.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Equals("1"))
                {
                    bSkipCustomProperties = true;
                }
                else
                {
                    bSkipCustomProperties = false;
                }

                if (oDsInput.Tables.Contains("REMOVE_ORDER_TYPE") && oDsInput.Tables["REMOVE_ORDER_TYPE"].Rows.Count > 0)
                {
                    // Each remove row becomes one statement from SQL template 2041, with the order
                    // id at index 0 and the item id at index 1. An ORD_ITEM_ID that does not parse
                    // is sent as 0.
                    for (int iType = 0; iType < oDsInput.Tables["REMOVE_ORDER_TYPE"].Rows.Count; iType++)
                    {
                        arrFieldName = new List<string>();

                        int iRemoveItemId = -1;
                        Int32.TryParse(oDsInput.Tables["REMOVE_ORDER_TYPE"].Rows[iType]["ORD_ITEM_ID"].ToString(), out iRemoveItemId);

                        arrFieldName.Add(iOrderId.ToString()); //0
                        arrFieldName.Add(iRemoveItemId.ToString());//1

                        asSqlExecute.Add(CSQLManager.GetSQL(CEnumerator.Modules.ProjectsBL, 2041, arrFieldName));
                    }
                }

                if (oDsInput.Tables.Contains("ADD_ORDER_TYPE") && oDsInput.Tables["ADD_ORDER_TYPE"].Rows.Count > 0)
                {
                    bOrderTypeIdsPresent = true;
                    oDsCustomInput = new DataSet();
                    oCustomProperties = new CCustomProperties(ref this.moBaton);
                    // The rest of the method expects this schema to hold exactly two tables,
                    // INPUT_MAIN and INPUT_PROPERTIES. Collected rows go in only when that count
                    // is 2.
                    oDsCustomInput = oCustomProperties.GetSchemaSaveCustomProperties();

                    // The column is added to the caller's own dataset, so after this call
                    // ADD_ORDER_TYPE carries the generated item ids back to the caller.
                    if (oDsInput.Tables.Contains("ADD_ORDER_TYPE") && !oDsInput.Tables["ADD_ORDER_TYPE"].Columns.Contains("ORD_ITEM_ID"))
                        oDsInput.Tables["ADD_ORDER_TYPE"].Columns.Add("ORD_ITEM_ID", typeof(Int32));

                    for (int iType = 0; iType < oDsInput.Tables["ADD_ORDER_TYPE"].Rows.Count; iType++)
                    {
                        // Each add row gets its own new item id from GetNextId, so two rows with
                        // the same ORDER_TYPE_ID still become two distinct items.
                        iOrderTypeItemId = GetNextId(CEnumerator.Project.Identifiers.OrderTypeId, 1);

                        Int32.TryParse(oDsInput.Tables["ADD_ORDER_TYPE"].Rows[iType]["ORDER_TYPE_ID"].ToString(), out iOrderTypeId);

                        oDsTemp = new DataSet();

                        // MakeParm adds one named, typed parameter row to oDsTemp per call. GetSQL
                        // then builds the ORDER_TYPE insert from these five values. A fresh
                        // oDsTemp per row keeps earlier rows' values out.
                        CSQLManager.MakeParm(ref oDsTemp, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer,
                            iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsTemp, "ORDER_TYPE_ID", CEnumerator.DBManager.DataTypes.Integer,
                            iOrderTypeId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsTemp, "ORD_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer,
                            iOrderTypeItemId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsTemp, "ITEM_NAME", CEnumerator.DBManager.DataTypes.String,
                            oDsInput.Tables["ADD_ORDER_TYPE"].Rows[iType]["ITEM_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsTemp, "SITE_NAME", CEnumerator.DBManager.DataTypes.String,
                            oDsInput.Tables["ADD_ORDER_TYPE"].Rows[iType]["SITE_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        asSqlExecute.Add(CSQLManager.GetSQL("ORDER_TYPE", oDsTemp));

                        // This is the write-back that the ORD_ITEM_ID column added above exists
                        // for.
                        oDsInput.Tables["ADD_ORDER_TYPE"].Rows[iType]["ORD_ITEM_ID"] = iOrderTypeItemId;

                        if (!bSkipCustomProperties && oDsInput.Tables.Contains("ORDER_CUSTOM_PROPERTY")
                            && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"] != null
                            && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                        {
                            // Add rows match properties by ORDER_TYPE_ID, since the item id did
                            // not exist before this call. So two add rows with the same type id
                            // both take the same property rows. The update loop below matches by
                            // ORD_ITEM_ID instead.
                            drArrayProperties = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].
                                Select("OBJECT_TYPE = " + (int)CEnumerator.Project.Objects.ProjectsOrderType + " AND OBJECT_ID = " + iOrderTypeId);

                            if (drArrayProperties.Length > 0)
                            {
                                if (oDsCustomInput != null && oDsCustomInput.Tables.Count == 2)
                                {
                                    drRow = oDsCustomInput.Tables["INPUT_MAIN"].NewRow();
                                    // PROCESS_ID ties the INPUT_MAIN row to its INPUT_PROPERTIES
                                    // rows. Add rows 0, 1 and 2 get process ids 1, 2 and 3.
                                    drRow["PROCESS_ID"] = iType + 1;

                                    // Properties are saved under the ProjectsOrderTypeProps object
                                    // type against the new item id, not under the type id they
                                    // were matched on.
                                    drRow["OBJECT_TYPE"] = (int)CEnumerator.Project.Objects.ProjectsOrderTypeProps;
                                    drRow["OBJECT_ID"] = iOrderTypeItemId;

                                    oDsCustomInput.Tables["INPUT_MAIN"].Rows.Add(drRow);

                                    for (int iCount = 0; iCount < drArrayProperties.Length; iCount++)
                                    {
                                        drRow = oDsCustomInput.Tables["INPUT_PROPERTIES"].NewRow();
                                        drRow["PROCESS_ID"] = iType + 1;

                                        drRow["CHAR_FIELD"] = drArrayProperties[iCount]["CHAR_FIELD"].ToString();
                                        drRow["CHAR_VALUE"] = drArrayProperties[iCount]["CHAR_VALUE"].ToString();
                                        // LOV_ID is copied as the raw object, so DBNull stays
                                        // DBNull, while the two char fields are converted to
                                        // strings.
                                        drRow["LOV_ID"] = drArrayProperties[iCount]["LOV_ID"];

                                        oDsCustomInput.Tables["INPUT_PROPERTIES"].Rows.Add(drRow);
                                    }
                                    // AcceptChanges marks the collected rows as unchanged. They
                                    // stay in the tables and are read back by process id further
                                    // down.
                                    oDsCustomInput.AcceptChanges();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This flag later decides whether the update branch must fetch its own schema
                    // and whether process ids need an offset.
                    bOrderTypeIdsPresent = false;
                }

                if (oDsInput.Tables.Contains("UPDATE_ORDER_TYPE") && oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows.Count > 0)
                {
                    // With no add rows, the schema has not been fetched yet. It is fetched here so
                    // update properties have tables to go into.
                    if (!bOrderTypeIdsPresent)
                    {
                        oDsCustomInput = new DataSet();
                        oCustomProperties = new CCustomProperties(ref this.moBaton);
                        oDsCustomInput = oCustomProperties.GetSchemaSaveCustomProperties();
                    }

                    // With 3 add rows, update row 0 gets process id 1 + 3 = 4, and update row 1
                    // gets 5.
                    int iProcessOffset = bOrderTypeIdsPresent ? oDsInput.Tables["ADD_ORDER_TYPE"].Rows.Count : 0;

                    for (int iType = 0; iType < oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows.Count; iType++)
                    {
                        oDsTemp = new DataSet();

                        sModified = String.Empty;

                        iOrderTypeItemId = -1;

                        // An ORD_ITEM_ID that does not parse becomes 0. That 0 is then used both
                        // in the update statement and in the property lookup.
                        Int32.TryParse(oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[iType]["ORD_ITEM_ID"].ToString(), out iOrderTypeItemId);

                        // An empty ORDER_TYPE_ID leaves the stored type unchanged, because no
                        // parameter is made for it.
                        if (oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[iType]["ORDER_TYPE_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, "ORDER_TYPE_ID", CEnumerator.DBManager.DataTypes.Integer,
                                oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[iType]["ORDER_TYPE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        // Three cases per text column: a non-empty value sets it; an empty string
                        // that is not DBNull sets it to null; DBNull leaves the column out of the
                        // update. For example, ITEM_NAME "" clears the name, while ITEM_NAME
                        // DBNull keeps the old one.
                        if (oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[iType]["ITEM_NAME"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, "ITEM_NAME", CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[iType]["ITEM_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else if (oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[iType]["ITEM_NAME"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, "ITEM_NAME", CEnumerator.DBManager.DataTypes.String,
                                null, CEnumerator.DBManager.DBOperators.Equal);
                        }

                        if (oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[iType]["SITE_NAME"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, "SITE_NAME", CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[iType]["SITE_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }
                        else if (oDsInput.Tables["UPDATE_ORDER_TYPE"].Rows[iType]["SITE_NAME"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, "SITE_NAME", CEnumerator.DBManager.DataTypes.String,
                                null, CEnumerator.DBManager.DBOperators.Equal);
                        }

                        // An update row that changes no column adds no SQL, but its custom
                        // properties are still collected below.
                        if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                        {
                            // GetSetStatement turns the collected parameters into the assignment
                            // text, using the client time zone from moBaton. Template 1012 then
                            // takes that text at index 0, the item id at 1 and the order id at 2.
                            sModified = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oDsTemp);

                            arrFieldName = new List<string>();

                            arrFieldName.Add(sModified.ToString()); //0
                            arrFieldName.Add(iOrderTypeItemId.ToString()); //1
                            arrFieldName.Add(iOrderId.ToString()); //2

                            asSqlExecute.Add(CSQLManager.GetSQL(CEnumerator.Modules.ProjectsBL, 1012, arrFieldName));
                        }

                        if (!bSkipCustomProperties && oDsInput.Tables.Contains("ORDER_CUSTOM_PROPERTY")
                            && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"] != null
                            && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                        {
                            // Update rows match properties by the existing ORD_ITEM_ID, which is
                            // the same id the properties are saved under.
                            drArrayProperties = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].
                                Select("OBJECT_TYPE = " + (int)CEnumerator.Project.Objects.ProjectsOrderType + " AND OBJECT_ID = " + iOrderTypeItemId);

                            if (drArrayProperties.Length > 0)
                            {
                                if (oDsCustomInput != null && oDsCustomInput.Tables.Count == 2)
                                {
                                    drRow = oDsCustomInput.Tables["INPUT_MAIN"].NewRow();
                                    // PROCESS_ID for update rows continues after the add rows, so
                                    // both loops produce distinct PROCESS_ID values in one
                                    // oDsCustomInput.
                                    drRow["PROCESS_ID"] = iType + 1 + iProcessOffset;

                                    drRow["OBJECT_TYPE"] = (int)CEnumerator.Project.Objects.ProjectsOrderTypeProps;
                                    drRow["OBJECT_ID"] = iOrderTypeItemId;

                                    oDsCustomInput.Tables["INPUT_MAIN"].Rows.Add(drRow);

                                    for (int iCount = 0; iCount < drArrayProperties.Length; iCount++)
                                    {
                                        drRow = oDsCustomInput.Tables["INPUT_PROPERTIES"].NewRow();
                                        drRow["PROCESS_ID"] = iType + 1 + iProcessOffset;

                                        drRow["CHAR_FIELD"] = drArrayProperties[iCount]["CHAR_FIELD"].ToString();
                                        drRow["CHAR_VALUE"] = drArrayProperties[iCount]["CHAR_VALUE"].ToString();
                                        drRow["LOV_ID"] = drArrayProperties[iCount]["LOV_ID"];

                                        oDsCustomInput.Tables["INPUT_PROPERTIES"].Rows.Add(drRow);
                                    }
                                    oDsCustomInput.AcceptChanges();
                                }
                            }
                        }
                    }
                }

                // Removes, inserts and updates all go to ExecuteSQL as one list, in the order
                // remove, add, update. With no list entries and no collected properties, the
                // result is None rather than Success.
                if (asSqlExecute.Count > 0 || (oDsCustomInput != null && oDsCustomInput.Tables.Count == 2
                    && oDsCustomInput.Tables[0].Rows.Count > 0 && oDsCustomInput.Tables[1].Rows.Count > 0))
                {
                    // If the statements fail, ProjectTypesNotSaved is added and Error is returned
                    // before any custom property is saved.
                    if (asSqlExecute.Count > 0 && oDBManager.ExecuteSQL(asSqlExecute) != CEnumerator.ReturnCode.Success)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects,
                            (int)CEnumerator.Messages.ProjectTypesNotSaved));

                        return oReturnCode;
                    }

                    // oCustomProperties is set here, because oDsCustomInput only gets two tables
                    // through an instance created in the add or update branch.
                    if (oDsCustomInput != null && oDsCustomInput.Tables.Count == 2
                        && oDsCustomInput.Tables[0].Rows.Count > 0 && oDsCustomInput.Tables[1].Rows.Count > 0)
                    {
                        oTools = new CTools(ref moBaton);

                        int iCount = 0, iProcessId = -1;

                        // Each INPUT_MAIN row holds one process id, so this loop runs one save per
                        // add or update row that had properties.
                        iCount = oDsCustomInput.Tables["INPUT_MAIN"].Rows.Count;

                        for (int iType = 0; iType < iCount; iType++)
                        {
                            oDsOutput = new DataSet();

                            Int32.TryParse(oDsCustomInput.Tables["INPUT_MAIN"].Rows[iType]["PROCESS_ID"].ToString(), out iProcessId);

                            // GetSingleProcessInputData narrows the shared dataset to the rows of
                            // one process id, so each save sees one item's properties.
                            oDsOutput = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsCustomInput, true);

                            // The first failed save returns Error. The SQL already run and any
                            // earlier property saves are not undone here.
                            if (oCustomProperties.SaveCustomProperties(ref oDsOutput) != CEnumerator.ReturnCode.Success)
                            {
                                return oReturnCode;
                            }
                        }
                    }

                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    oReturnCode = CEnumerator.ReturnCode.None;
                }
            }
            catch (Exception exc)
            {
                // The exception text is passed as the message's field 0, and Error is returned.
                arrFieldName = new List<string>();
                arrFieldName.Add(exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectsBL,
                    (int)CEnumerator.Messages.ApplicationError, arrFieldName));
                return oReturnCode;
            }
            finally
            {
                // The exit diagnosis runs on every path, including early returns and the catch.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                asSqlExecute = null;
                oTools = null;
                oDsTemp = null;
                oDsCustomInput = null;
                oDBManager = null;
                oCustomProperties = null;
                oDsOutput = null;
                arrFieldName = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// Builds the empty input dataset that RefreshWorkflow expects. It has five tables, each
        /// with a PROCESS_ID column. There is no catch block, so an exception from CTools reaches
        /// the caller after the finally block logs the exit.
        /// </summary>
        public DataSet GetSchemaRefreshWorkflow()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDtSchema = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);

                oDsSchema = new DataSet();

                #region Input Main

                // INPUT_MAIN holds one row per process with the order id to refresh.
                // RefreshWorkflow reads ORDER_ID from row 0 only.
                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer);

                oDsSchema.Tables.Add(oDtSchema);

                #endregion

                #region Input Add Resources
                
                // Login names to add to the workflow, linked to INPUT_MAIN by PROCESS_ID.
                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_ADD_RESOURCES";

                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, true);

                oDsSchema.Tables.Add(oDtSchema);

                #endregion

                #region Input Remove Resources

                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_REMOVE_RESOURCES";

                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String);

                oDsSchema.Tables.Add(oDtSchema);

                #endregion

                #region Input Add Role

                // The role tables pair a login name with a GROUP_CODE, also linked by PROCESS_ID.
                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_ADD_ROLE";

                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDtSchema, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Integer, true);

                oDsSchema.Tables.Add(oDtSchema);

                #endregion

                #region Input Remove Role

                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_REMOVE_ROLE";

                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDtSchema, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Integer, true);

                oDsSchema.Tables.Add(oDtSchema);

                #endregion

                // A primary key on PROCESS_ID makes a second INPUT_MAIN row with the same process
                // id fail when it is added.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] {
                    oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDtSchema = null;
            }

            return oDsSchema;
        }

        /// <summary>
        /// Returns Success only when all five tables pass ValidateInputDataTable. It returns Error
        /// for null input, for fewer than five tables, or when any table fails. All five tables are
        /// validated even after one fails, so every problem's messages are collected.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRefreshWorkflow(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Error;
            string sTableName = String.Empty;
            string sPrimaryKeys = String.Empty;
            string sSecondaryKeys = String.Empty;
            List<CMessage> oMessages = null;
            List<string> arrFieldName = null;
            bool bInputMain = false, bInputAddResources = false, bInputRemoveResources = false,
                bInputAddRole = false, bInputRemoveRole = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    // Fewer than five tables gets its own WorkflowInputMissing message instead of
                    // per-table messages.
                    if (oDsInput.Tables.Count < 5)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects,
                            (int)CEnumerator.Messages.WorkflowInputMissing));

                        return oReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sPrimaryKeys = "PROCESS_ID,ORDER_ID";
                    sSecondaryKeys = "PROCESS_ID,ORDER_ID";

                    // For INPUT_MAIN the secondary keys are always passed, even with a single row.
                    bInputMain = oTools.ValidateInputDataTable(CEnumerator.Modules.ProjectsBL,
                        ref oMessages, ref oDsInput, sTableName,
                        sPrimaryKeys, sSecondaryKeys);

                    bInputAddResources = false;

                    sTableName = "INPUT_ADD_RESOURCES";
                    sPrimaryKeys = "PROCESS_ID,LOGIN_NAME";

                    sSecondaryKeys = String.Empty;

                    // Secondary keys are passed only when the table has more than one row. With
                    // zero or one row there is nothing to compare, so an empty string is passed.
                    if (oDsInput.Tables.Contains("INPUT_ADD_RESOURCES") && oDsInput.Tables["INPUT_ADD_RESOURCES"] != null 
                        && oDsInput.Tables["INPUT_ADD_RESOURCES"].Rows.Count > 1)
                    {
                        sSecondaryKeys = "PROCESS_ID,LOGIN_NAME";
                    }

                    bInputAddResources = oTools.ValidateInputDataTable(CEnumerator.Modules.ProjectsBL,
                        ref oMessages, ref oDsInput, sTableName,
                        sPrimaryKeys, sSecondaryKeys);

                    bInputRemoveResources = false;

                    sTableName = "INPUT_REMOVE_RESOURCES";
                    sPrimaryKeys = "PROCESS_ID,LOGIN_NAME";

                    sSecondaryKeys = String.Empty;

                    if (oDsInput.Tables.Contains("INPUT_REMOVE_RESOURCES") && oDsInput.Tables["INPUT_REMOVE_RESOURCES"] != null
                        && oDsInput.Tables["INPUT_REMOVE_RESOURCES"].Rows.Count > 1)
                    {
                        sSecondaryKeys = "PROCESS_ID,LOGIN_NAME";
                    }

                    bInputRemoveResources = oTools.ValidateInputDataTable(CEnumerator.Modules.ProjectsBL,
                        ref oMessages, ref oDsInput, sTableName,
                        sPrimaryKeys, sSecondaryKeys);

                    bInputAddRole = false;

                    sTableName = "INPUT_ADD_ROLE";
                    sPrimaryKeys = "PROCESS_ID,LOGIN_NAME,GROUP_CODE";

                    sSecondaryKeys = String.Empty;

                    // For role tables the secondary keys, PROCESS_ID and LOGIN_NAME, are narrower
                    // than the primary keys, which also include GROUP_CODE.
                    if (oDsInput.Tables.Contains("INPUT_ADD_ROLE") && oDsInput.Tables["INPUT_ADD_ROLE"] != null
                        && oDsInput.Tables["INPUT_ADD_ROLE"].Rows.Count > 1)
                    {
                        sSecondaryKeys = "PROCESS_ID,LOGIN_NAME";
                    }

                    bInputAddRole = oTools.ValidateInputDataTable(CEnumerator.Modules.ProjectsBL,
                        ref oMessages, ref oDsInput, sTableName,
                        sPrimaryKeys, sSecondaryKeys);

                    bInputRemoveRole = false;

                    sTableName = "INPUT_REMOVE_ROLE";
                    sPrimaryKeys = "PROCESS_ID,LOGIN_NAME,GROUP_CODE";

                    sSecondaryKeys = String.Empty;

                    if (oDsInput.Tables.Contains("INPUT_REMOVE_ROLE") && oDsInput.Tables["INPUT_REMOVE_ROLE"] != null
                        && oDsInput.Tables["INPUT_REMOVE_ROLE"].Rows.Count > 1)
                    {
                        sSecondaryKeys = "PROCESS_ID,LOGIN_NAME";
                    }

                    bInputRemoveRole = oTools.ValidateInputDataTable(CEnumerator.Modules.ProjectsBL,
                        ref oMessages, ref oDsInput, sTableName,
                        sPrimaryKeys, sSecondaryKeys);

                    if (bInputMain && bInputAddResources && bInputRemoveResources && bInputAddRole && bInputRemoveRole)
                    {
                        oReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception exc)
            {
                arrFieldName = new List<string>();
                arrFieldName.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectsBL,
                    (int)CEnumerator.Messages.ApplicationError, arrFieldName));
            }
            finally
            {
                // Messages are moved to moBaton in the finally block, so they are kept whether the
                // method returns normally or through the catch.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oMessages = null;
                sPrimaryKeys = null;
                arrFieldName = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// The dataset is passed by ref because, when PROCESS_DETAILS comes back, the caller's
        /// reference is replaced with a new dataset. The return value is the
        /// RefreshWorkflow_ToUsers result, forced to Error if the CC step fails.
        /// </summary>
        public CEnumerator.ReturnCode RefreshWorkflow(ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Error;
            List<string> arrFieldName = null;
            DataTable dtProcess = new DataTable();
            int iOrderId = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                new CDBManager(ref moBaton);

                // At least five tables and a non-empty INPUT_MAIN are required. The throw lands in
                // the catch below as an ApplicationError message.
                if (oDsInput == null || oDsInput.Tables.Count < 5
                    || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ProjectsBL,
                        (int)CEnumerator.Messages.MissingInputData));
                }

                // Only Error stops here; as shown, the validator returns either Error or Success.
                if (ValidateDataRefreshWorkflow(oDsInput) == CEnumerator.ReturnCode.Error)
                {
                    return oReturnCode;
                }

                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                // A login named ADMIN, in any letter case, skips the check. Any other login needs
                // Allow for Update on this order, or the call returns Error with no message added
                // here.
                if (!this.moBaton.msLoginName.ToUpper().Equals("ADMIN")
                    && new CSecurity(ref this.moBaton).CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.Order,
                    iOrderId, CEnumerator.Project.Security.Update, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                {
                    return oReturnCode;
                }

                // Both steps always run. A non-Error result from the CC step does not replace the
                // result from the first step; for example, ToUsers Error with CcUsers Success
                // still returns Error.
                oReturnCode = RefreshWorkflow_ToUsers(ref oDsInput);

                if (RefreshWorkflow_CcUsers(ref oDsInput) == CEnumerator.ReturnCode.Error)
                {
                    oReturnCode = CEnumerator.ReturnCode.Error;
                }

                // The table is copied out first because a DataTable that belongs to one DataSet
                // cannot be added to another. After this, the caller sees only the PROCESS_DETAILS
                // copy, and the original input tables are gone from its reference.
                if (oDsInput.Tables.Contains("PROCESS_DETAILS") && oDsInput.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                {
                    dtProcess = oDsInput.Tables["PROCESS_DETAILS"].Copy();

                    oDsInput = new DataSet();

                    oDsInput.Tables.Add(dtProcess.Copy());
                }

                // The refresh is logged against the order even when one of the two steps returned
                // Error.
                LogOperation(CEnumerator.Project.Operations.OrderWorkflowRefreshed, CEnumerator.Objects.Order, iOrderId, 0, "Workflow refreshed.");
            }
            catch (Exception exc)
            {
                arrFieldName = new List<string>();
                arrFieldName.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProjectsBL,
                    (int)CEnumerator.Messages.ApplicationError, arrFieldName));
                // The exception text becomes field 0 of the ApplicationError message, and Error is
                // returned.
                return oReturnCode;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                arrFieldName = null;
                dtProcess = null;
            }
            return oReturnCode;
        }
    }
}
