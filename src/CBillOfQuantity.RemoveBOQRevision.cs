/*
 * Removes a bill-of-quantity revision and checks whether a BOQ may be revised, with every step
 * reporting a ReturnCode and adding its errors to moBaton.Messages. RemoveBOQRevision first calls
 * ValidateRemoveBOQRevision, which checks the revision id, the DELETE permission and that the
 * linked quote exists and is not closed. It then reads the revision's BOQ id, specialisation and
 * internal revision number. Inside one transaction it runs five DELETE statements and removes
 * custom properties item by item, then commits and logs the operation. ValidateReviseBOQ makes the
 * matching checks for a revision: the BOQ id, the EDIT permission, the quote status, that the
 * revision number is unused and that the BOQ has items. moBaton is passed by ref to every helper
 * object, so they all share one message list and one login name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;

namespace PelvaNix
{
    public partial class CBillOfQuantity //Header
    {
        /// <summary>
        /// Validates a revise request and returns SUCCESS only when every check passes. A null
        /// object, failed input validation, a bad BOQ id, denied access or a missing quote each
        /// return at once. The closed-quote, duplicate-revision and no-items checks only clear
        /// bResult, so all three messages can be reported together in one call.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateReviseBOQ(Wrench_DataContract.BillOfQuantity.BOQRevision oBOQRevision)
        {
            // Starts as FAILURE, so every early return and the catch path report failure; only the
            // bResult branch at the end sets SUCCESS.
            Wrench_Shared.CEnumerator.ReturnCode oRC = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
            // Diagnostics are opened at the top of the try and closed in the finally, so they are
            // closed on every return path.
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            System.Data.DataSet oDataSet, oEnqDSet, oOrderDS;
            List<string> oErrorArguments = null, oParameters;
            string sErrorArgs;
            bool bResult = true;

            // 16860 order variables
            int iOrderId = -1;
            // Both start at -1, but int.TryParse writes 0 when it fails; for example, an ORDER_ID
            // value that reads as an empty string makes the quote lookup below run with "0".
            int iSInt = -1;

            try
            {
                // Open Diagnostics
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.OPEN);

                // Data Validation
                if (oBOQRevision == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.BIZ_OBJ_NULL, null).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oRC;
                }

                // OPERATION_ID travels with the object into ValidateInputData; this method sets 0
                // and the removal validator sets 2.
                oBOQRevision.OPERATION_ID = 0;

                // Common field(s) validations.
                if (oUtility.ValidateInputData(oBOQRevision) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    // No message is added here; any message about the rejected input comes from
                    // ValidateInputData.
                    return oRC;
                }

                // A null BOQ_ID, a BOQ_ID of 0 or less, and a BOQ id with no order row all lead to
                // the same INVALID_BOQ_ID message.
                if (oBOQRevision.BOQ_ID != null && oBOQRevision.BOQ_ID > 0)
                {
                    oParameters = new List<string>();
                    oParameters.Add(oBOQRevision.BOQ_ID.ToString());

                    // The BOQ id is the only SQL parameter; the order id and specialisation come
                    // from the first row of the result only.
                    oOrderDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.SQLCode.ORDER_ID, oParameters));
                    if (oOrderDS != null && oOrderDS.Tables.Count > 0 && oOrderDS.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oOrderDS.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                        int.TryParse(oOrderDS.Tables[0].Rows[0]["ORDER_SPECIALISATION_ID"].ToString(), out iSInt);
                    }
                    else
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.INVALID_BOQ_ID, null).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                        return oRC;
                    }
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.INVALID_BOQ_ID, null).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oRC;
                }

                // Check if user has permission to REVISE BOQ
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Access is tested as EDIT on the BOQ for the login name held in moBaton; a denial
                // returns FAILURE without adding a message here.
                if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.BILL_OF_QUANTITY, oBOQRevision.BOQ_ID.Value, Wrench_Shared.CEnumerator.BillOfQuantity.Security.EDIT, moBaton.msLoginName, false) != Wrench_Shared.CEnumerator.SecurityAccess.GRANTED)
                {
                    return oRC;
                }

                // Confirm given order_id exists
                oEnqDSet = new System.Data.DataSet();
                oParameters = new List<string>();
                oParameters.Add(iOrderId.ToString());

                // FilterFields trims the quote SELECT to four columns, and only PROJECT_ENQUIRY
                // and ORDER_STATUS are read from the first row.
                oEnqDSet = oDBManager.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.YESNOVOYAGE, (int)Wrench_Shared.CEnumerator.ProjectEnquiry.SQLCode.SELECT, oParameters), "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS"));
                if (oEnqDSet == null || oEnqDSet.Tables.Count < 1 || oEnqDSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.YESNOVOYAGE, 221, null).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oRC;
                }

                // Values that do not parse become 0, so an unparsable ORDER_STATUS is compared as
                // 0 below.
                int.TryParse(oEnqDSet.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out int iProjectEnquiry);
                int.TryParse(oEnqDSet.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out int iOrderStatus);

                // Check if Quote is in Active status
                if (iOrderStatus == (int)Wrench_Shared.CEnumerator.YesNoVoyage.QuotationStatus.QT_CLOSE)
                {
                    // The message number depends on whether PROJECT_ENQUIRY parsed to 0. Its text
                    // becomes the single argument of the ORDER_STATUS_EERROR message.
                    sErrorArgs = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.YESNOVOYAGE, iProjectEnquiry == 0 ? 264 : 265, null).ToString();
                    oErrorArguments = new List<string>();
                    oErrorArguments.Add(sErrorArgs);
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.ORDER_STATUS_EERROR, oErrorArguments).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    bResult = false;
                }

                oDataSet = new System.Data.DataSet();
                // The filter holds only REV_NUMBER with EQUAL, so any BOQ_HDR_REV row with that
                // revision number counts toward the duplicate check.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "REV_NUMBER", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oBOQRevision.REVISION_NUMBER, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                if (oDBManager.GetRowCount("BOQ_HDR_REV", "BOQ_REV_ID", oDataSet) > 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.REVISION_ALREADY_EXISTS, null).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    bResult = false;
                }

                // A new DataSet is built so that the REV_NUMBER filter does not carry over into
                // the item count.
                oDataSet = new System.Data.DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "BOQ_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.LONG, oBOQRevision.BOQ_ID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                // A BOQ with zero rows in BOQ_ITEM_DTL fails with NO_CHILD_ITEMS_FOUND.
                if (oDBManager.GetRowCount("BOQ_ITEM_DTL", "BOQ_ITEM_ID", oDataSet) < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.NO_CHILD_ITEMS_FOUND, null).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    bResult = false;
                }

                // bResult is true only when none of the three checks above cleared it.
                if (bResult)
                {
                    oRC = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                oErrorArguments = new List<string>();
                oErrorArguments.Add(ex.Message);
                // The exception text is the message argument; oRC stays FAILURE.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.UNEXPECTED_ERROR, oErrorArguments).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
            }
            finally
            {
                // Close diagnostics;
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.CLOSE);

                // Locals are dropped after diagnostics close; nothing here depends on them after
                // this point.
                oDiagnosis = null;
                oErrorArguments = null;
                oUtility = null;
                oDBManager = null;
            }

            return oRC;
        }

        /// <summary>
        /// Removes one revision and returns SUCCESS only after the commit succeeds. Validation and
        /// the revision lookup happen before any write. Item ids are fetched before the deletes
        /// because the custom-property cleanup needs them after those rows are gone. Any failure
        /// between BEGIN and COMMIT leaves the transaction state at SUCCESS, so the finally block
        /// rolls the work back.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode RemoveBOQRevision(Wrench_DataContract.BillOfQuantity.BOQRevision oBOQRevision)
        {
            // oTransactionState stays INIT until BEGIN succeeds. The finally block rolls back only
            // when it equals SUCCESS, meaning a transaction was begun but no commit was attempted.
            Wrench_Shared.CEnumerator.ReturnCode oRC = Wrench_Shared.CEnumerator.ReturnCode.FAILURE, oTransactionState = Wrench_Shared.CEnumerator.ReturnCode.INIT;
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            CCustomProperties oCustomProperties = null;
            System.Data.DataSet oRetrivalDS = null, oCustPropDS = null, oRevisionDS = null, oRelatedRevDS = null;
            System.Data.DataRow oCustPropRow = null;
            List<string> oErrorArguments = new List<string>(), oParameters = new List<string>(), oSQLCodes = new List<string>();
            int iBOQId = -1, iInternalRevNo = -1, iSpecialisationID = -1;
            string sTransactionDetails = string.Empty;

            try
            {
                // Open Diagnostics
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.OPEN);
                // All statements, the commit and the rollback go through this one CDBManager
                // instance, so they share its transaction.
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // Validation adds its own messages and returns before any database write.
                if (ValidateRemoveBOQRevision(oBOQRevision) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    return oRC;
                }

                oParameters = new List<string>();
                oParameters.Add(oBOQRevision.BOQ_REV_ID.ToString());
                // The revision row is read again after validation because this method needs
                // SPECIALISATION_ID and INT_REV_NO, which the validator does not keep.
                oRevisionDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.SQLCode.BOQ_REVISION_DATA, oParameters));

                // A missing revision row returns FAILURE with no message added here.
                if (oRevisionDS == null || oRevisionDS.Tables.Count == 0 || oRevisionDS.Tables[0].Rows.Count == 0)
                {
                    return oRC;
                }

                int.TryParse(oRevisionDS.Tables[0].Rows[0]["BOQ_ID"].ToString(), out iBOQId);
                int.TryParse(oRevisionDS.Tables[0].Rows[0]["SPECIALISATION_ID"].ToString(), out iSpecialisationID);
                // The internal revision number, not BOQ_REV_ID, identifies the rows to delete and
                // the custom properties to remove.
                int.TryParse(oRevisionDS.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iInternalRevNo);

                // Check if custom properties are defined for the specialisation
                oParameters = new List<string>();
                // Three parameters in template order: the object type, the specialisation, then
                // the object type again.
                oParameters.Add(((int)Wrench_Shared.CEnumerator.Objects.BILL_OF_QUANTITY).ToString());
                oParameters.Add(iSpecialisationID.ToString());
                oParameters.Add(((int)Wrench_Shared.CEnumerator.Objects.BILL_OF_QUANTITY).ToString());

                // A non-empty result means custom properties for this specialisation need removing
                // for each item of the revision.
                oRelatedRevDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DATA_DICTIONARY, (int)Wrench_Shared.CEnumerator.DataDictionary.SQLCode.FIND_RELATED_TABLE_FOR_SPECIALISATION, oParameters));

                // if exists then fetch the items of the revision
                if (oRelatedRevDS != null && oRelatedRevDS.Tables.Count > 0 && oRelatedRevDS.Tables[0].Rows.Count > 0)
                {
                    // Item rows are read now, before the DELETE statements run, so their
                    // BOQ_ITEM_ID values are still available for the cleanup loop.
                    oParameters = new List<string>();
                    oParameters.Add(iBOQId.ToString());
                    oParameters.Add(iInternalRevNo.ToString());
                    oParameters.Add("");
                    oRetrivalDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.SQLCode.BOQ_ITEM, oParameters));
                }


                // Every DELETE gets the same two parameters: the BOQ id and the internal revision
                // number.
                oParameters = new List<string>();
                oParameters.Add(iBOQId.ToString());
                oParameters.Add(iInternalRevNo.ToString());

                // Queued from item-level tables to header-level tables: item version, item
                // revision, item header, header revision and header.
                oSQLCodes.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.SQLCode.DELETE_BOQ_ITEM_VERSION, oParameters));
                oSQLCodes.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.SQLCode.DELETE_BOQ_ITEM_REV, oParameters));
                oSQLCodes.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.SQLCode.DELETE_BOQ_ITEM_HDR, oParameters));
                oSQLCodes.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.SQLCode.DELETE_BOQ_HDR_REV, oParameters));
                oSQLCodes.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.SQLCode.DELETE_BOQ_HDR, oParameters));

                // Execute criticial transaction begin.
                oTransactionState = oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.BEGIN);
                // A failed BEGIN leaves the state at FAILURE, so the finally block does not try a
                // rollback.
                if (oTransactionState == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                {
                    return Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                }

                // From here on the state is SUCCESS, so returning FAILURE makes the finally block
                // roll back the deletes.
                if ((oSQLCodes.Count > 0) && (oDBManager.ExecuteSQL(oSQLCodes) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS))
                {
                    return oRC;
                }

                // Cleanup runs only when the specialisation has related tables and the earlier
                // item query returned rows.
                if (oRelatedRevDS != null && oRelatedRevDS.Tables.Count > 0 && oRelatedRevDS.Tables[0].Rows.Count > 0
                    && oRetrivalDS != null && oRetrivalDS.Tables.Count > 0 && oRetrivalDS.Tables[0].Rows.Count > 0)
                {
                    oCustomProperties = new CCustomProperties(ref moBaton);
                    // One RemoveCustomProperties call is made per item; for example, three item
                    // rows mean three calls, each with its own single-row input.
                    for (int iIndex = 0; iIndex < oRetrivalDS.Tables[0].Rows.Count; iIndex++)
                    {
                        // A fresh schema DataSet each time means only the current item's row is
                        // sent.
                        oCustPropDS = oCustomProperties.GetSchemaRemoveCustomProperties();
                        oCustPropRow = null;
                        oCustPropRow = oCustPropDS.Tables["INPUT_MAIN"].NewRow();

                        oCustPropRow["PROCESS_ID"] = 1;
                        oCustPropRow["OBJECT_TYPE"] = (int)Wrench_Shared.CEnumerator.Objects.BILL_OF_QUANTITY;
                        oCustPropRow["OBJECT_ID"] = Convert.ToInt32(oRetrivalDS.Tables[0].Rows[iIndex]["BOQ_ITEM_ID"]);
                        // OBJECT_REV_NO is the internal revision number read from the revision
                        // row.
                        oCustPropRow["OBJECT_REV_NO"] = iInternalRevNo; //REV_NO of revision to be removed (iInternalRevNo)

                        oCustPropDS.Tables["INPUT_MAIN"].Rows.Add(oCustPropRow);
                        // AcceptChanges marks the new row Unchanged before the DataSet is passed
                        // by ref.
                        oCustPropDS.AcceptChanges();

                        // A failure here returns while the transaction is still open, so the
                        // deletes already run are rolled back in the finally block.
                        if (oCustomProperties.RemoveCustomProperties(ref oCustPropDS) == Wrench_Shared.CEnumerator.ReturnCode.FAILURE)
                        {
                            return Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                        }
                    }
                }

                // oRC is set before the commit; a failed commit returns FAILURE directly instead
                // of this value.
                oRC = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;

                // Execute critical transaction end.
                if (oTransactionState == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    // The state is reset before COMMIT, so the finally block never rolls back
                    // after a commit attempt, whether that attempt succeeds or fails.
                    oTransactionState = Wrench_Shared.CEnumerator.ReturnCode.INIT;
                    if (oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.COMMIT) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    {
                        // A commit failure is only logged through TransactionErrorLogger; no
                        // rollback follows.
                        oTools.TransactionErrorLogger("Method Name : RemoveBOQRevision" + "\t" + " Transaction Commit Failed", null);
                        return Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
                    }

                    sTransactionDetails = " BOQ revision removed.";
                    // The operation log is written only after a successful commit, with the BOQ id
                    // and internal revision number.
                    LogOperation(Wrench_Shared.CEnumerator.BillOfQuantity.Operations.REMOVE_REVISION, iBOQId, -1, iInternalRevNo, sTransactionDetails);
                }
            }
            catch (Exception ex)
            {
                oErrorArguments = new List<string>();
                oErrorArguments.Add(ex.Message);
                // oRC stays FAILURE. If the exception came after BEGIN, the finally block rolls
                // the transaction back.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.UNEXPECTED_ERROR, oErrorArguments).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
            }
            finally
            {
                // Critical transaction rollback check.
                if (oTransactionState == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    // If something went wrong rollback.
                    if (oDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    {
                        // A failed rollback is only logged, and the method's return value is
                        // unchanged.
                        oTools.TransactionErrorLogger("Method Name : RemoveBOQRevision" + "\t" + " Transaction Rollback Failed", null);
                    }
                }

                // Close diagnostics;
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.CLOSE);

                // Locals are cleared after diagnostics close.
                oDiagnosis = null;
                oDBManager = null;
                oTools = null;
                oErrorArguments = null;
                oParameters = null;
                oSQLCodes = null;
                oCustPropDS = null;
                oRetrivalDS = null;
                oRelatedRevDS = null;
            }

            return oRC;
        }

        /// <summary>
        /// Validates a remove request. It resolves the BOQ id and order id from the stored revision
        /// row, so the request needs only BOQ_REV_ID. Every check returns at once except the
        /// closed-quote check, which clears bResult.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateRemoveBOQRevision(Wrench_DataContract.BillOfQuantity.BOQRevision oBOQRevision)
        {
            Wrench_Shared.CEnumerator.ReturnCode oRC = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
            Wrench_Utilities.CDiagnostics oDiagnosis = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            System.Data.DataSet oDataSet, oEnqDS;
            List<string> oParameters, oErrorArguments = null;
            string sErrorArgs;
            bool bResult = true;

            int iOrderId = -1, iBOQId = -1;
            try
            {
                // Open Diagnostics
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.OPEN);

                // Data Validation
                if (oBOQRevision == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.BIZ_OBJ_NULL, null).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oRC;
                }

                // The shared input validator receives OPERATION_ID 2 for removal.
                oBOQRevision.OPERATION_ID = 2;

                // Common field(s) validations.
                if (oUtility.ValidateInputData(oBOQRevision) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    return oRC;
                }

                // A null BOQ_REV_ID, a value of 0 or less, and a revision with no row all report
                // INVALID_BOQ_ID.
                if (oBOQRevision.BOQ_REV_ID != null && oBOQRevision.BOQ_REV_ID > 0)
                {
                    oParameters = new List<string>();
                    oParameters.Add(oBOQRevision.BOQ_REV_ID.ToString());

                    oDataSet = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.SQLCode.BOQ_REVISION_DATA, oParameters));
                    if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.INVALID_BOQ_ID, null).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                        return oRC;
                    }

                    int.TryParse(oDataSet.Tables[0].Rows[0]["BOQ_ID"].ToString(), out iBOQId);
                    // The order id comes from the revision row itself; a value that does not parse
                    // becomes 0 before the quote lookup.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.INVALID_BOQ_ID, null).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oRC;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // The DELETE right is checked against the BOQ id from the stored row, not from the
                // request object.
                if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.BILL_OF_QUANTITY, iBOQId, Wrench_Shared.CEnumerator.BillOfQuantity.Security.DELETE, moBaton.msLoginName, false) != Wrench_Shared.CEnumerator.SecurityAccess.GRANTED)
                {
                    return oRC;
                }

                // Confirm given order_id exists
                oEnqDS = new System.Data.DataSet();
                oParameters = new List<string>();
                oParameters.Add(iOrderId.ToString());

                // Get Based on Order_ID fetch Quote.
                oEnqDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.YESNOVOYAGE, (int)Wrench_Shared.CEnumerator.ProjectEnquiry.SQLCode.SELECT, oParameters), "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS"));
                // No quote row for the order id means failure with a YESNOVOYAGE message.
                if (oEnqDS == null || oEnqDS.Tables.Count < 1 || oEnqDS.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.YESNOVOYAGE, 221, null).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    return oRC;
                }

                int.TryParse(oEnqDS.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out int iProjectEnquiry);
                int.TryParse(oEnqDS.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out int iOrderStatus);

                // Check if Quote is in Active status
                if (iOrderStatus == (int)Wrench_Shared.CEnumerator.YesNoVoyage.QuotationStatus.QT_CLOSE)
                {
                    // The message number depends on whether PROJECT_ENQUIRY parsed to 0, and its
                    // text becomes the argument of ORDER_STATUS_EERROR.
                    sErrorArgs = Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.YESNOVOYAGE, iProjectEnquiry == 0 ? 264 : 265, null).ToString();
                    oErrorArguments = new List<string>();
                    oErrorArguments.Add(sErrorArgs);
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.ORDER_STATUS_EERROR, oErrorArguments).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
                    bResult = false;
                }
                // SUCCESS is set only when the closed-quote check did not clear bResult.
                if (bResult)
                {
                    oRC = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                oErrorArguments = new List<string>();
                oErrorArguments.Add(ex.Message);
                // The exception text becomes the UNEXPECTED_ERROR argument, and the result stays
                // FAILURE.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOQ, (int)Wrench_Shared.CEnumerator.BillOfQuantity.ErrorCode.UNEXPECTED_ERROR, oErrorArguments).ToString(), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
            }
            finally
            {
                // Close diagnostics;
                oDiagnosis.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.CLOSE);

                oDiagnosis = null;
                oErrorArguments = null;
                oUtility = null;
                oUtility = null;
            }

            // The result is FAILURE unless every check passed.
            return oRC;
        }
    }
}
