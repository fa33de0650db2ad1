/*
 * Checks an update to an existing project or enquiry by comparing the first INPUT_MAIN row of the
 * request with the stored order, and returns Successful only when every check passes. After the
 * stored row is loaded, the checks run one after another. Most of them add a Critical message to
 * moBaton.Messages and clear a shared isValidProject flag, so one call can report several
 * problems. A few failures return at once instead. Stored values read at the start feed later
 * checks, several locals are reused for unrelated values, and any exception becomes
 * FailedValidation with a message carrying its text.
 */
#region Namespaces
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_MessageBank;
using enums = Wrench_Shared.CEnumerator;
using Modules = Wrench_Shared.CEnumerator.Modules;
#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Takes a DataSet whose INPUT_MAIN table holds the new project values, optionally with an
        /// ORDER_CUSTOM_PROPERTY table; only row 0 of INPUT_MAIN is read. The method may also write
        /// back into that row: for a Day locking interval it sets LOCKING_INTERVAL_VALUE to
        /// Int32.MinValue, so a caller that saves oDsInput afterwards sees the changed value.
        /// </summary>
        public enums.ReturnCode ValidateUpdateProject(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CSecurity oSec;
            CCustomProperties oCustomProps;
            CUtility oUty = new CUtility(ref moBaton);
            CTools oTls = new CTools(ref moBaton);

            // Starts as FailedValidation so that every early return reports failure; only the
            // isValidProject test at the end switches it to Successful.
            enums.ReturnCode eReturn = enums.ReturnCode.FailedValidation;
            DataSet oDsTmp = null;
            DataSet oDsSOs = null;
            DataRow[] oDiv;
            DataRow oDR;
            DataSet oDsGetPrjDates = null;
            DataSet oDsLKs = null;
            DataSet oDsSchema;
            DataSet chkFolderSQL;
            DataSet chkPackageProgress;
            DataSet chkRollupWBSWeightage;
            DateTime dtFrom;
            DateTime dtTo;
            // These defaults are placeholders; dtSt and dtEn are compared only when isValidSD and
            // isValidED show that the forecast dates parsed.
            DateTime dtSt = default(DateTime);
            DateTime dtEn = default(DateTime);
            List<string> lsMessageParams = null;
            List<string> lsParams = null;
            string strDoFo = string.Empty;
            string strE = string.Empty;
            string strSQL = string.Empty;
            // Ids start at -1. nCalID changes only when the request carries a non-empty
            // CALENDAR_ID, and the ageing rules further down rely on -1 to tell "no calendar
            // supplied" apart from "calendar 0 supplied".
            int nOrdID = -1;
            int nGenoKey = -1;
            int nPrjEnquiryFlag = -1;
            int nOrdRecordCnt = -1;
            int nDoRev = -1;
            int nCalID = -1;
            int nResPk = -1;
            int nChgControl = -1;
            int iPkgCount = 0;
            int iPkgsBasedOnPP = 0;
            int iCheckRollupWBSWeightage = 0;
            // iUseRollupWBSWeightage receives the requested TIME_BOOKING_LEVEL further down and is
            // compared with the stored level.
            int iUseRollupWBSWeightage = -1;
            int nAgeHigh = -1;
            int nAgeMed = -1;
            int nAgeLow = -1;
            // nStatus first holds the stored ORDER_STATUS and is later reused for the order's
            // genealogy key; TimeBookingLevel holds the stored time-booking level.
            int nStatus = 0,TimeBookingLevel = 0;
            int iRollupWBSWeightage = 0;
            // Shared result flag: each failing check clears it and adds its own message, and later
            // checks still run, so the caller receives every problem in one pass.
            bool isValidProject = true;
            bool bReturnRefRecordCnt;
            bool isValidSD = false;
            bool isValidED = false;
            bool bStartDate = false;
            bool bEndDate = false;
            bool isAutoSave = false;
            int nVal = -1;
            int nPrjCalID = -1;
            int nLocType = -1;
            int nLocValue = -1;
            int xvarOrderFlag = -1;
            int xvarOrderContractorFlag = -1;

            // Filled only when the request carries MAIL_ID together with an email verification
            // code and type, then passed to the OTP check.
            Wrench_DataContract.Utilities.OTPAuthentication authParams = new Wrench_DataContract.Utilities.OTPAuthentication();


            try
            {
                // This Inbound diagnosis call is paired with the Outbound call in the finally
                // block, which runs even after the early returns below.
                oDiag.WrenchDiagnosis(enums.DiagnosisTrigger.Inbound);

                // Guard for the minimum input: a non-null DataSet, an INPUT_MAIN table with at
                // least one row, and an ORDER_ID that parses as an int into nOrdID. The conditions
                // short-circuit left to right, so a missing table never reaches the row access.
                // Failing any of them returns at once with message 2.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 1) || (!oDsInput.Tables.Contains("INPUT_MAIN"))
                    || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) || (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrdID)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 2), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                    return eReturn;
                }


                // Created only after the input guard, because every later database check needs
                // them.
                oDBManager = new CDBManager(ref moBaton);
                oSec = new CSecurity(ref moBaton);

                // Field-level validation of the input runs first; if it does not return
                // Successful, this method returns FailedValidation without adding a message of its
                // own.
                if (ValidateDataUpdateProject(oDsInput) != enums.ReturnCode.Successful)
                    return eReturn;

                oDsTmp = new DataSet();
                lsParams = new List<string>();
                lsParams.Add(nOrdID.ToString());



                // Loads the stored order row for nOrdID, with SQL 1 narrowed by FilterFields to
                // the listed columns. This row in oDsTmp is read again for GENO_KEY in the
                // custom-property step, so oDsTmp must not be replaced before that point.
                oDsTmp = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Projects, 1, lsParams), "PROJECT_ENQUIRY, START_DATE, END_DATE, CALENDAR_ID, AGEING_DAYS_HIGH, AGEING_DAYS_LOW, AGEING_DAYS_MEDIUM,ORDER_STATUS,GENO_KEY,TIME_BOOKING_LEVEL"), false);

                // No stored row means the order id does not exist, so the method returns at once
                // with message 221.
                if ((oDsTmp == null) || (oDsTmp.Tables.Count < 1) || (oDsTmp.Tables[0].Rows.Count < 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 221), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                    return eReturn;
                }

                // int.TryParse writes 0 on failure, so a null or empty stored column becomes 0,
                // not the -1 the locals started with. For example, a stored CALENDAR_ID of null
                // gives nPrjCalID = 0, which the later "nPrjCalID <= 0" tests treat as no project
                // calendar.
                int.TryParse(oDsTmp.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out nPrjEnquiryFlag);
                int.TryParse(oDsTmp.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out nPrjCalID);
                int.TryParse(oDsTmp.Tables[0].Rows[0]["AGEING_DAYS_HIGH"].ToString(), out nAgeHigh);
                int.TryParse(oDsTmp.Tables[0].Rows[0]["AGEING_DAYS_MEDIUM"].ToString(), out nAgeMed);
                int.TryParse(oDsTmp.Tables[0].Rows[0]["AGEING_DAYS_LOW"].ToString(), out nAgeLow);
                int.TryParse(oDsTmp.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out nStatus);
                int.TryParse(oDsTmp.Tables[0].Rows[0]["TIME_BOOKING_LEVEL"].ToString(), out TimeBookingLevel);

                // strDoFo holds message text 264 when the stored enquiry flag is 0 and 265
                // otherwise; it is the parameter inserted into messages 103, 18, 48, 49 and 19
                // below.
                if (nPrjEnquiryFlag == 0)
                    strDoFo = CMsgManager.GetMessage(Modules.Projects, 264).ToString();
                else
                    strDoFo = CMsgManager.GetMessage(Modules.Projects, 265).ToString();



                // Security is checked unless the request has a SKIP_SECURITY column holding
                // exactly "1"; a missing column or any other value keeps the check.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SECURITY") ||
                !oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_SECURITY"].ToString().Equals("1"))
                {
                    // The login named ADMIN, compared after ToUpper and so in any case, bypasses
                    // the OverwriteSchedule permission; any other login needs Allowed. A refusal
                    // clears isValidProject without adding a message in this method.
                    if (!moBaton.msLoginName.ToUpper().Equals("ADMIN") && oSec.CheckSecurity(enums.Objects.Projects, nOrdID,
                    enums.Project.Security.OverwriteSchedule, moBaton.msLoginName, false) !=
                    enums.SecurityAccess.Allowed)
                    {
                        isValidProject = false;
                    }

                }

                // A stored ORDER_STATUS equal to Cancelled fails with message 103, but the
                // remaining checks still run.
                if (nStatus == (int)enums.Project.OrderStatus.Cancelled)
                {
                    lsMessageParams = new List<string>();
                    lsMessageParams.Add(strDoFo);

                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 103, lsMessageParams), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                    isValidProject = false;
                }

                // A non-empty MAIL_ID requires a verification code and a verification type. The
                // type is read with int.Parse, so a non-numeric type throws and ends in the catch
                // block with message 1 instead of message 68.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString().Length > 0)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EMAIL_VERIFICATION_CODE"].ToString().Length > 0 &&
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["EMAIL_VERIFICATION_TYPE"].ToString().Length > 0 &&
                        (int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EMAIL_VERIFICATION_TYPE"].ToString()) == (int)enums.Utility.AuthenticationMethod.Email))
                    {
                        // The request's MAIL_ID and verification code form the OTP lookup, and
                        // UPDATE_STATUS carries Authenticated into ValidateOTP.
                        authParams.AUTHENTICATION_ID = oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                        authParams.OTP = oDsInput.Tables["INPUT_MAIN"].Rows[0]["EMAIL_VERIFICATION_CODE"].ToString();
                        authParams.UPDATE_STATUS = (int)enums.Utility.AuthenticationStatus.Authenticated;

                        // Only an explicit Failed return rejects; other return codes leave
                        // isValidProject unchanged, and no message is added here.
                        if ((int)oUty.ValidateOTP(authParams) == (int)enums.Utility.AuthenticationReturnCodes.Failed)
                            isValidProject = false;
                    }
                    else
                    {

                        // A missing code, a missing type, or a type other than Email all land here
                        // with Logon message 68.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Logon, 68, lsMessageParams), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;          
                    }                    
                }

                // A supplied GENO_KEY gets up to three checks: it must exist in GENEALOGY, no
                // GENEALOGY row may name it as PARENT_GENO_KEY, and for a non-enquiry order it
                // must resolve in DP_LEVEL_PROJECT.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] != System.DBNull.Value &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString().Length > 0)
                {
                    oDsSchema = new DataSet();

                    // A non-numeric key leaves nGenoKey at 0, which is then looked up as 0.
                    // nGenoKey is also used later to choose where custom properties are attached.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out nGenoKey);

                    CSQLManager.MakeParm(ref oDsSchema, "GENO_KEY", enums.DBManager.DataTypes.NumberType, nGenoKey.ToString(), enums.DBManager.DBOperators.Equal);
                    // GetRowCount counts GENEALOGY rows matching the filter built in oDsSchema;
                    // zero rows means the key is unknown and gives message 270.
                    if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsSchema) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 270), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;                                
                    }

                    // A new filter DataSet replaces the previous one. This time the filter matches
                    // PARENT_GENO_KEY, so a positive count, meaning the key has child rows, fails
                    // with message 16.
                    oDsSchema = new DataSet();

                    CSQLManager.MakeParm(ref oDsSchema, "PARENT_GENO_KEY", enums.DBManager.DataTypes.NumberType, nGenoKey.ToString(), enums.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsSchema) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 16), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;                                
                    }
                    // Only non-enquiry orders, those with a stored enquiry flag of 0, need the key
                    // to resolve in DP_LEVEL_PROJECT.
                    if (nPrjEnquiryFlag == 0)
                    {
                        oDsSchema = new DataSet();
                        CSQLManager.MakeParm(ref oDsSchema, "GENO_KEY", enums.DBManager.DataTypes.NumberType, nGenoKey.ToString(), enums.DBManager.DBOperators.Equal);
                        // Unlike the checks above, a FailedValidation result here returns at once
                        // with message 230, so the checks further down are not reported.
                        if (oDBManager.GetFieldValue("DP_LEVEL_PROJECT", "PROJECT_REVISION_SERIES_ID", ref nResPk, oDsSchema) == enums.ReturnCode.FailedValidation)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 230), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            return eReturn;
                        }
                    }
                }

                // A named project manager must be a valid user; otherwise the method returns at
                // once, and this method adds no message of its own.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"] != System.DBNull.Value &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString().Length > 0)
                    if (!oUty.IsValidUser(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString()))
                        return eReturn;

                // The date checks run when either date is supplied. The stored forecast start and
                // finish from SQL 92 bound the project window: a new start may not be later than
                // the forecast start, and a new end may not be earlier than the forecast finish.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_DATE"] != System.DBNull.Value ||
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_DATE"] != System.DBNull.Value)
                {
                    lsParams = new List<string>();
                    lsParams.Add(nOrdID.ToString());

                    // If no forecast row comes back, or the forecast values do not parse,
                    // isValidSD and isValidED stay false, which switches off the matching bound
                    // check.
                    oDsGetPrjDates = oDBManager.GetData(CSQLManager.GetSQL(Modules.Projects, 92, lsParams), false);

                    if ((oDsGetPrjDates != null) && (oDsGetPrjDates.Tables.Count > 0) && (oDsGetPrjDates.Tables[0].Rows.Count > 0))
                    {
                        // A null forecast prints as an empty string and fails TryParse, so that
                        // side's bound check is skipped.
                        if (DateTime.TryParse(oDsGetPrjDates.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString(), out dtSt))
                            isValidSD = true;

                        if (DateTime.TryParse(oDsGetPrjDates.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dtEn))
                            isValidED = true;
                    }

                    // A DBNull date prints as an empty string and fails TryParse, so the flag
                    // stays false and the stored value is tried next.
                    if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_DATE"].ToString(), out dtFrom))
                        bStartDate = true;

                    if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_DATE"].ToString(), out dtTo))
                        bEndDate = true;


                    // A missing side is filled from the stored START_DATE or END_DATE, so the
                    // ordering check compares the date being changed with the one being kept.
                    // Example: a new start on day 20 against a stored end on day 15 fails with
                    // message 18.
                    if ((!bStartDate) || (!bEndDate))
                    {
                        if (!bStartDate)
                            if (DateTime.TryParse(oDsTmp.Tables[0].Rows[0]["START_DATE"].ToString(), out dtFrom))
                                bStartDate = true;

                        if (!bEndDate)
                            if (DateTime.TryParse(oDsTmp.Tables[0].Rows[0]["END_DATE"].ToString(), out dtTo))
                                bEndDate = true;
                    }


                    // A start after the end fails with message 18; equal dates pass because the
                    // test is strictly greater than.
                    if ((bStartDate) && (bEndDate))
                        if (dtFrom > dtTo)
                        {
                            lsMessageParams = new List<string>();
                            lsMessageParams.Add(strDoFo);

                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 18, lsMessageParams), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            isValidProject = false;            
                        }


                    // Example: with a forecast start on day 5, a new start on day 7 gives dtFrom >
                    // dtSt and message 48, while a new start on day 5 or earlier passes.
                    if ((isValidSD) && (bStartDate) && (dtFrom > dtSt))
                    {
                        lsMessageParams = new List<string>();
                        lsMessageParams.Add(strDoFo);

                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 48, lsMessageParams), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;            
                    }


                    // The same rule applies to the end: with a forecast finish on day 30, a new
                    // end on day 28 fails with message 49, and day 30 or later passes.
                    if ((isValidED) && (bEndDate) && (dtTo < dtEn))
                    {
                        lsMessageParams = new List<string>();
                        lsMessageParams.Add(strDoFo);

                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 49, lsMessageParams), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;                                   
                    }

                }

                // A non-numeric value parses to 0 and takes the 0 branch; integer values other
                // than 0 and 1 skip both checks.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PACKAGE_BASED_PROGRESS"] != System.DBNull.Value)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_PACKAGE_BASED_PROGRESS"].ToString(), out iPkgsBasedOnPP);

                    // Turning package-based progress on is refused with message 83 when
                    // Distributions SQL 170 reports a positive CNT for the order.
                    if (iPkgsBasedOnPP == 1)
                    {
                        //check if there is already a distribution package exists in the project
                        chkPackageProgress = new DataSet();
                        lsParams = new List<string>();
                        lsParams.Add(nOrdID.ToString());

                        chkPackageProgress = oDBManager.GetData(CSQLManager.GetSQL(Modules.Distributions, 170, lsParams), false);

                        if ((chkPackageProgress != null) && (chkPackageProgress.Tables.Count > 0) && (chkPackageProgress.Tables[0].Rows.Count > 0))
                        {
                            int.TryParse(chkPackageProgress.Tables[0].Rows[0]["CNT"].ToString(), out iPkgCount);

                            if (iPkgCount > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 83), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                                isValidProject = false;      
                            }
                        }
                    }
                    else if (iPkgsBasedOnPP == 0)
                    {
                        //check if tree action set as PP at any action under the project
                        chkPackageProgress = new DataSet();
                        lsParams = new List<string>();
                        lsParams.Add(nOrdID.ToString());

                        // Turning it off is refused with message 82 when Projects SQL 117 reports
                        // a positive CNT for the order.
                        chkPackageProgress = oDBManager.GetData(CSQLManager.GetSQL(Modules.Projects, 117, lsParams), false);

                        if ((chkPackageProgress != null) && (chkPackageProgress.Tables.Count > 0) && (chkPackageProgress.Tables[0].Rows.Count > 0))
                        {
                            int.TryParse(chkPackageProgress.Tables[0].Rows[0]["CNT"].ToString(), out iPkgCount);

                            if (iPkgCount > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 82), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                                isValidProject = false;      
                            }
                        }

                    }

                }

                // Setting ROLLUP_WBS_WEIGHTAGE to 1 is refused with message 425 when SQL 322
                // reports a positive CNT for the order; 0 and other values are not checked.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROLLUP_WBS_WEIGHTAGE"] != System.DBNull.Value)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROLLUP_WBS_WEIGHTAGE"].ToString(), out iRollupWBSWeightage);

                    if (iRollupWBSWeightage == 1)
                    {
                        chkRollupWBSWeightage = new DataSet();

                        lsParams = new List<string>();
                        lsParams.Add(nOrdID.ToString());

                        chkRollupWBSWeightage = oDBManager.GetData(CSQLManager.GetSQL(Modules.Projects, 322, lsParams), false);

                        if (chkRollupWBSWeightage != null && (chkRollupWBSWeightage.Tables.Count > 0) && (chkRollupWBSWeightage.Tables[0].Rows.Count > 0))
                        {
                            int.TryParse(chkRollupWBSWeightage.Tables[0].Rows[0]["CNT"].ToString(), out iCheckRollupWBSWeightage);
                            if (iCheckRollupWBSWeightage > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 425), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                                isValidProject = false;
                            }
                        }

                    }
                }

                // A supplied ORDER_NO is checked with SQL 93, which receives the number and the
                // current order id; a positive COUNT fails with message 19.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"] != System.DBNull.Value &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"].ToString().Length > 0)
                {
                    oDsSOs = new DataSet();

                    lsParams = new List<string>();
                    // Single quotes are doubled because the value is placed into SQL text; a raw
                    // quote in the order number would otherwise end the string literal early.
                    lsParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"].ToString().Replace("'", "''"));
                    lsParams.Add(nOrdID.ToString());                      

                    oDsSOs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Projects, 93, lsParams), false);
                    if ((oDsSOs != null) && (oDsSOs.Tables.Count > 0) && (oDsSOs.Tables[0].Rows.Count > 0))
                    {
                        // Reset before parsing so an earlier value cannot carry over; a
                        // non-numeric COUNT parses to 0 and passes.
                        nOrdRecordCnt = -1;
                        int.TryParse(oDsSOs.Tables[0].Rows[0]["COUNT"].ToString(), out nOrdRecordCnt);

                        if (nOrdRecordCnt > 0)
                        {
                            lsMessageParams = new List<string>();
                            lsMessageParams.Add(strDoFo);

                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 19, lsMessageParams), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            isValidProject = false;      
                        }
                    }
                }


                //Check Document Revision Series existance in db
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_REV_SERIES_ID"] != System.DBNull.Value &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_REV_SERIES_ID"].ToString().Length > 0)
                {
                    // A non-numeric id parses to 0 and is then looked up as 0 in
                    // REV_SERIES_HDR_MST; no matching row gives message 271.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_REV_SERIES_ID"].ToString(), out nDoRev);

                    oDsSchema = new DataSet();
                    CSQLManager.MakeParm(ref oDsSchema, "REV_SERIES_ID", enums.DBManager.DataTypes.NumberType, nDoRev.ToString(), enums.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("REV_SERIES_HDR_MST", "REV_SERIES_ID", oDsSchema) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 271), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;                                
                    }
                }

                //Check Customer Code existance in db
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"] != System.DBNull.Value &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString().Length > 0)
                {
                    // The customer code is matched as a string against
                    // CUSTOMER_MSTR.CUSTOMER_CODE; no matching row gives message 272.
                    strE = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString();

                    oDsSchema = new DataSet();
                    CSQLManager.MakeParm(ref oDsSchema, "CUSTOMER_CODE", enums.DBManager.DataTypes.StringType, strE, enums.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("CUSTOMER_MSTR", "CUSTOMER_CODE", oDsSchema) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 272), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;                                
                    }
                }

                //Check Calendar Existance in Database
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"] != System.DBNull.Value &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString().Length > 0)
                {
                    // Only positive ids are looked up in CALENDAR_MASTER, with message 273 if
                    // absent. A supplied "0" or a non-numeric value sets nCalID to 0 and skips the
                    // lookup, and the ageing rules below then treat that as no calendar.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString(), out nCalID);

                    if (nCalID > 0)
                    {
                        oDsSchema = new DataSet();
                        CSQLManager.MakeParm(ref oDsSchema, "CALENDAR_ID", enums.DBManager.DataTypes.StringType, nCalID.ToString(), enums.DBManager.DBOperators.Equal);
                        if (oDBManager.GetRowCount("CALENDAR_MASTER", "CALENDAR_ID", oDsSchema) == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 273), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            isValidProject = false;
                        }
                    }
                }
                else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"] != System.DBNull.Value)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString().Length == 0 ||
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CALENDAR_ID"].ToString().Equals("0"))
                    {
                        // nVal is reset to 0 before each level so that a value parsed for one
                        // level is not read for the next.
                        nVal = 0;

                        if (nAgeHigh > 0)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_HIGH"].ToString(), out nVal);

                            if (nVal > 0)
                            {
                                isValidProject = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 86), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            }
                        }

                        nVal = 0;
                        if (nAgeMed > 0)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_MEDIUM"].ToString(), out nVal);

                            if (nVal > 0)
                            {
                                isValidProject = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 86), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            }
                        }

                        nVal = 0;
                        if (nAgeLow > 0)
                        {
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_LOW"].ToString(), out nVal);

                            if (nVal > 0)
                            {
                                isValidProject = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 86), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            }
                        }

                    }
                }

                // Each supplied ageing value must be an integer, with message 274 otherwise, and
                // any positive one sets isAutoSave, which makes a calendar mandatory below. Empty
                // values are skipped and count as not supplied.
                nVal = 0;
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_HIGH"].ToString().Length > 0)
                {
                    if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_HIGH"].ToString(), out nVal))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 274), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;
                    }
                    else if (nVal > 0)
                        isAutoSave = true;
                }

                nVal = 0;
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_MEDIUM"].ToString().Length > 0)
                {
                    if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_MEDIUM"].ToString(), out nVal))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 274), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;
                    }
                    else if (nVal > 0)
                        isAutoSave = true;
                }


                nVal = 0;
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_LOW"].ToString().Length > 0)
                {
                    if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["AGEING_DAYS_LOW"].ToString(), out nVal))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 274), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;
                    }
                    else if (nVal > 0)
                        isAutoSave = true;
                }

                // With positive ageing days in the request, a calendar is required. If the request
                // gave no calendar (nCalID still -1), the stored calendar must be positive; if it
                // gave one, that value must be positive. Example: AGEING_DAYS_HIGH "5", no
                // CALENDAR_ID and a stored null calendar (nPrjCalID 0) give message 86.
                if (isAutoSave)
                {
                    if ((nCalID == -1))
                    {
                        if (nPrjCalID <= 0)
                        {
                            isValidProject = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 86), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        }
                    }
                    else if (nCalID <= 0)
                    {
                        isValidProject = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 86), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                    }
                }
                else
                {
                    // Without new positive ageing values, stored ageing days still require a
                    // calendar, under the same two cases but with message 187. For example,
                    // sending CALENDAR_ID "0" for an order whose stored AGEING_DAYS_LOW is 3 sets
                    // nCalID to 0 and fails here.
                    if ((nAgeHigh > 0 || nAgeMed > 0 || nAgeLow > 0))
                    {
                        if ((nCalID == -1))
                        {
                            if (nPrjCalID <= 0)
                            {
                                isValidProject = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 187), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            }
                        }
                        else if (nCalID <= 0)
                        {
                            isValidProject = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 187), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        }
                    }
                }

                //Check Mail Geno key for Project Mail box
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_GENO_KEY"] != System.DBNull.Value &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_GENO_KEY"].ToString().Length > 0)
                {
                    // A supplied MAIL_GENO_KEY must exist in GENEALOGY, with message 275
                    // otherwise. nChgControl holds the parsed key only until the custom-property
                    // step overwrites it.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_GENO_KEY"].ToString(), out nChgControl);

                    oDsSchema = new DataSet();
                    CSQLManager.MakeParm(ref oDsSchema, "GENO_KEY", enums.DBManager.DataTypes.StringType, nChgControl.ToString(), enums.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsSchema) == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 275), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;                                
                    }
                }

                // A DBNull value is not null, so it passes the first test; its ToString is empty,
                // so the length test is what skips an absent folder id. The id must exist in
                // PERSONAL_FOLDER, or PersonalFolder message 29 is added.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PF_FOLDER_ID"] != null &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["PF_FOLDER_ID"].ToString().Length > 0)
                {

                    oDsSchema = new DataSet();
                    CSQLManager.MakeParm(ref oDsSchema, "FOLDER_ID", enums.DBManager.DataTypes.NumberType, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PF_FOLDER_ID"].ToString(), enums.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", oDsSchema) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PersonalFolder, 29), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;
                    }

                }

                // The incoming transmittal type code must be registered for this order: ORDER_ID
                // and TRANS_TYPE_CODE are both matched in ORDER_TRANSMITTAL_TYPES, with
                // XchangeTransmittals message 100 otherwise. The settings of that type are checked
                // separately near the end.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"] != null &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"].ToString().Length > 0)
                {

                    oDsSchema = new DataSet();
                    CSQLManager.MakeParm(ref oDsSchema, "ORDER_ID", enums.DBManager.DataTypes.NumberType, nOrdID.ToString(), enums.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsSchema, "TRANS_TYPE_CODE", enums.DBManager.DataTypes.StringType, oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"].ToString(), enums.DBManager.DBOperators.Equal);
                    if (oDBManager.GetRowCount("ORDER_TRANSMITTAL_TYPES", "ORDER_ID", oDsSchema) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.XchangeTransmittals, 100), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;
                    }

                }

                // A change of time-booking level is judged from the stored level in
                // TimeBookingLevel and the requested level in iUseRollupWBSWeightage; a
                // non-numeric request value parses to 0.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_BOOKING_LEVEL"].ToString().Length>0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_BOOKING_LEVEL"].ToString(), out iUseRollupWBSWeightage);                    
                    

                    // Moving to level 1 from a stored level other than BookOnTask is refused with
                    // message 170 when the first column of SQL 219 is positive.
                    if (TimeBookingLevel != (int)enums.TimerChargeOut.BookOnTask && iUseRollupWBSWeightage==1)
                    {
                        lsParams = new List<string>();
                        lsParams.Add(nOrdID.ToString());
                        strSQL = CSQLManager.GetSQL(Modules.Projects, 219, lsParams);
                        oDsLKs = new DataSet();
                        oDsLKs = oDBManager.GetData(strSQL, false);
                        if ((oDsLKs != null) && (oDsLKs.Tables.Count > 0) && (oDsLKs.Tables[0].Rows.Count > 0))
                        {
                            int.TryParse(oDsLKs.Tables[0].Rows[0][0].ToString(), out nOrdRecordCnt);

                            if (nOrdRecordCnt > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 170, lsMessageParams), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                                isValidProject = false;
                            }
                        }
                    }
                    else if (TimeBookingLevel != (int)enums.TimerChargeOut.BookonTaskInstance && iUseRollupWBSWeightage==0)
                    {
                        lsParams = new List<string>();
                        lsParams.Add(nOrdID.ToString());
                        strSQL = CSQLManager.GetSQL(Modules.Projects, 218, lsParams);
                        oDsLKs = new DataSet();
                        oDsLKs = oDBManager.GetData(strSQL, false);
                        if ((oDsLKs != null) && (oDsLKs.Tables.Count > 0) && (oDsLKs.Tables[0].Rows.Count > 0))
                        {
                            int.TryParse(oDsLKs.Tables[0].Rows[0][0].ToString(), out nOrdRecordCnt);

                            if (nOrdRecordCnt > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 171, lsMessageParams), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                                isValidProject = false;
                            }
                        }
                    }

                    // Evaluated separately from the pair above: moving to level 2 from a stored
                    // BookOnTask level runs the same SQL 218 test and gives message 171.
                    if (TimeBookingLevel == (int)enums.TimerChargeOut.BookOnTask && iUseRollupWBSWeightage == 2)
                    {

                        lsParams = new List<string>();
                        lsParams.Add(nOrdID.ToString());
                        strSQL = CSQLManager.GetSQL(Modules.Projects, 218, lsParams);
                        oDsLKs = new DataSet();
                        oDsLKs = oDBManager.GetData(strSQL, false);
                        if ((oDsLKs != null) && (oDsLKs.Tables.Count > 0) && (oDsLKs.Tables[0].Rows.Count > 0))
                        {
                            int.TryParse(oDsLKs.Tables[0].Rows[0][0].ToString(), out nOrdRecordCnt);

                            if (nOrdRecordCnt > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 171, lsMessageParams), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                                isValidProject = false;

                            }
                        }
                    }
                }

                // SKIP_CUSTOM_PROPERTY set to exactly "1" skips every custom-property check; a
                // missing column or any other value keeps them.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY") &&
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Length > 0 &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Equals("1"))
                    bReturnRefRecordCnt = true;
                else
                    bReturnRefRecordCnt = false;

                if (!bReturnRefRecordCnt)
                {
                    // When the request carries custom-property rows, those for this project go
                    // through the CCustomProperties save validation; when it carries none, the
                    // else branch checks the mandatory properties already defined for the project.
                    if ((oDsInput.Tables.Contains("ORDER_CUSTOM_PROPERTY")) && (oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0))
                    {
                        oCustomProps = new CCustomProperties(ref moBaton);

                        // oDsSOs is reused to hold the empty save schema with INPUT_MAIN and
                        // INPUT_PROPERTIES tables, which is filled below and handed to
                        // ValidateSaveCustomProperties.
                        oDsSOs = oCustomProps.GetSchemaSaveCustomProperties();

                        oDiv = null;
                        // Only rows whose OBJECT_TYPE is Projects and whose OBJECT_ID is this
                        // order are validated; properties for other objects in the same table are
                        // ignored, and if none match, no validation runs.
                        oDiv = oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + (int)enums.Objects.Projects + " AND OBJECT_ID = " + nOrdID);

                        if ((oDiv != null) && (oDiv.Length > 0))
                        {
                            // Reads the stored GENO_KEY from the order row loaded at the start.
                            // This must happen before the next line replaces oDsTmp, or the stored
                            // key would be lost.
                            int.TryParse(oDsTmp.Tables[0].Rows[0]["GENO_KEY"].ToString(), out nChgControl);

                            // From here on, oDsTmp holds copies of the selected property rows in
                            // its first table.
                            oDsTmp = new DataSet();
                            oDsTmp.Merge(oDiv);

                            oDR = null;
                            oDR = oDsSOs.Tables["INPUT_MAIN"].NewRow();
                            oDR["PROCESS_ID"] = 1;

                            // When the request moves the project to a different genealogy key,
                            // properties are validated against the new key as a CustomProperties
                            // object. Example: a stored GENO_KEY of 40 and a request GENO_KEY of
                            // 55 give OBJECT_ID 55; a request of 40, or no request key (nGenoKey
                            // -1), gives the order id with type Projects.
                            if (nGenoKey > 0 && nChgControl > 0 && nChgControl != nGenoKey)
                            {
                                oDR["OBJECT_ID"] = nGenoKey;
                                oDR["OBJECT_TYPE"] = (int)enums.Objects.CustomProperties;
                            }
                            else
                            {

                                oDR["OBJECT_ID"] = nOrdID;
                                oDR["OBJECT_TYPE"] = (int)enums.Objects.Projects;
                            }

                            oDsSOs.Tables["INPUT_MAIN"].Rows.Add(oDR);

                            // Adds one INPUT_PROPERTIES row per selected property, copying
                            // CHAR_FIELD, CHAR_VALUE and LOV_ID and using the same PROCESS_ID 1 as
                            // the INPUT_MAIN row.
                            for (int iXY = 0; iXY < oDsTmp.Tables[0].Rows.Count; iXY++)
                            {
                                oDR = null;
                                oDR = oDsSOs.Tables["INPUT_PROPERTIES"].NewRow();

                                oDR["PROCESS_ID"] = 1;
                                oDR["CHAR_FIELD"] = oDsTmp.Tables[0].Rows[iXY]["CHAR_FIELD"];
                                oDR["CHAR_VALUE"] = oDsTmp.Tables[0].Rows[iXY]["CHAR_VALUE"];
                                oDR["LOV_ID"] = oDsTmp.Tables[0].Rows[iXY]["LOV_ID"];

                                oDsSOs.Tables["INPUT_PROPERTIES"].Rows.Add(oDR);
                            }

                            // Marks all added rows as Unchanged before the DataSet is passed to
                            // validation.
                            oDsSOs.AcceptChanges();

                            // A result other than Successful clears isValidProject; no message is
                            // added here.
                            if (oCustomProps.ValidateSaveCustomProperties(ref oDsSOs) != enums.ReturnCode.Successful)
                                isValidProject = false;
                        }
                    }
                    else
                    {
                        // nStatus is reused to hold the order's GENO_KEY from ORDER_MASTER. It is
                        // reset to 0 first, and the check below runs only if the lookup puts a
                        // positive key into it.
                        nStatus = 0;

                        oDsTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTmp, "ORDER_ID", enums.DBManager.DataTypes.NumberType, nOrdID.ToString(), enums.DBManager.DBOperators.Equal);
                        oDBManager.GetFieldValue("ORDER_MASTER", "GENO_KEY", ref nStatus, oDsTmp);

                        // A new key in the request replaces the stored one, so the mandatory
                        // properties are judged for the genealogy the project is moving to.
                        if (nStatus > 0)
                        {
                            if (nGenoKey > 0)
                                nStatus = nGenoKey;

                            DataSet oDsLOD = new DataSet();
                            List<string> oSQLParams = new List<string>();
                            oSQLParams.Add(((int)enums.Objects.Projects).ToString());                            
                            oSQLParams.Add(nStatus.ToString());
                            // CustomProperties SQL 14, narrowed to FIELD_NAME and CHAR_NAME, lists
                            // property definitions for the Projects object type and that key. The
                            // mandatory check runs only when at least one definition exists, and a
                            // failure gives message 77.
                            strSQL = CSQLManager.GetSQL(Modules.CustomProperties, 14, oSQLParams);
                            strSQL = CSQLManager.FilterFields(strSQL, "FIELD_NAME,CHAR_NAME");
                            oDsLOD = oDBManager.GetData(strSQL, false);

                            if ((oDsLOD != null) && (oDsLOD.Tables.Count > 0) && (oDsLOD.Tables[0].Rows.Count > 0))
                            {
                                oCustomProps = new CCustomProperties(ref moBaton);
                                if (oCustomProps.CheckMandatoryCustomProperties(nOrdID, 0, enums.Objects.Projects, -1) != enums.ReturnCode.Successful)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CustomProperties, 77), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                                    isValidProject = false;
                                }
                            }
                        }
                    }
                }

                // Timesheet locking is checked only when ENABLE_TIMESHEET_LOCKING is exactly "1".
                // An interval type or value that is empty, or equal to Int32.MinValue printed as
                // text, counts as unset and gives message 422.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_TIMESHEET_LOCKING"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_TIMESHEET_LOCKING"].ToString() == "1")
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"] == null || oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString().Length == 0 ||
                    (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString() == Int32.MinValue.ToString()) ||
                    (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"] == null || oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"].ToString().Length == 0) ||
                    (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"].ToString() == Int32.MinValue.ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 422), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;
                    }


                    // A missing or non-numeric type or value parses to 0 and is checked as 0
                    // below.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString(), out nLocType);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"].ToString(), out nLocValue);

                    // The parsed type must be a defined LockingIntervelType member, or message 423
                    // is added; a DBNull type is not null, so it is checked too.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"] != null && !Enum.IsDefined(typeof(enums.Project.LockingIntervelType), nLocType))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 423), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                        isValidProject = false;
                    }

                    // A Week value must be a defined DaysOfWeek member, and a Month value must
                    // fall in 1 to 31, so 0 or 32 fail; either failure gives message 424. For Day,
                    // the request's LOCKING_INTERVAL_VALUE is overwritten with Int32.MinValue,
                    // which changes the caller's input row.
                    if (nLocType == (int)enums.Project.LockingIntervelType.Week)
                    {
                        if (!Enum.IsDefined(typeof(enums.Project.DaysOfWeek), nLocValue))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 424), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            isValidProject = false;
                        }
                    }
                    else if (nLocType == (int)enums.Project.LockingIntervelType.Month)
                    {
                        if (!(nLocValue >= 1 && nLocValue <= 31))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 424), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            isValidProject = false;
                        }
                    }
                    else if (nLocType == (int)enums.Project.LockingIntervelType.Day)
                    {
                        //nothing to Validate as UI is configured to accept day without option to enter number of days
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"] = Int32.MinValue;
                    }


                }

                // Validation done independent of LOCKING_INTERVAL_TYPE so not moved to if block above for ENABLE_TIMESHEET_LOCKING
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"].ToString().Length > 0)
                {
                    // The settings of the transmittal type come from SQL 333, which receives the
                    // quote-doubled code and the order id. The type must be in the Customer
                    // category (433), and REV_REQ_EXT_AGENCY_DOCS (432),
                    // USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE (435) and
                    // ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS (434) must not be 1.
                    chkFolderSQL = new DataSet();
                    lsParams = new List<string>();
                    // Quotes are doubled for the same reason as for ORDER_NO: the code is placed
                    // into SQL text.
                    lsParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_INCOMING_TRANS_TYPE_CODE"].ToString().Replace("'", "''"));
                    lsParams.Add(nOrdID.ToString());

                    chkFolderSQL = oDBManager.GetData(CSQLManager.GetSQL(Modules.Projects, 333, lsParams), false);

                    if ((chkFolderSQL != null) && (chkFolderSQL.Tables.Count > 0) && (chkFolderSQL.Tables[0].Rows.Count > 0))
                    {
                        // nLocType and nLocValue are reused for the last two columns after the
                        // locking checks are done with them. A value that does not parse becomes
                        // 0, so an empty flag counts as not set.
                        int.TryParse(chkFolderSQL.Tables[0].Rows[0]["REV_REQ_EXT_AGENCY_DOCS"].ToString(), out xvarOrderFlag);
                        int.TryParse(chkFolderSQL.Tables[0].Rows[0]["USE_COMMON_EMAIL_ID_FOR_TRANSMITTAL_RELEASE"].ToString(), out xvarOrderContractorFlag);
                        int.TryParse(chkFolderSQL.Tables[0].Rows[0]["ALLOW_TRANS_ACK_ONLY_TO_RECIPIENTS"].ToString(), out nLocType);
                        int.TryParse(chkFolderSQL.Tables[0].Rows[0]["TRANS_CATEGORY"].ToString(), out nLocValue);
                        if (nLocValue != (int)enums.Transmittal.TransmittalCategory.Customer)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 433), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            isValidProject = false;
                        }

                        if (xvarOrderFlag == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 432), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            isValidProject = false;
                        }
                        if (xvarOrderContractorFlag == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 435), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            isValidProject = false;
                        }
                        if (nLocType == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 434), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
                            isValidProject = false;
                        }

                    }
                }

                // Successful only when no check cleared the flag; otherwise eReturn keeps
                // FailedValidation and moBaton.Messages says why.
                if (isValidProject)
                    eReturn = enums.ReturnCode.Successful;

            }
            catch (Exception ex)
            {

                // Any exception, including one from int.Parse on a non-numeric
                // EMAIL_VERIFICATION_TYPE, is reported as FailedValidation with message 1 carrying
                // the exception text.
                eReturn = enums.ReturnCode.FailedValidation;
                lsMessageParams = new List<string>();
                lsMessageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Projects, 1, lsMessageParams), "", -1, -1, "", 1, null, enums.MessageType.Critical, null, enums.ReturnCode.FailedValidation);
            }
            finally
            {
                // Runs on every exit, including the early returns, so each Inbound diagnosis call
                // is matched by an Outbound one.
                oDiag.WrenchDiagnosis(enums.DiagnosisTrigger.Outbound);
                oDiag = null;
                oDsSOs = null;
                oDsTmp = null;
                oDsSchema = null;
                oDsLKs = null;
                oDR = null;
                oDsGetPrjDates = null;
                oSec = null;
                oDBManager = null;
                oCustomProps = null;
                lsParams = null;
                lsMessageParams = null;


            }

            // Reached after the try block or the catch block; the early returns inside the try
            // block skip this line but still pass through finally.
            return eReturn;

        }

    }

}
