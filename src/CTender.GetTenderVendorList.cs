/*
 * Holds two CTender operations that share the moBaton context for messages and diagnostics. The
 * first saves a bid's attachments. It splits them by operation code into inserts, updates and
 * deletes, uploads or reuses a file for each insert, and sends all resulting SQL statements to the
 * database in one ExecuteSQL call. The second lists a vendor's tenders for one category. It checks
 * the category against the Tender.Category enum and builds a single query from the vendor ID, an
 * optional filter, a language-specific sort field and the category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using Wrench_DataContract.Utilities;
using System.Web;
using Microsoft.Identity.Client;
using System.Net.Mail;
using Document = Wrench_Shared.CEnumerator.Document;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;
using DBOperators = Wrench_Shared.CEnumerator.DBManager.DBOperators;

namespace PelvaNix
{
    public partial class CTender
    {
        #region Private Global Variables
        #endregion
        #region Public Procedures

        #region ManageCommonTools
        /// <summary>
        /// Returns Error when input is missing or invalid or the database call fails. Returns
        /// Successful when the statements run and every insert had a file, and PartialSuccess when
        /// the statements ran but some inserts were skipped for lack of a file.
        /// </summary>
        private ReturnCode  ManageBidAttachments(Wrench_DataContract.Tender.Bid oBid)
        {
            ReturnCode eReturnCode = ReturnCode.Error;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oErrParams = null, oSQLStatements = null;
            int iBidID = -1;
            DataSet oDataSet = null;
            List<string> oSQLIdentifierValues = null;
            string strPropValue = string.Empty, strPropChgFlag = string.Empty;
            List<Wrench_DataContract.Tender.BidAttachments> oBidAttachInsert = null, oBidAttachUpdate = null, oBidAttachDelete = null;
            int iBidAttachementID = -1, liBidAttachIDLoop = 0, iFileId = -1;
            bool fUploadSuccess = true;
            CDocument oDocument = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.JumpIn);
                oDBManager = new CDBManager(ref moBaton);
                CTools oBaseTool = new CTools(ref moBaton);

                // A bid with no attachment list, or an empty one, is rejected with module message
                // 2 and nothing is written.
                if (oBid == null || oBid.bidAttachments == null || oBid.bidAttachments.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tender, 2), "", -1, -1, "", 1, null, MessageType.Exception, null);
                    return eReturnCode;
                }
                //Bid ID validation
                if (ValidateManageBidAttachments(oBid) == ReturnCode.Error)
                {
                    return eReturnCode; //invalid data
                }
                // Without a BID_ID on the header, iBidID stays -1 and inserts are built with that
                // value.
                if (oBid.bidHeader.BID_ID.HasValue)
                    iBidID = oBid.bidHeader.BID_ID.Value;
                // Attachments whose OPERATION_ID is none of I, U or D fall into no list and are
                // ignored.
                oBidAttachInsert = oBid.bidAttachments.Where(x => x.OPERATION_ID == (int)Operation.I).ToList();
                oBidAttachUpdate = oBid.bidAttachments.Where(x => x.OPERATION_ID == (int)Operation.U).ToList();
                oBidAttachDelete = oBid.bidAttachments.Where(x => x.OPERATION_ID == (int)Operation.D).ToList();
                oSQLStatements = new List<string>();
                if (oBidAttachInsert != null && oBidAttachInsert.Count > 0)
                {
                    int didBidAttachLineCount = oBidAttachInsert.Count;
                    oDocument = new CDocument(ref moBaton);
                    // Reserves one ID per insert row in a single call; rows are numbered upward
                    // from the returned value. Example: three inserts with GetNextId returning 100
                    // use 100, 101 and 102.
                    iBidAttachementID = GetNextId(Tender.Identifiers.BidAttachmentID, didBidAttachLineCount);
                    for (int iIsrLineLoop = 0; iIsrLineLoop < didBidAttachLineCount; iIsrLineLoop++)
                    {
                        // iFileId is reset for each row so a file ID from the previous row cannot
                        // carry over.
                        iFileId = -1;
                        // Code to modify the files
                        if (oBidAttachInsert[iIsrLineLoop].FILE_URL != null && oBidAttachInsert[iIsrLineLoop].FILE_URL.Length > 0)
                        {
                            // Upload file to server first
                            if (oDocument.ManageFile(Document.DocumentType.Tender, oBidAttachInsert[iIsrLineLoop].FILE_NAME, oBidAttachInsert[iIsrLineLoop].FILE_URL, "", 0, ref iFileId, "", -1, "", "", 0, 0, 0, null, -1, -1) == ReturnCode.Error)
                            {
                                fUploadSuccess = false;
                                continue;
                            }
                        }
                        else
                        {
                            // With no URL, an existing FILE_ID from the request is reused.
                            if (oBidAttachInsert[iIsrLineLoop].FILE_ID.HasValue)
                                iFileId = oBidAttachInsert[iIsrLineLoop].FILE_ID.Value;
                        }
                        // A row with no usable file ID (nothing uploaded, none given, or a value
                        // of zero or less) is skipped and the run is marked partial.
                        if (iFileId <= 0)
                        {
                            fUploadSuccess = false;
                            continue;
                        }
                        oDataSet = new DataSet();
                        // The DataSet collects name, type, value and operator entries for each
                        // column. GetSQL then turns them into a statement for the
                        // TENDER_BID_ATTACHMENTS table.
                        CSQLManager.MakeParm(ref oDataSet, "BID_ATTACHMENT_ID", DataTypes.Identifier, iBidAttachementID.ToString(), DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet, "FILE_ID", DataTypes.Identifier, iFileId.ToString(), DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDataSet, "BID_ID", DataTypes.Identifier, iBidID.ToString(), DBOperators.Equal);
                        if (oBidAttachInsert[iIsrLineLoop].DESCRIPTION != null && oBidAttachInsert[iIsrLineLoop].DESCRIPTION.ToString().Length > 0) //Description
                        {
                            CSQLManager.MakeParm(ref oDataSet, "DESCRIPTION", DataTypes.String, oBidAttachInsert[iIsrLineLoop].DESCRIPTION.ToString(), DBOperators.Equal);
                        }
                        oSQLStatements.Add(CSQLManager.GetSQL("TENDER_BID_ATTACHMENTS", oDataSet));
                        // The ID advances only after a row is added, so skipped rows leave no gaps
                        // among the rows written. Example: with IDs from 100 and the second of
                        // three rows skipped, the rows get 100 and 101.
                        iBidAttachementID++;
                    }
                }
                if (oBidAttachUpdate != null && oBidAttachUpdate.Count > 0)
                {
                    for (int iBidAttachLineLoop = 0; iBidAttachLineLoop < oBidAttachUpdate.Count; iBidAttachLineLoop++)
                    {
                        oSQLIdentifierValues = new List<string>();
                        oDataSet = new DataSet();

                        // An update row can change only DESCRIPTION, and only to a non-empty
                        // value.
                        if (oBidAttachUpdate[iBidAttachLineLoop].DESCRIPTION != null && oBidAttachUpdate[iBidAttachLineLoop].DESCRIPTION.ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "DESCRIPTION", DataTypes.String, oBidAttachUpdate[iBidAttachLineLoop].DESCRIPTION.ToString(), DBOperators.Equal);
                        }
                        // GetSetStatement builds the SET text from the parameters using the client
                        // time zone. When that text is empty, because no description was given,
                        // the row produces no statement.
                        strPropChgFlag = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                        if (strPropChgFlag.Length > 0)
                        {
                            oSQLIdentifierValues.Add(strPropChgFlag);
                            // The update statement takes the SET text first, then the attachment
                            // ID. A null BID_ATTACHMENT_ID makes .Value throw, sending the call to
                            // the catch block before any statement is executed.
                            oSQLIdentifierValues.Add(oBidAttachUpdate[iBidAttachLineLoop].BID_ATTACHMENT_ID.Value.ToString());
                            oSQLStatements.Add(CSQLManager.GetSQL(Modules.Tender, (int)Tender.SqlStatements.UpdateBidAttachment, oSQLIdentifierValues));
                        }
                    }
                }
                if (oBidAttachDelete != null && oBidAttachDelete.Count > 0)
                {
                    for (int iBidAttachLineLoop = 0; iBidAttachLineLoop < oBidAttachDelete.Count; iBidAttachLineLoop++)
                    {
                        oSQLIdentifierValues = new List<string>();
                        oSQLIdentifierValues.Add(oBidAttachDelete[iBidAttachLineLoop].BID_ATTACHMENT_ID.Value.ToString());
                        // Each delete is a single statement keyed only by BID_ATTACHMENT_ID.
                        oSQLStatements.Add(CSQLManager.GetSQL(Modules.Tender, (int)Tender.SqlStatements.DestroyBidAttachment, oSQLIdentifierValues));
                    }
                }
                // Inserts, updates and deletes are executed together in one call, in that order
                // within the list.
                if (oDBManager.ExecuteSQL(oSQLStatements) == ReturnCode.Successful)
                {
                    // Partial success still means the statements ran; skipped inserts show up only
                    // in the return code.
                    if (fUploadSuccess)
                        eReturnCode = ReturnCode.Successful;
                    else
                        eReturnCode = ReturnCode.PartialSuccess;
                }

            }
            catch (Exception oException)
            {
                oErrParams = new List<string>();
                oErrParams.Add(oException.Message);
                // Exceptions are logged as module message 1 with their text, and the method
                // returns Error.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tender, 1, oErrParams), "", -1, -1, "", 1, null, MessageType.Exception, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.JumpOut);
                oDiagnostics = null;
                oDBManager = null;
                oSQLStatements = null;
                oErrParams = null;
                oDataSet = null;
                oSQLIdentifierValues = null;
                oBidAttachInsert = null;
                oBidAttachDelete = null;
                oBidAttachUpdate = null;
                oDocument = null;
            }
            return eReturnCode;
        }

        #region Get Tender 
        #region GetTenderVendorList
        /// <summary>
        /// Returns the query result under the key TENDER_VENDOR_LIST, or an empty response with
        /// ProcessStatus -1 when the request or the category is invalid.
        /// </summary>
        public DataResponse GetTenderVendorList(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oErrParams = null, oSqlIdentifierValues = null;
            DataResponse oSqlResponse = new DataResponse();
            Dictionary<string, string> oIdentifierPairs = null;
            String strFilterCondition = string.Empty, strSortCondition = string.Empty;
            Int64 liUserId = -1;
            CUtility oCUtil = null;
            // The category defaults to 1 when the request does not supply one.
            int RFxCategory = 1;
            CTools oCTools = new CTools(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.JumpIn);
                if ((null == oDataRequest) || (null == oDataRequest.objectProperties))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tender, 2), "", -1, -1, "", 1, null, MessageType.Exception, null);
                    moBaton.Messages.ProcessStatus = -1;
                    return oSqlResponse;
                }
                for (int counter = 0; counter < oDataRequest.objectProperties.Count; counter++)
                {
                    // ORIGIN_ID is taken only when it arrives as a long. Otherwise the vendor ID
                    // stays -1 and is still passed to the query.
                    if (oDataRequest.objectProperties[counter].PROPERTY is string && oDataRequest.objectProperties[counter].PROPERTY.ToUpper() == "ORIGIN_ID" && oDataRequest.objectProperties[counter].PROPERTY_VALUE is long)
                        liUserId = oDataRequest.objectProperties[counter].PROPERTY_VALUE;

                    // A long category is narrowed to int before the enum check below.
                    if (oDataRequest.objectProperties[counter].PROPERTY is string && oDataRequest.objectProperties[counter].PROPERTY.ToUpper() == "CATEGORY" && oDataRequest.objectProperties[counter].PROPERTY_VALUE is long)
                        RFxCategory = (int)oDataRequest.objectProperties[counter].PROPERTY_VALUE;
                }

                // A category not defined in Tender.Category is rejected with module message 2
                // before any SQL is built.
                if (!Enum.IsDefined(typeof(Tender.Category), RFxCategory))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tender, 2), "", -1, -1, "", 1, null, MessageType.Exception, null);
                    moBaton.Messages.ProcessStatus = -1;
                    return oSqlResponse;
                }
                oCUtil = new CUtility(ref moBaton);
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    strFilterCondition = oCUtil.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (strFilterCondition.Length > 0)
                        strFilterCondition = " AND " + "( " + strFilterCondition + " )";
                }

                #region Get Data
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oSqlIdentifierValues = new List<string>();
                // GetTenderVendors takes its parameters in this order: vendor ID, then the filter
                // (an empty string if none, keeping positions fixed), then the language-specific
                // DESCRIPTION field used for ordering, then the category.
                oSqlIdentifierValues.Add(liUserId.ToString());
                if (strFilterCondition.Length > 0)
                    oSqlIdentifierValues.Add(strFilterCondition);
                else
                    oSqlIdentifierValues.Add(string.Empty);

                string strOrderBy = oCTools.GetLanguageSpecificField("DESCRIPTION");
                oSqlIdentifierValues.Add(strOrderBy);
                oSqlIdentifierValues.Add(RFxCategory.ToString());
                oSqlResponse = new DataResponse();
                oIdentifierPairs = new Dictionary<string, string>();
                oIdentifierPairs.Add("TENDER_VENDOR_LIST", CSQLManager.GetSQL(Modules.Tender, (int)Tender.SqlStatements.GetTenderVendors, oSqlIdentifierValues));
                // A single named statement is run, and its result replaces the empty response
                // created above.
                oSqlResponse = oDBManager.GetData(oIdentifierPairs);
                #endregion
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                // On an exception, module message 1 carries its text. ProcessStatus is not set
                // here, and the response returned is whatever was assigned before the failure.
                oErrParams = new List<string>();
                oErrParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Tender, 1, oErrParams), "", -1, -1, "", 1, null, MessageType.Exception, null);
            }
            finally
            {
                // This runs on every exit, including the early returns, pairing JumpIn with
                // JumpOut.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.JumpOut);
                oDiagnostics = null;
                oErrParams = null;
                oIdentifierPairs = null;
                oSqlIdentifierValues = null;
                oCUtil = null;
            }
            return oSqlResponse;
        }
        #endregion

        #endregion
        #endregion
        #endregion
    }
}
