/*
 * Holds two unrelated members of the checklist class: a generic reflection mapper that turns rows
 * of field-name and value pairs into typed objects, and a request handler that reads trigger ids
 * and optional item ids from a request, fills a stored SQL template with them and runs it through
 * the database manager. The handler reports its outcome through the shared moBaton, setting
 * ProcessStatus to 1 on success or -1 on failure, and returns null when it stops before the query
 * runs.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using System.Reflection;
using System.Linq;
using System.Data;
using System.Web.UI;
using System.Data.SqlClient;

namespace PelvaNix
{
    public partial class CChecklist
    {

        /// <summary>
        /// Mapping the DB dictionaries and casting to the DTO Properties
        /// </summary>
        /// <typeparam name="T">T is DTO Type</typeparam>
        /// <param name="DictData">Dictionary of KeyValuePair (PropertyName & Value)</param>
        /// <returns>List of T type DTO</returns>
        public List<T> MapToList<T>(List<List<BaseDataType>> DictData)
        {
            // A null DictData skips the loop, so the caller gets an empty list, not null.
            List<T> oList = new List<T>();
            Type oType = typeof(T);
            //for looping the all rows in dictionary
            if (DictData != null)
                foreach (List<BaseDataType> ls in DictData)
                {
                    // Activator.CreateInstance needs T to have a public parameterless constructor,
                    // or it throws before any field is mapped.
                    T elem = (T)Activator.CreateInstance(typeof(T));

                    // Each field in the row is matched against every public property of T; fields
                    // with no matching property are left out silently.
                    ls.ForEach(x =>
                    {
                        foreach (var prop in oType.GetProperties())
                        {
                            //for mapping the dynamic property name with class property
                            if (prop.Name == x.FieldName)
                            {
                                // A null value leaves the property at the default from T's
                                // constructor instead of clearing it.
                                if (x != null && x.Value != null)
                                {

                                    object value = null;
                                    try
                                    {
                                        // Nullable properties are converted to their underlying
                                        // type, e.g. an int? property with value "5" converts to
                                        // int 5, which then boxes into the int? property.
                                        Type t = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                                        value = Convert.ChangeType(x.Value, t);
                                    }
                                    catch (Exception ex)
                                    {
                                        // The original exception's text is concatenated into the
                                        // new message rather than kept as an inner exception.
                                        throw new System.Exception("Failed to typecast for dictionary item " + prop.Name + " for Property " + x.FieldName + ex);
                                    }
                                    prop.SetValue(elem, value, null);
                                }
                                // Exits only the lambda for this field, so the property search
                                // stops at the first match and the next field is processed.
                                return;
                            }
                        }
                    });
                    // Every row yields one element, even if none of its fields matched a property.
                    oList.Add(elem);
                }
                return oList;
        }
        #region GetTriggredItemStatus
        /// <summary>
        /// Gets the triggred item status 
        /// 
        /// </summary>
        /// <param name="oTriggredItemStatus">Contains the Property Name and Property Value of the corresponding Properties
        /// Expected properties are CHECKLIST_TRIGGER_IDS and CHECKLIST_ITEM_ID</param>
        /// <returns> returns the Table with number of rows with the number of CheckList ITEMS that are triggred </returns>
        public DataResponse GetTriggredItemStatus(DataRequest oTriggredItemStatus)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton); 
            List<string> oErrorMessages = null;
            List<string> oParameters = null;
            Dictionary<string, string> roQueries = null;
            DataResponse oResponse = null;
            long timelineObjectId = -1;
            List<long> datasetIdsfrominput = null;
            string triggredItemIds = string.Empty;
            List<long> datasetIds = new List<long>() { };
            string datasetidQry = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                /***************************Capturing the necessary form variables**********************/

                if (oTriggredItemStatus == null || oTriggredItemStatus.objectProperties == null)
                {
                    // A null request or property list is logged as an error and null is returned;
                    // the finally block still records the END diagnostic.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2), "", -1, -1, "", (int)CEnumerator.Modules.BIZLOGIC_CHECHKLIST, MessageType: CEnumerator.MessageType.ERROR);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                for (int i = 0; i < oTriggredItemStatus.objectProperties.Count; i++)
                {
                    // Property names are compared case-insensitively, and the is string test also
                    // filters out a null name.
                    if (oTriggredItemStatus.objectProperties[i].PROPERTY is string && oTriggredItemStatus.objectProperties[i].PROPERTY.ToUpper() == "CHECKLIST_TRIGGER_IDS")
                    {
                        if (oTriggredItemStatus.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            // A fresh list is built each time, so if the property appears more
                            // than once the last occurrence wins.
                            datasetIdsfrominput = new List<long>();
                            datasetIdsfrominput.AddRange(oTriggredItemStatus.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>());
                        }

                    }
                    if (oTriggredItemStatus.objectProperties[i].PROPERTY is string && oTriggredItemStatus.objectProperties[i].PROPERTY.ToUpper() == "CHECKLIST_ITEM_ID")
                    {
                        if (oTriggredItemStatus.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                        {
                            datasetIds = new List<long>();
                            datasetIds.AddRange(oTriggredItemStatus.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>());
                        }
                    }
                }
                if (datasetIdsfrominput != null && datasetIdsfrominput.Count > 0)
                {
                    // Trigger ids become a comma list, e.g. [4, 7, 9] gives "4,7,9".
                    triggredItemIds = String.Join(",", datasetIdsfrominput);
                }


                if (string.IsNullOrEmpty(triggredItemIds))
                {
                    // Without any trigger ids no query is built; the error uses the ACTIVITY
                    // module's message 2 and null is returned.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACTIVITY, 2), "", -1, -1, "", (int)CEnumerator.Modules.BIZLOGIC_CHECHKLIST, MessageType: CEnumerator.MessageType.ERROR);
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                roQueries = new Dictionary<string, string>();
                CDBManager oDBManager = new CDBManager(ref moBaton);

                /***********************************End of forms variables***********************************/

                oParameters = new List<string>();
                // The first template parameter is always the trigger list; the second is either an
                // AND clause or an empty string, so template 76 always receives exactly two
                // parameters.
                oParameters.Add(triggredItemIds);
                if (datasetIds != null && datasetIds.Count > 0)
                {
                    datasetidQry = String.Join(",", datasetIds);
                    if (!string.IsNullOrEmpty(datasetidQry))
                    {
                        // For item ids [12, 15] the second parameter becomes " AND 12,15".
                        oParameters.Add(" AND " + datasetidQry);
                    }
                }
                else { oParameters.Add(string.Empty); }

                // The query is stored under the key TRIGGRED_ITEM_STATUS, which GetData uses to
                // label the returned data.
                roQueries.Add("TRIGGRED_ITEM_STATUS", CSQLManager.GetSQL((int)CEnumerator.Modules.CHECKLIST, 76, oParameters));

                oResponse = oDBManager.GetData(roQueries);

                // Success is set only after GetData returns without throwing.
                moBaton.Messages.ProcessStatus = 1;

            }
            catch (Exception error)
            {
                // The error is logged and ProcessStatus is set to -1. The return value is null
                // if the failure happened before GetData returned.
                oErrorMessages = new List<string>();
                oErrorMessages.Add(error.Message);
                // The exception message is passed as a parameter to the CHECKLIST module's message
                // 1.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 1, oErrorMessages), "", -1, -1, "", (int)CEnumerator.Modules.BIZLOGIC_CHECHKLIST, MessageType: CEnumerator.MessageType.ERROR);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // Runs on every exit, including the early returns, so each START diagnostic is
                // matched by an END.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oErrorMessages = null;
                oParameters = null;
                roQueries = null;
                datasetIdsfrominput = null;
                datasetIds = null;
            }

            // Null unless GetData completed; callers should check ProcessStatus rather than rely
            // on a non-null result alone.
            return oResponse;


        }
        #endregion
    }
}
