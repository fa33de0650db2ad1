/*
 * Sends workflow reminder mails for items due before or after their planned finish, loads
 * routing-cycle and stage-resource data, and builds the input schemas those calls take. Both alert
 * methods run one query and split its rows into groups, one per distinct OBJECT_TYPE and SENT_TO
 * pair. Each group goes to GetAlertMessage, which builds an HTML table of details; one mail per
 * group is then sent through CMail's SaveAndSend, and only after that are the per-row flag updates
 * for the group run as a batch. GetWFRunStageResources expects a DataSet shaped like the output of
 * GetSchemaWFRunStageResources; it validates it, writes it under the "#INPUT" name, then queries
 * with that same name. Every method shares moBaton for diagnostics, user messages and the client
 * time zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;

namespace PelvaNix
{
    #region WorkFlow

    public partial class CWorkflow
    {
        /// <summary>
        /// Mails each recipient about items due before plan finish. Each group of rows sharing one
        /// OBJECT_TYPE and SENT_TO becomes one mail, and each row in the group is then set to
        /// ALERT_MAIL_SENT = 1. bSendExternalMail only decides whether EXT_MAIL_TYPE is filled on
        /// the mail row. A failed schema fetch or send returns Failure at once, so groups handled
        /// earlier stay mailed and flagged. An empty query result returns Success, and an exception
        /// returns Failure after adding a message to moBaton.
        /// </summary>
        public CEnumerator.ReturnCode WFAlertBeforePlanFinish(bool bSendExternalMail)
        {
            //Set Module
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oWFMgr = null;
            // Starts at Failure so the early returns inside the loop and the exception path all
            // report failure without setting it again.
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            List<string> oParam = null;
            List<string> oParam2 = null;
            List<string> oParam3 = null;
            DataSet oDs;
            CMail oMail = new CMail(ref moBaton);
            DataSet ds = new DataSet();
            DataRow odr;
            string sSubject = "";
            string sMessageBefore = "";
            string sContent = "";
            DataTable dtSentTo = new DataTable();
            DataRow[] drs;
            DataSet oDsUpDate;
            string sftmSQL = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                //Start
                oParam = new List<string>();
                // The alert query takes no parameters; every row it returns is a candidate for a
                // mail in this run.
                oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkFlowMgmt, CEnumerator.WorkFlowQueries.GetAlertBeforePlanFinish));
                oWFMgr = new CDBManager(ref moBaton);
                oDs = new DataSet();
                oDs = oWFMgr.GetData(oParam, false);

                sSubject = "Action pending in WRENCH Workspace";
                sMessageBefore = "The following item(s) in your workspace are scheduled to be completed " +
                    "on dates as mentioned below. Please initiate necessary action.\r\n\r\n";
                // A null result, no tables or no rows skip straight to Success, so having nothing
                // to send is not treated as an error.
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    //GET the uniuqe rows from the dataset
                    dtSentTo = new DataView(oDs.Tables[0]).ToTable(true, new string[] { "OBJECT_TYPE", "SENT_TO" });

                    // dtSentTo holds the distinct (OBJECT_TYPE, SENT_TO) pairs, because
                    // ToTable(true, ...) removes duplicates. For example, three Lot rows for one
                    // user and one Lot row for another give two passes, and the first mail lists
                    // three items.
                    for (int i = 0; i < dtSentTo.Rows.Count; i++)
                    {
                        // Rebuilds the group's rows from the full result. Single quotes are
                        // doubled so a value containing an apostrophe stays a literal inside the
                        // filter expression instead of ending it.
                        drs = oDs.Tables[0].Select("OBJECT_TYPE = '" + dtSentTo.Rows[i]["OBJECT_TYPE"].ToString().Replace("'", "''") + "' AND SENT_TO = '" + dtSentTo.Rows[i]["SENT_TO"].ToString().Replace("'", "''") + "'");
                        if (drs.Length > 0)
                        {
                            sContent = string.Empty;
                            // The "<<Table>>" marker must be in sContent before GetAlertMessage
                            // runs, since that method swaps this marker for the details table.
                            sContent = sMessageBefore + "<<Table>>";

                            // sContent is passed by reference and comes back with the marker
                            // replaced and the whole text wrapped in a styled pre block.
                            GetAlertMessage(drs, ref sContent);

                            // Fetches the SaveAndSend input tables into ds before rows are added
                            // for this group. Any result other than Success ends the method with
                            // Failure.
                            if (oMail.GetInputSchema(CEnumerator.Mail.Operations.SaveAndSend, ref ds) != CEnumerator.ReturnCode.Success)
                            {
                                return eReturn;
                            }

                            // One INPUT_MAIN row per mail. PROCESS_ID and OBJECT_ID are fixed, and
                            // OBJECT_TYPE is the numeric id that GetObjectTypeId resolves from the
                            // group's type text.
                            odr = ds.Tables["INPUT_MAIN"].NewRow();
                            //ProcessId = 1
                            odr["PROCESS_ID"] = 1;
                            //subject
                            odr["SUBJECT"] = sSubject;
                            //message
                            odr["MESSAGE"] = sContent;
                            //objectid -1
                            odr["OBJECT_ID"] = -1;
                            //object type objecttype id
                            odr["OBJECT_TYPE"] = CSQLManager.GetObjectTypeId(dtSentTo.Rows[i]["OBJECT_TYPE"].ToString());
                            //priority 0
                            odr["PRIORITY"] = 0; //high priority - significance is not known currently
                            //External mail type
                            if (bSendExternalMail)
                                odr["EXT_MAIL_TYPE"] = (int)CEnumerator.ExternalMailType.ExtAlert;
                            //operation for spent mail 67
                            odr["OPERATION_ID"] = (int)CEnumerator.Operation.SentMail;

                            // The main row is added before the recipient row is built, and odr is
                            // then reused for the recipient table.
                            ds.Tables["INPUT_MAIN"].Rows.Add(odr);
                            odr = ds.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                            // The recipient's PROCESS_ID matches the INPUT_MAIN row above, which
                            // ties this recipient to that mail.
                            odr["PROCESS_ID"] = 1;//process id - 1, defaulted in UI layer
                            // The group's SENT_TO value is used as the internal login to mail.
                            odr["LOGIN_NAME"] = dtSentTo.Rows[i]["SENT_TO"].ToString();
                            odr["MAIL_MODE"] = (int)CEnumerator.MailMode.Send;
                            //adding above data in table internal mail recipients
                            ds.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(odr);


                            // Only an explicit Failure stops the run here; any other return code
                            // goes on to flag the group's rows.
                            if (oMail.MailOperations(CEnumerator.Mail.Operations.SaveAndSend, ref ds, true) == CEnumerator.ReturnCode.Failure)
                            {
                                return eReturn;
                            }

                            // oParam is replaced with a fresh list that collects this group's
                            // update statements; the alert query text it held is no longer needed.
                            oParam = new List<string>();

                            for (int j = 0; j < drs.Length; j++)
                            {
                                // Reset so the parameter set built for the previous row is not
                                // carried into this row's SET clause.
                                oDsUpDate = null;
                                //ALERT_MAIL_SENT -> TRUE
                                CSQLManager.MakeParm(ref oDsUpDate, "ALERT_MAIL_SENT", CEnumerator.DBManager.DataTypes.dbInt, "1", CEnumerator.DBManager.DBOperators.dbIs);
                                // Turns the parameter set into SET clause text, passing the client
                                // time zone from moBaton.
                                sftmSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsUpDate);

                                // The template arguments are positional: the SET clause, then
                                // RUN_ID, ROUTING_ID and ROUTING_SUB_ID. Changing the order would
                                // aim the update at the wrong values.
                                oParam3 = new List<string>();
                                oParam3.Add(sftmSQL);
                                oParam3.Add(drs[j]["RUN_ID"].ToString());
                                oParam3.Add(drs[j]["ROUTING_ID"].ToString());
                                oParam3.Add(drs[j]["ROUTING_SUB_ID"].ToString());
                                //add to the List
                                oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkFlowMgmt, CEnumerator.WorkFlowQueries.UpdateWFTableWithPars, oParam3));
                            }
                            // All of the group's row updates run in one call, and only after its
                            // mail went out, so rows are not flagged for a mail that failed to
                            // send.
                            eReturn = oWFMgr.ExecuteSQL(oParam);
                        }
                    }
                }
                // Reached once every group has been processed without an early return, or straight
                // away when there were no rows.
                eReturn = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of the WorkFlowExceptionCaught message,
                // and eReturn stays Failure.
                oParam2 = new List<string>();
                oParam2.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlowMgmt, (int)CEnumerator.WorkFlowMessages.WorkFlowExceptionCaught, oParam2, (int)CEnumerator.MessageDispOption.DisplayMessageBox));
            }
            finally
            {
                //Clean Up
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                // The finally block also runs on the early returns, so the Leave diagnosis is
                // logged on every exit path.
                oDiag = null;
                oWFMgr = null;
                oParam = null;
                oParam2 = null;
                oParam3 = null;
                oMail = null;
                ds = null;
                dtSentTo = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Works like WFAlertBeforePlanFinish but uses the after-plan-finish query and text without
        /// dates. The row update depends on each row's RECURRING_ALERT_REQD_AFTER_PLAN_FINISH.
        /// Every mailed row gets ALERT_AFTER_PLAN_FINISH_SENT_ON stamped, and only non-recurring
        /// rows also get ALERT_MAIL_SENT = 8. Early returns, the empty result and the exception
        /// path behave as in the before-plan version.
        /// </summary>
        public CEnumerator.ReturnCode WFAlertAfterPlanFinish(bool bSendExternalMail)
        {
            //Set Module
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oWFMgr = null;
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            // oTools is used only to read the current date for the sent-on stamp.
            CTools oTools = new CTools(ref moBaton);
            List<string> oParam = null;
            List<string> oParam2 = null;
            List<string> oParam3 = null;
            DataSet oDs;
            CMail oMail = new CMail(ref moBaton);
            DataSet ds = new DataSet();
            DataRow odr;
            string sSubject = "";
            string sMessageBefore = "";
            string sContent = "";
            DataTable dtSentTo = new DataTable();
            DataRow[] drs;
            DataSet oDsUpDate;
            string sftmSQL = string.Empty;
            // Shared across rows; TryParse overwrites it on every row, so no value leaks from the
            // previous row.
            int iRecurringEnabled = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                //Start
                oParam = new List<string>();
                oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkFlowMgmt, CEnumerator.WorkFlowQueries.GetAlertAfterPlanFinish));
                oWFMgr = new CDBManager(ref moBaton);
                oDs = new DataSet();
                oDs = oWFMgr.GetData(oParam, false);

                sSubject = "Action pending in WRENCH Workspace";
                sMessageBefore = "The following item(s) in your workspace are pending to be completed. " +
                    "Please initiate necessary action.\r\n\r\n";
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    //GET the uniuqe rows from the dataset
                    dtSentTo = new DataView(oDs.Tables[0]).ToTable(true, new string[] { "OBJECT_TYPE", "SENT_TO" });

                    // One pass per distinct (OBJECT_TYPE, SENT_TO) pair, the same grouping as the
                    // before-plan alert.
                    for (int i = 0; i < dtSentTo.Rows.Count; i++)
                    {
                        // Quotes are doubled for the same filter-expression reason as in the
                        // before-plan method.
                        drs = oDs.Tables[0].Select("OBJECT_TYPE = '" + dtSentTo.Rows[i]["OBJECT_TYPE"].ToString().Replace("'", "''") + "' AND SENT_TO = '" + dtSentTo.Rows[i]["SENT_TO"].ToString().Replace("'", "''") + "'");
                        if (drs.Length > 0)
                        {
                            sContent = string.Empty;
                            sContent = sMessageBefore + "<<Table>>";

                            GetAlertMessage(drs, ref sContent);

                            // The schema must be fetched before rows are added; a failure here
                            // returns Failure with earlier groups already sent.
                            if (oMail.GetInputSchema(CEnumerator.Mail.Operations.SaveAndSend, ref ds) != CEnumerator.ReturnCode.Success)
                            {
                                return eReturn;
                            }

                            odr = ds.Tables["INPUT_MAIN"].NewRow();
                            //ProcessId = 1
                            odr["PROCESS_ID"] = 1;
                            //subject
                            odr["SUBJECT"] = sSubject;
                            //message
                            odr["MESSAGE"] = sContent;
                            //objectid -1
                            odr["OBJECT_ID"] = -1;
                            //object type objecttype id
                            odr["OBJECT_TYPE"] = CSQLManager.GetObjectTypeId(dtSentTo.Rows[i]["OBJECT_TYPE"].ToString());
                            //priority 0
                            odr["PRIORITY"] = 0; //high priority - significance is not known currently
                            //External mail type
                            if (bSendExternalMail)
                                odr["EXT_MAIL_TYPE"] = (int)CEnumerator.ExternalMailType.ExtAlert;
                            //operation for spent mail 67
                            odr["OPERATION_ID"] = (int)CEnumerator.Operation.SentMail;

                            ds.Tables["INPUT_MAIN"].Rows.Add(odr);
                            odr = ds.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].NewRow();
                            odr["PROCESS_ID"] = 1;//process id - 1, defaulted in UI layer
                            odr["LOGIN_NAME"] = dtSentTo.Rows[i]["SENT_TO"].ToString();
                            odr["MAIL_MODE"] = (int)CEnumerator.MailMode.Send;
                            //adding above data in table internal mail recipients
                            ds.Tables["INPUT_MAIL_RECIPIENTS_INTERNAL"].Rows.Add(odr);


                            // As before, only an explicit Failure stops the run; otherwise the
                            // group's rows are stamped.
                            if (oMail.MailOperations(CEnumerator.Mail.Operations.SaveAndSend, ref ds, true) == CEnumerator.ReturnCode.Failure)
                            {
                                return eReturn;
                            }
                            oParam = new List<string>();

                            for (int j = 0; j < drs.Length; j++)
                            {
                                // A DBNull value turns into "" through ToString, and TryParse
                                // gives 0 for that or for any non-numeric text. Such rows are
                                // therefore handled as non-recurring. For example, "1" gives 1 and
                                // skips the flag, while "" gives 0 and sets it.
                                int.TryParse(drs[j]["RECURRING_ALERT_REQD_AFTER_PLAN_FINISH"].ToString(), out iRecurringEnabled);

                                oDsUpDate = null;

                                // Only rows with 0 get ALERT_MAIL_SENT set to 8; for any other
                                // value that column is not in the SET clause and keeps its current
                                // value.
                                if (iRecurringEnabled == 0)
                                    CSQLManager.MakeParm(ref oDsUpDate, "ALERT_MAIL_SENT", CEnumerator.DBManager.DataTypes.dbInt, "8", CEnumerator.DBManager.DBOperators.dbIs);

                                // Every row gets the current date stamped with minute-seconds
                                // accuracy, so a recurring row's SET clause holds this column
                                // alone.
                                CSQLManager.MakeParm(ref oDsUpDate, "ALERT_AFTER_PLAN_FINISH_SENT_ON", CEnumerator.DBManager.DataTypes.dbDateTime, oTools.GetDate(CEnumerator.TimeAccuracy.MinuteSeconds, false, default(CEnumerator.Utilities.CustomDateFormat)), CEnumerator.DBManager.DBOperators.dbIs);
                                sftmSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsUpDate);
                                // Same positional argument order as the before-plan update: the
                                // SET clause, then RUN_ID, ROUTING_ID and ROUTING_SUB_ID.
                                oParam3 = new List<string>();
                                oParam3.Add(sftmSQL);
                                oParam3.Add(drs[j]["RUN_ID"].ToString());
                                oParam3.Add(drs[j]["ROUTING_ID"].ToString());
                                oParam3.Add(drs[j]["ROUTING_SUB_ID"].ToString());
                                //add to the List
                                oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkFlowMgmt, CEnumerator.WorkFlowQueries.UpdateWFTableWithPars, oParam3));
                            }
                            //Update the RoutingSub with the current timestamp
                            eReturn = oWFMgr.ExecuteSQL(oParam);
                        }
                    }
                }
                // Set once all groups are handled without an early return, matching the
                // before-plan method.
                eReturn = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                oParam2 = new List<string>();
                oParam2.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlowMgmt, (int)CEnumerator.WorkFlowMessages.WorkFlowExceptionCaught, oParam2, (int)CEnumerator.MessageDispOption.DisplayMessageBox));
            }
            finally
            {
                //Clean Up
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oDiag = null;
                oWFMgr = null;
                oParam = null;
                oParam2 = null;
                oParam3 = null;
                oMail = null;
                ds = null;
                dtSentTo = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Loads routing rows for one object through the BackgroundCheckWF query into oDsWFDet. An
        /// object id of 0 is refused with NoInputsProvided and returns Failure. A positive iCycle
        /// limits the rows to that cycle, while the default -1, or 0, returns every cycle. The
        /// result is Success when the query gives a DataSet with at least one table, even if that
        /// table is empty.
        /// </summary>
        public CEnumerator.ReturnCode GetWFRoutingCycle(CEnumerator.Objects eObject, int iObjectId, ref System.Data.DataSet oDsWFDet, int iCycle = -1)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oWFMgr = null;
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            List<string> oUserMsg = null;
            List<string> oParam = null;
            List<string> oParam2 = null;
            string sObjectCode = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // Only exactly 0 is refused; negative ids go on to the query.
                if (iObjectId == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlowMgmt, (int)CEnumerator.WorkFlowMessages.NoInputsProvided, null, (int)CEnumerator.MessageDispOption.DisplayMessageBox));
                    return eReturn;
                }
                // The query filters on the object type's code text, not on the enum value itself.
                sObjectCode = CSQLManager.GetObjectTypeCode(eObject, CEnumerator.Modules.WorkFlowMgmt);

                oParam2 = new List<string>();
                oParam = new List<string>();
                // The template takes three ordered arguments: the object id, the type code, then
                // an optional extra condition.
                oParam2.Add(iObjectId.ToString());
                oParam2.Add(sObjectCode);
                // For example, iCycle 3 adds "AND CYCLE = 3", while -1 or 0 add nothing.
                if (iCycle > 0)
                {
                    oParam2.Add("AND CYCLE = " + iCycle.ToString());
                }
                else
                {
                    // An empty string still fills the third argument, so the template always
                    // receives three values.
                    oParam2.Add(string.Empty);
                }

                oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.WorkFlowMgmt, CEnumerator.WorkFlowQueries.BackgroundCheckWF, oParam2));
                oWFMgr = new CDBManager(ref moBaton);
                oDsWFDet = oWFMgr.GetData(oParam, false);
                // A table with zero rows still counts as Success; callers must check the row count
                // themselves.
                if (oDsWFDet != null && oDsWFDet.Tables.Count > 0) eReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oUserMsg = new List<string>();
                oUserMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlowMgmt, (int)CEnumerator.WorkFlowMessages.WorkFlowExceptionCaught, oUserMsg, (int)CEnumerator.MessageDispOption.DisplayMessageBox));
            }
            finally
            {
                //Clean Up
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oDiag = null;
                oWFMgr = null;
                oParam = null;
                oUserMsg = null;
                oParam2 = null;
            }

            return eReturn;
        }

        #region GetWFRunStageResources

        /// <summary>
        /// Fetches stage resources for the rows the caller supplies. The first input table is
        /// renamed INPUT_MAIN (the caller's DataSet is changed), checked by
        /// ValidateDataGetWFRunStageResources, written with ExecuteSQL under "#INPUT", and then
        /// GetWFRunStageResources is queried with "#INPUT" as its parameter. Write and query use
        /// the same name, so the write must finish before the query runs. Failure is returned on a
        /// validation or write failure or an exception.
        /// </summary>
        public CEnumerator.ReturnCode GetWFRunStageResources(System.Data.DataSet oDsInput, ref System.Data.DataSet oDsResult)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oWFMgr = null;
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            List<string> oParams = null;
            List<SQL> oSQLS = null;
            string sQuery = string.Empty;
            string sProcessIdParam = string.Empty;
            List<string> oUserMsgs = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Renaming comes before validation because the validator looks the table up by the
                // name INPUT_MAIN. An input with no tables, or a null input, throws here, and the
                // catch turns that into the exception message.
                oDsInput.Tables[0].TableName = "INPUT_MAIN";
                sProcessIdParam = "#INPUT";

                // Validation adds its own messages to moBaton, so this method only stops without
                // adding another.
                if (ValidateDataGetWFRunStageResources(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return eReturn;
                }

                oWFMgr = new CDBManager(ref moBaton);

                // Writes the validated rows under the "#INPUT" name; a Failure stops before any
                // query runs.
                eReturn = oWFMgr.ExecuteSQL(oDsInput.Tables[0], sProcessIdParam, true);
                if (eReturn == CEnumerator.ReturnCode.Failure)
                    return eReturn;

                oSQLS = new List<SQL>();
                oParams = new List<string>();

                // The same "#INPUT" name is the only argument to the query template, which links
                // the query to the rows just written.
                oParams.Add(sProcessIdParam);
                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.WorkFlowMgmt, CEnumerator.WorkFlowQueries.GetWFRunStageResources, oParams);

                // The query text goes in an SQL object because this GetData overload takes a list
                // of SQL rather than strings.
                oSQLS.Add(new SQL() { Query = sQuery });

                oDsResult = oWFMgr.GetData(oSQLS, false);

                // As in GetWFRoutingCycle, a table with zero rows still gives Success.
                if (oDsResult != null && oDsResult.Tables.Count > 0)
                {
                    eReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                oUserMsgs = new List<string>();
                oUserMsgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlowMgmt, (int)CEnumerator.WorkFlowMessages.WorkFlowExceptionCaught, oUserMsgs, (int)CEnumerator.MessageDispOption.DisplayMessageBox));
            }
            finally
            {
                //Clean Up
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oDiag = null;
                oWFMgr = null;
                oSQLS = null;
                oUserMsgs = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Checks the INPUT_MAIN table against the not-null and unique column lists through
        /// CTools.ValidateInputDataTable. A null DataSet returns Failure without adding any
        /// message. Messages gathered in oUserMsg are added to moBaton in finally, so they are
        /// published on every exit path, including after an exception.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataGetWFRunStageResources(DataSet odsInputData)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            List<CMessage> oUserMsg = null;
            string sTableName = string.Empty;
            string sNOTNULLColNames = string.Empty;
            string sUniqueColNames = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                if (odsInputData != null)
                {
                    oUserMsg = new List<CMessage>();

                    // With no tables a message is added, but the code goes on to
                    // ValidateInputDataTable anyway, which may add more messages.
                    if (odsInputData.Tables.Count < 1)
                    {
                        oUserMsg.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlowMgmt, (int)CEnumerator.WorkFlowMessages.InvalidSectionNameTablesNames, null, (int)CEnumerator.MessageDispOption.DisplayMessageBox));
                    }

                    CTools oTools = new CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    // The same four column names are passed both as the not-null list and as the
                    // unique list.
                    sNOTNULLColNames = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,STAGE_ID";
                    sUniqueColNames = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,STAGE_ID";

                    //Validate MAIN DATATABLE Structure for empty DataTables or  invalid ColumnName or BlankValues for Mandatory Columns
                    if (!oTools.ValidateInputDataTable(CEnumerator.Modules.WorkFlowMgmt, ref oUserMsg, ref odsInputData, sTableName, sNOTNULLColNames, sUniqueColNames))
                    {
                        eReturn = CEnumerator.ReturnCode.Failure;
                    }
                    else
                    {
                        eReturn = CEnumerator.ReturnCode.Success; //Validation Success
                    }
                }
            }
            catch (Exception ex)
            {
                // Here the raw exception text is added directly, not wrapped in
                // WorkFlowExceptionCaught as in the other methods.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                //Clean Up
                if (oUserMsg != null && oUserMsg.Count > 0) moBaton.Messages.AddRange(oUserMsg);
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oUserMsg = null;
                oDiag = null;
            }

            return eReturn;
        }


        /// <summary>
        /// Builds the empty INPUT_MAIN table that callers fill before calling
        /// GetWFRunStageResources. Its four columns are the ones the validator checks, and
        /// PROCESS_ID becomes the primary key, so each process id can appear only once. There is no
        /// catch: errors reach the caller, while finally still logs Leave.
        /// </summary>
        public DataSet GetSchemaWFRunStageResources()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            var dsSchema = new DataSet();
            DataTable oDataTable = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                CTools oTool = new CTools(ref moBaton);

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                // PROCESS_ID is added with both flags true; it is also the column that the primary
                // key is set on below.
                oTool.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbInt, true, true);
                oTool.AddInputDataColumn(ref oDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.dbInt, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.dbInt, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "STAGE_ID", CEnumerator.DBManager.DataTypes.dbInt, false, false);
                dsSchema.Tables.Add(oDataTable);

                //Primary Key
                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oDataTable = null;
                oDiag = null;
            }

            return dsSchema;

        }
        #endregion GetWFRunStageResources

        /// <summary>
        /// Builds the details table for one mail group and places it into sMessage. Lot rows are
        /// looked up with the LotMgmt GetAlertDetails query and WaferMove rows with the
        /// WaferMovement one, each given the object id and SENT_TO. Results are merged into
        /// dtReinitiate and numbered in "Sl No". The merged table is rendered with CreateHTMLTable,
        /// put in place of "&lt;&lt;Table&gt;&gt;", and the text is wrapped in a pre block. Returns
        /// Success, or Failure with a message if something throws.
        /// </summary>
        private CEnumerator.ReturnCode GetAlertMessage(DataRow[] oDrGroup, ref string sMessage)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oWFMgr;
            List<string> oUserMsgs = null;
            List<string> oUserParams = null;
            CTools oTools = new CTools(ref moBaton);
            DataSet oDs = new DataSet();
            string sHtmlTable = string.Empty;
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            List<string> oparams = null;
            // TryParse below sets this to 0 when OBJECT_ID is empty or not numeric.
            int iObjectId = -1;
            int iObjectType = -1;
            string sSentTo = string.Empty;
            DataTable dtReinitiate = new DataTable();

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                //Query for the key values
                oWFMgr = new CDBManager(ref moBaton);
                for (int i = 0; i < oDrGroup.Length; i++)
                {
                    int.TryParse(oDrGroup[i]["OBJECT_ID"].ToString(), out iObjectId);
                    // The row's type text is turned into its numeric id so it can be compared with
                    // the WrenchObjects values.
                    iObjectType = CSQLManager.GetObjectTypeId(oDrGroup[i]["OBJECT_TYPE"].ToString());
                    sSentTo = oDrGroup[i]["SENT_TO"].ToString();
                    // Only Lot and WaferMove rows run a details query; rows of other types add no
                    // new lookup.
                    if (iObjectType == (int)CEnumerator.WrenchObjects.Lot)
                    {
                        oUserMsgs = new List<string>();
                        oUserParams = new List<string>();
                        oUserParams.Add(iObjectId.ToString());
                        oUserParams.Add(sSentTo);
                        // The details query is given the object id and then the recipient, so it
                        // returns details for that recipient only.
                        oUserMsgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.LotMgmt, CEnumerator.LotQueries.GetAlertDetails, oUserParams));
                        oDs = new DataSet();
                        oDs = oWFMgr.GetData(oUserMsgs, false);
                    }
                    else if (iObjectType == (int)CEnumerator.WrenchObjects.WaferMove)
                    {
                        oUserMsgs = new List<string>();
                        oUserParams = new List<string>();
                        oUserParams.Add(iObjectId.ToString());
                        oUserParams.Add(sSentTo);
                        oUserMsgs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WaferMovement, CEnumerator.WaferMovementQueries.GetAlertDetails, oUserParams));
                        oDs = new DataSet();
                        oDs = oWFMgr.GetData(oUserMsgs, false);
                    }

                    // Merging happens only when the lookup returned at least one row.
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        try
                        {
                            // The first merge into the empty dtReinitiate copies the result's
                            // columns and rows, and later merges append rows to them. Any merge
                            // error is swallowed and the loop continues.
                            dtReinitiate.Merge(oDs.Tables[0]);
                        }
                        catch
                        { }
                        // "Sl No" must come from the details query's columns, since dtReinitiate
                        // starts with none. Row i gets the number i + 1, so the first group row
                        // gets 1.
                        dtReinitiate.Rows[i]["Sl No"] = (i + 1);
                    }
                }
                //Generate table 
                if (dtReinitiate != null && dtReinitiate.Rows.Count > 0)
                {
                    sHtmlTable = oTools.CreateHTMLTable(dtReinitiate, true);
                }
                // Replaces every "<<Table>>" in the text, so the marker should appear only once.
                sMessage = sMessage.Replace("<<Table>>", sHtmlTable);
                //Required for the Outlook alignment
                sMessage = string.Concat("<pre style='font-size: 11pt;font-style: normal;font-family: Calibri;'>", sMessage, "</pre>");
                eReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oparams = new List<string>();
                oparams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkFlowMgmt, (int)CEnumerator.WorkFlowMessages.WorkFlowExceptionCaught, oparams, (int)CEnumerator.MessageDispOption.DisplayMessageBox));
            }
            finally
            {
                //Clean Up
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oDiag = null;
                oWFMgr = null;
                oUserParams = null;
                oTools = null;
                dtReinitiate = null;
            }

            return eReturn;
        }
        #endregion WorkFlow

        #region Schema

        /// <summary>
        /// Builds four empty input tables (INPUT_MAIN, INPUT_RESOURCES, INPUT_ROBOS and
        /// INPUT_MAIL), each with a PROCESS_ID column that links its rows to the main row. Only
        /// INPUT_MAIN gets a primary key, so only there is PROCESS_ID unique. As in
        /// GetSchemaWFRunStageResources, errors reach the caller and finally still logs Leave.
        /// </summary>
        private DataSet GetSchemaAssign()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            //Create Schema
            DataSet dsSchema = new DataSet();
            DataTable oDataTable = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                CTools oTool = new CTools(ref moBaton);

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                oTool.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbInt, true, true);
                oTool.AddInputDataColumn(ref oDataTable, "WF_ID", CEnumerator.DBManager.DataTypes.dbInt, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.dbInt, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.dbInt, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "TASK_FOR_NEXT_STAGE", CEnumerator.DBManager.DataTypes.dbString, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "TASK_FOR_NEXT_STAGE_CC_USER", CEnumerator.DBManager.DataTypes.dbString, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "APPROVAL_OF_STAGE", CEnumerator.DBManager.DataTypes.dbInt, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "ROUTING_COMMENTS", CEnumerator.DBManager.DataTypes.dbString, false, false);
                // MAIL_REQUIRED is the only column given an extra "1" argument to
                // AddInputDataColumn.
                oTool.AddInputDataColumn(ref oDataTable, "MAIL_REQUIRED", CEnumerator.DBManager.DataTypes.dbInt, true, false, "1");
                dsSchema.Tables.Add(oDataTable);

                // Each table reuses oDataTable, which works only because the previous table was
                // already added to dsSchema.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_RESOURCES";
                oTool.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbInt, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.dbString, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "STAGE_ID", CEnumerator.DBManager.DataTypes.dbInt, false, false);
                oTool.AddInputDataColumn(ref oDataTable, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.dbInt, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "SEQUENCE", CEnumerator.DBManager.DataTypes.dbInt, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "PLAN_DATE", CEnumerator.DBManager.DataTypes.dbDateTime, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "LOCK_SEQUENCE", CEnumerator.DBManager.DataTypes.dbInt, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "EXTERNAL_OPERATION_ID", CEnumerator.DBManager.DataTypes.dbInt, true, false);
                dsSchema.Tables.Add(oDataTable);

                // INPUT_ROBOS holds ROBOS_ID, PARAM_ID and PARAM_VAL entries for each PROCESS_ID.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_ROBOS";
                oTool.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbInt, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "ROBOS_ID", CEnumerator.DBManager.DataTypes.dbInt, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "PARAM_ID", CEnumerator.DBManager.DataTypes.dbInt, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "PARAM_VAL", CEnumerator.DBManager.DataTypes.dbString, true, false);
                dsSchema.Tables.Add(oDataTable);

                // INPUT_MAIL holds subject and content text, again keyed by PROCESS_ID.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIL";
                oTool.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dbInt, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "MAIL_SUBJECT", CEnumerator.DBManager.DataTypes.dbString, true, false);
                oTool.AddInputDataColumn(ref oDataTable, "MAIL_CONTENT", CEnumerator.DBManager.DataTypes.dbString, true, false);
                dsSchema.Tables.Add(oDataTable);

                //Primary Key
                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Clearing the locals does not affect dsSchema, which still holds every table and
                // is returned.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oDataTable = null;
                oDiag = null;
            }

            return dsSchema;
        }
        #endregion
    }
}
