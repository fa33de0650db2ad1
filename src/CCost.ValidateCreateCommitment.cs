/*
 * Checks a commitment before it is created and returns SUCCESS only when every applicable check
 * passes, otherwise UNSPECIFIED_ERROR with the reason added as an error message to moBaton's
 * message list. It first resolves the order and cost code from a supplied budget line item and
 * writes them back onto the commitment, because the resolved order is what the security check is
 * run against. Only when CheckSecurity allows CREATE_COMMITMENT does it go on to check the
 * reference number, change order, origin, payment days, BOQ budget rules, attachment rows and the
 * linked tender's state. The checks stop at the first failure, so the method itself adds at most
 * one message per call. Exceptions are caught and reported as a generic cost message carrying the
 * exception text, and diagnostics record method entry and exit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Timers;
using System.Linq;

using Wrench_DataContract.Cost;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CCost
    {
        #region Commitment

        #region Client-facing

        /// <summary>
        /// Takes the commitment as the client sent it; ORDER_ID and COST_CODE_ID on it may be
        /// overwritten with values read from its budget line item while it is checked.
        /// </summary>
        public CEnumerator.ReturnCode ValidateCreateCommitment(Commitment oCommitment)
        {
            // Diagnostics and the database manager share moBaton, the same object whose Messages
            // list receives each error raised here and whose login name feeds the security check.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starting at UNSPECIFIED_ERROR makes every early return below report failure; only
            // the assignment at the end of the try block turns it into SUCCESS.
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.UNSPECIFIED_ERROR;
            CDBManager oDB = null;
            DataSet oDataSet = null;
            CMessage oMessage = null;
            List<string> oSentInList = null;
            // Stays -1 when neither ORDER_ID nor a budget line item is supplied, and is then
            // passed unchanged to the security check.
            int iOrderID = -1;
            int iCostCodeID = -1;
            int iCommitmentStatus = -1;
            List<string> oSentInList2 = null;
            List<SQL> oSQLParams = null;
            DataSet oWODataset = null;
            int iTendorStatus = -1;
            byte iRecommendationManadatory = 0;
            DataSet oTempDataset = null;
            // Set only from a supplied budget line item; a value above zero later decides which
            // BOQ budget rule applies.
            int iBudgetID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_ENTRY);
                oDB = new CDBManager(ref moBaton);

                // For category 2 without a budget line item, both an order and a cost code must be
                // given; the order is tested first, so a commitment missing both gets message 122
                // only.
                if (oCommitment.CATEGORY_ID == 2 && oCommitment.BUDGET_LINEITEM_ID == null && oCommitment.ORDER_ID == null)
                {
                    oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 122), "ValidateCreateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return eReturn;
                }
                else if (oCommitment.CATEGORY_ID == 2 && oCommitment.BUDGET_LINEITEM_ID == null && oCommitment.COST_CODE_ID == null)
                {
                    oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 123), "ValidateCreateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return eReturn;
                }

                if (oCommitment.ORDER_ID != null)
                {
                    // A sent-in order is only the default; the budget line item lookup just below
                    // can replace it.
                    iOrderID = Convert.ToInt32(oCommitment.ORDER_ID);
                }

                // A budget line item's stored ORDER_ID overrides any order sent in: ORDER_ID 5
                // with a line item stored against order 9 leaves both iOrderID and the
                // commitment's ORDER_ID at 9. A failed lookup stops validation with message 35.
                if (oCommitment.BUDGET_LINEITEM_ID != null)
                {
                    iBudgetID = Convert.ToInt32(oCommitment.BUDGET_LINEITEM_ID);
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToInt32(oCommitment.BUDGET_LINEITEM_ID).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oDB.GetFieldValue("COST_BUDGET_LINEITEM", "ORDER_ID", ref iOrderID, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 35), "ValidateCreateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                        return eReturn;
                    }
                    oCommitment.ORDER_ID = iOrderID;
                }

                // The cost code is copied from the budget line item only when none was sent, so an
                // explicit cost code is kept even if it differs from the line item's.
                if (oCommitment.COST_CODE_ID == null && oCommitment.BUDGET_LINEITEM_ID != null)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToInt32(oCommitment.BUDGET_LINEITEM_ID).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oDB.GetFieldValue("COST_BUDGET_LINEITEM", "COST_CODE_ID", ref iCostCodeID, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 35), "ValidateCreateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                        return eReturn;
                    }
                    oCommitment.COST_CODE_ID = iCostCodeID;
                }

                // A budget line item that already has rows in COST_COMMITMENT_PAYMENT_TERMS,
                // matched on its ID together with the BUDGET_LINEITEM object type, cannot back a
                // new commitment and gives message 119.
                if (oCommitment.BUDGET_LINEITEM_ID != null)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToInt32(oCommitment.BUDGET_LINEITEM_ID).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, Convert.ToInt32(CEnumerator.ObjectType.BUDGET_LINEITEM).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oDB.GetRowCount("COST_COMMITMENT_PAYMENT_TERMS", "OBJECT_ID", oDataSet) > 0)
                    {
                        oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 119), "ValidateCreateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                        return eReturn;
                    }
                }

                //2.. Check Security for creating a commitment.
                CSecurity oSecurity = new CSecurity(ref moBaton);

                // Security is checked against the order resolved above, which is why the budget
                // line item lookup must run first; every remaining check sits inside this branch.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.COST, iOrderID, CEnumerator.Cost.Security.CREATE_COMMITMENT, moBaton.msLoginName) == CEnumerator.SecurityAccess.ALLOWED)
                {
                    //3.. Check Commitment Ref No is duplicated.
                    oDataSet = new DataSet();
                    // Any existing COST_COMMITMENT row with the same reference number blocks
                    // creation; the message depends on the category, 120 for category 2 and 36 for
                    // any other.
                    CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_REF_NO", CEnumerator.DBManager.DataTypes.STRING, oCommitment.COMMITMENT_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oDB.GetRowCount("COST_COMMITMENT", "COMMITMENT_ID", oDataSet) > 0)
                    {
                        if (oCommitment.CATEGORY_ID == 2)
                        {
                            oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 120), "ValidateCreateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            return eReturn;
                        }
                        else
                        {
                            oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 36), "ValidateCreateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            return eReturn;
                        }

                    }

                    //5.. Check Change Order is submitted before attaching it to this commitment.
                    if (oCommitment.CHANGE_ORDER_ID != null)
                    {
                        // The change order must exist, since a failed status lookup gives message
                        // 37, and its CHANGE_ORDER_STATUS, read into iCommitmentStatus, must equal
                        // SUBMITTED or message 38 follows.
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "CHANGE_ORDER_ID", CEnumerator.DBManager.DataTypes.INT, oCommitment.CHANGE_ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oDB.GetFieldValue("COST_CHANGE_ORDER_HDR", "CHANGE_ORDER_STATUS", ref iCommitmentStatus, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 37), "ValidateUpdateCommitithe() ", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            return eReturn;
                        }
                        if (iCommitmentStatus != (int)CEnumerator.Cost.Status.SUBMITTED)
                        {
                            oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 38), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            return eReturn;
                        }
                    }

                    //6.. Check valid origin is attached to this commitment.
                    if (oCommitment.ORIGIN_ID != null && oCommitment.ORIGIN_ID > 0)
                    {
                        // Only a positive ORIGIN_ID is looked up in ORIGIN; null, zero or negative
                        // values skip the check instead of failing it.
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToInt32(oCommitment.ORIGIN_ID).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        if (oDB.GetRowCount("ORIGIN", "ORIGIN_ID", oDataSet) < 1)
                        {
                            oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 39), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            return eReturn;
                        }
                    }

                    //7.. Check Payment Days is associated
                    if (oCommitment.PAYMENT_DAYS == null || Convert.ToInt32(oCommitment.PAYMENT_DAYS) <= 0)
                    {
                        // Reached when payment days are null or not positive, such as 0 or -5; a
                        // value of 30 passes this step.
                        oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 116), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                        return eReturn;
                    }

                    // With a positive budget line item on the commitment, NEW BOQ rows must not
                    // carry their own positive BUDGET_LINEITEM_ID (message 125). Because the
                    // following else-if branches hang off this test, none of them runs when
                    // iBudgetID is above zero, even if the BOQ list is null.
                    if (iBudgetID > 0)
                    {
                        //10.. Check new BOQ rows carry no Budget Line Item when the commitment has one.
                        if (oCommitment.CommitmentBOQ != null && oCommitment.CommitmentBOQ.Exists(x => x.OPERATION_ID == (int)CEnumerator.Cost.CommitmentOperation.NEW && (x.BUDGET_LINEITEM_ID != null && x.BUDGET_LINEITEM_ID > 0)))
                        {
                            oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 125), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            return eReturn;
                        }

                    }

                    //10.. Check valid budget is associated
                    else if (oCommitment.CommitmentBOQ != null)
                    {
                        // Without a commitment-level budget line item, each NEW BOQ row needs its
                        // own; null and Int32.MinValue both count as missing. Rows with any other
                        // operation are not checked here.
                        if (oCommitment.CommitmentBOQ.Exists(x => x.OPERATION_ID == (int)CEnumerator.Cost.CommitmentOperation.NEW && (x.BUDGET_LINEITEM_ID == null || x.BUDGET_LINEITEM_ID == Int32.MinValue)))
                        {
                            oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 124), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            return eReturn;
                        }
                    }
                    else if (oCommitment.CATEGORY_ID == 1)
                    {
                        // Reached only when there is no positive budget line item and no BOQ list
                        // at all; category 1 then fails with message 124, while other categories
                        // pass this step.
                        oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 124), "ValidateCreateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                        return eReturn;
                    }

                    // Two attachment rows count as duplicates when object ID, object type, file
                    // name, file URL and operation all match: the same file sent twice as NEW is
                    // rejected, but once as NEW and once as DELETED is not.
                    if (oCommitment.commitmentAttachments != null && oCommitment.commitmentAttachments.Count > 0)
                    {
                        //Check for Duplicate Attachment Rows
                       var duplicateAttachmentRowList = oCommitment.commitmentAttachments
                            .GroupBy(i => new { i.OBJECT_ID, i.OBJECT_TYPE, i.FILE_NAME, i.FILE_URL, i.OPERATION_ID })
                            .Where(g => g.Count() > 1)
                            .Select(g => g.Key);

                       // Count() enumerates the deferred grouping query here; any duplicate group
                       // stops validation before the per-row checks run.
                       if (duplicateAttachmentRowList != null && duplicateAttachmentRowList.Count() > 0)
                        {
                            oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.DOCUMENT_COST_WORKS, 7), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            return eReturn;
                        }
                        // Only rows marked DELETED are checked further and rows with any other
                        // operation pass untouched; the loop stops at the first row that fails.
                        for (int index = 0; index < oCommitment.commitmentAttachments.Count; index++)
                        {
                            if (oCommitment.commitmentAttachments[index].OPERATION_ID == (int)CEnumerator.Cost.CommitmentOperation.DELETED)
                            {
                                oTempDataset = new DataSet();
                                CSQLManager.MakeParm(ref oTempDataset, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.INT, oCommitment.COMMITMENT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oTempDataset, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, oCommitment.commitmentAttachments[index].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oTempDataset, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, oCommitment.commitmentAttachments[index].OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // A stored COST_COMMITMENT_ATTACHMENTS row matching this
                                // commitment, object ID and object type gives message 8; the
                                // type-specific checks below run only when no such row is found.
                                if (oDB.GetRowCount("COST_COMMITMENT_ATTACHMENTS", "COMMITMENT_ID", oTempDataset) > 0)
                                {
                                    oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.DOCUMENT_COST_WORKS, 8), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                    return eReturn;
                                }
                                //check document is exist in document manager else generate error message.
                                else if (oCommitment.commitmentAttachments[index].OBJECT_TYPE == (int)CEnumerator.ObjectType.IMPORT)
                                {
                                    CDocument oDocument = new CDocument(ref moBaton);
                                    // For IMPORT rows the object ID identifies a document, which
                                    // CDocument must report as existing, otherwise message 9 is
                                    // added.
                                    if (!oDocument.IsDocumentExists(oCommitment.commitmentAttachments[index].OBJECT_ID.Value))
                                    {
                                        oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.DOCUMENT_COST_WORKS, 9), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                        return eReturn;
                                    }
                                }
                                // Check file is exist or not.
                                else if (oCommitment.commitmentAttachments[index].OBJECT_TYPE == (int)CEnumerator.ObjectType.ATTACHMENT)
                                {
                                    // For ATTACHMENT rows a positive OBJECT_ID must match a
                                    // FILE_INDEX entry, while a null, zero or negative ID instead
                                    // requires a non-empty FILE_NAME and FILE_URL; every one of
                                    // these paths uses message 10.
                                    if (oCommitment.commitmentAttachments[index].OBJECT_ID != null)
                                    {
                                        if (Convert.ToInt32(oCommitment.commitmentAttachments[index].OBJECT_ID) > 0)
                                        {
                                            oTempDataset = new DataSet();
                                            CSQLManager.MakeParm(ref oTempDataset, "FILE_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToInt32(oCommitment.commitmentAttachments[index].OBJECT_ID).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            if (oDB.GetRowCount("FILE_INDEX", "FILE_ID", oTempDataset) < 1)
                                            {
                                                oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.DOCUMENT_COST_WORKS, 10), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                                return eReturn;
                                            }
                                        }
                                        else
                                        {
                                            // The null tests come before the Length tests, so the
                                            // || chain short-circuits before Length is read on a
                                            // null string.
                                            if (oCommitment.commitmentAttachments[index].FILE_NAME == null || oCommitment.commitmentAttachments[index].FILE_URL == null || oCommitment.commitmentAttachments[index].FILE_NAME.Length <= 0 || oCommitment.commitmentAttachments[index].FILE_URL.Length <= 0)
                                            {
                                                oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.DOCUMENT_COST_WORKS, 10), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                                return eReturn;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (oCommitment.commitmentAttachments[index].FILE_NAME == null || oCommitment.commitmentAttachments[index].FILE_URL == null || oCommitment.commitmentAttachments[index].FILE_NAME.Length <= 0 || oCommitment.commitmentAttachments[index].FILE_URL.Length <= 0)
                                        {
                                            oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.DOCUMENT_COST_WORKS, 10), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                            return eReturn;
                                        }
                                    }
                                    // Each checked ATTACHMENT row also needs a description of at
                                    // least one character, whichever ID path it took, or message
                                    // 21 is added.
                                    if (oCommitment.commitmentAttachments[index].DESCRIPTION == null || oCommitment.commitmentAttachments[index].DESCRIPTION.Length < 1)
                                    {
                                        oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.DOCUMENT_COST_WORKS, 21), "ValidateUpdateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                        return eReturn;
                                    }
                                }
                            }
                        }
                    }


                    #region New validation for StartWork_Which WorksOrder creation is based of Tender

                    // Tender checks run only for a positive TENDER_ID, which is passed as the
                    // single parameter of tendering query 15; getting no table or no row back
                    // gives message 75.
                    if (oCommitment.TENDER_ID != null && Convert.ToInt32(oCommitment.TENDER_ID) > 0)
                    {
                        oSentInList2 = new List<string>();
                        oSentInList2.Add(oCommitment.TENDER_ID.ToString());

                        oSQLParams = new List<SQL>();
                        oSQLParams.Add(new SQL() { Query = CSQLManager.GetSQL(CModules.TENDERING, 15), Parameter = oSentInList2 });

                        oWODataset = new DataSet();

                        oWODataset = oDB.GetData(oSQLParams, false);
                        if (oWODataset == null || oWODataset.Tables.Count < 1 || oWODataset.Tables[0].Rows.Count < 1)
                        {
                            oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.TENDERING, 75), "ValidateUpdate_WO_On_TenderEvaluation()", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            return eReturn;
                        }


                        if (oWODataset != null && oWODataset.Tables.Count > 0 && oWODataset.Tables[0].Rows.Count > 0)
                        {

                            // TENDER_STATUS is read from the first returned row; if its text does
                            // not parse as an integer, TryParse sets iTendorStatus to 0.
                            int.TryParse(oWODataset.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTendorStatus);
                        }
                        // Six tender statuses let the commitment proceed; any other status ends
                        // validation with message 74.
                        if (iTendorStatus == (int)CEnumerator.Tendering.Status.ACCEPTED || iTendorStatus == (int)CEnumerator.Tendering.Status.ENDORSED
                       || iTendorStatus == (int)CEnumerator.Tendering.Status.APPROVED || iTendorStatus == (int)CEnumerator.Tendering.Status.SUBMITTED_FOR_APPROVAL ||
                       iTendorStatus == (int) CEnumerator.Tendering.Status.NEGOTIATED || iTendorStatus == (int)CEnumerator.Tendering.Status.SENT_TO_CYNCRO)
                        {
                            // NEGOTIATED tenders skip the recommendation rules; for the other five
                            // allowed statuses the tender's settings decide whether a
                            // recommendation is required.
                            if (iTendorStatus != (int)CEnumerator.Tendering.Status.NEGOTIATED)
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToInt32(oCommitment.TENDER_ID).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // Unlike the earlier lookups, this call's return code does not end
                                // validation; the byte starts at 0 before the call and the
                                // comparison below uses whatever it holds afterwards.
                                oDB.GetFieldValue("TENDER_SETTINGS", "RECOMMENDATION_MANDATORY", ref iRecommendationManadatory, oDataSet);
                                if (iRecommendationManadatory == (int)CEnumerator.Tendering.RecommendationManadatory.YES)
                                {
                                    oDataSet = new DataSet();
                                    CSQLManager.MakeParm(ref oDataSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.INT, Convert.ToInt32(oCommitment.TENDER_ID).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    var recommendationCnt = oDB.GetRowCount("TENDER_RECOMMENDATION", "RECOMMENDATION_ID", oDataSet);
                                    // With recommendations mandatory, the tender needs at least
                                    // one TENDER_RECOMMENDATION row (message 76) and the
                                    // commitment needs at least one BOQ row (message 77).
                                    if (recommendationCnt < 1)
                                    {
                                        oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.TENDERING, 76), "ValidateUpdate_WO_On_TenderEvaluation()", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                        return eReturn;
                                    }
                                    if (oCommitment.CommitmentBOQ == null || oCommitment.CommitmentBOQ.Count <= 0)
                                    {
                                        oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.TENDERING, 77), "ValidateUpdate_WO_On_TenderEvaluation()", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                        return eReturn;
                                    }
                                }
                            }
                        }
                        else
                        {
                            oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.TENDERING, 74), "ValidateUpdate_WO_On_TenderEvaluation()", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            return eReturn;
                        }


                    }

                    #endregion
                }
                else
                {
                    // Security did not allow CREATE_COMMITMENT for the resolved order, so
                    // validation ends with UNSPECIFIED_ERROR and this method adds no message of
                    // its own.
                    eReturn = CEnumerator.ReturnCode.UNSPECIFIED_ERROR;
                    return eReturn;
                }
                // Reached only after every applicable check above has passed.
                eReturn = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oException)
            {
                // An exception leaves eReturn at UNSPECIFIED_ERROR because SUCCESS is set only as
                // the try block's last step; the exception text is passed into cost message 1.
                oSentInList = new List<string>();
                oSentInList.Add(oException.Message);

                oMessage = moBaton.Messages.Add(CMsgManager.GetMessage(CModules.COST, 1, oSentInList), "ValidateCreateCommitment", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
            }
            finally
            {
                // The finally block also runs on each early return inside the try block, so every
                // call records a METHOD_EXIT to match its METHOD_ENTRY.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_EXIT);
                oDiagnostics = null;
                oDB = null;
                oSentInList = null;
                oDataSet = null;
            }

            // Reached after success or after the catch block; early returns inside the try block
            // leave directly once the finally block has run.
            return eReturn;
        }

        #endregion


        #endregion
    }
}
