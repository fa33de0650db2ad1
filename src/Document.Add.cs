/*
 * Links a parent document record to a cross-referenced (link) document record, or stores the link
 * under file names when the records cannot be resolved yet. AddXrefFiles reads the first
 * INPUT_MAIN row and resolves the link file and then the parent file, each by id when one is given
 * and otherwise by name and order. With both resolved, it executes a batch that writes link and
 * link-version rows and logs the operation; otherwise it writes a DOC_INFO_LINKS_PRESERV row.
 * ManagePreservedFileLinking reads stored link rows for a file name and replays each one through
 * AddXrefFiles as a one-row input. The last two methods build and check the input shape for
 * deleting an association, and every method reports problems as messages on the shared moBaton.
 */
using System;
using System.Collections.Generic;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Document;
using DBManager = Wrench_Shared.CEnumerator.DBManager;
using Modules = Wrench_Shared.CEnumerator.Modules;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns Success only when the statement batch executes successfully. Every early exit
        /// returns Failed; most add a critical message, while a failed ValidateAddXrefFiles check
        /// returns without adding one here.
        /// </summary>
        public CEnumerator.ReturnCode AddXrefFiles(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failed;
            System.Data.DataSet oDsGenInfo = null;
            System.Data.DataSet oDsParentInfo = null;
            System.Data.DataSet oDsLinkInfo = null;
            List<string> oFilterV = null;
            List<string> oSQLStatements = null;
            List<string> oErrorParams = null;
            string strSQL = string.Empty;
            string strLinkFileName = string.Empty;
            string strFileLocation = string.Empty;
            string strOriginalFileName = string.Empty;
            string strLinkOriginalFileName = string.Empty;
            int iOrderId = 0;
            int iIDocId = -1;
            int iIntRevNo = 0;
            int iXIDocId = -1;
            int iXIntRevNo = 0;
            int iFileId = 0;
            int iParentId = 0;
            int iVersionNo = 0;
            int iXVersionNo = 0;
            // Starts true and turns false only when a by-name lookup finds no row. It then chooses
            // between building the link rows and preserving the link by names.
            bool bFound = true;
            // Set only by the branch that builds link rows; it gates the log entry after
            // execution.
            bool isNew = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterRoutine);

                //ensure sufficient parameters were supplied
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MODULE_DOCUMENT, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed);

                    return enReturn;
                }

                // This runs only after INPUT_MAIN is known to exist with at least one row, so the
                // validator never sees a missing table.
                if (ValidateAddXrefFiles(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return enReturn;
                }

                /* new records can be added */
                oDBMgr = new CDBManager(ref moBaton);

                //get the document info
                strLinkFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"].ToString();
                // Only row 0 of INPUT_MAIN is read, here and below, and any further rows are
                // ignored. TryParse yields 0 for blank or non-numeric text. For example, an empty
                // ORDER_ID leaves iOrderId at 0, and that later selects "-2" as the order filter.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId);
                strOriginalFileName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_NAME"].ToString();
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_FILE_ID"].ToString(), out iParentId);

                // Defaults to the name given in the input. It is replaced by the stored
                // ORIGINAL_F_NAME once a link row is found.
                strLinkOriginalFileName = strLinkFileName;

                // A positive FILE_ID must match a row (query 74), or the call fails with message
                // 258. Without an id the lookup goes by name and order (query 75), and a miss only
                // clears bFound.
                if (iFileId > 0)
                {
                    oFilterV = new List<string>();
                    oFilterV.Add(iFileId.ToString());
                    strSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.MODULE_DOCUMENT, 74, oFilterV), "IDOC_ID,INT_REV_NO,VERSION_NO,ORIGINAL_F_NAME");
                    oDsLinkInfo = new System.Data.DataSet();
                    oDsLinkInfo = oDBMgr.GetData(strSQL);

                    if (oDsLinkInfo == null || oDsLinkInfo.Tables.Count < 1 || oDsLinkInfo.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MODULE_DOCUMENT, 258, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed);

                        return enReturn;
                    }

                    // The stored original name replaces the input name, so later filters and the
                    // log use the database spelling.
                    strLinkOriginalFileName = oDsLinkInfo.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                }
                else
                {
                    oFilterV = new List<string>();
                    oFilterV.Add(strLinkFileName);

                    // When no positive order id is given, "-2" is used as the order value. The
                    // same substitution appears in every filter list and parameter below, so all
                    // statements in a call agree on the order value.
                    if (iOrderId > 0)
                    {
                        oFilterV.Add(iOrderId.ToString());
                    }
                    else
                    {
                        oFilterV.Add("-2");
                    }

                    strSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.MODULE_DOCUMENT, 75, oFilterV), "IDOC_ID,INT_REV_NO,VERSION_NO,ORIGINAL_F_NAME");
                    oDsLinkInfo = new System.Data.DataSet();
                    oDsLinkInfo = oDBMgr.GetData(strSQL);

                    if (oDsLinkInfo == null || oDsLinkInfo.Tables.Count < 1 || oDsLinkInfo.Tables[0].Rows.Count < 1)
                    {
                        bFound = false;
                    }
                }

                // The parent is looked up only when the link record was found. If the link lookup
                // missed, the parent name stays as given in the input.
                if (bFound)
                {
                    // The parent lookup follows the same rules as the link lookup: a positive id
                    // must match a row or the call fails, while a by-name miss just clears bFound.
                    if (iParentId > 0)
                    {
                        oFilterV = new List<string>();
                        oFilterV.Add(iParentId.ToString());
                        strSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.MODULE_DOCUMENT, 74, oFilterV), "IDOC_ID,INT_REV_NO,VERSION_NO,ORIGINAL_F_NAME");
                        oDsParentInfo = new System.Data.DataSet();
                        oDsParentInfo = oDBMgr.GetData(strSQL);

                        if (oDsParentInfo == null || oDsParentInfo.Tables.Count < 1 || oDsParentInfo.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MODULE_DOCUMENT, 258, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed);

                            return enReturn;
                        }

                        strOriginalFileName = oDsParentInfo.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                    }
                    else
                    {
                        oFilterV = new List<string>();
                        oFilterV.Add(strOriginalFileName);

                        if (iOrderId > 0)
                        {
                            oFilterV.Add(iOrderId.ToString());
                        }
                        else
                        {
                            oFilterV.Add("-2");
                        }

                        // ORIGINAL_F_NAME is not among the selected fields, so in this branch
                        // strOriginalFileName keeps the input PARENT_FILE_NAME.
                        strSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.MODULE_DOCUMENT, 75, oFilterV), "IDOC_ID,INT_REV_NO,VERSION_NO");
                        oDsParentInfo = new System.Data.DataSet();
                        oDsParentInfo = oDBMgr.GetData(strSQL);

                        if (oDsParentInfo == null || oDsParentInfo.Tables.Count < 1 || oDsParentInfo.Tables[0].Rows.Count < 1)
                        {
                            bFound = false;
                        }

                    }
                }

                // Reaching this point means both oDsParentInfo and oDsLinkInfo hold at least one
                // row, so indexing row 0 is safe.
                if (bFound)
                {
                    // Names without an X prefix belong to the parent and names with the X prefix
                    // belong to the link. A failed parse gives 0, not the -1 initial value. For
                    // example, an empty IDOC_ID sets iIDocId to 0.
                    int.TryParse(oDsParentInfo.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iIDocId);
                    int.TryParse(oDsParentInfo.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                    int.TryParse(oDsLinkInfo.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iXIDocId);
                    int.TryParse(oDsLinkInfo.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iXIntRevNo);
                    int.TryParse(oDsParentInfo.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                    int.TryParse(oDsLinkInfo.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iXVersionNo);

                    // Query 2030 takes its four values in this order: parent document id and
                    // revision, then link document id and revision.
                    oFilterV = new List<string>();
                    oFilterV.Add(iIDocId.ToString());
                    oFilterV.Add(iIntRevNo.ToString());
                    oFilterV.Add(iXIDocId.ToString());
                    oFilterV.Add(iXIntRevNo.ToString());

                    // Statements are collected in this order and handed to ExecuteSQL together
                    // after both branches finish.
                    oSQLStatements = new List<string>();

                    oSQLStatements.Add(CSQLManager.GetSQL(Modules.MODULE_DOCUMENT, 2030, oFilterV));

                    // Both link queries select ORIGINAL_F_NAME, so this read also covers the
                    // by-name path, where the name was not refreshed earlier.
                    strLinkOriginalFileName = oDsLinkInfo.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();

                    oDsGenInfo = new System.Data.DataSet();

                    // QUANTITY is passed as STRING and MATERIAL as TEXT, straight from the input
                    // row. Parent and link ids and revisions come from the records found above.
                    CSQLManager.MakeParm(ref oDsGenInfo, "IDOC_ID", DBManager.DataTypes.NUMERIC, iIDocId.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "INT_REV_NO", DBManager.DataTypes.NUMERIC, iIntRevNo.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "X_IDOC_ID", DBManager.DataTypes.NUMERIC, iXIDocId.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "X_INT_REV_NO", DBManager.DataTypes.NUMERIC, iXIntRevNo.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "QUANTITY", DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["QUANTITY"].ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "MATERIAL", DBManager.DataTypes.TEXT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MATERIAL"].ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "LINK_FILE_LOCATION", DBManager.DataTypes.TEXT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_LOCATION"].ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "RESET_XREF_PATH", DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESET_XREF_PATH"].ToString(), DBManager.DBOperators.EQUALS);

                    oSQLStatements.Add(CSQLManager.GetSQL("DOC_INFO_LINKS", oDsGenInfo));

                    // A new DataSet starts each parameter group, because MakeParm adds to the
                    // DataSet it is given by reference. Reusing the old one would carry the
                    // previous group's parameters into the next statement.
                    oDsGenInfo = new System.Data.DataSet();

                    CSQLManager.MakeParm(ref oDsGenInfo, "IDOC_ID", DBManager.DataTypes.NUMERIC, iIDocId.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "INT_REV_NO", DBManager.DataTypes.NUMERIC, iIntRevNo.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "VERSION_NO", DBManager.DataTypes.NUMERIC, iVersionNo.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "X_IDOC_ID", DBManager.DataTypes.NUMERIC, iXIDocId.ToString(), DBManager.DBOperators.EQUALS);

                    // The version statement is added only when no DOC_INFO_LINKS_VERSIONS row
                    // matches this parent id, revision, version and link id. The count does not
                    // filter on link revision or link version, so a row for any revision of the
                    // same link document blocks the addition.
                    if (oDBMgr.GetRowCount("DOC_INFO_LINKS_VERSIONS", "IDOC_ID", oDsGenInfo) == 0)
                    {
                        oDsGenInfo = new System.Data.DataSet();

                        CSQLManager.MakeParm(ref oDsGenInfo, "IDOC_ID", DBManager.DataTypes.NUMERIC, iIDocId.ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDsGenInfo, "INT_REV_NO", DBManager.DataTypes.NUMERIC, iIntRevNo.ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDsGenInfo, "VERSION_NO", DBManager.DataTypes.NUMERIC, iVersionNo.ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDsGenInfo, "X_IDOC_ID", DBManager.DataTypes.NUMERIC, iXIDocId.ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDsGenInfo, "X_INT_REV_NO", DBManager.DataTypes.NUMERIC, iXIntRevNo.ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDsGenInfo, "X_VERSION_NO", DBManager.DataTypes.NUMERIC, iXVersionNo.ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDsGenInfo, "LINK_FILE_LOCATION", DBManager.DataTypes.TEXT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_LOCATION"].ToString(), DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDsGenInfo, "RESET_XREF_PATH", DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESET_XREF_PATH"].ToString(), DBManager.DBOperators.EQUALS);

                        oSQLStatements.Add(CSQLManager.GetSQL("DOC_INFO_LINKS_VERSIONS", oDsGenInfo));
                    }

                    // Query 2029 receives the parent name, the link name and the order value, in
                    // that order. The preserving branch below builds the same list.
                    oFilterV = new List<string>();
                    oFilterV.Add(strOriginalFileName);
                    oFilterV.Add(strLinkOriginalFileName);

                    if (iOrderId > 0)
                    {
                        oFilterV.Add(iOrderId.ToString());
                    }
                    else
                    {
                        oFilterV.Add("-2");
                    }

                    oSQLStatements.Add(CSQLManager.GetSQL(Modules.MODULE_DOCUMENT, 2029, oFilterV));

                    isNew = true;
                }
                else
                {
                    // In this branch strOriginalFileName is always the input PARENT_FILE_NAME,
                    // because a by-id parent lookup either succeeds or returns early. The link
                    // name is the stored name only when the link was resolved by id.
                    oFilterV = new List<string>();
                    oFilterV.Add(strOriginalFileName);
                    oFilterV.Add(strLinkOriginalFileName);

                    if (iOrderId > 0)
                    {
                        oFilterV.Add(iOrderId.ToString());
                    }
                    else
                    {
                        oFilterV.Add("-2");
                    }

                    // The list is created here because only the found branch had created it
                    // before.
                    oSQLStatements = new List<string>();
                    oSQLStatements.Add(CSQLManager.GetSQL(Modules.MODULE_DOCUMENT, 2029, oFilterV));

                    oDsGenInfo = new System.Data.DataSet();
                    // The new record's ID comes from GetNextId while the parameters are built,
                    // before the batch runs.
                    CSQLManager.MakeParm(ref oDsGenInfo, "ID", DBManager.DataTypes.NUMERIC, GetNextId(Identifiers.ID_DOC_INFO_LINKS_PRESERVED).ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "PARENT_FILE_NAME", DBManager.DataTypes.TEXT, strOriginalFileName, DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "LINK_FILE_NAME", DBManager.DataTypes.TEXT, strLinkOriginalFileName, DBManager.DBOperators.EQUALS);

                    if (iOrderId > 0)
                    {
                        CSQLManager.MakeParm(ref oDsGenInfo, "ORDER_ID", DBManager.DataTypes.NUMERIC, iOrderId.ToString(), DBManager.DBOperators.EQUALS);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref oDsGenInfo, "ORDER_ID", DBManager.DataTypes.NUMERIC, "-2", DBManager.DBOperators.EQUALS);
                    }

                    CSQLManager.MakeParm(ref oDsGenInfo, "QUANTITY", DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["QUANTITY"].ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "MATERIAL", DBManager.DataTypes.TEXT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MATERIAL"].ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "LINK_FILE_LOCATION", DBManager.DataTypes.TEXT, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_LOCATION"].ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDsGenInfo, "RESET_XREF_PATH", DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESET_XREF_PATH"].ToString(), DBManager.DBOperators.EQUALS);

                    oSQLStatements.Add(CSQLManager.GetSQL("DOC_INFO_LINKS_PRESERV", oDsGenInfo));

                    isNew = false;
                }

                // Both branches add at least one statement, so this condition holds whenever
                // control reaches it.
                if (oSQLStatements.Count > 0)
                {
                    // The success code covers only the batch. A failed ExecuteSQL leaves the
                    // return value as Failed, and the log entry below is then skipped.
                    if (oDBMgr.ExecuteSQL(oSQLStatements) == CEnumerator.ReturnCode.Success)
                    {
                        enReturn = CEnumerator.ReturnCode.Success;
                    }

                    if (isNew && enReturn == CEnumerator.ReturnCode.Success)
                    {
                        // The log entry is keyed to the parent document's id, revision and
                        // version. The quoted name is the link's original file name.
                        LogOperation(Operations.Xref_Linking, iIDocId, -1, iIntRevNo, iVersionNo, "Xref " + "'" + strLinkOriginalFileName + "'" + " has been added.");
                    }
                }

                return enReturn;
            }
            catch (Exception oE)
            {
                // If the exception comes after a successful batch, for example from LogOperation,
                // enReturn is already Success and is returned as Success along with the critical
                // message.
                oErrorParams = new List<string>();
                oErrorParams.Add(oE.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MODULE_DOCUMENT, 1, oErrorParams, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed);

                return enReturn;

            }
            finally
            {
                // The exit diagnostic runs on every return path, including the early ones and the
                // exception path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitRoutine);
                oDiag = null;
                oDBMgr = null;
                oDsGenInfo = null;
                oDsParentInfo = null;
                oDsLinkInfo = null;
                oErrorParams = null;
                oFilterV = null;
                oSQLStatements = null;
            }
        }
        /// <summary>
        /// Replays stored links whose PARENT_FILE_NAME-side name equals sFileName, under the order
        /// of the document with iFileId. It returns NoData when nothing is stored and Success once
        /// every row has been passed on, whatever each replay returned.
        /// </summary>
        public CEnumerator.ReturnCode ManagePreservedFileLinking(string sFileName, int iFileId)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failed;
            System.Data.DataSet oDsAddXrefFiles = null;
            System.Data.DataSet oDsInfo = null;
            System.Data.DataSet oDsAssoInfo = null;
            System.Data.DataRow oDr = null;
            List<string> oFilterV = null;
            List<string> oErrorParams = null;
            string strSQL = string.Empty;
            // -2 marks "no order", the same value AddXrefFiles substitutes for a non-positive
            // order id.
            int iOrderId = -2;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterRoutine);


                // A null sFileName throws here, and the catch block turns that into the generic
                // error message with a Failed result.
                if (sFileName.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MODULE_DOCUMENT, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed);

                    return enReturn;
                }

                oDBMgr = new CDBManager(ref moBaton);

                // The FILE_ID parameter selects the DOC_INFO row whose ORDER_ID is read into
                // iOrderId.
                CSQLManager.MakeParm(ref oDsInfo, "FILE_ID", DBManager.DataTypes.NUMERIC, iFileId.ToString(), DBManager.DBOperators.EQUALS);

                if (oDBMgr.GetFieldValue("DOC_INFO", "ORDER_ID", ref iOrderId, oDsInfo) == CEnumerator.ReturnCode.Failed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MODULE_DOCUMENT, 258, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed);

                    return enReturn;
                }

                // Orders of 0 or below become -2, so the filter below matches links that were
                // preserved without an order.
                if (iOrderId < 1)
                {
                    iOrderId = -2;
                }

                oFilterV = new List<string>();
                oFilterV.Add(sFileName);
                oFilterV.Add(iOrderId.ToString());

                // Query 76 filters on the file name and order. Only the columns needed to rebuild
                // an AddXrefFiles input row are kept.
                strSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.MODULE_DOCUMENT, 76, oFilterV), "PARENT_FILE_ID,LINK_FILE_ID,LINK_FILE_LOCATION,ORDER_ID,QUANTITY,MATERIAL,RESET_XREF_PATH");
                oDsAssoInfo = new System.Data.DataSet();
                oDsAssoInfo = oDBMgr.GetData(strSQL);

                // An empty result returns NoData rather than Failed, and no message is added.
                if (oDsAssoInfo == null || oDsAssoInfo.Tables.Count < 1 || oDsAssoInfo.Tables[0].Rows.Count < 1)
                {
                    enReturn = CEnumerator.ReturnCode.NoData;

                    return enReturn;
                }

                // The input schema is built once and reused for every row.
                oDsAddXrefFiles = GetSchemaAddXrefFiles();
                for (int iCount = 0; iCount < oDsAssoInfo.Tables[0].Rows.Count; iCount++)
                {
                    // The table is emptied on each pass because AddXrefFiles reads only row 0.
                    // Without this, every call would replay the first stored link.
                    oDsAddXrefFiles.Tables["INPUT_MAIN"].Rows.Clear();

                    oDr = oDsAddXrefFiles.Tables["INPUT_MAIN"].NewRow();

                    // PROCESS_ID is 1-based per stored row, e.g. 1, 2, 3 for three rows.
                    oDr["PROCESS_ID"] = iCount + 1;
                    // FILE_NAME and PARENT_FILE_NAME are not set. The replay therefore relies on
                    // the stored LINK_FILE_ID and PARENT_FILE_ID being positive so that
                    // AddXrefFiles resolves both records by id.
                    oDr["FILE_ID"] = oDsAssoInfo.Tables[0].Rows[iCount]["LINK_FILE_ID"];
                    oDr["FILE_LOCATION"] = oDsAssoInfo.Tables[0].Rows[iCount]["LINK_FILE_LOCATION"];
                    oDr["ORDER_ID"] = oDsAssoInfo.Tables[0].Rows[iCount]["ORDER_ID"];
                    oDr["PARENT_FILE_ID"] = oDsAssoInfo.Tables[0].Rows[iCount]["PARENT_FILE_ID"];
                    oDr["QUANTITY"] = oDsAssoInfo.Tables[0].Rows[iCount]["QUANTITY"];
                    oDr["MATERIAL"] = oDsAssoInfo.Tables[0].Rows[iCount]["MATERIAL"];
                    oDr["RESET_XREF_PATH"] = oDsAssoInfo.Tables[0].Rows[iCount]["RESET_XREF_PATH"];

                    oDsAddXrefFiles.Tables["INPUT_MAIN"].Rows.Add(oDr);
                    oDsAddXrefFiles.AcceptChanges();

                    // The return code is ignored, so a failed replay shows only through the
                    // messages it adds to moBaton. The loop goes on to the next row.
                    AddXrefFiles(oDsAddXrefFiles);
                }

                enReturn = CEnumerator.ReturnCode.Success;

                return enReturn;
            }
            catch (Exception oE)
            {
                oErrorParams = new List<string>();
                oErrorParams.Add(oE.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MODULE_DOCUMENT, 1, oErrorParams, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed);

                return enReturn;

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitRoutine);
                oDiag = null;
                oDBMgr = null;
                oDsAddXrefFiles = null;
                oDsAssoInfo = null;
                oDr = null;
                oErrorParams = null;
                oFilterV = null;
            }
        }

        /// <summary>
        /// Builds the empty input DataSet for deleting an association: one INPUT_MAIN table with
        /// PROCESS_ID and ASSO_ID, keyed on PROCESS_ID.
        /// </summary>
        public System.Data.DataSet GetSchemaDeleteAssoDocument()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            System.Data.DataSet oRet = null;
            System.Data.DataTable oTable = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterRoutine);

                CTools oTls = new CTools(ref moBaton);

                oTable = new System.Data.DataTable();
                oRet = new System.Data.DataSet();

                oTable.TableName = "INPUT_MAIN";
                oTls.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMERIC, true, true);
                oTls.AddInputDataColumn(ref oTable, "ASSO_ID", CEnumerator.DBManager.DataTypes.NUMERIC, false, false);

                oRet.Tables.Add(oTable);
                // With PROCESS_ID as the primary key, adding a second row with an existing
                // PROCESS_ID throws a ConstraintException.
                oRet.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { oRet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                // There is no catch block, so any exception reaches the caller after the exit
                // diagnostic has run.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitRoutine);
                oDiag = null;
                oTable = null;
            }
            return oRet;
        }
        
        /// <summary>
        /// Returns Success only when ValidateInputDataTable accepts INPUT_MAIN. A null DataSet or
        /// any exception leaves the result Failed.
        /// </summary>
        public CEnumerator.ReturnCode ValidateDataDeleteAssoDocument(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode enRetVal = CEnumerator.ReturnCode.Failed;
            string strTableName = string.Empty;
            string strCheckColumnList = string.Empty;
            string strMandatoryColumnList = string.Empty;
            List<Wrench_Shared.CMessage> oLocalMsgs = null;
            List<string> oErrorParams = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterRoutine);

                if (oDsInput != null)
                {
                    oLocalMsgs = new List<Wrench_Shared.CMessage>();

                    // A DataSet with no tables adds a message but does not stop the method. The
                    // table validation still runs and decides the result.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MODULE_DOCUMENT, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed);
                    }

                    CTools oTls = new CTools(ref moBaton);

                    strTableName = "INPUT_MAIN";
                    strCheckColumnList = " PROCESS_ID,ASSO_ID";
                    strMandatoryColumnList = "PROCESS_ID,ASSO_ID";

                    // The validator writes its messages into oLocalMsgs, not into moBaton
                    // directly.
                    if (oTls.ValidateInputDataTable(Modules.MODULE_DOCUMENT, ref oLocalMsgs, ref oDsInput, strTableName, strCheckColumnList, strMandatoryColumnList))
                    {
                        enRetVal = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MODULE_DOCUMENT, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed);
                }
            }
            catch (Exception oE)
            {
                oErrorParams = new List<string>();
                oErrorParams.Add(oE.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MODULE_DOCUMENT, 1, oErrorParams, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.Failed);
            }
            finally
            {
                // Local messages are moved to moBaton here, so they are kept even when an
                // exception cut validation short.
                if (oLocalMsgs != null && oLocalMsgs.Count > 0)
                {
                    moBaton.Messages.AddRange(oLocalMsgs);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitRoutine);
                oDiag = null;
                oLocalMsgs = null;
                oErrorParams = null;
            }

            return enRetVal;
        }
    }
}
