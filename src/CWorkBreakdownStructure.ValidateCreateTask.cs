/*
 * Validates a request to create a task under a work breakdown structure, reading only the first
 * row of INPUT_MAIN plus any matching rows of TASK_CUSTOM_PROPERTY. Most checks add a message to
 * moBaton.Messages and clear one shared flag instead of stopping, so a single call can report many
 * problems at once. A read of the WBS row partway through supplies the order id, status, lock and
 * date bounds that later checks rely on, so those checks must stay after that read. The result is
 * SUCCESS only if the flag survives every check; four early returns and any caught exception leave
 * FAILURE.
 */
#region "Imports"

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

#endregion

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region "Private methods"

        /// <summary>
        /// The result starts as FAILURE and only the final bValid test can change it, so every
        /// early return and the catch block report failure without extra work. The method reads
        /// many optional INPUT_MAIN columns by name, and the DataRow indexer throws for a column
        /// that is not in the table, so the caller's layout must carry every column read here.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateTask(System.Data.DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics objDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager objDBManager = null;
            CSecurity objSecurity = null;
            CCustomProperties objCustomProperty = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            // These -1 defaults last only until a TryParse runs on them, because int.TryParse
            // writes 0 when parsing fails. iOrderID, iOrderStatus and iIsLocked keep -1 when the
            // WBS query returns no row, which sends later checks past the order-based rules.
            int iChkreq = -1;
            int iTaskGenoKey = -1;
            int iOrderID = -1;
            int iWBSID = -1;
            int iTaskID = -1;
            int iAutoSchedule = 0;
            int iIsLocked = -1;
            int iAdjTaskId = -1;
            int iAdjWbsID = -1;
            int iAdjParentID = -1;
            int iDocOriginId = -1;
            int iWfTeamId = -1;
            int iGenokey = -1;
            int iActivity = -1;
            int iSubActivity = -1;
            int iIsConsiderChildTaskWeightage = 0;
            byte ucRestrictDocNoDup = 0;
            CEnumerator.Document.OriginType eOrginType = CEnumerator.Document.OriginType.CUSTOMER;
            decimal dWeightage = default(decimal);
            decimal dBudgetedDuration = default(decimal);
            decimal dForecastDuration = default(decimal);
            decimal dContribution = default(decimal);
            decimal dbQtyBgt = default(decimal);
            decimal dbQtyForcst = default(decimal);
            decimal dbQtyActual = default(decimal);
            decimal dnAlpha = default(decimal);
            decimal dnBeta = default(decimal);
            CEnumerator.SecurityAccess iSecurityAccess = CEnumerator.SecurityAccess.UNDEFINED;
            int iProgValueType = -1;
            int iIsSummary = -1;
            int iPercentageWeightageFactor = 0;
            int iBetaDistributionType = 0;
            int iBetaInterval = 0;
            int iIsPackageBasedProgress = 0;
            int iIsDocumentTask = -1;
            string sLockedBy = string.Empty;
            int iOrderStatus = -1;
            int iRollUpWbsWeightage = 0;
            // Each of these dates is trusted only while its matching flag below is true; after a
            // failed DateTime.TryParse the out value is DateTime.MinValue.
            DateTime dtForcstFinish;
            DateTime dtForcstStart;
            DateTime dtIIntervalFinish;
            DateTime dtIIntervalStart;
            DateTime dtPIntervalFinish;
            DateTime dtPIntervalStart;
            DateTime dtConstraintFinish;
            DateTime dtConstraintStart;
            DateTime dtStartOrder = default(DateTime);
            DateTime dtFinishOrder = default(DateTime);
            DateTime dtSetDate;
            DateTime dtCreatedOn;
            DateTime dtEarlyStart;
            DateTime dtEarlyFinish;
            DateTime dtLateStart;
            DateTime dtLateFinish;
            DateTime dtForcastDistributeFrom;
            bool IsForecastStartTask = false;
            bool IsForecastFinishTask = false;
            bool IsPlanStartTask = false;
            bool IsPlanFinishTask = false;
            bool IsInternalIntervalStartTask = false;
            bool IsInternalIntervalFinishTask = false;
            bool IsConstraintStartTask = false;
            bool IsConstraintFinishTask = false;
            bool blnStartDateAvailable = false;
            bool blnFinishDateAvailable = false;
            bool bIsEarlyStart = false;
            bool bIsEarlyFinish = false;
            bool bIsLateStart = false;
            bool bIsLateFinish = false;
            bool bIsFcstDateDistrFromAvailable = false;
            string sLoginName = String.Empty;
            string sUserName = String.Empty;
            string strSQL = string.Empty;
            List<string> items = null;
            List<string> arrlstParam = null;
            DataSet dsCount = null;
            DataSet dsCustomProperty = null;
            DataSet dsSaveCustomProperty = null;
            DataSet dsTempCustProperty = null;
            DataSet dsProps = null;
            DataSet dsTempTable = null;
            DataSet dsWBS = null;
            // bValid collects the outcome of every check: each failure clears it and nothing sets
            // it back, so apart from the early returns the order of the checks changes only the
            // order of the messages, not the result.
            bool bValid = true;
            bool bDocNOExists = false;
            bool bSkipSecurity = false;
            DataRow drCustPropDataRow = null;

            try
            {
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                // Only Rows[0] of INPUT_MAIN is read from here on; any further rows are ignored. A
                // missing dataset, no tables or no rows gives the invalid-input message at once,
                // before any database call.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null), count: 1);
                    return eReturnCode;
                }

                objDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // A GENO_KEY that does not parse becomes 0, and that 0 is what the genealogy,
                // checklist and custom-property checks below then use.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iTaskGenoKey);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString(), out iWBSID);
                // PARENT_ID is stored in iTaskID, so every later use of iTaskID (the parent
                // lookup, the child-weightage rule, the adjacent-task match and the booking count)
                // works on the parent. A CHECK_IN_REQUIRED that does not parse becomes 0, which
                // makes any lock on the WBS refuse the request.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_ID"].ToString(), out iTaskID);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_IN_REQUIRED"].ToString(), out iChkreq);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_SCHEDULE_ENABLED"].ToString(), out iAutoSchedule);

                // Each date column gets a flag that is true only when its text parses. The pair
                // checks and the order-bound checks further down compare dates only when the flags
                // they need are true, so a DateTime.MinValue left by a failed parse is never
                // compared.
                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_START_DATE"].ToString(), out dtForcstStart))
                {
                    IsForecastStartTask = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dtForcstFinish))
                {
                    IsForecastFinishTask = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PLAN_START_DATE"].ToString(), out dtPIntervalStart))
                {
                    IsPlanStartTask = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dtPIntervalFinish))
                {
                    IsPlanFinishTask = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTR_START_DATE"].ToString(), out dtIIntervalStart))
                {
                    IsInternalIntervalStartTask = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTR_FINISH_DATE"].ToString(), out dtIIntervalFinish))
                {
                    IsInternalIntervalFinishTask = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_START"].ToString(), out dtConstraintStart))
                {
                    IsConstraintStartTask = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_FINISH"].ToString(), out dtConstraintFinish))
                {
                    IsConstraintFinishTask = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_START_DATE"].ToString(), out dtEarlyStart))
                {
                    bIsEarlyStart = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_FINISH_DATE"].ToString(), out dtEarlyFinish))
                {
                    bIsEarlyFinish = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_START_DATE"].ToString(), out dtLateStart))
                {
                    bIsLateStart = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_FINISH_DATE"].ToString(), out dtLateFinish))
                {
                    bIsLateFinish = true;
                }

                if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_DISTRIBUTE_FROM"].ToString(), out dtForcastDistributeFrom))
                {
                    bIsFcstDateDistrFromAvailable = true;
                }

                // To check login name being valid
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CREATED_BY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_BY"].ToString().Length > 0)
                {
                    // CREATED_BY is optional: when the column is missing or empty, sLoginName
                    // stays empty and both security checks below fall back to the session login.
                    // When given, it must match a USER_MSTR row with USERDISABLED 0, otherwise
                    // message 520 is added.
                    sLoginName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_BY"].ToString();
                    dsProps = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLoginName);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "USERDISABLED", CEnumerator.DBManager.DataTypes.INTEGER, "0");
                    if (objDBManager.GetRowCount("USER_MSTR", "LOGIN_NAME", dsProps) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 520, null), count: 1);
                        bValid = false;
                    }
                }

                #region "Security"
                // Security is skipped only when the column exists and its text is exactly "1";
                // text such as "01" or "true" leaves it on. Skipping also bypasses the GENO_KEY
                // existence check, because that check sits inside the same block.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"].ToString().Equals("1"))
                    bSkipSecurity = true;
                if (!bSkipSecurity)
                {
                    objSecurity = new CSecurity(ref moBaton);
                    if (sLoginName.Length > 0)
                    {
                        // The WBS is checked for CREATE_TASK access as the CREATED_BY user when
                        // one was supplied, else as the session login. A refusal clears bValid but
                        // adds no message here.
                        iSecurityAccess = objSecurity.CheckSecurity(CEnumerator.Objects.WORK_ORDER, iWBSID, CEnumerator.WorkBreakdownStructure.Security.CREATE_TASK, sLoginName);
                    }
                    else
                    {
                        iSecurityAccess = objSecurity.CheckSecurity(CEnumerator.Objects.WORK_ORDER, iWBSID, CEnumerator.WorkBreakdownStructure.Security.CREATE_TASK, moBaton.msLoginName);
                    }
                    if (iSecurityAccess != CEnumerator.SecurityAccess.GRANTED)
                    {
                        bValid = false;
                    }

                    // To check GenoKey being valid
                    dsProps = null;
                    // GENO_KEY must exist in GENEALOGY before task-level Create access is checked
                    // on it; a missing key adds message 480 and skips that second security check.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "GENO_KEY", CEnumerator.DBManager.DataTypes.INTEGER, iTaskGenoKey.ToString());
                    if (objDBManager.GetRowCount("GENEALOGY", "GENO_KEY", dsProps) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 480, null), count: 1);
                        bValid = false;
                    }
                    else
                    {
                        iSecurityAccess = 0;
                        if (sLoginName.Length > 0)
                        {
                            // The second check is on the task object for the genealogy key, using
                            // the same choice of login as the WBS check; again a refusal adds no
                            // message here.
                            iSecurityAccess = objSecurity.CheckSecurity(CEnumerator.Objects.TASK, iTaskGenoKey, CEnumerator.Task.Security.Create, sLoginName);
                        }
                        else
                        {
                            iSecurityAccess = objSecurity.CheckSecurity(CEnumerator.Objects.TASK, iTaskGenoKey, CEnumerator.Task.Security.Create, moBaton.msLoginName);
                        }
                        if (iSecurityAccess != CEnumerator.SecurityAccess.GRANTED)
                        {
                            bValid = false;
                        }
                    }
                }
                #endregion

                // To check doc exists
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"].ToString().Length > 0)
                {
                    // The document-number checks run only when IS_SUMMARY is non-empty and not 1.
                    // Non-numeric IS_SUMMARY parses to 0 and is treated as a non-summary task,
                    // while an empty IS_SUMMARY skips every document-number check, including the
                    // sheet-without-document rule.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                    if (iIsSummary != 1)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Length > 0)
                        {
                            items = new List<string>();
                            // With a sheet number the lookup is by document and sheet; without
                            // one, by document alone. Each lookup takes "0" as its first
                            // parameter, and the first row found supplies the task and WBS names
                            // placed in the message.
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Length > 0)
                            {
                                items.Add("0");
                                items.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString());
                                items.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString());
                                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 42, items);
                                dsTempTable = objDBManager.GetData(strSQL);
                                if (dsTempTable != null && dsTempTable.Tables.Count > 0 && dsTempTable.Tables[0].Rows.Count > 0)
                                {
                                    items = new List<string>();
                                    items.Add(dsTempTable.Tables[0].Rows[0]["TASK_NAME"].ToString());
                                    items.Add(dsTempTable.Tables[0].Rows[0]["WBS_NAME"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 34, items), count: 1);
                                    bValid = false;
                                }

                            }
                            else
                            {
                                // Only this no-sheet branch can set bDocNOExists, which later
                                // stops a second lookup on the same document number from reporting
                                // the same clash again.
                                items.Add("0");
                                items.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString());
                                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 41, items);
                                dsTempTable = objDBManager.GetData(strSQL);
                                if (dsTempTable != null && dsTempTable.Tables.Count > 0 && dsTempTable.Tables[0].Rows.Count > 0)
                                {
                                    items = new List<string>();
                                    items.Add(dsTempTable.Tables[0].Rows[0]["TASK_NAME"].ToString());
                                    items.Add(dsTempTable.Tables[0].Rows[0]["WBS_NAME"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 33, items), count: 1);
                                    bValid = false;
                                    bDocNOExists = true;
                                }
                            }


                            // validate for existing doc no and sheet no
                            objDBManager.GetFieldValue<byte>("CONFIG_DOC", "RESTRICT_DOC_NO_DUPLICATION", ref ucRestrictDocNoDup, null);

                            strSQL = string.Empty;
                            dsTempTable = null;
                            // The duplication setting read from CONFIG_DOC just above picks the
                            // second lookup. With a sheet number and a setting of 0, the
                            // document-and-sheet pair is looked up again with another query.
                            // Otherwise the document number alone is looked up, unless the first
                            // lookup already found it. Example: DOC_NO given, SHEET_NO empty,
                            // first lookup finds a row: message 33 is added, bDocNOExists becomes
                            // true and this second lookup is skipped.
                            if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Length > 0) && (ucRestrictDocNoDup == 0))
                            {
                                items = new List<string>();
                                items.Add("0");
                                items.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString());
                                items.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString());
                                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 44, items);
                                dsTempTable = objDBManager.GetData(strSQL);
                                if (dsTempTable != null && dsTempTable.Tables.Count > 0 && dsTempTable.Tables[0].Rows.Count > 0)
                                {
                                    items = new List<string>();
                                    items.Add(dsTempTable.Tables[0].Rows[0]["TASK_NAME"].ToString());
                                    items.Add(dsTempTable.Tables[0].Rows[0]["WBS_NAME"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 36, items), count: 1);
                                    bValid = false;
                                }
                            }
                            else
                            {
                                // This branch also runs when a sheet number is given but the
                                // setting is non-zero; bDocNOExists is never set on the sheet
                                // path, so in that case the document number alone is looked up
                                // here.
                                if (bDocNOExists == false)
                                {
                                    items = new List<string>();
                                    items.Add("0");
                                    items.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString());
                                    strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 43, items);
                                    dsTempTable = objDBManager.GetData(strSQL);
                                    if (dsTempTable != null && dsTempTable.Tables.Count > 0 && dsTempTable.Tables[0].Rows.Count > 0)
                                    {
                                        items = new List<string>();
                                        items.Add(dsTempTable.Tables[0].Rows[0]["TASK_NAME"].ToString());
                                        items.Add(dsTempTable.Tables[0].Rows[0]["WBS_NAME"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 35, items), count: 1);
                                        bValid = false;
                                    }
                                }
                            }
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Length > 0)
                        {
                            // A sheet number without a document number is refused, for non-summary
                            // tasks only.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 131, null), count: 1);
                            bValid = false;
                        }
                    }
                }

                // Task Schedule Dates validations
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_START_DATE"].ToString().Length != 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Length != 0)
                {
                    // If either forecast date is given, both must be. Only a finish strictly
                    // earlier than the start is refused, so a finish equal to the start passes.
                    // Example: start on day 10 and finish on day 9 adds message 38, while both on
                    // day 10 pass.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_START_DATE"].ToString().Length == 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 37, null), count: 1);
                        bValid = false;
                    }
                    else if (IsForecastFinishTask == true && IsForecastStartTask == true)
                    {
                        if (dtForcstFinish < dtForcstStart)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 38, null), count: 1);
                            bValid = false;
                        }
                    }
                }
                // The internal interval, plan, constraint, early and late date pairs below follow
                // the same rule as the forecast pair: both or neither, then finish not before
                // start, each pair with its own two messages.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTR_START_DATE"].ToString().Length != 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTR_FINISH_DATE"].ToString().Length != 0)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTR_START_DATE"].ToString().Length == 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["INTR_FINISH_DATE"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 39, null), count: 1);
                        bValid = false;
                    }
                    else if (IsInternalIntervalStartTask == true && IsInternalIntervalFinishTask == true)
                    {
                        if (dtIIntervalFinish < dtIIntervalStart)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 40, null), count: 1);
                            bValid = false;
                        }
                    }
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PLAN_START_DATE"].ToString().Length != 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["PLAN_FINISH_DATE"].ToString().Length != 0)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PLAN_START_DATE"].ToString().Length == 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["PLAN_FINISH_DATE"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 41, null), count: 1);
                        bValid = false;
                    }
                    else if (IsPlanStartTask == true && IsPlanFinishTask == true)
                    {
                        if (dtPIntervalFinish < dtPIntervalStart)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 42, null), count: 1);
                            bValid = false;
                        }
                    }
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_START"].ToString().Length != 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_FINISH"].ToString().Length != 0)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_START"].ToString().Length == 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSTRAINT_FINISH"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 47, null), count: 1);
                        bValid = false;
                    }
                    else if (IsConstraintStartTask == true && IsConstraintFinishTask == true)
                    {
                        if (dtConstraintFinish < dtConstraintStart)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 48, null), count: 1);
                            bValid = false;
                        }
                    }
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_START_DATE"].ToString().Length != 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_FINISH_DATE"].ToString().Length != 0)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_START_DATE"].ToString().Length == 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["EARLY_FINISH_DATE"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 455, null), count: 1);
                        bValid = false;
                    }
                    else if (bIsEarlyStart == true && bIsEarlyFinish == true)
                    {
                        if (dtEarlyFinish < dtEarlyStart)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 453, null), count: 1);
                            bValid = false;
                        }
                    }
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_START_DATE"].ToString().Length != 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_FINISH_DATE"].ToString().Length != 0)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_START_DATE"].ToString().Length == 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["LATE_FINISH_DATE"].ToString().Length == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 456, null), count: 1);
                        bValid = false;
                    }
                    else if (bIsLateStart == true && bIsLateFinish == true)
                    {
                        if (dtLateFinish < dtLateStart)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 454, null), count: 1);
                            bValid = false;
                        }
                    }
                }

                // Forecast finish before the distribute-from date is refused. Unlike the pairs
                // above, either value may be given alone without a message, and the comparison
                // runs only when both parse.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Length != 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_DISTRIBUTE_FROM"].ToString().Length != 0)
                {
                    if (IsForecastFinishTask == true && bIsFcstDateDistrFromAvailable == true)
                    {
                        if (dtForcstFinish < dtForcastDistributeFrom)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 666, null), count: 1);
                            bValid = false;
                        }
                    }
                }

                // Validate work order
                items = new List<string>();
                items.Add(iWBSID.ToString());
                // The WBS row supplies its order id, date bounds, progress mode, status and lock.
                // A null result or no tables ends validation at once with a common error message.
                strSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1, items), "ORDER_ID,START_DATE,END_DATE,IS_PACKAGE_BASED_PROGRESS,STATUS,IS_LOCKED,LOCKED_BY");
                dsWBS = objDBManager.GetData(strSQL);

                if (dsWBS == null || dsWBS.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null), count: 1);
                    return eReturnCode;
                }

                // An empty table adds message 561 but carries on with the defaults, so iOrderID
                // stays -1 and every check guarded by iOrderID > 0 is skipped, while status and
                // lock checks see -1 and pass.
                if (dsWBS.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsWBS.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                    int.TryParse(dsWBS.Tables[0].Rows[0]["IS_PACKAGE_BASED_PROGRESS"].ToString(), out iIsPackageBasedProgress);
                    int.TryParse(dsWBS.Tables[0].Rows[0]["STATUS"].ToString(), out iOrderStatus);
                    int.TryParse(dsWBS.Tables[0].Rows[0]["IS_LOCKED"].ToString(), out iIsLocked);
                    sLockedBy = dsWBS.Tables[0].Rows[0]["LOCKED_BY"].ToString();

                    // An order bound counts as available only when it is non-empty and parses;
                    // each later range check skips a bound that is not available.
                    if (dsWBS.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0 && DateTime.TryParse(dsWBS.Tables[0].Rows[0]["START_DATE"].ToString(), out dtStartOrder))
                        blnStartDateAvailable = true;
                    if (dsWBS.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0 && DateTime.TryParse(dsWBS.Tables[0].Rows[0]["END_DATE"].ToString(), out dtFinishOrder))
                        blnFinishDateAvailable = true;
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 561, null), count: 1);
                    bValid = false;
                }

                // Validate Order Blocked
                if (iOrderStatus == 2)
                {
                    // Status value 2 is refused; the lock check below still runs, so both messages
                    // can appear together.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 533, null), count: 1);
                    bValid = false;
                }
                // Validate work order checkout
                if (iIsLocked == 1)
                {
                    // A locked WBS passes only when check-in is required and the lock holder,
                    // upper-cased, equals the session login; the CREATED_BY login plays no part
                    // here. Every other locked case is refused, with the holder's USER_NAME looked
                    // up to fill the message.
                    if (iChkreq == 1)
                    {
                        if (sLockedBy.ToUpper() != moBaton.msLoginName)
                        {
                            dsProps = null;
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLockedBy);
                            objDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sUserName, dsProps);
                            arrlstParam = new List<string>();
                            arrlstParam.Add(sUserName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 623, arrlstParam), count: 1);
                            bValid = false;
                        }
                    }
                    else
                    {
                        dsProps = null;
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLockedBy);
                        objDBManager.GetFieldValue<string>("USER_MSTR", "USER_NAME", ref sUserName, dsProps);
                        arrlstParam = new List<string>();
                        arrlstParam.Add(sUserName);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 624, arrlstParam), count: 1);
                        bValid = false;
                    }
                }

                // Validate task dates against wo required
                if (iOrderID > 0)
                {
                    // Each task date must sit within the order's start and end where the bound is
                    // known. The comparisons are strict, so a date equal to a bound passes.
                    // Example: order start on day 5 and plan start on day 4 adds message 44.
                    if (IsForecastStartTask == true && blnStartDateAvailable == true && dtForcstStart < dtStartOrder)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 43, null), count: 1);
                        bValid = false;
                    }
                    if (IsPlanStartTask == true && blnStartDateAvailable == true && dtPIntervalStart < dtStartOrder)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 44, null), count: 1);
                        bValid = false;
                    }
                    if (blnFinishDateAvailable == true && IsForecastFinishTask == true && dtForcstFinish > dtFinishOrder)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 45, null), count: 1);
                        bValid = false;
                    }
                    if (IsPlanFinishTask == true && blnFinishDateAvailable == true && dtPIntervalFinish > dtFinishOrder)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 46, null), count: 1);
                        bValid = false;
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CREATED_ON") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"].ToString().Length > 0)
                    {
                        // CREATED_ON must not be later than the date returned by CTools.GetDate,
                        // and must fall within the order's start and end; these checks run only
                        // for a positive order id and a non-empty CREATED_ON.
                        DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"].ToString(), out dtCreatedOn);
                        CTools objPCCTools = new CTools(ref moBaton);
                        DateTime.TryParse(objPCCTools.GetDate(), out dtSetDate);
                        if (dtCreatedOn > dtSetDate)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 680, null), count: 1);
                            bValid = false;
                        }
                        if (blnStartDateAvailable == true && dtStartOrder > dtCreatedOn)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 210, null), count: 1);
                            bValid = false;
                        }
                        if (blnFinishDateAvailable == true && dtFinishOrder < dtCreatedOn)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 211, null), count: 1);
                            bValid = false;
                        }
                    }
                    // The internal interval, early and late dates follow the same strict bound
                    // rule as the forecast and plan dates above, each with its own message.
                    if (IsInternalIntervalStartTask == true && blnStartDateAvailable == true && dtIIntervalStart < dtStartOrder)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 212, null), count: 1);
                        bValid = false;
                    }
                    if (IsInternalIntervalFinishTask == true && blnFinishDateAvailable == true && dtIIntervalFinish > dtFinishOrder)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 213, null), count: 1);
                        bValid = false;
                    }
                    if (bIsEarlyStart == true && blnStartDateAvailable == true && dtEarlyStart < dtStartOrder)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 449, null), count: 1);
                        bValid = false;
                    }
                    if (bIsEarlyFinish == true && blnFinishDateAvailable == true && dtEarlyFinish > dtFinishOrder)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 450, null), count: 1);
                        bValid = false;
                    }
                    if (bIsLateStart == true && blnStartDateAvailable == true && dtLateStart < dtStartOrder)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 451, null), count: 1);
                        bValid = false;
                    }
                    if (bIsLateFinish == true && blnFinishDateAvailable == true && dtLateFinish > dtFinishOrder)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 452, null), count: 1);
                        bValid = false;
                    }
                }
                dsProps = null;
                // The WBS must also exist in WBS_HEADER. This runs even when the earlier WBS query
                // found no row, so messages 561 and 56 can both appear.
                Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "WBS_ID", CEnumerator.DBManager.DataTypes.INTEGER, iWBSID.ToString());
                if (objDBManager.GetRowCount("WBS_HEADER", "WBS_ID", dsProps) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 56, null), count: 1);
                    bValid = false;
                }

                //Document Existence Validation
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_GENO_KEY"].ToString().Length > 0)
                {
                    // A linked document must exist in GENEALOGY with OBJECT 0, and must not
                    // already have a DP_LEVEL_DOC row with GENO_CORRES 1; both checks run, so both
                    // messages can appear.
                    dsProps = null;
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "GENO_KEY", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_GENO_KEY"].ToString());
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "OBJECT", CEnumerator.DBManager.DataTypes.INTEGER, "0");
                    if (objDBManager.GetRowCount("GENEALOGY", "GENO_KEY", dsProps) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 481, null), count: 1);
                        bValid = false;
                    }
                    dsProps = new System.Data.DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "GENO_KEY", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_GENO_KEY"].ToString());
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "GENO_CORRES", CEnumerator.DBManager.DataTypes.INTEGER, "1");
                    if (objDBManager.GetRowCount("DP_LEVEL_DOC", "GENO_CORRES", dsProps) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 610, null), count: 1);
                        bValid = false;
                    }
                }

                // Document Part Genealogy Validation
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PART_GENO_KEY"].ToString().Length > 0)
                {
                    dsProps = null;
                    // A part must likewise exist in GENEALOGY, here with OBJECT 2.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "GENO_KEY", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PART_GENO_KEY"].ToString());
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "OBJECT", CEnumerator.DBManager.DataTypes.INTEGER, "2");
                    if (objDBManager.GetRowCount("GENEALOGY", "GENO_KEY", dsProps) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 482, null), count: 1);
                        bValid = false;
                    }
                }

                // Approval Code Validation
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString().Length > 0)
                {
                    dsProps = null;
                    // The approval code must be listed for this order in ORDER_APR_REQ_CODES; when
                    // the WBS row was missing, iOrderID is -1 and the lookup uses that value.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "APR_REQ_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APR_REQ_CODE"].ToString());
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderID.ToString());
                    if (objDBManager.GetRowCount("ORDER_APR_REQ_CODES", "APR_REQ_CODE", dsProps) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 215, arrlstParam), count: 1);
                        bValid = false;
                    }
                }

                // Contribution Range Check

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONTRIBUTION_TO_PROJECT"].ToString().Length > 0)
                {
                    // Contribution, forecast duration, budgeted duration and custom weightage
                    // share the range 0 to 9999999 inclusive. Text that does not parse becomes 0
                    // and passes, so only parseable out-of-range values are refused; for example
                    // "-1" adds message 217 and "9999999" passes.
                    decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONTRIBUTION_TO_PROJECT"].ToString(), out dContribution);
                    if (dContribution < 0m || dContribution > 9999999m)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 217, arrlstParam), count: 1);
                        bValid = false;
                    }
                }

                //Forecast duration check

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_DURATION"].ToString().Length > 0)
                {
                    decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_DURATION"].ToString(), out dForecastDuration);
                    if (dForecastDuration < 0m || dForecastDuration > 9999999m)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 410, arrlstParam), count: 1);
                        bValid = false;
                    }
                }

                // Budgeted duration check

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_DURATION"].ToString().Length > 0)
                {
                    decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_DURATION"].ToString(), out dBudgetedDuration);
                    if (dBudgetedDuration < 0m || dBudgetedDuration > 9999999m)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 326, arrlstParam), count: 1);
                        bValid = false;
                    }
                }

                // Weightage Range Check
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_WEIGHTAGE"].ToString().Length > 0)
                {
                    decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_WEIGHTAGE"].ToString(), out dWeightage);
                    if (dWeightage < 0m || dWeightage > 9999999m)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 218, arrlstParam), count: 1);
                        bValid = false;
                    }
                }

                // Progress Value Type certification
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROGRESS_VALUE_TYPE"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgValueType);
                    // IS_SUMMARY is parsed again here, so the summary test does not depend on the
                    // earlier document block having run. For the physical-percentage type, any
                    // positive budgeted, forecast or actual quantity is refused, each with one
                    // message for summary tasks and another for the rest; zero, empty or
                    // unparseable quantities pass.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);

                    if (iProgValueType == (int)CEnumerator.Task.MasterTask.ProgressValueTypes.PHY_PERCENTAGE_COMPLETE && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_QUANTITY"].ToString().Length > 0 && decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BUDGETED_QUANTITY"].ToString(), out dbQtyBgt) && dbQtyBgt > 0m)
                    {
                        if (iIsSummary == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 538, null), count: 1);
                            bValid = false;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 258, null), count: 1);
                            bValid = false;
                        }
                    }
                    if (iProgValueType == (int)CEnumerator.Task.MasterTask.ProgressValueTypes.PHY_PERCENTAGE_COMPLETE && oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_QUANTITY"].ToString().Length > 0 && decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FORECAST_QUANTITY"].ToString(), out dbQtyForcst) && dbQtyForcst > 0m)
                    {
                        if (iIsSummary == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 539, null), count: 1);
                            bValid = false;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 540, null), count: 1);
                            bValid = false;
                        }
                    }
                    if (iProgValueType == (int)CEnumerator.Task.MasterTask.ProgressValueTypes.PHY_PERCENTAGE_COMPLETE && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_QUANTITY"].ToString().Length > 0 && decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTUAL_QUANTITY"].ToString(), out dbQtyActual) && dbQtyActual > 0m)
                    {
                        if (iIsSummary == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 541, null), count: 1);
                            bValid = false;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 542, null), count: 1);
                            bValid = false;
                        }
                    }
                }

                // ALPHA Range check
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALPHA_VALUE"].ToString().Length > 0)
                {
                    // Alpha and beta must be 1 to 99 inclusive. Unparseable text becomes 0 and is
                    // refused, as is 0.5; 99 passes and 99.5 does not.
                    decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALPHA_VALUE"].ToString(), out dnAlpha);
                    if (dnAlpha < 1m || dnAlpha > 99m)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 526, null), count: 1);
                        bValid = false;
                    }
                }

                // BETA Range check
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_VALUE"].ToString().Length > 0)
                {
                    decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_VALUE"].ToString(), out dnBeta);
                    if (dnBeta < 1m || dnBeta > 99m)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 527, null), count: 1);
                        bValid = false;
                    }
                }

                // Weightage Factor Check
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAPTURE_WEIGHTAGE_AS"].ToString().Length > 0)
                {
                    // The weightage factor must be a defined CaptureWeightageAs value.
                    // Enum.IsDefined is given the int, so the number must match a member's
                    // underlying value; unparseable text becomes 0 and passes only if 0 is a
                    // defined value.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAPTURE_WEIGHTAGE_AS"].ToString(), out iPercentageWeightageFactor);
                    if (!Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Task.CaptureWeightageAs), iPercentageWeightageFactor))
                    {
                        arrlstParam = new List<string>();
                        arrlstParam.Add("weightage factor");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 43, arrlstParam), count: 1);
                        bValid = false;
                    }
                }

                // Beta Distribution Type Check
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString().Length > 0)
                {
                    // Beta distribution type and, below, beta interval accept only 0 or 1;
                    // unparseable text becomes 0 and so passes.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_DISTRIBUTION_TYPE"].ToString(), out iBetaDistributionType);
                    if (iBetaDistributionType != 1 && iBetaDistributionType != 0)
                    {
                        arrlstParam = new List<string>();
                        arrlstParam.Add("Beta distribution type");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 43, arrlstParam), count: 1);
                        bValid = false;
                    }
                }

                // Beta Interval Check
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_INTERVAL"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BETA_INTERVAL"].ToString(), out iBetaInterval);
                    if (iBetaInterval != 1 && iBetaInterval != 0)
                    {
                        arrlstParam = new List<string>();
                        arrlstParam.Add("Beta interval");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 43, arrlstParam), count: 1);
                        bValid = false;
                    }
                }

                //Status Internal Code Validation
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_STATUS_CODE"].ToString().Length > 0)
                {
                    // If the order has any internal status codes of its own, the code must be one
                    // of them; otherwise it must exist in the general INT_STAT_MSTR list. Both
                    // failures give message 343.
                    dsProps = null;
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderID.ToString());
                    if (objDBManager.GetRowCount("ORDER_INT_STATUS_CODES", "INT_STATUS_CODE", dsProps) > 0)
                    {
                        dsProps = null;
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderID.ToString());
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "INT_STATUS_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_STATUS_CODE"].ToString());
                        if (objDBManager.GetRowCount("ORDER_INT_STATUS_CODES", "INT_STATUS_CODE", dsProps) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 343, null), count: 1);
                            bValid = false;
                        }
                    }
                    else
                    {
                        dsProps = null;
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "INTR_STAT_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["INT_STATUS_CODE"].ToString());
                        if (objDBManager.GetRowCount("INT_STAT_MSTR", "INTR_STAT_CODE", dsProps) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 343, null), count: 1);
                            bValid = false;
                        }
                    }
                }

                //Activity ID validation
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString(), out iActivity);
                // An activity id above 0 must exist in TSHT_ACTIVITY_MASTER; 0 or unparseable text
                // skips the check.
                if (iActivity > 0)
                {
                    dsProps = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INTEGER, iActivity.ToString());
                    if (objDBManager.GetRowCount("TSHT_ACTIVITY_MASTER", "ACTIVITY_DESCRIPTION", dsProps) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 87, null), count: 1);
                        bValid = false;
                    }

                }
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString(), out iSubActivity);
                // A sub-activity above 0 must belong to the given activity in
                // TSHT_ACTIVITY_DETAILS; if ACTIVITY_ID did not parse, the pair lookup uses
                // activity 0.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString().Length > 0 && iSubActivity > 0)
                {
                    dsProps = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString());
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INTEGER, iActivity.ToString());
                    if (objDBManager.GetRowCount("TSHT_ACTIVITY_DETAILS", "SUB_ACTIVITY_DESCRIPTION", dsProps) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 89, null), count: 1);
                        bValid = false;
                    }
                }

                //WBS Task Existance and Uniqueness validation
                if (iTaskID > 0 && iWBSID > 0)
                {
                    // Runs only when both the parent id and the WBS id are positive. The parent
                    // must be a WBS_DETAILS row in this WBS; only when it is found does
                    // ValidateParentTaskProperties run, and a FAILURE from it clears bValid with
                    // no message added here.
                    dsProps = null;
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "WBS_ID", CEnumerator.DBManager.DataTypes.STRING, iWBSID.ToString());
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "TASK_ID", CEnumerator.DBManager.DataTypes.STRING, iTaskID.ToString());
                    if (objDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", dsProps) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 219, arrlstParam), count: 1);
                        bValid = false;
                    }
                    else if (ValidateParentTaskProperties(ref oDsInput) == CEnumerator.ReturnCode.FAILURE)
                        bValid = false;

                    //check to validate child tasks while parent task has ignore child task weightage
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["WEIGHTAGE"].ToString().Trim().Length > 0)
                    {
                        // The weightage rule runs whether or not the parent row was found: a
                        // summary task with a non-blank WEIGHTAGE is refused when
                        // CheckIgnoreChildSummaryWeightage returns true for the parent.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                        if (CheckIgnoreChildSummaryWeightage(iTaskID) && iIsSummary == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 336, null), count: 1);
                            bValid = false;
                        }

                    }

                }

                // Task Summary
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"].ToString().Length > 0)
                {
                    // For a summary task, a package-based WBS refuses it, a WBS_CODE is required
                    // and must not already be used in this WBS (both reported as message 335), and
                    // a document-task flag of 1, document, sheet, client and vendor numbers,
                    // system and workflow team are all refused. A non-summary task may not carry a
                    // WBS_CODE.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                    if (iIsSummary == 1)
                    {
                        if (iIsPackageBasedProgress == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 254, arrlstParam), count: 1);
                            bValid = false;
                        }

                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_CODE"].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 335, null), count: 1);
                            bValid = false;
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_CODE"].ToString().Length > 0)
                        {
                            dsProps = null;
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "WBS_ID", CEnumerator.DBManager.DataTypes.STRING, iWBSID.ToString());
                            Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "WBS_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_CODE"].ToString());
                            // The duplicate-code count is filtered by both WBS_ID and WBS_CODE, so
                            // the same code in another WBS does not count.
                            if (objDBManager.GetRowCount("WBS_DETAILS WITH(NOLOCK)", "TASK_ID", dsProps) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 335, null), count: 1);
                                bValid = false;
                            }
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_DOCUMENTTASK"].ToString().Length > 0)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_DOCUMENTTASK"].ToString(), out iIsDocumentTask);
                            if (iIsDocumentTask == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 358, null), count: 1);
                                bValid = false;
                            }
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"].ToString().Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 354, null), count: 1);
                            bValid = false;
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SHEET_NO"].ToString().Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 355, null), count: 1);
                            bValid = false;
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CLIENT_DOC_NO"].ToString().Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 356, null), count: 1);
                            bValid = false;
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["VENDOR_DOC_NO"].ToString().Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 380, null), count: 1);
                            bValid = false;
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString().Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 169, null), count: 1);
                            bValid = false;
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"].ToString().Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 168, null), count: 1);
                            bValid = false;
                        }
                    }
                    else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_CODE"].ToString().Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 349, null), count: 1);
                        bValid = false;
                    }
                }

                //Checklist ID validation
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECKLIST_ID"].ToString().Length > 0 && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECKLIST_ID"].ToString()) > 0)
                {
                    // CHECKLIST_ID is read with int.Parse, so non-numeric text throws and ends in
                    // the general error message. Any row returned for the genealogy key and
                    // checklist id refuses the request with message 51.
                    dsTempTable = null;
                    strSQL = string.Empty;
                    items = new List<string>();
                    items.Add(iTaskGenoKey.ToString());
                    items.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECKLIST_ID"].ToString());
                    strSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 6, items), "CHKL_ID");
                    dsTempTable = objDBManager.GetData(strSQL);
                    if (dsTempTable != null && dsTempTable.Tables.Count > 0 && dsTempTable.Tables[0].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 51, null), count: 1);
                        bValid = false;
                    }
                }


                // Checks if summary task is used by any other child task.
                if (iOrderID > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IGNORE_CHILD_SUMMARY_WEIGHTAGE"].ToString().Length > 0)
                {
                    // When IGNORE_CHILD_SUMMARY_WEIGHTAGE is 1, the order's ROLLUP_WBS_WEIGHTAGE
                    // must not be 1; the check needs a positive order id.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IGNORE_CHILD_SUMMARY_WEIGHTAGE"].ToString(), out iIsConsiderChildTaskWeightage);
                    if (iIsConsiderChildTaskWeightage == 1)
                    {
                        dsCount = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref dsCount, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderID.ToString());
                        objDBManager.GetFieldValue<int>("ORDER_MASTER", "ROLLUP_WBS_WEIGHTAGE", ref iRollUpWbsWeightage, dsCount);
                        if (iRollUpWbsWeightage == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 621, arrlstParam), count: 1);
                            bValid = false;
                        }
                    }
                }



                // ASSERTAIN SYSTEM
                if (iOrderID > 0)
                {
                    // With an order, a non-zero SYSTEM_ID must appear among the order's ORD_SYS_ID
                    // values; with a PART_NO the list comes from a query on order and part,
                    // otherwise on order alone. An empty list refuses the request. SYSTEM_ID is
                    // read with int.Parse, so non-numeric text throws into the catch block.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString().Length > 0 && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString()) != 0)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PART_NO") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PART_NO"].ToString().Length > 0)
                        {
                            strSQL = string.Empty;
                            dsTempTable = null;
                            items = new List<string>();
                            items.Add(iOrderID.ToString());
                            items.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PART_NO"].ToString());
                            strSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKORDER, 12, items), "ORD_SYS_ID");
                        }
                        else
                        {
                            strSQL = string.Empty;
                            dsTempTable = null;
                            items = new List<string>();
                            items.Add(iOrderID.ToString());
                            strSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKORDER, 6, items), "ORD_SYS_ID");
                        }
                        dsTempTable = objDBManager.GetData(strSQL);
                        if (dsTempTable != null && dsTempTable.Tables.Count > 0 && dsTempTable.Tables[0].Rows.Count > 0)
                        {
                            // The id is parsed to an int before it is joined into the Select
                            // filter, so the filter text holds only a number.
                            DataRow[] arrRows = dsTempTable.Tables[0].Select("ORD_SYS_ID = " + int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString()));
                            if (arrRows.Length < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 52, null), count: 1);
                                bValid = false;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 52, null), count: 1);
                            bValid = false;
                        }
                    }

                    // ASSERTAIN AREACODE
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString().Length > 0 && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString()) != 0)
                    {
                        // A non-zero area code is checked the same way against the order's
                        // ORD_AREA_ID values, with an empty list also refused.
                        strSQL = string.Empty;
                        dsTempTable = null;
                        items = new List<string>();
                        items.Add(iOrderID.ToString());
                        strSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKORDER, 7, items), "ORD_AREA_ID");
                        dsTempTable = objDBManager.GetData(strSQL);
                        if (dsTempTable != null && dsTempTable.Tables.Count > 0 && dsTempTable.Tables[0].Rows.Count > 0)
                        {
                            DataRow[] arrRows = dsTempTable.Tables[0].Select("ORD_AREA_ID = " + int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString()));
                            if (arrRows.Length < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 54, null), count: 1);
                                bValid = false;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 54, null), count: 1);
                            bValid = false;
                        }
                    }
                }
                else
                {
                    // Without a positive order id, any non-zero system or area code is refused
                    // outright.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString().Length > 0 && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString()) != 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 484, null), count: 1);
                        bValid = false;
                    }

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString().Length > 0 && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AREACODE_ID"].ToString()) != 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 486, null), count: 1);
                        bValid = false;
                    }
                }

                // UNIT OF MEASURE

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["UOM"].ToString().Length > 0)
                {
                    dsProps = null;
                    // A UOM must exist as a UOM_CODE in UOM_MSTR; a miss gives the common
                    // invalid-value message naming UOM.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "UOM_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["UOM"].ToString());
                    if (objDBManager.GetRowCount("UOM_MSTR", "UOM_CODE", dsProps) < 1)
                    {
                        arrlstParam = new List<string>();
                        arrlstParam.Add("UOM");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 43, arrlstParam), count: 1);
                        bValid = false;
                    }
                }

                // DOC_ORGIN
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORGIN_CODE"].ToString().Length > 0)
                {
                    dsProps = null;
                    // The origin code is parsed to an int for the DOC_ORG_MSTR lookup; text that
                    // does not parse is looked up as 0.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORGIN_CODE"].ToString(), out iDocOriginId);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "ID", CEnumerator.DBManager.DataTypes.STRING, iDocOriginId.ToString());
                    if (objDBManager.GetRowCount("DOC_ORG_MSTR", "ID", dsProps) > 0)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"].ToString().Length > 0)
                        {
                            // The same code text is then parsed as an OriginType. Enum.TryParse
                            // accepts a member name or a number, and a number outside the named
                            // members still succeeds and lands in the default case with message
                            // 66. Text it cannot parse returns at once with the invalid-input
                            // message.
                            if (!Enum.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORGIN_CODE"].ToString(), out eOrginType))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null), count: 1);
                                return eReturnCode;
                            }
                            switch (eOrginType)
                            {
                                // Each origin type looks up the origin name code in its own master
                                // table; a miss gives message 66. Without an origin name code no
                                // lookup is made.
                                case CEnumerator.Document.OriginType.CUSTOMER:
                                    dsProps = null;
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "CUSTOMER_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"].ToString());
                                    if (objDBManager.GetRowCount("CUSTOMER_MSTR", "CUSTOMER_CODE", dsProps) < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 66, null), count: 1);
                                        bValid = false;
                                    }
                                    break;
                                case CEnumerator.Document.OriginType.VENDOR:
                                    dsProps = null;
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "VENDOR_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"].ToString());
                                    if (objDBManager.GetRowCount("VENDOR_HDR_MST", "VENDOR_CODE", dsProps) < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 66, null), count: 1);
                                        bValid = false;
                                    }
                                    break;
                                case CEnumerator.Document.OriginType.OTHERS:
                                    dsProps = null;
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "OTHER_UNIT_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"].ToString());
                                    if (objDBManager.GetRowCount("OTHUNIT_HDR_MSTR", "OTHER_UNIT_CODE", dsProps) < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 66, null), count: 1);
                                        bValid = false;
                                    }
                                    break;
                                case CEnumerator.Document.OriginType.DISCIPLINE:
                                    dsProps = null;
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "DISPLN_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"].ToString());
                                    if (objDBManager.GetRowCount("DISCIPLINE_MSTR", "DISPLN_CODE", dsProps) < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 66, null), count: 1);
                                        bValid = false;
                                    }
                                    break;
                                default:
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 66, null), count: 1);
                                    bValid = false;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // An origin code not found in DOC_ORG_MSTR gives message 65; below, an
                        // origin name code given without any origin code gives message 70.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 65, null), count: 1);
                        bValid = false;
                    }
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORGIN_NAME_CODE"].ToString() != string.Empty)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 70, null), count: 1);
                    bValid = false;
                }

                //Relative Position Back up parameters data is available or not

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ADJACENT_TASK_ID"].ToString(), out iAdjTaskId);
                // A positive ADJACENT_TASK_ID must name a task in the same WBS and under the same
                // parent as the new task. Example: WBS 7 and parent 12, with the adjacent task in
                // WBS 7 under parent 15, adds message 132. dsWBS is reused here, replacing the WBS
                // row read earlier.
                if (iAdjTaskId > 0)
                {
                    items = new List<string>();
                    items.Add(iAdjTaskId.ToString());
                    strSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 4, items), "WBS_ID,PARENT_ID");
                    dsWBS = objDBManager.GetData(strSQL);
                    // A failed read returns at once with the common error message, like the WBS
                    // read above.
                    if (dsWBS == null || dsWBS.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null), count: 1);
                        return eReturnCode;
                    }

                    if (dsWBS.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsWBS.Tables[0].Rows[0]["WBS_ID"].ToString(), out iAdjWbsID);
                        int.TryParse(dsWBS.Tables[0].Rows[0]["PARENT_ID"].ToString(), out iAdjParentID);
                        if (iAdjWbsID != iWBSID)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 504, null), count: 1);
                            bValid = false;
                        }
                        if (iAdjParentID != iTaskID)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 132, null), count: 1);
                            bValid = false;
                        }
                    }
                    else
                    {
                        // An adjacent task that is not found gives the same message as one in
                        // another WBS.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 504, null), count: 1);
                        bValid = false;
                    }
                }

                // Extern Timesheet
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOK_RESOURCE"].ToString().Length > 0 && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOK_RESOURCE"].ToString()) > 0)
                {
                    // Resource booking needs an ORDER_MASTER row for this order with
                    // TIME_BOOKING_LEVEL 1, else message 389. BOOK_RESOURCE is read with
                    // int.Parse, so non-numeric text throws into the catch block.
                    dsProps = null;
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderID.ToString());
                    Wrench_SQLBank.CSQLManager.MakeParm(ref dsProps, "TIME_BOOKING_LEVEL", CEnumerator.DBManager.DataTypes.INTEGER, "1");
                    if (objDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", dsProps) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 389, null), count: 1);
                        bValid = false;
                    }
                    else
                    {
                        strSQL = string.Empty;
                        items = new List<string>();
                        items.Add(iTaskID.ToString());
                        // The count query runs on the parent id held in iTaskID; a positive CNT
                        // refuses the booking with message 390.
                        strSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 274, items), "CNT");
                        dsCount = new System.Data.DataSet();
                        dsCount = objDBManager.GetData(strSQL);
                        if (dsCount != null && dsCount.Tables.Count > 0 && dsCount.Tables[0].Rows.Count > 0 && int.Parse(dsCount.Tables[0].Rows[0]["CNT"].ToString()) > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 390, null), count: 1);
                            bValid = false;
                        }
                    }
                }

                // Custom Properties
                if (oDsInput.Tables.Contains("TASK_CUSTOM_PROPERTY") && oDsInput.Tables["TASK_CUSTOM_PROPERTY"] != null && oDsInput.Tables["TASK_CUSTOM_PROPERTY"].Rows.Count > 0
                    && oDsInput.Tables["TASK_CUSTOM_PROPERTY"].AsEnumerable().Any(row => (int)CEnumerator.Objects.ACTIVITY == row.Field<int>("OBJECT_TYPE") && row.Field<int>("OBJECT_ID") == iTaskGenoKey))
                {
                    // Supplied custom properties are used only when a TASK_CUSTOM_PROPERTY row has
                    // OBJECT_TYPE ACTIVITY and OBJECT_ID equal to the parsed GENO_KEY. They are
                    // repacked into the layout from GetSchemaSaveCustomProperties and handed to
                    // ValidateSaveCustomProperties.
                    objCustomProperty = new CCustomProperties(ref moBaton);
                    dsSaveCustomProperty = new DataSet();
                    dsTempCustProperty = new DataSet();
                    dsSaveCustomProperty = objCustomProperty.GetSchemaSaveCustomProperties();
                    if (dsSaveCustomProperty == null && dsSaveCustomProperty.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, items), count: 1);
                        bValid = false;
                    }

                    // The Any test above guarantees at least one matching row, which
                    // CopyToDataTable needs because it throws on an empty sequence.
                    dsTempCustProperty.Merge(oDsInput.Tables["TASK_CUSTOM_PROPERTY"].AsEnumerable().Where(row => row.Field<int>("OBJECT_TYPE") == (int)CEnumerator.Objects.ACTIVITY
                                                                        && row.Field<int>("OBJECT_ID") == iTaskGenoKey).CopyToDataTable());


                    drCustPropDataRow = null;
                    // One INPUT_MAIN row carries the request's PROCESS_ID, the genealogy key, the
                    // ACTIVITY object type and revision 0. The property rows keep only PROCESS_ID,
                    // CHAR_FIELD, CHAR_VALUE and LOV_ID when merged into INPUT_PROPERTIES, so both
                    // tables carry PROCESS_ID.
                    drCustPropDataRow = dsSaveCustomProperty.Tables["INPUT_MAIN"].NewRow();
                    drCustPropDataRow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                    drCustPropDataRow["OBJECT_ID"] = iTaskGenoKey;
                    drCustPropDataRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.ACTIVITY;
                    drCustPropDataRow["OBJECT_REV_NO"] = 0;
                    dsSaveCustomProperty.Tables["INPUT_MAIN"].Rows.Add(drCustPropDataRow);
                    dsSaveCustomProperty.Tables["INPUT_PROPERTIES"].Merge(new DataView(dsTempCustProperty.Tables[0])
                            .ToTable(false, new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }));
                    // AcceptChanges marks every added and merged row as unchanged before the
                    // validator sees the dataset.
                    dsSaveCustomProperty.AcceptChanges();
                    // A FAILURE clears bValid; no message is added here.
                    if (objCustomProperty.ValidateSaveCustomProperties(ref dsSaveCustomProperty) == CEnumerator.ReturnCode.FAILURE)
                    {
                        bValid = false;
                    }
                }
                else
                {
                    objCustomProperty = new CCustomProperties(ref moBaton);
                    dsCustomProperty = new System.Data.DataSet();

                    // Without supplied properties, the property definitions for the genealogy key
                    // at revision 0 are fetched. If any mandatory, non-obsolete property lacks a
                    // default, message 91 lists the names of every mandatory property, including
                    // ones that are obsolete or have a default. A key of 0 or less skips this.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenokey);
                    if (iGenokey > 0)
                    {
                        objCustomProperty.GetCustomProperties(CEnumerator.Objects.ACTIVITY, iGenokey, 0, ref dsCustomProperty);
                        if (dsCustomProperty != null && dsCustomProperty.Tables.Count > 0 && dsCustomProperty.Tables[0].Rows.Count > 0)
                        {
                            if (dsCustomProperty.Tables[0].Select("IS_MANDATORY = 1 AND IS_OBSOLETE = 0 AND (DEFAULT_VALUE IS NULL OR DEFAULT_VALUE = '')").Length > 0)
                            {
                                items = new List<string>();
                                items.Add(String.Join(",", dsCustomProperty.Tables[0].AsEnumerable().Where(row => row.Field<int>("IS_MANDATORY") == 1).Select(row => row.Field<string>("CHAR_NAME")).ToArray()));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROPERTY, 91, items), count: 1);
                                bValid = false;
                            }
                        }
                    }
                }



                // Workflow Validation
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"].ToString(), out iWfTeamId);

                // A workflow team id above 1 must be available for task objects; 0, 1 and text
                // that does not parse (read as 0) skip the check.
                if (iWfTeamId > 1 && !new CWorkflow(ref moBaton).WFAvailableInModule(iWfTeamId, CEnumerator.Objects.TASK))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 238, null), count: 1);
                    bValid = false;
                }

                // Only an unbroken bValid turns the result into SUCCESS; any check that cleared
                // it, including security refusals that add no message here, leaves FAILURE.
                if (bValid)
                {
                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception exc)
            {
                // Any exception, such as one from an int.Parse call above, adds the general error
                // message with the exception text, and the result stays FAILURE.
                arrlstParam = new List<string>();
                arrlstParam.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, arrlstParam), count: 1);
            }
            finally
            {
                // The exit trace is written on every path, including the early returns and the
                // exception path.
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                objDiag = null;
                objDBManager = null;
                objCustomProperty = null;
                objSecurity = null;
                dsProps = null;
                dsSaveCustomProperty = null;
                dsTempCustProperty = null;
                drCustPropDataRow = null;
                items = null;
                dsTempTable = null;
                arrlstParam = null;
            }

            return eReturnCode;
        }

        #endregion
    }
}
