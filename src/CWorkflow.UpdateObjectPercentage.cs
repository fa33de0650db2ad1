/*
 * Reads an object's forward progress, prepares message text for interpretation, copies a workflow
 * run's recorded percentage onto the object it runs on, and changes a task's status. The methods
 * build their helpers (diagnostics, database manager, tools, work breakdown structure) around the
 * shared moBaton and report problems by adding messages to moBaton.Messages;
 * GetWFForwardedProgress also sets ProcessStatus there. UpdateObjectPercentage reads the run row
 * first and picks its write path from the stored object type: a task goes through the work
 * breakdown structure's ManageTask, while documents, processes, BOMs and other types get direct
 * UPDATE statements. GetWFForwardedProgress, UpdateObjectPercentage and UpdateTaskStatus share a
 * try/catch/finally shape in which the finally clears local references and a FunctionReturn label
 * returns the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;


namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// Returns null when the request or its property list is missing, or when the id or type is
        /// out of range. Otherwise it returns whatever the database manager gives back for the
        /// forward-progress query. The outcome is also written to moBaton.Messages.ProcessStatus,
        /// so callers should check that value as well as the response. An exception thrown after
        /// the response object is created returns that new DataResponse with FAILURE status.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetWFForwardedProgress(Wrench_DataContract.Utilities.DataRequest oWFDetailsRequest)
        {
            Wrench_Utilities.CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            var moMsgs = default(List<string>);
            var moParms = default(List<string>);
            var moWhere = default(Dictionary<string, string>);
            var moResponse = default(DataResponse);
            // -1 means not supplied; each stays -1 unless a matching property is found, and the
            // range check below then rejects the request.
            long lIFOId = -1;
            long lIFOType = -1;
            try
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.StartMethod);
                /*Validate Input*/
                if (object.Equals(oWFDetailsRequest, null) || oWFDetailsRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKFLOW, (int)Wrench_Shared.CEnumerator.WorkflowErrors.MSG_INPUT_VIOLATION, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.NO_MESSAGE, null);
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                    return moResponse;
                }

                // get the parameters
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.StartMethod);
                // Scans every property. The is string test skips null names before ToUpper makes
                // the match case-insensitive. A later duplicate overwrites an earlier one, and a
                // value is taken only when it passes the is long test.
                for (int liProp = 0, loopTo = oWFDetailsRequest.objectProperties.Count - 1; liProp <= loopTo; liProp++)
                {
                    if (oWFDetailsRequest.objectProperties[liProp].PROPERTY is string && oWFDetailsRequest.objectProperties[liProp].PROPERTY.ToUpper() == "OBJECT_ID" && oWFDetailsRequest.objectProperties[liProp].PROPERTY_VALUE is long)
                        lIFOId = oWFDetailsRequest.objectProperties[liProp].PROPERTY_VALUE;
                    if (oWFDetailsRequest.objectProperties[liProp].PROPERTY is string && oWFDetailsRequest.objectProperties[liProp].PROPERTY.ToUpper() == "OBJECT_TYPE" && oWFDetailsRequest.objectProperties[liProp].PROPERTY_VALUE is long)
                        lIFOType = oWFDetailsRequest.objectProperties[liProp].PROPERTY_VALUE;
                }
                // The request is rejected when the id is below 1 or the type is negative.
                if (lIFOId < (long)1 || lIFOType < (long)0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKFLOW, (int)Wrench_Shared.CEnumerator.WorkflowErrors.MSG_INPUT_VIOLATION, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.NO_MESSAGE, null);
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                    return moResponse;
                }

                moWhere = new Dictionary<string, string>();
                Wrench_Utilities.CDBManager moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                moResponse = new DataResponse();
                // The id comes first and the type code second, the parameter order handed to the
                // GET_WF_FORWARD_PROGRESS statement from the SQL bank.
                moParms = new List<string>();
                moParms.Add(lIFOId.ToString());
                // The numeric type is cast to the Objects enum and turned into the string
                // GetObjectTypeCode produces for it. The cast itself accepts any number, so
                // mapping an unknown value is left to GetObjectTypeCode.
                moParms.Add(Wrench_SQLBank.CSQLManager.GetObjectTypeCode((Wrench_Shared.CEnumerator.Objects)lIFOType, Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKFLOW));
                moWhere.Add("FORWARD_PROGRESS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKFLOW, (int)Wrench_Shared.CEnumerator.WorkflowSQLs.GET_WF_FORWARD_PROGRESS, moParms));
                // The dictionary pairs the FORWARD_PROGRESS key with the built statement, and
                // whatever GetData returns replaces the empty response created above.
                moResponse = moDBManager.GetData(moWhere);
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                // The goto leaves through the finally block first, so the EndMethod diagnostic is
                // written before moResponse is returned.
                goto FunctionReturn;
            }
            catch (Exception ex)
            {
                moMsgs = new List<string>();
                moMsgs.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKFLOW, (int)Wrench_Shared.CEnumerator.WorkflowErrors.MSG_GENERAL_ERROR, moMsgs, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.NO_MESSAGE, null);
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                goto FunctionReturn;
            }
            finally
            {
                // Runs on every exit, including the early returns for bad input, so EndMethod is
                // recorded on each path. moResponse is not cleared, so the return value is kept.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndMethod);
                moDiag = null;
                moMsgs = null;
                moParms = null;
                moWhere = null;
            }

            FunctionReturn:
            return moResponse;
        }

        /// <summary>
        /// Doubles each single quote and then trims, so the text can sit inside a quoted SQL
        /// literal: " it's " becomes "it''s".
        /// </summary>
        private string CompileSQL(string vsInput)
        {
            return vsInput.Replace("'", "''").Trim().ToString();
        }

        /// <summary>
        /// Escapes the content the same way CompileSQL does, maps the client object type name to a
        /// server object type, and lets MessageInterpreter rewrite the text in place. Returns the
        /// rewritten text on SUCCESS and a single space for any other return code.
        /// </summary>
        public string Interpreter(string sContent, int iObjectId, string sObjectType, int iRoutingId, int iRoutingSubId, int iServerId)
        {
            Wrench_Utilities.CDBManager moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            CUtility moWFTools = new CUtility(ref moBaton);
            string sInterPreted = string.Empty;
            string vsMessage = string.Empty;
            // A one-element array because MessageInterpreter takes the text by ref as an array and
            // leaves its result in element 0, which is read back on success.
            string[] vasInput = new string[1];
            int iServerType = -1;

            sContent = sContent.Replace("'", "''").Trim().ToString();
            vasInput[0] = sContent;
            iServerType = moWFTools.GetNucleusObjectAgainstClientObject(-1, sObjectType);

            if (moWFTools.MessageInterpreter(ref vasInput, iServerType, iObjectId, iServerId, iRoutingId, iRoutingSubId) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
            {
                sInterPreted = " ";
                moBaton.Messages.Add(vsMessage);
            }
            else
            {
                sInterPreted = vasInput[0];
            }

            return sInterPreted;
        }

        /// <summary>
        /// Copies the PERCENTAGE_PROGRESS stored on a workflow run onto the object the run belongs
        /// to. Returns NO_MESSAGE when the run row is missing, the task status lookup fails or the
        /// task input schema cannot be loaded. Returns FAILURE when an update fails or an exception
        /// is thrown, and SUCCESS otherwise, even when a branch decides to write nothing.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateObjectPercentage(int iRunId)
        {
            Wrench_Shared.CEnumerator.ReturnCode oReturn = Wrench_Shared.CEnumerator.ReturnCode.NO_MESSAGE;
            DataSet oDataset = null;
            DataRow oRow = null;
            DataSet oDS= null;
            DataSet oTaskDataset = null;
            Wrench_Utilities.CDBManager moDBManager;
            List<string> moWhere;
            Wrench_Utilities.CTools moTools;
            CWorkBreakdownStructure moWBS;
            DataTable oWBSATTRDT = new DataTable();
            int iObjectId = -1;
            decimal dPercentageProgress = default;
            string sUpdateQry = string.Empty;
            int iObjectType = -1;
            int iWBSStatus = -1;
            int iTaskRulesDefined = 0;
            string sTaskRulesQry = string.Empty;
            try
            {
                oWBSATTRDT.Columns.Add("TASK_ID", typeof(int));

                sUpdateQry = "SELECT OBJECT_ID,OBJECT_TYPE,PERCENTAGE_PROGRESS FROM WF_RUN WHERE RUN_ID = " + iRunId.ToString();
                oDataset = new DataSet();
                moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oDataset = moDBManager.GetData(sUpdateQry);
                // With no row for the run id, oReturn keeps its initial NO_MESSAGE.
                if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0)
                {
                    // TryParse sets its out value to 0 when parsing fails. A null column therefore
                    // gives an empty string and ends as 0, not the -1 or default set above.
                    int.TryParse(oDataset.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                    decimal.TryParse(oDataset.Tables[0].Rows[0]["PERCENTAGE_PROGRESS"].ToString(), out dPercentageProgress);
                    // The branches below compare this value with Objects members, so a stored
                    // value GetObjectTypeId cannot match any of them falls into the final else.
                    iObjectType = CSQLManager.GetObjectTypeId(oDataset.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                    moTools = new CTools(ref moBaton);
                    if (iObjectType == (int)Wrench_Shared.CEnumerator.Objects.WBS)
                    {
                        // Counts rules of type 0 or 1 on the task. When any exist, the run's
                        // percentage is not pushed to the task at all.
                        sTaskRulesQry = "SELECT COUNT(1) CNT FROM WBS_TASK_RULES WHERE TASK_ID = " + iObjectId.ToString() + " AND RULE_TYPE IN (0,1)";

                        oDataset = new DataSet();
                        moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                        oDataset = moDBManager.GetData(sTaskRulesQry);
                        if (oDataset != null && oDataset.Tables.Count > 0 && oDataset.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataset.Tables[0].Rows[0]["CNT"].ToString(), out iTaskRulesDefined);
                        }
                        if (iTaskRulesDefined == 0)
                        {
                            oDS = null;
                            // MakeParm builds a TASK_ID = id filter into oDS. GetFieldValue uses
                            // that filter to read STATUS from WBS_DETAILS into iWBSStatus.
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iObjectId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                            if (moDBManager.GetFieldValue("WBS_DETAILS", "STATUS", ref iWBSStatus, oDS) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WBS, (int)Wrench_Shared.CEnumerator.WBSMessages.MSG_TASK_NOT_FOUND, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.NO_MESSAGE, null);
                                // Returns NO_MESSAGE, not FAILURE, after recording the
                                // task-not-found message.
                                return oReturn;
                            }
                            // A task already COMPLETE is left untouched, so a run cannot change
                            // its percentage afterwards.
                            if (iWBSStatus != (int)Wrench_Shared.CEnumerator.Task.Status.COMPLETE)
                            {
                                moWBS = new CWorkBreakdownStructure(ref moBaton);
                                // Loads the dataset layout that ManageTask expects for an Update.
                                // On failure this method returns NO_MESSAGE without adding a
                                // message of its own.
                                if (moWBS.GetInputSchemaManageTask(Wrench_Shared.CEnumerator.Task.Operations.Update, ref oTaskDataset) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                                {
                                    return oReturn;
                                }

                                // The two flag columns are added only if the schema lacks them, so
                                // the row below can set them to 1 without a missing-column error
                                // from the DataRow indexer.
                                if (!oTaskDataset.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                {
                                    oTaskDataset.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                                }
                                if (!oTaskDataset.Tables["INPUT_MAIN"].Columns.Contains("SKIP_PERCENTAGE_VALIDATION"))
                                {
                                    oTaskDataset.Tables["INPUT_MAIN"].Columns.Add("SKIP_PERCENTAGE_VALIDATION", typeof(int));
                                }
                                // The main row and the details row both carry PROCESS_ID 1, the
                                // value they share within this single-task request.
                                oRow = oTaskDataset.Tables["INPUT_MAIN"].NewRow();
                                oRow["PROCESS_ID"] = 1;
                                oRow["TASK_ID"] = iObjectId;
                                oRow["SKIP_EDIT_SECURITY"] = 1;
                                oRow["SKIP_PERCENTAGE_VALIDATION"] = 1;
                                oTaskDataset.Tables["INPUT_MAIN"].Rows.Add(oRow);
                                // AcceptChanges marks the added rows Unchanged before ManageTask
                                // receives the dataset.
                                oTaskDataset.AcceptChanges();

                                oRow = oTaskDataset.Tables["INPUT_TASK_DETAILS"].NewRow();
                                oRow["PROCESS_ID"] = 1;
                                // The run's percentage is written as-is, so a 0% run sets the task
                                // to 0.
                                oRow["PERCENT_COMPLETED"] = dPercentageProgress;
                                oTaskDataset.Tables["INPUT_TASK_DETAILS"].Rows.Add(oRow);
                                oTaskDataset.AcceptChanges();
                                // Only a ManageTask failure turns into FAILURE; success falls
                                // through to SUCCESS below.
                                if (moWBS.ManageTask(ref oTaskDataset, Wrench_Shared.CEnumerator.Task.Operations.Update)!= Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                                {
                                    oReturn = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                                    return oReturn;
                                }
                            }
                        }


                    }
                    else if (iObjectType == (int)Wrench_Shared.CEnumerator.Objects.DOCUMENT)
                    {
                        moWhere = new List<string>();
                        // The document branch has no greater-than-zero check, so a 0% run sets
                        // both WBS_OBJECTS and DOC_INFO to 0. InvariantCulture writes 12.5 as 12.5
                        // even where the current culture would give 12,5, which keeps the SQL
                        // valid. The login name has its quotes doubled before it goes into the
                        // literal.
                        moWhere.Add("UPDATE WBS_OBJECTS SET PERCENTAGE_PROGRESS = " + dPercentageProgress.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + ", LAST_EDITED_BY = '" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "', LAST_EDITED_ON = '" + moTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.DETAILED, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.MM_DD_YYYY) + "' WHERE OBJECT_ID = " + iObjectId + " AND OBJECT_TYPE = " + iObjectType);
                        moWhere.Add("UPDATE DOC_INFO SET PERCENTAGE_COMPLETED_DOC = " + dPercentageProgress.ToString(System.Globalization.CultureInfo.InvariantCulture) + " WHERE IDOC_ID = " + iObjectId + "");
                        // Both statements go to ExecuteSQL in one list. Only a FAILURE return
                        // stops here; any other code is replaced by SUCCESS below.
                        oReturn = moDBManager.ExecuteSQL(moWhere);
                        if (oReturn == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                        {
                            return oReturn;
                        }
                    }
                    else if (iObjectType == (int)Wrench_Shared.CEnumerator.Objects.PROCESS)
                    {
                        // Process, BOM and other types skip the update when progress is 0 or
                        // negative, leaving the stored values as they are.
                        if (dPercentageProgress > decimal.Zero)
                        {
                            moWhere = new List<string>();
                            moWhere.Add("UPDATE WBS_OBJECTS SET PERCENTAGE_PROGRESS = " + dPercentageProgress.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + ", LAST_EDITED_BY = '" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "', LAST_EDITED_ON = '" + moTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.DETAILED, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.MM_DD_YYYY) + "' WHERE OBJECT_ID = " + iObjectId + " AND OBJECT_TYPE = " + iObjectType);
                            // Processes also get PART_MASTER.PERCENT_COMPLETED, keyed by PART_ID
                            // equal to the object id.
                            moWhere.Add("UPDATE PART_MASTER SET PERCENT_COMPLETED=" + dPercentageProgress.ToString(System.Globalization.CultureInfo.InvariantCulture) + " WHERE PART_ID=" + iObjectId + "");
                            oReturn = moDBManager.ExecuteSQL(moWhere);
                            if (oReturn == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                            {
                                return oReturn;
                            }
                        }
                    }
                    else if (iObjectType == (int)Wrench_Shared.CEnumerator.Objects.BOM)
                    {
                        if (dPercentageProgress > decimal.Zero)
                        {
                            moWhere = new List<string>();
                            moWhere.Add("UPDATE WBS_OBJECTS SET PERCENTAGE_PROGRESS = " + dPercentageProgress.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + ", LAST_EDITED_BY = '" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "', LAST_EDITED_ON = '" + moTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.DETAILED, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.MM_DD_YYYY) + "' WHERE OBJECT_ID = " + iObjectId + " AND OBJECT_TYPE = " + iObjectType);
                            // BOMs also get BOM_HDR.PERCENT_COMPLETED, keyed by BOM_ID equal to
                            // the object id.
                            moWhere.Add("UPDATE BOM_HDR SET PERCENT_COMPLETED=" + dPercentageProgress.ToString(System.Globalization.CultureInfo.InvariantCulture) + " WHERE BOM_ID=" + iObjectId + "");
                            oReturn = moDBManager.ExecuteSQL(moWhere);
                            if (oReturn == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                            {
                                return oReturn;
                            }
                        }
                    }
                    else
                    {
                        if (dPercentageProgress > decimal.Zero)
                        {
                            moWhere = new List<string>();
                            // Any other object type gets only its WBS_OBJECTS row, matched on both
                            // id and numeric type.
                            moWhere.Add("UPDATE WBS_OBJECTS SET PERCENTAGE_PROGRESS = " + dPercentageProgress.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + ", LAST_EDITED_BY = '" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "', LAST_EDITED_ON = '" + moTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.DETAILED, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.MM_DD_YYYY) + "' WHERE OBJECT_ID = " + iObjectId + " AND OBJECT_TYPE = " + iObjectType);
                            oReturn = moDBManager.ExecuteSQL(moWhere);
                            if (oReturn == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                            {
                                return oReturn;
                            }
                        }
                    }

                    // Reached whenever no branch failed, even if nothing was written. Examples are
                    // a task with rules, a completed task, or a 0% process run.
                    oReturn = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }

                // Leaves through the finally block, which clears the locals before oReturn is
                // returned.
                goto FunctionReturn;
            }
            catch (Exception ex)
            {
                // The raw exception message is added directly instead of going through the message
                // bank.
                moBaton.Messages.Add(ex.Message);
                oReturn = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                goto FunctionReturn;
            }
            finally
            {
                oDS = null;
                moWBS = null;
                oTaskDataset = null;
                oRow = null;
                oDataset = null;
                moDBManager = null;
                moWhere = null;
                oWBSATTRDT = null;
                moTools = null;
            }

            FunctionReturn:
            return oReturn;
        }

        /// <summary>
        /// Sets a WBS task's status with a single UPDATE. INPROGRESS and NOTSTARTED each build
        /// their own statement, and iWFTeamId is used only for INPROGRESS and only when it is above
        /// 0.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateTaskStatus(int iObjectId,Wrench_Shared.CEnumerator.Task.Status eTaskStatus, int iWFTeamId = 0)
        {
            Wrench_Shared.CEnumerator.ReturnCode oReturn = Wrench_Shared.CEnumerator.ReturnCode.NO_MESSAGE;
            CTools moTools;
            string sQry = string.Empty;
            string sWFTeam = string.Empty;
            try
            {

                if (eTaskStatus == Wrench_Shared.CEnumerator.Task.Status.INPROGRESS)
                {
                    if (iWFTeamId > 0)
                    {
                        // Team 7 appends ",WF_TEAM_ID =7" to the SET list; 0 or less leaves
                        // WF_TEAM_ID as it is.
                        sWFTeam = ",WF_TEAM_ID =" + iWFTeamId.ToString();
                    }
                    else
                    {
                        sWFTeam = "";
                    }
                    
                    // ISNULL keeps any existing actual start dates and fills only empty ones with
                    // GETDATE, so repeated calls keep the first recorded start.
                    sQry = "UPDATE WBS_DETAILS SET STATUS= " + (int)eTaskStatus +
                                " ,ACT_START_DATE_MANUAL=ISNULL(ACT_START_DATE_MANUAL,GETDATE()),ACT_START_DATE=ISNULL(ACT_START_DATE,GETDATE())"+
                                sWFTeam +
                                " WHERE  TASK_ID = " + iObjectId.ToString();
                }
                else if ( eTaskStatus == Wrench_Shared.CEnumerator.Task.Status.NOTSTARTED)
                {
                    moTools = new CTools(ref moBaton);
                    // Resets STATUS and PLAN_STATUS, stamps the editor and edit time, and clears
                    // all four actual date columns. The WHERE clause skips tasks at 100% (null is
                    // counted as 0) and tasks whose STATUS is 1. For those tasks the UPDATE
                    // touches no row.
                    sQry = "UPDATE WBS_DETAILS SET STATUS= " + (int)eTaskStatus +
                     " ,PLAN_STATUS= " + (int)eTaskStatus +                     
                     " ,LAST_EDITED_BY='" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "'" +
                     ",LAST_EDITED_ON='" + moTools.GetDate(CEnumerator.TimeAccuracy.DETAILED, false, CEnumerator.Utilities.CustomDateFormat.MM_DD_YYYY) + "' " +
                       ",ACT_START_DATE = NULL, ACT_START_DATE_MANUAL = NULL, ACT_FINISH_DATE = NULL,ACT_FINISH_DATE_MANUAL = NULL " +
                          " WHERE  TASK_ID = " + iObjectId.ToString()+" AND ISNULL(PERCENT_COMPLETED,0) <> 100 AND STATUS<>1";
                }
                CDBManager moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // Returns whatever ExecuteSQL reports for the statement; only an exception changes
                // it to FAILURE.
                oReturn = moDBManager.ExecuteSQL(sQry);

                goto FunctionReturn;
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
                oReturn = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                goto FunctionReturn;
            }
            finally
            {
                moTools = null;
            }

        FunctionReturn:
            return oReturn;

        }
    }
}
