/*
 * Returns the item header rows for one bill of quantity. The BOQ id, an order specialisation id
 * and an item id to exclude are read from the request properties. If only the specialisation id is
 * given, the BOQ id is looked up in BOQ_HDR. After a GET security check on that BOQ, extra
 * condition text is built from the exclude id and the request's filter criteria, passed into the
 * BOQ_ITEM_HEADERS statement and run. Results are reported through the shared baton's messages and
 * ProcessStatus, and every early exit returns an empty response.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CBillOfQuantity
    {
        public DataResponse GetBOQHeaderList(DataRequest oDataRequest)
        {
            // The diagnostics, DB manager and utility objects all receive the instance's baton by
            // reference, so the messages and status they record land on the same object the caller
            // reads.
            var oDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            var oDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
            var oUtility = new CUtility(ref this.moBaton);
            var oDataResponse = new DataResponse();
            var oData = (System.Data.DataSet)null;
            var oParams = (List<string>)null;
            var oSQLParams = (List<string>)null;
            var oSQLs = (Dictionary<string, string>)null;
            var sFilterClause = string.Empty;
            var sExcludeClause = string.Empty;
            var iID = -1;
            var iBOQID = -1;
            var iExcludeID = -1;
            
            try
            {
                // The Entry diagnosis is paired with the Exit call in finally, which runs on every
                // return path, including the early returns.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                if ((oDataRequest == null))
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SYSTEMFUNCTIONS, (int)Wrench_Shared.CEnumerator.SystemFunctions.DATA_REQUEST_OBJECT_NOT_SET, (List<string>)null, 1), "", -1, -1, "", 1, (int?)null, Wrench_Shared.CEnumerator.MessageType.Error, (int?)null, Wrench_Shared.CEnumerator.ReturnCode.processFailed, (List<Wrench_Shared.SubObject>)null);
                    this.moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                // Property names are matched case-insensitively through ToUpper, and values are
                // taken only when boxed as Int32 or Int64, so a string "42" leaves the id at -1. A
                // repeated name lets the last integer value win, and an Int64 outside the int
                // range makes Convert.ToInt32 throw into the catch below.
                for (var c = 0; c <= oDataRequest.objectProperties.Count - 1; c++)
                {
                    if ((oDataRequest.objectProperties[c].PROPERTY is string && oDataRequest.objectProperties[c].PROPERTY.ToUpper() == "BOQ_ID"))
                    {
                        if ((oDataRequest.objectProperties[c].PROPERTY_VALUE is System.Int64 || oDataRequest.objectProperties[c].PROPERTY_VALUE is System.Int32))
                            iBOQID = Convert.ToInt32(oDataRequest.objectProperties[c].PROPERTY_VALUE);
                    }

                    if ((oDataRequest.objectProperties[c].PROPERTY is string && oDataRequest.objectProperties[c].PROPERTY.ToUpper() == "ORDER_SPECIALISATION_ID"))
                    {
                        if ((oDataRequest.objectProperties[c].PROPERTY_VALUE is System.Int64 || oDataRequest.objectProperties[c].PROPERTY_VALUE is System.Int32))
                            iID = Convert.ToInt32(oDataRequest.objectProperties[c].PROPERTY_VALUE);
                    }

                    if ((oDataRequest.objectProperties[c].PROPERTY is string && oDataRequest.objectProperties[c].PROPERTY.ToUpper() == "EXCLUDE_BOQ_ITEM_ID"))
                    {
                        if ((oDataRequest.objectProperties[c].PROPERTY_VALUE is System.Int64 || oDataRequest.objectProperties[c].PROPERTY_VALUE is System.Int32))
                            iExcludeID = Convert.ToInt32(oDataRequest.objectProperties[c].PROPERTY_VALUE);
                    }
                }

                // At least one id must be positive; for example, BOQ_ID 0 with no specialisation
                // id leaves 0 and -1, and the request is rejected.
                if ((iID < 1 && iBOQID < 1))
                {
                    this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BILLOFQUANTITY, (int)Wrench_Shared.CEnumerator.BillOfQuantity.BOQ_ID_NOT_VALID, (List<string>)null, 1), "", -1, -1, "", 1, (int?)null, Wrench_Shared.CEnumerator.MessageType.Error, (int?)null, Wrench_Shared.CEnumerator.ReturnCode.processFailed, (List<Wrench_Shared.SubObject>)null);
                    this.moBaton.Messages.ProcessStatus = -1;
                    return oDataResponse;
                }

                // When both ids are given, BOQ_ID wins and the specialisation id is ignored.
                // Otherwise a one-parameter dataset filters BOQ_HDR on ORDER_SPECIALISATION_ID =
                // iID, and GetFieldValue writes the found BOQ_ID into iBOQID by reference.
                if ((iID > 0 && iBOQID < 1))
                {
                    oData = new System.Data.DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oData, "ORDER_SPECIALISATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    oDBManager.GetFieldValue("BOQ_HDR", "BOQ_ID", ref iBOQID, oData);
                }

                var oSecurity = new CSecurity(ref this.moBaton);

                // The check uses the resolved iBOQID. Any result other than ALLOW returns the
                // empty response without adding a message or setting ProcessStatus here.
                if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.BILLOFQUANTITY, iBOQID, Wrench_Shared.CEnumerator.BillOfQuantity.Security.GET, this.moBaton.msLoginName, false) != Wrench_Shared.CEnumerator.SecurityAccess.ALLOW)
                    return oDataResponse;

                if ((oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0))
                {
                    sFilterClause = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    // The text is wrapped in parentheses and prefixed with AND so it can be
                    // appended after the statement's own conditions; an empty result adds nothing.
                    if (sFilterClause.Length > 0)
                        sFilterClause = " AND " + "( " + sFilterClause + " )";
                }

                // For example, an exclude id of 17 gives " AND BID.BOQ_ITEM_ID != 17", which
                // depends on the statement naming its item source BID.
                if ((iExcludeID > 0))
                    sExcludeClause = " AND BID.BOQ_ITEM_ID != " + iExcludeID;

                oSQLs = new Dictionary<string, string>();
                oSQLParams = new List<string>();
                // The values are passed by position to the BOQ_ITEM_HEADERS statement: the BOQ id
                // first, then the exclude clause followed by the filter clause. When no item is
                // excluded and no filter is given, the clause is an empty string.
                oSQLParams.Add(iBOQID.ToString());
                oSQLParams.Add(sExcludeClause + sFilterClause);
                oSQLs.Add("BOQ_ITEM_HEADERS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BILLOFQUANTITY, (int)Wrench_Shared.CEnumerator.BillOfQuantity.BOQ_ITEM_HEADERS, oSQLParams));
                // GetData runs the named statements in the dictionary, and its response replaces
                // the empty one. ProcessStatus becomes 1 only after the call returns without
                // throwing.
                oDataResponse = oDBManager.GetData(oSQLs, false, (Dictionary<string, string>)null);
                this.moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter. ProcessStatus is not changed
                // here, and the response returned is whatever was assigned before the throw.
                oParams = new List<string>();
                oParams.Add(ex.Message);
                this.moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BILLOFQUANTITY, (int)Wrench_Shared.CEnumerator.BillOfQuantity.GET_BOQ_HEADER_LIST_FAILED, oParams, 1), "", -1, -1, "", 1, (int?)null, Wrench_Shared.CEnumerator.MessageType.Error, (int?)null, Wrench_Shared.CEnumerator.ReturnCode.processFailed, (List<Wrench_Shared.SubObject>)null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oParams = null;
                oSQLParams = null;
                oSQLs = null;
                oUtility = null;
            }

            return oDataResponse;
        }
    }
}
