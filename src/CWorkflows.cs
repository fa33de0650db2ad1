/*
 * Decides whether a percentage update may go ahead for one object named in an input DataSet. It
 * reads OBJECT_TYPE and OBJECT_ID from the first row of the INPUT_MAIN table and looks up that
 * object's RUN_ID in WF_RUN. The workflow run must be Active, and the object itself must be in its
 * working status, which is checked through the module class for its type. Every failure adds an
 * error message to moBaton.Messages and returns Fail. moBaton is shared by reference with each
 * helper class created here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

using Wrench_Radar;


namespace PelvaNix
{
    public partial class CWorkflow
    {
        #region Private Methods

        /// <summary>
        /// Expects INPUT_MAIN to exist with at least one row. A missing table or an empty table
        /// throws, and the catch turns that into Fail with message 1.
        /// </summary>
        private ReturnCode ValidatePercentageUpdation(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Objects muObject;
            // Stays Fail throughout, and is returned only after the catch block runs, so any
            // exception yields Fail.
            ReturnCode meResult = ReturnCode.Fail;
            DataSet odsDataSet = null;
            List<string> olstrMessageParams = null;
            int iRunID = 0;
            int miObjectType = -1;
            int miObjectID = 0;
            bool bisActive = false;
            try
            {
                // The matching Exit call sits in finally, so every return below still logs an
                // exit.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // Input parameter null check
                if (oDsInput == null)
                {
                    // A null input is reported with the same message as unparsable parameters.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(Modules.BizLogic, 2, null, 1)
                        , ""
                        , -1
                        , -1
                        , ""
                        , (int)CEnumerator.MessageCode.Error
                        , null
                        , CEnumerator.MessageType.Error
                        , null);
                    return ReturnCode.Fail;
                }  // Mandatory parameter validation
                else if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out miObjectType) ||
                    !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out miObjectID))
                {
                    // Reached when either cell is not an integer string. For example "12" parses,
                    // but "A" fails, and a DBNull cell becomes "" and fails too.
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(Modules.BizLogic, 2, null, 1)
                        , ""
                        , -1
                        , -1
                        , ""
                        , (int)CEnumerator.MessageCode.Error
                        , null
                        , CEnumerator.MessageType.Error
                        , null);
                    return ReturnCode.Fail;
                }
                else
                {
                    // The cast is unchecked, so any integer is accepted here. Values not handled
                    // in the switch below end up treated as not active.
                    muObject = (Objects)miObjectType;

                    // Check the run id is exists in WF_RUN table for a given object id, object type.
                    odsDataSet = new DataSet();
                    // Filter parameters for the WF_RUN lookup. The object type is sent as its code
                    // string (Varchar), and the ID is sent as an Integer, both with an EqualTo
                    // comparison.
                    CSQLManager.MakeParm(ref odsDataSet, CEnumerator.Workflow.Columns.OBJECT_TYPE.ToString(), DBManager.DataTypes.Varchar,
                        CSQLManager.GetObjectTypeCode(muObject, Modules.BizLogic), DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref odsDataSet, CEnumerator.Workflow.Columns.OBJECT_ID.ToString(), DBManager.DataTypes.Integer,
                        miObjectID.ToString(), DBManager.DBOperators.EqualTo);
                    // A lookup that succeeds but leaves iRunID at 0 is treated the same as no run
                    // found.
                    if (new CDBManager(ref moBaton).GetFieldValue(CEnumerator.Table.WF_RUN.ToString(),
                        CEnumerator.Workflow.Columns.RUN_ID.ToString(), ref iRunID, odsDataSet) != ReturnCode.Success || iRunID < 1)
                    {
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(Modules.DBAccess, 137, null, 1)
                        , ""
                        , -1
                        , -1
                        , ""
                        , (int)CEnumerator.MessageCode.Error
                        , null
                        , CEnumerator.MessageType.Error
                        , null);
                        return ReturnCode.Fail;
                    }
                    else if (GetWFRunStatus(iRunID) != Workflow.Status.Active)
                    {
                        // The run exists but is not Active, for example one that has already
                        // finished.
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(Modules.BizLogic, 34, null, 1)
                        , ""
                        , -1
                        , -1
                        , ""
                        , (int)CEnumerator.MessageCode.Error
                        , null
                        , CEnumerator.MessageType.Error
                        , null);
                        return ReturnCode.Fail;
                    }
                    else
                    {
                        // Each type is checked against its own working status. WBS tasks must be
                        // InProgress, action items must be Assigned, and the other handled types
                        // must be Active.
                        switch (muObject)
                        {
                            case Objects.Document:
                                CDocument oDocument = new CDocument(ref moBaton);
                                bisActive = (oDocument.GetStatus(miObjectID) == Document.Status.Active);
                                break;
                            case Objects.WBS:
                                CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);
                                bisActive = (oWBS.GetStatus_Task(miObjectID) == Task.Status.InProgress);
                                break;
                            case Objects.ChangeRequest:
                                CChangeManagement oCM_CR = new CChangeManagement(ref moBaton);
                                bisActive = (oCM_CR.GetStatus_CR(miObjectID) == ChangeProposal.Status.Active);
                                break;
                            case Objects.ChangeNote:
                                CChangeManagement oCM_CN = new CChangeManagement(ref moBaton);
                                bisActive = (oCM_CN.GetStatus_CN(miObjectID) == ChangeNote.Status.Active);
                                break;
                            case Objects.ActionItem:
                                CMinutesOfMeeting oMOM = new CMinutesOfMeeting(ref moBaton);
                                bisActive = (oMOM.GetStatus_ActionItem(miObjectID) == ActionItem.Status.Assigned);
                                break;
                            case Objects.BillOfMaterial:
                                CPart oBOM = new CPart(ref moBaton);
                                bisActive = (oBOM.GetStatus(miObjectID) == Part.Status.Active);
                                break;
                            case Objects.ProductDefinition:
                                CProductStructure oProductStructure = new CProductStructure(ref moBaton);
                                bisActive = (oProductStructure.GetStatus(miObjectID) == ProductStructure.Status.Active);
                                break;
                            // Part, ECR, ECN and any unlisted type leave bisActive false. Such
                            // objects therefore always get message 30 below.
                            case Objects.Part:
                                break;
                            case Objects.ECR:
                                break;
                            case Objects.ECN:
                                break;
                            default:
                                break;
                        }
                        if (bisActive)
                        {
                            return ReturnCode.Success;
                        }
                        else
                        {
                            // The enum name is the message parameter, so Objects.Document is
                            // passed as "Document".
                            olstrMessageParams = new List<string>();
                            olstrMessageParams.Add(Convert.ToString(muObject));
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BizLogic, 30, olstrMessageParams, 1)
                             , ""
                             , -1
                             , -1
                             , ""
                             , (int)CEnumerator.MessageCode.Error
                             , null
                             , CEnumerator.MessageType.Error
                             , null);
                            return ReturnCode.Fail;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // The exception text is passed to message 1, and execution then falls through to
                // return meResult.
                olstrMessageParams = new List<string>();
                olstrMessageParams.Add(Ex.Message);
                moBaton.Messages.Add(
                        CMsgManager.GetMessage(Modules.BizLogic, 1, olstrMessageParams, 1)
                        , ""
                        , -1
                        , -1
                        , ""
                        , (int)CEnumerator.MessageCode.Error
                        , null
                        , CEnumerator.MessageType.Error
                        , null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                // Locals are cleared after the exit diagnosis is logged. This runs on every return
                // path, including early ones.
                oDiagnostics = null;
                olstrMessageParams = null;
                odsDataSet = null;
            }
            // Only reached after an exception, because every other path returns earlier.
            return meResult;
        }
        #endregion
    }
}
