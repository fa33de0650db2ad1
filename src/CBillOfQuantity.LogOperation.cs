/*
 * Records the audit trail for bill-of-quantity items and orders items for processing. LogOperation
 * writes one row to the BOQ_OPERATION_LOG table with the current user, workstation and time.
 * ConvertInputData turns a BOQItem into a DataSet whose table names and layout are what ManageLog
 * expects. ManageLog compares that DataSet against previously stored data and passes each detected
 * change to CTools.AuditChange. ReOrderBOQItems puts deleted items first, ordered by a LEVEL value
 * read from the database, and then the remaining items. The methods share moBaton for session data
 * and for user messages, and they report exceptions raised inside their try blocks by adding a
 * message rather than rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.BillOfQuantity;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CBillOfQuantity
    {
        /// <summary>
        /// Validates the bill id, takes a new log key from GetNextId, collects the column values
        /// into one parameter set, turns it into SQL with CSQLManager.GetSQL and runs it. It
        /// returns Successful only when ExecuteSQL succeeds; every other path returns ErrorOccurred
        /// with a message added to moBaton. For example, iBoqID = 0 adds message 2 of BIZ_LOGIC and
        /// returns before any id is taken or any SQL is built.
        /// </summary>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.BillOfQuantity.Operations eOperation, int iBoqID, int iBoqItemID, int iIntRevNo, string sDescription)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            // Starts as ErrorOccurred so that each early return inside the try reports failure
            // without setting the code again; only the last step of the try sets Successful.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.ErrorOccurred;
            DataSet oParms = null;
            List<string> oErrorInfo = null;
            string sSQL = string.Empty;
            int iOperationId = 0;
            try
            {
                // The InMethod trace is paired with the OutMethod trace in the finally block, so
                // both are written on every exit, including the early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InMethod);
                // Check valid parameter.
                if (iBoqID < 1)
                {
                    // Any value below 1, including zero and negatives, is rejected before a log id
                    // is taken from GetNextId.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ_LOGIC, 2));
                    return eRetCode;
                }
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // The log row's key comes from GetNextId rather than from the insert itself, so it
                // is fixed before any parameter is built.
                iOperationId = GetNextId(CEnumerator.BillOfQuantity.Identifiers.OperationLogId);
                // oParms starts as null and is passed by ref, so every MakeParm call in this
                // method works on the same parameter set that GetSQL reads afterwards.
                CSQLManager.MakeParm(ref oParms, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.Integer, iOperationId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The enum's integer value is stored, so the meaning of existing log rows depends
                // on the numbering of Operations.
                CSQLManager.MakeParm(ref oParms, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // If iBoqItemID is 0 or negative, the BOQ_ITEM_ID parameter is not added at all,
                // so an operation on the whole bill is logged with no item attached.
                CSQLManager.MakeParm(ref oParms, "BOQ_ID", CEnumerator.DBManager.DataTypes.Integer, iBoqID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // BOQ_ITEM_ID is an optional parameter
                if (iBoqItemID > 0)
                    CSQLManager.MakeParm(ref oParms, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, iBoqItemID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref oParms, "INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, iIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The user id and workstation id come from the session in moBaton, not from the
                // arguments, so a caller cannot set them.
                CSQLManager.MakeParm(ref oParms, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The timestamp is taken in the application at millisecond accuracy when the row
                // is built, not when the database runs the insert.
                CSQLManager.MakeParm(ref oParms, "LOG_TIME", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Millisecond, false, CEnumerator.Utilities.CustomDateFormat.None), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oParms, "LOG_DESCRIPTION", CEnumerator.DBManager.DataTypes.VarChar, sDescription, CEnumerator.DBManager.DBOperators.Equal);
                // The IP_ADDRESS column is filled from the workstation id held in moBaton.
                CSQLManager.MakeParm(ref oParms, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.VarChar, moBaton.msWorkStationID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // GetSQL builds the statement for the BOQ_OPERATION_LOG table from the parameter
                // set that was built above.
                sSQL = CSQLManager.GetSQL("BOQ_OPERATION_LOG", oParms);
                if (oDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Successful)
                {
                    // A failed insert adds message 26 of DATA_ACCESS and returns the initial
                    // ErrorOccurred code.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATA_ACCESS, 26));
                    return eRetCode;
                }

                eRetCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception Ex)
            {
                // The exception text is passed as a one-item list to message 1 of
                // BILL_OF_QUANTITY. The other methods in this class handle exceptions the same
                // way.
                oErrorInfo = new List<string>();
                oErrorInfo.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILL_OF_QUANTITY, 1, oErrorInfo));
                eRetCode = CEnumerator.ReturnCode.ErrorOccurred;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OutMethod);
                oDiagnostics = null;
                oParms = null;
                oTools = null;
                oErrorInfo = null;
            }
            return eRetCode;
        }

        /// <summary>
        /// Compares new item data in oDsInput against stored data in oDsOldData and sends each
        /// difference to AuditChange, together with a readable column label and display values.
        /// Nothing is compared unless sProcessStatus contains "sUpdateManageBOQ". In that case the
        /// method still returns Successful. If sProcessStatus is null while oDsInput is valid, the
        /// Count check throws, and the catch block reports the error. Any exception, such as a
        /// non-numeric value passed to Convert, stops all further auditing for the call.
        /// </summary>
        private CEnumerator.ReturnCode ManageLog(DataSet oDsInput, DataSet oDsOldData, List<string> sProcessStatus, DataSet oDsMasterData = null)
        {
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.ErrorOccurred;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools;
            CDBManager oDBManager;
            List<string> oErrorInfo = null;
            string sSQL = string.Empty;
            string sSQLOld = string.Empty;
            string sTableName = string.Empty;
            string sColName = string.Empty;
            string sOldValue = string.Empty;
            string sNewValue = string.Empty;
            string sColMode = string.Empty;
            string sValue = string.Empty;

            string sOldTotal = string.Empty;
            string sNewTotal = string.Empty;

            string sExtraMsg = string.Empty;
            sOldTotal.ToString();
            sNewTotal.ToString();

            DataSet dsMasterData;
            DateTime dtDate;
            DateTime dtOldDate;

            double dblNewQty = 0, dblOldQty = 0;
            string strValueTypeCast = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.InMethod);
                oTools = new CTools(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);
                // Null input, input with no tables, or an empty status list adds message 2 of
                // BILL_OF_QUANTITY and returns ErrorOccurred.
                if (oDsInput == null || oDsInput.Tables.Count <= 0 || sProcessStatus.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILL_OF_QUANTITY, 2));
                    return eRetCode;
                }
                if (sProcessStatus.Contains("sUpdateManageBOQ"))
                {
                    // Tables are audited in two ways. BOQ_ITEM_DETAILS is compared column by
                    // column against its old row. Every other table is checked row by row for area
                    // quantities and rate types.
                    for (int iTableIndex = 0; iTableIndex < oDsInput.Tables.Count; iTableIndex++)
                    {
                        // comparing the data tables and see which columns and rows are updated or inserted
                        sTableName = oDsInput.Tables[iTableIndex].TableName;
                        // Comparing the column in Table and add   the changes                   
                        if (sTableName == "BOQ_ITEM_DETAILS")
                        {
                            // Despite its name, iRowIndex indexes columns here. Only row 0 of
                            // BOQ_ITEM_DETAILS, in both the old and new data, is ever compared.
                            for (int iRowIndex = 0; iRowIndex < oDsInput.Tables[sTableName].Columns.Count; iRowIndex++)
                            {
                                sColName = oDsInput.Tables[sTableName].Columns[iRowIndex].ColumnName;
                                sOldValue = string.Empty;
                                sNewValue = string.Empty;

                                // A column is skipped when the old data lacks the table or the
                                // column, or when the new value is DBNull. As a result, a value
                                // changed to null is never audited.
                                if (oDsOldData.Tables.Contains(sTableName) && oDsOldData.Tables[sTableName].Columns.Contains(sColName) && oDsInput.Tables[sTableName].Rows[0][sColName] != DBNull.Value)
                                {
                                    // The old column's type decides the date path. Both sides are
                                    // formatted as "yyyy/MM/dd HH:mm:ss" with en-US culture, so
                                    // they are compared as text in the same form. If TryParse
                                    // fails, the date is left as DateTime.MinValue, which formats
                                    // as "0001/01/01 00:00:00".
                                    if (oDsOldData.Tables[sTableName].Columns[sColName].DataType == typeof(DateTime))
                                    {
                                        DateTime.TryParse(oDsInput.Tables[sTableName].Rows[0][sColName].ToString(), out dtDate);

                                        if (oDsOldData.Tables[sTableName].Rows[0][sColName] != DBNull.Value)
                                        {
                                            DateTime.TryParse(oDsOldData.Tables[sTableName].Rows[0][sColName].ToString(), out dtOldDate);
                                            sOldValue = dtOldDate.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                        }
                                        else
                                        {
                                            // A null old date gives an empty old value, so any new
                                            // date set against a null old date is audited as a
                                            // change.
                                            sOldValue = string.Empty;
                                        }
                                        sNewValue = dtDate.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"));
                                    }
                                    else
                                    {
                                        sNewValue = string.Empty;
                                        dsMasterData = new DataSet();
                                        strValueTypeCast = oDsInput.Tables[sTableName].Rows[0][sColName].ToString();

                                        // The ID columns are turned into display text through
                                        // master-table lookups, but only when the new and old ids
                                        // differ. When they match, both sides keep the raw id and
                                        // nothing is audited. These cases read Tables[0], so they
                                        // depend on BOQ_ITEM_DETAILS being the first table, as
                                        // ConvertInputData builds it.
                                        switch (sColName)
                                        {
                                            case "UOM_ID":
                                                sNewValue = oDsInput.Tables[0].Rows[0][sColName].ToString();
                                                sOldValue = oDsOldData.Tables[0].Rows[0][sColName].ToString();
                                                if (sNewValue != sOldValue)
                                                {
                                                    dsMasterData = new DataSet();
                                                    CSQLManager.MakeParm(ref dsMasterData, "UOM_ID", CEnumerator.DBManager.DataTypes.Integer, sNewValue, CEnumerator.DBManager.DBOperators.Equal);
                                                    // The id string is passed by ref so that
                                                    // GetFieldValue can replace it with the UOM_CODE
                                                    // text from UOM_MSTR. The old id is then looked up
                                                    // the same way on a fresh parameter set.
                                                    oDBManager.GetFieldValue<string>("UOM_MSTR", "UOM_CODE", ref sNewValue, dsMasterData);
                                                    dsMasterData = new DataSet();
                                                    CSQLManager.MakeParm(ref dsMasterData, "UOM_ID", CEnumerator.DBManager.DataTypes.Integer, sOldValue, CEnumerator.DBManager.DBOperators.Equal);
                                                    oDBManager.GetFieldValue<string>("UOM_MSTR", "UOM_CODE", ref sOldValue, dsMasterData);
                                                }
                                                // sColName now holds the label passed to
                                                // AuditChange. The decimal check further down reads
                                                // the real column name again through
                                                // Columns[iRowIndex] for this reason.
                                                sColName = "UOM";
                                                break;
                                            case "CURRENCY_ID":
                                                sNewValue = oDsInput.Tables[0].Rows[0][sColName].ToString();
                                                sOldValue = oDsOldData.Tables[0].Rows[0][sColName].ToString();
                                                if (sNewValue != sOldValue)
                                                {
                                                    dsMasterData = new DataSet();
                                                    CSQLManager.MakeParm(ref dsMasterData, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.Integer, sNewValue, CEnumerator.DBManager.DBOperators.Equal);
                                                    oDBManager.GetFieldValue<string>("CURRENCY_MASTER", "CURRENCY", ref sNewValue, dsMasterData);
                                                    dsMasterData = new DataSet();
                                                    CSQLManager.MakeParm(ref dsMasterData, "CURRENCY_ID", CEnumerator.DBManager.DataTypes.Integer, sOldValue, CEnumerator.DBManager.DBOperators.Equal);
                                                    oDBManager.GetFieldValue<string>("CURRENCY_MASTER", "CURRENCY", ref sOldValue, dsMasterData);
                                                }
                                                sColName = "Currency";
                                                break;
                                            // A change of parent is shown as the BOQ_ITEM_CODE of
                                            // the old and new parent rows in BOQ_ITEM_DTL, not as
                                            // their ids.
                                            case "BOQ_PARENT_ITEM_ID":
                                                sNewValue = oDsInput.Tables[0].Rows[0][sColName].ToString();
                                                sOldValue = oDsOldData.Tables[0].Rows[0][sColName].ToString();
                                                if (sNewValue != sOldValue)
                                                {
                                                    dsMasterData = new DataSet();
                                                    CSQLManager.MakeParm(ref dsMasterData, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, sNewValue, CEnumerator.DBManager.DBOperators.Equal);
                                                    oDBManager.GetFieldValue<string>("BOQ_ITEM_DTL", "BOQ_ITEM_CODE", ref sNewValue, dsMasterData);
                                                    dsMasterData = new DataSet();
                                                    CSQLManager.MakeParm(ref dsMasterData, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, sOldValue, CEnumerator.DBManager.DBOperators.Equal);
                                                    oDBManager.GetFieldValue<string>("BOQ_ITEM_DTL", "BOQ_ITEM_CODE", ref sOldValue, dsMasterData);
                                                }
                                                sColName = "Parent Header";
                                                break;
                                            case "IS_RATE_ONLY":
                                                sNewValue = oDsInput.Tables[sTableName].Rows[0][sColName].ToString();
                                                sOldValue = oDsOldData.Tables[sTableName].Rows[0][sColName].ToString();
                                                // Only the text "1" becomes "Yes". Every other
                                                // value, including an empty string, becomes "No".
                                                sNewValue = sNewValue == "1" ? "Yes" : "No";
                                                sOldValue = sOldValue == "1" ? "Yes" : "No";
                                                sColName = "Rate Only Item";
                                                break;
                                            default:
                                                // Columns not named in the inner switch keep their
                                                // database name as the audit label and their raw
                                                // text as the values.
                                                sNewValue = oDsInput.Tables[sTableName].Rows[0][sColName].ToString();
                                                sOldValue = oDsOldData.Tables[sTableName].Rows[0][sColName].ToString();
                                                switch (sColName)
                                                {
                                                    case "BOQ_ITEM_CODE":
                                                        sColName = "Item Code";
                                                        break;
                                                    case "BOQ_ITEM_DESCRIPTION":
                                                        sColName = "Item Description";
                                                        break;
                                                    case "QTY":
                                                        sColName = "Quantity";
                                                        // decimal.MinValue serves as a "no value" marker and
                                                        // is shown as "0". For example,
                                                        // "-79228162514264337593543950335" becomes "0". A
                                                        // non-empty value that is not numeric makes
                                                        // Convert.ToDecimal throw and ends the method
                                                        // through the catch.
                                                        sNewValue = (sNewValue.Length > 0 && Convert.ToDecimal(sNewValue) == decimal.MinValue) ? "0" : sNewValue;
                                                        sOldValue = (sOldValue.Length > 0 && Convert.ToDecimal(sOldValue) == decimal.MinValue) ? "0" : sOldValue;
                                                        break;
                                                    case "RATE":
                                                        sColName = "Rate without Tax";
                                                        break;
                                                    case "TAX_PERCENTAGE":
                                                        sColName = "Tax Percentage";
                                                        sNewValue = (sNewValue.Length > 0 && Convert.ToDecimal(sNewValue) == decimal.MinValue) ? "0" : sNewValue;
                                                        sOldValue = (sOldValue.Length > 0 && Convert.ToDecimal(sOldValue) == decimal.MinValue) ? "0" : sOldValue;
                                                        break;
                                                    case "TAX_AMOUNT":
                                                        sColName = "Tax Amount";
                                                        sNewValue = (sNewValue.Length > 0 && Convert.ToDecimal(sNewValue) == decimal.MinValue) ? "0" : sNewValue;
                                                        sOldValue = (sOldValue.Length > 0 && Convert.ToDecimal(sOldValue) == decimal.MinValue) ? "0" : sOldValue;
                                                        break;
                                                    case "ESTIMATED_RATE":
                                                        sColName = "Rate";
                                                        break;
                                                }
                                                break;
                                        }
                                    }
                                    // Decimal columns are compared as numbers, so "5.00" against
                                    // "5" is not audited. If double.TryParse fails, the value is
                                    // 0, so two unparsable values count as equal. All other types
                                    // are compared as strings.
                                    if (oDsOldData.Tables[sTableName].Columns.Contains(oDsInput.Tables[sTableName].Columns[iRowIndex].ColumnName) && oDsOldData.Tables[sTableName].Columns[oDsInput.Tables[sTableName].Columns[iRowIndex].ColumnName].DataType == typeof(decimal))
                                    {
                                        double.TryParse(sOldValue, out dblOldQty);
                                        double.TryParse(sNewValue, out dblNewQty);
                                        if (dblOldQty != dblNewQty)
                                        {
                                            oTools.AuditChange(sTableName, sColName, sOldValue, sNewValue, string.Empty);
                                        }
                                    }
                                    else if (sOldValue != sNewValue)
                                    {
                                        oTools.AuditChange(sTableName, sColName, sOldValue, sNewValue, string.Empty);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Each row of a non-detail table can produce at most one audit entry.
                            // Which path applies depends on the columns the table has (ORD_AREA_ID
                            // or RATE_TYPE_ID), not on its name.
                            for (int iRowIndex = 0; iRowIndex < oDsInput.Tables[sTableName].Rows.Count; iRowIndex++)
                            {
                                sExtraMsg = string.Empty;
                                // sOldValue is reset for each row so that the old quantity of a
                                // previous row does not carry over.
                                sOldValue = string.Empty;
                                if (oDsInput.Tables[sTableName].Columns.Contains("ORD_AREA_ID"))
                                {
                                    sValue = oDsInput.Tables[sTableName].Rows[iRowIndex]["ORD_AREA_ID"].ToString();
                                    dsMasterData = new DataSet();
                                    CSQLManager.MakeParm(ref dsMasterData, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.Integer, sValue, CEnumerator.DBManager.DBOperators.Equal);
                                    // sNewValue receives the AREA_CODE of the row's area and is
                                    // used as the display name in the label and the message.
                                    oDBManager.GetFieldValue<string>("ORDER_AREA", "AREA_CODE", ref sNewValue, dsMasterData);
                                    
                                    if (oDsOldData.Tables.Contains(sTableName))
                                    {
                                        // The old row is found by matching ORD_AREA_ID in a
                                        // DataTable.Select filter. If there is no match, sOldValue
                                        // stays empty, so any non-null new quantity counts as a
                                        // change.
                                        DataRow[] Dr = oDsOldData.Tables[sTableName].Select("ORD_AREA_ID = " + sValue);
                                        if (Dr!=null && Dr.Length>0)
                                        {
                                            sOldValue = Dr[0]["QTY"].ToString();
                                        }
                                    }
                                    // The quantities are compared as text. For example, an old QTY
                                    // of 10 and a new QTY of 12 for area X gives the label "Area
                                    // X" and the message "Area X with QTY:12".
                                    if (oDsInput.Tables[sTableName].Rows[iRowIndex]["QTY"] != DBNull.Value && sOldValue != oDsInput.Tables[sTableName].Rows[iRowIndex]["QTY"].ToString())
                                    {
                                        sColName = "Area " + sNewValue;
                                        sExtraMsg = "Area " + sNewValue + " with QTY:" + ((Convert.ToDecimal(oDsInput.Tables[sTableName].Rows[iRowIndex]["QTY"].ToString()) == decimal.MinValue) ? "0" : oDsInput.Tables[sTableName].Rows[iRowIndex]["QTY"].ToString());
                                    }
                                }
                                // No old rate is read on this path. sOldValue keeps whatever the
                                // area step set, which is empty for a table without ORD_AREA_ID.
                                if (oDsInput.Tables[sTableName].Columns.Contains("RATE_TYPE_ID"))
                                {
                                    sValue = oDsInput.Tables[sTableName].Rows[iRowIndex]["RATE_TYPE_ID"].ToString();
                                    dsMasterData = new DataSet();
                                    CSQLManager.MakeParm(ref dsMasterData, "RATE_TYPE_ID", CEnumerator.DBManager.DataTypes.Integer, sValue, CEnumerator.DBManager.DBOperators.Equal);
                                    oDBManager.GetFieldValue<string>("RATE_TYPE_MASTER", "RATE_TYPE_DESCRIPTION", ref sNewValue, dsMasterData);
                                    // A rate row is audited whenever BOQ_ITEM_RATE is not null,
                                    // whether or not it changed. A null rate leaves any area
                                    // message from the step above in place.
                                    if (oDsInput.Tables[sTableName].Rows[iRowIndex]["BOQ_ITEM_RATE"] != DBNull.Value)
                                    {
                                        sColName = "Rate Type " + sNewValue;

                                        // This replaces any area message for the same row.
                                        // sNewValue still holds the rate type description here.
                                        sExtraMsg = "Rate type " + sNewValue + " with Rate:" + ((Convert.ToDecimal(oDsInput.Tables[sTableName].Rows[iRowIndex]["BOQ_ITEM_RATE"].ToString()) == decimal.MinValue) ? "0" : oDsInput.Tables[sTableName].Rows[iRowIndex]["BOQ_ITEM_RATE"].ToString());

                                        // After the message is built, sNewValue is changed from
                                        // the rate type description to the rate itself, so
                                        // AuditChange receives the rate as the new value.
                                        sNewValue = ((Convert.ToDecimal(oDsInput.Tables[sTableName].Rows[iRowIndex]["BOQ_ITEM_RATE"].ToString()) == decimal.MinValue) ? "0" : oDsInput.Tables[sTableName].Rows[iRowIndex]["BOQ_ITEM_RATE"].ToString());
                                        if (oDsInput.Tables[sTableName].Rows[iRowIndex]["BOQ_ITEM_TAX_PERCENTAGE"] != DBNull.Value)
                                        {
                                            // The tax parts are appended only when they are
                                            // present. A full message looks like "Rate type X with
                                            // Rate:100 Tax %:5 Tax Amount:5", followed by the
                                            // operation word.
                                            sExtraMsg = sExtraMsg + " Tax %:" + ((Convert.ToDecimal(oDsInput.Tables[sTableName].Rows[iRowIndex]["BOQ_ITEM_TAX_PERCENTAGE"].ToString()) == decimal.MinValue) ? "0" : oDsInput.Tables[sTableName].Rows[iRowIndex]["BOQ_ITEM_TAX_PERCENTAGE"].ToString());
                                        }
                                        if (oDsInput.Tables[sTableName].Rows[iRowIndex]["BOQ_ITEM_TAX_AMOUNT"] != DBNull.Value)
                                        {
                                            sExtraMsg = sExtraMsg + " Tax Amount:" + ((Convert.ToDecimal(oDsInput.Tables[sTableName].Rows[iRowIndex]["BOQ_ITEM_TAX_AMOUNT"].ToString()) == decimal.MinValue) ? "0" : oDsInput.Tables[sTableName].Rows[iRowIndex]["BOQ_ITEM_TAX_AMOUNT"].ToString());
                                        }
                                    }
                                }
                                // Only rows that built a message are audited. OPERATION_ID 0, 1
                                // and 2 add "Added.", "Updated." and "Removed.". Any other number
                                // adds nothing, and a non-numeric value throws into the catch.
                                if (sExtraMsg.Length > 0)
                                {
                                    switch (Convert.ToInt32(oDsInput.Tables[sTableName].Rows[iRowIndex]["OPERATION_ID"].ToString()))
                                    {
                                        case 0:
                                            sExtraMsg = sExtraMsg + " Added.";
                                            break;
                                        case 1:
                                            sExtraMsg = sExtraMsg + " Updated.";
                                            break;
                                        case 2:
                                            sExtraMsg = sExtraMsg + " Removed.";
                                            break;
                                        default:
                                            break;
                                    }
                                    // For area rows, sNewValue here is the area code, not the
                                    // quantity. The quantity appears only in sExtraMsg.
                                    oTools.AuditChange(sTableName, sColName, sOldValue, sNewValue, sExtraMsg);
                                }
                            }
                        }
                    }
                }
                // Successful is also returned when the status list does not ask for an update and
                // nothing was compared.
                eRetCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception Ex)
            {
                oErrorInfo = new List<string>();
                oErrorInfo.Add(Ex.Message);
                // eRetCode still holds its initial ErrorOccurred, so the method reports failure
                // after an exception.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILL_OF_QUANTITY, 1, oErrorInfo));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OutMethod);
                oDiagnostics = null;
                oErrorInfo = null;
                oTools = null;
                oDBManager = null;
                dsMasterData = null;
            }
            return eRetCode;
        }

        /// <summary>
        /// Builds the DataSet that ManageLog reads. The item details become BOQ_ITEM_DETAILS and
        /// are added first, so they are Tables[0]. Area quantities become BOQ_ITEM_AREA_QTY and
        /// rate split-ups become BOQ_ITEM_RATESPLITUP. A null part, or a null table from
        /// CreateDataTable, is skipped. After an exception, the tables added so far are returned,
        /// and a null obq gives an empty DataSet.
        /// </summary>
        private DataSet ConvertInputData(BOQItem obq)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oErrorInfo = null;
            DataSet oReturnDS = new DataSet();
            try
            {
                DataTable oTable;
                if (obq.boqItemDetails != null)
                {
                    oTable = CUtility.CreateDataTable(obq.boqItemDetails);
                    if (oTable != null)
                    {
                        // ManageLog's column-by-column comparison applies only to a table with
                        // exactly this name, and it reads only the first row.
                        oTable.TableName = "BOQ_ITEM_DETAILS";
                        oReturnDS.Tables.Add(oTable);
                    }
                }
                if (obq.boqItemAreaQuantity != null)
                {
                    oTable = CUtility.CreateDataTable(obq.boqItemAreaQuantity.AsEnumerable());
                    if (oTable != null)
                    {
                        oTable.TableName = "BOQ_ITEM_AREA_QTY";
                        oReturnDS.Tables.Add(oTable);
                    }
                }

                if (obq.boqItemRateSplitUp != null)
                {
                    oTable = CUtility.CreateDataTable(obq.boqItemRateSplitUp.AsEnumerable());
                    if (oTable != null)
                    {
                        oTable.TableName = "BOQ_ITEM_RATESPLITUP";
                        oReturnDS.Tables.Add(oTable);
                    }
                }
            }
            catch (Exception Ex)
            {
                oErrorInfo = new List<string>();
                oErrorInfo.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILL_OF_QUANTITY, 1, oErrorInfo));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OutMethod);
                oDiagnostics = null;
                oErrorInfo = null;
            }
            return oReturnDS;
        }
        #region ReorderBOQItems

        /// <summary>
        /// Returns the deleted items first, in descending LEVEL order from the RemovedBOQItems
        /// query, followed by all non-deleted items in their input order. For example, A (delete,
        /// level 1), B (delete, level 2) and C (update) come back as B, A, C. A deleted item that
        /// the query does not return is left out. An empty or null list throws inside the try, and
        /// an empty list is returned.
        /// </summary>
        public List<BOQItem> ReOrderBOQItems(List<BOQItem> obOQItems)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBM = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            List<BOQItem> oBOQReOrder = new List<BOQItem>();
            List<String> olstParams = null;//List of parameters passed to SQL Query
            List<string> oErrorInfo = null;//To store the error in exception
            DataSet odsItemDetails = new DataSet();
            string eCmdCode = string.Empty;
            try
            {
                // Builds the extra filter from the ids of the deleted items. For example, ids 7
                // and 9 give " AND BID.BOQ_ITEM_ID IN(7,9)". Without deletes, the string ends in
                // "IN()", but the query is then not run.
                eCmdCode = " AND BID.BOQ_ITEM_ID IN(" + string.Join(",", obOQItems.Where(x => x.boqItemDetails.OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.DELETE).Select(b => b.boqItemDetails.BOQ_ITEM_ID).ToList().ToArray()) + ")";
                olstParams = new List<string>();
                olstParams.Add(eCmdCode);
                // The bill id is taken from the first item only, so all items are expected to
                // belong to the same bill.
                olstParams.Add(obOQItems[0].boqItemDetails.BOQ_ID.Value.ToString());
                olstParams.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));

                // The database is queried only when at least one item is marked DELETE. Otherwise
                // odsItemDetails is null and the input is returned unchanged.
                odsItemDetails = obOQItems.Any(x => x.boqItemDetails.OPERATION_ID == (int)CEnumerator.BillOfQuantity.Operations.DELETE) ? oDBM.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BILL_OF_QUANTITY, (int)CEnumerator.BillOfQuantity.Queries.RemovedBOQItems, olstParams)) : null;

                if (odsItemDetails != null && odsItemDetails.Tables.Count > 0 && odsItemDetails.Tables[0].Rows.Count > 0)
                {
                    // Rows with a higher LEVEL come first, which sets the order in which the
                    // deleted items are appended.
                    DataRow[] dwOrder = odsItemDetails.Tables[0].Select().OrderByDescending(u => u["LEVEL"]).ToArray();

                    if (dwOrder != null && dwOrder.Length > 0)
                    {
                        for (int i = 0; i < dwOrder.Length; i++)
                        {
                            // Each returned row appends every input item with the same
                            // BOQ_ITEM_ID, so duplicate ids in the input or in the result are
                            // appended more than once.
                            oBOQReOrder.AddRange(obOQItems.Where(x => x.boqItemDetails.BOQ_ITEM_ID.Value == Convert.ToInt32(dwOrder[i]["BOQ_ITEM_ID"].ToString())));
                        }
                    }
                }
                if (oBOQReOrder != null && oBOQReOrder.Count > 0)
                {
                    oBOQReOrder.AddRange(obOQItems.Where(x => x.boqItemDetails.OPERATION_ID != (int)CEnumerator.BillOfQuantity.Operations.DELETE).ToList());
                }
                else
                {
                    // Without matched deletes, the caller's own list instance is returned, not a
                    // copy.
                    oBOQReOrder = obOQItems;
                }
            }
            catch (Exception Ex)
            {
                oErrorInfo = new List<string>();
                oErrorInfo.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BILL_OF_QUANTITY, 1, oErrorInfo));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OutMethod);
                oDiagnostics = null;
                oErrorInfo = null;
            }
            return oBOQReOrder;
        }
        #endregion
    }

}
