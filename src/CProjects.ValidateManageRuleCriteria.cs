/*
 * Checks a rule-set criteria request held in a DataSet and returns Success only when every check
 * passes; otherwise it returns the value -1 cast to ReturnCode. Each failed check adds an error to
 * moBaton.Messages, and per-row failures also add a row to the PROCESS_DETAILS table. The
 * request-level checks run first: input shape, field data, that the rule set exists, update
 * access, order status, that the calendar exists, and that no rule id is repeated. If any of these
 * fails, the method stops. Next it runs a cyclic-reference check on a copy of the criteria table
 * and puts the processed rows back. It then checks the reference, date type, operator and
 * constraint fields of each criteria row. The input DataSet is changed in place: PROCESS_DETAILS
 * may be added, and the criteria rows are replaced, with LINK_SL_NO renamed to SL_NO.
 */
using System;
using System.Data;
using System.DirectoryServices;
using System.Collections.Generic;

using Wrench_Shared;

using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Errors are reported through moBaton.Messages rather than thrown. Even the
        /// NucleusExceptions raised below are caught inside this method and become a message with a
        /// -1 result.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageRuleCriteria(DataSet oDsInput)
        {
            // Logs Bridge here and BridgeReturn in the finally block, so every exit is paired,
            // including early returns and caught exceptions.
            CDiagnostics oPerfLogger = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = default(CDBManager);
            CSecurity oSecurity = default(CSecurity);
            CTools oTools = default(CTools);
            // Only the assignment near the end sets Success. Early returns, failed checks and
            // caught exceptions all leave this -1 value.
            CEnumerator.ReturnCode lnReturn = (CEnumerator.ReturnCode)(-1);

            DataSet oDS = default(DataSet);
            DataSet oDS1 = default(DataSet);
            DataSet oDS2 = default(DataSet);

            DataTable oDTCheck = default(DataTable);
            DataTable oDTBackup = default(DataTable);
            

            List<string> lsListParams = default(List<string>);
            List<string> lsListParamsForNavi = default(List<string>);

            // Int32.TryParse writes 0 when the text is not a number, so this -1 never survives the
            // parse. A bad RULE_SET_ID ends up as 0 and fails the check that the id is above zero.
            Int32 lnRuleSetID = -1;
            Int32 lnOrderID = 0;
            Int32 lnCalendarID = 0;
            Int32 lnRuleID = 0;
            Int32 lnProcessID = 0;
            // These per-row fields are reset or overwritten at the start of each loop pass. Values
            // from one criteria row therefore never carry over into the next.
            Int32 lnDao = 0;
            Int32 lnDaoID = 0;
            Int32 lnDaoDateType = 0;
            Int32 lnDaoType = 0;
            Int32 lnPartnerID = 0;
            Int32 lnConstraintDateType = 0;

            CEnumerator.ReturnCode boolCyclicReference = CEnumerator.ReturnCode.Failure;
            bool boolSuccess = true;
            // boolCont gates all type and operator checks for a row. boolBreak only skips the
            // database lookup that depends on an id already found to be invalid.
            bool boolCont = true;
            bool boolBreak = false;
            // Set by CheckCyclicRefExists through its ref parameter, and read before the method's
            // own return code.
            bool boolIsNotValid = false;

            string lsMessage = string.Empty;
            string lsProcessCaption = string.Empty;
            string lsRuleSetName = string.Empty;
            string lsRuleCaption = string.Empty;
            string lsCriteriaOperator = string.Empty;
            string lsDaoOperator = string.Empty;

            CEnumerator.Project.RuleCriteriaRefType eRuleCriteriaRefType;
            CEnumerator.Project.RuleCriteriaRefDateType eRuleCriteriaRefDateType;
            CEnumerator.Project.RuleConstraintCriteriaRefType eRuleConstraintCriteriaRefType;
            CEnumerator.Project.RuleConstraintCriteriaRefDateType eRuleConstraintCriteriaRefDateType;

            Int32 lnOrderStatus = 0;
            Int32 lnIsProjectEnq = 0;
            string lsConFilter = string.Empty;

            try
            {
                oPerfLogger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Bridge);
                // INPUT_MAIN needs at least one row, and only row 0 is read. Throwing here sends
                // control to the catch, which turns it into message 1.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 2) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    //Invalid Format
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2, null, 1));
                }

                // A missing column makes the indexer throw, and that is caught below. An empty or
                // DBNull value becomes an empty string and parses to 0.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RULE_SET_ID"].ToString(), out lnRuleSetID);
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out lnProcessID);

                // Field-level validation runs before any database access. Its failure returns -1
                // at once, and this method adds no message of its own.
                if (ValidateDataManageRuleCriteria(oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return lnReturn;
                }

                // Covers non-numeric, empty, zero and negative RULE_SET_ID, since all of these
                // parse to 0 or less.
                if (lnRuleSetID <= 0)
                {
                    //Invalid Format
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2, null, 1));
                }

                // Each helper is built with the same moBaton that this method writes its messages
                // to.
                oDBManager = new CDBManager(ref this.moBaton);
                oSecurity = new CSecurity(ref this.moBaton);
                oTools = new CTools(ref this.moBaton);
                lsListParams = new List<string>();


                lsListParams.Add(lnRuleSetID.ToString());
                // SQL 99 is run with the rule set id as its only parameter. The first row supplies
                // ORDER_ID and RULE_SET_NAME. If no row comes back, message 248 is added but
                // checking goes on so later checks can add their own messages, and lnOrderID stays
                // 0.
                oDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 99, lsListParams));
                if ((oDS == null) || (oDS.Tables.Count == 0) || (oDS.Tables[0].Rows.Count == 0))
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 248), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                    boolSuccess = false;
                }
                else
                {
                    Int32.TryParse(oDS.Tables[0].Rows[0]["ORDER_ID"].ToString(), out lnOrderID);
                    lsRuleSetName = oDS.Tables[0].Rows[0]["RULE_SET_NAME"].ToString();
                }

                // Update access is required only when an order was found and the login name is not
                // ADMIN, compared in upper case so "admin" also skips it. No message is added here
                // when access is refused.
                if (
                    (lnOrderID > 0)
                    && (!this.moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                    && (oSecurity.CheckSecurity(CEnumerator.Objects.PROJECT, lnOrderID, CEnumerator.Project.Security.MY_PROJECT_DETAILS, this.moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Update)
                )
                {
                    boolSuccess = false;
                }

                if (oDBManager == null)
                {
                    oDBManager = new CDBManager(ref this.moBaton);
                }

                // SQL 1 is run with the order id. When the rule set was not found, it runs with
                // "0".
                lsListParamsForNavi = new List<string>();
                lsListParamsForNavi.Add(lnOrderID.ToString());

                oDS = new DataSet();
                lsConFilter = string.Empty;
                // FilterFields is given a comma-separated list so the query returns just the
                // PROJECT_ENQUIRY and ORDER_STATUS fields.
                lsConFilter = CEnumerator.Project.ProjectSP.PROJECT_ENQUIRY.ToString() + "," + CEnumerator.Project.ProjectSP.ORDER_STATUS.ToString();
                oDS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 1, lsListParamsForNavi), lsConFilter));

                if ((oDS != null) && (oDS.Tables.Count > 0) && (oDS.Tables[0].Rows.Count > 0))
                {
                    Int32.TryParse(oDS.Tables[0].Rows[0][CEnumerator.Project.ProjectSP.ORDER_STATUS.ToString()].ToString(), out lnOrderStatus);
                    Int32.TryParse(oDS.Tables[0].Rows[0][CEnumerator.Project.ProjectSP.PROJECT_ENQUIRY.ToString()].ToString(), out lnIsProjectEnq);
                    // Order status 1 blocks changes to the criteria. Message 379 is used when the
                    // enquiry flag is 1, and message 380 otherwise.
                    if (lnOrderStatus == 1)
                    {
                        lsListParams = new List<string>();
                        if (lnIsProjectEnq == 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 379), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                        else
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 380), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                        }
                        boolSuccess = false;
                    }
                }




                
                // A non-numeric CALENDAR_ID parses to 0 and is still looked up. Fewer than one
                // matching CALENDAR_MASTER row gives message 249.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString(), out lnCalendarID);
                oDS1 = new DataSet();
                CSQLManager.MakeParm(ref oDS1, CEnumerator.Project.RulesetSP.CALENDAR_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, lnCalendarID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                if (oDBManager.GetRowCount("CALENDAR_MASTER", CEnumerator.Project.RulesetSP.CALENDAR_ID.ToString(), oDS1) < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 249), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                    boolSuccess = false;
                }

                // The per-row checks below write failures into PROCESS_DETAILS, so the table is
                // created here when the caller did not supply it.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oDTCheck = new DataTable();
                    oDTCheck.TableName = "PROCESS_DETAILS";
                    oDTCheck = oTools.CreateTableProcessDetails();

                    oDsInput.Tables.Add(oDTCheck);
                }

                if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Count > 0)
                {
                    // ToTable(true, RULE_ID) keeps one row per distinct RULE_ID. For example, rows
                    // with RULE_ID 5, 7, 5 give 2 distinct ids against 3 rows, so message 356 is
                    // added. Each rule may appear only once per request.
                    oDTBackup = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].DefaultView.ToTable(true, CEnumerator.Project.RuleSetCriteriaDetailsSP.RULE_ID.ToString());
                    if (
                        (oDTBackup != null)
                        && (oDTBackup.Rows.Count > 0)
                        && (oDTBackup.Rows.Count != oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Count)
                    )
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 356), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                        boolSuccess = false;
                    }
                }

                // All request-level checks have now run, so every message they produced is
                // collected before returning. The criteria table has not been reshaped yet.
                if (!boolSuccess)
                {
                    return lnReturn;
                }

                // The column is added to the live table so the copy made next already has
                // LINK_SL_NO for the cyclic-reference check to use.
                if (!oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Columns.Contains("LINK_SL_NO"))
                {
                    oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Columns.Add("LINK_SL_NO", typeof(Int32));
                }

                oDTBackup = new DataTable();
                // Copy takes both schema and rows. CheckCyclicRefExists receives the copy by ref,
                // so the table merged back below is whatever that call leaves in oDTBackup.
                oDTBackup = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Copy();


                // RULE_ID and REF_ID are passed as the two columns that link one criteria row to
                // another.
                boolCyclicReference = oTools.CheckCyclicRefExists( ref oDTBackup, ref boolIsNotValid, CEnumerator.Project.RuleSetCriteriaDetailsSP.RULE_ID.ToString(), CEnumerator.Project.RuleSetCriteriaDetailsSP.REF_ID.ToString());



                // The invalid flag is checked before the return code and is the only one of the
                // two that adds a message here, message 69.
                if (boolIsNotValid)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 69), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                    return lnReturn;
                }

                

                // A Failure result returns -1 without adding a message in this method.
                if (boolCyclicReference == CEnumerator.ReturnCode.Failure)
                {
                    return lnReturn;
                }

                // The rows of the live table are replaced rather than the table itself, so
                // oDsInput keeps the same DataTable object. Merge matches the copy's columns by
                // name.
                oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Clear();
                oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Merge(oDTBackup);
                oDTBackup.Clear();

                if (oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Columns.Contains("LINK_SL_NO"))
                {
                    // After the rename, the sequence values produced alongside the
                    // cyclic-reference check sit in the SL_NO column of the caller's table.
                    oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Columns["LINK_SL_NO"].ColumnName = CEnumerator.Project.RuleSetCriteriaSP.SL_NO.ToString();
                }

                // The loop never stops early. Every row is checked so that all of its errors are
                // reported in one pass.
                for (int lnLoop = 0; lnLoop < oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows.Count; ++lnLoop)
                {
                    boolBreak = false;
                    boolCont = true;
    
                    lsRuleCaption = string.Empty;
                    lsCriteriaOperator = string.Empty;
                    lsDaoOperator = string.Empty;
                    lnRuleID = 0;
                    lnDao = 0;
                    lnDaoID = 0;
                    lnDaoType = 0;
                    lnDaoDateType = 0;


                    // Int32.TryParse always writes its out value. Empty or DBNull cells become 0;
                    // for example, a blank REF_TYPE gives lnDao 0, which is then judged by the
                    // enum check below.
                    Int32.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[lnLoop]["RULE_ID"].ToString(), out lnRuleID);
                    Int32.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[lnLoop]["REF_TYPE"].ToString(), out lnDao);
                    Int32.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[lnLoop]["REF_ID"].ToString(), out lnDaoID);
                    Int32.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[lnLoop]["REF_CRITERIA_DATE_TYPE"].ToString(), out lnDaoDateType);
                    Int32.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[lnLoop]["CONSTRAINT_REF_TYPE"].ToString(), out lnDaoType);
                    Int32.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[lnLoop]["CONSTRAINT_REF_ID"].ToString(), out lnPartnerID);
                    Int32.TryParse(oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[lnLoop]["CONSTRAINT_REF_DATE_TYPE"].ToString(), out lnConstraintDateType);
                    // Operators are kept as raw strings with no trimming. DBNull becomes an empty
                    // string.
                    lsCriteriaOperator = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[lnLoop]["CRITERIA_OPERATOR"].ToString();
                    lsDaoOperator = oDsInput.Tables["INPUT_RULE_CRITERIA_DTL"].Rows[lnLoop]["CONSTRAINT_OPERATOR"].ToString();


                    // A missing rule id gets a process-detail row against the rule set's id and
                    // name, because there is no rule caption yet. Clearing boolCont skips all
                    // other checks for this row.
                    if (lnRuleID <= 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 250), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                        lsProcessCaption = string.Empty;
                        lsProcessCaption = "Rule Set Criteria Create";
                        // The failure text is "Failed to create criteria" joined directly, with no
                        // separator, to the ToString of the message just added.
                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleSetID, lsRuleSetName, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                        boolSuccess = false;
                        boolCont = false;
                        boolBreak = true;
                    }

                    // SQL 104 takes both the rule set id and the rule id, so a rule that exists
                    // only under another rule set is not found. When found, RULE_DESCRIPTION
                    // becomes the caption used in later process-detail rows for this row.
                    if ((lnRuleID > 0) && (!boolBreak))
                    {
                        lsListParams = new List<string>();
                        lsListParams.Add(lnRuleSetID.ToString());
                        lsListParams.Add(lnRuleID.ToString());
                        oDS2 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 104, lsListParams));
                        if ((oDS2 == null) || (oDS2.Tables.Count == 0) || (oDS2.Tables[0].Rows.Count == 0))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 250), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                            lsProcessCaption = string.Empty;
                            lsProcessCaption = "Rule Set Criteria Create";
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleSetID, lsRuleSetName, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                            boolSuccess = false;
                            boolCont = false;
                        }
                        else
                        {
                            lsRuleCaption = oDS2.Tables[0].Rows[0]["RULE_DESCRIPTION"].ToString();
                        }
                    }

                    // Reached only when the rule id is positive and was found under this rule set.
                    if (boolCont)
                    {
                        // Enum.TryParse accepts any integer string, even one with no named member,
                        // so IsDefined is also needed. For example, "99" parses, but IsDefined is
                        // false, giving message 251.
                        if (!Enum.TryParse(lnDao.ToString(), out eRuleCriteriaRefType) || !Enum.IsDefined(typeof(CEnumerator.Project.RuleCriteriaRefType), eRuleCriteriaRefType))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 251), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                            lsProcessCaption = string.Empty;
                            lsProcessCaption = "Rule Criteria Create";
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                            boolSuccess = false;
                        }

                        // A Project reference needs a positive REF_ID that exists as a rule, plus
                        // a Planned or Forecast date type. boolBreak is reset so it only skips the
                        // lookup below.
                        if (lnDao == (Int32)CEnumerator.Project.RuleCriteriaRefType.Project)
                        {
                            boolBreak = false;
                            if (lnDaoID <= 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 252), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                                lsProcessCaption = string.Empty;
                                lsProcessCaption = "Rule Criteria Create";
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                boolSuccess = false;
                                boolBreak = true;
                            }

                            if ((lnDaoID > 0) && (!boolBreak))
                            {
                                oDS1 = new DataSet();
                                CSQLManager.MakeParm(ref oDS1, CEnumerator.Project.RuleSetCriteriaDetailsSP.RULE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, lnDaoID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                // The ORDER_RULE count is filtered on RULE_ID alone, so a
                                // referenced rule from any rule set satisfies it.
                                if (oDBManager.GetRowCount("ORDER_RULE", CEnumerator.Project.RuleSetCriteriaDetailsSP.RULE_ID.ToString(), oDS1) < 1)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 252), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                                    lsProcessCaption = string.Empty;
                                    lsProcessCaption = "Rule Criteria Create";
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                    boolSuccess = false;
                                }
                            }

                            // Only Planned and Forecast pass. Any other value gives message 253,
                            // including other members defined in RuleCriteriaRefDateType.
                            switch (lnDaoDateType)
                            {
                                case (Int32)CEnumerator.Project.RuleCriteriaRefDateType.Planned:
                                case (Int32)CEnumerator.Project.RuleCriteriaRefDateType.Forecast:
                                    break;

                                default:
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 253), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                                    lsProcessCaption = string.Empty;
                                    lsProcessCaption = "Rule Criteria Create";
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                    boolSuccess = false;
                                    break;
                            }
                        }

                        // Calendar references accept any date type defined in
                        // RuleCriteriaRefDateType, not only Planned and Forecast.
                        if (lnDao == (Int32)CEnumerator.Project.RuleCriteriaRefType.Calendar && (!Enum.TryParse(lnDaoDateType.ToString(), out eRuleCriteriaRefDateType) || !Enum.IsDefined(typeof(CEnumerator.Project.RuleCriteriaRefDateType), eRuleCriteriaRefDateType)))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 253), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                            lsProcessCaption = string.Empty;
                            lsProcessCaption = "Rule Criteria Create";
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                            boolSuccess = false;
                        }

                        // The operator must be exactly "+" or "-". For example, " +" with a
                        // leading space or "plus" gives message 67.
                        if (lsCriteriaOperator.Length == 0 || (lsCriteriaOperator != "+" && lsCriteriaOperator != "-"))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 67), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                            lsProcessCaption = string.Empty;
                            lsProcessCaption = "Rule Criteria Create";
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                            boolSuccess = false;
                        }

                        // The constraint operator is optional, but when given it must equal
                        // "GREATER THAN" or "LESS THAN" ignoring case. For example, "Less Than"
                        // passes and "<" gives message 68.
                        if (lsDaoOperator.Length > 0 && lsDaoOperator.ToUpper() != "GREATER THAN" && lsDaoOperator.ToUpper() != "LESS THAN")
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 68), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                            lsProcessCaption = string.Empty;
                            lsProcessCaption = "Rule Criteria Create";
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                            boolSuccess = false;
                        }

                        // A constraint type without an operator is rejected. An operator with a
                        // constraint type of 0 is not caught by this check.
                        if ((lnDaoType > 0) && (lsDaoOperator.Length == 0))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 70), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                            lsProcessCaption = string.Empty;
                            lsProcessCaption = "Rule Criteria Create";
                            oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                            boolSuccess = false;
                        }

                        // A CONSTRAINT_REF_TYPE of zero or below, including blank, means there is
                        // no constraint, and none of the checks in this block run.
                        if (lnDaoType > 0)
                        {
                            // Uses the same parse-then-IsDefined pair as the reference type,
                            // reporting message 254.
                            if (!Enum.TryParse(lnDaoType.ToString(), out eRuleConstraintCriteriaRefType) || !Enum.IsDefined(typeof(CEnumerator.Project.RuleConstraintCriteriaRefType), eRuleConstraintCriteriaRefType))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 254), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                                lsProcessCaption = string.Empty;
                                lsProcessCaption = "Rule Criteria Create";
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                boolSuccess = false;
                            }

                            // A Project constraint needs a positive CONSTRAINT_REF_ID that exists
                            // in ORDER_RULE. Otherwise it reports message 255 for a missing id or
                            // message 13 for an unknown rule.
                            if (lnDaoType == (Int32)CEnumerator.Project.RuleConstraintCriteriaRefType.Project)
                            {
                                boolBreak = false;
                                if (lnPartnerID <= 0)
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 255), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                                    lsProcessCaption = string.Empty;
                                    lsProcessCaption = "Rule Criteria Create";
                                    oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                    boolSuccess = false;
                                    boolBreak = true;
                                }

                                if ((lnPartnerID > 0) && (!boolBreak))
                                {
                                    oDS1 = new DataSet();
                                    CSQLManager.MakeParm(ref oDS1, CEnumerator.Project.RuleSetCriteriaDetailsSP.RULE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, lnPartnerID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                    if (oDBManager.GetRowCount("ORDER_RULE", CEnumerator.Project.RuleSetCriteriaDetailsSP.RULE_ID.ToString(), oDS1) < 1)
                                    {
                                        lsListParams = new List<string>();
                                        // This text fills the parameter of message 13 so the
                                        // generic "not found" message names what was missing.
                                        lsListParams.Add("constraint reference rule");

                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 13, lsListParams), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                                        lsProcessCaption = string.Empty;
                                        lsProcessCaption = "Rule Criteria Create";
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                        boolSuccess = false;
                                    }
                                }

                                // Constraint date types are compared against the
                                // RuleCriteriaRefDateType members Planned and Forecast. Any other
                                // value gives message 256.
                                switch (lnConstraintDateType)
                                {
                                    case (Int32)CEnumerator.Project.RuleCriteriaRefDateType.Planned:
                                    case (Int32)CEnumerator.Project.RuleCriteriaRefDateType.Forecast:
                                        break;

                                    default:
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 256), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                                        lsProcessCaption = string.Empty;
                                        lsProcessCaption = "Rule Criteria Create";
                                        oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                        boolSuccess = false;
                                        break;
                                }
                            }

                            // A Calendar constraint accepts any member defined in
                            // RuleConstraintCriteriaRefDateType, checked by the same TryParse and
                            // IsDefined pair.
                            if (lnDaoType == (Int32)CEnumerator.Project.RuleConstraintCriteriaRefType.Calendar && (!Enum.TryParse(lnConstraintDateType.ToString(), out eRuleConstraintCriteriaRefDateType) || !Enum.IsDefined(typeof(CEnumerator.Project.RuleConstraintCriteriaRefDateType), eRuleConstraintCriteriaRefDateType)))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 256), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
                                lsProcessCaption = string.Empty;
                                lsProcessCaption = "Rule Criteria Create";
                                oTools.FillProcessDetails(oDsInput.Tables["PROCESS_DETAILS"], lnProcessID, lsProcessCaption, CEnumerator.Objects.PROJECT, lnRuleID, lsRuleCaption, CEnumerator.ReturnCode.Failure, "Failed to create criteria"+this.moBaton.Messages[(this.moBaton.Messages.Count - 1)].ToString(), -1, CEnumerator.ErrorType.Error);
                                boolSuccess = false;
                            }
                        }
                    }
                }

                // boolSuccess was still true when the loop began, because the earlier check
                // returned otherwise. Only a clean pass over every row reaches Success.
                if (boolSuccess)
                {
                    lnReturn = CEnumerator.ReturnCode.Success;
                }
            }

            catch (Exception e)
            {
                // The exception text, including that of the NucleusExceptions thrown above,
                // becomes the parameter of message 1. lnReturn keeps -1.
                lsListParams = new List<string>();
                lsListParams.Add(e.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, lsListParams), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error);
            }

            finally
            {
                // Runs on every exit, including the early returns inside the try, so BridgeReturn
                // is always logged.
                oPerfLogger.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BridgeReturn);
                oPerfLogger = null;
                oDBManager = null;
                lsListParams = null;
                lsListParamsForNavi = null;
                oSecurity = null;
                oTools = null;
                oDS2 = null;
                oDTCheck = null;
                oDTBackup = null;
                oDS1 = null;
                oDS = null;
            }

            // Returns either Success or -1. No other ReturnCode value is produced by this method.
            return lnReturn;
        }
    }
}
