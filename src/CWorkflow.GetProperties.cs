/*
 * Reads workflow runs, workflow and team properties, and robot details from the database through
 * SQL templates looked up by module and number, and hands out counter values for new workflow
 * identifiers and routing sub ids. Every method opens a diagnostics scope with START, closes it
 * with END in its finally block, checks its ids first, and raises NucleusException with a
 * CMsgManager message when input is bad or a query returns no rows. IsCheckListCompleted builds on
 * GetWFRunDetails, the object's property lookups and GetStageId to decide whether checklist items
 * hold back a routing. GetNextId runs its counter update while holding the shared oLock mutex. All
 * helpers receive the shared moBaton context by reference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_Radar;

namespace PelvaNix
{
    /// <summary>
    /// This class has methods for performing workflow specific tasks
    /// </summary>
    public partial class CWorkflow
    {
        /// <summary> 
        /// Returns a true if all mandatory checklist items are complete or checklist has not been created for the status
        /// </summary>
        private bool IsCheckListCompleted(Int32 iRunId, Int32 iRoutingId)
        {
            DataSet oDS = null;
            DataSet oChkListCheck = null;
            DataTable oExp = null;
            DataTable oExpDetails = null;
            CDiagnostics oDiagnostics = null;
            CDBManager oDBManager = null;
            List<string> sColumns = null;
            List<string> aParameters = null;
            Int32 iTeamId = -1;
            Int32 iObjectId = -1;
            // Stays -1 for a task that is not a document task, and that -1 is what reaches the
            // checklist template below.
            Int32 iGenoKey = -1;
            Int32 iStageId = 0;
            Boolean bRetVal = false;
            Int32 iChkstTobeCompleted = -1;
            CEnumerator.Objects objectType = CEnumerator.Objects.INVALID;

            try
            {
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // Both ids must be positive; otherwise WORKFLOW message 2 is raised before any
                // database work.
                if (iRunId < 1 || iRoutingId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null));
                }

                oDBManager = new CDBManager(ref moBaton);
                // The check only runs when the SYS_CONFIG flag CHKLST_TOBE_COMPLETED reads as
                // exactly 1; an unreadable flag or any other value falls to the final else and
                // reports the checklist as complete.
                if (oDBManager.GetFieldValue("SYS_CONFIG", "CHKLST_TOBE_COMPLETED", ref iChkstTobeCompleted) != CEnumerator.ReturnCode.INVALID_VALUE && iChkstTobeCompleted == 1)
                {
                    // The run row must supply a numeric team id, a numeric object id and a
                    // non-null object type; if any is missing, WORKFLOW message 3 is raised.
                    oExp = GetWFRunDetails(iRunId);
                    if (!(oExp != null && oExp.Rows.Count > 0 && Int32.TryParse(oExp.Rows[0]["WF_TEAM_ID"].ToString(), out iTeamId) && Int32.TryParse(oExp.Rows[0]["OBJECT_ID"].ToString(), out iObjectId) && oExp.Rows[0]["OBJECT_TYPE"] != DBNull.Value))
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 3, null));
                    }
                    // The object type text is turned into an id and cast to the enum; only
                    // documents and tasks are looked at further, and any other type returns true
                    // at once, with the finally block still closing diagnostics.
                    objectType = (CEnumerator.Objects)CSQLManager.GetObjectTypeId(oExp.Rows[0]["OBJECT_TYPE"].ToString());
                    switch (objectType)
                    {
                        case CEnumerator.Objects.DOCUMENT:
                            CDocument oDocument = new CDocument(ref moBaton);
                            oExpDetails = oDocument.GetProperties(iObjectId);
                            break;
                        case CEnumerator.Objects.TASK:
                            CWorkBreakdownStructure oWBS = new CWorkBreakdownStructure(ref moBaton);
                            oExpDetails = oWBS.GetProperties_Task(iObjectId);
                            break;
                        default:
                            return true;
                    }
                    // With no property row for the object, GENOLOGY_LOCK message 2 is raised with
                    // "Genology" as its one parameter.
                    if (oExpDetails == null || oExpDetails.Rows.Count <= 0)
                    {
                        List<string> oMessageParams = new List<String>();
                        oMessageParams.Add("Genology");
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GENOLOGY_LOCK, 2, oMessageParams));
                    }

                    // A task with IS_DOCUMENTTASK equal to 1 is handled as its document: the geno
                    // key comes from DOC_GENO_KEY and objectType is switched to DOCUMENT, so both
                    // checklist queries below use the document type. Int32.Parse throws if that
                    // column is empty.
                    if (objectType == CEnumerator.Objects.TASK)
                    {
                        if (Int32.Parse(oExpDetails.Rows[0]["IS_DOCUMENTTASK"].ToString()) == 1)
                        {
                            Int32.TryParse(oExpDetails.Rows[0]["DOC_GENO_KEY"].ToString(), out iGenoKey);
                            objectType = CEnumerator.Objects.DOCUMENT;
                        }
                    }
                    else if (objectType == CEnumerator.Objects.DOCUMENT)
                    {
                        Int32.TryParse(oExpDetails.Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                    }

                    // Two statements go to the database in one GetData call, and their results are
                    // read by position: table 0 comes from WORKFLOW 32 (routing id, object type,
                    // object id, login name) and table 1 from WORKFLOW 33 (team id, stage id, geno
                    // key, object type).
                    iStageId = GetStageId(iRunId, iRoutingId);
                    sColumns = new List<string>();
                    aParameters = new List<String>();
                    aParameters.Add(iRoutingId.ToString());
                    aParameters.Add(((Int32)objectType).ToString());
                    aParameters.Add(iObjectId.ToString());
                    aParameters.Add(moBaton.msLoginName.ToString());
                    sColumns.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 32, aParameters));
                    aParameters = new List<String>();
                    aParameters.Add(iTeamId.ToString());
                    aParameters.Add(iStageId.ToString());
                    aParameters.Add(iGenoKey.ToString());
                    aParameters.Add(Convert.ToString((Int32)objectType));
                    sColumns.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 33, aParameters));
                    oChkListCheck = oDBManager.GetData(sColumns);
                    // If the result does not hold exactly two tables, bRetVal keeps its false
                    // default.
                    if (oChkListCheck != null && oChkListCheck.Tables.Count == 2)
                    {
                        // When table 0 has rows, the answer is true only if no row has a STATUS
                        // other than 2. For example, statuses 2, 2, 1 give one match for the
                        // filter and so false, while 2, 2 give none and so true.
                        if (oChkListCheck.Tables[0].Rows.Count > 0)
                        {
                            if (oChkListCheck.Tables[0].Select("STATUS <> 2 ").Length == 0)
                            {
                                bRetVal = true;
                            }
                        }
                        else
                        {
                            // With no rows in table 0, table 1 decides; an empty table 1 means no
                            // checklist applies, which counts as complete.
                            if (oChkListCheck.Tables[1].Rows.Count > 0)
                            {
                                Int32 chkId = -1;
                                // The checklist id must parse and be positive; otherwise GENOLOGY
                                // message 3 is raised.
                                if (!int.TryParse(oChkListCheck.Tables[1].Rows[0]["CHKL_ID"].ToString(), out chkId) || chkId <= 0)
                                {
                                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GENOLOGY, 3, null));
                                }
                                DataSet ds = new DataSet();
                                CSQLManager.MakeParm(ref ds, "CHKL_ID", CEnumerator.DBManager.DataTypes.NUMBER, chkId.ToString());
                                CSQLManager.MakeParm(ref ds, "RECURRING_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, "0");
                                // CHKL_MST_DTL is counted with CHKL_ID and RECURRING_TYPE 0 as
                                // parameters. A count of zero hands the decision to WORKFLOW 34
                                // for this run and stage, where any returned row means true. Any
                                // other count gives false.
                                int chkListCount = oDBManager.GetRowCount("CHKL_MST_DTL", "RECURRING_TYPE", ds);
                                if (chkListCount == 0)
                                {
                                    aParameters = new List<String>();
                                    aParameters.Add(iRunId.ToString());
                                    aParameters.Add(iStageId.ToString());
                                    oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 34, aParameters));
                                    if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                                    {
                                        bRetVal = true;
                                    }
                                    else
                                    {
                                        bRetVal = false;
                                    }
                                }
                                else
                                {
                                    bRetVal = false;
                                }
                            }
                            else
                            {
                                bRetVal = true;
                            }
                        }
                    }
                }
                else { bRetVal = true; }
            }
            finally
            {
                // Runs on every exit, including the early return for other object types and every
                // exception, so END is always paired with START.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDS = null;
                oChkListCheck = null;
                oExp = null;
                oDS = null;
                oExp = null;
                oExpDetails = null;
                oDiagnostics = null;
                oDBManager = null;
                sColumns = null;
                aParameters = null;
            }
            return bRetVal;
        }

        /// <summary>
        /// Returns the first table of WORKFLOW template 1 for one run. An id below 1 raises message
        /// 2 and an empty result raises message 3, so a caller that gets a table back always has at
        /// least one row in it.
        /// </summary>
        private DataTable GetWFRunDetails(Int32 iRunId)
        {
            DataSet oDS = null;
            CDiagnostics oDiagnostics = null;
            List<string> aParameters = null;

            try
            {
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                if (iRunId > 0)
                {
                    aParameters = new List<String>();
                    aParameters.Add(iRunId.ToString());
                    oDS = new CDBManager(ref moBaton).GetData(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 1, aParameters));
                    if (!(oDS != null && oDS.Tables.Count != 0 && oDS.Tables[0].Rows.Count != 0))
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 3, null));
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null));
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                aParameters = null;
            }
            return oDS.Tables[0];
        }
        
        /// <summary>
        /// Loads run details for many runs at once through the same WORKFLOW template 1 as the
        /// single-run overload. An empty list raises message 2.
        /// </summary>
        public DataTable GetWFRunDetails(List<String> RunIds)
        {
            DataSet oDs = null;
            CDiagnostics oDiagnostics = null;
            List<string> aParameters = null;
            string runIdset = string.Empty;
            try
            {
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                if (RunIds.Count > 0)
                {
                    List<string> aRunIds = new List<string>();
                    foreach (string sRunId in RunIds)
                    {
                        Int32 iParsedRunId;
                        // Each entry must parse as Int32 or message 2 is raised; the parsed value
                        // is written back out, so the joined list holds only numbers in their
                        // plain Int32 text form.
                        if (!Int32.TryParse(sRunId, out iParsedRunId))
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null));
                        }
                        aRunIds.Add(iParsedRunId.ToString());
                    }
                    // For example, the entries "5" and "12" become "5,12".
                    runIdset = String.Join(",", aRunIds.ToArray());
                    aParameters = new List<String>();
                    // With more than 64 ids, the template's parameter becomes a subquery over
                    // DBO.FNGETCUSTOMTABLE with the joined list wrapped in the
                    // *_NCS_SINGLE_QUOTES_* markers; with 64 or fewer, the joined list itself is
                    // passed.
                    if (RunIds.Count > 64)
                    {
                        aParameters.Add("SELECT ITEM FROM DBO.FNGETCUSTOMTABLE ( *_NCS_SINGLE_QUOTES_* " + runIdset + " *_NCS_SINGLE_QUOTES_* ,"
                            + "*_NCS_SINGLE_QUOTES_*,*_NCS_SINGLE_QUOTES_*)");
                    }
                    else
                    {
                        aParameters.Add(runIdset.ToString());
                    }
                    oDs = new CDBManager(ref moBaton).GetData(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 1, aParameters));
                    // If no row comes back for any of the ids, message 3 is raised; having rows
                    // for only some ids is accepted.
                    if (!(oDs != null && oDs.Tables.Count != 0 && oDs.Tables[0].Rows.Count != 0))
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 3, null));
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null));
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                aParameters = null;
            }
            return oDs.Tables[0];
        }

        /// <summary>
        /// Reserves values from a named counter column and returns one id built from the native
        /// server id and the counter. A count of 1 is the default.
        /// </summary>
        private int GetNextId(CEnumerator.Workflow.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            CDiagnostics oDiagnostics = null;
            CDBManager oDBManager = null;

            DataTable oDs = null;            
            List<string> aParameters = null;
            string sSQL = string.Empty;
            string sIdColumnName = string.Empty;
            string sTableName = string.Empty;
            int iNextIdSeq = -1;
            int iNextLogId = -1;
            int iNativeServer = -1;

            try
            {
                // The oLock mutex is held from here until the finally block, so callers sharing
                // oLock run the counter update one at a time; ReleaseMutex in finally frees it on
                // errors too.
                oLock.WaitOne();

                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDBManager = new CDBManager(ref moBaton);

                // A zero or negative count is treated as 1.
                if (iIdentifierCount <= 0)
                {
                    // setting default value
                    iIdentifierCount = 1;
                }

                //request type
                sTableName = "WF_IDS";

                // Maps the identifier to its counter column. Most counters live in WF_IDS, but
                // CONFIG_MAP_ID, ACTIVATION_ID and MEET_DIA_ID switch the table to SYS_COUNTERS.
                // An identifier not listed here leaves the column name empty.
                switch (eIdentifiers)
                {
                    case CEnumerator.Workflow.Identifiers.WORKFLOW_ID:
                        sIdColumnName = "NEXT_WF_ID";                        
                        break;

                    case CEnumerator.Workflow.Identifiers.STAGE_ID:
                        sIdColumnName = "NEXT_TEAM_ID";                        
                        break;

                    case CEnumerator.Workflow.Identifiers.RUN_ID:
                        sIdColumnName = "NEXT_RUN_ID";                        
                        break;

                    case CEnumerator.Workflow.Identifiers.ROUTING_ID:
                         sIdColumnName = "NEXT_ROUTING_ID";                        
                        break;

                    case CEnumerator.Workflow.Identifiers.CONFIG_MAP_ID:
                        sIdColumnName = "NEXT_WF_CONFIG_MAP_ID";
                        sTableName = "SYS_COUNTERS";
                        break;

                    case CEnumerator.Workflow.Identifiers.ACTIVATION_ID:
                        sIdColumnName = "NEXT_WF_CONFIG_ACTIVATE_ID";
                        sTableName = "SYS_COUNTERS";
                        break;

                    case CEnumerator.Workflow.Identifiers.LOG_ID:
                        sIdColumnName = "NEXT_CONFIG_ERR_LOG_ID"; 
                        break;

                    case CEnumerator.Workflow.Identifiers.RES_PRES_ID:
                        sIdColumnName = "NEXT_WF_RES_PRES_ID";
                        break;

                    case CEnumerator.Workflow.Identifiers.MEET_DIA_ID:
                        sIdColumnName = "NEXT_MESSAGE_CONTENT_ID";
                        sTableName = "SYS_COUNTERS";
                        break;
                    case CEnumerator.Workflow.Identifiers.GENERAL_LOG_ID:
                        sIdColumnName = "NEXT_LOG_ID";
                        break;
                }


                aParameters = new List<string>();
                aParameters.Add(sTableName);
                aParameters.Add(sIdColumnName);
                aParameters.Add(iIdentifierCount.ToString());
                // GENOLOGY_LOCK template 1035 gets the table, the column and the count, and runs
                // through SQLOutOfTrans. A return code other than SUCCESS raises message 26, and
                // an empty result raises message 32.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.GENOLOGY_LOCK, 1035, aParameters);
                oDs = new DataTable();
                if (oDBManager.SQLOutOfTrans(sSQL, ref oDs) != CEnumerator.ReturnCode.SUCCESS)
                {
                    // Something went wrong, while updating the NEXT_ID column
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GENOLOGY_LOCK, 26, null));
                }

                if (!(oDs != null && oDs.Rows.Count > 0))
                {
                    //Unable to get the NEXTID from the requested table.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GENOLOGY_LOCK, 32, null));
                }

                // The first cell of the result is read and the requested count is subtracted. For
                // example, a returned 110 with a count of 10 gives 100. Unparsable text leaves 0
                // before the subtraction.
                int.TryParse(oDs.Rows[0][0].ToString(), out iNextIdSeq);
                iNextIdSeq = iNextIdSeq - iIdentifierCount;

                //get the native server id and append it - to make the id unique across servers
                if (oDBManager.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iNativeServer) == CEnumerator.ReturnCode.INVALID_VALUE || iNativeServer <= 0)
                {
                    //Unable to get the Native Server Id                    
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GENOLOGY_LOCK, 41, null));
                }
                // The id is the text of the server id, then a literal 0, then the sequence. For
                // example, server 3 and sequence 100 give "30100", which is 30100. If the text
                // overflows Int32 or contains a minus sign, TryParse leaves 0 and message 200 is
                // raised below.
                int.TryParse(String.Concat(iNativeServer, 0, iNextIdSeq), out iNextLogId);

                if (iNextLogId < 1)
                {
                    //ID is lesser than 1
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GENOLOGY_LOCK, 200, null));
                }
            }
            finally
            {
                oLock.ReleaseMutex();
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                aParameters = null;
                oDiagnostics = null;
                oDBManager = null;
                oDs = null;
            }
            return iNextLogId;
        }

        /// <summary>        
        /// Used to get next routing sub id since rid + sub id should be unique
        /// </summary>
        ///<param name="iRunId">WF_RUN.RUN_ID</param>
        /// <param name="iUserCount">User count - routing sub id will be increased by user count</param>
        /// <returns>Routing Sub Id</returns>
        private int GetNextRoutingSubId(int iRunId, int iUserCount)
        {
            CDiagnostics oDiagnostics = null;
            CDBManager oDBManager = null;
            DataSet oDS = null;
            DataSet oParams = null;
            List<string> aParameters = null;
            String sSQL = String.Empty;
            int iRoutingSubId = -1;
            try
            {
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // The run id and the user count must both be positive, or WORKFLOW message 2 is
                // raised.
                if (iRunId <= 0 || iUserCount <= 0)
                {
                    // Mandatory Parameters not supplied
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null));
                }

                oParams = new DataSet();
                CSQLManager.MakeParm(ref oParams, "RUN_ID", CEnumerator.DBManager.DataTypes.NUMBER, iRunId.ToString());
                oDBManager = new CDBManager(ref moBaton);
                // A run with no ROUTING_SUB_ID row starts at 1. When a row exists but the value
                // can't be read, WORKFLOW message 137 is raised.
                if (oDBManager.GetRowCount("WF_RUN", "ROUTING_SUB_ID", oParams) > 0)
                {
                    if (oDBManager.GetFieldValue("WF_RUN", "ROUTING_SUB_ID", ref iRoutingSubId, oParams) == CEnumerator.ReturnCode.INVALID_VALUE)
                    {
                        // Unable to get the routing sub id for the run.
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 137, null));
                    }
                }
                else
                {
                    iRoutingSubId = 1;
                }

                // oDS is still null here and is passed by reference for MakeParm to fill.
                // GetSetStatement then turns it into the SET part of WORKFLOW template 1002, using
                // the client time zone.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "ROUTING_SUB_ID", CEnumerator.DBManager.DataTypes.NUMBER, Convert.ToString(iRoutingSubId + iUserCount));
                aParameters = new List<string>();
                aParameters.Add(Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDS));
                aParameters.Add(iRunId.ToString());
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 1002, aParameters);
                // If the update does not report SUCCESS, GENOLOGY_LOCK message 26 is raised, and
                // the value read above is not returned.
                if (oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.SUCCESS)
                {
                    // Something went wrong, while updating the ROUTING_SUB_ID column
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GENOLOGY_LOCK, 26, null));
                }
            }
            finally
            {
                aParameters = null;
                oDS = null;
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                oDS = null;
                oParams = null;
            }
            return iRoutingSubId;
        }

        /// <summary>
        /// Returns three result tables for a workflow or a team, chosen by the property type, in
        /// the order of the templates added below.
        /// </summary>
        public DataSet GetProperties(int iObjectId, CEnumerator.Workflow.PropertyType ePropertyType)
        {
            CDiagnostics oDiagnostics = null;
            CDBManager oDbManager = null;
            DataSet oDS = null;
            List<string> aParameters = null;
            List<string> aSQLs = null;

            try
            {
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDbManager = new CDBManager(ref moBaton);

                // Mandatory Params
                if (iObjectId < 1)
                {
                    // Required parameters are missing
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null));
                }

                // Get the relevant SQL
                if (ePropertyType == CEnumerator.Workflow.PropertyType.WF_PROPERTIES)
                {
                    aParameters = new List<string>();
                    aParameters.Add(iObjectId.ToString());
                    aSQLs = new List<string>();
                    aSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 19, aParameters));
                    aSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 25, aParameters));
                    aSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 26, aParameters));
                }
                else if (ePropertyType == CEnumerator.Workflow.PropertyType.TEAM_PROPERTIES)
                {
                    aParameters = new List<string>();
                    aParameters.Add(iObjectId.ToString());
                    aSQLs = new List<string>();
                    aSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 20, aParameters));
                    aSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 24, aParameters));
                    aSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 27, aParameters));

                }

                // Now call the database
                oDS = oDbManager.GetData(aSQLs);
                // Only the first table has to contain rows; the second and third may come back
                // empty. An empty first table raises message 145 for workflows and message 146 for
                // teams.
                if (oDS == null || oDS.Tables.Count <= 0 || oDS.Tables[0].Rows.Count <= 0)
                {
                    // Unable to fetch the workflow details
                    if (ePropertyType == CEnumerator.Workflow.PropertyType.WF_PROPERTIES)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 145, null));
                    }
                    else if (ePropertyType == CEnumerator.Workflow.PropertyType.TEAM_PROPERTIES)
                    {
                        // Unable to fetch the team details
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 146, null));

                    }
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                aSQLs = null;
                aParameters = null;
                oDiagnostics = null;
                oDbManager = null;
            }
            return oDS;
        }
        /// <summary>
        /// Returns the robot row from ROBOS template 4, narrowed by FilterFields to six columns:
        /// config map, stage, action, time, forward flag and procedure name. An id of 0 or less
        /// raises WORKFLOW message 2, and an empty result raises message 147.
        /// </summary>
        private DataSet GetWFRobosDetails(Int32 iRobosId)
        {
            DataSet oDS = null;
            CDiagnostics oDiagnostics = null;
            List<string> aParameters = null;
            string sSQL = string.Empty;
            try
            {
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                if (iRobosId > 0)
                {
                    aParameters = new List<String>();
                    aParameters.Add(iRobosId.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ROBOS, 4, aParameters), "CONFIG_MAP_ID,WF_STAGE_ID,PERFORM_ACTION,PERFORM_TIME,CAN_FORWARD,SP_NAME");
                    oDS = new CDBManager(ref moBaton).GetData(sSQL);
                    if (!(oDS != null && oDS.Tables.Count != 0 && oDS.Tables[0].Rows.Count != 0))
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 147, null));
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null));
                }
            }
            finally
            {
                // END is logged even when the id check or the query fails, which keeps the
                // diagnostics pairing intact.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                aParameters = null;
            }
            return oDS;
        }
    }
}
