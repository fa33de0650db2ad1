/*
 * Checks a submitted vendor registration against its template before it is saved. The registration
 * index ID is used to look up the template ID. Four result tables for that template are then
 * loaded in one batch and renamed by position. Each submitted property is then checked in order:
 * it must exist in the template, mandatory ones must carry a value unless the operation is a
 * delete, and Select, MultiSelect and Industry LOV IDs must all appear in their reference table.
 * The first failed check adds one error to moBaton's message list and returns UnknownError;
 * Success comes back only if every property passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.VendorManagement;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CVendorManagement // Main Class Starts 
    {
        #region Validation
        /// <summary>
        /// Returns Success or UnknownError and reports the reason only through moBaton.Messages.
        /// Callers should read the message list rather than expect an exception, because any
        /// exception thrown inside is caught and turned into a MethodFailed message.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageVendorRegistrationTemplate(VendorRegistration oManageVendorRegistrationTemplate)
        {
            // The diagnostics object shares moBaton; Start is logged here and End in the finally
            // block, so every exit path is bracketed.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> Parameters = null;
            List<string> oIDParameter = new List<string>();
            List<SQL> Sqllist = null;
            CDBManager oDBManager = null;
            DataRow[] oDrDataRow = null;
            DataRow[] dr = null;
            DataRow[] drlocation = null;
            DataRow[] drtemplateproperty = null;
            DataSet dsValidate = null;
            DataSet dsvalidations = null;
            int iTemplateID = -1; int iVendorRegisterIndexID = -1;
            string sSpecialisationID = string.Empty;
            string sLocationID = string.Empty;
            string sLovID = string.Empty;
            // The return value starts as UnknownError so that each early return below reports
            // failure without setting it again; only the final step after the loop switches it to
            // Success.
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.UnknownError;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Only the request object and its vendorAuthentication are checked for null here.
                // vendorRegistrationHeader is dereferenced next, and a null there throws into the
                // catch block.
                if (oManageVendorRegistrationTemplate == null || oManageVendorRegistrationTemplate.vendorAuthentication == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)CEnumerator.MessageNumber.InputObjectNULL, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                    return functionReturnValue;
                }
                oDBManager = new CDBManager(ref moBaton);
                // Convert.ToInt32 turns a null index ID into 0, and 0 then drives the TEMPLATE_ID
                // lookup.
                iVendorRegisterIndexID = Convert.ToInt32(oManageVendorRegistrationTemplate.vendorRegistrationHeader.VENDOR_REGISTER_INDEX_ID);
                dsValidate = new DataSet();
                // This builds a one-condition filter, VENDOR_REGISTER_INDEX_ID equal to the given
                // ID, inside dsValidate; GetFieldValue uses it to pick the row whose TEMPLATE_ID
                // is read.
                CSQLManager.MakeParm(ref dsValidate, "VENDOR_REGISTER_INDEX_ID", CEnumerator.DBManager.DataTypes.INT,
                                      iVendorRegisterIndexID.ToString(), CEnumerator.DBManager.DBOperators.Equal);                
                // Only an UnknownError result counts as "record not found". Any other code lets
                // the method continue with whatever iTemplateID now holds, and it starts at -1.
                if (oDBManager.GetFieldValue("VENDOR_REGISTER_INDEX", "TEMPLATE_ID", ref iTemplateID, dsValidate) == CEnumerator.ReturnCode.UnknownError)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.RecordNotFound, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                    return functionReturnValue;
                }
                // Calling .Value on a null VENDOR_REGISTRATION_ID throws
                // InvalidOperationException, which the catch block reports as MethodFailed.
                int iRegistrationID = oManageVendorRegistrationTemplate.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value;

                Sqllist = new List<SQL>();
                Parameters = new List<string>();
                // All four queries share this one parameter list, so each one receives the
                // template ID as its only argument.
                Parameters.Add(iTemplateID.ToString());
                Sqllist.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.SQL.GetTemplatePropertiesByRegistration), Parameter = Parameters });
                Sqllist.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.SQL.GetTemplateMasterPropertyLov), Parameter = Parameters });
                Sqllist.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.SQL.GetQualificationMaster), Parameter = Parameters });
                Sqllist.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, (int)CEnumerator.SQL.GetIndustryMaster), Parameter = Parameters });
                dsvalidations = new DataSet();
                // The tables come back in the order the queries were added, so the renames below
                // rely on exactly four tables in that order; fewer would throw IndexOutOfRange
                // into the catch.
                dsvalidations = oDBManager.GetData(Sqllist, false);
                dsvalidations.Tables[0].TableName = "TEMPLATE_PROPERTIES";
                dsvalidations.Tables[1].TableName = "TEMPLATE_PROPERTY_LOV";
                dsvalidations.Tables[2].TableName = "SPECIALISATION_MASTER";
                dsvalidations.Tables[3].TableName = "LOCATION_MASTER";
                // Without template rows no submitted property could be matched, so this fails at
                // once instead of reporting PropertyNotFound for the first property.
                if (dsvalidations.Tables["TEMPLATE_PROPERTIES"] == null || dsvalidations.Tables["TEMPLATE_PROPERTIES"].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.TemplatePropertiesNotFound, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                    return functionReturnValue;
                }
                // An empty property list skips the loop entirely and the method returns Success.
                for (int i = 0; i < oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty.Count; i++)
                {
                    // The filter is built by string concatenation; for example, PROPERTY_ID 12
                    // yields "PROPERTY_ID =12". Only the first matching row, oDrDataRow[0], is
                    // used below.
                    oDrDataRow = dsvalidations.Tables["TEMPLATE_PROPERTIES"].Select("PROPERTY_ID =" + oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].PROPERTY_ID);
                    if (oDrDataRow == null || oDrDataRow.Length < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.PropertyNotFound, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                        return functionReturnValue;
                    }
                    // A delete skips the mandatory-value checks, but the template-membership and
                    // LOV checks further down still apply to it.
                    if (oManageVendorRegistrationTemplate.vendorRegistrationHeader.OPERATION_ID != (int)CEnumerator.Operations.DeleteVendorRegistration)
                    {
                        // The cast assumes IS_MANDATORY comes back as an int column; any other
                        // stored type throws InvalidCastException. A value of 1 marks the property
                        // as mandatory.
                        int i_IS_MENDATORY = (int)oDrDataRow[0]["IS_MANDATORY"];
                        if (i_IS_MENDATORY.ToString().Equals("1"))
                        {
                            // For a mandatory DateTime, a value that parses to DateTime.MinValue
                            // counts as missing. A string that cannot be parsed throws
                            // FormatException into the catch block.
                            if ((int)oDrDataRow[0]["PROPERTY_TYPE"] == (int)CEnumerator.PropertyType.DateTime &&
                                !string.IsNullOrEmpty(oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].PROPERTY_VALUE) &&
                                Convert.ToDateTime(oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].PROPERTY_VALUE) == DateTime.MinValue)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.NullProperty, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                                return functionReturnValue;
                            }

                            // For a mandatory Checkbox, the value "2" is rejected as missing, just
                            // like an empty value.
                            if ((int)oDrDataRow[0]["PROPERTY_TYPE"] == (int)CEnumerator.PropertyType.Checkbox &&
                                !string.IsNullOrEmpty(oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].PROPERTY_VALUE) &&
                                oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].PROPERTY_VALUE == "2")
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.NullProperty, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                                return functionReturnValue;
                            }
                            // This catch-all applies to every mandatory type: a null or
                            // zero-length value fails. It runs after the type-specific checks, so
                            // an empty DateTime or Checkbox value is rejected here.
                            if (oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].PROPERTY_VALUE == null || oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].PROPERTY_VALUE.Length < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.NullProperty, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                                return functionReturnValue;
                            }
                        }
                    }
                    // The Select check runs only when the property has a non-empty LOV list. A
                    // Select property with no LOV entries passes without any check against
                    // SPECIALISATION_MASTER.
                    if ((int)oDrDataRow[0]["PROPERTY_TYPE"] == (int)CEnumerator.PropertyType.Select &&
                         oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].vendorRegistrationTemplatePropertyLov != null &&
                         oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].vendorRegistrationTemplatePropertyLov.Count > 0)
                    {
                        // Only the LOV entries whose PROPERTY_ID equals this template row's ID are
                        // kept. Entries for other properties in the same list are ignored, and if
                        // none remain the property fails.
                        List<int> LovID = oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].vendorRegistrationTemplatePropertyLov.Where(r => r.PROPERTY_ID == Convert.ToInt32(oDrDataRow[0]["PROPERTY_ID"].ToString())).Select(r => r.LOV_ID).ToList();
                        if (LovID == null || LovID.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.SpecialisationNotPresent, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                            return functionReturnValue;
                        }
                        // The LOV IDs become a comma list inside an IN filter; for example, IDs 4
                        // and 7 give "SPECIALISATION_ID IN (4,7)".
                        sSpecialisationID = String.Join(",", LovID);
                        dr = dsvalidations.Tables["SPECIALISATION_MASTER"].Select("SPECIALISATION_ID IN (" + sSpecialisationID + ")");
                        // The row count must equal the number of submitted IDs, so each ID must
                        // match exactly one master row. For instance, submitting 4 twice returns
                        // one row against a count of 2, and validation fails.
                        if (dr == null || dr.Length != LovID.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.SpecialisationNotPresent, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                            return functionReturnValue;
                        }
                    }

                    // MultiSelect follows the same pattern as Select but checks against
                    // LOCATION_MASTER and reports LocationNotPresent.
                    if ((int)oDrDataRow[0]["PROPERTY_TYPE"] == (int)CEnumerator.PropertyType.MultiSelect &&
                        oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].vendorRegistrationTemplatePropertyLov != null &&
                         oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].vendorRegistrationTemplatePropertyLov.Count > 0)
                    {
                        List<int> LocationID = oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].vendorRegistrationTemplatePropertyLov.Where(r => r.PROPERTY_ID == Convert.ToInt32(oDrDataRow[0]["PROPERTY_ID"].ToString())).Select(r => r.LOV_ID).ToArray().ToList();
                        if (LocationID == null || LocationID.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.LocationNotPresent, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                            return functionReturnValue;
                        }
                        sLocationID = String.Join(",", LocationID);
                        // For example, location IDs 3, 5 and 9 give "LOCATION_ID IN (3,5,9)", and
                        // all three must each be found once.
                        drlocation = dsvalidations.Tables["LOCATION_MASTER"].Select("LOCATION_ID IN (" + sLocationID + ")");
                        if (drlocation == null || drlocation.Length != LocationID.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.LocationNotPresent, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                            return functionReturnValue;
                        }
                    }
                    // Industry properties are checked against TEMPLATE_PROPERTY_LOV by LOV_ID
                    // rather than against a master table, and report IndustryNotPresent.
                    if ((int)oDrDataRow[0]["PROPERTY_TYPE"] == (int)CEnumerator.PropertyType.Industry &&
                        oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].vendorRegistrationTemplatePropertyLov != null &&
                         oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].vendorRegistrationTemplatePropertyLov.Count > 0)
                    {
                        List<int> IndustryID = oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[i].vendorRegistrationTemplatePropertyLov.Where(r => r.PROPERTY_ID == Convert.ToInt32(oDrDataRow[0]["PROPERTY_ID"])).Select(r => r.LOV_ID).ToArray().ToList();
                        if (IndustryID == null || IndustryID.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.IndustryNotPresent, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                            return functionReturnValue;
                        }
                        sLovID = String.Join(",", IndustryID);
                        drtemplateproperty = dsvalidations.Tables["TEMPLATE_PROPERTY_LOV"].Select("LOV_ID IN (" + sLovID + ")");
                        // The equality test fails either way: if a submitted ID is missing, or if
                        // one LOV_ID matches several template LOV rows and the row count exceeds
                        // the number of IDs.
                        if (drtemplateproperty == null || drtemplateproperty.Length != IndustryID.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.VendorManagement, (int)CEnumerator.MessageNumber.IndustryNotPresent, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                            return functionReturnValue;
                        }
                    }
                }
                // Reached only when every submitted property has passed all the checks that apply
                // to it.
                functionReturnValue = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text is passed as the single parameter of the MethodFailed message
                // so it shows in moBaton's messages; the method then returns UnknownError.
                Parameters = new List<string>();
                Parameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)CEnumerator.MessageNumber.MethodFailed, Parameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.UnknownError, null);
                functionReturnValue = CEnumerator.ReturnCode.UnknownError;
            }
            finally
            {
                // This runs on every exit, including the early returns inside the try block, so
                // the End diagnosis is always paired with Start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                //Disposing objects
                oDiagnostics = null;
                Parameters = null;
                oDBManager = null;
                oIDParameter = null;
                Sqllist = null;
                oDrDataRow = null;
                dr = null;
                drlocation = null;
                drtemplateproperty = null;
                dsvalidations = null;
            }
            // Reached after the try or catch block completes; the early returns above have already
            // left with UnknownError.
            return functionReturnValue;
        }
        #endregion
    } // Main Class Ends 
}
