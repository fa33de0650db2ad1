/*
 * Validates an update to an existing checklist before it is persisted. After a null check, an Edit
 * permission check and a check that the checklist exists, the item details are split by
 * OPERATION_ID into three passes. Items with OPERATION_ID 2 are checked for removal, 0 for
 * creation and 1 for update. A missing item, type or lookup row returns at once, while rule
 * breaches only clear xbSuccess so every problem is collected in moBaton.Messages in one call. The
 * result is BizAdded when nothing failed and ZeroBased_NotSet otherwise, including after a caught
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using Microsoft.Identity.Client;
using System.DirectoryServices;
using static Wrench_Shared.CEnumerator;
using System.Security.AccessControl;
using Microsoft.Exchange.WebServices.Data;
using Wrench_DataContract.Checklist;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CChecklist
    {
        /// <summary>
        /// Hard failures return as soon as they are found; soft failures are recorded and the loops
        /// carry on.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdateChecklist(Wrench_DataContract.Checklist.Checklist oUpdateChecklist)
        {
            // ZeroBased_NotSet is the failure value returned by every early exit, and it is only
            // replaced by BizAdded at the end.
            CEnumerator.ReturnCode xRetCode = CEnumerator.ReturnCode.ZeroBased_NotSet;
            CDiagnostics xDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager xDBManager = null;

            List<ChecklistItemDetail> oChecklistItemDetailNew = null;
            List<ChecklistItemDetail> oCheckListItemDetailAdd = null;
            List<ChecklistItemDetail> oChecklistItemDetailUpdate = null;
            List<string> imessages = null;
            // Rebuilt for each update item that has a description, to hold the tokens for SQL
            // template 20.
            List<string> messageDetails = new List<string>();
            string strFunctionName = "";
            DataSet xDataSet = null;
            DataSet oDataSet = null;

            // The -1 values are placeholders; each one is assigned from the request or the
            // database before it is read.
            int itemType = -1;
            int checkListItemId = -1;
            int chekListId = -1;
            int chekPointId = -1;
            byte xItemType = 0;
            // Stays true until any soft validation fails. Once it is false, nothing sets it back
            // to true.
            bool xbSuccess = true;

            try
            {
                // Diagnostics start with the default trigger here and are closed with FunctionEnd
                // in the finally block.
                xDiagnostics.WrenchDiagnosis();
                xDBManager = new CDBManager(ref moBaton);

                if (oUpdateChecklist == null)
                {
                    // A null request adds message 2 of the ChecklistManager module and returns the
                    // unset code.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 2, null));
                    return xRetCode;
                }

                CSecurity checkSecurity = new CSecurity(ref moBaton);
                // Requires Authorized for the Checklist Edit permission. Any other result returns
                // without adding a message here.
                if (checkSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.Checklist,
                    (int)CEnumerator.Checklist.Edit, CEnumerator.Masters.Security.Edit,
                    moBaton.msLoginName) != CEnumerator.SecurityAccess.Authorized)
                {
                    return xRetCode;
                }

                // Every later check is scoped to this checklist id, and it is also the first token
                // of the description query in the update pass.
                chekListId = oUpdateChecklist.checklistHeader.CHECKLIST_ID.Value;
                xDataSet = new DataSet();
                CSQLManager.MakeParm(ref xDataSet, "CHECKLIST_ID", CEnumerator.DBManager.DataTypes.NUMBER, chekListId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // The checklist must already exist in CHECKLIST_MASTER; this validation only
                // covers updates, so a missing checklist is a hard failure with message 14.
                if (xDBManager.GetRowCount("CHECKLIST_MASTER", "CHECKLIST_ID", xDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 14, null));
                    return xRetCode;
                }

                /*For checklist item*/
                if (oUpdateChecklist.checklistItemDetails != null && oUpdateChecklist.checklistItemDetails.Count > 0)
                {
                    /* For existing items, check if user asked to update or remove*/
                    oChecklistItemDetailNew = new List<ChecklistItemDetail>();
                    // OPERATION_ID 2 selects the items whose stored type and trigger usage decide
                    // whether they may be removed.
                    oChecklistItemDetailNew = oUpdateChecklist.checklistItemDetails.Where(x => x.OPERATION_ID == 2).ToList();
                    if (oChecklistItemDetailNew != null && oChecklistItemDetailNew.Count > 0)
                    {
                        for (int index = 0; index < oChecklistItemDetailNew.Count; index++)
                        {
                            checkListItemId = oChecklistItemDetailNew[index].CHECKLIST_ITEM_ID.Value;

                            xDataSet = new DataSet();
                            CSQLManager.MakeParm(ref xDataSet, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.VARCHAR, checkListItemId.ToString(),
                            CEnumerator.DBManager.DBOperators.EqualTo);
                            // When GetFieldValue's return code matches NullValues.Integer, the
                            // stored ITEM_TYPE could not be read, and validation stops with
                            // message 3.
                            if ((int)xDBManager.GetFieldValue<byte>("CHECKLIST_ITEM_DETAILS", "ITEM_TYPE", ref xItemType, xDataSet) == (int)CEnumerator.NullValues.Integer)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 3, null));
                                return xRetCode;
                            }

                            // The stored byte type is widened so that it can be switched against
                            // the ItemType enum values.
                            itemType = Convert.ToInt32(xItemType);
                            switch (itemType)
                            {
                                // OP-type items are refused on this path with message 12. The
                                // extra arguments carry an action label, the value 59 and the item
                                // id.
                                case (int)CEnumerator.Checklist.ItemType.OP_Item:// remove OP
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 12, null), "Remove checklist",
                                    59, checkListItemId);
                                    xbSuccess = false;
                                    break;

                                // Any other stored type passes this check and still goes through
                                // the trigger check below.
                                default://remove parent CL
                                    break;
                            }

                            xDataSet = new DataSet();
                            CSQLManager.MakeParm(ref xDataSet, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.VARCHAR, checkListItemId.ToString(),
                           CEnumerator.DBManager.DBOperators.EqualTo);
                           // Any row in CHECKLIST_TRIGGER_DTL that references the item blocks it,
                           // with message 13. An OP item can fail both this check and the one
                           // above in the same pass.
                           if (xDBManager.GetRowCount("CHECKLIST_TRIGGER_DTL", "CHECKLIST_ITEM_ID", xDataSet) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 13, null), "Remove checklist",
                                59, checkListItemId);
                                xbSuccess = false;
                            }
                        }
                    }
                    /*Check for new Checklist item*/
                    oCheckListItemDetailAdd = new List<ChecklistItemDetail>();
                    // OPERATION_ID 0 selects new items. Each goes through three switches on the
                    // same itemType and then a check of its parent's stored type.
                    oCheckListItemDetailAdd = oUpdateChecklist.checklistItemDetails.Where(x => x.OPERATION_ID == 0).ToList();
                    if (oCheckListItemDetailAdd != null && oCheckListItemDetailAdd.Count > 0)
                    {
                        for (int index = 0; index < oCheckListItemDetailAdd.Count; index++)
                        {
                            itemType = oCheckListItemDetailAdd[index].ITEM_TYPE.Value;
                            // Only Child and Parent types may be created. Any other type gets the
                            // OP message and still falls through to the later checks.
                            switch (itemType)
                            {
                                case (int)CEnumerator.Checklist.ItemType.Child:
                                case (int)CEnumerator.Checklist.ItemType.Parent:
                                    break;
                                default:
                                    // This pattern recurs for every new-item message. A positive
                                    // SL_NO is attached along with the action label and 59 so the
                                    // caller can locate the row, and without it the bare message
                                    // is added.
                                    if (oCheckListItemDetailAdd[index].SL_NO != null && oCheckListItemDetailAdd[index].SL_NO > 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, (int)
                                         CEnumerator.Checklist.Message.OP, null), "Create checklist", 59, oCheckListItemDetailAdd[index].SL_NO.Value);
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, (int)
                                         CEnumerator.Checklist.Message.OP, null));
                                    }
                                    xbSuccess = false;
                                    break;


                            }
                            switch (itemType)
                            {
                                case (int)CEnumerator.Checklist.ItemType.Parent:

                                    // A new Parent item also needs a positive PARENT_ITEM_ID; a
                                    // missing, zero or negative value gives InvalidParent.
                                    if (oCheckListItemDetailAdd[index].PARENT_ITEM_ID == null || oCheckListItemDetailAdd[index].PARENT_ITEM_ID <= 0)
                                    {
                                        if (oCheckListItemDetailAdd[index].SL_NO != null && oCheckListItemDetailAdd[index].SL_NO > 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, (int)
                                           CEnumerator.Checklist.Message.InvalidParent, null), "Create checklist", 59, oCheckListItemDetailAdd[index].SL_NO.Value);
                                            xbSuccess = false;
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, (int)
                                         CEnumerator.Checklist.Message.InvalidParent, null));
                                            xbSuccess = false;
                                        }
                                    }
                                    xDataSet = new DataSet();
                                    // Matches existing items that have the same parent and the
                                    // same description.
                                    CSQLManager.MakeParm(ref xDataSet, "PARENT_ITEM_ID", CEnumerator.DBManager.DataTypes.VARCHAR, oCheckListItemDetailAdd[index].PARENT_ITEM_ID.ToString(),
                                    CEnumerator.DBManager.DBOperators.EqualTo);
                                    CSQLManager.MakeParm(ref xDataSet, "ITEM_DESCRIPTION", CEnumerator.DBManager.DataTypes.VARCHAR, oCheckListItemDetailAdd[index].ITEM_DESCRIPTION.ToString(),
                                   CEnumerator.DBManager.DBOperators.EqualTo);
                                    // Any match means the parent entry would be duplicated, and
                                    // IsRedundentParent is reported.
                                    if (xDBManager.GetRowCount("CHECKLIST_ITEM_DETAILS", "CHECKLIST_ID", xDataSet) > 0)
                                    {
                                        if (oCheckListItemDetailAdd[index].SL_NO != null && oCheckListItemDetailAdd[index].SL_NO > 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, (int)
                                           CEnumerator.Checklist.Message.IsRedundentParent, null), "Create checklist", 59, oCheckListItemDetailAdd[index].SL_NO.Value);
                                            xbSuccess = false;
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, (int)
                                         CEnumerator.Checklist.Message.IsRedundentParent, null));
                                            xbSuccess = false;
                                        }
                                    }
                                    break;

                                default:
                                    break;

                            }
                                 switch (itemType)
                            {
                                    case (int)CEnumerator.Checklist.ItemType.Child:
                                    // A new Child needs a positive PARENT_ITEM_ID, checked the
                                    // same way as for a Parent.
                                    if (oCheckListItemDetailAdd[index].PARENT_ITEM_ID == null || oCheckListItemDetailAdd[index].PARENT_ITEM_ID <= 0)
                                    {
                                        if (oCheckListItemDetailAdd[index].SL_NO != null && oCheckListItemDetailAdd[index].SL_NO > 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, (int)
                                           CEnumerator.Checklist.Message.InvalidParent, null), "Create checklist", 59, oCheckListItemDetailAdd[index].SL_NO.Value);
                                            xbSuccess = false;
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, (int)
                                         CEnumerator.Checklist.Message.InvalidParent, null));
                                            xbSuccess = false;
                                        }
                                    }
                                    // A checkpoint is required. Null or int.MinValue means none
                                    // was given, and that case is reported with message 42 in the
                                    // else branch.
                                    if (oCheckListItemDetailAdd[index].CHECK_POINT_ID != null && oCheckListItemDetailAdd[index].CHECK_POINT_ID != int.MinValue)
                                    {
                                        xDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref xDataSet, "CHECK_POINT_ID", CEnumerator.DBManager.DataTypes.VARCHAR, oCheckListItemDetailAdd[index].CHECK_POINT_ID.ToString(),
                                        CEnumerator.DBManager.DBOperators.EqualTo);
                                        // The checkpoint must exist in CHECK_POINT_MASTER; if it
                                        // does not, message 29 is reported in the else branch.
                                        if (xDBManager.GetRowCount("CHECK_POINT_MASTER", "CHECK_POINT_ID", xDataSet) > 0)
                                        {
                                            xDataSet = new DataSet();
                                            CSQLManager.MakeParm(ref xDataSet, "PARENT_ITEM_ID", CEnumerator.DBManager.DataTypes.VARCHAR, oCheckListItemDetailAdd[index].PARENT_ITEM_ID.ToString(),
                                            CEnumerator.DBManager.DBOperators.EqualTo);
                                            CSQLManager.MakeParm(ref xDataSet, "CHECK_POINT_ID", CEnumerator.DBManager.DataTypes.VARCHAR, oCheckListItemDetailAdd[index].CHECK_POINT_ID.ToString(),
                                            CEnumerator.DBManager.DBOperators.EqualTo);
                                            // The same checkpoint under the same parent already
                                            // present counts as a duplicate child.
                                            if (xDBManager.GetRowCount("CHECKLIST_ITEM_DETAILS", "CHECKLIST_ID", xDataSet) > 0)
                                            {
                                                if (oCheckListItemDetailAdd[index].SL_NO != null && oCheckListItemDetailAdd[index].SL_NO > 0)
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, (int)
                                                   CEnumerator.Checklist.Message.IsRedundentChild, null), "Create checklist", 59, oCheckListItemDetailAdd[index].SL_NO.Value);
                                                    xbSuccess = false;
                                                }
                                                else
                                                {
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, (int)
                                                 CEnumerator.Checklist.Message.IsRedundentChild, null));
                                                    xbSuccess = false;

                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (oCheckListItemDetailAdd[index].SL_NO != null && oCheckListItemDetailAdd[index].SL_NO > 0)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 29, null), "Create checklist",
                                                    59, oCheckListItemDetailAdd[index].SL_NO.Value);
                                                xbSuccess = false;
                                            }
                                            else
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 29, null));
                                                xbSuccess = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (oCheckListItemDetailAdd[index].SL_NO != null && oCheckListItemDetailAdd[index].SL_NO > 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 42, null), "Create checklist",
                                                59, oCheckListItemDetailAdd[index].SL_NO.Value);
                                            xbSuccess = false;
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 42, null));
                                            xbSuccess = false;
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                            // Items without a parent id skip the parent-type lookup and go
                            // straight to the next item.
                            if (oCheckListItemDetailAdd[index].PARENT_ITEM_ID == null) continue;
                            xDataSet = new DataSet();
                            CSQLManager.MakeParm(ref xDataSet, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.VARCHAR, oCheckListItemDetailAdd[index].PARENT_ITEM_ID.Value.ToString(),
                            CEnumerator.DBManager.DBOperators.EqualTo);
                            // The parent's stored ITEM_TYPE is read here; if it cannot be read,
                            // message 3 is recorded and the loop moves to the next item instead of
                            // returning.
                            if ((int)xDBManager.GetFieldValue<byte>("CHECKLIST_ITEM_DETAILS", "ITEM_TYPE", ref xItemType, xDataSet) == (int)CEnumerator.NullValues.Integer)
                            {
                                if (oCheckListItemDetailAdd[index].SL_NO != null && oCheckListItemDetailAdd[index].SL_NO > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 3, null), "Create checklist",
                                        59, oCheckListItemDetailAdd[index].SL_NO.Value);
                                    xbSuccess = false;
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 3, null));
                                    xbSuccess = false;
                                }
                                continue;
                            }
                            // itemType now holds the parent's stored type, not the new item's.
                            // Each new iteration reloads it from the request.
                            itemType = Convert.ToInt32(xItemType);
                            // A Child cannot be the parent of another item. For example, a new
                            // item whose parent is stored as Child gets message 15.
                            if (itemType == (int)CEnumerator.Checklist.ItemType.Child)
                            {
                                if (oCheckListItemDetailAdd[index].SL_NO != null && oCheckListItemDetailAdd[index].SL_NO > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 15, null), "Create checklist",
                                        59, oCheckListItemDetailAdd[index].SL_NO.Value);
                                    xbSuccess = false;
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 15, null));
                                    xbSuccess = false;
                                }
                            }
                        }
                    }

                    /*U P D A T E*/
                    oChecklistItemDetailUpdate = new List<ChecklistItemDetail>();
                    // OPERATION_ID 1 selects updates, and each one is matched against the item
                    // stored with the same CHECKLIST_ITEM_ID.
                    oChecklistItemDetailUpdate = oUpdateChecklist.checklistItemDetails.Where(x => x.OPERATION_ID == 1).ToList();
                    if (oChecklistItemDetailUpdate != null && oChecklistItemDetailUpdate.Count > 0)
                    {
                        for (int index = 0; index < oChecklistItemDetailUpdate.Count; index++)
                        {
                            checkListItemId = oChecklistItemDetailUpdate[index].CHECKLIST_ITEM_ID.Value;
                            xDataSet = new DataSet();
                            CSQLManager.MakeParm(ref xDataSet, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.VARCHAR, checkListItemId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            // The item must already exist; otherwise message 18 is added and
                            // validation stops.
                            if (xDBManager.GetRowCount("CHECKLIST_ITEM_DETAILS", "CHECKLIST_ID", xDataSet) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 18, null));
                                return xRetCode;
                            }

                            // The type comes from the request, not from the database, and decides
                            // whether the parent check below applies.
                            itemType = oChecklistItemDetailUpdate[index].ITEM_TYPE.Value;
                            if (itemType != (int)CEnumerator.Checklist.ItemType.OP_Item)
                            {

                                xDataSet = new DataSet();
                                CSQLManager.MakeParm(ref xDataSet, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.VARCHAR, checkListItemId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                                // The stored PARENT_ITEM_ID is read into chekPointId despite the
                                // variable's name, and a failed read stops validation with message
                                // 3.
                                if ((int)xDBManager.GetFieldValue<int>("CHECKLIST_ITEM_DETAILS", "PARENT_ITEM_ID", ref chekPointId, xDataSet) == (int)CEnumerator.NullValues.Integer)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 3, null));
                                    return xRetCode;
                                }

                                /*Who ever change its prent item to other if changed*/
                                if (chekPointId != oChecklistItemDetailUpdate[index].PARENT_ITEM_ID.Value)
                                {
                                    // changed to other type Not Allowed
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager,
                                        (int)CEnumerator.Checklist.Message.CantChangeParentLevel, null));
                                    xbSuccess = false;

                                }
                            }
                            // A description is only checked when one is supplied; an empty or null
                            // description skips this query.
                            if (!string.IsNullOrEmpty(oChecklistItemDetailUpdate[index].ITEM_DESCRIPTION))
                            {
                                messageDetails = new List<string>();
                                messageDetails.Add(chekListId.ToString());
                                messageDetails.Add(checkListItemId.ToString());
                                messageDetails.Add(oChecklistItemDetailUpdate[index].ITEM_DESCRIPTION);
                                // SQL template 20 receives three tokens in order: the checklist
                                // id, the item id and the new description.
                                strFunctionName = CSQLManager.GetSQL(CEnumerator.Modules.ChecklistManager, 20, messageDetails);
                                oDataSet = new DataSet();
                                oDataSet = xDBManager.GetData(strFunctionName);
                                // A missing dataset, a missing table or an empty first table is a
                                // hard failure with message 3.
                                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 3, null));
                                    return xRetCode;
                                }

                                // A first-row EXIST value equal to the string "1" means the
                                // description already exists, and message 28 is recorded.
                                if (oDataSet.Tables[0].Rows[0]["EXIST"].Equals("1"))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 28, null));
                                    xbSuccess = false;
                                }


                            }

                        }
                    }
                }
                // An update with no item details reaches here with xbSuccess still true and
                // returns BizAdded.
                if (xbSuccess) xRetCode = CEnumerator.ReturnCode.BizAdded;
            }

            catch (Exception eX)
            {
                // The exception text becomes the token of message 1. xRetCode is not changed, so
                // the method returns ZeroBased_NotSet.
                imessages = new List<string>(); imessages.Add(eX.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChecklistManager, 1, imessages));
            }

            finally
            {
                // FunctionEnd closes the diagnostics started at the top of the method on every
                // exit path.
                xDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);
                xDiagnostics = null;

                // The manager, lists and datasets are dropped on every exit path, including the
                // early returns inside the try block.
                xDBManager = null;

                oChecklistItemDetailNew = null;
                oCheckListItemDetailAdd = null;
                oChecklistItemDetailUpdate = null;
                imessages = null; messageDetails = null;
                xDataSet = null; oDataSet = null;
            }
            return xRetCode;
        }
    }
}
