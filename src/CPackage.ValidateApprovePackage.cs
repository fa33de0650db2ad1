/*
 * Three validation gates for the package workflow, one each for detaching documents, submitting
 * for approval and approving, check the input DataSet, call a matching data-level validator, then
 * query the package and related rows through CDBManager before answering. Every method starts from
 * Failure and switches to Success only after its last check, so any early return, or a caught
 * exception logged as ExceptionMessage, leaves Failure. Errors are reported by appending Severe
 * messages to the shared moBaton.Messages collection, which the caller must read to learn why a
 * call failed. Entry and exit are traced through CDiagnostics, with the exit trace in finally so
 * it runs on every return path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Utilities.CTools;
using DBO = Wrench_SQLBank.CSQLManager.DBONames.Schema;
using DBONames = Wrench_SQLBank.CSQLManager.DBONames;

namespace PelvaNix
{
    public partial class CPackage
    {
        #region VALIDATIONS

        #region VALIDATE DETACH PACKAGE DOCS

        /// <summary>
        /// Validates all inputs required for detaching package documents
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public ReturnCode ValidateDetachPackageDocs(DataSet oDsInput)
        {
            // The diagnostics object shares moBaton with the rest of the class; Entry is traced
            // inside try and Exit in finally, so every return below still records an exit.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);

            // Becomes Success only at the very end when no document was rejected, so each early
            // return and the catch block report Failure without further assignment.
            ReturnCode enumRetVal = ReturnCode.Failure;
            try
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // At least two tables are required because the main row supplies the package and
                // process IDs while a second table lists the documents to detach; a missing or
                // empty main table is reported as MainDsNoTable.
                if (oDsInput == null || oDsInput.Tables.Count < 2 ||
                    !oDsInput.Tables.Contains(CCore.Input.Main.TableName) ||
                    oDsInput.Tables[CCore.Input.Main.TableName].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.MainDsNoTable, null),
                        "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                    return enumRetVal;
                }

                // Field-level checks live in ValidateDataDetachPackageDocs; when it answers
                // Failure this method returns at once and adds no message of its own.
                if (ValidateDataDetachPackageDocs(oDsInput) == ReturnCode.Failure)
                {
                    return enumRetVal;
                }

                // The -1 defaults are overwritten by int.TryParse, which yields 0 when the text
                // does not parse, so an unreadable package ID becomes 0 rather than -1.
                int nPackageID = -1;
                int nIdocId = -1;
                int nPackageStatus = -1;
                int nCnt = -1;
                int nProcessid = -1;

                bool bDocValOk = true;

                // Only the first row of the main table is read; any further rows are ignored.
                int.TryParse(oDsInput.Tables[CCore.Input.Main.TableName].Rows[0][CCore.Input.Main.PackageID].ToString(), out nPackageID);
                int.TryParse(oDsInput.Tables[CCore.Input.Main.TableName].Rows[0][CCore.Input.Main.ProcessID].ToString(), out nProcessid);

                CDBManager oCDBManager = new CDBManager(ref moBaton);

                //Parameter
                DataSet dsDBParm = null;
                dsDBParm = new DataSet();

                CTools oCTools = new CTools(ref moBaton);

                //Process information
                DataTable dtProcessDetails = new DataTable();
                // One process-detail row is collected per rejected document and merged back into
                // the input DataSet after the loop.
                dtProcessDetails = oCTools.CreateTableProcessDetails();

                // The single parameter filters PackageHdr on PackageId equal to the parsed ID, and
                // GetFieldValue reads that row's Status into nPackageStatus.
                CSQLManager.MakeParm(ref dsDBParm, CCore.PackageHdr.PackageId, (int)DBManager.DataTypes.NumberType, nPackageID.ToString(), (int)DBManager.DBOperators.EqualTo);

                // A Failure from the lookup is reported as an invalid package ID, since no status
                // could be read for it.
                if (oCDBManager.GetFieldValue(DBO.PackageHdr, CCore.PackageHdr.Status, ref nPackageStatus, dsDBParm) == ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.PackageIDInvalid, null),
                        "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                    return enumRetVal;
                }

                // Documents can be detached only while the package is Registered; any other status
                // stops here with DocsAttachIncorrectStatus.
                if (nPackageStatus != (int)Package.Status.Registered)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.DocsAttachIncorrectStatus, null),
                        "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                    return enumRetVal;
                }

                List<string> plstCollect = new List<string>();
                DataSet dsGetData = new DataSet();
                List<string> plstSql = new List<string>();

                // Every row of the PackageDocRemove table is checked and the loop does not stop at
                // the first rejected document, so all rejections are messaged and logged in one
                // call.
                for (int i = 0; i < oDsInput.Tables[CCore.Input.PackageDocRemove.TableName].Rows.Count; i++)
                {
                    // The document ID is read from the current removal row; the SQL and parameter
                    // lists are rebuilt on each pass so the previous document's values are not
                    // carried into the next statement.
                    int.TryParse(oDsInput.Tables[CCore.Input.PackageDocRemove.TableName].Rows[i][CCore.Input.PackageDocRemove.IdocID].ToString(), out nIdocId);
                    dsGetData = new DataSet();
                    plstSql = new List<string>();
                    plstCollect = new List<string>();
                    plstCollect.Add(nPackageID.ToString());
                    plstCollect.Add(nIdocId.ToString());
                    // The ValidateDetachPackageDocs SQL template is filled with the package ID and
                    // the document ID, in that order.
                    plstSql.Add(CSQLManager.GetSQL(Modules.BizLogicNew, (int)PackageBizLogic.ValidateDetachPackageDocs, plstCollect));
                    dsGetData = oCDBManager.GetData(plstSql);

                    // The first result row is expected to carry a CNT column; when the result is
                    // empty nothing is parsed on this pass.
                    if (dsGetData != null && dsGetData.Tables.Count > 0 && dsGetData.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsGetData.Tables[0].Rows[0]["CNT"].ToString(), out nCnt);
                    }

                    // A positive count rejects this document with AttachedDocUsedInCases.
                    if (nCnt > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.AttachedDocUsedInCases, null),
                            "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);

                        // The last entry in moBaton.Messages is the message added just above, so
                        // its text becomes the row's description alongside the process ID, the
                        // document ID and a Failure code.
                        oCTools.FillProcessDetails(dtProcessDetails, nProcessid, "Detach Package Docs", Objects.Generic,
                            nIdocId, "", ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString());

                        // Clearing the flag instead of returning lets the remaining documents be
                        // checked too.
                        bDocValOk = false;
                    }
                }

                // Failure rows are attached to the caller's own DataSet under the Process.Details
                // table name, merged into an existing table of that name or added as a new one, so
                // the caller sees them through the same object it passed in.
                if (dtProcessDetails != null && dtProcessDetails.Rows.Count > 0)
                {
                    dtProcessDetails.TableName = CCore.Process.Details.TableName;
                    if (oDsInput.Tables.Contains(CCore.Process.Details.TableName))
                    {
                        oDsInput.Tables[CCore.Process.Details.TableName].Merge(dtProcessDetails);
                    }
                    else
                    {
                        oDsInput.Tables.Add(dtProcessDetails);
                    }
                }

                // Success needs every document to pass; one rejected document makes the whole call
                // fail even though the others were still checked.
                if (bDocValOk)
                    enumRetVal = ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // The exception text is the replacement value for the ExceptionMessage template;
                // the method still answers Failure, and finally runs before the return completes.
                List<string> colReplacements = new List<string>();
                colReplacements.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.ExceptionMessage, colReplacements), "",
                    -1, -1, "", (int)Severity.Severe, null, MessageType.Error);

                return enumRetVal;
            }
            finally
            {
                // Runs on every exit path, including the returns inside try and catch.
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oCDiagnostics = null;
            }
            return enumRetVal;
        }

        #endregion VALIDATE DETACH PACKAGE DOCS

        #region VALIDATE SUBMIT PACKAGE

        /// <summary>
        /// Validates all inputs required for submitting a package for approval
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public ReturnCode ValidateSubmitPackage(DataSet oDsInput)
        {
            // Diagnostics are set up the same way as in the detach check, with the Exit trace in
            // finally.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);

            ReturnCode enumRetVal = ReturnCode.Failure;

            try
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // Only the main table is required here, unlike the detach check, which also needs
                // a second table.
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains(CCore.Input.Main.TableName) ||
                    oDsInput.Tables[CCore.Input.Main.TableName].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.MainDsNoTable, null),
                        "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                    return enumRetVal;
                }


                // Data-level checks in ValidateDataSubmitPackage come first; their Failure ends
                // the call without a message from this method.
                if (ValidateDataSubmitPackage(oDsInput) == ReturnCode.Failure)
                {
                    return enumRetVal;
                }

                int nPackageID = -1;
                int nPackageStatus = -1;
                int nVersionNo = -1;
                int nAppCount = -1;
                int nDocCount = -1;
                int nDcCount = -1;
                int nPackageCategory = -1;

                DataSet dsGetData = new DataSet();

                // An unparsable package ID becomes 0 through int.TryParse and is passed on to the
                // queries as 0.
                int.TryParse(oDsInput.Tables[CCore.Input.Main.TableName].Rows[0][CCore.Input.Main.PackageID].ToString(), out nPackageID);

                CDBManager oCDBManager = new CDBManager(ref moBaton);

                List<string> plstCollect = new List<string>();
                plstCollect.Add(nPackageID.ToString());

                //Get Package Status
                dsGetData = new DataSet();
                List<string> plstSql = new List<string>();
                // The GetPackageStatus template is filled with the package ID, and FilterFields is
                // given the Status, VersionNo and PackageCategory column names; the row is
                // afterwards read by the matching CCore.PackageHdr names.
                plstSql.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BizLogicNew, (int)PackageBizLogic.GetPackageStatus, plstCollect), DBONames.Fields.Status + ", " + DBONames.Fields.VersionNo +
                "," + DBONames.Fields.PackageCategory));
                dsGetData = oCDBManager.GetData(plstSql);

                // No result table or no row means the package could not be found, reported as
                // PackageIDInvalid.
                if (dsGetData == null || dsGetData.Tables.Count <= 0 || dsGetData.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.PackageIDInvalid, null),
                        "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                    return enumRetVal;
                }

                // The version number read here is passed to both attachment-count queries below.
                int.TryParse(dsGetData.Tables[0].Rows[0][CCore.PackageHdr.Status].ToString(), out nPackageStatus);
                int.TryParse(dsGetData.Tables[0].Rows[0][CCore.PackageHdr.VersionNo].ToString(), out nVersionNo);
                int.TryParse(dsGetData.Tables[0].Rows[0][CCore.PackageHdr.PackageCategory].ToString(), out nPackageCategory);

                // Only Registered and ChangesRequested packages can be submitted; the default
                // branch rejects every other status with SubmitPackageInvalidStatus.
                switch (nPackageStatus)
                {
                    case (int)Package.Status.Registered:
                    case (int)Package.Status.ChangesRequested:
                        CSecurity oCSecurity = new CSecurity(ref moBaton);
                        // Submit rights on Package objects are checked for the logged-in user;
                        // when access is not Granted the method returns Failure without adding a
                        // message here.
                        if (oCSecurity.CheckSecurity(Objects.Package, (int)Objects.Package, Package.Security.Submit, moBaton.msLoginName, false) != SecurityAccess.Granted)
                        {
                            return enumRetVal;
                        }

                        //Get Application count
                        plstCollect = new List<string>();
                        // Three statements are batched into one GetData call: the Application
                        // attachment count and the DigiCert attachment count, both for this
                        // package and version, then the GetPackageDocs query read for a DocsCount
                        // column; their results come back as tables 0, 1 and 2 in that order.
                        dsGetData = new DataSet();
                        plstCollect.Add(nPackageID.ToString());
                        plstCollect.Add(nVersionNo.ToString());
                        plstCollect.Add(((int)Package.AttachmentCategory.Application).ToString());
                        plstSql = new List<string>();
                        // Count is aliased to AppCount here and to DcCount in the next statement,
                        // so each result table is read by its own column name.
                        plstSql.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BizLogicNew, (int)PackageBizLogic.GetPackageAttachments, plstCollect), DBONames.Fields.Count + " AS " + CCore.Attachments.AppCount));
                        plstCollect = new List<string>();
                        plstCollect.Add(nPackageID.ToString());
                        plstCollect.Add(nVersionNo.ToString());
                        plstCollect.Add(((int)Package.AttachmentCategory.DigiCert).ToString());
                        plstSql.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BizLogicNew, (int)PackageBizLogic.GetPackageAttachments, plstCollect), DBONames.Fields.Count + " AS " + CCore.Attachments.DcCount));
                        plstCollect = new List<string>();
                        plstCollect.Add(nPackageID.ToString());
                        plstSql.Add(CSQLManager.GetSQL(Modules.BizLogicNew, (int)PackageBizLogic.GetPackageDocs, plstCollect));
                        dsGetData = oCDBManager.GetData(plstSql);

                        // All three tables must exist and the first must have a row before any
                        // count is read; otherwise every count keeps its -1 default and the first
                        // check below fails.
                        if (dsGetData != null && dsGetData.Tables.Count > 2 && dsGetData.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(dsGetData.Tables[0].Rows[0][CCore.Attachments.AppCount].ToString(), out nAppCount);
                            if (dsGetData.Tables[1].Rows.Count > 0)
                            {
                                int.TryParse(dsGetData.Tables[1].Rows[0][CCore.Attachments.DcCount].ToString(), out nDcCount);
                            }
                            if (dsGetData.Tables[2].Rows.Count > 0)
                            {
                                int.TryParse(dsGetData.Tables[2].Rows[0][CCore.Package.DocsCount].ToString(), out nDocCount);
                            }
                        }

                        // Checks run in the order application, DigiCert, documents, and only the
                        // first missing kind is reported. Example: AppCount 2, DcCount 0,
                        // DocsCount 5 yields SubmitPackageDcAttachMissing alone.
                        if (nAppCount <= 0)
                        {
                            // The missing-application message depends on category: EPackage and
                            // IPackage each have their own text, and any other category returns
                            // Failure with no message.
                            if (nPackageCategory == (int)Package.Category.EPackage)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.SubmitPackageAppAttachMissing, null),
                                    "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                            }
                            else if (nPackageCategory == (int)Package.Category.IPackage)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.SubmitPackageAppAttachMissingIP, null),
                                    "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                            }
                            return enumRetVal;
                        }
                        if (nDcCount <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.SubmitPackageDcAttachMissing, null),
                                "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                            return enumRetVal;
                        }
                        if (nDocCount <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.SubmitPackageDocMissing, null),
                                "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                            return enumRetVal;
                        }

                        // Reaching here means security passed and all three counts are at least 1.
                        enumRetVal = ReturnCode.Success;
                        break;
                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.SubmitPackageInvalidStatus, null),
                            "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                        return enumRetVal;
                }

            }
            catch (Exception oException)
            {
                // As in the detach check, the exception text fills the ExceptionMessage template
                // and Failure is returned.
                List<string> colReplacements = new List<string>();
                colReplacements.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.ExceptionMessage, colReplacements), "",
                    -1, -1, "", (int)Severity.Severe, null, MessageType.Error);

                return enumRetVal;
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oCDiagnostics = null;
            }
            return enumRetVal;
        }

        #endregion VALIDATE SUBMIT PACKAGE

        #region VALIDATE APPROVE PACKAGE

        /// <summary>
        /// Validates all inputs required for approving or final approving
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public ReturnCode ValidateApprovePackage(DataSet oDsInput)
        {
            // Diagnostics follow the same Entry-in-try, Exit-in-finally pattern as the other two
            // checks.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);

            ReturnCode enumRetVal = ReturnCode.Failure;

            try
            {
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // Only the main table is required; its first row supplies the package ID.
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains(CCore.Input.Main.TableName) ||
                    oDsInput.Tables[CCore.Input.Main.TableName].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.MainDsNoTable, null),
                        "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                    return enumRetVal;
                }


                // ValidateDataApprovePackage (CPackage.ApprovePackage) answers Undefined when it refuses, never Failure.
                if (ValidateDataApprovePackage(oDsInput) == ReturnCode.Undefined)
                {
                    return enumRetVal;
                }

                int nPackageID = -1;
                int nPackageStatus = -1;
                int nVersionNo = -1;
                int nUserSeq = -1;
                int nPQCSeqNext = -1;
                int nPQCReviewType = -1;
                int nPackageCategory = -1;

                DataSet dsGetData = new DataSet();

                int.TryParse(oDsInput.Tables[CCore.Input.Main.TableName].Rows[0][CCore.Input.Main.PackageID].ToString(), out nPackageID);

                CDBManager oCDBManager = new CDBManager(ref moBaton);

                List<string> plstCollect = new List<string>();
                plstCollect.Add(nPackageID.ToString());

                //Get Package Status
                dsGetData = new DataSet();
                List<string> plstSql = new List<string>();
                // The same status query as the submit check fetches Status, VersionNo and
                // PackageCategory for the package, which are then read by the CCore.PackageHdr
                // column names.
                plstSql.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BizLogicNew, (int)PackageBizLogic.GetPackageStatus, plstCollect), DBONames.Fields.Status + ", " + DBONames.Fields.VersionNo +
                "," + DBONames.Fields.PackageCategory));
                dsGetData = oCDBManager.GetData(plstSql);

                if (dsGetData == null || dsGetData.Tables.Count <= 0 || dsGetData.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.PackageIDInvalid, null),
                        "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                    return enumRetVal;
                }

                // nVersionNo scopes the user-history, review-sequence and attachment lookups that
                // follow.
                int.TryParse(dsGetData.Tables[0].Rows[0][CCore.PackageHdr.Status].ToString(), out nPackageStatus);
                int.TryParse(dsGetData.Tables[0].Rows[0][CCore.PackageHdr.VersionNo].ToString(), out nVersionNo);
                int.TryParse(dsGetData.Tables[0].Rows[0][CCore.PackageHdr.PackageCategory].ToString(), out nPackageCategory);

                //Get User history count
                DataSet dsDBParm = new DataSet();
                // Four equality parameters select history rows for this package, version and
                // logged-in user whose status is Active; GetRowCount on PackageUsersHistory must
                // find at least one, else UserNotAssociated is reported.
                CSQLManager.MakeParm(ref dsDBParm, CCore.PackageUsers.PackageId, (int)DBManager.DataTypes.NumberType, nPackageID.ToString(), (int)DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dsDBParm, CCore.PackageUsers.VersionNo, (int)DBManager.DataTypes.NumberType, nVersionNo.ToString(), (int)DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dsDBParm, CCore.PackageUsers.LoginName, (int)DBManager.DataTypes.TextType, moBaton.msLoginName, (int)DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref dsDBParm, CCore.PackageUsers.Status, (int)DBManager.DataTypes.NumberType, ((int)Package.UserStatus.Active).ToString(), (int)DBManager.DBOperators.EqualTo);

                if (oCDBManager.GetRowCount(DBONames.Tables.PackageUsersHistory,DBONames.Fields.Status,dsDBParm) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.UserNotAssociated, null),
                            "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                    return enumRetVal;
                }

                //Get User Review Sequence
                plstCollect = new List<string>();
                dsGetData = new DataSet();
                plstCollect.Add(nPackageID.ToString());
                plstCollect.Add(nVersionNo.ToString());
                plstCollect.Add(moBaton.msLoginName);
                plstSql = new List<string>();
                // GetUserReviewSeq is filled with package ID, version and login name and limited
                // to PackageSubID, Type, Sequence and NextSequence; only the first returned row is
                // used, and no row is reported as NoReviewRole.
                plstSql.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BizLogicNew, (int)PackageBizLogic.GetUserReviewSeq, plstCollect), DBONames.Fields.PackageSubID +
                    ", " + DBONames.Fields.Type + ", " + DBONames.Fields.Sequence + ", " + DBONames.Fields.NextSequence));
                dsGetData = oCDBManager.GetData(plstSql);

                if (dsGetData == null || dsGetData.Tables.Count <= 0 || dsGetData.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.NoReviewRole, null),
                        "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                    return enumRetVal;
                }

                // Sequence and NextSequence are compared just below, and Type selects the role
                // checks in the status switch; all three come from the same first row.
                int.TryParse(dsGetData.Tables[0].Rows[0][CCore.PackageUsers.Sequence].ToString(), out nUserSeq);
                int.TryParse(dsGetData.Tables[0].Rows[0][CCore.PackageUsers.NextSequence].ToString(), out nPQCSeqNext);
                int.TryParse(dsGetData.Tables[0].Rows[0][CCore.PackageUsers.Type].ToString(), out nPQCReviewType);

                // A mismatched sequence is refused unless the user is a FinalApprover, who passes
                // whatever the sequence. Example: Sequence 2, NextSequence 3 fails for a
                // QcReviewer with NoReviewChangesMade but continues for a FinalApprover; Sequence
                // 3, NextSequence 3 continues for any type.
                if (nUserSeq != nPQCSeqNext && nPQCReviewType != (int)Package.ReviewType.FinalApprover)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.NoReviewChangesMade, null),
                        "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                    return enumRetVal;
                }

                // Submitted and QcInReview are the only statuses accepted; any other is rejected
                // with PackageStatusInReview.
                switch (nPackageStatus)
                {
                    case (int)Package.Status.Submitted:
                        // On a Submitted package a QcReviewer may act in any category, while a
                        // FinalApprover may act only on an IPackage; every other role or
                        // combination gets NotQcReviewerOrFinalApprover.
                        if (nPQCReviewType == (int)Package.ReviewType.QcReviewer ||
                            (nPackageCategory == (int)Package.Category.IPackage && nPQCReviewType == (int)Package.ReviewType.FinalApprover))
                        {
                            //Get DigiCert attachment count
                            plstCollect = new List<string>();
                            dsGetData = new DataSet();
                            plstCollect.Add(nPackageID.ToString());
                            plstCollect.Add(nVersionNo.ToString());
                            plstCollect.Add(((int)Package.AttachmentCategory.DigiCert).ToString());
                            plstSql = new List<string>();
                            // Counts DigiCert-category attachments for this package and version,
                            // read back from the Count column.
                            plstSql.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BizLogicNew, (int)PackageBizLogic.GetPackageAttachments, plstCollect), DBONames.Fields.Count));
                            dsGetData = oCDBManager.GetData(plstSql);

                            // Starts at -1 so a missing or empty result fails the check below just
                            // as a zero count does; the value held is the DigiCert attachment
                            // count from the query above.
                            int nQcReviewerCount = -1;
                            if (dsGetData != null && dsGetData.Tables.Count > 0 && dsGetData.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(dsGetData.Tables[0].Rows[0][DBONames.Fields.Count].ToString(), out nQcReviewerCount);
                            }

                            // With no DigiCert attachment the approval is refused with
                            // AtleastOneQcReviewerShouldBeAvailable.
                            if (nQcReviewerCount <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.AtleastOneQcReviewerShouldBeAvailable, null),
                                    "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                                return enumRetVal;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.NotQcReviewerOrFinalApprover, null),
                            "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                            return enumRetVal;
                        }
                        break;
                    case (int)Package.Status.QcInReview:
                        // In QcInReview only the Approver type may proceed; a QcReviewer or
                        // FinalApprover gets NotFinalApprover.
                        if (nPQCReviewType != (int)Package.ReviewType.Approver)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.NotFinalApprover, null),
                                "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                            return enumRetVal;
                        }
                        break;
                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.PackageStatusInReview, null),
                            "", -1, -1, "", (int)Severity.Severe, null, MessageType.Error);
                        return enumRetVal;
                }

                // Success is reached only after membership, review role, sequence order and the
                // status-specific role checks have all passed.
                enumRetVal = ReturnCode.Success;
            }
            catch (Exception oException)
            {
                List<string> colReplacements = new List<string>();
                colReplacements.Add(oException.Message);
                // Any exception from the lookups above is turned into an ExceptionMessage carrying
                // its text, and the method answers Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogicNew, (int)PackageBizLogic.ExceptionMessage, colReplacements), "",
                    -1, -1, "", (int)Severity.Severe, null, MessageType.Error);

                return enumRetVal;
            }
            finally
            {
                // Runs after every return above, so the Exit trace is never skipped.
                oCDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oCDiagnostics = null;
            }
            return enumRetVal;
        }

        #endregion VALIDATE APPROVE PACKAGE

        #endregion VALIDATIONS
    }
}
