/*
 * Builds four SQL queries for the personal folder criteria screen from a list of name/value
 * properties and runs them together in one GetData call. The loop reads OBJECT_TYPE,
 * OBJECT_SUB_TYPE, SYS_CRITERIA_ID and PROPERTY_USAGE into locals, and the later branches turn
 * those values into positional arguments for the module's SQL templates 17, 18, 19 and 110. The
 * resulting dictionary maps result names to SQL text, and loDBM executes it. Outcome is reported
 * through moBaton.Messages.ProcessStatus: -1 when the object type is missing or an exception
 * occurs, 1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Data;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        /// <summary>
        /// GetPersonalFolderCriteria
        /// </summary>
        public DataResponse GetPersonalFolderCriteria(List<ObjectProperty> objectProperty)
        {

            // Diagnostics are created before the try block so that the finally block can always
            // log the exit trigger.
            CDiagnostics loDiags = new CDiagnostics(ref moBaton);
            CDBManager loDBM = null;
            DataResponse loData = new DataResponse();
            List<string> laModules = null;
            List<string> laEntryMethods = null;
            string lcFilterClause = String.Empty;
            Dictionary<string, string> loRtrnDict = null;
            // -2 means no usable object type was supplied; the check after the loop relies on this
            // value. The sub type defaults to -1, which later selects the broader ISNULL sub type
            // filter rather than an exact match.
            long llObjectType = -2;
            long llObjectSubType = -1;
            long llSysCritieraId = -1;
            CTools loToolhouse = new CTools(ref moBaton);
            long llPropertyUsage = -1;
            try
            {
                loDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                loDBM = new CDBManager(ref moBaton);
                #region Check for property with OBJECT_TYPE, OBJECT_SUB_TYPE & SYS_CRITERIA_ID
                // loRtrnDict is created only on this branch. An empty list leaves the object type
                // at -2, and the method then returns early, so the dictionary is never used while
                // null.
                if (objectProperty.Count > 0)
                {
                    loRtrnDict = new Dictionary<string, string>();
                    CUtility loUtility = new CUtility(ref moBaton);
                    for (int i = 0; i < objectProperty.Count; i++)
                    {
                        // Names are compared case-insensitively through ToUpper. A value is taken
                        // only when it is a boxed long, so a boxed int is ignored and the default
                        // stays. When a name appears more than once, the last matching entry wins.
                        if (objectProperty[i].PROPERTY is string)
                        {
                            if (((string)objectProperty[i].PROPERTY).ToUpper().ToString() == ("OBJECT_TYPE"))
                            {
                                if (objectProperty[i].PROPERTY_VALUE is long)
                                {
                                    llObjectType = (long)objectProperty[i].PROPERTY_VALUE;
                                }
                            }
                            else if (((string)objectProperty[i].PROPERTY).ToUpper().ToString() == ("OBJECT_SUB_TYPE"))
                            {
                                if (objectProperty[i].PROPERTY_VALUE is long)
                                {
                                    llObjectSubType = (long)objectProperty[i].PROPERTY_VALUE;
                                }
                            }
                            else if (((string)objectProperty[i].PROPERTY).ToUpper().ToString() == ("SYS_CRITERIA_ID"))
                            {
                                if (objectProperty[i].PROPERTY_VALUE is long)
                                {
                                    llSysCritieraId = (long)objectProperty[i].PROPERTY_VALUE;
                                }
                            }
                            else if (((string)objectProperty[i].PROPERTY).ToUpper().ToString() == ("PROPERTY_USAGE"))
                            {
                                if (objectProperty[i].PROPERTY_VALUE is long)
                                {
                                    llPropertyUsage = (long)objectProperty[i].PROPERTY_VALUE;
                                }
                            }
                        }
                    }
                }
                else
                {
                    llObjectType = -2;
                }
                #endregion Check for property with OBJECT_TYPE, OBJECT_SUB_TYPE & SYS_CRITERIA_ID
                // Object Type is the required parameter to query the data; check if the Object Type is Provided
                if (llObjectType == -2)
                {
                    // Without an object type no query is built, and the empty DataResponse created
                    // above is returned with status -1.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONAL_FOLDER, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ErrorToDisplay, null, CEnumerator.ReturnCode.NONE, null);
                    moBaton.Messages.ProcessStatus = -1;
                    return loData;
                }

                // Get the Criteria definition for the personal folder implementation
                laEntryMethods = new List<string>();
                // laEntryMethods is a positional argument list for template 17, so the order in
                // which entries are added below must stay as it is.
                laEntryMethods.Add(llObjectType.ToString());
                // Determine if the personal folder criteria is used with an entity, calendar entry, device or activity
                if (llObjectSubType == -2)
                {
                    laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 103));
                }
                else if (llObjectType == 0)
                {
                    // For object type 0, sub types 1–4 select fragment 109, sub types 5–7 select
                    // fragment 108, and any other sub type (including the default -1) falls back
                    // to 103.
                    if (llObjectSubType == 3 || llObjectSubType == 4 || llObjectSubType == 2 || llObjectSubType == 1)
                    {
                        laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 109));
                    }
                    else if (llObjectSubType == 5 || llObjectSubType == 6 || llObjectSubType == 7)
                    {
                        laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 108));
                    }
                    else
                    {
                        laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 103));
                    }
                }
                else if (llObjectType == 1)
                {
                    // For object type 1, only sub type 1 selects fragment 104.
                    if (llObjectSubType == 1)
                    {
                        laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 104));
                    }
                    else
                    {
                        laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 103));
                    }
                }
                else if (llObjectType == 24)
                {
                    // Sub types 1, 2 and 3 all select fragment 104. For example, OBJECT_TYPE 24
                    // with OBJECT_SUB_TYPE 2 adds fragment 104, while sub type 5 adds 103.
                    if (llObjectSubType == 1)
                    {
                        laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 104));
                    }
                    else if (llObjectSubType == 2)
                    {
                        laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 104));
                    }
                    else if (llObjectSubType == 3)
                    {
                        laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 104));
                    }
                    else
                    {
                        laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 103));
                    }
                }
                else
                {
                    // Any object type not handled above uses fragment 103.
                    laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 103));
                }
                // Determine if the sql should be based on the criteria ID or the entity object type
                if (llObjectType == 6)
                {
                    // Some object types are passed to the template as a different number: 6
                    // becomes 5, 13 becomes 23, 8 becomes 35, 39 becomes 41, and 19 becomes 0.
                    // Every other type passes through unchanged. For example, OBJECT_TYPE 6 adds
                    // "6", then fragment 103, then "5".
                    laEntryMethods.Add(5.ToString());
                }
                else if (llObjectType == 13)
                {
                    laEntryMethods.Add(23.ToString());
                }
                else if (llObjectType == 8)
                {
                    laEntryMethods.Add(35.ToString());
                }
                else if (llObjectType == 39)
                {
                    laEntryMethods.Add(41.ToString());
                }
                else if (llObjectType == 19)
                {
                    laEntryMethods.Add(0.ToString());
                }
                else
                {
                    laEntryMethods.Add(llObjectType.ToString());
                }
                //Changed as criteria based; to implement the entity custom rules
                if (llSysCritieraId > 0)
                {
                    // For object type 19, template 123 receives the criteria ID and an OR clause
                    // on property type 2. For example, SYS_CRITERIA_ID 7 gives the arguments "7"
                    // and " OR ( PROPERTY_INFO.PROPERTY_TYPE = 2 )".
                    if (llObjectType == 19)
                    {
                        laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 123, new List<string>() {llSysCritieraId.ToString()
                                                                                                    , " OR ( PROPERTY_INFO.PROPERTY_TYPE = "+ 2 +" )"}));
                    }
                    else if (llSysCritieraId == 6 && llPropertyUsage == 2)
                    {
                        // This case applies only when SYS_CRITERIA_ID is 6 and PROPERTY_USAGE is
                        // 2. Instead of going through template 123, a literal WHERE clause is
                        // built that excludes the listed property IDs and restricts property type
                        // to 1.
                        laEntryMethods.Add(" " +
                                            " WHERE PROPERTY_ID NOT IN " +
                                            "(103," +
                                            "1600," +
                                            "1603," +
                                            "1605," +
                                            "1607," +
                                            "1606," +
                                            "1608," +
                                            "1609," +
                                            "1610," +
                                            "1611," +
                                            "1689," +
                                            "1692," +
                                            "1694," +
                                            "1695," +
                                            "1696) " +
                                            "AND ( PROPERTY_INFO.PROPERTY_TYPE = " + 1 + " )");
                    }
                    else
                    {
                        // All other positive criteria IDs pass through template 123 with an AND
                        // clause that restricts property type to 1.
                        laEntryMethods.Add(CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 123
                                                                                                   , new List<string>() {llSysCritieraId.ToString()
                                                                                                    , " AND ( PROPERTY_INFO.PROPERTY_TYPE = "+ 1 +" )"}));
                    }

                }
                else
                {
                    // An empty string is added when the criteria ID is zero or negative. It keeps
                    // the position filled so the later arguments stay aligned.
                    laEntryMethods.Add("");
                }

                // Get the translation for the field description
                laEntryMethods.Add(loToolhouse.GetLanguageSpecificField("DESCRIPTION"));
                // Get the translation for the criteria name
                laEntryMethods.Add(loToolhouse.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));

                //Get the criteria group header template specified by the notation context
                if (llPropertyUsage > 0)
                {
                    // The usage list always ends with 3. For example, PROPERTY_USAGE 2 gives
                    // "2,3", and an absent or non-positive usage gives "1,3".
                    laEntryMethods.Add(llPropertyUsage.ToString() + "," + 3.ToString());
                }
                else
                {
                    laEntryMethods.Add(1.ToString() + "," + 3.ToString());
                }

                
                // The dictionary key names the result that GetData returns for this query. Each of
                // the four keys is added once, so reusing a key would make Add throw and end in
                // the catch block.
                loRtrnDict.Add("PERSONAL_FOLDER_CRITERIA", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 17, laEntryMethods));

                // Set Up Criteria List Of Values Query
                laEntryMethods = new List<string>();
                // The list of values query needs only the raw object type (not the mapped one) and
                // the language-specific LOV_VALUE column.
                laEntryMethods.Add(llObjectType.ToString());
                laEntryMethods.Add(loToolhouse.GetLanguageSpecificField("LOV_VALUE"));
                loRtrnDict.Add("PERSONAL_FOLDER_CRITERIA_LOV", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 18, laEntryMethods));

                // Set Up System Criteria Query
                laEntryMethods = new List<string>();
                laEntryMethods.Add(llObjectType.ToString());

                // With the default sub type -1, rows are filtered with ISNULL(OBJECT_SUB_TYPE,-1)
                // <> -2, which keeps NULL sub types. Any other value is appended as an exact
                // match, for example "AND OBJECT_SUB_TYPE =3".
                if (llObjectSubType == -1)
                {
                    laEntryMethods.Add("AND  ISNULL(OBJECT_SUB_TYPE,-1) <> -2");
                }
                else
                {
                    laEntryMethods.Add("AND OBJECT_SUB_TYPE =" + llObjectSubType);
                }
                laEntryMethods.Add(loToolhouse.GetLanguageSpecificField("SYS_CRITERIA_NAME"));

                // The system rules query takes the object type, the sub type clause and the
                // language-specific SYS_CRITERIA_NAME column, in that order.
                loRtrnDict.Add("PERSONAL_FOLDER_SYSTEM_RULES", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 19, laEntryMethods));

                // Set Up Custom Criteria Query
                laEntryMethods = new List<string>();
                laEntryMethods.Add(llObjectType.ToString());

                // The same sub type rule is applied to the custom rules query so that both rule
                // lists are filtered alike.
                if (llObjectSubType == -1)
                {
                    laEntryMethods.Add("AND  ISNULL(OBJECT_SUB_TYPE,-1) <> -2");
                }
                else
                {
                    laEntryMethods.Add("AND OBJECT_SUB_TYPE =" + llObjectSubType);
                }

                // The custom rules query receives no language-specific column; it is built only
                // from the object type and the sub type clause.
                loRtrnDict.Add("PERSONAL_FOLDER_CUSTOM_RULES", CSQLManager.GetSQL(CEnumerator.Modules.PERSONAL_FOLDER, 110, laEntryMethods));

                // By this point all four keys have been added, so the count check always passes on
                // this path.
                if (loRtrnDict.Count > 0)
                {
                    // All four queries are passed to GetData in a single call, and the response
                    // that call returns replaces the empty loData.
                    loData = loDBM.GetData(loRtrnDict, false, null);

                }
                // Status 1 is set whenever no exception was raised, whatever GetData returned.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                #region Process Stack Handling
                // The exception message becomes the parameter of SQL module message 1, and status
                // -1 signals the failure. loData is then returned as it stood when the exception
                // occurred.
                laModules = new List<string>();
                laModules.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SQL, 1, laModules, 1), "", -1, -1, "");
                moBaton.Messages.ProcessStatus = -1;
                #endregion
            }
            finally
            {
                // The exit trigger is logged on every path, including the early return when the
                // object type is missing.
                loDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                loDiags = null;
                loDBM = null;
                laEntryMethods = null;
                laModules = null;
                loRtrnDict = null;
            }
            // loData is returned after both the normal and the exception paths.
            return loData;
        }
    }
}
