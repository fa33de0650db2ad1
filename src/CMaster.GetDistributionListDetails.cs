/*
 * Removes distribution lists and reads them back, both for display and for correspondence. Removal
 * first runs ValidateRemoveDistributionList. That method loads the stored list row, copies its
 * owner type and id onto the request object and checks ownership or project manager access. Only
 * then are the list's group, user and external user rows and the list itself deleted in one
 * ExecuteSQL call, and the operation logged. The readers turn request properties into a where
 * condition and add a clause that hides other users' personal lists unless they are public. They
 * then fetch one or more named queries through CDBManager.GetData, reporting failures through
 * moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Masters;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.ProjectResource;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region "Writers"
        #region "DL"
        /// <summary>
        /// Returns eSuccess only when validation passes and the delete batch reports eSuccess.
        /// Every other path, including exceptions, returns eFail.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode RemoveDistributionList(DistributonList oDistributionList)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode RetVal = Wrench_Shared.CEnumerator.ReturnCode.eFail;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet oDataSet = new DataSet();
            List<string> oErrList = null;
            List<string> oParamList = null;
            List<string> oSQLList = null;
            int iDL_ID = -1;

            string sDLName = string.Empty;
            string sloginName = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eCallEntry);
                if (oDistributionList == null)
                {
                    // A null list is reported here, and ValidateRemoveDistributionList is not
                    // called.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eBizLogicMaster, 2));
                    return RetVal;
                }
                
                if (ValidateRemoveDistributionList(oDistributionList) == Wrench_Shared.CEnumerator.ReturnCode.eFail)
                {
                    return RetVal;
                }
                // Value is read without a check because validation has already required DL_ID to
                // have a value of at least 0.
                iDL_ID = oDistributionList.dlHeader.DL_ID.Value;
                
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "DL_ID", CEnumerator.DBManager.DataTypes.eNumber, iDL_ID.ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                    // The list's DL_DESC is read into sDLName only for the log text written after
                    // a successful delete.
                    oDBManager.GetFieldValue("DISTRIBUTION_LIST", "DL_DESC", ref sDLName, oDataSet);

                    oSQLList = new List<string>();
                    oParamList = new List<string>();
                    // All four delete statements take the list id as their single parameter.
                    oParamList.Add(iDL_ID.ToString());
                    // Group rows, additional user rows and external user rows are deleted, in that
                    // order, before the list row itself.
                    oSQLList.Add(CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDelDistributionListAdditionalGroup, oParamList));
                    oSQLList.Add(CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDelDistributionListAdditionalUsers, oParamList));
                    oSQLList.Add(CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDelDistributionListExternalUsers, oParamList));
                    oSQLList.Add(CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDelDistributionList, oParamList));
                    if (oSQLList.Count > 0 && oDBManager.ExecuteSQL(oSQLList) == CEnumerator.ReturnCode.eSuccess)
                    {
                        RetVal = CEnumerator.ReturnCode.eSuccess;
                        // The log entry is written only when the batch succeeds. A failed
                        // ExecuteSQL leaves RetVal at eFail, and no message is added here.
                        LogOperation(CEnumerator.Masters.Operations.eDLRemove, (int)CEnumerator.Objects.eSystem, iDL_ID, "Distribution List " + sDLName + "has been removed");

                    }
                    
            }
            catch (Exception ex)
            {
                // Errors are reported as message 1 of the master module, carrying the exception
                // text. This method sets no ProcessStatus.
                oErrList = new List<string>();
                oErrList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eBizLogicMaster, 1, oErrList));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eCallExit);
                oDiagnostics = null;
                oDBManager = null;
                oErrList = null;
                oSQLList = null;
                oParamList = null;
                oDataSet = null;
            }
            return RetVal;
        }

        /// <summary>
        /// Returns eSuccess only when every check passes; a failing check returns eFail, and all
        /// but the project access check add a message. On the way it overwrites OBJECT_TYPE and
        /// OBJECT_ID on the caller's header with the stored values.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateRemoveDistributionList(DistributonList oDistributionList)
        {
            Wrench_Shared.CEnumerator.ReturnCode RetVal = Wrench_Shared.CEnumerator.ReturnCode.eFail;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet oDataSet = new DataSet();
            List<string> oErrList = null;
            List<string> oParamList = null;
            List<CMessage> oMessages = new List<CMessage>();
            bool bValidate = true;
            string sSQL = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eCallEntry);
                // Generic input validation comes first. Any messages it collects are copied to
                // moBaton before eFail is returned.
                if (!oTools.ValidateInputData(oDistributionList, ref oMessages))
                {
                    if (oMessages != null && oMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(oMessages);
                    }
                    return RetVal;
                }

                if (oDistributionList == null || oDistributionList.dlHeader == null)
                {
                    bValidate = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eBizLogicMaster, 2));
                    return RetVal;
                }

                // A DL_ID of 0 passes this check; only missing or negative ids are rejected.
                if (!oDistributionList.dlHeader.DL_ID.HasValue || oDistributionList.dlHeader.DL_ID.Value < 0)
                {
                    bValidate = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eBizLogicMaster, 2));
                    return RetVal;
                }
                oParamList = new List<string>();
                // The eDLList query takes a where fragment, so the id is passed as a leading AND
                // clause, for example " AND DL_ID = 15".
                oParamList.Add(" AND DL_ID = " + oDistributionList.dlHeader.DL_ID.ToString());
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDLList, oParamList), false);

                // A list that is not found yields message 412 rather than the generic message 2.
                if (oDataSet == null || oDataSet.Tables.Count == 0 || oDataSet.Tables[0].Rows.Count == 0)
                {
                    bValidate = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eBizLogicMaster, 412, null));
                    return RetVal;
                }
                // The owner type and id come from the stored row, so the checks below use the
                // stored owner rather than what the request carried. A DBNull column becomes an
                // empty string, which makes Convert.ToInt32 throw and ends in the catch.
                oDistributionList.dlHeader.OBJECT_TYPE = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                oDistributionList.dlHeader.OBJECT_ID = Convert.ToInt32(oDataSet.Tables[0].Rows[0]["OBJECT_ID"].ToString());

                // A list owned by an object of type eUser may be removed only by the user whose id
                // it stores.
                if (oDistributionList != null && oDistributionList.dlHeader.OBJECT_TYPE == (int)CEnumerator.Objects.eUser &&
                        (oDistributionList.dlHeader.OBJECT_ID != null && oDistributionList.dlHeader.OBJECT_ID != moBaton.iUserId))
                {
                    bValidate = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eBizLogicMaster, 2));
                    return RetVal;
                }


                // Project lists need manager-level access from CSecurity, checked against the
                // login name, and a login name equal to ADMIN in any case skips the check. Without
                // eManage the method returns eFail without adding a message of its own.
                if (oDistributionList != null && oDistributionList.dlHeader.OBJECT_TYPE == (int)CEnumerator.Objects.ePJPProject && !moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                {
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.ePJPProject, oDistributionList.dlHeader.OBJECT_ID.Value, CEnumerator.Project.Security.eManagerLevel,
                                                  moBaton.msLoginName) != CEnumerator.SecurityAccess.eManage)
                    {
                        bValidate = false;
                        return RetVal;
                    }
                }
                if (bValidate)
                {
                    RetVal = CEnumerator.ReturnCode.eSuccess;
                }
            }
            catch (Exception ex)
            {
                oErrList = new List<string>();
                oErrList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eBizLogicMaster, 1, oErrList));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eCallExit);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oErrList = null;
                oSecurity = null;
                oDataSet = null;
                oMessages = null;
                oParamList = null;
            }
            return RetVal;
        }
        #endregion "DL"

          
        #endregion "Writers"
        #region "Readers"

        #region "DL"
        /// <summary>
        /// Returns up to four named results for the lists matched by the request: the list rows,
        /// external users, groups and users. An empty response comes back when the request gives no
        /// DL_ID, no OBJECT_TYPE and no non-empty filter.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetDistributionListDetails(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = null;
            DataResponse oData = new DataResponse();
            DataSet oDataSet = null;
            List<string> oErrList = null;
            List<string> oParamList = null;
            Dictionary<string, string> oSQL = null;

            int iDLId = -1;
            int iObjectType = -1;
            int iObjectId = -1;
            int iProjectId = -1;
            int iGenoKey = -1;
            int iRestrictCorres = -1;
            string sWhereCondition = string.Empty;
            string sFilter = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eCallEntry);
                oDBManager = new CDBManager(ref moBaton);
                if (oDataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.eBizLogicUtilities, 2));
                }

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        string sPropName = string.Empty;
                        sPropName = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY);
                        // Property names are compared exactly, so unlike the defect category
                        // readers, lower-case names are not recognised. An empty value keeps the
                        // default of -1, and a non-numeric value throws inside Convert.ToInt32.
                        if (sPropName == "DL_ID")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                iDLId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                        else if (sPropName == "OBJECT_TYPE")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                iObjectType = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                        else if (sPropName == "OBJECT_ID")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                iObjectId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                        else if (sPropName == "PROJECT_ID")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                iProjectId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                        else if (sPropName == "GENO_KEY")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                iGenoKey = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                    }
                }

                // With a GENO_KEY, the RESTRICT_CORRES_TO_SAME_ORGIN value of that DP_LEVEL_DOC
                // row is read. Otherwise it stays -1; either way it is passed to the project user
                // query below.
                if (iGenoKey > 0)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.eNumber, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                    oDBManager.GetFieldValue("DP_LEVEL_DOC", "RESTRICT_CORRES_TO_SAME_ORGIN", ref iRestrictCorres, oDataSet);
                }

                if (iDLId > 0)
                {
                    sWhereCondition = " AND DL.DL_ID = " + iDLId;
                }
                // OBJECT_TYPE brings OBJECT_ID with it even when OBJECT_ID was not given, in which
                // case the clause compares against -1.
                if (iObjectType >= 0)
                {
                    sWhereCondition = sWhereCondition + " AND DL.OBJECT_ID = " + iObjectId + " AND DL.OBJECT_TYPE = " + iObjectType;
                }

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilter = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilter.Length > 0)
                    {
                        sFilter = " AND " + sFilter;
                        // The filter is appended after the DL_ID and owner clauses. For example,
                        // DL_ID 7 and a filter "X = 1" give " AND DL.DL_ID = 7 AND X = 1".
                        sWhereCondition = sWhereCondition + " " + sFilter.Trim();
                    }
                }

                // Without any criterion the method stops here, so it does not return every list.
                // ProcessStatus is not set to complete on this path.
                if (sWhereCondition.Length <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eBizLogicMaster, 2));
                    return oData;
                }
                // Appended to every condition: a list owned by a user appears only to that user
                // unless its category is public. Lists with other owner types are not restricted
                // by this clause.
                sWhereCondition = sWhereCondition + " AND (DL.OBJECT_TYPE <> " + (int)CEnumerator.Objects.eUser +
                    " OR DL.OBJECT_ID = " + moBaton.iUserId + " OR DL.DL_CATEGORY = " + (int)DistributionListCategory.ePublic + ")";
                if (sWhereCondition.Length > 0)
                {
                    oSQL = new Dictionary<string, string>();
                    oParamList = new List<string>();
                    oParamList.Add(sWhereCondition);
                    // The first three queries share one parameter, the full where condition.
                    // DL_DETAILS is unordered, while the external user and group lists are ordered
                    // by SL_NO.
                    oSQL.Add("DL_DETAILS", CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDLList, oParamList));

                    oSQL.Add("DL_USER_EXTERNAL", CSQLManager.MakeOrder(CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDLExterUserList, oParamList), "SL_NO"));

                    oSQL.Add("DL_USER_GROUPS", CSQLManager.MakeOrder(CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDLGroupsList, oParamList), "SL_NO"));

                    // With a project id or GENO_KEY, the user list comes from the project query.
                    // Its four positional parameters are, in order, the where condition, the
                    // project id, the restriction value and the current user id.
                    if (iProjectId > 0 || iGenoKey > 0)
                    {
                        oParamList = new List<string>();
                        oParamList.Add(sWhereCondition);
                        oParamList.Add(iProjectId.ToString());
                        oParamList.Add(iRestrictCorres.ToString());
                        oParamList.Add(moBaton.iUserId.ToString());
                        oSQL.Add("DL_USER", CSQLManager.MakeOrder(CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDLUsergListByProject, oParamList), "SL_NO"));
                    }
                    else
                    {
                        oSQL.Add("DL_USER", CSQLManager.MakeOrder(CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDLUsersList, oParamList), "SL_NO"));
                    }
                    oData = new DataResponse();
                    // All queries run in one GetData call on the dictionary, each under its key.
                    oData = oDBManager.GetData(oSQL);
                }

                // Complete status is set only after the queries have run. An exception skips it
                // and leaves only the error message.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.Status.eComplete;
            }
            catch (Exception ex)
            {
                oErrList = new List<string>();
                oErrList.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(Modules.eBizLogicMaster, 1, oErrList));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eCallExit);
                oDiagnostics = null;
                oDBManager = null;
                oUtility = null;
                oErrList = null;
                oParamList = null;
            }
            return oData;
        }

        /// <summary>
        /// Lists the distribution lists for an owner and category under the name DISTRIBUTION_LIST,
        /// with the highest DL_ID first.
        /// </summary>
        public DataResponse GetDistributionList(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = null;
            DataResponse oData = new DataResponse();
            List<string> oErrList = null;
            List<string> oParamList = null;
            Dictionary<string, string> oSQL = null;


            int iObjectType = -1;
            int iObjectId = -1;
            int iDLCategory = 0;
            string sWhereCondition = string.Empty;
            string sFilter = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eCallEntry);
                oDBManager = new CDBManager(ref moBaton);
                if (oDataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.eBizLogicUtilities, 2));
                }

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        string sPropName = string.Empty;
                        sPropName = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY);
                        if (sPropName == "OBJECT_TYPE")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                iObjectType = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                        else if (sPropName == "OBJECT_ID")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                iObjectId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                        else if (sPropName == "DL_CATEGORY")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                iDLCategory = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                    }
                }

                // The category, 0 when not given, must be a member of DistributionListCategory.
                // Otherwise a message is added and an empty response is returned.
                if (!Enum.IsDefined(typeof(DistributionListCategory), iDLCategory))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.eBizLogicMaster, 2));
                    return oData;
                }

                // A request for user-owned lists without an OBJECT_ID falls back to the current
                // user, so a caller can ask for its own lists by type alone.
                if(iObjectId < 1 && iObjectType == (int)CEnumerator.Objects.eUser)
                {
                    iObjectId = moBaton.iUserId;
                }

                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilter = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilter.Length > 0)
                    {
                        sFilter = " AND " + sFilter;
                        // Here the filter, when present, starts the condition, and the owner and
                        // category clauses follow it.
                        sWhereCondition = sFilter.Trim();
                    }
                }
                if (iObjectType >= 0)
                {
                    sWhereCondition = sWhereCondition + " AND " +
                        " DL.OBJECT_TYPE = " + iObjectType +
                        " AND DL.OBJECT_ID = " + iObjectId;
                }
                // Example: OBJECT_TYPE 3, OBJECT_ID 9 and category 1 with no filter give " AND
                // DL.OBJECT_TYPE = 3 AND DL.OBJECT_ID = 9 AND  DL.DL_CATEGORY = 1", and the
                // visibility clause below follows.
                if(iDLCategory != -1)
                {
                    sWhereCondition = sWhereCondition + " AND " +
                       " DL.DL_CATEGORY = " + iDLCategory;
                }
                sWhereCondition = sWhereCondition + " AND (DL.OBJECT_TYPE <> " + (int)CEnumerator.Objects.eUser +
                    " OR DL.OBJECT_ID = " + moBaton.iUserId + " OR DL.DL_CATEGORY = " + (int)DistributionListCategory.ePublic + ")";
                oSQL = new Dictionary<string, string>();
                oParamList = new List<string>();
                oParamList.Add(sWhereCondition);
                // Rows are ordered by DL_ID descending.
                oSQL.Add("DISTRIBUTION_LIST", CSQLManager.MakeOrder(CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDLList, oParamList), "DL_ID", CEnumerator.DBManager.OrderBy.eDESC));

                oData = new DataResponse();
                oData = oDBManager.GetData(oSQL);

                moBaton.Messages.ProcessStatus = (int)CEnumerator.Status.eComplete;
            }
            catch (Exception ex)
            {
                oErrList = new List<string>();
                oErrList.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(Modules.eBizLogicMaster, 1, oErrList));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eCallExit);
                oDiagnostics = null;
                oDBManager = null;
                oErrList = null;
                oParamList = null;
            }
            return oData;
        }
        /// <summary>
        /// Returns the lists offered when writing correspondence for a project, as one
        /// DISTRIBUTION_LIST result. DL_CATEGORY 0 selects the wider query built from the user's
        /// own lists, public lists and the project's lists; the public category selects the
        /// project-only query.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetDistributionListForCorrespondance(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataResponse oData = new DataResponse();
            DataSet oDataSet = null;
            List<string> oErrList = null;
            List<string> oParamList = null;
            Dictionary<string, string> oSQL = null;

            int iProjectId = -1;
            int iRestictMailforCO = -1;
            int iRestictPubDL = -1;
            int iAcces = 0;
            string sWhereCondition = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eCallEntry);
                oDBManager = new CDBManager(ref moBaton);
                if (oDataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.eBizLogicUtilities, 2));
                }

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        string sPropName = string.Empty;
                        sPropName = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY);
                        if (sPropName == "PROJECT_ID")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                iProjectId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                        else if(sPropName == "FILTER_PROJECT_RESOURCE")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                iRestictMailforCO = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                        else if (sPropName == "DL_CATEGORY")
                        {
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                iAcces = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                        }
                    }
                }

                

                // Category 0, the default, uses the query that combines the user's own lists,
                // public lists when the user may use them, and the project's lists.
                if (iAcces == 0)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet,
                        JobColumn.LOGIN_NAME.ToString(),
                        CEnumerator.DBManager.DataTypes.eVarchar,
                        moBaton.msLoginName,
                        CEnumerator.DBManager.DBOperators.eEqualsTo);
                    // The user's CAN_USE_PUBLIC_DISTRIBUTION_LIST setting is read by login name.
                    // If no value is found it stays -1, which is treated like any other value that
                    // is not 1.
                    oDBManager.GetFieldValue(UserTable.USER_PERSONAL_SETTINGS.ToString(), DistributionListColumn.CAN_USE_PUBLIC_DISTRIBUTION_LIST.ToString(), ref iRestictPubDL, oDataSet);

                    oSQL = new Dictionary<string, string>();
                    oParamList = new List<string>();
                    oParamList.Add(((int)CEnumerator.Objects.eUser).ToString());
                    oParamList.Add(moBaton.iUserId.ToString());
                    // Only a setting of exactly 1 passes the public category. Otherwise -1 goes in
                    // its place.
                    if (iRestictPubDL == 1)
                    {
                        oParamList.Add(((int)DistributionListCategory.ePublic).ToString());
                    }
                    else
                    {
                        oParamList.Add("-1");
                    }
                    // The six positional parameters must stay in this order: user object type,
                    // user id, public category or -1, project object type, project id, category.
                    oParamList.Add(((int)CEnumerator.Objects.ePJPProject).ToString());
                    oParamList.Add(iProjectId.ToString());
                    oParamList.Add(iAcces.ToString());
                    oSQL.Add("DISTRIBUTION_LIST", CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDLListForCorrespondance, oParamList));
                }
                else if (iAcces == (int)DistributionListCategory.ePublic)
                {
                    oSQL = new Dictionary<string, string>();
                    oParamList = new List<string>();

                    // The public category uses the project-only query, which needs just the
                    // project object type, the project id and the category, in that order.
                    oParamList.Add(((int)CEnumerator.Objects.ePJPProject).ToString());
                    oParamList.Add(iProjectId.ToString());
                    oParamList.Add(iAcces.ToString());
                    oSQL.Add("DISTRIBUTION_LIST", CSQLManager.GetSQL(Modules.eBizLogicMaster, SQLNumber.eDLListForCorrespondanceForProject, oParamList));
                }

                oData = new DataResponse();
                oData = oDBManager.GetData(oSQL);

                // Complete status is set only when the query call returns without an exception.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.Status.eComplete;
            }
            catch (Exception ex)
            {
                oErrList = new List<string>();
                oErrList.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(Modules.eBizLogicMaster, 1, oErrList));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eCallExit);
                oDiagnostics = null;
                oDBManager = null;
                oErrList = null;
                oParamList = null;
            }
            return oData;
        }
        #endregion "DL"

        #endregion "Readers"
    }

}
