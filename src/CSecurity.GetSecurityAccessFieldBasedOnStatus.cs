/*
 * Maps a requested action on a document to the name of the permission field that governs it under
 * the document's current status, along with the denial message for that field. The generic action
 * value must come from an enum nested in a type whose name parses as the Document object. The
 * document's status is then read through CDocument, and a two-level switch picks first by status
 * and then by action. The field name is returned and the message goes back through the ref
 * parameter. Begin and End diagnosis calls bracket the work, and End runs even when a guard
 * throws.
 */
#region USING DIRECTIVES

using System;
using Wrench_Shared;
using Wrench_Utilities;
using wtu = Wrench_Utilities;
using Wrench_DataContract;
using wdc = Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;

#endregion

namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Only the declaring type's name and the name GetSecurityTypeName gives eSecurityType are
        /// used, never its numeric value. Example: a value Edit from an enum nested in Document,
        /// for a document whose status is TransmittalReleased, returns
        /// CAN_EDIT_TRANSMITTAL_RELEASED and sets sMessage to the access-denied-for-status text.
        /// </summary>
        private string GetSecurityAccessFieldBasedOnStatus<T>(T eSecurityType, int iObjectId,ref string sMessage)
        {
            // The diagnostics object shares moBaton by reference, as the CDocument built further
            // down does.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.Document.Status eStatus = new CEnumerator.Document.Status();
            CEnumerator.Objects eObject = new CEnumerator.Objects();
            // Starts empty, so any status and action pair without a matching label returns an
            // empty string and leaves sMessage as the caller passed it.
            string sSecurityFieldName = string.Empty;

            try
            {
                // Begin is written before the guards, so every exit, whether by return or by
                // exception, is paired with the End written in the finally block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // Zero and negative ids are rejected before any lookup. This guard and the two
                // after it raise the same no-objects message, so a caller cannot tell them apart
                // by its text.
                if (iObjectId < 1)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoObjectsFoundForSecurityCheck_TrKeyMarker));

                if (!Enum.TryParse(eSecurityType.GetType().DeclaringType.Name, out eObject)) //check declared type is objects type or not
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoObjectsFoundForSecurityCheck_TrKeyMarker));

                // An enum nested in another object type passes the parse above but is refused
                // here, because the status cases below are specific to documents.
                if (eObject != CEnumerator.Objects.Document)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoObjectsFoundForSecurityCheck_TrKeyMarker));

                CDocument oDoc = new CDocument(ref moBaton);
                // The status is read fresh from the document on each call and nothing is cached
                // between calls.
                eStatus = oDoc.GetStatus(iObjectId);

                // A status with no case of its own (Active, Confirmed and the others UpdateDocument writes
                // before a release, a transmittal or the end of a workflow) is still work in progress.
                switch (eStatus)
                {
                    case CEnumerator.Document.Status.WorkInProgress:
                    default:
                        // Matching uses the upper-cased name of the action (the SecurityTypes
                        // spelling among the member's aliases, else its own name), so these labels
                        // must stay in step with the member names of the security-type enum. A
                        // member that is renamed or added without a label here falls through with
                        // no field set.
                        switch (GetSecurityTypeName(eSecurityType).ToUpper())
                        {
                            case "EDIT":
                                sSecurityFieldName = "CAN_EDIT_WORK_IN_PROGRESS";
                                // sMessage is overwritten here whatever the field later grants, so
                                // it always matches the field name being returned.
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.SecurityAccessDeniedForStatus_TrKeyMarker).ToString();
                                break;
                            case "VIEWATTACHMENT":
                            case "VIEW":
                                sSecurityFieldName = "CAN_VIEW_WORK_IN_PROGRESS";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoViewAccessForStatus_TrKeyMarker).ToString();
                                break;
                            case "COPY":
                                sSecurityFieldName = "CAN_COPY_WIP";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoCopyAccessForStatus_TrKeyMarker).ToString();
                                break;
                            case "PRINT":
                                sSecurityFieldName = "CAN_PRINT_WIP";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoPrintAccessForStatus_TrKeyMarker).ToString();
                                break;
                            // Checking out and adding specters or comments are treated as editing,
                            // so they share the edit field and the access-denied message for this
                            // status.
                            case "CHECKOUT":
                            case "ADDSPECTER":
                            case "ADDSQUADCHECKCOMMENTS":
                            case "ADDCLIENTCOMMENTS":
                                sSecurityFieldName = "CAN_EDIT_WORK_IN_PROGRESS";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.SecurityAccessDeniedForStatus_TrKeyMarker).ToString();
                                break;
                        }
                        break;
                    // Only this status, WorkflowCompleted and Obsolete get their own handling;
                    // every other status goes through the work-in-progress fields above.
                    case CEnumerator.Document.Status.TransmittalReleased:
                        switch (GetSecurityTypeName(eSecurityType).ToUpper())
                        {
                            case "EDIT":
                                sSecurityFieldName = "CAN_EDIT_TRANSMITTAL_RELEASED";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.SecurityAccessDeniedForStatus_TrKeyMarker).ToString();
                                break;
                            case "VIEWATTACHMENT":
                            case "VIEW":
                                sSecurityFieldName = "CAN_VIEW_TRANSMITTAL_RELEASED";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoViewAccessForStatus_TrKeyMarker).ToString();
                                break;
                            case "COPY":
                                // Copy and print use one field for both released and
                                // workflow-completed documents, whereas edit and view have a
                                // separate field for each status.
                                sSecurityFieldName = "CAN_COPY_TRANSREL_WFCOMP";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoCopyAccessForStatus_TrKeyMarker).ToString();
                                break;

                            case "PRINT":
                                sSecurityFieldName = "CAN_PRINT_TRANSREL_WFCOMP";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoPrintAccessForStatus_TrKeyMarker).ToString();
                                break;
                            case "CHECKOUT":
                            case "ADDSPECTER":
                            case "ADDSQUADCHECKCOMMENTS":
                            case "ADDCLIENTCOMMENTS":
                                sSecurityFieldName = "CAN_EDIT_TRANSMITTAL_RELEASED";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.SecurityAccessDeniedForStatus_TrKeyMarker).ToString();
                                break;
                        }
                        break;
                    case CEnumerator.Document.Status.WorkflowCompleted:
                        switch (GetSecurityTypeName(eSecurityType).ToUpper())
                        {
                            case "EDIT":
                                sSecurityFieldName = "CAN_EDIT_WORKFLOW_COMPLETED";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.SecurityAccessDeniedForStatus_TrKeyMarker).ToString();
                                break;
                            case "VIEWATTACHMENT":
                            case "VIEW":
                                sSecurityFieldName = "CAN_VIEW_WORKFLOW_COMPLETED";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoViewAccessForStatus_TrKeyMarker).ToString();
                                break;
                            case "COPY":
                                sSecurityFieldName = "CAN_COPY_TRANSREL_WFCOMP";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoCopyAccessForStatus_TrKeyMarker).ToString();
                                break;

                            case "PRINT":
                                sSecurityFieldName = "CAN_PRINT_TRANSREL_WFCOMP";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoPrintAccessForStatus_TrKeyMarker).ToString();
                                break;
                            case "CHECKOUT":
                            case "ADDSPECTER":
                            case "ADDSQUADCHECKCOMMENTS":
                            case "ADDCLIENTCOMMENTS":
                                sSecurityFieldName = "CAN_EDIT_WORKFLOW_COMPLETED";
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.SecurityAccessDeniedForStatus_TrKeyMarker).ToString();
                                break;
                        }
                        break;
                    // An obsolete document ignores the action. Every action, including one that no
                    // label above would match, maps to this single field and its message, and this
                    // is the only case where an unrecognised action still yields a field name.
                    case CEnumerator.Document.Status.Obsolete:
                        sSecurityFieldName = "CAN_HANDLE_OBSELETE";
                        sMessage = CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)CEnumerator.Security.NoAccessOfStatusObsolete_TrKeyMarker).ToString();
                        break;
                }
            }
            finally
            {
                // There is no catch, so an exception from a guard or from the lookups reaches the
                // caller after the End diagnosis has been written.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
            }
            // Reached only on the normal path; the value is empty when the chosen status had no
            // label for the action.
            return sSecurityFieldName;
        }

    }
}
