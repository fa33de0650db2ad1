/*
 * Creates one project from an input DataSet whose INPUT_MAIN table carries a single row, plus
 * optional tables for viewers, settings, status codes, project types, numbering templates and
 * custom properties. After validation it reserves an ORDER_ID and reads several configuration
 * rows. It then builds insert and query statements for the project row, its team members, viewers,
 * enquiry code, folder and settings into one list, and runs that list once a transaction is open.
 * Helper methods then add status codes, types, templates, custom properties and a WBS with a
 * summary task, and eTrnRetCode records whether a transaction is open so that the commit and the
 * finally block settle it at most once. After the commit the manager's notice is sent on a
 * background task, and the risk register, number generation and operation log are written, where a
 * failure lowers the result to a warning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Wrench_DataContract.RiskManagement;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Publics

        /// <summary>
        /// Method for creating a project.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CreateProject(DataSet oDsInput, int iSourceProjectID = -1)
        {
            #region Declarations

            // Creates one project. Every row for ORDER_MASTER, ORDER_RESOURCES,
            // ORDER_VIEW_RESOURCES and ORDER_SETTINGS goes into loSQL and runs as one batch in a
            // single transaction. Status codes, types, templates, custom properties and the WBS
            // are then added inside that same transaction. Returns m_Success, m_Warning for a
            // partial setup of optional parts, or m_Failure, and the reason is added to
            // moBaton.Messages.
            CDiagnostics oCDiag = new CDiagnostics(ref moBaton);
            // Database manager for this call, assigned at the start of the try block. Every
            // configuration read, the batch execution and each begin, commit and rollback call go
            // through this one instance. The transaction begun on it is therefore the one that the
            // explicit commit or the finally block settles, and replacing it partway through would
            // leave that transaction unsettled.
            Wrench_Utilities.CDBManager oCDB = null;
            // Tools object that supplies the LAST_EDITED_ON and CREATED_ON values and logs
            // transaction errors. It is replaced by a new instance just before the transaction
            // begins. The finally block calls its logger only while a transaction is open, and by
            // that point it has always been assigned, so no null check is needed there.
            Wrench_Utilities.CTools oCTls = null;
            // Work breakdown engine, created only when the AUTO_GEN_ENQ_WBS setting read from
            // query 13 is 0 or 1. The same instance supplies the WBS input schema, creates the WBS
            // and then creates the summary task, so the task is attached to the WBS_ID that this
            // engine reports back.
            CWorkBreakdownStructure oCWBSEngine = null;
            // Custom property service. It is created only when the project's own properties are
            // saved, and it provides both the save schema and the save call.
            CCustomProperties oCCP = null;
            // Frames the manager's creation notice into oDsMail once the batch has run. It works
            // on this request's baton. The actual send uses a separate CMail built on a copied
            // baton, and only when framing produced rows.
            CMail oMail = new CMail(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);

            // loCodeTrace carries the exception text into message 1. loStrPm is rebuilt as the
            // argument list for each numbered query and for some messages. loSQL collects the
            // insert and query statements that run together as one batch after the transaction
            // begins.
            List<string> loCodeTrace = null, loStrPm = null, loSQL = null;
            // eRetCode stays m_Failure until the very end of a clean run. Every early exit inside
            // the try, whether it returns this variable or the literal m_Failure, therefore sends
            // the finally block down its rollback branch. Later steps may lower it to m_Warning,
            // and only a run with no warning turns it into m_Success.
            Wrench_Shared.CEnumerator.ReturnCode eRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
            // eTrnRetCode is m_Success only while a transaction has been begun and not yet
            // committed or rolled back. Both the explicit commit and the finally block reset it to
            // m_Failure before they settle the transaction, so it is never settled twice.
            Wrench_Shared.CEnumerator.ReturnCode eTrnRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Failure;


            // p_oDsCheckSQL holds three result sets in turn: query 14 keyed by GENO_KEY, the
            // filtered configuration row from the document module, and query 13 with the WBS
            // generation settings. Every value needed from one result is copied into a local
            // before the variable is reassigned, so reading an older column after a later query
            // would fail.
            DataSet p_oDsCheckSQL = null;
            // Parameter set built with CSQLManager.MakeParm. A new DataSet is assigned before each
            // statement so that the columns of one insert never carry into the next.
            DataSet p_oDsMaster = null;
            // p_oDsStrTask receives the WBS input schema, and after ManageWBS it also holds the
            // new WBS_ID. p_oDsTask holds the summary task input.
            DataSet p_oDsStrTask = null, p_oDsTask = null;
            // Input sets for the helper methods that add approval status codes, internal status
            // codes, project types, numbering templates and custom properties. Each one is filled
            // by its matching GetSchema call rather than by the empty DataSet created just before
            // it. p_oDsCPOut holds the filtered custom property rows that are merged into the save
            // schema.
            DataSet p_oDsAppStatCode = null, p_oDsIntStatCode = null, p_oDsProjectType = null, p_oDsNumTmp = null, p_oDsCustomProp = null,
                p_oDsCPOut = null;

            // Row builder reused for the status code, WBS and summary task inputs. Each use takes
            // a NewRow from its target table and adds the row back to that same table.
            DataRow oDrTask = null;

            int p_iAutoGenCode = -1;
            // ORDER_ID of the new project, taken from GetNextId right after validation. Every
            // insert in the batch, the mail header, each helper input and the risk register carry
            // this value. After the commit it is also written back into the caller's INPUT_MAIN
            // row.
            int p_iOrderId = 0;
            // Parsed from WBS_ID in the WBS input row after ManageWBS returns. The summary task is
            // created only when this value parses to a number above 0.
            int p_iNewWBSId = 0;
            // Input GENO_KEY converted to an int. Only custom property rows whose OBJECT_ID equals
            // it are saved for the project, and a GENO_KEY that does not parse becomes 0 through
            // TryParse.
            int p_iGenoKey = -1;

            // Holds the parsed RESTRICT_TIMELOG_FOR_PROJ_RES value. Its starting value of 0 is
            // what gets written when the input column is DBNull.
            int p_iTrackIssuesInMulBatchId = 0;
            // Holds the parsed COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE value. Its starting value
            // of 0 is what gets written when the input column is DBNull.
            int p_iRetainManWFRes = 0;

            // AUTO_ADD_USER_ROLE from CONFIG_ORDER. Only the value 1 adds query 3003 for the
            // manager and for the creator, and any other value, including a read of 0, skips both.
            int p_iAutoAddUerRole = 0;
            // Starts as the parsed PROJECT_ENQUIRY input and decides the enquiry code insert and
            // the status code copies. Both of those steps run before the variable is overwritten
            // with the AUTO_GEN_ENQ_WBS setting for the WBS step, so moving either of them after
            // that point would change which value they test.
            int p_iEnqAutoGenCode = -1;

            // Revision series taken from the query 14 row. The -1 lasts only until the parse,
            // which stores either the parsed number or 0.
            int p_iRevSeriesGenId = -1;
            // Configured INHERIT_TSHT_CUST_PROP_OBJ value. A value of -1 means the configuration
            // column was DBNull or blank, and in that case the column is left off the project row.
            int p_iInheritTshtCustPropObj = -1;

            // Risk analysis mode read from the configuration row. Only the eManual value creates a
            // risk register after the commit.
            int p_iRegID = -1;

            string sCurrencySym = string.Empty;

            // Field list passed to CSQLManager.FilterFields together with document module query
            // 106. The two names are the columns read from the first row of that result.
            string p_sKeyVal = string.Empty;

            // Set once from INPUT_MAIN. When it is true, the project's own custom properties are
            // not saved. The same input condition separately flags the project type input so that
            // it skips them as well.
            bool blnSkipCustomProperty = false;

            RiskRegister oRiskReg = null;

            // The request is created empty at the start. At most one MailList, for the project
            // manager, is added to it, so a project without a manager leaves the list empty and no
            // mail is framed.
            MailList oMailList = null;
            MailRequest oMailRequest = null;

            // oDsMail is filled by FrameMailStructure. oMailSender is created only when that
            // framing succeeds with at least one row, and whether it is null decides if a send is
            // started after the commit.
            DataSet oDsMail = null;
            CMail oMailSender = null;
            // Timesheet level taken from the query 14 row. It is written to the manager's and the
            // creator's ORDER_RESOURCES rows.
            int p_iTimesheetLevelId = -1;

            //parm holders
            int idefFunctionalRoleRateTypeId = -1, idefBaseCurrencyRateTypeId = -1, igenericRateTypeId = -1;
            string sfunctionalCurrency = string.Empty, sbaseCurrency = string.Empty;
            // -1 marks a precision that was DBNull or did not parse, and that keeps
            // FUNCTIONAL_CURRENCY_DECIMAL_PRECISION off the project row.
            decimal idecDecimalPrecision = -1;
            // A null rate is not written. Any non-null value, 0 included, is passed as a decimal
            // parameter.
            decimal? idecHrRate = null;
            int? ifunctionalRoleRateTypeId = null, ibaseCurrencyRateTypeId = null, igenericRateId = null;
            string sfunctionalRoleRateTypeCode = null, sbaseCurrencyRateTypeCode = null, sgenericRateTypeCode = null;
            // Each hour rate stays null when its input column is DBNull and is then left off the
            // project row. Convert.ToDecimal throws on text that is not a number, and that ends in
            // the catch with message 1.
            decimal? idecfunctionalRoleHrRate = null, idecbaseCurrencyHrRate = null, idecgenericHrRate = null;
            decimal? idecMarginPercent = null;
            bool boverWriteManHourCostManual = false;

            #endregion

            // Validation and the configuration reads also sit inside the try, so any exception
            // becomes message 1 and a failure code instead of leaving the method.
            try
            {
                //Trace log for process starts here.

                oCDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.m_Start);

                // The database manager is created inside the try. If a step fails before the
                // transaction begins, the finally block only clears the reference, because nothing
                // is open to settle.
                oCDB = new CDBManager(ref moBaton);

                // The request and its list are created before validation, so the emptiness check
                // after the batch works whether or not a manager entry was added.
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();
                //Validate input parm list for Create Project task.

                if (this.ValidateCreateProject(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                {
                    // Validation failure returns before GetNextId is called and before any
                    // transaction exists, so nothing has been written to the database at this
                    // point.
                    return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                }
                //Get next primay key to use for ORDER_ID parameter.

                p_iOrderId = GetNextId(Wrench_Shared.CEnumerator.Project.Identifiers.m_OrderID);

                // The parameter list for query 14 holds a single entry, the GENO_KEY text from the
                // input row.
                loStrPm = new List<string>();
                // GENO_KEY picks the row of query 14. That row supplies TIMESHEET_LEVEL_ID for the
                // team members and PROJECT_REVISION_SERIES_ID for the master row.
                loStrPm.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString());

                // The checks that follow look only at the result and its table count. A table with
                // no rows passes them, and the first Rows[0] read further down then throws, which
                // the catch reports as message 1.
                p_oDsCheckSQL = oCDB.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 14, loStrPm));
                // A null result or no tables stops creation with message 222 before any
                // transaction is opened.
                if (p_oDsCheckSQL == null || p_oDsCheckSQL.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 222), "", -1, -1);
                    // Returns before the transaction begins, so the finally block has nothing to
                    // roll back.
                    return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                }

                // Custom properties are skipped only when the SKIP_CUSTOM_PROPERTY column exists
                // and holds exactly "1". A missing column, a blank value or any other value keeps
                // them on.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Equals("1"))
                {
                    blnSkipCustomProperty = true;
                }
                else
                {
                    blnSkipCustomProperty = false;
                }

                #region Set Parm Holder Values
                // A DBNull margin stays null. The lifted comparison at 677 is false for null, so
                // no MARGIN_PERCENT value is sent.
                idecMarginPercent = oDsInput.Tables["INPUT_MAIN"].Rows[0]["MARGIN_PERCENT"] != DBNull.Value ? Convert.ToDecimal(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MARGIN_PERCENT"]) : (decimal?)null;

                // When the input is DBNull, both forms keep their starting values of null and -1.
                // Convert.ToInt32 runs before TryParse, so text that is not a number throws into
                // the catch, and TryParse only rules on values that Convert accepts. Example: a
                // decimal 12.5 converts to 12, but its text "12.5" fails int.TryParse, so the int
                // form becomes -1 and no FUNCTIONAL_ROLE_RATE_TYPE_ID is written.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_ROLE_RATE_TYPE_ID"] != DBNull.Value)
                {
                    // The rate type id is kept twice: as a nullable value, and as an int where -1
                    // means not given. Only the int form is written at 668, and only when it is 0
                    // or more.
                    ifunctionalRoleRateTypeId = Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_ROLE_RATE_TYPE_ID"]);
                    if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_ROLE_RATE_TYPE_ID"].ToString(), out idefFunctionalRoleRateTypeId))
                    {
                        idefFunctionalRoleRateTypeId = -1;
                    }
                }
                // Same conversion order for the base currency rate type. A non-numeric value
                // throws into the catch. A decimal such as 3.0, which Convert accepts, has the
                // text "3.0" that int.TryParse rejects, so -1 is kept.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY_RATE_TYPE_ID_FOR_HOUR_RATE"] != DBNull.Value)
                {
                    ibaseCurrencyRateTypeId = Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY_RATE_TYPE_ID_FOR_HOUR_RATE"]);
                    // Same pattern as above. A value that does not parse becomes -1 and is left
                    // out of the master row.
                    if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY_RATE_TYPE_ID_FOR_HOUR_RATE"].ToString(), out idefBaseCurrencyRateTypeId))
                    {
                        idefBaseCurrencyRateTypeId = -1;
                    }
                }

                // The generic search rate type goes through the same two-step conversion. A DBNull
                // input keeps -1, and the nullable form stays null.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENERIC_SEARCH_RATE_TYPE_ID_FOR_HOUR_RATE"] != DBNull.Value)
                {
                    igenericRateId = Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENERIC_SEARCH_RATE_TYPE_ID_FOR_HOUR_RATE"]);
                    // Same pattern for the generic search rate type. -1 keeps it out of the master
                    // row.
                    if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENERIC_SEARCH_RATE_TYPE_ID_FOR_HOUR_RATE"].ToString(), out igenericRateTypeId))
                    {
                        igenericRateTypeId = -1;
                    }
                }

                // MAN_HOUR_RATE is read as a decimal here for the typed rate parameter further
                // down. DBNull gives null, and then no decimal rate parameter is added.
                idecHrRate = oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAN_HOUR_RATE"] != DBNull.Value ? Convert.ToDecimal(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAN_HOUR_RATE"]) : (decimal?)null;
                idecfunctionalRoleHrRate = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_ROLE_HOUR_RATE"] != DBNull.Value ? Convert.ToDecimal(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_ROLE_HOUR_RATE"]) : (decimal?)null;
                idecbaseCurrencyHrRate = oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY_HOUR_RATE"] != DBNull.Value ? Convert.ToDecimal(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY_HOUR_RATE"]) : (decimal?)null;
                idecgenericHrRate = oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENERIC_SEARCH_HOUR_RATE"] != DBNull.Value ? Convert.ToDecimal(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENERIC_SEARCH_HOUR_RATE"]) : (decimal?)null;

                // The currencies are trimmed, so a value made only of spaces becomes empty and is
                // skipped by the IsNullOrEmpty test. DBNull becomes null, with the same effect.
                sbaseCurrency = oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY"] != DBNull.Value ? oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY"].ToString().Trim() : null;
                sfunctionalCurrency = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_CURRENCY"] != DBNull.Value ? oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_CURRENCY"].ToString().Trim() : null;

                // Convert.ToDecimal throws on non-numeric text before TryParse runs. The fallback
                // to -1 therefore matters only for values that Convert accepts but
                // decimal.TryParse rejects under the current culture.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_CURRENCY_DECIMAL_PRECISION"] != DBNull.Value)
                {
                    // A precision that does not parse is set to -1, and the check at 708 then
                    // leaves FUNCTIONAL_CURRENCY_DECIMAL_PRECISION out.
                    idecDecimalPrecision = Convert.ToDecimal(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_CURRENCY_DECIMAL_PRECISION"]);
                    if (!decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_CURRENCY_DECIMAL_PRECISION"].ToString(), out idecDecimalPrecision))
                    {
                        idecDecimalPrecision = -1;
                    }
                }

                // The rate type codes are trimmed, and DBNull becomes null.
                sfunctionalRoleRateTypeCode = oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_ROLE_RATE_TYPE_CODE"] != DBNull.Value ? oDsInput.Tables["INPUT_MAIN"].Rows[0]["FUNCTIONAL_ROLE_RATE_TYPE_CODE"].ToString().Trim() : null;
                sbaseCurrencyRateTypeCode = oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY_RATE_TYPE_CODE_FOR_HOUR_RATE"] != DBNull.Value ? oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY_RATE_TYPE_CODE_FOR_HOUR_RATE"].ToString().Trim() : null;
                sgenericRateTypeCode = oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENERIC_SEARCH_RATE_TYPE_CODE_FOR_HOUR_RATE"] != DBNull.Value ? oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENERIC_SEARCH_RATE_TYPE_CODE_FOR_HOUR_RATE"].ToString().Trim() : null;

                // DBNull becomes false, and 713 writes the flag only when it is true. A false
                // value is therefore never sent, and the column keeps its database value.
                boverWriteManHourCostManual = oDsInput.Tables["INPUT_MAIN"].Rows[0]["OVERWRITE_MAN_HOUR_COST_MANUAL"] != DBNull.Value ? Convert.ToBoolean(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OVERWRITE_MAN_HOUR_COST_MANUAL"]) : false;

                #endregion

                #region Auto Set CALC_PROGRESS_BASED_ON

                // A null or blank CALC_PROGRESS_BASED_ON takes the CONFIG_ORDER setting.
                // AcceptChanges keeps the input row in the Unchanged state after the default is
                // filled in. If the configuration read fails, the value stays blank.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALC_PROGRESS_BASED_ON"] == DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALC_PROGRESS_BASED_ON"].ToString().Trim().Equals(string.Empty))
                {
                    // Starts at 0. If the CONFIG_ORDER read fails, this value is not used and the
                    // input keeps its DBNull or blank value.
                    int p_iCalcProgressBasedOn = 0;
                    if (oCDB.GetFieldValue("CONFIG_ORDER", "CALC_PROGRESS_BASED_ON", ref p_iCalcProgressBasedOn) == Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALC_PROGRESS_BASED_ON"] = p_iCalcProgressBasedOn;
                        // AcceptChanges is called on the whole input DataSet, not just this row.
                        // Any Added or Modified rows the caller left in other input tables, such
                        // as ORDER_TYPE or ORDER_SETTINGS, also become Unchanged, and rows marked
                        // Deleted are removed.
                        oDsInput.AcceptChanges();
                    }
                }
                #endregion

                #region Auto Set ALLOW_DUPLICATE_FILE_NAME

                // Same defaulting for ALLOW_DUPLICATE_FILE_NAME, this time from CONFIG_DOC.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_DUPLICATE_FILE_NAME"] == DBNull.Value || oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_DUPLICATE_FILE_NAME"].ToString().Trim().Equals(string.Empty))
                {
                    int p_iAllowDuplicateFileName = 0;
                    // Read from CONFIG_DOC. If the read fails, the input keeps its DBNull or blank
                    // value, and that reaches the project row as empty text.
                    if (oCDB.GetFieldValue("CONFIG_DOC", "ALLOW_DUPLICATE_FILE_NAME", ref p_iAllowDuplicateFileName) == Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_DUPLICATE_FILE_NAME"] = p_iAllowDuplicateFileName;
                        oDsInput.AcceptChanges();
                    }
                }

                #endregion

                #region Auto Set CURRENCY_SYMBOL

                // Only DBNull triggers the SYS_CONFIG default here. An empty string is kept, and
                // the check at 413 then leaves CURRENCY_SYMBOL out.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CURRENCY_SYMBOL"] == DBNull.Value)
                {
                    // If the SYS_CONFIG read fails, the column stays DBNull, and the optional
                    // CURRENCY_SYMBOL parameter is then left off.
                    if (oCDB.GetFieldValue("SYS_CONFIG", "CURRENCY_SYMBOL", ref sCurrencySym) == Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CURRENCY_SYMBOL"] = sCurrencySym;
                        oDsInput.AcceptChanges();
                    }
                }

                #endregion

                #region Checking Whether Auto Add PM to Project Role and Setup Default TimeSheet Level ID
                // Reset to 0 so that only a successful read returning 1 adds query 3003 for the
                // team members.
                p_iAutoAddUerRole = 0;
                // Failing to read AUTO_ADD_USER_ROLE aborts before the transaction is opened. The
                // value decides at 816 and 857 whether query 3003 is added for the manager and the
                // creator.
                if (oCDB.GetFieldValue("CONFIG_ORDER", "AUTO_ADD_USER_ROLE", ref p_iAutoAddUerRole) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                {
                    // No message is added in this method for this failure, and no transaction has
                    // been begun yet.
                    return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                }

                // TryParse writes 0 when the value does not parse, so the -1 set above never
                // reaches the insert. 0 is then stored as TIMESHEET_LEVEL_ID for the manager and
                // the creator.
                int.TryParse(p_oDsCheckSQL.Tables[0].Rows[0]["TIMESHEET_LEVEL_ID"].ToString().Trim(), out p_iTimesheetLevelId);
                #endregion

                #region Get Revision Series Generation Id

                if (p_oDsCheckSQL.Tables[0].Rows[0]["PROJECT_REVISION_SERIES_ID"] != null || !p_oDsCheckSQL.Tables[0].Rows[0]["PROJECT_REVISION_SERIES_ID"].ToString().Trim().Equals(string.Empty))
                {
                    // On a parse failure the revision series id becomes 0, and that 0 is written
                    // to REV_SERIES_ID.
                    Int32.TryParse(p_oDsCheckSQL.Tables[0].Rows[0]["PROJECT_REVISION_SERIES_ID"].ToString(), out p_iRevSeriesGenId);
                }

                #endregion

                #region Checking for CustomProps Inherit
                // p_oDsCheckSQL is reused for a configuration row keyed by
                // INHERIT_TSHT_CUST_PROP_OBJ. The next reads at 261 and 266 take their values from
                // this row. A missing row stops creation with message 223.
                p_oDsCheckSQL = new DataSet();
                p_sKeyVal = "INHERIT_TSHT_CUST_PROP_OBJ, RISK_ANALYSIS_MODE";
                // Document module query 106, narrowed by FilterFields to the two listed columns,
                // supplies the configuration row. Both values are taken from its first row.
                p_oDsCheckSQL = oCDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.p_iDOCM, 106), p_sKeyVal));

                if (p_oDsCheckSQL == null || p_oDsCheckSQL.Tables.Count < 1 || p_oDsCheckSQL.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 223), "", -1, -1);
                    return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                }

                //if it is not empty then inherit Tasksheet Custom Properties object
                if (p_oDsCheckSQL.Tables[0].Rows[0]["INHERIT_TSHT_CUST_PROP_OBJ"] != DBNull.Value && p_oDsCheckSQL.Tables[0].Rows[0]["INHERIT_TSHT_CUST_PROP_OBJ"].ToString().Trim().Length > 0)
                {
                    //Getting the custom property options selected
                    Int32.TryParse(p_oDsCheckSQL.Tables[0].Rows[0]["INHERIT_TSHT_CUST_PROP_OBJ"].ToString(), out p_iInheritTshtCustPropObj);
                }
                #endregion

                #region Manage Risk as per parameters
                // Read now because p_oDsCheckSQL is replaced by the query 13 result before the
                // risk register step. A DBNull mode becomes empty text, and TryParse then stores
                // 0.
                Int32.TryParse(p_oDsCheckSQL.Tables[0].Rows[0]["RISK_ANALYSIS_MODE"].ToString().Trim(), out p_iRegID);
                #endregion

                #region Forming Masters DataSet

                // Statements are appended in the order they run: the ORDER_MASTER insert, the
                // manager and creator rows with their optional query 3003, the viewers, the
                // enquiry code and folder queries, and last ORDER_SETTINGS.
                loSQL = new List<string>();
                p_oDsMaster = new DataSet();
                // Each MakeParm adds one column value to the ORDER_MASTER insert built at 757. The
                // DataTypes argument sets how the string value is typed in the SQL.
                CSQLManager.MakeParm(ref p_oDsMaster, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, p_iOrderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                // Required columns are passed without a presence check. DataRow ToString turns
                // DBNull into empty text, and that empty text is what MakeParm receives. A column
                // name that the input table lacks makes the indexer throw into the catch.
                CSQLManager.MakeParm(ref p_oDsMaster, "ORDER_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                CSQLManager.MakeParm(ref p_oDsMaster, "ORDER_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_DESCRIPTION"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                CSQLManager.MakeParm(ref p_oDsMaster, "ORDER_SHORT_DESCRIPTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_SHORT_DESCRIPTION"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                CSQLManager.MakeParm(ref p_oDsMaster, "REMARKS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                // START_DATE and END_DATE are passed as the text of the row value. For a DateTime
                // column, that text uses the current culture's date format.
                CSQLManager.MakeParm(ref p_oDsMaster, "START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_DATE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                CSQLManager.MakeParm(ref p_oDsMaster, "END_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_DATE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                CSQLManager.MakeParm(ref p_oDsMaster, "CUSTOMER", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                // SRV_ID comes from the baton's server id, not from the input.
                CSQLManager.MakeParm(ref p_oDsMaster, "SRV_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, moBaton.iServerId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                // PROJECT_MANAGER holds a login name. The same text is used for the user lookup
                // behind the mail and for the manager's ORDER_RESOURCES row.
                CSQLManager.MakeParm(ref p_oDsMaster, "PROJECT_MANAGER", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                CSQLManager.MakeParm(ref p_oDsMaster, "PM_DESIGNATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PM_DESIGNATION"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                CSQLManager.MakeParm(ref p_oDsMaster, "MAN_HOUR_RATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAN_HOUR_RATE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                // REV_SERIES_ID comes from the query 14 row selected by GENO_KEY, not from
                // INPUT_MAIN.
                CSQLManager.MakeParm(ref p_oDsMaster, "REV_SERIES_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, p_iRevSeriesGenId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                CSQLManager.MakeParm(ref p_oDsMaster, "AGING_DAYS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGING_DAYS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                CSQLManager.MakeParm(ref p_oDsMaster, "MAIL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                CSQLManager.MakeParm(ref p_oDsMaster, "MAIL_GENO_KEY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_GENO_KEY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                // The input column PERCENTAGE_COMPLETED_PROJ is stored under
                // PERCENTAGE_COMPLETED_ORDER.
                CSQLManager.MakeParm(ref p_oDsMaster, "PERCENTAGE_COMPLETED_ORDER", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PERCENTAGE_COMPLETED_PROJ"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                CSQLManager.MakeParm(ref p_oDsMaster, "MAIL_PASSWORD", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_PASSWORD"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                CSQLManager.MakeParm(ref p_oDsMaster, "DELETE_MAILS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DELETE_MAILS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                CSQLManager.MakeParm(ref p_oDsMaster, "AUTO_FETCH_MAILS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_FETCH_MAILS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                // PROJECT_ENQUIRY is stored as given. Its parsed value also decides the enquiry
                // code insert for calls with no positive source id, and the status code copies for
                // calls that have one.
                CSQLManager.MakeParm(ref p_oDsMaster, "PROJECT_ENQUIRY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ENQUIRY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                // GENO_KEY is written to the project. It is also the OBJECT_ID that selects which
                // custom property rows are saved for the project.
                CSQLManager.MakeParm(ref p_oDsMaster, "GENO_KEY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);




                //DOCUMENT_REV_SERIES_ID is optional.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_REV_SERIES_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_REV_SERIES_ID"].ToString().Length > 0)
                {
                    // Optional columns follow one pattern: DBNull or empty text leaves the column
                    // out of the insert, and any other text is passed unparsed with the stated
                    // data type. Whitespace is not trimmed, so a value of spaces is passed as it
                    // is.
                    CSQLManager.MakeParm(ref p_oDsMaster, "DOC_REV_SERIES_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_REV_SERIES_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                // Optional PARAMS
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_HIGH"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_HIGH"].ToString().Length > 0)
                {
                    // The three ageing thresholds are checked one by one, so any subset of them
                    // may be written.
                    CSQLManager.MakeParm(ref p_oDsMaster, "AGEING_DAYS_HIGH", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_HIGH"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_MEDIUM"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_MEDIUM"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "AGEING_DAYS_MEDIUM", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_MEDIUM"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_LOW"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_LOW"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "AGEING_DAYS_LOW", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_LOW"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                // Optional PARAMS
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString().Length > 0
                    && Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString()) > 0)
                {
                    // CALENDAR_ID is written only when it converts to a number above 0. Example:
                    // "0" or "-2" is left out, while "1.5" or other non-integer text makes
                    // Convert.ToInt32 throw into the catch.
                    CSQLManager.MakeParm(ref p_oDsMaster, "CALENDAR_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_MANUAL_REPLICATION"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "BLOCK_MANUAL_REPLICATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_MANUAL_REPLICATION"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                // The input column PROJECT_VIEW_ALL_RESOURCES is stored under
                // ORDER_VIEW_ALL_RESOURCES. At 871 the same input value decides whether individual
                // viewers are inserted.
                CSQLManager.MakeParm(ref p_oDsMaster, "ORDER_VIEW_ALL_RESOURCES", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_VIEW_ALL_RESOURCES"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                // LAST_EDITED_BY is the creator's login name taken from the baton.
                CSQLManager.MakeParm(ref p_oDsMaster, "LAST_EDITED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, moBaton.msLoginName.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                // IS_PACKAGE_BASED_PROGRESS is written as given. It is parsed again after the WBS
                // is created to decide whether a summary task is added.
                CSQLManager.MakeParm(ref p_oDsMaster, "IS_PACKAGE_BASED_PROGRESS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PACKAGE_BASED_PROGRESS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                // This value holds the CONFIG_ORDER default when the input was blank and the
                // configuration read succeeded.
                CSQLManager.MakeParm(ref p_oDsMaster, "CALC_PROGRESS_BASED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALC_PROGRESS_BASED_ON"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_DUPLICATE_FILE_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_DUPLICATE_FILE_NAME"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                // The tools object must exist before the GetDate call that follows it.
                oCTls = new CTools(ref moBaton);
                // LAST_EDITED_ON and CREATED_ON come from two separate GetDate calls, so they can
                // differ slightly.
                CSQLManager.MakeParm(ref p_oDsMaster, "LAST_EDITED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_DateTime, oCTls.GetDate(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                //When Customer is null populate Customer Name
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"] == DBNull.Value)
                {
                    // Only DBNull counts as a missing customer. An empty CUSTOMER text does not
                    // add CUSTOMER_NAME.
                    CSQLManager.MakeParm(ref p_oDsMaster, "CUSTOMER_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER_NAME"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                if (p_iInheritTshtCustPropObj >= 0)
                {
                    // The value comes from the configuration row, not from the input. Example: a
                    // blank setting keeps -1 and nothing is written, while a non-blank setting
                    // that does not parse is stored by TryParse as 0 and written as 0.
                    CSQLManager.MakeParm(ref p_oDsMaster, "INHERIT_TSHT_CUST_PROP_OBJ", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, p_iInheritTshtCustPropObj.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESTRICT_TIMELOG_FOR_PROJ_RES"] != DBNull.Value)
                {
                    // The value stays 0 when the column is DBNull or does not parse. Because 0
                    // passes the >= 0 test, RESTRICT_TIMELOG_FOR_PROJ_RES is always written, with
                    // 0 as the default. Only a parsed negative number leaves it out.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESTRICT_TIMELOG_FOR_PROJ_RES"].ToString(), out p_iTrackIssuesInMulBatchId);
                }

                if (p_iTrackIssuesInMulBatchId >= 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "RESTRICT_TIMELOG_FOR_PROJ_RES", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, p_iTrackIssuesInMulBatchId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE"] != DBNull.Value)
                {
                    // Same rule for COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE: 0 when absent or not
                    // parseable, and it is written unless a negative number is parsed.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE"].ToString(), out p_iRetainManWFRes);
                }
                if (p_iRetainManWFRes >= 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "COMPLETE_TASK_ON_LINKED_DOC_WF_COMPLETE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, p_iRetainManWFRes.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_MULT_DOC_REV"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_MULT_DOC_REV"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_MULT_DOC_REV", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_MULT_DOC_REV"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RETAIN_MANUALLY_ADDED_WF_RES"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RETAIN_MANUALLY_ADDED_WF_RES"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "RETAIN_MANUALLY_ADDED_WF_RES", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RETAIN_MANUALLY_ADDED_WF_RES"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CURRENCY_SYMBOL"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CURRENCY_SYMBOL"].ToString().Length > 0)
                {
                    // CURRENCY_SYMBOL is either the input value or the SYS_CONFIG default filled
                    // in earlier. An empty configured symbol is left off too, because the length
                    // test sees empty text.
                    CSQLManager.MakeParm(ref p_oDsMaster, "CURRENCY_SYMBOL", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CURRENCY_SYMBOL"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_EDIT_SCHEDULE_AFTER_APPROVAL"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_EDIT_SCHEDULE_AFTER_APPROVAL"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "CAN_EDIT_SCHEDULE_AFTER_APPROVAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CAN_EDIT_SCHEDULE_AFTER_APPROVAL"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETE_TASK_ON_PERCENTAGE_COMPLETION"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETE_TASK_ON_PERCENTAGE_COMPLETION"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "COMPLETE_TASK_ON_PERCENTAGE_COMPLETION", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETE_TASK_ON_PERCENTAGE_COMPLETION"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LINK_REPLY"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LINK_REPLY"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "LINK_REPLY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LINK_REPLY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_BOOKING_MODE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_BOOKING_MODE"].ToString().Length > 0)
                {
                    // TIME_BOOKING_MODE and TIME_BOOKING_LEVEL are separate optional columns, and
                    // either one may be written without the other.
                    CSQLManager.MakeParm(ref p_oDsMaster, "TIME_BOOKING_MODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_BOOKING_MODE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_TIME_LOG"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_TIME_LOG"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_TIME_LOG", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_TIME_LOG"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPROVAL_MANDATORY_FOR_MEETING"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPROVAL_MANDATORY_FOR_MEETING"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "APPROVAL_MANDATORY_FOR_MEETING", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPROVAL_MANDATORY_FOR_MEETING"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESTRICT_EDIT_RECEIVE_BACK_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESTRICT_EDIT_RECEIVE_BACK_DATE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "RESTRICT_EDIT_RECEIVE_BACK_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESTRICT_EDIT_RECEIVE_BACK_DATE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_BOOKING_LEVEL"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_BOOKING_LEVEL"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "TIME_BOOKING_LEVEL", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_BOOKING_LEVEL"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DECIMAL_PRECISION"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DECIMAL_PRECISION"].ToString().Length > 0)
                {
                    // DECIMAL_PRECISION and DECIMAL_PRECISION_GENERAL are written from raw text.
                    // This is separate from FUNCTIONAL_CURRENCY_DECIMAL_PRECISION, which is parsed
                    // into a decimal further down.
                    CSQLManager.MakeParm(ref p_oDsMaster, "DECIMAL_PRECISION", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DECIMAL_PRECISION"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DECIMAL_PRECISION_GENERAL"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["DECIMAL_PRECISION_GENERAL"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "DECIMAL_PRECISION_GENERAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DECIMAL_PRECISION_GENERAL"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_CONFIDENTIAL"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_CONFIDENTIAL"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "IS_CONFIDENTIAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_CONFIDENTIAL"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_CORRES_AS_DRAFT"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_CORRES_AS_DRAFT"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "FETCH_CORRES_AS_DRAFT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["FETCH_CORRES_AS_DRAFT"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                #region Setup Data table for new parameters

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "BASE_CURRENCY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BASE_CURRENCY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYNCH_INHERITED_CUSTOM_PROPERTY"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYNCH_INHERITED_CUSTOM_PROPERTY"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "SYNCH_INHERITED_CUSTOM_PROPERTY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYNCH_INHERITED_CUSTOM_PROPERTY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RISK_ANALYSIS_MODE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RISK_ANALYSIS_MODE"].ToString().Length > 0)
                {
                    // The RISK_ANALYSIS_MODE stored on the project comes from the input. The
                    // decision to create a risk register after the commit uses the configured mode
                    // read earlier, and the two can differ.
                    CSQLManager.MakeParm(ref p_oDsMaster, "RISK_ANALYSIS_MODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RISK_ANALYSIS_MODE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MIN_RULE_DATE_AS_SCH_START"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MIN_RULE_DATE_AS_SCH_START"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "MIN_RULE_DATE_AS_SCH_START", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MIN_RULE_DATE_AS_SCH_START"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PF_FOLDER_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PF_FOLDER_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "PF_FOLDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PF_FOLDER_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_PREVIOUS_ACTUAL_VALUE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_PREVIOUS_ACTUAL_VALUE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "ENABLE_PREVIOUS_ACTUAL_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_PREVIOUS_ACTUAL_VALUE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_VENDOR_TO_CHANGE_MAKE_MODEL"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_INVITATION_MANDATORY"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_INVITATION_MANDATORY"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "BID_INVITATION_MANDATORY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_INVITATION_MANDATORY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_RECOMMENDATION_MANDATORY"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_RECOMMENDATION_MANDATORY"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "TENDER_RECOMMENDATION_MANDATORY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_RECOMMENDATION_MANDATORY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REMINDER_MAIL_REQUIRED"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REMINDER_MAIL_REQUIRED"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "TENDER_REMINDER_MAIL_REQUIRED", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REMINDER_MAIL_REQUIRED"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REMINDER_MAIL_DAYS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REMINDER_MAIL_DAYS"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "TENDER_REMINDER_MAIL_DAYS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REMINDER_MAIL_DAYS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_INFORMATION"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_INFORMATION"].ToString().Length > 0)
                {
                    // PROJECT_INFORMATION, BIDDING_INSTRUCTION and BID_RECEIPT_ACKNOWLEDGEMENT are
                    // free text passed with the m_String type. The template ids that follow use
                    // m_Integer.
                    CSQLManager.MakeParm(ref p_oDsMaster, "PROJECT_INFORMATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_INFORMATION"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BIDDING_INSTRUCTION"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BIDDING_INSTRUCTION"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "BIDDING_INSTRUCTION", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BIDDING_INSTRUCTION"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_RECEIPT_ACKNOWLEDGEMENT"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_RECEIPT_ACKNOWLEDGEMENT"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "BID_RECEIPT_ACKNOWLEDGEMENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_RECEIPT_ACKNOWLEDGEMENT"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_SUBMISSION_REPLY_TEMPLATE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_SUBMISSION_REPLY_TEMPLATE_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "BID_SUBMISSION_REPLY_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_SUBMISSION_REPLY_TEMPLATE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_INVITATION_TEMPLATE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_INVITATION_TEMPLATE_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "TENDER_INVITATION_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_INVITATION_TEMPLATE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_PUBLISHING_TEMPLATE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_PUBLISHING_TEMPLATE_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "TENDER_PUBLISHING_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_PUBLISHING_TEMPLATE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REPUBLISHING_TEMPLATE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REPUBLISHING_TEMPLATE_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "TENDER_REPUBLISHING_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REPUBLISHING_TEMPLATE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REMINDER_TEMPLATE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REMINDER_TEMPLATE_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "TENDER_REMINDER_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_REMINDER_TEMPLATE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_CLOSURE_TEMPLATE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_CLOSURE_TEMPLATE_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "TENDER_CLOSURE_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_CLOSURE_TEMPLATE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_OBSOLETE_TEMPLATE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_OBSOLETE_TEMPLATE_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "TENDER_OBSOLETE_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_OBSOLETE_TEMPLATE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_PO_ISSUED_TEMPLATE_ID"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_PO_ISSUED_TEMPLATE_ID"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "TENDER_PO_ISSUED_TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TENDER_PO_ISSUED_TEMPLATE_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_PLANNED_PROGRESS_AS_ON"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_PLANNED_PROGRESS_AS_ON"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "ENABLE_PLANNED_PROGRESS_AS_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_PLANNED_PROGRESS_AS_ON"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROLE_MANDATORY_FOR_TIMESHEET"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROLE_MANDATORY_FOR_TIMESHEET"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "ROLE_MANDATORY_FOR_TIMESHEET", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROLE_MANDATORY_FOR_TIMESHEET"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_TIMELOG_EXCEED_BOOKED_MAN_HOURS"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_APPROVAL_REQURIED_FOR_OVERTIME"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_APPROVAL_REQURIED_FOR_OVERTIME"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "IS_APPROVAL_REQURIED_FOR_OVERTIME", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_APPROVAL_REQURIED_FOR_OVERTIME"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_SHEET_OVER_TIME_APPROVER"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_SHEET_OVER_TIME_APPROVER"].ToString().Length > 0)
                {
                    // The overtime approver is passed as text. The overtime approval flag before
                    // it is written independently, so either one may appear without the other.
                    CSQLManager.MakeParm(ref p_oDsMaster, "TIME_SHEET_OVER_TIME_APPROVER", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_SHEET_OVER_TIME_APPROVER"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_REFORECAST_RULE_FORECAST_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_REFORECAST_RULE_FORECAST_DATE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "AUTO_REFORECAST_RULE_FORECAST_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_REFORECAST_RULE_FORECAST_DATE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_PREFIX_RULESET_NAME_IN_TEMPLATE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_ACTUAL_PROGRESS_GREATER_THAN_SUBSEQUENT_RULE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_TIMESHEET_LOCKING"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_TIMESHEET_LOCKING"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "ENABLE_TIMESHEET_LOCKING", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_TIMESHEET_LOCKING"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "LOCKING_INTERVAL_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "LOCKING_INTERVAL_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROLLUP_WBS_WEIGHTAGE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROLLUP_WBS_WEIGHTAGE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "ROLLUP_WBS_WEIGHTAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROLLUP_WBS_WEIGHTAGE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["UPDATE_RULE_ACTUAL_DATE_AS_FORECAST"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["UPDATE_RULE_ACTUAL_DATE_AS_FORECAST"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "UPDATE_RULE_ACTUAL_DATE_AS_FORECAST", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["UPDATE_RULE_ACTUAL_DATE_AS_FORECAST"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LINK_TRANSMITAL_TYPE_ONLY_AGAINST_PRIMARY_ROLE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"].ToString().Length > 0)
                {
                    // XCHANGE_INCOMING_TRANS_TYPE_CODE is text and is written only when non-empty.
                    CSQLManager.MakeParm(ref p_oDsMaster, "XCHANGE_INCOMING_TRANS_TYPE_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                }

                // The rate type ids are written from the int forms parsed earlier. 0 passes the
                // test and is written.
                if (idefBaseCurrencyRateTypeId >= 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "BASE_CURRENCY_RATE_TYPE_ID_FOR_HOUR_RATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, idefBaseCurrencyRateTypeId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (idefFunctionalRoleRateTypeId >= 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "FUNCTIONAL_ROLE_RATE_TYPE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, idefFunctionalRoleRateTypeId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                if (igenericRateTypeId >= 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "GENERIC_SEARCH_RATE_TYPE_ID_FOR_HOUR_RATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, igenericRateTypeId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (idecMarginPercent >= 0)
                {
                    // The lifted comparison on the nullable margin decides the write. Example: -5
                    // is left out, while 0 and 12.5 are written as their text.
                    CSQLManager.MakeParm(ref p_oDsMaster, "MARGIN_PERCENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Decimal, idecMarginPercent.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (idecHrRate != null)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "MAN_HOUR_RATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Decimal, idecHrRate.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                if (idecfunctionalRoleHrRate != null)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "FUNCTIONAL_ROLE_HOUR_RATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Decimal, idecfunctionalRoleHrRate.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (idecbaseCurrencyHrRate != null)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "BASE_CURRENCY_HOUR_RATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Decimal, idecbaseCurrencyHrRate.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (idecgenericHrRate != null)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "GENERIC_SEARCH_HOUR_RATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Decimal, idecgenericHrRate.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                // The trimmed currencies are added only when they are non-empty after trimming.
                if (!string.IsNullOrEmpty(sbaseCurrency))
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "BASE_CURRENCY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, sbaseCurrency, Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (!string.IsNullOrEmpty(sfunctionalCurrency))
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "FUNCTIONAL_CURRENCY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, sfunctionalCurrency, Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                if (idecDecimalPrecision >= 0)
                {
                    // Example: a precision of 2 is written as "2", while a -1 from DBNull or
                    // unparsed input is left out.
                    CSQLManager.MakeParm(ref p_oDsMaster, "FUNCTIONAL_CURRENCY_DECIMAL_PRECISION", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Decimal, idecDecimalPrecision.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                if (boverWriteManHourCostManual == true)
                {
                    // Convert.ToInt32(true) is 1, so whenever this branch runs the value sent is
                    // "1".
                    CSQLManager.MakeParm(ref p_oDsMaster, "OVERWRITE_MAN_HOUR_COST_MANUAL", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, Convert.ToInt32(boverWriteManHourCostManual).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }


                #endregion
                #region Setup Data table for new parameters Added during ADD NEW PROJECT FROM QUOTE


                // SOURCE_PROJECT_ID is written only for a positive source id. The default of -1
                // and 0 both mean the project does not come from a quote.
                if (iSourceProjectID > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "SOURCE_PROJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, iSourceProjectID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                #endregion
                #region Setup Data table for time zone and exchange parameters
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE"].ToString().Length > 0)
                {
                    // This TIME_ZONE comes from INPUT_MAIN and goes on ORDER_MASTER. The settings
                    // row reads its own TIME_ZONE from the ORDER_SETTINGS table.
                    CSQLManager.MakeParm(ref p_oDsMaster, "TIME_ZONE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_EVAL_OTP_EXPIRY_DUR_MIN"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_EVAL_OTP_EXPIRY_DUR_MIN"].ToString().Length > 0)
                {
                    // BID_EVAL_OTP_EXPIRY_DUR_MIN, RETAIN_WF_RES_ON_REV and
                    // XCHANGE_USE_SOURCE_TRANS_NO are written on the project row from INPUT_MAIN
                    // when given. This is independent of the settings row values that carry the
                    // same names.
                    CSQLManager.MakeParm(ref p_oDsMaster, "BID_EVAL_OTP_EXPIRY_DUR_MIN", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["BID_EVAL_OTP_EXPIRY_DUR_MIN"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["RETAIN_WF_RES_ON_REV"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["RETAIN_WF_RES_ON_REV"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "RETAIN_WF_RES_ON_REV", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["RETAIN_WF_RES_ON_REV"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_USE_SOURCE_TRANS_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_USE_SOURCE_TRANS_NO"].ToString().Length > 0)
                {
                    CSQLManager.MakeParm(ref p_oDsMaster, "XCHANGE_USE_SOURCE_TRANS_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_USE_SOURCE_TRANS_NO"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                }

                #endregion
                #region Logging Last Created Info

                CSQLManager.MakeParm(ref p_oDsMaster, "CREATED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_DateTime, oCTls.GetDate(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                // CREATED_BY stores the numeric user id from the baton, while LAST_EDITED_BY
                // stores the login name.
                CSQLManager.MakeParm(ref p_oDsMaster, "CREATED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                #endregion Logging Last Created Info

                // The ORDER_MASTER insert is the first statement in the batch. Every later
                // statement refers to the same ORDER_ID, so it must stay ahead of them.
                loSQL.Add(CSQLManager.GetSQL("ORDER_MASTER", p_oDsMaster));
                #endregion

                #region USER_MSTR Table Data Population
                // The manager's mail is only queued here. It is framed and sent after the batch
                // runs, at 1122.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString().Length > 0)
                {
                    // userId starts at -1. The lookup's return code is not checked, so the
                    // recipient is whatever value the lookup leaves in userId.
                    int userId = -1;
                    // This DataSet serves as a filter. Here MakeParm with m_Equal builds the
                    // LOGIN_NAME condition for the USER_ID lookup, not an insert column.
                    DataSet dsMailStructureSummary = new DataSet();

                    CSQLManager.MakeParm(ref dsMailStructureSummary, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    // USER_ID is looked up by the manager's login name and becomes the single TO
                    // recipient of the creation notice.
                    oCDB.GetFieldValue("USER_MSTR", "USER_ID", ref userId, dsMailStructureSummary);

                    oMailList = new MailList();
                    // The entry is tagged as a create process, and both the object and the
                    // sub-object are set to the new ORDER_ID.
                    oMailList.PROCESS_ID = (int)Wrench_Shared.CEnumerator.Process.m_Create;
                    oMailList.mailHeader = new MailHeader
                    {
                        OBJECT_ID = new List<int> { p_iOrderId },
                        SUB_OBJECT_ID = new List<int> { p_iOrderId },

                        OPERATION_ID = (int)Wrench_Shared.CEnumerator.Project.Mail.p_iOBJECT_CREATION,
                        SUB_OPERATION_ID = (int)Wrench_Shared.CEnumerator.Project.Mail.p_iSUBOBJECT_CREATION_NOTIFICATION,
                        EXT_MAIL_TYPE = (int)Wrench_Shared.CEnumerator.Mail.ExternalMail_TYPE.p_iEXTERNAL_MAIL,
                        CONTENT_TYPE = (int)Wrench_Shared.CEnumerator.Mail.MAIL_CONTENT.p_iCONTENT_TYPE_HTML,
                    };
                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                    oMailList.mailInternalUsers.Add(new MailInternalUser { USER_ID = userId, MAIL_MODE = (int)Wrench_Shared.CEnumerator.Mail.MAIL_RECIPIENT_TYPE.p_iTO });
                    // The entry joins the request now, but nothing is framed or sent until the
                    // batch has run.
                    oMailRequest.mailList.Add(oMailList);

                }

                #endregion

                #region Inserting PROJECT MANAGER IN PROJECT ROLE TABLE
                // The manager always gets EDIT_WBS and EDIT_PROJECT set to 1, and the three ASSIGN
                // flags set to 0. A blank or whitespace-only name skips this block.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString().Trim().Equals(string.Empty) == false)
                {
                    loStrPm = new List<string>();

                    p_oDsMaster = new DataSet();

                    CSQLManager.MakeParm(ref p_oDsMaster, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, p_iOrderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    //Always give Edit WBS Rights to the Project Manager

                    CSQLManager.MakeParm(ref p_oDsMaster, "EDIT_WBS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "EDIT_PROJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "TIMESHEET_LEVEL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, p_iTimesheetLevelId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_ISSUES", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_SNAGS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_PUNCH_LIST_ITEMS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    // The manager row is the first ORDER_RESOURCES insert and comes right after
                    // the ORDER_MASTER insert in the batch.
                    loSQL.Add(CSQLManager.GetSQL("ORDER_RESOURCES", p_oDsMaster));

                    // Query 3003 takes the ORDER_ID and the manager's login name, in that order.
                    if (p_iAutoAddUerRole == 1)
                    {
                        loStrPm = new List<string>();
                        loStrPm.Add(p_iOrderId.ToString());
                        loStrPm.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString());

                        loSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 3003, loStrPm));
                    }
                }
                #endregion

                #region Inserting PROJECT CREATOR (WHO IS BOT THE PM) IN PROJECT ROLE TABLE

                // The creator is added as a second member only when the names differ, compared
                // case-insensitively. The manager name is trimmed but the login is not. A DBNull
                // manager skips this block, so the creator is then not added either.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString().Trim().ToUpper().Equals(moBaton.msLoginName.ToUpper()) == false)
                {
                    //A different login has created the Project, Insert that login into Project Resources table

                    loStrPm = new List<string>();

                    p_oDsMaster = new DataSet();

                    CSQLManager.MakeParm(ref p_oDsMaster, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, p_iOrderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    // The creator's login name is taken from the baton and stored as given,
                    // without trimming.
                    CSQLManager.MakeParm(ref p_oDsMaster, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    //Always give Edit WBS Rights to the creator

                    CSQLManager.MakeParm(ref p_oDsMaster, "EDIT_WBS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "EDIT_PROJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "TIMESHEET_LEVEL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, p_iTimesheetLevelId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_ISSUES", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_SNAGS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_PUNCH_LIST_ITEMS", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    loSQL.Add(CSQLManager.GetSQL("ORDER_RESOURCES", p_oDsMaster));

                    if (p_iAutoAddUerRole == 1)
                    {
                        loStrPm = new List<string>();
                        loStrPm.Add(p_iOrderId.ToString());
                        loStrPm.Add(moBaton.msLoginName);

                        // Query 3003 for the creator takes the same ORDER_ID and the baton's login
                        // name.
                        loSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 3003, loStrPm));
                    }
                }

                #endregion

                #region Insert Users in ORDER_VIEW_RESOURCES

                // Named viewers are inserted only when view-all is exactly "0" and a
                // PROJECT_VIEW_RESOURCES table with rows was supplied. A missing table reads as
                // null here, not as an error.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_VIEW_ALL_RESOURCES"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_VIEW_ALL_RESOURCES"].ToString().Trim().Equals("0") && oDsInput.Tables["PROJECT_VIEW_RESOURCES"] != null && oDsInput.Tables["PROJECT_VIEW_RESOURCES"].Rows.Count > 0)
                {

                    // One insert is added per viewer row, so a login listed twice produces two
                    // insert statements.
                    for (int i = 0; i < oDsInput.Tables["PROJECT_VIEW_RESOURCES"].Rows.Count; i++)
                    {

                        loStrPm = new List<string>();

                        p_oDsMaster = new DataSet();

                        CSQLManager.MakeParm(ref p_oDsMaster, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, p_iOrderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                        // Only LOGIN_NAME is read from each viewer row.
                        CSQLManager.MakeParm(ref p_oDsMaster, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["PROJECT_VIEW_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                        loSQL.Add(CSQLManager.GetSQL("ORDER_VIEW_RESOURCES", p_oDsMaster));
                    }

                }

                #endregion

                // TryParse leaves 0 when PROJECT_ENQUIRY does not parse, and 0 selects the enquiry
                // code insert at 897.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ENQUIRY"].ToString(), out p_iEnqAutoGenCode);

                //Entry to ORDER_ENQUIRY_CODE For Projewct Type other than Quote
                if (iSourceProjectID < 1)
                {
                    // The enquiry code query 3002 receives the ORDER_ID and the raw CUSTOMER text,
                    // which is empty when CUSTOMER is DBNull. A parsed PROJECT_ENQUIRY other than
                    // 0 skips this query.
                    if (p_iEnqAutoGenCode == 0)
                    {
                        loStrPm = new List<string>();
                        p_oDsMaster = new DataSet();


                        loStrPm.Add(p_iOrderId.ToString());
                        loStrPm.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString());
                        loSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 3002, loStrPm));
                    }
                    //Insert Into Order Folder
                    loStrPm = new List<string>();
                    // Query 3001 with the ORDER_ID is added for every call whose iSourceProjectID
                    // is below 1. Calls with a positive source id get neither this folder query
                    // nor the enquiry code.
                    loStrPm.Add(p_iOrderId.ToString());
                    loSQL.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 3001, loStrPm));
                }

                // For each setting missing from ORDER_SETTINGS, the else branch writes the same
                // default: 1 for the approver and reassign flags, 0 for the sharing and block
                // flags, 1 for TIMESHEET_APPROVAL_LEVEL, and 0 for XCHANGE_USE_SOURCE_TRANS_NO.
                // Keep both branches in step when a default changes.
                if (oDsInput.Tables["ORDER_SETTINGS"] != null && oDsInput.Tables["ORDER_SETTINGS"].Rows.Count > 0)
                {
                    // The settings insert starts with the new ORDER_ID, and each setting below
                    // takes either the input value or its default.
                    p_oDsMaster = new DataSet();
                    CSQLManager.MakeParm(ref p_oDsMaster, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, p_iOrderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                    // Only the first ORDER_SETTINGS row is read, and any further rows are ignored.
                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        // This default applies when the setting is DBNull or empty. Example: a
                        // blank ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT is written as 1.
                        CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        // The document sharing restriction defaults to 0, unlike the approver and
                        // reassign flags before it.
                        CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["BLOCK_TIMESHEET_WITHOUT_TASK"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["BLOCK_TIMESHEET_WITHOUT_TASK"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "BLOCK_TIMESHEET_WITHOUT_TASK", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["BLOCK_TIMESHEET_WITHOUT_TASK"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "BLOCK_TIMESHEET_WITHOUT_TASK", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["TIMESHEET_APPROVAL_LEVEL"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["TIMESHEET_APPROVAL_LEVEL"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "TIMESHEET_APPROVAL_LEVEL", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["TIMESHEET_APPROVAL_LEVEL"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        // TIMESHEET_APPROVAL_LEVEL defaults to 1.
                        CSQLManager.MakeParm(ref p_oDsMaster, "TIMESHEET_APPROVAL_LEVEL", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["BLOCK_TIMESHEET_WITHOUT_RES_BOOKING"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["BLOCK_TIMESHEET_WITHOUT_RES_BOOKING"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "BLOCK_TIMESHEET_WITHOUT_RES_BOOKING", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["BLOCK_TIMESHEET_WITHOUT_RES_BOOKING"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "BLOCK_TIMESHEET_WITHOUT_RES_BOOKING", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    #region Time zone and exchange settings


                    // TIME_ZONE, BID_EVAL_OTP_EXPIRY_DUR_MIN and RETAIN_WF_RES_ON_REV are left out
                    // here when blank. The else branch below writes 240 and 0 for the last two and
                    // never sets TIME_ZONE.
                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["TIME_ZONE"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["TIME_ZONE"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "TIME_ZONE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_String, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["TIME_ZONE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["BID_EVAL_OTP_EXPIRY_DUR_MIN"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["BID_EVAL_OTP_EXPIRY_DUR_MIN"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "BID_EVAL_OTP_EXPIRY_DUR_MIN", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["BID_EVAL_OTP_EXPIRY_DUR_MIN"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["RETAIN_WF_RES_ON_REV"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["RETAIN_WF_RES_ON_REV"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "RETAIN_WF_RES_ON_REV", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["RETAIN_WF_RES_ON_REV"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }

                    if (oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["XCHANGE_USE_SOURCE_TRANS_NO"] != DBNull.Value && oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["XCHANGE_USE_SOURCE_TRANS_NO"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref p_oDsMaster, "XCHANGE_USE_SOURCE_TRANS_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, oDsInput.Tables["ORDER_SETTINGS"].Rows[0]["XCHANGE_USE_SOURCE_TRANS_NO"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    else
                    {
                        // In this group, the exchange flag is the only setting with a default on
                        // this branch.
                        CSQLManager.MakeParm(ref p_oDsMaster, "XCHANGE_USE_SOURCE_TRANS_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);
                    }
                    #endregion
                    // The settings insert is the last statement of the batch.
                    loSQL.Add(CSQLManager.GetSQL("ORDER_SETTINGS", p_oDsMaster));
                }
                else
                {
                    // With no ORDER_SETTINGS table, or one with no rows, the settings row is made
                    // only of defaults.
                    p_oDsMaster = new DataSet();
                    CSQLManager.MakeParm(ref p_oDsMaster, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, p_iOrderId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);



                    CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                    CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                    CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                    CSQLManager.MakeParm(ref p_oDsMaster, "ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                    CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                    CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                    CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                    CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "BLOCK_TIMESHEET_WITHOUT_TASK", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "TIMESHEET_APPROVAL_LEVEL", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "1", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "BLOCK_TIMESHEET_WITHOUT_RES_BOOKING", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Long, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);


                    #region Time zone and exchange settings

                    CSQLManager.MakeParm(ref p_oDsMaster, "BID_EVAL_OTP_EXPIRY_DUR_MIN", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, "240", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "RETAIN_WF_RES_ON_REV", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    CSQLManager.MakeParm(ref p_oDsMaster, "XCHANGE_USE_SOURCE_TRANS_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.m_Integer, "0", Wrench_Shared.CEnumerator.DBManager.DBOperators.m_Equal);

                    #endregion
                    loSQL.Add(CSQLManager.GetSQL("ORDER_SETTINGS", p_oDsMaster));
                }

                // A new tools object replaces the earlier one. This is the instance the commit and
                // rollback loggers use.
                oCTls = new CTools(ref moBaton);

                // The transaction opens only after every statement for the project row, team,
                // viewers, enquiry code, folder and settings has been built. Each return before
                // this point leaves eTrnRetCode at m_Failure, so the finally block has nothing to
                // roll back. Each return after it comes back with eRetCode still m_Failure while
                // eTrnRetCode is m_Success, so the finally block rolls the transaction back.
                eTrnRetCode = oCDB.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.m_Begin);
                // If the begin fails, this returns m_Failure while eTrnRetCode is also m_Failure.
                // The finally block therefore neither commits nor rolls back, and no message is
                // added here.
                if (eTrnRetCode == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                {
                    return eRetCode;
                }

                // The whole batch runs inside the transaction, so a failure in any one statement
                // returns with the transaction open, and the finally block rolls it back.
                if (oCDB.ExecuteSQL(loSQL) != Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                {
                    // The return value is taken before the finally block runs. The rollback there
                    // can change eRetCode only after this value has been fixed as the result.
                    return eRetCode;
                }

                #region Frame And Sent Mail

                // A project without a manager has no mail entry, and no mail is framed.
                if (oMailRequest != null
                    && oMailRequest.mailList != null
                    && oMailRequest.mailList.Count > 0)
                {
                    // A new DataSet is passed to FrameMailStructure by reference and filled there.
                    oDsMail = new DataSet();
                    // Mail is sent only when framing succeeds and the first table has at least one
                    // row. Otherwise oMailSender stays null, and the project is still created
                    // without a notice.
                    if (oMail.FrameMailStructure(oMailRequest, ref oDsMail) == Wrench_Shared.CEnumerator.ReturnCode.m_Success
                        && oDsMail != null && oDsMail.Tables.Count > 0 && oDsMail.Tables[0].Rows.Count > 0)
                    {
                        CUtility oUtilitys = new CUtility(ref moBaton);
                        // The mail task gets its own copy of the baton, so the background send
                        // does not share state with this request's baton. The mail is started
                        // only after the project is committed. Nothing here waits for it or sees
                        // its exceptions.
                        Wrench_Shared.CBaton moBaton1 = oUtilitys.CopyBaton(moBaton);
                        oMailSender = new CMail(ref moBaton1);
                    }
                }

                #endregion

                #region Add Project Approval STs

                // Approval and internal status codes are copied only for a project made from a
                // quote whose PROJECT_ENQUIRY value parsed to 0.
                if (iSourceProjectID > 0)
                {
                    // Approval status codes are copied only when the input table exists and has
                    // rows. Every copied row gets PROCESS_ID m_iSTR_INDX_1.
                    if (p_iEnqAutoGenCode == 0 && oDsInput.Tables["ADD_APP_STATUS_CODE"] != null && oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count > 0)
                    {
                        p_oDsAppStatCode = new DataSet();

                        // The schema call replaces the empty DataSet created on the line before.
                        p_oDsAppStatCode = GetSchemaManageApprovalStatusCode();

                        // The header row carries the new ORDER_ID, so ManageApprovalStatusCode
                        // applies the codes to this project.
                        oDrTask = p_oDsAppStatCode.Tables["INPUT_MAIN"].NewRow();

                        oDrTask["PROCESS_ID"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_1;
                        oDrTask["ORDER_ID"] = p_iOrderId.ToString();

                        p_oDsAppStatCode.Tables["INPUT_MAIN"].Rows.Add(oDrTask);

                        if (oDsInput.Tables["ADD_APP_STATUS_CODE"] != null && oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count > 0)
                        {
                            for (int jj = 0; jj < oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count; jj++)
                            {
                                oDrTask = p_oDsAppStatCode.Tables["ADD_APP_STATUS_CODE"].NewRow();

                                oDrTask["PROCESS_ID"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_1;
                                // Six columns are copied from each input row, and any other
                                // columns in that row are ignored.
                                oDrTask["APP_STAT_CODE"] = oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[jj]["APP_STAT_CODE"];
                                oDrTask["DESCRIPTION"] = oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[jj]["DESCRIPTION"];
                                oDrTask["CLIENT_CODE"] = oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[jj]["CLIENT_CODE"];
                                oDrTask["PERCENTAGE_APPROVAL"] = oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[jj]["PERCENTAGE_APPROVAL"];
                                oDrTask["FIRST_ANTICIPATED"] = oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[jj]["FIRST_ANTICIPATED"];
                                oDrTask["REVISION_REQUIRED"] = oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows[jj]["REVISION_REQUIRED"];

                                p_oDsAppStatCode.Tables["ADD_APP_STATUS_CODE"].Rows.Add(oDrTask);
                            }
                        }

                        // A failure adds message 224 and returns. The batch already ran inside the
                        // open transaction, so the finally block rolls it back.
                        if (ManageApprovalStatusCode(p_oDsAppStatCode) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 224), "", -1, -1);
                            return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                        }
                    }
                }
                #endregion
                #region Insert Project Internal STs

                if (iSourceProjectID > 0)
                {
                    if (p_iEnqAutoGenCode == 0 && oDsInput.Tables["ADD_INT_STATUS_CODE"] != null && oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count > 0)
                    {
                        p_oDsIntStatCode = new DataSet();

                        p_oDsIntStatCode = GetSchemaManageInternalStatusCode();

                        oDrTask = p_oDsIntStatCode.Tables["INPUT_MAIN"].NewRow();

                        oDrTask["PROCESS_ID"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_1;
                        oDrTask["ORDER_ID"] = p_iOrderId.ToString();

                        p_oDsIntStatCode.Tables["INPUT_MAIN"].Rows.Add(oDrTask);

                        if (oDsInput.Tables["ADD_INT_STATUS_CODE"] != null && oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count > 0)
                        {
                            for (int jj = 0; jj < oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows.Count; jj++)
                            {
                                oDrTask = p_oDsIntStatCode.Tables["ADD_INT_STATUS_CODE"].NewRow();

                                oDrTask["PROCESS_ID"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_1;
                                // Three columns are copied from each internal status row: the
                                // code, its description and REVISION_REQUIRED.
                                oDrTask["INT_STATUS_CODE"] = oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows[jj]["INT_STATUS_CODE"];
                                oDrTask["INT_STATUS_DESC"] = oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows[jj]["INT_STATUS_DESC"];
                                oDrTask["REVISION_REQUIRED"] = oDsInput.Tables["ADD_INT_STATUS_CODE"].Rows[jj]["REVISION_REQUIRED"];

                                p_oDsIntStatCode.Tables["ADD_INT_STATUS_CODE"].Rows.Add(oDrTask);
                            }
                        }

                        // A failure adds message 225 and returns m_Failure, and the open
                        // transaction is then rolled back in the finally block.
                        if (ManageInternalStatusCode(p_oDsIntStatCode) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 225), "", -1, -1);
                            return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                        }
                    }
                }
                #endregion
                #region Add Project Type

                // Project types are added whenever ORDER_TYPE has rows, whether or not a source
                // project id was given.
                if (oDsInput.Tables["ORDER_TYPE"] != null && oDsInput.Tables["ORDER_TYPE"].Rows.Count > 0)
                {
                    DataRow oDrProjectType = null;

                    p_oDsProjectType = new DataSet();

                    p_oDsProjectType = GetSchemaManageProjectTypes();

                    // The SKIP_CUSTOM_PROPERTY column is added to the type schema only when the
                    // input asks to skip. At 1247 it is then set to 1 on the header row.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Equals("1") && !p_oDsProjectType.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                    {
                        p_oDsProjectType.Tables["INPUT_MAIN"].Columns.Add("SKIP_CUSTOM_PROPERTY", typeof(int));
                    }

                    // The header row is added only when the schema came back with tables. The loop
                    // below still reads ADD_ORDER_TYPE from the same schema regardless.
                    if (p_oDsProjectType != null && p_oDsProjectType.Tables.Count > 0)
                    {
                        oDrProjectType = p_oDsProjectType.Tables["INPUT_MAIN"].NewRow();

                        oDrProjectType["PROCESS_ID"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_1;
                        oDrProjectType["ORDER_ID"] = p_iOrderId.ToString();
                        if (p_oDsProjectType.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY"))
                        {
                            oDrProjectType["SKIP_CUSTOM_PROPERTY"] = 1;
                        }

                        p_oDsProjectType.Tables["INPUT_MAIN"].Rows.Add(oDrProjectType);
                    }

                    for (int ii = 0; ii < oDsInput.Tables["ORDER_TYPE"].Rows.Count; ii++)
                    {
                        oDrProjectType = p_oDsProjectType.Tables["ADD_ORDER_TYPE"].NewRow();

                        oDrProjectType["PROCESS_ID"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_1;
                        // ORDER_TYPE_ID is copied into the schema row as text.
                        oDrProjectType["ORDER_TYPE_ID"] = oDsInput.Tables["ORDER_TYPE"].Rows[ii]["ORDER_TYPE_ID"].ToString();

                        // Blank line item and site names are not copied, so those fields keep
                        // their schema defaults.
                        if (oDsInput.Tables["ORDER_TYPE"].Rows[ii]["LINE_ITEM_NAME"].ToString().Length > 0)
                        {
                            oDrProjectType["ITEM_NAME"] = oDsInput.Tables["ORDER_TYPE"].Rows[ii]["LINE_ITEM_NAME"].ToString();
                        }
                        if (oDsInput.Tables["ORDER_TYPE"].Rows[ii]["SITE_NAME"].ToString().Length > 0)
                        {
                            oDrProjectType["SITE_NAME"] = oDsInput.Tables["ORDER_TYPE"].Rows[ii]["SITE_NAME"].ToString();
                        }

                        p_oDsProjectType.Tables["ADD_ORDER_TYPE"].Rows.Add(oDrProjectType);
                    }

                    // OBJECT_TYPE is read with Field<int>, so every row needs a non-null integer
                    // there. The ORDER_CUSTOM_PROPERTY table must also be present when ORDER_TYPE
                    // has rows. Otherwise the exception lands in the catch and the whole creation
                    // rolls back.
                    if (oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].AsEnumerable().Any(row => (int)Wrench_Shared.CEnumerator.Objects.p_iORDER_TYPE == row.Field<int>("OBJECT_TYPE")))
                    {
                        // The DataView has no filter, so every row of ORDER_CUSTOM_PROPERTY is
                        // merged, whatever its OBJECT_TYPE. Only the six listed columns are kept,
                        // and because ToTable is called with distinct set to false, duplicate rows
                        // stay.
                        p_oDsProjectType.Tables["ORDER_CUSTOM_PROPERTY"].Merge(new DataView(oDsInput.Tables["ORDER_CUSTOM_PROPERTY"])
                                                                        .ToTable(false, new string[] { "PROCESS_ID", "OBJECT_ID", "OBJECT_TYPE", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }));
                    }
                    // AcceptChanges marks every row of the type input Unchanged before the set
                    // goes to ManageProjectTypes.
                    p_oDsProjectType.AcceptChanges();

                    // A failure adds message 226 and returns m_Failure, and the finally block
                    // rolls back the open transaction.
                    if (ManageProjectTypes(p_oDsProjectType) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 226), "", -1, -1);
                        return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                    }
                }
                #endregion

                #region Add Numbering Template

                // Numbering templates are linked only when DOC_NUM_TEMPLATE has rows. Only
                // DOC_NUM_TEMPLATE_ID is read from each row.
                if (oDsInput.Tables["DOC_NUM_TEMPLATE"] != null && oDsInput.Tables["DOC_NUM_TEMPLATE"].Rows.Count > 0)
                {
                    DataRow oDrTemplate = null;

                    p_oDsNumTmp = new DataSet();

                    p_oDsNumTmp = GetSchemaManageNumberingTemplate();

                    if (p_oDsNumTmp != null && p_oDsNumTmp.Tables.Count > 0)
                    {
                        oDrTemplate = p_oDsNumTmp.Tables["INPUT_MAIN"].NewRow();

                        oDrTemplate["PROCESS_ID"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_1;
                        oDrTemplate["ORDER_ID"] = p_iOrderId.ToString();

                        p_oDsNumTmp.Tables["INPUT_MAIN"].Rows.Add(oDrTemplate);
                    }

                    for (int ii = 0; ii < oDsInput.Tables["DOC_NUM_TEMPLATE"].Rows.Count; ii++)
                    {
                        oDrTemplate = p_oDsNumTmp.Tables["ADD_DOC_NUM_TEMPLATE"].NewRow();

                        oDrTemplate["PROCESS_ID"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_1;
                        oDrTemplate["DOC_NUM_TEMPLATE_ID"] = oDsInput.Tables["DOC_NUM_TEMPLATE"].Rows[ii]["DOC_NUM_TEMPLATE_ID"].ToString();

                        p_oDsNumTmp.Tables["ADD_DOC_NUM_TEMPLATE"].Rows.Add(oDrTemplate);
                    }

                    p_oDsNumTmp.AcceptChanges();

                    // A failure adds message 227 and returns m_Failure, which leads to a rollback
                    // in the finally block.
                    if (ManageNumberingTemplate(p_oDsNumTmp) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 227), "", -1, -1);
                        return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                    }
                }

                #endregion
                #region Custom Properties Bind and Call

                // Custom properties of the project itself are saved only when skipping is off and
                // at least one row has OBJECT_TYPE p_iORDER.
                if (blnSkipCustomProperty == false && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"] != null && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    // This test looks across the whole table. The rows actually saved are narrowed
                    // further to those whose OBJECT_ID matches the input GENO_KEY.
                    if (oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].AsEnumerable().Any(row => (int)Wrench_Shared.CEnumerator.Objects.p_iORDER == row.Field<int>("OBJECT_TYPE")))
                    {
                        oCCP = new CCustomProperties(ref moBaton);

                        p_oDsCustomProp = new DataSet();
                        p_oDsCPOut = new DataSet();

                        p_iGenoKey = -1;

                        // A GENO_KEY that does not parse leaves 0, so only rows with OBJECT_ID 0
                        // can match.
                        Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out p_iGenoKey);

                        p_oDsCustomProp = oCCP.GetSchemaSaveCustomProperties();

                        // A schema with fewer than two tables cannot hold both INPUT_MAIN and
                        // INPUT_PROPERTIES, so creation stops with message 228.
                        if (p_oDsCustomProp == null || p_oDsCustomProp.Tables.Count < 2)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 228), "", -1, -1);
                            return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                        }

                        // Only rows of type p_iORDER whose OBJECT_ID equals the input GENO_KEY are
                        // kept. At 1358 they are re-keyed to the new ORDER_ID. CopyToDataTable
                        // throws when no row matches. The catch turns that into m_Failure and the
                        // open transaction is rolled back.
                        p_oDsCPOut.Merge(oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].AsEnumerable().Where(row => row.Field<int>("OBJECT_TYPE") == (int)Wrench_Shared.CEnumerator.Objects.p_iORDER && row.Field<int>("OBJECT_ID") == p_iGenoKey).CopyToDataTable());

                        DataRow oDrCustomProp = null;
                        // The header row re-keys the properties to the new project. OBJECT_ID is
                        // the new ORDER_ID, OBJECT_TYPE is p_iORDER and OBJECT_REV_NO is
                        // m_iSTR_INDX_0, while PROCESS_ID is copied from the input row.
                        oDrCustomProp = p_oDsCustomProp.Tables["INPUT_MAIN"].NewRow();

                        oDrCustomProp["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        oDrCustomProp["OBJECT_ID"] = p_iOrderId;
                        oDrCustomProp["OBJECT_TYPE"] = (int)Wrench_Shared.CEnumerator.Objects.p_iORDER;
                        oDrCustomProp["OBJECT_REV_NO"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_0;


                        p_oDsCustomProp.Tables["INPUT_MAIN"].Rows.Add(oDrCustomProp);

                        // Only PROCESS_ID, CHAR_FIELD, CHAR_VALUE and LOV_ID of the matched rows
                        // go into INPUT_PROPERTIES, so their old OBJECT_ID is dropped.
                        p_oDsCustomProp.Tables["INPUT_PROPERTIES"].Merge(new DataView(p_oDsCPOut.Tables[0]).ToTable(false,
                                                                            new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }));

                        p_oDsCustomProp.AcceptChanges();

                        // SaveCustomProperties takes the set by reference. A failure adds message
                        // 228, the same message as the schema check before it, and leads to a
                        // rollback.
                        if (oCCP.SaveCustomProperties(ref p_oDsCustomProp) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 228), "", -1, -1);
                            return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                        }
                    }
                }

                #endregion

                #region Scheduling Entries

                // Query 13 takes no parameters and supplies the AUTO_GEN_WBS and AUTO_GEN_ENQ_WBS
                // settings. As with query 14, a table with no rows makes the Rows[0] read below
                // throw into the catch.
                p_oDsCheckSQL = oCDB.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 13));

                // A null result or no tables here stops creation with message 229. The transaction
                // is open by now and is rolled back in the finally block.
                if (p_oDsCheckSQL == null || p_oDsCheckSQL.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 229), "", -1, -1);
                    return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                }

                Int32.TryParse(p_oDsCheckSQL.Tables[0].Rows[0]["AUTO_GEN_WBS"].ToString(), out p_iAutoGenCode);
                // p_iEnqAutoGenCode is overwritten here with the AUTO_GEN_ENQ_WBS setting from
                // query 13. From this point it no longer holds the input PROJECT_ENQUIRY value. A
                // WBS is created only when the setting is 0 or 1, and the value picks the message,
                // 372 or 373, if creation fails.
                Int32.TryParse(p_oDsCheckSQL.Tables[0].Rows[0]["AUTO_GEN_ENQ_WBS"].ToString(), out p_iEnqAutoGenCode);
                // Example: a setting of 0 or 1 creates the WBS. A blank or unparseable setting
                // becomes 0 through TryParse and also creates one. Any other number, such as 2,
                // skips both the WBS and the summary task.
                if (p_iEnqAutoGenCode == 0 || p_iEnqAutoGenCode == 1)
                {
                    oCWBSEngine = new CWorkBreakdownStructure(ref moBaton);

                    // A schema failure returns m_Failure without adding a message here, and the
                    // finally block rolls back.
                    if (oCWBSEngine.GetInputSchemaManageWBS(Wrench_Shared.CEnumerator.WorkBreakdownStructure.Operations.m_Create, ref p_oDsStrTask) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                    {
                        return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                    }
                    oDrTask = p_oDsStrTask.Tables["INPUT_MAIN"].NewRow();

                    // PROCESS_ID and ORDER_ID are set only if the schema has those columns, so a
                    // schema without them gets a row with neither.
                    if (p_oDsStrTask.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                    {
                        oDrTask["PROCESS_ID"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_1;
                    }

                    if (p_oDsStrTask.Tables["INPUT_MAIN"].Columns.Contains("ORDER_ID"))
                    {
                        oDrTask["ORDER_ID"] = p_iOrderId;
                    }

                    p_oDsStrTask.Tables["INPUT_MAIN"].Rows.Add(oDrTask);
                    // AcceptChanges runs before ManageWBS. ManageWBS receives the set by
                    // reference, and the new WBS_ID is then read back from its INPUT_MAIN row.
                    p_oDsStrTask.AcceptChanges();
                    if (oCWBSEngine.ManageWBS(Wrench_Shared.CEnumerator.WorkBreakdownStructure.Operations.m_Create, ref p_oDsStrTask) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                    {
                        loStrPm = new List<string>();

                        if (p_iEnqAutoGenCode == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 372), "", -1, -1);
                        }
                        else if (p_iEnqAutoGenCode == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 373), "", -1, -1);
                        }
                        return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                    }
                    else
                    {
                        //Except When WBS SKIP From Project Data Else Adding Summary Task and Weightage as 100
                        if (p_oDsStrTask != null && p_oDsStrTask.Tables.Count > 0 && p_oDsStrTask.Tables[0].Rows.Count > 0 && Int32.TryParse(p_oDsStrTask.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString(), out p_iNewWBSId) == true && p_iNewWBSId > 0)
                        {
                            int _isPackageBasedProgress = 0;

                            Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PACKAGE_BASED_PROGRESS"].ToString(), out _isPackageBasedProgress);

                            // IS_PACKAGE_BASED_PROGRESS is 0 when absent or not parseable, so such
                            // input gets a summary task.
                            if (_isPackageBasedProgress == 0)
                            {
                                int p_iSummaryGenoKey = 0;

                                // The read's return code is not checked. Only the resulting value
                                // decides, and any value of 0 or below takes the warning branch.
                                oCDB.GetFieldValue("CONFIG_WBS", "DEF_GENO_KEY", ref p_iSummaryGenoKey);

                                // A missing or non-positive default GENO_KEY for the summary task
                                // downgrades the result to m_Warning and skips the task. The
                                // project is still committed.
                                if (p_iSummaryGenoKey <= 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 128), "", -1, -1);

                                    eRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Warning;
                                }
                                else
                                {
                                    // A failure to get the task schema returns m_Failure and rolls
                                    // back the whole creation. A failure of the task itself is
                                    // only a warning.
                                    if (oCWBSEngine.GetInputSchemaManageTask(Wrench_Shared.CEnumerator.Task.Operations.m_Create, ref p_oDsTask) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                                    {
                                        return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                                    }

                                    // SKIP_EDIT_SECURITY is added to the schema when it is
                                    // missing, and it is set to Convert.ToInt32(true), which is 1.
                                    if (!p_oDsTask.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                    {
                                        p_oDsTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                                    }

                                    oDrTask = p_oDsTask.Tables["INPUT_MAIN"].NewRow();

                                    oDrTask["PROCESS_ID"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_1;
                                    oDrTask["WBS_ID"] = p_iNewWBSId.ToString();
                                    // The summary task uses the project's ORDER_NO as both its
                                    // name and its WBS code. It also takes the default GENO_KEY
                                    // from CONFIG_WBS, revision m_iSTR_INDX_0 and weightage
                                    // m_iSTR_INDX_100.
                                    oDrTask["TASK_NAME"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"].ToString();
                                    oDrTask["GENO_KEY"] = p_iSummaryGenoKey.ToString();
                                    oDrTask["TASK_REVNO"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_0.ToString();
                                    oDrTask["IS_SUMMARY"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_1.ToString();
                                    oDrTask["IS_DOCUMENTTASK"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_0.ToString();
                                    oDrTask["WEIGHTAGE"] = Wrench_Shared.CEnumerator.m_iSTR_INDX_100;
                                    oDrTask["WBS_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"].ToString();
                                    oDrTask["SKIP_EDIT_SECURITY"] = Convert.ToInt32(true);


                                    p_oDsTask.Tables["INPUT_MAIN"].Rows.Add(oDrTask);

                                    p_oDsTask.AcceptChanges();

                                    // If the summary task cannot be created, the result is only a
                                    // warning, and the WBS created above stays in the transaction.
                                    if (oCWBSEngine.ManageTask(ref p_oDsTask, Wrench_Shared.CEnumerator.Task.Operations.m_Create) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 129, loStrPm), "", -1, -1);
                                        eRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Warning;
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion
                #region Commit DB Operations
                // This commits inside the try. eTrnRetCode is reset to m_Failure first, so the
                // finally block sees no open transaction and neither commits nor rolls back a
                // second time. If you move this block, that reset has to move with it.
                if (eTrnRetCode == Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                {
                    eTrnRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Failure;

                    // A failed commit is logged and returns m_Failure. eTrnRetCode has already
                    // been reset, so the finally block does not attempt a rollback.
                    if (oCDB.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.m_Commit) != Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                    {
                        oCTls.TransactionErrorLogger("Method Name : Create Project" + '\x0009' + " Transaction Commit Failed");

                        return Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                    }
                }

                #endregion

                // The send starts only after a successful commit, so a creation that fails or
                // rolls back never sends the notice.
                if (oMailSender != null)
                {
                    // Task.Factory.StartNew runs the bulk send on a thread-pool task. The lambda
                    // captures oDsMail, and the method carries on without waiting for the send.
                    Task.Factory.StartNew(() =>
                    {
                        oMailSender.MailOperationsBulk(Wrench_Shared.CEnumerator.Mail.Operations.m_Create, ref oDsMail, true, true);
                    });
                }

                #region Insert Record in Risk Register by Default
                // The risk register is written after the commit, outside the transaction. If it
                // fails, the project stays saved and the call returns m_Warning. p_iRegID comes
                // from the RISK_ANALYSIS_MODE value in the configuration row read at 249, not from
                // the input. When that value does not parse, TryParse leaves 0.
                if (p_iRegID == (int)Wrench_Shared.CEnumerator.RiskAnalyMode.eManual)
                {
                    // The register uses the new ORDER_ID, the ORDER_NO as its reference number and
                    // the ORDER_DESCRIPTION as its remarks, with SKIP_EDIT_SECURITY set to eTRUE.
                    oRiskReg = new RiskRegister();
                    oRiskReg.ORDER_ID = p_iOrderId;
                    oRiskReg.RISK_REGISTER_REF_NO = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"].ToString();
                    oRiskReg.RISK_REGISTER_REMARKS = oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_DESCRIPTION"].ToString();
                    oRiskReg.SKIP_EDIT_SECURITY = (int)Wrench_Shared.CEnumerator.MarkerValues.eTRUE;
                    CRiskManagement oRegObj = new CRiskManagement(ref moBaton);
                    if (oRegObj.CreateRiskRegister(oRiskReg) == Wrench_Shared.CEnumerator.ReturnCode.m_Failure)
                    {
                        // Message 200 records the failure, while the result stays a warning.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 200, loStrPm), "", -1, -1);
                        eRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Warning;
                    }
                }
                #endregion

                // ORDER_ID is written back into the caller's input row, and the column is added if
                // it is missing: CopyPasteProject, which passes its source project, reads it too.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ORDER_ID") == false)
                {
                    // The column is added, as an int, only when the caller's table does not
                    // already have it.
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("ORDER_ID", typeof(int));
                }

                oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = p_iOrderId;
                if (iSourceProjectID < 1) //Exclude in case of New Project From Quote
                {
                    #region Checking and Updating Code generation
                    // Number generation is updated only for calls whose iSourceProjectID is below
                    // 1. It receives the ORDER_NO text, the project numbering module and the new
                    // ORDER_ID.
                    CNumberGenerator oCNumGen = new CNumberGenerator(ref moBaton);

                    if (oCNumGen.UpdateNumberGenerationStatus(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"].ToString(), ((int)Wrench_Shared.CEnumerator.NumberingGenerationModules.m_Project), p_iOrderId) != Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                    {
                        // A failure to mark the ORDER_NO as used in number generation is reported
                        // as a warning only, because the project is already committed at this
                        // point.
                        eRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Warning;
                    }
                    #endregion
                }
                #region Log Creation
                // The creation is logged even when a warning was raised above.
                LogOperation(Wrench_Shared.CEnumerator.Project.Operations.m_ProjectFolderCreate, Wrench_Shared.CEnumerator.Objects.p_iORDER, p_iOrderId, 0, "New project created.");
                #endregion

                // A warning set by the summary task, risk register or number generation survives.
                // Only a clean run becomes m_Success.
                if (eRetCode != Wrench_Shared.CEnumerator.ReturnCode.m_Warning)
                {
                    eRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Success;
                }
            }
            catch (Exception oEx)
            {
                // Any exception, including one thrown after the transaction opened, is turned into
                // message 1 with the exception text, and the call returns m_Failure. The finally
                // block then rolls back if a transaction is still open.
                loCodeTrace = new List<string>();
                // Only the exception's message text is kept, not its stack trace.
                loCodeTrace.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.p_iPROJ, 1, loCodeTrace), "", -1, -1);
                eRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
            }
            finally
            {
                // The finally block settles the transaction only while eTrnRetCode is still
                // m_Success, meaning it was opened and not yet committed. On success it commits;
                // on failure or an exception it rolls back. A failed commit or rollback forces the
                // return value to m_Failure.
                if (eRetCode == Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                {
                    #region Commit DB Operations

                    if (eTrnRetCode == Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                    {
                        eTrnRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Failure;

                        if (oCDB.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.m_Commit) != Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                        {
                            oCTls.TransactionErrorLogger("Method Name : Create Project" + '\x0009' + " Transaction Commit Failed");

                            eRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                        }
                    }

                    #endregion
                }
                else
                {
                    #region RollBack Transaction

                    // A rollback happens here only for exits taken after the transaction began and
                    // before the commit. Those are early returns with eRetCode still m_Failure,
                    // and exceptions caught above.
                    if (eTrnRetCode == Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                    {
                        eTrnRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Failure;

                        if (oCDB.DBTransaction(Wrench_Shared.CEnumerator.DBManager.DBTransactionCode.m_Rollback) != Wrench_Shared.CEnumerator.ReturnCode.m_Success)
                        {
                            oCTls.TransactionErrorLogger("Method Name : Create Project" + '\x0009' + " Transaction Rollback Failed");

                            eRetCode = Wrench_Shared.CEnumerator.ReturnCode.m_Failure;
                        }
                    }

                    #endregion
                }

                // The end diagnosis runs on every exit, early returns included, and pairs with the
                // start call at the top of the try.
                oCDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.m_End);

                // The locals are cleared on every exit. This has no effect on the value returned.
                oCDiag = null;
                oCDB = null;
                oCTls = null;

                p_oDsCheckSQL = null;
                // Setting oDsInput to null clears only the local parameter. The caller's DataSet
                // keeps the defaults and the ORDER_ID written into it above.
                oDsInput = null;
                p_oDsMaster = null;
                p_oDsStrTask = null;
                oCWBSEngine = null;
                loStrPm = null;
                loSQL = null;
                p_oDsProjectType = null;
                oCCP = null;
                p_oDsCustomProp = null;
                p_oDsCPOut = null;
                loCodeTrace = null;

                p_oDsAppStatCode = null;
                p_oDsIntStatCode = null;
                oDrTask = null;
            }

            // Only paths that leave the try or the catch without returning reach this line, so
            // only they see changes the finally block made to eRetCode. A return inside the try
            // has already fixed its value before the finally block runs.
            return eRetCode;
        }

        #endregion

    }
}
