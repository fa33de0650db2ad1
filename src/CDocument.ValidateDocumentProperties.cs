/*
 * Validates the properties of a document before it is saved, reading its values from row 0 of
 * INPUT_MAIN and, for attachments, from correspondence and distribution-option tables in the same
 * DataSet. ValidateDocumentProperties runs a long series of checks: genealogy key, order, area and
 * system, document and sheet numbers, revisions, sheet size, lifecycle status, origin, and for
 * attachments the correspondence fields, recipients, links and distribution-option files. Most
 * lookups go through one CDBManager as row counts, field reads or CSQLManager query templates. A
 * failing check adds a message to moBaton.Messages and sets Fail, and most checks carry on, so one
 * call can report many problems. EscapeSqlLiteral prepares user text that is placed into those
 * templates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;


namespace PelvaNix
{
	public partial class CDocument
	{
        /// <summary>
        /// The document-level checks read only row 0 of INPUT_MAIN, some of them through Tables[0].
        /// Most checks continue after a failure; the exceptions are the two configuration lookups
        /// in the Web-correspondence branch, which return at once, and the distribution-option
        /// loops, which stop at their first bad row. The result is Success only when no check set
        /// Fail and no exception reached the catch block.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDocumentProperties(DataSet oDsInput, bool CanManageOldRevision = false)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CMail oMailMgmt = new CMail(ref moBaton);
            DataSet oDsReturn = null;
            DataSet oDsTemp = null;
            DataSet oDsTempA = null;
            DataSet oDsTempC = null;
            DataSet oDsTempB = null;
            DataSet oDsToRecipients = null;
            DataSet oDsCcRecipients = null;
            CTools oTool = new CTools(ref moBaton);

            string sDocNo = string.Empty;
            string sSheetNo = string.Empty;
            string sLcsCode = string.Empty;
            
            List<string> lstParameter = null;
            List<Wrench_DataContract.Utilities.SQL> lstSQL = null;
            List<int> listTypes = null;
            List<int> listGroupTypes = null;
            List<int> listRecipientModes = null;

            string sSql = string.Empty;
            string sTBRBY = string.Empty;
            string sRNBY = string.Empty;
            string sRecipientsDotted = string.Empty;
            string sRecipientTypes = string.Empty;
            string sDoccrrespType = string.Empty;
            string sOrgCode = string.Empty;
            // Several flags limit a loop to one message of a kind: bFlag1UserTypeError,
            // bFlag2GroupTypeError, bFlag2UserNotInGroup, bFlag3UserNotInGroup,
            // bFlag4UserNotInGroup and bFlag5InvalidEmail. The first failing row adds the message
            // and sets the flag, and later failing rows add nothing, although eReturnCode is
            // already Fail.
            bool bFlag1UserTypeError = false;
            bool bFlag2GroupTypeError = false;
            // bFlag1NotInGroup is set when the document-number query finds a match. It then keeps
            // the sheet-level checks from adding a second message about the same document.
            bool bFlag1NotInGroup = false;
            bool bFlag2UserNotInGroup = false;
            bool bFlag3UserNotInGroup = false;
            bool bFlag4UserNotInGroup = false;
            bool bFlag5InvalidEmail = false;
            int iFeatures = -1;
            // iCnt is scratch space shared by several checks: it receives the area ID, the system
            // ID, USER_REV_NO_STATUS and later a COUNT column. Its value holds only until the next
            // check writes it.
            int iCnt = -1;
            int iProj = -1;
            int iDocType = -1;
            int iRevSeriesID = -1;
            int iDocumentGenoLibID = -1;
            int iDistributionOptionsDocId = -1;
            int iDistributionOptionsFileId = -1;
            int iDistributionOptionsDocType = -1;
            int iAddDistributionOptionsFileId = -1;
            int iAddDistributionOptionsDocId = -1;
            int iAddDistributionOptionsDocType = -1;
            int iOrderID = -1;
            int iParentDocID = 0;
            int iRevNoIndex = -1;
            int iGenoKey = -1;
            // iPostIDocRevCreation receives the SHOW_REF_DOC_LATEST_VER setting and is read only
            // for Reference rows of the distribution-option add table.
            int iPostIDocRevCreation = -1;
            int iIDocID = -1;
            int iCnt1 = -1;
            int iCnt2 = -1;
            int iCnt3 = -1;
            int iCnt5 = -1;
            int iCnt6 = -1;
            int iCnt7 = -1;
            int iCorrSource = -1;
            int iEnableDrive = -1;
            int iAllowDuplicate = -1;
            int iUsrRevNoIndex = -1;
            int iUsrRevSeriesID = -1;
            // eReturnCode starts as Success and is only ever overwritten with Fail. So the order
            // of the checks below does not matter for the result, only whether any of them failed.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Success;
            // DocTypeFileAndDocID holds (DOC_TYPE, IDOC_ID, FILE_ID) tuples for the
            // distribution-option files already stored for this document's correspondence, minus
            // those the request removes. It is then used to reject an add of a FILE_ID that is
            // still present.
            List<Tuple<int, int, int>> DocTypeFileAndDocID = null;
            List<string> Paramtr = null;
            // COOR receives the document's CORR_ID from DOC_CORRESPONDENCE. The removal-tracking
            // block runs only when it ends up positive, so the starting -1 stands for no
            // correspondence found.
            decimal COOR = -1;
            List<string> LstSql = null;
           
            
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Application);

                // Unlike the later checks, a missing INPUT_MAIN throws. The catch block turns the
                // NucleusException into Fail plus a message that carries its text, and no other
                // check runs.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, 02));
                }

                // int.TryParse writes 0 on failure and so replaces the -1 start values. For
                // example, an empty ORDER_ID cell gives iOrderID 0, which every later iOrderID > 0
                // test treats as no order.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID);

                // IDOC_ID is optional. Without the column, iIDocID is 0, and that 0 is what the
                // document-number, sheet and correspondence queries below receive.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IDOC_ID"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iIDocID);
                }
                else
                {
                    iIDocID = 0;
                }

                // This one CDBManager serves every lookup in the method and is released only in
                // finally.
                oDBManager = new CDBManager(ref moBaton);

                oDsReturn = new DataSet();

                CSQLManager.MakeParm(ref oDsReturn, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsReturn, "OBJECT", CEnumerator.DBManager.DataTypes.Number, 0.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // Both filters must match: GENO_KEY equal to the input key and OBJECT equal to 0.
                // When no such genealogy row exists, the child and PROJ_MANDATORY checks in the
                // else branch are skipped.
                if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsReturn) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 304), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                    eReturnCode = CEnumerator.ReturnCode.Fail;
                }
                else
                {
                    // The filter DataSet is rebuilt before each count, so the count sees only the
                    // conditions of its own check.
                    oDsReturn = new DataSet();

                    CSQLManager.MakeParm(ref oDsReturn, "PARENT_GENO_KEY", CEnumerator.DBManager.DataTypes.Number, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsReturn, "OBJECT", CEnumerator.DBManager.DataTypes.Number, 0.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // Any genealogy row with OBJECT 0 that names this key as PARENT_GENO_KEY fails
                    // the request.
                    if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsReturn) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 306), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                    }

                    lstParameter = new List<string>();
                    lstParameter.Add(iGenoKey.ToString());

                    lstSQL = new List<Wrench_DataContract.Utilities.SQL>();
                    // FilterFields narrows the Genealogy template to the PROJ_MANDATORY and
                    // DOC_ORIGIN_CODE fields, and the genealogy key is its only parameter.
                    lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Genealogy, 06), "PROJ_MANDATORY,DOC_ORIGIN_CODE"), Parameter = lstParameter });
                    oDsTemp = oDBManager.GetData(lstSQL, false);
                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsTemp.Tables[0].Rows[0]["PROJ_MANDATORY"].ToString(), out iProj);
                        // Example: PROJ_MANDATORY 1 with an empty ORDER_ID gives iOrderID 0 and
                        // fails here. With PROJ_MANDATORY 0, the order stays optional.
                        if (iProj == 1 && iOrderID < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 14), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                            eReturnCode = CEnumerator.ReturnCode.Fail;

                        }
                    }
                }

                // With an order, the order must exist, and any area or system ID must belong to
                // it. Without an order, giving either ID is itself an error (see the else branch).
                if (iOrderID > 0)
                {
                    oDsReturn = new DataSet();
                    CSQLManager.MakeParm(ref oDsReturn, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsReturn) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 317), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                    }

                    // The && chain short-circuits: the column must exist, its value must parse,
                    // and the parsed value must be positive before any lookup. The lookup then
                    // passes the raw cell text rather than iCnt.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("AREACODE_ID") && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString(), out iCnt) && iCnt > 0)
                    {
                        oDsReturn = new DataSet();
                        CSQLManager.MakeParm(ref oDsReturn, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsReturn, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetRowCount("ORDER_AREA", "ORD_AREA_ID", oDsReturn) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Order, 54), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                            eReturnCode = CEnumerator.ReturnCode.Fail;
                        }
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SYSTEM_ID") && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString(), out iCnt) && iCnt > 0)
                    {
                        oDsReturn = new DataSet();
                        CSQLManager.MakeParm(ref oDsReturn, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsReturn, "ORD_SYS_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetRowCount("ORDER_SYSTEM", "ORD_SYS_ID", oDsReturn) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Order, 52), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                            eReturnCode = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }
                else
                {
                    // Example: ORDER_ID empty and AREACODE_ID "5" give one Order-module message
                    // here. A SYSTEM_ID of "3" as well adds a second message from the next test.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("AREACODE_ID") && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString(), out iCnt) && iCnt > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Order, 485), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SYSTEM_ID") && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString(), out iCnt) && iCnt > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Order, 483), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                    }
                }

                // Both numbers are trimmed here and these trimmed values are used by every later
                // check. For example, DOC_NO "  A-1 " is checked as "A-1".
                sDocNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Trim();
                sSheetNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Trim();

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString(), out iRevSeriesID);
                // These reads use Tables[0] rather than the INPUT_MAIN name, so they rely on
                // INPUT_MAIN being the first table, as the LCS_CODE and USER_REV_* reads further
                // down also do.
                int.TryParse(oDsInput.Tables[0].Rows[0]["REV_NO_INDEX"].ToString(), out iRevNoIndex);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"].ToString(), out iDocType);

                lstParameter = new List<string>();
                // The document number goes through EscapeSqlLiteral before it is placed in the
                // template, and iIDocID is the second parameter.
                lstParameter.Add(EscapeSqlLiteral(sDocNo));
                lstParameter.Add(iIDocID.ToString());
                oDsTemp = new DataSet();
                oDsTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Document, 317, lstParameter), false);
                // Any row from this query fails the request, with separate messages for
                // attachments and other types. It also sets bFlag1NotInGroup so the sheet block
                // below stays silent about the same document.
                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                {
                    if (iDocType == (int)CEnumerator.Document.DocumentTypes.Attachment)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 415), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                        bFlag1NotInGroup = true;
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 404), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                        bFlag1NotInGroup = true;
                    }
                }

                // The REVISION_STATUS value is parsed into iParentDocID, and that variable is then
                // used as the revision request kind in this block and the sheet block below. An
                // empty or DBNull cell leaves it at 0.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REVISION_STATUS") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVISION_STATUS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVISION_STATUS"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REVISION_STATUS"].ToString(), out iParentDocID);
                    if (iParentDocID == (int)CEnumerator.Document.DocInitiateType.NewRev || iParentDocID == (int)CEnumerator.Document.DocInitiateType.RevPromote)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"] == null || oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Trim().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 498), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                            eReturnCode = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }

                // The sheet-level block runs only when SHEET_NO has text after trimming. It looks
                // up the existing sheet by IDOC_ID, document number and sheet number, and a first
                // row with a non-empty IDOC_ID counts as a match.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Trim().Length != 0)
                {
                    sSheetNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Trim();
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_OF_SHEETS"].ToString(), out iCnt1);

                    lstParameter = new List<string>();
                    lstParameter.Add(iIDocID.ToString());
                    lstParameter.Add(sDocNo);
                    lstParameter.Add(sSheetNo);
                    lstSQL = new List<Wrench_DataContract.Utilities.SQL>();
                    // Unlike the earlier document-number query, sDocNo is passed here without
                    // EscapeSqlLiteral.
                    lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 20), Parameter = lstParameter });
                    oDsTemp = oDBManager.GetData(lstSQL, false);

                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0 && oDsTemp.Tables[0].Rows[0]["IDOC_ID"] != null && oDsTemp.Tables[0].Rows[0]["IDOC_ID"].ToString().Trim().Length != 0)
                    {
                        // For a matched sheet, the message depends on the case. Non-attachments
                        // checked as a new revision or promotion get a revision-value check. Other
                        // non-attachments get a message carrying the stored REV_NO_VALUE and
                        // USER_REV_NO_VALUE. Attachments get their own message.
                        if (iDocType != (int)CEnumerator.Document.DocumentTypes.Attachment)
                        {
                            if (iParentDocID == (int)CEnumerator.Document.DocInitiateType.NewRev || iParentDocID == (int)CEnumerator.Document.DocInitiateType.RevPromote)
                            {
                                if (!bFlag1NotInGroup)
                                {
                                    string sPresentRevNo = string.Empty;
                                    string sNewRevNo = string.Empty;
                                    sPresentRevNo = oDsTemp.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString();
                                    sNewRevNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Trim();
                                    // The stored value is compared untrimmed and the new value
                                    // trimmed, with an ordinal, case-sensitive Equals. Example:
                                    // stored "B", input "B " becomes "B" and fails; input "b"
                                    // passes this test and goes on to the second lookup.
                                    if (sNewRevNo.Equals(sPresentRevNo))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 140), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                        eReturnCode = CEnumerator.ReturnCode.Fail;
                                    }
                                    else
                                    {
                                        // A different value must also not already exist for this
                                        // document and sheet: template 400 is queried with the new
                                        // value, and a non-empty IDOC_ID in its first row gives
                                        // the same message as an unchanged value.
                                        oDsTemp = new DataSet();
                                        lstParameter = new List<string>();
                                        lstSQL = new List<Wrench_DataContract.Utilities.SQL>();

                                        lstParameter.Add(sDocNo);
                                        lstParameter.Add(sSheetNo);
                                        lstParameter.Add(sNewRevNo.ToString());
                                        lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 400), Parameter = lstParameter });
                                        oDsTemp = oDBManager.GetData(lstSQL, false);

                                        if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0 && oDsTemp.Tables[0].Rows[0]["IDOC_ID"] != null && oDsTemp.Tables[0].Rows[0]["IDOC_ID"].ToString().Trim().Length != 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 140), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                            eReturnCode = CEnumerator.ReturnCode.Fail;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A matched sheet that is not being revised is reported with the
                                // stored revision values as message parameters, so the caller can
                                // show what already exists.
                                if (!bFlag1NotInGroup)
                                {
                                    lstParameter = new List<string>();
                                    lstParameter.Add(oDsTemp.Tables[0].Rows[0]["REV_NO_VALUE"].ToString());
                                    lstParameter.Add(oDsTemp.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString());

                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 28, lstParameter), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                    eReturnCode = CEnumerator.ReturnCode.Fail;
                                }
                            }
                        }
                        else
                        {
                            // bFlag1NotInGroup is checked in every branch of this block, so a
                            // document already reported by the document-number check gets no
                            // second message here.
                            if (!bFlag1NotInGroup)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 220), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                            }
                        }
                    }
                    else
                    {
                        // A new revision or promotion needs an existing sheet; with no match, the
                        // same message is used as for a missing SHEET_NO in the earlier revision
                        // check.
                        if (iParentDocID == (int)CEnumerator.Document.DocInitiateType.NewRev || iParentDocID == (int)CEnumerator.Document.DocInitiateType.RevPromote)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 498), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                            eReturnCode = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }

                // SHEET_SIZE is checked only when it has text. A value that does not parse becomes
                // 0, and 0 is then looked up in DOC_SIZE_MSTR like any other size.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"].ToString().Trim().Length != 0 && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"].ToString().Equals(string.Empty))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"].ToString(), out iCnt7);
                    oDsReturn = new DataSet();
                    CSQLManager.MakeParm(ref oDsReturn, "SHT_SIZE", CEnumerator.DBManager.DataTypes.Number, iCnt7.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("DOC_SIZE_MSTR", "SHT_SIZE", oDsReturn) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 318), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                    }
                }

                // The series and index pair must exist in REV_SERIES_DTL_MSTR. The message depends
                // on whether a series was given. Example: empty REV_SERIES_ID gives 0, no row
                // matches, and the no-series message is added.
                int.TryParse(oDsInput.Tables[0].Rows[0]["REV_NO_INDEX"].ToString(), out iRevNoIndex);
                oDsReturn = new DataSet();
                CSQLManager.MakeParm(ref oDsReturn, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Number, iRevSeriesID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsReturn, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Number, iRevNoIndex.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "INTERNAL_REV_NO", oDsReturn) < 1)
                {
                    if (iRevSeriesID > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 44), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 202), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                    }
                    eReturnCode = CEnumerator.ReturnCode.Fail;
                }

                // A lifecycle code is not allowed on attachments. For other types it must exist in
                // LIFECYCLE_STATUS_MASTER, and if that passes and an order is given, the code is
                // checked against the order's own list.
                if (oDsInput.Tables[0].Rows[0]["LCS_CODE"] != DBNull.Value && oDsInput.Tables[0].Rows[0]["LCS_CODE"].ToString().Trim().Length != 0)
                {
                    if (iDocType == (int)CEnumerator.Document.DocumentTypes.Attachment)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 217), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                    }
                    else
                    {
                        sLcsCode = oDsInput.Tables[0].Rows[0]["LCS_CODE"].ToString().Trim();
                        oDsReturn = new DataSet();
                        CSQLManager.MakeParm(ref oDsReturn, "STATUS_CODE", CEnumerator.DBManager.DataTypes.String, sLcsCode, CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetRowCount("LIFECYCLE_STATUS_MASTER", "STATUS_CODE", oDsReturn) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 319), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                            eReturnCode = CEnumerator.ReturnCode.Fail;
                        }
                        else if (iOrderID > 0)
                        {
                            // An order with no ORDER_LCS rows accepts any code from the master
                            // table. Once the order has at least one row, the code must be one of
                            // them. Example: the order lists "A" and "B", and "C" fails.
                            oDsReturn = new DataSet();
                            CSQLManager.MakeParm(ref oDsReturn, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            if (oDBManager.GetRowCount("ORDER_LCS", "ORDER_ID", oDsReturn) > 0)
                            {
                                oDsReturn = new DataSet();
                                CSQLManager.MakeParm(ref oDsReturn, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDsReturn, "STATUS_CODE", CEnumerator.DBManager.DataTypes.String, sLcsCode, CEnumerator.DBManager.DBOperators.Equal);
                                if (oDBManager.GetRowCount("ORDER_LCS", "ORDER_ID", oDsReturn) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 84), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                    eReturnCode = CEnumerator.ReturnCode.Fail;
                                }
                            }
                        }

                    }
                }

                // An empty USER_REV_SERIES_ID parses to 0, which the checks below treat as no user
                // series.
                int.TryParse(oDsInput.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString(), out iUsrRevSeriesID);
                // The length guard keeps iUsrRevNoIndex at -1 for an empty cell; calling TryParse
                // on it would set 0, a valid index. So -1 means no index given, and 0 means index
                // zero.
                if (oDsInput.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString(), out iUsrRevNoIndex);
                }
                int.TryParse(oDsInput.Tables[0].Rows[0]["USER_REV_NO_STATUS"].ToString(), out iCnt);

                // USER_REV_NO_STATUS is parsed into iCnt. Outside the System status, an index of 0
                // or more needs a user series. Example: status not System, index "0", series empty
                // gives 0 and fails here.
                if (iCnt != (int)CEnumerator.Document.RevisionStatus.System && iUsrRevNoIndex >= 0 && iUsrRevSeriesID == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 320), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                    eReturnCode = CEnumerator.ReturnCode.Fail;
                }

                // When a user revision value, series and index are all given, the exact triple
                // must exist as one REV_SERIES_DTL_MSTR row. The else branch handles the same
                // inputs without a value.
                if (oDsInput.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 && iUsrRevSeriesID > 0 && iUsrRevNoIndex >= 0 && iCnt != (int)CEnumerator.Document.RevisionStatus.System)
                {
                    oDsReturn = new DataSet();
                    CSQLManager.MakeParm(ref oDsReturn, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Number, iUsrRevSeriesID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsReturn, "EXTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.String, oDsInput.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsReturn, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Number, iUsrRevNoIndex.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", oDsReturn) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 311), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                    }


                }
                else if (iUsrRevSeriesID > 0 && iUsrRevNoIndex >= 0 && iCnt != (int)CEnumerator.Document.RevisionStatus.System)
                {
                    // Without a value, the series must exist first. Only then is the series and
                    // index pair checked, so an unknown series gives one message rather than two.
                    oDsReturn = new DataSet();
                    CSQLManager.MakeParm(ref oDsReturn, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Number, iUsrRevSeriesID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "REV_SERIES_ID", oDsReturn) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 320), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                    }
                    else
                    {
                        oDsReturn = new DataSet();
                        CSQLManager.MakeParm(ref oDsReturn, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Number, iUsrRevSeriesID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsReturn, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Number, iUsrRevNoIndex.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetRowCount("REV_SERIES_DTL_MSTR", "INTERNAL_REV_NO", oDsReturn) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 311), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                            eReturnCode = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }

                // USER_REV_NO_STATUS is parsed again into iCnt with the same result, since nothing
                // in between writes it. A value and series with no index (-1) fail outside the
                // System status.
                int.TryParse(oDsInput.Tables[0].Rows[0]["USER_REV_NO_STATUS"].ToString(), out iCnt);
                if (oDsInput.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 && iUsrRevSeriesID > 0 && iUsrRevNoIndex == -1 && iCnt != (int)CEnumerator.Document.RevisionStatus.System)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 320), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                    eReturnCode = CEnumerator.ReturnCode.Fail;
                }

                // Unless ALLOW_ADD_DUMMY_DOC_NO for this genealogy reads as 1, a document number
                // is required. iCnt5 starts at -1, so when the field is not written the number is
                // required as well.
                oDsReturn = new DataSet();
                CSQLManager.MakeParm(ref oDsReturn, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                oDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "ALLOW_ADD_DUMMY_DOC_NO", ref iCnt5, oDsReturn);
                if (iCnt5 != 1)
                {
                    if (sDocNo == null || sDocNo.ToString().Trim().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 90), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                    }
                }
                // The sheet number is required in every case, regardless of the dummy-number
                // setting.
                if (sSheetNo == null || sSheetNo.ToString().Trim().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 91), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                    eReturnCode = CEnumerator.ReturnCode.Fail;
                }

                // A DOC_ORIGIN needs a DOC_ORIGIN_TYPE. When both are given, template 113 must
                // return a first row with a non-empty ORIGIN_CODE for the pair.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"].ToString().Trim().Length != 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"].ToString().Trim().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 150), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                    eReturnCode = CEnumerator.ReturnCode.Fail;
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"].ToString().Trim().Length != 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"].ToString().Trim().Length != 0)
                {
                    lstParameter = new List<string>();
                    lstSQL = new List<Wrench_DataContract.Utilities.SQL>();
                    lstParameter.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"].ToString());
                    lstParameter.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"].ToString());
                    lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 113), Parameter = lstParameter });
                    oDsTemp = oDBManager.GetData(lstSQL, false);
                    if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count < 1 || oDsTemp.Tables[0].Rows[0]["ORIGIN_CODE"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 151), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                    }
                }

                // Attachments go through the correspondence checks. Without
                // INPUT_DOC_CORRESPONDENCE rows, the else branch at the end adds a message and
                // fails.
                if (iDocType == (int)CEnumerator.Document.DocumentTypes.Attachment)
                {
                    // INPUT_DOC_CORRESPONDENCE is indexed by name once the DataSet has more than
                    // one table. If it is absent, the lookup throws and the catch block reports
                    // Fail.
                    if (oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0)
                    {
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"] != DBNull.Value && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"].ToString().Trim().Length != 0)
                        {
                            // iCorrSource stays -1 when CORR_SOURCE is empty, so such a record
                            // takes the non-Web checks below.
                            int.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"].ToString(), out iCorrSource);
                        }
                        // Outside the Web source, MAIL_DIRECTION is required and the link and
                        // delink tables may hold at most one row each. Example: two rows in
                        // INPUT_DOC_CORRESPONDENCE_LINK fail here.
                        if (iCorrSource != (int)CEnumerator.Document.CorrespondenceSource.Web)
                        {
                            if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"] != DBNull.Value && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"].ToString().Trim().Length != 0)
                            {
                                int.TryParse(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"].ToString(), out iCnt2);
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 94), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                            }

                            // Each of the link and delink tables is checked only if present, and
                            // either one with more than one row adds the message.
                            if ((oDsInput.Tables.Contains("INPUT_DOC_CORRESPONDENCE_LINK") && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Count > 1) || (oDsInput.Tables.Contains("INPUT_DOC_CORRESPONDENCE_DELINK") && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"].Rows.Count > 1))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 324), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                            }
                        }

                        // A reply-by login and a reply-received login are each checked on their
                        // own. Each must match a USER_MSTR row whose USERDISABLED is 0, so a
                        // disabled account fails like an unknown one.
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["TO_BE_REPLIED_BY"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["TO_BE_REPLIED_BY"].ToString().Trim().Length != 0)
                        {
                            sTBRBY = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["TO_BE_REPLIED_BY"].ToString().Trim();

                            oDsReturn = new DataSet();
                            CSQLManager.MakeParm(ref oDsReturn, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, sTBRBY, CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsReturn, "USERDISABLED", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.Equal);

                            if (oDBManager.GetRowCount("USER_MSTR", "LOGIN_NAME", oDsReturn) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 342), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                            }
                        }
                        
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_RECEIVED_BY"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_RECEIVED_BY"].ToString().Trim().Length != 0)
                        {
                            sRNBY = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_RECEIVED_BY"].ToString().Trim();

                            oDsReturn = new DataSet();
                            CSQLManager.MakeParm(ref oDsReturn, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, sRNBY, CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsReturn, "USERDISABLED", CEnumerator.DBManager.DataTypes.Number, "0", CEnumerator.DBManager.DBOperators.Equal);

                            if (oDBManager.GetRowCount("USER_MSTR", "LOGIN_NAME", oDsReturn) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 343), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                            }
                        }
                        // The Web-source block checks CORRESPONDENCE_RECIPIENTS: mode and
                        // group-type values, duplicate and listed To recipients, group membership,
                        // Cc addresses and the correspondence link set. It ends with the
                        // same-origin rule.
                        if (iCorrSource == (int)CEnumerator.Document.CorrespondenceSource.Web)
                        {
                            if (oDsInput.Tables.Contains("CORRESPONDENCE_RECIPIENTS") && oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count > 0)
                            {
                                listRecipientModes = new List<int>();
                                // Field<int> throws InvalidCastException if RECIPIENTS_MODE is not
                                // an int column or holds DBNull. Such an exception lands in the
                                // catch block and ends validation with Fail.
                                listRecipientModes = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].AsEnumerable().Select(row => row.Field<int>("RECIPIENTS_MODE")).Distinct().ToList();

                                if (listRecipientModes.Count > 0)
                                {
                                    for (int i = 0; i < listRecipientModes.Count; i++)
                                    {
                                        // Each distinct mode must be a defined
                                        // CorrespondenceRecipientMode value; the flag limits this
                                        // to one message even if several modes are unknown.
                                        if (!Enum.IsDefined(typeof(CEnumerator.Document.CorrespondenceRecipientMode), listRecipientModes[i]) && !bFlag1UserTypeError)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 406), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                            eReturnCode = CEnumerator.ReturnCode.Fail;
                                            bFlag1UserTypeError = true;
                                        }
                                    }
                                }

                                listGroupTypes = new List<int>();
                                listGroupTypes = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].AsEnumerable().Select(row => row.Field<int>("GROUP_TYPE")).Distinct().ToList();
                                if (listGroupTypes.Count > 0)
                                {
                                    for (int i = 0; i < listGroupTypes.Count; i++)
                                    {
                                        if (!Enum.IsDefined(typeof(CEnumerator.Document.CorrespondenceRecipientGroupType), listGroupTypes[i]) && !bFlag2GroupTypeError)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 407), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                            eReturnCode = CEnumerator.ReturnCode.Fail;
                                            bFlag2GroupTypeError = true;
                                        }
                                    }
                                }
                                // Clone copies only the schema and table name, so the To rows can
                                // be imported into an empty table that is still addressable as
                                // CORRESPONDENCE_RECIPIENTS.
                                oDsToRecipients = new DataSet();
                                oDsToRecipients.Tables.Add(oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Clone());
                                DataRow[] rows = null;
                                rows = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Select("RECIPIENTS_MODE = " + ((int)CEnumerator.Document.CorrespondenceRecipientMode.To).ToString());
                                if (rows != null && rows.Length != 0)
                                {
                                    foreach (DataRow row in rows)
                                    {
                                        oDsToRecipients.Tables["CORRESPONDENCE_RECIPIENTS"].ImportRow(row);
                                    }
                                }
                                if (oDsToRecipients != null && oDsToRecipients.Tables.Count > 0 && oDsToRecipients.Tables[0].Rows.Count > 0)
                                {
                                    // The anonymous type compares all four properties, and
                                    // upper-casing RECIPIENTS makes the comparison ignore case.
                                    // Example: "abc" and "ABC" in the same group and type give 1
                                    // distinct row against 2, so the duplicate block runs.
                                    if (oDsToRecipients.Tables[0].AsEnumerable().Select(row => new
                                    {
                                        RECIPIENTS = row.Field<string>("RECIPIENTS").ToUpper(),
                                        GROUP_ID = Convert.ToInt32(row.Field<int?>("GROUP_ID")),
                                        GROUP_TYPE = row.Field<int>("GROUP_TYPE"),
                                        RECIPIENTS_TYPE = row.Field<int>("RECIPIENTS_TYPE")
                                    }).Distinct().ToList().Count() != oDsToRecipients.Tables[0].Rows.Count)
                                    {

                                        // The grouping keeps only keys that occur more than once
                                        // and reports the first row's RECIPIENTS with its original
                                        // case. Here GROUP_ID stays int? rather than going through
                                        // Convert.ToInt32 as in the count above.
                                        var rows1 = from group_1 in (from row in oDsToRecipients.Tables[0].Rows.OfType<DataRow>()
                                                                     group row by new { RECIPIENTS = row.Field<string>("RECIPIENTS").ToUpper(), GROUP_ID = row.Field<int?>("GROUP_ID"), GROUP_TYPE = row.Field<int>("GROUP_TYPE"), RECIPIENTS_TYPE = row.Field<int>("RECIPIENTS_TYPE") })
                                                    where group_1.Count() > 1
                                                    select new
                                                    {
                                                        RECIPIENTS = group_1.First().Field<string>("RECIPIENTS")
                                                    };

                                        if (rows1 != null && rows1.Count() > 0)
                                        {
                                            Paramtr = new List<string>();
                                            oDsTempC = new DataSet();

                                            // Each repeated recipient is escaped and wrapped in
                                            // the quote marker with an N prefix, and the items are
                                            // comma-joined into one parameter. Example: "ab" and
                                            // "cd" give the two wrapped items joined by a comma.
                                            Paramtr.Add(string.Join(",", rows1.Select(x => "N*_NCS_SINGLE_QUOTES_*" + EscapeSqlLiteral(x.RECIPIENTS) + "*_NCS_SINGLE_QUOTES_*").ToArray()));
                                            sSql = CSQLManager.GetSQL(CEnumerator.Modules.Project, 66, Paramtr);
                                            oDsTempC = oDBManager.GetData(sSql, false);

                                            // If template 66 returns rows, their USER_NAMES are
                                            // listed in the message; otherwise a general message
                                            // is added. Either way the repeat already means Fail.
                                            if (oDsTempC != null && oDsTempC.Tables.Count > 0 && oDsTempC.Tables[0].Rows.Count > 0)
                                            {
                                                lstParameter = new List<string>();
                                                lstParameter.Add(string.Join(",", oDsTempC.Tables[0].AsEnumerable().Select(row => row.Field<string>("USER_NAMES")).ToArray()));


                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 417, lstParameter), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                                eReturnCode = CEnumerator.ReturnCode.Fail;
                                            }
                                            else
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 165), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                                eReturnCode = CEnumerator.ReturnCode.Fail;
                                            }
                                        }
                                    }

                                    // Every To recipient, repeats included, is sent to template
                                    // 292 in the same wrapped form. Any rows that come back fail
                                    // the request, and their USER_NAME values become the message
                                    // parameter.
                                    sRecipientsDotted = string.Join(",", oDsToRecipients.Tables[0].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + EscapeSqlLiteral(row.Field<string>("RECIPIENTS")) + "*_NCS_SINGLE_QUOTES_*").ToArray());
                                    Paramtr = new List<string>();
                                    oDsTempC = new DataSet();
                                    Paramtr.Add(sRecipientsDotted);
                                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.Project, 292, Paramtr);
                                    oDsTempC = oDBManager.GetData(sSql, false);

                                    if (oDsTempC != null && oDsTempC.Tables.Count > 0 && oDsTempC.Tables[0].Rows.Count > 0)
                                    {
                                        lstParameter = new List<string>();
                                        lstParameter.Add(string.Join(",", oDsTempC.Tables[0].AsEnumerable().Select(row => row.Field<string>("USER_NAME")).ToArray()));
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 416, lstParameter), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                        eReturnCode = CEnumerator.ReturnCode.Fail;

                                    }
                                    // sRecipientTypes is rebuilt from empty so that only this
                                    // request's To recipients are collected for the same-origin
                                    // query further down.
                                    sRecipientTypes = string.Empty;

                                    // Each To row is checked by its GROUP_TYPE: internal groups
                                    // against USERS_IN_GROUP, external groups with template 290,
                                    // and single users with template 8. Other group types get no
                                    // membership check but are still collected into
                                    // sRecipientTypes.
                                    for (int i = 0; i < oDsToRecipients.Tables[0].Rows.Count; ++i)
                                    {
                                        // The internal-group check counts USERS_IN_GROUP rows
                                        // matching both the GROUP_ID value, as GROUP_CODE, and the
                                        // recipient as LOGIN_NAME. One missing pairing adds the
                                        // message once.
                                        if (Convert.ToInt32(oDsToRecipients.Tables[0].Rows[i]["GROUP_TYPE"]) == (int)CEnumerator.Document.CorrespondenceRecipientGroupType.InternalGroup)
                                        {
                                            oDsReturn = new DataSet();
                                            CSQLManager.MakeParm(ref oDsReturn, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Number, oDsToRecipients.Tables[0].Rows[i]["GROUP_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            CSQLManager.MakeParm(ref oDsReturn, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, oDsToRecipients.Tables[0].Rows[i]["RECIPIENTS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            if (oDBManager.GetRowCount("USERS_IN_GROUP", "LOGIN_NAME", oDsReturn) < 1 && !bFlag3UserNotInGroup)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 32), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                                eReturnCode = CEnumerator.ReturnCode.Fail;
                                                bFlag3UserNotInGroup = true;
                                            }

                                        }
                                        else if (Convert.ToInt32(oDsToRecipients.Tables[0].Rows[i]["GROUP_TYPE"]) == (int)CEnumerator.Document.CorrespondenceRecipientGroupType.ExternalGroup)
                                        {
                                            // For an external group, template 290 gets the group
                                            // ID and the wrapped recipient.
                                            Paramtr = new List<string>();
                                            Paramtr.Add(oDsToRecipients.Tables[0].Rows[i]["GROUP_ID"].ToString());
                                            Paramtr.Add("N*_NCS_SINGLE_QUOTES_*" + EscapeSqlLiteral(oDsToRecipients.Tables[0].Rows[i]["RECIPIENTS"].ToString()) + "*_NCS_SINGLE_QUOTES_*");


                                            sSql = CSQLManager.GetSQL(CEnumerator.Modules.Project, 290, Paramtr);

                                            oDsTempC = new DataSet();
                                            oDsTempC = oDBManager.GetData(sSql, false);


                                            // This check fails only when the query returned a
                                            // table with no rows; a null result or no tables adds
                                            // no message.
                                            if (oDsTempC != null && oDsTempC.Tables.Count > 0 && oDsTempC.Tables[0].Rows.Count < 1 && !bFlag2UserNotInGroup)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Project, 271), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                                eReturnCode = CEnumerator.ReturnCode.Fail;
                                                bFlag2UserNotInGroup = true;
                                            }
                                        }
                                        else if (Convert.ToInt32(oDsToRecipients.Tables[0].Rows[i]["GROUP_TYPE"]) == (int)CEnumerator.Document.CorrespondenceRecipientGroupType.User)
                                        {
                                            // For a single user, template 8 returns a COUNT
                                            // column, and a count below 1 fails. When no row comes
                                            // back, nothing is added.
                                            Paramtr = new List<string>();


                                            Paramtr.Add("N*_NCS_SINGLE_QUOTES_*" + EscapeSqlLiteral(oDsToRecipients.Tables[0].Rows[i]["RECIPIENTS"].ToString()) + "*_NCS_SINGLE_QUOTES_*");


                                            sSql = CSQLManager.GetSQL(CEnumerator.Modules.Project, 8, Paramtr);

                                            oDsTempC = new DataSet();
                                            oDsTempC = oDBManager.GetData(sSql, false);


                                            // int.TryParse leaves iCnt6 at 0 for a non-numeric
                                            // COUNT, which then fails like a count of zero.
                                            if (oDsTempC != null && oDsTempC.Tables.Count > 0 && oDsTempC.Tables[0].Rows.Count > 0)
                                            {
                                                int.TryParse(oDsTempC.Tables[0].Rows[0]["COUNT"].ToString(), out iCnt6);

                                                if (iCnt6 < 1 && !bFlag4UserNotInGroup)
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 165), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                                    eReturnCode = CEnumerator.ReturnCode.Fail;
                                                    bFlag4UserNotInGroup = true;
                                                }
                                            }

                                        }


                                        // Every To recipient is appended in escaped, quote-marked
                                        // form with a trailing comma; here there is no N prefix.
                                        // Example: "a" and "b" build two wrapped items each
                                        // followed by a comma, and the last comma is removed
                                        // further down.
                                        sRecipientTypes += "*_NCS_SINGLE_QUOTES_*" + EscapeSqlLiteral(oDsToRecipients.Tables[0].Rows[i]["RECIPIENTS"].ToString()) + "*_NCS_SINGLE_QUOTES_*" + ",";
                                    }
                                }
                                // Cc rows are gathered the same way as To rows, into a separately
                                // cloned table.
                                oDsCcRecipients = new DataSet();
                                oDsCcRecipients.Tables.Add(oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Clone());
                                rows = null;
                                rows = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Select("RECIPIENTS_MODE = " + ((int)CEnumerator.Document.CorrespondenceRecipientMode.Cc).ToString());

                                if (rows != null && rows.Length != 0)
                                {
                                    foreach (DataRow row in rows)
                                    {
                                        oDsCcRecipients.Tables["CORRESPONDENCE_RECIPIENTS"].ImportRow(row);
                                    }
                                }

                                if (oDsCcRecipients != null && oDsCcRecipients.Tables.Count > 0 && oDsCcRecipients.Tables[0].Rows.Count > 0)
                                {
                                    for (int i = 0; i < oDsCcRecipients.Tables[0].Rows.Count; ++i)
                                    {
                                        // Every Cc recipient must be an address for which
                                        // ValidateEmailID returns 1; the first failure adds a
                                        // BizLogic message once.
                                        if (oMailMgmt.ValidateEmailID(oDsCcRecipients.Tables[0].Rows[i]["RECIPIENTS"].ToString()) != 1 && !bFlag5InvalidEmail)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 46), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                            eReturnCode = CEnumerator.ReturnCode.Fail;
                                            bFlag5InvalidEmail = true;
                                        }
                                    }
                                }

                                // Template 409 loads the document's current correspondence link
                                // rows. Delinks are then removed and new links and the record's
                                // own PARENT_CORR_ID are added, so the duplicate test below runs
                                // on the link set as it would be after saving.
                                lstParameter = new List<string>();
                                lstParameter.Add(iIDocID.ToString());
                                sSql = CSQLManager.GetSQL(CEnumerator.Modules.Document, 409, lstParameter);
                                oDsTempA = new DataSet();
                                oDsTempA = oDBManager.GetData(sSql, false);

                                // Delinks are applied only when the stored links came back
                                // non-empty and a delink table has rows.
                                if (oDsTempA != null && oDsTempA.Tables.Count > 0 && oDsTempA.Tables[0].Rows.Count > 0 && oDsInput.Tables.Contains("INPUT_DOC_CORRESPONDENCE_DELINK") && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"].Rows.Count > 0)
                                {
                                    for (int i = 0; i < oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"].Rows.Count; i++)
                                    {
                                        // The filter string takes the CORR_ID value as it is;
                                        // Select returns an empty array rather than null when
                                        // nothing matches, so the removal loop simply runs zero
                                        // times.
                                        DataRow[] deletedRows = oDsTempA.Tables[0].Select("PARENT_CORR_ID=" + oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_DELINK"].Rows[i]["CORR_ID"]);
                                        if (deletedRows != null)
                                        {
                                            for (int j = 0; j < deletedRows.Length; j++)
                                            {
                                                oDsTempA.Tables[0].Rows.Remove(deletedRows[j]);
                                            }
                                            oDsTempA.Tables[0].AcceptChanges();
                                        }
                                    }
                                }

                                // Each link row becomes a new row that only sets PARENT_CORR_ID.
                                if (oDsInput.Tables.Contains("INPUT_DOC_CORRESPONDENCE_LINK") && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Count > 0)
                                {
                                    for (int i = 0; i < oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Count; i++)
                                    {
                                        DataRow workRow = null;
                                        workRow = oDsTempA.Tables[0].NewRow();
                                        workRow["PARENT_CORR_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows[i]["CORR_ID"];

                                        oDsTempA.Tables[0].Rows.Add(workRow);
                                    }
                                }

                                // The correspondence's own PARENT_CORR_ID counts as a link too,
                                // when that column exists and is not DBNull.
                                if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Columns.Contains("PARENT_CORR_ID") && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["PARENT_CORR_ID"] != DBNull.Value)
                                {
                                    DataRow newDr = null;
                                    newDr = oDsTempA.Tables[0].NewRow();
                                    newDr["PARENT_CORR_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["PARENT_CORR_ID"];
                                    oDsTempA.Tables[0].Rows.Add(newDr);
                                }

                                if (oDsTempA != null && oDsTempA.Tables.Count > 0 && oDsTempA.Tables[0].Rows.Count > 0)
                                {
                                    oDsTempA.AcceptChanges();
                                    // AcceptChanges commits the added rows first. Field<decimal>
                                    // needs PARENT_CORR_ID to be a decimal column. Example: stored
                                    // {10, 11}, delink 11, link 10 leaves {10, 10}: 1 distinct
                                    // value against 2 rows, which fails.
                                    iCnt2 = oDsTempA.Tables[0].AsEnumerable().Select(row => row.Field<decimal>("PARENT_CORR_ID")).Distinct().ToArray().Length;
                                    if (!iCnt2.Equals(oDsTempA.Tables[0].Rows.Count))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 501), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                        eReturnCode = CEnumerator.ReturnCode.Fail;
                                    }
                                }
                            }

                            // A record whose IS_READ is present but empty and whose MAIL_FROM
                            // differs from the logged-in user, compared without case, fails. A
                            // DBNull IS_READ or empty MAIL_FROM skips this check.
                            if (oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["IS_READ"] != DBNull.Value && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["IS_READ"].ToString().Length <= 0 && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_FROM"] != DBNull.Value && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_FROM"].ToString().Length > 0 && string.Compare(oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_FROM"].ToString().ToUpper(), moBaton.msLoginName.ToUpper(), true) != 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 166), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                            }

                            // The trailing comma added in the To loop is dropped, so the list can
                            // go into the same-origin queries as is.
                            if (sRecipientTypes.Length > 0)
                            {
                                sRecipientTypes = sRecipientTypes.Substring(0, sRecipientTypes.Length - 1);
                            }

                            oDsReturn = new DataSet();
                            CSQLManager.MakeParm(ref oDsReturn, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // A return of -1 from GetFieldValue is treated as a failed read. The
                            // method adds a message and returns at once, skipping every later
                            // check; the finally block still runs.
                            if ((int)oDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "RESTRICT_CORRES_TO_SAME_ORGIN", ref iCnt3, oDsReturn) == -1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 283), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                                return eReturnCode;
                            }

                            // When RESTRICT_CORRES_TO_SAME_ORGIN reads as 1, the To recipients
                            // must share the logged-in user's origin. Any other value skips this
                            // check.
                            if (iCnt3 == 1)
                            {
                                lstParameter = new List<string>();
                                lstParameter.Add(moBaton.msLoginName);
                                // Template 02 is filtered to DISPLN_CODE and ORIGIN_CODE for the
                                // logged-in user; with no row the method adds a message and
                                // returns at once, like the config read above.
                                sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Project, 02, lstParameter), "DISPLN_CODE,ORIGIN_CODE");
                                oDsTempB = new DataSet();
                                oDsTempB = oDBManager.GetData(sSql, false);

                                if (oDsTempB == null || oDsTempB.Tables.Count < 1 || oDsTempB.Tables[0].Rows.Count < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 284), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                    eReturnCode = CEnumerator.ReturnCode.Fail;
                                    return eReturnCode;
                                }

                                sOrgCode = oDsTempB.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
                                sDoccrrespType = oDsTempB.Tables[0].Rows[0]["DISPLN_CODE"].ToString();

                                if (sRecipientTypes.Length > 0)
                                {
                                    // Origin "I" uses template 94, which takes the list and the
                                    // origin. Other origins use template 93, which also takes the
                                    // discipline code.
                                    if (sOrgCode == "I")
                                    {
                                        lstParameter = new List<string>();
                                        lstParameter.Add(sRecipientTypes);
                                        lstParameter.Add(sOrgCode);
                                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.Project, 94, lstParameter);
                                    }
                                    else
                                    {
                                        lstParameter = new List<string>();
                                        lstParameter.Add(sRecipientTypes);
                                        lstParameter.Add(sDoccrrespType);
                                        lstParameter.Add(sOrgCode);
                                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.Project, 93, lstParameter);
                                    }
                                    oDsTempB = new DataSet();
                                    oDsTempB = oDBManager.GetData(sSql, false);

                                    if (oDsTempB != null && oDsTempB.Tables.Count > 0 && oDsTempB.Tables[0].Rows.Count > 0)
                                    {
                                        iCnt = Convert.ToInt32(oDsTempB.Tables[0].Rows[0]["COUNT"].ToString());
                                        // DefaultView.ToTable(true, "RECIPIENTS") gives the
                                        // distinct To recipients. The query's COUNT must equal
                                        // that number. Example: To "a", "a", "b" gives 2, and a
                                        // COUNT of 1 fails.
                                        if (iCnt != oDsToRecipients.Tables[0].DefaultView.ToTable(true, "RECIPIENTS").Rows.Count)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 226), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                            eReturnCode = CEnumerator.ReturnCode.Fail;

                                        }
                                    }

                                }
                            }

                        }
                        // These resource checks run for attachments with an order, but
                        // oDsToRecipients and oDsCcRecipients are only filled in the Web-source
                        // branch, so other sources skip them.
                        if (oDsToRecipients != null && oDsToRecipients.Tables.Count > 0 && oDsToRecipients.Tables[0].Rows.Count > 0)
                        {
                            List<string> lstsql = new List<string>();
                            lstsql = oDsToRecipients.Tables[0].AsEnumerable().Select(row => row.Field<string>("RECIPIENTS")).Distinct().ToArray().ToList();
                            if (iOrderID > 0 && lstsql != null && lstsql.Count > 0)
                            {
                                // A false result from IsProjectResource sets Fail, but this method
                                // adds no message of its own for it. To recipients are
                                // de-duplicated first; Cc recipients below are not.
                                if (new CProjects(ref moBaton).IsProjectResource(lstsql, iOrderID) == false)
                                {

                                    eReturnCode = CEnumerator.ReturnCode.Fail;
                                }
                            }
                        }
                        if (oDsCcRecipients != null && oDsCcRecipients.Tables.Count > 0 && oDsCcRecipients.Tables[0].Rows.Count > 0)
                        {
                            List<string> lstSql1 = new List<string>();
                            lstSql1 = oDsCcRecipients.Tables[0].AsEnumerable().Select(row => row.Field<string>("RECIPIENTS")).ToArray().ToList();
                            if (iOrderID > 0 && lstSql1 != null && lstSql1.Count > 0)
                            {
                                // Same rule for Cc recipients, passed as given, repeats included.
                                if (new CProjects(ref moBaton).IsProjectResource(lstSql1, iOrderID) == false)
                                {

                                    eReturnCode = CEnumerator.ReturnCode.Fail;
                                }

                            }
                        }

                        // The document's CORR_ID is looked up by IDOC_ID in DOC_CORRESPONDENCE.
                        // Only a positive value leads to loading the files already stored as its
                        // distribution options.
                        oDsTempC = new DataSet();
                        CSQLManager.MakeParm(ref oDsTempC, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, iIDocID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        oDBManager.GetFieldValue<decimal>("DOC_CORRESPONDENCE", "CORR_ID", ref COOR, oDsTempC);
                        // Each row of template 326 becomes a (DOC_TYPE, IDOC_ID, FILE_ID) tuple,
                        // with unparsable cells stored as 0.
                        if (COOR > 0)
                        {
                            DocTypeFileAndDocID = new List<Tuple<int, int, int>>();
                            LstSql = new List<string>();
                            LstSql.Add(COOR.ToString());

                            List<string> lstSql = new List<string>();

                            lstSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 326, LstSql));

                            oDsTemp = new DataSet();
                            oDsTemp = oDBManager.GetData(lstSql, false);
                            if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                            {
                                for (int Count = 0; Count < oDsTemp.Tables[0].Rows.Count; Count++)
                                {
                                    int.TryParse(oDsTemp.Tables[0].Rows[Count]["DOC_TYPE"].ToString(), out iDistributionOptionsDocType);
                                    int.TryParse(oDsTemp.Tables[0].Rows[Count]["IDOC_ID"].ToString(), out iDistributionOptionsDocId);
                                    int.TryParse(oDsTemp.Tables[0].Rows[Count]["FILE_ID"].ToString(), out iDistributionOptionsFileId);
                                    DocTypeFileAndDocID.Add(new Tuple<int, int, int>(iDistributionOptionsDocType, iDistributionOptionsDocId, iDistributionOptionsFileId));

                                }
                            }
                            // Each remove row must carry one of the sixteen listed document types;
                            // Attachment is not among them. The first other type adds a LinkedDoc
                            // message and stops the loop, so rows after it are not processed.
                            if (oDsInput.Tables.Contains("INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE") && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Count > 0)
                            {
                                for (int Count = 0; Count < oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows.Count; Count++)
                                {

                                    int.TryParse(oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[Count]["IDOC_ID"].ToString(), out iDistributionOptionsDocId);
                                    int.TryParse(oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[Count]["FILE_ID"].ToString(), out iDistributionOptionsFileId);
                                    int.TryParse(oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_REMOVE"].Rows[Count]["DOC_TYPE"].ToString(), out iDistributionOptionsDocType);
                                    if (iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Normal && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.FormNew && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.FormChanged && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.FormDataModified && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Spec && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Reference && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.WorkSpace && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Change && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Tracking && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Action && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Incoming && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.DocSignOff && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Md5DataDump && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Transmittal && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Submittal && iDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Package)
                                    {
                                        eReturnCode = CEnumerator.ReturnCode.Fail;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LinkedDoc, 105), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                        break;
                                    }
                                    else if (iDistributionOptionsFileId > 0 && iDistributionOptionsDocId > 0)
                                    {
                                        // A removed file that is still in the stored list is
                                        // dropped from it. The add check below therefore does not
                                        // reject adding back a file removed in the same request.
                                        // Rows with a zero IDOC_ID or FILE_ID are ignored here.
                                        if (DocTypeFileAndDocID.Exists(x => x.Item1 == iDistributionOptionsDocType && x.Item2 == iDistributionOptionsDocId && x.Item3 == iDistributionOptionsFileId))
                                        {
                                            DocTypeFileAndDocID.RemoveAll(x => x.Item1 == iDistributionOptionsDocType && x.Item2 == iDistributionOptionsDocId && x.Item3 == iDistributionOptionsFileId);
                                        }

                                    }
                                }


                            }

                        }
                        // The add table is checked in order: all FILE_IDs exist, all IDOC_IDs
                        // exist, no FILE_ID repeats, and then row by row. Field<int> makes non-int
                        // or DBNull IDs throw into the catch block.
                        if (oDsInput.Tables.Contains("INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD") && oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
                        {
                            listTypes = new List<int>();
                            List<int> DocId = new List<int>();
                            oDsTemp = new DataSet();
                            // The distinct FILE_IDs are comma-joined for template 332. Example: 5,
                            // 5, 7 gives "5,7", and its CNT must equal 2.
                            listTypes = oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].AsEnumerable().Select(x => x.Field<int>("FILE_ID")).Distinct().ToList();
                            if (listTypes.Count > 0)
                            {
                                lstParameter = new List<string>();
                                lstParameter.Add(string.Join(",", listTypes));
                                lstSQL = new List<Wrench_DataContract.Utilities.SQL>();
                                lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 332, lstParameter) });
                                oDsTemp = new DataSet();
                                oDsTemp = oDBManager.GetData(lstSQL, false);


                                // The query's CNT column is compared with the number of distinct
                                // IDs, so one unknown ID among several is enough to fail.
                                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0 && Convert.ToInt32(oDsTemp.Tables[0].Rows[0]["CNT"].ToString()) != listTypes.Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 438), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                    eReturnCode = CEnumerator.ReturnCode.Fail;

                                }

                            }
                            // IDOC_IDs get the same treatment through template 333, compared
                            // against the distinct document count.
                            DocId = oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].AsEnumerable().Select(x => x.Field<int>("IDOC_ID")).Distinct().ToList();
                            if (DocId.Count > 0)
                            {
                                lstParameter = new List<string>();
                                lstParameter.Add(string.Join(",", DocId));
                                lstSQL = new List<Wrench_DataContract.Utilities.SQL>();
                                lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 333, lstParameter) });
                                oDsTemp = new DataSet();
                                oDsTemp = oDBManager.GetData(lstSQL, false);


                                if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0 && Convert.ToInt32(oDsTemp.Tables[0].Rows[0]["CNT"].ToString()) != DocId.Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 433), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                    eReturnCode = CEnumerator.ReturnCode.Fail;

                                }

                            }

                            // string.Concat of a single string returns that string, so this
                            // compares distinct FILE_IDs with all of them. Example: 5, 5, 7 gives
                            // 2 against 3 and fails.
                            if (oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].AsEnumerable().Select(x => string.Concat(x.Field<int>("FILE_ID").ToString())).Distinct().ToList().Count != oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].AsEnumerable().Select(x => string.Concat(x.Field<int>("FILE_ID").ToString())).ToList().Count)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 439), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                            }




                            // Each add row goes through up to three tests, and each ends the loop
                            // on its first failure: template 331 returning CNT "1", a document
                            // type outside the sixteen allowed, or a FILE_ID still in the stored
                            // list.
                            for (int Count = 0; Count < oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count; Count++)
                            {

                                int.TryParse(oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[Count]["IDOC_ID"].ToString(), out iAddDistributionOptionsDocId);
                                int.TryParse(oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[Count]["FILE_ID"].ToString(), out iAddDistributionOptionsFileId);
                                int.TryParse(oDsInput.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows[Count]["DOC_TYPE"].ToString(), out iAddDistributionOptionsDocType);
                                // SHOW_REF_DOC_LATEST_VER is read only for Reference rows and,
                                // once read, keeps its value for later rows until the next
                                // Reference row reads it again.
                                if (iAddDistributionOptionsDocType == (int)CEnumerator.Document.DocumentTypes.Reference)
                                {
                                    oDBManager.GetFieldValue<int>("CONFIG_DOC", "SHOW_REF_DOC_LATEST_VER", ref iPostIDocRevCreation, (DataSet)null);
                                }

                                // Template 331 runs for every non-Reference row, and for Reference
                                // rows only when the setting reads 1.
                                if (iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Reference || (iAddDistributionOptionsDocType == (int)CEnumerator.Document.DocumentTypes.Reference && iPostIDocRevCreation == 1))
                                {
                                    lstParameter = new List<string>();
                                    lstParameter.Add(iAddDistributionOptionsDocId.ToString());
                                    lstParameter.Add(iAddDistributionOptionsFileId.ToString());
                                    lstSQL = new List<Wrench_DataContract.Utilities.SQL>();
                                    lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 331, lstParameter) });
                                    oDsTemp = new DataSet();
                                    oDsTemp = oDBManager.GetData(lstSQL, false);
                                    // CNT is compared as the text "1", so only exactly that text
                                    // fails; for example, "2" passes.
                                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0 && oDsTemp.Tables[0].Rows[0]["CNT"].ToString() == "1")
                                    {

                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 438), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                        eReturnCode = CEnumerator.ReturnCode.Fail;
                                        break;
                                    }

                                }
                                // This type list has the same sixteen types as the remove loop.
                                if (iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Normal && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.FormNew && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.FormChanged && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.FormDataModified && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Spec && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Reference && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.WorkSpace && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Change && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Tracking && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Action && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Incoming && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.DocSignOff && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Md5DataDump && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Transmittal && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Submittal && iAddDistributionOptionsDocType != (int)CEnumerator.Document.DocumentTypes.Package)
                                {
                                    eReturnCode = CEnumerator.ReturnCode.Fail;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LinkedDoc, 105), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                    break;
                                }
                                if (DocTypeFileAndDocID != null && DocTypeFileAndDocID.Count > 0)
                                {
                                    // Only FILE_ID is compared here, so a file already stored for
                                    // the correspondence is rejected whatever document or type the
                                    // new row gives.
                                    if (DocTypeFileAndDocID.Exists(x => x.Item3 == iAddDistributionOptionsFileId))
                                    {
                                        eReturnCode = CEnumerator.ReturnCode.Fail;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 432), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                        break;
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        // An attachment with no INPUT_DOC_CORRESPONDENCE rows gets the same
                        // message as a missing MAIL_DIRECTION.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 94), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                        eReturnCode = CEnumerator.ReturnCode.Fail;
                    }
                }

                // For Normal and Attachment documents, ENABLE_WRENCH_DRIVE is read for the
                // genealogy. iEnableDrive stays -1 when no genealogy key is given, so the
                // illegal-character checks are skipped then.
                if ((iDocType == (int)CEnumerator.Document.DocumentTypes.Normal || iDocType == (int)CEnumerator.Document.DocumentTypes.Attachment))
                {
                    if (iGenoKey > 0)
                    {
                        oDsReturn = new DataSet();
                        CSQLManager.MakeParm(ref oDsReturn, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if ((int)oDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "ENABLE_WRENCH_DRIVE", ref iEnableDrive, oDsReturn) == -1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 259), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                            eReturnCode = CEnumerator.ReturnCode.Fail;
                        }
                    }

                    // With the drive enabled, ALLOW_DUPLICATE_FILE_NAME comes from the order when
                    // one is given, or else from CONFIG_DOC. A -1 return from either read fails
                    // with its own message.
                    if (iEnableDrive == 1)
                    {
                        if (iOrderID > 0)
                        {


                            oDsReturn = new DataSet();
                            CSQLManager.MakeParm(ref oDsReturn, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            if ((int)oDBManager.GetFieldValue<int>("ORDER_MASTER", "ALLOW_DUPLICATE_FILE_NAME", ref iAllowDuplicate, oDsReturn) == -1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 280), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                            }
                        }
                        else if ((int)oDBManager.GetFieldValue<int>("CONFIG_DOC", "ALLOW_DUPLICATE_FILE_NAME", ref iAllowDuplicate, (DataSet)null) == -1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 285), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                            eReturnCode = CEnumerator.ReturnCode.Fail;
                        }
                        // When duplicate file names are allowed, both the trimmed document number
                        // and sheet number must pass FindIllegalCharacters with Success, and each
                        // failure adds its own message.
                        if (iAllowDuplicate == 1)
                        {
                            CTools oTools = new CTools(ref moBaton);
                            if (oTools.FindIllegalCharacters(sDocNo) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 357), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                            }
                            if (oTools.FindIllegalCharacters(sSheetNo) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 358), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                            }
                        }
                    }
                }

                // Template 185 looks up an existing document and sheet pair. If one is found and
                // the drive setting reads 1, that document's ORDER_ID must match the request's
                // order.
                if (iOrderID > 0)
                {
                    lstSQL = new List<Wrench_DataContract.Utilities.SQL>();
                    lstParameter = new List<string>();
                    lstParameter.Add(sDocNo);
                    lstParameter.Add(sSheetNo);
                    lstSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 185), Parameter = lstParameter });
                    oDsTempA = new DataSet();
                    oDsTempA = oDBManager.GetData(lstSQL, false);

                    if (oDsTempA != null && oDsTempA.Tables.Count > 0 && oDsTempA.Tables[0].Rows.Count > 0)
                    {
                        oDsReturn = new DataSet();
                        CSQLManager.MakeParm(ref oDsReturn, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // The drive setting is read again here into iFeatures, independent of the
                        // earlier read into iEnableDrive, because this block runs for every
                        // document type.
                        if ((int)oDBManager.GetFieldValue<int>("DP_LEVEL_DOC", "ENABLE_WRENCH_DRIVE", ref iFeatures, oDsReturn) == -1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                            eReturnCode = CEnumerator.ReturnCode.Fail;
                        }
                        // Example: the found row has ORDER_ID 12 and the request ORDER_ID 15,
                        // which fails. An empty or zero stored ORDER_ID passes.
                        if (iFeatures == 1 && oDsTempA.Tables[0].Rows[0]["ORDER_ID"].ToString().Length > 0)
                        {
                            int.TryParse(oDsTempA.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iDocumentGenoLibID);

                            if (iDocumentGenoLibID > 0 && iDocumentGenoLibID != iOrderID)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 172), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
                                eReturnCode = CEnumerator.ReturnCode.Fail;
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception, including the NucleusException for a missing INPUT_MAIN, ends
                // validation with Fail and one message carrying the exception text. Messages added
                // before it stay in moBaton.Messages.
                eReturnCode = CEnumerator.ReturnCode.Fail;
                Paramtr = new List<string>();
                Paramtr.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 01, Paramtr), string.Empty, -1, -1, string.Empty, Convert.ToInt32(CEnumerator.MessageLayer.ServerSideLogic), default(int?), CEnumerator.MessageType.Internal, default(int?), CEnumerator.ReturnCode.Fail);
            }
            finally
            {
                // The closing diagnosis call and the clearing of references run on every exit,
                // including the early returns in the correspondence branch.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ReleaseFinally);
                oDiagnostics = null;
                oDBManager = null;
                oMailMgmt = null;
                oDsReturn = null;
                oDsTempA = null;
                oDsTempC = null;
                lstSQL = null;
                lstParameter = null;
                sDocNo = string.Empty;
                sSheetNo = string.Empty;
                oDsTemp = null;
                sLcsCode = string.Empty;
                sTBRBY = string.Empty;
                sRNBY = string.Empty;
                Paramtr = null;
                DocTypeFileAndDocID = null;
                LstSql = null;
                listTypes = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// A null value becomes an empty string. Any quote marker inside the value is first turned
        /// into one quote, and then every quote is doubled, so a marker ends up as two quotes.
        /// Example: "O'Neil" gives "O''Neil". The markers that callers wrap around the result are
        /// added after this call and are left as they are.
        /// </summary>
        private static string EscapeSqlLiteral(string sValue)
        {
            return (sValue ?? string.Empty).Replace("*_NCS_SINGLE_QUOTES_*", "'").Replace("'", "''");
        }
    }
}
