/*
 * Decides whether a user may copy and view a document by combining a lookup in DOC_INFO with
 * security checks that depend on the document type, and reports the outcome through two ref flags
 * and a return code. ValidateCopyAssoDocument first counts DOC_INFO rows for the document id and
 * revision, then picks one of two permission paths. When the first path grants the copy-level
 * right, it also reads DOC_STATUS and, for an issued document, runs one more check.
 * ValidateLinkCopyDocument takes a login name from its input DataSet and hands the work to
 * ValidateCopyDocument. Both methods log failures to moBaton.Messages and return UnexpectedError
 * instead of throwing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.Security;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_DataContract;
using Wrench_SQLBank;

using System.Linq;



namespace PelvaNix
{
	public partial class CDocument
	{
        #region Baton
		#region WrenchCopyDoc

		/// <summary>
		/// The flags are only ever set to true here, never cleared, so callers must pass them in as
		/// false to read a denial. A document type outside the switch cases leaves both flags
		/// untouched yet still returns Successful. Returns UnexpectedError if the status lookup
		/// fails or any exception is thrown.
		/// </summary>
		public CEnumerator.ReturnCode ValidateCopyAssoDocument(Int32 iMainDocId, Int32 iMainRevisionNo, CEnumerator.Document.DocumentType eDocType, ref Boolean bCanCopy, ref Boolean bCanView, String sLoginName = null, int iFileID = -1)
        {
            // The entry and exit diagnostics calls bracket the method, and the exit call sits in
            // finally so it runs on every return, including the early one after a failed status
            // read.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<String> olstMessageParams = null;
            CEnumerator.ReturnCode enumReturn = CEnumerator.ReturnCode.UnexpectedError;
            Boolean bVoided = false;
            CEnumerator.SecurityAccess bCheckSecurityResult = CEnumerator.SecurityAccess.NoSecurityProfileFound;
            CEnumerator.SecurityAccess bCheckSecurityResultForView = CEnumerator.SecurityAccess.NoSecurityProfileFound;
            DataSet odsInput;
            CDBManager oDB;
            CSecurity oSec;
            int iDocStatus = -1;

            oDB = new CDBManager(ref moBaton);
            oSec = new CSecurity(ref moBaton);


            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                // An omitted login name falls back to the user held by the baton.
                if (sLoginName == null)
                    sLoginName = moBaton.msLoginName;

				//Check if document is Valid Or InValid

				odsInput = new DataSet();

				// Both filters are passed as strings with the Variant type and an equality
				// operator, and the revision filter narrows the count to this exact revision.
				CSQLManager.MakeParm(ref odsInput, "IDOC_ID", CEnumerator.DBManager.DataTypes.Variant, iMainDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
				CSQLManager.MakeParm(ref odsInput, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Variant, iMainRevisionNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);

				// Any matching row, one or many, sets bVoided, while zero rows send control to the
				// else branch.
				if (oDB.GetRowCount("DOC_INFO", "IDOC_ID", odsInput) > 0)
                    bVoided = true;


				if (bVoided)
                {
                    // Each type family needs a different right. Only bCheckSecurityResult decides
                    // whether the status block after the switch runs, so a separate view-only
                    // check never triggers it.
                    switch (eDocType)
                    {
                        case CEnumerator.Document.DocumentType.Documents:
                        case CEnumerator.Document.DocumentType.EquipmentManuals:
                        case CEnumerator.Document.DocumentType.FileReference:

                            // For these three types copy and view are judged independently, with
                            // copy coming from DocCopyCapability and view from DocOpenView, so a
                            // user can end with one flag and not the other.
                            bCheckSecurityResult = oSec.CheckSecurity(CEnumerator.Objects.Document, iMainDocId, CEnumerator.Document.Security.DocCopyCapability, sLoginName, false);
                            if (bCheckSecurityResult == CEnumerator.SecurityAccess.SecurityAccepted)
                                bCanCopy = true;

                            if (oSec.CheckSecurity(CEnumerator.Objects.Document, iMainDocId, CEnumerator.Document.Security.DocOpenView, sLoginName, false) == CEnumerator.SecurityAccess.SecurityAccepted)
                                bCanView = true;
                            break;

                        // Training, clinical reports and labels grant both flags together from a
                        // single right, and clinical reports and all label types share
                        // CanAccessCS.
                        case CEnumerator.Document.DocumentType.Training:
                            bCheckSecurityResult = oSec.CheckSecurity(CEnumerator.Objects.Document, iMainDocId, CEnumerator.Document.Security.TN_CanCopy, sLoginName, false);
                            if (bCheckSecurityResult == CEnumerator.SecurityAccess.SecurityAccepted)
                            {
                                bCanCopy = true;
                                bCanView = true;
                            }

                            break;
                        case CEnumerator.Document.DocumentType.ClinicalReport:
                            bCheckSecurityResult = oSec.CheckSecurity(CEnumerator.Objects.Document, iMainDocId, CEnumerator.Document.Security.CanAccessCS, sLoginName, false);
                            if (bCheckSecurityResult == CEnumerator.SecurityAccess.SecurityAccepted)
                            {
                                bCanCopy = true;
                                bCanView = true;
                            }

                            break;

                        case CEnumerator.Document.DocumentType.Label:
                        case CEnumerator.Document.DocumentType.LabelCalibration:
                        case CEnumerator.Document.DocumentType.LabelMaintenance:
                        case CEnumerator.Document.DocumentType.LabelOther:
                        case CEnumerator.Document.DocumentType.LabelPM:
                        case CEnumerator.Document.DocumentType.LabelValidation:
                        case CEnumerator.Document.DocumentType.LabelVerification:
                        case CEnumerator.Document.DocumentType.LabelinSAP:
                        case CEnumerator.Document.DocumentType.LabelDesignChange:

                            bCheckSecurityResult = oSec.CheckSecurity(CEnumerator.Objects.Document, iMainDocId, CEnumerator.Document.Security.CanAccessCS, sLoginName, false);
                            if (bCheckSecurityResult == CEnumerator.SecurityAccess.SecurityAccepted)
                            {
                                bCanCopy = true;
                                bCanView = true;
                            }
                            break;

                        // Forms try three rights in order and stop at the first accepted one:
                        // FormAccessView, then DocCopyCapability, then DocOpenView, and any of
                        // them grants both flags. Only the DocCopyCapability result is stored in
                        // bCheckSecurityResult, so the status block runs only when a form passed
                        // through that second check, and passing on FormAccessView or DocOpenView
                        // skips it.
                        case CEnumerator.Document.DocumentType.Form:
                            bCheckSecurityResultForView = oSec.CheckSecurity(CEnumerator.Objects.Document, iMainDocId, CEnumerator.Document.Security.FormAccessView, sLoginName, false);
                            if (bCheckSecurityResultForView == CEnumerator.SecurityAccess.SecurityAccepted)
                            {
                                bCanView = true;
                                bCanCopy = true;
                            }

                            if (bCheckSecurityResultForView != CEnumerator.SecurityAccess.SecurityAccepted)
                            {
                                bCheckSecurityResult = oSec.CheckSecurity(CEnumerator.Objects.Document, iMainDocId, CEnumerator.Document.Security.DocCopyCapability, sLoginName, false);
                                if (bCheckSecurityResult == CEnumerator.SecurityAccess.SecurityAccepted)
                                {
                                    bCanView = true;
                                    bCanCopy = true;
                                }

                                if(bCheckSecurityResult != CEnumerator.SecurityAccess.SecurityAccepted)
                                {
                                    bCheckSecurityResultForView = oSec.CheckSecurity(CEnumerator.Objects.Document, iMainDocId, CEnumerator.Document.Security.DocOpenView, sLoginName, false);
                                    if (bCheckSecurityResultForView == CEnumerator.SecurityAccess.SecurityAccepted)
                                    {
                                        bCanView = true;
                                        bCanCopy = true;
                                    }
                                }


                            }


                            break;
                    }

                    // Reached only when the stored copy-level check was accepted, for example a
                    // Training document whose TN_CanCopy check was accepted.
                    if (bCheckSecurityResult == CEnumerator.SecurityAccess.SecurityAccepted)
                          {
                            odsInput = new DataSet();
                            // Unlike the row count above, the status read filters on the document
                            // id alone, without the revision.
                            CSQLManager.MakeParm(ref odsInput, "IDOC_ID", CEnumerator.DBManager.DataTypes.Variant, iMainDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);


                            // On a failed read, message 258 is logged and enumReturn, still
                            // UnexpectedError, is returned before the Successful assignment is
                            // reached.
                            if (oDB.GetFieldValue<int>("DOC_INFO", "DOC_STATUS",  ref iDocStatus, odsInput) != CEnumerator.ReturnCode.Successful)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic_Document, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Errors);
                                return enumReturn;

                            }
                            
                            //document is at issued status
                            if (iDocStatus == (int)CEnumerator.Document.DocumentStatus.Issued)
                            {
                                // Issued documents are checked against DocOpenIssue, where
                                // acceptance raises both flags and refusal leaves them as already
                                // set.
                                bCheckSecurityResult = oSec.CheckSecurity(CEnumerator.Objects.Document, iMainDocId, CEnumerator.Document.Security.DocOpenIssue, sLoginName, false);
                                if (bCheckSecurityResult == CEnumerator.SecurityAccess.SecurityAccepted)
                                {
                                    bCanCopy = true;
                                    bCanView = true;
                                }
                            }
                           }
                }
                else
                {
                    // When no row matched, every listed type is judged by the single
                    // OpenLatestVersion right, which grants view and copy together.
                    switch (eDocType)
            {
                            case CEnumerator.Document.DocumentType.Documents:
                            case CEnumerator.Document.DocumentType.EquipmentManuals:
                            case CEnumerator.Document.DocumentType.FileReference:
                            case CEnumerator.Document.DocumentType.Label:
                            case CEnumerator.Document.DocumentType.LabelCalibration:
                            case CEnumerator.Document.DocumentType.LabelMaintenance:
                            case CEnumerator.Document.DocumentType.LabelOther:
                            case CEnumerator.Document.DocumentType.LabelPM:
                            case CEnumerator.Document.DocumentType.LabelValidation:
                            case CEnumerator.Document.DocumentType.LabelVerification:
                            case CEnumerator.Document.DocumentType.LabelinSAP:
                            case CEnumerator.Document.DocumentType.LabelDesignChange:
                            case CEnumerator.Document.DocumentType.Training:
                            case CEnumerator.Document.DocumentType.ClinicalReport:
                            case CEnumerator.Document.DocumentType.Form:


                                bCheckSecurityResult = oSec.CheckSecurity(CEnumerator.Objects.Document, iMainDocId, CEnumerator.Document.Security.OpenLatestVersion, sLoginName, false);
                                if (bCheckSecurityResult == CEnumerator.SecurityAccess.SecurityAccepted)
                                {
                                    bCanView = true;
                                    bCanCopy = true;
                                }
                                break;

                        }
                }
                // Set only after all checks complete, so a denial is still Successful, and the
                // flags, not the return code, carry the decision.
                enumReturn = CEnumerator.ReturnCode.Successful;

            }
            catch (Exception ex)
            {
                // The exception text is the only parameter of message 1 in the document module,
                // logged as an error, while enumReturn stays UnexpectedError.
                olstMessageParams = new List<string>();
                olstMessageParams.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic_Document, 1, olstMessageParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Errors);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
                olstMessageParams = null;
                odsInput = null;
                oDB = null;
                oSec = null;
            }
            return enumReturn;
        }
        #endregion

        #region LinkCopyDocument

        /// <summary>
        /// Expects a table named INPUT_MAIN. A null DataSet, a missing table, or an empty table
        /// that has a LOGIN_NAME column all throw, which the catch turns into message 1 and an
        /// UnexpectedError result.
        /// </summary>
        public CEnumerator.ReturnCode ValidateLinkCopyDocument(DataSet oDsInput)
		{
			List<String> olstMessageParams = null;
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CEnumerator.ReturnCode enumReturn = CEnumerator.ReturnCode.UnexpectedError;
			String sLoginName = string.Empty;
			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

				// The row-0 LOGIN_NAME value is used only when the column exists and its text is
				// non-empty. A DBNull converts to an empty string and so also falls back to the
				// baton's login name, and because the && stops early, a table without that column
				// never touches Rows[0].
				if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("LOGIN_NAME") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString().Length > 0)
				{
					sLoginName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString();
				}
				else
				{
					sLoginName = moBaton.msLoginName;
				}

				// The full DataSet and the chosen login name are forwarded, and the callee's
				// return code becomes this method's result unchanged.
				enumReturn = ValidateCopyDocument(oDsInput, sLoginName);
			}
			
			catch (Exception ex)
			{
				olstMessageParams = new List<string>();
				olstMessageParams.Add(ex.Message);
				moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Bizlogic_Document, 1, olstMessageParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Errors);
			}
			finally
			{
				// Runs on both the success and the failure paths, so every entry diagnostics call
				// has a matching exit call.
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
				oDiag = null;
				olstMessageParams = null;
			}
			return enumReturn;
		}
        #endregion

        #endregion
    }
}
