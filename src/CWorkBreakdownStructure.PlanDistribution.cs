/*
 * Builds rule descriptions for task rules, defines the input DataSet layouts for beta distribution
 * and automatic task linking, turns a beta distribution input into a task update, and checks
 * task-linking input. PlanDistribution reads the INPUT_MAIN and INPUT_BETA_DISTRIBUTION_DTL tables
 * laid out by GetSchemaManageBetaDistribution, fills a dataset from GetSchemaUpdateTask and hands
 * it to UpdateTask. ValidateDataAutoTaskLinking checks the two tables laid out by
 * GetSchemaAutoTaskLinking. Each method shares moBaton, opens diagnostics on entry and closes them
 * in its finally block. The methods that catch exceptions turn them into moBaton messages and
 * return ProcessFailure instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace PelvaNix
{
  public partial class CWorkBreakdownStructure
  {

    /* -----XML----
<Method Name="ManageRuleDescription">
	<Param Name="iTaskID" Type="int" IP="IP" Opt="R"/>
	<Param Name="sRuleDescription" Type="string" IP="IOP" Opt="R"/>
	<Param Name="iParentRuleID" Type="int" IP="IP" Opt="O" Default="-1"/>
	<Return Type="CEnumerator.ReturnCode"/>
</Method>
 -------XML---*/
    private Wrench_Shared.CEnumerator.ReturnCode ManageRuleDescription(
      int iTaskID
    , ref string sRuleDescription
    , int iParentRuleID = -1
    )
    {
      // With a parent rule id above zero, the description is built from the parent rule's text
      // plus a progress-type suffix plus the next unused serial number; otherwise it becomes
      // "Rule" plus the next serial number. The result goes back only through the ref parameter.
      Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
      Wrench_Utilities.CDBManager oDBMan = new Wrench_Utilities.CDBManager(ref moBaton);
      // Starts as failure so that the early return after a missing parent rule and any caught
      // exception both report ProcessFailure; only the end of the try block sets success.
      Wrench_Shared.CEnumerator.ReturnCode enReturn = Wrench_Shared.CEnumerator.ReturnCode.ProcessFailure;
      DataSet olDs = null;
      DataSet oDs = null;
      List<string> asMsgParam = null;
      List<string> asSQL = null;
      string sRuleDescTemp = string.Empty;
      int iRuleDescSlNo = 0;
      int iNewRuleDescription = 0;
      int iProgressValueType = 0;

      try
      {
        oDiag.WrenchDiagnosis(true);
        // A negative task id throws here, and the catch below wraps that text into message 1 on
        // the baton.
        if (iTaskID < 0) { throw new Wrench_Shared.NucleusException( Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure, 2, null)); }
        oDBMan = new Wrench_Utilities.CDBManager(ref moBaton);
        // Both the default of -1 and a zero parent id take the plain "Rule" branch.
        if (iParentRuleID > 0)
        {
          olDs = new DataSet();
          Wrench_SQLBank.CSQLManager.MakeParm(ref olDs, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NumberType, iTaskID.ToString(),Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
          Wrench_SQLBank.CSQLManager.MakeParm(ref olDs, "RULE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NumberType, iParentRuleID.ToString(),Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);

          // GetFieldValue writes the parent's RULE_DESCRIPTION into the ref parameter, replacing
          // the caller's input. Only NoRecordFoundForThisCriteria stops the method; any other
          // return code lets it continue.
          if (oDBMan.GetFieldValue("WBS_TASK_RULES","RULE_DESCRIPTION",ref sRuleDescription,olDs)==Wrench_Shared.CEnumerator.ReturnCode.NoRecordFoundForThisCriteria)
          {
            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure,566,null));
            return enReturn;
          }


          // The three queries run in one GetData call, and their results are read by position:
          // table 0 holds existing descriptions, table 1 MAX_SLNO and table 2 PROGRESS_VALUE_TYPE.
          // Reordering these Add calls would change which table each check reads.
          asSQL = new List<string>();
          asMsgParam = new List<string>();
          asMsgParam.Add(iParentRuleID.ToString());
          asMsgParam.Add(iTaskID.ToString());
          asSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure,203,asMsgParam));
          
          asMsgParam = new List<string>();
          asMsgParam.Add(iTaskID.ToString());
          asMsgParam.Add(iParentRuleID.ToString());
          asSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure,212,asMsgParam));

          asMsgParam = new List<string>();
          asMsgParam.Add(iParentRuleID.ToString());
          asSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure,60,asMsgParam));

          oDs = new DataSet();
          oDs = oDBMan.GetData(asSQL);
          if (oDs != null && oDs.Tables.Count > 1)
          {
            if (oDs.Tables[1].Rows.Count > 0) 
            {
              // If MAX_SLNO is empty or not an integer, TryParse leaves the serial at 0, so
              // numbering starts at 1.
              int.TryParse(oDs.Tables[1].Rows[0]["MAX_SLNO"].ToString(), out iRuleDescSlNo);
            }
          }
          /* if (progress value type == quantity) append this string to sRuleDesription - " - Earned Quantity" 
             else if (progress value type == percentage) append this string to sRuleDescription - " - Earned Percentage"
             else skip appending the string */

          if (oDs != null && oDs.Tables.Count > 2)
          {
            if (oDs.Tables[2].Rows.Count > 0)
            {
              if (int.TryParse(oDs.Tables[2].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(),out iProgressValueType))
              {
                if (iProgressValueType == 2)
                  sRuleDescription = sRuleDescription + " - Earned Quantity";
                    else if (iProgressValueType == 1)
                          sRuleDescription = sRuleDescription + " - Earned Percentage";
              }
            }
          }


          // Example: parent text "Install", progress type 2 and MAX_SLNO 3 give the candidate
          // "Install - Earned Quantity 4".
          sRuleDescTemp = sRuleDescription + " " + (iRuleDescSlNo + 1);
          // With no existing descriptions in table 0, the first candidate is used without checking
          // it.
          if (oDs != null && oDs.Tables.Count > 0)
          {
            if (oDs.Tables[0].Rows.Count > 0)
            {
              // Bumps the number until the candidate is not in table 0. For example, if "X 4" and
              // "X 5" already exist, the loop stops at "X 6". It ends because table 0 has finitely
              // many rows.
              while (iNewRuleDescription == 0)
              {
                if (oDs.Tables[0].Select("RULE_DESCRIPTION= '" + sRuleDescTemp + "'").Length > 0)
                {
                    iRuleDescSlNo++;
                    sRuleDescTemp = sRuleDescription + " " + (iRuleDescSlNo + 1);
                }
                else
                {
                  iNewRuleDescription = 1;
                }
              }
            }
          }
          
          sRuleDescription = sRuleDescTemp;
        }
        else
        {
          asSQL = new List<string>();
          asMsgParam = new List<string>();
          asMsgParam.Add(iTaskID.ToString());
          asSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure, 204, asMsgParam));
          oDs = new DataSet();
          oDs = oDBMan.GetData(asSQL);
          if (oDs != null && oDs.Tables.Count > 0)
          {
            if (oDs.Tables[0].Rows.Count > 0) 
            {
              int.TryParse(oDs.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out iRuleDescSlNo);
            }
          }
          
          // There is no space before the number. For example, MAX_SLNO 2 gives "Rule3".
          sRuleDescription = "Rule" + (iRuleDescSlNo + 1);
        }

        enReturn = Wrench_Shared.CEnumerator.ReturnCode.ProcessSuccessful;
      }
      catch (Exception ex)
      {
        // The exception text becomes a parameter of message 1, and enReturn stays ProcessFailure.
        asMsgParam = new List<string>();
        asMsgParam.Add(ex.Message);
        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure, 1, asMsgParam));
      }
      finally
      {
        // This also runs on the early return after a missing parent rule, so diagnostics are
        // always closed.
        oDiag.WrenchDiagnosis(false);
        asMsgParam = null;
        asSQL = null;
        oDiag = null;
        oDBMan = null;
        olDs = null;
        oDs = null;
      }
        
      return enReturn;
    }

    /* ----XML-----
<Method Name="GetSchemaManageBetaDistribution">
	<Note>
		System.Verifiable
	</Note>
	<Return Type="System.Data.DataSet"/>
</Method>
--- XML---*/
    #region "System.Verifiable" 
    public DataSet GetSchemaManageBetaDistribution()
    {
      // Returns an empty dataset that describes the input PlanDistribution reads. There is no
      // catch block, so an exception reaches the caller after diagnostics close.
      Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
      DataSet olSchemaManageBetaDist = new DataSet();
      DataTable olDataTable = null;

      try
      {
        oDiag.WrenchDiagnosis(true);
        Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

        /* Task Manage Beta Distribution Main */
        olDataTable = new DataTable();
        olDataTable.TableName = "INPUT_MAIN";
        oTools.AddInputDataColumn(ref olDataTable,"PROCESS_ID",Wrench_Shared.CEnumerator.DBManager.DataTypes.NumberType,true,true);
        oTools.AddInputDataColumn(ref olDataTable,"TASK_ID",Wrench_Shared.CEnumerator.DBManager.DataTypes.NumberType);
        oTools.AddInputDataColumn(ref olDataTable,"FORECAST_DISTRIBUTION",Wrench_Shared.CEnumerator.DBManager.DataTypes.NumberType);
        // Detail rows belong to a main row through a shared PROCESS_ID value. Only a primary key
        // on INPUT_MAIN is set, and no DataRelation is added.
        olSchemaManageBetaDist.Tables.Add(olDataTable);

        /* Task Manage Beta Distribution Detail*/
        olDataTable = new DataTable();
        olDataTable.TableName = "INPUT_BETA_DISTRIBUTION_DTL";
        oTools.AddInputDataColumn(ref olDataTable,"PROCESS_ID",Wrench_Shared.CEnumerator.DBManager.DataTypes.NumberType);
        oTools.AddInputDataColumn(ref olDataTable,"SL_NO",Wrench_Shared.CEnumerator.DBManager.DataTypes.NumberType);
        oTools.AddInputDataColumn(ref olDataTable,"PERCENTAGE",Wrench_Shared.CEnumerator.DBManager.DataTypes.FloatType);
        oTools.AddInputDataColumn(ref olDataTable,"VALUE",Wrench_Shared.CEnumerator.DBManager.DataTypes.FloatType);
        oTools.AddInputDataColumn(ref olDataTable,"DATE",Wrench_Shared.CEnumerator.DBManager.DataTypes.DateType);
        olSchemaManageBetaDist.Tables.Add(olDataTable);

        /* Link tables if any */
        olSchemaManageBetaDist.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { olSchemaManageBetaDist.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
      }
      finally
      {
        oDiag.WrenchDiagnosis(false);
        oDiag = null;
        olDataTable = null;
      }

      return olSchemaManageBetaDist;
    }
    #endregion "System.Verifiable" 

    /* -----XML----
<Method Name="PlanDistribution">
	<Param Name="oDsInput" Type="System.Data.DataSet" IP="ICOP" Opt="R"/>
	<Return Type="CEnumerator.ReturnCode"/>
</Method>
--------XML---*/
    public Wrench_Shared.CEnumerator.ReturnCode PlanDistribution(ref DataSet oDsInput)
    {
      // Reads the task's interval and existing rules, then builds one update that queues every
      // existing rule for removal and creates one rule per distribution detail row. UpdateTask
      // decides the final outcome.
      Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
      Wrench_Shared.CEnumerator.ReturnCode enReturn = Wrench_Shared.CEnumerator.ReturnCode.ProcessFailure;
      List<string> asSQL=null;
      List<string> asMsgParam = null;
      DataSet oDs = null;
      DataSet oDsTaskUpdate = null;
      DataRow oDr = null;
      int iIntervalFrequency = -1;
      int iTaskID = 0;
      string sFormula = string.Empty;
      
      try
      {
        oDiag.WrenchDiagnosis(true);

        // Only the first INPUT_MAIN row is read. A non-numeric or non-positive task id returns
        // failure without adding a message, while a missing table or row throws and is caught
        // below.
        if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskID) || iTaskID < 1) { return enReturn; }
        Wrench_Utilities.CDBManager oDBMan = new Wrench_Utilities.CDBManager(ref moBaton);

        /* Get Beta Interval Frequency for Task */
        asSQL = new List<string>();
        oDs = new DataSet();
        asMsgParam = new List<string>();
        asMsgParam.Add(iTaskID.ToString());
        // Query 5 supplies BETA_INTERVAL as table 0 and query 178 supplies the task's RULE_IDs as
        // table 1. Both are read by position.
        asSQL.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure, 5, asMsgParam), "BETA_INTERVAL"));
        asMsgParam = new List<string>();
        asMsgParam.Add(iTaskID.ToString());
        asSQL.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure, 178, asMsgParam),"RULE_ID"));
        oDs = oDBMan.GetData(asSQL);
        // Without an interval row the task cannot be described, so message 515 is added and
        // failure is returned.
        if (oDs == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0) 
        {
          moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure, 515, null));
          return enReturn;
        }


        // An unparsable value makes TryParse set 0, which selects "Week ". Values other than 0 and
        // 1 leave the prefix empty, so descriptions become only the serial number.
        int.TryParse(oDs.Tables[0].Rows[0]["BETA_INTERVAL"].ToString(), out iIntervalFrequency);
        if (iIntervalFrequency == 0) { sFormula = "Week "; } else if (iIntervalFrequency == 1) { sFormula = "Month "; }

        /* Update Task - Schema */
        oDsTaskUpdate = GetSchemaUpdateTask(); // this method will provide all the tables required for a task udpdation

        // The update schema may lack this column, so it is added before the main row is filled
        // with it.
        if (!oDsTaskUpdate.Tables["INPUT_MAIN"].Columns.Contains("SKIP_TASK_RULE_CUSTOM_PROPERTY"))
        {
          oDsTaskUpdate.Tables["INPUT_MAIN"].Columns.Add("SKIP_TASK_RULE_CUSTOM_PROPERTY", typeof(int));
        }
     
          
        /* Update Task - Main*/
        oDr = oDsTaskUpdate.Tables["INPUT_MAIN"].NewRow();
        // PROCESS_ID equals the task id here and in every rule row below, which ties all rows to
        // this main row.
        oDr["PROCESS_ID"] = iTaskID;
        oDr["TASK_ID"] = iTaskID;
        oDr["SKIP_TASK_RULE_CUSTOM_PROPERTY"] = 1;
        oDsTaskUpdate.Tables["INPUT_MAIN"].Rows.Add(oDr);

        /* Update Task retain rule check -*/
        if (oDs.Tables.Count > 1 && oDs.Tables[1].Rows.Count > 0)
        {
          // Every rule already on the task is listed in INPUT_RULE_REMOVE, so the created rules
          // are not added next to the old ones.
          for (int iRuleCount=0;iRuleCount < oDs.Tables[1].Rows.Count; iRuleCount++)
          {
            oDr = oDsTaskUpdate.Tables["INPUT_RULE_REMOVE"].NewRow();
            oDr["PROCESS_ID"] = iTaskID;
            oDr["RULE_ID"] = oDs.Tables[1].Rows[iRuleCount]["RULE_ID"];
            oDsTaskUpdate.Tables["INPUT_RULE_REMOVE"].Rows.Add(oDr);
          }
        }

        /* Update Task - Rule */
        for (int i = 0; i < oDsInput.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows.Count; i++)
        {
          // RULE_ID 0 and RULE_TYPE 1 are set on every created row. SL_NO feeds both the serial
          // and the description, so interval 1 with SL_NO 3 gives "Month 3". DATE becomes the plan
          // finish date and VALUE the completion percentage.
          oDr = oDsTaskUpdate.Tables["INPUT_RULE_CREATE"].NewRow();
          oDr["PROCESS_ID"] = iTaskID;
          oDr["RULE_TYPE"] = 1;
          oDr["RULE_ID"] = 0;
          oDr["SL_NO"] = oDsInput.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows[i]["SL_NO"];
          oDr["RULE_DESCRIPTION"] = sFormula + oDsInput.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows[i]["SL_NO"];
          oDr["PLAN_FINISH_DATE"] = oDsInput.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows[i]["DATE"];
          oDr["COMPLETION_PERCENTAGE"] = oDsInput.Tables["INPUT_BETA_DISTRIBUTION_DTL"].Rows[i]["VALUE"];
          oDsTaskUpdate.Tables["INPUT_RULE_CREATE"].Rows.Add(oDr);
        }

        // On failure, any messages are those UpdateTask added; none is added here.
        if (UpdateTask(ref oDsTaskUpdate) != Wrench_Shared.CEnumerator.ReturnCode.ProcessSuccessful) { return enReturn; }

        enReturn = Wrench_Shared.CEnumerator.ReturnCode.ProcessSuccessful;
      }
      catch (Exception ex)
      {
        asMsgParam = new List<string>();
        asMsgParam.Add(ex.Message);
        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure, 1, asMsgParam));
      }
      finally
      {
        oDiag.WrenchDiagnosis(false);
        oDiag = null;
        asMsgParam = null;
        asSQL = null;
        oDs = null;
        oDsTaskUpdate = null;
        asMsgParam = null;

        oDr = null;
      }

      return enReturn;
    }

    /* ----XML----
<Method Name="GetSchemaAutoTaskLinking">
	<Note>
		System.Verifiable
	</Note>
	<Return Type="System.Data.DataSet"/>
</Method>
--- XML---*/
    #region "System.Verifiable" 
    public DataSet GetSchemaAutoTaskLinking()
    {
      // Returns an empty dataset with the two tables that ValidateDataAutoTaskLinking checks.
      // PARENT_TASK_ID is a string column, while the other ids are numbers.
      Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
      DataSet olSchemaAutoTaskLinking = new DataSet();
      DataTable olDataTable = null;

      try
      {
        oDiag.WrenchDiagnosis(true);
        Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

        /* Task Auto Linking Main  */
        olDataTable = new DataTable();
        olDataTable.TableName = "INPUT_MAIN";
        oTools.AddInputDataColumn(ref olDataTable,"PROCESS_ID",Wrench_Shared.CEnumerator.DBManager.DataTypes.NumberType,true,true);
        oTools.AddInputDataColumn(ref olDataTable,"IDOC_ID",Wrench_Shared.CEnumerator.DBManager.DataTypes.NumberType);
        oTools.AddInputDataColumn(ref olDataTable,"PARENT_TASK_ID",Wrench_Shared.CEnumerator.DBManager.DataTypes.StringType,true);
        olSchemaAutoTaskLinking.Tables.Add(olDataTable);

        /* Task Auto Linking Matching Tasks  */
        olDataTable = new DataTable();
        olDataTable.TableName = "INPUT_MATCHING_TASKS";
        oTools.AddInputDataColumn(ref olDataTable,"PROCESS_ID",Wrench_Shared.CEnumerator.DBManager.DataTypes.NumberType);
        oTools.AddInputDataColumn(ref olDataTable,"TASK_ID",Wrench_Shared.CEnumerator.DBManager.DataTypes.NumberType,true);
        olSchemaAutoTaskLinking.Tables.Add(olDataTable);

        /* Link tables if any */
        olSchemaAutoTaskLinking.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { olSchemaAutoTaskLinking.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
      }
      finally
      {
        oDiag.WrenchDiagnosis(false);
        oDiag = null;
        olDataTable = null;
      }

      return olSchemaAutoTaskLinking;
    }
    #endregion "System.Verifiable" 

    /* -----XML----
<Method Name="ValidateDataAutoTaskLinking">
	<Param Name="oDsInput" Type="System.Data.DataSet" IP="IP" Opt="R"/>
	<Return Type="CEnumerator.ReturnCode"/>
</Method>
--------XML---*/
    private Wrench_Shared.CEnumerator.ReturnCode ValidateDataAutoTaskLinking(DataSet oDsInput)
    {
      /* Variables for CTools.ValidateInputDataTable() */
      Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
      // Both tables are validated even if the first fails, and their messages are gathered in
      // oMessages. Success needs both checks to pass.
      Wrench_Shared.CEnumerator.ReturnCode enReturn = Wrench_Shared.CEnumerator.ReturnCode.ProcessFailure;
      string sValidateParam = string.Empty;
      string sNotNullParam = string.Empty;
      string sTableName = string.Empty;
      List<Wrench_Shared.CMessage> oMessages = null;
      List<string> asMsgParam = null;
      bool bBlnReturn = false;
      bool bBlnReturnMatchingTasks = false;

      try
      {
        oDiag.WrenchDiagnosis(true);
        // A null or table-less dataset is rejected with message 2 before any table is looked up by
        // name.
        if (oDsInput == null || oDsInput.Tables.Count < 1) 
        {
          moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure,2, null));
          return enReturn; 
        }

        Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
        oMessages = new List<Wrench_Shared.CMessage>();

        /* Input Main */
        sTableName = "INPUT_MAIN";
        sValidateParam = "PROCESS_ID,IDOC_ID,PARENT_TASK_ID";
        sNotNullParam = "PROCESS_ID,IDOC_ID";
        bBlnReturn = oTools.ValidateInputDataTable( Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure, ref oMessages, ref oDsInput, sTableName, sValidateParam, sNotNullParam, null);

        /* Input Task List */
        sTableName = "INPUT_MATCHING_TASKS";
        sValidateParam = "PROCESS_ID,TASK_ID";

        // TASK_ID is required only when matching-task rows exist. An empty or absent table is
        // validated with no required columns.
        if (oDsInput.Tables[sTableName] != null && oDsInput.Tables[sTableName].Rows.Count>0)
        {
          sNotNullParam = "PROCESS_ID,TASK_ID";
        }
        else
        { sNotNullParam = string.Empty; }
          
        bBlnReturnMatchingTasks = oTools.ValidateInputDataTable( Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure, ref oMessages, ref oDsInput, sTableName, sValidateParam, sNotNullParam, null);

        if (bBlnReturn && bBlnReturnMatchingTasks)
          enReturn = Wrench_Shared.CEnumerator.ReturnCode.ProcessSuccessful;
      }
      catch (Exception ex)
      {
        asMsgParam = new List<string>();
        asMsgParam.Add(ex.Message);
        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WorkBreakdownStructure, 1, asMsgParam));
      }
      finally
      {
        // This also runs after an exception, so validation messages gathered before the failure
        // still reach the baton.
        if (oMessages != null && oMessages.Count > 0)
          moBaton.Messages.AddRange(oMessages);

        oDiag.WrenchDiagnosis(false);
        oMessages = null;
        oDiag = null;
        asMsgParam = null;
      }

      return enReturn;
    }
  }
}
