/*
 * Builds and runs one VENDOR_LIST query. Its template (CVendorMgt 30) receives four positional
 * tokens: a context filter, a vendor filter from the request's filter criteria, userFilter, and
 * the text held in finalUrl. Object properties choose the context: a positive TEMPLATE_ID takes
 * precedence, then a positive TENDER_ID, and otherwise the ORDER_ID path is used. On each path,
 * the SPECIALISATION_FILTER, LOCATION_FILTER and PREQUALIFIED_FILTER flags append stored SQL
 * fragments to the context filter, and a flag counts only when it equals 1. CDBManager runs the
 * assembled SQL. Status goes to moBaton, and any exception, including a null request, is logged as
 * an error with DABAccessFailure.
 */
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        public DataResponse GetVendorList(DataRequest getVendorListRequest)
        {
            CDiagnostics objCDiagnostic = new CDiagnostics(ref moBaton);
            List<string> lstMessageTokens = null;
            List<string> lstMessageTokensHEAD = null;
            List<string> lstMessageTokensBODY = null;
            DataResponse dataResponse = null;
            CDBManager ocDBManager = null;
            CUtility ocUtility = null;
            string finalUrl = string.Empty;
            // The ids use -1 to mean "not supplied", and the branches below test them for being
            // greater than 0. The three filter flags start at 0 and take effect only when set to
            // exactly 1.
            long lTemplateID = -1;
            long lTenderID = -1;
            long lOrderID = -1;
            long lFilterLocationID = 0;
            long lFilterSpecialisationID = 0;
            long lFilterPrerequisitesID = 0;
            string orderORTenderFilter = string.Empty;
            string vendorFilter = string.Empty;
            string locationFilter = string.Empty;
            string userFilter = String.Empty;
            string prerequisitesFilter = string.Empty;
            Dictionary<string, string> dicSQL = null;

            try
            {
                objCDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                dataResponse = new DataResponse();
                ocDBManager = new CDBManager(ref moBaton);
                ocUtility = new CUtility(ref moBaton);

                // A null request is thrown rather than returned. It is therefore reported through
                // the catch block with status -1, and the caller gets the empty DataResponse
                // created above.
                if (getVendorListRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CVendorMgt, 2, null /*Replacement text*/, 1));
                }

                #region Set Properties
                // Each name is tested on its own for every entry, so the last entry of each name
                // wins. Values that are not boxed as long are ignored and keep their defaults.
                for (int i = 0; i < getVendorListRequest.objectProperties.Count; i++)
                {
                    if (getVendorListRequest.objectProperties[i].PROPERTY is string && (getVendorListRequest.objectProperties[i].PROPERTY.ToUpper() == "TEMPLATE_ID") && getVendorListRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        lTemplateID = (long)getVendorListRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                    if (getVendorListRequest.objectProperties[i].PROPERTY is string && (getVendorListRequest.objectProperties[i].PROPERTY.ToUpper() == "TENDER_ID") && getVendorListRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        lTenderID = (long)getVendorListRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                    if (getVendorListRequest.objectProperties[i].PROPERTY is string && (getVendorListRequest.objectProperties[i].PROPERTY.ToUpper() == "ORDER_ID") && getVendorListRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        lOrderID = (long)getVendorListRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                    if (getVendorListRequest.objectProperties[i].PROPERTY is string && (getVendorListRequest.objectProperties[i].PROPERTY.ToUpper() == "SPECIALISATION_FILTER") && getVendorListRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        lFilterSpecialisationID = (long)getVendorListRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                    if (getVendorListRequest.objectProperties[i].PROPERTY is string && (getVendorListRequest.objectProperties[i].PROPERTY.ToUpper() == "LOCATION_FILTER") && getVendorListRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        lFilterLocationID = (long)getVendorListRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                    if (getVendorListRequest.objectProperties[i].PROPERTY is string && (getVendorListRequest.objectProperties[i].PROPERTY.ToUpper() == "PREQUALIFIED_FILTER") && getVendorListRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        lFilterPrerequisitesID = (long)getVendorListRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }
                #endregion

                #region Set Filter Condition
                if (getVendorListRequest.filterCriteria != null && getVendorListRequest.filterCriteria.Count > 0)
                {
                    // As in the other lookups, non-empty criteria become " AND ( condition )".
                    // This is token 1 of the final template.
                    vendorFilter = ocUtility.MakeFilterCondition(getVendorListRequest.filterCriteria);

                    if (vendorFilter.Length > 0)
                    {
                        vendorFilter = " AND " + "( " + vendorFilter + " )";
                    }
                }
                if (getVendorListRequest.filterProperties != null && getVendorListRequest.filterProperties.Count > 0)
                {
                    string filterProperty = string.Join(",", getVendorListRequest.filterProperties);
                }
                #endregion

                #region Set Querry
                dicSQL = new Dictionary<string, string>();
                // Only one context branch runs. The template branch has no prerequisites fragment.
                // For example, TEMPLATE_ID 7 with SPECIALISATION_FILTER 1 and LOCATION_FILTER 1
                // gives fragment 31 for 7, a space, then fragment 32 for 7.
                if (lTemplateID > 0)
                {
                    if (lFilterSpecialisationID == 1)
                    {
                        lstMessageTokensBODY = new List<string>();
                        lstMessageTokensBODY.Add(lTemplateID.ToString());
                        orderORTenderFilter = CSQLManager.GetSQL(CEnumerator.Modules.CVendorMgt, 31, lstMessageTokensBODY);
                    }
                    if (lFilterLocationID == 1)
                    {
                        lstMessageTokensBODY = new List<string>();
                        lstMessageTokensBODY.Add(lTemplateID.ToString());
                        locationFilter = CSQLManager.GetSQL(CEnumerator.Modules.CVendorMgt, 32, lstMessageTokensBODY);
                        // Fragments are joined with a single space. When specialisation is off,
                        // the result starts with that space, because orderORTenderFilter is still
                        // empty.
                        orderORTenderFilter = orderORTenderFilter + ' ' + locationFilter;
                    }
                }
                else if (lTenderID > 0)
                {
                    if (lFilterSpecialisationID == 1)
                    {
                        lstMessageTokensBODY = new List<string>();
                        lstMessageTokensBODY.Add(lTenderID.ToString());
                        orderORTenderFilter = CSQLManager.GetSQL(CEnumerator.Modules.CVendorFilter, 28, lstMessageTokensBODY);
                    }
                    if (lFilterLocationID == 1)
                    {
                        lstMessageTokensBODY = new List<string>();
                        lstMessageTokensBODY.Add(lTenderID.ToString());
                        locationFilter = CSQLManager.GetSQL(CEnumerator.Modules.CVendorFilter, 29, lstMessageTokensBODY);
                        orderORTenderFilter = orderORTenderFilter + ' ' + locationFilter;
                    }
                    if (lFilterPrerequisitesID == 1)
                    {
                        lstMessageTokensBODY = new List<string>();
                        lstMessageTokensBODY.Add(lTenderID.ToString());
                        prerequisitesFilter = CSQLManager.GetSQL(CEnumerator.Modules.CVendorFilter, 30, lstMessageTokensBODY);
                        orderORTenderFilter = orderORTenderFilter + ' ' + prerequisitesFilter;
                    }
                }
                else
                {
                    // On this path the specialisation and location fragments take no tokens. Only
                    // the prerequisites fragment uses lOrderID, which is still -1 if ORDER_ID was
                    // not supplied.
                    if (lFilterSpecialisationID == 1)
                    {
                        lstMessageTokensBODY = new List<string>();
                        orderORTenderFilter = CSQLManager.GetSQL(CEnumerator.Modules.CVendorFilter, 107, lstMessageTokensBODY);
                    }
                    if (lFilterLocationID == 1)
                    {
                        lstMessageTokensBODY = new List<string>();
                        locationFilter = CSQLManager.GetSQL(CEnumerator.Modules.CVendorFilter, 108, lstMessageTokensBODY);
                        orderORTenderFilter = orderORTenderFilter + ' ' + locationFilter;
                    }
                    if (lFilterPrerequisitesID == 1)
                    {
                        lstMessageTokensBODY = new List<string>();
                        lstMessageTokensBODY.Add(lOrderID.ToString());
                        prerequisitesFilter = CSQLManager.GetSQL(CEnumerator.Modules.CVendorFilter, 109, lstMessageTokensBODY);
                        orderORTenderFilter = orderORTenderFilter + ' ' + prerequisitesFilter;
                    }
                }

                // The BODY tokens end up in this order: [0] the context filter, [1] the vendor
                // filter, [2] userFilter, [3] finalUrl. An empty string stands in at a position
                // that has no content, so the later tokens keep their places. HEAD is used only to
                // build finalUrl.
                lstMessageTokensBODY = new List<string>();
                lstMessageTokensHEAD = new List<string>();
                if (orderORTenderFilter.Length > 0)
                {
                    lstMessageTokensBODY.Add(orderORTenderFilter.ToString());
                }
                else
                {
                    lstMessageTokensBODY.Add(string.Empty);
                }
                if (vendorFilter.Length > 0)
                {
                    lstMessageTokensBODY.Add(vendorFilter);
                }
                else
                {
                    lstMessageTokensBODY.Add(string.Empty);
                }
                // The template path fills positions 2 and 3 with empty strings. The tender and
                // order paths fill them with the user fragment and an id-specific piece.
                if (lTemplateID > 0)
                {
                    lstMessageTokensBODY.Add(string.Empty);
                    lstMessageTokensBODY.Add(string.Empty);
                }
                else if (lTenderID > 0)
                {
                    // GetSQL is called here without tokens. The tender id goes only into the HEAD
                    // list for template 31 of CVendorFilter.
                    userFilter = CSQLManager.GetSQL(CEnumerator.Modules.CVendorFilter, 32);
                    lstMessageTokensBODY.Add(userFilter);
                    lstMessageTokensHEAD.Add(lTenderID.ToString());
                    finalUrl = CSQLManager.GetSQL(CEnumerator.Modules.CVendorFilter, 31, lstMessageTokensHEAD);
                    lstMessageTokensBODY.Add(finalUrl);
                }
                else
                {
                    // The fallback path uses template 110 with lOrderID, even when the order id
                    // was never supplied and is still -1.
                    userFilter = CSQLManager.GetSQL(CEnumerator.Modules.CVendorFilter, 32);
                    lstMessageTokensBODY.Add(userFilter);
                    lstMessageTokensHEAD.Add(lOrderID.ToString());
                    finalUrl = CSQLManager.GetSQL(CEnumerator.Modules.CVendorFilter, 110, lstMessageTokensHEAD);
                    lstMessageTokensBODY.Add(finalUrl);
                }

                dicSQL.Add("VENDOR_LIST", CSQLManager.GetSQL(CEnumerator.Modules.CVendorMgt, 30, lstMessageTokensBODY));
                #endregion

                dataResponse = new DataResponse();
                // This replaces both DataResponse instances created earlier with the result that
                // GetData returns.
                dataResponse = ocDBManager.GetData(dicSQL, false, null);
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                lstMessageTokens = new List<string>();
                lstMessageTokens.Add(ex.Message);
                // Every exception is recorded as an Err message with ReturnCode.DABAccessFailure,
                // whether it came from the database or from the null-request throw.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CVendorMgt, 1, lstMessageTokens, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Err, null, CEnumerator.ReturnCode.DABAccessFailure, null);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // The Stop diagnosis matches the Start at entry and runs on every exit, because it
                // sits in the finally block.
                objCDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                objCDiagnostic = null;
                lstMessageTokens = null;
                lstMessageTokensBODY = null;
                ocUtility = null;
            }

            return dataResponse;
        }
    }
}
