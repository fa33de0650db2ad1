/*
 * Updates and deletes genealogy rows. The rows are identified by GENO_KEY, and the work goes
 * through the shared moBaton, which collects messages and supplies the database, diagnostics and
 * utility helpers. UpdateGenealogy runs in this order: validate, load the stored row, collect only
 * the changed columns, and run an update plus a recalc mark inside a transaction. If the code or
 * description changed, it then pushes property value changes and logs the edit. Its finally block
 * commits or rolls back depending on the final return code. RemoveGenealogy validates and reads
 * the level's object type. It then resolves that object's config table names, builds one batch of
 * delete statements for every returned genealogy row, runs the batch and logs the deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_FileManager;
namespace PelvaNix
{
    public partial class CGenealogy
    {
        /// <summary>
        /// This method will update the Genealogy
        /// </summary>
        /// <param name="oGeno">Genealogy with required values</param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode UpdateGenealogy(Wrench_DataContract.Genealogy.Genealogy oGeno)
        {
            // Starts as a failure code, so early returns and caught exceptions report failure.
            // Only the end of the try block sets a success code, and that is what lets the finally
            // block commit.
            CEnumerator.ReturnCode oReturnValue = CEnumerator.ReturnCode.DBConnectivityError;
            // Becomes GSuccessful only after BEGIN succeeds. The finally block commits or rolls
            // back only when it equals GSuccessful, so paths that never opened a transaction skip
            // both.
            CEnumerator.ReturnCode startTran = CEnumerator.ReturnCode.DBConnectivityError;
            CEnumerator.ReturnCode oTransactionStatus = CEnumerator.ReturnCode.GSuccessful;
            Wrench_DataContract.Utilities.ProcessResponse olaReturnData = new Wrench_DataContract.Utilities.ProcessResponse();
            CDBManager oDB = new CDBManager(ref moBaton);
            CDiagnostics oDG = new CDiagnostics(ref moBaton);
            CTools oTL = new CTools(ref moBaton);
            CSecurity olaSec = new CSecurity(ref moBaton);
            CCustomProperties olaCustomProperty = new CCustomProperties(ref moBaton);
            CUtility olaUtility = new CUtility(ref moBaton);
            List<string> laErrors = new List<string>();
            List<string> laSQLText = new List<string>();
            List<string> laSQLParms = new List<string>();
            DataSet loooDS = new DataSet();
            DataSet loPattern = new DataSet();
            DataSet loDS = new DataSet();
            DataSet loRoleDS = new DataSet();
            DataSet oProductsDS = new DataSet();
            DataSet loGenetic = null;
            DataSet oNewGenealogySchemaDS = null;
            DataRow oNORowSchema;
            int GenoKey = -1;
            string lcParms = string.Empty;
            string lcUpdateQuery = string.Empty;
            string lcQry = string.Empty;
            string lcUpdateOperationInfo = string.Empty;
            // Changes only to GSuccessfulWithWarning, when a property value update fails. In that
            // case the overall result becomes a warning instead of plain success.
            CEnumerator.ReturnCode PropertyChangeStatus = CEnumerator.ReturnCode.DBConnectivityError;

            try
            {

                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);


                // On validation failure this returns oReturnValue, which is still
                // DBConnectivityError, not GFailedToValidate.
                if (ValidateUpdateGenealogy(oGeno) == CEnumerator.ReturnCode.GFailedToValidate)
                {
                    return oReturnValue;
                }
                GenoKey = (int)oGeno.GENO_KEY;
                laSQLParms = new List<string>();
                laSQLParms.Add(GenoKey.ToString());
                lcQry = CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CEnumerator.Genealogy.GET_GENEALOGY_BY_GENO_KEY, laSQLParms);

                // The stored row is the baseline that each supplied field is compared against
                // below.
                loGenetic = oDB.GetData(lcQry, false);
                if (loGenetic == null || loGenetic.Tables.Count == 0 || loGenetic.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, CEnumerator.Genealogy.INVALID_GENEALOGY_GENO_KEY, null, true));
                    return CEnumerator.ReturnCode.GFailedToValidate;
                }

                loooDS = new DataSet();
                // A field is added to loooDS only when it is supplied, is non-empty and differs
                // from the stored text. A parent key change is not added to lcUpdateOperationInfo,
                // so a parent-only edit is written but neither logged nor passed to the property
                // step.
                if (oGeno.PARENT_GENO_KEY != null && oGeno.PARENT_GENO_KEY.ToString().Length > 0 && oGeno.PARENT_GENO_KEY.ToString() != loGenetic.Tables[0].Rows[0]["PARENT_GENO_KEY"].ToString())
                {
                    CSQLManager.MakeParm(ref loooDS, "PARENT_GENO_KEY", CEnumerator.DBManager.DataTypes.NUMBER, oGeno.PARENT_GENO_KEY.ToString().ToUpper(), CEnumerator.DBManager.DBOperators.EQ);
                }
                // The comparison happens before uppercasing. For example, stored "ABC" and input
                // "abc" differ, so "ABC" is written and the log reads "Level Code changed from ABC
                // to ABC".
                if (oGeno.LEVEL_CODE != null && oGeno.LEVEL_CODE.Length > 0 && oGeno.LEVEL_CODE != loGenetic.Tables[0].Rows[0]["LEVEL_CODE"].ToString())
                {
                    CSQLManager.MakeParm(ref loooDS, "LEVEL_CODE", CEnumerator.DBManager.DataTypes.STRING, oGeno.LEVEL_CODE.ToString().ToUpper(), CEnumerator.DBManager.DBOperators.EQ);
                    lcUpdateOperationInfo = "Level Code changed from " + loGenetic.Tables[0].Rows[0]["LEVEL_CODE"].ToString() + " to " + oGeno.LEVEL_CODE.ToString().ToUpper();
                }
                if (oGeno.LEVEL_DESCRIPTION != null && oGeno.LEVEL_DESCRIPTION.Length > 0 && oGeno.LEVEL_DESCRIPTION != loGenetic.Tables[0].Rows[0]["LEVEL_DESCRIPTION"].ToString())
                {
                    CSQLManager.MakeParm(ref loooDS, "LEVEL_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oGeno.LEVEL_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                    // Adds a semicolon separator only when a code change was already recorded. For
                    // example: "Level Code changed from A to B;Level Description changed from X
                    // changed to Y".
                    lcUpdateOperationInfo = lcUpdateOperationInfo.Length > 0 ? lcUpdateOperationInfo + ";" : "";
                    lcUpdateOperationInfo = lcUpdateOperationInfo + "Level Description changed from " + loGenetic.Tables[0].Rows[0]["LEVEL_DESCRIPTION"].ToString() + " changed to " + oGeno.LEVEL_DESCRIPTION.ToString();
                }

                DataSet loos = new DataSet();
                // loooDS gets rows only through MakeParm. An edit that changes nothing therefore
                // leaves laSQLText empty and skips the transaction entirely.
                if (loooDS != null && loooDS.Tables.Count > 0 && loooDS.Tables[0].Rows.Count > 0)
                {
                    lcUpdateQuery = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loooDS);
                    laSQLText = new List<string>();
                    laSQLParms = new List<string>();
                    laSQLParms.Add(lcUpdateQuery);
                    laSQLParms.Add(GenoKey.ToString());
                    // The update is queued before the recalc mark. Both run in one ExecuteSQL call
                    // inside the same transaction.
                    laSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERDATA, CEnumerator.Sourcing.UPDATE_GENO, laSQLParms));
                    laSQLParms = new List<string>();
                    laSQLParms.Add(GenoKey.ToString());
                    laSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERDATA, CEnumerator.Sourcing.MARK_GENO_FOR_DATA_RECALC, laSQLParms));
                }

                // With nothing to write, no transaction is opened and startTran stays
                // DBConnectivityError. The method still goes on to return GSuccessful.
                if (laSQLText != null && laSQLText.Count > 0)
                {
                    startTran = oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);
                    // Only GFailedToInitializeTrans causes a return. Any other non-success result
                    // from BEGIN continues, but because startTran is not GSuccessful, nothing is
                    // later committed or rolled back.
                    if (startTran == CEnumerator.ReturnCode.GFailedToInitializeTrans)
                    {
                        return CEnumerator.ReturnCode.GFailedToInitializeTrans;
                    }

                    // On failure the method returns GFailedToValidate. The finally block then sees
                    // a non-success code and rolls back the open transaction.
                    if (oDB.ExecuteSQL(laSQLText) != CEnumerator.ReturnCode.GSuccessful)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERDATA, CEnumerator.GenealogyEdit.GENOLIFECYCLEUPDATE, null, true));
                        return CEnumerator.ReturnCode.GFailedToValidate;
                    }
                }
                // Runs only when the level code or description changed. It happens after the SQL
                // has executed but before the commit in the finally block.
                if (lcUpdateOperationInfo.Length > 0)
                {
                    laSQLParms = new List<string>();
                    laSQLParms.Add("GENEALOGY_STRING");
                    loPattern = new DataSet();
                    // Looks up pattern rows for the literal "GENEALOGY_STRING". Each returned
                    // PROPERTY_ID is then fed through ManagePropertyValueChanges with the
                    // genealogy key as its value.
                    loPattern = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGYEDIT, CEnumerator.GenealogyEdit.CHECK_IF_PATTERN_EXISTS, laSQLParms), false);
                    if (loPattern != null && loPattern.Tables.Count > 0 && loPattern.Tables[0].Rows.Count > 0)
                    {
                        olaUtility = new CUtility(ref moBaton);
                        oNewGenealogySchemaDS = new DataSet();
                        oNewGenealogySchemaDS = olaUtility.GetSchemaManagePropertyValueChanges();
                        // INPUT_MAIN is never cleared, so each call receives every row added so
                        // far. For example, with two pattern rows, the first call sees PROCESS_ID
                        // 1 and the second sees PROCESS_ID 1 and 2.
                        for (int i = 0; i < loPattern.Tables[0].Rows.Count; i++)
                        {
                            oNORowSchema = oNewGenealogySchemaDS.Tables["INPUT_MAIN"].NewRow();
                            oNORowSchema["PROCESS_ID"] = i + 1;
                            oNORowSchema["PROPERTY_ID"] = Convert.ToInt32(loPattern.Tables[0].Rows[i]["PROPERTY_ID"]);
                            oNORowSchema["PROPERTY_VALUE"] = GenoKey.ToString();
                            oNewGenealogySchemaDS.Tables["INPUT_MAIN"].Rows.Add(oNORowSchema);
                            // Marks the accumulated rows as unchanged before each call.
                            oNewGenealogySchemaDS.AcceptChanges();
                            // A failure neither stops the loop nor rolls back the update. It only
                            // downgrades the final result to a warning.
                            if (olaUtility.ManagePropertyValueChanges(oNewGenealogySchemaDS) != CEnumerator.ReturnCode.GSuccessful)
                            {
                                PropertyChangeStatus = CEnumerator.ReturnCode.GSuccessfulWithWarning;
                            }
                        }
                    }
                    CMaster oCommon = new CMaster(ref moBaton);
                    // Logged while the transaction is still open, using the combined change text
                    // built above.
                    oCommon.LogOperation(CEnumerator.Masters.Operations.Edit, (int)CEnumerator.MasterOperationValues.GENEALOGY, (GenoKey), lcUpdateOperationInfo);
                }

                // Only the warning or plain success is set here. Every earlier exit keeps a
                // failure code, and the finally block rolls back on those.
                if (PropertyChangeStatus == CEnumerator.ReturnCode.GSuccessfulWithWarning)
                {
                    oReturnValue = CEnumerator.ReturnCode.GSuccessfulWithWarning;
                }
                else
                {
                    oReturnValue = CEnumerator.ReturnCode.GSuccessful;
                }


            }

            catch (Exception ex)
            {
                laErrors = new List<string>();
                laErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERDATA, CEnumerator.GenealogyEdit.GN_UPDATE, laErrors, true));
            }
            finally
            {
                // Diagnostics are stopped before the commit or rollback runs.
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STOP);

                // A begun transaction is committed only when the result is GSuccessful or
                // GSuccessfulWithWarning. Any other result, including the starting
                // DBConnectivityError, rolls it back. Failed commits and rollbacks are logged, not rethrown.
                if (oReturnValue == CEnumerator.ReturnCode.GSuccessful || oReturnValue == CEnumerator.ReturnCode.GSuccessfulWithWarning)
                {
                    if (startTran == CEnumerator.ReturnCode.GSuccessful)
                    {
                        // Resets the flag so that the transaction is ended at most once.
                        startTran = CEnumerator.ReturnCode.DBConnectivityError;
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.GSuccessful)
                        {
                            oTL.TransactionErrorLogger("Method Name : UpdateGenealogy" + "\t" + " Transaction Commit Failed", null);
                        }
                    }
                }
                else
                {
                    if (startTran == CEnumerator.ReturnCode.GSuccessful)
                    {
                        startTran = CEnumerator.ReturnCode.DBConnectivityError;
                        if (oDB.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.GSuccessful)
                        {
                            oTL.TransactionErrorLogger("Method Name : UpdateGenealogy" + "\t" + " Transaction Rollback Failed", null);
                        }
                    }
                }
                // Releases local references. The shared moBaton is not touched.
                oTL = null;
                laErrors = null;
                oDG = null;
                laSQLParms = null;
                oDB = null;
                loooDS = null;
                laSQLText = null;
            }
            return oReturnValue;
        }

        /// <summary>
        /// This method will remove the Genealogy
        /// </summary>
        /// <param name="oGeno">Genealogy with required values</param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode RemoveGenealogy(Wrench_DataContract.Genealogy.Genealogy oGeno)
        {
            // Stays DBConnectivityError on every failure path. Only a successful batch sets
            // GSuccessful.
            CEnumerator.ReturnCode oReturnValue = CEnumerator.ReturnCode.DBConnectivityError;
            Wrench_DataContract.Utilities.ProcessResponse olaReturnData = new Wrench_DataContract.Utilities.ProcessResponse();
            CDBManager oDB = new CDBManager(ref moBaton);
            CDiagnostics oDG = new CDiagnostics(ref moBaton);
            CTools oTL = new CTools(ref moBaton);
            CSecurity olaSec = new CSecurity(ref moBaton);
            CCustomProperties olaCustomProperty = new CCustomProperties(ref moBaton);
            CUtility olaUtility = new CUtility(ref moBaton);
            List<string> laErrors = new List<string>();
            List<string> laSQLText = new List<string>();
            List<string> laSQLParms = new List<string>();
            DataSet loDS = new DataSet();
            DataSet loGenetic = new DataSet();
            DataSet loSourceDS = new DataSet();
            int GenoKey = -1;
            string lcdes = string.Empty;
            CEnumerator.Objects levelObj = CEnumerator.Objects.UNKNOWN;
            string lcQry = string.Empty;
            string lcUpdateQuery = string.Empty;
            string primaryKey = string.Empty;
            try
            {

                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // On validation failure this returns DBConnectivityError.
                if (ValidateRemoveGenealogy(oGeno) == CEnumerator.ReturnCode.GFailedToValidate)
                {
                    return oReturnValue;
                }
                // .Value throws if GENO_KEY has no value. The exception is reported by the catch
                // block.
                GenoKey = oGeno.GENO_KEY.Value;
                laSQLParms = new List<string>();
                laSQLParms.Add(GenoKey.ToString());
                // This query can return several rows, each with its own GENO_KEY. The loop below
                // deletes data for every one of them.
                loGenetic = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CEnumerator.Genealogy.GET_LEVELNAME_BY_GENO_KEY, laSQLParms), false);
                if (loGenetic == null || loGenetic.Tables.Count == 0 || loGenetic.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENEALOGY, CEnumerator.Genealogy.INVALID_LEVELDESCRIPTION_GENO_KEY, null, true));
                    return CEnumerator.ReturnCode.GFailedToValidate;
                }
                // Unboxing the column directly to the enum requires the stored value to be of the
                // enum's underlying type. Otherwise an InvalidCastException reaches the catch
                // block.
                levelObj = (CEnumerator.Objects)loGenetic.Tables[0].Rows[0]["OBJECT"];



                laSQLParms = new List<string>();
                // The column ID constant and the object value select the CONFIG_TABLE_NAME rows
                // whose data is deleted for this object.
                laSQLParms.Add(((int)CEnumerator.TablesColumnIDs.ConfigTableName).ToString());
                laSQLParms.Add(loGenetic.Tables[0].Rows[0]["OBJECT"].ToString());
                loDS = new DataSet();
                loDS = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERDATA, CEnumerator.MasterData.GET_TABLENAME_FROM_COLUMNID, laSQLParms), false);
                // A table with zero rows passes this check. In that case no config table deletes
                // are queued, but the other deletes still are.
                if (loDS == null || loDS.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERDATA, CEnumerator.MasterData.FAILEDTO_GET_CONFIGTABLENAME, null, true));
                    return CEnumerator.ReturnCode.GFailedToValidate;
                }
                laSQLText = new List<string>();
                // Queues, for each row, one delete per config table, a contract mapping delete for
                // PROCESS levels, three deletes sharing the key and object, and a material
                // genealogy delete. For example, 2 rows, 3 config tables and PROCESS give 2 ×
                // (3+1+3+1) = 16 statements.
                for (int i = 0; i < loGenetic.Tables[0].Rows.Count; i++)
                {
                    for (int j = 0; j < loDS.Tables[0].Rows.Count; j++)
                    {
                        laSQLParms = new List<string>();
                        // Gets the genealogy primary key column name. Each config delete then
                        // filters on that column equal to the row's GENO_KEY.
                        primaryKey = olaUtility.GetObjectPrimaryKeyField(CEnumerator.Objects.GENEALOGY);
                        laSQLParms.Add(loDS.Tables[0].Rows[j]["CONFIG_TABLE_NAME"].ToString());
                        laSQLParms.Add(primaryKey + " = " + loGenetic.Tables[0].Rows[i]["GENO_KEY"].ToString());
                        laSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERDATA, CEnumerator.MasterData.DELETE_FROM_CONFIG_TABLES, laSQLParms));
                    }

                    if (levelObj == CEnumerator.Objects.PROCESS)
                    {
                        laSQLParms = new List<string>();
                        laSQLParms.Add(loGenetic.Tables[0].Rows[i]["GENO_KEY"].ToString());
                        laSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CEnumerator.Genealogy.DELETE_CONTRACT_GENO_MAPPING, laSQLParms));
                    }

                    laSQLParms = new List<string>();
                    laSQLParms.Add(loGenetic.Tables[0].Rows[i]["GENO_KEY"].ToString());
                    // Every row uses the OBJECT value from the first row, the same one levelObj
                    // was read from.
                    laSQLParms.Add(loGenetic.Tables[0].Rows[0]["OBJECT"].ToString());
                    laSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CEnumerator.Genealogy.DELETE_BOOKGROUPING, laSQLParms));
                    laSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CEnumerator.Genealogy.DELETE_DEALENTRY_REFAIL, laSQLParms));
                    laSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CEnumerator.Genealogy.DELETE_WRENCHBACKGROUNDSETTINGDATA, laSQLParms));

                    laSQLParms = new List<string>();
                    laSQLParms.Add(loGenetic.Tables[0].Rows[i]["GENO_KEY"].ToString());
                    laSQLText.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENEALOGY, CEnumerator.Genealogy.DELETE_MATERIAL_GENEALOGY, laSQLParms));
                }

                // The whole list is sent in a single ExecuteSQL call. On failure,
                // DBConnectivityError is returned without a message being added here.
                if (oDB.ExecuteSQL(laSQLText) != CEnumerator.ReturnCode.GSuccessful)
                {
                    return oReturnValue;
                }
                else
                {
                    CMaster oCommon = new CMaster(ref moBaton);
                    // The log text uses the caller's LEVEL_CODE and LEVEL_DESCRIPTION, not the
                    // stored values.
                    oCommon.LogOperation(CEnumerator.Masters.Operations.Delete, (int)CEnumerator.MasterOperationValues.GENEALOGY, (GenoKey), "Level Code: " + oGeno.LEVEL_CODE + " and Description:" + oGeno.LEVEL_DESCRIPTION + " Deleted.");
                    oReturnValue = CEnumerator.ReturnCode.GSuccessful;
                }
                return oReturnValue;
            }

            catch (Exception ex)
            {
                laErrors = new List<string>();
                laErrors.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERDATA, CEnumerator.GenealogyEdit.GN_UPDATE, laErrors, true));
                // Returns DBConnectivityError after recording the exception text. The finally
                // block still runs afterwards.
                return oReturnValue;
            }
            finally
            {
                // Runs on every exit, including the early validation returns.
                oDG.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STOP);
                laErrors = null;
                oDG = null;
                laSQLParms = null;
                oDB = null;
                olaUtility = null;
                laSQLText = null; ;
            }
        }
    }
}
