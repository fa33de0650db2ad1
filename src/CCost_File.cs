/*
 * Creates, validates and lists cost baselines for orders, reporting problems through the messages
 * on the shared moBaton rather than by throwing. CreateBaseline calls ValidateCreateBaseline first
 * and only then draws a new baseline id. It then sends one header statement plus eight stored
 * Cost_Management statements, keyed by order and baseline id, to a single ExecuteSQL call.
 * ValidateCreateBaseline checks three things in turn: the order exists, the login has Benchmark
 * access to it, and the baseline number is not already used on that order. GetBaselines reads the
 * order id and an optional field list from the request properties, builds stored statement 9 and
 * returns what GetData produces. Each method logs diagnostics Entry inside its try and Exit in its
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Creates a CostBaseline Detail structure
        /// </summary>
        /// <param name="oCostBaselineDetail"></param>
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode CreateBaseline (Wrench_DataContract.Cost.CostBaselineDetail oCostBaselineDetail)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);

            // lRtn starts as failure and is set to success in only one place, after ExecuteSQL
            // succeeds, so every early return and the catch report failure.
            ReturnCode lRtn = ReturnCode.RC_Failure;
            CDBManager moDBManager = null;
            int baselineId = -1;
            DataSet moDSPassedData = null;
            List<string> oSQL = null;
            List<string> oErrorMessages = null;
            CTools moTools = new CTools(ref moBaton);

            List<String> strReplacementsOrderId = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                moDBManager = new CDBManager(ref moBaton);

                // A null detail adds a Cost_Management message and returns before any database
                // work; ValidateCreateBaseline repeats this check because it is public and can be
                // called on its own.
                if (oCostBaselineDetail == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost_Management, 2, null, 1),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            CEnumerator.MessageType.Debug,
                            null,
                            CEnumerator.ReturnCode.RC_Failure
                            );
                    return lRtn;
                }

                //Validate Business Rules
                if (ValidateCreateBaseline(oCostBaselineDetail) == ReturnCode.RC_Failure)
                {
                    // ValidateCreateBaseline has already added its own message for the failed
                    // rule, so nothing more is recorded here.
                    return lRtn;
                }

                // The id is requested only after validation passes, so a rejected request never
                // draws a baseline id.
                baselineId = GetNextId(CEnumerator.Cost.Identifiers.BASELINE, 1);

                // moDSPassedData is still null here and is passed by ref to each MakeParm call;
                // the collected parameters then feed the COST_BASELINE_HDR statement built below.
                CSQLManager.MakeParm(ref moDSPassedData, "BASELINE_ID", CEnumerator.DBManager.DataTypes.Int, baselineId.ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref moDSPassedData, "BASELINE_NO", CEnumerator.DBManager.DataTypes.String, oCostBaselineDetail.BASELINE_NO, DBOperators.Equals);
                CSQLManager.MakeParm(ref moDSPassedData, "BASELINE_DESC", CEnumerator.DBManager.DataTypes.String, oCostBaselineDetail.BASELINE_DESC, DBOperators.Equals);
                CSQLManager.MakeParm(ref moDSPassedData, "BASELINE_REMARKS", CEnumerator.DBManager.DataTypes.String, oCostBaselineDetail.BASELINE_REMARKS, DBOperators.Equals);
                CSQLManager.MakeParm(ref moDSPassedData, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, oCostBaselineDetail.ORDER_ID.ToString(), DBOperators.Equals);
                // The user comes from the shared moBaton and the date from moTools at day
                // accuracy, so neither can be supplied by the caller's detail.
                CSQLManager.MakeParm(ref moDSPassedData, "BASELINE_USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref moDSPassedData, "BASELINE_DATE", CEnumerator.DBManager.DataTypes.Date, moTools.GetDate(CEnumerator.TimeAccuracy.Day,false,CEnumerator.Utilities.CustomDateFormat.None), DBOperators.Equals);

                // The header statement goes first in the list, and the eight stored statements
                // follow it in numeric order; the whole list is handed to ExecuteSQL in one call.
                oSQL = new List<string>();
                oSQL.Add(CSQLManager.GetSQL("COST_BASELINE_HDR", moDSPassedData));

                // Position matters in this replacement list: order id first, then the new baseline
                // id, and statements 3001 to 3008 all receive the same list. For order 42 and new
                // id 7, the list is ["42", "7"].
                strReplacementsOrderId = new List<string>();
                strReplacementsOrderId.Add(oCostBaselineDetail.ORDER_ID.ToString());
                strReplacementsOrderId.Add(baselineId.ToString());

                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost_Management, 3001, strReplacementsOrderId));
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost_Management, 3002, strReplacementsOrderId));
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost_Management, 3003, strReplacementsOrderId));
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost_Management, 3004, strReplacementsOrderId));
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost_Management, 3005, strReplacementsOrderId));
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost_Management, 3006, strReplacementsOrderId));
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost_Management, 3007, strReplacementsOrderId));
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost_Management, 3008, strReplacementsOrderId));


                // A failure reported by ExecuteSQL leaves lRtn at failure without adding a message
                // here.
                if ((oSQL.Count > 0) && (moDBManager.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.RC_Success))
                {
                    lRtn = ReturnCode.RC_Success;
                }
            }
            catch (System.Exception oException)
            {
                // The exception text becomes the only replacement value for Cost_Management
                // message 1, which is recorded as a Debug message with a failure code.
                oErrorMessages = new List<string>();
                oErrorMessages.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost_Management, 1, oErrorMessages, 1),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        CEnumerator.MessageType.Debug,
                        null,
                        CEnumerator.ReturnCode.RC_Failure
                        );

                return lRtn;
            }
            finally
            {
                // Because it is in finally, Exit is logged on every path, including the early
                // returns and the return inside the catch.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null;
                moDBManager = null;                
                oErrorMessages = null;
                oSQL = null;
                moDSPassedData = null;
                strReplacementsOrderId = null;
                moTools = null;
            }

            return lRtn;
        }

        /// <summary>
        /// Validation for CreateCostBaseline
        /// </summary>
        /// <param name="oCostBaselineDetail"></param>
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode ValidateCreateBaseline(Wrench_DataContract.Cost.CostBaselineDetail oCostBaselineDetail)
        {
            // Diagnostics entry and exit wrap the same try/finally pattern as CreateBaseline.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            List<string> oErrorMessages = null;

            // The result stays failure unless all three checks below pass.
            ReturnCode lRtn = ReturnCode.RC_Failure;
            int orderId = -1;
            DataSet moDSPassedData = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                moDBManager = new CDBManager(ref moBaton);

                if (oCostBaselineDetail == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost_Management, 2, null, 1),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            CEnumerator.MessageType.Debug,
                            null,
                            CEnumerator.ReturnCode.RC_Failure
                            );
                    return lRtn;
                }

                // .Value reads the order id once, and the same int is used for the existence count
                // and for the security check.
                orderId = oCostBaselineDetail.ORDER_ID.Value;

                // Test if payload Order exists
                moDSPassedData = new DataSet();
                // GetRowCount counts matching rows on ORDER_MASTER by ORDER_ID; fewer than one
                // means the order is missing.
                CSQLManager.MakeParm(ref moDSPassedData, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, orderId.ToString(), DBOperators.Equals);

                if (moDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", moDSPassedData) < 1)
                {
                    // The missing-order message is taken from the Cost_Rates module, not
                    // Cost_Management.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost_Rates, 11, null, 1),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            CEnumerator.MessageType.Debug,
                            null,
                            CEnumerator.ReturnCode.RC_Failure
                            );
                    return lRtn;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);

                // Any answer other than Allow for the Benchmark right on this order and login name
                // fails validation, and no message is added at this point.
                if (oSecurity.CheckSecurity<CEnumerator.Cost.Security>(CEnumerator.Objects.Orders, orderId, CEnumerator.Cost.Security.Benchmark, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                {
                    return lRtn;
                }

                // Test if the Payload Baseline ID already exists for this order
                moDSPassedData = new DataSet();
                // A fresh DataSet is built so that this count filters only on the ORDER_ID and
                // BASELINE_NO given here.
                CSQLManager.MakeParm(ref moDSPassedData, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, orderId.ToString(), DBOperators.Equals);
                CSQLManager.MakeParm(ref moDSPassedData, "BASELINE_NO", CEnumerator.DBManager.DataTypes.String, oCostBaselineDetail.BASELINE_NO, DBOperators.Equals);

                // Baseline numbers must be unique within an order: the same number on a different
                // order does not count toward recordCount.
                int recordCount = moDBManager.GetRowCount("COST_BASELINE_HDR", "BASELINE_ID", moDSPassedData);

                if (recordCount > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost_Management, 28, null, 1),
                                   "",
                                   -1,
                                   -1,
                                   "",
                                   1,
                                   null,
                                   CEnumerator.MessageType.Debug,
                                   null,
                                   CEnumerator.ReturnCode.RC_Failure
                                   );
                    return lRtn;
                }

                // Reached only after the order exists, access is allowed and the baseline number
                // is unused.
                lRtn = ReturnCode.RC_Success;

            }
            catch (Exception oException)
            {
                // The catch does not return, so control falls through to the final return with
                // lRtn still at failure.
                oErrorMessages = new List<string>();
                oErrorMessages.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost_Management, 1, oErrorMessages, 1),
                                "",
                                -1,
                                -1,
                                "",
                                1,
                                null,
                                CEnumerator.MessageType.Debug,
                                null,
                                CEnumerator.ReturnCode.RC_Failure
                                );
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null;
                moDBManager = null;
                oErrorMessages = null;
            }

            return lRtn;
        }

        /// <summary>
        /// Get Baselines
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetBaselines(Wrench_DataContract.Utilities.DataRequest oCostBaselineRequest)
        {
            // oDataResponse stays null, and is returned as null, when the request is rejected or
            // an exception happens before GetData completes.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            List<string> oErrorMessages = null;

            List<string> strReplacements;
            Dictionary<string, string> dictReplacements;
            string sSQL = string.Empty;

            List<Wrench_DataContract.Utilities.ProcessDetail> oPDList = new List<Wrench_DataContract.Utilities.ProcessDetail>();
            Wrench_DataContract.Utilities.DataResponse oDataResponse = null;
            string fields = string.Empty;
            long orderId = -1;
            string sDatabaseFields = string.Empty;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                moDBManager = new CDBManager(ref moBaton);

                // Either a null request or a null property list is rejected with a message and a
                // failure ProcessStatus.
                if (oCostBaselineRequest == null || oCostBaselineRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost_Management, 2, null, 1),
                                   "",
                                   -1,
                                   -1,
                                   "",
                                   1,
                                   null,
                                   CEnumerator.MessageType.Debug,
                                   null,
                                   CEnumerator.ReturnCode.RC_Failure
                                   );

                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.RC_Failure;
                    return oDataResponse;
                }

                // Replacements
                for (int i = 0; i < oCostBaselineRequest.objectProperties.Count; i++)
                {
                    // Test if "ORDER_ID" is in the request properties
                    if (oCostBaselineRequest.objectProperties[i].PROPERTY is string
                         && (oCostBaselineRequest.objectProperties[i].PROPERTY.ToUpper() == "ORDER_ID")
                             && oCostBaselineRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        // The name is compared after ToUpper, so "order_id" also matches. The
                        // value is taken only if it is a long: a boxed int such as 5 is skipped
                        // and orderId stays -1. When the property appears more than once, the last
                        // matching entry wins.
                        orderId = oCostBaselineRequest.objectProperties[i].PROPERTY_VALUE;
                    }

                    // Test if "FILTER_FIELDS" is in the request properties
                    if (oCostBaselineRequest.objectProperties[i].PROPERTY is string
                         && (oCostBaselineRequest.objectProperties[i].PROPERTY.ToUpper() == "FILTER_FIELDS")
                             && oCostBaselineRequest.objectProperties[i].PROPERTY_VALUE is string)
                    {
                        // A non-string value is ignored, and as with ORDER_ID, the last matching
                        // entry wins.
                        sDatabaseFields = oCostBaselineRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }

                // Get overall SQL
                dictReplacements = new Dictionary<string, string>();

                strReplacements = new List<string>();
                // The order id is the only replacement value for statement 9. When no valid
                // ORDER_ID was sent, "-1" is passed.
                strReplacements.Add(orderId.ToString());

                // If the field list is specified then replace the * field designator
                // with the passed fields.
                if (sDatabaseFields.Trim().Length > 0 && Regex.IsMatch(sDatabaseFields, @"^[A-Za-z0-9_.,\s]+$"))
                {
                    // The field list is applied only when it is non-blank and consists solely of
                    // letters, digits, underscores, dots, commas and whitespace. For example,
                    // "BASELINE_NO, BASELINE_DESC" passes, while "BASELINE_NO;" falls back to the
                    // unfiltered statement.
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Cost_Management, 9, strReplacements),sDatabaseFields);
                }
                else
                {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Cost_Management, 9, strReplacements);
                }

                // The statement is handed to GetData under the key "BASELINES".
                dictReplacements.Add("BASELINES", sSQL);
       
                oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
                // The GetData result replaces the DataResponse created on the line above.
                oDataResponse = moDBManager.GetData(dictReplacements, false);

                // Success is set only when GetData returns without throwing; the catch below adds
                // a message but leaves ProcessStatus unchanged.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.RC_Success;

            }
            catch (Exception oException)
            {
                oErrorMessages = new List<string>();
                oErrorMessages.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost_Management, 1, oErrorMessages, 1),
                                "",
                                -1,
                                -1,
                                "",
                                1,
                                null,
                                CEnumerator.MessageType.Debug,
                                null,
                                CEnumerator.ReturnCode.RC_Failure
                                );
            }
            finally
            {
                // Exit is logged here whether the method returned early, finished normally or
                // caught an exception.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null;
                moDBManager = null;
                oErrorMessages = null;
                dictReplacements = null;
                strReplacements = null;
            }

            return oDataResponse;
        }
    }
}
