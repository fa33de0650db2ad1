/*
 * Links and unlinks correspondence records for one task, and describes and checks the input tables
 * for task notifications. ManageCorrespondence reads the task id from INPUT_MAIN and then works
 * through three optional tables in a fixed order: detach, then attach, then update. Most rows only
 * queue SQL statements in one shared list, and that list is executed by a single ExecuteSQL call
 * at the end. The exception is a detach row whose correspondence has no link row for this task: it
 * is delinked at once through CDocument. GetSchemaManageNotification builds the empty seven-table
 * shape that ValidateDataManageNotification later checks table by table. Every step shares
 * moBaton, which is handed by reference to each helper and collects the user-facing messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        //START : ManageCorrespondence
        # region "ManageCorrespondence DV"
        public Wrench_Shared.CEnumerator.ReturnCode ManageCorrespondence(System.Data.DataSet oDsInput)
        {
            // Enter and exit diagnosis calls bracket the whole handler; the exit call sits in the
            // finally block so it also runs after early returns and exceptions.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            // Starts as SystemError and becomes PassValue in one place only, at the end, so every
            // early return below reports failure.
            Wrench_Shared.CEnumerator.ReturnCode enmRCReturn = Wrench_Shared.CEnumerator.ReturnCode.SystemError;
            CDocument Document = null;
            System.Data.DataSet odsInputDocument = null;
            System.Data.DataSet odsData = null;
            System.Data.DataSet odsinput = null;
            System.Data.DataRow odrInputDocument = null;
            List<string> oItemPlaceHolders = null;
            List<string> oParameters = null;
            string strSQL = string.Empty;
            string strInputParam = string.Empty;
            // Holds -1 until TryParse in the guard below sets it; every later statement uses this
            // parsed value, not the raw cell.
            int intTaskId = -1;
            List<Wrench_DataContract.Utilities.SQL> oSQLs = null;
            List<Wrench_DataContract.Utilities.SQL> oGetSQLs = null;
            try
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EnterHandler);
                // Only the first INPUT_MAIN row is read. A TASK_ID of "abc" fails TryParse and
                // throws, and a missing TASK_ID column makes the indexer throw. Both cases land in
                // the catch block below and end in SystemError with an exception message.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out intTaskId))
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TMCORE, Wrench_Shared.CEnumerator.ReadKeyFunctions.TRIGGERSTRICTSCHEMAVALID));
                }
                // Only a SystemError result from the validator stops here; any other return code
                // lets processing continue.
                if (ValidateManageCorrespondence(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.SystemError)
                {
                    return enmRCReturn;
                }
                // This list gathers statements from the detach, attach and update sections so that
                // they run together in one ExecuteSQL call at the end.
                oSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // A missing or empty DETACH_CORRESPONDENCE table skips this section without error.
                if (oDsInput.Tables.Contains("DETACH_CORRESPONDENCE") && oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows.Count > 0)
                {
                    for (int intCounter = 0; intCounter < oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows.Count; intCounter++)
                    {
                        odsData = new DataSet();
                        // The filter pairs this row's CORR_ID with the method's task id, so
                        // GetRowCount counts TASK_CORRESPONDENCE rows that link this
                        // correspondence to this task.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsData, "CORR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows[intCounter]["CORR_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsData, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, intTaskId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        // When a link row exists, the detach is only queued. The placeholder
                        // order, task id first and then CORR_ID, must match the stored
                        // DETACHCORRESPONDENCEUPDATETASKID query.
                        if (oDBManager.GetRowCount("TASK_CORRESPONDENCE", "CORR_ID", odsData) > 0)
                        {
                            oItemPlaceHolders = new List<string>();
                            oItemPlaceHolders.Add(intTaskId.ToString());
                            oItemPlaceHolders.Add(oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows[intCounter]["CORR_ID"].ToString());
                            oSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TMCORE, Wrench_Shared.CEnumerator.ReadKeyFunctions.DETACHCORRESPONDENCEUPDATETASKID), Parameter = oItemPlaceHolders });
                        }
                        else
                        {
                            // When there is no link row for this task, the correspondence is
                            // delinked right away through CDocument, using its parent and group
                            // ids read from the database, and nothing is queued.
                            Document = new CDocument(ref moBaton);
                            odsInputDocument = new DataSet();
                            oGetSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                            oParameters = new List<string>();
                            oParameters.Add(oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows[intCounter]["CORR_ID"].ToString());
                            // The GETCORRESPONDENCE query goes through FilterFields with the two
                            // columns that are read below, PARENT_CORR_ID and GROUP_CORR_ID.
                            strSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DOCREG, Wrench_Shared.CEnumerator.ReadKeyFunctions.GETCORRESPONDENCE), "PARENT_CORR_ID,GROUP_CORR_ID");
                            oGetSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = strSQL, Parameter = oParameters });
                            odsData = new System.Data.DataSet();
                            // The empty DataSet created on the line above is replaced by the
                            // result of GetData.
                            odsData = oDBManager.GetData(oGetSQLs, false);

                            // An unknown CORR_ID returns SystemError here. Statements queued so
                            // far are never executed, and CDocument delinks already done for
                            // earlier rows are not undone by this method.
                            if (odsData == null || odsData.Tables.Count == 0 || odsData.Tables[0].Rows.Count == 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DOCMGT, Wrench_Shared.CEnumerator.ReadKeyFunctions.REQUIREDINPUTISMISSING), "");
                                return enmRCReturn;
                            }
                            // The delink input must come from CDocument's own schema, which must
                            // contain INPUT_MAIN; a null or incomplete schema ends the method like
                            // a missing correspondence does.
                            odsInputDocument = Document.GetSchemaDelinkCorrespondence();
                            if (odsInputDocument == null || odsInputDocument.Tables.Count == 0 || !odsInputDocument.Tables.Contains("INPUT_MAIN"))
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DOCMGT, Wrench_Shared.CEnumerator.ReadKeyFunctions.REQUIREDINPUTISMISSING), "");
                                return enmRCReturn;
                            }
                            // A single row with PROCESS_ID 1 carries the correspondence id from
                            // the request and the parent and group ids from the database lookup.
                            odrInputDocument = odsInputDocument.Tables["INPUT_MAIN"].NewRow();
                            odrInputDocument["PROCESS_ID"] = 1;
                            odrInputDocument["PARENT_CORR_ID"] = odsData.Tables[0].Rows[0]["PARENT_CORR_ID"];
                            odrInputDocument["CORR_ID"] = oDsInput.Tables["DETACH_CORRESPONDENCE"].Rows[intCounter]["CORR_ID"];
                            odrInputDocument["GROUP_CORR_ID"] = odsData.Tables[0].Rows[0]["GROUP_CORR_ID"];
                            odsInputDocument.Tables["INPUT_MAIN"].Rows.Add(odrInputDocument);
                            // Any result other than PassValue from the delink stops the loop, and
                            // the method returns SystemError without running the queued batch.
                            if (Document.DeLinkCorrespondence(odsInputDocument) != Wrench_Shared.CEnumerator.ReturnCode.PassValue)
                            {
                                return enmRCReturn;
                            }
                        }
                    }
                }

                // Each attach row is first checked against the correspondence table, and its
                // INT_REV_NO is read from the first row returned.
                if (oDsInput.Tables.Contains("ATTACH_CORRESPONDENCE") && oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count > 0)
                {
                    for (int intCounter = 0; intCounter < oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows.Count; intCounter++)
                    {
                        oGetSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                        oParameters = new List<string>();
                        oParameters.Add(oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows[intCounter]["CORR_ID"].ToString());
                        // FilterFields keeps INT_REV_NO, the only column read from this lookup.
                        strSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DOCREG, Wrench_Shared.CEnumerator.ReadKeyFunctions.CHECKCORRESPONDENCEISEXIST), "INT_REV_NO");
                        oGetSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = strSQL, Parameter = oParameters });
                        odsData = new System.Data.DataSet();
                        odsData = oDBManager.GetData(oGetSQLs, false);
                        // A CORR_ID that is not found aborts the whole request with a message, so
                        // no queued statement from any section runs.
                        if (odsData == null || odsData.Tables.Count < 1 || odsData.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DOCMGT, Wrench_Shared.CEnumerator.ReadKeyFunctions.REQUIREDINPUTISMISSING), "");
                            return enmRCReturn;
                        }
                        // A fresh DataSet of column/value pairs is built for each row so that
                        // values from earlier rows cannot leak in.
                        odsinput = new System.Data.DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsinput, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, intTaskId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsinput, "CORR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows[intCounter]["CORR_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsinput, "GROUP_CAPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["ATTACH_CORRESPONDENCE"].Rows[intCounter]["GROUP_CAPTION"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        // For example, task 42, CORR_ID 7, caption "Drawings" and a stored
                        // revision of 3 give four pairs. GetSQL turns them into one statement for
                        // TASK_CORRESPONDENCE, and the values are placed in the query text instead
                        // of a Parameter list.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsinput, "INT_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, odsData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        oSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL("TASK_CORRESPONDENCE", odsinput) });
                    }
                }
                // Each row changes the group caption of the task's linked correspondence, either
                // inside one existing caption or across all of them.
                if (oDsInput.Tables.Contains("UPDATE_CORRESPONDENCE") && oDsInput.Tables["UPDATE_CORRESPONDENCE"].Rows.Count > 0)
                {
                    for (int intCounter = 0; intCounter < oDsInput.Tables["UPDATE_CORRESPONDENCE"].Rows.Count; intCounter++)
                    {
                        odsData = new System.Data.DataSet();
                        // An empty NEW_GROUP_CAPTION, and also a DBNull one because
                        // DBNull.ToString() returns an empty string, is passed as a null value
                        // instead of an empty string.
                        if (oDsInput.Tables["UPDATE_CORRESPONDENCE"].Rows[intCounter]["NEW_GROUP_CAPTION"].ToString().Length > 0)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref odsData, "GROUP_CAPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["UPDATE_CORRESPONDENCE"].Rows[intCounter]["NEW_GROUP_CAPTION"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        else
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref odsData, "GROUP_CAPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, null, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALTO);
                        }
                        // GetSetStatement turns the single GROUP_CAPTION pair into SET text, using
                        // the client time zone from moBaton. That text becomes the first query
                        // parameter and the task id the second.
                        strInputParam = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsData);
                        oParameters = new List<string>();
                        oParameters.Add(strInputParam);
                        oParameters.Add(intTaskId.ToString());
                        // A non-empty EXT_GROUP_CAPTION adds a third parameter and picks the query
                        // that targets only that caption; otherwise the two-parameter query for
                        // all related correspondence is used.
                        if (oDsInput.Tables["UPDATE_CORRESPONDENCE"].Rows[intCounter]["EXT_GROUP_CAPTION"].ToString().Length > 0)
                        {
                            oParameters.Add(oDsInput.Tables["UPDATE_CORRESPONDENCE"].Rows[intCounter]["EXT_GROUP_CAPTION"].ToString());
                            // Unlike the detach statements, these parameters are handed to GetSQL
                            // when the query is built, not kept in the Parameter property.
                            oSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TMCORE, Wrench_Shared.CEnumerator.ReadKeyFunctions.UPDATERELATEDCORRESPONDENCE, oParameters) });
                        }
                        else
                        {
                            oSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TMCORE, Wrench_Shared.CEnumerator.ReadKeyFunctions.UPDATEALLRELATEDCORRESPONDENCE, oParameters) });
                        }
                    }
                }
                // When no statement was queued, for example when every detach went through
                // CDocument, the method reports PassValue because the delinks succeeded.
                // Otherwise the batch counts as passed only when ExecuteSQL returns PassValue.
                if (oSQLs.Count == 0 || oDBManager.ExecuteSQL(oSQLs) == Wrench_Shared.CEnumerator.ReturnCode.PassValue)
                {
                    enmRCReturn = Wrench_Shared.CEnumerator.ReturnCode.PassValue;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including the schema guard's own throw, become an EXCEPTIONFOUND
                // message that carries the exception text; the return value stays SystemError.
                oItemPlaceHolders = new List<string>();
                oItemPlaceHolders.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TMCORE, Wrench_Shared.CEnumerator.ReadKeyFunctions.EXCEPTIONFOUND, oItemPlaceHolders));
            }
            finally
            {
                // Runs on every exit path, including the early returns inside the loops, so the
                // enter and exit diagnosis calls always pair up.
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitHandler);
                #region "Dispose Object Variables"
                // Only references are cleared here; nothing is disposed.
                oDiagnosis = null;
                oDBManager = null;
                odsData = null;
                odsinput = null;
                oItemPlaceHolders = null;
                oParameters = null;
                Document = null;
                odsInputDocument = null;
                oSQLs = null;
                strSQL = null;
                #endregion
            }
            // The result is PassValue only when the batch was executed successfully or nothing
            // was queued; every other path returns SystemError.
            return enmRCReturn;
        }

        #endregion

        #region "ManageNotification DV"
        //START : ManageNotification
        public System.Data.DataSet GetSchemaManageNotification()
        {
            // Builds the empty input DataSet for notification requests: INPUT_MAIN plus add,
            // update and delete tables for task notifications and for rule notifications, seven
            // tables in all. There is no catch block, so any exception reaches the caller after
            // the finally block runs.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Data.DataSet odsTable = new System.Data.DataSet();
            System.Data.DataTable odtInputData;

            try
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EnterHandler);
                
                Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref moBaton);

                #region "INPUT_MAIN"
                // INPUT_MAIN is the only table that holds TASK_ID, so the task is named once per
                // request and not in each notification row.
                odtInputData = new System.Data.DataTable();
                odtInputData.TableName = "INPUT_MAIN";
                oTool.AddInputDataColumn(ref odtInputData, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true, true);
                oTool.AddInputDataColumn(ref odtInputData, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER);
                odsTable.Tables.Add(odtInputData);
                #endregion

                #region "INPUT_ADD_TASK_NOTIFICATION"
                // The validator's required-column lists spell some of these names as literals,
                // such as LOGIN_NAME and NOTIFICATION_EVENT_TYPE, so renaming a column here needs
                // the same change there.
                odtInputData = new System.Data.DataTable();
                odtInputData.TableName = "INPUT_ADD_TASK_NOTIFICATION";
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.PROCESSID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.LOGINNAME, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true);
                oTool.AddInputDataColumn(ref odtInputData, "NOTIFICATION_EVENT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.ONEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.BEFOREEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.AFTEREVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.ONDELAYEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                odsTable.Tables.Add(odtInputData);
                #endregion

                #region "INPUT_UPDATE_TASK_NOTIFICATION"
                // Update rows locate the existing notification by NOTIFICATION_ID and carry no
                // login name or event type.
                odtInputData = new System.Data.DataTable();
                odtInputData.TableName = "INPUT_UPDATE_TASK_NOTIFICATION";
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.PROCESSID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.NOTIFICATIONID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.ONEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.BEFOREEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.AFTEREVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.ONDELAYEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                odsTable.Tables.Add(odtInputData);
                #endregion

                #region "INPUT_DELETE_TASK_NOTIFICATION"
                // Delete rows need only the process id and the notification to remove.
                odtInputData = new System.Data.DataTable();
                odtInputData.TableName = "INPUT_DELETE_TASK_NOTIFICATION";
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.PROCESSID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.NOTIFICATIONID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                odsTable.Tables.Add(odtInputData);
                #endregion

                #region "INPUT_ADD_TASK_RULE_NOTIFICATION"
                // The rule variant has the same columns as the task add table plus RULE_ID.
                odtInputData = new System.Data.DataTable();
                odtInputData.TableName = "INPUT_ADD_TASK_RULE_NOTIFICATION";
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.PROCESSID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.LOGINNAME, Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.RULEID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, "NOTIFICATION_EVENT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.ONEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.BEFOREEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.AFTEREVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.ONDELAYEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                odsTable.Tables.Add(odtInputData);
                #endregion

                #region "INPUT_UPDATE_TASK_RULE_NOTIFICATION"
                // This table has the same columns as INPUT_UPDATE_TASK_NOTIFICATION.
                odtInputData = new System.Data.DataTable();
                odtInputData.TableName = "INPUT_UPDATE_TASK_RULE_NOTIFICATION";
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.PROCESSID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.NOTIFICATIONID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.ONEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.BEFOREEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.AFTEREVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.DECIMAL, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.ONDELAYEVENT, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                odsTable.Tables.Add(odtInputData);
                #endregion

                #region "INPUT_DELETE_TASK_RULE_NOTIFICATION"
                odtInputData = new System.Data.DataTable();
                odtInputData.TableName = "INPUT_DELETE_TASK_RULE_NOTIFICATION";
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.PROCESSID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                oTool.AddInputDataColumn(ref odtInputData, Wrench_SQLBank.CSQLManager.InputFields.NOTIFICATIONID, Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER, true);
                odsTable.Tables.Add(odtInputData);
                #endregion

                // Making PROCESS_ID the primary key makes the DataTable reject a second INPUT_MAIN
                // row with the same PROCESS_ID, and it also disallows nulls in that column.
                odsTable.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { odsTable.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Exit diagnosis runs even when building a table throws, because this sits in
                // finally.
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitHandler);
                
                oDiagnosis = null;
                odtInputData = null;
            }
            return odsTable;
        }

        /// <summary>
        /// Checks a notification request against the schema above. INPUT_MAIN is always checked,
        /// and each of the six operation tables only when it has rows. Messages from
        /// ValidateInputDataTable collect in colMessages and are added to moBaton in finally, on
        /// success or failure. PassValue comes back only when INPUT_MAIN and every checked table
        /// pass.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataManageNotification(System.Data.DataSet odsInputData)
        {
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTool = null;
            Wrench_Shared.CEnumerator.ReturnCode returnCode = Wrench_Shared.CEnumerator.ReturnCode.SystemError;
            System.Collections.Generic.List<Wrench_Shared.CMessage> colMessages = null;
            string strTableName = string.Empty;
            string strAllColumns = string.Empty;
            string strRequiredColumns = string.Empty;
            // These flags start true, so an operation table with no rows counts as valid and never
            // blocks the result.
            bool isValidateInputAddNotification = true;
            bool isValidateInputUpdateNotification = true;
            bool isValidateInputDeleteNotification = true;
            bool isValidateInputAddRuleNotification = true;
            bool isValidateInputUpdateRuleNotification = true;
            bool isValidateInputDeleteRuleNotification = true;

            #region "ValidateInputColumnsName"
            try
            {
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EnterHandler);

                if (odsInputData != null)
                {
                    colMessages = new System.Collections.Generic.List<Wrench_Shared.CMessage>();
                    // Fewer than five tables only records a message. The result depends on the
                    // flags alone, so this message does not on its own force SystemError.
                    if (odsInputData.Tables.Count < 5)
                    {
                        colMessages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TMCORE, Wrench_Shared.CEnumerator.ReadKeyFunctions.UNABLETOPROCESSDATALAYERRETURNEDINVALIDDATA));
                    }
                    // ValidateInputDataTable receives colMessages and the DataSet by reference, so
                    // each call below adds its messages to the same list.
                    oTool = new Wrench_Utilities.CTools(ref moBaton);

                    strTableName = "INPUT_MAIN";
                    strAllColumns = "PROCESS_ID,TASK_ID";
                    strRequiredColumns = "PROCESS_ID,TASK_ID";

                    //Validate INPUT_MAIN Table
                    bool isValidSchema = oTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.TMCORE, ref colMessages, ref odsInputData, strTableName, strAllColumns, strRequiredColumns);

                    // A failed INPUT_MAIN check skips every operation table. A table that is
                    // absent from the DataSet makes Tables[...] return null, and reading Rows then
                    // throws into the catch block below.
                    if (isValidSchema && odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows.Count > 0)
                    {
                        strTableName = "INPUT_ADD_TASK_NOTIFICATION";
                        System.Text.StringBuilder sbAllColumns = new System.Text.StringBuilder();
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.LOGINNAME).Append(",");
                        sbAllColumns.Append("NOTIFICATION_EVENT_TYPE").Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.ONEVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.BEFOREEVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.AFTEREVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.ONDELAYEVENT);
                        strAllColumns = sbAllColumns.ToString();
                        // The required list names PROCESS_ID, which is not in the all-columns list
                        // built above; both lists are passed unchanged to ValidateInputDataTable.
                        strRequiredColumns = "PROCESS_ID,LOGIN_NAME,NOTIFICATION_EVENT_TYPE";

                        //Validate INPUT_ADD_TASK_NOTIFICATION Table
                        isValidateInputAddNotification = oTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.TMCORE, ref colMessages, ref odsInputData, strTableName, strAllColumns, strRequiredColumns);
                    }

                    if (isValidSchema && odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows.Count > 0)
                    {
                        strTableName = "INPUT_UPDATE_TASK_NOTIFICATION";
                        System.Text.StringBuilder sbAllColumns = new System.Text.StringBuilder();
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.NOTIFICATIONID).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.ONEVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.BEFOREEVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.AFTEREVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.ONDELAYEVENT);
                        strAllColumns = sbAllColumns.ToString();
                        strRequiredColumns = "PROCESS_ID,NOTIFICATION_ID";

                        //Validate INPUT_UPDATE_TASK_NOTIFICATION Table
                        isValidateInputUpdateNotification = oTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.TMCORE, ref colMessages, ref odsInputData, strTableName, strAllColumns, strRequiredColumns);
                    }

                    // Delete tables use a fixed two-column list in which every column is required.
                    if (isValidSchema && odsInputData.Tables["INPUT_DELETE_TASK_NOTIFICATION"].Rows.Count > 0)
                    {
                        strTableName = "INPUT_DELETE_TASK_NOTIFICATION";
                        strAllColumns = "PROCESS_ID,NOTIFICATION_ID";
                        strRequiredColumns = "PROCESS_ID,NOTIFICATION_ID";

                        //Validate INPUT_DELETE_TASK_NOTIFICATION Table
                        isValidateInputDeleteNotification = oTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.TMCORE, ref colMessages, ref odsInputData, strTableName, strAllColumns, strRequiredColumns);
                    }

                    if (isValidSchema && odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows.Count > 0)
                    {
                        strTableName = "INPUT_ADD_TASK_RULE_NOTIFICATION";
                        System.Text.StringBuilder sbAllColumns = new System.Text.StringBuilder();
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.LOGINNAME).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.RULEID).Append(",");
                        sbAllColumns.Append("NOTIFICATION_EVENT_TYPE").Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.ONEVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.BEFOREEVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.AFTEREVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.ONDELAYEVENT);
                        strAllColumns = sbAllColumns.ToString();
                        // Rule adds also require RULE_ID, on top of what task adds require.
                        strRequiredColumns = "PROCESS_ID,LOGIN_NAME,RULE_ID,NOTIFICATION_EVENT_TYPE";

                        //Validate INPUT_ADD_TASK_RULE_NOTIFICATION Table
                        isValidateInputAddRuleNotification = oTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.TMCORE, ref colMessages, ref odsInputData, strTableName, strAllColumns, strRequiredColumns);
                    }

                    if (isValidSchema && odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows.Count > 0)
                    {
                        strTableName = "INPUT_UPDATE_TASK_RULE_NOTIFICATION";
                        System.Text.StringBuilder sbAllColumns = new System.Text.StringBuilder();
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.NOTIFICATIONID).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.ONEVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.BEFOREEVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.AFTEREVENT).Append(",");
                        sbAllColumns.Append(Wrench_SQLBank.CSQLManager.InputFields.ONDELAYEVENT);
                        strAllColumns = sbAllColumns.ToString();
                        strRequiredColumns = "PROCESS_ID,NOTIFICATION_ID";

                        //Validate INPUT_UPDATE_TASK_RULE_NOTIFICATION Table
                        isValidateInputUpdateRuleNotification = oTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.TMCORE, ref colMessages, ref odsInputData, strTableName, strAllColumns, strRequiredColumns);
                    }

                    if (isValidSchema && odsInputData.Tables["INPUT_DELETE_TASK_RULE_NOTIFICATION"].Rows.Count > 0)
                    {
                        strTableName = "INPUT_DELETE_TASK_RULE_NOTIFICATION";
                        strAllColumns = "PROCESS_ID,NOTIFICATION_ID";
                        strRequiredColumns = "PROCESS_ID,NOTIFICATION_ID";

                        //Validate INPUT_DELETE_TASK_RULE_NOTIFICATION Table
                        isValidateInputDeleteRuleNotification = oTool.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.TMCORE, ref colMessages, ref odsInputData, strTableName, strAllColumns, strRequiredColumns);
                    }

                    // For example, if INPUT_UPDATE_TASK_NOTIFICATION has rows and fails its check,
                    // its flag is false and the method returns SystemError, while the messages
                    // explaining why are still merged in finally.
                    if (isValidSchema && isValidateInputAddNotification && isValidateInputDeleteNotification && isValidateInputAddRuleNotification && isValidateInputDeleteRuleNotification && isValidateInputUpdateRuleNotification && isValidateInputUpdateNotification)
                    {
                        returnCode = Wrench_Shared.CEnumerator.ReturnCode.PassValue;
                    }
                }
                else
                {
                    // A null DataSet skips every check and goes straight into moBaton with the
                    // strict-schema message, since no colMessages list exists yet.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TMCORE, Wrench_Shared.CEnumerator.ReadKeyFunctions.TRIGGERSTRICTSCHEMAVALID));
                }
            }
            catch (Exception ex)
            {
                // Only the raw exception text is recorded, and the result stays SystemError.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                #region "Merge ValidationMessages"
                // Messages collected before an exception are kept, because this merge runs in
                // finally whether or not the checks completed.
                if (colMessages != null && colMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(colMessages);
                }
                #endregion
                #region "Dispose Object Variables"
                // The exit diagnosis call pairs with the enter call at the top of the method.
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitHandler);
                colMessages = null;
                oDiagnosis = null;
                oTool = null;
                #endregion
            }
            return returnCode;
        }
        #endregion
        #endregion
    }
}
