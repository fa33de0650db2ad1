/*
 * Fetches the DPR log rows for one WBS item between two dates and returns them as a DataResponse.
 * Values are read from the request's property list, an optional filter is turned into an AND
 * clause, and a configured display-style setting chooses one of two SQL fragments. These values
 * are filled into stored SQL template 391 and run through CDBManager.GetData. Problems are
 * recorded in moBaton.Messages, and a null request or an exception raised before GetData returns
 * leaves the result null.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using System.Data.SqlClient;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;


using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        #region "DPR Report log"

        /// <summary>
        /// DPR Report log created between a date range
        /// </summary> 
        public DataResponse GetDPRReportlog(DataRequest oGetDPRReportlog)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBMgr = null;
            CUtility oUtility = null;
            List<string> oSQLParameters = null;
            List<string> oParameters = null;
            Dictionary<string, string> oQueryCollection = null;
            DataResponse oResponse = null;
            List<long> oList = null;

            string sSQL = string.Empty;
            string sFilterCondition = string.Empty;

            CTools oTools = new CTools(ref moBaton);
            DataSet oDS = new DataSet();
            Dictionary<string, int> oFieldSize = null;
            List<string> oValues = null;

            DateTime oFromDate = DateTime.MinValue;
            DateTime oToDate = DateTime.MinValue;
            string sFromDate = string.Empty;
            string sToDate = string.Empty;

            // Stays -1 when the request has no WBS_ID of type long, and "-1" is then written into
            // the query.
            long lWBSId = -1;
            string sFrom = string.Empty;
            string sTo = string.Empty;

            string sSQLBankName = string.Empty;
            List<string> oAliasNames = null;
            CUtility oUtil = new CUtility(ref moBaton);

            string sSQLWhereConditions = string.Empty;

            int iWBSLevelDisplayStyle = -1;
            string sSQLCase = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis();

                oDBMgr = new CDBManager(ref moBaton);
                // A null request adds message 2, sets status -1 and returns null; the finally
                // block still runs on the way out.
                if (oGetDPRReportlog == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz, 2), string.Empty, -1, -1, string.Empty, 1);
                    moBaton.Messages.ProcessStatus = -1;
                    goto Cleanup;
                }

                //**********************To EXTRACT PARAMETER VALUES*****************************************
                //WBS_ID
                for (int i = 0; i < oGetDPRReportlog.objectProperties.Count; i++)
                {
                    // Property names match without regard to case, but a value counts only if it
                    // is exactly a long or a DateTime, so an int WBS_ID is ignored. If a name
                    // appears twice, the later entry wins.
                    if (oGetDPRReportlog.objectProperties[i].PROPERTY is string)
                    {
                        if (oGetDPRReportlog.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("WBS_ID") && oGetDPRReportlog.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lWBSId = oGetDPRReportlog.objectProperties[i].PROPERTY_VALUE;
                        }
                        if (oGetDPRReportlog.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("FROM_DATE") && oGetDPRReportlog.objectProperties[i].PROPERTY_VALUE is DateTime)
                        {
                            oFromDate = oGetDPRReportlog.objectProperties[i].PROPERTY_VALUE;
                            // The invariant culture keeps the text as four-digit year, slashes,
                            // then a 24-hour time, whatever the thread culture is; a missing date
                            // leaves an empty string in the query.
                            sFromDate = oFromDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        if (oGetDPRReportlog.objectProperties[i].PROPERTY.ToString().ToUpper().Equals("TO_DATE") && oGetDPRReportlog.objectProperties[i].PROPERTY_VALUE is DateTime)
                        {
                            oToDate = oGetDPRReportlog.objectProperties[i].PROPERTY_VALUE;
                            sToDate = oToDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }

                oUtility = new CUtility(ref moBaton);
                if (oGetDPRReportlog.filterCriteria != null && oGetDPRReportlog.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtility.MakeFilterCondition(oGetDPRReportlog.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        // A filter text such as X becomes " AND ( X )" so it can be appended after
                        // the query's own conditions.
                        sFilterCondition = " " + "AND" + " " + "(" + " " + sFilterCondition + " " + ")";
                    }
                }
                oQueryCollection = new Dictionary<string, string>();
                oAliasNames = new List<string>();

                #region "DPR_LOG"

                // If the setting is not read, the value stays -1 and the default branch is taken.
                oDBMgr.GetFieldValue("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWBSLevelDisplayStyle, null);
                oAliasNames = new List<string>();
                oAliasNames.Add("WD.");
                // Style 1 selects fragment 357; style 0 and any other value select 356, with "WD."
                // as the table alias.
                switch (iWBSLevelDisplayStyle)
                {
                    case 0:
                        sSQLCase = CSQLManager.GetSQL(CEnumerator.Modules.Biz, 356, oAliasNames);
                        break;
                    case 1:
                        sSQLCase = CSQLManager.GetSQL(CEnumerator.Modules.Biz, 357, oAliasNames);
                        break;
                    default:
                        sSQLCase = CSQLManager.GetSQL(CEnumerator.Modules.Biz, 356, oAliasNames);
                        break;
                 
                }
               
                // The order is fixed: WBS id, from date, to date, the style fragment, then the
                // filter. The empty string at 176 keeps the fifth slot filled when there is no
                // filter.
                oAliasNames = new List<string>();
                oAliasNames.Add(lWBSId.ToString());
                oAliasNames.Add(sFromDate);
                oAliasNames.Add(sToDate);
                // Single quotes in the fragment are swapped for a marker string before it is
                // placed into template 391.
                oAliasNames.Add(sSQLCase.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                if (sFilterCondition.Length > 0)
                {
                    oAliasNames.Add(sFilterCondition);
                }
                else
                {
                    oAliasNames.Add(string.Empty);
                }
                
               
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Biz, 391, oAliasNames);

                // The key "DPR_LOG" names the query within the collection passed to GetData.
                oQueryCollection.Add("DPR_LOG", sSQL);

                #endregion

                oResponse = new DataResponse();
                oDBMgr = new CDBManager(ref moBaton);

                oResponse = oDBMgr.GetData(oQueryCollection, false);
                // Status 1 is set only after GetData returns; the catch path does not change the
                // status.
                moBaton.Messages.ProcessStatus = 1;


            }
            catch (Exception ex)
            {
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                // The exception text is passed into message 1, and oResponse keeps whatever value
                // it had when the exception was thrown.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz, 1, oParameters, 1), string.Empty, -1, -1, string.Empty, 1);
                goto Cleanup;
            }
            finally
            {
                // Closes the diagnosis started at 101 on every path, including both goto exits.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBMgr = null;
                oParameters = null;
                oAliasNames = null;
                oUtility = null;
            }
        Cleanup:

            return oResponse;
        }

        #endregion

    }

}
