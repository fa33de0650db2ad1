/*
 * Updates a stored NCR group and checks whether a group may be removed, through two members of the
 * partial CDefectManagement class that share the moBaton context for messages, user id, client
 * time zone and login name. UpdateNCRGroup validates the request and reads the group's stored
 * order id, NCR type and name. It then builds a list of SQL statements: one header update, then
 * inserts and deletes for the resolve, notification and closure user lists, chosen by each entry's
 * OPERATION_ID. The list runs in a single ExecuteSQL call only once it is complete, and a project
 * log entry follows for Quality and Safety groups. ValidateRemoveNCRGroup looks up the group's NCR
 * type and asks the security manager for the matching delete right.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Policy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
  public partial class CDefectManagement
  {
    #region UpdateNCRGroup


    /// <summary>
    /// Public method to update NCR Group
    /// </summary>
    /// <param name="oUpdateNCRGroup"></param>
    /// <returns> Returns the Return Code as 1 for Success and -1 for Failure</returns>    
    public CEnumerator.ReturnCode UpdateNCRGroup(NCRGroup oUpdateNCRGroup)
    {
      // The initial value is also the failure result: every path that does not reach the Success
      // assignment returns SQLNoRowsFound. That includes a null request, rejected validation, a
      // missing group, a failed execution and a caught exception.
      CEnumerator.ReturnCode oRet = CEnumerator.ReturnCode.SQLNoRowsFound;
      // Entry and exit diagnostics are paired; the finally block logs the exit even on the early
      // returns inside the try.
      CDiagnostics oDiag = new CDiagnostics(ref moBaton);
      CDBManager oDBMgr = null;

      List<string> oParams = null;
      List<string> oLocalParams = null;      
      CTools oTools = null;
      int nGroupId = -1;
      DataSet oDataSet = null;
      string sSetStatement = String.Empty;
      List<NCRGroupResolveUser> oNCRResolveUsers = null;
      List<NCRGroupResolveUser> oNCRResolveUsersToBeRemoved = null;
      List<NCRGroupNotificationUser> oNCRNotificationUsers = null;
      List<NCRGroupNotificationUser> oNCRNotificationUsersToBeRemoved = null;
      List<NCRGroupClosureUser> oNCRClosureUsers = null;
      List<NCRGroupClosureUser> oNCRClosureUsersToBeRemoved = null;
      DataSet oType = new DataSet();
      int OrderId = -1;
      int NCRTypeId = -1;
      DataSet oResult = new DataSet();
      string sSql = string.Empty;
      List<SQL> oSql= null;
      string oGroupName = string.Empty;

      try
      {
        // initialize diagnostics
        oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);



        // initialize our managers
        oDBMgr = new CDBManager(ref moBaton);
        oTools = new CTools(ref moBaton);

        // A null request posts message 2 and returns before any database access.
        if (oUpdateNCRGroup == null)
        {
          // throw an error
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, 2));
          return oRet;
        }

        // Validation signals rejection with FAIL, and it has already posted its own
        // message, so this method just returns.
        if (ValidateUpdateNCRGroup(oUpdateNCRGroup) == CEnumerator.ReturnCode.FAIL)//validation end..
        {
          // no need to throw an error since it is taken care of by the security manager
          return oRet;
        }


        // SQL 61 takes the group id as its only parameter and reads the stored group row that
        // supplies the order, type and name used for logging.
        oLocalParams = new List<string>();
        oLocalParams.Add(oUpdateNCRGroup.nCRGroupHeader.NCR_GROUP_ID.ToString());
        sSql = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMANAGEMENT, 61);
        oSql = new List<SQL>();
        oSql.Add(new SQL() { Query = sSql, Parameter = oLocalParams });
        oResult = new DataSet();
        oResult = oDBMgr.GetData(oSql);

        // When no row comes back, the group is treated as missing: message 3 is posted and nothing
        // is written.
        if (oResult == null || oResult.Tables.Count < 1 || oResult.Tables[0].Rows.Count < 1)
        {
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, 3));
          return oRet;
        }

        // A stored value that does not parse as an int, such as a database null, becomes 0, so
        // neither the log order nor the type match fails with an exception.
        OrderId = int.TryParse(oResult.Tables[0].Rows[0]["ORDER_ID"].ToString(), out OrderId) ? OrderId : 0;
        NCRTypeId = int.TryParse(oResult.Tables[0].Rows[0]["NCR_TYPE_ID"].ToString(), out NCRTypeId) ? NCRTypeId : 0;
        // The name is read before the update runs, so the log text carries the stored name. For
        // example, renaming group A to B logs "Group 'A' has been Updated."
        oGroupName =  oResult.Tables[0].Rows[0]["GROUP_NAME"].ToString();

        oParams = new List<string>();

        // get our inputs
        nGroupId = oUpdateNCRGroup.nCRGroupHeader.NCR_GROUP_ID.Value;

        //updating only required values thru dataset..instead of updating all the Group properties
        oDataSet = new DataSet();

        // GROUP_NAME is always written, while each optional header field is added only when it has
        // a value, so a null field leaves the stored column unchanged.
        CSQLManager.MakeParm(ref oDataSet, "GROUP_NAME", CEnumerator.DBManager.DataTypes.STRING, oUpdateNCRGroup.nCRGroupHeader.GROUP_NAME.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);        
        if (oUpdateNCRGroup.nCRGroupHeader.ORD_AREA_ID.HasValue)
          CSQLManager.MakeParm(ref oDataSet, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.INT, oUpdateNCRGroup.nCRGroupHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);
        if (oUpdateNCRGroup.nCRGroupHeader.ORIGIN_ID.HasValue)
          CSQLManager.MakeParm(ref oDataSet, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, oUpdateNCRGroup.nCRGroupHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);                
        if (oUpdateNCRGroup.nCRGroupHeader.APPROVER.HasValue)
          CSQLManager.MakeParm(ref oDataSet, "APPROVER", CEnumerator.DBManager.DataTypes.INT, oUpdateNCRGroup.nCRGroupHeader.APPROVER.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);
        if (oUpdateNCRGroup.nCRGroupHeader.SPECIALISATION_ID.HasValue)
          CSQLManager.MakeParm(ref oDataSet, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.INT, oUpdateNCRGroup.nCRGroupHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);        
        if (oUpdateNCRGroup.nCRGroupHeader.VENDOR_ID.HasValue)
          CSQLManager.MakeParm(ref oDataSet, "VENDOR_ID", CEnumerator.DBManager.DataTypes.INT, oUpdateNCRGroup.nCRGroupHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);
        // The audit columns are set on every update: the editor comes from the moBaton user id and
        // the time from GetDate at minute accuracy.
        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.INT, this.moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);
        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME,
                             oTools.GetDate(CEnumerator.TimeAccuracy.Minute), CEnumerator.DBManager.DBOperators.AssignEqualTo);

        // The SET text is built from the collected columns and the client time zone; SQL 1004
        // takes it as its first argument and the group id as its second.
        sSetStatement = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, oDataSet);

        oLocalParams = new List<string>();
        oLocalParams.Add(sSetStatement);
        oLocalParams.Add(nGroupId.ToString());

        // The header update is the first statement queued, ahead of any membership changes.
        oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMANAGEMENT, 1004, oLocalParams));

        // For Adding New User to Resolve Users
        if (oUpdateNCRGroup.nCRGroupResolveUsers != null && oUpdateNCRGroup.nCRGroupResolveUsers.Count > 0)
        {
          // Only entries marked Added are inserted, through SQL 2028 with the group id and user
          // id; entries with any other OPERATION_ID are ignored here.
          oNCRResolveUsers = oUpdateNCRGroup.nCRGroupResolveUsers
                   .Where(x => x.OPERATION_ID == (int)CEnumerator.DataModel.Operation.Added).ToList();
          if (oNCRResolveUsers != null && oNCRResolveUsers.Count > 0)
          {
            
            for (int i = 0; i < oNCRResolveUsers.Count(); i++)
            {
              oLocalParams = new List<string>();
              oLocalParams.Add(nGroupId.ToString());
              // A null USER_ID throws here and lands in the catch, so none of the statements
              // collected so far are executed.
              oLocalParams.Add(oNCRResolveUsers[i].USER_ID.Value.ToString());
              oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMANAGEMENT, 2028, oLocalParams));
            }
          }

          // Entries marked Removed each become a delete keyed on the group id and user id in
          // NCR_GROUP_RESOLVE_USERS.
          oNCRResolveUsersToBeRemoved = oUpdateNCRGroup.nCRGroupResolveUsers
                   .Where(x => x.OPERATION_ID == (int)CEnumerator.DataModel.Operation.Removed).ToList();
          if (oNCRResolveUsersToBeRemoved != null && oNCRResolveUsersToBeRemoved.Count > 0)
          {
            for (int i = 0; i < oNCRResolveUsersToBeRemoved.Count(); i++)
            {
              // A fresh parameter set per user keeps each removal limited to this group and user
              // instead of gathering the previous users' parameters.
              oDataSet = new DataSet();
              CSQLManager.MakeParm(ref oDataSet, "NCR_GROUP_ID", CEnumerator.DBManager.DataTypes.INT, nGroupId.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);
              CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.INT, oNCRResolveUsersToBeRemoved[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);
              oParams.Add(CSQLManager.GetSQL("NCR_GROUP_RESOLVE_USERS", oDataSet));
            }
          }
        }

        // For Adding New User to Notification Users
        if (oUpdateNCRGroup.nCRGroupNotificationUsers != null && oUpdateNCRGroup.nCRGroupNotificationUsers.Count > 0)
        {
          // Notification users use their own NotificationUserAdded and NotificationUserRemoved
          // codes. For example, an entry marked with the plain Added code is skipped in this list.
          oNCRNotificationUsers = oUpdateNCRGroup.nCRGroupNotificationUsers
                   .Where(x => x.OPERATION_ID == (int)CEnumerator.DataModel.Operation.NotificationUserAdded).ToList();
          if (oNCRNotificationUsers != null && oNCRNotificationUsers.Count > 0)
          {
            
            for (int i = 0; i < oNCRNotificationUsers.Count(); i++)
            {
              oLocalParams = new List<string>();
              oLocalParams.Add(nGroupId.ToString());
              oLocalParams.Add(oNCRNotificationUsers[i].USER_ID.Value.ToString());
              // SQL 2029 takes the group id and user id in that order, as the resolve insert does.
              oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMANAGEMENT, 2029, oLocalParams));
            }
          }
          
          oNCRNotificationUsersToBeRemoved = oUpdateNCRGroup.nCRGroupNotificationUsers
                   .Where(x => x.OPERATION_ID == (int)CEnumerator.DataModel.Operation.NotificationUserRemoved).ToList();
          if (oNCRNotificationUsersToBeRemoved != null && oNCRNotificationUsersToBeRemoved.Count > 0)
          {
            
            for (int i = 0; i < oNCRNotificationUsersToBeRemoved.Count(); i++)
            {
              oDataSet = new DataSet();
              CSQLManager.MakeParm(ref oDataSet, "NCR_GROUP_ID", CEnumerator.DBManager.DataTypes.INT, nGroupId.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);
              CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.INT, oNCRNotificationUsersToBeRemoved[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);
              // Each removal is built from the table name and the group/user parameter pair.
              oParams.Add(CSQLManager.GetSQL("NCR_GROUP_NOTIFICATION_USERS", oDataSet));
            }
          }
        }
        // For Adding New User to Closure Users
        if (oUpdateNCRGroup.nCRGroupClosureUsers != null && oUpdateNCRGroup.nCRGroupClosureUsers.Count > 0)
        {
          // Closure users follow the same pattern with ClosureUserAdded, ClosureUserRemoved and
          // SQL 2030.
          oNCRClosureUsers = oUpdateNCRGroup.nCRGroupClosureUsers
                   .Where(x => x.OPERATION_ID == (int)CEnumerator.DataModel.Operation.ClosureUserAdded).ToList();
          if (oNCRClosureUsers != null && oNCRClosureUsers.Count > 0)
          {
            
            for (int i = 0; i < oNCRClosureUsers.Count(); i++)
            {
              oLocalParams = new List<string>();
              oLocalParams.Add(nGroupId.ToString());
              oLocalParams.Add(oNCRClosureUsers[i].USER_ID.Value.ToString());
              oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMANAGEMENT, 2030, oLocalParams));
            }
          }
          
          oNCRClosureUsersToBeRemoved = oUpdateNCRGroup.nCRGroupClosureUsers
                   .Where(x => x.OPERATION_ID == (int)CEnumerator.DataModel.Operation.ClosureUserRemoved).ToList();
          if (oNCRClosureUsersToBeRemoved != null && oNCRClosureUsersToBeRemoved.Count > 0)
          {
           
            for (int i = 0; i < oNCRClosureUsersToBeRemoved.Count(); i++)
            {
              oDataSet = new DataSet();

              CSQLManager.MakeParm(ref oDataSet, "NCR_GROUP_ID", CEnumerator.DBManager.DataTypes.INT, nGroupId.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);
              CSQLManager.MakeParm(ref oDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.INT, oNCRClosureUsersToBeRemoved[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);
              // Removals from NCR_GROUP_CLOSURE_USERS are queued after all resolve and
              // notification statements.
              oParams.Add(CSQLManager.GetSQL("NCR_GROUP_CLOSURE_USERS", oDataSet));
            }
          }
        }

        //Executing
        if (oParams.Count > 0 && oDBMgr.ExecuteSQL(oParams) == CEnumerator.ReturnCode.Success)
        {
          // All queued statements run in one ExecuteSQL call, and logging happens only when it
          // reports Success. The log type comes from the stored NCR type: Quality and Safety
          // groups get their own operation code, and any other type succeeds without a log entry.
          if (NCRTypeId == (int)CEnumerator.NCRType.Quality)

          {
            CProjects oLog = new CProjects(ref moBaton);
            // The entry is recorded against the stored order id, which is 0 when that value did
            // not parse.
            oLog.LogOperation(CEnumerator.Project.Operations.UpdateNCRQuality, CEnumerator.Objects.MULTIPLE, OrderId, 0, "NonConformance Quality Group '" + oGroupName + "' has been Updated.");
          }
          else if (NCRTypeId == (int)CEnumerator.NCRType.Safety)
          {
            CProjects oLog = new CProjects(ref moBaton);
            oLog.LogOperation(CEnumerator.Project.Operations.UpdateNCRSafety, CEnumerator.Objects.MULTIPLE, OrderId, 0, "NonConformance Safety Group '" + oGroupName + "' has been Updated.");
          }

          // This is the only place the result becomes Success; an ExecuteSQL failure leaves the
          // initial SQLNoRowsFound.
          oRet = CEnumerator.ReturnCode.Success;
        }

      }
      catch (Exception ex)
      {
        // The exception text is passed as the parameter of message 1. The return code keeps its
        // earlier value, which is never Success because Success is set only after logging.
        oParams = new List<string>();
        oParams.Add(ex.Message);
        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, 1, oParams));
      }
      finally
      {
        //close the diagnostics
        oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
        // Cleanup runs on every exit path, including the early returns in the try block.
        oDiag = null;
        oDBMgr = null;
        oParams = null;
        oTools = null;
        oParams = null;
        oDataSet = null;
        oLocalParams = null;
        oNCRResolveUsers = null;
        oNCRResolveUsersToBeRemoved = null;
        oNCRNotificationUsers = null;
        oNCRNotificationUsersToBeRemoved = null;
        oNCRClosureUsers = null;
        oNCRClosureUsersToBeRemoved = null;
        oResult = new DataSet();
        oSql = null;
      }
      return oRet;
    }


    #endregion

    #region RemoveNCRGroup

    /// <summary>
    /// Decides whether the group in the request may be deleted and returns Success when it may. It
    /// reads NCR_TYPE_ID for the group and, for Safety or Quality groups, checks the matching
    /// delete right against the group id and login name. A denied check or a null request returns
    /// SQLNoRowsFound; the security manager posts its own message, while a null request posts
    /// message 2. When the stored type is neither Safety nor Quality, no security check runs and
    /// the group passes. Exceptions, such as a missing group id, post message 1 and return
    /// SQLNoRowsFound.
    /// </summary>
    private CEnumerator.ReturnCode ValidateRemoveNCRGroup(NCRGroup oRemoveNCRGroup)
    {
      CEnumerator.ReturnCode oRet = CEnumerator.ReturnCode.SQLNoRowsFound;
      CDiagnostics oDiag = new CDiagnostics(ref moBaton);
      CDBManager oDBMgr = null;
      string sSql = string.Empty;
      List<string> oParams = null;
      CUtility oUtility = new CUtility(ref moBaton);
      int nGroupId = -1;
      string sJobNum = string.Empty;
      DataSet oDataSet=new DataSet();
      int nNCRType = -1;
      CSecurity oSecurMgr;


      DataSetMapper oDM = new DataSetMapper();


      try
      {
        // initialize diagnostics
        oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

        // initialize our managers
        oDBMgr = new CDBManager(ref moBaton);
        CTools oTools = new CTools(ref moBaton);

        if (oRemoveNCRGroup == null)
        {
          // throw an error
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, 2));
          return oRet;
        }
        // Value throws when the header has no group id, which sends control to the catch block.
        nGroupId = oRemoveNCRGroup.nCRGroupHeader.NCR_GROUP_ID.Value;

        oDataSet = new DataSet();
        CSQLManager.MakeParm(ref oDataSet, "NCR_GROUP_ID", CEnumerator.DBManager.DataTypes.INT, nGroupId.ToString(), CEnumerator.DBManager.DBOperators.AssignEqualTo);
        // The type is read by a single field lookup keyed on NCR_GROUP_ID; the -1 start value
        // matches neither Safety nor Quality.
        oDBMgr.GetFieldValue<int>("NCR_GROUP_HDR", "NCR_TYPE_ID", ref nNCRType, oDataSet);
        //To check for security based on ncr type quality/safety module
        if (nNCRType == (int)CEnumerator.NCRType.Safety)
        {
          oSecurMgr = new CSecurity(ref moBaton);
          // The call passes false as its last argument, and only an Allow result lets validation
          // continue; any other access result rejects the removal.
          if (oSecurMgr.CheckSecurity(CEnumerator.Objects.NCRSAFETY, (int)oRemoveNCRGroup.nCRGroupHeader.NCR_GROUP_ID.Value, CEnumerator.NCRSafety.Security.Delete, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
          {
            // no need to throw an error since it is taken care of by the security manager
            return oRet;
          }
        }
        else if (nNCRType == (int)CEnumerator.NCRType.Quality)
        {
          oSecurMgr = new CSecurity(ref moBaton);
          if (oSecurMgr.CheckSecurity(CEnumerator.Objects.NCRQUALITY, (int)oRemoveNCRGroup.nCRGroupHeader.NCR_GROUP_ID.Value, CEnumerator.NCRQuality.Security.Delete, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
          {
            // no need to throw an error since it is taken care of by the security manager
            return oRet;
          }
        }

        // Success is reached either after an allowed check or when the stored type matched neither
        // branch.
        oRet = CEnumerator.ReturnCode.Success;
      }
      catch (Exception ex)
      {
        oParams = new List<string>();
        oParams.Add(ex.Message);
        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMANAGEMENT, 1, oParams));
      }
      finally
      {
        //close the diagnostics
        oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
        oDiag = null;
        oDBMgr = null;
        oParams = null;
        oUtility = null;
        oDataSet = new DataSet(); 
      }
      return oRet;
    }

    #endregion
  }
}
