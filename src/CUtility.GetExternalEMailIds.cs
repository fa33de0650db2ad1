/*
 * Runs four utility operations on the shared baton: a beta-distribution request, an external
 * e-mail address lookup, a view-content read and a date conversion to an order's time zone. The
 * beta wrapper unpacks its request into plain values and passes them to an overload that fills a
 * DataTable, then wraps that table in a DataResponse. The other three go through CDBManager with
 * SQL taken from CSQLManager, and GetViewContent also copies a file out of the vault and reads it.
 * The first three report failures by adding an error message to moBaton.Messages, but
 * ConvertDateToProjectTimeZone has no catch, so its exceptions reach the caller.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract_Utilities = Wrench_DataContract.Utilities;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using System.IO;
using Wrench_SQLBank;
using Newtonsoft.Json;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Copies each request field into a local, casts the integer type, interval and criteria
        /// codes to their enums, and calls the overload, which fills oDataTable by ref. The caller
        /// gets a populated DataResponse only when the overload answers SUCCESS. A null request or
        /// any other return code yields the empty DataResponse built at the start; only the null
        /// case adds a message here.
        /// </summary>
        public DataResponse BetaDistribution(BetaDistribution oBetaDistribution)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            List<String> oParameters = null;
            double dAlpha;
            double dBeta;
            DateTime dStartTime, dEndTime;
            CEnumerator.Task.BetaDistibutionType oBetaType;
            CEnumerator.Task.BetaTimeInterval oBetaInterval;
            CEnumerator.Task.BetaDistributionCriteria oBetaCriteria;
            int iDayOfWeek;
            DateTime dDistributionDate;
            decimal dValueToBeDistributed;
            decimal dValueToBeAdded;
            DataTable oDataTable = new DataTable();
            // Stays -1 when the request carries no DAY and is handed on unchanged to the overload.
            int iDay = -1;
            DataSet oDataSet = null;
            DataResponse oDataResponse = new DataResponse();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleAction);

                if (oBetaDistribution == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.Task.ReturnCodes.INVALID_INPUT, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UOE);
                    return oDataResponse;
                }

                dAlpha = oBetaDistribution.ALPHA;
                dBeta = oBetaDistribution.BETA;
                dStartTime = oBetaDistribution.START_DATE;
                dEndTime = oBetaDistribution.END_DATE;
                dValueToBeDistributed = oBetaDistribution.VALUE_TO_BE_DISTRIBUTED;
                dValueToBeAdded = oBetaDistribution.VALUE_TO_BE_ADDED;
                oBetaType = (CEnumerator.Task.BetaDistibutionType)oBetaDistribution.BETA_TYPE;
                oBetaInterval = (CEnumerator.Task.BetaTimeInterval)oBetaDistribution.BETA_INTERVAL;
                oBetaCriteria = (CEnumerator.Task.BetaDistributionCriteria)oBetaDistribution.BETA_DISTRIBUTION_CRITERIA;
                iDayOfWeek = oBetaDistribution.DAY_OF_WEEK;
                if (oBetaDistribution.DISTRIBUTION_DATE != null)
                {
                    dDistributionDate = oBetaDistribution.DISTRIBUTION_DATE.Value;
                }
                else
                {
                    // A missing distribution date falls back to the server's local current time,
                    // so results can differ between calls made at different moments.
                    dDistributionDate = DateTime.Now;
                }

                if (oBetaDistribution.DAY != null)
                {
                    iDay = oBetaDistribution.DAY.Value;
                }

                // The overload writes its rows into oDataTable through the ref parameter; the
                // table is read only after a SUCCESS answer.
                if (BetaDistribution(dAlpha, dBeta, dStartTime, dEndTime, oBetaType, oBetaInterval, oBetaCriteria, iDayOfWeek, dDistributionDate, dValueToBeDistributed, dValueToBeAdded, ref oDataTable,iDay) == CEnumerator.ReturnCode.SUCCESS)
                {
                    oDataSet = new DataSet();
                    oDataSet.Tables.Add(oDataTable);

                    oDataResponse = new DataResponse();
                    // The conversion's result replaces the instance created on the line above.
                    oDataResponse = this.ConvertDataSetToDataResponse(oDataSet);
                }
            }
            catch (Exception oException)
            {
                oParameters = new List<String>();
                oParameters.Add(oException.Message);
                // Any exception from unpacking, casting or the overload is turned into a
                // BETA_DISTRIBUTE_FAILED message carrying the exception text, and the empty
                // response is returned.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.Task.ReturnCodes.BETA_DISTRIBUTE_FAILED, oParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UOE);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleActionCompleted);
                oDiagnostics = null;
                oParameters = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Returns the stored external addresses for an e-mail object, under the result key
        /// MAIL_DETAILS. The lookup runs only when the request names the e-mail object type. Any
        /// other type yields an empty response that still counts as processed. A null request or
        /// property list throws inside the try, which records FAILED_OBJECT_ID_FETCH and sets
        /// ProcessStatus to -1.
        /// </summary>
        public DataResponse GetExternalEMailIds(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            List<String> oParameters = null;
            List<String> oFlatParameters = null;

            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet oDataSet = new DataSet();

            long lObjectType = -1;
            long lObjectId = -1;
            string sFolderType = string.Empty;
            DataResponse oDataResponse = new DataResponse();
            Dictionary<String, String> oSQLTable = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleAction);

                #region "Validate the input"
                for (int indx = 0; indx < oDataRequest.objectProperties.Count; ++indx)
                {
                    // Property names match case-insensitively through ToUpper, but a value counts
                    // only when it is boxed as Int64. For example, 5L is taken, while a boxed int
                    // 5 is skipped and leaves the default -1. When a name repeats, the last
                    // matching entry wins.
                    if (oDataRequest.objectProperties[indx].PROPERTY.ToUpper() == "OBJECT_TYPE" && (oDataRequest.objectProperties[indx].PROPERTY_VALUE is Int64))
                    {
                        lObjectType = (long)oDataRequest.objectProperties[indx].PROPERTY_VALUE;

                    }
                    else if (oDataRequest.objectProperties[indx].PROPERTY.ToUpper() == "OBJECT_ID" && (oDataRequest.objectProperties[indx].PROPERTY_VALUE is Int64))
                    {
                        lObjectId = (long)oDataRequest.objectProperties[indx].PROPERTY_VALUE;

                    }
                }
                #endregion

                oSQLTable = new Dictionary<string, string>();
                // Both sides are cast to int before comparing, so a type value outside the int
                // range is truncated first.
                if ((int)lObjectType == (int)Wrench_Shared.CEnumerator.Objects.E_MAIL)
                {
                    oFlatParameters = new List<string>();
                    // When no OBJECT_ID was supplied, the SQL receives the text "-1".
                    oFlatParameters.Add(lObjectId.ToString());

                    oSQLTable.Add("MAIL_DETAILS", CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_Shared.CEnumerator.BizLogic.ObjectOperationId.EXTERNAL_EMAIL_ADDRESS, oFlatParameters));
                    oDataResponse = oDBManager.GetData(oSQLTable, false);
                }

                // Set after the try body completes, whether or not a query ran.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                oParameters = new List<string>();
                oParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)Wrench_Shared.CEnumerator.BizLogic.ReturnCodes.FAILED_OBJECT_ID_FETCH, oParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UOE);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleActionCompleted);
                oDiagnostics = null;
                oParameters = null;
                oDBManager = null;
                oFlatParameters = null;
                oUtility = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// RC starts as UOE and becomes SUCCESS only at the end of the try. Every early return and
        /// every exception therefore reports UOE to the caller. A FILE_ID of zero or less is not an
        /// error: sViewContent comes back empty with SUCCESS. Unlike the other methods, this one
        /// sends no ModuleAction diagnosis at the start, only the completion call.
        /// </summary>
        public CEnumerator.ReturnCode GetViewContent(Int32 iViewID, ref string sViewContent)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            List<String> oParameters = new List<String>();
            CEnumerator.ReturnCode RC = CEnumerator.ReturnCode.UOE;
            DataSet oDBParameters = null;
            String sViewIcon = String.Empty;
            Int32 iFileId = -1;
            string sDestinationFilePath = string.Empty;
            string sDirectoryPath = string.Empty;
            try
            {
                CDBManager oDBManager = new CDBManager(ref this.moBaton);
                oDBParameters = new DataSet();
                CSQLManager.MakeParm(ref oDBParameters, "VIEW_ID", CEnumerator.DBManager.DataTypes.INTEGER, iViewID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
              
                // A view that is not found is a failed lookup: GetFieldValue answers Failure when no row matches, as CUtility.ValidateGetDueDate compares (UOE is never given).
                if (oDBManager.GetFieldValue<int>("VIEW_HEADER", "FILE_ID", ref iFileId, oDBParameters) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VIEW, (int)CEnumerator.View.ReturnCodes.VIEW_CONTENT_FETCH_FAILED, oParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UOE);
                    return RC;
                }

                // Cleared only after a successful lookup, so on lookup failure the caller's string
                // keeps whatever it held.
                sViewContent = "";
                if (iFileId > 0)
                {
                    CDocument oDocument = new CDocument(ref moBaton);
                 
                    // A failed vault copy returns UOE without adding a message of its own.
                    if (oDocument.CopyFromVault(iFileId, moBaton.iServerId, ref sDestinationFilePath, null) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        return RC;
                    }

                    if (!string.IsNullOrEmpty(sDestinationFilePath))
                    {
                        CFileManager oFileManager = new CFileManager(ref moBaton);
                        sDirectoryPath = oFileManager.GetTempFilePath();
                        // Only the file name is taken from the returned destination path; the read
                        // happens in the temp directory. For example, a destination ending in
                        // view.xml is read as view.xml inside GetTempFilePath().
                        sDirectoryPath = Path.Combine(sDirectoryPath, Path.GetFileName(sDestinationFilePath));
                        // ReadAllText loads the whole file into memory.
                        sViewContent = System.IO.File.ReadAllText(sDirectoryPath);
                    }
                }
                RC = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception oException)
            {
                oParameters = new List<String>();
                oParameters.Add(oException.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VIEW, (int)CEnumerator.View.ReturnCodes.VIEW_FETCH_FAILED, oParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UOE);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleActionCompleted);
                oDiagnostics = null;
                oParameters = null;
            }

            return RC;
        }

        /// <summary>
        /// Reads the time zone attached to the order's routing and re-expresses IN_DATE, taken as
        /// local server time, in that zone. The result is year/month/day with a 24-hour time,
        /// followed by the zone code in parentheses with no space. Exceptions are not caught here:
        /// the finally block still logs completion, and then the exception reaches the caller.
        /// </summary>
        public string ConvertDateToProjectTimeZone(ConvertToProjectTimeZone oConvertToProjectTimeZone)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            string outputString = string.Empty;
            List<string> oParameters = new List<String>();
            System.Data.DataSet oDataSet = null;
            string sTimeZoneId = string.Empty;
            string sTimeZoneCode = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleAction);

                outputString = oConvertToProjectTimeZone.IN_DATE.ToString();

                CDBManager oDBManager = new CDBManager(ref this.moBaton);
                oDataSet = new System.Data.DataSet();
                //Fetch Details

                oDataSet = new System.Data.DataSet();
                oParameters = new List<String>();
                oParameters.Add(oConvertToProjectTimeZone.ORDER_ID.ToString());

                //Data Fetch
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, (int)Wrench_Shared.CEnumerator.BizLogic.ObjectOperationId.GET_ROUTING_TIME_ZONE, oParameters), false);

                // Only the first row is used; further rows for the same order are ignored.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    sTimeZoneId = oDataSet.Tables[0].Rows[0]["TIME_ZONE_ID"].ToString();
                    sTimeZoneCode = oDataSet.Tables[0].Rows[0]["TIME_ZONE_CODE"].ToString();
                }
                // The zone id read from the database is the target of the conversion despite the
                // variable name; it must be an id the server's system time-zone list knows.
                TimeZoneInfo sourceTimeZone = TimeZoneInfo.FindSystemTimeZoneById(sTimeZoneId);
                // TimeZoneInfo.Local is the source zone, so IN_DATE is interpreted in the server's
                // own local time.
                DateTime targetTime = TimeZoneInfo.ConvertTime(oConvertToProjectTimeZone.IN_DATE, TimeZoneInfo.Local, sourceTimeZone);
                outputString = targetTime.ToString("yyyy/MM/dd HH:mm:ss") + "(" + sTimeZoneCode + ")";

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ModuleActionCompleted);
                oDiagnostics = null;
                oDataSet = null;
            }

            return outputString;

        }
    }
}
