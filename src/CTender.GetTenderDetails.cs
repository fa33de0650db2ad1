/*
 * Builds and runs one batch of read queries for a single revision of a tender. The tender id, an
 * optional internal revision number and an optional list of data kinds come from the request's
 * property list. When no revision is given, it is looked up from TENDER_DTL, and any filter
 * criteria become an extra AND clause. If no kinds are given, or any of six guarded kinds is asked
 * for, the caller must first pass the ViewTenderDetails team permission check. Each requested kind
 * then adds one or more named SQL texts to a dictionary, which CDBManager.GetData runs in one
 * call, and the outcome is reported through moBaton's messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Diagnostics;
using System.Linq;

using Wrench_DataContract.Utilities;


using Wrench_FileManager;

using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;

using Wrench_Shared;

using Wrench_Utilities;


using Modules = Wrench_Shared.CEnumerator.Modules;

namespace PelvaNix
{
    public partial class CTender
    {
        /// <summary>
        /// On the early exits the caller gets an empty DataResponse with ProcessStatus -1. After an
        /// exception the catch only adds a message, and the response is returned as it stood.
        /// </summary>
        public DataResponse GetTenderDetails(DataRequest ogetTenderDetailsRequest)
        {
            // Start is paired with the End call in the finally block, so diagnostics close on
            // every exit, early returns included.
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            List<string> lstMessageData = null;
            List<string> lstQuery = null;
            Dictionary<string, string> dctQueries = null;
            DataResponse oResponseData = null;
            string strSQLSpecs = string.Empty;
            string strFilterData = string.Empty;
            string strMessage = string.Empty;
            // Stays -1 unless a TENDER_ID property arrives boxed as long or int. The empty-id
            // check further down rejects that case.
            long nTenderID = -1;
            // -1 means no revision was supplied, and it triggers the lookup of the stored
            // INT_REV_NO before any query is built.
            long nIntRevNo = -1L;
            string strTenderID = string.Empty;
            CUtility oCUtility = null;
            // Null means every data kind is fetched. Each block below tests either null or
            // membership in this list.
            List<int> mnTypeOFData = null;
            CTools theTools = new CTools(ref moBaton);
            DataSet oParms = null;
            // Filled by reference from GetFieldValue and then copied into nIntRevNo.
            int nReply = -1;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                mnTypeOFData = null;
                oResponseData = new DataResponse();
                // A missing request or property list gets message 2 and status -1, the same
                // outcome as a missing tender id.
                if ((ogetTenderDetailsRequest == null) || (ogetTenderDetailsRequest.objectProperties == null))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDER, 2), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponseData;
                }
                // Extract the information from the request object
                for (int index = 0; (index < ogetTenderDetailsRequest.objectProperties.Count); index++)
                {
                    // Names are matched case-insensitively, and only long or int values are taken.
                    // If a name repeats, the last matching entry wins.
                    if ((ogetTenderDetailsRequest.objectProperties[index].PROPERTY is string)
                               && (((string)(ogetTenderDetailsRequest.objectProperties[index].PROPERTY)).ToUpper() == "TENDER_ID"))
                    {
                        if ((ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE is long)
                               || (ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE is int))
                        {
                            // The value is assigned without a cast, so an int value widens to long
                            // here.
                            nTenderID = ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE;
                        }
                    }
                    // The TENDER_PROPERTIES test below is the else of this INT_REV_NO test, so
                    // each property name is tried against INT_REV_NO before TENDER_PROPERTIES.
                    if ((ogetTenderDetailsRequest.objectProperties[index].PROPERTY is string)
                                && (((string)(ogetTenderDetailsRequest.objectProperties[index].PROPERTY)).ToUpper() == "INT_REV_NO"))
                    {
                        if ((ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE is long)
                               || (ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE is int))
                        {
                            nIntRevNo = ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE;
                        }
                    }
                    else
                    if ((ogetTenderDetailsRequest.objectProperties[index].PROPERTY is string)
                                && (((string)(ogetTenderDetailsRequest.objectProperties[index].PROPERTY)).ToUpper() == "TENDER_PROPERTIES"))
                    {
                        // TENDER_PROPERTIES accepts a single number, a List<int> or a value that
                        // ToObject can convert. Each form replaces any earlier list rather than
                        // adding to it. For example, a value of 3 gives the list [3].
                        if ((ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE is long)
                               || (ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE is int))
                        {
                            mnTypeOFData = new List<int>();
                            mnTypeOFData.Add((int)(ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE));
                        }
                        else
                        if (ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE is List<int>)
                        {
                            mnTypeOFData = new List<int>();
                            // mnTypeOFData now refers to the request's own list instance, so the
                            // Contains checks below read that list.
                            mnTypeOFData = ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE;
                        }
                        else
                        if ((ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE.ToObject<List<long>>() is List<long>))
                        {
                            mnTypeOFData = new List<int>();
                            mnTypeOFData.AddRange(ogetTenderDetailsRequest.objectProperties[index].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }
                // Only a positive id produces strTenderID. For example, an id of 0 or -1 leaves it
                // empty, and the request is rejected further down.
                if (nTenderID > 0)
                {
                    strTenderID = nTenderID.ToString();
                }

                oCDBManager = new CDBManager(ref moBaton);

                // This lookup runs before the empty-id check below, using whatever nTenderID holds
                // at this point.
                if (nIntRevNo == -1)
                {
                    oParms = new DataSet();
                    // The id is passed as a non-empty string parameter compared with EQUALTO
                    // against TENDER_ID.
                    CSQLManager.MakeParm(ref oParms, "TENDER_ID", CEnumerator.DBManager.DataTypes.NONEMPTYSTRING, nTenderID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    oCDBManager.GetFieldValue("TENDER_DTL", "INT_REV_NO", ref nReply, oParms);
                    // nIntRevNo takes whatever GetFieldValue left in nReply, which is -1 if the
                    // call did not change it.
                    nIntRevNo = nReply;
                }

                oCUtility = new CUtility(ref moBaton);

                if (ogetTenderDetailsRequest.filterCriteria != null && ogetTenderDetailsRequest.filterCriteria.Count > 0)
                {
                    // MakeFilterCondition turns the request's criteria into a condition string. An
                    // empty result adds nothing to the queries.
                    strFilterData = oCUtility.MakeFilterCondition(ogetTenderDetailsRequest.filterCriteria);
                    if (strFilterData.Length > 0)
                    {
                        // The condition is wrapped so the SQL text can append it after its own
                        // conditions. For example, "A = 1" becomes " AND ( A = 1 )".
                        strFilterData = " AND " + "( " + strFilterData + " )";
                    }
                }

                if (string.IsNullOrEmpty(strTenderID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDER, 2), "", -1, -1, "", 1);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponseData;
                }

                // Requests that ask only for TenderDetails, TenderSpecialization or TenderLocation
                // skip the permission check. A null list always goes through it.
                if ((mnTypeOFData == null)
                      || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.QuotationRequestDetails))
                      || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.BillOfQuantityItems))
                      || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.VendorDetails))
                      || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.BidSettings))
                      || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.TenderManagementTeamDetails))
                      || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.TenderBidEvaluatorDetails))
                      )
                {
                    Debug.Print("CTender::GetTenderDetails::Checking permissions");

                    // Only a result of -1 denies access. Convert.ToInt32 throws for an id above
                    // Int32.MaxValue, and that ends in the catch.
                    if (
                              ((int)CanUserDoThisOperation(
                                        Convert.ToInt32(nTenderID),
                                        CEnumerator.Tender.TeamOperationsPermission.ViewTenderDetails) == -1)
                        )
                    {
                        // Only the status is set here, and the empty response goes back without
                        // running any query.
                        moBaton.Messages.ProcessStatus = -1;
                        Debug.Print("CTender::GetTenderDetails::Checking permissions");
                        return oResponseData;
                    }
                }

                // Each key is added by at most one block, and Dictionary.Add would throw if a key
                // were added twice.
                dctQueries = new Dictionary<string, string>();

                if ((mnTypeOFData == null)
                    || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.TenderDetails)))
                {
                    // Parameters are positional for GetSQL template 2: tender id, revision, filter
                    // clause or an empty string, then the language field. The empty string keeps
                    // the later positions fixed.
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    // GetLanguageSpecificField supplies the DESCRIPTION column name for the
                    // current language, which becomes the fourth parameter.
                    lstQuery.Add(theTools.GetLanguageSpecificField("DESCRIPTION"));
                    dctQueries.Add("TENDER_DETAILS", CSQLManager.GetSQL(Modules.TENDER, 2, lstQuery));
                }

                // Tender Specialization
                if ((mnTypeOFData == null)
                     || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.TenderSpecialization)))
                {
                    // Template 4 takes the same first three parameters, with no language field.
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    dctQueries.Add("TENDER_SPECIALISATION", CSQLManager.GetSQL(Modules.TENDER, 4, lstQuery));
                }

                if ((mnTypeOFData == null)
                     || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.TenderLocation)))
                {
                    // Template 5 for locations uses the same three-parameter layout.
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    dctQueries.Add("TENDER_LOCATION", CSQLManager.GetSQL(Modules.TENDER, 5, lstQuery));
                }

                // Tender Attachments
                if ((mnTypeOFData == null)
                     || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.QuotationRequestDetails)))
                {
                    // Attachments are fetched under the QuotationRequestDetails kind. There is no
                    // separate kind for them.
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    dctQueries.Add("TENDER_ATTACHMENTS", CSQLManager.GetSQL(Modules.TENDER, 6, lstQuery));
                }

                // Bill of Quantity
                if ((mnTypeOFData == null)
                     || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.BillOfQuantityItems)))
                {
                    // The bill-of-quantity kind adds two queries: the items from template 7 and
                    // the rate split-up from template 26.
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    lstQuery.Add(theTools.GetLanguageSpecificField("DESCRIPTION"));
                    dctQueries.Add("BOQ_DETAILS", CSQLManager.GetSQL(Modules.TENDER, 7, lstQuery));
                    // A new list is built because the item query's list holds four entries, while
                    // template 26 takes only the first three.
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    dctQueries.Add("BOQ_ITEM_RATE_SPLITUP", CSQLManager.GetSQL(Modules.TENDER, 26, lstQuery));
                }

                // Vendor Details
                if ((mnTypeOFData == null)
                     || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.VendorDetails)))
                {
                    // The vendor kind adds three queries: details (template 8, with the language
                    // field), specialisation (24) and locations (25).
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    lstQuery.Add(theTools.GetLanguageSpecificField("DESCRIPTION"));
                    dctQueries.Add("VENDOR_DETAILS", CSQLManager.GetSQL(Modules.TENDER, 8, lstQuery));

                    // Vendor Specialization
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    dctQueries.Add("VENDOR_SPECIALISATION", CSQLManager.GetSQL(Modules.TENDER, 24, lstQuery));

                    // Vendor Locations
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    dctQueries.Add("VENDOR_LOCATION", CSQLManager.GetSQL(Modules.TENDER, 25, lstQuery));
                }

                // Bid Settings
                if ((mnTypeOFData == null)
                    || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.BidSettings)))
                {
                    // The bid-settings kind also brings the distribution list from template 3.
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    dctQueries.Add("BID_SETTINGS", CSQLManager.GetSQL(Modules.TENDER, 9, lstQuery));

                    // Distribution List
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    dctQueries.Add("DISTRIBUTION_LIST", CSQLManager.GetSQL(Modules.TENDER, 3, lstQuery));
                }

                // Tender TeamList
                if ((mnTypeOFData == null)
                    || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.TenderManagementTeamDetails)))
                {
                    // The management team list comes from template 127, using the three-parameter
                    // layout.
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    dctQueries.Add("TENDER_MANAGEMENT_TEAM_DETAILS", CSQLManager.GetSQL(Modules.TENDER, 127, lstQuery));
                }

                // Tender Bid Evaluators
                if ((mnTypeOFData == null)
                    || (mnTypeOFData.Contains((int)CEnumerator.Tender.DataType.TenderBidEvaluatorDetails)))
                {
                    // Bid evaluators come from template 128, using the three-parameter layout.
                    lstQuery = new List<string>();
                    lstQuery.Add(nTenderID.ToString());
                    lstQuery.Add(nIntRevNo.ToString());
                    if (strFilterData.Length > 0)
                    {
                        lstQuery.Add(strFilterData);
                    }
                    else
                    {
                        lstQuery.Add(string.Empty);
                    }
                    dctQueries.Add("TENDER_BID_EVALUATORS", CSQLManager.GetSQL(Modules.TENDER, 128, lstQuery));
                }

                // All collected queries run in one GetData call. If the kind list matched none of
                // the blocks, the dictionary passed is empty.
                oResponseData = oCDBManager.GetData(dctQueries);
                // Status 1 is set only after GetData returns without throwing.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception oException)
            {
                // The exception text becomes the parameter of message 1. The exception is not
                // rethrown and ProcessStatus is not changed here, so callers must read the baton.
                lstMessageData = new List<string>();
                lstMessageData.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.TENDER, 1, lstMessageData), "", -1, -1, "", 1);
            }
            finally
            {
                // The End diagnosis runs on the early returns as well as on normal and failed
                // completion.
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End); oCDiagnostics = null;
                oCDBManager = null;
                lstMessageData = null;
                lstQuery = null;
                dctQueries = null;
                oCUtility = null;
            }

            return oResponseData;
        }
    }
}
