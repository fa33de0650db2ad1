/*
 * Loads the details of one change request into the caller's response, along with whichever of its
 * related tables the request asks for. The method reads the change request ID and an optional list
 * of table selectors from the request's object properties. It also builds an optional filter
 * clause from the filter criteria. It then queues one SQL query per selected table and runs them
 * together in a single database call. Custom properties are fetched through a separate path and
 * added afterwards. Errors are reported through moBaton.Messages, and the method's return code
 * shows whether it succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using CEnumerator = Wrench_Shared.CEnumerator;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        /// <summary>
        /// Returns Success only when every selected part loads; otherwise returns Failure and adds
        /// a message to moBaton.Messages, and oDataResponse may already hold partial data.
        /// </summary>
        public CEnumerator.ReturnCode GetCRDetails(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            //<summary>
            // Details of selected Change request
            //</summary>

            int mnCRID = -1;
            // Starts as Failure, so every early return and the catch path report failure unless
            // the final assignment is reached.
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Failure;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            DataResponse oResponse = new DataResponse();
            DataSet dsCustomProperty = null;

            List<string> oParamList = null;
            List<string> oOutputList = null;
            List<int> oObjectIDs = new List<int>();
            List<int> oObjectIDsRef = null;
            List<SQLClass> oSQLList = null;
            CCustomProperties oCP = new CCustomProperties(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);

            // Set when the caller names no tables, which makes every section below load.
            var gbLoadAllData = false;
            string strFilter = string.Empty;
            try
            {
                
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                // A missing request or property list is rejected with message 2 and ProcessStatus
                // -1 before any parsing.
                if (oDataRequest == null || oDataRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHNGMGMT, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return lnReturnCode;
                }

                //<summary>
                // Filter if it is an array of values or individual values
                //</summary>

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                // Every property is scanned and names are compared in upper case, so "cr_id"
                // matches. A repeated CR_ID or CR_PROPERTIES entry overwrites the value taken from
                // an earlier one.
                for (int iCounter = 0; iCounter < oDataRequest.objectProperties.Count; iCounter++)
                {
                    //<summary>
                    // Filter Change Request ID
                    //</summary>                    
                    if ((oDataRequest.objectProperties[iCounter].PROPERTY is string &&
                        ((string)oDataRequest.objectProperties[iCounter].PROPERTY).ToUpper() == "CR_ID"))
                    {
                        // CR_ID is taken only when its value is a long; any other type leaves
                        // mnCRID at -1, and the request is then rejected below.
                        if (oDataRequest.objectProperties[iCounter].PROPERTY_VALUE is long)
                        {
                            mnCRID = (int)oDataRequest.objectProperties[iCounter].PROPERTY_VALUE;
                        }
                    }

                    //<summary>
                    // Get the individual child object parameters to fetch
                    // 0 => "CR_HDR", 1 => "CR_ATTACHMENTS" 2 => "CR_ASSOC_REQ" "CR_VERSIONS", 3 => "CR_OBJECTS",
                    // 4 => "CR_OBJECT_ATTACHMENTS", 5 => "CR_OBJECT_RESOURCES", 6 => "CR_REQUESTS",
                    // 7 => "CR_REQUEST_ATTACHMENTS", 8 => "CR_REQUEST_COMMENTS", 9 => "CR_CUSTOM_PROPERTY"
                    //</summary>

                    //CR_PROPERTIES
                    if ((oDataRequest.objectProperties[iCounter].PROPERTY is string &&
                        ((string)oDataRequest.objectProperties[iCounter].PROPERTY).ToUpper() == "CR_PROPERTIES"))
                    {
                        // A single number selects exactly one table, for example 0 for the header
                        // alone.
                        if (oDataRequest.objectProperties[iCounter].PROPERTY_VALUE is long || oDataRequest.objectProperties[iCounter].PROPERTY_VALUE is int)
                        {
                            oObjectIDsRef = new List<int>();
                            oObjectIDsRef.Add((int)oDataRequest.objectProperties[iCounter].PROPERTY_VALUE);
                        }
                        else if (oDataRequest.objectProperties[iCounter].PROPERTY_VALUE is List<int>)
                        {
                            oObjectIDsRef = new List<int>();
                            // The caller's own list object is used as the selection, not a copy.
                            oObjectIDsRef = (List<int>)oDataRequest.objectProperties[iCounter].PROPERTY_VALUE;
                        }
                        else
                        {
                            //<summary>
                            // this is to fix value received as List<long> from database which wasn't converting to int or list<int>
                            //</summary>
                            if (oDataRequest.objectProperties[iCounter].PROPERTY_VALUE.ToObject<List<long>>() is List<long> temp)
                            {
                                oObjectIDsRef = new List<int>();
                                oObjectIDsRef.AddRange(oDataRequest.objectProperties[iCounter].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                    }
                }

                // IDs below 1, including the -1 default when CR_ID was absent or had the wrong
                // type, get the same message and status as a null request.
                if (mnCRID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHNGMGMT, 2));
                    moBaton.Messages.ProcessStatus = -1;
                    return lnReturnCode;
                }
                oUtility = new CUtility(ref moBaton);

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                    strFilter = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                // A non-empty filter condition c becomes " AND ( c )", so it can be appended to
                // each query's existing conditions. With no criteria, the empty string is passed
                // on unchanged.
                if (strFilter.Length > 0)
                    strFilter = " AND " + "( " + strFilter + " )";

                oSQLList = new List<SQLClass>();
                moDBManager = new CDBManager(ref moBaton);

                // With no selection, all sections load. An empty list is assigned so the Contains
                // checks below never see null.
                if (oObjectIDsRef == null || oObjectIDsRef.Count < 1)
                {
                    //<summary>
                    // This logic is to make it backward compatible with existing logic on server side.
                    //</summary>

                    gbLoadAllData = true;
                    oObjectIDsRef = new List<int>();
                }
                // One parameter list is shared by every query: position 0 holds the change request
                // ID, position 1 holds the filter clause.
                oOutputList = new List<string>();
                oOutputList.Add(mnCRID.ToString());
                oOutputList.Add(strFilter);

                //<summary>
                // CR_HDR
                //</summary>
                if (oObjectIDsRef.Contains(0) || gbLoadAllData)
                {
                    oSQLList.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.CHNGMGMT, 35, oOutputList),
                        TableName = "CR_HDR"
                    });

                }

                //<summary>
                // CR_ATTACHMENTS
                //</summary>
                if (oObjectIDsRef.Contains(1) || gbLoadAllData)
                {
                    oSQLList.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.CHNGMGMT, 40, oOutputList),
                        TableName = "CR_ATTACHMENTS"
                    });

                }

                //<summary>
                // CR_OBJECTS
                //</summary>
                if (oObjectIDsRef.Contains(3) || gbLoadAllData)
                {
                    oSQLList.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.CHNGMGMT, 37, oOutputList),
                        TableName = "CR_OBJECTS"
                    });
                }

                //<summary>
                // CR_OBJECT_ATTACHMENTS
                //</summary>
                if (oObjectIDsRef.Contains(4) || gbLoadAllData)
                {
                    oSQLList.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.CHNGMGMT, 41, oOutputList),
                        TableName = "CR_OBJECT_ATTACHMENTS"
                    });

                }

                //<summary>
                // CR_OBJECT_RESOURCES
                //</summary>
                if (oObjectIDsRef.Contains(5) || gbLoadAllData)
                {
                    oSQLList.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.CHNGMGMT, 39, oOutputList),
                        TableName = "CR_OBJECT_RESOURCES"
                    });

                }
                //<summary>
                // CR_REQUESTS
                //</summary>
                if (oObjectIDsRef.Contains(6) || gbLoadAllData)
                {
                    oSQLList.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.CHNGMGMT, 38, oOutputList),
                        TableName = "CR_REQUESTS"
                    });

                }

                //<summary>
                // CR_REQUEST_ATTACHMENTS
                //</summary>
                if (oObjectIDsRef.Contains(7) || gbLoadAllData)
                {
                    oSQLList.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.CHNGMGMT, 42, oOutputList),
                        TableName = "CR_REQUEST_ATTACHMENTS"
                    });

                }

                //<summary>
                // CR_REQUEST_COMMENTS
                //</summary>
                if (oObjectIDsRef.Contains(8) || gbLoadAllData)
                {
                    oSQLList.Add(new SQLClass()
                    {
                        Query = CSQLManager.GetSQL(CEnumerator.Modules.CHNGMGMT, 44, oOutputList),
                        TableName = "CR_REQUEST_COMMENTS"
                    });

                }

                // All queued queries go to the database in one GetData call, and its DataList
                // replaces the response's list. When nothing is queued, for example when only
                // selector 9 is chosen, the response's DataList is left as it was.
                if (oSQLList.Count > 0)
                {
                    oDataResponse.DataList = moDBManager.GetData(oSQLList, false).DataList;
                }
                //<summary>
                // CR_CUSTOM_PROPERTY
                //</summary>
                if (oObjectIDsRef.Contains(9) || gbLoadAllData)
                {
                    // On failure, message 3 is added with "Custom Properties" as its parameter and
                    // Failure is returned. Tables already loaded stay in oDataResponse, and
                    // ProcessStatus is not changed.
                    if (oCP.GetCustomProperties(CEnumerator.Objects.ChangeManagement, mnCRID, -1, ref dsCustomProperty) != CEnumerator.ReturnCode.Success)
                    {
                        oParamList = new List<string>();
                        oParamList.Add("Custom Properties");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHNGMGMT, 3, oParamList));
                        return lnReturnCode;
                    }
                    // The first table is renamed so that the converted response keys its rows as
                    // CR_CUSTOM_PROPERTY.
                    dsCustomProperty.Tables[0].TableName = "CR_CUSTOM_PROPERTY";
                    oResponse = oUtility.ConvertDataSetToDataResponse(dsCustomProperty);

                    // The custom property rows are added to the caller's response only when at
                    // least one row exists.
                    if (oResponse.DataList["CR_CUSTOM_PROPERTY"].Count > 0)
                        oDataResponse.DataList.Add("CR_CUSTOM_PROPERTY", oResponse.DataList["CR_CUSTOM_PROPERTY"]);
                }
                // Reached only after all requested sections have loaded.
                lnReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Any exception becomes message 1 carrying the exception text, and the method
                // still returns Failure.
                oParamList = new List<string>();
                oParamList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHNGMGMT, 1, oParamList));
            }
            finally
            {
                // The End diagnosis is logged on every exit path, including the early returns
                // inside the try block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                moDBManager = null;
                oCP = null;
                oUtility = null;
                oParamList = null;
                oOutputList = null;
                oSQLList = null;
                oObjectIDsRef = null;
                oResponse = null;
                dsCustomProperty = null;
            }
            // Returns Failure unless the Success assignment above was reached.
            return lnReturnCode;
        }
    }
}
