/*
 * Reconciles a request of beta-distributed payment terms with the instalments already stored under
 * each parent term, then applies the differences through CreatePaymentTerms, UpdatePaymentTerms
 * and RemovePaymentTerms. Terms are grouped by parent, and three queries per parent load the
 * parent row, its stored instalments and a date-format preference. Each term is matched to loaded
 * rows by date and sets an EDIT_STATUS code, unmatched dates add new rows, and untouched rows get
 * delete or clear codes by the parent's mode. One pass then turns each code into one call, and
 * optional bulk-operation rows record total, progress and final status.
 */
using Wrench_DataContract.Cost;
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Every term must have a paymentTermDetail with a parent ID and a plan or forecast finish
        /// date. A null paymentTerms list or a null detail throws inside the try, and the catch
        /// keeps only the exception text. A validation failure sets moBaton.Messages.ProcessStatus
        /// to -1 and returns before any database call. Per-row results are reported through
        /// moBaton.Messages under each row's PROCESS_ID, and the combined outcome goes only to the
        /// bulk-operation row.
        /// </summary>
        public ProcessResponse ManageCommitmentPaymentTermDistribution(PaymentTermsRequest oPaymentTerm)
        {
            // Created before the try so that the entry call at the top of the try and the exit
            // call in finally bracket every path through the method.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Stays null until validation passes, so the early returns open no database manager
            // and the finally block only clears the reference.
            CDBManager oDBManager = null;
            CTools oCTools = new CTools(ref moBaton);
            ProcessResponse oProcessResponse = new ProcessResponse();
            List<ProcessDetail> w_SkippedProcess = new List<ProcessDetail>();
            // -1 means no bulk logging. Only a positive BULK_OPERATION_ID from the request turns
            // on the three bulk-row writes, so a zero or negative ID acts like no ID at all.
            int iBULKOPERATIONId = -1;
            // Counts incoming terms, not parent groups or stored rows. It is the TOTAL_COUNT
            // written at the start and the number the failure count is compared against at the
            // end.
            int iTotal = -1;
            // Holds the parent of the group being processed. Every new row and every create call
            // takes it as PARENT_PAYMENT_TERM_ID, so it must be set before the term loop runs.
            int iParentPaymentTermId = -1;
            int iPaymentTermLevel = -1;
            int iPaymentDistribution = -1;
            int iPaymentDistributionMode = -1;
            // Running total of terms handled so far across all groups. It is written as
            // PROCESS_COUNT after each group, so it only ever grows.
            int iProcessCount = 0;
            int iCntFailed = -1;
            // Combined result for the bulk row: 1 when no entry failed, -1 when every term failed,
            // and -3 for a partial failure.
            int iProcessStatus = -1;

            List<string> strParamList;
            List<String> SQLList;
            DataSet dsData = null;
            DataRow[] foundRow;
            DataRow drTemp;
            // Parent description used as the prefix of every new row's PAYMENT_TERM_DESC in the
            // current group. It is reassigned for each group whose parent row loads.
            string strPaymentTermDesc = string.Empty;
            // Format string for dates in new descriptions. It is not cleared between groups, so a
            // group whose preference query returns no rows reuses the format of the previous
            // group, or the fallback format if none was set.
            string dateToDisplay = string.Empty;

            // Rebuilt from scratch before each apply call, so fields set for one row never carry
            // into the request for the next row.
            PaymentTerm oPaymentTermIndv = new PaymentTerm();
            List<PaymentTerm> IndvPaymentTerms = null;

            DataSet dsBatchLog = new DataSet();

            CUtility oUtility = new CUtility(ref moBaton);

            // Per-term flags used only in mode 1. bIsAdded records that the plan date matched an
            // existing row, and bInsert records that at least one of the term's dates found no
            // row.
            bool bInsert = false;
            bool bIsAdded = false;

            // Nullable so it can take a term's PROCESS_ID as it is. After a group's term loop it
            // holds the last term's ID, and the cleanup passes then step it up once for each row
            // they mark.
            int? iProcessIdSeed = -1;

            try
            {
                // The first step inside the try. It pairs with the exit call in finally, which
                // also runs after the early validation returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);

                // A null or empty request returns an empty response with status -1 before any
                // database work or bulk logging starts.
                if (oPaymentTerm == null || oPaymentTerm.paymentTerms.Count == 0)
                {
                    // This message comes from the Commitment module, while the later validation
                    // failures use Cost module messages.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Commitment,
                        (int)CEnumerator.MsgId.M_PAYMENT_TERM_DISTRIBUTION_INVALID_PARAM_FAIL));

                    // This is the only status recorded for the request. The bulk ID has not been
                    // read yet, so no bulk row is written for this rejection.
                    moBaton.Messages.ProcessStatus = -1;
                    return oProcessResponse;
                }

                // Created only after the basic null and empty checks, because the queries below
                // are the first step that needs the database.
                oDBManager = new CDBManager(ref moBaton);

                if (oPaymentTerm.paymentTerms.Count > 0)
                {
                    // Each term must carry at least a plan or a forecast finish date. One term
                    // without either rejects the whole request before anything is written.
                    if(oPaymentTerm.paymentTerms.Exists(x=>(!x.paymentTermDetail.CERT_PLAN_FINISH_DATE.HasValue && !x.paymentTermDetail.CERT_FORECAST_FINISH_DATE.HasValue)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost,
                            (int)CEnumerator.MsgId.M_CERT_PLAN_FINISH_DATE_NOT_FOUND));
                        moBaton.Messages.ProcessStatus = -1;
                        return oProcessResponse;
                    }

                    // The parent ID is both the grouping key and the only query parameter, so one
                    // term without it rejects the whole request before any group runs.
                    if (oPaymentTerm.paymentTerms.Exists(x => !x.paymentTermDetail.PARENT_PAYMENT_TERM_ID.HasValue))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost,
                            (int)CEnumerator.MsgId.M_PRIMARY_PAYMENT_TERM_MISSING_FAIL));
                        moBaton.Messages.ProcessStatus = -1;
                        return oProcessResponse;
                    }

                    // When the request has no BULK_OPERATION_ID, the -1 default stays and all bulk
                    // writes are skipped.
                    if (oPaymentTerm.BULK_OPERATION_ID.HasValue)
                        iBULKOPERATIONId = oPaymentTerm.BULK_OPERATION_ID.Value;

                    // Counted after every term has passed validation, so it equals the number of
                    // terms that will be grouped below.
                    iTotal = oPaymentTerm.paymentTerms.Count;

                    // The bulk-operation row is keyed by PROCESS_ID 1 and is updated three times:
                    // the total at the start, the progress after each parent group, and the status
                    // at the end.
                    if (iBULKOPERATIONId > 0)
                    {
                        dsBatchLog = new DataSet();
                        // GetSchemaBulkOperation supplies the DataSet whose INPUT_MAIN table takes
                        // the row. Only TOTAL_COUNT is set here, so PROCESS_COUNT and
                        // PROCESS_STATUS are left for the later writes.
                        dsBatchLog = oUtility.GetSchemaBulkOperation();

                        DataRow _NEWROW = dsBatchLog.Tables["INPUT_MAIN"].NewRow();
                        _NEWROW["PROCESS_ID"] = 1;
                        _NEWROW["BULK_OPERATION_ID"] = iBULKOPERATIONId;
                        // The total is the term count, which matches the unit PROCESS_COUNT
                        // advances by after each group.
                        _NEWROW["TOTAL_COUNT"] = iTotal;

                        dsBatchLog.Tables["INPUT_MAIN"].Rows.Add(_NEWROW);
                        oUtility.UpdateBulkOperation(dsBatchLog);
                    }

                    // Terms are handled in groups, one per distinct parent term. Each group loads
                    // and rewrites the distribution of one parent.
                    List<int?> ParentPaymentId = oPaymentTerm.paymentTerms.Select(x => x.paymentTermDetail.PARENT_PAYMENT_TERM_ID).Distinct().ToList();

                    // Each pass handles one distinct parent ID. Because every group is built from
                    // the request's own terms, each group holds at least one term.
                    for (int i = 0; i < ParentPaymentId.Count; i++)
                    {
                        // A term with no parent has already rejected the whole request above,
                        // before anything is written.
                        if (ParentPaymentId[i].HasValue)
                            int.TryParse(ParentPaymentId[i].ToString(), out iParentPaymentTermId);
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost,
                            (int)CEnumerator.MsgId.M_PRIMARY_PAYMENT_TERM_MISSING_FAIL));

                            moBaton.Messages.ProcessStatus = -1;
                            return oProcessResponse;
                        }

                        IndvPaymentTerms = new List<PaymentTerm>();
                        // Where keeps request order and compares the nullable parent with this
                        // group's ID, so only this parent's terms are taken. The order matters
                        // because the last term in this list seeds the cleanup IDs. Example: terms
                        // with parents 7, 9, 7 give group 7 with the first and third terms, then
                        // group 9 with the second.
                        IndvPaymentTerms = oPaymentTerm.paymentTerms.Where(x => x.paymentTermDetail.PARENT_PAYMENT_TERM_ID == iParentPaymentTermId).ToList();

                        strParamList = new List<string>();
                        // The same single parameter, the parent ID as text, is passed to all three
                        // queries, including the date-format preference query.
                        strParamList.Add(iParentPaymentTermId.ToString());

                        SQLList = new List<String>();
                        // The order of these three SQL strings sets the table indexes used below.
                        // Reordering them would break every Tables[0], Tables[1] and Tables[2]
                        // lookup.
                        SQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.SQLId.S_GET_PARENT_PAYMENT_TERM, strParamList));
                        SQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost, (int)CEnumerator.SQLId.S_GET_BETA_DISTRIBUTION_PAYMENT_TERM, strParamList));
                        SQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.System, (int)CEnumerator.SQLId.S_GET_DATE_FORMAT_PREFERENCE, strParamList));

                        dsData = new DataSet();
                        dsData = oDBManager.GetData(SQLList);
                        // GetData must return all three result sets, and the parent row must
                        // exist. Table 0 is the parent term, table 1 is its beta-distributed
                        // instalments, and table 2 is the date-format preference. If any of these
                        // is missing, the whole group is skipped silently, but it still counts
                        // towards the bulk-operation progress below.
                        if (dsData != null && dsData.Tables.Count > 2 && dsData.Tables[0].Rows.Count > 0)
                        {
                            // TryParse writes 0 when a column is empty or not numeric. An
                            // unreadable PAYMENT_DISTRIBUTION_MODE therefore leaves the default
                            // mode, and an unreadable PAYMENT_DISTRIBUTION selects the plan
                            // branch, which is 0.
                            int.TryParse(dsData.Tables[0].Rows[0]["PAYMENT_TERM_LEVEL"].ToString(), out iPaymentTermLevel);
                            int.TryParse(dsData.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION"].ToString(), out iPaymentDistribution);
                            // Mode 1 reconciles plan and forecast together. Any other mode falls
                            // through to PAYMENT_DISTRIBUTION, where 0 handles plans only and 1
                            // handles forecasts only. Any other pairing matches no branch, and no
                            // term or leftover row gets a code.
                            int.TryParse(dsData.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION_MODE"].ToString(), out iPaymentDistributionMode);
                            // Read once per group and used as the prefix of every description
                            // built for rows inserted under this parent.
                            strPaymentTermDesc = dsData.Tables[0].Rows[0]["PAYMENT_TERM_DESC"].ToString();

                            if (dsData.Tables[2].Rows.Count > 0)
                            {
                                // Only the first row of the preference result is read. A DBNull
                                // value becomes empty text here and then takes the fallback format
                                // below.
                                dateToDisplay = dsData.Tables[2].Rows[0]["CUSTOM_DATE_FORMAT_WITH_OUT_TIME"].ToString();
                            }

                            // An empty or blank preference falls back to a fixed day/month/year
                            // format for descriptions.
                            if(dateToDisplay.Trim().Length == 0)
                            {
                                dateToDisplay = "dd/MM/yyyy";
                            }

                            // Terms are applied to table 1 one after another, so a later term sees
                            // the EDIT_STATUS values, dates and inserted rows left by earlier
                            // terms. Two terms on the same date both match the same first row, and
                            // the later term's values overwrite the earlier ones.
                            for (int j = 0; j < IndvPaymentTerms.Count(); j++)
                            {
                                // Cleared so a term that takes no branch, such as a plan-only term
                                // under forecast distribution, cannot act on rows left by the
                                // previous term.
                                foundRow = null;

                                // None [This is the default scenario where all plan and forecast (if any) values are updated]
                                if (iPaymentDistributionMode == 1)
                                {
                                    // Both flags are cleared for each term, so one term's match
                                    // cannot turn the next term's forecast row into 8 or keep the
                                    // next term's plan out of its new row.
                                    bInsert = false;
                                    bIsAdded = false;

                                    // The row filter compares the column with the DateTime
                                    // rendered as text, so the match depends on that text
                                    // comparing equal under the DataTable's expression parsing.
                                    // Only the first matching row is updated. Any other rows with
                                    // the same date stay at 0 and fall into the cleanup pass.
                                    foundRow = IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.HasValue ? dsData.Tables[1].Select("CERT_PLAN_FINISH_DATE = '" + IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.Value.ToString() + "'") : null;
                                    // Select returns an empty array, not null, when nothing
                                    // matches, so the Length test is what detects a miss. The null
                                    // case comes only from the conditional above when the term has
                                    // no plan date.
                                    if (foundRow != null && foundRow.Length > 0)
                                    {
                                        // When no plan amount is given, the stored amount stays.
                                        // The row is still marked 3, so the apply step sends the
                                        // stored amount with the row's plan date.
                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_AMOUNT.HasValue)
                                        {
                                            foundRow[0]["CERT_PLAN_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_AMOUNT.Value;
                                        }
                                        // Status 3 makes the apply step send this row's plan date
                                        // and amount through UpdatePaymentTerms, with its actual
                                        // values when present.
                                        foundRow[0]["EDIT_STATUS"] = 3;//Edit
                                        // The row takes the term's PROCESS_ID, so the apply step
                                        // reports this row's outcome under the incoming term's ID.
                                        foundRow[0]["PROCESS_ID"] = IndvPaymentTerms[j].PROCESS_ID;

                                        // Actual amount and date are copied whenever the term
                                        // supplies them, in every branch, and are never cleared
                                        // when the term leaves them out.
                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                                        {
                                            foundRow[0]["CERT_ACTUAL_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.Value;
                                        }

                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                                        {
                                            foundRow[0]["CERT_ACTUAL_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.Value;
                                        }

                                        // Setting this here and in the forecast-column match below
                                        // is what lets the forecast half choose 8 over 4, and what
                                        // keeps the plan out of an inserted row.
                                        bIsAdded = true;
                                    }
                                    else if (IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.HasValue)
                                    {
                                        // If no row has this plan date in the plan column, the
                                        // same date is tried against the forecast column. A match
                                        // there moves the row's plan to this date, so an
                                        // instalment that so far had only a forecast gains a plan
                                        // on the same date.
                                        foundRow = dsData.Tables[1].Select("CERT_FORECAST_FINISH_DATE = '" + IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.Value.ToString() + "'");
                                        if (foundRow != null && foundRow.Length > 0)
                                        {
                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_AMOUNT.HasValue)
                                            {
                                                foundRow[0]["CERT_PLAN_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_AMOUNT.Value;
                                            }
                                            // Status 3 reads CERT_PLAN_FINISH_DATE without an
                                            // empty check, and a row found by its forecast date
                                            // may have no plan date. Writing the term's date here
                                            // gives that read a value.
                                            foundRow[0]["CERT_PLAN_FINISH_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.Value;
                                            foundRow[0]["EDIT_STATUS"] = 3;//Edit
                                            foundRow[0]["PROCESS_ID"] = IndvPaymentTerms[j].PROCESS_ID;

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                                            {
                                                foundRow[0]["CERT_ACTUAL_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.Value;
                                            }

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                                            {
                                                foundRow[0]["CERT_ACTUAL_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.Value;
                                            }

                                            // The plan now sits on a row that already had this
                                            // date as its forecast. The forecast half below can
                                            // find the same row again in the forecast column and
                                            // mark it 8.
                                            bIsAdded = true;
                                        }
                                        else
                                        {
                                            // bInsert is never reset between the plan and forecast
                                            // checks. If either date fails to match, a new row is
                                            // added carrying the term's values, except the plan
                                            // values when the plan was already applied to an
                                            // existing row.
                                            bInsert = true;
                                        }
                                    }

                                    // The forecast date is looked up in the plan column first, so
                                    // a forecast that falls on an existing plan date lands on the
                                    // same row.
                                    foundRow = IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.HasValue ? dsData.Tables[1].Select("CERT_PLAN_FINISH_DATE = '" + IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value.ToString() + "'") : null;
                                    // When plan and forecast dates are equal and the plan matched
                                    // through the plan column, this finds the same row and
                                    // replaces its 3 with 8. Example: a term planned and forecast
                                    // on 31/03, and a stored row planned on 31/03, end as one row
                                    // marked 8.
                                    if (foundRow != null && foundRow.Length > 0)
                                    {
                                        // When no forecast amount is given, the row keeps its
                                        // stored forecast amount. The forecast date below is still
                                        // written.
                                        if(IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_AMOUNT.HasValue){
                                            foundRow[0]["CERT_FORECAST_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_AMOUNT.Value;
                                        }
                                        // Written because the row was found by its plan date and
                                        // may hold a different forecast date or none. Status 4 and
                                        // status 8 both read this column.
                                        foundRow[0]["CERT_FORECAST_FINISH_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value;
                                        // bIsAdded records that the plan half of this term was
                                        // applied. A row that also takes the forecast is then
                                        // marked 8, so the apply loop sends both plan and
                                        // forecast. Otherwise it is marked 4, forecast only.
                                        if (bIsAdded)
                                        {
                                            // If the plan and forecast matched different rows,
                                            // each row is marked separately. The plan row keeps 3,
                                            // and this row gets 8 even though its plan was not
                                            // touched by this term.
                                            foundRow[0]["EDIT_STATUS"] = 8;//Plan and Forecast Update
                                        }
                                        else
                                        {
                                            foundRow[0]["EDIT_STATUS"] = 4;//Forecast Update
                                        }

                                        // If the plan half matched a different row, both rows now
                                        // carry this term's PROCESS_ID, and both outcomes are
                                        // reported under it.
                                        foundRow[0]["PROCESS_ID"] = IndvPaymentTerms[j].PROCESS_ID;

                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                                        {
                                            foundRow[0]["CERT_ACTUAL_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.Value;
                                        }

                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                                        {
                                            foundRow[0]["CERT_ACTUAL_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.Value;
                                        }
                                    }
                                    else if (IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.HasValue)
                                    {
                                        // Reached only when no row is planned on the forecast
                                        // date. No date is written on a match, because the row
                                        // already holds this forecast date.
                                        foundRow = dsData.Tables[1].Select("CERT_FORECAST_FINISH_DATE = '" + IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value.ToString() + "'");
                                        if (foundRow != null && foundRow.Length > 0)
                                        {
                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_AMOUNT.HasValue)
                                            {
                                                foundRow[0]["CERT_FORECAST_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_AMOUNT.Value;
                                            }

                                            if (bIsAdded)
                                            {
                                                // As in the plan-column branch, 8 here depends only
                                                // on the plan half having matched some row, not on
                                                // it being this row.
                                                foundRow[0]["EDIT_STATUS"] = 8;//Plan and Forecast Update
                                            }
                                            else
                                            {
                                                foundRow[0]["EDIT_STATUS"] = 4;//Forecast Update
                                            }

                                            foundRow[0]["PROCESS_ID"] = IndvPaymentTerms[j].PROCESS_ID;

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                                            {
                                                foundRow[0]["CERT_ACTUAL_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.Value;
                                            }

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                                            {
                                                foundRow[0]["CERT_ACTUAL_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.Value;
                                            }
                                        }
                                        else
                                        {
                                            // Either half alone sets bInsert. Example: a plan date
                                            // that matched row A and a forecast date that matched
                                            // nothing add a new row beside A, while A stays marked
                                            // 3.
                                            bInsert = true;
                                        }
                                    }

                                    // A row marked 9 is created in the apply loop with
                                    // IS_BETA_DISTRIBUTED 1 and PAYMENT_TERM_TYPE 1, and with
                                    // whichever dates and amounts are set on the row below.
                                    if (bInsert)
                                    {
                                        // NewRow gives a row with table 1's columns. Columns not
                                        // set below keep their defaults, so PAYMENT_TERM_ID stays
                                        // unset and the row reaches the apply step only through a
                                        // create status.
                                        drTemp = dsData.Tables[1].NewRow();

                                        // 9 is used instead of 2 or 1 because this row can hold
                                        // plan, forecast or both. The status-9 apply step copies
                                        // whichever of those columns hold values.
                                        drTemp["EDIT_STATUS"] = 9;//None - Insertion
                                        drTemp["PARENT_PAYMENT_TERM_ID"] = iParentPaymentTermId;

                                        // !bIsAdded keeps the plan off the new row when the plan
                                        // already went to an existing row, so the same plan is not
                                        // stored twice.
                                        if (!bIsAdded && IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.HasValue)
                                        {
                                            drTemp["CERT_PLAN_FINISH_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.Value;
                                        }
                                        if (!bIsAdded && IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_AMOUNT.HasValue)
                                        {
                                            drTemp["CERT_PLAN_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_AMOUNT.Value;
                                        }

                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.HasValue)
                                        {
                                            drTemp["CERT_FORECAST_FINISH_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value;
                                        }
                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_AMOUNT.HasValue)
                                        {
                                            drTemp["CERT_FORECAST_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_AMOUNT.Value;
                                        }

                                        // The description is the parent's description, a space,
                                        // and the plan date (the forecast date of a term without
                                        // one) in the display format. With the fallback format,
                                        // that reads as day/month/year after the parent description.
                                        drTemp["PAYMENT_TERM_DESC"] = strPaymentTermDesc + " " + (IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE ?? IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE).Value.ToString(dateToDisplay);
                                        // Inserted rows carry the term's PROCESS_ID, so a failed
                                        // create is reported against the term that caused it.
                                        drTemp["PROCESS_ID"] = IndvPaymentTerms[j].PROCESS_ID;

                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                                        {
                                            drTemp["CERT_ACTUAL_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.Value;
                                        }

                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                                        {
                                            drTemp["CERT_ACTUAL_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.Value;
                                        }

                                        // Once added, the row is in the table for the next term's
                                        // Select calls, and the apply loop below reaches it by
                                        // index.
                                        dsData.Tables[1].Rows.Add(drTemp);
                                    }
                                }
                                else if (iPaymentDistribution == 0 && IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.HasValue && IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_AMOUNT.HasValue)//Plan
                                {
                                    // Plan distribution: a term without a plan date or plan amount
                                    // takes no branch and changes nothing, though it still moves
                                    // the ID seed at the end of the loop.
                                    foundRow = dsData.Tables[1].Select("CERT_PLAN_FINISH_DATE = '" + IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.Value.ToString() + "'");
                                    if (foundRow != null && foundRow.Length > 0)
                                    {
                                        // Unlike the default mode, a term reaches here only with
                                        // a plan date and amount, and the amount is overwritten.
                                        foundRow[0]["CERT_PLAN_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_AMOUNT.Value;
                                        // The row's forecast, if any, is left as stored. Because
                                        // the row is no longer 0, the cleanup pass will not strip
                                        // it.
                                        foundRow[0]["EDIT_STATUS"] = 3;//Edit
                                        foundRow[0]["PROCESS_ID"] = IndvPaymentTerms[j].PROCESS_ID;

                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                                        {
                                            foundRow[0]["CERT_ACTUAL_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.Value;
                                        }

                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                                        {
                                            foundRow[0]["CERT_ACTUAL_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.Value;
                                        }
                                    }
                                    else
                                    {
                                        // As in mode 1, the plan date is tried next against the
                                        // forecast column. A match there gains this plan and keeps
                                        // its forecast, since its status is no longer 0 and
                                        // cleanup passes it by.
                                        foundRow = dsData.Tables[1].Select("CERT_FORECAST_FINISH_DATE = '" + IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.Value.ToString() + "'");
                                        if (foundRow != null && foundRow.Length > 0)
                                        {
                                            foundRow[0]["CERT_PLAN_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_AMOUNT.Value;
                                            // Written so the status-3 read of
                                            // CERT_PLAN_FINISH_DATE finds a value on a row that
                                            // may have had only a forecast.
                                            foundRow[0]["CERT_PLAN_FINISH_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.Value;
                                            foundRow[0]["EDIT_STATUS"] = 3;//Edit
                                            foundRow[0]["PROCESS_ID"] = IndvPaymentTerms[j].PROCESS_ID;

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                                            {
                                                foundRow[0]["CERT_ACTUAL_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.Value;
                                            }

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                                            {
                                                foundRow[0]["CERT_ACTUAL_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.Value;
                                            }
                                        }
                                        else
                                        {
                                            // A plan date that matches neither column gets a new
                                            // instalment that holds only the plan values.
                                            drTemp = dsData.Tables[1].NewRow();

                                            // Status 1 is a plan-only insert. The apply loop
                                            // creates it without any forecast values.
                                            drTemp["EDIT_STATUS"] = 1;//Edit - Insertion
                                            drTemp["PARENT_PAYMENT_TERM_ID"] = iParentPaymentTermId;

                                            drTemp["CERT_PLAN_FINISH_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.Value;
                                            drTemp["CERT_PLAN_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_AMOUNT.Value;
                                            // The description uses the plan date, which this
                                            // branch always has.
                                            drTemp["PAYMENT_TERM_DESC"] = strPaymentTermDesc + " " + IndvPaymentTerms[j].paymentTermDetail.CERT_PLAN_FINISH_DATE.Value.ToString(dateToDisplay);
                                            drTemp["PROCESS_ID"] = IndvPaymentTerms[j].PROCESS_ID;

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                                            {
                                                drTemp["CERT_ACTUAL_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.Value;
                                            }

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                                            {
                                                drTemp["CERT_ACTUAL_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.Value;
                                            }

                                            dsData.Tables[1].Rows.Add(drTemp);
                                        }
                                    }
                                }
                                else if (iPaymentDistribution == 1 && IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.HasValue && IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_AMOUNT.HasValue) //Forecast
                                {
                                    // Forecast distribution mirrors the plan branch: a term needs
                                    // a forecast date and amount, the plan column is searched
                                    // first, then the forecast column, and a forecast-only row
                                    // with status 2 is added when both miss.
                                    foundRow = dsData.Tables[1].Select("CERT_PLAN_FINISH_DATE = '" + IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value.ToString() + "'");
                                    if (foundRow != null && foundRow.Length > 0)
                                    {
                                        foundRow[0]["CERT_FORECAST_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_AMOUNT.Value;
                                        // Writing the forecast date onto a row found by its plan
                                        // date aligns that row's forecast with its plan.
                                        foundRow[0]["CERT_FORECAST_FINISH_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value;
                                        // Status 4 sends the forecast date and amount through
                                        // UpdatePaymentTerms. Both were written on this row just
                                        // above, so the unchecked reads in the apply step find
                                        // values.
                                        foundRow[0]["EDIT_STATUS"] = 4;//Edit
                                        foundRow[0]["PROCESS_ID"] = IndvPaymentTerms[j].PROCESS_ID;

                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                                        {
                                            foundRow[0]["CERT_ACTUAL_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.Value;
                                        }

                                        if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                                        {
                                            foundRow[0]["CERT_ACTUAL_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.Value;
                                        }

                                    }
                                    else
                                    {
                                        // Reached when no row is planned on the forecast date. Any
                                        // row that already holds this forecast date takes the new
                                        // amount.
                                        foundRow = dsData.Tables[1].Select("CERT_FORECAST_FINISH_DATE = '" + IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value.ToString() + "'");
                                        if (foundRow != null && foundRow.Length > 0)
                                        {
                                            foundRow[0]["CERT_FORECAST_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_AMOUNT.Value;
                                            // No date is written here because the row was found by
                                            // this very forecast date.
                                            foundRow[0]["EDIT_STATUS"] = 4;//Edit
                                            foundRow[0]["PROCESS_ID"] = IndvPaymentTerms[j].PROCESS_ID;

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                                            {
                                                foundRow[0]["CERT_ACTUAL_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.Value;
                                            }

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                                            {
                                                foundRow[0]["CERT_ACTUAL_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.Value;
                                            }
                                        }
                                        else
                                        {
                                            // A forecast date that matches neither column gets a
                                            // new instalment that holds only the forecast values.
                                            drTemp = dsData.Tables[1].NewRow();

                                            // 2 is the forecast-only create. The apply step builds
                                            // it with the forecast values and no plan fields.
                                            drTemp["EDIT_STATUS"] = 2;//Edit - Insertion
                                            drTemp["PARENT_PAYMENT_TERM_ID"] = iParentPaymentTermId;

                                            drTemp["CERT_FORECAST_FINISH_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value;
                                            drTemp["CERT_FORECAST_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_AMOUNT.Value;
                                            // A forecast-only row is described by its forecast
                                            // date, because it has no plan date.
                                            drTemp["PAYMENT_TERM_DESC"] = strPaymentTermDesc + " " + IndvPaymentTerms[j].paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value.ToString(dateToDisplay);
                                            drTemp["PROCESS_ID"] = IndvPaymentTerms[j].PROCESS_ID;

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                                            {
                                                drTemp["CERT_ACTUAL_AMOUNT"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_AMOUNT.Value;
                                            }

                                            if (IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                                            {
                                                drTemp["CERT_ACTUAL_DATE"] = IndvPaymentTerms[j].paymentTermDetail.CERT_ACTUAL_DATE.Value;
                                            }

                                            dsData.Tables[1].Rows.Add(drTemp);
                                        }
                                    }
                                }

                                // This keeps the PROCESS_ID of the last term in the group, so the
                                // cleanup pass below can number its rows after it. If a term's
                                // PROCESS_ID is null, the seed becomes null and so do all the IDs
                                // derived from it.
                                iProcessIdSeed = IndvPaymentTerms[j].PROCESS_ID;
                            }

                            // Cleanup runs once per group, after all of its terms, so only rows
                            // that no term touched are still 0. Doing it inside the term loop
                            // would remove rows that later terms had yet to match.
                            if (iPaymentDistributionMode == 1)
                            {
                                // EDIT_STATUS 0 is the value loaded rows carry until an incoming
                                // term matches them. Rows still at 0 here matched no incoming
                                // date, so in the default mode every one of them is marked for
                                // deletion.
                                foundRow = dsData.Tables[1].Select("EDIT_STATUS = 0");
                                // Inserted rows carry 9, 2 or 1 and matched rows 3, 4 or 8, so
                                // none of them can be picked up here.
                                if (foundRow != null && foundRow.Length > 0)
                                {
                                    for (int j = 0; j < foundRow.Length; j++)
                                    {
                                        foundRow[j]["EDIT_STATUS"] = 5;//Delete
                                        // Rows created by this cleanup have no incoming term to
                                        // take a PROCESS_ID from. They get consecutive IDs after
                                        // the last term's ID. For example, a last term with ID 12
                                        // and three leftover rows gives 13, 14 and 15.
                                        foundRow[j]["PROCESS_ID"] = (iProcessIdSeed + 1);
                                        iProcessIdSeed = (iProcessIdSeed + 1);
                                    }
                                }
                            }
                            else if (iPaymentDistribution == 0)//Plan
                            {
                                //Remove Forecast Values and Delete if no Plan Values
                                foundRow = dsData.Tables[1].Select("CERT_FORECAST_FINISH_DATE IS NULL AND EDIT_STATUS = 0");
                                // These untouched rows have no forecast, so once their plan is
                                // dropped nothing is left and the whole row is deleted.
                                if (foundRow != null && foundRow.Length > 0)
                                {
                                    for (int j = 0; j < foundRow.Length; j++)
                                    {
                                        foundRow[j]["EDIT_STATUS"] = 5;//Delete
                                        // Numbering continues from the seed across both passes.
                                        // Example: with a last term ID of 20, two rows deleted
                                        // here get 21 and 22, and one stripped row below gets 23.
                                        foundRow[j]["PROCESS_ID"] = (iProcessIdSeed + 1); ;
                                        iProcessIdSeed = (iProcessIdSeed + 1);
                                    }
                                }

                                //Remove Plan Values if Forecast Value exists
                                foundRow = dsData.Tables[1].Select("CERT_FORECAST_FINISH_DATE IS NOT NULL AND EDIT_STATUS = 0");
                                // The two selects split the untouched rows by whether a forecast
                                // date is null, so each leftover row falls into exactly one of
                                // them.
                                if (foundRow != null && foundRow.Length > 0)
                                {
                                    for (int j = 0; j < foundRow.Length; j++)
                                    {
                                        // The status-6 apply step sets DateTime.MinValue and 0
                                        // itself and reads only the actual columns from this row.
                                        foundRow[j]["CERT_PLAN_FINISH_DATE"] = DateTime.MinValue;
                                        foundRow[j]["CERT_PLAN_AMOUNT"] = 0;
                                        foundRow[j]["EDIT_STATUS"] = 6;//Remove Plan
                                        foundRow[j]["PROCESS_ID"] = (iProcessIdSeed + 1);
                                        iProcessIdSeed = (iProcessIdSeed + 1);
                                    }
                                }
                            }
                            else if (iPaymentDistribution == 1) //Forecast
                            {
                                //Delete if no Forecast Values
                                foundRow = dsData.Tables[1].Select("CERT_PLAN_FINISH_DATE IS NULL AND EDIT_STATUS = 0");
                                // In forecast distribution, untouched rows without a plan date
                                // hold only a forecast. They have nothing left once it is dropped,
                                // so they are deleted.
                                if (foundRow != null && foundRow.Length > 0)
                                {
                                    for (int j = 0; j < foundRow.Length; j++)
                                    {
                                        foundRow[j]["EDIT_STATUS"] = 5;//Delete
                                        foundRow[j]["PROCESS_ID"] = (iProcessIdSeed + 1);

                                        iProcessIdSeed = (iProcessIdSeed + 1);
                                    }
                                }

                                //Remove Forecast Values if Plan Value exists
                                foundRow = dsData.Tables[1].Select("CERT_PLAN_FINISH_DATE IS NOT NULL AND EDIT_STATUS = 0");
                                // Untouched rows that have a plan date keep it. Only their
                                // forecast is cleared, and they are marked 7.
                                if (foundRow != null && foundRow.Length > 0)
                                {
                                    for (int j = 0; j < foundRow.Length; j++)
                                    {
                                        // The status-7 apply step sends DateTime.MinValue and 0
                                        // for the forecast itself and reads only the actual
                                        // columns from this row.
                                        foundRow[j]["CERT_FORECAST_FINISH_DATE"] = DateTime.MinValue;
                                        foundRow[j]["CERT_FORECAST_AMOUNT"] = 0;
                                        foundRow[j]["EDIT_STATUS"] = 7;//Remove Forecast
                                        foundRow[j]["PROCESS_ID"] = (iProcessIdSeed + 1);
                                        iProcessIdSeed = (iProcessIdSeed + 1);
                                    }
                                }
                            }

                            // Every row of table 1 is applied, including rows a term touched only
                            // through its actual amount or date. Rows still at 0 match none of the
                            // branches below and are skipped. That happens only when neither mode
                            // branch above ran.
                            for (int j = 0; j < dsData.Tables[1].Rows.Count; j++)
                            {
                                // ProcessId and ProcessStatus are set before each call so the
                                // outcome is recorded against this row's ID. The status starts at
                                // 1 and is lowered to -1 only when the call returns -1.
                                moBaton.Messages.ProcessId = Convert.ToInt32(dsData.Tables[1].Rows[j]["PROCESS_ID"].ToString());
                                moBaton.Messages.ProcessStatus = 1;

                                // EDIT_STATUS is compared as text, so the values written above
                                // must stay plain integers.
                                if (dsData.Tables[1].Rows[j]["EDIT_STATUS"].ToString().Equals("9"))
                                {
                                    // The else-if chain means each row takes at most one action.
                                    // EDIT_STATUS is matched as an exact string, so an unknown
                                    // code takes no action.
                                    oPaymentTermIndv = new PaymentTerm();
                                    oPaymentTermIndv.paymentTermDetail = new PaymentTermDetail();
                                    // Inserted rows have no PAYMENT_TERM_ID, which is why statuses
                                    // 9, 2 and 1 go to CreatePaymentTerms. Statuses 8 to 3 update
                                    // or remove by PAYMENT_TERM_ID and need the ID loaded from the
                                    // database.
                                    oPaymentTermIndv.PROCESS_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PROCESS_ID"].ToString());
                                    oPaymentTermIndv.paymentTermDetail.PARENT_PAYMENT_TERM_ID = iParentPaymentTermId;
                                    // IS_BETA_DISTRIBUTED 1 and PAYMENT_TERM_TYPE 1 are set on
                                    // every create, for statuses 9, 2 and 1, and on none of the
                                    // updates.
                                    oPaymentTermIndv.paymentTermDetail.IS_BETA_DISTRIBUTED = 1;
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_DESC = dsData.Tables[1].Rows[j]["PAYMENT_TERM_DESC"].ToString();
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_TYPE = 1;
                                    // Empty text means DBNull, so optional columns are copied only
                                    // when they hold a value.
                                    if (dsData.Tables[1].Rows[j]["CERT_PLAN_AMOUNT"].ToString().Length > 0)
                                    {
                                        // The value goes to text and back through Convert. Both
                                        // directions use the current culture, so the text parses
                                        // back to the value that was stored.
                                        oPaymentTermIndv.paymentTermDetail.CERT_PLAN_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_PLAN_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_PLAN_FINISH_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_PLAN_FINISH_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_PLAN_FINISH_DATE"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_FORECAST_AMOUNT"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_FORECAST_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_FORECAST_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_FORECAST_FINISH_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_FORECAST_FINISH_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_FORECAST_FINISH_DATE"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString());
                                    }

                                    // The result is cast to int and only -1 counts as failure. Any
                                    // other value leaves this row's status at 1.
                                    if ((int)CreatePaymentTerms(oPaymentTermIndv) == -1)
                                    {
                                        moBaton.Messages.ProcessStatus = -1;
                                    }
                                }
                                else if (dsData.Tables[1].Rows[j]["EDIT_STATUS"].ToString().Equals("8"))
                                {
                                    oPaymentTermIndv = new PaymentTerm();
                                    oPaymentTermIndv.paymentTermDetail = new PaymentTermDetail();
                                    oPaymentTermIndv.PROCESS_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PROCESS_ID"].ToString());
                                    // Status 8 sends plan and forecast together, so one update
                                    // carries both halves of a term that matched a single row.
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PAYMENT_TERM_ID"].ToString());
                                    // Status 8 copies each plan and forecast column only when it
                                    // holds a value. A row without a plan is therefore sent with
                                    // its forecast and actuals alone.
                                    if (dsData.Tables[1].Rows[j]["CERT_PLAN_AMOUNT"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_PLAN_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_PLAN_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_PLAN_FINISH_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_PLAN_FINISH_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_PLAN_FINISH_DATE"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_FORECAST_FINISH_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_FORECAST_FINISH_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_FORECAST_FINISH_DATE"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_FORECAST_AMOUNT"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_FORECAST_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_FORECAST_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString());
                                    }

                                    if ((int)UpdatePaymentTerms(oPaymentTermIndv) == -1)
                                    {
                                        moBaton.Messages.ProcessStatus = -1;
                                    }
                                }
                                else if (dsData.Tables[1].Rows[j]["EDIT_STATUS"].ToString().Equals("7"))
                                {
                                    oPaymentTermIndv = new PaymentTerm();
                                    oPaymentTermIndv.paymentTermDetail = new PaymentTermDetail();
                                    oPaymentTermIndv.PROCESS_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PROCESS_ID"].ToString());
                                    // Status 7 sends the row ID, the reset forecast and any actual
                                    // values. The plan fields stay unset on the request object.
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PAYMENT_TERM_ID"].ToString());

                                    //Reset Forecast Date and Amount
                                    oPaymentTermIndv.paymentTermDetail.CERT_FORECAST_FINISH_DATE = DateTime.MinValue;
                                    oPaymentTermIndv.paymentTermDetail.CERT_FORECAST_AMOUNT = 0;

                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString());
                                    }

                                    if ((int)UpdatePaymentTerms(oPaymentTermIndv) == -1)
                                    {
                                        moBaton.Messages.ProcessStatus = -1;
                                    }
                                }
                                else if (dsData.Tables[1].Rows[j]["EDIT_STATUS"].ToString().Equals("6"))
                                {
                                    oPaymentTermIndv = new PaymentTerm();
                                    oPaymentTermIndv.paymentTermDetail = new PaymentTermDetail();
                                    oPaymentTermIndv.PROCESS_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PROCESS_ID"].ToString());
                                    // Status 6 sends the row ID, the reset plan and any actual
                                    // values. The forecast fields stay unset on the request
                                    // object.
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PAYMENT_TERM_ID"].ToString());

                                    //Reset Plan Date and Amount
                                    oPaymentTermIndv.paymentTermDetail.CERT_PLAN_FINISH_DATE = DateTime.MinValue;
                                    oPaymentTermIndv.paymentTermDetail.CERT_PLAN_AMOUNT = 0;

                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString());
                                    }

                                    if ((int)UpdatePaymentTerms(oPaymentTermIndv) == -1)
                                    {
                                        moBaton.Messages.ProcessStatus = -1;
                                    }
                                }
                                else if (dsData.Tables[1].Rows[j]["EDIT_STATUS"].ToString().Equals("5"))//Delete existing Values
                                {
                                    oPaymentTermIndv = new PaymentTerm();
                                    oPaymentTermIndv.paymentTermDetail = new PaymentTermDetail();
                                    oPaymentTermIndv.PROCESS_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PROCESS_ID"].ToString());
                                    // Removal sends only the stored PAYMENT_TERM_ID. The
                                    // PROCESS_ID is used for reporting, and no dates or amounts
                                    // are passed.
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PAYMENT_TERM_ID"].ToString());

                                    if ((int)RemovePaymentTerms(oPaymentTermIndv) == -1)
                                    {
                                        moBaton.Messages.ProcessStatus = -1;
                                    }
                                }
                                else if (dsData.Tables[1].Rows[j]["EDIT_STATUS"].ToString().Equals("4"))
                                {
                                    oPaymentTermIndv = new PaymentTerm();
                                    oPaymentTermIndv.paymentTermDetail = new PaymentTermDetail();
                                    oPaymentTermIndv.PROCESS_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PROCESS_ID"].ToString());
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PAYMENT_TERM_ID"].ToString());
                                    // Status 4 reads the forecast date and amount without an empty
                                    // check, so a row reaching here must hold both.
                                    oPaymentTermIndv.paymentTermDetail.CERT_FORECAST_FINISH_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_FORECAST_FINISH_DATE"].ToString());
                                    oPaymentTermIndv.paymentTermDetail.CERT_FORECAST_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_FORECAST_AMOUNT"].ToString());
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString());
                                    }

                                    // Only the forecast pair and the actual values are sent, so
                                    // the stored plan is not part of this update.
                                    if ((int)UpdatePaymentTerms(oPaymentTermIndv) == -1)
                                    {
                                        moBaton.Messages.ProcessStatus = -1;
                                    }
                                }
                                else if (dsData.Tables[1].Rows[j]["EDIT_STATUS"].ToString().Equals("3"))
                                {
                                    oPaymentTermIndv = new PaymentTerm();
                                    oPaymentTermIndv.paymentTermDetail = new PaymentTermDetail();
                                    oPaymentTermIndv.PROCESS_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PROCESS_ID"].ToString());
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PAYMENT_TERM_ID"].ToString());
                                    // Status 3 reads the plan date and amount without an empty
                                    // check, so a row reaching here must hold both.
                                    oPaymentTermIndv.paymentTermDetail.CERT_PLAN_FINISH_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_PLAN_FINISH_DATE"].ToString());
                                    oPaymentTermIndv.paymentTermDetail.CERT_PLAN_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_PLAN_AMOUNT"].ToString());
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString());
                                    }

                                    // Only the plan pair and the actual values are sent, so the
                                    // stored forecast is not part of this update.
                                    if ((int)UpdatePaymentTerms(oPaymentTermIndv) == -1)
                                    {
                                        moBaton.Messages.ProcessStatus = -1;
                                    }
                                }
                                else if (dsData.Tables[1].Rows[j]["EDIT_STATUS"].ToString().Equals("2"))
                                {
                                    oPaymentTermIndv = new PaymentTerm();
                                    oPaymentTermIndv.paymentTermDetail = new PaymentTermDetail();
                                    oPaymentTermIndv.PROCESS_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PROCESS_ID"].ToString());
                                    // The forecast pair below is read without an empty check. That
                                    // holds because a status-2 row is built only in the forecast
                                    // branch, which requires both values.
                                    oPaymentTermIndv.paymentTermDetail.PARENT_PAYMENT_TERM_ID = iParentPaymentTermId;
                                    oPaymentTermIndv.paymentTermDetail.IS_BETA_DISTRIBUTED = 1;
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_DESC = dsData.Tables[1].Rows[j]["PAYMENT_TERM_DESC"].ToString();
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_TYPE = 1;
                                    oPaymentTermIndv.paymentTermDetail.CERT_FORECAST_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_FORECAST_AMOUNT"].ToString());
                                    oPaymentTermIndv.paymentTermDetail.CERT_FORECAST_FINISH_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_FORECAST_FINISH_DATE"].ToString());
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString());
                                    }

                                    if ((int)CreatePaymentTerms(oPaymentTermIndv) == -1)
                                    {
                                        moBaton.Messages.ProcessStatus = -1;
                                    }
                                }
                                else if (dsData.Tables[1].Rows[j]["EDIT_STATUS"].ToString().Equals("1"))
                                {
                                    oPaymentTermIndv = new PaymentTerm();
                                    oPaymentTermIndv.paymentTermDetail = new PaymentTermDetail();
                                    oPaymentTermIndv.PROCESS_ID = Convert.ToInt32(dsData.Tables[1].Rows[j]["PROCESS_ID"].ToString());
                                    oPaymentTermIndv.paymentTermDetail.PARENT_PAYMENT_TERM_ID = iParentPaymentTermId;
                                    oPaymentTermIndv.paymentTermDetail.IS_BETA_DISTRIBUTED = 1;
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_DESC = dsData.Tables[1].Rows[j]["PAYMENT_TERM_DESC"].ToString();
                                    oPaymentTermIndv.paymentTermDetail.PAYMENT_TERM_TYPE = 1;
                                    // The plan pair is read without an empty check. That holds
                                    // because a status-1 row is built only in the plan branch,
                                    // which requires both values.
                                    oPaymentTermIndv.paymentTermDetail.CERT_PLAN_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_PLAN_AMOUNT"].ToString());
                                    oPaymentTermIndv.paymentTermDetail.CERT_PLAN_FINISH_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_PLAN_FINISH_DATE"].ToString());
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_AMOUNT = Convert.ToDecimal(dsData.Tables[1].Rows[j]["CERT_ACTUAL_AMOUNT"].ToString());
                                    }
                                    if (dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString().Length > 0)
                                    {
                                        oPaymentTermIndv.paymentTermDetail.CERT_ACTUAL_DATE = Convert.ToDateTime(dsData.Tables[1].Rows[j]["CERT_ACTUAL_DATE"].ToString());
                                    }

                                    if ((int)CreatePaymentTerms(oPaymentTermIndv) == -1)
                                    {
                                        moBaton.Messages.ProcessStatus = -1;
                                    }
                                }
                            }
                        }

                        // Progress is written once per parent group and advances by the number of
                        // terms in that group, so it ends at the total, which counts terms.
                        if (iBULKOPERATIONId > 0)
                        {
                            //Add process count
                            iProcessCount += IndvPaymentTerms.Count;

                            // Each progress write builds a fresh DataSet with one INPUT_MAIN row
                            // that sets only PROCESS_COUNT besides the keys. Example: groups of 3
                            // and 2 terms write 3 and then 5.
                            dsBatchLog = new DataSet();
                            dsBatchLog = oUtility.GetSchemaBulkOperation();

                            DataRow _NEWROW = dsBatchLog.Tables["INPUT_MAIN"].NewRow();
                            _NEWROW["PROCESS_ID"] = 1;
                            _NEWROW["BULK_OPERATION_ID"] = iBULKOPERATIONId;
                            _NEWROW["PROCESS_COUNT"] = iProcessCount;

                            dsBatchLog.Tables["INPUT_MAIN"].Rows.Add(_NEWROW);
                            oUtility.UpdateBulkOperation(dsBatchLog);
                        }
                    }
                }
                else
                {
                    moBaton.Messages.ProcessStatus = -1;
                }

                //Process Status
                iCntFailed = moBaton.Messages.ResponseProcessStatus.Where(x => x.Value == -1).Count();
                // The failures are the -1 values in ResponseProcessStatus, and they are compared
                // with iTotal, the number of incoming terms. Example: with 4 terms, 4 failures
                // give -1, 1 failure gives -3 and none gives 1. The test is exact equality, so a
                // count above iTotal also gives -3.
                if (iCntFailed > 0)
                {
                    if (iCntFailed == iTotal)
                    {
                        iProcessStatus = -1;
                    }
                    else
                    {
                        iProcessStatus = -3;
                    }
                }
                else
                {
                    // Also reached when groups were skipped because their data did not load, since
                    // those groups record no failure.
                    iProcessStatus = 1;
                }

                // The final status is written only on a normal finish. An exception skips this
                // step and leaves the bulk row without a status.
                if (iBULKOPERATIONId > 0)
                {
                    dsBatchLog = new DataSet();
                    dsBatchLog = oUtility.GetSchemaBulkOperation();

                    drTemp = dsBatchLog.Tables["INPUT_MAIN"].NewRow();
                    drTemp["PROCESS_ID"] = 1;
                    drTemp["BULK_OPERATION_ID"] = iBULKOPERATIONId;
                    // Only PROCESS_STATUS is set on this last write, so the total and the count
                    // written earlier are not resent.
                    drTemp["PROCESS_STATUS"] = iProcessStatus;

                    dsBatchLog.Tables["INPUT_MAIN"].Rows.Add(drTemp);
                    oUtility.UpdateBulkOperation(dsBatchLog);
                }
            }
            catch (Exception exc)
            {
                // Any exception ends the whole run, and only its message is kept. Rows applied
                // before the failure stay applied.
                moBaton.Messages.Add(exc.Message);
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early returns inside the
                // try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);

                // Clearing these references does not touch oProcessResponse or moBaton, which
                // outlive the call.
                oDiagnostics = null;
                oDBManager = null;
                IndvPaymentTerms = null;
                dsBatchLog = null;
                oUtility = null;
            }

            // The response object is returned unchanged on every path. Outcomes are reported
            // through moBaton.Messages.
            return oProcessResponse;
        }
    }
}
