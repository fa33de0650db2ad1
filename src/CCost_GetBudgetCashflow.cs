/*
 * Reads an order id, an optional date range and two distribution settings from a request's
 * property list, checks them, and runs one budget cashflow query through the database manager,
 * returning its result under the table name CASHFLOW_BUDGET. A failed check adds an
 * invalid-parameter message to moBaton, sets its process status and returns null. An exception
 * adds an application-error message instead. Diagnostic IN and OUT calls bracket the whole run.
 */
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace PelvaNix
{
	public partial class CCost
	{
		public DataResponse GetBudgetCashflow(DataRequest oDataRequest)
		{
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
			CDBManager oDB = null;
			List<string> lsParams = null;
			List<string> lsParams2 = null;
			DataResponse oRes = null;
			List<ProcessDetail> loError = new List<ProcessDetail>();
			CUtility oUtil = new CUtility(ref moBaton);
			string lsErrMsg = string.Empty;

			List<SQLClass> loSQLList = null;

			long lnOrderId = -1;
			DateTime ldFromDate = DateTime.MinValue;
			DateTime ldToDate = DateTime.MinValue;
			long lnCustomerUid = -1;
			// These start as the text "null" so the SQL parameter still carries that literal when
			// no valid value arrives.
			string lsMonthNumber = "null";
			string lsDateNumber = "null";

			string lsFromDateRangeFilter = string.Empty;
			string lsToDateRangeFilter = string.Empty;
			long lnMonthNumber = -1;
			long lnDateNumber = -1;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);

				oDB = new CDBManager(ref moBaton);
				loSQLList = new List<SQLClass>();

				#region UNPACK Data Contract

				if (oDataRequest.objectProperties == null || oDataRequest.objectProperties.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCOST, (int)CEnumerator.CommonMessage.INVALID_PARAMETERS));
					moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.INVALIDPARAM;
					return oRes;
				}

				// Names are matched after ToUpper, so case does not matter. A value of the wrong
				// runtime type is ignored. When a name repeats, a later valid entry overwrites an
				// earlier one.
				for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
				{
					if (oDataRequest.objectProperties[i].PROPERTY is string)
					{
						if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "ORDER_ID")
						{
							if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
							{
								lnOrderId = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
							}
						}

						if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "FROM_DATE")
						{
							if (oDataRequest.objectProperties[i].PROPERTY_VALUE is DateTime)
							{
								ldFromDate = (DateTime)oDataRequest.objectProperties[i].PROPERTY_VALUE;
							}
						}

						if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "TO_DATE")
						{
							if (oDataRequest.objectProperties[i].PROPERTY_VALUE is DateTime)
							{
								ldToDate = (DateTime)oDataRequest.objectProperties[i].PROPERTY_VALUE;
							}
						}

						if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "DISTRIBUTION_INTERVAL")
						{
							if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
							{
								lnCustomerUid = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
							}
						}

						if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "WEEK_START")
						{
							if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
							{
								// Only 1 through 7 becomes text. For example, 9 leaves
								// lsMonthNumber at "null", or at the value from an earlier
								// WEEK_START entry, while lnMonthNumber holds 9.
								lnMonthNumber = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
								if (lnMonthNumber >= 1 && lnMonthNumber <= 7)
								{
									lsMonthNumber = lnMonthNumber.ToString();
								}
								lsMonthNumber = lsMonthNumber.Length > 0 ? lsMonthNumber : "null";
							}
						}

						if (oDataRequest.objectProperties[i].PROPERTY.ToString().ToUpper() == "DISTRIBUTION_DAY")
						{
							if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
							{
								lnDateNumber = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
								// Same rule as WEEK_START, with the range 1 through 31.
								if (lnDateNumber >= 1 && lnDateNumber <= 31)
								{
									lsDateNumber = lnDateNumber.ToString();
								}
								lsDateNumber = lsDateNumber.Length > 0 ? lsDateNumber : "null";
							}
						}
					}
				}

				// The order id is required, so a missing entry (still -1) or a value below 1 stops
				// here.
				if (lnOrderId < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCOST, (int)CEnumerator.CommonMessage.INVALID_PARAMETERS));
					moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.INVALIDPARAM;
					return oRes;
				}

				// The dates must come as a pair: exactly one of them set returns with message 74.
				if ((ldFromDate != DateTime.MinValue && ldToDate == DateTime.MinValue) || (ldFromDate == DateTime.MinValue && ldToDate != DateTime.MinValue))
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCOST, 74));
					moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.INVALIDPARAM;
					return oRes;
				}

				// With neither date given, the range runs from now to three months from now,
				// keeping the current time of day.
				if (ldFromDate == DateTime.MinValue)
				{
					ldFromDate = DateTime.Now;
					ldToDate = DateTime.Now.AddMonths(3);
				}

				// The date is formatted dd-MMM-yyyy with the invariant culture, so month
				// abbreviations don't follow the server culture. Each date is wrapped in the
				// marker token. This filter applies the range to BUDGET_DIST_DATE, and the next
				// one applies the same range to SPENT_ACTUAL_DATE.
				lsFromDateRangeFilter = " AND BUDGET_DIST_DATE BETWEEN " + "*_NCS_SINGLE_QUOTES_*"
										+ ldFromDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*" + " AND " + "*_NCS_SINGLE_QUOTES_*"
										+ ldToDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*";

				lsToDateRangeFilter = " AND SPENT_ACTUAL_DATE BETWEEN " + "*_NCS_SINGLE_QUOTES_*"
										+ ldFromDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*" + " AND " + "*_NCS_SINGLE_QUOTES_*"
										+ ldToDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture) + "*_NCS_SINGLE_QUOTES_*";

				#endregion
				#region Build SQL

				// The parameters are positional for the GET_BUDGET_CASHFLOW template: order id,
				// the two date filters, the DISTRIBUTION_INTERVAL value (-1 when absent), then the
				// WEEK_START and DISTRIBUTION_DAY text.
				lsParams2 = new List<string>();
				lsParams2.Add(lnOrderId.ToString());
				lsParams2.Add(lsFromDateRangeFilter);
				lsParams2.Add(lsToDateRangeFilter);
				lsParams2.Add(lnCustomerUid.ToString());
				lsParams2.Add(lsMonthNumber.ToString());
				lsParams2.Add(lsDateNumber.ToString());

				loSQLList.Add(new SQLClass()
				{
					Query = CSQLManager.GetSQL(CEnumerator.Modules.CCOST, (int)CEnumerator.SQL.GET_BUDGET_CASHFLOW, lsParams2),
					TableName = "CASHFLOW_BUDGET"
				});

				if (loSQLList.Count > 0)
				{
					oRes = oDB.GetData(loSQLList, false);
				}

				#endregion
			}
			catch (Exception ex)
			{
				// The process status is not changed here, and oRes stays null unless GetData had
				// already returned.
				lsParams = new List<string>();
				lsParams.Add(ex.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCOST, (int)CEnumerator.CommonMessage.APP_ERROR, lsParams));
			}
			finally
			{
				// The finally block also runs on the early validation returns, so the OUT
				// diagnosis is logged for those exits too.
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
				oDiag = null;
				oDB = null;
				lsParams = null;
				lsParams2 = null;
				loSQLList = null;
			}

			return oRes;
		}
	}
}
