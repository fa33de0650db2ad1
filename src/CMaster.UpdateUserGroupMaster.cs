/*
 * Updates or removes one user group master row and reports every problem by adding a message to
 * moBaton.Messages and returning a ReturnCode instead of throwing. An update first passes
 * ValidateUpdateUserGroupMaster, which checks the input, admin rights, that the group exists, that
 * the calendar exists and that the description is unique. It then builds SET parameters from the
 * non-null fields, reads the old row, runs the SQL and audits the differences through ManageLog
 * and LogOperation. A removal passes ValidateRemoveUserGroupMaster, reads the group name, queues a
 * fixed list of statements keyed on the group code, runs them, logs the removal and clears
 * personal-folder caches. Each helper is built on the shared moBaton by reference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix;
/// <summary>
///   The Master library contains functions related to allowing users to view masters and update masters settings.
/// </summary>
public partial class CMaster
{
    /// <summary>
    /// Returns GenericError unless validation passes and ExecuteSQL succeeds. It returns
    /// BusinessLogicError when the update succeeded but the audit or operation log failed, and in
    /// that case the database change has already been made.
    /// </summary>
    public CEnumerator.ReturnCode UpdateUserGroupMaster(UserGroupMaster oUserGroup)
    {
        CDiagnostics oDiag = new(ref moBaton);
        CEnumerator.ReturnCode pnRetVal = CEnumerator.ReturnCode.GenericError;
        CDBManager oDB = new(ref moBaton);
        _ = new CUtility(ref moBaton);
        _ = new Wrench_DataContract.Utilities.ControlSetting();
        _ = new Wrench_DataContract.Utilities.Config();
        CTools oTools = new(ref moBaton);
        DataSet oParmDS = null;
        DataSet oOldDS = null;
        DataSet NewDS = null;
        List<string> oErrorMessage = null;
        List<string> Msg = null;
        List<string> SQLText = null;
        List<string> oColumn = new();
        List<string> oExceedFieldLength = new();
        // Stays -1 until validation has passed and the request's code is copied in.
        int nGroupCode = -1;

        _ = string.Empty;
        _ = string.Empty;
        string sChangesMade = string.Empty;

        try
        {
            // Pairs with the Exit call in finally, which also runs on the early returns below.
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

            #region Validation

            // A null request returns GenericError with message 2 before validation or any database
            // work.
            if (oUserGroup is null)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2, null, 1), "", -1, -1,
                    "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                return pnRetVal;
            }

            // The validator returns only GenericError or Successful, so this comparison catches
            // every failure.
            if (ValidateUpdateUserGroupMaster(oUserGroup) == CEnumerator.ReturnCode.GenericError) return pnRetVal;

            // The validator has already rejected negative codes and looked this code up in
            // USER_GROUP_MSTR.
            nGroupCode = (int)oUserGroup.GROUP_CODE!;

            // Only non-null fields become parameters, so fields left null keep their stored
            // values, and GROUP_DESC is also skipped when empty. For example, a request carrying
            // only IS_PM = 1 yields IS_PM, LAST_EDITED_BY and LAST_EDITED_ON.
            oParmDS = new DataSet();

            if (oUserGroup.GROUP_DESC != null && oUserGroup.GROUP_DESC.Length > 0)
                _ = CSQLManager.MakeParm(ref oParmDS, "GROUP_DESC", CEnumerator.DBManager.DataTypes.String,
                    oUserGroup.GROUP_DESC, CEnumerator.DBManager.DBOperators.Equals);
            if (oUserGroup.IS_CUST != null)
                _ = CSQLManager.MakeParm(ref oParmDS, "IS_CUST", CEnumerator.DBManager.DataTypes.Number,
                    oUserGroup.IS_CUST.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            if (oUserGroup.IS_OU != null)
                _ = CSQLManager.MakeParm(ref oParmDS, "IS_OU", CEnumerator.DBManager.DataTypes.Number,
                    oUserGroup.IS_OU.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            if (oUserGroup.IS_PM != null)
                _ = CSQLManager.MakeParm(ref oParmDS, "IS_PM", CEnumerator.DBManager.DataTypes.Number,
                    oUserGroup.IS_PM.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            if (oUserGroup.IS_VEND != null)
                _ = CSQLManager.MakeParm(ref oParmDS, "IS_VEND", CEnumerator.DBManager.DataTypes.Number,
                    oUserGroup.IS_VEND.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            if (oUserGroup.CALENDAR_ID != null)
                _ = CSQLManager.MakeParm(ref oParmDS, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Number,
                    oUserGroup.CALENDAR_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            if (oUserGroup.ENABLE_SELF_REGISTRATION != null)
                _ = CSQLManager.MakeParm(ref oParmDS, "ENABLE_SELF_REGISTRATION",
                    CEnumerator.DBManager.DataTypes.Number, oUserGroup.ENABLE_SELF_REGISTRATION.ToString(),
                    CEnumerator.DBManager.DBOperators.Equals);
            // The editor and the date are always added, so the SET statement is never empty even
            // when every optional field is null.
            _ = CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String,
                moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            _ = CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date,
                oTools.GetDate(CEnumerator.TimeAccuracy.Day, false), CEnumerator.DBManager.DBOperators.Equals);

            #endregion

            SQLText = new List<string>();
            oColumn = new List<string>();
            // The SET text, built with the client time zone, and the group code are passed to
            // template 1045 in that order.
            oColumn.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDS));
            oColumn.Add(nGroupCode.ToString());
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 1045, oColumn));

            // A second statement is queued only when ENABLE_SELF_REGISTRATION is exactly 1. A
            // value of 0 or null adds nothing, and both statements go to the same ExecuteSQL call.
            if (oUserGroup.ENABLE_SELF_REGISTRATION != null && oUserGroup.ENABLE_SELF_REGISTRATION == 1)
            {
                oColumn = new List<string>();
                oColumn.Add(nGroupCode.ToString());
                SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 1062, oColumn));
            }

            // Read before ExecuteSQL so the audit compares the stored values from before the
            // update with the request.
            oOldDS = GetMasterOldData("USER_GROUP_MSTR", nGroupCode);

            // At least one statement is always queued above, so this count check always passes.
            if (SQLText.Count > 0) pnRetVal = oDB.ExecuteSQL(SQLText);


            // Audit Log
            if (pnRetVal == CEnumerator.ReturnCode.Successful)
            {
                DataTable FinalDT = null;
                NewDS = new DataSet();

                // The new side of the audit is built from the request object rather than re-read
                // from the database. It is named like the table passed to GetMasterOldData.
                FinalDT = CUtility.CreateDataTable(oUserGroup);
                FinalDT.TableName = "USER_GROUP_MSTR";
                NewDS.Tables.Add(FinalDT);

                oColumn = new List<string>();
                // This single entry is the list handed to ManageLog together with the new and old
                // data sets.
                oColumn.Add("sUpdateUSER_GROUP_MSTR");

                if (ManageLog(NewDS, oOldDS, oColumn, null) !=
                    CEnumerator.ReturnCode.Successful)
                {
                    pnRetVal = CEnumerator.ReturnCode.BusinessLogicError;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 206, null, 1), "", -1, -1,
                        "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                }
                else
                {
                    // Taken from moBaton.AuditChange once ManageLog has succeeded.
                    oExceedFieldLength = moBaton.AuditChange;

                    // Entries are joined with spaces, and one trailing semicolon is dropped. For
                    // example, ["A changed;", "B changed;"] becomes "A changed; B changed".
                    sChangesMade = string.Join(" ", oExceedFieldLength);
                    if (sChangesMade.EndsWith(";")) sChangesMade = sChangesMade.Remove(sChangesMade.Length - 1, 1);
                    // When nothing changed, no operation log is written and the result stays
                    // Successful.
                    if (sChangesMade.Length > 0)
                        if (LogOperation(CEnumerator.Masters.Operations.Update, 88, nGroupCode, sChangesMade) !=
                            CEnumerator.ReturnCode.Successful)
                        {
                            pnRetVal = CEnumerator.ReturnCode.BusinessLogicError;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 206, null, 1), "",
                                -1, -1, "", 1, null, CEnumerator.MessageType.Error, null,
                                CEnumerator.ReturnCode.GenericError, null);
                        }
                }
            }
        }
        catch (Exception ex)
        {
            // pnRetVal keeps the value it held when the exception was thrown, so a throw before
            // ExecuteSQL returns GenericError. The exception text goes into message 1.
            oErrorMessage = new List<string>();
            oErrorMessage.Add(ex.Message);
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, oErrorMessage, 1), "", -1, -1
                , "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
        }
        finally
        {
            // Runs on every exit path, including the early returns inside try.
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
            oDiag = null;
            oDB = null;
            oParmDS = null;
            oErrorMessage = null;
            Msg = null;
            oTools = null;
            SQLText = null;
            oColumn = null;
            oExceedFieldLength = null;
        }

        return pnRetVal;
    }

    /// <summary>
    /// Returns Successful only when every check passes. A failed input check, a non-admin user or a
    /// negative code returns at once. The existence, calendar and description checks only clear
    /// Flag, so one call can add several messages.
    /// </summary>
    private CEnumerator.ReturnCode ValidateUpdateUserGroupMaster(UserGroupMaster oUserGroup)
    {
        CEnumerator.ReturnCode pnRetVal = CEnumerator.ReturnCode.GenericError;
        CDiagnostics oDiag = new(ref moBaton);
        CDBManager oDB = new(ref moBaton);
        CTools oTools = new(ref moBaton);
        _ = new CSecurity(ref moBaton);
        _ = new DataSet();
        _ = new DataSet();
        _ = new DataSet();
        List<string> oErrorMessage = null;
        List<CMessage> oMessages = new();
        bool Flag = true;

        _ = string.Empty;
        string sOUName = string.Empty;
        int nGroupCode = -1;
        int nCountryCode = -1;
        DataSet oParms = null;

        try
        {
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

            #region Validate

            // Messages from ValidateInputData are copied to the baton only when there are any.
            if (!oTools.ValidateInputData(oUserGroup, ref oMessages))
            {
                if (oMessages is not null && oMessages.Count > 0) moBaton.Messages.AddRange(oMessages);
                return pnRetVal;
            }

            // A non-admin user is stopped before any database lookup.
            if (!oTools.IsAdminUser(moBaton.msLoginName))
            {
                oErrorMessage = new List<string>();
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, 176, null, 1), "", -1, -1,
                    "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                return pnRetVal;
            }


            #region Validate Fields

            // A negative group code adds message 2 and ends validation.
            if (oUserGroup is null || oUserGroup.GROUP_CODE < 0)
            {
                Flag = false;
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2, null, 1), "", -1, -1, "", 1,
                    null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                return pnRetVal;
            }

            nGroupCode = (int)oUserGroup.GROUP_CODE;
            oParms = new DataSet();

            _ = CSQLManager.MakeParm(ref oParms, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Number,
                nGroupCode.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            // sOUName starts empty, so a description that stays empty after the lookup is treated
            // as a missing group and adds message 285.
            _ = oDB.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sOUName, oParms);

            if (sOUName.Length == 0)
            {
                Flag = false;
                oErrorMessage = new List<string>();
                oErrorMessage.Add("Group" + nGroupCode + " ");
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 285, null, 1), "", -1, -1, "",
                    1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
            }

            oParms = new DataSet();
            // The parameter is built before the condition, and a null CALENDAR_ID formats as an
            // empty string here. Null and int.MinValue both skip the lookup and count as having no
            // calendar. Any other value must match at least one CALENDAR_MASTER row, otherwise
            // message 260 is added.
            _ = CSQLManager.MakeParm(ref oParms, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Number,
                oUserGroup.CALENDAR_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            if (oUserGroup.CALENDAR_ID != null && oUserGroup.CALENDAR_ID != int.MinValue&&
                oDB.GetRowCount("CALENDAR_MASTER", "CALENDAR_ID", oParms) == 0)
            {
                Flag = false;
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 260, null, 1), "", -1, -1, "",
                    1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
            }

            // The uniqueness check also runs for an empty description, even though the update
            // skips empty descriptions.
            if (oUserGroup.GROUP_DESC != null)
            {
                oParms = new DataSet();
                _ = CSQLManager.MakeParm(ref oParms, "GROUP_DESC", CEnumerator.DBManager.DataTypes.String,
                    oUserGroup.GROUP_DESC.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // Looks up which group already holds this description. nCountryCode starts at -1,
                // so a lookup that leaves it unchanged means no conflict.
                _ = oDB.GetFieldValue("USER_GROUP_MSTR", "GROUP_CODE", ref nCountryCode, oParms);

                // The check only fails when another group owns the description. For example,
                // renaming group 5 to a description held by group 7 returns 7 and adds message 63,
                // while keeping group 5's own description returns 5 and passes.
                if (nCountryCode > 0 && nCountryCode != oUserGroup.GROUP_CODE)
                {
                    Flag = false;
                    oErrorMessage = new List<string>();
                    oErrorMessage.Add("group Name " + oUserGroup.GROUP_DESC + " ");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 63, oErrorMessage, 1), "", -1,
                        -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError);
                }
            }

            #endregion

            // Flag is only cleared by failed checks, so reaching this line with Flag still true
            // means every check passed.
            if (Flag) pnRetVal = CEnumerator.ReturnCode.Successful;


            #endregion
        }
        catch (Exception ex)
        {
            // A throw during validation leaves pnRetVal at GenericError, so the caller treats it
            // as a failure.
            oErrorMessage = new List<string>();
            oErrorMessage.Add(ex.Message);
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, oErrorMessage, 1), "", -1, -1
                , "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
        }
        finally
        {
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
            oDiag = null;
            oDB = null;
            oTools = null;
            oErrorMessage = null;
            oMessages = null;
        }

        return pnRetVal;
    }


    /// <summary>
    /// Returns Successful only when the removal statements execute. A failure in the operation log
    /// or the cache clearing afterwards does not change that result.
    /// </summary>
    public CEnumerator.ReturnCode RemoveUserGroupMaster(UserGroupMaster oUserGroup)
    {
        CDiagnostics oDiag = new(ref moBaton);
        CEnumerator.ReturnCode pnRetVal = CEnumerator.ReturnCode.GenericError;
        CDBManager oDB = new(ref moBaton);
        DataSet oParms = null;
        List<string> Message = null;
        List<string> oColumn = null;
        List<string> SQLText = null;
        int nGroupCode = -1;
        string sGroupName = string.Empty;
        _ = string.Empty;
        CPersonalFolder oCPersonalFolder = null;
        List<int> UserPFIds = new();
        try
        {
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

            #region Validations

            if (oUserGroup is null)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2, null, 1), "", -1, -1,
                    "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
                return pnRetVal;
            }

            // Only GenericError from the validator stops the removal here.
            if (ValidateRemoveUserGroupMaster(oUserGroup) == CEnumerator.ReturnCode.GenericError) return pnRetVal;

            nGroupCode = (int)oUserGroup.GROUP_CODE!;

            oParms = new DataSet();
            _ = CSQLManager.MakeParm(ref oParms, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Number,
                nGroupCode.ToString(), CEnumerator.DBManager.DBOperators.Equals);
            // The description is read before the statements run, so the removal log can still name
            // the group.
            _ = oDB.GetFieldValue("USER_GROUP_MSTR", "GROUP_DESC", ref sGroupName, oParms);

            #endregion

            SQLText = new List<string>();

            Message = new List<string>();

            // Every template gets the same one-element list holding the group code. There are 25
            // templates in all, numbered 2095 to 2120 but skipping 2114, and they run in list
            // order in a single ExecuteSQL call.
            Message.Add(nGroupCode.ToString());
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2095, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2096, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2097, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2098, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2099, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2100, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2101, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2102, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2103, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2104, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2105, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2106, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2107, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2108, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2109, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2110, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2111, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2112, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2113, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2115, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2116, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2117, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2118, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2119, Message));
            SQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 2120, Message));

            oCPersonalFolder = new CPersonalFolder(ref moBaton);
            // Collected before the statements run, so the lookup sees the group as it was before
            // removal. The ids are used later to clear caches.
            UserPFIds = oCPersonalFolder.GetPersonalFolderAccessUserDetails(2, nGroupCode);

            // The result is Successful only when ExecuteSQL succeeds. Otherwise it stays
            // GenericError, and no log or cache work is done.
            if (SQLText.Count > 0)
                if (oDB.ExecuteSQL(SQLText) == CEnumerator.ReturnCode.Successful)
                {
                    pnRetVal = CEnumerator.ReturnCode.Successful;
                    // The result of LogOperation is discarded, so a logging failure still returns
                    // Successful.
                    _ = LogOperation(CEnumerator.Masters.Operations.Remove, 94, nGroupCode,
                        "User Group Master " + sGroupName + " has been removed");

                    #region Personal Structure cache-Group Pf deleted

                    // Any exception from cache clearing is swallowed, so the removal still returns
                    // Successful.
                    try
                    {
                        if (UserPFIds != null && UserPFIds.Count() > 0)
                            _ = oCPersonalFolder.ClearPersonalFolderStructureUserCache(UserPFIds);
                    }
                    catch { }

                    #endregion
                }
        }
        catch (Exception ex)
        {
            // The exception text is passed as message 1's argument, and pnRetVal keeps the value
            // it held when the exception was thrown.
            oColumn = new List<string>();
            oColumn.Add(ex.Message);
            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, oColumn, 1), "", -1, -1, "", 1,
                null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.GenericError, null);
        }
        finally
        {
            // Runs on every path, including the early returns from the validation block.
            oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
            oDiag = null;
            oDB = null;
            oColumn = null;
            SQLText = null;
            oParms = null;
        }

        return pnRetVal;
    }
}
