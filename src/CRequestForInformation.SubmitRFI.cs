/*
 * Removes and submits request-for-information records. Each public method first calls a private
 * validator, and no SQL runs unless that validator returns SUCCESS. The validators check the
 * incoming object and load the stored row through SQL bank statement 1. They then apply a security
 * check, an operation permission check and a resource-group project check, adding numbered
 * BIZLOGIC messages to moBaton.Messages for the caller. RemoveRFI builds six delete statements,
 * records an audit entry, executes them in one call and logs; SubmitRFI sets the status to PENDING
 * with submitter and edit stamps, audits, executes, looks up the conversation and sends mail.
 * Every method starts at UNKNOWN and returns it on any failed step or caught exception.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        /// <summary>
        /// Delete the all details for specific RFI by passing RFI Id.
        /// </summary>
        /// <param name="orfi">RFI object has the RFI's details</param>
        /// <returns>
        /// Success = 1,
        /// Failure = -1
        /// </returns>
        public Wrench_Shared.CEnumerator.ReturnCode RemoveRFI(Wrench_DataContract.RequestForInformation.RFI orfi)
        {
            // Stays UNKNOWN on every early return and in the catch path, so a caller sees SUCCESS
            // only when validation, execution and logging have all succeeded.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN;
            // Created before the try so the finally block can record EndMethod even when the try
            // is left by an early return.
            Wrench_Utilities.CDiagnostics oDiag = new(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;
            Wrench_Utilities.CTools oTools = new(ref moBaton);

            List<string> serror = null;
            List<string> oDMLSQLs = null;
            List<string> oGenParms = null;
            // The same list is passed first to AuditChange and then to LogOperation, which runs
            // only after the deletes have executed.
            List<Wrench_DataContract.Utilities.LogDetails> Deatils = new List<Wrench_DataContract.Utilities.LogDetails>();
            int RFIid = -1;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.StartMethod);
                oDBMgr = new(ref moBaton);
                // The validator adds its own messages, so this method adds none on this path and
                // simply returns UNKNOWN.
                if (ValidateRemoveRFI(orfi) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    return eReturnCode;
                oDMLSQLs = new List<string>();

                //Delete the data from related tables by passing "RFI ID" for specific RFI.

                RFIid = orfi.rfiDetails.RFI_ID.Value;
                oGenParms=new List<string>();
                // The RFI id as text is the only parameter, and one list feeds all six statements.
                // They are queued in descending SQL id order, 2006 down to 2001, and handed to
                // ExecuteSQL in that order as one list. The audit entry is recorded before
                // execution, with operation DELETE and no changed-values DataSet.
                oGenParms.Add(RFIid.ToString());
                //1)Delete the data from "RFI_File_Delivery" Table
                oDMLSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2006, oGenParms));
                //2)Delete the data from "RFI_Notifications" Table
                oDMLSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2005, oGenParms));
                //3)Delete the data from "RFI_Hist" Table
                oDMLSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2004, oGenParms));
                //4)Delete the data from "RFI_Supporting_Files" Table
                oDMLSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2003, oGenParms));
                //5)Delete the data from "RFI_ODAC" Table
                oDMLSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2002, oGenParms));
                //6)Delete the data from "RFI_Conversations" Table
                oDMLSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2001, oGenParms));

                //Audit the operation
                oTools.AuditChange(Deatils, Wrench_Shared.CEnumerator.Objects.RFI, 
                    RFIid, -1, (int)Wrench_Shared.CEnumerator.Operation.DELETE, Wrench_Shared.CEnumerator.Objects.UNKNOWN, 
                    -1, -1, "RFI_HDR", "RFI_ID", "", null, "",false);

                //Execute The Sqls
                if (oDMLSQLs.Count > 0 && oDBMgr.ExecuteSQL(oDMLSQLs) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    return eReturnCode;

                //To Log For Operation
                CUtility oLog = new(ref moBaton);
                // By this point all six statements have gone to ExecuteSQL. The Count check ahead
                // of it is always true, because the six statements are added unconditionally. If
                // LogOperation fails, the method returns UNKNOWN even though the deletes have
                // already run.
                if (oLog.LogOperation(Deatils) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS) return eReturnCode;

                // SUCCESS is assigned only as the last statement of the try, so an exception
                // anywhere earlier leaves the result at UNKNOWN.
                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of BIZLOGIC message 1, so the
                // caller gets the reason through the baton rather than a thrown exception.
                serror = new List<string>();
                serror.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                    GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, serror, 1), "", -1, -1, "", 1);
            }
            finally
            {
                // A finally block also runs after a return inside the try, so EndMethod is
                // recorded on every exit path, not just the normal one.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                oDBMgr = null;
                oTools = null;
                serror = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Validate the before remove the RFI 
        /// </summary>
        /// <param name="oRFI">RFI object has the RFI's details, that needs to be removed</param>
        /// <returns>
        /// Success = 1,
        /// Failure = -1
        /// </returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateRemoveRFI(Wrench_DataContract.RequestForInformation.RFI oRfi)
        {
            // Returned unchanged on any failed check; only the final bDataOk test can turn it into
            // SUCCESS.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN;
            Wrench_Utilities.CDiagnostics oDiag = new(ref moBaton);
            CUtility oLib = new(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = new(ref moBaton);
            DataSet Ds = null;
            List<string> serror = null;
            List<string> oGenParms = null;
            string sqlMessageParm1 = string.Empty;
            string sqlMessageParm2 = string.Empty;
            // Lets the project check fail without stopping validation, so the permission check
            // still runs and can add its own message before the method returns UNKNOWN.
            bool bDataOk = true;
            bool bGroupOk = true;
            int RFIOrderID = -1;
            int RFIid = -1;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.StartMethod);

                //RFI object is Null/RFI's Id is Null then no processing further.
                if (oRfi == null || oRfi.rfiDetails == null || oRfi.rfiDetails.RFI_ID == null)
                {
                    // Message 2 covers a null object, null details or a null id. This test comes
                    // before every other check, so the later reads of RFI_ID.Value always find a
                    // value.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                        GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                //Validate Input Data
                if (oLib.ValidateInputData(oRfi) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    return eReturnCode;

                //Check for RFI is exist for deleting the RFI.
                oGenParms = new List<string>();
                oGenParms.Add(oRfi.rfiDetails.RFI_ID.ToString());
                // SQL bank statement 1 takes the id string as its only parameter. The RFI counts
                // as existing only if the first table of the result has at least one row;
                // otherwise message 6 is added.
                Ds = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, oGenParms));
                if (Ds != null && Ds.Tables.Count > 0 && Ds.Tables[0].Rows.Count > 0)
                {
                    RFIid = oRfi.rfiDetails.RFI_ID.Value;
                    // int.TryParse sets RFIOrderID to 0 when ORDER_ID is empty or not numeric. For
                    // example, a DBNull field turns into an empty string, and 0 is then passed to
                    // ValidateProject.
                    int.TryParse(Ds.Tables[0].Rows[0]["ORDER_ID"].ToString(), out RFIOrderID);
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                        GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 6, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                //Security check.
                CSecurity oSec = new(ref moBaton);
                // Requires MODIFY rights on this RFI for the current login name. A refusal returns
                // UNKNOWN without this method adding a message.
                if (oSec.CheckSecurity<Wrench_Shared.CEnumerator.RequestForInformation.Security>(Wrench_Shared.CEnumerator.Objects.RFI, RFIid, Wrench_Shared.CEnumerator.RequestForInformation.Security.MODIFY, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.ALLOWED)
                    return eReturnCode;

                //check whether the user is having access in resource group.
                if (ValidateProject(RFIOrderID) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS )
                {
                    bDataOk = false;
                }

                //check whether the user is having permission for deleting the RFI or not.
                if (!CanUserDoThisOperation(RFIid, Wrench_Shared.CEnumerator.RequestForInformation.Operations.RFI_DELETE, ref bGroupOk))
                {
                    // Message 38 means the delete operation is not allowed for this user. The
                    // method returns here even if bDataOk was already cleared by the project
                    // check.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                        GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 38, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }
                // Example: the project check fails and the permission check passes, so bDataOk is
                // false and UNKNOWN is returned with no message added by this method for that
                // case.
                if (bDataOk)
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                serror = new List<string>();
                serror.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                    GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, serror, 1), "", -1, -1, "", 1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                oDBMgr = null;
                oLib = null;
                serror = null;                
            }
            return eReturnCode;
        }

        //This function will update RFI Status by passing "RFI_STATUS=1", "SUBMITTED_BY" and "SUBMITTED_ON" 
        //as a Parameter and pass to the SQL that updates the RFI Status. 
        //After SQL is executed then "SendMail" method is called to create a mails to the desired users.
        public Wrench_Shared.CEnumerator.ReturnCode SubmitRFI(Wrench_DataContract.RequestForInformation.RFI orfi)
        {
            // Can end as SUCCESS, FAILURE_WITH_WARNING when only the mail step fails, or UNKNOWN
            // for any earlier failure or exception.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN;
            Wrench_Utilities.CDiagnostics oDiag = new(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = null;
            Wrench_Utilities.CTools oTools = new(ref moBaton);

            DataSet oParms;
            List<string> serror = null;
            List<string> oDMLSQLs = null;
            List<string> oGenParms = null;
            List<Wrench_DataContract.Utilities.LogDetails> oLogData = new List<Wrench_DataContract.Utilities.LogDetails>();
            int RFIOrderID = -1;
            int ConversationID = -1;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.StartMethod);
                oDBMgr = new(ref moBaton);
                // Status, existence, permissions, conversation text and coordinator are all
                // checked by the validator before anything is changed.
                if (ValidateSubmitRFI(orfi) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    return eReturnCode;
                oDMLSQLs = new List<string>();

                // Despite its name, RFIOrderID holds the RFI id, not the ORDER_ID column. It keys
                // the update, the audit entry, the conversation lookup and the mail.
                RFIOrderID = orfi.rfiDetails.RFI_ID.Value;

                //Create the DataSet that have RFI Status as "PENDING", "Submitted By" User_ID And "Submitted_On".            
                oParms = new();
                // Five parameters collect into one DataSet that later becomes the update's set
                // clause; the PENDING enum is cast to int and passed as text.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "RFI_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, ((int)Wrench_Shared.CEnumerator.RFIStatus.PENDING).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "SUBMITTED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                // SUBMITTED_ON and LAST_EDITED_ON each come from their own GetDate call with the
                // same arguments, at minute accuracy and in the WithoutTime format.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "SUBMITTED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.MINUTE, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.WithoutTime), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "LAST_EDITED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "LAST_EDITED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.MINUTE, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.WithoutTime), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                //Update the RFI's details for "Submit Operation" by using SQL ID:1001. 
                oGenParms = new List<string>();
                // GetSetStatement turns the parameter DataSet into a set-clause string using the
                // client's time zone. That string is the first generic parameter and the RFI id is
                // the second, and statement 1001 receives them in this order.
                oGenParms.Add(Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms));
                oGenParms.Add(RFIOrderID.ToString());
                // The audit call that follows receives the same oParms, so the audit entry carries
                // the new status and stamps; it is recorded before ExecuteSQL runs.
                oDMLSQLs.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1001, oGenParms));

                //Audit the operation
                oTools.AuditChange(oLogData, Wrench_Shared.CEnumerator.Objects.RFI,
                    RFIOrderID, -1, (int)Wrench_Shared.CEnumerator.Operation.SUBMIT, Wrench_Shared.CEnumerator.Objects.UNKNOWN,
                    -1, -1, "RFI_HDR", "RFI_ID", "", oParms, "", false);

                //Execute The Sqls
                if (oDMLSQLs.Count > 0 && oDBMgr.ExecuteSQL(oDMLSQLs) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    return eReturnCode;

                //Get "CONVERSATION ID" From The data table "RFI_CONVERSATIONS" 
                oParms = new DataSet();
                // A fresh DataSet keeps the lookup filter down to RFI_ID alone; reusing the update
                // set would add the status and stamp columns as filters. The object already passed
                // to AuditChange is not affected by this reassignment.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "RFI_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, RFIOrderID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                // GetFieldValue reads RFI_CONVERSATION_ID for this RFI into ConversationID. The
                // update has already been executed at this point, so an UNKNOWN return from here
                // does not mean the status was left unchanged.
                if (oDBMgr.GetFieldValue("RFI_CONVERSATIONS", "RFI_CONVERSATION_ID", ref ConversationID, oParms) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                        GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 6, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                CUtility oLog = new(ref moBaton);
                // The return code of LogOperation is not checked here, so a logging failure does
                // not change the outcome, unlike in RemoveRFI.
                oLog.LogOperation(oLogData);

                //"SendMail" Method is used to create a Mail send list as a EML file.  
                if (SendMail(RFIOrderID, ConversationID, Wrench_Shared.CEnumerator.RequestForInformation.Operations.RFI_SUBMIT) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    // A mail failure does not undo the submit; it is reported as
                    // FAILURE_WITH_WARNING instead.
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.FAILURE_WITH_WARNING;
                }
                // Trace: if SendMail succeeds, eReturnCode is still UNKNOWN and becomes SUCCESS;
                // if SendMail fails, FAILURE_WITH_WARNING is kept.
                if (eReturnCode != Wrench_Shared.CEnumerator.ReturnCode.FAILURE_WITH_WARNING)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                // Message 1 carries the exception text. The result is UNKNOWN unless the exception
                // came after the mail step had already set a value.
                serror = new List<string>();
                serror.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                    GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, serror, 1), "", -1, -1, "", 1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                oDBMgr = null;
                oTools = null;
                serror = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Validate the RFI Details.
        /// </summary>
        /// <param name="oRFI">RFI object has the RFI's details</param>
        /// <returns>
        /// Success = 1,
        /// Failure = -1
        /// </returns>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateSubmitRFI(Wrench_DataContract.RequestForInformation.RFI oRfi)
        {
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNKNOWN;
            Wrench_Utilities.CDiagnostics oDiag = new(ref moBaton);
            CUtility oLib = new(ref moBaton);
            Wrench_Utilities.CDBManager oDBMgr = new(ref moBaton);
            DataSet Ds = null;
            DataSet oParms = null;
            List<string> serror = null;
            List<string> oGenParms = null;
            string sqlMessageParm1 = string.Empty;
            string Conversationtext = string.Empty;
            // Collects failures that do not stop validation, namely the project, conversation text
            // and coordinator checks, so messages 26 and 63 can both be reported in a single call.
            bool bDataOk = true;
            bool bGroupOk = true;
            int RFIOrderID = -1;
            int RFIid = -1;
            int OperationStatus = -1;
            int Coordinatorid = -1;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.StartMethod);

                //RFI object is Null/RFI's Id is Null then no processing further.
                if (oRfi == null || oRfi.rfiDetails == null || oRfi.rfiDetails.RFI_ID == null)
                {
                    // Message 2 covers a null object, null details or a null id, so RFI_ID.Value
                    // is only read once an id is present.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                        GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                //Validate Input Data
                if (oLib.ValidateInputData(oRfi) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    return eReturnCode;

                //Check for RFI is exist for Submit the RFI.
                oGenParms = new List<string>();
                oGenParms.Add(oRfi.rfiDetails.RFI_ID.ToString());
                // Uses the same SQL bank statement 1 lookup as removal, but this time the status
                // and coordinator columns are also read from the first row.
                Ds = oDBMgr.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, oGenParms));
                if (Ds != null && Ds.Tables.Count > 0 && Ds.Tables[0].Rows.Count > 0)
                {
                    RFIid = oRfi.rfiDetails.RFI_ID.Value;
                    int.TryParse(Ds.Tables[0].Rows[0]["ORDER_ID"].ToString(), out RFIOrderID);
                    // When parsing fails, TryParse leaves the value at 0. A blank RFI_COORDINATOR
                    // therefore becomes 0 and fails the less-than-1 test further down.
                    int.TryParse(Ds.Tables[0].Rows[0]["RFI_STATUS"].ToString(), out OperationStatus);
                    int.TryParse(Ds.Tables[0].Rows[0]["RFI_COORDINATOR"].ToString(), out Coordinatorid);
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                        GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 6, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                //Validate Whether The RFI's Status Should Be "New" Or Not, If it is "ACTIVE" State We Cannot Submit That RFI.
                if (OperationStatus != (int)Wrench_Shared.CEnumerator.RFIStatus.NEW)
                {
                    // The stored status must equal NEW exactly. Any other value adds message 60
                    // and stops validation before the security check runs.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                        GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 60, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                //Security check.
                CSecurity oSec = new(ref moBaton);
                // Requires the INSERT_OTHER_CONVERSATION right rather than MODIFY; a refusal
                // returns UNKNOWN with no message from this method.
                if (oSec.CheckSecurity<Wrench_Shared.CEnumerator.RequestForInformation.Security>(Wrench_Shared.CEnumerator.Objects.RFI, RFIid, Wrench_Shared.CEnumerator.RequestForInformation.Security.INSERT_OTHER_CONVERSATION, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.ALLOWED)
                    return eReturnCode;

                //check whether the user is having permission for submitting the RFI or not.
                if (!CanUserDoThisOperation(RFIid, Wrench_Shared.CEnumerator.RequestForInformation.Operations.RFI_SUBMIT, ref bGroupOk))
                {
                    // Message 61 means the submit operation is not allowed. Here the permission
                    // check runs before the project check, the reverse of the order used for
                    // removal.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                        GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 61, null, 1), "", -1, -1, "", 1);
                    return eReturnCode;
                }

                //check whether the user is having access in resource group.
                if (ValidateProject(RFIOrderID) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    bDataOk = false;
                }
                //Check the "CONVERSATION TEXT" is Exists Or Not in Table "RFI_CONVERSATIONS", if it is not exists then we cannot "Submit"
                oParms = new DataSet();
                // Three filters restrict the read to rows with this RFI id, conversation type
                // MESSAGE, and a CONVERSATION_TEXT that is not equal to the string NULL under the
                // IS_NOT_EQUAL_TO operator.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "RFI_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, RFIid.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "CONVERSATION_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, ((int)Wrench_Shared.CEnumerator.RFIConversationType.MESSAGE).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oParms, "CONVERSATION_TEXT", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, "NULL", Wrench_Shared.CEnumerator.DBManager.DBOperators.IS_NOT_EQUAL_TO);
                // A failed read and an empty or null text both add message 26. Validation
                // continues so that the coordinator check can also report.
                if ((oDBMgr.GetFieldValue("RFI_CONVERSATIONS", "CONVERSATION_TEXT", ref Conversationtext, oParms) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS) || string.IsNullOrEmpty(Conversationtext))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                        GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 26, null, 1), "", -1, -1, "", 1);
                    bDataOk = false;
                }
                // The coordinator must be a positive id, so both 0 from a failed parse and the
                // initial -1 fail this test.
                if (Coordinatorid < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                        GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 63, null, 1), "", -1, -1, "", 1);
                    bDataOk = false;
                }
                // Example: status NEW, both permission checks pass, the text is present and the
                // coordinator is 0. Message 63 is added, bDataOk becomes false and UNKNOWN is
                // returned.
                if (bDataOk)
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                serror = new List<string>();
                serror.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.
                    GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, serror, 1), "", -1, -1, "", 1);
            }
            finally
            {
                // EndMethod is recorded on every exit path, including the early returns above.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                oDBMgr = null;
                oLib = null;
                serror = null;
            }
            return eReturnCode;
        }
    }
}
