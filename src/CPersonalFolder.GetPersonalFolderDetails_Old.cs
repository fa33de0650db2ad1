/*
 * Builds a set of named SQL query texts that describe one personal folder, chooses them from a
 * caller-supplied list of fetch sections, and runs them together through CDBManager.GetData to
 * return a DataResponse. Inputs arrive as property/value pairs. The method checks that the folder
 * id, fetch mode and section list names are present, then adds one dictionary entry per requested
 * section, each built by CSQLManager.GetSQL from a PERSONAL_FOLDER template and ordered string
 * parameters. The folder-levels section nests several templates, feeding each generated SQL text
 * into the next as a parameter. The outcome is reported through moBaton.Messages.ProcessStatus: 1
 * on success and -1 on a validation failure or exception, in which case the caller gets the empty
 * DataResponse created at entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        #region GetPersonalFolderDetails
        /// <summary>
        /// Reads property names case-insensitively. FOLDER_ID, FETCH_MODE and
        /// PERSONAL_FOLDER_PROPERTIES are required; FILTER_CONDITION and
        /// CORRESPONDENCE_FOLDER_FILTER_CITERIA are optional, and pairs with any other name are
        /// ignored. The result is whatever GetData returns for the queued queries, or the new empty
        /// DataResponse when the method stops early or fails.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetPersonalFolderDetails_Old(List<Wrench_DataContract.Utilities.ObjectProperty> objectProperty)
        {
            // Diagnostics share moBaton, which also carries the message list, the process status
            // and the current user id used below. This entry call is paired with the exit call in
            // the finally block, and that block also runs on every early return.
            Wrench_Utilities.CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager loDB = null;
            Wrench_DataContract.Utilities.DataResponse loRetData = new Wrench_DataContract.Utilities.DataResponse();

            List<string> loSQLParms = null;
            List<string> loSQLParms2 = null;
            // Carries the partly built folder-levels SQL from one template call to the next inside
            // a fetch-mode branch.
            string lsSQL = string.Empty;
            Dictionary<string, string> loRetStrings = null;
            // Holds the FETCH_MODE value and stays -1 when no long value was supplied; -1 is later
            // treated as a missing fetch mode when the FILTER section is requested.
            long lnViewType = -1;
            // Folder id taken from FOLDER_ID. It stays -1 when that value is not a long and is
            // then passed to the templates as "-1".
            long dataViewObject = -1;
            List<int> loFetchMode = null;
            // Set when the section list contains DETAILS, which turns on every section below,
            // FILTER included, whatever else the list holds.
            bool lbInAllMode = false;
            // Extra filter text taken from FILTER_CONDITION. It is normalised to begin with AND
            // before it is passed into the filter templates.
            string lsObjectInformationFilter = string.Empty;
            // Only the value 1 changes anything: it adds a quick-list object type condition to the
            // filter and routes the folder-levels query through the BEX templates.
            long lnReportFolder = -1;

            Wrench_Utilities.CTools loTools = new Wrench_Utilities.CTools(ref moBaton);

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                CUtility lOUtility = new CUtility(ref moBaton);
                loDB = new CDBManager(ref moBaton);

                // An empty list fails with the same module message 2 as a missing required
                // property, so callers cannot tell the cases apart by message number.
                if (objectProperty.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return loRetData;
                }
                loRetStrings = new Dictionary<string, string>();

                // Each required name is checked separately and compared in upper case, so
                // "folder_id" also matches. Only the name's presence is checked here; the value's
                // type is checked in the loop below.
                if (!objectProperty.Exists(x => (x.PROPERTY is string) && (x.PROPERTY).ToUpper() == "FOLDER_ID"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return loRetData;
                }
                if (!objectProperty.Exists(x => (x.PROPERTY is string) && (x.PROPERTY).ToUpper() == "FETCH_MODE"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return loRetData;
                }
                if (!objectProperty.Exists(x => (x.PROPERTY is string) && (x.PROPERTY).ToUpper() == "PERSONAL_FOLDER_PROPERTIES"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return loRetData;
                }

                
                // One pass over all pairs. If a name repeats, the later pair overwrites the
                // earlier value; for the section list, the list is rebuilt from the later pair.
                for (int i = 0; i < objectProperty.Count; i++)
                {
                    // A FOLDER_ID whose value is not a long is skipped without any message, which
                    // leaves the folder id at -1.
                    if (objectProperty[i].PROPERTY.ToUpper() == "FOLDER_ID" && objectProperty[i].PROPERTY_VALUE is long)
                        dataViewObject = objectProperty[i].PROPERTY_VALUE;
                    else if (objectProperty[i].PROPERTY.ToUpper() == "FETCH_MODE" && objectProperty[i].PROPERTY_VALUE is long)
                    {
                        lnViewType = objectProperty[i].PROPERTY_VALUE;
                    }
                    else if (objectProperty[i].PROPERTY.ToUpper() == "PERSONAL_FOLDER_PROPERTIES" && objectProperty[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                    {
                        // The value is first converted to a list of long only to test the
                        // conversion. The list that is kept is converted again as int, so it can
                        // be compared with the int-cast FolderProperty values below.
                        loFetchMode = new List<int>();
                        loFetchMode.AddRange(objectProperty[i].PROPERTY_VALUE.ToObject<List<int>>());
                    }
                    else if (objectProperty[i].PROPERTY is string && objectProperty[i].PROPERTY.ToUpper().Equals("FILTER_CONDITION"))
                        lsObjectInformationFilter = objectProperty[i].PROPERTY_VALUE;
                    else if (objectProperty[i].PROPERTY is string && objectProperty[i].PROPERTY.ToUpper().Equals("CORRESPONDENCE_FOLDER_FILTER_CITERIA"))
                        lnReportFolder = objectProperty[i].PROPERTY_VALUE;
                }

                // Example: sections [HEADER, OBJECTS] queue only those two queries plus the
                // system-rules query that is always added; [DETAILS] alone queues every section.
                if (loFetchMode != null && loFetchMode.Count > 0 && loFetchMode.Contains((int)CEnumerator.FolderProperty.DETAILS))
                {                   
                    lbInAllMode = true;
                }

                if (lbInAllMode ||
                    loFetchMode.Contains((int)CEnumerator.FolderProperty.HEADER))
                {
                    // The header query takes the folder id and the language-specific form of
                    // SYS_CRITERIA_NAME from CTools as its two ordered parameters.
                    loSQLParms = new List<string>();
                    loSQLParms.Add(dataViewObject.ToString());
                    loSQLParms.Add(loTools.GetLanguageSpecificField("SYS_CRITERIA_NAME"));                    
                    loRetStrings.Add("PERSONAL_FOLDER_HEADER", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.HEADER_INFORMATION, loSQLParms));
                }

                if (lbInAllMode ||
                    loFetchMode.Contains((int)CEnumerator.FolderProperty.RULE_INFO))
                {
                    // Rule details need the custom-field object type of the folder's objects, so
                    // the folder's own OBJECT_TYPE is read from the database before the query text
                    // is built.
                    DataSet lODS = null;
                    int vObjectType = -1;
                    CCustomProperties loCustomProperty = null;
                    loCustomProperty = new CCustomProperties(ref moBaton);
                    lODS = new DataSet();
                    CSQLManager.MakeParm(ref lODS, "FOLDER_ID", CEnumerator.DBManager.DataTypes.DECIMAL, dataViewObject.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // Looks up OBJECT_TYPE in the PERSONAL_FOLDER table, filtered by FOLDER_ID
                    // equal to the folder id, and writes it into vObjectType by reference.
                    loDB.GetFieldValue(CEnumerator.DBManager.DBTables.PERSONAL_FOLDER.ToString(), "OBJECT_TYPE", ref vObjectType, lODS);
                    // Design templates use the custom-field object type of reports, and agent
                    // tasks map to NONE. Every other object type is passed through unchanged.
                    if (vObjectType == (int)CEnumerator.Objects.DESIGN_TEMPLATES)
                        vObjectType = (int)CEnumerator.Objects.REPORTS;
                    else if (vObjectType == (int)CEnumerator.Objects.AGENT_TASKS)
                        vObjectType = (int)CEnumerator.Objects.NONE;

                    // Five ordered parameters: the folder id; the language-specific names of
                    // DESCRIPTION, DISPLAY_FIELD_NAME and LOV_VALUE; and the custom-field object
                    // type derived above.
                    loSQLParms = new List<string>();
                    loSQLParms.Add(dataViewObject.ToString());                    
                    loSQLParms.Add(loTools.GetLanguageSpecificField("DESCRIPTION"));
                    loSQLParms.Add(loTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                    loSQLParms.Add(loTools.GetLanguageSpecificField("LOV_VALUE"));
                    loSQLParms.Add(loCustomProperty.GetCustomFieldObjectType(vObjectType).ToString());

                    loRetStrings.Add("PERSONAL_FOLDER_RULE_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.RULE_DETAILS, loSQLParms));
                }

                if (lbInAllMode ||
                    loFetchMode.Contains((int)CEnumerator.FolderProperty.CUSTOMLOV_INFO))
                {
                    // The custom LOV, published users, published groups, published order, order
                    // origin and object list sections each take only the folder id. They differ
                    // only in template and result key.
                    loSQLParms = new List<string>();
                    loSQLParms.Add(dataViewObject.ToString());
                    loRetStrings.Add("PERSONAL_FOLDER_CUSTOMLOV_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.CUSTOMLOV_DETAILS, loSQLParms));
                }

                if (lbInAllMode ||
                    loFetchMode.Contains((int)CEnumerator.FolderProperty.PUBLISHED_USERS))
                {
                    loSQLParms = new List<string>();
                    loSQLParms.Add(dataViewObject.ToString());
                    loRetStrings.Add("PERSONAL_FOLDER_PUBLISHED_USER", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.PUBLISHED_USERS, loSQLParms));
                }

                if (lbInAllMode ||
                    loFetchMode.Contains((int)CEnumerator.FolderProperty.PUBLISHED_GROUPS))
                {
                    loSQLParms = new List<string>();
                    loSQLParms.Add(dataViewObject.ToString());
                    loRetStrings.Add("PERSONAL_FOLDER_PUBLISHED_GROUP", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.PUBLISHED_GROUPS, loSQLParms));
                }

                if (lbInAllMode ||
                    loFetchMode.Contains((int)CEnumerator.FolderProperty.PUBLISHED_ORDER))
                {
                    loSQLParms = new List<string>();
                    loSQLParms.Add(dataViewObject.ToString());
                    loRetStrings.Add("PERSONAL_FOLDER_PUBLISHED_ORDER", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.PUBLISHED_ORDER, loSQLParms));
                }

                if (lbInAllMode ||
                    loFetchMode.Contains((int)CEnumerator.FolderProperty.PUBLISHED_ORDER_ORIGIN))
                {
                    loSQLParms = new List<string>();
                    loSQLParms.Add(dataViewObject.ToString());
                    loRetStrings.Add("PERSONAL_FOLDER_PUBLISHED_ORDER_ORIGIN", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.PUBLISHED_ORDER_ORIGIN, loSQLParms));
                }

                if (lbInAllMode ||
                    loFetchMode.Contains((int)CEnumerator.FolderProperty.OBJECTS))
                {
                    loSQLParms = new List<string>();
                    loSQLParms.Add(dataViewObject.ToString());
                    loRetStrings.Add("PERSONAL_FOLDER_OBJECTS", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.OBJECT_LIST, loSQLParms));
                }

                if (lbInAllMode ||
                   loFetchMode.Contains((int)CEnumerator.FolderProperty.SYS_PUBLISHER))
                {
                    // Unlike the other sections, the publisher query takes the current user id
                    // first and the folder id second.
                    loSQLParms = new List<string>();
                    loSQLParms.Add(moBaton.iUserId.ToString());
                    loSQLParms.Add(dataViewObject.ToString());                 
                    
                    loRetStrings.Add("PUBLISHER_INFO", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.PUBLISHER_INFO, loSQLParms));
                }

                

                if (lbInAllMode ||
               loFetchMode.Contains((int)CEnumerator.FolderProperty.FILTER))
                {
                    // Example: the filter "STATUS = 1" becomes " AND STATUS = 1". A filter such as
                    // "  and X" is kept as it is, because the check ignores leading spaces and
                    // case. With the report-folder flag set, " AND OBJECT_TYPE = " and the int
                    // value of QUICK_LIST are appended.
                    if (!String.IsNullOrEmpty(lsObjectInformationFilter))
                    {
                        lsObjectInformationFilter = lsObjectInformationFilter.TrimStart(' ').StartsWith("AND", StringComparison.OrdinalIgnoreCase) ? lsObjectInformationFilter : " AND " + lsObjectInformationFilter;
                        if (lnReportFolder == 1)
                        {
                            lsObjectInformationFilter = lsObjectInformationFilter + " AND OBJECT_TYPE = " + (int)CEnumerator.Objects.QUICK_LIST;
                        }
                    }
                    else if (lnReportFolder == 1)
                    {
                        // With no filter text, the report-folder flag alone produces just the
                        // quick-list object type condition.
                        lsObjectInformationFilter = " AND OBJECT_TYPE = " + (int)CEnumerator.Objects.QUICK_LIST;
                    }

                    // The FILTER section needs a fetch mode. Without one, the method stops here
                    // with message 38, and the queries already queued are dropped because nothing
                    // is sent to the database.
                    if (lnViewType == -1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 38));
                        moBaton.Messages.ProcessStatus = -1;
                        return loRetData;
                    }
                    else if (lnViewType == 1)
                    {
                        // Fetch modes 0 to 6 each choose an inner filter template. Any other value
                        // queues no PERSONAL_FOLDER_LEVELS entry and raises no error. With the
                        // report-folder flag, the inner SQL is rewrapped through BEX templates
                        // that end in BEX_REPLACE_DETAILS with the quick-list object type;
                        // otherwise it is wrapped by OBJECT_INFO_DETAILS or used directly.
                        if (lnReportFolder == 1)
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(dataViewObject.ToString());
                            // Single quotes are swapped for the marker token each time a filter or
                            // generated SQL becomes a parameter of another template. The swap is
                            // applied again at every nesting step.
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.FETCH_MODE_SINGLE_INFO_FILTER, loSQLParms);
                            loSQLParms = new List<string>();
                            // In mode 1 with the report-folder flag, the inner filter SQL is
                            // prefixed with AND before it is wrapped by BEX_AMEND_DETAILS; mode 0
                            // omits this prefix.
                            loSQLParms.Add("AND " + lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_AMEND_DETAILS, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add(((int)CEnumerator.Objects.QUICK_LIST).ToString());
                            loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_REPLACE_DETAILS, loSQLParms);
                        }
                        else
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(dataViewObject.ToString());
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.FETCH_MODE_SINGLE_INFO_FILTER, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.OBJECT_INFO_DETAILS, loSQLParms);
                        }

                        // Every fetch-mode branch finishes the same way: SELECTED_LEVEL wraps the
                        // inner SQL with the current user id as its first parameter, and the
                        // result is stored under PERSONAL_FOLDER_LEVELS. Only one branch runs, so
                        // this key is added at most once and Dictionary.Add never meets a
                        // duplicate.
                        loSQLParms = new List<string>();
                        loSQLParms.Add(moBaton.iUserId.ToString());
                        loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        loRetStrings.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.SELECTED_LEVEL,
                            loSQLParms));
                    }
                    else if (lnViewType == 2)
                    {
                        // Mode 2 uses the multiple-info filter template and, unlike mode 1, skips
                        // both BEX_AMEND_DETAILS and OBJECT_INFO_DETAILS.
                        if (lnReportFolder == 1)
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(dataViewObject.ToString());
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.FETCH_MODE_MULTIPLE_INFO_FILTER, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add(((int)CEnumerator.Objects.QUICK_LIST).ToString());
                            loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_REPLACE_DETAILS, loSQLParms);
                        }
                        else
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(dataViewObject.ToString());
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.FETCH_MODE_MULTIPLE_INFO_FILTER, loSQLParms);
                        }
                        loSQLParms = new List<string>();
                        loSQLParms.Add(moBaton.iUserId.ToString());
                        loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));                        
                        loRetStrings.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.SELECTED_LEVEL, loSQLParms));
                    }
                    else if (lnViewType == 3)
                    {
                        // Mode 3 follows the same chain as mode 1, with DETAILSTR_LEVEL_FILTER as
                        // its inner query.
                        if (lnReportFolder == 1)
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(dataViewObject.ToString());
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.DETAILSTR_LEVEL_FILTER, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add("AND " + lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_AMEND_DETAILS, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add(((int)CEnumerator.Objects.QUICK_LIST).ToString());
                            loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_REPLACE_DETAILS, loSQLParms);
                        }
                        else
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(dataViewObject.ToString());
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.DETAILSTR_LEVEL_FILTER, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.OBJECT_INFO_DETAILS, loSQLParms);
                        }

                        loSQLParms = new List<string>();
                        loSQLParms.Add(moBaton.iUserId.ToString());
                        loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        loRetStrings.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.SELECTED_LEVEL,
                            loSQLParms));
                    }
                    else if (lnViewType == 4)
                    {
                        // Mode 4 follows the shape of mode 2, with DETAILSTR_MULTIPLE_LEVEL_FILTER
                        // as its inner query.
                        if (lnReportFolder == 1)
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(dataViewObject.ToString());
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.DETAILSTR_MULTIPLE_LEVEL_FILTER, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add(((int)CEnumerator.Objects.QUICK_LIST).ToString());
                            loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_REPLACE_DETAILS, loSQLParms);
                        }
                        else
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(dataViewObject.ToString());
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.DETAILSTR_MULTIPLE_LEVEL_FILTER, loSQLParms);
                        }
                        loSQLParms = new List<string>();
                        loSQLParms.Add(moBaton.iUserId.ToString());
                        loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        loRetStrings.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.SELECTED_LEVEL, loSQLParms));                        
                    }
                    else if (lnViewType == 5)
                    {
                        // In mode 5, the report-folder path starts from BEX_ADD_DETAILS, while the
                        // other path uses FETCH_MODE_ALL_INFO_FILTER directly. Both take the
                        // folder id and the filter.
                        if (lnReportFolder == 1)
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(dataViewObject.ToString());
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_ADD_DETAILS, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add(((int)CEnumerator.Objects.QUICK_LIST).ToString());
                            loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_REPLACE_DETAILS, loSQLParms);
                        }
                        else
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(dataViewObject.ToString());
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.FETCH_MODE_ALL_INFO_FILTER, loSQLParms);
                        }
                        loSQLParms = new List<string>();
                        loSQLParms.Add(moBaton.iUserId.ToString());
                        loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        loRetStrings.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.SELECTED_LEVEL, loSQLParms));
                    }
                    else if (lnViewType == 0)
                    {
                        // Mode 0 templates receive only the filter text, not the folder id.
                        if (lnReportFolder == 1)
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_AMEND_DETAILS, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add(((int)CEnumerator.Objects.QUICK_LIST).ToString());
                            loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_REPLACE_DETAILS, loSQLParms);
                        }
                        else
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.NO_DETAIL_FILTER, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.OBJECT_INFO_DETAILS, loSQLParms);
                        }

                        loSQLParms = new List<string>();
                        loSQLParms.Add(moBaton.iUserId.ToString());
                        loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        loRetStrings.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.SELECTED_LEVEL,
                            loSQLParms));
                    }
                    else if (lnViewType == 6)
                    {
                        // Mode 6 also passes only the filter, starting from SYS_REPLACE_DETAILS.
                        // Its report-folder path adds the AND prefix before BEX_AMEND_DETAILS, as
                        // mode 1 does.
                        if (lnReportFolder == 1)
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.SYS_REPLACE_DETAILS, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add("AND " + lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_AMEND_DETAILS, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add(((int)CEnumerator.Objects.QUICK_LIST).ToString());
                            loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.BEX_REPLACE_DETAILS, loSQLParms);
                        }
                        else
                        {
                            loSQLParms = new List<string>();
                            loSQLParms.Add(lsObjectInformationFilter.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.SYS_REPLACE_DETAILS, loSQLParms);
                            loSQLParms = new List<string>();
                            loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.OBJECT_INFO_DETAILS, loSQLParms);
                        }
                        loSQLParms = new List<string>();
                        loSQLParms.Add(moBaton.iUserId.ToString());
                        loSQLParms.Add(lsSQL.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*"));
                        loRetStrings.Add("PERSONAL_FOLDER_LEVELS", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.SELECTED_LEVEL,
                            loSQLParms));
                    }
                }

                // The system-rules visibility query is queued whatever sections were requested, so
                // the dictionary always holds at least this entry when the count is checked.
                loSQLParms = new List<string>();
                loSQLParms.Add(loTools.GetLanguageSpecificField("SYS_CRITERIA_NAME"));
                loRetStrings.Add("PERSONAL_FOLDER_SYSTEM_RULES_VISIBILITY_INFO", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, (long)CEnumerator.PersonalFolderSQLs.SYS_CRITERIA_MATCH, loSQLParms));

                if (loRetStrings.Count > 0)
                {
                    // All queued queries are passed to the database layer together in one GetData
                    // call, identified by the keys set above.
                    loRetData = loDB.GetData(loRetStrings, true);
                }
                // Status 1 is set only after GetData returns. An exception from it goes to the
                // catch block instead.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception e)
            {
                // Any exception from parsing, query building or GetData becomes general message 1,
                // with the exception text as its only parameter, and sets status -1. loRetData
                // keeps whatever it held when the exception was thrown.
                loSQLParms = new List<string>();
                loSQLParms.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER_GENERAL, 1, loSQLParms), "", -1, -1, "", 1);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // Runs on success, on failure and on each early return, so the exit diagnostic
                // always pairs with the entry call.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                loDiag = null;
                loDB = null;
                loSQLParms = null;
                loSQLParms2 = null;
                loFetchMode = null;
                loRetStrings = null;
            }

            return loRetData;
        }
        #endregion
    }
}
