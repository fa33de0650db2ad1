/*
 * Validates a request to change the security settings on a genealogy entry before anything is
 * written, and escapes login names so they can be placed in quoted SQL text. The validator takes
 * an input DataSet and looks up the entry's object type by its GENO_KEY. It checks that a
 * non-admin caller holds that type's manage-security right. It then confirms that every listed
 * login and group exists and that every security id is defined for that type. Most checks add a
 * message to the shared moBaton message list and keep going, so one call can report several
 * problems, and the result is SUCCESS only when none failed.
 */
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.ProductStructure;
using static Wrench_Shared.CEnumerator.Project;
using static Wrench_Shared.CEnumerator.Task;

namespace PelvaNix
{
    public partial class CSecurity
    {

        #region "----- Private -----"

        /// <summary>
        /// Returns null unchanged. Otherwise it first doubles any placeholder token already in the
        /// value, then turns each single quote into two tokens. The order matters: replacing quotes
        /// first would get their inserted tokens doubled again, giving four tokens per quote. For
        /// example, O'Hara becomes O, two tokens, then Hara.
        /// </summary>
        private static string EscapeQuotedLiteral(string sValue)
        {
            const string sQuote = "*_NCS_SINGLE_QUOTES_*";
            if (sValue == null)
            {
                return sValue;
            }
            return sValue.Replace(sQuote, sQuote + sQuote).Replace("'", sQuote + sQuote);
        }

        /// <summary>
        /// Returns SUCCESS, or NO_ACTION when a check fails, an early exit is taken or an exception
        /// is caught. It expects INPUT_MAIN with at least one row, plus INPUT_USERS, INPUT_GROUPS
        /// and INPUT_SECURITY_DETAILS, and reads only the first INPUT_MAIN row. One CDBManager is
        /// created and reused for the genealogy, login and group queries.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageGenealogySecurity(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager dbMgr = null;
            CEnumerator.ReturnCode ret = CEnumerator.ReturnCode.NO_ACTION;

            CEnumerator.SecurityAccess enmRet = CEnumerator.SecurityAccess.NO_ACCESS;
            CSecurity oSecurity = null;
            DataSet oDs = null;
            DataSet oDsCount = null;
            List<string> arrOSQLParams = null;
            List<string> arrExMsgParams = null;
            string sSQL = String.Empty;
            string sLoginNames = string.Empty;
            string sGroupIDs = string.Empty;
            int iGenoKey = -1;
            int iObject = -1;
            int iInheritGenoKey = -1;
            int iSecID = -1;

            Boolean bSuccess = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                // At least four tables are required, but only INPUT_MAIN is checked by name here.
                // If one of the other tables is missing, indexing it throws and the call ends in
                // the catch block.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 2));
                }
                // Validate the input for data consistency
                if (ValidateDataManageGenealogySecurity(oDsInput) == CEnumerator.ReturnCode.NO_ACTION)
                {
                    // NO_ACTION from the data check stops here, and this method adds no message of
                    // its own; the finally block still logs the exit.
                    return ret;
                }

                // Validate Users and Groups count
                if (oDsInput.Tables["INPUT_USERS"].Rows.Count < 1 && oDsInput.Tables["INPUT_GROUPS"].Rows.Count < 1)
                {
                    // Having neither users nor groups is recorded, but the remaining checks still
                    // run.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USER, 25));
                    bSuccess = false;
                }

                // Get Module from Genealogy
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);

                // int.TryParse leaves 0 when GENO_KEY is not numeric, so the genealogy lookup then
                // runs with key 0.
                arrOSQLParams = new List<string>();
                arrOSQLParams.Add(iGenoKey.ToString());
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.FILE_MANAGEMENT, (int)CEnumerator.File.SQL.GET_GENEALOGY, arrOSQLParams), "OBJECT,PARENT_GENO_KEY");
                oDs = new DataSet();
                dbMgr = new CDBManager(ref moBaton);
                oDs = dbMgr.GetData(sSQL);
                if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USER, 273));
                    bSuccess = false;
                    // Without a genealogy row the object type is unknown, so the later checks
                    // cannot run and the method returns NO_ACTION.
                    return ret;
                }

                int.TryParse(oDs.Tables[0].Rows[0]["OBJECT"].ToString(), out iObject);


                CTools tools = new CTools(ref moBaton);
                oSecurity = new CSecurity(ref moBaton);
                // Validate if the user has Manage Security access from the Object (Doc/Task/Part/ProdStructure/Project)
                if (!tools.IsAdminUser(moBaton.msLoginName)) // if current user is not an admin user
                {
                    // Admin users skip this switch entirely. For each known object type, the
                    // caller's own manage-security right on this GENO_KEY is checked. Any other
                    // value sets WRITE_ACCESS, so no access failure is recorded for it.
                    switch (iObject)
                    {
                        case (int)CEnumerator.ObjectType.DOCUMENT:
                            enmRet = oSecurity.CheckGenealogySecurity(iGenoKey, CEnumerator.Document.Security.MANAGE_DOCUMENT_SECURITY, moBaton.msLoginName);
                            break;
                        case (int)CEnumerator.ObjectType.TASK:
                            enmRet = oSecurity.CheckGenealogySecurity(iGenoKey, CEnumerator.Task.Security.MANAGE_TASK_SECURITY, moBaton.msLoginName);
                            break;
                        case (int)CEnumerator.ObjectType.PART:
                            enmRet = oSecurity.CheckGenealogySecurity(iGenoKey, CEnumerator.Part.Security.MANAGE_PART_SECURITY, moBaton.msLoginName);
                            break;
                        case (int)CEnumerator.ObjectType.PRODUCT_STRUCTURE:
                            enmRet = oSecurity.CheckGenealogySecurity(iGenoKey, CEnumerator.ProductStructure.Security.MANAGE_PRODSTRUCTURE_SECURITY, moBaton.msLoginName);
                            break;
                        case (int)CEnumerator.ObjectType.PROJECT:
                            enmRet = oSecurity.CheckGenealogySecurity(iGenoKey, CEnumerator.Project.Security.MANAGE_PROJECT_SECURITY, moBaton.msLoginName);
                            break;
                        default:
                            enmRet = CEnumerator.SecurityAccess.WRITE_ACCESS;
                            break;
                    }

                    if (enmRet != CEnumerator.SecurityAccess.WRITE_ACCESS)
                    {
                        // Lacking write access sets the failure flag but adds no message here.
                        bSuccess = false;
                    }
                }

                //Get Inherit From GenoKey TO
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"].ToString().Length > 0 )
                {
                    // This block is reached only when the column holds non-empty text; a DBNull
                    // cell converts to an empty string and skips it. Text that does not parse
                    // leaves 0, which fails the check below, as does 0 or any negative number.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"].ToString(), out iInheritGenoKey);
                    if (iInheritGenoKey < 1) // Genokey should always be > 0
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 27));
                        bSuccess = false;
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_USERS") && oDsInput.Tables["INPUT_USERS"].Rows.Count > 0 )
                {
                    //Check that all logins exist
                    string[] logins = (from row in oDsInput.Tables["INPUT_USERS"].AsEnumerable()
                                       select "N*_NCS_SINGLE_QUOTES_*" + EscapeQuotedLiteral(row.Field<string>("LOGIN_NAME")) + "*_NCS_SINGLE_QUOTES_*").ToArray();
                    // Each login becomes N, the token, the escaped name, then the token again.
                    // Logins a and b therefore join as N+token+a+token,N+token+b+token, and this
                    // string fills the GET_LOGIN_COUNT template.
                    sLoginNames = string.Join(",", logins);

                    arrOSQLParams = new List<string>();
                    arrOSQLParams.Add(sLoginNames);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.USER, (int)CEnumerator.User.SQL.GET_LOGIN_COUNT, arrOSQLParams);
                    oDsCount = new DataSet();
                    oDsCount = dbMgr.GetData(sSQL);
                    // Distinct input names are counted and compared as text with the first cell of
                    // the count query, so duplicates count once. For example, rows alice, alice
                    // and bob give "2", and the query must return 2 for the check to pass.
                    if (!(from row in oDsInput.Tables["INPUT_USERS"].AsEnumerable() select row.Field<string>("LOGIN_NAME")).Distinct().ToArray().Length.ToString().Equals(oDsCount.Tables[0].Rows[0][0].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USER, 13));
                        bSuccess = false;
                    }

                }

                if (oDsInput.Tables.Contains("INPUT_GROUPS") && oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0)
                {
                    //Check that all groups exist
                    int[] groups = (from row in oDsInput.Tables["INPUT_GROUPS"].AsEnumerable()
                                    select row.Field<int>("GROUP_ID")).ToArray();
                    // Group ids are whole numbers and are joined unquoted, such as 4,7. A DBNull
                    // GROUP_ID makes Field<int> throw, and the catch block reports it.
                    sGroupIDs = string.Join(",", groups);

                    arrOSQLParams = new List<string>();
                    arrOSQLParams.Add(sGroupIDs);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.USER, (int)CEnumerator.User.SQL.GET_GROUP_COUNT, arrOSQLParams);
                    oDsCount = new DataSet();
                    oDsCount = dbMgr.GetData(sSQL);
                    // Uses the same distinct-count comparison as for logins: ids 4, 4 and 7 count
                    // as 2.
                    if (!(from row in oDsInput.Tables["INPUT_GROUPS"].AsEnumerable() select row.Field<int>("GROUP_ID")).Distinct().ToArray().Length.ToString().Equals(oDsCount.Tables[0].Rows[0][0].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USER, 258));
                        bSuccess = false;
                    }

                }

                // check security ids based on the Module
                for (int i = 0; i < oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Count; i++)
                {
                    // A non-numeric SECURITY_ID parses to 0, which is then tested against the enum
                    // like any other value. Each object type has its own enum and its own message.
                    // An unknown object type skips this check, in line with the WRITE_ACCESS
                    // default above.
                    int.TryParse(oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[i]["SECURITY_ID"].ToString(), out iSecID);
                    switch (iObject)
                    {
                        case (int)CEnumerator.ObjectType.DOCUMENT:
                            if (!Enum.IsDefined(typeof(CEnumerator.Document.Security), iSecID))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 178));
                                bSuccess = false;
                            }
                            break;
                        case (int)CEnumerator.ObjectType.TASK:
                            if (!Enum.IsDefined(typeof(CEnumerator.Task.Security), iSecID))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 179));
                                bSuccess = false;
                            }                            
                            break;
                        case (int)CEnumerator.ObjectType.PART:
                            if (!Enum.IsDefined(typeof(CEnumerator.Part.Security), iSecID))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 180));
                                bSuccess = false;
                            }
                            break;
                        case (int)CEnumerator.ObjectType.PRODUCT_STRUCTURE:
                            if (!Enum.IsDefined(typeof(CEnumerator.ProductStructure.Security), iSecID))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 181));
                                bSuccess = false;
                            }
                            break;
                        case (int)CEnumerator.ObjectType.PROJECT:
                            if (!Enum.IsDefined(typeof(CEnumerator.Project.Security), iSecID))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 182));
                                bSuccess = false;
                            }
                            break;
                    }
                }

                if (bSuccess)
                {
                    // This is reached only when every check left bSuccess true; otherwise ret
                    // stays NO_ACTION.
                    ret = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception e)
            {
                // Any exception, including a missing table or column, becomes system message 1
                // carrying the exception text, and ret stays NO_ACTION.
                arrExMsgParams = new List<string>();
                arrExMsgParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 1, arrExMsgParams));
            }
            finally
            {
                // This runs on every exit path, including the early returns, and pairs with the
                // ENTER diagnosis at the start.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                dbMgr = null;
                enmRet = CEnumerator.SecurityAccess.NO_ACCESS;
                oSecurity = null;
                oDs = null;
                oDsCount = null;
                arrOSQLParams = null;
                arrExMsgParams = null;
            }
            return ret;
        }
#endregion
    }
}
