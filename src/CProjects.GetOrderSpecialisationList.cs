/*
 * Fetches the specialisation list for one order by filling a stored SQL template and running it.
 * The method takes ORDER_ID from the request's property list and turns any filter criteria into an
 * extra AND clause. It passes both to the template as positional arguments, then hands the
 * finished SQL to the database manager. Status and errors go into the shared moBaton messages, and
 * exceptions are caught rather than passed to the caller.
 */
#region Includes/Usings
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;


using System.Net.Mime;
using Microsoft.CSharp.RuntimeBinder;
using System.Web;

using Newtonsoft.Json.Linq;

using Wrench_DataContract.Utilities;
using _Response = Wrench_DataContract.Utilities.DataResponse;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
#endregion

namespace PelvaNix
{
    public partial class CProjects
    {
        public _Response GetOrderSpecialisationList(DataRequest oDataRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CUtility oUtility = null;
            _Response oDataRs = null;
            List<string> oArguments = null;
            List<string> SQLArguments = null;
            Dictionary<string, string> SQLs = null;
            string sFilterCondition = string.Empty;
            long nOrderId = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginSub);
                // A null request records a validation message and returns null, because no
                // response object exists yet; the finally block still runs.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, 2, null), CMessage.MESSAGE_CATEGORY.INFO.ToString(), CMessage.MESSAGE_DISPLAY_DURATION.FIVE_SECONDS.GetHashCode(), CMessage.MESSAGE_DISPLAY_POSITION.TOP_RIGHT.GetHashCode(), "", CMessage.MESSAGE_DISPLAY_TYPE.STRICTLY_POP_UP.GetHashCode(), default, CEnumerator.MessageType.MESSAGE_BOX, default, CEnumerator.ReturnCode.WRENCH_VALIDATION_ERROR);
                    moBaton.Messages.ProcessStatus = CEnumerator.ReturnCode.WRENCH_VALIDATION_ERROR.GetHashCode();
                    return oDataRs;
                }

                // Property names match in any letter case. If ORDER_ID appears more than once, the
                // last int or long value wins. If it is absent or holds another type, nOrderId
                // stays -1 and -1 is still sent to the query.
                for (int index = 0; index < oDataRequest.objectProperties.Count; index++)
                {
                    if (oDataRequest.objectProperties[index].PROPERTY is String)
                    {
                        if (oDataRequest.objectProperties[index].PROPERTY is String && (((String)oDataRequest.objectProperties[index].PROPERTY).ToUpper() == "ORDER_ID"))
                        {
                            if (oDataRequest.objectProperties[index].PROPERTY_VALUE is long || oDataRequest.objectProperties[index].PROPERTY_VALUE is int)
                            {
                                // An int value is widened to long on assignment.
                                nOrderId = oDataRequest.objectProperties[index].PROPERTY_VALUE;
                            }
                        }
                    }
                }

                oUtility = new CUtility(ref moBaton);
                CDBManager dbManager = new CDBManager(ref moBaton);
                oDataRs = new _Response();


                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    // Wrapping the clause keeps it grouped when it is appended to the template, so
                    // a filter "A OR B" becomes " AND ( A OR B )".
                    if (sFilterCondition.Length > 0)
                    {
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                SQLs = new Dictionary<string, string>();
                oArguments = new List<string>();

                // Argument order is fixed: the order id comes first and the filter clause second.
                // For order 42 with no filter, the list is ["42", ""].
                oArguments.Add(nOrderId.ToString());

                if (sFilterCondition.Length > 0)
                {
                    oArguments.Add(sFilterCondition);
                }
                else
                {
                    // The empty placeholder keeps the list at two entries, so the template always
                    // receives a second argument.
                    oArguments.Add(string.Empty);
                }

                SQLs.Add(CEnumerator.Objects.ORDER_SPECIALISATION_LIST.ToString(), CSQLManager.GetSQL(CEnumerator.Modules.WRENCH, CEnumerator.SQLModules.ORDER_SPECIALISATION_LIST, oArguments));

                oDataRs = dbManager.GetData(SQLs, false);

                // Success is recorded only after GetData returns without throwing.
                moBaton.Messages.ProcessStatus = CEnumerator.ReturnCode.WRENCH_SUCCESS.GetHashCode();
            }
            catch (Exception oExp)
            {
                // The exception text becomes the single argument of message 1. ProcessStatus is
                // not changed here.
                SQLArguments = new List<string>();
                SQLArguments.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, 1, SQLArguments), CMessage.MESSAGE_CATEGORY.EXCEPTION.ToString(), CMessage.MESSAGE_DISPLAY_DURATION.FIVE_SECONDS.GetHashCode(), CMessage.MESSAGE_DISPLAY_POSITION.TOP_RIGHT.GetHashCode(), "", CMessage.MESSAGE_DISPLAY_TYPE.STRICTLY_POP_UP.GetHashCode(), default, CEnumerator.MessageType.MESSAGE_BOX, default, CEnumerator.ReturnCode.WRENCH_FATAL_ERROR);
            }
            finally
            {
                // This runs on every exit, including the early null-request return, so each
                // BeginSub diagnosis is paired with an EndSub.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndSub);
                oDiag = null;
                oArguments = null;
                SQLArguments = null;
                SQLs = null;
                oUtility = null;
            }
            // The result is null if a failure happens before the response is created, for example
            // when objectProperties is null. Otherwise it is the database result or the empty
            // response.
            return oDataRs;
        }
    }
}
