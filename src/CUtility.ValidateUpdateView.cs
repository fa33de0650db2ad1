/*
 * Validates a request to update a saved view, or to add user defaults to it, before the update is
 * applied. It returns PASS only if every check passes; otherwise it returns DATA_ERROR and adds
 * messages to moBaton. Missing input, a view that cannot be found and ownership or permission
 * failures stop the checks at once. Later checks record a failure in bValid and keep going, so one
 * call can report several problems. The stored view row read from the view index supplies the
 * module, object type and sub category that later checks use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region "Business Rule Validations"

        private CEnumerator.ReturnCode ValidateUpdateView(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics;
            CEnumerator.ReturnCode enRet;
            CDBManager oDB;
            CTools oTools;
            DataSet oDsUserDefaultsAdd;
            DataSet oDsSQLParmCount;
            DataSet oDsViewCreatedBy;
            DataSet oDSUserLoginExists;
            List<string> oSQLParms;
            List<string> oMessagePatterns;
            string sViewCreatedBy;
            int iFileID;
            int iTryParseObject;
            int iTryParseObjectType;
            int iTryParseAccessibility;
            int iTryParseModule;
            bool bValid;

            // The START diagnosis here is paired with the END in the finally block, which runs on
            // every path, including the early returns.
            oDiagnostics = new CDiagnostics(ref moBaton);
            // The result starts as DATA_ERROR and is changed only at the end, so every early
            // return and every exception reports failure.
            enRet = CEnumerator.ReturnCode.DATA_ERROR;
            oDB = null;
            oTools = null;
            oDsViewCreatedBy = null;
            oDSUserLoginExists = null;
            oDsSQLParmCount = null;
            oDsUserDefaultsAdd = null;
            oSQLParms = null;
            oMessagePatterns = null;
            sViewCreatedBy = string.Empty;
            iFileID = -1;
            iTryParseObject = -1;
            iTryParseObjectType = -1;
            iTryParseAccessibility = -1;
            iTryParseModule = -1;
            bValid = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDB = new CDBManager(ref moBaton);

                // All later reads use row 0 of INPUT_MAIN, so a null DataSet, a missing table or
                // an empty table is rejected with UTILITIES message 2.
                if (oDsInput == null
                    || oDsInput.Tables.Contains("INPUT_MAIN") == false
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 2), "",
                        CEnumerator.ReturnCode.DATA_ERROR);
                    return enRet;
                }

                // Field-level checks are delegated to ValidateDataUpdateView. Any result other
                // than PASS stops here, and this method adds no message of its own.
                if (ValidateDataUpdateView(oDsInput) != CEnumerator.ReturnCode.PASS)
                {
                    return enRet;
                }

                //obtain view data to be used to validate information on the view
                oDSUserLoginExists = new DataSet();
                oMessagePatterns = new List<string>();
                oMessagePatterns.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_ID"].ToString());
                // Loads the stored view by VIEW_ID with UTILITIES query 6. Its CREATED_BY,
                // ACCESSIBILITY, MODULE, OBJECT_TYPE and OBJECT_SUB_CATEGORY are used below.
                oDSUserLoginExists = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 6, oMessagePatterns)); //from view index

                // No row means the view does not exist, which is reported with message 219.
                // Nothing after this can run without that row.
                if (oDSUserLoginExists == null || oDSUserLoginExists.Tables.Count < 1 || oDSUserLoginExists.Tables[0].Rows.Count < 1)
                {
                    bValid = false;
                    moBaton.Messages.Add(
                        CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 219), "",
                        CEnumerator.ReturnCode.DATA_ERROR);
                    return enRet;
                }

                sViewCreatedBy = oDSUserLoginExists.Tables[0].Rows[0]["CREATED_BY"].ToString();
                // If ACCESSIBILITY or MODULE does not parse, TryParse leaves 0 in the target, and
                // that 0 is what later comparisons and isValidObject receive.
                Int32.TryParse(oDSUserLoginExists.Tables[0].Rows[0]["ACCESSIBILITY"].ToString(), out iTryParseAccessibility);
                Int32.TryParse(oDSUserLoginExists.Tables[0].Rows[0]["MODULE"].ToString(), out iTryParseModule);

                //no user defaults to add means the view itself is being updated
                if (oDsInput.Tables.Contains("INPUT_VIEW_USER_DEFAULTS_ADD") == false
                    || oDsInput.Tables["INPUT_VIEW_USER_DEFAULTS_ADD"].Rows.Count < 1)
                {
                    // The ownership rule applies only to updates of the view itself. A caller who
                    // is not the creator, compared by exact string, is refused on a private view
                    // with message 91. On any other view they must be an admin user, or message 54
                    // is added.
                    if (sViewCreatedBy != moBaton.msLoginName)
                    {
                        if (iTryParseAccessibility == (int)CEnumerator.Utilities.ViewAccessibility.PRIVATE_VIEW)
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 91), "",
                                CEnumerator.ReturnCode.DATA_ERROR);
                            return enRet;
                        }
                        else
                        {
                            // CTools is created lazily, only when the admin check is actually
                            // reached.
                            if (oTools == null)
                            {
                                oTools = new CTools(ref moBaton);
                            }

                            if (oTools.IsAdminUser(moBaton.msLoginName) == false)
                            {
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 54, null), "",
                                    CEnumerator.ReturnCode.DATA_ERROR);
                                return enRet;
                            }
                        }
                    }
                }

                // USAGE is compared as text against the integer value of EXISTING_DOCUMENT. The
                // check runs only when FILE_ID is non-empty.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USAGE"].ToString().Equals(((int)CEnumerator.Utilities.ViewUsage.EXISTING_DOCUMENT).ToString())
                    && oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString().Length > 0)
                {
                    oDB = new CDBManager(ref moBaton);
                    oDsSQLParmCount = new DataSet();
                    // A non-numeric FILE_ID parses to 0, so the count below then searches for
                    // FILE_ID 0.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileID);
                    CSQLManager.MakeParm(ref oDsSQLParmCount, "FILE_ID", CEnumerator.DBManager.DataTypes.NUMBER,
                        iFileID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsSQLParmCount, "DOC_TYPE", CEnumerator.DBManager.DataTypes.NUMBER,
                        ((int)CEnumerator.FileManager.DocumentTypes.LINK_TO_EXISTING).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    // Any FILE_INDEX row with this FILE_ID and a DOC_TYPE of LINK_TO_EXISTING adds
                    // message 280. Checking continues after this.
                    if (oDB.GetRowCount("FILE_INDEX", "FILE_ID", oDsSQLParmCount) != 0)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 280), "",
                            CEnumerator.ReturnCode.DATA_ERROR);
                        bValid = false;
                    }
                }

                // The name check runs only when a new VIEW_NAME is supplied. Query 66 receives the
                // trimmed name, the stored view's module, object type and sub category, and the
                // view's own ID, in that order.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_NAME"].ToString().Length > 0)
                {
                    oSQLParms = new List<string>();
                    oDsViewCreatedBy = new DataSet();
                    oSQLParms.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_NAME"].ToString().Trim());
                    oSQLParms.Add(oDSUserLoginExists.Tables[0].Rows[0]["MODULE"].ToString());
                    oSQLParms.Add(oDSUserLoginExists.Tables[0].Rows[0]["OBJECT_TYPE"].ToString());
                    oSQLParms.Add(oDSUserLoginExists.Tables[0].Rows[0]["OBJECT_SUB_CATEGORY"].ToString());
                    oSQLParms.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_ID"].ToString());

                    oDsViewCreatedBy = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.UTILITIES, 66, oSQLParms)); //from view index
                    if (oDsViewCreatedBy != null
                        && oDsViewCreatedBy.Tables.Count > 0
                        && oDsViewCreatedBy.Tables[0].Rows.Count > 0)
                    {
                        oMessagePatterns = new List<string>();
                        // Only the first returned row's accessibility decides which conflict rule
                        // applies. This overwrites the value parsed from the stored view.
                        Int32.TryParse(oDsViewCreatedBy.Tables[0].Rows[0]["ACCESSIBILITY"].ToString(), out iTryParseAccessibility);

                        // A clash with a system default view always fails, with message 338 naming
                        // the view and the user name of the view's creator.
                        if (iTryParseAccessibility == (int)CEnumerator.Utilities.ViewAccessibility.SYSTEM_DEFAULT)
                        {
                            oMessagePatterns.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_NAME"].ToString().Trim());
                            oMessagePatterns.Add(oDsViewCreatedBy.Tables[0].Rows[0]["CREATED_BY_USER_NAME"].ToString());
                            bValid = false;
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 338, oMessagePatterns), "",
                                CEnumerator.ReturnCode.DATA_ERROR);
                        }
                        else if (iTryParseAccessibility == (int)CEnumerator.Utilities.ViewAccessibility.PRIVATE_VIEW)
                        {
                            // A clash with a private view fails only if some returned row was
                            // created by the current login. Apostrophes are doubled so the login
                            // fits inside the quoted Select filter, and a null login is matched as
                            // an empty string.
                            if (oDsViewCreatedBy.Tables[0].Select("CREATED_BY = '" + (moBaton.msLoginName ?? string.Empty).Replace("'", "''") + "'").Length != 0)
                            {
                                oMessagePatterns.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VIEW_NAME"].ToString().Trim());
                                oMessagePatterns.Add(moBaton.sUserName);
                                bValid = false;
                                moBaton.Messages.Add(
                                    CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 339, oMessagePatterns), "",
                                    CEnumerator.ReturnCode.DATA_ERROR);
                            }
                        }
                    }
                }

                // Accessibility is checked only when supplied. The test passes if any INPUT_MAIN
                // row's ACCESSIBILITY text equals the integer text of some ViewAccessibility
                // value, and fails with message 282 if none does.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESSIBILITY"].ToString().Length > 0)
                {
                    bool bInputRowsWithValidAccessibility;

                    bInputRowsWithValidAccessibility =
                        (oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Any(row =>
                            Enum.GetValues(typeof(CEnumerator.Utilities.ViewAccessibility)).Cast<int>().Select(val => val.ToString())
                            .ToArray().Contains(row.Field<string>("ACCESSIBILITY")) == true));

                    if (bInputRowsWithValidAccessibility == false)
                    {
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 282), "",
                            CEnumerator.ReturnCode.DATA_ERROR);
                        bValid = false;
                    }
                }

                // The following checks apply only when user defaults are being added.
                if (oDsInput.Tables.Contains("INPUT_VIEW_USER_DEFAULTS_ADD") == true
                    && oDsInput.Tables["INPUT_VIEW_USER_DEFAULTS_ADD"].Rows.Count > 0)
                {
                    //duplicate login check
                    if (oDsInput.Tables["INPUT_VIEW_USER_DEFAULTS_ADD"].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).Distinct().Count().ToString()
                        .Equals(oDsInput.Tables["INPUT_VIEW_USER_DEFAULTS_ADD"].AsEnumerable().Select(row => row).Count().ToString()) == false)
                    {
                        oMessagePatterns = new List<string>();
                        oMessagePatterns.Add("login name(s)");
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 298, null), "",
                            CEnumerator.ReturnCode.DATA_ERROR);
                        bValid = false;
                    }

                    oSQLParms = new List<string>();
                    oDsUserDefaultsAdd = new DataSet();
                    //creating sql string
                    oSQLParms.Add(string.Join(",", oDsInput.Tables["INPUT_VIEW_USER_DEFAULTS_ADD"].AsEnumerable().Select(row =>
                        "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*").ToArray()));

                    // Each row's OBJECT_ID is checked against the stored view's object type and
                    // module. Every failing row adds its own message 287, so the message can
                    // appear more than once.
                    for (int iRow = 0; iRow < oDsInput.Tables["INPUT_VIEW_USER_DEFAULTS_ADD"].Rows.Count; iRow++)
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_VIEW_USER_DEFAULTS_ADD"].Rows[iRow]["OBJECT_ID"].ToString(), out iTryParseObject);
                        Int32.TryParse(oDSUserLoginExists.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iTryParseObjectType);

                        if (isValidObject(iTryParseObject, iTryParseObjectType, iTryParseModule) == false)
                        {
                            moBaton.Messages.Add(
                                CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 287, null), "",
                                CEnumerator.ReturnCode.DATA_ERROR);
                            bValid = false;
                        }
                    }

                    // Looks up the listed logins. If fewer rows come back than there are distinct
                    // names, compared without regard to case, at least one login is unknown. For
                    // example, three distinct names but only two rows found gives LOGIN message
                    // 18.
                    oDsUserDefaultsAdd = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.LOGIN, 8, oSQLParms));
                    if (oDsUserDefaultsAdd == null || oDsUserDefaultsAdd.Tables.Count < 1
                        || oDsUserDefaultsAdd.Tables[0].Rows.Count < oDsInput.Tables["INPUT_VIEW_USER_DEFAULTS_ADD"].AsEnumerable()
                            .Select(row => row.Field<string>("LOGIN_NAME")).Distinct(StringComparer.OrdinalIgnoreCase).Count())
                    {
                        bValid = false;
                        oMessagePatterns = new List<string>();
                        oMessagePatterns.Add("login name(s)");
                        moBaton.Messages.Add(
                            CMsgManager.GetMessage(CEnumerator.Modules.LOGIN, 18), "",
                            CEnumerator.ReturnCode.DATA_ERROR);
                    }
                }

                // PASS is set only here, after every accumulated check has left bValid true.
                if (bValid == true)
                {
                    enRet = CEnumerator.ReturnCode.PASS;
                }

            }
            catch (Exception oException)
            {
                // Any exception is reported as UTILITIES message 1 with the exception text, and
                // the method still returns DATA_ERROR.
                oMessagePatterns = new List<string>();
                oMessagePatterns.Add(oException.Message);
                moBaton.Messages.Add(
                    CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES, 1, oMessagePatterns), "",
                    CEnumerator.ReturnCode.DATA_ERROR);
            }
            finally
            {
                // Records the END diagnosis and releases the references, whichever path ended the
                // validation.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDB = null;
                oDsSQLParmCount = null;
                oDSUserLoginExists = null;
                oDsViewCreatedBy = null;
                oDsUserDefaultsAdd = null;
                oSQLParms = null;
                oMessagePatterns = null;
                oTools = null;
            }

            // Reached after the try completes or an exception is caught; the early returns inside
            // the try leave before this line.
            return enRet;
        }
        #endregion
    }
}
