/*
 * Closes one routing step of a workflow run, using the first row of the INPUT_MAIN table. It reads
 * the run, routing and sub-routing ids, looks up the stage's approval mode, and stores or reuses a
 * comment text. It then builds a list of SQL statements that marks the routing closed, may
 * re-notify the next receiver of a sequence under automatic approval, and ends with a statement
 * keyed on the routing id. The statements are gathered first and passed together to one ExecuteSQL
 * call; only the comment insert runs earlier, on its own. Failures add a message to
 * moBaton.Messages and return Failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_Radar;
using System.Net.Mail;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region Close Routes
        /// <summary>
        /// Needs INPUT_MAIN with at least one row and the columns RUN_ID, ROUTING_ID,
        /// ROUTING_SUB_ID, ROUTING_COMMENTS and RESPONSE_ID. A missing column throws, and the catch
        /// below turns that into Failed. Success is returned only when the final batched ExecuteSQL
        /// reports it.
        /// </summary>
        private CEnumerator.ReturnCode ProcessCloseRoute(DataSet oDsInput)
        {
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.Failed;

            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

            DataSet oDS;
            DataSet oDSTempComm;
            List<string> soSQLQuery = new List<string>(), soTemp;
            List<string> soParams = null;

            // -1 marks a value not yet read. The TryParse calls below overwrite the three ids with
            // 0 when their text is not an integer.
            int nRunID = -1, nRoutingID = -1, nApprovalOfStage = -1, nRoutingSubID = -1;
            int nRoutingSubtype = -1;
            string lsSetclause = string.Empty;
            string sCurrentDateTime = String.Empty;
            int nCommentsId = -1, liCommId = -1;

            CUtility oCUtility = new CUtility(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcedureStart);

                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    // The throw lands in this method's own catch, which wraps the text in
                    // BIZ_LOGIC message 1.
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2, null, 1)));
                }

                // An empty or non-numeric RUN_ID yields 0, not -1, and processing continues with
                // that 0.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out nRunID);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out nRoutingID);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_SUB_ID"].ToString(), out nRoutingSubID);

                oDS = null;
                CSQLManager.MakeParm(ref oDS, "RUN_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nRunID.ToString());
                CSQLManager.MakeParm(ref oDS, "ROUTING_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nRoutingID.ToString());
                // The approval mode is read by RUN_ID and ROUTING_ID only. When the lookup fails,
                // the method returns before anything is written, and the finally block still logs
                // ProcedureEnd.
                if (oDBManager.GetFieldValue("WF_RUN_STAGE_STATUS", "APPROVAL_OF_STAGE", ref nApprovalOfStage, oDS) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 138, null));
                    return CEnumerator.ReturnCode.Failed;
                }

                soSQLQuery = new List<string>();
                // One timestamp is shared by OPERATION_ON, LAST_EDITED_ON and CLOSED_ON, so all
                // three carry the same time.
                sCurrentDateTime = oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, true);

                #region SAVE TEXT COMMENTS IN DB AND GET TEXT ID
                nCommentsId = -1;
                // With blank comments, nCommentsId stays -1 and RECEIVERS_COMMENTS_ID is left out
                // of the SET clause.
                if (!String.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString()))
                {
                    // A positive id supplied by the caller is reused as is. Int32.Parse throws on
                    // non-numeric text, which ends in the catch.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID") &&
                        !String.IsNullOrEmpty(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString()) &&
                        Int32.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString()) > 0)
                    {
                        nCommentsId = Int32.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"].ToString());
                    }
                    else
                    {
                        oDSTempComm = new DataSet();
                        soParams = new List<string>();
                        // Query 175 takes the text length, then the text with single quotes
                        // doubled, because the text is placed inside the query string. For
                        // example, "it's" gives "4" and "it''s"; the length is of the unescaped
                        // text.
                        soParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString().Length.ToString());
                        soParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString().Replace("'", "''"));

                        // Looks for an existing content row for this text; the first row's
                        // MESSAGE_CONTENT_ID is reused.
                        oDSTempComm = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 175, soParams), false);

                        if (oDSTempComm != null && oDSTempComm.Tables.Count > 0 && oDSTempComm.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(oDSTempComm.Tables[0].Rows[0]["MESSAGE_CONTENT_ID"].ToString(), out nCommentsId);
                        }
                        else
                        {
                            // No match, so a new id is taken and the row is inserted at once,
                            // outside the batch, linked to the run through OBJECT_ID and
                            // OBJECT_TYPE.
                            liCommId = GetNextId(CEnumerator.Workflow.Identifiers.WF_MESSAGE_CONTENT_MASTER);

                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, "MESSAGE_CONTENT_ID", CEnumerator.DBManager.DataTypes.NUMERIC, liCommId.ToString());
                            CSQLManager.MakeParm(ref oDS, "MESSAGE_CONTENT", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS"].ToString());
                            CSQLManager.MakeParm(ref oDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nRunID.ToString());
                            CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.Objects.WORKFLOW_RUN).ToString());

                            if (oDBManager.ExecuteSQL(CSQLManager.GetSQL("MESSAGE_CONTENT_MASTER", oDS)) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 26, null));
                                return CEnumerator.ReturnCode.Failed;
                            }
                            nCommentsId = liCommId;

                            // Follow-up processing is requested only for a newly inserted content
                            // row, not for reused ones.
                            oCUtility.ScheduledProcessRequest(liCommId, CEnumerator.Objects.WF_MESSAGE_CONTENT_MASTER,
                                (int)CEnumerator.SchdProcessPriority.ModerateImmediate, 0);
                        }

                        if (nCommentsId > 0)
                        {
                            // Writes the id back into the caller's INPUT_MAIN row. A later call
                            // with the same DataSet then takes the reuse branch above instead of
                            // inserting again, and AcceptChanges marks the row unchanged.
                            if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ROUTING_COMMENTS_ID"))
                            {
                                oDsInput.Tables["INPUT_MAIN"].Columns.Add("ROUTING_COMMENTS_ID", typeof(int));
                            }
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROUTING_COMMENTS_ID"] = nCommentsId;
                            oDsInput.AcceptChanges();
                        }
                    }
                }


                #endregion

                oDS = null;
                lsSetclause = string.Empty;

                // The closing SET clause records operation Workflow_CLOSE and status NOTIFIED,
                // stamped with the login name and the shared time.
                CSQLManager.MakeParm(ref oDS, "OPERATION_ID", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.SqlExpressions.Workflow_CLOSE).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDS, "OPERATION_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCurrentDateTime, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDS, "STATUS", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.Workflow.RunRoutingStatus.NOTIFIED).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                if (nCommentsId != -1)
                {
                    CSQLManager.MakeParm(ref oDS, "RECEIVERS_COMMENTS_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nCommentsId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                }
                // The Length check skips DBNull or empty values before the cast. The cast needs
                // the column to hold a boxed Int32; any other type throws InvalidCastException
                // into the catch.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_ID"].ToString().Length > 0 && (int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_ID"] > 0)
                {
                    CSQLManager.MakeParm(ref oDS, "RESPONSE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                }
                CSQLManager.MakeParm(ref oDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCurrentDateTime, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDS, "WF_OPERATION_ID", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.SqlExpressions.Workflow_CLOSE).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDS, "CLOSED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCurrentDateTime, CEnumerator.DBManager.DBOperators.EQUALTO);
                lsSetclause = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);

                // Query 1004 takes the SET clause, run id, routing id and sub-routing id, in that
                // order.
                soTemp = new List<string>();
                soTemp.Add(lsSetclause);
                soTemp.Add(nRunID.ToString());
                soTemp.Add(nRoutingID.ToString());
                soTemp.Add(nRoutingSubID.ToString());
                soSQLQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 1004, soTemp));

                // Only stages with automatic approval look at the routing subtype stored in the
                // routing history for this sub-routing.
                if (nApprovalOfStage == (int)CEnumerator.Workflow.Partitioning.WF_AUTO_APPR)
                {
                    oDS = null;
                    CSQLManager.MakeParm(ref oDS, "RUN_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nRunID.ToString());
                    CSQLManager.MakeParm(ref oDS, "ROUTING_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nRoutingID.ToString());
                    CSQLManager.MakeParm(ref oDS, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nRoutingSubID.ToString());
                    // This new CDBManager replaces the earlier one, and the batch at the end runs
                    // on it.
                    oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                    if (oDBManager.GetFieldValue("WF_RUN_ROUTING_HISTORY", "ROUTE_SUB_TYPE", ref nRoutingSubtype, oDS) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 139, null));
                        return CEnumerator.ReturnCode.Failed;
                    }
                    // For a sequential routing whose user is not in the last sequence, two more
                    // statements are queued. Any other subtype, or the last user in a sequence,
                    // adds nothing here.
                    if (nRoutingSubtype == (int)CEnumerator.Workflow.RoutingSubType.RS_SEQUENCE && !IsUserInLastSequence(nRunID, nRoutingID, nRoutingSubID))
                    {
                        oDS = null;
                        lsSetclause = string.Empty;

                        CSQLManager.MakeParm(ref oDS, "OPERATION_ID", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.SqlExpressions.Workflow_NOTIFY).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDS, "OPERATION_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCurrentDateTime, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDS, "STATUS", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.Workflow.RunRoutingStatus.PENDING).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, sCurrentDateTime, CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);

                        lsSetclause = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);

                        // Query 1012 takes the subtype before the sub-routing id, unlike 1004, and
                        // sets status PENDING with operation Workflow_NOTIFY.
                        soTemp = new List<string>();
                        soTemp.Add(lsSetclause);
                        soTemp.Add(nRunID.ToString());
                        soTemp.Add(nRoutingID.ToString());
                        soTemp.Add(nRoutingSubtype.ToString());
                        soTemp.Add(nRoutingSubID.ToString());
                        soSQLQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 1012, soTemp));

                        // Query 1031 takes run, routing and subtype, without the sub-routing id.
                        soTemp = new List<string>();
                        soTemp.Add(nRunID.ToString());
                        soTemp.Add(nRoutingID.ToString());
                        soTemp.Add(nRoutingSubtype.ToString());
                        soSQLQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 1031, soTemp));
                    }
                }
                // Appended last on every path that reaches it, keyed only on the routing id.
                soTemp = new List<string>();
                soTemp.Add(nRoutingID.ToString());
                soSQLQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_LOGIC, 1021, soTemp));

                // All queued statements go in one call, and its return code becomes the method's
                // result.
                retCode = oDBManager.ExecuteSQL(soSQLQuery);

            }
            catch (Exception ex)
            {
                // Covers the NucleusException thrown above as well as missing-column, parse and
                // cast errors, passing ex.Message into message 1.
                List<string> sMessageParams = new List<string>();
                sMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 1, sMessageParams));
                retCode = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                // Runs on every exit, early returns included, pairing the ProcedureStart call.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ProcedureEnd);

                soParams = null;
                oDBManager = null;
                // This only clears the local reference; the caller's DataSet keeps the
                // ROUTING_COMMENTS_ID written above.
                oDsInput = null;
                oDS = null;
                soTemp = null;
                oDiagnostics = null;
                oTools = null;
                soSQLQuery = null;
            }

            return retCode;

        }
        #endregion
    }
}
