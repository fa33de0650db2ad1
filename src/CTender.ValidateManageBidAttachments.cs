/*
 * Checks a bid's attachment request before the attachments are managed. It rejects an empty
 * request, runs ValidateDataManageBidAttachments, and then splits the attachments into add, edit
 * and delete groups. When any group has entries, one tender status row is loaded, and its
 * submission-date flag and tender status can block every group. Adds must also have descriptions
 * and known file ids, and edits must have descriptions and known bid attachment ids. Problems are
 * reported by adding messages to moBaton.Messages. The method returns Success only when every
 * check passes.
 */
#region "Assumptions"
#endregion

#region "Developemnt Environment"
//==========================================================================================
//<doc>
//    <desc>This file contains CTender class.</desc>
//    <flow></flow>
//</doc>
#endregion

#region "Directives"

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Tender;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using System.ComponentModel.DataAnnotations;
using static Wrench_Shared.CEnumerator;
using SQL = Wrench_DataContract.Utilities.SQL;

#endregion

namespace PelvaNix
{
    /// <summary>
    /// This class contains methods for tender.
    /// </summary>
    public partial class CTender
    {
        #region "Fields"


        #endregion

        #region "Methods"

        #region "Manage BID"

        /// <summary>
        /// This method validates the attachments request data from the request.
        /// </summary>
        /// <param name="oBid"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateManageBidAttachments(Bid oBid)
        {
            // The matching End marker is written in the finally block, so every early return still
            // records both Start and End.
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
            
            CDBManager moDBManager = null;
            // Every early return hands back this initial Failure. Only the blnFlag test at the end
            // of the try block changes it to Success.
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Failure;
            CTools moTools = new CTools(ref moBaton);

            List<string> oParameters = null;
            List<string> oParameter = null;
            List<SQL> moSQLs = null;
            Int32 iTenderStatus = -1;
            Int32 iVendorStatus = -1;
            // If the bid header has no BID_ID, this stays -1, and "-1" is the value passed to the
            // tender status query.
            Int32 iTenderID = -1;
            String sAttachmentIds = string.Empty;
            DataSet moDataSet = null;
            // Records soft failures. A missing description or an id count mismatch adds a message
            // but lets validation continue, so one call can report several problems. Date and
            // status failures return at once instead.
            Boolean blnFlag = true;
            DataSet moDataSetAttachment = null;
            String sBidAttachmentIds = string.Empty;
            DataSet moDataSetBidAttachment = null;

            try
            {
                moDBManager = new CDBManager(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);

                // A null bid or an empty attachment list only adds InvalidParameter. Control then
                // reaches the final return with Failure.
                if (oBid == null || oBid.bidAttachments == null || oBid.bidAttachments.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.InvalidParameter));
                }
                else
                {
                    // When the field-level check fails, no database lookups are made.
                    if (ValidateDataManageBidAttachments(oBid) == CEnumerator.ReturnCode.Failure)
                    {
                        return oRetCode;
                    }

                    if (oBid.bidHeader.BID_ID != null)
                    {
                        iTenderID = oBid.bidHeader.BID_ID.Value;
                    }

                    // Attachments whose OPERATION_ID matches none of the three operations fall
                    // into no group and skip every check below. For example, operations Add,
                    // Delete and 9 give one add, no edits and one delete.
                    List<BidAttachments> oAddBidAttachments = oBid.bidAttachments.Where(x => x.OPERATION_ID == (Int32)CEnumerator.Operation.Add).ToList();
                    List<BidAttachments> oUpdateBidAttachments = oBid.bidAttachments.Where(x => x.OPERATION_ID == (Int32)CEnumerator.Operation.Edit).ToList();
                    List<BidAttachments> oDeleteBidAttachments = oBid.bidAttachments.Where(x => x.OPERATION_ID == (Int32)CEnumerator.Operation.Delete).ToList();

                    // ToList never returns null, so only the counts matter here. The single status
                    // row loaded here is shared by all three groups. Each group block below runs
                    // only when its list is non-empty, which guarantees that moDataSet was loaded.
                    if (((oAddBidAttachments != null && oAddBidAttachments.Count > 0) || (oUpdateBidAttachments != null && oUpdateBidAttachments.Count > 0)) || (oDeleteBidAttachments != null && oDeleteBidAttachments.Count > 0))
                    {
                        oParameters = new List<string>();
                        oParameters.Add(iTenderID.ToString());

                        moSQLs = new List<SQL>();
                        moSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderSQLName.GetTenderStatusByTenderID), Parameter = oParameters });

                        moDataSet = new DataSet();
                        moDataSet = moDBManager.GetData(moSQLs);

                        // A missing dataset, a dataset with no tables, or an empty first table all
                        // mean the tender id matched nothing. The method stops with InvalidTender.
                        if (moDataSet == null || moDataSet.Tables.Count == 0 || (moDataSet != null && moDataSet.Tables.Count > 0 && moDataSet.Tables[0].Rows.Count == 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.InvalidTender));
                            return oRetCode;
                        }

                        // When the column text is not a number, TryParse sets the status to 0
                        // rather than keeping -1. For example, DBNull gives an empty string, which
                        // parses as 0.
                        Int32.TryParse(moDataSet.Tables[0].Rows[0]["VENDOR_STATUS"].ToString(), out iVendorStatus);
                        Int32.TryParse(moDataSet.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);
                    }

                    if (oAddBidAttachments != null && oAddBidAttachments.Count > 0)
                    {
                        // The flag is compared as the text "1". Any other value, including "0" or
                        // an empty string from DBNull, counts as not over. The date is checked
                        // before the cancelled status, so a cancelled tender past its date gets
                        // the date message.
                        if ((moDataSet.Tables[0].Rows[0]["IS_BID_SUBMISSION_DATE_OVER"].ToString() == "1"))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.InvalidTenderBidSubmissionDate));
                            return oRetCode;
                        }
                        else
                        {
                            if (iTenderStatus == (Int32)Wrench_Shared.CEnumerator.TenderStatus.CanceledBeforeClosingDate)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.InvalidTenderStatusCanceled));
                                return oRetCode;
                            }
                        }

                        if (oAddBidAttachments.Where(x => string.IsNullOrEmpty(x.DESCRIPTION)).ToList().Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.DescriptionRequiredBidAttachment));
                            blnFlag = false;
                        }

                        // Only positive FILE_IDs are checked, and duplicates collapse. For
                        // example, ids 5, 5, null and 7 give [5, 7], which is sent as "5,7", and
                        // exactly two rows are expected back.
                        Int32?[] iAttachments = oAddBidAttachments.Where(x => (x.FILE_ID ?? 0) > 0).Select(x => x.FILE_ID).Distinct().ToArray();

                        if (iAttachments != null && iAttachments.Length > 0)
                        {
                            sAttachmentIds = string.Join(",", iAttachments);

                            oParameter = new List<string>();
                            oParameter.Add(sAttachmentIds);

                            moSQLs = new List<SQL>();
                            // The joined ids are passed to CSQLManager.GetSQL itself. The status
                            // query instead sets the Parameter property.
                            moSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Common, (Int32)CEnumerator.CommonSQLName.GetAttachmentDownloadDetails, oParameter) });

                            moDataSetAttachment = new DataSet();
                            moDataSetAttachment = moDBManager.GetData(moSQLs);

                            // The check compares the number of rows returned with the number of
                            // distinct ids. Two ids with one row adds InvalidAttachment. A null
                            // result or one with no tables skips the check.
                            if ((moDataSetAttachment != null && moDataSetAttachment.Tables.Count > 0 && moDataSetAttachment.Tables[0].Rows.Count != iAttachments.Length))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.InvalidAttachment));
                                blnFlag = false;
                            }
                        }
                    }

                    // Edits repeat the add rules but use their own message for a passed submission
                    // date.
                    if (oUpdateBidAttachments != null && oUpdateBidAttachments.Count > 0)
                    {
                        if ((moDataSet.Tables[0].Rows[0]["IS_BID_SUBMISSION_DATE_OVER"].ToString() == "1"))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.InvalidTenderBidSubmissionDateEdit));
                            return oRetCode;
                        }
                        else
                        {
                            if (iTenderStatus == (Int32)Wrench_Shared.CEnumerator.TenderStatus.CanceledBeforeClosingDate)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.InvalidTenderStatusCanceled));
                                return oRetCode;
                            }
                        }

                        if (oUpdateBidAttachments.Where(x => string.IsNullOrEmpty(x.DESCRIPTION)).ToList().Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.DescriptionRequiredBidAttachment));
                            blnFlag = false;
                        }

                        // Unlike adds, edits keep any non-null id, including zero or negatives.
                        // Edits with a null id skip the existence check.
                        Int32?[] iBidAttachments = oUpdateBidAttachments.Where(x => x.BID_ATTACHMENT_ID != null).Select(x => x.BID_ATTACHMENT_ID).Distinct().ToArray();

                        if (iBidAttachments != null && iBidAttachments.Length > 0)
                        {
                            sBidAttachmentIds = string.Join(",", iBidAttachments);

                            // This reuses oParameters and replaces the tender id list that was
                            // built for the status query.
                            oParameters = new List<string>();
                            oParameters.Add(sBidAttachmentIds);

                            moSQLs = new List<SQL>();
                            moSQLs.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderSQLName.GetBidAttachmentsByAttachmentIds, oParameters) });

                            moDataSetBidAttachment = new DataSet();
                            moDataSetBidAttachment = moDBManager.GetData(moSQLs);

                            // Each distinct bid attachment id must return one row. For example,
                            // ids 3 and 4 with only one row found adds InvalidBidAttachment.
                            if ((moDataSetBidAttachment != null && moDataSetBidAttachment.Tables.Count > 0 && moDataSetBidAttachment.Tables[0].Rows.Count != iBidAttachments.Length))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.InvalidBidAttachment));
                                blnFlag = false;
                            }
                        }
                    }

                    // Deletes are checked only for submission date and cancellation. There is no
                    // description or id check.
                    if (oDeleteBidAttachments != null && oDeleteBidAttachments.Count > 0)
                    {
                        if ((moDataSet.Tables[0].Rows[0]["IS_BID_SUBMISSION_DATE_OVER"].ToString() == "1"))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.InvalidTenderBidSubmissionDateDelete));
                            return oRetCode;
                        }
                        else
                        {
                            if (iTenderStatus == (Int32)Wrench_Shared.CEnumerator.TenderStatus.CanceledBeforeClosingDate)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.InvalidTenderStatusCanceled));
                                return oRetCode;
                            }
                        }
                    }

                    // Any soft failure recorded above leaves oRetCode as Failure, even though
                    // validation ran to the end.
                    if (blnFlag)
                        oRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                // Any exception in the checks, including a null bid header, ends here. The
                // exception text becomes the parameter of the Critical message, and the method
                // returns Failure.
                oParameter = new List<string>();
                oParameter.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, (Int32)CEnumerator.TenderMessageName.Critical, oParameter));
            }
            finally
            {
                // This block runs on every exit, including early returns, and then drops the
                // references to the manager, SQL lists and datasets.
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                moDiagnostics = null;
                oParameter = null;
                moDBManager = null;
                oParameters = null;
                moSQLs = null;
                moDataSetBidAttachment = null;
                moDataSetAttachment = null;
                moDataSet = null;
            }

            return oRetCode;
        }

     #endregion

        #endregion
    }
}
