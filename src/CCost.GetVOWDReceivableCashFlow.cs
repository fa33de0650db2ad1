/*
 * Builds one date-bounded receivable cash flow query for a single order and returns the rows it
 * fetches. GetVOWDReceivableCashFlow reads the request properties into locals and checks the order
 * id and the date pair. With no dates it uses a window from now to three months ahead. It then
 * builds filter fragments for the plan, forecast and actual date columns and passes them, with the
 * distribution settings, to a stored cost-module SQL template. Validation failures and exceptions
 * go to moBaton.Messages with ProcessStatus -1 and leave the response at its default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CCost
    {
    // Some assumptions if @CERT_PLAN_FINISH_DATE_FROM and @CERT_PLAN_FINISH_DATE_TO are not given
      #region ### Get Receivable Curves
      public DataResponse GetVOWDReceivableCashFlow(DataRequest oDataRequest)
      {
          //Diagnostic usage logging
          CDiagnostics oDiag = new CDiagnostics(ref moBaton);
          //General objects
          CDBManager oDB = default(CDBManager);
          List<string> oExceptionList = default(List<string>);
          List<string> oParamList = default(List<string>);
          List<ProcessDetail> oDetails = new List<ProcessDetail>();
          DataResponse oResponse = default(DataResponse);
          CUtility oUtil = new CUtility(ref moBaton);
          List<SQLClass> oSQLList = default(List<SQLClass>);
          //Local properties
          long lCERA_ID = -1;
          // DateTime.MinValue marks a date as not supplied, and both bounds are tested against it
          // after the property loop.
          DateTime oCertPlanFinishDateFrom = DateTime.MinValue;
          DateTime oCertPlanFinishDateTo = DateTime.MinValue;
          long lToCalculation = 1;
          // When WEEK_START or DISTRIBUTION_DAY is absent, the literal text null is what goes into
          // the parameter list.
          string sDistrWeek = "null";
          string sDistrDay = "null";

          // Each fragment starts with AND, so it reads as an extra condition added to a clause
          // that already exists.
          string sWhere_PLAN = string.Empty;
          string sWhere_FORECAST = string.Empty;
          string sWhere_EARNED = string.Empty;
          try
          {
              oDiag.WrenchDiagnosis(DiagnosisTrigger.StartProcess);
              oDB = new CDBManager(ref moBaton);
              oSQLList = new List<SQLClass>();

              //MANDATORY properties
              if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
              {
                  // Missing or empty properties return at once with message 2, the same message as
                  // a missing order id, before any database work.
                  moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WRENCH_COST, 2), "", -1, -1, "", 1, null, MessageType.UserInfo);
                  moBaton.Messages.ProcessStatus = -1;
                  return oResponse;
              }

              // Names are matched case-insensitively through ToUpper, and a later duplicate
              // property overwrites an earlier one. A value is only taken when its runtime type
              // matches exactly, so an ORDER_ID sent as a boxed int 5 fails the is long test and
              // stays -1.
              for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
              {
                  if (oDataRequest.objectProperties[i].PROPERTY is string)
                  {
                      if (oDataRequest.objectProperties[i].PROPERTY.ToUpper().ToString().Equals("ORDER_ID") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                      {
                          lCERA_ID = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                      }

                      if (oDataRequest.objectProperties[i].PROPERTY.ToUpper().ToString().Equals("FROM_DATE") && oDataRequest.objectProperties[i].PROPERTY_VALUE is DateTime)
                      {
                          oCertPlanFinishDateFrom = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                      }

                      if (oDataRequest.objectProperties[i].PROPERTY.ToUpper().ToString().Equals("TO_DATE") && oDataRequest.objectProperties[i].PROPERTY_VALUE is DateTime)
                      {
                          oCertPlanFinishDateTo = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                      }

                      if (oDataRequest.objectProperties[i].PROPERTY.ToUpper().ToString().Equals("DISTRIBUTION_INTERVAL") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                      {
                          lToCalculation = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                      }

                      if (oDataRequest.objectProperties[i].PROPERTY.ToUpper().ToString().Equals("WEEK_START") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                      {
                          sDistrWeek = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                          sDistrWeek = sDistrWeek.Length > 0 ? sDistrWeek : "null";
                      }

                      if (oDataRequest.objectProperties[i].PROPERTY.ToUpper().ToString().Equals("DISTRIBUTION_DAY") && oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                      {
                          sDistrDay = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                          sDistrDay = sDistrDay.Length > 0 ? sDistrDay : "null";
                      }
                  }
              }

              // Zero, a negative id, or no ORDER_ID at all (still -1) is rejected here.
              if (lCERA_ID < 1)
              {
                  moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WRENCH_COST, 2), "", -1, -1, "", 1, null, MessageType.UserInfo);
                  moBaton.Messages.ProcessStatus = -1;
                  return oResponse;
              }

              // A window needs both bounds or neither. Supplying only one returns message 74.
              if ((oCertPlanFinishDateFrom != DateTime.MinValue && oCertPlanFinishDateTo == DateTime.MinValue) ||
              (oCertPlanFinishDateFrom == DateTime.MinValue && oCertPlanFinishDateTo != DateTime.MinValue))
              {
                  moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WRENCH_COST, 74), "", -1, -1, "", 1, null, MessageType.UserInfo);
                  moBaton.Messages.ProcessStatus = -1;
                  return oResponse;
              }

              // With neither bound given, the window runs from now to the same day three months
              // on. For example, 15 Jan gives 15 Apr, and AddMonths clamps 30 Nov to 28 or 29 Feb.
              // The time of day is dropped by the formatting below.
              if (oCertPlanFinishDateFrom == DateTime.MinValue)
              {
                  oCertPlanFinishDateFrom = DateTime.Now;
                  oCertPlanFinishDateTo = DateTime.Now.AddMonths(3);
              }

              // Each bound is formatted as day-month-year and wrapped in the
              // *_ZENDAVO_SINGLE_QUOTES_* token rather than a literal quote. BETWEEN includes both
              // ends, so the window keeps certificates dated on either bound day.
              sWhere_PLAN = " AND CERT_PLAN_FINISH_DATE BETWEEN " + "*_ZENDAVO_SINGLE_QUOTES_*" + oCertPlanFinishDateFrom.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*" + " AND " + "*_ZENDAVO_SINGLE_QUOTES_*" + oCertPlanFinishDateTo.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*";
              // The forecast and earned fragments apply the same From and To window to their own
              // date columns, so all three curves cover one period.
              sWhere_FORECAST = " AND CERT_FORECAST_FINISH_DATE BETWEEN " + "*_ZENDAVO_SINGLE_QUOTES_*" + oCertPlanFinishDateFrom.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*" + " AND " + "*_ZENDAVO_SINGLE_QUOTES_*" + oCertPlanFinishDateTo.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*";
              sWhere_EARNED = " AND CERT_ACTUAL_DATE BETWEEN " + "*_ZENDAVO_SINGLE_QUOTES_*" + oCertPlanFinishDateFrom.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*" + " AND " + "*_ZENDAVO_SINGLE_QUOTES_*" + oCertPlanFinishDateTo.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_ZENDAVO_SINGLE_QUOTES_*";


              // The list is positional, so reordering these Add calls changes which value each
              // slot of template 75 receives.
              oParamList = new List<string>();
              oParamList.Add(lCERA_ID.ToString());
              oParamList.Add(sWhere_PLAN);
              oParamList.Add(sWhere_FORECAST);
              oParamList.Add(sWhere_EARNED);
              oParamList.Add(lToCalculation.ToString());
              oParamList.Add(sDistrWeek.ToString());
              oParamList.Add(sDistrDay.ToString());


              // The single result set is labelled CASHFLOW_VOWD in the response.
              oSQLList.Add(new SQLClass { Query = CSQLManager.GetSQL(Modules.WRENCH_COST, 75, oParamList), TableName = "CASHFLOW_VOWD" });

              if (oSQLList.Count > 0)
              {
                  oResponse = oDB.GetData(oSQLList);
              }


          }
          catch (Exception ex)
          {
              // The exception text is placed into message 1. oResponse keeps its default unless
              // GetData had already returned.
              oExceptionList = new List<string>();
              oExceptionList.Add(ex.Message);
              moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WRENCH_COST, 1, oExceptionList), "", -1, -1, "", 1, null, MessageType.UserInfo);
              moBaton.Messages.ProcessStatus = -1;
          }
          finally
          {
              // EndProcess is logged in finally so that it pairs with StartProcess on every exit
              // path, including the validation returns inside try.
              oDiag.WrenchDiagnosis(DiagnosisTrigger.EndProcess);
              oDiag = null;
              oDB = null;
              oExceptionList = null;
              oParamList = null;
              oSQLList = null;
          }
          // Callers must check moBaton.Messages.ProcessStatus, because a failed call returns the
          // default response rather than throwing.
          return oResponse;
      }
      #endregion
    }
}
