/*
 * Creates a new genealogy level beneath an existing parent and, when asked, copies the parent's
 * user and group security, inherit/extend settings and custom property class onto it.
 * CreateGenealogy validates the input, reads the parent's object type and level number, obtains a
 * new key, then inside one database transaction inserts the row and runs two follow-up procedures
 * keyed by that new key. Security copying goes through CSecurity twice, once for users and once
 * for groups, each time filling a fresh schema DataSet whose rows share one PROCESS_ID. Failures
 * in the copy, settings, custom property or audit-log steps set EXIT but still commit, while
 * failures before or during the insert return FAILED and leave any open transaction to the
 * rollback in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Genealogy;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;



namespace PelvaNix
{
    public partial class CGenealogy
    {
        /// <summary>
        /// This method Creates Genealogy
        /// </summary>
        /// <param name="oGeno">Genealogy details</param>
        /// <returns>CEnumerator.ReturnCode as SUCCESS or FAILED</returns>
        public CEnumerator.ReturnCode CreateGenealogy(Genealogy oGeno,bool bInheritFromParent=true)
        {
            /// <summary>
            ///  Creation of diagnostics
            /// </summary>
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            /// <summary>
            ///  Declaration and initialize the 'output' return value
            /// </summary>
            Wrench_Shared.CEnumerator.ReturnCode iProcRetCode = CEnumerator.ReturnCode.FAILED;
            /// <summary>
            ///  Declaration and initialize transaction pending flag
            /// </summary>
            CEnumerator.ReturnCode iTransactionPending = CEnumerator.ReturnCode.FAILED;
            /// <summary>
            ///  Declaration and initialize Object Id
            /// </summary>
            CEnumerator.Objects oTypeId = CEnumerator.Objects.NONE;
            /// Declaration and initialization of response info object
            ProcessResponse oResponse = new ProcessResponse();
            /// <summary>
            ///  Declaration and creation of DB instance
            /// </summary>
            CDBManager oDBManager = new CDBManager(ref moBaton);
            /// <summary>
            ///  Declaration and creation of tools instance
            /// </summary>
            CTools oTools = new CTools(ref moBaton);
            /// Declaration and creation of Security instance
            CSecurity oSecurity = new CSecurity(ref moBaton);
            /// Declaration and creation of Custom Propety instance
            CCustomProperties oCustomProp = new CCustomProperties(ref moBaton);
            /// Utility object
            CUtility oUtility = new CUtility(ref moBaton);
            /// Declaration and creation of Master Instance to maintain Audit Log
            CMaster oMaster = new CMaster(ref moBaton);
            /// Declaration and creation of Inherite and extend
            GenealogyInheritOrExtendSettings oInheritOrExtendGenealogy = new GenealogyInheritOrExtendSettings();
            /// <summary>
            ///   Declaration and creation of variable for parameters
            /// </summary> 
            List<string> oParams = new List<string>();
            // oSQLList carries positional parameters for the parent lookup; oSQLSecurityList first
            // holds the new key, then is rebuilt with the parent key and object type for the user
            // and group queries.
            List<string> oSQLList = new List<string>();
            List<string> oSQLSecurityList = new List<string>();

            // oDataSet is reused as a parameter container: first as the filter on the parent key,
            // then as the column and value set for the insert.
            DataSet oDataSet = new DataSet();
            DataSet oSchemaDataSet = new DataSet();
            DataSet oSecurityDetails = new DataSet();
            // These stay null when bInheritFromParent is false, because only that branch queries
            // them.
            DataSet oPrntUsers = null;
            DataSet oPrntGroups = null;
            // Only the first row's OBJECT column is read from this result, so the new level takes
            // the same object type as its parent.
            DataSet oInheritedSecurityDetails = new DataSet();
            DataRow oDataRow = null;
            /// <summary>
            /// OBJECT: DECLARTION AND CREATION
            /// </summary>
            int iGenoKey = -1;
            // -1 marks a value not yet set; iLvlNo is overwritten through GetFieldValue's ref
            // parameter with the parent's level number.
            int iParGenoKey = -1;
            int iLvlNo = -1;
            // iProcId is the PROCESS_ID that ties the INPUT_MAIN row of a security request to its
            // detail rows; both requests use 1.
            int iProcId = -1;
            // Reset to -1 before each lookup, so a column without a matching access field is
            // recognised and skipped.
            int iObjectSecurityId = -1;
            string sColumnName = String.Empty;
            // All database work sits in this try, so the finally block can roll back a transaction
            // left open by an early return or an exception.
            try
            {
                /// <summary>
                ///  Process code started
                /// </summary>
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PROCEDURE);
               
                /// <summary>
                /// Call the ValidateCreateGenealogy method to validate the 'input' parameters
                /// </summary>
                if (ValidateCreateGenealogy(oGeno) == CEnumerator.ReturnCode.FAILED)
                {
                    // Returning here needs no rollback, since no transaction has been started yet.
                    return CEnumerator.ReturnCode.FAILED;
                }
                /// <summary>
                /// Get GENO_KEY
                /// </summary>
                iGenoKey = oUtility.GetNextId(CEnumerator.Utilities.Identifiers.GENO_KEY, 1);
                /// <summary>
                /// Retrieve PARENT_GENO_KEY
                /// </summary>
                iParGenoKey = (int)oGeno.PARENT_GENO_KEY;

                // The parent key is the only parameter of the inherit/extend security lookup.
                oSQLList = new List<string>();
                oSQLList.Add(iParGenoKey.ToString());

                oInheritedSecurityDetails = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CEnumerator.GenealogyProcedureId.InheritOrExtendSecurityDetails, oSQLList));
                // A missing parent shows up as a result with no rows; the method then fails before
                // any insert, although the new key has already been obtained from GetNextId.
                if (oInheritedSecurityDetails == null || oInheritedSecurityDetails.Tables.Count == 0 || oInheritedSecurityDetails.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, CEnumerator.GenealogyValidationMessages.GENO_NOT_FOUND), "", -1, -1, "");
                    return CEnumerator.ReturnCode.FAILED;
                }

                /// <summary>
                /// Retrieve OBJECT
                /// </summary>
                oTypeId = (CEnumerator.Objects)Convert.ToInt32(oInheritedSecurityDetails.Tables[0].Rows[0]["OBJECT"].ToString());

                /// <summary>
                /// Retrieve parent genealogy record
                /// </summary>
                
                oDataSet = new DataSet();
                // Filter for GetFieldValue: read LEVEL_NUMBER from the GENEALOGY row whose
                // GENO_KEY equals the parent key.
                CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMERIC, iParGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                /// <summary>
                /// Call GetFieldValue method
                /// </summary>
                 if (oDBManager.GetFieldValue("GENEALOGY", "LEVEL_NUMBER", ref iLvlNo, oDataSet) != CEnumerator.ReturnCode.SUCCESS)
                 {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, CEnumerator.GenealogyValidationMessages.GENO_NOT_FOUND), "", -1, -1, "");
                    return CEnumerator.ReturnCode.FAILED;
                }
                 /// <summary>
                 /// Increment level number
                 /// </summary>
                 iLvlNo++;
                 /// <summary>
                 /// Hold db columns and values in oDataSet
                 /// </summary>
                 oDataSet = new DataSet();
                 // Each MakeParm call appends a column, its type and its value; the new row gets
                 // the fresh key, the parent key, the parent's object type and the parent's level
                 // plus one, so a parent at level 2 gives a child at level 3.
                 CSQLManager.MakeParm(ref oDataSet, "GENO_KEY", CEnumerator.DBManager.DataTypes.NUMERIC, iGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                 CSQLManager.MakeParm(ref oDataSet, "PARENT_GENO_KEY", CEnumerator.DBManager.DataTypes.NUMERIC, oGeno.PARENT_GENO_KEY.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                 CSQLManager.MakeParm(ref oDataSet, "OBJECT", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)oTypeId).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                 CSQLManager.MakeParm(ref oDataSet, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.NUMERIC, iLvlNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                 // LEVEL_CODE is stored uppercased, so "ab1" and "AB1" are saved alike; the
                 // description keeps its case.
                 CSQLManager.MakeParm(ref oDataSet, "LEVEL_CODE", CEnumerator.DBManager.DataTypes.STRING, oGeno.LEVEL_CODE.ToString().ToUpper(), CEnumerator.DBManager.DBOperators.EQUALS);
                 CSQLManager.MakeParm(ref oDataSet, "LEVEL_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oGeno.LEVEL_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
               
                 /// <summary>
                 /// Add the 'GENEALOGY' table statement to the list
                 /// </summary>
                 oParams = new List<string>();
                 // Modules.GENEALOGY.ToString() yields the enum name "GENEALOGY", which GetSQL
                 // combines with the column set to build the insert; it is the first of three
                 // statements in oParams.
                 oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY.ToString(), oDataSet));

                 // The new key is the single parameter of both follow-up procedures, so they act
                 // on the row inserted by the first statement and must come after it in oParams.
                 oSQLSecurityList = new List<string>();
                 oSQLSecurityList.Add(iGenoKey.ToString());
                 
                 /// <summary>
                 /// Call the 'GetSQL' method to get genealogy access type
                 /// </summary>
                 oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, CEnumerator.GenealogyProcedureId.GetGenealogyAccessType, oSQLSecurityList));
                 // The new level's genealogy string (its parent's string followed by its code), as UpdateGenealogy recalculates it.
                 oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERDATA, CEnumerator.Sourcing.MARK_GENO_FOR_DATA_RECALC, oSQLSecurityList));
                 /// <summary>
                 /// Call DBTransaction function 
                 /// </summary>
                 iTransactionPending = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.START);
                 /// <summary>
                 /// Check whether the transaction is created or not
                 /// </summary>
                 if (iTransactionPending == CEnumerator.ReturnCode.FAILED)
                 {
                     // Only a failed transaction start returns here, and no message is added; no
                     // statement has run yet.
                     return CEnumerator.ReturnCode.FAILED;
                 }
                 /// <summary>
                 /// Call method to execute SQL query
                 /// </summary>
                 if (oDBManager.ExecuteSQL(oParams) != CEnumerator.ReturnCode.SUCCESS)
                 {
                     // ExecuteSQL runs the insert and both procedures inside the open transaction;
                     // on failure the early return leaves the flag at SUCCESS, so the finally
                     // block rolls everything back.
                     moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, CEnumerator.ValidationMessages.DB_EXECUTION_ERROR), "", -1, -1, "");
                     return CEnumerator.ReturnCode.FAILED;
                 }

                 // With bInheritFromParent false the new level gets no copied security, settings
                 // or custom property class and goes straight to audit logging.
                 if(bInheritFromParent==true)
                 {
                     // The user and group queries take the parent key and the numeric object type,
                     // in that order.
                     oSQLSecurityList = new List<string>();
                     oSQLSecurityList.Add(iParGenoKey.ToString());
                     oSQLSecurityList.Add(((int)oTypeId).ToString());

                     oPrntUsers = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CEnumerator.GenealogyProcessIds.GenealogyManage.GET_GENO_USERS, oSQLSecurityList));
                     oPrntGroups = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CEnumerator.GenealogyProcessIds.GenealogyManage.GET_GENO_GROUPS, oSQLSecurityList));
                     // Only a missing result or table counts as failure; a parent with zero users
                     // or zero groups passes and just skips that copy below. This return happens
                     // inside the transaction, so the finally block rolls back the inserted row.
                     if (oPrntUsers == null || oPrntUsers.Tables.Count == 0 || oPrntGroups == null || oPrntGroups.Tables.Count == 0)
                     {
                         moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, CEnumerator.GenealogyValidationMessages.GENO_NOT_FOUND), "", -1, -1, "");
                         return CEnumerator.ReturnCode.FAILED;
                     }

                     oSchemaDataSet = new DataSet();
                     // GetSecurityDetails takes its input in the schema returned here, with an
                     // INPUT_MAIN table naming a login and a genealogy key.
                     oSchemaDataSet = oSecurity.GetSchemaGetSecurityDetails(CEnumerator.SecurityLevel.GENEALOGY,true);
                     /// Retrieve Parent Genealogy information
                     oDataRow = oSchemaDataSet.Tables["INPUT_MAIN"].NewRow();
                     // The request names the current login and the parent key; only the column
                     // layout of the result is used below, not its row values.
                     oDataRow["LOGIN_NAME"] = moBaton.msLoginName;
                     oDataRow["GENO_KEY"] = iParGenoKey;
                     oSchemaDataSet.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                     // AcceptChanges marks the added row as unchanged before the DataSet is passed
                     // on.
                     oSchemaDataSet.AcceptChanges();
                     /// Get security details
                     oSecurityDetails = oSecurity.GetSecurityDetails(CEnumerator.SecurityLevel.GENEALOGY, oSchemaDataSet);

                     // The user copy runs only when security details came back and the parent has
                     // at least one user row.
                     if (oSecurityDetails != null && oSecurityDetails.Tables.Count > 0 && oPrntUsers != null && oPrntUsers.Tables.Count > 0 && oPrntUsers.Tables[0].Rows.Count > 0)
                     {
                         oSchemaDataSet = new DataSet();
                         // A fresh schema per request keeps user rows and group rows in separate
                         // ManageGenealogySecurity calls.
                         oSchemaDataSet = oSecurity.GetSchemaManageGenealogySecurity();
                         /// Assign input 'Main' values
                         oDataRow = oSchemaDataSet.Tables["INPUT_MAIN"].NewRow();
                         // One INPUT_MAIN row describes the request: the new key inherits from the
                         // parent key with EXTEND_TO_CHILD 0, and every detail row repeats the
                         // same PROCESS_ID.
                         iProcId = 1;
                         oDataRow["PROCESS_ID"] = iProcId;
                         oDataRow["GENO_KEY"] = iGenoKey;
                         oDataRow["INHERIT_FROM_GENO_KEY"] = iParGenoKey;
                         oDataRow["EXTEND_TO_CHILD"] = 0;
                         oSchemaDataSet.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                         /// Assign security access columns value
                         for (int iIndex = 0; iIndex < oSecurityDetails.Tables[0].Columns.Count; iIndex++)
                         {
                             // Every column of the security details table that is not one of the
                             // excluded bookkeeping columns is treated as an access field name.
                             sColumnName = oSecurityDetails.Tables[0].Columns[iIndex].ColumnName;

                             if (sColumnName != "OBJECT_TYPE" && sColumnName != "GENO_KEY" && sColumnName != "LOGIN_NAME" && sColumnName != "LAST_EDITED_BY"
                              && sColumnName != "LAST_EDITED_ON" && sColumnName != "IS_INHERITED" && sColumnName != "IS_EXTENDED"
                              && sColumnName != "IS_MODIFIED")
                             {
                                 // A column name with no access field for this object type returns
                                 // -1 and adds no INPUT_SECURITY_DETAILS row.
                                 iObjectSecurityId = -1;
                                 /// Get Object security id
                                 iObjectSecurityId = oSecurity.GetSecurityAccessFieldID(CEnumerator.SecurityLevel.GENEALOGY, oTypeId, sColumnName);
                                 /// Assign Security Details - Object Security Details
                                 if (iObjectSecurityId != -1)
                                 {
                                     oDataRow = oSchemaDataSet.Tables["INPUT_SECURITY_DETAILS"].NewRow();
                                     oDataRow["PROCESS_ID"] = iProcId;
                                     oDataRow["SECURITY_ID"] = iObjectSecurityId;
                                     oSchemaDataSet.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(oDataRow);
                                 }
                             }
                         }

                         if (oPrntUsers != null && oPrntUsers.Tables.Count > 0 && oPrntUsers.Tables[0].Rows.Count > 0)
                         {
                             /// Parent Users Details
                             for (int iCount = 0; iCount < oPrntUsers.Tables[0].Rows.Count; iCount++)
                             {
                                 // Duplicate login names are dropped: the Select filter quotes the
                                 // name and doubles any single quote, so a login such as ab'c is
                                 // matched as 'ab''c'.
                                 if ((oSchemaDataSet.Tables["INPUT_USERS"].Select("LOGIN_NAME = '" + oPrntUsers.Tables[0].Rows[iCount]["LOGIN_NAME"].ToString().Replace("'", "''") + "'")).Count() < 1)
                                 {
                                     oDataRow = oSchemaDataSet.Tables["INPUT_USERS"].NewRow();
                                     oDataRow["PROCESS_ID"] = iProcId;
                                     oDataRow["LOGIN_NAME"] = oPrntUsers.Tables[0].Rows[iCount]["LOGIN_NAME"];
                                     oSchemaDataSet.Tables["INPUT_USERS"].Rows.Add(oDataRow);
                                 }
                             }

                         }
                         // A failed security call sets EXIT rather than returning, so the insert
                         // and later steps are still committed.
                         if (oSecurity.ManageGenealogySecurity(oSchemaDataSet) != CEnumerator.ReturnCode.SUCCESS)
                         {
                             iProcRetCode = CEnumerator.ReturnCode.EXIT;
                         }
                     }
                     

                    // The group copy repeats the user copy's request layout with a new schema and
                    // runs only when the parent has at least one group row.
                    if(oSecurityDetails!=null && oSecurityDetails.Tables.Count>0 && oPrntGroups != null && oPrntGroups.Tables.Count > 0 && oPrntGroups.Tables[0].Rows.Count>0)
                     {
                         oSchemaDataSet = new DataSet();
                         oSchemaDataSet = oSecurity.GetSchemaManageGenealogySecurity();
                         

                         oDataRow = oSchemaDataSet.Tables["INPUT_MAIN"].NewRow();
                         iProcId = 1;
                         oDataRow["PROCESS_ID"] = iProcId;
                         oDataRow["GENO_KEY"] = iGenoKey;
                         oDataRow["INHERIT_FROM_GENO_KEY"] = iParGenoKey;
                         oDataRow["EXTEND_TO_CHILD"] = 0;
                         oSchemaDataSet.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                         /// Assign security access columns value
                         for (int iIndex = 0; iIndex < oSecurityDetails.Tables[0].Columns.Count; iIndex++)
                         {
                             // Same column-to-access-field mapping as for users, so both requests
                             // carry the same INPUT_SECURITY_DETAILS rows.
                             sColumnName = oSecurityDetails.Tables[0].Columns[iIndex].ColumnName;

                             if (sColumnName != "OBJECT_TYPE" && sColumnName != "GENO_KEY" && sColumnName != "LOGIN_NAME" && sColumnName != "LAST_EDITED_BY"
                              && sColumnName != "LAST_EDITED_ON" && sColumnName != "IS_INHERITED" && sColumnName != "IS_EXTENDED"
                              && sColumnName != "IS_MODIFIED")
                             {
                                 iObjectSecurityId = -1;
                                 /// Get Object security id
                                 iObjectSecurityId = oSecurity.GetSecurityAccessFieldID(CEnumerator.SecurityLevel.GENEALOGY, oTypeId, sColumnName);
                                 /// Assign Security Details - Object Security Details
                                 if (iObjectSecurityId != -1)
                                 {
                                     oDataRow = oSchemaDataSet.Tables["INPUT_SECURITY_DETAILS"].NewRow();
                                     oDataRow["PROCESS_ID"] = iProcId;
                                     oDataRow["SECURITY_ID"] = iObjectSecurityId;
                                     oSchemaDataSet.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(oDataRow);
                                 }
                             }
                         }

                         if (oPrntGroups != null && oPrntGroups.Tables.Count > 0 && oPrntGroups.Tables[0].Rows.Count > 0)
                         {
                             /// Parent Groups Details
                             for (int iCount = 0; iCount < oPrntGroups.Tables[0].Rows.Count; iCount++)
                             {
                                 // Unlike users, groups are added without a duplicate check, and
                                 // the parent's USER_GROUP_ID column is written to GROUP_ID.
                                 oDataRow = oSchemaDataSet.Tables["INPUT_GROUPS"].NewRow();
                                 oDataRow["PROCESS_ID"] = iProcId;
                                 oDataRow["GROUP_ID"] = oPrntGroups.Tables[0].Rows[iCount]["USER_GROUP_ID"];
                                 oSchemaDataSet.Tables["INPUT_GROUPS"].Rows.Add(oDataRow);
                             }
                         }

                        

                         // As with users, a failure here marks EXIT and the run continues.
                         if (oSecurity.ManageGenealogySecurity(oSchemaDataSet) != CEnumerator.ReturnCode.SUCCESS)
                         {
                             iProcRetCode = CEnumerator.ReturnCode.EXIT;
                         }
                     }

                     // Runs after both security copies; the header carries only the new key and
                     // INHERIT_FROM_PARENT set to 1, and only a FAILED result from
                     // InheritOrExtendGenealogySettings is treated as failure.
                     oInheritOrExtendGenealogy.oHeaderInfo = new GenealogyInheritOrExtendSettingsHeader();
                     oInheritOrExtendGenealogy.oHeaderInfo.GENO_KEY = iGenoKey;
                     oInheritOrExtendGenealogy.oHeaderInfo.INHERIT_FROM_PARENT = 1;
                     if (InheritOrExtendGenealogySettings(oInheritOrExtendGenealogy) == CEnumerator.ReturnCode.FAILED)
                     {
                         moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, CEnumerator.GenealogyValidationMessages.INHR_EXTEND_SETTING_FAILED), "", -1, -1, "");
                         iProcRetCode = CEnumerator.ReturnCode.EXIT;
                     }
                     /// Inherit custom property class from parent
                     if (oCustomProp.InheritCustomPropertyClassFromParent(iGenoKey) != CEnumerator.ReturnCode.SUCCESS)
                     {
                         // Custom property inheritance is keyed by the new key alone; any result
                         // other than SUCCESS adds a message and marks EXIT.
                         moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, CEnumerator.GenealogyValidationMessages.INHR_CUST_PROP), "", -1, -1, "");
                         iProcRetCode = CEnumerator.ReturnCode.EXIT;
                     }
                 }

                            
                    

                    /// <summary>
                    /// Log operations
                    /// </summary>
                    if (oMaster.LogOperation(CEnumerator.Masters.Operations.CREATE, (int)CEnumerator.Objects.GENEALOGY, iGenoKey, "Level Code: " + oGeno.LEVEL_CODE + " and Description:" + oGeno.LEVEL_DESCRIPTION + " created.") != CEnumerator.ReturnCode.SUCCESS)
                    {
                        // The audit entry records the new key with text built from the level code
                        // and description; a failed log marks EXIT but does not undo the creation.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, CEnumerator.GenealogyValidationMessages.INHR_CUST_PROP), "", -1, -1, "");
                        iProcRetCode = CEnumerator.ReturnCode.EXIT;
                    }
                 /// <summary>
                 /// Validate iProcRetCode
                 /// </summary>
                    if ((iProcRetCode != CEnumerator.ReturnCode.EXIT))
                    {
                        // iProcRetCode still holds its initial FAILED unless a step set EXIT, so
                        // every run reaching this point ends as SUCCESS or EXIT.
                        iProcRetCode = CEnumerator.ReturnCode.SUCCESS;
                    }
                
                /// <summary>
                /// Commit transaction at the end
                /// </summary>
                if (iProcRetCode == CEnumerator.ReturnCode.SUCCESS || iProcRetCode == CEnumerator.ReturnCode.EXIT)
                {
                    // Both SUCCESS and EXIT commit: EXIT reports that some follow-up step failed
                    // while keeping the new level.
                    if (iTransactionPending == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // The flag is cleared before END is attempted, so a failed commit is only
                        // logged and returned as FAILED, with no rollback from the finally block.
                        iTransactionPending = CEnumerator.ReturnCode.FAILED;
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.END) != CEnumerator.ReturnCode.SUCCESS)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateGenealogy" + '\t' + " Transaction Commit Failed", null);
                            // Returning here skips the assignment below, so the caller's GENO_KEY
                            // is set only after a successful commit.
                            return CEnumerator.ReturnCode.FAILED;
                        }
                    }
                    /// <summary>
                    /// Assign out param
                    /// </summary>
                    oGeno.GENO_KEY = iGenoKey;
                }
                else if (iTransactionPending == CEnumerator.ReturnCode.SUCCESS)
                {
                    // Clearing the flag first keeps the finally block from issuing a second
                    // rollback.
                    iTransactionPending = CEnumerator.ReturnCode.FAILED;
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        oTools.TransactionErrorLogger("Method Name : CreateGenealogy" + '\t' + " Transaction Rollback Failed", null);
                        return CEnumerator.ReturnCode.FAILED;
                    }
                }
            }
            catch (Exception ex)
            {
                /// <summary>
                ///  Log application error
                /// </summary>
                oParams = new List<string>();
                // The exception text becomes the parameter of the generic process-error message.
                oParams.Add(ex.Message);
                // The method returns FAILED even if a step had already set EXIT before the
                // exception, and the finally block rolls back the open transaction.
                iProcRetCode = CEnumerator.ReturnCode.FAILED;
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, CEnumerator.ValidationMessages.PROC_ERR_MSG, oParams), "", -1, -1, "");

            }
            finally
            {
                /// <summary>
                ///  Process code completed
                /// </summary>
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENDPROCEDURE);

                /// <summary>
                /// Roll back a pending transaction
                /// </summary>
                if (iTransactionPending == CEnumerator.ReturnCode.SUCCESS)
                {
                    // Runs on every exit path, including early returns and exceptions; the flag is
                    // still SUCCESS only when a transaction was started and neither commit nor
                    // rollback has been attempted.
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        oTools.TransactionErrorLogger("Method Name : CreateGenealogy" + '\t' + " Transaction Rollback Failed", null);
                    }
                }

                // Releases the helper references; none of them is used after this point.
                oTools = null;
                oParams = null;
                oDiagnostics = null;
                oSQLSecurityList = null;
                oDBManager = null;
                oSecurity = null;
                oCustomProp = null;
                oUtility = null;

                oSchemaDataSet = null;
                oDataSet = null;
                oSQLList = null;
                oInheritOrExtendGenealogy = null;
                oMaster = null;
            }
            /// <summary>
            ///   return processcode 
            /// </summary>
            return iProcRetCode;
        }
    }
}
