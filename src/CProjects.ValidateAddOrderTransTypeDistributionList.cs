/*
 * Checks a request to add transaction-type distribution entries for an order. It returns Success
 * only when every check passes, and ValidationError otherwise. After reading ORDER_ID from
 * INPUT_MAIN, running the separate data check and confirming the order exists, it validates up to
 * three optional tables: users, groups and external addresses. Each table follows one pattern:
 * compare counts from CSQLManager queries with distinct non-empty input values, then probe each
 * row for an existing record. Failed checks add error messages to moBaton.Messages and clear one
 * shared flag, so all problems are collected in one pass.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// The tables are processed in a fixed order: users, then groups, then external addresses.
        /// Each table is optional and is skipped when it is absent or has no rows.
        /// </summary>
        public CEnumerator.ReturnCode ValidateAddOrderTransTypeDistributionList(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            // Defaults to ValidationError, so early returns, the catch block and failed checks all
            // report that code. Only the final step switches it to Success.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.ValidationError;
            DataSet oDs = null;
            List<string> sParm = null;
            List<string> sSqlArray = null;
            List<string> sDataSetNames = null;
            string sTransTypeCode = String.Empty;
            string sDistLstId = String.Empty;
            int iOrderID = -1;
            int distinctRows = -1;
            int rows = -1;
            // Shared flag that every failing check clears. Checks keep running after a failure, so
            // each problem adds its own message.
            bool result = true;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // The input needs at least two tables and an INPUT_MAIN row whose ORDER_ID parses
                // as Int32. Otherwise the exception thrown here is caught below, reported as a
                // system error, and ValidationError is returned.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID)) { throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, CProjectsConstant.ProjectInputDataset, null)); }
                // Only a ValidationError from the data check returns early. Any other code
                // continues to the database checks.
                if (ValidateDataAddOrderTransTypeDistributionList(oDsInput) == CEnumerator.ReturnCode.ValidationError) { return oReturnCode; }

                oDB = new CDBManager(ref moBaton);
                sSqlArray = new List<string>();
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // An unknown order stops validation immediately, because every later check is
                // scoped to this ORDER_ID.
                if (oDB.GetRowCount("ORDER_MASTER", "ORDER_ID", oDs) < 1)
                {
                    result = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, WrenchMessageConstant.ProjectCodeDoesntExists, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return oReturnCode;
                }

                if (oDsInput.Tables.Contains("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION") && oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Count > 0)
                {
                    sParm = new List<string>();
                    // Any marker text already inside a LOGIN_NAME is stripped before the value is
                    // wrapped in the marker and joined with commas, so a value cannot add marker
                    // pairs of its own. A null name becomes an empty wrapped value.
                    sParm.Add(string.Join(",", oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + WithoutQuoteMarker(row.Field<string>("LOGIN_NAME")) + "*_NCS_SINGLE_QUOTES_*")));
                    // The first cell of the query result is read as the number of known users. A
                    // cell that does not parse yields 0.
                    Int32.TryParse(oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CWorkgroup, CWorkgroupConstant.DistributionListDml, sParm), false).Tables[0].Rows[0][0].ToString(), out rows);
                    // The expected count is the number of distinct non-empty LOGIN_NAME values.
                    // For example, "ann", "ann", "bob" and "" give 2.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => row["LOGIN_NAME"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out distinctRows);
                    if (rows != distinctRows)
                    {
                        result = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWorkgroup, CWorkgroupConstant.UserNameDoesntMatch, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    }

                    // The distinct wrapped trans type codes, followed by the order id, fill the
                    // first query of a two-query batch.
                    sTransTypeCode = string.Join(",", oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + WithoutQuoteMarker(row.Field<string>("TRANS_TYPE_CODE")) + "*_NCS_SINGLE_QUOTES_*").Distinct().ToArray());
                    sParm = new List<string>();
                    sParm.Add(sTransTypeCode);
                    sParm.Add(iOrderID.ToString());
                    sSqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CProjects, CProjectsConstant.TransTypeDml, sParm));

                    // Null DIST_LIST_ID values turn into empty strings and are filtered out after
                    // de-duplication. For example, 3, null, 3 and 8 give "3,8".
                    sDistLstId = string.Join(",", oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => row.Field<int?>("DIST_LIST_ID") + "").Distinct().ToArray().Where(removevalue => removevalue != "").ToArray());
                    sParm = new List<string>();
                    sParm.Add(sDistLstId);
                    sSqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CWorkgroup, CWorkgroupConstant.DistributionListWithZeroTable, sParm));

                    DataSet oDsResult = new DataSet();
                    // Result table 0 answers the trans-type query and table 1 answers the list
                    // query, matching the order of sSqlArray.
                    oDsResult = oDB.GetData(sSqlArray, false);


                    Int32.TryParse(oDsResult.Tables[0].Rows[0][0].ToString(), out rows);
                    // Every distinct non-empty TRANS_TYPE_CODE must be counted by the trans-type
                    // query. A shortfall or an excess both count as a mismatch.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => row["TRANS_TYPE_CODE"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out distinctRows);
                    if (rows != distinctRows)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, CProjectsConstant.DistributionTypeCodeDoesntExists, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        result = false;
                    }

                    Int32.TryParse(oDsResult.Tables[1].Rows[0][0].ToString(), out rows);
                    // Every distinct non-empty DIST_LIST_ID must likewise be found by the list
                    // query.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => row["DIST_LIST_ID"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out distinctRows);
                    if (rows != distinctRows)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWorkgroup, CWorkgroupConstant.DistributionlistnameDoesnotExist, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        result = false;
                    }

                    // Each row is looked up in ORDER_TRANS_DISTRIBUTION by order, trans type, user
                    // and list, with LOGIN_NAME matched against the USER_ID column. Each hit adds
                    // its own duplicate message.
                    for (int iCounter = 0; iCounter < oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows.Count; iCounter++)
                    {
                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.Char, oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[iCounter]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "USER_ID", CEnumerator.DBManager.DataTypes.Char, oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[iCounter]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].Rows[iCounter]["DIST_LIST_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDB.GetRowCount("ORDER_TRANS_DISTRIBUTION", "USER_ID", oDs) > 0)
                        {
                            result = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, CProjectsConstant.DuplicateEntry, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        }
                    }
                    List<string> logins;
                    logins = null;
                    // The distinct login names are checked as resources of the order, but only
                    // when the order id is positive and at least one name exists.
                    logins = oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION"].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).Distinct().ToArray().ToList();
                    if (logins != null && logins.Count > 0 && iOrderID > 0 && !IsProjectResource(logins, iOrderID))
                    {
                        // The latest message in the list is dropped before the resource message is
                        // added, as in the lifecycle validation.
                        moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, CProjectsConstant.ResourceDoesnotExist, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        result = false;
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP") && oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Count > 0)
                {
                    sParm = new List<string>();
                    // Group codes that parse as Int32 are normalised, so "05" becomes "5", and the
                    // others are left out of the query. The expected count below still includes
                    // them, so a non-numeric code produces a mismatch.
                    sParm.Add(string.Join(",", oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => row.Field<string>("GROUP_CODE")).Select(sCode => { int iCode; return Int32.TryParse(sCode, out iCode) ? iCode.ToString() : null; }).Where(sCode => sCode != null)));
                    Int32.TryParse(oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CWorkgroup, CWorkgroupConstant.GroupCodeDml, sParm), false).Tables[0].Rows[0][0].ToString(), out rows);
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => row["GROUP_CODE"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out distinctRows);
                    if (rows != distinctRows)
                    {
                        result = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWorkgroup, CWorkgroupConstant.GroupCodeDoesntExists, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    }

                    // A fresh batch keeps this branch's queries at result tables 0 and 1.
                    // Otherwise the user branch's queries would push them to later indexes.
                    sSqlArray = new List<string>();
                    sTransTypeCode = string.Join(",", oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + WithoutQuoteMarker(row.Field<string>("TRANS_TYPE_CODE")) + "*_NCS_SINGLE_QUOTES_*").Distinct().ToArray());
                    sParm = new List<string>();
                    sParm.Add(sTransTypeCode);
                    sParm.Add(iOrderID.ToString());
                    sSqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CProjects, CProjectsConstant.TransTypeDml, sParm));

                    sDistLstId = string.Join(",", oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => row.Field<int?>("DIST_LIST_ID") + "").Distinct().ToArray().Where(removevalue => removevalue != "").ToArray());
                    sParm = new List<string>();
                    sParm.Add(sDistLstId);
                    sSqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CWorkgroup, CWorkgroupConstant.DistributionListWithZeroTable, sParm));

                    DataSet oDsResult = new DataSet();
                    oDsResult = oDB.GetData(sSqlArray, false);

                    Int32.TryParse(oDsResult.Tables[0].Rows[0][0].ToString(), out rows);
                    // The trans-type count for the group rows uses the same distinct non-empty
                    // rule as for the users.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => row["TRANS_TYPE_CODE"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out distinctRows);
                    if (rows != distinctRows)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, CProjectsConstant.DistributionTypeCodeDoesntExists, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        result = false;
                    }

                    Int32.TryParse(oDsResult.Tables[1].Rows[0][0].ToString(), out rows);
                    // The distinct non-empty group-row DIST_LIST_ID values must all be known.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].AsEnumerable().Select(row => row["DIST_LIST_ID"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out distinctRows);
                    if (rows != distinctRows)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWorkgroup, CWorkgroupConstant.DistributionlistnameDoesnotExist, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        result = false;
                    }

                    for (int iCounter = 0; iCounter < oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows.Count; iCounter++)
                    {
                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.Char, oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows[iCounter]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows[iCounter]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP"].Rows[iCounter]["DIST_LIST_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // A row is a duplicate when DISTRIBUTION_LIST_ORDER_GROUP already holds
                        // the same order, trans type, group and list.
                        if (oDB.GetRowCount("DISTRIBUTION_LIST_ORDER_GROUP", "GROUP_CODE", oDs) > 0)
                        {
                            result = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, CProjectsConstant.DuplicateGroupEntry, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        }
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL") && oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows.Count > 0)
                {
                    // rows is the raw row count, not a distinct count, so a repeated or empty
                    // EMAIL_ADDRESS_ID makes the two counts differ. For example, ids 5, 5 and 9
                    // give 3 against 2, and the user-name message is added.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows.Count.ToString(), out rows);
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].AsEnumerable().Select(row => row["EMAIL_ADDRESS_ID"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out distinctRows);
                    if (rows != distinctRows)
                    {
                        result = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWorkgroup, CWorkgroupConstant.UserNameDoesntMatch, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    }

                    // The trans-type and list checks here follow the same two-query pattern as the
                    // other two tables, again starting from a fresh batch.
                    sSqlArray = new List<string>();
                    sTransTypeCode = string.Join(",", oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + WithoutQuoteMarker(row.Field<string>("TRANS_TYPE_CODE")) + "*_NCS_SINGLE_QUOTES_*").Distinct().ToArray());
                    sParm = new List<string>();
                    sParm.Add(sTransTypeCode);
                    sParm.Add(iOrderID.ToString());
                    sSqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CProjects, CProjectsConstant.TransTypeDml, sParm));

                    sDistLstId = string.Join(",", oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].AsEnumerable().Select(row => row.Field<int?>("DIST_LIST_ID") + "").Distinct().ToArray().Where(removevalue => removevalue != "").ToArray());
                    sParm = new List<string>();
                    sParm.Add(sDistLstId);
                    sSqlArray.Add(CSQLManager.GetSQL(CEnumerator.Modules.CWorkgroup, CWorkgroupConstant.DistributionListWithZeroTable, sParm));

                    DataSet oDsResult = new DataSet();
                    oDsResult = oDB.GetData(sSqlArray, false);

                    Int32.TryParse(oDsResult.Tables[0].Rows[0][0].ToString(), out rows);
                    // The external rows' distinct non-empty trans type codes must all be counted
                    // by the query.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].AsEnumerable().Select(row => row["TRANS_TYPE_CODE"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out distinctRows);
                    if (rows != distinctRows)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, CProjectsConstant.DistributionTypeCodeDoesntExists, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        result = false;
                    }

                    Int32.TryParse(oDsResult.Tables[1].Rows[0][0].ToString(), out rows);
                    // The external rows' distinct non-empty DIST_LIST_ID values must all be found.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].AsEnumerable().Select(row => row["DIST_LIST_ID"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out distinctRows);
                    if (rows != distinctRows)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWorkgroup, CWorkgroupConstant.DistributionlistnameDoesnotExist, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        result = false;
                    }

                    for (int iCounter = 0; iCounter < oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows.Count; iCounter++)
                    {
                        oDs = new DataSet();
                        CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.Char, oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows[iCounter]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "EMAIL_ADDRESS_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows[iCounter]["EMAIL_ADDRESS_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDs, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL"].Rows[iCounter]["DIST_LIST_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // A matching ORDER_TRANS_DISTRIBUTION_EXT row on order, trans type,
                        // address and list means this external entry already exists.
                        if (oDB.GetRowCount("ORDER_TRANS_DISTRIBUTION_EXT", "EMAIL_ADDRESS_ID", oDs) > 0)
                        {
                            result = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, CProjectsConstant.DuplicateExternalEntry, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        }
                    }
                }
                // Any cleared flag leaves the default ValidationError in place.
                if (result == true)
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
                return oReturnCode;
            }
            catch (Exception oException)
            {
                // Every exception, including the input-shape one thrown above, becomes a system
                // message carrying oException.Message. ValidationError is then returned.
                sDataSetNames = new List<string>();
                sDataSetNames.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CProjects, CProjectsConstant.SystemError, sDataSetNames), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                return oReturnCode;
            }
            finally
            {
                // Runs after the return in both try and catch, so the exit is logged on every
                // path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDB = null;
                sDataSetNames = null;
                sParm = null;
                sSqlArray = null;
            }
        }

        /// <summary>
        /// Removes every occurrence of the marker and returns null unchanged. The loop is needed
        /// because one Replace can join the surrounding text into a new marker. For example,
        /// "*_NCS_" plus the marker plus "SINGLE_QUOTES_*" collapses to one marker after the first
        /// pass and to empty after the second.
        /// </summary>
        private static string WithoutQuoteMarker(string sValue)
        {
            const string sMarker = "*_NCS_SINGLE_QUOTES_*";
            if (sValue == null) { return sValue; }
            while (sValue.Contains(sMarker)) { sValue = sValue.Replace(sMarker, String.Empty); }
            return sValue;
        }
    }
}
