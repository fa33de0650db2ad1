/*
 * Loads one vendor's view of a tender. It reads the tender ID, the vendor (ORIGIN_ID), the
 * revision and a list of wanted dataset codes from the request. It first queries the tender
 * header, and only if a header row exists does it build a named set of SQL statements that are run
 * together into one response. The header query fixes the revision used by every later query, so it
 * must run before the statements are built. Errors and status go to the shared moBaton message
 * list rather than being thrown.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Services;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Linq;

namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// Returns the batched query result, or an empty response when the request, the header
        /// lookup or a later step fails. Callers tell these cases apart through moBaton.Messages,
        /// since the catch block adds an error message but does not change ProcessStatus.
        /// </summary>
        public DataResponse GetTenderVendorDetails(DataRequest oDataRequest)
        {

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> loReplacementParams = null;
            List<string> oParams = null;
            Dictionary<string, string> oSqlStatementsDict = null;
            DataResponse oDataResponse = new DataResponse();
            string lsFilterCond = string.Empty;
            // -1 marks an ID the request did not supply; it is still sent to the queries as "-1".
            long lnTenderID = -1;
            long lnVendorID = -1;
            // The request value is only a fallback: the header row's INT_REV_NO overwrites it
            // whenever that column is non-empty.
            int lnIntRevNo = -1;
            int lnTenderStatus = -1;
            // Holds the dataset codes asked for by TENDER_PROPERTIES; null after parsing means
            // every dataset is built.
            List<int> oRequestedDatasets = null;
            CUtility oUtility = null;
            CTools oTools = new CTools(ref moBaton);
            DataSet oHeaderDataSet = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);
                if (oDataRequest == null || oDataRequest.objectProperties == null)
                {
                    // A null request or a null property list fails at once with module message 2
                    // and status Failed, before any database work.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ProgramError, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.Status.Failed;
                    return oDataResponse;
                }

                oRequestedDatasets = new List<int>();
                //Start - set default params
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    // Property names are matched case-insensitively via ToUpper. The value is
                    // taken only when it arrives boxed as a long, so an int or string value leaves
                    // the default -1 in place.
                    if (oDataRequest.objectProperties[i].PROPERTY != null && oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper().Equals("TENDER_ID"))
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lnTenderID = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else if (oDataRequest.objectProperties[i].PROPERTY != null && oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper().Equals("ORIGIN_ID"))
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lnVendorID = (long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else if (oDataRequest.objectProperties[i].PROPERTY != null && oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper().Equals("INT_REV_NO"))
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            // The boxed value must be unboxed as long first; casting a boxed long
                            // straight to int would throw an InvalidCastException.
                            lnIntRevNo = (int)(long)oDataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }
                    else if (oDataRequest.objectProperties[i].PROPERTY != null && oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper().Equals("TENDER_PROPERTIES"))
                    {
                        // The value is converted to a list of longs only as a type test. It is
                        // then read again as a list of ints so the codes can be matched with
                        // Contains against the int literals below. Example: [1, 3] selects the
                        // detail and BOQ datasets.
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            oRequestedDatasets.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }
                //end - set default params
                if (oRequestedDatasets.Count == 0)
                {
                    // An empty list becomes null, so the checks below treat "nothing requested" as
                    // "everything requested".
                    oRequestedDatasets = null;
                }
                oUtility = new CUtility(ref moBaton);
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    lsFilterCond = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (lsFilterCond.Length > 0)
                    {
                        // Example: filter text X becomes " AND ( X )", ready to be appended to the
                        // conditions of the SQL returned by CSQLManager.GetSQL.
                        lsFilterCond = " AND " + "( " + lsFilterCond + " )";
                    }
                }

                //Build GetSQL Statements dictionary
                //Get tender sql
                oSqlStatementsDict = new Dictionary<string, string>();
                List<string> loTables = new List<string>();
                oDBManager = new CDBManager(ref moBaton);
                oParams = new List<string>();
                //first get sql to fill header dataset
                oParams.Add(lnVendorID.ToString());
                oParams.Add(lnTenderID.ToString());
                oDataResponse = new DataResponse();
                loTables.Add(CSQLManager.GetSQL((int)CEnumerator.Modules.TENDER, (int)CEnumerator.TENDER.SelectTenderHeader, oParams));
                // The header is fetched on its own, before the dictionary batch, because its
                // revision value is needed to build the other statements.
                oHeaderDataSet = oDBManager.GetData(loTables);
                if (oHeaderDataSet == null || oHeaderDataSet.Tables.Count == 0 || oHeaderDataSet.Tables[0].Rows.Count == 0)
                {
                    // No header row for this vendor and tender ends the call with module message 3
                    // and status Failed. The response returned is the empty one just created.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 3, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ProgramError, null);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.Status.Failed;
                    return oDataResponse;
                }
                //get tender revision and status
                if (oHeaderDataSet != null && oHeaderDataSet.Tables.Count > 0 && oHeaderDataSet.Tables[0].Rows.Count > 0)
                {
                    // Empty columns are skipped. A non-numeric value sets the variable to 0,
                    // because int.TryParse writes 0 when parsing fails.
                    if (oHeaderDataSet.Tables[0].Rows[0]["TENDER_STATUS"].ToString().Length > 0)
                    {
                        int.TryParse(oHeaderDataSet.Tables[0].Rows[0]["TENDER_STATUS"].ToString(), out lnTenderStatus);
                    }
                    if (oHeaderDataSet.Tables[0].Rows[0]["INT_REV_NO"].ToString().Length > 0)
                    {
                        // The same holds for the revision: a non-numeric INT_REV_NO sets it to 0,
                        // and that value then goes into every revision-based query below.
                        int.TryParse(oHeaderDataSet.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out lnIntRevNo);
                    }
                }
                //get sql to fill tender detail dataset in response
                if (oRequestedDatasets == null || oRequestedDatasets.Contains(1))
                {
                    oParams = new List<string>();
                    oParams.Add(lnTenderID.ToString());
                    oParams.Add(lnIntRevNo.ToString());
                    if (lsFilterCond.Length > 0)
                    {
                        // Only the detail query narrows by vendor. The vendor clause follows any
                        // filter, e.g. " AND ( X ) AND TV.ORIGIN_ID=42"; with no filter it is just
                        // " AND TV.ORIGIN_ID=42".
                        oParams.Add(lsFilterCond + " AND TV.ORIGIN_ID=" + lnVendorID.ToString());
                    }
                    else
                    {
                        oParams.Add(" AND TV.ORIGIN_ID=" + lnVendorID.ToString());
                    }
                    // The fourth parameter is the language-specific name of the DESCRIPTION
                    // column, obtained from CTools.
                    oParams.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                    oSqlStatementsDict.Add("TENDER_DETAILS", CSQLManager.GetSQL((int)CEnumerator.Modules.TENDER, (int)CEnumerator.TENDER.SelectTender, oParams));
                }
                //get sql to fill tender specialisation dataset in response
                if (oRequestedDatasets == null || oRequestedDatasets.Contains(6))
                {
                    oParams = new List<string>();
                    oParams.Add(lnTenderID.ToString());
                    oParams.Add(lnIntRevNo.ToString());
                    if (lsFilterCond.Length > 0)
                    {
                        oParams.Add(lsFilterCond);
                    }
                    else
                    {
                        // An empty string is still added so the statement always receives its
                        // third parameter in the same position.
                        oParams.Add(string.Empty);
                    }
                    oSqlStatementsDict.Add("TENDER_SPECIALISATION", CSQLManager.GetSQL((int)CEnumerator.Modules.TENDER, (int)CEnumerator.TENDER.SelectTenderSpecialisation, oParams));
                }
                //get sql to fill tender location in response
                if (oRequestedDatasets == null || oRequestedDatasets.Contains(7))
                {
                    oParams = new List<string>();
                    oParams.Add(lnTenderID.ToString());
                    oParams.Add(lnIntRevNo.ToString());
                    if (lsFilterCond.Length > 0)
                    {
                        oParams.Add(lsFilterCond);
                    }
                    else
                    {
                        oParams.Add(string.Empty);
                    }
                    oSqlStatementsDict.Add("TENDER_LOCATION", CSQLManager.GetSQL((int)CEnumerator.Modules.TENDER, (int)CEnumerator.TENDER.SelectTenderLocation, oParams));
                }
                //get sql to fill tender attachment dataset in response
                if (oRequestedDatasets == null || oRequestedDatasets.Contains(2))
                {
                    oParams = new List<string>();
                    oParams.Add(lnTenderID.ToString());
                    oParams.Add(lnIntRevNo.ToString());
                    if (lsFilterCond.Length > 0)
                    {
                        oParams.Add(lsFilterCond);
                    }
                    else
                    {
                        oParams.Add(string.Empty);
                    }
                    oSqlStatementsDict.Add("TENDER_ATTACHMENTS", CSQLManager.GetSQL((int)CEnumerator.Modules.TENDER, (int)CEnumerator.TENDER.SelectTenderAttachments, oParams));
                }
                //get sql to fill tender BOQ dataset in response
                if (oRequestedDatasets == null || oRequestedDatasets.Contains(3))
                {
                    oParams = new List<string>();
                    oParams.Add(lnTenderID.ToString());
                    oParams.Add(lnIntRevNo.ToString());
                    if (lsFilterCond.Length > 0)
                    {
                        oParams.Add(lsFilterCond);
                    }
                    else
                    {
                        oParams.Add(string.Empty);
                    }
                    oSqlStatementsDict.Add("TENDER_BOQ_DETAILS", CSQLManager.GetSQL((int)CEnumerator.Modules.TENDER, (int)CEnumerator.TENDER.SelectTenderBOQ, oParams));
                    // Both BOQ statements reuse the same parameter list: tender ID, revision and
                    // filter.
                    oSqlStatementsDict.Add("TENDER_ITEM_RATE_SPLITUP", CSQLManager.GetSQL((int)CEnumerator.Modules.TENDER, (int)CEnumerator.TENDER.SelectTenderBOQRateSplitup, oParams));
                }
                //get sql to fill tender BID dataset in response
                if (oRequestedDatasets == null || oRequestedDatasets.Contains(8))
                {
                    // The bid query takes only the tender ID and vendor ID; neither the revision
                    // nor the filter condition applies to it.
                    oParams = new List<string>();
                    oParams.Add(lnTenderID.ToString());
                    oParams.Add(lnVendorID.ToString());
                    oSqlStatementsDict.Add("TENDER_BID", CSQLManager.GetSQL((int)CEnumerator.Modules.TENDER, (int)CEnumerator.TENDER.SelectTenderBID, oParams));
                }
                //get sql to fill BOQ image dataset in response
                if (oRequestedDatasets == null || oRequestedDatasets.Contains(9))
                {
                    oParams = new List<string>();
                    oParams.Add(lnTenderID.ToString());
                    oParams.Add(lnIntRevNo.ToString());
                    if (lsFilterCond.Length > 0)
                    {
                        oParams.Add(lsFilterCond);
                    }
                    else
                    {
                        oParams.Add(string.Empty);
                    }
                    oSqlStatementsDict.Add("TENDER_BOQ_IMAGE_DETAILS", CSQLManager.GetSQL((int)CEnumerator.Modules.TENDER, (int)CEnumerator.TENDER.SelectTenderBOQImages, oParams));
                }
                // All collected statements run in one call, keyed by the names above, and their
                // results replace the empty response.
                oDataResponse = oDBManager.GetData(oSqlStatementsDict);
                moBaton.Messages.ProcessStatus = (int)CEnumerator.Status.Success;
            }
            catch (Exception ex)
            {
                loReplacementParams = new List<string>();
                loReplacementParams.Add(ex.Message);
                // Any exception is reported as module message 1 carrying the exception text.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, loReplacementParams), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.ProgramError, null);
            }
            finally
            {
                // This runs on every exit path, including the early returns, so the entry trace is
                // always paired with an exit trace.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);
                oDiag = null;
                oDBManager = null;
                loReplacementParams = null;
                oParams = null;
                oSqlStatementsDict = null;
                oUtility = null;
                oRequestedDatasets = null;
            }
            return oDataResponse;
        }
    }
}
