/*
 * Three validators for document operations on the CDocument partial class, each taking an input
 * DataSet and reporting problems through moBaton.Messages. ValidateRevise reads the requested
 * IDOC_ID from INPUT_MAIN and checks the input shape, approval status and master data. It can add
 * dependent child documents, then runs per-document checks over one combined table, writing each
 * failure as an Errors row into the caller's PROCESS_DETAILS table. ValidateDataAddAssoDocument
 * and ValidateDataRevoke only check table and column shape through CTools.ValidateInputDataTable,
 * gathering messages in a local list that is appended in finally. All three bracket their work
 * with StartFunction/EndFunction diagnostics and turn any exception into a ValidateDataSetProcess
 * message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region "private methods"

        #region "Validate"
        #region "ValidateRevise"
        /// <summary>
        /// Returns true only when every collected document passes every check. Input, approval,
        /// master-data or reference-detail failures return false at once. Per-document failures
        /// only clear bValidated and the loop goes on, so one call records every failure of every
        /// document.
        /// </summary>
        private bool ValidateRevise(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CDBManager oDBManager = null;
            CSecurity oSecurity = null;
            CEnumerator.SecurityAccess iSecurityAccess = CEnumerator.SecurityAccess.NoAccess;
            CEnumerator.Document.DocumentType iDocType = CEnumerator.Document.DocumentType.Normal;
            CEnumerator.Document.Status iStatus = 0;
            DataSet oDs1 = null;
            DataSet oDsMain = null;
            DataSet oDs2 = null;
            DataSet oDsValidate = null;
            DataSet oDsRefDetails = null;
            DataTable dtDependedChilds = null;
            DataTable dtMainData = null;
            DataTable dtExternalRefDetails = null;
            DataRow[] drDependChilds = null;
            DataRow drSrc = null;
            List<string> masterData = null;
            List<string> strParams = null;
            string sSQL = string.Empty;
            string sDocNo = string.Empty;
            string sOperation = string.Empty;
            string sCheckedOutUser = string.Empty;
            // The -1 starting values mean "not supplied in the input". The revision-series checks
            // in the loop branch on them: the explicit check needs iInternalRevNo >= 0 and
            // iRevisionID > 0, and the derived check needs both to still be -1.
            int iIDocID = -1;
            int iRevisionID = -1;
            int iRefernceCount = 0;
            int iNextInternalRevNo = 0;
            int iInternalRevNo = -1;
            int iStatusTmp = 0;
            int iRevisionRequired = 0;
            bool bReturn = false;
            bool bValidated = true;
            bool bRevisionAccess = false;
            bool isSkipEditSecurity = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);

                oTools = new CTools(ref moBaton);
                // Only row 0 of INPUT_MAIN is read, and its IDOC_ID must parse as an int. A DBNull
                // IDOC_ID becomes "" through ToString, so TryParse fails and InvalidInputData is
                // reported before any database call.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iIDocID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.InvalidInputData, null, (int)CEnumerator.MessageType.Error));
                    return bReturn;
                }

                oSecurity = new CSecurity(ref moBaton);

                // When the data-shape check does not return Success, false is returned here
                // without adding a message of its own.
                if (ValidateDataRevise(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return bReturn;
                }

                // oDsValidate gathers every document to check in the loop: dependent children are
                // added with PARENT 0 and the requested document's master rows with PARENT 1. The
                // columns match the fields the master query is filtered to, plus PARENT.
                oDsValidate = new DataSet();
                dtMainData = new DataTable();
                dtMainData.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref dtMainData, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref dtMainData, "DOC_STATUS", CEnumerator.DBManager.DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref dtMainData, "DOC_TYPE", CEnumerator.DBManager.DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref dtMainData, "DOC_NO", CEnumerator.DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref dtMainData, "REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref dtMainData, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref dtMainData, "PARENT", CEnumerator.DBManager.DataTypes.Integer, true);
                oDsValidate.Tables.Add(dtMainData);

                // A blank REV_NO_INDEX leaves iInternalRevNo at -1. A non-numeric value such as
                // "2a" makes TryParse set it to 0, not -1, which then counts as supplied.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"].ToString(), out iInternalRevNo);
                }

                // The same rule applies to REV_SERIES_ID: blank keeps -1, and unparsable text
                // gives 0, which still fails the "> 0" test of the explicit series check.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevisionID);
                }

                // CAN_REVISE_CHECKEDOUT_DOC = "1" sets isSkipEditSecurity, and that flag only
                // suppresses the checked-out check in the loop. The Columns.Contains test keeps
                // inputs that lack the column from throwing.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CAN_REVISE_CHECKEDOUT_DOC") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_REVISE_CHECKEDOUT_DOC"].ToString().Equals("1"))
                {
                    isSkipEditSecurity = true;
                }

                // SKIP_EDIT_SECURITY = "1" sets bRevisionAccess, which skips only the
                // Checkout/Revise security choice in the loop. CanUserDoThisOperation and the
                // BreakDependency check still run.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"].ToString().Equals("1"))
                {
                    bRevisionAccess = true;
                }

                var oWorkflow = new CWorkflow(ref moBaton);
                // The approval gate fails only when all three hold: the document has an external
                // RTG link, it requires an approval status code, and none is available. Because &&
                // short-circuits, the later two calls run only when the earlier ones return true.
                if (oWorkflow.IsExternalLink(iIDocID, CEnumerator.Objects.RTG) && ApprovalStatusCodeRequired(iIDocID, CEnumerator.Objects.Document) && !ApprovalStatusCodeAvaliable(iIDocID, CEnumerator.Objects.Document))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.InvalidApprovalStatus, null, (int)CEnumerator.MessageType.Error));
                    return bReturn;
                }

                masterData = new List<string>();
                masterData.Add(iIDocID.ToString());
                // The master query is keyed by the requested IDOC_ID and narrowed by FilterFields
                // to the columns that oDsValidate expects. An empty result reports
                // DocumentNotFound and returns false before anything is merged.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQL.SelMasterData, masterData);
                sSQL = CSQLManager.FilterFields(sSQL, "DOC_STATUS,DOC_TYPE,DOC_NO,REV_NO_INDEX,REV_SERIES_ID,IDOC_ID");
                oDs1 = new DataSet();
                oDBManager = new CDBManager(ref moBaton);
                oDs1 = oDBManager.GetData(sSQL,false);
                if (oDs1 == null || oDs1.Tables.Count < 1 || oDs1.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.DocumentNotFound, null, (int)CEnumerator.MessageType.Error));
                    return bReturn;
                }

                // Revise dependent child
                if (NeedConsiderDependedChilds(iIDocID))
                {
                    // Get ref/related documents
                    if (GetExternalRefDetails(iIDocID, ref oDsRefDetails) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.ErrorWhileGetExternalRefDetails, null, (int)CEnumerator.MessageType.Error));
                        return bReturn;
                    }

                    // Sorting by IDOC_ID and copying through DefaultView.ToTable gives a separate
                    // table in ascending order. The IS_DEPENDENT edits below therefore change only
                    // this copy, not oDsRefDetails. The order matters because clearing a row's
                    // flag can change the outcome for rows visited after it.
                    oDsRefDetails.Tables[0].DefaultView.Sort = "IDOC_ID ASC";
                    dtExternalRefDetails = new DataTable();
                    dtExternalRefDetails = oDsRefDetails.Tables[0].DefaultView.ToTable();

                    for (int k = 0; k < dtExternalRefDetails.Rows.Count; k++)
                    {
                        // Only rows flagged IS_DEPENDENT "1" are candidates, so rows already
                        // cleared earlier in this loop are skipped.
                        if (dtExternalRefDetails.Rows[k]["IS_DEPENDENT"].ToString().Equals("1"))
                        {
                            // Finds the rows whose X_IDOC_ID equals this row's IDOC_ID.
                            drDependChilds = dtExternalRefDetails.Select("X_IDOC_ID = " + dtExternalRefDetails.Rows[k]["IDOC_ID"]);

                            // A candidate is dropped when some row has its IDOC_ID as X_IDOC_ID
                            // and its own X_IDOC_ID row is not dependent. Example: A(IDOC_ID 10,
                            // X_IDOC_ID 20, dependent) and B(20, X 10, not dependent). For A, B
                            // matches X_IDOC_ID = 10, and IDOC_ID = 20 AND IS_DEPENDENT = 1 finds
                            // nothing, so A is cleared. If B were also dependent, both would be
                            // added.
                            if (drDependChilds != null && drDependChilds.Length != 0 && dtExternalRefDetails.Select("IDOC_ID = " + dtExternalRefDetails.Rows[k]["X_IDOC_ID"] + " AND IS_DEPENDENT = 1").Length == 0)
                            {
                                dtExternalRefDetails.Rows[k]["IS_DEPENDENT"] = 0;
                            }
                            else
                            {
                                // The child row is copied column by column with PARENT 0, which
                                // keeps it out of the revision-series checks in the loop. All
                                // other per-document checks still apply to it.
                                drSrc = oDsValidate.Tables[0].NewRow();
                                drSrc["IDOC_ID"] = dtExternalRefDetails.Rows[k]["IDOC_ID"];
                                drSrc["PARENT"] = 0;
                                drSrc["DOC_STATUS"] = dtExternalRefDetails.Rows[k]["DOC_STATUS"];
                                drSrc["DOC_TYPE"] = dtExternalRefDetails.Rows[k]["DOC_TYPE"];
                                drSrc["DOC_NO"] = dtExternalRefDetails.Rows[k]["DOC_NO"];
                                drSrc["REV_NO_INDEX"] = dtExternalRefDetails.Rows[k]["REV_NO_INDEX"];
                                drSrc["REV_SERIES_ID"] = dtExternalRefDetails.Rows[k]["REV_SERIES_ID"];
                                oDsValidate.Tables["INPUT_MAIN"].Rows.Add(drSrc);
                                oDsValidate.AcceptChanges();
                            }
                        }
                    }
                }

                // Revise dependent child END

                oDs1.Tables[0].Columns.Add("PARENT", typeof(int), "1");
                // Before this merge, the master rows get PARENT as an expression column fixed at
                // 1. Merge matches columns by name, so the query rows land in INPUT_MAIN marked as
                // the requested document, after any child rows.
                oDsValidate.Tables["INPUT_MAIN"].Merge(oDs1.Tables[0]);

                // PROCESS_DETAILS is created in the caller's own DataSet when absent. This ensures
                // every FillProcessDetails call below has a table, and the caller can read the
                // per-document errors after this returns.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    dtDependedChilds = new DataTable();
                    dtDependedChilds.TableName = "PROCESS_DETAILS";
                    dtDependedChilds = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(dtDependedChilds);
                }

                sOperation = "Revise Documents";
                // Each row is checked independently with the same sequence. A failing check writes
                // an Errors row for that document into PROCESS_DETAILS but does not skip the
                // remaining checks, so one document can produce several rows.
                for (int i = 0; i < oDsValidate.Tables["INPUT_MAIN"].Rows.Count; i++)
                {
                    // iIDocID is overwritten per row, so after the first row it no longer holds
                    // the requested document. A failed parse leaves 0.
                    int.TryParse(oDsValidate.Tables["INPUT_MAIN"].Rows[i]["IDOC_ID"].ToString(), out iIDocID);
                    sDocNo = oDsValidate.Tables["INPUT_MAIN"].Rows[i]["DOC_NO"].ToString();
                    int.TryParse(oDsValidate.Tables["INPUT_MAIN"].Rows[i]["DOC_STATUS"].ToString(), out iStatusTmp);
                    // Enum.TryParse accepts any numeric string, even one with no named member. A
                    // status of 99 therefore simply matches none of the
                    // Released/ReleasedForUseByOther comparisons. iStatusTmp is reused for
                    // DOC_TYPE next.
                    Enum.TryParse(iStatusTmp.ToString(), out iStatus);
                    int.TryParse(oDsValidate.Tables["INPUT_MAIN"].Rows[i]["DOC_TYPE"].ToString(), out iStatusTmp);
                    Enum.TryParse(iStatusTmp.ToString(), out iDocType);

                    // The process-detail text is whatever message is last in moBaton.Messages at
                    // this point; no message is added here.
                    if (!CanUserDoThisOperation(iIDocID, moBaton.msLoginName,CEnumerator.Document.Operations.Revise))
                    {
                        bValidated = false;
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iIDocID, sOperation, CEnumerator.Objects.Document, iIDocID, sDocNo, CEnumerator.ReturnCode.Errors, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                    }

                    oDsMain = new DataSet();
                    // Reset per row so one document's REVISION_REQUIRED never carries over to the
                    // next. It stays 0 when CheckoutPrerequisites fails or returns no rows.
                    iRevisionRequired = 0;
                    if (CheckoutPrerequisites(iIDocID, ref oDsMain) == CEnumerator.ReturnCode.Success && oDsMain!=null && oDsMain.Tables.Count>0 && oDsMain.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsMain.Tables[0].Rows[0]["REVISION_REQUIRED"].ToString(), out iRevisionRequired);
                    }

                    // Right checked: REVISION_REQUIRED 1 gives Checkout. Otherwise Released status
                    // gives Revise, and any other status gives Checkout. A Released document with
                    // REVISION_REQUIRED 1 is therefore checked for Checkout, not Revise.
                    if (!bRevisionAccess)
                    {
                        if (iRevisionRequired == 1)
                        {
                            iSecurityAccess = oSecurity.CheckSecurity(CEnumerator.Objects.Document, iIDocID, CEnumerator.Document.Security.Checkout, moBaton.msLoginName, false);
                        }
                        else if (iStatus == CEnumerator.Document.Status.Released)
                        {
                            iSecurityAccess = oSecurity.CheckSecurity(CEnumerator.Objects.Document, iIDocID, CEnumerator.Document.Security.Revise, moBaton.msLoginName, false);
                        }
                        else
                        {
                            iSecurityAccess = oSecurity.CheckSecurity(CEnumerator.Objects.Document, iIDocID, CEnumerator.Document.Security.Checkout, moBaton.msLoginName, false);
                        }

                        // Anything other than Allow fails the document. The error text is again
                        // the last message present in moBaton.Messages.
                        if (iSecurityAccess != CEnumerator.SecurityAccess.Allow)
                        {
                            bValidated = false;
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iIDocID, sOperation, CEnumerator.Objects.Document, iIDocID, sDocNo, CEnumerator.ReturnCode.Errors, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        }
                    }

                    // Is Document Exists
                    if (!IsDocumentExists(iIDocID))
                    {
                        bValidated = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.DocumentNotFound, null, (int)CEnumerator.MessageType.Error));
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iIDocID, sOperation, CEnumerator.Objects.Document, iIDocID, sDocNo, CEnumerator.ReturnCode.Errors, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                    }
                    // Check-out access for Checked-out user
                    if (!isSkipEditSecurity && IsDocCheckedOut(iIDocID, ref sCheckedOutUser))
                    {
                        bValidated = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.DocumentIsInCheckedOutState, null, (int)CEnumerator.MessageType.Error));
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iIDocID, sOperation, CEnumerator.Objects.Document, iIDocID, sDocNo, CEnumerator.ReturnCode.Errors, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                    }
                    // CheckDraft Validations.
                    if (iDocType == CEnumerator.Document.DocumentType.Draft)
                    {
                        // Draft documents always fail. The general StatusOfTheDocument text is
                        // passed as the parameter of the ActionRestrictedWithGivenStatus message,
                        // and masterData is reused to carry it.
                        bValidated = false;
                        masterData = new List<string>();
                        masterData.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.General, (int)CEnumerator.General.Messages.StatusOfTheDocument, null, (int)CEnumerator.MessageType.Error));
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.ActionRestrictedWithGivenStatus, masterData, (int)CEnumerator.MessageType.Error));
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iIDocID, sOperation, CEnumerator.Objects.Document, iIDocID, sDocNo, CEnumerator.ReturnCode.Errors, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                    }

                    // Dependency Related Validations
                    if (iStatus == CEnumerator.Document.Status.ReleasedForUseByOther)
                    {
                        // This runs even when SKIP_EDIT_SECURITY was set, so ReleasedForUseByOther
                        // documents always need the BreakDependency right.
                        iSecurityAccess = oSecurity.CheckSecurity(CEnumerator.Objects.Document, iIDocID, CEnumerator.Document.Security.BreakDependency, moBaton.msLoginName, false);
                        if (iSecurityAccess != CEnumerator.SecurityAccess.Allow)
                        {
                            bValidated = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.BreakDependencyAccessDenied, null, (int)CEnumerator.MessageType.Error));
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iIDocID, sOperation, CEnumerator.Objects.Document, iIDocID, sDocNo, CEnumerator.ReturnCode.Errors, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        }
                    }

                    // Latest Revision Validations
                    if (oDsValidate.Tables["INPUT_MAIN"].Rows[i]["PARENT"].ToString().Equals("1") && iInternalRevNo >= 0 && iRevisionID > 0)
                    {
                        oDs2 = new DataSet();
                        CSQLManager.MakeParm(ref oDs2, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Integer, (iInternalRevNo).ToString(),
                            CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDs2, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer,(iRevisionID).ToString(),
                            CEnumerator.DBManager.DBOperators.Equals);
                        iRefernceCount = oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "EXTERNAL_REV_NO", oDs2);
                        if (iRefernceCount < 1)
                        {
                            bValidated = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.UnableToReviseRevisionSeried, null, (int)CEnumerator.MessageType.Error));
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iIDocID, sOperation, CEnumerator.Objects.Document, iIDocID, sDocNo, CEnumerator.ReturnCode.Errors, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        }
                    }

                    // Latest document Validations
                    if (oDsValidate.Tables["INPUT_MAIN"].Rows[i]["PARENT"].ToString().Equals("1"))
                    {
                        // Derived check when the input gave neither value: the next internal
                        // number comes from the document's own row. Example: REV_NO_INDEX 4 in
                        // series 12 looks for INTERNAL_REV_NO 5 in series 12, and no match fails
                        // with RevisionDoNotExists. iRevisionID keeps the row's series afterwards.
                        if (iInternalRevNo == -1 && iRevisionID == -1)
                        {
                            int.TryParse(oDsValidate.Tables["INPUT_MAIN"].Rows[i]["REV_NO_INDEX"].ToString(), out iNextInternalRevNo);
                            iNextInternalRevNo++;
                            int.TryParse(oDsValidate.Tables["INPUT_MAIN"].Rows[i]["REV_SERIES_ID"].ToString(), out iRevisionID);
                            oDs2 = new DataSet();
                            CSQLManager.MakeParm(ref oDs2, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Integer, (iNextInternalRevNo).ToString(),
                                CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oDs2, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, (iRevisionID).ToString(),
                                CEnumerator.DBManager.DBOperators.Equals);
                            iRefernceCount = oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "EXTERNAL_REV_NO", oDs2);
                            if (iRefernceCount < 1)
                            {
                                bValidated = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.RevisionDoNotExists, null, (int)CEnumerator.MessageType.Error));
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], iIDocID, sOperation, CEnumerator.Objects.Document, iIDocID, sDocNo, CEnumerator.ReturnCode.Errors, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                            }
                        }
                    }
                }

                // bReturn turns true only here, so an exception anywhere above leaves the result
                // false.
                if (bValidated)
                {
                    bReturn = true;
                }
                
            }
            catch (Exception oExp)
            {
                // The exception text is passed as the message parameter; per-document rows already
                // written to PROCESS_DETAILS remain in the caller's DataSet.
                strParams = new List<string>();
                strParams.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.General.Messages.ValidateDataSetProcess, strParams, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                // finally also runs on every early return, so each StartFunction diagnosis is
                // paired with EndFunction.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);

                oTools = null;
                oDs2 = null;
                oDiagnostics = null;
                oDBManager = null;
                oSecurity = null;
                masterData = null;
                dtExternalRefDetails = null;
                dtDependedChilds = null;
                dtMainData = null;
                drSrc = null;
                drDependChilds = null;
                oDsValidate = null;
                oDsMain = null;
                oDsRefDetails = null;
                oDs1 = null;
                strParams = null;
            }

            return bReturn;
        }
        #endregion

        #region "ValidateAddAssoDocument"
        /// <summary>
        /// Checks four input tables, each with its own mandatory column list and, for two of them,
        /// an allowed list, through CTools.ValidateInputDataTable. All four calls run even after a
        /// failure, so messages for every table are collected. Success needs all four to pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataAddAssoDocument(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Errors;
            string sAllowedColumns = string.Empty;
            string sTableName = string.Empty;
            string sMandatoryColumns = string.Empty;
            List<CMessage> oMessages = null;
            List<string> masterData = null;
            bool bDocumentExists = false;
            bool bInputFileOriginValid = false;
            bool bAnnotCommentValid = false;
            bool bAssoDocValid = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);

                var oDBManager = new CTools(ref moBaton);

                oMessages = new List<CMessage>();

                if (oDsInput != null)
                {
                    // Fewer than three tables is rejected with the General-module
                    // InvalidInputData. A null DataSet instead gets the Document-module message at
                    // the else branch.
                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.General, (int)CEnumerator.General.Messages.InvalidInputData, null, (int)CEnumerator.MessageType.Error));
                        return iReturn;
                    }

                    var oTools = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sMandatoryColumns = "PROCESS_ID,MAIN_DOC_ID,MAIN_DOC_REV_NO,MAIN_DOC_VER_NO";
                    sAllowedColumns = "PROCESS_ID,MAIN_DOC_ID,MAIN_DOC_REV_NO";
                    // The result of the INPUT_MAIN check is stored in bDocumentExists. Messages
                    // from each call accumulate in oMessages rather than going straight to
                    // moBaton.
                    bDocumentExists = oTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref oMessages, ref oDsInput, sTableName, sMandatoryColumns, sAllowedColumns);

                    sTableName = "INPUT_DOC_ATTACHMENTS";
                    sMandatoryColumns = "PROCESS_ID,ASSO_TYPE,FILE_ID,FILE_NAME,TEMP_FILE_URL,SOURCE_LOCATION,DESCRIPTION,ASSO_PURPOSE,RUN_ID,ROUTING_ID,ROUTING_SUB_ID,AUTO_ATTACH,ASSOCIATION_SUB_TYPE,SHARE_TYPE";
                    sAllowedColumns = "PROCESS_ID,ASSO_TYPE";
                    bAssoDocValid = oTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref oMessages, ref oDsInput, sTableName, sMandatoryColumns, sAllowedColumns);

                    sTableName = "INPUT_DOC_ANNOT_COMMENTS";
                    sMandatoryColumns = "PROCESS_ID,FILE_NAME,COMMENT_TEXT,TITLE";
                    // The annotation-comment table is checked with mandatory columns only; null is
                    // passed for the allowed list.
                    bAnnotCommentValid = oTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref oMessages, ref oDsInput, sTableName, sMandatoryColumns, null);

                    sTableName = "INPUT_FILE_ORIGIN_ADD";
                    sMandatoryColumns = "PROCESS_ID,TEMP_FILE_URL,ORIGIN_ID";

                    if (oDsInput.Tables.Contains("INPUT_FILE_ORIGIN_ADD") && oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"] != null && oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Count > 0)
                    {
                        sAllowedColumns = "PROCESS_ID,TEMP_FILE_URL,ORIGIN_ID";
                    }
                    else
                    {
                        sAllowedColumns = string.Empty;
                    }
                    bInputFileOriginValid = oTools.ValidateInputDataTable(CEnumerator.Modules.Document, ref oMessages, ref oDsInput, sTableName, sMandatoryColumns, null);

                    // Any single false result leaves iReturn at Errors, while all collected
                    // messages are still reported.
                    if (bDocumentExists && bAssoDocValid && bAnnotCommentValid && bInputFileOriginValid)
                    {
                        iReturn = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.InvalidInputData, null, (int)CEnumerator.MessageType.Error));
                }
            }
            catch (Exception oExp)
            {
                masterData = new List<string>();
                masterData.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.General.Messages.ValidateDataSetProcess, masterData, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                // Table messages are appended in finally, after any exception message added in
                // catch. The exception text therefore comes first in moBaton.Messages.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);

                masterData = null;
                oMessages = null;
                oDiagnostics = null;
            }

            return iReturn;
        }
        #endregion
        
        #region "ValidateRevoke"
        /// <summary>
        /// Checks that INPUT_MAIN has PROCESS_ID, IDOC_ID and REVOKE_COMMENTS, with PROCESS_ID and
        /// IDOC_ID as the allowed list, and returns Success only when that check passes. A null
        /// DataSet and a DataSet with no tables get different InvalidInputData messages, from the
        /// Document and General modules.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRevoke(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Errors;
            string sAllowedColumns = string.Empty;
            string sTableName = string.Empty;
            string sMandatoryColumns = string.Empty;
            List<CMessage> oMessages = null;
            List<string> masterData = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartFunction);

                if (oDsInput != null)
                {
                    // oMessages exists only for non-null input; the null test in finally covers
                    // the null-input path, where nothing is appended.
                    oMessages = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.General, (int)CEnumerator.General.Messages.InvalidInputData, null, (int)CEnumerator.MessageType.Error));
                        return iReturn;
                    }

                    var oDBManager = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sMandatoryColumns = "PROCESS_ID,IDOC_ID,REVOKE_COMMENTS";
                    sAllowedColumns = "PROCESS_ID,IDOC_ID";

                    // Messages raised by ValidateInputDataTable are held in oMessages and reach
                    // moBaton only in finally, on both the success and failure paths.
                    if (oDBManager.ValidateInputDataTable(CEnumerator.Modules.Document, ref oMessages, ref oDsInput, sTableName, sMandatoryColumns, sAllowedColumns))
                    {
                        iReturn = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.InvalidInputData, null, (int)CEnumerator.MessageType.Error));
                }
            }
            catch (Exception oExp)
            {
                masterData = new List<string>();
                masterData.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.General.Messages.ValidateDataSetProcess, masterData, (int)CEnumerator.MessageType.Error));
            }
            finally
            {
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);

                masterData = null;
                oMessages = null;
                oDiagnostics = null;
            }

            return iReturn;
        }
        #endregion
        #endregion
        #endregion
    }
}
