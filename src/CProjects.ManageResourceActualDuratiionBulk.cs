/*
 * Writes and reads resource actual duration records for an order, and runs bulk passes over many
 * such inputs. ManageResourceActualDuration turns one input DataSet into remove, insert and update
 * statements and sends the whole list to the database in a single ExecuteSQL call. The two Get
 * methods each build one templated query and return the fetched DataSet through a ref parameter.
 * The bulk methods walk INPUT_MAIN row by row, cut out each row's slice by PROCESS_ID and run the
 * single-record method for their kind on it. They then write the return code and message back into
 * the caller's DataSet and derive an overall Success, PartialSuccess or Failure status from it.
 * When INPUT_MAIN carries BULK_OPERATION_ID, progress goes to CUtility before, during and after
 * the loop, and every method reports errors as messages on the shared moBaton.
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

namespace PelvaNix

{
    public partial class CProjects
    {
        #region "Resource Actual"
        /// <summary>
        /// Returns GenericSuccess only when at least one statement was built and ExecuteSQL
        /// reported GenericSuccess. It returns GenericNoData when the input tables produced no
        /// statements, and GenericError otherwise. ORDER_ID comes from the first INPUT_MAIN row
        /// only, so every row inserted in one call goes to the same order.
        /// </summary>
        public CEnumerator.ReturnCode ManageResourceActualDuration(DataSet oDsInput)
        {
            // Starts as GenericError so that every early return and every caught exception reports
            // failure without setting it again.
            CEnumerator.ReturnCode oRc = CEnumerator.ReturnCode.GenericError;
            CDiagnostics oZENDAVODiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDbManager = null;
            DataSet loDs = null;
            List<string> oParams = null;
            List<string> oSQL = null;
            string isQuery = string.Empty;
            int iOrderId = -1;
            int iResourceAcutalId = -1;
            // Reused across insert rows; TryParse overwrites it on every row, so one row's booking
            // code cannot carry over to the next.
            int iBookingCode = -1;
            try
            {
                oZENDAVODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);


                // Rejects a null DataSet, one with no tables, or one without a non-empty
                // INPUT_MAIN. The finally block still runs on this return, so diagnostics get
                // their MethodEnd call.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Pro, (int)CMessages.GenericNoInput, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                    return oRc;
                }

                // A validator result whose integer value is -1 stops the call before any SQL is
                // built; the return is still GenericError.
                if ((int)ValidateManageResourceActualDuration(oDsInput) == -1)
                {
                    return oRc;
                }
                // Statements from the three blocks below collect here in order: removals first,
                // then inserts, then updates.
                oSQL = new List<string>();

                loDbManager = new CDBManager(ref moBaton);

                // int.TryParse sets iOrderId to 0 when the value is missing or not numeric, so a
                // failed parse does not keep the -1 set above. The value is used only by the
                // insert block.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                //Remove Actuals
                if (oDsInput.Tables.Contains("INPUT_REMOVE_RESOURCE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_REMOVE_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    // Builds one statement per row from the ManageResourceActualDurationRemove
                    // template, with the row's id as its only parameter.
                    for (int i = 0; i < oDsInput.Tables["INPUT_REMOVE_RESOURCE_ACTUAL_DURATION"].Rows.Count; i++)
                    {
                        oParams = new List<string>();

                        // Parsing and reformatting normalises the id, so "0042" becomes "42". A
                        // DBNull or non-numeric value throws FormatException, which reaches the
                        // catch before ExecuteSQL, so nothing built so far runs.
                        oParams.Add(int.Parse(oDsInput.Tables["INPUT_REMOVE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ORDER_RESOURCE_ACTUAL_ID"].ToString()).ToString());

                        oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Pro, (int)CEnumerator.SQLIndexes.Pro.ManageResourceActualDurationRemove, oParams));
                    }

                }

                //Add Actuals

                if (oDsInput.Tables.Contains("INPUT_ADD_RESOURCE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    // Each add row becomes one insert statement built from a parameter DataSet
                    // rather than from a stored template.
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows.Count; i++)
                    {
                        // Requests a fresh id for every row, one per call, so two rows in the same
                        // input get separate ids.
                        iResourceAcutalId = GetNextId(CEnumerator.Project.Identifiers.ORDER_RESOURCE_ACTUAL, 1);

                        // A new parameter DataSet for each row keeps the previous row's columns
                        // out of this insert.
                        loDs = new DataSet();
                        // Each MakeParm call appends a column name, type, value and operator to
                        // loDs, and GetSQL later turns the collected set into the statement.
                        // Values go in as strings and are typed by the DataTypes argument.
                        CSQLManager.MakeParm(ref loDs, "ORDER_RESOURCE_ACTUAL_ID", CEnumerator.DBManager.DataTypes.Numeric, iResourceAcutalId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Numeric, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDs, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDs, "GROUP_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDs, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDs, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDs, "ACTUAL_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref loDs, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // Includes the booking code only when it parses to a positive integer. A
                        // DBNull cell gives an empty string from ToString, so TryParse fails and
                        // the column is left out. "0", "-3" and "abc" are also left out, while
                        // "12" is added.
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"] != null
                            && int.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString(), out iBookingCode)
                            && iBookingCode > 0)
                        {
                            CSQLManager.MakeParm(ref loDs, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }                                        

                        oSQL.Add(CSQLManager.GetSQL("ORDER_RESOURCE_ACTUAL ", loDs));
                    }
                }

                //Modify Resource Actual

                if (oDsInput.Tables.Contains("INPUT_UPDATE_RESOURCE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    // Each update row becomes at most one statement, which sets only the columns
                    // whose cells are not DBNull.
                    for (int i = 0; i < oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows.Count; i++)
                    {
                        // Resets per row so that loDs holds only this row's columns; the emptiness
                        // check further down relies on this.
                        loDs = new DataSet();
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref loDs, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref loDs, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref loDs, "ACTUAL_DATE", CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref loDs, "ACTUAL_DURATION", CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        // Unlike the insert block, this check compares text. DBNull and the exact
                        // string "0" are skipped, and any other text is passed on as a String
                        // parameter.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"] != DBNull.Value
                            && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString() != "0")
                        {
                            CSQLManager.MakeParm(ref loDs, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }


                        // When every optional cell was DBNull, no parameter table exists and the
                        // row produces no statement.
                        if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                        {
                            oParams = new List<string>();
                            // Builds the SET clause from the collected parameters, using the
                            // client time zone on moBaton. The clause and the row id then become
                            // the template's two parameters, in that order.
                            isQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDs);
                            oParams.Add(isQuery);
                            oParams.Add(int.Parse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[i]["ORDER_RESOURCE_ACTUAL_ID"].ToString()).ToString());

                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Pro, (int)CEnumerator.SQLIndexes.Pro.ManageResourceActualDuration, oParams));
                        }

                    }
                }

                // An input whose tables are absent, empty or all-DBNull reaches here with no
                // statements and returns GenericNoData without touching the database. When
                // ExecuteSQL returns anything but GenericSuccess, oRc stays GenericError and no
                // message is added here.
                if (oSQL.Count > 0)
                {
                    if (loDbManager.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.GenericSuccess)
                    {
                        oRc = CEnumerator.ReturnCode.GenericSuccess;
                    }
                }
                else
                {
                    oRc = CEnumerator.ReturnCode.GenericNoData;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the parse failures in the loops, becomes a message
                // carrying ex.Message, and the method returns GenericError.
                List<string> lsValue = new List<string>();
                lsValue.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ProMax, (int)CMessages.CProjects, lsValue), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
            }
            finally
            {
                // Runs on the early returns too, so every MethodStart logged above is paired with
                // a MethodEnd.
                oZENDAVODiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEnd);
                oZENDAVODiagnostics = null;
                oParams = null;
                loDbManager = null;
                loDs = null;
                oSQL = null;
            }
            return oRc;
        }
        #endregion

        #region "Get Resource Actual Durations"

        /// <summary>
        /// Builds one query from the GetResourceActualDurations template, with the filter text as
        /// its single parameter, and returns the rows through the ref DataSet. Success means the
        /// query ran, not that any rows came back.
        /// </summary>
        public CEnumerator.ReturnCode GetResourceActualDurationList(string sFilterCondition, ref DataSet oDsResourceActualDurationList)
        {
            CDiagnostics oZENDAVODiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDbManager = null;
            CEnumerator.ReturnCode oRc = CEnumerator.ReturnCode.GenericError;
            List<string> oParams = null;
            string sQuery = string.Empty;

            try
            {
                oZENDAVODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                loDbManager = new CDBManager(ref moBaton);
                oDsResourceActualDurationList = new DataSet();

                oParams = new List<string>();

                // A null filter throws on Length and ends in the catch with GenericError. An empty
                // filter still supplies one parameter, an empty string, so the template always
                // gets the same number of arguments.
                if (sFilterCondition.Length > 0)
                {
                    // Replaces each apostrophe with a marker token before the text goes into the
                    // template parameters, so both quotes in NAME = 'A' are swapped for that
                    // token.
                    oParams.Add(sFilterCondition.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                }
                else
                {
                    oParams.Add(string.Empty);
                }

                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.Pro, (int)CEnumerator.SQLIndexes.Pro.GetResourceActualDurations, oParams);

                // Replaces the DataSet created above with whatever GetData returns. If building or
                // running the query throws, the caller keeps the new empty DataSet.
                oDsResourceActualDurationList = loDbManager.GetData(sQuery, false);

                oRc = CEnumerator.ReturnCode.GenericSuccess;
            }
            catch (Exception ex)
            {
                List<string> lsValue = new List<string>();
                lsValue.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Pro, (int)CMessages.GenericError, lsValue), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
            }
            finally
            {
                oZENDAVODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oZENDAVODiagnostics = null;
                oParams = null;
                loDbManager = null;
            }

            return oRc;
        }

        /// <summary>
        /// Fetches one record's details by id through the GetResourceActualDurationDetails template
        /// and returns them through the ref DataSet.
        /// </summary>
        public CEnumerator.ReturnCode GetResourceActualDurationDetails(int iOrderResoureActualId, ref DataSet oDsResourceActualDurationDetails)
        {
            CDiagnostics oZENDAVODiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDbManager = null;
            CEnumerator.ReturnCode oRc = CEnumerator.ReturnCode.GenericError;
            List<string> oParams = null;
            string sQuery = string.Empty;

            try
            {
                oZENDAVODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // Rejects zero and negative ids with a no-input message and GenericError before
                // any database object is created. The caller's DataSet is left as it was.
                if (iOrderResoureActualId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Pro, (int)CMessages.GenericNoInput, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                    return oRc;
                }
                loDbManager = new CDBManager(ref moBaton);
                oDsResourceActualDurationDetails = new DataSet();

                oParams = new List<string>();
                oParams.Add(iOrderResoureActualId.ToString());

                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.Pro, (int)CEnumerator.SQLIndexes.Pro.GetResourceActualDurationDetails, oParams);

                oDsResourceActualDurationDetails = loDbManager.GetData(sQuery, false);

                oRc = CEnumerator.ReturnCode.GenericSuccess;
            }
            catch (Exception ex)
            {
                List<string> lsValue = new List<string>();
                lsValue.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CompMax, (int)CMessages.GenericError, lsValue), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
            }
            finally
            {
                oZENDAVODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oZENDAVODiagnostics = null;
                oParams = null;
                loDbManager = null;
            }

            return oRc;
        }

        #endregion

        #region "ManageResourceActualDuratiionBulk"
        /// <summary>
        /// Runs ManageResourceActualDuration once per INPUT_MAIN row and writes each outcome back
        /// into roDsInput, which is why the DataSet is passed by ref. Any row flagged as
        /// non-success makes the result GenericError; otherwise oRc keeps the last row's return
        /// code. Bad input or an exception also gives GenericError.
        /// </summary>
        public CEnumerator.ReturnCode ManageResourceActualDuratiionBulk(ref DataSet roDsInput)
        {
            CUtility oCUtility = new CUtility(ref moBaton);
            CDiagnostics oZENDAVODiagnostics = new CDiagnostics(ref moBaton);
            CTools loTools;
            CEnumerator.ReturnCode oRc = CEnumerator.ReturnCode.GenericError;
            DataSet loDs;
            string lsMessage = string.Empty;
            int iTotalRecords = 0;
            int iProcessId = 0;
            DataTable loTableProcessDetails = null;
            DataSet loDsUpdateBulkOperation = null;
            DataRow loDr = null;
            DataRow[] liDr;
            // Holds the ProcessStatus value derived after the loop; it is assigned on every path
            // that reaches the status block and is read only after that.
            int iProcessDetailslId = -5;
            // Stays -1 unless INPUT_MAIN has a BULK_OPERATION_ID column. Per-row progress, the
            // final status and the failure mark are sent only when it is positive.
            int iBulkOperationId = -1;
            try
            {
                oZENDAVODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                // The batch needs a non-empty INPUT_MAIN with a PROCESS_ID column, because each
                // row is cut out of the DataSet by that id.
                if (roDsInput == null
                    || !roDsInput.Tables.Contains("INPUT_MAIN")
                    || roDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0
                    || !roDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Pro, (int)CMessages.GenericNoInput, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                    oRc = CEnumerator.ReturnCode.GenericError;
                }
                else
                {
                    loTools = new CTools(ref moBaton);

                    // Adds the process details table when it is missing, so the per-row merge
                    // below always has a target in roDsInput.
                    if (!roDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        loTableProcessDetails = new DataTable();
                        loTableProcessDetails = loTools.CreateTableProcessDetails();
                        roDsInput.Tables.Add(loTableProcessDetails);
                    }

                    // Captured before the loop, so rows merged into INPUT_MAIN during the loop do
                    // not change how many rows are processed.
                    iTotalRecords = roDsInput.Tables["INPUT_MAIN"].Rows.Count;

                    //If the call is from the batch , bulk operationid will be there. we will increment the count for progress bar 
                    if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                    {
                        // Reads only the first row's BULK_OPERATION_ID and uses it for the whole
                        // run. A non-numeric value parses to 0; the total count is then still
                        // sent, but per-row progress and the final status are not.
                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out iBulkOperationId);
                        loDsUpdateBulkOperation = new DataSet();
                        // Every report to UpdateBulkOperation uses a fresh schema DataSet with a
                        // single INPUT_MAIN row. This first report carries TOTAL_COUNT, for
                        // example 3 for a three-row input.
                        loDsUpdateBulkOperation = oCUtility.GetSchemaBulkOperation();
                        loDr = loDsUpdateBulkOperation.Tables["INPUT_MAIN"].NewRow();
                        loDr["PROCESS_ID"] = 1;
                        loDr["BULK_OPERATION_ID"] = iBulkOperationId;
                        loDr["TOTAL_COUNT"] = iTotalRecords;
                        loDsUpdateBulkOperation.Tables["INPUT_MAIN"].Rows.Add(loDr);
                        oCUtility.UpdateBulkOperation(loDsUpdateBulkOperation);
                    }

                    for (int i = 0; i < iTotalRecords; i++)
                    {
                        loDs = new DataSet();

                        // A PROCESS_ID that fails to parse becomes 0 and is still used to cut the
                        // slice.
                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out iProcessId);

                        // The slice is read below as having an INPUT_MAIN table with at least one
                        // row; its first row receives this record's status and message.
                        loDs = loTools.GetSingleProcessInputData<DataSet>(iProcessId, roDsInput, true);

                        if (iBulkOperationId > 0)
                        {
                            // Both branches make the same call, but this one also reports progress
                            // afterwards. PROCESS_COUNT is 1 after the first row and 3 after the
                            // third, whatever each row's result.
                            oRc = ManageResourceActualDuration(loDs);
                            loDsUpdateBulkOperation = new DataSet();
                            loDsUpdateBulkOperation = oCUtility.GetSchemaBulkOperation();
                            loDr = loDsUpdateBulkOperation.Tables["INPUT_MAIN"].NewRow();
                            loDr["PROCESS_ID"] = 1;
                            loDr["BULK_OPERATION_ID"] = iBulkOperationId;
                            loDr["PROCESS_COUNT"] = i + 1;
                            loDsUpdateBulkOperation.Tables["INPUT_MAIN"].Rows.Add(loDr);
                            oCUtility.UpdateBulkOperation(loDsUpdateBulkOperation);
                        }
                        else
                        {
                            oRc = ManageResourceActualDuration(loDs);
                        }

                        // Cleared before each call, so the previous row's text cannot end up in
                        // this row's result.
                        lsMessage = string.Empty;
                        loTools.ManageMessage(iProcessId, ref lsMessage);


                        // The status column is added as string but filled with the integer return
                        // code; the Select after the loop compares it against the success code's
                        // number.
                        if (!loDs.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                        {
                            loDs.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(string));
                        }
                        loDs.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)oRc;


                        if (!loDs.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                        {
                            loDs.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                        }
                        loDs.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = lsMessage;

                        // Copies the processed row, with its status and message, back into the
                        // caller's INPUT_MAIN. DataTable.Merge matches rows by primary key when
                        // the table has one and appends them otherwise.
                        roDsInput.Tables["INPUT_MAIN"].Merge(loDs.Tables["INPUT_MAIN"]);

                        // Collects the process details produced for this slice into the caller's
                        // table created or found earlier.
                        if (loDs.Tables.Contains("PROCESS_DETAILS"))
                        {
                            roDsInput.Tables["PROCESS_DETAILS"].Merge(loDs.Tables["PROCESS_DETAILS"]);
                        }

                    }

                    #region "Get process_status"
                    liDr = null;
                    // Counts merged rows whose status is not the success code. For three rows,
                    // none flagged gives Success, one or two give PartialSuccess and all three
                    // give Failure; any flagged row also forces GenericError.
                    liDr = roDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + ((int)CEnumerator.ReturnCode.GenericSuccess).ToString());
                    if (liDr.Length > 0)
                    {
                        oRc = CEnumerator.ReturnCode.GenericError;
                        if (liDr.Length == roDsInput.Tables["INPUT_MAIN"].Rows.Count)
                        {
                            iProcessDetailslId = ((int)CEnumerator.ProcessStatus.Failure);
                        }
                        else
                        {
                            iProcessDetailslId = ((int)CEnumerator.ProcessStatus.PartialSuccess);
                        }
                    }
                    else
                    {
                        // With no flagged rows, oRc is left as the return code of the last
                        // processed row.
                        iProcessDetailslId = ((int)CEnumerator.ProcessStatus.Success);
                    }
                    #endregion



                    // The final report sends PROCESS_STATUS with the derived value, for example
                    // PartialSuccess when one of three rows failed.
                    if (iBulkOperationId > 0)
                    {
                        loDsUpdateBulkOperation = new DataSet();
                        loDsUpdateBulkOperation = oCUtility.GetSchemaBulkOperation();
                        loDr = loDsUpdateBulkOperation.Tables["INPUT_MAIN"].NewRow();
                        loDr["PROCESS_ID"] = 1;
                        loDr["BULK_OPERATION_ID"] = iBulkOperationId;
                        loDr["PROCESS_STATUS"] = iProcessDetailslId;
                        loDsUpdateBulkOperation.Tables["INPUT_MAIN"].Rows.Add(loDr);
                        oCUtility.UpdateBulkOperation(loDsUpdateBulkOperation);
                    }


                }

            }
            catch (Exception ex)
            {
                // An exception ends the run wherever it occurs, but rows processed before it are
                // already merged into roDsInput. When a bulk id is known, the operation is marked
                // failed instead of getting the final status report.
                moBaton.Messages.Add(ex.Message);
                oRc = CEnumerator.ReturnCode.GenericError;
                if (iBulkOperationId > 0 && oCUtility != null)
                {
                    MarkBulkOperationFailed(oCUtility, iBulkOperationId);
                }
            }
            finally
            {
                oZENDAVODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oZENDAVODiagnostics = null;
                loTools = null;
                loTableProcessDetails = null;
                loDsUpdateBulkOperation = null;
                loDr = null;
                liDr = null;
                oCUtility = null;
            }

            return oRc;
        }
        #endregion

        // Records the bulk operation as failed when an exception stops its run.
        private void MarkBulkOperationFailed(CUtility oCUtility, int iBulkOperationId)
        {
            // Turns its own exceptions into messages, so a failure while recording the failure
            // cannot escape from the caller's catch block.
            try
            {
                DataSet loDsUpdateBulkOperation = oCUtility.GetSchemaBulkOperation();
                DataRow loDr = loDsUpdateBulkOperation.Tables["INPUT_MAIN"].NewRow();
                loDr["PROCESS_ID"] = 1;
                loDr["BULK_OPERATION_ID"] = iBulkOperationId;
                // Unlike the end-of-run report, this always sends Failure, however many rows had
                // already succeeded.
                loDr["PROCESS_STATUS"] = (int)CEnumerator.ProcessStatus.Failure;
                loDsUpdateBulkOperation.Tables["INPUT_MAIN"].Rows.Add(loDr);
                oCUtility.UpdateBulkOperation(loDsUpdateBulkOperation);
            }
            catch (Exception exBulk)
            {
                moBaton.Messages.Add(exBulk.Message);
            }
        }

        #region "ManageRoleActualDurationBulk"
        /// <summary>
        /// Follows the same flow as the resource bulk method above, but passes each row's slice to
        /// ManageRoleActualDuration. Its input check, progress counts, status derivation and return
        /// code work the same way.
        /// </summary>
        public CEnumerator.ReturnCode ManageRoleActualDurationBulk(ref DataSet roDsInput)
        {
            CUtility oCUtility = new CUtility(ref moBaton);
            CDiagnostics oZENDAVODiagnostics = new CDiagnostics(ref moBaton);
            CTools loTools;
            CEnumerator.ReturnCode oRc = CEnumerator.ReturnCode.GenericError;
            DataSet loDs;
            string lsMessage = string.Empty;
            int iTotalRecords = 0;
            int iProcessId = 0;
            DataTable loTableProcessDetails = null;
            DataSet loDsUpdateBulkOperation = null;
            DataRow loDr = null;
            DataRow[] liDr;
            int iProcessDetailslId = -5;
            int iBulkOperationId = -1;
            try
            {
                oZENDAVODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);

                if (roDsInput == null
                    || !roDsInput.Tables.Contains("INPUT_MAIN")
                    || roDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0
                    || !roDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Pro, (int)CMessages.GenericNoInput, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                    oRc = CEnumerator.ReturnCode.GenericError;
                }
                else
                {
                    loTools = new CTools(ref moBaton);

                    if (!roDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        loTableProcessDetails = new DataTable();
                        loTableProcessDetails = loTools.CreateTableProcessDetails();
                        roDsInput.Tables.Add(loTableProcessDetails);
                    }

                    iTotalRecords = roDsInput.Tables["INPUT_MAIN"].Rows.Count;

                    //If the call is from the batch , bulk operationid will be there. we will increment the count for progress bar 
                    if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                    {
                        // As in the resource variant, only the first row's value is used; a 0 from
                        // a failed parse turns off the later progress and status reports.
                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out iBulkOperationId);
                        loDsUpdateBulkOperation = new DataSet();
                        loDsUpdateBulkOperation = oCUtility.GetSchemaBulkOperation();
                        loDr = loDsUpdateBulkOperation.Tables["INPUT_MAIN"].NewRow();
                        loDr["PROCESS_ID"] = 1;
                        loDr["BULK_OPERATION_ID"] = iBulkOperationId;
                        loDr["TOTAL_COUNT"] = iTotalRecords;
                        loDsUpdateBulkOperation.Tables["INPUT_MAIN"].Rows.Add(loDr);
                        oCUtility.UpdateBulkOperation(loDsUpdateBulkOperation);
                    }

                    for (int i = 0; i < iTotalRecords; i++)
                    {
                        loDs = new DataSet();

                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"].ToString(), out iProcessId);

                        loDs = loTools.GetSingleProcessInputData<DataSet>(iProcessId, roDsInput, true);

                        if (iBulkOperationId > 0)
                        {
                            // Each role slice gets its own return code, and the loop goes on after
                            // a failing row, so one bad record does not stop the rest.
                            oRc = ManageRoleActualDuration(loDs);
                            loDsUpdateBulkOperation = new DataSet();
                            loDsUpdateBulkOperation = oCUtility.GetSchemaBulkOperation();
                            loDr = loDsUpdateBulkOperation.Tables["INPUT_MAIN"].NewRow();
                            loDr["PROCESS_ID"] = 1;
                            loDr["BULK_OPERATION_ID"] = iBulkOperationId;
                            loDr["PROCESS_COUNT"] = i + 1;
                            loDsUpdateBulkOperation.Tables["INPUT_MAIN"].Rows.Add(loDr);
                            oCUtility.UpdateBulkOperation(loDsUpdateBulkOperation);
                        }
                        else
                        {
                            oRc = ManageRoleActualDuration(loDs);
                        }

                        lsMessage = string.Empty;
                        loTools.ManageMessage(iProcessId, ref lsMessage);


                        if (!loDs.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                        {
                            loDs.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(string));
                        }
                        loDs.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)oRc;


                        if (!loDs.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                        {
                            loDs.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                        }
                        loDs.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = lsMessage;

                        // Status and message are written onto the slice's first row before the
                        // merge, so the status check after the loop can see them.
                        roDsInput.Tables["INPUT_MAIN"].Merge(loDs.Tables["INPUT_MAIN"]);

                        if (loDs.Tables.Contains("PROCESS_DETAILS"))
                        {
                            roDsInput.Tables["PROCESS_DETAILS"].Merge(loDs.Tables["PROCESS_DETAILS"]);
                        }

                    }

                    #region "Get process_status"
                    liDr = null;
                    // For example, four rows with one non-success status give PartialSuccess and a
                    // GenericError return.
                    liDr = roDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + ((int)CEnumerator.ReturnCode.GenericSuccess).ToString());
                    if (liDr.Length > 0)
                    {
                        oRc = CEnumerator.ReturnCode.GenericError;
                        if (liDr.Length == roDsInput.Tables["INPUT_MAIN"].Rows.Count)
                        {
                            iProcessDetailslId = ((int)CEnumerator.ProcessStatus.Failure);
                        }
                        else
                        {
                            iProcessDetailslId = ((int)CEnumerator.ProcessStatus.PartialSuccess);
                        }
                    }
                    else
                    {
                        iProcessDetailslId = ((int)CEnumerator.ProcessStatus.Success);
                    }
                    #endregion



                    if (iBulkOperationId > 0)
                    {
                        loDsUpdateBulkOperation = new DataSet();
                        loDsUpdateBulkOperation = oCUtility.GetSchemaBulkOperation();
                        loDr = loDsUpdateBulkOperation.Tables["INPUT_MAIN"].NewRow();
                        loDr["PROCESS_ID"] = 1;
                        loDr["BULK_OPERATION_ID"] = iBulkOperationId;
                        loDr["PROCESS_STATUS"] = iProcessDetailslId;
                        loDsUpdateBulkOperation.Tables["INPUT_MAIN"].Rows.Add(loDr);
                        oCUtility.UpdateBulkOperation(loDsUpdateBulkOperation);
                    }


                }

            }
            catch (Exception ex)
            {
                // Only exceptions end the batch early; ordinary non-success codes from single
                // records are recorded per row instead.
                moBaton.Messages.Add(ex.Message);
                oRc = CEnumerator.ReturnCode.GenericError;
                if (iBulkOperationId > 0 && oCUtility != null)
                {
                    MarkBulkOperationFailed(oCUtility, iBulkOperationId);
                }
            }
            finally
            {
                oZENDAVODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oZENDAVODiagnostics = null;
                loTools = null;
                loTableProcessDetails = null;
                loDsUpdateBulkOperation = null;
                loDr = null;
                liDr = null;
                oCUtility = null;
            }

            return oRc;
        }
        #endregion
    }
}
