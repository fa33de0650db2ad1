/*
 * Decides what access a login has to an object type or to a master item, returning AllowChange,
 * ViewOnly or DenyAccess. For change proposals, change notes and reports, special rules run first:
 * an ADMIN session, record status and creator read from the database, and workflow membership
 * checked through CWorkflow. Every other case falls through to the role lookup in
 * GetSecurityAccess. A ViewOnly result for certain change proposal and change note actions is
 * re-checked as the matching workflow right through CheckSecurity. Denials add a message to
 * moBaton.Messages, the shared state each helper here receives by reference, and both methods wrap
 * their work in diagnostic start and stop calls.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Wrench_MessageBank;
    using Wrench_SQLBank;
    using Wrench_Shared;
    using Wrench_Utilities;

    public partial class CSecurity
    {
        /// <summary>
        /// Check an object type for security.
        /// </summary>
        /// <param name="eSecurityType">Security Type specified.</param>
        private CEnumerator.SecurityAccess CheckObjectTypeSecurity<T>(T eSecurityType, string sLoginName, int iObjectId = -1)
        {
            // Created before the try so the finally block can always log the stop trigger, even
            // when validation throws.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CTools oTools;
            CDBManager oDBManager = null;
            CWorkflow oWorkflowMethod = null;
            // Only a starting value; every path that reaches the checks after the object branches
            // has assigned a fresh result by then.
            CEnumerator.SecurityAccess eSecurityAccess = CEnumerator.SecurityAccess.ViewOnly;
            CEnumerator.Objects eObject;
            CEnumerator.ChangeProposal.Security eChangeProposalSecurity;
            CEnumerator.ChangeNote.Security eChangeNoteSecurity;
            DataSet oDataSet = null;
            List<string> oReplacements;
            string sObjectName = string.Empty;
            string sObjectDescription = string.Empty;
            string sSQL = string.Empty;
            List<string> oList = null;
            int iStatus = -1;
            int iOwner = -1;
            int iOriginId = -1;
            int iUserOriginId = -1;
            DataSet odsComplete = null;

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClipperStart);

                // An empty or all-blank login is rejected with a generic shared error before any
                // lookup.
                if (sLoginName.Trim().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 2,
                        null, 1));
                }

                // The object type is inferred from the enum's enclosing type, so T must be nested
                // in a type named exactly like a CEnumerator.Objects member; for example,
                // CEnumerator.ChangeProposal.Security gives "ChangeProposal" and so
                // Objects.ChangeProposal. A name with no match throws the same generic error.
                if (!Enum.TryParse(eSecurityType.GetType().DeclaringType.Name, out eObject))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 2,
                        null, 1));
                }

                // Change proposals get record-level rules (ownership, status, origin, workflow)
                // before the role lookup.
                if (eObject == CEnumerator.Objects.ChangeProposal)
                {
                    // The ADMIN test reads the session login on moBaton, not sLoginName; such a
                    // session gets AllowChange in the else branch without any lookup.
                    if (moBaton.msLoginName != "ADMIN")
                    {
                        // Re-types the generic value as the change proposal action enum so it can
                        // be compared with named actions.
                        eChangeProposalSecurity = (CEnumerator.ChangeProposal.Security)Convert.ChangeType(eSecurityType,
                            typeof(CEnumerator.ChangeProposal.Security));
                        // Every action except Create concerns an existing record, so it needs a
                        // positive id; the default of -1 fails here.
                        if (eChangeProposalSecurity != CEnumerator.ChangeProposal.Security.Create && iObjectId < 1)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 2,
                                null, 1));
                        }

                        oDBManager = new CDBManager(ref moBaton);

                        // Change is decided from the stored record: SQL statement 20 of the
                        // Security module, with the id as its only replacement, returns its
                        // status, creator and the creator's origin.
                        if (eChangeProposalSecurity == CEnumerator.ChangeProposal.Security.Change)
                        {
                            oList = new List<string>();
                            oList.Add(iObjectId.ToString());
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Security, 20,
                                oList);

                            odsComplete = oDBManager.GetData(sSQL);
                            // A missing result set or zero rows means the id names no record, and
                            // the generic error is thrown.
                            if (odsComplete == null || odsComplete.Tables.Count < 1 || odsComplete.Tables[0].Rows.Count < 1)
                            {
                                throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 2,
                                    null, 1));
                            }

                            // int.TryParse writes 0 on failure, replacing the -1 default, so a
                            // blank or non-numeric STATUS is treated as status 0.
                            int.TryParse(odsComplete.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
                            int.TryParse(odsComplete.Tables[0].Rows[0]["CREATED_BY"].ToString(), out iOwner);
                            int.TryParse(odsComplete.Tables[0].Rows[0]["CREATED_BY_ORIGIN_ID"].ToString(), out iOriginId);

                            // For status 0 the creator gets AllowChange at once. Another user is
                            // denied only when their origin differs from the creator's; with the
                            // same origin they fall through to the role lookup.
                            if (iStatus == 0)
                            {
                                if (iOwner != moBaton.iUserId)
                                {
                                    oDataSet = new DataSet();

                                    // Builds a one-condition filter, LOGIN_NAME equals the checked
                                    // login, for reading that user's ORIGIN_ID from USER_MSTR.
                                    CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.DT_STRING,
                                        sLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                                    // If the user's origin cannot be read, a workflow-module error
                                    // is thrown instead of guessing a result.
                                    if (oDBManager.GetFieldValue("USER_MSTR", "ORIGIN_ID", ref iUserOriginId, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                                    {
                                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 406,
                                            null, 1));
                                    }

                                    // For example, a creator origin of 3 and a user origin of 5
                                    // give DenyAccess with Security message 81; equal origins
                                    // continue to the role lookup.
                                    if (iOriginId != iUserOriginId)
                                    {
                                        eSecurityAccess = CEnumerator.SecurityAccess.DenyAccess;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, 81, null, 1), string.Empty);
                                        return eSecurityAccess;
                                    }
                                }
                                else
                                {
                                    eSecurityAccess = CEnumerator.SecurityAccess.AllowChange;
                                    return eSecurityAccess;
                                }
                            }
                            else if (iStatus == 1)
                            {
                                // For status 1 the creator again gets AllowChange. Another user is
                                // judged by the workflow when one exists, directly or indirectly:
                                // active participants get AllowChange, others get DenyAccess with
                                // message 82. With no workflow the role lookup decides.
                                if (iOwner != moBaton.iUserId)
                                {
                                    oWorkflowMethod = new CWorkflow(ref moBaton);
                                    // Other status values, and the no-workflow case, skip these
                                    // returns and reach GetSecurityAccess below.
                                    if (oWorkflowMethod.HasDirectOrIndirectWF(iObjectId, CEnumerator.Objects.ChangeProposal))
                                    {
                                        if (!oWorkflowMethod.IsActiveUser(iObjectId, CEnumerator.Objects.ChangeProposal, sLoginName,
                                            ref odsComplete, false))
                                        {
                                            eSecurityAccess = CEnumerator.SecurityAccess.DenyAccess;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, 82, null, 1), string.Empty);
                                            return eSecurityAccess;
                                        }

                                        eSecurityAccess = CEnumerator.SecurityAccess.AllowChange;
                                        return eSecurityAccess;
                                    }
                                }
                                else
                                {
                                    eSecurityAccess = CEnumerator.SecurityAccess.AllowChange;
                                    return eSecurityAccess;
                                }
                            }
                        }
                        else if (eChangeProposalSecurity == CEnumerator.ChangeProposal.Security.End)
                        {
                            // Ending a change proposal requires a workflow on it. No workflow, or
                            // a login that is not an active participant, gives DenyAccess at once
                            // without a message. An active participant still needs the role lookup
                            // below.
                            oWorkflowMethod = new CWorkflow(ref moBaton);
                            if (oWorkflowMethod.HasDirectOrIndirectWF(iObjectId, CEnumerator.Objects.ChangeProposal))
                            {
                                if (!oWorkflowMethod.IsActiveUser(iObjectId, CEnumerator.Objects.ChangeProposal, sLoginName,
                                    ref odsComplete, false))
                                {
                                    eSecurityAccess = CEnumerator.SecurityAccess.DenyAccess;
                                    return eSecurityAccess;
                                }
                            }
                            else
                            {
                                eSecurityAccess = CEnumerator.SecurityAccess.DenyAccess;
                                return eSecurityAccess;
                            }
                        }
                    }
                    else
                    {
                        eSecurityAccess = CEnumerator.SecurityAccess.AllowChange;
                        return eSecurityAccess;
                    }

                    // Non-admin change proposal actions not settled above are decided by
                    // object-level role security. sObjectName is filled through ref for use in the
                    // denial message.
                    eSecurityAccess = GetSecurityAccess(CEnumerator.SecurityLevel.SecurityByObject, eSecurityType, sLoginName,
                        ref sObjectName, -1, 0);
                }
                else if (eObject == CEnumerator.Objects.Report)
                {
                    // Reports have only the ADMIN shortcut; every other session goes straight to
                    // the role lookup.
                    if (moBaton.msLoginName != "ADMIN")
                    {
                        eSecurityAccess = GetSecurityAccess(CEnumerator.SecurityLevel.SecurityByObject, eSecurityType, sLoginName,
                            ref sObjectName, -1, 0);
                    }
                    else
                    {
                        eSecurityAccess = CEnumerator.SecurityAccess.AllowChange;
                        return eSecurityAccess;
                    }
                }
                else if (eObject == CEnumerator.Objects.ChangeNote)
                {
                    // Same re-typing as for change proposals, this time to the change note action
                    // enum.
                    eChangeNoteSecurity = (CEnumerator.ChangeNote.Security)Convert.ChangeType(eSecurityType,
                        typeof(CEnumerator.ChangeNote.Security));

                    // Change notes apply the End rule of change proposals: a workflow must exist
                    // and the login must be active in it, or access is denied. There is no ADMIN
                    // shortcut or ownership check here.
                    if (eChangeNoteSecurity == CEnumerator.ChangeNote.Security.End)
                    {
                        oWorkflowMethod = new CWorkflow(ref moBaton);
                        if (oWorkflowMethod.HasDirectOrIndirectWF(iObjectId, CEnumerator.Objects.ChangeNote))
                        {
                            if (!oWorkflowMethod.IsActiveUser(iObjectId, CEnumerator.Objects.ChangeNote, sLoginName,
                                ref odsComplete, false))
                            {
                                eSecurityAccess = CEnumerator.SecurityAccess.DenyAccess;
                                return eSecurityAccess;
                            }
                        }
                        else
                        {
                            eSecurityAccess = CEnumerator.SecurityAccess.DenyAccess;
                            return eSecurityAccess;
                        }
                    }

                    eSecurityAccess = GetSecurityAccess(CEnumerator.SecurityLevel.SecurityByObject, eSecurityType, sLoginName,
                        ref sObjectName, -1, 0);
                }
                else
                {
                    // Object types without special rules rely only on the role lookup.
                    eSecurityAccess = GetSecurityAccess(CEnumerator.SecurityLevel.SecurityByObject, eSecurityType, sLoginName,
                        ref sObjectName, -1, 0);
                }

                // A granted change right is returned as is, with no message added.
                if (eSecurityAccess == CEnumerator.SecurityAccess.AllowChange)
                {
                    return eSecurityAccess;
                }

                // A ViewOnly result for some workflow-related actions gets a second check against
                // the matching Workflow right. For example, ViewOnly on ChangeProposal AddNotes
                // returns whatever CheckSecurity gives for Workflow AddNotes. End is checked as
                // the Workflow AddExhibits right.
                if (eSecurityAccess == CEnumerator.SecurityAccess.ViewOnly)
                {
                    if (eObject == CEnumerator.Objects.ChangeProposal)
                    {
                        // Converted again because this branch is outside the one that first
                        // assigned the variable, so the compiler does not see it as definitely
                        // assigned here.
                        eChangeProposalSecurity = (CEnumerator.ChangeProposal.Security)Convert.ChangeType(eSecurityType,
                            typeof(CEnumerator.ChangeProposal.Security));
                        if (eChangeProposalSecurity == CEnumerator.ChangeProposal.Security.AddApproversNextAhead)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddApproversNextAhead,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                        else if (eChangeProposalSecurity == CEnumerator.ChangeProposal.Security.AddApproversParallel)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddApproversParallel,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                        else if (eChangeProposalSecurity == CEnumerator.ChangeProposal.Security.AddApproversSerial)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddApproversSerial,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                        else if (eChangeProposalSecurity == CEnumerator.ChangeProposal.Security.End)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddExhibits,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                        else if (eChangeProposalSecurity == CEnumerator.ChangeProposal.Security.AddNotes)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddNotes,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                        else if (eChangeProposalSecurity == CEnumerator.ChangeProposal.Security.AddRelateds)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddRelateds,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                    }
                    else if (eObject == CEnumerator.Objects.ChangeNote)
                    {
                        // Same mapping for change note actions. The workflow check's result is
                        // returned directly, so its own messages, if any, replace the denial
                        // message below.
                        eChangeNoteSecurity = (CEnumerator.ChangeNote.Security)Convert.ChangeType(eSecurityType,
                            typeof(CEnumerator.ChangeNote.Security));
                        if (eChangeNoteSecurity == CEnumerator.ChangeNote.Security.AddApproversNextAhead)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddApproversNextAhead,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                        else if (eChangeNoteSecurity == CEnumerator.ChangeNote.Security.AddApproversParallel)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddApproversParallel,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                        else if (eChangeNoteSecurity == CEnumerator.ChangeNote.Security.AddApproversSerial)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddApproversSerial,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                        else if (eChangeNoteSecurity == CEnumerator.ChangeNote.Security.End)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddExhibits,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                        else if (eChangeNoteSecurity == CEnumerator.ChangeNote.Security.AddNotes)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddNotes,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                        else if (eChangeNoteSecurity == CEnumerator.ChangeNote.Security.AddRelateds)
                        {
                            eSecurityAccess = CheckSecurity(CEnumerator.Objects.Workflow, -1, CEnumerator.Workflow.Security.AddRelateds,
                                sLoginName, false);
                            return eSecurityAccess;
                        }
                    }
                }

                // Any remaining ViewOnly, including actions not covered by the workflow mapping,
                // becomes DenyAccess, so this method never returns ViewOnly.
                if (eSecurityAccess == CEnumerator.SecurityAccess.DenyAccess || eSecurityAccess == CEnumerator.SecurityAccess.ViewOnly)
                {
                    eSecurityAccess = CEnumerator.SecurityAccess.DenyAccess;

                    oReplacements = new List<string>();
                    // The first replacement is the object name set by GetSecurityAccess through
                    // ref, or empty when that call was not reached.
                    oReplacements.Add(sObjectName);

                    oTools = new CTools(ref moBaton);

                    // For a nested enum, ReflectedType names the same enclosing type as
                    // DeclaringType, for example "ChangeProposal". That name is mapped to an
                    // object type id and then to a readable description, which is the second
                    // replacement.
                    oReplacements.Add(oTools.GetObjectDescription((CEnumerator.Objects)(CSQLManager.GetObjectTypeId(eSecurityType.GetType().ReflectedType
                        .Name)), false));

                    // The message is built twice, once for the test and once for the add, so a
                    // message already present from an earlier check is not added again.
                    if (!moBaton.Messages.Contains((string)CMsgManager.GetMessage(CEnumerator.Modules.Shared, 23, oReplacements, 1)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 23, oReplacements, 1), string.Empty);
                    }
                }
            }
            finally
            {
                // Runs on early returns and exceptions alike, so every start trigger is matched by
                // a stop.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClipperStop);

                oDiagnostic = null;
                oTools = null;
                oReplacements = null;
            }

            // Reached only after the denial block or a non-returning branch, so the value here is
            // the final decision.
            return eSecurityAccess;
        }

        /// <summary>
        /// Check a Master for security.
        /// </summary>
        private CEnumerator.SecurityAccess CheckMasterSecurity(CEnumerator.Masters.MasterItems eMasterItem, CEnumerator.Masters.Security eSecurityType, string sLoginName)
        {
            // Created outside the try so the finally block can log the stop trigger on every path.
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CEnumerator.SecurityAccess eSecurityAccess = CEnumerator.SecurityAccess.ViewOnly;
            List<string> oReplacements;
            string sObjectName = string.Empty;
            string sObjectDescription = string.Empty;
            CTools oTools = null;

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClipperStart);

                // Created before validation because the Settings and WFRouting checks below need
                // it.
                oTools = new CTools(ref moBaton);

                // A blank login is rejected with the same generic shared error as in the
                // object-type check.
                if (sLoginName.Trim().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 2,
                        null, 1));
                }

                // Unlike the object-type check, this tests sLoginName case-insensitively, so
                // "admin" or "Admin" also gets AllowChange before any other rule.
                if (sLoginName.ToUpper() == "ADMIN")
                {
                    eSecurityAccess = CEnumerator.SecurityAccess.AllowChange;
                    return eSecurityAccess;
                }

                // Settings are not role-based: the session login must be an admin user. Otherwise
                // access is denied with shared message 48.
                if (eMasterItem == CEnumerator.Masters.MasterItems.Settings)
                {
                    if (!oTools.IsAdminUser(moBaton.msLoginName))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 48, null, 1), string.Empty);
                        eSecurityAccess = CEnumerator.SecurityAccess.DenyAccess;
                    }
                    else
                    {
                        eSecurityAccess = CEnumerator.SecurityAccess.AllowChange;
                    }

                    return eSecurityAccess;
                }

                // WFRouting follows the Settings rule but uses shared message 45 for the denial.
                if (eMasterItem == CEnumerator.Masters.MasterItems.WFRouting)
                {
                    if (!oTools.IsAdminUser(moBaton.msLoginName))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 45, null, 1), string.Empty);
                        eSecurityAccess = CEnumerator.SecurityAccess.DenyAccess;
                    }
                    else
                    {
                        eSecurityAccess = CEnumerator.SecurityAccess.AllowChange;
                    }

                    return eSecurityAccess;
                }

                // Vendor templates are delegated using the CreateTemplate right and the session
                // login; eSecurityType and sLoginName are not passed on.
                if (eMasterItem == CEnumerator.Masters.MasterItems.VendorTemplates)
                {
                    return CheckVendorTemplateMasterSecurity(CEnumerator.VendorManagement.Security.CreateTemplate,
                        moBaton.msLoginName);
                }

                // Other master items use master-level role security, with the master item's
                // numeric value passed as the master id.
                eSecurityAccess = GetSecurityAccess(CEnumerator.SecurityLevel.SecurityByMaster, eSecurityType, sLoginName,
                    ref sObjectName, (int)eMasterItem, 0);

                // A granted change right is returned before any message is built.
                if (eSecurityAccess == CEnumerator.SecurityAccess.AllowChange)
                {
                    return eSecurityAccess;
                }

                // Only AccountFieldType has its own description; for every other item it stays
                // empty, which selects the plain denial message further down.
                switch (eMasterItem)
                {
                    case CEnumerator.Masters.MasterItems.AccountFieldType:
                        sObjectDescription = (string)CMsgManager.GetMessage(CEnumerator.Modules.Shared, 270, null, 1);
                        break;
                }

                // As with object types, ViewOnly is turned into DenyAccess, so this path returns
                // DenyAccess after adding exactly one message.
                if (eSecurityAccess == CEnumerator.SecurityAccess.DenyAccess || eSecurityAccess == CEnumerator.SecurityAccess.ViewOnly)
                {
                    eSecurityAccess = CEnumerator.SecurityAccess.DenyAccess;
                    oReplacements = new List<string>();
                    oReplacements.Add(sObjectName);

                    // ObjectLinks uses shared message 255 with only the object name, even when a
                    // description exists.
                    if (eMasterItem == CEnumerator.Masters.MasterItems.ObjectLinks)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 255, oReplacements, 1), string.Empty);
                    }
                    else
                    {
                        // With a description (currently only AccountFieldType), message 269
                        // receives both the name and the description; otherwise message 18
                        // receives just the name.
                        if (sObjectDescription.Length > 0)
                        {
                            oReplacements.Add(sObjectDescription);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 269, oReplacements, 1), string.Empty);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 18, oReplacements, 1), string.Empty);
                        }
                    }
                }
            }
            finally
            {
                // Runs on every return, including the early admin, Settings, WFRouting and vendor
                // template exits.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClipperStop);

                oDiagnostic = null;
                oReplacements = null;
                oTools = null;
            }

            // The value here is AllowChange only if it came from an earlier return; on this path
            // it is DenyAccess.
            return eSecurityAccess;
        }
    }
}
