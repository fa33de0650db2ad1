/*
 * Releases a document together with the documents it cross-references, and describes the input
 * table used for removing correspondence links. IssueDocument checks the id, runs
 * ValidateIssueDocument and reads the document's number, revision and version. It then immediately
 * updates the document with one SET statement that marks it ISSUED and records who released it and
 * when. When NeedConsiderDependedChilds says so, the same SET statement is applied in a second
 * batch to every row from GetExternalRefDetails. One ISSUE log entry is then written for the
 * document and for each dependent cross-reference other than itself. GetSchemaDelinkCorrespondence
 * builds the INPUT_MAIN table whose columns DeLinkCorrespondence reads.
 */
using System.Collections.Generic;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using System.Data;
using System.Linq;
using System;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{    
    public partial class CDocument
    {
        public CEnumerator.ReturnCode IssueDocument(int iDocID, System.DateTime dReleasedOn)
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            CTools oCTools = null;
            CEnumerator.ReturnCode oReturn = CEnumerator.ReturnCode.ERROR;
            DataSet oDs = null;
            DataSet odsXRefDetails = null;
            DataSet oDsTemp = null;
            DataTable oDt = null;
            DataTable oDtView = null;
            DataRow[] oDrRows = null;
            DataRow oDrNewRow = null;
            List<string> oParamList = null;
            List<string> oParamListDyn = null;
            List<string> oListString = null;
            string sSetStatement = string.Empty;
            int iIDocID = 0;
            int iIntRevNo = 0;
            int iVersionNo = 0;

            List<Wrench_DataContract.Utilities.SQL> oListSQL = null;
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                // Only negative ids are rejected here; 0 passes on to the validator.
                if (iDocID < 0)
                {
                    moBaton.Messages.Add(
                     CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2), "",
                     -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                   );
                    return oReturn;
                }

                // Only an ERROR result stops the issue; any other return code lets it continue.
                if (ValidateIssueDocument(iDocID) == CEnumerator.ReturnCode.ERROR)
                {
                    return oReturn;
                }

                oCDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);

                oParamList = new List<string>();
                oParamList.Add(iDocID.ToString());

                oListSQL = new List<Wrench_DataContract.Utilities.SQL>();
                // Statement 1 is sent with a parameter list and trimmed to the four columns that
                // oDt later merges in by name.
                oListSQL.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1), "IDOC_ID,DOC_NO,INT_REV_NO,VERSION_NO"),
                    Parameter = oParamList
                });
                oDsTemp = oCDBManager.GetData(oListSQL);

                // Message 258 is added when no row comes back for the requested document.
                if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 258), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                  );
                    return oReturn;
                }

                // Update IDOC_INFO
                #region IDOC_INFO

                oDs = new DataSet();
                // The SET statement is built once and reused for the main document and every
                // cross-referenced document, so all of them get the same status, releaser and
                // release time.
                CSQLManager.MakeParm(ref oDs, "DOC_STATUS", CEnumerator.DBManager.DataTypes.LONG, ((int)CEnumerator.Document.DocumentStatus.ISSUED).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDs, "RELEASED_BY", CEnumerator.DBManager.DataTypes.CHARACTER, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);

                if (dReleasedOn.ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref oDs, "RELEASED_ON", CEnumerator.DBManager.DataTypes.TIMESTAMP, dReleasedOn.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }
                else
                {
                    CSQLManager.MakeParm(ref oDs, "RELEASED_ON", CEnumerator.DBManager.DataTypes.TIMESTAMP, oCTools.GetDate(CEnumerator.TimeAccuracy.SECOND, true), CEnumerator.DBManager.DBOperators.EQUAL);
                }
                // APP_STAT_CODE, CLIENT_REF and RECIVE_BACK_ON are passed with a null value as
                // part of the same SET statement.
                CSQLManager.MakeParm(ref oDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.CHARACTER, null, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDs, "CLIENT_REF", CEnumerator.DBManager.DataTypes.CHARACTER, null, CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDs, "RECIVE_BACK_ON", CEnumerator.DBManager.DataTypes.TIMESTAMP, null, CEnumerator.DBManager.DBOperators.EQUAL);
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                #endregion
                oParamList = new List<string>();

                oParamList.Add(sSetStatement);
                oParamList.Add(iDocID.ToString());

                oListString = new List<string>();
                // Statement 1001 takes the SET text and the document id. The main document is
                // committed here on its own, so if the later cross-reference batch fails it stays
                // issued while the method returns ERROR.
                oListString.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1001, oParamList));
                if (oListString.Count > 0 && oCDBManager.ExecuteSQL(oListString) == CEnumerator.ReturnCode.ERROR)
                {
                    return oReturn;
                }
                // A fresh list collects the cross-reference updates for the second batch.
                oListString = new List<string>();
                #region Issue XRef Docs
                //Issue XRef
                oDt = new DataTable();

                // oDt gathers the documents to log; its four columns match the fields the logging
                // loop reads.
                oDt.Columns.Add("IDOC_ID", typeof(int));
                oDt.Columns.Add("DOC_NO", typeof(string));
                oDt.Columns.Add("INT_REV_NO", typeof(int));
                oDt.Columns.Add("VERSION_NO", typeof(int));

                if (NeedConsiderDependedChilds(iDocID))
                {
                    // Message 78 is added and ERROR returned when the cross-reference details
                    // cannot be read.
                    if (GetExternalRefDetails(iDocID, ref odsXRefDetails, -1, -1) == CEnumerator.ReturnCode.ERROR)
                    {
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 78), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null
                      );

                        return oReturn;
                    }
                    // The details are copied in ascending IDOC_ID order, so the queued updates and
                    // the log entries follow that order.
                    odsXRefDetails.Tables[0].DefaultView.Sort = "IDOC_ID ASC";
                    oDtView = new DataTable();
                    oDtView = odsXRefDetails.Tables[0].DefaultView.ToTable();

                    //If the dependent flag is not updated, then update it 
                    for (int iCount = 0; iCount < oDtView.Rows.Count; iCount++)
                    {
                        oParamListDyn = new List<string>();
                        oDs = new DataSet();
                        // Only rows flagged IS_DEPENDENT 1 are considered for logging.
                        if (oDtView.Rows[iCount]["IS_DEPENDENT"].ToString().Equals("1"))
                        {
                            // Looks up the rows for the document being issued. If none of them has
                            // IS_DEPENDENT 1, the current row's flag is set to 0 in the sorted
                            // copy only, which is never written back.
                            oDrRows = oDtView.Select("IDOC_ID = " + iDocID.ToString());
                            if (oDrRows != null && oDrRows.Length != 0)
                            {
                                oDs.Merge(oDrRows);
                                if (oDs.Tables[0].Select("IS_DEPENDENT = 1").Length == 0)
                                {
                                    //Update the IS_DEPENDENT to 0
                                    oDtView.Rows[iCount]["IS_DEPENDENT"] = 0;
                                }
                            }
                            oDrNewRow = oDt.NewRow();
                            oDrNewRow["IDOC_ID"] = oDtView.Rows[iCount]["IDOC_ID"];
                            oDrNewRow["DOC_NO"] = oDtView.Rows[iCount]["DOC_NO"];
                            oDrNewRow["INT_REV_NO"] = oDtView.Rows[iCount]["INT_REV_NO"];
                            oDrNewRow["VERSION_NO"] = oDtView.Rows[iCount]["VERSION_NO"];
                            // The document being issued is skipped here because its own row is
                            // merged in from oDsTemp after the loop, so it is logged exactly once.
                            if (!oDtView.Rows[iCount]["IDOC_ID"].ToString().Equals(iDocID.ToString()))
                            {
                                oDt.Rows.Add(oDrNewRow);
                            }
                        }

                        oDs = null;
                      
                        // Every row, dependent or not, has statement 1001 queued with the same SET
                        // text; an id that fails to parse becomes 0.
                        int.TryParse( oDtView.Rows[iCount]["IDOC_ID"].ToString(), out iIDocID);
                        oParamListDyn.Add(sSetStatement);
                        oParamListDyn.Add(iIDocID.ToString());
                        oListString.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 1001, oParamListDyn));
                    }
                }

                // oDt has no primary key, so Merge appends the main document's row after the
                // dependents instead of matching existing rows.
                oDt.AcceptChanges();
                oDt.Merge(oDsTemp.Tables[0]);
                #endregion

                // When NeedConsiderDependedChilds returns false, nothing was queued and this batch
                // is skipped.
                if (oListString.Count > 0 && oCDBManager.ExecuteSQL(oListString) == CEnumerator.ReturnCode.ERROR)
                {
                    return oReturn;
                }

                #region Log For Same Doc X-Ref
                // Example: issuing document 10 with dependent cross-references 7 and 12 writes
                // three ISSUE entries, for 7, then 12, then 10.
                for (int iCnt = 0; iCnt < oDt.Rows.Count; iCnt++)
                {
                    int.TryParse(oDt.Rows[iCnt]["IDOC_ID"].ToString(), out iIDocID);
                    int.TryParse(oDt.Rows[iCnt]["INT_REV_NO"].ToString(), out iIntRevNo);
                    int.TryParse(oDt.Rows[iCnt]["VERSION_NO"].ToString(), out iVersionNo);
                    LogOperation(CEnumerator.Document.Operations.ISSUE, iIDocID, -1, iIntRevNo, iVersionNo, "Document transmittal released.");
                }
                #endregion

                oReturn = CEnumerator.ReturnCode.OK;
            }
            catch (Exception oEx)
            {
                // Any exception is reported as message 1 carrying the exception text, and the
                // method returns ERROR.
                List<string> oParams = new List<string>();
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
                oCTools = null;
                oDs = null;
                odsXRefDetails = null;
                oDsTemp = null;
                oDt = null;
                oDrRows = null;
                oDrNewRow = null;
                oParamList = null;
                oParamListDyn = null;
                oListString = null;
                oListSQL = null;
                oDtView = null;
            }
            return oReturn;

        }

        /// <summary>
        /// Returns an empty DataSet holding one table, INPUT_MAIN, with PROCESS_ID as its primary
        /// key plus the PARENT_CORR_ID, CORR_ID and GROUP_CORR_ID columns that DeLinkCorrespondence
        /// reads.
        /// </summary>
        public DataSet GetSchemaDelinkCorrespondence()
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataSet odsInput = null;
            DataTable oInputTab = null;
            // There is no catch block, so any exception reaches the caller, while the finally
            // block still writes the END diagnosis.
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                CTools oCTools = new CTools(ref moBaton);
                oInputTab = new DataTable();
                odsInput = new DataSet();

                oInputTab.TableName = "INPUT_MAIN";
                oCTools.AddInputDataColumn(ref oInputTab, "PROCESS_ID", CEnumerator.DBManager.DataTypes.LONG, true, true);
                oCTools.AddInputDataColumn(ref oInputTab, "PARENT_CORR_ID", CEnumerator.DBManager.DataTypes.LONG, false);
                oCTools.AddInputDataColumn(ref oInputTab, "CORR_ID", CEnumerator.DBManager.DataTypes.LONG, false);
                oCTools.AddInputDataColumn(ref oInputTab, "GROUP_CORR_ID", CEnumerator.DBManager.DataTypes.LONG, true, false);
                
                odsInput.Tables.Add(oInputTab);
                // With PROCESS_ID as the primary key, adding two rows with the same PROCESS_ID
                // raises a constraint exception.
                odsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostic = null;
                oInputTab = null;
            }
            return odsInput;
        }
    }
}
