/*
 * Adds, updates, removes and lists file paths attached to orders, and applies genealogy changes
 * for an order's tasks, all driven by DataSet input. GetSchemaManageFilePath describes the
 * INPUT_MAIN table that ManageFilePath reads. ManageFilePath checks that input through
 * ValidateManageFilePath, which calls ValidateDataManageFilePath, then builds SQL for the
 * requested operation and runs it through CDBManager.ExecuteSQL. GetFilePath reads records with an
 * optional filter, and ManageGenealogy processes separate remove, add and update tables and logs
 * on success. Every method except the schema builder catches its exceptions, queues them on the
 * shared moBaton.Messages and returns a ReturnCode instead of rethrowing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix 
{
    public partial class CProjects
    {
        /// <summary>
        /// Builds an empty DataSet that describes the input ManageFilePath expects: one INPUT_MAIN
        /// table with PROCESS_ID, ORDER_ID, FILE_PATH, OPERATION and ORDER_FILE_PATH_ID, keyed on
        /// PROCESS_ID. There is no catch block here, so an exception from CTools reaches the
        /// caller, after the finally block has logged the exit.
        /// </summary>
        public System.Data.DataSet GetSchemaManageFilePath()
        {
            CDiagnostics lodiagnostics = new CDiagnostics(ref moBaton);
            System.Data.DataSet lodsOutput = null;
            System.Data.DataTable lodtTemp = null;

            try
            {
                // Paired with the Exit call in finally, so every path out of the method, including
                // a thrown exception, records both entry and exit.
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                CTools lotools = new CTools(ref moBaton);

                lodsOutput = new System.Data.DataSet();
                lodtTemp = new System.Data.DataTable();

                /* MAIN */
                lodtTemp.TableName = CProject.InputTables.INPUT_MAIN.ToString();

                // PROCESS_ID is the only column added with both flags false; the other four pass
                // true as the first flag. What the flags mean is decided inside
                // CTools.AddInputDataColumn.
                lotools.AddInputDataColumn(ref lodtTemp, CProject.ManageFilePath.PROCESS_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, false, false);
                lotools.AddInputDataColumn(ref lodtTemp, CProject.ManageFilePath.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, true, false);
                lotools.AddInputDataColumn(ref lodtTemp, CProject.ManageFilePath.FILE_PATH.ToString(), CEnumerator.DBManager.DataTypes.StringMax, true, false);
                lotools.AddInputDataColumn(ref lodtTemp, CProject.ManageFilePath.OPERATION.ToString(), CEnumerator.DBManager.DataTypes.Integer, true, false);
                lotools.AddInputDataColumn(ref lodtTemp, CProject.ManageFilePath.ORDER_FILE_PATH_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, true, false);
                // The table must be added first because the primary-key line below finds it by
                // name in lodsOutput. Making PROCESS_ID the key means, under standard DataTable
                // rules, that a second row with the same PROCESS_ID is rejected and a null
                // PROCESS_ID is not allowed.
                lodsOutput.Tables.Add(lodtTemp);

                /* SET PRIMARY KEY */
                lodsOutput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].PrimaryKey = new System.Data.DataColumn[] { lodsOutput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Columns[CProject.ManageFilePath.PROCESS_ID.ToString()] };

            }
            finally
            {
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                lodiagnostics = null;
                lodtTemp = null;
            }
            // Nulling lodtTemp in finally only drops the local reference; the table is still held
            // by lodsOutput, which is what gets returned.
            return lodsOutput;
        }

        /// <summary>
        /// This methods runs sql to add or update or remove file path for an order
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageFilePath(System.Data.DataSet oDsInput)
        {
            CDiagnostics lodiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager lodbmanager = null;

            // Starts as Failed so that an early return, a caught exception or an unsuccessful
            // ExecuteSQL all report failure; only a successful execution or an empty statement
            // list changes it.
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failed;
            System.Data.DataSet lodsParm = null;

            System.Collections.Generic.List<string> lolstVariableValues = null;
            System.Collections.Generic.List<string> lolstSQL = null;
            System.Collections.Generic.List<string> lolstParam = null;
            string lsSetStatement = string.Empty;

            // These start at -1, but Int32.TryParse always overwrites its out argument and writes
            // 0 when parsing fails, so after a failed parse they hold 0, not -1.
            int lnOrderId = -1;
            int lnOperation = -1;
            int lnOrderFilePathId = -1;

            try
            {
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                /* VALIDATE THE INPUT DATASET */
                if (oDsInput == null || oDsInput.Tables.Count < (int)CEnumerator.CommonCount.One ||
                    !oDsInput.Tables.Contains(CProject.InputTables.INPUT_MAIN.ToString()) ||
                    oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows.Count < (int)CEnumerator.CommonCount.One ||
                    !Int32.TryParse(oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.ORDER_ID.ToString()].ToString(), out lnOrderId))
                {
                    // Thrown inside the try, so the catch below turns it into an
                    // MSG_EXCEPTION_OCCURRED message carrying this text, and the method returns
                    // Failed. The guard needs INPUT_MAIN with a row whose ORDER_ID parses as an
                    // integer; a DBNull ORDER_ID turns into an empty string and fails the parse.
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_MISSING_INPUT_DATA));
                }

                /* VALIDATE THE REQUIRED VALUES */
                if (ValidateManageFilePath(oDsInput) == CEnumerator.ReturnCode.Failed) return loReturnCode;

                // Validation, including the admin and database checks, has passed by this point.
                // From here statements are only built, and nothing reaches the database until
                // ExecuteSQL at the end, so if ToIntegerText throws while building, no partial
                // change is made.
                lolstSQL = new List<string>();
                lodbmanager = new Wrench_Utilities.CDBManager(ref moBaton);

                // OPERATION selects at most one of the three blocks below. An empty or non-integer
                // value leaves lnOperation at 0; if that matches none of the task operations, no
                // statement is built and the method returns NoRecordFound.
                Int32.TryParse(oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.OPERATION.ToString()].ToString(), out lnOperation);

                /* DELETE FILE PATH */
                if (lnOperation == (int)CEnumerator.PROJECTS_TaskOperations.RemoveTask)
                {
                    // Removal needs only ORDER_FILE_PATH_ID, which ToIntegerText turns into
                    // invariant integer text before it goes into the DELETE_FILE_PATH template; a
                    // missing or non-integer id throws and ends in the catch.
                    lolstParam = new List<string>();
                    lolstParam.Add(ToIntegerText(oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.ORDER_FILE_PATH_ID.ToString()]));//Delete id
                    lolstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH, (int)CEnumerator.PROJECTS_MANAGE.DELETE_FILE_PATH, lolstParam));
                }

                /* INSERT FILE PATH */
                if (lnOperation == (int)CEnumerator.PROJECTS_TaskOperations.AddTask)
                {
                    /* GET NEXT ORDER_FILE_PATH ID */
                    lnOrderFilePathId = GetNextId(CEnumerator.Project.Identifiers.ORDER_FILE_PATH_ID, (int)CEnumerator.CommonCount.One);
                    // The new ORDER_FILE_PATH_ID comes from GetNextId before the insert is built.
                    // The parameter set holds that id, the ORDER_ID already parsed by the guard
                    // and FILE_PATH as given, and GetSQL turns it into an insert for the
                    // ORDER_FILE_PATH table.
                    lodsParm = new System.Data.DataSet();
                    CSQLManager.MakeParm(ref lodsParm, CProject.ManageFilePath.ORDER_FILE_PATH_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, lnOrderFilePathId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref lodsParm, CProject.ManageFilePath.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, lnOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref lodsParm, CProject.ManageFilePath.FILE_PATH.ToString(), CEnumerator.DBManager.DataTypes.StringMax, oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.FILE_PATH.ToString()].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    lolstSQL.Add(CSQLManager.GetSQL(CProject.DBTables.ORDER_FILE_PATH.ToString(), lodsParm));
                }

                /* UPDATE FILE PATH */
                if (lnOperation == (int)CEnumerator.PROJECTS_TaskOperations.UpdateTask)
                {
                    // An update builds a SET clause only from fields that have text. A DBNull or
                    // empty cell gives an empty ToString and is left out, so the stored value for
                    // that column is not touched rather than blanked.
                    lodsParm = new System.Data.DataSet();
                    // The guard has already parsed ORDER_ID as an integer, so this test passes on
                    // every call that reaches it and ORDER_ID is always part of the SET clause;
                    // only FILE_PATH can be left out.
                    if (oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.ORDER_ID.ToString()].ToString().Length > (int)CEnumerator.CommonCount.Zero)
                    {
                        CSQLManager.MakeParm(ref lodsParm, CProject.ManageFilePath.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.ORDER_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }
                    if (oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.FILE_PATH.ToString()].ToString().Length > (int)CEnumerator.CommonCount.Zero)
                    {
                        CSQLManager.MakeParm(ref lodsParm, CProject.ManageFilePath.FILE_PATH.ToString(), CEnumerator.DBManager.DataTypes.StringMax, oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.FILE_PATH.ToString()].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }

                    // This test treats a DataSet with no table and a table with no rows the same
                    // way. If no field was added, no ALTER statement is queued, and with nothing
                    // else in the list the method returns NoRecordFound instead of Success.
                    if (lodsParm != null && lodsParm.Tables.Count > 0 && lodsParm.Tables[0].Rows.Count > 0)
                    {
                        // The SET text is built with the client time zone held on moBaton. It is
                        // then placed into ALTER_FILE_PATH_DETAILS together with
                        // ORDER_FILE_PATH_ID, which ToIntegerText normalises and which throws if
                        // the id is not an integer.
                        lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, lodsParm);
                        lolstParam = new List<string>();
                        lolstParam.Add(lsSetStatement);
                        lolstParam.Add(ToIntegerText(oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.ORDER_FILE_PATH_ID.ToString()]));

                        lolstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH, (int)CEnumerator.PROJECTS_MANAGE.ALTER_FILE_PATH_DETAILS, lolstParam));
                    }
                }

                // All queued statements go to ExecuteSQL in one call. For example, an UpdateTask
                // row with both ORDER_ID and FILE_PATH filled yields one ALTER statement and
                // returns Success when ExecuteSQL succeeds; any other ExecuteSQL result keeps
                // Failed.
                if (lolstSQL.Count > (int)CEnumerator.CommonCount.Zero)
                {
                    if (lodbmanager.ExecuteSQL(lolstSQL) == CEnumerator.ReturnCode.Success)
                    {
                        loReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // Reached for an unrecognised OPERATION or for an update with no filled
                    // fields, since both leave the statement list empty.
                    loReturnCode = CEnumerator.ReturnCode.NoRecordFound;
                }
            }
            catch (Exception ex)
            {
                lolstVariableValues = new List<string>
                {
                    ex.Message
                };
                // The exception text, including the messages thrown by the guard and by
                // ToIntegerText, becomes the variable of MSG_EXCEPTION_OCCURRED on
                // moBaton.Messages. The exception is not rethrown, so the caller sees only Failed
                // plus that message.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_EXCEPTION_OCCURRED, lolstVariableValues), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
            }
            finally
            {
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                lodiagnostics = null;
                lodbmanager = null;
                lodsParm = null;
                lolstVariableValues = null;
                lolstSQL = null;
                lolstParam = null;
            }
            return loReturnCode;
        }

        /// <summary>
        /// This method validates the input data sets
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateDataManageFilePath(DataSet oDsInput)
        {
            // Checks the shape of INPUT_MAIN through CTools.ValidateInputDataTable, passing the
            // full column list and a second list that depends on OPERATION. Messages produced by
            // that call are gathered in lolstMessages and copied to moBaton.Messages in finally,
            // so they are reported even when a later step throws.
            CDiagnostics lodiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failed;
            string lsTable = string.Empty;
            string lsTableColumns = string.Empty;
            string lsTableUnknownColumns = string.Empty;
            List<CMessage> lolstMessages = null;
            List<string> lolstVariableValues = null;
            int lnOperation = -1;

            try
            {
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                /* VALIDATE THE INPUT DATASET */
                if (oDsInput != null)
                {
                    // Created before the table-count check, but that check writes straight to
                    // moBaton.Messages, so lolstMessages ends up holding only what
                    // ValidateInputDataTable adds.
                    lolstMessages = new List<CMessage>();

                    /* VALIDATE THE NUMBER OF INPUT DATASET */
                    if (oDsInput.Tables.Count < (int)CEnumerator.CommonCount.One)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, (int)CEnumerator.PROJECTSMessages.MSG_INVALID_NUMBER_OF_INPUT), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
                        // Returning from inside try still runs finally, so the exit diagnostic is
                        // logged on this path too.
                        return loReturnCode;
                    }

                    /* VALIDATE THE INPUT TABLE */
                    CTools lotools = new CTools(ref moBaton);

                    // lsTableColumns always lists all five INPUT_MAIN columns, in the same order
                    // GetSchemaManageFilePath defines them.
                    lsTable = CProject.InputTables.INPUT_MAIN.ToString();
                    lsTableColumns = CProject.ManageFilePath.PROCESS_ID.ToString() + "," + CProject.ManageFilePath.ORDER_ID.ToString() + "," + CProject.ManageFilePath.FILE_PATH.ToString() + "," + CProject.ManageFilePath.OPERATION.ToString() + "," + CProject.ManageFilePath.ORDER_FILE_PATH_ID.ToString();

                    // INPUT_MAIN and its row are read here without an existence check;
                    // ValidateManageFilePath, its caller in this class, has already required both.
                    // An empty OPERATION, including DBNull, takes the else branch and gets the
                    // same list as AddTask.
                    if (oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.OPERATION.ToString()].ToString().Length > (int)CEnumerator.CommonCount.Zero)
                    {
                        Int32.TryParse(oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.OPERATION.ToString()].ToString(), out lnOperation);
                        // UpdateTask lists all five columns, RemoveTask leaves out FILE_PATH and
                        // AddTask leaves out ORDER_FILE_PATH_ID, which matches the fields each
                        // branch of ManageFilePath reads. A non-empty OPERATION that is not an
                        // integer, or not one of these three, leaves lsTableUnknownColumns as an
                        // empty string.
                        if (lnOperation == (int)CEnumerator.PROJECTS_TaskOperations.UpdateTask)
                        {
                            lsTableUnknownColumns = CProject.ManageFilePath.PROCESS_ID.ToString() + "," + CProject.ManageFilePath.ORDER_ID.ToString() + "," + CProject.ManageFilePath.FILE_PATH.ToString() + "," + CProject.ManageFilePath.OPERATION.ToString() + "," + CProject.ManageFilePath.ORDER_FILE_PATH_ID.ToString();
                        }
                        else if (lnOperation == (int)CEnumerator.PROJECTS_TaskOperations.RemoveTask)
                        {
                            lsTableUnknownColumns = CProject.ManageFilePath.PROCESS_ID.ToString() + "," + CProject.ManageFilePath.ORDER_ID.ToString() + "," + CProject.ManageFilePath.OPERATION.ToString() + "," + CProject.ManageFilePath.ORDER_FILE_PATH_ID.ToString();
                        }
                        else if (lnOperation == (int)CEnumerator.PROJECTS_TaskOperations.AddTask)
                        {
                            lsTableUnknownColumns = CProject.ManageFilePath.PROCESS_ID.ToString() + "," + CProject.ManageFilePath.ORDER_ID.ToString() + "," + CProject.ManageFilePath.FILE_PATH.ToString() + "," + CProject.ManageFilePath.OPERATION.ToString();
                        }
                    }
                    else
                    {
                        // Same four columns as the AddTask case.
                        lsTableUnknownColumns = CProject.ManageFilePath.PROCESS_ID.ToString() + "," + CProject.ManageFilePath.ORDER_ID.ToString() + "," + CProject.ManageFilePath.FILE_PATH.ToString() + "," + CProject.ManageFilePath.OPERATION.ToString();
                    }

                    // Only a true result turns the return code to Success. A false one keeps
                    // Failed, and the messages the tool added to lolstMessages still reach moBaton
                    // through finally.
                    if (lotools.ValidateInputDataTable(CEnumerator.Modules.WRENCH, ref lolstMessages, ref oDsInput, lsTable, lsTableColumns, lsTableUnknownColumns, null))
                    {
                        loReturnCode = CEnumerator.ReturnCode.Success;
                    }

                }
                else
                {
                    // A null dataset is reported directly as MSG_MISSING_INPUT_DATA, without going
                    // through an exception.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_MISSING_INPUT_DATA), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
                }
            }
            catch (Exception ex)
            {
                lolstVariableValues = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_EXCEPTION_OCCURRED, lolstVariableValues), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
            }
            finally
            {
                // Runs even after an early return or a caught exception, so column-validation
                // messages are never lost.
                if (lolstMessages != null && lolstMessages.Count > (int)CEnumerator.CommonCount.Zero)
                {
                    moBaton.Messages.AddRange(lolstMessages);
                }
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                lodiagnostics = null;
                lolstMessages = null;
                lsTable = null;
                lsTableColumns = null;
                lolstVariableValues = null;
            }
            return loReturnCode;
        }

        /// <summary>
        /// This method validates the required data for ManageFilePath
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateManageFilePath(DataSet oDsInput)
        {
            // Runs the checks ManageFilePath needs before building SQL, in this order: input
            // guard, column validation, administrator check, order existence, then checks for the
            // chosen operation. The first failing check queues a message and returns Failed, so
            // the checks and queries after it do not run.
            CDiagnostics lodiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager lodbmanager = null;
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failed;
            System.Data.DataSet lodsParm = null;
            List<string> lolstVariableValues = null;
            List<string> lolstParam = null;
            int lnOrderId = -1;
            int lnOperation = -1;
            int lnCount = -1;
            string lsSetStatement = string.Empty;

            try
            {
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                /* VALIDATE THE INPUT DATASET */
                if (oDsInput == null || oDsInput.Tables.Count < (int)CEnumerator.CommonCount.One || !oDsInput.Tables.Contains(CProject.InputTables.INPUT_MAIN.ToString()) ||
                    oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows.Count < (int)CEnumerator.CommonCount.One ||
                    !Int32.TryParse(oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.ORDER_ID.ToString()].ToString(), out lnOrderId))
                {
                    // Same guard as in ManageFilePath; it also sets lnOrderId, which the database
                    // lookups below rely on.
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_MISSING_INPUT_DATA));
                }

                /* PARSE ALL THE NECESSARY INPUT DATA */
                if (ValidateDataManageFilePath(oDsInput) == CEnumerator.ReturnCode.Failed) return loReturnCode;

                /* NORMAL USERS CANNOT CALL THIS METHOD - ONLY ADMINISTRATOR CAN CALL */
                CTools lotools = new CTools(ref moBaton);
                // The administrator check runs after the shape checks and before any of the row
                // counts below, so a non-admin caller with well-formed input gets only the
                // not-authorised message.
                if (!lotools.IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_YOU_ARE_NOT_AUTHORIZED_TO_CALL_METHOD), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
                    return loReturnCode;
                }

                lodbmanager = new Wrench_Utilities.CDBManager(ref moBaton);

                /*  VALIDATE ORDER ID */
                lodsParm = new System.Data.DataSet();
                // The order must exist: GetRowCount on ORDER_MASTER filtered by this ORDER_ID must
                // return at least one row, otherwise MSG_INVALID_ORDER_ID is queued.
                CSQLManager.MakeParm(ref lodsParm, CProject.ManageFilePath.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, lnOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (lodbmanager.GetRowCount(CProject.DBTables.ORDER_MASTER.ToString(), CProject.ManageFilePath.ORDER_ID.ToString(), lodsParm) < 1) 
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_INVALID_ORDER_ID), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
                    return loReturnCode;
                }

                /* CHECK FILE PATH ALREADY EXISTS */
                Int32.TryParse(oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.OPERATION.ToString()].ToString(), out lnOperation);
                // OPERATION is parsed again here; as in ManageFilePath, an unparseable value
                // becomes 0. RemoveTask gets no check beyond the order existing.
                if (lnOperation == (int)CEnumerator.PROJECTS_TaskOperations.AddTask)
                {
                    lodsParm = new System.Data.DataSet();
                    // AddTask is rejected with MSG_ANOTHER_RECORD_EXISTS when ORDER_FILE_PATH
                    // already has a row with the same ORDER_ID and FILE_PATH, so this path cannot
                    // be added twice to one order.
                    CSQLManager.MakeParm(ref lodsParm, CProject.ManageFilePath.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, lnOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref lodsParm, CProject.ManageFilePath.FILE_PATH.ToString(), CEnumerator.DBManager.DataTypes.StringMax, oDsInput.Tables[(int)CEnumerator.CommonCount.Zero].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.FILE_PATH.ToString()].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (lodbmanager.GetRowCount(CProject.DBTables.ORDER_FILE_PATH.ToString(), CProject.ManageFilePath.ORDER_ID.ToString(), lodsParm) > (int)CEnumerator.CommonCount.Zero)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_ANOTHER_RECORD_EXISTS), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
                        return loReturnCode;
                    }
                }

                /* VALIDATE ORDER FILE PATH ID */
                if (lnOperation == (int)CEnumerator.PROJECTS_TaskOperations.UpdateTask)
                {
                    lodsParm = new System.Data.DataSet();
                    // UpdateTask first requires that the given ORDER_FILE_PATH_ID already exists
                    // in ORDER_FILE_PATH.
                    CSQLManager.MakeParm(ref lodsParm, CProject.ManageFilePath.ORDER_FILE_PATH_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables[(int)CEnumerator.CommonCount.Zero].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.ORDER_FILE_PATH_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (lodbmanager.GetRowCount(CProject.DBTables.ORDER_FILE_PATH.ToString(), CProject.ManageFilePath.ORDER_FILE_PATH_ID.ToString(), lodsParm) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_INVALID_ORDER_FILE_PATH_ID), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
                        return loReturnCode;
                    }
                    else
                    {
                        /* CHECK OTHER ORDERS ALREADY ADDED THIS FILE's PATH */
                        lolstParam = new List<string>();
                        // The query GET_COUNT_FOR_OTHER_ORDERS_WITH_SAME_FILEPATH is filled with
                        // the order id, the file path with single quotes doubled by
                        // ToSqlTextLiteral, and the ORDER_FILE_PATH_ID checked by ToIntegerText.
                        // These values are placed into the SQL text itself, so each is escaped or
                        // normalised before it goes in.
                        lolstParam.Add(lnOrderId.ToString());
                        lolstParam.Add(ToSqlTextLiteral(oDsInput.Tables[(int)CEnumerator.CommonCount.Zero].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.FILE_PATH.ToString()].ToString()));
                        lolstParam.Add(ToIntegerText(oDsInput.Tables[(int)CEnumerator.CommonCount.Zero].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageFilePath.ORDER_FILE_PATH_ID.ToString()]));
                        lsSetStatement = CSQLManager.GetSQL(CEnumerator.Modules.WRENCH, (int)CEnumerator.PROJECTS_FETCHTASKS.GET_COUNT_FOR_OTHER_ORDERS_WITH_SAME_FILEPATH, lolstParam);

                        lodsParm = new System.Data.DataSet();
                        lodsParm = lodbmanager.GetData(lsSetStatement, false);
                        // A result with no table or no row means the count could not be read; this
                        // is reported as MSG_ERROR_OCCURED instead of being treated as zero.
                        if (lodsParm == null || lodsParm.Tables.Count < (int)CEnumerator.CommonCount.One || lodsParm.Tables[(int)CEnumerator.CommonCount.Zero].Rows.Count < (int)CEnumerator.CommonCount.One)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_ERROR_OCCURED), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
                            return loReturnCode;
                        }

                        // The query result must have a column named COUNT. Any count above zero
                        // rejects the update with MSG_INVALID_ORDER_FILE_PATH_ID, the same message
                        // used when the id does not exist.
                        Int32.TryParse(lodsParm.Tables[(int)CEnumerator.CommonCount.Zero].Rows[(int)CEnumerator.CommonCount.Zero]["COUNT"].ToString(), out lnCount);
                        if (lnCount > (int)CEnumerator.CommonCount.Zero)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_INVALID_ORDER_FILE_PATH_ID), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
                            return loReturnCode;
                        }

                    }
                }

                /* ALL GOOD */
                loReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                lolstVariableValues = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_EXCEPTION_OCCURRED, lolstVariableValues), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
            }
            finally
            {
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                lodiagnostics = null;
                lodbmanager = null;
                lodsParm = null;
                lolstVariableValues = null;
                lolstParam = null;
            }

            return loReturnCode;
        }

        /// <summary>
        /// This methods gets all the file path for the orders
        /// </summary>
        /// <param name="oDsFilePathDetails"></param>
        /// <param name="oDsFilterCondition"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetFilePath(ref System.Data.DataSet oDsFilePathDetails, System.Data.DataSet oDsFilterCondition)
        {
            // Reads file-path records through the GET_FILEPATH template, optionally narrowed by a
            // filter built from oDsFilterCondition, and returns them through the ref parameter.
            // Success means only that no exception occurred; the result is handed back as GetData
            // returns it, even with no rows.
            CDiagnostics lodiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager lodbmanager = null;

            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Failed;
            CUtility loUtility = null;

            List<string> lolstVariableValues = null;
            List<string> lolstParam = null;
            List<SQL> lolstSQL = null;
            string lsSqlStmt = string.Empty;
            string lsFilterCondition = string.Empty;

            try
            {
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                /* INITIATE DATABASE MANAGER */
                lodbmanager = new Wrench_Utilities.CDBManager(ref moBaton);

                loUtility = new CUtility(ref moBaton);

                // A filter is built only when oDsFilterCondition has a leading table with at least
                // one row; otherwise the filter text stays empty.
                if (oDsFilterCondition != null && oDsFilterCondition.Tables.Count > (int)CEnumerator.CommonCount.Zero && oDsFilterCondition.Tables[(int)CEnumerator.CommonCount.Zero].Rows.Count > (int)CEnumerator.CommonCount.Zero)
                {
                    lsFilterCondition = loUtility.MakeFilterCondition(oDsFilterCondition);
                }
                else
                {
                    lsFilterCondition = string.Empty;
                }

                if (lsFilterCondition.Length > 0)
                {
                    // A condition that already begins with AND, ignoring case and leading spaces,
                    // is kept as is; any other text is wrapped, so STATUS = 1 becomes " AND (
                    // STATUS = 1 ) ". Either way the filter text starts with AND.
                    if (!lsFilterCondition.TrimStart().StartsWith("and", StringComparison.OrdinalIgnoreCase))
                    {
                        lsFilterCondition = " AND ( " + lsFilterCondition + " ) ";
                    }
                }

                lolstParam = new List<string>();
                lolstParam.Add(lsFilterCondition);
                // The filter text is placed into GET_FILEPATH even when it is empty.
                lsSqlStmt = CSQLManager.GetSQL(CEnumerator.Modules.WRENCH, (int)CEnumerator.PROJECTS_FETCHTASKS.GET_FILEPATH, lolstParam);

                lolstSQL = new List<SQL>();
                // When there is a filter it is also set as FilterCriteria on the SQL object; how
                // GetData uses it is decided inside CDBManager.
                if (lsFilterCondition.Length > 0)
                {
                    lolstSQL.Add(new SQL()
                    {
                       Query = lsSqlStmt,
                       FilterCriteria = lsFilterCondition
                    });
                }
                else
                {
                    lolstSQL.Add(new SQL()
                    {
                        Query = lsSqlStmt
                    });
                }

                // Assigned to the ref parameter only after GetData returns, so if GetData throws,
                // the caller's dataset reference stays as it was.
                oDsFilePathDetails = lodbmanager.GetData(lolstSQL, false);

                loReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                lolstVariableValues = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_EXCEPTION_OCCURRED, lolstVariableValues), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
            }
            finally
            {
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                lodiagnostics = null;
                lodbmanager = null;
                // Setting the value parameter to null only clears this method's copy; the caller's
                // dataset is not affected.
                oDsFilterCondition = null;

                lolstVariableValues = null;
                lolstParam = null;
                lolstSQL = null;
                loUtility = null;
            }

            return loReturnCode;
        }

        /// <summary>
        /// This methods runs sql to add or update or remove Genealogy for tasks of an order
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageGenealogy(DataSet oDsInput)
        {
            // Applies genealogy changes for one order from up to three input tables,
            // REMOVE_GENEALOGY, ADD_GENEALOGY and UPDATE_GENEALOGY, next to INPUT_MAIN, which
            // supplies ORDER_ID. Statements are queued as deletes, then inserts, then updates, and
            // all run in one ExecuteSQL call; a log entry is written only when that call succeeds.
            CDiagnostics lodiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager lodbmanager = null;
            CEnumerator.ReturnCode loRetcode = CEnumerator.ReturnCode.Failed;
            System.Data.DataSet lodsParm = null;
            System.Data.DataSet lodsOldData = null;
            List<string> lolstVariableValues = null;
            List<string> lolstSQL = null;
            List<string> lolstParam = null;
            List<string> lolstParamDetails = null;
            string lsSetStatement = string.Empty;

            int lnOrderId = -1;
            int lnOrdereGenoId = -1;

            try
            {
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                /* VALIDATE THE INPUT DATASET */
                if (oDsInput == null || oDsInput.Tables.Count < (int)CEnumerator.CommonCount.Three || !oDsInput.Tables.Contains(CProject.InputTables.INPUT_MAIN.ToString()) ||
                    oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows.Count < (int)CEnumerator.CommonCount.One ||
                    !Int32.TryParse(oDsInput.Tables[CProject.InputTables.INPUT_MAIN.ToString()].Rows[(int)CEnumerator.CommonCount.Zero][CProject.ManageGenealogy.ORDER_ID.ToString()].ToString(), out lnOrderId))
                {
                    // Requires at least CommonCount.Three tables, with INPUT_MAIN among them and a
                    // row whose ORDER_ID parses; the three change tables are still looked up by
                    // name below, and any of them may be missing or empty.
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_MISSING_INPUT_DATA));
                }

                /* PARSE ALL THE NECESSARY INPUT DATA */
                if (ValidateManageGenealogy(oDsInput) == CEnumerator.ReturnCode.Failed) return loRetcode;

                lolstSQL = new List<string>();
                lodbmanager = new Wrench_Utilities.CDBManager(ref moBaton);

                lodsOldData = new System.Data.DataSet();
                // The order's current data is captured before any statement is queued or run, so
                // the old data passed to ManageLog reflects the state before this call.
                GetProjectOldData(oDsInput, ref lodsOldData); //Gets Project Old Data for log purpose

                /* DELETE GENEALOGY */
                if (oDsInput.Tables.Contains(CProject.InputTables.REMOVE_GENEALOGY.ToString()) && oDsInput.Tables[CProject.InputTables.REMOVE_GENEALOGY.ToString()].Rows.Count > (int)CEnumerator.CommonCount.Zero)
                {
                    // Each row gives one DELETE_GENEALOGY statement keyed by its ORDER_GENO_ID. A
                    // non-integer id makes ToIntegerText throw, which abandons the whole call
                    // before anything is executed.
                    for (int i = (int)CEnumerator.CommonCount.Zero; i < oDsInput.Tables[CProject.InputTables.REMOVE_GENEALOGY.ToString()].Rows.Count; i++)
                    {
                        lolstParam = new List<string>();
                        lolstParam.Add(ToIntegerText(oDsInput.Tables[CProject.InputTables.REMOVE_GENEALOGY.ToString()].Rows[i][CProject.ManageGenealogy.ORDER_GENO_ID.ToString()]));//Delete id
                        lolstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH, (int)CEnumerator.PROJECTS_MANAGE.DELETE_GENEALOGY, lolstParam));
                    }
                }

                /* INSERT GENEALOGY */
                if (oDsInput.Tables.Contains(CProject.InputTables.ADD_GENEALOGY.ToString()) && oDsInput.Tables[CProject.InputTables.ADD_GENEALOGY.ToString()].Rows.Count > (int)CEnumerator.CommonCount.Zero)
                {
                    for (int i = (int)CEnumerator.CommonCount.Zero; i < oDsInput.Tables[CProject.InputTables.ADD_GENEALOGY.ToString()].Rows.Count; i++)
                    {
                        /* GET NEXT ORDER_GENO ID */
                        lnOrdereGenoId = GetNextId(CEnumerator.Project.Identifiers.ORDER_GENO_ID, (int)CEnumerator.CommonCount.One);
                        // Each added row gets its own ORDER_GENO_ID from GetNextId, combined with
                        // the ORDER_ID from INPUT_MAIN and the row's GENO_KEY, WF_TEAM_ID and
                        // ORD_LCS_ID; these three are passed as raw cell text, not through
                        // ToIntegerText.
                        lodsParm = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref lodsParm, CProject.ManageGenealogy.ORDER_GENO_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, lnOrdereGenoId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref lodsParm, CProject.ManageGenealogy.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, lnOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref lodsParm, CProject.ManageGenealogy.GENO_KEY.ToString(), CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables[CProject.InputTables.ADD_GENEALOGY.ToString()].Rows[i][CProject.ManageGenealogy.GENO_KEY.ToString()].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref lodsParm, CProject.ManageGenealogy.WF_TEAM_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables[CProject.InputTables.ADD_GENEALOGY.ToString()].Rows[i][CProject.ManageGenealogy.WF_TEAM_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref lodsParm, CProject.ManageGenealogy.ORD_LCS_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables[CProject.InputTables.ADD_GENEALOGY.ToString()].Rows[i][CProject.ManageGenealogy.ORD_LCS_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        lolstSQL.Add(CSQLManager.GetSQL(CProject.DBTables.ORDER_GENEALOGY.ToString(), lodsParm));
                    }
                }

                /* UPDATE GENEALOGY */
                if (oDsInput.Tables.Contains(CProject.InputTables.UPDATE_GENEALOGY.ToString()) && oDsInput.Tables[CProject.InputTables.UPDATE_GENEALOGY.ToString()].Rows.Count > (int)CEnumerator.CommonCount.Zero)
                {
                    for (int i = (int)CEnumerator.CommonCount.Zero; i < oDsInput.Tables[CProject.InputTables.UPDATE_GENEALOGY.ToString()].Rows.Count; i++)
                    {
                        // Update rows work like the file-path update: only GENO_KEY, WF_TEAM_ID
                        // and ORD_LCS_ID cells with text enter the SET clause, and a row with all
                        // three empty adds no statement.
                        lodsParm = new System.Data.DataSet();
                        if (oDsInput.Tables[CProject.InputTables.UPDATE_GENEALOGY.ToString()].Rows[i][CProject.ManageGenealogy.GENO_KEY.ToString()].ToString().Length > (int)CEnumerator.CommonCount.Zero)
                        {
                            CSQLManager.MakeParm(ref lodsParm, CProject.ManageGenealogy.GENO_KEY.ToString(), CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables[CProject.InputTables.UPDATE_GENEALOGY.ToString()].Rows[i][CProject.ManageGenealogy.GENO_KEY.ToString()].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables[CProject.InputTables.UPDATE_GENEALOGY.ToString()].Rows[i][CProject.ManageGenealogy.WF_TEAM_ID.ToString()].ToString().Length > (int)CEnumerator.CommonCount.Zero)
                        {
                            CSQLManager.MakeParm(ref lodsParm, CProject.ManageGenealogy.WF_TEAM_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables[CProject.InputTables.UPDATE_GENEALOGY.ToString()].Rows[i][CProject.ManageGenealogy.WF_TEAM_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables[CProject.InputTables.UPDATE_GENEALOGY.ToString()].Rows[i][CProject.ManageGenealogy.ORD_LCS_ID.ToString()].ToString().Length > (int)CEnumerator.CommonCount.Zero)
                        {
                            CSQLManager.MakeParm(ref lodsParm, CProject.ManageGenealogy.ORD_LCS_ID.ToString(), CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables[CProject.InputTables.UPDATE_GENEALOGY.ToString()].Rows[i][CProject.ManageGenealogy.ORD_LCS_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }

                        if (lodsParm != null && lodsParm.Tables.Count > 0 && lodsParm.Tables[0].Rows.Count > 0)
                        {
                            lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, lodsParm);
                            lolstParamDetails = new List<string>();
                            lolstParamDetails.Add(lsSetStatement);
                            // The row to change is named by ORDER_GENO_ID, which ToIntegerText
                            // normalises and which throws if it is not an integer.
                            lolstParamDetails.Add(ToIntegerText(oDsInput.Tables[CProject.InputTables.UPDATE_GENEALOGY.ToString()].Rows[i][CProject.ManageGenealogy.ORDER_GENO_ID.ToString()]));

                            lolstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH, (int)CEnumerator.PROJECTS_MANAGE.ALTER_GENEALOGY_DETAILS, lolstParamDetails));
                        }
                    }                   
                }

                // For example, two REMOVE rows, one ADD row and one UPDATE row with a filled
                // GENO_KEY give four statements, run in that order in one call. If no table yields
                // a statement, the result is NoRecordFound.
                if (lolstSQL.Count > (int)CEnumerator.CommonCount.Zero)
                {
                    if (lodbmanager.ExecuteSQL(lolstSQL) == CEnumerator.ReturnCode.Success)
                    {
                        loRetcode = CEnumerator.ReturnCode.Success;

                        lolstParam = new List<string>();
                        lolstParam.Add("sOrderManageGenealogySuccess");

                        // ManageLog gets the input, the data captured before the change and the
                        // sOrderManageGenealogySuccess key. It is not reached when ExecuteSQL
                        // fails, so a failed attempt writes no such entry from here.
                        ManageLog(oDsInput, lodsOldData, lolstParam);
                    }
                }
                else
                {
                    loRetcode = CEnumerator.ReturnCode.NoRecordFound;
                }
            }
            catch (Exception ex)
            {
                lolstVariableValues = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_EXCEPTION_OCCURRED, lolstVariableValues), "", -1, -1, "", (int)CEnumerator.MessageType.EXCEP, null, CEnumerator.MessageType.EXCEP);
            }
            finally
            {
                lodiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                lodiagnostics = null;
                lodbmanager = null;
                lodsParm = null;
                lodsOldData = null;
                lolstVariableValues = null;
                lolstSQL = null;
                lolstParam = null;
                lolstParamDetails = null;
            }
            return loRetcode;
        }

        /// <summary>
        /// Turns a cell value into integer text for SQL templates. Null, DBNull (whose ToString is
        /// empty) and non-integer text throw MSG_MISSING_INPUT_DATA, which the calling method's
        /// catch reports. Int32.TryParse accepts surrounding spaces and a sign, so " 007 " becomes
        /// "7" and "-5" stays "-5", while "4.0" or "12a" throw. The output is written with the
        /// invariant culture.
        /// </summary>
        private static string ToIntegerText(object oValue)
        {
            int lnValue;
            if (oValue == null || !Int32.TryParse(oValue.ToString(), out lnValue))
            {
                throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, (int)CEnumerator.WRENCHMessages.MSG_MISSING_INPUT_DATA));
            }
            return lnValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL string, for example
        /// it's becomes it''s; null becomes an empty string. The enclosing quotes themselves are
        /// not added here.
        /// </summary>
        private static string ToSqlTextLiteral(string sValue)
        {
            return (sValue ?? string.Empty).Replace("'", "''");
        }
    }
}
