/*
 * Checks each row of a rule-attribute table against rules chosen by its ATTRIBUTE_ID. Some values
 * must exist in a database lookup table, counted through CDBManager.GetRowCount, and others must
 * fall in a fixed set of integers. Each failed check adds an error to the shared moBaton message
 * list and then appends a row to the caller's error table through CTools.FillProcessDetails, using
 * that message's text. Checking goes on after a failure, so every bad row in one call is reported.
 * An exception ends the loop and returns Failure.
 */
#region "Namespace(s)"
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
		/// <summary>
		/// Reads ATTRIBUTE_ID and ATTRIBUTE_VALUE on every row without checking that those columns
		/// exist. RULE_ID, PROCESS_ID, RULE_DESCRIPTION and RULE_SET_ID are optional. iOrderID is
		/// the process ID only when there is no PROCESS_ID column. iOperation decides how a stage
		/// row finds its team: 9 matches on description and 22 matches on rule ID.
		/// </summary>
		private Wrench_Shared.CEnumerator.ReturnCode ValidateAttributes(DataTable oDtAttributeDetails, int iOrderID, int iObjectID, string sObjectDesc, string sErrorReason, int iOperation, ref DataTable oDtErrorDetails)
        {
            List<string> _loListMessageParams = null;
            // Starts as Failure, so the only way to return Success is to finish the loop with no
            // failed check.
            Wrench_Shared.CEnumerator.ReturnCode _leRC = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager _loDBManager;
            CTools oTools;
            int _liWFTeamID = 0;
            // Holds the process ID of the current row; each row either parses PROCESS_ID or falls
            // back to iOrderID before it is used.
            int _liProcessID = -1;
            DataSet _loDs = null;
            // Cleared by any failed check and never set back, so one bad row makes the whole call
            // return Failure.
            bool _lbValidation = true;
            DataRow[] oTeamDataRows = null;

            try
            {
                // Paired with the End trigger in the finally block, so the diagnosis is closed on
                // both the success path and the exception path.
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                oTools = new CTools(ref moBaton);
                _loDBManager = new CDBManager(ref moBaton);
                for (int row = 0; row < oDtAttributeDetails.Rows.Count; row++)
                {
                    if (oDtAttributeDetails.Columns.Contains("RULE_ID"))
                    {
                        // Overwrites the object ID passed in, for this row and as the start value
                        // for later rows. A RULE_ID that is not numeric gives 0, not the caller's
                        // value.
                        int.TryParse(oDtAttributeDetails.Rows[row]["RULE_ID"].ToString(), out iObjectID);
                    }
                    if (oDtAttributeDetails.Columns.Contains("PROCESS_ID"))
                    {
                        // A PROCESS_ID that is not numeric leaves 0, not the -1 it started with.
                        int.TryParse(oDtAttributeDetails.Rows[row]["PROCESS_ID"].ToString(), out _liProcessID);
                    }
                    else
                    {
                        _liProcessID = iOrderID;

                    }

                    // When this row's description is empty, the previous description is kept.
                    // Errors for this row are then reported under the last non-empty description,
                    // or under the one passed in.
                    if ((oDtAttributeDetails.Columns.Contains("RULE_DESCRIPTION")) && (oDtAttributeDetails.Rows[row]["RULE_DESCRIPTION"].ToString().Length > 0))
                    {
                        sObjectDesc = oDtAttributeDetails.Rows[row]["RULE_DESCRIPTION"].ToString();
                    }
                    // Rows with an empty ID or value are skipped with no error. int.Parse on an
                    // ATTRIBUTE_ID that is not numeric throws, which ends the loop through the
                    // catch block.
                    if ((oDtAttributeDetails.Rows[row]["ATTRIBUTE_ID"].ToString().Length > 0) && (oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString().Length > 0))
                    {
                        // Attribute 1 is a team: the value must match a WF_TEAM_ID in WF_TEAM_MST.
                        if ((int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_ID"].ToString()) == 1))
                        {
                            int.TryParse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString(), out _liWFTeamID);
                            _loDs = new DataSet();
                            CSQLManager.MakeParm(ref _loDs, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.DBMS_INT, oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.DBMS_OPERATOR_EQUAL);
                            // A count of zero means no matching row, so the value is rejected.
                            if (_loDBManager.GetRowCount("WF_TEAM_MST", "WF_TEAM_ID", _loDs) == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CNT_MODULES_BIZLOGIC, (int)CEnumerator.MessageType.ERR_INVALID_TEAM, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                // Reads the last message in the list, which is the one just added
                                // above. The message must be added first so the error row carries
                                // its text.
                                oTools.FillProcessDetails(oDtErrorDetails, _liProcessID, sErrorReason, CEnumerator.Objects.RULE_SET, iObjectID, sObjectDesc, Wrench_Shared.CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                _lbValidation = false;
                            }
                        }
                        // Attribute 2 is a stage name. Its team comes from another row of the same
                        // table whose ATTRIBUTE_ID is ATTRIBUTE_FOR_TEAM.
                        if ((int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_ID"].ToString()) == 2))
                        {
                            // Reset so that a team found for an earlier row does not carry over
                            // when no team row matches this one.
                            _liWFTeamID = 0;
                            if (iOperation == 9)
                            {
                                if (!oDtAttributeDetails.Columns.Contains("RULE_SET_ID"))
                                {
                                    // Matches the team row by rule description alone when the
                                    // table has no RULE_SET_ID column. The description goes
                                    // through CompileSQL because it sits inside quotes in the
                                    // filter. This path reads RULE_DESCRIPTION, so that column
                                    // must exist here.
                                    oTeamDataRows = oDtAttributeDetails.Select(string.Concat("ATTRIBUTE_ID =", (int)CEnumerator.LCStatus.ATTRIBUTE_FOR_TEAM, "AND RULE_DESCRIPTION= '", oTools.CompileSQL(oDtAttributeDetails.Rows[row]["RULE_DESCRIPTION"].ToString()), "'"));
                                }
                                else
                                {
                                    // With RULE_SET_ID present, the filter also adds it unquoted.
                                    // For example, description Alpha in rule set 5 matches only
                                    // team rows with that description and RULE_SET_ID = 5.
                                    oTeamDataRows = oDtAttributeDetails.Select(string.Concat("ATTRIBUTE_ID =", (int)CEnumerator.LCStatus.ATTRIBUTE_FOR_TEAM, "AND RULE_DESCRIPTION= '", oTools.CompileSQL(oDtAttributeDetails.Rows[row]["RULE_DESCRIPTION"].ToString()), "' AND RULE_SET_ID = " + oDtAttributeDetails.Rows[row]["RULE_SET_ID"].ToString()));
                                }
                                if (oTeamDataRows != null && oTeamDataRows.Length > 0)
                                {
                                    // Only the first matching team row is used. A team value that
                                    // is not numeric leaves 0, which leads to the check that is
                                    // not tied to a team.
                                    int.TryParse(oTeamDataRows[0]["ATTRIBUTE_VALUE"].ToString(), out _liWFTeamID);
                                }
                            }
                            else if (iOperation == 22)
                            {
                                // For operation 22 the team row is matched by this row's RULE_ID.
                                // Any other operation value leaves the team ID at 0.
                                oTeamDataRows = oDtAttributeDetails.Select(string.Concat("ATTRIBUTE_ID =", (int)CEnumerator.LCStatus.ATTRIBUTE_FOR_TEAM, "AND RULE_ID= ", oDtAttributeDetails.Rows[row]["RULE_ID"].ToString()));
                                if (oTeamDataRows != null && oTeamDataRows.Length > 0)
                                {
                                    int.TryParse(oTeamDataRows[0]["ATTRIBUTE_VALUE"].ToString(), out _liWFTeamID);
                                }
                            }
                            // With a known team, the stage must exist for that team in
                            // WF_TEAM_STAGE_DET, matched on both WF_TEAM_ID and STAGE_NAME.
                            if (_liWFTeamID > 0)
                            {
                                _loDs = new DataSet();
                                CSQLManager.MakeParm(ref _loDs, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.DBMS_INT, _liWFTeamID.ToString(), CEnumerator.DBManager.DBOperators.DBMS_OPERATOR_EQUAL);
                                CSQLManager.MakeParm(ref _loDs, "STAGE_NAME", CEnumerator.DBManager.DataTypes.DBMS_VARCHAR, oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.DBMS_OPERATOR_EQUAL);
                                if (_loDBManager.GetRowCount("WF_TEAM_STAGE_DET", "STAGE_NAME", _loDs) == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CNT_MODULES_BIZLOGIC, (int)CEnumerator.MessageType.ERR_INVALID_TEAM_STAGE, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    oTools.FillProcessDetails(oDtErrorDetails, _liProcessID, sErrorReason, CEnumerator.Objects.RULE_SET, iObjectID, sObjectDesc, Wrench_Shared.CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                    _lbValidation = false;
                                }
                            }
                            else
                            {
                                // With no team found, the stage name only has to exist for some
                                // team in WF_TEAM_STAGE_DET.
                                _loDs = new DataSet();
                                CSQLManager.MakeParm(ref _loDs, "STAGE_NAME", CEnumerator.DBManager.DataTypes.DBMS_VARCHAR, oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.DBMS_OPERATOR_EQUAL);
                                if (_loDBManager.GetRowCount("WF_TEAM_STAGE_DET", "STAGE_NAME", _loDs) == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CNT_MODULES_BIZLOGIC, (int)CEnumerator.MessageType.ERR_INVALID_TEAM_STAGE, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                    oTools.FillProcessDetails(oDtErrorDetails, _liProcessID, sErrorReason, CEnumerator.Objects.RULE_SET, iObjectID, sObjectDesc, Wrench_Shared.CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                    _lbValidation = false;
                                }
                            }
                        }
                        // Attribute 3 must be a STATUS_CODE in LIFECYCLE_STATUS_MASTER.
                        if ((int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_ID"].ToString()) == 3))
                        {
                            _loDs = new DataSet();
                            CSQLManager.MakeParm(ref _loDs, "STATUS_CODE", CEnumerator.DBManager.DataTypes.DBMS_VARCHAR, oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.DBMS_OPERATOR_EQUAL);
                            if (_loDBManager.GetRowCount("LIFECYCLE_STATUS_MASTER", "STATUS_CODE", _loDs) == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CNT_MODULES_BIZLOGIC, (int)CEnumerator.MessageType.ERR_INVALID_STAT, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                oTools.FillProcessDetails(oDtErrorDetails, _liProcessID, sErrorReason, CEnumerator.Objects.RULE_SET, iObjectID, sObjectDesc, Wrench_Shared.CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                _lbValidation = false;
                            }
                        }
                        // Attribute 4 must be an APP_STAT_CODE in APPROV_STAT_MSTR. A failure here
                        // is reported with the ERR_INVALID_COND message.
                        if ((int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_ID"].ToString()) == 4))
                        {
                            _loDs = new DataSet();
                            CSQLManager.MakeParm(ref _loDs, "APP_STAT_CODE", CEnumerator.DBManager.DataTypes.DBMS_VARCHAR, oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.DBMS_OPERATOR_EQUAL);
                            if (_loDBManager.GetRowCount("APPROV_STAT_MSTR", "APP_STAT_CODE", _loDs) == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CNT_MODULES_BIZLOGIC, (int)CEnumerator.MessageType.ERR_INVALID_COND, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                oTools.FillProcessDetails(oDtErrorDetails, _liProcessID, sErrorReason, CEnumerator.Objects.RULE_SET, iObjectID, sObjectDesc, Wrench_Shared.CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                _lbValidation = false;
                            }
                        }
                        // Attribute 5 must be an INTR_STAT_CODE in INT_STAT_MSTR.
                        if ((int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_ID"].ToString()) == 5))
                        {
                            _loDs = new DataSet();
                            CSQLManager.MakeParm(ref _loDs, "INTR_STAT_CODE", CEnumerator.DBManager.DataTypes.DBMS_VARCHAR, oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.DBMS_OPERATOR_EQUAL);
                            if (_loDBManager.GetRowCount("INT_STAT_MSTR", "INTR_STAT_CODE", _loDs) == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CNT_MODULES_BIZLOGIC, (int)CEnumerator.MessageType.ERR_INVALID_INTR_STAT, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                oTools.FillProcessDetails(oDtErrorDetails, _liProcessID, sErrorReason, CEnumerator.Objects.RULE_SET, iObjectID, sObjectDesc, Wrench_Shared.CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                _lbValidation = false;
                            }
                        }

						// Value 7 is RiskMngmnt
						if ((int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_ID"].ToString()) == 7))
						{
							// Only 0 or 1 are accepted; for example, 2 adds
							// ERR_INVALID_RISKMANAGE_VAL. A value that is not numeric makes
							// int.Parse throw, so the method returns Failure with a system error,
							// and the rows after it are not checked.
							if (int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString()) != 0 && int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString()) != 1)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CNT_MODULES_BIZLOGIC, (int)CEnumerator.MessageType.ERR_INVALID_RISKMANAGE_VAL, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
								oTools.FillProcessDetails(oDtErrorDetails, _liProcessID, sErrorReason, CEnumerator.Objects.RULE_SET, iObjectID, sObjectDesc, Wrench_Shared.CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
								_lbValidation = false;
							}
						}

						if ((int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_ID"].ToString()) == 8))
						{
							// Accepts only the integers 1 through 6. For example, 0 or 7 adds
							// ERR_INTR_FLAG. A value that is not numeric throws, as for attribute
							// 7.
							if (int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString()) != 1 && int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString()) != 2 && int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString()) != 3 && int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString()) != 4 && int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString()) != 5 && int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString()) != 6)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CNT_MODULES_BIZLOGIC, (int)CEnumerator.MessageType.ERR_INTR_FLAG, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
								oTools.FillProcessDetails(oDtErrorDetails, _liProcessID, sErrorReason, CEnumerator.Objects.RULE_SET, iObjectID, sObjectDesc, Wrench_Shared.CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
								_lbValidation = false;
							}
						}

						if ((int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_ID"].ToString()) == 10) && (oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString().Length > 0))
						{
							int _liAttributeValue = int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString());
							// The allowed set is 0, 1, 4, 6, 10, 11 and 12. For example, 5 or 7
							// adds ERR_INVALID_ATTRIBUTE_VAL.
							if (_liAttributeValue != 4 && _liAttributeValue != 6 && _liAttributeValue != 1 && _liAttributeValue != 11 && _liAttributeValue != 0 && _liAttributeValue != 10 && _liAttributeValue != 12)
							{
								moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CNT_MODULES_BIZLOGIC, (int)CEnumerator.MessageType.ERR_INVALID_ATTRIBUTE_VAL, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
								oTools.FillProcessDetails(oDtErrorDetails, _liProcessID, sErrorReason, CEnumerator.Objects.RULE_SET, iObjectID, sObjectDesc, Wrench_Shared.CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
								_lbValidation = false;
							}
						}

                        // Value 9 is Genology Key
                        if ((int.Parse(oDtAttributeDetails.Rows[row]["ATTRIBUTE_ID"].ToString()) == 9))
                        {
                            // Attribute 9 must be a GENO_KEY in the GENEALOGY table. Attribute IDs
                            // with no branch here, such as 6, pass with no check.
                            _loDs = new DataSet();
                            CSQLManager.MakeParm(ref _loDs, "GENO_KEY", CEnumerator.DBManager.DataTypes.DBMS_VARCHAR, oDtAttributeDetails.Rows[row]["ATTRIBUTE_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.DBMS_OPERATOR_EQUAL);
                            if (_loDBManager.GetRowCount("GENEALOGY", "GENO_KEY", _loDs) == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CNT_MODULES_BIZLOGIC, (int)CEnumerator.MessageType.ERR_INVALID_GENKEY, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                oTools.FillProcessDetails(oDtErrorDetails, _liProcessID, sErrorReason, CEnumerator.Objects.RULE_SET, iObjectID, sObjectDesc, Wrench_Shared.CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                _lbValidation = false;
                            }
                        }
                    }
                }
                // Reached only when the loop ends without throwing. Success also needs every row
                // to have passed.
                if (_lbValidation == true)
                {
                    _leRC = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed into the ERR_SYSTEM message. No row is added to
                // oDtErrorDetails for this case, and _leRC stays Failure.
                _loListMessageParams = new List<string>();
                _loListMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CNT_MODULES_BIZLOGIC, (int)Wrench_Shared.CEnumerator.MessageType.ERR_SYSTEM, _loListMessageParams), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on both paths, so the diagnosis End is always logged before the local
                // helpers are released.
                loDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                loDiagnostics = null;
                _loDBManager = null;
                _loListMessageParams = null;
                _loDs = null;
                oTools = null;
            }
            // Failure here means either failed checks, reported in oDtErrorDetails, or an
            // exception, reported only as a message.
            return _leRC;
        }
    }
}
