/*
 * Gathers workflow routing, stage, resource and mail data from the database and writes a few
 * workflow and document values back. Every method uses the shared moBaton to create its helpers,
 * logs entry and exit through CDiagnostics, builds SQL text with CSQLManager from positional
 * string parameters, and runs it through CDBManager. CollectInfoForRouting1 and
 * GetWFNotificationMail chain several queries, feeding ids read from the first result into the
 * later ones, and pass message templates through CUtility before use. CollectInfoForRouting1,
 * GetWFNotificationMail and UpdateDocPercentage catch exceptions and record them in
 * moBaton.Messages. ApprovalStatusCodeRequired, GetRoutingDetails and GetUserWiseStageInfo have no
 * catch, so their exceptions reach the caller.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Class definition containing methods related to Work Flow Management
    /// </summary>
    public partial class CWorkflow
    {
        /// <summary>
        /// Builds oDsRoutingDetails from several queries. The routing row comes first, looked up by
        /// routing id and login. Its team and stage then select the stage list. Each stage adds
        /// resource rows: when the team id is above 1, those rows come with an interpreted subject
        /// and body; when the team id is 1, one query supplies them. The tables are then named, and
        /// a one-row MAIL_DETAILS table is added. The method returns Success only when the routing
        /// query yields at least one row. When that query yields no rows, it returns Failure,
        /// records no message and leaves oDsRoutingDetails as the caller passed it.
        /// </summary>
        public CEnumerator.ReturnCode CollectInfoForRouting1(int iRoutingId, ref DataSet oDsRoutingDetails)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enmReturn = CEnumerator.ReturnCode.Failure;
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet oDsResult, oDsResults, oDS1;
            int iTeamId = -1, iStageId = -1, iRunId = -1, iObjectId = -1, iRoutingSubId = -1;
            string sObjectType = string.Empty;
            int iNucleusObjectId = -1;
            List<string> sQueryList = new List<string>();
            List<string> sMessageParams = new List<string>();
            List<string> oParams = null;
            string[] sInMsg = new string[1];
            string sMessageSub = string.Empty, sMessageBody = string.Empty;          

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A zero or negative id is rejected by throwing. The catch below turns that into a
                // workflow message and a Failure return.
                if (iRoutingId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null));
                }
                oParams = new List<string>();
                oParams.Add(iRoutingId.ToString());
                // Single quotes are doubled because the parameters are substituted into SQL text.
                // A null login name is passed on as null.
                oParams.Add(moBaton.msLoginName == null ? null : moBaton.msLoginName.Replace("'", "''"));
                sQueryList = new List<string>();
                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW,98, oParams));
                oDsResult = new DataSet();
                oDBManager = new CDBManager(ref moBaton);
                // The result is checked level by level (DataSet, table count, row count), and only
                // a non-empty first table lets the method go on.
                oDsResult = oDBManager.GetData(sQueryList, false);
                if (oDsResult != null)
                {
                    if (oDsResult.Tables.Count > 0)
                    {
                        if (oDsResult.Tables[0].Rows.Count > 0)
                        {
                            oDsRoutingDetails = new DataSet();
                            // The whole routing table is copied in as Tables[0], but only its
                            // first row supplies the ids used by the later queries.
                            oDsRoutingDetails.Merge(oDsResult.Tables[0]);

                            // int.TryParse sets the out value to 0 when parsing fails. A DBNull or
                            // non-numeric column therefore yields 0, not the -1 initial value. A
                            // team id of 0 runs neither the per-stage branch nor the team-1
                            // branch.
                            int.TryParse(oDsResult.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iTeamId);
                            int.TryParse(oDsResult.Tables[0].Rows[0]["STAGE_ID"].ToString(), out iStageId);
                            int.TryParse(oDsResult.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                            int.TryParse(oDsResult.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                            int.TryParse(oDsResult.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                            sObjectType = oDsResult.Tables[0].Rows[0]["OBJECT_TYPE"].ToString();

                            // The object type alone, with -1 as the first argument, selects the id
                            // passed to query 100. The same call is repeated before each message
                            // interpretation below.
                            iNucleusObjectId = oUtility.GetNucleusObjectAgainstClientObject(-1, sObjectType);

                            oParams = new List<string>();
                            oParams.Add(iTeamId.ToString());
                            oParams.Add(iStageId.ToString());                           
                            sQueryList = new List<string>();
                            sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 99, oParams));
                            oDsResults = new DataSet();
                            oDsResults = oDBManager.GetData(sQueryList, false);
                            // The first added table becomes Tables[1] and receives the stage rows
                            // by Merge. The second becomes Tables[2] and is created empty, so the
                            // resource rows merged later have a fixed slot at index 2.
                            oDsRoutingDetails.Tables.Add();
                            oDsRoutingDetails.Tables[1].Merge(oDsResults.Tables[0]);                        
                            oDsRoutingDetails.Tables.Add();
                            // The loop visits every stage row, but its body only runs when the
                            // team id is above 1. For team 1 or lower the loop changes nothing.
                            for (int i = 0; i < oDsResults.Tables[0].Rows.Count; i++)
                            {
                                if (iTeamId > 1)
                                {
                                    // Subject and body are reset per stage, so a stage without a
                                    // template row sends empty strings to query 101. After the
                                    // loop they hold the values from the last stage processed,
                                    // which is what MAIL_DETAILS receives.
                                    sMessageSub = string.Empty;
                                    sMessageBody = string.Empty;
                                    oParams = new List<string>();
                                    oParams.Add(iTeamId.ToString());
                                    oParams.Add(iStageId.ToString());
                                    oParams.Add(iNucleusObjectId.ToString());
                                    oParams.Add(oDsResults.Tables[0].Rows[i]["STAGE_ID"].ToString());
                                    oParams.Add((1).ToString());

                                    sQueryList = new List<string>();
                                    sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 100, oParams));
                                    oDS1 = new DataSet();
                                    oDS1 = oDBManager.GetData(sQueryList, false);
                                    //subject and messgae
                                    if (oDS1 != null && oDS1.Tables.Count > 0 && oDS1.Tables[0].Rows.Count > 0)
                                    {
                                        // Only the first template row is used. An empty subject or
                                        // body skips its interpretation step and is passed on
                                        // empty.
                                        sMessageSub = oDS1.Tables[0].Rows[0]["SUBJECT"].ToString();
                                        sMessageBody = oDS1.Tables[0].Rows[0]["MESSAGE"].ToString();

                                        if (sMessageSub != string.Empty)
                                        {
                                            // Quotes are doubled and the text trimmed before
                                            // interpretation. MessageInterpreter rewrites
                                            // sInMsg[0] in place through the ref array, using the
                                            // object, server, routing and sub-routing ids. If it
                                            // fails, the method returns Failure at once, with the
                                            // tables built so far left unnamed; the finally block
                                            // still runs.
                                            sMessageSub = sMessageSub.Replace("'", "''").Trim().ToString();
                                            iNucleusObjectId = oUtility.GetNucleusObjectAgainstClientObject(-1, sObjectType);
                                            sInMsg = new string[1];
                                            sInMsg[0] = sMessageSub;
                                            if (oUtility.MessageInterpreter(ref sInMsg, iNucleusObjectId,
                                                                                iObjectId,
                                                                                moBaton.iServerId,
                                                                                iRoutingId,
                                                                                iRoutingSubId) == CEnumerator.ReturnCode.Failure)
                                            {
                                                return enmReturn;
                                            }
                                            sMessageSub = sInMsg[0];
                                            // The interpreted subject is capped at 250 characters,
                                            // then "..." is appended, giving 252 or 253 characters
                                            // in all.
                                            if (sMessageSub.Length > 250)
                                            {
                                                sMessageSub = sMessageSub.Substring(0, 250);
                                                // The number of trailing quotes is the length minus
                                                // the length after TrimEnd. An odd count means the
                                                // cut split a doubled pair. For example, "ab'" gives
                                                // 3 - 2 = 1, so one more character is dropped.
                                                // "ab''" gives 2 and is kept.
                                                if ((sMessageSub.Length - sMessageSub.TrimEnd('\'').Length) % 2 == 1)
                                                {
                                                    sMessageSub = sMessageSub.Substring(0, 249);
                                                }
                                                sMessageSub = sMessageSub + "...";
                                            }
                                        }

                                        // The body goes through the same quoting and
                                        // interpretation as the subject but is never truncated.
                                        if (sMessageBody != string.Empty)
                                        {                                           
                                            sMessageBody = sMessageBody.Replace("'", "''").Trim().ToString();
                                            iNucleusObjectId = oUtility.GetNucleusObjectAgainstClientObject(-1, sObjectType);
                                            sInMsg = new string[1];
                                            sInMsg[0] = sMessageBody;
                                            if (oUtility.MessageInterpreter(ref sInMsg, iNucleusObjectId,
                                                                                iObjectId,
                                                                                moBaton.iServerId,
                                                                                iRoutingId,
                                                                                iRoutingSubId) == CEnumerator.ReturnCode.Failure)
                                            {
                                                return enmReturn;
                                            }
                                            sMessageBody = sInMsg[0];
                                        }
                                    }

                                    //message with run Id

                                    oParams = new List<string>();
                                    // The subject and body go to query 101 still in quote-doubled
                                    // form, together with the run id and this row's stage id.
                                    oParams.Add(sMessageSub);
                                    oParams.Add(sMessageBody);
                                    oParams.Add(iRunId.ToString());
                                    oParams.Add(oDsResults.Tables[0].Rows[i]["STAGE_ID"].ToString());
                                    sQueryList = new List<string>();
                                    sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)101, oParams));
                                    oDS1 = new DataSet();
                                    oDS1 = oDBManager.GetData(sQueryList, false);
                                    //subject and messgae added in dataset
                                    if (oDS1 != null && oDS1.Tables.Count > 0 && oDS1.Tables[0].Rows.Count > 0 && oDsRoutingDetails.Tables.Count > 2)
                                    {
                                        // Merge appends the rows of each stage into Tables[2], so
                                        // the resource rows of all stages end up in one table.
                                        oDsRoutingDetails.Tables[2].Merge(oDS1.Tables[0]);
                                    }
                                }
                               
                            }
                            //this is for the stage 1 in the wf team, since there is no need of message, as its a file.
                            if (iTeamId == 1)
                            {
                                // For team 1 a single query keyed by run and routing id fills the
                                // resource table. No template lookup happens, so the subject and
                                // body stay empty.
                                oParams = new List<string>();
                                oParams.Add(iRunId.ToString());
                                oParams.Add(iRoutingId.ToString());
                                sQueryList = new List<string>();
                                sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)102, oParams));
                                oDS1 = new DataSet();
                                oDS1 = oDBManager.GetData(sQueryList, false);
                                if (oDsRoutingDetails.Tables.Count > 2)
                                {
                                    oDsRoutingDetails.Tables[2].Merge(oDS1.Tables[0]);
                                }
                            }

                            //renaming the tables
                            if (oDsRoutingDetails != null)
                            {
                                // Each name is set only if its table exists, so callers can read
                                // the tables as WF_DETAILS, STAGE_DETAILS and RESOURCE_DETAILS.
                                if (oDsRoutingDetails.Tables.Count > 0)
                                {
                                    oDsRoutingDetails.Tables[0].TableName = "WF_DETAILS";
                                }
                                if (oDsRoutingDetails.Tables.Count > 1)
                                {
                                    oDsRoutingDetails.Tables[1].TableName = "STAGE_DETAILS";
                                }
                                if (oDsRoutingDetails.Tables.Count > 2)
                                {
                                    oDsRoutingDetails.Tables[2].TableName = "RESOURCE_DETAILS";
                                }
                            }
                            if (oDsRoutingDetails != null)
                            {
                                //adding tables for subject and body
                                oDsRoutingDetails.Tables.Add("MAIL_DETAILS");             
                                // MAIL_DETAILS always has exactly one row. Replace("''", "'")
                                // reverses the quote doubling done before interpretation, so the
                                // stored text is the interpreted subject and body, including any
                                // "..." from truncation.
                                oDsRoutingDetails.Tables["MAIL_DETAILS"].Columns.Add("SUBJECT", typeof(string));
                                oDsRoutingDetails.Tables["MAIL_DETAILS"].Columns.Add("MESSAGE", typeof(string));
                                oDsRoutingDetails.Tables["MAIL_DETAILS"].Rows.Add();
                                oDsRoutingDetails.Tables["MAIL_DETAILS"].Rows[0]["SUBJECT"]= sMessageSub.Replace("''", "'");
                                oDsRoutingDetails.Tables["MAIL_DETAILS"].Rows[0]["MESSAGE"]= sMessageBody.Replace("''", "'");

                            }

                            // This line is only reached after the routing query returned at least
                            // one row and no step failed or threw.
                            enmReturn = CEnumerator.ReturnCode.Success;
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                // The exception text is wrapped in workflow message 1 and added to
                // moBaton.Messages. enmReturn is still Failure at this point.
                sMessageParams = new List<string>();
                sMessageParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 1, sMessageParams, 1));
            }
            finally
            {
                // The finally block runs on every path, including the early returns after a failed
                // MessageInterpreter, so the exit diagnosis is always logged.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDsResult = null;
                oDsResults = null;
                oDBManager = null;
                oUtility = null;
                oDS1 = null;
                sQueryList = null;
                sMessageParams = null;
                oParams = null;
                sInMsg = null;
            }
            return enmReturn;
        }
        /// <summary>
        /// Builds an HTML notification for a routing. It takes the subject from the routing row and
        /// turns the rest of that row into a vertical table. For DOC and TSK objects it also adds a
        /// table of object details with internal and external links, and closes with the sender
        /// name. Other object types, or a failed link generation, return Failure with sSubject set
        /// to empty. A routing id of zero or below returns Failure without a message. A routing
        /// with no row returns Success and leaves both ref strings unchanged.
        /// </summary>
        public CEnumerator.ReturnCode GetWFNotificationMail(int iRoutingId, ref string sSubject, ref string sMessage)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enmReturn = CEnumerator.ReturnCode.Failure;
            int iObjectId = -1, iSlNoIndex = -1;
            int[] iObjectIds = null;
            string sTable = "", sMailBody = "", sObjectType = "", sSentDate = "", sFrom = "";
            // DateTime.TryParse sets oSentDate to DateTime.MinValue when the "Sent" text cannot be
            // parsed, so the DateTime.Now initial value is never shown in the mail.
            DateTime oSentDate = DateTime.Now;
            CEnumerator.Objects enmObjectType;
            List<string> sParams;
            List<string> sQueryList = new List<string>();
            DataSet oDsData = null;
            DataTable oDtWebLinkData = new DataTable();
            CDBManager oDBManager;
            CUtility oUtility = null;
            CTools oTools = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);
                oTools = new CTools(ref moBaton);
                if (iRoutingId > 0)
                {
                    sParams = new List<string>();
                    sParams.Add(iRoutingId.ToString());              
                    sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, (int)113, sParams));
                
                    oDsData = new DataSet();
                    oDsData = oDBManager.GetData(sQueryList, false);
                    if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsData.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                        sObjectType = oDsData.Tables[0].Rows[0]["OBJECT_TYPE"].ToString();
                        sSubject = oDsData.Tables[0].Rows[0]["Subject"].ToString();

                        sFrom = oDsData.Tables[0].Rows[0]["From"].ToString(); 
                        sSentDate = oDsData.Tables[0].Rows[0]["Sent"].ToString(); 
                        DateTime.TryParse(sSentDate, out oSentDate);
                        // The formatted timestamp is followed by the client time zone's standard
                        // name in parentheses.
                        sSentDate = oTools.FormatDate(oSentDate.ToString(), CEnumerator.Utilities.CustomDateFormat.TIME_STAMP_TOSECONDS) + " (" + moBaton.clientTimeZone.StandardName + ")";

                        // The id and type columns are removed so the vertical table shows only the
                        // display columns.
                        oDsData.Tables[0].Columns.Remove("OBJECT_ID");
                        oDsData.Tables[0].Columns.Remove("OBJECT_TYPE");
                        // "Sent" is replaced by a string column so the formatted text with its
                        // zone suffix can be stored whatever type the original column had. Saving
                        // the ordinal first lets SetOrdinal put it back: a "Sent" at index 3 is
                        // removed, re-added at the end and moved back to 3.
                        iSlNoIndex = oDsData.Tables[0].Columns["Sent"].Ordinal;
                        oDsData.Tables[0].Columns.Remove("Sent");
                        oDsData.Tables[0].Columns.Add("Sent", typeof(string));
                        oDsData.Tables[0].Columns["Sent"].SetOrdinal(iSlNoIndex);
                        oDsData.Tables[0].Rows[0]["Sent"] = sSentDate;

                        CMail oMail = new CMail(ref moBaton);

                        // The vertical table is built from the routing row now, because oDsData is
                        // replaced by the object query in the branches below.
                        sMailBody = oTools.CreateHTMLTableVertical(oDsData.Tables[0], ":");
                        // The DOC and TSK branches differ only in the query module and id and in
                        // the object enum. Each fetches the object rows by id and generates a link
                        // for that single id, and enmReturn takes the link result.
                        if (sObjectType == "DOC")
                        {
                            //generating web link and using the results
                            sQueryList = new List<string>();
                            sParams = new List<string>();
                            sParams.Add(iObjectId.ToString());
                            sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENTATION, 225, sParams));
                            oDsData = new DataSet();
                            oDsData = oDBManager.GetData(sQueryList, false);

                            iObjectIds = new int[] { iObjectId };
                            enmObjectType = CEnumerator.Objects.DOC;
                            oDtWebLinkData = new DataTable();
                            enmReturn = oUtility.GenerateWebLink(iObjectIds, enmObjectType, ref oDtWebLinkData);
                        }
                        else if (sObjectType == "TSK")
                        {
                            sQueryList = new List<string>();
                            sParams = new List<string>();
                            sParams.Add(iObjectId.ToString());
                            sQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TASKS, 215, sParams));
                            oDsData = new DataSet();
                            oDsData = oDBManager.GetData(sQueryList, false);

                            iObjectIds = new int[] { iObjectId };
                            enmObjectType = CEnumerator.Objects.Task;
                            oDtWebLinkData = new DataTable();
                            enmReturn = oUtility.GenerateWebLink(iObjectIds, enmObjectType, ref oDtWebLinkData);
                        }
                        // enmReturn can only be Success here if GenerateWebLink returned Success.
                        // Any other object type leaves it at Failure.
                        if (enmReturn == CEnumerator.ReturnCode.Success)
                        {
                            //remove Sl no for task and task docs
                            if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0 && oDtWebLinkData != null && oDtWebLinkData.Rows.Count > 0)
                            {
                                // "SL No" is removed only when present, since Columns.Remove
                                // throws for a missing column.
                                if (oDsData.Tables[0].Columns.Contains("SL No"))
                                {
                                    oDsData.Tables[0].Columns.Remove("SL No");
                                }

                                // add 2 columns one for Internal URL and external url
                                oDsData.Tables[0].Columns.Add("Internal Link", typeof(string));
                                oDsData.Tables[0].Columns.Add("External Link", typeof(string));
                                oDsData.Tables[0].Rows[0]["Internal Link"] = oDtWebLinkData.Rows[0]["INTERNAL_ATOM_URL"];
                                oDsData.Tables[0].Rows[0]["External Link"] = oDtWebLinkData.Rows[0]["EXTERNAL_ATOM_URL"];
                            }
                            if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                            {
                                sTable = oTools.CreateHTMLTable(oDsData.Tables[0], true);
                            }
                            // The body is laid out as an intro line, the vertical routing table,
                            // the object table, "Regards" and the sender. sTable stays empty when
                            // the object query gave no rows. The whole body is wrapped in a pre
                            // element with inline font styling.
                            sMessage = "You have received the following<br>" + sMailBody + "<br>" + sTable + "<br>" + "Regards" + "<br>" + sFrom + "<br><br>";
                            sMessage = "<pre style='font-size: 11pt;font-style: normal;font-family: Calibri;'>" + sMessage + "</pre>";
                        }
                        else
                        {
                            // The subject is cleared on this path, while sMessage is left as the
                            // caller passed it.
                            sSubject = "";
                            return enmReturn;
                        }
                    }
                    // Reached when the routing query gave no row or the message was built. Both
                    // cases report Success.
                    enmReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // Only the raw exception message is recorded, and enmReturn keeps the value it
                // held when the exception was thrown.
                moBaton.Messages.Add(oEx.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                sQueryList = null;
                oDsData = null;
                oUtility = null;
                sParams = null;
                oDtWebLinkData = null;
                oTools = null;
            }
            return enmReturn;
        }
        /// <summary>
        /// Writes a document's completion percentage. The value is written as given, with no range
        /// check here. Returns Success only when ExecuteSQL reports Success, and Failure on any
        /// exception.
        /// </summary>
        public CEnumerator.ReturnCode UpdateDocPercentage( int iDocumentId, int iDocCompletedPercentage)
        {

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enmReturn = CEnumerator.ReturnCode.Failure;
            DataSet oDsData = new DataSet();
            string sQuery = string.Empty, sCondition = string.Empty;
            List<string> sParms = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDsData = new DataSet();
                // MakeParm records the column, type, value and operator in oDsData.
                // GetSetStatement turns that into the assignment text, using the client time zone,
                // and the text is passed as the first parameter of query 1001, with the document
                // id as the second.
                CSQLManager.MakeParm(ref oDsData, "PERCENTAGE_COMPLETED_DOC", CEnumerator.DBManager.DataTypes.INT, iDocCompletedPercentage.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
    
                sCondition = CSQLManager.GetSetStatement(moBaton.clientTimeZone,oDsData);

                sParms = new List<string>();
                sParms.Add(sCondition);
                sParms.Add(iDocumentId.ToString());
                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENTATION, 1001, sParms);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                if (oDBManager.ExecuteSQL(sQuery) == CEnumerator.ReturnCode.Success)
                {
                    enmReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                moBaton.Messages.Add(oEx.Message);
                enmReturn = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDsData = null;
                sParms = null;
            }
            return enmReturn;
        }
        /// <summary>
        /// this will check if an approval status code is mandatory for the stage in WF_TEAM_STAGE_DET
        /// </summary>
        /// <param name="iWFTeamId">WF team Id</param>
        /// <param name="iStageId">Stage Id</param>
        /// <returns></returns>
        public bool ApprovalStatusCodeRequired(int iWFTeamId, int iStageId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            
            bool boolRetVal = false;
            DataSet oDataSetResult = null;
            int iApproCodeMandatory = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDataSetResult = new DataSet();
                CDBManager oDB = new CDBManager(ref moBaton);
                CSQLManager.MakeParm(ref oDataSetResult, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.STRING, iWFTeamId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDataSetResult, "STAGE_ID", CEnumerator.DBManager.DataTypes.STRING, iStageId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // Both filters are passed as STRING-typed values. The method returns true only
                // when the lookup succeeds and the field equals exactly 1. A failed lookup, 0 or
                // any other value gives false. With no catch block, exceptions from the lookup
                // reach the caller.
                if (oDB.GetFieldValue("WF_TEAM_STAGE_DET", "APP_STAT_CODE_MANDATORY", ref iApproCodeMandatory, oDataSetResult) == CEnumerator.ReturnCode.Success)
                {
                    if (iApproCodeMandatory == 1)
                    {
                        boolRetVal = true;
                    }
                }
                
            }
            finally
            { 
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDataSetResult = null;
            }
            return boolRetVal;
        }



        public CEnumerator.ReturnCode GetRoutingDetails(int iRunId, ref DataSet oDsRoutingDtls, int iRoutingId=-1,int iRoutingSubId =-1,string sFilterFields="")
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode enmReturn = CEnumerator.ReturnCode.Failure;
            List<string> lstFields = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // With no catch block, this NucleusException reaches the caller directly instead
                // of becoming a Failure return.
                if (iRunId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null));
                }
                
                // Query 134 always receives three parameters: the run id, then an optional routing
                // clause and an optional sub-routing clause. A zero or negative optional id
                // becomes an empty string, which drops that filter. For example, run 12 with
                // routing 7 and sub -1 gives ["12", "AND WFRH.ROUTING_ID =7", ""].
                lstFields = new List<string>();
                lstFields.Add(iRunId.ToString());
                if (iRoutingId > 0)
                {
                    lstFields.Add("AND WFRH.ROUTING_ID =" + iRoutingId.ToString());
                }
                else
                {
                    lstFields.Add("");
                }
                if (iRoutingSubId > 0)
                {
                    lstFields.Add("AND ROUTING_SUB_ID =" + iRoutingSubId.ToString());
                }
                else
                {
                    lstFields.Add("");
                }

                oDBManager = new CDBManager(ref moBaton);
                // A non-empty sFilterFields is applied with CSQLManager.FilterFields to the query
                // text before it runs. An empty value runs the full query.
                if (!string.IsNullOrEmpty(sFilterFields))
                {
                    oDsRoutingDtls = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 134, lstFields), sFilterFields));
                }
                else {
                    oDsRoutingDtls = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 134, lstFields));
                }

                


                // Success needs only a returned table. A table with zero rows still counts as
                // Success.
                if (oDsRoutingDtls != null && oDsRoutingDtls.Tables.Count > 0)
                {
                    enmReturn = CEnumerator.ReturnCode.Success;
                }
                

            }
            finally { 
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                lstFields = null;
                oDBManager = null;
                oDiagnostics = null;
            }
            return enmReturn;
        }


        /// <summary>
        /// Get the list of stages and its info which are assigned to a particular user
        /// </summary>
        /// <param name="sloginName">Login name</param>
        /// <param name="oDsUserWiseStageDtls">Info about the stages assigned to the particular team</param>
        /// <returns>success or failure</returns>

        public CEnumerator.ReturnCode GetUserWiseStageInfo(string sloginName, ref DataSet oDsUserWiseStageDtls)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode enmReturn = CEnumerator.ReturnCode.Failure;
            List<string> lstFields = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A null or empty login is rejected by throwing. There is no catch here, so the
                // caller receives the exception.
                if (sloginName == null || string.IsNullOrEmpty(sloginName) || sloginName.Length<=0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null));
                }

                lstFields = new List<string>();
                // Single quotes in the login name are doubled because it is placed into the SQL
                // text of query 137.
                lstFields.Add(sloginName.Replace("'", "''"));
                               

                oDBManager = new CDBManager(ref moBaton);
               oDsUserWiseStageDtls = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 137, lstFields));
                


                // As in GetRoutingDetails, any returned table means Success, even when it has no
                // rows.
                if (oDsUserWiseStageDtls != null && oDsUserWiseStageDtls.Tables.Count > 0)
                {
                    enmReturn = CEnumerator.ReturnCode.Success;
                }


            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                lstFields = null;
                oDBManager = null;
                oDiagnostics = null;
            }
            return enmReturn;
        }

    }
}
