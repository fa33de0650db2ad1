/*
 * Validates, removes and reads RFI type master records for the partial CMaster class. Each method
 * reports problems through the shared moBaton message list and returns a CEnumerator.ReturnCode.
 * RemoveRFIType first calls ValidateRemoveRFIType, which refuses the removal when orders still
 * reference the type. It then runs stored SQL 2145 and ManageMasterOperation inside one database
 * transaction, committing only when both succeed. ValidateUpdateRFIType checks an update against
 * stored data: a category change is refused while RFI headers use the type, and user group links
 * with operation ID 0 must name an existing group that is not already linked. GetRFITypeList and
 * GetRFITypeDetails build an optional WHERE suffix from the request and fill the response from
 * stored SQL 300 (and 301). Every method brackets its work with WEB_METHOD and METHOD_END
 * diagnosis calls and turns any exception into message 1 carrying the exception text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

using Wrench_Shared;
using Wrench_MessageBank;

using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using System.Security.Cryptography;


namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns SUCCESS only when every check passes. A failing check adds its message and
        /// clears bValidationFlag, but the later checks still run, so the caller receives all
        /// failures at once. Only a missing ID and a failed ValidateInputData return early.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateRFIType(RFITypes oRFITypes)
        {
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.GENERAL_ERROR;
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools tools = new CTools(ref moBaton);
            CSecurity loSecurity = new CSecurity(ref moBaton);

            DataSet loDataSet = new DataSet();
            List<string> arrParam = null;
            List<CMessage> objValdationMsgList = new List<CMessage>();
            bool bValidationFlag = true;
            // Starts at -1. GetFieldValue fills it with the RFI_CATEGORY currently stored for the
            // type, which is then compared with the requested category.
            int nRFICategory = -1;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WEB_METHOD);

                
                // Every later query keys on RFI_TYPE_ID, so an update without it is rejected at
                // once with message 2.
                if (oRFITypes == null || oRFITypes.rfiTypeDetails == null || oRFITypes.rfiTypeDetails.RFI_TYPE_ID == null)
                {
                    bValidationFlag = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);
                    return lnRetVal;
                }

                // ValidateInputData collects its own messages in objValdationMsgList. They are
                // copied to moBaton only when there is at least one, and the method returns
                // GENERAL_ERROR either way.
                if (!(tools.ValidateInputData<RFITypes>(oRFITypes, ref objValdationMsgList)))
                {
                    if (objValdationMsgList != null && objValdationMsgList.Count > 0)
                        moBaton.Messages.AddRange(objValdationMsgList);
                    return lnRetVal;
                }

                loDataSet = new DataSet();
                CSQLManager.MakeParm(ref loDataSet, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oRFITypes.rfiTypeDetails.RFI_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // A failed read adds message 2 and clears the flag, but validation continues so
                // the remaining checks can still report.
                if (oDBManager.GetFieldValue<int>("RFI_TYPE_MASTER", "RFI_CATEGORY", ref nRFICategory, loDataSet) != CEnumerator.ReturnCode.SUCCESS)
                {
                    bValidationFlag = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);
                }

                // A null requested category means no change and skips this check. Example: stored
                // category 2, requested 3 — RFI_HDR is counted for the type, and even one row
                // refuses the change with message 463. Requested 2 passes without a query.
                if (oRFITypes.rfiTypeDetails.RFI_CATEGORY != null && oRFITypes.rfiTypeDetails.RFI_CATEGORY != nRFICategory)
                {
                    loDataSet = new DataSet();
                    CSQLManager.MakeParm(ref loDataSet, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oRFITypes.rfiTypeDetails.RFI_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    if (oDBManager.GetRowCount("RFI_HDR", "RFI_ID", loDataSet) > 0)
                    {
                        bValidationFlag = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 463, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);
                    }
                }

                // validate the User Groups if this User group operation ID IS '0'
                if (oRFITypes.rfiTypeUserGroupLinks !=null && oRFITypes.rfiTypeUserGroupLinks.Count > 0)
                {
                    for (int i = 0; i < oRFITypes.rfiTypeUserGroupLinks.Count; i++)
                    {
                        // Only links with OPERATION_ID 0 are checked here. Links with any other
                        // operation ID pass without a query.
                        if (oRFITypes.rfiTypeUserGroupLinks[i].OPERATION_ID == 0)
                        {
                            loDataSet = new DataSet();
                            // The group code must exist in USER_GROUP_MSTR. A count below 1 means
                            // the group is unknown.
                            CSQLManager.MakeParm(ref loDataSet, "GROUP_CODE", CEnumerator.DBManager.DataTypes.NUMBER, oRFITypes.rfiTypeUserGroupLinks[i].USER_GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oDBManager.GetRowCount("USER_GROUP_MSTR", "GROUP_DESC", loDataSet) < 1)
                            {
                                bValidationFlag = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 63, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);
                            }

                            loDataSet = new DataSet();
                            // This second parameter set pairs the type with the group, so the
                            // count finds an existing link. Both checks report the same message
                            // 63, so one link can add it twice.
                            CSQLManager.MakeParm(ref loDataSet, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oRFITypes.rfiTypeDetails.RFI_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref loDataSet, "USER_GROUP_CODE", CEnumerator.DBManager.DataTypes.NUMBER, oRFITypes.rfiTypeUserGroupLinks[i].USER_GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (oDBManager.GetRowCount("RFI_TYPE_USER_GROUPS", "USER_GROUP_CODE", loDataSet) > 0) // if record it exist, then only update..can't add same user group again
                            {
                                bValidationFlag = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 63, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);
                            }
                        }
                    }                    
                }

                // lnRetVal keeps GENERAL_ERROR unless no check above cleared the flag.
                if (bValidationFlag)
                {
                    lnRetVal = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a database call, is reported as message 1 with
                // its text. The method then returns GENERAL_ERROR, because lnRetVal is set to
                // SUCCESS only at the end of the try block.
                arrParam = new List<string>();
                arrParam.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, arrParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);

            }
            finally
            {
                // This also runs on the early returns, so each WEB_METHOD diagnosis call is paired
                // with a METHOD_END.
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                diagnostics = null;
                oDBManager = null;
                tools = null;
                arrParam = null;
                objValdationMsgList = null;
                loDataSet = null;
            }
            return lnRetVal;
        }

        /// <summary>
        /// This method is to Remove(Soft deletion - change status as Remove(DELETE_FLAG)) the RFIType
        /// </summary>
        /// <param name="oRFITypes">RFIType is an input details</param>
        public CEnumerator.ReturnCode RemoveRFIType(RFITypes oRFITypes)
        {

            // lnResult holds the BEGIN result and doubles as the rollback flag read in finally: it
            // stays SUCCESS while a transaction is open and not yet handed to COMMIT.
            CEnumerator.ReturnCode lnResult = default(CEnumerator.ReturnCode);
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.GENERAL_ERROR;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility loC = new CUtility(ref moBaton);
            CTools tools = new CTools(ref moBaton);

            DataSet loDataSet = null;
            List<string> arrParam = null;
            List<string> arrSQL = null;
            List<string> arrSQLKey = null;
            int lnRFITypeID = -1;
            string lcSQL = string.Empty;
            string lcWhere = string.Empty;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WEB_METHOD);
                // Only GENERAL_ERROR from validation stops the removal. The messages explaining
                // why are already in moBaton.Messages.
                if (ValidateRemoveRFIType(oRFITypes) == CEnumerator.ReturnCode.GENERAL_ERROR)
                {
                    return lnRetVal;
                }
                // Requires a non-null RFI_TYPE_ID. .Value on a null one throws
                // InvalidOperationException, which the catch reports as message 1.
                lnRFITypeID = oRFITypes.rfiTypeDetails.RFI_TYPE_ID.Value;
                // INPUT_MAIN holds one row with PROCESS_ID 1 and the type ID. It is the input
                // ManageMasterOperation receives by reference.
                loDataSet = new DataSet();
                loDataSet.Tables.Add("INPUT_MAIN");
                loDataSet.Tables[0].Columns.Add("PROCESS_ID", typeof(int));
                loDataSet.Tables[0].Columns.Add("RFI_TYPE_ID", typeof(int));
                loDataSet.Tables[0].Rows.Add();
                loDataSet.Tables[0].Rows[0]["PROCESS_ID"] = 1;
                loDataSet.Tables[0].Rows[0]["RFI_TYPE_ID"] = lnRFITypeID;

                // If BEGIN fails, the method returns before any SQL runs. Since lnResult is then
                // GENERAL_ERROR, the finally block does not roll back.
                lnResult = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);
                if (lnResult == CEnumerator.ReturnCode.GENERAL_ERROR)
                {
                    return CEnumerator.ReturnCode.GENERAL_ERROR;
                }

                arrSQL = new List<string>();
                arrSQLKey = new List<string>();
                arrSQLKey.Add(lnRFITypeID.ToString());
                // Statement 2145 of the MASTER module is built with the type ID as its only key;
                // for example, ID 7 gives the key list ["7"].
                arrSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 2145, arrSQLKey));
                if (arrSQL.Count > 0)
                {
                    lnRetVal = oDBManager.ExecuteSQL(arrSQL);
                }

                // If ExecuteSQL fails, this block is skipped, lnRetVal keeps the failure code and
                // the finally block rolls back.
                if (lnRetVal == CEnumerator.ReturnCode.SUCCESS)
                {
                    // Runs operation code 120 with the INPUT_MAIN dataset. A non-SUCCESS result
                    // returns at once, and the open transaction is rolled back in finally because
                    // lnResult is still SUCCESS.
                    lnRetVal = ManageMasterOperation(CEnumerator.Masters.Operations.RFI_TYPE_ID, 120, ref loDataSet);
                    if (lnRetVal != CEnumerator.ReturnCode.SUCCESS)
                    {
                        return lnRetVal;
                    }


                    if ((lnRetVal == CEnumerator.ReturnCode.SUCCESS) && (lnResult == CEnumerator.ReturnCode.SUCCESS))
                    {
                        // Cleared before committing so the finally block does not also roll back.
                        // This holds even when the commit fails; that failure is only logged and
                        // returned as GENERAL_ERROR.
                        lnResult = CEnumerator.ReturnCode.GENERAL_ERROR;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            tools.TransactionErrorLogger("Method Name : RemoveRFIType" + "\t" + " Transaction Commit Failed", null);
                            lnRetVal = CEnumerator.ReturnCode.GENERAL_ERROR;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                arrParam = new List<string>();
                arrParam.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, arrParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);
            }

            finally
            {
                // Rolls back when a transaction was opened but never reached COMMIT: an early
                // return after BEGIN, a failed ExecuteSQL or ManageMasterOperation, or an
                // exception.
                if (lnResult == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        tools.TransactionErrorLogger("Method Name : RemoveRFIType" + "\t" + " Transaction Rollback Failed", null);
                    }
                }

                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                diagnostics = null;

                oDBManager = null;
                tools = null;
                arrParam = null;
                arrSQL = null;
                arrSQLKey = null;
                loDataSet = null;
            }

            return lnRetVal;
        }

        /// <summary>
        /// This method is to validate RFIType SoftDelete
        /// </summary>
        /// <returns>Returns -1 or 1</returns>
        private CEnumerator.ReturnCode ValidateRemoveRFIType(RFITypes oRFITypes)
        {
            // Returns SUCCESS only when input validation passes and no ORDER_RFI_TYPES row
            // references the type. RemoveRFIType treats GENERAL_ERROR from here as a refusal.
            CEnumerator.ReturnCode lnRetVal = CEnumerator.ReturnCode.GENERAL_ERROR;
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            CDBManager dataManager = new CDBManager(ref moBaton);
            CTools tools = new CTools(ref moBaton);
            CSecurity loSecurity = new CSecurity(ref moBaton);

            DataSet loDataSet = new DataSet();
            List<string> arrParam = null;
            List<CMessage> objValdationMsgList = new List<CMessage>();
            bool bValidationFlag = true;
            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WEB_METHOD);
                // Messages from ValidateInputData are moved to moBaton.Messages only if any were
                // produced. The method returns GENERAL_ERROR either way.
                if (!(tools.ValidateInputData<RFITypes>(oRFITypes, ref objValdationMsgList)))
                {
                    if (objValdationMsgList != null && objValdationMsgList.Count > 0)
                        moBaton.Messages.AddRange(objValdationMsgList);
                    return lnRetVal;
                }


                if (oRFITypes == null)
                {
                    bValidationFlag = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);
                    return lnRetVal;
                }

                loDataSet = new DataSet();
                CSQLManager.MakeParm(ref loDataSet, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oRFITypes.rfiTypeDetails.RFI_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // Any order row linked to this type blocks removal with message 477, so a type
                // still used by orders cannot be removed.
                if (dataManager.GetRowCount("ORDER_RFI_TYPES", "ORDER_ID", loDataSet) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 477, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);
                    bValidationFlag = false;
                }

                if (bValidationFlag)
                {
                    lnRetVal = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception e)
            {
                // Exceptions become message 1 with their text, and lnRetVal stays GENERAL_ERROR.
                arrParam = new List<string>();
                arrParam.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, arrParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);

            }
            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                diagnostics = null;
                dataManager = null;
                tools = null;
                arrParam = null;
                objValdationMsgList = null;
                loDataSet = null;
            }
            return lnRetVal;
        }
        /// <summary>
        /// Fills oResponse.DataList from stored SQL 300 under the key RFITypeList. Both the request
        /// and the response must be non-null; otherwise the resulting exception is caught, message
        /// 1 is added and GENERAL_ERROR is returned.
        /// </summary>
        public CEnumerator.ReturnCode GetRFITypeList(DataRequest oDataRequest, ref DataResponse oResponse)
        {
            CEnumerator.ReturnCode lnResult = CEnumerator.ReturnCode.GENERAL_ERROR;
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools tools = new CTools(ref moBaton);

            List<string> arrParam = null;
            List<string> arrSQLKey = null;
            Dictionary<string, string> arrSQL = null;
            string lcWhere = string.Empty;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WEB_METHOD);
                oDBManager = new CDBManager(ref moBaton);

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        switch (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY))
                        {
                        }
                    }
                }
                // MakeFilterCondition turns the request's filter criteria into a condition string.
                // A non-empty result is trimmed and prefixed with " AND "; for example, " X = 1 "
                // becomes " AND X = 1". With no criteria the suffix stays empty.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    lcWhere = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (lcWhere.Length > 0)
                    {
                        lcWhere = " AND " + lcWhere.Trim();
                    }
                }

                arrSQL = new Dictionary<string, string>();
                arrSQLKey = new List<string>();
                // Keys are positional: first the WHERE suffix, then the language-specific column
                // name returned for OBJECT_TYPE_DESC.
                arrSQLKey.Add(lcWhere);
                arrSQLKey.Add(tools.GetLanguageSpecificField("OBJECT_TYPE_DESC"));
                arrSQL.Add("RFITypeList", CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 300, arrSQLKey));
                // The response receives only the DataList of the GetData result, and lnResult
                // becomes SUCCESS only after this assignment.
                oResponse.DataList = oDBManager.GetData(arrSQL).DataList;
                lnResult = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception e)
            {
                arrParam = new List<string>();
                arrParam.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, arrParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);
            }
            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                diagnostics = null;
                oDBManager = null;
                oUtility = null;
                arrParam = null;
            }
            return lnResult;
        }


        /// <summary>
        /// Works like GetRFITypeList, but also reads an RFI_TYPE_ID object property. It returns two
        /// keyed result sets: RFI_TYPE_MASTER from SQL 300 and RFI_TYPE_USER_GROUPS from SQL 301.
        /// </summary>
        public CEnumerator.ReturnCode GetRFITypeDetails(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            CEnumerator.ReturnCode lnResult = CEnumerator.ReturnCode.GENERAL_ERROR;
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            CDBManager dataManager = new CDBManager(ref moBaton);
            CSecurity loSecurity = new CSecurity(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools tools = new CTools(ref moBaton);

            List<string> arrParam = null;
            List<string> arrSQLKey = null;
            Dictionary<string, string> arrSQL = null;
            string lcWhere = string.Empty;
            int nRFITypeID = -1;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WEB_METHOD);
                dataManager = new CDBManager(ref moBaton);

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        switch (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY))
                        {
                            case "RFI_TYPE_ID":
                                // Convert.ToInt32 throws on a non-numeric value, which the catch
                                // reports as message 1. If the property appears more than once,
                                // the last value wins.
                                nRFITypeID = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                                break;
                        }

                    }
                }
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    lcWhere = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (lcWhere.Length > 0)
                    {
                        lcWhere = " AND " + lcWhere.Trim();
                    }
                }
                // Zero or negative IDs add no ID filter. Example: ID 5 with no filter criteria
                // gives " AND RTM.RFI_TYPE_ID = 5"; with criteria, the ID condition is appended
                // after them.
                if (nRFITypeID > 0)
                {
                    lcWhere = lcWhere + " AND RTM.RFI_TYPE_ID = " + nRFITypeID;
                }
                arrSQL = new Dictionary<string, string>();
                arrSQLKey = new List<string>();
                // The same key list feeds both statements, so the master rows and the user group
                // rows share the same suffix and language field.
                arrSQLKey.Add(lcWhere);
                arrSQLKey.Add(tools.GetLanguageSpecificField("OBJECT_TYPE_DESC"));
                arrSQL.Add("RFI_TYPE_MASTER", CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 300, arrSQLKey));
                arrSQL.Add("RFI_TYPE_USER_GROUPS", CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 301, arrSQLKey));
                oDataResponse.DataList = dataManager.GetData(arrSQL).DataList;

                // ProcessStatus is set to 1 only on the success path; an exception skips it.
                moBaton.Messages.ProcessStatus = 1;
                lnResult = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception e)
            {
                arrParam = new List<string>();
                arrParam.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, arrParam),"", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.GENERAL_ERROR, null);
            }
            finally
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_END);
                diagnostics = null;
                dataManager = null;
                oUtility = null;
                arrParam = null;
            }
            return lnResult;
        }
    }
}
