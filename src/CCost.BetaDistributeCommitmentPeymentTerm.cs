/*
 * Spreads one payment term's amount over time along a beta curve and returns the spread as a
 * response table. The method takes the payment term ID from the request properties and runs a
 * validation check. It then reads one row of term settings through a SQL query. From that row it
 * picks a time bucket (month, week, day or block) and, by distribution type, spreads either the
 * forecast amount or the plan amount minus the actual amount with CUtility.BetaDistribution. The
 * result's columns are renamed and converted into the DataResponse, while moBaton carries the
 * process status and any error message.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Shared;
using Wrench_DataContract.Utilities;

using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_DataContract;
using System.Linq;

namespace PelvaNix
{
    public partial class CCost
    {
        //beta分布功能(新)

        public DataResponse BetaDistributeCommitmentPeymentTerm(DataRequest oPaymentTermRequest)
        {
            // Diagnosis begins here and ends in the finally block, so the BEGIN and End calls pair
            // up on every path, including the early returns.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBMgr = null;
            List<string> oError = null;
            DataResponse oResponse = null;

            String sTemp = string.Empty;
            List<int> oProjectIDList = new List<int>();
            List<ProcessDetail> oProcessResult = new List<ProcessDetail>();
            ProcessDetail oPD;

            // The ID stays -1 when the request has no PAYMENT_TERM_ID property or its value is not
            // boxed as a long, and validation then receives -1.
            Int64 lPaymentTermID = -1;
            List<string> oSQLParameters = null;

            DataSet oDS = null;

            #region . 公共變數 .
            // GetHashCode on an enum value returns its underlying integer, so these modes are
            // compared as plain ints against values parsed from database columns.
            int lPaymentMonthMode =CEnumerator.PaymentMonthMode.NOT_SPECIFIED.GetHashCode();
            int lPaymentDistMode = 0;
            int lPaymentIsCumMode = 0;
            // WEEK stays the criterion when none of the checks in the settings block below match.
            CEnumerator.Task.BetaDistributionCriteria eBDCriteria = CEnumerator.Task.BetaDistributionCriteria.WEEK;
            // A value of -1 marks a setting as not read. The criterion choice below relies on
            // lWeekStart >= 0 and lDay > 0 to tell real values apart from these defaults.
            int lWeekStart = -1;
            int lWeekMode = -1;
            int lDay = -1;
            double iAlpha = 0;
            int lDistType = -1;
            int lType = -1;
            int lIsCum = -1;
            double iBeta = 0;
            decimal iCertValueOriginal = 0;
            decimal iTotalValue = 0;
            DateTime dtStartDate = DateTime.MinValue;
            DateTime dtEndDate = DateTime.MinValue;

            CUtility oUtility = null;
            #endregion
            DataTable dtBetaDistribution = new DataTable("BetaDistribution");
            DataSet dsBetaDistribution = new DataSet();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);

                oUtility = new CUtility(ref moBaton);
                oDBMgr = new CDBManager(ref moBaton);
                oResponse = new DataResponse();
                #region 讀入參數
                // Every property is scanned, so if PAYMENT_TERM_ID appears more than once, the
                // last long value wins. The name match ignores case through ToUpper.
                for (int i = 0; i <= oPaymentTermRequest.objectProperties.Count - 1; i++)
                {
                    if (oPaymentTermRequest.objectProperties[i].PROPERTY is string)
                    {
                        if (oPaymentTermRequest.objectProperties[i].PROPERTY.ToUpper().ToString().Equals("PAYMENT_TERM_ID"))
                        {
                            if (oPaymentTermRequest.objectProperties[i].PROPERTY_VALUE != null &&
                                oPaymentTermRequest.objectProperties[i].PROPERTY_VALUE is long)
                            {
                                lPaymentTermID = Convert.ToInt64(oPaymentTermRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                    }
                }
                #endregion

                #region Validating data
                #region rule01
                // On validation failure the caller gets the empty DataResponse created above, with
                // the status set to FAILURE.
                if (ValidatBetaDistributeCommitmentPeymentTerm((int)lPaymentTermID)
                    != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.ProcessStatus = CEnumerator.ReturnCode.FAILURE.GetHashCode();
                    return oResponse;
                }
                #endregion
                #endregion agrs
                // The term ID reaches the SQL template as a string in a parameter list.
                oSQLParameters = new List<string>();
                oSQLParameters.Add(lPaymentTermID.ToString());
                oDS = new DataSet();
                oDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.SCM, CEnumerator.SCM.SQL_SELECT_PAYMENT_TERM_BETA,
                                                        oSQLParameters)
                                                        , false);
                #region rule02
                // With no row returned, nothing is distributed, but the status still ends as
                // SUCCESS and the empty response is returned.
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    //累計顯示
                    Int32.TryParse(oDS.Tables[0].Rows[0]["SHOW_CUMULATIVE"].ToString(), out lIsCum);
                    //分佈類型
                    Int32.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION_TYPE"].ToString(), out lType);
                    //分佈方式
                    Int32.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION"].ToString(), out lDistType);
                    //Alpha參數
                    Double.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_ALPHA_VALUE"].ToString(), out iAlpha);
                    //Beta參數
                    Double.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_BETA_VALUE"].ToString(), out iBeta);
                    //地區月份模式
                    Int32.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_MONTH_MODE"].ToString(), out lPaymentMonthMode);
                    //累計模式
                    Int32.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_MONTH_MODE"].ToString(), out lPaymentIsCumMode);
                    //周期模式
                    Int32.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION_MODE"].ToString(), out lPaymentDistMode);
                    //開始週
                    if (oDS.Tables[0].Rows[0]["PAYMENT_WEEK_START"] != DBNull.Value)
                    {
                        // This is read only for a non-null column, so a null week start keeps -1
                        // and the WEEK branch of the criterion choice is skipped.
                        Int32.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_WEEK_START"].ToString(), out lWeekStart);
                    }
                    //分佈周期
                    Int32.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION_INTERVAL"].ToString(), out lWeekMode);
                    // An empty distribution date leaves dtStartDate at MinValue, which rules out
                    // the DAY criterion. Text that Convert.ToDateTime cannot parse throws and ends
                    // in the catch block.
                    if (oDS.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION_DATE"].ToString().Trim().Length > 0)
                    {
                        dtStartDate = Convert.ToDateTime(oDS.Tables[0].Rows[0]["PAYMENT_DISTRIBUTION_DATE"].ToString());
                    }

                    if (oDS.Tables[0].Rows[0]["PAYMENT_MONTH_DAY"] != DBNull.Value)
                    {
                        Int32.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_MONTH_DAY"].ToString(), out lDay);
                    }

                    // Criteria are tried in priority order: month mode, then a week start, then a
                    // distribution date, then a positive month day. For example, with month mode
                    // not SHOW_MONTH, a null week start, a distribution date set and month day 15,
                    // the result is DAY, not BLOCK.
                    if (lPaymentMonthMode == CEnumerator.PaymentMonthMode.SHOW_MONTH.GetHashCode())
                    {
                        eBDCriteria = CEnumerator.Task.BetaDistributionCriteria.MONTH;
                    }
                    else if (lWeekStart >= 0)
                    {
                        eBDCriteria = CEnumerator.Task.BetaDistributionCriteria.WEEK;
                    }
                    else if (dtStartDate != DateTime.MinValue)
                    {
                        eBDCriteria = CEnumerator.Task.BetaDistributionCriteria.DAY;
                    }
                    else if (lDay > 0)
                    {
                        eBDCriteria = CEnumerator.Task.BetaDistributionCriteria.BLOCK;
                    }

                    // ETC spreads the whole forecast amount between PAYMENT_DIST_FROM and
                    // PAYMENT_DIST_TO, replacing any start date read above.
                    if (lDistType == CEnumerator.Task.BetaDistibutionType.ETC.GetHashCode())
                    {//ETC模式
                        DateTime.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_DIST_FROM"].ToString(), out dtStartDate);
                        // Formatting to yyyy/MM/dd and parsing back drops the time of day, so the
                        // range runs between whole days. A failed parse leaves the date at
                        // MinValue.
                        DateTime.TryParse(dtStartDate.ToString("yyyy/MM/dd"), out dtStartDate);
                        DateTime.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_DIST_TO"].ToString(), out dtEndDate);
                        DateTime.TryParse(dtEndDate.ToString("yyyy/MM/dd"), out dtEndDate);
                        //本期預實績
                        Decimal.TryParse(oDS.Tables[0].Rows[0]["TERM_FORECAST_AMOUNT"].ToString(), out iTotalValue);
                        // The start date is passed both as the range start and as a later
                        // argument. Rows are filled into dtBetaDistribution by ref. On a
                        // non-success code the still-empty response is returned without the status
                        // being changed here.
                        if (oUtility.BetaDistribution((double)iAlpha, (double)iBeta, dtStartDate, dtEndDate,
                            (CEnumerator.Task.BetaDistibutionType)lType, (CEnumerator.Task.BetaTimeInterval)lWeekMode, eBDCriteria,
                            lWeekStart, dtStartDate, (decimal)iTotalValue, decimal.Zero, ref dtBetaDistribution, lDay) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            return oResponse;
                        }
                        // With cumulative display off, VALUE is dropped, so the rename below is
                        // skipped and the output has no TERM_FORECAST_AMOUNT column.
                        if (lIsCum == CEnumerator.YesNoFlag.NO.GetHashCode())
                        {   //累計"否"需要移除此欄位
                            dtBetaDistribution.Columns.Remove("VALUE");
                        }
                        if (dtBetaDistribution.Columns.Contains("VALUE"))
                        {
                            dtBetaDistribution.Columns["VALUE"].ColumnName = "TERM_FORECAST_AMOUNT";
                        }
                        if (dtBetaDistribution.Columns.Contains("DATE"))
                        {
                            dtBetaDistribution.Columns["DATE"].ColumnName = "TERM_DATE";
                        }
                        // The table is wrapped in a DataSet under the name DISTRIBUTION_DTL,
                        // because the conversion to a response takes a DataSet.
                        dsBetaDistribution.Tables.Add(dtBetaDistribution);
                        dsBetaDistribution.Tables[0].TableName = "DISTRIBUTION_DTL";
                        oResponse = oUtility.ConvertDataSetToDataResponse(dsBetaDistribution);
                    }
                    else if (lDistType == CEnumerator.Task.BetaDistibutionType.LAC.GetHashCode())
                    { //LAC模式(考慮實際發生金額)
                        // LAC spreads only what remains of the plan amount after the actual amount
                        // is taken off.
                        DateTime.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_DIST_FROM"].ToString(), out dtStartDate);
                        DateTime.TryParse(oDS.Tables[0].Rows[0]["PAYMENT_DIST_TO"].ToString(), out dtEndDate);
                        Decimal.TryParse(oDS.Tables[0].Rows[0]["TERM_PLAN_AMOUNT"].ToString(), out iTotalValue);
                        DateTime.TryParse(dtEndDate.ToString("yyyy/MM/dd"), out dtEndDate);
                        Decimal.TryParse(oDS.Tables[0].Rows[0]["TERM_ACTUAL_AMOUNT"].ToString(), out iCertValueOriginal);
                        // For example, a plan of 1000 with an actual of 400 leaves 600 to spread.
                        // If the actual amount reaches or passes the plan amount, nothing is
                        // distributed and an empty response is returned with SUCCESS.
                        iTotalValue -= iCertValueOriginal;
                        DateTime.TryParse(dtStartDate.ToString("yyyy/MM/dd"), out dtStartDate);
                        DateTime.TryParse(dtEndDate.ToString("yyyy/MM/dd"), out dtEndDate);

                        //判斷是否有剩餘款項要分配
                        if (iTotalValue > 0)
                        {
                            if (oUtility.BetaDistribution((double)iAlpha, (double)iBeta, dtStartDate, dtEndDate,
                                (CEnumerator.Task.BetaDistibutionType)lType, (CEnumerator.Task.BetaTimeInterval)lWeekMode, eBDCriteria,
                                lWeekStart, dtStartDate, (decimal)iTotalValue, decimal.Zero, ref dtBetaDistribution, lDay) != CEnumerator.ReturnCode.SUCCESS)
                            {
                                return oResponse;
                            }

                            if (lIsCum == CEnumerator.YesNoFlag.NO.GetHashCode())
                            {   //累計"否"需要移除此欄位
                                dtBetaDistribution.Columns.Remove("VALUE");
                            }
                            if (dtBetaDistribution.Columns.Contains("VALUE"))
                            {
                                dtBetaDistribution.Columns["VALUE"].ColumnName = "TERM_FORECAST_AMOUNT";
                            }
                            if (dtBetaDistribution.Columns.Contains("DATE"))
                            {
                                dtBetaDistribution.Columns["DATE"].ColumnName = "TERM_DATE";
                            }
                            dsBetaDistribution.Tables.Add(dtBetaDistribution);
                            dsBetaDistribution.Tables[0].TableName = "DISTRIBUTION_DTL";
                            oResponse = oUtility.ConvertDataSetToDataResponse(dsBetaDistribution);
                        }

                    }
                }
                #endregion
                // This is also reached when no row was found or no positive amount remained, so
                // SUCCESS can come with an empty response.
                moBaton.Messages.ProcessStatus = CEnumerator.ReturnCode.SUCCESS.GetHashCode();
            }
            catch (Exception exp)
            {
                oError = new List<string>();
                oError.Add(exp.Message);
                // Any exception, including database and date conversion errors, is recorded as a
                // SQL_EXCEPTION system message with FAILURE. ProcessStatus is not set here, and
                // whatever response was built so far is returned.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, CEnumerator.SYSTEM.SQL_EXCEPTION, oError, (int)CEnumerator.MsgCategory.SYSTEM),
                                            "", -1, -1, "", 1, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                // This runs after every return inside the try block, closing the diagnosis opened
                // at the start.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBMgr = null;
                oError = null;
                dsBetaDistribution = null;
                oUtility = null;
                dtBetaDistribution = null;
            }
            // oResponse is null only if an exception occurred before the empty response was
            // created.
            return oResponse;
        }
    }
}
