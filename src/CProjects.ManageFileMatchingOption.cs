/*
 * Applies one batch of changes to an order's file matching options, which have header rows and
 * numbered detail rows. Each change table in the input DataSet (removals, additions and updates)
 * is turned into SQL text, queued in a single list, and run with one ExecuteSQL call inside a
 * transaction. The `finally` block commits when the batch succeeded and rolls back otherwise. New
 * header and detail ids are written back into the caller's input tables. ToSqlNumber turns the key
 * values taken from input rows into numeric text for the SQL.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Manage File Matching Option

        /// <summary>
        /// Returns RetVal_Success when the queued statements ran and committed, RetVal_None when
        /// the input held nothing to do, and RetVal_Failure otherwise; errors are reported through
        /// moBaton.Messages rather than thrown.
        /// </summary>
        public CEnumerator.ReturnCode ManageFileMatchingOption(DataSet oDsInput)
        {
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            CDBManager objDB = null;
            CTools objTool = null;
            // Starts as Failure so that every early return and every exception path leaves the
            // method failing, and the `finally` block rolls back.
            CEnumerator.ReturnCode xRetVal = CEnumerator.ReturnCode.RetVal_Failure;
            // Tracks whether a transaction was opened; `finally` commits or rolls back only when
            // this is RetVal_Success.
            CEnumerator.ReturnCode resCommit = CEnumerator.ReturnCode.RetVal_None;
            List<string> oListParms = null;
            List<string> oListSQLs = null;
            List<string> oBrowseList = null;
            string oSQL = string.Empty;
            string setStatement = string.Empty;
            DataSet oDSExec = null;
            DataSet oDsData = null;
            int fileMatchingID = -1;
            int fileMatchingIDNew = -1;
            int orderID = -1;
            int previousFileMatchingID = 0;
            int slNoNew = 0;
            string newFileMatchingDesc = string.Empty;
            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Trigger_Entry);

                objDB = new CDBManager(ref moBaton);
                objTool = new CTools(ref moBaton);

                // The table indexers used below return null for a missing table, so only
                // INPUT_MAIN must exist, but at least seven tables must be present overall. A
                // failure here throws into the local catch, which records ORDER_ERROR and returns
                // Failure with no transaction open.
                if (oDsInput == null || oDsInput.Tables.Count < 7
                    || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ORDER,
                                        (int)CEnumerator.OrderMessageCodes.ORDER_INPUT_MISSING)));
                }

                // Validate input data
                if (ValidateManageFileMatchingOption(oDsInput) == CEnumerator.ReturnCode.RetVal_Failure)
                    return xRetVal;

                resCommit = objDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BeginTransaction);

                // A failed begin leaves resCommit as Failure, so `finally` neither commits nor
                // rolls back.
                if (resCommit == CEnumerator.ReturnCode.RetVal_Failure)
                {
                    return xRetVal;
                }

                // Statements are only collected from here on and nothing touches the database
                // until ExecuteSQL. The list order is the run order: removals, header insert,
                // detail inserts, header update, then detail updates.
                oListSQLs = new List<string>();

                // Remove the multiple file matching options and its details
                if ((oDsInput.Tables["REMOVE_FILE_OPTIONS"] != null) && (oDsInput.Tables["REMOVE_FILE_OPTIONS"].Rows.Count > 0))
                {
                    // Each removed option queues two statements, with the delete of its details
                    // placed ahead of the delete of its header.
                    for (int i = 0; i < oDsInput.Tables["REMOVE_FILE_OPTIONS"].Rows.Count; i++)
                    {
                        oListParms = new List<string>();
                        // ToSqlNumber means a missing or non-numeric id becomes "0" in the SQL
                        // text instead of failing.
                        oListParms.Add(ToSqlNumber(oDsInput.Tables["REMOVE_FILE_OPTIONS"].Rows[i]["FILE_MATCHING_ID"]));
                        oListSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, (int)CEnumerator.OrderSQLCodes.SP_ORDER_FILE_MATCHING_HDR_DETAIL_DELETE_1_P, oListParms));
                        oListParms = new List<string>();
                        oListParms.Add(ToSqlNumber(oDsInput.Tables["REMOVE_FILE_OPTIONS"].Rows[i]["FILE_MATCHING_ID"]));
                        oListSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, (int)CEnumerator.OrderSQLCodes.SP_ORDER_FILE_MATCHING_HDR_DELETE_1_P, oListParms));
                    }
                }

                // Remove the Multiple file option details
                if ((oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"] != null) && (oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows.Count > 0))
                {
                    // Removes single detail rows, each keyed by the pair FILE_MATCHING_ID and
                    // SL_NO.
                    for (int i = 0; i < oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows.Count; i++)
                    {
                        oListParms = new List<string>();
                        oListParms.Add(ToSqlNumber(oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"]));
                        oListParms.Add(ToSqlNumber(oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows[i]["SL_NO"]));
                        oListSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, (int)CEnumerator.OrderSQLCodes.SP_ORDER_FILE_MATCHING_DTL_DELETE_1_P, oListParms));
                    }
                }

                // Add the multiple file matching options
                if (oDsInput.Tables["ADD_FILE_OPTIONS"] != null && oDsInput.Tables["ADD_FILE_OPTIONS"].Rows.Count > 0)
                {
                    // Adds the id column when the caller left it out, so the new id can be written
                    // back at the end of this block.
                    if (oDsInput.Tables.Contains("ADD_FILE_OPTIONS") && !oDsInput.Tables["ADD_FILE_OPTIONS"].Columns.Contains("FILE_MATCHING_ID"))
                    {
                        oDsInput.Tables["ADD_FILE_OPTIONS"].Columns.Add("FILE_MATCHING_ID", typeof(int));
                    }

                    // Only the first row of ADD_FILE_OPTIONS is used, so at most one header is
                    // created per call.
                    newFileMatchingDesc = oDsInput.Tables["ADD_FILE_OPTIONS"].Rows[0]["FILE_MATCHING_DESC"].ToString();
                    // If ORDER_ID does not parse, TryParse sets orderID to 0 and that value is
                    // inserted.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out orderID);
                    // The id is reserved before the insert so detail rows further down can refer
                    // to it. If this block is skipped, fileMatchingIDNew stays -1.
                    fileMatchingIDNew = GetNextId(CEnumerator.Project.Identifiers.FILE_MATCHING, 1);

                    // Insert of file matching header table
                    oDSExec = new DataSet();
                    CSQLManager.MakeParm(ref oDSExec, "FILE_MATCHING_DESC", CEnumerator.DBManager.DataTypes.DB_STRING, newFileMatchingDesc.ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                    CSQLManager.MakeParm(ref oDSExec, "ORDER_ID", CEnumerator.DBManager.DataTypes.DB_NUMBER, orderID.ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                    CSQLManager.MakeParm(ref oDSExec, "FILE_MATCHING_ID", CEnumerator.DBManager.DataTypes.DB_NUMBER, fileMatchingIDNew.ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                    oListSQLs.Add(CSQLManager.GetSQL(CSQLManager.DatabaseTables.ORDER_FILE_MATCHING_HDR, oDSExec));

                    // Update the ADD_FILE_OPTIONS Table with fileMatchingID
                    oDsInput.Tables["ADD_FILE_OPTIONS"].Rows[0]["FILE_MATCHING_ID"] = fileMatchingIDNew;
                }

                // Unlike the other blocks, this one checks only that the table exists; with zero
                // rows the loop does nothing.
                if (oDsInput.Tables["ADD_FILE_OPTIONS_DTL"] != null)
                {

                    // slNoNew is the running serial number and previousFileMatchingID is the id
                    // that number belongs to. Starting at 0 forces a lookup on the first row,
                    // because the id in use is never 0 at that point.
                    slNoNew = 0;
                    previousFileMatchingID = 0;
                    
                    // Insert of Multiple File matching options detail table
                    for (int i = 0; i < oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows.Count; i++)
                    {
                        oListParms = new List<string>();
                        oDsData = new DataSet();
                        // A blank or non-numeric id parses to 0 and is handled by the next check.
                        int.TryParse(oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"].ToString(), out fileMatchingID);

                        // Detail rows with no positive id belong to the header inserted above. For
                        // example, a row with id 0 after a header got id 9 is stored under 9.
                        if (fileMatchingID <= 0)
                        {
                            fileMatchingID = fileMatchingIDNew;
                        }

                        // When the id differs from the previous row's, numbering restarts from the
                        // SL_NO in the first row that the detail select returns for that id, or
                        // from 0 if none comes back. This lookup reads the database, so it does
                        // not see inserts queued earlier in this call. Numbering therefore carries
                        // over only between consecutive rows with the same id.
                        if (previousFileMatchingID != fileMatchingID)
                        {
                            slNoNew = 0;
                            oListParms = new List<string>();
                            oListParms.Add(fileMatchingID.ToString());
                            oSQL = CSQLManager.GetSQL(CEnumerator.Modules.ORDER, (int)CEnumerator.OrderSQLCodes.SP_ORDER_FILE_MATCHING_DTL_SELECT_1_P, oListParms);
                            oDsData = objDB.GetData(oSQL, false);

                            if (oDsData != null && oDsData.Tables.Count>0 && oDsData.Tables[0].Rows.Count>0)
                            {
                                int.TryParse(oDsData.Tables[0].Rows[0]["SL_NO"].ToString(), out slNoNew);
                            }
                        }

                        // Worked example: detail rows with ids 5, 5, 0 after a new header got 9,
                        // where the select for 5 returns SL_NO 3. The rows are numbered 5/4, 5/5,
                        // then 9/1.
                        slNoNew++;

                        oDSExec = new DataSet();
                        CSQLManager.MakeParm(ref oDSExec, "FILE_MATCHING_ID", CEnumerator.DBManager.DataTypes.DB_NUMBER, fileMatchingID.ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        CSQLManager.MakeParm(ref oDSExec, "SL_NO", CEnumerator.DBManager.DataTypes.DB_NUMBER, slNoNew.ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        CSQLManager.MakeParm(ref oDSExec, "PROPERTY_NAME", CEnumerator.DBManager.DataTypes.DB_STRING, oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["PROPERTY_NAME"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        CSQLManager.MakeParm(ref oDSExec, "PROPERTY_CAPTION", CEnumerator.DBManager.DataTypes.DB_STRING, oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["PROPERTY_CAPTION"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        CSQLManager.MakeParm(ref oDSExec, "IS_BASIC", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["IS_BASIC"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        CSQLManager.MakeParm(ref oDSExec, "IS_CUST_PROPERTY", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["IS_CUST_PROPERTY"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        CSQLManager.MakeParm(ref oDSExec, "FROM_POSITION", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["FROM_POSITION"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        CSQLManager.MakeParm(ref oDSExec, "FROM_CHARACTER", CEnumerator.DBManager.DataTypes.DB_STRING, oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["FROM_CHARACTER"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        CSQLManager.MakeParm(ref oDSExec, "TO_POSITION", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["TO_POSITION"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        CSQLManager.MakeParm(ref oDSExec, "TO_CHARACTER", CEnumerator.DBManager.DataTypes.DB_STRING, oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["TO_CHARACTER"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        CSQLManager.MakeParm(ref oDSExec, "NO_OF_CHARACTER", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["NO_OF_CHARACTER"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        // Stores the id that was actually used back into the input row, so rows
                        // that had 0 now show the new header id.
                        oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"] = fileMatchingID;
                        oListSQLs.Add(CSQLManager.GetSQL(CSQLManager.DatabaseTables.ORDER_FILE_MATCHING_DTL, oDSExec));

                        // The serial counter is only reset on the next row if that row's id
                        // differs from the one stored here.
                        if (previousFileMatchingID != fileMatchingID)
                        {
                            previousFileMatchingID = fileMatchingID;
                        }
                    }
                }

                // Update the multiple option description
                if ((oDsInput.Tables["UPDATE_FILE_OPTIONS"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows.Count > 0) && (oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows[0]["FILE_MATCHING_DESC"] != DBNull.Value))
                {
                    newFileMatchingDesc = oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows[0]["FILE_MATCHING_DESC"].ToString();
                    oDSExec = new DataSet();
                    CSQLManager.MakeParm(ref oDSExec, "FILE_MATCHING_DESC", CEnumerator.DBManager.DataTypes.DB_STRING, newFileMatchingDesc.ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                    // GetSetStatement builds the SET part of the update from the parameter set,
                    // using the client time zone carried on moBaton. The header id is passed
                    // separately as the key.
                    setStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oDSExec);
                    oListParms = new List<string>();
                    oListParms.Add(setStatement.ToString());
                    oListParms.Add(ToSqlNumber(oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows[0]["FILE_MATCHING_ID"]));
                    oListSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, (int)CEnumerator.OrderSQLCodes.SP_ORDER_FILE_MATCHING_HDR_UPDATE_1_P, oListParms));
                }

                // Update the multiple option details
                if ((oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows.Count > 0))
                {
                    for (int i = 0; i < oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows.Count; i++)
                    {
                        oDSExec = new DataSet();
                        setStatement = string.Empty;
                        
                        // Each column is added to the SET list only when it has a value. A DBNull
                        // cell gives an empty string from ToString, so the trim-length checks
                        // below leave out DBNull as well as blank text.
                        if (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"] != DBNull.Value)
                        {
                            // FILE_MATCHING_ID and SL_NO go into the SET list when present, and
                            // are also used as the key of the update.
                            CSQLManager.MakeParm(ref oDSExec, "FILE_MATCHING_ID", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        }

                        if ((oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["SL_NO"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["SL_NO"].ToString().Trim().Length > 0))
                        {
                            CSQLManager.MakeParm(ref oDSExec, "SL_NO", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["SL_NO"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        }

                        if ((oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["PROPERTY_NAME"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["PROPERTY_NAME"].ToString().Trim().Length > 0))
                        {
                            CSQLManager.MakeParm(ref oDSExec, "PROPERTY_NAME", CEnumerator.DBManager.DataTypes.DB_STRING, oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["PROPERTY_NAME"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        }

                        if ((oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["PROPERTY_CAPTION"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["PROPERTY_CAPTION"].ToString().Trim().Length > 0))
                        {
                            CSQLManager.MakeParm(ref oDSExec, "PROPERTY_CAPTION", CEnumerator.DBManager.DataTypes.DB_STRING, oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["PROPERTY_CAPTION"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        }

                        if ((oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["IS_BASIC"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["IS_BASIC"].ToString().Trim().Length > 0))
                        {
                            CSQLManager.MakeParm(ref oDSExec, "IS_BASIC", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["IS_BASIC"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        }

                        if ((oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["IS_CUST_PROPERTY"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["IS_CUST_PROPERTY"].ToString().Trim().Length > 0))
                        {
                            CSQLManager.MakeParm(ref oDSExec, "IS_CUST_PROPERTY", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["IS_CUST_PROPERTY"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        }

                        if ((oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["FROM_POSITION"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["FROM_POSITION"].ToString().Trim().Length > 0))
                        {
                            CSQLManager.MakeParm(ref oDSExec, "FROM_POSITION", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["FROM_POSITION"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        }

                        if ((oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["FROM_CHARACTER"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["FROM_CHARACTER"].ToString().Trim().Length > 0))
                        {
                            CSQLManager.MakeParm(ref oDSExec, "FROM_CHARACTER", CEnumerator.DBManager.DataTypes.DB_STRING, oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["FROM_CHARACTER"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        }

                        if ((oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["TO_POSITION"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["TO_POSITION"].ToString().Trim().Length > 0))
                        {
                            CSQLManager.MakeParm(ref oDSExec, "TO_POSITION", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["TO_POSITION"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        }

                        if ((oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["TO_CHARACTER"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["TO_CHARACTER"].ToString().Trim().Length > 0))
                        {
                            CSQLManager.MakeParm(ref oDSExec, "TO_CHARACTER", CEnumerator.DBManager.DataTypes.DB_STRING, oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["TO_CHARACTER"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        }

                        if ((oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["NO_OF_CHARACTER"] != null) && (oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["NO_OF_CHARACTER"].ToString().Trim().Length > 0))
                        {
                            CSQLManager.MakeParm(ref oDSExec, "NO_OF_CHARACTER", CEnumerator.DBManager.DataTypes.DB_NUMBER, oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["NO_OF_CHARACTER"].ToString(), CEnumerator.DBManager.DBOperators.DB_EQUAL);
                        }

                        // A row with no non-blank columns builds no parameters and is skipped, so
                        // it queues no statement.
                        if ((oDSExec != null) && (oDSExec.Tables.Count > 0) && (oDSExec.Tables[0].Rows.Count > 0))
                        {
                            setStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oDSExec);
                            oListParms = new List<string>();
                            oListParms.Add(setStatement.ToString());
                            // The key values go through ToSqlNumber, so a blank id or serial
                            // becomes 0 in the WHERE part.
                            oListParms.Add(ToSqlNumber(oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["FILE_MATCHING_ID"]));
                            oListParms.Add(ToSqlNumber(oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows[i]["SL_NO"]));
                            oListSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ORDER, (int)CEnumerator.OrderSQLCodes.SP_ORDER_FILE_MATCHING_DTL_UPDATE_1_P, oListParms));
                        }
                    }
                }

               // If nothing was queued, the result is None. The `finally` block treats None like a
               // failure and rolls back the empty transaction.
               if (oListSQLs.Count > 0)
                {
                    // All queued statements run in one call. A failure returns Failure, and the
                    // `finally` block then rolls back every statement in the batch.
                    if (objDB.ExecuteSQL(oListSQLs)!= CEnumerator.ReturnCode.RetVal_Success)
                    {
                        // This return value is fixed before `finally` runs, so a failed rollback
                        // cannot change what this path returns.
                        return xRetVal;
                    }

                    // On this path control leaves the try normally, so a failed commit in
                    // `finally` can still turn the final return value into Failure.
                    xRetVal = CEnumerator.ReturnCode.RetVal_Success;
                }
                else
                {
                    xRetVal = CEnumerator.ReturnCode.RetVal_None;
                }

            }
            catch (Exception ex)
            {
                // An exception at any point, including a missing column in an input table, ends up
                // here. xRetVal stays Failure, so `finally` rolls back any open transaction.
                oBrowseList = new List<string>();
                oBrowseList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER,
                    (int)CEnumerator.OrderMessageCodes.ORDER_ERROR, oBrowseList));
            }
            finally
            {
                // Commit only when the batch succeeded and a transaction was actually opened.
                if (xRetVal == CEnumerator.ReturnCode.RetVal_Success)
                {
                    if (resCommit == CEnumerator.ReturnCode.RetVal_Success)
                    {
                        // Clearing resCommit marks the transaction as finished before the commit
                        // call.
                        resCommit = CEnumerator.ReturnCode.RetVal_None;
                        if (objDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.CommitTransaction) != CEnumerator.ReturnCode.RetVal_Success)
                        {
                            // The logged text names "Create Project"; it is passed through
                            // unchanged to the transaction error logger.
                            objTool.TransactionErrorLogger("Method Name : Create Project" + "\t" + " Transaction Commit Failed");
                            xRetVal = CEnumerator.ReturnCode.RetVal_Failure;
                        }
                    }
                }
                else
                {
                    // if Status is RetVal_Success then this block will not be executed definitely
                    if (resCommit == CEnumerator.ReturnCode.RetVal_Success)
                    {
                        resCommit = CEnumerator.ReturnCode.RetVal_None;
                        if (objDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollbackTransaction) !=  CEnumerator.ReturnCode.RetVal_Success)
                        {
                            // If the rollback fails, the result becomes Failure, including when
                            // the batch was empty and would otherwise return None.
                            objTool.TransactionErrorLogger("Method Name : Create Project" + "\t" + " Transaction Rollback Failed");
                            xRetVal = CEnumerator.ReturnCode.RetVal_Failure;
                        }
                    }
                }

                // Logs the exit trigger to match the entry call made at the start of the method.
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Trigger_Exit);
                objDiag = null;
                oListParms = null;
                oListSQLs = null;
                objDB = null;
                oDSExec = null;
                oBrowseList = null;
            }

            // Returns the value left after `finally`, which may differ from the value set in the
            // try block if the commit or rollback failed.
            return xRetVal;
        }

        /// <summary>
        /// Turns a cell value into the text of a long for use as a key in SQL text. Values that do
        /// not parse, including DBNull and empty strings, become "0"; for example "12" gives "12"
        /// and "abc" gives "0". Only a formatted long ever reaches the SQL text.
        /// </summary>
        private static string ToSqlNumber(object value)
        {
            long number;
            long.TryParse(Convert.ToString(value), out number);
            return number.ToString();
        }
        #endregion Manage File Matching Option
    }
}
