using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
        public Wrench_Shared.CEnumerator.ReturnCode GetCustomPFCount(ref System.Data.DataSet oDsCount, bool bAllowDirtyReads = false, int[] iFolderIds = null)
        {
            var oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.WRENCH_ERROR;
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> asParameters = null;
            List<string> asFilter = null;
            List<string> asUnreadFilter = null;
            List<string> asParams = null;
            List<string> asWorkspaceParams = null;
            List<string> asErrList = null;
            List<string> asTaskParams = null;
            List<string> asParamsTemp = null;
            List<string> asHistoryParams = null;
            List<string> asParamsCopy = null;
            List<string> asSecParams = null;

            string sSql = string.Empty;
            string sTables = string.Empty;
            string sRuleInternal = string.Empty;
            string sFilter = string.Empty;
            string sLiveCriteria = string.Empty;
            string sCountDescription = string.Empty;
            string sFields = string.Empty;
            System.Data.DataSet oDs = null;
            int iCustumCriteriaId = -1;
            int iSysCriteriaId = -1;
            int iFolderId = -1;
            int iViewMode = -1;
            int iShowProjIndependentDocs = -1;
            int iEnableProjSecurity = -1;
            int iObjectType = -1;
            int iRestrictOrigin = -1;
            int iOriginId = -1;
            string sOriginTag = string.Empty;
            string sSecOrigins = string.Empty;
            string sOriginQuery = string.Empty;
            int iObjectSubtype = -1;

            var oUtilities = new CUtility(ref moBaton);
            var oTools = new Wrench_Utilities.CTools(ref moBaton);

            string sSecStartTag = "_#WRENCH_TAG_START#_";
            //Local PF Criteria
            string sLiveCriteria_ItemReadWrite = sSecStartTag + CEnumerator.PersonalFolder.LiveCriteria.SEC_QRY_ITEM_READ_WRITE.ToString() + "_#WRENCH_TAG_END#_";
            string sLiveCriteria_ItemDeleted = sSecStartTag + CEnumerator.PersonalFolder.LiveCriteria.SEC_QRY_ITEM_DELETED_BY.ToString() + "_#WRENCH_TAG_END#_";

            string sLocalDate = oTools.GetDate(CEnumerator.TimeAccuracy.DateTimeOnly);

            string sUnionSql = string.Empty;
            string sUnionAll = "UNION ALL \r\n                                                    ";
            int iCustomCharCount = 0;
            string sHistorySql = string.Empty;
            string sHistoryFilter = string.Empty;
            string sWbsLevelSql = string.Empty;
            int iWbsDisplayStyle = 0;
            string sDeletedFilter = string.Empty;
            int iRestrictDocsToUsers = 0;
            string sCustomQuery_1 = string.Empty;
            string sCustomQuery = string.Empty;
            string sTransmittalQuery = string.Empty;
            string sSecFilter = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                if (iFolderIds == null)
                {
                    eRetCode = CEnumerator.ReturnCode.NO_DATA;
                    return eRetCode;
                }

                bAllowDirtyReads = true;

                if (iFolderIds != null)
                {
                    asParameters = new List<string>();
                    asParameters.Add(string.Join(",", iFolderIds));
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.CUSTOM_PF_ID_NAMES_FROM_CUSTUM_PERSONAL_FOLDERS_BY_IDS, asParameters);

                    oDs = new System.Data.DataSet();
                    oDs = oDBManager.GetData(sSql);

                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0 && int.Parse(oDs.Tables[0].Rows[0]["IS_VALID"].ToString()) == 0 && (iFolderIds != null && iFolderIds.Count() > 20))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Utilities_Message.ERR_VARCHAR_TO_INT_CONVERSION), string.Empty, -1, -1, string.Empty);
                        return eRetCode;
                    }
                }

                asParameters = new List<string>();
                asParameters.Add(0.ToString());
                sSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CONFIG, (int)CEnumerator.Module_Config.LIVE_CRITERIA_CHARID_LIST_FOR_REMOVE_COLUMNS, asParameters);

                oDs = new System.Data.DataSet();
                oDs = oDBManager.GetData(sSql);

                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    sTables = oDs.Tables[0].Rows[0]["CHAR_LIST"].ToString();
                    if (sTables.Length > 0)
                        sTables = "," + sTables;
                }

                sSql = string.Empty;

                asParameters = new List<string>();
                asParameters.Add(moBaton.msLoginName);
                sSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.INFO, (int)CEnumerator.Module_Info.PROJECT_SECURITY_WITH_INDEPENDENT_DOCUMENTS_CHECKING_DETAILS, asParameters);

                oDs = new System.Data.DataSet();
                oDs = oDBManager.GetData(sSql);

                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDs.Tables[0].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iEnableProjSecurity);
                    int.TryParse(oDs.Tables[0].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowProjIndependentDocs);
                }

                //PF MSTR CUSTOM CRITERIA
                asParameters = new List<string>();
                if (iFolderIds != null && iFolderIds.Length > 0)
                    asParameters.Add(" AND FOLDER_ID IN (" + string.Join(",", iFolderIds) + ")");
                else
                    asParameters.Add("");
                oDsCount = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.GET_ALL_CUSTOM_PF_COUNT_NEW_BY_IDS, asParameters));

                if (oDsCount == null || oDsCount.Tables.Count <= 0)
                    return eRetCode;

                if (!oDsCount.Tables[0].Columns.Contains("ROW_COUNT"))
                    oDsCount.Tables[0].Columns.Add("ROW_COUNT");
                if (!oDsCount.Tables[0].Columns.Contains("ROW_COUNT_1"))
                    oDsCount.Tables[0].Columns.Add("ROW_COUNT_1");
                if (!oDsCount.Tables[0].Columns.Contains("ROW_COUNT_1_REMARKS"))
                    oDsCount.Tables[0].Columns.Add("ROW_COUNT_1_REMARKS");

                for (int i = 0; i < (oDsCount.Tables[0].Rows.Count); i++)
                {
                    int.TryParse(oDsCount.Tables[0].Rows[i]["FOLDER_ID"].ToString(), out iFolderId);
                    int.TryParse(oDsCount.Tables[0].Rows[i]["SYS_CRITERIA_ID"].ToString(), out iSysCriteriaId);
                    int.TryParse(oDsCount.Tables[0].Rows[i]["CUST_CRITERIA_ID"].ToString(), out iCustumCriteriaId);
                    int.TryParse(oDsCount.Tables[0].Rows[i]["OBJECT_TYPE"].ToString(), out iObjectType);
                    int.TryParse(oDsCount.Tables[0].Rows[i]["VIEW_MODE"].ToString(), out iViewMode);
                    int.TryParse(oDsCount.Tables[0].Rows[i]["OBJECT_SUB_TYPE"].ToString(), out iObjectSubtype);
                    sRuleInternal = oDsCount.Tables[0].Rows[i]["RULE_INTERNAL"].ToString();
                    sRuleInternal = sRuleInternal.Replace("'", "*_NCS_SINGLE_QUOTES_*");

                    if (sRuleInternal.Length > 0)
                        sRuleInternal = "(" + sRuleInternal + ")";

                    if (iSysCriteriaId == 0)
                        iSysCriteriaId = -1;

                    if (iCustumCriteriaId > 0)
                    {
                        sRuleInternal = oDsCount.Tables[0].Rows[i]["CUST_CRITERIA_INTERNAL"].ToString();
                        sRuleInternal = sRuleInternal.Replace("'", "*_NCS_SINGLE_QUOTES_*");

                        if (sRuleInternal.Length > 0)
                            sRuleInternal = "(" + sRuleInternal + ")";
                    }

                    asFilter = new List<string>();
                    asUnreadFilter = new List<string>();

                    if (iObjectType == 0)
                    {
                        #region DOCUMENTS
                        //Restricted user list for the documents, based on the config setting
                        if (oDBManager.GetFieldValue("SYS_CONFIG", "RESTRICT_DOC_VISIBLITY_TO_USER", ref iRestrictDocsToUsers) != CEnumerator.ReturnCode.SUCCESSFULL)
                        { iRestrictDocsToUsers = 0; }

                        if (iRestrictDocsToUsers == 1)
                        {
                            if (iEnableProjSecurity == 1)
                            {
                                asParamsTemp = new List<string>();
                                asParamsTemp.Add("DOC_INFO.ORDER_ID");
                                asParamsTemp.Add(moBaton.msLoginName);
                                sCustomQuery_1 = CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.GET_PROJ_SEC_RESTRICTED_DOC_LIST, asParamsTemp);
                                sCustomQuery_1 = sCustomQuery_1.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            }

                            asParamsTemp = new List<string>();
                            asParamsTemp.Add(moBaton.msLoginName);
                            asParamsTemp.Add(sCustomQuery_1);
                            sCustomQuery = CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.GET_RESTRICTED_DOC_LIST, asParamsTemp);
                            sCustomQuery = sCustomQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        }

                        asParams = new List<string>();
                        sFilter = "1=0";
                        asParams.Add(sTables);
                        asParams.Add(iFolderId.ToString());

                        if (sRuleInternal.Length == 0 && iSysCriteriaId == -1)
                            sRuleInternal = sFilter;
                        else if (sRuleInternal.Length == 0 && iSysCriteriaId != -1)
                            sRuleInternal = "1=1";

                        if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST)
                        {
                            asParams.Add(sRuleInternal);
                            asParams.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS)
                        {
                            asParams.Add(sRuleInternal);
                            asParams.Add((-1).ToString());
                        }
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                        {
                            asParams.Add(sFilter);
                            asParams.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS_BY_WORKSPACE)
                        {
                            asParams.Add(sFilter);
                            asParams.Add((-1).ToString());
                        }

                        asParams.Add(moBaton.msLoginName);

                        //Departmental (origin wise) restriction on documents
                        if (oDBManager.GetFieldValue("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iRestrictOrigin) != CEnumerator.ReturnCode.SUCCESSFULL)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.ERR_FAIL_RETRIVE_ORIGIN_SETTING), string.Empty, -1, -1, string.Empty);
                            return eRetCode;
                        }
                        if (iRestrictOrigin == 1)
                        {
                            oUtilities.GetUserOrigin(moBaton.msLoginName, ref iOriginId, ref sOriginTag, ref sSecOrigins);
                            if (iOriginId != (int)CEnumerator.OriginType.DOC_INFO)
                            {
                                asParamsTemp = new List<string>();
                                asParamsTemp.Add(sOriginTag.ToString());
                                asParamsTemp.Add(iOriginId.ToString());
                                sOriginQuery = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.DOCMGR, (int)CEnumerator.Module_DocMgr.DM_DOCUMENT_ORIGIN_FUNCTIONALITY_IN_LATEST_PF_VIEWS, asParamsTemp);
                            }
                        }

                        switch (iSysCriteriaId)
                        {
                            case 1:
                                asParams.Add(string.Empty);
                                asParams.Add(string.Empty);
                                asParams.Add("IN(" + (int)CEnumerator.Document_Status.WORK_IN_PROGRESS + "," + (int)CEnumerator.Document_Status.AVAILABLE_FOR_REVIEW + ")");
                                if (asParams[2].Length > 0)
                                { asParams[2] = " AND " + asParams[2]; }
                                else { asParams[2] = ""; }

                                if (iEnableProjSecurity == 1)
                                {
                                    asParameters = new List<string>();
                                    asParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_LATEST, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    asParameters.Add(moBaton.msLoginName);

                                    if (iShowProjIndependentDocs == 1)
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                }
                                else
                                    asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_LATEST, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                                asFilter.Add(iSysCriteriaId.ToString());
                                asFilter.Add(iFolderId.ToString());
                                break;

                            case 2:
                                asParams.Add(1.ToString());
                                asParams.Add(1.ToString() + "," + 3.ToString());
                                asParams.Add(" <> -1");
                                if (asParams[2].Length > 0)
                                { asParams[2] = " AND " + asParams[2]; }
                                else { asParams[2] = ""; }

                                if (iEnableProjSecurity == 1)
                                {
                                    asParameters = new List<string>();
                                    asParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_RECENT, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    asParameters.Add(moBaton.msLoginName);

                                    if (iShowProjIndependentDocs == 1)
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                }
                                else
                                    asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_RECENT, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                                asFilter.Add(iSysCriteriaId.ToString());
                                asFilter.Add(iFolderId.ToString());
                                break;

                            case 3:
                                asParams.Add(0.ToString());
                                asParams.Add(0.ToString());
                                asParams.Add("<>-1");
                                if (asParams[2].Length > 0)
                                { asParams[2] = " AND " + asParams[2]; }
                                else { asParams[2] = ""; }

                                if (iEnableProjSecurity == 1)
                                {
                                    asParameters = new List<string>();
                                    asParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_RECENT, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    asParameters.Add(moBaton.msLoginName);

                                    if (iShowProjIndependentDocs == 1)
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                }
                                else
                                    asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_RECENT, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                                asFilter.Add(iSysCriteriaId.ToString());
                                asFilter.Add(iFolderId.ToString());
                                break;

                            case 5:
                                if (iEnableProjSecurity == 1)
                                {
                                    asParameters = new List<string>();
                                    asParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_TODAYS_DOCS, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    asParameters.Add(moBaton.msLoginName);

                                    if (iShowProjIndependentDocs == 1)
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                }
                                else
                                    asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_TODAYS_DOCS, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                                asFilter.Add(iSysCriteriaId.ToString());
                                asFilter.Add(iFolderId.ToString());
                                break;

                            case 6:
                                //Document workspace: total count and unread count
                                asWorkspaceParams = new List<string>();
                                asWorkspaceParams.Add(asParams[4]);
                                asWorkspaceParams.Add(asParams[0]);
                                asWorkspaceParams.Add(string.Empty);
                                if (asParams[2].Length > 0)
                                    asWorkspaceParams.Add(" AND " + asParams[2]);
                                else
                                    asWorkspaceParams.Add("");
                                asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOC_WORKSPACE, asWorkspaceParams)).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                asFilter.Add(iSysCriteriaId.ToString());
                                asFilter.Add(iFolderId.ToString());

                                asWorkspaceParams = new List<string>();
                                asWorkspaceParams.Add(asParams[4]);
                                asWorkspaceParams.Add(asParams[0]);
                                asWorkspaceParams.Add(string.Empty);
                                if (asParams[2].Length > 0)
                                    asWorkspaceParams.Add(" AND WFRH.IS_READ=0 AND " + asParams[2]);
                                else
                                    asWorkspaceParams.Add(" AND WFRH.IS_READ=0");
                                asUnreadFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOC_WORKSPACE, asWorkspaceParams)).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                asUnreadFilter.Add(iSysCriteriaId.ToString());
                                asUnreadFilter.Add(iFolderId.ToString());
                                sCountDescription = "Document Workspace UnRead Count";
                                break;

                            case 4:
                                asParams.Add(string.Empty);

                                if (iEnableProjSecurity == 1)
                                {
                                    asParameters = new List<string>();
                                    asParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_BY_WORKSPACE, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    asParameters.Add(moBaton.msLoginName);

                                    if (iShowProjIndependentDocs == 1)
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                }
                                else
                                    asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_BY_WORKSPACE, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                                asFilter.Add(iSysCriteriaId.ToString());
                                asFilter.Add(iFolderId.ToString());
                                break;

                            case 11:
                                asWorkspaceParams = new List<string>();
                                asWorkspaceParams.Add(moBaton.msLoginName);
                                if (asParams[2].Length > 0)
                                    asWorkspaceParams.Add(" AND " + asParams[2]);
                                else
                                    asWorkspaceParams.Add("");
                                asFilter.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_SENT_DOCS, asWorkspaceParams), " DISTINCT ITEM_ID,OBJECT_ID,RUN_ID,ROUTING_ID,SEND_ON,OPERATION_TYPE_SENT_ITEMS,INT_REV_NO,VERSION_NO ").Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                asFilter.Add(iSysCriteriaId.ToString());
                                asFilter.Add(iFolderId.ToString());
                                break;

                            default:
                                if (iObjectSubtype == 0 || iObjectSubtype == -1)
                                {
                                    if (asParams.Count < 6)
                                        asParams.Add(string.Empty);
                                    asParams.RemoveAt(0);
                                    asParams[1] = asParams[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                                    asParams.Add(sOriginQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    asParams.Add(string.Empty);
                                    asParams.Add(sCustomQuery);

                                    if (iEnableProjSecurity == 1)
                                    {
                                        asSecParams = new List<string>();
                                        asSecParams.Add(moBaton.msLoginName);
                                        if (iShowProjIndependentDocs == 1)
                                            sSecFilter = CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.PROJ_SEC_DOC_FILTER_INDEPENDENT_DOCUMENTS, asSecParams);
                                        else
                                            sSecFilter = CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.PROJ_SEC_DOC_FILTER, asSecParams);
                                        asParams.Add(sSecFilter.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCUMENT, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    }
                                    else
                                    {
                                        asParams.Add("");
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCUMENT, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    }
                                }
                                else if (iObjectSubtype >= 1 && iObjectSubtype <= 7)
                                {
                                    asParams = new List<string>();
                                    sFilter = "1=0";
                                    asParams.Add(iFolderId.ToString());
                                    if (sRuleInternal.Length == 0)
                                        sRuleInternal = sFilter;

                                    if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST)
                                    {
                                        asParams.Add(sRuleInternal);
                                        asParams.Add(iFolderId.ToString());
                                    }
                                    else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS)
                                    {
                                        asParams.Add(sRuleInternal);
                                        asParams.Add((-1).ToString());
                                    }
                                    else if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                                    {
                                        asParams.Add(sFilter);
                                        asParams.Add(iFolderId.ToString());
                                    }
                                    else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS_BY_WORKSPACE)
                                    {
                                        asParams.Add(sFilter);
                                        asParams.Add((-1).ToString());
                                    }
                                    asParams[1] = asParams[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");

                                    int iSubtypeSql;
                                    switch (iObjectSubtype)
                                    {
                                        case 1:
                                            asParams.Add(4.ToString());
                                            asParams.Add(1.ToString());
                                            asParams.Add(sOriginQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                            asParams.Add(moBaton.iUserId.ToString());
                                            iSubtypeSql = (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_BY_ORIGIN;
                                            break;
                                        case 2:
                                            asParams.Add(6.ToString());
                                            asParams.Add(2.ToString());
                                            asParams.Add(sOriginQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                            asParams.Add(moBaton.iUserId.ToString());
                                            iSubtypeSql = (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_BY_ORIGIN;
                                            break;
                                        case 3:
                                            asParams.Add(1.ToString());
                                            asParams.Add(3.ToString());
                                            asParams.Add(sOriginQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                            asParams.Add(moBaton.iUserId.ToString());
                                            iSubtypeSql = (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_BY_ORIGIN;
                                            break;
                                        case 4:
                                            asParams.Add(0.ToString());
                                            asParams.Add(4.ToString());
                                            asParams.Add(sOriginQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                            asParams.Add(moBaton.iUserId.ToString());
                                            iSubtypeSql = (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_BY_ORIGIN;
                                            break;
                                        case 5:
                                            asParams.Add(11.ToString());
                                            asParams.Add(5.ToString());
                                            asParams.Add(sOriginQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                            iSubtypeSql = (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_BY_ROUTING;
                                            break;
                                        case 6:
                                            asParams.Add(10.ToString());
                                            asParams.Add(6.ToString());
                                            asParams.Add(sOriginQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                            iSubtypeSql = (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_BY_ROUTING;
                                            break;
                                        default:
                                            asParams.Add(7.ToString());
                                            iSubtypeSql = (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_BY_SUBTYPE;
                                            break;
                                    }

                                    if (iEnableProjSecurity == 1)
                                    {
                                        asParameters = new List<string>();
                                        asParameters.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, iSubtypeSql, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                        asParameters.Add(moBaton.msLoginName);

                                        if (iShowProjIndependentDocs == 1)
                                            asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                        else
                                            asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    }
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, iSubtypeSql, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                }
                                else if (iObjectSubtype == 8)
                                {
                                    asParams = new List<string>();
                                    sFilter = "1=0";
                                    sRuleInternal = "1=1";
                                    asParams.Add(oTools.GetLanguageSpecificField("OBJECT_TYPE_DESC"));
                                    if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST)
                                        asParams.Add(sRuleInternal);
                                    else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS)
                                        asParams.Add(sFilter);
                                    else if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                                        asParams.Add(sFilter);
                                    else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS_BY_WORKSPACE)
                                        asParams.Add(sFilter);

                                    if (moBaton.msLoginName != "ADMIN")
                                        sDeletedFilter = sDeletedFilter + " AND " + " ( FID.DELETED_BY=" + moBaton.iUserId.ToString() + " ) ";

                                    asFilter.Add(CSQLManager.MakeDistinct((CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_RECYCLE_BIN, asParams) + sDeletedFilter).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                }

                                asFilter.Add(iSysCriteriaId.ToString());
                                asFilter.Add(iFolderId.ToString());
                                break;
                        }
                        #endregion
                    }
                    else if (iObjectType == (int)CEnumerator.SingleNumeric.NUM_THIRTEEN_ALERTS)
                    {
                        #region TRANSMITTALS
                        asParams = new List<string>();
                        sFilter = "1=0";
                        asParams.Add(sTables);
                        asParams.Add(iFolderId.ToString());

                        if (sRuleInternal.Length == 0 && iSysCriteriaId == -1)
                            sRuleInternal = sFilter;
                        else if (sRuleInternal.Length == 0 && iSysCriteriaId != -1)
                            sRuleInternal = "1=1";

                        if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST)
                            asParams.Add(sRuleInternal);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS)
                            asParams.Add(sRuleInternal);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                            asParams.Add(sFilter);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS_BY_WORKSPACE)
                            asParams.Add(sFilter);

                        sTransmittalQuery = string.Empty;
                        if (oUtilities.GetTransmittalAccessQuery(27, ref sTransmittalQuery) == CEnumerator.ReturnCode.WRENCH_ERROR)
                            return eRetCode;
                        asParams.Add(sTransmittalQuery);

                        switch (iSysCriteriaId)
                        {
                            case 7:
                                sFields = "ITEM_ID,IDOC_ID";
                                if (iEnableProjSecurity == 1)
                                {
                                    asParameters = new List<string>();
                                    asParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_TRANSMITTALS_PENDING, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    asParameters.Add(moBaton.msLoginName);

                                    if (iShowProjIndependentDocs == 1)
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.TRANSMITTAL_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters), sFields).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.TRANSMITTAL_LIST_WITH_PROJ_SECURITY, asParameters), sFields).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                }
                                else
                                    asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_TRANSMITTALS_PENDING, asParams), sFields).Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                                asFilter.Add(iSysCriteriaId.ToString());
                                asFilter.Add(iFolderId.ToString());
                                break;

                            case 13:
                                sFields = "ITEM_ID,IDOC_ID";
                                if (iEnableProjSecurity == 1)
                                {
                                    if (asParams[2].Length == 0)
                                        asParams[2] = "1=1";

                                    asParameters = new List<string>();
                                    asParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_TRANSMITTALS_SENT, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    asParameters.Add(moBaton.msLoginName);

                                    if (iShowProjIndependentDocs == 1)
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.TRANSMITTAL_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters), sFields).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.TRANSMITTAL_LIST_WITH_PROJ_SECURITY, asParameters), sFields).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                }
                                else
                                    asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_TRANSMITTALS_SENT, asParams), sFields).Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                                asFilter.Add(iSysCriteriaId.ToString());
                                asFilter.Add(iFolderId.ToString());
                                break;

                            default:
                                asParams.RemoveAt(0);
                                asParams[1] = asParams[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                                iCustomCharCount = oDBManager.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID");
                                sFields = "ITEM_ID";
                                asParamsCopy = new List<string>(asParams);

                                if (iEnableProjSecurity == 1)
                                {
                                    asParameters = new List<string>();
                                    sUnionSql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_TRANSMITTALS, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*");
                                    if (iCustomCharCount < 300)
                                        sUnionSql = sUnionSql.Replace("WITH (FORCESCAN)", "");

                                    if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST || iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                                    {
                                        asHistoryParams = new List<string>();
                                        asHistoryParams.Add("TM.TRANS_ID");
                                        sHistoryFilter = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_ITEM_HISTORY_FILTER, asHistoryParams);
                                        asParamsCopy[1] = sHistoryFilter;
                                        sHistorySql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_TRANSMITTALS, asParamsCopy);
                                        sUnionSql = sUnionSql + sUnionAll + sHistorySql;
                                    }

                                    asParameters.Add(sUnionSql);
                                    asParameters.Add(moBaton.msLoginName);

                                    if (iShowProjIndependentDocs == 1)
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.TRANSMITTAL_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters), sFields).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.TRANSMITTAL_LIST_WITH_PROJ_SECURITY, asParameters), sFields).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                }
                                else
                                {
                                    sUnionSql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_TRANSMITTALS, asParams);
                                    if (iCustomCharCount < 300)
                                        sUnionSql = sUnionSql.Replace("WITH (FORCESCAN)", "");

                                    if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST || iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                                    {
                                        asHistoryParams = new List<string>();
                                        asHistoryParams.Add("TM.TRANS_ID");
                                        sHistoryFilter = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_ITEM_HISTORY_FILTER, asHistoryParams);
                                        asParamsCopy[1] = sHistoryFilter;
                                        sHistorySql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_TRANSMITTALS, asParamsCopy);
                                        sUnionSql = sUnionSql + sUnionAll + sHistorySql;
                                    }

                                    sUnionSql = CSQLManager.MakeDistinct(CSQLManager.FilterFields(sUnionSql, sFields).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    asFilter.Add(sUnionSql);
                                }

                                asFilter.Add(iSysCriteriaId.ToString());
                                asFilter.Add(iFolderId.ToString());
                                break;
                        }
                        #endregion
                    }
                    else if (iObjectType == (int)CEnumerator.SingleNumeric.NUM_ONE_WBS_TASKS)
                    {
                        #region TASKS
                        oDBManager.GetFieldValue("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWbsDisplayStyle);
                        asParamsTemp = new List<string>();
                        asParamsTemp.Add("WD.");
                        switch (iWbsDisplayStyle)
                        {
                            case 1:
                                sWbsLevelSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CEnumerator.Module_Wbs.WBS_LEVEL_DISPLAY_INDENTED, asParamsTemp);
                                break;
                            default:
                                sWbsLevelSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CEnumerator.Module_Wbs.WBS_LEVEL_DISPLAY_NUMBERED, asParamsTemp);
                                break;
                        }

                        asParams = new List<string>();
                        sFilter = "1=0";
                        asParams.Add(iFolderId.ToString());

                        if (sRuleInternal.Length == 0 && iSysCriteriaId == -1)
                            sRuleInternal = sFilter;
                        else if (sRuleInternal.Length == 0 && iSysCriteriaId != -1)
                            sRuleInternal = "1=1";

                        if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST)
                            asParams.Add(sRuleInternal);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS)
                            asParams.Add(sRuleInternal);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                            asParams.Add(sFilter);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS_BY_WORKSPACE)
                            asParams.Add(sFilter);

                        if (iObjectSubtype == 1)
                            asParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_WBS_MILESTONE_FILTER));
                        else
                            asParams.Add(string.Empty);
                        asParams.Add(string.Empty);
                        asParams.Add(sWbsLevelSql.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                        asParamsCopy = new List<string>(asParams);

                        if (iSysCriteriaId < 1)
                        {
                            sUnionSql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_WBS_TASKS, asParams);
                            if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST || iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                            {
                                asHistoryParams = new List<string>();
                                asHistoryParams.Add("WD.TASK_ID");
                                sHistoryFilter = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_ITEM_HISTORY_FILTER, asHistoryParams);
                                asParamsCopy[1] = sHistoryFilter;
                                sHistorySql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_WBS_TASKS, asParamsCopy);
                                sUnionSql = sUnionSql + sUnionAll + sHistorySql;
                            }

                            if (iEnableProjSecurity == 1 && iSysCriteriaId != 10 && iSysCriteriaId != 12)
                            {
                                asParamsTemp = new List<string>();
                                asParamsTemp.Add(CSQLManager.MakeDistinct(sUnionSql.Replace("'", "*_NCS_SINGLE_QUOTES_*")).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                asParamsTemp.Add(moBaton.msLoginName);
                                asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.WBS_TASK_LIST_WITH_PROJ_SECURITY, asParamsTemp).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                            }
                            else
                                asFilter.Add(CSQLManager.MakeDistinct(sUnionSql.Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                            asFilter.Add(iSysCriteriaId.ToString());
                            asFilter.Add(iFolderId.ToString());
                        }
                        else
                        {
                            switch (iSysCriteriaId)
                            {
                                case 10:
                                    asTaskParams = new List<string>();
                                    asTaskParams.Add(moBaton.msLoginName);
                                    if (asParams[1].Length > 0)
                                        asTaskParams.Add(" AND " + asParams[1]);
                                    else
                                        asTaskParams.Add("");
                                    asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_MY_TASKS, asTaskParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    asFilter.Add(iSysCriteriaId.ToString());
                                    asFilter.Add(iFolderId.ToString());
                                    break;

                                case 12:
                                    sWbsLevelSql = string.Empty;
                                    oDBManager.GetFieldValue("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWbsDisplayStyle);
                                    asParamsTemp = new List<string>();
                                    asParamsTemp.Add("WD.");
                                    switch (iWbsDisplayStyle)
                                    {
                                        case 1:
                                            sWbsLevelSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CEnumerator.Module_Wbs.WBS_LEVEL_DISPLAY_INDENTED, asParamsTemp);
                                            break;
                                        default:
                                            sWbsLevelSql = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CEnumerator.Module_Wbs.WBS_LEVEL_DISPLAY_NUMBERED, asParamsTemp);
                                            break;
                                    }

                                    asTaskParams = new List<string>();
                                    asTaskParams.Add(moBaton.msLoginName);
                                    if (asParams[1].Length > 0)
                                        asTaskParams.Add(" AND " + asParams[1]);
                                    else
                                        asTaskParams.Add("");
                                    asTaskParams.Add(sWbsLevelSql.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                    asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_MY_WBS_TASKS, asTaskParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    asFilter.Add(iSysCriteriaId.ToString());
                                    asFilter.Add(iFolderId.ToString());
                                    break;
                            }
                        }
                        #endregion
                    }
                    else if (iObjectType == (int)CEnumerator.SingleNumeric.NUM_TWENTYFOUR_SHORTCUT)
                    {
                        #region SHORTCUTS
                        asParamsTemp = new List<string>();
                        if (iSysCriteriaId > 0)
                            asParamsTemp.Add(" ");
                        sFilter = "1=0";
                        if (sRuleInternal.Length == 0)
                            sRuleInternal = sFilter;

                        if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS)
                        {
                            asParamsTemp.Add(sRuleInternal);
                            asParamsTemp.Add((-1).ToString());
                        }
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST)
                        {
                            asParamsTemp.Add(sRuleInternal);
                            asParamsTemp.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                        {
                            asParamsTemp.Add(sFilter);
                            asParamsTemp.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS_BY_WORKSPACE)
                        {
                            asParamsTemp.Add(sFilter);
                            asParamsTemp.Add((-1).ToString());
                        }

                        asParamsTemp.Add(moBaton.msLoginName);
                        if (iSysCriteriaId > 0)
                        {
                            asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_SHORTCUTS_BY_CRITERIA, asParamsTemp).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                        }
                        else
                        {
                            asParamsTemp[0] = asParamsTemp[0].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            asParamsTemp[1] = asParamsTemp[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_SHORTCUTS, asParamsTemp).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                        }

                        asFilter.Add(iSysCriteriaId.ToString());
                        asFilter.Add(iFolderId.ToString());
                        #endregion
                    }
                    else if (iObjectType == (int)CEnumerator.SingleNumeric.NUM_TWENTYONE_MEETINGS)
                    {
                        #region MEETINGS
                        asParams = new List<string>();
                        sFilter = "1=0";
                        asParams.Add(iFolderId.ToString());
                        if (sRuleInternal.Length == 0)
                            sRuleInternal = sFilter;

                        if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST)
                            asParams.Add(sRuleInternal);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS)
                            asParams.Add(sRuleInternal);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                            asParams.Add(sFilter);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS_BY_WORKSPACE)
                            asParams.Add(sFilter);

                        asParams.Add(moBaton.msLoginName);
                        asParamsCopy = new List<string>(asParams);

                        sUnionSql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_MEETING, asParams);
                        if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST || iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                        {
                            asHistoryParams = new List<string>();
                            asHistoryParams.Add("MH.MEETING_ID");
                            sHistoryFilter = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_ITEM_HISTORY_FILTER, asHistoryParams);
                            asParamsCopy[1] = sHistoryFilter;
                            sHistorySql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_MEETING, asParamsCopy);
                            sUnionSql = sUnionSql + sUnionAll + sHistorySql;
                        }

                        asFilter.Add(CSQLManager.MakeDistinct(sUnionSql.Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                        asFilter.Add(iSysCriteriaId.ToString());
                        asFilter.Add(iFolderId.ToString());
                        #endregion
                    }
                    else if (iObjectType == (int)CEnumerator.SingleNumeric.NUM_SEVENTYTHREE_RISKS)
                    {
                        #region RISKS
                        asParams = new List<string>();
                        sFilter = "1=0";
                        asParams.Add(iFolderId.ToString());
                        if (sRuleInternal.Length == 0)
                            sRuleInternal = sFilter;

                        if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST)
                            asParams.Add(sRuleInternal);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS)
                            asParams.Add(sRuleInternal);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                            asParams.Add(sFilter);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS_BY_WORKSPACE)
                            asParams.Add(sFilter);

                        asParams.Add(moBaton.msLoginName);
                        asParamsCopy = new List<string>(asParams);

                        sUnionSql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_RISKS, asParams);
                        if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST || iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                        {
                            asHistoryParams = new List<string>();
                            asHistoryParams.Add("RA.RISK_ACTION_ID");
                            sHistoryFilter = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_ITEM_HISTORY_FILTER, asHistoryParams);
                            asParamsCopy[1] = sHistoryFilter;
                            sHistorySql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_RISKS, asParamsCopy);
                            sUnionSql = sUnionSql + sUnionAll + sHistorySql;
                        }

                        asFilter.Add(CSQLManager.MakeDistinct(sUnionSql.Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                        asFilter.Add(iSysCriteriaId.ToString());
                        asFilter.Add(iFolderId.ToString());
                        #endregion
                    }
                    else if (iObjectType == (int)CEnumerator.SingleNumeric.NUM_NINETEEN_EFORMS)
                    {
                        #region EFORMS
                        if (oDBManager.GetFieldValue("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iRestrictOrigin) != CEnumerator.ReturnCode.SUCCESSFULL)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.ERR_FAIL_RETRIVE_ORIGIN_SETTING), string.Empty, -1, -1, string.Empty);
                            return eRetCode;
                        }
                        if (iRestrictOrigin == 1)
                            oUtilities.GetUserOrigin(moBaton.msLoginName, ref iOriginId, ref sOriginTag, ref sSecOrigins);

                        asParams = new List<string>();
                        sFilter = "1=0";
                        asParams.Add(sTables);
                        asParams.Add(iFolderId.ToString());

                        if (sRuleInternal.Length == 0 && iSysCriteriaId == -1)
                            sRuleInternal = sFilter;
                        else if (sRuleInternal.Length == 0 && iSysCriteriaId != -1)
                            sRuleInternal = "1=1";

                        if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST)
                            asParams.Add(sRuleInternal);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS)
                            asParams.Add(sRuleInternal);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                            asParams.Add(sFilter);
                        else if (iViewMode == (int)CEnumerator.DocumentViewStatus.TODAYS_DOCUMENTS_BY_WORKSPACE)
                            asParams.Add(sFilter);

                        if (iSysCriteriaId < 1)
                        {
                            if (iOriginId == (int)CEnumerator.OriginType.DOC_INFO)
                                asParams.Add("");
                            else
                                asParams.Add(sSecOrigins);
                            asParams.RemoveAt(0);
                            asParamsCopy = new List<string>(asParams);

                            sUnionSql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_EFORM, asParams);
                            if (iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_LATEST || iViewMode == (int)CEnumerator.DocumentViewStatus.DOCS_BY_WORKSPACE)
                            {
                                asHistoryParams = new List<string>();
                                asHistoryParams.Add("DOC_INFO.IDOC_ID");
                                sHistoryFilter = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_ITEM_HISTORY_FILTER, asHistoryParams);
                                asParamsCopy[1] = sHistoryFilter;
                                sHistorySql = CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_EFORM, asParamsCopy);
                                sUnionSql = sUnionSql + sUnionAll + sHistorySql;
                            }

                            if (iEnableProjSecurity == 1)
                            {
                                asParameters = new List<string>();
                                asParameters.Add(sUnionSql.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                asParameters.Add(moBaton.msLoginName);

                                if (iShowProjIndependentDocs == 1)
                                    asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                else
                                    asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                            }
                            else
                                asFilter.Add(CSQLManager.MakeDistinct(sUnionSql.Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                            asFilter.Add(iSysCriteriaId.ToString());
                            asFilter.Add(iFolderId.ToString());
                        }
                        else
                        {
                            asParams.Add("");
                            asParams.Add(moBaton.msLoginName);

                            switch (iSysCriteriaId)
                            {
                                case 1:
                                    asParams.Add(string.Empty);
                                    asParams.Add(string.Empty);
                                    asParams.Add("IN(" + (int)CEnumerator.Document_Status.WORK_IN_PROGRESS + "," + (int)CEnumerator.Document_Status.AVAILABLE_FOR_REVIEW + ")");
                                    if (asParams[2].Length > 0)
                                    { asParams[2] = " AND " + asParams[2]; }
                                    else { asParams[2] = ""; }

                                    if (iEnableProjSecurity == 1)
                                    {
                                        asParameters = new List<string>();
                                        asParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_LATEST, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                        asParameters.Add(moBaton.msLoginName);

                                        if (iShowProjIndependentDocs == 1)
                                            asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                        else
                                            asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    }
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_LATEST, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                                    asFilter.Add(iSysCriteriaId.ToString());
                                    asFilter.Add(iFolderId.ToString());
                                    break;

                                case 2:
                                    asParams.Add(1.ToString());
                                    asParams.Add(1.ToString() + "," + 3.ToString());
                                    asParams.Add(" <> -1");
                                    if (asParams[2].Length > 0)
                                    { asParams[2] = " AND " + asParams[2]; }
                                    else { asParams[2] = ""; }

                                    if (iOriginId == (int)CEnumerator.OriginType.DOC_INFO)
                                        asParams.Add("");
                                    else
                                        asParams.Add(sSecOrigins);

                                    if (iEnableProjSecurity == 1)
                                    {
                                        asParameters = new List<string>();
                                        asParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_RECENT, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                        asParameters.Add(moBaton.msLoginName);

                                        if (iShowProjIndependentDocs == 1)
                                            asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                        else
                                            asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    }
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_RECENT, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                                    asFilter.Add(iSysCriteriaId.ToString());
                                    asFilter.Add(iFolderId.ToString());
                                    break;

                                case 3:
                                    asParams.Add(0.ToString());
                                    asParams.Add(0.ToString());
                                    asParams.Add("<>-1");

                                    if (iOriginId == (int)CEnumerator.OriginType.DOC_INFO)
                                        asParams.Add("");
                                    else
                                        asParams.Add(sSecOrigins);

                                    if (asParams[2].Length > 0)
                                    { asParams[2] = " AND " + asParams[2]; }
                                    else { asParams[2] = ""; }

                                    if (iEnableProjSecurity == 1)
                                    {
                                        asParameters = new List<string>();
                                        asParameters.Add(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_RECENT, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                        asParameters.Add(moBaton.msLoginName);

                                        if (iShowProjIndependentDocs == 1)
                                            asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                        else
                                            asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.DMGR, (int)CEnumerator.Module_DocMgr.DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY, asParameters).Replace("'", "*_NCS_SINGLE_QUOTES_*")));
                                    }
                                    else
                                        asFilter.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.PF_VIEW_DOCS_RECENT, asParams).Replace("'", "*_NCS_SINGLE_QUOTES_*")));

                                    asFilter.Add(iSysCriteriaId.ToString());
                                    asFilter.Add(iFolderId.ToString());
                                    break;
                            }
                        }
                        #endregion
                    }

                    //Run the count SQL (and the unread count SQL, if any) for the current folder
                    if (asFilter.Count > 0)
                    {
                        sSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.CUSTOM_PF_COUNT_PERFORMANCE_MODIFIED_SQL, asFilter);
                        oDs = new System.Data.DataSet();
                        sLiveCriteria = sSecStartTag + CEnumerator.PersonalFolder.LiveCriteria.SEC_QRY_ITEM_READ_WRITE.ToString() + "_#WRENCH_TAG_END#_";
                        sSql = sSql.Replace(sLiveCriteria, moBaton.msLoginName);
                        sSql = sSql.Replace(sLiveCriteria_ItemReadWrite, moBaton.msLoginName);
                        sSql = sSql.Replace(sLiveCriteria_ItemDeleted, sLocalDate);
                        oDs = oDBManager.GetData(sSql, bAllowDirtyReads);

                        if (oDs == null || oDs.Tables.Count <= 0)
                            return eRetCode;

                        oDsCount.Tables[0].Rows[i]["ROW_COUNT"] = oDs.Tables[0].Rows[0]["ROW_COUNT"];
                        sSql = string.Empty;
                        sLiveCriteria = string.Empty;

                        if (asUnreadFilter.Count > 0)
                        {
                            sSql = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Module_PersonalFolder.CUSTOM_PF_COUNT_PERFORMANCE_MODIFIED_SQL, asUnreadFilter);
                            oDs = new System.Data.DataSet();
                            sLiveCriteria = sSecStartTag + CEnumerator.PersonalFolder.LiveCriteria.SEC_QRY_ITEM_READ_WRITE.ToString() + "_#WRENCH_TAG_END#_";
                            sSql = sSql.Replace(sLiveCriteria, moBaton.msLoginName);
                            oDs = oDBManager.GetData(sSql, bAllowDirtyReads);

                            if (oDs == null || oDs.Tables.Count <= 0)
                                return eRetCode;

                            oDsCount.Tables[0].Rows[i]["ROW_COUNT_1"] = oDs.Tables[0].Rows[0]["ROW_COUNT"];
                            oDsCount.Tables[0].Rows[i]["ROW_COUNT_1_REMARKS"] = sCountDescription;
                        }
                    }
                }

                eRetCode = CEnumerator.ReturnCode.SUCCESSFULL;
            }
            catch (Exception Ex)
            {
                asErrList = new List<string>();
                asErrList.Add(Ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PFOLDER, (int)CEnumerator.Utilities_Message.ERR_SYSTEM_ERROR, asErrList), string.Empty, -1, -1, string.Empty);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDBManager = null;
                asParameters = null;
                oDs = null;
                asFilter = null;
                asParams = null;
                asWorkspaceParams = null;
                asUnreadFilter = null;
                asErrList = null;
                asTaskParams = null;
                oUtilities = null;
                oTools = null;
            }
            return eRetCode;
        }
    }
}
