/*
 * Decides whether a snag list may be created, returning SUCCESS only when every check passes and
 * NONE in every other case. Checks that make any later step pointless return at once: a null list,
 * an unknown order, refused create access, a bad custom property schema or failed custom property
 * validation, and missing mandatory properties. Other checks record an error in moBaton.Messages,
 * clear a shared validity flag and carry on, so one call can report several problems. The flag,
 * the reused DataSet and the count variable are shared across all the checks, which run in a fixed
 * order inside one try block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;

using System.Threading.Tasks;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_SQLBank;
using System.Web.Util;
using System.Security.Policy;
using static Wrench_Shared.CEnumerator.DBManager;
using STANDARD = Wrench_Shared.CEnumerator.DefectManagement.DefectStatus.STANDARD;
using DefectManagement = Wrench_DataContract.DefectManagement;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region "Task Management"


        /// <summary>
        /// Validate Create Snag
        /// </summary>
        /// <param name="oSnagList">Snag List</param>
        /// <returns>Validation result</returns>
        public CEnumerator.ReturnCode ValidateCreateSnag(DefectManagement.Snaglist oSnagList)
        {
            // Starts as NONE and is set to SUCCESS only at the very end, so every early return,
            // including the one from the catch block, reports NONE.
            CEnumerator.ReturnCode tRetValue = CEnumerator.ReturnCode.NONE;
            // The IN trace is written at the start of the try block and the OUT trace in finally,
            // so every exit path is bracketed, including the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            String sErrMsg = String.Empty;

            List<string> oErrorList = null;
            CUtility oUtility = new(ref moBaton);
            DataSet ods = null;
            // Cleared by each non-fatal check that fails; it is read only after the finally block,
            // so an early return skips it.
            bool bIsValid = true;
            List<string> oLstInputParameters = null;
            // Holds the CNT column read back from task queries; -1 marks "not read yet". A failed
            // TryParse leaves it at 0.
            int iCnt = -1;

            CCustomProperties oCustomProp;
            DataSet inputDs = new DataSet();
            DataRow oDatarow = null;
            // Filled from the GENEALOGY lookup further down and used as the object id when custom
            // properties are checked or fetched.
            int iGenoKey = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);

                // Instantiate business object class objects
                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);

                #region input master validation
                // A null list cannot be checked further, so message 2 is added and NONE is
                // returned at once.
                if (oSnagList == null)
                {
                    moBaton.Messages.Add
                    (
                        CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 2),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR,
                        null, CEnumerator.ReturnCode.NONE
                    );
                    return tRetValue;
                }

                ods = new DataSet();
                // snagHeader and ORDER_ID are read here without a null check; a null header or a
                // null ORDER_ID throws, and the catch block turns that into the generic message 1.
                CSQLManager.MakeParm(ref ods, SnagListFields.ORDER_ID, DataTypes.NUMERIC, oSnagList.snagHeader.ORDER_ID.Value.ToString(), DBOperators.EQUALS);
                // The order must exist in ORDER_MASTER; later lookups are scoped by this order id,
                // so a missing order stops validation at once.
                if (oDBManager.GetRowCount("ORDER_MASTER", SnagListFields.ORDER_ID, ods) <= 0)
                {
                    moBaton.Messages.Add
                    (
                        CMsgManager.GetMessage(CEnumerator.Modules.ORDER_MASTER, 11),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                    );
                    return tRetValue;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);

                // Unlike the other fatal checks, a refusal here returns NONE without adding a
                // message in this method.
                if (oSecurity.CheckSecurity(
                            eObjectType: CEnumerator.Objects.SNAG_LIST,
                            iObjectId: oSnagList.snagHeader.ORDER_ID.Value,
                            eSecurityType: CEnumerator.SnagList.Security.CREATE,
                            sLoginName: moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                {
                    return tRetValue;
                }

                // Check if snag exists with SnagRefNo
                ods = new DataSet();
                // The reference number is only unique within an order: both the SNAG_REF_NO and
                // the ORDER_ID parameters go into the same DataSet, so the count covers SNAG_HDR
                // rows that match both.
                CSQLManager.MakeParm(ref ods, CEnumerator.DefectManagement.DefectFields.SNAG_REF_NO, CEnumerator.DBManager.DataTypes.STRING, oSnagList.snagHeader.SNAG_REF_NO.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(oDataSet: ref ods, strParameter: SnagListFields.ORDER_ID, oDataType: DataTypes.NUMERIC, strValue: oSnagList.snagHeader.ORDER_ID.Value.ToString(), oDBOperator: DBOperators.EQUALS);
                // Any existing row counts as a duplicate. Validation goes on so that other
                // problems are reported too.
                if (oDBManager.GetRowCount("SNAG_HDR", "SNAG_ID", ods) > 0)
                {
                    moBaton.Messages.Add
                    (
                        CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 12),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                    );
                    bIsValid = false;
                }


                // validate master references ( } i.e., DEFECT_CATEGORY_CODE, SHIFT_ID, AREA_ID }
                // master references like category,origin, area must be defect management specific ie _TYPE is 0
                if (oSnagList.snagHeader.DEFECT_CATEGORY_ID != null)
                {
                    ods = new DataSet();
                    CSQLManager.MakeParm(ref ods, SnagListFields.DEFECT_CATEGORY_ID, DataTypes.NUMERIC, oSnagList.snagHeader.DEFECT_CATEGORY_ID.Value.ToString(), DBOperators.EQUALS);
                    // The category must also have DEFECT_TYPE equal to CConstantCommon.ONE, so a
                    // category id that exists with another type is rejected just like an unknown
                    // one.
                    CSQLManager.MakeParm(ref ods, SnagListFields.DEFECT_TYPE, DataTypes.NUMERIC, CConstantCommon.ONE.ToString(), DBOperators.EQUALS);
                    if (oDBManager.GetRowCount(Table.DEFECT_CATEGORY_MASTER, SnagListFields.DEFECT_CATEGORY_ID, ods) < CConstantCommon.ONE)
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 13),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }
                }
                if (oSnagList.snagHeader.ORIGIN_ID != null)
                {
                    ods = new DataSet();
                    CSQLManager.MakeParm(ref ods, SnagListFields.ORIGIN_ID, DataTypes.NUMERIC, oSnagList.snagHeader.ORIGIN_ID.Value.ToString(), DBOperators.EQUALS);
                    if (oDBManager.GetRowCount(Table.ORIGIN, SnagListFields.ORIGIN_ID, ods) < CConstantCommon.ONE)
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 14),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }
                }
                if (oSnagList.snagHeader.ORD_AREA_ID != null)
                {
                    ods = new DataSet();
                    CSQLManager.MakeParm(ref ods, SnagListFields.ORD_AREA_ID, DataTypes.NUMERIC, oSnagList.snagHeader.ORD_AREA_ID.Value.ToString(), DBOperators.EQUALS);
                    // The area is scoped to the order: an ORD_AREA_ID that exists only under a
                    // different ORDER_ID gives a count of 0 and message 15.
                    CSQLManager.MakeParm(ref ods, SnagListFields.ORDER_ID, DataTypes.NUMERIC, oSnagList.snagHeader.ORDER_ID.Value.ToString(), DBOperators.EQUALS);
                    if (oDBManager.GetRowCount(Table.ORDER_AREA, SnagListFields.ORD_AREA_ID, ods) < CConstantCommon.ONE)
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 15),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }
                }

                if (oSnagList.snagHeader.APPROVER != null)
                {
                    ods = new DataSet();
                    CSQLManager.MakeParm(ref ods, SnagListFields.USER_ID, DataTypes.NUMERIC, oSnagList.snagHeader.APPROVER.ToString(), DBOperators.EQUALS);
                    // The approver is checked through CUtility.IsValidUser rather than by a row
                    // count.
                    if (!oUtility.IsValidUser(oSnagList.snagHeader.APPROVER.Value))
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 21),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;
                    }

                }

                // Int32.MinValue is treated the same as null here, meaning "not supplied", so such
                // a value skips the check.
                if (oSnagList.snagHeader.SPECIALISATION_ID != null && oSnagList.snagHeader.SPECIALISATION_ID != Int32.MinValue)
                {
                    ods = new DataSet();
                    CSQLManager.MakeParm(ref ods, SnagListFields.SPECIALISATION_ID, DataTypes.NUMERIC, oSnagList.snagHeader.SPECIALISATION_ID.Value.ToString(), DBOperators.EQUALS);
                    if (oDBManager.GetRowCount(Table.SPECIALISATION_MASTER, SnagListFields.SPECIALISATION_ID, ods) < CConstantCommon.ONE)
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 123),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }
                }

                if (oSnagList.snagHeader.VENDOR_ID != null && oSnagList.snagHeader.VENDOR_ID != Int32.MinValue)
                {
                    ods = new DataSet();
                    // The vendor id is looked up in the origin table, in its ORIGIN_ID column, and
                    // a count below one adds message 124.
                    CSQLManager.MakeParm(ref ods, SnagListFields.ORIGIN_ID, DataTypes.NUMERIC, oSnagList.snagHeader.VENDOR_ID.Value.ToString(), DBOperators.EQUALS);
                    if (oDBManager.GetRowCount(Table.ORIGIN, SnagListFields.ORIGIN_ID, ods) < CConstantCommon.ONE)
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 124),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }
                }

                if (oSnagList.snagHeader.BOQ_ITEM_ID != null && oSnagList.snagHeader.BOQ_ITEM_ID != Int32.MinValue)
                {
                    ods = new DataSet();
                    CSQLManager.MakeParm(ref ods, DefectFields.BOQ_ITEM_ID, DataTypes.NUMERIC, oSnagList.snagHeader.BOQ_ITEM_ID.Value.ToString(), DBOperators.EQUALS);
                    // The BOQ item must also have BOQ_ITEM_TYPE equal to CConstantCommon.ONE.
                    CSQLManager.MakeParm(ref ods, DefectFields.BOQ_ITEM_TYPE, DataTypes.NUMERIC, CConstantCommon.ONE.ToString(), DBOperators.EQUALS);
                    if (oDBManager.GetRowCount(Table.BOQ_ITEM_DTL, DefectFields.BOQ_ITEM_ID, ods) < CConstantCommon.ONE)
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 125),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }
                }

                if (oSnagList.snagHeader.PARENT_TASK_ID != null && oSnagList.snagHeader.PARENT_TASK_ID != Int32.MinValue)
                {
                    // The parameters go to the VALIDATE_SNAG_PARENT_TASK query in order: order id,
                    // parent task id, then the flag "1". The same query is called again later with
                    // a task id list and the flag "0".
                    oLstInputParameters = new List<string>();
                    oLstInputParameters.Add(oSnagList.snagHeader.ORDER_ID.ToString());
                    oLstInputParameters.Add(oSnagList.snagHeader.PARENT_TASK_ID.ToString());
                    oLstInputParameters.Add("1");
                    ods = new DataSet();
                    //Sql
                    ods = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, (int)CEnumerator.TaskManagement.SQL.VALIDATE_SNAG_PARENT_TASK, oLstInputParameters), false);
                    // If the query returns no table or no row, no error is raised. A CNT that
                    // cannot be parsed becomes 0, which fails the "< 1" test.
                    if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(ods.Tables[0].Rows[0]["CNT"].ToString(), out iCnt);
                        if (iCnt < 1)
                        {
                            moBaton.Messages.Add
                            (
                                CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 126),
                                "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                            );
                            bIsValid = false;

                        }
                    }
                    // Reset so that the value read here cannot be mistaken for a result of the
                    // later task queries.
                    iCnt = -1;
                }

                if (oSnagList.snagHeader.COMPLIANCE_DURATION_TYPE != null)
                {
                    // The value is cast to int before Enum.IsDefined, so any number that is not a
                    // declared ComplianceDurationType member is rejected.
                    if (!Enum.IsDefined(typeof(CEnumerator.DefectManagement.ComplianceDurationType), (int)oSnagList.snagHeader.COMPLIANCE_DURATION_TYPE.Value))
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 129),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }
                }

                #endregion input master validation

                #region snag resolve user validation
                // snagResolveUser validation
                if (oSnagList.snagResolveUsers != null && oSnagList.snagResolveUsers.Count > 0)
                {
                    // At most one resolve user is allowed. Two or more add message 121, but each
                    // entry is still checked below.
                    if (oSnagList.snagResolveUsers.Count > 1)
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 121),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }

                    for (int i = 0; i < oSnagList.snagResolveUsers.Count; i++)
                    {
                        // A null USER_ID skips the lookup. An invalid user clears the flag without
                        // adding a message in this method.
                        if (oSnagList.snagResolveUsers[i].USER_ID != null && !oUtility.IsValidUser(oSnagList.snagResolveUsers[i].USER_ID.Value))
                        {
                            bIsValid = false;
                        }
                    }

                    // Duplicates are found by comparing the count with the count of distinct
                    // USER_ID values. For example, users 5, 7, 5 give 3 against 2, so message 26
                    // is added. Two null USER_IDs also count as one distinct value and are
                    // reported as duplicates.
                    if (oSnagList.snagResolveUsers.Count
                            != oSnagList.snagResolveUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 26),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }

                }

                if (oSnagList.snagNotificationUsers != null && oSnagList.snagNotificationUsers.Count > 0)
                {
                    // Notification users follow the same rules as resolve users, except that there
                    // is no limit on how many there are. Duplicates add message 27.
                    for (int i = 0; i < oSnagList.snagNotificationUsers.Count; i++)
                    {
                        if (oSnagList.snagNotificationUsers[i].USER_ID != null && !oUtility.IsValidUser(oSnagList.snagNotificationUsers[i].USER_ID.Value))
                        {
                            bIsValid = false;
                        }
                    }
                    if (oSnagList.snagNotificationUsers.Count
                            != oSnagList.snagNotificationUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 27),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }
                }

                if (oSnagList.snagClosureUsers != null && oSnagList.snagClosureUsers.Count > 0)
                {
                    // Closure users follow the same rules as notification users. Duplicates add
                    // message 28.
                    for (int i = 0; i < oSnagList.snagClosureUsers.Count; i++)
                    {
                        if (oSnagList.snagClosureUsers[i].USER_ID != null && !oUtility.IsValidUser(oSnagList.snagClosureUsers[i].USER_ID.Value))
                        {
                            bIsValid = false;
                        }
                    }
                    if (oSnagList.snagClosureUsers.Count
                            != oSnagList.snagClosureUsers.Select(x => x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 28),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }
                }


                // snag document validation
                if (oSnagList.snagDocuments != null && oSnagList.snagDocuments.Count > 0)
                {
                    // Each document with a non-null IDOC_ID must exist in DOC_INFO. The loop stops
                    // at the first missing one, so message 19 appears at most once.
                    for (int i = 0; i < oSnagList.snagDocuments.Count; i++)
                    {
                        if (oSnagList.snagDocuments[i].IDOC_ID != null)
                        {
                            ods = new DataSet();
                            CSQLManager.MakeParm(ref ods, SnagListFields.IDOC_ID, DataTypes.NUMERIC, oSnagList.snagDocuments[i].IDOC_ID.Value.ToString(), DBOperators.EQUALS);
                            if (oDBManager.GetRowCount(Table.DOC_INFO, SnagListFields.IDOC_ID, ods) < CConstantCommon.ONE)
                            {
                                moBaton.Messages.Add
                                (
                                    CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 19),
                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                                );
                                bIsValid = false;
                                break;
                            }
                        }
                    }
                    // Duplicate document ids are checked even when the existence loop has already
                    // failed, so messages 19 and 29 can both appear.
                    if (oSnagList.snagDocuments.Count
                            != oSnagList.snagDocuments.Select(x => x.IDOC_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 29),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }

                }

                #endregion snag resolve user validation

                #region snag task validation

                // task validation
                if (oSnagList.snagTasks != null && oSnagList.snagTasks.Count > 0)
                {
                    // The same Int32.MinValue sentinel as above decides between the two task
                    // queries: one scoped to the parent task, the other scoped to the order.
                    if (oSnagList.snagHeader.PARENT_TASK_ID != null && oSnagList.snagHeader.PARENT_TASK_ID != Int32.MinValue)
                    {
                        oLstInputParameters = new List<string>();
                        oLstInputParameters.Add(oSnagList.snagHeader.PARENT_TASK_ID.ToString());
                        // The task ids are joined with commas, and a null TASK_ID becomes an empty
                        // item. For example, tasks 10, 11 and 12 give "10,11,12".
                        oLstInputParameters.Add(string.Join(",", oSnagList.snagTasks.Select(x => x.TASK_ID).ToList()));

                        ods = new DataSet();
                        //Sql
                        ods = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, (int)CEnumerator.TaskManagement.SQL.VALIDATE_SNAG_TASK, oLstInputParameters), false);
                        if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(ods.Tables[0].Rows[0]["CNT"].ToString(), out iCnt);
                            // Every listed task must be counted. If 3 tasks are sent and CNT is 2,
                            // message 131 is added. If the query returns no rows, no error is
                            // raised and iCnt keeps its earlier value.
                            if (iCnt != oSnagList.snagTasks.Count)
                            {
                                moBaton.Messages.Add
                                (
                                    CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 131),
                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                                );
                                bIsValid = false;

                            }
                        }

                    }
                    else
                    {
                        // TAsk should not be part of any other Snag
                        oLstInputParameters = new List<string>();
                        oLstInputParameters.Add(oSnagList.snagHeader.ORDER_ID.ToString());
                        oLstInputParameters.Add(string.Join(",", oSnagList.snagTasks.Select(x => x.TASK_ID).ToList()));
                        // The flag "0" makes this a different use of the parent task query: here
                        // it gets the order id and the task id list. A CNT that differs from the
                        // number of tasks adds message 132.
                        oLstInputParameters.Add("0");

                        ods = new DataSet();
                        //Sql
                        ods = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TASK, (int)CEnumerator.TaskManagement.SQL.VALIDATE_SNAG_PARENT_TASK, oLstInputParameters), false);
                        if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(ods.Tables[0].Rows[0]["CNT"].ToString(), out iCnt);
                            if (iCnt != oSnagList.snagTasks.Count)
                            {
                                moBaton.Messages.Add
                                (
                                    CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 132),
                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                                );
                                bIsValid = false;

                            }
                        }

                    }

                    // Each task must exist in WBS_DETAILS with IS_SUMMARY = 0, which rules out
                    // summary rows. The loop stops at the first failure, so message 127 appears at
                    // most once.
                    for (int i = 0; i < oSnagList.snagTasks.Count; i++)
                    {
                        if (oSnagList.snagTasks[i].TASK_ID != null)
                        {
                            ods = new DataSet();
                            CSQLManager.MakeParm(ref ods, "IS_SUMMARY", DataTypes.NUMERIC, "0", DBOperators.EQUALS);

                            CSQLManager.MakeParm(oDataSet: ref ods, strParameter: DefectFields.TASK_ID, oDataType: DataTypes.NUMERIC, strValue: oSnagList.snagTasks[i].TASK_ID.Value.ToString(), oDBOperator: DBOperators.EQUALS);
                            if (oDBManager.GetRowCount(Table.WBS_DETAILS, DefectFields.TASK_ID, ods) < CConstantCommon.ONE)
                            {
                                moBaton.Messages.Add
                                (
                                    CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 127),
                                    "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                                );
                                bIsValid = false;
                                break;
                            }
                        }
                    }
                    // As with documents, the duplicate test runs whatever the loop above found.
                    // Repeated ids, such as 10, 10, add message 128.
                    if (oSnagList.snagTasks.Count
                            != oSnagList.snagTasks.Select(x => x.TASK_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 128),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        bIsValid = false;

                    }

                }

                #endregion snag task validation

                // The GENO_KEY of the SNAG_LIST object at LEVEL_NUMBER -1 is looked up on every
                // path, because both custom property branches below need it as the object id.
                ods = new DataSet();
                CSQLManager.MakeParm(ref ods, "OBJECT", DataTypes.STRING, ((int)CEnumerator.Objects.SNAG_LIST).ToString(), DBOperators.EQUALS);
                CSQLManager.MakeParm(ref ods, "LEVEL_NUMBER", DataTypes.NUMERIC, "-1", DBOperators.EQUALS);
                oDBManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iGenoKey, ods);

                #region CustomProperties Validation
                // When properties are supplied they are checked against the schema. When none are
                // supplied, the code instead checks whether any property is required.
                if (oSnagList.customProperty != null && oSnagList.customProperty.Count > 0)
                {
                    oCustomProp = new(ref moBaton);
                    inputDs = new();
                    inputDs = oCustomProp.GetSchemaSaveCustomProperties();

                    // The schema must contain at least two tables, INPUT_MAIN and
                    // INPUT_PROPERTIES, which are filled below. Otherwise message 2 is added and
                    // NONE is returned.
                    if (inputDs == null || inputDs.Tables.Count < 2)
                    {
                        moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 2), //Invalid input dataset
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                        );
                        return tRetValue;
                    }

                    DataRow drMain = null;
                    // INPUT_MAIN gets exactly one row: the process, the genealogy key as the
                    // object id, the SNAG_LIST object type and revision zero. PROCESS_ID.Value
                    // throws if the process id is null, and that ends up in the catch block.
                    drMain = inputDs.Tables["INPUT_MAIN"].NewRow();
                    drMain["PROCESS_ID"] = oSnagList.PROCESS_ID.Value;
                    drMain["OBJECT_ID"] = iGenoKey;
                    drMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.SNAG_LIST;
                    drMain["OBJECT_REV_NO"] = CConstantCommon.ZERO;

                    inputDs.Tables["INPUT_MAIN"].Rows.Add(drMain);

                    // One INPUT_PROPERTIES row is added per supplied property, each tagged with
                    // the same PROCESS_ID as the main row.
                    for (int i = 0; i < oSnagList.customProperty.Count; i++)
                    {
                        //put into properties table
                        oDatarow = inputDs.Tables["INPUT_PROPERTIES"].NewRow();
                        oDatarow["PROCESS_ID"] = oSnagList.PROCESS_ID;
                        oDatarow["CHAR_FIELD"] = oSnagList.customProperty[i].CHAR_FIELD;
                        oDatarow["CHAR_VALUE"] = oSnagList.customProperty[i].CHAR_VALUE;
                        // LOV_ID is written only when it is present; otherwise the column keeps
                        // the default of the new row.
                        if (oSnagList.customProperty[i].LOV_ID != null)
                        {
                            oDatarow["LOV_ID"] = oSnagList.customProperty[i].LOV_ID;
                        }
                        inputDs.Tables["INPUT_PROPERTIES"].Rows.Add(oDatarow);
                    }
                    // The rows are committed, so their RowState is Unchanged before the DataSet is
                    // passed by ref to the validator.
                    inputDs.AcceptChanges();
                    // The validator's own messages are kept and this method returns at once.
                    // ValidateSaveCustomProperties refuses with Fail, never NONE: compared as ValidateUpdateSnag (CDefectManagement.ValidateUpdateSnag) does
                    if (oCustomProp.ValidateSaveCustomProperties(ref inputDs) == CEnumerator.ReturnCode.Error)
                    {
                        return tRetValue;
                    }

                }
                else
                {
                    oCustomProp = new(ref moBaton);

                    // With no properties supplied, the definitions are fetched for the SNAG_LIST
                    // object, keyed by the genealogy key with revision -1.
                    DataSet propertyList = new();

                    oCustomProp.GetCustomProperties(eObjectType: CEnumerator.Objects.SNAG_LIST, iObjectId: iGenoKey, iObjectRevNo: -1, oDsCustomProperty: ref propertyList);
                    if (propertyList != null && propertyList.Tables.Count > 0 && propertyList.Tables[0].Rows.Count > 0)
                    {
                        // The error is raised only if at least one definition is mandatory and not
                        // obsolete. A list of optional or obsolete properties passes.
                        if (propertyList.Tables[0].Select(string.Format("{0} = 1 AND {1} = 0", "IS_MANDATORY", "IS_OBSOLETE")).Length > 0)
                        {

                            oLstInputParameters = new List<string>();
                            oLstInputParameters.Add((string)CMsgManager.GetMessage(CEnumerator.Modules.OOA, 87)); //Category
                            // The message gets two inputs: a label taken from the OOA message
                            // bank, and a comma-separated list of CHAR_NAME values from rows whose
                            // IS_MANDATORY is 1.
                            oLstInputParameters.Add(string.Join(",", propertyList.Tables[0].AsEnumerable().Where(row => row.Field<Int32>("IS_MANDATORY") == 1).Select(row => row.Field<String>("CHAR_NAME")).ToArray()));

                            moBaton.Messages.Add
                            (
                                CMsgManager.GetMessage(CEnumerator.Modules.OOA, 21, oLstInputParameters),
                                "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                            );
                            // Missing mandatory properties end validation at once with NONE,
                            // whatever the earlier checks found.
                            return tRetValue;

                        }
                    }
                }
                #endregion CustomProperties Validation


            }
            catch (Exception ex)
            {
                // Any exception is reported as message 1 carrying the exception text, and NONE is
                // returned. The finally block still writes the OUT trace.
                oErrorList = new List<string>();
                oErrorList.Add(ex.Message);
                moBaton.Messages.Add
                (
                    CMsgManager.GetMessage(CEnumerator.Modules.SNAG, 1, oErrorList),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.NONE
                );
                return tRetValue;
            }
            finally
            {
                // Runs on every exit, including each early return. It writes the closing trace and
                // releases the local references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiagnostics = null;
                oDBManager = null;
                oErrorList = null;
                oUtility = null;
                ods = null;
            }

            // Reached only when no check returned early and no exception was thrown. SUCCESS then
            // depends only on whether any non-fatal check cleared the flag.
            if (bIsValid)
            {
                tRetValue = CEnumerator.ReturnCode.SUCCESS;
            }

            return tRetValue;
        }

        #endregion "Task Management"
    }
}
