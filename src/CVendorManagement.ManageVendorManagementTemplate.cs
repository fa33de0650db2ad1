/*
 * Builds vendor-management data from two sources and fills DataSets or DataResponses for the
 * caller, recording every failure as a message on the shared moBaton.
 * ManageVendorManagementTemplate reads a template's header properties from the database. It
 * matches them by name against the properties and list values read from an uploaded template file,
 * and returns both as a two-table DataSet. GetPrequalificationDetails takes a prequalification id
 * and an optional list of section numbers from the request. It queues one named query per selected
 * section, all sharing one optional filter, and runs them together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Radar = Wrench_MessageBank.CMsgManager;
using Wrench_Shared;

using Xl = Wrench_Utilities.CDiagnostics;
using Wrench_Utilities;
using MessageBank = Wrench_MessageBank.CMsgManager;
using Wrench_SQLBank;

namespace PelvaNix {
    public partial class CVendorManagement {
        /// <summary>
        /// Returns Success only when the template header exists and the file reads with rows. Table
        /// 0 of oDsVendorManagement then holds property values and table 1 holds list values, both
        /// keyed by template and property id.
        /// </summary>
        public CEnumerator.ReturnCode ManageVendorManagementTemplate(string sFileURL, int iTemplateId, ref DataSet oDsVendorManagement) {
            // Only the assignment near the end sets Success, so every early return and the catch
            // block report CriticalError.
            CEnumerator.ReturnCode functionReturnValue = CEnumerator.ReturnCode.CriticalError;
            Xl oDiagnostics = new Xl(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CDocument oDocument = new CDocument(ref moBaton);

            DataSet oTempDataset = new DataSet();

            DataSet oDSTemplateProperties = new DataSet();
            CMaster oMaster = new CMaster(ref moBaton);

            List<string> oParamsList = null;
            List<string> oSQL = null;
            List<string> oVendorManagementActions = null;



            DataTable oDtVendorManagementData = null;
            DataTable oDTVendorManagementPropertyValues = null;

            List<string> oUniqueSpecialization = null;
            int iRowCount = 0;
            DataRow dr = null;
            DataRow[] dr1 = null;

            int iPropertyId = 0;

            try {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initializiation);

                // A missing id or URL returns before the ref DataSet is replaced, so the caller's
                // DataSet is left untouched.
                if (iTemplateId < 1 || string.IsNullOrEmpty(sFileURL)) {
                    moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.VendorManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CriticalError, null);
                    return functionReturnValue;
                }

                // From here the caller's ref DataSet is a fresh one. A later failure still hands
                // back these tables, empty or partly filled.
                oDsVendorManagement = new DataSet();

                // Table 0 gets one row per header property found in the file. The columns are
                // untyped, so the stored ids land in them as strings.
                oDtVendorManagementData = new DataTable();
                oDtVendorManagementData.Columns.Add("TEMPLATE_ID");
                oDtVendorManagementData.Columns.Add("PROPERTY_ID");
                oDtVendorManagementData.Columns.Add("PROPERTY_VALUE");
                oDtVendorManagementData.Columns.Add("PROPERTY_INFO");

                oDsVendorManagement.Tables.Add(oDtVendorManagementData);

                // Table 1 gets one row per list value of a matched property, repeating the
                // template and property ids.
                oDTVendorManagementPropertyValues = new DataTable();
                oDTVendorManagementPropertyValues.Columns.Add("TEMPLATE_ID");
                oDTVendorManagementPropertyValues.Columns.Add("PROPERTY_ID");
                oDTVendorManagementPropertyValues.Columns.Add("LOV_ID");
                oDTVendorManagementPropertyValues.Columns.Add("LOV_VALUE");

                oDsVendorManagement.Tables.Add(oDTVendorManagementPropertyValues);

                oSQL = new List<string>();

                // ******Template Properties SQL********
                oParamsList = new List<string>();
                // The template id is the single positional parameter for this query.
                oParamsList.Add(iTemplateId.ToString());
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, 3, oParamsList)); //'Fetches vendor template header 

                oTempDataset = oDBManager.GetData(oSQL, false);
                // A header query with no rows adds message 63, and the file is never read.
                if (oTempDataset == null || oTempDataset.Tables.Count == 0 || (oTempDataset.Tables[0].Rows.Count == 0)) {
                    moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.VendorManagement, 63), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CriticalError, null);
                    return functionReturnValue;
                }

                // Read vendor management template file and validate masters

                if (oMaster.ReadVendorManagementTemplateFile(sFileURL, ref oDSTemplateProperties, ref oVendorManagementActions, false) != CEnumerator.ReturnCode.Success) {
                    moBaton.Messages.AddRange(oVendorManagementActions);
                    return functionReturnValue;
                }

                // The file can read successfully yet hold no rows. This exit returns CriticalError
                // without adding any message of its own.
                if (oDSTemplateProperties == null || oDSTemplateProperties.Tables.Count == 0 || (oDSTemplateProperties.Tables[0].Rows.Count == 0)) {
                    return functionReturnValue;
                }


                // The loop is driven by the header rows. File rows whose names are not in the
                // header are never looked at.
                int.TryParse(oTempDataset.Tables[0].Rows.Count.ToString(), out iRowCount);
                for (int i = 0; i < iRowCount; i++) {
                    // Names are matched with a DataTable.Select filter. Doubling single quotes
                    // keeps the literal valid, so a name like O'Neil becomes 'O''Neil'.
                    dr1 = oDSTemplateProperties.Tables[0].Select("TEMPLATE_PROPERTY_NAME='" + oTempDataset.Tables[0].Rows[i]["TEMPLATE_PROPERTY_NAME"].ToString().Replace("'", "''") + "'");

                    // A header property missing from the file is skipped, and so are its list
                    // values.
                    if (dr1.Count() != 0) {
                        // If the id text does not parse, TryParse leaves iPropertyId at 0, and
                        // that 0 is what gets stored.
                        int.TryParse(oTempDataset.Tables[0].Rows[i]["TEMPLATE_PROPERTY_ID"].ToString(), out iPropertyId);

                        dr = oDsVendorManagement.Tables[0].NewRow();
                        dr["TEMPLATE_ID"] = iTemplateId;
                        dr["PROPERTY_ID"] = iPropertyId;
                        // When the file repeats a property name, only the first matching row
                        // supplies the value and info.
                        dr["PROPERTY_VALUE"] = dr1[0]["TEMPLATE_PROPERTY_VALUE"];
                        dr["PROPERTY_INFO"] = dr1[0]["TEMPLATE_PROPERTY_INFO"];
                        oDsVendorManagement.Tables[0].Rows.Add(dr);

                        dr1 = null;

                        // This needs a second table in the file DataSet. Without one, the indexing
                        // throws and the catch block turns it into message 1.
                        dr1 = oDSTemplateProperties.Tables[1].Select("TEMPLATE_PROPERTY_NAME='" + oTempDataset.Tables[0].Rows[i]["TEMPLATE_PROPERTY_NAME"].ToString().Replace("'", "''") + "'");

                        if (dr1.Count() != 0) {
                            // Each matching list row becomes its own output row. For example,
                            // three list rows for property 7 give three rows with PROPERTY_ID 7.
                            for (int j = 0; j < dr1.Count(); j++) {
                                dr = oDsVendorManagement.Tables[1].NewRow();
                                dr["TEMPLATE_ID"] = iTemplateId;
                                dr["PROPERTY_ID"] = iPropertyId;
                                dr["LOV_ID"] = dr1[j]["LOV_ID"];
                                dr["LOV_VALUE"] = dr1[j]["LOV_VALUE"];
                                oDsVendorManagement.Tables[1].Rows.Add(dr);
                            }
                        }

                    }
                }

                functionReturnValue = CEnumerator.ReturnCode.Success;

            } catch (Exception oGeneralException) {
                // The exception text is passed as the substitution list for message 1. The return
                // stays CriticalError, and the ref DataSet may already hold some rows.
                oUniqueSpecialization = new List<string>();
                oUniqueSpecialization.Add(oGeneralException.Message);

                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.VendorManagement, 1, oUniqueSpecialization), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CriticalError, null);
            } finally {
                oDtVendorManagementData = null;
                oDSTemplateProperties = null;
                oDTVendorManagementPropertyValues = null;
                // The Termination diagnosis runs on every path, including the early returns inside
                // try.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Termination);
                oDiagnostics = null;
                oSQL = null;
                dr = null;
                dr1 = null;
                oMaster = null;
                oUniqueSpecialization = null;
                oVendorManagementActions = null;
                oParamsList = null;
                oDtVendorManagementData = null;
                oDTVendorManagementPropertyValues = null;
                oSQL = null;

                dr = null;
                dr1 = null;
                oDBManager = null;
                oTools = new CTools(ref moBaton);
                oTempDataset = new DataSet();
              }
            return functionReturnValue;
        }

        /// <summary>
        /// Returns the result of running the selected section queries, or null when validation
        /// fails. ProcessStatus on the baton tells the caller which outcome happened.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetPrequalificationDetails(Wrench_DataContract.Utilities.DataRequest getPrequalificationDeatilsRequest) {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oParamsList = null;
            List<string> oList = null;
            Wrench_DataContract.Utilities.DataResponse dataResponse = null;
            string filterCondition = string.Empty;
            long prequalificationId = -1;
            CUtility utilityObj = null;
            List<int> properties = null;
            List<Wrench_DataContract.Utilities.SQLClass> oSQLClassList = null;

            try {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initializiation);

                // A null request or property list adds message 2, sets ProcessStatus to
                // CriticalError, and returns a null response.
                if (getPrequalificationDeatilsRequest == null || getPrequalificationDeatilsRequest.objectProperties == null) {
                    moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.VendorManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CriticalError);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.CriticalError;

                    return dataResponse;
                }
                // Property names are compared after ToUpper, so casing does not matter. If a name
                // appears more than once, the last accepted value wins.
                for (int i = 0; i < getPrequalificationDeatilsRequest.objectProperties.Count; i++) {
                    if (getPrequalificationDeatilsRequest.objectProperties[i].PROPERTY is string && (getPrequalificationDeatilsRequest.objectProperties[i].PROPERTY.ToUpper()).Equals("PREQUALIFICATION_ID")) {
                        // The id is taken only when the value is a long at runtime. Any other type
                        // leaves it at -1, which the id check below rejects.
                        if (getPrequalificationDeatilsRequest.objectProperties[i].PROPERTY_VALUE is long) {
                            prequalificationId = getPrequalificationDeatilsRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    } else if (getPrequalificationDeatilsRequest.objectProperties[i].PROPERTY is string && (getPrequalificationDeatilsRequest.objectProperties[i].PROPERTY.ToUpper()).Equals("PREQUALIFICATION_PROPERTIES")) {
                        // When PREQUALIFICATION_PROPERTIES is absent, properties stays null, and
                        // null selects every section below.
                        if (getPrequalificationDeatilsRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>) {
                            properties = new List<int>();
                            properties.AddRange(getPrequalificationDeatilsRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }
                // A missing or non-positive id gets the same message and status as a null request.
                if (prequalificationId < 1) {
                    moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.VendorManagement, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CriticalError);
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.CriticalError;

                    return dataResponse;
                }

                utilityObj = new CUtility(ref moBaton);
                // The filter is built once and wrapped as " AND ( ... )". For example, condition X
                // becomes " AND ( X )", and this same string is the second parameter of every
                // section query.
                if (getPrequalificationDeatilsRequest.filterCriteria != null && getPrequalificationDeatilsRequest.filterCriteria.Count > 0) {
                    filterCondition = utilityObj.MakeFilterCondition(getPrequalificationDeatilsRequest.filterCriteria);

                    if (filterCondition.Length > 0)
                        filterCondition = "" + " AND " + "( " + filterCondition + " )";
                }


                oSQLClassList = new List<Wrench_DataContract.Utilities.SQLClass>();
                CDBManager getDataObj = new CDBManager(ref moBaton);

                // Each block adds one query when properties is null or contains its number from 1
                // to 7. For example, [1, 7] queues only the header and attachment queries.
                // TableName labels each result set in the response.
                if (properties == null || properties.Contains(1)) { // header
                    oParamsList = new List<string>();
                    oParamsList.Add(prequalificationId.ToString());
                    // An empty filter is passed as an empty string, so the query still receives
                    // two parameters.
                    oParamsList.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass { Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, 23, oParamsList), TableName = "PREQUALIFICATION_HEADER" });
                }

                if (properties == null || properties.Contains(2)) { // details
                    oParamsList = new List<string>();
                    oParamsList.Add(prequalificationId.ToString());
                    oParamsList.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass { Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, 24, oParamsList), TableName = "PREQUALIFICATION_DETAILS" });
                }

                if (properties == null || properties.Contains(3)) { // workPackage
                    oParamsList = new List<string>();
                    oParamsList.Add(prequalificationId.ToString());
                    oParamsList.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass { Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, 38, oParamsList), TableName = "TEMPLATE_SPECIALISATION" });
                }

                if (properties == null || properties.Contains(4)) { // subWorkPackage
                    oParamsList = new List<string>();
                    oParamsList.Add(prequalificationId.ToString());
                    oParamsList.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass { Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, 39, oParamsList), TableName = "TEMPLATE_LOCATION" }); // Location
                }

                if (properties == null || properties.Contains(5)) { // propertyInfo
                    oParamsList = new List<string>();
                    oParamsList.Add(prequalificationId.ToString());
                    oParamsList.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass { Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, 37, oParamsList), TableName = "PREQUALIFICATION_PROPERTIES" });
                }

                if (properties == null || properties.Contains(6)) { // PrequalificationPropertyValues
                    oParamsList = new List<string>();
                    oParamsList.Add(prequalificationId.ToString());
                    oParamsList.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass { Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, 40, oParamsList), TableName = "PREQUALIFICATION_PROPERTIY_LOV" });
                }

                if (properties == null || properties.Contains(7)) { // attachment
                    oParamsList = new List<string>();
                    oParamsList.Add(prequalificationId.ToString());
                    oParamsList.Add(string.IsNullOrEmpty(filterCondition) ? "" : filterCondition);
                    oSQLClassList.Add(new Wrench_DataContract.Utilities.SQLClass { Query = CSQLManager.GetSQL(CEnumerator.Modules.VendorManagement, 41, oParamsList), TableName = "PREQUALIFICATION_ATTACHMENTS" });
                }

                // All queued queries run in a single GetData call.
                dataResponse = getDataObj.GetData(oSQLClassList, false);

                // Success is set as soon as GetData returns, whatever the response holds. The
                // catch block does not change ProcessStatus.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            } catch(Exception GeneralException) {
                oList = new List<string>();
                oList.Add(GeneralException.Message);

                // On an exception the method returns dataResponse as it stood when the exception
                // happened, which is null unless GetData had already returned.
                moBaton.Messages.Add(MessageBank.GetMessage(CEnumerator.Modules.VendorManagement, 1, oList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.CriticalError);
            } finally {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Termination);
                oDiagnostics = null;
                oList = null;
                oParamsList = null;
                oSQLClassList = null;
                utilityObj = null;
            }
            return dataResponse;
        }
    }
}
