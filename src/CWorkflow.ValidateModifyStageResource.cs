/*
 * Validates a request to change the people assigned to one stage of a workflow run, returning
 * Success only when every check passes and otherwise adding messages to moBaton.Messages and
 * returning Failure. It reads the run and stage from INPUT_MAIN, looks up the run's object and
 * type, and sorts INPUT_RESOURCES rows by their ADD_UPDATE_DELETE_REOPEN code to decide which
 * permission checks on that object apply, unless SKIP_REASSIGN_SECURITY is "1". For documents and
 * tasks it also refuses the change when a user holding the object checked out matches a recipient
 * of the routing entries being updated or deleted. CanModifyStageResource decides whether the
 * result can be Success. Plan dates in the past and added logins outside the owning project can
 * still turn the result into Failure.
 */
namespace PelvaNix
{
    public partial class CWorkflow
    {
        private Wrench_Shared.CEnumerator.ReturnCode ValidateModifyStageResource(System.Data.DataSet oDsInput)
        {
            // The diagnostics object shares moBaton with every other helper here. Its Entering
            // call at the start of try is paired with the Exiting call in finally, so the exit is
            // also recorded on each early return and after an exception.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDB;
            CDocument oDoc;
            CSecurity oSec;
            Wrench_Utilities.CTools oTools = null;

            Wrench_Shared.CEnumerator.Objects nObjType;
            // Success is assigned in one place only, after the CanModifyStageResource call. Every
            // return that comes before that point (permission, external access and checkout
            // checks) therefore hands back Failure without setting it again.
            Wrench_Shared.CEnumerator.ReturnCode nReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            // Starting at FullAccess means a branch that finds nothing to forbid lets the request
            // through. Only an explicit NoAccess stops it after the switch.
            Wrench_Shared.CEnumerator.SecurityAccess nAccess = Wrench_Shared.CEnumerator.SecurityAccess.FullAccess;

            System.Data.DataSet oDs = null;
            System.Data.DataSet oDs1 = null;
            System.Data.DataRow[] arrDr = null;
            System.Collections.Generic.List<string> oParam = null;
            System.Collections.Generic.List<string> oParam1 = null;
            System.Collections.Generic.List<string> oAssignUsers = null;

            int nRunId = 0;
            int nObjTypeId = -1;
            int nObjId = 0;
            int nStageId = 0;
            bool bIsProject = false;
            bool bCaptureAssign = false;
            string sUserName = string.Empty;
            string sAssigList = string.Empty;

            System.Data.DataRow[] oDrUpdate = null;
            System.Data.DataRow[] oDrDelete = null;
            System.Data.DataRow[] oDrAdd = null;
            System.Data.DataRow[] oDrAssignUpdate = null;

            System.Data.DataSet oDsSecCheck = null;
            string sTaskSecQuery = string.Empty;
            // A value of -1 or 0 leaves the project-membership check at the end switched off,
            // because that check runs only when this is greater than zero.
            int nProjectId = -1;

            System.Data.DataSet oDsProject = null;
            System.Data.DataSet oDsFolder = null;

            System.Collections.Generic.List<string> oLoginNames = null;

            try
            {
                // The diagnostics hook is called before any input is read, so a null or malformed
                // input still produces a matching Entering and Exiting pair.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entering);

                if (oDsInput == null)
                {
                    // A missing input dataset is reported with message 2 of the Workflow module,
                    // and the method falls through to return the initial Failure.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 2, null));
                }
                else
                {
                    // Both RUN_ID and STAGE_ID must parse as integers greater than zero. Otherwise
                    // message 2 is added. If INPUT_MAIN is absent or has no rows, the indexer
                    // throws before any parse happens, and the catch block reports it as message
                    // 1.
                    if (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out nRunId) == false ||
                        nRunId <= 0 ||
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAGE_ID"].ToString(), out nStageId) == false ||
                        nStageId <= 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 2, null));
                    }
                    else
                    {
                        // Resources can only be changed while the run is Running. Any other status
                        // reported by GetWFRunStatus adds message 34 and ends with Failure.
                        if (GetWFRunStatus(nRunId) != Wrench_Shared.CEnumerator.Workflow.Status.Running)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 34, null));                            
                        }
                        else
                        {
                            oParam = new System.Collections.Generic.List<string>();
                            oParam.Add(nRunId.ToString());

                            oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                            // Workflow query 1, keyed by the run id, is trimmed to OBJECT_ID and
                            // OBJECT_TYPE so that only the object the run belongs to is fetched.
                            oDs = oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 1, oParam), "OBJECT_ID,OBJECT_TYPE"), false);
                            // The object type text is mapped to a numeric id by GetObjectTypeId
                            // and then parsed back from its string form. If there is no row or
                            // either value fails to parse, control goes to the else branch, which
                            // adds message 3.
                            if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0 &&
                                int.TryParse(oDs.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out nObjId) &&
                                int.TryParse(Wrench_SQLBank.CSQLManager.GetObjectTypeId(oDs.Tables[0].Rows[0]["OBJECT_TYPE"].ToString()).ToString(), out nObjTypeId))
                            {
                                nObjType = (Wrench_Shared.CEnumerator.Objects)nObjTypeId;

                                // Permission checks are skipped only when the
                                // SKIP_REASSIGN_SECURITY column exists, is not DBNull, and its
                                // text is exactly "1". A missing column, a null or any other value
                                // such as "true" keeps the checks on.
                                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_REASSIGN_SECURITY") == false ||
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_REASSIGN_SECURITY"] == System.DBNull.Value ||
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_REASSIGN_SECURITY"].ToString().Equals("1") == false)
                                {
                                    oSec = new CSecurity(ref moBaton);

                                    // Each supported object type classifies the rows the same way
                                    // and checks that type's own rights. Task asks for AssignSelf
                                    // in the fallback. Part returns as soon as the fallback yields
                                    // NoAccess. ProductStructure replaces the delete-rights check
                                    // with a ModifyResources check.
                                    switch (nObjType)
                                    {
                                        case Wrench_Shared.CEnumerator.Objects.Document:
                                            // The four selections go by their filters, not their
                                            // names. The first holds Delete-coded rows for logins
                                            // other than the caller. The second holds Add-coded
                                            // rows. The third holds Delete-coded rows for the
                                            // caller. The fourth holds every Delete-coded row.
                                            // Doubling apostrophes keeps a login such as O'Neil
                                            // from breaking the DataTable.Select filter
                                            // expression.
                                            oDrUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME <> '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrDelete = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Add).ToString());
                                            oDrAdd = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME = '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrAssignUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString());

                                            // Any Add-coded row requires DeleteResources on the
                                            // document. A check result of 0 marks the request
                                            // NoAccess.
                                            if (oDrDelete != null && oDrDelete.Length > 0 && (int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Document, nObjId, Wrench_Shared.CEnumerator.Document.Security.DeleteResources, moBaton.msLoginName, false) == 0)
                                                nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;

                                            // Any Delete-coded row also requires
                                            // ReassignResources. Either failed check sets
                                            // NoAccess, and neither check can set access back, so
                                            // one failure is enough to block unless the fallback
                                            // below overrides it.
                                            if (oDrAssignUpdate != null && oDrAssignUpdate.Length > 0 && (int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Document, nObjId, Wrench_Shared.CEnumerator.Document.Security.ReassignResources, moBaton.msLoginName, false) == 0)
                                                nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;

                                            // Fallback for a narrow case: access was refused, the
                                            // caller's own row is the only Delete-coded row, and
                                            // at least one Add-coded row exists. For example, one
                                            // Delete row for the caller and one Add row for
                                            // another user gives counts 0, ≥1 and 1, so the
                                            // fallback runs.
                                            if (nAccess == Wrench_Shared.CEnumerator.SecurityAccess.NoAccess && oDrUpdate != null && oDrUpdate.Length == 0 && oDrDelete != null && oDrDelete.Length > 0 && oDrAdd != null && oDrAdd.Length == 1)
                                            {
                                                oParam = new System.Collections.Generic.List<string>();
                                                oParam.Add(nObjId.ToString());
                                                oParam.Add(Wrench_SQLBank.CSQLManager.GetObjectTypeCode(Wrench_Shared.CEnumerator.Objects.Document, Wrench_Shared.CEnumerator.Modules.Workflow));
                                                oParam.Add(nStageId.ToString());
                                                oParam.Add(moBaton.msLoginName);

                                                // Workflow query 160 takes, in order, the object id,
                                                // the object type code, the stage id and the
                                                // caller's login. Any returned row lets the
                                                // assign-right check below decide access.
                                                sTaskSecQuery = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 160, oParam);

                                                oDsSecCheck = oDB.GetData(sTaskSecQuery, false);

                                                // The result replaces nAccess outright. If the
                                                // assign check also returns no access, the block
                                                // after the switch still stops the request. If the
                                                // query returns no rows, NoAccess stays.
                                                if (oDsSecCheck != null && oDsSecCheck.Tables.Count > 0 && oDsSecCheck.Tables[0].Rows.Count > 0)
                                                    nAccess = (Wrench_Shared.CEnumerator.SecurityAccess)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Document, nObjId, Wrench_Shared.CEnumerator.Document.Security.AssignResources, moBaton.msLoginName, false);
                                            }
                                            break;

                                        case Wrench_Shared.CEnumerator.Objects.Task:
                                            // Same four selections as for documents, applied to
                                            // the task's INPUT_RESOURCES rows.
                                            oDrUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME <> '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrDelete = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Add).ToString());
                                            oDrAdd = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME = '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrAssignUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString());

                                            if (oDrDelete != null && oDrDelete.Length > 0 && (int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Task, nObjId, Wrench_Shared.CEnumerator.Task.Security.DeleteResources, moBaton.msLoginName, false) == 0)
                                                nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;

                                            if (oDrAssignUpdate != null && oDrAssignUpdate.Length > 0 && (int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Task, nObjId, Wrench_Shared.CEnumerator.Task.Security.ReassignResources, moBaton.msLoginName, false) == 0)
                                                nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;

                                            // Same fallback as for documents, except that the
                                            // final decision uses the task's AssignSelf right
                                            // rather than AssignResources.
                                            if (nAccess == Wrench_Shared.CEnumerator.SecurityAccess.NoAccess && oDrUpdate != null && oDrUpdate.Length == 0 && oDrDelete != null && oDrDelete.Length > 0 && oDrAdd != null && oDrAdd.Length == 1)
                                            {
                                                oParam = new System.Collections.Generic.List<string>();
                                                oParam.Add(nObjId.ToString());
                                                oParam.Add(Wrench_SQLBank.CSQLManager.GetObjectTypeCode(Wrench_Shared.CEnumerator.Objects.Task, Wrench_Shared.CEnumerator.Modules.Workflow));
                                                oParam.Add(nStageId.ToString());
                                                oParam.Add(moBaton.msLoginName);

                                                sTaskSecQuery = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 160, oParam);

                                                oDsSecCheck = oDB.GetData(sTaskSecQuery, false);

                                                if (oDsSecCheck != null && oDsSecCheck.Tables.Count > 0 && oDsSecCheck.Tables[0].Rows.Count > 0)
                                                    nAccess = (Wrench_Shared.CEnumerator.SecurityAccess)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Task, nObjId, Wrench_Shared.CEnumerator.Task.Security.AssignSelf, moBaton.msLoginName, false);
                                            }
                                            break;

                                        case Wrench_Shared.CEnumerator.Objects.Part:
                                            // Same classification for parts. Only this branch
                                            // returns directly when the fallback's assign check
                                            // yields NoAccess.
                                            oDrUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME <> '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrDelete = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Add).ToString());
                                            oDrAdd = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME = '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrAssignUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString());

                                            if (oDrDelete != null && oDrDelete.Length > 0 && (int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Part, nObjId, Wrench_Shared.CEnumerator.Part.Security.DeleteResources, moBaton.msLoginName, false) == 0)
                                                nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;

                                            if (oDrAssignUpdate != null && oDrAssignUpdate.Length > 0 && (int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Part, nObjId, Wrench_Shared.CEnumerator.Part.Security.ReassignResources, moBaton.msLoginName, false) == 0)
                                                nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;

                                            if (nAccess == Wrench_Shared.CEnumerator.SecurityAccess.NoAccess && oDrUpdate != null && oDrUpdate.Length == 0 && oDrDelete != null && oDrDelete.Length > 0 && oDrAdd != null && oDrAdd.Length == 1)
                                            {
                                                oParam = new System.Collections.Generic.List<string>();
                                                oParam.Add(nObjId.ToString());
                                                oParam.Add(Wrench_SQLBank.CSQLManager.GetObjectTypeCode(Wrench_Shared.CEnumerator.Objects.Part, Wrench_Shared.CEnumerator.Modules.Workflow));
                                                oParam.Add(nStageId.ToString());
                                                oParam.Add(moBaton.msLoginName);

                                                sTaskSecQuery = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 160, oParam);

                                                oDsSecCheck = oDB.GetData(sTaskSecQuery, false);

                                                if (oDsSecCheck != null && oDsSecCheck.Tables.Count > 0 && oDsSecCheck.Tables[0].Rows.Count > 0)
                                                {
                                                    nAccess = (Wrench_Shared.CEnumerator.SecurityAccess)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.Part, nObjId, Wrench_Shared.CEnumerator.Part.Security.AssignResources, moBaton.msLoginName, false);
                                                    // The method returns here with the initial Failure.
                                                    // finally still runs, so diagnostics and cleanup
                                                    // still happen.
                                                    if (nAccess == Wrench_Shared.CEnumerator.SecurityAccess.NoAccess) return nReturn;
                                                }
                                            }
                                            break;

                                        case Wrench_Shared.CEnumerator.Objects.ChangeProposal:
                                            // Change proposals follow the document pattern, using
                                            // their own DeleteResources, ReassignResources and
                                            // AssignResources rights.
                                            oDrUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME <> '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrDelete = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Add).ToString());
                                            oDrAdd = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME = '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrAssignUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString());

                                            if (oDrDelete != null && oDrDelete.Length > 0 && (int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ChangeProposal, nObjId, Wrench_Shared.CEnumerator.ChangeProposal.Security.DeleteResources, moBaton.msLoginName, false) == 0)
                                                nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;

                                            if (oDrAssignUpdate != null && oDrAssignUpdate.Length > 0 && (int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ChangeProposal, nObjId, Wrench_Shared.CEnumerator.ChangeProposal.Security.ReassignResources, moBaton.msLoginName, false) == 0)
                                                nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;

                                            if (nAccess == Wrench_Shared.CEnumerator.SecurityAccess.NoAccess && oDrUpdate != null && oDrUpdate.Length == 0 && oDrDelete != null && oDrDelete.Length > 0 && oDrAdd != null && oDrAdd.Length == 1)
                                            {
                                                oParam = new System.Collections.Generic.List<string>();
                                                oParam.Add(nObjId.ToString());
                                                oParam.Add(Wrench_SQLBank.CSQLManager.GetObjectTypeCode(Wrench_Shared.CEnumerator.Objects.ChangeProposal, Wrench_Shared.CEnumerator.Modules.Workflow));
                                                oParam.Add(nStageId.ToString());
                                                oParam.Add(moBaton.msLoginName);

                                                sTaskSecQuery = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 160, oParam);

                                                oDsSecCheck = oDB.GetData(sTaskSecQuery, false);

                                                if (oDsSecCheck != null && oDsSecCheck.Tables.Count > 0 && oDsSecCheck.Tables[0].Rows.Count > 0)
                                                    nAccess = (Wrench_Shared.CEnumerator.SecurityAccess)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ChangeProposal, nObjId, Wrench_Shared.CEnumerator.ChangeProposal.Security.AssignResources, moBaton.msLoginName, false);
                                            }
                                            break;

                                        case Wrench_Shared.CEnumerator.Objects.ChangeNote:
                                            // Change notes follow the same pattern, using the
                                            // ChangeNote security rights.
                                            oDrUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME <> '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrDelete = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Add).ToString());
                                            oDrAdd = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME = '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrAssignUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString());

                                            if (oDrDelete != null && oDrDelete.Length > 0 && (int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ChangeNote, nObjId, Wrench_Shared.CEnumerator.ChangeNote.Security.DeleteResources, moBaton.msLoginName, false) == 0)
                                                nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;

                                            if (oDrAssignUpdate != null && oDrAssignUpdate.Length > 0 && (int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ChangeNote, nObjId, Wrench_Shared.CEnumerator.ChangeNote.Security.ReassignResources, moBaton.msLoginName, false) == 0)
                                                nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;

                                            if (nAccess == Wrench_Shared.CEnumerator.SecurityAccess.NoAccess && oDrUpdate != null && oDrUpdate.Length == 0 && oDrDelete != null && oDrDelete.Length > 0 && oDrAdd != null && oDrAdd.Length == 1)
                                            {
                                                oParam = new System.Collections.Generic.List<string>();
                                                oParam.Add(nObjId.ToString());
                                                oParam.Add(Wrench_SQLBank.CSQLManager.GetObjectTypeCode(Wrench_Shared.CEnumerator.Objects.ChangeNote, Wrench_Shared.CEnumerator.Modules.Workflow));
                                                oParam.Add(nStageId.ToString());
                                                oParam.Add(moBaton.msLoginName);

                                                sTaskSecQuery = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 160, oParam);

                                                oDsSecCheck = oDB.GetData(sTaskSecQuery, false);

                                                if (oDsSecCheck != null && oDsSecCheck.Tables.Count > 0 && oDsSecCheck.Tables[0].Rows.Count > 0)
                                                    nAccess = (Wrench_Shared.CEnumerator.SecurityAccess)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ChangeNote, nObjId, Wrench_Shared.CEnumerator.ChangeNote.Security.AssignResources, moBaton.msLoginName, false);
                                            }
                                            break;

                                        case Wrench_Shared.CEnumerator.Objects.ProductStructure:
                                            oDrUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME <> '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrDelete = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Add).ToString());
                                            oDrAdd = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString() + "  AND LOGIN_NAME = '" + moBaton.msLoginName.Replace("'", "''") + "'");
                                            oDrAssignUpdate = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN = " + ((int)Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString());

                                            // For product structures, Add-coded rows need
                                            // ModifyResources, and only when the caller has no
                                            // Delete-coded row of their own. If the caller's own
                                            // row is present, this check is skipped entirely.
                                            if (oDrDelete != null && oDrDelete.Length > 0)
                                            {
                                                if (oDrAdd == null || oDrAdd.Length < 1)
                                                {
                                                    if ((int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ProductStructure, nObjId, Wrench_Shared.CEnumerator.ProductStructure.Security.ModifyResources, moBaton.msLoginName, false) == 0) nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;
                                                }
                                            }

                                            if (oDrAssignUpdate != null && oDrAssignUpdate.Length > 0 && (int)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ProductStructure, nObjId, Wrench_Shared.CEnumerator.ProductStructure.Security.ReassignResources, moBaton.msLoginName, false) == 0)
                                                nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NoAccess;

                                            if (nAccess == Wrench_Shared.CEnumerator.SecurityAccess.NoAccess && oDrUpdate != null && oDrUpdate.Length == 0 && oDrDelete != null && oDrDelete.Length > 0 && oDrAdd != null && oDrAdd.Length == 1)
                                            {
                                                oParam = new System.Collections.Generic.List<string>();
                                                oParam.Add(nObjId.ToString());
                                                oParam.Add(Wrench_SQLBank.CSQLManager.GetObjectTypeCode(Wrench_Shared.CEnumerator.Objects.ProductStructure, Wrench_Shared.CEnumerator.Modules.Workflow));
                                                oParam.Add(nStageId.ToString());
                                                oParam.Add(moBaton.msLoginName);

                                                sTaskSecQuery = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 160, oParam);

                                                oDsSecCheck = oDB.GetData(sTaskSecQuery, false);

                                                if (oDsSecCheck != null && oDsSecCheck.Tables.Count > 0 && oDsSecCheck.Tables[0].Rows.Count > 0)
                                                    nAccess = (Wrench_Shared.CEnumerator.SecurityAccess)oSec.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ProductStructure, nObjId, Wrench_Shared.CEnumerator.ProductStructure.Security.AssignResources, moBaton.msLoginName, false);
                                            }
                                            break;

                                        // Object types without a case here get NotApplicable.
                                        // Since that is not NoAccess, the request is not blocked
                                        // by permissions.
                                        default:
                                            //MODULE IS NOT APPLICABLE.
                                            nAccess = Wrench_Shared.CEnumerator.SecurityAccess.NotApplicable;
                                            break;
                                    }

                                    // This is the single point where a refused permission from the
                                    // document, task, change proposal, change note or product
                                    // structure branches ends the validation.
                                    if (nAccess == Wrench_Shared.CEnumerator.SecurityAccess.NoAccess)
                                    {
                                        return nReturn;
                                    }
                                }

                                // The checkout and project lookups below run whether or not the
                                // permission checks were skipped.
                                if (nObjType == Wrench_Shared.CEnumerator.Objects.Document || nObjType == Wrench_Shared.CEnumerator.Objects.Task)
                                {
                                    if (nObjType == Wrench_Shared.CEnumerator.Objects.Document)
                                    {
                                        // sUserName is reset because IsDocCheckedOut fills it by
                                        // reference with the user holding the document.
                                        sUserName = string.Empty;
                                        oDoc = new CDocument(ref moBaton);

                                        // A document the caller cannot reach under the
                                        // external-user rules is refused with message 190 of the
                                        // Document module, passing "reassign" as its parameter.
                                        if (oDoc.IsDocumentAccessibleToExternalUsers(nObjId, moBaton.msLoginName, -1, -1, Wrench_Shared.CEnumerator.Document.DocumentType.None) == false)
                                        {
                                            oParam = new System.Collections.Generic.List<string>();
                                            oParam.Add("reassign");

                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 190, oParam));
                                            return nReturn;
                                        }

                                        // Only one checked-out user is possible on this path: the
                                        // name returned through sUserName.
                                        if (oDoc.IsDocCheckedOut(nObjId, ref sUserName))
                                        {
                                            oAssignUsers = new System.Collections.Generic.List<string>();
                                            oAssignUsers.Add(sUserName);
                                        }

                                        oDsFolder = new System.Data.DataSet();
                                        // This builds the filter DataSet for the lookup below,
                                        // matching IDOC_ID equal to the document id as an int
                                        // parameter.
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDsFolder, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes._int, nObjId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                                        // ORDER_ID from DOC_INFO becomes nProjectId for the later
                                        // membership check. A failed lookup adds message 2 but
                                        // does not stop validation.
                                        if (oDB.GetFieldValue<int>("DOC_INFO", "ORDER_ID", ref nProjectId, oDsFolder) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                                        {
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 2, null));
                                        }
                                    }
                                    else if (nObjType == Wrench_Shared.CEnumerator.Objects.Task)
                                    {
                                        oParam = new System.Collections.Generic.List<string>();
                                        oParam.Add(nObjId.ToString());
                                        // Document query 3 is given the task id and the numeric
                                        // CheckedOut association type, so it lists the checkout
                                        // records linked to the task.
                                        oParam.Add(System.Convert.ToInt32(Wrench_Shared.CEnumerator.Task.AssosciationType.CheckedOut).ToString());
                                        oDB = new Wrench_Utilities.CDBManager(ref moBaton);
                                        oDs1 = oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, 3, oParam), false);

                                        if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                                        {
                                            oAssignUsers = new System.Collections.Generic.List<string>();

                                            // Every COUT_BY value is collected, one per row.
                                            // Duplicate names are kept, but they only matter for
                                            // the Contains test below.
                                            for (int nObj = 0; nObj < oDs1.Tables[0].Rows.Count; nObj++)
                                                oAssignUsers.Add(oDs1.Tables[0].Rows[nObj]["COUT_BY"].ToString());
                                        }

                                        oParam = new System.Collections.Generic.List<string>();
                                        oParam.Add(nObjId.ToString());

                                        // ProjectMgmt query 4, keyed by task id and trimmed to
                                        // ORDER_ID, supplies the project the task belongs to.
                                        sTaskSecQuery = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ProjectMgmt, 4, oParam), "ORDER_ID");

                                        oDsProject = new System.Data.DataSet();
                                        oDsProject = oDB.GetData(sTaskSecQuery, false);

                                        if (oDsProject != null && oDsProject.Tables.Count > 0 && oDsProject.Tables[0].Rows.Count > 0)
                                        {
                                            // If ORDER_ID does not parse, TryParse sets nProjectId
                                            // to 0, which later disables the membership check.
                                            int.TryParse(oDsProject.Tables[0].Rows[0]["ORDER_ID"].ToString(), out nProjectId);
                                        }
                                    }

                                    // oDrAdd is reused here for rows coded Update or Delete,
                                    // replacing the earlier selection of the caller's own Delete
                                    // rows.
                                    oDrAdd = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN= " + System.Convert.ToInt32(Wrench_Shared.CEnumerator.AddUpdateDelete.Update).ToString() + " OR ADD_UPDATE_DELETE_REOPEN= " + System.Convert.ToInt32(Wrench_Shared.CEnumerator.AddUpdateDelete.Delete).ToString());

                                    // The recipient comparison happens only when a checked-out
                                    // user was found. Otherwise the request skips straight past
                                    // it.
                                    if (oAssignUsers != null && oAssignUsers.Count > 0)
                                    {
                                        for (int nCtr = 0; nCtr < oDrAdd.Length; nCtr++)
                                        {
                                            if (oDrAdd[nCtr]["ROUTING_SUB_ID"].ToString().Trim().Length > 0)
                                            {
                                                // Non-blank ROUTING_SUB_ID values are joined with
                                                // commas. For example, rows holding "12", " " and
                                                // "15" give "12,15", which is passed as one text
                                                // parameter to the query below.
                                                sAssigList = sAssigList.Length == 0 ? oDrAdd[nCtr]["ROUTING_SUB_ID"].ToString() : sAssigList + "," + oDrAdd[nCtr]["ROUTING_SUB_ID"].ToString();
                                            }
                                        }

                                        if (sAssigList.Length > 0)
                                        {
                                            oParam = new System.Collections.Generic.List<string>();
                                            oParam.Add(sAssigList);
                                            oParam.Add(nRunId.ToString());
                                            oParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAGE_ID"].ToString());

                                            // Workflow query 56 takes the routing id list, the run
                                            // id and the raw STAGE_ID text, and returns SENT_TO
                                            // recipients for those routing entries.
                                            oDs = oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 56, oParam), false);

                                            if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                                            {
                                                for (int nRw = 0; nRw < oDs.Tables[0].Rows.Count; nRw++)
                                                {
                                                    // The comparison is ordinal and case-sensitive via
                                                    // List.Contains. The first SENT_TO that matches a
                                                    // checked-out user is kept, and the loop stops.
                                                    if (oAssignUsers.Contains(oDs.Tables[0].Rows[nRw]["SENT_TO"].ToString()))
                                                    {
                                                        sUserName = oDs.Tables[0].Rows[nRw]["SENT_TO"].ToString();
                                                        bCaptureAssign = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                if (bCaptureAssign)
                                {
                                    oParam = new System.Collections.Generic.List<string>();
                                    oParam.Add(sUserName);

                                    // Message 55 names the matching checked-out user, and the
                                    // request is refused with Failure.
                                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 55, oParam));
                                    return nReturn;
                                }

                                oParam = new System.Collections.Generic.List<string>();
                                oParam.Add(nRunId.ToString());
                                oParam.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAGE_ID"].ToString());

                                oDs = oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Workflow, 55, oParam), false);

                                // Success is only possible when CanModifyStageResource succeeds
                                // and also sets bIsProject to true. Otherwise nReturn stays
                                // Failure, although the remaining checks still run and may add
                                // their own messages.
                                if (CanModifyStageResource(oDsInput, ref bIsProject) == Wrench_Shared.CEnumerator.ReturnCode.Success && bIsProject)
                                {
                                    nReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
                                }

                                oTools = new Wrench_Utilities.CTools(ref moBaton);
                                // Every INPUT_RESOURCES row with a non-null PLAN_DATE is compared,
                                // whatever its operation code.
                                for (int nCtr = 0; nCtr < oDsInput.Tables["INPUT_RESOURCES"].Rows.Count; nCtr++)
                                {
                                    if (oDsInput.Tables["INPUT_RESOURCES"].Rows[nCtr]["PLAN_DATE"] != System.DBNull.Value)
                                    {
                                        // Both sides pass through string parsing with the current
                                        // culture. The right side is the current date from GetDate
                                        // at day accuracy. A plan date strictly earlier than that
                                        // adds message 114 and forces Failure, even if Success had
                                        // already been set.
                                        if (System.Convert.ToDateTime(oDsInput.Tables["INPUT_RESOURCES"].Rows[nCtr]["PLAN_DATE"].ToString()) < System.Convert.ToDateTime(oTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.Day, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.MMDDYYYYAMPM)))
                                        {
                                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 114, null));
                                            nReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                            return nReturn;
                                        }
                                    }
                                }

                                // The login names from all Add-coded rows are collected for the
                                // project check.
                                oDrAdd = oDsInput.Tables["INPUT_RESOURCES"].Select("ADD_UPDATE_DELETE_REOPEN= " + System.Convert.ToInt32(Wrench_Shared.CEnumerator.AddUpdateDelete.Add).ToString());

                                if (oDrAdd != null && oDrAdd.Length > 0)
                                {
                                    oLoginNames = new System.Collections.Generic.List<string>();
                                    for (int nAdd = 0; nAdd < oDrAdd.Length; nAdd++)
                                    {
                                        oLoginNames.Add(oDrAdd[nAdd]["LOGIN_NAME"].ToString());
                                    }

                                    if (nObjType == Wrench_Shared.CEnumerator.Objects.Document || nObjType == Wrench_Shared.CEnumerator.Objects.Task)
                                    {
                                        // The check runs only for documents and tasks whose
                                        // project id was found greater than zero. For other object
                                        // types, or a failed project lookup, added logins are not
                                        // checked.
                                        if (oLoginNames != null && oLoginNames.Count > 0 && nProjectId > 0)
                                        {
                                            // If IsProjectResource rejects the list, Failure is
                                            // returned with no message added here, so any message
                                            // has to come from inside that call.
                                            if (new CProjects(ref moBaton).IsProjectResource(oLoginNames, nProjectId) == false)
                                            {
                                                nReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                                                return nReturn;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The run's object could not be found, or its id or type could not
                                // be parsed.
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 3, null));
                            }
                        }
                    }
                }
            }
            catch (System.Exception oEx)
            {
                // Any exception, including a missing table, column or row in the input, is turned
                // into message 1 carrying the exception text, and the result becomes Failure.
                oParam = new System.Collections.Generic.List<string>();
                oParam.Add(oEx.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Workflow, 1, oParam));
                nReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // finally runs on every exit path, including the early returns inside the switch,
                // so the Exiting diagnosis always pairs with the Entering one.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exiting);

                arrDr = null;
                oDs1 = null;
                oAssignUsers = null;
                oDs = null;
                oParam = null;
                oDB = null;
                oDiag = null;
                oDoc = null;
                oSec = null;
                oParam1 = null;
                oTools = null;
            }

            return nReturn;
        }
    }
}
