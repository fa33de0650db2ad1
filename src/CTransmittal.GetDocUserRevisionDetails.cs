/*
 * Two members of the partial CTransmittal class prepare transmittal data. One walks the
 * document-detail rows of an input DataSet, resolves each user revision label against its revision
 * series, and flags rows whose revision is overridden, writing the results back into those same
 * rows. The other computes an expected receive-back date by adding aging days through the order's
 * calendar or the system calendar. Both use moBaton for diagnostics and messages; the first also
 * reads the login name from it. Both report failure by adding a message to moBaton.Messages and
 * returning a ReturnCode, and both catch exceptions raised inside their try blocks instead of
 * letting them propagate.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        /// <summary>
        /// Changes oDsInput in place: it adds USER_REV_NO_STATUS and may rewrite USER_REV_NO_INDEX
        /// and set OVERRIDDEN_BY on INPUT_TRANS_DOC_DETAILS rows, so the caller reads its results
        /// from the DataSet while the return code only says whether the pass finished.
        /// </summary>
        public ReturnCode GetDocUserRevisionDetails(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            ReturnCode rc = ReturnCode.Default;
            DataSet oParams = null;
            
            List<string> loMessageParam = null;
            string lsUserRevNo = string.Empty;
            int liUserRevIndex = -1;
            int liParsedVal = 0;
            int liUserRevSeries = 0;
            int liRevIndex = 0;
            bool lbUserRevisionOverridden = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartProcess);

                // Invalid input returns rc still at Default, not Failure, so callers must treat
                // anything but Success as an error. INPUT_TRANS_DOC_DETAILS is not checked here;
                // if it is absent, the next lines throw into the catch.
                if(oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.TRANSMITTAL, 2));
                    return rc;
                }


                //Column for User Revision Status: 1: User Revision Overridden
                oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Columns.Add("USER_REV_NO_STATUS", typeof(int));
                // Adding a column that already exists throws, so this method can run only once per
                // DataSet. Rows that are not overridden leave this column unset.
                oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Columns["USER_REV_NO_STATUS"].DefaultValue = null;

                for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Count; i++)
                {
                    lbUserRevisionOverridden = false;
                    // Reset for every row so that one row's override or index cannot carry over to
                    // the next.
                    liUserRevIndex = -1;
                    
                    if(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"].ToString().Length > 0)
                    {
                        // A non-numeric value makes TryParse yield 0, so the row counts as index
                        // 0. Only an explicit negative such as -1 leaves liUserRevIndex at -1.
                        int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"].ToString(), out liParsedVal);
                    }
                    else
                    {
                        // An empty index defaults to 1, which keeps both the override check and
                        // the lookup below from firing.
                        liParsedVal = 1;
                    }
                    
                    if(liParsedVal >= 0)
                    {
                        liUserRevIndex = liParsedVal;
                    }

                    // An empty, DBNull or non-numeric series parses to 0, meaning no series.
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_SERIES_ID"].ToString(), out liUserRevSeries);
                    lsUserRevNo = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_VALUE"].ToString();


                    //Check if user revision is overridden. Since there is always a default entry for User Revision - Instanced Item so that no extra input is required,
                    //user revision will be overridden if REV_SERIES_ID = 0 and USER_REV_NO_VALUE = Non empty string and liUserRevIndex = -1
                    if(liUserRevSeries == 0 && lsUserRevNo.Length > 0 && liParsedVal < 0)
                    {
                        // Example: series 0, value "B" and index "-1" is flagged; the same row
                        // with an empty index (parsed as 1) is not.
                        lbUserRevisionOverridden = true;
                    }

                    //Check if updated user revision needs validation
                    oCDBManager = new CDBManager(ref moBaton);

                    // Only a row with a series, no usable index and a label reaches the lookup.
                    // For example, series 5, index -1 and label "C" queries REV_SERIES_DTL_MSTR
                    // for the internal number mapped to "C" in series 5.
                    if (liUserRevSeries > 0 && liUserRevIndex < 0 && lsUserRevNo.Length > 0)
                    {
                        oParams = new DataSet();
                        CSQLManager.MakeParm(ref oParams, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Integer, liUserRevSeries.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oParams, "EXTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.Text, lsUserRevNo, CEnumerator.DBManager.DBOperators.Equals);
                        
                        rc = oCDBManager.GetFieldValue("REV_SERIES_DTL_MSTR", "INTERNAL_REV_NO", ref liRevIndex, oParams);
                        if(rc == ReturnCode.QueryError)
                        {
                            // Returning here leaves the rows already processed changed and the
                            // later rows without a status.
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.RADAR, 26));
                            return rc;
                        }

                        // A result of -1 is taken to mean the label is not part of the series, so
                        // the row is flagged as overridden; any other result becomes the row's
                        // index.
                        if(liRevIndex == -1)
                        {
                            lbUserRevisionOverridden = true;
                        }
                        else
                        {
                            oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_INDEX"] = liRevIndex;
                        }
                    }

                    if(lbUserRevisionOverridden)
                    {
                        // OVERRIDDEN_BY must already be a column of the input table; this line
                        // only assigns it.
                        oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["OVERRIDDEN_BY"] = moBaton.msLoginName;
                        oDsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows[i]["USER_REV_NO_STATUS"] = 1;
                    }
                }
                
                // Set only after every row has been processed.
                rc = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // rc is not reset here, so it keeps its last value; the added message is what
                // marks the failure.
                loMessageParam = new List<string>();
                loMessageParam.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.TRANSMITTAL, 1, loMessageParam));
            }
            finally
            {
                // Pairs with the StartProcess call and runs on every exit, including the early
                // returns inside the try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndProcess);

                oDiag = new CDiagnostics(ref moBaton);
                oDiag = null;
                oCDBManager = null;
                oParams = null;
                loMessageParam = null;
            }

            return rc;
        }
        
        /// <summary>
        /// Calculates ReceiveBackDate with Document aging using Order's aging calendar   
        /// </summary>       
        /// <param name="Transmittal_Released_On">Transmittal Release Date</param>
        /// <param name="iOrderId">Order it</param>
        /// <param name="iAgingDays">Total Aging Days</param>
        /// <param name="ExpectedReceiveBackDate">Calculated Receive back date after Document Aging using Order's aging calendar</param>
        public ReturnCode CalculateExpectedReceiveBackDate(int iOrderId, int iAgingDays, DateTime Transmittal_Released_On, ref DateTime ExpectedReceiveBackDate)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            Wrench_Shared.CEnumerator.ReturnCode rc = Wrench_Shared.CEnumerator.ReturnCode.Default;
            int liCalendarId = 0;
            DataSet oParams = null;
           
            List<string> loMessageParam = null;
            CDBManager oCDBManager = null;
            CUtility Putility = null;

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.StartProcess);
                Putility = new CUtility(ref moBaton);
                oCDBManager = new CDBManager(ref moBaton);

                // With zero or negative aging days nothing is computed: ExpectedReceiveBackDate
                // keeps the caller's value and the method still returns Success.
                if (iAgingDays > 0)
                {
                    // An order id of 0 or less skips the order lookup, leaving liCalendarId at 0
                    // so that the system calendar is tried.
                    if (iOrderId > 0)
                    {
                        oParams = new DataSet();
                        CSQLManager.MakeParm(ref oParams, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        
                        rc = oCDBManager.GetFieldValue("ORDER_MASTER", "CALENDAR_ID", ref liCalendarId, oParams);
                        if(rc == ReturnCode.QueryError)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.ORDER, 221));
                            return rc;
                        }
                    }

                    if (liCalendarId < 1)
                    {
                        // This lookup's result code is not checked, so only liCalendarId decides
                        // the branch below.
                        rc = oCDBManager.GetFieldValue("SYS_CONFIG", "CALENDAR_ID", ref liCalendarId);
                    }

                    if (liCalendarId > 0)
                    {
                        // Counts the aging days from the release date with the chosen calendar and
                        // writes the resulting date into the ref parameter.
                        rc = Putility.GetCalendarDetails(liCalendarId, Transmittal_Released_On, iAgingDays, CEnumerator.Utilities.DurationType.Days, ref ExpectedReceiveBackDate);
                        if (rc == ReturnCode.Failure)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.UTILITIES, 415));
                            return rc;
                        }
                    }
                    else
                    {
                        // Without any calendar the days are added as plain days: 10 aging days
                        // gives exactly ten days after the release, with the time of day
                        // unchanged.
                        ExpectedReceiveBackDate = Transmittal_Released_On.AddDays(iAgingDays);
                    }
                }

                rc = ReturnCode.Success;
            }
            catch (Exception ex)
            {
                loMessageParam = new List<string>();
                loMessageParam.Add(ex.Message);
                // As in the first method, the last rc is returned unchanged and the message
                // carries the error.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Modules.TRANSMITTAL, 1, loMessageParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EndProcess);
                oDiag = null;
                loMessageParam = null;
                Putility = null;
                oParams = null;
            }

            return rc;
        }
        
    }
}
