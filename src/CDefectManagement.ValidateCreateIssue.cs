/*
 * Checks an IssueList request before a new issue is created and returns Success or Failure, with
 * the reasons added to moBaton.Messages. Some problems end the check at once with Failure: null
 * input, an unknown order, denied create access, an unusable custom-property schema, failed
 * custom-property validation, or missing mandatory attributes. All other checks only add a message
 * and clear flgIsValidModel, so one call can report several problems. Most lookups build a fresh
 * parameter DataSet and ask CDBManager.GetRowCount whether a matching row exists. Any exception
 * becomes a message and a Failure, and the finally block always logs the exit diagnosis.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract.DefectManagement;

using Wrench_Shared;

using Wrench_SQLBank;

using Wrench_Utilities;
using Wrench_MessageBank;

namespace PelvaNix
{
    
    public partial class CDefectManagement
    {

        #region ValidateCreateIssue

        /// <summary>
        /// To Validate Issue Request object for new Issue Creation
        /// </summary>
        /// <param name="oIssueList"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateCreateIssue(IssueList oIssueList)
        {
            // Starts as Failure and becomes Success only at the end when no check failed, so every
            // early return and the exception path yield Failure.
            CEnumerator.ReturnCode returnValue = CEnumerator.ReturnCode.Failure;
            // Entry and exit diagnosis share this instance, and exit is logged in finally, so the
            // two are paired on every path.
            CDiagnostics diagnostics = new CDiagnostics(ref moBaton);
            CDBManager dbMgr = null;
            List<string> messageParams = null;
            CUtility utility = new CUtility(ref moBaton);
            // Reused for each lookup's filter parameters and for query results; each check builds
            // a new DataSet so parameters from one filter never carry into the next.
            DataSet dsData = null;
            string strIssueRefNo = string.Empty;
            // Cleared by every non-fatal check that fails; these checks keep running after a
            // failure so all their messages are collected in one pass.
            bool flgIsValidModel = true;
            List<string> lstParams = null;
            // Receives the CNT column from count queries. Int32.TryParse writes 0 when parsing
            // fails, so an unreadable CNT counts as zero.
            int intCount = -1;
            // Filled by reference from the GENEALOGY lookup and used as the object key for custom
            // properties.
            int noGntKey = -1;
            CCustomProperties ccp = null;
            DataSet dsSaveProperties = new DataSet();
            DataRow drInput = null;

            try
            {
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Created inside the try block, so a failure while constructing the database
                // manager is turned into a validation message like any other exception.
                dbMgr = new CDBManager(ref moBaton);

                CTools tools = new CTools(ref moBaton);

                #region Validating Input

                // A null request is rejected before any database call. Returning from inside try
                // still runs finally, so the exit diagnosis is logged.
                if (oIssueList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InputIsNull, null));
                    return returnValue;
                }

                //To Validate Order ID
                dsData = new DataSet();
                // ORDER_ID.Value throws if issueHeader is null or ORDER_ID has no value; the catch
                // block turns that into the generic validation-exception message. Past this line
                // ORDER_ID is known to have a value.
                CSQLManager.MakeParm(ref dsData, CEnumerator.IssueList.PROPERTYTYPE.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oIssueList.issueHeader.ORDER_ID.Value.ToString());

                // Looks for an ORDER_MASTER row with this ORDER_ID. Zero rows ends validation at
                // once, because every later check that refers to the order would be meaningless.
                if (dbMgr.GetRowCount(CEnumerator.DM_DB_OBJECT_NAMES.ORDER_MASTER.ToString(), CEnumerator.OrderMaster.PROPERTYTYPE.ORDER_ID.ToString(), dsData) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROPERTY_EXPLORER, (int)CEnumerator.PropertyExplorer.MessageIndex.Get_NoOrderToDisplay, null));
                    return returnValue;
                }

                //Validating Issue Reference No
                CSecurity security = new CSecurity(ref moBaton);
                // Requires CREATE access on ISSUE_LIST for this order and login. If access is
                // denied, this method returns Failure without adding a message of its own.
                if (security.CheckSecurity<CEnumerator.IssueList.Security>(CEnumerator.Objects.ISSUE_LIST, oIssueList.issueHeader.ORDER_ID.Value, CEnumerator.IssueList.Security.CREATE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.AccessGranted)
                {
                    return returnValue;
                }

                // The reference number must be unique within the order: the filter combines
                // ISSUE_REF_NO and ORDER_ID, so the same number can exist under a different order.
                dsData = new DataSet();
                CSQLManager.MakeParm(ref dsData, CEnumerator.ISSUE_HDR_mapper.ISSUE_REF_NO.ToString(), CEnumerator.DBManager.DataTypes.VARCHAR, oIssueList.issueHeader.ISSUE_REF_NO.ToString());
                CSQLManager.MakeParm(ref dsData, CEnumerator.ISSUE_HDR_mapper.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oIssueList.issueHeader.ORDER_ID.Value.ToString());

                // Any existing ISSUE_HDR row with the same number and order marks the reference as
                // taken. This is reported without stopping, so the remaining fields are still
                // checked.
                if (dbMgr.GetRowCount(CEnumerator.DM_DB_OBJECT_NAMES.ISSUE_HDR.ToString(), CEnumerator.ISSUE_HDR_mapper.ISSUE_ID.ToString(), dsData) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidIssueRefNo, null));
                    flgIsValidModel = false;
                }

                // Validating Defect Category
                if (oIssueList.issueHeader.DEFECT_CATEGORY_ID.HasValue)
                {
                    dsData = new DataSet();
                    // Two filters apply: the category must exist, and its DEFECT_TYPE must equal
                    // the Defect value. A category of any other type is reported as invalid.
                    CSQLManager.MakeParm(ref dsData, CEnumerator.DEFECT_CATEGORY_MASTER_mapper.DEFECT_CATEGORY_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oIssueList.issueHeader.DEFECT_CATEGORY_ID.Value.ToString());
                    CSQLManager.MakeParm(ref dsData, CEnumerator.DEFECT_CATEGORY_MASTER_mapper.DEFECT_TYPE.ToString(), CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.DefectManagement.DefectType.Defect).ToString());
                    if (dbMgr.GetRowCount(CEnumerator.DM_DB_OBJECT_NAMES.DEFECT_CATEGORY_MASTER.ToString(), CEnumerator.DEFECT_CATEGORY_MASTER_mapper.DEFECT_CATEGORY_ID.ToString(), dsData) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidDefectCategory, null));
                        flgIsValidModel = false;
                    }
                }
                
                // Validating Origin
                if (oIssueList.issueHeader.ORIGIN_ID.HasValue)
                {
                    dsData = new DataSet();
                    // An origin id passes only if a matching ORIGIN row exists. A missing id skips
                    // the check entirely.
                    CSQLManager.MakeParm(ref dsData, CEnumerator.ORIGIN_mapper.ORIGIN_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oIssueList.issueHeader.ORIGIN_ID.Value.ToString());
                    if (dbMgr.GetRowCount(CEnumerator.DM_DB_OBJECT_NAMES.ORIGIN.ToString(), CEnumerator.ORIGIN_mapper.ORIGIN_ID.ToString(), dsData) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidOrigin, null));
                        flgIsValidModel = false;
                    }
                }
                
                // Validating Order Area
                if (oIssueList.issueHeader.ORD_AREA_ID.HasValue)
                {
                    dsData = new DataSet();
                    // The filter includes ORDER_ID as well, so an area that exists but belongs to
                    // another order is rejected.
                    CSQLManager.MakeParm(ref dsData, CEnumerator.ORDER_AREA_mapper.ORD_AREA_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oIssueList.issueHeader.ORD_AREA_ID.Value.ToString());
                    CSQLManager.MakeParm(ref dsData, CEnumerator.ORDER_AREA_mapper.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oIssueList.issueHeader.ORDER_ID.Value.ToString());
                    if (dbMgr.GetRowCount(CEnumerator.DM_DB_OBJECT_NAMES.ORDER_AREA.ToString(), CEnumerator.ORDER_AREA_mapper.ORD_AREA_ID.ToString(), dsData) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidOrderArea, null));
                        flgIsValidModel = false;
                    }
                }
                
                // Validating Approver ID
                if (oIssueList.issueHeader.APPROVER.HasValue)
                {
                    // The approver id goes through the same user check used below for resolve,
                    // notification and closure users.
                    if (!utility.IsValidUser(oIssueList.issueHeader.APPROVER.Value))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidApprover, null));
                        flgIsValidModel = false;
                    }
                }

                // Validating Specialisation ID
                if (oIssueList.issueHeader.SPECIALISATION_ID.HasValue)
                {
                    // int.MinValue acts as a second "not set" marker next to a null value, so
                    // either form skips the lookup.
                    if (oIssueList.issueHeader.SPECIALISATION_ID != int.MinValue)
                    {
                        dsData = new DataSet();
                        CSQLManager.MakeParm(ref dsData, CEnumerator.IssueList.PROPERTYTYPE.SPECIALISATION_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oIssueList.issueHeader.SPECIALISATION_ID.Value.ToString());
                        if (dbMgr.GetRowCount(CEnumerator.DM_DB_OBJECT_NAMES.SPECIALISATION_MASTER.ToString(), CEnumerator.IssueList.PROPERTYTYPE.SPECIALISATION_ID.ToString(), dsData) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidSpecialisation, null));
                            flgIsValidModel = false;
                        }
                    }
                }

                // Validating Vendor ID
                if (oIssueList.issueHeader.VENDOR_ID.HasValue)
                {
                    if (oIssueList.issueHeader.VENDOR_ID != int.MinValue)
                    {
                        dsData = new DataSet();
                        // The vendor id is looked up in the ORIGIN table against its ORIGIN_ID
                        // column, the same table and column used for the origin check above.
                        CSQLManager.MakeParm(ref dsData, CEnumerator.ORIGIN_mapper.ORIGIN_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oIssueList.issueHeader.VENDOR_ID.Value.ToString());
                        if (dbMgr.GetRowCount(CEnumerator.DM_DB_OBJECT_NAMES.ORIGIN.ToString(), CEnumerator.ORIGIN_mapper.ORIGIN_ID.ToString(), dsData) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidVendor, null));
                            flgIsValidModel = false;
                        }
                    }
                }

                // Validating Component ID
                if (oIssueList.issueHeader.BOQ_ITEM_ID.HasValue)
                {
                    if (oIssueList.issueHeader.BOQ_ITEM_ID != int.MinValue)
                    {
                        dsData = new DataSet();
                        // The component must be a BOQ_ITEM_DTL row whose BOQ_ITEM_TYPE is Part; an
                        // item of another type fails.
                        CSQLManager.MakeParm(ref dsData, CEnumerator.BOQ_ITEM_DTL_mapper.BOQ_ITEM_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oIssueList.issueHeader.BOQ_ITEM_ID.Value.ToString());
                        CSQLManager.MakeParm(ref dsData, CEnumerator.BOQ_ITEM_DTL_mapper.BOQ_ITEM_TYPE.ToString(), CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.BOQItemType.Part).ToString());
                        if (dbMgr.GetRowCount(CEnumerator.DM_DB_OBJECT_NAMES.BOQ_ITEM_DTL.ToString(), CEnumerator.BOQ_ITEM_DTL_mapper.BOQ_ITEM_ID.ToString(), dsData) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidComponent, null));
                            flgIsValidModel = false;
                        }
                    }
                }

                // Validating Output
                if (oIssueList.issueHeader.PARENT_TASK_ID.HasValue)
                {
                    if (oIssueList.issueHeader.PARENT_TASK_ID != int.MinValue)
                    {
                        lstParams = new List<string>();
                        lstParams.Add(oIssueList.issueHeader.ORDER_ID.ToString());
                        lstParams.Add(oIssueList.issueHeader.PARENT_TASK_ID.ToString());
                        lstParams.Add("1");
                        dsData = new DataSet();
                        dsData = dbMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT, (int)CEnumerator.DefectManagement.Query.GetIssueTaskCountByParentTaskID, lstParams), false);
                        // If the query returns no table or no rows, no message is added and the
                        // parent task does not fail this check. Only a CNT below 1 (including an
                        // unparsable CNT, read as 0) fails.
                        if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(dsData.Tables[0].Rows[0]["CNT"].ToString(), out intCount);
                            if (intCount < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidParentTask, null));
                                flgIsValidModel = false;
                            }
                        }
                        // Resets the count before the task checks below reuse it.
                        intCount = -1;
                    }
                }

                // Validating Compliance Duration Type
                if (oIssueList.issueHeader.COMPLIANCE_DURATION_TYPE.HasValue)
                {
                    // Enum.IsDefined is given the int value, so only numbers declared in
                    // ComplianceDurationType pass. For example, 99 fails unless the enum declares
                    // that value.
                    if (!Enum.IsDefined(typeof(CEnumerator.DefectManagement.ComplianceDurationType), (int)oIssueList.issueHeader.COMPLIANCE_DURATION_TYPE.Value))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidComplianceDurationType, null));
                        flgIsValidModel = false;
                    }
                }

                // Validating User ID
                if (oIssueList.issueResolveUsers != null && oIssueList.issueResolveUsers.Count > 0)
                {
                    // More than one resolve user is reported, but the loop and duplicate check
                    // below still run, so each user is still validated.
                    if (oIssueList.issueResolveUsers.Count > 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.ResolveUsersCountExceeded, null));
                        flgIsValidModel = false;
                    }
                    for (int intCounter = 0; intCounter < oIssueList.issueResolveUsers.Count; intCounter++)
                    {
                        if (oIssueList.issueResolveUsers[intCounter].USER_ID.HasValue)
                        {
                            if (!utility.IsValidUser(oIssueList.issueResolveUsers[intCounter].USER_ID.Value))
                            {
                                // An unknown user clears the flag here without adding a message in
                                // this method.
                                flgIsValidModel = false;
                            }
                        }
                    }
                    // Duplicates are found by comparing the list size with the number of distinct
                    // USER_IDs. For example, [5, 5] gives 2 against 1 and fails. Two entries with
                    // no USER_ID also count as duplicates, because null values are equal under
                    // Distinct.
                    if (oIssueList.issueResolveUsers.Count != oIssueList.issueResolveUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.DuplicateResolveUsers, null));
                        flgIsValidModel = false;
                    }
                }
                // Follows the same pattern as resolve users but has no limit on how many
                // notification users may be given.
                if (oIssueList.issueNotificationUsers != null && oIssueList.issueNotificationUsers.Count > 0)
                {
                    for (int intCounter = 0; intCounter < oIssueList.issueNotificationUsers.Count; intCounter++)
                    {
                        if (oIssueList.issueNotificationUsers[intCounter].USER_ID.HasValue)
                        {
                            if (!utility.IsValidUser(oIssueList.issueNotificationUsers[intCounter].USER_ID.Value))
                            {
                                flgIsValidModel = false;
                            }
                        }
                    }
                    if (oIssueList.issueNotificationUsers.Count != oIssueList.issueNotificationUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.DuplicateNotificationUsers, null));
                        flgIsValidModel = false;
                    }
                }
                // Follows the same pattern for closure users: each id with a value must be a valid
                // user, and ids must be distinct.
                if (oIssueList.issueClosureUsers != null && oIssueList.issueClosureUsers.Count > 0)
                {
                    for (int intCounter = 0; intCounter < oIssueList.issueClosureUsers.Count; intCounter++)
                    {
                        if (oIssueList.issueClosureUsers[intCounter].USER_ID.HasValue)
                        {
                            if (!utility.IsValidUser(oIssueList.issueClosureUsers[intCounter].USER_ID.Value))
                            {
                                flgIsValidModel = false;
                            }
                        }
                    }
                    if (oIssueList.issueClosureUsers.Count != oIssueList.issueClosureUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.DuplicateClosureUsers, null));
                        flgIsValidModel = false;
                    }
                }

                // Validating IDOC ID
                if (oIssueList.issueDocuments != null && oIssueList.issueDocuments.Count > 0)
                {
                    // Entries without an IDOC_ID skip the existence lookup but still take part in
                    // the duplicate count below.
                    for (int intCounter = 0; intCounter < oIssueList.issueDocuments.Count; intCounter++)
                    {
                        if (oIssueList.issueDocuments[intCounter].IDOC_ID.HasValue)
                        {
                            dsData = new DataSet();
                            CSQLManager.MakeParm(ref dsData, CEnumerator.DOC_INFO_mapper.IDOC_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oIssueList.issueDocuments[intCounter].IDOC_ID.Value.ToString());
                            if (dbMgr.GetRowCount(CEnumerator.DM_DB_OBJECT_NAMES.DOC_INFO.ToString(), CEnumerator.DOC_INFO_mapper.IDOC_ID.ToString(), dsData) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidDocument, null));
                                flgIsValidModel = false;
                                // Stops at the first document that is not found, so at most one
                                // InvalidDocument message is added, however many documents are
                                // missing.
                                break;
                            }
                        }
                    }
                    // Compares the number of documents with the number of distinct IDOC_IDs, as
                    // for the user lists.
                    if (oIssueList.issueDocuments.Count != oIssueList.issueDocuments.Select(x => x.IDOC_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.DuplicateDocuments, null));
                        flgIsValidModel = false;
                    }
                }

                // Validating Task ID
                if (oIssueList.issueTasks != null && oIssueList.issueTasks.Count > 0)
                {
                    //To Validating all task ids are part of same Order
                    if (oIssueList.issueHeader.PARENT_TASK_ID.HasValue && oIssueList.issueHeader.PARENT_TASK_ID != int.MinValue)
                    {
                        // When a parent task is set, the tasks are counted against it. The
                        // parameters are the parent id and the task ids joined by commas. For
                        // example, tasks 10, 11 and 12 give "10,11,12", and CNT must equal 3.
                        lstParams = new List<string>();
                        lstParams.Add(oIssueList.issueHeader.PARENT_TASK_ID.ToString());
                        // String.Join writes a task with no TASK_ID as an empty item, so [10,
                        // null] becomes "10,".
                        lstParams.Add(String.Join(",", oIssueList.issueTasks.Select(x => x.TASK_ID).ToList()));
                        dsData = new DataSet();
                        dsData = dbMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT, (int)CEnumerator.DefectManagement.Query.GetIssueTaskCountByID, lstParams), false);
                        if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(dsData.Tables[0].Rows[0]["CNT"].ToString(), out intCount);
                            // The count must match the number of submitted tasks exactly. Fewer
                            // matches, as with one foreign task, give InvalidTasks.
                            if (intCount != oIssueList.issueTasks.Count)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidTasks, null));
                                flgIsValidModel = false;
                            }

                        }
                    }
                    else
                    {
                        // Without a parent task, the same count query used for the parent check is
                        // run with the order id, the comma-joined task ids and the flag "0". CNT
                        // must equal the task count.
                        lstParams = new List<string>();
                        lstParams.Add(oIssueList.issueHeader.ORDER_ID.ToString());
                        lstParams.Add(String.Join(",", oIssueList.issueTasks.Select(x => x.TASK_ID).ToList()));
                        lstParams.Add("0");
                        dsData = new DataSet();
                        dsData = dbMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT, (int)CEnumerator.DefectManagement.Query.GetIssueTaskCountByParentTaskID, lstParams), false);
                        if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(dsData.Tables[0].Rows[0]["CNT"].ToString(), out intCount);
                            if (intCount != oIssueList.issueTasks.Count)
                            {
                                // Uses a different message from the parent-task branch, so the
                                // caller can tell which rule rejected the tasks.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidIssueTasks, null));
                                flgIsValidModel = false;
                            }

                        }
                    }

                    //To Validate Work Order Category of each Task
                    for (int intCounter = 0; intCounter < oIssueList.issueTasks.Count; intCounter++)
                    {
                        // Each task id must match a WBS_DETAILS row whose IS_SUMMARY is 0. A
                        // summary task or an unknown id fails. Tasks without an id are skipped.
                        if (oIssueList.issueTasks[intCounter].TASK_ID.HasValue)
                        {
                            dsData = new DataSet();
                            CSQLManager.MakeParm(ref dsData, CEnumerator.WBS_DETAILS_mapper.IS_SUMMARY.ToString(), CEnumerator.DBManager.DataTypes.INT, "0");
                            CSQLManager.MakeParm(ref dsData, CEnumerator.WBS_DETAILS_mapper.TASK_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, oIssueList.issueTasks[intCounter].TASK_ID.Value.ToString());
                            if (dbMgr.GetRowCount(CEnumerator.DM_DB_OBJECT_NAMES.WBS_DETAILS.ToString(), CEnumerator.WBS_DETAILS_mapper.TASK_ID.ToString(), dsData) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.InvalidMSTask, null));
                                flgIsValidModel = false;
                                // Stops at the first bad task, so only one InvalidMSTask message
                                // is added.
                                break;
                            }
                        }
                    }
                    // Task ids must be distinct. This uses the same count-versus-distinct
                    // comparison as documents and users.
                    if (oIssueList.issueTasks.Count != oIssueList.issueTasks.Select(x => x.TASK_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.DuplicateTasks, null));
                        flgIsValidModel = false;
                    }
                }
                
                #region CustomeProperties

                //Validating Custom Properties
                if (oIssueList.customProperty != null && oIssueList.customProperty.Count > 0)
                {
                    // Custom properties were supplied, so they are converted into the save schema
                    // and run through the custom-property validator.
                    ccp = new CCustomProperties(ref moBaton);
                    dsSaveProperties = new DataSet();
                    dsData = new DataSet();
                    // The filter selects the GENEALOGY row whose OBJECT equals the numeric
                    // ISSUE_LIST code, sent as text, and whose LEVEL_NUMBER is -1. Its GENO_KEY
                    // becomes the object key for the properties.
                    CSQLManager.MakeParm(ref dsData, CEnumerator.GENEALOGY_mapper.OBJECT.ToString(), CEnumerator.DBManager.DataTypes.VARCHAR, ((int)CEnumerator.Objects.ISSUE_LIST).ToString());
                    CSQLManager.MakeParm(ref dsData, CEnumerator.GENEALOGY_mapper.LEVEL_NUMBER.ToString(), CEnumerator.DBManager.DataTypes.INT, "-1");
                    dbMgr.GetFieldValue(CEnumerator.DM_DB_OBJECT_NAMES.GENEALOGY.ToString(), CEnumerator.GENEALOGY_mapper.GENO_KEY.ToString(), ref noGntKey, dsData);
                    
                    //To Validate Save Custom Properties Schema
                    dsSaveProperties = ccp.GetSchemaSaveCustomProperties();
                    // The schema must have at least two tables, because INPUT_MAIN and
                    // INPUT_PROPERTIES are both read by name below. Otherwise validation ends here
                    // with Failure.
                    if (dsSaveProperties == null || dsSaveProperties.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, (int)CEnumerator.CustomProperties.MessageIndex.InvalidSchemaSaveProperties, null));
                        return CEnumerator.ReturnCode.Failure;
                    }

                    // Assiging values to Input_Main
                    drInput = null;
                    // Exactly one INPUT_MAIN row describes the owner. It holds the process id, the
                    // genealogy key as OBJECT_ID, ISSUE_LIST as OBJECT_TYPE and revision 0.
                    // PROCESS_ID.Value throws if the request has no process id, and the catch
                    // turns that into a message.
                    drInput = dsSaveProperties.Tables[CEnumerator.DB_TABLE_NAMES.INPUT_MAIN.ToString()].NewRow();
                    drInput[CEnumerator.PROCESS_REQUEST.PROCESS_ID.ToString()] = oIssueList.PROCESS_ID.Value;
                    drInput[CEnumerator.CustomProperties.INPUT.OBJECT_ID.ToString()] = noGntKey;
                    drInput[CEnumerator.CustomProperties.INPUT.OBJECT_TYPE.ToString()] = (int)CEnumerator.Objects.ISSUE_LIST;
                    drInput[CEnumerator.CustomProperties.INPUT.OBJECT_REV_NO.ToString()] = 0;
                    dsSaveProperties.Tables[CEnumerator.DB_TABLE_NAMES.INPUT_MAIN.ToString()].Rows.Add(drInput);

                    // Assiging values to Input_Properties
                    for (int intCounter = 0; intCounter < oIssueList.customProperty.Count; intCounter++)
                    {
                        drInput = null;
                        // Each supplied property becomes one INPUT_PROPERTIES row with the same
                        // process id, carrying CHAR_FIELD and CHAR_VALUE.
                        drInput = dsSaveProperties.Tables[CEnumerator.DB_TABLE_NAMES.INPUT_PROPERTIES.ToString()].NewRow();
                        drInput[CEnumerator.PROCESS_REQUEST.PROCESS_ID.ToString()] = oIssueList.PROCESS_ID;
                        drInput[CEnumerator.CustomProperties.INPUT.CHAR_FIELD.ToString()] = oIssueList.customProperty[intCounter].CHAR_FIELD;
                        drInput[CEnumerator.CustomProperties.INPUT.CHAR_VALUE.ToString()] = oIssueList.customProperty[intCounter].CHAR_VALUE;
                        // LOV_ID is written only when present; otherwise the column keeps whatever
                        // default NewRow gave it.
                        if (oIssueList.customProperty[intCounter].LOV_ID.HasValue)
                        {
                            drInput[CEnumerator.CustomProperties.INPUT.LOV_ID.ToString()] = oIssueList.customProperty[intCounter].LOV_ID;
                        }
                        dsSaveProperties.Tables[CEnumerator.DB_TABLE_NAMES.INPUT_PROPERTIES.ToString()].Rows.Add(drInput);
                    }
                    // Commits the added rows, so every row's RowState is Unchanged when the set is
                    // passed to the validator.
                    dsSaveProperties.AcceptChanges();

                    //To Validate Save Custom Properties
                    if (ccp.ValidateSaveCustomProperties(ref dsSaveProperties) == CEnumerator.ReturnCode.Failure)
                    {
                        // A custom-property failure returns at once, whatever the flag says.
                        // Messages from earlier non-fatal checks stay in moBaton.Messages.
                        return CEnumerator.ReturnCode.Failure;
                    }
                }
                else
                {
                    // No custom properties were supplied. The definitions for the same genealogy
                    // key are loaded instead, so that mandatory ones can be detected as missing.
                    ccp = new CCustomProperties(ref moBaton);
                    dsSaveProperties = new DataSet();
                    dsData = new DataSet();
                    CSQLManager.MakeParm(ref dsData, CEnumerator.GENEALOGY_mapper.OBJECT.ToString(), CEnumerator.DBManager.DataTypes.VARCHAR, ((int)CEnumerator.Objects.ISSUE_LIST).ToString());
                    CSQLManager.MakeParm(ref dsData, CEnumerator.GENEALOGY_mapper.LEVEL_NUMBER.ToString(), CEnumerator.DBManager.DataTypes.INT, "-1");
                    dbMgr.GetFieldValue(CEnumerator.DM_DB_OBJECT_NAMES.GENEALOGY.ToString(), CEnumerator.GENEALOGY_mapper.GENO_KEY.ToString(), ref noGntKey, dsData);

                    // Loads the ISSUE_LIST property definitions for the genealogy key with -1 as
                    // the third argument; the result replaces the empty dsSaveProperties.
                    ccp.GetCustomProperties(CEnumerator.Objects.ISSUE_LIST, noGntKey, -1, ref dsSaveProperties);

                    if (dsSaveProperties != null && dsSaveProperties.Tables.Count > 0 && dsSaveProperties.Tables[0].Rows.Count > 0)
                    {
                        // Any definition with IS_MANDATORY 1 and IS_OBSOLETE 0 means a required
                        // attribute was left out, since none were sent. Obsolete mandatory
                        // attributes are ignored.
                        if (dsSaveProperties.Tables[0].Select(CEnumerator.DM_DB_FILE_COLUMNS.IS_MANDATORY.ToString() + " = 1 AND " + CEnumerator.DM_DB_FILE_COLUMNS.IS_OBSOLETE.ToString() + " = 0").Length > 0)
                        {
                            lstParams = new List<string>();
                            // The first message parameter is the standard missing-attribute text;
                            // the comma-joined names follow as the second.
                            lstParams.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.ATTRIBUTES, (int)CEnumerator.Attributes.MessageIndex.Mandatory_Attribute_Missing, null));
                            // The message lists the CHAR_NAME of every row with IS_MANDATORY equal
                            // to 1 and IS_OBSOLETE equal to 0, joined by commas. For example, two
                            // such rows named A and B give "A,B" after the standard missing-attribute text.
                            lstParams.Add(String.Join(",", dsSaveProperties.Tables[0].AsEnumerable().Where(row => row.Field<int>(CEnumerator.DM_DB_FILE_COLUMNS.IS_MANDATORY.ToString()) == 1 && row.Field<int>(CEnumerator.DM_DB_FILE_COLUMNS.IS_OBSOLETE.ToString()) == 0).Select(row => row.Field<string>(CEnumerator.DM_DB_FILE_COLUMNS.CHAR_NAME.ToString())).ToArray()));
                            // Both parameters are combined through the Custom_Message entry, and
                            // validation then ends with Failure.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ATTRIBUTES,(int) CEnumerator.Attributes.MessageIndex.Custom_Message, lstParams));
                            return CEnumerator.ReturnCode.Failure;
                        }
                    }
                }


                #endregion CustomeProperties

                #endregion Validating Input

                // Reaching here means no fatal check stopped the call. The result is Success only
                // if no other check cleared the flag.
                if (flgIsValidModel)
                {
                    returnValue = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed into the message. returnValue is still Failure
                // here, because Success is set only on the last line of the try block.
                messageParams = new List<string>();
                messageParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DM, (int)CEnumerator.DefectManagement.MessageIndex.ExcValidaatingCreateIssue, messageParams));

            }
            finally
            {
                // Runs on every exit, including the early returns inside try, so each entry
                // diagnosis is matched by an exit.
                diagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                diagnostics = null;
                dbMgr = null;
                messageParams = null;
                utility = null;
                dsData = null;
            }

            // Gives Success only when no check failed and no exception occurred; otherwise
            // Failure, with details in moBaton.Messages.
            return returnValue;
        }

        #endregion ValidateCreateIssue
    }
}
