/*
 * Reads budget and budget line item distribution data for CCost by taking ids from a DataRequest's
 * property list. The ids fill numbered CCost SQL statements through CSQLManager, and the keyed
 * batch is run through CDBManager.GetData. Both methods report through the class field moBaton:
 * missing or invalid input adds CCost message 2 and sets ProcessStatus to -1, a completed query
 * sets it to 1, and an exception adds CCost message 1. Each method brackets its work with start
 * and end diagnosis calls, and the end call sits in finally. The distribution method chooses its
 * statements from record types 1, 2 and 3 in the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CCost
    {
        #region "Budget"

        /// <summary>
        /// Method to get Budget from SQL Database.
        /// </summary>
        /// <param name="oBudgetLineItemDetailsRequest"></param>
        /// <returns>DataResponse</returns>
        public DataResponse GetBudget(DataRequest oBudgetLineItemDetailsRequest)
        {
            // moBaton is the object both methods write messages and ProcessStatus into; the
            // diagnostics object is built over it and later told of method start and end.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);                          //(Process) Reset the diagnostics control.
            List<string> lstMessageDetails;                                                     //(Process) List of message details.
            List<string> lstClients;                                                            //(Process) List of client objects.
            Dictionary<string, string> dSQLStatements;                                          //(Process) Dictionary of SQL statements.
            DataResponse oResponse = null;                                                      //(Process) Response to be returned back.
            string strResponse = string.Empty;                                                  //(Process) Holds the response returned.
            long lBudgetId = -1;                                                                //(Process) Holds the budget id.
            List<ProcessDetail> lstProcessDetails = new List<ProcessDetail>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);
                // A null request or property list ends the method with null, CCost message 2 and
                // status -1; the finally block still records the end diagnosis.
                if ((oBudgetLineItemDetailsRequest == null) || (oBudgetLineItemDetailsRequest.objectProperties == null))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCost, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }
                // Stops at the first property named "ORDER_ID" in any letter case; the `is string`
                // test also keeps ToUpper from running on a null name.
                for (int i = 0; i < oBudgetLineItemDetailsRequest.objectProperties.Count; i++)
                {
                    if (oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY is string &&
                        oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY.ToUpper() == "ORDER_ID")
                    {
                        // Only a boxed long passes, so an int or the text "42" leaves lBudgetId at
                        // -1 even though the name matched, and the loop has already stopped, so
                        // the check below rejects the request.
                        if (oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                            lBudgetId = (long)oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                        break;
                    }
                }
                // A missing, zero or negative id gets the same message and status as a missing
                // request.
                if (lBudgetId < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCost, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                //Populate Statements 
                dSQLStatements = new Dictionary<string, string>();
                //DB Manager
                CDBManager dbManager = new CDBManager(ref moBaton);
                //Response object
                oResponse = new DataResponse();
                //Populate the budget ID
                lstClients = new List<string>();
                // The id goes in as its decimal text, e.g. 42 becomes "42", as the single value
                // for CCost SQL statement 8.
                lstClients.Add(lBudgetId.ToString());

                //Budget details - Grids
                dSQLStatements.Add("BUDGET", CSQLManager.GetSQL(CEnumerator.Modules.CCost, 8, lstClients));

                oResponse = new DataResponse();
                // GetData runs every statement in the dictionary, here only the one keyed
                // "BUDGET", and its result replaces the response built on the line before.
                oResponse = dbManager.GetData(dSQLStatements);
                moBaton.Messages.ProcessStatus = 1;
            }
            #region "Catch & Finally"
            catch (Exception oException)
            {
                // Any exception, from building SQL or from the database call, is logged as CCost
                // message 1 with its text; ProcessStatus is left unchanged, and the method returns
                // whatever oResponse held at that moment.
                lstMessageDetails = new List<string>();
                lstMessageDetails.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCost, 1, lstMessageDetails));
            }
            finally
            {
                // Runs on every exit, including the early returns inside try, so each start
                // diagnosis is paired with an end one.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiagnostics = null;
                lstMessageDetails = null;  lstClients = null;
            }
            #endregion
            return oResponse;
        }
        #endregion

        #region "Project Phase Details"

        /// <summary>
        /// Method to get budget line items from SQL Database.
        /// </summary>
        /// <param name="oBudgetLineItemDetailsRequest"></param>
        /// <returns>DataResponse</returns>
        public DataResponse GetBudgetLineItemDistributionDetails(DataRequest oBudgetLineItemDetailsRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);                          //(Process) Reset the diagnostics control.
            CDBManager oDBManager = null;
            List<string> lstMessageDetails;                                                     //(Process) List of message details.
            List<string> lstClients;                                                            //(Process) List of client objects.
            Dictionary<string, string> dSQLStatements;                                          //(Process) Dictionary of SQL statements.
            DataResponse oResponse = null;                                                      //(Process) Response to be returned back.
            string strResponse = string.Empty;                                                  //(Process) Holds the response returned.
            long lBudgetLineItemId = -1;                                                          //(Process) Holds the budget line item id.
            int iRecordType = -1;                                                               //(Process) Holds the record type.
            // Gathers every PROPERTY_LIST value in request order; each value is a record type that
            // decides which distribution statements run.
            List<long> oPropertyList = null;                    
            List<ProcessDetail> lstProcessDetails = new List<ProcessDetail>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);
                if ((oBudgetLineItemDetailsRequest == null) || (oBudgetLineItemDetailsRequest.objectProperties == null))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCost, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }

                oPropertyList = new List<long>();

                // With no break here, a later BUDGET_LINEITEM_ID entry overwrites an earlier one,
                // and PROPERTY_LIST may appear many times; names match in any case, and values
                // count only when boxed as long.
                for (int i = 0; i < oBudgetLineItemDetailsRequest.objectProperties.Count; i++)
                {
                    if (oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY is string &&
                        oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY.ToUpper() == "BUDGET_LINEITEM_ID")
                    {
                        if (oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                            lBudgetLineItemId = (long)oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                    if (oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY is string &&
                        oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY.ToUpper() == "PROPERTY_LIST")
                    {
                        if (oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY_VALUE is long)
                            oPropertyList.Add((long)oBudgetLineItemDetailsRequest.objectProperties[i].PROPERTY_VALUE);
                    }
                }
                // A missing or non-positive line item id returns null with message 2 and status
                // -1, before any response object exists.
                if (lBudgetLineItemId < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCost, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return oResponse;
                }
                //Populate Statements 
                dSQLStatements = new Dictionary<string, string>();
                //DB Manager
                oDBManager = new CDBManager(ref moBaton);
                //Response object
                oResponse = new DataResponse();
                // From here on oResponse is an empty DataResponse, not null, so an empty property
                // list returns that object with status -1.
                if (oPropertyList != null && oPropertyList.Count > 0)
                {
                    for (int i = 0; i < oPropertyList.Count; i++)
                    {
                        // Type 1 adds both header and details, 2 the header only, 3 the details
                        // only; any other value adds nothing.
                        iRecordType = (int)oPropertyList[i];
                        if (iRecordType == 1 || iRecordType == 2)
                        {
                            lstClients = new List<string>();
                            lstClients.Add(lBudgetLineItemId.ToString());
                            //Distribution Header.
                            dSQLStatements["DISTRIBUTION_HEADER"] = CSQLManager.GetSQL(CEnumerator.Modules.CCost, 6, lstClients);
                        }
                        if (iRecordType == 1 || iRecordType == 3)
                        {
                            lstClients = new List<string>();
                            lstClients.Add(lBudgetLineItemId.ToString());
                            //Distribution Details.
                            dSQLStatements["DISTRIBUTION_DETAILS"] = CSQLManager.GetSQL(CEnumerator.Modules.CCost, 7, lstClients);
                        }

                        // The dictionary keeps entries from earlier passes, so each pass queries
                        // everything gathered so far, and only the last pass's result is returned.
                        // For types [2, 3], the first pass runs the header alone, then the second
                        // runs header and details together, and that second result is returned
                        // with status 1.
                        if (dSQLStatements != null && dSQLStatements.Count > 0)
                        {
                            oResponse = new DataResponse();
                            oResponse = oDBManager.GetData(dSQLStatements);
                            moBaton.Messages.ProcessStatus = 1;
                        }
                        else
                        {
                            // Reached only while no type 1, 2 or 3 has been seen yet: [4] leaves
                            // status -1 and the empty response, but in [4, 3] the later 3 sets
                            // status 1.
                            moBaton.Messages.ProcessStatus = -1;
                        }
                    }
                }
                else
                {
                    moBaton.Messages.ProcessStatus = -1;
                }
            }
            #region "Catch & Finally"
            catch (Exception oException)
            {
                // Handled as in GetBudget: message 1 with the exception text, status untouched,
                // and the current oResponse returned, which is null or empty if the failure came
                // before GetData.
                lstMessageDetails = new List<string>();
                lstMessageDetails.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCost, 1, lstMessageDetails));
            }
            finally
            {
                // Runs on the early returns too, so the end diagnosis always follows the start
                // one.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiagnostics = null; oDBManager = null;
                lstMessageDetails = null; lstClients = null;
            }
            #endregion
            return oResponse;
        }
        #endregion
    }
}
