/*
 * Validates two kinds of document requests before they run, reporting each failure as a message on
 * moBaton.Messages. ValidateNotificationForCorrespondence checks a request to send a notification
 * for a correspondence document. ValidateReplace checks a request to replace a file, and it calls
 * ValidateDataReplace first to check the columns of the INPUT_MAIN table. Each method starts from
 * ReturnCode.ERROR and sets SUCCESS only once its checks pass. An exception is caught and reported
 * as message 1 carrying the exception text, and the ERROR result is kept.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;

namespace PelvaNix
{
    /// <summary>
    /// To Create or Manage Document.
    /// </summary>
    public partial class CDocument
    {
        /// <summary>
        /// Validates a correspondence notification request. The input, document existence and
        /// document-row checks return at once. The reply, message, subject and resource checks only
        /// clear blnValid, so the caller gets every one of those messages together.
        /// </summary>
        private CEnumerator.ReturnCode ValidateNotificationForCorrespondence(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ERROR;
            DataSet oDsGetResult = new DataSet();
            DataSet oDsResource = new DataSet();
            List<string> sParameters = null;
            List<string> lstRemarks = null;
            string sMessage = string.Empty;
            string sSubject = string.Empty;
            string sLoginName = string.Empty;
            string sQuery = string.Empty;
            int iDocumentID = 0;
            int iResourceCount = 0;
            bool blnValid = true;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                // Message 2 is added before any database work when the input is null, has fewer
                // than two tables, lacks INPUT_MAIN, has no row, or has an IDOC_ID that is not an
                // integer (for example "abc").
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iDocumentID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 2));
                    return eReturnCode;
                }

                // The column-level check adds no message here, so any messages for its failure
                // come from that method.
                if (ValidateDataNotificationForCorrespondence(oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return eReturnCode;
                }

                // The document must exist before its message, subject and reply data are read.
                if (!IsDocumentExists(iDocumentID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 105));
                    return eReturnCode;
                } 

                sMessage = oDsInput.Tables["INPUT_MAIN"].Rows[0]["MESSAGE"].ToString();
                sSubject = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBJECT"].ToString();

                sParameters = new List<string>();
                sParameters.Add(iDocumentID.ToString());
                // FilterFields narrows query 48 to the five columns read below, and the query
                // takes the document id as its only parameter.
                sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 48, sParameters), "CORR_ID,REPLY_STATUS,EXPECTED_REPLY_DATE,EXPECTED_REPLY_RECEIPT_DATE,MAIL_DIRECTION");

                // This manager is also reused for the resource count query further down.
                oDbManager = new CDBManager(ref moBaton);
                oDsGetResult = oDbManager.GetData(sQuery);

                // A missing document row gets the same message 105 as a missing document.
                if (oDsGetResult == null || oDsGetResult.Tables.Count < 1 || oDsGetResult.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 105));
                    return eReturnCode;
                }

                // A REPLY_STATUS of "1" is compared as a string. From here on, a failed check adds
                // its message and sets blnValid to false but does not return.
                if (oDsGetResult.Tables[0].Rows[0]["REPLY_STATUS"].ToString().Equals("1"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 107));
                    blnValid = false;
                }

                // MAIL_DIRECTION goes through int.Parse, so a blank or non-numeric value throws
                // and ends in the catch as message 1. Direction 0 needs EXPECTED_REPLY_DATE.
                if (oDsGetResult.Tables[0].Rows[0]["EXPECTED_REPLY_DATE"].ToString().Length == 0 &&
                    int.Parse(oDsGetResult.Tables[0].Rows[0]["MAIL_DIRECTION"].ToString()) == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 108));
                    blnValid = false;
                }
                // Direction 1 needs EXPECTED_REPLY_RECEIPT_DATE. Any direction other than 0 or 1
                // skips both date checks.
                if (int.Parse(oDsGetResult.Tables[0].Rows[0]["MAIL_DIRECTION"].ToString()) == 1 &&
                    oDsGetResult.Tables[0].Rows[0]["EXPECTED_REPLY_RECEIPT_DATE"].ToString().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 115));
                    blnValid = false;
                }

                // A DBNull message becomes an empty string through ToString, so it fails this
                // length check just like an empty value does.
                if (sMessage.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 109));
                    blnValid = false;
                }

                // The subject check is independent of the message check, so both messages 109 and
                // 110 can be added together.
                if (sSubject.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 110));
                    blnValid = false;
                }

                // INPUT_RESOURCES is read by name, so every row counts as one requested recipient.
                if (oDsInput.Tables["INPUT_RESOURCES"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_RESOURCES"].Rows.Count; i++)
                    {
                        // already passed validation
                        if (sLoginName.Length == 0)
                        {
                            // Each login name is wrapped in the marker token rather than in
                            // literal quote characters, and the names are joined with commas. For
                            // example, logins a and b give marker-a-marker,marker-b-marker.
                            sLoginName = "*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString() + "*_NCS_SINGLE_QUOTES_*";
                        }
                        else
                        {
                            sLoginName += ("," + "*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString() + "*_NCS_SINGLE_QUOTES_*");
                        }
                    }

                    sParameters = new List<string>();
                    sParameters.Add(sLoginName);

                    // Users query 8 takes the joined list as its single parameter and is filtered
                    // down to its COUNT column.
                    sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_USERS, 8, sParameters), "COUNT");

                    oDsResource = oDbManager.GetData(sQuery);

                    // An empty count result is treated as a data failure (258) and returns at
                    // once, unlike the collected checks around it.
                    if (oDsResource == null || oDsResource.Tables.Count < 1 || oDsResource.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 258));
                        return eReturnCode;
                    }

                    // If COUNT fails to parse, iResourceCount stays 0, which can never equal the
                    // row count here because at least one row exists.
                    int.TryParse(oDsResource.Tables[0].Rows[0]["COUNT"].ToString(), out iResourceCount);

                    // The count returned by the users query must equal the number of input rows.
                    // For example, three rows with only two matching users gives 2 != 3 and adds
                    // message 112.
                    if (iResourceCount != oDsInput.Tables["INPUT_RESOURCES"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 112));
                        blnValid = false;
                    }
                }
                else
                {
                    // A notification with no resources is invalid in its own right (111).
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 111));
                    blnValid = false;
                }

                // SUCCESS is set only when no collected check cleared blnValid.
                if (blnValid)
                {
                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as the remark of message 1. eReturnCode keeps
                // ERROR.
                lstRemarks = new List<string>();
                lstRemarks.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 1, lstRemarks));
            }
            finally
            {
                // The finally block also runs on every early return, so EXIT is logged on those
                // paths too.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDbManager = null;
                oDsGetResult = null;
                oDsResource = null;
                sParameters = null;
                lstRemarks = null;
            }

            return eReturnCode;
        } //ValidateNotificationForCorrespondence


        /// <summary>
        /// Checks the shape of INPUT_MAIN for a replace request through
        /// CTools.ValidateInputDataTable. The tool's messages are gathered in oTempMessage and
        /// copied to moBaton only in the finally block.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataReplace(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ERROR;
            string sInputTableName = string.Empty;
            string sColumnsList = string.Empty;
            string sRequiredColumnList = string.Empty;

            List<CMessage> oTempMessage = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                if (oDsInput != null)
                {
                    oTempMessage = new List<CMessage>();
                    // An input with no tables uses a search-module message (36), not a document
                    // one.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_SEARCH, 36));
                        return eReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);
                    sInputTableName = "INPUT_MAIN";
                    // sColumnsList lists the columns the tool is told to accept.
                    // sRequiredColumnList names the three that must be present.
                    sColumnsList = "PROCESS_ID,FILE_ID,REV_NO_INDEX,USER_REV_NO_INDEX,USER_REV_NO_VALUE,TEMP_FILE_URL,COMMENTS,SOURCE_LOCATION,FILE_COMPOSITION,ORIGINAL_F_NAME,FILE_LAST_MODIFIED_ON,IS_PUBLISHED,FILE_TYPE,IS_ENCRYPTED,NEW_FILE_ID,MANAGE_PRESERVED_FILE,LCS_CODE,USER_REV_SERIES_ID,REV_NO_VALUE,REV_REQUIRED,USER_REV_NO_STATUS";
                    sRequiredColumnList = "PROCESS_ID,FILE_ID,ORIGINAL_F_NAME";

                    // SUCCESS depends only on this call's result. The messages it produces arrive
                    // through oTempMessage, not directly.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC_DOCUMENT, ref oTempMessage, ref oDsInput, sInputTableName, sColumnsList, sRequiredColumnList))
                    {
                        eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {
                    // A null input skips the tool, so oTempMessage stays null and nothing is
                    // appended in finally.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 2));
                }
            }
            catch (Exception ex)
            {
                List<string> lstRemark = new List<string>();
                lstRemark.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 1, lstRemark));
            }
            finally
            {
                // These messages are appended after any exception message from the catch, so on a
                // failure they follow it in order.
                if (oTempMessage != null && oTempMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(oTempMessage);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oTempMessage = null;
            }

            return eReturnCode;
        }//ValidateDataReplace

        /// <summary>
        /// Validates a file replace request. The order is: input guard, column check, file
        /// existence, new-file source, file properties, checkout state, then either revision rules
        /// for primary, master and package types or a link permission check for other types.
        /// FILE_ID is used as the document id throughout.
        /// </summary>
        private CEnumerator.ReturnCode ValidateReplace(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ERROR;
            CEnumerator.Document.DocumentType eDocumentType = new CEnumerator.Document.DocumentType();

            CDBManager oDbManager = null;
            DataTable oDtProperties = null;
            DataSet oDsLinkProperties = null;
            DataSet oDsProjectProperties = null;
            List<string> sParameters = null;
            int iDocumentID = 0;
            int iDocumentTypeValue = 0;
            int iDocumentIntRevNo = 0;
            int iVersionNo = 0;
            int iLinkFileID = 0;
            int iLinkObjectIntRevNo = 0;
            int iLinkObjectVerNo = 0;
            int iProjectID = -1;
            List<string> sParam = null;
            int iRevisionStatus = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);
                oDbManager = new CDBManager(ref moBaton);

                // Unlike the notification guard, only one table is required here. The id comes
                // from FILE_ID rather than IDOC_ID.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse((oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]).ToString(), out iDocumentID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 2));
                    return eReturnCode;
                }

                if (ValidateDataReplace(oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return eReturnCode;
                }

                if (!IsFileExists(iDocumentID))
                {
                    // sParam is still null at this point, so message 19 gets no remarks.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 19, sParam));
                    return eReturnCode;
                }

                // A missing or unparsable NEW_FILE_ID leaves 0. A value below 1 means a temporary
                // upload must be given instead. For example, NEW_FILE_ID "0" with an empty
                // TEMP_FILE_URL adds message 233, while NEW_FILE_ID 5 skips the URL check.
                int.TryParse((oDsInput.Tables["INPUT_MAIN"].Rows[0]["NEW_FILE_ID"]).ToString(), out int iNewFileID);
                if (iNewFileID < 1)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMP_FILE_URL"] == DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMP_FILE_URL"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 233));
                        return eReturnCode;
                    }
                }

                oDtProperties = new DataTable();

                // A null table means the lookup failed (258). An empty table means the file was
                // not found (19).
                oDtProperties = GetFileProperties(iDocumentID);
                if (oDtProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 258));
                    return eReturnCode;
                }
                else if (oDtProperties.Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 19));
                    return eReturnCode;
                }

                // A checked-out file cannot be replaced, so message 24 is returned.
                if (oDtProperties.Rows[0]["IS_CHECKEDOUT"].ToString().Equals("1"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 24));
                    return eReturnCode;
                }

                DataSet dsTempKeyValues = new DataSet();
                // Builds a FILE_ID = id filter that lets GetFieldValue read DOC_TYPE from
                // FILE_INDEX.
                CSQLManager.MakeParm(ref dsTempKeyValues, "FILE_ID", CEnumerator.DBManager.DataTypes.INTEGER, iDocumentID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                
                // If this read does not succeed, all type, revision and link checks are skipped
                // and the method still reaches SUCCESS.
                if (oDbManager.GetFieldValue("FILE_INDEX", "DOC_TYPE", ref iDocumentTypeValue, dsTempKeyValues) == CEnumerator.ReturnCode.SUCCESS)
                {
                    // The numeric value is parsed as its string form. If it does not parse,
                    // eDocumentType keeps its default value.
                    Enum.TryParse(iDocumentTypeValue.ToString(), out eDocumentType);
                    if (eDocumentType == CEnumerator.Document.DocumentType.PRIMARY ||
                        eDocumentType == CEnumerator.Document.DocumentType.PRIMARY_WITH_LINKS ||
                        eDocumentType == CEnumerator.Document.DocumentType.MASTER ||
                        eDocumentType == CEnumerator.Document.DocumentType.PACKAGE ||
                        eDocumentType == CEnumerator.Document.DocumentType.PACKAGE_WITH_LINKS)
                    {
                        // IDOC_ID from the file properties becomes the key for project query 59.
                        // If it fails to parse, the value is 0.
                        int.TryParse(oDtProperties.Rows[0]["IDOC_ID"].ToString(), out iProjectID);

                        int.TryParse(oDtProperties.Rows[0]["INT_REV_NO"].ToString(), out iDocumentIntRevNo);
                        int.TryParse(oDtProperties.Rows[0]["VERSION_NO"].ToString(), out iVersionNo);

                        sParam = new List<string>();
                        sParam.Add(iProjectID.ToString());
                        oDsProjectProperties = new DataSet();


                        oDsProjectProperties = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_PROJECT, 59, sParam)); // To get is multiple rev allowed 
                        // If the project query returns no row, every revision rule is skipped.
                        if (oDsProjectProperties != null && oDsProjectProperties.Tables.Count > 0 && oDsProjectProperties.Tables[0].Rows.Count > 0)
                        {

                            // DOC_STATUS "1" adds a MAKE_WIP column when it is missing and sets it
                            // to 1 on the caller's INPUT_MAIN row. This changes the dataset that
                            // later steps receive.
                            if (oDsProjectProperties.Tables[0].Rows[0]["DOC_STATUS"].ToString().Equals(1.ToString()))
                            {
                                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAKE_WIP"))
                                {
                                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAKE_WIP", typeof(int));
                                }
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAKE_WIP"] = 1;
                            }

                            // When ALLOW_MULT_DOC_REV is not "1", a REVISION_STATUS of 2 turns off
                            // both checks below. A missing column leaves the status at 0, so the
                            // checks stay on.
                            if (!(oDsProjectProperties.Tables[0].Rows[0]["ALLOW_MULT_DOC_REV"].ToString().Equals("1"))) //If allow multiple rev by user is 0 then
                            {
                                if (oDsProjectProperties.Tables[0].Columns.Contains("REVISION_STATUS"))
                                {
                                    int.TryParse(oDsProjectProperties.Tables[0].Rows[0]["REVISION_STATUS"].ToString(), out iRevisionStatus);
                                }
                                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0)
                                {
                                    // The user-supplied revision must differ from
                                    // USER_REV_NO_VALUE_TRANS. For example, input "B", TRANS "B"
                                    // and status 0 give message 211, while status 2 lets the
                                    // request pass.
                                    if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString()) == oDsProjectProperties.Tables[0].Rows[0]["USER_REV_NO_VALUE_TRANS"].ToString() && iRevisionStatus != 2)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 211));
                                        return eReturnCode;
                                    }
                                }
                                else //if user rev no is not given by user
                                {
                                    // Without a user value, the document's current user revision
                                    // is compared with the transaction's instead, and a match
                                    // gives message 385.
                                    if ((oDsProjectProperties.Tables[0].Rows[0]["USER_REV_NO_VALUE_DOC"].ToString()) == oDsProjectProperties.Tables[0].Rows[0]["USER_REV_NO_VALUE_TRANS"].ToString() && iRevisionStatus != 2)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 385));
                                        return eReturnCode;
                                    }
                                }
                            }

                            // With REV_NO_INDEX given, the request fails only when it equals the
                            // project's REV_NO_INDEX and INT_REV_NO_DOC also equals
                            // INT_REV_NO_TRANS.
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString().Length > 0)
                            {
                                if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"]).ToString() == oDsProjectProperties.Tables[0].Rows[0]["REV_NO_INDEX"].ToString()
                                    && oDsProjectProperties.Tables[0].Rows[0]["INT_REV_NO_DOC"].ToString() == oDsProjectProperties.Tables[0].Rows[0]["INT_REV_NO_TRANS"].ToString())
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 210));
                                    return eReturnCode;
                                }
                            }
                            else
                            {
                                // Without REV_NO_INDEX, matching internal revision numbers alone
                                // give message 210.
                                if (oDsProjectProperties.Tables[0].Rows[0]["INT_REV_NO_DOC"].ToString() == oDsProjectProperties.Tables[0].Rows[0]["INT_REV_NO_TRANS"].ToString())
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 210));
                                    return eReturnCode;
                                }
                            }
                        }
                    }
                    else
                    {
                        sParam = new List<string>();
                        sParam.Add(iDocumentID.ToString());
                        oDsLinkProperties = new DataSet();
                        // For other document types, query 36 is narrowed to the link columns, and
                        // only its first row is used.
                        oDsLinkProperties = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 36, sParam), "DOC_ID_ASSO,ASSO_VER_NO,LINK_OBJECT_ID,LINK_OBJECT_INT_REV_NO,LINK_OBJECT_VER_NO"));

                        if (oDsLinkProperties != null && oDsLinkProperties.Tables.Count > 0 && oDsLinkProperties.Tables[0].Rows.Count > 0)
                        {
                            // Each column is checked before it is read. A column that is absent
                            // leaves its value at 0.
                            if (oDsLinkProperties.Tables[0].Columns.Contains("LINK_OBJECT_ID"))
                            {
                                int.TryParse(oDsLinkProperties.Tables[0].Rows[0]["LINK_OBJECT_ID"].ToString(), out iLinkFileID);
                            }

                            if (oDsLinkProperties.Tables[0].Columns.Contains("LINK_OBJECT_INT_REV_NO"))
                            {
                                int.TryParse(oDsLinkProperties.Tables[0].Rows[0]["LINK_OBJECT_INT_REV_NO"].ToString(), out iLinkObjectIntRevNo);
                            }

                            if (oDsLinkProperties.Tables[0].Columns.Contains("LINK_OBJECT_VER_NO"))
                            {
                                int.TryParse(oDsLinkProperties.Tables[0].Rows[0]["LINK_OBJECT_VER_NO"].ToString(), out iLinkObjectVerNo);
                            }
                        }
                    }
                    // iLinkFileID is set only on the non-primary path, so the permission check
                    // runs only for a linked file with a positive id. The permission uses the
                    // link's own revision and version.
                    if (iLinkFileID > 0)
                    {
                        // Check the permission to replace the linked document
                        if (!(CanUserDoThisOperation(iLinkFileID, moBaton.msLoginName, CEnumerator.Document.Operations.REPLACE,
                            iLinkObjectIntRevNo, iLinkObjectVerNo)))
                        {
                            // No message is added here when permission is refused, so the caller
                            // relies on CanUserDoThisOperation for the reason.
                            return eReturnCode;
                        }
                    }
                }

                // This is also reached when DOC_TYPE could not be read or the project query
                // returned no row.
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                List<string> lstRemark = new List<string>();
                lstRemark.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_DOCUMENT, 1, lstRemark));
            }
            finally
            {
                // Runs after every return inside the try, so EXIT is logged on all paths that
                // logged ENTER.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDtProperties = null;
                sParam = null;
                oDbManager = null;
                oDsLinkProperties = null;
                sParameters = null;
                oDsProjectProperties = null;

            }
            return eReturnCode;
        }//ValidateReplace
    }

}
