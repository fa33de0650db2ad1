/*
 * Builds input DataSet shapes and runs the remove and rename operations for property groups, along
 * with a lookup of property groups by object type and the input shape for a custom UI view. A
 * caller gets an empty schema from a GetSchema method, fills a row of INPUT_MAIN, and passes it to
 * RemovePropertyGroup or UpdatePropertyGroup. Each of these checks its input, then calls a rule
 * validator, which calls a column validator, requires an admin login and queries the database;
 * only then is SQL built by CSQLManager and run through CDBManager. The remove and update paths
 * report problems by adding messages to the shared moBaton.Messages list and returning
 * ExecuteError rather than throwing. Every method brackets its work with In and Out diagnosis
 * calls.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region "Remove PropertyGroup"
        /// <summary>
        /// Builds the empty input shape for RemovePropertyGroup: one table, INPUT_MAIN, with
        /// integer columns PROCESS_ID and PROPERTY_GROUP_ID. There is no catch, so an exception
        /// from CTools reaches the caller after the Out diagnosis in finally.
        /// </summary>
        public DataSet GetSchemaRemovePropertyGroup()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            DataSet oDsInput = null;
            DataTable oDt = null;

            try
            {
                // The Out call in finally matches this In call, so the pair is logged even when
                // the body throws.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                CTools oTools = new CTools(ref moBaton);

                oDt = new DataTable();
                oDsInput = new DataSet();

                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "PROPERTY_GROUP_ID", CEnumerator.DBManager.DataTypes.Int);

                oDsInput.Tables.Add(oDt);
                // With PROCESS_ID as the primary key, the DataTable rejects a second row with the
                // same PROCESS_ID or a null one; later methods read only Rows[0].
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);

                oDiag = null;
                // Clearing oDt does not affect the returned DataSet, which still holds the table.
                oDt = null;
            }
            return oDsInput;
        }


        /// <summary>
        /// Checks the column shape of INPUT_MAIN for removal, with PROCESS_ID and PROPERTY_GROUP_ID
        /// both mandatory and expected. Returns Success only when CTools.ValidateInputDataTable
        /// returns true; every other path leaves ExecuteError and puts a message in
        /// moBaton.Messages.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataRemovePropertyGroup(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.ExecuteError;

            string sInputTableName = string.Empty;
            string sMandatoryColumns = string.Empty;
            string sExpectedColumns = string.Empty;

            List<CMessage> moValidateMessages = null;
            List<string> lstParam = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                if (oDsInput != null)
                {
                    // This list is created before the table count check, so whenever the input is
                    // not null the finally block sees a list, possibly an empty one.
                    moValidateMessages = new List<CMessage>();

                    // A DataSet with no tables gets message 36 and returns early; the finally
                    // block still runs, but the list is empty then, so nothing more is appended.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 36));
                        return iReturn;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    sInputTableName = "INPUT_MAIN";
                    // These comma-separated column names must stay in step with the columns added
                    // in GetSchemaRemovePropertyGroup.
                    sMandatoryColumns = "PROCESS_ID,PROPERTY_GROUP_ID";
                    sExpectedColumns = "PROCESS_ID,PROPERTY_GROUP_ID";

                    // ValidateInputDataTable receives moValidateMessages by ref to collect its
                    // findings, and the DataSet by ref as well.
                    if (oTools.ValidateInputDataTable(CBizLogic.MODULE_ID,ref moValidateMessages, ref oDsInput, sInputTableName, sMandatoryColumns,
                                        sExpectedColumns, null))
                    {
                        iReturn = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // Null input gets message 2, the same message the outer methods use for
                    // missing or empty input.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes message 1 carrying the exception text, and the method then
                // returns ExecuteError instead of throwing.
                lstParam = new List<string>();
                lstParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lstParam));
            }
            finally
            {
                // The collected validation messages are copied to moBaton here, so they reach the
                // caller on success, failure and exception alike.
                if (moValidateMessages != null && moValidateMessages.Count > 0) { moBaton.Messages.AddRange(moValidateMessages); }


                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);

                lstParam = null;
                moValidateMessages = null;

                oDiag = null;
            }
            return iReturn;
        }

        /// <summary>
        /// Applies the business rules for removing a group, in order: input presence, the column
        /// check in ValidateDataRemovePropertyGroup, an admin login, then a lookup of the group's
        /// details. The first step that fails adds its message and returns ExecuteError, and only a
        /// group that passes every step yields Success.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemovePropertyGroup(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.ExecuteError;
            CDBManager oDBManager = null;
            List<string> lstParam = null;
            string sSQLView = string.Empty;
            List<string> lstParams = null;
            DataSet oDs = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                oDBManager = new CDBManager(ref moBaton);

                // The || chain short-circuits, so Tables["INPUT_MAIN"] is indexed only after the
                // DataSet is known to be non-null and to contain that table.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                        oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                    return iReturn;
                }

                if (ValidateDataRemovePropertyGroup(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return iReturn;
                }

                oDBManager = new CDBManager(ref moBaton);

                #region "Check For Authorized User Of this Functionality"
                CTools oTools = new CTools(ref moBaton);
                // The login name comes from the shared moBaton. A non-admin gets message 305 and
                // returns before any database lookup.
                bool bIsAdmin = oTools.IsAdminUser(moBaton.msLoginName);

                if (!bIsAdmin)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 305, lstParam));
                    return iReturn;
                }
                #endregion
                /* check whether this Property Group is part of any other object */
                lstParams = new List<string>();
                // Only the first row of INPUT_MAIN is used. ToString on the integer value gives
                // its digits, so 42 becomes "42", the single argument of the details query.
                lstParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_GROUP_ID"].ToString());

                oDs = oDBManager.GetData(CSQLManager.GetSQL(CBizLogic.MODULE_ID, Convert.ToInt32(CBizLogicSQLCollection.GET_GROUP_DETAILS_SQL), lstParams), false);

                // When the query returns no rows, nothing blocks the removal, and the final else
                // sets Success.
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    // ToString on DBNull yields an empty string, so a null PROPERTY_GROUP_ID falls
                    // through to the group type test. Any non-empty value stops the removal with
                    // message 67.
                    if (oDs.Tables[0].Rows[0]["PROPERTY_GROUP_ID"].ToString().Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 67));
                        return iReturn;
                    }
                    else
                    {
                        // GROUP_TYPE is compared as text with the integer value of
                        // PropertyGroupType.Default turned into a string, so a group of the
                        // default type gets message 134 and is not removed.
                        if (oDs.Tables[0].Rows[0]["GROUP_TYPE"].ToString().Equals(Convert.ToInt32(CEnumerator.PropertyGroupType.Default).ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 134));
                            return iReturn;
                        }
                        else
                            iReturn = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                    iReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                lstParam = new List<string>();
                lstParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lstParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);

                oDiag = null;
                oDBManager = null;
                lstParam = null;

            }
            return iReturn;
        }

        /// <summary>
        /// Entry point for removing one property group. It checks the input, runs
        /// ValidateRemovePropertyGroup, then fills REMOVE_PROPERTY_GROUP_SQL with the first row's
        /// PROPERTY_GROUP_ID and executes it. Returns Success only when ExecuteSQL reports Success;
        /// otherwise it returns ExecuteError, with the reasons in moBaton.Messages.
        /// </summary>
        public CEnumerator.ReturnCode RemovePropertyGroup(DataSet oDsInput)
        {
            List<string> lstParam = null;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.ExecuteError;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> lstParams = null;
            string sSQLRemovePropertyGroup = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                // ValidateRemovePropertyGroup repeats this guard; this copy stops before the
                // validator is called at all.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                        oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                    return iReturn;
                }

                // The validator returns only Success or ExecuteError, so this comparison stops on
                // every failed check.
                if (ValidateRemovePropertyGroup(oDsInput) == CEnumerator.ReturnCode.ExecuteError)
                {
                    return iReturn;
                }

                lstParams = new List<string>();
                lstParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_GROUP_ID"].ToString());
                sSQLRemovePropertyGroup = CSQLManager.GetSQL(CBizLogic.MODULE_ID, Convert.ToInt32(CBizLogicSQLCollection.REMOVE_PROPERTY_GROUP_SQL), lstParams);

                // An empty SQL string leaves iReturn at ExecuteError without touching the
                // database.
                if (sSQLRemovePropertyGroup.Length > 0)
                {
                    CDBManager dbManager = new CDBManager(ref moBaton);

                    if (dbManager.ExecuteSQL(sSQLRemovePropertyGroup) == CEnumerator.ReturnCode.Success)
                    {
                        iReturn = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                lstParam = new List<string>();
                lstParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lstParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);

                oDiag = null;
                lstParams = null;
                lstParam = null;
            }
            return iReturn;
        }
        #endregion

        #region "UpdatePropertyGroup"
        /// <summary>
        /// Builds the input shape for UpdatePropertyGroup: INPUT_MAIN with integer PROCESS_ID and
        /// PROPERTY_GROUP_ID plus the string PROPERTY_GROUP_NAME, keyed on PROCESS_ID like the
        /// removal schema.
        /// </summary>
        public DataSet GetSchemaUpdatePropertyGroup()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            DataSet oDsInput = null;
            DataTable oDt = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                CTools oTools = new CTools(ref moBaton);

                oDt = new DataTable();
                oDsInput = new DataSet();

                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "PROPERTY_GROUP_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "PROPERTY_GROUP_NAME", CEnumerator.DBManager.DataTypes.String);

                oDsInput.Tables.Add(oDt);
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);

                oDiag = null;
                oDt = null;
            }
            return oDsInput;
        }


        /// <summary>
        /// Checks the columns for a rename, with PROCESS_ID, PROPERTY_GROUP_NAME and
        /// PROPERTY_GROUP_ID all mandatory and expected. Message handling matches
        /// ValidateDataRemovePropertyGroup: findings are copied to moBaton in finally, and the
        /// result is Success only when ValidateInputDataTable returns true.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdatePropertyGroup(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.ExecuteError;

            string sInputTableName = string.Empty;
            string sMandatoryColumns = string.Empty;
            string sExpectedColumns = string.Empty;

            List<CMessage> moValidateMessages = null;
            List<string> lstParam = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                if (oDsInput != null)
                {
                    moValidateMessages = new List<CMessage>();

                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 36));
                        return iReturn;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    sInputTableName = "INPUT_MAIN";
                    // These names must stay in step with the columns added in
                    // GetSchemaUpdatePropertyGroup.
                    sMandatoryColumns = "PROCESS_ID,PROPERTY_GROUP_NAME,PROPERTY_GROUP_ID";
                    sExpectedColumns = "PROCESS_ID,PROPERTY_GROUP_NAME,PROPERTY_GROUP_ID";

                    if (oTools.ValidateInputDataTable(CBizLogic.MODULE_ID, ref moValidateMessages, ref oDsInput, sInputTableName, sMandatoryColumns,
                                        sExpectedColumns, null))
                    {
                        iReturn = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                }
            }
            catch (Exception ex)
            {
                lstParam = new List<string>();
                lstParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lstParam));
            }
            finally
            {
                if (moValidateMessages != null && moValidateMessages.Count > 0) { moBaton.Messages.AddRange(moValidateMessages); }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);

                lstParam = null;
                moValidateMessages = null;

                oDiag = null;
            }
            return iReturn;
        }


        /// <summary>
        /// Applies the rename rules in order: input presence, the column check, an admin login
        /// (message 306 on refusal), then a duplicate-name lookup. Success means the lookup
        /// returned no row with a non-empty PROPERTY_GROUP_ID.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdatePropertyGroup(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.ExecuteError;
            CDBManager oDBManager = null;
            List<string> lstParam = null;
            string sSQLView = string.Empty;
            List<string> lstParams = null;
            DataSet oDs = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                oDBManager = new CDBManager(ref moBaton);

                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                        oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                    return iReturn;
                }

                if (ValidateDataUpdatePropertyGroup(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return iReturn;
                }

                oDBManager = new CDBManager(ref moBaton);

                #region "Check For Authorized User Of this Functionality"
                CTools oTools = new CTools(ref moBaton);
                bool bIsAdmin = oTools.IsAdminUser(moBaton.msLoginName);

                if (!bIsAdmin)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 306, lstParam));
                    return iReturn;
                }
                #endregion
                lstParams = new List<string>();
                // The id is added before the name, so the query template's arguments are filled in
                // that order.
                lstParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_GROUP_ID"].ToString());
                // Each single quote is doubled, which is how SQL writes a quote inside a string
                // literal; for example, Site's Tools becomes Site''s Tools.
                lstParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_GROUP_NAME"].ToString().Replace("'", "''"));

                oDs = oDBManager.GetData(CSQLManager.GetSQL(CBizLogic.MODULE_ID, Convert.ToInt32(CBizLogicSQLCollection.GET_DUPLICATE_GROUP_DETAILS_SQL), lstParams), false);

                // A returned row with a non-empty PROPERTY_GROUP_ID counts as a duplicate and
                // blocks the rename with message 66. No rows, or a DBNull id, gives Success.
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0 && oDs.Tables[0].Rows[0]["PROPERTY_GROUP_ID"].ToString().Length > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 66));
                    iReturn = CEnumerator.ReturnCode.ExecuteError;
                }
                else
                    iReturn = CEnumerator.ReturnCode.Success;
            }

            catch (Exception ex)
            {
                lstParam = new List<string>();
                lstParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lstParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);

                oDiag = null;
                oDBManager = null;
                lstParam = null;
                lstParams = null;
                oDs = null;
            }
            return iReturn;
        }

        /// <summary>
        /// Entry point for renaming a group. It checks the input, runs ValidateUpdatePropertyGroup,
        /// then builds UPDATE_PROPERTY_GROUP_SQL from generated assignment text and the group id
        /// and executes it. It follows the same return rules as RemovePropertyGroup: Success only
        /// when ExecuteSQL succeeds, otherwise ExecuteError with messages on moBaton.
        /// </summary>
        public CEnumerator.ReturnCode UpdatePropertyGroup(DataSet oDsInput)
        {
            List<string> lstParam = null;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.ExecuteError;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> lstParams = null;
            string sSQLUpdatePropertyGroup = string.Empty;
            int iPropertyGroupId = -1;
            string sParam = string.Empty;
            string sPropertyGroupName = string.Empty;
            DataSet oDSDetail = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                        oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                    return iReturn;
                }

                // The validator returns only Success or ExecuteError, so every failed rule stops
                // the update here.
                if (ValidateUpdatePropertyGroup(oDsInput) == CEnumerator.ReturnCode.ExecuteError)
                {
                    return iReturn;
                }

                // TryParse sets iPropertyGroupId to 0 when the text is not an integer, which
                // overwrites the start value of -1; "17" gives 17, and an empty string gives 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_GROUP_ID"].ToString(), out iPropertyGroupId);
                sPropertyGroupName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_GROUP_NAME"].ToString();
                oDSDetail = new DataSet();
                // The name goes into a one-entry parameter DataSet built by MakeParm, typed String
                // with the Equal operator.
                CSQLManager.MakeParm(ref oDSDetail, "PROPERTY_GROUP_NAME ", CEnumerator.DBManager.DataTypes.String, sPropertyGroupName, CEnumerator.DBManager.DBOperators.Equal);
                // GetSetStatement turns that parameter DataSet into text, using the client time
                // zone from moBaton. This text becomes the first template argument, and the id the
                // second.
                sParam= CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSDetail);
                lstParams = new List<string>();
                lstParams.Add(sParam);
                lstParams.Add(iPropertyGroupId.ToString());
                sSQLUpdatePropertyGroup = CSQLManager.GetSQL(CBizLogic.MODULE_ID, Convert.ToInt32(CBizLogicSQLCollection.UPDATE_PROPERTY_GROUP_SQL),lstParams);

                // An empty SQL string leaves iReturn at ExecuteError, and no statement is run.
                if (sSQLUpdatePropertyGroup.Length > 0)
                {
                    CDBManager dbManager = new CDBManager(ref moBaton);

                    if (dbManager.ExecuteSQL(sSQLUpdatePropertyGroup) == CEnumerator.ReturnCode.Success)
                    {
                        iReturn = CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                lstParam = new List<string>();
                lstParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, lstParam));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);

                oDiag = null;
                lstParam = null;
                oDSDetail = null;
            }
            return iReturn;
        }
        #endregion

        #region "GetPropertyGroupDetails"
        /// <summary>
        /// function to get Property Group Details
        /// </summary>
        /// <param name="iObjectType"></param>
        /// <returns></returns>
        public DataSet GetPropertyGroupDetails(int iObjectType)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            DataSet oDs = null;
            List<string> lstParams = null;
            List<string> lstParam = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                // A negative object type throws NucleusException with message 2, while zero is
                // accepted. There is no catch here, so unlike the remove and update paths this
                // method signals bad input by exception, after finally logs Out.
                if (iObjectType < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDs = new DataSet();
                lstParams = new List<string>();
                lstParams.Add(iObjectType.ToString());

                lstParam = new List<string>();
                // The one generated SQL string is wrapped in a list because this GetData call is
                // given a list.
                lstParam.Add(CSQLManager.GetSQL(CBizLogic.MODULE_ID, Convert.ToInt32(CBizLogicSQLCollection.GET_PROPERTY_MNGMT_GROUP_SQL),
                                            lstParams));
                // The empty DataSet made above is replaced by whatever GetData returns, and that
                // value is what the caller receives.
                oDs = new CDBManager(ref moBaton).GetData(lstParam, false);


            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);

                oDiag = null;
                lstParams = null;
                lstParam = null;
            }

            return oDs;
        }
        #endregion


        /// <summary>
        /// Builds the input shape for creating a custom UI view. It has two tables: INPUT_MAIN with
        /// PROCESS_ID, CUST_UI_VIEW_NAME and UI_ID, and INPUT_PROPERTY_DTL, whose rows carry a
        /// property's id, name, type, mandatory flag, group id and display order.
        /// </summary>
        public DataSet GetSchemaCreateCustomUIView()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            DataSet oDsInput = null;
            DataTable oDt = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                CTools oTools = new CTools(ref moBaton);

                oDt = new DataTable();
                oDsInput = new DataSet();

                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "CUST_UI_VIEW_NAME", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDt, "UI_ID", CEnumerator.DBManager.DataTypes.Int);


                oDsInput.Tables.Add(oDt);

                // oDt is pointed at a new table only after the first one has been added to the
                // DataSet, so INPUT_MAIN stays intact.
                oDt = new DataTable();
                oDt.TableName = "INPUT_PROPERTY_DTL";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "PROPERTY_NAME", CEnumerator.DBManager.DataTypes.String, true);
                oTools.AddInputDataColumn(ref oDt, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "MANDATORY", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "PROPERTY_GROUP_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oDt, "DISPLAY_ORDER", CEnumerator.DBManager.DataTypes.Int);
                oDsInput.Tables.Add(oDt);

                // Only INPUT_MAIN gets a primary key, so INPUT_PROPERTY_DTL may hold many rows
                // that share one PROCESS_ID.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);

                oDiag = null;
                oDt = null;
            }
            return oDsInput;
        }

    }
}
