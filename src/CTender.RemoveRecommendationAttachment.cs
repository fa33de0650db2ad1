/*
 * Updates and deletes tender recommendation attachments, sends a TenderRecommendation request to
 * the matching create, remove, add, update or delete method, and creates a reverse bid inside a
 * database transaction. Each public entry point signals failure with ReturnCode.ErrorOccurred and
 * adds error messages to the shared moBaton, which every helper object here is built with by
 * reference. The update and remove paths first call their Validate counterpart, which checks the
 * input and the caller's Modify permission on the owning tender. They then build SQL from
 * templates and run it through CDBManager.ExecuteSQL, and removal also deletes stored files after
 * the database delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CTender
    {
        #region Declarations


        #endregion

        #region Update

        /// <summary>
        /// To Validate UpdateRecommendationAttachment
        /// </summary> 
        public Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateRecommendationAttachment(TenderRecommendation oUpdateAttachRecommendation)
        {
            // The diagnostics object writes an Enter trace at the start of the try and an Exit
            // trace in finally, and finally also runs for every early return below.
            Wrench_Utilities.CDiagnostics err = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Utilities.CTools tools = new Wrench_Utilities.CTools(ref moBaton);
            // Starts as ErrorOccurred, so every early return and the catch report failure; only
            // the last step inside the try sets Okay.
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred;
            List<string> oParameterList = null;
            CUtility oCUtility = null;
            bool isValid = true;

            DataSet oDS = null;
            int nTenderID = -1;
            int objectID = -1;

            try
            {
                err.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oCUtility = new CUtility(ref moBaton);

                // validation - 1
                if (oUpdateAttachRecommendation == null)
                {
                    // A null request adds message 2 of the TENDER module with no parameters and
                    // returns ErrorOccurred before anything reads the request.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 2, null, 1),
                                string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, nReturnCode);
                    return nReturnCode;
                }

                //validation - 2

                if (oCUtility.ValidateInputData(oUpdateAttachRecommendation) == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                {
                    // ValidateInputData is expected to add its own messages, so this branch only
                    // returns the failure code.
                    return nReturnCode;
                }

                // Reading .Value throws when the ID is null, and a null recommendationAttachment
                // throws NullReferenceException; either one lands in the catch, is reported as
                // message 1 and leaves ErrorOccurred as the result.
                objectID = oUpdateAttachRecommendation.recommendationAttachment.RECOMMENDATION_ATTACHMENT_ID.Value;

                // A fresh DataSet holds one filter, RECOMMENDATION_ATTACHMENT_ID equal to
                // objectID; for an ID of 57 the lookup below reads TENDER_ID from the attachment
                // row with ID 57.
                oDS = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "RECOMMENDATION_ATTACHMENT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, objectID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                // nTenderID starts at -1 and keeps that value unless GetFieldValue assigns it, so
                // a missing row passes -1 to the security check.
                oDBManager.GetFieldValue<int>("TENDER_RECOMMENDATION_ATTACHMENTS", "TENDER_ID", ref nTenderID, oDS);

                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // Permission is checked on the owning tender, not on the attachment: the user in
                // moBaton.msLoginName needs Modify access on tender nTenderID. Any result other
                // than Allow returns ErrorOccurred, and no message is added here.
                if (oCSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Tender.Security>(Wrench_Shared.CEnumerator.Objects.Tender, nTenderID, Wrench_Shared.CEnumerator.Tender.Security.Modify, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.Allow)
                {
                    return nReturnCode;
                }


                if (isValid)
                {
                    // Reached only after the null check, the input-data check and the security
                    // check have all passed.
                    nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Okay;
                }

            }
            catch (Exception ex)
            {
                // Any exception in the steps above becomes message 1, with the exception text as
                // its only parameter; the return value stays ErrorOccurred.
                oParameterList = new List<string>();
                oParameterList.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 1, oParameterList, 1),
                                        string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, nReturnCode);

            }
            finally
            {
                err.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                err = null;
                oParameterList = null;

            }
            return nReturnCode;

        }
        /// <summary>
        /// To update the recommendation attachment details
        /// </summary> 
        public Wrench_Shared.CEnumerator.ReturnCode UpdateRecommendationAttachment(TenderRecommendation oUpdateAttachRecommendation)
        {
            // Stays ErrorOccurred unless an update statement is queued and ExecuteSQL runs it
            // without error.
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred;
            Wrench_Utilities.CDiagnostics err = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> oParameterList = null;
            List<string> oSQLLog = null;
            string sTenderType = string.Empty;
            List<LogDetails> oLogList = new List<LogDetails>();
            DataSet oData = null;

            try
            {
                err.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);
                int nRecommendationAttachmentType;

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                CUtility oCUtility = new CUtility(ref moBaton);
                Wrench_Utilities.CTools tools = new Wrench_Utilities.CTools(ref moBaton);

                // -1 stays in place if GetFieldValue assigns nothing; it does not equal 49, so no
                // update is queued.
                nRecommendationAttachmentType = -1;

                #region Validation

                // validation - 1
                if (oUpdateAttachRecommendation == null)
                {
                    // A null request is rejected here with the same message 2, before the Validate
                    // call runs.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 2, null, 1),
                                string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, nReturnCode);
                    return nReturnCode;
                }

                //validation - 2
                if (ValidateUpdateRecommendationAttachment(oUpdateAttachRecommendation) == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                {
                    // A validation failure, including denied Modify access, ends the update before
                    // any SQL runs.
                    return nReturnCode;
                }

                #endregion

                // The attachment row's OBJECT_TYPE is read by attachment ID, and only a stored
                // value of 49 leads to an update statement.
                oData = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oData, "RECOMMENDATION_ATTACHMENT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, oUpdateAttachRecommendation.recommendationAttachment.RECOMMENDATION_ATTACHMENT_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                oDBManager.GetFieldValue<int>("TENDER_RECOMMENDATION_ATTACHMENTS", "OBJECT_TYPE", ref nRecommendationAttachmentType, oData);

                oSQLLog = new List<string>();
                CDocument oCDocument = new CDocument(ref moBaton);

                // For any other OBJECT_TYPE nothing is queued and oSQLLog stays empty, so the
                // method returns ErrorOccurred even though validation passed, and
                // ManageRecommendation then stops at this step.
                if (nRecommendationAttachmentType == 49)
                {
                    // A fresh DataSet replaces the lookup filter, so the SET text built below
                    // contains only the columns being updated.
                    oData = new DataSet();
                    // DESCRIPTION is added only when it is non-empty, so an empty string leaves
                    // the DataSet with no parameters. A null DESCRIPTION throws on .Length and is
                    // reported through the catch.
                    if (oUpdateAttachRecommendation.recommendationAttachment.DESCRIPTION.Length > 0)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oData, "DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, oUpdateAttachRecommendation.recommendationAttachment.DESCRIPTION.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    }

                    // GetSetStatement turns the parameter DataSet into SET text, using the client
                    // time zone held on moBaton.
                    sTenderType = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone,oData);
                    // Template 1008 of the TENDER module takes two parameters in this order: the
                    // SET text first, then the attachment ID.
                    List<string> UpdateSqlParam = new List<string>();
                    UpdateSqlParam.Add(sTenderType);
                    UpdateSqlParam.Add(oUpdateAttachRecommendation.recommendationAttachment.RECOMMENDATION_ATTACHMENT_ID.Value.ToString());
                    oSQLLog.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 1008, UpdateSqlParam));
                }

                // ExecuteSQL receives the whole list, which holds at most one statement in this
                // method.
                if (oSQLLog.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oSQLLog) == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                    {
                        return nReturnCode;
                    }
                    new CUtility(ref this.moBaton).LogOperation(oLogList);
                    // Okay is set only after ExecuteSQL did not return ErrorOccurred.
                    nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Okay;
                }
            }
            catch (Exception ex)
            {
                oParameterList = new List<string>();
                oParameterList.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 1, oParameterList, 1),
                                        string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, nReturnCode);
            }
            finally
            {
                // The Exit trace runs on every path, including the early returns inside the try.
                err.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                err = null;
                oDBManager = null;
                oSQLLog = null;
                oParameterList = null;
            }
            return nReturnCode;
        }

        #endregion

        #region Delete

        //Validate Request For Remove Recommendation Attachment method
        public Wrench_Shared.CEnumerator.ReturnCode ValidateRemoveRecommendationAttachment(TenderRecommendation oRemoveAttachRecommendation)
        {
            Wrench_Utilities.CDiagnostics err = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Utilities.CTools tools = new Wrench_Utilities.CTools(ref moBaton);
            // Runs the same three checks as ValidateUpdateRecommendationAttachment: null request,
            // ValidateInputData, then Modify permission on the tender that owns the attachment.
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred;
            List<string> oParameterList = null;
            CUtility oCUtility = null;
            bool isValid = true;

            DataSet oDS = null;
            int nTenderID = -1;
            int objectID = -1;

            try
            {
                err.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oCUtility = new CUtility(ref moBaton);

                // validation - 1
                if (oRemoveAttachRecommendation == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 2, null, 1),
                                string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, nReturnCode);
                    return nReturnCode;
                }

                //validation - 2

                if (oCUtility.ValidateInputData(oRemoveAttachRecommendation) == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                {
                    return nReturnCode;
                }

                // The ID must have a value here; a null ID or a null attachment throws and ends in
                // the catch with ErrorOccurred.
                objectID = oRemoveAttachRecommendation.recommendationAttachment.RECOMMENDATION_ATTACHMENT_ID.Value;

                oDS = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "RECOMMENDATION_ATTACHMENT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, objectID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                // The attachment row gives the tender whose permissions govern the delete; an
                // absent row leaves nTenderID at -1.
                oDBManager.GetFieldValue<int>("TENDER_RECOMMENDATION_ATTACHMENTS", "TENDER_ID", ref nTenderID, oDS);

                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // Deleting an attachment needs the same Modify access on the owning tender as
                // updating one, and any other answer returns ErrorOccurred.
                if (oCSecurity.CheckSecurity<Wrench_Shared.CEnumerator.Tender.Security>(Wrench_Shared.CEnumerator.Objects.Tender, nTenderID, Wrench_Shared.CEnumerator.Tender.Security.Modify, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.Allow)
                {
                    return nReturnCode;
                }


                if (isValid)
                {
                    nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Okay;
                }
            }
            catch (Exception ex)
            {
                // An exception is reported as message 1 with its text, and the result stays
                // ErrorOccurred.
                oParameterList = new List<string>();
                oParameterList.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 1, oParameterList, 1),
                                        string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, nReturnCode);

            }
            finally
            {
                err.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                err = null;
                oParameterList = null;
            }
            return nReturnCode;

        }

        public Wrench_Shared.CEnumerator.ReturnCode RemoveRecommendationAttachment(TenderRecommendation oRemoveAttachRecommendation)
        {
            // Becomes Okay only after the delete statement runs, and is set back to ErrorOccurred
            // if the file deletion afterwards fails.
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred;
            Wrench_Utilities.CDiagnostics err = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> oParameterList = null;
            List<string> oSQLLog = null;
            List<string> DocDelSqlParam = null;
            string oLoginName = string.Empty;
            DataSet FileDs = null;
            List<Wrench_DataContract.Utilities.SQL> DocDelSql = null;
            CDocument oCDocument = null;
            DataRow dr = null;

            List<LogDetails> oLogList = new List<LogDetails>();

            try
            {
                err.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                CUtility oCUtility = new CUtility(ref moBaton);
                Wrench_Utilities.CTools tools = new Wrench_Utilities.CTools(ref moBaton);

                // oCDocument supplies the delete-file schema and performs the file deletion once
                // the database delete has run.
                oCDocument = new CDocument(ref moBaton);

                #region Validation
                // validation - 1
                if (oRemoveAttachRecommendation == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 2, null, 1),
                                string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, nReturnCode);
                    return nReturnCode;
                }

                //validation - 2
                if (ValidateRemoveRecommendationAttachment(oRemoveAttachRecommendation) == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                {
                    // A failed validation returns before any query runs, so no files or rows are
                    // touched.
                    return nReturnCode;
                }
                #endregion

                oSQLLog = new List<string>();
                CDocument oCDoc = new CDocument(ref moBaton);

                // Always true at this point, because a null request has already returned above.
                if (oRemoveAttachRecommendation != null)
                {
                    #region Delete Recommendation Attachment

                    // Validation has already read this ID's Value, so any request that reaches
                    // this line carries an ID.
                    if (oRemoveAttachRecommendation.recommendationAttachment.RECOMMENDATION_ATTACHMENT_ID.HasValue)
                    {
                        #region DelFile

                        // Query template 41 is keyed by the attachment ID and returns rows whose
                        // OBJECT_ID values are later passed on as FILE_IDs. It runs before
                        // ExecuteSQL, so it sees the data as it stood before the delete.
                        DocDelSqlParam = new List<string>();
                        // Nullable ToString gives the plain number text when the ID has a value,
                        // which matches the Value.ToString used for the delete below.
                        DocDelSqlParam.Add(oRemoveAttachRecommendation.recommendationAttachment.RECOMMENDATION_ATTACHMENT_ID.ToString());

                        DocDelSql = new List<Wrench_DataContract.Utilities.SQL>();
                        DocDelSql.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 41),
                            Parameter = DocDelSqlParam
                        });

                        FileDs = new DataSet();
                        // GetData replaces the empty DataSet created just above; a null result or
                        // one with no rows simply skips the file deletion later.
                        FileDs = oDBManager.GetData(DocDelSql, false);
                        #endregion

                        // Delete template 2018 takes the attachment ID as its only parameter.
                        DocDelSqlParam = new List<string>();
                        DocDelSqlParam.Add(oRemoveAttachRecommendation.recommendationAttachment.RECOMMENDATION_ATTACHMENT_ID.Value.ToString());

                        oSQLLog.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.TENDER, 2018, DocDelSqlParam));
                    }
                    #endregion
                }

                if (oSQLLog.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oSQLLog) == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                    {
                        return nReturnCode;
                    }
                    new CUtility(ref this.moBaton).LogOperation(oLogList);
                    // Okay is set before the file step, so a delete that has no files still
                    // returns success.
                    nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Okay;

                    // GetSchemaDeleteFile supplies the DataSet whose INPUT_MAIN table is filled
                    // below with one row per file to delete.
                    DataSet dsSchema = oCDocument.GetSchemaDeleteFile();

                    if (FileDs != null && FileDs.Tables.Count > 0 && FileDs.Tables[0].Rows.Count > 0)
                    {
                        // Each lookup row becomes one INPUT_MAIN row, with PROCESS_ID as its
                        // 1-based position and FILE_ID as that row's OBJECT_ID; three lookup rows
                        // give PROCESS_IDs 1, 2 and 3.
                        for (int i = 0; i < FileDs.Tables[0].Rows.Count; i++)
                        {
                            dr = null;
                            dr = dsSchema.Tables["INPUT_MAIN"].NewRow();
                            dr["PROCESS_ID"] = i + 1;
                            dr["FILE_ID"] = FileDs.Tables[0].Rows[i]["OBJECT_ID"];
                            dsSchema.Tables["INPUT_MAIN"].Rows.Add(dr);
                            // AcceptChanges runs after each added row and marks every row in the
                            // DataSet as unchanged.
                            dsSchema.AcceptChanges();
                        }
                        // By this point nReturnCode already holds Okay, so it is reset to
                        // ErrorOccurred when the file removal does not report Okay.
                        if (oCDocument.DeleteFile(dsSchema) != Wrench_Shared.CEnumerator.ReturnCode.Okay)
                        {
                            nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred;
                            // The database delete has already run by this point and is not
                            // reversed here.
                            return nReturnCode;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception at any step, including after the database delete, is reported as
                // message 1 with the text nReturnCode held at that moment.
                oParameterList = new List<string>();
                oParameterList.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 1, oParameterList, 1),
                                        string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, nReturnCode);
            }
            finally
            {
                // The Exit trace runs on every path, including the early returns inside the try.
                err.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                err = null;
                oDBManager = null;
                oSQLLog = null;
                oParameterList = null;
            }
            return nReturnCode;
        }
        #endregion

        public Wrench_Shared.CEnumerator.ReturnCode ManageRecommendation(TenderRecommendation oTenderRecommendation)
        {
            // Stays ErrorOccurred until every requested operation has finished without returning
            // that code.
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred;
            CDiagnostics diagnostics = new CDiagnostics(ref this.moBaton);
            List<string> parameters = null;
            DataSet result = null;
            string SQL = string.Empty;
            string objectHandle = string.Empty;
            try
            {
                diagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                CDBManager oCDBManager = new CDBManager(ref this.moBaton);
                CTools oCTools = new CTools(ref this.moBaton);

                #region Validate Input
                // A null request adds message 2 and stops before either part of it is read.
                if (oTenderRecommendation == null)
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 2, null, 1),
                                string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, nReturnCode);
                    return nReturnCode;
                }
                #endregion

                #region RemoveRecommendation

                // Detail operations run before attachment operations. Each branch tests the same
                // OPERATION_ID, so at most one of 24 and 22 runs on recommendationDetail per call,
                // and at most one of 25, 26 and 27 runs on recommendationAttachment.
                if (oTenderRecommendation.recommendationDetail != null && oTenderRecommendation.recommendationDetail.OPERATION_ID == 24)
                {
                    // A failing operation returns ErrorOccurred at once; its own messages stay on
                    // moBaton and no later operation runs.
                    if (RemoveRecommendation(oTenderRecommendation) == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                    {
                        return nReturnCode;
                    }
                }

                #endregion

                #region CreateRecommendation

                if (oTenderRecommendation.recommendationDetail != null && oTenderRecommendation.recommendationDetail.OPERATION_ID == 22)
                {
                    if (CreateRecommendation(oTenderRecommendation) == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                    {
                        return nReturnCode;
                    }
                }

                #endregion

                #region AddRecommendationAttachment

                // For example, detail OPERATION_ID 22 with attachment OPERATION_ID 25 runs
                // CreateRecommendation and then AddRecommendationAttachment, while a detail value
                // of 24 would run RemoveRecommendation first instead.
                if (oTenderRecommendation.recommendationAttachment != null && oTenderRecommendation.recommendationAttachment.OPERATION_ID == 25)
                {
                    if (AddRecommendationAttachment(oTenderRecommendation) == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                    {
                        return nReturnCode;
                    }
                }

                #endregion

                #region UpdateRecommendationAttachment

                if (oTenderRecommendation.recommendationAttachment != null && oTenderRecommendation.recommendationAttachment.OPERATION_ID == 26)
                {
                    if (UpdateRecommendationAttachment(oTenderRecommendation) == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                    {
                        return nReturnCode;
                    }
                }

                #endregion

                #region RemoveRecommendationAttachment

                // The delete path needs OPERATION_ID 27 on recommendationAttachment, and it also
                // deletes the attachment's stored files after the row is removed.
                if (oTenderRecommendation.recommendationAttachment != null && oTenderRecommendation.recommendationAttachment.OPERATION_ID == 27)
                {
                    if (RemoveRecommendationAttachment(oTenderRecommendation) == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                    {
                        return nReturnCode;
                    }
                }

                #endregion

                // Also reached when both parts are null or no OPERATION_ID matches, so such a
                // request returns Okay without doing anything.
                nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Okay;

            }
            catch (Exception ex)
            {
                parameters = new List<string>();
                parameters.Add(ex.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 1, parameters, 1),
                    string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred);
            }
            finally
            {
                diagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                diagnostics = null;
                parameters = null;
                result = null;
            }
            return nReturnCode;
        }

        /// <summary>
        /// Creates a draft tender and submits it inside one database transaction, which is
        /// committed only when both steps return Okay and rolled back otherwise.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CreateReverseBid(Tender oCreateReverseBid)
        {
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred;
            CDiagnostics diagnostics = new CDiagnostics(ref this.moBaton);
            List<string> parameters = null;
            DataSet result = null;
            string SQL = string.Empty;
            string objectHandle = string.Empty;
            List<LogDetails> oLogList = new List<LogDetails>();

            // dbTran holds the result of starting the transaction; the commit and rollback below
            // are attempted only while it is Okay.
            Wrench_Shared.CEnumerator.ReturnCode dbTran = Wrench_Shared.CEnumerator.ReturnCode.Okay;
            CDBManager oCDBManager = null;
            CTools oCTools = null;

            try
            {
                diagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                oCDBManager = new CDBManager(ref this.moBaton);
                oCTools = new CTools(ref this.moBaton);

                #region Transaction Begin

                // The start must succeed before DraftTender and SubmitTender run, so their
                // database work falls inside this transaction.
                dbTran = oCDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Start);

                if (dbTran == Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred)
                {
                    // A failed start returns ErrorOccurred with nothing drafted.
                    return nReturnCode;
                }

                #endregion

                #region CreateDraftTender

                // DraftTender's result is kept in nReturnCode; SubmitTender runs only when the
                // draft returned Okay, and its result then decides between commit and rollback.
                nReturnCode = DraftTender(oCreateReverseBid);

                if (nReturnCode == Wrench_Shared.CEnumerator.ReturnCode.Okay)
                {
                    #region SubmitTender
                    nReturnCode = SubmitTender(oCreateReverseBid);
                    #endregion
                }
                else
                {
                    // Any draft result other than Okay becomes ErrorOccurred, so the rollback
                    // branch is taken.
                    nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred;
                }

                #endregion

                #region Transaction End

                // Okay from SubmitTender commits the draft and the submission together.
                if (nReturnCode == Wrench_Shared.CEnumerator.ReturnCode.Okay)
                {
                    if (dbTran == Wrench_Shared.CEnumerator.ReturnCode.Okay)
                    {
                        dbTran = Wrench_Shared.CEnumerator.ReturnCode.Okay;
                        // A failed commit is logged through TransactionErrorLogger and returns
                        // ErrorOccurred directly, bypassing nReturnCode.
                        if (oCDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Commit) != Wrench_Shared.CEnumerator.ReturnCode.Okay)
                        {
                            oCTools.TransactionErrorLogger("Method Name : CreateReverseBid" + "\t" + " Transaction Commit Failed", null);
                            return Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred;
                        }
                    }
                }
                else
                {
                    // On any failure the transaction is rolled back, undoing database work done
                    // inside it; after a successful rollback nReturnCode still holds the failure
                    // code.
                    if (dbTran == Wrench_Shared.CEnumerator.ReturnCode.Okay)
                    {
                        dbTran = Wrench_Shared.CEnumerator.ReturnCode.Okay;
                        if (oCDBManager.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.Rollback) != Wrench_Shared.CEnumerator.ReturnCode.Okay)
                        {
                            // A failed rollback is logged with the method name and returns
                            // ErrorOccurred directly.
                            oCTools.TransactionErrorLogger("Method Name : CreateReverseBid" + "\t" + " Transaction Rollback Failed", null);
                            return Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred;
                        }

                    }
                }

                #endregion

            }
            catch (Exception ex)
            {
                // An exception at any step is reported as message 1 with its text, and the method
                // returns ErrorOccurred.
                parameters = new List<string>();
                parameters.Add(ex.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TENDER, 1, parameters, 1),
                    string.Empty, -1, -1, string.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.ErrorOccurred);
            }
            finally
            {
                diagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                diagnostics = null;
                oCDBManager = null;
                parameters = null;
                result = null;
            }
            return nReturnCode;
        }
    }
}
