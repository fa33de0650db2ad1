/*
 * Checks meeting board and timesheet activity change requests before they are applied, and builds
 * the empty input DataSet that callers fill for a timesheet activity request. Each Validate method
 * first checks the DataSet's shape and then runs count queries through CDBManager.GetData to
 * compare the submitted codes or ids against stored rows. Every failed check adds a message to the
 * shared moBaton.Messages, and most checks keep running so that several problems are reported
 * together. Each method returns DATA_SUCCESS only if no check failed and nothing threw; otherwise
 * it returns DATA_ERROR. A CDiagnostics ENTRY/EXIT pair brackets each method, with EXIT in a
 * finally block so it also runs on early returns and exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_SQLBank;
using Wrench_FileManager;
using Microsoft.Identity.Client;
using Newtonsoft.Json.Serialization;
using System.Linq;

namespace PelvaNix
{
    public partial class CProjects
    {
        //Manage Meeting Board

        #region Validation
        /// <summary>
        /// Validates the data
        /// </summary>
        /// <param name="oDsInput">The DataSet to validate</param>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageMeetingBoard(DataSet oDsInput)
        {
            // Runs three optional blocks, for the add, update and remove tables, against one
            // database manager. Their errors accumulate in bReturnValue instead of stopping at the
            // first failure.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB = null;
            // Stays DATA_ERROR on every path except the final check, so an early return or a
            // caught exception reports failure.
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR;

            DataSet oDsTemp = null;
            DataTable oDtTemp = null;

            List<string> oListString = null;
            List<string> oListMessages = null;

            string sCodes = string.Empty;

            // These -1 starting values do not survive a failed parse, because int.TryParse sets
            // its out argument to 0 on failure; an unreadable ORDER_ID therefore reaches the
            // queries as 0.
            int iCount = -1;
            int iCountFound = -1;
            int iOrderId = -1;

            bool bReturnValue = true;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                //Validate the tables and get the database manager
                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                // Needs at least four tables and a non-empty INPUT_MAIN. The NucleusException
                // thrown here is caught below and reported as BIZLOGIC_EXCEPTION_UNKNOWN with its
                // message, so the method returns DATA_ERROR rather than propagating it.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 4) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_INSUFFICIENT_INFORMATION, null, 1));

                //Tables Validation
                if (ValidateDataManageMeetingBoard(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR)
                    return oReturnCode;

                //Get ID from oDsInput
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                // DataSet.Tables[name] returns null for an absent table, so the null test covers a
                // missing table and the row test covers an empty one; either way the add checks
                // are skipped without clearing bReturnValue.
                if (oDsInput.Tables["ADD_MOM_BOARD"] != null && oDsInput.Tables["ADD_MOM_BOARD"].Rows.Count > 0)
                {
                    // Each BOARD_CODE becomes a literal through GetBoardCodeLiteral; with codes A1
                    // and B2 the joined list is two such literals separated by one comma.
                    var oQuery = from row in oDsInput.Tables["ADD_MOM_BOARD"].AsEnumerable() select GetBoardCodeLiteral(row.Field<string>("BOARD_CODE"));
                    // sCodes is reused by both queries below, so it must be built before either
                    // GetSQL call.
                    sCodes = string.Join(",", oQuery);

                    //Getting the save board status
                    oDsTemp = new DataSet();
                    oListString = new List<string>();
                    oListMessages = new List<string>();

                    // The first query gets only the code list, and the second gets the code list
                    // plus the order id; GetData returns their results as Tables[0] and Tables[1]
                    // in this order.
                    oListString.Add(sCodes);
                    oListMessages.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MEETING, (int)Wrench_SQLBank.CSQLManager.MeetingSQLTypes.GET_COUNT_MOM_BOARD_BY_CODES, oListString));

                    oListString = new List<string>();
                    oListString.Add(sCodes);
                    oListString.Add(iOrderId.ToString());
                    oListMessages.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_SQLBank.CSQLManager.BizlogicClientSQLType.GET_COUNT_EXISTED_MOM_BOARD, oListString));

                    // Both statements go to the database in one GetData call, and the result
                    // checks below depend on that table order.
                    oDsTemp = oDB.GetData(oListMessages);
                    // Only the first result table is tested here; Tables[1] is read further down,
                    // and if it were absent the indexer would throw into the catch block.
                    if ((oDsTemp != null) && (oDsTemp.Tables.Count > 0) && (oDsTemp.Tables[0].Rows.Count > 0))
                    {
                        int.TryParse(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString(), out iCount);

                        oDtTemp = new DataTable();
                        // ToTable(true, "BOARD_CODE") keeps distinct codes only, so rows A, A, B
                        // give a two-row table.
                        oDtTemp = oDsInput.Tables["ADD_MOM_BOARD"].DefaultView.ToTable(true, "BOARD_CODE");
                        // With distinct codes A and B and a stored count of 1, one code is not
                        // recognised, so BIZLOGIC_INCORRECT_CODE is added.
                        if (iCount != oDtTemp.Rows.Count)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_INCORRECT_CODE, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                            bReturnValue = false;
                        }

                        // Three input rows but two distinct codes means a code was repeated in the
                        // request; this is reported separately from the database check above.
                        if (oDtTemp.Rows.Count != oDsInput.Tables["ADD_MOM_BOARD"].Rows.Count)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_DUPLICATE_CODE, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                            bReturnValue = false;
                        }

                        // Any positive count from the second query marks a duplicate and adds
                        // BIZLOGIC_DUPLICATE_CODE, the same message used for repeats inside the
                        // request.
                        int.TryParse(oDsTemp.Tables[1].Rows[0]["COUNT"].ToString(), out iCountFound);
                        if (iCountFound > 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_DUPLICATE_CODE, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                            bReturnValue = false;
                        }
                    }
                    else
                    {
                        // An empty or missing first result counts as not found instead of being
                        // treated as a count of zero.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_ITEM_NOT_FOUND, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                        bReturnValue = false;
                    }
                }

                //Update Validation
                if (oDsInput.Tables["UPDATE_MOM_BOARD"] != null && oDsInput.Tables["UPDATE_MOM_BOARD"].Rows.Count > 0)
                {
                    // The update block repeats the literal building but sends only the query that
                    // takes codes and order id.
                    sCodes = string.Empty;
                    var oQuery = from row in oDsInput.Tables["UPDATE_MOM_BOARD"].AsEnumerable() select GetBoardCodeLiteral(row.Field<string>("BOARD_CODE"));
                    sCodes = string.Join(",", oQuery);

                    //Getting count of saved codes
                    oDsTemp = new DataSet();
                    oListString = new List<string>();
                    oListMessages = new List<string>();

                    oListString.Add(sCodes);
                    oListString.Add(iOrderId.ToString());
                    oListMessages.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_SQLBank.CSQLManager.BizlogicClientSQLType.GET_COUNT_EXISTED_MOM_BOARD, oListString));

                    // Unlike the add block, the count is read by column position [0], so the name
                    // of the returned column does not matter here.
                    oDsTemp = oDB.GetData(oListMessages);
                    if ((oDsTemp != null) && (oDsTemp.Tables.Count > 0) && (oDsTemp.Tables[0].Rows.Count > 0))
                    {
                        // Reset so that a value from the add block cannot carry over; a failed
                        // parse still yields 0.
                        iCount = -1;
                        int.TryParse(oDsTemp.Tables[0].Rows[0][0].ToString(), out iCount);

                        oDtTemp = new DataTable();
                        oDtTemp = oDsInput.Tables["UPDATE_MOM_BOARD"].DefaultView.ToTable(true, "BOARD_CODE");
                        // Compared with distinct codes, so a code listed twice for update counts
                        // once, and no duplicate message is raised in this block.
                        if (iCount != oDtTemp.Rows.Count)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_INCORRECT_CODE, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                            bReturnValue = false;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_ITEM_NOT_FOUND, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                        bReturnValue = false;
                    }
                }

                //Remove Validation
                if (oDsInput.Tables["REMOVE_MOM_BOARD"] != null && oDsInput.Tables["REMOVE_MOM_BOARD"].Rows.Count > 0)
                {
                    // The remove block mirrors the update block: same query, same distinct
                    // comparison, same not-found handling.
                    sCodes = string.Empty;
                    var oQuery = from row in oDsInput.Tables["REMOVE_MOM_BOARD"].AsEnumerable() select GetBoardCodeLiteral(row.Field<string>("BOARD_CODE"));
                    sCodes = string.Join(",", oQuery);

                    //Getting count of saved codes
                    oDsTemp = new DataSet();
                    oListString = new List<string>();
                    oListMessages = new List<string>();

                    oListString.Add(sCodes);
                    oListString.Add(iOrderId.ToString());
                    oListMessages.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_SQLBank.CSQLManager.BizlogicClientSQLType.GET_COUNT_EXISTED_MOM_BOARD, oListString));

                    oDsTemp = oDB.GetData(oListMessages);
                    if ((oDsTemp != null) && (oDsTemp.Tables.Count > 0) && (oDsTemp.Tables[0].Rows.Count > 0))
                    {
                        iCount = -1;
                        int.TryParse(oDsTemp.Tables[0].Rows[0][0].ToString(), out iCount);

                        oDtTemp = new DataTable();
                        oDtTemp = oDsInput.Tables["REMOVE_MOM_BOARD"].DefaultView.ToTable(true, "BOARD_CODE");
                        // Example: removing A and B while the stored count is 2 passes; a count of
                        // 1 means one code is not stored for this order.
                        if (iCount != oDtTemp.Rows.Count)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_INCORRECT_CODE, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                            bReturnValue = false;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_ITEM_NOT_FOUND, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                        bReturnValue = false;
                    }
                }

                // Success needs both the passing shape checks and no failed database comparison; a
                // request whose three change tables are all empty also succeeds.
                if (bReturnValue)
                    oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DATA_SUCCESS;
            }
            catch (Exception ex)
            {
                // Every exception, including the NucleusException thrown above, is turned into a
                // message here, and the method returns DATA_ERROR.
                oListString = new List<string>();
                oListString.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_EXCEPTION_UNKNOWN, oListString, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
            }
            finally
            {
                // Runs on every exit, including the early return after the table validation, so
                // each ENTRY is matched by an EXIT.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                oDiag = null;
                oDB = null;
                oDtTemp = null;
                oDsTemp = null;
                oListString = null;
                oListMessages = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// Builds the quoted N-string literal for a board code; quote and asterisk characters are emitted as NCHAR values
        /// </summary>
        /// <param name="sCode">The board code</param>
        private static string GetBoardCodeLiteral(string sCode)
        {
            // Each literal segment is enclosed by this marker instead of a bare apostrophe
            // character.
            const string sQuote = "*_NCS_SINGLE_QUOTES_*";
            // The output opens with N and the marker, so a plain code like AB becomes N, marker,
            // AB, marker.
            System.Text.StringBuilder oBuilder = new System.Text.StringBuilder("N" + sQuote);
            // A null code is treated as empty, which produces N followed by two markers.
            foreach (char cChar in sCode ?? string.Empty)
            {
                // An apostrophe or asterisk closes the current segment, adds +NCHAR(code)+N, and
                // opens a new one; the asterisk is handled because the marker contains asterisks.
                // Example: A'B gives N, marker, A, marker, +NCHAR(39)+N, marker, B, marker.
                if (cChar == '\'' || cChar == '*')
                    oBuilder.Append(sQuote).Append("+NCHAR(").Append((int)cChar).Append(")+N").Append(sQuote);
                else
                    oBuilder.Append(cChar);
            }
            // The closing marker ends the last segment; callers join these results with commas
            // into an IN-style list.
            return oBuilder.Append(sQuote).ToString();
        }
        #endregion

        #region Manage Project Timesheet Activity
        /// <summary>
        /// Returns empty tables of MANAGE_TIMESHEET_ACTIVITY
        /// </summary>
        /// <returns>Empty Table of MANAGE_TIMESHEET_ACTIVITY</returns>
        public DataSet GetSchemaManageTimesheetActivity()
        {
            // Builds a new, empty three-table DataSet on each call. There is no catch block, so an
            // exception from CTools propagates after the finally block logs EXIT.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);

            DataSet oDs = null;
            DataTable oDt = null;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                oDs = new DataSet();

                #region INPUT_MAIN
                // INPUT_MAIN carries the process id and the order id that the activity checks use.
                oDt = new DataTable();
                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDt, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false);
                oDs.Tables.Add(oDt);
                oDt = null;
                #endregion

                #region ADD_TIMESHEET_ACTIVITY
                // The add and remove tables share the same two int columns, one row per activity.
                oDt = new DataTable();
                oDt.TableName = "ADD_TIMESHEET_ACTIVITY";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDt, "ACTIVITY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false);
                oDs.Tables.Add(oDt);
                oDt = null;
                #endregion

                #region REMOVE_TIMESHEET_ACTIVITY
                oDt = new DataTable();
                oDt.TableName = "REMOVE_TIMESHEET_ACTIVITY";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDt, "ACTIVITY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, false, false);
                oDs.Tables.Add(oDt);
                oDt = null;
                #endregion

                // Only INPUT_MAIN gets a key, on PROCESS_ID alone, so adding two INPUT_MAIN rows
                // with the same PROCESS_ID raises a constraint error in the caller.
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                oDiag = null;
                oDt = null;
            }
            // Only reached when no exception occurred, so a caller never gets a partially built
            // DataSet from this method.
            return oDs;
        }
        #endregion

        #region Validation

        /// <summary>
        /// To validate the data
        /// </summary>
        /// <param name="oDsInput">To handle the Input parameters</param>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataManageTimesheetActivity(DataSet oDsInput)
        {
            // Structural check that ValidateManageTimesheetActivity runs before any database
            // query. It passes each table to CTools.ValidateInputDataTable and gathers that
            // helper's messages into one list.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);

            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR;
            string sTableName = string.Empty;
            string sPrimaryKey = string.Empty;
            string sDataColumnsExcludedForInsert = string.Empty;
            List<Wrench_Shared.CMessage> oListCMessage = null;
            List<string> oListException = null;
            bool bMainValid = false;
            bool bInsertValid = false;
            bool bDeleteValid = false;
            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                // A null DataSet is reported as a message and returns DATA_ERROR directly, without
                // throwing.
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_INSUFFICIENT_INFORMATION, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                    return oReturnCode;
                }

                oListCMessage = new List<Wrench_Shared.CMessage>();

                // Fewer than three tables gets the project calendar validation message instead of
                // a BIZLOGIC one and returns before any table is examined.
                if (oDsInput.Tables.Count < 3)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECT_CALENDAR, (int)Wrench_MessageBank.CMsgManager.ProjectCalendarMessages.PROJECT_CALENDAR_FAILED_VALIDATION, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                    return oReturnCode;
                }
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                sTableName = "INPUT_MAIN";
                // INPUT_MAIN is validated with a two-column key here, although the schema above
                // keys it on PROCESS_ID only.
                sPrimaryKey = "PROCESS_ID,ORDER_ID";
                sDataColumnsExcludedForInsert = "PROCESS_ID,ORDER_ID";
                // The result is kept instead of returned, so all three tables are checked and
                // their messages collected in one pass.
                bMainValid = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, ref oListCMessage, ref oDsInput, sTableName, sPrimaryKey, sDataColumnsExcludedForInsert);

                sTableName = "ADD_TIMESHEET_ACTIVITY";
                sPrimaryKey = "PROCESS_ID,ACTIVITY_ID";
                // The excluded-column list is passed only when the add table has rows; an absent
                // or empty table gets an empty string.
                if (oDsInput.Tables.Contains("ADD_TIMESHEET_ACTIVITY") && oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].Rows.Count > 0)
                {
                    sDataColumnsExcludedForInsert = "PROCESS_ID,ACTIVITY_ID";
                }
                else
                {
                    sDataColumnsExcludedForInsert = string.Empty;
                }

                // The same helper is called even when the table is absent; how it treats a missing
                // table is left to CTools.
                bInsertValid = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, ref oListCMessage, ref oDsInput, sTableName, sPrimaryKey, sDataColumnsExcludedForInsert);

                sTableName = "REMOVE_TIMESHEET_ACTIVITY";
                sPrimaryKey = "PROCESS_ID,ACTIVITY_ID";
                // Same rule as the add table: the column list is sent only when remove rows exist.
                if (oDsInput.Tables.Contains("REMOVE_TIMESHEET_ACTIVITY") && oDsInput.Tables["REMOVE_TIMESHEET_ACTIVITY"].Rows.Count > 0)
                {
                    sDataColumnsExcludedForInsert = "PROCESS_ID,ACTIVITY_ID";
                }
                else
                {
                    sDataColumnsExcludedForInsert = string.Empty;
                }
                bDeleteValid = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, ref oListCMessage, ref oDsInput, sTableName, sPrimaryKey, sDataColumnsExcludedForInsert);

                // All three table results must be true; any single failure leaves DATA_ERROR.
                if (bMainValid && bInsertValid && bDeleteValid)
                    oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DATA_SUCCESS;
            }
            catch (Exception ex)
            {
                oListException = new List<string>();
                oListException.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_EXCEPTION_UNKNOWN, oListException, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
            }
            finally
            {
                // Collected messages are appended in finally, so they reach moBaton even after an
                // exception, and they come after the exception message added in catch.
                if (oListCMessage != null && oListCMessage.Count > 0)
                    moBaton.Messages.AddRange(oListCMessage);

                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                oDiag = null;
                oListCMessage = null;
                sPrimaryKey = null;
                oListException = null;
            }

            return oReturnCode;
        }

        /// <summary>
        /// To validate the data
        /// </summary>
        /// <param name="oDsInput">DataSet</param>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageTimesheetActivity(DataSet oDsInput)
        {
            // Full check for a timesheet activity request: shape checks, then duplicate and
            // existence counts for added ids, then existence counts for removed ids. Some failures
            // return at once, while others only clear bReturnValue.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB = null;
            Wrench_Shared.CEnumerator.ReturnCode oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR;

            DataSet oDsTemp = null;

            List<string> oListQueryDynamic = null;
            List<string> oListQuery = null;
            List<string> oListException = null;

            int iOrderId = -1;
            int iCount = -1;
            bool bReturnValue = true;
            string sActivityIds = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                // Unlike the board check, an unparseable ORDER_ID throws here, so the queries
                // never run with a defaulted order id.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 3) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) || (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId)))
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_INSUFFICIENT_INFORMATION, null, 1));

                //Tables Validation
                if (ValidateDataManageTimesheetActivity(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR)
                    return oReturnCode;

                oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                if (oDsInput.Tables.Contains("ADD_TIMESHEET_ACTIVITY") == true && oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].Rows.Count > 0)
                {
                    // Field<int> throws on a DBNull ACTIVITY_ID, and the catch turns that into
                    // BIZLOGIC_EXCEPTION_UNKNOWN.
                    int iActivityCount = oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].AsEnumerable().Select(row => row.Field<int>("ACTIVITY_ID")).Distinct().ToArray().Length;
                    // Counts are compared as strings. Ids 5, 5, 7 give 2 distinct values against 3
                    // rows, so BIZLOGIC_DUPLICATE_ID is added and the database checks for added
                    // ids are skipped.
                    if (iActivityCount.ToString().Equals(oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].Rows.Count.ToString()) == false)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_DUPLICATE_ID, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                        bReturnValue = false;
                    }
                    else
                    {
                        // The id list is built without Distinct, which is safe here because the
                        // check above has already ruled out repeats.
                        int[] oActivityIds = oDsInput.Tables["ADD_TIMESHEET_ACTIVITY"].AsEnumerable().Select(row => row.Field<int>("ACTIVITY_ID")).ToArray();
                        sActivityIds = string.Join(",", oActivityIds);

                        oListQueryDynamic = new List<string>();
                        oListQueryDynamic.Add(sActivityIds);
                        oListQueryDynamic.Add(iOrderId.ToString());

                        oListQuery = new List<string>();
                        // Two queries run in one batch: the first gets ids plus order id, the
                        // second gets ids only, and their results arrive as Tables[0] and
                        // Tables[1].
                        oListQuery.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_SQLBank.CSQLManager.BizlogicClientSQLType.GET_COUNT_EXISTED_ACTIVITIES, oListQueryDynamic));
                        oListQueryDynamic = new List<string>();
                        oListQueryDynamic.Add(sActivityIds);
                        oListQuery.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ACTIVITY, (int)Wrench_SQLBank.CSQLManager.ActivitySQLType.GET_COUNT_ACTIVITY, oListQueryDynamic));

                        oDsTemp = new DataSet();
                        oDsTemp = oDB.GetData(oListQuery);

                        // Both result tables must exist and the first must have a row. Otherwise
                        // the method returns at once with DATA_ERROR, which also skips the remove
                        // checks.
                        if (oDsTemp == null || oDsTemp.Tables.Count < 2 || oDsTemp.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECT_CALENDAR, (int)Wrench_MessageBank.CMsgManager.ProjectCalendarMessages.PROJECT_CALENDAR_FAILED_TO_RETRIEVE_RECORD, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                            return oReturnCode;
                        }

                        // A positive count from the first query means some added id is already
                        // recorded for the order, and it is reported as a duplicate.
                        int.TryParse(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString(), out iCount);
                        if (iCount > 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_DUPLICATE_ID, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                            bReturnValue = false;
                        }

                        // An empty second result skips the existence check without clearing
                        // bReturnValue.
                        if (oDsTemp.Tables[1].Rows.Count > 0)
                        {
                            // Ids 5 and 7 pass only when the stored count reads "2". The
                            // comparison is by text, so a value formatted differently would also
                            // fail.
                            if (iActivityCount.ToString().Equals(oDsTemp.Tables[1].Rows[0]["COUNT"].ToString()) == false)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_INCORRECT_ID, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                                bReturnValue = false;
                            }
                        }
                    }
                }
                
                //Delete Record Validation
                if (oDsInput.Tables.Contains("REMOVE_TIMESHEET_ACTIVITY") && oDsInput.Tables["REMOVE_TIMESHEET_ACTIVITY"].Rows.Count > 0)
                {
                    // Removed ids are not checked for repeats; the list may contain an id twice.
                    int[] oActivityIds = oDsInput.Tables["REMOVE_TIMESHEET_ACTIVITY"].AsEnumerable().Select(row => row.Field<int>("ACTIVITY_ID")).ToArray();
                    sActivityIds = string.Join(",", oActivityIds);

                    oListQueryDynamic = new List<string>();
                    oListQueryDynamic.Add(sActivityIds);
                    oListQueryDynamic.Add(iOrderId.ToString());
                    oListQuery = new List<string>();
                    oListQuery.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_SQLBank.CSQLManager.BizlogicClientSQLType.GET_COUNT_EXISTED_ACTIVITIES, oListQueryDynamic));

                    oDsTemp = new DataSet();
                    oDsTemp = oDB.GetData(oListQuery);

                    // A missing or empty result returns DATA_ERROR immediately, even though
                    // earlier add errors have already been recorded.
                    if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.PROJECT_CALENDAR, (int)Wrench_MessageBank.CMsgManager.ProjectCalendarMessages.PROJECT_CALENDAR_FAILED_TO_RETRIEVE_RECORD, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                        return oReturnCode;
                    }

                    // The distinct id count is compared with the stored count, so removing 5, 5
                    // gives 1, and a count of "1" passes.
                    if (oDsInput.Tables["REMOVE_TIMESHEET_ACTIVITY"].AsEnumerable().Select(row => row.Field<int>("ACTIVITY_ID")).Distinct().ToArray().Length.ToString().Equals(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString()) == false)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_INCORRECT_ID, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
                        bReturnValue = false;
                    }
                }

                // Success requires that no duplicate or existence check failed, and a request with
                // empty add and remove tables succeeds.
                if (bReturnValue)
                    oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.DATA_SUCCESS;
            }
            catch (Exception ex)
            {
                // Any exception, including the NucleusException from the entry check, becomes a
                // message here and leaves DATA_ERROR.
                oListException = new List<string>();
                oListException.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_MessageBank.CMsgManager.BizlogicMessages.BIZLOGIC_EXCEPTION_UNKNOWN, oListException, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.INFO, null, Wrench_Shared.CEnumerator.ReturnCode.DATA_ERROR);
            }
            finally
            {
                // Runs on every exit, including the early returns after the failed query results.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                oDiag = null;
                oDB = null;
                oDsTemp = null;
                oListException = null;
                oListQueryDynamic = null;
                oListQuery = null;
            }

            return oReturnCode;
        }
        #endregion
    }
}
