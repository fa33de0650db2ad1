/*
 * Copies an existing document into a new one. The request dataset names the source by IDOC_ID in
 * INPUT_MAIN, and any field the request leaves null is filled from the source's stored details. If
 * the request carries no custom properties or no correspondence recipients, those are read from
 * the database for the source and appended to the request. A new document is then created through
 * AddDocument from a subset of the fields, and the full INPUT_MAIN row is applied to it with
 * UpdateDocument. The caller's dataset is changed in place and ends up holding the new id in
 * IDOC_ID_NEW.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix {
    public partial class CDocument{
        /// <summary>
        /// Returns Success only when both the add and the later update get through. Every early
        /// return, and the catch path, hands back Error. The caller's oDsInput is changed along the
        /// way: null fields are filled, rows are appended, and the IDOC_ID_NEW column is added. A
        /// caller that keeps the dataset after a failure may therefore find it partly changed.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode SaveAsDocument(System.Data.DataSet oDsInput) {
            // The diagnostics object writes an entry trace here and an exit trace in the finally
            // block, so the two traces are paired on every path, including exceptions.
            CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
            // Starts at Error so that each guard below can return it unchanged. The value only
            // becomes Success as the last step of the try block.
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Error;
            CCustomProperties oCP = null;
            System.Collections.Generic.List<string> sParamArr = null;
            System.Collections.Generic.List<string> sParamArr_1 = null;
            System.Data.DataSet oDsOutput = null;
            System.Data.DataSet oDsUpdateInput = null;
            System.Data.DataSet oDsCustomProps = null;
            System.Data.DataSet oDsCustomProps_1 = null;
            System.Data.DataSet oDsOutf13 = null;
            System.Data.DataSet oDsOutput_1 = null;
            System.Data.DataRow oDataRowInput = null;
            System.Data.DataRow oDataRowInput_1 = null;
            System.Data.DataRow oDataRowInput_2 = null;
            Wrench_Utilities.CDBManager oDBManager = null;
            // Holds the source document id parsed from INPUT_MAIN.IDOC_ID. If parsing fails,
            // int.TryParse leaves it at 0, but the guard below returns before that value is used.
            int nDocId = -1;
            // Holds the id of the newly created document. It stays at -1 if AddDocument's output
            // has no IDOC_ID column or the value does not parse.
            int nDocId_1 = -1;
            // Filled from the GENO_KEY column after the backfill, so it holds the request's value
            // or else the source document's value.
            int nGenoKey = -1;
            System.Collections.Generic.List<Wrench_Shared.CEnumerator.Document.DocumentProperties> eDocProp = new System.Collections.Generic.List<Wrench_Shared.CEnumerator.Document.DocumentProperties>();
            try {
                oDiagn.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                // The request must have an INPUT_MAIN table with at least one row whose IDOC_ID
                // parses as an int. Only row 0 is ever read. A null dataset, a missing table, an
                // empty table or a non-numeric id all add message 2 of the document module and
                // return Error.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 1) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out nDocId)) {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC_DOCUMENT, ((int)(2)), ((System.Collections.Generic.List<string>)(null)), ((int)(1))), "", -1, -1, "", ((int)(Wrench_Shared.CEnumerator.Entities.USER)), null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.Error, ((System.Collections.Generic.List<Wrench_Shared.SubObject>)(null)));
                    return nReturnCode;
                }
                // ValidateSaveAsDocument gets the whole request, and any result other than Success
                // ends the save with Error. No message is added at this point.
                if (ValidateSaveAsDocument(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
                    return nReturnCode;
                }
                oDsOutput = new System.Data.DataSet();
                // Only DOC_BASE_LAYER is requested. The DOC_DETAILS table it produces supplies the
                // fallback values, DOC_TYPE, and the INT_REV_NO used by the custom-property query.
                eDocProp.Add(Wrench_Shared.CEnumerator.Document.DocumentProperties.DOC_BASE_LAYER);
                // Only an explicit Error result stops the save here. Other non-success codes let
                // it continue with whatever oDsOutput holds.
                if (((int)(GetDocumentDetails(nDocId, ref oDsOutput, eDocProp, -1, false, false))) == ((int)(Wrench_Shared.CEnumerator.ReturnCode.Error))) {
                    return nReturnCode;
                }
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // The backfill runs only when details came back with at least one row. Each
                // INPUT_MAIN column that is DBNull takes the source's value, so a caller can send
                // only the fields it wants to change. For example, a request with just IDOC_ID and
                // DOC_DESCRIPTION set copies everything else from the source. Values the caller
                // did send, including empty strings, are kept as they are.
                if (oDsOutput != null && oDsOutput.Tables.Count > 0 && oDsOutput.Tables["DOC_DETAILS"].Rows.Count > 0) {
                    if (oDsInput.Tables["INPUT_MAIN"] != null && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0) {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["DOC_NO"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["DOC_DESCRIPTION"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_OF_SHEETS"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_OF_SHEETS"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["NO_OF_SHEETS"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["SHEET_NO"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_SIZE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["SHEET_SIZE"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_STATUS"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_STATUS"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["DOC_STATUS"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["ORDER_ID"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["TEMPLATE_ID"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["REV_SERIES_ID"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["GENO_KEY"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["CLIENT_DOC_NO"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["VENDOR_DOC_NO"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PUBLISHED"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PUBLISHED"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["IS_PUBLISHED"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_OF_LIFE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["END_OF_LIFE"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"] == System.DBNull.Value) {
                            // This is the one mapping whose names differ: the request column
                            // DOC_WF_TEAM_ID is filled from the detail column WF_TEAM_ID.
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_WF_TEAM_ID"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["WF_TEAM_ID"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_DEPENDENT"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_DEPENDENT"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["IS_DEPENDENT"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTOCAD_SPACE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTOCAD_SPACE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["AUTOCAD_SPACE"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["DOC_ORIGIN_TYPE"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["DOC_ORIGIN"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["AREACODE_ID"];
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["SYSTEM_ID"];
                        }
                    }
                    // Commits the backfilled values, so that the INPUT_MAIN rows are in the
                    // Unchanged state when they are later merged into the update schema.
                    oDsInput.AcceptChanges();
                    // The correspondence backfill works the same way as INPUT_MAIN's, but only for
                    // the first correspondence row, and only when the request supplied one. It
                    // reads these columns from the same DOC_DETAILS row.
                    if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0) {
                        // PROCESS_ID is forced to 1 whatever the caller sent. This is the same
                        // value the code gives to the generated custom-property and recipient
                        // rows.
                        oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["PROCESS_ID"] = 1;
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_FROM"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_FROM"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["MAIL_FROM"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_TO"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_TO"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["MAIL_TO"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_CC"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_CC"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["MAIL_CC"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_RECEIPT_DATE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_RECEIPT_DATE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["MAIL_RECEIPT_DATE"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_SUBJECT"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_SUBJECT"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["MAIL_SUBJECT"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["MAIL_DIRECTION"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_REQUIRED"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_REQUIRED"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["REPLY_REQUIRED"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["GROUP_CAPTION"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["GROUP_CAPTION"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["GROUP_CAPTION"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["EXPECTED_REPLY_RECEIPT_DATE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["EXPECTED_REPLY_RECEIPT_DATE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["EXPECTED_REPLY_RECEIPT_DATE"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLAY_EXPECTED_FROM"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLAY_EXPECTED_FROM"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["REPLAY_EXPECTED_FROM"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["LETTER_DATE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["LETTER_DATE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["LETTER_DATE"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_STATUS"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_STATUS"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["REPLY_STATUS"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_ISSUE_DATE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_ISSUE_DATE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["CORR_ISSUE_DATE"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_RECEIVED_BY"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_RECEIVED_BY"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["REPLY_RECEIVED_BY"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_RECEIPT_DATE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_RECEIPT_DATE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["CORR_RECEIPT_DATE"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["TO_BE_REPLIED_BY"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["TO_BE_REPLIED_BY"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["TO_BE_REPLIED_BY"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["EXPECTED_REPLY_DATE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["EXPECTED_REPLY_DATE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["EXPECTED_REPLY_DATE"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_MODE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_MODE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["CORR_MODE"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["CORR_SOURCE"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["TRACK_MAIL"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["TRACK_MAIL"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["TRACK_MAIL"];
                        }
                        if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["IS_CONFIDENTIAL"] == System.DBNull.Value) {
                            oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["IS_CONFIDENTIAL"] = oDsOutput.Tables["DOC_DETAILS"].Rows[0]["IS_CONFIDENTIAL"];
                        }
                    }
                }
                // The key is read after the backfill, so a request without GENO_KEY uses the
                // source's key. If the value does not parse, int.TryParse sets nGenoKey to 0, and
                // that 0 is then passed to both custom-property queries.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out nGenoKey);
                // Custom properties are copied from the source only when the request has none. Any
                // property row sent by the caller replaces the copy entirely. The
                // DOCUMENT_CUSTOM_PROPERTY table itself must still exist in the request, because
                // copied rows are appended to it.
                if (oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"] == null || oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count <= 0) {
                    sParamArr = new System.Collections.Generic.List<string>();
                    sParamArr.Add(0.ToString());
                    sParamArr.Add(nGenoKey.ToString());
                    sParamArr.Add(0.ToString());
                    oDsCustomProps = new System.Data.DataSet();
                    // Query 2 takes the parameters 0, nGenoKey and 0. FilterFields limits its
                    // result to the CHAR_FIELD_CONVERTED and CHAR_FIELD columns, and only the
                    // first row of that result is used.
                    oDsCustomProps = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC_CUSTOM_PROPERTIES, 2, sParamArr), "CHAR_FIELD_CONVERTED,CHAR_FIELD"), false);
                    // The copy goes ahead only if the first row's CHAR_FIELD_CONVERTED is
                    // non-blank after trimming. If no row comes back, or the value is blank, no
                    // properties are copied.
                    if (oDsCustomProps != null && oDsCustomProps.Tables.Count > 0 && oDsCustomProps.Tables[0].Rows.Count > 0 && oDsCustomProps.Tables[0].Rows[0]["CHAR_FIELD_CONVERTED"].ToString().Trim().Length > 0) {
                        sParamArr = new System.Collections.Generic.List<string>();
                        sParamArr.Add(0.ToString());
                        sParamArr.Add(nGenoKey.ToString());
                        sParamArr.Add(nDocId.ToString());
                        // INT_REV_NO comes from the first table of the details result, which makes
                        // the query read the values of the source's current revision.
                        sParamArr.Add(oDsOutput.Tables[0].Rows[0]["INT_REV_NO"].ToString());
                        sParamArr.Add(oDsCustomProps.Tables[0].Rows[0]["CHAR_FIELD_CONVERTED"].ToString());
                        sParamArr.Add(oDsCustomProps.Tables[0].Rows[0]["CHAR_FIELD"].ToString());
                        sParamArr.Add(moBaton.msLoginName);
                        sParamArr.Add(0.ToString());
                        oCP = new CCustomProperties(ref moBaton);
                        // Both custom-object table names are passed to query 40, with the boolean
                        // flag set first to false and then to true. The query takes ten parameters
                        // in a fixed order.
                        sParamArr.Add(oCP.GetCustomObjectTableName(0, false));
                        sParamArr.Add(oCP.GetCustomObjectTableName(0, true));
                        oDsCustomProps_1 = new System.Data.DataSet();
                        oDsCustomProps_1 = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC_CUSTOM_PROPERTIES, 40, sParamArr), false);
                        if (oDsCustomProps_1 != null && oDsCustomProps_1.Tables.Count > 0 && oDsCustomProps_1.Tables[0].Rows.Count > 0) {
                            // Each row returned becomes one property row for the new document. It
                            // is keyed by nGenoKey with OBJECT_TYPE 10, and CHAR_FIELD is taken
                            // from the query's FIELD_NAME column.
                            for (int i = 0; i < (oDsCustomProps_1.Tables[0].Rows.Count); i++) {
                                oDataRowInput = oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].NewRow();
                                oDataRowInput["PROCESS_ID"] = 1;
                                oDataRowInput["OBJECT_ID"] = nGenoKey;
                                oDataRowInput["OBJECT_TYPE"] = 10;
                                oDataRowInput["CHAR_FIELD"] = oDsCustomProps_1.Tables[0].Rows[i]["FIELD_NAME"];
                                oDataRowInput["CHAR_VALUE"] = oDsCustomProps_1.Tables[0].Rows[i]["CHAR_VALUE"];
                                oDataRowInput["LOV_ID"] = oDsCustomProps_1.Tables[0].Rows[i]["LOV_ID"];
                                oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Add(oDataRowInput);
                            }
                        }
                    }
                }
                // Recipients are copied from the source only when the request lists none. Two
                // queries feed the list. Rows from query 234 are stored with RECIPIENTS_MODE 1 and
                // keep their READ_STATUS. As with properties, the CORRESPONDENCE_RECIPIENTS table
                // must exist in the request.
                if (oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"] == null || oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count <= 0) {
                    sParamArr = new System.Collections.Generic.List<string>();
                    sParamArr.Add(nDocId.ToString());
                    oDsOutf13 = new System.Data.DataSet();
                    oDsOutf13 = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC_DOCUMENT, 234, sParamArr), false);
                    if (oDsOutf13 != null && oDsOutf13.Tables.Count > 0 && oDsOutf13.Tables[0].Rows.Count > 0) {
                        for (int i = 0; i < (oDsOutf13.Tables[0].Rows.Count); i++) {
                            oDataRowInput_1 = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].NewRow();
                            oDataRowInput_1["PROCESS_ID"] = 1;
                            oDataRowInput_1["IDOC_ID"] = nDocId;
                            oDataRowInput_1["RECIPIENTS_TYPE"] = oDsOutf13.Tables[0].Rows[i]["RECIPIENTS_TYPE"];
                            oDataRowInput_1["RECIPIENTS"] = oDsOutf13.Tables[0].Rows[i]["RECIPIENTS"];
                            oDataRowInput_1["READ_STATUS"] = oDsOutf13.Tables[0].Rows[i]["READ_STATUS"];
                            oDataRowInput_1["RECIPIENTS_MODE"] = 1;
                            // GROUP_TYPE 1 and GROUP_ID 0 are fixed for every copied recipient, in
                            // both modes.
                            oDataRowInput_1["GROUP_TYPE"] = 1;
                            oDataRowInput_1["GROUP_ID"] = 0;
                            oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Add(oDataRowInput_1);
                        }
                    }
                    // The parameter list and the result set are created again here, so query 233
                    // gets a fresh single-value list holding the source id.
                    sParamArr = new System.Collections.Generic.List<string>();
                    sParamArr.Add(nDocId.ToString());
                    oDsOutf13 = new System.Data.DataSet();
                    // Query 233 yields rows stored with RECIPIENTS_MODE 2. These rows carry no
                    // READ_STATUS, so that column stays at its default.
                    oDsOutf13 = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC_DOCUMENT, 233, sParamArr), false);
                    if (oDsOutf13 != null && oDsOutf13.Tables.Count > 0 && oDsOutf13.Tables[0].Rows.Count > 0) {
                        for (int i = 0; i < (oDsOutf13.Tables[0].Rows.Count); i++) {
                            oDataRowInput_1 = oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].NewRow();
                            oDataRowInput_1["PROCESS_ID"] = 1;
                            oDataRowInput_1["IDOC_ID"] = nDocId;
                            oDataRowInput_1["RECIPIENTS_TYPE"] = oDsOutf13.Tables[0].Rows[i]["RECIPIENTS_TYPE"];
                            oDataRowInput_1["RECIPIENTS"] = oDsOutf13.Tables[0].Rows[i]["RECIPIENTS"];
                            oDataRowInput_1["RECIPIENTS_MODE"] = 2;
                            oDataRowInput_1["GROUP_TYPE"] = 1;
                            oDataRowInput_1["GROUP_ID"] = 0;
                            oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Add(oDataRowInput_1);
                        }
                    }
                }
                // Commits the rows appended above, so every request table is Unchanged before it
                // is projected into the add schema.
                oDsInput.AcceptChanges();
                oDsOutput_1 = new System.Data.DataSet();
                // GetSchemaAddDocument supplies empty tables with the shape AddDocument expects.
                // Only one INPUT_MAIN row is built for it.
                oDsOutput_1 = GetSchemaAddDocument();
                oDataRowInput_2 = oDsOutput_1.Tables["INPUT_MAIN"].NewRow();
                oDataRowInput_2["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                // DBNull.ToString() returns an empty string, so each length check skips null
                // fields and leaves the schema default in place. A field that holds an empty
                // string is skipped too.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString().Length > 0) {
                    oDataRowInput_2["GENO_KEY"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Length > 0) {
                    oDataRowInput_2["DOC_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"];
                }
                // DOC_TYPE is taken from the original when its details came back and cannot be
                // overridden by the request.
                if (oDsOutput != null && oDsOutput.Tables.Count > 0 && oDsOutput.Tables[0].Rows.Count > 0) {
                    oDataRowInput_2["DOC_TYPE"] = oDsOutput.Tables[0].Rows[0]["DOC_TYPE"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Length > 0) {
                    oDataRowInput_2["SHEET_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_OF_SHEETS"].ToString().Length > 0) {
                    oDataRowInput_2["NO_OF_SHEETS"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["NO_OF_SHEETS"];
                }
                // REV_NO_INDEX is always 0 for the copy, whatever revision the source had.
                oDataRowInput_2["REV_NO_INDEX"] = 0;
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"].ToString().Length > 0) {
                    oDataRowInput_2["REV_SERIES_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"].ToString().Length > 0) {
                    oDataRowInput_2["DOC_ORIGIN_TYPE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"].ToString().Length > 0) {
                    oDataRowInput_2["DOC_ORIGIN"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"];
                }
                // WRENCH_DOC_ID records the source document's id on the new one.
                oDataRowInput_2["WRENCH_DOC_ID"] = nDocId;
                oDsOutput_1.Tables["INPUT_MAIN"].Rows.Add(oDataRowInput_2);
                if (oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"] != null && oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"].Rows.Count > 0) {
                    // The projection keeps only the six property columns, taken from every
                    // property row, whether the caller sent it or it was copied above. With
                    // MissingSchemaAction.Ignore, any of those columns that the target table lacks
                    // is dropped rather than added.
                    oDsOutput_1.Tables["DOCUMENT_CUSTOM_PROPERTY"].Merge(new System.Data.DataView(oDsInput.Tables["DOCUMENT_CUSTOM_PROPERTY"]).ToTable(false, new string[] { "PROCESS_ID", "OBJECT_ID", "OBJECT_TYPE", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }), false, System.Data.MissingSchemaAction.Ignore);
                }
                if (oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"] != null && oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Count > 0) {
                    // Unlike INPUT_MAIN, these correspondence columns are copied unconditionally,
                    // so null values pass through as DBNull.
                    oDataRowInput_2 = oDsOutput_1.Tables["INPUT_DOC_CORRESPONDENCE"].NewRow();
                    oDataRowInput_2["PROCESS_ID"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["PROCESS_ID"];
                    oDataRowInput_2["MAIL_FROM"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_FROM"];
                    oDataRowInput_2["MAIL_TO"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_TO"];
                    oDataRowInput_2["MAIL_CC"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_CC"];
                    oDataRowInput_2["MAIL_RECEIPT_DATE"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_RECEIPT_DATE"];
                    oDataRowInput_2["MAIL_SUBJECT"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_SUBJECT"];
                    oDataRowInput_2["MAIL_DIRECTION"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["MAIL_DIRECTION"];
                    oDataRowInput_2["REPLY_REQUIRED"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_REQUIRED"];
                    oDataRowInput_2["GROUP_CAPTION"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["GROUP_CAPTION"];
                    oDataRowInput_2["EXPECTED_REPLY_RECEIPT_DATE"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["EXPECTED_REPLY_RECEIPT_DATE"];
                    oDataRowInput_2["REPLAY_EXPECTED_FROM"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLAY_EXPECTED_FROM"];
                    oDataRowInput_2["LETTER_DATE"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["LETTER_DATE"];
                    oDataRowInput_2["CORR_ISSUE_DATE"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_ISSUE_DATE"];
                    oDataRowInput_2["REPLY_RECEIVED_BY"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["REPLY_RECEIVED_BY"];
                    oDataRowInput_2["CORR_RECEIPT_DATE"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_RECEIPT_DATE"];
                    oDataRowInput_2["TO_BE_REPLIED_BY"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["TO_BE_REPLIED_BY"];
                    oDataRowInput_2["EXPECTED_REPLY_DATE"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["EXPECTED_REPLY_DATE"];
                    oDataRowInput_2["CORR_MODE"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_MODE"];
                    oDataRowInput_2["CORR_SOURCE"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"];
                    oDataRowInput_2["TRACK_MAIL"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["TRACK_MAIL"];
                    oDataRowInput_2["IS_CONFIDENTIAL"] = oDsInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["IS_CONFIDENTIAL"];
                    oDsOutput_1.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Add(oDataRowInput_2);
                }
                if (oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"] != null && oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Count > 0) {
                    // Recipients are grouped on six columns and the first row of each group is
                    // kept. For example, two rows that differ only in READ_STATUS collapse into
                    // one, and the first row's status wins. ToTable(true, …) then drops any rows
                    // that are still duplicates across the seven listed columns. Field<int> needs
                    // non-null int values in the key columns. A null or a different type throws,
                    // and the catch reports that as Error.
                    oDsOutput_1.Tables["CORRESPONDENCE_RECIPIENTS"].Merge(new System.Data.DataView(System.Data.DataTableExtensions.CopyToDataTable(from row in oDsInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Cast<System.Data.DataRow>() group row by new { ProcessId = row.Field<int>("PROCESS_ID"), RecipientsType = row.Field<int>("RECIPIENTS_TYPE"), Recipients = row.Field<string>("RECIPIENTS"), RecipientsMode = row.Field<int>("RECIPIENTS_MODE"), GroupType = row.Field<int>("GROUP_TYPE"), GroupId = row.Field<int>("GROUP_ID") } into recipientGroup select recipientGroup.OrderBy((r) => { return r.Field<int>("PROCESS_ID"); }).First())).ToTable(true, new string[] { "PROCESS_ID", "RECIPIENTS_TYPE", "RECIPIENTS", "READ_STATUS", "RECIPIENTS_MODE", "GROUP_TYPE", "GROUP_ID" }));
                }
                // Commits the add tables before AddDocument is called. AddDocument gets the
                // dataset by ref, with false and true as its two flags.
                oDsOutput_1.AcceptChanges();
                if (((int)(AddDocument(ref oDsOutput_1, false, true))) == ((int)(Wrench_Shared.CEnumerator.ReturnCode.Error))) {
                    return nReturnCode;
                }
                // The new id is read back from INPUT_MAIN of the dataset that AddDocument leaves
                // behind. If that column is absent, nDocId_1 stays -1.
                if (oDsOutput_1.Tables["INPUT_MAIN"].Columns.Contains("IDOC_ID")) {
                    int.TryParse(oDsOutput_1.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out nDocId_1);
                }
                // A second pass applies the full backfilled INPUT_MAIN row to the new document.
                // This covers fields the add row did not carry, such as DOC_DESCRIPTION or
                // DOC_STATUS.
                oDsUpdateInput = GetSchemaUpdateDocument();
                oDsUpdateInput.Tables["INPUT_MAIN"].Merge(oDsInput.Tables["INPUT_MAIN"]);
                // The merged row still holds the source's IDOC_ID, so it is pointed at the new
                // document before the update. Without this step the update would target the source
                // document.
                oDsUpdateInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"] = nDocId_1;
                oDsUpdateInput.AcceptChanges();
                if (((int)(UpdateDocument(oDsUpdateInput, false, false))) == ((int)(Wrench_Shared.CEnumerator.ReturnCode.Error))) {
                    return nReturnCode;
                }
                // The new id is written back into the caller's own dataset, so the caller can read
                // it after the call returns. The column is added only if it is absent, which keeps
                // a repeated call on the same dataset from failing.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IDOC_ID_NEW")) {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("IDOC_ID_NEW", typeof(int));
                }
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID_NEW"] = nDocId_1;
                oDsInput.AcceptChanges();
                nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
            } catch (System.Exception ex) {
                // Any exception is turned into message 1 of the document module, with the
                // exception text as its only parameter. nReturnCode stays at Error.
                sParamArr_1 = new System.Collections.Generic.List<string>();
                sParamArr_1.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC_DOCUMENT, ((int)(1)), sParamArr_1, ((int)(1))), "", -1, -1, "", ((int)(Wrench_Shared.CEnumerator.Entities.USER)), null, Wrench_Shared.CEnumerator.MessageType.ERROR, null, Wrench_Shared.CEnumerator.ReturnCode.Error, ((System.Collections.Generic.List<Wrench_Shared.SubObject>)(null)));
            } finally {
                // The exit trace is logged on success, on early return and after an exception.
                oDiagn.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagn = null;
                sParamArr_1 = null;
                sParamArr = null;
                oDsOutput = null;
                oDsUpdateInput = null;
                oDsCustomProps = null;
                oDsCustomProps_1 = null;
                oDsOutf13 = null;
                oDsOutput_1 = null;
                oDataRowInput = null;
                oDataRowInput_1 = null;
                oDataRowInput_2 = null;
                oDBManager = null;
                eDocProp = null;
            }
            // After the catch this returns Error. After a full run it returns the Success set as
            // the try block's final step.
            return nReturnCode;
        }
    }
}
