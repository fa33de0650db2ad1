/*
 * Validates and saves a login's view visibility and accessibility settings, and builds the view
 * details result set for a module and object type, as part of CUtility. ManageViewVisibility first
 * runs ValidateManageViewVisibility, which runs ValidateDataManageViewVisibility and then database
 * checks. It then queues one accessibility statement and one VIEW_USER_VISIBILITY statement per
 * input row, and runs them all in a single ExecuteSQL call. GetViewDetails fills in a missing
 * module and object type from the view id, runs two batches of VIEWMANAGER SQL templates, and
 * merges their tables into an output DataSet. In that output, table 0 lists views and table 1
 * holds the default view. All three methods share moBaton: they add messages to moBaton.Messages
 * and read the login name from moBaton.msLoginName.
 */
namespace PelvaNix
{
    #region USING DIRECTIVES

    using Microsoft.Exchange.WebServices.Data;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;
    using System.Web.Configuration;
    using System.Web.Services.Description;
    using Wrench_DataContract;
    using Wrench_Shared;

    #endregion USING DIRECTIVES

    public partial class CUtility
    {
        #region ValidateManageViewVisibility

        /// <summary>
        /// Checks a visibility update request and returns SUCCESS only when every check passes.
        /// After the structural check and ValidateDataManageViewVisibility, the business checks do
        /// not return early. Each failing check adds its own BIZLOGIC message and clears
        /// bIsValidated, so the caller gets all problems from one call. Any exception is caught and
        /// reported as message 1 with the exception text, and the result is FAIL.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageViewVisibility(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Starts as FAIL, and only the final bIsValidated check turns it into SUCCESS, so
            // every early return and the catch path report FAIL.
            Wrench_Shared.CEnumerator.ReturnCode oRetCode = Wrench_Shared.CEnumerator.ReturnCode.FAIL;
            Wrench_Utilities.CDBManager oDBManager = null;
            DataSet oDS = null;
            List<string> oParams = null;
            List<string> oSQL = null;
            string sColumns = string.Empty;
            string sViewIds = string.Empty;
            int iObjectId = -1;
            int iObjectType = -1;
            int iModule = -1;
            // Each business check below can clear this flag, and nothing sets it back to true.
            bool bIsValidated = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTERING);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // Without an INPUT_MAIN row there is nothing to validate. This return still runs
                // the finally block, so the exit diagnosis is logged.
                if ((oDsInput == null) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                        2, null, 1), "", -1, -1, "", 1, null,
                        Wrench_Shared.CEnumerator.MessageType.BIZLOGIC, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL, null);
                    return oRetCode;
                }

                // Starts resource level validations.
                if (ValidateDataManageViewVisibility(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    // No message is added here. A failing resource-level check ends validation
                    // before any business check runs.
                    return oRetCode;
                }

                // Starts business level validations.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESSIBILITY"].ToString().Length > 0 && !oDsInput.Tables["INPUT_MAIN"].AsEnumerable().Any(row => Enumerable.Cast<int>(Enum.GetValues(typeof(Wrench_Shared.CEnumerator.Utilities.ViewAccessibility)))
                .Select(val => val).ToArray().Contains(row.Field<int>("ACCESSIBILITY"))))
                {
                    // Reached when row 0 has a non-empty ACCESSIBILITY and no INPUT_MAIN row holds
                    // an int equal to one of the ViewAccessibility enum values. An empty
                    // ACCESSIBILITY skips this check, and ManageViewVisibility then uses template
                    // 2008 instead of 2011. Field<int> needs ACCESSIBILITY stored as an int
                    // column; otherwise the cast throws and the catch reports FAIL.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                            220, null, 1), "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.BIZLOGIC, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL, null);
                    bIsValidated = false;
                }

                // Validate view IDs.
                sViewIds = string.Join(",", oDsInput.Tables["INPUT_VIEW_USER_VISIBILITY"].AsEnumerable().Select(row => row.Field<int>("VIEW_ID")));

                // sViewIds is a comma list such as "5,9,9", built from every
                // INPUT_VIEW_USER_VISIBILITY row with duplicates kept. With no rows it is empty,
                // and all view checks, including the object check, are skipped.
                if (sViewIds.Length > 0)
                {
                    oDS = new DataSet();
                    oSQL = new System.Collections.Generic.List<string>();
                    oSQL.Add(sViewIds);
                    // SQL template 6 receives the id list as its single parameter. The checks
                    // below read MODULE and OBJECT_TYPE from the rows it returns.
                    oDS = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                        6, oSQL), false);

                    // No rows means none of the listed views was found.
                    if ((oDS == null) || ((oDS.Tables.Count) < 1) || (oDS.Tables[0].Rows.Count < 1))
                    {
                        bIsValidated = false;
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                            219, null, 1), "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.BIZLOGIC, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL, null);
                    }

                    // Validate that no duplicate view ids are sent to the sp.
                    if (!oDsInput.Tables["INPUT_VIEW_USER_VISIBILITY"].AsEnumerable().Select(row => row.Field<int>("VIEW_ID")).Distinct().ToArray().Length.ToString().Equals(oDS.Tables[0].Rows.Count.ToString()))
                    {
                        // Compares the number of distinct input ids with the number of rows
                        // returned. Input 5,9,9 gives 2 distinct ids, so a result of 2 rows passes
                        // and 1 row fails. Both counts are turned into strings before comparing,
                        // which gives the same outcome as comparing the integers.
                        bIsValidated = false;
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                            297, null, 1), "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.BIZLOGIC, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL, null);
                    }

                    // Validate if the view IDs are from same module.
                    if (oDS.Tables[0].AsEnumerable().Select(row => row.Field<int>("MODULE")).Distinct().ToArray().Length > 1)
                    {
                        // All listed views must share one MODULE. For example, MODULE values 3 and
                        // 3 pass, while 3 and 4 add message 291.
                        bIsValidated = false;
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                            291, null, 1), "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.BIZLOGIC, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL, null);
                    }

                    // Validate if the view IDs are from same Object Type.
                    if (oDS.Tables[0].AsEnumerable().Select(row => row.Field<int>("OBJECT_TYPE")).Distinct().ToArray().Length > 1)
                    {
                        // The same rule applied to OBJECT_TYPE, reported as message 284.
                        bIsValidated = false;
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                            284, null, 1), "", -1, -1, "", 1, null,
                            Wrench_Shared.CEnumerator.MessageType.BIZLOGIC, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL, null);
                    }

                    // TryParse leaves iObjectId at 0 when OBJECT_ID is empty or not a number, and
                    // 0 skips the object check below.
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);

                    if (iObjectId > 0)
                    {
                        // Module and object type come from the first returned row only. When the
                        // two checks above passed, that row stands for every listed view.
                        Int32.TryParse(oDS.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                        Int32.TryParse(oDS.Tables[0].Rows[0]["MODULE"].ToString(), out iModule);

                        // A false result from isValidObject for this id, object type and module
                        // adds message 287.
                        if (!isValidObject(iObjectId, iObjectType, iModule))
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                                287, null, 1), "", -1, -1, "", 1, null,
                                Wrench_Shared.CEnumerator.MessageType.BIZLOGIC, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL, null);
                            bIsValidated = false;
                        }
                    }
                }

                if (bIsValidated)
                {
                    oRetCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception oException)
            {
                // Exceptions become message 1 carrying the exception text. oRetCode is still FAIL
                // at this point.
                oParams = new System.Collections.Generic.List<string>();
                oParams.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                    1, oParams, 1), "", -1, -1, "", 1, null,
                    Wrench_Shared.CEnumerator.MessageType.BIZLOGIC, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL, null);
            }
            finally
            {
                // Runs on every exit, including the early returns, so each ENTERING diagnosis is
                // paired with an EXITING one.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXITING);
                oDiagnostics = null;
                oDBManager = null;
                oDS = null;
                oSQL = null;
                oParams = null;
            }

            return oRetCode;
        }

        #endregion ValidateManageViewVisibility

        #region ManageViewVisibility

        /// <summary>
        /// Method to update view accessiblity and visibility settings.
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns></returns>
        public Wrench_Shared.CEnumerator.ReturnCode ManageViewVisibility(DataSet oDsInput)
        {
            // Validates the request, then builds one batch of statements. The first is a template
            // chosen by whether ACCESSIBILITY is given, followed by one VIEW_USER_VISIBILITY
            // statement per input row, and ExecuteSQL runs them together. Returns SUCCESS only
            // when ExecuteSQL reports SUCCESS; validation failures and exceptions return FAIL,
            // with messages left in moBaton.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oRetCode = Wrench_Shared.CEnumerator.ReturnCode.FAIL;
            Wrench_Utilities.CDBManager oDBManager = null;
            List<string> oParams = null;
            List<string> oSQL = null;
            DataSet oDS = null;
            int iObjectId = -1;
            Wrench_Utilities.CTools oTools = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTERING);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oTools = new Wrench_Utilities.CTools(ref moBaton);

                // Same structural check as in ValidateManageViewVisibility. It makes the method
                // fail on a missing INPUT_MAIN row before any other work.
                if ((oDsInput == null) || (oDsInput.Tables.Count < 1) || (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                        2, null, 1), "", -1, -1, "", 1, null,
                        Wrench_Shared.CEnumerator.MessageType.BIZLOGIC, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL, null);
                    return oRetCode;
                }

                // Starts resource level validations.
                if (ValidateManageViewVisibility(oDsInput) != Wrench_Shared.CEnumerator.ReturnCode.SUCCESS)
                {
                    // Validation has already added its messages to moBaton, so this return adds
                    // none.
                    return oRetCode;
                }

                // An empty or unparsable OBJECT_ID leaves 0 here, which is treated as no object
                // and becomes -1 in the SQL below.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);

                oParams = new System.Collections.Generic.List<string>();

                oSQL = new List<string>();

                // Parameters go in a fixed order: login name, then the object id comparison, then
                // ACCESSIBILITY when present. Template 2011 therefore receives three parameters
                // and 2008 receives two.
                oParams.Add(moBaton.msLoginName);

                if (iObjectId > 0)
                {
                    // The object id is passed as a comparison fragment. OBJECT_ID 12 becomes " =
                    // 12", and no object becomes " =-1".
                    oParams.Add(" = " + iObjectId.ToString());
                }
                else
                {
                    oParams.Add(" =-1");
                }

                // A non-empty ACCESSIBILITY selects template 2011 with the value appended, and an
                // empty one selects 2008. Either way this statement is the first entry in oSQL.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESSIBILITY"].ToString().Length > 0)
                {
                    oParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACCESSIBILITY"].ToString());

                    oSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                        2011, oParams));
                }
                else
                {
                    oSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                        2008, oParams));
                }

                // Update view's user visibility and/or group visibility. Formation of sql happens in bl.
                for (int i = 0; i < oDsInput.Tables["INPUT_VIEW_USER_VISIBILITY"].Rows.Count; i++)
                {
                    // A fresh parameter DataSet is made for each row, so the VIEW_ID, LOGIN_NAME
                    // and OBJECT_ID conditions of one row do not carry into the next statement.
                    oDS = new DataSet();

                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "VIEW_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT,
                        oDsInput.Tables["INPUT_VIEW_USER_VISIBILITY"].Rows[i]["VIEW_ID"].ToString(),
                        Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING,
                        moBaton.msLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                    if (iObjectId > 0)
                    {
                        // OBJECT_ID is passed as a STRING parameter holding the raw input text,
                        // while the branch itself tested the parsed integer. The value -1 stands
                        // for no object, matching the first statement.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                    }
                    else
                    {
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING,
                    "-1", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                    }

                    // GetSQL builds the statement for VIEW_USER_VISIBILITY from the parameter
                    // DataSet. For two input rows with VIEW_ID 5 and 9, oSQL ends up with three
                    // statements.
                    oSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL("VIEW_USER_VISIBILITY",
                        oDS));
                }

                // Execute the manage view visibility sql
                if ((oSQL.Count > 0) && (oDBManager.ExecuteSQL(oSQL) == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS))
                {
                    // Success depends on the single ExecuteSQL call over the whole batch. oSQL
                    // always holds at least the accessibility statement here.
                    oRetCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception oException)
            {
                // Exceptions become message 1 with the exception text, and the method returns
                // FAIL.
                oParams = new System.Collections.Generic.List<string>();
                oParams.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                    1, oParams, 1), "", -1, -1, "", 1, null,
                    Wrench_Shared.CEnumerator.MessageType.BIZLOGIC, null, Wrench_Shared.CEnumerator.ReturnCode.FAIL, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXITING);
                oDiagnostics = null;
                oDBManager = null;
                oParams = null;
                oSQL = null;
                oDS = null;
            }

            return oRetCode;
        }

        #endregion ManageViewVisibility

        /// <summary>
        /// Builds the view details result for a module, object type and usage, optionally narrowed
        /// to one view, one object and one object sub category. A positive iViewId with a negative
        /// module or object type has those values, and iUsage, replaced from the view's own row. A
        /// non-positive iViewId needs a non-negative module and object type and a view id of
        /// exactly 0. There is no catch block, so NucleusException and other exceptions reach the
        /// caller after finally logs the exit diagnosis.
        /// </summary>
        public DataSet GetViewDetails(int iModule, int iObjectType, int iViewId, int iObjectId,
            int iUsage, int iObjectSubCategory = -1)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            DataSet oDSV = null;
            DataSet oDSOut = null;
            DataSet oDS = null;
            DataSet oDSUserVisibility = null;
            // Holds rows picked by a filter expression before CopyToDataTable turns them into a
            // table. DataTable.Select returns an empty array, not null, when nothing matches.
            DataRow[] sDRC = null;
            List<string> oParams = null;
            string sSQL = string.Empty;
            List<string> oSQLS = null;
            int iUserId = -1;
            DataTable oDTMyView = null;
            DataSet oDSMyViewVisibility = null;
            DataTable oDTViewFieldModuleCriteria = null;
            DataSet oDSViewCriteriaMap = null;
            // Supplies the language-specific VIEW_NAME field name passed to several templates
            // below.
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            String viewContentResult = String.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTERING);

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // START-15 Validations for incoming parameters.
                if (iViewId > 0)
                {
                    if ((iModule < 0) || (iObjectType < 0))
                    {
                        oDS = new DataSet();
                        oParams = new System.Collections.Generic.List<string>();
                        oParams.Add(iViewId.ToString());
                        // Template 6 is cut down by FilterFields to MODULE, OBJECT_TYPE and USAGE
                        // before it runs.
                        sSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                                6, oParams), "MODULE,OBJECT_TYPE,USAGE");
                        oDS = oDBManager.GetData(sSQL, false);

                        if ((oDS != null) && (oDS.Tables.Count > 0) && (oDS.Tables[0].Rows.Count > 0))
                        {
                            Int32.TryParse(oDS.Tables[0].Rows[0]["MODULE"].ToString(), out iModule);
                            Int32.TryParse(oDS.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                            // iUsage is overwritten here too, even when the caller passed a value.
                            Int32.TryParse(oDS.Tables[0].Rows[0]["USAGE"].ToString(), out iUsage);
                        }
                        else
                        {
                            // A view id with no matching row raises message 2 as a
                            // NucleusException.
                            throw new Wrench_Shared.NucleusException(
                                Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                                    2, null, 1));
                        }
                    }
                }
                else if ((iModule < 0) || (iObjectType < 0) || (iViewId < 0))
                {
                    throw new Wrench_Shared.NucleusException(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER,
                            2, null, 1));
                }

                // End-15 Validations for incoming parameters.

                // START-16 Get details of View.
                oDSV = new DataSet();
                // View filters are passed as SQL comparison fragments. iViewId 42 becomes "=+42"
                // and 0 becomes ">-1"; iObjectId 7 becomes "=+7" and 0 or less becomes ">=-1". An
                // iObjectSubCategory of 3 becomes " = 3" and -1 becomes ">=-1". The same encoding
                // is repeated for each template below.
                oParams = new System.Collections.Generic.List<string>();

                oParams.Add(iModule.ToString());
                oParams.Add(iObjectType.ToString());
                oParams.Add(moBaton.msLoginName);
                if(iViewId > 0)
                {
                    oParams.Add("=" + "+" + iViewId.ToString());
                } else
                {
                    oParams.Add(">-1");
                }
                if (iObjectId > 0)
                {
                    oParams.Add("=" + "+" + iObjectId.ToString());
                }
                else
                {
                    oParams.Add(">=-1");
                }
                oParams.Add(iUsage.ToString());
                if (iObjectSubCategory > -1)
                {
                    oParams.Add(" = " + iObjectSubCategory.ToString());
                }
                else
                {
                    oParams.Add(">=-1");
                }
                // Get language specific FV.
                oParams.Add(oTools.GetLanguageSpecificField("VIEW_NAME"));
                // iViewId is also passed in plain form as the last parameter of template 4, after
                // the language-specific VIEW_NAME field.
                oParams.Add(iViewId.ToString());
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER, 4, oParams);

                oSQLS = new System.Collections.Generic.List<string>();
                // Later steps read oDSV's tables by index in the order the statements are queued,
                // one table per statement. That is template 4 at index 0, 65 at 1, 81 at 2, 115 at
                // 3 and 198 at 4, so keep this order when adding or moving a query.
                oSQLS.Add(sSQL);

                // Gets list of views accessibilty types for given module, objecttype, usage, (object subcategory).
                oParams = new System.Collections.Generic.List<string>();

                oParams.Add(iModule.ToString());
                oParams.Add(iObjectType.ToString());
                oParams.Add(moBaton.msLoginName);
                oParams.Add(iUsage.ToString());
                if (iObjectSubCategory > -1)
                {
                    oParams.Add(" = " + iObjectSubCategory.ToString());
                }
                else
                {
                    oParams.Add(">=-1");
                }

                // Template 65 takes the same filters as template 4, minus the view id, object id
                // and name parameters.
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER, 65, oParams);
                oSQLS.Add(sSQL);
                
                // View Access (Viewer - All users, Group, and Individual) details based on login_name.
                oParams = new System.Collections.Generic.List<string>();

                oParams.Add(iModule.ToString());
                oParams.Add(iObjectType.ToString());
                oParams.Add(moBaton.msLoginName);
                oParams.Add(iUsage.ToString());
                if (iObjectSubCategory > -1)
                {
                    oParams.Add(" = " + iObjectSubCategory.ToString());
                }
                else
                {
                    oParams.Add(">=-1");
                }

                // Template 81 takes exactly the parameters of template 65.
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER, 81, oParams);
                oSQLS.Add(sSQL);

                // View user visibility and group visibility details from the latest user group code (for login name).
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                oDSUserVisibility = new DataSet();

                // Looks up GROUP_CODE in USERS_IN_GROUP for this login with IS_PRIMARY = 1 and
                // stores it in iUserId. From here on iUserId holds that group code, which
                // templates 115, 192 and 193 use.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSUserVisibility, "LOGIN_NAME",
                    Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName,
                    Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDSUserVisibility, "IS_PRIMARY",
                    Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, "1",
                    Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUALS);

                // A FAIL return from the lookup raises ACCHANDLRMASTER message 237 as a
                // NucleusException.
                if (((int)oDBManager.GetFieldValue<int>("USERS_IN_GROUP", "GROUP_CODE", ref iUserId, oDSUserVisibility)) == (int)Wrench_Shared.CEnumerator.ReturnCode.FAIL)
                {
                    throw new Wrench_Shared.NucleusException(
                        Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ACCHANDLRMASTER,
                            237, null, 1));
                }

                oParams = new System.Collections.Generic.List<string>();

                // Template 115 takes object type before module, unlike the other templates here.
                oParams.Add(iObjectType.ToString());
                oParams.Add(iModule.ToString());
                if (iObjectId > 0)
                {
                    // The group code and object id filters are appended as AND clauses only when
                    // iObjectId is positive. Otherwise both slots are empty strings, so template
                    // 115 always receives seven parameters.
                    oParams.Add(" AND VUG.GROUP_CODE = " + iUserId.ToString());
                    oParams.Add(" AND OBJECT_ID = " + iObjectId.ToString());
                }
                else
                {
                    oParams.Add(string.Empty);
                    oParams.Add(string.Empty);
                }

                if (iViewId > 0)
                {
                    // iViewId 42 adds " AND VUG.VIEW_ID = 42", while 0 adds nothing.
                    oParams.Add(" AND VUG.VIEW_ID = " + iViewId.ToString());
                }
                else
                {
                    oParams.Add(string.Empty);
                }

                // Get language specific FV.
                oParams.Add(oTools.GetLanguageSpecificField("VIEW_NAME"));
                oParams.Add(iViewId.ToString());

                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER, 115, oParams);
                oSQLS.Add(sSQL);

                oParams = new System.Collections.Generic.List<string>();

                oParams.Add(iModule.ToString());
                oParams.Add(iObjectType.ToString());
                oParams.Add(moBaton.msLoginName);
                if (iViewId > 0)
                {
                    oParams.Add("=" + "+" + iViewId.ToString());
                }
                else
                {
                    oParams.Add(">-1");
                }
                if (iObjectId > 0)
                {
                    oParams.Add("=" + "+" + iObjectId.ToString());
                }
                else
                {
                    oParams.Add(">=-1");
                }
                oParams.Add(iUsage.ToString());
                if (iObjectSubCategory > -1)
                {
                    oParams.Add(" = " + iObjectSubCategory.ToString());
                }
                else
                {
                    oParams.Add(">=-1");
                }
                // Get language specific FV.
                oParams.Add(oTools.GetLanguageSpecificField("VIEW_NAME"));
                oParams.Add(iViewId.ToString());
                // Template 198 takes the same nine parameters as template 4.
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER, 198, oParams);
                oSQLS.Add(sSQL);

                // oDSV may be null; the merge section checks for that before reading any table.
                oDSV = oDBManager.GetData(oSQLS, true);
                // END-16 Get details of View.

                oDSOut = new DataSet();
                // A new list starts the second batch, whose tables go to oDSMyViewVisibility:
                // template 192 at index 0 and 193 at index 1.
                oSQLS = new System.Collections.Generic.List<string>();

                // START-18 Get Available MyViews from teh output dataset.
                oParams = new System.Collections.Generic.List<string>();

                oParams.Add(iModule.ToString());
                oParams.Add(iObjectType.ToString());
                oParams.Add(moBaton.msLoginName);
                if(iViewId > 0)
                {
                    oParams.Add("=" + "+" + iViewId.ToString());
                } else
                {
                    oParams.Add(">-1");
                }
                if (iObjectId > 0)
                {
                    oParams.Add("=" + "+" + iObjectId.ToString());
                }
                else
                {
                    oParams.Add(">=-1");
                }
                oParams.Add(iUsage.ToString());
                // Template 192 uses the template 4 parameters with the group code inserted after
                // usage, ten parameters in all.
                oParams.Add(iUserId.ToString());
                if (iObjectSubCategory > -1)
                {
                    oParams.Add(" = " + iObjectSubCategory.ToString());
                }
                else
                {
                    oParams.Add(">=-1");
                }
                // Get language specific FV.
                oParams.Add(oTools.GetLanguageSpecificField("VIEW_NAME"));
                oParams.Add(iViewId.ToString());
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER, 192, oParams);
                oSQLS.Add(sSQL);

                oParams = new System.Collections.Generic.List<string>();
                oParams.Add(iModule.ToString());
                oParams.Add(iObjectType.ToString());
                // Template 193 has no login name or view id. It is filtered by group code, object
                // id, usage and sub category.
                oParams.Add(iUserId.ToString());
                if (iObjectId > 0)
                {
                    oParams.Add("=" + "+" + iObjectId.ToString());
                }
                else
                {
                    oParams.Add(">=-1");
                }
                oParams.Add(iUsage.ToString());
                if (iObjectSubCategory > -1)
                {
                    oParams.Add(" = " + iObjectSubCategory.ToString());
                }
                else
                {
                    oParams.Add(">=-1");
                }
                // Get language specific FV.
                oParams.Add(oTools.GetLanguageSpecificField("VIEW_NAME"));
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER, 193, oParams);
                oSQLS.Add(sSQL);

                oDSMyViewVisibility = oDBManager.GetData(oSQLS, true);
                // END-18 Get Available MyViews from teh output dataset.

                // START-19 Merges Available Views and Available MyViews to populate VIEWS table in result set.
                if ((oDSV != null) && (oDSV.Tables.Count > 0))
                {
                    // Module 28 builds table 0 from the template 192 rows instead of template 4,
                    // and only when there are any; every other module takes oDSV table 0 as is. In
                    // both cases an empty table is added as table 1 to receive the default view.
                    // For module 28 without such rows, oDSOut gets no tables at this step.
                    if (iModule == 28)
                    {
                        if ((oDSMyViewVisibility != null) && (oDSMyViewVisibility.Tables.Count > 0) && (oDSMyViewVisibility.Tables[0].Rows.Count > 0))
                        {
                            oDSOut.Merge(oDSMyViewVisibility.Tables[0]);
                            oDSOut.Tables.Add(); // For DEFAULT VIEW ID comparison
                        }
                    }
                    else
                    {
                        oDSOut.Merge(oDSV.Tables[0]);
                        oDSOut.Tables.Add(); // For DEFAULT VIEW ID comparison
                    }

                    // START-20 Merges Available Views and Available MyViews to populate VIEWS table in result set.
                    if ((oDSV.Tables.Count > 2) && (oDSV.Tables[2].Rows.Count > 0))
                    {
                        // Default views from oDSV table 2 are copied into table 1. With iObjectId
                        // 7 only rows whose OBJECT_ID is 7 are kept; without an object id every
                        // row is taken. DataTable.Merge adds missing columns, so the empty table
                        // takes on the source schema.
                        if (iObjectId > 0)
                        {
                            sDRC = oDSV.Tables[2].Select("OBJECT_ID =" + iObjectId);

                            if (sDRC.Length != 0)
                            {
                                oDSOut.Tables[1].Merge(sDRC.CopyToDataTable());
                            }
                        }
                        else
                        {
                            oDSOut.Tables[1].Merge(oDSV.Tables[2]);
                        }
                    }
                    // END-20 Merges Available Views and Available MyViews to populate VIEWS table in result set.

                    //START-21 Checks Merged Available Views and Available MyViews to populate VIEWS table in result set.
                    if ((iModule == 28) && (oDSOut.Tables.Count > 1) && (oDSOut.Tables[1].Rows.Count == 0) && (oDSMyViewVisibility != null) && (oDSMyViewVisibility.Tables.Count > 1) && (oDSMyViewVisibility.Tables[1].Rows.Count > 0))
                    {
                        // For module 28, defaults from template 193 fill table 1 only when nothing
                        // came from oDSV table 2.
                        oDSOut.Tables[1].Merge(oDSMyViewVisibility.Tables[1]);
                    }

                    if ((oDSOut.Tables.Count > 1) && (oDSOut.Tables[1].Rows.Count == 0))
                    {
                        // Lets get Default View for All users type if no default view set in manage view visibility.
                        if ((oDSV.Tables.Count > 1) && (oDSV.Tables[1].Rows.Count > 0))
                        {
                            // Falls back first to oDSV table 1, then to rows of table 0 flagged
                            // IS_MODULE_DEFAULT=1. Each fallback runs only while table 1 is still
                            // empty.
                            oDSOut.Tables[1].Merge(oDSV.Tables[1]);
                        }
                        else if (oDSV.Tables[0].Rows.Count > 0)
                        {
                            // Check if the module has a Module Default View set in tblVIEW.
                            sDRC = oDSV.Tables[0].Select("IS_MODULE_DEFAULT=1");

                            if (sDRC.Length != 0)
                            {
                                oDSOut.Tables[1].Merge(sDRC.CopyToDataTable());

                                if (!oDSOut.Tables[1].Columns.Contains("DEFAULT_VIEW_ID"))
                                {
                                    // Table 1 then carries the id under DEFAULT_VIEW_ID. This
                                    // rename is skipped when a column of that name is already
                                    // present.
                                    oDSOut.Tables[1].Columns["VIEW_ID"].ColumnName = "DEFAULT_VIEW_ID";
                                }
                            }
                        }
                    }

                    //START-22 Checks Merged Available Views and Available MyViews to populate VIEWS table in result set.
                    // START-23 If no Views found, then result set's schema should at least be of Available Views or Available MyViews.
                    if ((oDSOut.Tables.Count > 1) && (oDSOut.Tables[1] != null) && (oDSOut.Tables[1].Columns.Count == 0))
                    {
                        // When nothing gave table 1 any columns, it still gets a schema from an
                        // empty Clone: oDSV table 2 if present, else table 1, else table 0. With
                        // three or more tables in oDSV, table 2 is always the one used.
                        if ((oDSV.Tables.Count > 2) && (oDSV.Tables[2] != null))
                        {
                            oDSOut.Tables[1].Merge(oDSV.Tables[2].Clone());
                        }
                        else if ((oDSV.Tables.Count > 1) && (oDSV.Tables[1] != null))
                        {
                            oDSOut.Tables[1].Merge(oDSV.Tables[1].Clone());
                        }
                        else
                        {
                            oDSOut.Tables[1].Merge(oDSV.Tables[0].Clone());
                        }
                    }
                    // END-23 If no Views found, then result set's schema should at least be of Available Views or Available MyViews.

                    // START-24. Views Accessibility, Usergroup and usergroup Visibilities.
                    if (oDSV.Tables.Count > 3)
                    {
                        // oDSV tables 3 and 4 are appended as copies in that order, after the
                        // default view table.
                        oDTViewFieldModuleCriteria = new DataTable();
                        oDTViewFieldModuleCriteria = oDSV.Tables[3].Copy();
                        oDSOut.Tables.Add(oDTViewFieldModuleCriteria);
                    }

                    if (oDSV.Tables.Count > 4)
                    {
                        oDTViewFieldModuleCriteria = new DataTable();
                        oDTViewFieldModuleCriteria = oDSV.Tables[4].Copy();
                        oDSOut.Tables.Add(oDTViewFieldModuleCriteria);
                    }

                    // START-25 Get View Criteria details and Criteria Key Values if present.
                    oSQLS = new System.Collections.Generic.List<string>();
                    oParams = new System.Collections.Generic.List<string>();

                    if (iViewId > 0)
                    {
                        oParams.Add("=" + "+" + iViewId.ToString());
                    }
                    else
                    {
                        oParams.Add(">-1");
                    }

                    // Templates 312 and 313 share the one view id fragment: "=+42" for view 42, or
                    // ">-1" for all views.
                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER, 312, oParams);
                    oSQLS.Add(sSQL);
                    sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.VIEWMANAGER, 313, oParams);
                    oSQLS.Add(sSQL);

                    oDSViewCriteriaMap = new DataSet();

                    oDSViewCriteriaMap = oDBManager.GetData(oSQLS, false);

                    if (oDSViewCriteriaMap.Tables.Count > 0)
                    {
                        // The criteria tables are renamed VIEW_CRITERIA and
                        // VIEW_CRITERIA_KEY_VALUES so they can be found by name. Their position
                        // varies, because every earlier table addition is conditional.
                        oDTMyView = oDSViewCriteriaMap.Tables[0].Copy();
                        oDTMyView.TableName = "VIEW_CRITERIA";
                        oDSOut.Tables.Add(oDTMyView);
                    }

                    if (oDSViewCriteriaMap.Tables.Count > 1)
                    {
                        oDTMyView = oDSViewCriteriaMap.Tables[1].Copy();
                        oDTMyView.TableName = "VIEW_CRITERIA_KEY_VALUES";
                        oDSOut.Tables.Add(oDTMyView);
                    }

                    // START-26 Get View Content if View ID greater than 0.
                    if (iViewId > 0)
                    {
                        // GetViewContent fills viewContentResult by reference. Left as the initial
                        // empty string, it skips the update below.
                        this.GetViewContent(iViewId, ref viewContentResult);

                        // VIEW_CONTENT is written to row 0 of table 0. It is written only when the
                        // views table has at least one row.
                        if ((viewContentResult.Length > 0) && (oDSOut.Tables.Count > 0) && (oDSOut.Tables[0].Rows.Count > 0))
                        {
                            if (!oDSOut.Tables[0].Columns.Contains("VIEW_CONTENT"))
                            {
                                oDSOut.Tables[0].Columns.Add("VIEW_CONTENT", System.Type.GetType("System.String"));
                            }
                            // Only the first views row gets the content; the new column stays
                            // DBNull in every other row.
                            oDSOut.Tables[0].Rows[0]["VIEW_CONTENT"] = viewContentResult;
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including thrown validation exceptions. Setting the locals
                // to null does not affect the returned oDSOut.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXITING);
                oDiagnostics = null;
                oDBManager = null;
                oParams = null;
                oSQLS = null;
                sDRC = null;
                oDSV = null;
            }

            // Returns an empty DataSet with no tables when oDSV was null or had no tables.
            return oDSOut;
        }
    }
}
