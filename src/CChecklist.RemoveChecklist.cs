/*
 * Validates and performs checklist removal, and validates changes to a checklist's user-group
 * links. RemoveChecklist first calls ValidateRemoveChecklist, which checks the input, the caller's
 * permission and whether the checklist is still in use. It then sends fifteen delete statements
 * for the checklist ID to ExecuteSQL as one list. After that it reads the checklist description
 * and logs the removal. ValidateManageCheckListUserGroupLink checks permission, then checks Add
 * entries for inherited links and Delete entries for an existing item and group. Every method
 * reports problems by adding messages to moBaton.Messages and returns SystemError unless every
 * check passes; exceptions become message 1.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Radar;
using System.Data;
using System.Data.SqlClient;
using Wrench_DataContract;
using Wrench_DataContract.Checklist;
using System.Linq;
using System.Web;
using Wrench_MessageBank;
using System.Web.Services;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Checklist;
using static Wrench_Shared.CEnumerator;
using Checklist = Wrench_DataContract.Checklist.Checklist;
using static Wrench_Shared.CEnumerator.Masters;
namespace PelvaNix
{
    /// <summary>
    /// Functionality for Checklists
    /// </summary>
    public partial class CChecklist
    {
#region Remove Checklist
/// <summary>
/// Returns Success only when the checklist is not null, security is Approved and the in-use query
/// returns no rows; any other outcome leaves oRtn at SystemError.
/// </summary>
private ReturnCode ValidateRemoveChecklist(Checklist oRemoveChecklist)
{
ReturnCode oRtn = ReturnCode.SystemError;
CDiagnostics oDiag = new CDiagnostics(ref moBaton);
List<string> oMsgParams = new List<string>();
List<string> laParams = new List<string>();
string lsSQL = string.Empty;
DataSet loDataSet = null;
int lnChecklistID = -1;

try
{
oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
// Declare a CDBManager object with reference to the current baton object
CDBManager oDB = new CDBManager(ref moBaton);

if (oRemoveChecklist == null)
{
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Checklist, 2));
return oRtn;
}

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // A result other than Approved returns SystemError without adding a message here,
                // so any explanation has to come from CSecurity.
                CEnumerator.SecurityAccess sa = oSecurity.CheckSecurity<Masters.Security>(Objects.Checklist, ChecklistFunctions.REMOVE_CHECKLIST, Masters.Security.All, moBaton.msLoginName);

if (sa != CEnumerator.SecurityAccess.Approved)
{
return oRtn;
}

// Now let's check if this is used anywhere else like in Files.
lnChecklistID = (int)oRemoveChecklist.checklistHeader.CHECKLIST_ID;
laParams = new List<string>();
laParams.Add(lnChecklistID.ToString());
lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.CheckChecklistInUse, laParams);

// Declare database manager object
CDBManager TheDataBase = new CDBManager(ref moBaton);
loDataSet = new DataSet();
loDataSet = TheDataBase.GetData(lsSQL);

// Any row returned means the checklist is in use and message 17 is added; a null DataSet or one
// with no tables counts as not in use.
if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
{
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Checklist, 17));
return oRtn;
}

oRtn = ReturnCode.Success;
}
catch (Exception ex)
{
oMsgParams = new List<string>();
oMsgParams.Add(ex.Message);
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Checklist, 1, oMsgParams));
}
finally
{
// The finally block also runs on the early returns above, so the diagnostics end marker is written
// on every path.
oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
oDiag = null;
laParams = null;
oMsgParams = null;
lsSQL = string.Empty;
loDataSet = null;
}
return oRtn;
}
/// <summary>
/// Public entry point for deleting a checklist; it returns Success only once the batch of deletes
/// has executed successfully.
/// </summary>
public ReturnCode RemoveChecklist(Checklist oRemoveChecklist)
{
ReturnCode oRtn = ReturnCode.SystemError;
CDiagnostics oDiag = new CDiagnostics(ref moBaton);
CDBManager TheDataBase = null;
DataSet oDS = null;
List<string> laMsgParams = null;
List<string> laParams = null;
List<string> laSQLs = null;
string lsSQL = string.Empty;
string lsChecklistName = string.Empty;

try
{
oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
TheDataBase = new CDBManager(ref moBaton);
CTools loTools = new CTools(ref moBaton);

if (oRemoveChecklist == null)
{
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Checklist, 2));
return oRtn;
}

// Perform all the necessary validations
if (ValidateRemoveChecklist(oRemoveChecklist) == ReturnCode.SystemError)
{
return oRtn;
}

laParams = new List<string>();
laSQLs = new List<string>();

// All fifteen statements share this one parameter, the checklist ID, and are collected in this
// order so ExecuteSQL receives them as a single ordered list.
laParams.Add(oRemoveChecklist.checklistHeader.CHECKLIST_ID.ToString());

laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistItemDetails, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistItemLink, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistItem, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistDependentItems, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistHistory, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistActionMail, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistActionTask, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistActionBilling, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistActionRevenueRecognition, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistActionInvoiceRule, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistActionRule, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteCheckListDepartmentLink, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteUserDepartment, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteChecklistUserGroupLink, laParams));
laSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.DeleteFileInfo, laParams));


if (laSQLs.Count > 0)
{
// If ExecuteSQL does not return Success, no message is added here and oRtn stays SystemError.
if (TheDataBase.ExecuteSQL(laSQLs) == ReturnCode.Success)
{
// Success is set before the description lookup. If that lookup finds nothing, OperationFailed is
// added and the log entry is skipped, but the method still returns Success.
oRtn = ReturnCode.Success;

laParams = new List<string>();
laParams.Add(oRemoveChecklist.checklistHeader.CHECKLIST_ID.Value.ToString());
// The description query runs after the deletes have executed, and its result is read by the
// ITEM_DESCRIPTION column below.
lsSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Checklist, CFileConstants.ChecklistSQL.GetChecklistDescription, laParams), "ITEM_DESCRIPTION");
oDS = new DataSet();
oDS = TheDataBase.GetData(lsSQL);

if (oDS == null || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
{
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Checklist, (int)CEnumerator.ChecklistMessage.OperationFailed));
return oRtn;
}
lsChecklistName = oDS.Tables[0].Rows[0]["ITEM_DESCRIPTION"].ToString();


// The log text embeds the description; for a checklist described as Audit it reads "Checklist
// Audit has been removed".
LogOperation(CEnumerator.Checklist.Operations.RemoveChecklist, oRemoveChecklist.checklistHeader.CHECKLIST_ID.Value,
"Checklist " + lsChecklistName + " has been removed", -1,-1);

}
}
}
catch (Exception ex)
{
// Any exception, including one thrown after the deletes, is reported as message 1 and returns
// whatever oRtn held when it was thrown.
laMsgParams = new List<string>();
laMsgParams.Add(ex.Message);
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Checklist, 1, laMsgParams));
}
finally
{
oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
oDiag = null;
TheDataBase = null;
laMsgParams = null;
laParams = null;
laSQLs = null;
}
return oRtn;
}

#endregion Remove Checklist

#region Manage Check list User Groups


/// <summary>
/// Most failures clear lbValidate and keep checking, so one call can add several messages; only a
/// failed field read returns at once.
/// </summary>
private ReturnCode ValidateManageCheckListUserGroupLink(ChecklistUserGroup oCheckListUserGroup)
{
ReturnCode oRtn = ReturnCode.SystemError;
CDiagnostics oDiag = new CDiagnostics(ref moBaton);
CDBManager oDB = null;
List<ChecklistUserGroupHeader> oUserGroupLists = null;
List<ChecklistUserGroupHeader> oCheckListUserGroupLists = null;
List<string> oMsgParams = null;
List<string> oParams = new List<string>();
string lsSQL = string.Empty;
DataSet oDataSet = null;
int lnInheritedFromItemId = -1;
int lnChecklistItemId = -1;
bool lbValidate = true;

try
{
oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
// Declare a CDBManager object with reference to the current baton object
oDB = new CDBManager(ref moBaton);

if (oCheckListUserGroup == null)
{
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Checklist, 2));
return oRtn;
}

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Permission is checked against ADD_USER_GROUP_LINK with ReadOnly. A denial adds
                // no message here; it only clears lbValidate, and the entry checks still run.
                CEnumerator.SecurityAccess sa = oSecurity.CheckSecurity<Masters.Security>(Objects.Checklist, ChecklistFunctions.ADD_USER_GROUP_LINK, Masters.Security.ReadOnly, moBaton.msLoginName);

if (sa != CEnumerator.SecurityAccess.Approved)
{
lbValidate = false;
}

// With an empty checklistUserGroups, only the security result decides the outcome; a null list
// throws and is reported as message 1.
if (oCheckListUserGroup != null && oCheckListUserGroup.checklistUserGroups.Count > 0)
{
oUserGroupLists = new List<ChecklistUserGroupHeader>();
oUserGroupLists = oCheckListUserGroup.checklistUserGroups.Where(x => x.OPERATION_ID == (int)CEnumerator.Operations.Add).ToList();

if (oUserGroupLists != null && oUserGroupLists.Count > 0)
{
for (int lnIndex = 0; lnIndex < oUserGroupLists.Count; lnIndex++)
{
// For each Add entry, reads INHERITED_FROM_ITEM_ID from the CHECKLIST_USER_GROUP_LINK row that
// matches both the item ID and the group code.
lnChecklistItemId = (int)oUserGroupLists[lnIndex].CHECKLIST_ITEM_ID;
oDataSet = new DataSet();
CSQLManager.MakeParm(ref oDataSet, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.Number, lnChecklistItemId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
CSQLManager.MakeParm(ref oDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Number, oUserGroupLists[lnIndex].GROUP_CODE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
if (oDB.GetFieldValue<int>("CHECKLIST_USER_GROUP_LINK", "INHERITED_FROM_ITEM_ID", ref lnInheritedFromItemId, oDataSet) == ReturnCode.SystemError)
{
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Checklist, (int)CEnumerator.ChecklistMessage.OperationFailed));
return oRtn;
}

// A link whose inherited-from ID differs from its own item ID is inherited and cannot be managed
// here; for example, item 42 with INHERITED_FROM_ITEM_ID 17 is rejected.
if (lnInheritedFromItemId != lnChecklistItemId)
{
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Checklist, (int)CEnumerator.ChecklistMessage.CannotManageInheritedGroupCodes));
lbValidate = false;
}
}
}

oCheckListUserGroupLists = new List<ChecklistUserGroupHeader>();
// Delete entries are checked separately. Entries whose OPERATION_ID is neither Add nor Delete are
// not validated at all.
oCheckListUserGroupLists = oCheckListUserGroup.checklistUserGroups.Where(x => x.OPERATION_ID == (int)CEnumerator.Operations.Delete).ToList();

if (oCheckListUserGroupLists != null && oCheckListUserGroupLists.Count > 0)
{
for (int lnIndex = 0; lnIndex < oCheckListUserGroupLists.Count; lnIndex++)
{
// Each lookup builds a new parameter DataSet, so it carries only its own filter: item ID here and
// group code below.
oDataSet = new DataSet();
CSQLManager.MakeParm(ref oDataSet, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.Number, oCheckListUserGroupLists[lnIndex].CHECKLIST_ITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

// The item must have at least one CHECKLIST_ITEM_DETAILS row, otherwise message 18 is added.
if(oDB.GetRowCount("CHECKLIST_ITEM_DETAILS", "CHECKLIST_ITEM_ID", oDataSet) < 1)
{
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Checklist, 18));
lbValidate = false;
}

oDataSet = new DataSet();
CSQLManager.MakeParm(ref oDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Number, oCheckListUserGroupLists[lnIndex].GROUP_CODE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

// The group code must exist in USER_GROUP_MSTR; this message comes from the user-groups module,
// not the checklist module.
if (oDB.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", oDataSet) < 1)
{
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_User_Groups, 32));
lbValidate = false;
}
}
}
}

// Success requires that neither the security check nor any entry check cleared lbValidate.
if(lbValidate)
{
oRtn = ReturnCode.Success;
}
}
catch (Exception ex)
{
oMsgParams = new List<string>();
oMsgParams.Add(ex.Message);
moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Checklist, 1, oMsgParams));
}
finally
{
oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
oDiag = null;
oDB = null;
oUserGroupLists = null;
oCheckListUserGroupLists = null;
oMsgParams = null;
        oParams = null;
        lsSQL = string.Empty;
oDataSet = null;
}
return oRtn;
}
#endregion
}
}
