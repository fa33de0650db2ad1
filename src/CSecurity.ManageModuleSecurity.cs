/*
 * Writes module-level security settings for a set of users and groups inside one database
 * transaction, and also supplies the input DataSet layout and a contract check for such a request.
 * ManageModuleSecurity takes the module id from the first INPUT_MAIN row and turns each
 * INPUT_SECURITY_DETAILS row into a field name through that module's own security enum. It
 * collects the non-empty VALUE entries as parameters for one SET clause for users and one for
 * groups. It then builds an insert and an update statement for each user and each group, opens a
 * transaction, runs the whole list, and commits or rolls back in its finally block.
 * GetSchemaManageMasterSecurity builds the four tables a caller fills in, and
 * ValidateDataManageMasterSecurity checks such a DataSet, reporting problems as messages on the
 * shared baton.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using System.Linq;
using static System.Net.Mime.MediaTypeNames;

namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Returns SUCCESSFUL only when every generated statement ran and the commit succeeded.
        /// Every failure path returns FAILED and leaves its reason in moBaton.Messages instead of
        /// throwing, including bad input, failed validation, an exception, or a failed begin or
        /// commit.
        /// </summary>
        public CEnumerator.ReturnCode ManageModuleSecurity(DataSet oDsInput)
        {

            #region Local member declaration
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.FAILED;
            CEnumerator.ReturnCode eTransactionFlag = CEnumerator.ReturnCode.FAILED;
            // Holds the instance that resolves module security ids into field names; it shares
            // this object's baton.
            CSecurity moSecurity = new CSecurity(ref moBaton);
            CTools oTools = null;
            // Each module-specific local is assigned from iSecEnum in its own switch case before
            // it is passed on, so these starting values never reach GetSecurityAccessFields.
            CEnumerator.WorkBreakdownStructure.Security eWBSSecurityId = CEnumerator.WorkBreakdownStructure.Security.NOMINAL;
            CEnumerator.Transmittal.Security eTransmittalSecurityId = CEnumerator.Transmittal.Security.NOMINAL;
            CEnumerator.Meeting.Security eMeetingSecurityId = CEnumerator.Meeting.Security.NOMINAL;
            CEnumerator.ChangeProposal.Security eChangeProposalSecurityId = CEnumerator.ChangeProposal.Security.NOMINAL;
            CEnumerator.ChangeNote.Security eChangeNoteSecurityId = CEnumerator.ChangeNote.Security.NOMINAL;
            CEnumerator.TimeSheet.Security eTimeSheetSecurityId = CEnumerator.TimeSheet.Security.RESOURCE;
            CEnumerator.Workflow.Security eWorkflowSecurityId = CEnumerator.Workflow.Security.NOMINAL;
            CEnumerator.Reports.Security eReportsSecurityId = CEnumerator.Reports.Security.NOMINAL;
            CEnumerator.PersonalFolder.Security ePersonalFolderSecurityId = CEnumerator.PersonalFolder.Security.NONE;
            CEnumerator.CertificationBreakdownStructure.Security eCerificationBreakdownStructureSecurityId = CEnumerator.CertificationBreakdownStructure.Security.NONE;
            CEnumerator.Ideation.Security eIdealisationSecurityId = CEnumerator.Ideation.Security.NONE;
            CEnumerator.DashBoard.Security eDashboardSecurityId = CEnumerator.DashBoard.Security.NOMINAL;
            CEnumerator.FactoryOrder.Security eFactoryOrderSecurityId = CEnumerator.FactoryOrder.Security.NONE;
            CEnumerator.Submittal.Security eSubmittalSecurityId = CEnumerator.Submittal.Security.NOMINAL;
            CEnumerator.Package.Security ePackageSecurityId = CEnumerator.Package.Security.NOMINAL;
            CEnumerator.Cost.Security eCostSecurityId = CEnumerator.Cost.Security.NOMINAL;
            CEnumerator.FileManager.Security eFileManagerSecurityId = CEnumerator.FileManager.Security.FULLCONTROL;
            CEnumerator.Risk.Security eRiskSecurityId = CEnumerator.Risk.Security.NOMINAL;
            CEnumerator.SnagList.Security eSnaglisteSecurityId = CEnumerator.SnagList.Security.NONE;
            CEnumerator.IssueList.Security eIssueListSecurityId = CEnumerator.IssueList.Security.NONE;
            CEnumerator.NCRQuality.Security eNCRQualitySecurityId = CEnumerator.NCRQuality.Security.NONE;
            CEnumerator.NCRSafety.Security eNCRSafetySecurityId = CEnumerator.NCRSafety.Security.NONE;
            CEnumerator.Tender.Security eTenderSecurityId = CEnumerator.Tender.Security.NOMINAL;
            CEnumerator.LiveCommenting.Security eLiveCommentingId = CEnumerator.LiveCommenting.Security.NOMINAL;
            // oDsUserParms and oDsGroupParms gather field-name/value parameters that
            // GetSetStatement later turns into the SET clause for users and for groups.
            DataSet oDsUserParms = null;
            DataSet oDsGroupParms = null;
            List<string> oSQLList = null;
            List<string> oSQLData = null;
            String sLoginName = String.Empty;
            String sSQL = String.Empty;
            String sData = string.Empty;
            String sUpdateFieldname = string.Empty;
            // These -1 starting values never survive a parse: int.TryParse writes 0 when it fails,
            // so a non-numeric MODULE_ID, SECURITY_ID or GROUP_ID becomes 0.
            Int32 iMID = -1;
            Int32 iGID = -1;
            Int32 iSecEnum = -1;
            #endregion

            try
            {

                // Trace start is paired with the trace end in the finally block, so it is logged
                // on every exit path, early returns included.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TRACE_START);

                // The exception thrown here is caught by this method's own catch block. The caller
                // therefore gets FAILED and a FATAL_ERROR message carrying this text, not an
                // exception.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 4) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))

                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SEC, 2, null, (int)CEnumerator.Language.ENGLISH));
                }

                // Returning here happens before any transaction is opened, so the finally block
                // sees both flags as FAILED and does no commit or rollback.
                if (ValidateManageModuleSecurity(oDsInput) == CEnumerator.ReturnCode.FAILED)
                {
                    return CEnumerator.ReturnCode.FAILED;
                }
                // Only the first INPUT_MAIN row supplies the module id; every statement built
                // below uses that single value.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MODULE_ID"].ToString(), out iMID);
                // FIELD_NAME is added so each resolved field name can be written back onto its
                // security row. This changes the caller's DataSet, which is passed by reference.
                if (!oDsInput.Tables["INPUT_SECURITY_DETAILS"].Columns.Contains("FIELD_NAME"))
                {
                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Columns.Add("FIELD_NAME", typeof(String));
                }

                // A fresh CSecurity built on the same baton does the field-name lookups in the
                // loop below.
                moSecurity = new CSecurity(ref moBaton);

                oDsUserParms = new DataSet();

               

                // Each security row is resolved and filed into the user and group parameter sets.
                // Rows with an empty VALUE add no parameter, so their fields are left out of the
                // SET clause.
                for (int i = 0; i < oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Count; i++)
                {


                    // The parsed number is cast straight to the module's enum with no range check.
                    // C# allows an undefined value in that cast, so what it maps to is left to
                    // GetSecurityAccessFields.
                    int.TryParse(oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[i]["SECURITY_ID"].ToString(), out iSecEnum);
                    // iMID is fixed for the whole loop, so either every row takes the same case or
                    // none does. With no matching case, sUpdateFieldname keeps its previous value,
                    // which starts empty, and the row adds no parameter.
                    switch (iMID)
                    {
                        case (int)CEnumerator.Modules.WBS:
                            eWBSSecurityId = (CEnumerator.WorkBreakdownStructure.Security)iSecEnum;
                            // The returned name becomes both the row's FIELD_NAME and the
                            // parameter name fed to GetSetStatement. For example, SECURITY_ID "3"
                            // for this module is cast to enum value 3, and the name returned for
                            // it is used for that row.
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.WorkBreakdownStructure.Security>(CEnumerator.SecurityLevel.PROJECT, eWBSSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.RFT:
                            eTransmittalSecurityId = (CEnumerator.Transmittal.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.Transmittal.Security>(CEnumerator.SecurityLevel.PROJECT, eTransmittalSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.MOM:
                            eMeetingSecurityId = (CEnumerator.Meeting.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.Meeting.Security>(CEnumerator.SecurityLevel.PROJECT, eMeetingSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.CPR:
                            eChangeProposalSecurityId = (CEnumerator.ChangeProposal.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.ChangeProposal.Security>(CEnumerator.SecurityLevel.PROJECT, eChangeProposalSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.CHN:
                            eChangeNoteSecurityId = (CEnumerator.ChangeNote.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.ChangeNote.Security>(CEnumerator.SecurityLevel.PROJECT, eChangeNoteSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.WFL:
                            eWorkflowSecurityId = (CEnumerator.Workflow.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.Workflow.Security>(CEnumerator.SecurityLevel.PROJECT, eWorkflowSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.TSH:
                            eTimeSheetSecurityId = (CEnumerator.TimeSheet.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.TimeSheet.Security>(CEnumerator.SecurityLevel.PROJECT, eTimeSheetSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.REP:
                            eReportsSecurityId = (CEnumerator.Reports.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.Reports.Security>(CEnumerator.SecurityLevel.PROJECT, eReportsSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.PFL:
                            ePersonalFolderSecurityId = (CEnumerator.PersonalFolder.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.PersonalFolder.Security>(CEnumerator.SecurityLevel.PROJECT, ePersonalFolderSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.CBS:
                            eCerificationBreakdownStructureSecurityId = (CEnumerator.CertificationBreakdownStructure.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.CertificationBreakdownStructure.Security>(CEnumerator.SecurityLevel.PROJECT, eCerificationBreakdownStructureSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.IDL:
                            eIdealisationSecurityId = (CEnumerator.Ideation.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.Ideation.Security>(CEnumerator.SecurityLevel.PROJECT, eIdealisationSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.DBD:
                            eDashboardSecurityId = (CEnumerator.DashBoard.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.DashBoard.Security>(CEnumerator.SecurityLevel.PROJECT, eDashboardSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.FRO:
                            eFactoryOrderSecurityId = (CEnumerator.FactoryOrder.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.FactoryOrder.Security>(CEnumerator.SecurityLevel.PROJECT, eFactoryOrderSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.SBT:
                            eSubmittalSecurityId = (CEnumerator.Submittal.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.Submittal.Security>(CEnumerator.SecurityLevel.PROJECT, eSubmittalSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.PAK:
                            ePackageSecurityId = (CEnumerator.Package.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.Package.Security>(CEnumerator.SecurityLevel.PROJECT, ePackageSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.COS:
                            eCostSecurityId = (CEnumerator.Cost.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.Cost.Security>(CEnumerator.SecurityLevel.PROJECT, eCostSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.FLM:
                            eFileManagerSecurityId = (CEnumerator.FileManager.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.FileManager.Security>(CEnumerator.SecurityLevel.PROJECT, eFileManagerSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.RSK:
                            eRiskSecurityId = (CEnumerator.Risk.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.Risk.Security>(CEnumerator.SecurityLevel.PROJECT, eRiskSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.SNG:
                            eSnaglisteSecurityId = (CEnumerator.SnagList.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.SnagList.Security>(CEnumerator.SecurityLevel.PROJECT, eSnaglisteSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.ISS:
                            eIssueListSecurityId = (CEnumerator.IssueList.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.IssueList.Security>(CEnumerator.SecurityLevel.PROJECT, eIssueListSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.NQR:
                            eNCRQualitySecurityId = (CEnumerator.NCRQuality.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.NCRQuality.Security>(CEnumerator.SecurityLevel.PROJECT, eNCRQualitySecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.NSR:
                            eNCRSafetySecurityId = (CEnumerator.NCRSafety.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.NCRSafety.Security>(CEnumerator.SecurityLevel.PROJECT, eNCRSafetySecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.TND:
                            eTenderSecurityId = (CEnumerator.Tender.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.Tender.Security>(CEnumerator.SecurityLevel.PROJECT, eTenderSecurityId, ref sData, iMID, 0);
                            break;

                        case (int)CEnumerator.Modules.LVC:
                            eLiveCommentingId = (CEnumerator.LiveCommenting.Security)iSecEnum;
                            sUpdateFieldname = moSecurity.GetSecurityAccessFields<CEnumerator.LiveCommenting.Security>(CEnumerator.SecurityLevel.PROJECT, eLiveCommentingId, ref sData, iMID, 0);
                            break;

                    }

                    // The write-back is skipped when no field name was resolved, leaving
                    // FIELD_NAME as it came in.
                    if (sUpdateFieldname.Length > 0)
                    {
                        oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[i]["FIELD_NAME"] = sUpdateFieldname;
                    }

                    // A user parameter is added only when users were supplied, a field name was
                    // found, and VALUE is non-empty. For example, VALUE "" is skipped, while VALUE
                    // "Y" adds a STRING parameter named after the field.
                    if(oDsInput.Tables["INPUT_USERS"].Rows.Count> 0 && sUpdateFieldname.Length > 0 && oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[i]["VALUE"].ToString().Length> 0)
                    {
                        CSQLManager.MakeParm(ref oDsUserParms, sUpdateFieldname, CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[i]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.NOT_USED);
                    }

                    // This applies the same rule to groups, but into a separate parameter set, so
                    // the user and group SET clauses are built independently from the same rows.
                    if (oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0 && sUpdateFieldname.Length > 0 && oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[i]["VALUE"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDsGroupParms, sUpdateFieldname, CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[i]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.NOT_USED);
                    }

                }

                /// <summary>
                /// Get Transaction Time
                /// </summary>
                oTools = new CTools(ref moBaton);
                

                    // All statements for users and groups go into this one list, which is run
                    // later inside a single transaction.
                    oSQLList = new List<string>();
                // INPUT_MAIN was already required to have at least one row, so this block always
                // runs once execution gets here. With no user rows, its loop simply adds nothing.
                if (oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0) /* Users */
                {

                    // Audit fields are appended after the module fields, so every user update also
                    // records who edited, when, and the module id under IS_MODIFIED.
                    CSQLManager.MakeParm(ref oDsUserParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.LOGIN_NAME, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.NOT_USED);
                    CSQLManager.MakeParm(ref oDsUserParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND), CEnumerator.DBManager.DBOperators.NOT_USED);
                    CSQLManager.MakeParm(ref oDsUserParms, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.STRING, iMID.ToString(), CEnumerator.DBManager.DBOperators.NOT_USED);
                    // The SET clause is built once, before the loop, so every user's update shares
                    // the same assignments and the same LAST_EDITED_ON value.
                    sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsUserParms);

                    for (int i = 0; i < oDsInput.Tables["INPUT_USERS"].Rows.Count; i++)
                    {
                        // Single quotes are doubled for SQL literals, so a login of a'b is sent as
                        // a''b.
                        sLoginName = oDsInput.Tables["INPUT_USERS"].Rows[i]["LOGIN_NAME"].ToString().Replace("'", "''");
                        // GetSQL receives these values as an ordered list, with the module id
                        // passed twice. Keep this order in step with the INSERT_HEADER template.
                        oSQLData = new List<string>();
                        oSQLData.Add(iMID.ToString());
                        oSQLData.Add(sLoginName);
                        oSQLData.Add(moBaton.msLoginName);
                        oSQLData.Add(oTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false));
                        oSQLData.Add(iMID.ToString());
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEC, CEnumerator.SEC.ManageModuleSecuritySQL.INSERT_HEADER, oSQLData));

                        // The update for a user is added right after that user's insert, so the
                        // list alternates insert and update for each user.
                        oSQLData = new List<string>();
                        oSQLData.Add(sSQL);
                        oSQLData.Add(sLoginName);
                        oSQLData.Add(iMID.ToString());
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEC, CEnumerator.SEC.ManageModuleSecuritySQL.UPDATE_HEADER, oSQLData));
                    }


                }

                if (oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0) /* Groups */
                {

                    // Groups get their own audit parameters and their own SET clause, built from
                    // oDsGroupParms rather than the user set.
                    CSQLManager.MakeParm(ref oDsGroupParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.LOGIN_NAME, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.NOT_USED);
                    CSQLManager.MakeParm(ref oDsGroupParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.SECOND), CEnumerator.DBManager.DBOperators.NOT_USED);
                    CSQLManager.MakeParm(ref oDsGroupParms, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.STRING, iMID.ToString(), CEnumerator.DBManager.DBOperators.NOT_USED);

                    sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsGroupParms);

                    for (int j = 0; j < oDsInput.Tables["INPUT_GROUPS"].Rows.Count; j++)
                    {
                        // A GROUP_ID that does not parse becomes 0 and is still used to build this
                        // group's insert and update.
                        int.TryParse(oDsInput.Tables["INPUT_GROUPS"].Rows[j]["GROUP_ID"].ToString(), out iGID);
                        oSQLData = new List<string>();
                        oSQLData.Add(iMID.ToString());
                        oSQLData.Add(iGID.ToString());
                        oSQLData.Add(moBaton.msLoginName);
                        oSQLData.Add(oTools.GetDate(CEnumerator.TimeAccuracy.SECOND, false));
                        oSQLData.Add(iMID.ToString());
                        // Each group gets an INSERT_HEADER_ACL statement followed by an
                        // UPDATE_HEADER_ACL statement, mirroring the user pair above with the
                        // group id in place of the login name.
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEC, CEnumerator.SEC.ManageModuleSecuritySQL.INSERT_HEADER_ACL, oSQLData));

                        oSQLData = new List<string>();
                        oSQLData.Add(sSQL);
                        oSQLData.Add(iGID.ToString());
                        oSQLData.Add(iMID.ToString());
                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEC, CEnumerator.SEC.ManageModuleSecuritySQL.UPDATE_HEADER_ACL, oSQLData));
                    }
                }


                    oDBMgr = new CDBManager(ref moBaton);

                    // The transaction is opened only after every statement has been built, so an
                    // error while building them never leaves a transaction open. A failed begin
                    // returns at once, and the finally block then does not roll back.
                    eTransactionFlag = oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);
                    if (eTransactionFlag == CEnumerator.ReturnCode.FAILED)
                        return CEnumerator.ReturnCode.FAILED;

                    // When no users and no groups were given, the list is empty and eReturn stays
                    // FAILED. The finally block then rolls back the transaction that was just
                    // opened.
                    if (oSQLList != null && oSQLList.Count > 0)
                    {
                        // Any result other than FAILED counts as success for the whole batch.
                        if (oDBMgr.ExecuteSQL(oSQLList) != CEnumerator.ReturnCode.FAILED)
                            eReturn = CEnumerator.ReturnCode.SUCCESSFUL;
                    }

                

            }
            catch (Exception Ex)
            {
                // eReturn is set to SUCCESSFUL only as the last step of the try block, so reaching
                // this catch always leaves it FAILED. Any open transaction is then rolled back in
                // the finally block.
                List<string> objResources = new List<string>();
                objResources.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, CEnumerator.SEC.ManageModuleSecurity.FATAL_ERROR, objResources, (int)CEnumerator.Language.ENGLISH));
            }
            finally
            {
                // Commit or rollback happens only when the begin succeeded. Both oDBMgr and oTools
                // are created before the begin, so they are set whenever this flag is SUCCESSFUL.
                if (eReturn == CEnumerator.ReturnCode.SUCCESSFUL)
                {
                    if (eTransactionFlag == CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                    // The flag is cleared before committing, which marks the transaction as no
                    // longer open whatever the commit returns.
                    eTransactionFlag = CEnumerator.ReturnCode.FAILED;
                        // A failed commit is logged and turns the method's result into FAILED,
                        // even though every statement had succeeded.
                        if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESSFUL)
                        {
                            oTools.TransactionErrorLogger("Method Name : ManageModuleSecurity" + "\t" + " Transaction Commit Failed");
                            eReturn = CEnumerator.ReturnCode.FAILED;
                        }
                    }
                }
                else
                {
                    if (eTransactionFlag == CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                    eTransactionFlag = CEnumerator.ReturnCode.FAILED;
                        // A failed rollback is logged. The result stays FAILED either way, since
                        // this branch is only reached when eReturn is not SUCCESSFUL.
                        if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESSFUL)
                        {
                            oTools.TransactionErrorLogger("Method Name :ManageModuleSecurity" + "\t" + " Transaction Rollback Failed");
                            eReturn = CEnumerator.ReturnCode.FAILED;
                        }
                    }
                }
                // Trace end runs on every exit, matching the trace start at the top.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TRACE_END);
                oDiagnostic = null;
                oDBMgr = null;
                moSecurity = null;
                oTools = null;
                oDsUserParms = null;
                oSQLList = null;
                oSQLData = null;
            }
            return eReturn;
        }

        #region Common private Methods
        /// <summary>
        /// This method returns the input schema for managing module security
        /// </summary>
        /// <returns>Input schema dataset</returns>
        public DataSet GetSchemaManageMasterSecurity()
        {
            #region variable declaration
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            DataSet oDsInput = null;
            DataTable oDTInput = null;
            #endregion

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TRACE_START);
                CTools oTools = new CTools(ref moBaton);

                // The four tables built here match the four-table minimum that both
                // ManageModuleSecurity and the validator check for.
                oDsInput = new DataSet();

                oDTInput = new DataTable();
                oDTInput.TableName = "INPUT_MAIN";
                // The two boolean arguments are passed straight to AddInputDataColumn and differ
                // only for LOGIN_NAME, GROUP_ID and VALUE.
                oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDTInput, "MASTER_ITEM_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oDsInput.Tables.Add(oDTInput);
                //========================================================================
                oDTInput = new DataTable();
                oDTInput.TableName = "INPUT_USERS";
                oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDTInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.LOGIN_NAME, true, false);
                oDsInput.Tables.Add(oDTInput);
                //========================================================================
                oDTInput = new DataTable();
                oDTInput.TableName = "INPUT_GROUPS";
                oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDTInput, "GROUP_ID", CEnumerator.DBManager.DataTypes.IntegerType, true, false);
                oDsInput.Tables.Add(oDTInput);

                //========================================================================
                oDTInput = new DataTable();
                // Each security row links to its INPUT_MAIN row through PROCESS_ID, and carries a
                // SECURITY_ID and the VALUE to store.
                oDTInput.TableName = "INPUT_SECURITY_DETAILS";
                oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDTInput, "SECURITY_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDTInput, "VALUE", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oDsInput.Tables.Add(oDTInput);


                // With PROCESS_ID as primary key, adding a second INPUT_MAIN row with the same
                // PROCESS_ID makes ADO.NET throw a ConstraintException.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };


            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TRACE_END);
                oDiagnostic = null;
                oDTInput = null;
            }
            return oDsInput;
        }


        /// <summary>
        /// This method will validate the data based on the contract
        /// </summary>
        /// <param name="oDsInput">Input Data</param>
        /// <returns>Return code </returns>
        private CEnumerator.ReturnCode ValidateDataManageMasterSecurity(DataSet oDsInput)
        {
            #region Variable declaration
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.FAILED;
            DataRow[] oDrErrors = null;
            List<CMessage> oMessages = null;
            List<string> oResources = null;
            String sTableName = string.Empty;
            String sFieldsToValidate = string.Empty;
            String sFieldsToCheckNulls = string.Empty;
            bool blnReqFieldStatus = false;
            bool blnUsers = false;
            bool blnGroups = false;
            bool blnSecurities = false;
            #endregion
            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TRACE_START);

                // A null DataSet skips every check and returns FAILED with only the null-check
                // message.
                if (oDsInput != null) /* Valid null check*/
                {
                    oMessages = new List<CMessage>();

                    // A short table count adds a message but does not stop the checks. A missing
                    // named table then makes a Rows access below throw, which ends in the catch
                    // block.
                    if (oDsInput.Tables.Count < 4)
                    {
                        oMessages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CTL, CEnumerator.CTL.ValidateProjectContactsSQL.INSUFFICIENT_DATA, null, (int)CEnumerator.Language.ENGLISH));
                    }

                    /// <summary>
                    /// Main Table Validation
                    /// </summary>
                    oTools = new CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    sFieldsToValidate = "PROCESS_ID,MASTER_ITEM_ID";
                    sFieldsToCheckNulls = "PROCESS_ID,MASTER_ITEM_ID";

                    // The main table must have both PROCESS_ID and MASTER_ITEM_ID present and
                    // non-null.
                    blnReqFieldStatus = oTools.ValidateInputDataTable(CEnumerator.Modules.SEC, ref oMessages, ref oDsInput, sTableName,
                                                                      sFieldsToValidate, sFieldsToCheckNulls);
                    // At least one user or one group is required. This message goes straight to
                    // moBaton.Messages, so it comes before the messages collected in oMessages,
                    // which are only appended in the finally block.
                    if (oDsInput.Tables["INPUT_USERS"].Rows.Count < 1 && oDsInput.Tables["INPUT_GROUPS"].Rows.Count < 1)
                        {
                            blnReqFieldStatus = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, CEnumerator.SEC.InputColumns.INPUT_ACCESS_DETAILS, null, (int)CEnumerator.Language.ENGLISH));
                        }
                   

                    //Input Access Details/PERMISSIONS Table
                    sTableName = "INPUT_USERS";
                    sFieldsToValidate = "PROCESS_ID,LOGIN_NAME";
                    // An empty null-check list means LOGIN_NAME is only checked for presence here,
                    // not for null values. The same applies to GROUP_ID below.
                    sFieldsToCheckNulls = "";

                    blnUsers = oTools.ValidateInputDataTable(CEnumerator.Modules.SEC, ref oMessages, ref oDsInput, sTableName,
                                                                             sFieldsToValidate, sFieldsToCheckNulls);

                    sTableName = "INPUT_GROUPS";
                    sFieldsToValidate = "PROCESS_ID,GROUP_ID";
                    sFieldsToCheckNulls = "";

                    blnGroups = oTools.ValidateInputDataTable(CEnumerator.Modules.SEC, ref oMessages, ref oDsInput, sTableName,
                                                                             sFieldsToValidate, sFieldsToCheckNulls);

                    // Security rows are matched to each main row by PROCESS_ID. The value is
                    // placed quoted into the filter expression, so it is compared as a string.
                    for (int iMainRow = 0; iMainRow < oDsInput.Tables["INPUT_MAIN"].Rows.Count; iMainRow++)
                    {
                    // Doubling quotes keeps a PROCESS_ID containing an apostrophe inside the
                    // literal. For example, a'b becomes 'a''b' in the filter.
                    oDrErrors = oDsInput.Tables["INPUT_SECURITY_DETAILS"].Select("PROCESS_ID = '" + oDsInput.Tables["INPUT_MAIN"].Rows[iMainRow]["PROCESS_ID"].ToString().Replace("'", "''") + "'");

                    if (oDrErrors == null || oDrErrors.Length == 0)
                    {
                        /* INPUT SECURITY ITEM */
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, CEnumerator.SEC.InputColumns.SECURITIES, null, (int)CEnumerator.Language.ENGLISH));
                        // This returns on the first INPUT_MAIN row without security rows and skips
                        // the security table check. The finally block still appends whatever
                        // oMessages already holds.
                        return CEnumerator.ReturnCode.FAILED;
                    }
                    }
                    sTableName = "INPUT_SECURITY_DETAILS";
                    sFieldsToValidate = "PROCESS_ID,SECURITY_ID,VALUE";
                    sFieldsToCheckNulls = "PROCESS_ID,SECURITY_ID";
                    // VALUE must be present as a column but may be null. PROCESS_ID and
                    // SECURITY_ID must be non-null.
                    blnSecurities = oTools.ValidateInputDataTable(CEnumerator.Modules.SEC, ref oMessages, ref oDsInput, sTableName,
                                                                             sFieldsToValidate, sFieldsToCheckNulls);

                    // All four checks always run before this test, so messages from every table
                    // are gathered even when an earlier one failed.
                    if (blnReqFieldStatus && blnUsers && blnGroups && blnSecurities)
                        eReturn = CEnumerator.ReturnCode.SUCCESSFUL;
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, CEnumerator.SEC.InputColumns.INPUT_NULLCHECK, null, (int)CEnumerator.Language.ENGLISH));
                }
            }
            catch (Exception Ex)
            {
                List<string> objResources = new List<string>();
                objResources.Add(Ex.Message);
                // An exception leaves eReturn as FAILED and reports its text through the
                // catch-block message.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SEC, CEnumerator.SEC.InputColumns.INPUT_CATCHBLOCK, objResources, (int)CEnumerator.Language.ENGLISH));
            }
            finally
            {
                // The messages collected from the table checks are moved onto the baton here, on
                // every exit path including the early return.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.TRACE_END);
                oDiagnostic = null;
                oTools = null;
                oMessages = null;
                oResources = null;
            }
            return eReturn;
        }
        #endregion
    }
}
