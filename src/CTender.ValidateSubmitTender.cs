/*
 * Holds two CTender tender operations. ManageTenderBidEvaluators turns a batch of evaluator
 * additions and removals into SQL statements, runs them in one ExecuteSQL call and writes audit
 * entries only after that call succeeds. ValidateSubmitTender reads the tender's header row with
 * the same lookup query (TENDER query 15), checks the user's rights and then the required fields
 * for the tender's category, and posts error messages to moBaton.Messages. Both pass moBaton by
 * ref to every helper, bracket their work with entry and exit diagnostics, and turn any exception
 * into message 1 with a Failure result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract.Tender;

namespace PelvaNix
{
    public partial class CTender
    {

        /// <summary>
        /// Queues one statement per evaluator item: OPERATION_ID 50 gives a removal (audited as
        /// Delete) and 49 gives a creation (audited as Create), while any other id is skipped.
        /// Returns Failure on a null list, a failed validation, a failed batch or an exception, and
        /// otherwise Success.
        /// </summary>
        public CEnumerator.ReturnCode ManageTenderBidEvaluators(List<Wrench_DataContract.Tender.TenderBidEvaluators> tenderBidEvaluators)
        {
            // Starts as Failure so that every early return and the catch path report failure
            // without setting it again.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> sParameterList;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                CDBManager oDBMgr = new CDBManager(ref moBaton);
                List<string> oParamList;
                CTools oTool = new CTools(ref moBaton);
                DataSet oSubTenderDS;
                List<string> oParamList1;
                bool bRetVal = true;
                List<LogDetails> logDetails = new List<LogDetails>();
                // These -1 values remain only if the lookup returns no row; a parsed row
                // overwrites them.
                int iSubTenderId = -1;
                int iTendRevNo = -1;
                List<SQL> oSQLList;
                DataSet ds;

                if (tenderBidEvaluators == null)
                {
                    // A null list is reported with message 2 and stops before any database work.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2, null, 1), "", -1, -1,
                                         "", 1, null, CEnumerator.MessageType.Error, null,
                                         CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }
                // A validation failure also stops here, before any query is built.
                if (ValidateManageBidEvaluators(tenderBidEvaluators) == CEnumerator.ReturnCode.Failure)
                {
                    return eRetVal;
                }
                sParameterList = new List<string>();
                // Only the first item's TENDER_ID is used, both for the revision lookup and as the
                // tender in every audit entry below.
                iSubTenderId = tenderBidEvaluators[0].TENDER_ID.Value;
                oParamList1 = new List<string>();
                oParamList1.Add(iSubTenderId.ToString());
                oSQLList = new List<SQL>();
                // The query text comes from CSQLManager by module and number, with the tender id
                // as its single parameter.
                oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 15), Parameter = oParamList1 });
                ds = new DataSet();
                ds = oDBMgr.GetData(oSQLList);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // If INT_REV_NO is DBNull its text is empty, so TryParse fails and sets
                    // iTendRevNo to 0, not -1; that 0 is the revision recorded in the audit
                    // entries.
                    int.TryParse(ds.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iTendRevNo);
                }
                if (tenderBidEvaluators != null && tenderBidEvaluators.Count > 0)
                {
                    for (int i = 0; i < tenderBidEvaluators.Count; i++)
                    {
                        if (tenderBidEvaluators[i].OPERATION_ID == 50)
                        {
                            oParamList = new List<string>();
                            oParamList.Add(tenderBidEvaluators[i].TENDER_ID.Value.ToString());
                            oParamList.Add(tenderBidEvaluators[i].USER_ID.Value.ToString());
                            // The statement text is only collected here; nothing runs until the
                            // whole list is passed to ExecuteSQL.
                            sParameterList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 2034, oParamList));
                            // Audit details go into logDetails in memory and are written by
                            // LogOperation only after the batch succeeds, so a failed batch leaves
                            // no audit record.
                            oTool.AuditChange(logDetails, CEnumerator.Objects.TENDER, iSubTenderId, iTendRevNo, 50,
                            CEnumerator.Objects.NA, -1, (int)CEnumerator.AuditSubtype.Delete, "TENDER_BID_EVALUATORS", "", "TENDER_ID = " + tenderBidEvaluators[i].TENDER_ID + " AND USER_ID = " + tenderBidEvaluators[i].USER_ID, null, "", false);
                        }
                        else if (tenderBidEvaluators[i].OPERATION_ID == 49)
                        {
                            // A new parameter set is made for each item so that columns from an
                            // earlier item cannot carry into this statement.
                            oSubTenderDS = new DataSet();
                            CSQLManager.MakeParm(ref oSubTenderDS, "TENDER_ID", CEnumerator.DBManager.DataTypes.Numeric, tenderBidEvaluators[i].TENDER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oSubTenderDS, "USER_ID", CEnumerator.DBManager.DataTypes.Numeric, tenderBidEvaluators[i].USER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // CREATED_BY is the logged-in session user from moBaton, not a value
                            // taken from the item.
                            CSQLManager.MakeParm(ref oSubTenderDS, "CREATED_BY", CEnumerator.DBManager.DataTypes.Numeric, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // The timestamp is generated here at millisecond accuracy, so each
                            // created row is stamped when its statement is built.
                            CSQLManager.MakeParm(ref oSubTenderDS, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTool.GetDate(CEnumerator.TimeAccuracy.Millisecond, false), CEnumerator.DBManager.DBOperators.Equals);
                            // The table name plus the parameter set yields the creation statement
                            // for TENDER_BID_EVALUATORS.
                            sParameterList.Add(CSQLManager.GetSQL("TENDER_BID_EVALUATORS", oSubTenderDS));

                            oTool.AuditChange(logDetails, CEnumerator.Objects.TENDER, iSubTenderId, iTendRevNo, 49,
                            CEnumerator.Objects.NA, -1, (int)CEnumerator.AuditSubtype.Create, "TENDER_BID_EVALUATORS", "", "TENDER_ID = " + tenderBidEvaluators[i].TENDER_ID + " AND USER_ID = " + tenderBidEvaluators[i].USER_ID, null, "", false);

                        }
                    }
                }
                // If no item had operation 50 or 49, the list is empty: no database call and no
                // audit are made, and the method still returns Success.
                if (sParameterList.Count > 0)
                {
                    // On a batch failure the method returns Failure before LogOperation, which
                    // keeps the audit log in step with what was written.
                    if (oDBMgr.ExecuteSQL(sParameterList) == CEnumerator.ReturnCode.Failure)
                    {
                        return eRetVal;
                    }
                    CUtility oUtil = new CUtility(ref moBaton);
                    oUtil.LogOperation(logDetails);
                }
                if (bRetVal)
                {
                    eRetVal = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    eRetVal = CEnumerator.ReturnCode.NothingToDo;
                }
            }
            catch (Exception e)
            {
                // The exception text is the only item given to message 1; eRetVal stays Failure.
                List<string> oItems = new List<string>();
                oItems.Add(e.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, oItems, 1), "",
                                     -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                     CEnumerator.ReturnCode.Failure, null);
            }

            finally
            {
                // The finally block also runs on every early return, so each entry diagnosis is
                // matched by an exit diagnosis.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiag = null;
                sParameterList = null;
            }

            return eRetVal;
        }

        /// <summary>
        /// Returns Success only if every applicable check passes. Permission and project checks,
        /// and the category-2 session and decrement checks, return at once. The other field checks
        /// only clear isValidated, so one call can report several missing fields.
        /// </summary>
        public CEnumerator.ReturnCode ValidateSubmitTender(Tender oSubmitTender)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CTools oTool = new CTools(ref moBaton);

            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            List<string> sParameterList;
            DataSet oDocDS;
            // The -1, MinValue and 0 defaults act as "not set" markers for the checks below
            // whenever the header row is missing or a column fails to parse.
            int iTenderId = -1;
            int iOrderId = -1;
            int iTenderStatus = -1;

            string sTenderRefNo = string.Empty;
            string sTenderDescription = string.Empty;
            List<string> oParamList;
            List<SQL> oSQLList;
            DataSet ds;
            bool isValidated = true;
            DateTime dtBidSubmissionStartDate = DateTime.MinValue;
            DateTime dtBidSubmissionEndDate = DateTime.MinValue;
            int iCurrencyId = -1;
            int iTenderCategory = -1;
            int iSessionTime = -1;
            decimal dMaxBidDecrement = 0;
            decimal dMinBidDecrement = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryPoint);
                oDBMgr = new CDBManager(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);

                // A null tender is reported with message 2 and nothing is queried.
                if (oSubmitTender == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2, null, 1), "", -1, -1,
                                         "", 1, null, CEnumerator.MessageType.Error, null,
                                         CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }
                // A null TENDER_ID leaves iTenderId at -1, and -1 is the value passed to the
                // lookup and the later checks.
                if (oSubmitTender.tenderDetails.TENDER_ID != null) iTenderId = (int)oSubmitTender.tenderDetails.TENDER_ID;
                oParamList = new List<string>();
                oParamList.Add(iTenderId.ToString());

                oSQLList = new List<SQL>();
                oSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 15), Parameter = oParamList });
                ds = new DataSet();
                ds = oDBMgr.GetData(oSQLList);
                // With no row, iOrderId stays -1, so after the permission step the method reaches
                // the no-project branch and returns Failure.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(ds.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    int.TryParse(ds.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out iTenderStatus);
                    sTenderRefNo = ds.Tables[0].Rows[0]["TENDER_REF_NO"].ToString();
                    sTenderDescription = ds.Tables[0].Rows[0]["TENDER_DESCRIPTION"].ToString();
                    // DateTime.TryParse sets MinValue when the column is empty or unparsable,
                    // which the category-1 date checks treat as missing; BID_OPENING_DATE is kept
                    // as the submission end date.
                    DateTime.TryParse(ds.Tables[0].Rows[0]["BID_SUBMISSION_DATE"].ToString(), out dtBidSubmissionStartDate);
                    DateTime.TryParse(ds.Tables[0].Rows[0]["BID_OPENING_DATE"].ToString(), out dtBidSubmissionEndDate);
                    int.TryParse(ds.Tables[0].Rows[0]["CURRENCY_ID"].ToString(), out iCurrencyId);
                    int.TryParse(ds.Tables[0].Rows[0]["CATEGORY"].ToString(), out iTenderCategory);
                    int.TryParse(ds.Tables[0].Rows[0]["SESSION_TIME"].ToString(), out iSessionTime);
                    // A failed decimal parse gives 0, so when both decrements are unset, 0 <= 0
                    // fails the category-2 decrement check.
                    decimal.TryParse(ds.Tables[0].Rows[0]["MAX_BID_DECREMENT"].ToString(), out dMaxBidDecrement);
                    decimal.TryParse(ds.Tables[0].Rows[0]["MIN_BID_DECREMENT"].ToString(), out dMinBidDecrement);
                }
                // The team Submit permission is checked only when the status is not 1; a tender
                // with status 1 skips this step.
                if (iTenderStatus != 1)
                {
                    if (CanUserDoThisOperation(iTenderId, CEnumerator.Tender.TeamOperationsPermission.Submit) == CEnumerator.ReturnCode.Failure)
                        return eRetVal;
                }

                // ORDER_ID is the project whose security rights are checked; a value of 0 or less
                // goes to the failure branch.
                if (iOrderId > 0)
                {
                    // Category 1 needs the TenderSubmit right on the project and category 2 needs
                    // RevTenderSubmit; any other category passes with no project security check.
                    if (iTenderCategory == 1)
                    {
                        CSecurity oSecurity = new CSecurity(ref moBaton);

                        if (oSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.PROJECT, iOrderId, CEnumerator.Project.Security.TenderSubmit, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                            return eRetVal;
                    }
                    else if (iTenderCategory == 2)
                    {
                        CSecurity oSecurity = new CSecurity(ref moBaton);

                        if (oSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.PROJECT, iOrderId, CEnumerator.Project.Security.RevTenderSubmit, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                            return eRetVal;
                    }
                }
                else
                {
                    // The message depends on the category, but the method returns Failure here in
                    // all cases, including for a category other than 1 or 2, which adds no message
                    // of its own.
                    if (iTenderCategory == 1)
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 28), "", -1, -1,
                                         "", 1, null, CEnumerator.MessageType.Error, null,
                                         CEnumerator.ReturnCode.Failure, null);
                    else if (iTenderCategory == 2)
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 122), "", -1, -1,
                                         "", 1, null, CEnumerator.MessageType.Error, null,
                                         CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                // From here most checks add a category-specific message and clear isValidated
                // without returning, so the user sees several gaps at once.
                if (sTenderRefNo.Length == 0)
                {
                    if (iTenderCategory == 1)
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 29), "", -1, -1,
                                         "", 1, null, CEnumerator.MessageType.Error, null,
                                         CEnumerator.ReturnCode.Failure, null);
                    else if (iTenderCategory == 2)
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 123), "", -1, -1,
                                         "", 1, null, CEnumerator.MessageType.Error, null,
                                         CEnumerator.ReturnCode.Failure, null);
                    isValidated = false;
                }
                if (sTenderDescription.Length == 0)
                {
                    if (iTenderCategory == 1)
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 30), "", -1, -1,
                                         "", 1, null, CEnumerator.MessageType.Error, null,
                                         CEnumerator.ReturnCode.Failure, null);
                    else if (iTenderCategory == 2)
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 124), "", -1, -1,
                                         "", 1, null, CEnumerator.MessageType.Error, null,
                                         CEnumerator.ReturnCode.Failure, null);
                    isValidated = false;
                }
                // The bid date checks apply only to category 1; category 2 checks session time and
                // bid decrements instead.
                if (iTenderCategory == 1)
                {
                    if (dtBidSubmissionStartDate == DateTime.MinValue)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 31), "", -1, -1, "",
                                  1, null, CEnumerator.MessageType.Error, null,
                                  CEnumerator.ReturnCode.Failure, null);
                        isValidated = false;
                    }
                    if (dtBidSubmissionEndDate == DateTime.MinValue)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 32), "", -1, -1, "",
                                  1, null, CEnumerator.MessageType.Error, null,
                                  CEnumerator.ReturnCode.Failure, null);
                        isValidated = false;
                    }
                }
                else if (iTenderCategory == 2)
                {
                    // These two category-2 checks return at once, so a missing currency is not
                    // reported in the same call when either one fails.
                    if (iSessionTime <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 134), "", -1, -1,
                                  "", 1, null, CEnumerator.MessageType.Error, null,
                                  CEnumerator.ReturnCode.Failure, null);
                        return eRetVal;
                    }
                    // The maximum decrement must be strictly greater than the minimum: max 5 with
                    // min 5 fails, while max 5.5 with min 2 passes.
                    if(dMaxBidDecrement <= dMinBidDecrement)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 141), "", -1, -1,
                                  "", 1, null, CEnumerator.MessageType.Error, null,
                                  CEnumerator.ReturnCode.Failure, null);
                        return eRetVal;
                    }
                }
                // The currency check applies to every category, but only categories 1 and 2 get a
                // message.
                if (iCurrencyId <= 0)
                {
                    if (iTenderCategory == 1)
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 33), "", -1, -1, "",
                                  1, null, CEnumerator.MessageType.Error, null,
                                  CEnumerator.ReturnCode.Failure, null);
                    else if (iTenderCategory == 2)
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 125), "", -1, -1, "",
                                  1, null, CEnumerator.MessageType.Error, null,
                                  CEnumerator.ReturnCode.Failure, null);
                    isValidated = false;
                }
                // Category 1 needs at least one row in each of three child tables; the same
                // TENDER_ID parameter set is reused for all three counts.
                if (iTenderCategory == 1)
                {
                    oDocDS = new DataSet();
                    CSQLManager.MakeParm(ref oDocDS, "TENDER_ID", CEnumerator.DBManager.DataTypes.Numeric, iTenderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // The test is <= 0, so a zero count and any negative value from GetRowCount
                    // both count as missing.
                    if (oDBMgr.GetRowCount("TENDER_SPECIALISATION", "SPECIALISATION_ID", oDocDS) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 34), "", -1, -1, "",
                                      1, null, CEnumerator.MessageType.Error, null,
                                      CEnumerator.ReturnCode.Failure, null);
                        isValidated = false;
                    }
                    if (oDBMgr.GetRowCount("TENDER_BOQ", "BOQ_ITEM_ID", oDocDS) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 35), "", -1, -1, "",
                                      1, null, CEnumerator.MessageType.Error, null,
                                      CEnumerator.ReturnCode.Failure, null);
                        isValidated = false;
                    }
                    if (oDBMgr.GetRowCount("TENDER_VENDORS", "ORIGIN_ID", oDocDS) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 36), "", -1, -1, "",
                                      1, null, CEnumerator.MessageType.Error, null,
                                      CEnumerator.ReturnCode.Failure, null);
                        isValidated = false;
                    }
                }

                // Messages added by failed checks stay in moBaton.Messages; the result stays
                // Failure unless no check cleared isValidated.
                if (isValidated)
                {
                    eRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception e)
            {
                List<string> oItems = new List<string>();
                oItems.Add(e.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, oItems, 1), "", -1, -1,
                                     "", 1, null, CEnumerator.MessageType.Error, null,
                                     CEnumerator.ReturnCode.Failure, null);
            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiag = null;
                sParameterList = null;
            }

            return eRetVal;
        }
    }
}
