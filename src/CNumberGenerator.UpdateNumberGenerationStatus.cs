using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CNumberGenerator
    {
        /// <summary>
        /// This method will take care of auto generation part of an object.
        /// </summary>
        /// <param name="oDsInput">InputDataSet contains either auto generation number or not.</param>
        /// <param name="iBulkCounter">Mass number generation. Each number given is recorded, so the next one follows it without adding the count.</param>
        public CEnumerator.ReturnCode GetNextAutoNumber(ref DataSet oDsInput, int iBulkCounter=0)
        {
            // Returns SuccessAll only when every step passes. Each error path adds a BIZ message
            // and sets Failed, and no path sets the value back to SuccessAll, so an earlier
            // failure stands even if later steps succeed. The number itself comes back through the
            // GEN_NO column of oDsInput, not through the return value.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lngReturnValue = CEnumerator.ReturnCode.SuccessAll;
            DataSet oDs = null;
            DataRow[] dRows = null;
            DataRow[] dRowsInput;
            List<string> sParams = null;
            List<string> sSqls;
            List<string> sArguments;
            // -1 marks values not yet read; iObjectId is never changed and reaches the overload as
            // -1.
            int iTemplateId=-1;
            int iBlockId=-1;
            int iObjectId = -1;
            int iCheckDependent = -1;
            string sGen_No = string.Empty;
            bool bIsused = false;          
            int iConsider_unused_number = -1;

            try
            {
                
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // Validation is delegated to ValidateDataNextAutoNumber; when it fails, a generic
                // invalid-data message is added here as well.
                if (ValidateDataNextAutoNumber(oDsInput) != CEnumerator.ReturnCode.SuccessAll)
                {
                    CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.DATA_IS_NOT_VALID);
                    lngReturnValue = CEnumerator.ReturnCode.Failed;
                    return lngReturnValue;
                }
                //Pick Tamplate Id and Block Id from the input DataSet.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"].ToString(), out iTemplateId);
                // These reads need an INPUT_MAIN table with at least one row and all three
                // columns; a missing table, row or column throws and ends in the catch as an
                // unexpected error.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BLOCK_ID"].ToString(), out iBlockId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSIDER_UNUSED_NUMBER"].ToString(), out iConsider_unused_number);
                // int.TryParse yields 0 for empty or non-numeric text, so such ids reach the
                // queries as 0; only negative ids are rejected here.
                if (iTemplateId < 0 || iBlockId < 0)
                {
                    CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.TEMPLATE_ID_OR_BLOCK_ID_IS_MISSING);
                    lngReturnValue = CEnumerator.ReturnCode.Failed;
                    return lngReturnValue;
                }
                //Get Block details of the number to generate.
                sArguments = new List<string>();
                sArguments.Add(iTemplateId.ToString());
                sArguments.Add(iBlockId.ToString());
                sSqls = new List<string>();
                sSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (long)BIZ_SQL.BLOCK_DETAILS_N_LINKS, sArguments));
                sArguments = new List<string>();
                sArguments.Add(iTemplateId.ToString());
                sSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (long)BIZ_SQL.BLOCK_DETAILS, sArguments));
                CDBManager oDBMgr = new CDBManager(ref moBaton);
                oDs = new DataSet();
                oDs = oDBMgr.GetData(sSqls);
                // Both queries run in one GetData call. The first result set is named
                // BLOCK_DETAILS and the second BLOCK_LINKS, and every later lookup depends on that
                // order.
                oDs.Tables[0].TableName = "BLOCK_DETAILS";
                oDs.Tables[1].TableName = "BLOCK_LINKS";
                
                // Both value columns exist after these two checks whatever the queries return, so
                // writing DEPENDENT_BLOCK_VALUE below cannot fail on a missing column.
                if (!oDs.Tables["BLOCK_DETAILS"].Columns.Contains("BLOCK_VALUE"))
                    oDs.Tables["BLOCK_DETAILS"].Columns.Add("BLOCK_VALUE", typeof(string));
                if (!oDs.Tables["BLOCK_LINKS"].Columns.Contains("DEPENDENT_BLOCK_VALUE"))
                    oDs.Tables["BLOCK_LINKS"].Columns.Add("DEPENDENT_BLOCK_VALUE", typeof(string));

                // Only the first BLOCK_DETAILS row is tested, and the comparison ignores case
                // through ToUpper. An empty result makes Rows[0] throw, which the catch reports as
                // an unexpected error.
                if (oDs.Tables["BLOCK_DETAILS"].Rows[0]["BLOCK_TYPE"].ToString().ToUpper() == "AUTOGENERATE" || (oDs.Tables["BLOCK_DETAILS"].Rows[0]["DATA_TYPE"].ToString().ToUpper()) == "PRE-DEFINED")
                {
                    // Link rows name the blocks this block depends on; each one needs a row with
                    // the same BLOCK_ID in the caller's INPUT_BLOCK_DETAILS table.
                    dRows = oDs.Tables["BLOCK_LINKS"].Select("BLOCK_ID=" + iBlockId);
                    if (dRows != null && dRows.Length > 0)
                    {
                        for (int c = 0; c < dRows.Length; c++)
                        {
                            // When the input repeats a block, only the BLOCK_VALUE of the first
                            // matching row is used.
                            dRowsInput = (oDsInput.Tables["INPUT_BLOCK_DETAILS"]).Select("BLOCK_ID=" + Convert.ToInt32(dRows[c]["DEPENDENT_BLOCK_ID"]));
                            if (dRowsInput == null || dRowsInput.Length == 0)
                            {
                                CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.INPUT_DATASET_DOES_NOT_CONTAIN_DATA_FOR_LINKED_BLOCKS );
                                // A missing dependent input adds a message and marks the call
                                // Failed, but neither the loop nor the generation below stops.
                                // GEN_NO may therefore still be written while the method returns
                                // Failed.
                                lngReturnValue = CEnumerator.ReturnCode.Failed;
                            }
                            else
                            {
                                // The value is written into the link row itself, so dRows carries
                                // both the dependency and its current value to the overload.
                                // Example: a link to block 7 whose input BLOCK_VALUE is "A" gets
                                // DEPENDENT_BLOCK_VALUE "A".
                                dRows[c]["DEPENDENT_BLOCK_VALUE"] = dRowsInput[0]["BLOCK_VALUE"];
                            }
                        }
                    }
               
                    // The overload performs the actual number search. dRows may be empty for a
                    // block without links, and iBulkCounter and the unused-number flag are passed
                    // through unchanged. A failure there ends the call without an extra message
                    // from this method.
                    if (GetNextAutoNumber(iTemplateId, iBlockId, iObjectId, dRows, ref sGen_No, oDsInput, ref iCheckDependent, ref bIsused, iBulkCounter, iConsider_unused_number) != CEnumerator.ReturnCode.SuccessAll)
                    {
                        lngReturnValue = CEnumerator.ReturnCode.Failed;
                        return lngReturnValue;
                    }
                    //If any route to get the number is not sucessfull, no error message is getting shown. So this message is added.
                    if (sGen_No == string.Empty)
                    {
                        // The overload can succeed and still return no text; that case is reported
                        // as exhaustion of the available combinations.
                        CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.NUMBER_COMBINATION_AVAILABLE_FOR_GENERATION_REACHED_MAXIMUM_ALLOWED);
                        lngReturnValue = CEnumerator.ReturnCode.Failed;
                    }
                    else if (oDs.Tables["BLOCK_DETAILS"].Rows[0]["DATA_TYPE"].ToString().ToUpper() == "PRE-DEFINED")
                    {
                        // For PRE-DEFINED data, the generated text is an integer key that
                        // GetPredefinedNumber turns into the stored value. Convert.ToInt32 throws
                        // on non-numeric text, which the catch reports. The LENGTH check below
                        // does not apply to this case.
                        string predefvalue = string.Empty;
                        GetPredefinedNumber(Convert.ToInt32(sGen_No), ref predefvalue);
                        // GEN_NO is created on first use, so callers need not define it in
                        // INPUT_MAIN.
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GEN_NO"))
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add("GEN_NO", typeof(string));
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["GEN_NO"] = predefvalue;
                    }
                    else if (Convert.ToInt32(oDs.Tables["BLOCK_DETAILS"].Rows[0]["LENGTH"].ToString()) < sGen_No.Length)
                    {
                        // LENGTH is the block's digit limit. Example: with LENGTH 4, "0999" is
                        // accepted but "10000" (5 characters) lands here, and GEN_NO is not
                        // written.
                        CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.THE_NUMBER_CROSSED_TO_THE_MAXIMUM_LIMIT_SO_PLEASE_INCREASE_THE_NUMBER_OF_DIGITS_DEFINED_FOR_THIS_BLOCK);
                        lngReturnValue = CEnumerator.ReturnCode.Failed;
                    }
                    else
                    {
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("GEN_NO"))
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add("GEN_NO", typeof(string));
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["GEN_NO"] = sGen_No;
                    }
                }
                else
                {
                    // Any other combination of block type and data type is refused.
                    CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.ONLY_AUTOGENERATED_BLOCKS_ARE_ALLOWED_TO_GENERATE_THE_NUMBER);
                    lngReturnValue = CEnumerator.ReturnCode.Failed;
                }
            }
            catch (Exception e)
            {
                // Any exception, including a missing table, row or column, becomes Failed, with
                // the exception text as the message parameter.
                lngReturnValue = CEnumerator.ReturnCode.Failed;
                sParams = new List<string>();
                sParams.Add(e.Message);
                CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.UNEXPECTED_ERROR_OCCURED, sParams);
            }
            finally
            {
                // The finally block also runs on the early returns inside try, so the exit trace
                // is logged on every path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDs = null;
                dRows = null;
                dRowsInput = null;
                sParams = null;

                sSqls = null;
                sArguments = null;
            }
            return lngReturnValue;
        }

        /// <summary>
        /// This method generates the autogenerated number in bulk.
        /// </summary>
        /// <param name="oDsInput">Input dataset which contains input parameters.</param>
        /// <param name="iCount">Number of numbers to be generated.</param>
        /// <param name="iStartSerialNo">If the template contains serial number block, passin the Serial number as start serial number.</param>
        public CEnumerator.ReturnCode GenerateNumberBulk(ref DataSet oDsInput, int iCount, int iStartSerialNo = -1)
        {
            // Stops at the first number that fails and returns Failed. Rows already added to
            // GENERATED_NUMBERS stay there, so the caller can count how many numbers were
            // produced.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lngReturnValue = CEnumerator.ReturnCode.SuccessAll;
            DataRow oDr;
            List<string> sParams = null;
            int consider_unused_number = 0;
            int generateserialnumber = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // Only a null DataSet or one without tables is caught here; a missing INPUT_MAIN
                // table throws below and is reported through the catch.
                if (oDsInput == null || oDsInput.Tables.Count == 0)
                {
                    CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.INPUT_IS_NULL_DATA_CANNOT_BE_FETCHED);
                    lngReturnValue = CEnumerator.ReturnCode.Failed;
                    return lngReturnValue;
                }
                // GENERATED_NUMBERS is reused if present and never cleared, so a second call on
                // the same DataSet appends after the earlier numbers.
                if (!oDsInput.Tables.Contains("GENERATED_NUMBERS"))
                    oDsInput.Tables.Add("GENERATED_NUMBERS");
                if (!oDsInput.Tables["GENERATED_NUMBERS"].Columns.Contains("GEN_NO"))
                    oDsInput.Tables["GENERATED_NUMBERS"].Columns.Add("GEN_NO", typeof(string));

                // A missing or non-numeric flag parses to 0, which selects the counting mode
                // below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONSIDER_UNUSED_NUMBER"].ToString(), out consider_unused_number);

                // An iCount of zero or less runs no iteration and returns SuccessAll with an empty
                // result table.
                for (int c = 0; c < iCount; c++)
                {
                    // With the unused-number option equal to 1, every call passes 0; otherwise the
                    // loop index is passed. Example: with iCount 3 this passes 0, 1, 2 without the
                    // option and 0, 0, 0 with it.
                    if (consider_unused_number == 1)
                    {
                        generateserialnumber = 0;
                    }
                    else
                    {
                        generateserialnumber = c;
                    }
                    // iStartSerialNo is passed unchanged on each iteration. After a successful
                    // call, whatever GEN_NO holds in the first INPUT_MAIN row is taken as this
                    // iteration's number.
                    if (GenerateNumber(ref oDsInput, generateserialnumber, iStartSerialNo) != CEnumerator.ReturnCode.SuccessAll)
                    {
                        lngReturnValue = CEnumerator.ReturnCode.Failed;
                        return lngReturnValue;
                    }
                    else
                    {
                        oDr = oDsInput.Tables["GENERATED_NUMBERS"].NewRow();
                        oDr["GEN_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["GEN_NO"].ToString();
                        oDsInput.Tables["GENERATED_NUMBERS"].Rows.Add(oDr);
                        // AcceptChanges commits the whole DataSet after each number, so every row,
                        // including the updated INPUT_MAIN row and the new result row, is marked
                        // Unchanged.
                        oDsInput.AcceptChanges();
                    }
                }
            }
            catch (Exception e)
            {
                lngReturnValue = CEnumerator.ReturnCode.Failed;
                sParams = new List<string>();
                sParams.Add(e.Message);
                CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.UNEXPECTED_ERROR_OCCURED, sParams);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDr = null;
                sParams = null;
            }
            return lngReturnValue;
        }

        /// <summary>
        /// This method will take care of updating the BLOCK_GEN_STATUS table with the generated number.
        /// </summary>
        /// <param name="sGeneratedNumber">generated number</param>
        public CEnumerator.ReturnCode UpdateNumberGenerationStatus(string sGeneratedNumber, int iObjectType, int iObjectId, bool bValidationRequired = false)
        {
            // There is no catch block. An exception from a query, a conversion or a row lookup
            // reaches the caller after the finally block runs, and no message is added to
            // moBaton.Messages.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode retval = CEnumerator.ReturnCode.SuccessAll;

            DataSet oDs = null;
            DataSet oParam = null;
            DataSet oBlockId = null;
            DataTable oWrenchBlock = null;
            DataRow oRow = null;
            DataRow[] oRows = null;
            DataRow[] oRowsInput = null;
            List<string> sArguments = null;
            List<string> sSqls = null;

            string sWrenchGeneratedNumber = string.Empty;
            string sWrenchBlockId = string.Empty;
            string sWhereClause = string.Empty;
            string[] sBlocks = null;
            string sQuery = string.Empty;
            int iTemplateId;
            int iBlockId = -1;

            // iChkDependent has two roles below: it is the numeric suffix of each
            // DEPENDENT_BLOCK_VALUE_ column, and with validation on it holds the count read from
            // the status query.
            int iChkDependent = 1;
            List<Wrench_DataContract.Utilities.SQL> oDataset = null;
            DataSet predefins = new DataSet();
            List<string> predefargs = new List<string>();
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // Rejects a null or empty number and a negative object type; iObjectId is not
                // checked.
                if (sGeneratedNumber == null || DBNull.Value.Equals(sGeneratedNumber) || sGeneratedNumber.Length == 0 || iObjectType < 0)
                {
                    CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.DATA_IS_NOT_VALID);
                    retval = CEnumerator.ReturnCode.Failed;
                    return retval;
                }

                // All the work below happens only when IsNumberAlreadyUsed returns true for this
                // object type and number; otherwise the method returns SuccessAll without changing
                // anything.
                if (IsNumberAlreadyUsed(iObjectType, sGeneratedNumber))
                {
                    sArguments = new List<string>();
                    sArguments.Add(sGeneratedNumber);
                    sArguments.Add(iObjectType.ToString());

                    oDataset = new List<Wrench_DataContract.Utilities.SQL>();
                    // The lookup takes the number and object type as parameters and returns
                    // TEMPLATE_ID, IS_USED, IS_DELETED and the stored per-block ids and values.
                    oDataset.Add(new Wrench_DataContract.Utilities.SQL { Query= CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (long)BIZ_SQL.AUTO_GEN_STATUS_AND_BLOCKID_DETAILS), Parameter = sArguments});

                    oDBManager = new CDBManager(ref moBaton);
                    oDs = new DataSet();
                    oDs = oDBManager.GetData(oDataset );
                    // When no status row is found, nothing is updated and SuccessAll is returned.
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDs.Tables[0].Rows[0]["TEMPLATE_ID"].ToString(), out iTemplateId);
                        // IS_USED and IS_DELETED are compared as text with "1".
                        if (oDs.Tables[0].Rows[0]["IS_USED"].ToString() == "1")
                        {
                            // A used but deleted number is restored by setting IS_DELETED to 0 and
                            // OBJECT_ID to the given object. A used number that is not deleted is
                            // left as it is.
                            if (oDs.Tables[0].Rows[0]["IS_DELETED"].ToString() == "1")
                            {
                                oParam = new DataSet();
                                CSQLManager.MakeParm(ref oParam, "IS_DELETED", CEnumerator.DBManager.DataTypes.STRING, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oParam, "OBJECT_ID", CEnumerator.DBManager.DataTypes.STRING, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                                sArguments = new List<string>();
                                sArguments.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParam));
                                sArguments.Add(iTemplateId.ToString());
                                sArguments.Add(sGeneratedNumber);
                                sSqls = new List<string>();
                                sSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (long)BIZ_SQL.AUTO_GEN_STATUS__UPDATE_IS_USED, sArguments));

                                if (oDBManager.ExecuteSQL(sSqls) != CEnumerator.ReturnCode.SuccessAll)
                                {
                                    CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.nBASE, moBaton.Messages, (int)BIZ_MSG.nBASE_COULD_NOT_AUTOPOPULATED_THE_INPUT_DATASET_PLEASE_CONTACT_SELVELIN_SYSTEM_ADMIN);
                                    retval = CEnumerator.ReturnCode.Failed;
                                }
                            }
                        }
                        else
                        {
                            // An unused number is marked used block by block, using the ids and
                            // values stored in WRENCH_BLOCK_ID and WRENCH_GEN_NO.
                            sWrenchGeneratedNumber = oDs.Tables[0].Rows[0]["WRENCH_GEN_NO"].ToString();
                            sWrenchBlockId = oDs.Tables[0].Rows[0]["WRENCH_BLOCK_ID"].ToString();

                            // Both strings must be non-empty; otherwise nothing is updated and
                            // SuccessAll is returned.
                            if (sWrenchGeneratedNumber.Length > 0 && sWrenchBlockId.Length > 0)
                            {
                                //Had to set the primary key to merge multiple tables.
                                oWrenchBlock = new DataTable();
                                oWrenchBlock.Columns.Add("BLOCK_ID", typeof(int));
                                oWrenchBlock.Columns.Add("BLOCK_VALUE", typeof(string));
                                oWrenchBlock.PrimaryKey = new DataColumn[] { oWrenchBlock.Columns["BLOCK_ID"] };

                                // Ids and values are stored as separator-joined lists and paired
                                // by position. Example: ids "3_#WRENCH_SEPERATOR#_5" with values
                                // "A_#WRENCH_SEPERATOR#_0012" give the rows (3, "A") and (5,
                                // "0012").
                                sBlocks = sWrenchBlockId.Split(new string[] { "_#WRENCH_SEPERATOR#_" }, StringSplitOptions.None);

                                // Each id must convert to int and be unique, because BLOCK_ID is
                                // the primary key; a duplicate or non-numeric id makes Rows.Add or
                                // the assignment throw.
                                for (int l = 0; l < sBlocks.Length; l++)
                                {
                                    oRow = oWrenchBlock.NewRow();
                                    oRow["BLOCK_ID"] = sBlocks[l];
                                    oWrenchBlock.Rows.Add(oRow);
                                }

                                sBlocks = null;
                                sBlocks = sWrenchGeneratedNumber.Split(new string[] { "_#WRENCH_SEPERATOR#_" }, StringSplitOptions.None);
                                oRow = null;
                                // There must be no more values than ids, or Rows[l] throws. With
                                // fewer values, the trailing BLOCK_VALUE cells stay DBNull.
                                for (int l = 0; l < sBlocks.Length; l++)
                                {
                                    oWrenchBlock.Rows[l]["BLOCK_VALUE"] = sBlocks[l];
                                }

                                sArguments = new List<string>();
                                sArguments.Add(iTemplateId.ToString());
                                oDataset = new List<Wrench_DataContract.Utilities.SQL>();
                                oDataset.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (long)BIZ_SQL.GET_AUTO_NUMBER_TABLE_NAMES), Parameter = sArguments });
                                // Both queries share the template id argument. As in
                                // GetNextAutoNumber, the first result set is named BLOCK_DETAILS
                                // and the second BLOCK_LINKS.
                                oDataset.Add(new Wrench_DataContract.Utilities.SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (long)BIZ_SQL.BLOCK_DETAILS), Parameter = sArguments });
                                oBlockId = new DataSet();
                                oBlockId = oDBManager.GetData(oDataset);
                                oBlockId.Tables[0].TableName = "BLOCK_DETAILS";
                                oBlockId.Tables[1].TableName = "BLOCK_LINKS";
                                // Merge matches rows on the BLOCK_ID key, so each split value is
                                // placed on its block's BLOCK_DETAILS row. The loop below reads
                                // BLOCK_VALUE there, both for the block itself and for the blocks
                                // it depends on.
                                oBlockId.Tables["BLOCK_DETAILS"].Merge(oWrenchBlock);

                                sSqls = new List<string>();
                                // Builds one status update per AUTOGENERATE block. The statements
                                // are only collected here and run together after the loop, so any
                                // early return below leaves the database unchanged.
                                for (int n = 0; n < oBlockId.Tables["BLOCK_DETAILS"].Rows.Count; n++)
                                {
                                    // Convert.ToInt32 throws for a BLOCK_ID that is not numeric
                                    // text.
                                    iBlockId = Convert.ToInt32(oBlockId.Tables["BLOCK_DETAILS"].Rows[n]["BLOCK_ID"].ToString());
                                    if (oBlockId.Tables["BLOCK_DETAILS"].Rows[n]["BLOCK_TYPE"].ToString().ToUpper() == "AUTOGENERATE")
                                    {
                                        oRows = null;
                                        sWhereClause = string.Empty;

                                        //Get the block values for dependents only if the block is not indepenant.
                                        //Block details may have the wrench block id which will be default value if it is indepenant.

                                        if (oBlockId.Tables["BLOCK_DETAILS"].Rows[n]["IS_INDEPENDENT"].ToString() == "0")
                                        {
                                            // Each link adds an equality condition on a numbered
                                            // column, counting from 1 in link order. Example:
                                            // dependents valued "A" and "07" add conditions on
                                            // DEPENDENT_BLOCK_VALUE_1 and DEPENDENT_BLOCK_VALUE_2.
                                            oRows = oBlockId.Tables["BLOCK_LINKS"].Select("BLOCK_ID=" + iBlockId);
                                            if (oRows != null && oRows.Length > 0)
                                            {
                                                iChkDependent = 1;
                                                for (int m = 0; m < oRows.Length; m++)
                                                {
                                                    // The dependent block needs its own row in
                                                    // BLOCK_DETAILS; oRowsInput[0] throws when none
                                                    // matches.
                                                    oRowsInput = (oBlockId.Tables["BLOCK_DETAILS"]).Select("BLOCK_ID=" + (oRows[m]["DEPENDENT_BLOCK_ID"]).ToString());
                                                    // The value is concatenated into the condition text
                                                    // and wrapped in the *_NCS_SINGLE_QUOTES_* marker
                                                    // rather than in literal quotes.
                                                    sWhereClause += " AND DEPENDENT_BLOCK_VALUE_" + iChkDependent + "=*_NCS_SINGLE_QUOTES_*" + oRowsInput[0]["BLOCK_VALUE"].ToString() + "*_NCS_SINGLE_QUOTES_*";
                                                    iChkDependent++;
                                                }
                                            }
                                        }

                                        oParam = new DataSet();
                                        // The arguments, in order, are the set clause marking the
                                        // row used, the template id, the block id, the block value
                                        // or LOV id, the dependency conditions and, with
                                        // validation on, a trailing "1".
                                        CSQLManager.MakeParm(ref oParam, "IS_USED", CEnumerator.DBManager.DataTypes.STRING, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                                        sArguments = new List<string>();
                                        sArguments.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParam));
                                        sArguments.Add(iTemplateId.ToString());
                                        sArguments.Add(iBlockId.ToString());

                                        // For PRE-DEFINED blocks, the stored value is translated
                                        // to its BLOCK_LOV_ID. Without a match the method fails
                                        // with a message before any statement runs.
                                        if (oBlockId.Tables["BLOCK_DETAILS"].Rows[n]["DATA_TYPE"].ToString().ToUpper() == "PRE-DEFINED")
                                        {
                                            predefargs = new List<string>();
                                            predefargs.Add(iBlockId.ToString());
                                            predefargs.Add(oBlockId.Tables["BLOCK_DETAILS"].Rows[n]["BLOCK_VALUE"].ToString());
                                            predefins = new DataSet();
                                            sQuery = CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (long)BIZ_SQL.GET_AUTO_NUMBER_PREDEFINED_TABLE_VALUEID, predefargs);
                                            predefins = oDBManager.GetData(sQuery, false);
                                            if (predefins != null && predefins.Tables.Count > 0 && predefins.Tables[0].Rows.Count > 0)
                                            {
                                                sArguments.Add(predefins.Tables[0].Rows[0]["BLOCK_LOV_ID"].ToString());
                                            }
                                            else
                                            {
                                                CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.UNASSIGNED_PREDEF_PLEASE_CONTACT_ADMIN);
                                                retval = CEnumerator.ReturnCode.Failed;
                                                return retval;
                                            }
                                        }
                                        else
                                        {
                                            sArguments.Add(oBlockId.Tables["BLOCK_DETAILS"].Rows[n]["BLOCK_VALUE"].ToString());
                                        }
                                        sArguments.Add(sWhereClause);
                                        // With validation on, the status query runs with the same
                                        // arguments plus "1". A CNT above 0 aborts with a message
                                        // about the unused-number option, again before anything is
                                        // executed.
                                        if (bValidationRequired)
                                        {
                                            iChkDependent = 0;
                                            sArguments.Add("1");

                                            sQuery = CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (long)BIZ_SQL.AUTO_GEN_STATUS, sArguments);
                                            oParam = new DataSet();
                                            oParam = oDBManager.GetData(sQuery, false);
                                            if (oParam != null && oParam.Tables.Count > 0 && oParam.Tables[0].Rows.Count > 0)
                                            {
                                                int.TryParse(oParam.Tables[0].Rows[0]["CNT"].ToString(), out iChkDependent);
                                                if (iChkDependent > 0)
                                                {
                                                    CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.BIZ, moBaton.Messages, (int)BIZ_MSG.DUE_TO_CONSIDER_UNUSED_NUMBER_OPTION_SOME_CRITERIA_VIOLATES);
                                                    return CEnumerator.ReturnCode.Failed;
                                                }

                                            }
                                        }
                                        // When validation ran, the extra "1" stays in sArguments
                                        // and is passed to this update as well.
                                        sSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (long)BIZ_SQL.UPDATE_AUTO_GEN_STATUS_USING_WRENCH_BLOCK, sArguments));
                                    }
                                }
                                // The final statement marks the whole generated number as used and
                                // links it to iObjectId, matching on template id and number.
                                oParam = new DataSet();
                                CSQLManager.MakeParm(ref oParam, "IS_USED", CEnumerator.DBManager.DataTypes.STRING, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oParam, "OBJECT_ID", CEnumerator.DBManager.DataTypes.STRING, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                sArguments = new List<string>();
                                sArguments.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParam));
                                sArguments.Add(iTemplateId.ToString());
                                sArguments.Add(sGeneratedNumber);
                                sSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZ, (long)BIZ_SQL.AUTO_GEN_STATUS__UPDATE_IS_USED, sArguments));

                                // All collected statements go to the database in one ExecuteSQL
                                // call; a failure adds a message and sets Failed.
                                if (oDBManager.ExecuteSQL(sSqls) != CEnumerator.ReturnCode.SuccessAll)
                                {
                                    CMsgManager.AddErrorMessage(ref moBaton, CEnumerator.Modules.nBASE, moBaton.Messages, (int)BIZ_MSG.nBASE_COULD_NOT_AUTOPOPULATED_THE_INPUT_DATASET_PLEASE_CONTACT_SELVELIN_SYSTEM_ADMIN);
                                    retval = CEnumerator.ReturnCode.Failed;
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early returns and exceptions passing to the
                // caller.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBManager = null;
                oDs = null;
                oParam = null;
                oBlockId = null;
                oWrenchBlock = null;
                oRow = null;
                oRows = null;
                oRowsInput = null;
                sArguments = null;
                sSqls = null;
            }
            return retval;
        }
    }
}
