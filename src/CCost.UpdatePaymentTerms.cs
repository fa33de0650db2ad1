/*
 * Updates a stored payment term and, optionally, its distribution header. Each non-null field of
 * the incoming contract becomes a SET parameter, numbered SQL templates turn these into at most
 * two statements, and one ExecuteSQL call runs them. A null object or failed validation returns
 * Failure before any SQL is built. After a successful run, a description is taken from the input
 * or read back from the stored row, and the edit is recorded through LogOperation. Exceptions
 * become a cost-module message on moBaton, and diagnostics mark the start and end of the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
	/// <summary>
	/// Provides methods for the maintenance of cost module specific info
	/// </summary>
	public partial class CCost
	{
		/// <summary>
		/// Updates a payment term
		/// </summary>
		/// <param name="oPaymentTerm">Payment term details</param>
		/// <returns>Return status</returns>
		public CEnumerator.ReturnCode UpdatePaymentTerms(Wrench_DataContract.Cost.PaymentTerm oPaymentTerm)
		{
			// Created before the try so the finally block can always fire the EndFunction trigger,
			// including on the early returns below.
			CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
			// Starts as Failure and becomes Success only after ExecuteSQL succeeds, so null input,
			// failed validation, an empty update and exceptions thrown before that point all
			// return Failure.
			CEnumerator.ReturnCode enRC = CEnumerator.ReturnCode.Failure;
			CDBManager oDBManager = null;
			// One variable is reused in turn for the detail SET parameters, the header SET
			// parameters and the key used to look up the description.
			DataSet dstSetParameters = null;
			List<string> strParams = null;
			List<string> strSQLList = null;
			List<string> strWhere = null;
			string strSetClause = string.Empty;
			string strPaymentTermDesc = string.Empty;

			try
			{
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFunction);
				CTools oTools = new CTools(ref moBaton);
				oDBManager = new CDBManager(ref moBaton);

				//NULL payment term object detection
				if (oPaymentTerm == null)
				{
					// Cost message 2 reports the missing object; returning here still runs the
					// finally block.
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 2), "");
					return enRC;
				}

				//validate payment
				if (ValidateUpdatePaymentTerms(oPaymentTerm) != CEnumerator.ReturnCode.Success)
				{
					// Any validation result other than Success stops the update before a parameter
					// or statement is created.
					return enRC;
				}

				//create the SQL statement
				strSQLList = new List<string>();
				// Fresh parameter set for the detail row only; the header block below replaces it
				// so the two updates never share parameters.
				dstSetParameters = new DataSet();

				//Update paymetn term record
				if (oPaymentTerm.paymentTermDetail.PAYMENT_TERM_DESC != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_TERM_DESC", CEnumerator.DBManager.DataTypes.String,
						oPaymentTerm.paymentTermDetail.PAYMENT_TERM_DESC.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.PAYMENT_PERCENTAGE != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_PERCENTAGE", CEnumerator.DBManager.DataTypes.Numeric,
						oPaymentTerm.paymentTermDetail.PAYMENT_PERCENTAGE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.RULE_ID != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "RULE_ID", CEnumerator.DBManager.DataTypes.Integer,
						oPaymentTerm.paymentTermDetail.RULE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.TASK_ID != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer,
						oPaymentTerm.paymentTermDetail.TASK_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.VOWD_PERCENTAGE != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "VOWD_PERCENTAGE", CEnumerator.DBManager.DataTypes.Numeric,
						oPaymentTerm.paymentTermDetail.VOWD_PERCENTAGE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "CERT_PLAN_START_DATE", CEnumerator.DBManager.DataTypes.Date,
						oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "CERT_PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date,
						oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.CERT_PLAN_AMOUNT != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "CERT_PLAN_AMOUNT", CEnumerator.DBManager.DataTypes.Numeric,
						oPaymentTerm.paymentTermDetail.CERT_PLAN_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "CERT_FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.Date,
						oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "CERT_FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.Date,
						oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_AMOUNT != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "CERT_FORECAST_AMOUNT", CEnumerator.DBManager.DataTypes.Numeric,
						oPaymentTerm.paymentTermDetail.CERT_FORECAST_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.CERT_ACTUAL_DATE != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "CERT_ACTUAL_DATE", CEnumerator.DBManager.DataTypes.Date,
						oPaymentTerm.paymentTermDetail.CERT_ACTUAL_DATE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.CERT_ACTUAL_AMOUNT != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "CERT_ACTUAL_AMOUNT", CEnumerator.DBManager.DataTypes.Numeric,
						oPaymentTerm.paymentTermDetail.CERT_ACTUAL_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.CERT_VOWD_AMOUNT != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "CERT_VOWD_AMOUNT", CEnumerator.DBManager.DataTypes.Numeric,
						oPaymentTerm.paymentTermDetail.CERT_VOWD_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.SPENT_PLAN_DATE != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "SPENT_PLAN_DATE", CEnumerator.DBManager.DataTypes.Date,
						oPaymentTerm.paymentTermDetail.SPENT_PLAN_DATE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.SPENT_FORECAST_DATE != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "SPENT_FORECAST_DATE", CEnumerator.DBManager.DataTypes.Date,
						oPaymentTerm.paymentTermDetail.SPENT_FORECAST_DATE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.SPENT_ACTUAL_DATE != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "SPENT_ACTUAL_DATE", CEnumerator.DBManager.DataTypes.Date,
						oPaymentTerm.paymentTermDetail.SPENT_ACTUAL_DATE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.SPENT_AMOUNT != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "SPENT_AMOUNT", CEnumerator.DBManager.DataTypes.Numeric,
						oPaymentTerm.paymentTermDetail.SPENT_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				// IS_BETA_DISTRIBUTED is sent with the Integer tag, like the other flag-style
				// header fields below.
				if (oPaymentTerm.paymentTermDetail.IS_BETA_DISTRIBUTED != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "IS_BETA_DISTRIBUTED", CEnumerator.DBManager.DataTypes.Integer,
						oPaymentTerm.paymentTermDetail.IS_BETA_DISTRIBUTED.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.BUDGET_LINEITEM_ID != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.Integer,
						oPaymentTerm.paymentTermDetail.BUDGET_LINEITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}
				if (oPaymentTerm.paymentTermDetail.VOWD_APPROVAL_DATE != null)
				{
					CSQLManager.MakeParm(ref dstSetParameters, "VOWD_APPROVAL_DATE", CEnumerator.DBManager.DataTypes.Date,
						oPaymentTerm.paymentTermDetail.VOWD_APPROVAL_DATE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
				}


				//prepare the set clause
				strSetClause = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dstSetParameters);
				strWhere = new List<string>();

				// GetSetStatement builds the clause from the parameters using the client time
				// zone; an empty clause means no detail field was supplied, so no detail statement
				// is queued.
				if (strSetClause.Length > 0)
				{
					// Template 1005 receives its arguments by position: the set clause first, then
					// the payment term ID.
					strWhere.Add(strSetClause);
					strWhere.Add(oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString());
					strSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, 1005, strWhere));
				}

				//Update Payment term Distribtuion Header record
				if (oPaymentTerm.paymentTermDistributionHeader != null)
				{
					// Replaces the detail parameters so that only header fields reach the second
					// SET clause.
					dstSetParameters = new DataSet();

					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_DISTRIBUTION", CEnumerator.DBManager.DataTypes.Integer,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_MODE != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.Integer,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_MODE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_LOADING_TYPE != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_LOADING_TYPE", CEnumerator.DBManager.DataTypes.Integer,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_LOADING_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DIST_FROM != null)
					{
						// The distribution range bounds are tagged as dates, as are the other date
						// columns in both blocks.
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_DIST_FROM", CEnumerator.DBManager.DataTypes.Date,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DIST_FROM.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DIST_TO != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_DIST_TO", CEnumerator.DBManager.DataTypes.Date,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DIST_TO.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_ALPHA_VALUE != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_ALPHA_VALUE", CEnumerator.DBManager.DataTypes.Numeric,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_ALPHA_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_BETA_VALUE != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_BETA_VALUE", CEnumerator.DBManager.DataTypes.Numeric,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_BETA_VALUE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_WEEK_START != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_WEEK_START", CEnumerator.DBManager.DataTypes.Integer,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_WEEK_START.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_MONTH_MODE != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_MONTH_MODE", CEnumerator.DBManager.DataTypes.Integer,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_MONTH_MODE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_DATE != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.Date,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_DATE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTED != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_DISTRIBUTED", CEnumerator.DBManager.DataTypes.Integer,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTED.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_INTERVAL != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.Integer,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_INTERVAL.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_MONTH_DAY != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_MONTH_DAY", CEnumerator.DBManager.DataTypes.Integer,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_MONTH_DAY.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_TYPE != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.Integer,
							oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}
					if (oPaymentTerm.paymentTermDistributionHeader.SHOW_CUMULATIVE != null)
					{
						CSQLManager.MakeParm(ref dstSetParameters, "SHOW_CUMULATIVE", CEnumerator.DBManager.DataTypes.Integer,
							oPaymentTerm.paymentTermDistributionHeader.SHOW_CUMULATIVE.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
					}

					//prepare the set clause
					strSetClause = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dstSetParameters);
					// Same pattern as the detail update: an empty header clause queues nothing,
					// even when the header object is present.
					strWhere = new List<string>();

					if (strSetClause.Length > 0)
					{
						strWhere.Add(strSetClause);
						// The header row is keyed by the detail's PAYMENT_TERM_ID; the header
						// object supplies no key of its own.
						strWhere.Add(oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString());
						// Template 1006 is appended after 1005, so when both are present the
						// detail update comes first in the list.
						strSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, 1006, strWhere));
					}
				}

				//execute SQL list
				if (strSQLList.Count > 0)
				{
					// Both queued statements go to a single ExecuteSQL call. When nothing was
					// queued (every field null), enRC stays Failure and this method adds no
					// message.
					if (oDBManager.ExecuteSQL(strSQLList) == CEnumerator.ReturnCode.Success)
					{
						enRC = CEnumerator.ReturnCode.Success;

						// The log text uses the new description when the caller supplied a
						// non-empty one; otherwise it falls back to the value stored in the table.
						if(!string.IsNullOrEmpty(oPaymentTerm.paymentTermDetail.PAYMENT_TERM_DESC))
						{
							strPaymentTermDesc = oPaymentTerm.paymentTermDetail.PAYMENT_TERM_DESC;
						}
						else
						{
							// A new set holding only the PAYMENT_TERM_ID equality serves as the
							// lookup condition.
							dstSetParameters = new DataSet();
							CSQLManager.MakeParm(ref dstSetParameters, "PAYMENT_TERM_ID", CEnumerator.DBManager.DataTypes.Integer,
							oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

							// GetFieldValue fills strPaymentTermDesc through its ref argument; if
							// nothing is written, the log text carries the initial empty string.
							oDBManager.GetFieldValue("COST_COMMITMENT_PAYMENT_TERMS", "PAYMENT_TERM_DESC", ref strPaymentTermDesc, dstSetParameters);
						}

						// Records an EditPaymentTerm operation against the term ID converted to
						// int. enRC is already Success here, so an exception from the lookup or
						// the logging is reported through the catch while the method still returns
						// Success.
						LogOperation(CEnumerator.Cost.Operations.EditPaymentTerm, 
										Convert.ToInt32(oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID), 
											("Payment trem " + strPaymentTermDesc + " has been edited."));
					}
				}
			}
			catch (Exception oEx)
			{
				// The exception text is the single argument of Cost message 1, so the caller sees
				// the error message but no stack trace.
				strParams = new List<string>();
				strParams.Add(oEx.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost, 1, strParams), "");
			}
			finally
			{
				// Runs on every exit path, so each BeginFunction trigger above is paired with an
				// EndFunction.
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
				// The references are cleared after the end trigger has fired; enRC is not touched,
				// so the return below still reports the outcome.
				oDiagnostics = null;
				oDBManager = null;
				strParams = null;
				strSQLList = null;
				dstSetParameters = null;
			}

			// Returns Success only when the SQL ran; every other path returns the initial Failure.
			return enRC;
		}		


	}
}
