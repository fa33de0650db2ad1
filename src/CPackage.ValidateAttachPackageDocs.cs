/*
 * Validates package requests before the create, update and attach-documents operations run. Each
 * validator checks the shape of the input DataSet, runs its ValidateData step, and then checks
 * rules against the database. Failures add messages to moBaton.Messages, and GlobalError is
 * returned unless every check passes. The create and attach validators record a failure and keep
 * checking, so the caller receives every message at once; the update validator stops at its first
 * failure. Any exception is turned into an UncaughtException message, and the finally block always
 * closes the diagnostics log opened at the start, including on early returns.
 */
using System;
using System.Collections.Generic;

using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;

using Wrench_Utilities;
using Wrench_Shared;
using System.Data;
using Object = Wrench_Shared.CEnumerator.Objects;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using DiagnosisTrigger = Wrench_Shared.CEnumerator.DiagnosisTrigger;
using Utilities = Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CPackage
    {
        /// <summary>
        /// Validates a create request: it needs at least three tables and a non-empty INPUT_MAIN.
        /// After the ValidateData step passes, a denied Create permission, a past completion due
        /// date or a failed ValidatePackageProperties each clear lbSecure without stopping. This
        /// lets all three problems be reported together, and Success is returned only when none of
        /// them occurred.
        /// </summary>
        private ReturnCode ValidateCreatePackage(DataSet oDsInput)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode mnReturnCode = ReturnCode.GlobalError;
            List<string> loMessages = null;
            bool lbSecure = true;
            CTools loToolbox;
            try
            {
                moDiagnostics.WrenchDiagnosis(DiagnosisTrigger.LoggingBegin);
                // This shape check runs before any INPUT_MAIN row is read, so the later Rows[0]
                // lookups cannot run on a missing table or an empty one.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 3) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.InsufficientInformation));
                    return mnReturnCode;
                }
                // A GlobalError from the ValidateData step returns at once, before the permission
                // and date checks add any messages of their own.
                if (ValidateDataCreatePackage(oDsInput) == ReturnCode.GlobalError) return mnReturnCode;
                CSecurity loLocalSecurity = new CSecurity(ref moBaton);
                // Lacking permission does not return here and adds no message in this method; it
                // only makes the final result GlobalError.
                if (loLocalSecurity.CheckSecurity<CEnumerator.Package.Security>(Object.PackageMgmt, (int)Object.PackageMgmt, CEnumerator.Package.Security.Create, this.moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted) lbSecure = false;
                loToolbox = new CTools(ref moBaton);
                // Both sides go through Convert.ToDateTime, and today comes from GetDate at Date
                // accuracy, so the comparison is a strict less-than against today's date. A due
                // date of yesterday fails, while a due date of today passes.
                if (System.Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_DUE_ON"].ToString()) < System.Convert.ToDateTime(loToolbox.GetDate(CEnumerator.TimeAccuracy.Date, false, Utilities.CustomDateFormat.YYYMMDD))) //Check if the completion due date is earlier than today's date
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.QUERY_COMP_DT_EARLIER_THAN_TDT));
                    lbSecure = false;
                }
                if (ValidatePackageProperties(oDsInput) == ReturnCode.GlobalError) lbSecure = false;
                // Success requires the security, date and property checks to have all left
                // lbSecure true.
                if(lbSecure == true) mnReturnCode = ReturnCode.Success;
            }
            catch (Exception e)
            {
                // A parse failure from Convert.ToDateTime or a failure in a helper lands here; the
                // exception text is passed as the message parameter and GlobalError is returned.
                loMessages = new List<string>();
                loMessages.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.UncaughtException, loMessages));
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(DiagnosisTrigger.LoggingEnd);
                moDiagnostics = null;
                loMessages = null;
                loToolbox = null;
            }
            return mnReturnCode;
        }

        /// <summary>
        /// Validates an update request against the stored package. It fills INPUT_MAIN fields the
        /// caller left null with the stored values, checks the due date against the creation date,
        /// and checks the lead reviewer and every activity's planned finish date. Unlike create,
        /// every failure here returns immediately.
        /// </summary>
        private ReturnCode ValidateUpdatePackage(DataSet oDsInput)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode mnReturnCode = ReturnCode.GlobalError;
            List<string> loMessages = null;
            List<string> loFields = null;
            DataSet loDs;
            DataSet loDS = null;
            CDBManager loDbmanager = null;
            int lnPackageId = -1;
            int lnStatus = -1;
            int lnPackageCategory = -1;
            try
            {
                moDiagnostics.WrenchDiagnosis(DiagnosisTrigger.LoggingBegin);
                if ((oDsInput == null) || (oDsInput.Tables.Count < 3) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.InsufficientInformation));
                    return mnReturnCode;
                }
                if (ValidateDataUpdatePackage(oDsInput) == ReturnCode.GlobalError) return mnReturnCode;
                CSecurity loLocalSecurity = new CSecurity(ref moBaton);
                // A denied Modify permission stops validation here and adds no message in this
                // method.
                if (loLocalSecurity.CheckSecurity<CEnumerator.Package.Security>(Object.PackageMgmt, (int)Object.PackageMgmt, CEnumerator.Package.Security.Modify, this.moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted) return mnReturnCode;
                // If PACKAGE_ID does not parse, TryParse sets lnPackageId to 0 rather than keeping
                // -1, and the package lookup then finds no row and reports NO_PACKAGE_FOUND.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), out lnPackageId);
                loDbmanager = new CDBManager(ref moBaton);
                //Validate record exist and the data to update
                loMessages = new List<string>();
                loMessages.Add(lnPackageId.ToString());
                loFields = new List<string>();
                // CREATED_ON is cast to DATE in the selected columns, so the time of creation is
                // dropped. A completion or planned finish date on the creation day itself
                // therefore passes the creation-date checks below.
                loFields.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.PackageMgmt.GetPackageDetails, loMessages), "PACKAGE_CATEGORY, ORDER_ID, PACKAGE_TYPE, PACKAGE_NUMBER, STATUS, LEAD_REVIEWER, CAST(CREATED_ON AS DATE) CREATED_ON,COMPLETION_DUE_ON"));
                loDs = new DataSet();
                loDs = loDbmanager.GetData(loFields, false);
                if ((loDs != null) && (loDs.Tables.Count > 0) && (loDs.Tables[0].Rows.Count > 0))
                {
                    int.TryParse(loDs.Tables[0].Rows[0]["STATUS"].ToString(), out lnStatus);
                    // A Closed package cannot be updated; any other status, or a STATUS that fails
                    // to parse to 0, carries on.
                    if (lnStatus == (int)CEnumerator.PackageStatus.Closed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.CANNOT_UPDATE_CLOSED_PACKAGE));
                        return mnReturnCode;
                    }
                    //Replace empty attributes with those already existing in the databse, as update full table will set empty attributes as null
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"] == DBNull.Value)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"] = loDs.Tables[0].Rows[0]["PACKAGE_NUMBER"];
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] == DBNull.Value)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = loDs.Tables[0].Rows[0]["ORDER_ID"];
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_TYPE"] == DBNull.Value)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_TYPE"] = loDs.Tables[0].Rows[0]["PACKAGE_TYPE"];
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_CATEGORY"] == DBNull.Value)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_CATEGORY"] = loDs.Tables[0].Rows[0]["PACKAGE_CATEGORY"];
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"] == DBNull.Value)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"] = loDs.Tables[0].Rows[0]["LEAD_REVIEWER"];
                    }
                    // The due date is compared with the creation date only when the caller sends
                    // one; a due date left out keeps the stored value and is not rechecked here.
                    if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_DUE_ON"] != DBNull.Value))
                    {
                        if (System.Convert.ToDateTime(oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_DUE_ON"].ToString()) < System.Convert.ToDateTime(loDs.Tables[0].Rows[0]["CREATED_ON"].ToString())) //Check if the completion due date is earlier than package created date
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.QUERY_COMP_DT_EARLIER_THAN_PACK_CRT_DT));
                            return mnReturnCode;
                        }
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.NO_PACKAGE_FOUND));
                    return mnReturnCode;
                }
                // ValidatePackageProperties runs after the null fields have been filled, so it
                // sees the complete set of values the update will write.
                if (ValidatePackageProperties(oDsInput) == ReturnCode.GlobalError) return mnReturnCode;
                // The package number is cleared when it equals the stored one, compared as
                // strings. A number the caller left null was filled from the database above, so it
                // matches and ends up null again; only a changed number reaches the update.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"].ToString() == loDs.Tables[0].Rows[0]["PACKAGE_NUMBER"].ToString()) oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"] = DBNull.Value;
                loMessages = new List<string>();
                loMessages.Add(lnPackageId.ToString());
                loFields = new List<string>();
                // The activity list read here feeds both the lead-reviewer check and the
                // planned-finish-date loop below.
                loFields.Add(CSQLManager.GetSQL(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.PackageMgmt.GetActivityList, loMessages));
                loDS = new DataSet();
                loDS = loDbmanager.GetData(loFields, false);
                //Validate lead reviewer (to be executed after obtaining the Package Category)
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"] != System.DBNull.Value)
                {
                    // The category may come from the caller or from the stored row; if it does not
                    // parse, lnPackageCategory is 0 and the Bolt_On check is skipped.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_CATEGORY"].ToString(), out lnPackageCategory);
                    if (lnPackageCategory == (int)CEnumerator.PackageCategory.Bolt_On)
                    {
                        if (loDS != null && loDS.Tables.Count > 0 && loDS.Tables[0].Rows.Count > 0)
                        {
                            // Single quotes in the login name are doubled because DataTable.Select
                            // treats the value as a quoted string literal. The update is rejected
                            // when a DocReview activity row carries the same login as the
                            // requested lead reviewer.
                            if (loDS.Tables[0].Select("TYPE = " + (int)CEnumerator.PackageDetailsType.DocReview + " AND LOGIN_NAME = '" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"].ToString().Trim().Replace("'", "''") + "'").Length != 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.NOT_INVOLVED_IN_REVIEW));
                                return mnReturnCode;
                            }
                        }
                    }
                }
                //Validate that the planned finish dates of the activities lie between the package creation date and the completion due date
                if (loDS != null && loDS.Tables.Count > 0 && loDS.Tables[0].Rows.Count > 0)
                {
                    // Each activity with a planned finish date must fall between the package
                    // creation date and the completion due date, inclusive at both ends. For
                    // example, a finish date one day after the due date triggers
                    // QUERY_COMP_DT_EARLIER_THAN_FORECAST_DT. The first activity that fails ends
                    // validation, so at most one such message is added.
                    for (int cnt = 0; cnt < loDS.Tables[0].Rows.Count; cnt++)
                    {
                        // Activities with no planned finish date give an empty string here and are
                        // skipped rather than passed to Convert.ToDateTime.
                        if (loDS.Tables[0].Rows[cnt]["PLAN_FINISH_DATE"].ToString().Length > 0)
                        {
                            // The comparison uses the COMPLETION_DUE_ON sent by the caller, or the
                            // one read from the database at line 97 when none is sent.
                            if (System.Convert.ToDateTime(loDS.Tables[0].Rows[cnt]["PLAN_FINISH_DATE"].ToString()) > System.Convert.ToDateTime((oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_DUE_ON"] != DBNull.Value ? oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_DUE_ON"] : loDs.Tables[0].Rows[0]["COMPLETION_DUE_ON"]).ToString()))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.QUERY_COMP_DT_EARLIER_THAN_FORECAST_DT));
                                return mnReturnCode;
                            }
                            // Because CREATED_ON carries no time, a finish date on the creation
                            // day is not earlier and passes this check.
                            if (System.Convert.ToDateTime(loDS.Tables[0].Rows[cnt]["PLAN_FINISH_DATE"].ToString()) < System.Convert.ToDateTime(loDs.Tables[0].Rows[0]["CREATED_ON"].ToString())) //Check if the planned finish date is earlier than package created date
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.QUERY_FORECAST_DT_EARLIER_THAN_PACK_CRT_DT));
                                return mnReturnCode;
                            }
                        }
                    }
                }
                // Success is reached only after the stored row, the properties, the lead reviewer
                // and every activity date have all passed.
                mnReturnCode = ReturnCode.Success;
            }
            catch (Exception e)
            {
                loMessages = new List<string>();
                loMessages.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.UncaughtException, loMessages));
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(DiagnosisTrigger.LoggingEnd);
                moDiagnostics = null;
                loMessages = null;
                loDs = null;
                loFields = null;
                loDbmanager = null;
                loDS = null;
            }
            return mnReturnCode;
        }

        /// <summary>
        /// Validates attaching documents from INPUT_PACKAGE_DOC_ADD to a package, which must be
        /// Open or Rejected. Each document is checked for existence, internal release, the same
        /// order as the package and no existing package association. Each failure is recorded as a
        /// message and as a process-details row tagged with its IDOC id. Those rows are returned to
        /// the caller as the PROCESS_DETAILS table of the input DataSet.
        /// </summary>
        private ReturnCode ValidateAttachPackageDocs(DataSet oDsInput)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode mnReturnCode = ReturnCode.GlobalError;
            List<string> loMessages = null;
            List<string> loFields = null;
            DataSet loDs, loNoOfRecords;
            CDBManager loDbmanager = null;
            int lnPackageId = -1;
            int lnPackageStatus = -1;
            int lnOrderId = -1;
            int ldocStatus = -1;
            int lnDocOrderId = -1;
            List<string> llParms;
            Boolean lbSecure = true;
            string lcDocNumber = string.Empty;
            CTools loToolbox;
            DataTable loTable = null;
            int lnProcessId = -1;
            int lnIdocId = -1;
            try
            {
                moDiagnostics.WrenchDiagnosis(DiagnosisTrigger.LoggingBegin);
                // Unlike create and update, only two tables are required here.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 2) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.InsufficientInformation));
                    return mnReturnCode;
                }
                if (ValidateDataAttachPackageDocs(oDsInput) == ReturnCode.GlobalError) return mnReturnCode;
                // If PROCESS_ID does not parse, TryParse leaves lnProcessId at 0, and that value
                // is written into every process-details row below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), out lnPackageId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out lnProcessId);
                loDbmanager = new CDBManager(ref moBaton);
                //Validate record exist 
                loFields = new List<string>();
                llParms = new List<string>();
                loDs = new DataSet();
                llParms.Add(lnPackageId.ToString());
                loFields.Add((CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.PackageMgmt.GetPackageDetails, llParms), "STATUS, ORDER_ID")));
                loDs = loDbmanager.GetData(loFields, false);
                loToolbox = new CTools(ref moBaton);
                loTable = new DataTable();
                // loTable collects one process-details row per failing document through
                // FillProcessDetails, and is merged into the input after the loop.
                loTable = loToolbox.CreateTableProcessDetails();
                if ((loDs == null) || (loDs.Tables.Count <= 0) || (loDs.Tables[0].Rows.Count <= 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.NO_PACKAGE_FOUND));
                    return mnReturnCode;
                }
                int.TryParse(loDs.Tables[0].Rows[0]["STATUS"].ToString(), out lnPackageStatus); 
                int.TryParse(loDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out lnOrderId); 
                // Only Open and Rejected packages accept documents; every other status, including
                // a STATUS that fails to parse to 0, goes to the default branch.
                switch (lnPackageStatus)
                {
                    case (int)CEnumerator.PackageStatus.Open:
                    case (int)CEnumerator.PackageStatus.Rejected:
                        //Validate if there are duplicated docs in input
                        if (oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows.Count != new DataView(oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"]).ToTable(true, new string[] { "IDOC_ID" }).Rows.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.IDOCS_CANNOT_ATTACHED_MORE_ONCE_PCK));
                            return mnReturnCode;
                        }
                        for (int cntInput = 0; cntInput < oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows.Count; cntInput++)
                        {
                            // lnIdocId is used only to tag the process-details rows; if the id
                            // does not parse it is 0, while the queries below use the raw text of
                            // IDOC_ID.
                            int.TryParse(oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows[cntInput]["IDOC_ID"].ToString(), out lnIdocId);
                            //Validate IDOC is not previously attached 
                            loNoOfRecords = new DataSet();
                            CSQLManager.MakeParm(ref loNoOfRecords, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.Int, lnPackageId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref loNoOfRecords, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows[cntInput]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // A count above zero means this document is already attached to this
                            // same package. This ends validation at once, unlike the per-document
                            // checks below, which let the loop continue.
                            if (loDbmanager.GetRowCount("PACKAGE_DOC_DET", "IDOC_ID", loNoOfRecords) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.IDOCS_CANNOT_ATTACHED_MORE_ONCE_PCK));
                                loToolbox.FillProcessDetails(loTable, lnProcessId, "Attach Package Docs", Object.PackageMgmt, eItemType: lnIdocId, eErrorMessage: moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                return mnReturnCode;
                            }
                            //if found validate 
                            loDs = new DataSet();
                            loFields = new List<string>();
                            llParms = new List<string>();
                            llParms.Add(oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows[cntInput]["IDOC_ID"].ToString());
                            // The DocProfile object value is cast to a module value so that GetSQL
                            // picks the IDOC details query from that module's SQL set.
                            loFields.Add(CSQLManager.FilterFields(CSQLManager.GetSQL((CEnumerator.Modules)((int)Wrench_Shared.CEnumerator.Objects.DocProfile), (int)CEnumerator.DocProfile.GetIDOCDetailsByID, llParms), "DOC_STATUS, ORDER_ID, OBJECT_NUMBER"));
                            llParms = new List<string>();
                            llParms.Add(oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows[cntInput]["IDOC_ID"].ToString());
                            llParms.Add(((int)CEnumerator.DocType.CRAFT_DOCUMENT_PACKAGE).ToString());
                            loFields.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.PackageMgmt.GetIDocPackageAssociation, llParms), "PACKAGE_NUMBER"));
                            // Both queries go in one GetData call, so table 0 holds the document
                            // details and table 1 its package association. A result with fewer
                            // than two tables, or with no document row, is treated as a missing
                            // document.
                            loDs = loDbmanager.GetData(loFields, false);
                            if ((loDs == null) || (loDs.Tables.Count <= 1) || (loDs.Tables[0].Rows.Count <= 0))
                            {
                                loMessages = new List<string>();
                                loMessages.Add(oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows[cntInput]["IDOC_ID"].ToString());
                                // With no document row there is no OBJECT_NUMBER, so this message
                                // is built from the raw IDOC_ID instead of a document number.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.IDOC_NOT_EXISTS, loMessages));
                                loToolbox.FillProcessDetails(loTable, lnProcessId, "Attach Package Docs", Object.PackageMgmt, eItemType: lnIdocId, eErrorMessage: moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                lbSecure = false;
                            }
                            else
                            {
                                int.TryParse(loDs.Tables[0].Rows[0]["DOC_STATUS"].ToString(), out ldocStatus);
                                int.TryParse(loDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out lnDocOrderId);
                                lcDocNumber = loDs.Tables[0].Rows[0]["OBJECT_NUMBER"].ToString();
                                //Validate document's status
                                if (ldocStatus != (int)CEnumerator.IDmsStatus.IntReleased)
                                {
                                    loMessages = new List<string>();
                                    loMessages.Add(lcDocNumber);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.IDOC_NOT_INTRNLLY_RELEASED, loMessages));
                                    loToolbox.FillProcessDetails(loTable, lnProcessId, "Attach Package Docs", Object.PackageMgmt, eItemType: lnIdocId, eErrorMessage: moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                    lbSecure = false;
                                }
                                //validate document order number vs package order number
                                else if (lnOrderId != lnDocOrderId)
                                {
                                    loMessages = new List<string>();
                                    loMessages.Add(lcDocNumber);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.IDOC_ORDER_NOT_SAME_AS_PCK, loMessages));
                                    loToolbox.FillProcessDetails(loTable, lnProcessId, "Attach Package Docs", Object.PackageMgmt, eItemType: lnIdocId, eErrorMessage: moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                    lbSecure = false;
                                }
                                //validate if already attached to a Package
                                else if((loDs.Tables[1].Rows.Count > 0) && (loDs.Tables[1].Rows[0]["PACKAGE_NUMBER"].ToString().Trim().Length > 0))
                                {
                                    loMessages = new List<string>();
                                    loMessages.Add(lcDocNumber);
                                    loMessages.Add(loDs.Tables[1].Rows[0]["PACKAGE_NUMBER"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.IDOC_ALREADY_USED, loMessages));
                                    loToolbox.FillProcessDetails(loTable, lnProcessId, "Attach Package Docs", Object.PackageMgmt, eItemType: lnIdocId, eErrorMessage: moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                                    lbSecure = false;
                                }

                            }
                        }

                        // The collected rows are merged into an existing PROCESS_DETAILS table, or
                        // the table is added under that name, so that the caller can read the
                        // per-document errors. Setting loTable to null in the finally block clears
                        // only the local reference; the table itself stays in oDsInput.
                        if (loTable != null && loTable.Rows.Count > 0)
                        {
                            loTable.TableName = "PROCESS_DETAILS";
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(loTable);
                            }
                            else
                            {
                                oDsInput.Tables.Add(loTable);
                            }
                        }

                        // Success is returned only when no document cleared lbSecure; any single
                        // failing document makes the whole request return GlobalError.
                        if (lbSecure == true) mnReturnCode = ReturnCode.Success;
                        break;
                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.CANNOT_ATTACH_DOCS_TO_PCK));
                        return mnReturnCode;
                }
            }
            catch (Exception e)
            {
                // Exceptions thrown by the lookups or by FillProcessDetails end up here and are
                // reported as UncaughtException, and any process details collected so far are not
                // merged.
                loMessages = new List<string>();
                loMessages.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageMgmt, (int)CEnumerator.Messages.UncaughtException, loMessages));
            }
            finally
            {
                // This runs on every path, including the early returns inside the switch and the
                // loop, so each LoggingBegin above is paired with a LoggingEnd.
                moDiagnostics.WrenchDiagnosis(DiagnosisTrigger.LoggingEnd);
                moDiagnostics = null;
                loMessages = null;
                loToolbox = null;
                loTable = null;
                loDbmanager = null;
                loFields = null;
                loDs = null;
                loDbmanager = null;
                loFields = null;
                llParms = null;
                loNoOfRecords = null;
            }
            return mnReturnCode;
        }
    }
}
