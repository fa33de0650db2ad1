/*
 * Edits an existing RFI header record. It reads the record's current RFI_STATUS from RFI_HDR and
 * collects a column/value parameter row for each non-null field of the request, with some fields
 * accepted only in certain statuses. It turns those rows into SQL through CSQLManager. A database
 * transaction is then opened, the update runs, and the same audit list is passed to ManageRFI and,
 * when conversations are supplied, to ManageRFIConversations, before a supplied reference number
 * is reported to CNumberGenerator and the audit entries are written. The finally block commits
 * only if every step succeeded after Begin, and otherwise rolls back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using RequestForInformation = Wrench_DataContract.RequestForInformation;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        //  EditRFI is a major function used to edit the Request for information  utility.
        //
        // PARAMETERS    : orfi - RequestForInformation
        // RETURN        : ReturnCode
        public CEnumerator.ReturnCode EditRFI(RequestForInformation.RFI orfi)
        {
            // Stays Failure until the last step of the try block, so every early return and every
            // exception leads the finally block into the rollback branch.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;
            List<string> oEventLogs = null;
            List<string> oTransLogs = null;
            // NoRollBack means no transaction is open yet, so returns before Begin neither commit
            // nor roll back; only a Success from Begin lets the finally block act.
            CEnumerator.ReturnCode iRollBack = CEnumerator.ReturnCode.NoRollBack;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = new CTools(ref moBaton);
            DataSet oParams;

            List<LogDetails> oAuditLog = new List<LogDetails>();

            int iID = -1;
            int iStatus = -1;
            int iRfiId = -1;
            CEnumerator.ReturnCode iErrCode;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStart);
                oDBManager = new CDBManager(ref moBaton);

                // Runs before rfiDetails.RFI_ID.Value is read; if validation fails, the method
                // returns Failure without adding a message of its own.
                if (ValidateEditRFI(orfi) != CEnumerator.ReturnCode.Success)
                    return iRetVal;

                // The current status decides below which fields may change, so it is read before
                // any parameters are built.
                iID = orfi.rfiDetails.RFI_ID.Value;
                oParams = new DataSet();
                CSQLManager.MakeParm(ref oParams, "RFI_ID", CEnumerator.DBManager.DataTypes.Integer, iID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                iErrCode = oDBManager.GetFieldValue<int>("RFI_HDR", "RFI_STATUS", ref iStatus, oParams);

                if (iErrCode != CEnumerator.ReturnCode.Success)
                {
                    // A failed status lookup ends the edit with message 6, before any transaction
                    // exists.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.RFI, 6, null, 1), string.Empty, -1, -1,
                                            string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return iRetVal;
                }

                oTransLogs = new List<string>();
                // A new DataSet collects the SET columns; the row-count check further down counts
                // how many columns were added to it.
                oParams = new DataSet();
                //Internal Users updated Details, For External User updates will happen in the RFI_LOG through Trigger
                if (iStatus == 0 || iStatus == 1)
                {
                    // These six fields are copied only in status 0 or 1, and in any other status
                    // they are ignored without a message; in every branch a null field means leave
                    // that column unchanged.
                    if (orfi.rfiDetails.RFI_REF_NO != null)
                    {
                        CSQLManager.MakeParm(ref oParams, "RFI_REF_NO", CEnumerator.DBManager.DataTypes.String, orfi.rfiDetails.RFI_REF_NO);
                    }
                    if (orfi.rfiDetails.IS_CONFIDENTIAL != null)
                    {
                        CSQLManager.MakeParm(ref oParams, "IS_CONFIDENTIAL", CEnumerator.DBManager.DataTypes.Integer, orfi.rfiDetails.IS_CONFIDENTIAL.ToString());
                    }
                    if (orfi.rfiDetails.RFI_CATEGORY != null)
                    {
                        CSQLManager.MakeParm(ref oParams, "RFI_CATEGORY", CEnumerator.DBManager.DataTypes.Integer, orfi.rfiDetails.RFI_CATEGORY.ToString());
                    }
                    if (orfi.rfiDetails.RFI_TYPE_ID != null)
                    {
                        CSQLManager.MakeParm(ref oParams, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.Integer, orfi.rfiDetails.RFI_TYPE_ID.ToString());
                    }
                    if (orfi.rfiDetails.TARGET_DATE != null)
                    {
                        CSQLManager.MakeParm(ref oParams, "TARGET_DATE", CEnumerator.DBManager.DataTypes.DateTime, orfi.rfiDetails.TARGET_DATE.ToString());
                    }
                    if (orfi.rfiDetails.RFI_SUBJECT != null)
                    {
                        CSQLManager.MakeParm(ref oParams, "RFI_SUBJECT", CEnumerator.DBManager.DataTypes.String, orfi.rfiDetails.RFI_SUBJECT);
                    }
                }

                // The coordinator can be changed in every status except 5.
                if (iStatus != 5)
                {
                    if (orfi.rfiDetails.RFI_COORDINATOR != null)
                    {
                        CSQLManager.MakeParm(ref oParams, "RFI_COORDINATOR", CEnumerator.DBManager.DataTypes.Integer, orfi.rfiDetails.RFI_COORDINATOR.ToString());
                    }
                }

                // Priority is accepted whatever the status.
                if (orfi.rfiDetails.PRIORITY != null)
                {
                    CSQLManager.MakeParm(ref oParams, "PRIORITY", CEnumerator.DBManager.DataTypes.Integer, orfi.rfiDetails.PRIORITY.ToString());
                }

                if (orfi.rfiDetails.HAS_SCHEDULE_IMPACT != null)
                {
                    CSQLManager.MakeParm(ref oParams, "HAS_SCHEDULE_IMPACT", CEnumerator.DBManager.DataTypes.Integer, orfi.rfiDetails.HAS_SCHEDULE_IMPACT.ToString());
                    // A flag of 1 writes whichever of days and task were supplied. Any other
                    // value, such as 0, takes the else branch. If the flag itself is null, days
                    // and task are ignored even when supplied.
                    if (orfi.rfiDetails.HAS_SCHEDULE_IMPACT.Value == 1)
                    {
                        if (orfi.rfiDetails.SCHEDULE_IMPACT_DAYS != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "SCHEDULE_IMPACT_DAYS", CEnumerator.DBManager.DataTypes.Float, orfi.rfiDetails.SCHEDULE_IMPACT_DAYS.ToString());
                        }
                        if (orfi.rfiDetails.TASK_ID != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, orfi.rfiDetails.TASK_ID.ToString());
                        }
                    }
                    else
                    {
                        // When the impact flag is not 1, both dependent columns are still written
                        // with empty values rather than left as they were.
                        CSQLManager.MakeParm(ref oParams, "SCHEDULE_IMPACT_DAYS", CEnumerator.DBManager.DataTypes.Float, string.Empty);
                        CSQLManager.MakeParm(ref oParams, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, string.Empty);
                    }
                }

                if (orfi.rfiDetails.HAS_COST_IMPACT != null)
                {
                    CSQLManager.MakeParm(ref oParams, "HAS_COST_IMPACT", CEnumerator.DBManager.DataTypes.Integer, orfi.rfiDetails.HAS_COST_IMPACT.ToString());
                    // Same pattern as the schedule impact: 1 writes the supplied code and amount,
                    // and any other flag value writes both columns as empty.
                    if (orfi.rfiDetails.HAS_COST_IMPACT.Value == 1)
                    {
                        if (orfi.rfiDetails.COST_CODE_ID != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.Integer, orfi.rfiDetails.COST_CODE_ID.ToString());
                        }
                        if (orfi.rfiDetails.COST_IMPACT_AMOUNT != null)
                        {
                            CSQLManager.MakeParm(ref oParams, "COST_IMPACT_AMOUNT", CEnumerator.DBManager.DataTypes.Float, orfi.rfiDetails.COST_IMPACT_AMOUNT.ToString());
                        }
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oParams, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.Integer, string.Empty);
                        CSQLManager.MakeParm(ref oParams, "COST_IMPACT_AMOUNT", CEnumerator.DBManager.DataTypes.Float, string.Empty);
                    }
                }

                // Editor and timestamp are added only when at least one column was collected.
                // Example: a status-5 record edited with only PRIORITY=2 gives three rows
                // (PRIORITY, LAST_EDITED_BY, LAST_EDITED_ON); an edit with no changed fields
                // leaves LAST_EDITED_* untouched.
                if (oParams != null && oParams.Tables.Count > 0 && oParams.Tables[0].Rows.Count > 0)
                {
                    CSQLManager.MakeParm(ref oParams, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString());
                    CSQLManager.MakeParm(ref oParams, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate());

                    List<string> oSQLParams = new List<string>();
                    // The SET clause is built with the client's time zone and goes first, then the
                    // RFI ID; GetSQL receives them in that order for RFI module entry 1001.
                    oSQLParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParams));
                    oSQLParams.Add(iID.ToString());
                    oTransLogs.Add(CSQLManager.GetSQL(CEnumerator.Modules.RFI, 1001, oSQLParams));
                    // The audit entry is taken from the same parameter set before execution, but
                    // it is only persisted by LogOperation at the end, inside the transaction.
                    oTools.AuditChange(oAuditLog, CEnumerator.Objects.RFI, iID, -1, 0, CEnumerator.Objects.NotSet, -1, -1, "RFI_HDR", "RFI_ID", "", oParams);
                }

                // The transaction begins only after the SQL text is prepared; if Begin fails,
                // iRollBack is Failure, so the finally block neither commits nor rolls back.
                iRollBack = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);

                if (iRollBack == CEnumerator.ReturnCode.Failure)
                    return iRetVal;

                // With no collected columns, ExecuteSQL is skipped and the method still goes on to
                // ManageRFI.
                if (oTransLogs.Count > 0 && oDBManager.ExecuteSQL(oTransLogs) != CEnumerator.ReturnCode.Success)
                {
                    return iRetVal;
                }

                // ManageRFI runs inside the same transaction and adds to the same audit list, so
                // its failure rolls back the header update too.
                if (ManageRFI(orfi, oAuditLog) != CEnumerator.ReturnCode.Success)
                {
                    return iRetVal;
                }

                if (orfi.rfiConversations != null && orfi.rfiConversations.conversationDetails != null)
                {
                    // Conversations are processed as Answer entries only when both the container
                    // and its details are present; iRfiId is filled by reference but not used
                    // afterward in this method.
                    if (ManageRFIConversations(orfi, CEnumerator.RequestForInformation.ConversationTypes.Answer, oAuditLog, ref iRfiId) != CEnumerator.ReturnCode.Success)
                    {
                        return iRetVal;
                    }
                }

                // Runs whenever a reference number is supplied, even in statuses where the
                // RFI_REF_NO column itself was not updated above.
                if (orfi.rfiDetails.RFI_REF_NO != null)
                {
                    CNumberGenerator objNumGenerator = new CNumberGenerator(ref moBaton);
                    iErrCode = objNumGenerator.UpdateNumberGenerationStatus(orfi.rfiDetails.RFI_REF_NO, 93, iID);
                    if (iErrCode != CEnumerator.ReturnCode.Success)
                    {
                        return iRetVal;
                    }
                }

                //Logging Audit Logs in Log tables
                CUtility oUtility = new CUtility(ref moBaton);
                // Audit entries are written last so they include those gathered by every earlier
                // step; a failure here rolls back all of them along with the edit.
                if (oUtility.LogOperation(oAuditLog) != CEnumerator.ReturnCode.Success)
                {
                    return iRetVal;
                }
                iRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes part of message 1; iRetVal stays Failure, so the
                // finally block rolls back any open transaction.
                oEventLogs = new List<string>();
                oEventLogs.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.RFI, 1, oEventLogs, 1), string.Empty, -1, -1,
                                            string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Commit happens only when every step succeeded and Begin returned Success; a
                // failed commit is logged and turns the result into Failure.
                if (iRetVal == CEnumerator.ReturnCode.Success)
                {
                    if (iRollBack == CEnumerator.ReturnCode.Success)
                    {
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + "EditRFI" + "\t" + " Transaction Commit Failed", null);
                            iRetVal = CEnumerator.ReturnCode.Failure;
                        }

                        // Reset after the commit attempt, whether it worked or not, so the
                        // transaction is never treated as still open.
                        iRollBack = CEnumerator.ReturnCode.NoRollBack;
                    }
                }
                else
                {
                    // A failed rollback is only logged, since the result is already Failure.
                    if (iRollBack == CEnumerator.ReturnCode.Success)
                    {
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.RollBack) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + "EditRFI" + "\t" + " Transaction Rollback Failed", null);
                        }
                    }
                }
                // Closes the diagnosis begun with MethodStart at the top of the try block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                oDBManager = null;
                oTools = null;
                oEventLogs = null;
            }
            return iRetVal;
        }
    }
}
