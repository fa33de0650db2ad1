/*
 * Checks an NCR group update request before it is applied and returns SUCCESS or FAIL, adding
 * user-facing messages to the shared moBaton for each problem it reports. The request is first
 * matched to an existing group row, whose ORDER_ID and NCR_TYPE_ID drive a type-specific security
 * check and a uniqueness check on the group name. Supplied header fields and the resolver,
 * notification and closure user lists are then each checked against lookup tables or known users,
 * and each supplied item marks the call as having something to validate. Most field failures only
 * clear a validity flag, so several messages can be gathered in one pass. A null request, an
 * unknown group, a refused security check, a duplicate name or a request with nothing to validate
 * each return FAIL at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Timers;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using System.Net.Mail;
using PelvaNix;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        /// <summary>
        /// Returns SUCCESS only when the group exists, the caller passes the security check for its
        /// type, the name is unique, at least one optional field or user list was supplied and
        /// every supplied value passed its check; otherwise FAIL, normally with one or more
        /// messages on moBaton.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateNCRGroup(Wrench_DataContract.DefectManagement.NCRGroup oUpdateNCRGroup)
        {
            // FAIL
            var oReturnCode = CEnumerator.ReturnCode.FAIL;

            // Diagnostics
            var oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            // DB manager
            Wrench_Utilities.CDBManager oDBManager = null;

            // Sql
            var sSql = string.Empty;

            // sParam
            List<string> sParam = null;

            // Utility
            var oUtility = new CUtility(ref moBaton);

            // Data Set Mapper
            var oDataSetMapper = new Wrench_Utilities.DataSetMapper();

            // Data Set
            var oDataSet = new DataSet();

            // Data Set
            DataSet oDataSetLookup = null;

            // NCRGroup ID
            int iNCRGroupId = -1;

            // Validation indicator
            var bHasValidationTarget = false;

            // Valid indicator
            var bIsValid = true;

            // Resolver User
            List<Wrench_DataContract.DefectManagement.NCRGroupResolveUser> oNCRGroupResolveUser = null;

            // Notification User
            List<Wrench_DataContract.DefectManagement.NCRGroupNotificationUser> oNCRGroupNotificationUser = null;

            // Closure User
            List<Wrench_DataContract.DefectManagement.NCRGroupClosureUser> oNCRGroupClosureUser = null;

            // resolver User ID
            string resolverUserID = string.Empty;

            // Order ID
            int iOrderID = -1;

            // NCR Type ID
            int iNCRTypeID = -1;

            // clear parameters
            DataSet oDataSetTemp = new DataSet();

            // count of resolvers
            int iNCRGroupResolveCount;

            // count of notifiers
            int iNCRGroupNotificationCount;

            // Every exit, including the early returns inside this block, passes through the
            // finally block below, so the EXIT diagnosis always pairs with the ENTRY call.
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                // The DB manager and tools share moBaton by reference, so messages and session
                // state they record land in the same place this method writes to.
                oDBManager = new CDBManager(ref moBaton);
                CTools oTool = new CTools(ref moBaton);

                // A null request is rejected before any header field is read; the FAIL it returns
                // is the initial value of oReturnCode.
                if (oUpdateNCRGroup == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_PARAMETER_NOT_SPECIFIED), "");
                    return oReturnCode;
                }

                // If NCR_GROUP_ID has no value, .Value throws and the catch block below reports it
                // as a general exception, still returning FAIL.
                iNCRGroupId = oUpdateNCRGroup.nCRGroupHeader.NCR_GROUP_ID.Value;
                // The group id is sent as a string parameter on the SQL object for the existence
                // query; the later user lookups pass their parameters to GetSQL instead.
                sParam = new List<string>() { { oUpdateNCRGroup.nCRGroupHeader.NCR_GROUP_ID.ToString() } };

                // Check if NCR Group exist
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT, (int)CDefectManagementDefinitions.DefectManagementSqlIdentifier.GET_NCR_GROUP_BY_ID);
                List<SQL> myQuery = new List<SQL>();
                myQuery.Add(new SQL()
                {
                    Query = sSql,
                    Parameter = sParam
                });
                oDataSet = new DataSet();
                // GetData replaces the empty DataSet created just above; only the first row of the
                // first table is used afterwards.
                oDataSet = oDBManager.GetData(myQuery);
                // Any of a null result, no tables or no rows means the group id is unknown, so the
                // update cannot proceed.
                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_NCR_GROUP_DOESNT_EXIST), "");
                    return oReturnCode;
                }

                // Get NCR Type ID
                int.TryParse(oDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                // ORDER_ID and NCR_TYPE_ID come from the stored row, not the request; int.TryParse
                // leaves 0 when a column value is not a number, so an unparsable type skips both
                // security branches below.
                int.TryParse(oDataSet.Tables[0].Rows[0]["NCR_TYPE_ID"].ToString(), out iNCRTypeID);

                // Security check
                if (iNCRTypeID == 1)
                {
                    // Type 1 groups need UPDATE_FULL rights on the NCR_SAFETY object for this
                    // group and login; any answer other than CAN_UPDATE returns FAIL without a
                    // message added in this method. Types other than 1 and 2 get no security check
                    // here.
                    if (new CSecurity(ref moBaton).CheckSecurity<CEnumerator.NCRSafety.Security>(CEnumerator.Objects.NCR_SAFETY, oUpdateNCRGroup.nCRGroupHeader.NCR_GROUP_ID.Value, CEnumerator.NCRSafety.Security.UPDATE_FULL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.CAN_UPDATE)
                    {
                        return oReturnCode;
                    }
                }
                else if (iNCRTypeID == 2)
                {
                    // Type 2 groups get the same check against the NCR_QUALITY object and its own
                    // UPDATE_FULL right.
                    if (new CSecurity(ref moBaton).CheckSecurity<CEnumerator.NCRQuality.Security>(CEnumerator.Objects.NCR_QUALITY, oUpdateNCRGroup.nCRGroupHeader.NCR_GROUP_ID.Value, CEnumerator.NCRQuality.Security.UPDATE_FULL, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.CAN_UPDATE)
                    {
                        return oReturnCode;
                    }
                }

                // clear parameters
                oDataSetTemp = new DataSet();

                // The filter set counts other groups with the same name, order and type; excluding
                // this group's own id lets a group keep its current name. Example: renaming group
                // 12 to a name already used by group 15 on the same order and type gives a count
                // of 1 and fails.
                CSQLManager.MakeParm(ref oDataSetTemp, "GROUP_NAME", CEnumerator.DBManager.DataTypes.STRING, oUpdateNCRGroup.nCRGroupHeader.GROUP_NAME.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDataSetTemp, "NCR_GROUP_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iNCRGroupId.ToString(), CEnumerator.DBManager.DBOperators.NOT_EQUAL);
                // The order filter uses the order from the request when given, else the order
                // stored on the group, so a name is checked against the order the group will
                // belong to after the update.
                CSQLManager.MakeParm(ref oDataSetTemp, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oUpdateNCRGroup.nCRGroupHeader.ORDER_ID == null ? iOrderID.ToString() : oUpdateNCRGroup.nCRGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                CSQLManager.MakeParm(ref oDataSetTemp, "NCR_TYPE_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iNCRTypeID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                // A name clash stops validation immediately, unlike the field checks below, which
                // keep going to gather more messages.
                if (oDBManager.GetRowCount("NCR_GROUP_HDR", "GROUP_NAME", oDataSetTemp) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_NCR_GROUP_WITH_SIMILAR_NAME_ALREADY_EXISTS), "");
                    return oReturnCode;
                }

                #region NCR Group Validation

                // Each optional header field counts as supplied only when it has a value other
                // than int.MinValue, which callers use as a second way to mean "not set".
                if (oUpdateNCRGroup.nCRGroupHeader.ORIGIN_ID.HasValue &&
                    oUpdateNCRGroup.nCRGroupHeader.ORIGIN_ID != int.MinValue)
                {
                    bHasValidationTarget = true;
                    // A fresh DataSet is created before each lookup so filters from an earlier
                    // check are not added to this one.
                    oDataSetTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDataSetTemp, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oUpdateNCRGroup.nCRGroupHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    // The origin must match at least one row in ORIGIN by ORIGIN_ID.
                    if (oDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", oDataSetTemp) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_ORIGIN_DOESNT_EXISTS), "");
                        bIsValid = false;
                    }
                }

                // The order area must exist and belong to the same order used for the name check,
                // the request's ORDER_ID or else the stored one.
                if (oUpdateNCRGroup.nCRGroupHeader.ORD_AREA_ID.HasValue &&
                    oUpdateNCRGroup.nCRGroupHeader.ORD_AREA_ID != int.MinValue)
                {
                    bHasValidationTarget = true;
                    oDataSetTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDataSetTemp, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oUpdateNCRGroup.nCRGroupHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDataSetTemp, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oUpdateNCRGroup.nCRGroupHeader.ORDER_ID == null ? iOrderID.ToString() : oUpdateNCRGroup.nCRGroupHeader.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    if (oDBManager.GetRowCount("ORDER_AREA", "ORD_AREA_ID", oDataSetTemp) <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_ORDER_AREA_DOESNT_EXISTS), "");
                        bIsValid = false;
                    }
                }

                // The approver is a user id checked through CUtility.IsValidUser rather than a
                // table count.
                if (oUpdateNCRGroup.nCRGroupHeader.APPROVER.HasValue &&
                    oUpdateNCRGroup.nCRGroupHeader.APPROVER != int.MinValue)
                {
                    bHasValidationTarget = true;
                    if (!oUtility.IsValidUser(oUpdateNCRGroup.nCRGroupHeader.APPROVER.Value))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_NCR_GROUP_APPROVER_DOESNT_EXISTS), "");
                        bIsValid = false;
                    }
                }

                // The specialisation must exist in SPECIALISATION_MASTER; a failure here adds the
                // DM_COMPONENT_DOESNT_EXISTS message.
                if (oUpdateNCRGroup.nCRGroupHeader.SPECIALISATION_ID.HasValue &&
                    oUpdateNCRGroup.nCRGroupHeader.SPECIALISATION_ID != int.MinValue)
                {
                    bHasValidationTarget = true;
                    oDataSetTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDataSetTemp, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oUpdateNCRGroup.nCRGroupHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    if (oDBManager.GetRowCount("SPECIALISATION_MASTER", "SPECIALISATION_ID", oDataSetTemp) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_COMPONENT_DOESNT_EXISTS), "");
                        bIsValid = false;
                    }
                }

                // VENDOR_ID is looked up in the ORIGIN table as an ORIGIN_ID value, the same table
                // used for the origin check above.
                if (oUpdateNCRGroup.nCRGroupHeader.VENDOR_ID.HasValue &&
                    oUpdateNCRGroup.nCRGroupHeader.VENDOR_ID != int.MinValue)
                {
                    bHasValidationTarget = true;
                    oDataSetTemp = new DataSet();
                    CSQLManager.MakeParm(ref oDataSetTemp, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oUpdateNCRGroup.nCRGroupHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    if (oDBManager.GetRowCount("ORIGIN", "ORIGIN_ID", oDataSetTemp) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_VENDOR_DOESNT_EXISTS), "");
                        bIsValid = false;
                    }
                }

                // The resolver list may mix RESOLVE entries with CC entries; only RESOLVE entries
                // are validated as users, while CC entries are used in the set difference further
                // down.
                if (oUpdateNCRGroup.nCRGroupResolveUsers != null && oUpdateNCRGroup.nCRGroupResolveUsers.Count > 0)
                {
                    bHasValidationTarget = true;
                    oNCRGroupResolveUser = oUpdateNCRGroup.nCRGroupResolveUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.RESOLVE).ToList();
                    if (oNCRGroupResolveUser != null && oNCRGroupResolveUser.Count > 0)
                    {
                        // Entries with a null USER_ID are skipped here; an unknown user clears
                        // bIsValid without adding a message in this method.
                        for (int i = 0; i < oNCRGroupResolveUser.Count; i++)
                        {
                            if (oNCRGroupResolveUser[i].USER_ID != null)
                            {
                                if (!oUtility.IsValidUser(oNCRGroupResolveUser[i].USER_ID.Value))
                                {
                                    bIsValid = false;
                                }
                            }
                        }

                        // Duplicates are found by comparing the RESOLVE count with the count of
                        // distinct USER_IDs. Example: users 3, 3, 4 give 3 against 2, so the
                        // duplicate message is added. Two null USER_IDs also count as a duplicate,
                        // since Distinct treats nulls as equal.
                        iNCRGroupResolveCount = oUpdateNCRGroup.nCRGroupResolveUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.RESOLVE).Count();
                        if (iNCRGroupResolveCount != oUpdateNCRGroup.nCRGroupResolveUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.RESOLVE).
                            Select(x => x.USER_ID).Distinct().Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_NCR_GROUP_RESOLVER_DUPLICATES_NOT_ALLOWED), "");
                            bIsValid = false;
                        }

                        // validate if user exists in NCR Group CC's
                        if (oUpdateNCRGroup.nCRGroupResolveUsers.Any(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.RESOLVE))
                        {
                            // get resolvers users excluding resolvers user specified
                            IEnumerable<int?> originalSetMinusReducedSet = oUpdateNCRGroup.nCRGroupResolveUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.RESOLVE).Select(x => x.USER_ID).ToList().Except(
                                    oUpdateNCRGroup.nCRGroupResolveUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.CC).Select(x => x.USER_ID).ToList()
                                    );

                            // Except yields the distinct resolver ids that are not also CC
                            // entries. Example: resolvers 5 and 7 with CC 7 leave {5} and go on to
                            // the lookup; resolvers 5 and 7 with no CC leave {5, 7}, a count of 2,
                            // which adds the resolver-and-CC message.
                            if (originalSetMinusReducedSet.Count() > 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_NCR_GROUP_USER_CANNOT_BE_BOTH_RESOLVER_AND_CC), "");
                                bIsValid = false;
                            }
                            else
                            {
                                resolverUserID = string.Empty;
                                // With at most one id left, the join gives either an empty string,
                                // meaning every resolver is also a CC entry and no lookup runs, or
                                // a single id such as "5".
                                resolverUserID = string.Join(",", originalSetMinusReducedSet);
                                if (resolverUserID.Length > 0)
                                {
                                    oDBManager = new CDBManager(ref moBaton);
                                    CTools oTools = new CTools(ref moBaton);
                                    oDataSetLookup = new DataSet();
                                    // The resolver id and the group id are passed to GetSQL, which
                                    // builds the query text, so the SQL object below carries no
                                    // separate Parameter list.
                                    sParam = new List<string>() { { resolverUserID } };
                                    sParam.Add(oUpdateNCRGroup.nCRGroupHeader.NCR_GROUP_ID.ToString());
                                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT
                                        , (int)CDefectManagementDefinitions.DefectManagementSqlIdentifier.GET_NCR_GROUP_RESOLVER_BY_USER_ID, sParam);
                                    myQuery = new List<SQL>();
                                    myQuery.Add(new SQL()
                                    {
                                        Query = sSql
                                    });
                                    oDataSetLookup = new DataSet();
                                    oDataSetLookup = oDBManager.GetData(myQuery);

                                    // The query is expected to return a COUNT column; any
                                    // first-row value other than the text "0" adds the message and
                                    // marks the request invalid, while an empty or null result
                                    // lets it pass.
                                    if (oDataSetLookup != null && oDataSetLookup.Tables.Count > 0 && oDataSetLookup.Tables[0].Rows.Count > 0
                                        && !oDataSetLookup.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_NCR_GROUP_USERS_DOES_NOT_EXISTS_IN_CC_FOR_RESOLVE), "");
                                        bIsValid = false;
                                    }
                                }
                            }
                        }
                    }
                }

                // Notification entries follow the same steps as resolvers, with
                // REJECT_NOTIFICATION as the checked operation and NOTIFICATION as the set
                // subtracted.
                if (oUpdateNCRGroup.nCRGroupNotificationUsers != null && oUpdateNCRGroup.nCRGroupNotificationUsers.Count > 0)
                {
                    bHasValidationTarget = true;
                    oNCRGroupNotificationUser = oUpdateNCRGroup.nCRGroupNotificationUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.REJECT_NOTIFICATION).ToList();
                    if (oNCRGroupNotificationUser != null && oNCRGroupNotificationUser.Count > 0)
                    {
                        // As with resolvers, null USER_IDs are skipped and unknown users clear
                        // bIsValid without a message here.
                        for (int i = 0; i < oNCRGroupNotificationUser.Count; i++)
                        {
                            if (oNCRGroupNotificationUser[i].USER_ID != null)
                            {
                                if (!oUtility.IsValidUser(oNCRGroupNotificationUser[i].USER_ID.Value))
                                {
                                    bIsValid = false;
                                }
                            }
                        }
                        // Same count versus distinct-count test as for resolvers, over
                        // REJECT_NOTIFICATION entries only.
                        iNCRGroupNotificationCount = oUpdateNCRGroup.nCRGroupNotificationUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.REJECT_NOTIFICATION).Count();
                        if (iNCRGroupNotificationCount != oUpdateNCRGroup.nCRGroupNotificationUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.REJECT_NOTIFICATION).Select(x => x.USER_ID).Distinct().Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_NCR_GROUP_NOTIFIER_DUPLICATES_NOT_ALLOWED), "");
                            bIsValid = false;
                        }
                        // validate if user exists in NCR Group CC's
                        if (oUpdateNCRGroup.nCRGroupNotificationUsers.Any(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.REJECT_NOTIFICATION))
                        {
                            // get Notification users excluding CC users specified
                            IEnumerable<int?> originalSetMinusReducedSet = oUpdateNCRGroup.nCRGroupNotificationUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.REJECT_NOTIFICATION).Select(x => x.USER_ID).ToList().Except(
                                    oUpdateNCRGroup.nCRGroupNotificationUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.NOTIFICATION).Select(x => x.USER_ID).ToList()
                                    );

                            resolverUserID = string.Empty;
                            // Unlike the resolver branch, no limit is placed on how many ids
                            // remain, so the join can produce a list such as "5,7" that is passed
                            // as one parameter to GetSQL.
                            resolverUserID = string.Join(",", originalSetMinusReducedSet.ToArray());
                            if (resolverUserID.Length > 0)
                            {
                                oDBManager = new CDBManager(ref moBaton);
                                CTools oTools = new CTools(ref moBaton);
                                oDataSetLookup = new DataSet();
                                // Parameters are the joined id list followed by the group id, in
                                // that order, for the GET_NCR_GROUP_NOTIFIER_BY_USER_ID query.
                                sParam = new List<string>() { { resolverUserID } };
                                sParam.Add(oUpdateNCRGroup.nCRGroupHeader.NCR_GROUP_ID.ToString());
                                sSql = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT
                                    , (int)CDefectManagementDefinitions.DefectManagementSqlIdentifier.GET_NCR_GROUP_NOTIFIER_BY_USER_ID, sParam);
                                myQuery = new List<SQL>();
                                myQuery.Add(new SQL()
                                {
                                    Query = sSql
                                });
                                oDataSetLookup = new DataSet();
                                oDataSetLookup = oDBManager.GetData(myQuery);

                                // A non-"0" COUNT in the first row adds the reject-notification
                                // message and marks the request invalid.
                                if (oDataSetLookup != null && oDataSetLookup.Tables.Count > 0 && oDataSetLookup.Tables[0].Rows.Count > 0
                                    && !oDataSetLookup.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_NCR_GROUP_USERS_DOES_NOT_EXISTS_IN_CC_FOR_REJECT_NOTIFICATION), "");
                                    bIsValid = false;
                                }
                            }
                        }
                    }
                }

                // Closure entries follow the same pattern, with CLOSE_NOTIFICATION as the checked
                // operation and FUTURE_CLOSE_NOTIFICATION as the set subtracted.
                if (oUpdateNCRGroup.nCRGroupClosureUsers != null && oUpdateNCRGroup.nCRGroupClosureUsers.Count > 0)
                {
                    bHasValidationTarget = true;
                    oNCRGroupClosureUser = oUpdateNCRGroup.nCRGroupClosureUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.CLOSE_NOTIFICATION).ToList();
                    if (oNCRGroupClosureUser != null && oNCRGroupClosureUser.Count > 0)
                    {
                        for (int i = 0; i < oNCRGroupClosureUser.Count; i++)
                        {
                            if (oNCRGroupClosureUser[i].USER_ID != null)
                            {
                                if (!oUtility.IsValidUser(oNCRGroupClosureUser[i].USER_ID.Value))
                                {
                                    bIsValid = false;
                                }
                            }
                        }

                        // Duplicate CLOSE_NOTIFICATION users are found the same way, by comparing
                        // the plain count with the distinct USER_ID count.
                        if (oUpdateNCRGroup.nCRGroupClosureUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.CLOSE_NOTIFICATION).Count() != oUpdateNCRGroup.nCRGroupClosureUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.CLOSE_NOTIFICATION).
                            Select(x => x.USER_ID).Distinct().Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_NCR_GROUP_CLOSERS_DUPLICATES_NOT_ALLOWED), "");
                            bIsValid = false;
                        }

                        // validate if user exists in NCR Group CC's
                        if (oUpdateNCRGroup.nCRGroupClosureUsers.Any(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.CLOSE_NOTIFICATION))
                        {
                            // get Notification users excluding CC users specified
                            IEnumerable<int?> originalSetMinusReducedSet = oUpdateNCRGroup.nCRGroupClosureUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.CLOSE_NOTIFICATION).Select(x => x.USER_ID).ToList().Except(
                                    oUpdateNCRGroup.nCRGroupClosureUsers.Where(x => x.OPERATION_ID == (int)CDefectManagementDefinitions.OperationType.FUTURE_CLOSE_NOTIFICATION).Select(x => x.USER_ID).ToList()
                                    );


                            resolverUserID = string.Empty;
                            // The joined id list may hold several ids; an empty result skips the
                            // lookup.
                            resolverUserID = string.Join(",", originalSetMinusReducedSet.ToArray());
                            if (resolverUserID.Length > 0)
                            {
                                oDBManager = new CDBManager(ref moBaton);
                                CTools oTools = new CTools(ref moBaton);
                                oDataSetLookup = new DataSet();
                                // Parameters are the joined ids, then the group id, for
                                // GET_NCR_GROUP_CLOSURE_BY_USER_ID.
                                sParam = new List<string>() { { resolverUserID } };
                                sParam.Add(oUpdateNCRGroup.nCRGroupHeader.NCR_GROUP_ID.ToString());
                                sSql = CSQLManager.GetSQL(CEnumerator.Modules.DEFECT_MANAGEMENT
                                    , (int)CDefectManagementDefinitions.DefectManagementSqlIdentifier.GET_NCR_GROUP_CLOSURE_BY_USER_ID, sParam);
                                myQuery = new List<SQL>();
                                myQuery.Add(new SQL()
                                {
                                    Query = sSql
                                });
                                oDataSetLookup = new DataSet();
                                oDataSetLookup = oDBManager.GetData(myQuery);

                                // A non-"0" COUNT in the first row adds the close-notification
                                // message and marks the request invalid.
                                if (oDataSetLookup != null && oDataSetLookup.Tables.Count > 0 && oDataSetLookup.Tables[0].Rows.Count > 0
                                    && !oDataSetLookup.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_NCR_GROUP_USERS_DOES_NOT_EXISTS_IN_CC_FOR_CLOSE_NOTIFICATION), "");
                                    bIsValid = false;
                                }
                            }

                        }
                    }
                }

                // This runs only after every check, so a request that supplies no optional field
                // and no non-empty user list gets its own message instead of passing with nothing
                // validated.
                if (!bHasValidationTarget)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.DM_NOT_A_VLAID_CALL), "");
                    return oReturnCode;
                }

                // SUCCESS is set only here, as the last step in the try block, so any exception
                // leaves the result at FAIL.
                if (bIsValid)
                {
                    oReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }

                #endregion NCR Group Validation

            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of the general exception message; no
                // rethrow happens, so the caller sees only FAIL and the message.
                sParam = new List<string>();
                sParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECT_MANAGEMENT, CEnumerator.MessagesList.BIZ_GENERAL_EXCEPTION, sParam));
            }
            finally
            {
                // The EXIT diagnosis runs on every path, including early returns and caught
                // exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oDBManager = null;
                sParam = null;
                oUtility = null;
                oDataSet = null;
                oDataSetTemp = null;
                oNCRGroupResolveUser = null;
                oNCRGroupNotificationUser = null;
                oNCRGroupClosureUser = null;
                oDataSetLookup = null;
            }

            // Reached after the try block completes or after the catch block; early returns inside
            // the try block leave before this line.
            return oReturnCode;

        }
    }
}
