using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_Utilities;

using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region private method definitions
        //FM_FOXPRO_119 - Resource Control Enhancement - Added a ref parm, RouteMessage, to get the Message in other function regardless of whether the mail is intimated or not ... 4 Jul 2011
        //FM_FOXPRO_120 - Resource Control Enhancement - Added an In parm, ActionType, to get the dynamic message based on the Action Type, which mention that something is routed to you for Action like Review or Approval ... 4 Jul 2011
        private void RoutingMessage(DataSet oDsInput, ref string RouteMessage, ref string ActionType)
        {
            // Builds the HTML notice telling a recipient an item was sent for ActionType (for
            // example Review or Approval) and returns it through RouteMessage. Reads OBJECT_COUNT,
            // OBJECT_TYPE, OBJECT_ID and OPERATION from row 0 of INPUT_MAIN, so that table needs
            // at least one row. There is no catch block, so database or data errors propagate to
            // the caller.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            string lsObjectNo = string.Empty;
            List<string> loSQLBuilder;
            List<string> loSQLAppender = new List<string>();
            DataSet loDsObject = new DataSet();
            DataSet loLoginNameDataSet = new DataSet();
            DataTable loWebLinkDT = new DataTable();
            CDBManager moDBManager;
            CUtility moUtility;
            int lniObjectCount = -1, lniObjectType = -1, lniObjectID = -1, lniOperation = -1;
            int lniRIGHT_TO_INTERNAL_COMMUNICATION = -1;
            int lniRIGHT_TO_EXTERNAL_COMMUNICATION = -1;
            int[] lnaObjectIds;
            string lsSenderName = string.Empty;
            string lsExternalWebLinkforSignOff = string.Empty; //FM_FOXPRO_218
            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                moDBManager = new CDBManager(ref moBaton);
                moUtility = new CUtility(ref moBaton);
                //FM_FOXPRO_221 - Resource Control Enhancement - Fetching sender's name after login ... 28 Sep 2011
                loLoginNameDataSet = new DataSet();
                // The sender's display name is looked up by the current login name and goes into
                // the closing "Regards" line of both message forms. If the lookup finds nothing,
                // the name may be left empty.
                CSQLManager.MakeParm(ref loLoginNameDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.StringType, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                //FM_FOXPRO_221 - Resource Control Enhancement - Fetching sender's name after login ... 28 Sep 2011
                moDBManager.GetFieldValue("USER_MSTR", "USER_NAME", ref lsSenderName, loLoginNameDataSet);

                // A full message naming the item is built only when exactly one object is routed;
                // for zero, several, or an OBJECT_COUNT that does not parse, RouteMessage is left
                // for the generic fallback below.
                if (Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_COUNT"].ToString(), out lniObjectCount) && (lniObjectCount == 1))
                {
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out lniObjectType);
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out lniObjectID);
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OPERATION"].ToString(), out lniOperation);

                    // Web links are fetched only for documents and tasks; any other object type
                    // skips the links and also gets no SQL below, so it ends in the generic
                    // message.
                    if ((lniObjectType == (int)CEnumerator.Objects.Document || lniObjectType == (int)CEnumerator.Objects.Task))
                    {
                        // Links are added only when the operation's web-link setting is read
                        // successfully; if the lookup fails the message still goes out, just
                        // without links.
                        if (moUtility.GetWebLinkSetting((CEnumerator.Workflow.Operations)lniOperation, ref lniRIGHT_TO_INTERNAL_COMMUNICATION, ref lniRIGHT_TO_EXTERNAL_COMMUNICATION) == CEnumerator.ReturnCode.Success)
                        {
                            lnaObjectIds = new int[] { lniObjectID };
                            // The link helper takes an array of ids, so the single object id is
                            // wrapped in a one-element array and only row 0 of the result is used.
                            if (moUtility.GenerateWebLink(lnaObjectIds, (CEnumerator.Objects)lniObjectType, ref loWebLinkDT) == CEnumerator.ReturnCode.Success)
                            {
                                if (loWebLinkDT != null && loWebLinkDT.Rows.Count > 0)
                                {
                                    // Each link is added on its own right, so the suffix can carry
                                    // the internal link, the external link, both, or neither. The
                                    // external part uses += so it lands after an internal link
                                    // when both are allowed.
                                    if (lniRIGHT_TO_INTERNAL_COMMUNICATION == (int)CEnumerator.YESNO.Yes)
                                    {
                                        lsExternalWebLinkforSignOff = "<br/>Internal Link- " + loWebLinkDT.Rows[0]["INTERNAL_ATOM_URL"];
                                    }

                                    if (lniRIGHT_TO_EXTERNAL_COMMUNICATION == (int)CEnumerator.YESNO.Yes)
                                    {
                                        lsExternalWebLinkforSignOff += "<br/>External Link- " + loWebLinkDT.Rows[0]["EXTERNAL_ATOM_URL"];
                                    }
                                }
                            }
                        }
                    }

                    loSQLBuilder = new List<string>();
                    //FM_FOXPRO_184 - begin
                    loSQLAppender = new List<string>();
                    loSQLAppender.Add(lniObjectID.ToString());
                    //FM_FOXPRO_184 - end
                    if (lniObjectType == (int)CEnumerator.Objects.Document)
                    {
                        // Both queries alias their display column to OBJECT_NO, so the row is read
                        // by one column name whatever the object type.
                        loSQLBuilder.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1, loSQLAppender), "DOC_NO AS OBJECT_NO"));
                    }
                    else if (lniObjectType == (int)CEnumerator.Objects.Task)
                    {
                        loSQLBuilder.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Task, 4, loSQLAppender), "TASK_NAME AS OBJECT_NO"));
                    }
                    // The count is exactly 1 only when the type was Document or Task; otherwise no
                    // query was added and no database call is made.
                    if (loSQLBuilder.Count == 1)
                    {
                        loDsObject = moDBManager.GetData(loSQLBuilder, false);
                        if (loDsObject != null && loDsObject.Tables.Count > 0 && loDsObject.Tables[0].Rows.Count > 0)
                        {
                            // Only the first row is used; if the object is not found, RouteMessage
                            // stays as the caller passed it.
                            lsObjectNo = loDsObject.Tables[0].Rows[0]["OBJECT_NO"].ToString();
                            //FM_FOXPRO_120 below variable ActionType is added so as to read different variation of the workflow status from the old hardcoded "Review/Approval", this means after this, ActionType would be either Review, Approval or Signoff. lsExternalWebLinkforSignOff is appended after the lettering.
                            RouteMessage = "Greetings,<br/><br/>'"
                                + lsObjectNo
                                + "' is sent to you for your " + ActionType + "." + lsExternalWebLinkforSignOff + "<br/><br/>Regards,<br/>" + lsSenderName; //FM_FOXPRO_119
                        }
                    }
                }
                //Below added for catching no document attached with update mail error
                //FM_FOXPRO_120 - Now ActionType is hopefully never going to be empty, as in many cases it was found to be empty, like in case of update naming documents e.g. and since it was empty the RouteMessage would never get evalauted and as such an empty record would get returned and an exception would occur. Hence to catch that exception, we have added the below if staement that if the RouteMessage is empty, then to return a generic information about the ... 4 Jul 2011
                if (RouteMessage.Length == 0)
                {
                    // The generic text is used whenever no specific message was built above, and
                    // also when the caller passed an empty RouteMessage. RouteMessage must not be
                    // null here, or Length throws.
                    RouteMessage = "Greetings,<br/><br/>An item is sent to you for your " + ActionType + ".<br/><br/>Regards,<br/>" + lsSenderName; //FM_FOXPRO_119 //FM_FOXPRO_243
                }
                //end     
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null;
                loSQLBuilder = null;
                loDsObject = null;
                loSQLAppender = null;
                loLoginNameDataSet = null;
                moDBManager = null;
            }
        }


        /// <summary>
        /// gets the workflow teams for the object type, or the given workflow team
        /// </summary>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetWorkflowTeams(int iObjectId, int iObjectType, int iWFTeamId, ref DataSet roDsWFTeams)
        {
            // On any exception the error text is added to the baton messages, Failure is returned
            // and roDsWFTeams is left unchanged.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failure;
            int lniSQLId = -1;
            int lniTask_IS_DOCUMENTTASK = -1;
            string lsSQLBuilder = string.Empty;
            List<string> loSQLAppender = new List<string>();
            CDBManager moDBManager = new CDBManager(ref moBaton);
            DataSet loDSParams = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A team id below 1 means list all teams for the object type. For a task, the
                // task's IS_DOCUMENTTASK flag picks between the two listing queries.
                if (iWFTeamId < 1)
                {
                    if (iObjectType == (int)CEnumerator.WorkFlowObjectType.Task)
                    {
                        // Stays -1 for non-task objects or when the flag lookup finds nothing.
                        // Since -1 is not compared as No, those cases fall through to the
                        // document-task listing.
                        lniTask_IS_DOCUMENTTASK = -1; //byDefault no document task
                        loDSParams = new DataSet();
                        CSQLManager.MakeParm(ref loDSParams, "TASK_ID", CEnumerator.DBManager.DataTypes.NumberType, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        moDBManager.GetFieldValue("WBS_DETAILS", "IS_DOCUMENTTASK", ref lniTask_IS_DOCUMENTTASK, loDSParams);
                    }
                    if (lniTask_IS_DOCUMENTTASK == (int)CEnumerator.YESNO.No)
                        lniSQLId = (int)CEnumerator.Workflow.Listing.GetWFTeamsByObject;
                    else
                        lniSQLId = (int)CEnumerator.Workflow.Listing.GetWFTeamsOnlyDocumentTask;
                }
                else
                {
                    // When a specific team is requested, the document-task listing is always used,
                    // whatever the object type.
                    lniSQLId = (int)CEnumerator.Workflow.Listing.GetWFTeamsOnlyDocumentTask;
                }

                loSQLAppender.Add(iObjectType.ToString());
                if (iWFTeamId < 1)
                {
                    // The pair of operator and value is spliced into the query as a comparison on
                    // the team id: "<> -1" matches every team, "= id" matches one. The order of
                    // appender entries must match the query's placeholders.
                    loSQLAppender.Add("<>");
                    loSQLAppender.Add("-1");
                }
                else
                {
                    loSQLAppender.Add("=");
                    loSQLAppender.Add(iWFTeamId.ToString());
                }
                lsSQLBuilder = CSQLManager.GetSQL(CEnumerator.Modules.Workflow, lniSQLId, loSQLAppender);

                roDsWFTeams = moDBManager.GetData(lsSQLBuilder, false);

                ReturnCode = CEnumerator.ReturnCode.Success;



            }
            catch (Exception ex) { moBaton.Messages.Add(ex.Message); }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null;
                moDBManager = null;
                loSQLAppender = null;
                loDSParams = null;
            }

            return ReturnCode;
        }

        //FM_FOXPRO_110 - Resource Control Enhancement - Added function IsMailRequiredForWFOperations ... 5 Jul 2011
        //The Old FOXPRO version trys to fetch for the WF Mail query, even if there is no WF Team defined, which was wrong, and it was also fetching the record for MailIntimate setting regardless it got the record or not, and if it did not get any record by defualt it broadcasted the mail, and this was wrongly done altogether.
        //function IsMailRequiredForWFOperations checks mail required or not for particular omni-object and wf operation  ... only if the WF Team is defined for the object and only if a record exists for Stage Master ...
        private int IsMailRequiredForWFOperations(int iRoutingID)
        {
            // Returns a YESNO value as an int. After an exception it returns whatever had been set
            // before the failure, often -1.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            DataSet loDSMailRequiredForOperations = null;
            DataSet loDSMailRequiredForOperations_2 = null;
            List<string> loSQLAppender = null;
            String lsSQLBuilder = string.Empty;
            int lnWFTeamId = -1;
            int lnStageId = -1;
            int lnMailIntimate = -1;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // A routing id of 0 or less skips all lookups and defaults to sending mail.
                if (iRoutingID > 0)
                {
                    loSQLAppender = new List<string>();
                    loSQLAppender.Add(iRoutingID.ToString());

                    lsSQLBuilder = CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 88, loSQLAppender);
                    loDBManager = new CDBManager(ref moBaton);
                    loDSMailRequiredForOperations = new DataSet(); //alias, Doc_Review_To_TL_3
                    loDSMailRequiredForOperations = loDBManager.GetData(lsSQLBuilder, false);
                    if (loDSMailRequiredForOperations != null && loDSMailRequiredForOperations.Tables.Count > 0 && loDSMailRequiredForOperations.Tables[0].Rows.Count > 0) //alias, Doc_Review_To_TL_3
                    {
                        // Unparsable or null team or stage ids stay -1 and are still passed to the
                        // stage query, which then finds no row.
                        int.TryParse(loDSMailRequiredForOperations.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out lnWFTeamId);
                        int.TryParse(loDSMailRequiredForOperations.Tables[0].Rows[0]["STAGE_ID"].ToString(), out lnStageId);
                        loSQLAppender = null;
                        loSQLAppender = new List<string>();
                        loSQLAppender.Add(lnWFTeamId.ToString());
                        loSQLAppender.Add(lnStageId.ToString());

                        lsSQLBuilder = CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 4, loSQLAppender);
                        lsSQLBuilder = CSQLManager.FilterFields(lsSQLBuilder, "DEF_MAIL_INTIMATE");
                        loDSMailRequiredForOperations_2 = loDBManager.GetData(lsSQLBuilder, false); //alias, Doc_Review_To_TL_5a
                        if (loDSMailRequiredForOperations_2 != null && loDSMailRequiredForOperations_2.Tables.Count > 0 && loDSMailRequiredForOperations_2.Tables[0].Rows.Count > 0) //alias, Doc_Review_To_TL_5a
                        {
                            // If the routing has a team but no stage row exists, lnMailIntimate
                            // stays -1, which is neither Yes nor No. Callers comparing against Yes
                            // treat this as no mail.
                            int.TryParse(loDSMailRequiredForOperations_2.Tables[0].Rows[0]["DEF_MAIL_INTIMATE"].ToString(), out lnMailIntimate);
                        }
                    }
                    else
                        lnMailIntimate = (int)CEnumerator.YESNO.Yes; //always intimate in no WFTeam
                }
                else
                    lnMailIntimate = (int)CEnumerator.YESNO.Yes; //always intimate in no WFTeam ... if RouteId is not Greator then 0, good fall back for safeguard

            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null;
                loSQLAppender = null;
                loDBManager = null;
                loDSMailRequiredForOperations = null;
                loDSMailRequiredForOperations_2 = null;
            }
            return lnMailIntimate;
        }

        #endregion private method definitions

        /// <summary>
        /// Builds the empty input DataSet that callers fill for routing messages. The flag
        /// arguments mark each column; column names must match the lists checked in
        /// ValidateDataWFRoutingMessages.
        /// </summary>
        public DataSet GetSchemaWFRoutingMessages()
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            DataSet loDsInput = new DataSet();
            DataTable loDataTable;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools moTools = new CTools(ref moBaton);
                //DataTable 1, INPUT_MAIN
                loDataTable = new DataTable();
                loDataTable.TableName = "INPUT_MAIN";
                moTools.AddInputDataColumn(ref loDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberType, false, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref loDataTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NumberType, false, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref loDataTable, "OPERATION", CEnumerator.DBManager.DataTypes.NumberType, true, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref loDataTable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.NumberType, true, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref loDataTable, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.NumberType, true, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref loDataTable, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.NumberType, true, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref loDataTable, "RESPONSE", CEnumerator.DBManager.DataTypes.NumberType, true, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref loDataTable, "MESSAGE", CEnumerator.DBManager.DataTypes.StringType, true, false, null, null, null, false, false, 0);
                loDsInput.Tables.Add(loDataTable);
                //DataTable 2, INPUT_OBJECTS
                loDataTable = new DataTable();
                loDataTable.TableName = "INPUT_OBJECTS";
                moTools.AddInputDataColumn(ref loDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberType, false, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref loDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NumberType, false, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref loDataTable, "ROUTING_ID", CEnumerator.DBManager.DataTypes.NumberType, true, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref loDataTable, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.NumberType, true, false, null, null, null, false, false, 0);
                moTools.AddInputDataColumn(ref loDataTable, "CURR_ROUTING_ID", CEnumerator.DBManager.DataTypes.NumberType, true, false, null, null, null, false, false, 0);
                loDsInput.Tables.Add(loDataTable);
                //Set primary key
                loDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDataTable = null;
                moDiag = null;
            }
            return loDsInput;
        }

        /// <summary>
        /// Succeeds only when both INPUT_MAIN and INPUT_OBJECTS pass validation. Both tables are
        /// always checked, so the messages from each are collected before returning.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataWFRoutingMessages(DataSet oDsInput)

        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failure;
            string lsTableName = string.Empty, lsColumns = string.Empty, lsKeyCols = string.Empty;
            List<CMessage> loMsgs = null;
            List<string> oParams = null;
            bool mainOK = false, objectOK = false;
            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                //Check for null dataset or blank dataset
                if (oDsInput != null)
                {
                    //Initialize Message Bank
                    loMsgs = new List<CMessage>();
                    //Check for 0 tables
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Messages.DataSetMissingWithoutTable, oParams, 1));
                        // This early return still runs the finally block, but loMsgs is empty at
                        // this point, so only the missing-table message is recorded.
                        return ReturnCode;
                    }
                    else
                    {

                        CTools moTools = new CTools(ref moBaton);
                        //INPUT_MAIN table check
                        lsTableName = CEnumerator.Tables.INPUT_MAIN.ToString();
                        // This column list includes MESSAGE and RESPONSE. Only PROCESS_ID,
                        // OBJECT_TYPE and OPERATION are key columns for this check.
                        lsColumns = "PROCESS_ID,OBJECT_TYPE,WF_TEAM_ID,OPERATION,SOURCE_STAGE_ID,DESTINATION_STAGE_ID,RESPONSE,MESSAGE";
                        lsKeyCols = "PROCESS_ID,OBJECT_TYPE,OPERATION";
                        mainOK = moTools.ValidateInputDataTable(CEnumerator.Modules.Workflow, ref loMsgs, ref oDsInput, lsTableName, lsColumns, lsKeyCols);
                        //INPUT OBJECTS
                        lsTableName = CEnumerator.Tables.INPUT_OBJECTS.ToString();
                        lsColumns = CEnumerator.InputObjects.PROCESS_ID.ToString() + "," + CEnumerator.InputObjects.OBJECT_ID.ToString() + "," + CEnumerator.InputObjects.ROUTING_ID.ToString()
                            + "," + CEnumerator.InputObjects.ROUTING_SUB_ID.ToString() + "," + CEnumerator.InputObjects.CURR_ROUTING_ID.ToString();
                        lsKeyCols = CEnumerator.InputObjects.PROCESS_ID.ToString() + "," + CEnumerator.InputObjects.OBJECT_ID.ToString();
                        objectOK = moTools.ValidateInputDataTable(CEnumerator.Modules.Workflow, ref loMsgs, ref oDsInput, lsTableName, lsColumns, lsKeyCols);
                        if (mainOK && objectOK)
                            ReturnCode = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Messages.DataSetEmpty, null, 1));
            }
            catch (System.Exception exc)
            {
                oParams = new List<string>();
                oParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.Messages.InputDataSetValidation, oParams, 1));
            }
            finally
            {
                // Validation messages gathered from both tables are copied to the baton here, so
                // they are kept even when an exception cut validation short.
                if (loMsgs != null && loMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(loMsgs);
                }
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oParams = null;
                moDiag = null;
                loMsgs = null;
                lsColumns = null;
            }
            return ReturnCode;
        }
    }
}
