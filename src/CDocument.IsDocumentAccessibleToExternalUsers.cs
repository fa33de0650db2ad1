/*
 * Decides whether a login may reach or act on a document, and detaches documents from transmittals
 * and projects. All database work goes through numbered SQL templates fetched from CSQLManager and
 * run by a CDBManager built on the shared moBaton. IsDocumentAccessibleToExternalUsers walks a
 * chain of checks and stops at the first one that grants access. CanUserDoThisOperation calls it
 * for a fixed set of operations, then adds a package checkout check and a confidential-project
 * membership check, and uses GetDocumentOperationCaption to word a refusal. Failures are reported
 * as fatal messages appended to moBaton.Messages; only the genealogy and the two removal methods
 * catch exceptions, while the access checks and the caption helper let them propagate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;
using WRSHARED = Wrench_Shared;
using WRDIAG = Wrench_Utilities;
using WRDATA = Wrench_DataContract;
using WRBIZ = PelvaNix;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// CDocument.GetObjectGenealogyDefaultProperties
        /// This method is to get default properties of database object used for main project functionalities processes
        /// </summary>
        /// <param name="iObjectID">Contains ObjectID</param>
        /// <param name="eObjectType">Contains eObjectType</param>
        /// <param name="oDsDefaultProperties">Contains oDsDefaultProperties</param>
        /// <returns>eReturnCode</returns>
        public WRSHARED.CEnumerator.ReturnCode GetObjectGenealogyDefaultProperties(int iObjectID, WRSHARED.CEnumerator.Objects eObjectType, ref DataSet oDsDefaultProperties)
        {

            // The diagnostics object is created before the try so that the finally block can log
            // the exit call on every path, including the early failure return.
            WRDIAG.CDiagnostics oDiag = new WRDIAG.CDiagnostics(ref moBaton);
            WRDIAG.CDBManager oDBManager = null;
            WRSHARED.CEnumerator.ReturnCode eReturnCode = WRSHARED.CEnumerator.ReturnCode.eInvalid;
            List<string> sParm = null;
            List<string> sParm_Negotiate = null;
            string sSql = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eEnter);

                // A query is built only for a positive ID of a document object. Any other object
                // type, or an ID of zero or less, leaves sSql empty, and the next check turns that
                // into eFailure.
                if (iObjectID > WRDIAG.Constants.NUM_ZERO && eObjectType == WRSHARED.CEnumerator.Objects.eDocument)
                {
                    sParm_Negotiate = new List<string>();
                    sParm_Negotiate.Add(iObjectID.ToString());
                    // Template 202 is filled with the ID, then FilterFields cuts it down to the
                    // six genealogy columns listed, so the returned table carries only those
                    // fields.
                    sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(WRSHARED.CEnumerator.Modules.eDocument, 202, sParm_Negotiate), @"CORRES_REPLY_GENO, DEF_GENO_KEY_COMMENT,GENO_CORRES,DEF_GENO_KEY_REFERENCE,DEF_GENO_KEY_SQUAD_CHECK_COMMENT,GENO_KEY");
                }
                if (sSql.Length > WRDIAG.Constants.NUM_ZERO)
                {
                    oDBManager = new WRDIAG.CDBManager(ref moBaton);
                    oDsDefaultProperties = new DataSet();
                    // The caller's DataSet reference is replaced by whatever GetData returns, and
                    // the empty DataSet made just before is discarded.
                    oDsDefaultProperties = oDBManager.GetData(sSql);
                }
                else
                {
                    // eFailure is distinct from the eInvalid left by an exception, and tells the
                    // caller that the ID or object type was not usable.
                    eReturnCode = WRSHARED.CEnumerator.ReturnCode.eFailure;
                    return eReturnCode;
                }
                // The result of GetData is not inspected, so success here means the query ran, not
                // that rows came back.
                eReturnCode = WRSHARED.CEnumerator.ReturnCode.eSuccess;
            }
            catch (Exception oException)
            {
                // An exception leaves eReturnCode at eInvalid, and the exception text is stored as
                // a fatal message in moBaton.Messages.
                sParm = new List<string>();
                sParm.Add(oException.Message);
                (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument, 1, sParm), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
            }
            finally
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eExit);
                oDiag = null;
                oDBManager = null;
                sParm = null;
                sParm_Negotiate = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Function to verify whether document is accessible to specified user or not
        /// </summary>
        /// <param name="iDocId">Document Id</param>
        /// <param name="sLoginName">Login Name of user to verify access</param>
        /// <param name="iVersionNo">Version No</param>
        /// <param name="iIntRevNo">Revision No</param>
        /// <returns>flag whether document is accessible or not</returns>
        public bool IsDocumentAccessibleToExternalUsers(int iDocId, string sLoginName, int iVersionNo = -1, int iIntRevNo = -1,
            WRSHARED.CEnumerator.Document.DocumentType eDocType = WRSHARED.CEnumerator.Document.DocumentType.eInvalid)
        {
            WRDIAG.CDiagnostics oDiag = new WRDIAG.CDiagnostics(ref moBaton);
            WRDIAG.CDBManager oDBManager = null;
            bool bAccessible = false;
            int iIsUserRelevantToDocPackGroups = WRDIAG.Constants.NUM_ZERO;
            int iDocType = WRDIAG.Constants.NUM_ZERO;
            int iIsCheckOut = WRDIAG.Constants.NUM_ZERO;
            DataSet oDs = null;
            DataSet oDsDocInfo = null;
            DataRow[] dr = null;
            int iIntRevType = WRDIAG.Constants.NUM_ZERO;
            List<string> sParm = null;
            string sSql = string.Empty;
            List<WRDATA.Utilities.SQL> oSql = null;
            DataSet oDsVersion = null;

            // The try has no catch, so exceptions from any query propagate to the caller after the
            // finally logs the exit.
            try
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eEnter);

                // An ID below 1 or a blank login is refused with a bad-parameters message and
                // returns false.
                if (iDocId < 1 || sLoginName.Trim().Length == 0)
                {
                    (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument,
                        WRSHARED.CEnumerator.CMessages.eBadParametersPassed), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                    return bAccessible;
                }

                // One manager serves every query in the chain. It is created after validation but
                // before the SYSTEM shortcut.
                oDBManager = new WRDIAG.CDBManager(ref moBaton);

                // The login SYSTEM, compared case-insensitively after trimming, is granted access
                // before any database read.
                if (sLoginName.ToUpper().Trim() == "SYSTEM")
                {
                    bAccessible = true;
                    return bAccessible;
                }

                // Reads the RESTRICT_ORIGIN_WISE_DOC_ACCESS setting from CONFIG_DOC into
                // iIntRevType. A value of zero means no origin restriction is in force, so every
                // caller who reaches this point is granted access.
                oDBManager.GetFieldValue("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iIntRevType);

                if (iIntRevType == WRDIAG.Constants.NUM_ZERO)
                {
                    bAccessible = true;
                    return bAccessible;
                }

                // From here the checks run in order and the first one that grants access returns
                // true. If none grants, bAccessible stays false.
                sParm = new List<string>();
                sSql = string.Empty;
                sParm.Add(iDocId.ToString());

                oSql = new List<WRDATA.Utilities.SQL>();
                // Template 1 is narrowed to DOC_TYPE and made DISTINCT, then run with the document
                // ID passed as a parameter of the SQL object.
                sSql = CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(WRSHARED.CEnumerator.Modules.eDocument, 1), @"DOC_TYPE"), 0, "");
                oSql.Add(new WRDATA.Utilities.SQL { Query = sSql, Parameter = sParm });

                oDsDocInfo = new DataSet();
                oDsDocInfo = oDBManager.GetData(oSql);

                // A missing row or an empty DOC_TYPE does not deny access; it skips the type check
                // and falls through to the membership checks.
                if (oDsDocInfo != null && oDsDocInfo.Tables.Count > 0 && oDsDocInfo.Tables[0].Rows.Count > 0 && (oDsDocInfo.Tables[0].Rows[0]["DOC_TYPE"].ToString()).Length > 0)
                {
                    int.TryParse(oDsDocInfo.Tables[0].Rows[0]["DOC_TYPE"].ToString(), out iDocType);

                    // Documents typed for information are open to everyone, even with origin
                    // restriction on.
                    if (iDocType == ((int)WRSHARED.CEnumerator.Document.DocumentType.eForInformation))
                    {
                        bAccessible = true;
                        return bAccessible;
                    }
                }

                sParm = new List<string>();
                sSql = string.Empty;
                oSql = new List<WRDATA.Utilities.SQL>();
                // Package template 64 receives only the login as its parameter. Its CNT column
                // must be exactly 1 to grant access, so a count of 0 or 2 declines.
                sParm.Add(sLoginName.ToString());

                sSql = CSQLManager.GetSQL(WRSHARED.CEnumerator.Modules.eDocumentPackage, 64);
                oSql.Add(new WRDATA.Utilities.SQL { Query = sSql, Parameter = sParm });

                if (oSql.Count() > WRDIAG.Constants.NUM_ZERO)
                {
                    oDs = new DataSet();
                    // CNT is read from the first row only. An empty result leaves the count at 0
                    // and the check declines.
                    oDs = oDBManager.GetData(oSql);
                    iIsUserRelevantToDocPackGroups = 0;

                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDs.Tables[0].Rows[0]["CNT"].ToString(), out iIsUserRelevantToDocPackGroups);
                    }
                }

                if (iIsUserRelevantToDocPackGroups == WRDIAG.Constants.NUM_ONE)
                {
                    bAccessible = true;
                    return bAccessible;
                }

                // A negative version or revision, which is what the -1 defaults give, is looked up
                // from the document's row through template 13. Only the negative values are
                // replaced, so a value the caller supplied is kept.
                if (iVersionNo < 0 || iIntRevNo < 0)
                {
                    sParm = new List<string>();
                    sSql = string.Empty;
                    sParm.Add(iDocId.ToString());

                    sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(WRSHARED.CEnumerator.Modules.eDocument, 13, sParm), @"INT_REV_NO,VERSION_NO");
                    oDsVersion = oDBManager.GetData(sSql);
                    if (oDsVersion != null && oDsVersion.Tables.Count > 0 && oDsVersion.Tables[0].Rows.Count > 0)
                    {
                        if (iVersionNo < 0)
                        {
                            // If no row comes back the -1 stays. If the column does not parse,
                            // TryParse sets the value to 0. Either value then goes into the row
                            // filter below.
                            int.TryParse(oDsVersion.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iVersionNo);
                        }
                        if (iIntRevNo < 0)
                        {
                            int.TryParse(oDsVersion.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                        }
                    }

                }

                sParm = new List<string>();
                sSql = string.Empty;
                sParm.Add(sLoginName.ToString());
                sParm.Add(iDocId.ToString());

                // Template 236 takes the login and the document ID. The in-memory Select below
                // then keeps only the rows for the wanted revision that are flagged
                // IS_ACCESSIBLE=1.
                sSql = CSQLManager.GetSQL(WRSHARED.CEnumerator.Modules.eDocument, 236);
                if (sSql.Length > WRDIAG.Constants.NUM_ZERO)
                {
                    oSql = new List<WRDATA.Utilities.SQL>();
                    oSql.Add(new WRDATA.Utilities.SQL { Query = sSql, Parameter = sParm });
                    oDs = new DataSet();
                    oDs = oDBManager.GetData(oSql);
                    iIsCheckOut = 0;

                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        // For voting documents the version is ignored, so any version of the
                        // revision matches. For example, revision 2 and version 3 give the filter
                        // INT_REV_NO = 2 AND IS_ACCESSIBLE=1 AND VERSION_NO =3.
                        if (eDocType != WRSHARED.CEnumerator.Document.DocumentType.eForVoting)
                            dr = oDs.Tables[0].Select("INT_REV_NO = " + iIntRevNo + " AND IS_ACCESSIBLE=1 AND VERSION_NO =" + iVersionNo.ToString());
                        else
                            dr = oDs.Tables[0].Select("INT_REV_NO = " + iIntRevNo + " AND IS_ACCESSIBLE=1");
                        if (dr != null && dr.Length > WRDIAG.Constants.NUM_ZERO)
                        {
                            // The filter already requires IS_ACCESSIBLE=1, so any matching row
                            // sets iIsCheckOut to 1. The variable is reset to 0 before each query,
                            // so a value left by an earlier step cannot grant access.
                            int.TryParse(dr[0]["IS_ACCESSIBLE"].ToString(), out iIsCheckOut);
                        }
                    }
                }

                if (iIsCheckOut == WRDIAG.Constants.NUM_ONE)
                {
                    bAccessible = true;
                    return bAccessible;
                }

                sParm = new List<string>();
                sSql = string.Empty;
                sParm.Add(sLoginName.ToString());
                sParm.Add(iDocId.ToString());
                // The last check runs template 211 with the login and the document ID. It grants
                // access only on a CNT of exactly 1; any other count, or no row, leaves the result
                // false.
                sSql = CSQLManager.GetSQL(WRSHARED.CEnumerator.Modules.eDocument, 211);
                if (sSql.Length > WRDIAG.Constants.NUM_ZERO)
                {
                    oSql = new List<WRDATA.Utilities.SQL>();
                    oSql.Add(new WRDATA.Utilities.SQL { Query = sSql, Parameter = sParm });
                    oDs = new DataSet();
                    oDs = oDBManager.GetData(oSql);
                    iIsCheckOut = 0;

                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDs.Tables[0].Rows[0]["CNT"].ToString(), out iIsCheckOut);
                    }
                }

                if (iIsCheckOut == WRDIAG.Constants.NUM_ONE)
                {
                    bAccessible = true;
                    return bAccessible;
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eExit);
                oDiag = null;
                oDBManager = null;
                oDs = null;
                sParm = null;
                oDsDocInfo = null;
                oSql = null;
            }
            // Reached only when every check declined, so the result is false.
            return bAccessible;
        }

        /// <summary>
        /// Function to verify whether user can do specified operation on document or not
        /// </summary>
        /// <param name="Id">Document Id</param>
        /// <param name="sLoginName">Login Name</param>
        /// <param name="eOperation">Operation to verify</param>
        /// <param name="iRevisionNo">Revision No</param>
        /// <param name="iVersionNo">Version No</param>
        /// <returns></returns>
        public bool CanUserDoThisOperation(int Id, string sLoginName, WRSHARED.CEnumerator.Document.Operations eOperation, int iRevisionNo = -1, int iVersionNo = -1,
            WRSHARED.CEnumerator.Document.DocumentType eDocType = WRSHARED.CEnumerator.Document.DocumentType.eInvalid)
        {
            WRDIAG.CDiagnostics oDiag = new WRDIAG.CDiagnostics(ref moBaton);
            WRDIAG.CDBManager oDBManager = null;
            // bAllowed starts true, so operations missing from the list below skip the document
            // access check and go straight to the later checks.
            bool bAllowed = true, bLocked = false;
            List<string> sParm = null;
            int iProjId = -1, iIsConfidential = -1;
            DataSet oDsParm = null;
            List<WRDATA.Utilities.SQL> oSql = null;
            List<string> sParmSql = null;
            DataSet oDs = null;

            try
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eEnter);

                if (Id < 1 || sLoginName.Trim().Length == 0)
                {
                    (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument,
                        WRSHARED.CEnumerator.CMessages.eBadParametersPassed), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                    bAllowed = false;
                    return bAllowed;
                }

                if (eOperation == WRSHARED.CEnumerator.Document.Operations.eVersion)
                {
                    // Versioning needs a version number of 0 or more. A revision from -1 to -9 is
                    // refused, while a revision of -10 or lower, or any non-negative revision,
                    // passes this test.
                    if (iVersionNo < 0 || (iRevisionNo < 0 && iRevisionNo > -10))
                    {
                        (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument,
                            WRSHARED.CEnumerator.CMessages.eBadParametersPassed), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                        bAllowed = false;
                        return bAllowed;
                    }
                }

                if (eOperation == WRSHARED.CEnumerator.Document.Operations.eCancel
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eVersion
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eClose
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eEdit
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eFix
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.ePrintVoting
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eCheckOut
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eCheckIn
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eUndoCheckOut
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eDocumentRollback
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eWithdrawDocument
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eProperty
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eAttachment
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eRefDoc
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eReferDoc
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eLaunchDocument
                    || eOperation == WRSHARED.CEnumerator.Document.Operations.eArchive)
                {
                    // Arguments go in the callee's order, version before revision, which is the
                    // reverse of this method's own parameter order.
                    bAllowed = IsDocumentAccessibleToExternalUsers(Id, sLoginName, iVersionNo, iRevisionNo, eDocType);
                }

                if (!bAllowed)
                {
                    // Launch has its own denial message. Every other operation gets a generic
                    // permission message that names the operation through
                    // GetDocumentOperationCaption.
                    if (eOperation == WRSHARED.CEnumerator.Document.Operations.eLaunchDocument)
                    {
                        (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument,
                            WRSHARED.CEnumerator.CMessages.eLaunchDocumentPermissionFail), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                    }
                    else
                    {
                        sParm = new List<string>();
                        sParm.Add(GetDocumentOperationCaption(eOperation));
                        (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument,
                            WRSHARED.CEnumerator.CMessages.eDocOperationPermissionFail, sParm), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                    }

                }

                if (bAllowed)
                {
                    // Edit, check-out and fix also need CPackage.CanUserCheckoutDocument to agree.
                    // If it refuses, an operation-specific message is chosen.
                    if (eOperation == WRSHARED.CEnumerator.Document.Operations.eEdit
                        || eOperation == WRSHARED.CEnumerator.Document.Operations.eCheckOut
                        || eOperation == WRSHARED.CEnumerator.Document.Operations.eFix)
                    {
                        // CPackage is built on the same moBaton, so any messages it adds land in
                        // the same list as this method's.
                        WRBIZ.CPackage oPackage = new WRBIZ.CPackage(ref moBaton);
                        bAllowed = oPackage.CanUserCheckoutDocument(Id, sLoginName);

                        if (!bAllowed)
                        {
                            if (eOperation == WRSHARED.CEnumerator.Document.Operations.eCheckOut)
                            {
                                (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument, WRSHARED.CEnumerator.CMessages.eDocumentRequestCheckoutNotApplicable), "", -1, -1, "",
                                    WRSHARED.CEnumerator.MessageType.eFatal);
                            }
                            else if (eOperation == WRSHARED.CEnumerator.Document.Operations.eFix)
                            {
                                (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument, WRSHARED.CEnumerator.CMessages.eDocumentRequestCompleteTransmittalNotApplicable), "", -1, -1, "",
                                    WRSHARED.CEnumerator.MessageType.eFatal);
                            }
                            else if (eOperation == WRSHARED.CEnumerator.Document.Operations.eEdit)
                            {
                                (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument, WRSHARED.CEnumerator.CMessages.eDocumentCheckinCompleteTransmittalNotApplicable), "", -1, -1, "",
                                    WRSHARED.CEnumerator.MessageType.eFatal);
                            }
                        }
                    }
                }

                // The manager is created only here, because the earlier checks reach the database
                // through other objects.
                oDBManager = new WRDIAG.CDBManager(ref moBaton);

                if (bAllowed)
                {
                    oSql = new List<WRDATA.Utilities.SQL>();
                    sParmSql = new List<string>();
                    sParmSql.Add(Id.ToString());
                    // Template 302 fetches the document's IS_CONFIDENTIAL flag and ORDER_ID. No
                    // row means the document ID is unknown, and the operation fails with a
                    // not-found message.
                    oSql.Add(new WRDATA.Utilities.SQL { Query = CSQLManager.GetSQL(WRSHARED.CEnumerator.Modules.eDocument, 302), Parameter = sParmSql });
                    oDs = new DataSet();
                    oDs = oDBManager.GetData(oSql);

                    if (oDs == null || oDs.Tables.Count < WRDIAG.Constants.NUM_ONE || oDs.Tables[0].Rows.Count < WRDIAG.Constants.NUM_ONE)
                    {
                        (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument,
                            WRSHARED.CEnumerator.CMessages.eDocIDNOTFOUND), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                        bAllowed = false;
                        return bAllowed;
                    }

                    // TryParse writes 0 on failure, replacing the -1 starting values, so an
                    // unreadable flag counts as not confidential.
                    int.TryParse(oDs.Tables[0].Rows[0]["IS_CONFIDENTIAL"].ToString(), out iIsConfidential);
                    int.TryParse(oDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iProjId);

                    if (iIsConfidential == WRDIAG.Constants.NUM_ONE)
                    {
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "ORDER_ID", WRSHARED.CEnumerator.DBManager.DataTypes.eInt, iProjId.ToString());
                        CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME", WRSHARED.CEnumerator.DBManager.DataTypes.eString, sLoginName);

                        // For a confidential project the login must appear in ORDER_RESOURCES for
                        // that ORDER_ID. The two MakeParm calls build the filter for GetRowCount,
                        // and a count below 1 denies access with a project-module message.
                        if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDsParm) < 1)
                        {
                            (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eProject,
                                WRSHARED.CEnumerator.CMessages.eConfidentialProjectAccessDenied), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                            bAllowed = false;
                        }
                    }
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eExit);
                oDiag = null;
                sParm = null;
                oDsParm = null;
                oDBManager = null;
                oSql = null;
                sParmSql = null;
                oDs = null;
            }
            // The result reflects the last check that ran. There is no catch, so exceptions reach
            // the caller.
            return bAllowed;
        }

        /// <summary>
        /// Function to get specific document opreation caption
        /// </summary>
        /// <param name="eOperation">Document operation</param>
        /// <returns>specific document opreation caption</returns>
        private string GetDocumentOperationCaption(WRSHARED.CEnumerator.Document.Operations eOperation)
        {
            WRDIAG.CDiagnostics oDiag = new WRDIAG.CDiagnostics(ref moBaton);
            string sCaption = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eEnter);

                // Seven operations get a readable caption. Any other falls back to the enum member
                // name, so eArchive appears as eArchive in the message.
                if (eOperation == WRSHARED.CEnumerator.Document.Operations.eAttachment)
                {
                    sCaption = "Add/Remove attachment";
                }
                else if (eOperation == WRSHARED.CEnumerator.Document.Operations.eRefDoc)
                {
                    sCaption = "Add/Remove refer document";
                }
                else if (eOperation == WRSHARED.CEnumerator.Document.Operations.eCheckIn)
                {
                    sCaption = "Check In";
                }
                else if (eOperation == WRSHARED.CEnumerator.Document.Operations.eCheckOut)
                {
                    sCaption = "Check Out";
                }
                else if (eOperation == WRSHARED.CEnumerator.Document.Operations.eReferDoc)
                {
                    sCaption = "Refer document";
                }
                else if (eOperation == WRSHARED.CEnumerator.Document.Operations.eDocumentRollback)
                {
                    sCaption = "Rollback version";
                }
                else if (eOperation == WRSHARED.CEnumerator.Document.Operations.eUndoCheckOut)
                {
                    sCaption = "Undo check out";
                }
                else
                {
                    sCaption = eOperation.ToString();
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eExit);
                oDiag = null;
            }
            return sCaption;
        }

        /// <summary>
        /// CDocument.RemoveRelatedItemTransmittal
        /// This method removes relation from Transmittal and Document
        /// </summary>
        /// <param name="iTransId">Contains iTransId</param>
        /// <param name="iDocId">Contains iDocId</param>
        /// <returns>eReturnCode</returns>
        public WRSHARED.CEnumerator.ReturnCode RemoveRelatedItemTransmittal(int iTransId, int iDocId)
        {

            WRDIAG.CDiagnostics oDiag = new WRDIAG.CDiagnostics(ref moBaton);
            WRDIAG.CDBManager oDBManager = null;
            WRSHARED.CEnumerator.ReturnCode eReturnCode = WRSHARED.CEnumerator.ReturnCode.eInvalid;
            DataSet oDs = null;
            List<string> sSql = null;
            List<string> sParm = null;
            List<string> sParms = null;
            string sTemp = string.Empty;
            int iStatus = -1, iQueueId = -1;

            try
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eEnter);

                oDBManager = new WRDIAG.CDBManager(ref moBaton);
                sParm = new List<string>();
                sParm.Add(iDocId.ToString());
                sParm.Add(iTransId.ToString());

                // Template 52 looks up the document's link to the transmittal, taking the document
                // ID first and the transmittal ID second. It supplies the transmittal status and
                // the queue entry to remove.
                oDs = oDBManager.GetData(CSQLManager.GetSQL(WRSHARED.CEnumerator.Modules.eTransmittal, 52, sParm));

                // If no row comes back, both values stay -1, so the status checks pass and the
                // delete statements run with queue ID -1.
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDs.Tables[0].Rows[0]["TRANS_STATUS"].ToString(), out iStatus);
                    int.TryParse(oDs.Tables[0].Rows[0]["QUEUE_ID"].ToString(), out iQueueId);
                }

                // Received or processed transmittals refuse removal. The status-specific text from
                // transmittal message 107 or 108 is wrapped into the document-list removal
                // failure, and the method returns eInvalid.
                if (iStatus == (int)WRSHARED.CEnumerator.Transmittal.TransStatus.eReceived)
                {
                    sTemp = (string)CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eTransmittal, 107);
                    sParm = new List<string>();
                    sParm.Add(sTemp);
                    (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument, WRSHARED.CEnumerator.CMessages.eDocumentDocumentListRemoveFailed, sParm), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                    return eReturnCode;
                }
                else if (iStatus == (int)WRSHARED.CEnumerator.Transmittal.TransStatus.eProcessed)
                {
                    sTemp = (string)CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eTransmittal, 108);
                    sParm = new List<string>();
                    sParm.Add(sTemp);
                    (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument, WRSHARED.CEnumerator.CMessages.eDocumentDocumentListRemoveFailed, sParm), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                    return eReturnCode;
                }

                // Two statements are sent in one ExecuteSQL call: template 2005 with the queue ID
                // first, then template 2004 with the document and transmittal IDs to drop the
                // link.
                sSql = new List<string>();
                sParms = new List<string>();
                sParms.Add(iQueueId.ToString());
                sSql.Add(CSQLManager.GetSQL(WRSHARED.CEnumerator.Modules.eTransmittal, 2005, sParms));
                sParms = new List<string>();
                sParms.Add(iDocId.ToString());
                sParms.Add(iTransId.ToString());
                sSql.Add(CSQLManager.GetSQL(WRSHARED.CEnumerator.Modules.eTransmittal, 2004, sParms));

                // A failed execution wraps manager message 26 into the removal failure and also
                // returns eInvalid, so the return code alone does not tell a status refusal from a
                // database failure.
                if (oDBManager.ExecuteSQL(sSql) != WRSHARED.CEnumerator.ReturnCode.eSuccess)
                {
                    sParm = new List<string>();
                    sTemp = (string)CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eManager, 26, null);
                    sParm = new List<string>();
                    sParm.Add(sTemp);
                    (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument, WRSHARED.CEnumerator.CMessages.eDocumentDocumentListRemoveFailed, sParm), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                    return eReturnCode;
                }
                eReturnCode = WRSHARED.CEnumerator.ReturnCode.eSuccess;
            }
            catch (Exception oException)
            {
                // Exceptions are reported under the transmittal module's message 1 and leave the
                // code at eInvalid.
                sParm = new List<string>();
                sParm.Add(oException.Message);
                (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eTransmittal, 1, sParm), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
            }
            finally
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eExit);
                oDiag = null;
                oDBManager = null;
                oDs = null;
                sSql = null;
                sParm = null;
                sParms = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// CDocument.RemoveRelatedItemProject
        /// This method removes relation from project and document
        /// </summary>
        /// <param name="iOrderId">Contains iOrderId</param>
        /// <param name="iDocId">Contains iDocId</param>
        /// <returns>eReturnCode</returns>
        public WRSHARED.CEnumerator.ReturnCode RemoveRelatedItemProject(int iOrderId, int iDocId)
        {

            WRDIAG.CDiagnostics oDiag = new WRDIAG.CDiagnostics(ref moBaton);
            WRDIAG.CDBManager oDBManager = null;
            WRSHARED.CEnumerator.ReturnCode eReturnCode = WRSHARED.CEnumerator.ReturnCode.eInvalid;
            List<string> sSql = null;
            List<string> sParm = null;
            string sTemp = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eEnter);

                oDBManager = new WRDIAG.CDBManager(ref moBaton);

                //@note: Validate Order Security "Edit" Access of Currently logged in User
                WRBIZ.CSecurity oSecurity = new WRBIZ.CSecurity(ref moBaton);
                // Edit rights are checked for the session's login in moBaton.msLoginName, not for
                // a passed login. Any result other than eAccessGranted stops the removal.
                if (oSecurity.CheckSecurity<WRSHARED.CEnumerator.Project.Security>(WRSHARED.CEnumerator.Objects.eProject,
                        iOrderId, WRSHARED.CEnumerator.Project.Security.eEdit, moBaton.msLoginName, false) != WRSHARED.CEnumerator.SecurityAccess.eAccessGranted)
                {
                    // The last message already in moBaton.Messages is wrapped into the
                    // project-list removal failure. With an empty message list, the method returns
                    // eInvalid without adding anything.
                    if (moBaton.Messages.Count > 0)
                    {
                        sParm = new List<string>();
                        sTemp = moBaton.Messages[moBaton.Messages.Count - 1].ToString();
                        sParm = new List<string>();
                        sParm.Add(sTemp);
                        (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument, WRSHARED.CEnumerator.CMessages.eDocumentProjectListRemoveFailed, sParm), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                    }
                    return eReturnCode;
                }


                sSql = new List<string>();
                sParm = new List<string>();
                sParm.Add(iOrderId.ToString());
                sParm.Add(iDocId.ToString());
                // Template 2052 removes the project-document link, taking the order ID before the
                // document ID.
                sSql.Add(CSQLManager.GetSQL(WRSHARED.CEnumerator.Modules.eProject, 2052, sParm));

                if (oDBManager.ExecuteSQL(sSql) != WRSHARED.CEnumerator.ReturnCode.eSuccess)
                {
                    sParm = new List<string>();
                    sTemp = (string)CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eManager, 26, null);
                    sParm = new List<string>();
                    sParm.Add(sTemp);
                    (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eDocument, WRSHARED.CEnumerator.CMessages.eDocumentProjectListRemoveFailed, sParm), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
                    return eReturnCode;
                }
                eReturnCode = WRSHARED.CEnumerator.ReturnCode.eSuccess;
            }
            catch (Exception oException)
            {
                // Exceptions are logged under the transmittal module's message 1 here as well,
                // with the code left at eInvalid.
                sParm = new List<string>();
                sParm.Add(oException.Message);
                (moBaton.Messages).Add(CMsgManager.GetMessage(WRSHARED.CEnumerator.Modules.eTransmittal, 1, sParm), "", -1, -1, "", WRSHARED.CEnumerator.MessageType.eFatal);
            }
            finally
            {
                oDiag.WrenchDiagnosis(WRSHARED.CEnumerator.DiagnosisTrigger.eExit);
                oDiag = null;
                oDBManager = null;
                sSql = null;
                sParm = null;
            }
            return eReturnCode;
        }
    }
}
