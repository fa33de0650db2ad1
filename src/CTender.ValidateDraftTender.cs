/*
 * Checks a draft tender against the database and tender rules, and adds an error message to
 * moBaton.Messages for each rule it breaks. It returns CEnumerator.ReturnCode.Success only when
 * every check passes; otherwise it returns the Exception code it starts with. The checks run in a
 * fixed order. Null input, an unknown order and the category-specific rules for RFT and REOI stop
 * at the first failure. The later lookups of specialisations, locations, cost code, currency and
 * task only clear a shared flag, so one call can report several of those errors. A diagnostics
 * object marks the start and end of the method around every exit path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.Tender;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CTender
    {

        #region"Validate Draft Tender"
        /// <summary>
        /// Validate Draft Tender
        /// </summary>
        /// <param name="oDraftTender"></param>
        /// <returns>lnReturnCode</returns>
        public CEnumerator.ReturnCode ValidateDraftTender(Tender oDraftTender)
        {
            // This starting value is what every early return and the catch block hand back; only
            // the final bAllow check can replace it with Success.
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Exception;
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDB = null;

            List<string> oErrList = null;
            CUtility oUtility = new CUtility(ref this.moBaton);
            DataSetMapper oMapper = new DataSetMapper();
            DataSet oDS = null;
            int lnOrderStatus = -1;
            CTools oTools = null;
            // This becomes false when any lookup from the specialisation loop onward fails. Those
            // checks do not return early, so later checks still run and add their own messages.
            bool bAllow = true;
            try
            {
                // This is matched by the EndFunction call in the finally block, which runs even on
                // the early returns inside this try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginFunction);
                oDB = new CDBManager(ref this.moBaton);
                oTools = new CTools(ref moBaton);

                // The tenderDetails check must come first because nearly every later step
                // dereferences tenderDetails without testing it again.
                if (oDraftTender == null || oDraftTender.tenderDetails == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 2, subId: 1), "", type: CEnumerator.MessageType.Error, code: (int)CEnumerator.ReturnCode.Failed);
                    return lnReturnCode;
                }

                if (oDraftTender != null)
                {
                    // The order lookup is skipped when ORDER_ID is null. An order id that is
                    // present must exist in ORDER_MASTER, or the method stops here.
                    if (oDraftTender.tenderDetails.ORDER_ID != null)
                    {
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, oDraftTender.tenderDetails.ORDER_ID.Value.ToString(),
                            CEnumerator.DBManager.DBOperators.Equal);

                        if (oDB.GetRowCount("ORDER_MASTER", "ORDER_ID", oDS) <= 0)
                        {
                            // The message is taken from the projects module, not the tender
                            // module, unlike the other rejections in this method.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_PROJECTS, 11, subId: 1), "", type: CEnumerator.MessageType.Error,
                                code: (int)CEnumerator.ReturnCode.Failed);
                            return lnReturnCode;
                        }
                    }
                }
                bool bValid = false;

                if (oDraftTender != null)
                {
                    // A null CATEGORY skips every category rule. A category other than RFT or REOI
                    // also passes straight to the shared lookups below.
                    if (oDraftTender.tenderDetails.CATEGORY != null)
                    {

                        if (oDraftTender.tenderDetails.CATEGORY == (int)CEnumerator.Category.RFT)
                        {

                            // A tender reference number must be unique within the same order and
                            // category. An empty or null reference skips this check, so drafts
                            // without a number never clash.
                            if (!string.IsNullOrEmpty(oDraftTender.tenderDetails.TENDER_REF_NO))
                            {
                                oDS = new DataSet();

                                CSQLManager.MakeParm(ref oDS, "TENDER_REF_NO", CEnumerator.DBManager.DataTypes.Text, oDraftTender.tenderDetails.TENDER_REF_NO.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, oDraftTender.tenderDetails.ORDER_ID.Value.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDS, "CATEGORY", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Category.RFT).ToString(),
                                   CEnumerator.DBManager.DBOperators.Equal);

                                // Any existing TENDER_DTL row matching all three parameters means
                                // the reference is already taken for this order as an RFT.
                                if (oDB.GetRowCount("TENDER_DTL", "TENDER_ID", oDS) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 11, subId: 1), "", type: CEnumerator.MessageType.Error,
                                        code: (int)CEnumerator.ReturnCode.Failed);
                                    return lnReturnCode;
                                }
                            }

                            CSecurity oSecurity = new CSecurity(ref moBaton);

                            // The current login must hold the RFT-creator right on the project
                            // object for this order. On refusal this method adds no message of its
                            // own before returning.
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.Project, (int)oDraftTender.tenderDetails.ORDER_ID,
                                CEnumerator.Project.Security.TenderRFTCreator, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                            {
                                return lnReturnCode;
                            }

                            // The submission date is compared with the current date, which is read
                            // through oTools and converted to a DateTime. The test is strict, so a
                            // value equal to the converted current date passes and only an earlier
                            // one fails.
                            if (oDraftTender.tenderDetails.BID_SUBMISSION_DATE != null &&
                                    oDraftTender.tenderDetails.BID_SUBMISSION_DATE < Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.Database)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 12, subId: 1), "", type: CEnumerator.MessageType.Error,
                                    code: (int)CEnumerator.ReturnCode.Failed);
                                return lnReturnCode;
                            }


                            // This check only runs when both dates are set. Equal opening and
                            // submission dates pass; for example, opening on the 9th with
                            // submission on the 10th is rejected.
                            if (oDraftTender.tenderDetails.BID_OPENING_DATE != null &&
                                    oDraftTender.tenderDetails.BID_SUBMISSION_DATE != null &&
                                    oDraftTender.tenderDetails.BID_OPENING_DATE < oDraftTender.tenderDetails.BID_SUBMISSION_DATE)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 13, subId: 1), "", type: CEnumerator.MessageType.Error,
                                    code: (int)CEnumerator.ReturnCode.Failed);
                                return lnReturnCode;
                            }
                        }

                        // This is a separate if rather than an else, but CATEGORY holds one value,
                        // so at most one of the two category blocks runs.
                        if (oDraftTender.tenderDetails.CATEGORY == (int)CEnumerator.Category.REOI)
                        {

                            // This has the same uniqueness rule as the RFT block, restricted to
                            // REOI rows, and it reports with its own message number.
                            if (!string.IsNullOrEmpty(oDraftTender.tenderDetails.TENDER_REF_NO))
                            {
                                oDS = new DataSet();

                                CSQLManager.MakeParm(ref oDS, "TENDER_REF_NO", CEnumerator.DBManager.DataTypes.Text, oDraftTender.tenderDetails.TENDER_REF_NO.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, oDraftTender.tenderDetails.ORDER_ID.Value.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);
                                CSQLManager.MakeParm(ref oDS, "CATEGORY", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Category.REOI).ToString(),
                                   CEnumerator.DBManager.DBOperators.Equal);

                                if (oDB.GetRowCount("TENDER_DTL", "TENDER_ID", oDS) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 117, subId: 1), "", type: CEnumerator.MessageType.Error,
                                        code: (int)CEnumerator.ReturnCode.Failed);
                                        return lnReturnCode;
                                }
                            }

                            CSecurity oSecurity = new CSecurity(ref moBaton);

                            // The REOI path checks a different right, the pre-meeting creator, on
                            // the same project object and login.
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.Project, (int)oDraftTender.tenderDetails.ORDER_ID,
                                CEnumerator.Project.Security.TenderPreMeetingCreator, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                            {
                                return lnReturnCode;
                            }
                            // A fresh parameter set is built for each query, so parameters from
                            // the previous lookup do not carry over into this one.
                            oDS = new DataSet();

                            CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, oDraftTender.tenderDetails.ORDER_ID.Value.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);

                            CSQLManager.MakeParm(ref oDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName,
                                    CEnumerator.DBManager.DBOperators.Equal);

                            // The current login must appear at least once in ORDER_RESOURCES for
                            // this order, in addition to passing the security check above.
                            if (oDB.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 118, subId: 1), "", type: CEnumerator.MessageType.Error,
                                   code: (int)CEnumerator.ReturnCode.Failed);
                                return lnReturnCode;
                            }

                            oDS = new DataSet();

                            CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, oDraftTender.tenderDetails.ORDER_ID.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);

                            // lnOrderStatus starts at -1. If this call does not assign it, -1
                            // remains and the status test below passes.
                            oDB.GetFieldValue("ORDER_MASTER", "ORDER_STATUS", ref lnOrderStatus, oDS);

                            // Only a status of exactly 1 blocks an REOI draft; every other value,
                            // including the initial -1, continues.
                            if (lnOrderStatus == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 119, subId: 1), "", type: CEnumerator.MessageType.Error,
                                   code: (int)CEnumerator.ReturnCode.Failed);
                                return lnReturnCode;
                            }

                            // As with the RFT submission date, a start date equal to the converted
                            // current date passes and only an earlier one is rejected.
                            if (oDraftTender.tenderDetails.BID_START_DATE != null &&
                                    oDraftTender.tenderDetails.BID_START_DATE < Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Date, false, CEnumerator.Utilities.CustomDateFormat.Database)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 120, subId: 1), "", type: CEnumerator.MessageType.Error,
                                    code: (int)CEnumerator.ReturnCode.Failed);
                                return lnReturnCode;
                            }
                            if (oDraftTender.tenderDetails.BID_END_DATE != null)
                            {
                                // The rejection needs the start date to be strictly after the end
                                // date, so a start and end on the same value pass. If either date
                                // is missing, the check is skipped.
                                if (oDraftTender.tenderDetails.BID_START_DATE != null
                                    && oDraftTender.tenderDetails.BID_END_DATE != null &&
                                    oDraftTender.tenderDetails.BID_START_DATE > oDraftTender.tenderDetails.BID_END_DATE)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 121, subId: 1), "", type: CEnumerator.MessageType.Error,
                                        code: (int)CEnumerator.ReturnCode.Failed);
                                    return lnReturnCode;
                                }
                            }
                            // The invitation must expire no later than bidding starts; equal
                            // values pass. Skipped when the settings object is null.
                            if (oDraftTender.tenderSettings != null && oDraftTender.tenderSettings.INVITATION_EXPIRE_ON != null)
                            {
                                if (oDraftTender.tenderDetails.BID_START_DATE != null)
                                {
                                    if (oDraftTender.tenderSettings.INVITATION_EXPIRE_ON > oDraftTender.tenderDetails.BID_START_DATE)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 155, subId: 1), "", type: CEnumerator.MessageType.Error,
                                        code: (int)CEnumerator.ReturnCode.Failed);
                                        return lnReturnCode;
                                    }
                                }
                            }
                            // Both decrement values must be present for this test. The maximum
                            // must be strictly greater than the minimum: max 6 with min 5 passes,
                            // while max 5 with min 5 is rejected.
                            if (oDraftTender.tenderDetails.MAX_BID_DECREMENT != null)
                            {
                                if (oDraftTender.tenderDetails.MIN_BID_DECREMENT != null)
                                {
                                    if (oDraftTender.tenderDetails.MAX_BID_DECREMENT <= oDraftTender.tenderDetails.MIN_BID_DECREMENT)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 141, subId: 1), "", type: CEnumerator.MessageType.Error,
                                            code: (int)CEnumerator.ReturnCode.Failed);
                                        return lnReturnCode;
                                    }
                                }
                            }
                        }

                    }

                }
                // Entries with a null SPECIALISATION_ID are skipped. The loop stops at the first
                // id not found in SPECIALISATION_MASTER, so at most one message comes from this
                // list.
                if (oDraftTender.tenderSpecialisation !=null && oDraftTender.tenderSpecialisation.Count>0)
                {
                    for (int i = 0; i < oDraftTender.tenderSpecialisation.Count; i++)
                    {
                        if(oDraftTender.tenderSpecialisation[i].SPECIALISATION_ID != null)
                        {
                            oDS = new DataSet();

                            CSQLManager.MakeParm(ref oDS, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.Integer, oDraftTender.tenderSpecialisation[i].SPECIALISATION_ID.Value.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);

                            if (oDB.GetRowCount("SPECIALISATION_MASTER", "SPECIALISATION_ID", oDS) <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 15, subId: 1), "", type: CEnumerator.MessageType.Error,
                                    code: (int)CEnumerator.ReturnCode.Failed);
                                // Clearing the flag instead of returning lets the location, cost
                                // code, currency and task checks still run and add their messages.
                                bAllow = false;
                                break;
                            }
                        }
                    }
                }
                // This follows the same pattern as the specialisation loop: null ids are skipped,
                // and the first unknown LOCATION_ID ends the loop with one message.
                if (oDraftTender.tenderLocation != null && oDraftTender.tenderLocation.Count > 0)
                {
                    for (int i = 0; i < oDraftTender.tenderLocation.Count; i++)
                    {
                        if (oDraftTender.tenderLocation[i].LOCATION_ID != null)
                        {
                            oDS = new DataSet();

                            CSQLManager.MakeParm(ref oDS, "LOCATION_ID", CEnumerator.DBManager.DataTypes.Integer, oDraftTender.tenderLocation[i].LOCATION_ID.Value.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);

                            if (oDB.GetRowCount("LOCATION_MASTER", "LOCATION_ID", oDS) <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 16, subId: 1), "", type: CEnumerator.MessageType.Error,
                                    code: (int)CEnumerator.ReturnCode.Failed);
                                bAllow = false;
                                break;
                            }
                        }
                    }
                }
                // A request without tenderDetails was refused above, so it is never null here.
                if (oDraftTender.tenderDetails != null)
                {
                    // A cost code is optional. When it is given, it must exist in
                    // COST_CODE_MASTER, and a miss is recorded without stopping the method.
                    if (oDraftTender.tenderDetails.COST_CODE_ID != null)
                    {
                        oDS = new DataSet();

                        CSQLManager.MakeParm(ref oDS, "COST_CODE_ID", CEnumerator.DBManager.DataTypes.Integer, oDraftTender.tenderDetails.COST_CODE_ID.Value.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);

                        if (oDB.GetRowCount("COST_CODE_MASTER", "COST_CODE_ID", oDS) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 17, subId: 1), "", type: CEnumerator.MessageType.Error,
                                code: (int)CEnumerator.ReturnCode.Failed);
                            bAllow = false;
                        }
                    }
                }

                if (oDraftTender.tenderDetails != null)
                {
                    // A missing currency passes. An unknown CURRENCY_ID only clears bAllow, so its
                    // message can sit alongside others from this section.
                    if (oDraftTender.tenderDetails.CURRENCY_ID != null)
                    {
                        oDS = new DataSet();

                        CSQLManager.MakeParm(ref oDS, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.Integer, oDraftTender.tenderDetails.CURRENCY_ID.Value.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);

                        if (oDB.GetRowCount("CURRENCY_MASTER", "CURRENCY_ID", oDS) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 18, subId: 1), "", type: CEnumerator.MessageType.Error,
                                code: (int)CEnumerator.ReturnCode.Failed);
                            bAllow = false;
                        }
                    }
                }

                if (oDraftTender.tenderDetails != null)
                {
                    // A task is optional. When it is given, TASK_ID must match a row in
                    // WBS_DETAILS, and a miss is recorded in the same non-stopping way.
                    if (oDraftTender.tenderDetails.TASK_ID != null)
                    {
                        oDS = new DataSet();

                        CSQLManager.MakeParm(ref oDS, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer, oDraftTender.tenderDetails.TASK_ID.Value.ToString(),
                                    CEnumerator.DBManager.DBOperators.Equal);

                        if (oDB.GetRowCount("WBS_DETAILS", "TASK_ID", oDS) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 19, subId: 1), "", type: CEnumerator.MessageType.Error,
                                code: (int)CEnumerator.ReturnCode.Failed);
                            bAllow = false;
                        }
                    }
                }
                // Success is set only here, after every check has run. A single failed lookup
                // above leaves the return code at its Exception value.
                if (bAllow)
                {
                    lnReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                // The exception text is passed as a parameter to tender message 1. Because Success
                // is only assigned after the last check, any exception results in the Exception
                // return code.
                oErrList = new List<string>();
                oErrList.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WP_BP_TENDER, 1, oErrList, subId: 1), "", type: CEnumerator.MessageType.Error, code: (int)CEnumerator.ReturnCode.Failed);
            }
            finally
            {

                // This runs on every exit, including the early returns from the try block, so each
                // BeginFunction is paired with an EndFunction.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndFunction);
                oDiag = null;
                oDB = null;
                oErrList = null;
            }
            return lnReturnCode;
        }
        #endregion
    }
}
