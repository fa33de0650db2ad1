/*
 * Builds the list of bill-of-quantity revisions for one BOQ and returns it as a DataResponse. The
 * request's properties either give the BOQ id directly or let it be looked up from a revision id
 * or an order specialisation id. The resolved id must pass a view-permission check before any SQL
 * is built. Caller filter criteria and an optional revision id are appended as extra AND
 * conditions to a stored statement, which the database manager runs. Failures are reported through
 * the shared baton's message list rather than thrown to the caller.
 */
using System;
using System.Collections.Generic;

using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
 public partial class CBillOfQuantity
 {
  public DataResponse GetBOQRevisionList(DataRequest oDataRequest)
  {
   CDiagnostics oDGN = new CDiagnostics(ref moBaton);
   CDBManager oDBM = null;
   CUtility oUtility = null;
   DataResponse oReply = null;
   System.Data.DataSet oDataSet;
   List<string> poSubs = null, poParms = null;
   Dictionary<string, string> oBypassSQLParms = null;
   string sFilterConditions = string.Empty;

   int iSpecID = -1;
   int iBOQRevID = -1, iBOQID = -1;

   try
   {
    oDGN.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
    oDBM = new CDBManager(ref moBaton);
    oReply = new DataResponse();
    if (oDataRequest == null)
    {
     moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOQ, 2));
     // Only this null-request path sets FAILURE; the other early returns leave ProcessStatus as it
     // was.
     moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.FAILURE;
     return oReply;
    }
    // Property names match regardless of case. Values are taken only when boxed as Int32 or Int64,
    // so a string "5" leaves the id at -1. A later duplicate property overwrites an earlier one.
    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
    {
     if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "BOQ_ID")
     {
      if (oDataRequest.objectProperties[i].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[i].PROPERTY_VALUE is Int32)
       iBOQID = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
     }
     if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "ORDER_SPECIALISATION_ID")
     {
      if (oDataRequest.objectProperties[i].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[i].PROPERTY_VALUE is Int32)
       iSpecID = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
     }
     if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper() == "BOQ_REV_ID")
     {
      if (oDataRequest.objectProperties[i].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[i].PROPERTY_VALUE is Int32)
       iBOQRevID = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
     }
    }
    // When BOQ_ID is missing, a revision id is used before a specialisation id. An explicit BOQ_ID
    // skips both lookups. Example: BOQ_REV_ID=12 with no BOQ_ID reads BOQ_ID from BOQ_HDR_REV
    // using revision 12.
    if (iBOQRevID > 0 && iBOQID < 1)
    {
     oDataSet = new System.Data.DataSet();
     CSQLManager.MakeParm(ref oDataSet, "BOQ_REV_ID", CEnumerator.DBManager.DataTypes.INTEGER, iBOQRevID.ToString());
     if (oDBM.GetFieldValue("BOQ_HDR_REV", "BOQ_ID", ref iBOQID, oDataSet) != CEnumerator.ReturnCode.OK)
     {
      moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOQREVISION, 4));
      return oReply;
     }
    }
    else if (iSpecID > 0 && iBOQID < 1)
    {
     oDataSet = new System.Data.DataSet();
     CSQLManager.MakeParm(ref oDataSet, "ORDER_SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.INTEGER, iSpecID.ToString());
     if (oDBM.GetFieldValue("BOQ_HDR", "BOQ_ID", ref iBOQID, oDataSet) != CEnumerator.ReturnCode.OK)
     {
      moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOQREVISION, 4));
      return oReply;
     }
    }
    // Also catches the case where no usable id was supplied at all, or where a lookup returned OK
    // but left the id unset.
    if (iBOQID < 1)
    { 
     moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOQREVISION, 4));
     return oReply;
    }
    CSecurity oSecurity = new CSecurity(ref moBaton);
    // A denied check returns the empty reply without adding a message here.
    if (oSecurity.CheckSecurity(CEnumerator.Objects.BOQREVISION, iBOQID, CEnumerator.BillOfQuantity.Security.View, moBaton.msLoginName) != CEnumerator.SecurityAccess.OK)
    {
     return oReply;
    }
    oUtility = new CUtility(ref moBaton);
    if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
    {
     sFilterConditions = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
     if (sFilterConditions.Length > 0)
      sFilterConditions = " AND " + "( " + sFilterConditions + " )";
    }
    // Appended after the caller's filter, so the result narrows to that single revision. The
    // condition uses the BHR alias of the stored statement.
    if (iBOQRevID > 0 )
    {
     sFilterConditions = sFilterConditions + " AND " + "(BHR.BOQ_REV_ID = " + iBOQRevID + ")";
    }
    oBypassSQLParms = new Dictionary<string, string>();
    poParms = new List<string>();
    // Order matters: the BOQ id comes first, then the filter text (empty if none), both
    // substituted into BOQREVISION statement 10.
    poParms.Add(iBOQID.ToString());
    if(sFilterConditions.Length > 0)
     poParms.Add(sFilterConditions);
    else
     poParms.Add(string.Empty);
    oBypassSQLParms.Add("BOQ_REV_LIST", CSQLManager.GetSQL(CEnumerator.Modules.BOQREVISION, 10, poParms));

    // The reply is replaced by GetData's result. Status becomes OK only once that call returns.
    oReply = oDBM.GetData(oBypassSQLParms);

    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.OK;

   }
   catch (Exception oEXP)
   {
    // The exception text becomes a substitution in message 1. oReply is returned as it stood,
    // which is null if the failure came before it was created.
    poSubs = new List<string>();
    poSubs.Add(oEXP.Message);
    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BOQREVISION, 1, poSubs));
   }
   finally
   {
    // The exit diagnostic runs on every path, including the early returns.
    oDGN.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
    oDGN = null;
    oDBM = null;
    poSubs = null;
    poParms = null;
    oBypassSQLParms = null;
    oUtility = null;
   }
   return oReply;
  }
 }
}
