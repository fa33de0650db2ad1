/*
 * Validates and applies per-object security for users and groups, and builds an empty input
 * DataSet for workflow security. ManageObjectSecurity first calls ValidateManageObjectSecurity,
 * which checks the input tables and the genealogy flag, confirms the object exists, confirms the
 * caller is an admin or the object's creator, and confirms every listed user and group exists. It
 * then resolves each security detail to a database field, builds one SET clause for users and one
 * for groups, and queues insert and update statements per user and per group, adding version-level
 * statements when the genealogy flag is 1. All queued statements run inside one transaction that
 * the finally block commits on success or rolls back otherwise. Both object-security methods
 * report problems by adding messages to moBaton.Messages and returning Failed, not by throwing to
 * the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Common = Wrench_Shared.CEnumerator.Common;
using Security = Wrench_Shared.CEnumerator.MessageBank.Security;
using Document = Wrench_Shared.CEnumerator.Document;


namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Returns Successful only if every check passes. Some checks clear storeRowInDictionary
        /// and keep going, so several problems can be reported in one call. The genealogy flag,
        /// object lookup and access checks return Failed at once. When
        /// ValidateDataManageObjectSecurity fails, this method adds no message of its own before
        /// returning.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageObjectSecurity(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager dbManager = null;
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Failed;
            DataSet oDsData = null;
            DataSet dsTeamCompletenessCouter = null;
            List<string> lstLogParams = null;
            List<string> lstParams = null;
            string sQuery = string.Empty;
            string sTempLoginName = string.Empty;
            string sTempGroupName = string.Empty;
            int iSecurityType = -1;
            int iApplyToAllInGenealogy = -1;
            bool storeRowInDictionary = true;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // At least two tables and a non-empty INPUT_MAIN are required. The exception
                // thrown here is caught below, so the caller gets UnknownError carrying this
                // message's text, and Failed.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)Common.InvalidInputData));
                }

                //User or Group Inputs need to be provided, otherwise user will not be able to assign anything - validation failed
                if(oDsInput.Tables["INPUT_USERS"].Rows.Count < 1 && oDsInput.Tables["INPUT_GROUPS"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)Security.UserOrGroupInputMissing));
                    // Checking continues, so user and group problems are still collected. The
                    // cleared flag guarantees the final result is Failed.
                    storeRowInDictionary = false;
                }

                if (ValidateDataManageObjectSecurity(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    return iReturnCode;
                }
                
                // Int32.TryParse writes 0 when it fails. An empty or non-numeric flag is therefore
                // treated as 0 and accepted. For example, "yes" becomes 0 and passes, while "2" is
                // rejected below.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPLY_TO _ALL_IN_GENEALOGY"].ToString(), out iApplyToAllInGenealogy);
                if (iApplyToAllInGenealogy != 0 && iApplyToAllInGenealogy != 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)Security.InvalidApplyToAllInGenealogyFlag));
                    storeRowInDictionary = false;
                    return iReturnCode;
                }

                lstParams = new List<string>();
                lstParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString());
                // The object lookup is given the column list GENO_KEY,CREATED_BY. CREATED_BY feeds
                // the access check below, and ManageObjectSecurity reads GENO_KEY from the same
                // query.
                sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)Document.GetObjectInfo, lstParams), "GENO_KEY,CREATED_BY");

                dbManager = new CDBManager(ref moBaton);
                oDsData = new DataSet();
                oDsData = dbManager.GetData(sQuery);

                if (oDsData == null || oDsData.Tables.Count < 1 || oDsData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)Security.ObjectNotFound));
                    storeRowInDictionary = false;
                    return iReturnCode;
                }

                // Admin users skip the ownership test. Anyone else must match CREATED_BY ignoring
                // case, since both sides are upper-cased; for example, "jdoe" matches "JDOE".
                if (!new CTools(ref moBaton).IsAdminUser(moBaton.msLoginName) && moBaton.msLoginName.ToUpper() != oDsData.Tables[0].Rows[0]["CREATED_BY"].ToString().ToUpper())
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)Common.AccessDeniedForUser));
                    storeRowInDictionary = false;
                    return iReturnCode;
                }

                //validate : are all users in the list present in the system
                if (oDsInput.Tables.Contains("INPUT_USERS") && oDsInput.Tables["INPUT_USERS"].Rows.Count > 0)
                {
                    // Builds one comma-separated argument from every LOGIN_NAME. Each name is
                    // prefixed with "N" and wrapped in the marker token on both sides. Duplicates
                    // are kept in this list.
                    sTempLoginName = string.Join(",", oDsInput.Tables["INPUT_USERS"].AsEnumerable().Select(row => "N" + "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME")+ "*_NCS_SINGLE_QUOTES_*").ToArray());
                    lstParams = new List<string>();
                    lstParams.Add(sTempLoginName);
                    sQuery = CSQLManager.GetSQL(CEnumerator.Modules.Security, (int)Security.ValidateUsers, lstParams);
                    dsTeamCompletenessCouter = new DataSet();
                    dsTeamCompletenessCouter = dbManager.GetData(sQuery);

                    // The number of distinct login names is compared, as text, with the first cell
                    // of the query result. For example, rows alice, bob, alice give 2 distinct
                    // names. If the query yields 2 the check passes; if it yields 1,
                    // SomeUserInvalid is added.
                    if (!oDsInput.Tables["INPUT_USERS"].AsEnumerable().Select(row => row.Field<string>("LOGIN_NAME")).Distinct().ToArray().Length.ToString().Equals(dsTeamCompletenessCouter.Tables[0].Rows[0][0].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)Security.SomeUserInvalid));
                        storeRowInDictionary = false;
                    }
                }
                
                //validate : are all groups in the list present in the system
                if (oDsInput.Tables.Contains("INPUT_GROUPS") && oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0)
                {
                    // Group ids are joined as plain integers, for example "4,7,7". Field<int>
                    // throws on a null or non-integer GROUP_ID, which ends in the catch block as
                    // UnknownError.
                    sTempGroupName = string.Join(",", oDsInput.Tables["INPUT_GROUPS"].AsEnumerable().Select(row => row.Field<int>("GROUP_ID")).ToArray());
                    lstParams = new List<string>();
                    lstParams.Add(sTempGroupName);
                    sQuery = CSQLManager.GetSQL(CEnumerator.Modules.Security, (int)Security.ValidateGroups, lstParams);
                    dsTeamCompletenessCouter = new DataSet();
                    dsTeamCompletenessCouter = dbManager.GetData(sQuery);

                    // Same distinct-count comparison as for users. For "4,7,7" the first result
                    // cell must be 2.
                    if (!oDsInput.Tables["INPUT_GROUPS"].AsEnumerable().Select(row => row.Field<int>("GROUP_ID")).Distinct().ToArray().Length.ToString().Equals(dsTeamCompletenessCouter.Tables[0].Rows[0][0].ToString()))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)Security.SomeGroupInvalid));
                        storeRowInDictionary = false;
                    }
                }

                // Each failing detail row adds its own message, so two bad SECURITY_ID rows
                // produce two InvalidSecurityId_ObjectTypeW0 messages.
                for (int i = 0; i < oDsInput.Tables[CEnumerator.Table.Security.INPUT_SECURITY_DETAILS.ToString()].Rows.Count; i++)
                {
                    // A non-numeric SECURITY_ID becomes 0 here. It passes the check below only if
                    // 0 is a defined member of CEnumerator.Document.Security.
                    Int32.TryParse(oDsInput.Tables[CEnumerator.Table.Security.INPUT_SECURITY_DETAILS.ToString()].Rows[i]["SECURITY_ID"].ToString(), out iSecurityType);
                   
                    // SECURITY_ID is checked against the enum only when the genealogy flag is 0.
                    // With flag 1, any parsed value passes this loop.
                    if (iApplyToAllInGenealogy == 0 && !Enum.IsDefined(typeof(CEnumerator.Document.Security), iSecurityType)){
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)Common.InvalidSecurityId_ObjectTypeW0));
                        storeRowInDictionary = false;
                    }

                }

                // This is the only place the result becomes Successful. Any earlier cleared flag
                // or early return leaves it Failed.
                if (storeRowInDictionary)
                {
                    iReturnCode = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the invalid-input exception above, becomes an
                // UnknownError message with the exception text. The method then returns Failed.
                lstLogParams = new List<string>();
                lstLogParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)Common.UnknownError, lstLogParams));
            }
            finally
            {
                // Runs on every path, including the early returns, so each Start diagnosis is
                // paired with an End.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                dbManager = null;
                dsTeamCompletenessCouter = null;
                oDsData = null;
                lstLogParams = null;
                lstParams = null;
            }
            return iReturnCode;
        }


        /// <summary>
        /// Method that manages object security for users and groups
        /// </summary>
        /// <param name="oDsInput">Dataset defination : INPUT_MAIN (OBJECT_ID,OBJECT_TYPE,APPLY_TO _ALL_IN_GENEALOGY),INPUT_SECURITY_DETAILS(SECURITY_ID,VALUE),INPUT_USERS(LOGIN_NAME),INPUT_GROUPS(GROUP_ID)</param>
        /// <returns>Return Failed on Failure and Successful on Success</returns>
        public CEnumerator.ReturnCode ManageObjectSecurity(DataSet oDsInput)
        {
            // Requires four input tables, while the validator asks for two. INPUT_MAIN carries the
            // object and flag; INPUT_SECURITY_DETAILS maps SECURITY_ID to VALUE; INPUT_USERS and
            // INPUT_GROUPS list who receives the rights. Statements are only built after
            // validation succeeds and only executed inside a transaction.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager dbManager = null;
            CEnumerator.ReturnCode tReturn = CEnumerator.ReturnCode.Failed;
            CEnumerator.ReturnCode transactionCode = 0;
            CEnumerator.Document.Security oEnumSecurityType = 0;
            CTools oTools = null;
            CSecurity oSecurityBL = null;
            DataSet oDsData = null;
            DataSet oDsInputGroup = null;
            DataSet oDsObjectData = null;
            List<string> lstLogParams = null;
            List<string> lstParams = null;
            List<string> lstSQL = null;
            string sQuery = string.Empty;
            string sLoginName = string.Empty;
            string sModuleId = string.Empty;
            string sFieldName = string.Empty;
            string sSecurityModifiedSQL = string.Empty;
            int iSecurityType = -1;
            int iGroupId = -1;
            int iObjectTypeId = -1;
            int iObjectId = -1;
            int iObjectKey = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)Common.InvalidInputData));
                }

                // The validator has already added its own messages to moBaton, so this returns
                // Failed without adding another.
                if (ValidateManageObjectSecurity(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    return tReturn;
                }

                // The object is looked up again because the validator does not hand back its query
                // result. A non-numeric OBJECT_ID becomes 0 before the lookup.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                lstParams = new List<string>();
                lstParams.Add(iObjectId.ToString());
                sQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)Document.GetObjectInfo, lstParams), "GENO_KEY,CREATED_BY");
                oDsObjectData = new DataSet();

                dbManager = new CDBManager(ref moBaton);
                oDsObjectData = dbManager.GetData(sQuery);

                if (oDsObjectData == null || oDsObjectData.Tables.Count < 1 || oDsObjectData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, (int)Security.ObjectNotFound));
                    return tReturn;
                }

                // FIELD_NAME is added to the caller's own INPUT_SECURITY_DETAILS table so each row
                // can record the database field it resolved to. An existing FIELD_NAME column is
                // reused rather than added again.
                if (!oDsInput.Tables[CEnumerator.Table.Security.INPUT_SECURITY_DETAILS.ToString()].Columns.Contains(CEnumerator.Table.Security.FIELD_NAME.ToString()))
                {
                    oDsInput.Tables[CEnumerator.Table.Security.INPUT_SECURITY_DETAILS.ToString()].Columns.Add(CEnumerator.Table.Security.FIELD_NAME.ToString(), typeof(string));//Column Added to store the DB Field Identifier
                }

                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectTypeId);
                // GENO_KEY becomes iObjectKey. It is passed to GetSecurityAccessFields and becomes
                // the first value of every version-level statement.
                Int32.TryParse(oDsObjectData.Tables[0].Rows[0]["GENO_KEY"].ToString(), out iObjectKey);

                oSecurityBL = new CSecurity(ref moBaton);
                oDsData = new DataSet();
               
                //****Separate Dataset created for Users and Groups 
                for (int i = 0; i < oDsInput.Tables[CEnumerator.Table.Security.INPUT_SECURITY_DETAILS.ToString()].Rows.Count; i++)
                {
                    
                    Int32.TryParse(oDsInput.Tables[CEnumerator.Table.Security.INPUT_SECURITY_DETAILS.ToString()].Rows[i]["SECURITY_ID"].ToString(), out iSecurityType);

                    // Only object type 0 resolves a field name. For any other type, sFieldName is
                    // not reassigned inside this loop.
                    if (iObjectTypeId == 0)
                    {
                        oEnumSecurityType = (CEnumerator.Document.Security)iSecurityType;
                        // GetSecurityAccessFields receives the SECURITY_ID cast to the document
                        // security enum and returns the field name. It may also set sModuleId
                        // through the ref argument.
                        sFieldName = oSecurityBL.GetSecurityAccessFields<CEnumerator.Document.Security>(CEnumerator.SecurityLevel.Object, oEnumSecurityType, ref sModuleId, iObjectKey, 0);
                    }


                    // When no field name is known, the row gets no FIELD_NAME and contributes no
                    // parameter.
                    if (sFieldName.Length > 0)
                    {
                        oDsInput.Tables[CEnumerator.Table.Security.INPUT_SECURITY_DETAILS.ToString()].Rows[i][CEnumerator.Table.Security.FIELD_NAME.ToString()] = sFieldName;
                    }



                    // A detail row becomes a field = VALUE parameter, typed Integer, for users
                    // only when at least one user exists, the field name is known and VALUE is not
                    // empty.
                    if (oDsInput.Tables[CEnumerator.Table.Document.INPUT_USERS.ToString()].Rows.Count > 0 && sFieldName.Length > 0 && oDsInput.Tables[CEnumerator.Table.Security.INPUT_SECURITY_DETAILS.ToString()].Rows[i]["VALUE"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDsData, sFieldName, CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables[CEnumerator.Table.Security.INPUT_SECURITY_DETAILS.ToString()].Rows[i]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }

                    // The same field and value go into the group parameter set. User and group SET
                    // clauses therefore carry identical permission columns.
                    if (oDsInput.Tables[CEnumerator.Table.Security.INPUT_GROUPS.ToString()].Rows.Count > 0 && sFieldName.Length > 0 && oDsInput.Tables[CEnumerator.Table.Security.INPUT_SECURITY_DETAILS.ToString()].Rows[i]["VALUE"].ToString().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDsInputGroup, sFieldName, CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables[CEnumerator.Table.Security.INPUT_SECURITY_DETAILS.ToString()].Rows[i]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    }
                }
                
                oTools = new CTools(ref moBaton);
                lstSQL = new List<string>();

                //****Procees Dataset for user and group Object Security
                if (oDsInput.Tables[CEnumerator.Table.Security.INPUT_USERS.ToString()].Rows.Count > 0 ) {

                    // The audit columns are appended after the permission parameters, so one SET
                    // clause updates both the rights and who changed them when.
                    CSQLManager.MakeParm(ref oDsData,
                            CEnumerator.Table.Security.LAST_EDITED_ON.ToString(),
                            CEnumerator.DBManager.DataTypes.Date, 
                            oTools.GetDate(CEnumerator.TimeAccuracy.WithTime, true), 
                            CEnumerator.DBManager.DBOperators.Equal);

                    CSQLManager.MakeParm(ref oDsData,
                            CEnumerator.Table.Security.LAST_EDITED_BY.ToString(), 
                            CEnumerator.DBManager.DataTypes.String, 
                            moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);

                    // IS_MODIFIED is given the object id as its value.
                    CSQLManager.MakeParm(ref oDsData, CEnumerator.Table.Document.IS_MODIFIED.ToString(), 
                        CEnumerator.DBManager.DataTypes.Integer, 
                        iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // The SET clause is built once, using the client's time zone, and reused
                    // unchanged for every user's update statements.
                    sSecurityModifiedSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsData);


                    for (int i = 0; i < oDsInput.Tables[CEnumerator.Table.Security.INPUT_USERS.ToString()].Rows.Count; i++)
                    {
                        sLoginName = oDsInput.Tables[CEnumerator.Table.Security.INPUT_USERS.ToString()].Rows[i]["LOGIN_NAME"].ToString();

                        // GetSQL receives a positional list: object type, object id, user, caller,
                        // current time, then the object id again. This order is what the
                        // AddUserTransaction template is filled with.
                        lstParams = new List<string>();
                        lstParams.Add(iObjectTypeId.ToString());
                        lstParams.Add(iObjectId.ToString());
                        lstParams.Add(sLoginName);
                        lstParams.Add(moBaton.msLoginName);
                        lstParams.Add(oTools.GetDate(CEnumerator.TimeAccuracy.WithTime));
                        lstParams.Add(iObjectId.ToString());
                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Common, (int)Common.AddUserTransaction, lstParams));

                        lstParams = new List<string>();
                        lstParams.Add(sSecurityModifiedSQL);
                        lstParams.Add(sLoginName);
                        lstParams.Add(iObjectTypeId.ToString());
                        lstParams.Add(iObjectId.ToString());
                        // Each user gets the insert statement queued before the update that
                        // applies the SET clause. The update takes the SET clause first, then
                        // user, object type and object id.
                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Common, (int)Common.UpdateUserOnObject, lstParams));

                        // With the flag "1", two more statements per user are queued against the
                        // object's GENO_KEY. For example, 3 users give 12 statements with flag 1
                        // and 6 with flag 0.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPLY_TO _ALL_IN_GENEALOGY"].ToString().Equals("1"))
                        {
                            lstParams = new List<string>();
                            lstParams.Add(iObjectKey.ToString());
                            lstParams.Add(sLoginName);
                            lstParams.Add(iObjectTypeId.ToString());
                            lstParams.Add(moBaton.msLoginName);
                            lstParams.Add(oTools.GetDate(CEnumerator.TimeAccuracy.WithTime));
                            lstParams.Add(iObjectId.ToString());
                            lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Common, (int)Common.AddUserTransaction_Version, lstParams));

                            lstParams = new List<string>();
                            lstParams.Add(sSecurityModifiedSQL); 
                            lstParams.Add(iObjectKey.ToString()); 
                            lstParams.Add(sLoginName); 
                            lstParams.Add(iObjectTypeId.ToString());
                            lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Common, (int)Common.UpdateUserOnObject_Version, lstParams));
                        }

                    }

                }

                //****Procees Dataset for Groups Object Security

                if (oDsInput.Tables[CEnumerator.Table.Security.INPUT_GROUPS.ToString()].Rows.Count > 0 ) {

                    // Groups get their own parameter set, so the group SET clause holds the same
                    // permission fields plus its own audit columns.
                    CSQLManager.MakeParm(ref oDsInputGroup,
                            CEnumerator.Table.Security.LAST_EDITED_ON.ToString(),
                            CEnumerator.DBManager.DataTypes.Date, 
                            oTools.GetDate(CEnumerator.TimeAccuracy.WithTime, true), 
                            CEnumerator.DBManager.DBOperators.Equal);

                    CSQLManager.MakeParm(ref oDsInputGroup,
                            CEnumerator.Table.Security.LAST_EDITED_BY.ToString(), 
                            CEnumerator.DBManager.DataTypes.String, 
                            moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);

                    CSQLManager.MakeParm(ref oDsInputGroup, CEnumerator.Table.Document.IS_MODIFIED.ToString(), 
                                CEnumerator.DBManager.DataTypes.Integer, 
                                iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // Reassigning sSecurityModifiedSQL does not affect the user statements, which
                    // already contain the earlier clause as text.
                    sSecurityModifiedSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsInputGroup);


                    for (int i = 0; i < oDsInput.Tables[CEnumerator.Table.Security.INPUT_GROUPS.ToString()].Rows.Count; i++)
                    {
                        // A non-numeric GROUP_ID becomes 0 here. The validator's Field<int> read
                        // has already required integer group ids.
                        Int32.TryParse(oDsInput.Tables[CEnumerator.Table.Security.INPUT_GROUPS.ToString()].Rows[i]["GROUP_ID"].ToString(), out iGroupId);
                       
                        
                        lstParams = new List<string>();
                        lstParams.Add(iObjectTypeId.ToString());
                        lstParams.Add(iObjectId.ToString());
                        lstParams.Add(iGroupId.ToString());
                        lstParams.Add(moBaton.msLoginName);
                        lstParams.Add(oTools.GetDate(CEnumerator.TimeAccuracy.WithTime));
                        lstParams.Add(iObjectId.ToString());
                        // Groups mirror the user statements: an insert with object type, object
                        // id, group, caller, time and object id, followed by the update that
                        // applies the group SET clause.
                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Common, (int)Common.AddGroupToObject, lstParams));

                        lstParams = new List<string>();
                        lstParams.Add(sSecurityModifiedSQL);
                        lstParams.Add(iGroupId.ToString());
                        lstParams.Add(iObjectTypeId.ToString());
                        lstParams.Add(iObjectId.ToString());
                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Common, (int)Common.UpdateGroupOnObject, lstParams));

                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPLY_TO _ALL_IN_GENEALOGY"].ToString().Equals("1")) {
                            lstParams = new List<string>();
                            lstParams.Add(iObjectKey.ToString());
                            lstParams.Add(iGroupId.ToString());
                            lstParams.Add(iObjectTypeId.ToString());
                            lstParams.Add(moBaton.msLoginName);
                            lstParams.Add(oTools.GetDate(CEnumerator.TimeAccuracy.WithTime));
                            lstParams.Add(iObjectId.ToString());
                            lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Common, (int)Common.AddGroupToObject_Version, lstParams));

                            lstParams = new List<string>();
                            lstParams.Add(sSecurityModifiedSQL);
                            lstParams.Add(iObjectKey.ToString());
                            lstParams.Add(iGroupId.ToString());
                            lstParams.Add(iObjectTypeId.ToString());
                            lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Common, (int)Common.UpdateGroupOnObject_Version, lstParams));
                        }

                    }


                }

                // The transaction starts only after every statement is built, so failures while
                // building never leave a transaction open. If Begin fails, transactionCode is
                // Failed and the finally block neither commits nor rolls back.
                transactionCode = dbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);

                if (transactionCode == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }

                // An empty statement list, or a failed ExecuteSQL, leaves the result Failed. The
                // finally block then rolls back the open transaction.
                if (lstSQL != null && lstSQL.Count > 0 && dbManager.ExecuteSQL(lstSQL) != CEnumerator.ReturnCode.Failed)
                {
                    tReturn = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                lstLogParams = new List<string>();
                lstLogParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)Common.UnknownError, lstLogParams));
            }
            finally
            {
                // Commit runs only when both the work and the transaction start succeeded. A
                // failed commit is logged and turns the result into Failed.
                if (tReturn == CEnumerator.ReturnCode.Successful)
                {
                    if (transactionCode == CEnumerator.ReturnCode.Successful)
                    {
                        transactionCode = 0;
                        if (dbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.Successful)
                        {
                            oTools.TransactionErrorLogger("Method Name : ManageObjectSecurity" + "\t" + " Transaction Commit Failed");
                            tReturn = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    // This branch also covers exceptions thrown after Begin, since the catch
                    // leaves tReturn Failed.
                    if (transactionCode == CEnumerator.ReturnCode.Successful)
                    {
                        transactionCode = 0;
                        if (dbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.Successful)
                        {
                            oTools.TransactionErrorLogger("Method Name :ManageObjectSecurity" + "\t" + " Transaction Rollback Failed");
                            tReturn = CEnumerator.ReturnCode.Failed;
                        }

                    }
                }

                // Diagnostics end is logged after the commit or rollback, so the timed span
                // includes the transaction outcome.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                dbManager = null;
                oTools = null;
                oSecurityBL = null;
                oDsData = null;
                oDsInputGroup = null;
                oDsObjectData = null;
                lstLogParams = null;
                lstParams = null;
                lstSQL = null;
            }

            return tReturn;
        }

        /// <summary>
        /// Method that returns the input schema for managing workflow security
        /// </summary>
        /// <returns>Return the input schema DataSet</returns>
        public DataSet GetSchemaManageWorkflowSecurity()
        {
            // Returns an empty INPUT_MAIN and INPUT_SECURITY_DETAILS pair for callers to fill.
            // There is no catch block, so any exception reaches the caller after the finally block
            // logs the End diagnosis.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsInput = null;
            DataTable dtSingleTable = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                CTools oTools = new CTools(ref moBaton);
                oDsInput = new DataSet();

                //Create Input Main Table

                dtSingleTable = new DataTable();
                dtSingleTable.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref dtSingleTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref dtSingleTable, "WF_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref dtSingleTable, "STAGE_ID", CEnumerator.DBManager.DataTypes.Integer, true);
                oTools.AddInputDataColumn(ref dtSingleTable, "TEAM_TEMPLATE", CEnumerator.DBManager.DataTypes.Integer, true);
                oDsInput.Tables.Add(dtSingleTable);


               //Create Input Security Details Table

                dtSingleTable = new DataTable();
                dtSingleTable.TableName = "INPUT_SECURITY_DETAILS";

                oTools.AddInputDataColumn(ref dtSingleTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref dtSingleTable, "SECURITY_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref dtSingleTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref dtSingleTable, "VALUE", CEnumerator.DBManager.DataTypes.Integer, true);
                oDsInput.Tables.Add(dtSingleTable);

                // Making PROCESS_ID the primary key means DataTable rejects a second INPUT_MAIN
                // row with the same PROCESS_ID, and a null one. INPUT_SECURITY_DETAILS has no key,
                // so it can hold many rows per process.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                dtSingleTable = null;
            }
            return oDsInput;
        }
    }
}
