/*
 * Four private checks decide a user's SecurityAccess for cost items, task attachments, snag list
 * objects and issue list objects. The cost, snag and issue checks first resolve the given object
 * to an order id, using a header-table field lookup or a stored SQL statement. They then ask
 * GetSecurityAccess at OBJECT level for that order, where NO_ACCESS or WRITE_ACCESS ends the
 * check. Any other result falls through to a PROGRAMME-level call with the original object id, and
 * there anything below write becomes NO_ACCESS. The attachment check works from the task and the
 * attaching user, using the task's genealogy key and a TASK-level call. Denials add a message to
 * moBaton.Messages, while bad input and failed lookups throw NucleusException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using Objects = Wrench_Shared.CEnumerator.Objects;

namespace PelvaNix {
    public partial class CSecurity {

        #region PRIVATE_METHODS
        /// <summary>
        /// Maps the security type and object kind to an order id before checking access. For
        /// example, BUDGET with COST_BUDGET_LINE_ITEM and id 42 reads ORDER_ID from
        /// COST_BUDGET_LINEITEM where BUDGET_LINEITEM_ID equals 42. A type and object pair that no
        /// branch handles leaves iOrderId at -1, so only the programme-level check runs. The method
        /// never returns READ_ACCESS, because the programme step turns it into NO_ACCESS.
        /// </summary>
        private SecurityAccess CheckCostObjectSecurity(int iObjectId, Cost.Security eSecurityType, string sLoginName, Objects eObject) {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            SecurityAccess iRetVal = SecurityAccess.NO_ACCESS;
            DataSet oDataSet;
            DataSet aoDataSet = null;
            string sPOLogicalLib = string.Empty;
            string sSQL = string.Empty;
            int iOrderId = -1;

            try {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.METHOD_ENTRY);

                // Object ids must be 1 or more. A blank or whitespace-only login is rejected with
                // the same SECURITY message 2.
                if (iObjectId < 1 || sLoginName.Trim().Length == 0) {
                    throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 2, null));
                }

                // First to check at object level

                oDBManager = new CDBManager(ref moBaton);
                // Each block below tests a different eSecurityType, so only the block for the
                // given type can set iOrderId. Passing ORDER as the object kind makes the object
                // id the order id directly.
                if (eSecurityType == Cost.Security.BUDGET && eObject == Objects.COST_BUDGET_LINE_ITEM) {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "BUDGET_LINEITEM_ID", DBManager.DataTypes.INTEGER, iObjectId.ToString(), DBManager.DBOperators.EQUALS);
                    oDBManager = new CDBManager(ref moBaton);

                    // Only a FAILURE return code counts as an error here. Any other code continues
                    // with whatever value iOrderId holds after the call.
                    if (oDBManager.GetFieldValue<int>("COST_BUDGET_LINEITEM", "ORDER_ID", ref iOrderId, oDataSet) == ReturnCode.FAILURE) {
                        throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.RESOURCES, 293, null));
                    }
                }
                else if (eSecurityType == Cost.Security.BUDGET && eObject == Objects.ORDER) {
                    iOrderId = iObjectId;
                }

                // The OTC line item is resolved through stored SQL entry 55 of the COST module,
                // with the line item id as its only parameter, rather than through a header-table
                // field lookup.
                if (eSecurityType == Cost.Security.OTC && eObject == Objects.COST_OTC_LINEITEM) {
                    List<string> oParams = new List<string> {
                        iObjectId.ToString()
                    };

                    sSQL = CSQLManager.GetSQL(Modules.COST, 55, oParams);
                    aoDataSet = new DataSet();
                    aoDataSet = oDBManager.GetData(sSQL);

                    // A null result, a data set with no table, or a table with no rows all raise
                    // COST message 107.
                    if (aoDataSet == null || aoDataSet.Tables.Count < 1 || aoDataSet.Tables[0].Rows.Count < 1) {
                        throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.COST, 107, null));
                    }

                    // If ORDER_ID is DBNull or not numeric, TryParse sets iOrderId to 0. The
                    // object-level check is then skipped and only the programme-level check
                    // decides.
                    int.TryParse(aoDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                }
                else if (eSecurityType == Cost.Security.OTC && eObject == Objects.ORDER) {
                    iOrderId = iObjectId;
                }

                if (eSecurityType == Cost.Security.CHANGE_REQUEST && eObject == Objects.COST_CHANGE_REQUEST) {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "CHANGE_REQUEST_ID", DBManager.DataTypes.INTEGER, iObjectId.ToString(), DBManager.DBOperators.EQUALS);
                    oDBManager = new CDBManager(ref moBaton);

                    if (oDBManager.GetFieldValue<int>("COST_CHANGE_REQUEST_HDR", "ORDER_ID", ref iOrderId, oDataSet) == ReturnCode.FAILURE) {
                        throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.RESOURCES, 294, null));
                    }
                }
                else if (eSecurityType == Cost.Security.CHANGE_REQUEST && eObject == Objects.ORDER) {
                    iOrderId = iObjectId;
                }

                // This block reuses the oDBManager created before the budget block instead of
                // creating a new one.
                if (eSecurityType == Cost.Security.CHANGE_ORDER && eObject == Objects.COST_CHANGE_ORDER) {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "CHANGE_ORDER_ID", DBManager.DataTypes.INTEGER, iObjectId.ToString(), DBManager.DBOperators.EQUALS);

                    if (oDBManager.GetFieldValue<int>("COST_CHANGE_ORDER_HDR", "ORDER_ID", ref iOrderId, oDataSet) == ReturnCode.FAILURE) {
                        throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.RESOURCES, 295, null));
                    }
                }
                else if (eSecurityType == Cost.Security.CHANGE_ORDER && eObject == Objects.ORDER) {
                    iOrderId = iObjectId;
                }
                else if (eSecurityType == Cost.Security.COST_FORECAST && eObject == Objects.ORDER) {
                    iOrderId = iObjectId;
                }

                // For these five types the object id is taken as the order id whatever eObject is.
                // This if also stops the forecast membership branch from running for them.
                if (eSecurityType == Cost.Security.DETAIL_CHANGE_ORDER || eSecurityType == Cost.Security.CHANGE_REQUEST_AMOUNT || eSecurityType == Cost.Security.CHANGE_REQUEST_INFO || eSecurityType == Cost.Security.DETAIL_CHANGE_ORDER_INFO || eSecurityType == Cost.Security.COST_ITEM) {
                    iOrderId = iObjectId;
                }
                else if (eSecurityType == CEnumerator.Cost.Security.COST_FORECAST && eObject == CEnumerator.Objects.ORDER) {
                    oDBManager = new CDBManager(ref moBaton);
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", DBManager.DataTypes.INTEGER, iOrderId.ToString(), DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", DBManager.DataTypes.TEXT, sLoginName, DBManager.DBOperators.EQUALS);
                    // COST_FORECAST on an ORDER requires at least one ORDER_RESOURCES row that
                    // matches both the order and the login. With none, the method returns
                    // NO_ACCESS with SECURITY message 242 and never calls GetSecurityAccess.
                    if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSet) < 1) {
                        moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 242, null));
                        iRetVal = SecurityAccess.NO_ACCESS;
                        return iRetVal;
                    }
                }

                // The object-level result is final only when it is NO_ACCESS or WRITE_ACCESS. Any
                // other value, such as READ_ACCESS, falls through to the programme-level check.
                if(iOrderId > 0) {
                    iRetVal = GetSecurityAccess<CEnumerator.Cost.Security>(SecurityLevel.OBJECT, eSecurityType, sLoginName, ref sPOLogicalLib, iOrderId);
                    if (iRetVal == SecurityAccess.NO_ACCESS) {
                        iRetVal = SecurityAccess.NO_ACCESS;
                        // Forecast checks on an order report SECURITY message 243, and every other
                        // denial reports message 45.
                        if(eSecurityType == Cost.Security.COST_FORECAST && eObject == Objects.ORDER) {
                            moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 243, null));
                        } else {
                            moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 45, null));
                        }
                        return iRetVal;
                    }
                    else if (iRetVal == SecurityAccess.WRITE_ACCESS) {
                        iRetVal = SecurityAccess.WRITE_ACCESS;
                        return iRetVal;
                    }
                }

                // The programme-level call passes iObjectId, not the resolved iOrderId. For a line
                // item, change request or change order, it is therefore queried with that object's
                // own id.
                iRetVal = GetSecurityAccess<CEnumerator.Cost.Security>(SecurityLevel.PROGRAMME, eSecurityType, sLoginName, ref sPOLogicalLib, iObjectId);
                // A read-only programme result is treated the same as no access. A successful
                // return at the end therefore carries only what the programme level gave beyond
                // read.
                if (iRetVal == SecurityAccess.NO_ACCESS || iRetVal == SecurityAccess.READ_ACCESS) {
                    iRetVal = SecurityAccess.NO_ACCESS;
                    if (eSecurityType == Cost.Security.COST_FORECAST && eObject == Objects.ORDER) {
                        moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 243, null));
                    } else {
                        moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 45, null));
                    }
                    return iRetVal;
                }
            } finally {
                // The finally block runs on every return and on every thrown NucleusException, so
                // METHOD_EXIT is logged on all paths.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.METHOD_EXIT);
                oDiagnostics = null;
                oDataSet = null;
                oDBManager = null;
            }

            return iRetVal;
        }

        /// <summary>
        /// Starts from READ_ACCESS and reads the related file's TASK_ID and ATTACHED_BY columns
        /// through IN_TRAY SQL entry 313. The task's genealogy key decides whether the check can go
        /// on. The attacher gets write straight away for FULL_CONTROL, and for ATTACHMENT_DELETE as
        /// well. Everyone else goes through the TASK-level check, where anything below write
        /// becomes NO_ACCESS.
        /// </summary>
        private SecurityAccess CheckTaskRelatedFilesSecurity(int iRelatedFileId, Task.Security eSecurityType, string sLoginName) {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            SecurityAccess iRetVal = SecurityAccess.READ_ACCESS;
            DataSet oDataSet, aoDataSet;
            List<string> oParams;
            string sPOLogicalLib = string.Empty;
            string sSQL = string.Empty;
            string sLogicalLib = string.Empty;
            string sRH = string.Empty;
            int iGenoKey = 0;
            int iTaskId = -1;

            try {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.METHOD_ENTRY);

                // The related file id must be 1 or more, and the login must contain more than
                // whitespace.
                if (iRelatedFileId < 1 || sLoginName.Trim().Length == 0) {
                    throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 2, null));
                }

                // First to check at object level

                oDBManager = new CDBManager(ref moBaton);

                oParams = new List<string>
                {
                    iRelatedFileId.ToString()
                };

                sSQL = CSQLManager.GetSQL(Modules.IN_TRAY, 313, oParams);

                aoDataSet = oDBManager.GetData(sSQL);

                // A missing result, table or row raises IN_TRAY message 383 before any access is
                // judged.
                if (aoDataSet == null || aoDataSet.Tables.Count == 0 || aoDataSet.Tables[0].Rows.Count == 0) {
                    throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.IN_TRAY, 383, null));
                }

                int.TryParse(aoDataSet.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                // sRH is compared to sLoginName with the string == operator, which is ordinal and
                // case-sensitive, so "Ann" and "ann" do not match.
                sRH = aoDataSet.Tables[0].Rows[0]["ATTACHED_BY"].ToString();
                
                CGenealogy oGenealogy = new CGenealogy(ref moBaton);
                // The genealogy key is looked up for the task under the IN_TRAY object type. A key
                // below 1 ends the check with NO_ACCESS and OBJ_TYPE message 59.
                iGenoKey = oGenealogy.GetObjectGenokey(Objects.IN_TRAY, iTaskId);

                if (iGenoKey < 1) {
                    iRetVal = SecurityAccess.NO_ACCESS;
                    CTools oTool = new CTools(ref moBaton);
                    moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.OBJ_TYPE, 59, null));
                    return iRetVal;
                }
                
                else if (eSecurityType == Task.Security.FULL_CONTROL && sRH == sLoginName) {
                    iRetVal = SecurityAccess.WRITE_ACCESS;
                    return iRetVal;
                }

                // author will do something which is specific to author role
                else if (eSecurityType == Task.Security.ATTACHMENT_DELETE) {
                    if (sRH == sLoginName) {
                        iRetVal = SecurityAccess.WRITE_ACCESS;
                        return iRetVal;
                    }
                    else {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", DBManager.DataTypes.TEXT, sLoginName, DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref oDataSet, "GROUP_CODE", DBManager.DataTypes.INTEGER, "1", DBManager.DBOperators.EQUALS);
                        if (oDBManager.GetRowCount("USERS_IN_GROUP", "GROUP_CODE", oDataSet) < 1) {
                            moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 47, null));
                            iRetVal = SecurityAccess.NO_ACCESS;
                            return iRetVal;
                        }
                    }
                }

                // The TASK-level call gets both the genealogy key and the task id. It fills
                // sPOLogicalLib through ref, and that value is used in the denial message below.
                iRetVal = GetSecurityAccess<CEnumerator.Task.Security>(SecurityLevel.TASK, eSecurityType, sLoginName, ref sPOLogicalLib, iGenoKey, iTaskId);

                if ((iRetVal == SecurityAccess.NO_ACCESS) || (iRetVal == SecurityAccess.READ_ACCESS)) {
                    iRetVal = SecurityAccess.NO_ACCESS;

                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", DBManager.DataTypes.INTEGER, iGenoKey.ToString(), DBManager.DBOperators.EQUALS);

                    // This lookup is stricter than the order lookups elsewhere: any result other
                    // than SUCCESSFULLY_COMPLETED raises OBJ_TYPE message 3 instead of the denial.
                    if (oDBManager.GetFieldValue<string>("GENEALOGY", "GENEALOGY_STRING", ref sLogicalLib, oDataSet) != ReturnCode.SUCCESSFULLY_COMPLETED) {
                        throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.OBJ_TYPE, 3, null));
                    }

                    oParams = new List<string>
                    {
                        sPOLogicalLib, sLogicalLib
                    };

                    // Message 12 is built from sPOLogicalLib and the task's genealogy string. It
                    // is added only if an equal message is not already in moBaton.Messages, so
                    // removing several attachments of the same task reports it once.
                    if(!moBaton.Messages.Contains(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 12, oParams))) { // for multiple attachment removal animosity
                        moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 12, oParams));
                    }

                    return iRetVal;
                }


            } finally {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.METHOD_EXIT);
                oDBManager = null;
                oDiagnostics = null;
                oDataSet = null;
                aoDataSet = null;
                oParams = null;
            }

            // Reached only when the TASK-level result is above read, and that result is returned
            // unchanged.
            return iRetVal;
        }

        /// <summary>
        /// Works like the cost check, but reads the order id from SNAG_HDR or SNAG_GROUP_HDR. Only
        /// OBJECT_LEVEL and DIRECT_ACCESS set an order id, so other types go straight to the
        /// programme-level check. All denials use SECURITY message 45.
        /// </summary>
        private SecurityAccess CheckSnagListObjectSecurity(int iObjectId, SnagList.Security eSecurityType, string sLoginName, Objects eObjects) {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            SecurityAccess iRetVal = SecurityAccess.NO_ACCESS;
            DataSet oDataSet;
            string sPOLogicalLib = string.Empty;
            int iOrderId = -1;

            try {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.METHOD_ENTRY);

                if (sLoginName.Trim().Length == 0) {
                    throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 2, null));
                }
                // DIRECT_ACCESS is the only type allowed an object id below 1. With id 0, iOrderId
                // becomes 0, so the object-level check is skipped and only the programme level is
                // asked.
                if (eSecurityType != SnagList.Security.DIRECT_ACCESS && iObjectId < 1) {
                    throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 2, null));
                }

                // First to check at object level

                CDBManager oDBManager = new CDBManager(ref moBaton);
                // Under OBJECT_LEVEL, an eObjects value other than SNAG or SNAG_GROUP leaves
                // iOrderId at -1.
                if (eSecurityType == SnagList.Security.OBJECT_LEVEL) {
                    if (eObjects == Objects.SNAG) {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "SNAG_ID", DBManager.DataTypes.INTEGER, iObjectId.ToString(), DBManager.DBOperators.EQUALS);
                        oDBManager = new CDBManager(ref moBaton);

                        if (oDBManager.GetFieldValue<int>("SNAG_HDR", "ORDER_ID", ref iOrderId, oDataSet) == ReturnCode.FAILURE) {
                            throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.RESOURCES, 296, null));
                        }
                    }
                    else if (eObjects == Objects.SNAG_GROUP) {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "SNAG_GROUP_ID", DBManager.DataTypes.INTEGER, iObjectId.ToString(), DBManager.DBOperators.EQUALS);
                        oDBManager = new CDBManager(ref moBaton);

                        if (oDBManager.GetFieldValue<int>("SNAG_GROUP_HDR", "ORDER_ID", ref iOrderId, oDataSet) == ReturnCode.FAILURE) {
                            List<string> oParams = new List<string>() {
                                "Snag group"
                            };
                            throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.RESOURCES, 297, null));
                        }
                    }
                }

                // For DIRECT_ACCESS the caller's id is already the order id.
                if (eSecurityType == SnagList.Security.DIRECT_ACCESS) {
                    iOrderId = iObjectId;
                }

                // NO_ACCESS or WRITE_ACCESS at object level is final, and any other value falls
                // through to the programme level.
                if (iOrderId > 0) {
                    iRetVal = GetSecurityAccess<CEnumerator.SnagList.Security>(SecurityLevel.OBJECT, eSecurityType, sLoginName, ref sPOLogicalLib, iOrderId);
                    if (iRetVal == SecurityAccess.NO_ACCESS) {
                        iRetVal = SecurityAccess.NO_ACCESS;
                        moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 45, null));
                        return iRetVal;
                    }
                    else if (iRetVal == SecurityAccess.WRITE_ACCESS) {
                        iRetVal = SecurityAccess.WRITE_ACCESS;
                        return iRetVal;
                    }
                }

                // As in the cost check, the programme level gets the original object id, and a
                // read-only result there becomes NO_ACCESS.
                iRetVal = GetSecurityAccess<CEnumerator.SnagList.Security>(SecurityLevel.PROGRAMME, eSecurityType, sLoginName, ref sPOLogicalLib, iObjectId);
                if (iRetVal == SecurityAccess.NO_ACCESS || iRetVal == SecurityAccess.READ_ACCESS) {
                    iRetVal = SecurityAccess.NO_ACCESS;
                    moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 45, null));
                    return iRetVal;
                }
            } finally {
                // The finally block logs METHOD_EXIT on every return and exception.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.METHOD_EXIT);
                oDiagnostics = null;
                oDataSet = null;
            }

            return iRetVal;
        }

        /// <summary>
        /// Mirrors the snag check, reading the order id from ISSUE_HDR or ISSUE_GROUP_HDR. It
        /// raises the same RESOURCES messages 296 and 297 when a lookup fails.
        /// </summary>
        private SecurityAccess CheckIssueListObjectSecurity(int iObjectId, IssueList.Security eSecurityType, string sLoginName, Objects eObjects) {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            SecurityAccess iRetVal = SecurityAccess.NO_ACCESS;
            DataSet oDataSet;
            string sPOLogicalLib = string.Empty;
            int iOrderId = -1;

            try {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.METHOD_ENTRY);

                if (sLoginName.Trim().Length == 0) {
                    throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 2, null));
                }
                // Only DIRECT_ACCESS may pass an object id below 1. Every other type needs a
                // positive id.
                if (eSecurityType != IssueList.Security.DIRECT_ACCESS && iObjectId < 1) {
                    throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 2, null));
                }

                // First to check at object level

                CDBManager oDBManager = new CDBManager(ref moBaton);
                // Under OBJECT_LEVEL, only ISSUE and ISSUE_GROUP resolve an order. Any other kind
                // leaves iOrderId at -1 and skips the object-level step.
                if (eSecurityType == IssueList.Security.OBJECT_LEVEL) {
                    if (eObjects == Objects.ISSUE) {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "ISSUE_ID", DBManager.DataTypes.INTEGER, iObjectId.ToString(), DBManager.DBOperators.EQUALS);
                        oDBManager = new CDBManager(ref moBaton);

                        if (oDBManager.GetFieldValue<int>("ISSUE_HDR", "ORDER_ID", ref iOrderId, oDataSet) == ReturnCode.FAILURE) {
                            throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.RESOURCES, 296, null));
                        }
                    }
                    else if (eObjects == Objects.ISSUE_GROUP) {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "ISSUE_GROUP_ID", DBManager.DataTypes.INTEGER, iObjectId.ToString(), DBManager.DBOperators.EQUALS);
                        oDBManager = new CDBManager(ref moBaton);

                        if (oDBManager.GetFieldValue<int>("ISSUE_GROUP_HDR", "ORDER_ID", ref iOrderId, oDataSet) == ReturnCode.FAILURE) {
                            throw new NucleusException(CMsgManager.GetMessage<Modules>(Modules.RESOURCES, 297, null));
                        }
                    }
                }

                if (eSecurityType == IssueList.Security.DIRECT_ACCESS) {
                    iOrderId = iObjectId;
                }

                // The object-level result for the order is final when it is NO_ACCESS or
                // WRITE_ACCESS.
                if (iOrderId > 0) {
                    iRetVal = GetSecurityAccess<CEnumerator.IssueList.Security>(SecurityLevel.OBJECT, eSecurityType, sLoginName, ref sPOLogicalLib, iOrderId);
                    if (iRetVal == SecurityAccess.NO_ACCESS) {
                        iRetVal = SecurityAccess.NO_ACCESS;
                        moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 45, null));
                        return iRetVal;
                    }
                    else if (iRetVal == SecurityAccess.WRITE_ACCESS) {
                        iRetVal = SecurityAccess.WRITE_ACCESS;
                        return iRetVal;
                    }
                }

                // A programme-level result of read or none becomes NO_ACCESS with message 45. Any
                // higher result is returned at the end.
                iRetVal = GetSecurityAccess<CEnumerator.IssueList.Security>(SecurityLevel.PROGRAMME, eSecurityType, sLoginName, ref sPOLogicalLib, iObjectId);
                if (iRetVal == SecurityAccess.NO_ACCESS || iRetVal == SecurityAccess.READ_ACCESS) {
                    iRetVal = SecurityAccess.NO_ACCESS;
                    moBaton.Messages.Add(CMsgManager.GetMessage<Modules>(Modules.SECURITY, 45, null));
                    return iRetVal;
                }
            } finally {
                // Exit logging in the finally block runs on every return and exception.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.METHOD_EXIT);
                oDiagnostics = null;
                oDataSet = null;
            }

            return iRetVal;
        }
        #endregion
        }
    }
