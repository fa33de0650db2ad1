/*
 * Lays out an input table of document revisions, then decides for each row whether the named user
 * may reach that document and gathers its transmittal details. The schema method builds the
 * INPUT_MAIN table that callers fill. GetAccessibleDocumentTransmittalList reads each row, turns
 * blank cells into -1 or empty strings, and passes the values to IsDocumentAccessible. That helper
 * tries a chain of checks (external document type, an origin-restriction setting, two per-user
 * count queries) and, unless it returns early, runs a transmittal detail query whose rows come
 * back through a ref table. The caller writes 1 or 0 into IS_ACCESSIBLE and collects the detail
 * rows in a TRANSMITTAL_DETAILS table of the same DataSet, while moBaton is handed to every helper
 * and collects failure messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using PelvaNix;

namespace PelvaNix
{
    public partial class CTransmittal
    {

        /// <summary>
        /// Builds the empty input DataSet that a caller fills before calling
        /// GetAccessibleDocumentTransmittalList, which reads these column names by name, so
        /// renaming one here breaks that method. IDOC_ID becomes the primary key, so adding a
        /// second row with the same document id throws. IS_ACCESSIBLE is filled in by the
        /// processing method.
        /// </summary>
        public DataSet GetSchemaAccessibleDocumentTransmittalList()
        {
            CDiagnostics oTrace = new CDiagnostics(ref moBaton);
            DataSet oDs = null;
            DataTable oDt = null;

            try
            {
                oTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                CTools oTools = new CTools(ref moBaton);

                oDt = new DataTable();
                oDs = new DataSet();

                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "IDOC_ID", DBManager.DataTypes.Numeric, false, false);
                oTools.AddInputDataColumn(ref oDt, "INT_REV_NO", DBManager.DataTypes.Numeric, true, false);
                oTools.AddInputDataColumn(ref oDt, "USER_REV_NO_VALUE", DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "VERSION_NO", DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "LOGIN_NAME", DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "CONSIDER_USER_ORIGIN", DBManager.DataTypes.Numeric, true, false);
                oTools.AddInputDataColumn(ref oDt, "TRANS_TYPE", DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "IS_ACCESSIBLE", DBManager.DataTypes.Numeric, true, false);

                oDs.Tables.Add(oDt);
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["IDOC_ID"] };
            }
            finally
            {
                // There is no catch, so a failure while adding columns propagates to the caller
                // after the exit trace is written.
                oTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit); oTrace = null;
                oDt = null;
            }
            return oDs;
        }
        /// <summary>
        /// Processes every INPUT_MAIN row in place, setting IS_ACCESSIBLE and adding the document's
        /// transmittal detail rows to TRANSMITTAL_DETAILS in the same DataSet. Returns SUCCESSFUL
        /// once the loop and AcceptChanges finish, including when there are no rows. Any exception
        /// stops the loop, logs a failure to moBaton.Messages and returns FAILED, and rows already
        /// processed keep their uncommitted changes.
        /// </summary>
        public CEnumerator.ReturnCode GetAccessibleDocumentTransmittalList(ref DataSet oDsInput)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILED;
            DataTable oDtDocDetails = null;
            List<string> lstParams = new List<string>(); ;

            int iDocID = -1;
            int iIntRevNo = -1;
            string sRevNo = string.Empty;
            int iVerNo = -1;
            bool bConsiderUserOrigin = false;
            string sTransType = string.Empty;
            string sLoginName = string.Empty;
            CDiagnostics oTrace = new CDiagnostics(ref moBaton);

            try
            {
                oTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // The row count comes from the first table while cells are read from INPUT_MAIN by
                // name, so INPUT_MAIN is expected to be the first table, as the schema method
                // arranges.
                if (oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables[0].Rows.Count > 0)
                {
                    //** Iterate through Main Table.
                    for (int iRow = 0; iRow < oDsInput.Tables[0].Rows.Count; iRow++)
                    {
                        // int.TryParse writes 0 when the cell is DBNull or not numeric, so such a
                        // row is checked as document id 0.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["IDOC_ID"].ToString(), out iDocID);
                        // A blank or DBNull cell becomes -1, which IsDocumentAccessible treats as
                        // no exact revision filter; a non-numeric value instead parses to 0 and
                        // filters on revision 0.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["INT_REV_NO"] != System.DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["INT_REV_NO"].ToString().Length > 0)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["INT_REV_NO"].ToString(), out iIntRevNo);
                        }
                        else
                        {
                            iIntRevNo = -1;
                        }

                        if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["USER_REV_NO_VALUE"] != System.DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["USER_REV_NO_VALUE"].ToString().Length > 0)
                        {
                            sRevNo = oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["USER_REV_NO_VALUE"].ToString();
                        }
                        else
                        {
                            sRevNo = string.Empty;
                        }

                        // VERSION_NO is a string column parsed to int. For example, "3" gives 3
                        // and an exact filter, a blank cell gives -1 and no exact filter, and "A"
                        // gives 0 and a filter on version 0.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["VERSION_NO"] != System.DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["VERSION_NO"].ToString().Length > 0)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["VERSION_NO"].ToString(), out iVerNo);
                        }
                        else
                        {
                            iVerNo = -1;
                        }

                        if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["LOGIN_NAME"] != System.DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["LOGIN_NAME"].ToString().Length > 0)
                        {
                            sLoginName = oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["LOGIN_NAME"].ToString();
                        }
                        else
                        {
                            sLoginName = "";
                        }

                        // Only a stored value of 1 turns the user-origin checks on, while 0, 2 or
                        // a blank cell leave them off. A value that Convert.ToInt32 cannot read
                        // throws and ends the whole call as FAILED.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["CONSIDER_USER_ORIGIN"] != System.DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["CONSIDER_USER_ORIGIN"].ToString().Length > 0)
                        {
                            bConsiderUserOrigin = (Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["CONSIDER_USER_ORIGIN"])) == 1 ? true : false;
                        }
                        else
                        {
                            bConsiderUserOrigin = false;
                        }

                        if (oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["TRANS_TYPE"] != System.DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["TRANS_TYPE"].ToString().Length > 0)
                        {
                            sTransType = oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["TRANS_TYPE"].ToString();
                        }
                        else
                        {
                            sTransType = "";
                        }

                        
                        // A fresh table is made for each row, since the previous one may now
                        // belong to oDsInput. If IsDocumentAccessible returns early or fails
                        // before replacing it, this empty table is what gets added or merged.
                        oDtDocDetails = new DataTable();
                        if ((IsDocumentAccessible(iDocID, iIntRevNo, sRevNo, iVerNo, sLoginName, bConsiderUserOrigin, sTransType, ref oDtDocDetails)))
                        {
                            oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["IS_ACCESSIBLE"] = 1;
                        }
                        else
                        {
                            oDsInput.Tables["INPUT_MAIN"].Rows[iRow]["IS_ACCESSIBLE"] = 0;
                        }

                        // The first row's detail table is renamed and attached directly, and later
                        // rows' details merge into it. Merge adds any columns the existing table
                        // lacks, so an empty first table still ends up with the later columns.
                        if (!oDsInput.Tables.Contains("TRANSMITTAL_DETAILS"))
                        {
                            oDtDocDetails.TableName = "TRANSMITTAL_DETAILS";
                            oDsInput.Tables.Add(oDtDocDetails);
                        }
                        else
                        {
                            oDsInput.Tables["TRANSMITTAL_DETAILS"].Merge(oDtDocDetails);
                        }
                    }
                }
                // Commits row states, so the IS_ACCESSIBLE edits and merged detail rows show as
                // unchanged to the caller.
                oDsInput.AcceptChanges();

                eReturnCode = CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception oEx)
            {
                lstParams = new List<string>();
                lstParams.Add(oEx.Message);
                // The exception text becomes the parameter of message 1 of the CTransmittal module
                // and is logged as a Failure, and eReturnCode stays FAILED.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTransmittal, 1, lstParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure);
            }
            finally
            {
                oTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit); oTrace = null;
                lstParams = null;
            }

            return eReturnCode;
        }
        /// <summary>
        /// Tries checks in order, stopping at the first that grants access, then fills oDtTransDet
        /// with matching transmittal detail rows. The user-based checks run only when
        /// bConsiderUserOrigin is set; with it off, only an External document type makes the result
        /// true. The detail query runs whether or not access was granted, except after the early
        /// return on the origin-restriction setting.
        /// </summary>
        private bool IsDocumentAccessible(int iDocID, int iIntRevNo, string sRevNo, int iVerNo, string sLoginName, bool bConsiderUserOrigin, string sTransType, ref DataTable oDtTransDet)
        {
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet oDsGen = null;
            DataSet oDsSecond = null;
            List<string> lstParams = new List<string>();
            List<string> lstInMaps = null;
            string sSql = string.Empty;
            List<string> lstSql = new List<string>();


            CDiagnostics oTrace = new CDiagnostics(ref moBaton);

            int iDocCreator = -1, iCount = -1, iRestrictOriginWiseDocAccess = -1;
            bool bAccessible = false;

            try
            {
                oTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                CDocument oDocument = new CDocument(ref moBaton);
                oTools = new CTools(ref moBaton);

                bAccessible = false;

                // bAccessible was just set to false, so this first check always runs: it reads the
                // document's DOC_TYPE and grants access when it equals DocumentType.External.
                if (!(bAccessible))
                {
                    lstInMaps = new List<string>();
                    sSql = string.Empty;

                    lstInMaps.Add((iDocID).ToString());
                    sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CDocument, 1, lstInMaps), "DOC_TYPE");

                    oDsGen = new DataSet();
                    oDsGen = oDBManager.GetData(sSql, false);
                    if (oDsGen != null && oDsGen.Tables.Count > 0)
                    {
                        if (oDsGen.Tables[0].Rows.Count > 0)
                        {
                            if (oDsGen.Tables[0].Rows[0]["DOC_TYPE"].ToString().Length > 0)
                            {
                                // A missing row or an empty DOC_TYPE leaves iDocCreator at -1,
                                // which does not match External.
                                int.TryParse(oDsGen.Tables[0].Rows[0]["DOC_TYPE"].ToString(), out iDocCreator);

                                if (iDocCreator == (int)CEnumerator.DocumentType.External)
                                {
                                    bAccessible = true;
                                }
                            }
                        }
                    }
                }
                if (!(bAccessible) && bConsiderUserOrigin)
                {
                    // A setting of 0 grants access at once. The return skips the remaining checks
                    // and the detail query, so oDtTransDet keeps the table the caller passed,
                    // while the finally block still runs.
                    oDBManager.GetFieldValue<int>("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iRestrictOriginWiseDocAccess, null);

                    if (iRestrictOriginWiseDocAccess == 0)
                    {
                        bAccessible = true;
                        return bAccessible;
                    }
                }

                // Grants access only when the CNT column of the first row is exactly 1, so a count
                // of 0 or 2 does not. The login name goes through CompileSQL before it is placed
                // into the SQL.
                if (!(bAccessible) && bConsiderUserOrigin && sLoginName.Length > 0)
                {
                    lstInMaps = new List<string>();
                    sSql = string.Empty;

                    lstInMaps.Add(oTools.CompileSQL(sLoginName));
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.CAdmin, 64, lstInMaps);   // CHECK_VW_ACCESS

                    if (sSql.Length > 0)
                    {
                        oDsGen = new DataSet();
                        oDsGen = oDBManager.GetData(sSql, false);
                        // iCount is reset to 0 only when SQL was produced. If GetSQL returns an
                        // empty string, no query runs and iCount keeps its earlier value, which
                        // fails the == 1 test here.
                        iCount = 0;

                        if (oDsGen != null && oDsGen.Tables.Count > 0 && oDsGen.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsGen.Tables[0].Rows[0]["CNT"].ToString(), out iCount);
                        }
                    }

                    if (iCount == 1)
                    {
                        bAccessible = true;
                    }
                }

                // Uses the same count test as above, but this query takes both the login name and
                // the document id.
                if (!(bAccessible) && bConsiderUserOrigin && sLoginName.Length > 0)
                {
                    lstInMaps = new List<string>();
                    sSql = string.Empty;

                    lstInMaps.Add(oTools.CompileSQL(sLoginName));
                    lstInMaps.Add((iDocID).ToString());
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.CDocument, 211, lstInMaps);   // LIS_DOC_VAULT_ACCESS.

                    if (sSql.Length > 0)
                    {
                        oDsGen = new DataSet();
                        oDsGen = oDBManager.GetData(sSql, false);
                        iCount = 0;

                        if (oDsGen != null && oDsGen.Tables.Count > 0 && oDsGen.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsGen.Tables[0].Rows[0]["CNT"].ToString(), out iCount);
                        }
                    }

                    if (iCount == 1)
                    {
                        bAccessible = true;
                    }
                }

                // Parameters are appended by position: the document id, then an operator and
                // operand pair for internal revision, user revision, version, login name and
                // transmittal type, so this order must match the SQL template. For example,
                // iIntRevNo 2 adds "=" and "2", while -1 adds ">=" and "0", matching any
                // non-negative revision.
                lstSql = new List<string>();
                lstInMaps = new List<string>();
                lstInMaps.Add((iDocID).ToString());

                if (iIntRevNo > -1)
                {
                    lstInMaps.Add("=");
                    lstInMaps.Add((iIntRevNo).ToString());
                }
                else
                {
                    lstInMaps.Add(">=");
                    lstInMaps.Add("0");
                }

                if (sRevNo.Length > 0)
                {
                    lstInMaps.Add("=");
                    lstInMaps.Add(oTools.CompileSQL(sRevNo));
                }
                else
                {
                    // String filters follow one pattern: a non-empty value gives "=" with its
                    // CompileSQL result, and an empty one gives "<>" with an empty operand.
                    lstInMaps.Add("<>");
                    lstInMaps.Add("");
                }

                if (iVerNo > -1)
                {
                    lstInMaps.Add("=");
                    lstInMaps.Add((iVerNo).ToString());
                }
                else
                {
                    lstInMaps.Add(">=");
                    lstInMaps.Add("0");
                }

                if (sLoginName.Length > 0)
                {
                    lstInMaps.Add("=");
                    lstInMaps.Add(oTools.CompileSQL(sLoginName));
                }
                else
                {
                    lstInMaps.Add("<>");
                    lstInMaps.Add("");
                }

                if (sTransType.Length > 0)
                {
                    lstInMaps.Add("=");
                    lstInMaps.Add(oTools.CompileSQL(sTransType));
                }
                else
                {
                    lstInMaps.Add("<>");
                    lstInMaps.Add("");
                }

                // With user origin considered, template 58 receives the eleven entries built
                // above. Otherwise one more empty entry is appended and template 57 receives
                // twelve.
                if (bConsiderUserOrigin == true)
                {
                    lstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.CTransmittal, 58, lstInMaps));    // ACC_TRANS_DET_BY_USER
                }
                else
                {
                    lstInMaps.Add("");
                    lstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.CTransmittal, 57, lstInMaps));   // GET_TRANS_DET_4_DOC
                }

                oDsSecond = new DataSet();
                // GetData receives a list of statements here rather than the single strings used
                // above, and only the first result table is read.
                oDsSecond = oDBManager.GetData(lstSql, false);

                oDtTransDet = new DataTable();

                if (oDsSecond != null && oDsSecond.Tables.Count > 0)
                {
                    // Clone copies only the schema, giving a table that oDsSecond does not own. A
                    // DataTable can belong to only one DataSet, so the caller could not add
                    // oDsSecond.Tables[0] itself to its own DataSet. When no table comes back,
                    // oDtTransDet stays an empty table with no columns.
                    oDtTransDet = oDsSecond.Tables[0].Clone();
                    if (oDsSecond.Tables[0].Rows.Count > 0)
                    {
                        oDtTransDet.Merge(oDsSecond.Tables[0]);
                    }
                }

                return bAccessible;
            }
            catch (Exception oEx)
            {
                lstParams = new List<string>();
                lstParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTransmittal, 1, lstParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Failure);
                // Returns whatever bAccessible held when the exception occurred, so a failure in
                // the detail query after a grant still reports the document as accessible.
                // oDtTransDet may then be the empty table created above or the one the caller
                // passed.
                return bAccessible;
            }
            finally
            {
                oTrace.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit); oTrace = null;
                oDsGen = null;
                oDsSecond = null;
                oDBManager = null;
                lstParams = null;
                lstInMaps = null;
                oTools = null;
                lstSql = null;
            }
        }//End of function IsDocumentAccessible.
    }
}
