/*
 * Imports a legacy transmittal by copying a caller's input DataSet into the schemas that
 * CreateTransmittal, Release, UpdateCustomerWorkSpace and Acknowledge take, then running those
 * steps inside one database transaction. The INPUT_MAIN header row and the mail and
 * custom-property rows are copied across, and each document row gets version and user-revision
 * fields read from the database. Release runs only when a release date is given; the per-document
 * workspace updates and the optional acknowledgement run only inside that release step. A failing
 * step copies its PROCESS_DETAILS messages back into the input DataSet and returns FAILED, and the
 * finally block rolls the transaction back. The INPUT_MAIN row built for create, release and
 * acknowledge carries IS_LEGACY = 1.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using System.Web;

namespace PelvaNix
{
    #region CTransmittal
    public partial class CTransmittal
    {
        #region Create Legacy Transmittal
        /// <summary>
        /// Returns SUCCESS only when every step it runs succeeds and the commit succeeds; otherwise
        /// FAILED, with messages added to moBaton.Messages or merged into oDsInput's
        /// PROCESS_DETAILS table. All lookups and input checks happen before the transaction
        /// begins, so a failure there writes nothing.
        /// </summary>
        public CEnumerator.ReturnCode CreateLegacyTransmittal(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = null;
            // Starts as FAILED so every early return reports failure; it becomes SUCCESS only
            // after the commit.
            CEnumerator.ReturnCode oRet = CEnumerator.ReturnCode.FAILED;
            // Acts as the "transaction is open" flag: SUCCESS means BEGIN worked and neither
            // commit nor rollback has run yet. The finally block reads it to decide whether to
            // commit or roll back.
            CEnumerator.ReturnCode oRetCommit = CEnumerator.ReturnCode.FAILED;
            CDBManager oDbManager = null;
            DataSet oDsCreate = null;
            DataRow vDrCreate = null;
            DataSet oDsRelease = null;
            DataRow vDrRelease = null;
            DataSet oDsWorkSpace = null;
            DataRow vDrWorkSpace = null;
            DataSet oDsAcknowledge = null;
            DataRow vDrAcknowledge = null;
            DataSet oDsTransDetails = null;
            List<string> oParams = null;
            List<string> arLstMessageParam = null;

            int iProcessId = 0;
            string sSQL = string.Empty;
            // moBaton is the shared context passed by reference to each helper, and the messages
            // they raise collect in it.
            CTools oTools = new CTools(ref moBaton);

            try
            {
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                // Needs at least three tables and a non-empty INPUT_MAIN table. An input that
                // holds only INPUT_MAIN is rejected even when it has no documents.
                if (oDsInput == null
                    || oDsInput.Tables.Count < 3
                    || (!(oDsInput.Tables.Contains("INPUT_MAIN")))
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // No transaction is open yet, so the finally block neither commits nor rolls
                    // back on this path.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTALS, 2, null, 1));
                    return oRet;
                }
                oDsCreate = GetSchemaCreateTransmittal();

                oTools = new CTools(ref moBaton);

                // PROCESS_ID comes from the first table by position, not by name. A value that
                // does not parse leaves iProcessId at 0, and that 0 is then stamped on every row
                // built below.
                int.TryParse(oDsInput.Tables[0].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                // Every failure path below reads oDsCreate.Tables["PROCESS_DETAILS"], so the table
                // must exist before CreateTransmittal runs.
                if (!oDsCreate.Tables.Contains("PROCESS_DETAILS"))
                {
                    DataTable oDtProcess = new DataTable();
                    oDtProcess = oTools.CreateTableProcessDetails();
                    oDsCreate.Tables.Add(oDtProcess);
                }

                // The column is added only when the schema lacks it, so that the legacy flag can
                // be set on the row.
                if (!oDsCreate.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                {
                    oDsCreate.Tables["INPUT_MAIN"].Columns.Add("IS_LEGACY", typeof(int));
                }

                vDrCreate = oDsCreate.Tables["INPUT_MAIN"].NewRow();

                vDrCreate["PROCESS_ID"] = iProcessId;
                vDrCreate["TRANS_REF_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"];
                vDrCreate["TRANS_CATEGORY"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"];
                vDrCreate["TRANS_TYPE_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"];
                vDrCreate["PROJECT_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"];

                // Creation date falls back to the release date. For example, if TRANS_CREATED_ON
                // is empty and TRANS_RELEASED_ON holds a date, that date is used; if both are
                // empty, CREATED_ON is left unset.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CREATED_ON"].ToString().Length > 0)
                {
                    vDrCreate["CREATED_ON"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CREATED_ON"];
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_RELEASED_ON"].ToString().Length > 0)
                {
                    vDrCreate["CREATED_ON"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_RELEASED_ON"];
                }

                // LCS_CODE is copied only when its text is non-empty, so an empty or DBNull value
                // leaves the column unset.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString().Length > 0)
                {
                    vDrCreate["LCS_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"];
                }

                vDrCreate["IS_LEGACY"] = 1;

                oDsCreate.Tables["INPUT_MAIN"].Rows.Add(vDrCreate);
                int iTransType = 0;
                // TRANS_CATEGORY decides the branches below. Values 2 and 3 reject documents found
                // in DOC_INFO, and 1 and 2 choose where the expected date goes. A value that does
                // not parse becomes 0 and matches none of these branches.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"].ToString(), out iTransType);

                // DataTableCollection's string indexer returns null for a missing table name, so
                // an input with no document table skips this whole block.
                if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"] != null
                    && oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count > 0)
                {
                    for (int iCount = 0; iCount < oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count; iCount++)
                    {
                        // A new detail row is built for each input document; vDrCreate is reused
                        // and now points at this row.
                        vDrCreate = oDsCreate.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].NewRow();
                        vDrCreate["PROCESS_ID"] = iProcessId;
                        vDrCreate["IDOC_ID"] = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["IDOC_ID"];
                        vDrCreate["INT_REV_NO"] = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["INT_REV_NO"];

                        DataSet odsParams = new DataSet();
                        oDbManager = new CDBManager(ref moBaton);
                        // Both filters use EQUALTO, so the count below matches DOC_INFO rows with
                        // this exact document id and internal revision number.
                        CSQLManager.MakeParm(ref odsParams, "INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref odsParams, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                        // A match means the given revision is the one in DOC_INFO, so
                        // IS_OLD_REVISION is 0 and the lookup uses the document id alone. No match
                        // takes the else branch, which sets IS_OLD_REVISION to 1 and looks up by
                        // id and revision.
                        if (oDbManager.GetRowCount("DOC_INFO", "INT_REV_NO", odsParams) > 0)
                        {
                            // For categories 2 and 3, any document whose revision is found in
                            // DOC_INFO fails the whole import before the transaction begins.
                            if (iTransType == 2 ||
                                iTransType == 3)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTALS, 123, null, 1));
                                return oRet;
                            }

                            vDrCreate["IS_OLD_REVISION"] = 0;
                            oParams = new List<string>();
                            oParams.Add(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["IDOC_ID"].ToString());

                            // Query 1 takes only IDOC_ID as its parameter. FilterFields is given
                            // the five column names read below.
                            sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 1, oParams), "VERSION_NO,USER_REV_SERIES_ID,USER_REV_NO_VALUE,USER_REV_NO_STATUS,USER_REV_NO_INDEX");

                            oDsTransDetails = new DataSet();
                            oDsTransDetails = oDbManager.GetData(sSQL, false);

                            // A document with no version row fails the import with the same
                            // message used for bad input.
                            if (oDsTransDetails == null
                                || oDsTransDetails.Tables.Count < 1
                                || oDsTransDetails.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTALS, 2, null, 1));
                                return oRet;
                            }
                            // The unboxing cast requires a boxed Int32; any other type or DBNull
                            // throws, and the exception ends in the catch block with a FAILED
                            // result.
                            vDrCreate["VERSION_NO"] = (int)(oDsTransDetails.Tables[0].Rows[0]["VERSION_NO"]);

                            // The optional numeric fields are copied only when non-empty, to avoid
                            // unboxing DBNull. USER_REV_NO_VALUE is always copied as text, so
                            // DBNull becomes an empty string.
                            if (oDsTransDetails.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString().Length > 0)
                            {
                                vDrCreate["USER_REV_SERIES_ID"] = (int)(oDsTransDetails.Tables[0].Rows[0]["USER_REV_SERIES_ID"]);
                            }
                            vDrCreate["USER_REV_NO_VALUE"] = oDsTransDetails.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString();

                            if (oDsTransDetails.Tables[0].Rows[0]["USER_REV_NO_STATUS"].ToString().Length > 0)
                            {
                                vDrCreate["USER_REV_NO_STATUS"] = (int)(oDsTransDetails.Tables[0].Rows[0]["USER_REV_NO_STATUS"]);
                            }
                            if (oDsTransDetails.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString().Length > 0)
                            {
                                vDrCreate["USER_REV_NO_INDEX"] = (int)(oDsTransDetails.Tables[0].Rows[0]["USER_REV_NO_INDEX"]);
                            }
                        }
                        else
                        {
                            vDrCreate["IS_OLD_REVISION"] = 1;
                            oParams = new List<string>();
                            oParams.Add(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["IDOC_ID"].ToString());
                            oParams.Add(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["INT_REV_NO"].ToString());

                            // Query 2 takes IDOC_ID and INT_REV_NO as parameters, in that order.
                            // It reads the same five columns, and the same Int32 cast rules apply
                            // below.
                            sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 2, oParams), "VERSION_NO,USER_REV_SERIES_ID,USER_REV_NO_VALUE,USER_REV_NO_STATUS,USER_REV_NO_INDEX");

                            oDsTransDetails = new DataSet();
                            oDsTransDetails = oDbManager.GetData(sSQL, false);

                            if (oDsTransDetails == null
                                || oDsTransDetails.Tables.Count < 1
                                || oDsTransDetails.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTALS, 2, null, 1));
                                return oRet;
                            }
                            vDrCreate["VERSION_NO"] = (int)(oDsTransDetails.Tables[0].Rows[0]["VERSION_NO"]);

                            if (oDsTransDetails.Tables[0].Rows[0]["USER_REV_SERIES_ID"].ToString().Length > 0)
                            {
                                vDrCreate["USER_REV_SERIES_ID"] = (int)(oDsTransDetails.Tables[0].Rows[0]["USER_REV_SERIES_ID"]);
                            }

                            vDrCreate["USER_REV_NO_VALUE"] = oDsTransDetails.Tables[0].Rows[0]["USER_REV_NO_VALUE"].ToString();

                            if (oDsTransDetails.Tables[0].Rows[0]["USER_REV_NO_STATUS"].ToString().Length > 0)
                            {
                                vDrCreate["USER_REV_NO_STATUS"] = (int)(oDsTransDetails.Tables[0].Rows[0]["USER_REV_NO_STATUS"]);
                            }
                            if (oDsTransDetails.Tables[0].Rows[0]["USER_REV_NO_INDEX"].ToString().Length > 0)
                            {
                                vDrCreate["USER_REV_NO_INDEX"] = (int)(oDsTransDetails.Tables[0].Rows[0]["USER_REV_NO_INDEX"]);
                            }
                        }

                        // The same input column EXPECTED_RECEIVE_BACK_DATE feeds
                        // EXPECTED_RECEIVE_BACK_DATE for category 2 and EXPECTED_RCPT_DATE for
                        // category 1. For any other category the date is dropped.
                        if (iTransType == 2)
                        {
                            if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["EXPECTED_RECEIVE_BACK_DATE"].ToString().Length > 0)
                            {
                                vDrCreate["EXPECTED_RECEIVE_BACK_DATE"] = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["EXPECTED_RECEIVE_BACK_DATE"];
                            }
                        }
                        else if (iTransType == 1)
                        {
                            if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["EXPECTED_RECEIVE_BACK_DATE"].ToString().Length > 0)
                            {
                                vDrCreate["EXPECTED_RCPT_DATE"] = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iCount]["EXPECTED_RECEIVE_BACK_DATE"];
                            }
                        }

                        oDsCreate.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Rows.Add(vDrCreate);
                    }
                }

                // Mail rows are copied field by field with the shared PROCESS_ID; columns not
                // listed here are not carried over.
                if (oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"] != null
                    && oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Count > 0)
                {
                    for (int iCount = 0; iCount < oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Count; iCount++)
                    {
                        vDrCreate = oDsCreate.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].NewRow();
                        vDrCreate["PROCESS_ID"] = iProcessId;

                        vDrCreate["LOGIN_NAME"] = oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[iCount]["LOGIN_NAME"];
                        vDrCreate["USER_CATEGORY"] = oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[iCount]["USER_CATEGORY"];
                        vDrCreate["NO_OF_COPIES"] = oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[iCount]["NO_OF_COPIES"];

                        oDsCreate.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Add(vDrCreate);
                    }
                }
                
                // Custom property rows are copied the same way; the input table and the schema
                // table share the name TRANS_CUSTOM_PROPERTY.
                if (oDsInput.Tables["TRANS_CUSTOM_PROPERTY"] != null
                    && oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    for (int iCount = 0; iCount < oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows.Count; iCount++)
                    {
                        vDrCreate = oDsCreate.Tables["TRANS_CUSTOM_PROPERTY"].NewRow();

                        vDrCreate["PROCESS_ID"] = iProcessId;
                        vDrCreate["OBJECT_ID"] = oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows[iCount]["OBJECT_ID"];
                        vDrCreate["OBJECT_TYPE"] = oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows[iCount]["OBJECT_TYPE"];
                        vDrCreate["CHAR_FIELD"] = oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows[iCount]["CHAR_FIELD"];
                        vDrCreate["CHAR_VALUE"] = oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows[iCount]["CHAR_VALUE"];
                        vDrCreate["LOV_ID"] = oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows[iCount]["LOV_ID"];

                        oDsCreate.Tables["TRANS_CUSTOM_PROPERTY"].Rows.Add(vDrCreate);
                    }
                }
                // This CDBManager instance owns the transaction, and the commit and the finally
                // block use the same instance.
                oDbManager = new CDBManager(ref moBaton);

                // The transaction begins only after all input mapping and database lookups
                // succeed, so an earlier return leaves nothing to undo.
                oRetCommit = oDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);

                // On BEGIN failure oRetCommit stays FAILED, so the finally block neither commits
                // nor rolls back.
                if (oRetCommit == CEnumerator.ReturnCode.FAILED)
                {
                    return oRet;
                }

                // TRANS_ID is read back from oDsCreate's INPUT_MAIN row after this call, for both
                // release and acknowledge, so the new id must be present in that row.
                if (CreateTransmittal(oDsCreate) == CEnumerator.ReturnCode.FAILED)
                {
                    // Returns the step's messages to the caller: they are merged into an existing
                    // PROCESS_DETAILS table, or a renamed copy is added when the input has none.
                    if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsCreate.Tables["PROCESS_DETAILS"]);
                    }
                    else
                    {
                        DataTable oDtMessageInput = new DataTable();
                        oDtMessageInput = oDsCreate.Tables["PROCESS_DETAILS"].Copy();
                        oDtMessageInput.TableName = "PROCESS_DETAILS";

                        oDsInput.Tables.Add(oDtMessageInput);
                    }
                    // oRetCommit is still SUCCESS here, so the finally block rolls back the open
                    // transaction.
                    return oRet;
                }

                // Release and everything that depends on it, including the workspace updates and
                // the acknowledgement, run only when the input gives a release date.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_RELEASED_ON"].ToString().Length > 0)
                {
                    oDsRelease = GetSchemaRelease();

                    if (!oDsRelease.Tables.Contains("PROCESS_DETAILS"))
                    {
                        DataTable oDtProcess = new DataTable();
                        oDtProcess = oTools.CreateTableProcessDetails();
                        oDsRelease.Tables.Add(oDtProcess);
                    }

                    if (!oDsRelease.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                    {
                        oDsRelease.Tables["INPUT_MAIN"].Columns.Add("IS_LEGACY", typeof(int));
                    }

                    vDrRelease = oDsRelease.Tables["INPUT_MAIN"].NewRow();
                    vDrRelease["PROCESS_ID"] = iProcessId;
                    // Links the release to the transmittal just created, using the id taken from
                    // oDsCreate rather than from the input.
                    vDrRelease["TRANS_ID"] = oDsCreate.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"];
                    vDrRelease["RELEASED_ON"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_RELEASED_ON"];
                    vDrRelease["IS_LEGACY"] = 1;

                    oDsRelease.Tables["INPUT_MAIN"].Rows.Add(vDrRelease);

                    // A release failure returns its messages the same way as a create failure, and
                    // the finally block rolls back the transmittal already created.
                    if (Release(oDsRelease) == CEnumerator.ReturnCode.FAILED)
                    {
                        if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                        {
                            oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsRelease.Tables["PROCESS_DETAILS"]);
                        }
                        else
                        {
                            DataTable oDtMessageInput = new DataTable();
                            oDtMessageInput = oDsRelease.Tables["PROCESS_DETAILS"].Copy();
                            oDtMessageInput.TableName = "PROCESS_DETAILS";

                            oDsInput.Tables.Add(oDtMessageInput);
                        }
                        return oRet;
                    }
                    if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"] != null
                        && oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count > 0)
                    {
                        for (int iDocCount = 0; iDocCount < oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count; iDocCount++)
                        {
                            // Only documents with a non-empty APP_STAT_CODE get a workspace
                            // update; others are skipped without error.
                            if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iDocCount]["APP_STAT_CODE"].ToString().Length > 0)
                            {
                                // The workspace schema is fetched by reference for each qualifying
                                // document, and UpdateCustomerWorkSpace is called right after its
                                // row is added.
                                GetSchemaUpdateCustomerWorkSpace(ref oDsWorkSpace);

                                // Ensures the failure path below can read the workspace
                                // PROCESS_DETAILS table.
                                if (!oDsWorkSpace.Tables.Contains("PROCESS_DETAILS"))
                                {
                                    DataTable oDtWSProcess = new DataTable();
                                    oDtWSProcess = oTools.CreateTableProcessDetails();
                                    oDsWorkSpace.Tables.Add(oDtWSProcess);
                                }

                                vDrWorkSpace = oDsWorkSpace.Tables["INPUT_MAIN"].NewRow();
                                vDrWorkSpace["PROCESS_ID"] = iProcessId;
                                // These casts require IDOC_ID and INT_REV_NO to be typed Int32 in
                                // the input table; any other type or DBNull throws and ends in the
                                // catch block.
                                vDrWorkSpace["OBJECT_ID"] = (int)oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iDocCount]["IDOC_ID"];
                                vDrWorkSpace["OBJECT_TYPE"] = 0;
                                vDrWorkSpace["APP_STAT_CODE"] = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iDocCount]["APP_STAT_CODE"];
                                vDrWorkSpace["OBJECT_REV_NO"] = (int)oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iDocCount]["INT_REV_NO"];
                                // CLIENT_REF is set only when the input gives a non-empty client
                                // reference.
                                if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iDocCount]["CLIENT_REF_NO"].ToString().Length > 0)
                                {
                                    vDrWorkSpace["CLIENT_REF"] = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[iDocCount]["CLIENT_REF_NO"];
                                }
                                oDsWorkSpace.Tables["INPUT_MAIN"].Rows.Add(vDrWorkSpace);

                                // One failed document update stops the loop, returns FAILED and
                                // causes the rollback of the whole import.
                                if (UpdateCustomerWorkSpace(ref oDsWorkSpace) == CEnumerator.ReturnCode.FAILED)
                                {
                                    if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                                    {
                                        oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsWorkSpace.Tables["PROCESS_DETAILS"]);
                                    }
                                    else
                                    {
                                        DataTable oDtMessageInput = new DataTable();
                                        oDtMessageInput = oDsWorkSpace.Tables["PROCESS_DETAILS"].Copy();
                                        oDtMessageInput.TableName = "PROCESS_DETAILS";

                                        oDsInput.Tables.Add(oDtMessageInput);
                                    }
                                    return oRet;
                                }
                            }
                        }

                    }
                    // Being nested in the release block, an acknowledgement date is ignored when
                    // no release date is given.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ACKNOWLEDGED_ON"].ToString().Length > 0)
                    {
                        oDsAcknowledge = GetSchemaAcknowledge();

                        if (!oDsAcknowledge.Tables.Contains("PROCESS_DETAILS"))
                        {
                            DataTable oDtProcess = new DataTable();
                            oDtProcess = oTools.CreateTableProcessDetails();
                            oDsAcknowledge.Tables.Add(oDtProcess);
                        }

                        if (!oDsAcknowledge.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                        {
                            oDsAcknowledge.Tables["INPUT_MAIN"].Columns.Add("IS_LEGACY", typeof(int));
                        }

                        vDrAcknowledge = oDsAcknowledge.Tables["INPUT_MAIN"].NewRow();

                        vDrAcknowledge["PROCESS_ID"] = iProcessId;
                        vDrAcknowledge["TRANS_ID"] = oDsCreate.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"];
                        // The acknowledger is the current login held in moBaton, not a value from
                        // the input.
                        vDrAcknowledge["ACKNOWLEDGE_BY"] = moBaton.msLoginName;
                        vDrAcknowledge["ACKNOWLEDGE_ON"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ACKNOWLEDGED_ON"];

                        vDrAcknowledge["IS_LEGACY"] = 1;

                        oDsAcknowledge.Tables["INPUT_MAIN"].Rows.Add(vDrAcknowledge);

                        if (Acknowledge(oDsAcknowledge) == CEnumerator.ReturnCode.FAILED)
                        {
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsAcknowledge.Tables["PROCESS_DETAILS"]);
                            }
                            else
                            {
                                DataTable oDtMessageInput = new DataTable();
                                oDtMessageInput = oDsAcknowledge.Tables["PROCESS_DETAILS"].Copy();
                                oDtMessageInput.TableName = "PROCESS_DETAILS";

                                oDsInput.Tables.Add(oDtMessageInput);
                            }
                            return oRet;
                        }
                    }
                }
                // Sets the flag to FAILED before committing so the finally block will not commit
                // again or roll back. If the commit fails, the method returns FAILED with the flag
                // already cleared, so no rollback is attempted.
                if (oRetCommit == CEnumerator.ReturnCode.SUCCESS)
                {
                    oRetCommit = CEnumerator.ReturnCode.FAILED;
                    if (oDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        oTools.TransactionErrorLogger("Method Name : Create Legacy Transmittal" + "\t" + " Transaction Commit Failed");
                        return CEnumerator.ReturnCode.FAILED;
                    }
                }
                // Reached only after every requested step and the commit have succeeded.
                oRet = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception err)
            {
                // The exception text becomes a parameter of message 1. oRet stays FAILED, so the
                // finally block rolls back any open transaction and the method returns FAILED.
                List<string> oParam = new List<string>();
                oParam.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTALS, 1, oParam, 1));
            }
            finally
            {
                // Commits a transaction still marked open when the method succeeded; a failed
                // commit turns the result into FAILED.
                if (oRet == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (oRetCommit == CEnumerator.ReturnCode.SUCCESS)
                    {
                        oRetCommit = CEnumerator.ReturnCode.FAILED;
                        if (oDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name : Create Legacy Transmittal" + "\t" + " Transaction Commit Failed");
                            oRet = CEnumerator.ReturnCode.FAILED;
                        }
                    }
                }
                else if (oRetCommit == CEnumerator.ReturnCode.SUCCESS)
                {
                    oRetCommit = CEnumerator.ReturnCode.FAILED;
                    if (oDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        oTools.TransactionErrorLogger("Method Name : Create Legacy Transmittal" + "\t" + " Transaction Rollback Failed");
                        oRet = CEnumerator.ReturnCode.FAILED;
                    }
                }

                // Writes the EXIT diagnosis to pair with ENTRY. The null check covers an exception
                // thrown before oDiagnostics was assigned.
                if (oDiagnostics != null)
                {
                    oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                }
                oDiagnostics = null;

                arLstMessageParam = null;
            }
            return oRet;
        }
        #endregion

        /// <summary>
        /// Predicate that is true when a message's ProcessId differs from the ProcessId on
        /// moBaton's message collection, so it can pick out messages raised by another process.
        /// </summary>
        private bool IsMessageOfOtherProcess(CMessageDetail x)
        {
            return (!(x.ProcessId == this.moBaton.Messages.ProcessId));
        }
    }
    #endregion
}
