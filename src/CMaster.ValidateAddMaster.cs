/*
 * Validates a master-data record held in the first row of the INPUT_MAIN table before it is
 * removed, added or updated. It looks up the master's definition and its property rows with
 * numbered SQL templates from CSQLManager, then checks the input against them. For add and update
 * it also checks for duplicate values, checks reference lookups and asks CSecurity for access.
 * Each failed rule adds a message to moBaton.Messages. Some failures return Failure at once, while
 * others only clear allFieldsAvailable so that every problem is reported. All three methods log
 * entry and exit diagnostics, and the exit entry is written in finally even on early returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns Success only when the input has the required shape, iMasterId is positive and
        /// every primary-key property of the master has a non-blank value in INPUT_MAIN. Each
        /// missing key value adds its own message 25.
        /// </summary>
        public CEnumerator.ReturnCode ValidateDataRemoveMaster(int iMasterId, ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Failure;
            List<string> loMessageSubs = null;
            List<string> loMessageArgs = null;
            string lsSQL = string.Empty;
            CDBManager loDB = null;
            DataSet loDs = null;
            // int.TryParse sets this to 0 when parsing fails, so an unparsable PROCESS_ID falls
            // into the message 19 branch below, just as 0 or a negative value does.
            int liPrimaryKey = -1;
            DataRow[] loFilteredRows = null;
            bool allFieldsAvailable = true;
            CTools CT = new CTools(ref moBaton);
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryDiagnosis);

                // INPUT_MAIN must exist, hold at least one row and have a PROCESS_ID column. Only
                // Rows[0] is read after this point, so later rows are ignored.
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0 || !oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2));
                    return oRetCode;
                }

                loDB = new CDBManager(ref moBaton);

                // A zero or negative master id takes the else branch, which adds message 16 and
                // returns Failure.
                if (iMasterId > 0)
                {
                    loMessageArgs = new List<string>();
                    loMessageArgs.Add(iMasterId.ToString());
                    // Template 79 receives the master id first and the language-specific
                    // property-name column second. Add and update build the same argument list for
                    // this template.
                    loMessageArgs.Add(CT.GetLanguageSpecificField("PROPERTY_NAME"));

                    lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 79, loMessageArgs);

                    loDs = new DataSet();
                    loDs = loDB.GetData(lsSQL, false);

                    // If the property query returns no rows, PROCESS_ID is never checked and
                    // allFieldsAvailable stays true, so the method returns Success.
                    if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out liPrimaryKey);
                        if (liPrimaryKey > 0)
                        {
                            // DataTable.Select filters the property rows in memory to those whose
                            // IS_PRIMARY_KEY column equals 1. No database call is made here.
                            loFilteredRows = loDs.Tables[0].Select("IS_PRIMARY_KEY=1");

                            if (loFilteredRows != null && loFilteredRows.Length > 0)
                            {
                                for (int i = 0; i < loFilteredRows.Length; i++)
                                {
                                    // A key property fails when its FIELD_NAME is missing as a
                                    // column in INPUT_MAIN or when its value trims to empty. The
                                    // loop does not stop at the first failure, so with two blank
                                    // keys two messages are added.
                                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains(loFilteredRows[i]["FIELD_NAME"].ToString()) || oDsInput.Tables["INPUT_MAIN"].Rows[0][loFilteredRows[i]["FIELD_NAME"].ToString()].ToString().Trim().Length == 0)
                                    {
                                        loMessageSubs = new List<string>();
                                        loMessageSubs.Add(loFilteredRows[i]["PROPERTY_NAME"].ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 25, loMessageSubs));
                                        allFieldsAvailable = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 19));
                            return oRetCode;
                        }
                    }

                    // allFieldsAvailable is false only when at least one key property failed
                    // inside the loop above.
                    if (allFieldsAvailable)
                    {
                        oRetCode = CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        oRetCode = CEnumerator.ReturnCode.Failure;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 16));
                    return oRetCode;
                }
            }
            catch (Exception exc)
            {
                // Any exception is turned into message 1 carrying the exception text. oRetCode has
                // not been set to Success before anything that could throw, so the method returns
                // Failure.
                loMessageSubs = new List<string>();
                loMessageSubs.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, loMessageSubs));
            }
            finally
            {
                // Runs on every path, including the early returns, so each entry diagnosis is
                // paired with an exit diagnosis.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitDiagnosis);
                oDiag = null;
                loDB = null;
                loMessageArgs = null;
                loMessageSubs = null;
                CT = null;
            }
            
            return oRetCode;
        }

        /// <summary>
        /// Runs the checks in a fixed order: input shape, master id, ValidateDataAddMaster,
        /// security, master definition, read-only flag, then a loop over each property for
        /// uniqueness and references, and finally AdditionalValidateAddMaster. Structural problems
        /// return Failure at once, while duplicates and bad references are collected so that all of
        /// them are reported.
        /// </summary>
        public CEnumerator.ReturnCode ValidateAddMaster(int iMasterID, ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Failure;
            CDBManager loDB = null;
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet loDS = null;
            DataSet loDsSelect = null;
            DataSet loDsData = null;
            List<string> loMessageSubs = null;
            List<string> loMessageArgs = null;
            List<string> loMessageSQLs = null;
            // liDataType and liReferencePropertyId are overwritten by int.TryParse on every loop
            // pass. A value that cannot be parsed becomes 0 and is not left over from the previous
            // property.
            int liDataType = -1;
            int liReferencePropertyId = -1;
            string lsTableName = string.Empty;
            string lsMasterName = string.Empty;
            string lsFieldName = string.Empty;
            string lsReferenceTableName = string.Empty;
            string lsReferenceMasterName = string.Empty;
            string lsReferenceFieldName = string.Empty;
            bool allFieldsAvailable = true;
            CTools CT = new CTools(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryDiagnosis);

                // Message 2 is used both for a malformed input DataSet and for a master id below
                // 1.
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0 || !oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2));
                    return oRetCode;
                }

                if (iMasterID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2));
                    return oRetCode;
                }

                // When the data-level check fails, this method returns Failure without adding a
                // message of its own.
                if (ValidateDataAddMaster(iMasterID, ref oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return oRetCode;
                }

                //Backup security is on a different object in future implement it on Master ID
                if (iMasterID != (int)CEnumerator.Masters.MasterIDs.BACKUP)
                {
                    // BACKUP skips the security check entirely. DASHBOARD_ACCESS and WRENCH_RIGHTS
                    // are checked against fixed object ids (53 and 42), and every other master is
                    // checked against its own id. Any answer other than Allow returns Failure
                    // without adding a message here.
                    if (iMasterID == (int)CEnumerator.Masters.MasterIDs.DASHBOARD_ACCESS)
                    {
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS_SECURITY, 53, CEnumerator.Masters.Security.ADD, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                        {
                            return oRetCode;
                        }
                    }
                    else if (iMasterID == (int)CEnumerator.Masters.MasterIDs.WRENCH_RIGHTS)
                    {
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS_SECURITY, 42, CEnumerator.Masters.Security.ADD, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                        {
                            return oRetCode;
                        }

                    }
                    else
                    {
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS_SECURITY, iMasterID, CEnumerator.Masters.Security.ADD, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                        {
                            return oRetCode;
                        }
                    }
                }

                //Read the Master table properties Master Name, Master Type
                loMessageSQLs = new List<string>();
                // loMessageArgs is reused. Template 80 is built from [masterId], and then the
                // language field is appended so that template 79 gets [masterId, languageField].
                loMessageArgs = new List<string>();
                loMessageArgs.Add(iMasterID.ToString());
                loMessageSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 80, loMessageArgs));

                loMessageArgs.Add(CT.GetLanguageSpecificField("PROPERTY_NAME"));
                loMessageSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 79, loMessageArgs));

                loDB = new CDBManager(ref moBaton);
                loDS = new DataSet();
                // Both SQL statements are sent in one call. The check below expects the master row
                // in Tables[0] and its property rows in Tables[1].
                loDS = loDB.GetData(loMessageSQLs, false);

                // A missing master row or an empty property list counts as an undefined master and
                // produces message 242.
                if (loDS == null || loDS.Tables.Count < 2 || loDS.Tables[0].Rows.Count < 1 || loDS.Tables[1].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 242));
                    return oRetCode;
                }

                //Check for Add inside Read Only Masters
                if (loDS.Tables[0].Rows[0]["IS_READ_ONLY"].ToString().Equals("1"))
                {
                    // The master row's IS_READ_ONLY value must be exactly the string "1" to block
                    // the add, and the message comes from the BASEPAGE module.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASEPAGE, 45));
                    return oRetCode;
                }

                // TABLE_NAME is the table that the uniqueness counts query, and MASTER_NAME is
                // shown in duplicate messages.
                lsTableName = loDS.Tables[0].Rows[0]["TABLE_NAME"].ToString();
                lsMasterName = loDS.Tables[0].Rows[0]["MASTER_NAME"].ToString();

                // Each property row is checked for uniqueness first and then for its reference. A
                // property can go through both checks in the same pass.
                for (int i = 0; i < loDS.Tables[1].Rows.Count; i++)
                {
                    int.TryParse(loDS.Tables[1].Rows[i]["DATA_TYPE"].ToString(), out liDataType);

                    lsFieldName = loDS.Tables[1].Rows[i]["FIELD_NAME"].ToString();

                    // Uniqueness is enforced for properties flagged IS_UNIQUE and for text-typed
                    // primary keys. For example, a primary key with a numeric DATA_TYPE is not
                    // counted here.
                    if (loDS.Tables[1].Rows[i]["IS_UNIQUE"].ToString().Equals("1") || (loDS.Tables[1].Rows[i]["IS_PRIMARY_KEY"].ToString().Equals("1") && liDataType == (int)CEnumerator.DBManager.DataTypes.TEXT))
                    { 
                        // If the property is not a column in INPUT_MAIN, the uniqueness check is
                        // skipped and nothing is reported.
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains(lsFieldName))
                        {
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString().Trim().Length > 0)
                            {
                                loDsSelect = new DataSet();

                                // A fresh parameter set is built for each property, so the count
                                // filters only on this field equalling the submitted value.
                                CSQLManager.MakeParm(ref loDsSelect, loDS.Tables[1].Rows[i]["FIELD_NAME"].ToString(), (CEnumerator.DBManager.DataTypes)liDataType, oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                                // Any existing row with the same value is a duplicate. Message 27
                                // names the property and the master, and the loop continues to the
                                // other properties.
                                if (loDB.GetRowCount(lsTableName, lsFieldName, loDsSelect) > 0)
                                {
                                    loMessageSubs = new List<string>();
                                    loMessageSubs.Add(loDS.Tables[1].Rows[i]["PROPERTY_NAME"].ToString());
                                    loMessageSubs.Add(lsMasterName);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 27, loMessageSubs));
                                    allFieldsAvailable = false;
                                }
                            }
                            else
                            {
                                loMessageSubs = new List<string>();
                                loMessageSubs.Add(loDS.Tables[1].Rows[i]["PROPERTY_NAME"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 31, loMessageSubs));
                                // A blank value for a unique or text primary-key field stops
                                // validation at once with message 31. Checks for later properties
                                // and AdditionalValidateAddMaster do not run.
                                return oRetCode;
                            }
                        }
                    }

                    // REFERENCE_PROPERTY_ID greater than 0 marks a lookup property. An empty or
                    // non-numeric value parses to 0 and skips the reference check.
                    int.TryParse(loDS.Tables[1].Rows[i]["REFERENCE_PROPERTY_ID"].ToString(), out liReferencePropertyId);

                    // The reference check needs the property to be present as a column in
                    // INPUT_MAIN. If the column is absent, even a mandatory property is not
                    // reported here.
                    if (liReferencePropertyId > 0 && oDsInput.Tables["INPUT_MAIN"].Columns.Contains(lsFieldName))
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString().Trim().Length > 0)
                        {
                            loMessageArgs = new List<string>();
                            loMessageArgs.Add(liReferencePropertyId.ToString());
                            loMessageArgs.Add(CT.GetLanguageSpecificField("PROPERTY_NAME"));

                            loDsData = new DataSet();
                            // Template 81 takes [referencePropertyId, languageField] and returns
                            // the table, field and master name of the referenced property.
                            loDsData = loDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 81, loMessageArgs), false);

                            // A reference id with no matching definition returns Failure with
                            // message 242, the same message used for a missing master.
                            if (loDsData == null || loDsData.Tables.Count < 1 || loDsData.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 242));
                                return oRetCode;
                            }

                            lsReferenceTableName = loDsData.Tables[0].Rows[0]["TABLE_NAME"].ToString();
                            lsReferenceFieldName = loDsData.Tables[0].Rows[0]["FIELD_NAME"].ToString();
                            lsReferenceMasterName = loDsData.Tables[0].Rows[0]["MASTER_NAME"].ToString();

                            loDsSelect = new DataSet();

                            // The filter uses the referenced field's name but this property's own
                            // DATA_TYPE, since liDataType still holds the value parsed for the
                            // current row.
                            CSQLManager.MakeParm(ref loDsSelect, lsReferenceFieldName, (CEnumerator.DBManager.DataTypes)liDataType, oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            // The submitted value must exist at least once in the referenced
                            // table. Otherwise message 27 is added with the referenced master's
                            // name instead of this master's.
                            if (loDB.GetRowCount(lsReferenceTableName, lsReferenceFieldName, loDsSelect) < 1)
                            {
                                loMessageSubs = new List<string>();
                                loMessageSubs.Add(loDS.Tables[1].Rows[i]["PROPERTY_NAME"].ToString());
                                loMessageSubs.Add(lsReferenceMasterName);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 27, loMessageSubs));
                                allFieldsAvailable = false;
                            }
                        }
                        else
                        {
                            // A blank lookup value is accepted unless IS_MANDATORY is "1". In that
                            // case message 31 is added and the method returns Failure immediately.
                            if (loDS.Tables[1].Rows[i]["IS_MANDATORY"].ToString().Equals("1"))
                            {
                                loMessageSubs = new List<string>();
                                loMessageSubs.Add(loDS.Tables[1].Rows[i]["PROPERTY_NAME"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 31, loMessageSubs));
                                return oRetCode;
                            }
                        }
                    }
                }

                // Only an explicit Failure from the extra checks clears the flag. Any other return
                // code lets validation pass.
                if (AdditionalValidateAddMaster(iMasterID, ref oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    allFieldsAvailable = false;
                }

                // Success requires that no duplicate, missing reference or extra-check failure was
                // recorded during the loop.
                if (allFieldsAvailable)
                {
                    oRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                loMessageSubs = new List<string>();
                loMessageSubs.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, loMessageSubs));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitDiagnosis);
                oDiag = null;
                loDB = null;
                loMessageArgs = null;
                loMessageSubs = null;
                oSecurity = null;
                CT = null;
            }

            return oRetCode;
        }

        /// <summary>
        /// Follows the same order as ValidateAddMaster but checks EDIT rights and calls the update
        /// variants. It adds two differences: the record's own primary key is excluded from
        /// duplicate counts, and a blank unique field is collected as an error instead of ending
        /// validation.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdateMaster(int iMasterID, ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Failure;
            CDBManager loDB = null;
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet loDS = null;
            // loDsSelect starts as an empty DataSet and keeps its value across loop passes. It is
            // replaced only when a primary-key property with a value is reached.
            DataSet loDsSelect = new DataSet();
            DataSet loDsSelectUnique = null;
            DataSet loDsData = null;
            List<string> loMessageSubs = null;
            List<string> loMessageArgs = null;
            List<string> loMessageSQLs = null;
            int liDataType = -1;
            int liReferencePropertyId = -1;
            string lsTableName = string.Empty;
            string lsMasterName = string.Empty;
            string lsFieldName = string.Empty;
            string lsReferenceTableName = string.Empty;
            string lsReferenceMasterName = string.Empty;
            string lsReferenceFieldName = string.Empty;

            bool allFieldsAvailable = true;
            CTools CT = new CTools(ref moBaton);

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryDiagnosis);

                // The input checks match ValidateAddMaster: a malformed DataSet or a master id
                // below 1 gives message 2.
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0 || !oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2));
                    return oRetCode;
                }

                if (iMasterID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2));
                    return oRetCode;
                }

                if (ValidateDataUpdateMaster(iMasterID, ref oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return oRetCode;
                }

                //Backup security is on a different object in future implement it on Master ID
                if (iMasterID != (int)CEnumerator.Masters.MasterIDs.BACKUP)
                {
                    // The security branches mirror the add path, using the same fixed object ids
                    // for DASHBOARD_ACCESS and WRENCH_RIGHTS, but ask for EDIT access.
                    if (iMasterID == (int)CEnumerator.Masters.MasterIDs.DASHBOARD_ACCESS)
                    {
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS_SECURITY, 53, CEnumerator.Masters.Security.EDIT, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                        {
                            return oRetCode;
                        }
                    }
                    else if (iMasterID == (int)CEnumerator.Masters.MasterIDs.WRENCH_RIGHTS)
                    {
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS_SECURITY, 42, CEnumerator.Masters.Security.EDIT,  moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                        {
                            return oRetCode;
                        }

                    }
                    else
                    {
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.MASTERS_SECURITY, iMasterID, CEnumerator.Masters.Security.EDIT,  moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                        {
                            return oRetCode;
                        }
                    }
                }

                //Read the Master table properties Master Name, Master Type
                loMessageSQLs = new List<string>();
                // The argument list is built as in the add path: template 80 gets [masterId] and
                // template 79 gets [masterId, languageField].
                loMessageArgs = new List<string>();
                loMessageArgs.Add(iMasterID.ToString());
                loMessageSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 80, loMessageArgs));

                loMessageArgs.Add(CT.GetLanguageSpecificField("PROPERTY_NAME"));
                loMessageSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 79, loMessageArgs));

                loDB = new CDBManager(ref moBaton);
                loDS = new DataSet();
                loDS = loDB.GetData(loMessageSQLs, false);

                // A missing master row or an empty property list gives message 242, and the
                // read-only flag below blocks the update with BASEPAGE message 45.
                if (loDS == null || loDS.Tables.Count < 2 || loDS.Tables[0].Rows.Count < 1 || loDS.Tables[1].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 242));
                    return oRetCode;
                }

                //Check for update in inside Read Only Masters
                if (loDS.Tables[0].Rows[0]["IS_READ_ONLY"].ToString().Equals("1"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASEPAGE, 45));
                    return oRetCode;
                }

                lsTableName = loDS.Tables[0].Rows[0]["TABLE_NAME"].ToString();
                lsMasterName = loDS.Tables[0].Rows[0]["MASTER_NAME"].ToString();

                // The order of property rows matters here. The primary-key parameter is set only
                // when its row is reached, so unique properties listed before it are counted with
                // whatever loDsSelect holds at that point.
                for (int i = 0; i < loDS.Tables[1].Rows.Count; i++)
                {
                    int.TryParse(loDS.Tables[1].Rows[i]["DATA_TYPE"].ToString(), out liDataType);

                    lsFieldName = loDS.Tables[1].Rows[i]["FIELD_NAME"].ToString();

                    // A primary key with a non-blank input value sets up a NOT_EQUAL parameter on
                    // the key field. For example, when editing key 7, later uniqueness counts
                    // carry a key-not-equal-7 condition.
                    if (loDS.Tables[1].Rows[i]["IS_PRIMARY_KEY"].ToString().Equals("1") && oDsInput.Tables["INPUT_MAIN"].Columns.Contains(lsFieldName) && oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString().Trim().Length > 0)
                    {
                        loDsSelect = new DataSet();
                        CSQLManager.MakeParm(ref loDsSelect, loDS.Tables[1].Rows[i]["FIELD_NAME"].ToString(), (CEnumerator.DBManager.DataTypes)liDataType, oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString(), CEnumerator.DBManager.DBOperators.NOT_EQUAL);
                    }

                    // Unlike the add path, only IS_UNIQUE properties are checked here, and a text
                    // primary key is not checked for duplicates.
                    if (loDS.Tables[1].Rows[i]["IS_UNIQUE"].ToString().Equals("1") && oDsInput.Tables["INPUT_MAIN"].Columns.Contains(lsFieldName))
                    {
                        // On update, a blank unique field adds message 31. This clears
                        // allFieldsAvailable, and the loop continues.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString().Trim().Length > 0)
                        {
                            // Copy gives each unique property its own parameter set that starts
                            // with the primary-key condition. Adding the EQUAL parameter therefore
                            // never changes loDsSelect for the properties that follow.
                            loDsSelectUnique = loDsSelect.Copy();

                            CSQLManager.MakeParm(ref loDsSelectUnique, lsFieldName, (CEnumerator.DBManager.DataTypes)liDataType, oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            // A positive count means some row matched both the key-not-equal and
                            // field-equal conditions. Message 27 is added and the loop continues.
                            if (loDB.GetRowCount(lsTableName, lsFieldName, loDsSelectUnique) > 0)
                            {
                                loMessageSubs = new List<string>();
                                loMessageSubs.Add(loDS.Tables[1].Rows[i]["PROPERTY_NAME"].ToString());
                                loMessageSubs.Add(lsMasterName);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 27, loMessageSubs));
                                allFieldsAvailable = false;
                            }
                        }
                        else
                        {
                            loMessageSubs = new List<string>();
                            loMessageSubs.Add(loDS.Tables[1].Rows[i]["PROPERTY_NAME"].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 31, loMessageSubs));
                            allFieldsAvailable = false;
                        }
                    }

                    // As in the add path, an unparsable or missing reference id becomes 0 and
                    // skips the lookup check.
                    int.TryParse(loDS.Tables[1].Rows[i]["REFERENCE_PROPERTY_ID"].ToString(), out liReferencePropertyId);

                    // A blank or absent lookup value skips the reference check entirely. The
                    // update path has no IS_MANDATORY check here.
                    if (liReferencePropertyId > 0 && oDsInput.Tables["INPUT_MAIN"].Columns.Contains(lsFieldName) && oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString().Trim().Length > 0)
                    {                   
                        loMessageArgs = new List<string>();
                        loMessageArgs.Add(liReferencePropertyId.ToString());
                        loMessageArgs.Add(CT.GetLanguageSpecificField("PROPERTY_NAME"));

                        loDsData = new DataSet();
                        loDsData = loDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 81, loMessageArgs), false);

                        if (loDsData == null || loDsData.Tables.Count < 1 || loDsData.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 242));
                            return oRetCode;
                        }

                        lsReferenceTableName = loDsData.Tables[0].Rows[0]["TABLE_NAME"].ToString();
                        lsReferenceFieldName = loDsData.Tables[0].Rows[0]["FIELD_NAME"].ToString();
                        lsReferenceMasterName = loDsData.Tables[0].Rows[0]["MASTER_NAME"].ToString();

                        // A fresh parameter set is used because the reference table has no
                        // connection to this record's primary-key condition.
                        loDsSelectUnique = new DataSet();

                        CSQLManager.MakeParm(ref loDsSelectUnique, lsReferenceFieldName, (CEnumerator.DBManager.DataTypes)liDataType, oDsInput.Tables["INPUT_MAIN"].Rows[0][lsFieldName].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                        // When the value is not found in the referenced table, message 27 with the
                        // referenced master's name is added and the loop continues.
                        if (loDB.GetRowCount(lsReferenceTableName, lsReferenceFieldName, loDsSelectUnique) < 1)
                        {
                            loMessageSubs = new List<string>();
                            loMessageSubs.Add(loDS.Tables[1].Rows[i]["PROPERTY_NAME"].ToString());
                            loMessageSubs.Add(lsReferenceMasterName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 27, loMessageSubs));
                            allFieldsAvailable = false;
                        }
                    }
                }

                // The update-specific extra checks run only if nothing above returned early, and
                // only an explicit Failure clears the flag.
                if (AdditionalValidateUpdateMaster(iMasterID, ref oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    allFieldsAvailable = false;
                }

                // Blank unique fields, duplicates, missing references and a failed extra check all
                // keep the result at Failure.
                if (allFieldsAvailable)
                {
                    oRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                loMessageSubs = new List<string>();
                loMessageSubs.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, loMessageSubs));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitDiagnosis);
                oDiag = null;
                loDB = null;
                loMessageArgs = null;
                loMessageSubs = null;
                oSecurity = null;
                CT = null;
            }

            return oRetCode;
        }
    }
}
