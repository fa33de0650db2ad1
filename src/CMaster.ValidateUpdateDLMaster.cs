/*
 * Checks a distribution list update request before it is saved and reports every problem it finds
 * as an error message on the shared baton. The input first passes generic input validation, a
 * write-permission check and a null check on its header; failing any of these ends the method at
 * once. After that, the remaining checks all run and add their own messages. They cover the list
 * ID, user and group entries with OPERATION_ID 0 (checked in bulk with SQL lookups and for
 * duplicates), and genealogy and transmittal-type entries (checked one row at a time). The method
 * returns Successful only if none of these later checks failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_Utilities;

using Wrench_SQLBank;

namespace PelvaNix
{
    /// <summary>
    ///  Business Logic layer for Masters Functions  - Is Project 4.0
    /// </summary>
    public partial class CMaster
    {
        // Validate Distribution List Details before update
        private CEnumerator.ReturnCode ValidateUpdateDLMaster(DL_Masters oDistributionListMasters)
        {
            // NoValue is the failure result; only the assignment after all checks pass replaces
            // it, so every early return and the catch block return NoValue.
            CEnumerator.ReturnCode nReturnCode = CEnumerator.ReturnCode.NoValue;
            // These helpers share the class's baton by reference, so messages and diagnostics they
            // write land in the same place this method reads from.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet oParamDS;
            DataSet oResultDS;
            List<string> oWhereString = null;
            List<String> oMessageParams = null;
            List<CMessage> oMessages = new List<CMessage>();
            
            // Cleared by any failing check after the header test; those checks keep running so one
            // call can report several problems together.
            bool bIsValid = true;
            String sSubmtType = string.Empty;
            try
            {
                // The matching Exit trigger is in the finally block, so every return path,
                // including the early ones, records both entry and exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //Validate Input Data using common method from CTools Class in Wrench_Utilities
                if (!oTools.ValidateInputData(oDistributionListMasters, ref oMessages))
                {
                    // Messages gathered by the generic validator are copied to the baton before
                    // returning, so the caller still sees why the input was rejected even though
                    // no database check has run.
                    if (oMessages != null && oMessages.Count > 0)
                        moBaton.Messages.AddRange(oMessages);

                    return nReturnCode;
                }

                CSecurity oInnerSecurity = new CSecurity(ref moBaton);
                // Only a WriteOnly access result lets validation go on; any other SecurityAccess
                // value returns NoValue at once.
                if (oInnerSecurity.CheckSecurity(CEnumerator.Objects.SECTIONS, (Int32)CEnumerator.Masters.Security.APPLICATIONS, CEnumerator.Masters.Security.APPLICATIONS_DISTRIBUTION_LIST_MASTER, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.WriteOnly)
                {
                    return nReturnCode;
                }

                // Stops at once because every later check reads
                // DistributionListHeader.DIST_LIST_ID.
                if (oDistributionListMasters == null || oDistributionListMasters.DistributionListHeader == null)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WF_MASTERS, (Int32)CEnumerator.Common.IS_NULL, null), "", -1, -1, "", 1,
                        null, CEnumerator.MessageType.Error, null);
                    return nReturnCode;
                }

                // A null or negative ID is flagged but does not end the method; zero passes this
                // test and is left to the existence lookup below.
                if ((oDistributionListMasters.DistributionListHeader.DIST_LIST_ID == null) ||
                    (oDistributionListMasters.DistributionListHeader.DIST_LIST_ID < 0))
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WF_MASTERS, (Int32)CEnumerator.Common.IS_NULL, null), "", -1, -1, "", 1,
                        null, CEnumerator.MessageType.Error, null);
                }

                oParamDS = new DataSet();
                // The ID is sent as a numeric equality parameter, and a row count below 1 means no
                // DISTRIBUTION_LIST_MSTR row has that ID.
                CSQLManager.MakeParm(ref oParamDS, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Num, oDistributionListMasters.DistributionListHeader.DIST_LIST_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (oDBManager.GetRowCount(CEnumerator.DBManager.Tables.DISTRIBUTION_LIST_MSTR, "DIST_LIST_ID", oParamDS) < 1)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WF_MASTERS, (Int32)CEnumerator.MstrWorkfloMgrMessages.INVALID_DIST_LIST_ID, null), "", -1, -1, "", 1,
                        null, CEnumerator.MessageType.Error, null);
                }

                // Only user entries with OPERATION_ID 0 are checked against the database; entries
                // with other values skip this lookup.
                if (oDistributionListMasters.DistributionListUsers != null)
                {
                    if (oDistributionListMasters.DistributionListUsers.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {
                        // User IDs are collapsed into one distinct comma list; for entries (5, op
                        // 0), (7, op 0), (5, op 0), (9, op 1) the string is "5,7".
                        sSubmtType = String.Join(",", oDistributionListMasters.DistributionListUsers
                        .Where(x => x.OPERATION_ID == 0)
                        .Select(x => Convert.ToString(x.USER_ID)).Distinct().ToList());

                        if (sSubmtType.Length > 0)
                        {
                            oWhereString = new List<string>();
                            oWhereString.Add(sSubmtType.ToString());

                            // The whole comma list goes in as a single where-string item, so one
                            // query checks every user; any row returned counts as a failure, and
                            // its "item" column names the offending value.
                            oResultDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WF_MASTERS, (int)CEnumerator.MstrWorkfloMgrSQLs.CheckDistListUsers, oWhereString));

                            if (oResultDS != null && oResultDS.Tables.Count > 0 && oResultDS.Tables[0].Rows.Count > 0)
                            {
                                bIsValid = false;
                                oMessageParams = new List<string>();
                                // Offending values are read as ints from the "item" column and
                                // wrapped in parentheses, e.g. rows 12 and 40 give the parameter
                                // "(12,40)".
                                oMessageParams.Add("(" + String.Join(",", oResultDS.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WF_MASTERS,
                                    (Int32)CEnumerator.MstrWorkfloMgrMessages.INVALID_USER_LIST_ID, oMessageParams), "", -1, -1, "", 1,
                                    null, CEnumerator.MessageType.Error, null);
                            }

                        }
                    }
                }

                if (oDistributionListMasters.DistributionListUsers != null)
                {
                    // Groups OPERATION_ID 0 entries by USER_ID; with OPERATION_ID fixed at 0 in
                    // the filter, any group larger than one means the same user appears more than
                    // once.
                    if (oDistributionListMasters.DistributionListUsers
                        .Where(x => x.OPERATION_ID == 0).Select(i => new { i.USER_ID, i.OPERATION_ID })
                        .GroupBy(g => new { g.USER_ID, g.OPERATION_ID })
                        .Where(g => g.Count() > 1)
                        .Select(g => g.Key).Count() > 0)
                    {

                        bIsValid = false;
                        oMessageParams = new List<string>();

                        // For the example entries above, user 5 is repeated, so the message
                        // parameter becomes "User (5)"; each repeated ID is listed once.
                        oMessageParams.Add("User (" +
                            String.Join(",",
                            oDistributionListMasters.DistributionListUsers
                            .Where(x => x.OPERATION_ID == 0).Select(i => new { i.USER_ID, i.OPERATION_ID })
                            .GroupBy(g => new { g.USER_ID, g.OPERATION_ID })
                            .Where(g => g.Count() > 1)
                            .Select(g => g.Key).Select(a => (a.USER_ID).ToString()).ToArray()
                            ) + ")");

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WF_MASTERS,
                            (Int32)CEnumerator.MstrWorkfloMgrMessages.DUPLICATE_RECORDS, oMessageParams), "", -1, -1, "", 1,
                            null, CEnumerator.MessageType.Error, null);
                    }
                }

                // Same bulk lookup as for users, keyed on GROUP_CODE; the codes are joined as
                // strings, while the returned "item" column is still read as an int.
                if (oDistributionListMasters.DistributionListGroups != null)
                {
                    if (oDistributionListMasters.DistributionListGroups.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {
                        // This reuses sSubmtType; the user value is no longer needed here because
                        // it was only used to build the user query.
                        sSubmtType = String.Join(",", oDistributionListMasters.DistributionListGroups
                        .Where(x => x.OPERATION_ID == 0)
                        .Select(x => Convert.ToString(x.GROUP_CODE)).Distinct().ToList());

                        if (sSubmtType.Length > 0)
                        {
                            oWhereString = new List<string>();
                            oWhereString.Add(sSubmtType.ToString());

                            oResultDS = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WF_MASTERS, (int)CEnumerator.MstrWorkfloMgrSQLs.CheckDistListGroups, oWhereString));

                            if (oResultDS != null && oResultDS.Tables.Count > 0 && oResultDS.Tables[0].Rows.Count > 0)
                            {
                                bIsValid = false;
                                oMessageParams = new List<string>();
                                oMessageParams.Add("(" + String.Join(",", oResultDS.Tables[0].AsEnumerable().Select(s => s.Field<int>("item").ToString()).ToArray()) + ")");
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WF_MASTERS,
                                    (Int32)CEnumerator.MstrWorkfloMgrMessages.INVALID_USER_GROUP_CODE, oMessageParams), "", -1, -1, "", 1,
                                    null, CEnumerator.MessageType.Error, null);
                            }

                        }
                    }
                }

                if (oDistributionListMasters.DistributionListGroups != null)
                {
                    // Repeated GROUP_CODE values among OPERATION_ID 0 entries are reported under
                    // the same DUPLICATE_RECORDS message, prefixed "User Group".
                    if (oDistributionListMasters.DistributionListGroups
                        .Where(x => x.OPERATION_ID == 0).Select(i => new { i.GROUP_CODE, i.OPERATION_ID })
                        .GroupBy(g => new { g.GROUP_CODE, g.OPERATION_ID })
                        .Where(g => g.Count() > 1)
                        .Select(g => g.Key).Count() > 0)
                    {

                        bIsValid = false;
                        oMessageParams = new List<string>();

                        oMessageParams.Add("User Group (" +
                            String.Join(",",
                            oDistributionListMasters.DistributionListGroups
                            .Where(x => x.OPERATION_ID == 0).Select(i => new { i.GROUP_CODE, i.OPERATION_ID })
                            .GroupBy(g => new { g.GROUP_CODE, g.OPERATION_ID })
                            .Where(g => g.Count() > 1)
                            .Select(g => g.Key).Select(a => (a.GROUP_CODE).ToString()).ToArray()
                            ) + ")");

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WF_MASTERS,
                            (Int32)CEnumerator.MstrWorkfloMgrMessages.DUPLICATE_RECORDS, oMessageParams), "", -1, -1, "", 1,
                            null, CEnumerator.MessageType.Error, null);
                    }
                }

                if (oDistributionListMasters.DistributionListGenealogys != null)
                {
                    if (oDistributionListMasters.DistributionListGenealogys.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {
                        // Unlike users and groups, genealogy keys are checked with one row-count
                        // query per OPERATION_ID 0 entry rather than one combined query.
                        for (int i = 0; i < oDistributionListMasters.DistributionListGenealogys.Count; i++)
                        {
                            if (oDistributionListMasters.DistributionListGenealogys[i].OPERATION_ID == 0)
                            {
                                oParamDS = new DataSet();
                                CSQLManager.MakeParm(ref oParamDS, "GENO_KEY", CEnumerator.DBManager.DataTypes.Num,
                                    oDistributionListMasters.DistributionListGenealogys[i].GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                if (oDBManager.GetRowCount(CEnumerator.DBManager.Tables.GENEALOGY, "GENO_KEY", oParamDS) < 1)
                                {
                                    bIsValid = false;
                                    // The message carries no parameter, so three missing keys give
                                    // three identical INVALID_GENOKEY messages that do not say
                                    // which keys failed.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WF_MASTERS, (Int32)CEnumerator.MstrWorkfloMgrMessages.INVALID_GENOKEY, null), "", -1, -1, "", 1,
                                        null, CEnumerator.MessageType.Error, null);
                                }
                            }
                        }
                    }
                }

                if (oDistributionListMasters.DistributionListTransOrSubmittalTypes != null)
                {
                    if (oDistributionListMasters.DistributionListTransOrSubmittalTypes.Where(x => x.OPERATION_ID == 0).Count() > 0)
                    {
                        // Each new transmittal type is checked one by one against
                        // TYPE_MSTR (where CreateTypeMaster makes them), with one INVALID_TRANS_TYPE message for each type
                        // not found.
                        for (int i = 0; i < oDistributionListMasters.DistributionListTransOrSubmittalTypes.Count; i++)
                        {
                            if (oDistributionListMasters.DistributionListTransOrSubmittalTypes[i].OPERATION_ID == 0)
                            {
                                oParamDS = new DataSet();
                                // TRANS_TYPE_ID is matched against the TYPE_ID column as a numeric
                                // equality parameter.
                                CSQLManager.MakeParm(ref oParamDS, "TYPE_ID", CEnumerator.DBManager.DataTypes.Num,
                                    oDistributionListMasters.DistributionListTransOrSubmittalTypes[i].TRANS_TYPE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                if (oDBManager.GetRowCount(Wrench_SQLBank.CSQLManager.TABLE.TYPE_MSTR, "TYPE_ID", oParamDS) < 1)
                                {
                                    bIsValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WF_MASTERS, (Int32)CEnumerator.MstrWorkfloMgrMessages.INVALID_TRANS_TYPE, null), "", -1, -1, "", 1,
                                        null, CEnumerator.MessageType.Error, null);
                                }
                            }
                        }
                    }
                }
                


                // Reached only when no exception was thrown; the result depends solely on whether
                // any check after the header test cleared bIsValid.
                if (bIsValid)
                {
                    nReturnCode = CEnumerator.ReturnCode.Successful;
                }
                return nReturnCode;
            }
            catch (Exception Ex)
            {
                // Any exception raised during validation, from the database or elsewhere, is
                // turned into a generic error message carrying the exception text, and the method
                // returns NoValue instead of rethrowing.
                oMessageParams = new List<string>();
                oMessageParams.Add(Ex.Message);

                moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.WF_MASTERS,
                            (Int32)CEnumerator.Common.EXCEPTION_GENERIC, oMessageParams), "", -1, -1, "", 1,
                            null, CEnumerator.MessageType.Error, null);

                return nReturnCode;
            }
            finally
            {
                // Runs after every return, including the early returns and the catch block, so the
                // Exit trigger always pairs with the Entry recorded at the start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                // Drops the local references once the method ends; the messages already added to
                // moBaton stay there for the caller.
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oMessageParams = null;
                oParamDS = null;
                oResultDS = null;
                oWhereString = null;
                oMessages = null;
            }
        }
    }
}
