/*
 * Returns either the workflow comment log of an object or the list of its workflow cycles, as a
 * DataResponse. It reads object id, object type, cycle and a property selector from the request
 * and maps the numeric object type to a three-letter code. It then adds one named query: the full
 * log narrowed by login name, origin and filter, the log of one cycle, or the cycle list. Failures
 * set process status -1 with a message and are not thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// The result comes straight from CDBManager.GetData on the single named query chosen
        /// below.
        /// </summary>
        public DataResponse GetWFCommentLogList(DataRequest ogetWFCommentLogListRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CUtility oUtility = null;
            List<string> fMessageDetails = null;
            List<string> loParams = null;
            Dictionary<string, string> loQuery = null;
            DataResponse oWFCommentLogList = null;
            string lconstrObjectType = string.Empty;
            string filtercriteria = string.Empty;
            // -1 marks a property that was not supplied. lWFId holds the CYCLE value, and its -1
            // default selects the uncycled log query.
            long lObjectId = -1;
            long lObjectType = -1;
            long lWFId = -1;
            List<int> lWFProperty = null;
            string lProperty = string.Empty;
            CTools oTools = new CTools(ref moBaton);
            DataSet loWFOrigingLoginDS = null;
            List<string> loWFOrgnParams = null;
            int lWFOrgn = -1;
            string lOrgnCode = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);

                // A null request returns null with status -1 and a MissingValue return code.
                if (ogetWFCommentLogListRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null, 1), string.Empty, -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.MissingValue, null);
                    moBaton.Messages.ProcessStatus = -1;

                    return oWFCommentLogList;
                }

                for (int i = 0; i < ogetWFCommentLogListRequest.objectProperties.Count; i++)
                {
                    if (ogetWFCommentLogListRequest.objectProperties[i].PROPERTY is string)
                    {
                        // Names are uppercased before comparison. OBJECT_ID, OBJECT_TYPE and CYCLE
                        // are taken only when the value's runtime type is long.
                        if (("OBJECT_ID").Equals(ogetWFCommentLogListRequest.objectProperties[i].PROPERTY.ToString().ToUpper()))
                        {
                            if (ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE is long)
                            {
                                lObjectId = ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE;
                            }
                        }

                        if (("OBJECT_TYPE").Equals(ogetWFCommentLogListRequest.objectProperties[i].PROPERTY.ToString().ToUpper()))
                        {
                            if (ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE is long)
                            {
                                lObjectType = ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE;
                            }
                        }

                        if (("CYCLE").Equals(ogetWFCommentLogListRequest.objectProperties[i].PROPERTY.ToString().ToUpper()))
                        {
                            if (ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE is long)
                            {
                                lWFId = ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE;
                            }
                        }

                        // OBJECT_PROPERTIES accepts one long or int, which becomes a one-item
                        // list, or an existing List<int>. Any other value goes through ToObject,
                        // and the result is read as a list of ints.
                        if (("OBJECT_PROPERTIES").Equals(ogetWFCommentLogListRequest.objectProperties[i].PROPERTY.ToString().ToUpper()))
                        {
                            if (ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE is long || ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE is int)
                            {
                                lWFProperty = new List<int>();
                                lWFProperty.Add((int)ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                            else if (ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                            {
                                lWFProperty = new List<int>();
                                lWFProperty = (List<int>)ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE;
                            }
                            else if (ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                lWFProperty = new List<int>();
                                lWFProperty.AddRange(ogetWFCommentLogListRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                    }
                }

                oUtility = new CUtility(ref moBaton);
                if (ogetWFCommentLogListRequest.filterCriteria != null && ogetWFCommentLogListRequest.filterCriteria.Count > 0)
                {
                    filtercriteria = oUtility.MakeFilterCondition(ogetWFCommentLogListRequest.filterCriteria);
                    if (filtercriteria.Length > 0)
                    { 
                        filtercriteria = " AND " + "( " + filtercriteria + " )";
                    }
                }

                loQuery = new Dictionary<string, string>();
                loParams = new List<string>();

                loParams.Add(lObjectId.ToString());

                // Only 0, 1 and 3 map to a code. Any other value, including the -1 default, passes
                // an empty string as the type parameter.
                if (lObjectType == 0)
                {
                    lconstrObjectType = "DOC";
                }
                else if (lObjectType == 1)
                {
                    lconstrObjectType = "TSK";
                }
                else if (lObjectType == 3)
                {
                    lconstrObjectType = "DCR";
                }
                loParams.Add(lconstrObjectType.ToString());

                // When no property list is sent, the comment log is returned. A list containing 1
                // also returns the log, even if it contains 2. Only a list with 2 and without 1
                // returns the cycle list, and a list with neither adds no query.
                if (lWFProperty == null || lWFProperty.Contains(1))
                {
                    if (lWFId == -1)
                    {
                        // Parameter order for query 161 is object id, type code, login name,
                        // origin clause, filter.
                        loParams.Add(moBaton.msLoginName);
                        loWFOrigingLoginDS = new DataSet();
                        loWFOrgnParams = new List<string>();
                        loWFOrgnParams.Add(moBaton.iUserId.ToString());
                        loWFOrigingLoginDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CORE, 32, loWFOrgnParams), false);
                        if (loWFOrigingLoginDS != null && loWFOrigingLoginDS.Tables.Count > 0 && loWFOrigingLoginDS.Tables[0].Rows.Count > 0)
                        {
                            // If the origin lookup returns no row, lWFOrgn stays -1, which is not
                            // 3, so the origin clause is still added, with an empty origin code.
                            int.TryParse(loWFOrigingLoginDS.Tables[0].Rows[0]["ORIGIN"].ToString(), out lWFOrgn);
                            lOrgnCode = loWFOrigingLoginDS.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
                        }
                        // Only origin value 3 skips the WF_ORIGIN restriction; an empty string
                        // keeps the parameter position filled.
                        if(lWFOrgn != 3)
                        {
                            loParams.Add("AND WF_ORIGIN = " + "N*_NCS_SINGLE_QUOTES_*" + lOrgnCode + "*_NCS_SINGLE_QUOTES_*");
                        }
                        else
                        {
                            loParams.Add(string.Empty);
                        }
                        if (filtercriteria.Length > 0)
                        {
                            loParams.Add(filtercriteria);
                        }
                        else
                        {
                            loParams.Add(string.Empty);
                        }
                        loQuery.Add("WF_COMMENT_LOG_LIST", CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 161, loParams));
                    }
                    else if (lWFId > 0)
                    {
                        // For a positive cycle, query 166 gets only object id, type code and
                        // cycle; the login name, origin and filter criteria are not applied. A
                        // cycle of 0 or below -1 adds no query.
                        loParams.Add(lWFId.ToString());
                        loQuery.Add("WF_COMMENT_LOG_LIST", CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 166, loParams));
                    }
                }
                else if (lWFProperty.Contains(2))
                {
                    // The cycle list query takes only object id and type code.
                    loQuery.Add("WF_COMMENT_LOG_LIST_CYCLES", CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 172, loParams));
                }

                oWFCommentLogList = new DataResponse();
                oDBManager = new CDBManager(ref moBaton);
                oWFCommentLogList = oDBManager.GetData(loQuery);

                // Status 1 is set only after GetData returns without an exception.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception e)
            {
                fMessageDetails = new List<string>();
                fMessageDetails.Add(e.Message);
                // The exception text goes into message 1 with a DataProcessingExceptionOccured
                // code, and status becomes -1.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 1, fMessageDetails, 1), string.Empty, -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.DataProcessingExceptionOccured, null);
                moBaton.Messages.ProcessStatus = -1;
            }
            finally
            {
                // The end diagnostic is logged on every path, including the early return for a
                // null request.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                fMessageDetails = null;
                loParams = null;
                loQuery = null;
                oUtility = null;
            }

            return oWFCommentLogList;
        }
    }
}
