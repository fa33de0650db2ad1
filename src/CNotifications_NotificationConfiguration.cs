/*
 * Saves edits to a notification's configuration and removes whole notifications, and records each
 * successful change in an operation log. UpdateNotificationConfiguration and
 * RemoveNotificationConfiguration build a list of SQL statements through CSQLManager. Some come
 * from numbered BIZ statements filled with positional values, others from a table name paired with
 * a DataSet of named, typed parameters. Each method hands its whole list to one
 * CDBManager.ExecuteSQL call, and only when that call returns xSuccess does it call LogOperation,
 * which inserts one log row with its own ExecuteSQL call. All three share moBaton for the current
 * user id, the client time zone and the message list where errors are reported, and each wraps its
 * work in a start and end WrenchDiagnosis call.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Dynamic;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract.Notifications;
using Wrench_DataContract.Utilities;
using System.Web;


namespace PelvaNix
{
    public partial class CNotifications
    {

        /// <summary>
        /// Builds every statement for one notification before anything runs: first the settings
        /// statement keyed by NOTIFICATION_ID, then resources, actionee types and more-info rows
        /// chosen by OPERATION_ID. Rows with OPERATION_ID 3 go through numbered statements filled
        /// with positional values, rows with OPERATION_ID 1 go through table-named statements built
        /// from parameters, and rows with any other OPERATION_ID add nothing. Returns xSuccess only
        /// when the combined ExecuteSQL call succeeds.
        /// </summary>
        public CEnumerator.ReturnCode UpdateNotificationConfiguration(NotificationConfiguration oNotificationConfiguration)
        {
            //set up object
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as xFailed so the early returns and the catch path report failure without
            // setting it again.
            CEnumerator.ReturnCode iRet = CEnumerator.ReturnCode.xFailed;
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CUtility oUtil = new CUtility(ref moBaton); 
            ControlSetting oViewSetting = new ControlSetting();
            Wrench_DataContract.Utilities.Config oConfig = new Wrench_DataContract.Utilities.Config();
            CTools oTools = new CTools(ref moBaton);

            DataSet oParms = null;
            List<string> lstMsg = null;
            List<string> lstSQL = null;
            List<string> lstSQLSub = null;


            int iNotificationId = -1;
            string sNotificationOriginalForm = string.Empty;
            string sNotificationTriggeringType = string.Empty;
            string sNotificationName = string.Empty;

            List<NotificationResource> oNotificationActioneeBuildingType_1_2_5 = null;
            List<NotificationResource> oNotificationActioneeBuildingType_3_4 = null;

            List<NotificationActioneeType> oNotificationActioneeType_Type_2_3 = null;

            List<NotificationActioneeType> oNotificationActioneeType_Type_1 = null;

            List<NotificationMoreInfo> oNotificationActioneeType_Type_1_2_3 = null;

            List<NotificationMoreInfo> oNotificationMoreInfoType_3 = null;

            

            try
            {



                // Opens the diagnosis span; the matching end call sits in finally, so it also runs
                // on the early returns below.
                oDiag.WrenchDiagnosis();

                // A null configuration is reported as BIZ message 2 and returns before any
                // statement is built.
                if (oNotificationConfiguration == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2), "", 
                        -1, -1, "", 1);
                    return iRet;
                }

                // Only xFailed from validation stops the update, and this branch adds no message
                // of its own; any other return code lets it go on.
                if (ValidateUpdateNotificationConfiguration(oNotificationConfiguration) == CEnumerator.ReturnCode.xFailed)
                {
                    return iRet;
                }



                // The id is read once and reused as the key of the settings statement, as the
                // first value or parameter of every child statement, and in the log entry.
                iNotificationId = (Int32)oNotificationConfiguration.notificationSettings.NOTIFICATION_ID;
                
              
           
                lstSQL = new List<string>();
                // This DataSet holds only the settings columns for the SET clause; the insert
                // loops below assign new DataSets, so their parameters are kept apart from these.
                oParms = new DataSet();
                // Optional settings become parameters only when supplied; a null value adds no
                // parameter for that column.
                if (oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID!=null)
                {
                    CSQLManager.MakeParm(ref oParms, "MAIL_TEMPLATE_ID",
                                CEnumerator.DBManager.DataTypes.xNumber,
                                   oNotificationConfiguration.notificationSettings.MAIL_TEMPLATE_ID.ToString());
                }
               
                // DURATION is skipped both when null and when it equals Int32.MinValue, so either
                // value adds no DURATION parameter.
                if (oNotificationConfiguration.notificationSettings.DURATION != null )
                {
                    if (oNotificationConfiguration.notificationSettings.DURATION != Int32.MinValue)
                    
                    {
                        CSQLManager.MakeParm(ref oParms, "DURATION",
                                   CEnumerator.DBManager.DataTypes.xNumber,
                                      oNotificationConfiguration.notificationSettings.DURATION.ToString());
                    }
                }
                if (oNotificationConfiguration.notificationSettings.NOTIFICATION_TRIGGERING_TYPE != null)
                {
                    CSQLManager.MakeParm(ref oParms, "NOTIFICATION_TRIGGERING_TYPE",
                            CEnumerator.DBManager.DataTypes.xNumber,
                               oNotificationConfiguration.notificationSettings.NOTIFICATION_TRIGGERING_TYPE.ToString());
                }

                if (oNotificationConfiguration.notificationSettings.DESCRIPTION != null)
                {
                    CSQLManager.MakeParm(ref oParms, "DESCRIPTION",
                                 CEnumerator.DBManager.DataTypes.xText,
                                    oNotificationConfiguration.notificationSettings.DESCRIPTION.ToString());
                }

                // LAST_EDITED_BY and LAST_EDITED_ON are added every time, so oParms always holds
                // at least these two even when every optional setting is null. For example, with
                // only DESCRIPTION supplied, oParms carries DESCRIPTION, LAST_EDITED_BY and
                // LAST_EDITED_ON.
                CSQLManager.MakeParm(ref oParms, "LAST_EDITED_BY",
                     CEnumerator.DBManager.DataTypes.xNumber,
                        moBaton.iUserId.ToString());
                // The timestamp comes from CTools.GetDate at full accuracy in the default format
                // and is passed with the xDate type.
                CSQLManager.MakeParm(ref oParms, "LAST_EDITED_ON",
                     CEnumerator.DBManager.DataTypes.xDate,
                        oTools.GetDate(CEnumerator.TimeAccuracy.Full, false, CEnumerator.Utilities.CustomDateFormat.xDefault));



                

                // Statement 1001 takes positional values: first the SET text built from oParms
                // with the client's time zone, then the notification id.
                lstSQLSub = new List<string>();
                lstSQLSub.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms));
           

                lstSQLSub.Add(iNotificationId.ToString());
               
                // The settings statement is always added first, so lstSQL is never empty when the
                // count check before ExecuteSQL is reached.
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 1001, lstSQLSub));


                // A null list and an empty list are both skipped, and then no resource statement
                // is added.
                if (oNotificationConfiguration.notificationResources != null )
                {
                    if (oNotificationConfiguration.notificationResources.Count >0 )
                    {

                        oNotificationActioneeBuildingType_1_2_5 = new List<NotificationResource>();
                        // Selects the resource rows with OPERATION_ID 3; each becomes statement
                        // 2009 with the id, RESOURCE_TYPE, RESOURCE_MODE and RESOURCE_ID in that
                        // order.
                        oNotificationActioneeBuildingType_1_2_5 = (from x in oNotificationConfiguration.notificationResources
                                                                 where x.OPERATION_ID == 3
                                                                       select x).ToList();


                        
                        if (oNotificationActioneeBuildingType_1_2_5.Count > 0)
                        {
                            //update
                            for (Int32 i = 0; i < oNotificationActioneeBuildingType_1_2_5.Count; i++)
                            {
           
                                // A new list for each row, since each statement's values are
                                // positional and must not include the previous row's.
                                lstSQLSub = new List<string>();
                                lstSQLSub.Add(iNotificationId.ToString());
                                lstSQLSub.Add(oNotificationActioneeBuildingType_1_2_5[i].RESOURCE_TYPE.ToString());
                                lstSQLSub.Add(oNotificationActioneeBuildingType_1_2_5[i].RESOURCE_MODE.ToString());
                                lstSQLSub.Add(oNotificationActioneeBuildingType_1_2_5[i].RESOURCE_ID.ToString());
                            

                                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 2009, lstSQLSub));
                            }
                        }

                        oNotificationActioneeBuildingType_3_4 = new List<NotificationResource>();
                        // Rows with OPERATION_ID 1 are built another way: named, typed parameters
                        // in a DataSet turned into a statement for the NOTIFICATION_RESOURCE
                        // table. For example, two rows with OPERATION_ID 3 and one with
                        // OPERATION_ID 1 add two 2009 statements followed by one
                        // NOTIFICATION_RESOURCE statement.
                        oNotificationActioneeBuildingType_3_4 = (from x in oNotificationConfiguration.notificationResources
                                                                   where x.OPERATION_ID == 1
                                                                   select x).ToList();



                        if (oNotificationActioneeBuildingType_3_4.Count > 0)
                        {
                            for (Int32 i = 0; i < oNotificationActioneeBuildingType_3_4.Count; i++)
                            {
                                // A new DataSet for each row gives each statement only the four
                                // parameters set below.
                                oParms = new DataSet();

                                CSQLManager.MakeParm(ref oParms, "NOTIFICATION_ID",
                                        CEnumerator.DBManager.DataTypes.xNumber,
                                           iNotificationId.ToString());
                                CSQLManager.MakeParm(ref oParms, "RESOURCE_TYPE",
                                                                    CEnumerator.DBManager.DataTypes.xNumber,
                                                                       oNotificationActioneeBuildingType_3_4[i].RESOURCE_TYPE.ToString());
                                CSQLManager.MakeParm(ref oParms, "RESOURCE_MODE",
                                                                   CEnumerator.DBManager.DataTypes.xNumber,
                                                                      oNotificationActioneeBuildingType_3_4[i].RESOURCE_MODE.ToString());

                                CSQLManager.MakeParm(ref oParms, "RESOURCE_ID",
                                                                   CEnumerator.DBManager.DataTypes.xNumber,
                                                                      oNotificationActioneeBuildingType_3_4[i].RESOURCE_ID.ToString());
                                lstSQL.Add(CSQLManager.GetSQL("NOTIFICATION_RESOURCE", oParms));
                               
                            }
                        }

                    }
                }


                // Same pattern as resources: OPERATION_ID 3 rows become statement 2010 with the id
                // and ACTIONEE_TYPE, OPERATION_ID 1 rows become NOTIFICATION_ACTIONEE_TYPE
                // statements, and a null or empty list adds nothing.
                if (oNotificationConfiguration.notificationActioneeTypes != null)
                {
                    if (oNotificationConfiguration.notificationActioneeTypes.Count > 0)
                    {

                        oNotificationActioneeType_Type_2_3 = new List<NotificationActioneeType>();
                        oNotificationActioneeType_Type_2_3 = (from x in oNotificationConfiguration.notificationActioneeTypes
                                                                 where x.OPERATION_ID == 3
                                                              
                                                           select x).ToList();

                        if (oNotificationActioneeType_Type_2_3.Count > 0)
                        {
                            //update
                            for (Int32 i = 0; i < oNotificationActioneeType_Type_2_3.Count; i++)
                            {

                                lstSQLSub = new List<string>();
                                lstSQLSub.Add(iNotificationId.ToString());
                                lstSQLSub.Add(oNotificationActioneeType_Type_2_3[i].ACTIONEE_TYPE.ToString());
                               


                                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 2010, lstSQLSub));
                            }
                        }

                        oNotificationActioneeType_Type_1 = new List<NotificationActioneeType>();
                        oNotificationActioneeType_Type_1 = (from x in oNotificationConfiguration.notificationActioneeTypes
                                                               where x.OPERATION_ID == 1
                                                            
                                                            select x).ToList();


                        if (oNotificationActioneeType_Type_1.Count > 0)
                        {
                            for (Int32 i = 0; i < oNotificationActioneeType_Type_1.Count; i++)
                            {
                                // Only NOTIFICATION_ID and ACTIONEE_TYPE are set, in a DataSet
                                // that is new for this row.
                                oParms = new DataSet();
                                CSQLManager.MakeParm(ref oParms, "NOTIFICATION_ID",
                                                                    CEnumerator.DBManager.DataTypes.xNumber,
                                                                       iNotificationId.ToString());


                                        CSQLManager.MakeParm(ref oParms, "ACTIONEE_TYPE",
                                                                            CEnumerator.DBManager.DataTypes.xNumber,
                                                                               oNotificationActioneeType_Type_1[i].ACTIONEE_TYPE.ToString());


                                lstSQL.Add(CSQLManager.GetSQL("NOTIFICATION_ACTIONEE_TYPE", oParms));
                            }
                        }

                    }
                }


                // Same pattern again: OPERATION_ID 3 rows become statement 2013 with the id and
                // MORE_INFO_TYPE, and OPERATION_ID 1 rows become NOTIFICATION_MORE_INFO
                // statements.
                if (oNotificationConfiguration.notificationMoreInfo != null)
                {
                    if (oNotificationConfiguration.notificationMoreInfo.Count > 0)
                    {

                        oNotificationActioneeType_Type_1_2_3 = new List<NotificationMoreInfo>();
                        oNotificationActioneeType_Type_1_2_3 = (from x in oNotificationConfiguration.notificationMoreInfo
                                                                where x.OPERATION_ID == 3
                                                           select x).ToList();


                        if (oNotificationActioneeType_Type_1_2_3.Count > 0)
                        {
                            //update
                            for (Int32 i = 0; i < oNotificationActioneeType_Type_1_2_3.Count; i++)
                            {

                                lstSQLSub = new List<string>();
                                lstSQLSub.Add(iNotificationId.ToString());
                                lstSQLSub.Add(oNotificationActioneeType_Type_1_2_3[i].MORE_INFO_TYPE.ToString());



                                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 2013, lstSQLSub));
                            }
                        }

                        oNotificationMoreInfoType_3 = new List<NotificationMoreInfo>();
                        oNotificationMoreInfoType_3 = (from x in oNotificationConfiguration.notificationMoreInfo
                                                               where x.OPERATION_ID == 1

                                                       select x).ToList();


                        if (oNotificationMoreInfoType_3.Count > 0)
                        {
                            for (Int32 i = 0; i < oNotificationMoreInfoType_3.Count; i++)
                            {
                                // A new DataSet for each row, holding only NOTIFICATION_ID and
                                // MORE_INFO_TYPE.
                                oParms = new DataSet();
                                CSQLManager.MakeParm(ref oParms, "NOTIFICATION_ID",
                                                                    CEnumerator.DBManager.DataTypes.xNumber,
                                                                       iNotificationId.ToString());


                                CSQLManager.MakeParm(ref oParms, "MORE_INFO_TYPE",
                                                                    CEnumerator.DBManager.DataTypes.xNumber,
                                                                       oNotificationMoreInfoType_3[i].MORE_INFO_TYPE.ToString());


                                lstSQL.Add(CSQLManager.GetSQL("NOTIFICATION_MORE_INFO", oParms));
                            }
                        }

                    }
                }

                


                

                // All collected statements go to ExecuteSQL in one list, in the order they were
                // added: settings, resources, actionee types, more info. Its return code becomes
                // this method's result.
                if (lstSQL.Count > 0)
                {
                    iRet = oDBMgr.ExecuteSQL(lstSQL);
                }

                if (iRet == CEnumerator.ReturnCode.xSuccess)
                {
                    // Logging happens only after the statements succeed. Its own return code is
                    // ignored, so a failed log entry still leaves this method reporting xSuccess.
                    LogOperation(CEnumerator.Notification.Operations.Edit, iNotificationId,
                        "Notification has been updated");
                    iRet = CEnumerator.ReturnCode.xSuccess;
                }

               

                
            }
            catch (Exception ex)
            {
                // Any exception becomes BIZ message 1 carrying the exception text. iRet is not
                // changed here, so it keeps xFailed unless ExecuteSQL had already returned.
                lstMsg = new List<string>();
                lstMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 1, lstMsg), "",
                                -1, -1, "", 1);
            }
            finally
            {

                // Closes the diagnosis span opened at the start; the assignments that follow only
                // clear local references.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.xEnd);
                oDiag = null;
                oDBMgr = null;

              
                
                oParms = null;
                lstMsg = null;               
                lstSQL = null;
                oTools = null;
                lstSQLSub = null;

               
            }

            return iRet;
        }


        /// <summary>
        /// Inserts one NOTIFICATION_OPERATION_LOG row holding a new id from GetNextId, the
        /// operation's numeric value, the notification id, the current user, the current time and
        /// the given text. Returns xSuccess only after the insert succeeds; failures add an AAA
        /// message and return xFailed.
        /// </summary>
        public  CEnumerator.ReturnCode LogOperation(CEnumerator.Notification.Operations eOperation,
                          Int32 iNotificationId,
                           string sDescription)

        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
           
           

            CTools oTools = null;
            // Starts as xFailed; only a successful insert sets it to xSuccess.
            CEnumerator.ReturnCode iRet = CEnumerator.ReturnCode.xFailed;
            CUtility oUtil = new CUtility(ref moBaton);
            DataSet oParms = null;
            List<string> lstMsg = null;
           
            string sSQL = string.Empty;

           
            Int32 iNewId = 0;
            try
            {
                oDiag.WrenchDiagnosis();

                // An id below 1 is reported as BIZ message 2.
                if (iNotificationId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2),
                                             "",
                                                 -1, -1, "", 1);
                }




                CDBManager oDBMgr = new CDBManager(ref moBaton);

                oTools = new CTools(ref moBaton);



               // The new row id is requested before any parameter is built, so an exception here
               // stops the insert and goes to the catch.
               iNewId = oUtil.GetNextId(CEnumerator.Utilities.Identifiers.NOTIFICATION_OPERATION_LOG, 1);


                //insert now
                CSQLManager.MakeParm(ref oParms, "ID",
                               CEnumerator.DBManager.DataTypes.xNumber,
                                  iNewId.ToString());

                // The enum is cast to Int32 so its numeric value, not its name, is stored.
                CSQLManager.MakeParm(ref oParms, "OPERATION_TYPE",
                   CEnumerator.DBManager.DataTypes.xNumber,
                      ((Int32) eOperation).ToString());
                CSQLManager.MakeParm(ref oParms, "NOTIFICATION_ID",
                              CEnumerator.DBManager.DataTypes.xNumber,
                                 iNotificationId.ToString());
                CSQLManager.MakeParm(ref oParms, "USER_ID",
                 CEnumerator.DBManager.DataTypes.xText,
                    moBaton.iUserId.ToString());
                // The timestamp is made the same way as LAST_EDITED_ON in the update path, so both
                // use the same format.
                CSQLManager.MakeParm(ref oParms, "LOG_TIME",
                 CEnumerator.DBManager.DataTypes.xDate,
                    oTools.GetDate(CEnumerator.TimeAccuracy.Full, false, CEnumerator.Utilities.CustomDateFormat.xDefault));
               

                CSQLManager.MakeParm(ref oParms, "DESCRIPTION",
                              CEnumerator.DBManager.DataTypes.xText,
                                 sDescription);


                 // This path builds one statement string and runs it with the single-string
                 // ExecuteSQL call, not a list.
                 sSQL = CSQLManager.GetSQL("NOTIFICATION_OPERATION_LOG", oParms);

                // A failed insert is reported as AAA message 26. The return inside try still
                // passes through finally, so the end diagnosis call is made.
                if (oDBMgr.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.xSuccess)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AAA, 26),
                                       "",
                                        -1, -1, "", 1);
                    return iRet;
                }

                iRet = CEnumerator.ReturnCode.xSuccess;
            }
            catch (Exception ex)
            {
                lstMsg = new List<string>();
                lstMsg.Add(ex.Message);
               
                // Exceptions are reported as AAA message 1 with the exception text, and iRet is
                // set to xFailed.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.AAA, 1, lstMsg), "",
                                -1, -1, "", 1);
                iRet = CEnumerator.ReturnCode.xFailed;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.xEnd);
                oDiag = null;
                oParms = null;
                lstMsg = null;
                
                oTools = null;
                
            }


            return iRet;
        }


        
        /// <summary>
        /// Deletes a notification by running six numbered BIZ statements, each given only the
        /// notification id, in one ExecuteSQL call, then logs a Delete operation. Null input or
        /// failed validation returns xFailed before any statement is built.
        /// </summary>
        public CEnumerator.ReturnCode RemoveNotificationConfiguration(NotificationConfiguration oNotificationConfiguration)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRet = CEnumerator.ReturnCode.xFailed;
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            List<string> lstMsg = null;
            List<string> lstSQL = null;
            List<string> lstSQLSub = null;

            int iNotificationId = -1;
            string sNotificationOriginalForm = string.Empty;
            string sNotificationTriggeringType = string.Empty;
            try
            {

                oDiag.WrenchDiagnosis();

                // A null configuration is reported as BIZ message 2, the same message as in the
                // update path.
                if (oNotificationConfiguration == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2), "",
                        -1, -1, "", 1);
                    return iRet;
                }


                if (ValidateRemoveNotificationConfiguration(oNotificationConfiguration) == CEnumerator.ReturnCode.xFailed)
                {
                    return iRet;
                }



                // The id is read only after validation has passed.
                iNotificationId = (Int32)oNotificationConfiguration.notificationSettings.NOTIFICATION_ID;

               
                //delete all the tables data

                lstSQL = new List<string>();

                // One value list is shared by all six statements, since each needs only the id.
                lstSQLSub = new List<string>();
                lstSQLSub.Add(iNotificationId.ToString());





                // Statements are added in a fixed sequence, 2015, 2011, 2012, 2014, 2002 and
                // finally 2001, and ExecuteSQL receives the list in that sequence.
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 2015, lstSQLSub));

                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 2011, lstSQLSub));

                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 2012, lstSQLSub));

                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 2014, lstSQLSub));

                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 2002, lstSQLSub));

                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, 2001, lstSQLSub));

               
                // Six statements are always added above, so this check always holds here.
                if (lstSQL.Count > 0)
                {
                   

                    if (oDBMgr.ExecuteSQL(lstSQL) == CEnumerator.ReturnCode.xSuccess)
                    {
                        // iRet is set before logging, so the result reflects the delete alone and
                        // ignores the log entry's own return code. For notification 42 the log
                        // text reads "Notification (42) has been removed".
                        iRet = CEnumerator.ReturnCode.xSuccess;
                        

                        LogOperation(CEnumerator.Notification.Operations.Delete, iNotificationId,
                          "Notification (" + iNotificationId + ") has been removed");

                    }

               
                }


            }
            catch (Exception ex)
            {
                lstMsg = new List<string>();
                lstMsg.Add(ex.Message);
                // Any exception becomes BIZ message 1 with its text and leaves iRet at xFailed,
                // since success is set only after ExecuteSQL returns.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 1, lstMsg), "",
                                -1, -1, "", 1);
            }
            finally
            {
                // Closes the diagnosis span, including after the early returns above.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.xEnd);
                oDiag = null;

                oDBMgr = null;
                lstMsg = null;
                lstSQL = null;
                lstSQLSub = null;

               
            }

            return iRet;
        }


       
       
    }
}
