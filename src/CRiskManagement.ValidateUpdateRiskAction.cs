/*
 * Validates a request to update a stored risk action and returns Success or UnKnownFailure,
 * explaining each problem through moBaton.Messages. It first loads the stored action row and its
 * actionee rows in one batch, then stops early on a null request, an unknown action or a closed
 * action. After that, every check runs and only clears a shared validity flag, so one call can
 * report several problems at once. The checks are the actionee edit rights, name uniqueness within
 * the risk, priority and mode values, response versus closing, and due-date bounds. As a side
 * effect, the stored RISK_ID is written back into the request object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.Eventing.Reader;
using System.Data;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System.Data.SqlTypes;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Wrench_MessageBank;
using Wrench_SQLBank;
using RiskManagement = Wrench_DataContract.RiskManagement;

namespace PelvaNix
{
	public partial class CRiskManagement
	{
		#region UPDATE
		/// <summary>
		/// Returns Success only when every check passes. Each failure path adds at least one
		/// message, and exceptions are reported as an update failure rather than thrown.
		/// </summary>
		private CEnumerator.ReturnCode ValidateUpdateRiskAction(RiskManagement.RiskActionDetail oUpdateRiskAction)
		{
			// Starts as failure, so the early returns and the catch path report failure without
			// assigning it again.
			CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.UnKnownFailure;

			CDiagnostics oDiagn = new CDiagnostics(ref moBaton);
			CDBManager oDB = null;
			List<string> saParameterValuePair = null;
			List<string> MessageValue = null;
			CTools oTool = null;
			DataSet dsRAMaster = null;
			DataSet dsRAParms = null;
			DataRow[] drRAParms = null;
			DateTime ActionDueDate, EntiyDueDate, EntityEndDate, StartDate;
			EntityEndDate = DateTime.MinValue;
			EntiyDueDate = DateTime.MinValue;
			StartDate = DateTime.MinValue;
			ActionDueDate = DateTime.MinValue;

			// The validity flag only ever goes from true to false. The date flags record which
			// dates parsed, so a bound is enforced only when both of its dates are known.
			bool bIsRAValid = true;
			bool bOverallGraceDate = false;
			bool bActionDueDateFlag = false;
			bool bOverallEndDateFlag = false;
			bool startdateflag = false;
            List<Wrench_DataContract.Utilities.SQL> loSQLs = null;
            int iStatus = -1;
            try
            {
                oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entering);

                #region INITIAL VALIDATIONS
                // Both the wrapper and its inner action must be present; otherwise the method
                // fails before any database work.
                if (oUpdateRiskAction == null || oUpdateRiskAction.riskAction == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ValidateRiskAction, null, 1));
                    return oReturnCode;
                }
                #endregion
                oDB = new CDBManager(ref moBaton);
                oTool = new CTools(ref moBaton);
                saParameterValuePair = new List<string>();
                // The action ID must have a value, since reading Value on an empty nullable throws
                // and lands in the catch block as an update failure. The same parameter list feeds
                // both queries below.
                saParameterValuePair.Add(oUpdateRiskAction.riskAction.RISK_ACTION_ID.Value.ToString());           
                loSQLs = new List<Wrench_DataContract.Utilities.SQL>();
				// The first query becomes table 0 and is expected to hold at most one row: the
				// action, with its risk owner, creator, dates and current field values.
				loSQLs.Add(new Wrench_DataContract.Utilities.SQL
				{
					Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, CEnumerator.Risk._RiskActionQueries.Selectriskactionbasedonid), "RISK_ID,RISK_ACTION_STATUS,RISK_OWNER,RISK_CREATED_BY,RISK_DUE_DATE,END_DATE,RISK_ACTION_RESPONSE,RISK_ACTION_NAME,RISK_ACTION_COMMENTS,RISK_ACTION_DESC,RISK_ACTION_PRIORITY,RISK_ACTION_MODE,RISK_ACTION_DUE_DATE,START_DATE"),
					Parameter = saParameterValuePair
				});
				// The second query becomes table 1, the action's actionees. It is used only when
				// the caller is neither owner nor creator.
				loSQLs.Add(new Wrench_DataContract.Utilities.SQL
				{
					Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.RiskManagement, CEnumerator.Risk._RiskActionQueries.GetInvolvedActioneesbasedonactionid), "ACTIONEE,RISK_ACTIONEE_STATUS"),
					Parameter = saParameterValuePair
				});


				dsRAMaster = new DataSet();
				dsRAMaster = oDB.GetData(loSQLs,false);

				// A missing result or an empty table 0 means the action could not be read, so the
				// method stops here.
				if (dsRAMaster == null || dsRAMaster.Tables.Count < 1 || dsRAMaster.Tables[0].Rows.Count < 1)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskProcessSteps.AccessRiskActionFailed, null, 1));
					return oReturnCode;
				}

				// Copies the parent risk ID into the request because the name-uniqueness check
				// further down filters on it. The cast throws if the column is DBNull.
				oUpdateRiskAction.riskAction.RISK_ID = (int)dsRAMaster.Tables[0].Rows[0]["RISK_ID"];

				// If the status text does not parse, TryParse sets iStatus to 0 rather than
				// leaving it at -1.
				int.TryParse(dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_STATUS"].ToString(), out iStatus);

				// A closed action cannot be edited at all, so the method returns before any other
				// check runs.
				if (iStatus == (int)CEnumerator.Risk.RiskActionStatus.Closed)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ClosedRiskActionCannotEdited, null, 1));
					return oReturnCode;
				}

				// A caller who is neither the risk owner nor the creator may only act as an
				// actionee. Actionees may send fields, but each sent field must equal the stored
				// value.
				if (moBaton.iUserId != (int)dsRAMaster.Tables[0].Rows[0]["RISK_OWNER"] && moBaton.iUserId != (int)dsRAMaster.Tables[0].Rows[0]["RISK_CREATED_BY"])
				{
					// The DataTable filter finds the caller's ID in the ACTIONEE column. A caller
					// not listed there is rejected outright in the else branch.
					drRAParms = dsRAMaster.Tables[1].Select("ACTIONEE =" + moBaton.iUserId.ToString());
					if (drRAParms != null && drRAParms.Length > 0)
					{
						// The same rule applies to each field below. If the stored value is empty,
						// any sent value counts as a change. The Contains guard makes sure that
						// the "not allowed" message appears only once, however many fields differ.
						if (!string.IsNullOrEmpty(oUpdateRiskAction.riskAction.RISK_ACTION_NAME))
						{
							if (dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_NAME"].ToString().Length > 0)
							{
								if (oUpdateRiskAction.riskAction.RISK_ACTION_NAME != dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_NAME"].ToString())
								{
									if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
									bIsRAValid = false;
								}
							}
							else
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
								bIsRAValid = false;
							}
						}

						// Comments are checked whenever they are non-null, so an empty string
						// still counts as sent. For example, "" against a stored "ok" differs, and
						// "" against an empty stored value also fails.
						if (oUpdateRiskAction.riskAction.RISK_ACTION_COMMENTS != null)
						{
							if (dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_COMMENTS"].ToString().Length > 0)
							{
								if (oUpdateRiskAction.riskAction.RISK_ACTION_COMMENTS != dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_COMMENTS"].ToString())
								{
									if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
									bIsRAValid = false;
								}
							}
							else
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
								bIsRAValid = false;
							}
						}

						// Description follows the same non-null rule as comments, unlike the name,
						// which is skipped when it is empty.
						if (oUpdateRiskAction.riskAction.RISK_ACTION_DESC != null)
						{
							if (dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_DESC"].ToString().Length > 0)
							{
								if (oUpdateRiskAction.riskAction.RISK_ACTION_DESC != dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_DESC"].ToString())
								{
									if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
									bIsRAValid = false;
								}
							}
							else
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
								bIsRAValid = false;
							}
						}

						if (oUpdateRiskAction.riskAction.RISK_ACTION_DUE_DATE.HasValue)
						{
							if (dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_DUE_DATE"].ToString().Length > 0)
							{
								// If either TryParse fails, its date becomes DateTime.MinValue,
								// and the comparison below uses that value.
								DateTime.TryParse(dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_DUE_DATE"].ToString(), out EntiyDueDate);
								DateTime.TryParse(oUpdateRiskAction.riskAction.RISK_ACTION_DUE_DATE.Value.ToString(), out ActionDueDate);
								// Comparing minute-formatted strings ignores seconds. For example,
								// 10:30:15 and 10:30:59 on the same day match, while 10:30 and
								// 10:31 do not.
								if (ActionDueDate.ToString("dd-MM-yyyy HH:mm") != EntiyDueDate.ToString("dd-MM-yyyy HH:mm"))
								{
									if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
									bIsRAValid = false;
								}
							}
							else
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
								bIsRAValid = false;
							}
						}

						// Priority counts as sent only when it is greater than zero, so null or 0
						// means it was left unchanged.
						if (oUpdateRiskAction.riskAction.RISK_ACTION_PRIORITY.HasValue && oUpdateRiskAction.riskAction.RISK_ACTION_PRIORITY.Value > 0)
						{
							if (dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_PRIORITY"].ToString().Length > 0)
							{
								// The stored column is cast to int, so a non-int value in that
								// column throws into the catch block.
								if (oUpdateRiskAction.riskAction.RISK_ACTION_PRIORITY != (int)dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_PRIORITY"])
								{
									if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
									bIsRAValid = false;
								}
							}
							else
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
								bIsRAValid = false;
							}
						}

						// Mode uses the same greater-than-zero rule as priority.
						if (oUpdateRiskAction.riskAction.RISK_ACTION_MODE.HasValue && oUpdateRiskAction.riskAction.RISK_ACTION_MODE.Value > 0)
						{
							if (dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_MODE"].ToString().Length > 0)
							{
								if (oUpdateRiskAction.riskAction.RISK_ACTION_MODE != (int)dsRAMaster.Tables[0].Rows[0]["RISK_ACTION_MODE"])
								{
									if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
										moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
									bIsRAValid = false;
								}
							}
							else
							{
								if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1)))
									moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
								bIsRAValid = false;
							}
						}
					}
					else
					{
						// The caller owns nothing and is not an actionee, so any update is
						// refused.
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActioneeNotallowedtoupdateactiondue, null, 1));
						bIsRAValid = false;
					}
				}


				// The name-uniqueness check applies to every caller, owners included. It counts
				// other actions (ID not equal) under the same risk that have this exact name, and
				// any match rejects the update.
				if (!string.IsNullOrEmpty(oUpdateRiskAction.riskAction.RISK_ACTION_NAME))
				{
					dsRAParms = new DataSet();
					CSQLManager.MakeParm(ref dsRAParms, "RISK_ACTION_NAME", CEnumerator.DBManager.DataTypes.e_VarChar, oUpdateRiskAction.riskAction.RISK_ACTION_NAME, CEnumerator.DBManager.DBOperators.e_EqualTo);

					CSQLManager.MakeParm(ref dsRAParms, "RISK_ACTION_ID", CEnumerator.DBManager.DataTypes.e_Int, oUpdateRiskAction.riskAction.RISK_ACTION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.e_NotEqualTo);

					CSQLManager.MakeParm(ref dsRAParms, "RISK_ID", CEnumerator.DBManager.DataTypes.e_Int, oUpdateRiskAction.riskAction.RISK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.e_EqualTo);

					if (oDB.GetRowCount("RISK_ACTION", "RISK_ACTION_ID", dsRAParms) > 0)
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.RiskActionExists, null, 1));
						bIsRAValid = false;
					}
				}

				// A priority above zero must be a value defined in the priority enum. For example,
				// 99 is rejected unless the enum defines 99.
				if (oUpdateRiskAction.riskAction.RISK_ACTION_PRIORITY.HasValue && oUpdateRiskAction.riskAction.RISK_ACTION_PRIORITY.Value > 0)
				{
					if (!Enum.IsDefined(typeof(CEnumerator.Risk.RiskActionPriority), oUpdateRiskAction.riskAction.RISK_ACTION_PRIORITY.Value))
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.Invalidactionpriority, null, 1));
						bIsRAValid = false;
					}
				}

				// Mode is checked against its own enum in the same way.
				if (oUpdateRiskAction.riskAction.RISK_ACTION_MODE.HasValue && oUpdateRiskAction.riskAction.RISK_ACTION_MODE.Value > 0)
				{
					if (!Enum.IsDefined(typeof(CEnumerator.Risk.RiskActionMode), oUpdateRiskAction.riskAction.RISK_ACTION_MODE.Value))
					{
						moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.Invalidactionmode, null, 1));
						bIsRAValid = false;
					}
				}

				// A response is accepted only together with a request to close; sending a response
				// with ADD_AS_CLOSED equal to 0 is rejected.
				if (!string.IsNullOrEmpty(oUpdateRiskAction.riskAction.RISK_ACTION_RESPONSE) && oUpdateRiskAction.riskAction.ADD_AS_CLOSED == 0)
				{
					moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.MoreFieldsToCloseRiskAction, null, 1));
					bIsRAValid = false;
				}

				DateTime.TryParse(oTool.GetDate(CEnumerator.TimeAccuracy.DateWithoutTime, false, CEnumerator.Utilities.CustomDateFormat.SQLDBCompatibleDateTime), out StartDate);

				if (oUpdateRiskAction.riskAction.RISK_ACTION_DUE_DATE.HasValue)
				{
					// A due date equal to DateTime.MinValue is treated as no date, so every bound
					// check below is skipped.
					if (oUpdateRiskAction.riskAction.RISK_ACTION_DUE_DATE.Value > DateTime.MinValue)
					{
						if (DateTime.TryParse(oUpdateRiskAction.riskAction.RISK_ACTION_DUE_DATE.Value.ToString(), out ActionDueDate))
							bActionDueDateFlag = true;

						// An empty or unparsable risk due date leaves its flag false, so the
						// grace-date bound is skipped instead of failing.
						if (dsRAMaster.Tables[0].Rows[0]["RISK_DUE_DATE"].ToString().Length > 0 && DateTime.TryParse(dsRAMaster.Tables[0].Rows[0]["RISK_DUE_DATE"].ToString(), out EntiyDueDate))
							bOverallGraceDate = true;

						if (dsRAMaster.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0 && DateTime.TryParse(dsRAMaster.Tables[0].Rows[0]["END_DATE"].ToString(), out EntityEndDate))
							bOverallEndDateFlag = true;

						if (bActionDueDateFlag && bOverallEndDateFlag)
						{
							// Only the date parts are compared, so a due time later on the end
							// date itself still passes. For example, an end date of the 10th and a
							// due date of the 10th at 23:00 is allowed, but the 11th is not.
							if (ActionDueDate.Date > EntityEndDate.Date)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.RiskActionduecannotexceedriskenddate, null, 1));
								bIsRAValid = false;
							}
						}

						// StartDate is replaced by the stored start date here. The start bound is
						// applied only when that stored value parses.
						if (dsRAMaster.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0 && DateTime.TryParse(dsRAMaster.Tables[0].Rows[0]["START_DATE"].ToString(), out StartDate))
							startdateflag = true;

						if (bActionDueDateFlag && startdateflag)
						{
							// The due date may fall on the start date but not on any day before
							// it.
							if (ActionDueDate.Date < StartDate.Date)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActionDueDatecannotbelessthanActionStarDate, null, 1));
								bIsRAValid = false;
							}
						}

						if (bActionDueDateFlag && bOverallGraceDate)
						{
							// The due date must not pass the risk's own due date, again compared
							// by date only.
							if (ActionDueDate.Date > EntiyDueDate.Date)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.ActionDueDatecannotexceedOverAllGraceDate, null, 1));
								bIsRAValid = false;
							}
						}
					}
				}

				// Success requires that no check above cleared the flag. Messages added by earlier
				// checks remain even when this is reached.
				if (bIsRAValid)
					oReturnCode = CEnumerator.ReturnCode.Success;
			}
			catch (Exception exc)
			{
				// The exception text is passed as the message's parameter so that the failure
				// reason reaches the caller.
				MessageValue = new List<string>();
				MessageValue.Add(exc.Message);
				moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RiskManagement, (int)CEnumerator.Risk._RiskActionProcessSteps.UpdateRiskActionFailed, MessageValue, 1));
			}
			finally
			{
				// The finally block runs on every path, early returns included, so the exit
				// diagnosis is always logged.
				oDiagn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exiting);
				oDiagn = null;
				oDB = null;
				MessageValue = null;
				oTool = null;
				dsRAMaster = null;
				saParameterValuePair = null;
                loSQLs = null;
            }

            // Reached after the try or the catch block; it returns Success or the initial
            // UnKnownFailure.
            return oReturnCode;
		}
        #endregion
	}
}
