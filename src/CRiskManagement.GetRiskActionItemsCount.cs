/*
 * Returns the count of risk action items for one user. The user ID is read from the request's
 * properties and bound as the only parameter of a single SQL query, which the database manager
 * runs and whose response is returned. Failures are recorded in the shared baton's message list
 * rather than thrown, and a null response signals them to the caller. Diagnostics are opened at
 * entry and closed in the finally block on every exit path.
 */
#region

using System;
using System.Collections.Generic;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

#endregion

namespace PelvaNix
{
    public partial class CRiskManagement
    {
        #region Get

        public Wrench_DataContract.Utilities.DataResponse GetRiskActionItemsCount(Wrench_DataContract.Utilities.DataRequest oRequest)
        {
            // Built on the shared baton; its Initialize call here pairs with the Finally call
            // below.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oResponse = null;
            List<string> oMessageParameters = null;
            Dictionary<string, string> oSQLDictionary = null;
            List<string> oParameters = null;
            // Stays -1 when no RISK_ACTIONEE property is present or its value is not a long, and
            // is then still passed to the query as "-1".
            long lUserID = -1;
            bool bAllowDirtyReads = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Initialize);

                // A null request logs an error and returns a null response; the finally block
                // still runs first.
                if (oRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return oResponse;
                }

                if (oRequest.objectProperties != null)
                {
                    for (var x = 0; x < oRequest.objectProperties.Count; x++)
                    {
                        // Matching is case-insensitive through ToUpper. The loop stops at the
                        // first RISK_ACTIONEE entry, so later duplicates are ignored even when
                        // that first value is not a long.
                        if (oRequest.objectProperties[x].PROPERTY is string && oRequest.objectProperties[x].PROPERTY.ToUpper() == "RISK_ACTIONEE")
                        {
                            if (oRequest.objectProperties[x].PROPERTY_VALUE is long)
                            {
                                lUserID = oRequest.objectProperties[x].PROPERTY_VALUE;
                            }
                            break;
                        }
                        else if (oRequest.objectProperties[x].PROPERTY is string && oRequest.objectProperties[x].PROPERTY.ToUpper() == "bAllowDirtyReads")
                        {
                            if (oRequest.objectProperties[x].PROPERTY_VALUE is string)
                            {
                                bAllowDirtyReads = oRequest.objectProperties[x].PROPERTY_VALUE;
                            }
                            break;
                        }
                    }
                }

                oSQLDictionary = new Dictionary<string, string>();
                oParameters = new List<string>();

                // The ID goes in as text, so 42 becomes "42" for the SQL template.
                oParameters.Add(lUserID.ToString());

                oSQLDictionary.Add("RiskActionItemsCount", CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BizLogicSQLFile.RiskActionItemsCount, oParameters));

                oResponse = new CDBManager(ref moBaton).GetData(oSQLDictionary, true, null);
            }
            catch (Exception ex)
            {
                // An exception thrown before GetData returns leaves the response null; its message
                // becomes the error message's parameter.
                oMessageParameters = new List<string>();
                oMessageParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH, 1, oMessageParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finally);
                oDiagnostics = null;
                oSQLDictionary = null;
                oMessageParameters = null;
                oParameters = null;
            }

            return oResponse;
        }

        #endregion
    }
}
