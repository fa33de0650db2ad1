/*
 * Recalculates and stamps Work Breakdown Structure progress, closes a WBS, reads task and WBS
 * revision details, and builds input-schema DataSets. UpdateWBSPercentage runs a fixed chain of
 * percentage updates, stopping at the first failure with a message added to moBaton.Messages. It
 * then writes PROGRESS_EDITED_ON and checks schedule violations. CompleteWBS validates, sets
 * STATUS to CLOSED, reads the revision number and logs the operation. The two revision readers
 * throw NucleusException on bad input or an empty result rather than returning a status code.
 * Every method brackets its work with DIAGNOSIS_BEGIN and DIAGNOSIS_END calls on a CDiagnostics
 * built from the shared moBaton.
 */
using System.Collections.Generic;
using System.Data;
using System;

using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_FileManager;

/// <summary>
///     CWorkBreakDownStructure <br></br>
///     Business Logic class capturing the different functions related to the Work Breakdown Structure object. <br></br>
///     This object manages the Work Packages of the Project.
/// </summary>
namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        ///  Update the Work Package's completed percentages
        /// </summary>
        /// <param name="iWBSId">
        ///    Primary Key Identity of the WBS object
        /// </param>
        /// <returns>
        ///    Bizlogic status code. If successful processing has ben made, 
        ///    returns Enumerations.ReturnCodes.SUCCESS (1). Else returns Enumerations.ReturnCodes.FAILURE (-1).
        /// </returns>
        public CEnumerator.ReturnCode UpdateWBSPercentage(int iWBSId)
        {
            // The diagnostics, database and tools helpers are all built on the same moBaton, which
            // is also where every failure message below is added.
            CDiagnostics           clDiagnostics         = new CDiagnostics(ref moBaton);
            CDBManager             clDBMan               = new CDBManager(ref moBaton);             
            CTools                 clTools               = new CTools    (ref moBaton);                 
            // eReturn starts as FAILURE, so each early return below reports failure without
            // setting it. Only the final step after every update sets SUCCESS.
            CEnumerator.ReturnCode eReturn               = CEnumerator.ReturnCode.FAILURE;

            DataSet                clInputParam          = null;

            string                 sDataSetCode          = String.Empty;
            string                 sSQL                  = String.Empty;

            List<string>           clParmList            = null;
            List<string>           clOutputData          = null;
            int                    iConfig               = 0;
            int                    iLateConfig           = 0;

            try
            {
                // Paired with DIAGNOSIS_END in the finally block, which runs on early returns and
                // exceptions as well as on normal completion.
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_BEGIN);

                // Ids below 1 (zero or negative) add the GET_WBS_0 message and return FAILURE
                // before any update or database call.
                if (iWBSId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.GET_WBS_0, null));
                    return eReturn;
                }

                // The updates run in this order: planned, actual, forecast, optional early and
                // late, WBS actual, then summary tasks. A failure stops the chain, but this method
                // does not undo updates that already ran.
                if (UpdatePlannedCompletionPercentage(iWBSId) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.UPDATE_PLANNED_COMPLETION_PERCENTAGE, null));
                    return eReturn;
                }

                if (UpdateActualCompletionPercentage(iWBSId) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.UPDATE_ACTUAL_COMPLETION_PERCENTAGE, null));
                    return eReturn;
                }

                if (UpdateForecastCompletionPercentage(iWBSId) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.UPDATE_FORECAST_COMPLETION_PERCENTAGE, null));
                    return eReturn;
                }

                // Early progress is computed only when the stored config value is exactly 1. Any
                // other value, such as 0 or 2, skips the step, as does leaving iConfig at its
                // initial 0.
                clDBMan.GetFieldValue("CONFIG_WBS", "CALCULATE_EARLY_PROGRESS", ref iConfig);

                if (iConfig == 1)
                {
                    if (UpdateEarlyCompletionPercentage(iWBSId) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.UPDATE_PLANNED_EARLY_COMPLETION_PERCENTAGE, null));
                        return eReturn;
                    }
                }

                // Late progress has its own config flag, read into a separate variable and tested
                // on the same exactly-1 rule.
                clDBMan.GetFieldValue("CONFIG_WBS", "CALCULATE_LATE_PROGRESS", ref iLateConfig);

                if (iLateConfig == 1)
                {
                    if (UpdateLateCompletionPercentage(iWBSId) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.UPDATE_LATE_COMPLETION_PERCENTAGE, null));
                        return eReturn;
                    }
                }

                // This step and the summary-task step below report the same
                // CANT_UPDATE_WBS_PROGRESS message.
                if (UpdateWBSActualPercentage(iWBSId) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.CANT_UPDATE_WBS_PROGRESS, null));
                    return eReturn;
                }

                if (UpdateSummaryTaskDetailsForWBS(iWBSId) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.CANT_UPDATE_WBS_PROGRESS, null));
                    return eReturn;
                }

                // The parameter set holds one SET entry: PROGRESS_EDITED_ON with the date from
                // clTools.GetDate.
                clParmList = new List<string>();
                CSQLManager.MakeParm(ref clInputParam, "PROGRESS_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, 
                                     clTools.GetDate(), CEnumerator.DBManager.DBOperators.SET);

                // The SET clause is rendered with the client time zone from moBaton.
                sDataSetCode = CSQLManager.GetSetStatement(moBaton.clientTimeZone, clInputParam);

                // UPDATE_WBS takes the SET clause first and the WBS id second. CompleteWBS fills
                // the same template in the same order.
                clParmList.Add(sDataSetCode);
                clParmList.Add(iWBSId.ToString());

                sSQL = String.Empty;
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.UPDATE_WBS, clParmList);

                // A failed update is reported under the NUCLEUSPROCESS module rather than the WBS
                // module.
                if (clDBMan.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUSPROCESS, CEnumerator.NucleusProcess.FAILED_EXECUTION, null));
                    return eReturn;
                }

                // The schedule-violation check runs last, only after every percentage update and
                // the timestamp write have succeeded.
                if (UpdateScheduleViolation(iWBSId) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.UPDATE_SCHEDULE_VIOLATION, null));
                    return eReturn;
                }

                eReturn = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception clExpn)
            {
                // The exception text is passed as the message's output data, so the reported
                // CANT_UPDATE message carries it.
                clOutputData = new List<string>();
                clOutputData.Add(clExpn.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.CANT_UPDATE, clOutputData, 1));
                eReturn = CEnumerator.ReturnCode.FAILURE;
            }
            finally
            {
                // References are released here whether the method returned early, finished, or
                // caught an exception.
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_END);

                clDiagnostics = null;
                clDBMan       = null;
                clTools       = null;
                clInputParam  = null;
                clParmList    = null;
                sSQL          = null;
                clOutputData  = null;
            }

            return eReturn;
        }

        /// <summary>
        ///  Complete the WBS
        /// </summary>
        /// <param name="iWBSId">
        ///    Primary Key Identity of the WBS object
        /// </param>
        /// <returns>
        ///    Bizlogic status code. If successful processing has ben made, 
        ///    returns Enumerations.ReturnCodes.SUCCESS (1). Else returns Enumerations.ReturnCodes.FAILURE (-1).
        /// </returns>
        public CEnumerator.ReturnCode CompleteWBS(int iWBSId)
        {
            // Closes a WBS by setting its STATUS to CLOSED, then reads its revision number so the
            // completion can be logged.
            CDiagnostics           clDiagnostics         = new CDiagnostics(ref moBaton);
            // clDBMan is created only after the id check and validation pass, so a rejected WBS
            // never opens a database manager.
            CDBManager             clDBMan;
            CEnumerator.ReturnCode eReturn               = CEnumerator.ReturnCode.FAILURE;
            DataSet                clInputParam          = null;

            string                 sDataSetCode          = String.Empty;
            string                 sSQL                  = String.Empty;

            List<string>           clParmList            = null;
            List<string>           clOutputData          = null;

            int                    iWBSRevNo             = 0;

            try
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_BEGIN);

                // The same id rule applies here: anything below 1 adds GET_WBS_0 and returns
                // FAILURE.
                if (iWBSId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.GET_WBS_0, null));
                    return eReturn;
                }

                // When validation fails, no message is added here, unlike the other checks in this
                // method.
                if (ValidateCompleteWBS(iWBSId) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return eReturn;
                }

                clDBMan = new CDBManager(ref moBaton);
                clParmList = new List<string>();

                // The CLOSED enum member is cast to int and passed as a string of type SERIAL.
                CSQLManager.MakeParm(ref clInputParam, "STATUS", CEnumerator.DBManager.DataTypes.SERIAL, ((int)CEnumerator.WBSStatus.CLOSED).ToString(), 
                                     CEnumerator.DBManager.DBOperators.SET);

                sDataSetCode = CSQLManager.GetSetStatement(moBaton.clientTimeZone, clInputParam);

                clParmList.Add(sDataSetCode);
                clParmList.Add(iWBSId.ToString());

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.UPDATE_WBS, clParmList);

                if (clDBMan.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUSPROCESS, CEnumerator.NucleusProcess.FAILED_EXECUTION, null));
                    return eReturn;
                }

                // clInputParam is cleared before it is reused as the filter for the
                // revision-number lookup.
                clInputParam = null;
                CSQLManager.MakeParm(ref clInputParam, "WBS_ID", CEnumerator.DBManager.DataTypes.SERIAL, iWBSId.ToString(), CEnumerator.DBManager.DBOperators.SET);

                // By this point the CLOSED status has already been written. A failed revision read
                // returns FAILURE while the WBS stays closed.
                if (clDBMan.GetFieldValue("WBS_HEADER", "WBS_REVNO", ref iWBSRevNo, clInputParam) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.CANT_GET_WBS_REV_NO, null));
                    return eReturn;
                }

                // eReturn is set before LogOperation runs, and the catch below does not reset it.
                // An exception from logging is therefore reported as CANT_UPDATE, yet the method
                // still returns SUCCESS.
                eReturn = CEnumerator.ReturnCode.SUCCESS;

                // The log entry records the COMPLETE operation on the WBS object with its id and
                // the revision number just read.
                LogOperation(CEnumerator.LogOperations.COMPLETE, CEnumerator.Objects.WBS, iWBSId, iWBSRevNo, "WBS completed", -1, 0, -1);
            }
            catch (Exception clExpn)
            {
                clOutputData = new List<string>();
                clOutputData.Add(clExpn.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.CANT_UPDATE, clOutputData, 1));
            }
            finally
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_END);

                clDiagnostics = null;
                clDBMan       = null;
                clInputParam  = null;
                clParmList    = null;
                clOutputData  = null;
            }

            return eReturn;
        }

        public DataSet GetSchemaManageConstraints()
        {
            // Builds an empty DataSet whose INPUT_MAIN table describes the input expected for
            // managing task constraints. There is no catch block, so exceptions reach the caller
            // after DIAGNOSIS_END runs.
            CDiagnostics clDiagnostics = new CDiagnostics(ref moBaton);
            DataSet      clInfoSchema  = new DataSet();
            DataTable    clTable       = null;

            try
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_BEGIN);

                CTools clTools = new CTools(ref moBaton);

                clTable = new DataTable();

                clTable.TableName = "INPUT_MAIN";

                // Only PROCESS_ID gets the extra fifth argument. It also becomes the table's
                // primary key below.
                clTools.AddInputDataColumn(ref clTable, "PROCESS_ID",                     CEnumerator.DBManager.DataTypes.SERIAL, true, true);
                clTools.AddInputDataColumn(ref clTable, "WBS_ID",                         CEnumerator.DBManager.DataTypes.SERIAL, true);
                clTools.AddInputDataColumn(ref clTable, "TASK_ID",                        CEnumerator.DBManager.DataTypes.SERIAL, true);
                clTools.AddInputDataColumn(ref clTable, "ACTION",                         CEnumerator.DBManager.DataTypes.SERIAL, true);
                clTools.AddInputDataColumn(ref clTable, "IS_FORECAST_START_CONSTRAINT",   CEnumerator.DBManager.DataTypes.SERIAL, true);
                clTools.AddInputDataColumn(ref clTable, "IS_FORECAST_FINISH_CONSTRAINT",  CEnumerator.DBManager.DataTypes.SERIAL, true);

                clInfoSchema.Tables.Add(clTable);

                // With PROCESS_ID as primary key, ADO.NET rejects a second row that has the same
                // PROCESS_ID.
                clInfoSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { clInfoSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_END);

                clDiagnostics = null;
                clTable = null;
            }

            return clInfoSchema;
        }
        
        public DataSet GetSchemaTaskScheduleAndStartWorkflow()
        {
            CDiagnostics clDiagnostics = new CDiagnostics(ref moBaton);
            // Unlike the other two schema builders, this DataSet is created inside the try block
            // rather than at declaration.
            DataSet      clInfoSchema  = null;
            DataTable    clTable       = null;

            try
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_BEGIN);

                CTools clTools = new CTools(ref moBaton);

                clInfoSchema = new DataSet();
                clTable      = new DataTable();

                clTable.TableName = "INPUT_MAIN";

                // The table has the same two columns as GetSchemaProcessTaskRule: PROCESS_ID as
                // key and TASK_ID passed false.
                clTools.AddInputDataColumn(ref clTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.SERIAL, true, true);
                clTools.AddInputDataColumn(ref clTable, "TASK_ID", CEnumerator.DBManager.DataTypes.SERIAL, false);

                clInfoSchema.Tables.Add(clTable);

                clInfoSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { clInfoSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_END);

                clDiagnostics = null;
                clTable       = null;
            }

            return clInfoSchema;
        }

        /// <summary>
        ///     Get the Task Reevision Details
        /// </summary>
        /// <param name="iTaskId">
        ///     Primary Key Identity of the Task object
        /// </param>
        /// <param name="iTaskRevNo">
        ///     Revision number of the Task
        /// </param> 
        /// <param name="bAllowDirtyReads">
        ///     Whether to allow uncommitted reads of the revisions.
        /// </param>       
        /// <returns>
        ///     The dataset holding the Task Revision details.
        /// </returns>
        public DataSet GetTaskRevisionDetails(int iTaskId, int iTaskRevNo, bool bAllowDirtyReads = false)
        {
            // Returns the task revision report DataSet. Errors are thrown as NucleusException
            // instead of being added to moBaton.Messages.
            CDiagnostics  clDiagnostics = new CDiagnostics(ref moBaton);
            List<string>  clParmList    = null;
            DataSet       clDataSet     = null;
            string        sSQL          = String.Empty;

            try
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_BEGIN);

                // Task id must be at least 1, and revision number 0 is accepted. For example, (5,
                // 0) passes while (5, -1) or (0, 3) throws, still with the GET_WBS_0 message.
                if(iTaskId < 1 || iTaskRevNo < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.GET_WBS_0, null));
                }

                CDBManager clDBMan = new CDBManager(ref moBaton);

                clParmList = new List<string>();

                // GET_TASK_REPORTS_TABLE takes the task id first and the revision number second.
                clParmList.Add(iTaskId.ToString());
                clParmList.Add(iTaskRevNo.ToString());

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.GET_TASK_REPORTS_TABLE, clParmList);

                // bAllowDirtyReads is forwarded to GetData and defaults to false.
                clDataSet = clDBMan.GetData(sSQL, bAllowDirtyReads);

                // Only a null result or one with no tables throws. A table with zero rows is
                // returned as it is.
                if (clDataSet == null || clDataSet.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUSPROCESS, CEnumerator.NucleusProcess.FAILED_EXECUTION, null));
                }
            }
            finally
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_END);

                clDiagnostics = null;
                clParmList    = null;
            }

            return clDataSet;
        }

        /// <summary>
        ///     Get the WBS Reevision Details
        /// </summary>
        /// <param name="iWBSId">
        ///     Primary Key Identity of the WBS object
        /// </param>
        /// <param name="iWBSRevNo">
        ///     Revision number of the WBS
        /// </param>       
        public DataSet GetWBSRevisionDetails(int iWBSId, int iWBSRevNo, bool bNeedHeaderOnly)
        {
            // Reads either the WBS revision header or revision details, depending on the flags.
            // Bad input and empty results throw NucleusException.
            CDiagnostics  clDiagnostics = new CDiagnostics(ref moBaton);
            List<string>  clSQLList     = null;
            List<string>  clParms       = null;
            DataSet       clDataSet     = null;

            try
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_BEGIN);

                // Only the WBS id is checked here. Every value of iWBSRevNo is valid and selects a
                // branch below.
                if(iWBSId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.GET_WBS_0, null));
                }

                CDBManager clDBMan = new CDBManager(ref moBaton);

                clSQLList = new List<string>();

                // bNeedHeaderOnly takes priority and ignores iWBSRevNo entirely. Otherwise a
                // negative revision number and a non-negative one build different queries.
                if(bNeedHeaderOnly)
                {
                    clParms = new List<string>();
                    clParms.Add(iWBSId.ToString());

                    clSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.GET_WBS_REV_HEADER, clParms));
                }
                else if(iWBSRevNo < 0)
                {
                    clParms = new List<string>();
                    clParms.Add(iWBSId.ToString());

                    // FilterFields limits the task query to the seven listed columns.
                    clSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.GET_TASKS_FOR_WBS, clParms), 
                                                           "WBS_REF_NO,TASK_ID,SLNO,TASK_NAME,PARENT_ID,GENEALOGY_STRING,GENO_KEY"));

                    clParms = new List<string>();
                    clParms.Add(iWBSId.ToString());
                    // For example, iWBSRevNo = -1 passes "<>" and "-1" to
                    // GET_WBS_REVISION_DETAILS. This branch adds a second query to the list, after
                    // the task query.
                    clParms.Add("<>");
                    clParms.Add(iWBSRevNo.ToString());

                    clSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.GET_WBS_REVISION_DETAILS, clParms));
                }
                else
                {
                    clParms = new List<string>();
                    clParms.Add(iWBSId.ToString());
                    // For example, iWBSRevNo = 2 passes "=" and "2", so this branch builds a
                    // single exact-revision query.
                    clParms.Add("=");
                    clParms.Add(iWBSRevNo.ToString());

                    clSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, CEnumerator.WorkBreakDownStructure.GET_WBS_REVISION_DETAILS, clParms));
                }

                // GetData takes the whole query list. The header and exact branches supply one
                // query, the negative branch two, and uncommitted reads are not allowed.
                clDataSet = clDBMan.GetData(clSQLList, false);

                // As in GetTaskRevisionDetails, only a null result or one with no tables throws.
                if (clDataSet == null || clDataSet.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUSPROCESS, CEnumerator.NucleusProcess.FAILED_EXECUTION, null));
                }
            }
            finally
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_END);

                clDiagnostics = null;
                clSQLList = null;
                clParms = null;
            }

            return clDataSet;
        }

        public DataSet GetSchemaProcessTaskRule()
        {
            // Builds the same INPUT_MAIN layout as GetSchemaTaskScheduleAndStartWorkflow: a
            // PROCESS_ID key and one TASK_ID column.
            CDiagnostics clDiagnostics = new CDiagnostics(ref moBaton);
            DataSet      clInfoSchema  = new DataSet();
            DataTable    clTable       = null;

            try
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_BEGIN);

                CTools clTools = new CTools(ref moBaton);

                clTable      = new DataTable();

                clTable.TableName = "INPUT_MAIN";

                clTools.AddInputDataColumn(ref clTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.SERIAL, true, true);
                clTools.AddInputDataColumn(ref clTable, "TASK_ID", CEnumerator.DBManager.DataTypes.SERIAL, false);

                clInfoSchema.Tables.Add(clTable);

                // The primary key on PROCESS_ID makes each input row's process id unique within
                // the table.
                clInfoSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { clInfoSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                clDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DIAGNOSIS_END);

                clDiagnostics = null;
                clTable = null;
            }

            return clInfoSchema;
        }
    }
}
