/*
 * Updates one distribution list master and carries its membership changes into the database and,
 * optionally, into projects. The input is checked first, then one batch of SQL statements is
 * built: the header description update, then adds and removals of users, groups and transaction or
 * submittal types, chosen by OPERATION_ID 0 (add) or 2 (remove). The batch runs in a single
 * ExecuteSQL call. Only after it succeeds are genealogy control settings saved and, if requested,
 * the user and group changes applied to each project found by query 129. Every helper is built on
 * the shared moBaton, which also collects the messages; any failed step or exception gives
 * InternalError.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Updates the DL master.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateDLMaster(Wrench_DataContract.Master.DL_Masters oDistributionListMasters)
        {
            // Each helper gets moBaton by reference, so its messages and context go to the same
            // baton the caller reads afterwards. Diagnostics brackets the whole call: License
            // here, Dispose in the finally block.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // The code starts as InternalError, so any return before a step sets it reports a
            // failure. Only the end of the try block sets Success outright.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.InternalError;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            Wrench_DataContract.Utilities.ControlSetting oControlSetting = new Wrench_DataContract.Utilities.ControlSetting();
            Wrench_DataContract.Utilities.Config oConfig = new Wrench_DataContract.Utilities.Config();
            CProjects oProject = new CProjects(ref moBaton);
            List<string> oParamList;
            DataSet oParms = null;
            DataSet oProjectDetails = null;
            DataSet oProjectUserDetails = null;
            DataSet oDetails = null;
            DataSet oDataSetProjectSchema = null;
            DataRow oDataRow = null;
            DataRow[] oDataRowArray = null;
            #region Option Lists

            List<string> oOptionParms;
            List<string> oParameterList;
            List<CEnumerator.Project.ProjectProperties> oProjectProperties = new List<CEnumerator.Project.ProjectProperties>();
            #endregion
            // Int32.MinValue marks IDs not yet read. nProcessID is later reused as the current
            // project ID inside the project loop, while nDLID keeps the list ID for the whole
            // call.
            int nProcessID = Int32.MinValue;
            int nDLID = Int32.MinValue;
            string sLoginName = string.Empty;
            string sDLCode = string.Empty;

            try
            {
                // The license diagnosis runs before validation or any database access.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.License);

                #region Validate Input

                // A null input adds message 2 and returns InternalError without touching the
                // database.
                if (oDistributionListMasters == null)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2));

                    nReturnCode = CEnumerator.ReturnCode.InternalError;
                    return nReturnCode;
                }

                // The validator adds its own messages; anything but Successful is an early return.
                if (ValidateUpdateDLMaster(oDistributionListMasters) != CEnumerator.ReturnCode.Successful)
                {
                    nReturnCode = CEnumerator.ReturnCode.InternalError;
                    return nReturnCode;
                }

                #endregion

                // If DIST_LIST_ID has no value, reading .Value throws, and the catch block below
                // turns that into message 1 and InternalError. Both IDs start equal here; only
                // nProcessID changes later.
                nProcessID = oDistributionListMasters.DistributionListHeader.DIST_LIST_ID.Value;
                nDLID = nProcessID;

                oParms = new DataSet();
                // The list's current DIST_LIST_CODE is read into sDLCode, matched on DIST_LIST_ID.
                // It is used only in the closing log text.
                CSQLManager.MakeParm(ref oParms, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INT, nProcessID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                oDBManager.GetFieldValue<string>("DISTRIBUTION_LIST_MSTR", "DIST_LIST_CODE", ref sDLCode, oParms);

                // Each statement gets a fresh DataSet, so it is built only from the parameters
                // added after it and not from those of the code lookup above.
                oParms = new DataSet();
                CSQLManager.MakeParm(ref oParms, "DIST_LIST_DESC", CEnumerator.DBManager.DataTypes.STRING, oDistributionListMasters.DistributionListHeader.DIST_LIST_DESC.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // oParamList gathers every statement for the single ExecuteSQL call. The header
                // update from query 1018 is added first, so the list already has one entry before
                // any member changes.
                oParamList = new List<string>();
                oParameterList = new List<string>();
                // GetSetStatement turns the parameter set and the client time zone into a set
                // clause. Template 1018 takes its values by position: first that clause, then the
                // list ID.
                oParameterList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms));
                oParameterList.Add(nProcessID.ToString());
                oParamList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 1018, oParameterList));

                #region Update Distribution List Users

                // The users section runs only when at least one entry has OPERATION_ID 0 (add) or
                // 2 (remove).
                if (oDistributionListMasters.DistributionListUsers != null && oDistributionListMasters.DistributionListUsers.Count(x => x.OPERATION_ID == 0 || x.OPERATION_ID == 2) > 0)
                {
                    // All added and removed user IDs are joined into one comma list, for example
                    // users 12 and 15 give "12,15". This lets a single query fetch their login names.
                    sLoginName = string.Join(",", oDistributionListMasters.DistributionListUsers.Where(x => x.OPERATION_ID == 0 || x.OPERATION_ID == 2).Select(c => c.USER_ID.ToString()).ToArray());
                    oParameterList = new List<string>();
                    oParameterList.Add(sLoginName);
                    // Query 121 is given the comma list of IDs. Its result table is read by
                    // USER_ID and LOGIN_NAME, both here and again in the project loop further
                    // down.
                    oDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 121, oParameterList), false);

                    // An empty or missing result only adds message 237. Execution carries on into
                    // the loop below.
                    if (oDetails == null || oDetails.Tables.Count == 0 || oDetails.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 237));
                    }


                    // The loop walks every user entry, not only the filtered ones. Entries whose
                    // OPERATION_ID is neither 0 nor 2 fall through both branches and add nothing.
                    for (int i = 0; i < oDistributionListMasters.DistributionListUsers.Count; i++)
                    {
                        if (oDistributionListMasters.DistributionListUsers[i].OPERATION_ID == 0)
                        {
                            oParms = new DataSet();
                            // DataTable.Select takes a filter expression such as "USER_ID = 12".
                            // If a user ID has no row in the lookup, no add statement is built for
                            // that user.
                            oDataRowArray = oDetails.Tables[0].Select("USER_ID = " + oDistributionListMasters.DistributionListUsers[i].USER_ID.ToString());
                            if (oDataRowArray.Length != 0)
                            {
                                // sLoginName, which held the comma list of IDs, now holds this
                                // user's login name.
                                sLoginName = oDataRowArray[0]["LOGIN_NAME"].ToString();
                                CSQLManager.MakeParm(ref oParms, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INT, nProcessID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oParms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, sLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oParms, "USER_ID", CEnumerator.DBManager.DataTypes.INT, oDistributionListMasters.DistributionListUsers[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oParms, "USER_TYPE", CEnumerator.DBManager.DataTypes.INT, oDistributionListMasters.DistributionListUsers[i].USER_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                // GetSQL builds the statement for DISTRIBUTION_LIST_USERS from the
                                // four parameters: list ID, login name, user ID and user type.
                                oParamList.Add(CSQLManager.GetSQL("DISTRIBUTION_LIST_USERS", oParms));
                            }
                        }
                        else if (oDistributionListMasters.DistributionListUsers[i].OPERATION_ID == 2)
                        {
                            // A removal needs only the list ID and the user ID, passed by position
                            // to template 2024. It does not depend on the login lookup, so the
                            // removal is queued even when query 121 returned no row for that user.
                            oOptionParms = new List<string>();
                            oOptionParms.Add(nDLID.ToString());
                            oOptionParms.Add(oDistributionListMasters.DistributionListUsers[i].USER_ID.ToString());
                            oParamList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 2024, oOptionParms));
                        }
                    }
                }

                #endregion

                #region Update Distribution List Groups

                // As with users, groups are processed only when at least one group is being added
                // or removed.
                if (oDistributionListMasters.DistributionListGroups != null && oDistributionListMasters.DistributionListGroups.Count(x => x.OPERATION_ID == 0 || x.OPERATION_ID == 2) > 0)
                {

                    // Every group entry is visited. OPERATION_ID 0 queues an add built on the
                    // DISTRIBUTION_LIST_GROUP table; 2 queues a removal through template 2026.
                    for (int i = 0; i < oDistributionListMasters.DistributionListGroups.Count; i++)
                    {
                        if (oDistributionListMasters.DistributionListGroups[i].OPERATION_ID == 0)
                        {
                            oParms = new DataSet();
                            CSQLManager.MakeParm(ref oParms, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INT, nProcessID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            // GROUP_CODE is passed with the INT data type, as text from ToString.
                            CSQLManager.MakeParm(ref oParms, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, oDistributionListMasters.DistributionListGroups[i].GROUP_CODE.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oParms, "USER_TYPE", CEnumerator.DBManager.DataTypes.INT, oDistributionListMasters.DistributionListGroups[i].USER_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            oParamList.Add(CSQLManager.GetSQL("DISTRIBUTION_LIST_GROUP", oParms));
                        }
                        else if (oDistributionListMasters.DistributionListGroups[i].OPERATION_ID == 2)
                        {
                            // Template 2026 takes the list ID first and the group code second.
                            oOptionParms = new List<string>();
                            oOptionParms.Add(nDLID.ToString());
                            oOptionParms.Add(oDistributionListMasters.DistributionListGroups[i].GROUP_CODE.ToString());
                            oParamList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 2026, oOptionParms));
                        }
                    }
                }

                #endregion

                #region Update Distribution List Transaction Or Submittal Types

                // Types follow the same rule: this block is entered only if at least one type is
                // being added or removed.
                if (oDistributionListMasters.DistributionListTransOrSubmittalTypes != null && oDistributionListMasters.DistributionListTransOrSubmittalTypes.Count(x => x.OPERATION_ID == 0 || x.OPERATION_ID == 2) > 0)
                {

                    // Every type entry is visited, and both the add and the remove branch go
                    // through template 1017.
                    for (int i = 0; i < oDistributionListMasters.DistributionListTransOrSubmittalTypes.Count; i++)
                    {
                        if (oDistributionListMasters.DistributionListTransOrSubmittalTypes[i].OPERATION_ID == 0)
                        {
                            oParms = new DataSet();
                            // For an add, the set clause carries DIST_LIST_ID equal to the list
                            // ID, followed by the entry's TRANS_TYPE_ID.
                            CSQLManager.MakeParm(ref oParms, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INT, nProcessID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            oOptionParms = new List<string>();
                            oOptionParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms));
                            oOptionParms.Add(oDistributionListMasters.DistributionListTransOrSubmittalTypes[i].TRANS_TYPE_ID.ToString());
                            oParamList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 1017, oOptionParms));
                        }
                        else if (oDistributionListMasters.DistributionListTransOrSubmittalTypes[i].OPERATION_ID == 2)
                        {
                            // A removal uses the same template 1017. The only difference from the
                            // add branch is the DIST_LIST_ID value given to the set clause:
                            // Int32.MinValue here instead of the list ID.
                            oParms = new DataSet();
                            CSQLManager.MakeParm(ref oParms, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.INT, Int32.MinValue.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            oOptionParms = new List<string>();
                            oOptionParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParms));
                            oOptionParms.Add(oDistributionListMasters.DistributionListTransOrSubmittalTypes[i].TRANS_TYPE_ID.ToString());
                            oParamList.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 1017, oOptionParms));
                        }
                    }
                }

                #endregion

                // The batch always holds at least the header statement, so ExecuteSQL runs on
                // every call that reaches this point. Statements go in the order they were queued:
                // header, users, groups, types.
                if (oParamList.Count > 0)
                {
                    nReturnCode = oDBManager.ExecuteSQL(oParamList);
                }
                // Any result other than Success returns at once. That skips genealogy, the project
                // updates and the log entry. Statements already executed are not undone by this
                // method.
                if (nReturnCode != CEnumerator.ReturnCode.Success)
                {
                    return nReturnCode;
                }

                if (nReturnCode == CEnumerator.ReturnCode.Success)
                {
                    #region Distribution List Genealogy

                    // Only genealogy entries with OPERATION_ID 0 are handled; other values are
                    // ignored.
                    if (oDistributionListMasters.DistributionListGenealogys != null && oDistributionListMasters.DistributionListGenealogys.Count(x => x.OPERATION_ID == 0) > 0)
                    {
                        for (int i = 0; i < oDistributionListMasters.DistributionListGenealogys.Count; i++)
                        {
                            if (oDistributionListMasters.DistributionListGenealogys[i].OPERATION_ID == 0)
                            {
                                // A new ControlSetting is built and saved for each entry on its
                                // own. If one save fails, the method returns, so later entries and
                                // all project updates are skipped, while the earlier saves stay in
                                // place.
                                oControlSetting = new Wrench_DataContract.Utilities.ControlSetting();
                                oControlSetting.PROCESS_ID = oDistributionListMasters.PROCESS_ID;
                                oControlSetting.oControlSettingMain = new Wrench_DataContract.Utilities.ControlSettingMain();
                                // Setting ObjectTypeID as 10 for Genealogy control setting and ObjectID as Master ID
                                oControlSetting.oControlSettingMain.OBJECT_TYPE_ID = (int)CEnumerator.Project.ProjectControlSetting.ObjectType.GENEALOGY;
                                // OBJECT_ID comes from GENO_KEY.Value. If that key is null, the
                                // exception lands in the catch block.
                                oControlSetting.oControlSettingMain.OBJECT_ID = oDistributionListMasters.DistributionListGenealogys[i].GENO_KEY.Value;
                                oControlSetting.oControlSettingMain.OPERATION_ID = (int)CEnumerator.Project.ProjectControlSetting.OperationID.MERGE_DELETE;

                                oControlSetting.oConfig = new List<Wrench_DataContract.Utilities.Config>();

                                // Setting ConfigID 238 Distribution List For Genealogy       
                                oConfig = new Wrench_DataContract.Utilities.Config();
                                // The config value is nProcessID, which still equals the list ID
                                // here because the project loop has not run yet.
                                oConfig.CONFIG_ID = (int)CEnumerator.Project.ProjectControlSetting.IndexConfigIDs.GENEALOGY_TO_DISTRIBUTION_LIST;
                                oConfig.OPERATION_ID = (int)CEnumerator.Project.ProjectControlSetting.OperationID.MERGE_DELETE;
                                oConfig.VALUE = nProcessID;
                                oControlSetting.oConfig.Add(oConfig);

                                // SaveControlSettings gets the whole setting, holding one
                                // MERGE_DELETE config that links this genealogy entry to the list.
                                nReturnCode = oUtility.SaveControlSettings(oControlSetting);
                                if (nReturnCode != CEnumerator.ReturnCode.Success)
                                {
                                    return nReturnCode;
                                }
                            }
                        }
                    }
                    
                    #endregion

                    #region Apply To All Active Projects

                    // Project propagation runs only when ApplyChangesToAllProjects equals YES.
                    // With any other value the method goes straight to logging.
                    if (oDistributionListMasters.DistributionListHeader.ApplyChangesToAllProjects == (int)CEnumerator.ApplyChangesToAllProjectsFun.YES)
                    {
                        oParameterList = new List<string>();
                        oParameterList.Add(nDLID.ToString());
                        // Query 129 is given the list ID. Each returned row supplies the ORDER_ID
                        // and TRANS_TYPE_CODE that the loop below reads.
                        oProjectDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, 129, oParameterList), false);

                        if (oProjectDetails != null && oProjectDetails.Tables.Count > 0 && oProjectDetails.Tables[0].Rows.Count > 0)
                        {
                            #region Get Project Details

                            // These two properties load each project's details; the update schema is
                            // the transmittal type distribution's (GetSchemaUpdateProject takes
                            // CopyProjectUpdateType codes, not these).
                            oProjectProperties.Add(CEnumerator.Project.ProjectProperties.ORDER_RESOURCES);
                            oProjectProperties.Add(CEnumerator.Project.ProjectProperties.ADDITIONAL_FIELDS);

                            #endregion

                            // Each result row is handled on its own: load the project, build a
                            // fresh schema, fill it, then call UpdateProject. A failure returns
                            // InternalError partway through the rows, and projects updated earlier
                            // are not reverted.
                            for (int i = 0; i < oProjectDetails.Tables[0].Rows.Count; i++)
                            {
                                #region Move To Project

                                // From this point nProcessID holds the current project's ORDER_ID,
                                // not the list ID. Code after the loop therefore uses nDLID.
                                nProcessID = Convert.ToInt32(oProjectDetails.Tables[0].Rows[i]["ORDER_ID"].ToString());

                                // Getting Project User Details
                                if (oProject.GetProjectDetails(nProcessID, moBaton.msLoginName, ref oProjectUserDetails, oProjectProperties, false) != CEnumerator.ReturnCode.Success)
                                {
                                    nReturnCode = CEnumerator.ReturnCode.InternalError;
                                    return nReturnCode;
                                }

                                #endregion

                                #region Get Details from Project

                                // The schema is fetched again for every row, so rows added for one
                                // project never reach the next UpdateProject call.
                                oDataSetProjectSchema = oProject.GetSchemaUpdateProject((int)CEnumerator.CopyProjectUpdateType.TransTypeDistributionList);
                                // The INPUT_MAIN row names the target project: PROCESS_ID and
                                // ORDER_ID are both set to the project ID.
                                oDataRow = oDataSetProjectSchema.Tables["INPUT_MAIN"].NewRow();
                                oDataRow["PROCESS_ID"] = nProcessID;
                                oDataRow["ORDER_ID"] = nProcessID;
                                oDataSetProjectSchema.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                                oDataSetProjectSchema.AcceptChanges();

                                // The loop condition also checks oDetails, which is filled only
                                // when the users section ran. If no user was added or removed, no
                                // user rows are produced at all.
                                for (int j = 0; oDistributionListMasters.DistributionListUsers != null && oDetails != null && oDetails.Tables.Count > 0 && j < oDistributionListMasters.DistributionListUsers.Count; j++)
                                {
                                    oParms = new DataSet();
                                    // The same USER_ID filter as before is used on the login
                                    // lookup. A user with no matching row is skipped for this
                                    // project.
                                    oDataRowArray = oDetails.Tables[0].Select("USER_ID = " + oDistributionListMasters.DistributionListUsers[j].USER_ID.ToString());

                                    if (oDataRowArray.Length != 0)
                                    {
                                        sLoginName = oDataRowArray[0]["LOGIN_NAME"].ToString();
                                        if (oDistributionListMasters.DistributionListUsers[j].OPERATION_ID == 0)
                                        {
                                            // A user is added to the project distribution only if
                                            // its login name already appears in the project's
                                            // ORDER_RESOURCES. The filter wraps the name in single
                                            // quotes, for example LOGIN_NAME = 'jdoe'. Removals
                                            // further down have no such check.
                                            if (oProjectUserDetails.Tables["ORDER_RESOURCES"].Select("LOGIN_NAME = '" + sLoginName + "'").Length != 0)
                                            {
                                                oDataRow = oDataSetProjectSchema.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].NewRow();
                                                oDataRow["PROCESS_ID"] = nProcessID;
                                                oDataRow["LOGIN_NAME"] = sLoginName;
                                                oDataRow["USER_TYPE"] = oDistributionListMasters.DistributionListUsers[j].USER_TYPE;
                                                oDataRow["TRANS_TYPE_CODE"] = oProjectDetails.Tables[0].Rows[i]["TRANS_TYPE_CODE"].ToString();
                                                // USER_SL_NO and NO_OF_COPIES are always written as
                                                // 0 for rows added this way.
                                                oDataRow["USER_SL_NO"] = 0;
                                                oDataRow["NO_OF_COPIES"] = 0;
                                                oDataRow["DIST_LIST_ID"] = oDistributionListMasters.DistributionListHeader.DIST_LIST_ID;
                                                oDataSetProjectSchema.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Add(oDataRow);
                                            }
                                        }
                                        else if (oDistributionListMasters.DistributionListUsers[j].OPERATION_ID == 2)
                                        {
                                            // A removal row names the project, the row's
                                            // TRANS_TYPE_CODE, the list ID and the login name. It
                                            // is added whether or not the login is among the
                                            // project's resources.
                                            oDataRow = oDataSetProjectSchema.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].NewRow();
                                            oDataRow["PROCESS_ID"] = nProcessID;
                                            oDataRow["TRANS_TYPE_CODE"] = oProjectDetails.Tables[0].Rows[i]["TRANS_TYPE_CODE"].ToString();
                                            oDataRow["DIST_LIST_ID"] = oDistributionListMasters.DistributionListHeader.DIST_LIST_ID;
                                            oDataRow["LOGIN_NAME"] = sLoginName;
                                            oDataSetProjectSchema.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Add(oDataRow);
                                        }
                                    }
                                    oDataSetProjectSchema.AcceptChanges();
                                }

                                // Groups are handled like users but without the login lookup:
                                // OPERATION_ID 0 may add a group row, and 2 always adds a removal
                                // row.
                                for (int k = 0; oDistributionListMasters.DistributionListGroups != null && k < oDistributionListMasters.DistributionListGroups.Count; k++)
                                {
                                    if (oDistributionListMasters.DistributionListGroups[k].OPERATION_ID == 0)
                                    {
                                        if (oProjectUserDetails.Tables["ORDER_RESOURCES"].Select("LOGIN_NAME = '" + sLoginName + "'").Length != 0)
                                        {
                                            oDataRow = oDataSetProjectSchema.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].NewRow();
                                            oDataRow["PROCESS_ID"] = nProcessID;
                                            oDataRow["GROUP_CODE"] = oDistributionListMasters.DistributionListGroups[k].GROUP_CODE;
                                            oDataRow["USER_TYPE"] = oDistributionListMasters.DistributionListGroups[k].USER_TYPE;
                                            oDataRow["TRANS_TYPE_CODE"] = oProjectDetails.Tables[0].Rows[i]["TRANS_TYPE_CODE"].ToString();
                                            oDataRow["DIST_LIST_ID"] = oDistributionListMasters.DistributionListHeader.DIST_LIST_ID;
                                            oDataSetProjectSchema.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Add(oDataRow);
                                        }
                                    }
                                    else if (oDistributionListMasters.DistributionListGroups[k].OPERATION_ID == 2)
                                    {
                                        // Each removal row for a group carries the project, the
                                        // transaction type code, the list ID and the group code.
                                        oDataRow = oDataSetProjectSchema.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].NewRow();
                                        oDataRow["PROCESS_ID"] = nProcessID;
                                        oDataRow["TRANS_TYPE_CODE"] = oProjectDetails.Tables[0].Rows[i]["TRANS_TYPE_CODE"].ToString();
                                        oDataRow["DIST_LIST_ID"] = oDistributionListMasters.DistributionListHeader.DIST_LIST_ID;
                                        oDataRow["GROUP_CODE"] = oDistributionListMasters.DistributionListGroups[k].GROUP_CODE;
                                        oDataSetProjectSchema.Tables["INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Add(oDataRow);
                                    }
                                    oDataSetProjectSchema.AcceptChanges();
                                }

                                #endregion

                                #region Update Distribution List To Project

                                // UpdateProject gets the filled schema for this project. Its
                                // result is not passed on: any failure becomes InternalError.
                                if (oProject.UpdateProject(oDataSetProjectSchema) != CEnumerator.ReturnCode.Success)
                                {
                                    nReturnCode = CEnumerator.ReturnCode.InternalError;
                                    return nReturnCode;
                                }

                                #endregion
                            }
                        }                        
                    }

                    #endregion
                }


                // The log entry is written only on the successful path, keyed by operation 86 and
                // the list ID, with sDLCode in the text.
                LogOperation(CEnumerator.Masters.Operations.DISTRIBUTION_LIST_MASTERS, 86, nDLID, "Distribution List " + sDLCode + "has been updated");
                // Success is set here even when propagation was not requested or query 129
                // returned no projects.
                nReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception is reported through message 1 with ex.Message, and the method
                // returns InternalError.
                nReturnCode = CEnumerator.ReturnCode.InternalError;
                oParameterList = new List<string>();
                oParameterList.Add(ex.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, oParameterList));
            }
            finally
            {
                // Because this is a finally block, the Dispose diagnosis also runs on every early
                // return and after an exception.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Dispose);
                // Every local reference is cleared once the call is done. None of them is used
                // after this point.
                oDiagnostics = null;
                oDBManager = null;
                oParameterList = null;
                oParamList = null;
                oOptionParms = null;
                oConfig = null;
                oProject = null;
                oUtility = null;
                oDetails = null;
                oProjectDetails = null;
                oParms = null;
                oProjectUserDetails = null;
                oDataSetProjectSchema = null;
                oDataRowArray = null;
                oDataRow = null;
                oControlSetting = null;
                oProjectProperties = null;
            }
            // Early returns inside the try block leave before this line. It returns either the
            // Success set at the end of the try block or the InternalError set in the catch block.
            return nReturnCode;
        }
    }
}
