/*
 * Builds a count query that checks whether a personal-folder rule criteria string can run for a
 * given object type, then runs it. First the method replaces the current-user and current-date
 * placeholders and swaps quotes in the criteria for a marker. It then loads the security character
 * list and the project-security flags in one batch. A switch on the object type fills a positional
 * argument list for a listing template, may wrap the listing in a project-security template, and
 * adds one COUNT(1) query under a WHERE 1=0 filter. The result depends only on whether the
 * database returns a table, and problems are reported through moBaton.Messages.
 */
using Microsoft.Exchange.WebServices.Data;
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.Data.SqlClient;

namespace PelvaNix
{
    public partial class CPersonalFolder
    {
		/// <summary>
		/// Returns Successful when the count query runs and yields a table, Failed on a failed
		/// lookup or when no query was built, and NothingReturned for an object type with no case.
		/// iViewMode is expected to be 0 to 3. Any other value adds no access condition or folder
		/// argument, which shifts every later positional argument and in several cases leaves args
		/// too short for the args[1] index. iCriteriaId sends the call to
		/// GetCustomPersonalFolderSQL only for the ids listed in each case, and sFolderSting is
		/// used only by that call.
		/// </summary>
		public CEnumerator.ReturnCode ValidatePersonalFolderRuleCriteria(  string sRuleCriteria , int iObjectType , int iViewMode , int iSubFolderType = -1 , string sFilterCondition = "" , int iFolderId = -1 , string sFolderSting = "" ,int iCriteriaId = -1)
        {
            // Diagnosis starts inside the try block and ends in finally, so the End call runs on
            // every exit, including the early returns in the switch.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

            // rc starts as Failed. Any path that builds no query and sets no other code, such as a
            // case-0 subfolder type outside -1 to 7, returns Failed without adding a message.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failed;

            Wrench_Utilities.CDBManager oDBMgr = null;
            // ods holds the two security lookups, ods1 holds the user's discipline and origin
            // codes, and ods2 holds the result of the final count query.
            System.Data.DataSet ods = null;
            System.Data.DataSet ods1 = null;
            System.Data.DataSet ods2 = null;

            // args feeds the listing templates, args1 feeds the project-security wrappers, and
            // sqls holds the batches sent to GetData. sqls is cleared and reused for the count
            // query.
            List<string> args = null;
            List<string> args1 = null;
            List<string> sqls = null;

            string sSQL = string.Empty;
            // Stays empty except in object type 39, where it holds the company listing. The
            // project-security blocks escape it into args.
            string sSQLVal = string.Empty;
            string sSQLVal1 = string.Empty;
            // Holds the comma-prefixed CHAR_LIST from the security condition lookup. It stays
            // empty when no row or value comes back.
            string sCharList = string.Empty;
            // Both project-security flags stay -1 when the second lookup returns no row.
            // int.TryParse sets them to 0 when a row exists but its value does not parse. Only a
            // value of 1 turns project security on. Only 0 or 1 in iShowProjIndepDocs selects a
            // wrapper template, and any other value leaves the listing unwrapped.
            int iEnableProjSecurity = -1;
            int iShowProjIndepDocs = -1;
            int iRestrictOriginWiseDocAccess = -1;
            // Set from the user's ORIGIN_CODE only when object type 0 restricts origin-wise
            // document access. A code the switch does not list leaves it at -1.
            int iOriginId = -1;
            // A quote-escaped copy of the criteria that goes into the listing templates. Any case
            // that finds it empty replaces it with 1=0.
            string sAccessSt = string.Empty;
            string sORCond = string.Empty;
            string sOrigin = string.Empty;
            // Stays empty unless object type 0 restricts origin-wise access and the user is not an
            // internal employee. Each listing that takes it escapes its quotes first.
            string sOriginWiseUserIdCond = string.Empty;
            // Each placeholder is an enum member name wrapped in the start and end tags, for
            // example _#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_ for the current user.
            // Every occurrence in the criteria is replaced before any SQL is built.
            string sCurrentUser = "_#WRENCH_TAG_START#_" + CEnumerator.PersonalFolder.LiveCriteria.CurrentUser.ToString() + "_#WRENCH_TAG_END#_";
            string sTodaysDate = "_#WRENCH_TAG_START#_" + CEnumerator.PersonalFolder.LiveCriteria.CurrentDate.ToString() + "_#WRENCH_TAG_END#_";
            // Today's date at day accuracy, formatted by GetDate. It replaces the date placeholder
            // in the criteria.
            string sCurrentDate = oTools.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.None);
            // Filled by GetCustomPersonalFolderSQL. Its second entry, lsOrders[1], becomes the
            // listing SQL only when the call succeeds and returns at least two entries.
            List<string> lsOrders = new List<string>();
            int iConfigValue = 0;
            // iOrigin and sCompanyId are filled by GetUserOrigin and read only by object type 19.
            int iOrigin = -1;
            string sUserId = string.Empty;
            string sCompanyId = string.Empty;
            CUtility oUtility = new CUtility(ref moBaton);
            // Set to 1 when SYS_CONFIG restricts document visibility to the user. A failed read
            // forces it to 0.
            int iRestrictToRolesandSelfAuth = 0;
            // Built only for object type 0 under the visibility restriction. The company condition
            // is nested inside the document condition, and each string is quote-escaped after it
            // is built.
            string sRestrictDSDToCOMPQuery = string.Empty;
            string sRestrictFSDDocQuery = string.Empty;
            // Filled by GetTransmittalAccessQuery for object type 13 and appended as the last
            // listing argument.
            string sDocOrderAccessCondition = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // One database manager serves every lookup and the final count query in this call.
                oDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);


                #region Custom Date and User Name Criteria Handle
                // Object type 3 replaces the current-user placeholder with moBaton.sUserName, and
                // every other type uses moBaton.msLoginName. For example, a criteria OWNER =
                // '<user placeholder>' with login user1 becomes OWNER = 'user1'.
                if (iObjectType == 3)
                {
                    sRuleCriteria = sRuleCriteria.Replace(sCurrentUser, moBaton.sUserName);
                }
                else
                {
                    sRuleCriteria = sRuleCriteria.Replace(sCurrentUser ,moBaton.msLoginName);
                }
                // The date placeholder is replaced for every object type, whichever user name was
                // used above.
                sRuleCriteria = sRuleCriteria.Replace(sTodaysDate, sCurrentDate);
                #endregion Custom Date and User Name Criteria Handle

                // Single quotes are swapped for the *_NCS_SINGLE_QUOTES_* marker. Every SQL
                // fragment later passed as a template argument gets the same swap. For example,
                // NAME='A' becomes NAME=*_NCS_SINGLE_QUOTES_*A*_NCS_SINGLE_QUOTES_*. sRuleCriteria
                // itself is not read again after this point.
                sAccessSt = sRuleCriteria;
                sAccessSt = sAccessSt.Replace("'", "*_NCS_SINGLE_QUOTES_*");


                // Both lists are created here because the security lookups below append to them
                // before the switch rebuilds args.
                sqls = new List<string>();
                args = new List<string>();


                #region Getting Security Condition for the related object
                // The security condition is fetched under a remapped object id. Type 6 asks for
                // the condition of 5, type 19 asks for 0, and every other type asks for itself.
                sSQLVal = string.Empty;
                if (iObjectType == 6)
                {
                    args.Add("5");
                }
                else if (iObjectType == 19)
                {
                    args.Add("0");

                }
                else
                {
                    args.Add(iObjectType.ToString());
                }
                // Both lookups go into one batch. The code reads CHAR_LIST from the first table
                // and the project-security flags from the second, so the order of these two Add
                // calls must stay as it is.
                sqls.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Security, (int)Wrench_Shared.CEnumerator.Security.GetSecurityCondition, args));

                // args is cleared and reused, so the first SQL has to be fetched before this
                // point. The second lookup takes only the login name.
                args.Clear();
                args.Add(moBaton.msLoginName);
                sqls.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Admin, (int)Wrench_Shared.CEnumerator.Admin.GetSecurityConditionSingle, args));
                #endregion Getting Security Condition for the related object

                // A missing dataset, table or row leaves sCharList empty and the flags at -1
                // without failing the method.
                if (sqls.Count > 0)
                {
                    ods = new System.Data.DataSet();
                    ods = oDBMgr.GetData(sqls, false);
                    if (ods != null)
                    {
                        if (ods.Tables.Count > 0)
                        {
                            if (ods.Tables[0].Rows.Count > 0)
                            {
                                // Only the first row of the first table is read. Any further rows
                                // are ignored.
                                sCharList = ods.Tables[0].Rows[0]["CHAR_LIST"].ToString();
                                if (sCharList.Length > 0)
                                {
                                    // For example, A,B becomes ,A,B. An empty list stays empty and
                                    // gets no comma.
                                    sCharList = "," + sCharList;
                                }

                            }
                        }

                        // The flags are read independently of the character list, so a missing
                        // first table does not stop them from being set.
                        if (ods.Tables.Count > 1)
                        {
                            if (ods.Tables[1].Rows.Count > 0)
                            {
                                // TryParse writes 0 for a non-numeric or empty value, which
                                // overrides the -1 default.
                                int.TryParse(ods.Tables[1].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iEnableProjSecurity);
                                int.TryParse(ods.Tables[1].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowProjIndepDocs);
                            }
                        }
                    }
                }

                // The 1=0 prefix means the count query matches no rows whatever the extra filter
                // says, so only whether the database accepts the SQL affects the result. For
                // example, STATUS=1 becomes " WHERE 1=0 AND  STATUS=1", and an empty filter
                // becomes " WHERE 1=0 ".
                if (sFilterCondition.Length > 0)
                {
                    sFilterCondition = " WHERE 1=0 AND  " + sFilterCondition;
                }
                else
                {
                    sFilterCondition = " WHERE 1=0 ";
                }
                // From here on, sqls holds only the count query built by the switch. Each case
                // adds at most one statement.
                sqls.Clear();

                // The user's origin, user id and company id are read for every object type, but
                // only object type 19 uses iOrigin and sCompanyId.
                oUtility.GetUserOrigin(moBaton.msLoginName, ref iOrigin, ref sUserId, ref sCompanyId);

                // Each case builds a listing SQL from positional args, may wrap it for project
                // security, and adds one COUNT(1) query to sqls. A type with no case sets
                // NothingReturned and adds nothing.
                switch (iObjectType)
                {
                    case 0:
                        // A failed read of this document setting stops the method with message 401
                        // and Failed, unlike the visibility setting further down. The finally
                        // block still ends the diagnosis.
                        if (oDBMgr.GetFieldValue<int>("CONFIG_DOC", "RESTRICT_ORIGIN_WISE_DOC_ACCESS", ref iRestrictOriginWiseDocAccess, null) != CEnumerator.ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Admin, 401), string.Empty, -1, -1, string.Empty, 1);
                            return CEnumerator.ReturnCode.Failed;

                        }

                        // The user's own discipline and origin are looked up only when origin-wise
                        // access is restricted. FilterFields cuts the selected fields down to
                        // DISPLN_CODE and ORIGIN_CODE.
                        if (iRestrictOriginWiseDocAccess == 1)
                        {
                            //Validate this Persons's Origin
                            args = new List<string>();
                            args.Add(moBaton.msLoginName);
                            ods1 = new System.Data.DataSet();
                            ods1 = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Admin, (int)Wrench_Shared.CEnumerator.Admin.GetSecurityConditionSingle, args), "DISPLN_CODE,ORIGIN_CODE"), false);

                            // If there is no row for the current login, the method fails with
                            // message 237 before any listing is built.
                            if (ods1 == null || ods1.Tables.Count <= 0 || ods1.Tables[0].Rows.Count <= 0)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Admin, 237), string.Empty, -1, -1, string.Empty, 1);
                                return CEnumerator.ReturnCode.Failed;
                            }
                            // The code is trimmed so that padding around the stored letter does
                            // not stop the switch from matching.
                            sOrigin = ods1.Tables[0].Rows[0]["ORIGIN_CODE"].ToString().Trim();
                            switch (sOrigin)
                            {
                                case "I":
                                    iOriginId = (int)CEnumerator.PartyType.Internal_Employee;
                                    break;
                                case "V":
                                    iOriginId = (int)CEnumerator.PartyType.Vendor;
                                    break;
                                case "C":
                                    iOriginId = (int)CEnumerator.PartyType.Client;
                                    break;
                                case "O":
                                    iOriginId = (int)CEnumerator.PartyType.OtherFirm;
                                    break;
                            }

                            // Internal employees get no origin condition. Other parties get a
                            // user-id condition built from their discipline code and numeric
                            // origin id.
                            if (iOriginId != (int)CEnumerator.PartyType.Internal_Employee)
                            {
                                args = new List<string>();
                                args.Add(ods1.Tables[0].Rows[0]["DISPLN_CODE"].ToString());
                                args.Add(iOriginId.ToString());
                                sOriginWiseUserIdCond = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Document, (int)Wrench_Shared.CEnumerator.Document.GetUserIDFastResponseForOriginWiseDocPrivilege, args);
                            }
                        }
                        #region "Custom Query for Search by Control Center Restriction"
                        // A failed read of the visibility setting counts as 0, so the restriction
                        // is off rather than the method failing.
                        if (oDBMgr.GetFieldValue<int>("SYS_CONFIG", "RESTRICT_DOC_VISIBLITY_TO_USER", ref iRestrictToRolesandSelfAuth, null) != Wrench_Shared.CEnumerator.ReturnCode.Successful)
                        {
                            iRestrictToRolesandSelfAuth = 0;
                        }
                        if (iRestrictToRolesandSelfAuth == 1)
                        {
                            // With project security on, the company restriction is bound to
                            // DOC_INFO.ORDER_ID and the login, then escaped so it can go inside
                            // the document restriction. Without project security, the document
                            // restriction gets an empty string in that position.
                            if (iEnableProjSecurity == 1)
                            {
                                args = new List<string>();
                                args.Add("DOC_INFO.ORDER_ID");
                                args.Add(moBaton.msLoginName);
                                sRestrictDSDToCOMPQuery = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.DSD.DSDRestrictCowpanyCondition, args);
                                sRestrictDSDToCOMPQuery = sRestrictDSDToCOMPQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            }
                            args = new List<string>();
                            args.Add(moBaton.msLoginName);
                            args.Add(sRestrictDSDToCOMPQuery);
                            // The finished document restriction is escaped as well. Only the
                            // subfolder -1 and 0 standard listing uses it.
                            sRestrictFSDDocQuery = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.DSD.DSDRestrictCondition, args);
                            sRestrictFSDDocQuery = sRestrictFSDDocQuery.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        }
                        #endregion"Custom Query for Search by Control Center Restriction"

                        // Subfolder -1 (the default) and 0 share the personal folder listing, and
                        // 1 to 7 select quick-archive listings. Any other subfolder type adds no
                        // query, so the method returns Failed.
                        if (iSubFolderType == -1 || iSubFolderType == 0)
                        {
                            // Every subfolder starts with the character list and folder id. The
                            // view mode then decides the next two arguments: 0 gives the criteria
                            // and the folder id, 2 gives the criteria and -1, 1 gives 1=0 and the
                            // folder id, and 3 gives 1=0 and -1.
                            args = new List<string>();
                            sORCond = "1=0";
                            args.Add(sCharList);
                            args.Add(iFolderId.ToString());
                            // An empty criteria becomes 1=0. The assignment lasts because
                            // sAccessSt is shared, but only one case runs per call.
                            if (sAccessSt.Length == 0)
                            {
                                sAccessSt = sORCond;
                            }
                            if (iViewMode == 0)
                            {
                                args.Add(sAccessSt);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                args.Add(sAccessSt);
                                args.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                args.Add(sORCond);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                args.Add(sORCond);
                                args.Add("-1");
                            }

                            // The login is appended after the view-mode arguments on both the
                            // custom and the standard path.
                            args.Add(moBaton.msLoginName);

                            // Criteria 6 and 11 build their SQL through GetCustomPersonalFolderSQL
                            // with the character list still at index 0. A failed call, or fewer
                            // than two entries in lsOrders, leaves sSQL empty.
                            if ((iCriteriaId == 6) || (iCriteriaId == 11))
                            {
                                if (GetCustomPersonalFolderSQL(iCriteriaId, sFolderSting, args, ref lsOrders, string.Empty) == CEnumerator.ReturnCode.Successful && (lsOrders.Count > 1))
                                {
                                    sSQL = lsOrders[1];
                                }
                            }
                            else
                            {
                                // Trace for view mode 0: [list, folder, criteria, folder, login]
                                // gains an empty string and the escaped origin condition, then
                                // drops the list, then gains an empty string, the document
                                // restriction and another empty string. The result is nine
                                // arguments: folder, criteria, folder, login, empty, origin
                                // condition, empty, restriction, empty.
                                args.Add(string.Empty);
                                args.Add(sOriginWiseUserIdCond.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args.RemoveAt(0);
                                // After the removal, index 1 holds the access condition or 1=0,
                                // and it is escaped here.
                                args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                                args.Add(string.Empty);
                                args.Add(sRestrictFSDDocQuery);
                                args.Add(string.Empty);
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForPesronalFolder, args);
                            }

                            // With project security on, the listing is escaped into args1 together
                            // with the login and wrapped. A show-independent-docs value of 1
                            // selects FSDRestrictCondition, 0 selects the projIndependentDocs
                            // variant, and any other value keeps the unwrapped listing.
                            if (iEnableProjSecurity == 1)
                            {
                                args = new List<string>();
                                args1 = new List<string>();

                                args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args.Add(moBaton.msLoginName);

                                args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args1.Add(moBaton.msLoginName);
                                if (iShowProjIndepDocs == 1)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition, args1);
                                }
                                else if (iShowProjIndepDocs == 0)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_projIndependentDocs, args1);
                                }
                            }
                            // MakeDistinct is applied before the 1=0 filter is appended.
                            // FilterFields then sets the selection to COUNT(1) TOTAL_COUNT, so the
                            // statement asks only for a count.
                            sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        else if (iSubFolderType == 1)
                        {
                            // Subfolder 1 builds the same leading arguments, then adds the fixed
                            // codes 4 and 1, the escaped origin condition and the numeric user id
                            // for DSDListingForMyQuickArchivedDocs. Trace for view mode 2: [list,
                            // folder, criteria, -1, 4, 1, origin, user id] loses the list, leaving
                            // seven arguments with the criteria at index 1.
                            args = new List<string>();
                            sORCond = "1=0";
                            args.Add(sCharList);
                            args.Add(iFolderId.ToString());
                            if (sAccessSt.Length == 0)
                            {
                                sAccessSt = sORCond;
                            }
                            if (iViewMode == 0)
                            {
                                args.Add(sAccessSt);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                args.Add(sAccessSt);
                                args.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                args.Add(sORCond);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                args.Add(sORCond);
                                args.Add("-1");
                            }
                            args.Add("4");
                            args.Add("1");
                            args.Add(sOriginWiseUserIdCond.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.iUserId.ToString());
                            args.RemoveAt(0);
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForMyQuickArchivedDocs, args);
                            // Project-security wrapping here follows the same 1 and 0 rules as
                            // subfolder 0, applied to the quick-archive listing.
                            if (iEnableProjSecurity == 1)
                            {
                                args = new List<string>();
                                args1 = new List<string>();

                                args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args.Add(moBaton.msLoginName);

                                args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args1.Add(moBaton.msLoginName);
                                if (iShowProjIndepDocs == 1)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition, args1);
                                }
                                else if (iShowProjIndepDocs == 0)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_projIndependentDocs, args1);
                                }
                            }

                            sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        else if (iSubFolderType == 2)
                        {
                            // Subfolder 2 matches subfolder 1 except that its fixed codes are 6
                            // and 2 instead of 4 and 1.
                            args = new List<string>();
                            sORCond = "1=0";
                            args.Add(sCharList);
                            args.Add(iFolderId.ToString());
                            if (sAccessSt.Length == 0)
                            {
                                sAccessSt = sORCond;
                            }
                            if (iViewMode == 0)
                            {
                                args.Add(sAccessSt);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                args.Add(sAccessSt);
                                args.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                args.Add(sORCond);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                args.Add(sORCond);
                                args.Add("-1");
                            }
                            args.Add("6");
                            args.Add("2");
                            args.Add(sOriginWiseUserIdCond.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.iUserId.ToString());
                            args.RemoveAt(0);
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForMyQuickArchivedDocs, args);
                            if (iEnableProjSecurity == 1)
                            {
                                args = new List<string>();
                                args1 = new List<string>();

                                args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args.Add(moBaton.msLoginName);

                                args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args1.Add(moBaton.msLoginName);
                                if (iShowProjIndepDocs == 1)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition, args1);
                                }
                                else if (iShowProjIndepDocs == 0)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_projIndependentDocs, args1);
                                }
                            }
                            sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        else if (iSubFolderType == 3)
                        {
                            // Subfolder 3 uses the same template as 1 and 2, with the fixed codes
                            // 1 and 3.
                            args = new List<string>();
                            sORCond = "1=0";
                            args.Add(sCharList);
                            args.Add(iFolderId.ToString());
                            if (sAccessSt.Length == 0)
                            {
                                sAccessSt = sORCond;
                            }
                            if (iViewMode == 0)
                            {
                                args.Add(sAccessSt);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                args.Add(sAccessSt);
                                args.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                args.Add(sORCond);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                args.Add(sORCond);
                                args.Add("-1");
                            }
                            args.Add("1");
                            args.Add("3"); // 3-- ACCESSED BY USER
                            args.Add(sOriginWiseUserIdCond.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.iUserId.ToString());
                            args.RemoveAt(0);
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForMyQuickArchivedDocs, args);
                            if (iEnableProjSecurity == 1)
                            {
                                args = new List<string>();
                                args1 = new List<string>();

                                args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args.Add(moBaton.msLoginName);

                                args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args1.Add(moBaton.msLoginName);
                                if (iShowProjIndepDocs == 1)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition, args1);
                                }
                                else if (iShowProjIndepDocs == 0)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_projIndependentDocs, args1);
                                }
                            }
                            sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        else if (iSubFolderType == 4)
                        {
                            // Subfolder 4 uses the same template with the fixed codes 0 and 4,
                            // still followed by the origin condition and the user id.
                            args = new List<string>();
                            sORCond = "1=0";
                            args.Add(sCharList);
                            args.Add(iFolderId.ToString());
                            if (sAccessSt.Length == 0)
                            {
                                sAccessSt = sORCond;
                            }
                            if (iViewMode == 0)
                            {
                                args.Add(sAccessSt);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                args.Add(sAccessSt);
                                args.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                args.Add(sORCond);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                args.Add(sORCond);
                                args.Add("-1");
                            }
                            args.Add("0");
                            args.Add("4");
                            args.Add(sOriginWiseUserIdCond.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.iUserId.ToString());
                            args.RemoveAt(0);
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForMyQuickArchivedDocs, args);
                            if (iEnableProjSecurity == 1)
                            {
                                args = new List<string>();
                                args1 = new List<string>();

                                args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args.Add(moBaton.msLoginName);

                                args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args1.Add(moBaton.msLoginName);
                                if (iShowProjIndepDocs == 1)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition, args1);
                                }
                                else if (iShowProjIndepDocs == 0)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_projIndependentDocs, args1);
                                }
                            }
                            sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        else if (iSubFolderType == 5)
                        {
                            // Subfolder 5 switches to DSDListingForMyQuickArchivedDocs1 with the
                            // codes 11 and 5 and no user id argument, so the arguments end at the
                            // origin condition. Trace for view mode 3: [list, folder, 1=0, -1, 11,
                            // 5, origin] becomes six arguments after the removal.
                            args = new List<string>();
                            sORCond = "1=0";
                            args.Add(sCharList);
                            args.Add(iFolderId.ToString());
                            if (sAccessSt.Length == 0)
                            {
                                sAccessSt = sORCond;
                            }
                            if (iViewMode == 0)
                            {
                                args.Add(sAccessSt);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                args.Add(sAccessSt);
                                args.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                args.Add(sORCond);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                args.Add(sORCond);
                                args.Add("-1");
                            }
                            args.Add("11");
                            args.Add("5");
                            args.Add(sOriginWiseUserIdCond.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.RemoveAt(0);
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForMyQuickArchivedDocs1, args);

                            if (iEnableProjSecurity == 1)
                            {
                                args = new List<string>();
                                args1 = new List<string>();

                                args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args.Add(moBaton.msLoginName);

                                args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args1.Add(moBaton.msLoginName);
                                if (iShowProjIndepDocs == 1)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition, args1);
                                }
                                else if (iShowProjIndepDocs == 0)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_projIndependentDocs, args1);
                                }
                            }
                            sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        else if (iSubFolderType == 6)
                        {
                            // Subfolder 6 shares the subfolder 5 template and argument shape, with
                            // the codes 10 and 6.
                            args = new List<string>();
                            sORCond = "1=0";
                            args.Add(sCharList);
                            args.Add(iFolderId.ToString());
                            if (sAccessSt.Length == 0)
                            {
                                sAccessSt = sORCond;
                            }
                            if (iViewMode == 0)
                            {
                                args.Add(sAccessSt);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                args.Add(sAccessSt);
                                args.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                args.Add(sORCond);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                args.Add(sORCond);
                                args.Add("-1");
                            }
                            args.Add("10");
                            args.Add("6");
                            args.Add(sOriginWiseUserIdCond.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.RemoveAt(0);
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForMyQuickArchivedDocs1, args);

                            if (iEnableProjSecurity == 1)
                            {
                                args = new List<string>();
                                args1 = new List<string>();

                                args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args.Add(moBaton.msLoginName);

                                args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args1.Add(moBaton.msLoginName);
                                if (iShowProjIndepDocs == 1)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition, args1);
                                }
                                else if (iShowProjIndepDocs == 0)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_projIndependentDocs, args1);
                                }
                            }
                            sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        else if (iSubFolderType == 7)
                        {
                            // Subfolder 7 passes a single code, 7, to
                            // DSDListingForMyQuickArchivedDocs2 and takes neither the origin
                            // condition nor the user id.
                            args = new List<string>();
                            sORCond = "1=0";
                            args.Add(sCharList);
                            args.Add(iFolderId.ToString());
                            if (sAccessSt.Length == 0)
                            {
                                sAccessSt = sORCond;
                            }
                            if (iViewMode == 0)
                            {
                                args.Add(sAccessSt);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 2)
                            {
                                args.Add(sAccessSt);
                                args.Add("-1");
                            }
                            else if (iViewMode == 1)
                            {
                                args.Add(sORCond);
                                args.Add(iFolderId.ToString());
                            }
                            else if (iViewMode == 3)
                            {
                                args.Add(sORCond);
                                args.Add("-1");
                            }
                            args.Add("7");
                            args.RemoveAt(0);
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForMyQuickArchivedDocs2, args);
                            if (iEnableProjSecurity == 1)
                            {
                                args = new List<string>();
                                args1 = new List<string>();

                                args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args.Add(moBaton.msLoginName);

                                args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                                args1.Add(moBaton.msLoginName);
                                if (iShowProjIndepDocs == 1)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition, args1);
                                }
                                else if (iShowProjIndepDocs == 0)
                                {
                                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_projIndependentDocs, args1);
                                }
                            }
                            sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        // Every subfolder branch reaches this break. Subfolder types that match no
                        // branch arrive here with sqls still empty.
                        break;

                    // Object type 2 needs only the folder id, the access condition, and the folder
                    // id or -1 after the list is removed, and it has no project-security wrapping.
                    // Trace for view mode 1: [list, folder, 1=0, folder] becomes [folder, 1=0,
                    // folder].
                    case 2:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }

                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                            args.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                            args.Add("-1");
                        }
                        // Outside view modes 0 to 3, args is [folder] after this removal, and the
                        // args[1] index on the next line throws ArgumentOutOfRangeException.
                        args.RemoveAt(0);
                        args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingAccessedByMe, args), -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;

                    // Activities accessed by the user take the same three arguments. This is the
                    // object type whose current-user placeholder was replaced with sUserName at
                    // the top.
                    case 3:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }

                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                            args.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                            args.Add("-1");
                        }
                        args.RemoveAt(0);
                        args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        // The template id comes from the Activity enum but is fetched under the
                        // DSD module.
                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.Activity.ListActivitiesAccessedbyMe, args);
                        // The activity wrappers also come from Activity ids: a
                        // show-independent-docs value of 1 selects
                        // ListActivitiesAccessedbyMe_ProjectSecurity, and 0 selects
                        // ActivityListingForUser_RestrictToProjSecurity.
                        if (iEnableProjSecurity == 1)
                        {
                            args = new List<string>();
                            args1 = new List<string>();
                            args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.msLoginName);
                            args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args1.Add(moBaton.msLoginName);
                            if (iShowProjIndepDocs == 1)
                            {
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.Activity.ListActivitiesAccessedbyMe_ProjectSecurity, args1);
                            }
                            else if (iShowProjIndepDocs == 0)
                            {
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.Activity.ActivityListingForUser_RestrictToProjSecurity, args1);
                            }
                        }
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // Tasks for the user use GetActivityTasksForUser with the same three
                    // arguments, and the task-listing wrappers when project security is on.
                    case 4:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }

                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                            args.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                            args.Add("-1");
                        }
                        args.RemoveAt(0);
                        args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.Activity.GetActivityTasksForUser, args);
                        if (iEnableProjSecurity == 1)
                        {
                            args = new List<string>();
                            args1 = new List<string>();

                            args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.msLoginName);

                            args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args1.Add(moBaton.msLoginName);
                            if (iShowProjIndepDocs == 1)
                            {
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.Activity.TaskListingForUser, args1);
                            }
                            else if (iShowProjIndepDocs == 0)
                            {
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.Activity.TaskListingForUser_RestrictToProjSecurity, args1);
                            }
                        }
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // Linked objects use DSDListingForLinkedObjects. Under project security there
                    // is one wrapper, FSDRestrictCondition_LinkedObjects, whatever value
                    // iShowProjIndepDocs holds.
                    case 5:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }

                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                            args.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                            args.Add("-1");
                        }
                        args.RemoveAt(0);
                        args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForLinkedObjects, args);
                        if (iEnableProjSecurity == 1)
                        {
                            args = new List<string>();
                            args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.msLoginName);
                            args1 = new List<string>();
                            args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args1.Add(moBaton.msLoginName);
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_LinkedObjects, args1);
                        }
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // Object type 6 lists linked objects by user and shares object 5's security
                    // condition through the remap at the top. Its project-security wrapper is the
                    // same one that object type 5 uses.
                    case 6:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }

                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                            args.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                            args.Add("-1");
                        }
                        args.RemoveAt(0);
                        args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForLinkedObjectsByUser, args);
                        if (iEnableProjSecurity == 1)
                        {
                            args = new List<string>();
                            args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.msLoginName);
                            args1 = new List<string>();
                            args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args1.Add(moBaton.msLoginName);
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_LinkedObjects, args1);
                        }
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // The WBS display style selects the lookup template. The read's return code is
                    // not checked, so iConfigValue keeps whatever the call leaves, starting from
                    // 0, and any unmatched value uses the all-levels lookup.
                    case 1:
                        oDBMgr.GetFieldValue<int>("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iConfigValue, null);
                        args = new List<string>();
                        args.Add("WD.");
                        switch (iConfigValue)
                        {
                            case (int)CEnumerator.WBSLevelDisplayStyle.AllLevels:
                                sSQLVal1 = CSQLManager.GetSQL(CEnumerator.Modules.Workdesk, (int)CEnumerator.Workdesk.GetWBSLookupFromWBSIdentity, args);
                                break;
                            case (int)CEnumerator.WBSLevelDisplayStyle.CurrentLevel:
                                sSQLVal1 = CSQLManager.GetSQL(CEnumerator.Modules.Workdesk, (int)CEnumerator.Workdesk.GetWBSLookupFromWBSIdentityCurrentLevel, args);
                                break;
                            default:
                                sSQLVal1 = CSQLManager.GetSQL(CEnumerator.Modules.Workdesk, (int)CEnumerator.Workdesk.GetWBSLookupFromWBSIdentity, args);
                                break;
                        }

                        // Unlike most types, case 1 adds only the access condition after the list
                        // and folder id, with no second folder argument. View modes 0 and 2
                        // therefore produce the same arguments, and so do 1 and 3.
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }

                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);

                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);

                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);

                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);

                        }

                        // Criteria 10 and 12 append an empty string and the login and go through
                        // GetCustomPersonalFolderSQL with the list still at index 0.
                        if ((iCriteriaId == 10) || (iCriteriaId == 12))
                        {
                            args.Add("");
                            args.Add(moBaton.msLoginName);
                            if (GetCustomPersonalFolderSQL(iCriteriaId, sFolderSting, args, ref lsOrders, string.Empty) == CEnumerator.ReturnCode.Successful && (lsOrders.Count > 1))
                            {
                                sSQL = lsOrders[1];
                            }
                        }
                        else
                        {
                            // Only subfolder 1 adds the checkpoint-enabled condition. The default
                            // -1 and every other value add an empty string.
                            if (iSubFolderType == 1)
                            {
                                args.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.PERSONAL_FOLDER_CHECKPOINT_ENABLED_CONDITION));
                            }
                            else
                            {
                                args.Add("");

                            }
                            args.Add("");


                            // Trace for the standard path with subfolder -1 and view mode 0:
                            // [list, folder, criteria, empty, empty, WBS lookup] becomes [folder,
                            // criteria, empty, empty, WBS lookup] for DSDListingForFolder.
                            args.Add(sSQLVal1.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.RemoveAt(0);
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");

                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForFolder, args);

                        }

                        // Folders use the WBS-lookup wrapper whenever project security is on,
                        // without checking iShowProjIndepDocs.
                        if (iEnableProjSecurity == 1)
                        {
                            args = new List<string>();
                            args1 = new List<string>();

                            args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.msLoginName);

                            args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args1.Add(moBaton.msLoginName);
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_WBSLookup, args1);
                        }
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // Object type 13 follows the case-1 argument shape: the list, the folder id
                    // and one access condition.
                    case 13:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }
                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                        }
                        // Criteria 7 and 13 add two empty strings and use
                        // GetCustomPersonalFolderSQL. The transmittal access lookup below is
                        // skipped for them.
                        if ((iCriteriaId == 7)||(iCriteriaId == 13))
                        {
                            args.Add("");
                            args.Add("");
                            if (GetCustomPersonalFolderSQL(iCriteriaId, sFolderSting, args, ref lsOrders, string.Empty) == CEnumerator.ReturnCode.Successful && (lsOrders.Count > 1))
                            {
                                sSQL = lsOrders[1];
                            }
                        }
                        else
                        {
                            args.RemoveAt(0);
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            // A failed transmittal access lookup for LockItem ends the method with
                            // Failed, and no message is added here.
                            if (oUtility.GetTransmittalAccessQuery((int)EnumObjects.LockItem, ref sDocOrderAccessCondition) == CEnumerator.ReturnCode.Failed)
                            {
                                return CEnumerator.ReturnCode.Failed;
                            }
                            // Trace for the standard path with view mode 3: [list, folder, 1=0]
                            // becomes [folder, 1=0, access condition].
                            args.Add(sDocOrderAccessCondition);
               
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForFSDDocs, args);
                            // The Replace matches only the exact text WITH (FORCESCAN). The
                            // threshold counts CUSTOM_CHAR_MSTR rows by CHAR_ID, so 299 rows
                            // remove the hint and 300 keep it.
                            if (oDBMgr.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID", null) < 300)
                            {
                                //Removing Force-scan for less records to improve performance
                                sSQL = sSQL.Replace("WITH (FORCESCAN)", "");
                            }
                        }
                        // Project security here uses the WBSId variants, chosen by an
                        // iShowProjIndepDocs value of 1 or 0, and it also wraps the custom
                        // criteria SQL.
                        if (iEnableProjSecurity == 1)
                        {
                            args = new List<string>();
                            args1 = new List<string>();

                            args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.msLoginName);

                            args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args1.Add(moBaton.msLoginName);
                            if (iShowProjIndepDocs == 1)
                            {
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_WBSId, args1);
                            }
                            else if (iShowProjIndepDocs == 0)
                            {
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_projIndependentDocs_WBSId, args1);
                            }
                        }
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // Object type 16 has no character list, so args starts with the folder id and
                    // needs no removal, and index 1 is already the access condition. The user id
                    // goes last. Trace for view mode 0: [folder, criteria, folder, user id].
                    case 16:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }
                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                            args.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                            args.Add("-1");
                        }
                        args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        args.Add(moBaton.iUserId.ToString());
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForUserObjects, args), -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // Shared objects take the common three arguments after the removal and have no
                    // project-security wrapping.
                    case 8:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }
                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                            args.Add("-1");
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                            args.Add("-1");
                        }
                        args.RemoveAt(0);
                        args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForSharedObjects, args), -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // Object type 24 keeps the character list and has no leading folder id. Its
                    // args are the list, the access condition, the folder id or -1, and then the
                    // login. Testing view mode 2 first does not change the result.
                    case 24:
                        args = new List<string>();
                        args.Add(sCharList);
                        sORCond = "1=0";
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }
                        if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                            args.Add("-1");
                        }
                        else if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                            args.Add(iFolderId.ToString());
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                            args.Add("-1");
                        }
                        args.Add(moBaton.msLoginName);

                        // Criteria 14 is the only custom path that passes the filter condition,
                        // already prefixed with WHERE 1=0, to GetCustomPersonalFolderSQL. The same
                        // filter is appended again when the count query is built.
                        if ((iCriteriaId == 14))
                        {
                            if (GetCustomPersonalFolderSQL(iCriteriaId, sFolderSting, args, ref lsOrders, sFilterCondition) == CEnumerator.ReturnCode.Successful && (lsOrders.Count > 1))
                            {
                                sSQL = lsOrders[1];
                            }
                            sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        else
                        {
                            // Nothing is removed here, so both the character list at index 0 and
                            // the access condition at index 1 are escaped. The template is fetched
                            // under the DSD module with a Workdesk id.
                            args[0] = args[0].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.Workdesk.WB_BASE_LISTING_WITH_SECURITY, args), -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        }
                        break;
                    // For view modes 0 to 2 the login fills the position other types use for the
                    // folder id, and view mode 3 passes -1.
                    case 39:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }
                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                            args.Add(moBaton.msLoginName);
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                            args.Add(moBaton.msLoginName);
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                            args.Add(moBaton.msLoginName);
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                            args.Add("-1");
                        }

                        // The language-specific DESCRIPTION field name goes last, so it reaches
                        // both the company and the order listings.
                        args.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));
                        // sSQLVal keeps the company listing, built while the character list is
                        // still in args. This is what the project-security block below escapes
                        // into args.
                        sSQLVal = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForCompany, args);
                        // Criteria 8 and 9 send the same args, character list included, to
                        // GetCustomPersonalFolderSQL.
                        if ((iCriteriaId == 9) || (iCriteriaId == 8))
                        {
                            if (GetCustomPersonalFolderSQL(iCriteriaId, sFolderSting, args, ref lsOrders, string.Empty) == CEnumerator.ReturnCode.Successful && (lsOrders.Count > 1))
                            {
                                sSQL = lsOrders[1];
                            }
                        }
                        else
                        {
                            // Trace for view mode 0: [list, folder, criteria, login, field name]
                            // becomes [folder, criteria, login, field name] for
                            // DSDListingForOrder.
                            args.RemoveAt(0);
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForOrder, args);
                        }

                        // The company listing and the order listing go through the same template,
                        // the first from args and the second from args1. A show-independent-docs
                        // value of 1 selects the plain company restriction, and 0 selects the
                        // WrenchedOnlyProjects one.
                        if (iEnableProjSecurity == 1)
                        {
                            args = new List<string>();
                            args1 = new List<string>();

                            args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.msLoginName);

                            args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args1.Add(moBaton.msLoginName);
                            if (iShowProjIndepDocs == 1)
                            {
                                sSQLVal = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.Account.CompanyListing_RestrictToProjSecurity, args);
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.Account.CompanyListing_RestrictToProjSecurity, args1);
                            }
                            else if (iShowProjIndepDocs == 0)
                            {
                                sSQLVal = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.Account.CompanyListing_RestrictToProjSecurity_WrenchedOnlyProjects, args);
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.Account.CompanyListing_RestrictToProjSecurity_WrenchedOnlyProjects, args1);

                            }

                        }
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // For news, the args after the removal are the folder id, the access condition
                    // and the login. Project security always uses the WBS-lookup wrapper.
                    case 21:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }
                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                        }
                        args.Add(moBaton.msLoginName);
                        args.RemoveAt(0);
                        args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForNews, args);
                        if (iEnableProjSecurity == 1)
                        {
                            args = new List<string>();
                            args1 = new List<string>();

                            args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.msLoginName);

                            args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args1.Add(moBaton.msLoginName);
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_WBSLookup, args1);
                        }
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // DSDListingForANDDocs takes the same arguments as news but gets no
                    // project-security wrapping.
                    case 73:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }
                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                        }
                        args.Add(moBaton.msLoginName);
                        args.RemoveAt(0);
                        args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                        sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForANDDocs, args);
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // For jobs, the security condition at the top was fetched for object 0, and
                    // the company filter below comes from GetUserOrigin.
                    case 19:
                        args = new List<string>();
                        sORCond = "1=0";
                        args.Add(sCharList);
                        args.Add(iFolderId.ToString());
                        if (sAccessSt.Length == 0)
                        {
                            sAccessSt = sORCond;
                        }

                        if (iViewMode == 0)
                        {
                            args.Add(sAccessSt);
                        }
                        else if (iViewMode == 2)
                        {
                            args.Add(sAccessSt);
                        }
                        else if (iViewMode == 1)
                        {
                            args.Add(sORCond);
                        }
                        else if (iViewMode == 3)
                        {
                            args.Add(sORCond);
                        }
                        // Criteria 1 and 2 add an empty string and the login and go through
                        // GetCustomPersonalFolderSQL.
                        if ((iCriteriaId == 1)||(iCriteriaId == 2))
                        {
                            args.Add("");
                            args.Add(moBaton.msLoginName);
                            if (GetCustomPersonalFolderSQL(iCriteriaId, sFolderSting, args, ref lsOrders, string.Empty) == CEnumerator.ReturnCode.Successful && (lsOrders.Count > 1))
                            {
                                sSQL = lsOrders[1];
                            }
                        }
                        else
                        {
                            // Internal employees get an empty company argument, and every other
                            // origin gets sCompanyId. Trace for view mode 2 and a client: [list,
                            // folder, criteria, company id] becomes [folder, criteria, company
                            // id].
                            if (iOrigin == (int)CEnumerator.PartyType.Internal_Employee)
                            {
                                args.Add(string.Empty);
                            }
                            else
                            {
                                args.Add(sCompanyId);
                            }
                            args.RemoveAt(0);
                            args[1] = args[1].Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.DSD, (int)Wrench_Shared.CEnumerator.DSD.DSDListingForJobs, args);

                        }

                        if (iEnableProjSecurity == 1)
                        {
                            args = new List<string>();
                            args1 = new List<string>();

                            args.Add(sSQLVal.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args.Add(moBaton.msLoginName);

                            args1.Add(sSQL.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            args1.Add(moBaton.msLoginName);
                            if (iShowProjIndepDocs == 1)
                            {
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition, args1);
                            }
                            else if (iShowProjIndepDocs == 0)
                            {
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.FSD, (int)Wrench_Shared.CEnumerator.FSD.FSDRestrictCondition_with_projIndependentDocs, args1);
                            }
                        }
                        sqls.Add(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.MakeDistinct(sSQL, -1) + sFilterCondition, "COUNT(1) TOTAL_COUNT"));
                        break;
                    // For an object type with no case, sqls stays empty, so no query runs and
                    // NothingReturned is not overwritten.
                    default:
                        rc = CEnumerator.ReturnCode.NothingReturned;
                        break;
                }
                // The count itself is never read. A null dataset or one with no tables produces
                // message 25 and Failed, and any returned table produces Successful.
                if (sqls.Count > 0)
                {
                    ods2 = new System.Data.DataSet();
                    ods2 = oDBMgr.GetData(sqls, false);
                    if (ods2 == null || ods2.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.DSD, 25), string.Empty, -1, -1, string.Empty, 1);
                        rc = CEnumerator.ReturnCode.Failed;
                        return rc;
                    }

                    rc = CEnumerator.ReturnCode.Successful;
                }


            }
            catch (Exception ex)
            {
                // The exception is rethrown, so the caller gets the exception instead of a return
                // code. The finally block still runs as it leaves.
                rc = CEnumerator.ReturnCode.Failed;
                throw ex;
            }
            finally
            {
                // Ends the diagnosis started at the top on every exit, including the early returns
                // inside the switch and the rethrow. The locals are cleared afterwards.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiag = null;
                ods = null;
                oDBMgr = null;
                args = null;
                args1 = null;
                sqls = null;
                ods1 = null;
                ods2 = null;
                oTools = null;
                lsOrders = null;
            }

            // Reached after a normal pass. rc is Successful once the count query returns a table,
            // NothingReturned for an unknown object type, and Failed when no query was built.
            return rc;
        }
	
    }
}
