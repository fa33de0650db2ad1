/*
 * Validates and runs two kinds of admin request carried in DataSets: one that runs a batch of
 * numbered SQL statements for each custom UI view id paired with a genealogy key, and one listing
 * properties to add to or remove from a user group's restriction list. For the second kind, the
 * code here builds the input schema and validates the request. CustomUIViewDeLink calls
 * ValidateCustomUIViewDeLink. That method calls ValidateDataCustomUIViewDeLink for table shape,
 * then checks the genealogy key, the admin login and the view ids against the database.
 * ValidateManagePropertyRestriction follows the same two-level pattern with
 * ValidateDataManagePropertyRestriction and the tables that GetSchemaManagePropertyRestriction
 * builds. Each method reports problems by appending to the shared moBaton.Messages, returns
 * ciSucceeded or ciFailed, and logs entry and exit through CDiagnostics.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using System.Web;
using System.Web.Security;
using Newtonsoft.Json;

#endregion

namespace PelvaNix {
    public partial class CUtility {

        #region View DeLink
        /// <summary>
        /// Validates the data for CustomUIViewDeLink
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataCustomUIViewDeLink(DataSet oDsInput) {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as ciFailed so every early return and the catch report failure; only the
            // final test of both table results turns it into success.
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.ciFailed;

            string sTableName = string.Empty;
            string sPKColumns = string.Empty;
            string sRequiredColumns = string.Empty;
            // Table-level messages are gathered here and appended to moBaton.Messages in the
            // finally block, so they reach the caller even when an early return or an exception
            // ends the method.
            List<CMessage> loMessages = null;
            List<string> Parms = null;
            bool bMain = false;
            bool bDispDTL = false;

            try {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciEntry);

                if (oDsInput != null) {
                    loMessages = new List<CMessage>();

                    //Check if DS has tables
                    if (oDsInput.Tables.Count < 1) {
                        // Returning inside try still runs finally, so the exit diagnosis is
                        // logged; loMessages is still empty at this point, so nothing extra is
                        // appended.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 36, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                        //The dataset received is incorrect.Please do not modify WrenchSOAP library's message files.
                        return nReturn;
                    }
                    CTools goCTools = new CTools(ref moBaton);

                    //'Input table validation.

                    sTableName = "INPUT_MAIN";
                    sRequiredColumns = "PROCESS_ID,GENO_KEY";
                    sPKColumns = "PROCESS_ID,GENO_KEY";

                    // ValidateInputDataTable gets the table name, the comma-separated required
                    // columns and the key columns, and can add messages to loMessages through its
                    // ref parameter; INPUT_MAIN is keyed on PROCESS_ID and GENO_KEY together.
                    bMain = goCTools.ValidateInputDataTable(CEnumerator.Modules.goUtility, ref loMessages, ref oDsInput, sTableName, sRequiredColumns, sPKColumns);

                    sTableName = "INPUT_VIEW_DTL";
                    sRequiredColumns = "PROCESS_ID,CUST_UI_VIEW_ID";
                    // Key columns are passed only when INPUT_VIEW_DTL exists and has rows; for an
                    // absent or empty table an empty key list is sent while the required columns
                    // are still passed.
                    if (oDsInput.Tables["INPUT_VIEW_DTL"] != null && oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count > 0) {
                        sPKColumns = "PROCESS_ID,CUST_UI_VIEW_ID";
                    } else {
                        sPKColumns = string.Empty;
                    }

                    bDispDTL = goCTools.ValidateInputDataTable(CEnumerator.Modules.goUtility, ref loMessages, ref oDsInput, sTableName, sRequiredColumns, sPKColumns);

                    // Both table results are computed before this test, so messages for both
                    // tables are collected even when the first one fails.
                    if (bMain && bDispDTL) {
                        nReturn = CEnumerator.ReturnCode.ciSucceeded;
                    }
                } else {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                    //The input dataset is null. Please check whether the correct dataset is being selected. Else do not change the WrenchSOAP library's message file.
                }
            } catch (Exception ex) {
                Parms = new List<string>();
                Parms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 1, Parms, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
            } finally {
                if (loMessages != null && loMessages.Count > 0) {
                    moBaton.Messages.AddRange(loMessages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciExit);
                Parms = null;
                loMessages = null;
                oDiag = null;
            }
            return nReturn;
        }
        /// <summary>
        /// Performs various validation on CustomUIViewDeLink data
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateCustomUIViewDeLink(DataSet oDsInput) {
            CDiagnostics oDiagnis = new CDiagnostics(ref moBaton);
            // Stays ciFailed unless every check passes; the catch leaves it untouched.
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.ciFailed;
            CDBManager oCDBMgr = null;
            CTools oCTools = null;
            string sSQL = string.Empty;
            List<string> Parms = null;
            List<string> lsStr = null;
            List<string> sSQLParms = null;
            DataTable dtProcessDetails = null;
            DataSet oDs = null;
            // Cleared by a failed check instead of returning at once, so the admin check and the
            // view-id check both run and each can record a PROCESS_DETAILS row.
            bool blIsValid = true;
            int nLotKey = -1;
            string sColName = string.Empty;

            try {
                oDiagnis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciEntry);

                oCDBMgr = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);

                // Needs at least two tables and a row in INPUT_MAIN, because the first INPUT_MAIN
                // row is read below without further checks.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                    //The input dataset is null. Please check whether the correct dataset is being selected. Else do not change the WrenchSOAP library's message file.
                    return nReturn;
                }

                if (ValidateDataCustomUIViewDeLink(oDsInput) == CEnumerator.ReturnCode.ciFailed) {
                    return nReturn;
                }

                oCDBMgr = new CDBManager(ref moBaton);

                //process error datatable
                dtProcessDetails = new DataTable();
                // With no PROCESS_DETAILS table from the caller, a fresh one is added to the
                // input; otherwise a separate table is built and its rows reach the input only
                // through the Merge below.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS")) {
                    dtProcessDetails = oCTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(dtProcessDetails);
                } else {
                    dtProcessDetails = oCTools.CreateTableProcessDetails();
                }

                // int.TryParse sets nLotKey to 0 when GENO_KEY is not a whole number, replacing
                // the initial -1, so a bad key is looked up as key 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out nLotKey);

                //to get the genealogy string
                oDs = new DataSet();
                // A one-condition parameter set, GENO_KEY equal to the parsed key, is used to read
                // GENEALOGY_STRING from GENEALOGY into sSQL, which is later passed to every
                // FillProcessDetails call.
                CSQLManager.MakeParm(ref oDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.ciString, nLotKey.ToString(), CEnumerator.DBManager.DBOperators.ciEqual);
                oCDBMgr.GetFieldValue<string>("GENEALOGY", "GENEALOGY_STRING", ref sSQL, oDs);

                // An empty or missing genealogy string ends validation with message 275 before any
                // PROCESS_DETAILS row is written.
                if (string.IsNullOrEmpty(sSQL)) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 275, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                    return nReturn;
                }

                // A non-admin login is recorded, but validation continues so the view ids are
                // still checked; the detail row uses the text of the message just added, the last
                // one in moBaton.Messages.
                if (!oCTools.IsAdminUser(moBaton.msLoginName)) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 317, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                    //User is not a Admin and does not have the priviledges to View Delink.
                    oCTools.FillProcessDetails(dtProcessDetails, nLotKey, "View DeLink", CEnumerator.Objects.ciLotByLot, nLotKey, sSQL, CEnumerator.ReturnCode.ciFailed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.ciError);
                    blIsValid = false;
                }

                lsStr = new List<string>();
                lsStr.Add(nLotKey.ToString());
                // The second parameter is the distinct CUST_UI_VIEW_ID values joined by commas,
                // e.g. rows with ids 7, 9, 7 give "7,9"; Field<int> expects the column to hold int
                // values.
                lsStr.Add(string.Join(",", oDsInput.Tables["INPUT_VIEW_DTL"].AsEnumerable().Select(row => row.Field<int>("CUST_UI_VIEW_ID")).Distinct().ToArray()));
                sSQLParms = new List<string>();

                sSQLParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.goUtility, 167, lsStr));
                oDs = new DataSet();
                // Query 167 gets the lot key and the id list; the check passes only when its first
                // result table has exactly as many rows as INPUT_VIEW_DTL, e.g. three input rows
                // with two returned rows fail with message 128.
                if (oCDBMgr.GetData(sSQLParms, false).Tables[0].Rows.Count != oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count) {

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 128, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                    //UCView_ID is invalid. Note that this message will also be thrown when the ucview_id is an empty string.
                    oCTools.FillProcessDetails(dtProcessDetails, nLotKey, "View DeLink", CEnumerator.Objects.ciLotByLot, nLotKey, sSQL, CEnumerator.ReturnCode.ciFailed, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.ciError);
                    blIsValid = false;
                }

                //the BlIsValid indicates whether the row is valid or not.
                if (blIsValid) {
                    nReturn = CEnumerator.ReturnCode.ciSucceeded;
                }
                //if the BlIsValid is false, the process details are merged into the input
                else {
                    nReturn = CEnumerator.ReturnCode.ciFailed;
                    // Merge folds the failure rows into the input's PROCESS_DETAILS table, so the
                    // caller can read which checks failed for this lot.
                    oDsInput.Merge(dtProcessDetails );
                }
            } catch (Exception ex) {
                Parms = new List<string>();
                Parms.Add(ex.Message);
                // Any exception is reported as message 1 carrying the exception text, and the
                // method returns ciFailed.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 1, Parms, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
            } finally {
                oDiagnis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciExit);
                oDiagnis = null;
                oCDBMgr = null;
                Parms = null;
                oCTools = null;
                oDs = null;
                lsStr = null;
                sSQLParms = null;
            }
            return nReturn;
        }
        /// <summary>
        /// Performs view delink
        /// </summary>
        /// <returns></returns>
        public CEnumerator.ReturnCode CustomUIViewDeLink(DataSet oDsInput) {
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.ciFailed;
            CDiagnostics oDiagnis = new CDiagnostics(ref moBaton);
            CDBManager oCDBMgr = null;
            List<string> SQLs = null;
            List<string> Parms = null;

            try {
                oDiagnis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciEntry);

                // Refuses a null or short DataSet before any validation call, using the same shape
                // test as the validator.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                    //The input dataset is null. Please check whether the correct dataset is being selected. Else do not change the WrenchSOAP library's message file.
                    return nReturn;
                }

                // The validator runs the table checks, the genealogy lookup, the admin check and
                // the view-id check; any failure stops here before any statement is built.
                if (ValidateCustomUIViewDeLink(oDsInput) == CEnumerator.ReturnCode.ciFailed) {
                    return nReturn;
                }

                SQLs = new List<string>();
                oCDBMgr = new CDBManager(ref moBaton);

                if (oDsInput.Tables.Contains("INPUT_VIEW_DTL") && oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count > 0) {
                    for (int i = 0; i < oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count; i++) {
                        Parms = new List<string>();
                        // GENO_KEY is passed as its raw text here, whereas validation used the
                        // parsed int; every row uses the same key with its own CUST_UI_VIEW_ID.
                        Parms.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString());
                        Parms.Add(oDsInput.Tables["INPUT_VIEW_DTL"].Rows[i]["CUST_UI_VIEW_ID"].ToString());
                        // Each view row adds three statements in the order 2043, 2044, 2040, so
                        // two rows produce six statements in one batch.
                        SQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.goUtility, 2043, Parms));
                        SQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.goUtility, 2044, Parms));
                        SQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.goUtility, 2040, Parms));
                    }
                }

                //executes all the sql statements
                if (SQLs.Count > 0 && oCDBMgr.ExecuteSQL(SQLs) == CEnumerator.ReturnCode.ciSucceeded) {
                    // Success needs at least one built statement and a successful ExecuteSQL over
                    // the whole list; with no INPUT_VIEW_DTL rows, nothing is executed and
                    // ciFailed is returned.
                    nReturn = CEnumerator.ReturnCode.ciSucceeded;
                }
            } catch (Exception ex) {
                Parms = new List<string>();
                Parms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 1, Parms, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
            } finally {
                oDiagnis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciExit);
                oDiagnis = null;
                Parms = null;
                oCDBMgr = null;
                SQLs = null;
            }
            return nReturn;
        }
        #endregion

        #region 25/05/23 - BS#10379 - Unique Genealogy String.
        /// <summary>
        /// Returns the input schema for managing property restrictions of a user group.
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaManagePropertyRestriction() {

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // This schema is for callers to fill; its table and column names match those
            // ValidateDataManagePropertyRestriction checks. Only INPUT_MAIN gets a primary key, on
            // PROCESS_ID alone.
            DataSet oDsCustType = null;
            DataTable dtCustType = null;

            // There is no catch, so an exception while building the tables reaches the caller
            // after finally logs the exit.
            try {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciEntry);

                CTools oCTools = new CTools(ref moBaton);
                dtCustType = new DataTable();
                oDsCustType = new DataSet();

                //Perform checks and Create data table input_main.
                dtCustType.TableName = "INPUT_MAIN";
                // Every column in all three tables is added with the string type through
                // AddInputDataColumn.
                oCTools.AddInputDataColumn(ref dtCustType, "PROCESS_ID", CEnumerator.DBManager.DataTypes.ciString);
                oCTools.AddInputDataColumn(ref dtCustType, "GROUP_CODE", CEnumerator.DBManager.DataTypes.ciString);
                oDsCustType.Tables.Add(dtCustType);

                //Perform checks and Create data table INPUT_ADD_PROPERTY.
                dtCustType = new DataTable();
                // dtCustType is replaced with a new DataTable before each table, because the
                // previous one now belongs to oDsCustType.
                dtCustType.TableName = "INPUT_ADD_PROPERTY";
                oCTools.AddInputDataColumn(ref dtCustType, "PROCESS_ID", CEnumerator.DBManager.DataTypes.ciString);
                oCTools.AddInputDataColumn(ref dtCustType, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.ciString);
                oDsCustType.Tables.Add(dtCustType);

                //Perform checks and Create data table INPUT_REMOVE_PROPERTY.
                dtCustType = new DataTable();
                dtCustType.TableName = "INPUT_REMOVE_PROPERTY";
                oCTools.AddInputDataColumn(ref dtCustType, "PROCESS_ID", CEnumerator.DBManager.DataTypes.ciString);
                oCTools.AddInputDataColumn(ref dtCustType, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.ciString);
                oDsCustType.Tables.Add(dtCustType);

                //set the PK
                oDsCustType.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsCustType.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            } finally {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciExit);
                oDiag = null;
                dtCustType = null;
            }
            return oDsCustType;
        }

        /// <summary>
        /// Checks the shape of the three property-restriction tables and returns ciSucceeded only
        /// when all three pass; table messages are appended to moBaton.Messages in finally, even
        /// after an exception.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManagePropertyRestriction(DataSet oDsInput) {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.ciFailed;

            string sTableName = string.Empty;
            string sPKColumns = string.Empty;
            string sRequiredColumns = string.Empty;
            List<CMessage> loMessages = null;
            List<string> Parms = null;
            bool bProductStatus = false;
            bool bLotState = false;
            bool bLotStateEx = false;

            try {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciEntry);

                if (oDsInput != null) {
                    loMessages = new List<CMessage>();

                    //Check if DS has tables
                    if (oDsInput.Tables.Count < 1) {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 36, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                        //The dataset received is incorrect.Please do not modify WrenchSOAP library's message files.
                        return nReturn;
                    }
                    CTools goCTools = new CTools(ref moBaton);

                    //'Input table validation.

                    sTableName = "INPUT_MAIN";
                    sRequiredColumns = "PROCESS_ID,GROUP_CODE";
                    sPKColumns = "PROCESS_ID,GROUP_CODE";

                    // bProductStatus holds the INPUT_MAIN result, bLotState the add table's result
                    // and bLotStateEx the remove table's result.
                    bProductStatus = goCTools.ValidateInputDataTable(CEnumerator.Modules.goUtility, ref loMessages, ref oDsInput, sTableName, sRequiredColumns, sPKColumns);

                    sTableName = "INPUT_ADD_PROPERTY";
                    sRequiredColumns = "PROCESS_ID,PROPERTY_ID";
                    // As with the view-detail table, key columns are sent only for a present,
                    // non-empty table.
                    if (oDsInput.Tables["INPUT_ADD_PROPERTY"] != null && oDsInput.Tables["INPUT_ADD_PROPERTY"].Rows.Count > 0) {
                        sPKColumns = "PROCESS_ID,PROPERTY_ID";
                    } else {
                        sPKColumns = string.Empty;
                    }
                    bLotState = goCTools.ValidateInputDataTable(CEnumerator.Modules.goUtility, ref loMessages, ref oDsInput, sTableName, sRequiredColumns, sPKColumns);

                    sTableName = "INPUT_REMOVE_PROPERTY";
                    sRequiredColumns = "PROCESS_ID,PROPERTY_ID";
                    if (oDsInput.Tables["INPUT_REMOVE_PROPERTY"] != null && oDsInput.Tables["INPUT_REMOVE_PROPERTY"].Rows.Count > 0) {
                        sPKColumns = "PROCESS_ID,PROPERTY_ID";
                    } else {
                        sPKColumns = string.Empty;
                    }
                    bLotStateEx = goCTools.ValidateInputDataTable(CEnumerator.Modules.goUtility, ref loMessages, ref oDsInput, sTableName, sRequiredColumns, sPKColumns);
                    //End  Validation Block.

                    if (bProductStatus & bLotState & bLotStateEx) {
                        // All three validations have already run above, so every table's messages
                        // are collected whichever of them failed.
                        nReturn = CEnumerator.ReturnCode.ciSucceeded;
                    }
                } else {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                    //The input dataset is null. Please check whether the correct dataset is being selected. Else do not change the WrenchSOAP library's message file.
                }
            } catch (Exception ex) {
                Parms = new List<string>();
                Parms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 1, Parms, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
            } finally {
                if (loMessages != null && loMessages.Count > 0) {
                    moBaton.Messages.AddRange(loMessages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciExit);
                Parms = null;
                loMessages = null;
                oDiag = null;
            }
            return nReturn;
        }

        /// <summary>
        /// Validates the input for managing property restrictions of a user group.
        /// </summary>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateManagePropertyRestriction(DataSet oDsInput) {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as ciSucceeded, unlike the other validators, so every failing branch and the
            // catch must set ciFailed; a check that only added a message would still report
            // success.
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.ciSucceeded;
            CDBManager oCDBMgr = null;
            DataSet oDs = null;
            List<string> Parms = null;

            try {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciEntry);
                oCDBMgr = new CDBManager(ref moBaton);

                // Needs at least three tables and a row in INPUT_MAIN; only the first INPUT_MAIN
                // row's GROUP_CODE is used below.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                    //The input dataset is null. Please check whether the correct dataset is being selected. Else do not change the WrenchSOAP library's message file.
                    nReturn = CEnumerator.ReturnCode.ciFailed;
                    return nReturn;
                }

                if (ValidateDataManagePropertyRestriction(oDsInput) != CEnumerator.ReturnCode.ciSucceeded) {
                    nReturn = CEnumerator.ReturnCode.ciFailed;
                    return nReturn;
                }

                oCDBMgr = new CDBManager(ref moBaton);

                //CHECK IF USER IS ADMIN WITH REQUIRED PRIVILEDGES - START
                CTools oCTools = new CTools(ref moBaton);
                // Unlike the view validator, a non-admin login ends validation at once with
                // message 307.
                if (!oCTools.IsAdminUser(moBaton.msLoginName)) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 307, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                    //User is not a Admin and does not have the priviledges to ManagePropertyRestriction.
                    nReturn = CEnumerator.ReturnCode.ciFailed;
                    return nReturn;
                }
                //CHECK IF USER IS ADMIN WITH REQUIRED PRIVILEDGES - END


                // Validate if group code exist or not
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "GROUP_CODE", CEnumerator.DBManager.DataTypes.ciString, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.ciEqual);
                // A zero count of USER_GROUP_MSTR rows matching the group code means the group is
                // unknown, and message 290 is returned.
                if (oCDBMgr.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", oDs) < 1) {

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 290, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                    //Group does not exists.
                    nReturn = CEnumerator.ReturnCode.ciFailed;
                    return nReturn;
                }

                // Validate if PROPERTY_ID exist or not in PROPERTY_MASTER
                // Every INPUT_ADD_PROPERTY and INPUT_REMOVE_PROPERTY row is checked.
                foreach (DataRow drProperty in oDsInput.Tables["INPUT_ADD_PROPERTY"].Rows.Cast<DataRow>().Concat(oDsInput.Tables["INPUT_REMOVE_PROPERTY"].Rows.Cast<DataRow>())) {
                    // Concat keeps its order, so add rows are visited first and then remove rows;
                    // the first PROPERTY_ID missing from PROPERTY_MASTER stops the loop with
                    // message 289.
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.ciString, drProperty["PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.ciEqual);
                    if (oCDBMgr.GetRowCount("PROPERTY_MASTER", "PROPERTY_ID", oDs) < 1) {

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 289, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                        //PROPERTY_ID does not exists.
                        nReturn = CEnumerator.ReturnCode.ciFailed;
                        return nReturn;
                    }

                    // Remove rows need only exist in PROPERTY_MASTER; the restriction-list check
                    // below applies to add rows alone.
                    if (drProperty.Table.TableName != "INPUT_ADD_PROPERTY") {
                        continue;
                    }

                    oDs = new DataSet();
                    // A fresh parameter set holds both PROPERTY_ID and GROUP_CODE, so the count
                    // below matches the exact property and group pair.
                    CSQLManager.MakeParm(ref oDs, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.ciString, drProperty["PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.ciEqual);
                    CSQLManager.MakeParm(ref oDs, "GROUP_CODE", CEnumerator.DBManager.DataTypes.ciString, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.ciEqual);

                    // VALIDATE PROPERTY ID AND GROUP CODE COMBINATION ALREADY EXIST OR NOT
                    if (oCDBMgr.GetRowCount("PROPERTY_USER_GROUP_RESTRICTED_LIST", "PROPERTY_ID", oDs) > 0) {
                        // A pair already in PROPERTY_USER_GROUP_RESTRICTED_LIST cannot be added
                        // again. Adding property P to group G fails with message 82 if that row
                        // exists, while removing P from G never consults the list.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 82, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
                        nReturn = CEnumerator.ReturnCode.ciFailed;
                        return nReturn;
                    }
                }
            } catch (Exception ex) {
                // Needed because nReturn began as ciSucceeded; without it, an exception would be
                // reported as success.
                nReturn = CEnumerator.ReturnCode.ciFailed;
                Parms = new List<string>();
                Parms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.goUtility, 1, Parms, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.ciError);
            } finally {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ciExit);
                oDiag = null;
                Parms = null;
                oCDBMgr = null;
                oDs = null;
            }
            return nReturn;
        }


        #endregion 25/05/23 - BS#10379 - Unique Genealogy String.

    }
}
