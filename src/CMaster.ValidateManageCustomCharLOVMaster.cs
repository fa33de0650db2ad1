/*
 * Validates one list-of-values entry for a custom characteristic before it is added, updated or
 * deleted, and returns Success or Failed to the caller. It runs generic input validation and a
 * security check first, then loads the characteristic's data type, field size and decimal size. It
 * then runs database checks specific to the operation: existence, links to a class, duplicates,
 * and whether the entry is in use. Last, it checks the value against the loaded type and size.
 * Most failed checks add a message to moBaton.Messages, clear one shared flag and let checking
 * continue, so several problems can be reported together; a few return at once. The method also
 * writes CHAR_ID, CLASS_ID, LOV_VALUE and LOV_DESCRIPTION back onto the object it was given.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.Master;

namespace PelvaNix
{
   public  partial class CMaster
    {

        /// <summary>
        /// Returns Success only when every check passes; otherwise Failed, and the caller reads
        /// moBaton.Messages to learn why. The argument is changed in place: missing IDs are filled
        /// from the database, and double quotes in the value and description are rewritten.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageCustomCharLOVMaster (
                CustomCharLOVMaster oCustomCharLOVMaster)
        { 
          // Starts as Failed so that every early return and the exception path report failure
          // without assigning it again; only the final flag test raises it to Success.
          CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failed;      
          // Each helper gets the same baton by reference, so the work done here is carried by the
          // caller's context.
          CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
          CDBManager oDBManager = new CDBManager(ref moBaton);
          CTools oTools = new CTools(ref moBaton);
          CSecurity oSecurity = new CSecurity(ref moBaton);

          // These DataSets are created again before each query or parameter set, so no parameters
          // are left over from a previous check.
          DataSet ds = new DataSet();
          DataSet dsParm  = new DataSet();
          DataSet dsParm1 = new DataSet();
          DataSet dsParm2 = new DataSet();

          List<string> lstTokens = null;
          List<CMessage> oDataMessages = new List<CMessage>();
          List<string> lstParams = null;          
          List<CMessageDetail> oUsedInDetails = null;

          // Any check that fails clears this flag, and nothing sets it back to true, so one
          // failure anywhere makes the result Failed.
          bool blnContinue = true;

          string strValue      = string.Empty;
          string strNewData    = string.Empty;
          

          // The -1 start values are replaced by the class lookup before any type or size check
          // reads them.
          int   intDataType    = -1 ; 
          int   intFieldLength = -1 ; 
          int   intDecimal     = -1 ;
          int   intCharId      = -1 ;
          int   intdecimal     = -1 ;

          CMessageDetail oMessageDetail = null;

          try
          {
            // Marks entry here; the finally block records ExitFunction, so every path, including
            // the early returns inside try, logs both.
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ValidateInputData);

            // Generic validation runs before any database access. Its messages are copied to the
            // baton only when it produced some, and failure returns Failed at once.
            if (!oTools.ValidateInputData(oCustomCharLOVMaster, ref  oDataMessages))
                {
                    if (oDataMessages != null && oDataMessages.Count > 0)
                        moBaton.Messages.AddRange(oDataMessages);
                    return rc;
                }

            CSecurity oSecure = new CSecurity(ref moBaton);

            // Needs modify access on the characteristic-values master for the login name. Any
            // answer other than Allowed returns Failed, and this method adds no message of its
            // own.
            if (oSecure.CheckSecurity(CEnumerator.Objects.Masters, (int)CEnumerator.Masters.Security.ADD_CHARACTERISTICS_VALUES, CEnumerator.Masters.Security.Modify, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                return rc;


           
            // The object is first read on the operation test below, so it must be known to be
            // non-null before that.
            if (oCustomCharLOVMaster==null)
                {
                    blnContinue = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.INVALID_OBJECT)
                    , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                    return rc;

                }

            // Add requests have no stored LOV row yet, so only the other operations look up the
            // existing row by LOV_ID to find its characteristic.
            if (oCustomCharLOVMaster.OPERATION_ID != (int)CEnumerator.operation.CHECK_LOV_ADD)
                {
                    dsParm = new DataSet();

                    CSQLManager.MakeParm(ref dsParm, "LOV_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.LOV_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    // Reads CHAR_ID from CUSTOM_LOV_MSTR for the given LOV_ID; if the read does
                    // not succeed, the request is treated as an invalid object and stops.
                    if (oDBManager.GetFieldValue("CUSTOM_LOV_MSTR",   "CHAR_ID", ref intCharId, dsParm) != CEnumerator.ReturnCode.Success)
                    {
                        blnContinue = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.INVALID_OBJECT)
                        , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                        return rc;
                    }
                    // A caller-supplied CHAR_ID of 1 or more is kept; null, zero or negative is
                    // replaced with the stored one. For example, CHAR_ID 0 with a stored 12
                    // becomes 12.
                    if ((oCustomCharLOVMaster.CHAR_ID==null ) || oCustomCharLOVMaster.CHAR_ID < 1)
                        oCustomCharLOVMaster.CHAR_ID = intCharId;
                }

                // Runs for every operation, so an add request must already carry CHAR_ID. The ID
                // is appended to the query as an extra AND clause built from its integer text.
                ds = new DataSet();
                lstParams = new List<string>();
                lstParams.Add("AND C.CHAR_ID = " + oCustomCharLOVMaster.CHAR_ID.Value.ToString());
                ds = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CustomCharLOVMaster
                                    , (int)CEnumerator.CustomCharLOVMasterSQLTokens.GET_CUSTOM_CHARACTERISTICS_CLASS_MSTR, lstParams), false);

                // Without a class row there is no type or size to check against, so this returns
                // at once instead of only clearing the flag.
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    blnContinue = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.CUSTOM_CHARACTERISTICS_VALUES_CANNOT_BE_ADDED)
                    , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                    return rc;
                }
                    
                // Only the first row is used. A value that cannot be converted to an integer
                // throws, and the catch block reports it as ERROR_OCCURED.
                intDataType = Convert.ToInt32(ds.Tables[0].Rows[0]["INT_DATA_TYPE"].ToString());
                intFieldLength = Convert.ToInt32(ds.Tables[0].Rows[0]["FIELD_SIZE"].ToString());
                intDecimal = Convert.ToInt32(ds.Tables[0].Rows[0]["DECIMAL_SIZE"].ToString());
               
                // Add branch. Each check below adds its own message and keeps going, so one
                // request can collect several messages.
                if (oCustomCharLOVMaster.OPERATION_ID== (int)CEnumerator.operation.CHECK_LOV_ADD) 
                {
            
                    dsParm = new DataSet();
                    // The characteristic must exist in CUSTOM_CHAR_MSTR with LOV_TYPE equal to 1.
                    CSQLManager.MakeParm(ref dsParm, "LOV_TYPE", CEnumerator.DBManager.DataTypes.eInt, "1", CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref dsParm, "CHAR_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.CHAR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqual);

                    if (oDBManager.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_ID",   dsParm) < 1)
                    {
                        blnContinue  = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.CUSTOM_CHAR_INVALID)
                        , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                    }
                    dsParm = new DataSet();
                    CSQLManager.MakeParm(ref dsParm, "CHAR_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.CHAR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqual);

                    // The characteristic must be linked to at least one class, whatever that class
                    // is.
                    if (oDBManager.GetRowCount("CUSTOM_CLASS_CHAR_MSTR", "CHAR_ID",   dsParm) < 1)
                    {
                        blnContinue  = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.CUSTOM_CLASS_CHAR_MISSING)
                        , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                    }

                    dsParm = new DataSet();
                    // This check is narrower than the one above: the characteristic must be linked
                    // to the specific CLASS_ID in the request.
                    CSQLManager.MakeParm(ref dsParm, "CLASS_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.CLASS_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref dsParm, "CHAR_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.CHAR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqual);

                    if (oDBManager.GetRowCount("CUSTOM_CLASS_CHAR_MSTR", "CHAR_ID",   dsParm) < 1)
                    {
                        blnContinue  = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.CUSTOM_CLASS_CHAR_INVALID)
                        , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                    }

                    // The value and the description must both be non-null and non-empty.
                    if (oCustomCharLOVMaster.LOV_VALUE==null ||  oCustomCharLOVMaster.LOV_VALUE.Length<1 || oCustomCharLOVMaster.LOV_DESCRIPTION==null ||oCustomCharLOVMaster.LOV_DESCRIPTION.Length <1)
                    {
                        blnContinue  = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.UNEXPECTED_VALUES)
                        , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                    }

                    // A duplicate needs all four fields to match. An existing ("A","Alpha") blocks
                    // a new ("A","Alpha") but not ("A","Beta").
                    dsParm = new DataSet();
                    CSQLManager.MakeParm(ref dsParm, "CLASS_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.CLASS_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref dsParm, "CHAR_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.CHAR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref dsParm, "LOV_VALUE", CEnumerator.DBManager.DataTypes.eString, oCustomCharLOVMaster.LOV_VALUE, CEnumerator.DBManager.DBOperators.eEqual);
                    CSQLManager.MakeParm(ref dsParm, "LOV_DESCRIPTION", CEnumerator.DBManager.DataTypes.eString, oCustomCharLOVMaster.LOV_DESCRIPTION, CEnumerator.DBManager.DBOperators.eEqual);
                    if (oDBManager.GetRowCount("CUSTOM_LOV_MSTR", "CHAR_ID",   dsParm) > 0)
                    {
                        blnContinue  = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.VALUES_ALREADY_EXIST)
                        , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                    }

                    // A comma in the value is rejected; the description is not checked for commas.
                    if (oCustomCharLOVMaster.LOV_VALUE.Contains(","))
                    {
                        blnContinue  = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.LOV_VALUE_COMMA_ERR)
                        , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                    }

                   // Each double quote is replaced by two single quotes, so 5"x becomes 5''x. This
                   // runs after the duplicate check, which compared the text as the caller gave
                   // it.
                   oCustomCharLOVMaster.LOV_VALUE =oCustomCharLOVMaster.LOV_VALUE.Replace("\"","\'\'");
                   oCustomCharLOVMaster.LOV_DESCRIPTION =oCustomCharLOVMaster.LOV_DESCRIPTION.Replace("\"","\'\'");
                }

                else
                {
                    
                    // Update and delete depend on LOV_ID, so a missing one stops validation here.
                    if (oCustomCharLOVMaster.LOV_ID==null)
                    {
                        blnContinue = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.INVALID_OBJECT)
                        , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                        return rc;
                    }

                    //Check if LOV_ID exists
                    lstParams = new List<string>();
                    // The LOV_ID is passed as the only token to the characteristics lookup.
                    lstParams.Add(oCustomCharLOVMaster.LOV_ID.Value.ToString());
                    dsParm2 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CustomCharLOVMaster
                                        , (int)CEnumerator.CustomCharLOVMasterSQLTokens.GET_CUSTOM_CHARACTERISTICS_MSTR, lstParams), false);

                    // Missing IDs are filled from the stored row. Here only null or negative IDs
                    // are replaced and a zero is kept, unlike the earlier CHAR_ID fill, which also
                    // replaces zero.
                    if (dsParm2 != null && dsParm2.Tables.Count > 0 && dsParm2.Tables[0].Rows.Count > 0)
                    {
                        if (oCustomCharLOVMaster.CHAR_ID == null || oCustomCharLOVMaster.CHAR_ID < 0)
                            oCustomCharLOVMaster.CHAR_ID = Convert.ToInt32(dsParm2.Tables[0].Rows[0]["CHAR_ID"].ToString());
                        if (oCustomCharLOVMaster.CLASS_ID == null || oCustomCharLOVMaster.CLASS_ID < 0)
                            oCustomCharLOVMaster.CLASS_ID = Convert.ToInt32(dsParm2.Tables[0].Rows[0]["CLASS_ID"].ToString());
                    }
                    else
                    {
                        // A missing row records the failure but does not return, so the update or
                        // delete checks below still run.
                        blnContinue = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.CUSTOM_CHARACTERISTICS_VALUES_MISSING)
                        , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                    }
                    


                    // Update branch. It repeats the add checks for empty fields, duplicates and
                    // commas.
                    if (oCustomCharLOVMaster.OPERATION_ID== (int)CEnumerator.operation.CHECK_LOV_UPDATE) //Update
                    {
                        if (oCustomCharLOVMaster.LOV_VALUE==null ||  oCustomCharLOVMaster.LOV_VALUE.Length<1 || oCustomCharLOVMaster.LOV_DESCRIPTION==null ||oCustomCharLOVMaster.LOV_DESCRIPTION.Length <1)
                        {
                            blnContinue  = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.UNEXPECTED_VALUES)
                            , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                        }

                        dsParm = new DataSet();
                        // The duplicate test leaves out the row being updated by requiring LOV_ID
                        // to differ. Updating LOV 7 to a value and description already held by LOV
                        // 9 fails, while saving LOV 7 with its own unchanged text passes. Nullable
                        // ToString gives an empty string for a null ID.
                        CSQLManager.MakeParm(ref dsParm, "CHAR_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.CHAR_ID.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                        CSQLManager.MakeParm(ref dsParm, "CLASS_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.CLASS_ID.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                        CSQLManager.MakeParm(ref dsParm, "LOV_VALUE", CEnumerator.DBManager.DataTypes.eString, oCustomCharLOVMaster.LOV_VALUE.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                        CSQLManager.MakeParm(ref dsParm, "LOV_DESCRIPTION", CEnumerator.DBManager.DataTypes.eString, oCustomCharLOVMaster.LOV_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                        CSQLManager.MakeParm(ref dsParm, "LOV_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.LOV_ID.ToString(), CEnumerator.DBManager.DBOperators.eNotEqual);
                        if (oDBManager.GetRowCount("CUSTOM_LOV_MSTR", "LOV_ID",   dsParm) > 0)
                        {
                            blnContinue  = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.VALUES_ALREADY_EXIST)
                            , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                        }
                        
                        if (oCustomCharLOVMaster.LOV_VALUE.Contains(","))
                        {
                            blnContinue  = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.LOV_VALUE_COMMA_ERR)
                            , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                        }

                          oCustomCharLOVMaster.LOV_VALUE =oCustomCharLOVMaster.LOV_VALUE.Replace("\"","\'\'");
                         oCustomCharLOVMaster.LOV_DESCRIPTION =oCustomCharLOVMaster.LOV_DESCRIPTION.Replace("\"","\'\'");

                    }
                    
                    else //Delete
                    {
                        // Only CHECK_LOV_DELETE is checked further; any other operation code that
                        // is neither add nor update skips these checks.
                        if (oCustomCharLOVMaster.OPERATION_ID== (int)CEnumerator.operation.CHECK_LOV_DELETE)
                        {
                            dsParm = new DataSet();
                            CSQLManager.MakeParm(ref dsParm, "LOV_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.LOV_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                            // A delete is blocked when any row in CUSTOM_OBJECT_CHAR_LOV_VALUES
                            // still refers to this LOV_ID.
                            if (oDBManager.GetRowCount("CUSTOM_OBJECT_CHAR_LOV_VALUES", "LOV_ID",   dsParm) > 0)
                            {
                                dsParm = new DataSet();
                                CSQLManager.MakeParm(ref dsParm, "LOV_ID", CEnumerator.DBManager.DataTypes.eInt, oCustomCharLOVMaster.LOV_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                                // Reads the stored value text so the warning can name the entry
                                // that is in use.
                                if (oDBManager.GetFieldValue<string>("CUSTOM_LOV_MSTR", "LOV_VALUE", ref strNewData, dsParm) != CEnumerator.ReturnCode.Success)
                                {
                                    blnContinue = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.LOV_VALUE_MISSING)
                                    , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                }

                                // The flag is cleared whether or not the text lookup succeeded,
                                // because being in use is enough to refuse the delete.
                                blnContinue = false;
                                lstTokens = new List<string>();
                                lstTokens.Add(strNewData);

                                // Unlike the other failures, this one is recorded as a detailed
                                // Warning. It carries the object type, the id, the value text and
                                // the process id, and its text is built from
                                // VALUES_CAN_NOT_BE_DELETED with the value as token.
                                oUsedInDetails = new List<CMessageDetail>();
                                oMessageDetail = new CMessageDetail();
                                oMessageDetail.ObjectType = CEnumerator.Objects.CustomCharLOVMaster;
                                oMessageDetail.ObjectId = (int)oCustomCharLOVMaster.LOV_ID;
                                oMessageDetail.ObjectDesc = strNewData;
                                oMessageDetail.ProcessId = moBaton.Messages.ProcessId;
                                oMessageDetail.ProcessDesc = "ValidationInUse";
                                oMessageDetail.Message.Text = (string)CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.VALUES_CAN_NOT_BE_DELETED, lstTokens, 1);
                                oMessageDetail.Message.Type = CEnumerator.MessageType.Warning;
                                oUsedInDetails.Add(oMessageDetail);
                                moBaton.Messages.AddRange(oUsedInDetails);
                            }
                        }
                    }

                
                
                   
                }


                // Type and size checks run for add and update even when earlier checks have
                // already failed, so their messages add to the ones already recorded.
                if (oCustomCharLOVMaster.OPERATION_ID== (int)CEnumerator.operation.CHECK_LOV_ADD  || oCustomCharLOVMaster.OPERATION_ID== (int)CEnumerator.operation.CHECK_LOV_UPDATE)
                {
                    // An empty or null value is skipped here because the empty-field check has
                    // already reported it.
                    if (intDataType >=0  && oCustomCharLOVMaster.LOV_VALUE != null &&  oCustomCharLOVMaster.LOV_VALUE.Length>0)
                    {
                        strValue = oCustomCharLOVMaster.LOV_VALUE;
                       

                        switch (intDataType)
                        {
                            // Requires a plain signed integer. The value must pass IsNumeric, must
                            // not start with "+" and must not contain an uppercase E.
                            case 0:
                                if (!oTools.IsNumeric(strValue))
                                {
                                    blnContinue  = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.INVALID_NUMERIC)
                                    , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                }

                                if (strValue.Trim().StartsWith("+") || strValue.Trim().Contains("E"))
                                {
                                    blnContinue  = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.INVALID_NUMERIC)
                                    , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                }

                                // A leading minus sign is removed, so the integer parse and the
                                // length test below work on the digits only.
                                if (strValue.Trim()[0].Equals('-'))
                                    strValue = strValue.Remove(0, 1);

                                // If the integer parse fails, which message is added depends on
                                // the text that is left. "12.5" or "99999999999" (too large for
                                // int) parse as decimal and give INVALID_INTEGER. "1-2" still
                                // holds a sign and gives INVALID_NUMERIC. Other text clears the
                                // flag without a further message here.
                                if (!int.TryParse(strValue.Trim(), out intdecimal))
                                {
                                    blnContinue  = false;
                                    if (!(strValue.Trim().Contains("+") || strValue.Trim().Contains("-")))
                                    {
                                        Decimal decimalField = new Decimal();
                                        if (Decimal.TryParse(strValue.Trim(), out decimalField))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.INVALID_INTEGER)
                                            , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                        }
                                    }
                                    else
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.INVALID_NUMERIC)
                                        , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                    }
                                }

                                // The length is measured after the sign is removed. With
                                // FIELD_SIZE 3, "-123" passes as "123", but "1234" fails.
                                if (strValue.Length > intFieldLength)
                                {
                                    blnContinue = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.VALUE_EXCEEDS_SIZE)
                                    , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                }
                                break;

                            // For this type, only the length of the untrimmed text is checked.
                            case 1:

                                 if (strValue.Length > intFieldLength)
                                {
                                    blnContinue = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.VALUE_EXCEEDS_SIZE)
                                    , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                }
                                break;

                            // Requires a plain decimal, with the same IsNumeric, plus-sign and E
                            // checks as the integer case.
                            case 2:
                                if (!oTools.IsNumeric(strValue))
                                {
                                    blnContinue  = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.INVALID_NUMERIC)
                                    , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                }

                                if (strValue.Trim().StartsWith("+") || strValue.Trim().Contains("E"))
                                {
                                    blnContinue  = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.INVALID_NUMERIC)
                                    , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                }

                                if (strValue.Trim()[0].Equals('-'))
                                    strValue = strValue.Remove(0, 1);

                                // One extra character is allowed for the decimal point. With
                                // FIELD_SIZE 5, "123.45" has 6 characters and passes.
                                if (strValue.Length > intFieldLength + 1)
                                {
                                    blnContinue = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.VALUE_EXCEEDS_SIZE)
                                    , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                }

                                // The text is split at '.'. Any text after the first point counts
                                // as the fraction; with DECIMAL_SIZE 2, "1.234" gives
                                // VALUE_EXCEEDS_DECIMAL.
                                string[] values = strValue.Split('.');
                                double DecimalPart = 0;
                                if (values.Length > 0)
                                {
                                    if (values.Length > 1)
                                    {
                                        if (values[1].Length > intDecimal)
                                        {
                                            blnContinue = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.VALUE_EXCEEDS_DECIMAL)
                                            , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                        }
                                    }
                                    // The whole-number part may have at most FIELD_SIZE minus
                                    // DECIMAL_SIZE digits unless it parses to zero. With size 5
                                    // and decimals 2, "1234.5" fails, but "0000.5" passes because
                                    // its whole part parses to 0.
                                    if (values[0].Length > intFieldLength - intDecimal)
                                    {
                                        double.TryParse(values[0].ToString(), out DecimalPart);
                                        if (DecimalPart != 0)
                                        {
                                            blnContinue = false;
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.VALUE_EXCEEDS_SIZE)
                                            , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                        }
                                    }
                                }
                                break;

                            // The value must parse as a date under the current culture. Data type
                            // codes not listed in this switch get no type or size check.
                            case 3:
                                if (!DateTime.TryParse(strValue, out DateTime date))
                                {
                                    blnContinue = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.INVALID_DATE)
                                    , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
                                }
                                break;
                        }

                    }
                }

                // This is the only place that sets Success, and it does so only when no check
                // cleared the flag.
                if (blnContinue) rc = CEnumerator.ReturnCode.Success;
            }

            catch (Exception e)
            {
                // The exception text becomes the token of ERROR_OCCURED. Messages added before the
                // exception stay on the baton, and rc remains Failed.
                lstTokens = new List<string>();
                lstTokens.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomCharLOVMaster, (int)CEnumerator.CustomCharLOVMasterMessages.ERROR_OCCURED, lstTokens, 1)
                , string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Info, null);
            }
            finally
            {
                // Runs on every exit, including the early returns, so exit diagnostics are always
                // recorded. Clearing these locals does not change rc.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                lstTokens = null;
                ds = null;
                dsParm = null;
                oMessageDetail = null;
                oUsedInDetails = null;
            }
            return rc;
        }
    }
}
