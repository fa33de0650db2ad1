/*
 * Applies an edit to one stored commitment by turning the incoming contract object into a single
 * batch of SQL statements. The batch holds a SET update for the commitment's non-null fields, then
 * statements for its BOQ rows and attachments, each picked by its OPERATION_ID. It runs in one
 * ExecuteSQL call. Reads needed to build it, such as the BOQ item ids of rows being removed or the
 * stored type of an attachment, happen before that call. After a successful run the method either
 * refreshes the linked tender and schedules its task, or runs a follow-up statement over the
 * commitment's BOQ items. It then logs the edit and updates number-generation status, reporting
 * problems through moBaton.Messages and the returned ReturnCode.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.General;
using Wrench_FileManager;
namespace PelvaNix
{


    public partial class CCost
    {
        #region "Commitment"
        /// <summary>
        /// Update Commitment for Add/Edit/Delete Operations
        /// </summary>
        public ReturnCode UpdateCommitment(Wrench_DataContract.Cost.Commitment oCommitment)
        {
            // The result starts as RecordNotModified, so every early return below, and any failure
            // before the success path sets it, reports RecordNotModified to the caller.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton); ReturnCode oReturn = ReturnCode.RecordNotModified;
            CDBManager oDBManager = null;
            DataSet oDataSet = null;
            CTools oTools = null;
            List<string> oMessageParameters = null;
            List<string> oQueryParams = null;
            string sSQLStmt = string.Empty;
            List<string> oSQLStatements = null;
            string sCommitmentNos = string.Empty;
            // The number generator is used only at the very end, after the batch succeeds, to
            // update the status of the commitment's reference number.
            CNumberGenerator oNG = new CNumberGenerator(ref moBaton);
            List<Wrench_DataContract.Cost.CommitmentBOQ> boqLineitemsInsertList = null;
            List<Wrench_DataContract.Cost.CommitmentBOQ> boqLineitemsUpdateList = null;
            List<Wrench_DataContract.Cost.CommitmentBOQ> boqLineitemsDeleteList = null;
            List<Wrench_DataContract.Cost.CommitmentAttachments> commitmentAttachmentInsertList = null;
            List<Wrench_DataContract.Cost.CommitmentAttachments> commitmentAttachmentUpdateList = null;
            List<Wrench_DataContract.Cost.CommitmentAttachments> commitmentAttachmentDeleteList = null;
            // Stays -1 unless the TENDER_ID read after the batch finds a positive value; the
            // branch after execution tests for greater than zero.
            int iTenderId = -1;
            List<Wrench_DataContract.Utilities.SQL> SQLParameters = null;
            DataSet oDataSetTender = null;
            string sBOQItemIds = string.Empty;
            // Comma-separated BOQ_ITEM_ID values of the BOQ rows marked with OPERATION_ID 25. It
            // is filled while the batch is built and used after it runs.
            string currBOQItems = string.Empty;
            int iRecordCount = -1;
            CUtility oUtil = new CUtility(ref moBaton);
            CDocument oDoc = null;
            int iFileID = -1;
            DataSet oDataSetAtt = null;
            int iFileRevNo = -1;
            // Fresh identifiers for inserted attachment and BOQ rows come from GetNextId, one per
            // row, while the batch is still being built.
            int nextCommitmentAttachmentId = -1;
            int commitmentAttachmentID = -1;
            int nextCommitmentBOQId = -1;
            int iTaskId = -1;
            int iBOQItemId = -1;
            try
            {
                // Entry and exit diagnostics bracket the whole method; the exit call sits in the
                // finally block so it runs on every return path and after exceptions.
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.MethodEntry);
                oTools = new CTools(ref moBaton);
                // A null commitment skips all work, posts COST message 2 and returns
                // RecordNotModified.
                if (oCommitment != null)//Check for Valid Input
                {
                    // Anything other than Successful from validation ends the method with
                    // RecordNotModified before any parameter or statement is built.
                    ReturnCode valRet = ValidateUpdateCommitment(oCommitment);
                    if (valRet == ReturnCode.Successful)
                    {
                        // MakeParm takes the DataSet by ref and adds one parameter per call, so
                        // these calls accumulate into a single set. A property left null adds
                        // nothing, so it contributes nothing to the SET clause built below.
                        CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", DBManager.DataTypes.INTEGER, oCommitment.COMMITMENT_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                        if (oCommitment.COMMITMENT_REF_NO != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_REF_NO", DBManager.DataTypes.STRING, oCommitment.COMMITMENT_REF_NO, DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.COMMITMENT_TYPE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_TYPE", DBManager.DataTypes.INTEGER, oCommitment.COMMITMENT_TYPE.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.TOTAL_AMOUNT != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "TOTAL_AMOUNT", DBManager.DataTypes.DOUBLE, oCommitment.TOTAL_AMOUNT.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.COMMITMENT_DATE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_DATE", DBManager.DataTypes.DATE, oCommitment.COMMITMENT_DATE.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.COMMITMENT_DESCRIPTION != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_DESCRIPTION", DBManager.DataTypes.STRING, oCommitment.COMMITMENT_DESCRIPTION, DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.BUDGET_LINEITEM_ID != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", DBManager.DataTypes.INTEGER, oCommitment.BUDGET_LINEITEM_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.COST_CODE_ID != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "COST_CODE_ID", DBManager.DataTypes.INTEGER, oCommitment.COST_CODE_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.PO_NO != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "PO_NO", DBManager.DataTypes.STRING, oCommitment.PO_NO.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.ORIGIN_ID != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", DBManager.DataTypes.INTEGER, oCommitment.ORIGIN_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.PAYMENT_DAYS != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "PAYMENT_DAYS", DBManager.DataTypes.INTEGER, oCommitment.PAYMENT_DAYS.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.PR_RAISED_VALUE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "PR_RAISED_VALUE", DBManager.DataTypes.DOUBLE, oCommitment.PR_RAISED_VALUE.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.PR_NO != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "PR_NO", DBManager.DataTypes.STRING, oCommitment.PR_NO.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.CHANGE_ORDER_ID != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "CHANGE_ORDER_ID", DBManager.DataTypes.INTEGER, oCommitment.CHANGE_ORDER_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.QUANTITY != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "QUANTITY", DBManager.DataTypes.DOUBLE, oCommitment.QUANTITY.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.RATE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "RATE", DBManager.DataTypes.DOUBLE, oCommitment.RATE.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.CONVERSION_RATE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "CONVERSION_RATE", DBManager.DataTypes.DOUBLE, oCommitment.CONVERSION_RATE.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.CONVERSION_DATE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "CONVERSION_DATE", DBManager.DataTypes.DATE, oCommitment.CONVERSION_DATE.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.CURRENCY_ID != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "CURRENCY_ID", DBManager.DataTypes.INTEGER, oCommitment.CURRENCY_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }
                        if (oCommitment.COMMITMENT_STATUS != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_STATUS", DBManager.DataTypes.INTEGER, oCommitment.COMMITMENT_STATUS.ToString(), DBManager.DBOperators.EQUAL_TO);
                        }

                        // The editing user and the current time are always added, whatever else
                        // changed, so the SET clause always carries these two audit fields.
                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_USER_ID", DBManager.DataTypes.INTEGER, this.moBaton.iUserId.ToString(), DBManager.DBOperators.EQUAL_TO);
                        // GetDate is asked for second accuracy in the system date format. The same
                        // call stamps ATTACHED_ON for new attachments below.
                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", DBManager.DataTypes.DATE, oTools.GetDate(TimeAccuracy.Second, false, Utilities.CustomDateFormat.SystemDate), DBManager.DBOperators.EQUAL_TO);

                        // Turns the accumulated parameters into a SET clause, passing the client's
                        // time zone so the date values can be rendered for it.
                        sSQLStmt = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oDataSet);

                        oQueryParams = new List<string>();
                        oSQLStatements = new List<string>();
                        // The commitment update goes first in the batch. SQL template 1004
                        // receives the SET clause and the commitment id as its two parameters, in
                        // that order.
                        if (sSQLStmt.Length > 0)
                        {
                            oQueryParams.Add(sSQLStmt);
                            oQueryParams.Add(oCommitment.COMMITMENT_ID.ToString());
                            oSQLStatements.Add(CSQLManager.GetSQL(Modules.COST, 1004, oQueryParams));
                        }

                        // Initialising the database manager
                        oDBManager = new CDBManager(ref moBaton);

                        #region "Inserting/Updating/Deleting Commitment related BOQ"

                        //Get the datatable to get its sql statement and add to queries
                        if (oCommitment.CommitmentBOQ != null && oCommitment.CommitmentBOQ.Count > 0)
                        {
                            // BOQ entries are split by OPERATION_ID into three lists, and the
                            // batch gets them in the order 25, then 24, then 23.
                            boqLineitemsDeleteList = oCommitment.CommitmentBOQ.Where(x => x.OPERATION_ID == 25).ToList();
                            if (boqLineitemsDeleteList != null && boqLineitemsDeleteList.Count > 0)
                            {
                                for (int i = 0; i < boqLineitemsDeleteList.Count; i++)
                                {
                                    oQueryParams = new List<string>();
                                    // COMMITMENT_BOQ_ID.Value throws when the id is null. The
                                    // exception lands in the catch block and no statement of the
                                    // batch runs.
                                    oQueryParams.Add(boqLineitemsDeleteList[i].COMMITMENT_BOQ_ID.Value.ToString());
                                    // Template 2028 is queued with the BOQ row id. The statement
                                    // only runs later with the rest of the batch.
                                    oSQLStatements.Add(CSQLManager.GetSQL(Modules.COST, 2028, oQueryParams));

                                    // A new DataSet per row keeps parameters from earlier rows out
                                    // of this lookup, since MakeParm appends to whatever set it is
                                    // given.
                                    oDataSet = new DataSet();
                                    CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_BOQ_ID", DBManager.DataTypes.INTEGER, boqLineitemsDeleteList[i].COMMITMENT_BOQ_ID.Value.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    // The lookup runs before ExecuteSQL, so it reads the BOQ row
                                    // as it is stored before this edit. Its BOQ_ITEM_ID is kept
                                    // for the follow-up statement run after the batch.
                                    oDBManager.GetFieldValue<int>("COST_COMMITMENT_BOQ", "BOQ_ITEM_ID", ref iBOQItemId, oDataSet);
                                    // Builds a comma list without a leading comma. For example,
                                    // rows with item ids 7 and then 9 give "7", then "7,9".
                                    if (currBOQItems.Length > 0)
                                    {
                                        currBOQItems = currBOQItems + "," + iBOQItemId.ToString();
                                    }
                                    else
                                    {
                                        currBOQItems = iBOQItemId.ToString();
                                    }
                                }
                            }
                            boqLineitemsUpdateList = oCommitment.CommitmentBOQ.Where(x => x.OPERATION_ID == 24).ToList();
                            if (boqLineitemsUpdateList != null && boqLineitemsUpdateList.Count > 0)
                            {
                                for (int i = 0; i < boqLineitemsUpdateList.Count; i++)
                                {
                                    // Each OPERATION_ID 24 row gets its own parameter set. Only
                                    // its non-null QUANTITY, RATE and BUDGET_LINEITEM_ID go into
                                    // its SET clause for template 1013.
                                    oDataSet = new DataSet();
                                    if (boqLineitemsUpdateList[i].QUANTITY != null)
                                    {
                                        CSQLManager.MakeParm(ref oDataSet, "QUANTITY", DBManager.DataTypes.DOUBLE, boqLineitemsUpdateList[i].QUANTITY.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    }
                                    if (boqLineitemsUpdateList[i].RATE != null)
                                    {
                                        CSQLManager.MakeParm(ref oDataSet, "RATE", DBManager.DataTypes.DOUBLE, boqLineitemsUpdateList[i].RATE.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    }
                                    if (boqLineitemsUpdateList[i].BUDGET_LINEITEM_ID != null)
                                    {
                                        CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", DBManager.DataTypes.INTEGER, boqLineitemsUpdateList[i].BUDGET_LINEITEM_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    }
                                    sSQLStmt = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oDataSet);

                                    oQueryParams = new List<string>();
                                    oQueryParams.Add(sSQLStmt);
                                    // Template 1013 takes the row's SET clause first and its
                                    // COMMITMENT_BOQ_ID second, mirroring the parameter order used
                                    // for template 1004.
                                    oQueryParams.Add(boqLineitemsUpdateList[i].COMMITMENT_BOQ_ID.Value.ToString());
                                    oSQLStatements.Add(CSQLManager.GetSQL(Modules.COST, 1013, oQueryParams));
                                }

                            }
                            boqLineitemsInsertList = oCommitment.CommitmentBOQ.Where(x => x.OPERATION_ID == 23).ToList();
                            if (boqLineitemsInsertList != null && boqLineitemsInsertList.Count > 0)
                            {
                                for (int i = 0; i < boqLineitemsInsertList.Count; i++)
                                {
                                    // Getting next CommitmentBOQ id
                                    nextCommitmentBOQId = GetNextId(Cost.Identifiers.NG_COST_COMMITMENTBOQ_ID, 1);

                                    oDataSet = new DataSet();
                                    // The insert sets all six columns, linking the new row to this
                                    // commitment through COMMITMENT_ID. The statement is built
                                    // from the table name and the parameter set rather than a
                                    // numbered template.
                                    CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_BOQ_ID", DBManager.DataTypes.INTEGER, nextCommitmentBOQId.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", DBManager.DataTypes.INTEGER, oCommitment.COMMITMENT_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    CSQLManager.MakeParm(ref oDataSet, "BOQ_ITEM_ID", DBManager.DataTypes.INTEGER, boqLineitemsInsertList[i].BOQ_ITEM_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    CSQLManager.MakeParm(ref oDataSet, "QUANTITY", DBManager.DataTypes.DOUBLE, boqLineitemsInsertList[i].QUANTITY.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    CSQLManager.MakeParm(ref oDataSet, "RATE", DBManager.DataTypes.DOUBLE, boqLineitemsInsertList[i].RATE.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", DBManager.DataTypes.INTEGER, boqLineitemsInsertList[i].BUDGET_LINEITEM_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    oSQLStatements.Add(CSQLManager.GetSQL("COST_COMMITMENT_BOQ", oDataSet));
                                }
                            }
                        }
                        #endregion

                        #region "Inserting/Updating/Deleting Commitment Attachments"
                        if (oCommitment.commitmentAttachments != null && oCommitment.commitmentAttachments.Count > 0)
                        {
                            // Attachments are split the same way: 28 entries are queued first with
                            // template 2030, then 27, then 26.
                            commitmentAttachmentDeleteList = oCommitment.commitmentAttachments.Where(x => x.OPERATION_ID == 28).ToList();

                            if (commitmentAttachmentDeleteList != null && commitmentAttachmentDeleteList.Count > 0)
                            {
                                for (int i = 0; i < commitmentAttachmentDeleteList.Count; i++)
                                {
                                    oQueryParams = new List<string>();
                                    oQueryParams.Add(commitmentAttachmentDeleteList[i].COMMITMENT_ATTACHMENT_ID.ToString());
                                    oSQLStatements.Add(CSQLManager.GetSQL(Modules.COST, 2030, oQueryParams));

                                }
                            }

                            commitmentAttachmentUpdateList = oCommitment.commitmentAttachments.Where(x => x.OPERATION_ID == 27).ToList();
                            if (commitmentAttachmentUpdateList != null && commitmentAttachmentUpdateList.Count > 0)
                            {
                                for (int i = 0; i < commitmentAttachmentUpdateList.Count; i++)
                                {
                                    oDataSet = new DataSet();
                                    // Reset before each lookup so a value left from the previous
                                    // attachment is not reused if this read does not set it.
                                    iRecordCount = -1;
                                    CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ATTACHMENT_ID", DBManager.DataTypes.INTEGER, commitmentAttachmentUpdateList[i].COMMITMENT_ATTACHMENT_ID.Value.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    // The stored OBJECT_TYPE of the attachment, not the incoming
                                    // one, decides whether a description update is queued. Rows of
                                    // any other type are passed over without a statement or a
                                    // message.
                                    oDBManager.GetFieldValue<int>("COST_COMMITMENT_ATTACHMENTS", "OBJECT_TYPE", ref iRecordCount, oDataSet);
                                    if ((SubSystemObject)iRecordCount == SubSystemObject.DOC_MASTER)
                                    {
                                        oDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSet, "ATTACHMENT_DESCRIPTION", DBManager.DataTypes.STRING, commitmentAttachmentUpdateList[i].DESCRIPTION.ToString(), DBManager.DBOperators.EQUAL_TO);

                                        // Template 1015 receives a SET clause holding only
                                        // ATTACHMENT_DESCRIPTION, followed by the attachment id.
                                        sSQLStmt = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oDataSet);

                                        oQueryParams = new List<string>();
                                        oQueryParams.Add(sSQLStmt);
                                        oQueryParams.Add(commitmentAttachmentUpdateList[i].COMMITMENT_ATTACHMENT_ID.Value.ToString());
                                        oSQLStatements.Add(CSQLManager.GetSQL(Modules.COST, 1015, oQueryParams));
                                    }
                                }

                            }
                            // The document manager is created whenever attachments are present,
                            // even if none of them is marked for insertion.
                            oDoc = new CDocument(ref moBaton);
                            commitmentAttachmentInsertList = oCommitment.commitmentAttachments.Where(x => x.OPERATION_ID == 26).ToList();
                            if (commitmentAttachmentInsertList != null && commitmentAttachmentInsertList.Count > 0)
                            {
                                //Inserting files into the Document Management
                                for (int i = 0; i < commitmentAttachmentInsertList.Count; i++)
                                {
                                    // DOC_MASTER attachments resolve to a file id. An attachment
                                    // of any other type instead needs the current internal
                                    // revision of the document named by its OBJECT_ID.
                                    if (commitmentAttachmentInsertList[i].OBJECT_TYPE == (int)SubSystemObject.DOC_MASTER)
                                    {
                                        oDataSetAtt = new DataSet();
                                        // Cleared per attachment so each DOC_MASTER row starts
                                        // from -1 before ManageFile or OBJECT_ID supplies its file
                                        // id.
                                        iFileID = -1;
                                        if (commitmentAttachmentInsertList[i].FILE_URL != null && commitmentAttachmentInsertList[i].FILE_URL.Length > 0)
                                        {
                                            // When a FILE_URL is given, the file is handed to
                                            // document management under the Cost_COMM type and
                                            // iFileID is set by ref. A result of -1 ends the
                                            // method with RecordNotModified before the batch is
                                            // executed.
                                            if ((int)oDoc.ManageFile(Document.DocumentType.Cost_COMM, commitmentAttachmentInsertList[i].FILE_NAME, commitmentAttachmentInsertList[i].FILE_URL, "", 0, ref iFileID, "", -1, "", "", 0, 0, 0, null, -1, -1) == -1)
                                            {
                                                return oReturn;
                                            }
                                        }
                                        else
                                        {
                                            // Without a URL, the OBJECT_ID already sent by the
                                            // caller is used as the file id; .Value throws if it
                                            // is null.
                                            iFileID = commitmentAttachmentInsertList[i].OBJECT_ID.Value;
                                        }
                                    }//end insert attachments to document
                                    else//if capturing file as a code store iDocID into Cost module
                                    {
                                        oDataSetAtt = new DataSet();
                                        CSQLManager.MakeParm(ref oDataSetAtt, "IDOC_ID", DBManager.DataTypes.INTEGER, commitmentAttachmentInsertList[i].OBJECT_ID.Value.ToString(), DBManager.DBOperators.EQUAL_TO);
                                        // The revision number is read from DOC_INFO by IDOC_ID. If
                                        // the read is not Successful, DOCMAN_LOC message 26 is
                                        // posted and the method returns RecordNotModified without
                                        // running the batch.
                                        if (oDBManager.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref iFileRevNo, oDataSetAtt) != ReturnCode.Successful)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DOCMAN_LOC, 26), string.Empty, -1, -1, string.Empty, 1);
                                            return oReturn;
                                        }
                                    }

                                    // The new attachment id is taken only after the file or
                                    // revision step succeeded, so an attachment that aborts the
                                    // method draws no id.
                                    nextCommitmentAttachmentId = GetNextId(Cost.Identifiers.NG_COST_COMM_ATTACH_ID, 1);

                                    oDataSet = new DataSet();
                                    CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ATTACHMENT_ID", DBManager.DataTypes.INTEGER, nextCommitmentAttachmentId.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", DBManager.DataTypes.INTEGER, oCommitment.COMMITMENT_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    // DOC_MASTER rows store the resolved file id. Other rows store
                                    // the caller's OBJECT_ID together with the revision read above
                                    // as OBJECT_REV_NO.
                                    if (commitmentAttachmentInsertList[i].OBJECT_TYPE == (int)SubSystemObject.DOC_MASTER)
                                    {
                                        CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", DBManager.DataTypes.INTEGER, iFileID.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    }
                                    else
                                    {
                                        CSQLManager.MakeParm(ref oDataSet, "OBJECT_ID", DBManager.DataTypes.INTEGER, commitmentAttachmentInsertList[i].OBJECT_ID.Value.ToString(), DBManager.DBOperators.EQUAL_TO);
                                        CSQLManager.MakeParm(ref oDataSet, "OBJECT_REV_NO", DBManager.DataTypes.INTEGER, iFileRevNo.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    }
                                    CSQLManager.MakeParm(ref oDataSet, "OBJECT_TYPE", DBManager.DataTypes.INTEGER, commitmentAttachmentInsertList[i].OBJECT_TYPE.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    // The description column is set only when a non-empty
                                    // description was supplied.
                                    if (!string.IsNullOrEmpty(commitmentAttachmentInsertList[i].DESCRIPTION))
                                    {
                                        CSQLManager.MakeParm(ref oDataSet, "ATTACHMENT_DESCRIPTION", DBManager.DataTypes.STRING, commitmentAttachmentInsertList[i].DESCRIPTION.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    }
                                    CSQLManager.MakeParm(ref oDataSet, "ATTACHED_BY", DBManager.DataTypes.INTEGER, this.moBaton.iUserId.ToString(), DBManager.DBOperators.EQUAL_TO);
                                    CSQLManager.MakeParm(ref oDataSet, "ATTACHED_ON", DBManager.DataTypes.DATE, oTools.GetDate(TimeAccuracy.Second, false, Utilities.CustomDateFormat.SystemDate), DBManager.DBOperators.EQUAL_TO);
                                    oSQLStatements.Add(CSQLManager.GetSQL("COST_COMMITMENT_ATTACHMENTS", oDataSet));
                                }
                            }
                        }
                        #endregion

                        // Everything queued above runs in one call. If the list is empty or the
                        // call does not return Successful, the block is skipped and oReturn stays
                        // RecordNotModified.
                        if (oSQLStatements.Count > 0 && oDBManager.ExecuteSQL(oSQLStatements) == ReturnCode.Successful)
                        {
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", DBManager.DataTypes.INTEGER, oCommitment.COMMITMENT_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                            // TENDER_ID is read after the batch has run, from the stored
                            // commitment rather than from the input object.
                            oDBManager.GetFieldValue<int>("COST_COMMITMENT", "TENDER_ID", ref iTenderId, oDataSet);
                            if (iTenderId > 0)
                            {
                                // A commitment tied to a tender takes this branch. The BOQ
                                // follow-up statement in the other branch is then not run, even if
                                // BOQ rows were removed.
                                ManageTenderStatus(iTenderId);

                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "TENDER_ID", DBManager.DataTypes.INTEGER, iTenderId.ToString(), DBManager.DBOperators.EQUAL_TO);
                                // If the tender's TASK_ID read gives a positive id, a scheduled
                                // process request for that task is raised with the fixed arguments
                                // shown.
                                oDBManager.GetFieldValue<int>("TENDER_DTL", "TASK_ID", ref iTaskId, oDataSet);

                                if (iTaskId > 0)
                                {
                                    oUtil.ScheduledProcessRequest(iTaskId, Objects.Tender, 2, 0);


                                }
                            }
                            else
                            {
                                // Template 66 is run through GetData with the commitment id as its
                                // single parameter. Its first table supplies the BOQ item ids that
                                // take part in the follow-up statement.
                                oQueryParams = new List<string>();
                                oQueryParams.Add(oCommitment.COMMITMENT_ID.ToString());
                                SQLParameters = new List<Wrench_DataContract.Utilities.SQL>();
                                SQLParameters.Add(new Wrench_DataContract.Utilities.SQL()
                                {
                                    Query = CSQLManager.GetSQL(Modules.COST, 66),
                                    Parameter = oQueryParams
                                });
                                oDataSetTender = new DataSet();
                                oDataSetTender = oDBManager.GetData(SQLParameters, false);

                                if (oDataSetTender != null && oDataSetTender.Tables.Count > 0 && oDataSetTender.Tables[0].Rows.Count > 0)
                                {
                                    // Joins every BOQ_ITEM_ID from the result into a comma list,
                                    // for example rows 3 and 5 give "3,5". Field<int> throws on a
                                    // DBNull value.
                                    sBOQItemIds = string.Join(",", oDataSetTender.Tables[0].AsEnumerable().Select(r => r.Field<int>("BOQ_ITEM_ID")));
                                }

                                // The item ids of removed BOQ rows are appended to the list read
                                // after the batch. For example, "3,5" and "8" give "3,5,8"; with
                                // no rows read, the list is just "8".
                                if ((currBOQItems.Length > 0) && (sBOQItemIds.Length > 0))
                                {
                                    sBOQItemIds = sBOQItemIds + "," + currBOQItems;
                                }
                                else if (currBOQItems.Length > 0)
                                {
                                    sBOQItemIds = currBOQItems;
                                }

                                if (sBOQItemIds.Length > 0)
                                {
                                    // A fresh list means only template 1014 runs in this second
                                    // ExecuteSQL call, not the batch that already ran.
                                    oSQLStatements = new List<string>();
                                    oQueryParams = new List<string>();
                                    oQueryParams.Add(sBOQItemIds);
                                    oSQLStatements.Add(CSQLManager.GetSQL(Modules.COST, 1014, oQueryParams));
                                    // Only a RecordNotModified result from this call ends the
                                    // method early, with RecordNotModified. Any other outcome
                                    // continues to the success steps below.
                                    if (oSQLStatements.Count > 0 && oDBManager.ExecuteSQL(oSQLStatements) == ReturnCode.RecordNotModified)
                                    {
                                        return oReturn;
                                    }
                                }
                            }
                            // Set before the logging and number-generation steps. An exception
                            // from those steps leaves it Successful, and that value is then
                            // returned from the end of the method.
                            oReturn = ReturnCode.Successful;
                            // The reference number for the log text comes from the input when
                            // supplied. Otherwise it is read back from COST_COMMITMENT by the
                            // commitment id.
                            if (!string.IsNullOrEmpty(oCommitment.COMMITMENT_REF_NO))
                            {
                                sCommitmentNos = oCommitment.COMMITMENT_REF_NO;
                            }
                            else
                            {
                                oDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", DBManager.DataTypes.INTEGER, oCommitment.COMMITMENT_ID.ToString(), DBManager.DBOperators.EQUAL_TO);
                                oDBManager.GetFieldValue<string>("COST_COMMITMENT", "COMMITMENT_REF_NO", ref sCommitmentNos, oDataSet);
                            }
                            // The log entry is written under EDIT_COMMITMENT with the commitment
                            // id and a message naming the reference number.
                            LogOperation(Cost.Operations.EDIT_COMMITMENT, Convert.ToInt32(oCommitment.COMMITMENT_ID), "Commitment " + sCommitmentNos + " has been Edited.");
                            // A status update that is not Successful turns the result back to
                            // RecordNotModified and returns at once, even though the batch has
                            // already been executed.
                            if (oNG.UpdateNumberGenerationStatus(sCommitmentNos, 54, Convert.ToInt32(oCommitment.COMMITMENT_ID.Value), false)
                                                                                                                                                            != ReturnCode.Successful)
                            {
                                oReturn = ReturnCode.RecordNotModified;
                                return oReturn;
                            }
                        }
                        // Reaching this point means validation passed. The result is Successful
                        // when the batch was empty, and otherwise reflects the batch outcome.
                        return oSQLStatements.Count > 0 ? oReturn : ReturnCode.Successful;
                    }
                    else
                    {
                        // Reached when validation does not return Successful. No message is posted
                        // here and the result is RecordNotModified.
                        return oReturn;
                    }
                }
                else
                {
                    // COST message 2 is posted for a null commitment before RecordNotModified is
                    // returned.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, 2), string.Empty, -1, -1, string.Empty, 1);
                    return oReturn;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of COST message 1. The exception is not
                // rethrown, so control continues to the final return.
                oMessageParameters = new List<string>();
                oMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST, 1, oMessageParameters), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try block, recording
                // method exit and dropping the local references.
                oDiagnose.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiagnose = null;
                oDBManager = null;
                oMessageParameters = null;
                oTools = null;
                oSQLStatements = null;
                oDataSet = null;
                oNG = null;
            }
            // Reached only after an exception. It returns whatever oReturn held at that moment:
            // RecordNotModified before the success steps, or Successful if the exception came
            // after they set it.
            return oReturn;
        }
    }
}
#endregion
