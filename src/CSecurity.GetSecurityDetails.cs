/*
 * Reads security settings from the database at five levels (object, genealogy, module, master item
 * and workflow) and returns each as a DataSet. GetSchemaGetSecurityDetails builds an empty
 * INPUT_MAIN table whose columns describe the request for a chosen level. GetSecurityDetails reads
 * row 0 of a filled copy of that table and dispatches to the matching user-wise or group-wise
 * reader, picking user-wise whenever a LOGIN_NAME column exists. Each reader puts its arguments,
 * in a fixed order, into a string list, has CSQLManager.GetSQL build the query for a numbered SQL
 * entry from it, and runs that query through a CDBManager built on the shared moBaton. Every
 * method brackets its work with entry and exit diagnosis calls, the exit call placed in finally so
 * it runs on return and on exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    /// <summary>
    /// This class is used to manage securities.
    /// </summary>
    public partial class CSecurity
    {
        #region " Get Security Details "

        /// <summary>
        /// This function is used to get genealogy object securities by user group
        /// </summary>
        /// <returns>This function returns the genealogy object securities by user group</returns>
        public DataSet GetGroupWiseGenealogySecurityDetails(int iGenoKey = -1, int iUserGroupID = -1)
        {
            // Fetches group-level genealogy security. For a positive key it looks up the genealogy
            // row's OBJECT value and then that object's table definition; when a definition is
            // found, the query is passed through FilterFields with a field list, otherwise the
            // plain query is sent. The diagnostics object is created before try, so a failure in
            // its constructor skips the exit call in finally.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDsResult = null;
            string sSQL = String.Empty;
            List<string> oParamInfo = null;
            // Receives the OBJECT value through ref; it starts at -1 because C# requires a ref
            // argument to be assigned before the call.
            int iObject = -1;
            DataSet oDsLookUp = null;
            DataSet oDsLanguage = null;
            string sTmpFieldList = String.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);
                oParamInfo = new List<string>();
                oDBManager = new CDBManager(ref moBaton);
                // Only a positive key gets the lookup. A key of 0 or the default -1 goes straight
                // to the else branch below and is still sent as the first parameter, e.g. as "-1".
                if (iGenoKey > 0)
                {
                    oDsLookUp = new DataSet();
                    // Builds a one-parameter DataSet naming GENO_KEY as an integer, which is
                    // passed to GetFieldValue together with the table name GENEALOGY and the
                    // column name OBJECT.
                    CSQLManager.MakeParm(ref oDsLookUp, "GENO_KEY", CEnumerator.DBManager.DataTypes.ENT_INT, iGenoKey.ToString());
                    oDBManager.GetFieldValue<int>("GENEALOGY", "OBJECT", ref iObject, oDsLookUp);

                    oParamInfo = new List<string>();
                    oParamInfo.Add(iObject.ToString());
                    // The object number found above is the only parameter of the table definition
                    // query.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)CEnumerator.SQLQuery.GET_TABLE_DEF_INFO, oParamInfo);
                    oDsLanguage = oDBManager.GetData(sSQL, false);

                    // A null DataSet, no tables or no rows all fall through to the else branch, so
                    // a missing definition yields the unfiltered query rather than an error.
                    if ((oDsLanguage != null) && oDsLanguage.Tables.Count > 0 && oDsLanguage.Tables[0].Rows.Count > 0)
                    {
                        sTmpFieldList = oDsLanguage.Tables[0].Rows[0]["FIELD_LIST"].ToString();
                        // Fixed columns go in front of the stored list, so a FIELD_LIST of "A,B"
                        // becomes
                        // "GROUP_CODE,GROUP_DESC,OBJECT_TYPE,GENO_KEY,LAST_EDITED_BY,LAST_EDITED_ON,A,B".
                        // Only row 0 of the definition is read.
                        sTmpFieldList = "GROUP_CODE,GROUP_DESC,OBJECT_TYPE,GENO_KEY,LAST_EDITED_BY,LAST_EDITED_ON," + sTmpFieldList;

                        oParamInfo = new List<string>();
                        // The key comes first and the group ID second. The same order is repeated
                        // in all three branches, so any change to the query's placeholders must be
                        // matched in each of them.
                        oParamInfo.Add(iGenoKey.ToString());
                        oParamInfo.Add(iUserGroupID.ToString());

                        // FilterFields receives the finished query text and the combined field
                        // list; this is the only step that differs from the other two branches.
                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)CEnumerator.SQLQuery.GET_GENO_GROUP_SECURITY_DETAILS, oParamInfo), sTmpFieldList);
                    }
                    else
                    {
                        oParamInfo = new List<string>();
                        oParamInfo.Add(iGenoKey.ToString());
                        oParamInfo.Add(iUserGroupID.ToString());

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)CEnumerator.SQLQuery.GET_GENO_GROUP_SECURITY_DETAILS, oParamInfo);
                    }
                }
                else
                {
                    oParamInfo = new List<string>();
                    oParamInfo.Add(iGenoKey.ToString());
                    oParamInfo.Add(iUserGroupID.ToString());

                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)CEnumerator.SQLQuery.GET_GENO_GROUP_SECURITY_DETAILS, oParamInfo);
                }

                oDsResult = new DataSet();
                // The result is whatever GetData returns, which replaces the empty DataSet created
                // on the line before; GetSecurityDetails later renames its first table.
                oDsResult = oDBManager.GetData(sSQL, false);

                return oDsResult;
            }
            finally
            {
                // Runs on normal return and on exceptions, so every entry diagnosis is paired with
                // an exit one.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);
                oDiagnostics = null;
                oDBManager = null;
                oParamInfo = null;
            }
        }

        /// <summary>
        /// This function is used to get group level securities.
        /// </summary>
        /// <returns>This function returns group level securities.</returns>
        public DataSet GetGroupWiseMasterSecurityDetails(int iMasterItemId, int iUserGroupId = -1)
        {
            // Fetches group-level security for one master item, with the item ID and the group ID
            // as the query's two parameters, in that order.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsResult = null;
            string sSQL = string.Empty;
            List<string> oParamInfo = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);

                oParamInfo = new List<string>();
                // Only negative IDs are rejected, so 0 passes and is sent as "0", whereas the
                // module readers reject 0 as well. The group ID is not checked, and its default of
                // -1 is sent as "-1".
                if (iMasterItemId < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE, (int)CEnumerator.CoreMessages.PARAMS_CANNOT_BE_NULL_OR_EMPTY));
                }
                oParamInfo.Add(iMasterItemId.ToString());
                oParamInfo.Add(iUserGroupId.ToString());

                // The database manager is created only after validation, so a rejected ID never
                // constructs one.
                CDBManager oDBManager = new CDBManager(ref moBaton);

                oDsResult = new DataSet();
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)(CEnumerator.SQLQuery.GET_MI_GROUP_SECURITY_DETAILS), oParamInfo);
                oDsResult = oDBManager.GetData(sSQL, false);

                return oDsResult;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);
                // Only the diagnostics object and the parameter list are cleared here, because
                // oDBManager is declared inside try and goes out of scope there.
                oDiagnostics = null;
                oParamInfo = null;
            }
        }

        /// <summary>
        /// This function is used to get module security details by user group.
        /// </summary>
        /// <returns>This function returns the module level securities by user group.</returns>
        public DataSet GetGroupWiseModuleSecurityDetails(int iModuleId, int iUserGroupId = -1)
        {
            // Same flow as the group master reader, but keyed by a module ID and using the module
            // group query.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsResult = null;
            string sSQL = string.Empty;
            List<string> oParamInfo = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);

                oParamInfo = new List<string>();
                // Zero and negative module IDs are rejected. For example, iModuleId 0 throws,
                // while 1 proceeds with the parameters "1" and the group ID.
                if (iModuleId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE, (int)CEnumerator.CoreMessages.PARAMS_CANNOT_BE_NULL_OR_EMPTY));
                }
                oParamInfo.Add(iModuleId.ToString());
                oParamInfo.Add(iUserGroupId.ToString());

                CDBManager oDBManager = new CDBManager(ref moBaton);

                oDsResult = new DataSet();
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)(CEnumerator.SQLQuery.GET_MODULE_GROUP_SECURITY_DETAILS), oParamInfo);
                oDsResult = oDBManager.GetData(sSQL, false);

                return oDsResult;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);
                oDiagnostics = null;
                oParamInfo = null;
            }
        }

        /// <summary>
        /// This function is used to group object securities.
        /// </summary>
        /// <returns>This function returns the group level object securities</returns>
        public DataSet GetGroupWiseObjectSecurityDetails(int iUserGroupId = -1, CEnumerator.Objects eObjectType = CEnumerator.Objects.NOT_AVAILABLE, int iObjectId = -1)
        {
            // Fetches group-level object security with three parameters, in the order object type,
            // object ID, user group ID.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsResult = null;
            string sSQL = string.Empty;
            // Holds -1, which is sent in place of the object type when the enum's integer value is
            // -1.
            int iNoObjectType = -1;
            List<string> oParamInfo = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);

                oParamInfo = new List<string>();
                // When the enum value is -1, the cast gives -1 and iNoObjectType is also -1, so
                // either branch sends "-1" as the first parameter. Any other member is sent as its
                // integer, e.g. a member with value 3 becomes "3".
                if ((int)eObjectType == -1)
                {
                    oParamInfo.Add(iNoObjectType.ToString());
                }
                else
                {
                    oParamInfo.Add(((int)eObjectType).ToString());
                }
                // The object ID and the group ID are not validated; their defaults of -1 reach the
                // query as "-1".
                oParamInfo.Add(iObjectId.ToString());
                oParamInfo.Add(iUserGroupId.ToString());

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDsResult = new DataSet();
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)(CEnumerator.SQLQuery.GET_GROUP_OBJECT_SECURITY_DETAILS), oParamInfo);
                oDsResult = oDBManager.GetData(sSQL, false);

                return oDsResult;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);
                oDiagnostics = null;
                oParamInfo = null;
            }
        }

        /// <summary>
        /// This function is used to get the input schema for a security details request.
        /// </summary>
        public DataSet GetSchemaGetSecurityDetails(CEnumerator.SecurityLevel eSecurityLevel, bool IsUserWise)
        {
            // Builds the empty request table that GetSecurityDetails expects, naming the columns
            // it will read for the given level.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsResult = null;
            DataTable oDtInput = null;
            CTools oTools = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);

                oTools = new CTools(ref moBaton);
                oDsResult = new DataSet();
                oDtInput = new DataTable();
                // GetSecurityDetails looks up the table by exactly this name and throws if it is
                // absent.
                oDtInput.TableName = "INPUT_MAIN";

                switch (eSecurityLevel)
                {
                    case CEnumerator.SecurityLevel.NC_SHELL_SECURITY:
                        // IsUserWise puts LOGIN_NAME in place of USER_GROUP_ID. GetSecurityDetails
                        // makes the same choice by testing whether LOGIN_NAME is present, so a
                        // table carrying both columns is treated as user-wise.
                        if (IsUserWise)
                        {
                            oTools.AddInputDataColumn(ref oDtInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.ENT_VARCHAR, true, false);
                            // These columns are declared as ENT_INT, and GetSecurityDetails reads
                            // them with a direct (int) unboxing cast, so the values stored in them
                            // must be boxed int.
                            oTools.AddInputDataColumn(ref oDtInput, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                            oTools.AddInputDataColumn(ref oDtInput, "OBJECT_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                        }
                        else
                        {
                            oTools.AddInputDataColumn(ref oDtInput, "USER_GROUP_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                            oTools.AddInputDataColumn(ref oDtInput, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                            oTools.AddInputDataColumn(ref oDtInput, "OBJECT_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                        }
                        break;

                    case CEnumerator.SecurityLevel.NC_SHELL_GENO_SECURITY:
                        if (IsUserWise)
                        {
                            oTools.AddInputDataColumn(ref oDtInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.ENT_VARCHAR, true, false);
                            oTools.AddInputDataColumn(ref oDtInput, "GENO_KEY", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                        }
                        else
                        {
                            oTools.AddInputDataColumn(ref oDtInput, "USER_GROUP_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                            oTools.AddInputDataColumn(ref oDtInput, "GENO_KEY", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                        }
                        break;

                    case CEnumerator.SecurityLevel.NC_SHELL_MODULE_SECURITY:
                        if (IsUserWise)
                        {
                            oTools.AddInputDataColumn(ref oDtInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.ENT_VARCHAR, true, false);
                            oTools.AddInputDataColumn(ref oDtInput, "MODULE_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                        }
                        else
                        {
                            oTools.AddInputDataColumn(ref oDtInput, "USER_GROUP_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                            oTools.AddInputDataColumn(ref oDtInput, "MODULE_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                        }
                        break;

                    case CEnumerator.SecurityLevel.NC_SHELL_MASTER_SECURITY:
                        if (IsUserWise)
                        {
                            oTools.AddInputDataColumn(ref oDtInput, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.ENT_VARCHAR, true, false);
                            oTools.AddInputDataColumn(ref oDtInput, "MASTER_ITEM_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                        }
                        else
                        {
                            oTools.AddInputDataColumn(ref oDtInput, "USER_GROUP_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                            oTools.AddInputDataColumn(ref oDtInput, "MASTER_ITEM_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                        }
                        break;

                    case CEnumerator.SecurityLevel.NC_SHELL_WORKFLOW_SECURITY:
                        // Workflow requests ignore IsUserWise and get the same three columns
                        // either way. TEAM_TEMPLATE later selects between the user and team
                        // queries inside GetWorkFlowSecurityDetails.
                        oTools.AddInputDataColumn(ref oDtInput, "WF_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                        oTools.AddInputDataColumn(ref oDtInput, "STAGE_ID", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                        oTools.AddInputDataColumn(ref oDtInput, "TEAM_TEMPLATE", CEnumerator.DBManager.DataTypes.ENT_INT, true, false);
                        break;
                }

                // A level not named in the switch still returns an INPUT_MAIN table, but one with
                // no columns.
                oDsResult.Tables.Add(oDtInput);

                return oDsResult;
            }
            finally
            {
                // Clearing the local references here does not affect the returned DataSet, which
                // still holds the table.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);
                oDiagnostics = null;
                oTools = null;
                oDtInput = null;
            }
        }

        /// <summary>
        /// This function is used to get user wise genealogy securities
        /// </summary>
        /// <returns>This function returns the user wise  genealogy securities</returns>
        public DataSet GetUserWiseGenealogySecurityDetails(int iGenoKey = -1, string sLoginName = "")
        {
            // User-wise counterpart of the group genealogy reader. It does the same lookup and
            // filtering, but sends the login name as the second parameter and puts LOGIN_NAME at
            // the head of the field list instead of the group columns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            DataSet oDsResult = null;
            string sSQL = String.Empty;
            List<string> oParamInfo = null;
            int iObject = -1;
            DataSet oDsLookUp = null;
            DataSet oDsLanguage = null;
            string sTmpFieldList = String.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);
                oDBManager = new CDBManager(ref moBaton);
                // As in the group reader, a key of 0 or less skips both the definition lookup and
                // the filter.
                if (iGenoKey > 0)
                {
                    oDsLookUp = new DataSet();
                    CSQLManager.MakeParm(ref oDsLookUp, "GENO_KEY", CEnumerator.DBManager.DataTypes.ENT_INT, iGenoKey.ToString());
                    oDBManager.GetFieldValue<int>("GENEALOGY", "OBJECT", ref iObject, oDsLookUp);

                    oParamInfo = new List<string>();
                    oParamInfo.Add(iObject.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)CEnumerator.SQLQuery.GET_TABLE_DEF_INFO, oParamInfo);
                    oDsLanguage = oDBManager.GetData(sSQL, false);

                    if ((oDsLanguage != null) && oDsLanguage.Tables.Count > 0 && oDsLanguage.Tables[0].Rows.Count > 0)
                    {
                        sTmpFieldList = oDsLanguage.Tables[0].Rows[0]["FIELD_LIST"].ToString();
                        // For example, a FIELD_LIST of "A,B" becomes
                        // "LOGIN_NAME,OBJECT_TYPE,GENO_KEY,LAST_EDITED_BY,LAST_EDITED_ON,A,B". The
                        // group reader puts GROUP_CODE and GROUP_DESC where this one puts
                        // LOGIN_NAME.
                        sTmpFieldList = "LOGIN_NAME,OBJECT_TYPE,GENO_KEY,LAST_EDITED_BY,LAST_EDITED_ON," + sTmpFieldList;

                        oParamInfo = new List<string>();
                        oParamInfo.Add(iGenoKey.ToString());
                        // The login name is added as given; the empty default stays an empty
                        // string and is not checked.
                        oParamInfo.Add(sLoginName);

                        sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)CEnumerator.SQLQuery.GET_GENO_USER_SECURITY_DETAILS, oParamInfo), sTmpFieldList);
                    }
                    else
                    {
                        oParamInfo = new List<string>();
                        oParamInfo.Add(iGenoKey.ToString());
                        oParamInfo.Add(sLoginName);

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)CEnumerator.SQLQuery.GET_GENO_USER_SECURITY_DETAILS, oParamInfo);
                    }
                }
                else
                {
                    oParamInfo = new List<string>();
                    oParamInfo.Add(iGenoKey.ToString());
                    oParamInfo.Add(sLoginName);

                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)CEnumerator.SQLQuery.GET_GENO_USER_SECURITY_DETAILS, oParamInfo);
                }
                oDsResult = new DataSet();
                // Whatever GetData returns becomes the result, as in the group genealogy reader.
                oDsResult = oDBManager.GetData(sSQL, false);

                return oDsResult;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);
                oDiagnostics = null;
                oDBManager = null;
                oParamInfo = null;
            }
        }

        /// <summary>
        /// This function is used to get master level securities.
        /// </summary>
        /// <returns>This function returns the master level securities</returns>
        public DataSet GetUserWiseMasterSecurityDetails(int iMasterItemId, string sLoginName = "")
        {
            // Fetches one user's security for a master item, with the item ID then the login name
            // as parameters.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsResult = null;
            string sSQL = string.Empty;
            List<string> oParamInfo = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);

                oParamInfo = new List<string>();

                // As in the group master reader, negative IDs throw and 0 is allowed; the login
                // name is not checked.
                if (iMasterItemId < 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE, (int)CEnumerator.CoreMessages.PARAMS_CANNOT_BE_NULL_OR_EMPTY));
                }
                oParamInfo.Add(iMasterItemId.ToString());
                oParamInfo.Add(sLoginName);

                CDBManager oDBManager = new CDBManager(ref moBaton);

                oDsResult = new DataSet();
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)(CEnumerator.SQLQuery.GET_MI_USER_SECURITY_DETAILS), oParamInfo);
                oDsResult = oDBManager.GetData(sSQL, false);

                return oDsResult;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);
                oDiagnostics = null;
                oParamInfo = null;
            }
        }

        /// <summary>
        /// This function is used to get module level securities.
        /// </summary>
        public DataSet GetUserWiseModuleSecurityDetails(int iModuleId, string sLoginName = "")
        {
            // Module counterpart for a single user, with the module ID then the login name as
            // parameters.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsResult = null;
            string sSQL = string.Empty;
            List<string> oParamInfo = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);

                oParamInfo = new List<string>();

                // Rejects 0 and below, matching GetGroupWiseModuleSecurityDetails.
                if (iModuleId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE, (int)CEnumerator.CoreMessages.PARAMS_CANNOT_BE_NULL_OR_EMPTY));
                }
                oParamInfo.Add(iModuleId.ToString());
                oParamInfo.Add(sLoginName);

                CDBManager oDBManager = new CDBManager(ref moBaton);

                oDsResult = new DataSet();
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)(CEnumerator.SQLQuery.GET_MODULE_USER_SECURITY_DETAILS), oParamInfo);
                oDsResult = oDBManager.GetData(sSQL, false);

                return oDsResult;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);
                oDiagnostics = null;
                oParamInfo = null;
            }
        }

        /// <summary>
        /// This function is used to get user object securities.
        /// </summary>
        public DataSet GetUserWiseObjectSecurityDetails(string sLoginName = "", CEnumerator.Objects eObjectType = CEnumerator.Objects.NOT_AVAILABLE, int iObjectId = 0)
        {
            // Fetches one user's object security, with the parameters object type, object ID,
            // login name, in that order.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsResult = null;
            string sSQL = string.Empty;
            List<string> oParamInfo = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);

                oParamInfo = new List<string>();
                // Unlike the group version, there is no -1 special case: the enum's integer is
                // always sent. The default iObjectId here is 0 rather than -1, so the query
                // receives "0" when the argument is omitted.
                oParamInfo.Add(((int)eObjectType).ToString());
                oParamInfo.Add(iObjectId.ToString());
                oParamInfo.Add(sLoginName);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDsResult = new DataSet();
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)(CEnumerator.SQLQuery.GET_USER_OBJECT_SECURITY_DETAILS), oParamInfo);
                oDsResult = oDBManager.GetData(sSQL, false);

                return oDsResult;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);
                oDiagnostics = null;
                oParamInfo = null;
            }
        }

        /// <summary>
        /// This function is used to get workflow securities.
        /// </summary>
        public DataSet GetWorkFlowSecurityDetails(int iWFId, int iTeamTemplate, int iStageId = -1)
        {
            // Chooses between the user and team workflow queries by iTeamTemplate; both take the
            // workflow ID and the stage ID as their two parameters.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsResult = null;
            string sSQL = string.Empty;
            List<string> oParamInfo = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);
                oParamInfo = new List<string>();
                // A template other than Team or User throws whatever the workflow ID is, here for
                // a negative ID and at the final else otherwise. A negative ID with a valid
                // template passes and is sent, e.g. as "-1".
                if (iWFId < 0)
                {
                    if (iTeamTemplate != (int)CEnumerator.TemplateType.Team && iTeamTemplate != (int)CEnumerator.TemplateType.User)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE, (int)CEnumerator.CoreMessages.PARAMS_CANNOT_BE_NULL_OR_EMPTY));
                    }
                }
                oParamInfo.Add(iWFId.ToString());
                // The stage defaults to -1 and is never validated. The template itself is not a
                // query parameter; it only selects which query is built.
                oParamInfo.Add(iStageId.ToString());

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDsResult = new DataSet();
                // User is tested before Team, and any other value reaches the exception below.
                if (iTeamTemplate == (int)CEnumerator.TemplateType.User)
                {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)(CEnumerator.SQLQuery.GET_USER_WF_SECURITY_DETAILS), oParamInfo);
                }
                else if (iTeamTemplate == (int)CEnumerator.TemplateType.Team)
                {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CORE, (int)(CEnumerator.SQLQuery.GET_GROUP_WF_SECURITY_DETAILS), oParamInfo);
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE, (int)CEnumerator.CoreMessages.PARAMS_CANNOT_BE_NULL_OR_EMPTY));
                }
                // GetData runs only after one of the two queries has been chosen, so the throwing
                // branch never touches the database.
                oDsResult = oDBManager.GetData(sSQL, false);

                return oDsResult;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);
                oDiagnostics = null;
                oParamInfo = null;
            }
        }

        /// <summary>
        /// This function is used to get securities.
        /// </summary>
        public DataSet GetSecurityDetails(CEnumerator.SecurityLevel eSecurityLevel, DataSet oDsInput)
        {
            // Validates the request DataSet, reads row 0 of INPUT_MAIN and forwards its values to
            // the reader for the given level; any further rows are ignored.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsResult = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_ENTRY);
                oDsResult = new DataSet();

                // A missing INPUT_MAIN table, or one with no rows, throws. A null oDsInput fails
                // earlier, with a NullReferenceException on the Tables access.
                if (!oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0) {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CORE, (int)CEnumerator.CoreMessages.PARAMS_CANNOT_BE_NULL_OR_EMPTY));
                }

                switch (eSecurityLevel)
                {
                    case CEnumerator.SecurityLevel.NC_SHELL_SECURITY:
                        // The presence of LOGIN_NAME, not its value, selects the user-wise reader,
                        // so an empty login name still goes the user-wise way.
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("LOGIN_NAME"))
                        {
                            // Each (int) cast unboxes the stored value, so DBNull or a non-int
                            // value such as a long throws InvalidCastException. OBJECT_TYPE is
                            // unboxed to int before the enum conversion. A missing column throws
                            // ArgumentException from the DataRow indexer.
                            oDsResult = GetUserWiseObjectSecurityDetails(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString(), (CEnumerator.Objects)(int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"], (int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"]);
                        }
                        else
                        {
                            oDsResult = GetGroupWiseObjectSecurityDetails((int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_GROUP_ID"], (CEnumerator.Objects)(int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"], (int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"]);
                        }
                        break;

                    case CEnumerator.SecurityLevel.NC_SHELL_GENO_SECURITY:
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("LOGIN_NAME"))
                        {
                            // A GENO_KEY of 0 or less reaches the reader's unfiltered branch
                            // instead of being rejected.
                            oDsResult = GetUserWiseGenealogySecurityDetails((int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"], oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString());
                        }
                        else
                        {
                            oDsResult = GetGroupWiseGenealogySecurityDetails((int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"], (int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_GROUP_ID"]);
                        }
                        break;

                    case CEnumerator.SecurityLevel.NC_SHELL_MODULE_SECURITY:
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("LOGIN_NAME"))
                        {
                            // A MODULE_ID of 0 or less makes the reader throw.
                            oDsResult = GetUserWiseModuleSecurityDetails((int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["MODULE_ID"], oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString());
                        }
                        else
                        {
                            oDsResult = GetGroupWiseModuleSecurityDetails((int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["MODULE_ID"], (int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_GROUP_ID"]);
                        }
                        break;

                    case CEnumerator.SecurityLevel.NC_SHELL_MASTER_SECURITY:
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("LOGIN_NAME"))
                        {
                            oDsResult = GetUserWiseMasterSecurityDetails((int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["MASTER_ITEM_ID"], oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString());
                        }
                        else
                        {
                            // A negative MASTER_ITEM_ID makes the reader throw; 0 is accepted.
                            oDsResult = GetGroupWiseMasterSecurityDetails((int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["MASTER_ITEM_ID"], (int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_GROUP_ID"]);
                        }

                        break;

                    case CEnumerator.SecurityLevel.NC_SHELL_WORKFLOW_SECURITY:
                        // Workflow has no user or group split here. TEAM_TEMPLATE is passed
                        // through and picks the query inside the reader, so a value other than
                        // User or Team throws there.
                        oDsResult = GetWorkFlowSecurityDetails((int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_ID"], (int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEAM_TEMPLATE"], (int)oDsInput.Tables["INPUT_MAIN"].Rows[0]["STAGE_ID"]);
                        break;
                }

                // A level outside the switch leaves in oDsResult the empty DataSet created at the
                // start of the method. If a reader's GetData returned null, the rename is skipped
                // and null is returned.
                if (oDsResult != null)
                {
                    // Callers find the settings under the name SECURITY_SETTINGS, whatever name
                    // the query gave the table.
                    oDsResult.Tables[0].TableName = "SECURITY_SETTINGS";
                }

                return oDsResult;
            }
            finally
            {
                // The exit diagnosis is logged even when validation or a reader throws.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON_METHOD_EXIT);
                oDiagnostics = null;
            }
        }

        #endregion
    }
}
