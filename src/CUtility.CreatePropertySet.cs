/*
 * Creates and validates custom UI view property sets. CreatePropertySet checks its input DataSet,
 * resolves the view link id, and queues SQL statements in oLstSQL: an optional statement from
 * template 1024, the property set insert, and one detail insert per ADD_PROPERTY_DTL row. It then
 * sends the whole list in a single ExecuteSQL call. GetSchemaUpdatePropertySet returns an empty
 * DataSet with the INPUT_MAIN, ADD_PROPERTY_DTL and REMOVE_PROPERTY_DTL tables.
 * ValidateDataUpdatePropertySet checks an input DataSet against those same table and column names.
 * Every method reports problems through moBaton.Messages and writes entry and exit diagnostics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CUtility
    {
        public Wrench_Shared.CEnumerator.ReturnCode CreatePropertySet(DataSet oDsInput)
        {
            // Starts as eFailed and becomes eSuccess only after ExecuteSQL succeeds, so every
            // early return and every caught exception reports failure.
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.eFailed;
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;
            DataSet ooDS = null;
            List<string> oLstSQL = null;
            List<string> oLstParameter = null;
            List<string> oLstParms = null;
            // Stays -1 until GetNextId assigns the new set id, which the set row and all of its
            // detail rows share.
            int nPropertySetId = -1;
            int nCustUIViewLinkId = 0;
            int ActivePropertySet = 0;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eEntry);
                // Only row 0 of INPUT_MAIN is read later, so the input needs at least two tables
                // and one INPUT_MAIN row; any extra rows are ignored.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mdlUtility, Wrench_MessageBank.CEnumerator.eMsgId_13.InvalidInputXml.GetHashCode(), null, CEnumerator.MessageType.eAbnormalError.GetHashCode()), "", -1, -1, "", (int)CEnumerator.LogLevel.eError);
                    return ReturnCode;
                }

                // Any failure from ValidateCreatePropertySet returns before an id is requested or
                // any SQL is built.
                if (ValidateCreatePropertySet(oDsInput) == CEnumerator.ReturnCode.eFailed)
                {
                    return ReturnCode;
                }

                oLstSQL = new List<string>();
                oDBManager = new CDBManager(ref moBaton);

                nPropertySetId = GetNextId(CEnumerator.Utilities.Identifiers.CUSTOM_UI_VIEW_PROPERTY_SET, 1);

                new DataSet();

                // The parameters build up in ooDS through the ref argument, so the lookup below
                // filters on both CUST_UI_VIEW_ID and GENO_KEY.
                CSQLManager.MakeParm(ref ooDS, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.eString, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                CSQLManager.MakeParm(ref ooDS, "GENO_KEY", CEnumerator.DBManager.DataTypes.eString, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                // nCustUIViewLinkId is passed by ref starting at 0. The value it holds afterwards
                // is written into the set row and into template 1024.
                oDBManager.GetFieldValue("CUSTOM_UI_VIEW_LINK", "CUST_UI_VIEW_LINK_ID", ref nCustUIViewLinkId, ooDS);

                // TryParse sets ActivePropertySet to 0 when the text is not an integer. "1" adds
                // template 1024, but "Y", an empty value or "true" adds nothing.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVE_PROPERTY_SET"].ToString(), out ActivePropertySet);
                if (ActivePropertySet == 1)
                {
                    oLstParms = new List<string>();

                    oLstParms.Add(nCustUIViewLinkId.ToString());
                    // This statement is queued before the set insert, so it sits ahead of the
                    // insert in the batch passed to ExecuteSQL.
                    oLstSQL.Add(CSQLManager.GetSQL(Modules.mdlUtility, 1024, oLstParms));
                }

                // A fresh DataSet keeps the lookup filter parameters out of the insert's
                // parameters.
                ooDS = new DataSet();
                CSQLManager.MakeParm(ref ooDS, "PROPERTY_SET_ID", CEnumerator.DBManager.DataTypes.eString, nPropertySetId.ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                CSQLManager.MakeParm(ref ooDS, "PROPERTY_SET_NAME", CEnumerator.DBManager.DataTypes.eVarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_SET_NAME"].ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                CSQLManager.MakeParm(ref ooDS, "CUST_UI_VIEW_LINK_ID", CEnumerator.DBManager.DataTypes.eString, nCustUIViewLinkId.ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                // The raw input text is stored here, not the parsed ActivePropertySet, so a value
                // like "Y" is written as is.
                CSQLManager.MakeParm(ref ooDS, "ACTIVE_PROPERTY_SET", CEnumerator.DBManager.DataTypes.eString, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVE_PROPERTY_SET"].ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                oLstSQL.Add(CSQLManager.GetSQL("CUSTOM_UI_VIEW_PROPERTY_SET", ooDS));

                // The detail table is optional. When it is missing or has no rows, only the set
                // insert (and possibly template 1024) runs.
                if (oDsInput.Tables.Contains("ADD_PROPERTY_DTL") && oDsInput.Tables["ADD_PROPERTY_DTL"].Rows.Count > 0)
                {
                    for (int nRow = 0; nRow < oDsInput.Tables["ADD_PROPERTY_DTL"].Rows.Count; nRow++)
                    {
                        // Each row gets a new DataSet so parameters from the previous row do not
                        // carry over.
                        ooDS = new DataSet();
                        // Every detail row takes its own id from GetNextId and is linked to its
                        // parent through the shared nPropertySetId.
                        CSQLManager.MakeParm(ref ooDS, "CUST_UI_VIEW_PROPERTY_SET_DTL_ID", CEnumerator.DBManager.DataTypes.eString, GetNextId(CEnumerator.Utilities.Identifiers.CUSTOM_UI_VIEW_PROPERTY_SET_DTL, 1).ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                        CSQLManager.MakeParm(ref ooDS, "PROPERTY_SET_ID", CEnumerator.DBManager.DataTypes.eString, nPropertySetId.ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                        CSQLManager.MakeParm(ref ooDS, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.eString, oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[nRow]["PROPERTY_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                        CSQLManager.MakeParm(ref ooDS, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.eString, oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[nRow]["PROPERTY_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                        CSQLManager.MakeParm(ref ooDS, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.eVarChar, oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[nRow]["PROPERTY_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);

                        // DBNull.ToString() returns an empty string, so both null and empty key
                        // values leave PROPERTY_KEY_VALUE out of the insert. If the column is
                        // missing, the indexer throws and the catch block logs the error.
                        if (!string.IsNullOrEmpty(oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[nRow]["PROPERTY_KEY_VALUE"].ToString()))
                        {
                            CSQLManager.MakeParm(ref ooDS, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.eVarChar, oDsInput.Tables["ADD_PROPERTY_DTL"].Rows[nRow]["PROPERTY_KEY_VALUE"].ToString(), CEnumerator.DBManager.DBOperators.eEqualsTo);
                        }

                        oLstSQL.Add(CSQLManager.GetSQL("CUSTOM_UI_VIEW_PROPERTY_SET_DTL", ooDS));
                    }
                }

                // The list always holds at least the set insert, so success depends only on
                // ExecuteSQL returning eSuccess for the whole batch.
                if (oLstSQL.Count > 0 && oDBManager.ExecuteSQL(oLstSQL) == CEnumerator.ReturnCode.eSuccess)
                {
                    ReturnCode = CEnumerator.ReturnCode.eSuccess;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged as AbnormalError with its message, and the method
                // returns eFailed.
                oLstParameter = new List<string>();
                oLstParameter.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mdlUtility, CEnumerator.eMsgId_13.AbnormalError.GetHashCode(), oLstParameter, CEnumerator.MessageType.eAbnormalError.GetHashCode()), "", -1, -1, "", (int)CEnumerator.LogLevel.eError);
            }
            finally
            {
                // Runs on the early returns too, so every entry diagnostic is matched by an exit
                // diagnostic.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eExit);
                oDiagnosis = null;
                oLstParameter = null;
                oDBManager = null;
                ooDS = null;
                oLstSQL = null;
                oLstParms = null;
            }
            return ReturnCode;
        }

        /// <summary>
        /// Builds the expected input shape as three empty tables: INPUT_MAIN, ADD_PROPERTY_DTL and
        /// REMOVE_PROPERTY_DTL. There is no catch block, so an exception from CTools reaches the
        /// caller after the exit diagnostic is written.
        /// </summary>
        public DataSet GetSchemaUpdatePropertySet()
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);

            DataSet oDsOutput = null;
            DataTable oDtInput = null;

            try
            {

                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eEntry);
                CTools oTools = new CTools(ref moBaton);
                oDtInput = new DataTable();
                oDsOutput = new DataSet();

                oDtInput.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eString, false);
                oTools.AddInputDataColumn(ref oDtInput, "PROPERTY_SET_ID", CEnumerator.DBManager.DataTypes.eString, false);
                oTools.AddInputDataColumn(ref oDtInput, "PROPERTY_SET_NAME", CEnumerator.DBManager.DataTypes.eVarChar, false);
                oTools.AddInputDataColumn(ref oDtInput, "ACTIVE_PROPERTY_SET", CEnumerator.DBManager.DataTypes.eString, true);

                oDsOutput.Tables.Add(oDtInput);

                // oDtInput is reused for each table. The previous table is already added to
                // oDsOutput, so assigning a new DataTable does not affect it.
                oDtInput = new DataTable();
                oDtInput.TableName = "ADD_PROPERTY_DTL";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eString, false);
                // PROPERTY_ID is declared INT here but eString in REMOVE_PROPERTY_DTL, so the two
                // tables do not share a column type.
                oTools.AddInputDataColumn(ref oDtInput, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtInput, "PROPERTY_VALUE", CEnumerator.DBManager.DataTypes.eVarChar, true);

                oTools.AddInputDataColumn(ref oDtInput, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.INT, false);
                oTools.AddInputDataColumn(ref oDtInput, "PROPERTY_KEY_VALUE", CEnumerator.DBManager.DataTypes.eVarChar, true);
                oDsOutput.Tables.Add(oDtInput);

                oDtInput = new DataTable();
                oDtInput.TableName = "REMOVE_PROPERTY_DTL";
                oTools.AddInputDataColumn(ref oDtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.eString, false);
                oTools.AddInputDataColumn(ref oDtInput, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.eString, false);
                oDsOutput.Tables.Add(oDtInput);

                // Making PROCESS_ID the primary key means any row added to INPUT_MAIN with a
                // PROCESS_ID already present is rejected.
                oDsOutput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsOutput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eExit);
                oDiagnosis = null;
                oDtInput = null;
            }

            return oDsOutput;
        }

        /// <summary>
        /// Used to validate the tables, columns and required data fields of the incoming Dataset against the expected schema.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataUpdatePropertySet(DataSet oDsInput)
        {
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.eFailed;

            string sTableName = string.Empty;
            string sExpectedColumns = string.Empty;
            string sDontCheckForNullOrEmpty = string.Empty;
            // Collects the messages from all three table checks. The finally block moves them to
            // moBaton.Messages, so they are reported even after an exception.
            List<CMessage> lstMessages = null;
            List<string> oLstParameters = null;
            bool ValidateInputDataTable = false;
            bool ValidateCustomProperty = false;
            bool ValidateRemoveMapping = false;

            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eEntry);
                if (oDsInput != null)
                {
                    lstMessages = new List<CMessage>();
                    // An empty DataSet is reported as NoData. lstMessages is still empty here, so
                    // no validation messages are added.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mdlUtility, CEnumerator.eMsgId_13.NoData.GetHashCode(), null, CEnumerator.MessageType.eAbnormalError.GetHashCode()), "", -1, -1, "", (int)CEnumerator.LogLevel.eError);
                        return ReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sExpectedColumns = "PROCESS_ID,PROPERTY_SET_ID,PROPERTY_SET_NAME,ACTIVE_PROPERTY_SET";
                    sDontCheckForNullOrEmpty = "PROCESS_ID,PROPERTY_SET_ID";
                    // All three checks run even when an earlier one fails, so one call reports the
                    // problems in every table.
                    ValidateInputDataTable = oTools.ValidateInputDataTable(Modules.mdlUtility, ref lstMessages, ref oDsInput, sTableName, sExpectedColumns, sDontCheckForNullOrEmpty);


                    sTableName = "ADD_PROPERTY_DTL";
                    sExpectedColumns = "PROCESS_ID,PROPERTY_ID,PROPERTY_VALUE,PROPERTY_TYPE,PROPERTY_KEY_VALUE";
                    // The DataTableCollection indexer returns null for a missing table name, so an
                    // absent table is treated the same as an empty one.
                    if (oDsInput.Tables["ADD_PROPERTY_DTL"] != null && oDsInput.Tables["ADD_PROPERTY_DTL"].Rows.Count > 0)
                    {
                        // The column list is passed only when the table has rows. For an empty or
                        // missing table, an empty string is passed instead.
                        sDontCheckForNullOrEmpty = "PROCESS_ID,PROPERTY_ID,PROPERTY_TYPE";
                    }
                    else
                    {
                        sDontCheckForNullOrEmpty = string.Empty;
                    }

                    ValidateCustomProperty = oTools.ValidateInputDataTable(Modules.mdlUtility, ref lstMessages, ref oDsInput, sTableName, sExpectedColumns, sDontCheckForNullOrEmpty);

                    sTableName = "REMOVE_PROPERTY_DTL";
                    sExpectedColumns = "PROCESS_ID,PROPERTY_ID";
                    if (oDsInput.Tables["REMOVE_PROPERTY_DTL"] != null && oDsInput.Tables["REMOVE_PROPERTY_DTL"].Rows.Count > 0)
                    {
                        sDontCheckForNullOrEmpty = "PROCESS_ID,PROPERTY_ID";
                    }
                    else
                    {
                        sDontCheckForNullOrEmpty = string.Empty;
                    }

                    ValidateRemoveMapping = oTools.ValidateInputDataTable(Modules.mdlUtility, ref lstMessages, ref oDsInput, sTableName, sExpectedColumns, sDontCheckForNullOrEmpty);

                    // Success requires all three checks to pass. Otherwise ReturnCode stays
                    // eFailed while the collected messages still explain why.
                    if (ValidateInputDataTable == true && ValidateCustomProperty == true && ValidateRemoveMapping == true)
                    {
                        ReturnCode = CEnumerator.ReturnCode.eSuccess;
                    }
                }
                else
                {
                    // A null DataSet is reported as InvalidInputXml, the same message
                    // CreatePropertySet uses for input it rejects.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mdlUtility, CEnumerator.eMsgId_13.InvalidInputXml.GetHashCode(), null, CEnumerator.MessageType.eAbnormalError.GetHashCode()), "", -1, -1, "", (int)CEnumerator.LogLevel.eError);
                    return ReturnCode;
                }
            }
            catch (Exception ex)
            {
                oLstParameters = new List<string>();

                oLstParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.mdlUtility, CEnumerator.eMsgId_13.AbnormalError.GetHashCode(), oLstParameters, CEnumerator.MessageType.eAbnormalError.GetHashCode()), "", -1, -1, "", (int)CEnumerator.LogLevel.eError);
            }
            finally
            {
                // The messages are moved here, not in the try block, so a validation that ends in
                // an exception still reports what it found.
                if (lstMessages != null && lstMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(lstMessages);
                }
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.eExit);
                oLstParameters = null;
                lstMessages = null;
                oDiagnosis = null;
            }
            return ReturnCode;
        }
    }
}
