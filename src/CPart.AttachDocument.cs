/*
 * Attaches documents to a part and detaches them by queuing one SQL statement per document row and
 * running the whole list in one batch. AttachDocument first calls ValidateAttachDocument, which
 * checks rights, duplicate rows, existing links, whether the documents exist, their status and
 * related records, and adds a message to moBaton for each failure. For each row with OPERATION_ID
 * 10 it then reads the document's internal revision and queues a PART_DOCUMENTS statement.
 * DetachDocument calls ValidateDetachDocument and then queues a statement for each row with
 * OPERATION_ID 11. Each method returns Success, or the NullReference code as a general failure,
 * and marks diagnosis start and end through moBaton.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Wrench_DataContract.Part;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Radar;
using Wrench_MessageBank;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CPart
    {
        CEnumerator.ReturnCode AttachDocument(Part oPart)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);
            ProcessDetail oPD = new ProcessDetail();

            // The NullReference code is the general failure result: early returns and a failed
            // validation leave it unchanged.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.NullReference;

            DataSet oDS = new DataSet();  
            DataSet oDsDocInfo = new DataSet();

            List<string> oParms = null;
            List<string> oParms2 = new List<string>();
            List<string> oSQLs = new List<string>();

            string sSQL = string.Empty;
            int iPartId = -1;
            int iNewIntRev = -1;

            List<PartDocuments> oPartDocs = null;

            try
            {
                oDiagnostics.WrenchDiagnosis();

                // The validation filters rows with the same OPERATION_ID 10 test used below, so it
                // has checked exactly the rows attached here.
                if (ValidateAttachDocument(oPart) == CEnumerator.ReturnCode.Success)
                {
                    //Document exists in clarity and status is not complete
                    iPartId = (int)oPart.PartInfo.PART_ID;
                    oPartDocs = oPart.PartDocuments.Where(a => a.OPERATION_ID == 10).ToList();

                    for (int d = 0; d < oPartDocs.Count; d++)
                    {
                        oDS = new DataSet();
                        oParms = new List<string>();
                        oParms.Add(oPartDocs[d].IDOC_ID.ToString());
                        // Reads the document record for one IDOC_ID, trimmed to three columns;
                        // only INT_REV_NO from the first row is used.
                        oDS = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOC, 1, oParms), "INT_REV_NO,DOC_NO,SHEET_NO"), false);
                        
                        // A missing document stops the whole attach with message 71. Statements
                        // are only queued inside the loop, so nothing has been written yet.
                        if (oDS == null || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 71));
                            return eRetCode;
                        }

                        // If INT_REV_NO does not parse, TryParse sets iNewIntRev to 0 and that 0
                        // is stored as INT_REV_NO_DOC.
                        int.TryParse(oDS.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iNewIntRev);

                        // Reset to null so MakeParm builds a new parameter set by ref for each
                        // document, with no values carried over from the previous row.
                        oDsDocInfo = null;
                        CSQLManager.MakeParm(ref oDsDocInfo, "PART_ID", CEnumerator.DBManager.DataTypes.Number, iPartId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsDocInfo, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, oPartDocs[d].IDOC_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsDocInfo, "INT_REV_NO_DOC", CEnumerator.DBManager.DataTypes.Number, iNewIntRev.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsDocInfo, "LINK_TYPE", CEnumerator.DBManager.DataTypes.Number, oPartDocs[d].LINK_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsDocInfo, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                        // Each row gets the caller's login and a new date from oTools, so rows in
                        // one batch can carry different timestamps.
                        CSQLManager.MakeParm(ref oDsDocInfo, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateAndTime, oTools.GetDate(), CEnumerator.DBManager.DBOperators.EqualTo);

                        // Builds a statement for the PART_DOCUMENTS table from the parameter set.
                        // Example: two rows with IDOC_IDs 5 and 7 queue two statements.
                        oSQLs.Add(CSQLManager.GetSQL("PART_DOCUMENTS", oDsDocInfo));
                    }

                    // All queued statements run in one ExecuteSQL call after the loop. Any failure
                    // reports FILEMANAGER message 26 and returns the failure code.
                    if (oDB.ExecuteSQL(oSQLs) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILEMANAGER, 26));
                        return eRetCode;
                    }

                    // One log entry covers the whole batch, no matter how many documents were
                    // attached.
                    LogOperation(CEnumerator.Part.LogOperations.DocumentAssociated, iPartId, 0, "Document attached");
                    eRetCode = CEnumerator.ReturnCode.Success;
                }


            }
            catch (Exception ex)
            {
                // The rethrown exception keeps only the message text, not the original type or
                // stack trace.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Runs on the early returns as well, so every call records a diagnosis end.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;

                oParms = null;
                oSQLs = null;
                oDsDocInfo = null;
                oDS = null;
                sSQL = string.Empty;

                oParms = null;
                oTools = null;
                oDB = null;
            }
            return eRetCode;
        }

        CEnumerator.ReturnCode ValidateAttachDocument(Part oPart)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);

            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.NullReference;
            DataSet oDS = null;

            List<string> oParms = null;
            List<string> oInvalidDocs = null;

            List<PartDocuments> oPartDocs = null;

            bool bIsValidData = true;

            int iPartId = -1;
            string sSQL = string.Empty;
            string sIdocs = string.Empty;
            string sNewIdocs = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis();


                // The filter is skipped for a null oPart or null PartDocuments, leaving oPartDocs
                // null so that the check below reports "Unable to identify Part".
                oPartDocs = (oPart == null || oPart.PartDocuments == null) ? null : oPart.PartDocuments.Where(a => a.OPERATION_ID == 10).ToList();

                // If oPart is null, the first operand short-circuits before oPartDocs is used.
                if (oPart == null || oPartDocs == null) //Validates id reference
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 2)); //Unable to identify Part
                    bIsValidData = false;
                }
                else
                {
                    // A null PartInfo throws here, and the catch below turns that into message 1.
                    iPartId = (int)oPart.PartInfo.PART_ID;

                    // OPERATION_ID 1 on the part requires Create rights, and any other value
                    // requires Edit. A refusal clears the flag without adding a message here.
                    if (oPart.PartInfo.OPERATION_ID == 1)
                    {
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.Part, iPartId, CEnumerator.Part.Security.Create, moBaton.msLoginName) != CEnumerator.SecurityAccess.Authorized)
                        {
                            bIsValidData = false;
                        }
                    }
                    else if (oSecurity.CheckSecurity(CEnumerator.Objects.Part, iPartId, CEnumerator.Part.Security.Edit, moBaton.msLoginName) != CEnumerator.SecurityAccess.Authorized)
                    {
                        bIsValidData = false;
                    }

                    // Comma-joined distinct IDs. Example: rows with IDs 5, 7, 5 and LINK_TYPE 0,
                    // 1, 0 give sIdocs "5,7" and sNewIdocs "5". The lists feed the queries below.
                    sIdocs = string.Join(",", oPartDocs.Select(a => a.IDOC_ID).Distinct().ToList());
                    sNewIdocs = string.Join(",", oPartDocs.Where(a => a.LINK_TYPE == 0).Select(a => a.IDOC_ID).Distinct().ToList());

                    // The already-attached check is skipped for the same OPERATION_ID 1 case that
                    // checks Create rights. Any row returned by query 5 for this part and these
                    // IDs fails with message 18.
                    if (oPart.PartInfo.OPERATION_ID != 1)
                    {
                        oParms = new List<string>();
                        oParms.Add(iPartId.ToString());
                        oParms.Add(sIdocs);

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PART, 5, oParms);
                        oDS = oDB.GetData(sSQL, false); //Validates if the set of documents were already attached
                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                        {
                            bIsValidData = false;
                            oInvalidDocs = new List<string>();
                            oInvalidDocs.Add("Document");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 18));
                        }
                    }
                    // Picks each row whose IDOC_ID appears on another row, where "another" is
                    // decided by the type's equality in Except. Example: IDs 5, 5, 7 flag both 5
                    // rows, and message 74 is added once.
                    var oInvalidDocTypes = oPartDocs.Where(a => oPartDocs.Except(new List<PartDocuments>() { a }).Any(x => x.IDOC_ID == a.IDOC_ID)).ToList();

                    if (oInvalidDocTypes != null && oInvalidDocTypes.Count > 0)
                    {
                        bIsValidData = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 74));
                    }

                    oParms = new List<string>();
                    oParms.Add(sIdocs);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PART, 6, oParms);
                    oDS = oDB.GetData(sSQL, false); //Validate if the documents attached exists in clarity records
                    // Because && binds tighter than ||, this fails when the query returns nothing
                    // or when the row count differs from the number of distinct document ids in
                    // the attach rows (10), so the lookup must return exactly one row per id.
                    if (oDS == null || oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count != oPartDocs.Select(a => a.IDOC_ID).Distinct().Count())
                    {
                        bIsValidData = false;
                        oInvalidDocs = new List<string>();
                        oInvalidDocs.Add("Document");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 3));
                    }

                    // This reuses the result of query 6. Any row with DOC_STATUS 4 fails
                    // validation with message 19.
                    if (oDS != null && oDS.Tables.Count > 0)
                    {
                        if (oDS.Tables[0].Select("DOC_STATUS = 4").Length > 0)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 19));
                        }
                    }

                    // The three related-record queries run only when some row has LINK_TYPE 0.
                    // Each of them can add message 12, so the message can appear up to three
                    // times.
                    if (sNewIdocs.Length > 0)
                    {
                        oParms = new List<string>();
                        oParms.Add(iPartId.ToString());
                        oParms.Add(sNewIdocs);

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PART, 7, oParms);
                        oDS = oDB.GetData(sSQL, false); //Validate if there is a delta releated with the document and the part
                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 12));
                        }

                        oParms = new List<string>();
                        oParms.Add(iPartId.ToString());
                        oParms.Add(sNewIdocs);

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PART, 8, oParms);
                        oDS = oDB.GetData(sSQL, false); //Validate if there is an ECO releated with the document and the part
                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 12));
                        }

                        oParms = new List<string>();
                        oParms.Add(iPartId.ToString());
                        oParms.Add(sNewIdocs);

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PART, 9, oParms);
                        oDS = oDB.GetData(sSQL, false); //Validate if there is an ECR releated with the document and the part
                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                        {
                            bIsValidData = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 12));
                        }
                    }
                }

                // Every check runs even after an earlier failure, so the caller gets all messages
                // together. Success is returned only if no check cleared the flag.
                if (bIsValidData)
                {
                    eRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown here. The full exception text goes into message 1,
                // and the method returns the failure code.
                oInvalidDocs = new List<string>();
                oInvalidDocs.Add(ex.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, 1, oInvalidDocs));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;

                oInvalidDocs = null;

                oSecurity = null;

                oDB = null;
            }

            return eRetCode;
        }

        CEnumerator.ReturnCode DetachDocument(Part oPart)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);
            ProcessDetail oPD = new ProcessDetail();

            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.NullReference;

            DataSet oDS = new DataSet();
            DataSet oDsDocInfo = new DataSet();

            List<string> oParms = null;
            List<string> oParms2 = new List<string>();
            List<string> oSQLs = new List<string>();

            string sSQL = string.Empty;
            int iPartId = -1;

            List<PartDocuments> oPartDocs = null;

            try
            {
                oDiagnostics.WrenchDiagnosis();

                // A failed validation skips the detach entirely and returns the failure code.
                if (ValidateDetachDocument(oPart) == CEnumerator.ReturnCode.Success)
                {
                    iPartId = (int)oPart.PartInfo.PART_ID;
                    // Only rows with OPERATION_ID 11 are removed; rows with other operation IDs in
                    // PartDocuments are ignored.
                    oPartDocs = oPart.PartDocuments.Where(a => a.OPERATION_ID == 11).ToList();

                    for (int d = 0; d < oPartDocs.Count; d++)
                    {
                        oParms = new List<string>();
                        oParms.Add(iPartId.ToString());
                        oParms.Add(oPartDocs[d].IDOC_ID.ToString());

                        // Statement 2003 takes the part ID and one document ID, so one statement
                        // is queued per detached row.
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PART, 2003, oParms));
                    }

                    // As with attach, the statements run in a single ExecuteSQL call, and a
                    // failure reports FILEMANAGER message 26.
                    if (oDB.ExecuteSQL(oSQLs) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILEMANAGER, 26));
                        return eRetCode;
                    }

                    // One log entry records the whole detach, whatever the number of rows.
                    LogOperation(CEnumerator.Part.LogOperations.DetachDocument, iPartId, 0, "Document Detached");
                    eRetCode = CEnumerator.ReturnCode.Success;
                }


            }
            catch (Exception ex)
            {
                // Only the message text of the original exception is kept in the rethrown
                // exception.
                throw new Exception(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;

                sSQL = string.Empty;

                oDB = null;

                oSQLs = null;
            }

            return eRetCode;
        }

    }
}
