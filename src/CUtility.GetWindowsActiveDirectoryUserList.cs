/*
 * Builds a list of Active Directory user accounts from a request that carries bind credentials, a
 * domain and optional filters, and returns it as a DataResponse. The main method binds to the
 * domain and searches every user object sorted by account name. It then keeps either all accounts,
 * the one whose account name matches, or those created in a date range. For each kept account,
 * GetWindowsADUserGroups runs a second search to read its group memberships, which go into a Users
 * row and a separate Groups table. Outcomes are reported through the shared moBaton: a message on
 * bad input or an exception, and a success status otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Reads its inputs from name/value pairs in objectProperties. It fills a "Users" table
        /// with one row per kept account and a "Groups" table with one row per account and group
        /// pair. Both tables are wrapped in a DataSet and converted by CTools. On missing
        /// credentials or any exception it returns a response with no converted data and records a
        /// message on moBaton.
        /// </summary>
        public DataResponse GetWindowsActiveDirectoryUserList(DataRequest oDataRequest)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            DataResponse oDataResponse = new DataResponse();
            DataSet ds = null;
            List<string> liMessageArgs = null;
            string sContent = string.Empty;

            string userid = string.Empty;
            string psw = string.Empty;

            string sDomainName = string.Empty;

            System.DateTime? sCrateFrom;
            System.DateTime? sCrateTo;

            sCrateFrom = null;
            sCrateTo = null;

            DirectoryEntry entry = null;
            DirectorySearcher search = null;
            DirectoryEntry results = null;

            SortOption option = null;
            SearchResultCollection srcUsers = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                oDBMgr = new CDBManager(ref moBaton);

                if (oDataRequest.objectProperties != null)
                {

                    if (oDataRequest.objectProperties.Count > 0)
                    {
                        // Each property name is checked against every known key, so a key that
                        // appears twice keeps its last value. Names that match no key are ignored.
                        // A date value that Convert.ToDateTime cannot parse throws, and the catch
                        // below reports it.
                        for (int idx = 0; idx < oDataRequest.objectProperties.Count; idx++)
                        {
                            String sFieldName = string.Empty;
                            sFieldName = Convert.ToString(oDataRequest.objectProperties[idx].PROPERTY);
                            if (sFieldName == "ADMIN_USER_NAME")
                            {
                                sContent = Convert.ToString(oDataRequest.objectProperties[idx].PROPERTY_VALUE).ToString();
                            }
                            if (sFieldName == "PASSWORD")
                            {
                                psw = Convert.ToString(oDataRequest.objectProperties[idx].PROPERTY_VALUE).ToString();
                            }
                            if (sFieldName == "DOMAIN_NAME")
                            {
                                sDomainName = Convert.ToString(oDataRequest.objectProperties[idx].PROPERTY_VALUE).ToString();
                            }
                            if (sFieldName == "SEARCH_USER_NAME")
                            {
                                userid = Convert.ToString(oDataRequest.objectProperties[idx].PROPERTY_VALUE).ToString();
                            }
                            if (sFieldName == "CREATED_FROM")
                            {
                                sCrateFrom = Convert.ToDateTime(oDataRequest.objectProperties[idx].PROPERTY_VALUE);
                            }
                            if (sFieldName == "CREATED_TO")
                            {
                                sCrateTo = Convert.ToDateTime(oDataRequest.objectProperties[idx].PROPERTY_VALUE);
                            }
                        }
                    }
                }

                // Admin name, password and domain are all required. The early return still runs
                // the finally block, which logs the exit diagnosis; nothing has been opened yet,
                // so there is nothing to dispose.
                if (sContent.Length < 1 || psw.Length < 1 || sDomainName.Length < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SystemAdmin, 2, null), "", -1, -1, "", CEnumerator.MessageSource.BizLogic);
                    return oDataResponse;
                }

                    // The root entry is bound with the supplied account and password. It is also
                    // passed to GetWindowsADUserGroups as the search root for the per-user group
                    // lookups.
                    entry = new DirectoryEntry("LDAP://" + sDomainName, sContent, psw);

                search = new DirectorySearcher(entry);
                // A nonzero PageSize makes the search use paged results, so more accounts than the
                // server's per-query limit can be returned, 500 per page. A SizeLimit of 0 sets no
                // client-side cap.
                search.PageSize = 500;
                search.SizeLimit = 0;
                search.PropertiesToLoad.Add("memberOf");
                search.Filter = "(objectClass=user)";

                // Sorting by sAMAccountName makes the rows come back in ascending account-name
                // order.
                option = new SortOption("sAMAccountName", SortDirection.Ascending);
                search.Sort = option;

                DataTable dtbGroups = new DataTable("Groups");
                DataTable dtbUsers = new DataTable("Users");

                #region Columns For UserList

                dtbGroups.Columns.Add("userid");
                dtbGroups.Columns.Add("groups");

                dtbUsers.Columns.Add("User Name");
                dtbUsers.Columns.Add("First Name");
                dtbUsers.Columns.Add("Last Name");
                dtbUsers.Columns.Add("Email");
                dtbUsers.Columns.Add("Windows Groups");
                dtbUsers.Columns.Add("Wrench User Groups");
                dtbUsers.Columns.Add("Wrench Discipline");
                dtbUsers.Columns.Add("Domain Name");
                dtbUsers.Columns.Add("Error");
                dtbUsers.Columns.Add("Displine_code");
                dtbUsers.Columns.Add("primary_group");
                dtbUsers.Columns.Add("Disabled");

                #endregion  Columns for UserList

                // There are three modes. With no search name and no dates, every account is
                // listed. With a search name, only the matching account is listed. Otherwise, at
                // least one date was given and accounts are filtered by creation time.
                if (userid.Length < 1 && sCrateFrom == null && sCrateTo == null)
                {
                    // The last argument makes "User Name" the primary key. A second row with the
                    // same account name throws a ConstraintException, which ends the whole call
                    // through the catch.
                    dtbUsers.Constraints.Add("UniqueUserId", dtbUsers.Columns["User Name"], true);

                    foreach (SearchResult others in (srcUsers = search.FindAll()))
                    {
                        // The entry from the previous result is disposed before it is replaced, so
                        // at most one per-result entry is open at a time. The last one is disposed
                        // in finally.
                        if (results != null) results.Dispose();
                        results = others.GetDirectoryEntry();
                        DataRow row = dtbUsers.NewRow();
                        // Results without an account name are skipped. GetWindowsADUserGroups
                        // needs the name to find the account's groups.
                        if (results.Properties["sAMAccountName"].Value != null)
                        {
                            #region Add All User
                            // Bit 0x0002 of userAccountControl is the account-disabled flag. For
                            // example, 514 (512 | 2) gives Disabled = 1, and 512 gives 0. Only
                            // this all-users branch fills the Disabled column.
                            if (Convert.ToBoolean((int)results.Properties["userAccountControl"].Value & 0x0002) == false)
                            {
                                row["Disabled"] = 0;
                            }
                            else
                            {
                                row["Disabled"] = 1;
                            }

                            // "User Name" must be set before GetWindowsADUserGroups is called,
                            // because that method reads the name back from the row to build its
                            // own search filter.
                            row["User Name"] = results.Properties["sAMAccountName"].Value.ToString();
                            row["Domain Name"] = sDomainName;
                            GetWindowsADUserGroups(entry, ref row, results, ref dtbGroups);
                            if (results.Properties["Mail"].Value != null)
                                row["Email"] = results.Properties["Mail"].Value.ToString();
                            if (results.Properties["sn"].Value != null)
                                row["Last Name"] = results.Properties["sn"].Value.ToString();
                            if (results.Properties["givenName"].Value != null)
                                row["First Name"] = results.Properties["givenName"].Value.ToString();
                            dtbUsers.Rows.Add(row);
                            #endregion Add All User
                        }
                    }
                }
                else if (userid.Length > 0)
                {
                    dtbUsers.Constraints.Add("UniqueUserId", dtbUsers.Columns["User Name"], true);

                    foreach (SearchResult others in (srcUsers = search.FindAll()))
                    {
                        if (results != null) results.Dispose();
                        results = others.GetDirectoryEntry();
                        DataRow row = dtbUsers.NewRow();
                        if (results.Properties["sAMAccountName"].Value != null)
                        {
                            results.Properties["sAMAccountName"].Value.ToString();
                            // The match ignores case by upper-casing both sides. For example, a
                            // search for "jsmith" keeps the account "JSmith".
                            if (results.Properties["sAMAccountName"].Value.ToString().ToUpper().Equals(userid.ToUpper()))
                            {
                                #region Add one User

                                row["User Name"] = results.Properties["sAMAccountName"].Value.ToString();
                                row["Domain Name"] = sDomainName;
                                GetWindowsADUserGroups(entry, ref row, results, ref dtbGroups);
                                if (results.Properties["Mail"].Value != null)
                                    row["Email"] = results.Properties["Mail"].Value.ToString();
                                if (results.Properties["sn"].Value != null)
                                    row["Last Name"] = results.Properties["sn"].Value.ToString();
                                if (results.Properties["givenName"].Value != null)
                                    row["First Name"] = results.Properties["givenName"].Value.ToString();
                                dtbUsers.Rows.Add(row);
                                #endregion Add one User
                            }
                        }
                    }
                }
                else
                {
                    #region Add From date To date user

                    if (!dtbUsers.Constraints.Contains("UniqueUserId"))
                    {
                        dtbUsers.Constraints.Add("UniqueUserId", dtbUsers.Columns["User Name"], true);
                    }


                    foreach (SearchResult others in (srcUsers = search.FindAll()))
                    {
                        if (results != null) results.Dispose();
                        results = others.GetDirectoryEntry();
                        DataRow row = dtbUsers.NewRow();
                        if (results.Properties["sAMAccountName"].Value != null)
                        {
                            results.Properties["sAMAccountName"].Value.ToString();
                            // whenCreated is converted with Convert.ToDateTime. A missing value
                            // becomes DateTime.MinValue, and text that does not parse throws into
                            // the catch.
                            DateTime sCreated = Convert.ToDateTime(results.Properties["whenCreated"].Value);
                            
                            // Both bounds are inclusive. The comparisons are lifted to DateTime?,
                            // so if either bound was not supplied its comparison is false and no
                            // account is added in this mode.
                            if (sCreated >= sCrateFrom && sCreated <= sCrateTo) 
                            {
                                #region Add one User

                                row["Domain Name"] = sDomainName;
                                row["User Name"] = results.Properties["sAMAccountName"].Value.ToString();
                                GetWindowsADUserGroups(entry, ref row, results, ref dtbGroups);
                                if (results.Properties["Mail"].Value != null)
                                    row["Email"] = results.Properties["Mail"].Value.ToString();
                                if (results.Properties["sn"].Value != null)
                                    row["Last Name"] = results.Properties["sn"].Value.ToString();
                                if (results.Properties["givenName"].Value != null)
                                    row["First Name"] = results.Properties["givenName"].Value.ToString();
                                dtbUsers.Rows.Add(row);
                                #endregion Add one User
                            }
                        }
                    }
                    # endregion Add From date To date user
                }

                // The tables are added in the order Users, then Groups, so the users table comes
                // first in the DataSet.
                ds = new DataSet();
                ds.Tables.Add(dtbUsers);
                ds.Tables.Add(dtbGroups);

                oDataResponse = oTools.ConvertDataSetToDataResponse(ds);
                this.moBaton.Messages.ProcessStatus = (int)CEnumerator.ApplicationProcessStatus.Success;
            }
            catch (Exception Ex)
            {
                liMessageArgs = new List<string>();
                liMessageArgs.Add(Ex.Message);
                // Only the exception message is passed as the message argument. oDataResponse
                // keeps whatever value it had, which is the empty response unless the conversion
                // had already finished.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SystemAdmin, 1, liMessageArgs), "", -1, -1, "", CEnumerator.MessageSource.BizLogic);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // Objects are disposed in reverse order of creation: the last per-result entry,
                // the result collection, the searcher, then the root entry. Each one is
                // null-checked because an early return or exception can leave any of them unset.
                if (results != null) results.Dispose();
                if (srcUsers != null) srcUsers.Dispose();
                if (search != null) search.Dispose();
                if (entry != null) entry.Dispose();
                oDiag = null;
                liMessageArgs = null;
                ds = null;
            }
            return oDataResponse;
        }





        /// <summary>
        /// Looks up the account named in drUser["User Name"] under the given root entry and reads
        /// its memberOf values. It keeps each group's first relative-name value once, removing
        /// duplicates. It joins these with commas into drUser["Windows Groups"] and adds one
        /// dtGroups row per group, keyed by the sAMAccountName of de. If no entry matches,
        /// resultDir is null and reading its properties throws; the caller's catch reports that.
        /// </summary>
        private void GetWindowsADUserGroups(DirectoryEntry entry, ref DataRow drUser, DirectoryEntry de, ref DataTable dtGroups)
        {
            ArrayList arrGroups = new ArrayList();
            
            DirectorySearcher direcSerch = new DirectorySearcher(entry);
            // The account name is escaped before it is put into the filter, so a name with "*" or
            // parentheses is matched literally rather than read as filter syntax.
            direcSerch.Filter = string.Format("(&(sAMAccountName={0}))", EscapeLdapFilterValue(drUser["User Name"].ToString()));
            direcSerch.PropertiesToLoad.Add("memberOf");
            SearchResult resultDir = direcSerch.FindOne();
            direcSerch.Dispose();
            {
                int propertyCount;
                propertyCount = resultDir.Properties["memberOf"].Count;
                string dn;
                int equalsIndex, commaIndex;
                for (int PropertyCounter = 0; PropertyCounter <= propertyCount - 1; PropertyCounter++)
                {
                    dn = resultDir.Properties["memberOf"][PropertyCounter].ToString();
                    // The name is cut out between the first "=" and the first "," found from index
                    // 1. For "CN=Domain Users,CN=Users,DC=corp", equalsIndex is 2 and commaIndex
                    // is 15, so Substring(3, 12) gives "Domain Users".
                    equalsIndex = Convert.ToInt32(dn.IndexOf("=", 1).ToString());
                    commaIndex = Convert.ToInt32(dn.IndexOf(",", 1).ToString());
                    // A value with no "=" ends the method at once. Groups collected so far are not
                    // written to the row or the table.
                    if (equalsIndex == -1)
                    {
                        return;
                    }
                    if (!arrGroups.Contains(dn.Substring((equalsIndex + 1), (commaIndex - equalsIndex - 1))))
                    {
                        arrGroups.Add((dn.Substring((equalsIndex + 1), (commaIndex - equalsIndex - 1))));
                    }
                }
            }

            if (arrGroups.Count > 0)
            {
                for (int iCntr = 0; iCntr < arrGroups.Count; iCntr++)
                {
                    DataRow drGrp = dtGroups.NewRow();
                    drGrp["userid"] = de.Properties["sAMAccountName"].Value.ToString();
                    // The first group starts the list and later groups are appended after a comma.
                    // For example, groups A then B give "A,B".
                    if (iCntr == 0)
                    {
                        drUser["Windows Groups"] = arrGroups[iCntr].ToString();
                    }
                    else
                    {
                        drUser["Windows Groups"] = drUser["Windows Groups"]?.ToString() + "," + arrGroups[iCntr].ToString();
                    }
                    drGrp["groups"] = arrGroups[iCntr].ToString();
                    dtGroups.Rows.Add(drGrp);
                }
            }
        }

        /// <summary>
        /// Replaces the characters that have special meaning in an LDAP filter with a backslash and
        /// their two-digit hex code. For example, "a*b(1)" becomes "a\2ab\281\29". A null or empty
        /// value is returned unchanged, and every other character is copied as is.
        /// </summary>
        private static string EscapeLdapFilterValue(string sValue)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }

            StringBuilder sbEscaped = new StringBuilder();
            foreach (char ch in sValue)
            {
                switch (ch)
                {
                    case '\\':
                        sbEscaped.Append("\\5c");
                        break;
                    case '*':
                        sbEscaped.Append("\\2a");
                        break;
                    case '(':
                        sbEscaped.Append("\\28");
                        break;
                    case ')':
                        sbEscaped.Append("\\29");
                        break;
                    case '\0':
                        sbEscaped.Append("\\00");
                        break;
                    default:
                        sbEscaped.Append(ch);
                        break;
                }
            }
            return sbEscaped.ToString();
        }
    }
}
