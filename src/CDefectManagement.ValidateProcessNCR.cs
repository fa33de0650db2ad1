/*
 * Decides whether a requested non-conformance report (NCR) status change may go ahead, by checking
 * it against the record stored in the database. It loads the stored status, approver, target date
 * and creation date for the NCR. It then checks the move from the stored status to the requested
 * status, using the approver id and membership in the NCR_RESOLVE_USERS and NCR_CLOSURE_USERS
 * tables. A move that is not allowed, or a role check that fails, returns at once with one error
 * message. After that, the approver, date, rectification and image checks each add their message
 * and clear a flag, so one call can report several problems. All messages go into the shared
 * moBaton.Messages collection, and the return code is Success only when every check passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.DefectManagement;
using Wrench_Utilities;
using System.Net.Mail;
using System.Net.NetworkInformation;
using Wrench_SQLBank;
using Wrench_MessageBank;
using DiagUtils = Wrench_Utilities.CDiagnostics;


namespace PelvaNix
{
    /// <summary>
    /// Summary description for CDefectManagement.
    /// </summary>
    public partial class CDefectManagement
    {
        /// <summary>
        /// Returns Success when the change in oNCRProcess may proceed, or when its header sets
        /// SKIP_VALIDATION to 1. Otherwise it returns TechnicalError, with the reasons added to
        /// moBaton.Messages for the caller to read.
        /// </summary>
        public CEnumerator.ReturnCode ValidateProcessNCR(NCRProcessLog oNCRProcess)
        {
            // Starts pessimistic: the only places that set Success are the SKIP_VALIDATION
            // shortcut and the final bContinue check, so any exception or early return yields
            // TechnicalError.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.TechnicalError;
            DiagUtils oDiagnosis = new DiagUtils(ref moBaton);
            CDBManager oDBManager = null;
            string sSQL = String.Empty;
            List<string> oMessageParam = null;
            CUtility oUtility = new CUtility(ref moBaton);
            // Cleared by the checks that gather errors after the transition switch; they keep
            // going instead of returning, so every such problem is reported in one pass.
            bool bContinue = true;
            // Groups three separate gaps (no target date, no closure users, no resolve users) so
            // that together they raise the single message 71.
            bool bResolverUserPresent = true;
            // The -1 starting values are replaced by int.TryParse, which writes 0 when parsing
            // fails, so an unreadable stored status reaches the switch as 0, not -1.
            int iSourceStatus = -1;
            int iTargetStatus = -1;
            string sWorkOrderIds = String.Empty;
            DataSet oDataSet = null;
            List<string> oWorkOrderIds = null;
            int iplant_id = -1;
            int iUserId = -1;
            // DateTime.MinValue works as the "no target date" marker; DateTime.TryParse also
            // writes MinValue on failure, so a NULL TARGET_DATE ends up here too.
            DateTime dtExpectedDated = DateTime.MinValue;
            DataSet oDSPlantId = null;
            bool bRectificationAllowed = false;
            DateTime dtcreatedon = DateTime.MinValue;
            try
            {
                // The Enter trace is paired with the Exit trace in the finally block, which also
                // runs for every early return inside the try.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // A null request cannot be checked, so it is rejected with message 2 before any
                // database work is done.
                if (oNCRProcess == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                }
                // SKIP_VALIDATION is compared as a nullable value: only exactly 1 bypasses every
                // check; null or any other value falls through to full validation.
                if (oNCRProcess.nCRProcessHeader.SKIP_VALIDATION != null && oNCRProcess.nCRProcessHeader.SKIP_VALIDATION == 1)
                {
                    return oReturnCode = CEnumerator.ReturnCode.Success;
                }

                oMessageParam = new List<string>();
                // NCR_ID.Value throws if NCR_ID has no value. A missing nCRProcessHeader also
                // throws on this path. Either case ends in the catch block and returns
                // TechnicalError.
                oMessageParam.Add(oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString());

                oDataSet = new DataSet();
                // The column list given to FilterFields must include every column read below by
                // name (NCR_STATUS, TARGET_DATE, APPROVER, ORDER_ID, CREATED_ON), or the row
                // indexers will throw.
                oDataSet = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, (int)CSQLManager.SQLBank.GetNCRProcessData, oMessageParam), "NCR_STATUS,TARGET_DATE,APPROVER,ORDER_ID,CREATED_ON"), false);
                // No dataset, no table or no row means the NCR id is unknown, so the request fails
                // with message 3; only the first row is used after this.
                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 3, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                }
                else
                {
                    // Fields are read through ToString, so a DBNull becomes an empty string and
                    // parses to 0. For example, a NULL APPROVER gives iUserId 0, which fails both
                    // the approver match and the iUserId < 1 check further down.
                    int.TryParse(oDataSet.Tables[0].Rows[0]["NCR_STATUS"].ToString(), out iSourceStatus);
                    int.TryParse(oDataSet.Tables[0].Rows[0]["APPROVER"].ToString(), out iUserId);
                    // The requested status comes from the incoming header, not from the database;
                    // a null NCR_STATUS throws here and ends in the catch block.
                    iTargetStatus = oNCRProcess.nCRProcessHeader.NCR_STATUS.Value;
                    int.TryParse(oDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iplant_id);
                    // A NULL or unparsable CREATED_ON leaves dtcreatedon at MinValue, which turns
                    // off the lower bound in the date validation further down.
                    DateTime.TryParse(oDataSet.Tables[0].Rows[0]["TARGET_DATE"].ToString(), out dtExpectedDated);
                    DateTime.TryParse(oDataSet.Tables[0].Rows[0]["CREATED_ON"].ToString(), out dtcreatedon);
                }
                // Transition table keyed by the stored status. Allowed targets: 1 to 2 or 6; 2 to
                // any status except 1 and 2; 3 to 2 or 4; 4 to 2, 3 or 5; 5 to 2 or 4; 6 to 2.
                // There is no default branch, so a stored status outside 1 to 6 (including 0 from
                // a failed parse) skips straight to the general checks.
                switch (iSourceStatus)
                {
                    case 1:
                        {
                            // From status 1, only moves to 2 or 6 are allowed, and only the
                            // approver stored on the NCR may make them.
                            if (iTargetStatus == 2 || iTargetStatus == 6)
                            {
                                if (iUserId != moBaton.iUserId)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 82, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                }
                            }
                            else
                            {
                                // Message 84 takes two parameters, the readable labels of the
                                // source and target status, so the user sees which move was
                                // refused.
                                oMessageParam = new List<string>();
                                oMessageParam.Add(GetStatusMessage(iSourceStatus));
                                oMessageParam.Add(GetStatusMessage(iTargetStatus));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 84, oMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                            }
                            break;
                        }
                    case 2:
                        {
                            // From status 2, a move back to 1 is refused. Targets not listed in
                            // this chain, such as 7, pass the switch with no role check.
                            if (iTargetStatus == 1)
                            {
                                oMessageParam = new List<string>();
                                oMessageParam.Add(GetStatusMessage(iSourceStatus));
                                oMessageParam.Add(GetStatusMessage(iTargetStatus));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 84, oMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                            }
                            else if (iTargetStatus == 6)
                            {
                                // Moving from 2 to 6 is limited to the stored approver, like the
                                // moves out of status 1, but fails with message 86.
                                if (iUserId != moBaton.iUserId)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 86, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                }
                            }
                            else if (iTargetStatus == 5)
                            {
                                // The move from 2 to 5 first requires the current user to have a
                                // row in NCR_CLOSURE_USERS for this NCR.
                                oDSPlantId = new DataSet();
                                CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                CSQLManager.MakeParm(ref oDSPlantId, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                if (oDBManager.GetRowCount("NCR_CLOSURE_USERS", "NCR_ID", oDSPlantId) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 90, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                }
                                // A fresh DataSet is built for each query because MakeParm adds to
                                // the set it is given, and leftover parameters from the previous
                                // check would narrow this one.
                                oDSPlantId = new DataSet();
                                CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                CSQLManager.MakeParm(ref oDSPlantId, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                CSQLManager.MakeParm(ref oDSPlantId, "IS_CLOSED", CEnumerator.DBManager.DataTypes.STRING, "1", CEnumerator.DBManager.DBOperators.EqualsSign);
                                // If this user has already closed (IS_CLOSED 1), the move is
                                // refused only while some other closure row for the NCR is still
                                // open. For example, with two closers where this user has closed
                                // and the other has not, message 104 is raised; once both have
                                // closed, the move passes.
                                if (oDBManager.GetRowCount("NCR_CLOSURE_USERS", "NCR_ID", oDSPlantId) > 0)
                                {
                                    oDSPlantId = new DataSet();
                                    CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                    CSQLManager.MakeParm(ref oDSPlantId, "IS_CLOSED", CEnumerator.DBManager.DataTypes.STRING, "0", CEnumerator.DBManager.DBOperators.EqualsSign);
                                    if (oDBManager.GetRowCount("NCR_CLOSURE_USERS", "NCR_ID", oDSPlantId) > 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 104, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                        return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                    }
                                }
                            }
                            else if (iTargetStatus == 4)
                            {
                                // Moving from 2 to 4 is allowed for a user listed as either a
                                // resolver or a closer; message 91 is raised only when the user is
                                // in neither table.
                                oDSPlantId = new DataSet();
                                CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                CSQLManager.MakeParm(ref oDSPlantId, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                if (oDBManager.GetRowCount("NCR_RESOLVE_USERS", "NCR_ID", oDSPlantId) < 1)
                                {
                                    oDSPlantId = new DataSet();
                                    CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                    CSQLManager.MakeParm(ref oDSPlantId, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                    if (oDBManager.GetRowCount("NCR_CLOSURE_USERS", "NCR_ID", oDSPlantId) < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 91, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                        return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                    }
                                }
                            }
                            else if (iTargetStatus == 2)
                            {
                                // Re-submitting status 2 while already in status 2 is refused with
                                // its own message 114, not the generic message 84.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 114, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                            }
                            else if (iTargetStatus == 3)
                            {
                                // Moving from 2 to 3 is blocked once any closure user has closed,
                                // whoever that user is. After that, the current user must also be
                                // a resolver.
                                oDSPlantId = new DataSet();
                                CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                CSQLManager.MakeParm(ref oDSPlantId, "IS_CLOSED", CEnumerator.DBManager.DataTypes.STRING, "1", CEnumerator.DBManager.DBOperators.EqualsSign);
                                if (oDBManager.GetRowCount("NCR_CLOSURE_USERS", "NCR_ID", oDSPlantId) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 119, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                }
                                oDSPlantId = new DataSet();
                                CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                CSQLManager.MakeParm(ref oDSPlantId, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                if (oDBManager.GetRowCount("NCR_RESOLVE_USERS", "NCR_ID", oDSPlantId) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 91, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                }
                            }
                            break;
                        }
                    case 3:
                        {
                            // From status 3, only moves to 4 or 2 are allowed, and both require
                            // the current user to be a resolver for this NCR.
                            if (iTargetStatus != 4 && iTargetStatus != 2)
                            {
                                oMessageParam = new List<string>();
                                oMessageParam.Add(GetStatusMessage(iSourceStatus));
                                oMessageParam.Add(GetStatusMessage(iTargetStatus));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 84, oMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                            }
                            else
                            {
                                oDSPlantId = new DataSet();
                                CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                CSQLManager.MakeParm(ref oDSPlantId, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                if (oDBManager.GetRowCount("NCR_RESOLVE_USERS", "NCR_ID", oDSPlantId) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 91, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                }
                            }
                            break;
                        }
                    case 4:
                        {
                            // From status 4, a move to 5 or 2 requires a closure user. The failure
                            // message depends on the target: 90 for 5, 92 for 2.
                            if (iTargetStatus == 5 || iTargetStatus == 2)
                            {
                                oDSPlantId = new DataSet();
                                CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                CSQLManager.MakeParm(ref oDSPlantId, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                if (oDBManager.GetRowCount("NCR_CLOSURE_USERS", "NCR_ID", oDSPlantId) < 1)
                                {
                                    if (iTargetStatus == 5)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 90, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                        return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 92, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                        return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                    }
                                }
                                else if (iTargetStatus == 5)
                                {
                                    // Unlike the move from 2 to 5, the move from 4 to 5 is refused
                                    // as soon as this user's own closure row is closed, whether or
                                    // not other closers are still open.
                                    oDSPlantId = new DataSet();
                                    CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                    CSQLManager.MakeParm(ref oDSPlantId, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                    CSQLManager.MakeParm(ref oDSPlantId, "IS_CLOSED", CEnumerator.DBManager.DataTypes.STRING, "1", CEnumerator.DBManager.DBOperators.EqualsSign);
                                    if (oDBManager.GetRowCount("NCR_CLOSURE_USERS", "NCR_ID", oDSPlantId) > 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 104, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                        return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                    }
                                }
                            }
                            else if (iTargetStatus == 3)
                            {
                                // Moving from 4 back to 3 requires a resolver; this path uses
                                // message 88, where other resolver checks use 91.
                                oDSPlantId = new DataSet();
                                CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                CSQLManager.MakeParm(ref oDSPlantId, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                if (oDBManager.GetRowCount("NCR_RESOLVE_USERS", "NCR_ID", oDSPlantId) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 88, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                }
                            }
                            else
                            {
                                oMessageParam = new List<string>();
                                oMessageParam.Add(GetStatusMessage(iSourceStatus));
                                oMessageParam.Add(GetStatusMessage(iTargetStatus));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 84, oMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                            }
                            break;
                        }
                    case 5:
                        {
                            // From status 5, a move to 2 or 4 is open only to a closure user. A
                            // repeat move to 5 gets message 48, and any other target gets the
                            // generic message 84.
                            if (iTargetStatus == 2 || iTargetStatus == 4)
                            {
                                oDSPlantId = new DataSet();
                                CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                CSQLManager.MakeParm(ref oDSPlantId, "USER_ID", CEnumerator.DBManager.DataTypes.STRING, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                                if (oDBManager.GetRowCount("NCR_CLOSURE_USERS", "NCR_ID", oDSPlantId) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 92, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                }
                            }
                            else if (iTargetStatus == 5)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 48, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                            }
                            else
                            {
                                oMessageParam = new List<string>();
                                oMessageParam.Add(GetStatusMessage(iSourceStatus));
                                oMessageParam.Add(GetStatusMessage(iTargetStatus));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 84, oMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                            }
                            break;
                        }
                    case 6:
                        {
                            // From status 6, the only allowed move is to 2, and only the stored
                            // approver may make it.
                            if (iTargetStatus == 2)
                            {
                                if (iUserId != moBaton.iUserId)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 92, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                                }
                            }
                            else
                            {
                                oMessageParam = new List<string>();
                                oMessageParam.Add(GetStatusMessage(iSourceStatus));
                                oMessageParam.Add(GetStatusMessage(iTargetStatus));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 84, oMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                return oReturnCode = CEnumerator.ReturnCode.TechnicalError;
                            }
                            break;
                        }
                }
                #region Check Approver is applicable or not

                // Any move into status 2 needs the NCR to have a valid approver, a target date, at
                // least one closure user and at least one resolver. These checks collect errors
                // and do not return early.
                if (iTargetStatus == 2)
                {
                    // The approver check is separate from bResolverUserPresent, so a missing
                    // approver raises message 94 on its own and can appear alongside message 71.
                    if (iUserId < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 94, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        bContinue = false;
                    }
                    if (dtExpectedDated == DateTime.MinValue)
                    {
                        bResolverUserPresent = false;
                        bContinue = false;

                    }
                    // This count filters only on NCR_ID, because it asks whether anyone is
                    // assigned, not whether the current user is.
                    oDSPlantId = new DataSet();
                    CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                    if (oDBManager.GetRowCount("NCR_CLOSURE_USERS", "NCR_ID", oDSPlantId) < 1)
                    {
                        bResolverUserPresent = false;
                        bContinue = false;

                    }
                    oDSPlantId = new DataSet();
                    CSQLManager.MakeParm(ref oDSPlantId, "NCR_ID", CEnumerator.DBManager.DataTypes.STRING, oNCRProcess.nCRProcessHeader.NCR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualsSign);
                    if (oDBManager.GetRowCount("NCR_RESOLVE_USERS", "NCR_ID", oDSPlantId) < 1)
                    {
                        bResolverUserPresent = false;
                        bContinue = false;
                    }
                    // One message 71 covers however many of the three gaps were found; the message
                    // alone does not tell which one failed.
                    if (!bResolverUserPresent)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 71, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    }
                }
                #endregion Check Approver is applicable or not

                #region Dates Validation
                // When closing (target 5), a supplied ACTUAL_FINISH_DATE must fall between the
                // NCR's creation date and today, inclusive. Only the date parts are compared. For
                // example, created on the 10th with a finish on the 9th raises message 133, and a
                // finish tomorrow raises message 130. A null or MinValue finish date skips this
                // check.
                if (iTargetStatus == 5)
                {
                    if (oNCRProcess.nCRProcessHeader.ACTUAL_FINISH_DATE != null && oNCRProcess.nCRProcessHeader.ACTUAL_FINISH_DATE.Value != DateTime.MinValue)
                    {
                        if (oNCRProcess.nCRProcessHeader.ACTUAL_FINISH_DATE.Value.Date < dtcreatedon.Date)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 133, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            bContinue = false;
                        }
                        else if (oNCRProcess.nCRProcessHeader.ACTUAL_FINISH_DATE.Value.Date > DateTime.Today.Date)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 130, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            bContinue = false;
                        }
                    }
                }
                #endregion Dates Validation

                #region Rectification Validations
                // Rectification data is accepted only when moving from 2 or 3 to 4 or 5. Since the
                // switch already refuses 3 to 5, only 2 to 4, 2 to 5 and 3 to 4 get this far with
                // it allowed.
                if ((iSourceStatus == 2 || iSourceStatus == 3) && (iTargetStatus == 4 || iTargetStatus == 5))
                {
                    bRectificationAllowed = true;
                }
                // Outside those moves, a non-null RECTIFICATION_STATUS raises message 74, and
                // non-empty RECTIFICATION_REMARKS raise message 75. For example, moving from 4 to
                // 5 with remarks filled in is refused with message 75.
                if (!bRectificationAllowed)
                {
                    if (oNCRProcess.nCRProcessHeader.RECTIFICATION_STATUS != null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 74, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        bContinue = false;
                    }
                    if (!string.IsNullOrEmpty(oNCRProcess.nCRProcessHeader.RECTIFICATION_REMARKS))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 75, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        bContinue = false;
                    }
                }
                #endregion Rectification Validations

                #region Images Attached
                // Images may be attached only when the target status is 4 or 5. Any other target
                // with a non-empty image list is refused with message 76; a null or empty list
                // always passes.
                if (!(iTargetStatus == 4 || iTargetStatus == 5))
                {
                    if (oNCRProcess.nCRProcessImages != null && oNCRProcess.nCRProcessImages.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 76, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        bContinue = false;
                    }
                }
                #endregion Images Attached

                // Reaching this line means no early return happened, so bContinue alone decides
                // whether the gathered checks all passed.
                if (bContinue)
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                // Any exception, including one from a missing nullable value or a failed query, is
                // turned into message 1 carrying the exception text. The return code stays
                // TechnicalError.
                oMessageParam = new List<string>();
                oMessageParam.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, 1, oMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every exit path, including early returns, so each Enter trace gets a
                // matching Exit trace.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnosis = null;
                oDBManager = null;
                oMessageParam = null;
                oWorkOrderIds = null;
                oDataSet = null;
            }

            // Reached after normal completion or a caught exception; the early returns inside the
            // try have already set oReturnCode themselves.
            return oReturnCode;
        }
    }
}
