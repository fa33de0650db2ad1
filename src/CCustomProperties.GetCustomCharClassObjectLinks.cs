/*
 * Reads links between custom characteristic classes and objects and workflows, and builds new
 * numeric identifiers from a counter value and the server id. The link lookup checks the caller's
 * rights and collects up to three filters from the request's property list. It turns them into
 * operator/value parameters for three stored SQL texts, runs them together, and converts the
 * resulting DataSet into a DataResponse. The id builder reads a counter through SQL run outside a
 * transaction and joins the native server id, a literal zero and the counter into one integer.
 * Both methods write a diagnosis entry on entry and exit through the shared baton.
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
    public partial class CCustomProperties
    {
        /// <summary>
        /// Returns an empty DataResponse when access is denied, when no link rows come back, or
        /// when an exception is caught; the exception message is added to the baton's messages as a
        /// debug entry.
        /// </summary>
        public DataResponse GetCustomCharClassObjectLinks(DataRequest oGetCustomCharClassObjectLinksRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CCustomProperties oCustomProperty = new CCustomProperties(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CSecurity oSec = new CSecurity(ref moBaton);

            DataResponse oGetCustomCharClassObjectLinksDR = new DataResponse();
            DataSet oDS = null;
            List<string> asParam = null;
            List<string> asMessages = null;
            List<string> asSQLs = null;
            long iId = -1;
            long iClassId = -1;
            long iObjectType = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                oDBManager = new CDBManager(ref moBaton);
                CSecurity oSecurity = new CSecurity(ref moBaton);


                // The finally block still runs on this early return, so the exit diagnosis is
                // written.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.System, 32, CEnumerator.Masters.Security.FORMS__OPERATE__CUSTOM_PROPERTIES, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Grant)
                {
                    return oGetCustomCharClassObjectLinksDR;
                }

                // Property names are compared after upper-casing, so "object_id" matches too; if a
                // name appears twice, the later entry wins.
                for (int i = 0; i < oGetCustomCharClassObjectLinksRequest.objectProperties.Count; i++)
                {
                    // A value that is not a boxed long, such as an int, fails this test, and the
                    // filter keeps its -1 default.
                    if ((oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY is string)
                        && (((string)oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY).ToUpper()
                                == "OBJECT_ID")
                        && oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        // Filters read as the code has them: OBJECT_ID fills iClassId, OBJECT_TYPE
                        // fills iObjectType and CLASS_ID fills iId.
                        iClassId = (long)oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                    if ((oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY is string)
                         && (((string)oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY).ToUpper()
                                == "OBJECT_TYPE")
                         && oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        iObjectType = (long)oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                    if ((oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY is string)
                         && (((string)oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY).ToUpper()
                                == "CLASS_ID")
                         && oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY_VALUE is long)
                    {
                        iId = (long)oGetCustomCharClassObjectLinksRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }

                asSQLs = new List<string>();

                asParam = new List<string>();
                // Each filter is sent as an operator and value pair. For example, an OBJECT_ID of
                // 7 gives "=", "7", and a missing one gives ">", "-1".
                asParam.Add(iClassId > 0 ? "=" : ">");
                asParam.Add(iClassId.ToString());
                // This test is != -1 rather than > 0, so an object type of 0 still gives "=" and
                // "0".
                asParam.Add(iObjectType != -1 ? "=" : ">");
                asParam.Add(iObjectType.ToString());
                asParam.Add(iId > 0 ? "=" : ">");
                asParam.Add(iId.ToString());
                asSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PAYNPERF, 62, asParam));
                asSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PAYNPERF, 63, asParam));

                // The third query takes only the first four parameters: the class and object-type
                // pairs, with no CLASS_ID pair.
                asParam = new List<string>();
                asParam.Add(iClassId > 0 ? "=" : ">");
                asParam.Add(iClassId.ToString());
                asParam.Add(iObjectType != -1 ? "=" : ">");
                asParam.Add(iObjectType.ToString());
                asSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PAYNPERF, 64, asParam));

                // All three statements go in one call, and the resulting table order sets the
                // table names below.
                oDS = oDBManager.GetData(asSQLs, false);

                // An empty response is returned only when neither the object-link nor the
                // workflow-link result has rows.
                if (oDS == null || oDS.Tables.Count < 1
                    || (oDS.Tables[0].Rows.Count < 1 && (oDS.Tables.Count < 2 || oDS.Tables[1].Rows.Count < 1)))
                {
                    return oGetCustomCharClassObjectLinksDR;
                }
                else
                {
                    // These names carry into the converted response. The third table keeps the
                    // name GetData gave it.
                    oDS.Tables[0].TableName = "ObjectClassLink";
                    oDS.Tables[1].TableName = "WorkflowClassLink";

                    oGetCustomCharClassObjectLinksDR = oUtility.ConvertDataSetToDataResponse(oDS);
                }

                // Success is set only on this path. Empty and denied results return before
                // reaching it, and the catch block does not set it.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // The exception message is handed to message 1 of the custom property module as
                // its parameter.
                asMessages = new List<string>();
                asMessages.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CCUSTOMPROPERTY, 1, asMessages, CEnumerator.MessageType.Debug));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiag = null;
                oDBManager = null;
                asSQLs = null;
                asParam = null;
                asMessages = null;
                oDS = null;
                oUtility = null;
            }

            return oGetCustomCharClassObjectLinksDR;
        }

        /// <summary>
        /// Returns one id built from the counter, or throws a NucleusException. Without a catch
        /// block, every failure reaches the caller after the exit diagnosis.
        /// </summary>
        public int GetNextId(CEnumerator.Masters.Identifiers eIdentifierType, int iIdentifierCount = 1)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string sIdCounterName = string.Empty;
            string sIdColName = string.Empty;
            string sFieldName = string.Empty;
            string sCounterTableName = string.Empty;
            string sSQL = string.Empty;
            string sPrefix = string.Empty;
            List<string> asParam = null;
            DataTable oDT = null;
            int iCounterVal = -1;
            int iId = -1;
            int iServerId = -1;
            string sIdentifierType = string.Empty;
            string sIdentifierNames = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                CDBManager oDBMan = new CDBManager(ref moBaton);

                // GET THE NEXT COUNTER...
                if (eIdentifierType == CEnumerator.Masters.Identifiers.NEXT_OPERATION_LOG_ID)
                {
                    sIdentifierType = "NEXT_OPERATION_LOG_ID";
                    sIdentifierNames = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.NEXT_CUSTOM_OBJ_LINK_ID)
                {
                    // Any other enum value leaves both names empty, and they are still passed to
                    // the SQL.
                    sIdentifierType = "NEXT_CUSTOM_O_C_LINK_ID";
                    sIdentifierNames = "COUNTERS_MASTER";
                }

                // The parameter order is counter table, counter name, then the requested count.
                asParam = new List<string>();
                asParam.Add(sIdentifierNames);
                asParam.Add(sIdentifierType);
                asParam.Add(iIdentifierCount.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CMASTERS, 1035, asParam);

                oDT = new DataTable();
                // The SQL runs outside any transaction. Any result other than Success throws
                // message 26.
                if (oDBMan.SQLOutOfTrans(sSQL, ref oDT) != CEnumerator.ReturnCode.Success)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CMASTERS, 26, null, CEnumerator.MessageType.Debug));
                }

                // IF THIS TABLE IS NOT POPULATED YET...
                if ((oDT != null) && (oDT.Rows.Count > 0))
                {
                    // If the first cell does not parse, TryParse leaves 0 here. With a count of 1
                    // the counter becomes -1, the joined text for server 3 is "30-1", that parse
                    // fails, and message 200 is thrown.
                    int.TryParse(oDT.Rows[0][0].ToString(), out iCounterVal);

                    iCounterVal = iCounterVal - iIdentifierCount;
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CMASTERS, 32, null, CEnumerator.MessageType.Debug));
                }
                
                // USE THE SERVER ID AS THE BASE FOR THE NEXT ID...
                if ((int)oDBMan.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iServerId) == -1 || iServerId <= 0)
                {
                    // A missing or non-positive NATIVE_SERVER_ID stops id creation.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CMASTERS, 41, null, CEnumerator.MessageType.Debug));
                }

                // C-O LINK IDs:
                // SERVER_ID & BLOCK_ID & CHANGE_ID (ints, corr. to va. Data Rel. Type)
                int.TryParse(iServerId + 0.ToString() + iCounterVal, out iId);

                // VERIFY...
                if (iId < 1)
                {
                    // The id is the text join of server id, "0" and counter. For example, server 3
                    // with counter 100 gives "30100", which is 30100. Text that goes past
                    // int.MaxValue or holds a minus sign parses to 0 and lands here.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CMASTERS, 200, null, CEnumerator.MessageType.Debug));
                }

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiag = null;
                sSQL = null;
                asParam = null;
                oDT = null;
            }

            // Only one id is returned even when iIdentifierCount is greater than 1. It is built
            // from the value read back less that count.
            return iId;
        }
    }
}
