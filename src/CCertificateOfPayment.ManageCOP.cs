/*
 * Turns one certificate-of-payment change request into SQL statements and audit entries, without
 * running any of them. ManageCOP first validates the request. It then walks five optional child
 * lists in a fixed order: attachments, items, other payment heads, bank instruments and linked
 * objects. Each entry's OPERATION_ID picks one of three statements: an insert built from a DataSet
 * of column parameters, a numbered delete, or a numbered update whose SET clause holds only the
 * supplied columns. Statements collect in a local list and reach the caller's psQuery only after
 * every section succeeds, while audit rows go into olstLogs as each entry is handled. A failed
 * upload, a failed required lookup or an exception returns Fail and adds an error message to
 * moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Newtonsoft.Json;

using Wrench_DataContract.CertificateOfPayment;
using Wrench_DataContract.Document;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.Modules;
using static Wrench_Shared.CEnumerator.Objects;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_SQLBank.CSQLManager;
using static Wrench_Utilities.CTools;
using DataTypes = Wrench_Shared.CEnumerator.DBManager.DataTypes;

namespace PelvaNix
{
    public partial class CCertificateOfPayment
    {
        #region Create Certificate of Payment - Private

        /// <summary>
        /// Builds, but never runs, the SQL for one certificate's changes. Generated statements are
        /// appended to psQuery, and audit rows are appended to olstLogs, so the caller can execute
        /// and log them as one unit. Returns Success only after every section has been processed;
        /// any failure leaves psQuery untouched, because statements are collected in lstValues
        /// first.
        /// </summary>
        private CEnumerator.ReturnCode ManageCOP(
            Wrench_DataContract.CertificateOfPayment.COP ocop,
            ref List<string> psQuery,
            ref List<LogDetails> olstLogs)
        {
            //LocalVariables
            CEnumerator.ReturnCode functionReturn = CEnumerator.ReturnCode.Fail;
            // Diagnostics share the request context moBaton; the Enter trace is written inside the
            // try and the matching Exit trace in the finally block.
            CDiagnostics diag = new CDiagnostics(ref moBaton);
            // dbMgr serves only the single-field lookups: document revision, commitment rate, and
            // stored item quantities.
            CDBManager dbMgr = new CDBManager(ref moBaton);
            // oTools supplies the server timestamps used for the ATTACHED_ON, LAST_EDITED_ON and
            // CREATED_ON columns, and records every audit entry into olstLogs.
            CTools oTools = new CTools(ref moBaton);
            // Created only when the attachment list has entries, because only the attachment
            // section uploads files.
            CDocument odoc;
            // Rebuilt as a new DataSet for each entry, so columns from one entry never leak into
            // the next statement or audit record.
            DataSet dsParm;
            // Holds only the WHERE filter for field lookups, kept apart from dsParm so the filter
            // column never becomes an insert or SET column.
            DataSet dsPayment;
            // Filled only in the catch block, where it carries the exception message into the
            // save-error text.
            List<string> lstParameter = null;
            // Collects every generated statement in processing order; it is handed to psQuery only
            // at the end, after all sections have succeeded.
            List<string> lstValues = new List<string>();
            // Positional arguments for the numbered delete and update statements; their order must
            // match the statement's placeholders.
            List<string> lstAuxParms = null;
            // copId is fixed for the whole call; every child row and every audit entry is keyed to
            // it.
            int copId = -1;
            // cOPItemId is reused across the item, other-payment and bank-instrument sections;
            // each Add branch overwrites it with a fresh id before use.
            int cOPItemId = -1;
            // Recomputed for each added or updated item, so a value left from a previous entry is
            // never written.
            decimal approvedQuantity = decimal.MinusOne;
            // Used only when an update omits QUANTITY; it then holds the stored value, or zero if
            // the read fails.
            decimal storedQuantity = decimal.Zero;
            // Used only when an update omits OPENING_QUANTITY; it then holds the stored value, or
            // zero if the read fails.
            decimal storedOpeningQuantity = decimal.Zero;
            // Overwritten by the RATE lookup before every item insert; the -1 start value is never
            // written, because a failed lookup leaves the method first.
            decimal rate = decimal.MinusOne;
            // Receives the id that ManageFile returns; that id then becomes the attachment's
            // OBJECT_ID.
            int destinationObjectRevisionNumber = -1;
            // internalRevNumber is -1 for an added file and is read from DOC_INFO for an added
            // document, so each row carries the revision of its own object.
            int internalRevNumber = -1;

            // Every early exit below jumps to the exit label, so functionReturn stays Fail unless
            // the end of the try block is reached.
            try
            {
                //Start Diag
                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                //Initialize Variable
                dbMgr = new CDBManager(ref moBaton);

                //Validate
                if (ValidateManageCOP(ocop) != CEnumerator.ReturnCode.Success) { goto exit; }

                // Value is read without a null check, so ValidateManageCOP must guarantee COP_ID
                // is present; otherwise this throws and the catch reports a save error.
                copId = ocop.copDetails.COP_ID.Value;

                #region Attachment
                // Each section is optional; a null or empty list simply contributes no statements.
                if (ocop.copAttachments != null && ocop.copAttachments.Count > 0)
                {
                    // One document manager is reused for every upload in the loop.
                    odoc = new CDocument(ref moBaton);
                    // Entries are handled in list order, so their statements and audit rows appear
                    // in the same order.
                    for (int i = 0; i < ocop.copAttachments.Count; i++)
                    {
                        // OPERATION_ID selects Add, Delete or Update; any other value is ignored
                        // silently for that entry.
                        if (ocop.copAttachments[i].OPERATION_ID == (int)CEnumerator.OperationType.Create)
                        {
                            // Only attachments whose OBJECT_TYPE equals Objects.Document take the
                            // upload path; every other type must already exist and have its
                            // revision looked up.
                            if (ocop.copAttachments[i].OBJECT_TYPE == (int)CEnumerator.Objects.Document)
                            {
                                // Reset before each upload because ManageFile writes the new
                                // object's id back through this ref parameter.
                                destinationObjectRevisionNumber = -1;
                                // A null or zero-length FILE_URL skips the upload. The attachment
                                // row is then written with the OBJECT_ID from the request and a
                                // revision of -1.
                                if (ocop.copAttachments[i].FILE_URL != null && ocop.copAttachments[i].FILE_URL.Length > 0)
                                {
                                    // A document with an empty FILE_URL skips the upload and keeps
                                    // the OBJECT_ID it was sent with.
                                    if (odoc.ManageFile(
                                        CEnumerator.Document.DocumentType.GeneralDocument,
                                        ocop.copAttachments[i].FILE_NAME,
                                        ocop.copAttachments[i].FILE_URL, "", 0,
                                        ref destinationObjectRevisionNumber, "", -1, "", "", decimal.Zero, decimal.Zero, 0f,
                                        null, -1, -1) != CEnumerator.ReturnCode.Success)
                                    {
                                        //Error Handling - Upload Failed
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Messages.UploadFailed, null),
                                             "", -1, -1, "",
                                             1, null,
                                             CEnumerator.MessageType.Error);
                                        // Leaving here returns Fail, and none of the statements
                                        // built so far reach psQuery; an uploaded file is not
                                        // rolled back by this method.
                                        goto exit;
                                    }

                                    // The id returned by the upload replaces the client's
                                    // OBJECT_ID, so the attachment row and audit entry point to
                                    // the stored file.
                                    ocop.copAttachments[i].OBJECT_ID = destinationObjectRevisionNumber;
                                }

                                // A file has no revision of its own.
                                internalRevNumber = -1;
                            }
                            else
                            {
                                // The filter uses the attachment's OBJECT_ID as IDOC_ID, so
                                // OBJECT_ID must be present here; a null throws and ends in the
                                // save-error path.
                                dsParm = new DataSet();
                                // Only an exact IDOC_ID match is read; internalRevNumber receives
                                // INT_REV_NO from that row.
                                MakeParm(ref dsParm, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, ocop.copAttachments[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                // Reads the current internal revision of the existing document so
                                // the attachment is pinned to that revision in OBJECT_REV_NO.
                                if (dbMgr.GetFieldValue("DOC_INFO", "INT_REV_NO", ref internalRevNumber, dsParm) != CEnumerator.ReturnCode.Success)
                                {
                                    // The upload-failed message is also used when this revision
                                    // lookup fails, and the whole save stops with Fail.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Messages.UploadFailed, null),
                                        "", -1, -1, "",
                                        1, null,
                                        CEnumerator.MessageType.Error);

                                    // Statements gathered for earlier entries are dropped along
                                    // with this one, but audit rows already appended to olstLogs
                                    // remain there.
                                    goto exit;
                                }
                            }

                            // This insert block is shared by both attachment branches; by this
                            // point OBJECT_ID and internalRevNumber hold their final values.
                            dsParm = new DataSet();
                            // Every attachment row is tied to the certificate being saved through
                            // copId.
                            MakeParm(ref dsParm, "COP_ID", CEnumerator.DBManager.DataTypes.Int, copId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // For an uploaded file this is the id returned by ManageFile;
                            // otherwise it is the id sent in the request.
                            MakeParm(ref dsParm, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, ocop.copAttachments[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // OBJECT_TYPE is read with .Value, so an attachment without a type
                            // throws and the save returns Fail.
                            MakeParm(ref dsParm, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int, ocop.copAttachments[i].OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // Holds -1 for the upload path and the DOC_INFO revision for other
                            // object types.
                            MakeParm(ref dsParm, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Int, internalRevNumber.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // DESCRIPTION is passed as given, including null, unlike the update
                            // branch, which skips a null description.
                            MakeParm(ref dsParm, "ATTACHMENT_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, ocop.copAttachments[i].DESCRIPTION, CEnumerator.DBManager.DBOperators.Equal);
                            // The attaching user is the current user from the request context, not
                            // a value from the request.
                            MakeParm(ref dsParm, "ATTACHED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The timestamp is taken on the server at build time, not when the
                            // statement is later executed.
                            MakeParm(ref dsParm, "ATTACHED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeToSec, false, CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);

                            // Insert for COP_ATTACHMENTS; the row is identified by COP_ID,
                            // OBJECT_ID and OBJECT_TYPE together.
                            lstValues.Add(GetSQL("COP_ATTACHMENTS", dsParm));

                            // The NewRow audit receives the same parameter set as the insert, so
                            // the logged values match what will be written.
                            oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                (CEnumerator.Objects)ocop.copAttachments[i].OBJECT_TYPE.Value,
                                ocop.copAttachments[i].OBJECT_ID.Value,
                                (int)CEnumerator.AuditType.NewRow,
                                "COP_ATTACHMENTS",
                                "COP_ID", "", dsParm,
                                "", false);
                        }
                        else if (ocop.copAttachments[i].OPERATION_ID == (int)CEnumerator.OperationType.Delete)
                        {
                            // Delete statement 2007 takes its parameters positionally: COP id,
                            // object id, object type, in that order.
                            lstAuxParms = new List<string>();
                            // The certificate id comes first, as statement 2007 expects.
                            lstAuxParms.Add(copId.ToString());
                            // A null OBJECT_ID throws on .Value, and the catch turns it into a
                            // save error.
                            lstAuxParms.Add(ocop.copAttachments[i].OBJECT_ID.Value.ToString());
                            // The object type completes the composite key, so only the matching
                            // link row is removed.
                            lstAuxParms.Add(ocop.copAttachments[i].OBJECT_TYPE.Value.ToString());
                            // The numbered template is taken from the BizLogic statement bank and
                            // filled with the three positional values.
                            lstValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2007, lstAuxParms));

                            // The audit filter text mirrors the composite key used by the delete
                            // statement.
                            oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.CertificateOfPayment,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                (CEnumerator.Objects)ocop.copAttachments[i].OBJECT_TYPE.Value,
                                ocop.copAttachments[i].OBJECT_ID.Value,
                                (int)CEnumerator.AuditType.DeleteRow,
                                "COP_ATTACHMENTS",
                                "",
                                "OBJECT_TYPE = " + ocop.copAttachments[i].OBJECT_TYPE + " AND OBJECT_ID = " + ocop.copAttachments[i].OBJECT_ID +
                                " AND COP_ID = " + copId,
                                null, "", false);

                        }
                        else if (ocop.copAttachments[i].OPERATION_ID == (int)CEnumerator.OperationType.Update)
                        {
                            // Starts empty, so the emptiness check below can tell whether any
                            // column was supplied.
                            dsParm = new DataSet();

                            // A null DESCRIPTION means "leave unchanged"; only supplied columns
                            // enter the SET clause.
                            if (ocop.copAttachments[i].DESCRIPTION != null)
                            {
                                // A supplied empty string still counts as a value and clears the
                                // description.
                                MakeParm(ref dsParm, "ATTACHMENT_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, ocop.copAttachments[i].DESCRIPTION, CEnumerator.DBManager.DBOperators.Equal);
                            }

                            // Logged before the emptiness check, so an update with nothing to
                            // change still produces an audit call with an empty parameter set.
                            oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                (CEnumerator.Objects)ocop.copAttachments[i].OBJECT_TYPE.Value,
                                ocop.copAttachments[i].OBJECT_ID.Value,
                                (int)CEnumerator.AuditType.ColumnUpdate,
                                "COP_ATTACHMENTS",
                                "COP_ID", "", dsParm,
                                "", false);

                            // Skips the UPDATE when no column was supplied, since GetSetStatement
                            // would have nothing to set.
                            if (dsParm != null && dsParm.Tables.Count > 0 && dsParm.Tables[0].Rows.Count > 0)
                            {
                                // The SET text is built from dsParm using the client's time zone,
                                // which affects how DateTime values are rendered.
                                lstAuxParms = new List<string>();
                                // GetSetStatement receives only the description column here;
                                // attachment updates write no edit stamp.
                                lstAuxParms.Add(GetSetStatement(moBaton.clientTimeZone, dsParm));
                                // The certificate id narrows the update to this certificate's link
                                // row.
                                lstAuxParms.Add(copId.ToString());
                                // OBJECT_ID and OBJECT_TYPE must both be present, or .Value throws
                                // before the statement is added.
                                lstAuxParms.Add(ocop.copAttachments[i].OBJECT_ID.Value.ToString());
                                // Together with the certificate id, the type completes the
                                // three-part key used by the WHERE clause.
                                lstAuxParms.Add(ocop.copAttachments[i].OBJECT_TYPE.Value.ToString());
                                // Statement 1002 expects the SET clause first, then COP id, object
                                // id and object type.
                                lstValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1002, lstAuxParms));
                            }
                        }
                    }
                }
                #endregion

                #region Items

                // Item rows link the certificate to commitment BOQ lines and hold the certified
                // quantities.
                if (ocop.copItems != null && ocop.copItems.Count > 0)
                {
                    // Added, deleted and updated items may be mixed in one request; each entry is
                    // handled on its own.
                    for (int i = 0; i < ocop.copItems.Count; i++)
                    {
                        // Attachments and items compare against OperationType, whereas other
                        // payments and bank instruments compare against Operations.
                        if (ocop.copItems[i].OPERATION_ID == (int)CEnumerator.OperationType.Create)
                        {
                            // A new item id is drawn per added row; ids are consumed even if the
                            // save later fails.
                            cOPItemId = GetNextId(CEnumerator.CertificateOfPayment.Identifiers.COP_ITEM, 1);
                            // The filter DataSet is used only for the RATE lookup and is not part
                            // of the insert.
                            dsPayment = new DataSet();
                            // The same COMMITMENT_BOQ_ID is used for the lookup and for the new
                            // row, so the stored rate belongs to the linked line.
                            MakeParm(ref dsPayment, "COMMITMENT_BOQ_ID", CEnumerator.DBManager.DataTypes.Int, ocop.copItems[i].COMMITMENT_BOQ_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            // RATE is copied from the commitment BOQ line at the time of adding,
                            // so later changes to that line do not alter this item.
                            if (dbMgr.GetFieldValue("COST_COMMITMENT_BOQ", "RATE", ref rate, dsPayment) != CEnumerator.ReturnCode.Success)
                            {
                                // The error text reports that the commitment could not be
                                // retrieved.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Messages.CommitmentNotRetreived, null),
                                    "", -1, -1, "",
                                    1, null,
                                    CEnumerator.MessageType.Error);

                                // A missing commitment line aborts the whole save, not just this
                                // item.
                                goto exit;
                            }

                            // The insert parameters are built only after the rate lookup has
                            // succeeded.
                            dsParm = new DataSet();
                            // New items always belong to the certificate being saved, whatever the
                            // request carries.
                            MakeParm(ref dsParm, "COP_ID", CEnumerator.DBManager.DataTypes.Int, copId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The freshly drawn id is used as the key for both the insert and its
                            // audit row.
                            MakeParm(ref dsParm, "COP_ITEM_ID", CEnumerator.DBManager.DataTypes.Int, cOPItemId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // Written from the request as given; the row points to the same BOQ
                            // line whose rate was read above.
                            MakeParm(ref dsParm, "COMMITMENT_BOQ_ID", CEnumerator.DBManager.DataTypes.Int, ocop.copItems[i].COMMITMENT_BOQ_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // JMS_ITEM_ID is optional; when null, the column is left out of the
                            // insert.
                            if (ocop.copItems[i].JMS_ITEM_ID != null) MakeParm(ref dsParm, "JMS_ITEM_ID", CEnumerator.DBManager.DataTypes.Int, ocop.copItems[i].JMS_ITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // A null opening quantity leaves the column out of the insert but
                            // still counts as zero in APPROVED_QTY.
                            if (ocop.copItems[i].OPENING_QUANTITY != null)
                            {
                                // Negative or zero openings are still stored as sent; only the
                                // approved total ignores them.
                                MakeParm(ref dsParm, "OPENING_QUANTITY", CEnumerator.DBManager.DataTypes.Decimal, ocop.copItems[i].OPENING_QUANTITY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            }
                            // Storing QUANTITY is conditional, but the approved total below needs
                            // it, so a null here ends in the catch.
                            if (ocop.copItems[i].QUANTITY != null)
                            {
                                // The value is passed as decimal text through ToString.
                                MakeParm(ref dsParm, "QUANTITY", CEnumerator.DBManager.DataTypes.Decimal, ocop.copItems[i].QUANTITY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            }
                            // Approved quantity = QUANTITY plus OPENING_QUANTITY when that is
                            // positive; a null, zero or negative opening adds nothing. Example:
                            // QUANTITY 12.5, OPENING_QUANTITY 7.5 gives 20; with OPENING_QUANTITY
                            // -3 it gives 12.5. QUANTITY must be present, or .Value throws.
                            approvedQuantity = ocop.copItems[i].QUANTITY.Value + (ocop.copItems[i].OPENING_QUANTITY.HasValue && ocop.copItems[i].OPENING_QUANTITY.Value > 0 ? ocop.copItems[i].OPENING_QUANTITY.Value : 0);
                            // DataTypes is the using alias for the same DBManager enum, so this is
                            // the same Decimal type used elsewhere.
                            MakeParm(ref dsParm, "APPROVED_QTY", DataTypes.Decimal, approvedQuantity.ToString(), DBOperators.Equal);
                            // The rate is a copy of the BOQ rate read above, not a value taken
                            // from the request.
                            MakeParm(ref dsParm, "RATE", CEnumerator.DBManager.DataTypes.Decimal, rate.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The insert stamps the editor and edit time, and unlike the update
                            // branch, these stamps are part of the audited parameter set.
                            MakeParm(ref dsParm, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // Uses the same server timestamp format as the other sections.
                            MakeParm(ref dsParm, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeToSec, false, CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);

                            // Insert for COP_ITEMS, keyed by the new COP_ITEM_ID.
                            lstValues.Add(GetSQL("COP_ITEMS", dsParm));

                            // Item audits use COP as the object type and the new item id as the
                            // child key.
                            oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                CEnumerator.Objects.COP,
                                cOPItemId,
                                (int)CEnumerator.AuditType.NewRow,
                                "COP_ITEMS",
                                "COP_ITEM_ID", "", dsParm,
                                "", false);
                        }
                        else if (ocop.copItems[i].OPERATION_ID == (int)CEnumerator.OperationType.Delete)
                        {
                            // A delete needs only the item id; no other column is read from the
                            // entry.
                            lstAuxParms = new List<string>();
                            // A null COP_ITEM_ID throws here, and the whole save returns Fail
                            // through the catch.
                            lstAuxParms.Add(ocop.copItems[i].COP_ITEM_ID.Value.ToString());
                            // Statement 2008 deletes by COP_ITEM_ID alone; the COP_ID in the audit
                            // filter is for the log only.
                            lstValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2008, lstAuxParms));

                            // The DeleteRow audit carries no parameter set, only a filter text
                            // naming the removed row.
                            oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                CEnumerator.Objects.COP,
                                ocop.copItems[i].COP_ITEM_ID.Value,
                                (int)CEnumerator.AuditType.DeleteRow,
                                "COP_ITEMS",
                                "",
                                "COP_ITEM_ID = " + ocop.copItems[i].COP_ITEM_ID + " AND COP_ID = " + copId,
                                null, "", false);
                        }
                        else if (ocop.copItems[i].OPERATION_ID == (int)CEnumerator.OperationType.Update)
                        {
                            // Only quantities can change on an item; the BOQ link, JMS item and
                            // rate are never updated here.
                            dsParm = new DataSet();
                            // Each quantity enters the SET clause only when the request supplies
                            // it.
                            if (ocop.copItems[i].OPENING_QUANTITY != null)
                            {
                                // When supplied, the opening quantity is stored as given,
                                // including zero or negative values.
                                MakeParm(ref dsParm, "OPENING_QUANTITY", CEnumerator.DBManager.DataTypes.Decimal, ocop.copItems[i].OPENING_QUANTITY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            }
                            // Omitting QUANTITY keeps the stored value, which is then read below
                            // for the approved total.
                            if (ocop.copItems[i].QUANTITY != null)
                            {
                                // A supplied quantity is written and also used directly in the
                                // total.
                                MakeParm(ref dsParm, "QUANTITY", CEnumerator.DBManager.DataTypes.Decimal, ocop.copItems[i].QUANTITY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            }
                            // Recomputed from the values sent in this request; a value that is
                            // omitted is taken from the stored row instead.
                            storedQuantity = decimal.Zero;
                            // Both stored values are reset for each entry, so a value read for a
                            // previous item cannot leak into this one.
                            storedOpeningQuantity = decimal.Zero;
                            // The filter holds only COP_ITEM_ID, and .Value throws if the id is
                            // missing.
                            dsPayment = new DataSet();
                            // Both lookups below share this single-column filter.
                            MakeParm(ref dsPayment, "COP_ITEM_ID", CEnumerator.DBManager.DataTypes.Int, ocop.copItems[i].COP_ITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The && short-circuits, so the database is read only when QUANTITY is
                            // omitted; a failed read counts as zero. Example: an omitted quantity
                            // with a failed read gives 0 plus the opening quantity.
                            if (ocop.copItems[i].QUANTITY == null && dbMgr.GetFieldValue("COP_ITEMS", "QUANTITY", ref storedQuantity, dsPayment) != CEnumerator.ReturnCode.Success) { storedQuantity = decimal.Zero; }
                            // The same rule applies to the opening quantity: it is read only when
                            // omitted, and a failed read counts as zero.
                            if (ocop.copItems[i].OPENING_QUANTITY == null && dbMgr.GetFieldValue("COP_ITEMS", "OPENING_QUANTITY", ref storedOpeningQuantity, dsPayment) != CEnumerator.ReturnCode.Success) { storedOpeningQuantity = decimal.Zero; }
                            // Example: QUANTITY omitted with 10 stored, and OPENING_QUANTITY sent
                            // as 4, gives 14. With the opening sent as -2, the total is 10. With
                            // both omitted and 8 and 3 stored, it is 11.
                            approvedQuantity = (ocop.copItems[i].QUANTITY ?? storedQuantity) + ((ocop.copItems[i].OPENING_QUANTITY ?? storedOpeningQuantity) > 0 ? (ocop.copItems[i].OPENING_QUANTITY ?? storedOpeningQuantity) : 0);
                            // APPROVED_QTY is written on every item update, even when neither
                            // quantity changes.
                            MakeParm(ref dsParm, "APPROVED_QTY", DataTypes.Decimal, approvedQuantity.ToString(), DBOperators.Equal);

                            // APPROVED_QTY is always added above, so this set is never empty for
                            // items and an UPDATE is always produced.
                            if (dsParm != null && dsParm.Tables.Count > 0 && dsParm.Tables[0].Rows.Count > 0)
                            {
                                // The audit runs before the LAST_EDITED columns are added, so only
                                // business columns are logged as changes.
                                oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                CEnumerator.Objects.COP,
                                ocop.copItems[i].COP_ITEM_ID.Value,
                                (int)CEnumerator.AuditType.ColumnUpdate,
                                "COP_ITEMS",
                                "COP_ITEM_ID", "", dsParm,
                                "", false);

                                // Edit stamps are appended after the audit call and go only into
                                // the SET clause.
                                MakeParm(ref dsParm, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // The edit time is taken when this statement is built, after the
                                // audit call for the same entry.
                                MakeParm(ref dsParm, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeToSec, false, CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);

                                // A new list per entry, so arguments from an earlier statement are
                                // not reused.
                                lstAuxParms = new List<string>();
                                // The SET clause now includes the quantities, APPROVED_QTY and
                                // both edit stamps.
                                lstAuxParms.Add(GetSetStatement(moBaton.clientTimeZone, dsParm));
                                // The nullable ToString would give an empty string for a null id,
                                // but .Value was already called on it above, so a null id never
                                // reaches this point.
                                lstAuxParms.Add(ocop.copItems[i].COP_ITEM_ID.ToString());
                                // Statement 1003 expects the SET clause, then the item id.
                                lstValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1003, lstAuxParms));
                            }
                        }
                    }
                }

                #endregion

                // Other payment heads follow the same Add/Delete/Update pattern, keyed by
                // COP_OTHER_PAYMENT_ITEM_ID.
                if (ocop.copOtherPaymentItems != null && ocop.copOtherPaymentItems.Count > 0)
                {
                    // Each other-payment entry is handled on its own in list order; an unknown
                    // OPERATION_ID produces nothing.
                    for (int i = 0; i < ocop.copOtherPaymentItems.Count; i++)
                    {
                        // This section compares against Operations.Add rather than
                        // OperationType.Create.
                        if (ocop.copOtherPaymentItems[i].OPERATION_ID == (int)CEnumerator.Operations.Add)
                        {
                            // cOPItemId now holds an other-payment id, replacing any item id left
                            // from the previous section.
                            cOPItemId = GetNextId(CEnumerator.CertificateOfPayment.Identifiers.COP_OTHER_PAYMENT_ITEM, 1);
                            // A fresh parameter set for each added payment head.
                            dsParm = new DataSet();
                            // The row is tied to the certificate being saved.
                            MakeParm(ref dsParm, "COP_ID", CEnumerator.DBManager.DataTypes.Int, copId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The drawn id keys both the insert and its audit row.
                            MakeParm(ref dsParm, "COP_OTHER_PAYMENT_ITEM_ID", CEnumerator.DBManager.DataTypes.Int, cOPItemId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The payment head is written from the request as given; it is not
                            // checked against anything here.
                            MakeParm(ref dsParm, "PAYMENT_HEAD_ID", CEnumerator.DBManager.DataTypes.Int, ocop.copOtherPaymentItems[i].PAYMENT_HEAD_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // PERCENTAGE and AMOUNT are both optional; a null value leaves the
                            // column out of the insert.
                            if (ocop.copOtherPaymentItems[i].PERCENTAGE != null) MakeParm(ref dsParm, "PERCENTAGE", CEnumerator.DBManager.DataTypes.Decimal, ocop.copOtherPaymentItems[i].PERCENTAGE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // Example: a head sent with PERCENTAGE 5 and a null AMOUNT inserts
                            // only the percentage column.
                            if (ocop.copOtherPaymentItems[i].AMOUNT != null) MakeParm(ref dsParm, "AMOUNT", CEnumerator.DBManager.DataTypes.Decimal, ocop.copOtherPaymentItems[i].AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // On insert the edit stamps go into the audited parameter set as well.
                            MakeParm(ref dsParm, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // This is the same server timestamp call as in the other sections.
                            MakeParm(ref dsParm, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeToSec, false, CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);

                            // The insert targets COP_OTHER_PAYMENT_ITEMS with the columns gathered
                            // above.
                            lstValues.Add(GetSQL("COP_OTHER_PAYMENT_ITEMS", dsParm));

                            // The audit is keyed by COP_OTHER_PAYMENT_ITEM_ID and carries the full
                            // insert parameter set.
                            oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                CEnumerator.Objects.COP,
                                cOPItemId,
                                (int)CEnumerator.AuditType.NewRow,
                                "COP_OTHER_PAYMENT_ITEMS",
                                "COP_OTHER_PAYMENT_ITEM_ID", "", dsParm,
                                "", false);
                        }
                        else if (ocop.copOtherPaymentItems[i].OPERATION_ID == (int)CEnumerator.Operations.Delete)
                        {
                            // Only the id is needed to delete a payment head.
                            lstAuxParms = new List<string>();
                            // A null id throws on .Value and ends the save through the catch.
                            lstAuxParms.Add(ocop.copOtherPaymentItems[i].COP_OTHER_PAYMENT_ITEM_ID.Value.ToString());
                            // Statement 2009 deletes by the other-payment item id alone.
                            lstValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2009, lstAuxParms));

                            // The filter text names the removed row for the log; the delete
                            // statement itself uses only the id.
                            oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                CEnumerator.Objects.COP,
                                ocop.copOtherPaymentItems[i].COP_OTHER_PAYMENT_ITEM_ID.Value,
                                (int)CEnumerator.AuditType.DeleteRow,
                                "COP_OTHER_PAYMENT_ITEMS",
                                "",
                                "COP_OTHER_PAYMENT_ITEM_ID = " + ocop.copOtherPaymentItems[i].COP_OTHER_PAYMENT_ITEM_ID + " AND COP_ID = " + copId,
                                null, "", false);
                        }
                        else if (ocop.copOtherPaymentItems[i].OPERATION_ID == (int)CEnumerator.Operations.Update)
                        {
                            // Only PERCENTAGE and AMOUNT can change; PAYMENT_HEAD_ID is never
                            // updated.
                            dsParm = new DataSet();
                            // A null PERCENTAGE leaves the stored percentage unchanged.
                            if (ocop.copOtherPaymentItems[i].PERCENTAGE != null) MakeParm(ref dsParm, "PERCENTAGE", CEnumerator.DBManager.DataTypes.Decimal, ocop.copOtherPaymentItems[i].PERCENTAGE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // A null AMOUNT leaves the stored amount unchanged, so a request can
                            // change either value alone.
                            if (ocop.copOtherPaymentItems[i].AMOUNT != null) MakeParm(ref dsParm, "AMOUNT", CEnumerator.DBManager.DataTypes.Decimal, ocop.copOtherPaymentItems[i].AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            // With neither PERCENTAGE nor AMOUNT supplied, no audit and no UPDATE
                            // are produced.
                            if (dsParm != null && dsParm.Tables.Count > 0 && dsParm.Tables[0].Rows.Count > 0)
                            {

                                // Unlike the attachment update, this audit call is made only when
                                // at least one column was supplied.
                                oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                CEnumerator.Objects.COP,
                                ocop.copOtherPaymentItems[i].COP_OTHER_PAYMENT_ITEM_ID.Value,
                                (int)CEnumerator.AuditType.ColumnUpdate,
                                "COP_OTHER_PAYMENT_ITEMS",
                                "COP_OTHER_PAYMENT_ITEM_ID", "", dsParm,
                                "", false);

                                // The edit stamps are added after the audit, so the log shows only
                                // the payment values.
                                MakeParm(ref dsParm, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // The edit time is included in the SET clause only.
                                MakeParm(ref dsParm, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeToSec, false, CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);

                                // The positional arguments for statement 1004 are built here.
                                lstAuxParms = new List<string>();
                                // The SET text is rendered for the client's time zone.
                                lstAuxParms.Add(GetSetStatement(moBaton.clientTimeZone, dsParm));
                                // Nullable ToString would give an empty string, but the audit
                                // above already read .Value, so a null id fails earlier.
                                lstAuxParms.Add(ocop.copOtherPaymentItems[i].COP_OTHER_PAYMENT_ITEM_ID.ToString());
                                // Statement 1004 expects the SET clause, then the other-payment
                                // item id.
                                lstValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1004, lstAuxParms));
                            }
                        }
                    }
                }

                #region BANK INSTRUMENT
                // Bank instrument rows record instruments attached to the certificate, each with a
                // type, description and date.
                if (ocop.copBankInstrumentDetails != null && ocop.copBankInstrumentDetails.Count > 0)
                {
                    // Entries are processed in request order.
                    for (int i = 0; i < ocop.copBankInstrumentDetails.Count; i++)
                    {
                        // Like other payments, this section compares against the Operations enum.
                        if (ocop.copBankInstrumentDetails[i].OPERATION_ID == (int)CEnumerator.Operations.Add)
                        {
                            // Each added bank instrument gets its own id from the
                            // COP_BANK_INSTRUMENT_DTL sequence.
                            cOPItemId = GetNextId(CEnumerator.CertificateOfPayment.Identifiers.COP_BANK_INSTRUMENT_DTL, 1);
                            // A fresh parameter set for each added instrument.
                            dsParm = new DataSet();
                            // The instrument is tied to the certificate being saved.
                            MakeParm(ref dsParm, "COP_ID", CEnumerator.DBManager.DataTypes.Int, copId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The new detail id keys both the insert and its audit row.
                            MakeParm(ref dsParm, "COP_BANK_INSTRUMENT_DTL_ID", CEnumerator.DBManager.DataTypes.Int, cOPItemId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The instrument type is set here only, because the update branch
                            // never writes it.
                            MakeParm(ref dsParm, "BANK_INSTRUMENT_TYPE", CEnumerator.DBManager.DataTypes.Int, ocop.copBankInstrumentDetails[i].BANK_INSTRUMENT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The description is written as given, and a null is not filtered out
                            // on insert.
                            MakeParm(ref dsParm, "BANK_INSTRUMENT_DESC", CEnumerator.DBManager.DataTypes.String, ocop.copBankInstrumentDetails[i].BANK_INSTRUMENT_DESC, CEnumerator.DBManager.DBOperators.Equal);
                            // The instrument date is passed as its ToString text and parsed as
                            // DateTime by the parameter layer, so it depends on the current
                            // culture's format.
                            MakeParm(ref dsParm, "BANK_INSTRUMENT_DATE", CEnumerator.DBManager.DataTypes.DateTime, ocop.copBankInstrumentDetails[i].BANK_INSTRUMENT_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The editor is the current user from the request context.
                            MakeParm(ref dsParm, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The server time is written as the edit time.
                            MakeParm(ref dsParm, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeToSec, false, CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);

                            // The insert targets COP_BANK_INSTRUMENT_DTL.
                            lstValues.Add(GetSQL("COP_BANK_INSTRUMENT_DTL", dsParm));

                            // The audit includes the edit stamps, since they were added before
                            // this call.
                            oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                CEnumerator.Objects.COP,
                                cOPItemId,
                                (int)CEnumerator.AuditType.NewRow,
                                "COP_BANK_INSTRUMENT_DTL",
                                "COP_BANK_INSTRUMENT_DTL_ID", "", dsParm,
                                "", false);
                        }
                        else if (ocop.copBankInstrumentDetails[i].OPERATION_ID == (int)CEnumerator.Operations.Delete)
                        {
                            // Deleting an instrument needs only its detail id.
                            lstAuxParms = new List<string>();
                            // A null id throws on .Value and ends the save through the catch.
                            lstAuxParms.Add(ocop.copBankInstrumentDetails[i].COP_BANK_INSTRUMENT_DTL_ID.Value.ToString());
                            // Statement 2010 deletes by the bank-instrument detail id alone.
                            lstValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2010, lstAuxParms));

                            // The filter text lists the detail id and the certificate id for the
                            // log.
                            oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                CEnumerator.Objects.COP,
                                ocop.copBankInstrumentDetails[i].COP_BANK_INSTRUMENT_DTL_ID.Value,
                                (int)CEnumerator.AuditType.DeleteRow,
                                "COP_BANK_INSTRUMENT_DTL",
                                "",
                                "COP_BANK_INSTRUMENT_DTL_ID = " + ocop.copBankInstrumentDetails[i].COP_BANK_INSTRUMENT_DTL_ID + " AND COP_ID = " + copId,
                                null, "", false);
                        }
                        else if (ocop.copBankInstrumentDetails[i].OPERATION_ID == (int)CEnumerator.Operations.Update)
                        {
                            // Starts empty, so an entry with neither field supplied produces no
                            // statement.
                            dsParm = new DataSet();
                            // Only description and date can change; the instrument type is fixed
                            // once inserted.
                            if (ocop.copBankInstrumentDetails[i].BANK_INSTRUMENT_DESC != null) MakeParm(ref dsParm, "BANK_INSTRUMENT_DESC", CEnumerator.DBManager.DataTypes.String, ocop.copBankInstrumentDetails[i].BANK_INSTRUMENT_DESC, CEnumerator.DBManager.DBOperators.Equal);
                            // The date is passed as ToString text, as on insert, so its format
                            // follows the current culture.
                            if (ocop.copBankInstrumentDetails[i].BANK_INSTRUMENT_DATE != null) MakeParm(ref dsParm, "BANK_INSTRUMENT_DATE", CEnumerator.DBManager.DataTypes.DateTime, ocop.copBankInstrumentDetails[i].BANK_INSTRUMENT_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            // With no supplied column, both the audit and the update are skipped.
                            if (dsParm != null && dsParm.Tables.Count > 0 && dsParm.Tables[0].Rows.Count > 0)
                            {
                                // The audit runs before the edit stamps are added, so only the
                                // description and date are logged as changes.
                                oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                CEnumerator.Objects.COP,
                                ocop.copBankInstrumentDetails[i].COP_BANK_INSTRUMENT_DTL_ID.Value,
                                (int)CEnumerator.AuditType.ColumnUpdate,
                                "COP_BANK_INSTRUMENT_DTL",
                                "COP_BANK_INSTRUMENT_DTL_ID", "", dsParm,
                                "", false);

                                // The edit stamps are appended for the SET clause only.
                                MakeParm(ref dsParm, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // The edit time is taken at build time.
                                MakeParm(ref dsParm, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeToSec, false, CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);

                                // The positional arguments for statement 1005 are built here.
                                lstAuxParms = new List<string>();
                                // The SET clause holds the supplied fields plus the edit stamps.
                                lstAuxParms.Add(GetSetStatement(moBaton.clientTimeZone, dsParm));
                                // The audit above already read .Value, so a null id never reaches
                                // this point.
                                lstAuxParms.Add(ocop.copBankInstrumentDetails[i].COP_BANK_INSTRUMENT_DTL_ID.ToString());
                                // Statement 1005 expects the SET clause, then the bank-instrument
                                // detail id.
                                lstValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1005, lstAuxParms));
                            }
                        }
                    }
                }
                #endregion

                #region Copied Objects
                // Linked objects are identified by COP id, object id and object type together,
                // like attachments.
                if (ocop.copObjects != null && ocop.copObjects.Count > 0)
                {
                    // Linked objects are other records that the certificate refers to, each
                    // carrying a certifying amount.
                    for (int i = 0; i < ocop.copObjects.Count; i++)
                    {
                        // Like attachments, this section compares against OperationType.
                        if (ocop.copObjects[i].OPERATION_ID == (int)CEnumerator.OperationType.Create)
                        {
                            // A fresh parameter set for each linked object.
                            dsParm = new DataSet();
                            // The link belongs to the certificate being saved.
                            MakeParm(ref dsParm, "COP_ID", CEnumerator.DBManager.DataTypes.Int, copId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // OBJECT_ID and OBJECT_TYPE go in through ToString, but the audit
                            // below reads .Value, so a null in either throws there and the save
                            // returns Fail.
                            MakeParm(ref dsParm, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, ocop.copObjects[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // Object type and id together identify the linked record.
                            MakeParm(ref dsParm, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int, ocop.copObjects[i].OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // CERTIFYING_AMOUNT is written as given; null becomes an empty string
                            // here.
                            MakeParm(ref dsParm, "CERTIFYING_AMOUNT", CEnumerator.DBManager.DataTypes.Decimal, ocop.copObjects[i].CERTIFYING_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The creating user is the current user from the request context.
                            MakeParm(ref dsParm, "CREATED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The creation time is taken from the server clock.
                            MakeParm(ref dsParm, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeToSec, false, CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);

                            // The insert targets COP_OBJECTS.
                            lstValues.Add(GetSQL("COP_OBJECTS", dsParm));

                            // The audit is filed under the linked object's own type and id, not
                            // under COP.
                            oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                (CEnumerator.Objects)ocop.copObjects[i].OBJECT_TYPE.Value,
                                ocop.copObjects[i].OBJECT_ID.Value,
                                (int)CEnumerator.AuditType.NewRow,
                                "COP_OBJECTS",
                                "COP_ID", "", dsParm,
                                "", false);
                        }
                        else if (ocop.copObjects[i].OPERATION_ID == (int)CEnumerator.OperationType.Delete)
                        {
                            // Statement 2011 uses the same three-part key as the attachment
                            // delete.
                            lstAuxParms = new List<string>();
                            // The certificate id is the first positional value.
                            lstAuxParms.Add(copId.ToString());
                            // A null OBJECT_ID throws here and ends the save through the catch.
                            lstAuxParms.Add(ocop.copObjects[i].OBJECT_ID.Value.ToString());
                            // The type completes the key, so links to other object types with the
                            // same id are kept.
                            lstAuxParms.Add(ocop.copObjects[i].OBJECT_TYPE.Value.ToString());
                            // Statement 2011 takes COP id, object id, object type, in that order.
                            lstValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2011, lstAuxParms));

                            // The filter text mirrors the three-part key used by the delete.
                            oTools.AuditChange(olstLogs,
                                CEnumerator.Objects.COP,
                                copId,
                                -1,
                                (int)CEnumerator.State.Updated,
                                (CEnumerator.Objects)ocop.copObjects[i].OBJECT_TYPE.Value,
                                ocop.copObjects[i].OBJECT_ID.Value,
                                (int)CEnumerator.AuditType.DeleteRow,
                                "COP_OBJECTS",
                                "",
                                "OBJECT_TYPE = " + ocop.copObjects[i].OBJECT_TYPE + " AND OBJECT_ID = " + ocop.copObjects[i].OBJECT_ID +
                                " AND COP_ID = " + copId,
                                null, "", false);
                        }
                        else if (ocop.copObjects[i].OPERATION_ID == (int)CEnumerator.OperationType.Update)
                        {
                            // Only the certifying amount can change for a linked object.
                            dsParm = new DataSet();

                            // A null amount leaves the stored value alone and produces no update.
                            if (ocop.copObjects[i].CERTIFYING_AMOUNT != null)
                            {
                                // Here the amount is passed as a String parameter, unlike the
                                // Decimal type used on insert.
                                MakeParm(ref dsParm, "CERTIFYING_AMOUNT", CEnumerator.DBManager.DataTypes.String, ocop.copObjects[i].CERTIFYING_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            }

                            // The guard skips both the audit and the update when no amount was
                            // supplied.
                            if (dsParm != null && dsParm.Tables.Count > 0 && dsParm.Tables[0].Rows.Count > 0)
                            {
                                // The audit records only the amount, because the stamps are added
                                // after it.
                                oTools.AuditChange(olstLogs,
                                    CEnumerator.Objects.COP,
                                    copId,
                                    -1,
                                    (int)CEnumerator.State.Updated,
                                    (CEnumerator.Objects)ocop.copObjects[i].OBJECT_TYPE.Value,
                                    ocop.copObjects[i].OBJECT_ID.Value,
                                    (int)CEnumerator.AuditType.ColumnUpdate,
                                    "COP_OBJECTS",
                                    "COP_ID", "", dsParm,
                                    "", false);

                                // For linked objects the update stamps CREATED_BY and CREATED_ON,
                                // as this table has no LAST_EDITED columns in the shown insert.
                                MakeParm(ref dsParm, "CREATED_BY", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // The creation time is overwritten with the time of this update.
                                MakeParm(ref dsParm, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeToSec, false, CustomDateFormat.Default), CEnumerator.DBManager.DBOperators.Equal);

                                // The positional arguments for statement 1006 are built here.
                                lstAuxParms = new List<string>();
                                // The SET clause holds the amount plus both stamps.
                                lstAuxParms.Add(GetSetStatement(moBaton.clientTimeZone, dsParm));
                                // The certificate id limits the update to this certificate's link.
                                lstAuxParms.Add(copId.ToString());
                                // The object id is the second part of the key.
                                lstAuxParms.Add(ocop.copObjects[i].OBJECT_ID.Value.ToString());
                                // The object type completes the key that statement 1006 expects.
                                lstAuxParms.Add(ocop.copObjects[i].OBJECT_TYPE.Value.ToString());
                                // Statement 1006 expects the SET clause, then COP id, object id
                                // and object type.
                                lstValues.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1006, lstAuxParms));
                            }
                        }
                    }
                }
                #endregion


                // Statements reach the caller only after all sections succeed, so a failure part
                // way leaves psQuery as it was.
                if (lstValues != null && lstValues.Count > 0)
                {
                    // Existing caller statements keep their order and these are appended after
                    // them; when psQuery is null or empty it is replaced by this list.
                    if (psQuery != null && psQuery.Count > 0)
                    {
                        // AddRange keeps the caller's list object and places this certificate's
                        // statements after its existing ones.
                        psQuery.AddRange(lstValues);
                    }
                    else
                    {
                        // For an empty, non-null list the caller's reference is replaced by the
                        // local list, not filled in place.
                        psQuery = lstValues;
                    }
                }
                // Success is also returned when every list is null or empty; in that case psQuery
                // is left unchanged.
                functionReturn = CEnumerator.ReturnCode.Success;

            }
            catch (Exception exc)
            {
                // A new list carries the exception message as the only parameter of the save-error
                // text.
                lstParameter = new List<string>();
                // Only the message is kept; the stack trace is not recorded here.
                lstParameter.Add(exc.Message);
                // Exceptions, including those from a .Value on a missing id, are reported as a
                // general save failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(
                     CEnumerator.Modules.BizLogic, (int)CEnumerator.Messages.SaveCertificateOfPayment, lstParameter),
                     "", -1, -1, "",
                     1, null,
                     CEnumerator.MessageType.Error);
                // Any exception reports a save error carrying the exception message and returns
                // Fail.
                goto exit;
            }
            finally
            {

                //End Diag
                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //Release Obj
                diag = null;
                // Like the Exit diagnosis above, these releases run on every path out of the try
                // block: normal completion, each goto exit, and the catch.
                dbMgr = null;
                // Only the local reference is cleared here; the shared moBaton is left untouched.
                oTools = null;

                // lstValues is not released here, because when psQuery was empty the caller now
                // holds that same list.
                lstParameter = null;
            }
        // All early exits land here; the result is Fail unless the end of the try block set it to
        // Success.
        exit:
            return functionReturn;
        }
        #endregion
    }
}
