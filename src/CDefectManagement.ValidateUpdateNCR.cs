/*
 * Validates a request to update an existing NCR against the NCR row already stored and against the
 * reference tables, before the update is saved. It loads the stored status, creator, approver,
 * order and type, then reads the order's reassign setting for that type. With these it decides
 * whether the calling user may edit, then checks the header fields, the resolve, notification and
 * closure user lists, the documents, the WBS tasks and the custom properties in that order. Some
 * failures return at once; most add a message to the shared moBaton.Messages, clear blnIsAllValid
 * and let the remaining checks run, so one call can report several problems. SUCCESSFUL is
 * returned only when no check failed and no exception was raised.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using System.DirectoryServices;
using Microsoft.Exchange.WebServices.Data;
using Wrench_Radar;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.DefectManagement;

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region Validations
        /// <summary>
        /// Returns DATA_VALIDATION_FAIL or SUCCESSFUL; the reasons for a failure are left as
        /// messages in moBaton.Messages. The helper objects (diagnostics, database manager,
        /// utility, security, custom properties) all receive moBaton by reference, so the user id,
        /// login name and message list are shared between them and this method.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdateNCR(NCRList oNCRList)
        {
            // Starts as a failure and is switched to SUCCESSFUL only by the last statement of the
            // try block, so any early return or any exception leaves the failure code in place.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.DATA_VALIDATION_FAIL;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            string sSQL = string.Empty;
            List<string> msg = null;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet oParamDS = null;
            CSecurity oSec = null;

            // Soft-failure flag: checks that clear it still let the later checks run, so the
            // caller gets every message at once rather than only the first.
            bool blnIsAllValid = true;

            // iDbUserCount is a scratch counter reused for several different values (CNT results
            // from queries and counts of RESOLVED_BY or APPROVED_BY entries), so it is reset
            // before each reuse.
            int iNCRStatus = -1, iUserCount = -1, iDbUserCount = -1, i = -1, iExistingDependencyCount = -1, iApprover = -1;
            DataSet oPreNCR = null;
            List<string> inputs = null;
            DataSet oCheckDS = null;

            // iVisible holds the order's allow-reassign-to-be-rectified setting for the NCR's
            // type; a value of 1 changes who may edit in the authorisation and resolve-user checks
            // below.
            int iOrderID = -1, iNCRTypeID = -1, iVisible = -1;

            DataSet oNCRDS = new DataSet();
            CCustomProperties props = null;
            DataSet propDS = new DataSet();
            DataRow row = null;

            try
            {
                // ENTRY is logged here and EXIT in the finally block, so the pair is written even
                // when the method returns early.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                oDBMgr = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // A missing request fails at once with message 2; every later step reads
                // oNCRList.nCRHeader.
                if (oNCRList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 2, null, 1));
                    return oReturnCode;
                }

                // The stored NCR is read first because the status, approver, creator, order and
                // type used below come from the database, not from the request.
                inputs = new List<string>();
                inputs.Add(oNCRList.nCRHeader.NCR_ID.Value.ToString());
                oPreNCR = new DataSet();
                // The query result is narrowed to the five columns this method reads from row 0.
                oPreNCR = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMGMT, (int)CEnumerator.QueryType.GET_NCR_LOCAL_RELAXED, inputs), "NCR_STATUS,CREATED_BY,APPROVER,ORDER_ID,NCR_TYPE_ID"), false);

                // An NCR id with no stored row fails at once with message 3.
                if (oPreNCR == null || oPreNCR.Tables.Count < 1 || oPreNCR.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 3, null, 1));
                    return oReturnCode;
                }

                // int.TryParse writes 0 when parsing fails, so a DBNull column (whose ToString is
                // an empty string) yields 0 here, not the -1 the variables were declared with.
                int.TryParse(oPreNCR.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                int.TryParse(oPreNCR.Tables[0].Rows[0]["APPROVER"].ToString(), out iApprover);
                int.TryParse(oPreNCR.Tables[0].Rows[0]["NCR_TYPE_ID"].ToString(), out iNCRTypeID);
                // The reassign setting is read from ORDER_SETTINGS for the stored order and a
                // column chosen by the stored type. For a type that is neither SAFETY nor QUALITY,
                // no read is made and iVisible stays -1.
                if(iNCRTypeID == (int)CEnumerator.DefectManagement.NCRType.SAFETY)
                {
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderID.ToString());
                    oDBMgr.GetFieldValue(CEnumerator.DBTable.ORDER_SETTINGS.ToString(), CEnumerator.DBColumns.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY.ToString(),
                        ref iVisible, oParamDS);
                }
                else if (iNCRTypeID == (int)CEnumerator.DefectManagement.NCRType.QUALITY)
                {
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, iOrderID.ToString());
                    oDBMgr.GetFieldValue(CEnumerator.DBTable.ORDER_SETTINGS.ToString(), CEnumerator.DBColumns.ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY.ToString(),
                        ref iVisible, oParamDS);
                }

                /*For checking whether the user is authorised to close a NCR*/
                if (iApprover != moBaton.iUserId)
                {
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, "NCR_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.NCR_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oParamDS, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    // A caller listed in NCR_CLOSURE_USERS for this NCR also skips the checks
                    // below; the count filters on both NCR_ID and USER_ID.
                    if (oDBMgr.GetRowCount(CEnumerator.DBTable.NCR_CLOSURE_USERS.ToString(),
                        "NCR_ID", oParamDS) < 1)
                    {
                        // With reassign off (iVisible not 1), a non-approver who is not a closure
                        // user cannot edit an NCR that has left DRAFT; this adds message 103 and
                        // validation continues.
                        if (iVisible != 1 && Convert.ToInt32(oPreNCR.Tables[0].Rows[0]["NCR_STATUS"]) != (int)CEnumerator.DefectManagement.NCRStatus.DRAFT)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 103, null, 1));
                            blnIsAllValid = false;
                        }
                        else if (iVisible != 1 && Convert.ToInt32(oPreNCR.Tables[0].Rows[0]["CREATED_BY"]) != moBaton.iUserId)
                        {
                            // The stored type chooses which security object is checked, so
                            // changing the type in the request cannot move the permission check to
                            // another object.
                            int iStoredNCRTypeID = -1;
                            int.TryParse(oPreNCR.Tables[0].Rows[0]["NCR_TYPE_ID"].ToString(), out iStoredNCRTypeID);
                            // iNCRTypeID is switched to the requested type when one is sent. This
                            // happens only on this branch; elsewhere it keeps the stored type from
                            // above. The reference-number and defect-category checks use whichever
                            // value it holds.
                            if (oNCRList.nCRHeader.NCR_TYPE_ID != null)
                                iNCRTypeID = (int)oNCRList.nCRHeader.NCR_TYPE_ID;
                            else
                                int.TryParse(oPreNCR.Tables[0].Rows[0]["NCR_TYPE_ID"].ToString(), out iNCRTypeID);
                            oSec = new CSecurity(ref moBaton);
                            if (iStoredNCRTypeID == (int)CEnumerator.DefectManagement.NCRType.SAFETY)
                            {
                                // A failed security check returns at once; this method adds no
                                // message of its own there.
                                if (oSec.CheckSecurity(CEnumerator.Objects.NCRSAFETY, (int)oNCRList.nCRHeader.NCR_ID, CEnumerator.NCRSafety.Security.ADD_EDIT_CAN_CLOSE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                {
                                    return oReturnCode;
                                }
                            }
                            else if (iStoredNCRTypeID == (int)CEnumerator.DefectManagement.NCRType.QUALITY)
                            {
                                if (oSec.CheckSecurity(CEnumerator.Objects.NCRQUALITY, (int)oNCRList.nCRHeader.NCR_ID, CEnumerator.NCRQuality.Security.ADD_EDIT_CAN_CLOSE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.YES)
                                {
                                    return oReturnCode;
                                }
                            }
                            else
                            {
                                // A stored type other than SAFETY or QUALITY always fails here,
                                // with no message from this method.
                                return oReturnCode;
                            }
                        }
                    }
                }
                /*For checking whether the user is authorised to close a NCR*/

                int.TryParse(oPreNCR.Tables[0].Rows[0]["NCR_STATUS"].ToString(), out iNCRStatus);
                // A CLOSED NCR may be edited only by one of its closure users (message 104
                // otherwise), and even then the request may carry no resolve users (49) or closure
                // users (50); each of these returns at once.
                if (iNCRStatus == (int)CEnumerator.DefectManagement.NCRStatus.CLOSED)
                {
                    oParamDS = new DataSet();

                    CSQLManager.MakeParm(ref oParamDS, "NCR_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.NCR_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oParamDS, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    if (oDBMgr.GetRowCount(CEnumerator.DBTable.NCR_CLOSURE_USERS.ToString(),
                        "NCR_ID", oParamDS) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 104, null, 1));
                        return oReturnCode;
                    }
                    else
                    {
                        if (oNCRList.nCRResolveUsers != null && oNCRList.nCRResolveUsers.Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 49, null, 1));
                            return oReturnCode;
                        }
                        if (oNCRList.nCRClosureUsers != null && oNCRList.nCRClosureUsers.Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 50, null, 1));
                            return oReturnCode;
                        }
                    }
                }

                // Only an empty string is rejected; a null description does not match this
                // comparison and passes the check.
                if (oNCRList.nCRHeader.NCR_DESCRIPTION == string.Empty)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 51, null, 1));
                    blnIsAllValid = false;
                }


                // The reference number must be unique among the other NCRs (NCR_ID NOT_EQUAL) of
                // the same order and type. The order comes from the request when given, else from
                // the stored row. A clash returns at once with message 52.
                if (!string.IsNullOrEmpty(oNCRList.nCRHeader.NCR_REF_NO))
                {
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, "NCR_REF_NO", CEnumerator.DBManager.DataTypes.STRING, oNCRList.nCRHeader.NCR_REF_NO, CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oParamDS, "NCR_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.NCR_ID.ToString(), CEnumerator.DBManager.DBOperators.NOT_EQUAL);
                    CSQLManager.MakeParm(ref oParamDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oNCRList.nCRHeader.ORDER_ID == null) ? iOrderID.ToString() : oNCRList.nCRHeader.ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oParamDS, "NCR_TYPE_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                        iNCRTypeID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    if (oDBMgr.GetRowCount(CEnumerator.DBTable.NCR_HDR.ToString(), "NCR_REF_NO", oParamDS) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 52, null, 1));
                        return oReturnCode;
                    }
                }
                // Int32.MinValue is treated the same as null for the optional id fields here and
                // below, so neither value triggers a lookup.
                if (oNCRList.nCRHeader.DEFECT_CATEGORY_ID != null && oNCRList.nCRHeader.DEFECT_CATEGORY_ID != Int32.MinValue)
                {
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.DEFECT_CATEGORY_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    // For QUALITY or SAFETY, the category must also carry the matching
                    // DEFECT_TYPE; for any other type only its id is checked. Example: a QUALITY
                    // NCR naming a category stored as a SAFETY_DEFECT gets no row and message 13.
                    if (iNCRTypeID == (int)CEnumerator.DefectManagement.NCRType.QUALITY)
                    {
                        CSQLManager.MakeParm(ref oParamDS, "DEFECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)(CEnumerator.DefectManagement.DefectType.QUALITY_DEFECT)).ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    }
                    else if (iNCRTypeID == (int)CEnumerator.DefectManagement.NCRType.SAFETY)
                    {
                        CSQLManager.MakeParm(ref oParamDS, "DEFECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)(CEnumerator.DefectManagement.DefectType.SAFETY_DEFECT)).ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    }
                    if (oDBMgr.GetRowCount(CEnumerator.DBTable.DEFECT_CATEGORY_MASTER.ToString(),
                        "DEFECT_CATEGORY_ID", oParamDS) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 13, null, 1));
                        blnIsAllValid = false;
                    }
                }

                // ORIGIN_ID is checked on null only; unlike the fields around it, Int32.MinValue
                // is looked up like any other value.
                if (oNCRList.nCRHeader.ORIGIN_ID != null)
                {
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.ORIGIN_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    if (oDBMgr.GetRowCount(CEnumerator.DBTable.ORIGIN.ToString(),
                        "ORIGIN_ID", oParamDS) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 14, null, 1));
                        blnIsAllValid = false;
                    }
                }

                // The area must belong to the same order as the NCR, with the order falling back
                // to the stored one when the request gives none.
                if (oNCRList.nCRHeader.ORD_AREA_ID != null)
                {
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.ORD_AREA_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oParamDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, (oNCRList.nCRHeader.ORDER_ID == null) ? iOrderID.ToString() : oNCRList.nCRHeader.ORDER_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    if (oDBMgr.GetRowCount(CEnumerator.DBTable.ORDER_AREA.ToString(),
                        "ORD_AREA_ID", oParamDS) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 15, null, 1));
                        blnIsAllValid = false;
                    }
                }
                // The approver is checked through IsValidUser rather than by a table count; an
                // invalid id adds message 21.
                if (oNCRList.nCRHeader.APPROVER != null && oNCRList.nCRHeader.APPROVER != Int32.MinValue)
                {
                    if (!oUtility.IsValidUser((int)oNCRList.nCRHeader.APPROVER))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 21, null, 1));
                        blnIsAllValid = false;
                    }
                }
                if (oNCRList.nCRHeader.SPECIALISATION_ID != null && oNCRList.nCRHeader.SPECIALISATION_ID != Int32.MinValue)
                {
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.SPECIALISATION_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    if (oDBMgr.GetRowCount(CEnumerator.DBTable.SPECIALISATION_MASTER.ToString(),
                        "SPECIALISATION_ID", oParamDS) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 123, null, 1));
                        blnIsAllValid = false;
                    }
                }
                // The vendor id is looked up in the ORIGIN table under the ORIGIN_ID column.
                if (oNCRList.nCRHeader.VENDOR_ID != null && oNCRList.nCRHeader.VENDOR_ID != Int32.MinValue)
                {
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.VENDOR_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    if (oDBMgr.GetRowCount(CEnumerator.DBTable.ORIGIN.ToString(),
                        "ORIGIN_ID", oParamDS) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 124, null, 1));
                        blnIsAllValid = false;
                    }
                }
                // The parent task is checked with the order, the task id and the flag "1"; the
                // query's CNT must be at least 1. If the query returns no rows at all, no message
                // is added.
                if (oNCRList.nCRHeader.PARENT_TASK_ID != null && oNCRList.nCRHeader.PARENT_TASK_ID != Int32.MinValue)
                {
                    inputs = new List<string>();

                    inputs.Add((oNCRList.nCRHeader.ORDER_ID == null) ? iOrderID.ToString() : oNCRList.nCRHeader.ORDER_ID.ToString());
                    inputs.Add(oNCRList.nCRHeader.PARENT_TASK_ID.ToString());
                    inputs.Add("1");
                    DataSet tempDS = new DataSet();

                    tempDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.EAM, (int)CEnumerator.QueryType.GET_WBS_BY_ORDER_ID_TASK_ID_CANCEL_FLAG, inputs), false);
                    if (tempDS != null && tempDS.Tables.Count > 0 && tempDS.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(tempDS.Tables[0].Rows[0]["CNT"].ToString(), out iDbUserCount);
                        if (iDbUserCount < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 126, null, 1));
                            blnIsAllValid = false;
                        }
                    }
                    // Reset so the count read here cannot be mistaken for a later value of this
                    // reused variable.
                    iDbUserCount = -1;
                }
                if (oNCRList.nCRHeader.COMPLIANCE_DURATION_TYPE != null)
                {
                    // The numeric value must be a defined member of ComplianceDurationType; for
                    // example, if the enum defines 1 to 3, a value of 4 adds message 129.
                    if (!Enum.IsDefined(typeof(CEnumerator.DefectManagement.ComplianceDurationType), (int)oNCRList.nCRHeader.COMPLIANCE_DURATION_TYPE.Value))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 129, null, 1));
                        blnIsAllValid = false;
                    }
                }
                /*Non-drafted NCR*/
                if (iNCRStatus != (int)CEnumerator.DefectManagement.NCRStatus.DRAFT)
                {
                    // Once out of DRAFT, any approver value in the request is refused, including
                    // Int32.MinValue.
                    if (oNCRList.nCRHeader.APPROVER != null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 53, null, 1));
                        blnIsAllValid = false;
                    }
                    // null means no target date was sent; an explicit DateTime.MinValue is
                    // rejected with message 54.
                    if (oNCRList.nCRHeader.TARGET_DATE != null && oNCRList.nCRHeader.TARGET_DATE == DateTime.MinValue)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 54, null, 1));
                        blnIsAllValid = false;
                    }
                    /*RESOLVE USERS CHECKING STARTS*/
                    if (oNCRList.nCRResolveUsers != null && oNCRList.nCRResolveUsers.Count > 0)
                    {
                        /* checks for primary responsible users */
                        iUserCount = -1;
                        iDbUserCount = -1;
                        // iUserCount counts PRIMARY_RESPONSIBLE entries and iDbUserCount counts
                        // RESOLVED_BY entries in the request.
                        iUserCount = oNCRList.nCRResolveUsers.Count(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.PRIMARY_RESPONSIBLE);
                        if (iUserCount > 0)
                        {
                            iDbUserCount = oNCRList.nCRResolveUsers.Count(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.RESOLVED_BY);
                            oParamDS = new DataSet();
                            CSQLManager.MakeParm(ref oParamDS, "NCR_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.NCR_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            // Fails when the stored resolve rows are no more than the
                            // PRIMARY_RESPONSIBLE entries and the request has no RESOLVED_BY
                            // entry. Example: 2 stored rows, 2 PRIMARY_RESPONSIBLE and 0
                            // RESOLVED_BY gives 2 <= 2 and 0 < 1, so message 55; with 3 stored
                            // rows the check passes.
                            if (oDBMgr.GetRowCount(CEnumerator.DBTable.NCR_RESOLVE_USERS.ToString(), "NCR_ID", oParamDS) <= iUserCount && iDbUserCount < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 55, null, 1));
                                blnIsAllValid = false;
                            }
                        }
                    }
                    /*RESOLVE USERS CHECKING ENDS*/
                    /*CLOSURE USERS CHECKING STARTS*/
                    if (oNCRList.nCRClosureUsers != null && oNCRList.nCRClosureUsers.Count > 0)
                    {
                        iUserCount = -1;
                        iDbUserCount = -1;
                        // Same rule for closure users, with AUTHORISED in place of
                        // PRIMARY_RESPONSIBLE and APPROVED_BY in place of RESOLVED_BY; failure
                        // adds message 56.
                        iUserCount = oNCRList.nCRClosureUsers.Count(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.AUTHORISED);
                        if (iUserCount > 0)
                        {
                            iDbUserCount = oNCRList.nCRClosureUsers.Count(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.APPROVED_BY);
                            oParamDS = new DataSet();
                            CSQLManager.MakeParm(ref oParamDS, "NCR_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.NCR_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            if (oDBMgr.GetRowCount(CEnumerator.DBTable.NCR_CLOSURE_USERS.ToString(), "NCR_ID", oParamDS) <= iUserCount && iDbUserCount < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 56, null, 1));
                                blnIsAllValid = false;
                            }
                            else if (iDbUserCount < 1)
                            {
                                string sClosureUsers = string.Empty;
                                // USER_ID values are joined with commas, e.g. users 4 and 9 give
                                // "4,9", and passed with the NCR id as the query inputs.
                                sClosureUsers = string.Join(",",
                                    (from x in oNCRList.nCRClosureUsers
                                     where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.AUTHORISED
                                     select x.USER_ID).ToList());
                                if (sClosureUsers.Length > 0)
                                {
                                    // A fresh CDBManager is created for the check query; it
                                    // replaces oDBMgr for every later call in this method.
                                    oDBMgr = new CDBManager(ref moBaton);
                                    CTools oTool = new CTools(ref moBaton);
                                    oCheckDS = new DataSet();
                                    inputs = new List<string>();
                                    inputs.Add(sClosureUsers);
                                    inputs.Add(oNCRList.nCRHeader.NCR_ID.ToString());
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMGMT, (int)CEnumerator.QueryType.CLOSURE_USER_CHECK, inputs);
                                    List<SQL> queries = new List<SQL>();
                                    queries.Add(new SQL { Query = sSQL });
                                    oCheckDS = new DataSet();
                                    oCheckDS = oDBMgr.GetData(queries, false);
                                    if (oCheckDS != null && oCheckDS.Tables.Count > 0 && oCheckDS.Tables[0].Rows.Count > 0)
                                    {
                                        // The check query returns a COUNT column; any value other
                                        // than "0" counts as a conflict and adds message 111.
                                        if (!oCheckDS.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 111, null, 1));
                                            blnIsAllValid = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    /*CLOSURE USERS CHECKING ENDS*/
                }
                /*Non-drafted NCR*/
                /*RESOLVE USERS VALIDATION STARTS*/
                if (oNCRList.nCRResolveUsers != null && oNCRList.nCRResolveUsers.Count > 0)
                {
                    bool blnIsResolveUser = false;
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, "NCR_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.NCR_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oParamDS, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    // These two lookups record whether the caller is already a stored resolve user
                    // or closure user of this NCR.
                    if (oDBMgr.GetRowCount(CEnumerator.DBTable.NCR_RESOLVE_USERS.ToString(), "NCR_ID", oParamDS) > 0)
                    {
                        blnIsResolveUser = true;
                    }
                    bool blnIsClosureUser = false;
                    oParamDS = new DataSet();
                    CSQLManager.MakeParm(ref oParamDS, "NCR_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRHeader.NCR_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    CSQLManager.MakeParm(ref oParamDS, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    if (oDBMgr.GetRowCount(CEnumerator.DBTable.NCR_CLOSURE_USERS.ToString(), "NCR_ID", oParamDS) > 0)
                    {
                        blnIsClosureUser = true;
                    }
                    // For OPEN or TO_BE_RECTIFIED NCRs, the caller must be the approver, a resolve
                    // user or a closure user. When reassign is on (iVisible 1), being only a
                    // closure user is not enough. Both cases add message 134.
                    if (iNCRStatus == (int)CEnumerator.DefectManagement.NCRStatus.OPEN || iNCRStatus == (int)CEnumerator.DefectManagement.NCRStatus.TO_BE_RECTIFIED)
                    {
                        if (iApprover != moBaton.iUserId && !blnIsResolveUser && !blnIsClosureUser)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 134, null, 1));
                            blnIsAllValid = false;
                        }
                        else if (iVisible == 1 && !blnIsResolveUser && iApprover != moBaton.iUserId)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 134, null, 1));
                            blnIsAllValid = false;
                        }
                    }
                    // Each user id in the list is checked with IsValidUser; an invalid one only
                    // clears the flag, and this method adds no message for it.
                    for (i = 0; i < oNCRList.nCRResolveUsers.Count; i++)
                    {
                        if (oNCRList.nCRResolveUsers[i].USER_ID != null)
                        {
                            if (!oUtility.IsValidUser((int)oNCRList.nCRResolveUsers[i].USER_ID))
                                blnIsAllValid = false;
                        }
                    }
                    // Finds repeated USER_IDs among RESOLVED_BY entries by comparing the entry
                    // count with the distinct-id count. Example: ids 3, 3, 8 give 3 against 2, so
                    // message 26.
                    if ((from x in oNCRList.nCRResolveUsers where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.RESOLVED_BY select x).Count()
                        != (from x in oNCRList.nCRResolveUsers where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.RESOLVED_BY select x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 26, null, 1));
                        blnIsAllValid = false;
                    }
                    if (oNCRList.nCRResolveUsers.Any(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.RESOLVED_BY))
                    {
                        // Except gives the distinct RESOLVED_BY ids that are not also
                        // PRIMARY_RESPONSIBLE. Example: RESOLVED_BY {5, 7} and PRIMARY_RESPONSIBLE
                        // {5} leave {7}.
                        IEnumerable<int?> resolveUsers = (from x in oNCRList.nCRResolveUsers
                                                          where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.RESOLVED_BY
                                                          select x.USER_ID).ToList().Except((from x in oNCRList.nCRResolveUsers
                                                                                             where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.PRIMARY_RESPONSIBLE
                                                                                             select x.USER_ID).ToList());
                        // More than one such id adds message 121. Exactly one is checked by
                        // NCR_RESOLVE_USERS_CHECK. When none are left, the string is empty and no
                        // query is run.
                        if (resolveUsers.Count() > 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 121, null, 1));
                            blnIsAllValid = false;
                        }
                        else
                        {
                            string sResolveUsers = string.Empty;
                            sResolveUsers = string.Join(",", resolveUsers);
                            if (sResolveUsers.Length > 0)
                            {
                                oDBMgr = new CDBManager(ref moBaton);
                                CTools oTool = new CTools(ref moBaton);
                                oCheckDS = new DataSet();
                                inputs = new List<string>();
                                inputs.Add(sResolveUsers);
                                inputs.Add(oNCRList.nCRHeader.NCR_ID.ToString());
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMGMT, (int)CEnumerator.QueryType.NCR_RESOLVE_USERS_CHECK, inputs);
                                List<SQL> queries = new List<SQL>();
                                queries.Add(new SQL { Query = sSQL });
                                oCheckDS = new DataSet();
                                oCheckDS = oDBMgr.GetData(queries, false);
                                if (oCheckDS != null && oCheckDS.Tables.Count > 0 && oCheckDS.Tables[0].Rows.Count > 0)
                                {
                                    // A non-zero COUNT from NCR_RESOLVE_USERS_CHECK reuses message
                                    // 26, the same message as a duplicate in the request.
                                    if (!oCheckDS.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 26, null, 1));
                                        blnIsAllValid = false;
                                    }
                                }
                            }
                        }
                    }
                }
                /*RESOLVE USERS VALIDATION ENDS*/
                /*NOTIFICATION USERS CHECKING STARTS*/
                if (oNCRList.nCRNotificationUsers != null && oNCRList.nCRNotificationUsers.Count > 0)
                {
                    // Notification users follow the resolve-user pattern, with no limit on how
                    // many ids remain after Except.
                    for (i = 0; i < oNCRList.nCRNotificationUsers.Count; i++)
                    {
                        if (oNCRList.nCRNotificationUsers[i].USER_ID != null)
                        {
                            if (!oUtility.IsValidUser((int)oNCRList.nCRNotificationUsers[i].USER_ID))
                                blnIsAllValid = false;
                        }
                    }
                    if ((from x in oNCRList.nCRNotificationUsers where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.NOTIFY_USER select x).Count()
                        != (from x in oNCRList.nCRNotificationUsers where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.NOTIFY_USER select x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 27, null, 1));
                        blnIsAllValid = false;
                    }
                    if (oNCRList.nCRNotificationUsers.Any(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.NOTIFY_USER))
                    {
                        string sNotificationUsers = string.Empty;
                        // Distinct NOTIFY_USER ids not also sent as PRIMARY_NOTIFY_USER are
                        // checked by NCR_NOTIFICATION_USERS_CHECK; a non-zero COUNT adds message
                        // 27, as duplicates do.
                        sNotificationUsers = string.Join(",", (from x in oNCRList.nCRNotificationUsers
                                                               where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.NOTIFY_USER
                                                               select x.USER_ID).ToList().Except(from x in oNCRList.nCRNotificationUsers
                                                                                                 where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.PRIMARY_NOTIFY_USER
                                                                                                 select x.USER_ID).ToList().ToArray());
                        if (sNotificationUsers.Length > 0)
                        {
                            oDBMgr = new CDBManager(ref moBaton);
                            CTools oTool = new CTools(ref moBaton);
                            oCheckDS = new DataSet();
                            inputs = new List<string>();
                            inputs.Add(sNotificationUsers);
                            inputs.Add(oNCRList.nCRHeader.NCR_ID.ToString());
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMGMT, (int)CEnumerator.QueryType.NCR_NOTIFICATION_USERS_CHECK, inputs);
                            List<SQL> queries = new List<SQL>();
                            queries.Add(new SQL { Query = sSQL });
                            oCheckDS = new DataSet();
                            oCheckDS = oDBMgr.GetData(queries, false);
                            if (oCheckDS != null && oCheckDS.Tables.Count > 0 && oCheckDS.Tables[0].Rows.Count > 0)
                            {
                                if (!oCheckDS.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 27, null, 1));
                                    blnIsAllValid = false;
                                }
                            }
                        }
                    }
                }
                /*NOTIFICATION USERS CHECKING ENDS*/
                /*CLOSURE USERS VALIDATION STARTS*/
                if (oNCRList.nCRClosureUsers != null && oNCRList.nCRClosureUsers.Count > 0)
                {
                    for (i = 0; i < oNCRList.nCRClosureUsers.Count; i++)
                    {
                        if (oNCRList.nCRClosureUsers[i].USER_ID != null)
                        {
                            if (!oUtility.IsValidUser((int)oNCRList.nCRClosureUsers[i].USER_ID))
                                blnIsAllValid = false;
                        }
                    }
                    // Repeated USER_IDs among APPROVED_BY entries add message 28.
                    if ((from x in oNCRList.nCRClosureUsers where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.APPROVED_BY select x).Count()
                        != (from x in oNCRList.nCRClosureUsers where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.APPROVED_BY select x.USER_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 28, null, 1));
                        blnIsAllValid = false;
                    }
                    if (oNCRList.nCRClosureUsers.Any(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.APPROVED_BY))
                    {
                        string sClosureUsers = string.Empty;
                        // Distinct APPROVED_BY ids not also sent as AUTHORISED are checked by
                        // NCR_CLOSURE_USERS_CHECK; a non-zero COUNT adds message 80.
                        sClosureUsers = string.Join(",", (from x in oNCRList.nCRClosureUsers
                                                          where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.APPROVED_BY
                                                          select x.USER_ID).ToList().Except(from x in oNCRList.nCRClosureUsers
                                                                                            where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.AUTHORISED
                                                                                            select x.USER_ID).ToList().ToArray());
                        if (sClosureUsers.Length > 0)
                        {
                            oDBMgr = new CDBManager(ref moBaton);
                            CTools oTool = new CTools(ref moBaton);
                            oCheckDS = new DataSet();
                            inputs = new List<string>();
                            inputs.Add(sClosureUsers);
                            inputs.Add(oNCRList.nCRHeader.NCR_ID.ToString());
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMGMT, (int)CEnumerator.QueryType.NCR_CLOSURE_USERS_CHECK, inputs);
                            List<SQL> queries = new List<SQL>();
                            queries.Add(new SQL { Query = sSQL });
                            oCheckDS = new DataSet();
                            oCheckDS = oDBMgr.GetData(queries, false);
                            if (oCheckDS != null && oCheckDS.Tables.Count > 0 && oCheckDS.Tables[0].Rows.Count > 0)
                            {
                                if (!oCheckDS.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 80, null, 1));
                                    blnIsAllValid = false;
                                }
                            }
                        }
                    }
                }
                /*CLOSURE USERS VALIDATION ENDS*/
                /*DOCUMENTS CHECKING STARTS*/
                if (oNCRList.nCRDocuments != null && oNCRList.nCRDocuments.Count > 0)
                {
                    // Every document with an id must exist in DOC_INFO. The loop stops at the
                    // first missing one, so at most one message 19 is added however many are
                    // missing.
                    for (i = 0; i < oNCRList.nCRDocuments.Count; i++)
                    {
                        if (oNCRList.nCRDocuments[i].IDOC_ID != null)
                        {
                            oParamDS = new DataSet();
                            CSQLManager.MakeParm(ref oParamDS, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRDocuments[i].IDOC_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            if (oDBMgr.GetRowCount(CEnumerator.DBTable.DOC_INFO.ToString(),
                                "IDOC_ID", oParamDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 19, null, 1));
                                blnIsAllValid = false;
                                break;
                            }
                        }
                    }
                }

                if (oNCRList.nCRDocuments != null && oNCRList.nCRDocuments.Count > 0)
                {
                    // Repeated IDOC_IDs among ACTION_DOCUMENT entries add message 29; the database
                    // check below uses the same message.
                    if ((from x in oNCRList.nCRDocuments where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.ACTION_DOCUMENT select x).Count()
                        != (from x in oNCRList.nCRDocuments where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.ACTION_DOCUMENT select x.IDOC_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 29, null, 1));
                        blnIsAllValid = false;
                    }
                    if (oNCRList.nCRDocuments.Any(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.ACTION_DOCUMENT))
                    {
                        // Distinct ACTION_DOCUMENT ids not also sent as MITIGATIOND_DOCUMENT are
                        // passed with the NCR id to NCR_DOCS_CHECK.
                        string sDocs = string.Join(",", (from x in oNCRList.nCRDocuments
                                                         where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.ACTION_DOCUMENT
                                                         select x.IDOC_ID).ToList().Except(from x in oNCRList.nCRDocuments
                                                                                           where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.MITIGATIOND_DOCUMENT
                                                                                           select x.IDOC_ID).ToList().ToArray());
                        if (sDocs.Length > 0)
                        {
                            oDBMgr = new CDBManager(ref moBaton);
                            CTools oTool = new CTools(ref moBaton);
                            oCheckDS = new DataSet();
                            inputs = new List<string>();
                            inputs.Add(sDocs);
                            inputs.Add(oNCRList.nCRHeader.NCR_ID.ToString());
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMGMT, (int)CEnumerator.QueryType.NCR_DOCS_CHECK, inputs);
                            List<SQL> queries = new List<SQL>();
                            queries.Add(new SQL { Query = sSQL });
                            oCheckDS = new DataSet();
                            oCheckDS = oDBMgr.GetData(queries, false);
                            if (oCheckDS != null && oCheckDS.Tables.Count > 0 && oCheckDS.Tables[0].Rows.Count > 0)
                            {
                                if (!oCheckDS.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 29, null, 1));
                                    blnIsAllValid = false;
                                }
                            }
                        }
                    }
                }
                /*DOCUMENTS CHECKING ENDS*/

                /*TASK CHECKING STARTS*/
                if (oNCRList.nCRTasks != null && oNCRList.nCRTasks.Count > 0)
                {
                    // The WBS_TASK entries are checked against the parent task when one is set,
                    // otherwise against the order.
                    if (oNCRList.nCRTasks.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.WBS_TASK).Count() > 0)
                    {

                        if (oNCRList.nCRHeader.PARENT_TASK_ID != null && oNCRList.nCRHeader.PARENT_TASK_ID != Int32.MinValue)
                        {
                            //Checking by PARENT_TASK_ID
                            inputs = new List<string>();
                            inputs.Add(oNCRList.nCRHeader.PARENT_TASK_ID.ToString());
                            // The WBS_TASK ids are joined with commas, e.g. tasks 11 and 12 give
                            // "11,12"; the CNT returned must then equal 2, the number of WBS_TASK
                            // entries.
                            inputs.Add(string.Join(",", (from x in oNCRList.nCRTasks
                                                         where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.WBS_TASK
                                                         select x.TASK_ID).ToList()));
                            oParamDS = new DataSet();
                            oParamDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.EAM, (int)CEnumerator.QueryType.GET_WBS_BY_TASK_ID_CANCEL_FLAG, inputs), false);
                            if (oParamDS != null && oParamDS.Tables.Count > 0 && oParamDS.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oParamDS.Tables[0].Rows[0]["CNT"].ToString(), out iDbUserCount);
                                // The count on the right includes repeated task ids, so a list
                                // holding the same task twice expects a CNT of 2; a mismatch adds
                                // message 131.
                                if (iDbUserCount != (from x in oNCRList.nCRTasks where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.WBS_TASK select x).ToList().Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 131, null, 1));
                                    blnIsAllValid = false;
                                }
                            }
                        }
                        else
                        {
                            //If PARENT_TASK_ID is not set then check by ORDER_ID.
                            inputs = new List<string>();
                            inputs.Add((oNCRList.nCRHeader.ORDER_ID == null) ? iOrderID.ToString() : oNCRList.nCRHeader.ORDER_ID.ToString());
                            inputs.Add(string.Join(",", (from x in oNCRList.nCRTasks
                                                         where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.WBS_TASK
                                                         select x.TASK_ID).ToList()));
                            // Without a parent task, the tasks are checked by order with the flag
                            // "0"; a mismatch adds message 132 rather than 131.
                            inputs.Add("0");
                            oParamDS = new DataSet();
                            oParamDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.EAM, (int)CEnumerator.QueryType.GET_WBS_BY_ORDER_ID_TASK_ID_CANCEL_FLAG, inputs), false);
                            if (oParamDS != null && oParamDS.Tables.Count > 0 && oParamDS.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oParamDS.Tables[0].Rows[0]["CNT"].ToString(), out iDbUserCount);
                                if (iDbUserCount != (from x in oNCRList.nCRTasks where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.WBS_TASK select x).ToList().Count)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 132, null, 1));
                                    blnIsAllValid = false;
                                }
                            }
                        }
                    }
                    // Every task with an id, whatever its operation, must be a WBS_DETAILS row
                    // with IS_SUMMARY 0. The loop stops at the first failure, so at most one
                    // message 127 is added.
                    for (i = 0; i < oNCRList.nCRTasks.Count; i++)
                    {
                        if (oNCRList.nCRTasks[i].TASK_ID != null)
                        {
                            oParamDS = new DataSet();
                            CSQLManager.MakeParm(ref oParamDS, "IS_SUMMARY", CEnumerator.DBManager.DataTypes.INTEGER, "0", CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            CSQLManager.MakeParm(ref oParamDS, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, oNCRList.nCRTasks[i].TASK_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                            if (oDBMgr.GetRowCount(CEnumerator.DBTable.WBS_DETAILS.ToString(),
                                "TASK_ID", oParamDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 127, null, 1));
                                blnIsAllValid = false;
                                break;
                            }
                        }
                    }
                    if ((from x in oNCRList.nCRTasks where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.WBS_TASK select x).ToList().Count
                        != (from x in oNCRList.nCRTasks where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.WBS_TASK select x.TASK_ID).Distinct().Count())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 128, null, 1));
                        blnIsAllValid = false;
                    }
                    /* checks primary wbs */
                    if (oNCRList.nCRTasks.Any(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.WBS_TASK))
                    {
                        // Distinct WBS_TASK ids not also sent as PRIMARY_WBS go to
                        // NCR_TASKS_CHECK; a non-zero COUNT adds message 128, the same as
                        // duplicates.
                        string sTasks = string.Join(",", (from x in oNCRList.nCRTasks
                                                          where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.WBS_TASK
                                                          select x.TASK_ID).ToList().Except(from x in oNCRList.nCRTasks
                                                                                            where x.OPERATION_ID == (int)CEnumerator.DefectManagement.NCROperationType.PRIMARY_WBS
                                                                                            select x.TASK_ID).ToList().ToArray());
                        if (sTasks.Length > 0)
                        {
                            oDBMgr = new CDBManager(ref moBaton);
                            CTools oTool = new CTools(ref moBaton);
                            inputs = new List<string>();
                            inputs.Add(sTasks);
                            inputs.Add(oNCRList.nCRHeader.NCR_ID.ToString());
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMGMT, (int)CEnumerator.QueryType.NCR_TASKS_CHECK, inputs);
                            oCheckDS = new DataSet();
                            // This query is passed as a plain SQL string, unlike the List<SQL>
                            // calls used in the user and document checks.
                            oCheckDS = oDBMgr.GetData(sSQL, false);
                            if (oCheckDS != null && oCheckDS.Tables.Count > 0 && oCheckDS.Tables[0].Rows.Count > 0)
                            {
                                if (!oCheckDS.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 128, null, 1));
                                    blnIsAllValid = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When no tasks are sent but a parent task is, the tasks already stored for
                    // the NCR are checked against that parent instead.
                    if (oNCRList.nCRHeader.PARENT_TASK_ID != null && oNCRList.nCRHeader.PARENT_TASK_ID != Int32.MinValue)
                    {
                        string sjobIDs = string.Empty;
                        sSQL = string.Empty;
                        inputs = new List<string>();
                        // The second input is an empty string; the stored task rows returned by
                        // NCR_TASK_DELTA_CHECK become the list that is checked.
                        inputs.Add(oNCRList.nCRHeader.NCR_ID.ToString());
                        inputs.Add(string.Empty);
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTMGMT, (int)CEnumerator.QueryType.NCR_TASK_DELTA_CHECK, inputs);
                        oNCRDS = oDBMgr.GetData(sSQL, false);
                        if (oNCRDS != null && oNCRDS.Tables.Count > 0 && oNCRDS.Tables[0].Rows.Count > 0)
                        {
                            // Field<int> reads TASK_ID as a non-nullable int. A DBNull value
                            // raises an exception, which ends in the catch block below.
                            sjobIDs = string.Join(",",
                                                    oNCRDS.Tables[0].AsEnumerable().
                                                    Select(r => r.Field<int>("TASK_ID")));
                            if (!string.IsNullOrEmpty(sjobIDs))
                            {
                                inputs = new List<string>();
                                inputs.Add(oNCRList.nCRHeader.PARENT_TASK_ID.ToString());
                                inputs.Add(sjobIDs);
                                oParamDS = new DataSet();
                                oParamDS = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.EAM, (int)CEnumerator.QueryType.GET_WBS_BY_TASK_ID_CANCEL_FLAG, inputs), false);
                                if (oParamDS != null && oParamDS.Tables.Count > 0 && oParamDS.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(oParamDS.Tables[0].Rows[0]["CNT"].ToString(), out iDbUserCount);
                                    // Every stored task must be found under the parent. Example: 3
                                    // stored rows and a CNT of 2 add message 131.
                                    if (iDbUserCount != oNCRDS.Tables[0].Rows.Count)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 131, null, 1));
                                        blnIsAllValid = false;
                                    }
                                }
                            }
                        }
                    }
                }
                /*TASK CHECKING ENDS*/
                /*CUSTOM PROPERTIES CHECKING STARTS*/
                if (oNCRList.customProperty != null && oNCRList.customProperty.Count > 0)
                {
                    props = new CCustomProperties(ref moBaton);
                    propDS = new DataSet();
                    // Unlike the branch above, the type is re-read here from the request or the
                    // stored row, whichever is available, before choosing the object type.
                    if (oNCRList.nCRHeader.NCR_TYPE_ID != null)
                        iNCRTypeID = (int)oNCRList.nCRHeader.NCR_TYPE_ID;
                    else
                        int.TryParse(oPreNCR.Tables[0].Rows[0]["NCR_TYPE_ID"].ToString(), out iNCRTypeID);
                    propDS = props.GetSchemaSaveCustomProperties();
                    // The schema must provide at least two tables; the rows below are added to
                    // INPUT_MAIN and INPUT_PROPERTIES by name.
                    if (propDS == null || propDS.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOMPROPERTIES, 2));
                        return oReturnCode;
                    }
                    row = propDS.Tables["INPUT_MAIN"].NewRow();
                    // The process id is taken through the ProcessRequest cast of the request. For
                    // a type that is neither SAFETY nor QUALITY, OBJECT_TYPE is left unset.
                    row["PROCESS_ID"] = (int)((ProcessRequest)oNCRList).PROCESS_ID;
                    row["OBJECT_ID"] = (int)oNCRList.nCRHeader.NCR_ID;
                    if (iNCRTypeID == (int)CEnumerator.DefectManagement.NCRType.SAFETY)
                        row["OBJECT_TYPE"] = (int)CEnumerator.Objects.NCRSAFETY;
                    else if (iNCRTypeID == (int)CEnumerator.DefectManagement.NCRType.QUALITY)
                        row["OBJECT_TYPE"] = (int)CEnumerator.Objects.NCRQUALITY;
                    row["OBJECT_REV_NO"] = 0;
                    propDS.Tables["INPUT_MAIN"].Rows.Add(row);

                    // One INPUT_PROPERTIES row is added per sent property, each under the same
                    // process id; LOV_ID is set only when given.
                    for (i = 0; i < oNCRList.customProperty.Count; i++)
                    {
                        row = propDS.Tables["INPUT_PROPERTIES"].NewRow();
                        row["PROCESS_ID"] = ((ProcessRequest)oNCRList).PROCESS_ID;
                        row["CHAR_FIELD"] = oNCRList.customProperty[i].CHAR_FIELD;
                        row["CHAR_VALUE"] = oNCRList.customProperty[i].CHAR_VALUE;
                        if (oNCRList.customProperty[i].LOV_ID != null)
                            row["LOV_ID"] = oNCRList.customProperty[i].LOV_ID;
                        propDS.Tables["INPUT_PROPERTIES"].Rows.Add(row);
                    }
                    // AcceptChanges marks the added rows as unchanged before the dataset is passed
                    // by reference to ValidateSaveCustomProperties.
                    propDS.AcceptChanges();
                    // Only a DATA_VALIDATION_FAIL result returns early, and this method adds no
                    // message of its own there; any other result lets the method go on.
                    if (props.ValidateSaveCustomProperties(ref propDS) == CEnumerator.ReturnCode.DATA_VALIDATION_FAIL)
                    {
                        return oReturnCode;
                    }
                }
                else
                {
                    // This branch uses iNCRTypeID as it stands, which is the stored type unless
                    // the authorisation branch above replaced it with the requested one.
                    props = new CCustomProperties(ref moBaton);
                    propDS = new DataSet();
                    if (iNCRTypeID == (int)CEnumerator.DefectManagement.NCRType.SAFETY)
                    {
                        oParamDS = new DataSet();
                        CSQLManager.MakeParm(ref oParamDS, "OBJECT", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Objects.NCRSAFETY).ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        // GENO_KEY is read from GENEALOGY for the NCR object at LEVEL_NUMBER -1
                        // and passed to CheckMandatoryCustomProperties as its last argument.
                        CSQLManager.MakeParm(ref oParamDS, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.INTEGER, "-1", CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        oDBMgr.GetFieldValue(CEnumerator.DBTable.GENEALOGY.ToString(), CEnumerator.DBColumns.GENO_KEY.ToString(),
                            ref iExistingDependencyCount, oParamDS);
                        // A result other than SUCCESSFUL returns at once with message 96 for
                        // SAFETY, or 97 for QUALITY below, both from the DOCUMENTMANAGEMENT
                        // module.
                        if (props.CheckMandatoryCustomProperties((int)oNCRList.nCRHeader.NCR_ID, 0, CEnumerator.Objects.NCRSAFETY,
                            iExistingDependencyCount) != CEnumerator.ReturnCode.SUCCESSFUL)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTMANAGEMENT, 96, null, 1));
                            return oReturnCode;
                        }
                    }
                    else if (iNCRTypeID == (int)CEnumerator.DefectManagement.NCRType.QUALITY)
                    {
                        oParamDS = new DataSet();
                        CSQLManager.MakeParm(ref oParamDS, "OBJECT", CEnumerator.DBManager.DataTypes.INTEGER, ((int)CEnumerator.Objects.NCRQUALITY).ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        CSQLManager.MakeParm(ref oParamDS, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.INTEGER, "-1", CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        oDBMgr.GetFieldValue(CEnumerator.DBTable.GENEALOGY.ToString(), CEnumerator.DBColumns.GENO_KEY.ToString(),
                            ref iExistingDependencyCount, oParamDS);
                        if (props.CheckMandatoryCustomProperties((int)oNCRList.nCRHeader.NCR_ID, 0, CEnumerator.Objects.NCRQUALITY,
                            iExistingDependencyCount) != CEnumerator.ReturnCode.SUCCESSFUL)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENTMANAGEMENT, 97, null, 1));
                            return oReturnCode;
                        }
                    }
                }
                /*CUSTOM PROPERTIES CHECKING ENDS*/
                if (blnIsAllValid)
                    oReturnCode = CEnumerator.ReturnCode.SUCCESSFUL;
            }
            catch (Exception Ex)
            {
                // Any exception is reported as DEFECTMGMT message 1 carrying the exception text;
                // oReturnCode is still the failure code, because success is set only at the end of
                // the try block.
                msg = new List<string>();
                msg.Add(Ex.Message.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTMGMT, 1, msg, 1));
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the EXIT diagnosis
                // always follows the ENTRY logged at the start.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;

                oDBMgr = null;
                msg = null;
                oUtility = null;
                inputs = null;
                oParamDS = null;
                oPreNCR = null;
            }
            return oReturnCode;
        }
        #endregion
    }
}
