/*
 * Builds a query for the current user's personal folder levels from a list of name/value
 * properties, runs it through the database manager and returns the resulting DataResponse. The
 * properties supply an object type, an optional sub type, an optional extra filter and a
 * correspondence flag. The filter text is assembled in stages from SQL bank templates, each stage
 * extending or wrapping the text from the stage before. Status goes back through moBaton.Messages:
 * -1 for missing input or an exception, and 1 once the query has run.
 */
using System;
using System.Collections.Generic;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {

        /// <summary>
        /// An empty response object is returned on every early exit, so callers must check
        /// moBaton.Messages.ProcessStatus rather than the response alone.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetPersonalFolderStructure(List<Wrench_DataContract.Utilities.ObjectProperty> objectProperty)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_DataContract.Utilities.DataResponse serviceResponse = new Wrench_DataContract.Utilities.DataResponse();
            List<string> oTokens = null;
            List<string> oColumns = null;
            Dictionary<string, string> sqlQueryMapping = null;
            string sObjectFilterCondition = string.Empty;
            // These sentinels mark values that were not supplied: -1 for the object type, which is
            // later rejected, and -2 for the sub type, which skips the sub type clause. A sub type
            // of -1 is therefore a real value and does add the clause.
            long lObjectType = -1;
            long lObjectSubType = -2;
            string sFilterCondition = string.Empty;
            long lIsCorrespondenceFolderFilterEnabled = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // An empty list adds message 2 and sets status -1 before any SQL is built. A null
                // list throws inside the try, so it is reported by the catch instead.
                if (objectProperty.Count <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.FVC_WRENCH, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return serviceResponse;
                }
                sqlQueryMapping = new Dictionary<string, string>();
                for (int i = 0; i < objectProperty.Count; i++)
                {
                    // Property names are matched case-insensitively through ToUpper, and the `is
                    // string` test also passes over null names. A later entry with the same name
                    // overwrites an earlier one, but only if its value has the expected boxed
                    // type.
                    if (objectProperty[i].PROPERTY is string && objectProperty[i].PROPERTY.ToUpper().Equals("OBJECT_TYPE"))
                    {
                        if (objectProperty[i].PROPERTY_VALUE is long)
                        {
                            // Only a boxed long is accepted. An int value is ignored, which leaves
                            // -1 in place and causes the object-type check to reject the request.
                            lObjectType = (long)objectProperty[i].PROPERTY_VALUE;
                        }
                    }
                    else if (objectProperty[i].PROPERTY is string && objectProperty[i].PROPERTY.ToUpper().Equals("OBJECT_SUB_TYPE"))
                    {
                        if (objectProperty[i].PROPERTY_VALUE is long)
                        {
                            lObjectSubType = (long)objectProperty[i].PROPERTY_VALUE;
                        }
                    }
                    else if (objectProperty[i].PROPERTY is string && objectProperty[i].PROPERTY.ToUpper().Equals("FILTER_CONDITION"))
                    {
                        if (objectProperty[i].PROPERTY_VALUE is string)
                        {
                            sFilterCondition = (string)objectProperty[i].PROPERTY_VALUE;
                        }
                    }
                    else if (objectProperty[i].PROPERTY is string && objectProperty[i].PROPERTY.ToUpper().Equals("CORRESPONDENCE_FOLDER_FILTER_CITERIA"))
                    {
                        if (objectProperty[i].PROPERTY_VALUE is long || objectProperty[i].PROPERTY_VALUE is int)
                        {
                            lIsCorrespondenceFolderFilterEnabled = (long)objectProperty[i].PROPERTY_VALUE;
                        }
                    }
                }
                // Rejects the request when no usable OBJECT_TYPE was supplied.
                if (lObjectType < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.FVC_WRENCH, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return serviceResponse;
                }
                // Sub types below -2 are rejected. A value of exactly -2 counts as "not supplied"
                // and simply adds no clause.
                if (lObjectSubType < -2)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.FVC_WRENCH, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return serviceResponse;
                }
                if (lObjectType >= 0)
                {
                    // General Object
                    if (lObjectType == 27)
                    {
                        // For type 27, a fixed condition that matches any non-null OBJECT_TYPE is
                        // used in place of template 29.
                        sObjectFilterCondition = " OBJECT_TYPE IS NOT NULL ";
                    }
                    else
                    {
                        oTokens = new List<string>();
                        oTokens.Add(lObjectType.ToString());
                        // The object type is the only token passed to template 29.
                        sObjectFilterCondition = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FVC_WRENCH, 29, oTokens);
                    }
                }
                if (lObjectSubType > -2)
                {
                    // Object Sub Type
                    oTokens = new List<string>();
                    oTokens.Add(lObjectSubType.ToString());
                    // The sub type clause from template 41 is appended directly after the type
                    // condition, with no separator added here.
                    sObjectFilterCondition += Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FVC_WRENCH, 41, oTokens);
                }
                if (!string.IsNullOrEmpty(sFilterCondition))
                {
                    // A caller filter gets a leading " AND " unless it already starts with AND
                    // once leading spaces are trimmed. For example, "STATUS = 1" becomes " AND
                    // STATUS = 1", while "  and STATUS = 1" is appended as it is.
                    sObjectFilterCondition += sFilterCondition.TrimStart(' ').StartsWith("AND", StringComparison.OrdinalIgnoreCase) ? sFilterCondition : " AND " + sFilterCondition;
                }
                if (lIsCorrespondenceFolderFilterEnabled == 1)
                {
                    // For Correspondence Folder Filter
                    oTokens = new List<string>();
                    // The same AND-prefix rule is applied to the whole accumulated condition
                    // before template 131 wraps it. Only the value 1 selects this path.
                    oTokens.Add(sObjectFilterCondition.TrimStart(' ').StartsWith("AND", StringComparison.OrdinalIgnoreCase) ? sObjectFilterCondition : " AND " + sObjectFilterCondition);
                    sObjectFilterCondition = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FVC_WRENCH, 131, oTokens);
                    oTokens = new List<string>();
                    oTokens.Add(19.ToString());
                    // The output of template 131 has its single quotes replaced by the marker
                    // text, then goes in as the second token of template 130, after the literal
                    // 19.
                    oTokens.Add((sObjectFilterCondition).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                    sObjectFilterCondition = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FVC_WRENCH, 130, oTokens);
                }
                else
                {
                    // For General Folder Filter
                    oTokens = new List<string>();
                    oTokens.Add(sObjectFilterCondition);
                    // When the correspondence flag is not 1, the condition is wrapped by template
                    // 33 instead.
                    sObjectFilterCondition = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FVC_WRENCH, 33, oTokens);
                }
                oTokens = new List<string>();
                oTokens.Add(moBaton.iUserId.ToString());
                // Single quotes are swapped for the marker text, so the condition reaches template
                // 28 with no raw quotes, after the user id token.
                oTokens.Add(sObjectFilterCondition.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                // The finished query is stored under this key, and the dictionary is then handed
                // to GetData.
                sqlQueryMapping.Add("PERSONAL_FOLDER_LEVEL_INFO", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FVC_WRENCH, 28, oTokens));
                if (sqlQueryMapping.Count > 0)
                {
                    // The response from GetData replaces the empty one created at the start.
                    serviceResponse = oDBManager.GetData(sqlQueryMapping);
                }
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1 in BIZ_ELEMENTS. The
                // response returned is whatever it held when the exception occurred.
                oColumns = new List<string>();
                oColumns.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_ELEMENTS, 1, oColumns));
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // Runs on the early returns as well, so every Start trace is paired with an End
                // trace.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
                oColumns = null;
                oTokens = null;
                sqlQueryMapping = null;
            }
            return serviceResponse;
        }
    }
}
