/*
 * Creates a distribution list from a DL_Masters object and returns a ReturnCode. It validates the
 * input, takes a new list id, and builds one insert statement for the header. It then adds one
 * statement for each user, group and transmittal or submittal type entry whose OPERATION_ID is 0.
 * All the statements go to the database in a single ExecuteSQL call. Only if that call succeeds
 * does it save a control setting linking each new genealogy entry to the list id, write the id
 * back onto the header and log the creation. Messages for the caller are collected on the shared
 * moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Config = Wrench_DataContract.Utilities.Config;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region PRIVATE MEMBERS
        #endregion PRIVATE MEMBERS

        #region DISTRIBUTION LIST MASTERS

        /// <summary>
        /// Create method for Distribution list mastes module
        /// </summary>
        public ReturnCode CreateDLMaster(DL_Masters oDistributionListMasters)
        {
            // The diagnostics, database manager and utility objects are all built over the same
            // moBaton, so messages and settings added through any of them land on one shared
            // baton.
            CDiagnostics diagnosis = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            List<string> asMessageParameters = null;
            List<string> asSQLData = null; List<string> dlstatement = null;
            int iDistListId = -1; string sDiscardRoleData = string.Empty;
            string strUsersLoginName = string.Empty; string strUsersLoginNamesSplit = string.Empty;
            // FailedGeneral is the starting value, so each early return below hands back
            // FailedGeneral unless a later step overwrites oReturnCode.
            ReturnCode oReturnCode = ReturnCode.FailedGeneral, oGenealogyReturnCode = ReturnCode.FailedGeneral;
            ReturnCode operationReturnCode = ReturnCode.FailedGeneral;
            DataSet dSTBDMainRole = null;
            DataSet dsQCLoginName = null;
            // This parameter set is reused: first for the header insert, then rebuilt for each
            // transmittal or submittal entry.
            DataSet dSBatoneParm;
            try
            {
                // The matching exit call sits in finally, so it runs on every path, including the
                // early returns.
                diagnosis.WrenchDiagnosis(DiagnosisTrigger.EntryPoint);

                #region BEGIN
                // A null input adds a message and returns FailedGeneral before any id is taken or
                // any SQL is built.
                if (oDistributionListMasters == null)
                {

                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.BIZ_LOGIC_CONTROLS, 2));
                    return oReturnCode;
                }

                // Only FailedValidation stops here, and the method then returns FailedGeneral. Any
                // other result from the validation lets creation continue.
                if (ValidateCreateDLMaster(oDistributionListMasters) == ReturnCode.FailedValidation)
                {

                    //return if it is duplicate record issue
                    return oReturnCode;
                }

                // The id is taken before any statement exists, because every header, user, group
                // and type row below carries it as DIST_LIST_ID.
                iDistListId = GetNextId(Masters.Identifiers.DIST_LIST_ID, 1);
                #region Insert MST Table
                dSBatoneParm = new DataSet();
                CSQLManager.MakeParm(ref dSBatoneParm, Masters.DL_KeyFields.DIST_LIST_ID.ToString(), DBManager.DataTypes.Int, iDistListId.ToString(), DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dSBatoneParm, Masters.DL_KeyFields.DIST_LIST_CODE.ToString(), DBManager.DataTypes.String, oDistributionListMasters.DistributionListHeader.DIST_LIST_CODE.ToString(), DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dSBatoneParm, Masters.DL_KeyFields.DIST_LIST_DESC.ToString(), DBManager.DataTypes.String, oDistributionListMasters.DistributionListHeader.DIST_LIST_DESC.ToString(), DBManager.DBOperators.Equal);
                // The header statement is added first, so it is always the first statement in the
                // batch passed to ExecuteSQL.
                dlstatement = new List<string>(); dlstatement.Add(CSQLManager.GetSQL("DISTRIBUTION_LIST_MSTR", dSBatoneParm)); //  operation statement
                #endregion Insert MST Table

                #region Create DL USER Statements
                if (oDistributionListMasters.DistributionListUsers != null)
                {
                    // Only entries with OPERATION_ID 0 are treated as new and inserted. Entries
                    // with any other value are ignored by this method.
                    if (oDistributionListMasters.DistributionListUsers.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {

                        // The USER_IDs of the new users are joined with commas into a single
                        // lookup parameter. For example, users 5 and 9 give "5,9", which becomes
                        // the only parameter of query 121.
                        strUsersLoginName = string.Join(",", oDistributionListMasters.DistributionListUsers
                                                                                     .Where(x => x.OPERATION_ID == 0)
                                                                                     .Select(c => c.USER_ID.ToString())
                                                                                     .ToArray());
                        asSQLData = new List<string>();
                        asSQLData.Add(strUsersLoginName);
                        dsQCLoginName = oDBManager.GetData(CSQLManager.GetSQL(Modules.MASTERS, 121, asSQLData), false);
                        // An empty lookup adds a message and returns before any statement is
                        // run.
                        if (dsQCLoginName == null || dsQCLoginName.Tables.Count == 0 || dsQCLoginName.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, 237));
                            return oReturnCode;
                        }

                        //'INSERT ONLY
                        for (int i = 0; i < oDistributionListMasters.DistributionListUsers.Count; i++)
                        {
                            // The same OPERATION_ID filter is applied again per entry, because the
                            // loop walks the whole list and not just the filtered subset.
                            if (oDistributionListMasters.DistributionListUsers[i].OPERATION_ID == 0)
                            {
                                dSTBDMainRole = new DataSet();

                                // The login name is found by filtering the lookup table on this
                                // user's id. A user with no matching row is skipped silently and
                                // gets no insert statement.
                                DataRow[] aoMainRoles = dsQCLoginName.Tables[0].Select("USER_ID = " + oDistributionListMasters.DistributionListUsers[i].USER_ID);
                                if (aoMainRoles.Length != 0)
                                {
                                    strUsersLoginNamesSplit = aoMainRoles[0]["LOGIN_NAME"].ToString();
                                    CSQLManager.MakeParm(ref dSTBDMainRole, Masters.DL_KeyFields.DIST_LIST_ID.ToString(), DBManager.DataTypes.Int, iDistListId.ToString(), DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref dSTBDMainRole, Masters.DL_KeyFields.LOGIN_NAME.ToString(), DBManager.DataTypes.String, strUsersLoginNamesSplit, DBManager.DBOperators.Equal);
                                    // USER_ID and USER_TYPE are read with .Value, so a null in
                                    // either throws InvalidOperationException. That exception is
                                    // handled by the catch below.
                                    CSQLManager.MakeParm(ref dSTBDMainRole, Masters.DL_KeyFields.USER_ID.ToString(), DBManager.DataTypes.Int, oDistributionListMasters.DistributionListUsers[i].USER_ID.Value.ToString(), DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref dSTBDMainRole, Masters.DL_KeyFields.USER_TYPE.ToString(), DBManager.DataTypes.Int, oDistributionListMasters.DistributionListUsers[i].USER_TYPE.Value.ToString(), DBManager.DBOperators.Equal);
                                    dlstatement.Add(CSQLManager.GetSQL("DISTRIBUTION_LIST_USERS", dSTBDMainRole));
                                }
                            }
                        }
                    }
                }
                #endregion Create DL USER Statements

                #region Create DL GROUP Statements

                // Groups need no lookup. Each new group becomes one insert row keyed by the new
                // list id, its GROUP_CODE and its USER_TYPE.
                if (oDistributionListMasters.DistributionListGroups != null)
                {
                    if (oDistributionListMasters.DistributionListGroups.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {
                        //'INSERT ONLY
                        for (int i = 0; i < oDistributionListMasters.DistributionListGroups.Count; i++)
                        {
                            if (oDistributionListMasters.DistributionListGroups[i].OPERATION_ID == 0)
                            {
                                // A fresh DataSet is made for each row, so parameters from the
                                // previous row do not carry over into this statement.
                                dSTBDMainRole = new DataSet();

                                {
                                    CSQLManager.MakeParm(ref dSTBDMainRole, Masters.DL_KeyFields.DIST_LIST_ID.ToString(), DBManager.DataTypes.Int, iDistListId.ToString(), DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref dSTBDMainRole, Masters.DL_KeyFields.GROUP_CODE.ToString(), DBManager.DataTypes.Int, oDistributionListMasters.DistributionListGroups[i].GROUP_CODE.ToString(), DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref dSTBDMainRole, Masters.DL_KeyFields.USER_TYPE.ToString(), DBManager.DataTypes.Int, oDistributionListMasters.DistributionListGroups[i].USER_TYPE.Value.ToString(), DBManager.DBOperators.Equal);
                                    dlstatement.Add(CSQLManager.GetSQL("DISTRIBUTION_LIST_GROUP", dSTBDMainRole));
                                }
                            }
                        }
                    }
                }
                #endregion Create DL GROUP Statements

                #region Create DL Transmittal or Submittal Statements

                if (oDistributionListMasters.DistributionListTransOrSubmittalTypes != null)
                {
                    if (oDistributionListMasters.DistributionListTransOrSubmittalTypes.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {
                        //'INSERT ONLY
                        for (int i = 0; i < oDistributionListMasters.DistributionListTransOrSubmittalTypes.Count; i++)
                        {
                            if (oDistributionListMasters.DistributionListTransOrSubmittalTypes[i].OPERATION_ID == 0)
                            {
                                // The list id parameter is rebuilt for each type entry, so each
                                // generated SET fragment holds only that id.
                                dSBatoneParm = new DataSet();
                                {
                                    CSQLManager.MakeParm(ref dSBatoneParm, Masters.DL_KeyFields.DIST_LIST_ID.ToString(), DBManager.DataTypes.Int, iDistListId.ToString(), DBManager.DBOperators.Equal);

                                    asMessageParameters = new List<string>();
                                    // The SET fragment is built with the client's time zone and
                                    // becomes the first parameter of template 1017. The type id is
                                    // the second.
                                    asMessageParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone,dSBatoneParm));

                                    asMessageParameters.Add(oDistributionListMasters.DistributionListTransOrSubmittalTypes[i].TRANS_TYPE_ID.ToString());

                                    dlstatement.Add(CSQLManager.GetSQL(Modules.MASTERS, 1017, asMessageParameters));
                                  
                                }

                            }
                        }
                    }
                }
                #endregion Create DL Transmittal or Submittal Statements
                if (dlstatement.Count > 0)
                {
                    // Every collected statement is sent in one call. The header, user, group and
                    // type rows are created only if that call returns Success.
                    oReturnCode = oDBManager.ExecuteSQL(dlstatement);
                }

                // Any result other than Success skips the genealogy, id write-back and logging
                // steps, and falls through to the final return of FailedGeneral. The code returned
                // by ExecuteSQL is not passed on.
                if (oReturnCode == ReturnCode.Success)
                {
                    if (oDistributionListMasters.DistributionListGenealogys != null)
                    {
                        if (oDistributionListMasters.DistributionListGenealogys.Count(x => x.OPERATION_ID == 0) > 0)
                        {
                            for (int i = 0; i < oDistributionListMasters.DistributionListGenealogys.Count; i++)
                            {
                                // Genealogy links are saved only after the list rows exist. Each
                                // new entry gets its own ControlSetting, keyed by its GENO_KEY.
                                if (oDistributionListMasters.DistributionListGenealogys[i].OPERATION_ID == 0)
                                {
                                    #region Relation
                                    ControlSetting oControlSetting;
                                    oControlSetting = new ControlSetting();
                                    oControlSetting.PROCESS_ID = oDistributionListMasters.PROCESS_ID;
                                    oControlSetting.oControlSettingMain = new ControlSettingMain();
                                    oControlSetting.oControlSettingMain.OBJECT_TYPE_ID = 10;
                                    // GENO_KEY is read with .Value, so a null key throws and is
                                    // caught below. By then the list rows have already been
                                    // executed.
                                    oControlSetting.oControlSettingMain.OBJECT_ID = oDistributionListMasters.DistributionListGenealogys[i].GENO_KEY.Value;
                                    oControlSetting.oControlSettingMain.OPERATION_ID = 1;
                                    oControlSetting.oConfig = new List<Config>();
                                    Config oConfig = new Config();
                                    oConfig.CONFIG_ID = 238;
                                    oConfig.OPERATION_ID = 1;
                                    // The config value carries the new list id, which ties the
                                    // genealogy object to this distribution list.
                                    oConfig.VALUE = iDistListId;
                                    oControlSetting.oConfig.Add(oConfig);
                                    #endregion Relation

                                    oGenealogyReturnCode = oUtility.SaveControlSettings(oControlSetting);
                                    // The first failing save returns its own code at once. Earlier
                                    // saves and the executed list rows are not undone here.
                                    if (oGenealogyReturnCode != ReturnCode.Success)
                                        return oGenealogyReturnCode;
                                }
                            }
                        }
                    }

                    // The new id is written back onto the caller's header object, so the caller
                    // can read it after Success.
                    oDistributionListMasters.DistributionListHeader.DIST_LIST_ID = iDistListId;

                    // For an enum value, GetHashCode returns its underlying integer, which is
                    // passed to the log as the key.
                    LogOperation(Masters.Operations.Create, Masters.DL_Keys.DIST_LIST.GetHashCode(), iDistListId, "Distribution list code " + oDistributionListMasters.DistributionListHeader.DIST_LIST_CODE + " has been created");
                    return ReturnCode.Success;
                }
                #endregion
            }
            catch (Exception oException)
            {
                // An exception message is wrapped into message 1. Execution then leaves the catch
                // and reaches the final return.
                asMessageParameters = new List<string>();
                asMessageParameters.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MASTERS, 1, asMessageParameters));
            }
            finally
            {
                diagnosis.WrenchDiagnosis(DiagnosisTrigger.ExitPoint);
                // Nulling the locals in finally runs after any return value is already fixed, so
                // it does not change what the method returns.
                diagnosis = null;
                oDBManager = null;
                asMessageParameters = null;
                dSBatoneParm = null; dSTBDMainRole = null; asSQLData = null;
                dlstatement = null; dsQCLoginName = null;
            }

            // This is reached after an exception or after a non-Success ExecuteSQL result.
            // operationReturnCode is never reassigned, so it is always FailedGeneral.
            return operationReturnCode;
        }
        #endregion DISTRIBUTION LIST MASTERS
    }
}
