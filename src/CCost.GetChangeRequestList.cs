/*
 * Reads and adds the items of a change request, with every method reporting through the shared
 * moBaton for messages, process status and diagnostics. GetChangeRequestList takes an ORDER_ID
 * from the request's property list and adds an optional filter clause. It then runs one query
 * whose result table is named CHANGE_REQUEST_ITEM_DTL. CreateChangeRequestItem first calls
 * ValidateCreateChangeRequestItem, which loads the request's type and order id and checks the
 * incoming items against a dataset built from the request object. It then builds one statement per
 * detail row, executes them together, reads the header's reference number and logs the operation.
 * Each method catches exceptions and turns them into an error message plus a FAILURE code or a
 * null or partial response.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using Wrench_Shared;
using Wrench_DataContract.Cost;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Microsoft.CSharp.RuntimeBinder;

namespace PelvaNix
{
    public partial class CCost
    {
        /// <summary>
        /// Returns null when the request, its property list or a usable id is missing, with
        /// ProcessStatus set to -1. A successful query sets ProcessStatus to 1. On an exception
        /// only an error message is added, and ProcessStatus is left as it was.
        /// </summary>
        public DataResponse GetChangeRequestList(DataRequest oChangeRequest)
        {

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CUtility oUtility = null;
            List<string> strErrorParms = null;
            List<string> strParms = null;
            DataResponse oDataResponse = null;
            string strFilterCriteria = string.Empty;
            // -1 is kept when no ORDER_ID property is present or its value is not a boxed long,
            // and the check below rejects any id under 1.
            long lngChangeRequestId = -1;
            List<ProcessDetail> processDetails = new List<ProcessDetail>();
            List<SQLClass> clsSQLList = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                //Validate Request 
                if (oChangeRequest == null || oChangeRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 2), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE);

                    moBaton.Messages.ProcessStatus = -1;

                    return oDataResponse;
                }


                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                //Get  ChangeRequestID
                for (int i = 0; i < oChangeRequest.objectProperties.Count; i++)
                {
                    // The name is upper-cased before comparing, so "order_id" also matches. The
                    // first match always ends the loop, so a value of the wrong type is not
                    // retried: an ORDER_ID boxed as int 5 leaves the id at -1 and the request is
                    // rejected.
                    if (oChangeRequest.objectProperties[i].PROPERTY is string
                        && ((string)oChangeRequest.objectProperties[i].PROPERTY).ToUpper() == "ORDER_ID")
                    {
                        if (!(oChangeRequest.objectProperties[i].PROPERTY_VALUE is long))
                        {
                            break;
                        }

                        lngChangeRequestId = (long)oChangeRequest.objectProperties[i].PROPERTY_VALUE;
                        break;
                    }
                }

                //Check for filter condition
                oUtility = new CUtility(ref moBaton);
                // The filter is built only for a non-empty criteria list and before the id is
                // checked. The result is wrapped so it can be appended to an existing condition:
                // "A = 1" becomes " AND ( A = 1 )". An empty result leaves strFilterCriteria
                // empty.
                if (oChangeRequest.filterCriteria != null && oChangeRequest.filterCriteria.Count > 0)
                {
                    strFilterCriteria = oUtility.MakeFilterCondition(oChangeRequest.filterCriteria);
                    if (strFilterCriteria.Length > 0)
                    {
                        strFilterCriteria = " AND " + "( " + strFilterCriteria + " )";
                    }
                }

                //Validate the Change request order id retrieved above
                if (lngChangeRequestId < 1)
                {
                    // A missing id uses COST message 2, while a missing request object above uses
                    // COMMON message 2.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 2), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE);

                    moBaton.Messages.ProcessStatus = -1;

                    return oDataResponse;
                }

                //Load SQL
                clsSQLList = new List<SQLClass>();

                oDBManager = new CDBManager(ref moBaton);
                oDataResponse = new DataResponse();

                // GetSQL receives the id first and the filter clause second, so this order must
                // match what COST query 45 expects.
                strParms = new List<string>();
                strParms.Add(Convert.ToString(lngChangeRequestId));
                strParms.Add(strFilterCriteria);

                // The same filter is also passed separately as FilterCriteria, and TableName names
                // the table that the result carries.
                clsSQLList.Add(
                             new SQLClass()
                             {
                                 Query = CSQLManager.GetSQL(CEnumerator.Modules.COST, 45, strParms),
                                 TableName = "CHANGE_REQUEST_ITEM_DTL",
                                 FilterCriteria = strFilterCriteria
                             });

                //Execute SQL
                if (clsSQLList.Count > 0)
                {
                    oDataResponse = oDBManager.GetData(clsSQLList, false);
                }

                // Status 1 is set only after GetData returns. If it throws, the catch adds COST
                // message 1 with the exception text instead.
                moBaton.Messages.ProcessStatus = 1;

            }
            catch (Exception oException)
            {
                strErrorParms = new List<string>();
                strErrorParms.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST,
                    1, strErrorParms), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null,
                    CEnumerator.ReturnCode.FAILURE);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                strErrorParms = null;
                strParms = null;

                // The finally block runs on every exit, including the early returns for bad input.
                // ManageScheduledProcess(false) and ExitHandler are therefore always called.
                CTools oTool = new CTools(ref moBaton);
                CUtility objUtility = new CUtility(ref moBaton);
                objUtility.ManageScheduledProcess(false);

                oTool.ExitHandler(null, ref processDetails);
                // The process details are attached only when a response exists. After an early
                // return oDataResponse is null and the details are dropped.
                if (oDataResponse != null)
                {
                    oDataResponse.ProcessDetails = processDetails;
                }
                oUtility = null;

                clsSQLList = null;
                processDetails = null;
            }

            return oDataResponse;
        }

        /// <summary>
        /// Validate Create ChangeRequest Item
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateChangeRequestItem(ChangeRequest oCreateCRItem)
        {
            // The code stays FAILURE unless every check below passes. Each early return leaves its
            // own message in moBaton.
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.FAILURE;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            List<string> strErrorParms = null;
            List<string> strParms = null;
            List<string> strSQLs = null;

            DataSet dsResult = null;
            DataSet dsResult2 = null;

            int intChangeRequestType = -1;
            int intOrderId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                oDBManager = new CDBManager(ref moBaton);

                //Check for Request Object
                if (oCreateCRItem == null || oCreateCRItem.changeRequestHeader == null || oCreateCRItem.changeRequestDetail == null)
                {
                    // This requires the header as well as the detail list, whereas
                    // CreateChangeRequestItem checks only the detail list. A null header is
                    // therefore rejected here before the insert code dereferences it.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 2), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE);

                    return enmReturnCode;
                }

                //Get Cancellation Cart Detail required for Change request
                strSQLs = new List<string>();
                strParms = new List<string>();

                // .Value throws when CHANGE_REQUEST_ID has no value, and the catch then reports
                // COMMON message 1.
                strParms.Add(oCreateCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString());


                // Both COST queries 25 and 26 take the same change request id. Table 0 must supply
                // CHANGE_REQUEST_TYPE, and table 1 supplies ORDER_ID.
                strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, 25, strParms));

                strSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.COST, 26, strParms));

                dsResult = new DataSet();
                dsResult = oDBManager.GetData(strSQLs, false);

                // A missing first table or a table without rows means the change request was not
                // found. That case reports COST message 73.
                if (dsResult == null || dsResult.Tables.Count < 1 || dsResult.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST, 73), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE);

                    return enmReturnCode;
                }

                // TryParse writes 0 on failure, so an empty or non-numeric type becomes 0, not the
                // initial -1.
                int.TryParse(dsResult.Tables[0].Rows[0]["CHANGE_REQUEST_TYPE"].ToString(), out intChangeRequestType);
                // If the second query returns no table or no rows, the order id is passed on as 0.
                if (dsResult.Tables.Count > 1 && dsResult.Tables[1].Rows.Count > 0)
                {
                    int.TryParse(dsResult.Tables[1].Rows[0]["ORDER_ID"].ToString(), out intOrderId);
                }
                else
                {
                    intOrderId = 0;
                }


                //Make dataset
                dsResult2 = new DataSet();

                dsResult2 = GetSchemaManageChangeRequest();

                // The schema from GetSchemaManageChangeRequest is filled from the request object,
                // which replaces the empty DataSet created above. Its first table is then checked
                // by ValidateChangeRequestItem together with the id, order id, type and the
                // constant 10.
                dsResult2 = new DataSetMapper().MakeDataSet<ChangeRequest>(oCreateCRItem, dsResult2);

                //Validate Change Request Items
                if (ValidateChangeRequestItem(oCreateCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value, intOrderId, intChangeRequestType,
                        10, dsResult2.Tables[0]) == CEnumerator.ReturnCode.FAILURE)
                {
                    return enmReturnCode;
                }

                enmReturnCode = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception oException)
            {
                strErrorParms = new List<string>();
                strErrorParms.Add(oException.Message);
                // Exceptions here report COMMON message 1, while GetChangeRequestList uses COST
                // message 1.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON,
                    1, strErrorParms), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null,
                    CEnumerator.ReturnCode.FAILURE);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                strErrorParms = null;
                strParms = null;
                strSQLs = null;
                dsResult = null;
                dsResult2 = null;
            }

            return enmReturnCode;
        }


        /// <summary>
        /// Create Change Request Item
        /// </summary>
        public CEnumerator.ReturnCode CreateChangeRequestItem(ChangeRequest oCreateCRItem)
        {
            // Only the final step sets SUCCESS, so every early return and every exception yields
            // FAILURE.
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.FAILURE;

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            List<string> strErrorParms = null;
            List<string> strSQLs = null;
            string strChangeRequestRefNo = string.Empty;

            DataSet dsResult = null;
            int intKeyValue = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                oDBManager = new CDBManager(ref moBaton);

                //Check for Request Object
                if (oCreateCRItem == null || oCreateCRItem.changeRequestDetail == null)
                {
                    // Only the detail list is checked here. A null header is caught by
                    // ValidateCreateChangeRequestItem, which runs before any header field is read.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 
                        2), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE);

                    return enmReturnCode;
                }

                //Validation
                if (ValidateCreateChangeRequestItem(oCreateCRItem) == CEnumerator.ReturnCode.FAILURE)
                {
                    // The validator has already added its own message, so none is added here.
                    return enmReturnCode;
                }

                //Create SQL
                strSQLs = new List<string>();

                // With zero detail rows nothing is executed, but the reference number is still
                // read and the operation is still logged.
                if (oCreateCRItem.changeRequestDetail.Count > 0)
                {
                    //create change request dtl
                    for (int i = 0; i < oCreateCRItem.changeRequestDetail.Count; i++)
                    {
                        // A fresh DataSet per row keeps one row's parameters from carrying over
                        // into the next statement.
                        dsResult = new DataSet();

                        // One id is taken per row before anything is executed. For example, three
                        // rows call GetNextId three times.
                        intKeyValue = GetNextId(CEnumerator.Cost.Identifiers.CHANGE_REQUEST, 1);

                        CSQLManager.MakeParm(ref dsResult, "CHANGE_REQUEST_DTL_ID", CEnumerator.DBManager.DataTypes.INTEGER, intKeyValue.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref dsResult, "CHANGE_REQUEST_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCreateCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // OBJECT_ID, QUANTITY and AMOUNT are read through .Value, so a missing one
                        // throws before any statement runs and ends in the catch. RATE is
                        // converted without .Value.
                        CSQLManager.MakeParm(ref dsResult, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCreateCRItem.changeRequestDetail[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref dsResult, "QUANTITY", CEnumerator.DBManager.DataTypes.DECIMAL, oCreateCRItem.changeRequestDetail[i].QUANTITY.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref dsResult, "RATE", CEnumerator.DBManager.DataTypes.DECIMAL, oCreateCRItem.changeRequestDetail[i].RATE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref dsResult, "AMOUNT", CEnumerator.DBManager.DataTypes.DECIMAL, oCreateCRItem.changeRequestDetail[i].AMOUNT.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref dsResult, "CHANGE_REQUEST_DTL_REMARKS", CEnumerator.DBManager.DataTypes.STRING, oCreateCRItem.changeRequestDetail[i].CHANGE_REQUEST_DTL_REMARKS, CEnumerator.DBManager.DBOperators.EQUAL);
                        
                        // Builds the statement for COST_CHANGE_REQUEST_DTL from the parameters
                        // collected for this row.
                        strSQLs.Add(CSQLManager.GetSQL("COST_CHANGE_REQUEST_DTL", dsResult));

                        // The new id is written back into the caller's detail object right away,
                        // before the statements run. The caller sees the ids even if execution
                        // then fails.
                        oCreateCRItem.changeRequestDetail[i].CHANGE_REQUEST_DTL_ID = intKeyValue;
                    }

                    //Execute the SQLs
                    if (oDBManager.ExecuteSQL(strSQLs) == CEnumerator.ReturnCode.FAILURE)
                    {
                        return enmReturnCode;
                    }
                }

                //Get change request reference no
                dsResult = new DataSet();

                CSQLManager.MakeParm(ref dsResult, "CHANGE_REQUEST_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCreateCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                // GetFieldValue fills strChangeRequestRefNo. On failure COST message 73 is
                // reported and FAILURE is returned, even though the detail statements have already
                // run.
                if (oDBManager.GetFieldValue<string>("COST_CHANGE_REQUEST_HDR", "CHANGE_REQUEST_REF_NO", ref strChangeRequestRefNo, dsResult) == CEnumerator.ReturnCode.FAILURE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COST,
                        73), "",
                        -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null, CEnumerator.ReturnCode.FAILURE);

                    return enmReturnCode;
                }


                //Logger
                LogOperation(CEnumerator.Cost.Operations.INSERT_CHANGE_REQUEST_ITEM, oCreateCRItem.changeRequestHeader.CHANGE_REQUEST_ID.Value, 
                    "Change request item created for change request " + strChangeRequestRefNo);


                enmReturnCode = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception oException)
            {
                strErrorParms = new List<string>();
                strErrorParms.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON,
                    1, strErrorParms), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.ERR, null,
                    CEnumerator.ReturnCode.FAILURE);
            }
            finally
            {
                // The cleanup runs on both success and failure, and ends the diagnostics pair
                // started at entry.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                dsResult = null;
                strErrorParms = null;
                strSQLs = null;
            }

            return enmReturnCode;
        }
    }
}
