/*
 * Reads a request's property list to find a checklist id, optional checklist item ids and a set of
 * section numbers: 0 is the header, 1 is item details and 2 is linked groups. For each chosen
 * section it builds one SQL text from the checklist module's templates. It then sends all of them,
 * keyed by section name, to the database manager in a single call. The outcome is reported through
 * the shared moBaton: ProcessStatus 1 on success, and -1 with a message when the input is missing,
 * the id is invalid or an exception occurs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract.Utilities;
using dtObjects = Wrench_DataContract.Objects;
using dtUtilities = Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_Utilities;
using ut = Wrench_Utilities;
using Wrench_MessageBank;
using System.Security.Cryptography;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Web.Services.Protocols;

namespace PelvaNix
{
public partial class CChecklist
    {
        /// <summary> 
        /// <para>Fetch details related to a checklist (header, item details and linked groups) by making a call to the <see cref="CDBManager"/> class.</para> 
        /// </summary> 
        /// <param name="oCheckListDetailsRequest"><see cref="DataRequest"/> collection that contains Properties of the object</param> 
        /// <returns><see cref="DataResponse"/> containing details about the object.</returns>
        public DataResponse GetCheckListDetails(DataRequest oCheckListDetailsRequest)
        {
            // The diagnostics helper receives the shared baton by reference; the finally block
            // writes the matching MethodEnd marker on every path.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> laParam = null;
            List<string> laTmpParam = null;
            Dictionary<string, string> loModSql = null;
            DataResponse loObjectResponse = null;

            string lsParams = string.Empty;

            // -1 marks the id as not found, and any value below 1 counts as missing, so a request
            // without CHECKLIST_ID, or with 0 or a negative value, ends early.
            long llChecklistID = -1;
            List<long> loChecklistItemIDs = null;
            List<long> loUniqueProps = null;

            // Set when no section numbers are supplied, in which case all three sections are
            // queried.
            bool lbgetAll = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Method);

                // A null request or a null property list returns a null response with
                // NORECORD_FOUND and status -1, so callers must check both the status and null.
                if (oCheckListDetailsRequest == null || oCheckListDetailsRequest.objectProperties == null )
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Messages.NORECORD_FOUND, null));
                    moBaton.Messages.ProcessStatus = (-1);
                    return loObjectResponse;
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Method);
                loUniqueProps = new List<long>();
                loChecklistItemIDs = new List<long>();
                // Names are matched case-insensitively through ToUpper, and a value is taken only
                // when its runtime type is long, so an int or string value is skipped. If
                // CHECKLIST_ID appears twice, the last long value wins. Item ids and section
                // numbers accumulate, duplicates included.
                for (int i = 0; i < oCheckListDetailsRequest.objectProperties.Count; i++)
                {
                    if (oCheckListDetailsRequest.objectProperties[i].PROPERTY is string && oCheckListDetailsRequest.objectProperties[i].PROPERTY.ToUpper() == "CHECKLIST_ID" && oCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)

                        llChecklistID = oCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE;

                    if (oCheckListDetailsRequest.objectProperties[i].PROPERTY is string && oCheckListDetailsRequest.objectProperties[i].PROPERTY.ToUpper() == "CHECKLIST_ITEM_ID" && oCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)

                        loChecklistItemIDs.Add(oCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE);

                    if (oCheckListDetailsRequest.objectProperties[i].PROPERTY is string && oCheckListDetailsRequest.objectProperties[i].PROPERTY.ToUpper() == "CHECKLIST_PROPERTIES" && oCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)

                        loUniqueProps.Add(oCheckListDetailsRequest.objectProperties[i].PROPERTY_VALUE);
                    
                }

                if (llChecklistID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Messages.NORECORD_FOUND, null));
                    moBaton.Messages.ProcessStatus = (-1);
                    return loObjectResponse;
                }
                loModSql = new Dictionary<string, string>();
                CDBManager oDBSvr = new CDBManager(ref moBaton);
                loObjectResponse = new DataResponse();
                // Example: section values {0,2} fetch the header and linked groups but not item
                // details, while an empty list fetches all three.
                if ((loUniqueProps == null || loUniqueProps.Count < 1))
                {
                    lbgetAll = true;
                }
                // Contains is checked once per section, so repeated section numbers such as {1,1}
                // still add each dictionary key only once and never make Add throw.
                if ((loUniqueProps.Contains(0) || lbgetAll))
                {
                    laTmpParam = new List<string>();
                    laTmpParam.Add(llChecklistID.ToString());
                    // Template 9 takes the checklist id as its only parameter.
                    loModSql.Add("CHECKLIST_HEADER", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 9, laTmpParam));
                
                }
                if ((loUniqueProps.Contains(1) || lbgetAll))
                {
                    // Without item ids, template 10 selects by checklist id. Otherwise template 11
                    // gets the ids joined with commas, e.g. [5,7,9] becomes "5,7,9", and the
                    // checklist id is not passed.
                    if ((loChecklistItemIDs == null || loChecklistItemIDs.Count < 1))
                    {
                        laTmpParam = new List<string>();
                        laTmpParam.Add(llChecklistID.ToString());
                        loModSql.Add("CHECKLIST_ITEM_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 10, laTmpParam));
                       
                    }
                    else
                    {
                        lsParams = String.Join(",", loChecklistItemIDs);
                        laTmpParam = new List<string>();
                        laTmpParam.Add(lsParams);
                        loModSql.Add("CHECKLIST_ITEM_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 11, laTmpParam));
                    }
                }
                // Linked groups follow the same rule with templates 12 and 13.
                if ((loUniqueProps.Contains(2) || lbgetAll))
                {
                    if ((loChecklistItemIDs == null || loChecklistItemIDs.Count < 1))
                    {
                        laTmpParam = new List<string>();
                        laTmpParam.Add(llChecklistID.ToString());
                        loModSql.Add("CHECKLIST_LINKED_GROUPS", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 12, laTmpParam));
                    }
                    else
                    {
                        lsParams = String.Join(",", loChecklistItemIDs);
                        laTmpParam = new List<string>();
                        laTmpParam.Add(lsParams);
                        loModSql.Add("CHECKLIST_LINKED_GROUPS", CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, 13, laTmpParam));
                    }
                }
                // The database manager's result replaces the empty response created above. If only
                // unknown section numbers were given, such as {3}, the dictionary passed is empty.
                loObjectResponse = oDBSvr.GetData(loModSql);

                // Success is set once GetData returns, whatever the returned response holds.
                moBaton.Messages.ProcessStatus = 1;
                return loObjectResponse;

            }
            catch (Exception ex)
            {
                // On an exception, the response is null if the failure came before line 86, and
                // otherwise the empty response created there. ProcessStatus is set to -1.
                laParam = new List<string>();
                // The exception text is the single parameter for the EXCEPTION_MSG message.
                laParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.Messages.EXCEPTION_MSG, laParam));
                moBaton.Messages.ProcessStatus = (-1);
                return loObjectResponse;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnd);
                oDiag = null;
                laParam = null;
                laTmpParam = null;
                loModSql = null;
            }
        }
    }
}
