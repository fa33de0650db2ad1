/*
 * Loads the stored details of one tender bid as a set of named result tables. GetBidDetails first
 * reads these values from the request properties: the bid id, the origin id, an optional internal
 * revision number and an optional list of wanted sections. It then runs a lookup query to find the
 * bid's current internal revision. If the requested revision matches it, or none is given, it
 * builds the current-data queries; otherwise it builds the revision-specific ones. All chosen
 * queries are keyed by section name in one dictionary and run together in a single GetData call,
 * and the outcome is reported through the shared moBaton message list and ProcessStatus.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_Utilities;

using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Dynamic;

namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Returns the tables produced by the keyed queries. On bad input, a missing bid or an
        /// exception it returns an empty DataResponse and sets moBaton.Messages.ProcessStatus to
        /// -1, so callers must check that status rather than the response alone.
        /// </summary>
        public DataResponse GetBidDetails(DataRequest oDataRequest)
        {
            // The diagnostics helper gets the instance's moBaton by reference, the same context
            // that carries messages and status back to the caller.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager dbManager = null;
            List<string> msgParams = null;
            List<string> lstSQLParams = null;
            Dictionary<string, string> diSQL = null;
            DataResponse oDataResp = new DataResponse();
            string outputQry = string.Empty;
            string sCategory = string.Empty;
            // The three ids default to -1 and keep that value when the property is absent or not a
            // long; they are still sent to the queries as "-1".
            long iBidId = -1;
            long iOriginId = -1;
            long iIntRevNo = -1;
            List<int> requestTables = null;
            CUtility oUtil = null;
            CTools oTools = new CTools(ref moBaton);
            DataSet dsBidDetails = null;
            List<string> lstSQL = null;
            // Starts true so that a request without INT_REV_NO reads the current data.
            bool bLatestIntRev = true;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BIGNNING);
                // This path returns from inside the try, so the finally block still runs and the
                // ENDING diagnosis is logged here too.
                if (oDataRequest == null || oDataRequest.objectProperties == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2));
                    this.moBaton.Messages.ProcessStatus = -1;
                    return oDataResp;
                }
                else
                {
                    requestTables = new List<int>();
                    for (int iProperty = 0; iProperty < oDataRequest.objectProperties.Count; iProperty++)
                    {
                        // Property names are matched case-insensitively by upper-casing. An
                        // unrecognised name is ignored, and a repeated name lets its last valid
                        // value win.
                        if (oDataRequest.objectProperties[iProperty].PROPERTY is string && ((string)oDataRequest.objectProperties[iProperty].PROPERTY).ToUpper() == "BID_ID")
                        {
                            // Only a value held as long is taken; a value of another type, such as
                            // int, leaves the default -1.
                            if (oDataRequest.objectProperties[iProperty].PROPERTY_VALUE is long)
                                iBidId = oDataRequest.objectProperties[iProperty].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[iProperty].PROPERTY is string && ((string)oDataRequest.objectProperties[iProperty].PROPERTY).ToUpper() == "ORIGIN_ID")
                        {
                            if (oDataRequest.objectProperties[iProperty].PROPERTY_VALUE is long)
                                iOriginId = oDataRequest.objectProperties[iProperty].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[iProperty].PROPERTY is string && ((string)oDataRequest.objectProperties[iProperty].PROPERTY).ToUpper() == "INT_REV_NO")
                        {
                            if (oDataRequest.objectProperties[iProperty].PROPERTY_VALUE is long)
                                iIntRevNo = oDataRequest.objectProperties[iProperty].PROPERTY_VALUE;
                        }
                        else if (oDataRequest.objectProperties[iProperty].PROPERTY is string && ((string)oDataRequest.objectProperties[iProperty].PROPERTY).ToUpper() == "TENDER_PROPERTIES")
                        {
                            // TENDER_PROPERTIES carries the TenderBidDetailsProperties section
                            // codes the caller wants; the codes are appended, so repeating the
                            // property merges the lists.
                            if (oDataRequest.objectProperties[iProperty].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                                requestTables.AddRange(oDataRequest.objectProperties[iProperty].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                // An empty section list is turned into null, and null means every section below is
                // fetched.
                if (requestTables != null && requestTables.Count == 0)
                    requestTables = null;
                oUtil = new CUtility(ref moBaton);
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // The client filter criteria become one SQL condition wrapped as " AND ( ...
                    // )", so it can be appended to each query's WHERE clause. It stays empty when
                    // there are no criteria or the built condition is empty.
                    outputQry = oUtil.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (outputQry.Length > 0)
                    {
                        outputQry = " AND " + "( " + outputQry + " )";
                    }
                }
                diSQL = new Dictionary<string, string>();
                lstSQL = new List<string>();
                dbManager = new CDBManager(ref this.moBaton);
                lstSQLParams = new List<string>();
                // Query 56 takes the bid id, then the origin id, and its first row must hold
                // BID_INT_REV_NO, the bid's current internal revision.
                lstSQLParams.Add((iBidId).ToString());
                lstSQLParams.Add((iOriginId).ToString());
                oDataResp = new DataResponse();
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 56, lstSQLParams));
                dsBidDetails = dbManager.GetData(lstSQL, false);
                // If no row is found for this bid and origin, the call ends with message 80 and an
                // empty response, before any section query is built.
                if (dsBidDetails == null || dsBidDetails.Tables.Count == 0 || dsBidDetails.Tables[0].Rows.Count == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 80));
                    this.moBaton.Messages.ProcessStatus = -1;
                    return oDataResp;
                }
                if (dsBidDetails != null && dsBidDetails.Tables.Count > 0 && dsBidDetails.Tables[0].Rows.Count > 0)
                {
                    // Example: a stored revision of 3 with 3 requested keeps the current queries,
                    // while 1 requested switches to the revision queries. With no INT_REV_NO given
                    // (-1) both branches are skipped and the flag stays true. A null stored
                    // revision with a requested revision of 0 or more also selects the revision
                    // queries.
                    if (dsBidDetails.Tables[0].Rows[0]["BID_INT_REV_NO"] != null && dsBidDetails.Tables[0].Rows[0]["BID_INT_REV_NO"] != DBNull.Value && Convert.ToInt32(dsBidDetails.Tables[0].Rows[0]["BID_INT_REV_NO"].ToString()) == iIntRevNo)
                    {
                        bLatestIntRev = true;
                    }
                    else if (iIntRevNo >= 0)
                    {
                        bLatestIntRev = false;
                    }
                }
                // Current-data queries take the bid id and the filter; the header, bid and image
                // queries also get an ORIGIN_ID condition on the TV alias appended after the
                // filter.
                if (bLatestIntRev)
                {
                    // Get Header details
                    if (requestTables == null || requestTables.Contains((int)CEnumerator.TenderBidDetailsProperties.HEADER))
                    {
                        lstSQLParams = new List<string>();
                        lstSQLParams.Add((iBidId).ToString());
                        if (outputQry.Length > 0)
                        {
                            lstSQLParams.Add(outputQry + " AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        else
                        {
                            lstSQLParams.Add(" AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        // The dictionary key names the result table. Dictionary.Add throws on a
                        // duplicate key, which would land in the catch block, so each section key
                        // may be added only once per call.
                        diSQL.Add("BID_HEADER_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 57, lstSQLParams));
                    }

                    // Get BID details
                    if (requestTables == null || requestTables.Contains((int)CEnumerator.TenderBidDetailsProperties.BID))
                    {
                        lstSQLParams = new List<string>();
                        lstSQLParams.Add((iBidId).ToString());
                        if (outputQry.Length > 0)
                        {
                            lstSQLParams.Add(outputQry + " AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        else
                        {
                            lstSQLParams.Add(" AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        diSQL.Add("BID_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 58, lstSQLParams));
                    }

                    // Get BID SPLIT details
                    if (requestTables == null || requestTables.Contains((int)CEnumerator.TenderBidDetailsProperties.BID_SPLIT_UP))
                    {
                        // The split-up query gets only the client filter, with no ORIGIN_ID
                        // condition; an empty string keeps its second parameter slot filled when
                        // there is no filter.
                        lstSQLParams = new List<string>();
                        lstSQLParams.Add((iBidId).ToString());
                        if (outputQry.Length > 0)
                        {
                            lstSQLParams.Add(outputQry);
                        }
                        else
                        {
                            lstSQLParams.Add(string.Empty);
                        }
                        diSQL.Add("BID_SPLIT_UP_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 59, lstSQLParams));
                    }

                    // Get BOM_ITEM_IMAGE details
                    if (requestTables == null || requestTables.Contains((int)CEnumerator.TenderBidDetailsProperties.BOM_ITEM_IMAGES))
                    {
                        lstSQLParams = new List<string>();
                        lstSQLParams.Add((iBidId).ToString());
                        if (outputQry.Length > 0)
                        {
                            lstSQLParams.Add(outputQry + " AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        else
                        {
                            lstSQLParams.Add(" AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        diSQL.Add("BID_BOM_ITEM_IMAGE_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 77, lstSQLParams));
                    }
                }
                else
                {
                    // Get Header latest rev details
                    if (requestTables == null || requestTables.Contains((int)CEnumerator.TenderBidDetailsProperties.HEADER))
                    {
                        // Revision queries take the requested revision number as the second
                        // parameter, so the filter and ORIGIN_ID condition move to the third slot.
                        lstSQLParams = new List<string>();
                        lstSQLParams.Add((iBidId).ToString());
                        lstSQLParams.Add((iIntRevNo).ToString());
                        if (outputQry.Length > 0)
                        {
                            lstSQLParams.Add(outputQry + " AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        else
                        {
                            lstSQLParams.Add(" AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        // The header, bid and image revision queries use 64, 65 and 78 in place of
                        // the current-data 57, 58 and 77.
                        diSQL.Add("BID_HEADER_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 64, lstSQLParams));
                    }

                    // Get BID latest rev details
                    if (requestTables == null || requestTables.Contains((int)CEnumerator.TenderBidDetailsProperties.BID))
                    {
                        lstSQLParams = new List<string>();
                        lstSQLParams.Add((iBidId).ToString());
                        lstSQLParams.Add((iIntRevNo).ToString());
                        if (outputQry.Length > 0)
                        {
                            lstSQLParams.Add(outputQry + " AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        else
                        {
                            lstSQLParams.Add(" AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        diSQL.Add("BID_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 65, lstSQLParams));
                    }

                    // Get BOM_ITEM_IMAGE latest rev details
                    if (requestTables == null || requestTables.Contains((int)CEnumerator.TenderBidDetailsProperties.BOM_ITEM_IMAGES))
                    {
                        lstSQLParams = new List<string>();
                        lstSQLParams.Add((iBidId).ToString());
                        lstSQLParams.Add((iIntRevNo).ToString());
                        if (outputQry.Length > 0)
                        {
                            lstSQLParams.Add(outputQry + " AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        else
                        {
                            lstSQLParams.Add(" AND TV.ORIGIN_ID=" + iOriginId.ToString());
                        }
                        diSQL.Add("BID_BOM_ITEM_IMAGE_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 78, lstSQLParams));
                    }

                    // Get BID SPLIT latest rev details
                    if (requestTables == null || requestTables.Contains((int)CEnumerator.TenderBidDetailsProperties.BID_SPLIT_UP))
                    {
                        lstSQLParams = new List<string>();
                        lstSQLParams.Add((iBidId).ToString());
                        lstSQLParams.Add((iIntRevNo).ToString());
                        if (outputQry.Length > 0)
                        {
                            lstSQLParams.Add(outputQry);
                        }
                        else
                        {
                            lstSQLParams.Add(string.Empty);
                        }
                        // The split-up revision query 66 again omits the ORIGIN_ID condition, as
                        // its current-data counterpart 59 does.
                        diSQL.Add("BID_SPLIT_UP_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 66, lstSQLParams));
                    }
                }
                // Get attachments details
                if (requestTables == null || requestTables.Contains((int)CEnumerator.TenderBidDetailsProperties.ATTACHMENTS))
                {
                    // Attachments use query 60 in both branches, without the revision number or
                    // ORIGIN_ID condition, so they are fetched by bid alone.
                    lstSQLParams = new List<string>();
                    lstSQLParams.Add((iBidId).ToString());
                    if (outputQry.Length > 0)
                    {
                        lstSQLParams.Add(outputQry);
                    }
                    else
                    {
                        lstSQLParams.Add(string.Empty);
                    }
                    diSQL.Add("BID_ATTACHMENTS", CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 60, lstSQLParams));
                }
                // All selected queries run in one GetData call that returns one result per
                // dictionary key. A section list naming no known code leaves the dictionary empty
                // when it reaches this call.
                oDataResp = dbManager.GetData(diSQL, false);
                // Status 1 is set only after the data call returns without throwing.
                moBaton.Messages.ProcessStatus = 1;

            }
            catch (Exception exp)
            {
                // Any exception, including a failed conversion of BID_INT_REV_NO or a query error,
                // is reported as message 1 carrying the exception text, with status -1.
                msgParams = new List<string>();
                msgParams.Add(exp.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, msgParams));
                this.moBaton.Messages.ProcessStatus = -1;
            }

            finally
            {
                // Runs on every exit path, including the early returns, so each BIGNNING diagnosis
                // is paired with an ENDING one.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENDING);
                oDiagnostics = null;
                dbManager = null;
                msgParams = null;
                lstSQLParams = null;
                diSQL = null;
                oUtil = null;
                requestTables = null;
            }

            // After an exception this returns whatever oDataResp held at that point, which is
            // still an empty response, because it is only replaced by the result of the final
            // GetData call.
            return oDataResp;
        }
    }
}
