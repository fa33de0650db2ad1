/*
 * Saves edits to one checklist rule inside a single database transaction, and checks whether the
 * caller may remove a rule. The update path validates the input, then rewrites the rule header
 * from whichever header fields are set. It applies the rule details in three batches chosen by
 * each detail's operation id: deletes first, then modifies, then adds. Each filter is then handed
 * to ManageChecklistRuleFilter. Every step returns early on failure, and the finally block rolls
 * the transaction back whenever it was begun and not yet committed.
 */
namespace PelvaNix
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Data.SqlClient;
  using System.Web.Services.Protocols;
  using Wrench_Utilities;
  using Wrench_DataContract.Checklist;
  using Wrench_Shared;
  using Wrench_DataContract.Utilities;

  using Wrench_DataContract;
  using Wrench_SQLBank;
  using Wrench_FileManager;
  using Wrench_MessageBank;
  using CEnumerator = Wrench_Shared.CEnumerator;
  using System.Linq;

  /// <summary>
  /// Biz Layer to manage Checklist Rules
  /// </summary>
  public partial class CChecklist
  {
    #region methods

    #region UpdateCheckListRule
    /// <summary>
    /// Method to Update CheckList Rule Information.
    /// </summary>
    /// <param name="oUpdateCheckListRule"></param>
    /// <returns></returns>
    public CEnumerator.ReturnCode UpdateCheckListRule(ChecklistRule oUpdateCheckListRule)
    {
      // Every early return hands back this default, so callers see UnHandledException for null
      // input, failed validation, failed SQL or a failed filter.
      CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.UnHandledException;
      CDiagnostics oDgn = new CDiagnostics(ref moBaton);
      CDBManager Dbm = null;
      DataSet ds = null;
      string sql = string.Empty;
      string sqlInsertClause = string.Empty;
      string errMsg = string.Empty;
      List<string> errParams = null;
      List<string> sqlCollection = null;
      List<ChecklistRuleDetails> CheckListRuleDetailDeletedLIst = null;
      List<ChecklistRuleDetails> CheckListRuleDetailModifiedList = null;
      List<ChecklistRuleDetails> CheckListRuleDetailNewList = null;
      List<SQL> sqlCollectionList = null;
      List<string> sqlArray = null;
      int Checklist_Rule_Detail_ID = -1;
      int SlNo = -1;
      // Starting at RecordNotFound keeps the finally block from rolling back when the method
      // leaves before a transaction is begun, as with a null argument.
      CEnumerator.ReturnCode intTransStatus = CEnumerator.ReturnCode.RecordNotFound;
      CTools oTools = new CTools(ref moBaton);

      try
      {
        // The entry diagnosis is paired with the exit call in finally, which runs on every path
        // including the early returns.
        oDgn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLayerMethodEntry);

        if (oUpdateCheckListRule == null)
        {
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.MessageCode.MSG_PARAMETER_IS_NULL, null), string.Empty, -1, -1, string.Empty, 1);
          return retVal;
        }

        Dbm = new CDBManager(ref moBaton);

        // The Begin result is kept in intTransStatus, and only Successful lets the commit at the
        // end and the rollback in finally run; a result other than Successful or
        // UnHandledException lets the work go on with neither.
        intTransStatus = Dbm.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
        if (intTransStatus == CEnumerator.ReturnCode.UnHandledException)
        {
          return CEnumerator.ReturnCode.UnHandledException;
        }

        // Validation runs after the transaction begins, so a TerminalError result leaves through
        // finally, which rolls back; any other validation result lets the update continue.
        if (ValidateUpdateCheckListRule(oUpdateCheckListRule) == CEnumerator.ReturnCode.TerminalError)
        {
          return retVal;
        }

        sqlArray = new List<string>();
        ds = new DataSet();
        // Each header field becomes a SET parameter only when it has a value; LINKED_ACT_RULE_ID
        // must also be positive, so 0 or a negative id leaves that column untouched.
        if (oUpdateCheckListRule.checklistRuleHeader.RULE_NAME != null)
        {
          CSQLManager.MakeParm(ref ds, "RULE_NAME", CEnumerator.DBManager.DataTypes.String, oUpdateCheckListRule.checklistRuleHeader.RULE_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }
        if (oUpdateCheckListRule.checklistRuleHeader.RULE_TEXT != null)
        {
          CSQLManager.MakeParm(ref ds, "RULE_TEXT", CEnumerator.DBManager.DataTypes.String, oUpdateCheckListRule.checklistRuleHeader.RULE_TEXT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }
        if (oUpdateCheckListRule.checklistRuleHeader.LINKED_ACT_RULE_ID != null && oUpdateCheckListRule.checklistRuleHeader.LINKED_ACT_RULE_ID > 0)
        {
          CSQLManager.MakeParm(ref ds, "LINKED_ACT_RULE_ID", CEnumerator.DBManager.DataTypes.Integer, oUpdateCheckListRule.checklistRuleHeader.LINKED_ACT_RULE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }
        if (oUpdateCheckListRule.checklistRuleHeader.RECURRING_TYPE != null)
        {
          CSQLManager.MakeParm(ref ds, "RECURRING_TYPE", CEnumerator.DBManager.DataTypes.Integer, oUpdateCheckListRule.checklistRuleHeader.RECURRING_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }
        if (oUpdateCheckListRule.checklistRuleHeader.VALIDATE_EVENT != null)
        {
          CSQLManager.MakeParm(ref ds, "VALIDATE_EVENT", CEnumerator.DBManager.DataTypes.Integer, oUpdateCheckListRule.checklistRuleHeader.VALIDATE_EVENT.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }
        if (oUpdateCheckListRule.checklistRuleHeader.RELATED_RULE_ID != null)
        {
          CSQLManager.MakeParm(ref ds, "RELATED_RULE_ID", CEnumerator.DBManager.DataTypes.Integer, oUpdateCheckListRule.checklistRuleHeader.RELATED_RULE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
        }

        sqlCollection = new List<string>();
        // When the clause built from these parameters is empty, no header statement is run and
        // processing moves straight on to the details.
        sql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, ds);
        if (sql.Length > 0)
        {
          sqlCollection.Add(sql);
          // The header statement takes the SET clause and then the rule id; RULE_ID.Value throws
          // when the id is null, which lands in the catch block and a rollback.
          sqlCollection.Add(oUpdateCheckListRule.checklistRuleHeader.RULE_ID.Value.ToString());
          sqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.SQLCode.CHECKLIST_RULE_MANAGE_UPDATE_RULE_HEADER, sqlCollection));
          // ExecuteSQL answers Failure, never UnHandledException: compared as the detail updates below compare it.
          if (Dbm.ExecuteSQL(sqlArray) != CEnumerator.ReturnCode.Successful)
          {
            return retVal;
          }
        }

        #region GettingInsertingUpdatingDeletingRuleDetails

        #region Deleting Rule Details
        // A null or empty detail list skips all three detail groups and goes straight to the
        // filters.
        if (oUpdateCheckListRule.checklistRuleDetails != null && oUpdateCheckListRule.checklistRuleDetails.Count > 0)
        {
          // A detail whose OPERATION_ID matches none of Delete, Modify or Add is picked up by no
          // group and is ignored.
          CheckListRuleDetailDeletedLIst = oUpdateCheckListRule.checklistRuleDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.RecordOperations.Delete).ToList();
          if (CheckListRuleDetailDeletedLIst != null && CheckListRuleDetailDeletedLIst.Count > 0)
          {
            sqlArray = new List<string>();
            for (int index = 0; index < CheckListRuleDetailDeletedLIst.Count; index++)
            {

              ds = new DataSet();
              // All serial numbers are read while the batch is being built, before any queued
              // delete executes, so each SL_NO reflects the rows as they stood before this batch;
              // SlNo is overwritten by reference on each pass.
              CSQLManager.MakeParm(ref ds, "RULE_DETAIL_ID", CEnumerator.DBManager.DataTypes.Integer, CheckListRuleDetailDeletedLIst[index].RULE_DETAIL_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              //To Fetch the Serial Number of the Rule Detail being deleted
              // GetFieldValue answers Failure when no detail matches (never UnHandledException), as CChecklist.ValidateManageManualChecklistAssignment compares it.
              if (Dbm.GetFieldValue("CHECKLIST_RULE_DETAILS", "SL_NO", ref SlNo, ds) != CEnumerator.ReturnCode.Successful)
              {
                // A detail id with no row fails the whole update here with a modify-failed
                // message, before any delete in this batch has run.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.MessageCode.MSG_FAILED_TO_MODIFY_RECORD, null), string.Empty, -1, -1, string.Empty, 1);
                return retVal;
              }

              sqlCollection = new List<string>();
              sqlCollection.Add(CheckListRuleDetailDeletedLIst[index].RULE_DETAIL_ID.Value.ToString());
              sqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.SQLCode.CHECKLIST_RULE_MANAGE_UPDATE_RULE_DETAILS_FOR_DELETE, sqlCollection));

              // Two statements are queued per deleted detail: the delete keyed on the detail id,
              // then a second statement keyed on the rule id and the serial number just read. For
              // example, removing detail 40 with SL_NO 3 on rule 9 queues the delete for 40,
              // followed by a statement with arguments 9 and 3.
              sqlCollection = new List<string>();
              sqlCollection.Add(CheckListRuleDetailDeletedLIst[index].RULE_ID.Value.ToString());
              sqlCollection.Add(SlNo.ToString());

              sqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.SQLCode.CHECKLIST_RULE_MANAGE_UPDATE_RULE_DETAILS_SL_NO_FOR_DELETE, sqlCollection));


            }
            // ExecuteSQL answers Failure, never UnHandledException: compared as the detail updates below compare it.
            if (Dbm.ExecuteSQL(sqlArray) != CEnumerator.ReturnCode.Successful)
            {
              return retVal;
            }
          }
        }
        #endregion

        #region Updating Rule Details

        if (oUpdateCheckListRule.checklistRuleDetails != null && oUpdateCheckListRule.checklistRuleDetails.Count > 0)
        {
          CheckListRuleDetailModifiedList = oUpdateCheckListRule.checklistRuleDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.RecordOperations.Modify).ToList();
          if (CheckListRuleDetailModifiedList != null && CheckListRuleDetailModifiedList.Count > 0)
          {
            // A new list replaces the one used for deletes, so each group executes only its own
            // statements.
            sqlArray = new List<string>();
            for (int index = 0; index < CheckListRuleDetailModifiedList.Count; index++)
            {
              ds = new DataSet();
              // PROPERTY_ID, OPERATOR and PROPERTY_TYPE are read with .Value, so a modified detail
              // missing any of them throws, and the whole update rolls back through the catch
              // block.
              CSQLManager.MakeParm(ref ds, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Integer, CheckListRuleDetailModifiedList[index].PROPERTY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref ds, "OPERATOR", CEnumerator.DBManager.DataTypes.Integer, CheckListRuleDetailModifiedList[index].OPERATOR.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref ds, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.String, CheckListRuleDetailModifiedList[index].PROPERTY_VALUE, CEnumerator.DBManager.DBOperators.Equal);
              // Key values are joined with commas into one string, so a list of "3" and "7" is
              // stored as "3,7"; a null or empty list leaves the column out of the SET clause.
              if (CheckListRuleDetailModifiedList[index].PROPERTY_KEY_VALUE != null && CheckListRuleDetailModifiedList[index].PROPERTY_KEY_VALUE.Count > 0)
              {
                CSQLManager.MakeParm(ref ds, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.String, string.Join(",", CheckListRuleDetailModifiedList[index].PROPERTY_KEY_VALUE), CEnumerator.DBManager.DBOperators.Equal);
              }
              CSQLManager.MakeParm(ref ds, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Integer, CheckListRuleDetailModifiedList[index].PROPERTY_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              // Conditions here are tested only for null, so an empty string is still written into
              // the SET clause; the insert branch below skips empty strings as well.
              if (CheckListRuleDetailModifiedList[index].CONDITION1 != null)
              {
                CSQLManager.MakeParm(ref ds, "CONDITION1", CEnumerator.DBManager.DataTypes.String, CheckListRuleDetailModifiedList[index].CONDITION1.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              }
              if (CheckListRuleDetailModifiedList[index].CONDITION2 != null)
              {
                CSQLManager.MakeParm(ref ds, "CONDITION2", CEnumerator.DBManager.DataTypes.String, CheckListRuleDetailModifiedList[index].CONDITION2.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              }
              if (CheckListRuleDetailModifiedList[index].CONDITION3 != null)
              {
                CSQLManager.MakeParm(ref ds, "CONDITION3", CEnumerator.DBManager.DataTypes.String, CheckListRuleDetailModifiedList[index].CONDITION3.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              }
              if (CheckListRuleDetailModifiedList[index].SL_NO != null)
              {
                CSQLManager.MakeParm(ref ds, "SL_NO", CEnumerator.DBManager.DataTypes.Integer, CheckListRuleDetailModifiedList[index].SL_NO.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              }
              sqlInsertClause = CSQLManager.GetSetStatement(moBaton.clientTimeZone, ds);

              sqlCollection = new List<string>();
              sqlCollection.Add(sqlInsertClause);
              sqlCollection.Add(CheckListRuleDetailModifiedList[index].RULE_DETAIL_ID.Value.ToString());

              // Each modify statement receives the SET clause and the detail id, and all of them
              // execute together after the loop.
              sqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.SQLCode.CHECKLIST_RULE_MANAGE_UPDATE_RULE_DETAILS_FOR_MODIFY, sqlCollection));


            }
            // A failed modify batch adds a transaction-failed message before returning, whereas a
            // failed delete batch returns without one.
            if (Dbm.ExecuteSQL(sqlArray) != CEnumerator.ReturnCode.Successful)
            {
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADAR, (int)CEnumerator.MessageCode.MSG_TRANSACTION_FAILED, null), string.Empty, -1, -1, string.Empty, 1);
              return retVal;
            }
          }
        }
        #endregion

        #region Inserting Rule Details
        if (oUpdateCheckListRule.checklistRuleDetails != null && oUpdateCheckListRule.checklistRuleDetails.Count > 0)
        {
          CheckListRuleDetailNewList = oUpdateCheckListRule.checklistRuleDetails.Where(x => x.OPERATION_ID == (int)CEnumerator.RecordOperations.Add).ToList();
          if (CheckListRuleDetailNewList != null && CheckListRuleDetailNewList.Count > 0)
          {
            sqlCollectionList = new List<SQL>();

            for (int index = 0; index < CheckListRuleDetailNewList.Count; index++)
            {
              //To Fetch Checklist_Rule_Detail_ID
              Checklist_Rule_Detail_ID = GetNextId(CEnumerator.Checklist.Identifiers.Checklist_Rule_Detail_ID);

              ds = new DataSet();
              CSQLManager.MakeParm(ref ds, "RULE_DETAIL_ID", CEnumerator.DBManager.DataTypes.Integer, Checklist_Rule_Detail_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref ds, "RULE_ID", CEnumerator.DBManager.DataTypes.Integer, oUpdateCheckListRule.checklistRuleDetails[index].RULE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref ds, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Integer, CheckListRuleDetailNewList[index].PROPERTY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref ds, "OPERATOR", CEnumerator.DBManager.DataTypes.Integer, CheckListRuleDetailNewList[index].OPERATOR.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              CSQLManager.MakeParm(ref ds, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.String, CheckListRuleDetailNewList[index].PROPERTY_VALUE, CEnumerator.DBManager.DBOperators.Equal);
              if (CheckListRuleDetailNewList[index].PROPERTY_KEY_VALUE != null && CheckListRuleDetailNewList[index].PROPERTY_KEY_VALUE.Count > 0)
              {
                CSQLManager.MakeParm(ref ds, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.String, string.Join(",", CheckListRuleDetailNewList[index].PROPERTY_KEY_VALUE), CEnumerator.DBManager.DBOperators.Equal);
              }
              CSQLManager.MakeParm(ref ds, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Integer, CheckListRuleDetailNewList[index].PROPERTY_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              if (!string.IsNullOrEmpty(CheckListRuleDetailNewList[index].CONDITION1))
              {
                CSQLManager.MakeParm(ref ds, "CONDITION1", CEnumerator.DBManager.DataTypes.String, CheckListRuleDetailNewList[index].CONDITION1.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              }
              if (!string.IsNullOrEmpty(CheckListRuleDetailNewList[index].CONDITION2))
              {
                CSQLManager.MakeParm(ref ds, "CONDITION2", CEnumerator.DBManager.DataTypes.String, CheckListRuleDetailNewList[index].CONDITION2.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              }
              if (!string.IsNullOrEmpty(CheckListRuleDetailNewList[index].CONDITION3))
              {
                CSQLManager.MakeParm(ref ds, "CONDITION3", CEnumerator.DBManager.DataTypes.String, CheckListRuleDetailNewList[index].CONDITION3.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              }
              if (CheckListRuleDetailNewList[index].SL_NO != null)
              {
                CSQLManager.MakeParm(ref ds, "SL_NO", CEnumerator.DBManager.DataTypes.Integer, CheckListRuleDetailNewList[index].SL_NO.ToString(), CEnumerator.DBManager.DBOperators.Equal);
              }
              // The insert statement is built from the table name and the parameter set rather
              // than from a numbered SQL code. Each statement is wrapped in an SQL object for the
              // list overload of ExecuteSQL.
              sql = CSQLManager.GetSQL("CHECKLIST_RULE_DETAILS", ds);

              sqlCollectionList.Add(new SQL { Query = sql });
            }

            // All queued inserts execute as one batch; a failure adds the transaction-failed
            // message and leaves through finally, which rolls back.
            if (Dbm.ExecuteSQL(sqlCollectionList) != CEnumerator.ReturnCode.Successful)
            {
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADAR, (int)CEnumerator.MessageCode.MSG_TRANSACTION_FAILED, null), string.Empty, -1, -1, string.Empty, 1);
              return retVal;
            }
          }

        }
        #endregion

        #endregion

        // Each filter is copied into a new object whose RULE_ID comes from the header, so a
        // filter's own rule id plays no part. Filters are handled one at a time, and the first
        // failure stops the rest and ends this method's transaction with a rollback.
        if (oUpdateCheckListRule.checklistRuleFilter != null && oUpdateCheckListRule.checklistRuleFilter.Count > 0)
        {
          for (int index = 0; index < oUpdateCheckListRule.checklistRuleFilter.Count; index++)
          {
            ChecklistRuleFilter oChecklistRuleFilter = new ChecklistRuleFilter
            {
              CHECKLIST_ITEM_ID = oUpdateCheckListRule.checklistRuleFilter[index].CHECKLIST_ITEM_ID,
              INHERITED_FROM_ITEM_ID = oUpdateCheckListRule.checklistRuleFilter[index].INHERITED_FROM_ITEM_ID,
              RULE_DETAIL_FILTER_ID = oUpdateCheckListRule.checklistRuleFilter[index].RULE_DETAIL_FILTER_ID,
              RULE_ID = oUpdateCheckListRule.checklistRuleHeader.RULE_ID,
              OPERATION_ID = oUpdateCheckListRule.checklistRuleFilter[index].OPERATION_ID
            };

            if (ManageChecklistRuleFilter(oChecklistRuleFilter) != CEnumerator.ReturnCode.Successful)
            {
              return retVal;
            }
          }
        }
        // retVal is set before the commit so that a successful commit falls through to the final
        // return with Successful.
        retVal = CEnumerator.ReturnCode.Successful;

        if (intTransStatus == CEnumerator.ReturnCode.Successful)
        {
          // intTransStatus is cleared before committing so the finally block does not roll back a
          // transaction whose commit has been attempted.
          intTransStatus = CEnumerator.ReturnCode.RecordNotFound;
          if (Dbm.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Successful)
          {
            // Convert.ToChar(9) is a tab placed between the method name and the failure text in
            // the logged line.
            oTools.TransactionErrorLogger(string.Concat("Method Name : UpdateCheckListRule", Convert.ToChar(9))
                                          + string.Concat(" Transaction Commit Failed"), null);
            return CEnumerator.ReturnCode.UnHandledException;
          }
        }
      }
      catch (Exception exc)
      {
        // The exception message becomes the parameter of the generic message; the return value
        // stays whatever it held when the exception was raised.
        errParams = new List<string> { exc.Message };
        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.MessageCode.GENERIC_MESSAGE, errParams), string.Empty, -1, -1, string.Empty, 1);
      }
      finally
      {

        // Runs on every exit after a successful Begin that has not reached the commit step, so any
        // early return or exception undoes the header, detail and delete statements already
        // executed.
        if (intTransStatus == CEnumerator.ReturnCode.Successful)
        {
          if (Dbm.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Successful)
          {
            oTools.TransactionErrorLogger(string.Concat("Method Name : UpdateCheckListRule", Convert.ToChar(9))
                                          + string.Concat(" Transaction Rollback Failed"), null);
          }
        }
        oDgn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLayerMethodExit);
        // Locals are cleared after the exit diagnosis; this does not affect the value returned.
        oDgn = null;
        Dbm = null;
        ds = null;
        sql = string.Empty;
        sqlInsertClause = string.Empty;
        errParams = null;
        sqlCollection = null;
        CheckListRuleDetailDeletedLIst = null;
        CheckListRuleDetailModifiedList = null;
        CheckListRuleDetailNewList = null;
        sqlCollectionList = null;
        sqlArray = null;
      }
      return retVal;
    }

    #endregion UpdateCheckListRule

    #region ValidateRemoveCheckListRule
    /// <summary>
    /// Validates RemoveCheckListRule.
    /// </summary>
    /// <param name="oRemoveCheckListRule"></param>
    /// <returns></returns>
    private CEnumerator.ReturnCode ValidateRemoveCheckListRule(ChecklistRule oRemoveCheckListRule)
    {
      // Returns Successful only when the argument is present and the security check grants delete
      // access; a denial returns UnHandledException without this method adding a message.
      CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.UnHandledException;
      CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
      string errMsg = string.Empty;
      List<string> errParams = null;

      try
      {
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLayerMethodEntry);
        CDBManager oDbManager = new CDBManager(ref moBaton);
        if (oRemoveCheckListRule == null)
        {
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.MessageCode.MSG_PARAMETER_IS_NULL, null), string.Empty, -1, -1, string.Empty, 1);
          return retVal;
        }

        CSecurity oSecurity = new CSecurity(ref moBaton);
        // The check is made against the RadarManage object with the DELETE right for the current
        // login name, and any result other than GRANT counts as a denial.
        if (oSecurity.CheckSecurity(CEnumerator.Objects.RadarManage, 25, CEnumerator.Masters.Security.DELETE, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANT)
        {
          return retVal;
        }
        retVal = CEnumerator.ReturnCode.Successful;

      }
      catch (Exception exc)
      {
        errParams = new List<string> { exc.Message };
        // Exceptions become a generic message and leave the result at UnHandledException.
        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.MessageCode.GENERIC_MESSAGE, errParams), string.Empty, -1, -1, string.Empty, 1);
      }
      finally
      {
        // The exit diagnosis runs on every path, including the early returns for null input and
        // denied access.
        oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BizLayerMethodExit);
        oDiagnostics = null;
        errParams = null;
      }
      return retVal;
    }
    #endregion ValidateRemoveCheckListRule
    #endregion
  }
}
