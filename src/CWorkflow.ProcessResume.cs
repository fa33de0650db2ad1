/*
 * Records hold, resume, acknowledge and regret actions on a workflow run's routing step. Each
 * action builds SQL update statements and runs them as one batch through CDBManager.ExecuteSQL.
 * Each method reads RUN_ID, ROUTING_ID and ROUTING_SUB_ID from the first row of the INPUT_MAIN
 * table, turns column values into SET clauses with CSQLManager.MakeParm and GetSetStatement, and
 * fills numbered BIZLOGIC_WF SQL templates. Hold and resume work as a pair: hold stamps HELD_ON
 * and appends a "Held From" entry to HELD_DETAILS, and resume reads HELD_ON back to add the
 * elapsed minutes to HOLD_DURATION. State shared between the methods comes only through moBaton:
 * the login name, the client time zone and the Messages list where errors are reported.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region "Process Functions"
        /// <summary>
        /// Marks a routing step as held. It reads the step's existing HELD_DETAILS first so the new
        /// entry can be appended, then batches three statements: a run/routing-level hold flag
        /// update, a history update for the sub step, and a WF_RUN_HELD statement that records when
        /// the hold started.
        /// </summary>
        private CEnumerator.ReturnCode ProcessHold(DataSet oDsInput)
        {
            // The diagnostics object is started at the top of the try and ended in finally, so
            // every exit path, including a thrown exception, closes the trace.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager;
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.Failure;
            DataSet oParmDs;
            List<string> sMessageParms = null;
            List<string> oSqlCollection;
            List<string> oStringCollection;
            string sQuery = string.Empty;
            string sHeldDetails = string.Empty;
            string sHeldOn = string.Empty;
            string sHeldFor = string.Empty;
            // These -1 defaults do not survive parsing: int.TryParse writes 0 to its out argument
            // when the text is not a valid integer, so a missing or non-numeric id becomes 0.
            int nRun_id = -1;
            int nRouting_Id = -1;
            int nRouting_sub_Id = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // The exception thrown here is caught by this method's own catch block, so bad
                // input is reported on moBaton.Messages and produces a Failure return rather than
                // escaping to the caller.
                if (oDsInput == null || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WF, 2));
                }
                // A DBNull column converts to an empty string, which parses as 0. For example, an
                // empty ROUTING_SUB_ID cell yields nRouting_sub_Id = 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out nRun_id);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out nRouting_Id);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out nRouting_sub_Id);
                // The routing comment becomes the hold reason that follows "for" in the appended
                // HELD_DETAILS text.
                sHeldFor = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString();
                // One timestamp is taken and reused for HELD_DATE, HELD_ON, LAST_EDITED_ON and
                // HELD_FROM, so every row written by this batch carries the same hold start time.
                sHeldOn = new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.Seconds, true);

                // get the held details from the run routing history table so that we can append them.
                oParmDs = null;
                // These three equality parameters act as the filter that picks out a single
                // history row for the run, routing and sub step.
                CSQLManager.MakeParm(ref oParmDs, "RUN_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nRun_id.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "ROUTING_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nRouting_Id.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nRouting_sub_Id.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                oCDBManager = new CDBManager(ref moBaton);
                // The value stored in nReturn here is replaced by the ExecuteSQL result at the
                // end, so only the batch outcome is returned. If no row matches, sHeldDetails
                // keeps its empty default and the new entry starts the text.
                nReturn = oCDBManager.GetFieldValue<string>(" WF_RUN_ROUTING_HISTORY", "HELD_DETAILS", ref sHeldDetails, oParmDs);
                // Resetting to null makes the following MakeParm calls build a fresh parameter set
                // instead of adding to the filter parameters above.
                oParmDs = null;

                // Update the details
                CSQLManager.MakeParm(ref oParmDs, "IS_HELD", CEnumerator.DBManager.DataTypes.NUMERIC, "1", CEnumerator.DBManager.DBOperators.EQUAL);
                // The hold is attributed to the logged-in user from moBaton, and the same name is
                // used for LAST_EDITED_BY below.
                CSQLManager.MakeParm(ref oParmDs, "HELD_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "HELD_DATE", CEnumerator.DBManager.DataTypes.DATETIME, sHeldOn, CEnumerator.DBManager.DBOperators.EQUAL);
                // GetSetStatement receives the client time zone along with the parameters. The
                // resulting SET clause is the first value passed into the SQL template.
                sQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDs);
                oSqlCollection = new List<string>();
                oSqlCollection.Add(sQuery);
                // Template 1003 is filled in this order: SET clause, run id, routing id. No sub id
                // is passed, so the order must stay aligned with the template's placeholders.
                oSqlCollection.Add(nRun_id.ToString());
                oSqlCollection.Add(nRouting_Id.ToString());
                oStringCollection = new List<string>();
                oStringCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WF, 1003, oSqlCollection));

                oParmDs = null;
                CSQLManager.MakeParm(ref oParmDs, "HELD_ON", CEnumerator.DBManager.DataTypes.DATETIME, sHeldOn, CEnumerator.DBManager.DBOperators.EQUAL);
                // The new entry is appended to the existing text. For example, existing "A", hold
                // time T1 and comment "waiting" give "A Held From : T1 for waiting".
                CSQLManager.MakeParm(ref oParmDs, "HELD_DETAILS", CEnumerator.DBManager.DataTypes.VARCHAR, sHeldDetails + " Held From : " + sHeldOn + " for " + sHeldFor, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sHeldOn, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                // Update the history
                sQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDs);
                oSqlCollection = new List<string>();
                oSqlCollection.Add(sQuery);
                oSqlCollection.Add(nRun_id.ToString());
                oSqlCollection.Add(nRouting_Id.ToString());
                // Template 1004 takes the same first three values as 1003 plus the routing sub id.
                // The other three methods in this file use it with the same argument order.
                oSqlCollection.Add(nRouting_sub_Id.ToString());
                oStringCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WF, 1004, oSqlCollection));

                // Update the RuN HELD
                oParmDs = null;
                CSQLManager.MakeParm(ref oParmDs, "IS_HELD", CEnumerator.DBManager.DataTypes.NUMERIC, "1", CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "HELD_ON", CEnumerator.DBManager.DataTypes.DATETIME, sHeldOn, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "HELD_DETAILS", CEnumerator.DBManager.DataTypes.VARCHAR, sHeldDetails + " Held From : " + sHeldOn + " for " + sHeldFor, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sHeldOn, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);                
                sQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDs);
                oSqlCollection = new List<string>();

                oParmDs = null;
                // This parameter set carries routing id, routing sub id and the hold start time.
                // It feeds the WF_RUN_HELD statement that ProcessResume later pairs with a HELD_TO
                // value.
                CSQLManager.MakeParm(ref oParmDs, "ROUTING_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nRouting_Id.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nRouting_sub_Id.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "HELD_FROM", CEnumerator.DBManager.DataTypes.DATETIME, sHeldOn, CEnumerator.DBManager.DBOperators.EQUAL);
                // This GetSQL overload takes a table name and a parameter set rather than a
                // template number.
                oStringCollection.Add(CSQLManager.GetSQL("WF_RUN_HELD", oParmDs));

                // All three statements go to the database in one call, in the order they were
                // added: the 1003 update, the 1004 history update, then the WF_RUN_HELD statement.
                nReturn = oCDBManager.ExecuteSQL( oStringCollection);

            }
            catch (Exception ex)
            {
                // The exception text is wrapped in BIZLOGIC_WF message 1 and queued on moBaton as
                // an error, so callers must check moBaton.Messages to learn why Failure was
                // returned.
                sMessageParms = new List<string>();
                sMessageParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WF, 1, sMessageParms, (int)CEnumerator.MessageType.Error));
                nReturn = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // The trace is ended here on both the success and the failure paths. The local
                // references are then cleared.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                sMessageParms = null;
                oCDBManager = null;
                oDsInput = null;
                oParmDs = null;
                oSqlCollection = null;
                oStringCollection = null;
                oDiagnostics = null;
            }
            return nReturn;
        }
        /// <summary>
        /// Ends a hold on a routing step. It reads HELD_ON, HOLD_DURATION and HELD_DETAILS for the
        /// step, adds the minutes elapsed since HELD_ON to the stored duration, and batches three
        /// statements: clear the hold flags, update history with the new duration and details, and
        /// write HELD_TO.
        /// </summary>
        private CEnumerator.ReturnCode ProcessResume(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager;
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.Failure;
            DataSet oParmDs, oReader;
            List<string> sMessageParms = null;
            List<string> oSqlCollection;
            List<string> oStringCollection;
            string sQuery = string.Empty;
            string sHeldDetails = string.Empty;
            string sHeldOn = string.Empty;
            string sHeldFor = string.Empty;
            string sHeldTo = string.Empty;
            decimal dHoldDuration = 0;
            int nRun_id = -1;
            int nRouting_Id = -1;
            int nRouting_sub_Id = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oDsInput == null || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WF, 2));
                }
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out nRun_id);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out nRouting_Id);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out nRouting_sub_Id);
                sHeldFor = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString();
                // The second argument is false here but true in ProcessHold. The returned string
                // is later parsed by Convert.ToDateTime, so its format must be one that
                // Convert.ToDateTime can read.
                sHeldTo = new CTools(ref moBaton).GetDate(CEnumerator.TimeAccuracy.Seconds, false);

                oSqlCollection = new List<string>();

                // Template 5 receives run id, routing id and sub id in that order, matching the
                // filter ProcessHold used to read HELD_DETAILS.
                oSqlCollection.Add(nRun_id.ToString());
                oSqlCollection.Add(nRouting_Id.ToString());
                oSqlCollection.Add(nRouting_sub_Id.ToString());
                oCDBManager = new CDBManager(ref moBaton);
                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WF, 5, oSqlCollection);
                // FilterFields narrows the query's selected columns to the three values this
                // method needs.
                sQuery = CSQLManager.FilterFields(sQuery, "HELD_ON, HOLD_DURATION, HELD_DETAILS");
                oReader = oCDBManager.GetData(sQuery, false);
                // When no row comes back, sHeldOn stays empty and dHoldDuration stays 0.
                if (oReader != null && oReader.Tables.Count > 0 && oReader.Tables[0].Rows.Count > 0)
                {
                    sHeldDetails = oReader.Tables[0].Rows[0]["HELD_DETAILS"].ToString();
                    sHeldOn = oReader.Tables[0].Rows[0]["HELD_ON"].ToString();
                    // A null or non-numeric HOLD_DURATION parses as 0, so the first resume starts
                    // the total from zero.
                    decimal.TryParse(oReader.Tables[0].Rows[0]["HOLD_DURATION"].ToString(), out dHoldDuration);
                }
                // TotalMinutes is fractional. For example, a stored 30 plus a hold lasting 90
                // seconds gives 31.5. An empty sHeldOn makes Convert.ToDateTime throw, which lands
                // in the catch block and returns Failure before anything is written.
                dHoldDuration = dHoldDuration + (decimal)(Convert.ToDateTime(sHeldTo) - Convert.ToDateTime(sHeldOn)).TotalMinutes;
                oParmDs = null;
                // These values undo ProcessHold's 1003 update: IS_HELD goes back to 0, and HELD_BY
                // and HELD_DATE are passed as empty strings.
                CSQLManager.MakeParm(ref oParmDs, "IS_HELD", CEnumerator.DBManager.DataTypes.NUMERIC, "0", CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "HELD_BY", CEnumerator.DBManager.DataTypes.VARCHAR, "", CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "HELD_DATE", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.EQUAL);
                sQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDs);
                oSqlCollection = new List<string>();
                oSqlCollection.Add(sQuery);
                oSqlCollection.Add(nRun_id.ToString());
                oSqlCollection.Add(nRouting_Id.ToString());

                oStringCollection = new List<string>();
                // The same run/routing-level template that ProcessHold used to set the hold flags
                // is used here to clear them.
                oStringCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WF, 1003, oSqlCollection));

                oParmDs = null;
                // The accumulated duration in minutes is written back, so repeated hold and resume
                // cycles keep adding to one total.
                CSQLManager.MakeParm(ref oParmDs, "HOLD_DURATION", CEnumerator.DBManager.DataTypes.DECIMAL, dHoldDuration.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // The end time completes the entry that hold started. For example, "A Held From :
                // T1 for waiting" becomes "A Held From : T1 for waiting To : T2".
                CSQLManager.MakeParm(ref oParmDs, "HELD_DETAILS", CEnumerator.DBManager.DataTypes.VARCHAR, sHeldDetails + " To : " + sHeldTo, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sHeldTo, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                // Update the history
                sQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDs);
                oSqlCollection = new List<string>();
                oSqlCollection.Add(sQuery);
                oSqlCollection.Add(nRun_id.ToString());
                oSqlCollection.Add(nRouting_Id.ToString());
                oSqlCollection.Add(nRouting_sub_Id.ToString());

                oStringCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WF, 1004, oSqlCollection));

                // Update the RuN HELD
                oParmDs = null;
                CSQLManager.MakeParm(ref oParmDs, "IS_HELD", CEnumerator.DBManager.DataTypes.NUMERIC, "0", CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "HOLD_DURATION", CEnumerator.DBManager.DataTypes.DECIMAL, dHoldDuration.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "HELD_DETAILS", CEnumerator.DBManager.DataTypes.VARCHAR, sHeldDetails + " To : " + sHeldTo, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sHeldTo, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                sQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDs);
                oSqlCollection = new List<string>();

                oParmDs = null;
                // Only HELD_TO goes into this SET clause. It carries the same timestamp used for
                // LAST_EDITED_ON above.
                CSQLManager.MakeParm(ref oParmDs, "HELD_TO", CEnumerator.DBManager.DataTypes.DATETIME, sHeldTo, CEnumerator.DBManager.DBOperators.EQUAL);
                sQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDs);
                oSqlCollection = new List<string>();
                oSqlCollection.Add(sQuery);
                oSqlCollection.Add(nRouting_Id.ToString());
                oSqlCollection.Add(nRouting_sub_Id.ToString());
                // Template 1007 receives the SET clause, routing id and sub id. These are the same
                // two keys that ProcessHold's WF_RUN_HELD statement used, with no run id.
                oStringCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WF, 1007, oSqlCollection));

                // The three statements run in one call, ordered as 1003, 1004, 1007.
                nReturn = oCDBManager.ExecuteSQL( oStringCollection);
            }
            catch (Exception ex)
            {
                sMessageParms = new List<string>();
                sMessageParms.Add(ex.Message);
                // As in the other methods, the error is reported through moBaton.Messages and the
                // result is Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WF, 1, sMessageParms, (int)CEnumerator.MessageType.Error));
                nReturn = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                sMessageParms = null;
                oDsInput = null;
                oParmDs = null;
                oSqlCollection = null;
                oStringCollection = null;
                oReader = null;
                oDiagnostics = null;
            }
            return nReturn;
        }
        /// <summary>
        /// Acknowledges a routing step in two statements. Template 1008 stamps the ACKNOWLEDGEMENT
        /// operation and COMPLETED status. Template 1004 then sets the given sub step's STATUS to
        /// NOTSTARTED.
        /// </summary>
        private CEnumerator.ReturnCode ProcessAcknowledge(DataSet oDsInput)
        {
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> sMessageParms = null;
            CTools oTools = new CTools(ref moBaton);
            int nRun_id = -1, nRouting_Id = -1, nRouting_sub_Id = -1;
            string sCurDateTime = string.Empty;
            string sQuery = string.Empty;
            DataSet oParmDs;
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            List<string> oSqlCollection;
            // The statement list is created before the try, so both statements added below go into
            // a single ExecuteSQL batch.
            List<string> oStringCollection = new List<string>(); 

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput == null || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WF, 2));
                }

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out nRun_id);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out nRouting_Id);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out nRouting_sub_Id);
                // One timestamp serves as both OPERATION_ON and LAST_EDITED_ON in both statements.
                sCurDateTime = oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, true);

                oParmDs = null;
                // The operation and status enum members are cast to int and written as their
                // numeric text.
                CSQLManager.MakeParm(ref oParmDs, "OPERATION_ID", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.Operations.ACKNOWLEDGEMENT).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "OPERATION_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCurDateTime, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "STATUS", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.RoutingStatus.COMPLETED).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCurDateTime, CEnumerator.DBManager.DBOperators.EQUAL);
                sQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDs);
                oSqlCollection = new List<string>();
                // Template 1008 takes five values in this order: SET clause, run id, routing id,
                // the COMPLETED status value and the login name. Unlike 1004, it receives no sub
                // id.
                oSqlCollection.Add(sQuery);
                oSqlCollection.Add(nRun_id.ToString());
                oSqlCollection.Add(nRouting_Id.ToString());
                oSqlCollection.Add(((int)CEnumerator.RoutingStatus.COMPLETED).ToString());
                oSqlCollection.Add(moBaton.msLoginName);
                oStringCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WF, 1008, oSqlCollection));

                oParmDs = null;
                // This second SET clause changes only status and edit stamps. It goes through
                // template 1004, so it is scoped to the specific routing sub id.
                CSQLManager.MakeParm(ref oParmDs, "STATUS", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.RoutingStatus.NOTSTARTED).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCurDateTime, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);

                sQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDs);
                oSqlCollection = new List<string>();
                oSqlCollection.Add(sQuery);
                oSqlCollection.Add(nRun_id.ToString());
                oSqlCollection.Add(nRouting_Id.ToString());
                oSqlCollection.Add(nRouting_sub_Id.ToString());
                oStringCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WF, 1004, oSqlCollection));

                // The 1008 statement runs before the 1004 statement because that is the order they
                // were added to the list.
                nReturn = oCDBManager.ExecuteSQL(oStringCollection);

            }
            catch (Exception ex)
            {
                sMessageParms = new List<string>();
                sMessageParms.Add(ex.Message);
                // Parse or database errors end up here as BIZLOGIC_WF message 1 with the exception
                // text, and the method returns Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WF, 1, sMessageParms, (int)CEnumerator.MessageType.Error));
                nReturn = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                sMessageParms = null;
                oCDBManager = null;
                oTools = null;
                oDsInput = null;
                oParmDs = null;
                oSqlCollection = null;
                oStringCollection = null;
                oDiagnostics = null;
            }

            return nReturn;
        }
        /// <summary>
        /// Records a regret on a routing sub step with a single 1004 history update. It stamps the
        /// REGRET operation, returns the step to OPEN status, and sets PERCENT_USER_COMPLETED to
        /// 100 with CLOSED_ON at the current time.
        /// </summary>
        private CEnumerator.ReturnCode ProcessRegret(DataSet oDsInput)
        {
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> sMessageParms = null;
            int nRun_id = -1, nRouting_Id = -1, nRouting_sub_Id = -1;
            string sCurDateTime = string.Empty;
            string sQuery = string.Empty;
            DataSet oParmDs;
            CTools oTools = new CTools(ref moBaton);
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            List<string> oSqlCollection;
            List<string> oStringCollection = new List<string>(); 

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if (oDsInput == null || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WF, 2));
                }

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out nRun_id);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out nRouting_Id);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out nRouting_sub_Id);
                // The same timestamp is used for OPERATION_ON, LAST_EDITED_ON and CLOSED_ON, so
                // all three columns match exactly.
                sCurDateTime = oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, true);

                oParmDs = null;
                CSQLManager.MakeParm(ref oParmDs, "OPERATION_ID", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.Operations.REGRET).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "OPERATION_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCurDateTime, CEnumerator.DBManager.DBOperators.EQUAL);
                // Status goes to OPEN here, while CLOSED_ON and a completion of "100" are set in
                // the same SET clause.
                CSQLManager.MakeParm(ref oParmDs, "STATUS", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.RoutingStatus.OPEN).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCurDateTime, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "PERCENT_USER_COMPLETED", CEnumerator.DBManager.DataTypes.NUMERIC, "100", CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oParmDs, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCurDateTime, CEnumerator.DBManager.DBOperators.EQUAL);


                sQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDs);
                oSqlCollection = new List<string>();
                oSqlCollection.Add(sQuery);
                oSqlCollection.Add(nRun_id.ToString());
                oSqlCollection.Add(nRouting_Id.ToString());
                oSqlCollection.Add(nRouting_sub_Id.ToString());
                // The argument order matches every other 1004 use in this file: SET clause, run
                // id, routing id, sub id.
                oStringCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WF, 1004, oSqlCollection));

                // The batch holds only one statement, so its success or failure is the whole
                // result.
                nReturn = oCDBManager.ExecuteSQL(oStringCollection);
            }
            catch (Exception ex)
            {
                sMessageParms = new List<string>();
                sMessageParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_WF, 1, sMessageParms, (int)CEnumerator.MessageType.Error));
                nReturn = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // The trace is ended even when the catch block has run, keeping the Start and End
                // calls paired.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                sMessageParms = null;
                oCDBManager = null;
                oTools = null;
                oDsInput = null;
                oParmDs = null;
                oSqlCollection = null;
                oStringCollection = null;
                oDiagnostics = null;
            }

            return nReturn;
        }
        #endregion
    }
}
