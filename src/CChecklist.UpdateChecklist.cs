/*
 * Applies one checklist edit request inside a single database transaction: header fields first,
 * then item removals, additions and in-place edits, chosen by each item's OPERATION_ID (2, 0 and
 * 1). Each step builds SQL through CSQLManager and runs it at once through the shared CDBManager.
 * The first failed step returns FAILED, and the finally block then requests a rollback. New items
 * take their level, serial number and dotted level code from their parent or from the checklist,
 * and a child item copies any user-group links its parent has through
 * ManageCheckListUserGroupLink. Each removed, created or edited item is written to the operation
 * log with its description.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Checklist;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
namespace PelvaNix
{
    public partial class CChecklist
    {
        /// <summary>
        /// This method will update Checklist Details
        /// </summary>
        /// <param name="oUpdateChecklist">Checklist Object</param>
        /// <returns>Return Code</returns>
        public CEnumerator.ReturnCode UpdateChecklist(Wrench_DataContract.Checklist.Checklist oUpdateChecklist)
        {
            // retVal starts as FAILED, so every early return and the catch path report failure. It
            // becomes SUCCESS only after all three item passes finish.
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.FAILED;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Records whether this call began a transaction. The finally block rolls back only
            // while this still holds SUCCESS, which is why it is cleared to NONE just before the
            // commit.
            CEnumerator.ReturnCode iTransaction = CEnumerator.ReturnCode.NONE;
            List<ChecklistItemDetail> newChecklsistItemDetils = null;
            List<ChecklistItemDetail> updateChecklsistItemDetils = null;
            List<ChecklistItemDetail> removeChecklsistItemDetils = null;
            List<string> sqlList = null;
            CTools myTools = null;
            CDBManager myDBManager = null;
            List<string> lstsql = null;
            List<string> lstParameters = null;
            DataSet dsChecklistItemDetails = null;
            DataSet dsIsChecklistAlreadyExist = null;
            DataSet dsMaxSlNo = null;
            DataSet dsMaxItemLevel = null;
            string strFields = string.Empty;
            string strChildColValues = string.Empty;
            string strLevelCodeInt = string.Empty;
            string checklistset = string.Empty;
            string checklistitemdescription = string.Empty;
            // These working values are reused across every loop iteration and every pass rather
            // than reset per item. A value read for one item stays in place until a later read
            // overwrites it.
            int checklistitemid = -1;
            int checklistid = -1;
            int LevelCodeInt = -1;
            byte byteLevel = 0;
            int iMaxSlNo = 0;
            DataSet dsCheckListitem;
            ChecklistUserGroup checklistUserGroup = null;
            try
            {
                // Diagonostic code to trace error
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ServiceIn);

                myDBManager = new CDBManager(ref moBaton);
                myTools = new CTools(ref moBaton);

                // A null request adds a message and returns FAILED before any transaction is
                // opened. The finally block therefore has nothing to roll back and only closes the
                // diagnostics trace.
                if (oUpdateChecklist == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Errors.CHECKLIST_OBJECT_REQUIRE_INFORMATION));

                    return retVal;
                }

                // Validation runs before the transaction begins, so a rejected request returns
                // FAILED without touching the database.
                if (ValidateUpdateChecklist(oUpdateChecklist) == CEnumerator.ReturnCode.FAILED)
                {
                    return retVal;
                }

                // From here on, every return while iTransaction is SUCCESS leaves the rollback to
                // the finally block. That block undoes the header update and any items already
                // processed in earlier batches.
                iTransaction = myDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.DBTransactionBegin);
                if (iTransaction == CEnumerator.ReturnCode.FAILED)
                {
                    return CEnumerator.ReturnCode.FAILED;
                }
                sqlList = new List<string>();
                // This id is used for the header update, the serial-number queries and the
                // CHECKLIST_ID column of every new item row.
                checklistid = (int)oUpdateChecklist.checklistHeader.CHECKLIST_ID;
                var dsChChecklistHeaders = new DataSet();
                // Only supplied header fields become SET parameters. Empty header or footer
                // strings and a null RECURRING_TYPE are left out, so they cannot clear stored
                // values.
                if (!string.IsNullOrEmpty(oUpdateChecklist.checklistHeader.CHECKLIST_HEADER))
                {
                    CSQLManager.MakeParm(ref dsChChecklistHeaders, "CHECKLIST_HEADER", CEnumerator.DBManager.DataTypes.STRING, oUpdateChecklist.checklistHeader.CHECKLIST_HEADER, CEnumerator.DBManager.DBOperators.EQUAL);
                }
                if (!string.IsNullOrEmpty(oUpdateChecklist.checklistHeader.CHECKLIST_FOOTER))
                {
                    CSQLManager.MakeParm(ref dsChChecklistHeaders, "CHECKLIST_FOOTER", CEnumerator.DBManager.DataTypes.STRING, oUpdateChecklist.checklistHeader.CHECKLIST_FOOTER, CEnumerator.DBManager.DBOperators.EQUAL);
                }
                if (oUpdateChecklist.checklistHeader.RECURRING_TYPE != null)
                {
                    CSQLManager.MakeParm(ref dsChChecklistHeaders, "RECURRING_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, oUpdateChecklist.checklistHeader.RECURRING_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }
                // If no header field was supplied, the parameter set has no rows and the header
                // update is skipped entirely.
                if (dsChChecklistHeaders.Tables.Count > 0 && dsChChecklistHeaders.Tables[0].Rows.Count > 0)
                {
                    // GetSetStatement turns the parameter rows into a SET clause. That clause and
                    // the checklist id are then passed as the two positional parameters of the
                    // UpdateChecklistHeaders template.
                    checklistset = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsChChecklistHeaders);

                    lstParameters = new List<string>();
                    lstParameters.Add(checklistset);
                    lstParameters.Add(checklistid.ToString());

                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.UpdateChecklistHeaders, lstParameters));

                    if (myDBManager.ExecuteSQL(sqlList) != CEnumerator.ReturnCode.SUCCESS){
                        return retVal;
                    }
                }

                // The item passes run in a fixed order: remove, add, edit. Removals run first, so
                // the max serial number queries made for additions already see the rows removed
                // earlier in this transaction.
                if (oUpdateChecklist.checklistItemDetails != null && oUpdateChecklist.checklistItemDetails.Count > 0)
                {
                    // Items whose OPERATION_ID is not 0, 1 or 2 match none of the three filters
                    // and are ignored.
                    removeChecklsistItemDetils = oUpdateChecklist.checklistItemDetails.Where(x => x.OPERATION_ID == 2).ToList();
                    if (removeChecklsistItemDetils != null && removeChecklsistItemDetils.Count > 0)
                    {
                        for (var i = 0; i < removeChecklsistItemDetils.Count(); i++)
                        {
                            // Each item gets a fresh statement list, so each ExecuteSQL call runs
                            // only that item's statements.
                            sqlList = new List<string>();
                            checklistitemid = (int)removeChecklsistItemDetils[i].CHECKLIST_ITEM_ID;

                            lstParameters = new List<string>();
                            lstParameters.Add(checklistitemid.ToString());
                          // The stored SL_NO and ITEM_DESCRIPTION are read before the delete
                          // because neither can be read afterwards. SL_NO feeds the renumbering
                          // statement and the description feeds the log entry.
                          strFields = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.GetChecklistItemDetails, lstParameters),"SL_NO,ITEM_DESCRIPTION");
                            dsCheckListitem = new DataSet();
                            dsCheckListitem = myDBManager.GetData(strFields);
                            // A missing item, meaning no table or no row, adds
                            // UNABLE_TO_GET_CHECKLIST_ITEM and returns FAILED, which rolls back
                            // everything done so far.
                            if (dsCheckListitem == null || dsCheckListitem.Tables.Count < 1 || dsCheckListitem.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Errors.UNABLE_TO_GET_CHECKLIST_ITEM, null));
                                return retVal;
                            }

                            //Construct Sql for Remove Checklist Item
                            Int32.TryParse(dsCheckListitem.Tables[0].Rows[0]["SL_NO"].ToString(), out iMaxSlNo);
                            checklistitemdescription = dsCheckListitem.Tables[0].Rows[0]["ITEM_DESCRIPTION"].ToString();

                            lstParameters = new List<string>();
                            lstParameters.Add(checklistitemid.ToString());
                            // The item's constraint, group and link rows are queued ahead of the
                            // item row itself. All four statements take the item id as their
                            // single parameter and run in this order within one ExecuteSQL call.
                            sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.RemoveChecklistConstraintItems, lstParameters));
                            sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.RemoveChecklistItemGroups, lstParameters));
                            sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.RemoveChecklistItemLinks, lstParameters));
                            sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.RemoveChecklistItem, lstParameters));

                            lstParameters = new List<string>();
                            lstParameters.Add(checklistid.ToString());
                            lstParameters.Add(iMaxSlNo.ToString());
                            // RemoveItemSlNos receives the checklist id and the removed item's
                            // SL_NO. It is queued after the delete and runs in the same batch.
                            sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.RemoveItemSlNos, lstParameters));

                            if (myDBManager.ExecuteSQL(sqlList) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                return retVal;
                            }

                            // The removal is logged only after its whole batch has succeeded.
                            LogOperation(CEnumerator.Checklist.Operations.RemoveChecklist, checklistitemid, "Checklist " + checklistitemdescription + " has been removed", -1, -1);
                        }
                    }

                    newChecklsistItemDetils = oUpdateChecklist.checklistItemDetails.Where(x => x.OPERATION_ID == 0).ToList();
                    if (newChecklsistItemDetils != null && newChecklsistItemDetils.Count > 0)
                    {
                        for (var i = 0; i < newChecklsistItemDetils.Count; i++)
                        {
                            sqlList = new List<string>();       
                            // The new id is reserved before any row is written. It becomes both
                            // the CHECKLIST_ITEM_ID and the last segment of ITEM_LEVEL_CODE_INT.
                            checklistitemid = GetNextId(CEnumerator.Checklist.Identifiers.CHECKLIST_ITEM_ID);
                            strLevelCodeInt = string.Empty;

                            // A PARENT_ITEM_ID that has a value other than int.MinValue marks a
                            // child item. Null and int.MinValue both lead to the top-level branch
                            // below.
                            if (newChecklsistItemDetils[i].PARENT_ITEM_ID.HasValue && newChecklsistItemDetils[i].PARENT_ITEM_ID != int.MinValue)
                            {
                                dsIsChecklistAlreadyExist = new DataSet();
                                CSQLManager.MakeParm(ref dsIsChecklistAlreadyExist, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.INTEGER, newChecklsistItemDetils[i].PARENT_ITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                //Getting Item Level based on Parent Item Id
                                myDBManager.GetFieldValue("CHECKLIST_ITEM_DETAILS", "ITEM_LEVEL", ref byteLevel, dsIsChecklistAlreadyExist);
                                // The parent's ITEM_LEVEL is read as a byte and incremented, so a
                                // parent at level 2 yields a child at level 3.
                                LevelCodeInt = Convert.ToInt32(byteLevel);
                                //Adding +1 Level from its Parent Item 
                                LevelCodeInt++;

                                //Finding Item SL_NO by parent Id
                                lstParameters = new List<string>();
                                lstParameters.Add(newChecklsistItemDetils[i].PARENT_ITEM_ID.ToString());
                                // ChecklistItemMaxSlNo is run with the parent id, and its
                                // MAX_SL_NO plus one becomes the new item's SL_NO. For example, a
                                // max of 14 gives 15.
                                strFields = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.ChecklistItemMaxSlNo, lstParameters);
                                dsMaxSlNo = myDBManager.GetData(strFields);

                                if (dsMaxSlNo != null && dsMaxSlNo.Tables.Count > 0 && dsMaxSlNo.Tables[0].Rows.Count > 0) 
                                {
                                    Int32.TryParse(dsMaxSlNo.Tables[0].Rows[0]["MAX_SL_NO"].ToString(), out iMaxSlNo);
                                    iMaxSlNo++;
                                }

                                //Getting Item Level Codeint based on Parent Item Id
                                var dsLevelIntCode = new DataSet();
                                CSQLManager.MakeParm(ref dsLevelIntCode, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.INTEGER, newChecklsistItemDetils[i].PARENT_ITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                // The parent's ITEM_LEVEL_CODE_INT is required. If it cannot be
                                // read, the method adds UNABLE_TO_GET_CHECKLIST_ITEM and returns
                                // FAILED.
                                if (myDBManager.GetFieldValue("CHECKLIST_ITEM_DETAILS", "ITEM_LEVEL_CODE_INT", ref strLevelCodeInt, dsLevelIntCode) == CEnumerator.ReturnCode.FAILED)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Errors.UNABLE_TO_GET_CHECKLIST_ITEM, null));
                                    return retVal;
                                }

                                // Appends the new id to the parent's dotted code. A parent code
                                // "12.40" and a new id 57 give "12.40.57".
                                strLevelCodeInt = strLevelCodeInt + "." + checklistitemid;
                            }
                            else
                            {
                                // A top-level item gets level 0. Its SL_NO is the MAX_SL_NO column
                                // from ChecklistItemMaxLevel for the whole checklist plus one, and
                                // its level code is the id alone, for example "57".
                                LevelCodeInt = 0;

                                //Finding Item SL_NO by checklist Id
                                lstParameters = new List<string>();
                                lstParameters.Add(checklistid.ToString());
                                strFields = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.ChecklistItemMaxLevel, lstParameters);
                                dsMaxItemLevel = myDBManager.GetData(strFields);
                                if (dsMaxItemLevel != null && dsMaxItemLevel.Tables.Count > 0 && dsMaxItemLevel.Tables[0].Rows.Count > 0)
                                {
                                    Int32.TryParse(dsMaxItemLevel.Tables[0].Rows[0]["MAX_SL_NO"].ToString(), out iMaxSlNo);
                                    iMaxSlNo++;
                                }
                                strLevelCodeInt = checklistitemid.ToString();
                            }

                            lstParameters = new List<string>();
                            lstParameters.Add(checklistid.ToString());
                            lstParameters.Add(iMaxSlNo.ToString());
                            // UpdateSlNos, given the checklist id and the new SL_NO, is queued
                            // before the new row so both run in one batch in that order.
                            sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.UpdateSlNos, lstParameters));

                            // The new row always carries CHECKLIST_ID, CHECKLIST_ITEM_ID,
                            // ITEM_LEVEL, SL_NO and ITEM_LEVEL_CODE_INT. PARENT_ITEM_ID,
                            // ITEM_REMARKS, ITEM_TYPE and ITEM_LEVEL_CODE are added only when
                            // supplied.
                            dsChecklistItemDetails = new DataSet();
                            CSQLManager.MakeParm(ref dsChecklistItemDetails, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.INTEGER, checklistid.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref dsChecklistItemDetails, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.INTEGER, checklistitemid.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            if (newChecklsistItemDetils[i].PARENT_ITEM_ID.HasValue && newChecklsistItemDetils[i].PARENT_ITEM_ID != int.MinValue)
                            {
                                CSQLManager.MakeParm(ref dsChecklistItemDetails, "PARENT_ITEM_ID", CEnumerator.DBManager.DataTypes.INTEGER, newChecklsistItemDetils[i].PARENT_ITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }

                            if (!string.IsNullOrEmpty(newChecklsistItemDetils[i].ITEM_REMARKS))
                            {
                                CSQLManager.MakeParm(ref dsChecklistItemDetails, "ITEM_REMARKS", CEnumerator.DBManager.DataTypes.STRING, newChecklsistItemDetils[i].ITEM_REMARKS.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }

                            if (newChecklsistItemDetils[i].ITEM_TYPE != null)
                            {
                                CSQLManager.MakeParm(ref dsChecklistItemDetails, "ITEM_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, newChecklsistItemDetils[i].ITEM_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }

                            CSQLManager.MakeParm(ref dsChecklistItemDetails, "ITEM_LEVEL", CEnumerator.DBManager.DataTypes.INTEGER, LevelCodeInt.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            if (!string.IsNullOrEmpty(newChecklsistItemDetils[i].ITEM_LEVEL_CODE))
                            {
                                CSQLManager.MakeParm(ref dsChecklistItemDetails, "ITEM_LEVEL_CODE", CEnumerator.DBManager.DataTypes.STRING, newChecklsistItemDetils[i].ITEM_LEVEL_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }

                            CSQLManager.MakeParm(ref dsChecklistItemDetails, "SL_NO", CEnumerator.DBManager.DataTypes.INTEGER, iMaxSlNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref dsChecklistItemDetails, "ITEM_LEVEL_CODE_INT", CEnumerator.DBManager.DataTypes.STRING, strLevelCodeInt, CEnumerator.DBManager.DBOperators.EQUAL);

                            // The row gets either CHECK_POINT_ID or ITEM_DESCRIPTION, never both.
                            // Without a check point, a null ITEM_DESCRIPTION throws on ToString
                            // and ends in the catch block.
                            if (newChecklsistItemDetils[i].CHECK_POINT_ID != null && newChecklsistItemDetils[i].CHECK_POINT_ID != int.MinValue)
                            {
                                CSQLManager.MakeParm(ref dsChecklistItemDetails, "CHECK_POINT_ID", CEnumerator.DBManager.DataTypes.INTEGER, newChecklsistItemDetils[i].CHECK_POINT_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref dsChecklistItemDetails, "ITEM_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, newChecklsistItemDetils[i].ITEM_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            // This GetSQL overload builds the CHECKLIST_ITEM_DETAILS statement
                            // from the table name and the parameter set, rather than from a
                            // numbered template.
                            sqlList.Add(CSQLManager.GetSQL("CHECKLIST_ITEM_DETAILS", dsChecklistItemDetails));


                            if (myDBManager.ExecuteSQL(sqlList) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                return retVal;
                            }
                            // Writes the new id onto the request's own item object, the same
                            // object held in oUpdateChecklist.checklistItemDetails, so the caller
                            // can read the assigned id after the call.
                            newChecklsistItemDetils[i].CHECKLIST_ITEM_ID = checklistitemid;

                            // Chooses the log description. For ITEM_TYPE 0 with a check point, it
                            // is looked up in CHECK_POINT_MASTER, and a failed lookup returns
                            // FAILED. For ITEM_TYPE 2, or when there is no check point, it is the
                            // request's ITEM_DESCRIPTION.
                            if (newChecklsistItemDetils[i].ITEM_TYPE == 0 && newChecklsistItemDetils[i].CHECK_POINT_ID != null && newChecklsistItemDetils[i].CHECK_POINT_ID != int.MinValue)
                            {
                                dsChecklistItemDetails = new DataSet();
                                CSQLManager.MakeParm(ref dsChecklistItemDetails, "CHECK_POINT_ID", CEnumerator.DBManager.DataTypes.INTEGER, newChecklsistItemDetils[i].CHECK_POINT_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                if (myDBManager.GetFieldValue("CHECK_POINT_MASTER", "CHECK_POINT_DESCRIPTION", ref checklistitemdescription, dsChecklistItemDetails) == CEnumerator.ReturnCode.FAILED)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Errors.UNABLE_TO_GET_CHECKLIST_ITEM, null));
                                    return retVal;
                                }
                            }
                            else if (newChecklsistItemDetils[i].ITEM_TYPE == 2 || newChecklsistItemDetils[i].CHECK_POINT_ID == null || newChecklsistItemDetils[i].CHECK_POINT_ID == int.MinValue)
                            {
                                checklistitemdescription = newChecklsistItemDetils[i].ITEM_DESCRIPTION.ToString();
                            }


                            // Insert Checklisr Item User Groups
                            if (newChecklsistItemDetils[i].PARENT_ITEM_ID.HasValue && newChecklsistItemDetils[i].PARENT_ITEM_ID != int.MinValue)
                            {
                                lstsql = new List<string>();
                                lstParameters = new List<string>();
                                lstParameters.Add(newChecklsistItemDetils[i].PARENT_ITEM_ID.ToString());

                                lstsql = new List<string>();
                                lstsql.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.GetChecklistItemUserGroups, lstParameters));

                                dsChecklistItemDetails = myDBManager.GetData(lstsql);
                                if (dsChecklistItemDetails != null && dsChecklistItemDetails.Tables.Count > 0 && dsChecklistItemDetails.Tables[0].Rows.Count > 0)
                                {
                                    // Each parent group row becomes a header for the new item with
                                    // OPERATION_ID 0. GROUP_CODE and INHERITED_FROM_ITEM_ID are
                                    // copied as read from the parent's row.
                                    List<ChecklistUserGroupHeader> checklistUserGroupHeaders = (from row in dsChecklistItemDetails.Tables[0].AsEnumerable()
                                              select new ChecklistUserGroupHeader
                                              {
                                                  CHECKLIST_ITEM_ID = checklistitemid,
                                                  OPERATION_ID = 0,
                                                  GROUP_CODE = row.Field<int?>("GROUP_CODE"),
                                                  INHERITED_FROM_ITEM_ID = row.Field<int?>("INHERITED_FROM_ITEM_ID")
                                              }).ToList();

                                    // The headers are wrapped with the request's PROCESS_ID and
                                    // handed to ManageCheckListUserGroupLink. A parent with no
                                    // group rows skips this step, and a FAILED result returns
                                    // FAILED and triggers the rollback.
                                    checklistUserGroup = new ChecklistUserGroup { PROCESS_ID = oUpdateChecklist.PROCESS_ID, checklistUserGroups = checklistUserGroupHeaders };

                                    // Managing Check List Item User Group Link    
                                    if (ManageCheckListUserGroupLink(checklistUserGroup) == CEnumerator.ReturnCode.FAILED)
                                    {
                                        return retVal;
                                    }
                                }

                            }

                            // The creation is logged only after the row and any inherited group
                            // links were stored.
                            LogOperation(CEnumerator.Checklist.Operations.CreateChecklist, checklistitemid, "Checklist " + checklistitemdescription + " has been created", -1, -1);
                        }


                    }

                    // OPERATION_ID 1 edits an existing item identified by the CHECKLIST_ITEM_ID
                    // sent in the request.
                    updateChecklsistItemDetils = oUpdateChecklist.checklistItemDetails.Where(x => x.OPERATION_ID == 1).ToList();
                    if (updateChecklsistItemDetils != null && updateChecklsistItemDetils.Count > 0)
                    {
                        for (var i = 0; i < updateChecklsistItemDetils.Count; i++)
                        {
                            checklistitemid = (int)updateChecklsistItemDetils[i].CHECKLIST_ITEM_ID;
                            //construct update sql 
                            sqlList = new List<string>();
                            dsChecklistItemDetails = new DataSet();
                            // Only non-empty ITEM_LEVEL_CODE, ITEM_DESCRIPTION and ITEM_REMARKS
                            // enter the SET clause, so empty strings cannot clear a stored value.
                            // An item with none of the three produces no SQL and no log entry.
                            if (!string.IsNullOrEmpty(updateChecklsistItemDetils[i].ITEM_LEVEL_CODE))
                            {
                                CSQLManager.MakeParm(ref dsChecklistItemDetails, "ITEM_LEVEL_CODE", CEnumerator.DBManager.DataTypes.STRING, updateChecklsistItemDetils[i].ITEM_LEVEL_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            if (!string.IsNullOrEmpty(updateChecklsistItemDetils[i].ITEM_DESCRIPTION))
                            {
                                CSQLManager.MakeParm(ref dsChecklistItemDetails, "ITEM_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, updateChecklsistItemDetils[i].ITEM_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }
                            if (!string.IsNullOrEmpty(updateChecklsistItemDetils[i].ITEM_REMARKS))
                            {
                                CSQLManager.MakeParm(ref dsChecklistItemDetails, "ITEM_REMARKS", CEnumerator.DBManager.DataTypes.STRING, updateChecklsistItemDetils[i].ITEM_REMARKS.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }

                            if (dsChecklistItemDetails != null && dsChecklistItemDetails.Tables.Count > 0 && dsChecklistItemDetails.Tables[0].Rows.Count > 0)
                            {
                                // Same SET-clause pattern as the header update, with the item id
                                // as the second template parameter of UpdateChecklistItemDetails.
                                checklistset = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsChecklistItemDetails);

                                lstParameters = new List<string>();
                                lstParameters.Add(checklistset);
                                lstParameters.Add(checklistitemid.ToString());

                                sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.UpdateChecklistItemDetails, lstParameters));

                                if (myDBManager.ExecuteSQL(sqlList) != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    return retVal;
                                }
                                // For the log, the description comes from the request when one was
                                // supplied. Otherwise it is read back from the database after the
                                // update, and a missing row returns FAILED.
                                if (!string.IsNullOrEmpty(updateChecklsistItemDetils[i].ITEM_DESCRIPTION))
                                {
                                    checklistitemdescription = updateChecklsistItemDetils[i].ITEM_DESCRIPTION;
                                }
                                else
                                {
                                    lstParameters = new List<string>();
                                    lstParameters.Add(checklistitemid.ToString());
                                    strFields = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.SQL.GetChecklistItemDetails, lstParameters),"ITEM_DESCRIPTION");
                                    dsCheckListitem = new DataSet();
                                    dsCheckListitem = myDBManager.GetData(strFields);
                                    if (dsCheckListitem == null || dsCheckListitem.Tables.Count < 1 || dsCheckListitem.Tables[0].Rows.Count < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Errors.UNABLE_TO_GET_CHECKLIST_ITEM, null));
                                        return retVal;
                                    }
                                    checklistitemdescription = dsCheckListitem.Tables[0].Rows[0]["ITEM_DESCRIPTION"].ToString();
                                }
                                LogOperation(CEnumerator.Checklist.Operations.EditChecklist, checklistitemid, "Checklist " + checklistitemdescription + " has been updated", -1, -1);
                            }
                        }
                    }
                }  

                // SUCCESS is set only after every pass has completed without an early return.
                retVal = CEnumerator.ReturnCode.SUCCESS;

                // Commits only when this call itself began the transaction with SUCCESS.
                if (iTransaction == CEnumerator.ReturnCode.SUCCESS)
                {
                    // Cleared before the commit call so the finally block does not roll back
                    // afterwards, even if the commit fails.
                    iTransaction = CEnumerator.ReturnCode.NONE;
                    if (myDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.DBTransactionCommit) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        // A failed commit is recorded through TransactionErrorLogger and reported
                        // as FAILED.
                        myTools.TransactionErrorLogger("Method Name : UpdateChecklist" + "\t" + " Transaction Commit Failed");
                        return CEnumerator.ReturnCode.FAILED;
                    }
                }

            }
            catch (Exception ex)
            {
                // The exception message becomes the parameter of ERROR_WHILE_UPDATING_CHECKLIST.
                // retVal is not changed here, so an exception raised before SUCCESS is set leaves
                // the result FAILED.
                lstParameters = new List<string>();
                lstParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Checklist.Errors.ERROR_WHILE_UPDATING_CHECKLIST, lstParameters));
            }
            finally
            {
                // Runs for every exit that leaves iTransaction at SUCCESS, including early returns
                // and exceptions. A failed rollback is only logged and does not change the
                // returned code.
                if (iTransaction == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (myDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.DBTransactionRollBack) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        myTools.TransactionErrorLogger("Method Name : UpdateMeeting" + "\t" + " Transaction Rollback Failed");
                    }
                }
                // Closes the ServiceIn trace opened at entry, on every path out of the method.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ServiceOut);
                oDiagnostics = null;
                myDBManager = null;
                lstsql = null;
                lstParameters = null;
                dsChecklistItemDetails = null;
                checklistUserGroup = null;
                dsIsChecklistAlreadyExist = null;
            }
            return retVal;
        }
    }
}
