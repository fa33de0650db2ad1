/*
 * Validates timesheet request DataSets before they are submitted, reviewed or rejected, as part of
 * the CTimeSheet class. Each outer validator (submit, review, reject) first requires at least two
 * input tables and then calls a data-level validator. It then rejects duplicate REQUEST_ID values
 * in the detail table and loads the matching stored timesheet rows with a query built from a
 * comma-joined id list. Finally it applies the checks for that operation. Failures are reported by
 * adding messages to the shared moBaton.Messages list and returning FAILURE. Exceptions raised
 * inside the try blocks become a message instead of propagating, and a ValidationEnd diagnostic is
 * written in finally on every exit path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        /// <summary>
        /// Validates a submit request: SUBMIT_DTL request ids must be unique and must match stored
        /// timesheet rows, and none of those rows may be Pending, Rejected or Withdrawn. Each row's
        /// order must also be chargeable by its user, and each row must belong to the caller,
        /// moBaton.iUserId. Returns SUCCESS only when every check passes; otherwise it returns
        /// FAILURE with one message added to moBaton.Messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateSubmitTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oDia = new CDiagnostics(ref this.moBaton);
            CTools oTls = new CTools(ref this.moBaton);
            CDBManager oDB;
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.FAILURE;
            DataSet oWebDS = new DataSet();

            bool bFlag = true;
            string sComplete_SQL = string.Empty;
            string sLicenseKey = string.Empty;
            string sSQLPs = string.Empty;
            string sTemp = string.Empty;
            string strCount = string.Empty;
            List<string> lstConditions = null;
            List<string> lstSQLCommands = null;
            string nCommaId = string.Empty;
            DataSet dsEmployeeTimesheets = null;
            string nCommaUserId = string.Empty;
            DataSet oReqDS = null;
            List<string> lstQry = null;
            string sQuery = string.Empty;

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ValidationStart_IsValidSubmitTimeRequest);
                oDB = new CDBManager(ref moBaton);
                // A null DataSet or fewer than two tables fails before any table is indexed by
                // name; the finally block still emits the ValidationEnd diagnostic for this early
                // return.
                if (oDsInput == null || oDsInput.Tables.Count < 2)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 2, null, 1));
                    return retVal;
                }

            

                // Column-level checks run before the database is queried, so a badly shaped input
                // never reaches the timesheet lookup; any messages come from that validator, so
                // none are added here.
                if (ValidateDataSubmitTimeRequest(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    retVal = CEnumerator.ReturnCode.FAILURE;
                    return retVal;
                }

                // Duplicates are found by comparing the count of all REQUEST_ID values with the
                // count of distinct ones; ids 5,7,5 give 3 versus 2 and fail. A DBNull REQUEST_ID
                // makes Field<Int32> throw, which is handled by the catch block.
                if (oDsInput.Tables["SUBMIT_DTL"].AsEnumerable().Select(x => x.Field<Int32>("REQUEST_ID")).ToList().Count != oDsInput.Tables["SUBMIT_DTL"].AsEnumerable().Select(x => x.Field<Int32>("REQUEST_ID")).Distinct().ToList().Count)
                {
                    lstConditions = new List<string>();
                    lstConditions.Add(string.Empty);
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 33, lstConditions, 1));
                    bFlag = false;
                    // The return happens before bFlag is read, so the method returns the initial
                    // FAILURE value.
                    return retVal;
                }

                nCommaId = string.Empty;
                // Produces a list such as "5,7,9", which is passed as the single condition for the
                // GET_EMP_DETAILS_TO_SUBMIT query template.
                nCommaId = string.Join(",", oDsInput.Tables["SUBMIT_DTL"].AsEnumerable().Select(x => x.Field<Int32>("REQUEST_ID")).ToList());

                // An empty SUBMIT_DTL table gives an empty string, so no query runs,
                // dsEmployeeTimesheets stays null and the else branch below reports
                // NO_DATA_SELECTED.
                if (nCommaId.Length > 0)
                {
                    lstConditions = new List<string>();
                    dsEmployeeTimesheets = new DataSet();
                    lstConditions.Add(nCommaId);
                    sComplete_SQL = CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, (int)(CEnumerator.Events.GET_EMP_DETAILS_TO_SUBMIT), lstConditions);
                    dsEmployeeTimesheets = oDB.GetData(sComplete_SQL);
                }
                


                if (dsEmployeeTimesheets != null && dsEmployeeTimesheets.Tables.Count > 0 && dsEmployeeTimesheets.Tables[0].Rows.Count > 0)
                {
                    // The distinct owners of the found timesheets, for example "12,15", drive a
                    // second query that lists the orders each of those users may charge.
                    nCommaUserId = string.Join(",", dsEmployeeTimesheets.Tables[0].AsEnumerable().Select(x => x.Field<Int32>("USER_ID")).Distinct().ToList());
                    oReqDS = new DataSet();
                    lstConditions = new List<string>();
                    lstConditions.Add(nCommaUserId);
                    sComplete_SQL = CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Events.GET_ORDERS_TO_CHARGACCESS_BY_USER, lstConditions);
                    oReqDS = oDB.GetData(sComplete_SQL);

                    // If no chargeable-order rows come back for any of the users, no timesheet can
                    // pass the per-row order check, so the method fails at once with
                    // NOT_AUTHORISED_ORDERS_SUBMIT.
                    if (oReqDS == null || oReqDS.Tables.Count == 0 || (oReqDS.Tables.Count > 0 && oReqDS.Tables[0].Rows.Count == 0))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Messages.NOT_AUTHORISED_ORDERS_SUBMIT, null));
                        return retVal;
                    }

                    // One Pending, Rejected or Withdrawn row is enough to block the whole batch.
                    // Because this runs before the per-row loop, status errors are reported ahead
                    // of order and ownership errors.
                    if (dsEmployeeTimesheets.Tables[0].AsEnumerable().Where(x => x.Field<Int32>("STATUS") == (int)CEnumerator.TimeSheetStatus.Pending ||
                                                x.Field<Int32>("STATUS") == (int)CEnumerator.TimeSheetStatus.Rejected ||
                                                x.Field<Int32>("STATUS") == (int)CEnumerator.TimeSheetStatus.Withdrawn).ToList().Count > 0)
                    { 
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Messages.NOT_AUTHORISED_RECORDS_SUBMIT, null));
                        return retVal;
                    }

                    if ((oReqDS != null && oReqDS.Tables.Count > 0 && oReqDS.Tables[0].Rows.Count > 0))
                    {

                        var userList = dsEmployeeTimesheets.Tables[0].AsEnumerable().Select(x => x.Field<Int32>("USER_ID")).Distinct().ToList();

                        // The loop stops at the first failing row, so at most one message is added
                        // per call even when several rows would fail.
                        for (int i = 0; i < dsEmployeeTimesheets.Tables[0].Rows.Count; i++)
                        {
                            // DataTable.Select filters the access rows. A row passes if there is
                            // an exact USER_ID and ORDER_ID pair, or any row for that user with
                            // ORDER_ID <= 0, which this check treats as covering every order. For
                            // example, user 12 on order 40 passes with either (12,40) or (12,0)
                            // present.
                            if (oReqDS.Tables[0].Select("USER_ID=" + dsEmployeeTimesheets.Tables[0].Rows[i]["USER_ID"].ToString() + " AND ORDER_ID=" + dsEmployeeTimesheets.Tables[0].Rows[i]["ORDER_ID"].ToString() + "").Count() == 0
                                && oReqDS.Tables[0].Select("USER_ID=" + dsEmployeeTimesheets.Tables[0].Rows[i]["USER_ID"].ToString() + " AND ORDER_ID<=0").Count() == 0)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Messages.NOT_AUTHORISED_ORDERS_SUBMIT, null));
                                bFlag = false;
                                break;
                            }

                            // Ownership is compared as strings against moBaton.iUserId, so another
                            // user's timesheet fails even when its order check passed. A DBNull
                            // USER_ID turns into an empty string and also fails.
                            if (dsEmployeeTimesheets.Tables[0].Rows[i]["USER_ID"] == null ||
                                dsEmployeeTimesheets.Tables[0].Rows[i]["USER_ID"].ToString() != this.moBaton.iUserId.ToString())
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Messages.NOT_AUTHORISED_RECORDS_SUBMIT, null));
                                bFlag = false; break;
                            }
                            

                        }
                    }
                }
                else
                {
                    // Reached when the id list was empty or the lookup returned no rows for the
                    // given request ids.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Messages.NO_DATA_SELECTED, null));
                    bFlag = false;
                }

                // bFlag stays true only if no branch above cleared it; otherwise retVal keeps its
                // initial FAILURE.
                if (bFlag)
                    retVal = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                // The exception text becomes the message condition under the IsValid event code,
                // and retVal remains FAILURE.
                lstConditions = new List<string>();
                lstConditions.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Events.IsValid, lstConditions, 1));
            }
            finally
            {
                

                // The finally block runs on every exit, including the early returns, so each
                // ValidationStart trigger is paired with a ValidationEnd.
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ValidationEnd);
                
                oDia = null;
                oDB = null;
                lstConditions = null;
                lstSQLCommands = null;
                dsEmployeeTimesheets = null;
            }
            return retVal;
        }

        /// <summary>
        /// Column-level validation for a review request. PROCESS_ID is passed as both the not-null
        /// and the key column for INPUT_MAIN, and PROCESS_ID with REQUEST_ID for REVIEW_DTL.
        /// Messages are gathered in a local list and copied to the baton in finally.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataReviewTimeRequest(DataSet oDsInput)
        {
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            string sKeys = string.Empty;
            string sNotNullKeys = string.Empty;
            string sPrimaryKeys = string.Empty;
            List<CMessage> lstMessages = null;
            List<string> lstConditions = null;
            bool bMainRes = false;
            bool bDtlRes = false;

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ValidationStart_IsValidReviewTimeRequest);
                // Only one table is required here, while the caller has already required two
                // before calling this method.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 2, null, 1));
                    return retVal;
                }

                CTools oTls = new CTools(ref moBaton);

                lstMessages = new List<CMessage>();

                //Validating the main table columns... 
                sKeys = "INPUT_MAIN";
                sNotNullKeys = "PROCESS_ID";
                sPrimaryKeys = "PROCESS_ID";
                // Both tables are validated even when the first fails, so messages for each table
                // accumulate in lstMessages before the results are combined.
                bMainRes = oTls.ValidateInputDataTable(CEnumerator.Modules.TIMESHEET, ref lstMessages, ref oDsInput, sKeys, sNotNullKeys, sPrimaryKeys);

                //Validating the REVIEW_DTL table columns... 
                sKeys = "REVIEW_DTL";
                sNotNullKeys = "PROCESS_ID,REQUEST_ID";
                sPrimaryKeys = "PROCESS_ID,REQUEST_ID";
                bDtlRes = oTls.ValidateInputDataTable(CEnumerator.Modules.TIMESHEET, ref lstMessages, ref oDsInput, sKeys, sNotNullKeys, sPrimaryKeys);

                // SUCCESS needs both results to be true; for example, a valid main table with an
                // invalid REVIEW_DTL returns FAILURE, carrying only the detail messages.
                if (bMainRes)
                {
                    if (bDtlRes)
                    {
                        retVal = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
            }

            catch (Exception ex)
            {
                lstConditions = new List<string>();
                lstConditions.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Events.IsValid, lstConditions, 1));
            }
            finally
            {
                // Copying in finally means messages from a completed table check still reach the
                // baton when a later step threw an exception.
                if (lstMessages != null)
                {
                    if (lstMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(lstMessages);
                    }
                }

                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ValidationEnd);

                oDia = null;
                lstMessages = null;
                lstConditions = null;
            }

            return retVal;
        }

        /// <summary>
        /// Validates a review request. It checks the table count, runs the column checks, rejects
        /// duplicate REVIEW_DTL request ids, and confirms that the ids match at least one stored
        /// timesheet row. It reuses the submit lookup query, and it applies no status, order or
        /// ownership rule.
        /// </summary>
        private CEnumerator.ReturnCode ValidateReviewTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oDia = new CDiagnostics(ref this.moBaton);
            CTools oTls = new CTools(ref this.moBaton);
            CDBManager oDB;
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.FAILURE;
            DataSet oWebDS = new DataSet();

            bool bFlag = true;
            string sComplete_SQL = string.Empty;
            string sLicenseKey = string.Empty;
            string sSQLPs = string.Empty;
            string sTemp = string.Empty;
            string strCount = string.Empty;
            List<string> lstConditions = null;
            List<string> lstSQLCommands = null;
            string nCommaId = string.Empty;
            DataSet dsEmployeeTimesheets = null;
            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ValidationStart_IsValidReviewTimeRequest);
                oDB = new CDBManager(ref moBaton);
                if (oDsInput == null || oDsInput.Tables.Count < 2)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 2, null, 1));
                    return retVal;
                }



                // Column validation must pass before REVIEW_DTL is read by name below; its
                // messages are added by that method.
                if (ValidateDataReviewTimeRequest(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    retVal = CEnumerator.ReturnCode.FAILURE;
                    return retVal;
                }

                // Same count-versus-distinct duplicate test as for submit, applied to REVIEW_DTL;
                // a DBNull id throws and is caught.
                if (oDsInput.Tables["REVIEW_DTL"].AsEnumerable().Select(x => x.Field<Int32>("REQUEST_ID")).ToList().Count != oDsInput.Tables["REVIEW_DTL"].AsEnumerable().Select(x => x.Field<Int32>("REQUEST_ID")).Distinct().ToList().Count)
                {
                    lstConditions = new List<string>();
                    lstConditions.Add(string.Empty);
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 33, lstConditions, 1));
                    bFlag = false;
                    return retVal;
                }

                nCommaId = string.Empty;
                // Comma-joined REVIEW_DTL ids; an empty table leaves the string empty and skips
                // the query.
                nCommaId = string.Join(",", oDsInput.Tables["REVIEW_DTL"].AsEnumerable().Select(x => x.Field<Int32>("REQUEST_ID")).ToList());

                if (nCommaId.Length > 0)
                {
                    lstConditions = new List<string>();
                    dsEmployeeTimesheets = new DataSet();
                    lstConditions.Add(nCommaId);
                    // The same GET_EMP_DETAILS_TO_SUBMIT template serves review, so the lookup
                    // shape matches the submit path.
                    sComplete_SQL = CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, (int)(CEnumerator.Events.GET_EMP_DETAILS_TO_SUBMIT), lstConditions);
                    dsEmployeeTimesheets = oDB.GetData(sComplete_SQL);
                }



                // Success here depends only on the lookup returning at least one row, regardless
                // of the rows' status or owner.
                if (dsEmployeeTimesheets != null && dsEmployeeTimesheets.Tables.Count > 0 && dsEmployeeTimesheets.Tables[0].Rows.Count > 0)
                {
                    
                }
                else
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Messages.NO_DATA_SELECTED, null));
                    bFlag = false;
                }

                // bFlag is cleared only by the else branch above, so a non-empty lookup yields
                // SUCCESS.
                if (bFlag)
                    retVal = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                lstConditions = new List<string>();
                lstConditions.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Events.IsValid, lstConditions, 1));
            }
            finally
            {


                // Always emitted, pairing with the start trigger written at method entry.
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ValidationEnd);

                oDia = null;
                oDB = null;
                lstConditions = null;
                lstSQLCommands = null;
                dsEmployeeTimesheets = null;
            }
            return retVal;
        }

        /// <summary>
        /// Column-level validation for a reject request, mirroring the review version but checking
        /// REJECT_DTL as the detail table. It emits the ValidationStart_IsValidReviewTimeRequest
        /// trigger, so reject diagnostics appear under that start marker.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRejectTimeRequest(DataSet oDsInput)
        {
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            string sKeys = string.Empty;
            string sNotNullKeys = string.Empty;
            string sPrimaryKeys = string.Empty;
            List<CMessage> lstMessages = null;
            List<string> lstConditions = null;
            bool bMainRes = false;
            bool bDtlRes = false;

            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ValidationStart_IsValidReviewTimeRequest);
                // A null DataSet or one with no tables fails before ValidateInputDataTable is
                // called.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 2, null, 1));
                    return retVal;
                }

                CTools oTls = new CTools(ref moBaton);

                lstMessages = new List<CMessage>();

                //Validating the main table columns... 
                sKeys = "INPUT_MAIN";
                sNotNullKeys = "PROCESS_ID";
                sPrimaryKeys = "PROCESS_ID";
                bMainRes = oTls.ValidateInputDataTable(CEnumerator.Modules.TIMESHEET, ref lstMessages, ref oDsInput, sKeys, sNotNullKeys, sPrimaryKeys);

                //Validating the Reject_DTL table columns... 
                sKeys = "REJECT_DTL";
                sNotNullKeys = "PROCESS_ID,REQUEST_ID";
                sPrimaryKeys = "PROCESS_ID,REQUEST_ID";
                // Runs even if INPUT_MAIN failed, so the messages for both tables are reported
                // together.
                bDtlRes = oTls.ValidateInputDataTable(CEnumerator.Modules.TIMESHEET, ref lstMessages, ref oDsInput, sKeys, sNotNullKeys, sPrimaryKeys);

                if (bMainRes)
                {
                    if (bDtlRes)
                    {
                        retVal = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
            }

            catch (Exception ex)
            {
                lstConditions = new List<string>();
                lstConditions.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Events.IsValid, lstConditions, 1));
            }
            finally
            {
                // Messages collected from both table checks reach the baton even if an exception
                // stopped the try block part-way.
                if (lstMessages != null)
                {
                    if (lstMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(lstMessages);
                    }
                }

                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ValidationEnd);

                oDia = null;
                lstMessages = null;
                lstConditions = null;
            }

            return retVal;
        }

        /// <summary>
        /// Validates a reject request. Request ids must be unique and must match stored timesheet
        /// rows, and none of those rows may be Approved, Pending or Withdrawn. Unlike submit, no
        /// order-access or ownership check is made.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRejectTimeRequest(DataSet oDsInput)
        {
            CDiagnostics oDia = new CDiagnostics(ref this.moBaton);
            CTools oTls = new CTools(ref this.moBaton);
            CDBManager oDB;
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.FAILURE;
            DataSet moResultDS = new DataSet();
            DataSet oWebDS = new DataSet();

            bool bFlag = true;
            string sComplete_SQL = string.Empty;
            string sLicenseKey = string.Empty;
            string sSQLPs = string.Empty;
            string sTemp = string.Empty;
            string strCount = string.Empty;
            List<string> lstConditions = null;
            List<string> lstSQLCommands = null;
            string nCommaId = string.Empty;
            DataSet dsEmployeeTimesheets = null;
            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ValidationStart_IsValidReviewTimeRequest);
                oDB = new CDBManager(ref moBaton);
                if (oDsInput == null || oDsInput.Tables.Count < 2)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 2, null, 1));
                    return retVal;
                }



                // Column validation gates every later step; its failure messages come from
                // ValidateDataRejectTimeRequest itself.
                if (ValidateDataRejectTimeRequest(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    retVal = CEnumerator.ReturnCode.FAILURE;
                    return retVal;
                }

                // Count-versus-distinct duplicate check on REJECT_DTL; ids 3,3 give 2 versus 1 and
                // fail with message 33.
                if (oDsInput.Tables["REJECT_DTL"].AsEnumerable().Select(x => x.Field<Int32>("REQUEST_ID")).ToList().Count != oDsInput.Tables["REJECT_DTL"].AsEnumerable().Select(x => x.Field<Int32>("REQUEST_ID")).Distinct().ToList().Count)
                {
                    lstConditions = new List<string>();
                    lstConditions.Add(string.Empty);
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 33, lstConditions, 1));
                    bFlag = false;
                    return retVal;
                }

                nCommaId = string.Empty;
                // Comma-joined REJECT_DTL ids feed the same lookup query used for submit and
                // review.
                nCommaId = string.Join(",", oDsInput.Tables["REJECT_DTL"].AsEnumerable().Select(x => x.Field<Int32>("REQUEST_ID")).ToList());

                if (nCommaId.Length > 0)
                {
                    lstConditions = new List<string>();
                    dsEmployeeTimesheets = new DataSet();
                    lstConditions.Add(nCommaId);
                    sComplete_SQL = CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, (int)(CEnumerator.Events.GET_EMP_DETAILS_TO_SUBMIT), lstConditions);
                    dsEmployeeTimesheets = oDB.GetData(sComplete_SQL);
                }



                if (dsEmployeeTimesheets != null && dsEmployeeTimesheets.Tables.Count > 0 && dsEmployeeTimesheets.Tables[0].Rows.Count > 0)
                {

                    // One Approved, Pending or Withdrawn row fails the whole batch with
                    // NOT_AUTHORISED_RECORDS_REJECT; only rows in other statuses let the request
                    // continue.
                    if (dsEmployeeTimesheets.Tables[0].AsEnumerable().Where(x => x.Field<Int32>("STATUS") == (int)CEnumerator.TimeSheetStatus.Approved ||
                    x.Field<Int32>("STATUS") == (int)CEnumerator.TimeSheetStatus.Pending ||
                    x.Field<Int32>("STATUS") == (int)CEnumerator.TimeSheetStatus.Withdrawn).ToList().Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Messages.NOT_AUTHORISED_RECORDS_REJECT, null));
                        bFlag = false;
                        return retVal;
                    }

                   
                }
                else
                {
                    // An empty id list or an empty lookup result returns FAILURE here directly
                    // instead of falling through to the bFlag test.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Messages.NO_DATA_SELECTED, null));
                    bFlag = false;
                    return retVal;
                }

                // Reached only when rows exist and none has a blocked status, so bFlag is still
                // true and SUCCESS is returned.
                if (bFlag)
                    retVal = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                lstConditions = new List<string>();
                lstConditions.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CEnumerator.Events.IsValid, lstConditions, 1));
            }
            finally
            {


                // Emitted on every exit path, including the three early returns above.
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ValidationEnd);

                oDia = null;
                oDB = null;
                lstConditions = null;
                lstSQLCommands = null;
                dsEmployeeTimesheets = null;
            }
            return retVal;
        }
    }
}
