/*
 * Creates an activity master record and its child rows by building one SQL statement per row and
 * running them all together. The header is checked, a new activity id is reserved, and that id is
 * attached to the header and to every new sub-activity, discipline, order type and workflow row.
 * Each row's values go into a fresh parameter DataSet, which is turned into a SQL string and
 * appended to a list. ExecuteSQL then receives the whole list in a single call. Only when that
 * succeeds is the new id written back to the header and the creation logged. Failures are reported
 * through moBaton.Messages and the returned code rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region interface methods
        /// <summary>
        /// Returns Successful only when the batch executes; every other path, including validation
        /// failure and exceptions, returns GenericError.
        /// </summary>
        public CEnumerator.ReturnCode CreateActivityMaster(ActivityMasters oActivityMasters)
        {
            // Entry is traced here and exit in the finally block, so both are recorded even on the
            // early returns below.
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            // Starting at GenericError lets the early returns and the catch path report failure
            // without setting the code again.
            CEnumerator.ReturnCode lnRC = CEnumerator.ReturnCode.GenericError;
            CDBManager loDB = new CDBManager(ref this.moBaton);
            DataSet loParms = null;
            List<string> laErr = null;
            List<string> laSQL = null;
            int lnMasterId = -1;
            int lnDetailsId = -1;
            string lsFields = string.Empty;
            Nullable<int> operationId;
            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                if (oActivityMasters == null)
                {
                    // A null argument adds Masters message 2 and stops before any id is reserved.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                    return lnRC;
                }
                // A failed validation returns GenericError before any id is reserved or any SQL is
                // built.
                if (ValidateCreateActivityMaster(oActivityMasters) != CEnumerator.ReturnCode.Successfull)
                {
                    return lnRC;
                }

                // The header id is taken first because every child statement below copies it into
                // its ACTIVITY_ID column.
                lnMasterId = GetNextId(CEnumerator.Masters.Identifiers.Activity);

                // Each statement gets its own DataSet, so the parameters of one row never reach
                // the statement for another.
                loParms = new DataSet();
                CSQLManager.MakeParm(ref loParms, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, lnMasterId.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                CSQLManager.MakeParm(ref loParms, "ACTIVITY_CODE", CEnumerator.DBManager.DataTypes.String, oActivityMasters.activityMasterHeader.ACTIVITY_CODE.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                CSQLManager.MakeParm(ref loParms, "ACTIVITY_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oActivityMasters.activityMasterHeader.ACTIVITY_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                laSQL = new List<string>();
                // The statement is only collected here; nothing reaches the database until
                // ExecuteSQL runs at the end.
                laSQL.Add(CSQLManager.GetSQL("TSHT_ACTIVITY_MASTER", loParms));

                //SubActivity Details
                if (oActivityMasters.subActivityDetails != null)
                {
                    // Only rows with OPERATION_ID 0 are inserted; rows with any other value are
                    // skipped by every loop in this method.
                    if (oActivityMasters.subActivityDetails.Where(x => x.OPERATION_ID == 0).Count()>0)
                    {
                        // GetNextId is passed the number of new rows, and the value it returns is
                        // used as the first sub-activity id. For example, if 3 of 5 rows have
                        // OPERATION_ID 0 and the call returns 200, those rows get 200, 201 and 202
                        // in list order.
                        lnDetailsId = GetNextId(CEnumerator.Masters.Identifiers.SubActivity, oActivityMasters.subActivityDetails.Where(x => x.OPERATION_ID == 0).Count());
                        for (int i = 0; i < oActivityMasters.subActivityDetails.Count; i++)
                        {
                            operationId = oActivityMasters.subActivityDetails[i].OPERATION_ID;
                            if (operationId == 0)
                            {
                                loParms = new DataSet();
                                CSQLManager.MakeParm(ref loParms, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, lnMasterId.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                                CSQLManager.MakeParm(ref loParms, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, lnDetailsId.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                                CSQLManager.MakeParm(ref loParms, "SUB_ACTIVITY_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oActivityMasters.subActivityDetails[i].SUB_ACTIVITY_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                                CSQLManager.MakeParm(ref loParms, "IS_DELETED", CEnumerator.DBManager.DataTypes.Int, "0", CEnumerator.DBManager.DBOperators.Eq);
                                laSQL.Add(CSQLManager.GetSQL("TSHT_ACTIVITY_DETAILS", loParms));
                                // The id advances only after a row is inserted, so skipped rows
                                // leave no gaps in the assigned ids.
                                lnDetailsId++;
                            }
                        }
                    }

                }

                //Activity Discplines
                if (oActivityMasters.activityDiscpline != null)
                {
                    // Discipline rows get no id of their own; each links the new activity to a
                    // DISCPLINE_CODE.
                    if (oActivityMasters.activityDiscpline.Where(x => x.OPERATION_ID == 0).Count()>0)
                    {
                        for (int i = 0; i < oActivityMasters.activityDiscpline.Count; i++)
                        {
                            operationId = oActivityMasters.activityDiscpline[i].OPERATION_ID;
                            if (operationId == 0)
                            {
                                loParms = new DataSet();
                                CSQLManager.MakeParm(ref loParms, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, lnMasterId.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                                CSQLManager.MakeParm(ref loParms, "DISCPLINE_CODE", CEnumerator.DBManager.DataTypes.String, oActivityMasters.activityDiscpline[i].DISCPLINE_CODE.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                                laSQL.Add(CSQLManager.GetSQL("TSHT_ACTIVITY_DISCIPLINE", loParms));
                            }
                        }
                    }

                }
                //Activity Order Types
                if (oActivityMasters.activityProjectTypes != null)
                {
                    // Order type rows link the new activity to an existing ORDER_TYPE_ID.
                    if (oActivityMasters.activityProjectTypes.Where(x => x.OPERATION_ID == 0).Count()>0)
                    {
                        for (int i = 0; i < oActivityMasters.activityProjectTypes.Count; i++)
                        {
                            operationId = oActivityMasters.activityProjectTypes[i].OPERATION_ID;
                            if (operationId == 0)
                            {
                                loParms = new DataSet();
                                CSQLManager.MakeParm(ref loParms, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, lnMasterId.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                                CSQLManager.MakeParm(ref loParms, "ORDER_TYPE_ID", CEnumerator.DBManager.DataTypes.Int, oActivityMasters.activityProjectTypes[i].ORDER_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                                laSQL.Add(CSQLManager.GetSQL("TSHT_ACTIVITY_ORDER_TYPE", loParms));
                            }
                        }
                    }

                }

                //Activity WorkFlow
                if (oActivityMasters.activityWorkflow != null)
                {
                    // Each workflow row pairs the new activity with a WF_TEAM_ID and a STAGE_ID.
                    if (oActivityMasters.activityWorkflow.Where(x => x.OPERATION_ID == 0).Count()>0)
                    {
                        for (int i = 0; i < oActivityMasters.activityWorkflow.Count; i++)
                        {
                            operationId = oActivityMasters.activityWorkflow[i].OPERATION_ID;
                            if (operationId == 0)
                            {
                                loParms = new DataSet();
                                CSQLManager.MakeParm(ref loParms, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Int, lnMasterId.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                                CSQLManager.MakeParm(ref loParms, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Int, oActivityMasters.activityWorkflow[i].WF_TEAM_ID.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                                CSQLManager.MakeParm(ref loParms, "STAGE_ID", CEnumerator.DBManager.DataTypes.Int, oActivityMasters.activityWorkflow[i].STAGE_ID.ToString(), CEnumerator.DBManager.DBOperators.Eq);
                                laSQL.Add(CSQLManager.GetSQL("TSHT_ACTIVITY_WORKFLOW", loParms));
                            }
                        }
                    }

                }

                // The header statement is always in the list by this point, so this check does not
                // block execution.
                if (laSQL.Count > 0)
                {
                    // If ExecuteSQL does not return Successful, lnRC stays GenericError and the
                    // header keeps its old ACTIVITY_ID.
                    if (loDB.ExecuteSQL(laSQL) == CEnumerator.ReturnCode.Successful)
                    {
                        lnRC = CEnumerator.ReturnCode.Successful;

                        //updating the id back 
                        oActivityMasters.activityMasterHeader.ACTIVITY_ID = lnMasterId;

                        // The log entry uses the new id and the activity code, and it is written
                        // only after the id has been copied back to the header.
                        LogOperation(CEnumerator.Masters.Operations.Create, 48, lnMasterId, "Activity code " + oActivityMasters.activityMasterHeader.ACTIVITY_CODE + " has been created");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the argument list for Masters message 1, so the
                // caller sees it in moBaton.Messages instead of an exception.
                laErr = new List<string>();
                laErr.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Masters, 1, laErr), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
            }
            finally
            {
                // The exit trace runs on every path, including the early returns after the null
                // and validation checks.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiag = null;
                loDB = null;
                loParms = null;
                laErr = null;
                laSQL = null;
            }
            // Reached after a success, a failed execution or a caught exception; the code tells
            // them apart.
            return lnRC;
        }
        #endregion interface methods
    }
}
