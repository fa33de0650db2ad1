/*
 * Decides whether a login may view or copy a document, or holds a genealogy-level right, by
 * combining database lookups with the class's GetSecurityAccess.
 * CheckWrenchCorrespondenceViewCopySecurity is the main path. It grants correspondence senders at
 * once, then branches on document status. Along the way it uses GetGroupId to find the login's
 * group and, for approved documents, CheckUserInCreatorOrCreatorGroup as a last resort.
 * CheckGenealogySecurity wraps GetSecurityAccess for a genealogy node and records a denial message
 * on the shared moBaton. Every method opens a CDiagnostics trace on moBaton and closes it in a
 * finally block, so the trace ends on early returns and exceptions alike.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Document;
using Message = Wrench_MessageBank.CMsgManager;
using Security = Wrench_Shared.CEnumerator.Document.Security;
using DocumentStatus = Wrench_Shared.CEnumerator.Document.DocumentStatus;

namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Returns the genealogy-level access of sLoginName to node iGenoKey for the given security
        /// type. A denial, or an unspecified result when bNeedReturnUnSpecifiedStatus is false,
        /// comes back as Denied with a message on moBaton. There is no catch here, so validation
        /// and lookup exceptions reach the caller after the finally block runs.
        /// </summary>
        public SecurityAccess CheckGenealogySecurity<T>(int iGenoKey,
            T eSecurityType, string sLoginName, bool bNeedReturnUnSpecifiedStatus = false)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            SecurityAccess eSecurityRights = SecurityAccess.Unspecified;
            DataSet oData;
            List<string> lsParam;
            string sSubcription = string.Empty;
            string sGenealogyString = string.Empty;
            try
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.BizLogic);
                // A null, empty or whitespace-only login, or a negative key, throws before any
                // lookup; key 0 passes, so iGenoKey = -1 fails but 0 is checked.
                if (sLoginName == null || string.IsNullOrEmpty(sLoginName) || sLoginName.Trim().Length == 0
                    || iGenoKey < 0)
                {
                    throw new NucleusException(Message.GetMessage((int)Modules.CommonDialogs,
                            2, null, 1));
                }

                // The trailing 0 sits where the view/copy check passes the document id;
                // sSubcription is filled by the call and later names the subscription in the
                // denial message.
                eSecurityRights = GetSecurityAccess(SecurityLevel.GenealogyRightLevel,
                            eSecurityType, sLoginName, ref sSubcription, iGenoKey, 0);

                // Unspecified is folded into Denied unless the caller asked to see it; with the
                // flag true an Unspecified result skips this block and is returned as is.
                if (
                    (eSecurityRights == SecurityAccess.Denied) ||
                    (eSecurityRights == SecurityAccess.Unspecified && !bNeedReturnUnSpecifiedStatus)
                    )
                {
                    eSecurityRights = SecurityAccess.Denied;
                    // The genealogy string is read only to word the denial message; if that read
                    // fails the method throws instead of returning Denied.
                    oData = new DataSet();
                    CSQLManager.MakeParm(ref oData, "GENO_KEY", DBManager.DataTypes.Integer,
                                        iGenoKey.ToString(), DBManager.DBOperators.Equal);
                    if (new CDBManager(ref moBaton).GetFieldValue("GENEALOGY",
                        "GENEALOGY_STRING", ref sGenealogyString, oData) != 
                        ReturnCode.Success)
                    {
                        throw new NucleusException(Message.GetMessage(
                        (int)Modules.Nucleus, 3, null, 1));
                    }
                    else
                    {
            
                        // Message 12 takes its two parameters in this order: subscription first,
                        // genealogy string second.
                        lsParam = new List<string>();
                        lsParam.Add(sSubcription);
                        lsParam.Add(sGenealogyString);
                        // The message is appended to moBaton.Messages rather than returned, so the
                        // caller sees only Denied and must read the baton for the reason.
                        moBaton.Messages.Add(Message.GetMessage((int)Modules.CommonDialogs,
                                12, lsParam, 1));
                        return eSecurityRights;
                    }
                }
            }
            finally
            {
                // clean up
                loDiag.WrenchDiagnosis(DiagnosisTrigger.Complete);
                loDiag = null;
                oData = null;
                lsParam = null;
            }
            // Reached when access was neither denied nor folded, e.g. Granted, or Unspecified with
            // the flag set.
            return eSecurityRights;
        }

        /// <summary>
        /// Decides view or copy access of sLoginName to document iObjectId and returns Granted,
        /// Denied, or Unspecified when the non-approved path finds no reason to deny. Some denials
        /// also set sErrorMessage. Errors throw NucleusException to the caller, since there is no
        /// catch.
        /// </summary>
        public SecurityAccess CheckWrenchCorrespondenceViewCopySecurity(int iObjectId, string sLoginName, ref CMessage sErrorMessage, Document.Security enSecurityType)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDB = new CDBManager(ref moBaton);
            CGenealogy loGeno = new CGenealogy(ref moBaton);
            CWorkflow oWorkflow = new CWorkflow(ref moBaton);

            SecurityAccess eSecurityRights = SecurityAccess.Unspecified;
            SecurityAccess eIsCreatorSecurityRights = SecurityAccess.Unspecified;
            Document.Security oSecurity = Document.Security.Viewable;
            List<string> lsParams;
            int iDocStatus = -1;
            int iDocId = -1;
            int iGroupPermission = -1;
            int iFetchMode = -1;
            int iConfidentialMode = -1;
            int iCanViewAutoDraftToAll = -1;
            string sSQL = string.Empty;
            string sSubscription = string.Empty;
            DataSet oCreatorData = null;
            DataSet oCreatorDocParamData = null;
            DataSet oWorkflowAgentCountData = null;
            DataSet oDataFromCorrespondenceUsers = null;
            DataSet oDataConfidentialCorrespondenceUsers = null;
            string sGroupIdThatLoginDoingWith = string.Empty;
            List<string> lsParam = null;
            int iCntCorrespondenceUsers = -1;

            try
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.BizLogic);
                // A login that sent correspondence on this document, matched by IDOC_ID and
                // MAIL_FROM, is granted before any status or confidentiality check.
                oDataFromCorrespondenceUsers = new DataSet();
                CSQLManager.MakeParm(ref oDataFromCorrespondenceUsers, "IDOC_ID", DBManager.DataTypes.Integer,
                            iObjectId.ToString(), DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataFromCorrespondenceUsers, "MAIL_FROM", DBManager.DataTypes.String, sLoginName,
                                DBManager.DBOperators.Equal);

                if (loDB.GetRowCount("DOC_CORRESPONDENCE", "CORR_ID", oDataFromCorrespondenceUsers) > 0)
                {
                    eSecurityRights = SecurityAccess.Granted;
                    return eSecurityRights;
                }

                #region genealogy security check
                // iDocId starts at -1, so this always runs and turns the document id into its
                // genealogy key for the later GetSecurityAccess call.
                if (iDocId == -1)
                {
                    CGenealogy loGeno1 = new CGenealogy(ref moBaton);
                    iDocId = loGeno1.GetObjectGenokey(Objects.Document, iObjectId);
                }
                // The group code feeds query 30; a login without a group stops the whole check
                // with an exception.
                if (GetGroupId(ref sGroupIdThatLoginDoingWith, sLoginName) != ReturnCode.Success)
                {
                    throw new NucleusException(Message.GetMessage((int)Modules.CommonDialogs,
                        2, null, 1));
                }
                #endregion
                #region User is from creator or creator group?

                lsParams = new List<string>();
                lsParams.Add(iObjectId.ToString());
                // FilterFields trims document query 1 to the five columns read below; a missing
                // document row throws rather than denying.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DocManager, 1, lsParams),
                    "DOC_STATUS, CREATED_BY,CAN_VIEW_AUTO_DRAFT_TO_ALL,FETCH_MODE,IS_CONFIDENTIAL");
                oCreatorData = new DataSet();
                oCreatorData = loDB.GetData(sSQL, false);

                if (oCreatorData == null || oCreatorData.Tables.Count <= 0
                    || oCreatorData.Tables[0].Rows.Count <= 0)
                {
                    throw new NucleusException(Message.GetMessage(
                    (int)Modules.DocManager, 2, null, 1));
                }

                // int.TryParse leaves 0 on failure, so an unparsable DOC_STATUS is switched on as
                // 0.
                int.TryParse(oCreatorData.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out iDocStatus);
                int.TryParse(oCreatorData.Tables[0].Rows[0]["CAN_VIEW_AUTO_DRAFT_TO_ALL"].ToString(), out iCanViewAutoDraftToAll);

                // FETCH_MODE and IS_CONFIDENTIAL are parsed only when non-empty; a NULL column
                // gives an empty string, so the value stays -1 rather than the 0 a failed TryParse
                // would give.
                if (oCreatorData.Tables[0].Rows[0]["FETCH_MODE"].ToString().Length > 0)
                {
                    int.TryParse(oCreatorData.Tables[0].Rows[0]["FETCH_MODE"].ToString(), out iFetchMode);
                }
                if (oCreatorData.Tables[0].Rows[0]["IS_CONFIDENTIAL"].ToString().Length > 0)
                {
                    int.TryParse(oCreatorData.Tables[0].Rows[0]["IS_CONFIDENTIAL"].ToString(), out iConfidentialMode);
                }

                oWorkflowAgentCountData = null;
                // Approved and ApprovedRestricted documents go through user, group and creator
                // rules; every other status goes to the creator, workflow and confidentiality
                // rules in default.
                switch (iDocStatus)
                {
                    case (int)Document.DocumentStatus.Approved:
                    case (int)Document.DocumentStatus.ApprovedRestricted:
                        // For a confidential approved document, query 267 returns a CNT for this
                        // document and login; a count of 0 denies with message 43 before any other
                        // rule.
                        if (iConfidentialMode == (int)IsConfidential.Yes) 
                        {
                            lsParams = new List<string>();
                            lsParams.Add(iObjectId.ToString());
                            lsParams.Add(sLoginName);
                            sSQL = CSQLManager.GetSQL(Modules.DocManager, 267, lsParams);
                            oDataConfidentialCorrespondenceUsers = new DataSet();
                            oDataConfidentialCorrespondenceUsers = loDB.GetData(sSQL, false);

                            // A result with no row throws; only a row is counted. A CNT that fails
                            // to parse also reads as 0 and denies.
                            if (oDataConfidentialCorrespondenceUsers == null || 
                                oDataConfidentialCorrespondenceUsers.Tables.Count <= 0 ||
                                oDataConfidentialCorrespondenceUsers.Tables[0].Rows.Count <= 0)
                            {
                                throw new NucleusException(Message.GetMessage((int)Modules.DocManager,
                                2, null, 1));
                            }

                            int.TryParse(oDataConfidentialCorrespondenceUsers.Tables[0].Rows[0]["CNT"].ToString(), out iCntCorrespondenceUsers);

                            if (iCntCorrespondenceUsers == 0)
                            {
                                sErrorMessage = Message.GetMessage(
                                    (int)Modules.CommonDialogs, 43, lsParam, 1);
                                eSecurityRights = SecurityAccess.Denied;
                                //No Access
                                return eSecurityRights;
                            }
                        }

                        //1 -Two users have CHECK_USER access, then we use this access.
                        lsParams = new List<string>();
                        sSQL = string.Empty;
                        lsParams.Add(iObjectId.ToString());
                        lsParams.Add(sLoginName);
                        // Query 29 is per login: a first row with a non-empty CHECK_USER grants at
                        // once, without any genealogy check.
                        sSQL = CSQLManager.GetSQL(Modules.CommonDialogs, 29, lsParams);
                        oWorkflowAgentCountData = null;
                        oWorkflowAgentCountData = new DataSet();
                        oWorkflowAgentCountData = loDB.GetData(sSQL, false);

                        // Zero rows is not an error here; only a null result or no table throws,
                        // and an empty table falls through to the group check.
                        if (oWorkflowAgentCountData == null ||
                            oWorkflowAgentCountData.Tables.Count <= 0)
                        {
                            throw new NucleusException(Message.GetMessage(
                            (int)Modules.DocManager, 2, null, 1));
                        }

                        // Only the first row's CHECK_USER is tested; an empty value there counts
                        // as no match.
                        if (oWorkflowAgentCountData.Tables[0].Rows.Count > 0
                         && oWorkflowAgentCountData.Tables[0].Rows[0]["CHECK_USER"].ToString().Length > 0)
                        {
                            eSecurityRights = SecurityAccess.Granted;
                            return eSecurityRights;
                        }

                        //2 - Doc Access
                        lsParams = new List<string>();
                        sSQL = string.Empty;

                        oWorkflowAgentCountData = new DataSet();
                        lsParams.Add(iObjectId.ToString());
                        lsParams.Add(sGroupIdThatLoginDoingWith);
                        // Query 30 repeats the test for the login's group; a match alone is not
                        // enough and must also pass the genealogy check below.
                        sSQL = CSQLManager.GetSQL(Modules.CommonDialogs, 30, lsParams);
                        oWorkflowAgentCountData = loDB.GetData(sSQL, false);

                        if (oWorkflowAgentCountData == null ||
                            oWorkflowAgentCountData.Tables.Count <= 0)
                        {
                            throw new NucleusException(Message.GetMessage(
                            (int)Modules.DocManager, 2, null, 1));
                        }

                        if (oWorkflowAgentCountData.Tables[0].Rows.Count > 0
                         && oWorkflowAgentCountData.Tables[0].Rows[0]["CHECK_USER"].ToString().Length > 0)
                        {
                            // oSecurity is fixed at Viewable, so this check asks for view rights
                            // even when enSecurityType is Copyable.
                            eSecurityRights = GetSecurityAccess(SecurityLevel.GenealogyRightLevel, oSecurity,
                            sLoginName, ref sSubscription, iDocId, iObjectId);
                            if (eSecurityRights == SecurityAccess.Granted)
                            {
                                return eSecurityRights;
                            }
                            // Any result other than Granted, including Unspecified, becomes Denied
                            // here.
                            eSecurityRights = SecurityAccess.Denied;
                        }
                        else
                        {
                            //Deny the user
                            eSecurityRights = SecurityAccess.Denied;
                            //no access
                        }
                        if (eSecurityRights != SecurityAccess.Denied)
                        {
                            break;
                        }

                        // When the system setting CREATOR_USERS_GROUP_PERMISSION is Yes and the
                        // document has a creator, the creator rule gets the final word, with its
                        // genealogy check turned off.
                        loDB.GetFieldValue("SYS_CONFIG",
                            "CREATOR_USERS_GROUP_PERMISSION",
                            ref iGroupPermission, null);

                        if (iGroupPermission == (int)YesNo.Yes && oCreatorData.Tables[0].Rows[0]["CREATED_BY"] != DBNull.Value)
                        {
                            // Success returns whatever the creator check decided, Granted or
                            // Denied; a GeneralError from it is turned into an exception.
                            if (CheckUserInCreatorOrCreatorGroup(sLoginName, iObjectId, false,
                            ref eIsCreatorSecurityRights) == ReturnCode.Success)
                            {
                                return eIsCreatorSecurityRights;
                            }
                            else
                            {
                                //Some logical problem has happened.
                                throw new NucleusException(Message.GetMessage(
                                (int)Modules.DocManager, 2, null, 1));
                            }
                        }
                        // Leaves the switch with eSecurityRights still Denied from the group step.
                        break;
                    default:
                        // A NULL creator skips the creator, workflow and auto-draft rules and goes
                        // straight to the confidentiality check.
                        if (oCreatorData.Tables[0].Rows[0]["CREATED_BY"] != DBNull.Value)
                        {
                            // The creator match ignores case by upper-casing both sides, e.g.
                            // CREATED_BY "abc" matches login "ABC".
                            if (string.Compare(oCreatorData.Tables[0].Rows[0]["CREATED_BY"].ToString().ToUpper(), sLoginName.ToUpper()) == 0)
                            {
                                eSecurityRights = SecurityAccess.Granted;
                                return eSecurityRights;
                            }
                            else
                            {
                                // The active-workflow check uses sLoginName, the login being
                                // checked.
                                if (oWorkflow.IsActiveUser(iObjectId, Objects.Document,
                                    sLoginName, ref oCreatorDocParamData, false) == true)
                                {
                                    eSecurityRights = SecurityAccess.Granted;
                                    return eSecurityRights;
                                }
                                else
                                {
                                    // Non-creators outside the workflow are denied with message 41
                                    // only for documents whose fetch mode is
                                    // AutoDraftToCorrespondenceUsers, with "viewed" or "copied"
                                    // filling its parameter; any other security type falls through
                                    // to the confidentiality check.
                                    if (iFetchMode == (int)FetchMode.AutoDraftToCorrespondenceUsers)
                                    {
                                        if (enSecurityType == Document.Security.Viewable)
                                        {
                                            lsParams = new List<string>();
                                            lsParams.Add("viewed");
                                            sErrorMessage = Message.GetMessage(
                                                (int)Modules.CommonDialogs, 41, lsParams, 1);
                                            eSecurityRights = SecurityAccess.Denied;
                                            return eSecurityRights;
                                        }
                                        else if (enSecurityType == Document.Security.Copyable)
                                        {
                                            // security for copy workflow
                                            lsParams = new List<string>();
                                            lsParams.Add("copied");
                                            sErrorMessage = Message.GetMessage(
                                                (int)Modules.CommonDialogs, 41, lsParams, 1);
                                            eSecurityRights = SecurityAccess.Denied;
                                            return eSecurityRights;
                                        }
                                    }
                                }
                            }
                        }

                        // This path's confidentiality check uses query 266, not 267 as on the
                        // approved path; CNT 0 denies with message 43.
                        if (iConfidentialMode == (int)IsConfidential.Yes)
                        {
                            lsParams = new List<string>();
                            lsParams.Add(iObjectId.ToString());
                            lsParams.Add(sLoginName);
                            sSQL = CSQLManager.GetSQL(Modules.DocManager, 266, lsParams);
                            oDataConfidentialCorrespondenceUsers = new DataSet();
                            oDataConfidentialCorrespondenceUsers = loDB.GetData(sSQL, false);

                            if (oDataConfidentialCorrespondenceUsers == null ||
                                oDataConfidentialCorrespondenceUsers.Tables.Count <= 0 ||
                                oDataConfidentialCorrespondenceUsers.Tables[0].Rows.Count <= 0)
                            {
                                throw new NucleusException(Message.GetMessage((int)Modules.DocManager,
                                2, null, 1));
                            }

                            int.TryParse(oDataConfidentialCorrespondenceUsers.Tables[0].Rows[0]["CNT"].ToString(), out iCntCorrespondenceUsers);

                            if (iCntCorrespondenceUsers == 0)
                            {
                                sErrorMessage = Message.GetMessage(
                                    (int)Modules.CommonDialogs, 43, lsParam, 1);
                                eSecurityRights = SecurityAccess.Denied;
                                //No Access
                                return eSecurityRights;
                            }
                        }
                        // Leaving here without a denial returns eSecurityRights still Unspecified,
                        // so for these statuses the caller decides what Unspecified means.
                        break;
                }
                #endregion
            }
            finally
            {
                // clean up
                loDiag.WrenchDiagnosis(DiagnosisTrigger.Complete);
                loDiag = null;
                oWorkflow = null;
                oCreatorData = null;
                oCreatorDocParamData = null;
                oWorkflowAgentCountData = null;
                oDataFromCorrespondenceUsers = null;
                oDataConfidentialCorrespondenceUsers = null;
                loDB = null;
                lsParams = null;
            }
            // Reached only through a break: Denied from the approved path, Unspecified from
            // default.
            return eSecurityRights;
        }

        /// <summary>
        /// Reports through eSecurityAccess whether the login created document iObjectId or has a
        /// group match; the return code only says whether the check ran. With
        /// bCheckGenealogySecurity true, a group match also needs Viewable genealogy rights.
        /// </summary>
        public ReturnCode CheckUserInCreatorOrCreatorGroup(string sLoginName, int iObjectId,
            bool bCheckGenealogySecurity, ref SecurityAccess eSecurityAccess)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDB = new CDBManager(ref moBaton);
            CGenealogy loGeno = new CGenealogy(ref moBaton);

            ReturnCode eReturnCode = ReturnCode.GeneralError;
            List<string> lsParams;
            Document.Security oSecurity = Document.Security.Viewable;
            List<string> lsError = null;
            int iDocId = -1;
            string sSQL = string.Empty;
            string sGroupIdThatLoginDoingWith = string.Empty;
            string sSubscription = string.Empty;
            DataSet oCreator, oData;
            try
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.BizLogic);
                #region
                //Check Security
                if (iDocId == -1)
                {
                    // iDocId is -1 on entry, so the genealogy key is always looked up, though only
                    // the genealogy branch uses it.
                    CGenealogy loGeno1 = new CGenealogy(ref moBaton);
                    iDocId = loGeno1.GetObjectGenokey(Objects.Document, iObjectId);
                }

                // A login without a group throws, which the catch below turns into GeneralError
                // with the message text in moBaton.
                if (GetGroupId(ref sGroupIdThatLoginDoingWith, sLoginName) != ReturnCode.Success)
                {
                    throw new NucleusException(Message.GetMessage((int)Modules.CommonDialogs,
                        2, null, 1));
                }
                #endregion
                lsParams = new List<string>();
                lsParams.Add(iObjectId.ToString());
                // Only CREATED_BY is read; a missing document row throws and ends as GeneralError.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.DocManager, 1, lsParams),
                    "CREATED_BY");
                oCreator = new DataSet();
                oCreator = loDB.GetData(sSQL, false);

                if (oCreator == null || oCreator.Tables.Count <= 0
                    || oCreator.Tables[0].Rows.Count <= 0)
                {
                    throw new NucleusException(Message.GetMessage(
                    (int)Modules.DocManager, 2, null, 1));
                }


                // With a NULL creator the method returns Success but leaves eSecurityAccess as the
                // caller passed it in.
                if (oCreator.Tables[0].Rows[0]["CREATED_BY"] != DBNull.Value)
                {
                    // Compare with ignoreCase true gives the same case-insensitive match as the
                    // upper-case compare in the view/copy check.
                    if (string.Compare(oCreator.Tables[0].Rows[0]["CREATED_BY"].ToString(),
                        sLoginName, true) == 0)
                    {
                        eSecurityAccess = SecurityAccess.Granted;
                        eReturnCode = ReturnCode.Success;
                        return eReturnCode;
                    }
                    else
                    {
                        oData = new DataSet();
                        lsParams = new List<string>();
                        sSQL = string.Empty;
                        lsParams.Add(iObjectId.ToString());
                        lsParams.Add(sGroupIdThatLoginDoingWith);
                        // Query 31, keyed on document and group, is the group rule; zero rows is a
                        // normal denial, while a null result or no table throws.
                        sSQL = CSQLManager.GetSQL(Modules.CommonDialogs, 31, lsParams);
                        oData = loDB.GetData(sSQL, false);
                        if (oData == null || oData.Tables.Count <= 0)
                        {
                            throw new NucleusException(Message.GetMessage((int)Modules.CommonDialogs, 2, null, 1));
                        }
                        if (oData.Tables[0].Rows.Count > 0 && oData.Tables[0].Rows[0]["CHECK_USER"].ToString().Length > 0)
                        {
                            if (bCheckGenealogySecurity)
                            {
                                eSecurityAccess = GetSecurityAccess(SecurityLevel.GenealogyRightLevel, oSecurity,
                                sLoginName, ref sSubscription, iDocId, iObjectId);
                                if (eSecurityAccess == SecurityAccess.Granted)
                                {
                                    eReturnCode = ReturnCode.Success;
                                    return eReturnCode;
                                }
                                //Defensive coding, reset the access to denied,
                                eSecurityAccess = SecurityAccess.Denied;
                                // Denied still returns Success, since the check itself completed.
                                eReturnCode = ReturnCode.Success;
                                return eReturnCode;
                            }
                            //Full access, just case
                            eSecurityAccess = SecurityAccess.Granted;
                            eReturnCode = ReturnCode.Success;
                            return eReturnCode;
                        }
                        // No group match: Denied with Success.
                        eSecurityAccess = SecurityAccess.Denied;
                        eReturnCode = ReturnCode.Success;
                        return eReturnCode;
                    }

                }
                eReturnCode = ReturnCode.Success;
            }

            #region exception
            catch (Exception ex)
            {
                // Every failure, including the NucleusExceptions thrown above, ends here as
                // GeneralError with the exception text wrapped in message 1 on moBaton;
                // eSecurityAccess keeps whatever it held.
                eReturnCode = ReturnCode.GeneralError;
                lsError = new List<string>();
                lsError.Add(ex.Message);
                moBaton.Messages.Add(Message.GetMessage((int)Modules.CommonDialogs,
                    1, lsError, 1));
            }
            #endregion
            #region cleanup
            finally
            {
                // clean up
                loDiag.WrenchDiagnosis(DiagnosisTrigger.Complete);
                loDiag = null;
                loDB = null;
                lsParams = null;
                oCreator = null;
                oData = null;
                lsError = null;
            }
            #endregion
            return eReturnCode;
        }

        /// <summary>
        /// Looks up the group code of sLoginName and writes it to sGroupId only on success. On any
        /// failure sGroupId keeps its input value and GeneralError is returned, with a message
        /// added to moBaton.
        /// </summary>
        public ReturnCode GetGroupId(ref string sGroupId, string sLoginName)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);

            ReturnCode eRetVal = ReturnCode.GeneralError;
            CDBManager loDB = new CDBManager(ref moBaton);

            DataSet oData;
            List<string> lsParams, lsError = null;
            string sSQL = string.Empty;
            try
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.BizLogic);
                // An empty login adds message 2 and returns GeneralError without querying; a null
                // login throws here and is caught below as a general error.
                if (sLoginName.Length <= 0)
                {
                    moBaton.Messages.Add(Message.GetMessage((int)Modules.CommonDialogs,
                            2, null, 1));
                    return eRetVal;
                }

                lsParams = new List<string>();
                sSQL = string.Empty;
                oData = new DataSet();
                lsParams.Add(sLoginName);
                // User query 59 returns the login's group; only the first row's GROUP_CODE is
                // used, and an empty code counts as no group.
                sSQL = CSQLManager.GetSQL(Modules.UserManager, 59, lsParams);
                oData = loDB.GetData(sSQL, false);
                if (oData == null || oData.Tables.Count <= 0
                    || oData.Tables[0].Rows.Count <= 0 || oData.Tables[0].Rows[0]["GROUP_CODE"].ToString().Length <= 0)
                {
                    throw new NucleusException(Message.GetMessage(
                    (int)Modules.UserManager, 2, null, 1));
                }
                sGroupId = oData.Tables[0].Rows[0]["GROUP_CODE"].ToString();
                eRetVal = ReturnCode.Success;

            }
            #region exception
            catch (Exception ex)
            {
                // The thrown UserManager message and any database error are both reported as
                // message 1 carrying the exception text.
                eRetVal = ReturnCode.GeneralError;

                lsError = new List<string>();
                lsError.Add(ex.Message);
                moBaton.Messages.Add(Message.GetMessage((int)Modules.CommonDialogs,
                    1, lsError, 1));
            }
            #endregion
            #region cleanup
            finally
            {
                // clean up
                loDiag.WrenchDiagnosis(DiagnosisTrigger.Complete);
                loDiag = null;
                loDB = null;
                lsParams = null;
                oData = null;
                lsError = null;

            }
            #endregion
            return eRetVal;
        }
    }
}
