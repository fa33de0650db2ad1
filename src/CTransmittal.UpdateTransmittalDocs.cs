/*
 * Updates the documents attached to a transmittal within one database transaction, supplies the
 * input schema for detaching documents, and validates detach input of that shape.
 * UpdateTransmittalDocs checks its input, begins a transaction and runs a TRANS_ID statement from
 * the SQL bank at once. It then validates, reads the transmittal header and derives one expected
 * receipt date for every row. Each document row queues a detail statement and calls
 * CDocument.UpdateDocument straight away; the queued statements run together after the loop. The
 * finally block commits or rolls back from rtnCode, and moBaton carries messages, login name and
 * client time zone throughout.
 */
#region USING DIRECTIVES

using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Utilities;

#endregion

namespace PelvaNix
{
    public partial class CTransmittal
    {
        /// <summary>
        /// Method to Update Transmittal Documents
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateTransmittalDocs(DataSet oDsInput)
        {
            // Returns eRC_SUCCESS only when every step, the final batch and the commit succeed;
            // each early return inside the try leaves rtnCode at eRC_FAIL, so the finally block
            // rolls the transaction back.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDb = null;
            Wrench_Utilities.CTools oTools = null;
            // Starting at eRC_FAIL lets every "return rtnCode" in the try report failure and drive
            // the rollback branch without setting it again.
            Wrench_Shared.CEnumerator.ReturnCode rtnCode = Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL;
            // Records whether a transaction was opened; the finally block commits or rolls back
            // only when this is eRC_SUCCESS, so returns made before the transaction began skip
            // both.
            Wrench_Shared.CEnumerator.ReturnCode rtnCodeDB = Wrench_Shared.CEnumerator.ReturnCode.eRC_NULL;
            DataSet oDs = null;
            DataSet dsTransDetails = null;
            DataSet oDsUpdate = null;
            DataRow oDrInput = null;
            List<string> lsMessageParams = null;
            List<string> lsParams = null;
            List<string> lsSQLBank = null;
            string sVal = string.Empty;
            string sSetStatement = string.Empty;
            int iTransId = 0;
            int iIDocId = 0;
            int iOrderId = 0;
            // dtReleasedOn is assigned by TryParse later and becomes DateTime.MinValue when
            // RELEASED_ON does not parse; dtExpectedReceiptdt and iAgeingdays are filled by
            // reference from helper methods.
            int iAgeingdays = -1; DateTime dtReleasedOn; DateTime dtExpectedReceiptdt = default(DateTime);
            int iDocId = -1;
            int iIndex = -1;
            int iTransCategory = -1;
            int iStatus = -1;
            int iIntRevNo = -1;
            string sValue = string.Empty;
            string sDocFilter = string.Empty;
            //Changing the Document No and Description According to with the old revision detais if Is OId Revision =1
            DataSet dsDocData = new DataSet();
            // These hold the old-revision document data. They are read only for rows whose
            // IS_OLD_REVISION is YES, and for such a row the lookup either refreshes them or skips
            // the row with continue, so no earlier row's values reach an update.
            int iDocStatus = -1; string sDocNo = string.Empty; string sDocDesc = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis();
                // Needs at least two tables and at least one INPUT_MAIN row; this check runs
                // before the transaction begins, so the early return needs no rollback.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2, null, 1));
                    return rtnCode;
                }

                // Only the first INPUT_MAIN row is read; a TRANS_ID that does not parse leaves
                // iTransId at 0.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out iTransId);

                oDb = new Wrench_Utilities.CDBManager(ref moBaton);

                #region BEGIN TRANSACTION

                // On eRC_FAIL the method returns at once; rtnCodeDB is then eRC_FAIL, so the
                // finally block attempts neither commit nor rollback.
                rtnCodeDB = oDb.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.eDT_BEGIN);
                if (rtnCodeDB == Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL)
                {
                    return Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL;
                }

                #endregion

                // MakeParm receives this by reference, and GetSetStatement then reads the
                // parameter set it builds.
                oDs = null;

                Wrench_SQLBank.CSQLManager.MakeParm(ref oDs, "TRANS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, iTransId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);

                // Turns the parameter set into a set clause, converting any date values for the
                // client time zone.
                sSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                lsParams = new List<string>();
                lsSQLBank = new List<string>();

                lsParams.Add(sSetStatement);
                lsParams.Add(iTransId.ToString());

                // Statement 1005 takes two parameters in order: the set clause, then the
                // transmittal id.
                lsSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1005, lsParams));

                #region 'EXECUTE SQL'

                // Runs at once, inside the transaction and before validation, so any later failure
                // depends on the rollback to undo this write.
                if (oDb.ExecuteSQL(lsSQLBank) == Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL)
                {
                    return rtnCode;
                }
                #endregion
                #region Validations
                //Validate Data
                if (ValidateUpdateTransmittalDocs(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL)
                {
                    // Validation follows the first write, so its failure also rolls that write
                    // back through the finally block.
                    return rtnCode;
                }
                #endregion
                lsParams = new List<string>();
                lsParams.Add(iTransId.ToString());
                // Statement 4 reads the transmittal header for iTransId, trimmed to the listed
                // fields.
                sVal = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 4, lsParams), "ORDER_ID,RELEASED_ON,TRANS_CATEGORY,TRANSMIT_OLD_REVISION");
                oDsUpdate = new DataSet();
                oDsUpdate = oDb.GetData(sVal);
                // A missing header adds message 90 and aborts; since the transaction is open, the
                // earlier write is rolled back.
                if (oDsUpdate == null || oDsUpdate.Tables.Count < 1 || oDsUpdate.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 90, null, 1));
                    return rtnCode;
                }
                // Values that do not parse fall back to 0 or DateTime.MinValue. A TRANS_CATEGORY
                // of 0 matches neither category branch in the loop, so no computed date is
                // written.
                Int32.TryParse(oDsUpdate.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                DateTime.TryParse(oDsUpdate.Tables[0].Rows[0]["RELEASED_ON"].ToString(), out dtReleasedOn);
                Int32.TryParse(oDsUpdate.Tables[0].Rows[0]["TRANS_CATEGORY"].ToString(), out iTransCategory);
                //Get Ageing Days for the Order
                if (GetAgeingDays(iTransId, ref iAgeingdays) == Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL)
                {
                    // GetAgeingDays fills iAgeingdays by reference from the transmittal id; a
                    // failure aborts and rolls back.
                    return rtnCode;
                }
                //Expected Receipt Date
                if (CalculateExpectedReceiveBackDate(iOrderId, iAgeingdays, dtReleasedOn, ref dtExpectedReceiptdt) == Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL)
                {
                    // Combines order id, ageing days and release date into dtExpectedReceiptdt;
                    // this single date is reused for every document row below.
                    return rtnCode;
                }
                // Created only here, so any path that reaches success has a non-null oTools when
                // the finally block commits.
                oTools = new Wrench_Utilities.CTools(ref moBaton);
                // A fresh batch, so statement 1005, already executed, is not run a second time.
                lsSQLBank = new List<string>();
                // Each detail row produces one queued statement and one immediate document update.
                for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count; i++)
                {
                    // iIndex is reset to -1 so a blank USER_REV_NO_INDEX keeps it negative and
                    // skips the revision lookup below.
                    iIndex = -1;
                    iDocId = 0;
                    iStatus = -1;
                    Int32.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_SERIES_ID"].ToString(), out iDocId);
                    // Parses only non-empty text; a non-empty value that fails to parse still sets
                    // iIndex to 0, which passes the ">= 0" test.
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"].ToString().Length > 0)
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"].ToString(), out iIndex);
                    }
                    // Fills a missing external revision number. For example, series 12, index 3
                    // and an empty value read EXTERNAL_REV_NO from REV_SERIES_DTL_MSTR where
                    // INTERNAL_REV_NO = 3 and REV_SERIES_ID = 12.
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_VALUE"].ToString().Length == 0 && iDocId > 0 && iIndex >= 0)
                    {
                        dsDocData = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsDocData, "INTERNAL_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, iIndex.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsDocData, "REV_SERIES_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, iDocId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                        if (oDb.GetFieldValue<string>("REV_SERIES_DTL_MSTR", "EXTERNAL_REV_NO", ref sValue, dsDocData) == Wrench_Shared.CEnumerator.ReturnCode.eRC_SUCCESS)
                        {
                            if (sValue.Length > 0)
                            {
                                // Writes back into the caller's input DataSet, so the found value
                                // is saved as USER_REV_NO_VALUE below and stays visible to the
                                // caller.
                                oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_VALUE"] = sValue.ToString();
                            }
                        }
                    }
                    // Read here for the old-revision lookup and read again before the detail
                    // statement is built.
                    Int32.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["IDOC_ID"].ToString(), out iIDocId);
                    // IS_OLD_REVISION text that is not numeric sets iStatus to 0, which is treated
                    // as not YES.
                    if (Int32.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["IS_OLD_REVISION"].ToString(), out iStatus))
                    {
                        if (iStatus == (int)Wrench_Shared.CEnumerator.YesNoSYN.YES)
                        {
                            iIntRevNo = -1;
                            // The -1 reset is overwritten even when the text fails to parse,
                            // because TryParse sets 0 on failure.
                            Int32.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["INT_REV_NO"].ToString(), out iIntRevNo);
                            lsParams = new List<string> { iIDocId.ToString(), iIntRevNo.ToString() };
                            sDocFilter = "INT_REV_NO,DOC_STATUS,DOC_NO,VERSION_NO,DOC_DESCRIPTION";
                            // DOCMAN statement 15 takes the document id and internal revision
                            // number, in that order, and is trimmed to five fields.
                            sVal = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DOCMAN, 15, lsParams), sDocFilter);
                            dsDocData = oDb.GetData(sVal);
                            // A missing old revision adds message 92 and skips the whole row: no
                            // detail statement and no UpdateDocument call. The method still
                            // continues and can succeed.
                            if (dsDocData == null || dsDocData.Tables.Count < 1 || dsDocData.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 92, null, 1));
                                continue;
                            }
                            Int32.TryParse(dsDocData.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iDocStatus);
                            sDocNo = dsDocData.Tables[0].Rows[0]["DOC_NO"].ToString();
                            sDocDesc = dsDocData.Tables[0].Rows[0]["DOC_DESCRIPTION"].ToString();
                        }
                    }
                    // A fresh parameter set per row; only columns that are not DBNull become set
                    // items, so null inputs are left out of the set clause.
                    dsTransDetails = new DataSet();
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["COPIES"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "COPIES", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["COPIES"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["REMARKS"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "REMARKS", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_VarChar, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["REMARKS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["ROUTE_ON_RELEASE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "ROUTE_ON_RELEASE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["ROUTE_ON_RELEASE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["PRINT_SIZE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "PRINT_SIZE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["PRINT_SIZE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    // Chooses the target column by category: TRANSMITTAL writes
                    // EXPECTED_RECEIVE_BACK_DATE and INWARD writes EXPECTED_RCPT_DATE, both from
                    // the computed date; other categories write neither.
                    if (iTransCategory == (int)Wrench_Shared.CEnumerator.TransCategorySYN.TRANSMITTAL)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "EXPECTED_RECEIVE_BACK_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_DateTime, dtExpectedReceiptdt.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    else if (iTransCategory == (int)Wrench_Shared.CEnumerator.TransCategorySYN.INWARD)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "EXPECTED_RCPT_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_DateTime, dtExpectedReceiptdt.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    // Any non-empty user date is added after the computed one. For an INWARD row
                    // this gives a second EXPECTED_RCPT_DATE entry, resolved by MakeParm and
                    // GetSetStatement.
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["EXPECTED_RCPT_DATE"].ToString().Length > 0)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "EXPECTED_RCPT_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_DateTime, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["EXPECTED_RCPT_DATE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    // Audit columns are set on every row: the login name, and the current time at
                    // millisecond accuracy in database-ready format.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "LAST_EDITED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_VarChar, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "LAST_EDITED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_DateTime, oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.MILLISECOND, true, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.DB_READY_DATE_TIME), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_SERIES_ID"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "USER_REV_SERIES_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_SERIES_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "USER_REV_NO_INDEX", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_VALUE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "USER_REV_NO_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_VarChar, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_VALUE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    // Unlike the columns above, these two also need non-empty text, so an empty
                    // string is left out as well as DBNull.
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_STATUS"] != DBNull.Value && oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_STATUS"].ToString().Length > 0)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "USER_REV_NO_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_STATUS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["OVERRIDEN_BY"] != DBNull.Value && oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["OVERRIDEN_BY"].ToString().Length > 0)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "OVERRIDEN_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_VarChar, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["OVERRIDEN_BY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["INT_APPR_STATUS_CODE"] != DBNull.Value)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "INT_APPR_STATUS_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_VarChar, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["INT_APPR_STATUS_CODE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    // Old-revision rows also store INT_REV_NO and VERSION_NO from the input, and
                    // DOC_STATUS, DOC_NO and DOC_DESCRIPTION from the lookup.
                    if (iStatus == (int)Wrench_Shared.CEnumerator.YesNoSYN.YES)
                    {
                        if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["INT_REV_NO"] != DBNull.Value)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "INT_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["INT_REV_NO"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                        }
                        if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["VERSION_NO"] != DBNull.Value)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "VERSION_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["VERSION_NO"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                        }
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "DOC_STATUS", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, iDocStatus.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "DOC_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_VarChar, sDocNo, Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsTransDetails, "DOC_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_VarChar, sDocDesc, Wrench_Shared.CEnumerator.DBManager.DBOperators.eDB_EQUAL);
                    }
                    sSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsTransDetails);
                    // Reads IDOC_ID again so both the statement and the document update use this
                    // row's id.
                    Int32.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["IDOC_ID"].ToString(), out iIDocId);
                    lsParams = new List<string>();
                    lsParams.Add(sSetStatement);
                    lsParams.Add(iTransId.ToString());
                    lsParams.Add(iIDocId.ToString());
                    // Statement 1008 takes, in order, the set clause, transmittal id and document
                    // id. It is only queued here and runs after the loop.
                    lsSQLBank.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1008, lsParams));
                    #region Change DMS State If Current Person Not In Process
                    // The document update runs at once for each row, before any queued detail
                    // statement executes.
                    CDocument cDocDT = new CDocument(ref moBaton);
                    dsTransDetails = new DataSet();
                    dsTransDetails = cDocDT.GetSchemaUpdateDocument();
                    // The column is added when the schema lacks it, because assigning a column a
                    // DataRow does not have throws.
                    if (!dsTransDetails.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                    {
                        dsTransDetails.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(Int32));
                    }
                    oDrInput = dsTransDetails.Tables["INPUT_MAIN"].NewRow();
                    // The row is keyed to the document-update process and the current document id.
                    oDrInput["PROCESS_ID"] = (int)Wrench_Shared.CEnumerator.ProcessIdentifier.DOCUMENT_UPDATE;
                    oDrInput["IDOC_ID"] = iIDocId;
                    // The user date takes precedence; otherwise only INWARD falls back to the
                    // computed date, so a TRANSMITTAL row with an empty date sends none.
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["EXPECTED_RCPT_DATE"].ToString().Length > 0)
                    {
                        oDrInput["EXPECTED_RCPT_DATE"] = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["EXPECTED_RCPT_DATE"].ToString(); ;
                    }
                    else if (iTransCategory == (int)Wrench_Shared.CEnumerator.TransCategorySYN.INWARD)
                    {
                        oDrInput["EXPECTED_RCPT_DATE"] = dtExpectedReceiptdt;
                    }
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["INT_APPR_STATUS_CODE"].ToString().Length > 0)
                    {
                        oDrInput["INT_APPR_STATUS_CODE"] = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["INT_APPR_STATUS_CODE"].ToString(); ;
                    }
                    // Set to 1 for every row passed to UpdateDocument.
                    oDrInput["SKIP_EDIT_SECURITY"] = 1;
                    dsTransDetails.Tables["INPUT_MAIN"].Rows.Add(oDrInput);
                    // Marks the new row as unchanged before it is passed to UpdateDocument.
                    dsTransDetails.AcceptChanges();
                    // Any single document failing aborts the whole method and rolls back the
                    // transaction.
                    if (cDocDT.UpdateDocument(dsTransDetails) == Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL)
                    {
                        return rtnCode;
                    }
                    #endregion
                }
                #region 'EXECUTE SQL'
                // The Count check skips execution when the input had no rows or every row was
                // skipped by continue.
                if (lsSQLBank.Count > 0 && oDb.ExecuteSQL(lsSQLBank) == Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL)
                {
                    return rtnCode;
                }

                #endregion
                // Logged before success is recorded, so an exception here still leaves rtnCode at
                // eRC_FAIL and causes rollback.
                LogOperation(Wrench_Shared.CEnumerator.LogOperations.RELEASE, iTransId, "Documents updated.");
                rtnCode = Wrench_Shared.CEnumerator.ReturnCode.eRC_SUCCESS;
            }
            catch (Exception oErr)
            {
                // Any exception becomes message 1 carrying its text; the method returns the
                // failure code instead of throwing.
                lsMessageParams = new List<string>();
                lsMessageParams.Add(oErr.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, lsMessageParams, 1));
            }
            finally
            {
                #region END TRANSACTION

                // Commit happens only when the work succeeded and a transaction was opened; every
                // other outcome with an open transaction rolls back.
                if (rtnCode == Wrench_Shared.CEnumerator.ReturnCode.eRC_SUCCESS)
                {
                    if (rtnCodeDB == Wrench_Shared.CEnumerator.ReturnCode.eRC_SUCCESS)
                    {
                        // Reset before the call, so the transaction is not ended twice.
                        rtnCodeDB = Wrench_Shared.CEnumerator.ReturnCode.eRC_NULL;

                        if (oDb.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.eDT_COMMIT) != Wrench_Shared.CEnumerator.ReturnCode.eRC_SUCCESS)
                        {
                            // oTools is used without a null check because success requires passing
                            // its creation in the try.
                            oTools.TransactionErrorLogger("Method Name : Update Transmittal Documents" + "\t" + " Transaction Commit Failed", null);
                            // A failed commit turns an otherwise successful result into failure.
                            rtnCode = Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL;
                        }
                    }
                }
                else
                {
                    if (rtnCodeDB == Wrench_Shared.CEnumerator.ReturnCode.eRC_SUCCESS)
                    {
                        rtnCodeDB = Wrench_Shared.CEnumerator.ReturnCode.eRC_NULL;

                        // Rollback can follow failures that happen before oTools is created, hence
                        // the fallback instance for logging.
                        if (oDb.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.eDT_ROLLBACK) != Wrench_Shared.CEnumerator.ReturnCode.eRC_SUCCESS)
                        {
                            (oTools ?? new Wrench_Utilities.CTools(ref moBaton)).TransactionErrorLogger("Method Name : Update Transmittal Documents" + "\t" + " Transaction Rollback Failed", null);
                            rtnCode = Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL;
                        }
                    }
                }

                #endregion

                // Closes the diagnostics opened at the start and drops references, whichever path
                // ended the try.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.CLOSE);
                oDiag = null;
                oDb = null;
                oTools = null;
                oDs = null;
                dsTransDetails = null;
                oDsUpdate = null;
                lsMessageParams = null;
                lsParams = null;
                lsSQLBank = null;
                oDrInput = null;
            }

            return rtnCode;
        }

        #region "Detach"
        /// <summary>
        /// Builds the empty input DataSet for detaching documents: INPUT_MAIN with PROCESS_ID and
        /// TRANS_ID, and INPUT_TRANS_DOC_DETAILS with PROCESS_ID and IDOC_ID. With no catch, any
        /// exception propagates after diagnostics close.
        /// </summary>
        public DataSet GetSchemaDetachTransmittalDocs()
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTools = null;
            DataSet oDs = null;
            DataTable oDt = null;

            try
            {
                oDiag.WrenchDiagnosis();

                oTools = new Wrench_Utilities.CTools(ref moBaton);
                oDt = new System.Data.DataTable();
                oDs = new DataSet();

                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, false, false, null, null, null, false);
                oTools.AddInputDataColumn(ref oDt, "TRANS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, false, false, null, null, null, false);

                oDs.Tables.Add(oDt);
                // PROCESS_ID alone is the key, so INPUT_MAIN accepts one row per process id;
                // adding a duplicate raises a constraint exception.
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                oDt = null;
                // The variable is reused for the second table only after the first has been added
                // to the DataSet.
                oDt = new DataTable();
                oDt.TableName = "INPUT_TRANS_DOC_DETAILS";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, false, false, null, null, null, false);
                oTools.AddInputDataColumn(ref oDt, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.eDT_Int, false, false, null, null, null, false);


                // The details table gets no primary key here.
                oDs.Tables.Add(oDt);
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.CLOSE);
                oDiag = null;
                oTools = null;
                oDt = null;
            }

            // Returned only when construction completed; on an exception this line is not reached.
            return oDs;
        }
        #endregion        

        #region "PRIVATE METHODS"

        #region "VALIDATIONS"

        /// <summary>
        /// Checks detach input: it must be non-null, have at least two tables, and both tables must
        /// pass ValidateInputDataTable for their listed columns and keys. Messages are collected in
        /// lsMessage and appended to moBaton in the finally block.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataDetachTransmittalDocs(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode rtnCode = Wrench_Shared.CEnumerator.ReturnCode.eRC_FAIL;

            string sTableName = string.Empty;
            string sColumnName = string.Empty;
            string sPrimaryKey = string.Empty;
            List<string> lsMessageParams = null;
            List<Wrench_Shared.CMessage> lsMessage = null;
            bool blnIsValidInput = false;
            bool blnIsValidInputTrasDocDetails = false;

            try
            {
                oDiag.WrenchDiagnosis();
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
                lsMessage = new List<Wrench_Shared.CMessage>();

                if (oDsInput != null)
                {
                    // Fewer than two tables adds WORKFLOW message 36 and returns failure before
                    // any table validation.
                    if (oDsInput.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WORKFLOW, 36, null, 1));
                        return rtnCode;
                    }

                    Wrench_Utilities.CTools ot = new Wrench_Utilities.CTools(ref moBaton);
                    //requested Format Validation
                    sTableName = "INPUT_MAIN";
                    sColumnName = "PROCESS_ID, TRANS_ID";
                    sPrimaryKey = "PROCESS_ID,TRANS_ID";
                    //validate the input data against data type, data length and required constraints
                    blnIsValidInput = ot.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, ref lsMessage, ref oDsInput, sTableName, sColumnName, sPrimaryKey, null);

                    //requested Format Validation
                    sTableName = "INPUT_TRANS_DOC_DETAILS";
                    sColumnName = "PROCESS_ID,IDOC_ID";
                    sPrimaryKey = "PROCESS_ID,IDOC_ID";
                    //validate the input data against data type, data length and required constraints
                    blnIsValidInputTrasDocDetails = ot.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, ref lsMessage, ref oDsInput, sTableName, sColumnName, sPrimaryKey, null);
                    // Success needs both tables valid; otherwise rtnCode stays eRC_FAIL.
                    if (blnIsValidInput)
                    {
                        if (blnIsValidInputTrasDocDetails)
                        {
                            rtnCode = Wrench_Shared.CEnumerator.ReturnCode.eRC_SUCCESS;
                        }
                    }
                }
                else
                {
                    // Null input adds message 2 and leaves the result as failure.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 2, null, 1));
                }
            }
            catch (Exception oErr)
            {
                lsMessageParams = new List<string>();
                lsMessageParams.Add(oErr.Message);
                // An exception becomes message 1 with its text, and the method reports failure.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, lsMessageParams, 1));
            }
            finally
            {
                if (lsMessage != null && lsMessage.Count > 0)
                {
                    // Runs on every path, including exceptions, so validation messages reach
                    // moBaton even when the method fails.
                    moBaton.Messages.AddRange(lsMessage);
                }

                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.CLOSE);
                lsMessageParams = null;
                lsMessage = null;
                oDiag = null;
            }

            return rtnCode;
        }


        #endregion
        #endregion
    }
}
