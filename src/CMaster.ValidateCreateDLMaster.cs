/*
 * Validates a distribution list master before it is created, collecting every problem as a message
 * on the shared moBaton rather than stopping at the first one. Generic input validation, the
 * CREATE security check and a missing header end the method at once with Failed. After that, each
 * field and child collection is checked in turn, and any failure clears blIsValid. The header
 * needs a code and a description, and the code must not already be in the distribution list table;
 * new users and groups (OPERATION_ID 0) must not repeat within the request or be returned by the
 * already-created lookup queries, and new genealogy keys and transaction types must exist in their
 * tables. Diagnosis START and FINISH calls bracket every path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    public partial class CMaster
    {
        /*start of DL_Masters */
        #region ValidateCreateDL_Masters
        private CEnumerator.ReturnCode ValidateCreateDLMaster(DL_Masters oDistributionListMasters)
        {
            // Starts as Failed and becomes Successful only at the end when every check has passed,
            // so early returns and exceptions all report Failed.
            CEnumerator.ReturnCode ioRsc = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSec = new CSecurity(ref moBaton);
            DataSet oDSOut = new DataSet();
            DataSet oDSIn = new DataSet();
            DataSet oDSIn2 = new DataSet();
            DataSet oDSIn3 = null;
            DataSet oDSIn4 = null;
            List<string> oParamList = null;
            List<string> SQLParams = null;
            List<CMessage> oMessage = new List<CMessage>();
            bool blIsValid = true;
            // Holds the comma-joined values handed to the lookup queries; the same variable is
            // reused first for user ids and then for group codes.
            string usersIds = string.Empty;
            try
            {
                // Paired with the FINISH call in the finally block, which also runs on the early
                // returns below because they sit inside this try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // Generic validation of the whole object runs first; if it fails, no field-level
                // checks run.
                if (!oTools.ValidateInputData<DL_Masters>(oDistributionListMasters, ref oMessage))
                {
                    if (oMessage != null && oMessage.Count > 0)
                    {
                        // Only a non-empty message list is copied onto the baton.
                        moBaton.Messages.AddRange(oMessage);
                    }
                    return ioRsc;
                }

                // validate security of distirbution list master menu item  
                CSecurity oSecurities = new CSecurity(ref moBaton);
                // Creating a list needs CREATE rights on the distribution list master item; a
                // denied check returns Failed and adds no message here.
                if (oSecurities.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.DISTRIBUTION_LIST_MASTER, 86, CEnumerator.Masters.Security.CREATE, moBaton.msLoginName, false) !=
                  CEnumerator.SecurityAccess.ALLOW)
                {
                    return ioRsc;
                }

                // validation to check if input data exists
                if (oDistributionListMasters == null || oDistributionListMasters.DistributionListHeader == null)
                {
                    // Without a header none of the field checks can run, so this is the only case
                    // inside the validation block that returns early instead of accumulating
                    // messages.
                    blIsValid = false;
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE_MODULE,
                        (int)CDMMessageEnum.GENERIC_DOES_NOT_EXIST), "", -1, -1, "", (int)CEnumerator.Masters.Security.CREATE);
                    return ioRsc;
                }
                else
                {
                    // DL code
                    if (oDistributionListMasters.DistributionListHeader.DIST_LIST_CODE == null || oDistributionListMasters.DistributionListHeader.DIST_LIST_CODE.ToString().Length == 0)
                    {
                        // A missing code is reported but checking continues, so one call can leave
                        // several messages for the caller.
                        blIsValid = false;
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE_MODULE,
                            (int)CDMMessageEnum.FIELD_IS_MANDATORY_ERROR, null), "", -1, -1, "", (int)CEnumerator.Masters.Security.CREATE);
                    }

                    // DL desc
                    if (oDistributionListMasters.DistributionListHeader.DIST_LIST_DESC == null || oDistributionListMasters.DistributionListHeader.DIST_LIST_DESC.ToString().Length == 0)
                    {
                        blIsValid = false;
                        // The description is checked independently of the code and reported with
                        // its own message.
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE_MODULE,
                            (int)CDMMessageEnum.DIST_LIST_DESC_IS_MANDATORY, null), "", -1, -1, "", (int)CEnumerator.Masters.Security.CREATE);
                    }

                    // validation to check for duplicate DL code
                    oDSIn = new DataSet();
                    // The code is bound as a CHAR parameter, and GetRowCount counts DIST_LIST_CODE
                    // rows matching it; any count above zero means the code is already taken.
                    CSQLManager.MakeParm(ref oDSIn, "DIST_LIST_CODE", CEnumerator.DBManager.DataTypes.CHAR, oDistributionListMasters.DistributionListHeader.DIST_LIST_CODE.ToString());
                    if (oDB.GetRowCount(SQLConstants.tableName.DISTRIBUTION_LIST_MSTR, "DIST_LIST_CODE", oDSIn) > 0)
                    {
                        blIsValid = false;
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE_MODULE,
                            (int)CDMMessageEnum.DIST_LIST_IS_ALREADY_EXIST, null), "", -1, -1, "", (int)CEnumerator.Masters.Security.CREATE);
                    }

                    // check for duplicate user
                    if (oDistributionListMasters.DistributionListUsers != null)
                    {
                        // Only entries with OPERATION_ID 0 are treated as new and checked; other
                        // entries are not examined here.
                        if (oDistributionListMasters.DistributionListUsers.Where(x => x.OPERATION_ID == 0).Count() > 0)
                        {
                            // get user ids in string, to pass in SQL IN clause
                            usersIds = string.Join(",", oDistributionListMasters.DistributionListUsers.Where(x => x.OPERATION_ID == 0).Select(x => int.Parse(x.USER_ID.ToString()).ToString()).Distinct().ToList());
                            // usersIds, built just above, parses each new USER_ID to int and back
                            // and drops repeats while keeping first-seen order, so users 12, 7, 12
                            // give "12,7". A USER_ID that does not parse throws and ends in the
                            // catch block.
                            if (usersIds.Length > 0)
                            {
                                // The whole joined list is the single parameter GetSQL receives
                                // for this query.
                                SQLParams = new List<string>()
                                {
                                    usersIds
                                };

                                // finding all user ids to whom any distribution list has been already created
                                oDSIn = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MAINTENANCE_MODULE,
                                                            (int)CDMMessageEnum.SQL_ALREADY_CREATED_DL_USERS_BY_ID,
                                                            SQLParams), false);

                                // Any returned row means at least one new user is matched by the
                                // lookup, and a single message lists all of them.
                                if (oDSIn != null && oDSIn.Tables.Count > 0 && oDSIn.Tables[0].Rows.Count > 0)
                                {
                                    // display all duplicate user ids if any
                                    blIsValid = false;
                                    oParamList = new List<string>();
                                    // Each row's "item" column is read as an int, so rows holding
                                    // 3 and 9 yield the parameter "(3,9)".
                                    oParamList.Add("(" + string.Join(",", oDSIn.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");

                                    moBaton.Messages.Add(
                                        CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE_MODULE, (int)CDMMessageEnum.SQL_ALREADY_CREATED_DL_USER, oParamList), "", -1, -1, "", (int)CEnumerator.Masters.Security.CREATE);
                                }
                            }
                        }

                        // Grouping new entries by USER_ID and OPERATION_ID, which is 0 for all of
                        // them here, finds ids entered more than once in this request; users 5, 8,
                        // 5 form a group for 5 with count 2. This check does not depend on the
                        // database lookup, so one id can raise both messages.
                        if (oDistributionListMasters.DistributionListUsers.Where(x => x.OPERATION_ID == 0).Select(i => new { i.USER_ID, i.OPERATION_ID }).GroupBy(g => g).Where(g => g.Count() > 1).Select(g => g.Key).Count() > 0)
                        {
                            blIsValid = false;
                            oParamList = new List<string>();
                            // The same grouping is repeated to list the repeated ids, giving "User
                            // (5)" for the example above.
                            oParamList.Add("User (" + string.Join(",", oDistributionListMasters.DistributionListUsers.Where(x => x.OPERATION_ID == 0).Select(i => new { i.USER_ID, i.OPERATION_ID }).GroupBy(g => g).Where(g => g.Count() > 1).Select(g => g.Key).Select(a => a.USER_ID.ToString()).ToArray()) + ")");

                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE_MODULE, (int)CDMMessageEnum.DISTRIBUTION_LIST_DUPLICATE_RECORDS, oParamList), "", -1, -1, "", (int)CEnumerator.Masters.Security.CREATE);
                        }
                    }

                    // check for duplicate user group
                    if (oDistributionListMasters.DistributionListGroups != null)
                    {
                        // Same two-step check as for users, applied to GROUP_CODE: a database
                        // lookup for codes already used, then a search for codes repeated within
                        // the request.
                        if (oDistributionListMasters.DistributionListGroups.Where(x => x.OPERATION_ID == 0).Count() > 0)
                        {
                            // get user group code in string, to pass in SQL IN clause
                            usersIds = string.Join(",", oDistributionListMasters.DistributionListGroups.Where(x => x.OPERATION_ID == 0).Select(x => int.Parse(x.GROUP_CODE.ToString()).ToString()).Distinct().ToList());
                            // Group codes are parsed to int the same way, and the joined result
                            // replaces the user id list previously held in usersIds.
                            if (usersIds.Length > 0)
                            {
                                SQLParams = new List<string>()
                                {
                                    usersIds
                                };

                                // finding all user user group code to whom any distribution list has been already created
                                oDSIn = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MAINTENANCE_MODULE,
                                                            (int)CDMMessageEnum.SQL_ALREADY_CREATED_DL_USER_GROUP_BY_CODE,
                                                            SQLParams), false);

                                if (oDSIn != null && oDSIn.Tables.Count > 0 && oDSIn.Tables[0].Rows.Count > 0)
                                {
                                    // display all duplicate user group code if any
                                    blIsValid = false;
                                    oParamList = new List<string>();
                                    // Read from the "item" column as for users, e.g. codes 2 and 6
                                    // give "(2,6)".
                                    oParamList.Add("(" + string.Join(",", oDSIn.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");

                                    moBaton.Messages.Add(
                                        CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE_MODULE, (int)CDMMessageEnum.SQL_ALREADY_CREATED_DL_USER_GROUP, oParamList), "", -1, -1, "", (int)CEnumerator.Masters.Security.CREATE);
                                }
                            }
                        }

                        if (oDistributionListMasters.DistributionListGroups.Where(x => x.OPERATION_ID == 0).Select(i => new { i.GROUP_CODE, i.OPERATION_ID }).GroupBy(g => g).Where(g => g.Count() > 1).Select(g => g.Key).Count() > 0)
                        {
                            blIsValid = false;
                            oParamList = new List<string>();
                            // The "User Group" prefix lets the shared
                            // DISTRIBUTION_LIST_DUPLICATE_RECORDS message show which collection
                            // repeated, e.g. "User Group (4)".
                            oParamList.Add("User Group (" + string.Join(",", oDistributionListMasters.DistributionListGroups.Where(x => x.OPERATION_ID == 0).Select(i => new { i.GROUP_CODE, i.OPERATION_ID }).GroupBy(g => g).Where(g => g.Count() > 1).Select(g => g.Key).Select(a => a.GROUP_CODE.ToString()).ToArray()) + ")");

                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE_MODULE, (int)CDMMessageEnum.DISTRIBUTION_LIST_DUPLICATE_RECORDS, oParamList), "", -1, -1, "", (int)CEnumerator.Masters.Security.CREATE);
                        }
                    }

                    // check that every new genealogy key exists
                    if (oDistributionListMasters.DistributionListGenealogys != null)
                    {
                        // The Count guard only skips the loop when there are no new entries; the
                        // loop still filters each entry by OPERATION_ID itself.
                        if (oDistributionListMasters.DistributionListGenealogys.Where(x => x.OPERATION_ID == 0).Count() > 0)
                        {
                            for (int idx = 0; idx < oDistributionListMasters.DistributionListGenealogys.Count; idx++)
                            {
                                if (oDistributionListMasters.DistributionListGenealogys[idx].OPERATION_ID == 0)
                                {
                                    // validation to check if genealogy exists in genealogy table
                                    oDSIn = new DataSet();
                                    // Each new GENO_KEY gets a fresh parameter set and its own
                                    // row-count query against the genealogy table.
                                    CSQLManager.MakeParm(ref oDSIn, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oDistributionListMasters.DistributionListGenealogys[idx].GENO_KEY.ToString());
                                    // A count below 1 means no genealogy row has this key.
                                    if (oDB.GetRowCount(SQLConstants.tableName.GENEALOGY, "GENO_KEY", oDSIn) < 1)
                                    {
                                        // The message carries no key, so two missing keys add two
                                        // identical messages.
                                        blIsValid = false;
                                        moBaton.Messages.Add(
                                            CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE_MODULE,
                                            (int)CDMMessageEnum.GENEALOGY_DOES_NOT_EXIST, null), "", -1, -1, "", (int)CEnumerator.Masters.Security.CREATE);
                                    }
                                }
                            }
                        }
                    }

                    // check that every new trans type exists
                    if (oDistributionListMasters.DistributionListTransOrSubmittalTypes != null)
                    {
                        if (oDistributionListMasters.DistributionListTransOrSubmittalTypes.Where(x => x.OPERATION_ID == 0).Count() > 0)
                        {
                            for (int idx = 0; idx < oDistributionListMasters.DistributionListTransOrSubmittalTypes.Count; idx++)
                            {
                                if (oDistributionListMasters.DistributionListTransOrSubmittalTypes[idx].OPERATION_ID == 0)
                                {
                                    // validation to check if trans type exists in type_mstr table (the types CreateTypeMaster makes)
                                    oDSIn = new DataSet();
                                    // The transaction type's TRANS_TYPE_ID is matched against the
                                    // TYPE_ID column of the type master table.
                                    CSQLManager.MakeParm(ref oDSIn, "TYPE_ID", CEnumerator.DBManager.DataTypes.NUMBER, oDistributionListMasters.DistributionListTransOrSubmittalTypes[idx].TRANS_TYPE_ID.ToString());
                                    if (oDB.GetRowCount(Wrench_SQLBank.CSQLManager.TABLE.TYPE_MSTR, "TYPE_ID", oDSIn) < 1)
                                    {
                                        // Each missing type adds its own message, again without
                                        // naming the id.
                                        blIsValid = false;
                                        moBaton.Messages.Add(
                                            CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE_MODULE,
                                            (int)CDMMessageEnum.GENEALOGY_TRANSACTION_TYPE_ERROR, null), "", -1, -1, "", (int)CEnumerator.Masters.Security.CREATE);
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached after all accumulating checks; only if none of them cleared the flag
                // does the result change.
                if (blIsValid)
                {
                    ioRsc = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception e)
            {
                // Any exception from parsing, queries or message building is reported as
                // GENERIC_SQL_ERROR with the exception text as its only parameter, and the result
                // stays Failed.
                oParamList = new List<string>();
                oParamList.Add(e.Message);

                moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.MAINTENANCE_MODULE,
                            (int)CDMMessageEnum.GENERIC_SQL_ERROR, oParamList), "", -1, -1, "", (int)CEnumerator.Masters.Security.CREATE);
            }

            finally
            {
                // Runs on every path, including the early returns and the catch, so START and
                // FINISH calls always come in pairs.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISH);

                // release objects 
                oDiag = null;
                oDB = null;
                oTools = null;
                oParamList = null;
                oDSIn = null;
                oDSIn2 = null;
                oDSIn3 = null;
                oDSIn4 = null;
            }

            // Returns Successful or Failed; the reasons for Failed are in moBaton.Messages, except
            // after a denied security check, which adds none here.
            return ioRsc;
        }
        #endregion ValidateCreateDL_Masters
        /*end of DL_Masters */
    }
}
