/*
 * Applies a batch of attachment changes to one vendor prequalification detail. Incoming
 * attachments are split by OPERATION_ID into three groups: additional documents get delete
 * statements, prequalification attachments are stored through CDocument and then get insert
 * statements, and cost-description attachments get description updates. All statements are
 * collected and sent in a single ExecuteSQL call. Only after that succeeds are the additional
 * documents' files removed through CDocument. The result is Success, PartialSuccess when some file
 * saves failed, or Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Utilities;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using Wrench_DataContract.VendorManagement;
using Wrench_FileManager;
using static Wrench_Shared.CEnumerator.Document;
namespace PelvaNix
{
    public partial class CVendorManagement
    {
        #region Prequalification

        /// <summary>
        /// Preconditions: a null argument adds an INVALID_PARAM error message and returns Failure,
        /// and a failed ValidateManagePrequalificationAttachments also returns Failure. Both
        /// returns sit inside the try, so the finally block still runs.
        /// </summary>
        ReturnCode ManagePrequalificationAttachment(VendorPrequalification oVendorPrequalification)
        {
            #region Variables
            // Opened here and closed in the finally block, so every exit path pairs the Open and
            // Close diagnosis calls.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<String> arrParam = null;
            List<String> arrQuery = null;
            List<String> arrSubQuery = null;
            CDBManager oDBManager = null;
            ReturnCode rc = ReturnCode.Failure;
            String sStatement = String.Empty;
            CDocument oDocument = null;
            DataSet inputParameters = null;
            int iFileId = -1;
            List<VendorPrequalificationAttachment> additionalDocuments = null;
            List<VendorPrequalificationAttachment> preQualAttachments = null;
            List<VendorPrequalificationAttachment> attachmentsWithCosDescription = null;
            DataSet dsFileToDelete = null;
            DataRow dr = null;
            // Cleared when any attachment file fails to save. That turns an otherwise successful
            // run into PartialSuccess instead of Failure.
            bool bRetValue = true;
            #endregion Variables
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Open);
                oDBManager = new CDBManager(ref moBaton);

                //Check if object has values
                if (oVendorPrequalification == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.VENDOR_MANAGEMENT, (int)CMsgManager.Operation.INVALID_PARAM, (List<string>)null, (int)CMsgManager.MsgCategory.ERROR));
                    return rc;
                }

                //Validate
                if (ValidateManagePrequalificationAttachments(oVendorPrequalification) == ReturnCode.Failure)
                    return rc;

                // Collects statements from all three attachment groups so the database sees them
                // in one ExecuteSQL call further down.
                arrQuery = new List<String>();
                //Get Additional Documents
                additionalDocuments = new List<VendorPrequalificationAttachment>();
                // Each temporary additional document yields a delete statement keyed by the detail
                // id and the document's FILE_ID. The same list is reused after the SQL runs to
                // remove the stored files.
                additionalDocuments = oVendorPrequalification.vendorPrequalificationAttachments.Where(x => x.OPERATION_ID == (int)Document.DocumentType.VM_PREQUALIFICATION_ADDITIONAL_DOCUMENT_TEMPORARY).ToList();
                if (additionalDocuments != null && additionalDocuments.Count > 0)
                {
                    for (int ctr = 0; ctr < additionalDocuments.Count; ctr++)
                    {
                        arrParam = new List<String>();
                        arrParam.Add(oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString());
                        arrParam.Add(additionalDocuments[ctr].FILE_ID.ToString());
                        arrQuery.Add(CSQLManager.GetSQL(Modules.VENDOR_MANAGEMENT, (int)VendorManagementOperations.DELETE_VENDOR_PREQUALIFICATION_ATTACHMENT_PREQUAL_DTLS_ID, arrParam));
                    }
                }

                //Save the files using the CDocument Module
                oDocument = new CDocument(ref moBaton);

                //Get Prequal Attachments
                preQualAttachments = new List<VendorPrequalificationAttachment>();
                preQualAttachments = oVendorPrequalification.vendorPrequalificationAttachments.Where(x => x.OPERATION_ID == (int)Document.DocumentType.VM_PREQUALIFICATION_ATTACHMENT_TEMPORARY).ToList();

                //Loop Vendor Prequalification Attachments
                if (preQualAttachments != null && preQualAttachments.Count > 0)
                {
                    for (int ctr = 0; ctr < preQualAttachments.Count; ctr++)
                    {
                        // Reset per item so a failed or id-less attachment cannot inherit the
                        // previous iteration's file id.
                        iFileId = -1;
                        if (!string.IsNullOrEmpty(preQualAttachments[ctr].FILE_URL))
                        {
                            // A FILE_URL means a new upload. It is stored under the permanent
                            // VM_PREQUALIFICATION_ATTACHMENT type, and ManageFile writes the new
                            // id into iFileId. On failure no insert is queued for that item, and
                            // the loop moves on to the rest.
                            if (oDocument.ManageFile(Document.DocumentType.VM_PREQUALIFICATION_ATTACHMENT, preQualAttachments[ctr].FILE_NAME, preQualAttachments[ctr].FILE_URL, String.Empty, 0, ref iFileId, String.Empty, -1, string.Empty, String.Empty) != ReturnCode.Success)
                            {
                                bRetValue= false;
                                continue;
                            }                           
                        }
                        else
                        {
                            // Without a URL the existing FILE_ID is reused. If FILE_ID is also
                            // null, the insert below carries -1.
                            if (preQualAttachments[ctr].FILE_ID != null)
                                iFileId = (int)preQualAttachments[ctr].FILE_ID;
                        }

                        //Prepare parameters
                        inputParameters = new DataSet();
                        CSQLManager.MakeParm(ref inputParameters, "PREQUALIFICATION_DTL_ID", DBManager.DataTypes.IntTyp, oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString(), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref inputParameters, "FILE_ID", DBManager.DataTypes.IntTyp, iFileId.ToString(), DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref inputParameters, "ATTACHMENT_DESC", DBManager.DataTypes.StringTyp, preQualAttachments[ctr].ATTACHEMENT_DESC, DBManager.DBOperators.Equal);

                        //Build SQL statement
                        //Add the sql statement into the arrQuery collection
                        arrQuery.Add(CSQLManager.GetSQL("VENDOR_PREQUALIFICATION_ATTACHMENT", inputParameters));
                    }
                }


                // SAVING Attachments with Cost Description

                //Get Attachments with Cost Description
                attachmentsWithCosDescription = new List<VendorPrequalificationAttachment>();
                attachmentsWithCosDescription = oVendorPrequalification.vendorPrequalificationAttachments.Where(x => x.OPERATION_ID == (int)Document.DocumentType.VM_PREQUALIFICATION_ATTACHMENTS_WITH_COST_DESCRIPTION_TEMPORARY).ToList();
                if (attachmentsWithCosDescription != null && attachmentsWithCosDescription.Count > 0)
                {
                    for (int ctr = 0; ctr < attachmentsWithCosDescription.Count; ctr++)
                    {
                        //Prepare SQL statement
                        inputParameters = new DataSet();
                        CSQLManager.MakeParm(ref inputParameters, "ATTACHMENT_DESC", DBManager.DataTypes.StringTyp, attachmentsWithCosDescription[ctr].ATTACHEMENT_DESC, DBManager.DBOperators.Equal);
                        // Turns the description parameter into a statement fragment, using the
                        // client time zone. That fragment fills the first placeholder of the
                        // update template, ahead of the detail id and file id.
                        sStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, inputParameters);

                        arrParam = new List<String>();
                        arrParam.Add(sStatement);
                        arrParam.Add(oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString());
                        arrParam.Add(attachmentsWithCosDescription[ctr].FILE_ID.ToString());
                        arrQuery.Add(CSQLManager.GetSQL(Modules.VENDOR_MANAGEMENT, (int)VendorManagementOperations.UPDATE_VENDOR_PREQUALIFICATION_ATTACHMENT_PREQUALIFICATIONDETAIL, arrParam));
                    }
                }


                // Skipped when no group produced statements. A failure returns before any file
                // deletion, but files already stored by ManageFile stay stored.
                if (arrQuery.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(arrQuery) == ReturnCode.Failure)
                        return rc;
                }



                // File removal happens only after the database statements succeed, so a failed
                // delete statement never leaves a row pointing at a removed file.
                if (additionalDocuments != null && additionalDocuments.Count > 0)
                {
                    // Repeated entries are dropped before rows are built. Distinct uses the
                    // attachment type's default equality.
                    additionalDocuments = additionalDocuments.Distinct().ToList();
                    dsFileToDelete = oDocument.GetSchemaDeleteFile();
                    for (int ctr = 0; ctr < additionalDocuments.Count; ctr++)
                    {
                        dr = null;
                        dr = dsFileToDelete.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID is a 1-based sequence: with two documents the rows get 1 and
                        // 2.
                        dr["PROCESS_ID"] = ctr + 1;
                        dr["FILE_ID"] = additionalDocuments[ctr].FILE_ID;
                        dsFileToDelete.Tables["INPUT_MAIN"].Rows.Add(dr);
                        dsFileToDelete.AcceptChanges();
                    }
                    // A failed file delete returns Failure, even though the SQL statements have
                    // already been executed.
                    if (oDocument.DeleteFile(dsFileToDelete, false) != ReturnCode.Success)
                        return rc;
                }
                // For example, with three prequalification uploads where one ManageFile call
                // fails, two inserts run and the result is PartialSuccess.
                if (bRetValue)
                    rc = ReturnCode.Success;
                else
                 rc = ReturnCode.PartialSuccess;
            }
            catch (Exception ex)
            {
                // Any exception, whether raised by the database, file handling or a null
                // collection, is reported through the SQL_ERROR_EXECUTION_FAILED message with the
                // exception text as its parameter.
                arrParam = new List<String>();
                arrParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COMMON_EXCEPTION, (int)CMsgManager.Operation.SQL_ERROR_EXECUTION_FAILED, arrParam, (int)CMsgManager.MsgCategory.ERROR));
                rc = ReturnCode.Failure;
            }
            finally
            {
                // Runs on every exit, including the early validation returns, so the Close
                // diagnosis always follows the Open.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Close);
                oDiagnostics = null;
                arrParam = null;
                oDBManager = null;
                arrSubQuery = null;
                arrQuery = null;
                preQualAttachments = null;
                additionalDocuments = null;
                dsFileToDelete = null;
                inputParameters = null;
            }
            return rc;
        }
        #endregion
    }
}
