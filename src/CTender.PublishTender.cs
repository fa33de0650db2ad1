/*
 * Publishes a tender. It reads the tender's header row and builds a batch of status updates for
 * the invited vendors, plus one for the tender itself when its status allows. It runs the batch
 * through CDBManager. Only after that batch succeeds does it write the audit entries gathered in
 * oLogs, request scheduled processing for the tender's task and, depending on the tender category,
 * queue invitation mails to each vendor on a background task. Supply tenders also get a mail-log
 * entry and, when none exist yet, time-based notification configurations for bid opening and
 * tender closure. Errors surface as messages on moBaton and through the returned ReturnCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Notifications;
using Wrench_DataContract.Mail;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Returns OK only when the update batch executes. Every early exit and every failure
        /// before that leaves ErrorInvalid. Later work such as mails and notifications never
        /// changes the result, though an exception there still adds an error message.
        /// </summary>
        public CEnumerator.ReturnCode PublishTender(Tender oPublishTender)
        {
            // Starts as ErrorInvalid so each early return reports failure without setting it.
            CEnumerator.ReturnCode nReturnVal = CEnumerator.ReturnCode.ErrorInvalid;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oMessageParameters = null,oIDs=null;
            CTools oTools = null;
            // These -1 defaults survive only when the matching value is never read. When a column
            // value does not parse, int.TryParse below sets its target to 0, not -1.
            int nTenderId = -1, nTenderStatus = -1,nCategoryId=-1, nTaskId = -1;          
            DataSet oParams = null;
            DataSet oSubObjects = null;
            List<string> lstRef = null;
            string sParm = String.Empty;
            DataSet oTenderStatus = new DataSet();
            string sSQL = String.Empty;
            DataSet oVendors = null,oDsMailDetails = null;
            string sMailVendorIdList = string.Empty;
            List<SQL> oSQLs = null;
            String OrderNumber = string.Empty;
            MailList oMailList;
            MailRequest oMailRequest = null;
            CMail oMail = null;
            // Mail lists are numbered from 1 upward, one per vendor row, in the order the rows
            // come back.
            int processId = 1;
            List<int> oOrder = null;
            int nInvalid = -1;
            List<SQL> oSQLParams = null;
            DataSet oDsTenderDetails = null;
            int nNotificationConfigId = -1;
            CNotifications oNotification = new CNotifications(ref moBaton);
            DataSet oDataset = null;
            int? nTenderClosureTemplateId = -1;
            List<LogDetails> oLogs = new List<LogDetails>();
            try
            {
              
                
                // Entry and Exit diagnosis bracket the method, and the Exit call sits in finally
                // so it runs on every return path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oMail = new CMail(ref moBaton);
                // A null tender adds message 2 of the Tender module and returns before any query
                // is built.
                if (oPublishTender == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2, null, 1), "", -1, -1, "", 1,
                        null, CEnumerator.MessageType.Error);
                    return nReturnVal;
                }

              
                // Only an ErrorInvalid result from ValidatePublishTender stops the publish; any
                // other code lets it continue.
                if (ValidatePublishTender(oPublishTender) == CEnumerator.ReturnCode.ErrorInvalid)
                {
                    return nReturnVal;
                }
                // With no TENDER_ID the id stays -1, and every query below is built with -1 as the
                // tender id.
                if (oPublishTender.tenderDetails.TENDER_ID != null)
                {
                    nTenderId = (int)oPublishTender.tenderDetails.TENDER_ID;
                }
                lstRef = new List<string>();
                lstRef.Add(nTenderId.ToString());
                oSQLParams = new List<SQL>();
                // Query 15 of the Tender module, given the tender id, supplies the header row read
                // below.
                oSQLParams.Add(new SQL
                {
                    Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, 15),
                    Parameter = lstRef
                });
                oDsTenderDetails = new DataSet();

                oDsTenderDetails = oDBManager.GetData(oSQLParams);
                // Only the first row is used. If no row comes back, status, category and revision
                // keep -1 and are compared as such below. The vendor updates and query 1022 are
                // still queued.
                if (oDsTenderDetails != null && oDsTenderDetails.Tables.Count > 0 && oDsTenderDetails.Tables[0].Rows.Count > 0)
                {
                    OrderNumber = oDsTenderDetails.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
                    // INT_REV_NO goes into nInvalid, which is later passed to AuditChange after
                    // the tender id.
                    int.TryParse(oDsTenderDetails.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out nInvalid);
                    int.TryParse(oDsTenderDetails.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out nTenderStatus);
                    int.TryParse(oDsTenderDetails.Tables[0].Rows[0]["CATEGORY"].ToString(), out nCategoryId);
                }
  
                oIDs = new List<string>();
                oOrder = new List<int>();
                // Joins the ORIGIN_ID of each publish vendor with commas, e.g. vendors 12 and 40
                // give "12,40". Entries with any other OPERATION_ID are left out.
                sMailVendorIdList = string.Join(",",oPublishTender.tenderVendor.Where(x=>x.OPERATION_ID==(int)CEnumerator.WorkFlow.TENDER_PUBLISH).Select(x => x.ORIGIN_ID).ToList());
                lstRef = new List<string>();
                lstRef.Add(sMailVendorIdList.ToString());
                // The id list is placed into query 289 of the Mail module. Its rows supply the
                // ORIGIN_ID and DEFAULT_USER_ID read for each vendor mail below.
                sParm = CSQLManager.GetSQL(CEnumerator.Modules.Mail, 289, lstRef);
                oSQLs = new List<SQL>();
                oSQLs.Add(new SQL
                {
                    Query = sParm
                });
                oVendors = new DataSet();
                oVendors = oDBManager.GetData(oSQLs);
                // No vendor rows means nothing is published: the method returns ErrorInvalid
                // before any update is built and without adding a message.
                if (oVendors == null || oVendors.Tables.Count < 1 || oVendors.Tables[0].Rows.Count < 1)
                {
                    return nReturnVal;
                }
                // Like the mail list above, this loop only takes entries whose OPERATION_ID is
                // TENDER_PUBLISH.
                for (int idx = 0; idx < oPublishTender.tenderVendor.Count; idx++)
                {
                    if (oPublishTender.tenderVendor[idx].OPERATION_ID != (int)CEnumerator.WorkFlow.TENDER_PUBLISH)
                    {
                        continue;
                    }
                    // Each vendor gets a new parameter set holding only VENDOR_STATUS set to
                    // Tender_Published. It is turned into a SET clause using the client time zone.
                    oParams = new DataSet();
                    CSQLManager.MakeParm(ref oParams, "VENDOR_STATUS", (int)CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Tender.TenderVendorStatus.Tender_Published).ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                    sParm = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParams);

                    lstRef = new List<string>();
                    lstRef.Add(sParm);
                    lstRef.Add(nTenderId.ToString());
                    lstRef.Add(oPublishTender.tenderVendor[idx].ORIGIN_ID.ToString());
                    // Query 1007 takes the SET clause, the tender id and the vendor's ORIGIN_ID in
                    // that order. The statement is only queued in oIDs here and runs later with
                    // the rest of the batch.
                    oIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 1007, lstRef));

                }
                // Only a tender in Ready_For_Publish or Re_bid status moves to Published. From any
                // other status the tender row keeps its status, while the vendor rows and query
                // 1022 still run.
                if (nTenderStatus == (int)CEnumerator.Tender.TenderStatus.Ready_For_Publish || nTenderStatus == (int)CEnumerator.Tender.TenderStatus.Re_bid)
                {
                    oParams = new DataSet();
                    CSQLManager.MakeParm(ref oParams, "TENDER_STATUS", (int)CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Tender.TenderStatus.Published).ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                    CSQLManager.MakeParm(ref oParams, "PUBLISHED_BY", (int)CEnumerator.DBManager.DataTypes.Number, (moBaton.iUserId).ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                    CSQLManager.MakeParm(ref oParams, "PUBLISHED_ON", (int)CEnumerator.DBManager.DataTypes.Text, oTools.GetDate(CEnumerator.TimeAccuracy.Days, false), (int)CEnumerator.DBManager.DBOperators.Set);
                    // AuditChange reads oParams before they become a SET clause and records into
                    // oLogs. Those entries are written out only after the batch succeeds.
                    oTools.AuditChange(oLogs, CEnumerator.Objects.Tender, nTenderId, nInvalid, (int)CEnumerator.WorkFlow.TENDER_PUBLISH, CEnumerator.Objects.NONE, -1, -1, "TENDER_DTL", "TENDER_ID", "", oParams, "", false);
                    sParm = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParams);
                    lstRef = new List<string>();
                    lstRef.Add(sParm);
                    lstRef.Add(nTenderId.ToString());
                    // Query 1001 applies the new status, the publishing user and the day-accurate
                    // publish date to the tender id.
                    oIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 1001, lstRef));

                }
                lstRef = new List<string>();
                lstRef.Add(nTenderId.ToString());
                // Query 1022 is added on every path, so oIDs is never empty when the check below
                // runs.
                oIDs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 1022, lstRef));
                // All queued statements go to ExecuteSQL in one call, in the order they were
                // added: vendor updates, then the tender update if any, then 1022. Anything other
                // than OK leaves ErrorInvalid and skips all follow-up work.
                if (oIDs.Count > 0 && oDBManager.ExecuteSQL(oIDs) == CEnumerator.ReturnCode.OK)
                {
                    nReturnVal = CEnumerator.ReturnCode.OK;

                    CUtility oUtility = new CUtility(ref moBaton);
                    oUtility.LogOperation(oLogs);

                    oSubObjects = new DataSet();
                    CSQLManager.MakeParm(ref oSubObjects, "TENDER_ID", (int)CEnumerator.DBManager.DataTypes.Number, nTenderId.ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                
                    // TASK_ID is looked up on TENDER_DTL by tender id, and a positive task id
                    // triggers a scheduled process request for the publish workflow.
                    oDBManager.GetFieldValue("TENDER_DTL", "TASK_ID", ref nTaskId, oSubObjects);
                    if (nTaskId > 0)
                    {
                        oUtility.ScheduledProcessRequest(nTaskId, CEnumerator.Objects.Tender, (int)CEnumerator.WorkFlow.TENDER_PUBLISH, 0);

                    }
                    // The category read from the header row picks the mail flow. Supply and
                    // Service each mail every vendor row; any other category sends nothing and
                    // creates no notifications.
                    if (nCategoryId == (int)CEnumerator.Tender.TenderCategory.Supply)
                    {
                        oMailRequest = new MailRequest();

                        oMailRequest.mailList = new List<MailList>();
                        oDsMailDetails = new DataSet();
                        // Builds one mail list per vendor row, addressed To that vendor's
                        // DEFAULT_USER_ID and tagged with its ORIGIN_ID and the vendor origin
                        // type. Convert.ToInt32 throws on a value that is not a number. The catch
                        // then adds an error message, but the batch has already run and OK is
                        // returned.
                        for(int idx = 0; idx < oVendors.Tables[0].Rows.Count; idx++)
                        {
                            Dictionary<string, List<string>> dicSubObjectColumns = new Dictionary<string, List<string>>();
                            dicSubObjectColumns.Add(CONSTS.VENDOR_ORIGIN_ID, new List<string> { oVendors.Tables[0].Rows[idx][CEnumerator.Mail.SelectMailMembers.ORIGIN_ID.ToString()].ToString() });
                            dicSubObjectColumns.Add(CONSTS.ORIGIN_TYPE, new List<string> { ((int)CEnumerator.OriginType.VENDOR).ToString() });
                            oMailList = new MailList();
                            oMailList.PROCESS_ID = processId;
                            oMailList.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int>() { nTenderId },
                                OPERATION_ID = (int)CEnumerator.WorkFlow.BAR_SUPPLY_RFQ,
                                SUB_OPERATION_ID = (int)CEnumerator.WorkFlow.BAR_SUPPLY_RFQ_INVITE_VENDORS,
                                SUBJECT = oPublishTender.tenderMail.SUBJECT,
                                MESSAGE = oPublishTender.tenderMail.MESSAGE,
                                EXT_MAIL_TYPE = (int)CEnumerator.ExternalMailTypes.IndividualMail,
                                CONTENT_TYPE = 1,
                              ADDITIONAL_INFORMATION=dicSubObjectColumns
                            };
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            oMailList.mailInternalUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oVendors.Tables[0].Rows[idx]["DEFAULT_USER_ID"].ToString()),
                                MAIL_MODE = (int)CEnumerator.AddMailMemberMode.TO
                            });
                            oMailRequest.mailList.Add(oMailList);
                            processId++;
                            // Vendor ORIGIN_IDs are gathered in row order for the mail-log list
                            // after the loop.
                            oOrder.Add(Convert.ToInt32(oVendors.Tables[0].Rows[idx]["ORIGIN_ID"].ToString()));
                        }
                        // After the vendor lists comes one more list, with the next process id,
                        // carrying the log sub-operation and every gathered vendor id as
                        // SUB_OBJECT_ID. For example, three vendors use process ids 1 to 3 and the
                        // log list gets 4.
                        oMailList = new MailList();
                        oMailList.PROCESS_ID = processId;
                        oMailList.mailHeader = new MailHeader
                        {
                            OBJECT_ID = new List<int>() { nTenderId },
                            SUB_OBJECT_ID = oOrder,
                            OPERATION_ID = (int)CEnumerator.WorkFlow.BAR_SUPPLY_RFQ,
                            SUB_OPERATION_ID = (int)CEnumerator.WorkFlow.BAR_SUPPLY_RFQ_MAIL_LOG,
                            EXT_MAIL_TYPE = (int)CEnumerator.ExternalMailTypes.IndividualMail,
                            CONTENT_TYPE = 1,
                        };
                        oMailRequest.mailList.Add(oMailList);
                        // Mails are inserted only when FrameMailStructure returns OK and produces
                        // at least one row.
                        if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.OK && oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            CUtility oUtility1 = new CUtility(ref moBaton);

                            // The background mail object is built on a baton obtained from
                            // CopyBaton rather than on moBaton itself.
                            CBaton oThreadBaton = oUtility1.CopyBaton(moBaton);
                            CMail oMailThread = new CMail(ref oThreadBaton);

                            // The task is started and not awaited, so the method can return before
                            // the mail rows are inserted, and an insert failure does not change
                            // the returned code.
                            System.Threading.Tasks.Task.Factory.StartNew(() =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Insert, ref oDsMailDetails, true, true);
                            });
                        }
                        // Looks for an existing time-based Bid_opening notification for this
                        // tender. A new configuration is created only when the lookup leaves an id
                        // below 1, so publishing the same tender again does not add a second one.
                        DataSet oDsNofConfig = new DataSet();
                        CSQLManager.MakeParm(ref oDsNofConfig, "OBJECT_TYPE", (int)CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Objects.Tender).ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                        CSQLManager.MakeParm(ref oDsNofConfig, "OBJECT_ID", (int)CEnumerator.DBManager.DataTypes.Number, nTenderId.ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                        CSQLManager.MakeParm(ref oDsNofConfig, "NOTIFICATION_TRIGGERING_TYPE", (int)CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.NotificationTriggeringType.Time_Based).ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                        CSQLManager.MakeParm(ref oDsNofConfig, "NOTIFICATION_EVENT_TYPE", (int)CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.NotificationEvent.Bid_opening).ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                        oDBManager.GetFieldValue<int>("NOTIFICATION_CONFIG", "NOTIFICATION_ID", ref nNotificationConfigId, oDsNofConfig);
                        if (nNotificationConfigId < 1)
                        {
                            List<NotificationActioneeType> oNotificationActionee = new List<NotificationActioneeType>();
                            oNotificationActionee.Add(new NotificationActioneeType()
                            {
                                OPERATION_ID = 1,
                                ACTIONEE_TYPE = (int) CEnumerator.NotificationActionee.Requester
                            });
                            // The bid opening configuration notifies the requester only, with zero
                            // duration and no mail template set.
                            oNotification.CreateNotificationConfiguration(new NotificationConfiguration()
                            {
                                PROCESS_ID = 1,
                                notificationSettings = new NotificationSettings()
                                {
                                    OPERATION_ID = 1,
                                    OBJECT_TYPE = (int)CEnumerator.Objects.Tender,
                                    OBJECT_ID = nTenderId,
                                    OBJECT_SUB_TYPE = (int)CEnumerator.NotificationObjectSubType.Tender,
                                    DESCRIPTION = "Bid opening mail for tender publishing",
                                    DURATION = 0,
                                    NOTIFICATION_EVENT_TYPE = (int)CEnumerator.NotificationEvent.Bid_opening,
                                    NOTIFICATION_TRIGGERING_TYPE = (int)CEnumerator.NotificationTriggeringType.Time_Based
                                },
                                notificationActioneeTypes = oNotificationActionee
                            });
                        }
                        // Reset before the second lookup so an id found for bid opening cannot
                        // satisfy the tender closure check.
                        nNotificationConfigId = -1;
                        oDsNofConfig = new DataSet();
                        CSQLManager.MakeParm(ref oDsNofConfig, "OBJECT_TYPE", (int)CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Objects.Tender).ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                        CSQLManager.MakeParm(ref oDsNofConfig, "OBJECT_ID", (int)CEnumerator.DBManager.DataTypes.Number, nTenderId.ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                        CSQLManager.MakeParm(ref oDsNofConfig, "NOTIFICATION_TRIGGERING_TYPE", (int)CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.NotificationTriggeringType.Time_Based).ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                        CSQLManager.MakeParm(ref oDsNofConfig, "NOTIFICATION_EVENT_TYPE", (int)CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.NotificationEvent.Tender_Closure_Time).ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                        oDBManager.GetFieldValue<int>("NOTIFICATION_CONFIG", "NOTIFICATION_ID", ref nNotificationConfigId, oDsNofConfig);
                        oDataset = new DataSet();
                        CSQLManager.MakeParm(ref oDataset, "TENDER_ID", (int)CEnumerator.DBManager.DataTypes.Number, nTenderId.ToString(), (int)CEnumerator.DBManager.DBOperators.Set);
                        // The closure template is read from TENDER_SETTINGS for this tender and
                        // passed on as MAIL_TEMPLATE_ID; it keeps -1 unless this read changes it.
                        oDBManager.GetFieldValue("TENDER_SETTINGS", "CLOSURE_TEMPLATE_ID", ref nTenderClosureTemplateId, oDataset);
                        if (nNotificationConfigId < 1)
                        {
                            // Unlike bid opening, tender closure notifies both requester and
                            // bidder and uses the NewTender object sub-type, again only when no
                            // matching configuration was found.
                            List<NotificationActioneeType> oNotificationActionee = new List<NotificationActioneeType>();
                            oNotificationActionee.Add(new NotificationActioneeType()
                            {
                                OPERATION_ID = 1,
                                ACTIONEE_TYPE = (int)CEnumerator.NotificationActionee.Requester
                            });
                            oNotificationActionee.Add(new NotificationActioneeType()
                            {
                                OPERATION_ID = 1,
                                ACTIONEE_TYPE = (int)CEnumerator.NotificationActionee.Bidder
                            });
                            oNotification.CreateNotificationConfiguration(new NotificationConfiguration()
                            {
                                PROCESS_ID = 1,
                                notificationSettings = new NotificationSettings()
                                {
                                    OPERATION_ID = 1,
                                    OBJECT_TYPE = (int)CEnumerator.Objects.Tender,
                                    OBJECT_ID = nTenderId,
                                    OBJECT_SUB_TYPE = (int)CEnumerator.NotificationObjectSubType.NewTender,
                                    DESCRIPTION = "Tender closure mail for tender publishing",
                                    DURATION = 0,
                                    NOTIFICATION_EVENT_TYPE = (int)CEnumerator.NotificationEvent.Tender_Closure_Time,
                                    NOTIFICATION_TRIGGERING_TYPE = (int)CEnumerator.NotificationTriggeringType.Time_Based,
                                    MAIL_TEMPLATE_ID = nTenderClosureTemplateId
                                },
                                notificationActioneeTypes = oNotificationActionee
                            });
                        }
                    }
                       
                 
                    else if (nCategoryId == (int)CEnumerator.Tender.TenderCategory.Service)
                    {
                        // Service tenders send the same per-vendor invitations with the service
                        // workflow ids. They add no mail-log list and create no notification
                        // configurations, so the ids gathered in oOrder are not used on this path.
                        oMailRequest = new MailRequest();

                        oMailRequest.mailList = new List<MailList>();
                        oDsMailDetails = new DataSet();
                        for (int idx = 0; idx < oVendors.Tables[0].Rows.Count; idx++)
                        {
                           Dictionary<string, List<string>> dicSubObjectColumns = new Dictionary<string, List<string>>();
                            dicSubObjectColumns.Add(CONSTS.VENDOR_ORIGIN_ID, new List<string> {  oVendors.Tables[0].Rows[idx][CEnumerator.Mail.SelectMailMembers.ORIGIN_ID.ToString()].ToString() });
                            dicSubObjectColumns.Add(CONSTS.ORIGIN_TYPE, new List<string> { ((int)CEnumerator.OriginType.VENDOR).ToString() });

                            oMailList = new MailList();
                            oMailList.PROCESS_ID = processId;
                            oMailList.mailHeader = new MailHeader
                            {
                                OBJECT_ID = new List<int>() { nTenderId },
                                OPERATION_ID = (int)CEnumerator.WorkFlow.BAR_SERVICE_RFQ,
                                SUB_OPERATION_ID = (int)CEnumerator.WorkFlow.BAR_SERVICE_RFQ_INVITE_VENDORS,
                                SUBJECT = oPublishTender.tenderMail.SUBJECT,
                                MESSAGE = oPublishTender.tenderMail.MESSAGE,
                                EXT_MAIL_TYPE = (int)CEnumerator.ExternalMailTypes.IndividualMail,
                                CONTENT_TYPE =1,
                              ADDITIONAL_INFORMATION = dicSubObjectColumns
                            };
                            oMailList.mailInternalUsers = new List<MailInternalUser>();
                            oMailList.mailInternalUsers.Add(new MailInternalUser
                            {
                                USER_ID = Convert.ToInt32(oVendors.Tables[0].Rows[idx]["DEFAULT_USER_ID"].ToString()),
                                MAIL_MODE = (int)CEnumerator.AddMailMemberMode.TO
                            });
                            // Incrementing before the list is added changes nothing, since
                            // PROCESS_ID was already set on the list.
                            processId++;
                            oOrder.Add(Convert.ToInt32(oVendors.Tables[0].Rows[idx]["ORIGIN_ID"].ToString()));
                            oMailRequest.mailList.Add(oMailList);
                        }
                     
                        // Same condition as the supply branch, written as two nested checks:
                        // inserts run only on OK with at least one framed row.
                        if (oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails) == CEnumerator.ReturnCode.OK)
                        {
                            if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                            {
                                CUtility oUtility1 = new CUtility(ref moBaton);

                                CBaton oThreadBaton = oUtility1.CopyBaton(moBaton);
                                CMail oMailThread = new CMail(ref oThreadBaton);

                                System.Threading.Tasks.Task.Factory.StartNew(() =>
                                {
                                    oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Insert, ref oDsMailDetails, true, true);
                                });
                            }

                        }
                      
                    }
                }
              
            }
            catch (Exception exc)
            {
                // Any exception adds message 1 of the Tender module with the exception text. The
                // return code stays whatever was set before the throw, so a failure after the
                // batch still returns OK.
                oMessageParameters = new List<string>();
                oMessageParameters.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 1, oMessageParameters, 1), "", -1, -1, "", 1,
                    null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every exit, including the early returns, before the local references are
                // released.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null; oIDs = null;
                oTools = null;
                oMessageParameters = null;
                oParams = null;
                oSubObjects = null;

                lstRef = null;
                oTenderStatus = new DataSet();
                oVendors = null;
                oSQLs = null;
                OrderNumber = null;
                oOrder = null; oLogs = null;
                oDsTenderDetails = null;
                oDataset = null;

            }

            // Reached after the full path or after the catch, with the code set by the batch
            // result.
            return nReturnVal;

        }

    }
}
