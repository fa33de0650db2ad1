/*
 * Validates the properties a caller submits for a vendor prequalification against the template
 * that the stored prequalification detail points to, and returns Good or Error. It first reads the
 * detail row to get its TEMPLATE_ID. It then loads that template's properties, property LOVs and
 * the specialisation and location master lists into one DataSet. Each submitted property is
 * checked against its template row. Every failure adds one message to moBaton.Messages and returns
 * at once, so only the first problem found is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_DataContract.VendorManagement;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;



using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        /// <summary>
        /// Errors are reported through moBaton.Messages rather than thrown. Callers should read the
        /// messages when the result is Error.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManagePrequalificationProperties(VendorPrequalification oVendorPrequalification)
        {
            // Starts as Error so that every early return and the catch block report failure. Only
            // the line after the loop sets Good.
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Error;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> p_oReplacementsStringList = null;
            CUtility oUtility = null;
            DataSet oPrequalificationTemplate;
            List<string> p_oTableNameList = null;
            List<SQL> oTableAndSQLList = null;
            int iTemplateID=-1;
            DataSet oTemplatePropertyDataSet = null;
            DataRow[] aTemplateProperty = null;
            // Holds the IS_MANDATORY value of the property being checked; -1 means nothing has
            // been read yet.
            int iPropertyIsMandatory = -1;
            try
            {
                // The finally block makes the matching leave-method call, so it runs on every
                // return path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterLeaveMethod);

                oDBManager = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);

                CTools oTools = new CTools(ref moBaton);
                // A missing request or a missing property list is rejected before any database
                // work.
                if(oVendorPrequalification ==null || oVendorPrequalification.vendorPrequalificationProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, 2), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);

                    return returnCode;
                }

                // ValidateInputData adds its own messages, so nothing more is added here.
                if (oUtility.ValidateInputData(oVendorPrequalification.vendorPrequalificationProperties) == CEnumerator.ReturnCode.Error)
                {
                    return returnCode;
                }

                p_oReplacementsStringList = new List<string>();
                p_oTableNameList = new List<string>();

                oPrequalificationTemplate = new DataSet();
                // vendorPrequalificationDetail is not null-checked. If it is null, the exception
                // is caught below and reported as a general error.
                p_oReplacementsStringList.Add(oVendorPrequalification.vendorPrequalificationDetail.PREQUALIFICATION_DTL_ID.ToString());
                p_oTableNameList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.VENDORMANAGEMENT, (int)CEnumerator.SQLIDVendorManagement.GetVendorPrequalificationDetail, p_oReplacementsStringList), "TEMPLATE_ID"));


                // The query text built above is the only entry in the list passed to GetData.
                oPrequalificationTemplate = oDBManager.GetData(p_oTableNameList, false);




                // No detail row means the prequalification detail ID does not exist, so there is
                // no template to validate against.
                if (oPrequalificationTemplate == null || oPrequalificationTemplate.Tables.Count < 1 || oPrequalificationTemplate.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, 34), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);
                    return returnCode;
                }

                // If TEMPLATE_ID is empty or not numeric, TryParse sets iTemplateID to 0, not -1.
                // The property query then runs for template 0 and finds no rows, which fails at
                // the check below.
                int.TryParse(oPrequalificationTemplate.Tables[0].Rows[0]["TEMPLATE_ID"].ToString(),out iTemplateID);


                oTableAndSQLList = new List<SQL>();
                p_oReplacementsStringList = new List<string>();
                p_oReplacementsStringList.Add(iTemplateID.ToString());

                // The four queries are named so that later code can read each table by name. The
                // first two are filtered by the template ID, and the two master lists are loaded
                // whole.
                oTableAndSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.VENDORMANAGEMENT, (int)CEnumerator.SQLIDVendorManagement.GetVendorTemplatePropertyDetailsByTemplateID, p_oReplacementsStringList), TableName = "TEMPLATE_PROPERTIES" });
                oTableAndSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.VENDORMANAGEMENT, (int)CEnumerator.SQLIDVendorManagement.GetVendorTemplatePropertyLOVDetailsByTemplateID, p_oReplacementsStringList), TableName = "TEMPLATE_PROPERTY_LOV" });
                oTableAndSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.VENDORMANAGEMENT, (int)CEnumerator.SQLIDVendorManagement.VENDORPORTAL_GetSpecilisations), TableName = "SPECIALISATION_MASTER" });
                oTableAndSQLList.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.VENDORMANAGEMENT, (int)CEnumerator.SQLIDVendorManagement.LOCATION_GetLocations), TableName = "LOCATION_MASTER"});

                oTemplatePropertyDataSet = new DataSet();
                oTemplatePropertyDataSet = oDBManager.GetData(oTableAndSQLList, false);

                // A template with no properties cannot match any submitted property, so it is
                // rejected before the loop.
                if (oTemplatePropertyDataSet == null || oTemplatePropertyDataSet.Tables.Count < 1 || oTemplatePropertyDataSet.Tables["TEMPLATE_PROPERTIES"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, CMsgCodes.ERR_VENDORMNGT_UPD_INVALID_PREQ_EVALTEMPLATEPROPERTYID), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);

                    return returnCode;
                }
               
                // If the submitted list is empty and ValidateInputData accepted it, the loop does
                // nothing and the result is Good.
                for (int iTempCounter = 0; iTempCounter < oVendorPrequalification.vendorPrequalificationProperties.Count; iTempCounter++)
                {
                   
                    // The PROPERTY_ID is put straight into the DataTable filter expression. A
                    // submitted property that is not in the template yields no rows and stops
                    // validation.
                    aTemplateProperty = oTemplatePropertyDataSet.Tables["TEMPLATE_PROPERTIES"].Select("PROPERTY_ID = " + oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].PROPERTY_ID);
                    if (aTemplateProperty == null || aTemplateProperty.Length < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, CMsgCodes.ERR_VENDORMNGT_UPD_VERIFY_PREQ_EVALTP_PROPERTIES_EXISTS), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);
                        return returnCode;
                    }
                    // For a Detail_View operation the flag is not read again. It keeps -1 on the
                    // first property, or the value from the previous property after that.
                    if( oVendorPrequalification.vendorPrequalificationDetail.OPERATION_ID != (int)StaticParameter.OperationID.Detail_View)
                    {
                        int.TryParse(Convert.ToString(aTemplateProperty[0]["IS_MANDATORY"]), out iPropertyIsMandatory);
                    }
                    // A mandatory property with a null or empty value is rejected, whatever its
                    // type.
                    if (iPropertyIsMandatory == (int)StaticParameter.PROPERTY_IS_MANDATORY.YES && string.IsNullOrEmpty(oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].PROPERTY_VALUE ) )
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, CMsgCodes.ERR_VENDORMNGT_UPD_CANNOT_BLANK), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);
                        return returnCode;
                    }
                    // For a mandatory date, a value that parses to DateTime.MinValue counts as
                    // blank. A string that cannot be parsed as a date makes Convert.ToDateTime
                    // throw, which the catch block reports.
                    if (iPropertyIsMandatory == (int)StaticParameter.PROPERTY_IS_MANDATORY.YES && Convert.ToInt32(aTemplateProperty[0]["PROPERTY_TYPE"]) == (int)StaticParameter.PROPERTYTYPE.DATE)
                    {
                        if (!string.IsNullOrEmpty(oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].PROPERTY_VALUE) && Convert.ToDateTime(oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].PROPERTY_VALUE) == DateTime.MinValue)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, CMsgCodes.ERR_VENDORMNGT_UPD_CANNOT_BLANK), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);
                            return returnCode;
                        }
                    }
                    else if (iPropertyIsMandatory == (int)StaticParameter.PROPERTY_IS_MANDATORY.YES && Convert.ToInt32(aTemplateProperty[0]["PROPERTY_TYPE"]) == (int)StaticParameter.PROPERTYTYPE.DROPDOWN && !string.IsNullOrEmpty(oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].PROPERTY_VALUE) && oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].PROPERTY_VALUE == "2")
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, CMsgCodes.ERR_VENDORMNGT_UPD_CANNOT_BLANK), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);
                        return returnCode;
                    }
                    else if (iPropertyIsMandatory != (int)StaticParameter.PROPERTY_IS_MANDATORY.YES && Convert.ToInt32(aTemplateProperty[0]["PROPERTY_TYPE"]) == (int)StaticParameter.PROPERTYTYPE.DATE)
                    {
                        // For an optional date the same MinValue test applies, but the value is
                        // cleared instead of rejected.
                        if (!string.IsNullOrEmpty(oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].PROPERTY_VALUE) && Convert.ToDateTime(oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].PROPERTY_VALUE) == DateTime.MinValue)
                        {
                            // This changes the caller's object, so later steps see an empty string
                            // rather than the MinValue date text.
                            oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].PROPERTY_VALUE = string.Empty;
                        }
                    }

                    // The multi-select checks run after the value checks above, so one property
                    // can be checked by both.
                    if (Convert.ToInt32(aTemplateProperty[0]["PROPERTY_TYPE"]) == (int)StaticParameter.PROPERTYTYPE.MULTISELECT_DROPDOWN)
                    {
                        // A mandatory specialisation multi-select needs at least one LOV entry.
                        if (iPropertyIsMandatory == (int)StaticParameter.PROPERTY_IS_MANDATORY.YES && (oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs == null || oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs.Count <1))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, CMsgCodes.ERR_VENDORMNGT_UPD_SPECIALIZATION_PROPERTY_SELECT), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);
                            return returnCode;
                        }
                        else if ((oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs != null && oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs.Count > 0) && (oTemplatePropertyDataSet.Tables["SPECIALISATION_MASTER"].Select($"SPECIALISATION_ID IN ( {String.Join(",", oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs.Select(x => x.LOV_ID).ToList())} )").Count() != (oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs.Count)))
                        {
                            // The selected LOV_IDs are joined into an IN filter on
                            // SPECIALISATION_MASTER, and the number of matching rows must equal
                            // the number of LOVs. Example: LOVs 4, 9 and 12 with only 4 and 9 in
                            // the master give 2 rows against 3 LOVs, so the property is rejected.
                            // LOVs 5 and 5 give 1 row against 2 LOVs, so duplicates are rejected
                            // as well.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, CMsgCodes.ERR_VENDORMNGT_UPD_SPECIALIZATION_PROPERTY_SELECT), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);
                            return returnCode;
                        }
                    }
                    else if (Convert.ToInt32(aTemplateProperty[0]["PROPERTY_TYPE"]) == (int)StaticParameter.PROPERTYTYPE.LOCATION_MULTISELECT_DROPDOWN)
                    {
                        // Location multi-selects follow the same rules as specialisations, but are
                        // checked against LOCATION_MASTER and report their own message.
                        if (iPropertyIsMandatory == (int)StaticParameter.PROPERTY_IS_MANDATORY.YES && (oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs == null || oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs.Count < 1))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, CMsgCodes.ERR_VENDORMNGT_UPD_LOCATION_PROPERTY_SELECT), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);
                            return returnCode;
                        }
                        // An optional location property with no LOVs is accepted. Any LOVs that
                        // are supplied must all exist.
                        if (oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs != null && oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs.Count > 0)
                        {
                            // The row count is compared with the LOV count, so an unknown or
                            // repeated LOCATION_ID makes the two numbers differ.
                            if(oTemplatePropertyDataSet.Tables["LOCATION_MASTER"].Select($"LOCATION_ID IN ( {String.Join(",", oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs.Select(x => x.LOV_ID).ToList())} )").Count() != (oVendorPrequalification.vendorPrequalificationProperties[iTempCounter].vendorPrequalificationPropertyLOVs.Count))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VENDORMANAGEMENT, CMsgCodes.ERR_VENDORMNGT_UPD_LOCATION_PROPERTY_SELECT), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);
                                return returnCode;
                            }
                        }
                    }                    
                }
                // Reached only after every submitted property has passed all of its checks.
                returnCode = CEnumerator.ReturnCode.Good;
            }
            catch (Exception oEX)
            {
                // Any exception, including a failed date conversion or a null table or detail
                // reference, ends here. Its text becomes the replacement value for the general
                // utilities message, and the method returns Error.
                p_oReplacementsStringList = new List<string>();
                p_oReplacementsStringList.Add(oEX.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 1, p_oReplacementsStringList), "", (int)CEnumerator.ReturnCode.Error, -1, "", (int)CEnumerator.MessageType.Information);
            }
            finally
            {
                // This runs before every return, including the early ones inside the loop, so the
                // diagnostics enter and leave calls stay paired.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.LeavingMethodwithObjectsinitialised);
                oDiagnostics = null;
                oDBManager = null;
                p_oReplacementsStringList = null;
                oUtility = null;
            }
            return returnCode;
        }
    }
}
