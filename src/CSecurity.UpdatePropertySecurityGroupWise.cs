/*
 * Updates the object detail rows of a security group property, and supplies the input layout and
 * input check for removing a user group property, all working through the shared moBaton context.
 * UpdatePropertySecurityGroupWise first runs ValidateUpdatePropertySecurityGroupWise, which checks
 * the input shape, looks up each referenced row in the database and checks that the login is an
 * admin user. It then turns each row to add and each row to update into an SQL statement and runs
 * them all inside one database transaction. Validation problems are added to moBaton.Messages and
 * reported through an ERROR return code. The update and validation methods catch their exceptions
 * and turn them into a message. GetSchemaRemoveUserGroupPropertySecurityGroupWise gives the
 * expected remove input, and ValidateDataRemoveUserGroupPropertySecurityGroupWise checks a dataset
 * against it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Radar;

using Wrench_Utilities;
using System.Linq;


namespace PelvaNix
{
    public partial class CSecurity
    {
        #region Security


        #region Update Property SecurityGroup Wise

        /// <summary>
        /// Returns NO_ERROR only when every check passes. Each failed check adds its own message
        /// and clears blnValidateFlag instead of returning, so the caller receives all problems at
        /// once. A bad input shape throws, and the catch turns it into a DATASET_NULL message
        /// carrying the original text, so ERROR is returned.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateUpdatePropertySecurityGroupWise(DataSet oDsInput)//SMDA_5958 SMDB_4339
        {
            Wrench_Utilities.CDiagnostics objCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager objCDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode returnCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;

            DataSet dsParam = null;

            List<string> arrlstMsgDtl = null;
            bool blnValidateFlag = true;

            try
            {

                objCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                // Two tables are required, so INPUT_MAIN must come with at least one other table.
                // Only the first INPUT_MAIN row is read below.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.NULL_DATASET));
                }

                // A failure here returns ERROR before any database lookup is made.
                if (ValidateDataUpdatePropertySecurityGroupWise(oDsInput) == CEnumerator.ReturnCode.ERROR)
                {
                    return returnCode;
                }

                objCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                dsParam = new DataSet();
                // The property id from the first INPUT_MAIN row must exist in
                // SEC_GROUP_PROPERTY_HDR. A count below one adds PROPERTY_NOT_FOUND.
                CSQLManager.MakeParm(ref dsParam, "SEC_GROUP_PROPERTY_ID", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_GROUP_PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                if (objCDBManager.GetRowCount("SEC_GROUP_PROPERTY_HDR", "SEC_GROUP_PROPERTY_ID", dsParam) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)CEnumerator.Security.PROPERTY_NOT_FOUND));
                    blnValidateFlag = false;
                }

                if (oDsInput.Tables.Contains("INPUT_ADD_PROPERTY_OBJECT_DTL"))
                {
                    // Each row to add is checked on its own. ToString turns DBNull into an empty
                    // string, so a null ORDER_ID or GENO_KEY is treated like a blank one and skips
                    // its lookup.
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count; i++)
                    {
                        if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString().Length > 0)
                        {
                            // A fresh parameter set is made for each lookup because MakeParm
                            // appends to the set it is given, as the duplicate check below relies
                            // on. Reusing the set would carry the previous condition into this
                            // count.
                            dsParam = new DataSet();
                            CSQLManager.MakeParm(ref dsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            if (objCDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", dsParam) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)CEnumerator.Security.ORDER_ID_NOT_FOUND));
                                blnValidateFlag = false;
                            }
                        }
                        if(oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString().Length> 0)
                        {
                            dsParam = new DataSet();
                            CSQLManager.MakeParm(ref dsParam, "GENO_KEY", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            if (objCDBManager.GetRowCount("GENEALOGY", "GENO_KEY", dsParam) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)CEnumerator.Security.GENO_KEY_NOT_FOUND));
                                blnValidateFlag = false;
                            }
                        }

                        if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString().Length > 0)
                        {
                            int Flag = -1;
                            // A value that does not parse is rejected, as is any parsed value
                            // other than 0 or 1.
                            if (!int.TryParse(oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString(),out Flag) || (Flag !=1 && Flag !=0))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.ARGUMENT_VALUE_ERROR));
                                blnValidateFlag = false;
                            }
                        }

                        // Duplicate check: the lookup carries the property id and, only when they
                        // are given, ORDER_ID and GENO_KEY. For example, property 7 with ORDER_ID
                        // A and a blank GENO_KEY is looked up with two conditions: property 7 and
                        // order A.
                        dsParam = new DataSet();
                        CSQLManager.MakeParm(ref dsParam, "SEC_GROUP_PROPERTY_ID", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_GROUP_PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParam, "GENO_KEY", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                        }
                        // A count above zero means a matching detail row is already there,
                        // reported as NO_CHANGES_MADE.
                        if (objCDBManager.GetRowCount("SEC_GROUP_PROPERTY_OBJECT_DTL", "SEC_GROUP_PROPERTY_ID", dsParam) > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.NO_CHANGES_MADE));
                            blnValidateFlag = false;
                        }
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_UPDATE_PROPERTY_OBJECT_DTL"))
                {
                    // Each update row must name an existing SEC_OBJECT_DTL_ID. When it is missing,
                    // the same PROPERTY_NOT_FOUND message as for the header is used.
                    for (int i = 0; i < oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows.Count; i++)
                    {
                        dsParam = new DataSet();
                        CSQLManager.MakeParm(ref dsParam, "SEC_OBJECT_DTL_ID", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["SEC_OBJECT_DTL_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                        if (objCDBManager.GetRowCount("SEC_GROUP_PROPERTY_OBJECT_DTL", "SEC_OBJECT_DTL_ID", dsParam) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)CEnumerator.Security.PROPERTY_NOT_FOUND));
                            blnValidateFlag = false;
                        }

                        // ORDER_ID, GENO_KEY and the exclude flag get the same checks as for rows
                        // to add.
                        if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString().Length > 0)
                        {
                            dsParam = new DataSet();
                            CSQLManager.MakeParm(ref dsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            if (objCDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", dsParam) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)CEnumerator.Security.ORDER_ID_NOT_FOUND));
                                blnValidateFlag = false;
                            }
                        }
                        if(oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString().Length > 0)
                        {
                            dsParam = new DataSet();
                            CSQLManager.MakeParm(ref dsParam, "GENO_KEY", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            if (objCDBManager.GetRowCount("GENEALOGY", "GENO_KEY", dsParam) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, (int)CEnumerator.Security.GENO_KEY_NOT_FOUND));
                                blnValidateFlag = false;
                            }

                        }

                        if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString().Length > 0)
                        {
                            int Flag = -1;
                            if (!int.TryParse(oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString(), out Flag) || (Flag != 1 && Flag != 0))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.ARGUMENT_VALUE_ERROR));
                                blnValidateFlag = false;
                            }
                        }
                        // The update is rejected when the target row already holds the same
                        // ORDER_ID and GENO_KEY values that are given. The exclude flag, taken as
                        // "0" when blank, is also part of this comparison, so a change to the flag
                        // alone is accepted.
                        dsParam = new DataSet();
                        CSQLManager.MakeParm(ref dsParam, "SEC_OBJECT_DTL_ID", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["SEC_OBJECT_DTL_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // For example, suppose a stored row has flag 0 and the update gives the
                        // same ORDER_ID and GENO_KEY with a blank flag. The blank is sent as 0, so
                        // the row matches and the update is rejected.
                        CSQLManager.MakeParm(ref dsParam, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString().Length > 0 ? oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString() : "0", CEnumerator.DBManager.DBOperators.EQUAL);
                        if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if(oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParam, "GENO_KEY", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                        }
                        if (objCDBManager.GetRowCount("SEC_GROUP_PROPERTY_OBJECT_DTL", "SEC_OBJECT_DTL_ID", dsParam) > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.NO_CHANGES_MADE));
                            blnValidateFlag = false;
                        }

                    }
                }
                // The admin check runs last and covers both tables. A non-admin login gets
                // ADMIN_USER along with any data messages found above.
                CTools objCTools = new CTools(ref moBaton);
                if (!objCTools.IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.ADMIN_USER));
                    blnValidateFlag = false;
                }

                // The result becomes NO_ERROR only when no check above cleared the flag.
                if (blnValidateFlag)
                {
                    returnCode = CEnumerator.ReturnCode.NO_ERROR;
                }
            }
            catch (Exception ex)
            {
                // Any exception ends here, including a missing column in an input row, which the
                // DataRow indexer throws for. It becomes a DATASET_NULL message holding the
                // exception text, and ERROR is returned.
                arrlstMsgDtl = new List<string>();
                arrlstMsgDtl.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.DATASET_NULL, arrlstMsgDtl));
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early return after the data
                // check.
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                objCDiagnostics = null;
                arrlstMsgDtl = null;

            }
            return returnCode;
        }
       


        /// <summary>
        /// Checks the input, builds one SQL statement per row to add and per row to update, then
        /// runs them inside one database transaction. The finally block commits on success and
        /// rolls back otherwise. The method returns NO_ERROR only if the statements ran and the
        /// commit succeeded.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode UpdatePropertySecurityGroupWise(DataSet oDsInput)//SMDA_5958 SMDB_4339
        {
            Wrench_Utilities.CDiagnostics objCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools objCTools = null;
            Wrench_Utilities.CDBManager objCDBManager = null;
            Wrench_Shared.CEnumerator.ReturnCode returnCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;
            // transStatus holds the result of the Begin call. The finally block acts on the
            // transaction only when transStatus is NO_ERROR.
            Wrench_Shared.CEnumerator.ReturnCode transStatus = default(Wrench_Shared.CEnumerator.ReturnCode);


            DataSet dsParam = null;

            List<string> arrlstMsgDtl = null;
            List<string> sqlList = null;
            List<string> arrlstParam = null;

            int iSecObjectDtlId = -1;
            string stParam = string.Empty;
            try
            {
                objCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                // The same shape check as in the validation is repeated, so this method stops
                // before calling anything else. An exception here becomes a DATASET_NULL message.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 )
                {
                    throw new Exception(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.NULL_DATASET));
                }

                // A validation failure returns before any transaction is opened, with the
                // validation messages already in moBaton.Messages.
                if (ValidateUpdatePropertySecurityGroupWise(oDsInput) == CEnumerator.ReturnCode.ERROR)
                {
                    return returnCode;
                }

                sqlList = new List<string>();

                // Statements are first collected in sqlList and run later, so nothing is written
                // until every row has been turned into SQL.
                if (oDsInput.Tables.Contains("INPUT_ADD_PROPERTY_OBJECT_DTL") && oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows.Count; i++)
                    {
                        // Each added row gets its own id from GetNextId, which is called once per
                        // row.
                        iSecObjectDtlId = GetNextId(CEnumerator.Security.Identifiers.SEC_GROUP_ID);

                        dsParam = new DataSet();
                        CSQLManager.MakeParm(ref dsParam, "SEC_OBJECT_DTL_ID", CEnumerator.DBManager.DataTypes.STR, (iSecObjectDtlId).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref dsParam, "SEC_GROUP_PROPERTY_ID", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEC_GROUP_PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        // For new rows, ORDER_ID and GENO_KEY are always passed, even when blank,
                        // unlike the update path below.
                        CSQLManager.MakeParm(ref dsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref dsParam, "GENO_KEY", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                        // A DBNull flag is stored as 0. Any other value is passed as text; when it
                        // is not blank, validation has already limited it to 0 or 1.
                        if (oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"] != System.DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref dsParam, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_ADD_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref dsParam, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.STR, "0", CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        
                        // GetSQL builds the statement for SEC_GROUP_PROPERTY_OBJECT_DTL from the
                        // parameter set.
                        sqlList.Add(CSQLManager.GetSQL("SEC_GROUP_PROPERTY_OBJECT_DTL", dsParam));
                    }
                }

                if (oDsInput.Tables.Contains("INPUT_UPDATE_PROPERTY_OBJECT_DTL") && oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows.Count > 0)
                {

                    for (int i = 0; i < oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows.Count; i++)
                    {
                        dsParam = new DataSet();

                        // Only the columns that are given go into the set statement, so a blank
                        // ORDER_ID or GENO_KEY leaves that column unassigned. The flag is always
                        // assigned, as 0 when it is blank.
                        if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParam, "GENO_KEY", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString().Length > 0)
                        {
                            CSQLManager.MakeParm(ref dsParam, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.STR, oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["EXCLUDE_ACTIVE_WF_USER"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref dsParam, "EXCLUDE_ACTIVE_WF_USER", CEnumerator.DBManager.DataTypes.STR, "0", CEnumerator.DBManager.DBOperators.EQUAL);
                        }

                        // The set statement is built with the client time zone held in moBaton.
                        stParam = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsParam);
                        // The template SEC_OBJECT_DTL_BY_ID is filled from this list in order: the
                        // set statement first, then the id of the row to change.
                        arrlstParam = new List<string>();
                        arrlstParam.Add(stParam);
                        arrlstParam.Add(oDsInput.Tables["INPUT_UPDATE_PROPERTY_OBJECT_DTL"].Rows[i]["SEC_OBJECT_DTL_ID"].ToString());

                        sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.SEC_OBJECT_DTL_BY_ID, arrlstParam));

                    }
                }

                // The transaction opens only after all statements are built, so a failure while
                // building them never leaves a transaction open.
                objCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                objCTools = new Wrench_Utilities.CTools(ref moBaton);

                transStatus = objCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                // If Begin fails, transStatus is ERROR, so the finally block neither commits nor
                // rolls back.
                if (transStatus == CEnumerator.ReturnCode.ERROR)
                {
                    return CEnumerator.ReturnCode.ERROR;
                }

                // With no rows to add or update, the list is empty and nothing is executed. The
                // empty transaction is still committed and NO_ERROR is returned.
                if (sqlList.Count > 0)
                {
                    objCDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                    // A failed execution returns ERROR, and the finally block then rolls the
                    // transaction back.
                    if (objCDBManager.ExecuteSQL(sqlList) != CEnumerator.ReturnCode.NO_ERROR)
                    {
                        return returnCode;
                    }
                }



                returnCode = CEnumerator.ReturnCode.NO_ERROR;

            }
            catch (Exception ex)
            {
                arrlstMsgDtl = new List<string>();
                arrlstMsgDtl.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.DATASET_NULL, arrlstMsgDtl));
            }
            finally
            {
                // Commit or rollback is chosen by returnCode. Any path that did not reach the line
                // setting NO_ERROR rolls back, including an exception thrown after Begin.
                if (returnCode == CEnumerator.ReturnCode.NO_ERROR)
                {
                    if (transStatus == CEnumerator.ReturnCode.NO_ERROR)
                    {
                        transStatus = default(Wrench_Shared.CEnumerator.ReturnCode);
                        // A failed commit is logged and turns the result into ERROR. The caller
                        // sees that change because this path returns returnCode after the finally
                        // block.
                        if (objCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.NO_ERROR)
                        {
                            objCTools.TransactionErrorLogger("Method Name : UpdateSecGroupProperty" + "\t" + " Transaction Commit Failed");
                            returnCode = CEnumerator.ReturnCode.ERROR;
                        }
                    }
                }
                else
                {
                    if (transStatus == CEnumerator.ReturnCode.NO_ERROR)
                    {
                        transStatus = default(Wrench_Shared.CEnumerator.ReturnCode);
                        // A failed rollback is logged. The result is ERROR on this path either
                        // way.
                        if (objCDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.NO_ERROR)
                        {
                            objCTools.TransactionErrorLogger("Method Name :UpdateSecGroupProperty" + "\t" + " Transaction Rollback Failed");
                            returnCode = CEnumerator.ReturnCode.ERROR;
                        }
                    }
                }

                // The exit diagnosis runs after the transaction is settled, on every path.
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                objCDiagnostics = null;
                objCTools = null;
                arrlstMsgDtl = null;
            }
            return returnCode;
        }

        #endregion

        #region Remove User Group Property Security Group Wise

        /// <summary>
        /// Builds the input layout for removing a user group property: a single INPUT_MAIN table
        /// with PROCESS_ID and GROUP_CODE. There is no catch block, so an exception from CTools
        /// reaches the caller after the exit diagnosis has run.
        /// </summary>
        private DataSet GetSchemaRemoveUserGroupPropertySecurityGroupWise()
        {
            CDiagnostics objCDiagnostics = new CDiagnostics(ref moBaton);

            DataSet dsSchema = null;
            DataTable dtInput = null;

            try
            {
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);
                CTools objCTools = new CTools(ref moBaton);

                dsSchema = new DataSet();

                #region INPUT_MAIN

                dtInput = new DataTable();
                dtInput.TableName = "INPUT_MAIN";
                objCTools.AddInputDataColumn(ref dtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STR);
                objCTools.AddInputDataColumn(ref dtInput, "GROUP_CODE", CEnumerator.DBManager.DataTypes.STR);
               

                dsSchema.Tables.Add(dtInput);
                // PROCESS_ID alone is the primary key. A table built from this schema therefore
                // refuses a second row with the same PROCESS_ID, even when GROUP_CODE differs, and
                // refuses a null PROCESS_ID.
                dsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { dsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
               
                #endregion

            }
            finally
            {
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                objCDiagnostics = null;
                dtInput = null;
            }
            return dsSchema;
        }

        /// <summary>
        /// Checks a remove request against the expected layout. A null dataset adds NULL_DATASET
        /// and returns ERROR at once. Otherwise, messages gather in moMessage and are copied to
        /// moBaton.Messages in the finally block.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataRemoveUserGroupPropertySecurityGroupWise(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics objCDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode returnCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;
            List<Wrench_Shared.CMessage> moMessage = null;
            List<string> arrlstMessageDtl = null;

            string sTable = string.Empty;
            string sKeys = string.Empty;
            string sMsgDtl = string.Empty;

            try
            {
                objCDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.NULL_DATASET));
                    return returnCode;
                }
                
                moMessage = new List<Wrench_Shared.CMessage>();
                //dataset count check.
                if (oDsInput.Tables.Count != 1)
                {
                    // A dataset with other than exactly one table gets a count-mismatch message.
                    // That message does not decide the result on its own; only the answer from
                    // ValidateInputDataTable sets NO_ERROR.
                    moMessage.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY,
                    (int)CEnumerator.Security.INPUT_DATASET_COUNT_MISMATCH));
                }

                CTools objCTools = new CTools(ref moBaton);

                // The table name, key columns and message detail columns are passed as
                // comma-separated names. Both lists name PROCESS_ID and GROUP_CODE.
                sTable = "INPUT_MAIN";
                sKeys = "PROCESS_ID,GROUP_CODE";
                sMsgDtl = "PROCESS_ID,GROUP_CODE";

                // ValidateInputDataTable adds its findings to moMessage through the ref argument.
                // A true result is the only way to reach NO_ERROR.
                if (objCTools.ValidateInputDataTable(CEnumerator.Modules.COMMON, ref moMessage, ref oDsInput, sTable, sKeys, sMsgDtl))
                {
                    returnCode = CEnumerator.ReturnCode.NO_ERROR;
                }
            }
            catch (Exception ex)
            {
                // An exception adds a DATASET_NULL message holding its text. This message comes
                // before the messages queued in moMessage, which the finally block appends.
                arrlstMessageDtl = new List<string>();
                arrlstMessageDtl.Add(ex.Message.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (int)CEnumerator.Common.DATASET_NULL, arrlstMessageDtl));
            }
            finally
            {
                // Queued messages are copied even when the result is NO_ERROR, so findings that
                // did not decide the result still reach the caller. The count mismatch is one such
                // finding.
                if (moMessage != null && moMessage.Count > 0)
                {
                    moBaton.Messages.AddRange(moMessage);
                }
                objCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                objCDiagnostics = null;
                moMessage = null;
                arrlstMessageDtl = null;
            }
            return returnCode;
        }

        #endregion


        #endregion

    }
}
