/*
 * Validation routines for the document-management partial class that check an input DataSet before
 * a link, release or delete runs, reporting problems by adding messages to moBaton.Messages and
 * returning a ReturnCode. Three of them only check table shape: they pass the table name
 * "INPUT_MAIN" (and, for linking, "INPUT_LINK_DOC_DETAILS") with two comma-separated column lists
 * to CTools.ValidateInputDataTable. ValidateLinkDocument checks business rules against the
 * database. It confirms the main document exists and the user holds the needed permissions, then
 * checks each requested target document for existence, self-linking, an existing identical link
 * and a blocking association. Every method starts unsuccessful, and each logs OnEntry at the start
 * and OnExit in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;

namespace PelvaNix
{
    //This class contains all funtions of Document Management [*] Link
    public partial class CDocument
    {
        //Link Document
        private CEnumerator.ReturnCode ValidateDataLinkDocument(DataSet oDsInput)
        {
            // Checks the shape of a link request: the main table and the link-details table must
            // each pass CTools.ValidateInputDataTable, and only then is Successfull returned.
            CDiagnostics DiagnosticLog = new CDiagnostics(ref moBaton);

            // The result stays UnSuccessfull on every path except the one where both table
            // validations return true, so a null dataset or an exception yields failure.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.UnSuccessfull;
            String PK = String.Empty;
            String FK = String.Empty;
            String SK = String.Empty;
            // ValidateInputDataTable writes its errors into this list by reference, and the
            // finally block moves them into moBaton.Messages.
            List<CMessage> oErrorMessages = null;
            List<string> oParams = null;
            Boolean InputMainDataValidated = false;
            Boolean InputLinkDocDataValidated = false;

            try
            {
                DiagnosticLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);

                if (oDsInput != null)
                {
                    oErrorMessages = new List<CMessage>();

                    // A dataset with fewer than two tables only gets a message here and does not
                    // stop the method, so the table validations below still run and decide the
                    // result.
                    if (oDsInput.Tables.Count < 2)
                    {
                        //Parameter [NumberOfTables] missing
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 36, null));
                    }

                    CTools m_oCommon = new CTools(ref moBaton);

                    // Each check is passed the table name as PK plus two comma-separated column
                    // lists.
                    PK = "INPUT_MAIN";
                    FK = "PROCESS_ID,IDOC_ID";
                    SK = "PROCESS_ID,IDOC_ID";
                    // The result goes into a variable instead of straight into an if, so the
                    // second table is validated even when this one fails and the errors for both
                    // tables are reported together.
                    InputMainDataValidated = m_oCommon.ValidateInputDataTable(CEnumerator.Modules.DocumentManagement, ref oErrorMessages, ref oDsInput, PK, FK, SK);

                    PK = "INPUT_LINK_DOC_DETAILS";
                    FK = "PROCESS_ID,IDOC_ID";
                    SK = "PROCESS_ID,IDOC_ID";
                    // Same column lists as the main table, applied to the per-link detail rows.
                    InputLinkDocDataValidated = m_oCommon.ValidateInputDataTable(CEnumerator.Modules.DocumentManagement, ref oErrorMessages, ref oDsInput, PK, FK, SK);

                    if (InputMainDataValidated && InputLinkDocDataValidated)
                    {
                        iReturnCode = CEnumerator.ReturnCode.Successfull;
                    }
                }
                else
                {
                    //Input dataset [{0}] is NULL
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 2, null));
                }
            }
            catch (Exception err)
            {
                // An exception is turned into message 1 with its text as the only parameter, and
                // the result stays UnSuccessfull.
                oParams = new List<string>();
                oParams.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 1, oParams));
            }
            finally
            {
                // This runs after any catch, so an exception message lands in moBaton.Messages
                // ahead of the table errors gathered before the failure. With no errors nothing is
                // added.
                if (oErrorMessages != null && oErrorMessages.Count > 0)
                    moBaton.Messages.AddRange(oErrorMessages);

                // OnExit is logged in finally so it pairs with the OnEntry call on every exit
                // path.
                DiagnosticLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);
                DiagnosticLog = null;
                oErrorMessages = null;
                oParams = null;
            }

            return iReturnCode;
        }

        //Link Document
        private CEnumerator.ReturnCode ValidateLinkDocument(DataSet oDsInput)
        {
            // Checks that a link request may be saved. It resolves the main document ID and
            // revision, checks the user's rights, then walks each row of INPUT_LINK_DOC_DETAILS
            // looking for a missing target, a self-link, an existing identical link or an
            // association that blocks linking. Most failures only clear ValidForSave so that later
            // rows are still checked. A failed revision lookup returns at once.
            CDiagnostics DiagnosticLog = new CDiagnostics(ref moBaton);
            CDBManager DBManager = null;
            CSecurity m_oSecurity = null;
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.UnSuccessfull;
            DataSet oParms = null;
            DataSet oDs = null;
            DataSet oDsRef = null;
            List<string> oParams = null;
            List<string> oSQLParams = null;

            // -1 marks an ID or revision that has not been resolved yet.
            int iDocID = -1;
            int iRefDocID = -1;
            int iRevNo = -1;
            int iAssociationType = -1;
            // Starts true and can only be set to false. Every failed check clears it, and the
            // method succeeds only if it is still true after all checks.
            Boolean ValidForSave = true;
            String SQL = String.Empty;
            // Revision of the main document. It comes from the input when one is supplied,
            // otherwise from DOC_INFO the first time a detail row needs it.
            int iRevNoLatest = -1;
            // Stays 0 when no status row is found or the status does not parse, so the status-4
            // check below does not apply.
            int iDocStatus = 0;
            List<CEnumerator.Document.DocumentProperties> oProperties = new List<CEnumerator.Document.DocumentProperties>();

            try
            {
                DiagnosticLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);

                // The conditions short-circuit left to right, and each one guards the next: the
                // table must exist before its rows are counted, and a row must exist before
                // IDOC_ID is read. A non-numeric IDOC_ID also ends the method here.
                if (oDsInput == null ||
                    oDsInput.Tables.Count < 2 || 
                    !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                    !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iDocID)
                   )
                {
                    //''{0}' missing or invalid, please contact your administrator.'
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 2, null));
                    // The early return still runs the finally block, so OnExit is logged.
                    return iReturnCode;
                }

                DBManager = new CDBManager(ref moBaton);

                if (IsDocumentExists(iDocID))
                {
                    // A failed operation or security check below only clears ValidForSave and adds
                    // no message of its own.
                    if (!CanUserDoThisOperation(iDocID, moBaton.msLoginName, CEnumerator.Document.Operations.Link))
                    {
                        ValidForSave = false;
                    }
                    m_oSecurity = new CSecurity(ref moBaton);
                    // The user also needs the OPERATIONS security right on this document.
                    if (m_oSecurity.CheckSecurity(CEnumerator.Objects.Document, iDocID, CEnumerator.Document.Security.OPERATIONS, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                    {
                        ValidForSave = false;
                    }

                    // A blank INT_REV_NO leaves iRevNoLatest at -1. A value that does not parse is
                    // set back to -1, so both cases fall through to the status lookup without a
                    // revision.
                    if (oDsInput.Tables[0].Rows[0]["INT_REV_NO"].ToString() != null && oDsInput.Tables[0].Rows[0]["INT_REV_NO"].ToString().Length > 0)
                    {
                        if (!Int32.TryParse(oDsInput.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iRevNoLatest))
                            iRevNoLatest = -1;
                    }

                    if (iRevNoLatest != -1)
                    {
                        // Statement 430 is built from the document ID and the supplied revision.
                        // Its first row gives IS_LATEST and DOC_STATUS.
                        oSQLParams = new List<string>();
                        oSQLParams.Add(iDocID.ToString());
                        oSQLParams.Add(iRevNoLatest.ToString());
                        SQL = CSQLManager.GetSQL(CEnumerator.Modules.DocumentManagement, 430, oSQLParams);

                        oDs = new DataSet();
                        oDs = DBManager.GetData(SQL);
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            if (oDs.Tables[0].Rows[0]["IS_LATEST"] != null && oDs.Tables[0].Rows[0]["IS_LATEST"].ToString().Length > 0)
                            {
                                // IS_LATEST "0" means the supplied revision is not flagged as
                                // latest, and in that case the user additionally needs the
                                // CHECKOUT right. An empty or missing value skips this check.
                                if (oDs.Tables[0].Rows[0]["IS_LATEST"].ToString().Equals("0"))
                                {
                                    if (m_oSecurity.CheckSecurity(CEnumerator.Objects.Document, iDocID, CEnumerator.Document.Security.CHECKOUT, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                                    {
                                        ValidForSave = false;
                                    }
                                }
                            }
                            
                            // A failed parse sets iDocStatus to 0.
                            Int32.TryParse(oDs.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iDocStatus);
                        }
                    }
                    else
                    {
                        // With no usable revision, the status is read from the document's
                        // BasicInfo details instead.
                        oDs = new DataSet();
                        oProperties.Add(CEnumerator.Document.DocumentProperties.BasicInfo);
                        GetDocumentDetails(iDocID, ref oDs, oProperties);
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(oDs.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iDocStatus);
                        }
                    }

                    // When the status parsed as 4, the SEND right is also required.
                    if (iDocStatus == 4 && m_oSecurity.CheckSecurity(CEnumerator.Objects.Document, iDocID, CEnumerator.Document.Security.SEND, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                    {
                        ValidForSave = false;
                    }

                    // Problems found in one row do not stop the loop, so every row adds its own
                    // messages. The exceptions are the two DB lookup failures below, which return
                    // at once.
                    for (int iCount = 0; iCount < oDsInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows.Count; iCount++)
                    {
                        // Reset on every row so a revision resolved for an earlier row is not
                        // reused for this one.
                        iRevNo = -1;
                        // If IDOC_ID does not parse, iRefDocID becomes 0, and that value is then
                        // passed to IsDocumentExists.
                        Int32.TryParse(oDsInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows[iCount]["IDOC_ID"].ToString(), out iRefDocID);
                        if (IsDocumentExists(iRefDocID))
                        {
                            // Linking a document to itself is rejected before any revision or
                            // database work is done for the row.
                            if (iDocID == iRefDocID) 
                            {
                                //ERROR: Document cannot be linked to itself ...
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 508, null));
                                ValidForSave = false;
                                continue;
                            }
                        }
                        else
                        {
                            //ERROR: Document Does Not Exists ...
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 19, null));
                            // A missing target adds message 19 and skips the rest of the row's
                            // checks.
                            ValidForSave = false;
                            continue;
                        }

                        // Same rule as the main document: a blank or unparseable INT_REV_NO leaves
                        // iRevNo at -1.
                        if (oDsInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows[iCount]["INT_REV_NO"].ToString() != null && oDsInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows[iCount]["INT_REV_NO"].ToString().Length > 0)
                        {
                            if (!Int32.TryParse(oDsInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows[iCount]["INT_REV_NO"].ToString(), out iRevNo))
                                iRevNo = -1;
                        }

                        // With no target revision in the row, it is read from DOC_INFO.INT_REV_NO
                        // for the target document.
                        if (iRevNo == -1)
                        {
                            oParms = new DataSet();
                            CSQLManager.MakeParm(ref oParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.BigInt, iRefDocID.ToString(), CEnumerator.DBManager.DBOperators.Is);
                            if (DBManager.GetFieldValue("DOC_INFO", "INT_REV_NO", ref iRevNo, oParms) != CEnumerator.ReturnCode.Successfull)
                            {
                                ValidForSave = false;
                                //Failed to get Int Doc Rev No value from DB ...
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 265, null));
                                // This return abandons all remaining rows, and the result stays
                                // UnSuccessfull.
                                return iReturnCode;
                            }
                        }

                        // The main document's revision is fetched at most once. For example, if
                        // INPUT_MAIN has no INT_REV_NO and the first row's lookup returns 3, later
                        // rows see 3 and skip this block.
                        if (iRevNoLatest == -1)
                        {
                            oParms = new DataSet();
                            CSQLManager.MakeParm(ref oParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.BigInt, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Is);
                            if (DBManager.GetFieldValue("DOC_INFO", "INT_REV_NO", ref iRevNoLatest, oParms) != CEnumerator.ReturnCode.Successfull)
                            {
                                ValidForSave = false;
                                //Failed to get Int Doc Rev No value from DB ...
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 265, null));
                                return iReturnCode;
                            }
                        }

                        // The four parameters identify one exact link: main document and its
                        // revision, plus target document and its revision.
                        oParms = new DataSet();
                        CSQLManager.MakeParm(ref oParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.BigInt, iDocID.ToString(), CEnumerator.DBManager.DBOperators.Is);
                        CSQLManager.MakeParm(ref oParms, "REF_IDOC_ID", CEnumerator.DBManager.DataTypes.BigInt, iRefDocID.ToString(), CEnumerator.DBManager.DBOperators.Is);
                        CSQLManager.MakeParm(ref oParms, "REF_INT_REV_NO", CEnumerator.DBManager.DataTypes.BigInt, iRevNo.ToString(), CEnumerator.DBManager.DBOperators.Is);
                        CSQLManager.MakeParm(ref oParms, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.BigInt, iRevNoLatest.ToString(), CEnumerator.DBManager.DBOperators.Is);

                        // A DOC_REF_DOC row matching all four values means this link already
                        // exists, so it is reported instead of being duplicated.
                        if (DBManager.GetRowCount("DOC_REF_DOC", "IDOC_ID", oParms) > 0)
                        {
                            if (iDocID == iRefDocID)
                            {
                                //ERROR: Document cannot be linked to itself ...
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 508, null));
                                ValidForSave = false;
                            }
                            else
                            {
                                //Link already Found
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 62, null));
                                ValidForSave = false;
                            }
                        }
                        else
                        {
                            // Statement 41 is built from the main ID, target ID and target
                            // revision. Only ASSOCIATION_TYPE from the first returned row is
                            // inspected.
                            oSQLParams = new List<string>();
                            oSQLParams.Add(iDocID.ToString());
                            oSQLParams.Add(iRefDocID.ToString());
                            oSQLParams.Add(iRevNo.ToString());
                            SQL = CSQLManager.GetSQL(CEnumerator.Modules.DocumentManagement, 41, oSQLParams);

                            oDsRef = new DataSet();
                            oDsRef = DBManager.GetData(SQL);
                            if (oDsRef != null && oDsRef.Tables.Count > 0 && oDsRef.Tables[0].Rows.Count > 0)
                            {
                                // If ASSOCIATION_TYPE does not parse, the row passes. If it
                                // parses, the row fails whatever its value.
                                if (Int32.TryParse(oDsRef.Tables[0].Rows[0]["ASSOCIATION_TYPE"].ToString(), out iAssociationType))
                                {
                                    if (iAssociationType == 4) 
                                    {
                                        oParams = new List<string>();
                                        // Each branch follows the same pattern: a CommonModule
                                        // message text is inserted as the {0} parameter of
                                        // DocumentManagement message 203.
                                        oParams.Add((String)CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 331, null));

                                        //ERROR: Document is associated to a Obsolete Document '{0}'
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 203, oParams));
                                    }
                                    else if (iAssociationType == 10) 
                                    {
                                        oParams = new List<string>();
                                        oParams.Add((String)CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 333, null));
                                        
                                        //ERROR: Document is associated to a Withdrawn Document '{0}'
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 203, oParams));
                                    }
                                    else if (iAssociationType == 0)
                                    {
                                        oParams = new List<string>();
                                        oParams.Add((String)CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 332, null));

                                        //ERROR: Document is associated to a Unassigned Document '{0}'
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 203, oParams));
                                    }
                                    else if (iAssociationType == 1)
                                    {
                                        oParams = new List<string>();
                                        oParams.Add((String)CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 330, null));

                                        //ERROR: Document is associated to a Actioned Document '{0}'
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 203, oParams));
                                    }
                                    else if (iAssociationType == 6) 
                                    {
                                        oParams = new List<string>();
                                        oParams.Add((String)CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 329, null));

                                        //ERROR: Document is associated to a Reject Document '{0}'
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 203, oParams));
                                    }
                                    else if (iAssociationType == 9)
                                    {
                                        oParams = new List<string>();
                                        oParams.Add((String)CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 1416, null));

                                        //ERROR: Document is associated to a Active Document '{0}'
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 203, oParams));
                                    }
                                    else if (iAssociationType == 11)
                                    {
                                        oParams = new List<string>();
                                        oParams.Add((String)CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 328, null));

                                        //ERROR: Document is associated to a In Progress Document '{0}'
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 203, oParams));
                                    }
                                    else if (iAssociationType == 14)
                                    {
                                        oParams = new List<string>();
                                        oParams.Add((String)CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 1417, null));

                                        //ERROR: Document is associated to a Superseded Document '{0}'
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 203, oParams));
                                    }

                                    // This runs for any parsed association type. A value outside
                                    // the listed cases therefore fails the row without adding a
                                    // message.
                                    ValidForSave = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    //Document not found
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 19, null));
                    return iReturnCode;
                }

                // Only reached after every row has been processed without an early return.
                if (ValidForSave)
                {
                    iReturnCode = CEnumerator.ReturnCode.Successfull;
                }
            }
            catch (Exception err)
            {
                // Exceptions, including a missing INPUT_LINK_DOC_DETAILS table or column, are
                // reported as message 1 carrying the exception text.
                oParams = new List<string>();
                oParams.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 1, oParams));
            }
            finally
            {
                // Messages in this method go straight to moBaton.Messages, so unlike the shape
                // validators there is no list to merge here.
                DiagnosticLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);
                DiagnosticLog = null;
                DBManager = null;
                oParams = null;
                oDsRef = null;
                oDs = null;
                m_oSecurity = null;
            }

            return iReturnCode;
        }

        //Create Release
        private CEnumerator.ReturnCode ValidateDataRelease(DataSet oDsInput)
        {
            // Checks the shape of a create-release request: only INPUT_MAIN is validated, and its
            // result alone decides success.
            CDiagnostics DiagnosticLog = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.UnSuccessfull;
            String PK = String.Empty;
            String FK = String.Empty;
            String SK = String.Empty;
            List<CMessage> oErrorMessages = null;
            List<string> oParams = null;

            try
            {
                DiagnosticLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);

                if (oDsInput != null)
                {
                    oErrorMessages = new List<CMessage>();

                    // An empty table collection is reported but does not stop the method. The
                    // validation below then decides the result.
                    if (oDsInput.Tables.Count < 1)
                    {
                        //Parameter [NumberOfTables] missing
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 36, null));
                    }

                    CTools m_oCommon = new CTools(ref moBaton);

                    PK = "INPUT_MAIN";
                    FK = "PROCESS_ID,IDOC_ID";
                    SK = "PROCESS_ID,IDOC_ID";

                    // Same table and column lists as the main-table check used for linking.
                    if (m_oCommon.ValidateInputDataTable(CEnumerator.Modules.DocumentManagement, ref oErrorMessages, ref oDsInput, PK, FK, SK))
                    {
                        iReturnCode = CEnumerator.ReturnCode.Successfull;
                    }
                }
                else
                {
                    //Input dataset [{0}] is NULL
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 2, null));
                }
            }
            catch (Exception err)
            {
                oParams = new List<string>();
                oParams.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 1, oParams));
            }
            finally
            {
                // Validation errors are merged after any exception message, as in the link-shape
                // check.
                if (oErrorMessages != null && oErrorMessages.Count > 0)
                    moBaton.Messages.AddRange(oErrorMessages);

                DiagnosticLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);
                DiagnosticLog = null;
                oErrorMessages = null;
                oParams = null;
            }

            return iReturnCode;
        }

        //Delete Document
        private CEnumerator.ReturnCode ValidateDataDeleteDocument(DataSet oDsInput)
        {
            // Checks the shape of a delete request by validating INPUT_MAIN alone.
            CDiagnostics DiagnosticLog = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.UnSuccessfull;
            String PK = String.Empty;
            String FK = String.Empty;
            String SK = String.Empty;
            List<CMessage> oErrorMessages = null;
            List<string> oParams = null;

            try
            {
                DiagnosticLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnEntry);

                if (oDsInput != null)
                {
                    oErrorMessages = new List<CMessage>();

                    if (oDsInput.Tables.Count < 1)
                    {
                        //Parameter [NumberOfTables] missing
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 36, null));
                    }

                    CTools m_oCommon = new CTools(ref moBaton);

                    PK = "INPUT_MAIN";
                    // Unlike the link and release checks, the first column list also names
                    // INT_REV_NO, and the second list stays PROCESS_ID,IDOC_ID.
                    FK = "PROCESS_ID,IDOC_ID,INT_REV_NO";
                    SK = "PROCESS_ID,IDOC_ID";

                    if (m_oCommon.ValidateInputDataTable(CEnumerator.Modules.DocumentManagement, ref oErrorMessages, ref oDsInput, PK, FK, SK))
                    {
                        iReturnCode = CEnumerator.ReturnCode.Successfull;
                    }
                }
                else
                {
                    //Input dataset [{0}] is NULL
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 2, null));
                }
            }
            catch (Exception err)
            {
                oParams = new List<string>();
                oParams.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentManagement, 1, oParams));
            }
            finally
            {
                // Collected validation errors reach moBaton.Messages here on every path, including
                // after an exception.
                if (oErrorMessages != null && oErrorMessages.Count > 0)
                    moBaton.Messages.AddRange(oErrorMessages);

                DiagnosticLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OnExit);
                DiagnosticLog = null;
                oErrorMessages = null;
                oParams = null;
            }

            return iReturnCode;
        }
    }
}
