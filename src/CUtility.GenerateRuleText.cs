/*
 * Builds two forms of a search rule from criteria rows in the INPUT_MAIN table (with optional key
 * values in INPUT_KEYVALUE): an internal SQL-style filter and a readable external text, both
 * appended to the ref strings. First it batches metadata queries for the referenced standard
 * properties (PROPERTY_TYPE 1) and custom properties (PROPERTY_TYPE 2) and checks that every id
 * was found. It then loads the stored criteria list (UI mode) or an empty copy of its columns, and
 * applies remove, update and insert rows to it, validating each value. The list is sorted by SL_NO
 * and walked row by row to emit clauses, while operators, connectors and bracket balance are
 * checked. Problems go to moBaton.Messages, and the method returns Successful only when every
 * check passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Converting data to rule text
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <param name="sInternalRule"></param>
        /// <param name="sExternalRule"></param>
        /// <param name="eObjects"></param>
        /// <param name="ruleType"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GenerateRuleText(CEnumerator.Objects eObjects, DataSet oDsInput, ref string sInternalRule
            , ref string sExternalRule, CEnumerator.Utilities.RuleType ruleType = CEnumerator.Utilities.RuleType.UI)
        {
            // The diagnosis object brackets the whole call: it is signalled In at the start of the
            // try and Out in the finally block, so every return path, including early failures and
            // caught exceptions, closes the trace.
            CDiagnostics moDiagnosis = new CDiagnostics(ref moBaton);
            // The result starts as GeneralFailure and becomes Successful only in the final step
            // when bValidRule still holds, so early returns and the catch path report failure
            // without touching it.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
            CDBManager oDB = null;
            List<string> slSQLs = null;
            List<string> slParameters = null;
            List<string> slMessages = null;
            List<string> slKeyFieldValue = null;
            DataSet odsPropertyList = null;
            DataSet odsLOVDtls = null;
            DataRow[] odrRemoveDtl = null;
            DataRow[] odrCriteriaUpdateDtl = null;
            DataRow[] odrCriteriaInsertDtl = null;
            DataRow[] odrPropertyInfo = null;
            DataTable odtFinalDetail = null;
            DataSet odsPropertyMultipleRecords = null;
            // sTableAlias is not used for an alias in this method; near the end it holds the
            // joined CONDITION3 text for the bracket count check.
            string sTableAlias = string.Empty;
            string sFieldName = string.Empty;
            string sFieldValue = string.Empty;
            string sFieldKeyValue = string.Empty;
            // sTempstring has two roles: first the id list (or OR chain) of private properties,
            // whose length later decides whether private metadata exists in odsLOVDtls, and at the
            // end the joined CONDITION2 text.
            string sTempstring = string.Empty;
            string sCustomPropertyIds = string.Empty;
            string sFormatErrorMsg = string.Empty;
            // bValidPropertyValue and bValidDay are reset before each IsValidPropertyValue call
            // and read right after it, while bValidFormat accumulates across rows so all value
            // errors are reported before the method fails.
            bool bValidPropertyValue = true;
            bool bValidDay = true;
            bool bValidFormat = true;
            bool bIsCurrentDate = false;
            // These three flags are never reset inside the row loop: once any row sets one, its
            // message is added after the loop and the rule is marked invalid.
            bool bIsEngineeringData = false;
            bool bIsMathematicalOperator = false;
            bool bIsValidCondition = false;
            bool bValidRule = true;
            int nDataType = -1;
            int nPropertyType = 0;
            // nObjTypeForRemove holds the object type from the first input row, possibly replaced
            // by the folder's stored type; nInputObjectConverted is that type mapped for the
            // custom-property query.
            int nInputObjectConverted = -1;
            int nObjTypeForRemove = -1;
            DataRow[] odrPropertyDetl = null;
            DataRow[] odrObjectIdDtl = null;
            // nID is the object id passed with every message and used to load stored criteria; it
            // stays 0 when no input row carries an OBJECT_ID.
            int nID = 0;
            CTools moTools = new CTools(ref moBaton);
            // nObjectType is reused later to hold the SL_NO of the first sorted criterion, not an
            // object type.
            int nObjectType = -1;
            // Stays -1 unless a DocSearch input names a folder, so the UM4 field remap in the row
            // loop can only fire for folder searches.
            int nSysCriteriaID = -1;

            try
            {
                moDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);
                oDB = new CDBManager(ref moBaton);
                odsPropertyList = new DataSet();
                CUtility oCUtility = new CUtility(ref moBaton);

                // The input needs at least one table with a row in INPUT_MAIN; otherwise an
                // exception is thrown, caught below and turned into a message, and the method
                // returns GeneralFailure.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 2)));
                }

                // Most messages added below carry this fixed text as their second argument; the
                // two PARENT_WBS_LEVEL messages are the exception.
                sFormatErrorMsg = "Failed to create rule text";

                // Only the first row supplies OBJECT_TYPE; if it is null or not numeric, TryParse
                // leaves 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out nObjTypeForRemove);
                nInputObjectConverted = nObjTypeForRemove;

                #region "Get Private Criteria"

                // All metadata queries are collected here and run together in one GetData call, so
                // the result tables come back in the order added: private property metadata first
                // when present, then custom property metadata.
                slSQLs = new List<string>();

                if (eObjects == CEnumerator.Objects.DocSearch)
                {
                    // Builds a comma list of distinct private property ids, e.g. rows with ids 4,
                    // 9 and 4 give "4,9"; TrimStart removes a leading comma left by a null id in
                    // first place.
                    sTempstring = string.Join(",", oDsInput.Tables["INPUT_MAIN"].AsEnumerable()
                                                        .Where(row => row.Field<int?>("PROPERTY_TYPE") == 1)
                                                        .Select(row => row.Field<int?>("PROPERTY_ID")).Distinct().ToArray()).TrimStart(',');

                    if (sTempstring.Length > 0)
                    {
                        // When the first row names a folder, the folder's OBJECT_TYPE and
                        // SYS_CRITERIA_ID are read from PERSONAL_FOLDER and override the input's
                        // object type; a fresh parameter set is built for each of the two reads.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"] != DBNull.Value)
                        {
                            odsPropertyMultipleRecords = new DataSet();
                            CSQLManager.MakeParm(ref odsPropertyMultipleRecords, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Numeric,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            oDB.GetFieldValue("PERSONAL_FOLDER", "OBJECT_TYPE", ref nObjTypeForRemove, odsPropertyMultipleRecords);

                            odsPropertyMultipleRecords = new DataSet();
                            CSQLManager.MakeParm(ref odsPropertyMultipleRecords, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Numeric,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            oDB.GetFieldValue("PERSONAL_FOLDER", "SYS_CRITERIA_ID", ref nSysCriteriaID, odsPropertyMultipleRecords);
                        }
                        else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"] != DBNull.Value)
                        {
                            // Without a folder id, the first row's OBJECT_TYPE is parsed again,
                            // which yields the same value already read at the start.
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out nObjTypeForRemove);
                        }

                        // Engineering maps to WFEngineering and EngineeringDocuments to Document;
                        // other types pass unchanged. The same mapping is repeated before the
                        // custom-property query, the only place nInputObjectConverted is read.
                        if (nObjTypeForRemove == (int)CEnumerator.Objects.Engineering)
                        {
                            nInputObjectConverted = (int)CEnumerator.Objects.WFEngineering;
                        }
                        else if (nObjTypeForRemove == (int)CEnumerator.Objects.EngineeringDocuments)
                        {
                            nInputObjectConverted = (int)CEnumerator.Objects.Document;
                        }
                        else
                        {
                            nInputObjectConverted = nObjTypeForRemove;
                        }

                        // The document metadata query takes the unmapped object type, the id list
                        // and the language-specific DESCRIPTION column name, in that order.
                        slParameters = new List<string>();
                        slParameters.Add(nObjTypeForRemove.ToString());
                        slParameters.Add(sTempstring);
                        slParameters.Add(moTools.GetLanguageSpecificField("DESCRIPTION"));
                        slSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocMgt, 16, slParameters));
                    }
                }
                else if (eObjects == CEnumerator.Objects.ItemFolder)
                {
                    // For item folders each private row becomes a bracketed pair of property id
                    // and object type joined by OR. Example: ids 5 and 7 with type 3 join to "(
                    // CP.PROPERTY_ID=5 AND CP.OBJECT_TYPE=3 ) OR ( CP.PROPERTY_ID=7 AND
                    // CP.OBJECT_TYPE=3 ) OR", and TrimEnd then strips the trailing O and R
                    // characters, leaving a trailing space.
                    sTempstring = string.Join(" ", oDsInput.Tables["INPUT_MAIN"].AsEnumerable()
                                .Where(row => row.Field<int?>("PROPERTY_TYPE") == 1)
                                .Select(row => "( " 
                                + "CP.PROPERTY_ID=" + row.Field<int?>("PROPERTY_ID") + " AND " 
                                + "CP.OBJECT_TYPE=" + row.Field<int?>("OBJECT_TYPE") + " )" 
                                + " OR").Distinct().ToArray()).TrimStart(' ').TrimEnd('O', 'R');

                    if(sTempstring.Length > 0)
                    {
                        slParameters = new List<string>();
                        slParameters.Add(sTempstring);
                        slParameters.Add(moTools.GetLanguageSpecificField("DESCRIPTION"));
                        // Unlike the other two branches, this query receives the OR chain itself
                        // instead of an id list, and no object type parameter.
                        slSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.FolderMgt, 21, slParameters));
                    }
                }

                // A separate if rather than else-if, but eObjects can match only one of the three
                // branches, so at most one private query is added; for any other eObjects
                // sTempstring stays empty and private metadata is skipped everywhere below.
                if (eObjects == CEnumerator.Objects.Item)
                {
                    sTempstring = string.Join(",", oDsInput.Tables["INPUT_MAIN"].AsEnumerable()
                                                    .Where(row => row.Field<int?>("PROPERTY_TYPE") == 1)
                                                    .Select(row => row.Field<int?>("PROPERTY_ID")).Distinct().ToArray()).TrimStart(',');

                    if (sTempstring.Length > 0)
                    {
                        slParameters = new List<string>();
                        slParameters.Add(nObjTypeForRemove.ToString());
                        slParameters.Add(sTempstring);
                        slParameters.Add(moTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                        // Items pass the language-specific DISPLAY_FIELD_NAME column to the
                        // metadata query instead of DESCRIPTION.
                        slSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.ItemMgt, 102, slParameters));
                    }
                }

                #endregion

                #region "Get Custom Properties"

                // Custom property ids are gathered the same way for every eObjects value, so the
                // custom query runs whenever any input row has PROPERTY_TYPE 2.
                sCustomPropertyIds = string.Join(",", oDsInput.Tables["INPUT_MAIN"].AsEnumerable()
                                                .Where(row => row.Field<int?>("PROPERTY_TYPE") == 2)
                                                .Select(row => row.Field<int?>("PROPERTY_ID"))
                                                .Distinct().ToArray()).TrimStart(',');

                if (sCustomPropertyIds.Length > 0)
                {
                    // Same mapping as for private properties, recomputed because this block runs
                    // even when no private ids were found.
                    if (nObjTypeForRemove == (int)CEnumerator.Objects.Engineering)
                    {
                        nInputObjectConverted = (int)CEnumerator.Objects.WFEngineering;
                    }
                    else if (nObjTypeForRemove == (int)CEnumerator.Objects.EngineeringDocuments)
                    {
                        nInputObjectConverted = (int)CEnumerator.Objects.Document;
                    }
                    else
                    {
                        nInputObjectConverted = nObjTypeForRemove;
                    }

                    slParameters = new List<string>();
                    slParameters.Add(sCustomPropertyIds);
                    slParameters.Add(nInputObjectConverted.ToString());
                    // Added after the private query, so with both present the custom metadata is
                    // result table 1, otherwise table 0.
                    slSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.CustomObjects, 80, slParameters));
                }

                #endregion

                odsLOVDtls = new DataSet();
                // Runs every collected query in order; when neither id list was built, the result
                // is not inspected because the checks below are skipped.
                odsLOVDtls = oDB.GetData(slSQLs);

                // Metadata is required only when the input references properties; with no property
                // ids this validation block is skipped entirely.
                if (sTempstring.Length > 0 || sCustomPropertyIds.Length > 0)
                {
                    // Table 0 must exist and be non-empty; it is the private table when private
                    // ids exist, otherwise the custom table.
                    if ((odsLOVDtls == null) || (odsLOVDtls.Tables.Count < 1) || (odsLOVDtls.Tables[0].Rows.Count < 1))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 238), sFormatErrorMsg, (int)eObjects, nID);
                        eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                        return eReturnCode;
                    }

                    // nPropertyType here is an index into odsLOVDtls, not a property type: it
                    // starts at 0 and advances past the private table so the custom check reads
                    // the next one.
                    nPropertyType = 0;

                    //Private Properties check
                    if (sTempstring.Length > 0)
                    {
                        // Each distinct requested private id must return exactly one metadata row.
                        // Example: ids 4 and 9 requested but only 4 found gives 2 versus 1, so the
                        // method fails with message 180; two metadata rows for one id also make
                        // the counts differ.
                        if (oDsInput.Tables["INPUT_MAIN"].AsEnumerable()
                                .Where(row => row.Field<int?>("PROPERTY_TYPE") == 1)
                                .Select(row => row.Field<int?>("PROPERTY_ID")).Distinct().Count() != odsLOVDtls.Tables[nPropertyType].Rows.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 180), sFormatErrorMsg, (int)eObjects, nID);
                            eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                            return eReturnCode;
                        }
                        nPropertyType = nPropertyType + 1;
                    }

                    //Custom Properties check
                    if (sCustomPropertyIds.Length > 0)
                    {
                        // Same one-row-per-id check for custom ids against the custom table,
                        // failing with message 181.
                        if (oDsInput.Tables["INPUT_MAIN"].AsEnumerable()
                                .Where(row => row.Field<int?>("PROPERTY_TYPE") == 2)
                                .Select(row => row.Field<int?>("PROPERTY_ID")).Distinct().Count() != odsLOVDtls.Tables[nPropertyType].Rows.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 181), sFormatErrorMsg, (int)eObjects, nID);
                            eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                            return eReturnCode;
                        }
                    }
                }

                #region "UI Data provide Rule text"

                // The stored criteria list is the base onto which removes, updates and inserts are
                // applied. In UI mode it is loaded for the object id; otherwise an empty table
                // with the same columns is used.
                if (ruleType == CEnumerator.Utilities.RuleType.UI)
                {
                    if (eObjects == CEnumerator.Objects.DocSearch)
                    {
                        // The object id comes from the first input row that has one; nID stays 0
                        // when none does.
                        odrObjectIdDtl = oDsInput.Tables["INPUT_MAIN"].Select("OBJECT_ID IS NOT NULL");
                        if (odrObjectIdDtl != null && odrObjectIdDtl.Length > 0)
                        {
                            nID = Convert.ToInt32(odrObjectIdDtl[0]["OBJECT_ID"]);
                        }
                        slParameters = new List<string>();
                        slParameters.Add(nID.ToString());
                        slParameters.Add(moTools.GetLanguageSpecificField("DESCRIPTION"));
                        slParameters.Add(moTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                        slParameters.Add(moTools.GetLanguageSpecificField("LOV_VALUE"));

                        odsPropertyList = new DataSet();
                        // Each of the three loaders must return the same named columns, since
                        // every step below reads and writes CRITERIA_ID, SL_NO, OPERATOR,
                        // CONDITION1 to CONDITION3, FIELD_NAME and related columns on table 0.
                        odsPropertyList = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocMgt, 114, slParameters));
                    }
                    else if (eObjects == CEnumerator.Objects.ItemFolder)
                    {
                        odrObjectIdDtl = oDsInput.Tables["INPUT_MAIN"].Select("OBJECT_ID IS NOT NULL");
                        if (odrObjectIdDtl != null && odrObjectIdDtl.Length > 0)
                        {
                            nID = Convert.ToInt32(odrObjectIdDtl[0]["OBJECT_ID"]);
                        }
                        slParameters = new List<string>();
                        slParameters.Add(nID.ToString());
                        slParameters.Add(moTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                        slParameters.Add(moTools.GetLanguageSpecificField("DESCRIPTION"));

                        odsPropertyList = new DataSet();
                        odsPropertyList = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.FolderMgt, 22, slParameters));
                    }
                    else if (eObjects == CEnumerator.Objects.Item)
                    {
                        odrObjectIdDtl = oDsInput.Tables["INPUT_MAIN"].Select("OBJECT_ID IS NOT NULL");
                        if (odrObjectIdDtl != null && odrObjectIdDtl.Length > 0)
                        {
                            nID = Convert.ToInt32(odrObjectIdDtl[0]["OBJECT_ID"]);
                        }
                        slParameters = new List<string>();
                        slParameters.Add(nID.ToString());
                        slParameters.Add(moTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                        slParameters.Add(moTools.GetLanguageSpecificField("LOV_VALUE"));

                        odsPropertyList = new DataSet();
                        odsPropertyList = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ItemMgt, 103, slParameters));
                    }
                }
                else
                {
                    // Non-UI mode runs the document criteria query with nID 0 only to obtain its
                    // columns; Clone copies the schema without rows, so the rule is built from
                    // insert rows alone.
                    slParameters = new List<string>();
                    slParameters.Add(nID.ToString());
                    slParameters.Add(moTools.GetLanguageSpecificField("DESCRIPTION"));
                    slParameters.Add(moTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                    slParameters.Add(moTools.GetLanguageSpecificField("LOV_VALUE"));

                    odsPropertyList = new DataSet();
                    odsPropertyList = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DocMgt, 114, slParameters));

                    DataTable odt = new DataTable();
                    odt = odsPropertyList.Tables[0].Clone();

                    odsPropertyList = new DataSet();
                    odsPropertyList.Tables.Add(odt);
                }

                #endregion

                // Removes run first so later updates and inserts work on the reduced list. Each
                // remove row deletes the first stored row with the same CRITERIA_ID; ids not in
                // the list are ignored.
                odrRemoveDtl = oDsInput.Tables["INPUT_MAIN"].Select("OPERATION_ID=" + (int)CEnumerator.Operation.Remove);
                if (odrRemoveDtl != null && odrRemoveDtl.Length > 0)
                {
                    for (int i = 0; i < odrRemoveDtl.Count(); i++)
                    {
                        // CRITERIA_ID is concatenated into the filter expression as text, so it
                        // must be a numeric value for the Select to parse.
                        odrPropertyDetl = odsPropertyList.Tables[0].Select("CRITERIA_ID=" + odrRemoveDtl[i]["CRITERIA_ID"]);
                        if (odrPropertyDetl != null && odrPropertyDetl.Length > 0)
                        {
                            odsPropertyList.Tables[0].Rows.Remove(odrPropertyDetl[0]);
                            odsPropertyList.Tables[0].AcceptChanges();
                        }
                    }
                }

                //Updated data
                odrCriteriaUpdateDtl = oDsInput.Tables["INPUT_MAIN"].Select("OPERATION_ID=" + (int)CEnumerator.Operation.Update);
                // Update rows overwrite only the fields they supply; a DBNull field keeps the
                // stored value. An update whose CRITERIA_ID is not in the stored list is skipped
                // without a message.
                if (odrCriteriaUpdateDtl != null && odrCriteriaUpdateDtl.Length > 0)
                {
                    for (int i = 0; i < odrCriteriaUpdateDtl.Count(); i++)
                    {
                        // Reset per row because it indexes odsLOVDtls: private table first, custom
                        // next.
                        nPropertyType = 0;
                        odrPropertyDetl = odsPropertyList.Tables[0].Select("CRITERIA_ID=" + odrCriteriaUpdateDtl[i]["CRITERIA_ID"]);
                        if (odrPropertyDetl != null && odrPropertyDetl.Length > 0)
                        {
                            if (odrCriteriaUpdateDtl[i]["CONDITION1"] != DBNull.Value)
                            {
                                odrPropertyDetl[0]["CONDITION1"] = odrCriteriaUpdateDtl[i]["CONDITION1"];
                            }
                            if (odrCriteriaUpdateDtl[i]["CONDITION2"] != DBNull.Value)
                            {
                                odrPropertyDetl[0]["CONDITION2"] = odrCriteriaUpdateDtl[i]["CONDITION2"];
                            }
                            if (odrCriteriaUpdateDtl[i]["CONDITION3"] != DBNull.Value)
                            {
                                odrPropertyDetl[0]["CONDITION3"] = odrCriteriaUpdateDtl[i]["CONDITION3"];
                            }
                            if (odrCriteriaUpdateDtl[i]["OPERATOR"] != DBNull.Value)
                            {
                                odrPropertyDetl[0]["OPERATOR"] = odrCriteriaUpdateDtl[i]["OPERATOR"];
                            }
                            if (odrCriteriaUpdateDtl[i]["PROPERTY_VALUE"] != DBNull.Value)
                            {
                                odrPropertyDetl[0]["PROPERTY_VALUE"] = odrCriteriaUpdateDtl[i]["PROPERTY_VALUE"];
                            }
                            // Key values for this criterion are gathered from INPUT_KEYVALUE rows
                            // with the same CRITERIA_ID and joined with commas, e.g. keys 12 and
                            // 15 give "12,15"; with no match the field becomes empty. The table is
                            // looked up by name once any second table exists.
                            if (oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_KEYVALUE"].Rows.Count > 0)
                            {
                                odrPropertyDetl[0]["PROPERTY_KEY_VALUE"] = string.Join(",", oDsInput.Tables["INPUT_KEYVALUE"].AsEnumerable()
                                .Where(row => row.Field<int?>("CRITERIA_ID") == Convert.ToInt32(odrCriteriaUpdateDtl[i]["CRITERIA_ID"]))
                                .Select(row => row.Field<string>("PROPERTY_KEY_VALUE")).ToArray());
                            }

                            if (odrCriteriaUpdateDtl[i]["SL_NO"] != DBNull.Value)
                            {
                                odrPropertyDetl[0]["SL_NO"] = odrCriteriaUpdateDtl[i]["SL_NO"];
                            }
                            // A changed PROPERTY_ID must come with its PROPERTY_TYPE, otherwise
                            // the update fails with message 192, because the type decides which
                            // metadata table is searched next.
                            if (odrCriteriaUpdateDtl[i]["PROPERTY_ID"] != DBNull.Value)
                            {
                                odrPropertyDetl[0]["PROPERTY_ID"] = odrCriteriaUpdateDtl[i]["PROPERTY_ID"];
                                if (odrCriteriaUpdateDtl[i]["PROPERTY_TYPE"] != DBNull.Value)
                                {
                                    odrPropertyDetl[0]["PROPERTY_TYPE"] = odrCriteriaUpdateDtl[i]["PROPERTY_TYPE"];
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 192), sFormatErrorMsg, (int)eObjects, nID);
                                    eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                                    return eReturnCode;
                                }
                            }

                            //private properties
                            if (sTempstring.Length > 0)
                            {
                                // Metadata is looked up only when the row's effective type is
                                // Standard; the lookup id prefers the update's PROPERTY_ID and
                                // falls back to the stored one.
                                if (Convert.ToInt32(odrPropertyDetl[0]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.Standard)
                                {
                                    odrPropertyInfo = odsLOVDtls.Tables[nPropertyType].Select("PROPERTY_ID=" + ((odrCriteriaUpdateDtl[i]["PROPERTY_ID"] != DBNull.Value) ? odrCriteriaUpdateDtl[i]["PROPERTY_ID"].ToString() : odrPropertyDetl[0]["PROPERTY_ID"].ToString()));
                                    if (odrPropertyInfo != null && odrPropertyInfo.Length > 0)
                                    {
                                        odrPropertyDetl[0]["TABLE_ALIAS"] = odrPropertyInfo[0]["TABLE_ALIAS"];

                                        // GENEALOGY_STRING and DOC_ORIGIN ignore their metadata
                                        // FIELD_NAME: the column is built from the table alias
                                        // plus a fixed code column, and PROPERTY_NAME is renamed
                                        // to match. Example: alias D gives D.ORIGIN_CODE and
                                        // PROPERTY_NAME ORIGIN_CODE.
                                        if (odrPropertyInfo[0]["PROPERTY_NAME"].ToString().Equals("GENEALOGY_STRING"))
                                        {
                                            odrPropertyDetl[0]["FIELD_NAME"] = odrPropertyInfo[0]["TABLE_ALIAS"].ToString() + "." + "GEN_STR_DISP_STYLE_CODE";
                                            odrPropertyDetl[0]["PROPERTY_NAME"] = "GEN_STR_DISP_STYLE_CODE";
                                        }
                                        else if (odrPropertyInfo[0]["PROPERTY_NAME"].ToString().Equals("DOC_ORIGIN"))
                                        {
                                            odrPropertyDetl[0]["FIELD_NAME"] = odrPropertyInfo[0]["TABLE_ALIAS"].ToString() + "." + "ORIGIN_CODE";
                                            odrPropertyDetl[0]["PROPERTY_NAME"] = "ORIGIN_CODE";
                                        }
                                        else
                                        {
                                            odrPropertyDetl[0]["FIELD_NAME"] = odrPropertyInfo[0]["FIELD_NAME"];
                                            odrPropertyDetl[0]["PROPERTY_NAME"] = odrPropertyInfo[0]["PROPERTY_NAME"];
                                        }

                                        // For this one date expression the style argument 126 is
                                        // textually replaced by 111; Replace acts on every
                                        // occurrence of "126", which in this exact text appears
                                        // once.
                                        if (odrPropertyInfo[0]["FIELD_NAME"].ToString().Equals("CONVERT(char(10), ISNULL(ISNULL(WD.NEXT_MAND_DATE,WD.FORECAST_FINISH_DATE),WD.PLAN_FINISH_DATE), 126)"))
                                        {
                                            odrPropertyDetl[0]["FIELD_NAME"] = odrPropertyInfo[0]["FIELD_NAME"].ToString().Replace("126", "111");
                                        }

                                        odrPropertyDetl[0]["DATA_TYPE"] = odrPropertyInfo[0]["DATA_TYPE"];
                                        // A stored KEY_FIELD_NAME is cleared when the new metadata
                                        // has none, so a key column left from the previous
                                        // property cannot pair with the new one.
                                        if (odrPropertyInfo[0]["KEY_FIELD_NAME"] != DBNull.Value)
                                        {
                                            odrPropertyDetl[0]["KEY_FIELD_NAME"] = odrPropertyInfo[0]["KEY_FIELD_NAME"];
                                        }
                                        else if (odrPropertyInfo[0]["KEY_FIELD_NAME"] == DBNull.Value && odrPropertyDetl[0]["KEY_FIELD_NAME"] != DBNull.Value)
                                        {
                                            odrPropertyDetl[0]["KEY_FIELD_NAME"] = null;
                                        }
                                        if (odrPropertyInfo[0]["LOV_TYPE"] != DBNull.Value)
                                        {
                                            odrPropertyDetl[0]["LOV_TYPE"] = odrPropertyInfo[0]["LOV_TYPE"];
                                        }
                                        else
                                        {
                                            odrPropertyDetl[0]["LOV_TYPE"] = DBNull.Value;
                                        }
                                        // PROPERTY_DESCRIPTION is the label written into the
                                        // readable rule and into later messages for this row.
                                        odrPropertyDetl[0]["PROPERTY_DESCRIPTION"] = odrPropertyInfo[0]["DESCRIPTION"];

                                        bValidPropertyValue = true;
                                        bValidDay = true;
                                        // The value checked is the update's PROPERTY_VALUE if
                                        // given, else the stored one, else empty; the operator
                                        // follows the same fallback. Failures are recorded in
                                        // bValidFormat, but processing continues so every error is
                                        // collected.
                                        IsValidPropertyValue(((odrCriteriaUpdateDtl[i]["PROPERTY_VALUE"] == DBNull.Value) ? ((odrPropertyDetl[0]["PROPERTY_VALUE"] != DBNull.Value) ? odrPropertyDetl[0]["PROPERTY_VALUE"].ToString() : string.Empty) : odrCriteriaUpdateDtl[i]["PROPERTY_VALUE"].ToString()),
                                            Convert.ToInt32(odrPropertyInfo[0]["DATA_TYPE"]), ((odrCriteriaUpdateDtl[i]["OPERATOR"] != DBNull.Value) ? Convert.ToInt32(odrCriteriaUpdateDtl[i]["OPERATOR"]) : Convert.ToInt32(odrPropertyDetl[0]["OPERATOR"])), ref bValidPropertyValue, ref bValidDay);
                                        if (bValidPropertyValue == false)
                                        {
                                            slKeyFieldValue = new List<string>();
                                            slKeyFieldValue.Add(odrPropertyInfo[0]["DESCRIPTION"].ToString());
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 182, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                            bValidFormat = false;
                                        }
                                        if (bValidDay == false)
                                        {
                                            slKeyFieldValue = new List<string>();
                                            slKeyFieldValue.Add(odrPropertyInfo[0]["DESCRIPTION"].ToString());
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 183, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                            bValidFormat = false;
                                        }
                                    }
                                }
                                // Advanced whether or not this row was Standard, so the custom
                                // block always reads the table after the private one.
                                nPropertyType = nPropertyType + 1;
                            }

                            //custom properties
                            if (sCustomPropertyIds.Length > 0)
                            {
                                if (Convert.ToInt32(odrPropertyDetl[0]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.Custom)
                                {
                                    // Custom metadata is keyed by CHAR_ID rather than PROPERTY_ID,
                                    // and its label comes from CHAR_NAME.
                                    odrPropertyInfo = odsLOVDtls.Tables[nPropertyType].Select("CHAR_ID=" + ((odrCriteriaUpdateDtl[i]["PROPERTY_ID"] != DBNull.Value) ? odrCriteriaUpdateDtl[i]["PROPERTY_ID"].ToString() : odrPropertyDetl[0]["PROPERTY_ID"].ToString()));
                                    if (odrPropertyInfo != null && odrPropertyInfo.Length > 0)
                                    {
                                        // Custom properties always point at the
                                        // CUSTOM_OBJECT_CHAR_DETAILS table with the metadata
                                        // FIELD_NAME as column, e.g. C3 gives
                                        // CUSTOM_OBJECT_CHAR_DETAILS.C3.
                                        odrPropertyDetl[0]["TABLE_ALIAS"] = "CUSTOM_OBJECT_CHAR_DETAILS";
                                        odrPropertyDetl[0]["FIELD_NAME"] = "CUSTOM_OBJECT_CHAR_DETAILS." + odrPropertyInfo[0]["FIELD_NAME"].ToString();
                                        odrPropertyDetl[0]["PROPERTY_NAME"] = odrPropertyInfo[0]["FIELD_NAME"];
                                        odrPropertyDetl[0]["DATA_TYPE"] = odrPropertyInfo[0]["DATA_TYPE"];
                                        if (odrPropertyInfo[0]["LOV_TYPE"] != DBNull.Value)
                                        {
                                            odrPropertyDetl[0]["LOV_TYPE"] = odrPropertyInfo[0]["LOV_TYPE"];
                                        }
                                        else
                                        {
                                            odrPropertyDetl[0]["LOV_TYPE"] = DBNull.Value;
                                        }
                                        odrPropertyDetl[0]["PROPERTY_DESCRIPTION"] = odrPropertyInfo[0]["CHAR_NAME"];

                                        bValidPropertyValue = true;
                                        bValidDay = true;
                                        // Yes/no list values skip the format check; their
                                        // operators are limited instead in the main loop below.
                                        if (odrPropertyDetl[0]["LOV_TYPE"] == DBNull.Value || Convert.ToInt32(odrPropertyDetl[0]["LOV_TYPE"]) != (int)CEnumerator.Properties.LOVType.YN)
                                        {
                                            IsValidPropertyValue(((odrCriteriaUpdateDtl[i]["PROPERTY_VALUE"] == DBNull.Value) ? ((odrPropertyDetl[0]["PROPERTY_VALUE"] != DBNull.Value) ? odrPropertyDetl[0]["PROPERTY_VALUE"].ToString() : string.Empty) : odrCriteriaUpdateDtl[i]["PROPERTY_VALUE"].ToString()),
                                            Convert.ToInt32(odrPropertyInfo[0]["DATA_TYPE"]), ((odrCriteriaUpdateDtl[i]["OPERATOR"] != DBNull.Value) ? Convert.ToInt32(odrCriteriaUpdateDtl[i]["OPERATOR"]) : Convert.ToInt32(odrPropertyDetl[0]["OPERATOR"])), ref bValidPropertyValue, ref bValidDay);
                                        }
                                        if (bValidPropertyValue == false)
                                        {
                                            slKeyFieldValue = new List<string>();
                                            slKeyFieldValue.Add(odrPropertyInfo[0]["CHAR_NAME"].ToString());
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 182, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                            bValidFormat = false;
                                        }
                                        if (bValidDay == false)
                                        {
                                            slKeyFieldValue = new List<string>();
                                            slKeyFieldValue.Add(odrPropertyInfo[0]["CHAR_NAME"].ToString());
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 183, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                            bValidFormat = false;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Commits the edits made through the row references before insert rows are
                    // added to the same table.
                    odsPropertyList.Tables[0].AcceptChanges();
                }

                // Insert rows become new rows of the working list. SL_NO, OPERATOR, PROPERTY_ID
                // and PROPERTY_TYPE are copied unconditionally; the optional fields only when
                // present.
                odrCriteriaInsertDtl = oDsInput.Tables["INPUT_MAIN"].Select("OPERATION_ID=" + (int)CEnumerator.Operation.Insert);
                if (odrCriteriaInsertDtl != null && odrCriteriaInsertDtl.Length > 0)
                {
                    for (int i = 0; i < odrCriteriaInsertDtl.Count(); i++)
                    {
                        nPropertyType = 0;
                        DataRow odrInsertedRecord = odsPropertyList.Tables[0].NewRow();
                        odrInsertedRecord["SL_NO"] = odrCriteriaInsertDtl[i]["SL_NO"];
                        odrInsertedRecord["OPERATOR"] = odrCriteriaInsertDtl[i]["OPERATOR"];
                        odrInsertedRecord["PROPERTY_ID"] = odrCriteriaInsertDtl[i]["PROPERTY_ID"];
                        odrInsertedRecord["PROPERTY_TYPE"] = odrCriteriaInsertDtl[i]["PROPERTY_TYPE"];
                        if (odrCriteriaInsertDtl[i]["PROPERTY_VALUE"] != DBNull.Value)
                        {
                            odrInsertedRecord["PROPERTY_VALUE"] = odrCriteriaInsertDtl[i]["PROPERTY_VALUE"];
                        }
                        if (odrCriteriaInsertDtl[i]["CONDITION1"] != DBNull.Value)
                        {
                            odrInsertedRecord["CONDITION1"] = odrCriteriaInsertDtl[i]["CONDITION1"];
                        }
                        if (odrCriteriaInsertDtl[i]["CONDITION2"] != DBNull.Value)
                        {
                            odrInsertedRecord["CONDITION2"] = odrCriteriaInsertDtl[i]["CONDITION2"];
                        }
                        if (odrCriteriaInsertDtl[i]["CONDITION3"] != DBNull.Value)
                        {
                            odrInsertedRecord["CONDITION3"] = odrCriteriaInsertDtl[i]["CONDITION3"];
                        }
                        // Inserted criteria match their key values by SL_NO, whereas updates match
                        // by CRITERIA_ID.
                        if (oDsInput.Tables.Count > 1 && oDsInput.Tables["INPUT_KEYVALUE"].Rows.Count > 0)
                        {
                            odrInsertedRecord["PROPERTY_KEY_VALUE"] = string.Join(",", oDsInput.Tables["INPUT_KEYVALUE"].AsEnumerable()
                            .Where(row => row.Field<int?>("SL_NO") == Convert.ToInt32(odrCriteriaInsertDtl[i]["SL_NO"]))
                            .Select(row => row.Field<string>("PROPERTY_KEY_VALUE")).ToArray());
                        }

                        //private properties
                        if (sTempstring.Length > 0)
                        {
                            if (Convert.ToInt32(odrCriteriaInsertDtl[i]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.Standard)
                            {
                                odrPropertyInfo = odsLOVDtls.Tables[nPropertyType].Select("PROPERTY_ID=" + odrCriteriaInsertDtl[i]["PROPERTY_ID"].ToString());
                                if (odrPropertyInfo != null && odrPropertyInfo.Length > 0)
                                {
                                    odrInsertedRecord["TABLE_ALIAS"] = odrPropertyInfo[0]["TABLE_ALIAS"];
                                    if (odrPropertyInfo[0]["PROPERTY_NAME"].ToString().Equals("GENEALOGY_STRING"))
                                    {
                                        odrInsertedRecord["FIELD_NAME"] = odrPropertyInfo[0]["TABLE_ALIAS"].ToString() + "." + "GEN_STR_DISP_STYLE_CODE";
                                        odrInsertedRecord["PROPERTY_NAME"] = "GEN_STR_DISP_STYLE_CODE";
                                    }
                                    else if (odrPropertyInfo[0]["PROPERTY_NAME"].ToString().Equals("DOC_ORIGIN"))
                                    {
                                        odrInsertedRecord["FIELD_NAME"] = odrPropertyInfo[0]["TABLE_ALIAS"].ToString() + "." + "ORIGIN_CODE";
                                        odrInsertedRecord["PROPERTY_NAME"] = "ORIGIN_CODE";
                                    }
                                    else
                                    {
                                        odrInsertedRecord["FIELD_NAME"] = odrPropertyInfo[0]["FIELD_NAME"];
                                        odrInsertedRecord["PROPERTY_NAME"] = odrPropertyInfo[0]["PROPERTY_NAME"];
                                    }

                                    if (odrPropertyInfo[0]["FIELD_NAME"].ToString().Equals("CONVERT(char(10), ISNULL(ISNULL(WD.NEXT_MAND_DATE,WD.FORECAST_FINISH_DATE),WD.PLAN_FINISH_DATE), 126)"))
                                    {
                                        odrInsertedRecord["FIELD_NAME"] = odrPropertyInfo[0]["FIELD_NAME"].ToString().Replace("126", "111");
                                    }

                                    odrInsertedRecord["DATA_TYPE"] = odrPropertyInfo[0]["DATA_TYPE"];
                                    // Unlike updates, an absent KEY_FIELD_NAME or LOV_TYPE is
                                    // simply left unset, as the new row starts without values.
                                    if (odrPropertyInfo[0]["KEY_FIELD_NAME"] != DBNull.Value)
                                    {
                                        odrInsertedRecord["KEY_FIELD_NAME"] = odrPropertyInfo[0]["KEY_FIELD_NAME"];
                                    }
                                    if (odrPropertyInfo[0]["LOV_TYPE"] != DBNull.Value)
                                    {
                                        odrInsertedRecord["LOV_TYPE"] = odrPropertyInfo[0]["LOV_TYPE"];
                                    }
                                    odrInsertedRecord["PROPERTY_DESCRIPTION"] = odrPropertyInfo[0]["DESCRIPTION"];

                                    bValidPropertyValue = true;
                                    bValidDay = true;
                                    // The insert's own value and operator are validated; a DBNull
                                    // PROPERTY_VALUE reaches the check as an empty string via
                                    // ToString.
                                    IsValidPropertyValue(odrCriteriaInsertDtl[i]["PROPERTY_VALUE"].ToString(),
                                        Convert.ToInt32(odrPropertyInfo[0]["DATA_TYPE"]), Convert.ToInt32(odrCriteriaInsertDtl[i]["OPERATOR"]), ref bValidPropertyValue, ref bValidDay);
                                    if (bValidPropertyValue == false)
                                    {
                                        slKeyFieldValue = new List<string>();
                                        slKeyFieldValue.Add(odrPropertyInfo[0]["DESCRIPTION"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 182, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                        bValidFormat = false;
                                    }
                                    if (bValidDay == false)
                                    {
                                        slKeyFieldValue = new List<string>();
                                        slKeyFieldValue.Add(odrPropertyInfo[0]["DESCRIPTION"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 183, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                        bValidFormat = false;
                                    }
                                }
                            }
                            // Advanced whether or not this insert was Standard, keeping the custom
                            // lookup on the next table.
                            nPropertyType = nPropertyType + 1;
                        }

                        //custom properties
                        if (sCustomPropertyIds.Length > 0)
                        {
                            if (Convert.ToInt32(odrCriteriaInsertDtl[i]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.Custom)
                            {
                                odrPropertyInfo = odsLOVDtls.Tables[nPropertyType].Select("CHAR_ID=" + odrCriteriaInsertDtl[i]["PROPERTY_ID"].ToString());
                                if (odrPropertyInfo != null && odrPropertyInfo.Length > 0)
                                {
                                    odrInsertedRecord["TABLE_ALIAS"] = "CUSTOM_OBJECT_CHAR_DETAILS";
                                    odrInsertedRecord["FIELD_NAME"] = "CUSTOM_OBJECT_CHAR_DETAILS." + odrPropertyInfo[0]["FIELD_NAME"].ToString();
                                    odrInsertedRecord["PROPERTY_NAME"] = odrPropertyInfo[0]["FIELD_NAME"];
                                    odrInsertedRecord["DATA_TYPE"] = odrPropertyInfo[0]["DATA_TYPE"];
                                    odrInsertedRecord["PROPERTY_DESCRIPTION"] = odrPropertyInfo[0]["CHAR_NAME"];
                                    if (odrPropertyInfo[0]["LOV_TYPE"] != DBNull.Value)
                                    {
                                        odrInsertedRecord["LOV_TYPE"] = odrPropertyInfo[0]["LOV_TYPE"];
                                    }

                                    bValidPropertyValue = true;
                                    bValidDay = true;
                                    if (odrPropertyInfo[0]["LOV_TYPE"] == DBNull.Value || Convert.ToInt32(odrPropertyInfo[0]["LOV_TYPE"]) != (int)CEnumerator.Properties.LOVType.YN)
                                    {
                                        IsValidPropertyValue(odrCriteriaInsertDtl[i]["PROPERTY_VALUE"].ToString(),
                                        Convert.ToInt32(odrPropertyInfo[0]["DATA_TYPE"]), Convert.ToInt32(odrCriteriaInsertDtl[i]["OPERATOR"]), ref bValidPropertyValue, ref bValidDay);
                                    }
                                    if (bValidPropertyValue == false)
                                    {
                                        slKeyFieldValue = new List<string>();
                                        slKeyFieldValue.Add(odrPropertyInfo[0]["CHAR_NAME"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 182, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                        bValidFormat = false;
                                    }
                                    if (bValidDay == false)
                                    {
                                        slKeyFieldValue = new List<string>();
                                        slKeyFieldValue.Add(odrPropertyInfo[0]["CHAR_NAME"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 183, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                        bValidFormat = false;
                                    }
                                }
                            }
                        }

                        // The row is added even when no metadata matched; its FIELD_NAME and
                        // DATA_TYPE then stay empty.
                        odsPropertyList.Tables[0].Rows.Add(odrInsertedRecord);
                    }
                    odsPropertyList.AcceptChanges();
                }
                // All value-format errors from updates and inserts are reported together before
                // this single failure return.
                if (bValidFormat == false)
                {
                    eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                    return eReturnCode;
                }

                // Reset so the key-value checks in the row loop start clean.
                bValidFormat = true;
                // Every criterion must have a distinct SL_NO, and a null SL_NO converts to 0.
                // Example: values 1, 2, 2 give 2 distinct values for 3 rows and fail with message
                // 184.
                if (odsPropertyList.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<int?>("SL_NO"))).Distinct().Count() != odsPropertyList.Tables[0].Rows.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 184), sFormatErrorMsg, (int)eObjects, nID);
                    eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                    return eReturnCode;
                }

                // The list is rebuilt as a new table sorted by SL_NO ascending and put back at
                // index 0, so clauses and the first-row checks follow sequence order rather than
                // load or insert order.
                DataView odvToBeSortedView = new DataView();
                DataView odvSortedView = odsPropertyList.Tables[0].DefaultView;
                odvSortedView.Sort = "SL_NO asc";
                odtFinalDetail = new DataTable();
                odtFinalDetail = odvSortedView.ToTable();
                odsPropertyList.Tables.RemoveAt(0);
                odsPropertyList.Tables.Add(odtFinalDetail);

                // Each sorted row yields one clause of the internal rule and one of the external
                // rule; rule-level problems are flagged and reported after the loop, while hard
                // errors return at once.
                for (int i = 0; i < odsPropertyList.Tables[0].Rows.Count; i++)
                {
                    bIsCurrentDate = false;

                    // A PROPERTY_TYPE other than Standard or Custom sets the flag that later
                    // yields message 188.
                    if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["PROPERTY_TYPE"]) != (int)CEnumerator.PersonalFolder.PropertyType.Custom
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["PROPERTY_TYPE"]) != (int)CEnumerator.PersonalFolder.PropertyType.Standard)
                    {
                        bIsEngineeringData = true;
                    }

                    // An operator outside this list of fourteen sets the flag reported after the
                    // loop as message 189.
                    if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.Like
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.BeginsWith
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.Equal
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.BetweenValues
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.NotEqual
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.EndsWith
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.Greater
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.Fuzzy
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.Less
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.Wildcard
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.NotLike
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.GreaterOrEqual
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.LessOrEqual
                        && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.NotBetweenValues)
                    {
                        bIsMathematicalOperator = true;
                    }

                    // CONDITION1 is the connector before the clause; after upper-casing and
                    // removing spaces it must be empty, AND, OR, NOT, ANDNOT or ORNOT. So "and
                    // not" is accepted as ANDNOT, while "XOR" sets the flag for message 190.
                    if (odsPropertyList.Tables[0].Rows[i]["CONDITION1"].ToString().Length > 0
                         && odsPropertyList.Tables[0].Rows[i]["CONDITION1"].ToString().ToUpper().Replace(" ", string.Empty).Equals("AND") == false
                        && odsPropertyList.Tables[0].Rows[i]["CONDITION1"].ToString().ToUpper().Replace(" ", string.Empty).Equals("OR") == false
                        && odsPropertyList.Tables[0].Rows[i]["CONDITION1"].ToString().ToUpper().Replace(" ", string.Empty).Equals("NOT") == false
                        && odsPropertyList.Tables[0].Rows[i]["CONDITION1"].ToString().ToUpper().Replace(" ", string.Empty).Equals("ANDNOT") == false
                        && odsPropertyList.Tables[0].Rows[i]["CONDITION1"].ToString().ToUpper().Replace(" ", string.Empty).Equals("ORNOT") == false)
                    {
                        bIsValidCondition = true;
                    }

                    if (odsPropertyList.Tables[0].Rows[i]["CONDITION2"].ToString().Length > 0)
                    {
                        // CONDITION2 may hold only opening brackets and CONDITION3 only closing
                        // ones; e.g. "((" passes but "( a" sets the flag. Their total counts are
                        // compared at the end.
                        if (odsPropertyList.Tables[0].Rows[i]["CONDITION2"].ToString().ToArray().Count(x => !x.Equals('(')) > 0)
                        {
                            bIsValidCondition = true;
                        }
                    }

                    if (odsPropertyList.Tables[0].Rows[i]["CONDITION3"].ToString().Length > 0)
                    {
                        if (odsPropertyList.Tables[0].Rows[i]["CONDITION3"].ToString().ToArray().Count(x => !x.Equals(')')) > 0)
                        {
                            bIsValidCondition = true;
                        }
                    }

                    if (odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString().Length > 0)
                    {
                        // The marker <<Current Date>> in the value selects a date-time format mask
                        // for the field when the generic clause is built.
                        if (odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString().Contains("<<Current Date>>"))
                        {
                            bIsCurrentDate = true;
                        }
                    }

                    // Without DATA_TYPE, -1 is passed to the formatter and to the condition
                    // builder.
                    if (odsPropertyList.Tables[0].Rows[i]["DATA_TYPE"] != DBNull.Value)
                    {
                        nDataType = Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["DATA_TYPE"]);
                    }
                    else
                    {
                        nDataType = -1;
                    }
                    // Yes/no lists limit operators by property type: Standard allows Equal,
                    // NotEqual, both between forms, >= and <=; Custom allows Equal, NotEqual,
                    // EndsWith, BeginsWith, Like, NotLike and both between forms. Any other
                    // operator fails at once with message 183.
                    if (odsPropertyList.Tables[0].Rows[i]["LOV_TYPE"] != DBNull.Value && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["LOV_TYPE"]) == (int)CEnumerator.Properties.LOVType.YN)
                    {
                        if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.Standard
                            && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.Equal
                            && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.NotEqual
                            && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.BetweenValues
                            && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.NotBetweenValues
                            && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.GreaterOrEqual
                            && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.LessOrEqual)
                        {
                            slKeyFieldValue = new List<string>();
                            slKeyFieldValue.Add(odsPropertyList.Tables[0].Rows[i]["PROPERTY_DESCRIPTION"].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 183, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                            eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                            return eReturnCode;
                        }

                        if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.Custom)
                        {
                            if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.Equal
                             && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.NotEqual
                                && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.EndsWith
                                && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.BeginsWith
                                && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.Like
                                && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.NotLike
                                && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.BetweenValues
                                && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.NotBetweenValues)
                            {
                                slKeyFieldValue = new List<string>();
                                slKeyFieldValue.Add(odsPropertyList.Tables[0].Rows[i]["PROPERTY_DESCRIPTION"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 183, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                                return eReturnCode;
                            }
                            // For custom yes/no fields the column is wrapped in commas and the
                            // value padded, so the match is made against one comma-bounded entry.
                            // Example: value Y with Equal becomes field "',' + X + ','", value
                            // ",Y," and operator Like; NotEqual becomes NotLike; EndsWith gives
                            // "%,Y" and BeginsWith "Y,%".
                            if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.EndsWith)
                            {
                                odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"] = "','" + " + " + odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"].ToString() + " + " + "','";
                                odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"] = "%," + odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString();
                            }
                            else if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.BeginsWith)
                            {
                                odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"] = "','" + " + " + odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"].ToString() + " + " + "','";
                                odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"] = odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString() + ",%";
                            }
                            else if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.Equal)
                            {
                                odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"] = "','" + " + " + odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"].ToString() + " + " + "','";
                                odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"] = "," + odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString() + ",";
                                odsPropertyList.Tables[0].Rows[i]["OPERATOR"] = (int)CEnumerator.Utilities.Operator.Like;
                            }
                            else if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.NotEqual)
                            {
                                odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"] = "','" + " + " + odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"].ToString() + " + " + "','";
                                odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"] = "," + odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString() + ",";
                                odsPropertyList.Tables[0].Rows[i]["OPERATOR"] = (int)CEnumerator.Utilities.Operator.NotLike;
                            }
                        }
                    }

                    // Stored rows untouched by updates still carry the raw names, so the
                    // GENEALOGY_STRING and DOC_ORIGIN remap and the date style swap are repeated
                    // here; rows already remapped no longer match these names.
                    if (odsPropertyList.Tables[0].Rows[i]["PROPERTY_NAME"].ToString().Equals("GENEALOGY_STRING"))
                    {
                        odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"] = odsPropertyList.Tables[0].Rows[i]["TABLE_ALIAS"].ToString() + "." + "GEN_STR_DISP_STYLE_CODE";
                        odsPropertyList.Tables[0].Rows[i]["PROPERTY_NAME"] = "GEN_STR_DISP_STYLE_CODE";
                    }
                    else if (odsPropertyList.Tables[0].Rows[i]["PROPERTY_NAME"].ToString().Equals("DOC_ORIGIN"))
                    {
                        odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"] = odsPropertyList.Tables[0].Rows[i]["TABLE_ALIAS"].ToString() + "." + "ORIGIN_CODE";
                        odsPropertyList.Tables[0].Rows[i]["PROPERTY_NAME"] = "ORIGIN_CODE";
                    }

                    if (odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"].ToString().Equals("CONVERT(char(10), ISNULL(ISNULL(WD.NEXT_MAND_DATE,WD.FORECAST_FINISH_DATE),WD.PLAN_FINISH_DATE), 126)"))
                    {
                        odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"] = odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"].ToString().Replace("126", "111");
                    }

                    // With folder SYS_CRITERIA_ID 6, a UM4.USER_NAME field is redirected to alias
                    // UM with the row's PROPERTY_NAME as column, e.g. PROPERTY_NAME USER_NAME
                    // gives UM.USER_NAME.
                    if (nSysCriteriaID == 6
                         && odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"].ToString().Equals("UM4.USER_NAME"))
                    {
                        odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"] = "UM" + "." + odsPropertyList.Tables[0].Rows[i]["PROPERTY_NAME"].ToString();
                    }

                    // Chooses the column and value the clause compares. Key values are used only
                    // when the row has both a key value and a KEY_FIELD_NAME and the operator is
                    // Equal, NotEqual, >= or <=; then the column is TABLE_ALIAS.KEY_FIELD_NAME. In
                    // every other case FIELD_NAME and PROPERTY_VALUE are used.
                    if (odsPropertyList.Tables[0].Rows[i]["PROPERTY_KEY_VALUE"].ToString().Length > 0)
                    {
                        if (odsPropertyList.Tables[0].Rows[i]["KEY_FIELD_NAME"].ToString().Length > 0)
                        {
                            if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.Equal
                                || Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.NotEqual
                                || Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.GreaterOrEqual
                                || Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.LessOrEqual)
                            {
                                bValidPropertyValue = true;
                                bValidDay = true;
                                // The key list is checked with data type 0; failures set
                                // bValidFormat, which marks the rule invalid after the loop
                                // instead of returning here.
                                IsValidPropertyValue(odsPropertyList.Tables[0].Rows[i]["PROPERTY_KEY_VALUE"].ToString(),
                                0, Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]), ref bValidPropertyValue, ref bValidDay);
                                if (bValidPropertyValue == false)
                                {
                                    slKeyFieldValue = new List<string>();
                                    slKeyFieldValue.Add(odsPropertyList.Tables[0].Rows[i]["PROPERTY_DESCRIPTION"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 182, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                    bValidFormat = false;
                                }
                                if (bValidDay == false)
                                {
                                    slKeyFieldValue = new List<string>();
                                    slKeyFieldValue.Add(odsPropertyList.Tables[0].Rows[i]["PROPERTY_DESCRIPTION"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 183, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                    bValidFormat = false;
                                }

                                sFieldKeyValue = odsPropertyList.Tables[0].Rows[i]["PROPERTY_KEY_VALUE"].ToString();
                                sFieldName = odsPropertyList.Tables[0].Rows[i]["TABLE_ALIAS"].ToString() + "." + odsPropertyList.Tables[0].Rows[i]["KEY_FIELD_NAME"].ToString();
                            }
                            else
                            {
                                sFieldKeyValue = odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString();

                                sFieldName = odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"].ToString();
                            }
                        }
                        else
                        {
                            sFieldKeyValue = odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString();
                            sFieldName = odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"].ToString();
                        }
                    }
                    else
                    {
                        sFieldKeyValue = odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString();
                        sFieldName = odsPropertyList.Tables[0].Rows[i]["FIELD_NAME"].ToString();
                    }

                    if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.Standard)
                    {
                        // Recipient list fields accept only Equal or NotEqual, failing with
                        // message 185 otherwise, and those two are turned into Like and NotLike.
                        if (sFieldName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_TO") || sFieldName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_CC")
                            || sFieldName.Equals("WFRSS.USERS_TO"))
                        {
                            if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.Equal
                               && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.NotEqual)
                            {
                                slKeyFieldValue = new List<string>();
                                slKeyFieldValue.Add(odsPropertyList.Tables[0].Rows[i]["PROPERTY_DESCRIPTION"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 185, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                                eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                                return eReturnCode;
                            }
                            if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.Equal)
                            {
                                odsPropertyList.Tables[0].Rows[i]["OPERATOR"] = (int)CEnumerator.Utilities.Operator.Like;
                            }
                            else if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.NotEqual)
                            {
                                odsPropertyList.Tables[0].Rows[i]["OPERATOR"] = (int)CEnumerator.Utilities.Operator.NotLike;
                            }
                        }
                    }

                    if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["PROPERTY_TYPE"]) == (int)CEnumerator.PersonalFolder.PropertyType.Standard)
                    {
                        // PARENT_WBS_LEVEL requires a key value (message 186) and one of Equal,
                        // NotEqual, >= or <= (message 183). These two messages are added without
                        // the format text and object arguments used elsewhere.
                        if (odsPropertyList.Tables[0].Rows[i]["PROPERTY_NAME"].ToString().Equals("PARENT_WBS_LEVEL"))
                        {
                            if (odsPropertyList.Tables[0].Rows[i]["PROPERTY_KEY_VALUE"].ToString().Length <= 0)
                            {
                                slKeyFieldValue = new List<string>();
                                slKeyFieldValue.Add(odsPropertyList.Tables[0].Rows[i]["PROPERTY_DESCRIPTION"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 186, slKeyFieldValue));
                                eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                                return eReturnCode;
                            }
                            else
                            {
                                if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.Equal
                                    && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.NotEqual
                                     && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.GreaterOrEqual
                                    && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.LessOrEqual)
                                {
                                    slKeyFieldValue = new List<string>();
                                    slKeyFieldValue.Add(odsPropertyList.Tables[0].Rows[i]["PROPERTY_DESCRIPTION"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 183, slKeyFieldValue));
                                    eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                                    return eReturnCode;
                                }
                            }
                        }
                    }

                    // >= and <= accept at most 25 comma-separated values; "a,b" counts 2 and 26
                    // entries fail with message 187. The count is taken before quotes are doubled.
                    if (Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.GreaterOrEqual 
                        || Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) == (int)CEnumerator.Utilities.Operator.LessOrEqual)
                    {
                        if (sFieldKeyValue.Split(',').Length > 25)
                        {
                            slKeyFieldValue = new List<string>();
                            slKeyFieldValue.Add(odsPropertyList.Tables[0].Rows[i]["PROPERTY_DESCRIPTION"].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 187, slKeyFieldValue), sFormatErrorMsg, (int)eObjects, nID);
                            eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                            return eReturnCode;
                        }
                    }
                    // Single quotes are doubled for the SQL literal after all checks, e.g. it's
                    // becomes it''s; CustomRuleMaking and MakingCondition both receive the escaped
                    // text.
                    sFieldKeyValue = sFieldKeyValue.Replace("'", "''");

                    // CustomRuleMaking is tried first with the folder-derived object type, the
                    // chosen column and value, the operator, the property type and the raw key
                    // value; a non-empty result replaces the generic clause.
                    sFieldValue = CustomRuleMaking((CEnumerator.Objects)nObjTypeForRemove, sFieldName, sFieldKeyValue, (CEnumerator.Utilities.Operator)Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"])
                        , (CEnumerator.PersonalFolder.PropertyType)Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["PROPERTY_TYPE"]), odsPropertyList.Tables[0].Rows[i]["PROPERTY_KEY_VALUE"].ToString());

                    // Generic clause: connector, opening brackets, formatted field, condition text
                    // from MakingCondition, closing brackets, each separated by spaces. Between
                    // and not-between clauses get an extra pair of parentheses around field,
                    // condition and closing brackets. Example: CONDITION1 AND and CONDITION2 "("
                    // start the clause as " AND ( ".
                    if (string.IsNullOrEmpty(sFieldValue))
                    {
                        sInternalRule = sInternalRule + " " + ((odsPropertyList.Tables[0].Rows[i]["CONDITION1"].ToString().Length > 0) ? odsPropertyList.Tables[0].Rows[i]["CONDITION1"] : " ")
                        + " " + ((odsPropertyList.Tables[0].Rows[i]["CONDITION2"].ToString().Length > 0) ? odsPropertyList.Tables[0].Rows[i]["CONDITION2"].ToString() : " ") + " "
                        + ((Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.BetweenValues && Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]) != (int)CEnumerator.Utilities.Operator.NotBetweenValues)
                        ? ((bIsCurrentDate == true) ? FieldFormatter((CEnumerator.DBManager.DataTypes)nDataType, sFieldName, (int)CEnumerator.DBManager.OracleDateFormatMask.YYYY_MM_DD_T_HH24_MI_SS) : FieldFormatter((CEnumerator.DBManager.DataTypes)nDataType, sFieldName, (int)CEnumerator.DBManager.OracleDateFormatMask.None))
                        + " " + MakingCondition((CEnumerator.Utilities.Operator)Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]), sFieldKeyValue, nDataType, sFieldName) + " "
                        + ((odsPropertyList.Tables[0].Rows[i]["CONDITION3"].ToString().Length > 0) ? odsPropertyList.Tables[0].Rows[i]["CONDITION3"].ToString() : " ") + " "
                        : "(" + ((bIsCurrentDate == true) ? FieldFormatter((CEnumerator.DBManager.DataTypes)nDataType, sFieldName, (int)CEnumerator.DBManager.OracleDateFormatMask.YYYY_MM_DD_T_HH24_MI_SS) : FieldFormatter((CEnumerator.DBManager.DataTypes)nDataType, sFieldName, (int)CEnumerator.DBManager.OracleDateFormatMask.None))
                        + " " + MakingCondition((CEnumerator.Utilities.Operator)Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"]), sFieldKeyValue, nDataType, sFieldName) + " "
                        + ((odsPropertyList.Tables[0].Rows[i]["CONDITION3"].ToString().Length > 0) ? odsPropertyList.Tables[0].Rows[i]["CONDITION3"].ToString() : " ") + " " + ")");
                    }
                    else
                    {
                        // A custom clause sits between the connector and brackets without the
                        // extra separating spaces used in the generic form.
                        sInternalRule = sInternalRule + " " + ((odsPropertyList.Tables[0].Rows[i]["CONDITION1"].ToString().Length > 0) ? odsPropertyList.Tables[0].Rows[i]["CONDITION1"] : " ")
                        + ((odsPropertyList.Tables[0].Rows[i]["CONDITION2"].ToString().Length > 0) ? odsPropertyList.Tables[0].Rows[i]["CONDITION2"] : " ")
                        + sFieldValue
                        + ((odsPropertyList.Tables[0].Rows[i]["CONDITION3"].ToString().Length > 0) ? odsPropertyList.Tables[0].Rows[i]["CONDITION3"] : " ");
                    }

                    // The readable rule always uses the label, the operator's symbol and
                    // PROPERTY_VALUE, never the key value, so it is built the same way whichever
                    // branch produced the internal clause.
                    sExternalRule = sExternalRule + " " + ((odsPropertyList.Tables[0].Rows[i]["CONDITION1"].ToString().Length > 0) ? odsPropertyList.Tables[0].Rows[i]["CONDITION1"] : " ")
                            + ((odsPropertyList.Tables[0].Rows[i]["CONDITION2"].ToString().Length > 0) ? odsPropertyList.Tables[0].Rows[i]["CONDITION2"] : " ")
                            + " " + odsPropertyList.Tables[0].Rows[i]["PROPERTY_DESCRIPTION"].ToString() + " "
                            + CEnumerator.Utilities.OperatorSymbol((CEnumerator.Utilities.Operator)Convert.ToInt32(odsPropertyList.Tables[0].Rows[i]["OPERATOR"])) + " "
                            + odsPropertyList.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString() + " "
                            + ((odsPropertyList.Tables[0].Rows[i]["CONDITION3"].ToString().Length > 0) ? odsPropertyList.Tables[0].Rows[i]["CONDITION3"] : " ");
                }

                // For document searches and item folders whose object type is Item, the whole rule
                // is parenthesised and joined with AND WD.IS_SUMMARY=0; an empty rule is left
                // empty.
                if (eObjects == CEnumerator.Objects.DocSearch || eObjects == CEnumerator.Objects.ItemFolder)
                {
                    if (nObjTypeForRemove == (int)CEnumerator.Objects.Item && sInternalRule.Length > 0)
                    {
                        sInternalRule = "(" + sInternalRule + ")" + " AND WD.IS_SUMMARY=0";
                    }
                }

                if (odsPropertyList.Tables[0].Rows.Count > 0)
                {
                    // After sorting, row 0 is the first clause: its CONDITION1 may be empty or NOT
                    // only, otherwise message 193; nObjectType now holds its SL_NO so the next two
                    // filters can exclude it.
                    int.TryParse(odsPropertyList.Tables[0].Rows[0]["SL_NO"].ToString(), out nObjectType);
                    if (odsPropertyList.Tables[0].Rows[0]["CONDITION1"].ToString().Length > 0
                        && odsPropertyList.Tables[0].Rows[0]["CONDITION1"].ToString().ToUpper() != "NOT")
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 193), sFormatErrorMsg, (int)eObjects, nID);
                        eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                        return eReturnCode;
                    }

                    // No later row may use a bare NOT (message 195), and every later row needs a
                    // connector (message 194). Example: SL_NO 1 empty, 2 AND, 3 empty fails on row
                    // 3.
                    odrPropertyInfo = odsPropertyList.Tables[0].Select("SL_NO <> " + nObjectType + " AND " + " CONDITION1 =" + "'NOT'" + " ");
                    if (odrPropertyInfo != null && odrPropertyInfo.Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 195), sFormatErrorMsg,(int)eObjects, nID);
                        eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                        return eReturnCode;
                    }
                    odrPropertyInfo = null;
                    odrPropertyInfo = odsPropertyList.Tables[0].Select("SL_NO <> " + nObjectType + " AND " + "( CONDITION1 IS NULL OR CONDITION1 ='')");
                    if (odrPropertyInfo != null && odrPropertyInfo.Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 194), sFormatErrorMsg, (int)eObjects, nID);
                        eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                        return eReturnCode;
                    }
                }

                // The rule-level flags each add their message but do not return, so several of
                // 188, 189 and 190 can be reported together.
                if (bIsEngineeringData == true)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 188), sFormatErrorMsg, (int)eObjects, nID);
                    bValidRule = false;
                }

                if (bIsMathematicalOperator == true)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 189), sFormatErrorMsg, (int)eObjects, nID);
                    bValidRule = false;
                }

                if (bIsValidCondition == true)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 190), sFormatErrorMsg, (int)eObjects, nID);
                    bValidRule = false;
                }

                // Key-value format errors from the loop make the rule invalid here without a
                // further message, since their messages were added inside the loop.
                if (bValidFormat == false)
                {
                    bValidRule = false;
                }

                // Bracket balance is checked by total character count: all CONDITION2 text versus
                // all CONDITION3 text, spaces removed. Example: rows with "((" and ")" give 2
                // versus 1 and fail with message 191. Null entries join as empty strings.
                sTempstring = string.Join(" ", odsPropertyList.Tables[0].AsEnumerable().Select(row => row.Field<string>("CONDITION2")).ToArray());
                sTableAlias = string.Join(" ", odsPropertyList.Tables[0].AsEnumerable().Select(row => row.Field<string>("CONDITION3")).ToArray());

                string sCondition2 = sTempstring.Replace(" ", string.Empty);
                sTableAlias = sTableAlias.Replace(" ", string.Empty);

                if (sCondition2.Length != sTableAlias.Length)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 191), sFormatErrorMsg, (int)eObjects, nID);
                    eReturnCode = CEnumerator.ReturnCode.GeneralFailure;
                    return eReturnCode;
                }
                // Success needs bValidRule still true; otherwise GeneralFailure is returned with
                // the rule text already appended to the ref parameters, which are extended, never
                // reset.
                if (bValidRule == true)
                {
                    eReturnCode = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing column or a failed conversion, becomes message
                // 1 carrying the exception text; the return code stays GeneralFailure.
                slMessages = new List<string>();
                slMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 1, slMessages), sFormatErrorMsg, (int)eObjects, nID);
            }
            finally
            {
                // Signals the diagnostic trace out on every exit path, then drops the local
                // references.
                moDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                moDiagnosis = null;
                oDB = null;
                slSQLs = null;
                slParameters = null;
                slMessages = null;
                slKeyFieldValue = null;
                odsPropertyList = null;
                odsLOVDtls = null;
                odrPropertyDetl = null;
                odrRemoveDtl = null;
                odrCriteriaUpdateDtl = null;
                odrCriteriaInsertDtl = null;
                odrPropertyInfo = null;
                odtFinalDetail = null;
            }
            return eReturnCode;
        }
    }
}
