/*
 * Reads change order data for a caller by taking typed properties from a request, building
 * statements from the SQL bank for the RB module, and running them through CDBManager.
 * GetChangeOrderDetails takes a change order id plus optional section selectors that decide
 * whether the header, the items or both are read. GetChangeOrderList takes an order id plus filter
 * criteria that are turned into an extra condition text. Both report problems through moBaton
 * messages and ProcessStatus and return null on rejected input. In finally, both call
 * ManageScheduledProcess(false) and ExitHandler and then attach the collected process details to
 * any response that was built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;

namespace PelvaNix
{
    public partial class CCost
    { 

        /// <summary>
        /// Gets change order and items details
        /// </summary>
        ///
        /// <param name="oChangeOrder">Object containing order id</param>
        /// 
        /// <returns>
        /// <para>
        /// <c>DataResponse</c> containing details.
        /// </para>
        /// <para>
        /// <c>dsDataSet.Tables["CHANGE_ORDER_HDR"]</c> - Order header info.
        /// </para>
        /// <para>
        /// <c>dsDataSet.Tables["CHANGE_ORDER_ITEM_DTL"]</c> - Order item details.
        /// </para>
        /// </returns>
        public Wrench_DataContract.Utilities.DataResponse GetChangeOrderDetails(Wrench_DataContract.Utilities.DataRequest oChangeOrder) 
        {
            Wrench_Utilities.CDiagnostics oDiagnostic = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            List<string> gaQueryParts = null; //(string)
            List<string> gaSubParts = null; //(string)
            Wrench_DataContract.Utilities.DataResponse odsDataSet = null;
            List<Wrench_DataContract.Utilities.ProcessDetail> goProcessDetails = new List<Wrench_DataContract.Utilities.ProcessDetail>();
            // Holds the CHANGE_ORDER_PROPERTIES values that select which sections are read: 0 for
            // the header, 1 for the items.
            List<long> gaMemberRole = new List<long>();
            long gnChangeOrderID = -1;
            List<Wrench_DataContract.Utilities.SQLClass> goSQLList = null;
            // Set when no selectors were given, which makes both sections load.
            bool bFlg = false;

            try
            {
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EntryPoint);

                if (oChangeOrder == null || oChangeOrder.objectProperties == null)
                {
                    // A null request or a null property list adds the UNKNOWN message, sets the
                    // fail status and returns null.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RB, (int)Wrench_MessageBank.RBMsgSet.GetChangeOrderDetailsRB.UNKNOWN));
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.fail;
                    return odsDataSet;
                }

                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.InputArgument);

                gaMemberRole = new List<long>();
                // Names are matched ignoring case, and only values boxed as long count. If
                // CHANGE_ORDER_ID is repeated, the last long value wins. Each long
                // CHANGE_ORDER_PROPERTIES entry is appended, so a selector may appear more than
                // once.
                for (int lnCtr = 0; lnCtr < oChangeOrder.objectProperties.Count; lnCtr++)
                {
                    if ((oChangeOrder.objectProperties[lnCtr].PROPERTY is string) && (((string)oChangeOrder.objectProperties[lnCtr].PROPERTY).ToUpper() == "CHANGE_ORDER_ID"))
                    {
                        if(oChangeOrder.objectProperties[lnCtr].PROPERTY_VALUE is long)
                            gnChangeOrderID = oChangeOrder.objectProperties[lnCtr].PROPERTY_VALUE;
                    }
                    else if ((oChangeOrder.objectProperties[lnCtr].PROPERTY is string) && (((string)oChangeOrder.objectProperties[lnCtr].PROPERTY).ToUpper() == "CHANGE_ORDER_PROPERTIES"))
                    {
                        if (oChangeOrder.objectProperties[lnCtr].PROPERTY_VALUE is long)
                            gaMemberRole.Add(oChangeOrder.objectProperties[lnCtr].PROPERTY_VALUE);
                    }
                }

                // Ids of zero or less are rejected. This includes the -1 default, which stays when
                // the id is absent or is not a long.
                if (gnChangeOrderID < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RB, (int)Wrench_MessageBank.RBMsgSet.GetChangeOrderDetailsRB.MISSING_CHANGEORDER_ID));
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.fail;
                    return odsDataSet;
                }

                goSQLList = new List<Wrench_DataContract.Utilities.SQLClass>();

                // From here on a non-null response exists, so later failures return this empty
                // response rather than null.
                odsDataSet = new Wrench_DataContract.Utilities.DataResponse();

                // Traced cases: no selectors read both sections, {0} reads only the header, {1}
                // only the items, and {0, 1} both.
                if (gaMemberRole == null || gaMemberRole.Count <= 0) bFlg = true;

                if (gaMemberRole.Contains(0) || bFlg)
                {
                    //Change Order Header Info
                    gaSubParts = new List<string>();
                    gaSubParts.Add(gnChangeOrderID.ToString());
                    // The change order id is the single positional parameter. Callers find these
                    // rows under the table name CHANGE_ORDER_HDR.
                    goSQLList.Add(new Wrench_DataContract.Utilities.SQLClass { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RB, (int)Wrench_SQLBank.CEnumerator.CCost.GetChangeOrderDetails.SQLQuery_GetChangeOrederDetails, gaSubParts), TableName = "CHANGE_ORDER_HDR" });
                }
                if (gaMemberRole.Contains(1) || bFlg)
                {
                    //Change Order item Details
                    gaSubParts = new List<string>();
                    gaSubParts.Add(gnChangeOrderID.ToString());
                    goSQLList.Add(new Wrench_DataContract.Utilities.SQLClass { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RB, (int)Wrench_SQLBank.CEnumerator.CCost.GetChangeOrderDetails.SQLQuery_GetChangeOrderItemDtlList, gaSubParts), TableName = "CHANGE_ORDER_ITEM_DTL" });
                }

                // When the selectors match neither 0 nor 1, for example {5}, no query runs and the
                // empty response above is returned with the success status.
                if (goSQLList.Count > 0)
                {
                    odsDataSet = oDBManager.GetData(goSQLList, false);
                }

                // Success is set only when the steps above finish without an exception.
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.success;
            }

            catch (Exception oException)
            {
                gaQueryParts = new List<string>();
                gaQueryParts.Add(oException.Message);
                // The exception text becomes the parameter of the CATCH_EXCEPTION message and is
                // not rethrown. If GetData threw, the caller gets the empty response created
                // earlier.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RB, (int)Wrench_MessageBank.RBMsgSet.GetChangeOrderDetailsRB.CATCH_EXCEPTION, gaQueryParts));
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.fail;
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnostic = null;
                oDBManager = null;
                gaQueryParts = null;
                gaSubParts = null;

                // This cleanup runs on every path, early returns included. ExitHandler fills
                // goProcessDetails, but the details are attached only when a response exists, so
                // rejected requests get null and no details.
                Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);
                oUtility.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref goProcessDetails);
                if (odsDataSet != null)
                    odsDataSet.ProcessDetails = goProcessDetails;
                goSQLList = null;
                gaMemberRole = null;
                goSQLList = null;
                goProcessDetails = null;
            }

            return odsDataSet;
        }




       /// <summary>
       /// Returns the change order rows of one order, narrowed by the request's filter criteria
       /// when any are given.
       /// </summary>
       public Wrench_DataContract.Utilities.DataResponse GetChangeOrderList(Wrench_DataContract.Utilities.DataRequest oChangeOrder) 
        {
            Wrench_Utilities.CDiagnostics oDiagnostic = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            CUtility oUtility = null;
            List<string> gaQueryParts = null; //(string)
            List<string> gaSubParts = null; //(string)
            string gsString = string.Empty;
            Wrench_DataContract.Utilities.DataResponse odsDataSet = null;
            List<Wrench_DataContract.Utilities.ProcessDetail> goProcessDetails = new List<Wrench_DataContract.Utilities.ProcessDetail>();

            List<Wrench_DataContract.Utilities.SQLClass> goSQLList = null;
            long nOrderID = -1;

            try
            {
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EntryPoint);

                if (oChangeOrder == null || oChangeOrder.objectProperties == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RB, (int)Wrench_MessageBank.RBMsgSet.GetChangeOrderDetailsRB.UNKNOWN));
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.fail;
                    return odsDataSet;
                }

                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.InputArgument);

                for (int lnCtr = 0; lnCtr < oChangeOrder.objectProperties.Count; lnCtr++)
                {
                    // The loop stops at the first ORDER_ID even when its value is not a long, so a
                    // later valid ORDER_ID entry is never read.
                    if ((oChangeOrder.objectProperties[lnCtr].PROPERTY is string) && (((string)oChangeOrder.objectProperties[lnCtr].PROPERTY).ToUpper() == "ORDER_ID"))
                    {
                        if (oChangeOrder.objectProperties[lnCtr].PROPERTY_VALUE is long)
                            nOrderID = oChangeOrder.objectProperties[lnCtr].PROPERTY_VALUE;
                        break;
                    }
                }
                
                oUtility = new CUtility(ref moBaton);
                // The filter is built before the id check, so MakeFilterCondition runs even for a
                // request that is then rejected. A condition text X becomes " AND ( X )", ready to
                // be joined to the query's own conditions. An empty result adds nothing.
                if (oChangeOrder.filterCriteria != null && oChangeOrder.filterCriteria.Count > 0)
                {
                    gsString = oUtility.MakeFilterCondition(oChangeOrder.filterCriteria);

                    if (gsString.Length > 0)
                    {
                        gsString = " AND " + ("( " + gsString + " )");
                    }
                }
                

                // A missing or non-positive order id is reported with the change order id message.
                if (nOrderID < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RB, (int)Wrench_MessageBank.RBMsgSet.GetChangeOrderDetailsRB.MISSING_CHANGEORDER_ID));
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.fail;
                    return odsDataSet;
                }

                goSQLList = new List<Wrench_DataContract.Utilities.SQLClass>();

                odsDataSet = new Wrench_DataContract.Utilities.DataResponse();

                //Change Order Header Info
                gaSubParts = new List<string>();
                gaSubParts.Add(nOrderID.ToString());
                // The filter text is the second positional parameter and is an empty string when
                // there are no criteria. The same text is also passed as FilterCriteria on the
                // SQLClass.
                gaSubParts.Add(gsString);

                // Rows come back under CHANGE_ORDER_ITEM_DTL, the same table name that
                // GetChangeOrderDetails uses for item details.
                goSQLList.Add(new Wrench_DataContract.Utilities.SQLClass { Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.RB, (int)Wrench_SQLBank.CEnumerator.CCost.GetChangeOrderDetails.SQLQuery_GetChangeOrderFilterList, gaSubParts), TableName = "CHANGE_ORDER_ITEM_DTL", FilterCriteria = gsString });

                if (goSQLList.Count > 0)
                {
                    odsDataSet = oDBManager.GetData(goSQLList, false);
                }

                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.success;
            }

            catch (Exception oException)
            {
                gaQueryParts = new List<string>();
                gaQueryParts.Add(oException.Message);
                // Unlike GetChangeOrderDetails, this catch does not set ProcessStatus, so the
                // status keeps whatever value it had before the exception.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.RB, (int)Wrench_MessageBank.RBMsgSet.GetChangeOrderDetailsRB.CATCH_EXCEPTION, gaQueryParts));
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ExitPoint);
                oDiagnostic = null;
                oDBManager = null;
                gaQueryParts = null;
                gaSubParts = null;

                Wrench_Utilities.CTools oTool = new Wrench_Utilities.CTools(ref moBaton);
                // A new CUtility is made here because oUtility is still null on the early return
                // for a null request.
                CUtility oUtility1 = new CUtility(ref moBaton);
                oUtility1.ManageScheduledProcess(false);
                oTool.ExitHandler(null, ref goProcessDetails);
                goSQLList = null;
                // As in GetChangeOrderDetails, process details reach the caller only when a
                // response object was created.
                if (odsDataSet != null)
                    odsDataSet.ProcessDetails = goProcessDetails;
                oUtility = null;
                goProcessDetails = null;

            }

            return odsDataSet;
        }




    }
}
