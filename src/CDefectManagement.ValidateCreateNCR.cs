/*
 * Checks an NCR creation request before it is saved, and returns SUCCESS only when every check
 * passes and EXCEPTION otherwise. It first refuses a null request, an order that does not exist,
 * or a caller without create rights for the NCR type, and each of these stops validation at once.
 * It then runs optional field checks, mostly lookups against reference tables through CDBManager
 * row counts with CSQLManager parameter DataSets. Each failed check adds its own message to
 * moBaton.Messages and validation carries on, so several problems are reported together. Custom
 * properties are checked last: supplied ones go through CCustomProperties, and when none are
 * supplied the request is refused if the NCR's object defines an active mandatory property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.DefectManagement;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using PelvaNix;
using System.Transactions;
using Wrench_Utilities;
using Wrench_FileManager;
using System.Security.AccessControl;

namespace PelvaNix
{
    /// <summary>
    /// NCR Class
    /// </summary>
    public partial class CDefectManagement
    {
        /// <summary>
        /// ValidateCreateNCR Method
        /// Validates the parameters 
        /// </summary>
        /// <param name="oNCRList"> NCR List object</param>
        /// <returns><see cref="Wrench_Shared.CEnumerator.ReturnCode"/></returns>
        public CEnumerator.ReturnCode ValidateCreateNCR(NCRList oNCRList)
        {
            const string TAG_NAME = "[BizLogic.CDefectManagement.ValidateCreateNCR]";
            // nRetVal starts as EXCEPTION and is changed to SUCCESS only at the very end. Every
            // early return, including plain refusals that are not exceptions, therefore reports
            // EXCEPTION to the caller.
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.EXCEPTION;

            // oDiag logs ENTER here and EXIT in the finally block, so both entries are written on
            // every path, early returns and caught exceptions included.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            string sTrans = string.Empty;
            List<string> oPar = null;
            List<string> parameters = null;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet oDataSet = null;
            CSecurity oSecurity = null;
            // bIsValid gathers the outcome of the non-fatal checks. A failing check clears it and
            // usually adds its own message, but execution continues, so the caller sees every
            // problem instead of only the first.
            bool bIsValid = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                // Only the request itself is tested for null. The header and ORDER_ID are then
                // read directly, and reading them when they are absent raises an exception that
                // the catch block reports.
                if (oNCRList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.EmptyNCRList));
                    return nRetVal;
                }

                // Each lookup gets a fresh DataSet because MakeParm adds conditions to the DataSet
                // it is given. Reusing one would carry earlier conditions into the next query.
                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.ORDER_ID, CEnumerator.DBManager.DataTypes.NUMERIC, oNCRList.nCRHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                // The order must exist in ORDER_MASTER. A count of zero or less ends validation at
                // once with an invalid-order message, because the later work-area and task checks
                // are tied to this order.
                if (oDBManager.GetRowCount("ORDER_MASTER", CEnumerator.NonConformanceList.DataFields.ORDER_ID, oDataSet) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDER, CEnumerator.OrderMsgKey.InvalidOrder));
                    return nRetVal;
                }

                // Check Security

                oSecurity = new CSecurity(ref moBaton);

                // Create rights are checked on the security object that matches the NCR type, for
                // this order and the login name held in moBaton. A refusal returns EXCEPTION
                // without adding a message here. Types other than safety and quality skip the
                // security check entirely.
                if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformanceList.NCRType.SAFETY_CONCERN)
                {
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.OP_NC_SAFETY, oNCRList.nCRHeader.ORDER_ID.Value, CEnumerator.NCRSafety.Security.CREATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOWED)
                        return nRetVal;
                }
                else if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformanceList.NCRType.QUALITY_CONCERN)
                {
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.OP_NC_QUALITY, oNCRList.nCRHeader.ORDER_ID.Value, CEnumerator.NCRQuality.Security.CREATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.ALLOWED)
                        return nRetVal;
                }

                // If invalid NCR type
                if (oNCRList.nCRHeader.NCR_TYPE_ID != null && !Enum.IsDefined(typeof(CEnumerator.NonConformanceList.NCRType), oNCRList.nCRHeader.NCR_TYPE_ID))
                {
                    // An undefined type only flags the request. A null type passes this check, but
                    // NCR_TYPE_ID.Value is read in the duplicate lookup below, where it throws and
                    // the catch block reports it.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRTypeError));
                    bIsValid = false;
                }
                
     
                // Duplicate rule: the request is refused when the NCR header table already holds a
                // row with the same reference number, order and type. For example, a second safety
                // NCR with an existing reference on the same order fails, while the same reference
                // as a quality NCR passes.
                oDataSet = new DataSet();

                CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.NCR_REF_NO, CEnumerator.DBManager.DataTypes.STRING, oNCRList.nCRHeader.NCR_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.ORDER_ID, CEnumerator.DBManager.DataTypes.NUMERIC, oNCRList.nCRHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.NCR_TYPE_ID, CEnumerator.DBManager.DataTypes.NUMERIC, oNCRList.nCRHeader.NCR_TYPE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                if (oDBManager.GetRowCount(CEnumerator.NonConformanceList.TableNames.NCR_HDR, CEnumerator.NonConformanceList.DataFields.NCR_ID, oDataSet) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.CannotCreateDuplicateNCRError));
                    bIsValid = false;
                }

                // The defect category is optional. When given, it must exist in the category
                // master and, for safety or quality NCRs, also carry the defect type matching the
                // NCR type, so a quality category given on a safety NCR fails.
                if (oNCRList.nCRHeader.DEFECT_CATEGORY_ID != null)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.DEFECT_CATEGORY_ID, CEnumerator.DBManager.DataTypes.NUMERIC, oNCRList.nCRHeader.DEFECT_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    // NCR_TYPE_ID is non-null here, because a null type has already left through
                    // the catch block. For any other defined type no DEFECT_TYPE condition is
                    // added, and the category is matched by id alone.
                    if (oNCRList.nCRHeader.NCR_TYPE_ID.Value == (int)CEnumerator.NonConformanceList.NCRType.SAFETY_CONCERN)
                    {
                        CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.DEFECT_TYPE, CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.NonConformanceList.DefectTypeForNCRType.SAFETY).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }
                    else if (oNCRList.nCRHeader.NCR_TYPE_ID.Value == (int)CEnumerator.NonConformanceList.NCRType.QUALITY_CONCERN)
                    {
                        CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.DEFECT_TYPE, CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.NonConformanceList.DefectTypeForNCRType.QUALITY).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    if (oDBManager.GetRowCount(CEnumerator.DefectManagement.TableNames.DEFECT_CATEGORY_MASTER, CEnumerator.DefectManagement.DataFields.DEFECT_CATEGORY_ID, oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidDefectCategoryError));
                        bIsValid = false;
                    }
                }

                // When given, the origin id must match an existing row in the origin table.
                if (oNCRList.nCRHeader.ORIGIN_ID != null)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.ORIGIN_ID, CEnumerator.DBManager.DataTypes.NUMERIC, oNCRList.nCRHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    if (oDBManager.GetRowCount(CEnumerator.NonConformanceList.TableNames.ORIGIN, CEnumerator.NonConformanceList.DataFields.ORIGIN_ID, oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCROriginError));
                        bIsValid = false;
                    }
                }

                // The work area is looked up together with the order id, so an area that exists
                // but belongs to another order is rejected.
                if (oNCRList.nCRHeader.ORD_AREA_ID != null)
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, CEnumerator.DefectManagement.DataFields.ORD_AREA_ID, CEnumerator.DBManager.DataTypes.NUMERIC, oNCRList.nCRHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.ORDER_ID, CEnumerator.DBManager.DataTypes.NUMERIC, oNCRList.nCRHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    if (oDBManager.GetRowCount(CEnumerator.NonConformanceList.TableNames.ORDER_AREA, CEnumerator.DefectManagement.DataFields.ORD_AREA_ID, oDataSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRWorkareaError));
                        bIsValid = false;
                    }
                }

                // The approver, when present, must pass CUtility.IsValidUser. A null approver is
                // accepted.
                if (oNCRList.nCRHeader.APPROVER != null && !oUtility.IsValidUser(oNCRList.nCRHeader.APPROVER.Value))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRApproverError));
                    bIsValid = false;
                }

                // For specialisation, vendor and parent task, a value of int.MinValue is handled
                // like null: the lookup is skipped and the field passes.
                if (oNCRList.nCRHeader.SPECIALISATION_ID != null)
                {
                    if (oNCRList.nCRHeader.SPECIALISATION_ID != int.MinValue)
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.SPECIALISATION_ID, CEnumerator.DBManager.DataTypes.NUMERIC, oNCRList.nCRHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                        if (oDBManager.GetRowCount(CEnumerator.NonConformanceList.TableNames.SPECIALISATION_MASTER, CEnumerator.NonConformanceList.DataFields.SPECIALISATION_ID, oDataSet) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCROwnerError));
                            bIsValid = false;
                        }
                    }
                }

                // The vendor id is looked up in the origin table under the ORIGIN_ID column, and a
                // failure reports the vendor-specific message.
                if (oNCRList.nCRHeader.VENDOR_ID != null)
                {
                    if (oNCRList.nCRHeader.VENDOR_ID != int.MinValue)
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.ORIGIN_ID, CEnumerator.DBManager.DataTypes.NUMERIC, oNCRList.nCRHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                        if (oDBManager.GetRowCount(CEnumerator.NonConformanceList.TableNames.ORIGIN, CEnumerator.NonConformanceList.DataFields.ORIGIN_ID, oDataSet) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRVendorError));
                            bIsValid = false;
                        }
                    }
                }

                if (oNCRList.nCRHeader.PARENT_TASK_ID != null)
                {
                    if (oNCRList.nCRHeader.PARENT_TASK_ID != int.MinValue)
                    {
                        // The parameter list holds the order id, the parent task id and "1". The
                        // same query key is used again in the task check below, with a
                        // comma-joined task-id list and "0" in those two slots.
                        oPar = new List<string>();
                       
                        oPar.Add(oNCRList.nCRHeader.ORDER_ID.ToString());
                        oPar.Add(oNCRList.nCRHeader.PARENT_TASK_ID.ToString());
                        oPar.Add("1");
                        int nCount = 0;

                        oDataSet = new DataSet();
                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ECHARTS, CEnumerator.WBSMgmtEchartsSqlKey.GETCOUNTOFTASKBASEDONNCRHEADERS, oPar), false);
                        // The returned CNT must be at least 1. If the query returns no table or no
                        // rows, no check is made and nothing is flagged. If CNT cannot be parsed,
                        // nCount stays 0 and the linked task is rejected.
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSet.Tables[0].Rows[0]["CNT"].ToString(), out nCount);
                            if (nCount < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRLinkedTaskError));
                                bIsValid = false;
                            }
                        }
                        nCount = -1;
                    }
                }

                if (oNCRList.nCRHeader.COMPLIANCE_DURATION_TYPE != null)
                {
                    // The compliance duration type is cast to int and must be a value defined in
                    // ComplianceDurationType. Any other number is flagged.
                    if (!Enum.IsDefined(typeof(CEnumerator.DefectManagement.ComplianceDurationType), (int)oNCRList.nCRHeader.COMPLIANCE_DURATION_TYPE.Value))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRComplianceDurationError));
                        bIsValid = false;
                    }
                }

                // Only one resolve user is supported, and a list of two or more adds that message.
                // Each listed user is still checked, and duplicates are still checked.
                if (oNCRList.nCRResolveUsers != null && oNCRList.nCRResolveUsers.Count > 0)
                {
                    if (oNCRList.nCRResolveUsers.Count > 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.SingleResolveUserSupport));
                        bIsValid = false;
                    }

                    // An unknown user id clears bIsValid without adding a message of its own.
                    // Entries with a null USER_ID are skipped.
                    for (int i = 0; i < oNCRList.nCRResolveUsers.Count; i++)
                    {
                        if (oNCRList.nCRResolveUsers[i].USER_ID != null && !oUtility.IsValidUser(oNCRList.nCRResolveUsers[i].USER_ID.Value))
                        {
                            bIsValid = false;
                        }
                    }

                    // Duplicates are found by comparing the list length with the number of
                    // distinct USER_ID values, so nulls count too. Ids 5, 5, 7 give 3 against 2
                    // and fail, and two entries with no user id also fail.
                    if (oNCRList.nCRResolveUsers.Count != oNCRList.nCRResolveUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRResolveUsersDuplicateError));
                        bIsValid = false;
                    }
                }

                // Notification users follow the resolve-user rules except for the one-user limit:
                // any number is allowed, unknown ids clear bIsValid, and a repeated id adds the
                // duplicate message.
                if (oNCRList.nCRNotificationUsers != null && oNCRList.nCRNotificationUsers.Count > 0)
                {
                    for (int i = 0; i < oNCRList.nCRNotificationUsers.Count; i++)
                    {
                        if (oNCRList.nCRNotificationUsers[i].USER_ID != null && !oUtility.IsValidUser(oNCRList.nCRNotificationUsers[i].USER_ID.Value))
                        {
                            bIsValid = false;
                        }
                    }

                    if (oNCRList.nCRNotificationUsers.Count != oNCRList.nCRNotificationUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRNotifyUsersDuplicateError));
                        bIsValid = false;
                    }
                }

                // Closure users are checked the same way as notification users and have their own
                // duplicate message.
                if (oNCRList.nCRClosureUsers != null && oNCRList.nCRClosureUsers.Count > 0)
                {
                    for (int i = 0; i < oNCRList.nCRClosureUsers.Count; i++)
                    {
                        if (oNCRList.nCRClosureUsers[i].USER_ID != null && !oUtility.IsValidUser(oNCRList.nCRClosureUsers[i].USER_ID.Value))
                        {
                            bIsValid = false;
                        }
                    }

                    if (oNCRList.nCRClosureUsers.Count != oNCRList.nCRClosureUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRClosureUsersDuplicateError));
                        bIsValid = false;
                    }
                }

                if (oNCRList.nCRDocuments != null && oNCRList.nCRDocuments.Count > 0)
                {
                    // Each attached document that has an id must already exist in DOC_INFO.
                    // Entries without an id are skipped here but still take part in the duplicate
                    // count.
                    for (int i = 0; i < oNCRList.nCRDocuments.Count; i++)
                    {
                        if (oNCRList.nCRDocuments[i].IDOC_ID != null)
                        {
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.IDOC_ID, CEnumerator.DBManager.DataTypes.NUMERIC, oNCRList.nCRDocuments[i].IDOC_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            if (oDBManager.GetRowCount("DOC_INFO", CEnumerator.NonConformanceList.DataFields.IDOC_ID, oDataSet) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRDocumentError));
                                bIsValid = false;
                                // The loop stops at the first missing document, so only one
                                // invalid-document message is added however many are missing. The
                                // duplicate check below still runs.
                                break;
                            }
                        }
                    }

                    // Duplicate documents are found by distinct IDOC_ID. For example, documents
                    // 10, 11, 10 give 3 against 2 and fail.
                    if (oNCRList.nCRDocuments.Count != oNCRList.nCRDocuments.Select(x => x.IDOC_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRDocumentsDuplicateError));
                        bIsValid = false;
                    }
                }


                // Task membership is checked in one count query rather than task by task. With a
                // real parent task, the tasks are counted under that parent; otherwise they are
                // counted under the order. The ids are sent as one comma-joined string, in which a
                // null TASK_ID becomes an empty item.
                if (oNCRList.nCRTasks != null && oNCRList.nCRTasks.Count > 0)
                {
                    if (oNCRList.nCRHeader.PARENT_TASK_ID != null && oNCRList.nCRHeader.PARENT_TASK_ID != int.MinValue)
                    {
                        oPar = new List<string>();
                        oPar.Add(oNCRList.nCRHeader.PARENT_TASK_ID.ToString());
                        oPar.Add(string.Join(",", oNCRList.nCRTasks.Select(x => x.TASK_ID).ToList()));
                        oDataSet = new DataSet();

                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ECHARTS, CEnumerator.WBSMgmtEchartsSqlKey.GETCOUNTOFTASKBASEDONIDS, oPar), false);

                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int nCount = 0;
                            int.TryParse(oDataSet.Tables[0].Rows[0]["CNT"].ToString(), out nCount);

                            // CNT must equal the number of tasks sent, so three tasks with a CNT
                            // of 2 fail. A CNT that cannot be parsed stays 0 and fails for any
                            // non-empty list, while an empty result skips the check.
                            if (nCount != oNCRList.nCRTasks.Count)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRWBSSubTasksError));
                                bIsValid = false;
                            }
                        }
                    }
                    else
                    {
                        oPar = new List<string>();
                        oPar.Add(oNCRList.nCRHeader.ORDER_ID.ToString());
                        oPar.Add(string.Join(",", oNCRList.nCRTasks.Select(x => x.TASK_ID).ToList()));
                        oPar.Add("0");
                        oDataSet = new DataSet();
                        oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ECHARTS, CEnumerator.WBSMgmtEchartsSqlKey.GETCOUNTOFTASKBASEDONNCRHEADERS, oPar), false);

                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            int nCount = 0;
                            int.TryParse(oDataSet.Tables[0].Rows[0]["CNT"].ToString(), out nCount);
                            // Same equality rule as the parent-task branch, reported with the
                            // order-level task message.
                            if (nCount != oNCRList.nCRTasks.Count)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRWBSTasksError));
                                bIsValid = false;
                            }
                        }
                    }

                    // Each task with an id must also be a non-summary row (IS_SUMMARY 0) in the
                    // WBS details table. As with documents, the loop stops at the first failure,
                    // so only one message is added.
                    for (int i = 0; i < oNCRList.nCRTasks.Count; i++)
                    {
                        if (oNCRList.nCRTasks[i].TASK_ID != null)
                        {
                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, CEnumerator.NonConformanceList.DataFields.IS_SUMMARY, CEnumerator.DBManager.DataTypes.NUMERIC, "0", CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oDataSet, CEnumerator.WBSMetrics.TableKey.TASK_ID, CEnumerator.DBManager.DataTypes.NUMERIC, oNCRList.nCRTasks[i].TASK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            if (oDBManager.GetRowCount(CEnumerator.ApplicationMetrics.TableKey.WBS_DETAILS, CEnumerator.WBSMetrics.TableKey.TASK_ID, oDataSet) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRWBSTaskError));
                                bIsValid = false;
                                break;
                            }
                        }
                    }

                    // Repeated task ids are flagged on their own, apart from the count check
                    // above.
                    if (oNCRList.nCRTasks.Count != oNCRList.nCRTasks.Select(x => x.TASK_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.InvalidNCRWBSTasksDuplicateError));
                        bIsValid = false;
                    }
                }

                // Validate custom properties

                if (oNCRList.customProperty != null && oNCRList.customProperty.Count > 0)
                {
                    // Supplied custom properties are shaped into the input DataSet returned by
                    // GetSchemaSaveCustomProperties. It gets one INPUT_MAIN row describing the NCR
                    // object and one INPUT_PROPERTIES row per property, and is then passed to
                    // ValidateSaveCustomProperties.
                    CCustomProperties oCCustomProperties = new CCustomProperties(ref moBaton);
                    DataSet oDataSetCustProp = new DataSet();
                    DataRow oDRow = null;

                    DataSet dsData = new DataSet();
                    int nOBjectID = -1;

                    if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformanceList.NCRType.SAFETY_CONCERN)
                        CSQLManager.MakeParm(ref dsData, CEnumerator.BMGT.TableKey.OBJECT, CEnumerator.DBManager.DataTypes.STRING, ((int)CEnumerator.Objects.OP_NC_SAFETY).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    else if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformanceList.NCRType.QUALITY_CONCERN)
                        CSQLManager.MakeParm(ref dsData, CEnumerator.BMGT.TableKey.OBJECT, CEnumerator.DBManager.DataTypes.STRING, ((int)CEnumerator.Objects.OP_NC_QUALITY).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    
                    // The object id is the GENO_KEY of the GENEALOGY row for the NCR's security
                    // object at LEVEL_NUMBER -1. nOBjectID starts at -1 and is passed by reference
                    // to be filled. For other NCR types no OBJECT condition is added, and only the
                    // level condition applies.
                    CSQLManager.MakeParm(ref dsData, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.NUMERIC, "-1", CEnumerator.DBManager.DBOperators.EQUAL);
                    oDBManager.GetFieldValue("GENEALOGY", "GENO_KEY", ref nOBjectID, dsData);

                    oDataSetCustProp = oCCustomProperties.GetSchemaSaveCustomProperties();

                    // Both named tables are used below, so a schema with fewer than two tables
                    // ends validation with a message instead of failing on a missing table.
                    if (oDataSetCustProp == null || oDataSetCustProp.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROCESS, CEnumerator.ProcessMsgKey.LENGTHS_NOT_EQUAL));
                        return nRetVal;
                    }

                    oDRow = oDataSetCustProp.Tables[CEnumerator.CustomPropertyTableName.INPUT_MAIN.ToString()].NewRow();
                    // PROCESS_ID.Value is read directly, so a request that has properties but no
                    // process id throws and is reported by the catch block.
                    oDRow[CEnumerator.CustomPropertyFieldName.PROCESS_ID.ToString()] = oNCRList.PROCESS_ID.Value;
                    oDRow[CEnumerator.CustomPropertyFieldName.OBJECT_ID.ToString()] = nOBjectID;
                    // OBJECT_TYPE is set only for safety and quality NCRs. For other types the
                    // column keeps its default.
                    if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformanceList.NCRType.SAFETY_CONCERN)
                        oDRow[CEnumerator.CustomPropertyFieldName.OBJECT_TYPE.ToString()] = (int)CEnumerator.Objects.OP_NC_SAFETY;
                    else if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformanceList.NCRType.QUALITY_CONCERN)
                        oDRow[CEnumerator.CustomPropertyFieldName.OBJECT_TYPE.ToString()] = (int)CEnumerator.Objects.OP_NC_QUALITY;
                    // The object revision number is fixed at 0 in this input row.
                    oDRow[CEnumerator.CustomPropertyFieldName.OBJECT_REV_NO.ToString()] = 0;
                    oDataSetCustProp.Tables[CEnumerator.CustomPropertyTableName.INPUT_MAIN.ToString()].Rows.Add(oDRow);

                    for (int i = 0; i < oNCRList.customProperty.Count; i++)
                    {
                        DataRow dRow = oDataSetCustProp.Tables["INPUT_PROPERTIES"].NewRow();
                        dRow["PROCESS_ID"] = oNCRList.PROCESS_ID;
                        dRow["CHAR_FIELD"] = oNCRList.customProperty[i].CHAR_FIELD;
                        dRow["CHAR_VALUE"] = oNCRList.customProperty[i].CHAR_VALUE;

                        // LOV_ID is set only when supplied, and the column otherwise keeps its
                        // default.
                        if (oNCRList.customProperty[i].LOV_ID != null)
                            dRow["LOV_ID"] = oNCRList.customProperty[i].LOV_ID;

                        oDataSetCustProp.Tables["INPUT_PROPERTIES"].Rows.Add(dRow);
                    }
                    // AcceptChanges marks the added rows as unchanged before the DataSet is handed
                    // to the validator by reference.
                    oDataSetCustProp.AcceptChanges();

                    CEnumerator.ReturnCode retVal = oCCustomProperties.ValidateSaveCustomProperties(ref oDataSetCustProp);

                    // A refusal stops the method here: ValidateSaveCustomProperties refuses with Fail, never
                    // EXCEPTION, compared as ValidateUpdateSnag (CDefectManagement.ValidateUpdateSnag) does
                    if (retVal == CEnumerator.ReturnCode.Error)
                    {
                        return nRetVal;
                    }
                }
                else
                {
                    // Without custom properties, the request can pass only if the NCR's object has
                    // no active mandatory property. The object id is resolved as in the branch
                    // above, except that OBJECT is passed as a numeric parameter here.
                    CCustomProperties oCCustomProperties = new CCustomProperties(ref moBaton);
                    DataSet oDataSetCustProp = new DataSet();
                    DataSet dsData = new DataSet();
                    int nOBjectID = -1;
                    if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformanceList.NCRType.SAFETY_CONCERN)
                        CSQLManager.MakeParm(ref dsData, CEnumerator.BMGT.TableKey.OBJECT, CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.Objects.OP_NC_SAFETY).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    else if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformanceList.NCRType.QUALITY_CONCERN)
                        CSQLManager.MakeParm(ref dsData, CEnumerator.BMGT.TableKey.OBJECT, CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.Objects.OP_NC_QUALITY).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    
                    CSQLManager.MakeParm(ref dsData, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.NUMERIC, "-1", CEnumerator.DBManager.DBOperators.EQUAL);
                    oDBManager.GetFieldValue("GENEALOGY", "GENO_KEY", ref nOBjectID, dsData);

                    // GetCustomProperties fills oDataSetCustProp with the property definitions for
                    // the object. For other NCR types it is not called, and the empty DataSet
                    // skips the mandatory check below.
                    if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformanceList.NCRType.SAFETY_CONCERN)
                        oCCustomProperties.GetCustomProperties(CEnumerator.Objects.OP_NC_SAFETY, nOBjectID, -1, ref oDataSetCustProp);
                    else if (oNCRList.nCRHeader.NCR_TYPE_ID == (int)CEnumerator.NonConformanceList.NCRType.QUALITY_CONCERN)
                        oCCustomProperties.GetCustomProperties(CEnumerator.Objects.OP_NC_QUALITY, nOBjectID, -1, ref oDataSetCustProp);

                    if (oDataSetCustProp != null && oDataSetCustProp.Tables.Count > 0 && oDataSetCustProp.Tables[0].Rows.Count > 0)
                    {
                        // Any row that is mandatory and not obsolete blocks creation, since no
                        // values were supplied. The message gets a header text plus a comma-joined
                        // list of CHAR_NAME values chosen by IS_MANDATORY alone. For example,
                        // mandatory properties Batch and Lot give "Batch,Lot".
                        if (oDataSetCustProp.Tables[0].Select(CEnumerator.CustomPropertyFilterField.IS_MANDATORY.ToString() + " = " + (int)CEnumerator.BOOLEAN.TRUE + " AND " + CEnumerator.CustomPropertyFilterField.IS_OBSOLETE.ToString() + " = " + (int)CEnumerator.BOOLEAN.FALSE).Length > 0)
                        {
                            List<string> parametersMandatoryFields = new List<string>();
                            parametersMandatoryFields.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.CUSTPROP, CEnumerator.CustomPropertiesKey.MANDATORY_FIELDS));
                            parametersMandatoryFields.Add(string.Join(",", oDataSetCustProp.Tables[0].AsEnumerable().Where(row => row.Field<int>("IS_MANDATORY") == (int)CEnumerator.BOOLEAN.TRUE).Select(row => row.Field<string>("CHAR_NAME")).ToArray()));

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTPROP, CEnumerator.CustomPropertiesKey.MANDATORY_FIELDS_MISSING, parametersMandatoryFields));
                            return nRetVal;
                        }
                    }

                }
                // Getting here means no early return fired. The result is SUCCESS only if no
                // gathered check cleared bIsValid; otherwise it stays EXCEPTION, with the messages
                // added above.
                if (bIsValid)
                {
                    nRetVal = CEnumerator.ReturnCode.SUCCESS;
                }
                return nRetVal;
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing header or a null value read through .Value, is
                // reported by putting its message text into the unexpected-error message, and
                // EXCEPTION is returned.
                parameters = new List<string>();
                parameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NCR, CEnumerator.DefectManagementMsgKey.UnExpectedErrorCreateValidationNCR, parameters));
                return nRetVal;
            }
            finally
            {
                // The EXIT diagnosis runs on every path, and the local references are then set to
                // null.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDBManager = null;
                parameters = null;
                oUtility = null;
                oSecurity = null;
                oDataSet = null;
            }
        }
    }
}
