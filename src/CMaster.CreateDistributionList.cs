/*
 * Creates a distribution list from a header plus optional internal users, groups and external
 * contacts, turning each part into a SQL statement that is executed only at the end. Each
 * statement's values go into a fresh DataSet through CSQLManager.MakeParm, CSQLManager.GetSQL
 * builds the statement from it, and the list id from GetNextId appears in every statement.
 * Internal users are first looked up to fetch their login names. For object type 20, external
 * contacts are first sent through CUtility.ManageAddressBook, and the contact ids it leaves in the
 * dataset are then linked to the list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Radar;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using DataContract = Wrench_DataContract;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region General

        /// <summary>
        /// Creates one distribution list and its members. Every insert, link and update is
        /// collected into mysqllist and run together by a single ExecuteSQL call near the end.
        /// Returns Failure on null input, failed validation, an internal user not found, a failed
        /// address book update, a failed batch or an exception, and adds the reason to moBaton.Messages wherever this method
        /// reports one.
        /// </summary>
        public CEnumerator.ReturnCode CreateDistributionList(DataContract.Master.DistributonList oDistributionList)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Failure and changes only from ExecuteSQL's result, so any path that
            // returns early or throws before the batch runs reports Failure.
            CEnumerator.ReturnCode result = CEnumerator.ReturnCode.Failure;
            CDBManager oCDBManager = new CDBManager(ref moBaton);
            CUtility oCUtility = new CUtility(ref moBaton);
            DataSet oDataSetData = new DataSet(); ;
            DataSet oUserDetails = new DataSet();
            DataSet oDataSetGroup = new DataSet();
            DataSet oDataSet = new DataSet();
            DataRow[] oDataRows = null;
            DataRow oDataRow = null;
            List<string> olstMessage = null;
            // Statements are kept in the order they are built: the header first, then internal
            // users, groups, external links, removals and updates. Nothing reaches the database
            // until the whole list runs.
            List<string> mysqllist = null;
            List<string> lstUserId = null;
            // Holds the new list id from GetNextId, even though its name suggests otherwise. It is
            // used as DL_ID, DIST_LIST_ID and OBJECT_ID throughout, and on success it is written
            // back to the header.
            int languageId = -1;
            // Reused for two purposes: first the comma-joined id list for the login lookup, then
            // each matched user's login name.
            string stradd = string.Empty;
            string strRemove = string.Empty;
            
            
            
            try
            {

                
                // Paired with the Off call in finally, which also runs on each early return inside
                // this try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.On);
                if (oDistributionList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DELEGATION_AND_REQUEST, 2).Message);
                    return CEnumerator.ReturnCode.Failure; ;
                }
                // No message is added here on a validation failure; any reason has to come from
                // ValidateCreateDistributionList itself.
                if (ValidateCreateDistributionList(oDistributionList) == CEnumerator.ReturnCode.Failure)
                {
                    return CEnumerator.ReturnCode.Failure; ;
                }

                // Taken once, before any statement is built, and shared by every header, member,
                // link and address book row below.
                languageId = GetNextId(CEnumerator.Masters.Identifiers.DIST_LIST_ID, 1);

                oDataSetData = new DataSet();
                // DL_CODE and DL_DESC are added only when they are not null, and DL_TYPE falls
                // back to 0. OBJECT_TYPE, OBJECT_ID and DL_CATEGORY are always added.
                CSQLManager.MakeParm(ref oDataSetData, "DL_ID", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(languageId), CEnumerator.DBManager.DBOperators.ND);
                if (oDistributionList.dlHeader.DL_CODE != null)
                {
                    CSQLManager.MakeParm(ref oDataSetData, "DL_CODE", CEnumerator.DBManager.DataTypes.igstring, Convert.ToString(oDistributionList.dlHeader.DL_CODE), CEnumerator.DBManager.DBOperators.ND);
                }
                if (oDistributionList.dlHeader.DL_DESC != null)
                {
                    CSQLManager.MakeParm(ref oDataSetData, "DL_DESC", CEnumerator.DBManager.DataTypes.igstring, Convert.ToString(oDistributionList.dlHeader.DL_DESC), CEnumerator.DBManager.DBOperators.ND);
                }
                CSQLManager.MakeParm(ref oDataSetData, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(oDistributionList.dlHeader.OBJECT_TYPE), CEnumerator.DBManager.DBOperators.ND);
                CSQLManager.MakeParm(ref oDataSetData, "OBJECT_ID", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(oDistributionList.dlHeader.OBJECT_ID), CEnumerator.DBManager.DBOperators.ND);
                if (oDistributionList.dlHeader.DL_TYPE != null)
                {
                    CSQLManager.MakeParm(ref oDataSetData, "DL_TYPE", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(oDistributionList.dlHeader.DL_TYPE), CEnumerator.DBManager.DBOperators.ND);
                }
                else
                {
                    CSQLManager.MakeParm(ref oDataSetData, "DL_TYPE", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(0), CEnumerator.DBManager.DBOperators.ND);
                }
                CSQLManager.MakeParm(ref oDataSetData, "DL_CATEGORY", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(oDistributionList.dlHeader.DL_CATEGORY), CEnumerator.DBManager.DBOperators.ND);
                mysqllist = new List<string>();
                // The header statement goes in first, which also means mysqllist is never empty
                // when the batch step is reached.
                mysqllist.Add(CSQLManager.GetSQL("DISTRIBUTION_LIST", oDataSetData));
                if (oDistributionList.dlUsers != null)
                {
                    // Only users with OPERATION_ID 0 are added; internal users with any other
                    // value are skipped entirely.
                    if (oDistributionList.dlUsers.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {
                        // For example, users 7 and 12 with OPERATION_ID 0 give stradd "7,12". That
                        // string is passed as the single parameter of query 196, so one GetData
                        // call returns the rows for all of them.
                        stradd = String.Join(",", oDistributionList.dlUsers.Where(x => x.OPERATION_ID == 0).Select(c => c.USER_ID.ToString()).ToArray());
                        lstUserId = new List<string>();
                        lstUserId.Add(stradd);
                        oUserDetails = oCDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.DELEGATION_AND_REQUEST, 196, lstUserId), false);
                        // An empty lookup fails the whole creation with message 237 before
                        // anything has been executed.
                        if ((oUserDetails == null) || (oUserDetails.Tables.Count == 0) || (oUserDetails.Tables[0].Rows.Count == 0) )
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DELEGATION_AND_REQUEST, 237).Message);
                            return CEnumerator.ReturnCode.Failure; ;
                        }
                        for (int i = 0; i < oDistributionList.dlUsers.Count; i++)
                        {
                            if (oDistributionList.dlUsers[i].OPERATION_ID == 0)
                            {
                                oDataSetData = new DataSet();
                                // Each user still needs its own matching row. If the lookup
                                // returned some users but not this one, the same message 237
                                // failure is returned. When several rows match, only the first
                                // row's LOGIN_NAME is used.
                                oDataRows = oUserDetails.Tables[0].Select("USER_ID = " + oDistributionList.dlUsers[i].USER_ID.ToString());
                                if (oDataRows.Length > 0)
                                {
                                    stradd = Convert.ToString(oDataRows[0]["LOGIN_NAME"]);
                                    CSQLManager.MakeParm(ref oDataSetData, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(languageId), CEnumerator.DBManager.DBOperators.ND);
                                    CSQLManager.MakeParm(ref oDataSetData, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.igstring, stradd, CEnumerator.DBManager.DBOperators.ND);
                                    CSQLManager.MakeParm(ref oDataSetData, "USER_ID", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(Convert.ToInt32(oDistributionList.dlUsers[i].USER_ID)), CEnumerator.DBManager.DBOperators.ND);
                                    // A null USER_TYPE becomes 0, while a null SL_NO is left out
                                    // of the statement. The same pattern is repeated for groups
                                    // and external contacts.
                                    if (oDistributionList.dlUsers[i].USER_TYPE != null)
                                    {
                                        CSQLManager.MakeParm(ref oDataSetData, "USER_TYPE", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(Convert.ToInt32(oDistributionList.dlUsers[i].USER_TYPE)), CEnumerator.DBManager.DBOperators.ND);
                                    }
                                    else
                                    {
                                        CSQLManager.MakeParm(ref oDataSetData, "USER_TYPE", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(0), CEnumerator.DBManager.DBOperators.ND);
                                    }
                                    if (oDistributionList.dlUsers[i].SL_NO != null)
                                    {
                                        CSQLManager.MakeParm(ref oDataSetData, "SL_NO", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(Convert.ToInt32(oDistributionList.dlUsers[i].SL_NO)), CEnumerator.DBManager.DBOperators.ND);
                                    }
                                    mysqllist.Add(CSQLManager.GetSQL("DISTRIBUTION_LIST_USERS", oDataSetData));
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DELEGATION_AND_REQUEST, 237).Message);
                                    return CEnumerator.ReturnCode.Failure; ;
                                }
                            }
                        }
                    }
                }
                if (oDistributionList.dlGroups != null)
                {
                    // Only groups with OPERATION_ID 0 are linked. Groups are not looked up, so
                    // GROUP_CODE is passed on exactly as supplied.
                    if (oDistributionList.dlGroups.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {
                        for (int i = 0; i < oDistributionList.dlGroups.Count; i++)
                        {
                            if (oDistributionList.dlGroups[i].OPERATION_ID == 0)
                            {
                                oDataSetData = new DataSet();
                                CSQLManager.MakeParm(ref oDataSetData, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(languageId), CEnumerator.DBManager.DBOperators.ND);
                                CSQLManager.MakeParm(ref oDataSetData, "GROUP_CODE", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(oDistributionList.dlGroups[i].GROUP_CODE), CEnumerator.DBManager.DBOperators.ND);
                                if (oDistributionList.dlGroups[i].USER_TYPE != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSetData, "USER_TYPE", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(Convert.ToInt32(oDistributionList.dlGroups[i].USER_TYPE)), CEnumerator.DBManager.DBOperators.ND);
                                }
                                else
                                {
                                    CSQLManager.MakeParm(ref oDataSetData, "USER_TYPE", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(0), CEnumerator.DBManager.DBOperators.ND);
                                }
                                if (oDistributionList.dlGroups[i].SL_NO != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSetData, "SL_NO", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(Convert.ToInt32(oDistributionList.dlGroups[i].SL_NO)), CEnumerator.DBManager.DBOperators.ND);
                                }
                                mysqllist.Add(CSQLManager.GetSQL("DISTRIBUTION_LIST_GROUP", oDataSetData));
                            }
                        }
                    }
                }
                // External contacts are handled according to the header's OBJECT_TYPE. Type 5
                // links the supplied EXTERNAL_USER_IDs directly, type 20 goes through the address
                // book, and any other type ignores them.
                if (oDistributionList.dlExternalUsers!=null && oDistributionList.dlExternalUsers.Count>0)
                {
                    if (oDistributionList.dlHeader.OBJECT_TYPE == 5)
                    {
                        // For type 5 every entry is linked, whatever its OPERATION_ID is.
                        for (int i = 0; i < oDistributionList.dlExternalUsers.Count; i++) 
                        {
                            oDataSetData = new DataSet();
                            CSQLManager.MakeParm(ref oDataSetData, "DL_ID", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(languageId), CEnumerator.DBManager.DBOperators.ND);
                            CSQLManager.MakeParm(ref oDataSetData, "EXTERNAL_USER_ID", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(oDistributionList.dlExternalUsers[i].EXTERNAL_USER_ID), CEnumerator.DBManager.DBOperators.ND);
                            if (oDistributionList.dlExternalUsers[i].USER_TYPE != null)
                            {
                                CSQLManager.MakeParm(ref oDataSetData, "USER_TYPE", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(Convert.ToInt32(oDistributionList.dlExternalUsers[i].USER_TYPE)), CEnumerator.DBManager.DBOperators.ND);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oDataSetData, "USER_TYPE", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(0), CEnumerator.DBManager.DBOperators.ND);
                            }
                            if (oDistributionList.dlExternalUsers[i].SL_NO != null)
                            {
                                CSQLManager.MakeParm(ref oDataSetData, "SL_NO", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(Convert.ToInt32(oDistributionList.dlExternalUsers[i].SL_NO)), CEnumerator.DBManager.DBOperators.ND);
                            }
                            mysqllist.Add(CSQLManager.GetSQL("DISTRIBUTION_LIST_USERS_EXTERNAL", oDataSetData));
                        }
                    }
                    else if (oDistributionList.dlHeader.OBJECT_TYPE == 20)
                    {                        
                        if (oDistributionList.dlExternalUsers != null && oDistributionList.dlExternalUsers.Count > 0)
                        {
                            
                            // The tables INPUT_MAIN, INPUT_ADD_EMAIL_ADDRESS and
                            // INPUT_REMOVE_EMAIL_ADDRESS come from GetSchemaManageAddressBook, are
                            // filled below, and are passed to ManageAddressBook. The single
                            // INPUT_MAIN row carries the new list id as OBJECT_ID.
                            oDataSet = oCUtility.GetSchemaManageAddressBook();
                            oDataRow = oDataSet.Tables["INPUT_MAIN"].NewRow();
                            oDataRow["PROCESS_ID"] = 1;
                            oDataRow["OBJECT_TYPE"] = Convert.ToString(66);
                            oDataRow["OBJECT_ID"] = languageId;
                            oDataRow["OBJECT_SUB_TYPE"] = Convert.ToString(20);
                            oDataSet.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                            // SL_NO is added to the table only if the schema lacks it. This lets
                            // each added contact carry its SL_NO into the link rows built after
                            // ManageAddressBook.
                            if (!oDataSet.Tables["INPUT_ADD_EMAIL_ADDRESS"].Columns.Contains("SL_NO"))
                            {
                                oDataSet.Tables["INPUT_ADD_EMAIL_ADDRESS"].Columns.Add("SL_NO", typeof(int));
                            }
                            for (int i = 0; i < oDistributionList.dlExternalUsers.Count; i++)
                             {
                                    // OPERATION_ID 0 adds a contact, 2 removes one, and 1 updates
                                    // SL_NO on an existing link; any other value is skipped.
                                    if (oDistributionList.dlExternalUsers[i].OPERATION_ID == 0) 
                                    {
                                        oDataRow = oDataSet.Tables["INPUT_ADD_EMAIL_ADDRESS"].NewRow();
                                        // Only fields that are non-null and non-empty are copied,
                                        // so missing fields stay unset in the row.
                                        if (oDistributionList.dlExternalUsers[i].USER_NAME != null && oDistributionList.dlExternalUsers[i].USER_NAME.ToString().Length > 0)
                                        {
                                            oDataRow["EMAIL_NAME"] = oDistributionList.dlExternalUsers[i].USER_NAME.ToString();
                                        }
                                        if (oDistributionList.dlExternalUsers[i].EMAIL_ID != null && oDistributionList.dlExternalUsers[i].EMAIL_ID.ToString().Length > 0)
                                        {
                                            oDataRow["EMAIL_ADDRESS"] = oDistributionList.dlExternalUsers[i].EMAIL_ID.ToString();
                                        }
                                        if (oDistributionList.dlExternalUsers[i].DESIGNATION != null && oDistributionList.dlExternalUsers[i].DESIGNATION.ToString().Length > 0)
                                        {
                                            oDataRow["DESIGNATION"] = oDistributionList.dlExternalUsers[i].DESIGNATION.ToString();
                                        }

                                        if (oDistributionList.dlExternalUsers[i].COMPANY_NAME != null && oDistributionList.dlExternalUsers[i].COMPANY_NAME.ToString().Length > 0)
                                        {
                                            oDataRow["COMPANY"] = oDistributionList.dlExternalUsers[i].COMPANY_NAME.ToString();
                                        }
                                        if (oDistributionList.dlExternalUsers[i].PHONE != null && oDistributionList.dlExternalUsers[i].PHONE.ToString().Length > 0)
                                        {
                                            oDataRow["PHONE"] = oDistributionList.dlExternalUsers[i].PHONE.ToString();
                                        }
                                        if (oDistributionList.dlExternalUsers[i].SL_NO != null)
                                        {
                                            oDataRow["SL_NO"] = oDistributionList.dlExternalUsers[i].SL_NO;
                                        }
                                        // PROCESS_ID is the contact's index in dlExternalUsers, so
                                        // the third entry gets 2; removal rows further down use
                                        // the same numbering.
                                        oDataRow["PROCESS_ID"] = (i);

                                        oDataSet.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(oDataRow);
                                    }
                                    else if(oDistributionList.dlExternalUsers[i].OPERATION_ID == 2)
									{
                                        lstUserId = new List<string>();
                                        lstUserId.Add(languageId.ToString());
                                        lstUserId.Add(oDistributionList.dlExternalUsers[i].EXTERNAL_USER_ID.ToString());
                                        // A removal adds two things: query 2067, with the list id
                                        // and EXTERNAL_USER_ID, goes into the batch, and a row for
                                        // the same id goes into INPUT_REMOVE_EMAIL_ADDRESS.
                                        mysqllist.Add(CSQLManager.GetSQL(CEnumerator.Modules.DELEGATION_AND_REQUEST, 2067, lstUserId));
                                        oDataRow = oDataSet.Tables["INPUT_REMOVE_EMAIL_ADDRESS"].NewRow();
                                        oDataRow["EMAIL_ADDRESS_ID"] = oDistributionList.dlExternalUsers[i].EXTERNAL_USER_ID.ToString();
                                        oDataRow["PROCESS_ID"] = (i);

                                        oDataSet.Tables["INPUT_REMOVE_EMAIL_ADDRESS"].Rows.Add(oDataRow);

                                    }
                                    else if (oDistributionList.dlExternalUsers[i].OPERATION_ID == 1)
                                    {
                                        oDataSetData = new DataSet();
                                        if (oDistributionList.dlExternalUsers[i].SL_NO != null)
                                        {
                                            CSQLManager.MakeParm(ref oDataSetData, "SL_NO", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(Convert.ToInt32(oDistributionList.dlExternalUsers[i].SL_NO)), CEnumerator.DBManager.DBOperators.ND);
                                        }
                                        // The parameter table exists only when SL_NO was added, so
                                        // an update entry with a null SL_NO contributes nothing.
                                        // Otherwise GetSetStatement turns the parameter into a set
                                        // clause using moBaton.clientTimeZone, and query 1074
                                        // receives that clause along with the list id and
                                        // EXTERNAL_USER_ID.
                                        if (oDataSetData != null && oDataSetData.Tables.Count > 0 && oDataSetData.Tables[0].Rows.Count > 0)
                                        {
                                            lstUserId = new List<string>();
                                            lstUserId.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetData));
                                            lstUserId.Add(languageId.ToString());
                                            lstUserId.Add(oDistributionList.dlExternalUsers[i].EXTERNAL_USER_ID.ToString());
                                           mysqllist.Add(CSQLManager.GetSQL(CEnumerator.Modules.DELEGATION_AND_REQUEST, 1074, lstUserId));
                                        }
                                    }
                             }

                        }
                        // ManageAddressBook is called here, before the batch runs. If it does not
                        // report Success, creation stops. Link rows are built only if added rows remain.
                        if (oCUtility.ManageAddressBook(ref oDataSet) != CEnumerator.ReturnCode.Success)
                        {
                            return CEnumerator.ReturnCode.Failure;
                        }
                        // EMAIL_ADDRESS_ID is never set on added rows in this method, so the id
                        // linked to the list is whatever the dataset holds when ManageAddressBook
                        // returns.
                        if (oDataSet.Tables["INPUT_ADD_EMAIL_ADDRESS"] != null && oDataSet.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count>0)
                        {
                            for (int i=0; i< oDataSet.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count; i++)
                            {
                                oDataSetData = new DataSet();
                                CSQLManager.MakeParm(ref oDataSetData, "DL_ID", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(languageId), CEnumerator.DBManager.DBOperators.ND);
                                CSQLManager.MakeParm(ref oDataSetData, "EXTERNAL_USER_ID", CEnumerator.DBManager.DataTypes.igint, oDataSet.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[i]["EMAIL_ADDRESS_ID"].ToString(), CEnumerator.DBManager.DBOperators.ND);
                                // USER_TYPE is fixed at 0 on this path; the USER_TYPE supplied for
                                // added contacts is not used here.
                                CSQLManager.MakeParm(ref oDataSetData, "USER_TYPE", CEnumerator.DBManager.DataTypes.igint, Convert.ToString(Convert.ToInt32(0)), CEnumerator.DBManager.DBOperators.ND);
                                // SL_NO is included only when it was set on the added row; DBNull
                                // leaves it out of the statement.
                                if(oDataSet.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[i]["SL_NO"] != DBNull.Value)
                                {
                                    CSQLManager.MakeParm(ref oDataSetData, "SL_NO", CEnumerator.DBManager.DataTypes.igint, oDataSet.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows[i]["SL_NO"].ToString(), CEnumerator.DBManager.DBOperators.ND);
                                }
                                mysqllist.Add(CSQLManager.GetSQL("DISTRIBUTION_LIST_USERS_EXTERNAL", oDataSetData));
                            }

                        }
                    }
                }

                    
                // The header statement added earlier keeps this list non-empty, so ExecuteSQL
                // always runs once execution gets this far.
                if (mysqllist.Count > 0)
                {
                    result = oCDBManager.ExecuteSQL(mysqllist);
                }
                // If the batch fails, result keeps ExecuteSQL's value, the header is left without
                // an id and nothing is logged.
                if (result == CEnumerator.ReturnCode.Success)
                {
                    
                    // The new id is written into the caller's header object, so the caller can
                    // read DL_ID after this method returns.
                    oDistributionList.dlHeader.DL_ID = languageId;
                    // DL_DESC is concatenated into the log text; a null description concatenates
                    // as an empty string.
                    LogOperation(CEnumerator.Masters.Operations.CREATE, 86, languageId, "Distribution List name "+ oDistributionList.dlHeader.DL_DESC +" has been created");
                    result = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception Ex)
            {
                // The exception text becomes the parameter of message 1. Result is not reset here:
                // it stays Failure for exceptions raised before or during the batch, but remains
                // Success if the exception comes after a successful batch, for example from
                // LogOperation.
                olstMessage = new List<string>();
                olstMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DELEGATION_AND_REQUEST, 1, olstMessage).Message);

            }
            finally
            {
                // Runs on every exit, including each early return, turning diagnosis off and
                // dropping the local references without affecting the returned value.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Off);
                oDiagnostics = null;
                oCDBManager = null;
                oDataSetData = null;
                olstMessage = null;
                mysqllist = null;
            }
            return result;

        }
        #endregion
    }
}
