/*
 * Validates and applies workflow-level security settings carried in a DataSet with two tables.
 * INPUT_MAIN holds process, workflow, team template and stage, and INPUT_SECURITY_DETAILS holds a
 * security id, object type and value for each process. ManageSecurity routes a request by security
 * level, and for Workflow it calls ManageWorkflowSecurity. That method first runs
 * ValidateManageWorkflowSecurity, which calls ValidateDataManageWorkflowSecurity for the shape of
 * the tables and then checks admin rights, workflow type, stage existence and each security id.
 * Only after that does it map each detail row to a column name and run one SQL statement built
 * from a SET clause plus the workflow and stage ids. Every method reports problems as messages on
 * the shared moBaton and returns ReturnCode S or F, and exceptions are caught and turned into
 * generic message 1 instead of being thrown on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace PelvaNix
{
    public partial class CSecurity
    {
        #region Private Methods
        /// <summary>
        /// Checks only the shape of the input: the required and primary columns of INPUT_MAIN and
        /// INPUT_SECURITY_DETAILS, and that every main row has at least one detail row. Returns S
        /// only when both table checks pass; otherwise it returns F and leaves the reasons on
        /// moBaton.Messages.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataManageWorkflowSecurity(DataSet oDsInput)
        {

            // The diagnostics object is bound to moBaton, the state every method here shares for
            // messages, the login name and the client time zone.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTools = null;
            // Starts as F so that null input, an early return or a caught exception all report
            // failure.
            Wrench_Shared.CEnumerator.ReturnCode eReturn = Wrench_Shared.CEnumerator.ReturnCode.F;
            DataRow[] arrDataRows = null;

            // Messages from the table checks are gathered here and only copied to moBaton in the
            // finally block, so they land after any message the try or catch adds directly.
            List<Wrench_Shared.CMessage> messages = null;
            List<string> arrMessageArgs = null;
            String sTableNames = String.Empty;
            String sRequiredColumns = String.Empty;
            String sPrimaryColumns = String.Empty;
            bool bSuccess = false;
            bool bManageCatSuccess = false;
            try
            {
                // Paired with the End call in the finally block, so End is logged on every exit,
                // early returns included.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {

                    messages = new List<Wrench_Shared.CMessage>();
                    // Fewer than two tables only records server message 36 here and does not stop
                    // the run; the outcome is still decided by the table checks below.
                    if (oDsInput.Tables.Count < 2)
                    {
                        messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Server, 36));
                    }

                    oTools = new Wrench_Utilities.CTools(ref moBaton);

                    sTableNames = "INPUT_MAIN";
                    sRequiredColumns = "PROCESS_ID,WF_ID,TEAM_TEMPLATE,STAGE_ID";
                    // All four INPUT_MAIN columns are both required and primary; for the detail
                    // table below, VALUE is required but is not one of the primary columns.
                    sPrimaryColumns = "PROCESS_ID,WF_ID,TEAM_TEMPLATE,STAGE_ID";
                    // The result is kept in bSuccess rather than returned at once, so the
                    // detail-row check and the detail-table check still run and add their own
                    // messages.
                    bSuccess = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.Generic, ref messages, ref oDsInput, sTableNames, sRequiredColumns, sPrimaryColumns);
                    // Each INPUT_MAIN row needs detail rows with its PROCESS_ID. This check runs
                    // even if the INPUT_MAIN check failed. A missing table or column throws, and
                    // the catch reports it as generic message 1.
                    for (int iMainRow = 0; iMainRow < oDsInput.Tables["INPUT_MAIN"].Rows.Count; iMainRow++)
                    {
                    // The PROCESS_ID value goes into the filter unquoted, so a main row with
                    // PROCESS_ID 5 gives the filter "PROCESS_ID = 5" and matches the detail rows
                    // whose PROCESS_ID equals 5.
                    arrDataRows = oDsInput.Tables["INPUT_SECURITY_DETAILS"].Select("PROCESS_ID = " + oDsInput.Tables["INPUT_MAIN"].Rows[iMainRow]["PROCESS_ID"] ?.ToString());
                    if (arrDataRows == null || arrDataRows.Length == 0)
                    {
                        // Unlike the table checks, this message goes straight to moBaton, and F is
                        // returned at once, skipping the INPUT_SECURITY_DETAILS column check;
                        // messages already gathered are still copied in the finally block.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 31));
                        return eReturn;
                    }
                    }
                    sTableNames = "INPUT_SECURITY_DETAILS";
                    sRequiredColumns = "PROCESS_ID,SECURITY_ID,OBJECT_TYPE,VALUE";
                    // Only PROCESS_ID, SECURITY_ID and OBJECT_TYPE are primary, so VALUE must be
                    // present but takes no part in the primary-column check.
                    sPrimaryColumns = "PROCESS_ID,SECURITY_ID,OBJECT_TYPE";
                    bManageCatSuccess = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.Generic, ref messages, ref oDsInput, sTableNames, sRequiredColumns, sPrimaryColumns);
                    // Both flags are already computed, so the non-short-circuit & only combines
                    // them; either table failing gives F.
                    if (bSuccess & bManageCatSuccess)
                    {
                        eReturn = Wrench_Shared.CEnumerator.ReturnCode.S;
                    }
                }

                else
                {
                    // Null input skips every check and is reported directly with generic message
                    // 2, leaving the result F.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 2));
                }

            }
            catch (Exception ex)
            {
                arrMessageArgs = new List<string>();
                arrMessageArgs.Add(ex.Message);
                // Any exception, such as a missing table or column, becomes generic message 1
                // carrying the exception text, and F is returned.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 1, arrMessageArgs));

            }
            finally
            {
                // Runs on every exit, including the early return for a process without detail
                // rows, so gathered table messages are never lost.
                if (messages != null && messages.Count > 0)
                {
                    moBaton.Messages.AddRange(messages);
                }



                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oTools = null;
                messages = null;
                arrMessageArgs = null;

            }

            return eReturn;
        }

        /// <summary>
        /// Business validation run before any change is written: the structural checks first, then
        /// admin rights, workflow type, stage existence and each security id against its object
        /// type. Most checks set bSuccess to false and keep going so that all problems are reported
        /// in one call. A structural failure or an unsupported workflow type ends it early. Returns
        /// S only when nothing failed.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageWorkflowSecurity(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturn = Wrench_Shared.CEnumerator.ReturnCode.F;
            DataSet oDsParams = null;
            List<string> arrMessageArgs = null;

            int iSecurityId = -1;
            int iObjectType = -1;
            int iEntityType = -1;
            bool bSuccess = true;           


            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                // The guard throws rather than adding a message, so the failure reaches the caller
                // through the catch below as generic message 1 with the exception's text.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 2));
                }

                //initial validation.
                if ((int)ValidateDataManageWorkflowSecurity(oDsInput) == (int)(Wrench_Shared.CEnumerator.ReturnCode.F))
                {
                    // The called method has already put its reasons on moBaton, so this returns F
                    // without adding another message.
                    return eReturn;
                }
                // A user who is not an admin gets message 206, but checking continues so the
                // remaining input errors are reported in the same call.
                if (!new Wrench_Utilities.CTools(ref moBaton).IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 206));
                    bSuccess = false;
                }
               

                // Only the first INPUT_MAIN row is read for the workflow type, id and stage. If
                // TEAM_TEMPLATE does not parse, TryParse leaves iEntityType at 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEAM_TEMPLATE"].ToString(), out iEntityType);
                // Only Advanced and ControlledWorkflow are supported; any other type returns F at
                // once, so the stage and security id checks below are skipped for it.
                if (iEntityType != (int)Wrench_Shared.CEnumerator.WorkflowTypes.Advanced && iEntityType != (int)Wrench_Shared.CEnumerator.WorkflowTypes.ControlledWorkflow)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Document, 2));
                    bSuccess = false;
                    return eReturn;
                }
                // The two workflow types keep their stages in different tables: a controlled
                // workflow matches WF_ID against WF_TEAM_ID in WF_TEAM_STAGE_DET, and an advanced
                // one matches WF_ID in WF_STAGE_DET. Both also filter on STAGE_ID.
                if (iEntityType == (int)Wrench_Shared.CEnumerator.WorkflowTypes.ControlledWorkflow)
                {
                    oDsParams = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "WF_TEAM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAGE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    // A count below one means no stage row exists for this workflow and stage;
                    // this is reported with Security message 276.
                    if (new Wrench_Utilities.CDBManager(ref moBaton).GetRowCount("WF_TEAM_STAGE_DET", "WF_TEAM_ID", oDsParams) < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Security, 276));
                        bSuccess = false;
                    }
                }
                else if (iEntityType == (int)Wrench_Shared.CEnumerator.WorkflowTypes.Advanced)
                {
                    oDsParams = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "WF_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "STAGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAGE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    // Same stage check for advanced workflows, reported with Security message 277
                    // instead.
                    if (new Wrench_Utilities.CDBManager(ref moBaton).GetRowCount("WF_STAGE_DET", "WF_ID", oDsParams) < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Security, 277));
                        bSuccess = false;
                    }
                }
               
                // Each detail row is checked on its own: its security id must be a defined member
                // of the Security enum that belongs to the row's object type. For example, a Task
                // row is checked against Task.Security and a Part row against Part.Security.
                for (int index = 0; index < oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Count; index++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[index]["SECURITY_ID"].ToString(), out iSecurityId);
                    int.TryParse(oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[index]["OBJECT_TYPE"].ToString(), out iObjectType);
                    // Object types outside these six cases fall through with no message and leave
                    // bSuccess unchanged. A SECURITY_ID or OBJECT_TYPE that does not parse becomes
                    // 0 through TryParse.
                    switch (iObjectType)
                    {
                        case (int)Wrench_Shared.CEnumerator.ObjectType.Document:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Document.Security), iSecurityId))
                            {
                                arrMessageArgs = new List<string>();
                                arrMessageArgs.Add(iSecurityId.ToString());
                                // Generic message 29 carries the rejected security id, and one
                                // such message is added for each bad row.
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 29, arrMessageArgs));
                                bSuccess = false;
                                
                            }
                            break;
                        case (int)Wrench_Shared.CEnumerator.ObjectType.Task:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Task.Security), iSecurityId))
                            {
                                arrMessageArgs = new List<string>();
                                arrMessageArgs.Add(iSecurityId.ToString());
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 29, arrMessageArgs));
                                bSuccess = false;
                               
                            }
                            break;
                        case (int)Wrench_Shared.CEnumerator.ObjectType.ChangeProposal:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.ChangeProposal.Security), iSecurityId))
                            {
                                arrMessageArgs = new List<string>();
                                arrMessageArgs.Add(iSecurityId.ToString());
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 29, arrMessageArgs));
                                bSuccess = false;
                                
                            }
                            break;
                        case (int)Wrench_Shared.CEnumerator.ObjectType.ChangeNote:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.ChangeNote.Security), iSecurityId))
                            {
                                arrMessageArgs = new List<string>();
                                arrMessageArgs.Add(iSecurityId.ToString());
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 29, arrMessageArgs));
                                bSuccess = false;
                                
                            }
                            break;
                        case (int)Wrench_Shared.CEnumerator.ObjectType.Part:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Part.Security), iSecurityId))
                            {
                                arrMessageArgs = new List<string>();
                                arrMessageArgs.Add(iSecurityId.ToString());
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 29, arrMessageArgs));
                                bSuccess = false;
                               
                            }
                            break;
                        case (int)Wrench_Shared.CEnumerator.ObjectType.ProductStructure:
                            if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.ProductStructure.Security), iSecurityId))
                            {
                                arrMessageArgs = new List<string>();
                                arrMessageArgs.Add(iSecurityId.ToString());
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 29, arrMessageArgs));
                                bSuccess = false;
                                
                            }
                            break;
                    }

                }
                // bSuccess is false if any check above failed, including the admin check, so S
                // means every check passed.
                if (bSuccess)
                {
                    eReturn = Wrench_Shared.CEnumerator.ReturnCode.S;
                }

            }
            catch (Exception ex)
            {
                arrMessageArgs = new List<string>();
                arrMessageArgs.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 1, arrMessageArgs));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oDsParams = null;
                arrMessageArgs = null;

            }

            return eReturn;
        }

        /// <summary>
        /// Applies workflow security once ValidateManageWorkflowSecurity has succeeded.
        /// GetSecurityAccessFields turns each detail row's security id into a column name, which is
        /// stored back in the row's FIELD_NAME and paired with the row's VALUE as a parameter. All
        /// parameters become one SET clause in a SQL template chosen by workflow type, run once for
        /// the workflow and stage of the first INPUT_MAIN row. Returns S only if that statement was
        /// built and its execution did not return F.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageWorkflowSecurity(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode eReturn = Wrench_Shared.CEnumerator.ReturnCode.F;
            // These enum variables start at None, and on each pass only the one for the current
            // row's object type is assigned.
            Wrench_Shared.CEnumerator.Document.Security eDocumentSecurity = Wrench_Shared.CEnumerator.Document.Security.None;
            Wrench_Shared.CEnumerator.Task.Security eTaskSecurity = Wrench_Shared.CEnumerator.Task.Security.None;
            Wrench_Shared.CEnumerator.ChangeProposal.Security eChangeProposalSecurity = Wrench_Shared.CEnumerator.ChangeProposal.Security.None;
            Wrench_Shared.CEnumerator.ChangeNote.Security eChangeNoteSecurity = Wrench_Shared.CEnumerator.ChangeNote.Security.None;
            Wrench_Shared.CEnumerator.Part.Security ePartSecurity = Wrench_Shared.CEnumerator.Part.Security.None;
            Wrench_Shared.CEnumerator.ProductStructure.Security eProductStructureSecurity = Wrench_Shared.CEnumerator.ProductStructure.Security.None;
            CSecurity oCSecurity = null;
            DataSet oDsParams = null;
            string sSecurityAccessField = string.Empty;
            // Passed by reference to every GetSecurityAccessFields call and not reset between
            // rows, so any value set for one row is what the next row's call receives.
            string sFieldPrefix = string.Empty;
            string sSQL = string.Empty;
            string sSetStatement = string.Empty;
            List<string> arrMessageArgs = null;
            List<string> arrRowFilterValues = null;
            int iWfId = -1;
            int iStageId = -1;
            int iSecurityId = -1;
            int iObjectType = -1;
            int iEntityType = -1;


            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 2));
                }

                //initial validation.
                if ((int)ValidateManageWorkflowSecurity(oDsInput) == (int)(Wrench_Shared.CEnumerator.ReturnCode.F))
                {
                    return eReturn;
                }

                // FIELD_NAME is added to the caller's own DataSet, so after the call the caller
                // can read which column each detail row was mapped to.
                if (!oDsInput.Tables["INPUT_SECURITY_DETAILS"].Columns.Contains("FIELD_NAME"))
                {
                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Columns.Add("FIELD_NAME", typeof(string));
                }

                // The helper instance shares this instance's moBaton, so its messages go to the
                // same list.
                oCSecurity = new CSecurity(ref moBaton);

                // One parameter set is built across all detail rows, so all of them end up in a
                // single SET clause.
                oDsParams = new DataSet();
                for (int index = 0; index < oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Count; index++)
                {
                    // Reset for every row so that a row whose object type matches no case gets no
                    // column name or parameter, instead of reusing the previous row's.
                    sSecurityAccessField = string.Empty;
                    int.TryParse(oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[index]["SECURITY_ID"].ToString(), out iSecurityId);
                    int.TryParse(oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[index]["OBJECT_TYPE"].ToString(), out iObjectType);
                    switch (iObjectType)
                    {
                        case (int)Wrench_Shared.CEnumerator.ObjectType.Document:
                            // Validation has already rejected ids not defined in this enum, so the
                            // cast yields a named member.
                            eDocumentSecurity = (Wrench_Shared.CEnumerator.Document.Security)iSecurityId;
                             sSecurityAccessField = oCSecurity.GetSecurityAccessFields<Wrench_Shared.CEnumerator.Document.Security>(Wrench_Shared.CEnumerator.SecurityLevel.Workflow, eDocumentSecurity, ref sFieldPrefix, 1, 0);
                            break;
                        case (int)Wrench_Shared.CEnumerator.ObjectType.Task:
                            eTaskSecurity = (Wrench_Shared.CEnumerator.Task.Security)iSecurityId;
                            sSecurityAccessField = oCSecurity.GetSecurityAccessFields<Wrench_Shared.CEnumerator.Task.Security>(Wrench_Shared.CEnumerator.SecurityLevel.Workflow, eTaskSecurity, ref sFieldPrefix, 1, 0);
                            break;
                        case (int)Wrench_Shared.CEnumerator.ObjectType.ChangeProposal:
                            eChangeProposalSecurity = (Wrench_Shared.CEnumerator.ChangeProposal.Security)iSecurityId;
                            sSecurityAccessField = oCSecurity.GetSecurityAccessFields<Wrench_Shared.CEnumerator.ChangeProposal.Security>(Wrench_Shared.CEnumerator.SecurityLevel.Workflow, eChangeProposalSecurity, ref sFieldPrefix, 1, 0);
                            break;
                        case (int)Wrench_Shared.CEnumerator.ObjectType.ChangeNote:
                            eChangeNoteSecurity = (Wrench_Shared.CEnumerator.ChangeNote.Security)iSecurityId;
                            sSecurityAccessField = oCSecurity.GetSecurityAccessFields<Wrench_Shared.CEnumerator.ChangeNote.Security>(Wrench_Shared.CEnumerator.SecurityLevel.Workflow, eChangeNoteSecurity, ref sFieldPrefix, 1, 0);
                            break;
                        case (int)Wrench_Shared.CEnumerator.ObjectType.Part:
                            ePartSecurity = (Wrench_Shared.CEnumerator.Part.Security)iSecurityId;
                            sSecurityAccessField = oCSecurity.GetSecurityAccessFields<Wrench_Shared.CEnumerator.Part.Security>(Wrench_Shared.CEnumerator.SecurityLevel.Workflow, ePartSecurity, ref sFieldPrefix, 1, 0);
                            break;
                        case (int)Wrench_Shared.CEnumerator.ObjectType.ProductStructure:
                            eProductStructureSecurity = (Wrench_Shared.CEnumerator.ProductStructure.Security)iSecurityId;
                            sSecurityAccessField = oCSecurity.GetSecurityAccessFields<Wrench_Shared.CEnumerator.ProductStructure.Security>(Wrench_Shared.CEnumerator.SecurityLevel.Workflow, eProductStructureSecurity, ref sFieldPrefix, 1, 0);
                            break;
                    }
                    // An empty result leaves FIELD_NAME as it was, which for a newly added column
                    // is DBNull.
                    if (sSecurityAccessField.Length > 0)
                    {
                        oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[index]["FIELD_NAME"] = sSecurityAccessField;
                    }
                    
                    // A parameter is added only when both a column name and a non-empty VALUE
                    // exist, so a row with an empty VALUE gets a FIELD_NAME but is not written.
                    // Each VALUE is passed as an Int parameter with the Equal operator.
                    if (sSecurityAccessField.Length > 0 && oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[index]["VALUE"].ToString().Length > 0)
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, sSecurityAccessField, Wrench_Shared.CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[index]["VALUE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    }
                }
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEAM_TEMPLATE"].ToString(), out iEntityType);
                // Unlike TEAM_TEMPLATE, WF_ID and STAGE_ID must parse as integers because they go
                // into the SQL; a failure throws and is reported by the catch as generic message
                // 1.
                if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_ID"].ToString(), out iWfId) || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAGE_ID"].ToString(), out iStageId))
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 2));
                }
                // If no row produced a parameter, the check below leaves sSQL empty, so the method
                // returns F without running SQL or adding a message.
                if (iEntityType == (int)Wrench_Shared.CEnumerator.WorkflowTypes.ControlledWorkflow)
                {
                    if (oDsParams != null && oDsParams.Tables.Count > 0 && oDsParams.Tables[0].Rows.Count > 0)
                    {
                        // GetSetStatement builds the SET clause from all gathered parameters,
                        // using the client time zone held on moBaton.
                        sSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone,oDsParams);
                        arrRowFilterValues = new List<string>();
                        arrRowFilterValues.Add(sSetStatement);
                        arrRowFilterValues.Add(iWfId.ToString());
                        arrRowFilterValues.Add(iStageId.ToString());
                        // SQL template 1015 serves controlled workflows and takes three arguments
                        // in this order: SET clause, workflow id, stage id.
                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Generic, 1015, arrRowFilterValues);
                    }
                }
                else if (iEntityType == (int)Wrench_Shared.CEnumerator.WorkflowTypes.Advanced)
                {
                    if (oDsParams != null && oDsParams.Tables.Count > 0 && oDsParams.Tables[0].Rows.Count > 0)
                    {
                        sSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone,oDsParams);
                        arrRowFilterValues = new List<string>();
                        arrRowFilterValues.Add(sSetStatement);
                        arrRowFilterValues.Add(iWfId.ToString());
                        arrRowFilterValues.Add(iStageId.ToString());
                        // Template 1016 serves advanced workflows and takes the same three
                        // arguments in the same order.
                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Generic, 1016, arrRowFilterValues);
                    }
                }

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // Execution is skipped while sSQL is empty; otherwise any result other than F
                // counts as success.
                if (sSQL.Length > 0 && (int)oDBManager.ExecuteSQL(sSQL) != (int)Wrench_Shared.CEnumerator.ReturnCode.F)
                {
                    eReturn = Wrench_Shared.CEnumerator.ReturnCode.S;
                }
            }
            catch (Exception ex)
            {
                arrMessageArgs = new List<string>();
                arrMessageArgs.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 1, arrMessageArgs));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oDBManager = null;
                oCSecurity = null;
                oDsParams = null;
                arrMessageArgs = null;
                arrRowFilterValues = null;

            }

            return eReturn;
        }
        #endregion
        #region Public Methods
        //Fecth one particular security level schema
        public Wrench_Shared.CEnumerator.ReturnCode GetSchemaManageSecurity(Wrench_Shared.CEnumerator.SecurityLevel eSecurityLevel, ref DataSet roDsSchema)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturn = Wrench_Shared.CEnumerator.ReturnCode.F;
           
            List<string> arrMessageArgs = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                // Each supported level has its own schema builder in this class; an unsupported
                // level adds generic message 2 and leaves roDsSchema as the caller passed it.
                switch (eSecurityLevel)
                {
                    case Wrench_Shared.CEnumerator.SecurityLevel.Genealogy:
                        roDsSchema = GetSchemaManageGenealogySecurity();
                        break;
                    case Wrench_Shared.CEnumerator.SecurityLevel.Master:
                        roDsSchema = GetSchemaManageMasterSecurity();
                        break;
                    case Wrench_Shared.CEnumerator.SecurityLevel.Object:
                        roDsSchema = GetSchemaManageObjectSecurity();
                        break;
                    case Wrench_Shared.CEnumerator.SecurityLevel.Workflow:
                        roDsSchema = GetSchemaManageWorkflowSecurity();
                        break;
                    case Wrench_Shared.CEnumerator.SecurityLevel.Module:
                        roDsSchema = GetSchemaManageModuleSecurity();
                        break;
                    default:
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 2));
                        break;
                }

                // Success means roDsSchema holds a DataSet with at least one table; null or a
                // DataSet with no tables gives F.
                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                {
                    eReturn = Wrench_Shared.CEnumerator.ReturnCode.S;
                }
            }

            catch (Exception ex)
            {
                arrMessageArgs = new List<string>();
                arrMessageArgs.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 1, arrMessageArgs));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                arrMessageArgs = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Entry point that routes an input DataSet to the manage method for the given security
        /// level and returns that method's result. Null input and an unknown level both add generic
        /// message 2 and return F. The handler receives the same DataSet object, so changes it
        /// makes, such as the FIELD_NAME column added for Workflow, are visible to the caller.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ManageSecurity(Wrench_Shared.CEnumerator.SecurityLevel eSecurityLevel, ref DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturn = Wrench_Shared.CEnumerator.ReturnCode.F;
            
            List<string> arrMessageArgs = null;

            try
            {
               

                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 2));
                    return eReturn;
                }

                // Each handler does its own validation and messaging; this switch only picks the
                // handler and passes back its return code.
                switch (eSecurityLevel)
                {
                    case Wrench_Shared.CEnumerator.SecurityLevel.Genealogy:
                        eReturn = ManageGenealogySecurity(oDsInput);
                        break;
                    case Wrench_Shared.CEnumerator.SecurityLevel.Master:
                        eReturn = ManageMasterSecurity(oDsInput);
                        break;
                    case Wrench_Shared.CEnumerator.SecurityLevel.Object:
                        eReturn = ManageObjectSecurity(oDsInput);
                        break;
                    case Wrench_Shared.CEnumerator.SecurityLevel.Workflow:
                        eReturn = ManageWorkflowSecurity(oDsInput);
                        break;
                    case Wrench_Shared.CEnumerator.SecurityLevel.Module:
                        eReturn = ManageModuleSecurity(oDsInput);
                        break;
                    default:
                        // No handler runs for an unknown level, so eReturn keeps its initial F.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 2));
                        break;
                }
            }

            catch (Exception ex)
            {
                arrMessageArgs = new List<string>();
                arrMessageArgs.Add(ex.Message);
                // Only exceptions thrown here or escaping a handler reach this catch; the handlers
                // shown in this file catch their own and return F instead.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Generic, 1, arrMessageArgs));

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                arrMessageArgs = null;
            }

            return eReturn;
        }
        #endregion


    }
}
