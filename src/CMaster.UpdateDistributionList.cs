/*
 * Applies a batch of changes to one distribution list. It validates the request, then builds SQL
 * statements for the header fields and for each user, group and external address marked for
 * insert, update or delete. All of these statements run together in one ExecuteSQL call at the
 * end. For address-type lists, the external addresses first go through ManageAddressBook, and its
 * output supplies the ids for the new link rows. Each early return yields Failure, exceptions are
 * caught and reported through moBaton.Messages, and only a Success from ExecuteSQL leads to the
 * LogOperation entry.
 */
using const1 = Wrench_Shared.CEnumerator.DBManager.Operators;
using Comm = Wrench_SQLBank;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using enumUtility = Wrench_Shared.CEnumerator.Utility;
using ErrInfo = Wrench_MessageBank.CMsgManager;
using Utility = Wrench_Utilities;
using xpert = Wrench_Shared.CEnumerator;
using System.Runtime.CompilerServices;
using dataLayer = Wrench_Shared.CEnumerator.DBManager;
//------------------------------------------------------------------------------------------------------
namespace PelvaNix
{
    public partial class CMaster
    {
        //------------------------------------------------------------------------------------------------------------------------
        //: This method is to update a DistributonList in the DistributonList table. 
        /// <summary>
        /// This method is to update a DistributonList in the DistributonList table.
        /// </summary>
        /// <param name="oDistributionList">
        /// DistributionList - object of DistributonList class.
        /// </param>
        /// <returns>
        /// ReturnCode - Returns 1, if the DistributonList has been updated in the DistributonList table. 
        /// Returns -1, if an error occurred while updating the DistributonList in the DistributonList table.
        /// </returns>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateDistributionList(Wrench_DataContract.Master.DistributonList oDistributionList)
        {
            // Diagnostics start here with SessionStart and are closed in the finally block with
            // SessionEnd, so the pair brackets every exit path, including the early returns.
            Utility.CDiagnostics oDiag = new Utility.CDiagnostics(ref moBaton);
            // The result starts as Failure and only becomes Success through ExecuteSQL below, so
            // every return before that point reports Failure.
            xpert.ReturnCode returnCode = xpert.ReturnCode.Failure;

            Utility.CDBManager objDbManager = new Utility.CDBManager(ref moBaton);

            CUtility objutility = new CUtility(ref moBaton);

            Wrench_DataContract.Utilities.ControlSetting objSetting = new Wrench_DataContract.Utilities.ControlSetting();

            Wrench_DataContract.Utilities.Config Config = new Wrench_DataContract.Utilities.Config();
            CProjects cProj = new CProjects(ref moBaton);

            // moDataSet is reused as a fresh parameter set for each statement. moMailDs holds user
            // details for inserted users, and moExternalDS holds the address book input and output
            // tables.
            DataSet moDataSet = null, moMailDs = null, moExternalDS = null, moManageDs = null;
            DataRow[] oPublicGroups = null;
            DataRow oRow = null;
            // sqlList collects every statement in the order it is built. oList is the positional
            // argument list handed to each numbered SQL template.
            List<string> sParamList = null, oList = null, sqlList = null;
            int dlId = -1;
            string requestno = string.Empty;
            string newOwner = string.Empty;
            string userLoginName = string.Empty;
            string distListDesc = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(xpert.DiagnosisTrigger.SessionStart);

                // A null request is rejected with message 2 before any other work, because every
                // later step reads dlHeader.
                if (oDistributionList == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WELRILIX, 2, null), "", -1, -1, "", 1);
                    return returnCode;
                }

                // When validation fails, the method returns here without adding a message of its
                // own.
                if (ValidateUpdateDistributionList(oDistributionList) == xpert.ReturnCode.Failure)
                {
                    return returnCode;
                }
                // This reads DL_ID.Value, which throws InvalidOperationException when DL_ID has no
                // value; the catch below then reports that exception as message 1.
                dlId = oDistributionList.dlHeader.DL_ID.Value;

                /// Get the current dl desc
                moDataSet = new DataSet();
                // The parameter set here acts as a filter (DL_ID equal to the list id), so
                // GetFieldValue can read the description as it stands before this update.
                Comm.CSQLManager.MakeParm(ref moDataSet, "DL_ID", xpert.DBManager.DataTypes.INT, dlId.ToString(), xpert.DBManager.DBOperators.EqualTo);
                // distListDesc keeps the old description and is used only in the log text at the
                // end. For example, if "Sales" is renamed "Sales EU", the log reads "Distribution
                // List Sales has been updated".
                objDbManager.GetFieldValue<string>("DISTRIBUTION_LIST", "DL_DESC", ref distListDesc, moDataSet);
                /// setting the updated values for dl 
                moDataSet = new DataSet();
                // Only header fields that were supplied become SET parameters; a null DL_DESC or
                // DL_TYPE leaves that column unchanged.
                if (oDistributionList.dlHeader.DL_DESC != null)
                {
                    Comm.CSQLManager.MakeParm(ref moDataSet, "DL_DESC", xpert.DBManager.DataTypes.VARCHAR, oDistributionList.dlHeader.DL_DESC.ToString(), xpert.DBManager.DBOperators.EqualTo);
                }
                if (oDistributionList.dlHeader.DL_TYPE != null)
                {
                    Comm.CSQLManager.MakeParm(ref moDataSet, "DL_TYPE", xpert.DBManager.DataTypes.INT, oDistributionList.dlHeader.DL_TYPE.ToString(), xpert.DBManager.DBOperators.EqualTo);

                }

                sqlList = new List<String>();
                // When both header fields were null, MakeParm was never called and the fresh
                // DataSet has no tables, so no header statement is queued.
                if (moDataSet != null && moDataSet.Tables.Count > 0 && moDataSet.Tables[0].Rows.Count > 0)
                {
                    oList = new List<string>();
                    // Template 1043 is filled by position: first the SET clause built from the
                    // parameter rows with the client time zone, then the list id.
                    oList.Add(Comm.CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet));
                    oList.Add(dlId.ToString());
                    sqlList.Add(Comm.CSQLManager.GetSQL(xpert.Modules.WELRILIX, 1043, oList));
                }

                /// get the list of users to be added/modified/removed from the dl
                if (oDistributionList.dlUsers != null && oDistributionList.dlUsers.Count() > 0)
                {
                    /// get those users that are to be newly added to the dl
                    if (oDistributionList.dlUsers.Where(x => x.OPERATION_ID == (int)xpert.DB.Insert).Count() > 0)
                    {
                        // For example, inserts for users 7 and 12 give newOwner = "7,12", so a
                        // single lookup fetches details for all new users at once.
                        newOwner = string.Join(",", oDistributionList.dlUsers.Where(x => x.OPERATION_ID == (int)xpert.DB.Insert).Select(c => c.USER_ID.ToString()).ToArray()); /// comma separated userIds
                        oList = new List<string>();
                        oList.Add(newOwner);
                        moMailDs = objDbManager.GetData(Comm.CSQLManager.GetSQL(xpert.Modules.WELRILIX, 196, oList), false); /// get user info
                        // When none of the new users is found, the whole update stops with message
                        // 237 before any statement runs, including the header change queued above.
                        if (moMailDs == null || moMailDs.Tables.Count == 0 || moMailDs.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WELRILIX, 237, null), "", -1, -1, "", 1);
                            return returnCode;
                        }
                    }
                    // Each entry is handled by its OPERATION_ID. Entries with any other operation
                    // value add no statement.
                    for (int i = 0; i < oDistributionList.dlUsers.Count; i++)
                    {
                        if (oDistributionList.dlUsers[i].OPERATION_ID == (int)xpert.DB.Insert)
                        {
                            moDataSet = new DataSet();

                            // This looks up the login name for this user in the rows fetched
                            // above. A user missing from those rows gets no insert, and the loop
                            // carries on without a message.
                            oPublicGroups = moMailDs.Tables[0].Select("USER_ID = " + oDistributionList.dlUsers[i].USER_ID.ToString());
                            if (oPublicGroups.Length != 0)
                            {
                                userLoginName = oPublicGroups[0]["LOGIN_NAME"].ToString();


                                Comm.CSQLManager.MakeParm(ref moDataSet, "DIST_LIST_ID", xpert.DBManager.DataTypes.INT, dlId.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                Comm.CSQLManager.MakeParm(ref moDataSet, "LOGIN_NAME", xpert.DBManager.DataTypes.VARCHAR, userLoginName, xpert.DBManager.DBOperators.EqualTo);
                                // Unlike the lookup at the Select above, this line reads
                                // USER_ID.Value, so an inserted user must have an id.
                                Comm.CSQLManager.MakeParm(ref moDataSet, "USER_ID", xpert.DBManager.DataTypes.INT, oDistributionList.dlUsers[i].USER_ID.Value.ToString(), xpert.DBManager.DBOperators.EqualTo);

                                if (oDistributionList.dlUsers[i].USER_TYPE != null)
                                {
                                    Comm.CSQLManager.MakeParm(ref moDataSet, "USER_TYPE", xpert.DBManager.DataTypes.INT, oDistributionList.dlUsers[i].USER_TYPE.Value.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                }
                                else
                                {
                                    // A missing USER_TYPE is stored as 0, so every inserted user
                                    // row has a user type.
                                    Comm.CSQLManager.MakeParm(ref moDataSet, "USER_TYPE", xpert.DBManager.DataTypes.INT, 0.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                }
                                // SL_NO is optional on insert; without it, the column is left out
                                // of the parameter set.
                                if (oDistributionList.dlUsers[i].SL_NO != null)
                                {
                                    Comm.CSQLManager.MakeParm(ref moDataSet, "SL_NO", xpert.DBManager.DataTypes.INT, oDistributionList.dlUsers[i].SL_NO.Value.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                }
                                // The overload that takes a table name builds the statement from
                                // the parameter rows. It is used for each Insert operation in this
                                // method.
                                sqlList.Add(Comm.CSQLManager.GetSQL("DISTRIBUTION_LIST_USERS", moDataSet));
                            }

                        }
                        else if (oDistributionList.dlUsers[i].OPERATION_ID == (int)xpert.DB.Update)
                        {
                            moDataSet = new DataSet();

                            // An update can change only SL_NO. Without SL_NO the parameter set
                            // stays empty, and the check below adds no statement for this user.
                            if (oDistributionList.dlUsers[i].SL_NO != null)
                            {
                                Comm.CSQLManager.MakeParm(ref moDataSet, "SL_NO", xpert.DBManager.DataTypes.INT, oDistributionList.dlUsers[i].SL_NO.Value.ToString(), xpert.DBManager.DBOperators.EqualTo);
                            }
                            if (moDataSet != null && moDataSet.Tables.Count > 0 && moDataSet.Tables[0].Rows.Count > 0)
                            {
                                oList = new List<string>();
                                oList.Add(Comm.CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet));
                                oList.Add(dlId.ToString());
                                // Template 1072 takes the SET clause, the list id and the user id,
                                // in that order, so the change applies to this user's row in this
                                // list only.
                                oList.Add(oDistributionList.dlUsers[i].USER_ID.ToString());
                                sqlList.Add(Comm.CSQLManager.GetSQL(xpert.Modules.WELRILIX, 1072, oList));
                            }
                        }
                        else if (oDistributionList.dlUsers[i].OPERATION_ID == (int)xpert.DB.Delete)
                        {
                            // A delete needs only the list id and user id, filled into template
                            // 2024 by position.
                            oList = new List<string>();
                            oList.Add(dlId.ToString());
                            oList.Add(oDistributionList.dlUsers[i].USER_ID.ToString());
                            sqlList.Add(Comm.CSQLManager.GetSQL(xpert.Modules.WELRILIX, 2024, oList));
                        }
                    }
                }

                // Groups follow the same insert, update and delete pattern as users, keyed by
                // GROUP_CODE instead of USER_ID. Groups need no lookup before insert.
                if (oDistributionList.dlGroups != null && oDistributionList.dlGroups.Count > 0)
                {
                    for (int i = 0; i < oDistributionList.dlGroups.Count; i++)
                    {
                        if (oDistributionList.dlGroups[i].OPERATION_ID == (int)xpert.DB.Insert)
                        {
                            moDataSet = new DataSet();
                            Comm.CSQLManager.MakeParm(ref moDataSet, "DIST_LIST_ID", xpert.DBManager.DataTypes.INT, dlId.ToString(), xpert.DBManager.DBOperators.EqualTo);
                            Comm.CSQLManager.MakeParm(ref moDataSet, "GROUP_CODE", xpert.DBManager.DataTypes.INT, oDistributionList.dlGroups[i].GROUP_CODE.ToString(), xpert.DBManager.DBOperators.EqualTo);
                            if (oDistributionList.dlGroups[i].USER_TYPE != null)
                            {
                                Comm.CSQLManager.MakeParm(ref moDataSet, "USER_TYPE", xpert.DBManager.DataTypes.INT, oDistributionList.dlGroups[i].USER_TYPE.Value.ToString(), xpert.DBManager.DBOperators.EqualTo);
                            }
                            else
                            {
                                // As with users, a missing group USER_TYPE is stored as 0.
                                Comm.CSQLManager.MakeParm(ref moDataSet, "USER_TYPE", xpert.DBManager.DataTypes.INT, 0.ToString(), xpert.DBManager.DBOperators.EqualTo);
                            }
                            if (oDistributionList.dlGroups[i].SL_NO != null)
                            {
                                Comm.CSQLManager.MakeParm(ref moDataSet, "SL_NO", xpert.DBManager.DataTypes.INT, oDistributionList.dlGroups[i].SL_NO.Value.ToString(), xpert.DBManager.DBOperators.EqualTo);
                            }

                            sqlList.Add(Comm.CSQLManager.GetSQL("DISTRIBUTION_LIST_GROUP", moDataSet));
                        }
                        else if (oDistributionList.dlGroups[i].OPERATION_ID == (int)xpert.DB.Update)
                        {
                            moDataSet = new DataSet();
                            if (oDistributionList.dlGroups[i].SL_NO != null)
                            {
                                Comm.CSQLManager.MakeParm(ref moDataSet, "SL_NO", xpert.DBManager.DataTypes.INT, oDistributionList.dlGroups[i].SL_NO.Value.ToString(), xpert.DBManager.DBOperators.EqualTo);
                            }
                            // A group update with no SL_NO produces no statement, because the
                            // parameter set has no tables.
                            if (moDataSet != null && moDataSet.Tables.Count > 0 && moDataSet.Tables[0].Rows.Count > 0)
                            {
                                oList = new List<string>();
                                oList.Add(Comm.CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet));
                                oList.Add(dlId.ToString());
                                oList.Add(oDistributionList.dlGroups[i].GROUP_CODE.ToString());
                                sqlList.Add(Comm.CSQLManager.GetSQL(xpert.Modules.WELRILIX, 1073, oList));
                            }
                        }
                        else if (oDistributionList.dlGroups[i].OPERATION_ID == (int)xpert.DB.Delete)
                        {
                            oList = new List<string>();
                            oList.Add(dlId.ToString());
                            oList.Add(oDistributionList.dlGroups[i].GROUP_CODE.ToString());
                            // Template 2026 removes the group from this list by list id and group
                            // code.
                            sqlList.Add(Comm.CSQLManager.GetSQL(xpert.Modules.WELRILIX, 2026, oList));
                        }
                    }
                }
                /// to update external users list

                if (oDistributionList.dlExternalUsers != null && oDistributionList.dlExternalUsers.Count > 0)
                {
                    // OBJECT_TYPE selects how external entries are stored. For Domain lists, each
                    // entry already carries an EXTERNAL_USER_ID that is linked directly. Address
                    // lists go through the address book below. For any other value, no external
                    // entry is processed.
                    if (oDistributionList.dlHeader.OBJECT_TYPE == (int)xpert.DB.Domain)
                    {
                        for (int i = 0; i < oDistributionList.dlExternalUsers.Count; i++)
                        {
                            if (oDistributionList.dlExternalUsers[i].OPERATION_ID == (int)xpert.DB.Insert)
                            {
                                moDataSet = new DataSet();
                                Comm.CSQLManager.MakeParm(ref moDataSet, "DL_ID", xpert.DBManager.DataTypes.INT, dlId.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                // On Domain lists, the supplied EXTERNAL_USER_ID is written as is,
                                // with no lookup.
                                Comm.CSQLManager.MakeParm(ref moDataSet, "EXTERNAL_USER_ID", xpert.DBManager.DataTypes.INT, oDistributionList.dlExternalUsers[i].EXTERNAL_USER_ID.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                if (oDistributionList.dlExternalUsers[i].USER_TYPE != null)
                                {
                                    Comm.CSQLManager.MakeParm(ref moDataSet, "USER_TYPE", xpert.DBManager.DataTypes.INT, oDistributionList.dlExternalUsers[i].USER_TYPE.Value.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                }
                                else
                                {
                                    // A missing external USER_TYPE defaults to 0, as for users and
                                    // groups.
                                    Comm.CSQLManager.MakeParm(ref moDataSet, "USER_TYPE", xpert.DBManager.DataTypes.INT, 0.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                }
                                if (oDistributionList.dlExternalUsers[i].SL_NO != null)
                                {
                                    Comm.CSQLManager.MakeParm(ref moDataSet, "SL_NO", xpert.DBManager.DataTypes.INT, oDistributionList.dlExternalUsers[i].SL_NO.Value.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                }
                                sqlList.Add(Comm.CSQLManager.GetSQL("DISTRIBUTION_LIST_USERS_EXTERNAL", moDataSet));
                            }
                            else if (oDistributionList.dlExternalUsers[i].OPERATION_ID == (int)xpert.DB.Update)
                            {
                                moDataSet = new DataSet();
                                // An external update can change only SL_NO; without it, nothing is
                                // queued for this entry.
                                if (oDistributionList.dlExternalUsers[i].SL_NO != null)
                                {
                                    Comm.CSQLManager.MakeParm(ref moDataSet, "SL_NO", xpert.DBManager.DataTypes.INT, oDistributionList.dlExternalUsers[i].SL_NO.Value.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                }
                                if (moDataSet != null && moDataSet.Tables.Count > 0 && moDataSet.Tables[0].Rows.Count > 0)
                                {
                                    oList = new List<string>();
                                    oList.Add(Comm.CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet));
                                    oList.Add(dlId.ToString());
                                    oList.Add(oDistributionList.dlExternalUsers[i].EXTERNAL_USER_ID.ToString());
                                    // Template 1074 takes the SET clause, the list id and the
                                    // external user id, in that order.
                                    sqlList.Add(Comm.CSQLManager.GetSQL(xpert.Modules.WELRILIX, 1074, oList));
                                }
                            }
                            else if (oDistributionList.dlExternalUsers[i].OPERATION_ID == (int)xpert.DB.Delete)
                            {
                                oList = new List<string>();
                                oList.Add(dlId.ToString());
                                oList.Add(oDistributionList.dlExternalUsers[i].EXTERNAL_USER_ID.ToString());
                                // Template 2067 unlinks the external entry from this list by list
                                // id and external user id.
                                sqlList.Add(Comm.CSQLManager.GetSQL(xpert.Modules.WELRILIX, 2067, oList));
                            }
                        }
                    }
                    else if (oDistributionList.dlHeader.OBJECT_TYPE == (int)xpert.DB.Address)
                    {
                        if (oDistributionList.dlExternalUsers != null && oDistributionList.dlExternalUsers.Count > 0)
                        {
                            // For Address lists, the changes go into a DataSet shaped by
                            // GetSchemaManageAddressBook, which ManageAddressBook consumes and
                            // fills in below.
                            moExternalDS = objutility.GetSchemaManageAddressBook();
                            // INPUT_MAIN gets one row naming this list as the object (OBJECT_ID =
                            // dlId) with Address as the sub-type.
                            oRow = moExternalDS.Tables["INPUT_MAIN"].NewRow();
                            oRow["PROCESS_ID"] = 1;
                            oRow["OBJECT_TYPE"] = 66.ToString();
                            oRow["OBJECT_ID"] = dlId;
                            oRow["OBJECT_SUB_TYPE"] = ((int)xpert.DB.Address).ToString();
                            moExternalDS.Tables["INPUT_MAIN"].Rows.Add(oRow);

                            // check if external target DS has SL_NO column exists and add sl_no column if not exists
                            if (!moExternalDS.Tables["INPUT_ADD_EMAIL_ADDRESS"].Columns.Contains("SL_NO"))
                            {
                                // SL_NO must exist as a column so that each new address's order
                                // survives the address book call and can be read back when the
                                // link rows are built.
                                moExternalDS.Tables["INPUT_ADD_EMAIL_ADDRESS"].Columns.Add("SL_NO", typeof(int));
                            }

                            // Inserts become address book rows and wait for their ids. Deletes
                            // both queue an unlink statement and request removal from the address
                            // book. Updates queue SQL directly.
                            for (int i = 0; i < oDistributionList.dlExternalUsers.Count; i++)
                            {
                                if (oDistributionList.dlExternalUsers[i].OPERATION_ID == (int)xpert.DB.Insert)
                                {
                                    oRow = moExternalDS.Tables["INPUT_ADD_EMAIL_ADDRESS"].NewRow();
                                    // Only non-empty fields are copied, so an empty or null value
                                    // leaves that column DBNull in the input row.
                                    if (oDistributionList.dlExternalUsers[i].USER_NAME != null && oDistributionList.dlExternalUsers[i].USER_NAME.ToString().Length > 0)
                                    { oRow["EMAIL_NAME"] = oDistributionList.dlExternalUsers[i].USER_NAME.ToString(); }
                                    if (oDistributionList.dlExternalUsers[i].EMAIL_ID != null && oDistributionList.dlExternalUsers[i].EMAIL_ID.ToString().Length > 0)
                                    { oRow["EMAIL_ADDRESS"] = oDistributionList.dlExternalUsers[i].EMAIL_ID.ToString(); }
                                    if (oDistributionList.dlExternalUsers[i].DESIGNATION != null && oDistributionList.dlExternalUsers[i].DESIGNATION.ToString().Length > 0)
                                    { oRow["DESIGNATION"] = oDistributionList.dlExternalUsers[i].DESIGNATION.ToString(); }
                                    if (oDistributionList.dlExternalUsers[i].COMPANY_NAME != null && oDistributionList.dlExternalUsers[i].COMPANY_NAME.ToString().Length > 0)
                                    { oRow["COMPANY"] = oDistributionList.dlExternalUsers[i].COMPANY_NAME.ToString(); }
                                    if (oDistributionList.dlExternalUsers[i].PHONE != null && oDistributionList.dlExternalUsers[i].PHONE.ToString().Length > 0)
                                    { oRow["PHONE"] = oDistributionList.dlExternalUsers[i].PHONE.ToString(); }
                                    if (oDistributionList.dlExternalUsers[i].SL_NO != null)
                                    { oRow["SL_NO"] = oDistributionList.dlExternalUsers[i].SL_NO; }
                                    // PROCESS_ID is the entry's index in dlExternalUsers. For
                                    // example, the third entry gets 2, which ties each input row
                                    // to its request item.
                                    oRow["PROCESS_ID"] = i;
                                    moExternalDS.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(oRow);
                                }
                                else if (oDistributionList.dlExternalUsers[i].OPERATION_ID == (int)xpert.DB.Delete)
                                {
                                    oList = new List<string>();
                                    oList.Add(dlId.ToString());
                                    oList.Add(oDistributionList.dlExternalUsers[i].EXTERNAL_USER_ID.ToString());
                                    // The unlink statement is only queued here, but the address
                                    // removal below takes effect when ManageAddressBook runs,
                                    // which happens before ExecuteSQL.
                                    sqlList.Add(Comm.CSQLManager.GetSQL(xpert.Modules.WELRILIX, 2067, oList));
                                    oRow = moExternalDS.Tables["INPUT_REMOVE_EMAIL_ADDRESS"].NewRow();
                                    oRow["EMAIL_ADDRESS_ID"] = oDistributionList.dlExternalUsers[i].EXTERNAL_USER_ID.ToString();
                                    oRow["PROCESS_ID"] = i;
                                    moExternalDS.Tables["INPUT_REMOVE_EMAIL_ADDRESS"].Rows.Add(oRow);
                                }
                                else if (oDistributionList.dlExternalUsers[i].OPERATION_ID == (int)xpert.DB.Update)
                                {
                                    // Updates on Address lists use the same SL_NO-only SET as on
                                    // Domain lists and do not pass through the address book.
                                    moDataSet = new DataSet();
                                    if (oDistributionList.dlExternalUsers[i].SL_NO != null)
                                    {
                                        Comm.CSQLManager.MakeParm(ref moDataSet, "SL_NO", xpert.DBManager.DataTypes.INT, oDistributionList.dlExternalUsers[i].SL_NO.Value.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                    }
                                    if (moDataSet != null && moDataSet.Tables.Count > 0 && moDataSet.Tables[0].Rows.Count > 0)
                                    {
                                        oList = new List<string>();
                                        oList.Add(Comm.CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet));
                                        oList.Add(dlId.ToString());
                                        oList.Add(oDistributionList.dlExternalUsers[i].EXTERNAL_USER_ID.ToString());
                                        sqlList.Add(Comm.CSQLManager.GetSQL(xpert.Modules.WELRILIX, 1074, oList));
                                    }
                                }
                            }
                        }
                        // Newly added external addresses are linked to the list only after
                        // ManageAddressBook succeeds, because each link row takes the
                        // EMAIL_ADDRESS_ID that the call writes back into INPUT_ADD_EMAIL_ADDRESS.
                        // If the call fails, the update stops before any statement runs.
                        if (objutility.ManageAddressBook(ref moExternalDS) != xpert.ReturnCode.Success)
                        {
                            // Returning here drops everything queued so far, including the header,
                            // user and group statements, so none of them runs.
                            return returnCode;
                        }
                        else
                        {
                            // Each row left in INPUT_ADD_EMAIL_ADDRESS after the call becomes one
                            // link row. These statements are appended after all others in sqlList.
                            if (moExternalDS.Tables["INPUT_ADD_EMAIL_ADDRESS"] != null && moExternalDS.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count > 0)
                            {
                                for (int i = 0; i < moExternalDS.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count; i++)
                                {
                                    moManageDs = new DataSet();
                                    Comm.CSQLManager.MakeParm(ref moManageDs, "DL_ID", xpert.DBManager.DataTypes.INT, dlId.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                    Comm.CSQLManager.MakeParm(ref moManageDs, "EXTERNAL_USER_ID", xpert.DBManager.DataTypes.INT, moExternalDS.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[i]["EMAIL_ADDRESS_ID"].ToString(), xpert.DBManager.DBOperators.EqualTo);
                                    /// Currenty we are not supporting email id as CC or BCC or FROM. We need to set default user type as TO
                                    Comm.CSQLManager.MakeParm(ref moManageDs, "USER_TYPE", xpert.DBManager.DataTypes.INT, 0.ToString(), xpert.DBManager.DBOperators.EqualTo);
                                    // SL_NO is DBNull when the request gave none for that address,
                                    // and then the column is left out of the link row.
                                    if (moExternalDS.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[i]["SL_NO"] != DBNull.Value)
                                    {
                                        Comm.CSQLManager.MakeParm(ref moManageDs, "SL_NO", xpert.DBManager.DataTypes.INT, moExternalDS.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[i]["SL_NO"].ToString(), xpert.DBManager.DBOperators.EqualTo);
                                    }
                                    sqlList.Add(Comm.CSQLManager.GetSQL("DISTRIBUTION_LIST_USERS_EXTERNAL", moManageDs));
                                }
                            }
                        }
                    }
                }
                // When no statement was collected, ExecuteSQL is not called, returnCode stays
                // Failure and no log entry is written.
                if (sqlList.Count > 0)
                {
                    // All queued statements go to ExecuteSQL in a single call, in build order:
                    // header, users, groups, then external entries.
                    returnCode = objDbManager.ExecuteSQL(sqlList);
                }
                if (returnCode == xpert.ReturnCode.Success)
                {
                    // The log entry records a Modify on the DistributionList object with this list
                    // id, and its text carries the description read before the update.
                    LogOperation(Wrench_Shared.CEnumerator.Masters.Operations.Modify, (int)Wrench_Shared.CEnumerator.DB.DistributionList, dlId, "Distribution List " + distListDesc + " has been updated");
                    returnCode = xpert.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of message 1. returnCode is not
                // changed here.
                sParamList = new List<string>();
                sParamList.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.WELRILIX, 1, sParamList), "", -1, -1, "", 1);
            }
            finally
            {
                // SessionEnd runs on every path, matching the SessionStart call at the top of the
                // try block.
                oDiag.WrenchDiagnosis(xpert.DiagnosisTrigger.SessionEnd);
                oDiag = null;
                objDbManager = null;
                moDataSet = null;
                sParamList = null;
                sqlList = null;
                objutility = null;
                moManageDs = null;
                moMailDs = null;
                moDataSet = null;
                moExternalDS = null;
                oPublicGroups = null;
            }
            return returnCode;
        }
    }
}
