/*
 * Gathers the data of one work breakdown structure task into a single DataSet, returns the input
 * schema for a task operation, sends create, update and delete requests to their handlers, and
 * reads deleted task rows. GetTaskDetails first resolves a task revision if needed. It then goes
 * through the requested property groups in a fixed order, filling each from a helper method or
 * from SQL built by CSQLManager and run by CDBManager, renaming the result tables and copying them
 * into the caller's DataSet. Every method shares moBaton: problems are reported through its
 * Messages list and it is passed to CDiagnostics, whose Entry and Exit calls bracket each method.
 * ReturnCode starts as Failure and changes only on success.
 */
#region Application Usings

using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

#pragma warning disable CS0436 // Type conflicts with imported type
using Modules = Wrench_Shared.CEnumerator.Modules;
using DiagnosisTrigger = Wrench_Shared.CEnumerator.DiagnosisTrigger;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using Task = Wrench_Shared.CEnumerator.Task;
#pragma warning restore CS0436 // Type conflicts with imported type

#endregion       

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Fills roDsTaskDetails with named tables for each property in eTaskProperties. The
        /// properties are checked in the fixed order of the if blocks below (Details, RuleCriteria,
        /// Resources, up to Tender), so the output table order follows that order, not the list
        /// order. Repeated entries add nothing, because each property is tested once with Contains.
        /// The first group that comes back empty returns Failure, and the tables added before it
        /// stay in roDsTaskDetails. An empty list still resolves the revision when iTaskRevNo is
        /// negative, then returns Success with no tables.
        /// </summary>
        public ReturnCode GetTaskDetails(List<Task.TaskProperties> eTaskProperties,ref DataSet roDsTaskDetails, int iTaskId, int iTaskRevNo = -1, bool bAllowDirtyReads = false)
        {
            // Stays Failure on every early return and on the catch path; it is set to Success only
            // after the last requested group is added.
            ReturnCode eReturnCode = ReturnCode.Failure;

            // Built from the shared moBaton; Exit is logged in finally, so it is written even when
            // a branch returns early.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            DataSet oDs = null;
            DataSet oDsDetailsToMerge = null;

            List<string> oParams = null;

            List<string> oListOfSqlStatements = null;

            string sSql = string.Empty;

            CTools oTools = null;        
           
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // Replaces whatever DataSet the caller passed, so nothing the caller held is
                // merged; after a failure the caller holds this new, possibly partly filled
                // DataSet.
                roDsTaskDetails = new DataSet();

                // Any negative value, not only the default -1, means "use the current revision",
                // which is read from the database and written back into iTaskRevNo for all later
                // calls.
                if (iTaskRevNo < 0) 
                { 
                    oParams = new List<string>();
                    oParams.Add(iTaskId.ToString());

                    // The revision query text goes through CSQLManager.FilterFields with
                    // TASK_REVNO, the only column read from its result below.
                    sSql = CSQLManager.FilterFields
                            (
                                CSQLManager.GetSQL(Modules.ManageWorkBreakdownStructure, 
                                (int)CEnumerator.SQL.ManageWorkBreakdownStructure.GetCurrentTaskRevision,
                                oParams),

                                "TASK_REVNO"
                            );


                    // bAllowDirtyReads is forwarded here and to most reads below, so one flag
                    // controls the read behaviour of the whole call.
                    oDs = (new CDBManager(ref moBaton)).GetData(sSql, bAllowDirtyReads);

                    // Fails when there is no DataSet, no table, no row, or a TASK_REVNO that does
                    // not parse as an int; for example a value of "7" sets iTaskRevNo to 7, while
                    // a NULL or non-numeric value fails.
                    if(oDs == null || oDs.Tables.Count < 1 || 
                       oDs.Tables[0].Rows.Count == 0 || 
                       !int.TryParse(oDs.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out iTaskRevNo))
                    {
                        // Thrown rather than returned, so the catch below reports it as a
                        // SERVICE_ERROR message that carries this text, and the method returns
                        // Failure.
                        throw new NucleusException(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                             (int)CEnumerator.Message.ManageWorkBreakdownStructure.GET_TASK_FAILED));
                    }
                   
                }
             

                // Details requires at least one row, which is stricter than most later groups;
                // those only require one table to exist.
                if (eTaskProperties.Contains(Task.TaskProperties.Details))
                {
                    // This overload takes id, revision and flag and returns a DataSet; it is a
                    // different method from the current one, which takes a property list.
                    oDsDetailsToMerge = GetTaskDetails(iTaskId, iTaskRevNo, bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0 || oDsDetailsToMerge.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                     (int)CEnumerator.Message.ManageWorkBreakdownStructure.GET_TASK_FAILED),
                                                                     "",
                                                                     -1,
                                                                     -1);

                        return eReturnCode;
                    }

                    // The source table is renamed before Copy so the copy keeps the name. Copy is
                    // needed because a DataTable can belong to only one DataSet, and this one
                    // still belongs to oDsDetailsToMerge.
                    oDsDetailsToMerge.Tables[0].TableName = "TASK_DETAILS";
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables[0].Copy());

                }

                if (eTaskProperties.Contains(Task.TaskProperties.RuleCriteria))
                {

                    // The rule set helper must return at least three tables, which are mapped by
                    // position below.
                    oDsDetailsToMerge = GetRuleSetDetails(iTaskId, iTaskRevNo,true,bAllowDirtyReads);

                    // Fewer than three tables fails with NO_RULE_SET_CRITERIA; empty tables still
                    // count toward the three.
                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                      (int)CEnumerator.Message.ManageWorkBreakdownStructure.NO_RULE_SET_CRITERIA),
                                                                      "",
                                                                      -1,
                                                                      -1);

                        return eReturnCode;
                    }

                    // Names are given by position, so the helper's table order decides which data
                    // ends up under each name.
                    oDsDetailsToMerge.Tables[0].TableName = "RULE_SET_DETAILS";
                    oDsDetailsToMerge.Tables[1].TableName = "RULE_SET_CRITERIA";
                    oDsDetailsToMerge.Tables[2].TableName = "TASK_PROGRESS_DETAILS";

                    // Looked up by the names just assigned, which is the same as indexes 0, 1 and
                    // 2.
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["RULE_SET_DETAILS"].Copy());
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["RULE_SET_CRITERIA"].Copy());
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["TASK_PROGRESS_DETAILS"].Copy());

                }
                if (eTaskProperties.Contains(Task.TaskProperties.Resources))
                {
                    // Resource data uses the same three-tables-by-position rule as rule criteria,
                    // with its own failure message.
                    oDsDetailsToMerge = GetTaskResourceDetails(iTaskId, iTaskRevNo, true, bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                 (int)CEnumerator.Message.ManageWorkBreakdownStructure.NO_RESOURCE_DETAILS),
                                                                 "",
                                                                 -1,
                                                                 -1);

                        return eReturnCode;
                    }

                    // Index 0 becomes TASK_RESOURCE, 1 TASK_ACCESS_RESOURCE and 2
                    // TASK_RESOURCE_GROUP.
                    oDsDetailsToMerge.Tables[0].TableName = "TASK_RESOURCE";
                    oDsDetailsToMerge.Tables[1].TableName = "TASK_ACCESS_RESOURCE";                  
                    oDsDetailsToMerge.Tables[2].TableName = "TASK_RESOURCE_GROUP";

                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["TASK_RESOURCE"].Copy());
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["TASK_ACCESS_RESOURCE"].Copy());                    
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["TASK_RESOURCE_GROUP"].Copy());

                }

                if (eTaskProperties.Contains(Task.TaskProperties.Relationships))
                {
                    // Relationships only need one table to exist; a table with zero rows is
                    // accepted.
                    oDsDetailsToMerge = GetRelationshipDetails(iTaskId, iTaskRevNo,bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        // The generic NO_DATA_AVAILABLE message is filled with this text through
                        // the parameter list, unlike the module-specific messages used by the
                        // other branches.
                        oParams = new List<string>();
                        oParams.Add("Relation ship");
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                    (int)CEnumerator.Message.Common.NO_DATA_AVAILABLE,
                                                                    oParams,
                                                                    1),
                                                                    "", 
                                                                    -1, 
                                                                    -1);

                        return eReturnCode;
                    }

                    oDsDetailsToMerge.Tables[0].TableName = "RELATIONSHIP_DETAILS";   
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables[0].Copy());

                }

                if (eTaskProperties.Contains(Task.TaskProperties.RelatedItems))
                {
                    // Related items are read for the resolved revision; only table 0 is kept.
                    oDsDetailsToMerge = GetRelatedItemDetails(iTaskId, iTaskRevNo,bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                    (int)CEnumerator.Message.ManageWorkBreakdownStructure.RELATED_ITEM_NOT_FOUND),
                                                                    "",
                                                                    -1,
                                                                    -1);

                        return eReturnCode;
                    }
                    oDsDetailsToMerge.Tables[0].TableName = "RELATED_ITEM_DETAILS";
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["RELATED_ITEM_DETAILS"].Copy());

                }

                if (eTaskProperties.Contains(Task.TaskProperties.ActionItems))
                {
                    // Action items follow the same pattern: one table required, only the first one
                    // copied.
                    oDsDetailsToMerge = GetTaskActionItems(iTaskId,iTaskRevNo,bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                    (int)CEnumerator.Message.ManageWorkBreakdownStructure.ACTION_ITEM_NOT_FOUND),
                                                                    "",
                                                                    -1,
                                                                    -1);

                        return eReturnCode;
                    }
                    oDsDetailsToMerge.Tables[0].TableName = "ACTION_ITEM_DETAILS";

                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables[0].Copy());

                }

                if (eTaskProperties.Contains(Task.TaskProperties.OldRevisions))
                {
                    // Older revisions are read relative to the resolved revision number.
                    oDsDetailsToMerge = GetTaskRevisionDetails(iTaskId,iTaskRevNo,bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                (int)CEnumerator.Message.ManageWorkBreakdownStructure.OLD_REVISIONS_NOT_FOUND),
                                                                "",
                                                                -1,
                                                                -1);

                        return eReturnCode;
                    }
                    oDsDetailsToMerge.Tables[0].TableName = "OLD_REVISION_DETAILS";

                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables[0].Copy());
                }

                if (eTaskProperties.Contains(Task.TaskProperties.CorrespondenceDetails))
                {
                    // Correspondence is read by task id alone, so the resolved revision does not
                    // affect it.
                    oDsDetailsToMerge = GetTaskCorrespondenceDetails(iTaskId,bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                (int)CEnumerator.Message.ManageWorkBreakdownStructure.CORRESPONDENCE_NOT_FOUND),
                                                                "",
                                                                -1,
                                                                -1);

                        return eReturnCode;
                    }
                    oDsDetailsToMerge.Tables[0].TableName = "CORRESPONDENCE_DETAILS";

                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables[0].Copy());
                }

                if (eTaskProperties.Contains(Task.TaskProperties.Genealogy))
                {
                    // The hierarchy is also read by task id alone, with no revision.
                    oDsDetailsToMerge = GetTaskHierarchy(iTaskId,bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                    (int)CEnumerator.Message.ManageWorkBreakdownStructure.GENEALOGY_NOT_FOUND),
                                                                    "",
                                                                    -1,
                                                                    -1);

                        return eReturnCode;
                    }
                    oDsDetailsToMerge.Tables[0].TableName = "GENEALOGY_DETAILS";

                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables[0].Copy());

                }
                if (eTaskProperties.Contains(Task.TaskProperties.LogDetails))
                {
                    // The operation log keeps only its first table, renamed OPERATION_LOG.
                    oDsDetailsToMerge = GetOperationLog(iTaskId, iTaskRevNo,bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                    (int)CEnumerator.Message.ManageWorkBreakdownStructure.LOG_NOT_FOUND),
                                                                    "",
                                                                    -1,
                                                                    -1);

                        return eReturnCode;
                    }

                    oDsDetailsToMerge.Tables[0].TableName = "OPERATION_LOG";

                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["OPERATION_LOG"].Copy());

                }

                if (eTaskProperties.Contains(Task.TaskProperties.RelatedFiles))
                {
                    // Related files keep only their first table.
                    oDsDetailsToMerge = GetRelatedFileDetails(iTaskId, iTaskRevNo, bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                    (int)CEnumerator.Message.ManageWorkBreakdownStructure.RELATED_FILE_NOT_FOUND),
                                                                    "",
                                                                    -1,
                                                                    -1);

                        return eReturnCode;
                    }
                    oDsDetailsToMerge.Tables[0].TableName = "RELATED_FILE_DETAILS";

                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["RELATED_FILE_DETAILS"].Copy());

                }
                if(eTaskProperties.Contains(Task.TaskProperties.EventDetails))
                {
                    // The event log helper gets only the task id; neither the revision nor
                    // bAllowDirtyReads is passed.
                    oDsDetailsToMerge = GetTaskEventLog(iTaskId);

                    if(oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                       (int)CEnumerator.Message.ManageWorkBreakdownStructure.WBS_TASK_EVENTLOG_DETAILS_NOT_FOUND),
                                                                    "",
                                                                    -1,
                                                                    -1);

                        return eReturnCode;
                    }

                    oDsDetailsToMerge.Tables[0].TableName = "WBS_TASK_EVENT_LOG";

                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["WBS_TASK_EVENT_LOG"].Copy());
                }

                // Timesheet data is queried directly instead of through a helper. A missing row
                // throws, so this group fails through the catch with a SERVICE_ERROR message, not
                // with its own message and an early return.
                if (eTaskProperties.Contains(Task.TaskProperties.ManageTimesheet))
                {

                    oParams = new List<string>();
                    oParams.Add(iTaskId.ToString());

                    sSql = CSQLManager.GetSQL(Modules.ManageWorkBreakdownStructure,
                                                  (int)CEnumerator.SQL.ManageWorkBreakdownStructure.GET_TIMESHEET_INFO,
                                                        oParams);

                    oDsDetailsToMerge = (new CDBManager(ref moBaton)).GetData(sSql, bAllowDirtyReads);

                    // Requires at least one row, as the Details group does.
                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count < 1 || oDsDetailsToMerge.Tables[0].Rows.Count == 0)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                (int)CEnumerator.Message.ManageWorkBreakdownStructure.GET_TASK_FAILED));
                    }

                    oDsDetailsToMerge.Tables[0].TableName = "TIMESHEET_INFO";
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["TIMESHEET_INFO"].Copy());
                }

                // Bill-of-quantities data is queried directly. Any empty table is accepted; only a
                // missing DataSet or table throws.
                if (eTaskProperties.Contains(Task.TaskProperties.ManageBOQ))
                {

                    oParams = new List<string>();
                    oParams.Add(iTaskId.ToString());

                    sSql = CSQLManager.GetSQL(Modules.ManageWorkBreakdownStructure,
                                                  (int)CEnumerator.SQL.ManageWorkBreakdownStructure.GET_BOQ_DTL,
                                                        oParams);

                    oDsDetailsToMerge = (new CDBManager(ref moBaton)).GetData(sSql, bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                     (int)CEnumerator.Message.ManageWorkBreakdownStructure.GET_TASK_FAILED));
                    }

                    oDsDetailsToMerge.Tables[0].TableName = "BOQ_DTL";
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["BOQ_DTL"].Copy());
                }

                if (eTaskProperties.Contains(Task.TaskProperties.RelatedSummary))
                {
                    // Related summary data reports failure with the same RELATED_ITEM_NOT_FOUND
                    // message as the related items group.
                    oDsDetailsToMerge = GetRelatedSummaryTasketails(iTaskId, iTaskRevNo, bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                    (int)CEnumerator.Message.ManageWorkBreakdownStructure.RELATED_ITEM_NOT_FOUND),
                                                                    "",
                                                                    -1,
                                                                    -1);

                        return eReturnCode;
                    }
                    oDsDetailsToMerge.Tables[0].TableName = "RELATED_SUMMARY_DETAILS";
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["RELATED_SUMMARY_DETAILS"].Copy());
                }                

                // Defects run two statements through the list overload of GetData, both built with
                // the same task id parameter.
                if (eTaskProperties.Contains(Task.TaskProperties.Defects))
                {
                    oParams = new List<string>();
                    oParams.Add(iTaskId.ToString());

                    oListOfSqlStatements = new List<string>();

                    oListOfSqlStatements.Add(CSQLManager.GetSQL(Modules.ManageWorkBreakdownStructure,
                                                                (int)CEnumerator.SQL.ManageWorkBreakdownStructure.GET_DEFECT_DTL,
                                                                 oParams));

                    oListOfSqlStatements.Add(CSQLManager.GetSQL(Modules.ManageWorkBreakdownStructure,
                                                                (int)CEnumerator.SQL.ManageWorkBreakdownStructure.GET_DEFECT_USER_CURRENT_RESPONSIBILITY_DTL,
                                                                 oParams));

                    // The table names below assume the result tables come back in the order the
                    // statements were added: defect details first, then current responsibility.
                    oDsDetailsToMerge = (new CDBManager(ref moBaton)).GetData(oListOfSqlStatements, bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                     (int)CEnumerator.Message.ManageWorkBreakdownStructure.GET_TASK_FAILED));
                    }

                    // Only the zero-table case is checked above before both positions are named.
                    oDsDetailsToMerge.Tables[0].TableName = "DEFECT_DTL";
                    oDsDetailsToMerge.Tables[1].TableName = "DEFECT_USER_CURRENT_RESPONSIBILITY_DTL";

                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["DEFECT_DTL"].Copy());
                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["DEFECT_USER_CURRENT_RESPONSIBILITY_DTL"].Copy());

                }

                // The tender query takes three parameters in this order: task id, the numeric
                // value of Modules.ManageRecordTemplate, and the language-specific DESCRIPTION
                // field name from CTools.
                if (eTaskProperties.Contains(Task.TaskProperties.Tender))
                {

                    oTools = new CTools(ref moBaton);
                    oParams = new List<string>();
                    oParams.Add(iTaskId.ToString());
                    // The enum is cast to int before ToString, so the SQL receives the module
                    // number, not the member name.
                    oParams.Add(((int)Modules.ManageRecordTemplate).ToString());
                    oParams.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));

                    oListOfSqlStatements = new List<string>();

                    oListOfSqlStatements.Add(CSQLManager.GetSQL(Modules.ManageWorkBreakdownStructure,
                                                               (int)CEnumerator.SQL.ManageWorkBreakdownStructure.GET_TENDER_DTL,
                                                                oParams));                    

                    // A single statement is sent through the list overload; only table 0 is used.
                    oDsDetailsToMerge = (new CDBManager(ref moBaton)).GetData(oListOfSqlStatements, bAllowDirtyReads);

                    if (oDsDetailsToMerge == null || oDsDetailsToMerge.Tables.Count == 0)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                     (int)CEnumerator.Message.ManageWorkBreakdownStructure.GET_TASK_FAILED));
                    }

                    oDsDetailsToMerge.Tables[0].TableName = "TENDER_DTL";
        

                    roDsTaskDetails.Tables.Add(oDsDetailsToMerge.Tables["TENDER_DTL"].Copy());

                }

                // Reached only when no requested group returned early or threw.
                eReturnCode = ReturnCode.Success;
            }

            catch (Exception oException)
            {
                // Every exception, including the NucleusExceptions thrown above, becomes one
                // SERVICE_ERROR message with the exception text, and eReturnCode stays Failure.
                List<string> oLstInsertParams = new List<string>();
                oLstInsertParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                            (int)CEnumerator.Message.Common.SERVICE_ERROR,
                                                            oLstInsertParams),
                                                            "",
                                                            -1,
                                                            -1);
            }

            finally
            {
                // Runs on normal completion, early returns and exceptions alike, so Exit always
                // pairs with Entry.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDs = null;
                oDsDetailsToMerge = null;
                oDiagnostics = null;
                oParams = null;
                oListOfSqlStatements = null;

            }
            return eReturnCode;
        }

        /// <summary>
        /// Returns the input schema for an operation. Create, Update and Delete each have their own
        /// builder; the two level changes share one builder, and so do the two position moves.
        /// Success needs a non-null schema with at least one table. An unsupported operation adds
        /// INVALID_OPERATION and leaves the empty DataSet, so the result is Failure.
        /// </summary>
        public ReturnCode GetInputSchemaManageTask(Task.Operations eOperation, ref DataSet roDsSchema)
        {
            ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            List<string> oParams = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // Gives the default case a non-null, table-less DataSet; each case branch replaces
                // it, and a builder that returns null leads to Failure at the check below.
                roDsSchema = new DataSet();


                switch (eOperation)
                {
                    case Task.Operations.Create:
                        roDsSchema = GetSchemaCreateTask();
                        break;
                    case Task.Operations.Update:
                        roDsSchema = GetSchemaUpdateTask();
                        break;
                    case Task.Operations.Delete:
                        roDsSchema = GetSchemaRemoveTask();
                        break;

                    // The cases stacked together fall through to one builder, so max-level and
                    // min-level changes use the same schema.
                    case Task.Operations.changeTaskMaxLevel:
                    case Task.Operations.changeTaskMinLevel:
                        roDsSchema = GetSchemaChangeTaskLevel();
                        break;

                    // Up and down moves likewise share one position schema.
                    case Task.Operations.changeTaskPositionUp:
                    case Task.Operations.changeTaskPositionDown:
                        roDsSchema = GetSchemaChangeTaskPosition();
                        break;


                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                     (int)CEnumerator.Message.Application.INVALID_OPERATION),
                                                                     "",
                                                                     -1,
                                                                     -1);
                        break;

                }

                // Success depends only on the schema having a table, not on which branch ran.
                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }

            catch (Exception oException)
            {
                // Builder exceptions become a SERVICE_ERROR message, and the method returns
                // Failure.
                oParams = new List<string>();
                oParams.Add(oException.Message);
                moBaton.Messages.Add
                   (
                        CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                        (int)CEnumerator.Message.Common.SERVICE_ERROR,
                        oParams),
                        "",
                        -1,
                        -1
                    );

            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oParams = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Sends Create, Update and Delete to their handlers. Every other operation, including the
        /// level and position changes that GetInputSchemaManageTask accepts, adds INVALID_OPERATION
        /// and returns Failure. After a result other than Failure, the task id in the first
        /// INPUT_MAIN row is recorded as last accessed, except on Delete. An INPUT_MAIN table with
        /// at least one row is expected whenever that column check runs.
        /// </summary>
        public ReturnCode ManageTask(ref DataSet roDsInput, Task.Operations eTaskOperation)
        {

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            List<string> oParams = null;

            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;

            // -1 until TryParse succeeds; it is used only after a successful parse.
            int iTaskId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                switch (eTaskOperation)
                {
                    case Task.Operations.Create:
                        // roDsInput is passed by ref, so the INPUT_MAIN table read below is
                        // whatever the handler leaves in roDsInput.
                        eReturnCode = CreateTask(ref roDsInput);                     

                        break;
                    case Task.Operations.Update:
                        eReturnCode = UpdateTask(ref roDsInput);

                        break;
                    case Task.Operations.Delete:
                        // RemoveTask receives the DataSet by value, so it cannot replace the
                        // caller's reference.
                        eReturnCode = RemoveTask(roDsInput);

                        break;

                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                     (int)CEnumerator.Message.Application.INVALID_OPERATION),
                                                                     "",
                                                                     -1,
                                                                     -1);

                        // Returning inside try still runs finally, so the Exit diagnosis is
                        // logged.
                        return eReturnCode;

                }

                // Compares against Failure, not Success, so any other return code also triggers
                // the last-access update, as long as INPUT_MAIN has a TASK_ID column.
                if((eReturnCode != CEnumerator.ReturnCode.Failure) && 
                                    roDsInput.Tables["INPUT_MAIN"].Columns.Contains("TASK_ID"))
                {
                    // A non-numeric TASK_ID skips the update with no message; for example "42"
                    // calls UpdateWBSLastAccess with Task and 42.
                    if(int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(),out iTaskId))
                    {
                        // Delete is excluded, so a removed task's id is never recorded as last
                        // accessed.
                        if(eTaskOperation != Task.Operations.Delete)
                        {
                            UpdateWBSLastAccess(Wrench_Shared.CEnumerator.Objects.Task,
                                                iTaskId);
                        }
                    }

                }

            }

            catch (Exception oException)
            {
                oParams = new List<string>();
                oParams.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                            (int)CEnumerator.Message.Common.SERVICE_ERROR,
                                                            oParams),
                                                            "",
                                                            -1,
                                                            -1);
                // Forces Failure even when the handler had already returned another code, so an
                // exception raised during the last-access update is reported as a failed
                // operation.
                eReturnCode = CEnumerator.ReturnCode.Failure;
            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oParams = null;
                oDiagnostics = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Returns the deleted-task rows for a work breakdown structure id, with the first table
        /// named DELETED_TASK_DETAILS. Ids below 1 throw before any query runs. There is no catch,
        /// so NucleusExceptions and database exceptions reach the caller, while finally still logs
        /// Exit. A table with zero rows is returned as it is.
        /// </summary>
        public DataSet GetDeletedTaskDetails(int iWBSId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            DataSet oDs = null;

            List<string> oParams = null;

            string sSql = string.Empty;


            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);


                // Zero and negative ids are rejected; the smallest id accepted is 1.
                if (iWBSId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.ManageWorkBreakdownStructure,
                                                                        (int)CEnumerator.Message.Application.INVALID_OPERATION));
                }

                // A local CDBManager is built on the shared moBaton, as in the other methods.
                CDBManager oDbManager = new CDBManager(ref moBaton);
                oParams = new List<string>();
                oParams.Add(iWBSId.ToString());


                sSql = CSQLManager.GetSQL(Modules.ManageWorkBreakdownStructure,
                                          (int)CEnumerator.SQL.ManageWorkBreakdownStructure.GetDeletedTaskDetails,
                                           oParams);

                // The read always passes false for the dirty-read flag; this method takes no
                // parameter for it.
                oDs = oDbManager.GetData(sSql, false);

                // Only a missing DataSet or a missing table is treated as no data, and this
                // message comes from Modules.Application rather than the work breakdown structure
                // module.
                if (oDs == null || oDs.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Application,
                                                                     (int)CEnumerator.Message.Application.NO_DATA_AVAILABLE));
                }

                // Only the first table is renamed; any further tables are returned under their
                // original names.
                oDs.Tables[0].TableName = "DELETED_TASK_DETAILS";


            }

            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oParams = null;

            }
            // Reached only when no exception was thrown, so callers either get a DataSet with a
            // named first table or receive the exception.
            return oDs;
        }
    }
}
