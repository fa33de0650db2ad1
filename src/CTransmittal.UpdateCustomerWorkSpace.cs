/*
 * Checks and applies a customer's workspace update to a document or a task, carried in the
 * INPUT_MAIN table of a DataSet. ValidateUpdateCustomerWorkspace runs first. It reads the user's
 * origin code and, when the object needs a transmittal, enforces rules on that transmittal's
 * category, status and receive-back date; a rejection returns GSS_NOK, usually with a message in
 * moBaton.Messages. UpdateCustomerWorkSpace calls the validator and collects the document id and
 * revision pairs to touch. Inside one database transaction it then attaches the customer comment
 * file to each document, updates the task when the object is a task, and updates each document.
 * Its finally block commits on success and rolls back otherwise, and both methods turn exceptions
 * into a message instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        #region Methods

        #region Input Server Side Validation

        /// <summary>
        /// Returns GSS_OK only when every check below passes; on a rejection it returns GSS_NOK,
        /// usually after adding a message to moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdateCustomerWorkspace(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as GSS_NOK so each early return inside the try reports failure; it becomes
            // GSS_OK only at the end of the try.
            CEnumerator.ReturnCode enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
            CEnumerator.Objects enmObjectType = CEnumerator.Objects.ALL;
            CDBManager odbManager = null;
            int iObjectId = -1;
            int iVal = -1;
            int iAckRequired = -1;
            int iTranCat = -1;
            int iTransStatus = -1;
            int iRestrictDateEdit = -1;
            int iCnt = -1;
            DateTime dtBackDt, dtCurDt;
            dtBackDt = new DateTime();
            dtCurDt = new DateTime();
            string sOriginCode = string.Empty;
            string sViewName = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // The NucleusException is caught by this method's own catch, so missing or empty
                // input ends as GSS_NOK with a CLIENTCOMMENT message wrapping the DATA text, not
                // as an exception to the caller.
                if(oDsInput == null || oDsInput.Tables.Count < 1 || (oDsInput.Tables.Contains("INPUT_MAIN") == false) || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DATA, 2));
                }
                // Field-level checks are delegated; when they fail, this method adds no message of
                // its own.
                if(ValidateDataUpdateCustomerWorkSpace(oDsInput) == CEnumerator.ReturnCode.GSS_NOK)
                {
                    enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
                    return enmRequestStatus;
                }
                odbManager = new CDBManager(ref moBaton);
                Enum.TryParse<CEnumerator.Objects>(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out enmObjectType);
                // TryParse overwrites its out argument, so a non-numeric OBJECT_ID becomes 0, not
                // -1.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                DataSet oDsSrcParam = new DataSet();
                CSQLManager.MakeParm(ref oDsSrcParam, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.ISEQULTO);
                // Reads the logged-in user's ORIGIN_CODE from USER_MSTR; it is compared with "C"
                // later, and only for ASC-category transmittals.
                if(odbManager.GetFieldValue("USER_MSTR", "ORIGIN_CODE", ref sOriginCode, oDsSrcParam) == CEnumerator.ReturnCode.GSS_NOK)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADMINISTRATION, 237));
                    return enmRequestStatus;
                }
                // iVal decides whether the transmittal checks apply: 0 enforces them, any other
                // value skips them. For documents it comes straight from
                // CAN_UPDATE_ASC_WITHOUT_RELEASE_TRANS.
                if(enmObjectType == CEnumerator.Objects.DOCUMENT)
                {
                    List<string> oValueList = new List<string>();
                    oValueList.Add(iObjectId.ToString());
                    sViewName = CSQLManager.GetSQL(CEnumerator.Modules.DATA, 436, oValueList);
                    DataSet oDsParam = odbManager.GetData(sViewName);
                    if(oDsParam == null || oDsParam.Tables.Count < 1 || oDsParam.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATA, 2));
                        return enmRequestStatus;
                    }
                    // An unparsable value becomes 0 here, so the transmittal checks are enforced.
                    int.TryParse(oDsParam.Tables[0].Rows[0]["CAN_UPDATE_ASC_WITHOUT_RELEASE_TRANS"].ToString(), out iVal);                     
                }
                else
                {
                    // Any object type other than DOCUMENT, including one that failed to parse, is
                    // handled as a task here.
                    List<string> oValueList = new List<string>();
                    oValueList.Add(iObjectId.ToString());
                    sViewName = CSQLManager.GetSQL(CEnumerator.Modules.TASK, 419, oValueList);
                    DataSet oDsParam = odbManager.GetData(sViewName);
                    if(oDsParam == null || oDsParam.Tables.Count < 1 || oDsParam.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, 2));
                        return enmRequestStatus;
                    }
                    int.TryParse(oDsParam.Tables[0].Rows[0]["COUNT"].ToString(), out iCnt);
                    // Example: COUNT 3 gives iVal 0 and enforces the checks; COUNT 0 gives iVal 1
                    // and skips them. An unparsable COUNT leaves iCnt at 0, which also skips them.
                    if(iCnt > 0)
                    {
                        iVal = 0;
                    }
                    else
                    {
                        iVal = 1;
                    }          
                }
                List<string> oParameters = new List<string>();

                // The transmittal query takes a "DOC" or "TSK" prefix plus the object id,
                // following the same split as the branch above.
                if(enmObjectType == CEnumerator.Objects.DOCUMENT)
                {
                    oParameters.Add("DOC");
                }
                else
                {
                    oParameters.Add("TSK");
                }
                oParameters.Add(iObjectId.ToString());
                sViewName = CSQLManager.GetSQL(CEnumerator.Modules.CLIENTCOMMENT, 50, oParameters);
                DataSet oDsTransmittal = new DataSet();
                // Fetched for both values of iVal, but only read when iVal is 0.
                oDsTransmittal = odbManager.GetData(sViewName);
                if(iVal == 0)
                {
                    // When a transmittal is required, having no transmittal row is a rejection.
                    if(oDsTransmittal == null || oDsTransmittal.Tables.Count < 1 || oDsTransmittal.Tables[0].Rows.Count < 1)
                    {
                        // The message is added when the list is empty, or when some existing entry
                        // has a ProcessId other than the list's current one. If messages exist and
                        // all share the current ProcessId, nothing is added, but the method still
                        // returns GSS_NOK.
                        if(moBaton.Messages.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CLIENTCOMMENT, 69));
                        }
                        else if(moBaton.Messages.MessageDetails.Exists(x => x.ProcessId != moBaton.Messages.ProcessId))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CLIENTCOMMENT, 69));
                        }
                        return enmRequestStatus;
                    }
                    // Only the first transmittal row is examined.
                    int.TryParse(oDsTransmittal.Tables[0].Rows[0]["TRANS_CATEGORY"].ToString(), out iTranCat);
                    // The acknowledgement rule applies only to users whose origin code is exactly
                    // "C", and only to ASC-category transmittals.
                    if((sOriginCode == "C") && (iTranCat == (int)CEnumerator.Task.AssociationCategory.ASC))
                    {
                        // The SYS_CONFIG flag is read without a filter. A failed read rejects with
                        // an administration message, while a flag other than 1 skips the status
                        // check.
                        if(odbManager.GetFieldValue("SYS_CONFIG", "CUST_ORGN_TRAN_ACK_RQD_FOR_ASC", ref iAckRequired) == CEnumerator.ReturnCode.GSS_OK)
                        {
                            if(iAckRequired == 1)
                            {
                                int.TryParse(oDsTransmittal.Tables[0].Rows[0]["TRANS_STATUS"].ToString(), out iTransStatus);
                                // When acknowledgement is required, TRANS_STATUS must equal 2; any
                                // other value rejects, including an unparsable one, which becomes
                                // 0.
                                if(iTransStatus != 2)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CLIENTCOMMENT, 67));
                                    return enmRequestStatus;
                                }
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADMINISTRATION, 255));
                            return enmRequestStatus;
                        }
                    }
                    // This receive-back date rule applies to every ASC transmittal, whatever the
                    // origin code.
                    if(iTranCat == (int)CEnumerator.Task.AssociationCategory.ASC)
                    {
                        oParameters = new List<string>();
                        oParameters.Add(iObjectId.ToString());
                        if(enmObjectType == CEnumerator.Objects.DOCUMENT)
                        {
                            // DOCUMENT uses query 63 and every other type uses query 64, both
                            // keyed only by the object id.
                            sViewName = CSQLManager.GetSQL(CEnumerator.Modules.CLIENTCOMMENT, 63, oParameters);
                        }
                        else
                        {
                            sViewName = CSQLManager.GetSQL(CEnumerator.Modules.CLIENTCOMMENT, 64, oParameters);
                        }             
                        DataSet oDsAvail  = new DataSet();
                        oDsAvail = odbManager.GetData(sViewName);
                        // When the query returns no row, the date restriction is not applied and
                        // the check passes.
                        if((oDsAvail != null) && oDsAvail.Tables.Count > 0 && oDsAvail.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsAvail.Tables[0].Rows[0]["RESTRICT_EDIT_RECEIVE_BACK_DATE"].ToString(),out iRestrictDateEdit);
                            // Applies only when the flag is 1 and a non-empty RECIVE_BACK_ON is
                            // supplied, read from the first table of the input; an empty value
                            // passes.
                            if(iRestrictDateEdit == 1 && oDsInput.Tables[0].Rows[0]["RECIVE_BACK_ON"].ToString().Length > 0)
                            {
                                CTools oTools = new CTools(ref moBaton);
                                // An unparsable date leaves dtBackDt at DateTime.MinValue, which
                                // never matches today, so it is rejected.
                                DateTime.TryParse(oDsInput.Tables[0].Rows[0]["RECIVE_BACK_ON"].ToString(), out dtBackDt);
                                DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.Days, false), out dtCurDt);
                                // Only the calendar day is compared: any time on the current day
                                // passes, while yesterday's date fails with message 78.
                                if(dtBackDt.Date != dtCurDt.Date)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CLIENTCOMMENT, 78));
                                    return enmRequestStatus;
                                }
                            }
                        }
                    }
                }
                // Reached only when no check returned early.
                enmRequestStatus = CEnumerator.ReturnCode.GSS_OK;
            }
            catch(Exception ex)
            {
                // Every exception ends here, including the NucleusException for bad input; its
                // text becomes the parameter of CLIENTCOMMENT message 1.
                enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
                List<string> oParam = new List<string>();
                oParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CLIENTCOMMENT, 1, oParam, 1));
            }
            finally
            {
                // Runs on every exit, including the early returns, so the Start and End
                // diagnostics stay paired.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                odbManager = null;
            }
            return enmRequestStatus;
        }

        #endregion

        #region Update Customer WorkSpace Records

        /// <summary>
        /// Runs the full validation, then applies all changes inside one database transaction.
        /// Returns GSS_OK only when every step and the commit succeed.
        /// </summary>
        public CEnumerator.ReturnCode UpdateCustomerWorkSpace(ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            CEnumerator.ReturnCode enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
            // Holds the result of starting the transaction. The finally block commits or rolls
            // back only when this is GSS_OK, and resets it to default before doing so.
            CEnumerator.ReturnCode enmDBTranStatus = default(CEnumerator.ReturnCode);
            CEnumerator.Objects enmObjectType = CEnumerator.Objects.ALL;
            CDBManager odbManager = null;
            int iCommentId = -1, iObjectId = -1, iFileId = -1, iRevNo = -1;
            DataSet oDsParam = null;
            DataSet oDsSchemaAddAsgnClient = null;
            CDocument oDocument;
            CWorkBreakdownStructure oTask = null;
            DataRow oRow = null;
            DataSet oDsSrcParam = null , oDsSchemaTask = null;
            DataSet oDsSchemaUpdate = null;
            DataTable oDtTemp = null;
            List<string> oParam = null;
            List<string> oInputLogParam = null;
            // Set true only on the document path, when a supplied OBJECT_REV_NO matches a row in
            // DOC_INFO_REV; it is passed to UpdateDocument as the last argument.
            bool blnVal = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                if(oDsInput == null || oDsInput.Tables.Count < 1 || (oDsInput.Tables.Contains("INPUT_MAIN") == false) || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DATA, 2));
                }
                // Validation runs before the transaction is started, so a rejection leaves nothing
                // to roll back.
                if(ValidateUpdateCustomerWorkspace(oDsInput) == CEnumerator.ReturnCode.GSS_NOK)
                {
                    enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
                    return enmRequestStatus;
                }
                oDocument = new CDocument(ref moBaton);
                odbManager = new CDBManager(ref moBaton);
                Enum.TryParse<CEnumerator.Objects>(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out enmObjectType);
                // CLIENT_COMMENT_DOC_ID names the document whose file is attached as the customer
                // comment; a missing or non-positive value skips the attachment step.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_COMMENT_DOC_ID"].ToString(), out iCommentId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                oDsSrcParam = new DataSet();
                // Both branches leave oDsParam with a first table of IDOC_ID and DOC_REVNO rows,
                // which the attachment loop and the update loop both walk.
                if(enmObjectType == CEnumerator.Objects.TASK)
                {
                    oDsParam = new DataSet();
                    List<string> oParameters = new List<string>();
                    oParameters.Add(iObjectId.ToString());
                    oParameters.Add(0.ToString());
                    // The task query gets the task id and 0 and is cut down to IDOC_ID and
                    // DOC_REVNO; every document it returns is later attached and updated.
                    oDsParam = odbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DATA, 3, oParameters), "IDOC_ID,DOC_REVNO"));
                    if(oDsParam == null || oDsParam.Tables.Count == 0 || oDsParam.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, 543));
                        enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
                        return enmRequestStatus;
                    }
                }
                else
                {
                    // Any object type other than TASK takes this path, which produces exactly one
                    // row.
                    if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_REV_NO"].ToString().Trim().Length > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_REV_NO"].ToString(), out iRevNo);
                        oDsSrcParam = new DataSet();
                        CSQLManager.MakeParm(ref oDsSrcParam, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.ISEQULTO);
                        CSQLManager.MakeParm(ref oDsSrcParam, "INT_REV_NO", CEnumerator.DBManager.DataTypes.INTEGER, iRevNo.ToString(), CEnumerator.DBManager.DBOperators.ISEQULTO);
                        // blnVal records whether the requested revision already exists in
                        // DOC_INFO_REV; a missing revision is not an error here.
                        if(odbManager.GetRowCount("DOC_INFO_REV", "IDOC_ID", oDsSrcParam) > 0)
                        {
                            blnVal = true;
                        }

                    }
                    else
                    {                      
                        oDsSrcParam = new DataSet();
                        CSQLManager.MakeParm(ref oDsSrcParam, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.ISEQULTO);
                        // With no revision supplied, the document's current INT_REV_NO from
                        // DOC_INFO is used; a failed lookup rejects the request.
                        if(odbManager.GetFieldValue("DOC_INFO" , "INT_REV_NO", ref iRevNo, oDsSrcParam) == CEnumerator.ReturnCode.GSS_NOK)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATA, 258));
                            enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
                            return enmRequestStatus;
                        }
                    }
                    // Builds a one-row table in the same shape as the task query result; for
                    // example, id 42 with revision 3 gives the single row (42, 3).
                    oDsParam = new DataSet();
                    oDtTemp = new DataTable();
                    oDtTemp.Columns.Add("IDOC_ID", typeof(int));
                    oDtTemp.Columns.Add("DOC_REVNO", typeof(int));
                    oRow = oDtTemp.NewRow();
                    oRow["IDOC_ID"] = iObjectId;
                    oRow["DOC_REVNO"] = iRevNo;
                    oDtTemp.Rows.Add(oRow);
                    oDsParam.Tables.Add(oDtTemp);
                }
                
                // From here on, each early return relies on the finally block to roll the
                // transaction back.
                enmDBTranStatus = odbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);
                if(enmDBTranStatus == CEnumerator.ReturnCode.GSS_NOK)
                {
                    // Returning here leaves enmDBTranStatus at GSS_NOK, so the finally block
                    // neither commits nor rolls back.
                    return CEnumerator.ReturnCode.GSS_NOK;
                }
                #region Associate Document with parent documents

                // Attachment needs a positive comment id and at least one target row; otherwise
                // the step is skipped and the updates still run.
                if(iCommentId > 0 && oDsParam != null && oDsParam.Tables.Count > 0 && oDsParam.Tables[0].Rows.Count > 0)
                {
                    oDsSrcParam = new DataSet();
                    CSQLManager.MakeParm(ref oDsSrcParam, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iCommentId.ToString(), CEnumerator.DBManager.DBOperators.ISEQULTO);
                    // The comment document's FILE_ID is what gets attached; without it the request
                    // is rejected with a DATA message naming the missing item.
                    if(odbManager.GetFieldValue("DOC_INFO", "FILE_ID", ref iFileId, oDsSrcParam) == CEnumerator.ReturnCode.GSS_NOK)
                    {
                        oParam = new List<string>();
                        oParam.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 328));
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATA, 3, oParam, 1));
                        enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
                        return enmRequestStatus;
                    }
                    
                    oDsSchemaAddAsgnClient = new DataSet();
                    oDsSchemaAddAsgnClient = oDocument.GetSchemaAddAssoDocument();
                    // A fresh schema is fetched on every pass and AddAssoDocument is called on
                    // every pass, so each call carries only the current document.
                    for(int iLoop = 0 ; iLoop < oDsParam.Tables[0].Rows.Count; iLoop++ )
                    {
                        oDsSchemaAddAsgnClient = oDocument.GetSchemaAddAssoDocument();
                        oRow = null;
                        oRow = oDsSchemaAddAsgnClient.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID ties this INPUT_MAIN row to its INPUT_DOC_ATTACHMENTS row,
                        // and both carry the loop index.
                        oRow["PROCESS_ID"] = iLoop;
                        oRow["MAIN_DOC_ID"] = oDsParam.Tables[0].Rows[iLoop]["IDOC_ID"].ToString();
                        oRow["MAIN_DOC_REV_NO"] = oDsParam.Tables[0].Rows[iLoop]["DOC_REVNO"].ToString();
                        oDsSchemaAddAsgnClient.Tables["INPUT_MAIN"].Rows.Add(oRow);

                        oRow = null;
                        oRow = oDsSchemaAddAsgnClient.Tables["INPUT_DOC_ATTACHMENTS"].NewRow();
                        oRow["PROCESS_ID"] = iLoop;
                        // Each target document gets the same file as a CUSTOMER_COMMENTS
                        // association, with the purpose text taken from the input.
                        oRow["ASSO_TYPE"] = CEnumerator.Document.AssociationType.CUSTOMER_COMMENTS;
                        oRow["FILE_ID"] = iFileId;
                        oRow["ASSO_PURPOSE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_COMMENT_PURPOSE"].ToString();
                        oDsSchemaAddAsgnClient.Tables["INPUT_DOC_ATTACHMENTS"].Rows.Add(oRow);

                        // AcceptChanges marks the added rows Unchanged before the set is passed
                        // on.
                        oDsSchemaAddAsgnClient.AcceptChanges();
                        // A failure on any document stops the loop, and the finally block then
                        // rolls the transaction back.
                        if(oDocument.AddAssoDocument(oDsSchemaAddAsgnClient) == CEnumerator.ReturnCode.GSS_NOK)
                        {
                            enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
                            return enmRequestStatus;
                        }                       
                    }
                }
                #endregion
                if(enmObjectType == CEnumerator.Objects.TASK)
                {
                    oTask = new CWorkBreakdownStructure(ref moBaton);
                    // A failure to get the schema returns GSS_NOK without adding a message here.
                    if(oTask.GetInputSchemaManageTask(CEnumerator.Task.Operations.Update, ref oDsSchemaTask) != CEnumerator.ReturnCode.GSS_OK)
                    {
                        return enmRequestStatus;
                    }
                    // The column is added when the schema lacks it, so the row can carry
                    // SKIP_CUSTOM_PROPERTY_VALIDATION = 1 into ManageTask.
                    if(!oDsSchemaTask.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY_VALIDATION"))
                    {
                        oDsSchemaTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY_VALIDATION", typeof(int));
                    }
                    oRow = null;
                    oRow = oDsSchemaTask.Tables["INPUT_MAIN"].NewRow();
                    // PROCESS_ID 1 links this row to the INPUT_TASK_DETAILS row built below.
                    oRow["PROCESS_ID"] = 1;
                    oRow["TASK_ID"] = iObjectId;
                    oRow["SKIP_CUSTOM_PROPERTY_VALIDATION"] = 1;
                    oDsSchemaTask.Tables["INPUT_MAIN"].Rows.Add(oRow);
                    oDsSchemaTask.AcceptChanges();
                    oRow = null;
                    oRow = oDsSchemaTask.Tables["INPUT_TASK_DETAILS"].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    // Only input columns that are not DBNull are copied, so a null input leaves
                    // that field unset in the row. The input APP_STAT_CODE goes into the task's
                    // APP_STATUS_CODE column.
                    if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WORK_PERCENT"] != DBNull.Value)
                    {
                        oRow["WORK_PERCENT"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["WORK_PERCENT"].ToString();
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"] != DBNull.Value)
                    {
                        oRow["REV_REQ"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"].ToString();
                    }
                    if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"] != DBNull.Value)
                    {
                        oRow["APR_REQ_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString();
                    }
                    if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value)
                    {
                        oRow["APP_STATUS_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"].ToString();
                    }
                    if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"] != DBNull.Value)
                    {
                        oRow["CLIENT_REF"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"].ToString();
                    }

                    if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value)
                    {
                        oRow["RECIVE_BACK_ON"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"].ToString();
                    }
                    oDsSchemaTask.Tables["INPUT_TASK_DETAILS"].Rows.Add(oRow);
                    oDsSchemaTask.AcceptChanges();
                  
                    // A failed task update returns GSS_NOK, and the transaction is rolled back in
                    // the finally block.
                    if(oTask.ManageTask(ref oDsSchemaTask, CEnumerator.Task.Operations.Update) != CEnumerator.ReturnCode.GSS_OK)
                    {
                        return enmRequestStatus;
                    }                   
                }
                // Runs for both object types, once per row of oDsParam, and each document gets a
                // fresh update schema.
                for(int iDocs = 0; iDocs < oDsParam.Tables[0].Rows.Count; iDocs++)
                {
                    oDsSchemaUpdate = oDocument.GetSchemaUpdateDocument();
                    oRow = oDsSchemaUpdate.Tables["INPUT_MAIN"].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["IDOC_ID"] = oDsParam.Tables[0].Rows[iDocs]["IDOC_ID"];
                    // INT_REV_NO is set only when the caller supplied OBJECT_REV_NO; otherwise the
                    // row carries no revision, even though DOC_REVNO is known.
                    if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_REV_NO"].ToString().Trim().Length > 0)
                    {
                        oRow["INT_REV_NO"] = oDsParam.Tables[0].Rows[iDocs]["DOC_REVNO"];
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"] != DBNull.Value)
                    {
                        oRow["REV_REQ"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQ"];
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"] != DBNull.Value)
                    {
                        oRow["APP_STAT_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["APP_STAT_CODE"];
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"] != DBNull.Value)
                    {
                        oRow["APR_REQ_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"];
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"] != DBNull.Value)
                    {
                        oRow["CLIENT_REF"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_REF"];
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"] != DBNull.Value)
                    {
                        oRow["RECIVE_BACK_ON"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["RECIVE_BACK_ON"];
                    }
                    // The NEXT_* lifecycle and revision fields go only to the document update, not
                    // to the task update.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_LCS_CODE"] != DBNull.Value)
                    {
                        oRow["NEXT_LCS_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_LCS_CODE"];
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_LCS_REV_SER_ID"] != DBNull.Value)
                    {
                        oRow["NEXT_LCS_REV_SER_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_LCS_REV_SER_ID"];
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_USER_REV_NO_VALUE"] != DBNull.Value)
                    {
                        oRow["NEXT_USER_REV_NO_VALUE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_USER_REV_NO_VALUE"];
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_USER_REV_NO_INDEX"] != DBNull.Value)
                    {
                        oRow["NEXT_USER_REV_NO_INDEX"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_USER_REV_NO_INDEX"];
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_REV_OVERRIDDEN"] != DBNull.Value)
                    {
                        oRow["NEXT_REV_OVERRIDDEN"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEXT_REV_OVERRIDDEN"];
                    }
                    oDsSchemaUpdate.Tables["INPUT_MAIN"].Rows.Add(oRow);
                    oDsSchemaUpdate.AcceptChanges();
                    // blnVal is always false for tasks. A failure on one document skips the rest
                    // and leads to a rollback.
                    if(oDocument.UpdateDocument(oDsSchemaUpdate, false, blnVal) != CEnumerator.ReturnCode.GSS_OK)
                    {
                        return enmRequestStatus;
                    }
                }
                enmRequestStatus = CEnumerator.ReturnCode.GSS_OK;
            }
            catch(Exception ex)
            {
                enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
                oInputLogParam = new List<string>();
                oInputLogParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CLIENTCOMMENT, 1, oInputLogParam, 1));
            }
            finally
            {
                // Commits only when the whole try succeeded and the transaction was started; a
                // failed commit is logged and turns the result into GSS_NOK.
                if(enmRequestStatus == CEnumerator.ReturnCode.GSS_OK )
                {
                    if(enmDBTranStatus == CEnumerator.ReturnCode.GSS_OK)
                    {
                        enmDBTranStatus = default(CEnumerator.ReturnCode);
                        if(odbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.End) != CEnumerator.ReturnCode.GSS_OK)
                        {
                            oTool.TransactionErrorLogger("Method Name : Delete Document" + "\t" + " Transaction Commit Failed");
                            enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
                        }
                    }
                }
                else if(enmDBTranStatus == CEnumerator.ReturnCode.GSS_OK)
                {
                    // Any failure after the transaction started, including an exception, leads
                    // here; a failed rollback is logged and the result stays GSS_NOK.
                    enmDBTranStatus = default(CEnumerator.ReturnCode);
                    if(odbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.GSS_OK)
                    {
                        oTool.TransactionErrorLogger("Method Name : Delete Document" + "\t" + " Transaction Rollback Failed");
                        enmRequestStatus = CEnumerator.ReturnCode.GSS_NOK;
                    }
                }
                // The End diagnostic is written after the commit or rollback, on every exit path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oTool = null;
                oDsSrcParam = null;
                oRow = null;
                odbManager = null;
                oParam = null;
                oDsSchemaAddAsgnClient = null;
                oDsSchemaTask = null;
                oDsSchemaUpdate = null;
                oDocument = null;
                oTask = null;
                oDsParam = null;
                oDtTemp = null;
                oInputLogParam = null;
            }
            return enmRequestStatus;
        }

        #endregion

        #endregion
    }
}
