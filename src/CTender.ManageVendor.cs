/*
 * Applies and checks batches of tender edits. ManageVendor copies vendors into a tender or runs a
 * fixed series of stored queries per vendor to update cost. ValidateManageTenderManagementTeam
 * checks a batch of management-team changes before they are applied. Both methods read the tender
 * header from the first list element, report problems by adding a message to moBaton.Messages and
 * returning Failure, and turn any exception into a message instead of rethrowing it. ManageVendor
 * builds all its statements and audit entries first and runs them in a single ExecuteSQL call. It
 * logs the audit entries only after that call returns Good.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Tender;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Returns Good only when at least one statement was built and ExecuteSQL returned Good. A
        /// COPY_VENDORS batch in which every origin already exists on the tender builds no
        /// statements, so it returns Failure even though nothing was attempted.
        /// </summary>
        public CEnumerator.ReturnCode ManageVendor(List<TenderVendor> tenderVendor)
        {
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Failure;
            var loDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager loDB = null;
            List<string> loParameters = null;
            List<String> laSQL = null;
            CTools loTools = null;
            DataSet loDS = null;
            List<string> laParameter = null;
            int lnNewId = -1;
            DataSet loActionDS = null;
            List<LogDetails> laLog = new List<LogDetails>();
            int idTENDER_ID = -1;
            int lnRevNo = -1;
            List<SQL> pasSQL = null;
            DataSet loData = null;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                loDB = new CDBManager(ref this.moBaton);
                loTools = new CTools(ref this.moBaton);
                if (tenderVendor == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2), "", -1, -1, "", 1);
                    return CEnumerator.ReturnCode.Failure;
                }
                // A Failure from ValidateManageVendor stops the method before any lookup or SQL is
                // built; the finally block still writes the exit diagnostic.
                if (ValidateManageVendor(tenderVendor) == CEnumerator.ReturnCode.Failure)
                {
                    return CEnumerator.ReturnCode.Failure;
                }
                // Only the first element's OPERATION_ID chooses the header lookup, and the tender
                // id and revision it finds are used for every row's audit entry. If that operation
                // is neither COPY_VENDORS nor UPDATE_VENDOR_COST, both values stay -1. For
                // COPY_VENDORS a null TENDER_ID makes .Value throw, which the catch turns into
                // message 1.
                if (tenderVendor[0].OPERATION_ID == (int)CEnumerator.Tender.Operation.COPY_VENDORS)
                {
                    idTENDER_ID = tenderVendor[0].TENDER_ID.Value;
                    laParameter = new List<string>();
                    laParameter.Add(idTENDER_ID.ToString());
                    pasSQL = new List<SQL>();
                    pasSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, (int)CEnumerator.Tender.Query.GET_TENDER), Parameter = laParameter });
                    loData = new DataSet();
                    loData = loDB.GetData(pasSQL);
                    if (loData != null && loData.Tables.Count > 0 && loData.Tables[0].Rows.Count > 0)
                    {
                        // Int32.TryParse sets lnRevNo to 0 when the column is DBNull or not
                        // numeric. It stays -1 only when no tender row came back.
                        Int32.TryParse(loData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out lnRevNo);
                    }
                }
                else if(tenderVendor[0].OPERATION_ID == (int)CEnumerator.Tender.Operation.UPDATE_VENDOR_COST)
                {
                    laParameter = new List<string>();
                    laParameter.Add(tenderVendor[0].TENDER_VENDOR_ID.ToString());
                    pasSQL = new List<SQL>();
                    pasSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, (int)CEnumerator.Tender.Query.GET_VENDOR), Parameter = laParameter });
                    loData = new DataSet();
                    loData = loDB.GetData(pasSQL);
                    if (loData != null && loData.Tables.Count > 0 && loData.Tables[0].Rows.Count > 0)
                    {
                        // In the cost-update path the tender id comes from the stored vendor
                        // record, not from the input TENDER_ID.
                        Int32.TryParse(loData.Tables[0].Rows[0]["TENDER_ID"].ToString(), out idTENDER_ID);
                        Int32.TryParse(loData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out lnRevNo);
                    }

                }
                laSQL = new List<string>();
                if (tenderVendor != null && tenderVendor.Count > 0)
                {
                    // Rows are handled in list order, and each row appends its statements to laSQL
                    // in that order, so the batch runs in input order. Rows with any other
                    // OPERATION_ID add nothing.
                    for (int i = 0; i < tenderVendor.Count; i++)
                    {
                        if (tenderVendor[i].OPERATION_ID == (int)CEnumerator.Tender.Operation.UPDATE_VENDOR_COST)
                        {
                            laParameter = new List<string>();
                            // One parameter list holding the vendor id feeds all ten queries for
                            // this row. A row with OPERATION_ID UPDATE_VENDOR_COST but a null
                            // TENDER_VENDOR_ID throws here.
                            laParameter.Add(tenderVendor[i].TENDER_VENDOR_ID.Value.ToString());
                            laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 2024, laParameter));
                            laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 2025, laParameter));
                            laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 2026, laParameter));
                            laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 2027, laParameter));
                            laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 2028, laParameter));
                            laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 2029, laParameter));
                            laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 2030, laParameter));
                            laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 2031, laParameter));
                            laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 2032, laParameter));


                            laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, 2011, laParameter));

                            // The where-text is built from this row's own TENDER_ID, while the
                            // tender id and revision arguments come from the header lookup on the
                            // first row. A null TENDER_ID renders as an empty string in the text.
                            loTools.AuditChange(laLog, CEnumerator.Objects.TenderVendor, idTENDER_ID, lnRevNo, (int)CEnumerator.Tender.Operation.UPDATE_VENDOR_COST, (CEnumerator.Objects)(-1), -1, 2, "TENDER_VENDORS", "", "TENDER_ID = " + tenderVendor[i].TENDER_ID.ToString() + " AND TENDER_VENDOR_ID = " + tenderVendor[i].TENDER_VENDOR_ID.Value.ToString());

                        }
                        else if (tenderVendor[i].OPERATION_ID == (int)CEnumerator.Tender.Operation.COPY_VENDORS)
                        {
                            loActionDS = new DataSet();
                            // The existence check matches on this row's TENDER_ID and ORIGIN_ID
                            // against the database as it stands before the batch runs. Two input
                            // rows with the same origin both pass the check and both produce an
                            // insert.
                            CSQLManager.MakeParm(ref loActionDS, "TENDER_ID", CEnumerator.DBManager.DataTypes.lng, tenderVendor[i].TENDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref loActionDS, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.lng, tenderVendor[i].ORIGIN_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            if (loDB.GetRowCount("TENDER_VENDORS", "TENDER_ID", loActionDS) <= 0)
                            {
                                // A new TENDER_VENDOR_ID is requested only for rows that will be
                                // inserted, before any statement has executed.
                                lnNewId = GetNextId(CEnumerator.Tender.Identifiers.TENDER_VENDOR_ID);
                                loDS = new DataSet();
                                CSQLManager.MakeParm(ref loDS, "TENDER_VENDOR_ID", CEnumerator.DBManager.DataTypes.lng, lnNewId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                // The inserted row takes the tender id read from the header
                                // lookup, which can differ from the TENDER_ID the existence check
                                // used if the input rows disagree.
                                CSQLManager.MakeParm(ref loDS, "TENDER_ID", CEnumerator.DBManager.DataTypes.lng, idTENDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref loDS, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.lng, tenderVendor[i].ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                // Copied vendors always start with VendorStatus.NotSelected.
                                CSQLManager.MakeParm(ref loDS, "VENDOR_STATUS", CEnumerator.DBManager.DataTypes.lng, ((int)CEnumerator.Tender.VendorStatus.NotSelected).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                laSQL.Add(CSQLManager.GetSQL("TENDER_VENDORS", loDS));
                                // The parameter DataSet used for the insert is also handed to
                                // AuditChange along with a textual key.
                                loTools.AuditChange(laLog, CEnumerator.Objects.TenderVendor, idTENDER_ID, lnRevNo, (int)CEnumerator.Tender.Operation.COPY_VENDORS, (CEnumerator.Objects)(-1), -1, 0, "TENDER_VENDORS", "", "TENDER_VENDOR_ID = " + lnNewId + " AND TENDER_ID = " + tenderVendor[i].TENDER_ID + " AND ORIGIN_ID = " + tenderVendor[i].ORIGIN_ID + " AND VENDOR_STATUS = " + ((int)CEnumerator.Tender.VendorStatus.NotSelected).ToString(), loDS);
                            }
                        }
                    }
                }
                // When laSQL is empty, the && short-circuit skips ExecuteSQL entirely and the
                // method returns Failure. When execution does not return Good, the collected audit
                // entries are dropped.
                if (laSQL.Count > 0 && (loDB.ExecuteSQL(laSQL) == CEnumerator.ReturnCode.Good))
                {
                    CUtility loUtility = new CUtility(ref this.moBaton);
                    loUtility.LogOperation(laLog);

                    lnReturnCode = CEnumerator.ReturnCode.Good;
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as a parameter to Tender message 1; the return
                // value stays Failure.
                loParameters = new List<string>();
                loParameters.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 1, loParameters), "", -1, -1, "", 1);
            }
            finally
            {
                // Runs on every exit, including the early returns above, so each Entry diagnostic
                // is paired with an Exit.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loDB = null;
                laSQL = null;
                loTools = null;
                loParameters = null;
            }
            return lnReturnCode;
        }
        /// <summary>
        /// Returns Good only after the null check, ValidateInputData, the authorization checks on
        /// added users and the status/category security check all pass. Each failure returns
        /// Failure at once, so later checks are skipped.
        /// </summary>
        public CEnumerator.ReturnCode ValidateManageTenderManagementTeam(List<TenderManagementTeam> tenderManagementTeam)
        {

            var loDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager loDB = null;
            CTools loTools = new CTools(ref this.moBaton);
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> loParameters = null;
            CUtility utility = null;
            int lnTenderStatus = -1;
            int lnTenderId = -1;
            int lnCategory = -1;
            List<string> laParams = null;
            List<SQL> pasSQL = null;
            DataSet loData = null;
            int lnOrderId = -1;
            bool bResult = true;
            string sResult = string.Empty;
            DataSet loAuthorization = null;
            List<string> laSQL = null;
            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                loDB = new CDBManager(ref this.moBaton);
                utility = new CUtility(ref this.moBaton);
                if (tenderManagementTeam == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 2), "", -1, -1, "", 1);
                    return lnReturnCode;
                }
                //Validates Input Data
                if (utility.ValidateInputData(tenderManagementTeam) == CEnumerator.ReturnCode.Failure)
                    return lnReturnCode;


                // The first element's TENDER_ID drives the lookup for the whole batch. A null
                // value throws here and is reported through the catch.
                lnTenderId = tenderManagementTeam[0].TENDER_ID.Value;
                laParams = new List<string>();
                laParams.Add(lnTenderId.ToString());
                pasSQL = new List<SQL>();
                pasSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.Tender, (int)CEnumerator.Tender.Query.GET_TENDER), Parameter = laParams });
                loData = new DataSet();
                loData = loDB.GetData(pasSQL);
                if (loData != null && loData.Tables.Count > 0 && loData.Tables[0].Rows.Count > 0)
                {
                    // TryParse writes 0 for unparsable or DBNull columns. All three values stay -1
                    // only when no tender row is returned.
                    Int32.TryParse(loData.Tables[0].Rows[0]["ORDER_ID"].ToString(), out lnOrderId);
                    Int32.TryParse(loData.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out lnTenderStatus);
                    Int32.TryParse(loData.Tables[0].Rows[0]["CATEGORY"].ToString(), out lnCategory);
                }
                if (tenderManagementTeam.Any(x => x.OPERATION_ID == (int)CEnumerator.Tender.Operation.ADD_TENDER_MANAGEMENT_TEAM))
                {
                    // Except yields the distinct added user ids that are not also deleted in the
                    // same batch, so adds of 5, 5 and 9 give {5, 9}, and adding and deleting the
                    // same user cancels out.
                    var oDiff = tenderManagementTeam.Where(x => x.OPERATION_ID == (int)CEnumerator.Tender.Operation.ADD_TENDER_MANAGEMENT_TEAM).Select(x => x.USER_ID).ToList().Except(tenderManagementTeam.Where(x => x.OPERATION_ID == (int)CEnumerator.Tender.Operation.DELETE_TENDER_MANAGEMENT_TEAM).Select(x => x.USER_ID).ToList());
                    if (oDiff.Count() > 0)
                    {
                        sResult = string.Empty;
                        // The ids are joined into one comma-separated string, such as "5,9", which
                        // is passed as a single query parameter.
                        sResult = string.Join(",", oDiff);
                    }
                    // When every added user is also deleted, sResult stays empty and no
                    // authorization query is run.
                    if (sResult.Length > 0)
                    {
                        loAuthorization = new DataSet();
                        laParams = new List<string>();
                        laParams.Add(sResult);
                        laParams.Add(lnOrderId.ToString());
                        laSQL = new List<string>();
                        // Both queries go to a single GetData call. Table 0 is read as the result
                        // of CHECK_AUTH_USER_ID and table 1 as the result of
                        // CHECK_AUTH_USER_ID_TENDER_TEAM, in the order they are added here.
                        laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, (int)CEnumerator.Tender.Query.CHECK_AUTH_USER_ID, laParams));
                        laParams = new List<string>();
                        laParams.Add(tenderManagementTeam[0].TENDER_ID.Value.ToString());
                        laParams.Add(sResult);
                        laSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Tender, (int)CEnumerator.Tender.Query.CHECK_AUTH_USER_ID_TENDER_TEAM, laParams));
                        loAuthorization = new DataSet();
                        loAuthorization = loDB.GetData(laSQL);
                        if (loAuthorization != null && loAuthorization.Tables.Count > 0 && loAuthorization.Tables[0].Rows.Count > 0)
                        {
                            // The authorised count is compared with the number of users left after
                            // the Except above. For example adds of 5 and 7 with a delete of 7
                            // check only "5", so a count of 1 is compared with 1.
                            if (!loAuthorization.Tables[0].Rows[0]["COUNT"].ToString().Equals(oDiff.Count().ToString()))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 27), "", -1, -1, "", 1);
                                return lnReturnCode;
                            }
                        }
                        // Any positive COUNT in the second result table rejects the batch with
                        // message 161. Convert.ToInt32 throws on a non-numeric value, which the
                        // catch reports.
                        if (loAuthorization != null && loAuthorization.Tables.Count > 0 && loAuthorization.Tables[1].Rows.Count > 0 && Convert.ToInt32(loAuthorization.Tables[1].Rows[0]["COUNT"].ToString()) > 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tender, 161), "", -1, -1, "", 1);
                            return lnReturnCode;
                        }
                    }
                }
                // Four security items are possible: Approved or not crossed with Supply or Work. A
                // category other than these two gets no security check and falls through to Good.
                if (lnTenderStatus == (int)CEnumerator.Tender.Status.Approved)
                {
                    if (lnCategory == (int)CEnumerator.Tender.TenderCategory.Supply)
                    {
                        // The security check receives bAvoidMessages false, and any result other
                        // than Allow returns Failure without adding a message in this method.
                        if (new CSecurity(ref this.moBaton).CheckSecurity(CEnumerator.Objects.Project, lnOrderId, CEnumerator.Project.Security.Management_Team, this.moBaton.msLoginName, bAvoidMessages: false) != CEnumerator.SecurityAccess.Allow)
                            return lnReturnCode;
                    }
                    else if (lnCategory == (int)CEnumerator.Tender.TenderCategory.Work)
                    {
                        if (new CSecurity(ref this.moBaton).CheckSecurity(CEnumerator.Objects.Project, lnOrderId, CEnumerator.Project.Security.Management_Team_Work, this.moBaton.msLoginName, bAvoidMessages: false) != CEnumerator.SecurityAccess.Allow)
                            return lnReturnCode;
                    }
                }
                else
                {
                    if (lnCategory == (int)CEnumerator.Tender.TenderCategory.Supply)
                    {
                        if (new CSecurity(ref this.moBaton).CheckSecurity(CEnumerator.Objects.Project, lnOrderId, CEnumerator.Project.Security.Management_Team_Necessary, this.moBaton.msLoginName, bAvoidMessages: false) != CEnumerator.SecurityAccess.Allow)
                            return lnReturnCode;
                    }
                    else if (lnCategory == (int)CEnumerator.Tender.TenderCategory.Work)
                    {
                        if (new CSecurity(ref this.moBaton).CheckSecurity(CEnumerator.Objects.Project, lnOrderId, CEnumerator.Project.Security.Management_Team_Necessary_Work, this.moBaton.msLoginName, bAvoidMessages: false) != CEnumerator.SecurityAccess.Allow)
                            return lnReturnCode;
                    }
                }

                // bResult is never changed after its declaration, so reaching this point always
                // sets Good.
                if (bResult == true)
                {
                    lnReturnCode = CEnumerator.ReturnCode.Good;
                }
            }
            catch (Exception ex)
            {
                loParameters = new List<string>();
                loParameters.Add(ex.Message);
                // Exceptions here are reported with Purchasing_BizLogic message 1, not the Tender
                // module message used by ManageVendor.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Purchasing_BizLogic, 1, loParameters), "", -1, -1, "", 1);
            }
            finally
            {
                // Runs on every exit, including the early returns above, so each Entry diagnostic
                // is paired with an Exit.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiagnostics = null;
                loParameters = null;
            }
            return lnReturnCode;
        }

    }
}
