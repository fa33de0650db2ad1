/*
 * Validates a request to update a stored notification configuration before it is saved, returning
 * Success or Failure and adding messages to moBaton.Messages when it rejects. It first checks that
 * the notification id exists. It then reads the stored configuration to learn its object type,
 * sub-type and object id, and runs a read-permission check on that object. Next it validates the
 * optional event type, triggering type and mail template. For resources, actionee types and
 * more-info entries it rejects repeated ADD entries, applies the request's DELETE and ADD entries
 * to the stored rows in memory to find clashes, and checks each entry against enums or master
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Radar;
using Newtonsoft.Json;
using static Wrench_Shared.CEnumerator;
using Notifications = Wrench_DataContract.Notifications;

namespace PelvaNix
{
    public partial class CNotifications
    {
        /// <summary>
        /// Checks run in a fixed order and the first failing check returns at once, so only the
        /// first problem found is reported. Most failing checks add exactly one message; the
        /// permission checks add none here.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateNotificationConfiguration(Notifications.NotificationConfiguration oNotificationConfiguration)
        {
            // Starts as Failure so every early return and the catch path report failure; Success
            // is assigned only once control reaches the end of the try block.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSec = new CSecurity(ref moBaton);
            List<string> lstData = null;
            List<string> lstParams = null;
            List<CMessage> lstMessages = new List<CMessage>();
            Boolean bValidDetails = true;
            DataSet oDSParams = null;
            string sTable = null;
            string sField = null;
            int iMessageCode = -1;
            DataSet oDSSettingData = null;
            DataRow[] oRow = null;
            DataSet oDSConfigData = null;
            int iObjectType = -1;
            int iObjectSubType = -1;
            int iObjectId = -1;
            CEnumerator.Objects eObjectType = CEnumerator.Objects.NONE;
            // Records which module's actionee enum applies later. It stays empty for transmittal
            // sub-types and when no stored configuration row is found, and then no actionee enum
            // check runs.
            string sSecurityName = String.Empty;
            // Starts true so that an actionee type is accepted when none of the module branches
            // below assigns it.
            bool bSecurity = true;

            try
            {
                // Diagnosis is switched on here and off in the finally block, so it is switched
                // off on every exit, including the early returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON);
                // The generic input check comes first; whatever messages it produced are copied
                // into moBaton.Messages before returning Failure.
                if (!oTools.ValidateInputData(oNotificationConfiguration, ref lstMessages))
                {
                    if (lstMessages != null && lstMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(lstMessages);
                    }
                    return eReturnCode;
                }
                // The settings must carry a positive NOTIFICATION_ID. For example, 0 or -3 is
                // rejected with message 2 before any database access.
                if (oNotificationConfiguration == null || oNotificationConfiguration.notificationSettings.NOTIFICATION_ID == null || oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.Value <= 0)
                {
                    bValidDetails = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 2), "");
                    return eReturnCode;
                }

                oDSParams = new DataSet();

                // A single equality parameter on NOTIFICATION_ID, which the row count below uses.
                CSQLManager.MakeParm(ref oDSParams, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.NUM, oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                // An update only applies to a configuration already in NOTIFICATION_CONFIG; zero
                // matching rows gives message 5.
                if (oDBMgr.GetRowCount("NOTIFICATION_CONFIG", "NOTIFICATION_ID", oDSParams) == 0)
                {
                    bValidDetails = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 5), "");
                    return eReturnCode;
                }
                // Get notification configuration mode and object details
                lstParams = new List<string>();
                lstParams.Add(oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.ToString());
                oDSConfigData = new DataSet();
                // Object details are read from the stored configuration rather than from the
                // request, so the permission checks below apply to the object the configuration is
                // already attached to.
                oDSConfigData = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.NOTIFICATION, (int)CEnumerator.Notification.QueryType.GetConfigDetails, lstParams), false);
                // When the query returns no row, the whole object-type switch is skipped and
                // validation goes on with sSecurityName empty.
                if (oDSConfigData != null && oDSConfigData.Tables.Count > 0 && oDSConfigData.Tables[0].Rows.Count > 0)
                {
                    // int.TryParse leaves 0 in the target when a column value does not parse,
                    // replacing the -1 start value.
                    int.TryParse(oDSConfigData.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                    int.TryParse(oDSConfigData.Tables[0].Rows[0]["OBJECT_SUB_TYPE"].ToString(), out iObjectSubType);
                    int.TryParse(oDSConfigData.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);

                    // Validate object type, object sub type and object id
                    // It is not mandatory to pass object sub type, but if passed should be valid
                    eObjectType = (CEnumerator.Objects)iObjectType;
                    // Order and TRANSMITTAL share one inner switch on the stored sub-type.
                    // USER_GROUP and TENDER only record a module name and get no permission check.
                    // Any other type fails with message 23.
                    switch (eObjectType)
                    {
                        case CEnumerator.Objects.Order: // CreateNotificationConfiguration writes project rules under the order
                        case CEnumerator.Objects.TRANSMITTAL:
                            // Each sub-type is accepted under either of its two enum values; an
                            // unrecognised sub-type fails with message 19.
                            switch ((CEnumerator.Objects)iObjectSubType)
                            {
                                case CEnumerator.Objects.Transmittal: // as CreateNotificationConfiguration writes it
                                case CEnumerator.Objects.TRANSMITTAL_TYPE:
                                    // OBJECT_SUB_ID is optional for transmittal sub-types, but
                                    // when given it must match a TRANSMITTAL_CODE_ID in
                                    // TRANSMITTAL_TYPE_MSTR, else message 14.
                                    if (oNotificationConfiguration.notificationSettings.OBJECT_SUB_ID != null)
                                    {
                                        oDSParams = new DataSet();
                                        CSQLManager.MakeParm(ref oDSParams, "TRANSMITTAL_CODE_ID", CEnumerator.DBManager.DataTypes.NUM, oNotificationConfiguration.notificationSettings.OBJECT_SUB_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                        if (oDBMgr.GetRowCount("TRANSMITTAL_TYPE_MSTR", "TRANSMITTAL_CODE_ID", oDSParams) == 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 14), "");
                                            return eReturnCode;
                                        }
                                    }
                                    break;
                                case CEnumerator.Objects.SNAG: // as CreateNotificationConfiguration writes it
                                case CEnumerator.Objects.SNAGLIST:
                                    sSecurityName = "SnagList";
                                    // Read access to the stored object id must be GRANTED for
                                    // moBaton.msLoginName. Otherwise Failure is returned without a
                                    // message being added in this method; the same holds for the
                                    // other permission checks.
                                    if (oSec.CheckSecurity<CEnumerator.SnagList.Security>(CEnumerator.Objects.SNAGLIST, iObjectId, CEnumerator.SnagList.Security.R, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                                    {
                                        return eReturnCode;
                                    }
                                    break;
                                case CEnumerator.Objects.Issue: // as CreateNotificationConfiguration writes it
                                case CEnumerator.Objects.ISSUELIST:
                                    sSecurityName = "IssueList";
                                    if (oSec.CheckSecurity<CEnumerator.IssueList.Security>(CEnumerator.Objects.ISSUELIST, iObjectId, CEnumerator.IssueList.Security.R, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                                    {
                                        return eReturnCode;
                                    }
                                    break;
                                case CEnumerator.Objects.NCRSafety: // as CreateNotificationConfiguration writes it
                                case CEnumerator.Objects.NCR_S:
                                    sSecurityName = "NCRSafety";
                                    if (oSec.CheckSecurity<CEnumerator.NCRSafety.Security>(CEnumerator.Objects.NCR_S, iObjectId, CEnumerator.NCRSafety.Security.R, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                                    {
                                        return eReturnCode;
                                    }
                                    break;
                                case CEnumerator.Objects.NCRQuality: // as CreateNotificationConfiguration writes it
                                case CEnumerator.Objects.NCR_Q:
                                    sSecurityName = "NCRQuality";
                                    if (oSec.CheckSecurity<CEnumerator.NCRQuality.Security>(CEnumerator.Objects.NCR_Q, iObjectId, CEnumerator.NCRQuality.Security.R, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                                    {
                                        return eReturnCode;
                                    }
                                    break;
                                case CEnumerator.Objects.RISK:
                                    // The risk check is made against HR_RISK_MGMT, and
                                    // sSecurityName is set only after the check succeeds, not
                                    // before it as in the cases above.
                                    if (oSec.CheckSecurity<CEnumerator.Risk.Security>(CEnumerator.Objects.HR_RISK_MGMT, iObjectId, CEnumerator.Risk.Security.R, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                                    {
                                        return eReturnCode;
                                    }
                                    sSecurityName = "Risk";
                                    break;
                                default:
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 19), "");
                                    return eReturnCode;
                            }
                            break;
                        case CEnumerator.Objects.USER_GROUP:
                            sSecurityName = "UserGroupAdministrator";
                            break;
                        case CEnumerator.Objects.TENDER:
                            sSecurityName = "Tender";
                            break;
                        default:
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 23), "");
                            return eReturnCode;
                    }

                }


                // The event type is optional; when present it must be a defined EventType value,
                // and message 3 gets the field label as its parameter.
                if (oNotificationConfiguration.notificationSettings.NOTIFICATION_EVENT_TYPE != null)
                {
                    if (!Enum.IsDefined(typeof(CEnumerator.Notification.EventType), oNotificationConfiguration.notificationSettings.NOTIFICATION_EVENT_TYPE.Value))
                    {
                        lstParams = new List<string>();
                        lstParams.Add("Notification event type ");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 3, lstParams), "");
                        return eReturnCode;
                    }
                }

                // The triggering type is optional too; an undefined value gives message 11.
                if (oNotificationConfiguration.notificationSettings.NOTIFICATION_TRIGGERING_TYPE != null)
                {
                    if (!Enum.IsDefined(typeof(CEnumerator.Notification.TriggeringType), oNotificationConfiguration.notificationSettings.NOTIFICATION_TRIGGERING_TYPE.Value))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 11), "");
                        return eReturnCode;
                    }
                }

                // A null or Int32.MinValue MAIL_TEMPLATE_ID counts as not supplied. Any other
                // value must exist in TRANS_MAIL_TMPL_MSTR, else message 18.
                if (oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID != null && oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID != Int32.MinValue)
                {
                    oDSParams = new DataSet();

                    CSQLManager.MakeParm(ref oDSParams, "TRANS_MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.NUM, oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    if (oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID != null && oDBMgr.GetRowCount("TRANS_MAIL_TMPL_MSTR", "TRANS_MAIL_TMPL_ID", oDSParams) == 0)
                    {
                        bValidDetails = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 18), "");
                        return eReturnCode;
                    }
                }
                // A null or empty resource list skips every resource check.
                if (oNotificationConfiguration.notificationResources != null && oNotificationConfiguration.notificationResources.Count > 0)
                {
                    // Anonymous types compare by value. Two ADD entries with type, mode and id
                    // (1,2,10) give a count of 2 against 1 distinct and fail with message 20.
                    if (oNotificationConfiguration.notificationResources.Where(x => x.OPERATION_ID == EditOperationType.ADD).Count() != oNotificationConfiguration.notificationResources.Where(x => x.OPERATION_ID == EditOperationType.ADD).Select(x => new { x.RESOURCE_TYPE, x.RESOURCE_MODE, x.RESOURCE_ID }).Distinct().Count())
                    {
                        bValidDetails = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 20), "");
                        return eReturnCode;
                    }

                    lstParams = new List<string>();
                    lstParams.Add(oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.ToString());
                    oDSSettingData = new DataSet();
                    // Loads the stored resource rows for this notification so the request's edits
                    // can be applied to them in memory and the result checked for clashes.
                    oDSSettingData = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.NOTIFICATION, (int)CEnumerator.Notification.QueryType.GetResourceDetails, lstParams), false);
                    // The merge check only runs when stored rows exist; otherwise only the
                    // ADD-only duplicate check above applies.
                    if (oDSSettingData != null && oDSSettingData.Tables.Count > 0 && oDSSettingData.Tables[0].Rows.Count > 0)
                    {
                        // Holds the request's DELETE entries, which are taken out of the loaded
                        // rows before the ADD entries are appended.
                        var lstResourcesFromDB = oNotificationConfiguration.notificationResources.Where(x => x.OPERATION_ID == EditOperationType.DELETE).ToList();
                        // Values returned from DB and below sections causes conflic, remove all matching entries
                        for (var i = 0; i < lstResourcesFromDB.Count; i++)
                        {
                            // The filter matches all four key columns. Only the first matching row
                            // is removed for each DELETE entry, and a DELETE with no stored match
                            // changes nothing.
                            oRow = oDSSettingData.Tables[0].Select("NOTIFICATION_ID = " + oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.ToString() + " AND RESOURCE_TYPE =" + lstResourcesFromDB[i].RESOURCE_TYPE + " AND RESOURCE_MODE =" + lstResourcesFromDB[i].RESOURCE_MODE + " AND RESOURCE_ID=" + lstResourcesFromDB[i].RESOURCE_ID);
                            if (oRow != null && oRow.Length > 0)
                            {
                                oDSSettingData.Tables[0].Rows.Remove(oRow[0]);
                                oDSSettingData.Tables[0].AcceptChanges();
                            }
                        }
                        // ADD entries are appended as new rows, so the table then holds the
                        // resource set as it would be after the update.
                        var lstAdded = oNotificationConfiguration.notificationResources.Where(x => x.OPERATION_ID == EditOperationType.ADD).ToList();
                        for (var i = 0; i < lstAdded.Count; i++)
                        {
                            DataRow oTempRow = oDSSettingData.Tables[0].NewRow();
                            oTempRow["NOTIFICATION_ID"] = oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.ToString();
                            oTempRow["RESOURCE_TYPE"] = lstAdded[i].RESOURCE_TYPE;
                            oTempRow["RESOURCE_MODE"] = lstAdded[i].RESOURCE_MODE;
                            oTempRow["RESOURCE_ID"] = lstAdded[i].RESOURCE_ID;
                            oDSSettingData.Tables[0].Rows.Add(oTempRow);
                        }
                        // The appended rows are committed before the merged table is compared for
                        // duplicates.
                        oDSSettingData.AcceptChanges();

                        // All the values from DB and values for adding should be distinct
                        if (oDSSettingData.Tables[0].AsEnumerable().Select(row => new
                        {
                            NOTIFICATION_ID = Convert.ToInt32(row.Field<Int32?>("NOTIFICATION_ID")),
                            RESOURCE_TYPE = Convert.ToInt32(row["RESOURCE_TYPE"]),
                            RESOURCE_MODE = Convert.ToInt32(row["RESOURCE_MODE"]),
                            RESOURCE_ID = Convert.ToInt32(row.Field<Int32?>("RESOURCE_ID"))
                        }).ToList().Distinct().Count() != oDSSettingData.Tables[0].Rows.Count)
                        {
                            // A repeated key in the merged set ends here. Example: stored (1,2,10)
                            // and (1,2,11), and the request deletes (1,2,10) and adds (1,2,11).
                            // The table then holds (1,2,11) twice, giving 1 distinct against 2
                            // rows and message 20. Null ids read through Field<Int32?> become 0 in
                            // the comparison.
                            bValidDetails = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 20), "");
                            return eReturnCode;
                        }
                    }

                    // Every resource in the request is checked here, DELETE entries included.
                    // RESOURCE_MODE must be a MailMode value (message 12); the type and id checks
                    // run only when RESOURCE_TYPE is set.
                    for (int i = 0; i < oNotificationConfiguration.notificationResources.Count; i++)
                    {
                        if (!Enum.IsDefined(typeof(CEnumerator.Mail.MailMode), (int)oNotificationConfiguration.notificationResources[i].RESOURCE_MODE))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 12), "");
                            return eReturnCode;
                        }
                        if (oNotificationConfiguration.notificationResources[i].RESOURCE_TYPE != null)
                        {
                            // A RESOURCE_TYPE that is not a defined ResourceType value gives
                            // message 10.
                            if (!Enum.IsDefined(typeof(CEnumerator.Notification.ResourceType), oNotificationConfiguration.notificationResources[i].RESOURCE_TYPE.Value))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 10), "");
                                return eReturnCode;
                            }
                            // Chooses the master table, key column and message by resource type:
                            // USER_MSTR for users (15), USER_GROUP_MSTR for groups (16) and
                            // EMAIL_ADDRESS_BOOK_MST for address-book entries (17).
                            if (oNotificationConfiguration.notificationResources[i].RESOURCE_TYPE == (Int32)CEnumerator.Notification.ResourceType.USER)
                            {
                                sTable = "USER_MSTR";
                                sField = "USER_ID";
                                iMessageCode = 15;
                            }
                            else if (oNotificationConfiguration.notificationResources[i].RESOURCE_TYPE == (Int32)CEnumerator.Notification.ResourceType.GROUP)
                            {
                                sTable = "USER_GROUP_MSTR";
                                sField = "GROUP_CODE";
                                iMessageCode = 16;
                            }
                            else if (oNotificationConfiguration.notificationResources[i].RESOURCE_TYPE == (Int32)CEnumerator.Notification.ResourceType.EMAIL_ADDRESS)
                            {
                                sTable = "EMAIL_ADDRESS_BOOK_MST";
                                sField = "EMAIL_ADDRESS_ID";
                                iMessageCode = 17;
                            }
                            oDSParams = new DataSet();
                            CSQLManager.MakeParm(ref oDSParams, sField, CEnumerator.DBManager.DataTypes.NUM, oNotificationConfiguration.notificationResources[i].RESOURCE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            // No row with this RESOURCE_ID in the chosen table rejects the
                            // resource with the message chosen above.
                            if (oDBMgr.GetRowCount(sTable, sField, oDSParams) == 0)
                            {
                                bValidDetails = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, iMessageCode), "");
                                return eReturnCode;
                            }
                        }
                    }
                }

                // Actionee types follow the same steps as resources but are keyed by ACTIONEE_TYPE
                // alone, and duplicates give message 22.
                if (oNotificationConfiguration.notificationActioneeTypes != null && oNotificationConfiguration.notificationActioneeTypes.Count > 0)
                {
                    // For example, two ADD entries with ACTIONEE_TYPE 4 count 2 against 1 distinct
                    // and are rejected.
                    if (oNotificationConfiguration.notificationActioneeTypes.Where(x => x.OPERATION_ID == EditOperationType.ADD).Count() != oNotificationConfiguration.notificationActioneeTypes.Where(x => x.OPERATION_ID == EditOperationType.ADD).Select(x => x.ACTIONEE_TYPE).Distinct().Count())
                    {
                        bValidDetails = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 22), "");
                        return eReturnCode;
                    }

                    lstParams = new List<string>();
                    lstParams.Add(oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.ToString());
                    oDSSettingData = new DataSet();
                    // Stored actionee rows for this notification, used for the merged duplicate
                    // check.
                    oDSSettingData = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.NOTIFICATION, (int)CEnumerator.Notification.QueryType.GetActioneeDetails, lstParams), false);
                    if (oDSSettingData != null && oDSSettingData.Tables.Count > 0 && oDSSettingData.Tables[0].Rows.Count > 0)
                    {
                        var lstActioneesFromDB = oNotificationConfiguration.notificationActioneeTypes.Where(x => x.OPERATION_ID == EditOperationType.DELETE).ToList();
                        // Values returned from DB and below sections causes conflic, remove all matching entries
                        for (var i = 0; i < lstActioneesFromDB.Count; i++)
                        {
                            // Only the first stored row with this ACTIONEE_TYPE is removed for
                            // each DELETE entry.
                            oRow = oDSSettingData.Tables[0].Select("NOTIFICATION_ID = " + oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.ToString() + " AND ACTIONEE_TYPE =" + lstActioneesFromDB[i].ACTIONEE_TYPE);
                            if (oRow != null && oRow.Length > 0)
                            {
                                oDSSettingData.Tables[0].Rows.Remove(oRow[0]);
                                oDSSettingData.Tables[0].AcceptChanges();
                            }
                        }
                        var lstAdded = oNotificationConfiguration.notificationActioneeTypes.Where(x => x.OPERATION_ID == EditOperationType.ADD).ToList();
                        for (var i = 0; i < lstAdded.Count; i++)
                        {
                            DataRow oTempRow = oDSSettingData.Tables[0].NewRow();
                            oTempRow["NOTIFICATION_ID"] = oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.ToString();
                            oTempRow["ACTIONEE_TYPE"] = lstAdded[i].ACTIONEE_TYPE;
                            oDSSettingData.Tables[0].Rows.Add(oTempRow);
                        }
                        oDSSettingData.AcceptChanges();

                        // All the values from DB and values for adding should be distinct
                        if (oDSSettingData.Tables[0].AsEnumerable().Select(row => new
                        {
                            NOTIFICATION_ID = Convert.ToInt32(row.Field<Int32?>("NOTIFICATION_ID")),
                            ACTIONEE_TYPE = Convert.ToInt32(row.Field<Int32?>("ACTIONEE_TYPE"))
                        }).ToList().Distinct().Count() != oDSSettingData.Tables[0].Rows.Count)
                        {
                            // Example: type 4 is stored and the request adds 4 without deleting
                            // it. The merged table holds 4 twice and the request is rejected.
                            bValidDetails = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 22), "");
                            return eReturnCode;
                        }
                    }

                    // Each actionee type must be defined in the actionee enum of the module named
                    // in sSecurityName. USER_GROUP and TENDER share the general notification enum;
                    // with any other name no branch runs and bSecurity stays true.
                    for (int i = 0; i < oNotificationConfiguration.notificationActioneeTypes.Count; i++)
                    {
                        if (sSecurityName == "SnagList")
                        {
                            bSecurity = Enum.IsDefined(typeof(CEnumerator.SnagList.NotificationActionee), oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE.Value);
                        }
                        else if (sSecurityName == "IssueList")
                        {
                            bSecurity = Enum.IsDefined(typeof(CEnumerator.IssueList.NotificationActionee), oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE.Value);
                        }
                        else if (sSecurityName == "NCRQuality")
                        {
                            bSecurity = Enum.IsDefined(typeof(CEnumerator.NCRQuality.NotificationActionee), oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE.Value);
                        }
                        else if (sSecurityName == "NCRSafety")
                        {
                            bSecurity = Enum.IsDefined(typeof(CEnumerator.NCRSafety.NotificationActionee), oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE.Value);
                        }
                        else if (sSecurityName == "Risk")
                        {
                            bSecurity = Enum.IsDefined(typeof(CEnumerator.Risk.NotificationActionee), oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE.Value);
                        }
                        else if (sSecurityName == "UserGroupAdministrator" 
                            || sSecurityName == "Tender")
                        {
                            bSecurity = Enum.IsDefined(typeof(CEnumerator.Notification.ActineeType), oNotificationConfiguration.notificationActioneeTypes[i].ACTIONEE_TYPE.Value);
                        }
                        if (!bSecurity)
                        {
                            // An actionee type not valid for the module gives message 21.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 21), "");
                            return eReturnCode;
                        }
                    }
                }
                // More-info entries repeat the same steps keyed by MORE_INFO_TYPE, and duplicates
                // use message 22, as actionee types do.
                if (oNotificationConfiguration.notificationMoreInfo != null && oNotificationConfiguration.notificationMoreInfo.Count > 0)
                {
                    if (oNotificationConfiguration.notificationMoreInfo.Where(x => x.OPERATION_ID == EditOperationType.ADD).Count() != oNotificationConfiguration.notificationMoreInfo.Where(x => x.OPERATION_ID == EditOperationType.ADD).Select(x => x.MORE_INFO_TYPE).Distinct().Count())
                    {
                        bValidDetails = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 22), "");
                        return eReturnCode;
                    }
                    lstParams = new List<string>();
                    lstParams.Add(oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.ToString());
                    oDSSettingData = new DataSet();
                    // Stored more-info rows for this notification, against which the request's
                    // edits are merged.
                    oDSSettingData = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.NOTIFICATION, (int)CEnumerator.Notification.QueryType.GetMoreInfoDetails, lstParams), false);
                    if (oDSSettingData != null && oDSSettingData.Tables.Count > 0 && oDSSettingData.Tables[0].Rows.Count > 0)
                    {
                        var lstMoreInfosFromDB = oNotificationConfiguration.notificationMoreInfo.Where(x => x.OPERATION_ID == EditOperationType.DELETE).ToList();
                        // Values returned from DB and below sections causes conflic, remove all matching entries
                        for (var i = 0; i < lstMoreInfosFromDB.Count; i++)
                        {
                            // Only the first stored row with this MORE_INFO_TYPE is removed for
                            // each DELETE entry.
                            oRow = oDSSettingData.Tables[0].Select("NOTIFICATION_ID = " + oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.ToString() + " AND MORE_INFO_TYPE =" + lstMoreInfosFromDB[i].MORE_INFO_TYPE);
                            if (oRow != null && oRow.Length > 0)
                            {
                                oDSSettingData.Tables[0].Rows.Remove(oRow[0]);
                                oDSSettingData.Tables[0].AcceptChanges();
                            }
                        }
                        var lstAdded = oNotificationConfiguration.notificationMoreInfo.Where(x => x.OPERATION_ID == EditOperationType.ADD).ToList();
                        for (var i = 0; i < lstAdded.Count; i++)
                        {
                            DataRow oTempRow = oDSSettingData.Tables[0].NewRow();
                            oTempRow["NOTIFICATION_ID"] = oNotificationConfiguration.notificationSettings.NOTIFICATION_ID.ToString();
                            oTempRow["MORE_INFO_TYPE"] = lstAdded[i].MORE_INFO_TYPE;
                            oDSSettingData.Tables[0].Rows.Add(oTempRow);
                        }
                        oDSSettingData.AcceptChanges();

                        // All the values from DB and values for adding should be distinct
                        if (oDSSettingData.Tables[0].AsEnumerable().Select(row => new
                        {
                            NOTIFICATION_ID = Convert.ToInt32(row.Field<Int32?>("NOTIFICATION_ID")),
                            MORE_INFO_TYPE = Convert.ToInt32(row["MORE_INFO_TYPE"])
                        }).ToList().Distinct().Count() != oDSSettingData.Tables[0].Rows.Count)
                        {
                            // Example: stored type 2 plus an ADD of 2 with no matching DELETE
                            // gives 1 distinct against 2 rows.
                            bValidDetails = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 22), "");
                            return eReturnCode;
                        }
                    }
                    // Each entry, DELETE ones included, must be a defined MoreInfoType value;
                    // otherwise message 19 is returned, the same code used for an unknown
                    // sub-type.
                    for (int i = 0; i < oNotificationConfiguration.notificationMoreInfo.Count; i++)
                    {
                        if (!Enum.IsDefined(typeof(CEnumerator.Notification.MoreInfoType), oNotificationConfiguration.notificationMoreInfo[i].MORE_INFO_TYPE))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATION, 19), "");
                            return eReturnCode;
                        }
                    }
                }

                // Reached only when no check above returned, so this is the one path to Success.
                if (bValidDetails)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                // Any exception is reported as SYSMGR message 1 carrying the exception text, and
                // the method then returns Failure.
                lstData = new List<string>();
                lstData.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSMGR, 1, lstData), "");
            }

            finally
            {
                // Runs on every exit, including returns from inside the try block, and switches
                // diagnosis off before the helper references are cleared.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OFF);
                oDiag = null;
                oDBMgr = null;
                oTools = null;
                lstData = null;
                lstMessages = null;
                oSec = null;
                oDSParams = null;
            }

            return eReturnCode;
        }
    }
}
