/*
 * Creates one cost payment term from a data-contract object, placing it either under a parent term
 * or at the top level of its owning object, and saves it as a single batch of SQL statements.
 * CreatePaymentTerms first validates the input. It then works out the owning object, tree level
 * and sequence number, either from the parent's row or from the detail itself, and for object type
 * 64 reads PAYMENT_DAYS to shift derived spent dates. Each target table gets its own parameter
 * DataSet, filled through CSQLManager.MakeParm and turned into a statement. The batch holds the
 * term row, a distribution header row and, for child terms, a statement that sets IS_SUMMARY to 1
 * on the parent. Errors raised inside the try are reported through moBaton.Messages and a Failure
 * return code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Newtonsoft.Json;
using Wrench_Shared;
using CEnumerator = Wrench_Shared.CEnumerator;
using Microsoft.Exchange.WebServices.Data;
using Wrench_Radar;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CCost
    {
        #region COST PAYMENT TERMS

        /// <summary>
        /// Returns Success only when ExecuteSQL accepts the whole batch. In that case the new id is
        /// written into oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID, so callers read the id from
        /// the object they passed in. Every other path returns Failure. Only some of those paths
        /// add an error message to moBaton.Messages in this method.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CreatePaymentTerms(Wrench_DataContract.Cost.PaymentTerm oPaymentTerm)
        {
            // Created before the try so that the finally block can stop the diagnosis on every
            // exit, including the early returns inside the try.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Stays Failure unless the batch executes successfully near the end, so each early
            // return below reports Failure without setting it.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Utilities.CTools oTools = null;
            DataSet oReturnDS = null;
            List<string> oReplacements = null;
            List<string> lstSqlStatements = null;
            List<string> lstSelectCols = null;
            string sSetStatement = string.Empty;
            // Sentinels: iObject_Id and iObject_Type stay -1 when the detail has no OBJECT_ID and
            // no parent is given, and iSlSequence stays -1 when the sequence query returns no row.
            // iPeroid starts at 0, so derived spent dates equal their finish dates unless the
            // commitment lookup changes it.
            int iNewId = -1;
            int iLevel = -1;
            DataSet oLevelGetDS = null;
            int iSlSequence = -1;
            int iObject_Id = -1;
            int iObject_Type = -1;
            int iPeroid = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oTools = new Wrench_Utilities.CTools(ref moBaton);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // A null request adds message 2 and returns before any database work is done.
                if (oPaymentTerm == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return eReturnCode;
                }
                // A failed validation returns Failure at once; no message is added in this method
                // for that case.
                if (ValidateCreatePaymentTerms(oPaymentTerm) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }
                // OBJECT_TYPE is read with .Value whenever OBJECT_ID has a value, so both must be
                // set together. A missing OBJECT_TYPE throws InvalidOperationException, which the
                // catch below turns into an error message.
                if (oPaymentTerm.paymentTermDetail.OBJECT_ID.HasValue)
                {
                    iObject_Id = oPaymentTerm.paymentTermDetail.OBJECT_ID.Value;
                    iObject_Type = oPaymentTerm.paymentTermDetail.OBJECT_TYPE.Value;
                }
                // Child term: the owning object and the level come from the parent's row and
                // overwrite anything taken from the detail, so a child is saved against its
                // parent's object.
                if (oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID.HasValue)
                {
                    lstSelectCols = new List<string>();
                    lstSelectCols.Add(oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID.ToString());
                    oLevelGetDS = new DataSet();
                    // Query 73 is given only the parent id, and its result is filtered to the four
                    // columns read below.
                    oLevelGetDS = oDBManager.GetData((CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.COST, 73, lstSelectCols), "PAYMENT_TERM_LEVEL,OBJECT_ID,PAYMENT_TERM_ID,OBJECT_TYPE")), false);
                    // An unknown parent adds message 45 and stops before any statement is built,
                    // so nothing is written.
                    if (oLevelGetDS == null || oLevelGetDS.Tables.Count < 1 || oLevelGetDS.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 45), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return eReturnCode;
                    }
                    // int.TryParse sets its out value to 0 when parsing fails. A DBNull column
                    // gives an empty string, so a null column yields 0 rather than keeping the
                    // value read earlier.
                    int.TryParse(oLevelGetDS.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObject_Type);
                    int.TryParse(oLevelGetDS.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObject_Id);
                    int.TryParse(oLevelGetDS.Tables[0].Rows[0]["PAYMENT_TERM_LEVEL"].ToString(), out iLevel);
                    // A child sits one level below its parent: parent level 2 gives 3, and an
                    // unreadable parent level parses to 0 and gives 1.
                    iLevel++;
                    lstSelectCols = new List<string>();
                    lstSelectCols.Add(iObject_Id.ToString());
                    lstSelectCols.Add(oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID.ToString());
                    lstSelectCols.Add(iObject_Type.ToString());
                    oLevelGetDS = new DataSet();
                    // Query 20 receives object id, parent id and object type in that positional
                    // order, and MAX_SL_NO is read from its first row.
                    oLevelGetDS = oDBManager.GetData((CSQLManager.GetSQL(CEnumerator.Modules.COST, 20, lstSelectCols)), false);
                    if (oLevelGetDS != null && oLevelGetDS.Tables.Count > 0 && oLevelGetDS.Tables[0].Rows.Count > 0)
                    {
                        // The next sequence number is the maximum plus one: MAX_SL_NO 4 gives 5,
                        // and a null MAX_SL_NO parses to 0 and gives 1. If no row comes back,
                        // iSlSequence stays -1 and is stored as SL_NO -1.
                        int.TryParse(oLevelGetDS.Tables[0].Rows[0]["MAX_SL_NO"].ToString(), out iSlSequence);
                        iSlSequence++;
                    }
                }
                else
                {
                    // Top-level term: level 0, and query 21 gets only object id and type. When
                    // neither OBJECT_ID nor a parent was supplied, both values are passed as -1.
                    iLevel = 0;
                    lstSelectCols = new List<string>();
                    lstSelectCols.Add(iObject_Id.ToString());
                    lstSelectCols.Add(iObject_Type.ToString());
                    oLevelGetDS = new DataSet();
                    oLevelGetDS = oDBManager.GetData((CSQLManager.GetSQL(CEnumerator.Modules.COST, 21, lstSelectCols)), false);
                    if (oLevelGetDS != null && oLevelGetDS.Tables.Count > 0 && oLevelGetDS.Tables[0].Rows.Count > 0)
                    {
                        // Same rule as the child branch: the maximum plus one, 1 when the column
                        // is null, and -1 when there is no row.
                        int.TryParse(oLevelGetDS.Tables[0].Rows[0]["MAX_SL_NO"].ToString(), out iSlSequence);
                        iSlSequence++;
                    }
                }
                //Sync
                if (iObject_Type == 64)
                {
                    // For object type 64, PAYMENT_DAYS is read from COST_COMMITMENT where
                    // COMMITMENT_ID equals the object id and stored in iPeroid for the spent-date
                    // derivation below. Other object types keep iPeroid at 0.
                    oReturnDS = new DataSet();
                    CSQLManager.MakeParm(ref oReturnDS, "COMMITMENT_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObject_Id.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    oDBManager.GetFieldValue("COST_COMMITMENT", "PAYMENT_DAYS", ref iPeroid, oReturnDS);
                }
                lstSqlStatements = new List<string>();
                oReturnDS = new DataSet();
                // The id is taken before any statement is built. The same iNewId keys the term
                // row, the distribution header and the log entry, and is written back to the
                // caller on success.
                iNewId = GetNextId(CEnumerator.Cost.Identifiers.COST_PAYMENT_TERMS);
                CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_TERM_ID", CEnumerator.DBManager.DataTypes.INTEGER, iNewId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oReturnDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObject_Id.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oReturnDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, iObject_Type.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_TERM_DESC", CEnumerator.DBManager.DataTypes.STRING, oPaymentTerm.paymentTermDetail.PAYMENT_TERM_DESC.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Only child terms get a PARENT_PAYMENT_TERM_ID parameter; top-level rows leave it
                // out.
                if (oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "PARENT_PAYMENT_TERM_ID", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_TERM_LEVEL", CEnumerator.DBManager.DataTypes.INTEGER, iLevel.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oReturnDS, "SL_NO", CEnumerator.DBManager.DataTypes.INTEGER, iSlSequence.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // Every new term starts as a leaf. It becomes a summary only when a later child is
                // created under it, through the IS_SUMMARY statement built near the end of this
                // method.
                CSQLManager.MakeParm(ref oReturnDS, "IS_SUMMARY", CEnumerator.DBManager.DataTypes.INTEGER, "0", CEnumerator.DBManager.DBOperators.Equal);

                // Optional columns: each is added only when its nullable has a value, so omitted
                // fields are simply absent from the parameter set.
                if (oPaymentTerm.paymentTermDetail.PAYMENT_PERCENTAGE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_PERCENTAGE", CEnumerator.DBManager.DataTypes.REAL, oPaymentTerm.paymentTermDetail.PAYMENT_PERCENTAGE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.RULE_ID.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "RULE_ID", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDetail.RULE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.TASK_ID.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDetail.TASK_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                if (oPaymentTerm.paymentTermDetail.VOWD_PERCENTAGE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "VOWD_PERCENTAGE", CEnumerator.DBManager.DataTypes.REAL, oPaymentTerm.paymentTermDetail.VOWD_PERCENTAGE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "CERT_PLAN_START_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDetail.CERT_PLAN_START_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "CERT_PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.CERT_PLAN_AMOUNT.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "CERT_PLAN_AMOUNT", CEnumerator.DBManager.DataTypes.REAL, oPaymentTerm.paymentTermDetail.CERT_PLAN_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "CERT_FORECAST_START_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDetail.CERT_FORECAST_START_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "CERT_FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_AMOUNT.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "CERT_FORECAST_AMOUNT", CEnumerator.DBManager.DataTypes.REAL, oPaymentTerm.paymentTermDetail.CERT_FORECAST_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.CERT_ACTUAL_DATE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "CERT_ACTUAL_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDetail.CERT_ACTUAL_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.CERT_ACTUAL_AMOUNT.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "CERT_ACTUAL_AMOUNT", CEnumerator.DBManager.DataTypes.REAL, oPaymentTerm.paymentTermDetail.CERT_ACTUAL_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.CERT_VOWD_AMOUNT.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "CERT_VOWD_AMOUNT", CEnumerator.DBManager.DataTypes.REAL, oPaymentTerm.paymentTermDetail.CERT_VOWD_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // A supplied SPENT_PLAN_DATE is written unless it equals DateTime.MinValue, which
                // writes nothing and does not fall back to derivation. Only a missing
                // SPENT_PLAN_DATE is derived, as CERT_PLAN_FINISH_DATE plus iPeroid days. For
                // example, a type 64 commitment with 30 PAYMENT_DAYS gets a spent plan date 30
                // days after the plan finish; any other type gets the finish date itself.
                if (oPaymentTerm.paymentTermDetail.SPENT_PLAN_DATE.HasValue)
                {
                    if (oPaymentTerm.paymentTermDetail.SPENT_PLAN_DATE.Value != DateTime.MinValue)
                    {
                        CSQLManager.MakeParm(ref oReturnDS, "SPENT_PLAN_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDetail.SPENT_PLAN_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                }
                else if (oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "SPENT_PLAN_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDetail.CERT_PLAN_FINISH_DATE.Value.AddDays(iPeroid).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                
                // The forecast follows the same rule: a MinValue forecast writes nothing, and a
                // missing one is CERT_FORECAST_FINISH_DATE shifted by the same iPeroid days.
                if (oPaymentTerm.paymentTermDetail.SPENT_FORECAST_DATE.HasValue)
                {
                    if (oPaymentTerm.paymentTermDetail.SPENT_FORECAST_DATE.Value != DateTime.MinValue)
                    {
                        CSQLManager.MakeParm(ref oReturnDS, "SPENT_FORECAST_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDetail.SPENT_FORECAST_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                }
                else if (oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "SPENT_FORECAST_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDetail.CERT_FORECAST_FINISH_DATE.Value.AddDays(iPeroid).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                
                // The remaining optional detail columns are copied as given, with no derivation or
                // MinValue check.
                if (oPaymentTerm.paymentTermDetail.SPENT_ACTUAL_DATE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "SPENT_ACTUAL_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDetail.SPENT_ACTUAL_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.SPENT_AMOUNT.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "SPENT_AMOUNT", CEnumerator.DBManager.DataTypes.REAL, oPaymentTerm.paymentTermDetail.SPENT_AMOUNT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.IS_BETA_DISTRIBUTED.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "IS_BETA_DISTRIBUTED", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDetail.IS_BETA_DISTRIBUTED.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.PAYMENT_TERM_TYPE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_TERM_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDetail.PAYMENT_TERM_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.JMS_ID.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "JMS_ID", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDetail.JMS_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.BUDGET_LINEITEM_ID.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "BUDGET_LINEITEM_ID", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDetail.BUDGET_LINEITEM_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oPaymentTerm.paymentTermDetail.VOWD_APPROVAL_DATE.HasValue)
                    CSQLManager.MakeParm(ref oReturnDS, "VOWD_APPROVAL_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDetail.VOWD_APPROVAL_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // First statement of the batch, built for COST_COMMITMENT_PAYMENT_TERMS from every
                // parameter gathered above. oReturnDS is then replaced, not cleared, before the
                // next table is filled.
                lstSqlStatements.Add(CSQLManager.GetSQL("COST_COMMITMENT_PAYMENT_TERMS", oReturnDS));
                // Both branches add a distribution header statement, so every new term gets a
                // header row keyed by iNewId. Without a supplied header, that row carries only
                // PAYMENT_TERM_ID.
                if (oPaymentTerm.paymentTermDistributionHeader != null)
                {
                    oReturnDS = new DataSet();
                    CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_TERM_ID", CEnumerator.DBManager.DataTypes.INTEGER, iNewId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // Header fields follow the same optional rule as the detail: each is added
                    // only when it has a value.
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_DISTRIBUTION", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_MODE.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_DISTRIBUTION_MODE", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_MODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_LOADING_TYPE.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_LOADING_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_LOADING_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DIST_FROM.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_DIST_FROM", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DIST_FROM.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DIST_TO.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_DIST_TO", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DIST_TO.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_ALPHA_VALUE.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_ALPHA_VALUE", CEnumerator.DBManager.DataTypes.REAL, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_ALPHA_VALUE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_BETA_VALUE.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_BETA_VALUE", CEnumerator.DBManager.DataTypes.REAL, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_BETA_VALUE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_WEEK_START.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_WEEK_START", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_WEEK_START.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_MONTH_MODE.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_MONTH_MODE", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_MONTH_MODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_DATE.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_DATE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTED.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_DISTRIBUTED", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTED.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_INTERVAL.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_DISTRIBUTION_INTERVAL", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_INTERVAL.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_MONTH_DAY.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_MONTH_DAY", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_MONTH_DAY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_TYPE.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_DISTRIBUTION_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDistributionHeader.PAYMENT_DISTRIBUTION_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (oPaymentTerm.paymentTermDistributionHeader.SHOW_CUMULATIVE.HasValue)
                        CSQLManager.MakeParm(ref oReturnDS, "SHOW_CUMULATIVE", CEnumerator.DBManager.DataTypes.INTEGER, oPaymentTerm.paymentTermDistributionHeader.SHOW_CUMULATIVE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // The header statement is queued after the term statement, so the batch keeps
                    // that order.
                    lstSqlStatements.Add(CSQLManager.GetSQL("COST_COMMITMENT_PAYMENT_DISTRIBUTION_HDR", oReturnDS));
                }
                else
                {
                    // Fallback header: the same table and key as above, with no other columns.
                    oReturnDS = new DataSet();
                    CSQLManager.MakeParm(ref oReturnDS, "PAYMENT_TERM_ID", CEnumerator.DBManager.DataTypes.INTEGER, iNewId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    lstSqlStatements.Add(CSQLManager.GetSQL("COST_COMMITMENT_PAYMENT_DISTRIBUTION_HDR", oReturnDS));

                }
                // For a child term, the parent is flagged IS_SUMMARY = 1. GetSetStatement builds
                // the set text from the parameter using the client's time zone, and query 1005
                // takes that text followed by the parent id.
                if(oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID.HasValue)
                {
                    oReturnDS = new DataSet();
                    CSQLManager.MakeParm(ref oReturnDS, "IS_SUMMARY", CEnumerator.DBManager.DataTypes.INTEGER, "1", CEnumerator.DBManager.DBOperators.Equal);
                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oReturnDS);
                    lstSelectCols = new List<string>();
                    lstSelectCols.Add(sSetStatement);
                    lstSelectCols.Add(oPaymentTerm.paymentTermDetail.PARENT_PAYMENT_TERM_ID.ToString());
                    lstSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, 1005, lstSelectCols));
                }
                // The term, header and optional parent statements are handed to ExecuteSQL
                // together, in the order they were added.
                if (lstSqlStatements.Count > 0)
                {
                    // The return code, the log entry and the id write-back happen only when
                    // ExecuteSQL reports Success. Any other result leaves eReturnCode as Failure
                    // and adds no message here.
                    if (oDBManager.ExecuteSQL(lstSqlStatements) == CEnumerator.ReturnCode.Success)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Success;
                        // The log entry is keyed by the new id and includes the description the
                        // caller supplied.
                        LogOperation(CEnumerator.Cost.Operations.PAYMENT_TERM_ADDED, iNewId, "Payment trem " + oPaymentTerm.paymentTermDetail.PAYMENT_TERM_DESC + " has been created");
                        // Because the id is assigned only after success, a failed call leaves
                        // PAYMENT_TERM_ID on the caller's object as it was.
                        oPaymentTerm.paymentTermDetail.PAYMENT_TERM_ID = iNewId;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception inside the try, including one from .Value on a missing
                // OBJECT_TYPE, becomes message 1 with the exception text as its replacement. The
                // method then returns the Failure code that was set at the start.
                oReplacements = new List<string>();
                oReplacements.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 1, oReplacements), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // Runs after early returns as well: the diagnosis is stopped on every exit from
                // the try, and the local references are released before the return code is handed
                // back.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDBManager = null;
                oReplacements = null;
                lstSqlStatements = null;
                oReturnDS = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
