/*
 * Holds change-management checks and lookups that share the CBaton given to the constructor, whose
 * methods pass moBaton to their diagnostics and database helpers and record messages in
 * moBaton.Messages. GetCRWorkspaceCount builds one count query for a login name, with an optional
 * filter and field list, and returns its result under CHANGE_REQUEST_WORK_SPACE_COUNT.
 * CanUserDoThisOperation decides from user and change-request rows whether an update is allowed,
 * and the two status methods read a single STATUS column and cast it to an enum. Only
 * GetCRWorkspaceCount catches exceptions, while the others let them reach the caller after their
 * finally blocks close the diagnosis.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
  public partial class CChangeManagement
  {

    public CEnumerator.ReturnCode GetCRWorkspaceCount(
      DataRequest oDataRequest,
      ref DataResponse oDataResponse)
    {
      // Stays GSqlError on every path except full success at the end, including both early returns
      // and the catch.
      CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.GSqlError;
      CDiagnostics trigger = new CDiagnostics(ref this.moBaton);
      CDBManager cdbManager = (CDBManager) null;
      List<string> actionMessageParameters = (List<string>) null;
      List<string> sqlList = (List<string>) null;
      List<string> sqlParameters = (List<string>) null;
      string sLoginName = string.Empty;
      string sFieldList = string.Empty;
      string sFilter = string.Empty;
      bool flag = true;
      CUtility cutility = new CUtility(ref this.moBaton);
      Dictionary<string, string> dictionary = (Dictionary<string, string>) null;
      try
      {
        trigger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
        // A missing request or property list records message 2 as an error, sets ProcessStatus to
        // -1 and returns before any query runs.
        if (oDataRequest == null || oDataRequest.objectProperties == null)
        {
          this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeManagement, 2, (List<string>) null), "", -1, -1, "", 1, new int?(), CEnumerator.MessageType.Error, new int?());
          this.moBaton.Messages.ProcessStatus = -1;
          return returnCode;
        }
        // Names are matched without regard to case and only string values are taken, so a later
        // entry with the same name overwrites an earlier one.
        for (int index = 0; index < oDataRequest.objectProperties.Count; ++index)
        {
          if (oDataRequest.objectProperties[index].PROPERTY is string && ((string) oDataRequest.objectProperties[index].PROPERTY).ToUpper() == "LOGIN_NAME" && oDataRequest.objectProperties[index].PROPERTY_VALUE is string)
            sLoginName = (string) oDataRequest.objectProperties[index].PROPERTY_VALUE;
          if (oDataRequest.objectProperties[index].PROPERTY is string && ((string) oDataRequest.objectProperties[index].PROPERTY).ToUpper() == "FIELD_LIST" && oDataRequest.objectProperties[index].PROPERTY_VALUE is string)
            sFieldList = (string) oDataRequest.objectProperties[index].PROPERTY_VALUE;
        }
        // A non-empty condition from the criteria is wrapped as " AND ( ... )" so it can follow
        // the base query.
        if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
        {
          sFilter = cutility.MakeFilterCondition(oDataRequest.filterCriteria);
          if (sFilter.Length > 0)
            sFilter = " AND " + "( " + sFilter + " )";
        }
        bool bGetDataFlag = flag;
        // A login name is required because it is the only parameter of the base query, and an
        // empty value fails the same way as a missing request.
        if (sLoginName == null || string.IsNullOrEmpty(sLoginName) || sLoginName.Length == 0)
        {
          this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeManagement, 2, (List<string>) null), "", -1, -1, "", 1, new int?(), CEnumerator.MessageType.Error, new int?());
          this.moBaton.Messages.ProcessStatus = -1;
          return returnCode;
        }
        // An empty or blank field list falls back to all seven count columns.
        if (sFieldList == null || string.IsNullOrEmpty(sFieldList) || sFieldList.ToString().Trim().Length == 0)
          sFieldList = "TOTAL_CHANGE_REQUEST_COUNT,UNREAD_COUNT,DUE_ON_TODAY,OVER_DUE_CHANGE_REQUEST,ACTIONS_COUNT,INFORMATION_COUNT,FORWARD_COUNT";
        // The filter built above always begins with AND after trimming, so any filter gets a
        // leading WHERE 1=1. For example, " AND ( X = 1 )" becomes "WHERE 1=1  AND ( X = 1 )",
        // which is then appended after a space to the base query text.
        if (sFilter != null && !string.IsNullOrEmpty(sFilter) && (sFilter.ToString().Trim().Length >= 3 && sFilter.ToString().Trim().Substring(0, 3).ToUpper() == "AND"))
          sFilter = "WHERE 1=1 " + sFilter;
        sqlList = new List<string>();
        sqlParameters = new List<string>();
        sqlParameters.Add(sLoginName);
        // Query 382 of the WorkSpace module is filled with the login name and the filter is
        // appended. The whole text is then passed with the field list to CSQLManager.FilterFields.
        sqlList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkSpace, 382, sqlParameters) + " " + sFilter, sFieldList));
        cdbManager = new CDBManager(ref this.moBaton);
        dictionary = new Dictionary<string, string>();
        // The dictionary key becomes the name of the result in oDataResponse.DataList.
        dictionary.Add("CHANGE_REQUEST_WORK_SPACE_COUNT", sqlList[0]);
        oDataResponse.DataList = cdbManager.GetData(dictionary, bGetDataFlag).DataList;
        this.moBaton.Messages.ProcessStatus = 1;
        returnCode = CEnumerator.ReturnCode.GSuccess;
      }
      catch (Exception ex)
      {
        // The exception is recorded as message 1 with its text as the only parameter and is not
        // rethrown, so the return code stays GSqlError.
        actionMessageParameters = new List<string>();
        actionMessageParameters.Add(ex.Message);
        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeManagement, 1, actionMessageParameters), "", -1, -1, "", 1, new int?(), CEnumerator.MessageType.Error, new int?());
      }
      finally
      {
        trigger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
        trigger = (CDiagnostics) null;
        cdbManager = (CDBManager) null;
        sqlList = (List<string>) null;
        actionMessageParameters = (List<string>) null;
        sqlParameters = (List<string>) null;
      }
      return returnCode;
    }

    /// <summary>
    /// Returns true for the ADMIN or SYSTEM login of iUserID, or for an Update that passes the
    /// checks below. User rows are read by iUserID, while creator, approver and canceller are
    /// compared with moBaton.iUserId. Failed lookups throw NucleusException, which is not caught
    /// here.
    /// </summary>
    private bool CanUserDoThisOperation(
      int iCrID,
      int iUserID,
      CEnumerator.ChangeProposal.Operations eOperation)
    {
      CDiagnostics trigger = new CDiagnostics(ref this.moBaton);
      CDBManager cdbManager = new CDBManager(ref this.moBaton);
      DataSet dataSetCR = (DataSet) null;
      DataSet dataSetParams = (DataSet) null;
      DataSet dataSetAccess = (DataSet) null;
      List<string> list = (List<string>) null;
      bool flag = false;
      string sSQL = string.Empty;
      string sLoginName = string.Empty;
      int iStatus = -1;
      int iCreatedBy = -1;
      int iCreatedByOriginId = -1;
      int iUserOriginId = -1;
      int iApprovedBy = -1;
      int iCancelledBy = -1;
      try
      {
        trigger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
        dataSetParams = new DataSet();
        CSQLManager.MakeParm(ref dataSetParams, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, iUserID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        // The login name of iUserID is needed both for the ADMIN and SYSTEM check and as a
        // parameter of the access query further on.
        if (cdbManager.GetFieldValue<string>("USER_MSTR", "LOGIN_NAME", ref sLoginName, dataSetParams) != CEnumerator.ReturnCode.GSuccess)
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.UserManagement, 406, (List<string>) null));
        // The ADMIN and SYSTEM logins, in any letter case, get true without the change request
        // being read.
        if (sLoginName.ToUpper().Equals("ADMIN") || sLoginName.ToUpper().Equals("SYSTEM"))
        {
          flag = true;
          return flag;
        }
        list = new List<string>();
        list.Add(iCrID.ToString());
        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.ChangeManagement, 20, list);
        dataSetCR = cdbManager.GetData(sSQL, false);
        // A change request that query 20 does not return throws an error instead of refusing.
        if (dataSetCR == null || dataSetCR.Tables.Count < 1 || dataSetCR.Tables[0].Rows.Count < 1)
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.General, 2, (List<string>) null));
        // int.TryParse sets its output to 0 when a column is empty or not a number, so an empty
        // APPROVED_BY reads as 0, not -1.
        int.TryParse(dataSetCR.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
        int.TryParse(dataSetCR.Tables[0].Rows[0]["CREATED_BY"].ToString(), out iCreatedBy);
        int.TryParse(dataSetCR.Tables[0].Rows[0]["APPROVED_BY"].ToString(), out iApprovedBy);
        int.TryParse(dataSetCR.Tables[0].Rows[0]["CANCELLED_BY"].ToString(), out iCancelledBy);
        int.TryParse(dataSetCR.Tables[0].Rows[0]["CREATED_BY_ORIGIN_ID"].ToString(), out iCreatedByOriginId);
        dataSetParams = new DataSet();
        CSQLManager.MakeParm(ref dataSetParams, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, iUserID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        // The user's ORIGIN_ID lets a user match the change request through CREATED_BY_ORIGIN_ID
        // even when another user created it.
        if (cdbManager.GetFieldValue<int>("USER_MSTR", "ORIGIN_ID", ref iUserOriginId, dataSetParams) != CEnumerator.ReturnCode.GSuccess)
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.UserManagement, 406, (List<string>) null));
        // Only Update is checked, so any other operation falls through and returns false without a
        // message.
        if (eOperation == CEnumerator.ChangeProposal.Operations.Update)
        {
          // Being the creator, approver or canceller of the request, or sharing the creator's
          // origin, allows the update without running the access query.
          if (iCreatedBy == this.moBaton.iUserId || iApprovedBy == this.moBaton.iUserId || (iCancelledBy == this.moBaton.iUserId || iCreatedByOriginId == iUserOriginId))
          {
            flag = true;
            return flag;
          }
          list = new List<string>();
          list.Add(iCrID.ToString());
          list.Add(CSQLManager.GetObjectTypeCode(CEnumerator.Objects.ChangeRequest, CEnumerator.Modules.Workflow));
          list.Add(sLoginName);
          // Query 54 looks for access rows by change-request id, the workflow object type code for
          // change requests and the login name, and any returned row allows the update.
          dataSetAccess = cdbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ChangeManagement, 54, list), false);
          // A result with no table throws message 89 of the Workflow module, while an empty table
          // leads to a refusal.
          if (dataSetAccess == null || dataSetAccess.Tables.Count == 0)
            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 89, (List<string>) null));
          if (dataSetAccess.Tables[0].Rows.Count > 0)
          {
            flag = true;
            return flag;
          }
          // A refusal is recorded as message 115 and returns false.
          this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ChangeManagement, 115, (List<string>) null), "", -1, -1, "", 1, new int?(), CEnumerator.MessageType.Error, new int?());
          return flag;
        }
      }
      finally
      {
        trigger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
        trigger = (CDiagnostics) null;
        dataSetParams = (DataSet) null;
        cdbManager = (CDBManager) null;
        list = (List<string>) null;
        dataSetCR = (DataSet) null;
      }
      return flag;
    }

    /// <summary>
    /// Stores the caller's baton, through which the class's methods record messages and read the
    /// current user.
    /// </summary>
    public CChangeManagement(ref CBaton roBaton)
    {
      this.moBaton = roBaton;
    }

    /// <summary>
    /// Reads STATUS from CR_MST for the given id and casts the number to the change-proposal status
    /// enum. A non-positive id, a failed read and a result left at -1 each throw NucleusException
    /// to the caller.
    /// </summary>
    public CEnumerator.ChangeProposal.Status GetStatus_CR(int iCRId)
    {
      CDiagnostics trigger = new CDiagnostics(ref this.moBaton);
      CDBManager cdbManager = new CDBManager(ref this.moBaton);
      CEnumerator.ChangeProposal.Status status = CEnumerator.ChangeProposal.Status.Proposed;
      DataSet dataSet = (DataSet) null;
      int result = -1;
      try
      {
        trigger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
        if (iCRId <= 0)
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ChangeManagement, 2, (List<string>) null));
        dataSet = new DataSet();
        CSQLManager.MakeParm(ref dataSet, "CR_ID", CEnumerator.DBManager.DataTypes.Integer, iCRId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        if (cdbManager.GetFieldValue<int>("CR_MST", "STATUS", ref result, dataSet) != CEnumerator.ReturnCode.GSuccess)
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ChangeManagement, 57, (List<string>) null));
        if (result == -1)
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ChangeManagement, 11, (List<string>) null));
        status = (CEnumerator.ChangeProposal.Status) result;
      }
      finally
      {
        trigger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
        dataSet = (DataSet) null;
        cdbManager = (CDBManager) null;
        trigger = (CDiagnostics) null;
      }
      return status;
    }

    /// <summary>
    /// Reads STATUS from DCN_MST by DCN_ID in the same way and casts it to the change-note status
    /// enum, throwing message 58 when the read fails.
    /// </summary>
    public CEnumerator.ChangeNote.Status GetStatus_CN(int iCNId)
    {
      CDiagnostics trigger = new CDiagnostics(ref this.moBaton);
      CDBManager cdbManager = new CDBManager(ref this.moBaton);
      CEnumerator.ChangeNote.Status status = CEnumerator.ChangeNote.Status.Proposed;
      DataSet dataSet = (DataSet) null;
      int result = -1;
      try
      {
        trigger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
        if (iCNId <= 0)
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ChangeManagement, 2, (List<string>) null));
        dataSet = new DataSet();
        CSQLManager.MakeParm(ref dataSet, "DCN_ID", CEnumerator.DBManager.DataTypes.Integer, iCNId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        if (cdbManager.GetFieldValue<int>("DCN_MST", "STATUS", ref result, dataSet) != CEnumerator.ReturnCode.GSuccess)
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ChangeManagement, 58, (List<string>) null));
        if (result == -1)
          throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ChangeManagement, 11, (List<string>) null));
        status = (CEnumerator.ChangeNote.Status) result;
      }
      finally
      {
        trigger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
        dataSet = (DataSet) null;
        cdbManager = (CDBManager) null;
        trigger = (CDiagnostics) null;
      }
      return status;
    }
  }
}
