/*
 * Applies one request's genealogy security settings for a single object to a set of users and a
 * set of groups, all inside one database transaction. INPUT_MAIN names the object and carries the
 * inherit source and the EXTEND_TO_CHILD and APPLY_TO_ALL_WITH_SAME_NAME flags. Each
 * INPUT_SECURITY_DETAILS row is turned by GetSecurityAccessFields into a column name and a value,
 * and these are gathered into one SET clause for users and one for groups. Per user and per group,
 * pairs of SQL bank statements are queued, lookup queries are run before them, and the statements
 * are executed after BEGIN. For documents with the drive integration flag set, Windows affectivity
 * flags are raised, then ManageLog records the change. The finally block commits when the outcome
 * is SUCCESS and rolls back otherwise, in both cases only if BEGIN succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CSecurity
    {
        /// <summary>
        /// Returns SUCCESS or FAILURE, and every failure path adds its reason to moBaton.Messages
        /// rather than throwing. The caller's dataset is changed in place: a FIELD_NAME column may
        /// be added, and VALUE cells in INPUT_SECURITY_DETAILS are overwritten in inherit and
        /// extend modes. The tables INPUT_USERS, INPUT_GROUPS and INPUT_SECURITY_DETAILS are read
        /// by name, so a missing one raises an exception that the catch block reports as a failure.
        /// </summary>
        public CEnumerator.ReturnCode ManageGenealogySecurity(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode oAction = CEnumerator.ReturnCode.FAILURE;
            // This stays TRNW_FRST until BEGIN runs, and it becomes SUCCESS only if BEGIN
            // succeeds. The finally block commits or rolls back only when it is SUCCESS, so early
            // returns made before BEGIN leave no transaction to close.
            CEnumerator.ReturnCode oTransactionStatus = CEnumerator.ReturnCode.TRNW_FRST;
            CEnumerator.Document.Security oDocumentSec = CEnumerator.Document.Security.GN_DOC_MAIN_ADD_REV;
            CEnumerator.Task.Security oTaskSec = CEnumerator.Task.Security.GN_TSK_MAIN_ADD_REV;
            CEnumerator.Part.Security oPartSec = CEnumerator.Part.Security.GN_PART_MAIN_ADD_REV;
            CEnumerator.ProductStructure.Security oProductSec = CEnumerator.ProductStructure.Security.GN_PS_MAIN_ADD_REV;
            CEnumerator.Project.Security oProjectSec = CEnumerator.Project.Security.GN_PROJ_MAIN_ADD_REV;
            CTools oTools = null;
            CSecurity oSecurity = null;
            DataSet oDsPreRecord = null;
            DataSet oDsDocWithInheritance = null;
            DataSet oDsDocGroupSecurityWithInhertiance = null;
            DataSet oDsUserParms = null;
            DataSet oDsGroupParms = null;
            DataSet oDsDocWithExtend = null;
            DataSet oDsDocGroupSecurityWithExtend = null;
            DataSet oDsValidation = null;
            List<string> oList = null;
            List<string> omsg = null;
            List<string> oSQL = null;
            // This list and oLstFinalTableName grow together, one entry each for users and for
            // groups. Index i of the names list labels result table i of the lookup, so both lists
            // must be appended in the same order.
            List<string> oLstFinalSQL = new List<string>();
            List<string> oLstGetRefIds = null;
            List<string> oLstFinalTableName = new List<string>();
            string sUserName = string.Empty;
            int DMSLicense = -1;
            string sSecurityField = string.Empty;
            string sTable = string.Empty;
            string sPreSQL = string.Empty;
            int iGenoKey = -1;
            int iObjectType = -1;
            int iSecurityId = -1;
            int iInheritGenoKey = -1;
            int iGroupId = -1;
            // Despite its name, this holds the CAN_VIEW_WORK_IN_PROGRESS value currently stored
            // for a user, read in the drive integration step.
            int iErrNum = -1;
            DataRow drFCDocSecurity = null;
            string sLoginNames = string.Empty;
            string sWindowsUserName = string.Empty;
            DataRow[] dr = null;

            // These are replaced with fresh datasets inside the drive integration loop, so each
            // lookup and each flag request carries only the current user's parameters or rows.
            DataSet oDsInputUserTable = new DataSet();
            DataSet oDsInputGroupTable = new DataSet();
            CUtility oUtility = new CUtility(ref moBaton);
            try
            {
                oDiagnostics.WrenchDiagnosis();
                // At least four tables and a non-empty INPUT_MAIN are required. The exception
                // raised here is caught below and reported as a message, and since no transaction
                // has started, the method returns FAILURE without a rollback.
                if (oDsInput == null || oDsInput.Tables.Count < 4 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 2));
                }
                // The validator is expected to add its own messages. Returning here happens before
                // BEGIN, so the finally block neither commits nor rolls back.
                if (ValidateManageGenealogySecurity(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    return oAction;
                }
                // int.TryParse writes 0 to its out argument on failure. A blank or non-numeric
                // GENO_KEY therefore becomes 0, not the -1 it was initialised to, and the rest of
                // the method runs against key 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                oList = new List<string>();
                oList.Add(iGenoKey.ToString());
                // Only the OBJECT and PARENT_GENO_KEY fields of the object's record are kept, and
                // only OBJECT is used below, to pick which security enum the detail ids belong to.
                sPreSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, 3, oList), "OBJECT,PARENT_GENO_KEY");
                oDBManager = new CDBManager(ref moBaton);
                oDsPreRecord = new DataSet();
                oDsPreRecord = oDBManager.GetData(sPreSQL, false);
                // If the object record does not exist, SECURITY message 273 is added and FAILURE
                // is returned before any statement is built.
                if (oDsPreRecord == null || oDsPreRecord.Tables.Count < 1 || oDsPreRecord.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, 273), "", -1, -1, "", 1);
                    return oAction;
                }
                // An OBJECT value matching none of the five types in the switch below leaves no
                // row mapped to a field, so no security columns are set.
                int.TryParse(oDsPreRecord.Tables[0].Rows[0]["OBJECT"].ToString(), out iObjectType);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"].ToString(), out iInheritGenoKey);
                // Inherit mode applies when INHERIT_FROM_GENO_KEY is non-empty. Only the first
                // user's LOGIN_NAME and the first group's GROUP_ID are used to fetch the source
                // object's current settings, and every user and group then receives that one row's
                // values.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"].ToString().Length > 0)
                {
                    if (oDsInput.Tables["INPUT_USERS"].Rows.Count > 0)
                    {
                        sLoginNames = oDsInput.Tables["INPUT_USERS"].Rows[0]["LOGIN_NAME"].ToString();
                    }
                    if (oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_GROUPS"].Rows[0]["GROUP_ID"].ToString(), out iGroupId);
                    }
                    if (sLoginNames.Trim().Length > 0)
                    {
                        oList = new List<string>();
                        oList.Add(sLoginNames);
                        oList.Add(iInheritGenoKey.ToString());
                        oList.Add(iObjectType.ToString());
                        sPreSQL = CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 4, oList);
                        oDsDocWithInheritance = oDBManager.GetData(sPreSQL, false);
                    }
                    // A GROUP_ID that is missing, non-numeric or not above zero skips the group
                    // lookup. The group branch of the loop below then falls back to DISABLED for
                    // every field.
                    if (iGroupId > 0)
                    {
                        oList = new List<string>();
                        oList.Add(iGroupId.ToString());
                        oList.Add(iObjectType.ToString());
                        oList.Add(iInheritGenoKey.ToString());
                        // Query 14 takes its arguments as group, object type, key, while query 4
                        // above takes login, key, object type. The list order must match each
                        // template.
                        sPreSQL = CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 14, oList);
                        oDsDocGroupSecurityWithInhertiance = oDBManager.GetData(sPreSQL, false);
                    }
                }
                // Extend mode fetches the current settings of the object itself, not of an inherit
                // source. These values are used only to fill detail rows whose VALUE was left
                // blank.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTEND_TO_CHILD"].ToString().Equals("1"))
                {
                    if (oDsInput.Tables["INPUT_USERS"].Rows.Count > 0)
                    {
                        sLoginNames = oDsInput.Tables["INPUT_USERS"].Rows[0]["LOGIN_NAME"].ToString();
                    }
                    if (oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_GROUPS"].Rows[0]["GROUP_ID"].ToString(), out iGroupId);
                    }
                    if (sLoginNames.Trim().Length > 0)
                    {
                        oList = new List<string>();
                        oList.Add(sLoginNames);
                        oList.Add(iGenoKey.ToString());
                        oList.Add(iObjectType.ToString());
                        sPreSQL = CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 4, oList);
                        oDsDocWithExtend = oDBManager.GetData(sPreSQL, false);
                    }
                    if (iGroupId > 0)
                    {
                        oList = new List<string>();
                        oList.Add(iGroupId.ToString());
                        oList.Add(iObjectType.ToString());
                        oList.Add(iGenoKey.ToString());
                        sPreSQL = CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 14, oList);
                        oDsDocGroupSecurityWithExtend = oDBManager.GetData(sPreSQL, false);
                    }
                }
                // FIELD_NAME is added when absent so that each detail row can record the column
                // its SECURITY_ID resolved to.
                if(!oDsInput.Tables["INPUT_SECURITY_DETAILS"].Columns.Contains("FIELD_NAME"))
                {
                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Columns.Add("FIELD_NAME", typeof(string));
                }
                oSecurity = new CSecurity(ref moBaton);
                oTools = new CTools(ref moBaton);
                oSQL = new List<string>();
                oDsUserParms = new DataSet();
                oDsGroupParms = new DataSet();
                // input user security data to dataset and validate multiple/single apply
                for (int I = 0; I < oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows.Count; I++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["SECURITY_ID"].ToString(), out iSecurityId);
                    // The same SECURITY_ID is cast to a different enum for each object type.
                    // GetSecurityAccessFields returns the column name for that right and sets
                    // sTable through its ref argument.
                    switch (iObjectType)
                    {
                        case (int)CEnumerator.SecurityLevelObjectType.WRENCH_DOCUMENT:
                            oDocumentSec = (CEnumerator.Document.Security)iSecurityId;
                            sSecurityField = oSecurity.GetSecurityAccessFields(CEnumerator.SecurityLevel.GENEALOGY, oDocumentSec, ref sTable, iGenoKey, (int)CEnumerator.CMode.ENABLED);
                            break;
                        case (int)CEnumerator.SecurityLevelObjectType.WRENCH_TASK:
                            oTaskSec = (CEnumerator.Task.Security)iSecurityId;
                            sSecurityField = oSecurity.GetSecurityAccessFields(CEnumerator.SecurityLevel.GENEALOGY, oTaskSec, ref sTable, iGenoKey, (int)CEnumerator.CMode.ENABLED);
                            break;
                        case (int)CEnumerator.SecurityLevelObjectType.WRENCH_PART:
                            oPartSec = (CEnumerator.Part.Security)iSecurityId;
                            sSecurityField = oSecurity.GetSecurityAccessFields(CEnumerator.SecurityLevel.GENEALOGY, oPartSec, ref sTable, iGenoKey, (int)CEnumerator.CMode.ENABLED);
                            break;
                        case (int)CEnumerator.SecurityLevelObjectType.WRENCH_PRODUCT:
                            oProductSec = (CEnumerator.ProductStructure.Security)iSecurityId;
                            sSecurityField = oSecurity.GetSecurityAccessFields(CEnumerator.SecurityLevel.GENEALOGY, oProductSec, ref sTable, iGenoKey, (int)CEnumerator.CMode.ENABLED);
                            break;
                        case (int)CEnumerator.SecurityLevelObjectType.WRENCH_PROJECT:
                            oProjectSec = (CEnumerator.Project.Security)iSecurityId;
                            sSecurityField = oSecurity.GetSecurityAccessFields(CEnumerator.SecurityLevel.GENEALOGY, oProjectSec, ref sTable, iGenoKey, (int)CEnumerator.CMode.ENABLED);
                            break;
                    }
                    // Detail rows whose id resolves to no column name are skipped and contribute
                    // no parameter.
                    if (sSecurityField.Length > 0)
                    {
                        if (oDsInput.Tables["INPUT_USERS"].Rows.Count > 0)
                        {
                            // Inherit is tested before extend, so when both INHERIT_FROM_GENO_KEY
                            // and EXTEND_TO_CHILD are set, the inherited values win and the extend
                            // lookup results are not used in this loop.
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"].ToString().Length > 0)
                            {
                                if (oDsDocWithInheritance != null && oDsDocWithInheritance.Tables.Count > 0 && oDsDocWithInheritance.Tables[0].Rows.Count > 0)
                                {
                                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["FIELD_NAME"] = sSecurityField;
                                    // The column named by sSecurityField is read from the single
                                    // row of the inherit lookup and overwrites whatever VALUE the
                                    // caller sent.
                                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"] = oDsDocWithInheritance.Tables[0].Rows[0][sSecurityField].ToString();
                                }
                                else
                                {
                                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["FIELD_NAME"] = sSecurityField;
                                    // If no inherit row was found for the first user, each field
                                    // falls back to the DISABLED mode value instead of keeping the
                                    // caller's value.
                                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"] = (int)CEnumerator.UserSecMode.DISABLED;
                                }
                            }
                            else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTEND_TO_CHILD"].ToString().Equals("1"))
                            {
                                // In extend mode only blank VALUE cells are filled, first from the
                                // object's own current row and otherwise with DISABLED. A VALUE
                                // the caller supplied is kept.
                                if (oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"].ToString().Length < 1)
                                {
                                    if (oDsDocWithExtend != null && oDsDocWithExtend.Tables.Count > 0 && oDsDocWithExtend.Tables[0].Rows.Count > 0)
                                    {
                                        oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["FIELD_NAME"] = sSecurityField;
                                        oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"] = oDsDocWithExtend.Tables[0].Rows[0][sSecurityField].ToString();
                                    }
                                    else
                                    {
                                        oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["FIELD_NAME"] = sSecurityField;
                                        oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"] = (int)CEnumerator.UserSecMode.DISABLED;
                                    }
                                }
                            }
                            else
                            {
                                // With neither inherit nor extend set, the caller's VALUE is used
                                // as is, and only the field name is recorded.
                                oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["FIELD_NAME"] = sSecurityField;
                            }

                            // A VALUE left as DBNull adds no parameter, so that column is left out
                            // of the SET clause. The value is read now, so later changes to the
                            // row by the group branch do not alter this user parameter.
                            if (sSecurityField.Length > 0 && oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref oDsUserParms, sSecurityField, CEnumerator.DBManager.DataTypes.INTEGERTYPE,
                                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }                                                       
                        }
                        
                        // The group branch writes to the same detail row as the user branch. In
                        // inherit mode it overwrites VALUE with the group source's value, which is
                        // what FIELD_NAME, VALUE and later readers of the row then see.
                        if (oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0)
                        {
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"].ToString().Length > 0)
                            {
                                if (oDsDocGroupSecurityWithInhertiance != null && oDsDocGroupSecurityWithInhertiance.Tables.Count > 0 && oDsDocGroupSecurityWithInhertiance.Tables[0].Rows.Count > 0)
                                {
                                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["FIELD_NAME"] = sSecurityField;
                                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"] = oDsDocGroupSecurityWithInhertiance.Tables[0].Rows[0][sSecurityField].ToString();
                                }
                                else
                                {
                                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["FIELD_NAME"] = sSecurityField;
                                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"] = (int)CEnumerator.UserSecMode.DISABLED;
                                }
                            }
                            else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTEND_TO_CHILD"].ToString().Equals("1"))
                            {
                                // When users are also present, the user branch has already filled
                                // a blank VALUE. This blank test then fails, and the group
                                // parameter takes the value derived for the user.
                                if (oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"].ToString().Length < 1)
                                {
                                    if (oDsDocGroupSecurityWithExtend != null && oDsDocGroupSecurityWithExtend.Tables.Count > 0 && oDsDocGroupSecurityWithExtend.Tables[0].Rows.Count > 0)
                                    {
                                        oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["FIELD_NAME"] = sSecurityField;
                                        oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"] = oDsDocGroupSecurityWithExtend.Tables[0].Rows[0][sSecurityField].ToString();
                                    }
                                    else
                                    {
                                        oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["FIELD_NAME"] = sSecurityField;
                                        oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"] = (int)CEnumerator.UserSecMode.DISABLED;
                                    }
                                }
                            }
                            else
                            {
                                oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["FIELD_NAME"] = sSecurityField;
                            }

                            if (sSecurityField.Length > 0 && oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref oDsGroupParms, sSecurityField, CEnumerator.DBManager.DataTypes.INTEGERTYPE,
                                    oDsInput.Tables["INPUT_SECURITY_DETAILS"].Rows[I]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            }                            
                        }                        
                    }
                }
                // Input datasets for user and group security
                if (oDsInput.Tables["INPUT_USERS"].Rows.Count > 0)
                {
                    // The audit columns are added to the same parameter set, so the SET clause
                    // built from it also stamps edit time, editor and IS_MODIFIED, which is set to
                    // the object's key.
                    CSQLManager.MakeParm(ref oDsUserParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETYPE, 
                        oTools.GetDate(CEnumerator.TimeAccuracy.Second, true), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsUserParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRINGTYPE, 
                        moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsUserParms, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.INTEGERTYPE, 
                        iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }
                if (oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0)
                {
                    CSQLManager.MakeParm(ref oDsGroupParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETYPE, 
                        oTools.GetDate(CEnumerator.TimeAccuracy.Second, true), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsGroupParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRINGTYPE, 
                        moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsGroupParms, "IS_MODIFIED", CEnumerator.DBManager.DataTypes.INTEGERTYPE, 
                        iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);                    
                }
               
                // Enter to user Security table                
                if (oDsInput.Tables.Contains("INPUT_USERS") && oDsInput.Tables["INPUT_USERS"].Rows.Count > 0)
                {
                    // The SET clause is built once from the accumulated parameters and shared by
                    // every user's update statement. All users listed receive identical field
                    // values.
                    sUserName = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsUserParms);
                    for (int I = 0; I < oDsInput.Tables["INPUT_USERS"].Rows.Count; I++)
                    {
                        sLoginNames = oDsInput.Tables["INPUT_USERS"].Rows[I]["LOGIN_NAME"].ToString();
                        oList = new List<string>();
                        oList.Add(iGenoKey.ToString());
                        oList.Add(sLoginNames);
                        oList.Add(iObjectType.ToString());
                        oList.Add(moBaton.msLoginName);
                        oList.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Second, false));
                        oList.Add(iGenoKey.ToString());
                        // Each user gets a 3001 statement, which takes the key, login, object
                        // type, editor, time and key again, followed by a 1001 statement that
                        // applies the shared SET clause for that login and key.
                        oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 3001, oList));
                        oList = new List<string>();
                        oList.Add(sUserName);
                        oList.Add(sLoginNames);
                        oList.Add(iGenoKey.ToString());
                        oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 1001, oList));
                        // Tables[0] is read here as INPUT_MAIN, so the caller must place
                        // INPUT_MAIN first in the dataset.
                        if (oDsInput.Tables[0].Rows[0]["EXTEND_TO_CHILD"].ToString().Equals("1"))
                        {
                            oList = new List<string>();
                            oList.Add(iGenoKey.ToString());
                            oList.Add(sLoginNames);
                            oList.Add(iObjectType.ToString());
                            oList.Add(moBaton.msLoginName);
                            oList.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Second, false));
                            oList.Add(iGenoKey.ToString());
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 3003, oList));
                            oList = new List<string>();
                            oList.Add(sUserName);
                            oList.Add(iGenoKey.ToString());
                            oList.Add(sLoginNames);
                            // The 1003 template receives a comparison operator and operand as
                            // text. Extend mode passes "<>" and "-1", and the other mode passes
                            // "=" and the object's own key, so one template serves both cases.
                            oList.Add("<>");
                            oList.Add("-1");
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 1003, oList));
                        }
                        else
                        {
                            oList = new List<string>();
                            oList.Add(iGenoKey.ToString());
                            oList.Add(sLoginNames);
                            oList.Add(iObjectType.ToString());
                            oList.Add(moBaton.msLoginName);
                            oList.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Second, false));
                            oList.Add(iGenoKey.ToString());
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 3003, oList));
                            oList = new List<string>();
                            oList.Add(sUserName);
                            oList.Add(iGenoKey.ToString());
                            oList.Add(sLoginNames);
                            oList.Add("=");
                            oList.Add(iGenoKey.ToString());
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 1003, oList));
                        }
                        // With APPLY_TO_ALL_WITH_SAME_NAME equal to "1", a further 3005/1005 pair
                        // is queued for this user, again reusing the shared SET clause.
                        if (oDsInput.Tables[0].Rows[0]["APPLY_TO_ALL_WITH_SAME_NAME"].ToString().Equals("1"))
                        {
                            oList = new List<string>();
                            oList.Add(iGenoKey.ToString());
                            oList.Add(sLoginNames);
                            oList.Add(iObjectType.ToString());
                            oList.Add(moBaton.msLoginName);
                            oList.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Second, false));
                            oList.Add(iGenoKey.ToString());
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 3005, oList));
                            oList = new List<string>();
                            oList.Add(sUserName);
                            oList.Add(iGenoKey.ToString());
                            oList.Add(sLoginNames);
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 1005, oList));
                        }
                    }
                    // All users' login names are joined with commas, each wrapped on both sides in
                    // the marker string, so that one lookup query can cover every user at once.
                    // For logins a and b, the list is the marker, a, the marker, a comma, then the
                    // same for b.
                    sLoginNames = string.Join(",", oDsInput.Tables["INPUT_USERS"].AsEnumerable().Select(x => { return "*_NCS_SINGLE_QUOTES_*" + x.Field<string>("LOGIN_NAME").ToString() + "*_NCS_SINGLE_QUOTES_*"; }).ToArray());
                    oLstGetRefIds = new List<string>();

                    // Here extend is tested before inherit, the reverse of the order in the value
                    // loop above. When both flags are set, this lookup uses the extend form (54
                    // with "<>" and -1) and not query 51.
                    if (oDsInput.Tables[0].Rows[0]["EXTEND_TO_CHILD"].ToString().Equals("1"))
                    {
                        oList = new List<string>();
                        oList.Add(iGenoKey.ToString());
                        oList.Add(sLoginNames);
                        oList.Add("<>");
                        oList.Add("-1");
                        oLstGetRefIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 54, oList));
                    }
                    else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"].ToString().Length > 0)
                    {
                        oList = new List<string>();
                        oList.Add(iGenoKey.ToString());
                        oList.Add(sLoginNames);

                        oLstGetRefIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 51, oList));
                    }
                    else
                    {
                        oList = new List<string>();
                        oList.Add(iGenoKey.ToString());
                        oList.Add(sLoginNames);
                        oList.Add("=");
                        oList.Add(iGenoKey.ToString());
                        oLstGetRefIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 54, oList));
                    }

                    if (oDsInput.Tables[0].Rows[0]["APPLY_TO_ALL_WITH_SAME_NAME"].ToString().Equals("1"))
                    {
                        oList = new List<string>();
                        oList.Add(iGenoKey.ToString());
                        oList.Add(sLoginNames);

                        oLstGetRefIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 49, oList));
                    }

                    // The one or two lookup queries are joined with UNION ALL into a single
                    // statement, so the USER_SECURITY result holds the rows of both lookups,
                    // duplicates included.
                    oLstFinalSQL.Add(String.Join(" UNION ALL ", oLstGetRefIds));
                    oLstFinalTableName.Add("USER_SECURITY");
                                       
                }
                // Enter to Group security table
                if (oDsInput.Tables.Contains("INPUT_GROUPS") && oDsInput.Tables["INPUT_GROUPS"].Rows.Count > 0)
                {
                    // The SET clause is rebuilt from the group parameters, and every group
                    // receives these same values.
                    sUserName = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsGroupParms);
                    for (int j = 0; j < oDsInput.Tables["INPUT_GROUPS"].Rows.Count; j++)
                    {
                        // Each group row's GROUP_ID is parsed again; a non-numeric id becomes 0,
                        // and statements are still queued for group 0.
                        int.TryParse(oDsInput.Tables["INPUT_GROUPS"].Rows[j]["GROUP_ID"].ToString(), out iGroupId);
                        oList = new List<string>();
                        oList.Add(iGenoKey.ToString());
                        oList.Add(iGroupId.ToString());
                        oList.Add(iObjectType.ToString());
                        oList.Add(moBaton.msLoginName);
                        oList.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Second, false));
                        oList.Add(iGenoKey.ToString());
                        oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 3002, oList));
                        oList = new List<string>();
                        oList.Add(sUserName);
                        oList.Add(iGroupId.ToString());
                        oList.Add(iGenoKey.ToString());
                        oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 1002, oList));
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXTEND_TO_CHILD"].ToString().Equals("1"))
                        {
                            oList = new List<string>();
                            oList.Add(iGenoKey.ToString());
                            oList.Add(iGroupId.ToString());
                            oList.Add(iObjectType.ToString());
                            oList.Add(moBaton.msLoginName);
                            oList.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Second, false));
                            oList.Add(iGenoKey.ToString());
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 3004, oList));
                            oList = new List<string>();
                            oList.Add(sUserName);
                            oList.Add(iGenoKey.ToString());
                            oList.Add(iGroupId.ToString());
                            oList.Add("<>");
                            oList.Add("-1");
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 1004, oList));
                        }
                        else
                        {
                            oList = new List<string>();
                            oList.Add(iGenoKey.ToString());
                            oList.Add(iGroupId.ToString());
                            oList.Add(iObjectType.ToString());
                            oList.Add(moBaton.msLoginName);
                            oList.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Second, false));
                            oList.Add(iGenoKey.ToString());
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 3004, oList));
                            oList = new List<string>();
                            oList.Add(sUserName);
                            oList.Add(iGenoKey.ToString());
                            oList.Add(iGroupId.ToString());
                            oList.Add("=");
                            oList.Add(iGenoKey.ToString());
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 1004, oList));
                        }
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPLY_TO_ALL_WITH_SAME_NAME"].ToString().Equals("1"))
                        {
                            oList = new List<string>();
                            oList.Add(iGenoKey.ToString());
                            oList.Add(iGroupId.ToString());
                            oList.Add(iObjectType.ToString());
                            oList.Add(moBaton.msLoginName);
                            oList.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Second, false));
                            oList.Add(iGenoKey.ToString());
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 3006, oList));
                            oList = new List<string>();
                            oList.Add(sUserName);
                            oList.Add(iGenoKey.ToString());
                            oList.Add(iGroupId.ToString());
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 1006, oList));                            
                        }
                    }

                    // Field<int> requires GROUP_ID to be typed as an integer column in the input
                    // table, unlike the string parsing used elsewhere for the same column.
                    sLoginNames = string.Join(",", oDsInput.Tables["INPUT_GROUPS"].AsEnumerable().Select(x => { return x.Field<int>("GROUP_ID").ToString(); }).ToArray());                    
                    oLstGetRefIds = new List<string>();

                    if (oDsInput.Tables[0].Rows[0]["EXTEND_TO_CHILD"].ToString().Equals("1"))
                    {
                        oList = new List<string>();
                        oList.Add(iGenoKey.ToString());
                        oList.Add(sLoginNames);
                        oList.Add("<>");
                        oList.Add("-1");
                        oLstGetRefIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 48, oList));
                    }
                    else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["INHERIT_FROM_GENO_KEY"].ToString().Length > 0)
                    {
                        oList = new List<string>();
                        oList.Add(iGenoKey.ToString());
                        oList.Add(sLoginNames);
                        oLstGetRefIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 52, oList));
                    }
                    else
                    {
                        oList = new List<string>();
                        oList.Add(iGenoKey.ToString());
                        oList.Add(sLoginNames);
                        oList.Add("=");
                        oList.Add(iGenoKey.ToString());
                        oLstGetRefIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 48, oList));
                    }

                    if (oDsInput.Tables[0].Rows[0]["APPLY_TO_ALL_WITH_SAME_NAME"].ToString().Equals("1"))
                    {
                        oList = new List<string>();
                        oList.Add(iGenoKey.ToString());
                        oList.Add(sLoginNames);
                        oLstGetRefIds.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 50, oList));
                    }

                    oLstFinalSQL.Add(String.Join(" UNION ALL ", oLstGetRefIds));
                    oLstFinalTableName.Add("GROUP_SECURITY");
                }
                // get the records affected by the user and group security
                oDsValidation = oDBManager.GetData(oLstFinalSQL, false);
                if (oDsValidation != null && oDsValidation.Tables.Count > 0)
                {
                    for (int I = 0; I < oDsValidation.Tables.Count; I++)
                    {
                        // Result tables are renamed by position. With only groups present, table 0
                        // becomes GROUP_SECURITY; with both, it is USER_SECURITY followed by
                        // GROUP_SECURITY.
                        oDsValidation.Tables[I].TableName = oLstFinalTableName[I];
                    }
                }

                // if the transaction cannot be started, stop flow
                oTransactionStatus = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);
                // If BEGIN fails, the status is FAILURE rather than SUCCESS, so the finally block
                // issues neither a commit nor a rollback.
                if (oTransactionStatus == CEnumerator.ReturnCode.FAILURE)
                {
                    return CEnumerator.ReturnCode.FAILURE;
                }

                // All queued statements run in one call. If the list is empty or execution fails,
                // oAction stays FAILURE; for a failed run this leads to a rollback in the finally
                // block.
                if (oSQL != null && oSQL.Count > 0 && oDBManager.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.FAILURE)
                {
                    if(iObjectType == (int)CEnumerator.SecurityLevelObjectType.WRENCH_DOCUMENT)
                    {
                        // From here on, any FAILURE return occurs after BEGIN with oAction still
                        // FAILURE, so the finally block rolls back the statements already
                        // executed.
                        if (oDBManager.GetFieldValue("CONFIG_INTEGRATION", "INTEGRATE_WRENCH_DRIVE", ref DMSLicense) == CEnumerator.ReturnCode.FAILURE)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SQLBANK, 2), "", -1, -1, "", 1);
                            return CEnumerator.ReturnCode.FAILURE;
                        }

                        // The Windows flag step runs only for documents and only when
                        // INTEGRATE_WRENCH_DRIVE reads exactly 1.
                        if (DMSLicense == 1)
                        {
                            if (oDsInput.Tables["INPUT_SECURITY_DETAILS"].Columns.Contains("FIELD_NAME") && oDsInput.Tables["INPUT_USERS"].Rows.Count > 0)
                            {
                                for (int k = 0; k < oDsInput.Tables["INPUT_USERS"].Rows.Count; k++)
                                {
                                oDsInputUserTable = new DataSet();
                                sLoginNames = oDsInput.Tables["INPUT_USERS"].Rows[k]["LOGIN_NAME"].ToString();
                                CSQLManager.MakeParm(ref oDsInputUserTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRINGTYPE, sLoginNames, CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDsInputUserTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.INTEGERTYPE, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                // The user's stored CAN_VIEW_WORK_IN_PROGRESS value for this
                                // object is read into iErrNum, filtered by login and key.
                                if (oDBManager.GetFieldValue("SEC_GENEALOGY_USER","CAN_VIEW_WORK_IN_PROGRESS", ref iErrNum, oDsInputUserTable) == CEnumerator.ReturnCode.FAILURE)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SQLBANK,2), "", -1, -1, "", 1);
                                    return CEnumerator.ReturnCode.FAILURE;
                                }
                                // Only the first detail row whose SECURITY_ID equals the
                                // work-in-progress right is used. If the request has no such row,
                                // no flag is raised for this user.
                                dr = oDsInput.Tables["INPUT_SECURITY_DETAILS"].Select("SECURITY_ID = "+ (int)CEnumerator.UserSecurity.GN_DOC_MAIN_WORK_IN_PROGRESS);
                                if (dr.Length > 0)
                                {
                                    int.TryParse(dr[0]["VALUE"].ToString(), out iSecurityId);
                                    // iSecurityId is reused to hold the requested work-in-progress
                                    // value. A flag is created only when that value differs from
                                    // the stored one, for example stored 1 against requested 0.
                                    if (iErrNum != iSecurityId)
                                    {
                                        oDsInputUserTable = new DataSet();
                                        CSQLManager.MakeParm(ref oDsInputUserTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRINGTYPE, sLoginNames, CEnumerator.DBManager.DBOperators.EQUAL);
                                        if (oDBManager.GetFieldValue("USER_AUTHENTICATION_DETAILS", "WINDOWS_USER_NAME", ref sWindowsUserName, oDsInputUserTable) == CEnumerator.ReturnCode.FAILURE)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SQLBANK, 2), "", -1, -1, "", 1);
                                            return CEnumerator.ReturnCode.FAILURE;
                                        }
                                        // Users with no Windows user name, blank or null, are
                                        // skipped, and no flag request is built for them.
                                        if (sWindowsUserName != null && sWindowsUserName.Trim().Length > 0)
                                        {
                                            oUtility = new CUtility(ref moBaton);
                                            // A fresh schema dataset is taken for each qualifying
                                            // user, so each flag request holds exactly one main
                                            // row and one user row.
                                            oDsInputGroupTable = oUtility.GetSchemaCreateWindowsAffectivityFlag();
                                            oDsInputUserTable = new DataSet();
                                            CSQLManager.MakeParm(ref oDsInputUserTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRINGTYPE, sLoginNames, CEnumerator.DBManager.DBOperators.EQUAL);
                                            // iGroupId is reused here to hold the user's LOGIN_ID
                                            // from USER_MSTR, which becomes the LOGIN_ID of the
                                            // user security row.
                                            if (oDBManager.GetFieldValue("USER_MSTR", "LOGIN_ID", ref iGroupId, oDsInputUserTable) == CEnumerator.ReturnCode.FAILURE)
                                            {
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SQLBANK, 2), "", -1, -1, "", 1);
                                                return CEnumerator.ReturnCode.FAILURE;
                                            }
                                            drFCDocSecurity = oDsInputGroupTable.Tables["INPUT_MAIN"].NewRow();
                                            // The main row and the user row are both given
                                            // PROCESS_ID 1. The main row names the genealogy
                                            // object and the current server.
                                            drFCDocSecurity["PROCESS_ID"] = 1;
                                            drFCDocSecurity["OBJECT_ID"] = iGenoKey;
                                            drFCDocSecurity["OBJECT_TYPE"] = (int)CEnumerator.FileManagerObjectTypes.WRENCH_GENEALOGY;
                                            drFCDocSecurity["SERVER_ID"] = moBaton.iServerId;
                                            oDsInputGroupTable.Tables["INPUT_MAIN"].Rows.Add(drFCDocSecurity);
                                            drFCDocSecurity = oDsInputGroupTable.Tables["INPUT_USER_SECURITY"].NewRow();
                                            drFCDocSecurity["PROCESS_ID"] = 1;
                                            drFCDocSecurity["LOGIN_ID"] = iGroupId;
                                            // A requested value of DISABLED or UNALLOCATED
                                            // requests a delete, and any other value requests an
                                            // add.
                                            if(iSecurityId == (int)CEnumerator.UserSecMode.DISABLED || iSecurityId == (int)CEnumerator.UserSecMode.UNALLOCATED)
                                            {
                                                drFCDocSecurity["OPERATION_TYPE"] = (int)CEnumerator.OperationType.OPTP_DELETE;
                                            }
                                            else
                                            {
                                                drFCDocSecurity["OPERATION_TYPE"] = (int)CEnumerator.OperationType.OPTP_ADD;
                                            }
                                            oDsInputGroupTable.Tables["INPUT_USER_SECURITY"].Rows.Add(drFCDocSecurity);
                                            if(oDsInputGroupTable != null && oDsInputGroupTable.Tables.Count > 0 && oDsInputGroupTable.Tables[0].Rows.Count > 0)
                                            {
                                                // The flag call's outcome is not checked, so it does
                                                // not change oAction.
                                                oUtility.CreateWindowsAffectivityFlag(ref oDsInputGroupTable);
                                            }                                           
                                        }                                        
                                    }
                                }
                                }
                            }
                        }
                    }

                    
                    // SUCCESS is set only after the statements ran and every lookup in the drive
                    // integration step succeeded.
                    oAction = CEnumerator.ReturnCode.SUCCESS;
                }
                
                // ManageLog also runs when no statements were queued, which happens when there are
                // no users and no groups. Its result then alone decides whether the empty
                // transaction is committed.
                if (oAction == CEnumerator.ReturnCode.SUCCESS || oSQL.Count == 0)
                {
                    // ManageLog receives the request, both parameter sets, the lookup results read
                    // before the update, and the lookup queries with their table names. Its return
                    // value replaces oAction and so decides commit or rollback.
                    oAction = ManageLog(CEnumerator.SecurityLevel.GENEALOGY, oDsInput, oDsUserParms, oDsGroupParms, oDsValidation, oLstFinalSQL, oLstFinalTableName);
                }
            }
            catch (Exception e)
            {
                // Any exception, including the missing-input one thrown above, is turned into a
                // GENERAL message 1 that carries the exception text. The method then returns
                // whatever oAction holds at that point.
                omsg = new List<string>();
                omsg.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERAL, 1, omsg, 1), "", -1, -1, "", 1);
            }
            finally
            {
                if (oAction == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (oTransactionStatus == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // The status is reset before COMMIT so the transaction is not closed
                        // twice. A failed commit is logged and turns the result into FAILURE.
                        oTransactionStatus = CEnumerator.ReturnCode.TRNW_FRST;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name : ManageGenealogySecurity" + "\t" + " Transaction Commit Failed", null);
                            oAction = CEnumerator.ReturnCode.FAILURE;
                        }
                    }
                }
                else
                {
                    // rollback falied transaction
                    if (oTransactionStatus == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // Any outcome other than SUCCESS rolls back a transaction that BEGIN
                        // opened. A failed rollback is logged and reported as FAILURE.
                        oTransactionStatus = CEnumerator.ReturnCode.TRNW_FRST;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name :ManageGenealogySecurity" + "\t" + " Transaction Rollback Failed", null);
                            oAction = CEnumerator.ReturnCode.FAILURE;
                        }
                    }
                }
                // This exit call pairs with the entry diagnosis made at the start of the method
                // and runs on every path, including early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiagnostics = null;
                oTools = null;
                oSecurity = null;
                oDsPreRecord = null;
                oDsDocWithInheritance = null;
                oDsDocGroupSecurityWithInhertiance = null;
                oDsUserParms = null;
                oDsGroupParms = null;
                oDsDocWithExtend = null;
                oDsDocGroupSecurityWithExtend = null;
                oList = null;
                omsg = null;
                oSQL = null;
                oDsInputUserTable = null;
                oUtility = null;
                oDsInputGroupTable = null;
                oDBManager = null;
            }
            // On the early-return paths inside the try block, the value returned was fixed by the
            // return statement before the finally block ran. On the paths that reach this line, it
            // is the value that commit or rollback may have changed to FAILURE.
            return oAction;
        }
    }
}
