/*
 * Saves the notification settings of one work breakdown task, and sets up and checks the input for
 * inheriting notifications from a task genealogy. ManageNotification reads TASK_ID from INPUT_MAIN
 * and validates the input set. It then turns six tables of deletes, adds and updates into SQL text
 * and hands the whole list to one ExecuteSQL call. Task notifications come first, then task rule
 * notifications, each in the order delete, add, update.
 * GetSchemaInheritNotificationsFromTaskGenealogy builds the INPUT_MAIN layout that
 * ValidateDataInheritNotificationsFromTaskGenealogy checks. All three methods share moBaton for
 * messages, login name and client time zone, and each brackets its work with begin and end
 * diagnoses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;



//  Wrench modules
using Wrench_Shared;
using PelvaNix;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{   
    public partial class CWorkBreakdownStructure
    {
        #region Manage Notification
        /// <summary>
        /// Returns SUCCESS only when validation passes and then either no statement was built or
        /// ExecuteSQL reports SUCCESS. The set goes by ref to ValidateManageNotification, and after
        /// that the method only reads it. The six notification tables must all exist: looking up a
        /// missing table by name gives null, and the following Rows access throws into the catch.
        /// </summary>
        public CEnumerator.ReturnCode ManageNotification(ref DataSet odsInputData)
        {
            //create a diagnostics just in case we need to debug something
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            // oTools supplies the CREATED_ON and LAST_EDITED_ON timestamps for every built
            // statement.
            CTools oTools = new CTools(ref moBaton);
            // This starts as Failure and becomes SUCCESS only at the very end. Every early return,
            // failed execution and caught exception therefore reports Failure, the refusal its caller
            // ManageNotificationExtendToChild compares (it started as ALERT, which that caller counted as saved).
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            DataSet odsDB;
            List<string> osSQLs;
            // The -1 for liTaskID never survives, because int.TryParse writes 0 to its out
            // argument when parsing fails; liNotificationID is overwritten for each added row.
            int liTaskID = -1, liNotificationID = -1;
            List<string> osParams = null;
            // Despite its name, lsWhere holds the text returned by GetSetStatement in the two
            // update loops.
            string lsWhere = String.Empty;
            try
            {
                ////////WrenchProtection////////
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessBegin);

                //validate whether odsInputData is null
                if (odsInputData == null || odsInputData.Tables.Count == 0 || odsInputData.Tables[0].Rows.Count == 0)
                {
                    // This rejects a null set, a set with no tables, or an empty first table, and
                    // returns Failure before validation runs.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                    return eReturnCode;
                }

                // TASK_ID is read before validation runs and comes from the table named
                // INPUT_MAIN, while the guard above checked only Tables[0]. If INPUT_MAIN is
                // absent, the null lookup throws and the method returns Failure through the catch.
                // A value such as "abc" parses to 0.
                int.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out liTaskID);

                // A non-SUCCESS validation result stops the method before any SQL is built.
                if (ValidateManageNotification(ref odsInputData) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return eReturnCode;
                }

                // Statements are appended in the order they must be sent; nothing reaches the
                // database until the single ExecuteSQL call below.
                osSQLs = new List<string>();


                //delete the requested notification rules
                if (odsInputData.Tables["INPUT_DELETE_TASK_NOTIFICATION"].Rows.Count > 0)
                {
                    // Builds one statement per row from template 2026 with the row's
                    // NOTIFICATION_ID as its only parameter; for example, two rows add two
                    // statements.
                    for (int liDelete = 0; liDelete < odsInputData.Tables["INPUT_DELETE_TASK_NOTIFICATION"].Rows.Count; liDelete++)
                    {
                        osParams = new List<string>();
                        osParams.Add(odsInputData.Tables["INPUT_DELETE_TASK_NOTIFICATION"].Rows[liDelete]["NOTIFICATION_ID"].ToString());
                        osSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2026, osParams));
                    }
                }
                //creating new notification rules
                if (odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows.Count > 0)
                {
                    for (int liI = 0; liI < odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows.Count; liI++)
                    {
                        // Each added row gets its own identifier from one GetNextId call, made
                        // before anything is saved.
                        liNotificationID = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.NotificationID);
                        odsDB = new DataSet();
                        // TASK_ID comes from INPUT_MAIN, not from the add row, so every added
                        // notification is attached to the main task.
                        CSQLManager.MakeParm(ref odsDB, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, liTaskID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows[liI]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, liNotificationID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "NOTIFICATION_EVENT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows[liI]["NOTIFICATION_EVENT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "ON_EVENT", CEnumerator.DBManager.DataTypes.NUMBER, odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows[liI]["ON_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "BEFORE_EVENT", CEnumerator.DBManager.DataTypes.DATE, odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows[liI]["BEFORE_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "AFTER_EVENT", CEnumerator.DBManager.DataTypes.DATE, odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows[liI]["AFTER_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "ON_DELAY_EVENT", CEnumerator.DBManager.DataTypes.NUMBER, odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows[liI]["ON_DELAY_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "CREATED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                        // The second GetDate argument is false in the add branches and true in the
                        // update branches.
                        CSQLManager.MakeParm(ref odsDB, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, false), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, false), CEnumerator.DBManager.DBOperators.EQUAL);

                        // Builds the statement for WBS_TASK_NOTIFICATION from the thirteen
                        // parameters collected in odsDB.
                        osSQLs.Add(CSQLManager.GetSQL("WBS_TASK_NOTIFICATION", odsDB));
                    }
                }

                //updating notification rules
                if (odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows.Count > 0)
                {
                    for (int liU = 0; liU < odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows.Count; liU++)
                    {
                        // A new DataSet per row keeps one row's parameters out of the next row's
                        // statement.
                        odsDB = new DataSet();
                        // A DBNull column adds no parameter, so it stays out of the SET text. A
                        // row with only ON_EVENT = 2 yields ON_EVENT plus the two LAST_EDITED
                        // fields.
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows[liU]["ON_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsDB, "ON_EVENT", CEnumerator.DBManager.DataTypes.NUMBER, odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows[liU]["ON_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows[liU]["BEFORE_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsDB, "BEFORE_EVENT", CEnumerator.DBManager.DataTypes.DATE, odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows[liU]["BEFORE_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows[liU]["AFTER_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsDB, "AFTER_EVENT", CEnumerator.DBManager.DataTypes.DATE, odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows[liU]["AFTER_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows[liU]["ON_DELAY_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsDB, "ON_DELAY_EVENT", CEnumerator.DBManager.DataTypes.NUMBER, odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows[liU]["ON_DELAY_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        // The two audit fields are added to every update, so the SET text always
                        // holds at least these two assignments even when all four event columns
                        // are DBNull.
                        CSQLManager.MakeParm(ref odsDB, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, true), CEnumerator.DBManager.DBOperators.EQUAL);
                        // GetSetStatement renders the collected parameters as assignment text,
                        // using the client time zone from the baton.
                        lsWhere = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsDB);
                        osParams = new List<string>();
                        osParams.Add(lsWhere);
                        osParams.Add(odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows[liU]["NOTIFICATION_ID"].ToString());

                        // Template 1008 takes the assignment text first and the NOTIFICATION_ID
                        // second, so the order of osParams matters.
                        osSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1008, osParams));
                    }
                }

                //delete the requested rules from task rule notification
                if (odsInputData.Tables["INPUT_DELETE_TASK_RULE_NOTIFICATION"].Rows.Count > 0)
                {
                    // Rule notification deletes use template 2049 with the row's NOTIFICATION_ID,
                    // one statement per row.
                    for (int liDelete = 0; liDelete < odsInputData.Tables["INPUT_DELETE_TASK_RULE_NOTIFICATION"].Rows.Count; liDelete++)
                    {
                        osParams = new List<string>();
                        osParams.Add(odsInputData.Tables["INPUT_DELETE_TASK_RULE_NOTIFICATION"].Rows[liDelete]["NOTIFICATION_ID"].ToString());
                        osSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2049, osParams));
                    }
                }
                //creating new rule notifications
                if (odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows.Count > 0)
                {
                    for (int liI = 0; liI < odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows.Count; liI++)
                    {
                        // Rule notifications take their identifiers from the same NotificationID
                        // sequence as task notifications.
                        liNotificationID = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.NotificationID);
                        odsDB = new DataSet();
                        // The same parameters as a task notification are built here, plus RULE_ID
                        // from the add row.
                        CSQLManager.MakeParm(ref odsDB, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, liNotificationID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER, liTaskID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows[liI]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "RULE_ID", CEnumerator.DBManager.DataTypes.NUMBER, odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows[liI]["RULE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "NOTIFICATION_EVENT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows[liI]["NOTIFICATION_EVENT_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "ON_EVENT", CEnumerator.DBManager.DataTypes.NUMBER, odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows[liI]["ON_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "BEFORE_EVENT", CEnumerator.DBManager.DataTypes.DATE, odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows[liI]["BEFORE_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "AFTER_EVENT", CEnumerator.DBManager.DataTypes.DATE, odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows[liI]["AFTER_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "ON_DELAY_EVENT", CEnumerator.DBManager.DataTypes.NUMBER, odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows[liI]["ON_DELAY_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "CREATED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, false), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, false), CEnumerator.DBManager.DBOperators.EQUAL);

                        // Builds the statement for WBS_TASK_RULE_NOTIFICATION from the fourteen
                        // collected parameters.
                        osSQLs.Add(CSQLManager.GetSQL("WBS_TASK_RULE_NOTIFICATION", odsDB));
                    }
                }

                //updating rule notifications
                if (odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows.Count > 0)
                {
                    // Same partial-update pattern as the task notification updates: DBNull columns
                    // are skipped, and the audit fields are always set.
                    for (int liU = 0; liU < odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows.Count; liU++)
                    {
                        odsDB = new DataSet();
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows[liU]["ON_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsDB, "ON_EVENT", CEnumerator.DBManager.DataTypes.NUMBER, odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows[liU]["ON_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows[liU]["BEFORE_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsDB, "BEFORE_EVENT", CEnumerator.DBManager.DataTypes.DATE, odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows[liU]["BEFORE_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows[liU]["AFTER_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsDB, "AFTER_EVENT", CEnumerator.DBManager.DataTypes.DATE, odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows[liU]["AFTER_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if (odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows[liU]["ON_DELAY_EVENT"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref odsDB, "ON_DELAY_EVENT", CEnumerator.DBManager.DataTypes.NUMBER, odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows[liU]["ON_DELAY_EVENT"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        CSQLManager.MakeParm(ref odsDB, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref odsDB, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, true), CEnumerator.DBManager.DBOperators.EQUAL);
                        lsWhere = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsDB);
                        osParams = new List<string>();
                        osParams.Add(lsWhere);
                        osParams.Add(odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows[liU]["NOTIFICATION_ID"].ToString());

                        // Template 1143 takes the assignment text and then the NOTIFICATION_ID,
                        // like template 1008.
                        osSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1143, osParams));
                    }
                }

                // When all six tables are empty, no database call is made and the method still
                // reaches SUCCESS.
                if (osSQLs.Count > 0)
                {
                    // The database manager is created only when there is something to send.
                    CDBManager oDB = new CDBManager(ref moBaton);
                    //send the sql to save the notification rules
                    if (oDB.ExecuteSQL(osSQLs) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        // A failed save adds a Model message and returns Failure. The finally block
                        // still records the end diagnosis.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Model, 26));
                        // Returning from inside the try still runs the finally block before the
                        // caller gets Failure.
                        return eReturnCode;
                    }
                }
                // Reached only after validation and, when statements exist, a successful
                // ExecuteSQL.
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            //if an error occurs it catches it and puts it in the baton
            catch (Exception oException)
            {
                // The exception text goes into the baton's messages, and the method returns Failure
                // after the finally block runs.
                moBaton.Messages.Add(oException.Message);
            }
            //runs regardless even if it returns in one of the previous steps, also comes back to the end of the method
            finally
            {
                //save the diagnosis
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnd);
                // These references are cleared after the end diagnosis has been recorded.
                oDia = null;
                odsDB = null;
                osSQLs = null;
                oTools = null;
                osParams = null;
            }
            // Carries SUCCESS or Failure; messages explaining a Failure are in moBaton.Messages.
            return eReturnCode;
        }
        #endregion

        #region Inherit notifications from task genealogy
        /// <summary>
        /// Returns a fresh, empty DataSet holding only the INPUT_MAIN layout that callers fill
        /// before passing it on. There is no catch, so an exception here reaches the caller after
        /// the end diagnosis is recorded.
        /// </summary>
        public DataSet GetSchemaInheritNotificationsFromTaskGenealogy()
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            DataSet odsDataSet = new DataSet();
            DataTable odtTable;
            try
            {
                //WrenchProtection
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessBegin);

                // oTools is declared inside the try and is not cleared in the finally block.
                CTools oTools = new CTools(ref moBaton);

                //InputMain
                {
                    odtTable = new DataTable();
                    odtTable.TableName = "INPUT_MAIN";
                    oTools.AddInputDataColumn(ref odtTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, true, true);
                    oTools.AddInputDataColumn(ref odtTable, "TASK_ID", CEnumerator.DBManager.DataTypes.NUMBER);
                    odsDataSet.Tables.Add(odtTable);
                    // PROCESS_ID is the primary key, so the DataTable rejects a second row with
                    // the same PROCESS_ID by throwing a constraint exception.
                    odsDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                }

            }
            finally
            {
                //save the diagnosis
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnd);
                oDia = null;
                odtTable = null;
            }
            // On success the set has one table, INPUT_MAIN, with no rows.
            return odsDataSet;
        }
        /// <summary>
        /// Returns SUCCESS only when ValidateInputDataTable accepts INPUT_MAIN. A null set, a
        /// rejected table and any exception all leave the result at ALERT.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataInheritNotificationsFromTaskGenealogy(DataSet odsInputData)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            // Starts as ALERT, so only the successful branch inside the INPUT_MAIN block can
            // change it.
            CEnumerator.ReturnCode eRet = CEnumerator.ReturnCode.ALERT;
            List<CMessage> oMessages = null;
            String lsTableName = String.Empty;
            String lsRequiredColumns = String.Empty;
            String lsAllColumns = String.Empty;
            try
            {
                //Wrench Protection
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessBegin);

                //check if the Data Set is null
                if (odsInputData != null)
                {
                    // Messages are gathered locally and moved to the baton in the finally block,
                    // so they arrive even if a later step throws.
                    oMessages = new List<CMessage>();
                    if (odsInputData.Tables.Count < 1)
                    {
                        // A set with no tables gets this message, but checking does not stop here:
                        // ValidateInputDataTable still runs and decides the result.
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 24));
                    }

                    CTools oTools = new CTools(ref moBaton);

                    //Validating INPUT_MAIN data
                    {
                        lsTableName = "INPUT_MAIN";
                        lsAllColumns = "PROCESS_ID,TASK_ID";
                        // Both columns are listed as required, so a missing TASK_ID fails
                        // validation just like a missing PROCESS_ID.
                        lsRequiredColumns = "PROCESS_ID,TASK_ID";
                        if (oTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic, ref oMessages, ref odsInputData, lsTableName, lsAllColumns, lsRequiredColumns))
                        {
                            //Validation successful
                            eRet = CEnumerator.ReturnCode.SUCCESS;
                        }
                    }
                }
                else
                {
                    // A null set gets message 2 directly in the baton and returns ALERT.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2));
                }
            }
            catch (Exception oException)
            {
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                // Copies the collected messages only when there are any, whichever path led to the
                // finally block.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                //save the diagnosis
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcessEnd);
                oMessages = null;
                oDia = null;
            }
            // ALERT or SUCCESS; the caller finds the reasons for an ALERT in moBaton.Messages.
            return eRet;
        }

        #endregion
    }
}
