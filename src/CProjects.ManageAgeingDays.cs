/*
 * Turns an ageing-days request DataSet into a batch of SQL statements and runs them; it also
 * builds and checks the input shape for genealogy requests. ManageAgeingDays reads rows from
 * REMOVE_GENO_AGEING_DAYS, ADD_GENO_AGEING_DAYS and UPDATE_GENO_AGEING_DAYS, in that order,
 * turning each usable row into one statement through CSQLManager. It then passes the whole list to
 * a single CDBManager.ExecuteSQL call. GetSchemaManageGenealogy returns an empty DataSet with
 * INPUT_MAIN and the ADD, UPDATE and REMOVE genealogy tables, and ValidateDataManageGenealogy
 * checks a DataSet of that shape. Both of those name different tables from the ones
 * ManageAgeingDays reads. All three methods share moBaton, which carries their diagnostics start
 * and end markers and receives their error messages in place of thrown exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CProjects
    {

        #region Agening Days Library

        /// <summary>
        /// this function is for managing Ageing Days 
        /// </summary>
        public CEnumerator.ReturnCode ManageAgeingDays(DataSet oDsInput)
        {
            // Start is logged inside the try and End in the finally, so every exit, including the
            // early return after validation, logs a matching End.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            // Failed is the default result, so a thrown exception, a failed validation or a
            // non-Success ExecuteSQL all return Failed without further assignment.
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Failed;
            DataSet oDsSQLParms = null;
            DataSet oDsExistingData = null;
            List<string> loSQLParms = null;

            List<string> lStatementsToExecute = null;
            string lSQL = string.Empty;
            int lOrderId = -1;
            int lGenoKey = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Needs at least three tables and an INPUT_MAIN whose first row has an integer
                // ORDER_ID. For example, ORDER_ID "A12" fails TryParse and throws; the catch below
                // turns that into a message, so the caller gets Failed rather than an exception.
                // Only row 0 of INPUT_MAIN is ever read.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out lOrderId))
                {
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }

                // Validate input dataset
                if (ValidateManageAgeingDays(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    // Returns the still-Failed code before any statement is built or any database
                    // manager is created.
                    return lReturnCode;
                }

                lStatementsToExecute = new List<string>();

                oDBMgr = new CDBManager(ref moBaton);

                oDsExistingData = new DataSet();
                GetProjectOldData(oDsInput, ref oDsExistingData);

                //// Remove Selected Ageing Days
                if (oDsInput.Tables.Contains("REMOVE_GENO_AGEING_DAYS") && oDsInput.Tables["REMOVE_GENO_AGEING_DAYS"].Rows.Count > 0)
                {
                    // Each remove row gives one statement from the RemoveGenoAgeingDays template;
                    // the parameter list order, GENO_KEY then ORDER_ID, fixes which template slot
                    // each value fills.
                    for (int lRowIndex = 0; lRowIndex < oDsInput.Tables["REMOVE_GENO_AGEING_DAYS"].Rows.Count; lRowIndex++)
                    {
                        // A row whose GENO_KEY is not an integer is skipped silently, with no
                        // message, and the rest of the rows still run.
                        if (!int.TryParse(oDsInput.Tables["REMOVE_GENO_AGEING_DAYS"].Rows[lRowIndex]["GENO_KEY"].ToString(), out lGenoKey))
                        {
                            continue;
                        }

                        loSQLParms = new List<string>();

                        loSQLParms.Add(lGenoKey.ToString());
                        loSQLParms.Add(lOrderId.ToString());

                        lStatementsToExecute.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CEnumerator.SQL.RemoveGenoAgeingDays, loSQLParms));

                    }
                }
                //// Add New Ageing Days

                if (oDsInput.Tables.Contains("ADD_GENO_AGEING_DAYS") && oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows.Count > 0)
                {
                    for (int lRowIndex = 0; lRowIndex < oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows.Count; lRowIndex++)
                    {
                        // A fresh parameter set is made per row so that values from the previous
                        // row are not carried into this statement. Add rows are not checked: a
                        // DBNull cell becomes "" through ToString and is passed as an empty
                        // string.
                        oDsSQLParms = new DataSet();

                        CSQLManager.MakeParm(ref oDsSQLParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.String, lOrderId.ToString());

                        CSQLManager.MakeParm(ref oDsSQLParms, "GENO_KEY", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows[lRowIndex]["GENO_KEY"].ToString());

                        CSQLManager.MakeParm(ref oDsSQLParms, "AGEING_DAYS_LOW", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_LOW"].ToString());
                        CSQLManager.MakeParm(ref oDsSQLParms, "AGEING_DAYS_MEDIUM", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_MEDIUM"].ToString());
                        CSQLManager.MakeParm(ref oDsSQLParms, "AGEING_DAYS_HIGH", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["ADD_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_HIGH"].ToString());

                        // This statement is built from the table name plus the named parameter
                        // set, not from a template and position list as the remove and update
                        // statements are.
                        lStatementsToExecute.Add(CSQLManager.GetSQL("ORDER_GENO_AGEING_DAYS", oDsSQLParms));
                    }
                }

                //// Update Ageing Days
                
                if (oDsInput.Tables.Contains("UPDATE_GENO_AGEING_DAYS") && oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows.Count > 0)
                {
                    for (int lRowIndex = 0; lRowIndex < oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows.Count; lRowIndex++)
                    {
                        oDsSQLParms = new DataSet();

                        // Each of the three columns follows a three-way rule: non-empty text adds
                        // a parameter with that value, an empty string that is not DBNull adds the
                        // parameter with a null value, and DBNull adds nothing, so that column is
                        // left out. For example, LOW "5", MEDIUM "" and HIGH DBNull give LOW =
                        // "5", MEDIUM = null, and no HIGH parameter.
                        if ((oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_LOW"].ToString()).Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsSQLParms, "AGEING_DAYS_LOW", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_LOW"].ToString());
                        } 
                        else if(oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_LOW"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsSQLParms, "AGEING_DAYS_LOW", CEnumerator.DBManager.DataTypes.String, null);
                        }
                        if ((oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_MEDIUM"].ToString()).Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsSQLParms, "AGEING_DAYS_MEDIUM", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_MEDIUM"].ToString());
                        }
                        else if (oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_MEDIUM"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsSQLParms, "AGEING_DAYS_MEDIUM", CEnumerator.DBManager.DataTypes.String, null);
                        }
                        if ((oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_HIGH"].ToString()).Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsSQLParms, "AGEING_DAYS_HIGH", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_HIGH"].ToString());
                        }
                        else if (oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[lRowIndex]["AGEING_DAYS_HIGH"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsSQLParms, "AGEING_DAYS_HIGH", CEnumerator.DBManager.DataTypes.String, null);
                        }

                        // A statement is built only when at least one parameter row exists, so an
                        // update row whose three values are all DBNull produces nothing.
                        if (oDsSQLParms != null && oDsSQLParms.Tables.Count > 0 && oDsSQLParms.Tables[0].Rows.Count > 0)
                        {
                            // GENO_KEY is parsed only after the parameters are built; a
                            // non-integer key skips the row silently, like in the remove loop.
                            if (!int.TryParse(oDsInput.Tables["UPDATE_GENO_AGEING_DAYS"].Rows[lRowIndex]["GENO_KEY"].ToString(), out lGenoKey))
                            {
                                continue;
                            }

                            // The SET clause text is built from the collected parameters with the
                            // caller's client time zone. It becomes the first template argument,
                            // followed by GENO_KEY and ORDER_ID.
                            lSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsSQLParms);

                            loSQLParms = new List<string>();

                            loSQLParms.Add(lSQL);
                            loSQLParms.Add(lGenoKey.ToString());
                            loSQLParms.Add(lOrderId.ToString());

                            lStatementsToExecute.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, CEnumerator.SQL.UpdateGenoAgeingDays, loSQLParms));
                        }
                    }
                }
                
                // Nothing is returned when no statement was queued, for example when the three
                // tables are absent or every row was skipped. With statements queued, only a
                // Success from ExecuteSQL changes the result away from Failed.
                if (lStatementsToExecute.Count > 0)
                {
                    if (oDBMgr.ExecuteSQL(lStatementsToExecute) == CEnumerator.ReturnCode.Success)
                    {
                        lReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    lReturnCode = CEnumerator.ReturnCode.Nothing;
                }
                
            }
            catch (Exception ex)
            {
                // loSQLParms is reused here as the argument list for message 1, which carries the
                // exception text; the return value stays Failed.
                loSQLParms = new List<string>();
                loSQLParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, loSQLParms), string.Empty);
            }
            finally
            {
                // The finally block runs after both normal flow and the catch, closing the
                // diagnostics span before the result is returned.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBMgr = null;
                loSQLParms = null;                
                oDsSQLParms = null;
                lStatementsToExecute = null;
            }
            return lReturnCode;

        }


        /// <summary>
        /// Get the ds structure for managing genealogy
        /// </summary>
        public DataSet GetSchemaManageGenealogy()
        {
            // There is no catch in this method, so any exception reaches the caller; the finally
            // still logs the End marker first.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet lDSInputDataStructure = null;
            DataTable lDTTable = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CTools oTool = new CTools(ref moBaton);

                lDSInputDataStructure = new DataSet();

                //// Main Table

                lDTTable = new DataTable();
                // INPUT_MAIN takes PROCESS_ID and ORDER_ID as string columns, which
                // ManageAgeingDays-style callers parse as integers later.
                lDTTable.TableName = "INPUT_MAIN";

                oTool.AddInputDataColumn(ref lDTTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String);
                oTool.AddInputDataColumn(ref lDTTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.String);

                lDSInputDataStructure.Tables.Add(lDTTable);
                lDTTable = null;

                //// Add Table

                lDTTable = new DataTable();
                // ADD_GENEALOGY rows carry the keys for a new link; unlike UPDATE and REMOVE, they
                // have no ORDER_GENO_ID because no row exists yet.
                lDTTable.TableName = "ADD_GENEALOGY";

                oTool.AddInputDataColumn(ref lDTTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTool.AddInputDataColumn(ref lDTTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, true);
                oTool.AddInputDataColumn(ref lDTTable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, true);
                oTool.AddInputDataColumn(ref lDTTable, "ORD_LCS_ID", CEnumerator.DBManager.DataTypes.Integer, true);


                lDSInputDataStructure.Tables.Add(lDTTable);
                lDTTable = null;

                //// Update Table

                lDTTable = new DataTable();
                // UPDATE_GENEALOGY repeats the add columns and adds ORDER_GENO_ID, which
                // identifies the existing row being changed.
                lDTTable.TableName = "UPDATE_GENEALOGY";

                oTool.AddInputDataColumn(ref lDTTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTool.AddInputDataColumn(ref lDTTable, "ORDER_GENO_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTool.AddInputDataColumn(ref lDTTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, true);
                oTool.AddInputDataColumn(ref lDTTable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Integer, true);
                oTool.AddInputDataColumn(ref lDTTable, "ORD_LCS_ID", CEnumerator.DBManager.DataTypes.Integer, true);


                lDSInputDataStructure.Tables.Add(lDTTable);
                lDTTable = null;

                //// Remove Table

                lDTTable = new DataTable();
                // REMOVE_GENEALOGY needs only PROCESS_ID and ORDER_GENO_ID to identify the row to
                // delete.
                lDTTable.TableName = "REMOVE_GENEALOGY";

                oTool.AddInputDataColumn(ref lDTTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.String);
                oTool.AddInputDataColumn(ref lDTTable, "ORDER_GENO_ID", CEnumerator.DBManager.DataTypes.Integer);

                lDSInputDataStructure.Tables.Add(lDTTable);
                lDTTable = null;

                // Only INPUT_MAIN gets a primary key. Adding two rows with the same PROCESS_ID to
                // it throws a ConstraintException under standard DataTable rules, while the other
                // three tables accept duplicates.
                lDSInputDataStructure.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { lDSInputDataStructure.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };


            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                lDTTable = null;
            }

            return lDSInputDataStructure;
        }


        /// <summary>
        /// Validate the ds before performing SQLs
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageGenealogy(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            // Starts as Failed; it becomes Success only when all four per-table flags end up true.
            CEnumerator.ReturnCode lReturnCode = CEnumerator.ReturnCode.Failed;
            string lTableName = string.Empty;
            string lPrimaryKey = string.Empty;
            string lCompulsory = string.Empty;
            List<CMessage> loValidationMsgs = null;
            List<string> loSQLParms = null;

            bool lMainValidated = false;
            bool lAddValidated = false;
            bool lUpdateValidated = false;
            bool lRemoveValidated = false;
            
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {
                    // Validation messages are collected in this local list and copied to
                    // moBaton.Messages in the finally block, so they are reported even after an
                    // early return or an exception.
                    loValidationMsgs = new List<CMessage>();

                    // Validate the dataset
                    if (oDsInput.Tables.Count < 1)
                    {
                        // A DataSet with no tables at all fails at once with module-specific
                        // message 36; the finally block still runs.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VRF_BizLogic, 36), string.Empty);
                        return lReturnCode;
                    }

                    oTools = new CTools(ref moBaton);

                    //// Validate Input_Main

                    lTableName = "INPUT_MAIN";
                    // INPUT_MAIN is validated whether or not the table is present; PROCESS_ID and
                    // ORDER_ID are both required and together form the key.
                    lCompulsory = "PROCESS_ID,ORDER_ID";
                    lPrimaryKey = "PROCESS_ID,ORDER_ID";

                    // The result is stored rather than returned, so every table is still checked
                    // and all messages are gathered in one pass even if INPUT_MAIN fails.
                    lMainValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref loValidationMsgs, ref oDsInput, lTableName, lCompulsory, lPrimaryKey);

                    //// Validate ADD_GENEALOGY
                    if (oDsInput.Tables.Contains("ADD_GENEALOGY"))
                    {
                        // The optional tables follow one pattern: an absent table counts as valid,
                        // a present table always has its required columns checked, and the key
                        // columns are passed only when the table has rows, with an empty key
                        // string for an empty table.
                        lTableName = "ADD_GENEALOGY";
                        lCompulsory = "PROCESS_ID,GENO_KEY,WF_TEAM_ID";

                        if (oDsInput.Tables["ADD_GENEALOGY"].Rows.Count > 0)
                        {
                            lPrimaryKey = "PROCESS_ID,GENO_KEY,WF_TEAM_ID";
                        }
                        else
                        {
                            lPrimaryKey = string.Empty;
                        }

                        lAddValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref loValidationMsgs, ref oDsInput, lTableName, lCompulsory, lPrimaryKey);
                    }
                    else
                    {
                        lAddValidated = true;
                    }

                    //// Validate UPDATE_GENEALOGY
                    if (oDsInput.Tables.Contains("UPDATE_GENEALOGY"))
                    {
                        lTableName = "UPDATE_GENEALOGY";
                        // Update rows must also carry ORDER_GENO_ID, and it is part of the key
                        // checked for uniqueness.
                        lCompulsory = "PROCESS_ID,GENO_KEY,WF_TEAM_ID,ORDER_GENO_ID";

                        if (oDsInput.Tables["UPDATE_GENEALOGY"].Rows.Count > 0)
                        {
                            lPrimaryKey = "PROCESS_ID,ORDER_GENO_ID,GENO_KEY,WF_TEAM_ID";
                        }
                        else
                        {
                            lPrimaryKey = string.Empty;
                        }

                        lUpdateValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref loValidationMsgs, ref oDsInput, lTableName, lCompulsory, lPrimaryKey);

                    }
                    else
                    {
                        lUpdateValidated = true;
                    }

                    //// Validate REMOVE_GENEALOGY
                    if (oDsInput.Tables.Contains("REMOVE_GENEALOGY"))
                    {
                        lTableName = "REMOVE_GENEALOGY";
                        // Remove rows require only PROCESS_ID and ORDER_GENO_ID, matching the two
                        // columns the schema gives that table.
                        lCompulsory = "PROCESS_ID,ORDER_GENO_ID";

                        if (oDsInput.Tables["REMOVE_GENEALOGY"].Rows.Count > 0)
                        {
                            lPrimaryKey = "PROCESS_ID,ORDER_GENO_ID";
                        }
                        else
                        {
                            lPrimaryKey = string.Empty;
                        }

                        lRemoveValidated = oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref loValidationMsgs, ref oDsInput, lTableName, lCompulsory, lPrimaryKey);
                    }
                    else
                    {
                        lRemoveValidated = true;
                    }

                    // set return code
                    if (lMainValidated && lAddValidated && lUpdateValidated && lRemoveValidated)
                    {
                        // For example, if INPUT_MAIN passes, ADD_GENEALOGY is absent (true),
                        // UPDATE passes but REMOVE fails, the result stays Failed.
                        lReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // A null DataSet gets message 2 and returns Failed; no validation list is
                    // created in that case, so the finally block adds nothing.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2), string.Empty);
                }

            }
            catch (Exception ex)
            {
                loSQLParms = new List<string>();
                loSQLParms.Add(ex.Message);
                // An exception leaves the result Failed and adds message 1 with the exception
                // text; any validation messages gathered before it are still flushed below.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, loSQLParms), string.Empty);
            }
            finally
            {
                // The collected validation messages are appended only when there are any, after
                // both the normal path and the catch.
                if (loValidationMsgs != null && loValidationMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(loValidationMsgs);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oTools = null;
                loValidationMsgs = null;
                lCompulsory = null;
                loSQLParms = null;
            }

            return lReturnCode;
        }

        #endregion Agening Days Library

    }
}
