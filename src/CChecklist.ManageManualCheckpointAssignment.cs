/*
 * Applies a batch of manual checkpoint changes to checklist assignments, and each item's
 * OPERATION_ID picks what happens to it. DELETE removes the item and its child items. NEW writes a
 * new description onto an existing item. NEW_ADD_TO_ALL inserts a fresh manual item into the given
 * assignment. For a task, it also copies that item to matching data-record assignments of the same
 * checklist. It then re-triggers checklist evaluation for related objects. Items run in list
 * order, and each item's statements go to the database before the next item starts. The result
 * stays Failure unless the whole loop finishes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_MessageBank;
using System.IO.Compression;
using Wrench_DataContract.Checklist;

namespace PelvaNix
{
    public partial class CChecklist
    {
        /// <summary>
        /// The result starts as Failure and is set to Success only after the loop ends, so every
        /// early return and every caught exception reports Failure.
        /// </summary>
        public CEnumerator.ReturnCode ManageManualCheckpointAssignment(List<ChecklistTransactionDetail> oChkPointManualAssgn)
        {
            CEnumerator.ReturnCode retCode = CEnumerator.ReturnCode.Failure;
            // The diagnosis started here is paired with the End call in the finally block, which
            // runs on early returns as well as on exceptions.
            CDiagnostics _CDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager _CDBManager = null;
            DataSet oDBManualCheckpoint = null, oDBCheckpointIndividual = null, oDBCheckpointReference = null;
            string dataset_parms;
            List<string> strParms = null;
            List<string> strParmValues = null;
            List<SQL> strSQLs = null;
            List<string> statements = null;
            string Stmt = string.Empty;
            int iChkPointObjectId = -1;
            int iChkPointObjectType = -1;
            int iChkPointId = -1;
            int iChkPointItemId = -1;
            int iRefObjectId = -1;
            int iCheckpointassignmentId = -1;
            ChecklistTransactionHeader oChecklist = null;

            try
            {
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                _CDBManager = new CDBManager(ref moBaton);

                //Validation
                if (oChkPointManualAssgn == null)
                {
                    // A null list is rejected with an EMPTY_INPUT error, while an empty list skips
                    // the loop and returns Success.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, (int)WrenchMessage.MessagesID.EMPTY_INPUT, null, 1), string.Empty, -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.Failure);
                    return retCode;
                }

                // Further checks run before any statement is built, so a rejected batch leaves the
                // database untouched.
                if (ValidateManageManualCheckpointAssignment(oChkPointManualAssgn) == CEnumerator.ReturnCode.Failure)
                    return retCode;

                // An item whose OPERATION_ID matches none of the three handled states is passed
                // over without a message. A failure on a later item does not undo the statements
                // already executed for earlier items.
                for (int i = 0; i < oChkPointManualAssgn.Count; i++)
                {
                    #region Remove existing Manual checkpoint from the assignments

                    // If CHECKLIST_ITEM_ID has no value, reading .Value throws, and the catch
                    // block turns that into an EXCEPTION message.
                    if (oChkPointManualAssgn[i].OPERATION_ID == (int)CEnumerator.ClientState.DELETE)
                    {
                        statements = new List<string>();
                        strParmValues = new List<string>();
                        strParmValues.Add(oChkPointManualAssgn[i].CHECKLIST_ITEM_ID.Value.ToString());
                        // Both removals take the same single parameter, the item id. The
                        // child-item statement is queued ahead of the item statement, and both go
                        // out in one ExecuteSQL call.
                        statements.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CEnumerator.Checklist.Stp_IDs.REMOVE_CHECKLIST_ASSIGNMENT_CHILD_ITEMS, strParmValues));

                        strParmValues = new List<string>();
                        strParmValues.Add(oChkPointManualAssgn[i].CHECKLIST_ITEM_ID.Value.ToString());
                        statements.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CEnumerator.Checklist.Stp_IDs.REMOVE_CHECKLIST_ASSIGNMENT_ITEMS, strParmValues));

                        if (_CDBManager.ExecuteSQL(statements) == CEnumerator.ReturnCode.Failure)
                            return retCode;
                    }

                    #endregion

                    #region Add new manual checkpoint to existing assignment

                    else if (oChkPointManualAssgn[i].OPERATION_ID == (int)CEnumerator.ClientState.NEW)
                    {
                        statements = new List<string>();
                        oDBManualCheckpoint = new DataSet();
                        // Only MANUAL_ITEM_DESCRIPTION goes into the parameter set, so the update
                        // changes the description and nothing else.
                        CSQLManager.MakeParm(ref oDBManualCheckpoint, "MANUAL_ITEM_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oChkPointManualAssgn[i].MANUAL_ITEM_DESCRIPTION, CEnumerator.DBManager.DBOperators.EQUAL);
                        // The parameter dataset is turned into one set-clause string, using the
                        // caller's client time zone, and that string becomes the first positional
                        // value for the update statements.
                        dataset_parms = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oDBManualCheckpoint);

                        // If MakeParm produced no parameter row, this item is skipped with
                        // continue, no error is added, and the loop moves on.
                        if (oDBManualCheckpoint == null || oDBManualCheckpoint.Tables.Count <= 0 || oDBManualCheckpoint.Tables[0].Rows.Count <= 0)
                            continue;

                        strParmValues = new List<string>();
                        strParmValues.Add(dataset_parms);
                        strParmValues.Add(oChkPointManualAssgn[i].CHECKLIST_ITEM_ID.Value.ToString());

                        // Both update statements get the same two values in the same order: the
                        // set clause, then the item id.
                        statements.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CEnumerator.Checklist.Stp_IDs.UPDATE_CHECKLIST_ASSIGNMENT_DTL, strParmValues));
                        statements.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CEnumerator.Checklist.Stp_IDs.UPDATE_GENERIC_CHECKLIST_ASSIGNMENT_DTL, strParmValues));

                        if (_CDBManager.ExecuteSQL(statements) == CEnumerator.ReturnCode.Failure)
                            return retCode;
                    }

                    #endregion

                    #region Add new manual checkpoint to all object_id existing assignment

                    else if (oChkPointManualAssgn[i].OPERATION_ID == (int)CEnumerator.ClientState.NEW_ADD_TO_ALL)
                    {
                        strParmValues = new List<string>();
                        strParmValues.Add(oChkPointManualAssgn[i].CHECKLIST_ASSIGN_ID.Value.ToString());

                        // The assignment details are read first because the object id, object type
                        // and checklist id of the target assignment drive everything below.
                        Stmt = CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CEnumerator.Checklist.Stp_IDs.GET_CHECKLIST_ASSGN_DETAILS);
                        strSQLs = new List<SQL>();
                        oDBCheckpointIndividual = new DataSet();

                        strSQLs.Add(new SQL() { Query = Stmt, Parameter = strParmValues });
                        oDBCheckpointIndividual = _CDBManager.GetData(strSQLs, false);

                        // An assignment id that returns no row stops the whole batch with
                        // NO_RECORDS_MODIFY.
                        if (oDBCheckpointIndividual == null || (oDBCheckpointIndividual != null && oDBCheckpointIndividual.Tables.Count < 1) || (oDBCheckpointIndividual != null && oDBCheckpointIndividual.Tables.Count >= 1 && oDBCheckpointIndividual.Tables[0].Rows.Count < 1))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, (int)WrenchMessage.MessagesID.NO_RECORDS_MODIFY, null, 1), string.Empty, -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.Failure);
                            return retCode;
                        }

                        // int.TryParse sets its out value to 0 when parsing fails, for example on
                        // a DBNull value that gives an empty string. A 0 object id then fails the
                        // "> 0" checks further down, so no checklist is triggered.
                        int.TryParse(oDBCheckpointIndividual.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iChkPointObjectId);
                        int.TryParse(oDBCheckpointIndividual.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iChkPointObjectType);
                        int.TryParse(oDBCheckpointIndividual.Tables[0].Rows[0]["CHECKLIST_ID"].ToString(), out iChkPointId);

                        statements = new List<string>();
                        // A new item id is taken before the row is built, so the inserted detail
                        // never reuses an id from the input.
                        iChkPointItemId = GetNextId(CEnumerator.Checklist.Identifiers.CHECKLIST_ITEM_ID, 1);
                        oDBManualCheckpoint = new DataSet();

                        string key = "CHECKLIST_ASSIGN_ID";
                        CEnumerator.DBManager.DataTypes value = CEnumerator.DBManager.DataTypes.INTEGER;
                        CEnumerator.DBManager.DBOperators compareOperation = CEnumerator.DBManager.DBOperators.EQUAL;
                        string s = oChkPointManualAssgn[i].CHECKLIST_ASSIGN_ID.Value.ToString();
                        // The first parameter set describes the new detail row in the requested
                        // assignment, with a fresh item id, the manual flag and the description.
                        CSQLManager.MakeParm(ref oDBManualCheckpoint, key, value, s, compareOperation);

                        CSQLManager.MakeParm(ref oDBManualCheckpoint, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.INTEGER, iChkPointItemId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                        // A parent is recorded only for a positive id. Both null and 0 leave
                        // PARENT_ITEM_ID out of the row.
                        if (oChkPointManualAssgn[i].PARENT_ITEM_ID.HasValue)
                        {
                            if (oChkPointManualAssgn[i].PARENT_ITEM_ID.Value > 0)
                                CSQLManager.MakeParm(ref oDBManualCheckpoint, "PARENT_ITEM_ID", CEnumerator.DBManager.DataTypes.INTEGER, oChkPointManualAssgn[i].PARENT_ITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }

                        CSQLManager.MakeParm(ref oDBManualCheckpoint, "IS_MANUAL", CEnumerator.DBManager.DataTypes.INTEGER, "1", CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDBManualCheckpoint, "MANUAL_ITEM_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oChkPointManualAssgn[i].MANUAL_ITEM_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                        // The statement is built as text right away, so reusing
                        // oDBManualCheckpoint below does not change it.
                        statements.Add(CSQLManager.GetSQL("CHECKLIST_ASSIGNMENT_DTL", oDBManualCheckpoint));

                        // Only task assignments get copies. A data-record assignment receives just
                        // the one row queued above.
                        if (iChkPointObjectType == (int)CEnumerator.Checklist.Object_Type.TASK)
                        {
                            //For Tasks
                            strParms = new List<string>();
                            strParms.Add(iChkPointObjectId.ToString());
                            // The lookup takes the task's object id and the GENERIC checkpoint
                            // category, and its SQL comes from the BIZPROCESS module rather than
                            // UTILITY.
                            strParms.Add(((int)CEnumerator.Checklist.CheckPoint_Category.GENERIC).ToString());

                            Stmt = CSQLManager.GetSQL(CEnumerator.Modules.BIZPROCESS, (int)CEnumerator.Checklist.Stp_IDs.GET_GENERIC_CHECKLIST_ASSIGNMENT);
                            strSQLs = new List<SQL>();
                            oDBCheckpointReference = new DataSet();

                            strSQLs.Add(new SQL() { Query = Stmt, Parameter = strParms });
                            oDBCheckpointReference = _CDBManager.GetData(strSQLs, false);

                            if (oDBCheckpointReference != null && oDBCheckpointReference.Tables.Count > 0 && oDBCheckpointReference.Tables[0].Rows.Count > 0)
                            {
                                // Each returned object is matched to its own assignment header
                                // through checklist id, object id and the DATARECORD type. For
                                // example, if three rows come back and two of them resolve to an
                                // assignment id above 0, the statement list holds 1 + 2 = 3
                                // inserts.
                                for (int j = 0; j < oDBCheckpointReference.Tables[0].Rows.Count; j++)
                                {
                                    int.TryParse(oDBCheckpointReference.Tables[0].Rows[j]["OBJECT_ID"].ToString(), out iRefObjectId);

                                    // The dataset now holds lookup criteria rather than row
                                    // values, and each new row overwrites the previous criteria.
                                    oDBManualCheckpoint = new DataSet();
                                    CSQLManager.MakeParm(ref oDBManualCheckpoint, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.INTEGER, iChkPointId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                    CSQLManager.MakeParm(ref oDBManualCheckpoint, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, iRefObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                    CSQLManager.MakeParm(ref oDBManualCheckpoint, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Checklist.Object_Type.DATARECORD).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                    // A failed lookup aborts the whole batch, and no statement
                                    // queued for this item is executed.
                                    if (_CDBManager.GetFieldValue<int>("CHECKLIST_ASSIGNMENT_HDR", "CHECKLIST_ASSIGN_ID", ref iCheckpointassignmentId, oDBManualCheckpoint) == CEnumerator.ReturnCode.Failure)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, (int)WrenchMessage.MessagesID.NO_RECORDS_MODIFY, null, 1), string.Empty, -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.Failure);
                                        return retCode;
                                    }
                                    else
                                    {
                                        // A match needs a positive assignment id, and a new item
                                        // id is drawn for each copy, so copies never share an id.
                                        if (iCheckpointassignmentId > 0)
                                        {
                                            //Add Checklist Item
                                            iChkPointItemId = GetNextId(CEnumerator.Checklist.Identifiers.CHECKLIST_ITEM_ID, 1);

                                            oDBManualCheckpoint = new DataSet();
                                            CSQLManager.MakeParm(ref oDBManualCheckpoint, "CHECKLIST_ASSIGN_ID", CEnumerator.DBManager.DataTypes.INTEGER, iCheckpointassignmentId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                            CSQLManager.MakeParm(ref oDBManualCheckpoint, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.INTEGER, iChkPointItemId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                            // The same parent rule as for the first row applies,
                                            // so each copy points at the same parent id as the
                                            // original.
                                            if (oChkPointManualAssgn[i].PARENT_ITEM_ID.HasValue)
                                            {
                                                if (oChkPointManualAssgn[i].PARENT_ITEM_ID.Value > 0)
                                                    CSQLManager.MakeParm(ref oDBManualCheckpoint, "PARENT_ITEM_ID", CEnumerator.DBManager.DataTypes.INTEGER, oChkPointManualAssgn[i].PARENT_ITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                            }

                                            CSQLManager.MakeParm(ref oDBManualCheckpoint, "IS_MANUAL", CEnumerator.DBManager.DataTypes.INTEGER, "1", CEnumerator.DBManager.DBOperators.EQUAL);
                                            CSQLManager.MakeParm(ref oDBManualCheckpoint, "MANUAL_ITEM_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oChkPointManualAssgn[i].MANUAL_ITEM_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                            statements.Add(CSQLManager.GetSQL("CHECKLIST_ASSIGNMENT_DTL", oDBManualCheckpoint));
                                        }
                                    }
                                }
                            }
                        }

                        // The main row and all its copies go to the database in one call, and this
                        // happens before any checklist is triggered.
                        if (_CDBManager.ExecuteSQL(statements) == CEnumerator.ReturnCode.Failure)
                            return retCode;

                        // After the insert, checklist evaluation runs again for related objects.
                        // Only a positive object id counts, so a parse result of 0 skips this
                        // step.
                        if (iChkPointObjectType == (int)CEnumerator.Checklist.Object_Type.DATARECORD && iChkPointObjectId > 0)
                        {
                            //Evaluate Block, and Trigger Citeria based Checklist, Cascaded steps may unblock this checkpoint
                            strParms = new List<string>();
                            // The parameters go in this order: current user id, object id, then
                            // the GENERIC category value.
                            strParms.Add(moBaton.iUserId.ToString());
                            strParms.Add(iChkPointObjectId.ToString());
                            strParms.Add(((int)CEnumerator.Checklist.CheckPoint_Category.GENERIC).ToString());

                            Stmt = CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CEnumerator.Checklist.Stp_IDs.GET_OBJECTID_FOR_PARTNER);
                            strSQLs = new List<SQL>();
                            oDBCheckpointReference = new DataSet();

                            strSQLs.Add(new SQL() { Query = Stmt, Parameter = strParms });
                            oDBCheckpointReference = _CDBManager.GetData(strSQLs, false);

                            if (oDBCheckpointReference != null && oDBCheckpointReference.Tables.Count > 0 && oDBCheckpointReference.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < oDBCheckpointReference.Tables[0].Rows.Count; j++)
                                {
                                    oChecklist = new ChecklistTransactionHeader();
                                    // Convert.ToInt32 throws on a DBNull OBJECT_ID, and that
                                    // exception ends the batch through the catch block.
                                    oChecklist.OBJECT_ID = Convert.ToInt32(oDBCheckpointReference.Tables[0].Rows[j]["OBJECT_ID"]);
                                    // The trigger header takes the related row's OBJECT_ID but
                                    // keeps the original assignment's object type.
                                    oChecklist.OBJECT_TYPE = iChkPointObjectType;
                                    // Each related object is triggered separately, one call for
                                    // each returned row.
                                    TriggerChecklist(oChecklist);
                                }
                            }
                        }
                        else if (iChkPointObjectType == (int)CEnumerator.Checklist.Object_Type.TASK && iChkPointObjectId > 0)
                        {
                            //Evaluate Block, and Trigger Citeria based Checklist, Cascaded steps may unblock this checkpoint
                            strParms = new List<string>();
                            strParms.Add(moBaton.iUserId.ToString());
                            strParms.Add(iChkPointObjectId.ToString());
                            // This branch passes the TASK object-type value as the third
                            // parameter, where the data-record branch passes the GENERIC category.
                            strParms.Add(((int)CEnumerator.Checklist.Object_Type.TASK).ToString());

                            // This lookup uses its own statement id, while the trigger loop below
                            // builds its headers the same way as the data-record branch.
                            Stmt = CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, (int)CEnumerator.Checklist.Stp_IDs.GET_OBJECTID_FOR_PLAYER);
                            strSQLs = new List<SQL>();
                            oDBCheckpointReference = new DataSet();

                            strSQLs.Add(new SQL() { Query = Stmt, Parameter = strParms });
                            oDBCheckpointReference = _CDBManager.GetData(strSQLs, false);

                            if (oDBCheckpointReference != null && oDBCheckpointReference.Tables.Count > 0 && oDBCheckpointReference.Tables[0].Rows.Count > 0)
                            {
                                for (int j = 0; j < oDBCheckpointReference.Tables[0].Rows.Count; j++)
                                {
                                    oChecklist = new ChecklistTransactionHeader();
                                    oChecklist.OBJECT_ID = Convert.ToInt32(oDBCheckpointReference.Tables[0].Rows[j]["OBJECT_ID"]);
                                    oChecklist.OBJECT_TYPE = iChkPointObjectType;
                                    // Triggering happens only after the item's statements have
                                    // been executed, so the new manual item already exists when it
                                    // is evaluated.
                                    TriggerChecklist(oChecklist);
                                }
                            }
                        }
                    }

                    #endregion
                }

                // Success is reached only when every item has been handled without an early
                // return.
                retCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of the EXCEPTION message.
                // retCode is still Failure at this point.
                strParms = new List<string>();
                strParms.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, (int)WrenchMessage.MessagesID.EXCEPTION, strParms, 1), string.Empty, -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // This runs on every exit path, so each Start call above gets its matching End.
                _CDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                _CDiagnostics = null;
                _CDBManager = null;
                oDBManualCheckpoint = null;
                strParms = null;
                strParmValues = null;
                strSQLs = null;
                oChecklist = null;
                oDBCheckpointReference = null;
                oDBCheckpointIndividual = null;
            }
            // The result goes back to the caller, and details of any failure are in
            // moBaton.Messages.
            return retCode;
        }
    }
}
