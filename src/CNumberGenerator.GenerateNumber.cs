/*
 * Builds a generated number for one template by filling each block's value in the caller's
 * INPUT_BLOCK_DETAILS table and then having ConstructNumber assemble the result. Block definitions
 * and block links are loaded for the template. Values come from the caller, from manual defaults,
 * from GetWrenchValues or from GetNextAutoNumber, and new auto values are queued as
 * NGEN_AUTO_VALUE inserts that run after the loop. The assembled number is checked against a
 * length limit chosen by the template's module, and is recorded in NGEN_NUMBER_DETAILS when it is
 * not already known. When IsNumberAlreadyUsed reports a clash, the number is marked used and the
 * method calls itself again, limited by the shared iRecursiveCount field. oDsInput is changed in
 * place, and the accepted number ends up in INPUT_MAIN.GEN_NO; failures come back as a ReturnCode,
 * usually with a message in moBaton.Messages.
 */
#region NAMESPACES
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
#endregion

namespace PelvaNix
{
    public partial class CNumberGenerator
    {
        /// <summary>
        /// iBulkCounter and iStartSerialNo are only handed on to GetNextAutoNumber. The retry call
        /// near the end passes iBulkCounter, but lets iStartSerialNo fall back to -1.
        /// </summary>
        public CEnumerator.ReturnCode GenerateNumber(ref DataSet oDsInput, int iBulkCounter = 0, int iStartSerialNo = -1)
        {
            // The diagnostics object brackets the call with ENTRY here and EXIT in the finally
            // block, so every early return and every caught exception still logs the exit.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            CTools oTool = new CTools(ref moBaton);
            // Starts as success and is only overwritten on failure. The final return reads this
            // variable, so a code set without returning (after GetWrenchValues, or by the empty
            // GEN_NO check) becomes the method's result.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.EXECUTED_SUCCESSFULLY;

            DataSet odsBlockDetails = null;
            DataSet odsReserve = null;
            DataSet odsPset = null;
            DataSet odsFetch = null;
            DataRow[] oaRows = null;
            DataRow[] oaValue = null;
            DataRow[] oaDependentValue = null;
            DataRow oDR = null;

            List<string> osSQL = null;
            List<string> osParams = null;

            // Holds insert statements for new NGEN_AUTO_VALUE rows, one per auto-numbered block
            // whose bIsFirstTime comes back false; they all run together after the block loop.
            List<string> osRetSQL = new List<string>();
            // Holds the update statements built when bIsFirstTime is true. They run only if the
            // constructed number is found already flagged IS_USED, and the list is later replaced
            // by the final mark-as-used statement.
            List<string> osSQLNonExc = new List<string>();

            string sNumber = string.Empty;
            string sWrenchNo = string.Empty;
            string sNumberNew = string.Empty;
            string sTemp = string.Empty;
            string sWrenchBlocks = string.Empty;
            string sQuery = string.Empty;
            string sCurrDate = string.Empty;
            int iTemplateID = -1;
            int iBlockId = -1;
            int iIndependent = -1;
            int iNGenAutoID = -1;
            int iType = -1;
            int iDpndentCntr = 1;
            int iObjectType = -1;
            // Filled by GetNextAutoNumber for each auto-numbered block. False leads to a queued
            // NGEN_AUTO_VALUE insert; true leads to a deferred IS_USED update instead.
            bool bIsFirstTime = false;
            int iUnusedLimit = -1;
            int iLimit = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                if (oDsInput == null || oDsInput.Tables.Count <= 0 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !oDsInput.Tables.Contains("INPUT_BLOCK_DETAILS") || oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count < 1)
                {
                    // Every validation failure follows this pattern: a message is added to
                    // moBaton.Messages, and INVALID_PARAMETER_VALUE is returned before anything
                    // further is read or written. The message number tells which check failed.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                    return iRetVal;
                }

                // A DBNull TEMPLATE_ID becomes an empty string and fails this parse. A missing
                // TEMPLATE_ID column throws instead and ends in the catch block as UNKOWN_ERROR.
                if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), out iTemplateID))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                    return iRetVal;
                }

                // Zero is accepted; only negative ids are rejected, and they get their own
                // message, 26.
                if (iTemplateID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                    return iRetVal;
                }
                // The return value is ignored, so a missing or non-numeric CONSIDER_UNUSED_NUMBER
                // is not rejected. int.TryParse leaves iUnusedLimit at 0 in that case, not at its
                // initial -1.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSIDER_UNUSED_NUMBER"].ToString(), out iUnusedLimit);
                osSQL = new List<string>();
                osParams = new List<string>();
                osParams.Add(iTemplateID.ToString());
                // Queries 7 and 8 both take only the template id and are fetched in one GetData
                // call. The code treats the first result table as block definitions and the second
                // as the links between blocks.
                osSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.NGEN, 7, osParams));
                osSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.NGEN, 8, osParams));
                oDB = new CDBManager(ref moBaton);
                odsBlockDetails = new DataSet();
                //Getting Block Details
                odsBlockDetails = oDB.GetData(osSQL, false);

                // Fewer than two result tables stops generation before any input row is touched.
                if (odsBlockDetails == null || odsBlockDetails.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                    return iRetVal;
                }
                // The rest of this method addresses the two tables by these names, so the renaming
                // must happen before the loop.
                odsBlockDetails.Tables[0].TableName = "BLOCK_DETAILS";
                odsBlockDetails.Tables[1].TableName = "BLOCK_LINKS";
                // DEPENDENT_BLOCK_VALUE is a working column. The loop copies each dependency's
                // current input value into it before the link rows are passed to GetWrenchValues
                // or GetNextAutoNumber.
                if (!odsBlockDetails.Tables["BLOCK_LINKS"].Columns.Contains("DEPENDENT_BLOCK_VALUE"))
                {
                    odsBlockDetails.Tables["BLOCK_LINKS"].Columns.Add("DEPENDENT_BLOCK_VALUE", typeof(string));
                }
                //If its not a Pre defined or Auto Generate or Date or manual we need not worry about those as the user will
                //send the value from UI

                //Validate the input sent from UI If user sent it for not Auto Generated , Wrench and Pre Defined we can
                //use the value sent from UI.
                for (int iCntr = 0; iCntr < odsBlockDetails.Tables["BLOCK_DETAILS"].Rows.Count; iCntr++)
                {
                    // Blocks are handled in the order query 7 returns them. Dependent values are
                    // looked up in INPUT_BLOCK_DETAILS as it stands at that moment, so a
                    // dependency must already have a row there, either from the caller or from an
                    // earlier block in this order; otherwise the run stops with message 35.
                    sNumber = string.Empty;
                    // BLOCK_TYPE is upper-cased before comparing, so any casing matches. LOV
                    // blocks need a non-empty value from the caller that is no longer than LENGTH;
                    // for example, LENGTH 3 accepts ABC but rejects ABCD with message 40.
                    if (odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_TYPE"].ToString().ToUpper() == "LOV")
                    {
                        // Select uses BLOCK_ID as a DataTable filter expression. If the caller
                        // sent several rows for one block, only the first match is checked.
                        oaRows = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Select("BLOCK_ID=" + odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString() + "");
                        if (oaRows == null || oaRows.Length == 0 || System.DBNull.Value.Equals(oaRows[0]["BLOCK_VALUE"]) || (oaRows[0]["BLOCK_VALUE"].ToString().Length == 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 27, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                            return iRetVal;
                        }
                        // LENGTH goes through Convert.ToInt32, so an empty or non-numeric LENGTH
                        // throws and is reported by the catch block rather than by a message here.
                        if (oaRows[0]["BLOCK_VALUE"].ToString().Length > Convert.ToInt32(odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["LENGTH"].ToString()))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 40, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                            return iRetVal;
                        }
                    }
                    else if (odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_TYPE"].ToString().ToUpper() == "DATE")
                    {
                        // DATE blocks only need a non-empty value from the caller. Unlike LOV and
                        // MANUAL, no length check is applied to them here.
                        oaRows = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Select("BLOCK_ID=" + odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString() + "");
                        if (oaRows == null || oaRows.Length == 0 || System.DBNull.Value.Equals(oaRows[0]["BLOCK_VALUE"]) || (oaRows[0]["BLOCK_VALUE"].ToString().Length == 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 28, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                            return iRetVal;
                        }
                    }
                    else if (odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_TYPE"].ToString().ToUpper() == "MANUAL")
                    {
                        // MANUAL blocks keep the caller's value when it is present. Otherwise
                        // DEFAULT_VALUE from the block definition is written into
                        // INPUT_BLOCK_DETAILS, so ConstructNumber and the caller both see the
                        // default.
                        oaRows = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Select("BLOCK_ID=" + odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString() + "");
                        if (oaRows == null || oaRows.Length == 0 || System.DBNull.Value.Equals(oaRows[0]["BLOCK_VALUE"]) || (oaRows[0]["BLOCK_VALUE"].ToString().Length == 0))
                        {
                            // Having neither a caller value nor a default is the only MANUAL
                            // failure that comes before the length check; it is reported with
                            // message 29.
                            if (System.DBNull.Value.Equals(odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["DEFAULT_VALUE"]) || (odsBlockDetails.Tables
                                ["BLOCK_DETAILS"].Rows[iCntr]["DEFAULT_VALUE"].ToString().Length == 0))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 29, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                                return iRetVal;
                            }
                            //If it is manual and the user has not sent the value and the default value is defined we need to use the default value
                            //and send that back as the number we have computed.
                            if (oaRows == null || oaRows.Length == 0)
                            {
                                //Add
                                oDR = null;
                                // No input row exists for this block, so one is created.
                                // PROCESS_ID is copied from INPUT_MAIN row 0, and AcceptChanges
                                // commits the whole input DataSet.
                                oDR = oDsInput.Tables["INPUT_BLOCK_DETAILS"].NewRow();
                                oDR["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                                oDR["BLOCK_ID"] = odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString();
                                oDR["BLOCK_VALUE"] = odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["DEFAULT_VALUE"].ToString();
                                oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(oDR);
                                oDsInput.AcceptChanges();
                            }
                            else
                            {
                                //Update
                                for (int iDRCntr = 0; iDRCntr < oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count; iDRCntr++)
                                {
                                    // A row exists but its value is empty or DBNull. The first row
                                    // whose BLOCK_ID matches as a string receives the default.
                                    if (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_ID"].ToString() == odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString())
                                    {
                                        oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_VALUE"] = odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["DEFAULT_VALUE"];
                                        break;
                                    }
                                }
                            }

                        }

                        // The length check applies to whichever value ended up in the input,
                        // supplied or defaulted. For example, a five-character DEFAULT_VALUE
                        // against LENGTH 4 fails with message 40.
                        for (int iDRCntr = 0; iDRCntr < oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count; iDRCntr++)
                        {
                            if (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_ID"].ToString() == odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString())
                            {
                                if (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_VALUE"].ToString().Length > Convert.ToInt32(odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["LENGTH"].ToString()))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 40, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                    iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                                    return iRetVal;
                                }
                                break;
                            }
                        }
                    }
                    // Cleared for each block, so a block of another type never carries link rows
                    // over from the previous block.
                    oaDependentValue = null;
                    //Get the Dependent values and update the block links odsBlockDetails with the dependent Block value, if auto generated.
                    if (odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_TYPE"].ToString().ToUpper() == "AUTOGENERATE" || odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["DATA_TYPE"].ToString().ToUpper() == "PRE-DEFINED" || odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_TYPE"].ToString().ToUpper() == "WRENCH")
                    {

                        // Link rows name the blocks this block depends on. They belong to
                        // odsBlockDetails, so the values copied into them also stay in the DataSet
                        // that ConstructNumber later receives.
                        oaDependentValue = odsBlockDetails.Tables["BLOCK_LINKS"].Select("BLOCK_ID=" + odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString());
                        if (oaDependentValue != null || oaDependentValue.Length != 0)
                        {
                            for (int iDepCntr = 0; iDepCntr < oaDependentValue.Length; iDepCntr++)
                            {
                                // A dependency with no input row stops generation with message 35.
                                // An input row with an empty value passes and is copied as it is.
                                oaValue = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Select("BLOCK_ID=" + oaDependentValue[iDepCntr]["DEPENDENT_BLOCK_ID"].ToString());
                                //Validate the values Sent via UI
                                if (oaValue == null || oaValue.Length == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 35, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                    iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                                    return iRetVal;
                                }
                                oaDependentValue[iDepCntr]["DEPENDENT_BLOCK_VALUE"] = oaValue[0]["BLOCK_VALUE"];
                            }
                        }
                    }
                    // WRENCH blocks keep a value supplied by the caller. Otherwise GetWrenchValues
                    // computes one from the block's IS_INDEPENDENT flag, its DEPENDENT_QUERY and
                    // the dependent values gathered above.
                    if (odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_TYPE"].ToString().ToUpper() == "WRENCH")
                    {
                        /* It may be possible that the user has sent the value in the Input for this. If so don't do anything.
                         * If Not then we need to construct the values of the given block from the Wrench Numbers.
                        */
                        oaRows = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Select("BLOCK_ID=" + odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString() + "");
                        if (oaRows == null || oaRows.Length == 0 || System.DBNull.Value.Equals(oaRows[0]["BLOCK_VALUE"]) || (oaRows[0]["BLOCK_VALUE"].ToString().Length == 0))
                        {
                            iBlockId = -1;
                            iIndependent = -1;
                            sQuery = string.Empty;
                            iBlockId = Convert.ToInt32(odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString());
                            iIndependent = Convert.ToInt32(odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["IS_INDEPENDENT"].ToString());
                            sQuery = odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["DEPENDENT_QUERY"].ToString();
                            sNumber = string.Empty;
                            // A failed call only records IMPROPER_PATH and does not return. The
                            // run stops here only when no number came back, and then message 32
                            // replaces that code with INVALID_PARAMETER_VALUE.
                            if (GetWrenchValues(iTemplateID, iBlockId, iIndependent, sQuery, oaDependentValue, ref sNumber, ref odsFetch) != CEnumerator.ReturnCode.EXECUTED_SUCCESSFULLY)
                                iRetVal = CEnumerator.ReturnCode.IMPROPER_PATH;
                            if (sNumber == string.Empty)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 32, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                                return iRetVal;
                            }
                            // oaRows was selected before the call. With no row, a new row is
                            // added; with an existing empty row, the first row with this BLOCK_ID
                            // is overwritten.
                            if (oaRows == null || oaRows.Length == 0)
                            {
                                //Add it to the list...
                                oDR = null;
                                oDR = oDsInput.Tables["INPUT_BLOCK_DETAILS"].NewRow();
                                oDR["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                                oDR["BLOCK_ID"] = iBlockId;
                                oDR["BLOCK_VALUE"] = sNumber;
                                oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(oDR);
                                oDsInput.AcceptChanges();
                            }
                            else
                            {
                                //Update
                                for (int iDRCntr = 0; iDRCntr < oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count; iDRCntr++)
                                {
                                    if (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_ID"].ToString() == iBlockId.ToString())
                                    {
                                        oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_VALUE"] = sNumber;
                                        break;
                                    }
                                }
                            }
                        }
                        // The length check runs for both supplied and computed WRENCH values.
                        for (int iDRCntr = 0; iDRCntr < oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count; iDRCntr++)
                        {
                            if (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_ID"].ToString() == odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString())
                            {
                                if (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_VALUE"].ToString().Length > Convert.ToInt32(odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["LENGTH"].ToString()))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 40, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                    iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                                    return iRetVal;
                                }
                                break;
                            }
                        }

                    }
                    // AUTOGENERATE blocks, and any block whose DATA_TYPE is PRE-DEFINED, always
                    // draw a new value from GetNextAutoNumber, even when the caller already sent
                    // one.
                    if (odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_TYPE"].ToString().ToUpper() == "AUTOGENERATE" || odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["DATA_TYPE"].ToString().ToUpper() == "PRE-DEFINED")
                    {
                        // Starts at 0 for each block and is filled by GetNextAutoNumber. It is
                        // later stored as BLOCK_RESERVE_ID, or passed into the deferred IS_USED
                        // update.
                        iNGenAutoID = 0;
                        oaRows = null;
                        oaRows = oDsInput.Tables["INPUT_BLOCK_DETAILS"].Select("BLOCK_ID=" + odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString() + "");
                        iBlockId = Convert.ToInt32(odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString());
                        sNumber = string.Empty;
                        // The current block id also reaches GetNextAutoNumber through INPUT_MAIN
                        // row 0. The column is added on first use and remains in the caller's
                        // DataSet afterwards.
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BLOCK_ID"))
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add("BLOCK_ID", typeof(Int32));
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_ID"] = iBlockId;
                        // Unlike the GetWrenchValues call, a failure here returns IMPROPER_PATH at
                        // once, before any reservation statement for this block is prepared.
                        if (GetNextAutoNumber(iTemplateID, iBlockId, iIndependent, oaDependentValue, ref sNumber, oDsInput, ref iNGenAutoID, ref bIsFirstTime,
                            iBulkCounter, iUnusedLimit, iStartSerialNo) != CEnumerator.ReturnCode.EXECUTED_SUCCESSFULLY)
                        {
                            iRetVal = CEnumerator.ReturnCode.IMPROPER_PATH;
                            return iRetVal;
                        }
                        if (sNumber == string.Empty)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 32, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                            return iRetVal;
                        }
                        //If it is a pre-defined number we need to get the number and convert ot to a predefined number
                        if (odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["DATA_TYPE"].ToString().ToUpper() == "PRE-DEFINED")
                        {
                            // A non-numeric sNumber parses to 0. sNumber keeps the raw value,
                            // which is what goes into NGEN_AUTO_VALUE.VALUE, while the converted
                            // sNumberNew is what the input row receives.
                            int.TryParse(sNumber, out iLimit);
                            GetPredefinedNumber(iLimit, ref sNumberNew);
                        }
                        // The input row is added or overwritten with the converted value for
                        // PRE-DEFINED blocks and with the raw value for all others.
                        if (oaRows == null || oaRows.Length == 0)
                        {
                            //Add it to the list...
                            oDR = null;
                            oDR = oDsInput.Tables["INPUT_BLOCK_DETAILS"].NewRow();
                            oDR["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                            oDR["BLOCK_ID"] = odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"];
                            if (odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["DATA_TYPE"].ToString().ToUpper() == "PRE-DEFINED")
                                oDR["BLOCK_VALUE"] = sNumberNew;
                            else
                                oDR["BLOCK_VALUE"] = sNumber;
                            oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Add(oDR);
                            oDsInput.AcceptChanges();
                        }
                        else
                        {
                            //Update
                            for (int iDRCntr = 0; iDRCntr < oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count; iDRCntr++)
                            {
                                if (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_ID"].ToString() == odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString())
                                {
                                    if (odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["DATA_TYPE"].ToString().ToUpper() == "PRE-DEFINED")
                                        oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_VALUE"] = sNumberNew;
                                    else
                                        oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_VALUE"] = sNumber;
                                    break;
                                }
                            }
                        }

                        // Blocks with DATA_TYPE PRE-DEFINED skip this check. For the others the
                        // stored value is measured, so for example 10000 against LENGTH 4 fails
                        // with message 40.
                        for (int iDRCntr = 0; iDRCntr < oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows.Count; iDRCntr++)
                        {
                            if (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_ID"].ToString() == odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString()
                                && odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["DATA_TYPE"].ToString().ToUpper() != "PRE-DEFINED")
                            {
                                if (oDsInput.Tables["INPUT_BLOCK_DETAILS"].Rows[iDRCntr]["BLOCK_VALUE"].ToString().Length > Convert.ToInt32(odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["LENGTH"].ToString()))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 40, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                    iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                                    return iRetVal;
                                }
                                break;
                            }
                        }
                        // sTemp builds this block's dependent-value filter and must start empty
                        // for each block. sNumberNew is cleared so a later block never reuses this
                        // block's conversion.
                        sTemp = string.Empty;
                        sWrenchBlocks = string.Empty;
                        sNumberNew = string.Empty;

                        // When bIsFirstTime is false, a new NGEN_AUTO_VALUE row is prepared. It
                        // holds a fresh NGEN_AUTO_ID from GetNextId, the template and block ids,
                        // iNGenAutoID as BLOCK_RESERVE_ID, and the raw sNumber as VALUE.
                        if (!bIsFirstTime)
                        {
                            iType = GetNextId(CEnumerator.NumberGenerator.Identifiers.NGEN_AUTO_ID, 1);
                            odsReserve = new DataSet();
                            CSQLManager.MakeParm(ref odsReserve, "NGEN_AUTO_ID", CEnumerator.DBManager.DataTypes.NUMBER, iType.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref odsReserve, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iTemplateID.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref odsReserve, "BLOCK_ID", CEnumerator.DBManager.DataTypes.NUMBER, odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref odsReserve, "BLOCK_RESERVE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iNGenAutoID.ToString(),
                                CEnumerator.DBManager.DBOperators.EQUALS);
                            CSQLManager.MakeParm(ref odsReserve, "VALUE", CEnumerator.DBManager.DataTypes.VARCHAR2, sNumber, CEnumerator.DBManager.DBOperators.EQUALS);
                        }
                        // Dependencies are numbered from 1 in link-row order. The same n is used
                        // for the DEPENDENT_BLOCK_VALUE_n and DEPENDENT_BLOCK_ID_n insert columns
                        // and in the sTemp filter, so position n means the same dependency in
                        // both.
                        iDpndentCntr = 1;
                        for (int iDpndentValuesCntr = 0; iDpndentValuesCntr < oaDependentValue.Length; iDpndentValuesCntr++)
                        {
                            //Since we need to insert the dependent value details in prepare stmts we can't have quotes in single mode.
                            //Quotes inside the value are doubled so that the value stays a single literal.
                            string sDpndentLiteral = oaDependentValue[iDpndentValuesCntr]["DEPENDENT_BLOCK_VALUE"].ToString().Trim()
                                .Replace("*_NCS_SINGLE_QUOTES_*", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*")
                                .Replace("'", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*");
                            // Existing markers are doubled before quotes are turned into doubled
                            // markers; done in the reverse order, the markers made from quotes
                            // would be doubled again. For example, the values AB and O'K give "
                            // AND
                            // DEPENDENT_BLOCK_VALUE_1=*_NCS_SINGLE_QUOTES_*AB*_NCS_SINGLE_QUOTES_*
                            // AND
                            // DEPENDENT_BLOCK_VALUE_2=*_NCS_SINGLE_QUOTES_*O*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*K*_NCS_SINGLE_QUOTES_*".
                            sTemp = sTemp + " AND DEPENDENT_BLOCK_VALUE_" + iDpndentCntr + "=*_NCS_SINGLE_QUOTES_*" + sDpndentLiteral + "*_NCS_SINGLE_QUOTES_*";
                            // The insert parameters receive the trimmed value without escaping;
                            // only the sTemp filter text is escaped.
                            if (!bIsFirstTime)
                            {
                                CSQLManager.MakeParm(ref odsReserve, "DEPENDENT_BLOCK_VALUE_" + iDpndentCntr, CEnumerator.DBManager.DataTypes.VARCHAR2, Convert.ToString(oaDependentValue[iDpndentValuesCntr]["DEPENDENT_BLOCK_VALUE"]).Trim(),
                                    CEnumerator.DBManager.DBOperators.EQUALS);
                                CSQLManager.MakeParm(ref odsReserve, "DEPENDENT_BLOCK_ID_" + iDpndentCntr, CEnumerator.DBManager.DataTypes.NUMBER, oaDependentValue[iDpndentValuesCntr]["DEPENDENT_BLOCK_ID"].ToString(),
                                    CEnumerator.DBManager.DBOperators.EQUALS);
                            }
                            iDpndentCntr++;
                        }

                        if (!bIsFirstTime)
                            osRetSQL.Add(CSQLManager.GetSQL("NGEN_AUTO_VALUE", odsReserve));
                        else
                        {
                            // When bIsFirstTime is true, nothing is inserted. Statement 1012 is
                            // built instead from a SET clause with IS_USED 1, the template id,
                            // block id, iNGenAutoID, and sTemp extended with IS_USED <> 1, and it
                            // is held back in osSQLNonExc.
                            odsReserve = new DataSet();
                            CSQLManager.MakeParm(ref odsReserve, "IS_USED", CEnumerator.DBManager.DataTypes.NUMBER, "1", CEnumerator.DBManager.DBOperators.EQUALS);
                            sTemp = sTemp + " AND IS_USED <> 1";
                            osParams = new List<string>();
                            osParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsReserve));
                            osParams.Add(iTemplateID.ToString());
                            osParams.Add(odsBlockDetails.Tables["BLOCK_DETAILS"].Rows[iCntr]["BLOCK_ID"].ToString());
                            osParams.Add(iNGenAutoID.ToString());
                            osParams.Add(sTemp);
                            osSQLNonExc.Add(CSQLManager.GetSQL(CEnumerator.Modules.NGEN, 1012, osParams));
                        }
                    }
                }
                // The queued inserts run in one ExecuteSQL call after every block has been filled,
                // so a validation failure inside the loop returns before any of them is written.
                if (osRetSQL.Count > 0)
                {
                    if (oDB.ExecuteSQL(osRetSQL) != CEnumerator.ReturnCode.EXECUTED_SUCCESSFULLY)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                        iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                        return iRetVal;
                    }
                }

                //Start constructing the number by fetching the values (the block values are in INPUT_BLOCK_DETAILS; ConstructNumber appends to sNumber)
                sNumber = string.Empty;
                // ConstructNumber builds the number from the block definitions and the filled
                // input. It also returns the two values stored below as WRENCH_GEN_NO and
                // WRENCH_BLOCK_ID.
                if (ConstructNumber(odsBlockDetails, oDsInput, ref sNumber, ref sWrenchNo, ref sWrenchBlocks) != CEnumerator.ReturnCode.EXECUTED_SUCCESSFULLY)
                {
                    iRetVal = CEnumerator.ReturnCode.IMPROPER_PATH;
                    return iRetVal;
                }

                odsReserve = new DataSet();
                CSQLManager.MakeParm(ref odsReserve, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iTemplateID.ToString(),
                    CEnumerator.DBManager.DBOperators.EQUALS);
                // The template's MODULE_ID chooses the length limit below. If GetFieldValue leaves
                // the variable unchanged, it stays at -1 and the 100-character limit applies.
                oDB.GetFieldValue<Int32>("NGEN_TEMPLATE_MASTER", "MODULE_ID", ref iObjectType, odsReserve);

                // Module 90 allows up to 115 characters and every other module up to 100. For
                // example, a 110-character number passes for module 90 but fails with message 51
                // for any other.
                if (iObjectType == 90 && sNumber.Length > 115)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 51, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                    return iRetVal;
                }
                else if (iObjectType != 90 && sNumber.Length > 100)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 51, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                    return iRetVal;
                }

                //Check if the Constructed Number is Already there in the Database
                osParams = new List<string>();
                osParams.Add(iTemplateID.ToString());
                osParams.Add(sNumber);
                // Query 13 looks up the number by template id and number text. Its result decides
                // between the path for an already-known number and recording a new row.
                sQuery = CSQLManager.GetSQL(CEnumerator.Modules.NGEN, 13, osParams);
                odsPset = new DataSet();
                odsPset = oDB.GetData(sQuery, false);
                if (odsPset != null && odsPset.Tables.Count > 0 && odsPset.Tables[0].Rows.Count > 0)
                {
                    // A known number already flagged IS_USED 1 runs the deferred 1012 updates,
                    // then checks the retry count without raising it. A known number not yet
                    // flagged falls through without any write here.
                    if (odsPset.Tables[0].Rows[0]["IS_USED"].ToString() == "1")
                    {
                        if (osSQLNonExc.Count > 0)
                        {
                            if (oDB.ExecuteSQL(osSQLNonExc) != CEnumerator.ReturnCode.EXECUTED_SUCCESSFULLY)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                                return iRetVal;
                            }
                            // iRecursiveCount is a field shared along the whole retry chain. This
                            // check stops the run only once 25 retries have already been counted.
                            if (iRecursiveCount >= 25)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 33, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                                return iRetVal;
                            }
                        }
                        else
                        {
                            if (iRecursiveCount >= 25)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 33, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                                iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                                return iRetVal;
                            }
                        }
                    }
                }
                else
                {
                    // A new number is recorded in NGEN_NUMBER_DETAILS with the template, the
                    // number, the login name, the current date from CTools, the two values from
                    // ConstructNumber, and the module id as OBJECT_TYPE.
                    odsReserve = new DataSet();
                    sCurrDate = oTool.GetDate(CEnumerator.TimeAccuracy.DATE, false, CEnumerator.Utilities.CustomDateFormat.NONE);
                    CSQLManager.MakeParm(ref odsReserve, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, iTemplateID.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref odsReserve, "GEN_NO", CEnumerator.DBManager.DataTypes.VARCHAR2, sNumber,
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref odsReserve, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR2, moBaton.msLoginName,
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref odsReserve, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, sCurrDate,
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref odsReserve, "WRENCH_GEN_NO", CEnumerator.DBManager.DataTypes.VARCHAR2, sWrenchNo,
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref odsReserve, "WRENCH_BLOCK_ID", CEnumerator.DBManager.DataTypes.VARCHAR2, sWrenchBlocks,
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref odsReserve, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, iObjectType.ToString(),
                        CEnumerator.DBManager.DBOperators.EQUALS);
                    osRetSQL = new List<string>();
                    osRetSQL.Add(CSQLManager.GetSQL("NGEN_NUMBER_DETAILS", odsReserve));
                    if (oDB.ExecuteSQL(osRetSQL) != CEnumerator.ReturnCode.EXECUTED_SUCCESSFULLY)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                        iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                        return iRetVal;
                    }
                }
                //Once the number has been generated finally update the number as used and if there is any issue with it ,
                //regenerate another one.
                odsReserve = new DataSet();
                // Statement 1013 flags this template and number as used. It replaces the deferred
                // list from the loop, but only runs when IsNumberAlreadyUsed reports a clash.
                CSQLManager.MakeParm(ref odsReserve, "IS_USED", CEnumerator.DBManager.DataTypes.NUMBER, "1", CEnumerator.DBManager.DBOperators.EQUALS);
                osParams = new List<string>();
                osParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsReserve));
                osParams.Add(iTemplateID.ToString());
                osParams.Add(sNumber);
                osSQLNonExc = new List<string>();
                osSQLNonExc.Add(CSQLManager.GetSQL(CEnumerator.Modules.NGEN, 1013, osParams));
                // On a clash, the number is discarded, the mark-as-used update runs, the shared
                // count rises and a new attempt starts. For example, a count of 24 before this
                // point becomes 25, and the call fails with message 33 instead of recursing.
                if (IsNumberAlreadyUsed(iObjectType, sNumber))
                {
                    // Clearing sNumber stops this call from writing GEN_NO, which the recursive
                    // call writes itself.
                    sNumber = string.Empty;
                    if (osSQLNonExc.Count > 0)
                    {
                        if (oDB.ExecuteSQL(osSQLNonExc) != CEnumerator.ReturnCode.EXECUTED_SUCCESSFULLY)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                            return iRetVal;
                        }
                    }
                    iRecursiveCount = iRecursiveCount + 1 ;
                    if (iRecursiveCount >= 25)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 33, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                        iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                        return iRetVal;
                    }
                    // The retry reuses oDsInput with every row added above. Supplied values and
                    // WRENCH values filled by this call are kept, because the WRENCH branch only
                    // computes a missing value, while AUTOGENERATE and PRE-DEFINED blocks draw new
                    // values.
                    if (GenerateNumber(ref oDsInput, iBulkCounter) != CEnumerator.ReturnCode.EXECUTED_SUCCESSFULLY)
                    {
                        iRetVal = CEnumerator.ReturnCode.IMPROPER_PATH;
                        return iRetVal;
                    }
                }
                // Only the call that produced an accepted number writes GEN_NO, adding the column
                // on first use.
                if (sNumber != string.Empty)
                {
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GEN_NO"))
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("GEN_NO", typeof(string));
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["GEN_NO"] = sNumber;
                    oDsInput.AcceptChanges();
                }
                // An existing but empty GEN_NO adds message 32. INVALID_PARAMETER_VALUE then comes
                // back through the final return rather than at once.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GEN_NO") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["GEN_NO"].ToString() == string.Empty)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 32, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    iRetVal = CEnumerator.ReturnCode.INVALID_PARAMETER_VALUE;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the Convert.ToInt32 failures above, becomes
                // UNKOWN_ERROR. osSQL is reused only to pass the exception text as the message
                // argument.
                iRetVal = CEnumerator.ReturnCode.UNKOWN_ERROR;
                osSQL = new List<string>();
                osSQL.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NGEN, 1, osSQL, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
            }
            finally
            {
                // EXIT is logged on every path, including early returns and exceptions; the
                // assignments that follow only drop references.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oDB = null;
                oTool = null;
                odsBlockDetails = null;
                odsReserve = null;
                odsPset = null;
                odsFetch = null;
                oaRows = null;
                oaDependentValue = null;
                oDR = null;
                osSQL = null;
                osParams = null;
                osSQLNonExc = null;
                osRetSQL = null;
                oaValue = null;
            }

            return iRetVal;
        }
    }
}
