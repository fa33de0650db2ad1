/*
 * Applies and reports resource-loading changes for project orders. ManageRoleActualDuration
 * gathers removal, insert and update statements for role actual-duration rows into one list and
 * hands that list to a single ExecuteSQL call. ManageResourceloadingBulk splits a multi-process
 * input into one DataSet per process and runs ManageResourceLoading on each. It writes each status
 * and message back into the caller's input and, when a bulk operation id is given, records the
 * total, progress and final outcome. ValidateResourceBookingDuration checks a booked duration
 * against budget totals read from the database. GetResourceBookingComparison loads one or two
 * result sets and names their tables. All four report errors through moBaton.Messages and open and
 * close a performance diagnosis around their work.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Project;
#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Public Methods

        /// <summary>
        /// This function is used to manage actual identified duration
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageRoleActualDuration(DataSet oDsInput)
        {
            // Only filled inside the catch block, to carry the exception text into the logged
            // message.
            List<string> moMessageArgs = null;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Fail;
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDsTemp = null;
            // Collects every statement from the remove, add and update sections, in that order, so
            // one ExecuteSQL call at the end runs them all.
            List<string> soSQL = new List<string>();
            List<string> soSQLData = new List<string>();
            List<string> soSQLCondition = new List<string>();

            // Holds the SET clause built for one update row before it is passed as the first
            // argument of statement 1037.
            string sReferenceID = string.Empty;

            int iOrderId = -1;
            int iID = -1;
            int iBookingCodeID = -1;

            // Any exception raised while the list is built, such as an int.Parse failure, jumps to
            // the catch before ExecuteSQL, so no statement from this call runs.
            try
            {
                #region Process the input

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Performance);
                // Requires an INPUT_MAIN table with at least one row, because ORDER_ID is read
                // from its first row and is shared by every statement below.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains(CProject.Tables.INPUT_MAIN.ToString()) || oDsInput.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ResourceLoading, 2), string.Empty, -1, -1, string.Empty, MessageType: CEnumerator.MessageType.Error);
                    return nReturnCode;
                }

                // The validator reports its own messages, so this path returns Fail without adding
                // another.
                if (ValidateManageRoleActualDuration(oDsInput) == CEnumerator.ReturnCode.Fail)
                {
                    return nReturnCode;
                }

                soSQL = new List<string>();
                oDBManager = new CDBManager(ref moBaton);
                // Only row 0 of INPUT_MAIN is read; every removal and insert uses this single
                // order id.
                int.TryParse(oDsInput.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows[0][CProject.Fields.ORDER_ID.ToString()].ToString(), out iOrderId);
                #endregion
                #region Remove Role Actual Duration
                // A missing or empty removal table is skipped silently, which lets callers send
                // only the sections they need.
                if (oDsInput.Tables.Contains(CProject.Tables.INPUT_REMOVE_ROLE_ACTUAL_DURATION.ToString()) && oDsInput.Tables[CProject.Tables.INPUT_REMOVE_ROLE_ACTUAL_DURATION.ToString()].Rows.Count > 0)
                {
                    for (int iInputCounter = 0; iInputCounter < oDsInput.Tables[CProject.Tables.INPUT_REMOVE_ROLE_ACTUAL_DURATION.ToString()].Rows.Count; iInputCounter++)
                    {
                        // A fresh condition list per row keeps the arguments of one row from
                        // leaking into the next statement.
                        soSQLCondition = new List<string>();
                        // The id goes through int.Parse and back to text, so a non-integer value
                        // throws here and the whole call fails instead of passing raw text into
                        // the statement.
                        soSQLCondition.Add(int.Parse(oDsInput.Tables[CProject.Tables.INPUT_REMOVE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.ORDER_GROUP_ACTUAL_ID.ToString()].ToString()).ToString());
                        // The second argument is the order id from INPUT_MAIN, so the removal is
                        // scoped to that order as well as to the row id.
                        soSQLCondition.Add(iOrderId.ToString());
                        soSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 2112, soSQLCondition));
                    }
                }
                #endregion

                #region Add Role Actual Duration
                if (oDsInput.Tables.Contains(CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()) && oDsInput.Tables[CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()].Rows.Count > 0)
                {
                    for (int iInputCounter = 0; iInputCounter < oDsInput.Tables[CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()].Rows.Count; iInputCounter++)
                    {
                        // A new ORDER_GROUP_ACTUAL_ID is requested for every added row, so rows of
                        // one call each get their own key.
                        iID = GetNextId(CEnumerator.Project.Identifiers.ORDER_GROUP_ACTUAL_ID, 1);
                        // Each row gets its own parameter DataSet; reusing one would carry the
                        // previous row's values into the next insert.
                        oDsTemp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.ORDER_GROUP_ACTUAL_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, iID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.GROUP_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.GROUP_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.ACTIVITY_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.ACTIVITY_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.DISCIPLINE_CODE.ToString(), CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.DISCIPLINE_CODE.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.ACTUAL_DATE.ToString(), CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables[CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.ACTUAL_DATE.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.ACTUAL_DURATION.ToString(), CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables[CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.ACTUAL_DURATION.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        // A DBNull cell turns into an empty string, so the length test also skips
                        // rows whose booking code is missing.
                        if (oDsInput.Tables[CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.BOOKING_CODE_ID.ToString()] != null && oDsInput.Tables[CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.BOOKING_CODE_ID.ToString()].ToString().Length > 0)
                        {
                            // convert the booking id
                            if (int.TryParse(oDsInput.Tables[CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.BOOKING_CODE_ID.ToString()].ToString(), out iBookingCodeID) && iBookingCodeID > 0)
                            {
                                CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.BOOKING_CODE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CProject.Tables.INPUT_ADD_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.BOOKING_CODE_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            }
                        }
                        // The insert is built from the target table name and the parameter set;
                        // the booking code appears in it only when it passed the test above.
                        soSQL.Add(CSQLManager.GetSQL(CProject.Tables.ORDER_GROUP_ACTUAL.ToString(), oDsTemp));
                    }
                }
                #endregion

                #region Update Role Actual Duration
                if (oDsInput.Tables.Contains(CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()) && oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows.Count > 0)
                {
                    for (int iInputCounter = 0; iInputCounter < oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows.Count; iInputCounter++)
                    {
                        // Update rows carry only the fields that change; each field below is added
                        // only when its cell is not DBNull.
                        oDsTemp = new DataSet();
                        if (oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.ACTIVITY_ID.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.ACTIVITY_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.ACTIVITY_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        if (oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.DISCIPLINE_CODE.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.DISCIPLINE_CODE.ToString(), CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.DISCIPLINE_CODE.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        if (oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.ACTUAL_DATE.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.ACTUAL_DATE.ToString(), CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.ACTUAL_DATE.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        if (oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.ACTUAL_DURATION.ToString()] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.ACTUAL_DURATION.ToString(), CEnumerator.DBManager.DataTypes.DECIMAL, oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.ACTUAL_DURATION.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        // A booking code of "0" is treated like an absent value and is left out of
                        // the SET clause.
                        if (oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.BOOKING_CODE_ID.ToString()] != DBNull.Value && oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.BOOKING_CODE_ID.ToString()].ToString() != "0")
                        {
                            CSQLManager.MakeParm(ref oDsTemp, CProject.Fields.BOOKING_CODE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.BOOKING_CODE_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        // A row whose optional fields are all DBNull produces no parameters, so it
                        // adds no update statement.
                        if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                        {
                            soSQLData = new List<string>();
                            // The client time zone is passed along with the parameters when the
                            // SET clause text is built.
                            sReferenceID = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsTemp);
                            soSQLData.Add(sReferenceID);
                            // The row id is int.Parse'd, so a non-integer id throws and, as with
                            // removals, stops the whole call before anything runs.
                            soSQLData.Add(int.Parse(oDsInput.Tables[CProject.Tables.INPUT_UPDATE_ROLE_ACTUAL_DURATION.ToString()].Rows[iInputCounter][CProject.Fields.ORDER_GROUP_ACTUAL_ID.ToString()].ToString()).ToString());
                            soSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 1037, soSQLData));
                        }
                    }
                }
                #endregion


                // An input that yields no statements returns NoAction rather than Success, so
                // callers can tell "nothing to do" apart from a completed write.
                if (soSQL.Count > 0)
                {
                    // If ExecuteSQL returns anything other than Success, nReturnCode keeps its
                    // initial Fail.
                    if (oDBManager.ExecuteSQL(soSQL) == CEnumerator.ReturnCode.Success)
                    {
                        nReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    nReturnCode = CEnumerator.ReturnCode.NoAction;
                }
            }
            catch (Exception ex)
            {
                moMessageArgs = new List<string>();
                moMessageArgs.Add(ex.Message);
                // The exception text is passed as an argument to message 1 of the ResourceLoading
                // module and logged as an error.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ResourceLoading, 1, moMessageArgs), string.Empty, -1, -1, string.Empty, MessageType: CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Performance, false);
                oDiagnostics = null;
                moMessageArgs = null;
                oDBManager = null;
                oDsTemp = null;
                soSQLData = null;
                soSQL = null;
                soSQLCondition = null;

            }
            return nReturnCode;
        }

        /// <summary>
        /// This function is used to manage resourceloading for the bulk
        /// </summary>
        /// <param name="roDsInput">dataset with process details</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageResourceloadingBulk(DataSet roDsInput)
        {
            // CUtility is used only for bulk-operation bookkeeping; CTools splits the input and
            // collects the messages of each process.
            var oUtility = new CUtility(ref moBaton);
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTool = null;

            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Fail;
            DataSet oDsTemp = null;
            string sOutMessage = string.Empty;
            int iProcessCount = 0;
            int iProcessId = 0;
            DataTable oDt = null;
            DataSet oInputBulkOperation = null;
            DataRow oDrInputBulkOperation = null;
            DataRow[] oDrFailed;
            // Set after the loop to Success, Aborted or Fail from the per-row statuses, and
            // written to the bulk record.
            int iProcessStatus = -5;
            // Stays -1 when INPUT_MAIN has no BULK_OPERATION_ID column, which turns off all
            // progress and completion updates.
            int iBulkOperationId = -1;

            try
            {
                #region verfiy the data set
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Performance);
                // PROCESS_ID must exist as a column because every row is later split out of the
                // input by that value.
                if (roDsInput == null || !roDsInput.Tables.Contains(CProject.Tables.INPUT_MAIN.ToString()) || roDsInput.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows.Count < 1 || !roDsInput.Tables[CProject.Tables.INPUT_MAIN.ToString()].Columns.Contains(CProject.Fields.PROCESS_ID.ToString()))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BookingCode, 2), string.Empty, -1, -1, string.Empty, MessageType: CEnumerator.MessageType.Error);
                    return CEnumerator.ReturnCode.Fail;
                }
                #endregion
                #region The process of getting process data from input data set
                oTool = new CTools(ref moBaton);
                if (!roDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oDt = new DataTable();
                    oDt = oTool.CreateTableProcessDetails();
                    roDsInput.Tables.Add(oDt);
                }

                // The count is taken once before the loop, so rows the merge step may add do not
                // extend the loop.
                iProcessCount = roDsInput.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows.Count;

                //update bulk operation -> initial
                if (roDsInput.Tables[CProject.Tables.INPUT_MAIN.ToString()].Columns.Contains("BULK_OPERATION_ID"))
                {
                    // The bulk id comes from the first row only; an unparseable value becomes 0,
                    // which still sends this initial update but skips the later ones that require
                    // a value above 0.
                    int.TryParse(roDsInput.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows[0]["BULK_OPERATION_ID"].ToString(), out iBulkOperationId);
                    oInputBulkOperation = new DataSet();
                    oInputBulkOperation = oUtility.GetSchemaBulkOperation();

                    oDrInputBulkOperation = oInputBulkOperation.Tables[CProject.Tables.INPUT_MAIN.ToString()].NewRow();
                    // PROCESS_ID is fixed at 1 in every bulk-operation row this method sends; the
                    // real process ids are kept elsewhere.
                    oDrInputBulkOperation["PROCESS_ID"] = 1;
                    oDrInputBulkOperation["BULK_OPERATION_ID"] = iBulkOperationId;
                    // TOTAL_COUNT tells the bulk record how many processes to expect, for example
                    // 5 when INPUT_MAIN has five rows.
                    oDrInputBulkOperation["TOTAL_COUNT"] = iProcessCount;
                    oInputBulkOperation.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows.Add(oDrInputBulkOperation);

                    oUtility.UpdateBulkOperation(oInputBulkOperation);
                }

                for (int iCounter = 0; iCounter < iProcessCount; iCounter++)
                {
                    oDsTemp = new DataSet();
                    // A PROCESS_ID that does not parse becomes 0 and that value is used for the
                    // split and the message lookup.
                    int.TryParse(roDsInput.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows[iCounter][CProject.Fields.PROCESS_ID.ToString()].ToString(), out iProcessId);
                    // Pulls the rows belonging to one process id out of the full input into a
                    // separate DataSet, which is then the only data ManageResourceLoading sees.
                    oDsTemp = oTool.GetSingleProcessInputData<System.Data.DataSet>(Convert.ToInt64(iProcessId), roDsInput, true);

                    // Both branches run ManageResourceLoading the same way; the bulk branch also
                    // reports progress after each process.
                    if (iBulkOperationId > 0)
                    {
                        nReturnCode = ManageResourceLoading(oDsTemp);

                        oInputBulkOperation = new DataSet();
                        oInputBulkOperation = oUtility.GetSchemaBulkOperation();

                        oDrInputBulkOperation = oInputBulkOperation.Tables[CProject.Tables.INPUT_MAIN.ToString()].NewRow();
                        oDrInputBulkOperation["PROCESS_ID"] = 1;
                        oDrInputBulkOperation["BULK_OPERATION_ID"] = iBulkOperationId;
                        // Progress is one-based: after the third process PROCESS_COUNT is 3, so it
                        // reaches TOTAL_COUNT when the last one finishes.
                        oDrInputBulkOperation["PROCESS_COUNT"] = iCounter + 1;
                        oInputBulkOperation.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows.Add(oDrInputBulkOperation);

                        oUtility.UpdateBulkOperation(oInputBulkOperation);
                    }
                    else
                    {
                        nReturnCode = ManageResourceLoading(oDsTemp);
                    }

                    sOutMessage = string.Empty;
                    // Collects the messages of this process into sOutMessage so they can be stored
                    // next to its status.
                    oTool.ManageMessage(Convert.ToInt64(iProcessId), ref sOutMessage);

                    // Tags the shared message collection with the process just handled.
                    moBaton.Messages.ProcessId = iProcessId;

                    if (!oDsTemp.Tables[CProject.Tables.INPUT_MAIN.ToString()].Columns.Contains("_PROCESS_STATUS_"))
                    {
                        // The status column is created as string if the split-out table lacks it;
                        // the enum's integer value is stored as text.
                        oDsTemp.Tables[CProject.Tables.INPUT_MAIN.ToString()].Columns.Add("_PROCESS_STATUS_", typeof(string));
                    }
                    oDsTemp.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows[0]["_PROCESS_STATUS_"] = (int)nReturnCode;


                    if (!oDsTemp.Tables[CProject.Tables.INPUT_MAIN.ToString()].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                    {
                        oDsTemp.Tables[CProject.Tables.INPUT_MAIN.ToString()].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                    }
                    oDsTemp.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = sOutMessage;

                    // Copies the status and message columns back into the caller's INPUT_MAIN, so
                    // the caller sees a per-process outcome in its own DataSet.
                    roDsInput.Tables[CProject.Tables.INPUT_MAIN.ToString()].Merge(oDsTemp.Tables[CProject.Tables.INPUT_MAIN.ToString()]);
                    if (oDsTemp.Tables.Contains("PROCESS_DETAILS"))
                    {
                        roDsInput.Tables["PROCESS_DETAILS"].Merge(oDsTemp.Tables["PROCESS_DETAILS"]);
                    }

                    if (nReturnCode == CEnumerator.ReturnCode.Fail)
                    {
                        // Only a Fail result is recorded here; other results such as NoAction
                        // leave ProcessStatus as it is.
                        moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Fail;
                    }
                }
                #endregion

                oDrFailed = null;
                // Selects every row whose stored status is not Success's integer value, so
                // NoAction rows count as not successful here.
                oDrFailed = roDsInput.Tables[CProject.Tables.INPUT_MAIN.ToString()].Select("_PROCESS_STATUS_ <> " + Convert.ToInt32(CEnumerator.ReturnCode.Success));
                if (oDrFailed.Length > 0)
                {
                    // Example: with 4 rows, 4 non-successful rows give Fail, 1 to 3 give Aborted,
                    // and 0 gives Success.
                    if (oDrFailed.Length == roDsInput.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows.Count)
                    {
                        iProcessStatus = (int)CEnumerator.ReturnCode.Fail; //Failed
                    }
                    else
                    {
                        iProcessStatus = (int)CEnumerator.ReturnCode.Aborted; //partial complete fail
                    }
                }
                else
                {
                    iProcessStatus = (int)CEnumerator.ReturnCode.Success; //Complete
                }

                //updated bulk operation --> complete
                if (iBulkOperationId > 0)
                {
                    // The final update carries PROCESS_STATUS instead of a count, marking the bulk
                    // operation as finished with the outcome computed above.
                    oInputBulkOperation = new DataSet();
                    oInputBulkOperation = oUtility.GetSchemaBulkOperation();

                    oDrInputBulkOperation = oInputBulkOperation.Tables[CProject.Tables.INPUT_MAIN.ToString()].NewRow();
                    oDrInputBulkOperation["PROCESS_ID"] = 1;
                    oDrInputBulkOperation["BULK_OPERATION_ID"] = iBulkOperationId;
                    oDrInputBulkOperation["PROCESS_STATUS"] = iProcessStatus;
                    oInputBulkOperation.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows.Add(oDrInputBulkOperation);

                    oUtility.UpdateBulkOperation(oInputBulkOperation);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, the raw exception text is added without a message
                // template.
                moBaton.Messages.Add(ex.Message);
                nReturnCode = CEnumerator.ReturnCode.Fail;
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Fail;
                // On an unexpected error the bulk record is still marked Fail when an id is known,
                // so it does not stay in progress.
                if (iBulkOperationId > 0 && oUtility != null)
                {
                    // The nested try keeps a failure while writing the bulk record from escaping
                    // the catch block; its text is only added to the messages.
                    try
                    {
                        oInputBulkOperation = oUtility.GetSchemaBulkOperation();
                        oDrInputBulkOperation = oInputBulkOperation.Tables[CProject.Tables.INPUT_MAIN.ToString()].NewRow();
                        oDrInputBulkOperation["PROCESS_ID"] = 1;
                        oDrInputBulkOperation["BULK_OPERATION_ID"] = iBulkOperationId;
                        oDrInputBulkOperation["PROCESS_STATUS"] = (int)CEnumerator.ReturnCode.Fail;
                        oInputBulkOperation.Tables[CProject.Tables.INPUT_MAIN.ToString()].Rows.Add(oDrInputBulkOperation);

                        oUtility.UpdateBulkOperation(oInputBulkOperation);
                    }
                    catch (Exception exBulk)
                    {
                        moBaton.Messages.Add(exBulk.Message);
                    }
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Performance, false);
                oDiagnostics = null;
                oTool = null;
                oDt = null;
                oDsTemp = null;
                oInputBulkOperation = null;
                oDrInputBulkOperation = null;
                oDrFailed = null;
                oUtility = null;
            }
            // Unless an exception stops the run (then Fail is returned), this returns the result
            // of the last process only, not the overall status. The
            // overall outcome goes to the bulk operation record, and a failure of any process goes
            // to Messages.ProcessStatus.
            return nReturnCode;
        }


        /// <summary>
        /// This function is used to validate booking duration
        /// </summary>
        /// <param name="iOrderId">order id</param>
        /// <param name="eTimeBookingMode">time booking mode</param>
        /// <param name="sResourceId">employee id</param>
        /// <param name="dBudgetedDuration">duration</param>
        /// <param name="iBookingId">booking id</param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateResourceBookingDuration(int iOrderId, TimeBookingMode eTimeBookingMode, string sResourceId, decimal dBudgetedDuration, int iBookingId)
        {
            // Returns Success when the check does not apply or passes, and Fail with a message
            // when the budget check fails or an error is raised.
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Fail;
            List<string> moMessageArgs = null;
            List<string> soSQL = null;
            List<string> soSQLData = null;
            DataSet oDsResourceLoading = null;
            int iTimeBookingLevel = 0;
            int iValidateResourceBooking = 0;

            decimal dOrderBudget = 0;
            decimal dWBSBudget = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Performance);
                oDBManager = new CDBManager(ref moBaton);
                // Both ids must be positive; otherwise the thrown exception is caught below and
                // reported as message 1 with the text of message 2.
                if (iOrderId <= 0 || iBookingId <= 0)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BookingCode, 2)));
                }

                oDsResourceLoading = new DataSet();
                soSQLData = new List<string>();
                soSQLData.Add(iOrderId.ToString());
                // Reads statement 1 for the order and keeps only the time booking level and
                // validation flag columns.
                oDsResourceLoading = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Project, 1, soSQLData), CProject.Fields.TIME_BOOKING_LEVEL.ToString() + "," + CProject.Fields.VALIDATE_RESOURCE_BOOKING.ToString()), false);
                if (oDsResourceLoading != null && oDsResourceLoading.Tables.Count > 0 && oDsResourceLoading.Tables[0].Rows.Count > 0)
                {

                    // If no order row is returned, both settings stay 0.
                    int.TryParse(oDsResourceLoading.Tables[0].Rows[0][CProject.Fields.VALIDATE_RESOURCE_BOOKING.ToString()].ToString(), out iValidateResourceBooking);
                    int.TryParse(oDsResourceLoading.Tables[0].Rows[0][CProject.Fields.TIME_BOOKING_LEVEL.ToString()].ToString(), out iTimeBookingLevel);
                }
                // The budget check only runs when the order has resource-booking validation set to
                // 1 and books time at Employee level; any other combination returns Success at
                // once.
                if (iValidateResourceBooking != 1 || iTimeBookingLevel != (int)TimeBookingLevel.Employee)
                {
                    return CEnumerator.ReturnCode.Success;
                }


                // Each booking mode uses its own pair of statements (292 and 290, or 291 and 289);
                // the first gives ORDER_BUDGET and the second WBS_BUDGET, matching result table 0
                // and 1.
                if (eTimeBookingMode == TimeBookingMode.AllowInBookingClock)
                {
                    soSQL = new List<string>();
                    soSQLData = new List<string>();
                    soSQLData.Add(sResourceId);
                    soSQLData.Add(iOrderId.ToString());
                    soSQLData.Add(iBookingId.ToString());
                    soSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BookingCode, 292, soSQLData));
                    soSQLData = new List<string>();
                    soSQLData.Add(sResourceId);
                    soSQLData.Add(iOrderId.ToString());
                    soSQLData.Add(iBookingId.ToString());
                    soSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BookingCode, 290, soSQLData));
                    oDsResourceLoading = new DataSet();
                    oDsResourceLoading = oDBManager.GetData(soSQL, false);
                    // Both result tables must be present before either is read; otherwise both
                    // budgets stay 0.
                    if (oDsResourceLoading != null && oDsResourceLoading.Tables.Count > 1)
                    {
                        if (oDsResourceLoading.Tables[0].Rows.Count > 0)
                        {
                            // An empty first table, or a value that does not parse, leaves
                            // dOrderBudget at 0.
                            decimal.TryParse(oDsResourceLoading.Tables[0].Rows[0]["ORDER_BUDGET"].ToString(), out dOrderBudget);
                        }
                        if (oDsResourceLoading.Tables[1].Rows.Count > 0)
                        {
                            decimal.TryParse(oDsResourceLoading.Tables[1].Rows[0]["WBS_BUDGET"].ToString(), out dWBSBudget);
                        }
                    }
                }
                else if (eTimeBookingMode == TimeBookingMode.OnlyAllowInBookingClock)
                {
                    soSQL = new List<string>();
                    soSQLData = new List<string>();
                    soSQLData.Add(sResourceId);
                    soSQLData.Add(iOrderId.ToString());
                    soSQLData.Add(iBookingId.ToString());
                    soSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BookingCode, 291, soSQLData));

                    soSQLData = new List<string>();
                    soSQLData.Add(sResourceId);
                    soSQLData.Add(iOrderId.ToString());
                    soSQLData.Add(iBookingId.ToString());
                    soSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BookingCode, 289, soSQLData));
                    oDsResourceLoading = new DataSet();
                    oDsResourceLoading = oDBManager.GetData(soSQL, false);
                    if (oDsResourceLoading != null && oDsResourceLoading.Tables.Count > 1)
                    {
                        if (oDsResourceLoading.Tables[0].Rows.Count > 0)
                        {
                            decimal.TryParse(oDsResourceLoading.Tables[0].Rows[0]["ORDER_BUDGET"].ToString(), out dOrderBudget);
                        }
                        if (oDsResourceLoading.Tables[1].Rows.Count > 0)
                        {
                            decimal.TryParse(oDsResourceLoading.Tables[1].Rows[0]["WBS_BUDGET"].ToString(), out dWBSBudget);
                        }
                    }
                }

                // Example: WBS 10, order 6, requested 3 gives 10 > 9, so the booking is rejected;
                // requesting 4 gives 10 > 10, false, so it passes.
                if (dWBSBudget > (dOrderBudget + dBudgetedDuration))
                {
                    // The failure is reported through message 179 of the Project module and the
                    // method returns its initial Fail.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 179), string.Empty, -1, -1, string.Empty, MessageType: CEnumerator.MessageType.Error);
                    return nReturnCode;
                }


                nReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                moMessageArgs = new List<string>();
                moMessageArgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BookingCode, 1, moMessageArgs), string.Empty, -1, -1, string.Empty, MessageType: CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Performance, false);
                oDiagnostics = null;
                oDsResourceLoading = null;
                moMessageArgs = null;
                oDBManager = null;
                soSQLData = null;
                soSQL = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// This function is used to get resource booking comparison. If eResourceBookingComparison is null or send empty value, will consider all datasets
        /// </summary>
        /// <param name="iOrderId">order id</param>
        /// <param name="oDsResourceLoading">dataset</param>
        /// <param name="eResourceBookingComparison">dataset type</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetResourceBookingComparison(int iOrderId, string sResourceId, ref DataSet oDsResourceLoading, List<ResourceBookingComparison> eResourceBookingComparison = null)
        {
            var oDiagnostics = new CDiagnostics(ref moBaton);
            var oDBManager = new CDBManager(ref moBaton);
            List<string> moMessageArgs = null;
            List<string> soSQLData = new List<string>();
            bool bConsiderAll = false;
            List<string> soSQLCondition;
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.Fail;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Performance);
                if (iOrderId < 1)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Project, 2)));
                }

                // A null list, an empty list or one containing All selects both the order-level
                // and resource-level sets.
                if (eResourceBookingComparison == null || eResourceBookingComparison.Count <= 0 || eResourceBookingComparison.Contains(ResourceBookingComparison.All))
                {
                    bConsiderAll = true;
                }

                // The order id is always the first condition value; the resource id is appended
                // after it only when the resource-level set is requested.
                soSQLCondition = new List<string>();
                soSQLCondition.Add(iOrderId.ToString());
                soSQLData = new List<string>();
                // Records the table name for each statement in the same order as the statements,
                // so result tables can be renamed by position.
                List<string> soDisplayValues = new List<string>();

                //order level
                if (bConsiderAll || eResourceBookingComparison.Contains(ResourceBookingComparison.Order))
                {
                    soSQLData.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 231, soSQLCondition));
                    soDisplayValues.Add(CResourceLoading.Tables.BOOKING_SUMMARY.ToString());
                }
                //resource level
                if (bConsiderAll || eResourceBookingComparison.Contains(ResourceBookingComparison.Resource))
                {
                    // Example: for order 42 and resource "R1" statement 232 gets ["42", "R1"],
                    // whether or not the order-level set was also requested.
                    soSQLCondition.Add(sResourceId);
                    soSQLData.Add(CSQLManager.GetSQL(CEnumerator.Modules.Project, 232, soSQLCondition));
                    soDisplayValues.Add(CResourceLoading.Tables.TASK_LIST.ToString());
                }

                oDBManager = new CDBManager(ref moBaton);
                oDsResourceLoading = new DataSet();

                // When the list holds only values other than All, Order and Resource, no statement
                // is built and the method returns Success with an empty DataSet.
                if (soSQLData != null && soSQLData.Count > 0)
                {
                    oDsResourceLoading = oDBManager.GetData(soSQLData, false);
                    // Fewer result tables than requested statements is treated as a failure,
                    // reported through message 241.
                    if (oDsResourceLoading == null || oDsResourceLoading.Tables.Count < soDisplayValues.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 241), string.Empty, -1, -1, string.Empty, MessageType: CEnumerator.MessageType.Error);
                        return nReturnCode;
                    }
                    // With both sets requested, table 0 becomes BOOKING_SUMMARY and table 1
                    // TASK_LIST; with only Resource requested, table 0 becomes TASK_LIST.
                    for (int iCounter = 0; iCounter < soDisplayValues.Count; iCounter++)
                    {
                        oDsResourceLoading.Tables[iCounter].TableName = soDisplayValues[iCounter];
                    }
                }
                nReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                moMessageArgs = new List<string>();
                moMessageArgs.Add(ex.Message);
                // Errors, including an order id below 1, are logged through message 1 of the
                // Project module with the exception text.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 1, moMessageArgs), string.Empty, -1, -1, string.Empty, MessageType: CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Performance, false);
                moMessageArgs = null;
                oDiagnostics = null;
                oDBManager = null;
                soSQLData = null;
            }
            return nReturnCode;
        }

        #endregion
    }
}
