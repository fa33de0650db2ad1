/*
 * Each instance method here brackets its work between IN and OUT diagnosis calls on the shared
 * moBaton, which also collects user-facing messages. InterpretValue turns three fixed placeholder
 * tokens into the login name or the current date and returns any other input unchanged.
 * LogOperation writes one row to CONFIG_OPERATION_LOG, but only for the Networking module. The two
 * MakeFilterCondition overloads turn filter criteria into a WHERE-clause fragment, taking either a
 * typed list or a DataSet shaped like the one GetSchemaMakeFilterCondition builds.
 * ManageRecentList checks its input through ValidateManageRecentList and then runs two numbered
 * SQL statements in one ExecuteSQL call; GetRecentList reads rows back, capped by a configured
 * count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;
using System.Linq;
namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns a value for a placeholder token. Tokens are matched by exact, case-sensitive
        /// equality, so a token inside longer text is not replaced.
        /// </summary>
        private string InterpretValue(string sDefaultValue)
        {
            // The diagnosis object is created before the try block, so the OUT call in finally
            // always has something to run on.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            string sRetVal = string.Empty;
            CTools oTools = new CTools(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);

                if (sDefaultValue == "_#WRENCH_TAG_START#_LOGIN_NAME_#WRENCH_TAG_END#_")
                {
                    // The login name comes from the shared baton, so the result depends on which
                    // session built this CUtility.
                    sRetVal = moBaton.msLoginName;
                }
                else
                {
                    if (sDefaultValue == "_#WRENCH_TAG_START#_DATETIME_#WRENCH_TAG_END#_")
                    {
                        // DATETIME gets minute accuracy, while DATE below gets day accuracy; both
                        // strings come from CTools.GetDate.
                        sRetVal = oTools.GetDate(CEnumerator.TimeAccuracy.MINUTES);
                    }
                    else
                    {
                        if (sDefaultValue == "_#WRENCH_TAG_START#_DATE_#WRENCH_TAG_END#_")
                        {
                            sRetVal = oTools.GetDate(CEnumerator.TimeAccuracy.DAYS);
                        }
                        else
                        {
                            // Any other value is returned unchanged. A null input equals none of
                            // the tokens, so null is returned.
                            sRetVal = sDefaultValue;
                        }
                    }
                }
            }
            finally
            {
                // Runs on both normal return and exception. This method has no catch block, so
                // exceptions from GetDate still reach the caller after the OUT trace.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiagnostics = null;
                oTools = null;
            }
            return sRetVal;
        }

        /// <summary>
        /// Returns SUCCESS only when the insert statement runs without error. Failures become
        /// messages on moBaton instead of exceptions.
        /// </summary>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.Modules eModule, CEnumerator.LogOperations eOperation, int iConfigId, int ObjectType, int ObjectSubType, int ObjectID, string sDescription)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oDataset;
            string sSQL = string.Empty;
            string sWorkStationId = string.Empty;
            // Stays -1 unless the Networking branch assigns it from GetNextId.
            int iIdNumber = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);
                oDataset = new DataSet();
                // Any exception while reading the workstation id is swallowed, so IP_ADDRESS is
                // logged as an empty string instead of stopping the insert.
                try
                {
                    sWorkStationId = moBaton.msWorkStationID;
                }
                catch
                {

                }

                // Only the Networking module builds a statement. For any other module, sSQL is
                // still the empty string when it reaches ExecuteSQL below.
                if (eModule == CEnumerator.Modules.Networking)
                {
                    // The row's LOG_OPERATION_ID comes from GetNextId for the
                    // SYS_CONFIG_OPERATION_LOG identifier and must be fetched before the
                    // parameters are built.
                    iIdNumber = GetNextId(CEnumerator.Utilities.Identifiers.SYS_CONFIG_OPERATION_LOG, 1);
                    // Each MakeParm call adds one column name, data type, string value and
                    // operator to oDataset. Enum values are passed as their integer text, so
                    // eOperation is cast to int before Convert.ToString.
                    CSQLManager.MakeParm(ref oDataset, "LOG_OPERATION_ID", CEnumerator.DBManager.DataTypes.INTEGER, iIdNumber.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDataset, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, Convert.ToString((int)eOperation), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDataset, "CONFIG_ID", CEnumerator.DBManager.DataTypes.INTEGER, iConfigId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDataset, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER, ObjectID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDataset, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // The log time is taken at minute accuracy when the parameters are built, not
                    // when the statement runs.
                    CSQLManager.MakeParm(ref oDataset, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTES), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDataset, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, sDescription, CEnumerator.DBManager.DBOperators.EQUAL);
                    // The IP_ADDRESS column is filled from the baton's workstation id read above.
                    CSQLManager.MakeParm(ref oDataset, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.STRING, sWorkStationId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // GetSQL combines the table name with every parameter added to oDataset, so
                    // all MakeParm calls must come before this line.
                    sSQL = CSQLManager.GetSQL("CONFIG_OPERATION_LOG", oDataset);
                }

                // On failure, message 26 of the Operations module is added and FAILURE is returned
                // at once; the finally block still runs.
                if (oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Operations, 26, null, CEnumerator.Language.ENGLISH), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return eReturnCode;
                }
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are reduced to their text, and eReturnCode stays FAILURE.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiagnostics = null;
                oDBManager = null;
                oDataset = null;
                oTools = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Each criterion adds CONDITION_START1, CONDITION_START2, PROPERTY, the operator and value
        /// text from MakingCondition, CONDITION_END1 and CONDITION_END2, in that order. Nothing is
        /// inserted between criteria, so AND or OR must come from the caller's condition fields
        /// (e.g. START1 "AND" on the second criterion).
        /// </summary>
        public string MakeFilterCondition(List<FilterCriteria> oFltrCriteria)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> sAliasList = new List<string>();
            List<string> sIndexList = new List<string>();
            List<string> sDataTypeList = new List<string>();

            string sPropValue = string.Empty;
            string sWhereCondition = string.Empty;
            // The only tokens allowed in the four condition fields, compared after upper-casing
            // and trimming.
            List<string> sarrConditionList = new List<string>(new string[] { "AND", "OR", "(", ")" });

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);
                // A null or empty list skips the loop and yields an empty string.
                if (oFltrCriteria != null && oFltrCriteria.Count > 0)
                {
                    for (int i = 0; i < oFltrCriteria.Count; i++)
                    {
                        // A field passes if it is blank or is one of the four tokens: " and "
                        // normalises to "AND" and passes, while "NOT" throws. No catch block
                        // exists here, so the exception reaches the caller and text built for
                        // earlier criteria is lost.
                        if ((!string.IsNullOrWhiteSpace(oFltrCriteria[i].CONDITION_START1) && (!sarrConditionList.Contains(oFltrCriteria[i].CONDITION_START1.ToUpper().Trim()))) || (!string.IsNullOrWhiteSpace(oFltrCriteria[i].CONDITION_START2) && (!sarrConditionList.Contains(oFltrCriteria[i].CONDITION_START2.ToUpper().Trim()))) || (!string.IsNullOrWhiteSpace(oFltrCriteria[i].CONDITION_END1) && (!sarrConditionList.Contains(oFltrCriteria[i].CONDITION_END1.ToUpper().Trim()))) || (!string.IsNullOrWhiteSpace(oFltrCriteria[i].CONDITION_END2) && (!sarrConditionList.Contains(oFltrCriteria[i].CONDITION_END2.ToUpper().Trim()))))
                        {
                            sAliasList = new List<string>();
                            throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.Operations, 197, sAliasList, CEnumerator.Language.ENGLISH));
                        }
                        // OPERATOR must have a value defined in the Operator enum. Otherwise
                        // message 198 is thrown.
                        if (!(oFltrCriteria[i].OPERATOR.HasValue) || (!Enum.IsDefined(typeof(CEnumerator.Utilities.Operator), oFltrCriteria[i].OPERATOR)))
                        {
                            sAliasList = new List<string>();
                            throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.Operations, 198, sAliasList, CEnumerator.Language.ENGLISH));
                        }
                        // DATA_TYPE must be a defined DataTypes value. Otherwise message 199 is
                        // thrown before MakingCondition can see it.
                        if ( (!(oFltrCriteria[i].DATA_TYPE.HasValue)) || (!Enum.IsDefined(typeof(CEnumerator.DBManager.DataTypes), oFltrCriteria[i].DATA_TYPE)))
                        {
                            sAliasList = new List<string>();
                            throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.Operations, 199, sAliasList, CEnumerator.Language.ENGLISH));
                        }

                        // A blank PROPERTY_VALUE is passed as a single space. Otherwise the value
                        // and the property name both pass through CompileSQL before
                        // MakingCondition builds the operator and value text.
                        sPropValue = MakingCondition((CEnumerator.Utilities.Operator)oFltrCriteria[i].OPERATOR.Value, string.IsNullOrWhiteSpace(oFltrCriteria[i].PROPERTY_VALUE) ? " " : oTools.CompileSQL(oFltrCriteria[i].PROPERTY_VALUE), oFltrCriteria[i].DATA_TYPE.Value, oTools.CompileSQL(oFltrCriteria[i].PROPERTY));

                        // Blank condition fields become a space, so the output has runs of spaces.
                        // Example: START1 "(", PROPERTY "NAME", END1 ")" and blank others give "
                        // (   NAME <value> )  " with the MakingCondition text in place of <value>.
                        sWhereCondition += " " + " " + (string.IsNullOrWhiteSpace(oFltrCriteria[i].CONDITION_START1) ? " " : oTools.CompileSQL(oFltrCriteria[i].CONDITION_START1.ToString()))
                                                 + " " + (string.IsNullOrWhiteSpace(oFltrCriteria[i].CONDITION_START2) ? " " : oTools.CompileSQL(oFltrCriteria[i].CONDITION_START2.ToString()))
                                                 + " " + oTools.CompileSQL(oFltrCriteria[i].PROPERTY)
                                                 + " " + sPropValue
                                                 + " " + (string.IsNullOrWhiteSpace(oFltrCriteria[i].CONDITION_END1) ? " " : oTools.CompileSQL(oFltrCriteria[i].CONDITION_END1.ToString()))
                                                 + " " + (string.IsNullOrWhiteSpace(oFltrCriteria[i].CONDITION_END2) ? " " : oTools.CompileSQL(oFltrCriteria[i].CONDITION_END2.ToString()));
                    }
                }

                // Every single quote in the result, including those produced by MakingCondition,
                // is replaced with the marker string. This also runs when the result is empty.
                sWhereCondition = sWhereCondition.Replace("'", "*_NCS_SINGLE_QUOTES_*");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiagnostics = null;
                sAliasList = null;
                oTools = null;
                sarrConditionList = null;
            }
            return sWhereCondition;
        }

        /// <summary>
        /// Builds the empty input shape read by the DataSet overload of MakeFilterCondition: one
        /// table with the ten columns that method reads by name.
        /// </summary>
        public DataSet GetSchemaMakeFilterCondition()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataTable oDataTable = null;
            DataSet oInputDataSet = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);
                // The CTools instance is needed only to add the columns.
                CTools oTools = new CTools(ref moBaton);
                oInputDataSet = new DataSet();

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only column added with the final flag set to true.
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, true, true);
                oTools.AddInputDataColumn(ref oDataTable, "SL_NO", CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CONDITION_START1", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CONDITION_START2", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PROPERTY", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "OPERATOR", CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DATA_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CONDITION_END1", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "CONDITION_END2", CEnumerator.DBManager.DataTypes.STRING, true, false);
                // The table becomes Tables[0], the only table the DataSet overload reads.
                oInputDataSet.Tables.Add(oDataTable);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiagnostics = null;
                // Clearing the local reference does not remove the table, which the returned
                // DataSet still holds.
                oDataTable = null;
            }
            return oInputDataSet;
        }

        /// <summary>
        /// Same output as the list overload, read from the rows of Tables[0]. Any other tables in
        /// the DataSet are ignored.
        /// </summary>
        public string MakeFilterCondition(DataSet oDsFilterCondition)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<string> sAliasList = new List<string>();
            List<string> sIndexList = new List<string>();
            List<string> sDataTypeList = new List<string>();

            string sPropValue = string.Empty;
            string sWhereCondition = string.Empty;
            List<string> sarrConditionList = new List<string>(new string[] { "AND", "OR", "(", ")" });

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);
                // A null DataSet, a DataSet with no tables, or an empty first table returns an
                // empty string.
                if (oDsFilterCondition != null && oDsFilterCondition.Tables.Count > 0 && oDsFilterCondition.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsFilterCondition.Tables[0].Rows.Count; i++)
                    {
                        // A field counts as blank only when its ToString is empty. DBNull is
                        // therefore blank, but a whitespace-only string trims to "", which is not
                        // in the list, so it throws message 197. The list overload treats
                        // whitespace as blank instead.
                        if ((!(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_START1"].ToString().Length < 1) && (!sarrConditionList.Contains(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_START1"].ToString().ToUpper().Trim()))) || (!(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_START2"].ToString().Length < 1) && (!sarrConditionList.Contains(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_START2"].ToString().ToUpper().Trim()))) || ((!(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_END1"].ToString().Length < 1) && (!sarrConditionList.Contains(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_END1"].ToString().ToUpper().Trim()))) || (!(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_END2"].ToString().Length < 1) && (!sarrConditionList.Contains(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_END2"].ToString().ToUpper().Trim())))))
                        {
                            sAliasList = new List<string>();
                            throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.Operations, 197, sAliasList, CEnumerator.Language.ENGLISH));
                        }
                        // The (int) cast unboxes, so OPERATOR must hold Int32 values. Any other
                        // stored type throws InvalidCastException rather than message 198.
                        if (oDsFilterCondition.Tables[0].Rows[i]["OPERATOR"] == DBNull.Value || !(Enum.IsDefined(typeof(CEnumerator.Utilities.Operator), (int)oDsFilterCondition.Tables[0].Rows[i]["OPERATOR"])))
                        {
                            sAliasList = new List<string>();
                            throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.Operations, 198, sAliasList, CEnumerator.Language.ENGLISH));
                        }

                        // DATA_TYPE is cast straight to int without an enum check, so DBNull or a
                        // non-Int32 value throws here. An empty PROPERTY_VALUE goes through
                        // CompileSQL instead of becoming a space.
                        sPropValue = MakingCondition((CEnumerator.Utilities.Operator)(int)oDsFilterCondition.Tables[0].Rows[i]["OPERATOR"], oTools.CompileSQL(oDsFilterCondition.Tables[0].Rows[i]["PROPERTY_VALUE"].ToString()), (int)oDsFilterCondition.Tables[0].Rows[i]["DATA_TYPE"], oTools.CompileSQL(oDsFilterCondition.Tables[0].Rows[i]["PROPERTY"].ToString()));

                        // The spacing and order match the list overload, so both overloads give
                        // the same text for the same criteria.
                        sWhereCondition +=  " "  + " " + (oDsFilterCondition.Tables[0].Rows[i]["CONDITION_START1"].ToString().Length < 1 ? " " : oTools.CompileSQL(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_START1"].ToString()))
                                                 + " " + (oDsFilterCondition.Tables[0].Rows[i]["CONDITION_START2"].ToString().Length < 1 ? " " : oTools.CompileSQL(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_START2"].ToString()))
                                                 + " " + oTools.CompileSQL(oDsFilterCondition.Tables[0].Rows[i]["PROPERTY"].ToString())
                                                 + " " + sPropValue
                                                 + " " + (oDsFilterCondition.Tables[0].Rows[i]["CONDITION_END1"].ToString().Length < 1 ? " " : oTools.CompileSQL(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_END1"].ToString()))
                                                 + " " + (oDsFilterCondition.Tables[0].Rows[i]["CONDITION_END2"].ToString().Length < 1 ? " " : oTools.CompileSQL(oDsFilterCondition.Tables[0].Rows[i]["CONDITION_END2"].ToString()));
                    }

                    // Quotes are replaced only when text was built. Since every row adds spaces,
                    // this holds whenever the loop ran.
                    if (sWhereCondition.Length > 0)
                    {
                        sWhereCondition = sWhereCondition.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                    }
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiagnostics = null;
                sAliasList = null;
                oTools = null;
                sarrConditionList = null;
            }
            return sWhereCondition;
        }

        /// <summary>
        /// Records that the current user opened an object, after validation. Returns the ExecuteSQL
        /// result, or FAILURE when the input is null, invalid or raises an exception.
        /// </summary>
        public CEnumerator.ReturnCode ManageRecentList(RecentList oRecentList)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);

            List<string> sAliasList = null;
            List<string> sSQLList = null;
            List<string> sParameterList = null;
            string sValue = string.Empty;
            string sIndex = string.Empty;
            string sDataType = string.Empty;
            string sOpr = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);
                
                // Message 2 of the Operations module is used here. ValidateManageRecentList also
                // checks for null, but with the Projects module message.
                if (oRecentList == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Operations, 2, null, CEnumerator.Language.ENGLISH), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return eReturnCode;
                }


                // The validator adds its own messages, so none is added here on failure.
                if (ValidateManageRecentList(oRecentList) == CEnumerator.ReturnCode.FAILURE)
                {
                    return eReturnCode;
                }

                sSQLList = new List<string>();
                sParameterList = new List<string>();
                // Statement 3014 receives six values in a fixed order: object id, object type,
                // timestamp, login name, user id and group type. The order must match the
                // statement's placeholders.
                sParameterList.Add(oRecentList.OBJECT_ID.ToString());
                sParameterList.Add(oRecentList.OBJECT_TYPE.ToString());
                sParameterList.Add(oTools.GetDate(CEnumerator.TimeAccuracy.MINUTES));
                // A null login name throws here. The catch below turns that into a Projects
                // message and the method returns FAILURE.
                sParameterList.Add(moBaton.msLoginName.ToString());
                sParameterList.Add(moBaton.iUserId.ToString());
                sParameterList.Add(oRecentList.GROUP_TYPE.ToString());
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Operations, 3014, sParameterList));

                // A new list is created so that statement 2087 receives only the object type and
                // user id.
                sParameterList = new List<string>();
                sParameterList.Add(oRecentList.OBJECT_TYPE.ToString());
                sParameterList.Add(moBaton.iUserId.ToString());
                sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Operations, 2087, sParameterList));

                // The list holds both statements at this point, so ExecuteSQL always runs once
                // with both.
                if (sSQLList.Count > 0)
                {
                    // Both statements go to ExecuteSQL in one call, and its return code becomes
                    // the method's result.
                    eReturnCode = oDBManager.ExecuteSQL(sSQLList);
                }
            }
            catch (Exception ex)
            {
                // The exception text is passed as the alias for message 1 of the Projects module.
                sAliasList = new List<string>();
                sAliasList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 1, sAliasList, CEnumerator.Language.ENGLISH), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiagnostics = null;
                oDBManager = null;
                sAliasList = null;
                sSQLList = null;
                oTools = null;
            }

            return eReturnCode;
        }

        /// <summary>
        /// Adds a message for each failed field check instead of stopping at the first, so one call
        /// can report both a bad OBJECT_ID and a bad OBJECT_TYPE.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageRecentList(RecentList oRecentList)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet oDSObjectPropertyAccess;
            DataSet oDSInputDataSet;
            DataSet oDSOutputDataSet;
            List<string> sAliasList = null;
            List<CMessage> sMessageList = new List<CMessage>();
            bool bValidationStatus = true;
            string sSQL = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);

                if (oRecentList == null)
                {
                    bValidationStatus = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 2, null, CEnumerator.Language.ENGLISH), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                    return eReturnCode;
                }

                // When the generic input check fails, its messages are copied to the baton only if
                // the list is non-empty. The method then returns at once and skips the field
                // checks below.
                if (!oTools.ValidateInputData(oRecentList, ref sMessageList))
                {
                    if (sMessageList != null)
                    {
                        if (sMessageList.Count > 0)
                        {
                            moBaton.Messages.AddRange(sMessageList);
                        }
                    }
                    return eReturnCode;
                }

                // OBJECT_ID must be present and not negative, so 0 is accepted.
                if (!(oRecentList.OBJECT_ID.HasValue) || (oRecentList.OBJECT_ID < 0))
                {
                    bValidationStatus = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 2, null, CEnumerator.Language.ENGLISH), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                }

                // OBJECT_TYPE must be present and defined in the Objects enum.
                if (!(oRecentList.OBJECT_TYPE.HasValue) || (!Enum.IsDefined(typeof(CEnumerator.Objects), oRecentList.OBJECT_TYPE)))
                {
                    bValidationStatus = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 2, null, CEnumerator.Language.ENGLISH), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
                }



                // SUCCESS is set only if no check above cleared the flag.
                if (bValidationStatus)
                {
                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }

            }
            catch (Exception ex)
            {
                // An exception leaves eReturnCode at FAILURE, which ManageRecentList treats as a
                // failed validation.
                sAliasList = new List<string>();
                sAliasList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 1, sAliasList, CEnumerator.Language.ENGLISH), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiagnostics = null;
                oDBManager = null;
                sAliasList = null;
                oTools = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// This is to get Recently opened Projects
        /// </summary>
        public DataResponse GetRecentList(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            List<string> sAliasList = null;
            List<string> oParameterList = null;
            Dictionary<string, string> sarrSQL = null;
            int iRowCount = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.IN);

                // The query runs through this local manager, and the row count is read with it as
                // well.
                CDBManager oCDBManager = new CDBManager(ref moBaton);

                // The row cap is read from SYS_CONFIG.NUMBER_OF_OPENED_PROJECTS. Any non-success
                // result falls back to 5.
                if (oCDBManager.GetFieldValue<int>("SYS_CONFIG", "NUMBER_OF_OPENED_PROJECTS", ref iRowCount) != CEnumerator.ReturnCode.SUCCESS)
                {
                    iRowCount = 5;
                }

                sarrSQL = new Dictionary<string, string>();

                oParameterList = new List<string>();
                // Statement 260 takes the row count first, then the user id.
                oParameterList.Add(iRowCount.ToString());
                oParameterList.Add(moBaton.iUserId.ToString());
                
                // The key "RecentList" names the result set inside the returned DataResponse.
                sarrSQL.Add("RecentList", CSQLManager.GetSQL(CEnumerator.Modules.Projects, 260, oParameterList));
                oDataResponse = oCDBManager.GetData(sarrSQL);
                // COMPLETE is set only when the fetch does not throw. On an exception the caller
                // gets the empty DataResponse created above, plus an error message.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ProcessStatus.COMPLETE;
            }
            catch (Exception ex)
            {
                sAliasList = new List<string>();
                sAliasList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 1, sAliasList, CEnumerator.Language.ENGLISH), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OUT);
                oDiagnostics = null;
                oDBManager = null;
                sAliasList = null;
                oParameterList = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// This Method is used to create a DataTable from Object to process by the DBManger
        /// </summary>
        public static DataTable CreateDataTable<T>(T TObject)
        {
            // typeof(T) is used rather than the runtime type, so when T is a base type, properties
            // declared only on a derived object are not included. GetProperties with no flags
            // returns public properties.
            PropertyInfo[] arrPinfobject = typeof(T).GetProperties();
            DataTable sDataTable = new DataTable();
            foreach (PropertyInfo sProperty in arrPinfobject)
            {
                // Nullable property types are unwrapped to their underlying type, because
                // DataColumn does not accept Nullable<T>. For example, an int? property becomes an
                // Int32 column.
                sDataTable.Columns.Add(new DataColumn(sProperty.Name, (Nullable.GetUnderlyingType(sProperty.PropertyType) ?? sProperty.PropertyType)));
            }
            // Values are read in the same order as the columns, since both loops walk
            // arrPinfobject. Position i in the row therefore matches column i.
            var values = new object[arrPinfobject.Length];
            for (int i = 0; i < arrPinfobject.Length; i++)
            {
                values[i] = arrPinfobject[i].GetValue(TObject);
            }
            // The result always has exactly one row, holding the values of the single object
            // passed in.
            sDataTable.Rows.Add(values);
            return sDataTable;
        }
    }
}
