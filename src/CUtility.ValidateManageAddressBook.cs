 /*
  * Validates an address-book request held in a DataSet before it is applied. The DataSet has a
  * main sheet naming the owning object, plus optional sheets of addresses to add, update and
  * remove. ValidateManageAddressBook is the entry point. It first calls
  * ValidateDataManageAddressBook for column checks, then resolves the owner's type, subtype and ID
  * and loads the owner's stored addresses from the database. It then walks the remove, add and
  * update sheets in that order, checking format, blanks, duplicates and that referenced IDs exist,
  * so removals free addresses for adds and adds feed the update duplicate check. Problems become
  * messages in moBaton.Messages plus a SUCCESS or FAILED code, and exceptions are caught rather
  * than rethrown. GetEmailName separately pulls up to two address-like tokens out of one string.
  */
 #region NAMESPACES
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;

using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Linq;
using System.Text.RegularExpressions;
#endregion
namespace PelvaNix
{
   public partial class CUtility
        {
           #region        ManageAddressBook

            /// <summary>
            /// Method: ValidateDataManageAddressBook
            /// Purpose: To validate data manage Address book Mails address
            /// </summary>
            /// <param name="oDsInput"></param>
            /// <returns>CEnumerator.ReturnCode</returns>
            private CEnumerator.ReturnCode ValidateDataManageAddressBook(DataSet oDsInput)
            {
                // Starts at SUCCESS and is lowered to FAILED only by the main-sheet result below
                // or by an exception caught in the catch block.
                CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
                CTools oTools = null;
                List<Wrench_Shared.CMessage> lstoMessages = null;
                List<string> lstMessageDetail = null;
                string stringSheetName = string.Empty;
                string stringInputs = string.Empty;
                string stringMandatoryFields = string.Empty;
                bool blnRetVal = false;
                try
                {
                    // The START entry pairs with the END entry in finally, so both are written
                    // even when a guard below throws.
                    oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                    //throw an exception if input parameters are null
                    if (oDsInput == null)
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS,
                            (int)CEnumerator.ManageMsgAccess.BIZ_NULL_INPUT, null, (int)CEnumerator.MessageType.ERROR));

                    // A DataSet with no tables is rejected before any sheet is looked up; both
                    // throws land in the catch, which turns them into a BIZ_UPDATE_FAIL message
                    // and FAILED.
                    if (oDsInput.Tables.Count < 1)
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT,
                             (int)CEnumerator.TelbeBexMessage.INSUFFICIENT_INPUT_PARAMETERS, null, (int)CEnumerator.MessageType.ERROR));

                    // Collects messages from all four ValidateInputDataTable calls; finally copies
                    // them into moBaton.Messages, so they surface even if a later step throws.
                    lstoMessages = new List<CMessage>();
                    oTools = new CTools(ref moBaton);

                    //check presence of INPUT_MAIN table if used to retrieve details
                    stringSheetName = CEnumerator.SHEET_INPUT_MAIN;
                    // The main sheet's expected columns are passed as one comma-joined string of
                    // the four column names; OBJECT_SUB_TYPE is listed but is not among the
                    // mandatory fields built next.
                    StringBuilder stringBflds = new StringBuilder();
                    stringBflds.Append(CEnumerator.InputSheetVendorsColumns.PROCESS_ID);
                    stringBflds.Append("," + CEnumerator.InputSheetVendorsColumns.OBJECT_ID);
                    stringBflds.Append("," + CEnumerator.InputSheetVendorsColumns.OBJECT_TYPE);
                    stringBflds.Append("," + CEnumerator.InputSheetVendorsColumns.OBJECT_SUB_TYPE);

                    stringInputs = stringBflds.ToString();
                    // Mandatory fields are a subset of the listed inputs: process ID, object type
                    // and object ID, also comma-joined.
                    stringMandatoryFields = CEnumerator.InputSheetVendorsColumns.PROCESS_ID + ","
                                             + CEnumerator.InputSheetVendorsColumns.OBJECT_TYPE + ","
                                             + CEnumerator.InputSheetVendorsColumns.OBJECT_ID;

                    // This is the only call whose boolean is kept; it alone decides the return
                    // code at the end of the try block.
                    blnRetVal = oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.APPLICATION, ref lstoMessages, ref oDsInput, stringSheetName, stringInputs, stringMandatoryFields);


                    // The add sheet's column list is built whether or not the sheet is present, so
                    // the validation call below always runs for it.
                    stringSheetName = CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS;
                    StringBuilder stringADDWC = new StringBuilder();
                    stringADDWC.Append(CEnumerator.InputSheetVendorsColumns.PROCESS_ID);
                    stringADDWC.Append("," + CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_ADDRESS);
                    stringADDWC.Append("," + CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_NAME);
                    stringADDWC.Append("," + CEnumerator.InputSheetVendorsAddEmailAddressColumns.DESIGNATION);
                    stringADDWC.Append("," + CEnumerator.InputSheetVendorsAddEmailAddressColumns.COMPANY);
                    stringInputs = stringADDWC.ToString();
                    // The DataTableCollection string indexer returns null for an absent table,
                    // hence the null test first. Required columns are demanded only when the sheet
                    // has rows; otherwise stringMandatoryFields is empty and no column is
                    // required.
                    if (oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS] != null 
                        && oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows.Count>0)
                    {                          
                        // An add row needs a process ID, a name and an address; designation and
                        // company are accepted but optional.
                        stringMandatoryFields = CEnumerator.InputSheetVendorsColumns.PROCESS_ID + ","
                                                 + CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_NAME + ","
                                                 + CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_ADDRESS;

                    }     
                    else
                    {
                        stringMandatoryFields = string.Empty;
                    }
                    // The boolean result is discarded; any problems found reach the caller only
                    // through lstoMessages.
                    oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.APPLICATION, ref lstoMessages, ref oDsInput, stringSheetName, stringInputs, stringMandatoryFields);

                    // The update sheet adds EMAIL_ADDRESS_ID to the add sheet's columns, since
                    // each update row targets a stored address by ID.
                    stringSheetName = CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS;
                    StringBuilder stringUPDTWC = new StringBuilder();
                    stringUPDTWC.Append(CEnumerator.InputSheetVendorsColumns.PROCESS_ID);
                    stringUPDTWC.Append("," + CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS_ID);
                    stringUPDTWC.Append("," + CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS);
                    stringUPDTWC.Append("," + CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_NAME);
                    stringUPDTWC.Append("," + CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.DESIGNATION);
                    stringUPDTWC.Append("," + CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.COMPANY);
                    stringInputs = stringUPDTWC.ToString();
                    if (oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS] != null
                        && oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows.Count>0)
                    {
                        // Only process ID and address ID are mandatory here; address and name are
                        // checked row by row in ValidateManageAddressBook, which reports blank
                        // values with their own messages.
                        stringMandatoryFields = CEnumerator.InputSheetVendorsColumns.PROCESS_ID + ","
                                                 + CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS_ID;
                    }
                    else
                    {
                        stringMandatoryFields = string.Empty;
                    }
                    // As with the add sheet, the result is ignored and only the collected messages
                    // carry the outcome.
                    oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.APPLICATION, ref lstoMessages, ref oDsInput, stringSheetName, stringInputs, stringMandatoryFields);

                    // Remove rows list both an ID and an address because ValidateManageAddressBook
                    // identifies a row with ID "-1" by its address text instead.
                    stringSheetName = CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS;
                    StringBuilder stringRMWC = new StringBuilder();
                    stringRMWC.Append(CEnumerator.InputSheetVendorsColumns.PROCESS_ID);
                    stringRMWC.Append("," + CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS_ID);
                    stringRMWC.Append("," + CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS);
                    stringInputs = stringRMWC.ToString();
                    if (oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS] != null
                        && oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows.Count > 0)
                    {
                        // Only process ID and address ID are mandatory, so a remove row may leave
                        // EMAIL_ADDRESS blank when it gives a real ID.
                        stringMandatoryFields = CEnumerator.InputSheetVendorsColumns.PROCESS_ID + ","
                                                 + CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS_ID;
                    }
                    else
                    {
                        stringMandatoryFields = string.Empty;
                    }
                    // The fourth call's result is also discarded; its messages join the others in
                    // lstoMessages.
                    oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.APPLICATION, ref lstoMessages, ref oDsInput, stringSheetName, stringInputs, stringMandatoryFields);


                    // Failures reported for the add, update or remove sheets do not change
                    // eReturnCode here; only the main-sheet result does.
                    if (blnRetVal == false)
                    {
                        eReturnCode = CEnumerator.ReturnCode.FAILED;
                    }
                }
                catch (Exception ex)
                { 
                    // The exception text is passed as message detail so the caller sees why
                    // validation stopped.
                    eReturnCode = CEnumerator.ReturnCode.FAILED;                    
                    lstMessageDetail = new List<string>();
                    lstMessageDetail.Add(ex.Message);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS,
                      (int)CEnumerator.ManageMsgAccess.BIZ_UPDATE_FAIL, lstMessageDetail, (int)CEnumerator.MessageType.ERROR));
                }
                finally
                {
                    // Runs on success, failure and exception alike, so sheet-level messages are
                    // never lost when a later step throws.
                    if (lstoMessages != null && lstoMessages.Count > 0)
                        moBaton.Messages.AddRange(lstoMessages);

                    // Closes the diagnosis bracket opened at the start of the try block; the
                    // nulling below only drops local references.
                    oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                    oDiagnostics = null;
                    stringSheetName = null;
                    stringInputs = null;
                    stringMandatoryFields = null;
                    lstoMessages = null;
                    lstMessageDetail = null;
                }
                return eReturnCode;
            }


            /// <summary>
            /// Function: GetEmailName
            /// To get the mail name.
            /// </summary>
            /// <param name="sEmailId"></param>
            /// <param name="sEmailName"></param>
            /// <param name="sCompany"></param>
            /// <returns>CEnumerator.ReturnCode</returns>
            public CEnumerator.ReturnCode GetEmailName(string sEmailId, ref string sEmailName,ref string sCompany)
            {
                CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
                CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.FAILED;
                Match oMatch = null;
                Match oNextMatch = null;
                List<string> lstMessageDetail = null;

                try
                {
                    oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                    // One or more word characters with optional parts joined by '-', '+' or '.',
                    // then '@', a domain of labels joined by '-' or '.', a dot and a final label.
                    // The pattern is unanchored, so it finds a token anywhere inside surrounding
                    // text.
                    string stringMailPattern = @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
                    Regex oRegex = new Regex(stringMailPattern);
                    // Regex.Match throws ArgumentNullException for a null sEmailId; the catch
                    // reports that as a NULL_INPUT message and returns FAILED.
                    oMatch = oRegex.Match(sEmailId);
                    // When no token is found, FAILED is returned and both ref parameters keep the
                    // values the caller passed in.
                    if (!oMatch.Success)
                    {
                        eRetVal = CEnumerator.ReturnCode.FAILED;                        
                    }
                    else
                    {
                        sEmailName = oMatch.Value;
                        // NextMatch resumes scanning after the first token. For input holding two
                        // address-like tokens separated by a semicolon, the first becomes
                        // sEmailName and the second sCompany. With only one token, sCompany is
                        // left as passed.
                        oNextMatch = oMatch.NextMatch();
                        if(oNextMatch.Success)
                        {
                            sCompany= oNextMatch.Value;
                        }
                        // SUCCESS depends only on the first match; a missing second token is not
                        // an error.
                        eRetVal = CEnumerator.ReturnCode.SUCCESS;
                    }

                }
                catch (Exception ex)
                {
                    // The exception text becomes message detail, and eRetVal is set to FAILED
                    // again so the result does not depend on how far the try block got.
                    lstMessageDetail = new List<string>();
                    lstMessageDetail.Add(ex.Message);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATION,
                        (int)CEnumerator.ApplicationMessage.NULL_INPUT, lstMessageDetail, (int)CEnumerator.MessageType.ERROR));
                    eRetVal = CEnumerator.ReturnCode.FAILED;
                }
                finally
                {  
                    // Ends the diagnosis bracket on every path, including the no-match path, which
                    // returns without touching the ref parameters.
                    oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                    oDiagnostics = null;
                    oMatch = null;
                    lstMessageDetail = null;
                }
                return eRetVal;
            }
            /// <summary>
            /// Method: ValidateManageAddressBook
            /// Purpose: To validate manage address book mail address
            /// </summary>
            /// <param name="oDsInput"></param>
            /// <returns>CEnumerator.ReturnCode</returns>
            public CEnumerator.ReturnCode ValidateManageAddressBook(DataSet oDsInput)
            {
                CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
                CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                CTools oTools = null;
                CDBManager oDBManager = null;
                string stringSQLQuery = string.Empty;
                string stringParams = string.Empty;
                List<string> lstQuery = null;
                List<string> lstParameters = null;
                List<string> lstMessageDetail = null;
                List<string> lstEmailAddressId = null;
                // Uppercase set of addresses that will exist once the request is applied; removals
                // take entries out and add rows put entries in, so all duplicate tests here ignore
                // letter case.
                List<string> lstTotEmailAddress = null;
                // Maps each stored address ID to its stored address in original case; filled once
                // from the database and used only by the update duplicate check.
                Dictionary<int,string> dctIDandemail = new Dictionary<int, string>();
                // Uppercase addresses introduced by add rows and by update rows processed so far,
                // so later update rows cannot reuse them.
                List<string> lstNewEmailAddress = new List<string>();
                DataSet oDsData = null;
                DataSet oDsParam = null;
                // Any failed row check clears this flag, but checking continues so every kind of
                // problem is reported in one pass.
                bool blnValidate = true;
                int intObjectType = 0;
                int intObjectId = -1;
                int intObjectSubType = 0;
                // Counts remove rows identified by address (ID "-1") whose address passes the
                // format check; it adds to the database row count in the remove check.
                int intTotalInActiveExists = 0;
                int intEmailAddressId = 0;
                try
                {
                    oTools = new CTools(ref moBaton);
                    oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                    // Unlike ValidateDataManageAddressBook, the guard below also requires the main
                    // sheet to exist with at least one row, because its first row is read
                    // afterwards without further checks.
                    oDBManager = new CDBManager(ref moBaton);

                    //Throw an exception if input parameters are null
                    if (oDsInput == null || oDsInput.Tables.Count < 1 || 
                        oDsInput.Tables.Contains(CEnumerator.SHEET_INPUT_MAIN) == false || oDsInput.Tables[CEnumerator.SHEET_INPUT_MAIN].Rows.Count <1 )
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS,
                            (int)CEnumerator.ManageMsgAccess.BIZ_NULL_INPUT, null, (int)CEnumerator.MessageType.ERROR));


                    // Column-level problems stop validation here; the return happens inside try,
                    // so finally still writes the END diagnosis entry.
                    if (ValidateDataManageAddressBook(oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        eReturnCode = CEnumerator.ReturnCode.FAILED;
                        return eReturnCode;
                    }

                    // int.TryParse sets the out value to 0 on failure, so a non-numeric object
                    // type is treated as type 0 and takes the non-user branch below.
                    int.TryParse(oDsInput.Tables[CEnumerator.SHEET_INPUT_MAIN].Rows[0][CEnumerator.InputSheetVendorsMainColumns.OBJECT_TYPE].ToString(),out intObjectType);
                    // A missing or non-numeric subtype becomes -1 rather than TryParse's 0, which
                    // keeps it apart from a real subtype of 0 in the operator choice below.
                    if(!int.TryParse(oDsInput.Tables[CEnumerator.SHEET_INPUT_MAIN].Rows[0][CEnumerator.InputSheetVendorsMainColumns.OBJECT_SUB_TYPE].ToString(), out intObjectSubType))
                    {
                        intObjectSubType = -1;
                    }

                    // For user objects the OBJECT_ID cell holds a login name, not a number; it is
                    // matched with EQUALS against LOGIN_NAME in USER_MSTR and the LOGIN_ID read
                    // into intObjectId.
                    if (intObjectType == (int)CEnumerator.WrenchObject.USER)
                    {
                        oDsParam = new DataSet();
                        CSQLManager.MakeParm(ref oDsParam, CEnumerator.ManageUsersColumns.LOGIN_NAME
                            , CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables[CEnumerator.SHEET_INPUT_MAIN].Rows[0][CEnumerator.InputSheetVendorsMainColumns.OBJECT_ID].ToString(),
                            CEnumerator.DBManager.DBOperators.EQUALS);
                        oDBManager.GetFieldValue(CEnumerator.DBTable.USER_MSTR, CEnumerator.ManageUsersColumns.LOGIN_ID, ref intObjectId, oDsParam);
                    }
                    else
                    {
                        // For other objects the cell is parsed directly; a non-numeric value
                        // leaves intObjectId at 0, not its initial -1.
                        int.TryParse(oDsInput.Tables[CEnumerator.SHEET_INPUT_MAIN].Rows[0][CEnumerator.InputSheetVendorsMainColumns.OBJECT_ID].ToString(), out intObjectId);

                    }


                    lstTotEmailAddress = new List<string>();

                    lstQuery = new List<string>();
                    lstParameters = new List<string>();
                    // The GET_EMAIL_ADDRESS query receives its arguments by position: object type,
                    // object ID, a comparison operator, then the subtype.
                    lstParameters.Add(intObjectType.ToString());
                    lstParameters.Add(intObjectId.ToString());

                    // "<>" is passed only for a user whose subtype is -1, so the query compares
                    // subtype against -1 with "<>"; every other case compares with "=". A user row
                    // with a blank subtype gives the parameters type, login ID, "<>", "-1".
                    if(intObjectType == (int)CEnumerator.WrenchObject.USER && intObjectSubType==-1)
                        lstParameters.Add("<>");
                    else
                        lstParameters.Add("=");

                    lstParameters.Add(intObjectSubType.ToString());

                    lstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookQuery.GET_EMAIL_ADDRESS,
                           lstParameters));

                    oDsData = oDBManager.GetData(lstQuery);
                    // If the query returns nothing, dctIDandemail and lstTotEmailAddress stay
                    // empty, so every add is new and update duplicates are checked only against
                    // lstNewEmailAddress.
                    if (oDsData != null && oDsData.Tables.Count > 0 && oDsData.Tables[0].Rows.Count > 0)
                    {
                        for (int inti = 0; inti < oDsData.Tables[0].Rows.Count; inti++)
                        {
                            // Convert.ToInt32 throws on a non-numeric ID and Dictionary.Add throws
                            // on a repeated one; either ends validation in the catch with
                            // BIZ_UPDATE_FAIL.
                            dctIDandemail.Add(Convert.ToInt32(oDsData.Tables[0].Rows[inti][CEnumerator.InputVendorsEmailAddressSheetColumns.EMAIL_ADDRESS_ID].ToString()), oDsData.Tables[0].Rows[inti]
                                [CEnumerator.InputVendorsEmailAddressSheetColumns.EMAIL_ADDRESS].ToString());

                            // Addresses that differ only in case collapse into one uppercase entry
                            // here, while dctIDandemail keeps each row in its stored case.
                            if (!lstTotEmailAddress.Contains(oDsData.Tables[0].Rows[inti]
                                [CEnumerator.InputVendorsEmailAddressSheetColumns.EMAIL_ADDRESS].ToString().ToUpper()))
                            {
                                lstTotEmailAddress.Add(oDsData.Tables[0].Rows[inti]
                            [CEnumerator.InputVendorsEmailAddressSheetColumns.EMAIL_ADDRESS].ToString().ToUpper());
                            }
                        }
                    }

                    // Removals are processed before adds so that an address removed in this
                    // request no longer counts as existing when the add sheet reuses it.
                    if (oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS] != null && oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows.Count > 0)
                    {
                        
                        // Holds distinct numeric IDs as written in the sheet; the test is on the
                        // text, so "07" and "7" both pass and both are kept.
                        lstEmailAddressId = new List<string>();
                        for (int inti = 0; inti < oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows.Count; inti++)
                        {
                            // A row goes here only if its ID is not "-1", not already listed and
                            // parses as an integer; rows with repeated or non-numeric IDs match
                            // neither branch and are left out, which later makes the count check
                            // fail.
                            if (!oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS_ID].ToString().Equals("-1")
                                 && !lstEmailAddressId.Contains(oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS_ID].ToString())
                                 && int.TryParse(oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS_ID].ToString(), out intEmailAddressId))
                            {
                                lstEmailAddressId.Add(oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS_ID].ToString());
                            }
                            else if(oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS_ID].ToString().Equals("-1"))
                            {
                                    // The address is trimmed before the format check; an invalid
                                    // one clears blnValidate and adds the INVALID_EMAIL_ADDRESS
                                    // message only if an equal one is not already present.
                                    if(ValidateEmailID(oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS].ToString().Trim())!=CEnumerator.ReturnCode.SUCCESS)
                                    {
                                        blnValidate = false;
                                        if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT,(int)CEnumerator.ManageAddressBookEmailAddressMessage.INVALID_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR)))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT,
                            (int)CEnumerator.ManageAddressBookEmailAddressMessage.INVALID_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR));
                                        }
                                    }else
                                    {
                                        // A well-formed address row is counted even when the
                                        // address is not stored; if it is in the set, it is taken
                                        // out so an add row may use it again.
                                        intTotalInActiveExists = intTotalInActiveExists + 1;
                                        if(lstTotEmailAddress.Contains(oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows[inti]
                                [CEnumerator.InputVendorsUpdateEmailAddressSheetColumns.EMAIL_ADDRESS].ToString().ToUpper()))
                                        {
                                            lstTotEmailAddress.Remove(oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows[inti]
                                [CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS].ToString().ToUpper());
                                        }
                                    }
                            }
                        }


                        // When no numeric IDs were collected, "-1" is passed so the count query
                        // still receives a parameter.
                        lstQuery = new List<string>(); lstParameters = new List<string>();
                        if (lstEmailAddressId.Count > 0)
                            lstParameters.Add(string.Join(",", lstEmailAddressId.ToArray()));
                        else
                            lstParameters.Add("-1");
                        lstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookQuery.GET_TOTAL_COUNT_EMAIL_ADDRESS,
                           lstParameters));
                        oDsData = oDBManager.GetData(lstQuery);
                        // Remove rows with IDs 10, 11 and -1 (valid address) give the list "10,11"
                        // and a count of 1; the check passes only when the query returns 2 rows,
                        // since 2 + 1 = 3. A repeated ID makes the sums differ. This message is
                        // added without the duplicate test used elsewhere.
                        if (oDsData.Tables[0].Rows.Count + intTotalInActiveExists != oDsInput.Tables[CEnumerator.SHEET_INPUT_REMOVE_EMAIL_ADDRESS].Rows.Count)
                        {
                            blnValidate = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.INVALID_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR));
                        }else
                        {
                            // Only after the counts agree are the returned stored addresses taken
                            // out of the set, making them free for the add rows that follow.
                            for (int inti = 0; inti < oDsData.Tables[0].Rows.Count; inti++)
                            {
                                if (lstTotEmailAddress.Contains(oDsData.Tables[0].Rows[inti]
                                [CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS].ToString().ToUpper()))
                                {
                                    lstTotEmailAddress.Remove(oDsData.Tables[0].Rows[inti]
                                [CEnumerator.InputSheetVendorsRemoveEmailAddressColumns.EMAIL_ADDRESS].ToString().ToUpper());
                                }
                            }
                        }
                    }


                    // Add rows are checked one by one; a row can raise several different messages,
                    // and each kind is added at most once through the Contains test.
                    if (oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS] != null && oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows.Count > 0)
                    {
                        for (int inti = 0; inti < oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows.Count; inti++)
                        {
                            // A DBNull or whitespace-only address goes to the EMPTY_EMAIL_ADDRESS
                            // branch; otherwise the trimmed text must pass ValidateEmailID.
                            if (oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_ADDRESS] != DBNull.Value 
                                && oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_ADDRESS]
                                 .ToString().Trim().Length > 0)
                             {
                                 if (ValidateEmailID(oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_ADDRESS].ToString().Trim()) != CEnumerator.ReturnCode.SUCCESS)
                                 {
                                     blnValidate = false;
                                     if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.INVALID_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR)))
                                     {
                                         moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.INVALID_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR));
                                     }
                                 }
                             }else
                             {
                                 blnValidate = false;
                                 if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMPTY_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR)))
                                 {
                                     moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMPTY_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR));
                                 }
                             }

                        // The name is checked independently of the address, so a row with both
                        // blank raises both empty messages.
                        if (oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_NAME]== DBNull.Value 
                              || oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_NAME].ToString().Trim().Length == 0)
                        {
                            blnValidate = false;
                            if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMPTY_EMAIL_NAME, null, (int)CEnumerator.MessageType.ERROR)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMPTY_EMAIL_NAME, null, (int)CEnumerator.MessageType.ERROR));
                            }
                        }

                        // The duplicate test covers stored addresses not removed above and
                        // addresses from earlier add rows. A blank address is tracked as "", so a
                        // second blank add row also raises the already-exists message.
                        if(!lstTotEmailAddress.Contains(oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_ADDRESS].ToString().Trim().ToUpper()))
                        {
                            lstTotEmailAddress.Add(oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_ADDRESS].ToString().Trim().ToUpper());
                            lstNewEmailAddress.Add(oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_ADDRESS].ToString().Trim().ToUpper());
                        }
                        else
                        {
                            // The detail list carries the trimmed address in its original case;
                            // the Contains test compares against a message built with no detail.
                            blnValidate = false;
                            lstParameters = new List<string>();
                            lstParameters.Add(oDsInput.Tables[CEnumerator.SHEET_INPUT_ADD_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsAddEmailAddressColumns.EMAIL_ADDRESS].ToString().Trim());
                            if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMAIL_ADDRESS_ALREADY_EXISTS, null, (int)CEnumerator.MessageType.ERROR)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMAIL_ADDRESS_ALREADY_EXISTS, lstParameters, (int)CEnumerator.MessageType.ERROR));
                            }
                        }
                        }
                    }


                    // Update runs after add, but it checks duplicates against dctIDandemail, which
                    // holds only the stored addresses. Addresses removed in this request do not
                    // affect it; addresses added or set by earlier rows are also checked.
                    if (oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS] != null && oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows.Count > 0)
                    {
                        // Reused to collect distinct numeric IDs of the update rows for the
                        // existence check after the loop.
                        lstEmailAddressId = new List<string>();
                        for (int inti = 0; inti < oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows.Count; inti++)
                        {
                            // Only a non-blank address is format-checked, duplicate-checked and
                            // recorded; a blank one goes to the empty-address branch below.
                            if (oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS] != DBNull.Value
                                && oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS]
                                 .ToString().Trim().Length > 0)
                            {
                                if (ValidateEmailID(oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS].ToString().Trim()) != CEnumerator.ReturnCode.SUCCESS)
                                {
                                    blnValidate = false;
                                    if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.INVALID_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR)))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.INVALID_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR));
                                    }
                                }
                               

                                // This reports an address stored under a different ID.
                                // Convert.ToInt32 throws on a non-numeric ID, which ends in the
                                // catch. The comparison here ignores letter case.
                                if (dctIDandemail.Count(x => ((x.Key != Convert.ToInt32(oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS_ID].ToString())) && x.Value.ToUpper()==oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS].ToString().Trim().ToUpper()))>0
                                    || lstNewEmailAddress.Contains(oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS].ToString().Trim().ToUpper()))
                                {
                                    // The offending address is passed as message detail, as in the
                                    // add branch, and the message is added only if an equal one is
                                    // not already present.
                                    blnValidate = false;
                                    lstParameters = new List<string>();
                                    lstParameters.Add(oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS].ToString().Trim());
                                    if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMAIL_ADDRESS_ALREADY_EXISTS, null, (int)CEnumerator.MessageType.ERROR)))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMAIL_ADDRESS_ALREADY_EXISTS, lstParameters, (int)CEnumerator.MessageType.ERROR));
                                    }
                                }
                                // The address is recorded even when it was just flagged, so a
                                // later update row setting the same address is flagged too.
                                lstNewEmailAddress.Add(oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS].ToString().Trim().ToUpper());

                            }
                            else if(oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS] == DBNull.Value
                                || oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS]
                                 .ToString().Trim().Length == 0)
                            {
                                // Raised for a DBNull or whitespace-only address; the row still
                                // goes through the name check and ID collection below.
                                blnValidate = false;
                                if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMPTY_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR)))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMPTY_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR));
                                }
                            }

                            if (oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_NAME] == DBNull.Value
                                || oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_NAME].ToString().Trim().Length == 0)
                            {
                                // A blank name on an update row is reported with the same message
                                // used for add rows.
                                blnValidate = false;
                                if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMPTY_EMAIL_NAME, null, (int)CEnumerator.MessageType.ERROR)))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.EMPTY_EMAIL_NAME, null, (int)CEnumerator.MessageType.ERROR));
                                }
                            }

                            // Same rule as the remove sheet but without a "-1" case: repeated or
                            // non-numeric IDs are left out and surface only through the count
                            // check below.
                            if (!lstEmailAddressId.Contains(oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS_ID].ToString())
                                && int.TryParse(oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS_ID].ToString(), out intEmailAddressId))
                            {
                                lstEmailAddressId.Add(oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows[inti][CEnumerator.InputSheetVendorsUpdateEmailAddressColumns.EMAIL_ADDRESS_ID].ToString());
                            }

                        }

                        lstQuery = new List<string>(); lstParameters = new List<string>();
                        // There is no "-1" fallback here; when no numeric IDs were collected the
                        // query receives an empty string as its parameter.
                        lstParameters.Add(string.Join(",", lstEmailAddressId.ToArray()));
                        lstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookQuery.GET_TOTAL_COUNT_EMAIL_ADDRESS,
                           lstParameters));
                        oDsData = oDBManager.GetData(lstQuery);
                        // For two update rows that both give ID 5, the list holds only "5", so the
                        // check passes only if the query returns two rows for it; this INVALID
                        // message is added without a duplicate test.
                        if (oDsData.Tables[0].Rows.Count != oDsInput.Tables[CEnumerator.SHEET_INPUT_UPDATE_EMAIL_ADDRESS].Rows.Count)
                        {
                            blnValidate = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SUPPORT, (int)CEnumerator.ManageAddressBookEmailAddressMessage.INVALID_EMAIL_ADDRESS, null, (int)CEnumerator.MessageType.ERROR));
                        }
                    }

                    // blnValidate collects the results of every row check from the remove, add and
                    // update sheets.
                    if (!blnValidate)
                    {
                        eReturnCode = CEnumerator.ReturnCode.FAILED;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a throw from the guard or from a conversion in the
                    // loops, ends here with FAILED and the exception text as detail.
                    eReturnCode = CEnumerator.ReturnCode.FAILED;
                    lstMessageDetail = new List<string>();
                    lstMessageDetail.Add(ex.Message);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACCESS,
                        (int)CEnumerator.ManageMsgAccess.BIZ_UPDATE_FAIL, lstMessageDetail, (int)CEnumerator.MessageType.ERROR));
                }
                finally
                {
                    // Runs on the early return, on failure and on exception alike, writing the END
                    // diagnosis entry; the nulling below only drops local references.
                    oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                    oDiagnostics = null;
                    oDBManager = null;
                    lstMessageDetail = null;
                    lstQuery = null;
                    lstParameters = null;
                    stringSQLQuery = null;
                    stringParams = null;
                    oDsData = null;
                    lstEmailAddressId = null;
                    lstTotEmailAddress = null;
                    dctIDandemail = null;
                    oDsParam = null;
                }
                return eReturnCode;

            }


        #endregion
    }
}
