/*
 * Builds and validates mail content for workflow notification mails, as part of the partial class
 * CMail. ValidateConfigureMailSettings checks a mail settings request before it is saved.
 * GetMailDetails reads the per-user mail rows for an object. GetMailSendApproveRejectButton and
 * ManageMailSendApproveRejectAllButton write Send, Approve and Reject link buttons, and the bulk
 * "All" buttons, into mail HTML as hidden blocks marked with the class visibleOnlyForExtMail.
 * ManageMailMessage later shows or hides those blocks by swapping that class marker. Every method
 * reports failures through moBaton.Messages and returns ReturnCode.Failed instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Wrench_MessageBank;
using Wrench_DataContract.Mail;
using Wrench_SQLBank;
using System.Web;
namespace PelvaNix
{
    public partial class CMail
    {
        #region "Methods"

        /// :
        /// ***************************************************************************
        /// Procedure : ValidateConfigureMailSettings
        /// Purpose   : To validate the Configuration Mail Settings input paramenters
        /// ***************************************************************************/
        private ReturnCode ValidateConfigureMailSettings(ConfigMailSettings oConfigMailSettings,
                                                          bool bUserSetting)
        {
            // Starts as Failed and only becomes Continue when no check below has cleared Istrue,
            // so any single failed check makes the whole validation fail.
            ReturnCode returnvalue = ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet dsmailOpt = null;
            List<string> sParametersList = new List<string>();
            List<string> sReplacementsList = new List<string>();
            string mailOptionIds = string.Empty;
            string SQL = string.Empty;
            // Each check clears this flag and adds its own message without returning, so a caller
            // sees every problem found in one pass, not just the first.
            bool Istrue = true;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Checkpoint);
                if (oConfigMailSettings == null)
                {
                    Istrue = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CARCH, 2), string.Empty, -1, -1, string.Empty, 1);
                }
                else
                {
                    // Admin rights are demanded only for system-wide settings (bUserSetting
                    // false); the later checks still run for a non-admin so all their messages are
                    // reported too.
                    if (bUserSetting == false && oTools.IsAdminUser(moBaton.msLoginName) == false)
                    {
                        Istrue = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CARCH, 170), string.Empty, -1, -1, string.Empty, 1);
                    }
                    // Collects the distinct MAIL_OPERATION_ID values of settings whose
                    // OPERATION_ID is 0, e.g. ids 5, 5 and 7 give "5,7". A null mailSettings list
                    // throws here and is reported by the catch block.
                    mailOptionIds = string.Join(",",
                                                oConfigMailSettings.mailSettings.Where(x => x.OPERATION_ID == 0)
                                                .Select(x => x.MAIL_OPERATION_ID.ToString())
                                                .Distinct().ToList());
                    if (mailOptionIds.Length > 0)
                    {
                        sReplacementsList = new List<string>();
                        sReplacementsList.Add(mailOptionIds);
                        SQL = CSQLManager.GetSQL(Modules.CMAIL, 33, sReplacementsList);//to get valid mail operation id's
                        dsmailOpt = oDBManager.GetData(SQL);
                        // Valid ids are confirmed by count: for "5,7" the query must return
                        // exactly 2 rows, so one unknown id gives 1 row and fails. A null DataSet
                        // from the query is also treated as invalid.
                        if ((dsmailOpt == null) || ((dsmailOpt != null) && (dsmailOpt.Tables.Count > 0) && (mailOptionIds.Length > 0) &&
                                (dsmailOpt.Tables[0].Rows.Count != mailOptionIds.Split(',').ToArray().Distinct().Count())))
                        {
                            Istrue = false;
                            sParametersList = new List<string>();
                            sParametersList.Add("mail operation id");
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CMAIL, 3, sParametersList), string.Empty, -1, -1, string.Empty, 1);
                        }
                    }

                    // Only settings that turn on a link in external or internal mails are checked
                    // here; settings with both flags off pass regardless of their operation id.
                    List<MailSetting> lstAuditMailSettings = oConfigMailSettings.mailSettings.Where(x => x.ENABLE_LINK_IN_EXT_MAIL == 1 || x.ENABLE_LINK_IN_INT_MAIL == 1).ToList();
                    for (int j = 0; j < lstAuditMailSettings.Count(); j++)
                    {
                        // The link may be enabled only for these listed mail operation ids; every
                        // other id adds its own message, so two offending settings give two
                        // messages.
                        if (lstAuditMailSettings[j].MAIL_OPERATION_ID == 14 ||
                            lstAuditMailSettings[j].MAIL_OPERATION_ID == 15 || lstAuditMailSettings[j].MAIL_OPERATION_ID == 22 ||
                            lstAuditMailSettings[j].MAIL_OPERATION_ID == 30 || lstAuditMailSettings[j].MAIL_OPERATION_ID == 64 ||
                            lstAuditMailSettings[j].MAIL_OPERATION_ID == 65)
                        { continue; }
                        else
                        {
                            Istrue = false;
                            sParametersList = new List<string>();
                            // CMAIL 3 is "The {0} is not valid.": name what is refused, as the mail operation check above does.
                            sParametersList.Add("link in the mails of mail operation " + lstAuditMailSettings[j].MAIL_OPERATION_ID);
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CMAIL, 3, sParametersList), string.Empty, -1, -1, string.Empty, 1);
                        }
                    }

                }
                if (Istrue == true)
                {
                    returnvalue = ReturnCode.Continue;
                }
            }
            catch (Exception ex)
            {
                // An unexpected error leaves returnvalue as Failed and is turned into a CARCH
                // message carrying the exception text.
                sParametersList = new List<string>();
                sParametersList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CARCH, 1, sParametersList), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                // The finally block closes the diagnostics checkpoint opened at the start, on
                // success, failure and exception alike.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.CheckpointFinally);
                oTools = null;
                sParametersList = null;
                oDiagnostics = null;
                oDBManager = null;
                sReplacementsList = null;
            }
            return returnvalue;
        }//End of ValidateConfigureMailSettings()

        /// <summary>
        /// Maps two known mail server rejection texts, matched as substrings of the exception
        /// message, to the module's own CMAIL messages; any other exception passes its message
        /// through unchanged. A null ex throws NullReferenceException, since nothing here catches
        /// it.
        /// </summary>
        public string CustomizedException(Exception ex)
        {
            string errorMessage = string.Empty;
            if (ex.Message.Contains("No unauthenticated relaying permitted"))
            {
                errorMessage = (string)CMsgManager.GetMessage(Modules.CMAIL, 29);
            }
            else if (ex.Message.Contains("The server has rejected authentication data sent by the client"))
            {
                errorMessage = (string)CMsgManager.GetMessage(Modules.CMAIL, 60);
            }
            else
            {
                errorMessage = ex.Message;
            }

            return errorMessage;
        }
        /// <summary>
        /// Runs a single CMAIL query built from object id, object type, operation id and the login
        /// name, and hands the resulting DataSet back through oDsMail.
        /// </summary>
        public ReturnCode GetMailDetails(int iObject_id, int iObject_type, int iOperation_id, ref DataSet oDsMail)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode returnValue = ReturnCode.Failed;
            CDBManager oDBManager = null;
            List<string> eParams = null;
            List<string> sparams = null;
            List<string> sSQLs = null;
            List<string> sTableNames = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Checkpoint);
                // A non-positive object id throws into the local catch, so the caller gets Failed
                // and a CMAIL message rather than an exception.
                if (iObject_id <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.CMAIL, 2));
                }
                sparams = new List<string>();
                sparams.Add(iObject_id.ToString());
                sparams.Add(iObject_type.ToString());
                sparams.Add(iOperation_id.ToString());
                sparams.Add(moBaton.msLoginName);
                sSQLs = new List<string>();
                sTableNames = new List<string>();
                sSQLs.Add(CSQLManager.GetSQL(Modules.CMAIL, 41, sparams));
                sTableNames.Add("MAIL_USER_INFO");
                oDBManager = new CDBManager(ref moBaton);
                // oDsMail is overwritten by whatever GetData returns, including null, so callers
                // must check it even when the method returns Continue.
                oDsMail = oDBManager.GetData(sSQLs);
                if ((oDsMail != null) && (oDsMail.Tables.Count > 0))
                {
                    // Names the result tables in query order; with one query the first table
                    // becomes MAIL_USER_INFO so callers can find it by name.
                    for (int loop = 0; loop < sTableNames.Count; loop++)
                    {
                        oDsMail.Tables[loop].TableName = sTableNames[loop];
                    }
                }

                returnValue = ReturnCode.Continue;
            }
            catch (Exception ex)
            {
                eParams = new List<string>();
                eParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CMAIL, 1, eParams), string.Empty,
                                     -1, -1,
                                     string.Empty, 1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.CheckpointFinally);
                eParams = null;
                oDBManager = null;
                oDiag = null;
                sparams = null;
                sSQLs = null;
            }
            return returnValue;
        }
        /// <summary>
        /// Fills the &lt;allbutton&gt;&lt;/allbutton&gt; placeholder in a mail body that may hold
        /// several per-item buttons. It removes the placeholder, adds Approve All and Reject All
        /// links, adds a Send All link, or leaves it, depending on which button captions the HTML
        /// contains.
        /// </summary>
        public ReturnCode ManageMailSendApproveRejectAllButton(ref string sMessage, string sExternalAtomUrl)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode returnValue = ReturnCode.Failed;
            List<string> eParams = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Checkpoint);
                // An empty message needs no change; a null message throws on Length and ends in
                // the catch block with Failed.
                if (sMessage.Length == 0)
                {
                    return ReturnCode.Continue;
                }
                // && binds tighter than ||, so this reads as (Send and Approve both present) or
                // Show Workflow present; in either case no bulk button fits and the hidden
                // placeholder div is replaced by a space.
                if (sMessage.Contains(">Send<") && sMessage.Contains(">Approve<") || sMessage.Contains(">Show Workflow<"))
                {
                    sMessage = sMessage.Replace("<div class='visibleOnlyForExtMail' style='display:none;'><allbutton></allbutton></div>", " ");
                    // The same div is matched in both single- and double-quoted attribute forms,
                    // since the HTML may use either.
                    sMessage = sMessage.Replace("<div class=\"visibleOnlyForExtMail\" style=\"display:none;\"><allbutton></allbutton></div>", " ");
                }
                else if (sMessage.Contains(">Approve<") && sMessage.Split(new string[] { ">Approve<" },
                    StringSplitOptions.None).Count() > 2)
                {
                    // The bulk links keep the literal token <BatchMailId> in their query string;
                    // nothing in this method replaces it. The table starts hidden like the single
                    // buttons, so ManageMailMessage controls its visibility.
                    sMessage = sMessage.Replace("<allbutton></allbutton>", "" +
                        "<table class='visibleOnlyForExtMail' style='display:none;'> <tr>" +
                        "<td height='20px' width='84px'><div  style='margin:2px;background-color: #C9F9C0;height:20px;width:80px;border-style:none ;border: 1px solid green ;border-radius:5px;color:black;text-align:center;font-size:14px;'> " +
                        "<a style='text-decoration: none;font-family: Calibri;font-weight:bold; color: #000000;'  href='" + sExternalAtomUrl + "Send/ApproveFromExternalBulk?BatchMailId=<BatchMailId>" + "' title='Approve All'>Approve All</a></div></td>" +
                        "<td height='20px' width='84px'><div style='margin:2px;background-color: #ffcccc;height:20px;width:80px;border-style:none ;border: 1px solid #ff3333 ;border-radius:5px;color:black;text-align:center;font-size:14px;'> " +
                        "<a style='text-decoration: none;font-family: Calibri;font-weight:bold; color: #000000;'  href='" + sExternalAtomUrl + "Send/RejectFromExternalBulk?BatchMailId=<BatchMailId>" + "' title='Reject All'>Reject All</a></div></td></tr></table>");
                }
                else if (sMessage.Contains(">Send<") && sMessage.Split(new string[] { ">Send<" },
                    StringSplitOptions.None).Count() > 2) {
                    sMessage = sMessage.Replace("<allbutton></allbutton>", "" +
                        "<table class='visibleOnlyForExtMail' style='display:none;'> <tr>" +
                        "<td height='20px' width='65px'><div  style='margin:2px;background-color: #C9F9C0;height:20px;width:60px;border-style:none ;border: 1px solid green;border-radius:5px;color:black;text-align:center;font-size:14px;'> " +
                        "<a style='text-decoration: none;font-family: Calibri;font-weight:bold; color: #000000;'  href='" + sExternalAtomUrl + "Send/SendFromExternalBulk?BatchMailId=<BatchMailId>" + "' title='Send All'>Send All</a></div></td></tr></table>");
                }
                returnValue = ReturnCode.Continue;
            }
            catch (Exception ex)
            {
                eParams = new List<string>();
                eParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CMAIL, 1, eParams), string.Empty,
                                     -1, -1,
                                     string.Empty, 1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.CheckpointFinally);
                oDiag = null;
                eParams = null;
            }
            return returnValue;
        }
        /// <summary>
        /// Builds the HTML for one object's external-mail button into sButton: a Send button,
        /// Approve and Reject buttons, or nothing. The button target comes from the object's active
        /// workflow routing row.
        /// </summary>
        public ReturnCode GetMailSendApproveRejectButton(int iObject_Id, int iObject_type, int iObjectSubId, ref string sButton)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode returnValue = ReturnCode.Failed;
            CDBManager oDBManager = null;
            List<string> eParams = null;
            DataSet dsObjectMailDetails = new DataSet();
            DataSet ouserPlans = new DataSet();
            CWorkflow oWorkflow = null;
            CTools oTools = null;
            CUtility oCutility = null;
            string surl = string.Empty;
            string UrlValue = string.Empty;
            int routingId = -1;
            int runId = -1;
            int runSubId = -1;
            CCryptography oCryptography = null;
            Objects MAIL_WORKFLOW;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Checkpoint);
                // Returning from inside try still runs the finally block. On this path sButton is
                // left unchanged and the result is Failed, with no message added.
                if (iObject_Id <= 0)
                {
                    return returnValue;
                }
                oCryptography = new CCryptography(ref moBaton);
                oCutility = new CUtility(ref moBaton);
                oWorkflow = new CWorkflow(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Cleared before any check, so on every later path without a button the caller
                // receives an empty string, not its previous value.
                sButton = string.Empty;
                // Only object type 0 is handled, and its rows are looked up as documents ("DOC");
                // for any other type sButton stays empty and the method still returns Continue.
                if (iObject_type == 0)
                {
                    dsObjectMailDetails = new DataSet();
                    ouserPlans = new DataSet();
                    CSQLManager.MakeParm(ref dsObjectMailDetails, "OBJECT_ID", DBManager.DataTypes.INT, iObject_Id.ToString(),
                                       DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref dsObjectMailDetails, "OBJECT_TYPE", DBManager.DataTypes.CHAR, "DOC",
                                        DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref dsObjectMailDetails, "STATUS", DBManager.DataTypes.INT, "0",
                                       DBManager.DBOperators.EqualTo);
                    // Routing details are fetched only when the document has at least one WF_RUN
                    // row with STATUS 0; otherwise ouserPlans stays an empty DataSet.
                    if (oDBManager.GetRowCount("WF_RUN", "RUN_ID", dsObjectMailDetails) > 0)
                    {
                        // A positive iObjectSubId narrows the routing filter to that ROUTING_ID;
                        // zero or negative takes every matching routing row of the document.
                        if (iObjectSubId > 0)
                        {
                            oWorkflow.GetObjectWiseRoutingDetails(CEnumerator.Objects.DOCUMENT, new List<int> { iObject_Id },
                                                                  "WH_STATUS=0 AND SENT_TO_WS=2 AND ROUTING_ID=" + iObjectSubId.ToString(), ref ouserPlans);
                        }
                        else
                        {
                            oWorkflow.GetObjectWiseRoutingDetails(CEnumerator.Objects.DOCUMENT, new List<int> { iObject_Id },
                                                                 "WH_STATUS=0 AND SENT_TO_WS=2", ref ouserPlans);
                        }
                    }

                    // No button is built unless the native server yields a non-blank Atom URL,
                    // since every link is rooted at it.
                    oCutility.GetAtomURL(oTools.GetNativeServerID(), ref UrlValue, ref surl);
                    if (!string.IsNullOrWhiteSpace(surl))
                    {
                        oCryptography = new CCryptography(ref moBaton);
                        MAIL_WORKFLOW = CEnumerator.Objects.DOCUMENT;
                        // Only the first routing row is used. Without rows, routingId and runId
                        // keep -1; a value that fails to parse becomes 0, because int.TryParse
                        // sets its out argument to 0 on failure.
                        if (ouserPlans != null && ouserPlans.Tables.Count > 0 && ouserPlans.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(ouserPlans.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out routingId);
                            int.TryParse(ouserPlans.Tables[0].Rows[0]["RUN_ID"].ToString(), out runId);
                        }
                        // runSubId is never changed after its declaration, so it is always -1
                        // here. With run 12, routing 34 and object 56 this gives
                        // "_ATOM_RunId=12_ATOM_RoutingId=34_ATOM_RoutingSubId=-1_ATOM_ObjectId=56_ATOM_ObjectsType=DOCUMENT",
                        // because interpolating an enum writes its member name.
                        string externalroutingDetails = $"_ATOM_RunId={runId}" + $"_ATOM_RoutingId={routingId}" + $"_ATOM_RoutingSubId={runSubId}"
                            + $"_ATOM_ObjectId={iObject_Id}" + $"_ATOM_ObjectsType={MAIL_WORKFLOW}";
                        // The whole routing string travels encrypted in the link; if encryption
                        // returns an empty string, no button is written.
                        externalroutingDetails = oCryptography.EncryptString(externalroutingDetails);
                        if (externalroutingDetails.Length > 0)
                        {
                            // A routing row with IS_COND "0" gets a single Send button. When
                            // IS_COND has another value, or when no routing row exists, the
                            // Approve and Reject pair below is used.
                            if (ouserPlans != null && ouserPlans.Tables.Count > 0 && ouserPlans.Tables[0].Rows.Count > 0 && ouserPlans.Tables[0].Rows[0]["IS_COND"].ToString() == "0")
                            {
                                // The button should not view for intial stage
                                if (ouserPlans.Tables[0].Rows[0]["STAGE_TYPE"].ToString() == "4")
                                {
                                    sButton = "";
                                }
                                else
                                {
                                    // HttpUtility.UrlEncode escapes any characters of the
                                    // encrypted text that are reserved in a query string. The
                                    // table is hidden by style and class until ManageMailMessage
                                    // reveals it.
                                    sButton = "<table class='visibleOnlyForExtMail' style='display:none;'> <tr><td height='20px' width='65px'><div style='background-color:#C9F9C0;border-radius:4px;height:20px;border-style:none ;border: 1px solid green;color:black;text-align:center;font-size:14px;'> " +
                                       "<a style='text-decoration: none;font-family: Calibri;font-weight:bold; color: #000000;'  href='" + surl + "Send/SendFromExternal?ExternalRoutingDetails=" + HttpUtility.UrlEncode(externalroutingDetails) + "' title='Send'>Send</a></div> </td></tr></table>";
                                }
                            }
                            else
                            {
                                // Approve and Reject carry the same encrypted routing details and
                                // differ only in their endpoint.
                                sButton = "<table class='visibleOnlyForExtMail' style='display:none;'> <tr><td height='20px' width='65px'><div style='background-color:#C9F9C0;border-radius:4px;height:20px;width:60px;border-style:none ;border: 1px solid green;color:black;text-align:center;font-size:14px;'> " +
                                    "<a style='text-decoration: none;font-family: Calibri;font-weight:bold; color: #000000;'  href='" + surl + "Send/ApproveFromExternal?ExternalRoutingDetails=" + HttpUtility.UrlEncode(externalroutingDetails) + "' title='Approve'>Approve</a></div></td>" +
                               "<td height='20px' width='65px'><div  style='background-color: #ffcccc;border-radius:4px;height:20px;width:60px;border-style:none ;border: 1px solid #ff3333;color:black;text-align:center;font-size:14px;'> " +
                               "<a style='text-decoration: none;font-family: Calibri;font-weight:bold; color: #000000;'  href='" + surl + "Send/RejectFromExternal?ExternalRoutingDetails=" + HttpUtility.UrlEncode(externalroutingDetails) + "' title='Reject'>Reject</a></div></td></tr></table>";
                            }
                        }
                    }
                }
                returnValue = ReturnCode.Continue;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing ROUTING_ID, RUN_ID, IS_COND or STAGE_TYPE column,
                // leaves returnValue Failed and reports the exception text; sButton keeps whatever
                // was built before the error.
                eParams = new List<string>();
                eParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CMAIL, 1, eParams), string.Empty,
                                     -1, -1,
                                     string.Empty, 1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.CheckpointFinally);
                eParams = null;
                oDBManager = null;
                oDiag = null;
                oCryptography = null;
                oCutility = null;
                oWorkflow = null;
                oDBManager = null;
                oTools = null;
                dsObjectMailDetails = null;
                ouserPlans = null;
            }
            return returnValue;
        }
        /// <summary>
        /// Switches the hidden button blocks between shown and hidden by rewriting their class
        /// marker. Mode 0 reveals them, mode 1 hides them again, and any other value leaves the
        /// message untouched.
        /// </summary>
        public ReturnCode ManageMailMessage(ref string sMessage, int iMailContentDisable = 0)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode returnValue = ReturnCode.Failed;
            List<string> eParams = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Checkpoint);
                if (iMailContentDisable == 0)
                {
                    // Replaces the class together with its display:none style, so the revealed
                    // block loses both the hiding style and the marker that the bulk-button code
                    // looks for.
                    if (sMessage.Contains("class='visibleOnlyForExtMail' style='display:none;'"))
                    {
                        sMessage = sMessage.Replace("class='visibleOnlyForExtMail' style='display:none;'", "class='visibleForExtMailin'");
                    }
                    // Double-quoted attributes are handled separately, so HTML using either quote
                    // style is covered.
                    if (sMessage.Contains("class=\"visibleOnlyForExtMail\" style=\"display:none;\""))
                    {
                        sMessage = sMessage.Replace("class=\"visibleOnlyForExtMail\" style=\"display:none;\"", "class=\"visibleForExtMailin\"");
                    }
                }
                else if (iMailContentDisable == 1)
                {
                    // Exactly reverses the mode 0 rewrite, so mode 0 followed by mode 1 restores
                    // the original single-quoted or double-quoted markup.
                    if (sMessage.Contains("class='visibleForExtMailin'"))
                    {
                        sMessage = sMessage.Replace("class='visibleForExtMailin'", "class='visibleOnlyForExtMail' style='display:none;'");
                    }
                    if (sMessage.Contains("class=\"visibleForExtMailin\""))
                    {
                        sMessage = sMessage.Replace("class=\"visibleForExtMailin\"", "class=\"visibleOnlyForExtMail\" style=\"display:none;\"");
                    }
                }
                returnValue = ReturnCode.Continue;
            }
            catch (Exception ex)
            {
                // A null sMessage fails on the first Contains call in modes 0 and 1 and ends here
                // with Failed; in any other mode it is never read and the method returns Continue.
                eParams = new List<string>();
                eParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CMAIL, 1, eParams), string.Empty,
                                     -1, -1,
                                     string.Empty, 1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.CheckpointFinally);
                eParams = null;
                oDiag = null;
            }
            return returnValue;
        }
        #endregion
    }
}
