/*
 * Validates a request to delete a cross-reference between a file and its parent file, using the
 * first INPUT_MAIN row of the input DataSet. ValidateDeleteXrefFiles first rejects a missing or
 * empty INPUT_MAIN. It then calls ValidateDataDeleteXrefFiles to check the table's columns and
 * key, reads the file and parent IDs and names, and looks up any positive ID with IsFileExists.
 * Both methods report problems by adding messages to moBaton.Messages and return OK or ERROR. Each
 * brackets its work with BEGIN and END diagnosis calls, and the END call sits in finally.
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
        /// <summary>
        /// Checks that INPUT_MAIN has the file-deletion columns, with PROCESS_ID as its key. A null
        /// DataSet or one with no tables gives ERROR with a message.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataDeleteXrefFiles(DataSet oDsInput)
        {
            // oReturn starts as ERROR, so the empty-DataSet return, the null-DataSet return and
            // the exception path all report ERROR; only a passing ValidateInputDataTable call
            // turns it into OK.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.ERROR;
            string sTableNameInput = string.Empty;
            string sColumnNamesInput = string.Empty;
            string sPrimaryKeyColumnNamesInput = string.Empty;
            List<string> oListParams = null;
            List<CMessage> oMessageList = null;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                if (oDsInput != null)
                {
                    // The list exists only once a DataSet was given, so for a null DataSet the
                    // finally block has nothing to forward.
                    oMessageList = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        // An empty DataSet is reported with a COMMON-module message, while the
                        // null case below uses a DOCUMENT-module one; both return before any table
                        // is looked at.
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 36), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                        );
                        return oReturn;
                    }
                    else
                    {
                        CTools oCTools = new CTools(ref moBaton);
                        sTableNameInput = "INPUT_MAIN";
                        // The expected columns go in as one comma-separated string, with
                        // PROCESS_ID as the key column. oMessageList is passed by ref, so whatever
                        // ValidateInputDataTable collects there reaches moBaton.Messages through
                        // the finally block.
                        sColumnNamesInput = "PROCESS_ID,FILE_ID,FILE_NAME,PARENT_FILE_ID,PARENT_FILE_NAME,ORDER_ID";
                        sPrimaryKeyColumnNamesInput = "PROCESS_ID";

                        if (oCTools.ValidateInputDataTable(CEnumerator.Modules.DOCUMENT, ref oMessageList, ref oDsInput, sTableNameInput, sColumnNamesInput, sPrimaryKeyColumnNamesInput, null))
                        {
                            oReturn = CEnumerator.ReturnCode.OK;
                        }
                    }

                }
                else
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                    );
                    return oReturn;
                }

            }
            catch (Exception oEx)
            {
                // The exception text is the message's only parameter; oReturn is left at ERROR.
                oListParams = new List<string>();
                oListParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 1, oListParams), "",
                -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                );
            }
            finally
            {
                                
                // Messages gathered by the table check are handed on in finally, so they are kept
                // even when the check fails or throws.
                if (oMessageList != null && oMessageList.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessageList);
                }
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oListParams = null;
                oMessageList = null;
                oDiagnostic = null;
            }
            return oReturn;
        }



        /// <summary>
        /// Validates a cross-reference file deletion request using only the first INPUT_MAIN row.
        /// Each side, file and parent, needs either a positive ID or a non-empty name.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDeleteXrefFiles(DataSet oDsInput)
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.ERROR;
            List<string> oListParams = null;

            string sFileName = string.Empty;
            string sParentFileName = string.Empty;
            int iFileId = 0;
            int iParentFileID = 0;
            bool bOk = true;
            
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);


                // These guards make sure the Rows[0] reads below always find a row; the same
                // DOCUMENT message covers a null DataSet, no tables, no INPUT_MAIN table and an
                // INPUT_MAIN with no rows.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                    );
                    return oReturn;
                }

                // The column check runs only after the guard above. On ERROR it has already added
                // its own messages, so this method adds none and just returns ERROR.
                if (ValidateDataDeleteXrefFiles(oDsInput) == CEnumerator.ReturnCode.ERROR)
                {
                    return oReturn;
                }
                CDBManager oCDBManager = new CDBManager(ref moBaton);

                sFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString();
                // int.TryParse writes 0 when the cell is empty, DBNull (whose ToString is empty)
                // or not an integer. For example, PARENT_FILE_ID "abc" becomes 0 and counts as no
                // ID in the checks below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_ID"].ToString(), out iParentFileID);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId);
                sParentFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_NAME"].ToString();

                // A name alone is accepted without checking that it exists; only positive IDs are
                // looked up below.
                if ((iFileId < 1 && sFileName.Length == 0))
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 348), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                    );
                    return oReturn;
                }

                // Example: PARENT_FILE_ID "0" with an empty PARENT_FILE_NAME fails here, while an
                // empty PARENT_FILE_ID with a PARENT_FILE_NAME passes. A missing file side has
                // already returned above, so at most one of these two messages is ever added.
                if ((iParentFileID < 1 && sParentFileName.Length == 0))
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 349), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                    );
                    return oReturn;
                }

                // Both existence checks run before returning, so the caller gets every message at
                // once instead of only the first.
                if (iFileId > 0 && !IsFileExists(iFileId))
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 312), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                    );
                    bOk = false;
                }

                if (iParentFileID > 0 && !IsFileExists(iParentFileID))
                {
                    moBaton.Messages.Add(
                       CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 313), "",
                       -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                       );
                    bOk = false;
                }

                // bOk stays true unless an existence check failed, so OK is returned only when
                // both sides passed every check above.
                if (bOk)
                {
                    oReturn = CEnumerator.ReturnCode.OK;
                }

            }
            catch (Exception oEx)
            {
                oListParams = new List<string>();
                oListParams.Add(oEx.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 1, oListParams), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                    );
            }
            finally
            {
                // The END diagnosis call sits in finally so it pairs with BEGIN on every early
                // return and after an exception.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostic = null;
                oListParams = null;
            }
            return oReturn;
        }
    }
}
