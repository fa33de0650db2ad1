/*
 * Recomputes a task's actual start and finish dates, percentage complete and completion from its
 * POA rows, then repeats the work down the task tree. A non-task object only fans out to each of
 * its child tasks. A task is recalculated only when it has no work-in-progress count and no object
 * workflow, and the queries it runs depend on whether POA rows exist, on the auto-schedule flag
 * and on the current status. Afterwards it may call CompleteTaskOnPercentageComplete and
 * UpdateSummaryTaskDetailsForTask, marks work-in-progress entities pending, and calls itself for
 * every child task. Messages travel on the shared moBaton, and the return code is the only success
 * signal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Method to update full details of task or its parent.
        /// 1.Gets work in progress count of task 
        /// 2.Gets latest actual finish and start date with progress percentage from poa
        /// 3.Updates actual dates and progress
        /// 4.Gets child tasks and updates their details
        /// </summary>
        /// <param name="iObjectId">object id</param>
        /// <param name="eObjectType">object type</param>
        /// <param name="bUpdateImmediateParentOnly">true if update immediate parent task only</param>
        /// <returns>1-success, -1 failed</returns>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateRelatedTaskDetails(int iObjectId, Wrench_Shared.CEnumerator.Objects eObjectType, bool bUpdateImmediateParentOnly = false, bool bSkipSummaryTaskUpdation = false, bool bCompleteTaskOnPercentageComplete = true)
        {
            // The Enter trace here is paired with the Exit trace in the finally block, so each
            // call logs both, even on early returns and exceptions.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBManager;
            CWorkflow oWorkFlow;
            // retCode starts as ERROR, so every early return below reports failure; it becomes
            // SUCCESS only at the end of the non-task branch or after all child tasks are
            // processed.
            Wrench_Shared.CEnumerator.ReturnCode retCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;
            DataSet oPOADS = null;
            DataSet oEntityDS = null;
            DataSet oResultsDS = null;
            DataSet oResultsDS2 = null;
            DataSet oResultsDS3 = null;
            List<string> oParam = null;
            List<string> oParam2 = null;
            List<Wrench_Shared.CMessageDetail> oCachedMsgs = null;
            string sSQL = string.Empty;
            string sLog = string.Empty;
            int iStatus = -1;
            int iTaskStatus = -1;
            int iWIPObjectsCount = -1;
            int iWIPCount = -1;
            int iMsgCountBeforeUpdateSummaryTask = 0;
            double dPercentageComplete = -1;
            List<Wrench_DataContract.Utilities.SQL> oSQLDataCnt = null;
            string sFilteredSQL = string.Empty;
            DateTime oDate = DateTime.Now;
            DateTime oDate2 = DateTime.Now;
            int hasActStrDate = 0;
            int hasActFnsDate = 0;
            int iAutoScheduleEnabled = 0;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Enter);

                // Ids below 1 are refused before any database object is created, and a message
                // explains the failure.
                if (iObjectId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS,
                        (int)Wrench_Shared.CEnumerator.WBSMessages.OBJECT_ID_NOT_SPECIFIED));
                    return retCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oWorkFlow = new CWorkflow(ref moBaton);

                // Any object type other than TASK is only a container here: its own dates are not
                // touched, and the work is pushed down to each child task found under it.
                if (eObjectType != Wrench_Shared.CEnumerator.Objects.TASK)
                {
                    oSQLDataCnt = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
                    oParam2 = new List<string>();

                    oParam2.Add(iObjectId.ToString());
                    oParam2.Add(((int)eObjectType).ToString());

                    // FilterFields narrows the child query to the TASK_ID column, which is the
                    // only column the loop below reads.
                    sFilteredSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                                (int)Wrench_Shared.CEnumerator.WBSSQLs.GET_CHILD_OBJECTS_BY_PARENT),
                                        "TASK_ID");

                    oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                    {
                        Query = sFilteredSQL,
                        Parameter = oParam2
                    });

                    oEntityDS = oDBManager.GetData(oSQLDataCnt);

                    // A null result or one with no tables is treated as a read failure; an empty
                    // table is not, and leads to SUCCESS with no recursion.
                    if (oEntityDS == null || oEntityDS.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS,
                        (int)Wrench_Shared.CEnumerator.WBSMessages.FAILED_TO_GET_OBJECT_DATA));
                        return retCode;
                    }
                    CUtility oUtility = new CUtility(ref moBaton);
                    // Each child is processed as a TASK with all optional flags at their defaults.
                    // A TASK_ID that is not an integer makes int.Parse throw, which the catch
                    // block turns into a GENERAL_EXCEPTION message and an ERROR result.
                    for (int i = 0; i < oEntityDS.Tables[0].Rows.Count; i++)
                    {
                        UpdateRelatedTaskDetails(int.Parse(oEntityDS.Tables[0].Rows[i]["TASK_ID"].ToString()), Wrench_Shared.CEnumerator.Objects.TASK);
                    }

                    // SUCCESS is set once the loop ends, because the results of the child calls
                    // are not inspected in this branch.
                    retCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                    return retCode;
                }

                // From here on the object is a task. The first query reads its work-in-progress
                // count, taken from the CNT column of the first row.
                oParam = new List<string>();
                oParam.Add(iObjectId.ToString());
                oSQLDataCnt = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
                sFilteredSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                            (int)Wrench_Shared.CEnumerator.WBSSQLs.GET_WIP_COUNT);
                oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = sFilteredSQL,
                    Parameter = oParam
                });

                oResultsDS3 = oDBManager.GetData(oSQLDataCnt);
                if (oResultsDS3 != null && oResultsDS3.Tables.Count > 0 && oResultsDS3.Tables[0].Rows.Count > 0)
                {
                    // iWIPCount stays -1 when no row comes back, and a CNT value that does not
                    // parse sets it to 0; both values let the check below continue.
                    int.TryParse(oResultsDS3.Tables[0].Rows[0]["CNT"].ToString(), out iWIPCount);
                }

                // The whole recalculation block runs only when the work-in-progress count is below
                // 1 and GetObjectWF returns below 1 for this task; otherwise the code goes
                // straight to the message handling and child processing.
                if (iWIPCount < 1 && oWorkFlow.GetObjectWF(Wrench_Shared.CEnumerator.Objects.TASK,
                                            iObjectId, true) < 1)
                {
                    List<string> oFields = new List<string>();
                    oParam = new List<string>();

                    oParam.Add(iObjectId.ToString());

                    oSQLDataCnt = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();

                    oEntityDS = new DataSet();
                    // Only STATUS, TASK_STATUS and AUTO_SCHEDULE_ENABLED are requested. If no row
                    // is found, iStatus and iTaskStatus keep -1 and iAutoScheduleEnabled keeps 0,
                    // which means the auto-schedule paths are skipped.
                    sFilteredSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                                (int)Wrench_Shared.CEnumerator.WBSSQLs.GET_OBJECT_DETAILS_BY_ID),
                                       "STATUS, TASK_STATUS,AUTO_SCHEDULE_ENABLED");

                    oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                    {
                        Query = sFilteredSQL,
                        Parameter = oParam
                    });

                    oEntityDS = oDBManager.GetData(oSQLDataCnt);

                    if (oEntityDS != null && oEntityDS.Tables.Count > 0 && oEntityDS.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oEntityDS.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
                        int.TryParse(oEntityDS.Tables[0].Rows[0]["TASK_STATUS"].ToString(), out iTaskStatus);
                        int.TryParse(oEntityDS.Tables[0].Rows[0]["AUTO_SCHEDULE_ENABLED"].ToString(), out iAutoScheduleEnabled);
                    }

                    oPOADS = new DataSet();

                    // The two parameters filter WBS_OBJECTS rows on TASK_ID equal to this task and
                    // LINK_TYPE equal to 0; the row count decides between the POA branch and the
                    // empty-POA branch.
                    CSQLManager.MakeParm(ref oPOADS, Wrench_Shared.CEnumerator.POASchDBFields.TASK_ID.ToString(),
                                Wrench_Shared.CEnumerator.DBManager.DataTypes.INT,
                                 iObjectId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);

                    CSQLManager.MakeParm(ref oPOADS, Wrench_Shared.CEnumerator.SchDBFields.LINK_TYPE.ToString(),
                                Wrench_Shared.CEnumerator.DBManager.DataTypes.INT,
                                "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);

                    //Check whether task has POA
                    if (oDBManager.GetRowCount(Wrench_Shared.CEnumerator.Tables.WBS_OBJECTS.ToString(),
                                Wrench_Shared.CEnumerator.WBSGeneralFields.OBJECT_ID.ToString(), oPOADS) > 0)
                    {

                        // The queued queries run in a single GetData call and come back as tables
                        // in the order they were added: table 0 holds WIP_OBJECTS_COUNT, table 1
                        // holds PERCENTAGE, and table 2 exists only when the auto-schedule query
                        // is added.
                        oParam = new List<string>();

                        oParam.Add(iObjectId.ToString());

                        oSQLDataCnt = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();

                        sFilteredSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                               (int)Wrench_Shared.CEnumerator.WBSSQLs.GET_ACT_START_FINISH_DATE);
                       
                        oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = sFilteredSQL,
                            Parameter = oParam
                        });

                        sFilteredSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                               (int)Wrench_Shared.CEnumerator.WBSSQLs.GET_PERCENTAGE_COMPLETE);

                        oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = sFilteredSQL,
                            Parameter = oParam
                        });

                        // The min/max actual date query is queued only for auto-scheduled tasks,
                        // so table 2 is read later only under the same flag.
                        if (iAutoScheduleEnabled == 1)
                        {
                            sFilteredSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                                (int)Wrench_Shared.CEnumerator.WBSSQLs.GET_MIN_MAX_ACT_START_FINISH_DATE);
                            oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                            {
                                Query = sFilteredSQL,
                                Parameter = oParam
                            });
                        }
                        oResultsDS = new DataSet();
                        oResultsDS = oDBManager.GetData(oSQLDataCnt);

                        // At least the first two tables are required; the optional third one is
                        // checked separately before it is used.
                        if (oResultsDS == null || oResultsDS.Tables.Count < 2)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBSSCH,
                                (int)Wrench_Shared.CEnumerator.WBSSCHMessages.UPDATE_ENTITY_FAILED));
                            return retCode;
                        }

                        if (oResultsDS.Tables[0].Rows.Count > 0)
                        {
                            // If table 0 has no rows, iWIPObjectsCount stays -1. That fails the
                            // "== 0" test below, so the task cannot be set to 100 through the
                            // percentage route.
                            int.TryParse(oResultsDS.Tables[0].Rows[0]["WIP_OBJECTS_COUNT"].ToString(), out iWIPObjectsCount);
                        }

                        if (oResultsDS.Tables[1].Rows.Count > 0)
                        {
                            // dPercentageComplete stays -1 when table 1 is empty, which passes
                            // neither the ">= 100" test nor the "> 0" test below.
                            double.TryParse(oResultsDS.Tables[1].Rows[0]["PERCENTAGE"].ToString(), out dPercentageComplete);
                        }


                        // A fresh list is started so that only the update statements chosen below
                        // are executed. At most one is queued on any path.
                        oFields = new List<string>();

                        oSQLDataCnt = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
                        //if entity status not completed,
                        //update start and finish date with max and min of poa, status,percentage with max and mini percentage

                        if (iStatus != (int)CEnumerator.TaskStatusIds.COMPLETED)
                        {
                            // For auto-scheduled tasks the actual dates also come from the POA. A
                            // value counts as present only when its text is not blank, and a
                            // database null gives empty text, so it is treated as absent.
                            if(iAutoScheduleEnabled == 1)
                            {
                                if (oResultsDS != null && oResultsDS.Tables.Count > 2 && oResultsDS.Tables[2].Rows.Count > 0)
                                {
                                    if (oResultsDS.Tables[2].Rows[0]["ACT_START_DATE"].ToString().Trim().Length > 0)
                                    {
                                        DateTime.TryParse(oResultsDS.Tables[2].Rows[0]["ACT_START_DATE"].ToString(), out oDate);
                                        hasActStrDate = 1;
                                    }
                                    if (oResultsDS.Tables[2].Rows[0]["ACT_FINISH_DATE"].ToString().Trim().Length > 0)
                                    {
                                        DateTime.TryParse(oResultsDS.Tables[2].Rows[0]["ACT_FINISH_DATE"].ToString(), out oDate2);
                                        hasActFnsDate = 1;
                                    }
                                }

                                // Example: a percentage of 100 with 0 work-in-progress objects, or
                                // a cancelled task at any percentage, queues the full update with
                                // "100" and both dates. A percentage of 45.5 with no WIP row left
                                // at -1 queues only the start-date update with "45.5". A
                                // percentage of 0 or -1 with no start date queues nothing.
                                if ((dPercentageComplete >= 100 && iWIPObjectsCount == 0) || iTaskStatus == (int)CEnumerator.TaskStatusIds.CANCELLED)
                                {
                                    oParam = new List<string>();
                                    oParam.Add("100");
                                    // When a date was not found, its parameter still carries the
                                    // DateTime.Now value from the declarations, and the 0/1 flag
                                    // passed just before it records whether a value was actually
                                    // read.
                                    oParam.Add(hasActStrDate.ToString());
                                    // Dates are written in the invariant culture as year/month/day
                                    // with 24-hour time, so the text does not change with the
                                    // server's regional settings.
                                    oParam.Add(oDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                    oParam.Add(hasActFnsDate.ToString());
                                    oParam.Add(oDate2.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                    oParam.Add(iObjectId.ToString());
                                    oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                                    {
                                        Query = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                                                           (int)Wrench_Shared.CEnumerator.WBSSQLs.UPDATE_ALL_ACT_START_FINISH_RELATED_TASKS),
                                        Parameter = oParam
                                    });
                                }
                                else if(dPercentageComplete > 0 || hasActStrDate == 1)
                                {
                                    oParam = new List<string>();
                                    // The invariant culture keeps a dot as the decimal separator,
                                    // so 12.5 is written as "12.5" under any current culture.
                                    oParam.Add(dPercentageComplete.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                    oParam.Add(hasActStrDate.ToString());
                                    oParam.Add(oDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                    oParam.Add(iObjectId.ToString());
                                    oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                                    {
                                        Query = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                                                           (int)Wrench_Shared.CEnumerator.WBSSQLs.UPDATE_ACT_START_RELATED_TASKS),
                                        Parameter = oParam
                                    });
                                }                                 
                            }
                            else if ((dPercentageComplete >= 100 && iWIPObjectsCount == 0) || iTaskStatus == (int)CEnumerator.TaskStatusIds.CANCELLED)
                            {
                                oParam = new List<string>();
                                oParam.Add("100");
                                oParam.Add(iObjectId.ToString());
                                oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                                {
                                    Query = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                                                       (int)Wrench_Shared.CEnumerator.WBSSQLs.UPDATE_ALL_RELATED_TASKS),
                                    Parameter = oParam
                                });
                            }
                            else if (dPercentageComplete > 0)
                            {
                                oParam = new List<string>();
                                oParam.Add(dPercentageComplete.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                oParam.Add(iObjectId.ToString());
                                oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                                {
                                    Query = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                                                       (int)Wrench_Shared.CEnumerator.WBSSQLs.UPDATE_RELATED_TASKS),
                                    Parameter = oParam
                                });
                            }

                            // Each queued statement runs in its own ExecuteSQL call, and the first
                            // failure adds UPDATE_ENTITY_FAILED and returns ERROR. A task whose
                            // status is COMPLETED skips this whole block, so its values are left
                            // as they are.
                            for (int i = 0; i < oSQLDataCnt.Count; i++)
                            {
                                if (oDBManager.ExecuteSQL(new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>
                                                            {
                                                                oSQLDataCnt[i]
                                                            }) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBSSCH,
                                        (int)Wrench_Shared.CEnumerator.WBSSCHMessages.UPDATE_ENTITY_FAILED));
                                    return retCode;
                                }
                            }
                        }
                    }// Has POA
                    else if (iAutoScheduleEnabled == 1 && iTaskStatus != (int)CEnumerator.TaskStatusIds.CANCELLED)
                    {
                        oFields = new List<string>();
                        oSQLDataCnt = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();

                        oParam = new List<string>();
                        oParam.Add(iObjectId.ToString());
                        oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                        {
                            Query = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                                               (int)Wrench_Shared.CEnumerator.WBSSQLs.UPDATE_EMPTY_POA_ACT_START_FINISH),
                            Parameter = oParam
                        });
                        for (int i = 0; i < oSQLDataCnt.Count; i++)
                        {
                            if (oDBManager.ExecuteSQL(new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>
                                                            {
                                                                oSQLDataCnt[i]
                                                            }) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBSSCH,
                                    (int)Wrench_Shared.CEnumerator.WBSSCHMessages.UPDATE_ENTITY_FAILED));
                                return retCode;
                            }
                        }
                    }
                }//Not workflow 

                // The messages present before the completion step are saved, so that messages
                // added by CompleteTaskOnPercentageComplete can be dropped afterwards.
                oCachedMsgs = new List<Wrench_Shared.CMessageDetail>();

                if (moBaton.Messages.Count > 0)
                {
                    iMsgCountBeforeUpdateSummaryTask = moBaton.Messages.Count;
                    oCachedMsgs.AddRange(moBaton.Messages.MessageDetails);
                }
                if (bCompleteTaskOnPercentageComplete)
                {
                    CompleteTaskOnPercentageComplete(iObjectId);
                }
                // Example: with 2 messages before the call and 3 after it, the list is cleared and
                // the 2 saved ones are put back. With none before and any after, the list ends up
                // empty. Only the counts are compared.
                if (iMsgCountBeforeUpdateSummaryTask != moBaton.Messages.Count)
                {
                    moBaton.Messages.Clear();

                    if (oCachedMsgs.Count > 0)
                    {
                        moBaton.Messages.AddRange(oCachedMsgs);
                    }
                }

                // A summary update that returns ERROR stops the method before any child task is
                // processed. bUpdateImmediateParentOnly is passed only to this call and is not
                // passed on to the recursive calls.
                if (!bSkipSummaryTaskUpdation)
                {
                    //Update summary for current task
                    if (this.UpdateSummaryTaskDetailsForTask(iObjectId, bUpdateImmediateParentOnly) == Wrench_Shared.CEnumerator.ReturnCode.ERROR)
                    {
                        return retCode;
                    }
                }

                //Go for next level of task
                oParam = new List<string>();

                //Add task id and type
                oParam.Add(iObjectId.ToString());
                //Mention parent type as a task
                oParam.Add(((int)Wrench_Shared.CEnumerator.Objects.TASK).ToString());

                // The children are looked up with this task as the parent and TASK as the parent
                // type; here the full query is used, unlike the TASK_ID-filtered one in the
                // non-task branch.
                oSQLDataCnt = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
                sFilteredSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                            (int)Wrench_Shared.CEnumerator.WBSSQLs.GET_CHILD_OBJECTS_BY_PARENT);

                oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = sFilteredSQL,
                    Parameter = oParam
                });

                oResultsDS2 = oDBManager.GetData(oSQLDataCnt);

                // As above, only a null result or a missing table counts as failure; a task with
                // no children skips the loop and returns SUCCESS.
                if (oResultsDS2 == null || oResultsDS2.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBSSCH,
                        (int)Wrench_Shared.CEnumerator.WBSSCHMessages.UPDATE_ENTITY_FAILED));
                    return retCode;
                }

                for (int dpCnt = 0; dpCnt < oResultsDS2.Tables[0].Rows.Count; dpCnt++)
                {
                    // The pending-change statement takes the parent task's id and type, so its
                    // parameters are the same on every pass of the loop; it runs once per child,
                    // before that child is recalculated.
                    oParam = new List<string>();

                    //Add task id and type
                    oParam.Add(iObjectId.ToString());

                    //Mention parent type as a task
                    oParam.Add(((int)Wrench_Shared.CEnumerator.Objects.TASK).ToString());

                    oSQLDataCnt = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();

                    //query to change WIP entity to pending 
                    oSQLDataCnt.Add(new Wrench_DataContract.Utilities.SQL
                    {
                        Query = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WBS,
                                    (int)Wrench_Shared.CEnumerator.WBSSQLs.CHANGE_WIP_ENTITY_TO_PENDING),
                        Parameter = oParam
                    });
                    if (oDBManager.ExecuteSQL(oSQLDataCnt) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBSSCH,
                                             (int)Wrench_Shared.CEnumerator.WBSSCHMessages.UPDATE_ENTITY_FAILED));
                        return retCode;
                    }

                    // Children are processed depth-first with default flags, so each one updates
                    // its own summary and completes on percentage. The first child that fails
                    // stops the loop and makes this call return ERROR as well.
                    if (UpdateRelatedTaskDetails(int.Parse(oResultsDS2.Tables[0].Rows[dpCnt]["TASK_ID"].ToString()),
                            Wrench_Shared.CEnumerator.Objects.TASK
                            ) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                    {
                        return retCode;
                    }
                }
                retCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                // Any exception, including int.Parse failures and errors in the recursive calls,
                // becomes a GENERAL_EXCEPTION message carrying the exception text, and retCode
                // keeps whatever value it held when the exception was thrown.
                List<string> oRepParam = new List<string>();
                oRepParam.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WBS,
                    (int)Wrench_Shared.CEnumerator.WBSMessages.GENERAL_EXCEPTION, oRepParam));
            }
            finally
            {
                // The finally block runs on every exit path and only logs the exit and clears the
                // local references; the returned value is not changed.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oResultsDS2 = null;
                oParam = null;
                oEntityDS = null;
                oPOADS = null;
                oResultsDS = null;
                oResultsDS3 = null;
                oParam2 = null;
                oWorkFlow = null;
                oSQLDataCnt = null;
            }
            // This is reached after success, after the catch, or after no early return, and
            // returns SUCCESS only when the end of the try block set it.
            return retCode;
        }
    }
}
