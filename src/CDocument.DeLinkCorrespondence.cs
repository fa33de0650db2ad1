/*
 * Removes the links between reply correspondence records and their parent correspondence, as
 * listed in the rows of an INPUT_MAIN table, and then records the change. DeLinkCorrespondence
 * checks the input and runs two validators. It then walks the rows once, queuing delete statements
 * chosen by each child's CORR_SOURCE and reference count. The whole queue goes to the database in
 * a single ExecuteSQL call. Only after that call succeeds does it call
 * LinkParentCorresponceReferenceNumber once per distinct CORR_ID and write LINK log entries on the
 * parent documents.
 */
using System.Collections.Generic;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using System.Data;
using System.Linq;
using System;
using Wrench_Utilities;


namespace PelvaNix
{
    public partial class CDocument
    {
        public Wrench_Shared.CEnumerator.ReturnCode DeLinkCorrespondence(DataSet oDsInput)
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            // Starts as ERROR so each early return reports failure; it becomes OK only after the
            // queued deletes have run.
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.ERROR ; 
            List<string> oParams = null;
            List<string> oListSQL = null;
            List<string> oListParams = null;
            int iParentCorrId = -1;
            int iCorrId = -1;
            int iGroupCorrId = -1;
            DataSet oDs = null;
            decimal dIDocId = -1;
            string sSQL = string.Empty;
            DataSet oListResult = null;
            int iDocVersion = 0;
            int iIntRevNo = 0;
            string sDocumentNo = string.Empty;
            decimal dIDocIdParent = -1;
            int iCorrSource = -1;
            int iCountData = -1;
            // Distinct child CORR_ID values in first-seen order, so the parent reference numbers
            // are relinked once per child even when that child appears in several input rows.
            List<int> oCorrId = new List<int>();
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                // Rejects null input, a missing or empty INPUT_MAIN table, or a first row whose
                // PARENT_CORR_ID is not an integer; later rows are parsed only in the loop, where
                // a failed TryParse leaves the value at 0.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_CORR_ID"].ToString(), out iParentCorrId))
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                    );
                    return oReturn;
                }
                // Both validators must return OK, in this order; on failure the method returns
                // ERROR without adding a message of its own.
                if (ValidateDataDeLinkCorrespondence(oDsInput) != CEnumerator.ReturnCode.OK)
                {
                    return oReturn;
                }
                if(ValidateDeLinkCorrespondence(oDsInput) != CEnumerator.ReturnCode.OK)
                {
                    return oReturn;
                }
                oDs = new DataSet();
                oListSQL = new List<string>();
                oCDBManager = new CDBManager(ref moBaton);
                // Only lookups touch the database inside this loop; every delete is collected in
                // oListSQL so all rows are removed in one ExecuteSQL call afterwards.
                for (int iCount = 0; iCount < oDsInput.Tables["INPUT_MAIN"].Rows.Count; iCount++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iCount]["PARENT_CORR_ID"].ToString(), out iParentCorrId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iCount]["CORR_ID"].ToString(), out iCorrId);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iCount]["GROUP_CORR_ID"].ToString(), out iGroupCorrId);
                    // Both branches add the child id only when it is not already in the list.
                    if (oCorrId.Count() == 0)
                    {
                        oCorrId.Add(iCorrId);
                    }
                    else
                    {
                        if (!oCorrId.Contains(iCorrId))
                        {
                            oCorrId.Add(iCorrId);
                        }
                    }
                    
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "CORR_ID", CEnumerator.DBManager.DataTypes.LONG, iCorrId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // The CORR_SOURCE of the child correspondence decides which delete branch runs
                    // below.
                    oCDBManager.GetFieldValue<int>("DOC_CORRESPONDENCE", "CORR_SOURCE", ref iCorrSource, oDs);

                    if (iCorrSource == 1)
                    {
                        oListParams = new List<string>();
                        oListParams.Add(iCorrId.ToString());
                        // For CORR_SOURCE 1, statement 408 is run for this child and its CNT
                        // column is read into iCountData.
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 408, oListParams);
                        oListResult = new DataSet();
                        oListResult = oCDBManager.GetData(sSQL);
                        if (oListResult != null && oListResult.Tables.Count > 0 && oListResult.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oListResult.Tables[0].Rows[0]["CNT"].ToString(), out iCountData);
                        }

                    }

                    // Example: CORR_SOURCE 1 with CNT 3 queues only statement 2009 with the child
                    // and parent ids; CORR_SOURCE 2, or CNT 1, takes the else branch and queues
                    // the full cleanup.
                    if (iCorrSource == 1 && iCountData > 1)
                    {
                        oParams = new List<string>();
                        oParams.Add(iCorrId.ToString());
                        oParams.Add(iParentCorrId.ToString());
                        oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 2009, oParams)); //delete link

                    }
                    else
                    {
                        // The full cleanup queues, in order: 1055 with the child id, then 1057,
                        // then the link delete 2010 with child, parent and group ids, then 2065
                        // for the child and 2065 again for the parent.
                        oParams = new List<string>();
                        oParams.Add(iCorrId.ToString());
                        oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1055, oParams)); //delete DocUsers
                        // The child id is appended to the same list, so 1057 receives two
                        // parameters, both the child id.
                        oParams.Add(iCorrId.ToString());
                        oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1057, oParams)); //delete DocSpecParties
                        oParams = new List<string>();
                        oParams.Add(iCorrId.ToString());
                        oParams.Add(iParentCorrId.ToString());
                        if (iGroupCorrId.ToString() != null)
                        {
                            oParams.Add(iGroupCorrId.ToString());
                            oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 2010, oParams)); //delete by Group_Corr_Id

                        }
                        else
                        {
                            oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 2009, oParams)); //delete link

                        }

                        oParams = new List<string>();
                        oParams.Add(iCorrId.ToString());
                        oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 2065, oParams)); //Delete AddressBook - Child
                        oParams = new List<string>();
                        oParams.Add(iParentCorrId.ToString());
                        oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 2065, oParams)); //Delete AddressBook - Parent

                    }
                }
                // A single batch holds the statements from every row; if it fails the method
                // returns ERROR before any relinking or logging happens.
                if (oListSQL.Count > 0 && oCDBManager.ExecuteSQL(oListSQL) != CEnumerator.ReturnCode.OK)
                {
                    return oReturn;
                }

                // Set before relinking and logging, so an exception in those later steps adds an
                // error message while the method still returns OK.
                oReturn = CEnumerator.ReturnCode.OK;

                if (oCorrId.Count() > 0)
                {
                    for (int iCount = 0; iCount < oCorrId.Count(); iCount++)
                    {
                        // Called once per distinct child id gathered in the first loop.
                        LinkParentCorresponceReferenceNumber(oCorrId[iCount]);
                    }
                }
                

                ////log to doc info
                for (int iCount = 0; iCount < oDsInput.Tables["INPUT_MAIN"].Rows.Count; iCount++)
                {
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iCount]["PARENT_CORR_ID"].ToString(), out iParentCorrId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iCount]["CORR_ID"].ToString(), out iCorrId);
                sDocumentNo = string.Empty;
                oDs = new DataSet();
                // iParentCorrId and iCorrId are read again from each input row, so one log entry
                // is written per removed link.
                CSQLManager.MakeParm(ref oDs, "CORR_ID", CEnumerator.DBManager.DataTypes.LONG, iParentCorrId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // The entry is logged on the parent document, whose IDOC_ID comes from
                // DOC_CORRESPONDENCE; statement 1, filtered to VERSION_NO, INT_REV_NO and DOC_NO,
                // supplies its revision and version. If either lookup fails, no entry is written
                // for this row.
                if (oCDBManager.GetFieldValue<decimal>("DOC_CORRESPONDENCE", "IDOC_ID", ref dIDocIdParent, oDs) == CEnumerator.ReturnCode.OK)
                {
                    oParams = new List<string>();
                    oParams.Add(dIDocIdParent.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1, oParams), "VERSION_NO,INT_REV_NO,DOC_NO");
                    oListResult = new DataSet();
                    oListResult = oCDBManager.GetData(sSQL);

                    if (oListResult != null && oListResult.Tables.Count > 0 && oListResult.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oListResult.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iDocVersion);
                        int.TryParse(oListResult.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);

                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "CORR_ID", CEnumerator.DBManager.DataTypes.LONG, iCorrId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // The child's document number is found through its IDOC_ID in DOC_INFO; if
                        // that fails, the message names an empty document number because
                        // sDocumentNo is reset for each row.
                        if (oCDBManager.GetFieldValue<decimal>("DOC_CORRESPONDENCE", "IDOC_ID", ref dIDocId, oDs) == CEnumerator.ReturnCode.OK)
                        {
                            oDs = new DataSet();
                            CSQLManager.MakeParm(ref oDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.LONG, dIDocId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            oCDBManager.GetFieldValue<string>("DOC_INFO", "DOC_NO", ref sDocumentNo, oDs);
                        }
                        // The parent IDOC_ID is read as a decimal and converted to int for
                        // LogOperation.
                        LogOperation(CEnumerator.Document.Operations.LINK, Convert.ToInt32(dIDocIdParent), -1, iIntRevNo, iDocVersion, "Reply correspondence document " + "'" + sDocumentNo + "'" + " has been removed.");
                    }
                }
                }

            }
            catch (Exception oEx)
            {
                // Any exception is reported as message 1 carrying the exception text; oReturn
                // keeps whatever value it had reached.
                oParams = new List<string>();
                oParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 1, oParams), "",
                -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                );
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostic = null;
                oCDBManager = null;
                oListSQL = null;
                oParams = null;
            }
            return oReturn;

        }
    }
}
