/*
 * Handles the related items of a single task: it removes links, updates their weightage and
 * progress, and checks input for removing task links. Each operation reads the task from the first
 * row of INPUT_MAIN and its items from one child table in the same DataSet. Operations validate
 * first, then queue SQL statements and send them to the database together, and report problems by
 * adding messages to moBaton.Messages. UpdateRelatedItem calls ValidateDataUpdateRelatedItem and
 * then ValidateUpdateRelatedItem, and stops at the first check that does not return Success. Each
 * method returns Success only when it reaches its last step; otherwise it returns
 * DefaultReturnCode.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Linq;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>
    /// Class to handle the Different Displines Business Data and manipulate.
    /// </summary>
    public partial class CWorkBreakdownStructure
    {

        #region " Business Methods "

        /// <summary>
        /// Deletes the WBS_OBJECTS links listed in INPUT_TASK_RELATED_ITEMS_REMOVE for the task in
        /// INPUT_MAIN. Afterwards it re-reads the task's remaining links and clears task fields
        /// that no longer apply. The caller's DataSet is changed in place, because each remove row
        /// gets a LINK_TYPE value written into it.
        /// </summary>
        private CEnumerator.ReturnCode RemoveRelatedItem(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

            CDBManager oWrench = null;

            // Stays DefaultReturnCode until the last line of the try block, so every early return
            // and every caught exception reports failure to the caller.
            CEnumerator.ReturnCode lnRtn = CEnumerator.ReturnCode.DefaultReturnCode;
            DataSet lods_WhereParm = null;
            DataSet moDs = null;

            List<string> oErrDetails = null;
            List<string> loParm = null;

            string lsSETStatement = string.Empty;
            // This is a different variable from lnTaskId below. Inside the loop it holds the
            // LINK_TYPE read for each row, while lnTaskId holds the task's ID.
            int lnTaskID = -1;
            int lnObjectType = -1;

            List<Wrench_DataContract.Utilities.SQL> loSQLs = null;
            List<int> loDocID = null;
            List<int> loTaskID = null;

            int lnTaskId = -1;
            int lnObjectID = -1;
            try
            {

                //Document Creation Object Instantiate
                CDocument oDocument = new CDocument(ref moBaton);

                //Validate input! (score 100%)
                if ((oDsInput == null || oDsInput.Tables.Count < 2))
                {
                    // Message 2 covers a null DataSet and one with fewer than two tables. Nothing
                    // is validated further or written.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 2),
                        string.Empty, -1, -1, string.Empty);
                    return lnRtn;
                }

                // Both checks run before any statement is queued. Each adds its own messages, so a
                // failure here only needs to return.
                if (ValidateDataRemoveRelatedItem(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return lnRtn;
                }

                if (ValidateRemoveRelatedItem(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return lnRtn;
                }

                // Only the first INPUT_MAIN row is read, so one call serves one task. A value that
                // does not parse leaves lnTaskId at 0.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out lnTaskId);

                oWrench = new CDBManager(ref moBaton);

                oErrDetails = new List<string>();
                loSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                loDocID = new List<int>();
                loTaskID = new List<int>();

                // The column is added so the loop has somewhere to store each row's looked-up link
                // type. A table that already has LINK_TYPE keeps that column, and the loop
                // overwrites its values.
                if (oDsInput.Tables.Contains("INPUT_TASK_RELATED_ITEMS_REMOVE") && !oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Columns.Contains("LINK_TYPE"))
                {
                    oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Columns.Add("LINK_TYPE", typeof(Int32));
                }

                for (int lnCount = 0; lnCount < oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows.Count; lnCount++)
                {
                    #region " Remove Links "
                    // Reset before each lookup so this row's value does not start from the
                    // previous row's result.
                    lnTaskID = -1;
                    // A failed parse gives 0. An OBJECT_TYPE of 0 is also the value that sends a
                    // row into the document branch below.
                    Int32.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[lnCount]["OBJECT_TYPE"].ToString(), out lnObjectType);
                    Int32.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[lnCount]["OBJECT_ID"].ToString(), out lnObjectID);

                    // For handle internal and external link type for archived task.
                    if (oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Columns.Contains("LINK_TYPE"))
                    {
                        // Reads LINK_TYPE from WBS_OBJECTS for the row that matches this task,
                        // object ID and object type. The value is then stored back on the input
                        // row, where the caller can see it after the call returns.
                        lods_WhereParm = new DataSet();
                        CSQLManager.MakeParm(ref lods_WhereParm, "TASK_ID", CEnumerator.DBManager.DataTypes.Constant, lnTaskId.ToString());
                        CSQLManager.MakeParm(ref lods_WhereParm, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Constant, lnObjectID.ToString());
                        CSQLManager.MakeParm(ref lods_WhereParm, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Constant, lnObjectType.ToString());
                        oWrench.GetFieldValue("WBS_OBJECTS", "LINK_TYPE", ref lnTaskID, lods_WhereParm);
                        oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_REMOVE"].Rows[lnCount]["LINK_TYPE"] = lnTaskID;
                    }

                    loParm = new List<string>();
                    loParm.Add(lnTaskId.ToString());
                    loParm.Add(lnObjectID.ToString());
                    loParm.Add(lnObjectType.ToString());
                    // Queues statement 2010 for this row with task ID, object ID and object type
                    // as its parameters. Nothing is executed until the loop ends.
                    loSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 2010), Parameter = loParm });

                    // Rows with object type 0 also queue statement 1190. Its only parameter is the
                    // object ID, not the task ID.
                    if (lnObjectType == 0)
                    {
                        loTaskID.Add(lnTaskId);
                        loDocID.Add(lnObjectID);
                        // Remove linked entry - To remove links between wrench doc  
                        loParm = new List<string>();
                        loParm.Add(lnObjectID.ToString());
                        loSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 1190), Parameter = loParm });
                    }
                    #endregion
                }
                // Remove
                if (oWrench.ExecuteSQL(loSQLs) != CEnumerator.ReturnCode.Success)
                {
                    // Every statement queued for every row is sent in one ExecuteSQL call. If that
                    // call fails, message 26 of the DB manager module is added, and the status
                    // step is skipped.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_UTILITIES_DB_MANAGER, 26),
                           string.Empty, -1, -1, string.Empty);
                    return lnRtn;
                }

                #region " Status Change "                

                // Fresh lists are made so the removal statements, which have already run, are not
                // sent again with the status update.
                oErrDetails = new List<string>(); loSQLs = new List<Wrench_DataContract.Utilities.SQL>();

                loParm = new List<string>(); loParm.Add(lnTaskId.ToString());
                loSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 51), Parameter = loParm });
                // Query 51 is keyed by task ID alone. Because it runs after the removal, its rows
                // describe the links that remain.
                moDs = oWrench.GetData(loSQLs, false);

                if (moDs == null || moDs.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_UTILITIES_DB_MANAGER, 26),
                        string.Empty, -1, -1, string.Empty);
                    return lnRtn;
                }

                // The expression evaluates to "OBJECT_TYPE = 0". When no remaining link has object
                // type 0, DOC_CREATED_ON is set to null.
                if (moDs.Tables[0].Select("OBJECT_TYPE = " + 0).Length == 0) //Document
                {
                    lods_WhereParm = new DataSet();
                    CSQLManager.MakeParm(ref lods_WhereParm, "DOC_CREATED_ON", CEnumerator.DBManager.DataTypes.Date, null);
                    lsSETStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, lods_WhereParm);
                }

                // When no remaining row has WF_TEAM_ID greater than 1, STATUS_UPDATE_METHOD is set
                // to 0.
                if (moDs.Tables[0].Select("WF_TEAM_ID > 1").Length == 0)
                {
                    lods_WhereParm = new DataSet();
                    CSQLManager.MakeParm(ref lods_WhereParm, "STATUS_UPDATE_METHOD", CEnumerator.DBManager.DataTypes.Constant, "0");
                    // Both clauses can apply together. For example, if every remaining row has
                    // object type 2 and WF_TEAM_ID 1, the SET text becomes the DOC_CREATED_ON
                    // clause, a comma, then the STATUS_UPDATE_METHOD clause.
                    if (lsSETStatement.Length > 0)
                    {
                        lsSETStatement = lsSETStatement + "," + CSQLManager.GetSetStatement(moBaton.clientTimeZone, lods_WhereParm);
                    }
                    else
                    {
                        lsSETStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, lods_WhereParm);
                    }
                }

                // An empty SET means neither condition held. No update is sent, and the method
                // still returns Success.
                if (lsSETStatement.Length > 0)
                {
                    loParm = new List<string>();
                    loParm.Add(lsSETStatement);
                    loParm.Add(lnTaskId.ToString());

                    loSQLs = new List<Wrench_DataContract.Utilities.SQL>();
                    // Statement 1003 receives the SET text and task ID as GetSQL arguments rather
                    // than through Parameter. Statements 1118, 1120 and 1122 that follow all share
                    // one list holding the task ID.
                    loSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 1003, loParm) });

                    loParm = new List<string>();
                    loParm.Add(lnTaskId.ToString());
                    loSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 1118), Parameter = loParm });
                    loSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 1120), Parameter = loParm });
                    loSQLs.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 1122), Parameter = loParm });

                    if (oWrench.ExecuteSQL(loSQLs) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_UTILITIES_DB_MANAGER, 26),
                            string.Empty, -1, -1, string.Empty);

                        return lnRtn;
                    }
                }
                #endregion

                // The only place Success is set. It is reached either after the status update or
                // when no status change was needed.
                lnRtn = CEnumerator.ReturnCode.Success;

            }
            catch (Exception lex)
            {
                // The exception text is passed as the argument of message 1. lnRtn is not changed,
                // so the caller sees DefaultReturnCode.
                List<string> loMsg = new List<string>();
                loMsg.Add(lex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 1, loMsg), string.Empty, -1, -1, string.Empty);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oWrench = null;
                lods_WhereParm = null;
                moDs = null;
                loParm = null;
                oErrDetails = null;
                loSQLs = null;
                loDocID = null;
                loTaskID = null;
            }

            return lnRtn;
        }
        #endregion

        /// <summary>
        /// Checks the shape of the update input: INPUT_MAIN with PROCESS_ID and TASK_ID, and
        /// INPUT_TASK_RELATED_ITEMS_UPDATE with its item columns. Messages are gathered in a local
        /// list and handed to moBaton when the method exits.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdateRelatedItem(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

            CEnumerator.ReturnCode lnRtn = CEnumerator.ReturnCode.DefaultReturnCode;

            List<string> oErrDetails = null;
            List<CMessage> oMessages = null;
            string tablename = string.Empty;
            string validcolname = string.Empty;
            string nullablecolname = string.Empty;
            bool lbValid = false;
            bool lbValid1 = false;
            try
            {
                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    // Message 24 is only recorded. The result depends solely on the two
                    // ValidateInputDataTable calls below.
                    if (oDsInput.Tables.Count < 2)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 24));
                    }

                    CTools oTools = new CTools(ref moBaton);

                    tablename = "INPUT_MAIN";

                    validcolname = "PROCESS_ID,TASK_ID";

                    nullablecolname = "PROCESS_ID,TASK_ID";

                    // Both table checks run even when the first one fails, so messages for both
                    // tables come back from a single call.
                    lbValid = oTools.ValidateInputDataTable(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, ref oMessages, ref oDsInput, tablename, validcolname, nullablecolname);


                    tablename = "INPUT_TASK_RELATED_ITEMS_UPDATE";

                    validcolname = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,WEIGHTAGE,PERCENTAGE_PROGRESS";

                    // The second list leaves out WEIGHTAGE and PERCENTAGE_PROGRESS.
                    // UpdateRelatedItem skips a DBNull in either column instead of writing it.
                    nullablecolname = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE";

                    lbValid1 = oTools.ValidateInputDataTable(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, ref oMessages, ref oDsInput, tablename, validcolname, nullablecolname);

                    if (lbValid && lbValid1)
                    {
                        lnRtn = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 2),
                        string.Empty, -1, -1, string.Empty);
                }
            }
            catch (Exception lex)
            {
                List<string> loMsg = new List<string>();
                loMsg.Add(lex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 1, loMsg), string.Empty, -1, -1, string.Empty);
            }
            finally
            {
                // Collected messages are added in finally, so they reach moBaton even when an
                // exception ends the try block.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oMessages = null;
                oErrDetails = null;
            }
            return lnRtn;
        }

        /// <summary>
        /// Rule checks for updating related items. The task must not be complete, the task must
        /// have links, and the update must not alter the rows that the two filters below pick out.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateRelatedItem(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

            CEnumerator.ReturnCode lnRtn = CEnumerator.ReturnCode.DefaultReturnCode;
            DataSet moDs = null;
            DataRow[] larr_RelatedItem;
            List<string> oErrDetails = null;
            List<string> loParm = null;
            int lnTaskId = -1;

            bool lbValid = true;
            try
            {

                //Validate input! (score 100%)
                if ((oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out lnTaskId)))
                {
                    // TASK_ID is parsed inside the condition itself, so a value that does not
                    // parse is rejected here with message 2.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 2),
                        string.Empty, -1, -1, string.Empty);
                    return lnRtn;
                }


                CDBManager oWrench = new CDBManager(ref moBaton);

                #region " Check reference already completed or not "

                // A completed task marks the input invalid but does not return, so the link checks
                // below can add their own messages too.
                if (GetStatus_Task(lnTaskId) == CEnumerator.Task.Status.Complete)
                {
                    lbValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 489),
                         string.Empty, -1, -1, string.Empty);
                }

                #endregion

                #region " Prevent updating linked task(s) "

                oErrDetails = new List<string>();
                oErrDetails.Add(lnTaskId.ToString());
                // Query 55 returns the task's current links, and both loops below filter its rows.
                // With no rows there is nothing to filter against, so message 550 is added and the
                // method returns straight away.
                moDs = oWrench.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 55, oErrDetails), false);

                if (moDs == null || moDs.Tables.Count < 1 || moDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 550),
                        string.Empty, -1, -1, string.Empty);
                    return lnRtn;
                }

                // The filter is built from each update row's OBJECT_ID and OBJECT_TYPE. The first
                // match adds message 104 and stops the loop, so this loop adds at most one 104
                // message.
                for (int lnCount = 0; lnCount < oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows.Count; lnCount++)
                {

                    if (moDs.Tables[0].Select("LINK_TYPE = " + 1 + "AND OBJECT_ID = " + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows[lnCount]["OBJECT_ID"].ToString()
                        + " AND OBJECT_TYPE = " + oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows[lnCount]["OBJECT_TYPE"].ToString()).Length > 0)
                    {
                        lbValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 104),
                            string.Empty, -1, -1, string.Empty);
                        break;
                    }
                }

                #endregion

                #region " Prevent updating default task link "

                // Only update rows with WEIGHTAGE below 1 are checked against links of type 0. A
                // row with weightage 0 is checked; a row with weightage 1 is not.
                larr_RelatedItem = oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Select("WEIGHTAGE < 1 ");

                if (larr_RelatedItem.Length > 0)
                {
                    for (int lnCount = 0; lnCount < larr_RelatedItem.Length; lnCount++)
                    {
                        if (moDs.Tables[0].Select("LINK_TYPE = " + 0 + " AND  OBJECT_ID = " + larr_RelatedItem[lnCount]["OBJECT_ID"].ToString()
                            + " AND OBJECT_TYPE = " + larr_RelatedItem[lnCount]["OBJECT_TYPE"].ToString()).Length > 0)
                        {
                            lbValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 104),
                                string.Empty, -1, -1, string.Empty);
                            break;
                        }
                    }
                }
                #endregion

                // lbValid starts true and is cleared by any failed check, so every check must pass
                // for Success.
                if (lbValid)
                {
                    lnRtn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception lex)
            {
                List<string> loMsg = new List<string>();
                loMsg.Add(lex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 1, loMsg), string.Empty, -1, -1, string.Empty);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                larr_RelatedItem = null;
                oErrDetails = null;
                loParm = null;
            }
            return lnRtn;
        }

        /// <summary>
        /// Writes new WEIGHTAGE and PERCENTAGE_PROGRESS values for each row of
        /// INPUT_TASK_RELATED_ITEMS_UPDATE. It runs only after both validation methods return
        /// Success, and sends all updates in one ExecuteSQL call.
        /// </summary>
        private CEnumerator.ReturnCode UpdateRelatedItem(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

            CDBManager oWrench;
            CEnumerator.ReturnCode lnRtn = CEnumerator.ReturnCode.DefaultReturnCode;
            DataSet lds_WhereParm = null;
            List<string> oErrDetails = null;
            List<string> loParm = null;
            List<string> loSQLs = null;
            string lsSETStatement = string.Empty;

            int lnTaskId = -1;
            int lnObjectId = -1;
            int lnObjectType = -1;

            try
            {

                // Validate input! (score 100%)
                if ((oDsInput == null || oDsInput.Tables.Count < 2))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 2),
                        string.Empty, -1, -1, string.Empty);
                    return lnRtn;
                }

                #region " Data & Rule Validation "
                // Data validation runs before rule validation. Only input that passes the data
                // check reaches the rule check.
                if (ValidateDataUpdateRelatedItem(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return lnRtn;
                }

                // Run Update Related Item Rule Validation
                if (ValidateUpdateRelatedItem(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return lnRtn;
                }
                #endregion

                // Read again here because the validators keep their own parsed copy of the ID.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out lnTaskId);

                loSQLs = new List<string>();
                loParm = new List<string>();

                oWrench = new CDBManager(ref moBaton);

                #region " Perform Updation "
                for (int lnCount = 0; lnCount < oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows.Count; lnCount++)
                {
                    // Both values are reset for each row so that a row with nothing to change does
                    // not reuse the previous row's SET text.
                    lsSETStatement = string.Empty;
                    lds_WhereParm = new DataSet();
                    // DBNull means the column is left unchanged. For example, WEIGHTAGE 40 with
                    // PERCENTAGE_PROGRESS null gives a SET that covers WEIGHTAGE only.
                    if (oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows[lnCount]["WEIGHTAGE"] != System.DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref lds_WhereParm, "WEIGHTAGE", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows[lnCount]["WEIGHTAGE"].ToString());
                    }
                    if (oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows[lnCount]["PERCENTAGE_PROGRESS"] != System.DBNull.Value)
                    {
                        CSQLManager.MakeParm(ref lds_WhereParm, "PERCENTAGE_PROGRESS", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows[lnCount]["PERCENTAGE_PROGRESS"].ToString());
                    }

                    lsSETStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, lds_WhereParm);

                    // When both columns are DBNull the SET is empty. The row is skipped and its
                    // object ID and type are not parsed.
                    if (lsSETStatement.Length > 0)
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows[lnCount]["OBJECT_ID"].ToString(), out lnObjectId);
                        Int32.TryParse(oDsInput.Tables["INPUT_TASK_RELATED_ITEMS_UPDATE"].Rows[lnCount]["OBJECT_TYPE"].ToString(), out lnObjectType);

                        loParm = new List<string>();
                        loParm.Add(lsSETStatement);
                        loParm.Add(lnTaskId.ToString());
                        loParm.Add(lnObjectId.ToString());
                        loParm.Add(lnObjectType.ToString());

                        // Statement 1038 is built from the SET text, task ID, object ID and object
                        // type, in that order.
                        loSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 1038, loParm));

                    }
                }
                #endregion

                #region " Execute SQL "
                // When no row had a value to write, no database call is made and the method still
                // returns Success.
                if (loSQLs.Count > 0)
                {
                    //Execute SQL for wrench
                    if (oWrench.ExecuteSQL(loSQLs) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_UTILITIES_DB_MANAGER, 26),
                            string.Empty, -1, -1, string.Empty);
                        return lnRtn;
                    }

                }
                #endregion

                lnRtn = CEnumerator.ReturnCode.Success;

            }
            catch (Exception lex)
            {
                List<string> loMsg = new List<string>();
                loMsg.Add(lex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 1, loMsg), string.Empty, -1, -1, string.Empty);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oWrench = null;
                lds_WhereParm = null;
                oErrDetails = null;
                loParm = null;
                loSQLs = null;
            }
            return lnRtn;
        }

        /// <summary>
        /// Checks the shape of the input for removing task links: INPUT_MAIN with PROCESS_ID and
        /// TASK_ID, and INPUT_TASK_LINKED_WBS_REMOVE with PROCESS_ID, PRE_TASK_ID and
        /// CLEAR_ALL_PREDECESSORS. It uses the same message-collecting pattern as
        /// ValidateDataUpdateRelatedItem.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemoveTaskLinking(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

            CEnumerator.ReturnCode lnRtn = CEnumerator.ReturnCode.DefaultReturnCode;

            List<string> oErrDetails = null;
            List<CMessage> oMessages = null;
            string tablename = string.Empty;
            string validcolname = string.Empty;
            string nullablecolname = string.Empty;
            bool lbValid = false;
            bool lbValid1 = false;

            try
            {
                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();



                    CTools oTools = new CTools(ref moBaton);
                    if (oDsInput.Tables.Count < 2)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 24));
                    }

                    tablename = "INPUT_MAIN";

                    validcolname = "PROCESS_ID,TASK_ID";

                    nullablecolname = "PROCESS_ID,TASK_ID";

                    lbValid = oTools.ValidateInputDataTable(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, ref oMessages, ref oDsInput, tablename, validcolname, nullablecolname);


                    tablename = "INPUT_TASK_LINKED_WBS_REMOVE";

                    validcolname = "PROCESS_ID,PRE_TASK_ID,CLEAR_ALL_PREDECESSORS";

                    // Only PROCESS_ID is in the second list. PRE_TASK_ID and
                    // CLEAR_ALL_PREDECESSORS appear only in the first.
                    nullablecolname = "PROCESS_ID";

                    lbValid1 = oTools.ValidateInputDataTable(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, ref oMessages, ref oDsInput, tablename, validcolname, nullablecolname);

                    if (lbValid && lbValid1)
                    {
                        lnRtn = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 2),
                        string.Empty, -1, -1, string.Empty);
                }
            }
            catch (Exception lex)
            {
                List<string> loMsg = new List<string>();
                loMsg.Add(lex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE_BIZ_WORK_BREAKDOWN_STRUCTURE, 1, loMsg), string.Empty, -1, -1, string.Empty);
            }
            finally
            {
                // Messages from both table checks, and message 24 if it was added, reach moBaton
                // here whatever the outcome.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiag = null;
                oMessages = null;
                oErrDetails = null;
            }


            return lnRtn;
        }
    }

}
