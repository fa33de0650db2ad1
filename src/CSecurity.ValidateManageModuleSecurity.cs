/*
 * Validates a request to change security settings for a whole module and reports the outcome as a
 * return code, with the reasons collected in moBaton.Messages. The input DataSet is checked first
 * for shape and then by ValidateDataManageModuleSecurity. After that the module ID is read and
 * matched against the modules that can be managed. The caller must be an admin, every named user
 * and group must exist in the database, and every security ID must belong to the chosen module's
 * security enum. Most checks only clear a flag and let later checks run, so one call can report
 * several problems. An early exit or any exception leaves the result at Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CSecurity
    {
        #region Validate Manage Module Security

        /// <summary>
        /// Returns Success only when the input is well formed, the module is one of the supported
        /// ones, the caller is an admin, and every user, group and security ID passes its check.
        /// Otherwise it returns Failed. It reads the tables INPUT_USERS, INPUT_GROUPS and
        /// INPUT_SECURITY_DETAILS by name, and it reads MODULE_ID from the first table.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageModuleSecurity(DataSet oDsInput)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            // Starts as Failed, so the early returns, the catch block and any failed check all
            // give Failed without setting it again. Only the final flag test changes it.
            Wrench_Shared.CEnumerator.ReturnCode loRetCode = Wrench_Shared.CEnumerator.ReturnCode.Failed;
            DataSet loDs = null;
            List<string> loTmpLst = null;
            List<string> loArgsLst = null;
            string lsSQL = string.Empty;
            string lsUsers = string.Empty;
            string lsGroups = string.Empty;
            string lsModuleName = string.Empty;
            int liModuleId = -1;
            int liSecurityId = -1;
            // Each check below sets this to false instead of returning. That lets the later checks
            // still run and add their own messages to moBaton.Messages.
            bool lbIsValid = true;
            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_ENTRY);

                // At least four tables and a non-empty INPUT_MAIN are needed. The code below reads
                // row 0 of the first table and three more tables by name. Breaking this rule
                // throws, and the catch block turns the exception into a METHOD_FAILURE message.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains(CEnumerator.StoredProcedures.INPUT_MAIN.ToString())
                    || oDsInput.Tables[CEnumerator.StoredProcedures.INPUT_MAIN.ToString()].Rows.Count < 1)
                {
                    throw new Wrench_Shared.NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ADM, CEnumerator.MessageID.DSINPUT_NULL));
                }
                // If the data consistency check fails, the method stops here with Failed. Any
                // messages then come from that check alone.
                if (ValidateDataManageModuleSecurity(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failed)
                {
                    return loRetCode;
                }

                // The module ID comes from row 0 of Tables[0], not from INPUT_MAIN by name, so the
                // first table in the input must hold MODULE_ID. If the value does not parse,
                // TryParse leaves 0. The switch below then decides whether that value is accepted.
                int.TryParse(oDsInput.Tables[0].Rows[0][CEnumerator.TagName.MODULE_ID].ToString(), out liModuleId);

                // Works as an allow-list. Each listed module simply falls through to the later
                // checks, and any other value adds UNSPECIFIED_MODULE and returns Failed. A module
                // added here also needs a case in the security ID switch further down. Without
                // one, its security IDs would be accepted without any check.
                switch ((CEnumerator.Modules)liModuleId)
                {
                    case CEnumerator.Modules.WBS:
                        break;
                    case CEnumerator.Modules.TRN:
                        break;
                    case CEnumerator.Modules.MTG:
                        break;
                    case CEnumerator.Modules.CPM:
                        break;
                    case CEnumerator.Modules.CNS:
                        break;
                    case CEnumerator.Modules.WFL:
                        break;
                    case CEnumerator.Modules.TMS:
                        break;
                    case CEnumerator.Modules.RPT:
                        break;
                    case CEnumerator.Modules.PFD:
                        break;
                    case CEnumerator.Modules.ABD:
                        break;
                    case CEnumerator.Modules.IDS:
                        break;
                    case CEnumerator.Modules.DSB:
                        break;
                    case CEnumerator.Modules.FOR:
                        break;
                    case CEnumerator.Modules.SUB:
                        break;
                    case CEnumerator.Modules.PKG:
                        break;
                    case CEnumerator.Modules.CST:
                        break;
                    case CEnumerator.Modules.FBD:
                        break;
                    case CEnumerator.Modules.RSK:
                        break;
                    case CEnumerator.Modules.SLS:
                        break;
                    case CEnumerator.Modules.ISL:
                        break;
                    case CEnumerator.Modules.NQA:
                        break;
                    case CEnumerator.Modules.SHE:
                        break;
                    case CEnumerator.Modules.TEN:
                        break;
                    case CEnumerator.Modules.LCM:
                        break;
                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ, CEnumerator.MessageID.UNSPECIFIED_MODULE));
                        return loRetCode;
                }

                // The caller must be an admin before module security can be managed. A non-admin
                // gets NOT_ADMIN_USER and the flag is cleared. The remaining checks still run, so
                // the response also lists any problems with the input.
                CTools moToolWrench = new CTools(ref moBaton);
                if (!moToolWrench.IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADM, CEnumerator.MessageID.NOT_ADMIN_USER));
                    lbIsValid = false;
                }

                // A single manager serves both count queries below.
                loDBManager = new CDBManager(ref moBaton);

                // Existence of the users is checked only when the table is present and has rows.
                // An empty or missing table is handled by the later check that needs at least one
                // user or group.
                if (oDsInput.Tables.Contains(CEnumerator.TagName.INPUT_USERS) && oDsInput.Tables[CEnumerator.TagName.INPUT_USERS].Rows.Count > 0)
                {
                    string[] loArray;
                    // Each login name is prefixed with N, wrapped in a pair of
                    // *_NCS_SINGLE_QUOTES_* tokens, and the results are joined with commas. For
                    // example, logins alice and bob give two wrapped entries separated by one
                    // comma. The whole string is passed as the single parameter of
                    // GET_USER_DETAILS_COUNT.
                    loArray = oDsInput.Tables[CEnumerator.TagName.INPUT_USERS].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>
                        (CEnumerator.TagName.LOGIN_NAME) + "*_NCS_SINGLE_QUOTES_*").ToArray();

                    lsUsers = string.Join(",", loArray);
                    loArgsLst = new List<string>();
                    loArgsLst.Add(lsUsers);
                    lsSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADM, (int)CEnumerator.SQL.GET_USER_DETAILS_COUNT, loArgsLst);
                    loDs = new DataSet();
                    loDs = loDBManager.GetData(lsSQL, false);
                    // The number of distinct input logins is compared, as text, with the first
                    // cell of the count query's result. For example, the input alice, bob, alice
                    // gives 2. If the database finds only alice, the count is 1, the two differ
                    // and INVALID_USER is added. A login that appears twice in the input is
                    // counted once.
                    if (!oDsInput.Tables[CEnumerator.TagName.INPUT_USERS].AsEnumerable().Select(row => row.Field<string>
                        (CEnumerator.TagName.LOGIN_NAME)).Distinct().ToArray().Length.ToString().Equals(loDs.Tables[0].Rows[0][0].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM, CEnumerator.MessageID.INVALID_USER));
                        lbIsValid = false;
                    }
                }
                if (oDsInput.Tables.Contains(CEnumerator.TagName.INPUT_GROUPS) && oDsInput.Tables[CEnumerator.TagName.INPUT_GROUPS].Rows.Count > 0)
                {
                    int[] loArray;
                    // GROUP_ID is read with Field<int>. A null cell or a column of another type
                    // throws here, and the catch block reports that as METHOD_FAILURE.
                    loArray = oDsInput.Tables[CEnumerator.TagName.INPUT_GROUPS].AsEnumerable().Select(row => row.Field<int>
                        (CEnumerator.TagName.GROUP_ID)).ToArray();

                    // The group IDs are joined as plain numbers without quoting, for example 3,7.
                    // The joined string is the one parameter of GET_GROUPS_DETAILS_COUNT.
                    lsGroups = string.Join(",", loArray);
                    loArgsLst = new List<string>();
                    loArgsLst.Add(lsGroups);
                    lsSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ADM, (int)CEnumerator.SQL.GET_GROUPS_DETAILS_COUNT, loArgsLst);
                    loDs = new DataSet();
                    loDs = loDBManager.GetData(lsSQL, false);
                    // As with logins, the count of distinct group IDs is compared with the count
                    // the database returns. For example, the input 3, 7, 7 gives 2, and it fails
                    // only if fewer than two of those groups exist.
                    if (!oDsInput.Tables[CEnumerator.TagName.INPUT_GROUPS].AsEnumerable().Select(row => row.Field<int>
                        (CEnumerator.TagName.GROUP_ID)).Distinct().ToArray().Length.ToString().Equals(loDs.Tables[0].Rows[0][0].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM, CEnumerator.MessageID.INVALID_GROUPS));
                        lbIsValid = false;
                    }
                }
                // At least one user or group must be named. This check runs after the existence
                // checks, so an empty request still reaches this point and gets
                // EDM_ACL_TYPE_EMPTY.
                if (oDsInput.Tables[CEnumerator.TagName.INPUT_USERS].Rows.Count < 1 && oDsInput.Tables[CEnumerator.TagName.INPUT_GROUPS].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM, (int)CEnumerator.MessageID.EDM_ACL_TYPE_EMPTY));
                    lbIsValid = false;
                }

                // Each row of INPUT_SECURITY_DETAILS is checked against the security enum of the
                // module chosen above. A SECURITY_ID that does not parse becomes 0, and it is
                // rejected unless that enum defines 0. Every invalid row adds its own message, so
                // three bad IDs give three messages.
                for (int i = 0; i < oDsInput.Tables[CEnumerator.TagName.INPUT_SECURITY_DETAILS].Rows.Count; i++)
                {
                    int.TryParse(oDsInput.Tables[CEnumerator.TagName.INPUT_SECURITY_DETAILS].Rows[i][CEnumerator.TagName.SECURITY_ID].ToString(), out liSecurityId);
                    // The same module list as the allow-list switch above, with each case linked
                    // to its own security enum. The message used varies by module. WBS, CPM, CNS
                    // and WFL pass the module name as a message parameter. Most others add
                    // SECURITY_INVALID with no parameter. TEN and LCM use their own message IDs.
                    switch ((CEnumerator.Modules)liModuleId)
                    {
                        case CEnumerator.Modules.WBS:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.WorkBreakdownStructure.Security), liSecurityId))
                            {
                                // A new list is created for each message, so a module name added
                                // earlier is never carried into this message's parameters.
                                loTmpLst = new List<string>();
                                loTmpLst.Add(CEnumerator.Modules.WBS.ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADM,
                                    Wrench_Shared.CEnumerator.MessageID.SECURITY_INVALID, loTmpLst));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.TRN:
                            // This case and most of the ones that follow call GetMessage with an
                            // int message ID and no parameter list. As a result, the message does
                            // not name the module.
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Transmittal.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                    (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.MTG:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Meeting.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                    (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.CPM:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.ChangeProposal.Security), liSecurityId))
                            {
                                loTmpLst = new List<string>();
                                loTmpLst.Add(Wrench_Shared.CEnumerator.Modules.CPM.ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADM,
                                    Wrench_Shared.CEnumerator.MessageID.SECURITY_INVALID, loTmpLst));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.CNS:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.ChangeNote.Security), liSecurityId))
                            {
                                loTmpLst = new List<string>();
                                loTmpLst.Add(Wrench_Shared.CEnumerator.Modules.CNS.ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADM,
                                    Wrench_Shared.CEnumerator.MessageID.SECURITY_INVALID, loTmpLst));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.WFL:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Workflow.Security), liSecurityId))
                            {
                                loTmpLst = new List<string>();
                                loTmpLst.Add(Wrench_Shared.CEnumerator.Modules.WFL.ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADM,
                                    Wrench_Shared.CEnumerator.MessageID.SECURITY_INVALID, loTmpLst));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.TMS:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.TimeSheet.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                    (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.RPT:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Reports.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                    (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.PFD:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.PersonalFolder.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                    (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.ABD:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.CertificationBreakdownStructure.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                   (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.IDS:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Ideation.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                   (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.DSB:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.DashBoard.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                   (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.FOR:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.FactoryOrder.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                   (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.SUB:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Submittal.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                   (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.PKG:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Package.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                   (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.CST:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Cost.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                   (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.FBD:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.FileManager.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                   (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.RSK:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Risk.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                   (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.SLS:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.SnagList.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                    (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.ISL:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.IssueList.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                    (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.NQA:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.NCRQuality.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                    (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.SHE:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.NCRSafety.Security), liSecurityId))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                    (int)CEnumerator.MessageID.SECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.TEN:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Tender.Security), liSecurityId))
                            {
                                // Tender uses TENDERSECURITY_INVALID instead of the shared
                                // SECURITY_INVALID message.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                    (int)CEnumerator.MessageID.TENDERSECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;
                        case CEnumerator.Modules.LCM:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.LiveCommenting.Security), liSecurityId))
                            {
                                // Live commenting uses LIVESECURITY_INVALID instead of the shared
                                // SECURITY_INVALID message.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ADM,
                                    (int)CEnumerator.MessageID.LIVESECURITY_INVALID));
                                lbIsValid = false;
                            }
                            break;


                    }
                }
                // Success is set only when no check cleared the flag. Otherwise the result stays
                // Failed, and the messages explain why.
                if (lbIsValid)
                {
                    loRetCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception loEx)
            {
                // Any exception from the shape check, the queries or a typed field read ends up
                // here. Its message is passed as the parameter of METHOD_FAILURE. The return code
                // is still Failed, because Success is only set as the last step of the try block.
                loTmpLst = new List<string>();
                loTmpLst.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ADM,
                    Wrench_Shared.CEnumerator.MessageID.METHOD_FAILURE, loTmpLst));
            }
            finally
            {
                // The finally block also runs on the early returns, so every METHOD_ENTRY
                // diagnosis is matched by a METHOD_EXIT. The locals are set to null afterwards,
                // and no shared state is changed.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_EXIT);
                loDiag = null;
                loDBManager = null;
                loDs = null;
                loArgsLst = null;
                loTmpLst = null;
            }
            return loRetCode;
        }

        #endregion
    }
}
