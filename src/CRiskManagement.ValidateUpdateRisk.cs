/*
 * Checks a requested change to a stored risk against its database record and related reference
 * data, and returns System_OK only when every check passes; otherwise it returns SystemCheckFail.
 * It loads the stored risk row and its action rows in one database call. It then stops at once
 * when the input, the stored row or an in-progress status rules out an update. The permission,
 * unique number, owner, category, source, approach and due-date checks each clear a shared flag
 * and keep going, and all but the permission check add a message to moBaton, so one call can
 * report several problems. Any exception becomes a message and a failing result, and diagnostics
 * bracket every path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.RiskManagement;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CRiskManagement
    {

        /// <summary>
        /// This method will validate the risk details before the risk is updated
        /// </summary>
        /// <param name="oUpdateRisk"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateUpdateRisk(RiskDetail oUpdateRisk)
        {
            // Starts as the failing code, and only the final step sets System_OK, so every early
            // return and the catch path report failure.
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.SystemCheckFail;
            CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CSecurity oSecurity = null;
            DataSet oResult = null;
            DataSet odsCategory = null;
            DataSet odsOwner = null;
            DataSet odsGetRiskDtls = null;
            DateTime dtCheckDate;
            DateTime dtCurrDate;
            DateTime dtEndDate;
            List<string> lsParams = null;
            List<string> lsDate = null;
            List<SQL> oSqlStatements = null;

            #region Utility variables
            // The value -1 means the count was never read; only an explicit zero from the owner
            // query fails that check.
            int iOwnerCount = -1;
            int iRiskStatus = -1;
            int iRiskRegStatus = -1;

            string buildNumber = string.Empty;
            string errorMsg = string.Empty;
            // Shared pass flag: the later checks clear it and continue, so all their messages are
            // collected in one call.
            bool blnRetVal = true;
            bool blnValidDueDate = false;
            bool blnValidEndDate = false;
            #endregion

            try
            {
                // Paired with the Final trigger in the finally block, which also runs on the early
                // returns inside this try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initial);

                // A null request or a missing risk body stops the method before any database work.
                if (oUpdateRisk == null || oUpdateRisk.risk == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 2), "", -1, -1, "", 1);
                    return oRetCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                lsDate = new List<string>();
                // RISK_ID must have a value, because .Value on an empty nullable throws, and the
                // catch then reports a system failure. Both queries below share this one-item
                // parameter list.
                lsDate.Add(oUpdateRisk.risk.RISK_ID.Value.ToString());

                oSqlStatements = new List<SQL>();
                oSqlStatements.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_RISK, CEnumerator.SQLStatements.GET_RISK), "RISK_STATUS,RISK_REGISTER_STATUS,END_DATE,RISK_OWNER"), Parameter = lsDate });
                oSqlStatements.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZ_RISK, CEnumerator.SQLStatements.GET_RISK_ACTIONS), "RISK_ACTION_ID,RISK_ACTION_DUE_DATE"), Parameter = lsDate });
                // The single call yields table 0 with the stored risk row and table 1 with its
                // actions; the due-date checks later read both tables, and table 1 is optional.
                odsGetRiskDtls = oDBManager.GetData(oSqlStatements, false);

                // A risk with no stored row cannot be updated, so this is a hard stop rather than
                // a collected failure.
                if (odsGetRiskDtls == null || odsGetRiskDtls.Tables.Count < 1 || odsGetRiskDtls.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 32), "", -1, -1, "", 1);
                    return oRetCode;
                }

                // TryParse leaves the status at 0 when the stored text is empty or not numeric, so
                // only a parsable in-progress value blocks the update.
                int.TryParse(odsGetRiskDtls.Tables[0].Rows[0]["RISK_STATUS"].ToString(), out iRiskStatus);
                int.TryParse(odsGetRiskDtls.Tables[0].Rows[0]["RISK_REGISTER_STATUS"].ToString(), out iRiskRegStatus);

                //Validation - 1. Inprogress risk can not be updated
                if (iRiskStatus == Convert.ToInt32(CEnumerator.Risk.Status.INPROGRESS))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 33), "", -1, -1, "", 1);
                    return oRetCode;
                }

                // The same hard stop applies to the register status, compared against its own
                // enum.
                if (iRiskRegStatus == Convert.ToInt32(CEnumerator.Risk.Register.INPROGRESS))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 71), "", -1, -1, "", 1);
                    return oRetCode;
                }

                oSecurity = new CSecurity(ref moBaton);

                //Validation - 2. a) Check if user has permission to update the risk, when user is other than the Risk Owner.
                if (moBaton.iUserId != Convert.ToInt32(odsGetRiskDtls.Tables[0].Rows[0]["RISK_OWNER"]))
                {
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.RiskRegister, oUpdateRisk.risk.RISK_ID.Value, CEnumerator.Risk.Security.ADD_UPDATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.GRANTED)
                    {
                        // A denied permission fails the result but lets the remaining checks run.
                        blnRetVal = false;
                    }
                }

                #region Validation - 3. Check unique RiskNo.
                //Check unique RiskNo.
                if (!string.IsNullOrEmpty(oUpdateRisk.risk.RISK_NUMBER))
                {
                    oResult = new DataSet();
                    // The number is matched while this risk's own id is excluded. Renaming risk 7
                    // to a number already held by risk 9 counts one row and fails. Keeping risk
                    // 7's current number counts zero and passes.
                    CSQLManager.MakeParm(ref oResult, "RISK_NUMBER", CEnumerator.DBManager.DataTypes.STRING, oUpdateRisk.risk.RISK_NUMBER.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    CSQLManager.MakeParm(ref oResult, "RISK_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateRisk.risk.RISK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NOT_EQUAL);

                    if (oDBManager.GetRowCount(CEnumerator.Tables.RISK_REGISTER_DTL.ToString(), CEnumerator.ColumnsName.RISK_ID.ToString(), oResult) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 14), "", -1, -1, "", 1);
                        blnRetVal = false;
                    }
                }
                #endregion

                #region Validation Risk Owner
                //Check valid RiskOwner.
                if (oUpdateRisk.risk.RISK_OWNER.HasValue)
                {
                    // Zero or negative owner ids skip the check, as zero or negative values do in
                    // the category, source and approach checks below.
                    if (oUpdateRisk.risk.RISK_OWNER.Value > 0)
                    {
                        lsParams = new List<string>();
                        lsParams.Add(oUpdateRisk.risk.RISK_OWNER.ToString());
                        // The owner is looked up within the register named in the request, so
                        // RISK_REGISTER_ID must also have a value here.
                        lsParams.Add(oUpdateRisk.risk.RISK_REGISTER_ID.Value.ToString());
                        List<SQL> oOwnerSQL = new List<SQL>();
                        oOwnerSQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_RISK, CEnumerator.SQLStatements.GET_RISKOWNER), Parameter = lsParams });

                        odsOwner = new DataSet();
                        odsOwner = oDBManager.GetData(oOwnerSQL, false);
                        if (odsOwner != null && odsOwner.Tables.Count > 0 && odsOwner.Tables[0].Rows.Count > 0)
                        {
                            // Reads the CNT column. If the query returns no rows, iOwnerCount
                            // stays -1 and the check passes.
                            int.TryParse(odsOwner.Tables[0].Rows[0]["CNT"].ToString(), out iOwnerCount);
                        }

                        if (iOwnerCount == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 15), "", -1, -1, "", 1);
                            blnRetVal = false;
                        }
                    }
                }
                #endregion

                #region Check valid Classification Category
                if (oUpdateRisk.risk.RISK_CATEGORY_ID.HasValue)
                {
                    if (oUpdateRisk.risk.RISK_CATEGORY_ID.Value > 0)
                    {
                        lsParams = new List<string>();
                        lsParams.Add(oUpdateRisk.risk.RISK_CATEGORY_ID.Value.ToString());
                        List<SQL> oCategorySQL = new List<SQL>();
                        oCategorySQL.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ_RISK, CEnumerator.SQLStatements.GET_RISKCATEGORY), Parameter = lsParams });

                        odsCategory = new DataSet();
                        odsCategory = oDBManager.GetData(oCategorySQL, false);

                        // Fails only when a result table came back with no rows; a null dataset or
                        // one with no tables passes.
                        if (odsCategory != null && odsCategory.Tables.Count > 0 && odsCategory.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 16), "", -1, -1, "", 1);
                            blnRetVal = false;
                        }
                    }
                }
                #endregion

                #region Check valid Risk Source Category
                if (oUpdateRisk.risk.RISK_SOURCE_ID.HasValue)
                {
                    if (oUpdateRisk.risk.RISK_SOURCE_ID.Value > 0)
                    {
                        oResult = new DataSet();
                        CSQLManager.MakeParm(ref oResult, "RISK_SOURCE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oUpdateRisk.risk.RISK_SOURCE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                        // Fewer than one matching row in the source master means the source id is
                        // unknown.
                        if (oDBManager.GetRowCount(CEnumerator.Tables.RISK_SOURCE_MASTER.ToString(), CEnumerator.ColumnsName.RISK_SOURCE_ID.ToString(), oResult) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 19), "", -1, -1, "", 1);
                            blnRetVal = false;
                        }
                    }
                }
                #endregion

                #region Validate Approach
                if (oUpdateRisk.risk.RISK_APPROACH.HasValue)
                {
                    if (oUpdateRisk.risk.RISK_APPROACH.Value > 0)
                    {
                        // Any positive approach value must be a defined member of the RiskApproach
                        // enum.
                        if (!(Enum.IsDefined(typeof(CEnumerator.Risk.RiskApproach), oUpdateRisk.risk.RISK_APPROACH.Value)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 20), "", -1, -1, "", 1);
                            blnRetVal = false;
                        }
                    }
                }
                #endregion

                #region Validation - Risk Due Date

                // Gets the current time at minute accuracy. If the returned text does not parse,
                // dtCurrDate stays DateTime.MinValue and the past-date check below cannot fail.
                DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.Minutes, false), out dtCurrDate);

                if (oUpdateRisk.risk.RISK_DUE_DATE.HasValue)
                {
                    if (oUpdateRisk.risk.RISK_DUE_DATE.Value > DateTime.MinValue)
                    {
                        // The round trip through ToString drops fractions of a second, so
                        // dtCheckDate holds the due date to whole seconds.
                        if (DateTime.TryParse(oUpdateRisk.risk.RISK_DUE_DATE.Value.ToString(), out dtCheckDate))
                        {
                            blnValidDueDate = true;
                        }

                        // An empty stored END_DATE skips the end-date comparison entirely.
                        if (odsGetRiskDtls.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                        {
                            if (DateTime.TryParse(odsGetRiskDtls.Tables[0].Rows[0]["END_DATE"].ToString(), out dtEndDate))
                            {
                                blnValidEndDate = true;
                            }

                            // Due Date > End Date (Move to History date)
                            if (blnValidEndDate && blnValidDueDate && dtEndDate < dtCheckDate)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 75), "", -1, -1, "", 1);
                                blnRetVal = false;
                            }
                        }

                        // Due Date < Current Date
                        if (blnValidDueDate && dtCheckDate < dtCurrDate)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 18), "", -1, -1, "", 1);
                            blnRetVal = false;
                        }

                        //The Risk Due Date cannot be updated while any Risk Action has a later Action Due Date.
                        if (odsGetRiskDtls.Tables.Count > 1 && odsGetRiskDtls.Tables[1].Rows.Count > 0 && odsGetRiskDtls.Tables[1].Select("RISK_ACTION_DUE_DATE > CONVERT('" + dtCheckDate.ToString("yyyy/MM/dd HH:mm:ss") + "','System.DateTime')").Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 76), "", -1, -1, "", 1);
                            blnRetVal = false;
                        }
                    }
                }

                // Reached only when no hard stop returned early; every collected check must have
                // left the flag set.
                if (blnRetVal)
                {
                    oRetCode = CEnumerator.ReturnCode.System_OK;
                }
                #endregion
            }
            catch (Exception e)
            {
                // Any exception, such as an empty nullable or a failed database call, becomes a
                // message carrying the exception text, and the method keeps the failing code.
                lsParams = new List<string>();
                lsParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_RISK, 1, lsParams), "", -1, -1, "", 1);
            }
            finally
            {
                // Runs on every exit path, including the early returns and the catch.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Final);

                oDiagnostics = null;
                oDBManager = null;
                oResult = null;
                lsParams = null;
                oTools = null;
                oSecurity = null;
                odsCategory = null;
                odsOwner = null;
                odsGetRiskDtls = null;
                lsDate = null;
                oSqlStatements = null;
            }
            // Returns System_OK only when the final flag check set it; otherwise it returns the
            // initial failing code.
            return oRetCode;
        }
    }
}
