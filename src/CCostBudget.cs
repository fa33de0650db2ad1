/*
 * Removes a cost change request and reads back its details, with both methods on the partial CCost
 * class sharing moBaton, which collects messages and is passed by reference to the diagnostics,
 * database, tool and utility helpers. RemoveChangeRequest checks its input, reads the request's
 * reference number, builds two SQL statements from templates, runs them as one list and then logs
 * the removal. GetChangeRequestDetails reads an id and the wanted sections from a property list,
 * maps result names to SQL, and fetches them all in one GetData call. Neither method lets an
 * exception escape: it becomes a system-exception message on moBaton.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Cost;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CCost
    {
        #region Cost Change Requests

        /// <summary>
        /// Returns Successful only when validation, the reference-number lookup, ExecuteSQL and
        /// logging all get through; every other path returns Failed with the reason left in
        /// moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode RemoveChangeRequest(ChangeRequest oRemoveChangeRequest)
        {
            // Starts as Failed so that each early return and the catch block report failure
            // without setting it again.
            CEnumerator.ReturnCode iriReturn = CEnumerator.ReturnCode.Failed;
            List<string> oErrorValues = null;
            List<string> oParamValues = null;
            List<string> oProcedureParms = null;
            String sChangeRequestNumber = String.Empty;
            DataSet oDS = null;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BusinessLogicMethodEntry);

                oDB = new CDBManager(ref moBaton);

                if (oRemoveChangeRequest == null)
                { 
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.System,
                                                               (int)CEnumerator.SystemMessageVariations.MissingParameter));
                    return iriReturn;
                }// if (oRemoveChangeRequest == null)

                // No message is added here, so any explanation for a validation failure has to
                // come from ValidateRemoveChangeRequest itself.
                if (ValidateRemoveChangeRequest(oRemoveChangeRequest) == CEnumerator.ReturnCode.Failed)
                    return iriReturn;

                /* Look up the change request number */
                oDS = new DataSet();
                // The id becomes an equality filter in oDS, so GetFieldValue reads
                // CHANGE_REQUEST_REF_NO from the header row with that id.
                CSQLManager.MakeParm(ref oDS, "CHANGE_REQUEST_ID", CEnumerator.DBManager.DataTypes.LONG, oRemoveChangeRequest.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // The reference number is used only in the log text, but a failed lookup still
                // ends the method with ChangeRequestNotFound before any SQL is run.
                if (oDB.GetFieldValue("COST_CHANGE_REQUEST_HDR", "CHANGE_REQUEST_REF_NO", ref sChangeRequestNumber, oDS) == CEnumerator.ReturnCode.Failed)
                {
                    // Message - No Change Request Found
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost,
                                                                (int)CEnumerator.CostMessageVariations.ChangeRequestNotFound));
                    return iriReturn;
                }// if (oDB.GetFieldValue("COST_CHANGE_REQUEST_HDR", "CHANGE_REQUEST_REF_NO", ref sChangeRequestNumber, oDS) == CEnumerator.ReturnCode.Failed)

                //Now start to remove the change request

                oProcedureParms = new List<string>();
                oErrorValues = new List<string>();

                // Despite its name, oErrorValues here holds the template parameters: the id alone,
                // so for id 42 both statements below are built with "42".
                oErrorValues.Add(oRemoveChangeRequest.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString());

                // The activity-detail statement is added before the header statement, and
                // ExecuteSQL receives both in that order as a single list.
                oProcedureParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost,
                                                          (int) CEnumerator.CostSQLVariations.QRYRemoveChangeRequestActivitiesDetail,
                                                          oErrorValues));
                oProcedureParms.Add(CSQLManager.GetSQL(CEnumerator.Modules.Cost,
                                                          (int) CEnumerator.CostSQLVariations.QRYRemoveChangeRequestHeader,
                                                          oErrorValues));


                //Now submit this to the database

                if (oDB.ExecuteSQL(oProcedureParms) == CEnumerator.ReturnCode.Failed)
                    return iriReturn;

                //Log this
                LogOperation(CEnumerator.Cost.Operations.ChangeRequestRemove, oRemoveChangeRequest.changeRequestHeader.CHANGE_REQUEST_ID.Value,
                    "Change Request " + sChangeRequestNumber + " removed");

                // Reached only after ExecuteSQL did not return Failed and LogOperation returned
                // without throwing.
                iriReturn = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oExp)
            {
                // The exception text is passed as the message parameter, and iriReturn keeps its
                // Failed value.
                oParamValues = new List<String>();
                oParamValues.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.System,
                                                                (int)CEnumerator.SystemMessageVariations.SystemException,
                                                                oParamValues));
            }
            finally
            {
                // The finally block runs on every early return as well, so each entry diagnosis is
                // matched by this exit diagnosis.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BusinessLogicMethodExit);
                oDiag = null;
                oDB = null;
                oDS = null;
                oParamValues = null;
                oProcedureParms = null;
                oErrorValues = null;
            }

            return iriReturn;
        }

        /// <summary>
        /// Returns null when the input or the id is missing, otherwise the DataResponse from
        /// GetData; success or failure is also written to moBaton.Messages.ProcessStatus.
        /// </summary>
        public DataResponse GetChangeRequestDetails(DataRequest oChangeRequestDetailsRequest)
        {

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);   // Performance Monitor
            List<string> oErrorValues = null;                     // Stores an array of strings for an error message or otherwise
            List<string> oParamValues = null;                     // Stores the exception message
            Dictionary<string, string> oSelects = null;           // <FROM TableName, SQL statement>
            DataResponse oChangeRequestDetailsResponse = null;    // Stores the response to return
            // -1 marks that no id was found; the check below rejects any value under 1.
            long lChangeRequestId = -1;
            List<long> oChangeRequestDetailsRequested = null;
            List<ProcessDetail> oProcessesDetail = new List<ProcessDetail>();
            Boolean bAllChangeRequestDetailsRequested = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BusinessLogicMethodEntry);

                if (oChangeRequestDetailsRequest == null || oChangeRequestDetailsRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost,
                                                                (int)CEnumerator.CostMessageVariations.MissingParameter));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oChangeRequestDetailsResponse;
                }// if (oChangeRequestDetailsRequest == null || oChangeRequestDetailsRequest.objectProperties == null)

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BusinessLogicMethodEntry);

                oChangeRequestDetailsRequested = new List<long>();

                // Property names are compared after ToUpper, so "change_request_id" also matches;
                // a later CHANGE_REQUEST_ID entry replaces an earlier one, while
                // CHANGE_REQUEST_PROPERTIES entries accumulate, duplicates included.
                for (int iIndex = 0; iIndex < oChangeRequestDetailsRequest.objectProperties.Count; iIndex++)
                {
                    // The value is taken only when its runtime type is long, so an id supplied as
                    // an int or a string is skipped and ends with MissingParameter.
                    if ((oChangeRequestDetailsRequest.objectProperties[iIndex].PROPERTY is String &&
                         oChangeRequestDetailsRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "CHANGE_REQUEST_ID") &&
                        oChangeRequestDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE is long)
                        lChangeRequestId = oChangeRequestDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE;

                    if ((oChangeRequestDetailsRequest.objectProperties[iIndex].PROPERTY is String &&
                         oChangeRequestDetailsRequest.objectProperties[iIndex].PROPERTY.ToUpper() == "CHANGE_REQUEST_PROPERTIES") &&
                        oChangeRequestDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE is long)
                        oChangeRequestDetailsRequested.Add(oChangeRequestDetailsRequest.objectProperties[iIndex].PROPERTY_VALUE);
                }// for (int iIndex = 0; iIndex < oChangeRequestDetailsRequest.objectProperties.Count; iIndex++)

                // Catches both an id that was never supplied and a zero or negative id.
                if (lChangeRequestId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Cost,
                                                                (int)CEnumerator.CostMessageVariations.MissingParameter));
                    moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Failed;
                    return oChangeRequestDetailsResponse;
                }// if (lChangeRequestId < 1)

                oSelects = new Dictionary<string, string>();

                CDBManager oDB = new CDBManager(ref moBaton);
                oChangeRequestDetailsResponse = new DataResponse();

                // An empty section list means all sections; the list was created above, so it is
                // never null and the Contains calls below are safe.
                if (oChangeRequestDetailsRequested == null || oChangeRequestDetailsRequested.Count < 1)
                    bAllChangeRequestDetailsRequested = true;

                // The enum value is converted to long for Contains; for example, a request naming
                // only HEADER adds only the CHANGE_REQUEST_HDR query, and ITEM_DETAIL is skipped.
                if (oChangeRequestDetailsRequested.Contains((int)CEnumerator.ChangeRequestProperties.HEADER) ||
                    bAllChangeRequestDetailsRequested)
                {
                    oErrorValues = new List<string>();
                    oErrorValues.Add(lChangeRequestId.ToString());

                    // The dictionary key is the name under which GetData receives this query, so a
                    // duplicate key here would throw.
                    oSelects.Add("CHANGE_REQUEST_HDR",
                                  CSQLManager.GetSQL(CEnumerator.Modules.Cost,
                                                     (int)CEnumerator.CostSQLVariations.QRYGetChangeRequestHeader, oErrorValues));
                }// if (oChangeRequestDetailsRequested.Contains((int)CEnumerator.ChangeRequestProperties.HEADER) ||

                if (oChangeRequestDetailsRequested.Contains((int)CEnumerator.ChangeRequestProperties.ITEM_DETAIL) ||
                    bAllChangeRequestDetailsRequested)
                {
                    oErrorValues = new List<string>();
                    oErrorValues.Add(lChangeRequestId.ToString());

                    oSelects.Add("CHANGE_REQUEST_ITEM_DTL",
                                  CSQLManager.GetSQL(CEnumerator.Modules.Cost,
                                                     (int)CEnumerator.CostSQLVariations.QRYGetChangeRequestItemDetail, oErrorValues));
                }// if (oChangeRequestDetailsRequested.Contains((int)CEnumerator.ChangeRequestProperties.ITEM_DETAIL) ||

                // Replaces the empty DataResponse created above with the result of running every
                // selected query.
                oChangeRequestDetailsResponse = oDB.GetData(oSelects);

                // Set only after GetData returns; if it throws, the catch block adds a message but
                // leaves ProcessStatus unchanged.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Successful;
            }
            catch (Exception oExp)
            {
                // The returned response can still be the empty one created before GetData, or null
                // if the exception came earlier.
                oParamValues = new List<String>();
                oParamValues.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.System,
                                                                (int)CEnumerator.SystemMessageVariations.SystemException,
                                                                oParamValues));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BusinessLogicMethodExit);
                oDiag = null;
                oParamValues = null;
                oErrorValues = null;

                // These calls run on every exit path, early returns included; ExitHandler fills
                // oProcessesDetail, which is attached only when a response object exists.
                CTools oTools = new CTools(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTools.ExitHandler(null, ref oProcessesDetail);
                // The cast requires the DataResponse to be a ProcessResponse; the assignment
                // changes the same object that is returned, so the caller sees the process
                // details.
                if (oChangeRequestDetailsResponse != null)
                    ((ProcessResponse)oChangeRequestDetailsResponse).ProcessDetails = oProcessesDetail;

                oSelects = null;
                oProcessesDetail = null;
            }


            // The caller gets null or a response carrying the GetData result and the process
            // details.
            return oChangeRequestDetailsResponse;
        }

        #endregion
    }
}
