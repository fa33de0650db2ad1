/*
 * Checks a requested snag update against the stored snag, its order's settings, several lookup
 * tables and the current user's assignments before anything is written. The snag's status,
 * creator, approver and order are read once, and then a long series of checks runs over the header
 * fields, the resolve, notification and closure user lists, documents, linked tasks and custom
 * properties. A check that fails either clears a shared validity flag, so that later checks still
 * run and add their messages, or returns Error at once. The method returns Ok only when every
 * check passes and no exception is thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Data;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_FileManager;

namespace PelvaNix
{
    /// <summary>
    /// This class contains the business logic methods 
    /// related to defect management.
    /// </summary>
    public partial class CDefectManagement
    {
        #region " Public method(s) "

        /// <summary>
        /// Validate method for Update Snag which validates
        /// the detail of SNAG before it is updated into database.
        /// </summary>
        /// <param name="oSnagList"> SnagList is a Input</param>
        /// <returns> Standard ReturnCode (enum) is a Output which is 
        /// (-1) : For Error. (1) : For OK.</returns>
        public CEnumerator.ReturnCode ValidateUpdateSnag(Wrench_DataContract.DefectManagement.Snaglist oSnagList)
        {
            // Starts as Error and becomes Ok only at the end of the try block when bValid is still
            // true. Every early return, and the catch path, therefore reports Error.
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Error;

            // Diagnostics
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Paired with the Stop call in the finally block, so a stop is recorded on every exit
            // path, including early returns and caught exceptions.
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

            // Created inside the try block. Several later branches replace it with a new instance
            // before running their own queries.
            CDBManager oDBManager = null;

            // Filled only in the catch block, where it carries the exception text as the message
            // parameter.
            List<string> lstMsgParms = null;
            List<string> parms = null;

            CUtility oUtility = new CUtility(ref moBaton);

            DataSet oGetSnagDetailsDataSet = null;

            // Collects the outcome of the checks that do not return early. Each failure sets it to
            // false, and checking continues so that one call can report several problems.
            bool bValid = true;
            // Stays -1 until it is parsed from the stored SNAG_STATUS column. It drives the
            // closed-snag rules, the block for status other than 1, and the reassignment rule for
            // statuses 2 and 3.
            int iSnagStatus = -1;
            // Counts SaveNew rows in a resolve or closure user list. It is reset to -1 before each
            // list is counted.
            int iOpeationIdCountNew = -1;
            // Counts Save rows in the same list as iOpeationIdCountNew and is compared with it in
            // the stored-row tests.
            int iOpeationIdCount = -1;
            // Receives GENO_KEY from GENEALOGY in the mandatory custom property path. It is then
            // passed on to CheckMandatoryCustomProperties.
            int iCounter = -1;

            // Holds a comma-joined list of user ids. The list is passed as the first parameter of
            // a generated query.
            string sTplSeqnce = string.Empty;

            List<Wrench_DataContract.Utilities.SQL> ocolSQL = null;

            // Scratch result set, reused by the parent task and linked task queries.
            DataSet dsEndUserMilestones;
            // Scratch parameter list for CSQLManager.GetSQL. It is rebuilt before every generated
            // query and does not only hold parent task ids.
            List<string> lstParentTaskIds;
            // Receives the CNT column of task queries. It is reset to -1 after each use so a stale
            // count cannot leak into the next comparison.
            int iTaskListRowCount = -1;

            //Start: Custom Properties
            CCustomProperties oCustomProperties = null;
            // Replaced with the schema dataset from CCustomProperties when custom properties are
            // sent.
            DataSet dsinput = new DataSet();
            DataRow drInputparam = null;
            string sSearchFilter = string.Empty;
            //End: Custom Properties


            try
            {
                // A null request fails before any database work, so oDBManager is never created on
                // this path.
                if (oSnagList == null)//check whether oSnagList is null or empty
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 2), "", -1, -1, "", 1, null);
                    return iReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                parms = new List<string>();
                // SNAG_ID.Value throws if SNAG_ID is null, and a null snagHeader throws as well.
                // Either exception ends in the catch block and becomes message 1 with the
                // exception text.
                parms.Add(oSnagList.snagHeader.SNAG_ID.Value.ToString());
                // Get SnagStatus for current snag
                oGetSnagDetailsDataSet = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DefectMgt, 7, parms), "SNAG_STATUS,CREATED_BY,APPROVER,ORDER_ID"), false);
                // Every later step reads Rows[0] of this result, so this guard must come before
                // any of them.
                if ((oGetSnagDetailsDataSet == null) || (oGetSnagDetailsDataSet.Tables.Count < 1) || (oGetSnagDetailsDataSet.Tables[0].Rows.Count < 1))
                {
                    //No snag with snagId
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 3), "", -1, -1, "", 1, null);
                    return iReturnCode;
                }

                // TryParse sets its out value to 0 when parsing fails. A DBNull ORDER_ID or
                // APPROVER renders as an empty string, so ordId or iApprover ends up 0, not -1.
                int ordId = -1;
                int iApprover = -1;
                Int32.TryParse(oGetSnagDetailsDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out ordId);
                Int32.TryParse(oGetSnagDetailsDataSet.Tables[0].Rows[0]["APPROVER"].ToString(), out iApprover);
                DataSet dsOrderSetting = new DataSet();
                // A filter on ORDER_ID equal to the stored order id. It is used only for the order
                // setting lookup that follows.
                CSQLManager.MakeParm(ref dsOrderSetting, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, ordId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                int orderSetting_reassignSnagToBeRectified = 0;
                // Only the value 1 counts as the setting being on. Every check below compares
                // against 1 exactly.
                oDBManager.GetFieldValue("ORDER_SETTINGS", "ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG", ref orderSetting_reassignSnagToBeRectified, dsOrderSetting);

                // Validate hard point security
                DataSet dsCheck = new DataSet();
                // The stored approver skips the whole hard point block and goes straight to the
                // status checks.
                if (iApprover != moBaton.iUserId)
                {
                    dsCheck = new DataSet();
                    CSQLManager.MakeParm(ref dsCheck, "SNAG_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.SNAG_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref dsCheck, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // Users listed in SNAG_CLOSURE_USERS for this snag also skip the block. Only
                    // other users face the two rules below.
                    if (oDBManager.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", dsCheck) < 1)
                    {

                        // for any order settings set to true return error if snagStatus is not to be closed/rectified
                        if (orderSetting_reassignSnagToBeRectified != 1 && Convert.ToInt32(oGetSnagDetailsDataSet.Tables[0].Rows[0]["SNAG_STATUS"]) != 1)
                        {
                            // Message 101 is added and validation continues, so later messages are
                            // still gathered.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 101), "", -1, -1, "", 1, null);
                            bValid = false;
                        }
                        // for any order settings set to true return error even if snagStatus is not to be closed/rectified but is created by the given user (Front End to Target User)
                        else if (orderSetting_reassignSnagToBeRectified != 1 && Convert.ToInt32(oGetSnagDetailsDataSet.Tables[0].Rows[0]["CREATED_BY"]) != moBaton.iUserId)
                        {
                            // Reached when the setting is not 1, the stored status is 1, and the
                            // user is not the snag's creator. A creator with status 1 passes
                            // without this security check.
                            CSecurity oSecurity = new CSecurity(ref moBaton);
                            // Any result other than Allow ends validation with Error at once, and
                            // no message is added here.
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.SnagList, oSnagList.snagHeader.SNAG_ID.Value, CEnumerator.SnagList.Security.AllowedToReAssignSnagToAppropriatePerson, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                            {
                                return iReturnCode;
                            }
                        }
                    }
                }

                // Unlike the Convert.ToInt32 read above, a value that cannot be parsed gives 0
                // here. A status of 0 matches none of the later status checks.
                Int32.TryParse(oGetSnagDetailsDataSet.Tables[0].Rows[0]["SNAG_STATUS"].ToString(), out iSnagStatus);

                // Validate if the snag is closed
                if (iSnagStatus == 5) // Closed
                {
                    // For a closed snag, the current user must be one of its stored closure users,
                    // whatever their approver status. A match is required before any other rule is
                    // applied.
                    dsCheck = new DataSet();
                    CSQLManager.MakeParm(ref dsCheck, "SNAG_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.SNAG_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref dsCheck, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", dsCheck) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 20), "", -1, -1, "", 1, null);
                        return iReturnCode;
                    }
                    // A closed snag accepts no changes to resolve users. Any non-empty list ends
                    // validation at once, whatever the operation ids are.
                    if (oSnagList.snagResolveUsers != null && oSnagList.snagResolveUsers.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 32), "", -1, -1, "", 1, null);
                        return iReturnCode;
                    }
                    // The same rule applies to closure users of a closed snag, with message 33.
                    if (oSnagList.snagClosureUsers != null && oSnagList.snagClosureUsers.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 33), "", -1, -1, "", 1, null);
                        return iReturnCode;
                    }
                }

                // Validate Snag string fields
                if (oSnagList.snagHeader.SNAG_DESCRIPTION == string.Empty)
                {
                    // Only an exactly empty string matches here. A null description is not caught
                    // by this comparison.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 34), "", -1, -1, "", 1, null);
                    bValid = false;
                }

                // Reused below to hold the generated SQL text of each follow-up query.
                string tplSeqnceString = string.Empty;
                tplSeqnceString = string.Empty;

                // Validate snag reference number
                if (!String.IsNullOrEmpty(oSnagList.snagHeader.SNAG_REF_NO))
                {
                    // The reference number must be unique among the other snags of the same order.
                    // The order comes from the request header when present, otherwise from the
                    // stored ORDER_ID.
                    dsCheck = new DataSet();
                    CSQLManager.MakeParm(ref dsCheck, "SNAG_REF_NO", CEnumerator.DBManager.DataTypes.String, oSnagList.snagHeader.SNAG_REF_NO, CEnumerator.DBManager.DBOperators.Equals);
                    // NotEquals on SNAG_ID stops the snag from clashing with its own current
                    // reference number.
                    CSQLManager.MakeParm(ref dsCheck, "SNAG_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.SNAG_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NotEquals);
                    CSQLManager.MakeParm(ref dsCheck, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, (oSnagList.snagHeader.ORDER_ID==null)? ordId.ToString() : oSnagList.snagHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // A duplicate reference number is fatal and returns at once, unlike the lookup
                    // checks below, which only clear bValid.
                    if (oDBManager.GetRowCount("SNAG_HDR", "SNAG_REF_NO", dsCheck) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 12), "", -1, -1, "", 1, null);
                        return iReturnCode;
                    }
                }

                // Validate DefectCategory
                if (oSnagList.snagHeader.DEFECT_CATEGORY_ID != null)
                {
                    // Int32.MinValue is handled like null and skips the check. The same pattern is
                    // used for approver, specialisation, vendor, BOQ item and parent task.
                    if (oSnagList.snagHeader.DEFECT_CATEGORY_ID != Int32.MinValue)
                    {
                        dsCheck = new DataSet();
                        CSQLManager.MakeParm(ref dsCheck, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.DEFECT_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // GetHashCode on an int-based enum value returns its underlying number, so
                        // the category must exist with DEFECT_TYPE equal to the Snag member's
                        // value.
                        CSQLManager.MakeParm(ref dsCheck, "DEFECT_TYPE", CEnumerator.DBManager.DataTypes.Int, CEnumerator.DefectManagement.DefectType.Snag.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBManager.GetRowCount("DEFECT_CATEGORY_MASTER", "DEFECT_CATEGORY_ID", dsCheck) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 13), "", -1, -1, "", 1, null);
                            bValid = false;
                        }
                    }
                }

                // Validate Origin
                if (oSnagList.snagHeader.ORIGIN_ID != null)
                {
                    // This lookup has no Int32.MinValue guard, so any non-null ORIGIN_ID,
                    // including that value, must exist in ORIGIN.
                    dsCheck = new DataSet();
                    CSQLManager.MakeParm(ref dsCheck, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", dsCheck) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 14), "", -1, -1, "", 1, null);
                        bValid = false;
                    }
                }

                // Validate Order area
                if (oSnagList.snagHeader.ORD_AREA_ID != null)
                {
                    dsCheck = new DataSet();
                    CSQLManager.MakeParm(ref dsCheck, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    // The area must belong to the order, which is the header's ORDER_ID or, when
                    // that is null, the stored one.
                    CSQLManager.MakeParm(ref dsCheck, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, (oSnagList.snagHeader.ORDER_ID == null) ? ordId.ToString() : oSnagList.snagHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("ORDER_AREA", "ORD_AREA_ID", dsCheck) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 15), "", -1, -1, "", 1, null);
                        bValid = false;
                    }
                }
                // Validate Approver
                if (oSnagList.snagHeader.APPROVER != null)
                {
                    if ((oSnagList.snagHeader.APPROVER != Int32.MinValue))
                    {
                        // Message 21 and a cleared bValid when the approver id is not accepted by
                        // IsValidUser.
                        if (!oUtility.IsValidUser(oSnagList.snagHeader.APPROVER.Value))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 21), "", -1, -1, "", 1, null);
                            bValid = false;
                        }
                    }
                }

                //Valid Specilaisation
                if (oSnagList.snagHeader.SPECIALISATION_ID != null)
                {
                    if ((oSnagList.snagHeader.SPECIALISATION_ID != Int32.MinValue))
                    {
                        dsCheck = new DataSet();
                        CSQLManager.MakeParm(ref dsCheck, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                        if (oDBManager.GetRowCount("SPECIALISATION_MASTER", "SPECIALISATION_ID", dsCheck) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 123), "", -1, -1, "", 1, null);
                            bValid = false;
                        }
                    }
                }



                // Validate vendor
                if (oSnagList.snagHeader.VENDOR_ID != null)
                {
                    if (oSnagList.snagHeader.VENDOR_ID != Int32.MinValue)
                    {
                        dsCheck = new DataSet();
                        // The vendor id is looked up in the ORIGIN table's ORIGIN_ID column, the
                        // same table used for the origin check above.
                        CSQLManager.MakeParm(ref dsCheck, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                        if (oDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", dsCheck) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 124), "", -1, -1, "", 1, null);
                            bValid = false;
                        }
                    }
                }


                // Validate BOQ item
                if (oSnagList.snagHeader.BOQ_ITEM_ID != null)
                {
                    if (oSnagList.snagHeader.BOQ_ITEM_ID != Int32.MinValue)
                    {
                        dsCheck = new DataSet();
                        CSQLManager.MakeParm(ref dsCheck, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.BOQ_ITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // The BOQ item must exist with BOQ_ITEM_TYPE equal to the External
                        // member's underlying value.
                        CSQLManager.MakeParm(ref dsCheck, "BOQ_ITEM_TYPE", CEnumerator.DBManager.DataTypes.Int, CEnumerator.DefectManagement.BOQTYPE.External.GetHashCode().ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBManager.GetRowCount("BOQ_ITEM_DTL", "BOQ_ITEM_ID", dsCheck) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 125), "", -1, -1, "", 1, null);
                            bValid = false;
                        }
                    }
                }

                if (oSnagList.snagHeader.PARENT_TASK_ID != null)
                {
                    if (oSnagList.snagHeader.PARENT_TASK_ID != Int32.MinValue)
                    {
                        // Parameters for TaskMgt query 349 are the order id, the parent task id
                        // and "1". The same query is used later with "0" for new tasks that have
                        // no parent.
                        lstParentTaskIds = new List<string>();
                        lstParentTaskIds.Add(oSnagList.snagHeader.ORDER_ID == null ? ordId.ToString() : oSnagList.snagHeader.ORDER_ID.Value.ToString());
                        lstParentTaskIds.Add(oSnagList.snagHeader.PARENT_TASK_ID.ToString());
                        lstParentTaskIds.Add("1");

                        dsEndUserMilestones = new DataSet();
                        dsEndUserMilestones = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TaskMgt, 349, lstParentTaskIds), false);
                        // When the query returns no row at all, nothing is checked and bValid is
                        // unchanged. Only a returned CNT below 1 fails.
                        if (dsEndUserMilestones != null && dsEndUserMilestones.Tables.Count > 0 && dsEndUserMilestones.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(dsEndUserMilestones.Tables[0].Rows[0]["CNT"].ToString(), out iTaskListRowCount);
                            if (iTaskListRowCount < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 126), "", -1, -1, "", 1, null);
                                bValid = false;
                            }

                            // These are reset so that the task manager block further down starts
                            // from clean values.
                            lstParentTaskIds = null;
                            dsEndUserMilestones = null;
                            iTaskListRowCount = -1;
                        }
                    }
                }

                // Validate compliance duration type
                if (oSnagList.snagHeader.COMPLIANCE_DURATION_TYPE != null)
                {
                    // Enum.IsDefined on the cast int rejects any number that is not a declared
                    // member. For example, a value of 99 with no matching member fails with
                    // message 129.
                    if (!Enum.IsDefined(typeof(CEnumerator.DefectManagement.ComplianceDurationType), (int)oSnagList.snagHeader.COMPLIANCE_DURATION_TYPE))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 129), "", -1, -1, "", 1, null);
                        bValid = false;
                    }
                }

                // For any stored status other than 1, the header must not set an approver or a
                // minimum target date. The resolve and closure user lists also get stored-row
                // tests.
                if (iSnagStatus != 1)
                {
                    // Validate approver
                    if (oSnagList.snagHeader.APPROVER != null)
                    {
                        // Any non-null APPROVER fails here, including Int32.MinValue, which the
                        // earlier approver check skipped.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 22), "", -1, -1, "", 1, null);
                        bValid = false;
                    }

                    // Validate date
                    if (oSnagList.snagHeader.TARGET_DATE != null)
                    {
                        // Inside this block TARGET_DATE is already non-null, so only
                        // DateTime.MinValue triggers message 23.
                        if ((oSnagList.snagHeader.TARGET_DATE == null) || (oSnagList.snagHeader.TARGET_DATE == DateTime.MinValue))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 23), "", -1, -1, "", 1, null);
                            bValid = false;
                        }
                    }

                    // Validate resolve users
                    if (oSnagList.snagResolveUsers != null && oSnagList.snagResolveUsers.Count > 0)
                    {
                        iOpeationIdCount = -1;
                        iOpeationIdCountNew = -1;
                        // The stored-row test runs only when at least one resolve user row carries
                        // the SaveNew operation id.
                        iOpeationIdCountNew = oSnagList.snagResolveUsers.Count(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagResolveOperationId.SaveNew.GetHashCode());
                        if (iOpeationIdCountNew > 0)
                        {
                            iOpeationIdCount = oSnagList.snagResolveUsers.Count(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagResolveOperationId.Save.GetHashCode());

                            dsCheck = new DataSet();
                            CSQLManager.MakeParm(ref dsCheck, "SNAG_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.SNAG_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // Fails when the stored resolve rows number no more than the SaveNew
                            // rows and no Save rows are sent. Example: 2 stored rows, 2 SaveNew
                            // and 0 Save gives 2 <= 2 with 0 < 1, which fails. With 3 stored rows
                            // the test passes.
                            if (oDBManager.GetRowCount("SNAG_RESOLVE_USERS", "SNAG_ID", dsCheck) <= iOpeationIdCountNew && iOpeationIdCount < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 24), "", -1, -1, "", 1, null);
                                bValid = false;
                            }
                        }
                    }
                    // Validate closure users
                    if (oSnagList.snagClosureUsers != null && oSnagList.snagClosureUsers.Count > 0)
                    {
                        iOpeationIdCount = -1;
                        iOpeationIdCountNew = -1;
                        iOpeationIdCountNew = oSnagList.snagClosureUsers.Count(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagClosureOperationId.SaveNew.GetHashCode());
                        if (iOpeationIdCountNew > 0)
                        {
                            iOpeationIdCount = oSnagList.snagClosureUsers.Count(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagClosureOperationId.Save.GetHashCode());

                            dsCheck = new DataSet();
                            CSQLManager.MakeParm(ref dsCheck, "SNAG_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.SNAG_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // The same count test is applied to the closure user list, with
                            // message 25. When it passes and no Save rows exist, the else branch
                            // runs a further query.
                            if (oDBManager.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", dsCheck) <= iOpeationIdCountNew && iOpeationIdCount < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 25), "", -1, -1, "", 1, null);
                                bValid = false;
                            }
                            else if (iOpeationIdCount < 1)
                            {
                                sTplSeqnce = string.Empty;
                                // A null USER_ID is joined as an empty entry. For example, SaveNew
                                // users 7, null and 9 give "7,,9".
                                sTplSeqnce = string.Join(",", oSnagList.snagClosureUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagClosureOperationId.SaveNew.GetHashCode()).Select(x => x.USER_ID).ToList());
                                if (sTplSeqnce.Length > 0)
                                {
                                    DataSet dsProgressiveApprover;

                                    oDBManager = new CDBManager(ref moBaton);
                                    CTools oTool = new CTools(ref moBaton);

                                    dsProgressiveApprover = new DataSet();
                                    lstParentTaskIds = new List<string>();
                                    lstParentTaskIds.Add(sTplSeqnce);
                                    lstParentTaskIds.Add(oSnagList.snagHeader.SNAG_ID.ToString());

                                    // DefectMgt query 90 takes the joined user ids and the snag
                                    // id. Its COUNT column is read below.
                                    tplSeqnceString = CSQLManager.GetSQL(CEnumerator.Modules.DefectMgt, 90, lstParentTaskIds);

                                    ocolSQL = new List<Wrench_DataContract.Utilities.SQL>();

                                    ocolSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = tplSeqnceString });

                                    dsProgressiveApprover = new DataSet();
                                    dsProgressiveApprover = oDBManager.GetData(ocolSQL, false);
                                    // The check fails only when a row comes back with COUNT other
                                    // than the text "0". A missing table or an empty result
                                    // passes.
                                    if (dsProgressiveApprover != null && dsProgressiveApprover.Tables.Count > 0 && dsProgressiveApprover.Tables[0].Rows.Count > 0 && !(dsProgressiveApprover.Tables[0].Rows[0]["COUNT"].ToString().Equals("0")))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 109), "", -1, -1, "", 1, null);
                                        bValid = false;
                                    }
                                }
                            }
                        }
                    }
                }

                // Validate resolve users and the current user's right to reassign
                if (oSnagList.snagResolveUsers != null && oSnagList.snagResolveUsers.Count > 0)
                {
                    // Records whether the current user is a stored resolve user of this snag. It
                    // is used by the reassignment rule below.
                    bool bIsResolveUser = false;
                    dsCheck = new DataSet();
                    CSQLManager.MakeParm(ref dsCheck, "SNAG_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.SNAG_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref dsCheck, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("SNAG_RESOLVE_USERS", "SNAG_ID", dsCheck) > 0)
                    {
                        bIsResolveUser = true;
                    }

                    // Records whether the current user is a stored closure user of this snag, for
                    // the same rule.
                    bool bIsClosureUser = false;
                    dsCheck = new DataSet();
                    CSQLManager.MakeParm(ref dsCheck, "SNAG_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagHeader.SNAG_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref dsCheck, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBManager.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", dsCheck) > 0)
                    {
                        bIsClosureUser = true;
                    }

                    // For status 2 or 3, changing resolve users needs the approver, a resolve user
                    // or a closure user. When the order setting is 1, a closure user who is
                    // neither approver nor resolve user is also rejected with message 134.
                    if (iSnagStatus == 2 || iSnagStatus == 3)
                    {
                        if (iApprover != moBaton.iUserId && !bIsResolveUser && !bIsClosureUser)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 134), "", -1, -1, "", 1, null);
                            bValid = false;
                        }
                        else if (orderSetting_reassignSnagToBeRectified == 1 && !bIsResolveUser && iApprover != moBaton.iUserId)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 134), "", -1, -1, "", 1, null);
                            bValid = false;
                        }
                    }

                    // An invalid resolve user only clears bValid. No message is added by this
                    // loop, and rows with a null USER_ID are skipped.
                    for (int i = 0; i < oSnagList.snagResolveUsers.Count; i++)
                    {
                        if (oSnagList.snagResolveUsers[i].USER_ID != null)
                        {
                            if (!oUtility.IsValidUser(oSnagList.snagResolveUsers[i].USER_ID.Value))
                            {
                                bValid = false;
                            }
                        }
                    }

                    // Validate duplicate resolve users
                    if (oSnagList.snagResolveUsers.Count(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagResolveOperationId.Save.GetHashCode()) !=
                        oSnagList.snagResolveUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagResolveOperationId.Save.GetHashCode()).Select(x => x.USER_ID).Distinct().Count())
                    {
                        // Reached when Save rows repeat a user id. For example, Save users 4, 4
                        // and 6 give a count of 3 against 2 distinct ids.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 26), "", -1, -1, "", 1, null);
                        bValid = false;
                    }

                    if (oSnagList.snagResolveUsers.Any(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagResolveOperationId.Save.GetHashCode()))
                    {
                        // Except yields the distinct Save user ids that are not also SaveNew ids.
                        // For example, Save {4, 6} and SaveNew {6} leave {4}.
                        IEnumerable<int?> lstAddedResolveUsers = oSnagList.snagResolveUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagResolveOperationId.Save.GetHashCode()).Select(x => x.USER_ID).ToList()
                            .Except(oSnagList.snagResolveUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagResolveOperationId.SaveNew.GetHashCode()).Select(x => x.USER_ID).ToList());
                        // More than one remaining user fails with message 121. Exactly one is
                        // checked by query 91, and none gives an empty string and no query.
                        if (lstAddedResolveUsers.Count() > 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 121), "", -1, -1, "", 1, null);
                            bValid = false;
                        }
                        else
                        {
                            sTplSeqnce = string.Empty;
                            sTplSeqnce = string.Join(",", lstAddedResolveUsers);
                            if (sTplSeqnce.Length > 0)
                            {
                                DataSet dsResolveUsers;

                                oDBManager = new CDBManager(ref moBaton);
                                CTools oTool = new CTools(ref moBaton);

                                lstParentTaskIds = new List<string>();
                                lstParentTaskIds.Add(sTplSeqnce);
                                lstParentTaskIds.Add(oSnagList.snagHeader.SNAG_ID.ToString());

                                // DefectMgt query 91 takes the single remaining user id and the
                                // snag id.
                                tplSeqnceString = CSQLManager.GetSQL(CEnumerator.Modules.DefectMgt, 91, lstParentTaskIds);

                                ocolSQL = new List<Wrench_DataContract.Utilities.SQL>();
                                ocolSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = tplSeqnceString });

                                dsResolveUsers = oDBManager.GetData(ocolSQL, false);
                                // A returned COUNT other than "0" fails with message 78. A missing
                                // or empty result passes.
                                if (dsResolveUsers != null && dsResolveUsers.Tables.Count > 0 && dsResolveUsers.Tables[0].Rows.Count > 0 && !(dsResolveUsers.Tables[0].Rows[0]["COUNT"].ToString().Equals("0")))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 78), "", -1, -1, "", 1, null);
                                    bValid = false;
                                }
                            }
                        }
                    }
                }

                // Validate notification users
                if (oSnagList.snagNotificationUsers != null && oSnagList.snagNotificationUsers.Count > 0)
                {
                    // Invalid notification users only clear bValid, with no message of their own.
                    // Null ids are skipped.
                    for (int i = 0; i < oSnagList.snagNotificationUsers.Count; i++)
                    {
                        if (oSnagList.snagNotificationUsers[i].USER_ID != null)
                        {
                            if (!oUtility.IsValidUser(oSnagList.snagNotificationUsers[i].USER_ID.Value))
                            {
                                bValid = false;
                            }
                        }
                    }

                    if (oSnagList.snagNotificationUsers.Count(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagNotificationOperationId.Save.GetHashCode()) !=
                        oSnagList.snagNotificationUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagNotificationOperationId.Save.GetHashCode()).Select(x => x.USER_ID).Distinct().Count())
                    {
                        // Duplicate user ids among Save rows for notifications. The same message
                        // 27 is reused by the query check below.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 27), "", -1, -1, "", 1, null);
                        bValid = false;
                    }

                    if (oSnagList.snagNotificationUsers.Any(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagNotificationOperationId.Save.GetHashCode()))
                    {
                        sTplSeqnce = string.Empty;
                        // Unlike the resolve list, any number of remaining Save ids is allowed
                        // here. They are all joined for query 92.
                        sTplSeqnce = string.Join(",", oSnagList.snagNotificationUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagNotificationOperationId.Save.GetHashCode()).Select(x => x.USER_ID).ToList()
                            .Except(oSnagList.snagNotificationUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagNotificationOperationId.SaveNew.GetHashCode()).Select(x => x.USER_ID).ToList()).ToArray());
                        if (sTplSeqnce.Length > 0)
                        {
                            DataSet dsNotificationUsers;

                            oDBManager = new CDBManager(ref moBaton);
                            CTools oTool = new CTools(ref moBaton);

                            lstParentTaskIds = new List<string>();
                            lstParentTaskIds.Add(sTplSeqnce);
                            lstParentTaskIds.Add(oSnagList.snagHeader.SNAG_ID.ToString());

                            tplSeqnceString = CSQLManager.GetSQL(CEnumerator.Modules.DefectMgt, 92, lstParentTaskIds);

                            ocolSQL = new List<Wrench_DataContract.Utilities.SQL>();
                            ocolSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = tplSeqnceString });

                            dsNotificationUsers = oDBManager.GetData(ocolSQL, false);
                            if (dsNotificationUsers != null && dsNotificationUsers.Tables.Count > 0 && dsNotificationUsers.Tables[0].Rows.Count > 0 && !(dsNotificationUsers.Tables[0].Rows[0]["COUNT"].ToString().Equals("0")))
                            {
                                // A returned COUNT other than "0" fails with the same message as
                                // the duplicate test above.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 27), "", -1, -1, "", 1, null);
                                bValid = false;
                            }
                        }
                    }
                }

                // Validate closure users
                if (oSnagList.snagClosureUsers != null && oSnagList.snagClosureUsers.Count > 0)
                {
                    // Closure users follow the same steps as notification users: a validity check
                    // per user, a duplicate test, then query 93 on the Save ids not also sent as
                    // SaveNew.
                    for (int i = 0; i < oSnagList.snagClosureUsers.Count; i++)
                    {
                        if (oSnagList.snagClosureUsers[i].USER_ID != null)
                        {
                            if (!oUtility.IsValidUser(oSnagList.snagClosureUsers[i].USER_ID.Value))
                            {
                                bValid = false;
                            }
                        }
                    }

                    if (oSnagList.snagClosureUsers.Count(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagClosureOperationId.Save.GetHashCode()) !=
                        oSnagList.snagClosureUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagClosureOperationId.Save.GetHashCode()).Select(x => x.USER_ID).Distinct().Count())
                    {
                        // Duplicate user ids among Save closure rows. Message 28 is reused by the
                        // query check below.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 28), "", -1, -1, "", 1, null);
                        bValid = false;
                    }

                    if (oSnagList.snagClosureUsers.Any(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagClosureOperationId.Save.GetHashCode()))
                    {
                        sTplSeqnce = string.Empty;
                        sTplSeqnce = string.Join(",", oSnagList.snagClosureUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagClosureOperationId.Save.GetHashCode()).Select(x => x.USER_ID).ToList()
                            .Except(oSnagList.snagClosureUsers.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagClosureOperationId.SaveNew.GetHashCode()).Select(x => x.USER_ID).ToList()).ToArray());
                        if (sTplSeqnce.Length > 0)
                        {
                            DataSet dsClosureUsers;

                            oDBManager = new CDBManager(ref moBaton);
                            CTools oTool = new CTools(ref moBaton);

                            lstParentTaskIds = new List<string>();
                            lstParentTaskIds.Add(sTplSeqnce);
                            lstParentTaskIds.Add(oSnagList.snagHeader.SNAG_ID.ToString());

                            tplSeqnceString = CSQLManager.GetSQL(CEnumerator.Modules.DefectMgt, 93, lstParentTaskIds);

                            ocolSQL = new List<Wrench_DataContract.Utilities.SQL>();
                            ocolSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = tplSeqnceString });

                            dsClosureUsers = oDBManager.GetData(ocolSQL, false);
                            // A returned COUNT other than "0" fails with message 28.
                            if (dsClosureUsers != null && dsClosureUsers.Tables.Count > 0 && dsClosureUsers.Tables[0].Rows.Count > 0 && !(dsClosureUsers.Tables[0].Rows[0]["COUNT"].ToString().Equals("0")))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 28), "", -1, -1, "", 1, null);
                                bValid = false;
                            }
                        }
                    }
                }

                // Validate documents
                if (oSnagList.snagDocuments != null && oSnagList.snagDocuments.Count > 0)
                {
                    // The loop stops at the first document id missing from DOC_INFO, so message 19
                    // appears at most once per call.
                    for (int i = 0; i < oSnagList.snagDocuments.Count; i++)
                    {
                        if (oSnagList.snagDocuments[i].IDOC_ID != null)
                        {
                            dsCheck = new DataSet();
                            CSQLManager.MakeParm(ref dsCheck, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagDocuments[i].IDOC_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            if (oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", dsCheck) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 19), "", -1, -1, "", 1, null);
                                bValid = false;
                                break;
                            }
                        }
                    }

                    if (oSnagList.snagDocuments.Count(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagDocumentsOperationId.New.GetHashCode()) !=
                        oSnagList.snagDocuments.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagDocumentsOperationId.New.GetHashCode()).Select(x => x.IDOC_ID).Distinct().Count())
                    {
                        // Documents use the New operation id for this duplicate test, where user
                        // lists use Save.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 29), "", -1, -1, "", 1, null);
                        bValid = false;
                    }

                    if (oSnagList.snagDocuments.Any(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagDocumentsOperationId.New.GetHashCode()))
                    {
                        // The ids are those of New documents not also sent as SaveExisting. They
                        // are joined for DefectMgt query 94, together with the snag id.
                        string sDocumentIds = string.Join(",", oSnagList.snagDocuments.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagDocumentsOperationId.New.GetHashCode()).Select(x => x.IDOC_ID).ToList()
                            .Except(oSnagList.snagDocuments.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagDocumentsOperationId.SaveExisting.GetHashCode()).Select(x => x.IDOC_ID).ToList()).ToArray());
                        if (sDocumentIds.Length > 0)
                        {
                            DataSet dsMilestoneDocuments;

                            dsMilestoneDocuments = new DataSet();
                            oDBManager = new CDBManager(ref moBaton);
                            CTools oTool = new CTools(ref moBaton);

                            lstParentTaskIds = new List<string>();
                            lstParentTaskIds.Add(sDocumentIds);
                            lstParentTaskIds.Add(oSnagList.snagHeader.SNAG_ID.ToString());

                            tplSeqnceString = CSQLManager.GetSQL(CEnumerator.Modules.DefectMgt, 94, lstParentTaskIds);

                            ocolSQL = new List<Wrench_DataContract.Utilities.SQL>();

                            ocolSQL.Add(new Wrench_DataContract.Utilities.SQL { Query = tplSeqnceString });

                            dsMilestoneDocuments = new DataSet();
                            dsMilestoneDocuments = oDBManager.GetData(ocolSQL, false);
                            // A returned COUNT other than "0" fails with message 29, the same
                            // message as the duplicate test.
                            if (dsMilestoneDocuments != null && dsMilestoneDocuments.Tables.Count > 0 && dsMilestoneDocuments.Tables[0].Rows.Count > 0 && !(dsMilestoneDocuments.Tables[0].Rows[0]["COUNT"].ToString().Equals("0")))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 29), "", -1, -1, "", 1, null);
                                bValid = false;
                            }
                        }
                    }
                }

                //Start: task manager
                if (oSnagList.snagTasks != null && oSnagList.snagTasks.Count > 0)
                {
                    // The block runs only when at least one SaveNew task row is present. Which
                    // query runs depends on whether the header names a parent task.
                    if (oSnagList.snagTasks.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagTasksOperationId.SaveNew.GetHashCode()).Count() > 0) //if new ids
                    {
                        if (oSnagList.snagHeader.PARENT_TASK_ID != null && oSnagList.snagHeader.PARENT_TASK_ID != Int32.MinValue)
                        {
                            //also check these ids if present in way_bill_tasklist of that order

                            lstParentTaskIds = new List<string>();
                            lstParentTaskIds.Add(oSnagList.snagHeader.PARENT_TASK_ID.ToString());
                            // Parameters for TaskMgt query 350 are the parent task id and the
                            // comma-joined SaveNew task ids.
                            lstParentTaskIds.Add(String.Join(",", oSnagList.snagTasks.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagTasksOperationId.SaveNew.GetHashCode()).Select(x => x.TASK_ID).ToList()));

                            dsEndUserMilestones = new DataSet();
                            dsEndUserMilestones = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TaskMgt, 350, lstParentTaskIds), false);
                            if (dsEndUserMilestones != null && dsEndUserMilestones.Tables.Count > 0 && dsEndUserMilestones.Tables[0].Rows.Count > 0)
                            {
                                Int32.TryParse(dsEndUserMilestones.Tables[0].Rows[0]["CNT"].ToString(), out iTaskListRowCount);
                                // CNT must equal the number of SaveNew rows, duplicates included.
                                // For example, SaveNew tasks 10, 11 and 11 expect 3, so a CNT of 2
                                // fails with message 131.
                                if (iTaskListRowCount != (oSnagList.snagTasks.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagTasksOperationId.SaveNew.GetHashCode()).ToList()).Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 131), "", -1, -1, "", 1, null);
                                    bValid = false;
                                }

                                lstParentTaskIds = null;
                                dsEndUserMilestones = null;
                                iTaskListRowCount = -1;
                            }


                        }
                        else //if any  new tasks created places new snag root
                        {
                            sTplSeqnce = string.Empty;
                            lstParentTaskIds = new List<string>();
                            // The order id comes from the header when present, otherwise from the
                            // stored row. It is passed with the joined SaveNew task ids and "0".
                            lstParentTaskIds.Add(oSnagList.snagHeader.ORDER_ID==null ?ordId.ToString() : oSnagList.snagHeader.ORDER_ID.Value.ToString());
                            lstParentTaskIds.Add(String.Join(",", oSnagList.snagTasks.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagTasksOperationId.SaveNew.GetHashCode()).Select(x => x.TASK_ID).ToList()));
                            lstParentTaskIds.Add("0");

                            dsEndUserMilestones = new DataSet();
                            dsEndUserMilestones = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TaskMgt, 349, lstParentTaskIds), false);
                            if (dsEndUserMilestones != null && dsEndUserMilestones.Tables.Count > 0 && dsEndUserMilestones.Tables[0].Rows.Count > 0)
                            {
                                Int32.TryParse(dsEndUserMilestones.Tables[0].Rows[0]["CNT"].ToString(), out iTaskListRowCount);
                                // Same count comparison as the parent task branch, reported with
                                // message 132. A missing result row skips the comparison.
                                if (iTaskListRowCount != (oSnagList.snagTasks.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagTasksOperationId.SaveNew.GetHashCode()).ToList()).Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 132), "", -1, -1, "", 1, null);
                                    bValid = false;
                                }

                                lstParentTaskIds = null;
                                dsEndUserMilestones = null;
                                iTaskListRowCount = -1;
                            }
                        }
                    }
                    // Validate if task id sent actually exists
                    for (int i = 0; i < oSnagList.snagTasks.Count; i++)
                    {
                        // Every task row is checked whatever its operation id. Its TASK_ID must
                        // exist in WBS_DETAILS with IS_SUMMARY 0, and the loop stops at the first
                        // failure.
                        if (oSnagList.snagTasks[i].TASK_ID != null)
                        {
                            dsCheck = new DataSet();
                            CSQLManager.MakeParm(ref dsCheck, "IS_SUMMARY", CEnumerator.DBManager.DataTypes.Int, "0", CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref dsCheck, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, oSnagList.snagTasks[i].TASK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", dsCheck) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 127), "", -1, -1, "", 1, null);
                                bValid = false;
                                break;
                            }
                        }
                    }
                    // Validate duplicate tasks
                    if (oSnagList.snagTasks.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagTasksOperationId.SaveNew.GetHashCode()).Count() !=
                        (oSnagList.snagTasks.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagTasksOperationId.SaveNew.GetHashCode()).Select(x => x.TASK_ID).Distinct().ToList()).Count)
                    {
                        // Duplicate TASK_IDs among SaveNew rows fail with message 128.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 128), "", -1, -1, "", 1, null);
                        bValid = false;
                    }
                    if (oSnagList.snagTasks.Any(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagTasksOperationId.SaveNew.GetHashCode()))
                    {
                        // The ids are those of SaveNew tasks not also sent as SaveExisting. They
                        // are checked with DefectMgt query 106 against the snag id.
                        string msgidstrs = string.Join(",", oSnagList.snagTasks.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagTasksOperationId.SaveNew.GetHashCode()).Select(x => x.TASK_ID).ToList()
                            .Except(oSnagList.snagTasks.Where(x => x.OPERATION_ID == CEnumerator.DefectManagement.SnagTasksOperationId.SaveExisting.GetHashCode()).Select(x => x.TASK_ID).ToList()).ToArray());
                        if (msgidstrs.Length > 0)
                        {

                            oDBManager = new CDBManager(ref moBaton);
                            CTools oTool = new CTools(ref moBaton);

                            lstParentTaskIds = new List<string>();
                            lstParentTaskIds.Add(msgidstrs);
                            lstParentTaskIds.Add(oSnagList.snagHeader.SNAG_ID.ToString());

                            tplSeqnceString = CSQLManager.GetSQL(CEnumerator.Modules.DefectMgt, 106, lstParentTaskIds);

                            dsEndUserMilestones = new DataSet();
                            dsEndUserMilestones = oDBManager.GetData(tplSeqnceString, false);
                            // A returned COUNT other than "0" also uses message 128, so duplicates
                            // and this query result cannot be told apart by message.
                            if (dsEndUserMilestones != null && dsEndUserMilestones.Tables.Count > 0 && dsEndUserMilestones.Tables[0].Rows.Count > 0 && !(dsEndUserMilestones.Tables[0].Rows[0]["COUNT"].ToString().Equals("0")))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 128), "", -1, -1, "", 1, null);
                                bValid = false;
                            }
                        }

                    }
                }
                else
                {
                    // With no task rows sent but a parent task set, the tasks already linked to
                    // the snag are read with query 112 and checked against that parent.
                    if (oSnagList.snagHeader.PARENT_TASK_ID != null && oSnagList.snagHeader.PARENT_TASK_ID != Int32.MinValue)
                    {
                        sSearchFilter = string.Empty;
                        tplSeqnceString = string.Empty;

                        lstParentTaskIds = new List<string>();
                        lstParentTaskIds.Add(oSnagList.snagHeader.SNAG_ID.ToString());
                        lstParentTaskIds.Add(string.Empty);

                        tplSeqnceString = CSQLManager.GetSQL(CEnumerator.Modules.DefectMgt, 112, lstParentTaskIds);
                        dsEndUserMilestones = oDBManager.GetData(tplSeqnceString, false);
                        if (dsEndUserMilestones != null && dsEndUserMilestones.Tables.Count > 0 && dsEndUserMilestones.Tables[0].Rows.Count > 0)
                        {
                            // Field<int> reads each TASK_ID as an int. The ids are joined, for
                            // example "5,8", for the TaskMgt 350 lookup.
                            sSearchFilter = string.Join(",", dsEndUserMilestones.Tables[0].AsEnumerable().Select(r => r.Field<int>("TASK_ID")));
                            //append existing amongst them
                            if (!string.IsNullOrEmpty(sSearchFilter))
                            {
                                lstParentTaskIds = new List<string>();
                                lstParentTaskIds.Add(oSnagList.snagHeader.PARENT_TASK_ID.ToString());
                                lstParentTaskIds.Add(sSearchFilter);

                                dsCheck = new DataSet();
                                dsCheck = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TaskMgt, 350, lstParentTaskIds), false);
                                if (dsCheck != null && dsCheck.Tables.Count > 0 && dsCheck.Tables[0].Rows.Count > 0)
                                {
                                    Int32.TryParse(dsCheck.Tables[0].Rows[0]["CNT"].ToString(), out iTaskListRowCount);
                                    // CNT must equal the number of linked task rows. For example,
                                    // 3 linked tasks with a CNT of 2 fail with message 131.
                                    if (iTaskListRowCount != dsEndUserMilestones.Tables[0].Rows.Count)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 131), "", -1, -1, "", 1, null);
                                        bValid = false;
                                    }
                                }
                            }
                        }
                    }
                }
                //End :  Task Manager

                //Start: Custom Properties
                if (oSnagList.customProperty != null && oSnagList.customProperty.Count > 0)
                {
                    // Custom properties sent in the request are validated through
                    // CCustomProperties. Otherwise only the mandatory ones are checked in the else
                    // branch.
                    oCustomProperties = new CCustomProperties(ref moBaton);
                    dsinput = new DataSet();

                    dsinput = oCustomProperties.GetSchemaSaveCustomProperties();
                    // The rows below need INPUT_MAIN and INPUT_PROPERTIES, so a schema with fewer
                    // than two tables ends validation with Error.
                    if (dsinput == null || dsinput.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomProperties, 2), "", -1, -1, "", 1, null); // dataset has not been loaded
                        return iReturnCode;
                    }

                    drInputparam = null;

                    // One main row identifies the object being validated: the process, the snag
                    // id, the SnagList object type and revision 0.
                    drInputparam = dsinput.Tables["INPUT_MAIN"].NewRow();
                    drInputparam["PROCESS_ID"] = (int)oSnagList.PROCESS_ID;
                    drInputparam["OBJECT_ID"] = (int)oSnagList.snagHeader.SNAG_ID;
                    drInputparam["OBJECT_TYPE"] = (int)CEnumerator.Objects.SnagList;
                    drInputparam["OBJECT_REV_NO"] = 0;
                    dsinput.Tables["INPUT_MAIN"].Rows.Add(drInputparam);


                    // One INPUT_PROPERTIES row is added per custom property. LOV_ID is assigned
                    // only when it is present, so otherwise the column keeps its default.
                    for (int i = 0; i < oSnagList.customProperty.Count; i++)
                    {

                        DataRow dr;
                        dr = dsinput.Tables["INPUT_PROPERTIES"].NewRow();
                        dr["PROCESS_ID"] = (int)oSnagList.PROCESS_ID;
                        dr["CHAR_FIELD"] = (string)oSnagList.customProperty[i].CHAR_FIELD;
                        dr["CHAR_VALUE"] = (string)oSnagList.customProperty[i].CHAR_VALUE;
                        if (oSnagList.customProperty[i].LOV_ID != null)
                        {
                            dr["LOV_ID"] = (int)oSnagList.customProperty[i].LOV_ID;
                        }
                        dsinput.Tables["INPUT_PROPERTIES"].Rows.Add(dr);

                    }

                    // Marks every added row as Unchanged before the dataset is passed to the
                    // validator.
                    dsinput.AcceptChanges();

                    // An Error result returns at once, with no message added here.
                    if (oCustomProperties.ValidateSaveCustomProperties(ref dsinput) == CEnumerator.ReturnCode.Error)
                    {
                        return iReturnCode;
                    }
                }
                else
                {
                    //Check mandatory
                    oCustomProperties = new CCustomProperties(ref moBaton);
                    dsinput = new DataSet();

                    dsCheck = new DataSet();

                    // The filter is object SnagList at LEVEL_NUMBER -1, and the GENO_KEY found
                    // becomes the last argument of the mandatory check.
                    CSQLManager.MakeParm(ref dsCheck, "OBJECT", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.Objects.SnagList).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref dsCheck, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Int, "-1", CEnumerator.DBManager.DBOperators.Equals);
                    oDBManager.GetFieldValue("GENEALOGY", "GENO_KEY", ref iCounter, dsCheck);

                    // Any result other than Ok adds Common message 94 and returns Error.
                    if (oCustomProperties.CheckMandatoryCustomProperties(oSnagList.snagHeader.SNAG_ID.Value, 0, CEnumerator.Objects.SnagList, iCounter) != CEnumerator.ReturnCode.Ok)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 94, null), "", -1, -1, "", 1, null);
                        return iReturnCode;
                    }

                }
                //End: Custom Properties

                // Set Valid flag
                if (bValid) iReturnCode = CEnumerator.ReturnCode.Ok;
            }
            catch (Exception exc)
            {
                // An exception from any check becomes message 1 with the exception text as its
                // parameter. iReturnCode is still Error at that point.
                lstMsgParms = new List<string>();
                lstMsgParms.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectMgt, 1, lstMsgParms), "", -1, -1, "", 1, null);
            }
            finally
            {
                // Runs on every path, after early returns too. It records the diagnostics stop and
                // releases the local references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;

                oDBManager = null;
                lstMsgParms = null;
                oUtility = null;
                parms = null;

                oGetSnagDetailsDataSet = null;
            }
            // Ok only when the final bValid test ran with no failed check. Otherwise Error.
            return iReturnCode;
        }

        #endregion " Public method(s) "

    } // end of class CDefectManagement

} // end of namespace PelvaNix
