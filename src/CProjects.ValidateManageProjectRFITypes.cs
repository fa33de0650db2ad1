/*
 * Checks a request that adds, changes or removes an RFI type on a project before it is saved, and
 * reports whether it may go ahead. The checks run in a fixed order: request shape, the project and
 * the caller's RFI write access, the RFI type's existence and per-operation rules, the
 * coordinator, the numbering template, then the user groups. The first failed check returns at
 * once, usually after adding a critical message to moBaton.Messages, and yields the initial return
 * code of -1. Only a request that passes every check returns SUCCESS, and any exception becomes a
 * message instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using Wrench_DataContract.Projects;
using Wrench_Shared;
using Wrench_Utilities;
using System.Web.Configuration;
using Newtonsoft.Json;
using System.Data.SqlClient;
using MessageType = Wrench_Shared.CEnumerator.MessageType;
using Task = System.Threading.Tasks.Task;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Create_Update_RFI_Transmittal_Types

        /// <summary>
        /// This method is used to valiate the  Projects RFI Types details while creating or updating a Project RFI Type in Order RFI Types Screen
        /// </summary>
        /// <param name="projectRFITypes"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode ValidateManageProjectRFITypes(ProjectRFITypes projectRFITypes)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDBMgr = null;

            CTools oTools = new CTools(ref this.moBaton);
            // Every failure path returns this initial value unchanged; only the end of the try
            // block replaces it with SUCCESS.
            CEnumerator.ReturnCode eRetVal = (CEnumerator.ReturnCode)(-1);

            List<string> loMsgParm = null;
            DataSet ds = null;
            List<RFITypeUserGroups> RFITypeUserGroups = null;
            List<RFITypeUserGroups> removeRFITypeUserGroups = null;
            CUtility objUtility = null;
            // Stays -1 when ORDER_ID is null, so the project lookup below then searches for "-1".
            int projectID = -1;
            int rfiTypeID = -1;
            List<string> queryStrings = null;
            List<int?> userGroupCodes = null;
            List<string> FinalStatements = null;
            bool valid = true;
            string LoginName = String.Empty;
            DataSet dsData = null;
            string rfiType = string.Empty;
            try
            {
                // Paired with the Release trigger in the finally block, so it runs once per call
                // on every exit path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StackTrace);
                oDBMgr = new CDBManager(ref this.moBaton);

                objUtility = new CUtility(ref this.moBaton);

                #region Validate Input Data

                // Without details there is nothing to check, so the request is rejected before any
                // database access.
                if (projectRFITypes == null || projectRFITypes.RFITypeDetails == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2, null));
                    return eRetVal;
                }

                // A FAIL from the generic input check returns without adding a message of its own
                // here.
                if (objUtility.ValidateInputData(projectRFITypes) == CEnumerator.ReturnCode.FAIL)
                {
                    return eRetVal;
                }

                if (projectRFITypes.RFITypeDetails.ORDER_ID != null && projectRFITypes.RFITypeDetails.ORDER_ID != null)
                {
                    // TryParse writes 0 into projectID when the text is not an integer, so a bad
                    // value is looked up as project 0 rather than left at -1.
                    int.TryParse(projectRFITypes.RFITypeDetails.ORDER_ID.ToString(), out projectID);
                }

                if (projectRFITypes.RFITypeDetails.RFI_TYPE_ID != null && projectRFITypes.RFITypeDetails.RFI_TYPE_ID != null)
                {
                    int.TryParse(projectRFITypes.RFITypeDetails.RFI_TYPE_ID.ToString(), out rfiTypeID);
                }

                #endregion

                #region Check Project Validations

                ds = new DataSet();
                // MakeParm adds filters to the DataSet passed by ref, so each lookup builds a
                // fresh DataSet to keep earlier filters from joining its WHERE conditions.
                CSQLManager.MakeParm(ref ds, "ORDER_ID", CEnumerator.DBManager.DataTypes.LVarChar, projectID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oDBMgr.GetRowCount("ORDER_MASTER", "ORDER_ID", ds) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 11, messageType: CEnumerator.MessageType.Critical));
                    return eRetVal;
                }

                // The caller's login must have read-write RFI rights on this project; any other
                // access level fails, and no message is added here.
                if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.Order, projectID, CEnumerator.Project.Security.RFI, moBaton.msLoginName) != CEnumerator.SecurityAccess.RW)
                {
                    valid = false;
                    return eRetVal;
                }

                // An ADD is refused when ORDER_RFI_TYPES already has a row for this project and
                // RFI type, so one type is linked to a project at most once.
                if (projectRFITypes.RFITypeDetails.OPERATION_ID == (int)CEnumerator.Action.ADD)
                {
                    ds = new DataSet();
                    CSQLManager.MakeParm(ref ds, "ORDER_ID", CEnumerator.DBManager.DataTypes.LVarChar, projectID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref ds, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.LVarChar, rfiTypeID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBMgr.GetRowCount("ORDER_RFI_TYPES", "ORDER_ID", ds) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 404, messageType: CEnumerator.MessageType.Critical));
                        valid = false;
                        return eRetVal;
                    }
                }

                #endregion


                // Every operation, not just ADD, needs the RFI type to exist in RFI_TYPE_MASTER.
                ds = new DataSet();
                CSQLManager.MakeParm(ref ds, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.LVarChar, rfiTypeID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oDBMgr.GetRowCount("RFI_TYPE_MASTER", "RFI_TYPE_ID", ds) <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 405, messageType: CEnumerator.MessageType.Critical));
                    valid = false;
                    return eRetVal;
                }

                // A DELETE is refused while RFI_HDR still holds rows for this type on this
                // project, so types that are in use stay linked.
                if (projectRFITypes.RFITypeDetails.OPERATION_ID == (int)CEnumerator.Action.DELETE)
                {
                    ds = new DataSet();
                    CSQLManager.MakeParm(ref ds, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.LVarChar, rfiTypeID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref ds, "ORDER_ID", CEnumerator.DBManager.DataTypes.LVarChar, projectID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    if (oDBMgr.GetRowCount("RFI_HDR", "RFI_TYPE_ID", ds) > 0)
                    {
                        ds = new DataSet();
                        CSQLManager.MakeParm(ref ds, "RFI_TYPE_ID", CEnumerator.DBManager.DataTypes.LVarChar, rfiTypeID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // The type's name is read only to fill the in-use message; if it cannot be
                        // read, the not-found message is reported instead.
                        if (oDBMgr.GetFieldValue("RFI_TYPE_MASTER", "RFI_TYPE", ref rfiType, ds) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 405, messageType: CEnumerator.MessageType.Critical));
                            valid = false;
                            return eRetVal;
                        }
                        // Unlike the other messages, this one also carries the RFI module, the
                        // type id and the type name as extra arguments.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 406, messageType: CEnumerator.MessageType.Critical), string.Empty, (int)CEnumerator.Modules.RFI, rfiTypeID, rfiType);
                        valid = false;
                        return eRetVal;
                    }
                }

                #region Check RFI Coordinator

                // int.MinValue is treated like null here and in the mandatory check below, as "no
                // coordinator chosen", so neither value is looked up.
                if (projectRFITypes.RFITypeDetails.RFI_COORDINATOR.HasValue)
                {
                    if (projectRFITypes.RFITypeDetails.RFI_COORDINATOR != int.MinValue)
                    {

                        ds = new DataSet();
                        CSQLManager.MakeParm(ref ds, "USER_ID", CEnumerator.DBManager.DataTypes.LVarChar, projectRFITypes.RFITypeDetails.RFI_COORDINATOR.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetRowCount("USER_MSTR", "USER_ID", ds) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 407, messageType: CEnumerator.MessageType.Critical));
                            valid = false;
                            return eRetVal;
                        }

                        // The coordinator's project permission is checked only when the login name
                        // could be read. The check uses the coordinator's login, not the caller's,
                        // and passes only with read-write access.
                        if (oDBMgr.GetFieldValue("USER_MSTR", "LOGIN_NAME", ref LoginName, ds) == CEnumerator.ReturnCode.SUCCESS)
                        {
                            if (new CSecurity(ref moBaton).CheckSecurity(CEnumerator.Objects.Order, projectID, CEnumerator.Project.Security.CAN_BE_RFI_COORDINATOR, LoginName) != CEnumerator.SecurityAccess.RW)
                            {
                                valid = false;
                                return eRetVal;
                            }
                        }
                    }
                }

                #endregion

                #region RFI Coordinator is Mandatory

                // When IS_RFI_COORDINATOR_MANDATORY is 1, a null or int.MinValue coordinator is
                // rejected. Any other value, or null, leaves the coordinator optional.
                if (projectRFITypes.RFITypeDetails.IS_RFI_COORDINATOR_MANDATORY.HasValue)
                {
                    if (projectRFITypes.RFITypeDetails.IS_RFI_COORDINATOR_MANDATORY == 1)
                    {
                        if (projectRFITypes.RFITypeDetails.RFI_COORDINATOR == null || projectRFITypes.RFITypeDetails.RFI_COORDINATOR == int.MinValue)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 408, messageType: CEnumerator.MessageType.Critical));
                            valid = false;
                            return eRetVal;
                        }
                    }
                }

                #endregion

                #region Default Template should be RFI or PCO or COR

                // The template must exist in NGEN_TEMPLATE_MASTER with the RFI module id. A
                // template of another module fails the same way as a missing one.
                if (projectRFITypes.RFITypeDetails.NUM_TEMPLATE_ID.HasValue)
                {
                    if (projectRFITypes.RFITypeDetails.NUM_TEMPLATE_ID != int.MinValue)
                    {
                        ds = new DataSet();
                        CSQLManager.MakeParm(ref ds, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.LVarChar, projectRFITypes.RFITypeDetails.NUM_TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref ds, "MODULE_ID", CEnumerator.DBManager.DataTypes.LVarChar, ((int)CEnumerator.Modules.RFI).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBMgr.GetRowCount("NGEN_TEMPLATE_MASTER", "TEMPLATE_ID", ds) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 411, messageType: CEnumerator.MessageType.Critical));
                            valid = false;
                            return eRetVal;
                        }
                    }
                }

                #endregion

                #region Validate RFI TYPE USER GROUPS

                // All user group checks below run only when the request has at least one ADD
                // entry. A request with only DELETE or other entries skips them all, including the
                // existence check.
                if (projectRFITypes.RFITypeUserGroups != null && projectRFITypes.RFITypeUserGroups.Count > 0)
                {
                    // Entries are split by OPERATION_ID; here only additions are kept.
                    RFITypeUserGroups = projectRFITypes.RFITypeUserGroups.Where(x => x.OPERATION_ID == (int)CEnumerator.Action.ADD).ToList();

                    if (RFITypeUserGroups != null && RFITypeUserGroups.Count > 0)
                    {
                        // Duplicate 
                        if (RFITypeUserGroups.Count() != RFITypeUserGroups.Select(x => x.USER_GROUP_CODE).Distinct().Count())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 403, messageType: CEnumerator.MessageType.Critical));
                            valid = false;
                            return eRetVal;
                        }
                        userGroupCodes = new List<int?>();
                        removeRFITypeUserGroups = projectRFITypes.RFITypeUserGroups.Where(x => x.OPERATION_ID == (int)CEnumerator.Action.DELETE).ToList();
                        // Additions whose code is also marked for DELETE in the same request are
                        // left out of the duplicate lookup. For example, ADD {5, 7} with DELETE
                        // {7} leaves [5], and a null code becomes -1.
                        userGroupCodes = RFITypeUserGroups.Where(x=> !removeRFITypeUserGroups.Any(x1=> x1.USER_GROUP_CODE == x.USER_GROUP_CODE)).Select(x => (x.USER_GROUP_CODE != null) ? x.USER_GROUP_CODE : -1).Distinct().ToList();

                        if (userGroupCodes != null && userGroupCodes.Count > 0)
                        {
                            queryStrings = new List<string>();
                            ds = new DataSet();

                            dsData = new DataSet();

                            loMsgParm = new List<string>();
                            loMsgParm.Add(projectID.ToString());
                            loMsgParm.Add(rfiTypeID.ToString());
                            // The stored statement gets three parameters in this order: project
                            // id, RFI type id and the comma-joined codes, e.g. "5,8".
                            loMsgParm.Add(string.Join(",", userGroupCodes));
                            queryStrings.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (int)CEnumerator.SQL.RFI_CHECK_DUPLICATE_USERGROUPS, loMsgParm));
                            ds = oDBMgr.GetData(queryStrings);
                            // The result is rejected only when the first row's CNT, read as text,
                            // is exactly "1"; a missing table, no rows or any other count passes.
                            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && ds.Tables[0].Rows[0]["CNT"].ToString() == "1")
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 410, messageType: CEnumerator.MessageType.Critical));
                                //RFI type contains duplicate user groups
                                valid = false;
                                return eRetVal;
                            }
                        }

                        userGroupCodes = new List<int?>();
                        // This list uses every entry in the request, whatever its operation, so
                        // groups being deleted must still exist. For example, codes 5, 7 and null
                        // give [5, 7, -1].
                        userGroupCodes = projectRFITypes.RFITypeUserGroups.Select(x => (x.USER_GROUP_CODE != null) ? x.USER_GROUP_CODE : -1).Distinct().ToList();
                        if (userGroupCodes != null && userGroupCodes.Count > 0)
                        {
                            queryStrings = new List<string>();
                            ds = new DataSet();
                            loMsgParm = new List<string>();
                            loMsgParm.Add(string.Join(",", userGroupCodes));
                            // This statement comes from the ADMIN module's SQL set and receives
                            // only the comma-joined codes.
                            queryStrings.Add(CSQLManager.GetSQL(CEnumerator.Modules.ADMIN, (int)CEnumerator.SQL.RFI_CHECK_USERGROUPS, loMsgParm));
                            ds = oDBMgr.GetData(queryStrings);

                            // Each distinct code is expected to return one row. With [5, 7, -1]
                            // and only two rows back, the counts differ and the request is
                            // rejected, as it is when no DataSet is returned.
                            if (ds == null || (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count != userGroupCodes.Count))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 409, messageType: CEnumerator.MessageType.Critical));
                                //One or more user group(s) does not exist
                                valid = false;
                                return eRetVal;
                            }
                        }
                    }
                }

                #endregion


                // The flag stays true only when every check above has passed, since each failure
                // returns before reaching this point.
                if (valid)
                {
                    eRetVal = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookups is reported through the general message 1 with
                // the exception text as its parameter. eRetVal then still holds -1, so the caller
                // sees a failure.
                loMsgParm = new List<string>();
                loMsgParm.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 1, loMsgParm));
            }
            finally
            {
                // Runs on every exit, including the early returns, so the diagnosis started at
                // entry is always released.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Release);
                oDiag = null;
                loMsgParm = null;
                dsData = null;
                queryStrings = null;
                removeRFITypeUserGroups = null;
                RFITypeUserGroups = null;
                userGroupCodes = null;
                ds = null;
                objUtility = null;
                userGroupCodes = null;
                oDBMgr = null;
            }
            return eRetVal;
        }
        #endregion

    }
}
