/*
 * Removes, updates and numbers rows of master tables whose layout comes from metadata queries.
 * RemoveMaster first calls ValidateRemoveMaster, which checks the input shape, the data check,
 * permissions, the read-only flag and the recorded usages of the key. UpdateMaster and
 * RemoveMaster then read the master row and its field list, turn the input's key column into a
 * WHERE clause through GetNumericKeyLiteral or GetStringKeyLiteral, capture the old row, run the
 * statement, pass old and new data to ManageLog and log the collected audit text. GetNextId
 * increments a per-master counter and prefixes the server id. It throws on failure; the other
 * public methods add messages to moBaton.Messages and return a code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns SUCCESS only when every check passes. Each refusal or caught exception leaves
        /// the starting NUCLEUS_EXCEPTION, the only other value this method returns.
        /// </summary>
        public CEnumerator.ReturnCode ValidateRemoveMaster(int iMasterID, ref DataSet oDsInput)
        {
            const string sFUNCTION_NAME = "ValidateRemoveMaster";
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.NUCLEUS_EXCEPTION;
            CDBManager oDBManager = null;
            CSecurity oSecurity = new CSecurity(ref moBaton);

            DataSet oDsData = null;
            DataSet oDsInnerParm = null;
            DataRow[] oRows = null;
            List<string> oLstRepl = null;
            List<string> oLstParm = null;
            List<string> oLstSQLInputs = null;

            // iDataTypeForPK stays -1 and sPkValue stays empty when no key field or no key value
            // is found, and the usage scan below is then skipped.
            int iDataTypeForPK = -1;
            string sPKFieldNameAsDB = string.Empty;
            string sPkValue = string.Empty;
            string producuto = string.Empty;
            // The flag starts true and is only ever cleared, so one blocking usage or a failed
            // additional check is enough to refuse.
            bool bReturnStatusForUsageCheck = true;
            int iOrigin = -1;
            DataSet oDsOrigin = null;
            CTools oTools = new CTools(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_ENTRY);

                oDBManager = new CDBManager(ref moBaton);

                // Needs an INPUT_MAIN table with at least one row and a PROCESS_ID column, and a
                // master id of 1 or more; only row 0 of INPUT_MAIN is read below.
                if (oDsInput == null || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0 || oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID") == false || iMasterID < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
                    return eReturn;
                }

                // The data check answers Failure on each refusal and Success otherwise (CMaster.ValidateAddMaster).
                if (ValidateDataRemoveMaster(iMasterID, ref oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eReturn;
                }

                // Product groups are permission-checked by their origin rather than by master id:
                // template 104 is queried with the input's ORIGIN_ID, and the ORIGIN value picks
                // the security object. When that query returns no row, or ORIGIN matches none of
                // the four handled values, no permission check runs in this branch and validation
                // goes on.
                if (iMasterID == (int)CEnumerator.Masters.MasterItems.TASK_PRODUCT_GROUPS)
                {
                    oLstParm = new List<string>();
                    // An INPUT_MAIN without an ORIGIN_ID column throws here and ends in the catch
                    // with message 1.
                    oLstParm.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORIGIN_ID"].ToString());
                    oDsOrigin = new DataSet();
                    oDsOrigin = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 104, oLstParm));
                    if (oDsOrigin != null && oDsOrigin.Tables.Count > 0 && oDsOrigin.Tables[0].Rows.Count > 0)
                    {
                        // TryParse leaves iOrigin at 0 when ORIGIN is not an integer.
                        int.TryParse(oDsOrigin.Tables[0].Rows[0]["ORIGIN"].ToString(), out iOrigin);

                        if (iOrigin == (int)CEnumerator.Masters.ProductGroupOrigin.CUSTOMER)
                        {
                            // A denied permission returns the refusal without adding a message in
                            // this method.
                            if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.MASTER, (int)CEnumerator.Masters.Security.CUSTOMER_PRODUCT_GROUP, CEnumerator.Masters.Security.REMOVE_TASK_ENABLED, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                            {
                                return eReturn;
                            }

                            // A customer group cannot be removed while any ORDER_MASTER row has
                            // the origin's ORIGIN_CODE in CUSTOMER. A count above zero refuses
                            // with message 102.
                            oDsInnerParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsInnerParm, "CUSTOMER", CEnumerator.DBManager.DataTypes.STRING, oDsOrigin.Tables[0].Rows[0]["ORIGIN_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL_TO);

                            if (oDBManager.GetRowCount("ORDER_MASTER", "CUSTOMER", oDsInnerParm) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 102, null), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
                                return eReturn;
                            }
                        }
                        else if (iOrigin == (int)CEnumerator.Masters.ProductGroupOrigin.SUPPLIER)
                        {
                            if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.MASTER, (int)CEnumerator.Masters.Security.SUPPLIER_PRODUCT_GROUP, CEnumerator.Masters.Security.REMOVE_TASK_ENABLED, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                            {
                                return eReturn;
                            }
                        }
                        else if (iOrigin == (int)CEnumerator.Masters.ProductGroupOrigin.SALES)
                        {
                            if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.MASTER, (int)CEnumerator.Masters.Security.SALES_PRODUCT_GROUP, CEnumerator.Masters.Security.REMOVE_TASK_ENABLED, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                            {
                                return eReturn;
                            }
                        }
                        else if (iOrigin == (int)CEnumerator.Masters.ProductGroupOrigin.FINANCIAL)
                        {
                            if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.MASTER, (int)CEnumerator.Masters.Security.FINANCE_PRODUCT_GROUP, CEnumerator.Masters.Security.REMOVE_TASK_ENABLED, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                            {
                                return eReturn;
                            }
                        }
                    }
                }
                else if (iMasterID == (int)CEnumerator.Masters.MasterItems.PRODUCTS)
                {
                    if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.MASTER, (int)CEnumerator.Masters.Security.PRODUCT, CEnumerator.Masters.Security.REMOVE_TASK_ENABLED, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                    {
                        return eReturn;
                    }
                }
                else if (iMasterID == (int)CEnumerator.Masters.MasterItems.STYLES)
                {
                    if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.MASTER, (int)CEnumerator.Masters.Security.STYLE, CEnumerator.Masters.Security.REMOVE_TASK_ENABLED, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                    {
                        return eReturn;
                    }
                }
                else if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.MASTER, iMasterID, CEnumerator.Masters.Security.REMOVE_TASK_ENABLED, moBaton.msLoginName) != CEnumerator.SecurityAccess.GRANTED)
                {
                    // For masters without a dedicated branch, iMasterID itself is passed as the
                    // security object id. A denial returns here.
                    return eReturn;
                }

                // Three metadata queries run as one call, and the code reads the results in list
                // order. Tables[0] comes from template 79 (the field list, with the
                // language-specific PROPERTY_NAME). Tables[1] comes from template 82 (the usage
                // list). Tables[2] comes from template 80 (the master row). Templates 82 and 80
                // share the list holding only the master id.
                oLstSQLInputs = new List<string>();
                oLstParm = new List<string>();
                oLstParm.Add(iMasterID.ToString());
                oLstParm.Add(oTools.GetLanguageSpecificField("PROPERTY_NAME"));
                oLstSQLInputs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 79, oLstParm));
                oLstParm = new List<string>();
                oLstParm.Add(iMasterID.ToString());
                oLstSQLInputs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 82, oLstParm));
                oLstSQLInputs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 80, oLstParm));



                oDsData = new DataSet();
                oDsData = oDBManager.GetData(oLstSQLInputs);

                // Fewer than three tables or an empty field list refuses with message 242.
                if (oDsData == null || oDsData.Tables.Count < 3 || oDsData.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 242, null), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
                    return eReturn;
                }

                // A master whose IS_READ_ONLY is 1 is refused with message 45 of the BASE module.
                if (oDsData.Tables[2].Rows[0]["IS_READ_ONLY"].ToString().Equals("1"))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE, 45, null), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
                    return eReturn;
                }

                // Only the first field with IS_PRIMARY_KEY = 1 is used, so a key of several
                // columns is checked by its first column alone. The value is taken only when
                // INPUT_MAIN has that column and its trimmed text is non-empty; the value kept is
                // the untrimmed text.
                oRows = oDsData.Tables[0].Select("IS_PRIMARY_KEY = 1");
                if (oRows != null && oRows.Length > 0)
                {
                    sPKFieldNameAsDB = oRows[0]["FIELD_NAME"].ToString();
                    int.TryParse(oRows[0]["DATA_TYPE"].ToString(), out iDataTypeForPK);

                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains(sPKFieldNameAsDB) && oDsInput.Tables["INPUT_MAIN"].Rows[0][sPKFieldNameAsDB].ToString().Trim().Length > 0)
                    {
                        sPkValue = oDsInput.Tables["INPUT_MAIN"].Rows[0][sPKFieldNameAsDB].ToString();
                    }
                }


                // Every usage row is tested instead of stopping at the first hit, so the caller
                // gets a message for each blocking table. Each count compares USAGE_FIELD_NAME in
                // USAGE_TABLE_NAME with the key value, typed with the key's DATA_TYPE. Example:
                // key 42 found in two rows of one usage table gives a count of 2 and a refusal.
                if (sPkValue.Length > 0 && oDsData.Tables[1].Rows.Count > 0)
                {
                    for (int iLoop = 0; iLoop < oDsData.Tables[1].Rows.Count; iLoop++)
                    {
                        oDsInnerParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsInnerParm, oDsData.Tables[1].Rows[iLoop]["USAGE_FIELD_NAME"].ToString(),
                                            (CEnumerator.DBManager.DataTypes)iDataTypeForPK, sPkValue,
                                            CEnumerator.DBManager.DBOperators.EQUAL_TO);

                        if (oDBManager.GetRowCount(oDsData.Tables[1].Rows[iLoop]["USAGE_TABLE_NAME"].ToString(), oDsData.Tables[1].Rows[iLoop]["USAGE_FIELD_NAME"].ToString(), oDsInnerParm) > 0)
                        {
                            oLstRepl = new List<string>();
                            oLstRepl.Add(oDsData.Tables[1].Rows[iLoop]["USAGE_PROPERTY_NAME"].ToString());
                            oLstRepl.Add(oDsData.Tables[1].Rows[iLoop]["USAGE_TABLE_DESC"].ToString());

                            // The Contains test keeps message 30 from being added twice when two
                            // usage rows have the same property name and table description.
                            if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 30, oLstRepl)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 30, oLstRepl), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
                            }

                            bReturnStatusForUsageCheck = false;
                        }
                    }
                }

                //  Additional Validation Checks
                if (AdditionalValidateRemoveMaster(iMasterID, ref oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    // AdditionalValidateRemoveMaster runs even after a usage refusal, so its
                    // messages join the usage messages. Only a Failure answer from it clears the
                    // flag.
                    bReturnStatusForUsageCheck = false;
                }

                if (bReturnStatusForUsageCheck)
                {
                    eReturn = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example a missing column in the input or in the metadata, is
                // reported as message 1 with the exception text and leaves NUCLEUS_EXCEPTION.
                oLstRepl = new List<string>();
                oLstRepl.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, oLstRepl), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
            }
            finally
            {
                // Runs on every exit, including the early returns, so METHOD_EXIT always follows
                // the METHOD_ENTRY above.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_EXIT);
                oDiagnostics = null; oDBManager = null; oLstParm = null; oTools = null; oLstRepl = null; oSecurity = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Returns a new numeric id for iMasterID. Listed masters go to the other GetNextId
        /// overload with eTask and 1, and its result is returned as is. All other masters increment
        /// the NEXT_ID counter of their master row and combine it with the server id. Failures
        /// throw NucleusException, and nothing here catches them.
        /// </summary>
        public int GetNextId(int iMasterID)
        {
            const string sFUNCTION_NAME = "GetNextId";
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            DataSet oDsInnerParm = null;
            DataTable oDtData = new DataTable();
            string sSQL = string.Empty;
            string sSetStatement = string.Empty;
            string sUsageMsgID = string.Empty;
            List<string> oLstParm = null;

            int iKEY = -1;
            int iSERVER_ID = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_ENTRY);

                // The cast does not check that iMasterID is a defined MasterItems value; an
                // unknown id falls to the default branch.
                CEnumerator.Masters.MasterItems eTask = (CEnumerator.Masters.MasterItems)iMasterID;
                switch (eTask)
                {
                    case CEnumerator.Masters.MasterItems.ORDERS:
                    case CEnumerator.Masters.MasterItems.TASK_PRODUCT_GROUPS:
                    case CEnumerator.Masters.MasterItems.PRODUCTS:
                    case CEnumerator.Masters.MasterItems.PPH_HEADERS:
                    case CEnumerator.Masters.MasterItems.STYLES:
                    case CEnumerator.Masters.MasterItems.BUYER_REQUEST:
                    case CEnumerator.Masters.MasterItems.DELIVERY_NOTE:
                    case CEnumerator.Masters.MasterItems.SALES_ORDER:
                    case CEnumerator.Masters.MasterItems.PURCHASE_ORDER:
                    case CEnumerator.Masters.MasterItems.TASK_PRODUCT_GROUPS_MERCHANT:
                        return GetNextId(eTask, 1);

                    default:
                        break;
                }


                CDBManager oDBManager = new CDBManager(ref moBaton);


                oLstParm = new List<string>();
                oLstParm.Add(iMasterID.ToString());
                // The template 80 master-row query is narrowed to its NEXT_ID column and placed
                // after the update. The batch therefore increments the counter first and then
                // reads it back; in the opposite order it would return the value before the
                // increment.
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 80, oLstParm), "NEXT_ID");

                oDsInnerParm = new DataSet();
                // The parameter value is the text NEXT_ID+1, an expression on the column itself,
                // not a number computed here.
                CSQLManager.MakeParm(ref oDsInnerParm, "NEXT_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                    "NEXT_ID+1",
                    CEnumerator.DBManager.DBOperators.EQUAL_TO);

                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsInnerParm);

                oLstParm = new List<string>();
                oLstParm.Add(iMasterID.ToString());
                oLstParm.Add(sSetStatement);

                // Template 1009 receives the master id and the SET clause. The two statements are
                // joined with a semicolon and sent as one text to SQLOutOfTrans.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 1009, oLstParm) + ";" + sSQL;

                oDtData = new DataTable();
                // A failed run throws NucleusException with BASE message 26, and an empty result
                // throws with message 32; the caller gets no id.
                if (oDBManager.SQLOutOfTrans(sSQL, ref oDtData) != CEnumerator.ReturnCode.SUCCESS)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BASE, 26, null));
                }

                if (oDtData == null || oDtData.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BASE, 32, null));
                }

                // The first cell of the first row is the incremented counter. If it is not an
                // integer, TryParse leaves iKEY at 0.
                int.TryParse(oDtData.Rows[0][0].ToString(), out iKEY);


                // The server id is read after the counter update has already run. A missing or
                // non-positive NATIVE_SERVER_ID throws with BASE message 41.
                if (oDBManager.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iSERVER_ID) == CEnumerator.ReturnCode.NUCLEUS_EXCEPTION || iSERVER_ID <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BASE, 41, null));
                }

                // The id is the server id, then a literal 0, then the counter, joined as digits
                // and parsed. Example: server 7 and counter 125 give 70125. int.Parse throws
                // OverflowException when the joined digits exceed 2147483647.
                iKEY = int.Parse(iSERVER_ID + "" + 0 + "" + iKEY, CultureInfo.InvariantCulture);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_EXIT);
                oDiagnostics = null; oDtData = null; oLstParm = null; oDsInnerParm = null;
            }

            return iKEY;
        }

        /// <summary>
        /// Updates one row of the master's table from row 0 of INPUT_MAIN. Key columns build the
        /// WHERE clause, and other present columns plus applicable defaults build the SET clause.
        /// The row's current data is read first so ManageLog can record the change. SUCCESS is
        /// returned also when there is nothing to set.
        /// </summary>
        public CEnumerator.ReturnCode UpdateMaster(int iMasterID, ref DataSet oDsInput)
        {
            const string sFUNCTION_NAME = "UpdateMaster";
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.NUCLEUS_EXCEPTION;
            CDBManager oDBManager = null;
            DataSet oDsData = null;
            DataSet oDsInnerParm = null;
            DataSet oDsMasterOldData = null;
            List<string> oLstParm = null;
            List<string> oLstSQLInputs = null;
            List<string> oLstMessageParam = null;
            List<string> oLstAuditChange = null;

            int iDataType = -1;
            int iDefaultOperation = -1;
            int iKEY = -1;
            string sFieldName = string.Empty;
            string sTableName = string.Empty;
            string sWhereCondition = string.Empty;
            string sSetStatement = string.Empty;
            string sDefaultValue = string.Empty;
            string sAuditMsg = string.Empty;
            CTools oTools = new CTools(ref moBaton);


            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_ENTRY);

                if (oDsInput == null || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
                    return eReturn;
                }

                // ValidateUpdateMaster must answer exactly Success; any other code stops the
                // update without a further message here.
                if (ValidateUpdateMaster(iMasterID, ref oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eReturn;
                }

                // Template 80 (master row, Tables[0]) is built while the list holds only the
                // master id. The language field is added afterwards, so template 79 (field list,
                // Tables[1]) gets both. The SQL text for 80 already exists as a string before the
                // Add, so the later item does not change it.
                oLstSQLInputs = new List<string>();
                oLstParm = new List<string>();
                oLstParm.Add(iMasterID.ToString());
                oLstSQLInputs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 80, oLstParm));
                oLstParm.Add(oTools.GetLanguageSpecificField("PROPERTY_NAME"));
                oLstSQLInputs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 79, oLstParm));

                oDBManager = new CDBManager(ref moBaton);
                oDsData = new DataSet();
                oDsData = oDBManager.GetData(oLstSQLInputs, false);

                if (oDsData == null || oDsData.Tables.Count < 2 || oDsData.Tables[0].Rows.Count < 1 || oDsData.Tables[1].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 242, null), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
                    return eReturn;
                }

                // TABLE_NAME from the master row names the table the SET and WHERE clauses apply
                // to.
                sTableName = oDsData.Tables[0].Rows[0]["TABLE_NAME"].ToString();
                oDsInnerParm = new DataSet();
                for (int i = 0; i < oDsData.Tables[1].Rows.Count; i++)
                {
                    int.TryParse(oDsData.Tables[1].Rows[i]["DATA_TYPE"].ToString(), out iDataType);
                    sFieldName = oDsData.Tables[1].Rows[i]["FIELD_NAME"].ToString();
                    sDefaultValue = oDsData.Tables[1].Rows[i]["DEFAULT_VALUE"].ToString();
                    int.TryParse(oDsData.Tables[1].Rows[i]["DEFAULT_ON_OPERATION"].ToString(), out iDefaultOperation);

                    // A key column present in the input becomes the WHERE clause and is never
                    // added to SET. Each matching key column replaces sWhereCondition, so with
                    // several key columns the last one in the field list wins. Key types other
                    // than the four numeric types, STRING and DATE leave the clause as it was.
                    if (oDsData.Tables[1].Rows[i]["IS_PRIMARY_KEY"].ToString().Equals("1") && oDsInput.Tables["INPUT_MAIN"].Columns.Contains(sFieldName))
                    {
                        switch (iDataType)
                        {
                            case (int)CEnumerator.DBManager.DataTypes.INTEGER:
                            case (int)CEnumerator.DBManager.DataTypes.DOUBLE:
                            case (int)CEnumerator.DBManager.DataTypes.DECIMAL:
                            case (int)CEnumerator.DBManager.DataTypes.FLOAT:

                                // Numeric keys are inserted unquoted after GetNumericKeyLiteral.
                                // iKEY for the audit log is parsed only as an int, so a key such
                                // as 12.5 leaves iKEY at 0.
                                sWhereCondition = sFieldName + " = " + GetNumericKeyLiteral(oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString().Trim());
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString().Trim(), out iKEY);
                                break;

                            case (int)CEnumerator.DBManager.DataTypes.STRING:
                            case (int)CEnumerator.DBManager.DataTypes.DATE:

                                // STRING and DATE keys are wrapped in single quotes with inner
                                // apostrophes doubled. Example: it's becomes 'it''s'.
                                sWhereCondition = sFieldName + " = " + CSQLManager.SINGLE_QUOTES + GetStringKeyLiteral(oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString().Trim()) + CSQLManager.SINGLE_QUOTES;
                                break;
                        }

                        continue;
                    }

                    // Columns present in the input are set to their input text, even when empty.
                    // An absent column gets its DEFAULT_VALUE through InterpretValue only when
                    // that value is non-blank and DEFAULT_ON_OPERATION is ON_ADD or ALWAYS.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains(sFieldName))
                    {
                        CSQLManager.MakeParm(ref oDsInnerParm, sFieldName,
                                            (CEnumerator.DBManager.DataTypes)iDataType,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString(),
                                            CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    }
                    else if (sDefaultValue.Trim().Length > 0)
                    {
                        if (iDefaultOperation == (int)CEnumerator.Masters.ModificationOperation.ON_ADD || iDefaultOperation == (int)CEnumerator.Masters.ModificationOperation.ALWAYS)
                        {
                            CSQLManager.MakeParm(ref oDsInnerParm, sFieldName,
                                           (CEnumerator.DBManager.DataTypes)iDataType,
                                           InterpretValue(sDefaultValue),
                                           CEnumerator.DBManager.DBOperators.EQUAL_TO);
                        }
                    }
                }


                // The current row is read before the update so ManageLog can compare it with the
                // input.
                oDsMasterOldData = GetMasterOldData(CEnumerator.Masters.TableData.MASTER.ToString(), iMasterID, sTableName, sWhereCondition);

                // When no SET parameter was collected, no statement runs, nothing is logged, and
                // the method still returns SUCCESS.
                if (oDsInnerParm != null && oDsInnerParm.Tables.Count > 0 && oDsInnerParm.Tables[0].Rows.Count > 0)
                {
                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsInnerParm);

                    oLstParm = new List<string>();
                    oLstParm.Add(sTableName);
                    oLstParm.Add(sSetStatement);
                    oLstParm.Add(sWhereCondition);

                    oLstSQLInputs = new List<string>();
                    oLstSQLInputs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 1008, oLstParm));

                    if (oDBManager.ExecuteSQL(oLstSQLInputs) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE, 26, null), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
                        return eReturn;
                    }


                    // The audit text is what moBaton.AuditChange holds after ManageLog, joined
                    // with spaces, with one trailing semicolon dropped. Example: entries A; and B;
                    // give "A; B". An empty text writes no operation log. iKEY stays -1 for string
                    // or date keys.
                    oLstMessageParam = new List<string>();
                    oLstMessageParam.Add("sUpdateMasterSuccess");
                    ManageLog(oDsInput, oDsMasterOldData, oLstMessageParam, oDsData);

                    oLstAuditChange = moBaton.AuditChange;
                    sAuditMsg = String.Join(" ", oLstAuditChange.ToArray());

                    if (sAuditMsg.EndsWith(";"))
                    {
                        sAuditMsg = sAuditMsg.Remove(sAuditMsg.Length - 1, 1);
                    }

                    if (sAuditMsg.Length > 0)
                    {
                        LogOperation(CEnumerator.Masters.Operations.UPDATE, iMasterID, iKEY, sAuditMsg);
                    }
                }


                eReturn = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                oLstParm = new List<string>();
                oLstParm.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, oLstParm), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_EXIT);
                oDiagnostics = null; oDBManager = null; oLstSQLInputs = null; oLstParm = null; oTools = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Deletes one row of the master's table, keyed by row 0 of INPUT_MAIN. Only
        /// NUCLEUS_EXCEPTION from ValidateRemoveMaster stops it, and that covers every refusal
        /// because the validator returns no other failure code.
        /// </summary>
        public CEnumerator.ReturnCode RemoveMaster(int iMasterID, ref DataSet oDsInput)
        {
            const string sFUNCTION_NAME = "RemoveMaster";
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.NUCLEUS_EXCEPTION;
            CDBManager oDBManager = null;
            DataSet oDsData = null;
            DataSet oDsMasterOldData = null;
            List<string> oLstMessageParam = null;
            List<string> oLstParm = null;
            List<string> oLstSQLInputs = null;
            List<string> oLstMasterOldDataForDelete = new List<string>();
            List<string> oLstAuditChange = null;
            int iDataType = -1;
            int iKEY = -1;
            string sFieldName = string.Empty;
            string sTableName = string.Empty;
            string sWhereCondition = string.Empty;
            string sAuditMsg = string.Empty;
            CTools oTools = new CTools(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_ENTRY);

                if (oDsInput == null || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
                    return eReturn;
                }

                if (ValidateRemoveMaster(iMasterID, ref oDsInput) == CEnumerator.ReturnCode.NUCLEUS_EXCEPTION)
                {
                    return eReturn;
                }

                // Parameters follow the UpdateMaster pattern: template 80 gets only the master id
                // and template 79 also the language field. Tables[0] is the master row and
                // Tables[1] the field list.
                oLstSQLInputs = new List<string>();
                oLstParm = new List<string>();
                oLstParm.Add(iMasterID.ToString());
                oLstSQLInputs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 80, oLstParm));
                oLstParm.Add(oTools.GetLanguageSpecificField("PROPERTY_NAME"));
                oLstSQLInputs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 79, oLstParm));

                oDBManager = new CDBManager(ref moBaton);
                oDsData = new DataSet();
                oDsData = oDBManager.GetData(oLstSQLInputs, false);

                if (oDsData == null || oDsData.Tables.Count < 2 || oDsData.Tables[0].Rows.Count < 1 || oDsData.Tables[1].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 242, null), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
                    return eReturn;
                }

                sTableName = oDsData.Tables[0].Rows[0]["TABLE_NAME"].ToString();
                DataSet oDsModifyParm = new DataSet();
                for (int i = 0; i < oDsData.Tables[1].Rows.Count; i++)
                {
                    int.TryParse(oDsData.Tables[1].Rows[i]["DATA_TYPE"].ToString(), out iDataType);
                    sFieldName = oDsData.Tables[1].Rows[i]["FIELD_NAME"].ToString();

                    // Only key columns present in the input build the WHERE clause, and the last
                    // such column in the field list wins.
                    if (oDsData.Tables[1].Rows[i]["IS_PRIMARY_KEY"].ToString().Equals("1") && oDsInput.Tables["INPUT_MAIN"].Columns.Contains(sFieldName))
                    {
                        switch (iDataType)
                        {
                            case (int)CEnumerator.DBManager.DataTypes.INTEGER:
                            case (int)CEnumerator.DBManager.DataTypes.DOUBLE:
                            case (int)CEnumerator.DBManager.DataTypes.DECIMAL:
                            case (int)CEnumerator.DBManager.DataTypes.FLOAT:

                                sWhereCondition = sFieldName + " = " + GetNumericKeyLiteral(oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString().Trim());
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString().Trim(), out iKEY);
                                break;

                            case (int)CEnumerator.DBManager.DataTypes.STRING:
                            case (int)CEnumerator.DBManager.DataTypes.DATE:

                                sWhereCondition = sFieldName + " = " + CSQLManager.SINGLE_QUOTES + GetStringKeyLiteral(oDsInput.Tables["INPUT_MAIN"].Rows[0][sFieldName].ToString().Trim()) + CSQLManager.SINGLE_QUOTES;
                                break;
                        }
                    }
                }

                // The old data is read before the delete, since the row cannot be read afterwards.
                oDsMasterOldData = GetMasterOldData(CEnumerator.Masters.TableData.MASTER.ToString(), iMasterID, sTableName, sWhereCondition);

                oLstParm = new List<string>();
                oLstParm.Add(sTableName);
                oLstParm.Add(sWhereCondition);

                oLstSQLInputs = new List<string>();
                // Template 2002 receives the table name and the WHERE clause.
                oLstSQLInputs.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 2002, oLstParm));

                if (oDBManager.ExecuteSQL(oLstSQLInputs) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BASE, 26, null), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
                    return eReturn;
                }

                // Logging follows UpdateMaster with the remove success message key, and iKEY stays
                // -1 for string or date keys.
                oLstMasterOldDataForDelete = new List<string>();
                oLstMasterOldDataForDelete.Add("sRemoveMasterSuccess");
                ManageLog(oDsInput, oDsMasterOldData, oLstMasterOldDataForDelete, oDsData);

                oLstAuditChange = moBaton.AuditChange;
                sAuditMsg = String.Join(" ", oLstAuditChange.ToArray());

                if (sAuditMsg.EndsWith(";"))
                {
                    sAuditMsg = sAuditMsg.Remove(sAuditMsg.Length - 1, 1);
                }

                if (sAuditMsg.Length > 0)
                {
                    LogOperation(CEnumerator.Masters.Operations.DELETE, iMasterID, iKEY, sAuditMsg);
                }

                eReturn = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ex)
            {
                oLstParm = new List<string>();
                oLstParm.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, oLstParm), string.Empty, CEnumerator.TraceLevel.WRENCH_CALL_EXTERNAL_SIDE);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHOD_EXIT);
                oDiagnostics = null; oDBManager = null; oLstSQLInputs = null; oLstParm = null; oTools = null; oLstMasterOldDataForDelete = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Returns the key text unchanged when it is empty or parses as an invariant-culture
        /// decimal (sign, decimal point and exponent allowed, no thousands separators); anything
        /// else becomes NULL. Examples: 42 and 1e3 are returned as given, while 1,000 and abc
        /// become NULL.
        /// </summary>
        private static string GetNumericKeyLiteral(string sKeyValue)
        {
            decimal dKeyValue;

            if (sKeyValue.Length > 0 && !decimal.TryParse(sKeyValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dKeyValue))
            {
                return "NULL";
            }

            return sKeyValue;
        }

        /// <summary>
        /// Doubles each apostrophe so the caller can wrap the result in single quotes as one SQL
        /// string literal; it adds no quotes itself.
        /// </summary>
        private static string GetStringKeyLiteral(string sKeyValue)
        {
            return sKeyValue.Replace("'", "''");
        }
    }
}
