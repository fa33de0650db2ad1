/*
 * Validates a cost-code/order-type link payload and reads stored links back, either for one cost
 * code or for a list of order type IDs. Each method builds its diagnostics and database helpers on
 * the shared moBaton and reports problems by adding messages to moBaton.Messages instead of
 * throwing to the caller. The validator returns ReturnCode.Valid only when every check passes and
 * otherwise leaves the result Undefined. The two readers turn request properties into a filter
 * fragment, fill a numbered Master SQL template with it and return the DataResponse from
 * CDBManager.GetData. They set ProcessStatus to Valid only when no exception occurred.
 */
#region NameSpaces
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
#endregion
namespace PelvaNix
{
    public partial class CMaster
	{
		#region Custom_Methods
        
#region ValidateManageCostCodeOrderTypeLink

        /// <summary>
        /// Runs the checks in a fixed order: null payload, generic input validation, cost code ID,
        /// cost code existence, then duplicate and database checks on the order type list. The null
        /// payload, failed input validation and unknown cost code cases return at once, so later
        /// checks are skipped and only their messages appear. The order type checks keep going
        /// after a failure, so one call can add several messages. The result is Valid only if
        /// isValid is still true at the end, and Undefined otherwise, including after an exception.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageCostCodeOrderTypeLink(Wrench_DataContract.Master.CostCodeOrderTypeLink oCostCodeOrderTypeLink)
        {
            #region Variable_Declaration
            Wrench_Shared.CEnumerator.ReturnCode mnRetVal = Wrench_Shared.CEnumerator.ReturnCode.Undefined;
            Wrench_Utilities.CDiagnostics oDiag = null;
            Wrench_Utilities.CDBManager oDb = null;
            Wrench_Utilities.CTools oTools = null;
            PelvaNix.CSecurity moCSecurity = null;
            DataSet moGV = new DataSet();
            DataSet moDsRecordCount = new DataSet();
            DataSet moDSOrderTypeID = new DataSet();
            List<string> masError = null;
            List<string> insert = null;
            List<Wrench_Shared.CMessage> mosMessages = new List<Wrench_Shared.CMessage>();
            bool isValid = true;
            string ordertype = string.Empty;
            // Stays -1 unless COST_CODE_ID is 1 or more, and the line-101 check uses that to skip
            // the database duplicate query for a bad ID.
            int CostCodeID = -1;
            #endregion

            try
            {
                #region Setup
                // Diagnostics is switched on here and off in the finally block, which also runs on
                // each early return below.
                oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.On);
                oDb = new Wrench_Utilities.CDBManager(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);
                moCSecurity = new PelvaNix.CSecurity(ref moBaton);

                #endregion
                if (oCostCodeOrderTypeLink == null)
                {
                    isValid = false;
                    //Message for the oCostCodeOrderTypeLink param is null
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 2));
                    return mnRetVal;
                }

                // Validate CostCodeOrderTypeLink
                if (!oTools.ValidateInputData(oCostCodeOrderTypeLink, ref mosMessages))
                {
                    // Messages from ValidateInputData are copied only when it produced some, and
                    // the method returns without running the remaining checks.
                    if (mosMessages != null && mosMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(mosMessages);
                    }
                    return mnRetVal;
                }
                // A value such as 0 is not null, so it gets message 319 here and is still passed
                // to the existence lookup below.
                if (oCostCodeOrderTypeLink.COST_CODE_ID == null || oCostCodeOrderTypeLink.COST_CODE_ID < 1)
                {
                    isValid = false;
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 319));
                }
                else
                {
                    CostCodeID = (int)oCostCodeOrderTypeLink.COST_CODE_ID;
                }
                moDsRecordCount = new DataSet();
                // The lookup runs only when COST_CODE_ID is set; a missing ID is already reported
                // by the check above.
                if (oCostCodeOrderTypeLink.COST_CODE_ID != null)
                {
                // The ID is passed to GetRowCount through this parameter DataSet rather than being
                // written into the query text.
                Wrench_SQLBank.CSQLManager.MakeParm(ref moDsRecordCount, "COST_CODE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oCostCodeOrderTypeLink.COST_CODE_ID.Value.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EqualTo);
                if (oDb.GetRowCount("COST_CODE_MASTER", "COST_CODE_ID", moDsRecordCount) < 1)
                {
                    isValid = false;
                    // An unknown cost code stops validation here, because every later check
                    // depends on it.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 405));
                    return mnRetVal;
                }
                }

                // An empty or missing order type list adds no message, so a payload with a known
                // cost code and no order types validates as Valid.
                if (oCostCodeOrderTypeLink.costCodeOrderTypes == null || oCostCodeOrderTypeLink.costCodeOrderTypes.Count < 1)
                {
                }
                else
                {
                         
                    // Groups the incoming entries by ORDER_TYPE_ID and keeps the keys that occur
                    // more than once. For example, IDs 3, 5, 3 give key 3 and the message text
                    // "Project Type ID (3)".
                    var asError = oCostCodeOrderTypeLink.costCodeOrderTypes.GroupBy(i => new { i.ORDER_TYPE_ID }).Where(g => g.Count() > 1).Select(g => g.Key);
                    if (asError != null && asError.Count() > 0)
                    {
                        isValid = false;
                        masError = new List<string>();
                        masError.Add("Project Type ID (" + string.Join(",", asError.Select(a => a.ORDER_TYPE_ID).ToArray()) + ")");
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Project, 50, masError));

                    }
                   
                    // This query needs a known cost code, so it runs only when CostCodeID was set
                    // from a COST_CODE_ID of 1 or more.
                    if (CostCodeID > 0)
                    {
                        // Only entries whose OPERATION_ID is 0 are collected. Their IDs become a
                        // comma-separated, de-duplicated string, for example "3,5", which fills
                        // template 179 together with the cost code ID.
                        ordertype = string.Join(",", oCostCodeOrderTypeLink.costCodeOrderTypes.Where(x => x.OPERATION_ID == 0).Select(x => x.ORDER_TYPE_ID.ToString()).ToList().Distinct());
                        if (ordertype.Length > 0)
                        {
                            insert = new List<string>();
                            insert.Add(ordertype);
                            insert.Add(CostCodeID.ToString());

                            moDSOrderTypeID = oDb.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 179, insert), false);
                            // Each row returned by template 179 is read through its integer "item"
                            // column, and those values are listed in message 50.
                            if (moDSOrderTypeID != null && moDSOrderTypeID.Tables.Count > 0 && moDSOrderTypeID.Tables[0].Rows.Count > 0)
                            {
                                isValid = false;
                                masError = new List<string>();
                                masError.Add("Project Type ID (" + string.Join(",", moDSOrderTypeID.Tables[0].AsEnumerable().Select(s => s.Field<Int32>("item").ToString()).ToArray()) + ")");
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 50, masError));
                            }
                        }
                    }
                    ordertype = string.Join(",", oCostCodeOrderTypeLink.costCodeOrderTypes.Select(x => x.ORDER_TYPE_ID.ToString()).ToList().Distinct());

                    if (ordertype.Length > 0)
                    {
                        insert = new List<string>();
                        insert.Add(ordertype);
                        moDSOrderTypeID = oDb.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 178, insert), false);

                        // Any row from template 178 marks the payload invalid, and its "item"
                        // values are reported with message 18.
                        if (moDSOrderTypeID != null && moDSOrderTypeID.Tables.Count > 0 && moDSOrderTypeID.Tables[0].Rows.Count > 0)
                        {
                            isValid = false;
                            masError = new List<string>();
                            masError.Add("Project Type ID (" + string.Join(",", moDSOrderTypeID.Tables[0].AsEnumerable().Select(s => s.Field<Int32>("item").ToString()).ToArray()) + ")");
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 18, masError));

                        }
                    }

                }

                if (isValid)
                {
                   
                    mnRetVal = Wrench_Shared.CEnumerator.ReturnCode.Valid;
                }
            }
            catch (Exception exc)
            {
                // The exception text becomes the argument of message 1, and mnRetVal keeps
                // whatever value it held when the exception was thrown.
                masError = new List<string>();
                masError.Add(exc.Message);
                //Exception, ErrorMessage
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Master, 1, masError));
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Off);
                oDiag = null;
                oDb = null;
                oTools = null;
                masError = null;
                moDsRecordCount = null;
            }

            return mnRetVal;
        }

        #endregion
   
#region GetCostCodeOrderTypeLink

        /// <summary>
        /// Only the first request property is read. When it is named exactly "COST_CODE_ID" and has
        /// a non-empty value, that value filters template 177. Otherwise the template gets an empty
        /// fragment. A non-numeric value makes Convert.ToInt32 throw, and the exception is caught
        /// and reported with General message 1.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetCostCodeOrderTypeLink(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            #region Variable_Declaration
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            List<string> masError = null;
            List<string> taskSql = null;
            Dictionary<string, string> asSQL = null;
            int costcodeid=-1;
            #endregion

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.On);
                Wrench_Utilities.CDBManager oDb = new Wrench_Utilities.CDBManager(ref moBaton);

                // Throwing here sends a null request to the catch block, so the caller receives an
                // empty DataResponse plus an error message.
                if (oDataRequest == null)
                {
                    //The parameter oDataRequest is null
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utilities, 2));
                }
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    if (System.Convert.ToString(oDataRequest.objectProperties[0].PROPERTY) == "COST_CODE_ID" && System.Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                    {
                        costcodeid = System.Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE);
                        
                    }
                }

                asSQL = new Dictionary<string, string>();
                taskSql = new List<string>();

                // A value of 0 or a negative value is treated like no filter. For example, a value
                // of "12" adds the fragment " AND CCM.COST_CODE_ID = 12".
                if (costcodeid >0)
                {
                    taskSql.Add(" AND CCM.COST_CODE_ID = " + costcodeid.ToString());

                }
                else
                {
                    taskSql.Add(string.Empty);
                }
                asSQL.Add("COST_CODE_ORDER_TYPE_LINK", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 177, taskSql));
                oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
                // The dictionary key names the result set that GetData returns for this query.
                oDataResponse = oDb.GetData(asSQL);

                // This is reached only when no exception occurred, so ProcessStatus stays
                // untouched on failure.
                moBaton.Messages.ProcessStatus = Convert.ToInt32(Wrench_Shared.CEnumerator.ReturnCode.Valid);
            }
            catch (Exception exc)
            {
                masError = new List<string>();
                masError.Add(exc.Message);
                //Exception, ErrorMessage
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.General, 1, masError));
            }
            finally
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Off);
                oDiag = null;
                masError = null;
                taskSql = null;
            }
            return oDataResponse;
        }

        #endregion

#region GetCostCodeOrderTypeLinkList

        /// <summary>
        /// Scans every request property for ORDER_TYPE_ID, fills template 180 with the IDs it finds
        /// and returns the result of GetData. When no usable ID is found, the literal text NULL is
        /// passed to the template instead.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetCostCodeOrderTypeLinkList(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            #region Variable_Declaration
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDb = null;
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            List<string> masError = null;
            List<string> taskSql = null;
            List<int> intexpType = null;
            Dictionary<string, string> asSQL = null;
            string ordertype = string.Empty;
            #endregion

            try
            {
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.On);
                oDb = new Wrench_Utilities.CDBManager(ref moBaton);

                if (oDataRequest == null)
                {
                    //The parameter oDataRequest is null
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utilities, 2));
                }
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    // All properties are scanned, and each ORDER_TYPE_ID property overwrites
                    // ordertype, so the last usable one wins.
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        if (System.Convert.ToString(oDataRequest.objectProperties[i].PROPERTY) == "ORDER_TYPE_ID")
                        {
                            // A single long value is used as it is, for example 42 gives "42".
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long)
                            {
                                ordertype = oDataRequest.objectProperties[i].PROPERTY_VALUE.ToString();
                            }
                            else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is System.Collections.Generic.List<long> || oDataRequest.objectProperties[i].PROPERTY_VALUE is System.Collections.Generic.List<int>)
                            {
                                // This branch converts each item of PROPERTY_VALUE to int, so
                                // both List<long> and List<int> values are accepted.
                                intexpType = ((System.Collections.IEnumerable)oDataRequest.objectProperties[i].PROPERTY_VALUE).Cast<object>().Select(v => System.Convert.ToInt32(v)).ToList();
                                // An empty list leaves ordertype unchanged, so a previous match or
                                // the NULL fallback applies. For example, [4, 7] gives "4,7". An
                                // element outside the int range makes Convert.ToInt32 throw, and
                                // the catch block reports it.
                                if (intexpType != null && intexpType.Count > 0)
                                {
                                    ordertype = string.Join(",", intexpType.ToArray());
                                }
                            }
                            else
                            {
                                // Values that are neither a long nor a typed list are converted
                                // through ToObject, first to List<long> for the type test and then
                                // to List<int> for the IDs that are joined.
                                if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<System.Collections.Generic.List<long>>() is System.Collections.Generic.List<long>)
                                {
                                    intexpType = oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<System.Collections.Generic.List<int>>();
                                    if (intexpType != null && intexpType.Count > 0)
                                    {
                                        ordertype = string.Join(",", intexpType.ToArray());
                                    }
                                }
                            }
                        }


                    }
                }


                asSQL = new Dictionary<string, string>();
                taskSql = new List<string>();

                // An empty ordertype means no usable ORDER_TYPE_ID was found, so the template
                // receives the literal NULL rather than an empty string.
                if (ordertype.Length > 0)
                {
                    taskSql.Add(ordertype);

                }
                else
                {
                    taskSql.Add("NULL");
                }
                asSQL.Add("COST_CODE_ORDER_TYPE_LINK", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Master, 180, taskSql));

                oDataResponse = new Wrench_DataContract.Utilities.DataResponse();

                oDataResponse = oDb.GetData(asSQL);

                // Set only after GetData returns. On an exception the caller gets whichever
                // DataResponse was last assigned, together with General message 1.
                moBaton.Messages.ProcessStatus = Convert.ToInt32(Wrench_Shared.CEnumerator.ReturnCode.Valid);
            }
            catch (Exception exc)
            {
                masError = new List<string>();
                masError.Add(exc.Message);
                //Exception, ErrorMessage
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.General, 1, masError));
            }
            finally
            {
                // Runs on success and on failure, so diagnostics is always switched off before the
                // response is returned.
                oDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Off);
                oDiag = null;
                oDb = null;
                masError = null;
                taskSql = null;
            }
            return oDataResponse;
        }

        #endregion

        #endregion
    }
}
