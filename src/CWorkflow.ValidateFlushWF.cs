/*
 * Decides whether a workflow run may be flushed. It returns OK or NotOK, and it records each
 * refusal as a fatal error message on moBaton.Messages. It reads RUN_ID from the input, then loads
 * the run to get the object type and id. Next it checks the user's flush right for that type,
 * unless SKIP_FLUSH_SECURITY is exactly "1". After access is granted, tasks and documents get
 * state checks of their own, and all other types pass. Diagnostics fire at entry and again in
 * finally on every exit.
 */
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using System.Collections.Generic;
using System;
using System.Data;

using ENUM = Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// The caller learns why a flush was refused only from the messages added to moBaton,
        /// because every refusal and every exception returns the same NotOK.
        /// </summary>
        private ENUM.ReturnCode ValidateFlushWF(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CSecurity oSecurity;
            CDocument oDocument;
            // Starting at NotOK lets each early return report failure without setting the code.
            // Only the second switch sets OK.
            ENUM.ReturnCode nReturnCode = ENUM.ReturnCode.NotOK;
            ENUM.Objects nObjectId = ENUM.Objects.UNDEFINED;
            ENUM.SecurityAccess nSecurityAccess = ENUM.SecurityAccess.Denied;
            List<string> sParams = null;
            List<string> asParam = null;
            DataTable dtFlushWorkFlow = null;
            DataSet oDsCheckOutDocuments = null;
            int nRunId = -1;
            int nObjectID = -1;
            string sUserId = string.Empty;
            bool bSkipSecurity = false;
            CTools tools = new CTools(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(ENUM.DiagnosisTrigger.CBUS);

                // The checks short-circuit in order, so Rows[0] is read only once the first table
                // is known to have a row. RUN_ID comes from the first table by index, while the
                // skip flag below is read from the table named INPUT_MAIN.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables[0].Rows.Count == 0
                        || !int.TryParse(oDsInput.Tables[0].Rows[0]["RUN_ID"].ToString(), out nRunId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(ENUM.Modules.WFENGINE, (int)CMsgManager.ENUM_WFENGINE.INVALIDARGUMENT, null, 1), string.Empty, -1, -1, string.Empty, 1, null, ENUM.MessageType.Fatal_Error, null, ENUM.ReturnCode.NotOK);
                    return nReturnCode;
                }

                dtFlushWorkFlow = GetWFRunDetails(nRunId);
                // The run must exist, and its OBJECT_TYPE must map through GetObjectTypeId to text
                // that Enum.TryParse accepts. OBJECT_ID must also parse as an int. Any miss is
                // reported as a run that does not exist or an object that is not active.
                if (dtFlushWorkFlow == null || dtFlushWorkFlow.Rows.Count == 0 || !Enum.TryParse(CSQLManager.GetObjectTypeId(dtFlushWorkFlow.Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out nObjectId) || !int.TryParse(dtFlushWorkFlow.Rows[0]["OBJECT_ID"].ToString(), out nObjectID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(ENUM.Modules.WFENGINE, (int)CMsgManager.ENUM_WFENGINE.WFNOTEXISTOBJECTNOTACTIVE, null, 1), string.Empty, -1, -1, string.Empty, 1, null, ENUM.MessageType.Fatal_Error, null, ENUM.ReturnCode.NotOK);
                    return nReturnCode;
                }

                // Only the exact text "1" sets the skip, so "true", " 1" or a null cell keep the
                // security check. If there is no INPUT_MAIN table, the named lookup yields null,
                // the member access throws, and the catch returns NotOK.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_FLUSH_SECURITY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_FLUSH_SECURITY"].ToString().Equals("1"))
                {
                    bSkipSecurity = true;
                }

                if (!bSkipSecurity)
                {
                    oSecurity = new CSecurity(ref moBaton);
                    // Six types are checked against their own FLUSH_WORKFLOW right for the current
                    // login. CAR and MILESTONEREPORT are granted with no check, and any other type
                    // is refused as an invalid argument.
                    switch (nObjectId)
                    {
                        case ENUM.Objects.DOCUMENT:
                            {
                                nSecurityAccess = oSecurity.CheckSecurity(nObjectId, nObjectID, ENUM.Document.Security.FLUSH_WORKFLOW, moBaton.msLoginName, false);
                                break;
                            }
                        case ENUM.Objects.TASK:
                            {
                                nSecurityAccess = oSecurity.CheckSecurity(nObjectId, nObjectID, ENUM.Task.Security.FLUSH_WORKFLOW, moBaton.msLoginName, false);
                                break;
                            }
                        case ENUM.Objects.CHANGENOTE:
                            {
                                nSecurityAccess = oSecurity.CheckSecurity(nObjectId, nObjectID, ENUM.ChangeNote.Security.FLUSH_WORKFLOW, moBaton.msLoginName, false);
                                break;
                            }
                        case ENUM.Objects.CHANGEPROPOSAL:
                            {
                                nSecurityAccess = oSecurity.CheckSecurity(nObjectId, nObjectID, ENUM.ChangeProposal.Security.FLUSH_WORKFLOW, moBaton.msLoginName, false);
                                break;
                            }
                        case ENUM.Objects.PART:
                            {
                                nSecurityAccess = oSecurity.CheckSecurity(nObjectId, nObjectID, ENUM.Part.Security.FLUSH_WORKFLOW, moBaton.msLoginName, false);
                                break;
                            }
                        case ENUM.Objects.PRODUCTSTRUCTURE:
                            {
                                nSecurityAccess = oSecurity.CheckSecurity(nObjectId, nObjectID, ENUM.ProductStructure.Security.FLUSH_WORKFLOW, moBaton.msLoginName, false);
                                break;
                            }
                        case ENUM.Objects.CAR:
                        case ENUM.Objects.MILESTONEREPORT:
                            {
                                nSecurityAccess = ENUM.SecurityAccess.Granted;
                                break;
                            }
                        default:
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(ENUM.Modules.WFENGINE, (int)CMsgManager.ENUM_WFENGINE.INVALIDARGUMENT, null, 1), string.Empty, -1, -1, string.Empty, 1, null, ENUM.MessageType.Fatal_Error, null, ENUM.ReturnCode.NotOK);
                                return nReturnCode;
                            }
                    }
                }
                else
                {
                    // With the skip set, even a type the switch above would reject is granted. It
                    // then falls to the default case of the next switch, which returns OK.
                    nSecurityAccess = ENUM.SecurityAccess.Granted;
                }

                // No message is added here when access is denied. NotOK is returned as it stands.
                if (nSecurityAccess != ENUM.SecurityAccess.Granted) { return nReturnCode; }

                // Only TASK and DOCUMENT get state checks here. Every other type that reached this
                // point is accepted.
                switch (nObjectId)
                {
                    case ENUM.Objects.TASK:
                        {
                            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);
                            // A superseded task is always refused. The approval status code check
                            // only chooses the message: WFTASKAPPROVALSTATUSCODENOTAVALIABLE when
                            // the code is not available, and WFSUPERSEDEDTASKFLUSHINFO otherwise,
                            // both added as fatal errors.
                            if (oWBS.GetStatus_Task(nObjectID) == ENUM.Task.Status.Superseded)
                            {
                                oDocument = new CDocument(ref moBaton);
                                if (!oDocument.ApprovalStatusCodeAvaliable(nObjectID, nObjectId))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(ENUM.Modules.WFENGINE, (int)CMsgManager.ENUM_WFENGINE.WFTASKAPPROVALSTATUSCODENOTAVALIABLE, null, 1), string.Empty, -1, -1, string.Empty, 1, null, ENUM.MessageType.Fatal_Error, null, ENUM.ReturnCode.NotOK);
                                    return nReturnCode;
                                }
                                moBaton.Messages.Add(CMsgManager.GetMessage(ENUM.Modules.WFENGINE, (int)CMsgManager.ENUM_WFENGINE.WFSUPERSEDEDTASKFLUSHINFO, null, 1), string.Empty, -1, -1, string.Empty, 1, null, ENUM.MessageType.Fatal_Error, null, ENUM.ReturnCode.NotOK);
                                return nReturnCode;
                            }
                            asParam = new List<string>();
                            asParam.Add(nRunId.ToString());
                            // The checkout-documents query is keyed by the run id, not by the
                            // object id. A null result, or one with no tables, is reported as a
                            // run that does not exist.
                            oDsCheckOutDocuments = new CDBManager(ref moBaton).GetData(CSQLManager.GetSQL(ENUM.Modules.WORKFLOW, (int)ENUM.Workflow.WORKFLOW_REPORT_CHECKOUT_DOCUMENTS, asParam), false);

                            if (oDsCheckOutDocuments == null || oDsCheckOutDocuments.Tables.Count == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(ENUM.Modules.WFENGINE, (int)CMsgManager.ENUM_WFENGINE.WFNOTEXISTOBJECTNOTACTIVE, null, 1), string.Empty, -1, -1, string.Empty, 1, null, ENUM.MessageType.Fatal_Error, null, ENUM.ReturnCode.NotOK);
                                return nReturnCode;
                            }

                            // Any row blocks the flush. For example, one row adds
                            // WFFLUSHFAILEDCHECKINDOCSEXISTS with the object type's description as
                            // its parameter, while zero rows lead to OK.
                            if (oDsCheckOutDocuments.Tables[0].Rows.Count > 0)
                            {
                                sParams = new List<string>();
                                sParams.Add(tools.GetObjectDescription(nObjectId, false));
                                moBaton.Messages.Add(CMsgManager.GetMessage(ENUM.Modules.WFENGINE, (int)CMsgManager.ENUM_WFENGINE.WFFLUSHFAILEDCHECKINDOCSEXISTS, sParams, 1), string.Empty, -1, -1, string.Empty, 1, null, ENUM.MessageType.Fatal_Error, null, ENUM.ReturnCode.NotOK);
                                return nReturnCode;
                            }

                            nReturnCode = ENUM.ReturnCode.OK;
                            break;
                        }
                    case ENUM.Objects.DOCUMENT:
                        {
                            oDocument = new CDocument(ref moBaton);

                            // The access check runs with the current login before the checkout
                            // state is read. A document the user cannot reach is therefore refused
                            // as a security violation for the "flush" action, whatever its state.
                            if (!oDocument.IsDocumentAccessibleToExternalUsers(nObjectID, moBaton.msLoginName, -1))
                            {
                                sParams = new List<string>();
                                sParams.Add("flush");
                                moBaton.Messages.Add(CMsgManager.GetMessage(ENUM.Modules.SECURITY, (int)CBaton.SecurityErrorRefNo.SecurityViolation, sParams, 1), string.Empty, -1, -1, string.Empty, 1, null, ENUM.MessageType.Fatal_Error, null, ENUM.ReturnCode.NotOK);
                                return nReturnCode;
                            }

                            // A checked-out document is refused. IsDocCheckedOut fills sUserId by
                            // ref, but the message added here does not include it.
                            if (oDocument.IsDocCheckedOut(nObjectID, ref sUserId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(ENUM.Modules.WFENGINE, (int)CMsgManager.ENUM_WFENGINE.WFFLUSHFAILEDCHECKOUT, null, 1), string.Empty, -1, -1, string.Empty, 1, null, ENUM.MessageType.Fatal_Error, null, ENUM.ReturnCode.NotOK);
                                return nReturnCode;
                            }

                            asParam = new List<string>();
                            asParam.Add(nRunId.ToString());
                            // The same run-level query as in the TASK case follows. A document run
                            // passes only when the document is not checked out and this query
                            // returns no rows.
                            oDsCheckOutDocuments = new CDBManager(ref moBaton).GetData(CSQLManager.GetSQL(ENUM.Modules.WORKFLOW, (int)ENUM.Workflow.WORKFLOW_REPORT_CHECKOUT_DOCUMENTS, asParam), false);

                            if (oDsCheckOutDocuments == null || oDsCheckOutDocuments.Tables.Count == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(ENUM.Modules.WFENGINE, (int)CMsgManager.ENUM_WFENGINE.WFNOTEXISTOBJECTNOTACTIVE, null, 1), string.Empty, -1, -1, string.Empty, 1, null, ENUM.MessageType.Fatal_Error, null, ENUM.ReturnCode.NotOK);
                                return nReturnCode;
                            }

                            if (oDsCheckOutDocuments.Tables[0].Rows.Count > 0)
                            {
                                sParams = new List<string>();
                                sParams.Add(tools.GetObjectDescription(nObjectId, false));
                                moBaton.Messages.Add(CMsgManager.GetMessage(ENUM.Modules.WFENGINE, (int)CMsgManager.ENUM_WFENGINE.WFFLUSHFAILEDCHECKINDOCSEXISTS, sParams, 1), string.Empty, -1, -1, string.Empty, 1, null, ENUM.MessageType.Fatal_Error, null, ENUM.ReturnCode.NotOK);
                                return nReturnCode;
                            }

                            nReturnCode = ENUM.ReturnCode.OK;
                            break;
                        }
                    default:
                        {
                            nReturnCode = ENUM.ReturnCode.OK;
                            break;
                        }
                }
            }
            catch (Exception oException)
            {
                // Only the raw exception text is added here, not a WFENGINE message. Any exception
                // thrown inside the try block ends as NotOK.
                moBaton.Messages.Add(oException.Message);
                nReturnCode = ENUM.ReturnCode.NotOK;
            }
            finally
            {
                // The DEVOPS trigger pairs with the CBUS trigger at entry. It runs on every
                // return, including the early returns inside the try block.
                oDiagnostics.WrenchDiagnosis(ENUM.DiagnosisTrigger.DEVOPS);
                dtFlushWorkFlow = null;
                oDsCheckOutDocuments = null;
                oDiagnostics = null;
                oDocument = null;
                oSecurity = null;
                asParam = null;
                sParams = null;
            }
            return nReturnCode;
        }
    }
}
