//----------------------------------------------------------------------------------------
// Summary          :   Document Bizlogic compliant to Wrench Services architecture.
//----------------------------------------------------------------------------------------

using System;
using System.Data;
using System.Text;
using System.Web;
using System.Collections.Generic;
using Wrench_FileManager;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using System.Net.Mail;
using System.ComponentModel.DataAnnotations;
namespace PelvaNix
{
    public partial class CDocument
    {

        
        #region "Public Methods"
        /// <summary>
        /// Loads the attachment rows for one task into the caller's dataset and reports the outcome
        /// through the return code plus messages on moBaton. A negative id stops before any
        /// database work, while zero is passed through. Because the dataset is a ref parameter, the
        /// caller's reference is replaced by whatever GetData returns, even when the table-count
        /// check below then fails.
        /// </summary>
        public ReturnCode GetTaskLinkedDocsAttachments(int iTaskId, ref DataSet oDsAttachmentDetails)
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            ReturnCode oReturnVal = ReturnCode.Failed;
            List<string> oTableSource = null;
            List<string> oTableNames = new List<string>();
            List<string> oProcessIdList = null;
            List<string> oMessageParameters = null;
            try
            {
                // Begin is paired with the End call in finally, so the diagnosis closes on every
                // exit path, including the early returns.
                oDiagnostic.WrenchDiagnosis(WSConstants.DiagnosisTrigger.Begin);
                // Only negative ids are rejected here. The result stays Failed and the message is
                // queued on moBaton rather than thrown.
                if (iTaskId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)DocumentModuleMessage.INPUT_DATASET_NULL));
                    return oReturnVal;
                }

                oDbManager = new CDBManager(ref moBaton);
                oTableSource = new List<string>();
                oProcessIdList = new List<string>();
                // The task id is the single value given to the GET_DOC_ATTACHMENTS statement, in
                // its string form.
                oProcessIdList.Add(iTaskId.ToString());
                oTableSource.Add(CSQLManager.GetSQL(Modules.DOCUMENT, (int)DocumentModuleSqlDefinition.GET_DOC_ATTACHMENTS, (List<string>)oProcessIdList));
                // oTableNames holds one entry per SQL statement in oTableSource, in the same
                // order. The count check and the renaming loop below both depend on this pairing.
                oTableNames.Add("DOC_ATTACHMENTS");
                oDsAttachmentDetails = oDbManager.GetData(oTableSource, false);
                // With one statement, a null result or a dataset with zero tables fails. Extra
                // tables beyond the expected count are accepted and keep their default names.
                if (oDsAttachmentDetails == null || oDsAttachmentDetails.Tables.Count < oTableNames.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)DocumentModuleMessage.DOC_INFO_DATA_SET_NULL));
                    return oReturnVal;
                }
                // Renames returned tables by position, so the first result table becomes
                // DOC_ATTACHMENTS for callers that look it up by name.
                for (int iTableCnt = 0; iTableCnt < oTableNames.Count; iTableCnt++)
                {
                    oDsAttachmentDetails.Tables[iTableCnt].TableName = oTableNames[iTableCnt];
                }
                oReturnVal = ReturnCode.Successful;

            }
            catch (Exception ex)
            {
                // Any exception, including one from GetData, becomes a message carrying its text.
                // The method then returns Failed instead of rethrowing.
                oMessageParameters = new List<string>();
                oMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)CommonModuleMessage.EXCEPTION_OCCURED_WITH_PARM, oMessageParameters));
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(WSConstants.DiagnosisTrigger.End);
                oDiagnostic = null;
                oDbManager = null;
                oTableSource = null;
                oTableNames = null;
                oProcessIdList = null;
                oMessageParameters = null;
            }
            return oReturnVal;
        }
        #endregion

        #region "Public Methods - Save As"
        /// <summary> 
        /// Method to get schema for save as
        /// </summary>
        /// <returns>  
        /// returns an dataset populated with table schema.
        /// </returns>
        public DataSet GetSchemaSaveAsDocument()
        {
            // Save-as reuses the update schema unchanged, so a column added to
            // GetSchemaUpdateDocument also appears here. There is no catch, so exceptions from it
            // reach the caller after the diagnosis End still runs.
            CDiagnostics oDiagonostic = new CDiagnostics(ref moBaton);
            DataSet oDsReturn = null;
            try
            {
                oDsReturn = new DataSet();
                oDsReturn = GetSchemaUpdateDocument();
            }
            finally
            {
               oDiagonostic.WrenchDiagnosis(WSConstants.DiagnosisTrigger.End);
               oDiagonostic = null;
            }
            return oDsReturn;
        }
        /// <summary> 
        /// Method to validate document save as data.
        /// Performed basic check to validate input data related to implementation of save as document.
        /// </summary>
        /// <param name="oDsInput">  
        /// Input dataset
        /// </param>
         /// <returns>  
        /// returns data validation result.
        /// </returns>
        ReturnCode ValidateDataSaveAsDocument(DataSet oDsInput)
        {
            // Checks the column layout and keys of the save-as input tables through
            // CTools.ValidateInputDataTable, gathering per-table errors in oErrorMessages. Returns
            // Successful only when every table that was checked passed.
            CDiagnostics oDiagonostic = new CDiagnostics(ref moBaton);
            ReturnCode oReturn = WSConstants.ReturnCode.Successful;
            CTools oTools = null;
            string strSelectStatement = string.Empty;
            string strPkStatement = string.Empty;
            List<CMessage> oErrorMessages = null;
            List<string> oMessageParameters = null;
            string strTableName = string.Empty;
            // blMainFlag and blCorrFlag start true so that a skipped check does not count as a
            // failure. blPropFlag starts false but is always set by its check before it is read.
            bool blMainFlag = true;
            bool blCorrFlag = true;
            bool blPropFlag = false;


            try
            {
                oDiagonostic.WrenchDiagnosis(WSConstants.DiagnosisTrigger.Begin);

                // Exceptions thrown here are caught by this method's own catch, so a null or short
                // dataset ends as Failed with the exception text as a message.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.DOCUMENT, (int)DocumentModuleMessage.INPUT_DATASET_NULL));
                }

                // Checking for at least 2 tables in dataset.
                if (oDsInput.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.UNIVERSAL,
                        (int)CommonUniMessage.NOT_ENOUGH_TABLES,
                        (List<string>)null));
                }
                oTools = new CTools(ref moBaton);
                oErrorMessages = new List<CMessage>();

                // The INPUT_MAIN column list is built in pieces and joined into one
                // comma-separated string, which is handed to the validator as the expected
                // columns.
                strTableName = "INPUT_MAIN";
                StringBuilder sInputMainDataCol = new StringBuilder();
                sInputMainDataCol.Append
                    (
                    "PROCESS_ID,IDOC_ID,DOC_NO,REV_NO_VALUE,DOC_DESCRIPTION,SHEET_NO,SHEET_SIZE,NO_OF_SHEETS,DOC_STATUS,ORDER_ID,TEMPLATE_ID,"
                    );
                sInputMainDataCol.Append(
                    "REV_REQ,APP_STAT_CODE,CLIENT_REF,RECIVE_BACK_ON,APR_REQ_CODE,LCS_CODE,REV_SERIES_ID,USER_REV_NO_VALUE,GENO_KEY,CLIENT_DOC_NO,");
                sInputMainDataCol.Append(
                    "VENDOR_DOC_NO,INT_APPR_STATUS_CODE,EXPECTED_RCPT_DATE,EXT_AGENCY_TRN_NO,EXT_AGENCY_TRN_RCPT_DATE,PERCENTAGE_COMPLETED_DOC,");
                sInputMainDataCol.Append(
                    "USER_REV_NO_STATUS,OVERRIDEN_BY,TRANS_ID,IS_PUBLISHED,REV_NO_INDEX,END_OF_LIFE,DOC_WF_TEAM_ID,NEXT_LCS_CODE,NEXT_LCS_REV_SER_ID,");
                sInputMainDataCol.Append(
                    "NEXT_USER_REV_NO_VALUE,NEXT_USER_REV_NO_INDEX,NEXT_REV_OVERRIDDEN,SHOW_IN_MYDOC,IS_DEPENDENT,FETCH_MODE,FETCH_OPTION,");
                sInputMainDataCol.Append("USER_REV_SERIES_ID,USER_REV_NO_INDEX,USER_REV_COMMENTS,REV_REQ_INTERNAL,FILE_LAST_MODIFIED_ON,AUTOCAD_SPACE,DOC_ORIGIN_TYPE,DOC_ORIGIN,EXPECTED_RECEIVE_BACK_DATE");


                strSelectStatement = sInputMainDataCol.ToString();
                // Key for INPUT_MAIN rows: a document sheet is identified by process, document id,
                // document number and sheet number together.
                strPkStatement = "PROCESS_ID,IDOC_ID,DOC_NO,SHEET_NO";
                
                blMainFlag = oTools.ValidateInputDataTable(Modules.DOCUMENT, ref oErrorMessages,
                               ref oDsInput, strTableName, strSelectStatement, strPkStatement, null);


                // Correspondence is optional. It is validated only when INPUT_MAIN passed and the
                // table exists with at least one row; otherwise blCorrFlag stays true. For
                // example, a dataset with INPUT_MAIN and an empty INPUT_DOC_CORRESPONDENCE skips
                // this block.
                if (blMainFlag && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
                {
                    strTableName = "INPUT_DOC_CORRESPONDENCE";
                    StringBuilder sInputCorrespondence = new StringBuilder();
                    sInputCorrespondence.Append("PROCESS_ID,IDOC_ID,MAIL_FROM,MAIL_TO,MAIL_CC,MAIL_RECEIPT_DATE,MAIL_SUBJECT,MAIL_BODY,MAIL_DIRECTION,REPLY_REQUIRED,");
                    sInputCorrespondence.Append("EXPECTED_REPLY_RECEIPT_DATE,HAS_ATTACHMENT,REPLY_STATUS,GROUP_CAPTION,REPLAY_RECEIPT_DATE,REPLAY_EXPECTED_FROM,LETTER_DATE,");
                    sInputCorrespondence.Append("CORR_ISSUE_DATE,REPLY_RECEIVED_BY,CORR_RECEIPT_DATE,TO_BE_REPLIED_BY,EXPECTED_REPLY_DATE,");
                    sInputCorrespondence.Append("CORR_MODE, CORR_SOURCE, IS_READ");

                    strSelectStatement = sInputCorrespondence.ToString();
                    strPkStatement = "PROCESS_ID,IDOC_ID";

                    blCorrFlag = oTools.ValidateInputDataTable(Modules.DOCUMENT, ref oErrorMessages,
                                   ref oDsInput, strTableName, strSelectStatement, strPkStatement, null);
                }
                // The custom property table is validated whether or not it is present. Only the
                // key list depends on it having rows.
                strTableName = "DOCUMENT_CUSTOM_PROPERTY";
                strSelectStatement = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD,CHAR_VALUE";
                if (oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"] != null && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    strPkStatement = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHAR_FIELD";
                }
                else
                {
                    // With no rows, an empty key string is passed, so no key columns are given to
                    // the validator for an empty or absent table.
                    strPkStatement = string.Empty;
                }
                blPropFlag = oTools.ValidateInputDataTable(Modules.DOCUMENT, ref oErrorMessages,
                                   ref oDsInput, strTableName, strSelectStatement, strPkStatement, null);

                // Any single false flag makes the overall result Failed, even though the
                // validators themselves raise no exception.
                if (!blMainFlag || !blCorrFlag || !blPropFlag)
                {
                    oReturn = WSConstants.ReturnCode.Failed;
                }
            }
            catch (Exception oEx)
            {
                oReturn = WSConstants.ReturnCode.Failed;
                oMessageParameters = new List<string>();
                oMessageParameters.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)CommonModuleMessage.EXCEPTION_OCCURED_WITH_PARM, oMessageParameters));
            }
            finally
            {
                // Collected validation errors are moved onto moBaton in finally, so they are
                // reported even when an exception cut validation short.
                if (oErrorMessages != null && oErrorMessages.Count > 0)
                {
                    this.moBaton.Messages.AddRange(oErrorMessages);
                }
                oDiagonostic.WrenchDiagnosis(WSConstants.DiagnosisTrigger.End);
                oDiagonostic = null;
                oTools = null;
                strSelectStatement = null;
                strPkStatement = null;
                oErrorMessages = null;
                oMessageParameters = null;
                strTableName = null;
            }
            return oReturn;
        }

        /// <summary> 
        /// Method to validate document save as data.
        /// Performed basic check to validate DOCUMENT existance, input validating done in ValidateDataSaveAsDocument()
        /// </summary>
        /// <param name="oDsInput">  
        /// Input dataset
        /// </param>
        /// <returns>  
        /// returns data validation result.
        /// </returns>
        ReturnCode ValidateSaveAsDocument(DataSet oDsInput)
        {
            // Acts as the gate for save-as in three steps: it checks the INPUT_MAIN shape, runs
            // the column and key validation, then confirms the document exists in DOC_INFO. Each
            // step returns Failed early, so later steps run only when earlier ones pass.
            CDiagnostics oDiagonostic = new CDiagnostics(ref moBaton);
            ReturnCode oReturn = WSConstants.ReturnCode.Failed;
            List<string> oMessageParameters = null;
            DataSet oDsInputForLocking = null;
            int iIDDoc = WSConstants.iV_INT_ASSIGN;

            try
            {
                oDiagonostic.WrenchDiagnosis(WSConstants.DiagnosisTrigger.Begin);

                // Only the first INPUT_MAIN row is read. Its IDOC_ID must parse as a 32-bit
                // integer; for example, "1024" passes, while an empty or DBNull value fails.
                if ((oDsInput == null) || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iIDDoc))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)DocumentModuleMessage.INPUT_DATASET_NULL));
                    return oReturn;
                }
                // ValidateDataSaveAsDocument adds its own messages to moBaton, so none is added
                // here on failure.
                if (ValidateDataSaveAsDocument(oDsInput) != WSConstants.ReturnCode.Successful)
                {
                    return oReturn;
                }
                oDsInputForLocking = new DataSet();
                // Builds a one-parameter dataset carrying IDOC_ID as an integer, which is the
                // filter used for the DOC_INFO row count that follows.
                CSQLManager.MakeParm(ref oDsInputForLocking, "IDOC_ID", WSConstants.DBManager.DataTypes.INTEGER, iIDDoc.ToString());
                
                // Document must exist in DOC_INFO.

                if (new CDBManager(ref moBaton).GetRowCount("DOC_INFO", "IDOC_ID", oDsInputForLocking) <= 0)
                {
                    // Reached when the row count for that IDOC_ID in DOC_INFO is zero or less,
                    // meaning the source document of the save-as does not exist.
                    oMessageParameters = new List<string>();
                    oMessageParameters.Add("document");
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)CommonModuleMessage.NO_DATA_FOUND));
                    return oReturn;
                }
                // Successful is set only after the input checks, the column and key validation and
                // the existence check have all passed.
                oReturn = WSConstants.ReturnCode.Successful;
            }
            catch (Exception oEx)
            {
                // Exceptions from validation or the database count are reported as a message, and
                // the method returns Failed.
                oMessageParameters = new List<string>();
                oMessageParameters.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCUMENT, (int)CommonModuleMessage.EXCEPTION_OCCURED_WITH_PARM, oMessageParameters));
            }
            finally
            {
                oDiagonostic.WrenchDiagnosis(WSConstants.DiagnosisTrigger.End);
                oDiagonostic = null;
                oMessageParameters = null;
                oDsInputForLocking = null;
            }
            return oReturn;
        }
        #endregion
    }

}
