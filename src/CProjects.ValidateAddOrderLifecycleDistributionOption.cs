/*
 * Checks a request to add lifecycle distribution entries to an order, and returns SUCCESS only
 * when every check passes. The public method reads ORDER_ID from INPUT_MAIN, runs the separate
 * data check and confirms that the order exists. It then validates the optional user and group add
 * tables in two ways: it compares counts from CSQLManager queries with the distinct non-empty
 * input values, and it probes each row for an existing record. Finally it rebuilds the order's
 * external-address keys from the database, removes the keys listed for removal and reports keys
 * added twice. Each failed check adds a message to moBaton.Messages and clears one shared flag
 * instead of stopping, so one call reports every problem.
 */
using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Microsoft.Identity.Client;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{   
	public partial class CProjects
	{
        /// <summary>
        /// Validate if a user is allowed to create or send distributions options to the folowing users
        /// </summary>
        public CEnumerator.ReturnCode ValidateAddOrderLifecycleDistributionOption(DataSet oDsInput)
        {
            // Diagnostics are closed with the Exit trigger in the finally block, so every path out
            // of the method records an exit, including the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as FAILED and changes to SUCCESS only at the very end, when bValidAdd is
            // still true. Every early return and the catch block therefore report FAILED.
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.FAILED;
            DataSet oDSParms = null;
            DataSet dsDataInput = null;
            List<string> saSubstitution = null;
            List<string> saEntityValues = null;
            List<string> saSqls = null;
            List<string> newkeyList = null;

            string sGroupCode = string.Empty; 
            string sUserCodes = string.Empty;
            int iOrderId = -1;
			int iProjectCount = -1;
            int iProjectCount2 = -1;
            // Shared outcome flag. Each check clears it and adds its own message rather than
            // returning, so several problems can be reported from one call.
            bool bValidAdd = true;                        
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ClassCall);
                // The input must hold at least two tables and an INPUT_MAIN row whose ORDER_ID
                // parses as an Int32. For example, a value of "12a" or a missing INPUT_MAIN row
                // fails here.
                if (oDsInput == null || oDsInput.Tables.Count < 2 ||
                  !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1  ||
                  !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId))
                {
                    // This exception is caught by the method's own catch block, which turns its
                    // message into a system message and leaves the result at FAILED.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 2));
                }
                // Only a FAILED result from the data check ends validation here. Any other return
                // code lets the database checks continue.
                if (ValidateDataAddOrderLifecycleDistributionOption(oDsInput) == CEnumerator.ReturnCode.FAILED)
                {
                    return retVal;
                }
                oDBManager = new CDBManager(ref moBaton);
                saSqls = new List<string>();
                oDSParms = new DataSet();
                // This parameter set serves only the order existence check. The per-row loops
                // below replace oDSParms with a fresh set for each row.
                CSQLManager.MakeParm(ref oDSParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.N, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // An unknown order ends validation at once, because every later query is scoped to
                // this ORDER_ID.
                if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDSParms) < 1)
                {
                    bValidAdd = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 282));
                    return retVal;
                }
                if (oDsInput.Tables.Contains("INPUT_ADD_LCS_DIST_OPTION_USERS") && oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows.Count > 0)
                {
                    saSubstitution = new List<string>();
                    // Each LOGIN_NAME is wrapped in the quote marker, and all of them are joined
                    // with commas into one substitution value, with duplicates and empties
                    // included. The first cell of the query result is then read as the number of
                    // matching users.
                    saSubstitution.Add(string.Join(",", oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*")));
                    dsDataInput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 8, saSubstitution), false);
                    // A cell that does not parse leaves iProjectCount at 0, because TryParse sets
                    // its output to 0 on failure.
                    Int32.TryParse(dsDataInput.Tables[0].Rows[0][0].ToString(), out iProjectCount);
                    // The expected count is the number of distinct non-empty LOGIN_NAME values.
                    // DBNull converts to an empty string and is skipped. For example, "ann",
                    // "bob", "ann" and "" give 2, so the query must report exactly 2.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].AsEnumerable().Select(row => row["LOGIN_NAME"]).ToArray().Where(removeValue => (removeValue.ToString() != "")).Distinct().Count().ToString(), out iProjectCount2);
                    if (iProjectCount != iProjectCount2)
                    {
                        bValidAdd = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 270));
                    }                    
                    // Status codes are wrapped in the marker and de-duplicated. Together with the
                    // order id, they fill the first query of a two-query batch.
                    var statusCodesToFilter = oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("STATUS_CODE") + "*_NCS_SINGLE_QUOTES_*").Distinct().ToArray();
                    sGroupCode = string.Join(",", statusCodesToFilter);     
                    saSubstitution = new List<string>();
                    saSubstitution.Add(sGroupCode);
                    saSubstitution.Add(iOrderId.ToString());
                    saSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, 27, saSubstitution));
                    // DIST_LIST_ID is read as a nullable int. A null concatenates to an empty
                    // string, which the next line removes, so only real ids are joined. For
                    // example, 7, null and 7 produce "7".
                    var newStatusCodesToFilter = oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].AsEnumerable().Select(row => (row.Field<int?>("DIST_LIST_ID")) + "").Distinct().ToArray();
                    newStatusCodesToFilter = newStatusCodesToFilter.Where(removevalue => removevalue != "").ToArray();
                    sUserCodes = string.Join(",", newStatusCodesToFilter);
                    saSubstitution = new List<string>();
                    saSubstitution.Add(sUserCodes);
                    saSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 74, saSubstitution));
                    // Both queries run in one call. Result table 0 answers the status-code query
                    // and table 1 answers the list query, in the order they were added to saSqls.
                    DataSet dataSet = oDBManager.GetData(saSqls, false);
                    Int32.TryParse(dataSet.Tables[0].Rows[0][0].ToString(), out iProjectCount);
                    // The status-code result must equal the number of distinct non-empty
                    // STATUS_CODE values supplied on the user rows.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].AsEnumerable().Select(row => row["STATUS_CODE"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out iProjectCount2);

                    if (iProjectCount != iProjectCount2)                    
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 283));
                        bValidAdd = false;
                    }
                    Int32.TryParse(dataSet.Tables[1].Rows[0][0].ToString(), out iProjectCount);
                    // Every distinct non-empty DIST_LIST_ID must likewise be counted by the list
                    // query.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].AsEnumerable().Select(row => row["DIST_LIST_ID"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out iProjectCount2);

                    if (iProjectCount != iProjectCount2)
                    {
                        bValidAdd = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 271));
                    }
                    // Each row is checked against ORDER_LCS_USER_DISTRIBUTION by order, status,
                    // login and list. Every row that matches adds its own message, so two existing
                    // rows give two messages.
                    for (int i=0; i<oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows.Count; i++)
                    {
                        oDSParms = new DataSet();
                        CSQLManager.MakeParm(ref oDSParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.N, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDSParms, "STATUS_CODE", CEnumerator.DBManager.DataTypes.S, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDSParms, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.S, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDSParms, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.N, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].Rows[i]["DIST_LIST_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        if (oDBManager.GetRowCount("ORDER_LCS_USER_DISTRIBUTION", "LOGIN_NAME", oDSParms) > 0)
                        {
                            bValidAdd = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 382));
                        }
                    }

                    List<string> userEmailAddresses = null;
                    // The distinct login names, which may include a null or empty one, are passed
                    // to IsProjectResource together with the order id.
                    userEmailAddresses = (oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS"].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).Distinct().ToArray()).ToList();
                    // The resource check runs only when the order id is positive and at least one
                    // login is present.
                    if (userEmailAddresses != null && userEmailAddresses.Count > 0 && iOrderId > 0 && !IsProjectResource(userEmailAddresses, iOrderId))
                    {                        
                        //removing replaced messages 
                        moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 431));
                        bValidAdd = false;
                    }
                }
                if (oDsInput.Tables.Contains("INPUT_ADD_LCS_DIST_OPTION_GROUP") && oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows.Count > 0)
                {
                    saSubstitution = new List<string>();
                    // Group codes pass through ToNumericCode, so a non-numeric code is left out of
                    // the query but still counted in the expected total below. For example, "10"
                    // and "abc" query only 10 but expect 2, so a message is added.
                    saSubstitution.Add(string.Join(",", oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].AsEnumerable().Select(row => ToNumericCode(row.Field<string>("GROUP_CODE"))).Where(code => code != null)));
                    dsDataInput = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 54, saSubstitution), false);
                    Int32.TryParse(dsDataInput.Tables[0].Rows[0][0].ToString(), out iProjectCount);
                    // The expected count is the number of distinct non-empty GROUP_CODE values as
                    // given, before any numeric normalisation.
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].AsEnumerable().Select(row => row["GROUP_CODE"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out iProjectCount2);                    
                    if (iProjectCount != iProjectCount2)
                    {
                        bValidAdd = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 272));
                    }
                    var statusCodesToFilter = oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("STATUS_CODE") + "*_NCS_SINGLE_QUOTES_*").Distinct().ToArray();
                    // saSqls is reset so the batch holds only this branch's two queries. Otherwise
                    // the user branch's queries would shift the result table indexes read below.
                    saSqls = new List<string>();
                    sGroupCode = string.Join(",", statusCodesToFilter);
                    saSubstitution = new List<string>();
                    saSubstitution.Add(sGroupCode);
                    saSubstitution.Add(iOrderId.ToString());
                    saSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, 27, saSubstitution));
                    var newStatusCodesToFilter = oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].AsEnumerable().Select(row => (row.Field<int?>("DIST_LIST_ID")) + "").Distinct().ToArray();
                    newStatusCodesToFilter = newStatusCodesToFilter.Where(removevalue => removevalue != "").ToArray();
                    sUserCodes = string.Join(",", newStatusCodesToFilter);
                    saSubstitution = new List<string>();
                    saSubstitution.Add(sUserCodes);
                    saSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 74, saSubstitution));
                    // As in the user branch, table 0 answers the status-code query and table 1
                    // answers the list query.
                    DataSet dataSet = oDBManager.GetData(saSqls, false);
                    Int32.TryParse(dataSet.Tables[0].Rows[0][0].ToString(), out iProjectCount);
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].AsEnumerable().Select(row => row["STATUS_CODE"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out iProjectCount2);                    
                    if (iProjectCount != iProjectCount2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 283));
                        bValidAdd = false;
                    }
                    Int32.TryParse(dataSet.Tables[1].Rows[0][0].ToString(), out iProjectCount);
                    Int32.TryParse(oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].AsEnumerable().Select(row => row["DIST_LIST_ID"]).ToArray().Where(removeValue => removeValue.ToString() != "").Distinct().Count().ToString(), out iProjectCount2);
                    if (iProjectCount != iProjectCount2)
                    {
                        bValidAdd = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 271));
                    }
                    // A row is a duplicate when ORDER_LCS_USER_GROUP_DISTRIBUTION already holds
                    // the same order, status, group and list. GROUP_CODE is passed as numeric
                    // here.
                    for (int i=0; i<oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows.Count; i++)
                    {
                        oDSParms = new DataSet();
                        CSQLManager.MakeParm(ref oDSParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.N, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDSParms, "STATUS_CODE", CEnumerator.DBManager.DataTypes.S, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows[i]["STATUS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDSParms, "GROUP_CODE", CEnumerator.DBManager.DataTypes.N, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows[i]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref oDSParms, "DIST_LIST_ID", CEnumerator.DBManager.DataTypes.N, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_GROUP"].Rows[i]["DIST_LIST_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        if (oDBManager.GetRowCount("ORDER_LCS_USER_GROUP_DISTRIBUTION", "GROUP_CODE", oDSParms) > 0)
                        {
                            bValidAdd = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 383));                            
                        }
                    }
                }
                // newkeyList holds one text key per external entry, built from order, status, list
                // and address id. Removals are applied to it first and additions second.
                newkeyList = new List<string>();
                saSqls = new List<string>();
                saEntityValues = new List<string>();
                saEntityValues.Add(iOrderId.ToString());
                // Reads the order's stored external entries. Each row must expose ORDER_ID,
                // STATUS_CODE, DIST_LIST_ID and EMAIL_ADDRESS_ID for the key below.
                saSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECT, 223, saEntityValues));
                dsDataInput = new DataSet();
                dsDataInput = oDBManager.GetData(saSqls, false);
                if (dsDataInput != null && dsDataInput.Tables.Count > 0 && dsDataInput.Tables[0].Rows.Count > 0)
                {
                    for (int j = 0; j < dsDataInput.Tables[0].Rows.Count; j++)
                    {
                        // For example, order 42, status "OPEN", list 7 and address 15 give
                        // "42_#WRENCH_SEPERATOR#_OPEN_#WRENCH_SEPERATOR#_7_#WRENCH_SEPERATOR#_15_#WRENCH_SEPERATOR#_",
                        // trailing separator included. Keys built from the input must produce
                        // identical text to match.
                        newkeyList.Add(dsDataInput.Tables[0].Rows[j]["ORDER_ID"].ToString() + "_#WRENCH_SEPERATOR#_" +
                            dsDataInput.Tables[0].Rows[j]["STATUS_CODE"].ToString() + "_#WRENCH_SEPERATOR#_" +
                            dsDataInput.Tables[0].Rows[j]["DIST_LIST_ID"].ToString() + "_#WRENCH_SEPERATOR#_" +
                            dsDataInput.Tables[0].Rows[j]["EMAIL_ADDRESS_ID"].ToString() + "_#WRENCH_SEPERATOR#_");
                    }
                }                
                // Removals come first so that an entry removed and re-added in the same request is
                // not reported as a duplicate.
                if (oDsInput.Tables.Contains("INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL") && oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows.Count > 0)
                {
                    for (int i=0; i<oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows.Count; i++)
                    {
                        sUserCodes = iOrderId.ToString() + "_#WRENCH_SEPERATOR#_" +
                            oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["STATUS_CODE"].ToString() + "_#WRENCH_SEPERATOR#_" +
                            oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["DIST_LIST_ID"].ToString() + "_#WRENCH_SEPERATOR#_" +
                            oDsInput.Tables["INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["EMAIL_ADDRESS_ID"].ToString() + "_#WRENCH_SEPERATOR#_";
                        // Remove drops only the first equal key. A key that is not in the list is
                        // ignored.
                        if (newkeyList.Contains(sUserCodes))
                        {
                            newkeyList.Remove(sUserCodes);
                        }
                    }
                }
                // Each new key is appended as soon as it is checked. A key already stored for the
                // order is reported, and so is a key repeated within this table.
                if (oDsInput.Tables.Contains("INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL") && oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows.Count; i++)
                    {
                        sUserCodes = iOrderId.ToString() + "_#WRENCH_SEPERATOR#_" +
                            oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["STATUS_CODE"].ToString() + "_#WRENCH_SEPERATOR#_" +
                            oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["DIST_LIST_ID"].ToString() + "_#WRENCH_SEPERATOR#_" +                            
                            oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["EMAIL_ADDRESS_ID"].ToString() + "_#WRENCH_SEPERATOR#_";
                        if (!newkeyList.Contains(sUserCodes))
                        {
                            newkeyList.Add(sUserCodes);
                        }
                        else
                        {
                            // the key is already present: report the duplicate e-mail address
                            oDSParms = new DataSet();
                            CSQLManager.MakeParm(ref oDSParms, "EMAIL_ADDRESS_ID", CEnumerator.DBManager.DataTypes.N, oDsInput.Tables["INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL"].Rows[i]["EMAIL_ADDRESS_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            // On success, GetFieldValue writes the address text into sUserCodes,
                            // which then fills the message. If the lookup does not succeed, no
                            // message is added and the flag is left unchanged.
                            if (oDBManager.GetFieldValue("EMAIL_ADDRESS_BOOK_MST", "EMAIL_ADDRESS", ref sUserCodes, oDSParms) == CEnumerator.ReturnCode.SUCCESS)
                            {
                                saSubstitution = new List<string>();
                                saSubstitution.Add(sUserCodes);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.EMAILWIZARD, 145, saSubstitution));
                                bValidAdd = false;
                            }
                        }
                    }
                }
                // Reached only when no exception occurred. Any cleared flag leaves retVal at
                // FAILED.
                if (bValidAdd)
                {
                    retVal = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception exc)
            {
                // Every exception, including the NucleusException for a bad input shape, is
                // reported as a message carrying exc.Message. The result stays FAILED.
                saSubstitution = new List<string>();
                saSubstitution.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECT, 1, saSubstitution));
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;                
                saSubstitution = null;
                saEntityValues = null;
                saSqls = null;
                newkeyList = null;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the code in canonical long form, or null when it does not parse. For example,
        /// "007" gives "7", surrounding whitespace is accepted, and "abc" or null gives null.
        /// </summary>
        private static string ToNumericCode(string sCode)
        {
            long lCode;
            return long.TryParse(sCode, out lCode) ? lCode.ToString() : null;
        }
	}
}
