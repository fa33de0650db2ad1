/*
 * Both methods belong to the partial CTender class and report problems by adding messages to
 * moBaton.Messages, returning CEnumerator.ReturnCode values. ManageTenderAttachments takes a batch
 * of attachment requests and works out the tender id and revision once, from the first item. It
 * then builds one SQL statement per item: a download stamp, an update or an insert. All statements
 * run in a single ExecuteSQL call, and audit entries are logged only after that call succeeds.
 * ValidateManageBOQ loads a tender's order, status and category from the first BOQ item and
 * applies team and project security checks that depend on status and category. For sales tenders
 * it also rejects uploads of BOQ items already tied to a special condition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CTender

    {

        #region Manage Tender Attachments
        /// ********************************************************************************
        /// Function   : ManageTenderAttachments
        /// Purpose    : API to manage Tender Attachment
        /// Date       : 06 Jan, 2021
        /// <returns>ret</returns>
        /// ********************************************************************************
        public CEnumerator.ReturnCode ManageTenderAttachments(List<TenderAttachment> tenderAttachment)
        {
            // ret stays FAILURE on every early return and in the catch; only the end of the try
            // block sets SUCCESS or WARNING.
            CEnumerator.ReturnCode ret = CEnumerator.ReturnCode.FAILURE;
            // The diagnostics object is started at the top of the try block and ended in finally,
            // so START and END bracket every exit path.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            List<string> oParam = null;
            List<string> sSQLs = null;
            CTools oTools = null;
            DataSet oDS = null;
            List<string> oParamTender = null;
            int nAttachmentId = -1;
            CDocument oDocument = null;
            int fileId = -1;
            int docIntRevNo = -1;
            DataSet oFileDs = null;
            string sFileName = string.Empty;
            // Turns false when any item's file cannot be stored; that item is skipped but the
            // others still run, and the method then returns WARNING instead of SUCCESS.
            bool bIsAllFileProccessed = true;
            // Collects the audit entries built by AuditChange for each item; they are written by
            // LogOperation only after the SQL batch succeeds.
            List<LogDetails> oLogDetails = new List<LogDetails>();
            // nTenderId and nTenderIntRevNo keep -1 if no tender row is found, and those values
            // then go into the audit keys and the insert's TENDER_ID.
            int nTenderId = -1;
            int nTenderIntRevNo = -1;
            List<SQL> oGetDataSQLs = null;
            DataSet oDataTM = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDBMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // A null list adds message 2 and fails. If an empty list gets past validation,
                // indexing [0] below throws and the catch reports it as message 1.
                if (tenderAttachment == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2), "", -1, -1, "", 1);
                    return ret;
                }

                if (ValidateManageTenderAttachments(tenderAttachment) == CEnumerator.ReturnCode.FAILURE)
                {
                    return ret;
                }

                // Only the first item decides how the tender is resolved; every later item is
                // audited, and ADD items are inserted, under this same nTenderId.
                if (tenderAttachment[0].OPERATION_ID == (int)CEnumerator.Operations.ADD)
                {
                    // For ADD the tender id comes straight from the request; a null TENDER_ID
                    // makes this cast throw, which the catch turns into a FAILURE.
                    nTenderId = (int)tenderAttachment[0].TENDER_ID;
                    oParamTender = new List<string>();
                    oParamTender.Add(nTenderId.ToString());
                    oGetDataSQLs = new List<SQL>();
                    oGetDataSQLs.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.MetaClass.TENDER_GET_TENDER),
                        Parameter = oParamTender
                    });
                    oDataTM = new DataSet();
                    // GetData's result replaces the empty DataSet created on the line above.
                    oDataTM = oDBMgr.GetData(oGetDataSQLs, false);

                    if (oDataTM != null && oDataTM.Tables.Count > 0 && oDataTM.Tables[0].Rows.Count > 0)
                    {
                        // If INT_REV_NO does not parse (for example a DBNull whose ToString is
                        // empty), TryParse sets nTenderIntRevNo to 0, not -1.
                        int.TryParse(oDataTM.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out nTenderIntRevNo);
                    }
                }
                else if (tenderAttachment[0].OPERATION_ID == (int)CEnumerator.Operations.UPDATE ||
                         tenderAttachment[0].OPERATION_ID == (int)CEnumerator.Operations.DOWNLOAD)
                {
                    // For UPDATE and DOWNLOAD the tender is found indirectly, through the
                    // attachment row named by the first item's TENDER_ATTACHMENT_ID.
                    oParam = new List<string>();
                    oParam.Add(tenderAttachment[0].TENDER_ATTACHMENT_ID.ToString());
                    oGetDataSQLs = new List<SQL>();
                    oGetDataSQLs.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.MetaClass.TENDER_GET_TENDER_ATTACHMENT_BY_ATTACHMENT_ID),
                        Parameter = oParam
                    });
                    oDataTM = new DataSet();
                    oDataTM = oDBMgr.GetData(oGetDataSQLs, false);

                    if (oDataTM != null && oDataTM.Tables.Count > 0 && oDataTM.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDataTM.Tables[0].Rows[0]["TENDER_ID"].ToString(), out nTenderId);
                        int.TryParse(oDataTM.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out nTenderIntRevNo);
                    }
                }

                // sSQLs gathers the statements for all items so they can be executed together
                // below.
                sSQLs = new List<string>();
                if (tenderAttachment != null && tenderAttachment.Count > 0)
                {
                    for (int i = 0; i < tenderAttachment.Count; i++)
                    {
                        // DOWNLOAD only stamps the attachment's last-downloaded time and audits it
                        // as a FIELD_UPDATE keyed by tender and attachment id. Operation ids
                        // differ, so at most one branch runs for each item.
                        if (tenderAttachment[i].OPERATION_ID == (int)CEnumerator.Operations.DOWNLOAD)
                        {
                            oParam = new List<string>();
                            // TENDER_ATTACHMENT_ID.Value throws if the id is null, and that aborts
                            // the whole batch before any SQL runs.
                            oParam.Add(tenderAttachment[i].TENDER_ATTACHMENT_ID.Value.ToString());
                            sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.MetaClass.TENDER_UPDATE_TENDER_ATTACHMENT_LAST_DOWNLOADED_ON, oParam));

                            oTools.AuditChange(oLogDetails, CEnumerator.Objects.TENDER_ATTACHMENTS, nTenderId, nTenderIntRevNo, (int)(tenderAttachment[i].OPERATION_ID),
                                CEnumerator.Objects.NONE, -1, (int)CEnumerator.AuditType.FIELD_UPDATE, "TENDER_ATTACHMENTS", "",
                                "TENDER_ID = " + nTenderId + " AND TENDER_ATTACHMENT_ID = " + tenderAttachment[i].TENDER_ATTACHMENT_ID.Value);
                        }

                        // An update only includes fields the caller supplied: a non-empty
                        // description and a non-null category. Absent fields are left out of oDS
                        // and stay unchanged.
                        if (tenderAttachment[i].OPERATION_ID == (int)CEnumerator.Operations.UPDATE)  //Update
                        {
                            oDS = new DataSet();
                            if (!string.IsNullOrEmpty(tenderAttachment[i].ATTACHMENT_DESCRIPTION))
                            {
                                CSQLManager.MakeParm(ref oDS, "ATTACHMENT_DESCRIPTION", CEnumerator.DBManager.DataTypes.CHAR, tenderAttachment[i].ATTACHMENT_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                            }

                            if (tenderAttachment[i].CATEGORY != null)
                            {
                                CSQLManager.MakeParm(ref oDS, "CATEGORY", CEnumerator.DBManager.DataTypes.NUMERIC, tenderAttachment[i].CATEGORY.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                            }

                            // sFileName receives the SET clause built from oDS, and that clause
                            // becomes the first parameter of the update template.
                            sFileName = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS);
                            oParam = new List<string>();
                            oParam.Add(sFileName);
                            oParam.Add(tenderAttachment[i].TENDER_ATTACHMENT_ID.Value.ToString());
                            sSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.MetaClass.TENDER_UPDATE_TENDER_ATTACHMENT, oParam));

                            // Passing oDS lets the audit record which fields the update touched.
                            oTools.AuditChange(oLogDetails, CEnumerator.Objects.TENDER_ATTACHMENTS, nTenderId, nTenderIntRevNo, (int)(tenderAttachment[i].OPERATION_ID),
                                CEnumerator.Objects.NONE, -1, (int)CEnumerator.AuditType.UPDATE, "TENDER_ATTACHMENTS", "",
                                "TENDER_ID = " + nTenderId + " AND TENDER_ATTACHMENT_ID = " + tenderAttachment[i].TENDER_ATTACHMENT_ID.Value, oDS);
                        }
                        else if (tenderAttachment[i].OPERATION_ID == (int)CEnumerator.Operations.ADD)  //Insert
                        {
                            oDocument = new CDocument(ref moBaton);
                            // The new attachment id is taken before the file step. An item later
                            // skipped because its file failed has still called GetNextId.
                            nAttachmentId = GetNextId(CEnumerator.Tender.Identifiers.PK_ID, 1);
                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, "TENDER_ATTACHMENT_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nAttachmentId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                            CSQLManager.MakeParm(ref oDS, "TENDER_ID", CEnumerator.DBManager.DataTypes.NUMERIC, nTenderId.ToString(), CEnumerator.DBManager.DBOperators.NONE);

                            // For IDOC-sourced attachments the row also records the IDOC_ID and
                            // that document's current revision, but only when IDOC_ID is supplied.
                            if (tenderAttachment[i].SOURCE == (int)CEnumerator.Tender.Source.IDOC)
                            {
                                if (tenderAttachment[i].IDOC_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oDS, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMERIC, tenderAttachment[i].IDOC_ID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                                    oFileDs = new DataSet();
                                    CSQLManager.MakeParm(ref oFileDs, "IDOC_ID", CEnumerator.DBManager.DataTypes.NUMERIC, tenderAttachment[i].IDOC_ID.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                                    // Looks up DOC_INFO.INT_REV_NO for this IDOC_ID. If no row is
                                    // found, docIntRevNo stays at the -1 it is reset to for each
                                    // item.
                                    docIntRevNo = -1;
                                    oDBMgr.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref docIntRevNo, oFileDs);
                                    CSQLManager.MakeParm(ref oDS, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.NUMERIC, docIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                                }
                            }

                            // Reset so a value from the previous item cannot leak into this one;
                            // ManageFile fills fileId by reference.
                            fileId = -1;

                            // A non-empty FILE_URL means the file is stored through ManageFile
                            // first. On failure, continue skips the insert and audit for this item
                            // only. Otherwise the existing FILE_ID is used, and a null FILE_ID
                            // throws.
                            if (tenderAttachment[i].FILE_URL != null && tenderAttachment[i].FILE_URL.Length > 0)
                            {
                                if (oDocument.ManageFile(CEnumerator.Document.DocumentType.TENDER, tenderAttachment[i].FILE_NAME, tenderAttachment[i].FILE_URL,
                                    "", 0, ref fileId, "", -1, "", "", 0, 0, 0, null, -1, -1) == CEnumerator.ReturnCode.FAILURE)
                                {
                                    bIsAllFileProccessed = false;
                                    continue;
                                }
                            }
                            else { fileId = (int)tenderAttachment[i].FILE_ID; }

                            CSQLManager.MakeParm(ref oDS, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, fileId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                            if (!string.IsNullOrEmpty(tenderAttachment[i].ATTACHMENT_DESCRIPTION))
                                CSQLManager.MakeParm(ref oDS, "ATTACHMENT_DESCRIPTION", CEnumerator.DBManager.DataTypes.CHAR, tenderAttachment[i].ATTACHMENT_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                            CSQLManager.MakeParm(ref oDS, "ATTACHMENT_SOURCE", CEnumerator.DBManager.DataTypes.NUMERIC, tenderAttachment[i].SOURCE.Value.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                            // Unlike the update path, an insert needs CATEGORY and SOURCE; .Value
                            // throws if either is null, which fails the whole batch.
                            CSQLManager.MakeParm(ref oDS, "CATEGORY", CEnumerator.DBManager.DataTypes.NUMERIC, tenderAttachment[i].CATEGORY.Value.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                            // The attaching user and the date come from the current session, not
                            // from the request.
                            CSQLManager.MakeParm(ref oDS, "ATTACHED_BY", CEnumerator.DBManager.DataTypes.NUMERIC, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.NONE);
                            // ATTACHED_ON is set through GetDate at day accuracy.
                            CSQLManager.MakeParm(ref oDS, "ATTACHED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Day), CEnumerator.DBManager.DBOperators.NONE);

                            // Builds the INSERT for TENDER_ATTACHMENTS from the column parameters
                            // collected in oDS.
                            sSQLs.Add(CSQLManager.GetSQL("TENDER_ATTACHMENTS", oDS));

                            // Inserts are audited as Operations.INSERT with the newly reserved id,
                            // not with the item's own OPERATION_ID.
                            oTools.AuditChange(oLogDetails, CEnumerator.Objects.TENDER_ATTACHMENTS, nTenderId, nTenderIntRevNo, (int)(CEnumerator.Operations.INSERT),
                                CEnumerator.Objects.NONE, -1, (int)CEnumerator.AuditType.INSERT, "TENDER_ATTACHMENTS", "",
                                "TENDER_ID = " + nTenderId + " AND TENDER_ATTACHMENT_ID = " + (nAttachmentId), oDS);
                        }
                    }
                }

                //Execute all value in an atomic action
                if (sSQLs.Count > 0)
                {
                    // A failed batch returns FAILURE without logging any audit entries. If sSQLs
                    // is empty, for example when every ADD item's file failed, nothing executes
                    // and nothing is logged.
                    if (oDBMgr.ExecuteSQL(sSQLs) == CEnumerator.ReturnCode.FAILURE) { return ret; }
                    CUtility oCUtility = new CUtility(ref moBaton);
                    oCUtility.LogOperation(oLogDetails);
                }

                // Example: with three ADD items where the second item's ManageFile fails, two
                // inserts run and the result is WARNING.
                if (bIsAllFileProccessed)
                {
                    ret = CEnumerator.ReturnCode.SUCCESS;
                }
                else
                {
                    ret = CEnumerator.ReturnCode.WARNING;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes a parameter of TENDER message 1; ret is still FAILURE
                // here.
                List<string> oParamMessage = new List<string>();
                oParamMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, oParamMessage), "", -1, -1, "", 1);
            }
            finally
            {
                // Runs on every exit, including the early returns inside try, so the END diagnosis
                // is always recorded.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDBMgr = null;
                sSQLs = null;
                oTools = null;
                oParam = null;
            }
            return ret;
        }

        #endregion

        #region Manage BOQ

        /// ********************************************************************************
        /// Function   : ValidateManageBOQ
        /// Purpose    : API to validate Manage BOQ
        /// Date       : 07 Jan, 2021
        /// <returns>ret</returns>
        /// Comments   : V1.1.0.0 - Initial Version
        /// ********************************************************************************
        public CEnumerator.ReturnCode ValidateManageBOQ(List<TenderBOQ> tenderBOQ)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode ret = CEnumerator.ReturnCode.FAILURE;
            List<string> sParam = null;
            CUtility oUtility = null;
            int nOrderId = -1;
            int nTenderStatus = -1;
            int nTenderId = -1;
            int nTenderCategory = -1;
            List<string> oParamBoq = null;
            List<SQL> oGetDataSQLs = null;
            DataSet oDataTM = null;
            String sTenderRef = string.Empty;
            // Cleared when any uploaded BOQ item conflicts. The loop still checks every item, so
            // each conflict gets its own message.
            bool bIsAllBoqUploaded = true;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDBMgr = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);

                // A null list adds message 2 and fails before any lookup.
                if (tenderBOQ == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2), "", -1, -1, "", 1);
                    return ret;
                }

                // Generic input validation; any failure stops the method before the tender is
                // read.
                if (oUtility.ValidateInputData(tenderBOQ) == CEnumerator.ReturnCode.FAILURE) { return ret; }

                // UPLOAD takes the tender id from the first item; ORDER_ID, status and category
                // come from the tender row.
                if (tenderBOQ[0].OPERATION_ID == (int)CEnumerator.Operations.UPLOAD)
                {
                    nTenderId = (int)tenderBOQ[0].TENDER_ID;
                    oParamBoq = new List<string>();
                    oParamBoq.Add(nTenderId.ToString());
                    oGetDataSQLs = new List<SQL>();
                    oGetDataSQLs.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.MetaClass.TENDER_GET_TENDER),
                        Parameter = oParamBoq
                    });
                    oDataTM = new DataSet();
                    oDataTM = oDBMgr.GetData(oGetDataSQLs, false);

                    if (oDataTM != null && oDataTM.Tables.Count > 0 && oDataTM.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDataTM.Tables[0].Rows[0]["ORDER_ID"].ToString(), out nOrderId);
                        int.TryParse(oDataTM.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out nTenderStatus);
                        int.TryParse(oDataTM.Tables[0].Rows[0]["CATEGORY"].ToString(), out nTenderCategory);
                    }
                }
                else if (tenderBOQ[0].OPERATION_ID == (int)CEnumerator.Operations.EDIT ||
                         tenderBOQ[0].OPERATION_ID == (int)CEnumerator.Operations.SYNCING)
                {
                    // EDIT and SYNCING resolve the tender through the first item's TENDER_BOQ_ID.
                    // Any other operation leaves every value at -1.
                    oParamBoq = new List<string>();
                    oParamBoq.Add(tenderBOQ[0].TENDER_BOQ_ID.ToString());
                    oGetDataSQLs = new List<SQL>();
                    oGetDataSQLs.Add(new SQL()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.MetaClass.TENDER_GET_TENDER_BOQ_BY_TENDER_BOQ_ID),
                        Parameter = oParamBoq
                    });
                    oDataTM = new DataSet();
                    oDataTM = oDBMgr.GetData(oGetDataSQLs, false);

                    if (oDataTM != null && oDataTM.Tables.Count > 0 && oDataTM.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDataTM.Tables[0].Rows[0]["TENDER_ID"].ToString(), out nTenderId);
                        int.TryParse(oDataTM.Tables[0].Rows[0]["ORDER_ID"].ToString(), out nOrderId);
                        int.TryParse(oDataTM.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out nTenderStatus);
                        int.TryParse(oDataTM.Tables[0].Rows[0]["CATEGORY"].ToString(), out nTenderCategory);
                    }
                }

                //if tender is not locked, any user(having relevant/any BOQ(purchase/sales) mapped to his/her priviledge to perform tender operation) can update tender BOQ
                if (nTenderStatus != (int)CEnumerator.TM_Status.LOCKED)
                {
                    // The team permission check is skipped only for LOCKED tenders, which are
                    // checked instead through project security below.
                    if (CanUserDoThisOperation(nTenderId, CEnumerator.Tender.TeamOperationsPermission.NORMAL) == CEnumerator.ReturnCode.FAILURE)
                    {
                        return ret;
                    }
                }

                // Only these four statuses allow BOQ changes. Any other status, including -1 when
                // no tender row was found, gets message 21 and fails.
                if (nTenderStatus == (int)CEnumerator.TM_Status.NOT_YET_WON || nTenderStatus == (int)CEnumerator.TM_Status.LOCKED
                        || nTenderStatus == (int)CEnumerator.TM_Status.LOST || nTenderStatus == (int)CEnumerator.TM_Status.CANCELLED)
                {
                    // LOCKED needs the update-status right on the project given by ORDER_ID. The
                    // other three statuses need the locked right, each in its sales or purchase
                    // variant.
                    if (nTenderStatus == (int)CEnumerator.TM_Status.LOCKED)
                    {
                        if (nTenderCategory == (int)CEnumerator.Tender.Category.SALES)
                        {
                            // A category that is neither SALES nor PURCHASE matches no branch, so
                            // no project security check is made for it.
                            if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.PROJECT, nOrderId,
                            CEnumerator.Project.Security.TenderUpdateStatus, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.SUCCESS)
                            { return ret; }

                        }
                        else if (nTenderCategory == (int)CEnumerator.Tender.Category.PURCHASE)
                        {
                            if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.PROJECT, nOrderId,
                            CEnumerator.Project.Security.PurchaseTenderUpdateStatus, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.SUCCESS)
                            { return ret; }
                        }
                    }
                    else if (nTenderStatus == (int)CEnumerator.TM_Status.NOT_YET_WON || nTenderStatus == (int)CEnumerator.TM_Status.LOST
                        || nTenderStatus == (int)CEnumerator.TM_Status.CANCELLED)
                    {
                        if (nTenderCategory == (int)CEnumerator.Tender.Category.SALES)
                        {
                            // Same pattern as above, with the TenderLocked right for sales and
                            // PurchaseTenderLocked for purchase tenders.
                            if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.PROJECT, nOrderId,
                            CEnumerator.Project.Security.TenderLocked, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.SUCCESS)
                            { return ret; }
                        }
                        else if (nTenderCategory == (int)CEnumerator.Tender.Category.PURCHASE)
                        {
                            if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.PROJECT, nOrderId,
                            CEnumerator.Project.Security.PurchaseTenderLocked, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.SUCCESS)
                            { return ret; }
                        }
                    }

                    // The special-condition conflict check applies only to sales tenders and only
                    // to UPLOAD items; each of those items is checked by its BOQ_ITEM_ID within
                    // this tender.
                    if (nTenderCategory == (int)CEnumerator.Tender.Category.SALES)
                    {
                        for (int i = 0; i < tenderBOQ.Count; i++)
                        {
                            if (tenderBOQ[i].OPERATION_ID == (int)CEnumerator.Operations.UPLOAD)
                            {
                                oParamBoq = new List<string>();
                                oParamBoq.Add(tenderBOQ[i].BOQ_ITEM_ID.ToString());
                                oParamBoq.Add(nTenderId.ToString());
                                oGetDataSQLs = new List<SQL>();
                                oGetDataSQLs.Add(new SQL()
                                {
                                    Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, (int)CEnumerator.MetaClass.TENDER_IS_BOQ_ITEM_ASSIGNED_TO_SPECIAL_CONDITION),
                                    Parameter = oParamBoq
                                });
                                oDataTM = new DataSet();
                                oDataTM = oDBMgr.GetData(oGetDataSQLs, false);

                                // Any returned row means the item is already assigned; message 24
                                // names the tender by its TENDER_REF_NO.
                                if (oDataTM != null && oDataTM.Tables.Count > 0 && oDataTM.Tables[0].Rows.Count > 0)
                                {
                                    oParamBoq = new List<string>();
                                    sTenderRef = oDataTM.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
                                    oParamBoq.Add(sTenderRef);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 24, oParamBoq), "", -1, -1, "", 1);
                                    bIsAllBoqUploaded = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 21), "", -1, -1, "", 1);
                    return ret;
                }

                // Example: four upload items with one already assigned give one message 24 and
                // FAILURE; with none assigned the result is SUCCESS.
                if (bIsAllBoqUploaded == true)
                {
                    ret = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are reported under the BOQ module's message 1, not under the
                // TENDER module.
                sParam = new List<string>();
                sParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOQ, 1, sParam), "", -1, -1, "", 1);
            }
            finally
            {
                // Always ends the diagnosis, including after early returns from the security
                // checks.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                sParam = null;
            }

            return ret;
        }
        #endregion

    }
}
