/*
 * Creates a notification configuration by turning its settings, resources, actionee types and
 * more-info entries into SQL insert statements and sending them all to the database in one
 * ExecuteSQL call. A new notification ID is reserved first and written into the parent row and
 * every child row, which links them together. Only child entries marked with the Create operation
 * become rows. On success, the new ID is written back into the caller's object and the operation
 * is logged. A diagnostics Start/End pair brackets the whole run.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Notifications;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
namespace PelvaNix
{
    public partial class CNotifications
    {

        /// <summary>
        /// [Unified Notification] API to create notification configuration.
        /// </summary>
        /// <param name="oNotificationConfiguration">Notification Configuration object to be created.</param>
        /// <returns>DBErrors if any issue occurred while creating the notification configuration; else returns Success</returns>
        public CEnumerator.ReturnCode CreateNotificationConfiguration(NotificationConfiguration oNotificationConfiguration)
        {
            // Start is logged at the top of the try block and End in the finally block, so the
            // pair is recorded even when the method returns early or throws.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            // The result starts as DBErrors, so an early return or an exception thrown before
            // ExecuteSQL runs reports DBErrors to the caller.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.DBErrors;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oParameters = null;
            List<string> oAlwaysAllowThisError = null;
            List<string> oExecuteSQLStatements = null;
            int iNotificationId = -1;

            List<NotificationResource> oNotificationResources = null;
            List<NotificationActioneeType> oNotificationActioneeTypes = null;
            List<NotificationMoreInfo> oNotificationMoreInfo = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Without this guard, the notificationSettings reads below would throw a
                // NullReferenceException.
                if (oNotificationConfiguration == null)
                {
                    //"Object notificationConfiguration is not intialized"
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATIONS, CBench.MESSAGE.PROCESSING_ERRORS), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                // Only an explicit Failure stops the method here. Any other return code from
                // validation lets the insert go ahead.
                if (ValidateCreateNotificationConfiguration(oNotificationConfiguration) == CEnumerator.ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                oExecuteSQLStatements = new List<string>();

                // The ID is taken before any statement is built, because the parent row and every
                // child row must carry the same value. The child rows use it to point at the
                // parent configuration.
                iNotificationId = oUtility.GetNextId(CEnumerator.Utilities.Identifiers.NOTIFICATION_ID);

                // Insert Notification Config
                oParameters = new DataSet();
                // Each MakeParm call adds a column/value pair to the shared DataSet. GetSQL then
                // turns the collected pairs into an insert for the named table.
                CSQLManager.MakeParm(ref oParameters, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.Numeric, iNotificationId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                 
                CSQLManager.MakeParm(ref oParameters, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oNotificationConfiguration.notificationSettings.OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                
                // The optional object fields become parameters only when they have a value. A null
                // value leaves its column out of the insert entirely, instead of writing a value
                // for it.
                if (oNotificationConfiguration.notificationSettings.OBJECT_ID != null)
                {
                    CSQLManager.MakeParm(ref oParameters, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Numeric, oNotificationConfiguration.notificationSettings.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oNotificationConfiguration.notificationSettings.OBJECT_SUB_TYPE != null)
                {
                    CSQLManager.MakeParm(ref oParameters, "OBJECT_SUB_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oNotificationConfiguration.notificationSettings.OBJECT_SUB_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oNotificationConfiguration.notificationSettings.OBJECT_SUB_ID != null)
                {
                    CSQLManager.MakeParm(ref oParameters, "OBJECT_SUB_ID", CEnumerator.DBManager.DataTypes.Numeric, oNotificationConfiguration.notificationSettings.OBJECT_SUB_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                CSQLManager.MakeParm(ref oParameters, "NOTIFICATION_EVENT_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oNotificationConfiguration.notificationSettings.NOTIFICATION_EVENT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oParameters, "NOTIFICATION_TRIGGERING_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oNotificationConfiguration.notificationSettings.NOTIFICATION_TRIGGERING_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // DURATION is always sent and uses the Float type, so fractional durations are
                // kept.
                CSQLManager.MakeParm(ref oParameters, "DURATION", CEnumerator.DBManager.DataTypes.Float, oNotificationConfiguration.notificationSettings.DURATION.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // An empty or null description is left out of the insert, just as a null one would
                // be.
                if (!string.IsNullOrEmpty(oNotificationConfiguration.notificationSettings.DESCRIPTION))
                {
                    CSQLManager.MakeParm(ref oParameters, "DESCRIPTION", CEnumerator.DBManager.DataTypes.Char, oNotificationConfiguration.notificationSettings.DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
 
                // A template ID is written only when it is a positive number. For example, 12 is
                // included, while null, 0, -5 and Int32.MinValue all leave the column out.
                if (oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID != null && oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID != Int32.MinValue && oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID > 0)
                {
                    CSQLManager.MakeParm(ref oParameters, "MAIL_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Numeric, oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // Add change audit fields
                CSQLManager.MakeParm(ref oParameters, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The edit timestamp comes from GetDate with full accuracy and no custom format,
                // so its text matches what the Date parameter type expects.
                CSQLManager.MakeParm(ref oParameters, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.FULL, false, CEnumerator.Utilities.CustomDateFormat.NONE), CEnumerator.DBManager.DBOperators.Equal);

                // The parent insert is added to the list first, so it comes before every child
                // insert in the batch.
                oExecuteSQLStatements.Add(CSQLManager.GetSQL("NOTIFICATION_CONFIG", oParameters));
                
                // A null or empty resource list adds no statements. The configuration is still
                // created without resources.
                if (oNotificationConfiguration.notificationResources != null && oNotificationConfiguration.notificationResources.Count > 0)
                {
                    oNotificationResources = new List<NotificationResource>();
                    // Insert Notification Resource
                    oNotificationResources = oNotificationConfiguration.notificationResources.Where(x => x.OPERATION_ID == (int)CEnumerator.Notification.Operations.Create).ToList();
                    for (int i = 0; i < oNotificationResources.Count; i++)
                    {
                        // A fresh DataSet is needed for each row. Reusing the previous one would
                        // carry its columns over into the next insert.
                        oParameters = new DataSet();
                        CSQLManager.MakeParm(ref oParameters, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.Numeric, iNotificationId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oParameters, "RESOURCE_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oNotificationResources[i].RESOURCE_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oParameters, "RESOURCE_MODE", CEnumerator.DBManager.DataTypes.Numeric, oNotificationResources[i].RESOURCE_MODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oParameters, "RESOURCE_ID", CEnumerator.DBManager.DataTypes.Numeric, oNotificationResources[i].RESOURCE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        oExecuteSQLStatements.Add(CSQLManager.GetSQL("NOTIFICATION_RESOURCE", oParameters));
                    }
                }

                if (oNotificationConfiguration.notificationActioneeTypes != null && oNotificationConfiguration.notificationActioneeTypes.Count > 0)
                {
                    oNotificationActioneeTypes = new List<NotificationActioneeType>();
                    // Insert Notification Actionee type
                    oNotificationActioneeTypes = oNotificationConfiguration.notificationActioneeTypes.Where(x => x.OPERATION_ID == (int)CEnumerator.Notification.Operations.Create).ToList();
                    for (int i = 0; i < oNotificationActioneeTypes.Count; i++)
                    {
                        oParameters = new DataSet();
                        CSQLManager.MakeParm(ref oParameters, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.Numeric, iNotificationId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oParameters, "ACTIONEE_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oNotificationActioneeTypes[i].ACTIONEE_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        oExecuteSQLStatements.Add(CSQLManager.GetSQL("NOTIFICATION_ACTIONEE_TYPE", oParameters));
                    }
                }

                if (oNotificationConfiguration.notificationMoreInfo != null && oNotificationConfiguration.notificationMoreInfo.Count > 0)
                {
                    oNotificationMoreInfo = new List<NotificationMoreInfo>();
                    // Insert Notification Information
                    oNotificationMoreInfo = oNotificationConfiguration.notificationMoreInfo.Where(x => x.OPERATION_ID == (int)CEnumerator.Notification.Operations.Create).ToList();
                    for (int i = 0; i < oNotificationMoreInfo.Count; i++)
                    {
                        oParameters = new DataSet();
                        CSQLManager.MakeParm(ref oParameters, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.Numeric, iNotificationId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oParameters, "MORE_INFO_TYPE", CEnumerator.DBManager.DataTypes.Numeric, oNotificationMoreInfo[i].MORE_INFO_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        oExecuteSQLStatements.Add(CSQLManager.GetSQL("NOTIFICATION_MORE_INFO", oParameters));
                    }
                }


                // By this point the list always holds at least the parent insert. All statements,
                // parent and children together, go to the database in a single ExecuteSQL call.
                if (oExecuteSQLStatements.Count > 0)
                {
                    // The result of ExecuteSQL becomes the method's result. Any code other than
                    // Success skips the write-back and the log below.
                    eReturnCode = oDBManager.ExecuteSQL(oExecuteSQLStatements);
                }

                if (eReturnCode == CEnumerator.ReturnCode.Success)
                {
                    // The new ID is stored in the caller's settings object, so after a successful
                    // call the caller can read the ID without querying the database.
                    oNotificationConfiguration.notificationSettings.NOTIFICATION_ID = iNotificationId;
                    // The creation is logged only after the database reports Success, so a failed
                    // insert leaves no Create log entry.
                    LogOperation(CEnumerator.Notification.Operations.Create, iNotificationId, "Notification has been created");
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                // The exception text is placed in a list because the message lookup fills its
                // placeholder from that list. The return code is not changed here.
                oAlwaysAllowThisError = new List<string>();
                oAlwaysAllowThisError.Add(e.Message);

                //"An Exception was caught ({0})"
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NOTIFICATIONS, 1, oAlwaysAllowThisError), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // The End diagnosis runs on every exit path, including the early returns for a
                // null or invalid configuration.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oDBManager = null;
                oParameters = null;
                oAlwaysAllowThisError = null;
                oExecuteSQLStatements = null;
                oTools = null;
                oUtility = null;
            }

            return eReturnCode;
        }
    }
}
