/*
 * Checks a payment term before it is created and returns SUCCESS only when it passes every check,
 * FAILURE otherwise. It first resolves the owning object, either directly from OBJECT_ID or
 * through the parent payment term, and the parent path writes that object's id and type back into
 * the caller's detail. With the object id it checks edit rights unless told to skip them, caps the
 * summed payment percentage at 100, confirms that the parent term, task and rule exist, and bounds
 * VOWD_PERCENTAGE. For commitment terms it then reads the header dates and the parent's
 * certificate dates in one batch and checks the planned and forecast certificate dates against
 * them. Most rejections add a message to moBaton; an exception becomes a general message in the
 * catch block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.Cost;
using CMsgManager = Wrench_MessageBank.CMsgManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
  // ReSharper disable MemberCanBePrivate.Global

  public partial class CCost
  {
    #region ***************** Public Methods : Payment Terms ******************
    /// <summary>
    /// Runs its checks in a fixed order and stops at the first one that fails. A null oPaymentTerm
    /// or paymentTermDetail throws on first access and is reported through the catch block.
    /// </summary>
    public CEnumerator.ReturnCode ValidateCreatePaymentTerms(PaymentTerm oPaymentTerm)
    {
      CDiagnostics oDiag            = new CDiagnostics(ref moBaton);
      List<string> oParams          = null;
      List<string> oParams1         = null;
      DataSet      oDataSet         = null;
      // Starts as FAILURE, so every early return reports failure; it is set to SUCCESS only when
      // the try block runs to its end.
      CEnumerator.ReturnCode eRtn   = CEnumerator.ReturnCode.FAILURE;
      // Upper bound for VOWD_PERCENTAGE; the lower bound is 0.
      int          iSHDPaymentPercentage = 100;
      DataSet      oDataRuleSet     = null;
      decimal      dTotalPercentage = -1;
      // Holds the owning object's id once it is resolved; both the security checks and the date
      // queries use it.
      int          iApplicationObjectID = -1;
      int          iApplicationObjectType = -1;
      DateTime parentStartDate = DateTime.MinValue;
      DateTime parentEndDate = DateTime.MinValue;
      DateTime parentCertStartPlanDate = DateTime.MinValue;
      DateTime parentCertEndPlanDate = DateTime.MinValue;
      DateTime parentCertStartForecastDate = DateTime.MinValue;
      DateTime parentCertEndForecastDate = DateTime.MinValue;
      CDBManager oDBManager = null;
      try
      {
        // Paired with the EXIT call in the finally block, which runs on every return path.
        oDiag.WrenchDiagnosis();
        oDBManager = new CDBManager(ref moBaton);
        List<string> oParamList = new List<string>();
        bool bSkipSecurity = false;


        // The term needs either its own object or a parent term; when both are set, OBJECT_ID wins
        // and the parent lookup below is skipped.
        if (oPaymentTerm.paymentTermDetail.OBJECT_ID == null && oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID == null)
        {
          moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 78));
          return eRtn;
        }
        else if (oPaymentTerm.paymentTermDetail.OBJECT_ID != null)
        {
          if(oPaymentTerm.paymentTermDetail.OBJECT_TYPE == (int)CEnumerator.Objects.COST_COMMITMENT)
          { 
            oDataSet = new DataSet();
            CSQLManager.MakeParm(ref oDataSet, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.INT, oPaymentTerm.paymentTermDetail.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
            if (oDBManager.GetRowCount("COST_COMMITMENT", "COMMITMENT_ID", oDataSet) < 1)
            {
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 40));
              return eRtn;
            }

            // The commitment-and-line-item query is run only for a positive budget line item.
            if (oPaymentTerm.paymentTermDetail.BUDGET_LINEITEM_ID != null && oPaymentTerm.paymentTermDetail.BUDGET_LINEITEM_ID > 0)
            {
              oParamList = new List<string>();
              oParamList.Add(oPaymentTerm.paymentTermDetail.OBJECT_ID.ToString());
              oParamList.Add(oPaymentTerm.paymentTermDetail.BUDGET_LINEITEM_ID.ToString());
              oDataRuleSet = new DataSet();
              oDataRuleSet = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.COST, (int)CEnumerator.QUERY_DEFINITIONS.GET_LINEITEM_COMMITMENT_CONTENTS, oParamList));
              // Only a result that has a table with zero rows is rejected. A null result or a
              // result with no tables passes this check.
              if(oDataRuleSet == null || oDataRuleSet.Tables.Count <= 0 || oDataRuleSet.Tables[0].Rows.Count != 0)
              { 
              }
              else
              {
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.COST, 35));
                return eRtn;

              }
            }
          }
          else if (oPaymentTerm.paymentTermDetail.OBJECT_TYPE == (int)CEnumerator.Objects.COST_BUDGET_LINEITEM)
          {
            oDataSet = new DataSet();
            CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.INT, oPaymentTerm.paymentTermDetail.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
            if (oDBManager.GetRowCount("COST_BUDGET_LINEITEM", "BUDGET_LINEITEM_ID", oDataSet) < 1)
            {
              moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 35));
              return eRtn;
            }
          }
          // Any object type other than commitment or budget line item gets no existence check but
          // still supplies its id.
          iApplicationObjectID = oPaymentTerm.paymentTermDetail.OBJECT_ID.Value;
        }
        else if(oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID !=null)
        { 
          oParamList = new List<string>();
          oParamList.Add(oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID.ToString());
          oDataRuleSet = new DataSet();
          oDataRuleSet = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.QUERY_DEFINITIONS.GET_COMMITMENT_ID_FOR_PAYMENT_TERM, oParamList), "OBJECT_ID,OBJECT_TYPE"));
          if (oDataRuleSet == null || oDataRuleSet.Tables.Count < 1 || oDataRuleSet.Tables[0].Rows.Count < 1)
          {
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 46));
            return eRtn;
          }
          // If either value fails to parse, TryParse leaves 0. That 0 is then written into the
          // caller's detail, so the object type matches neither security branch below.
          int.TryParse(oDataRuleSet.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iApplicationObjectType);
          int.TryParse(oDataRuleSet.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iApplicationObjectID);
          oPaymentTerm.paymentTermDetail.OBJECT_ID = iApplicationObjectID;
          oPaymentTerm.paymentTermDetail.OBJECT_TYPE = iApplicationObjectType;
        }
        // A SKIP_COST_SECURITY of exactly 1 bypasses both rights checks; null or any other value
        // keeps them.
        if (oPaymentTerm.paymentTermDetail.SKIP_COST_SECURITY != null && oPaymentTerm.paymentTermDetail.SKIP_COST_SECURITY == 1)
        {
          bSkipSecurity = true;
        }

        if (!bSkipSecurity)
        {
          if (oPaymentTerm.paymentTermDetail.OBJECT_TYPE == (int) CEnumerator.Objects.COST_COMMITMENT)
          {
            // Any access result other than Read returns FAILURE, and no message is added here.
            if (new CSecurity(ref moBaton).CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.COST_COMMITMENT, iApplicationObjectID, CEnumerator.Cost.Security.COMMITMENT_EDIT, moBaton.msLoginName) != CEnumerator.SecurityAccess.Read)
            {
              return eRtn;
            }
          }
          else if(oPaymentTerm.paymentTermDetail.OBJECT_TYPE == (int)CEnumerator.Objects.COST_BUDGET_LINEITEM)
          { 
            // Uses the same rule as the commitment branch, but checks the budget edit right on the
            // line item.
            if (new CSecurity(ref moBaton).CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.COST_BUDGET_LINEITEM, iApplicationObjectID, CEnumerator.Cost.Security.BUDGET_EDIT, moBaton.msLoginName) != CEnumerator.SecurityAccess.Read)
            { 
              return eRtn;
            }
          }
        }
        if(oPaymentTerm.paymentTermDetail.PAYMENT_PERCENTAGE!=null)
        {
          oParamList = new List<string>();
          // The sum query is keyed by the object id and the parent term id, with "0" standing in
          // when there is no parent.
          oParamList.Add(iApplicationObjectID.ToString());
          if (oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID != null)
          {

            oParamList.Add(oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID.ToString());
          }
          else
            oParamList.Add("0");

          oDataRuleSet = new DataSet();
          oDataRuleSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.QUERY_DEFINITIONS.GET_SUM_PAYMENTS_FOR_OBJECT, oParamList));
          if (oDataRuleSet != null && oDataRuleSet.Tables.Count > 0 && oDataRuleSet.Tables[0].Rows.Count > 0)
          {
            // If the value fails to parse, dTotalPercentage becomes 0, and the else branch then
            // checks only the new percentage.
            decimal.TryParse(oDataRuleSet.Tables[0].Rows[0]["PAYMENT_PERCENTAGE"].ToString(), out dTotalPercentage);
            if (dTotalPercentage > 0)
            {
              // For example, existing terms summing to 70 plus a new 40 gives 110, which is
              // rejected, while a new 30 gives exactly 100 and passes. If the query returns no
              // rows, the percentage is not checked at all.
              if (dTotalPercentage + Convert.ToDecimal(oPaymentTerm.paymentTermDetail.PAYMENT_PERCENTAGE) > 100)
              {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 75));
                return eRtn;
              }
            }
            else
            {
              if (Convert.ToDecimal(oPaymentTerm.paymentTermDetail.PAYMENT_PERCENTAGE) > 100)
              {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 75));
                return eRtn;
              }
            }
          }
        }
        // The parent id was already used to resolve the object above; here it must also exist in
        // the commitment payment terms table.
        if (oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID != null)
        {
          oDataSet = new DataSet();
          CSQLManager.MakeParm(ref oDataSet, "PAYMENT_TERM_ID", CEnumerator.DBManager.DataTypes.INT, oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
          if (oDBManager.GetRowCount("COST_COMMITMENT_PAYMENT_TERMS", "PAYMENT_TERM_ID", oDataSet) < 1)
          {
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 43));
            return eRtn;
          }
        }
        if (oPaymentTerm.paymentTermDetail.TASK_ID !=null)
        {
          oDataSet = new DataSet();
          CSQLManager.MakeParm(ref oDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, oPaymentTerm.paymentTermDetail.TASK_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
          if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oDataSet) < 1)
          {
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 88));
            return eRtn;
          }
        }
        // When TASK_ID is set, the row count also filters on TASK_ID alongside RULE_ID.
        if (oPaymentTerm.paymentTermDetail.RULE_ID != null)
        {
          oDataSet = new DataSet();
          if (oPaymentTerm.paymentTermDetail.TASK_ID != null)
            CSQLManager.MakeParm(ref oDataSet, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, oPaymentTerm.paymentTermDetail.TASK_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
          CSQLManager.MakeParm(ref oDataSet, "RULE_ID", CEnumerator.DBManager.DataTypes.INT, oPaymentTerm.paymentTermDetail.RULE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
          if (oDBManager.GetRowCount("WBS_TASK_RULES", "RULE_ID", oDataSet) < 1)
          {
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 44));
            return eRtn;
          }
        }

        if (oPaymentTerm.paymentTermDetail.VOWD_PERCENTAGE != null)
        {
          // Both ends are inclusive, so 0 and 100 pass while -1 and 101 are rejected.
          if(oPaymentTerm.paymentTermDetail.VOWD_PERCENTAGE < 0 || oPaymentTerm.paymentTermDetail.VOWD_PERCENTAGE > iSHDPaymentPercentage)
          { 
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 76));
            return eRtn;
          }
        }
        // Only commitment terms get the date checks below; all other object types go straight to
        // SUCCESS.
        if(oPaymentTerm.paymentTermDetail.OBJECT_TYPE == (int)CEnumerator.Objects.COST_COMMITMENT)
        { 
        oParamList = new List<string>();
        oParams1 =new List<string>();
        oParamList.Add(iApplicationObjectID.ToString());
        oDataRuleSet = new DataSet();
        // First query of the batch; its result table must supply START_DATE and END_DATE for the
        // object.
        oParams1.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.QUERY_DEFINITIONS.GET_HEADER_LINEITEM_DATES, oParamList));

        oParamList = new List<string>();
        if (oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID != null)
        {

          oParamList.Add(oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID.ToString());
        }
        else
          oParamList.Add("0");
        // Second query of the batch, narrowed to the four certificate date fields of the parent
        // term, or of "0" when there is no parent.
        oParams1.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COST, (int)CEnumerator.QUERY_DEFINITIONS.GET_SUM_PAYMENT_TERM_DATES, oParamList), "CERT_PLAN_START_DATE,CERT_PLAN_FINISH_DATE,CERT_FORECAST_START_DATE,CERT_FORECAST_FINISH_DATE"));
        
        // Both queries run in one call, so table 0 holds the header dates and table 1 the
        // certificate dates.
        oDataRuleSet = oDBManager.GetData(oParams1);
        if (oDataRuleSet != null && oDataRuleSet.Tables.Count > 0 && oDataRuleSet.Tables[0].Rows.Count > 0)
          {
            // A date that fails to parse stays DateTime.MinValue. The checks below treat MinValue
            // as "no date", and a MinValue lower bound never rejects anything.
            DateTime.TryParse(oDataRuleSet.Tables[0].Rows[0]["START_DATE"].ToString(), out parentStartDate);
            DateTime.TryParse(oDataRuleSet.Tables[0].Rows[0]["END_DATE"].ToString(), out parentEndDate);
            // If table 1 is missing or empty, all four certificate bounds stay MinValue.
            if (oDataRuleSet.Tables.Count > 1 && oDataRuleSet.Tables[1].Rows.Count > 0)
            { 
            DateTime.TryParse(oDataRuleSet.Tables[1].Rows[0]["CERT_PLAN_START_DATE"].ToString(), out parentCertStartPlanDate);
            DateTime.TryParse(oDataRuleSet.Tables[1].Rows[0]["CERT_PLAN_FINISH_DATE"].ToString(), out parentCertEndPlanDate);
            DateTime.TryParse(oDataRuleSet.Tables[1].Rows[0]["CERT_FORECAST_START_DATE"].ToString(), out parentCertStartForecastDate);
            DateTime.TryParse(oDataRuleSet.Tables[1].Rows[0]["CERT_FORECAST_FINISH_DATE"].ToString(), out parentCertEndForecastDate);
            }
            // Planned start must fall on or after both the parent's planned certificate start and
            // the header start. With a finish date given, start must not be after finish. Without
            // one, start must not be after the parent's planned certificate end or the header end,
            // whichever of those are set.
            if (oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE != null)
            {
              if (oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE .Value.Date < parentCertStartPlanDate.Date)
              {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 85));
                return eRtn;
              }
              else if (parentStartDate.Date > oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE.Value.Date)
              {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 84));
                return eRtn;

              }
              else if (oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE != null)
              {
                if (oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE.Value.Date > oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE.Value.Date)
                {
                  moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 82));
                  return eRtn;
                }
              }
              else
              {
                if(parentCertEndPlanDate !=DateTime.MinValue)
                { 
                if(oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE.Value.Date > parentCertEndPlanDate.Date)
                  { 
                     moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 96));
                      return eRtn;
                  }
                }
                if(parentEndDate != DateTime.MinValue)
                { 
                if(oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE.Value.Date > parentEndDate.Date)
                  { 
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 97));
                      return eRtn;
                  }
                }
              }
            }
            // The header end limits the planned finish only for a top-level term, that is, one
            // with no parent.
            if (oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE != null)
              {
              if (oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID==null && parentEndDate != DateTime.MinValue)
                {
                if(parentEndDate.Date < oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE.Value.Date)
                  { 
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 86));
                    return eRtn;
                  }
                }
              // The lower bounds on the finish apply only when no start date was given, because a
              // given start has already been checked against them.
              if(oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE==null)
                {
                if(parentCertStartPlanDate !=DateTime.MinValue)
                  { 
                  if(oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE.Value.Date < parentCertStartPlanDate)
                    { 
                      moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 87));
                        return eRtn;
                    }
                  }
                if(parentStartDate != DateTime.MinValue)
                  {
                  if (oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE.Value.Date < parentStartDate)
                    { 
                      moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 88));
                        return eRtn;
                    }
                  }
                }
              }
            // Applies the same rules as the planned start, using the forecast certificate bounds
            // and their own messages.
            if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE != null)
            {
            if(oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE.Value.Date < parentCertStartForecastDate.Date)
              {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 95));
                return eRtn;
              }
              else if(parentStartDate.Date > oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE.Value.Date)
                {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 84));
                return eRtn;

                }
              else if(oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE!=null)
              { 
                if(oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE.Value.Date > oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value.Date)
                  { 
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 93));
                    return eRtn;
                  }
              }
              else
              {
                if(parentCertEndForecastDate !=DateTime.MinValue)
                  { 
                  if(oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE.Value.Date > parentCertEndForecastDate.Date)
                    { 
                      moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 98));
                      return eRtn;
                    }
                  }
                if(parentEndDate !=DateTime.MinValue)
                    {
                      if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE.Value.Date > parentEndDate.Date)
                      {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 99));
                        return eRtn;
                      }
                    } 
              }
            }
            // Applies the same rules as the planned finish, using the forecast certificate bounds.
            if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE != null)
              {
              if (oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID==null && parentEndDate !=DateTime.MinValue)
                {
                if(parentEndDate.Date < oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value.Date)
                  { 
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 101));
                    return eRtn;
                  }
                }
              if(oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE==null)
                { 
                if(parentCertStartForecastDate != DateTime.MinValue)
                  { 
                  if(oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value.Date < parentCertStartForecastDate.Date)
                    { 
                      moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 102));
                      return eRtn;
                    }
                  }
                if(parentStartDate != DateTime.MinValue && oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value.Date < parentStartDate)
                    { 
                      moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 103));
                      return eRtn;
                    }
                }
              }
          }
        else
          {
            // A commitment whose date batch returns no header row fails here without adding a
            // message.
            eRtn = CEnumerator.ReturnCode.FAILURE;
            return eRtn;
          }
        }
        // Reached only when no check returned early.
        eRtn = CEnumerator.ReturnCode.SUCCESS;
      }
      catch (Exception e)
      {
        oParams = new List<string>();
        oParams.Add(e.Message);
        // Reports the exception text through the cost module's general message.
        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 1, oParams));
      }
      finally
      {
        oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
        oDiag = null;
        oDBManager = null;
        oParams = null;
        oParams1 = null;
        oDataSet = null;
        oDataRuleSet = null;
      }

      return eRtn;
    }
    #endregion
  }
}
