/*
 * Builds and acts on template-driven data for the FIZ module, with every helper created from the
 * shared moBaton, which carries the token, the message list and the process status.
 * GetTemplateMappingData reads a template's header and its field mappings. For each object type,
 * and in category 3 for each section, it joins the mapped field names into a column list and runs
 * an object-specific query. It then flattens the returned values into a
 * ROW_ID/SL_NO/SECTION/PROPERTY_ID/VALUE table and returns it inside a DataResponse.
 * GetSchemaManagePropertyValueChanges produces the INPUT_MAIN shape that
 * ManagePropertyValueChanges reads. That method looks up the property behind the first input row
 * and, for a genealogy or order property, runs related deletes. GetObjectProperties assembles the
 * arguments for a pass-through property query. Every method logs diagnostics on entry and exit,
 * and all but the schema builder turn exceptions into error messages on the baton instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Radar;

using Wrench_DataContract.Utilities;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Gets Template Mapping data
        /// <param name="oGetTemplateMappingData">oGetTemplateMappingData</param>
        /// </summary>
        public DataResponse GetTemplateMappingData(Wrench_DataContract.Utilities.GetTemplateMappingData oGetTemplateMappingData)
        {
            #region "Declaration"
            // Each helper is built from moBaton passed by ref; this method reports failures by
            // adding messages to moBaton.Messages rather than through its return value.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            // Returned on every path, including the early exits; it carries the token set below,
            // but DataList is filled only when the method runs to its end without an error return.
            DataResponse oDataResponse = new DataResponse();

            DataSet odsTemplateDetails = null;
            DataSet odsTemplateMappingDetails = null;
            DataSet odsTemplateData = null;
            // Starts as an empty table; categories 1 and 3 replace it with the distinct
            // OBJECT_TYPE_ID values of the mapping rows.
            DataTable odtTemplateMappingData = new DataTable();
            DataTable odtMappingData = null;
            DataRow[] odrowArray = null;
            DataRow odrow = null;

            List<string> oAlArguments = null;
            List<string> oAlErrorList = null;
            List<string> oAlSQLs = null;
            // -1 means "not read yet". iTemplateCategoryID selects the branch below; any category
            // other than 1 or 3 skips both branches and returns an empty mapping table with
            // Success status.
            int iTemplateID = -1, iObjectID = -1, iSystemObject = -1, iTemplateCategoryID = -1;
            string sFieldsParameters = string.Empty;
            #endregion

            try
            {
                // The Entry call pairs with the Exit call in finally, which also runs when one of
                // the early returns below is taken.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDataResponse.Token = moBaton.msToken;

                oDbManager = new CDBManager(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);

                //Create Input Data table object
                odtMappingData = new DataTable();
                // Output table: ROW_ID is the record index within a query result, SL_NO is the
                // mapping's position within its group, SECTION is filled only for category 3, and
                // PROPERTY_ID and VALUE hold the mapped property and the value read for it.
                odtMappingData.TableName = "MappingData";
                oTools.AddInputDataColumn(ref odtMappingData, "ROW_ID", CEnumerator.DBManager.DataTypes.Number, true, true);
                oTools.AddInputDataColumn(ref odtMappingData, "SL_NO", CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref odtMappingData, "SECTION", CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref odtMappingData, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Number, true);
                oTools.AddInputDataColumn(ref odtMappingData, "VALUE", CEnumerator.DBManager.DataTypes.VarChar, true);

                //Assign Id's for search paramater
                iTemplateID = oGetTemplateMappingData.TEMPLATE_ID;
                iObjectID = oGetTemplateMappingData.OBJECT_ID;

                //Get Template Details
                oAlSQLs = new List<string>();
                oAlArguments = new List<string>();
                oAlArguments.Add(iTemplateID.ToString());
                // FIZ query 243 takes the template ID as its only argument; its first row supplies
                // the TEMPLATE_CATEGORY_ID and OBJECT_TYPE read further down.
                oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FIZ, 243, oAlArguments));
                odsTemplateDetails = oDbManager.GetData(oAlSQLs, false);
                // A null result or one without tables stops the call with message 235.
                // ProcessStatus is set only at the end of the try block, so this path never
                // reports Success.
                if (odsTemplateDetails == null || odsTemplateDetails.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FIZ, 235, null, 1), string.Empty, -1, -1, string.Empty,
                                         Convert.ToInt32(CEnumerator.ViewIndex.Default), null, CEnumerator.MessageType.Error, null);
                    return oDataResponse;
                }
                //Get Template Mapping Details
                oAlSQLs = new List<string>();
                oAlArguments = new List<string>();
                oAlArguments.Add(iTemplateID.ToString());
                // The second argument is the language-specific form of DISPLAY_FIELD_NAME from
                // CTools; it is passed to query 244 together with the template ID.
                oAlArguments.Add(oTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));

                oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FIZ, 244, oAlArguments));
                // The loops below read OBJECT_TYPE_ID, FIELD_NAME and PROPERTY_ID from this table,
                // and SECTION as well for category 3, so query 244 has to return those columns.
                odsTemplateMappingDetails = oDbManager.GetData(oAlSQLs, false);
                if (odsTemplateMappingDetails == null || odsTemplateMappingDetails.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FIZ, 236, null, 1), string.Empty, -1, -1, string.Empty,
                                         Convert.ToInt32(CEnumerator.ViewIndex.Default), null, CEnumerator.MessageType.Error, null);
                    return oDataResponse;
                }
                // Both header values go through ToString before conversion, so a DBNull becomes an
                // empty string and Convert.ToInt32 throws into the catch block.
                iTemplateCategoryID = Convert.ToInt32(odsTemplateDetails.Tables[0].Rows[0]["TEMPLATE_CATEGORY_ID"].ToString());
                iSystemObject = Convert.ToInt32(odsTemplateDetails.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                // Category 1 maps a single record per object type: each distinct OBJECT_TYPE_ID
                // gets its own query, and only the first returned record is used.
                if (iTemplateCategoryID == 1)
                {
                    // ToTable with distinct set to true keeps one row per OBJECT_TYPE_ID; for
                    // example, mapping rows with types 5, 5 and 7 give two rows, 5 and 7, so each
                    // object type is queried once.
                    odtTemplateMappingData = odsTemplateMappingDetails.Tables[0].DefaultView.ToTable(true, new string[] { "OBJECT_TYPE_ID" });
                    // Reached when no mapping rows exist at all; this reports the same message 236
                    // as the empty-result case above.
                    if (odtTemplateMappingData == null || odtTemplateMappingData.Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FIZ, 236, null, 1), string.Empty, -1, -1, string.Empty,
                                         Convert.ToInt32(CEnumerator.ViewIndex.Default), null, CEnumerator.MessageType.Error, null);
                        return oDataResponse;
                    }


                    for (int i = 0; i < odtTemplateMappingData.Rows.Count; i++)
                    {
                        sFieldsParameters = string.Empty;
                        // Select returns every mapping row of this object type. The ID is
                        // concatenated without quotes, so the filter expression compares it as a
                        // number.
                        odrowArray = odsTemplateMappingDetails.Tables[0].Select("OBJECT_TYPE_ID = " + odtTemplateMappingData.Rows[i]["OBJECT_TYPE_ID"].ToString());
                        for (int j = 0; j < odrowArray.Length; j++)
                        {
                            // Builds the column list. For example, FIELD_NAME values A and B give
                            // "A,B," here and "A,B" after trimming, which becomes the first
                            // argument of the object query.
                            sFieldsParameters = sFieldsParameters + odrowArray[j]["FIELD_NAME"] + ",";
                        }

                        // Length > 1 skips object types with no mappings, and it also skips a lone
                        // "," produced by a single blank FIELD_NAME.
                        if (sFieldsParameters.Length > 1)
                        {
                            // Strips the trailing comma that the loop leaves after the last name.
                            if (sFieldsParameters.Substring(sFieldsParameters.Length - 1, 1).Equals(","))
                            {
                                sFieldsParameters = sFieldsParameters.Substring(0, sFieldsParameters.Length - 1);
                            }
                            // The object's own read, alone: the template queries read before are not run again.
                            oAlSQLs = new List<string>();
                            // The mapping's object type selects the query, and all five cases pass
                            // the column list and iObjectID. A type outside these cases adds no
                            // SQL, so GetData receives an empty list for it.
                            switch (Convert.ToInt32(odtTemplateMappingData.Rows[i]["OBJECT_TYPE_ID"].ToString()))
                            {

                                case (int)CEnumerator.FieldsObjectType.FIZ_SPIN:
                                    oAlArguments = new List<string>();
                                    oAlArguments.Add(sFieldsParameters);
                                    oAlArguments.Add(iObjectID.ToString());
                                    oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FIZ, 245, oAlArguments));
                                    break;

                                case (int)CEnumerator.FieldsObjectType.FIZ_PERSONNEL:
                                    oAlArguments = new List<string>();
                                    oAlArguments.Add(sFieldsParameters);
                                    oAlArguments.Add(iObjectID.ToString());
                                    oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FIZ, 246, oAlArguments));
                                    break;
                                case (int)CEnumerator.FieldsObjectType.FIZ_ORGANIZATION:
                                    oAlArguments = new List<string>();
                                    oAlArguments.Add(sFieldsParameters);
                                    oAlArguments.Add(iObjectID.ToString());
                                    oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FIZ, 247, oAlArguments));
                                    break;
                                case (int)CEnumerator.FieldsObjectType.FIZ_MAINORDER:
                                    oAlArguments = new List<string>();
                                    oAlArguments.Add(sFieldsParameters);
                                    oAlArguments.Add(iObjectID.ToString());
                                    oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FIZ, 248, oAlArguments));
                                    break;
                                case (int)CEnumerator.FieldsObjectType.FIZ_IDCARDTAG:
                                    oAlArguments = new List<string>();
                                    oAlArguments.Add(sFieldsParameters);
                                    oAlArguments.Add(iObjectID.ToString());
                                    oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FIZ, 249, oAlArguments));
                                    break;

                            }

                            // Rows are added only when the result holds at least one record;
                            // otherwise this object type contributes nothing and the loop moves on
                            // without a message.
                            odsTemplateData = oDbManager.GetData(oAlSQLs, false);
                            if (odsTemplateData != null && odsTemplateData.Tables.Count > 0 && odsTemplateData.Tables[0].Rows.Count > 0)
                            {
                                // One output row per mapping. ROW_ID is fixed at 1 because only
                                // Rows[0] is read, SL_NO is the mapping index j, and SECTION stays
                                // unset. For example, mappings P10→A and P11→B give
                                // (1,0,P10,valueA) and (1,1,P11,valueB).
                                for (int j = 0; j < odrowArray.Length; j++)
                                {
                                    odrow = odtMappingData.NewRow();
                                    odrow["ROW_ID"] = 1;
                                    odrow["SL_NO"] = j;
                                    odrow["PROPERTY_ID"] = odrowArray[j]["PROPERTY_ID"];
                                    // FIELD_NAME also serves as the column name in the query
                                    // result, so the object query must return columns named
                                    // exactly as in the mapping; a missing column throws and is
                                    // reported by the catch block.
                                    odrow["VALUE"] = odsTemplateData.Tables[0].Rows[0][odrowArray[j]["FIELD_NAME"].ToString()];
                                    odtMappingData.Rows.Add(odrow);
                                }
                            }
                        }



                    }
                }

                else if (iTemplateCategoryID == 3)
                {
                    // Category 3 maps every returned record and splits the mappings into sections
                    // 0 and 1, each read by its own query. Unlike category 1, a section that
                    // yields no data ends the whole call with an error.
                    odtTemplateMappingData = odsTemplateMappingDetails.Tables[0].DefaultView.ToTable(true, new string[] { "OBJECT_TYPE_ID" });
                    if (odtTemplateMappingData == null || odtTemplateMappingData.Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FIZ, 236, null, 1), string.Empty, -1, -1, string.Empty,
                                         Convert.ToInt32(CEnumerator.ViewIndex.Default), null, CEnumerator.MessageType.Error, null);
                        return oDataResponse;
                    }

                    for (int i = 0; i < odtTemplateMappingData.Rows.Count; i++)
                    {
                        // Only sections 0 and 1 are read; mapping rows with any other SECTION
                        // value are never selected.
                        for (int iSection = 0; iSection < 2; iSection++)
                        {

                            sFieldsParameters = string.Empty;
                            // The SECTION filter gives each section its own column list; for
                            // example, type 5 and section 1 give "OBJECT_TYPE_ID = 5 AND SECTION =
                            // 1".
                            odrowArray = odsTemplateMappingDetails.Tables[0].Select("OBJECT_TYPE_ID = " + odtTemplateMappingData.Rows[i]["OBJECT_TYPE_ID"].ToString() + " AND SECTION = " + iSection);
                            for (int j = 0; j < odrowArray.Length; j++)
                            {
                                sFieldsParameters = sFieldsParameters + odrowArray[j]["FIELD_NAME"] + ",";
                            }

                            if (sFieldsParameters.Length > 1)
                            {
                                if (sFieldsParameters.Substring(sFieldsParameters.Length - 1, 1).Equals(","))
                                {
                                    sFieldsParameters = sFieldsParameters.Substring(0, sFieldsParameters.Length - 1);
                                }
                                oAlSQLs = new List<string>();
                                // The query depends on the template's OBJECT_TYPE taken from the
                                // header. Work orders use one query per section (257 for section
                                // 0, 258 for section 1) whatever the mapping's object type; OPS
                                // orders choose the query by mapping object type and pass the same
                                // query for both sections.
                                if (iSystemObject == (int)CEnumerator.Object.ORD_WORKORDER)
                                {
                                    if (iSection == 0)
                                    {
                                        oAlArguments = new List<string>();
                                        oAlArguments.Add(sFieldsParameters);
                                        oAlArguments.Add(iObjectID.ToString());
                                        oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FIZ, 257, oAlArguments));
                                    }
                                    else if (iSection == 1)
                                    {
                                        oAlArguments = new List<string>();
                                        oAlArguments.Add(sFieldsParameters);
                                        oAlArguments.Add(iObjectID.ToString());
                                        oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FIZ, 258, oAlArguments));
                                    }
                                }
                                else if (iSystemObject == (int)CEnumerator.Object.OPSORDER)
                                {
                                    // SPIN and PERSONNEL share query 253, and ORDERSTEP and
                                    // ORDERSTEP_JCF share query 250; any other type adds no SQL to
                                    // the list.
                                    switch (Convert.ToInt32(odtTemplateMappingData.Rows[i]["OBJECT_TYPE_ID"].ToString()))
                                    {
                                        case (int)CEnumerator.FieldsObjectType.FIZ_SPIN:
                                        case (int)CEnumerator.FieldsObjectType.FIZ_PERSONNEL:
                                            oAlArguments = new List<string>();
                                            oAlArguments.Add(sFieldsParameters);
                                            oAlArguments.Add(iObjectID.ToString());
                                            oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FIZ, 253, oAlArguments));
                                            break;
                                        case (int)CEnumerator.FieldsObjectType.ORDERSTEP:
                                        case (int)CEnumerator.FieldsObjectType.ORDERSTEP_JCF:
                                            oAlArguments = new List<string>();
                                            oAlArguments.Add(sFieldsParameters);
                                            oAlArguments.Add(iObjectID.ToString());
                                            oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FIZ, 250, oAlArguments));
                                            break;
                                    }
                                }

                                // odsTemplateData is refreshed only on this path, and the result
                                // check below reads it.
                                odsTemplateData = oDbManager.GetData(oAlSQLs, false);
                            }

                            // At least one record is required; otherwise message 237 ends the
                            // call, and rows already collected for earlier sections or object
                            // types are not returned.
                            if (odsTemplateData != null && odsTemplateData.Tables.Count > 0 && odsTemplateData.Tables[0].Rows.Count > 0)
                            {
                                // Every returned record k is crossed with every mapping j. For
                                // example, 3 records and 2 mappings give 6 rows, with ROW_ID 0–2
                                // and SL_NO 0–1. ROW_ID restarts at 0 for each section and object
                                // type, so SECTION and PROPERTY_ID are needed to tell rows apart.
                                for (int k = 0; k < odsTemplateData.Tables[0].Rows.Count; k++)
                                {
                                    for (int j = 0; j < odrowArray.Length; j++)
                                    {
                                        odrow = odtMappingData.NewRow();
                                        odrow["ROW_ID"] = k;
                                        odrow["SL_NO"] = j;
                                        odrow["SECTION"] = odrowArray[j]["SECTION"];
                                        odrow["PROPERTY_ID"] = odrowArray[j]["PROPERTY_ID"];
                                        // Reads record k's value from the column named by the
                                        // mapping's FIELD_NAME, just as category 1 does for its
                                        // single record.
                                        odrow["VALUE"] = odsTemplateData.Tables[0].Rows[k][odrowArray[j]["FIELD_NAME"].ToString()];
                                        odtMappingData.Rows.Add(odrow);
                                    }
                                }
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FIZ, 237, null, 1), string.Empty, -1, -1, string.Empty,
                                         Convert.ToInt32(CEnumerator.ViewIndex.Default), null, CEnumerator.MessageType.Error, null);
                                return oDataResponse;
                            }
                        }
                    }
                }

                // Wraps the single MappingData table in a new DataSet so the DataSet-to-response
                // conversion can be reused. Only its DataList is copied into the response, so the
                // token set earlier stays in place.
                oDataResponse.DataList = oTools.ConvertDataSetToDataResponse(new DataSet { Tables = { odtMappingData } }).DataList;
                // Success is set only here, after the selected branch finishes. Every early return
                // and the catch block leave ProcessStatus untouched.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Exceptions, such as failed conversions or missing columns above, become a FIZ
                // error message carrying ex.Message. The response returned then has the token but
                // no DataList.
                oAlErrorList = new List<string>();
                oAlErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FIZ,
                                                     (int)CEnumerator.FIZMessages.Error, oAlErrorList,
                                                     (int)CEnumerator.MessageType.Error), string.Empty, -1, -1, string.Empty,
                                     Convert.ToInt32(CEnumerator.ViewIndex.Default), null, CEnumerator.MessageType.Error,
                                     null);
            }
            finally
            {
                // Exit diagnostics run on every path, including the early returns and after the
                // catch; the helpers and lists are then released.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDbManager = null;
                oAlErrorList = null;
                oAlArguments = null;
                oTools = null;
            }

            return oDataResponse;
        }

        /// <summary>
        ///     This function Creates Schema for object - GetSchemaManagePropertyValueChanges
        /// </summary>
        public DataSet GetSchemaManagePropertyValueChanges()
        {
            #region "Declarations"
            // This method has no catch block, so an exception while building the schema reaches
            // the caller after finally has logged Exit.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet odsSchema = null;
            DataTable odtInputMain = null;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);

                //InputMain
                odtInputMain = new DataTable();

                odsSchema = new DataSet();

                // INPUT_MAIN is the table name that ManagePropertyValueChanges checks for, and its
                // PROPERTY_ID and PROPERTY_VALUE columns are the ones that method reads.
                odtInputMain.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref odtInputMain, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref odtInputMain, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.VarChar);

                odsSchema.Tables.Add(odtInputMain);

                // With PROCESS_ID as the primary key, a table built from this schema rejects two
                // rows with the same PROCESS_ID, and by DataTable rules it rejects a null
                // PROCESS_ID.
                odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }

            finally

            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                // Nulling the local variable does not empty the schema, because odsSchema still
                // holds the table.
                odtInputMain = null;
            }

            return odsSchema;
        }

        /// <summary>
        ///     This function Manges Changes in property field - ManagePropertyValueChanges
        /// </summary>
        public CEnumerator.ReturnCode ManagePropertyValueChanges(DataSet oDsInput)
        {
            #region "Declarations"

            List<string> oAlErrorList = null;
            // Starts as Failure and is set to Success only at the end of the try block, so invalid
            // input, an exception or a failed ExecuteSQL all return Failure.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> oAlSQLs = null;
            List<string> oAlArguments = null;
            int iProcessID = -1;
            string sPropertyValue = string.Empty;
            DataSet odsDetails = null;
          
            string sPropertName = string.Empty;
            string sNewValues = string.Empty;
          
            List<string> oSQLs = null;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);

                #region "Validate Input Parameters"
                // The input must hold an INPUT_MAIN table with at least one row. Only the first
                // row is read below, and any further rows are ignored.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.FIZ, (int)CEnumerator.FIZMessages.InvalidParameters, null, (int)CEnumerator.MessageType.Error),
                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.ViewIndex.Default, null,
                        CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                #endregion

                #region "Assign value to declared Variables"
                oDBManager = new CDBManager(ref moBaton);
               
         
                // iProcessID takes the first row's PROPERTY_ID; when the text does not parse,
                // TryParse leaves 0 and the lookup runs with 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_ID"].ToString(), out iProcessID);
                // PROPERTY_VALUE is passed as an argument to the queries below: for a genealogy
                // property it is the genealogy string, and for an order property it is the order
                // value.
                sPropertyValue = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_VALUE"].ToString();

                #endregion

                #region "GetFIZDetails"
                oSQLs = new List<string>();
                oAlArguments = new List<string>
                        {
                        iProcessID.ToString(),
                        oTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME")
                        };
                // Looks up the property with the language-specific display field; PROPERTY_NAME in
                // the first row decides which cleanup runs. When nothing is found, no cleanup runs
                // and the method still returns Success.
                oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ENV, (int)CEnumerator.SQLSFIZConfig.GetPropertyDetailsByProcessID, oAlArguments));

                odsDetails = new DataSet();
                odsDetails = oDBManager.GetData(oSQLs, false);
                if (odsDetails != null && odsDetails.Tables.Count > 0 && odsDetails.Tables[0].Rows.Count > 0 )
                {
                    sPropertName = odsDetails.Tables[0].Rows[0]["PROPERTY_NAME"].ToString();
                    //checking property Genealogy
                    if (string.Compare(sPropertName, "GENEALOGY_STRING", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Genealogy case: the delete runs only when the OPR step query for this
                        // value returns at least one row.
                        oSQLs = new List<string>();
                        oAlArguments = new List<string>
                                            {
                                                sPropertyValue
                                            };

                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.OPR, (int)CEnumerator.SQLOPROri.GetStepDataByOrderID,
                                                     oAlArguments));
                        DataSet oDsOprDs = new DataSet();
                        oDsOprDs = oDBManager.GetData(oSQLs, false);
                        if (oDsOprDs != null && oDsOprDs.Tables.Count > 0 && oDsOprDs.Tables[0].Rows.Count > 0 &&
                            oDsOprDs.Tables[0].Rows.Count > 0)
                        {
                            oSQLs = new List<string>();
                            oAlArguments = new List<string>();
                            oAlArguments.Add(sPropertyValue);
                            // The four object type codes are joined into one comma-separated
                            // string and passed as the second argument, after the property value.
                            oAlArguments.Add(((int)CEnumerator.IFFailedinFieldsObjectType.FIZ_PERSONNEL).ToString() + "," +
                                             ((int)CEnumerator.IFFailedinFieldsObjectType.FIZ_ORGANIZATION).ToString() + "," +
                                             ((int)CEnumerator.IFFailedinFieldsObjectType.ORD_WORKORDER).ToString() + "," +
                                             ((int)CEnumerator.IFFailedinFieldsObjectType.ORDERSTEP).ToString());
                            oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ENV, (int)CEnumerator.SQLFIZ.DelIFFailedinTransactionByGenealogyString,
                                                         oAlArguments));
                            if (oSQLs.Count > 0)
                            {
                               
                                // A Failure from ExecuteSQL returns immediately with no message
                                // added in this method; finally still logs Exit.
                                if (
                                    oDBManager.ExecuteSQL(oSQLs) ==
                                    CEnumerator.ReturnCode.Failure)
                                {
                                    eReturnCode = CEnumerator.ReturnCode.Failure;
                                    return eReturnCode;
                                }
                            }
                        }
                    }
                    //checking property Order
                    else if (string.Compare(sPropertName, "ORDER_NO", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Order case: deletes are collected in oAlSQLs from two separate checks
                        // and run together in a single ExecuteSQL call further down.
                        oSQLs = new List<string>();
                        oAlSQLs = new List<string>();
                        oAlArguments = new List<string>();
                        oAlArguments.Add(sPropertyValue);
                        // The production-by-order query is passed through FilterFields with
                        // ORDER_NO; only whether it returns any rows matters here.
                        oSQLs.Add(CSQLManager.FilterFields(
                            CSQLManager.GetSQL(
                                CEnumerator.Modules.MFG,
                                (int)CEnumerator.SQLProduction.GetProductionByOrderID, oAlArguments), "ORDER_NO"));

                        DataSet oDsProdDs = new DataSet();
                        oDsProdDs = oDBManager.GetData(oSQLs, false);
                        if (oDsProdDs != null && oDsProdDs.Tables.Count > 0 && oDsProdDs.Tables[0].Rows.Count > 0 &&
                            oDsProdDs.Tables[0].Rows.Count > 0)
                        {
                            oAlArguments = new List<string>();
                            oAlArguments.Add(sPropertyValue);
                            oAlArguments.Add(((int)CEnumerator.IFFailedinFieldsObjectType.FIZ_PERSONNEL).ToString() + "," +
                                             ((int)CEnumerator.IFFailedinFieldsObjectType.FIZ_ORGANIZATION).ToString() + "," +
                                             ((int)CEnumerator.IFFailedinFieldsObjectType.ORD_WORKORDER).ToString() + "," +
                                             ((int)CEnumerator.IFFailedinFieldsObjectType.ORDERSTEP).ToString());
                            // Queues the failed-transaction delete for this order, to run later
                            // together with any order step delete.
                            oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ENV, (int)CEnumerator.SQLFIZ.DelIFFailedinTransactionByOrderID,
                                                           oAlArguments));
                        }

                        // Builds a second batch of two queries, the same production query followed
                        // by the order step query. The check below reads the order step rows from
                        // Tables[1].
                        oSQLs = new List<string>();
                        oAlArguments = new List<string>();
                        oAlArguments.Add(sPropertyValue);
                        oSQLs.Add(CSQLManager.FilterFields(
                         CSQLManager.GetSQL(
                             CEnumerator.Modules.MFG,
                             (int)CEnumerator.SQLProduction.GetProductionByOrderID, oAlArguments), "ORDER_NO"));

                        oAlArguments = new List<string>();
                        oAlArguments.Add(sPropertyValue);
                        oAlArguments.Add(((int)CEnumerator.IFFailedinFieldsObjectType.FIZ_PERSONNEL).ToString() + "," +
                                         ((int)CEnumerator.IFFailedinFieldsObjectType.FIZ_ORGANIZATION).ToString() + "," +
                                         ((int)CEnumerator.IFFailedinFieldsObjectType.ORD_WORKORDER).ToString() + "," +
                                         ((int)CEnumerator.IFFailedinFieldsObjectType.ORDERSTEP).ToString());

                        // The order step query receives the same value-and-type-codes arguments as
                        // the failed-transaction delete queued above.
                        oSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.SFC,
                                                     (int)CEnumerator.SQLSFCOrderStep.GetOrderStepsFromWorkOrder, oAlArguments));
                            
                        DataSet odsTemDs = new DataSet();
                        odsTemDs = oDBManager.GetData(oSQLs, false);
                        // An order step delete is queued only when both the production rows and
                        // the order step rows are present.
                        if (odsTemDs != null && odsTemDs.Tables.Count > 0 && odsTemDs.Tables[0].Rows.Count > 0 &&
                            odsTemDs.Tables[0].Rows.Count > 0 && odsTemDs.Tables[1].Rows.Count > 0)
                        {
                            // Joins the RULE_DETAIL_ID values; for example, 12, 15 and 20 give
                            // "12,15,20". Field<int> throws on a DBNull or a non-int value, and
                            // the catch block reports it.
                            string strDetails = string.Join(",", odsTemDs.Tables[1].AsEnumerable().Select(row => row.Field<int>("RULE_DETAIL_ID")).ToArray());
                            strDetails = strDetails.TrimStart(',');
                            // The joined list is empty only when Tables[1] gives no IDs, and in
                            // that case no order step delete is queued.
                            if (strDetails.Length > 0)
                            {
                                oAlArguments = new List<string>();
                                oAlArguments.Add(strDetails);
                                oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.SFC,
                                                               (int)CEnumerator.SQLSFCOrderStep.DeleteOrderStepsFromWorkOrder, oAlArguments));
                            }                            

                        }
                        // Nothing runs when neither check queued a delete; otherwise the queued
                        // deletes run in one call, in the order they were added.
                        if (oAlSQLs.Count > 0)
                        {
                            if (
                                oDBManager.ExecuteSQL(oAlSQLs) ==
                                CEnumerator.ReturnCode.Failure)
                            {
                                eReturnCode = CEnumerator.ReturnCode.Failure;
                                return eReturnCode;
                            }
                        }
                    }
                }


                #endregion

                // Reached on every path that did not fail, including property names that match
                // neither case.
                eReturnCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // The exception text is added as a FIZ error message, and eReturnCode stays
                // Failure.
                oAlErrorList = new List<string>();
                oAlErrorList.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FIZ, (int)CEnumerator.FIZMessages.Error, oAlErrorList, (int)CEnumerator.MessageType.Error), string.Empty, -1, -1,
                                        string.Empty, (int)CEnumerator.ViewIndex.Default, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oAlArguments = null;
                oAlErrorList = null;
                oDBManager = null;
                oSQLs = null;
                odsDetails = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Gets the properties of the given object type into roDsObjectProperties.
        /// </summary>
        /// <param name="iObjectType"></param>
        /// <param name="roDsObjectProperties"></param>
        public CEnumerator.ReturnCode GetObjectProperties(int iObjectType, ref DataSet roDsObjectProperties)
        {
            // Returns Failure unless the query is built and run. roDsObjectProperties is assigned
            // only on that path, so the caller's DataSet is left unchanged when an error occurs.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> oAlErrorList = null;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // A negative object type throws NucleusException; the catch below turns it into an
                // error message, so the caller gets Failure, not an exception.
                if (iObjectType < 0)
                {
                    throw new NucleusException((string)CMsgManager.GetMessage(CEnumerator.Modules.FIZ,
                        (int)CEnumerator.FIZMessages.InvalidParameters));
                }

                // Argument order: object type, the GetEnvObjectProperties SQL text, a pass-through
                // code, an empty string, then the language-specific DESCRIPTION and
                // DISPLAY_FIELD_NAME fields; GetEnvironmentToPassThrough receives them in that
                // order.
                List<string> oAlArguments = new List<string>();
                List<string> oAlSQLs = new List<string>();
                oAlArguments.Add(iObjectType.ToString());
                // Whichever branch runs, the second argument is the GetEnvObjectProperties SQL
                // text, passed as an argument to the outer query.
                if (iObjectType == (int)CEnumerator.Object.PRODPROC)
                {
                    oAlArguments.Add(
                        CSQLManager.GetSQL(CEnumerator.Modules.ENV, (int)CEnumerator.SQLSENV.GetEnvObjectProperties));
                }
                else if (iObjectType == (int)CEnumerator.Object.INFO_PERSON)
                {
                    oAlArguments.Add(CSQLManager.GetSQL(CEnumerator.Modules.ENV, (int)CEnumerator.SQLSENV.GetEnvObjectProperties));
                }
                else if (iObjectType == (int)CEnumerator.Object.ORG_Organization)
                {
                    oAlArguments.Add(CSQLManager.GetSQL(CEnumerator.Modules.ENV, (int)CEnumerator.SQLSENV.GetEnvObjectProperties));
                }
                else
                {
                    oAlArguments.Add(
                        CSQLManager.GetSQL(CEnumerator.Modules.ENV,
                                           (int)CEnumerator.SQLSENV.GetEnvObjectProperties));
                }

                // The third argument maps four object types to pass-through codes; any other type
                // repeats its own number, so type 42 gives "42", the SQL text and "42" as the
                // first three arguments.
                if (iObjectType == (int)CEnumerator.Object.PROJ_PROJECTCODE)
                {
                    oAlArguments.Add(((int)CEnumerator.PassThroughType.Project).ToString());
                }
                else if (iObjectType == (int)CEnumerator.Object.ORG_ORGANIZATIONCODES)
                {
                    oAlArguments.Add(((int)CEnumerator.PassThroughType.Organization).ToString());
                }
                else if (iObjectType == (int)CEnumerator.Object.SEC_Collection)
                {
                    oAlArguments.Add(((int)CEnumerator.PassThroughType.Fixed_Screen).ToString());
                }
                else if (iObjectType == (int)CEnumerator.Object.SEC_Chemical)
                {
                    oAlArguments.Add(((int)CEnumerator.PassThroughType.Chemical).ToString());
                }
                else
                {
                    oAlArguments.Add(iObjectType.ToString());
                }
                oAlArguments.Add("");
                oAlArguments.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                oAlArguments.Add(oTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));

                oAlSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ENV, (int)CEnumerator.SQLSENV.GetEnvironmentToPassThrough, oAlArguments));
                // GetData's result is assigned as returned, and Success is set whether or not it
                // holds tables.
                if (oAlSQLs.Count > 0)
                {
                    roDsObjectProperties = oDBManager.GetData(oAlSQLs, false);
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes a FIZ error message on the baton; the return code
                // stays Failure and the ref DataSet keeps its previous value.
                oAlErrorList = new List<string>();
                oAlErrorList.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.FIZ, (int)CEnumerator.FIZMessages.Error, oAlErrorList,
                                           (int)CEnumerator.MessageType.Error), string.Empty, -1, -1, string.Empty,
                    (int)CEnumerator.ViewIndex.Default, null, CEnumerator.MessageType.Error, null
                    );
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oAlErrorList = null;
                oDiagnostics = null;
                oDBManager = null;
            }
            return eReturnCode;
        }

    }
}
