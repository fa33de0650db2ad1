/*
 * Decides whether the current user, identified by moBaton.iUserId, may carry out a team-scoped
 * operation on a tender by counting rows in the tender management team and bid evaluator tables.
 * Permission kinds fall into a team-only group and a team-or-evaluator group, and any other kind
 * passes unchecked. The caller gets Success when allowed, Nothing when the tender has no relevant
 * list at all, or Error with message 157 queued on moBaton.Messages when the user is absent from
 * the lists that apply. Exceptions become Error with message 1, and diagnostics bracket every exit
 * through the finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CTender
    {

        /// <summary>
        /// The result is a ReturnCode rather than a bool, so callers must tell Nothing (no list to
        /// check against) apart from Error (checked and refused, or failed). Each query builds its
        /// filter parameters into a DataSet and hands it to GetRowCount along with the table name.
        /// </summary>
        public CEnumerator.ReturnCode CanUserDoThisOperation(int iTenderId, CEnumerator.Tender.TeamOperationsPermission eTeamOperationsPermission)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Success;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;

            List<string> oVariable = null;

            DataSet oDataset = null;
            // All four flags start true and are only ever set to false by a query, so a check that
            // is skipped can never cause a refusal.
            bool bIsTeamMember = true;
            bool bIsBidEvaluator = true;
            bool bIsOperationRelatedToTeam = true;
            bool bIsOperationRelatedToEvaluator = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfFunction);
                oDBManager = new CDBManager(ref moBaton);

                CTools oTools = new CTools(ref moBaton);

                switch (eTeamOperationsPermission)
                {
                    // These kinds need the tender to have a management team at all, and then need
                    // the user to be on it.
                    case CEnumerator.Tender.TeamOperationsPermission.AnyTeamMemberOnly:
                    case CEnumerator.Tender.TeamOperationsPermission.BidDraftingManager:
                    case CEnumerator.Tender.TeamOperationsPermission.BidDraftsOnly:
                    case CEnumerator.Tender.TeamOperationsPermission.BidReviewManager:
                    case CEnumerator.Tender.TeamOperationsPermission.FinalDecisionMakersOnly:
                    case CEnumerator.Tender.TeamOperationsPermission.Outsourced:
                    case CEnumerator.Tender.TeamOperationsPermission.TechAndRisk:
                        // A fresh DataSet is built before each query because MakeParm adds to the
                        // one passed by ref, and a reused set would keep the previous filters.
                        oDataset = new DataSet();
                        CSQLManager.MakeParm(ref oDataset, CEnumerator.Wrench.Tender.TENDER_ID.ToString(), CEnumerator.DBManager.DataTypes.number, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);

                        // Filtered by tender only, so a tender with no team rows yields Nothing
                        // here instead of a refusal.
                        if (oDBManager.GetRowCount(CEnumerator.Wrench.DatabaseTable.TENDER_MANAGEMENT_TEAM.ToString(), CEnumerator.Wrench.TenderManagementTeam.TENDER_ID.ToString(), oDataset) < 1)
                        {
                            eReturnCode = CEnumerator.ReturnCode.Nothing;
                            return eReturnCode;
                        }

                        oDataset = new DataSet();
                        CSQLManager.MakeParm(ref oDataset, CEnumerator.Wrench.Tender.TENDER_ID.ToString(), CEnumerator.DBManager.DataTypes.number, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        // The second parameter narrows the count to the current user, so zero rows
                        // means the user is not on this tender's team.
                        CSQLManager.MakeParm(ref oDataset, CEnumerator.Wrench.User.USER_ID.ToString(), CEnumerator.DBManager.DataTypes.number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);

                        if (oDBManager.GetRowCount(CEnumerator.Wrench.DatabaseTable.TENDER_MANAGEMENT_TEAM.ToString(), CEnumerator.Wrench.TenderManagementTeam.TENDER_ID.ToString(), oDataset) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 157), "", -1, -1, "", 1);
                            eReturnCode = CEnumerator.ReturnCode.Error;
                            return eReturnCode;
                        }
                        break;
                    // For these kinds either list can grant access, depending on which lists the
                    // tender actually has.
                    case CEnumerator.Tender.TeamOperationsPermission.BidEvaluationCreator:
                    case CEnumerator.Tender.TeamOperationsPermission.BidEvaluationManager:
                    case CEnumerator.Tender.TeamOperationsPermission.SalesProfessional:
                        oDataset = new DataSet();
                        CSQLManager.MakeParm(ref oDataset, CEnumerator.Wrench.Tender.TENDER_ID.ToString(), CEnumerator.DBManager.DataTypes.number, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);

                        if (oDBManager.GetRowCount(CEnumerator.Wrench.DatabaseTable.TENDER_MANAGEMENT_TEAM.ToString(), CEnumerator.Wrench.TenderManagementTeam.TENDER_ID.ToString(), oDataset) < 1)
                        {
                            bIsOperationRelatedToTeam = false;
                        }

                        oDataset = new DataSet();
                        CSQLManager.MakeParm(ref oDataset, CEnumerator.Wrench.Tender.TENDER_ID.ToString(), CEnumerator.DBManager.DataTypes.number, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);

                        // Same tender-only count, but against the evaluator table, to learn
                        // whether evaluators are defined for the tender.
                        if (oDBManager.GetRowCount(CEnumerator.Wrench.DatabaseTable.TENDER_BID_EVALUATORS.ToString(), CEnumerator.Wrench.TenderBidEvaluators.TENDER_ID.ToString(), oDataset) < 1)
                        {
                            bIsOperationRelatedToEvaluator = false;
                        }

                        // With neither list present there is nothing to check, and the caller
                        // receives Nothing.
                        if ((bIsOperationRelatedToTeam == false) && (bIsOperationRelatedToEvaluator == false))
                        {
                            eReturnCode = CEnumerator.ReturnCode.Nothing;
                            return eReturnCode;
                        }

                        // Membership is only queried for a list that exists, so bIsTeamMember
                        // stays true when the tender has no team.
                        if (bIsOperationRelatedToTeam == true)
                        {
                            oDataset = new DataSet();
                            CSQLManager.MakeParm(ref oDataset, CEnumerator.Wrench.Tender.TENDER_ID.ToString(), CEnumerator.DBManager.DataTypes.number, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                            CSQLManager.MakeParm(ref oDataset, CEnumerator.Wrench.User.USER_ID.ToString(), CEnumerator.DBManager.DataTypes.number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);

                            if (oDBManager.GetRowCount(CEnumerator.Wrench.DatabaseTable.TENDER_MANAGEMENT_TEAM.ToString(), CEnumerator.Wrench.TenderManagementTeam.TENDER_ID.ToString(), oDataset) < 1)
                            {
                                bIsTeamMember = false;
                            }
                        }

                        if (bIsOperationRelatedToEvaluator == true)
                        {
                            oDataset = new DataSet();
                            CSQLManager.MakeParm(ref oDataset, CEnumerator.Wrench.Tender.TENDER_ID.ToString(), CEnumerator.DBManager.DataTypes.number, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                            CSQLManager.MakeParm(ref oDataset, CEnumerator.Wrench.User.USER_ID.ToString(), CEnumerator.DBManager.DataTypes.number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);

                            if (oDBManager.GetRowCount(CEnumerator.Wrench.DatabaseTable.TENDER_BID_EVALUATORS.ToString(), CEnumerator.Wrench.TenderBidEvaluators.TENDER_ID.ToString(), oDataset) < 1)
                            {
                                bIsBidEvaluator = false;
                            }
                        }

                        // When both lists exist, being in either one is enough. For example, a
                        // team member who is not an evaluator leaves bIsTeamMember true and
                        // bIsBidEvaluator false, so this test fails and the method goes on.
                        if ((bIsOperationRelatedToTeam == true) && (bIsOperationRelatedToEvaluator == true) && (bIsTeamMember == false) && (bIsBidEvaluator == false))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 157), "", -1, -1, "", 1);
                            eReturnCode = CEnumerator.ReturnCode.Error;
                            return eReturnCode;
                        }

                        // Only the team list exists, so team membership alone decides.
                        if ((bIsOperationRelatedToTeam == true) && (bIsOperationRelatedToEvaluator == false) && (bIsTeamMember == false))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 157), "", -1, -1, "", 1);
                            eReturnCode = CEnumerator.ReturnCode.Error;
                            return eReturnCode;
                        }

                        // Only the evaluator list exists, so evaluator membership alone decides.
                        if ((bIsOperationRelatedToTeam == false) && (bIsOperationRelatedToEvaluator == true) && (bIsBidEvaluator == false))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 157), "", -1, -1, "", 1);
                            eReturnCode = CEnumerator.ReturnCode.Error;
                            return eReturnCode;
                        }
                        break;
                    // Permission kinds not listed above require no check and fall through to
                    // Success.
                    default:
                        break;
                }
            }
            catch (Exception oException)
            {
                // Any failure in a query or message lookup is reported as message 1 with the
                // exception text as its variable, and Error replaces whatever code had been set.
                oVariable = new List<string>();
                oVariable.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, oVariable), "", -1, -1, "", 1);
                eReturnCode = CEnumerator.ReturnCode.Error;
            }
            finally
            {
                // This runs on the early returns as well, so the end-of-function diagnosis is
                // recorded for every exit path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfFunction);
                oDiagnostics = null;
                oDBManager = null;
                oVariable = null;
            }

            // Reached with Success after a passing check or the default case, or with Error after
            // an exception.
            return eReturnCode;
        }
    }
}
