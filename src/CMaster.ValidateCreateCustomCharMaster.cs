/*
 * Validates a CustomCharMaster before creation and returns Success only when every rule passes,
 * Failure otherwise. Failed input validation, missing Create access or a null object end the run
 * at once; after that, each failing rule adds a BizLogic message to moBaton.Messages and clears
 * isValid, so one call can report several problems. CHAR_NAME is checked for forbidden characters,
 * reserved words and an existing CUSTOM_CHAR_MSTR row. DATA_TYPE then sets the size rules, and
 * CHAR_TYPE adds its own limits and, for SQLDecimal, runs the supplied query. The method can
 * change DATA_TYPE, DECIMAL_SIZE, FIELD_SIZE and QUERY on the passed object, and those changes
 * feed the later checks on the default value and IS_MANDATORY.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Masters;
using static Wrench_Shared.CEnumerator.Modules;
using static Wrench_Shared.CEnumerator.Objects;
using static Wrench_Shared.CEnumerator.SecurityAccess;
using static Wrench_Shared.CEnumerator.ReturnCode;
using System.Data.SqlClient;


namespace PelvaNix
{
    public partial class CMaster
    {

        #region "ValidateCreateCustomCharMaster"
        /// <summary>
        /// Failure details exist only as messages, so callers read moBaton.Messages after a Failure
        /// result.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateCustomCharMaster(CustomCharMaster oCustomCharMaster)
        {
            // Stays Failure on every early return and on the catch path; only the final isValid
            // check sets Success.
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics shmDgs = new CDiagnostics(ref moBaton);
            CDBManager shmDB = new CDBManager(ref moBaton);

            //Initialize the modules

            CTools shmTools = new CTools(ref moBaton);
            CSecurity shmSC = new CSecurity(ref moBaton);
            DataSet ShmData = new DataSet();
            DataSet moData = new DataSet();
            List<string> mailSrtCOnd = null;
            List<Wrench_Shared.CMessage> moMessages = new List<Wrench_Shared.CMessage>();
            bool isValid = true;

            // Any one of these characters in CHAR_NAME rejects it, including '_', '-', quotes and
            // the backslash; commas and double spaces are checked separately.
            char[] splChars = ("%!@#$%^&*()?/><:;'\\|}]{[_~`+=-" + "\"").ToCharArray();

            try
            {
                // Start the WrenchDiagnose, IN
                shmDgs.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.In);

                //Input validation

                if (!shmTools.ValidateInputData(oCustomCharMaster, ref moMessages))
                {
                    if ((moMessages != null) && (moMessages.Count > 0))
                    {
                        moBaton.Messages.AddRange(moMessages);
                    }

                    return enReturnCode;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);

                // Requires VALID access for Create on the Agency object with the given number; any
                // other result returns Failure without adding a message here.
                if (oSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.Agency, 30, CEnumerator.Masters.Security.Create, moBaton.msLoginName) != CEnumerator.SecurityAccess.VALID)
                {
                    return enReturnCode;
                }



                // Input Validation


                if ((oCustomCharMaster == null))
                {
                    isValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic,2));
                    return enReturnCode;


                }
              

               
                // A null or empty name gets one message, and none of the other name rules run,
                // including the duplicate lookup.
                if ((oCustomCharMaster.CHAR_NAME == null) ||
                   (oCustomCharMaster.CHAR_NAME.ToString().Length == 0))

                {
                    isValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic,344));
                }
                else
                {
                    // The name rules are independent, so "A  B,C" collects both the double-space
                    // and the comma messages.
                    if (oCustomCharMaster.CHAR_NAME.ToString().Contains("  "))
                    {
                        isValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 77));
                    }

                    if (oCustomCharMaster.CHAR_NAME.ToString().Contains(","))
                    {
                        isValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 78));
                    }

                    if (oCustomCharMaster.CHAR_NAME.IndexOfAny(splChars) >= 0)
                    {
                        isValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 79));
                    }
                    // Reserved names are compared after trimming and upper-casing, so " task code
                    // " is rejected as well.
                    if ((oCustomCharMaster.CHAR_NAME.ToString().Trim().ToUpper() == "TASK CODE") || (oCustomCharMaster.CHAR_NAME.ToString().Trim().ToUpper() == "ACTUAL START") || (oCustomCharMaster.CHAR_NAME.ToString().Trim().ToUpper() == "ACTUAL FINISH"))
                    {
                        isValid = false;
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(BizLogic, 80));
                    }

                    //Check Duplicate Name


                    CSQLManager.MakeParm(ref ShmData, "CHAR_NAME", DataTypes.SQLChar, oCustomCharMaster.CHAR_NAME, DBOperators.Equals);



                    // Any CUSTOM_CHAR_MSTR row whose CHAR_NAME equals the new name, passed as the
                    // parameter in ShmData, marks a duplicate; the lookup runs even when the name
                    // already failed a rule above.
                    if (shmDB.GetRowCount("CUSTOM_CHAR_MSTR", "CHAR_NAME", ShmData) > 0)
                    {
                        isValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 388));
                    }
                }


              
                // Validate DataType either for DECIMAL_SIZE or FIELD_SIZE
                if ((oCustomCharMaster.DATA_TYPE == null) ||
                (!Enum.IsDefined(typeof(CEnumerator.DBManager.DataTypes), oCustomCharMaster.DATA_TYPE)))
                {
                    // When DATA_TYPE is missing or undefined, the size rules are skipped, but the
                    // CHAR_TYPE and later checks still run.
                    isValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 304));
                }
                else
                {
                    // A positive DECIMAL_SIZE turns any DATA_TYPE other than SQLInteger or SQLChar
                    // into SQLDecimal on the caller's object before the switch, so SQLDateTime
                    // with DECIMAL_SIZE 2 is validated as a decimal. Integer and Char keep their
                    // type and are flagged for the decimal size in their own cases.
                    if (oCustomCharMaster.DECIMAL_SIZE != null)
                    {
                        if ((oCustomCharMaster.DECIMAL_SIZE > 0) &&
                            (oCustomCharMaster.DATA_TYPE != (int)CEnumerator.DBManager.DataTypes.SQLInteger) &&
                            (oCustomCharMaster.DATA_TYPE != (int)CEnumerator.DBManager.DataTypes.SQLChar))
                        {
                            oCustomCharMaster.DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.SQLDecimal;
                        }
                    }
                    // Each data type sets its own FIELD_SIZE and DECIMAL_SIZE bounds; a defined
                    // type without a case here has no size rule.
                    switch (oCustomCharMaster.DATA_TYPE)
                    {
                        // SQLInteger needs FIELD_SIZE from 1 to 15 and no positive DECIMAL_SIZE.
                        case (int)CEnumerator.DBManager.DataTypes.SQLInteger:
                            if ((oCustomCharMaster.FIELD_SIZE == null) ||
                           (oCustomCharMaster.FIELD_SIZE < 1))
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 345));
                            }

                            if (oCustomCharMaster.FIELD_SIZE > 15)
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 94));
                            }
                            if (oCustomCharMaster.DECIMAL_SIZE != null)
                            {
                                if (oCustomCharMaster.DECIMAL_SIZE > 0)
                                {
                                    isValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 85));
                                }
                            }
                            break;
                        // SQLChar breaks out at once on a missing or zero FIELD_SIZE, so the 4000
                        // limit and the decimal check are not reported alongside it.
                        case (int)CEnumerator.DBManager.DataTypes.SQLChar:
                            if ((oCustomCharMaster.FIELD_SIZE == null) ||
                           (oCustomCharMaster.FIELD_SIZE < 1))
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 345));
                                break;
                            }

                            if (oCustomCharMaster.FIELD_SIZE > 4000)
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 87));
                            }

                            if ((oCustomCharMaster.DECIMAL_SIZE != null) &&
                                (oCustomCharMaster.DECIMAL_SIZE > 0))
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 85));
                            }

                            break;
                        // SQLDecimal needs FIELD_SIZE from 1 to 15, and a DECIMAL_SIZE of at least
                        // 1 that is smaller than FIELD_SIZE; FIELD_SIZE 10 with DECIMAL_SIZE 2
                        // passes, while 10 with 10 fails.
                        case (int)CEnumerator.DBManager.DataTypes.SQLDecimal:
                            if ((oCustomCharMaster.FIELD_SIZE == null) ||
                            (oCustomCharMaster.FIELD_SIZE < 1))
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 345));
                            }

                            if (oCustomCharMaster.FIELD_SIZE > 15)
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 94));
                            }

                            if ((oCustomCharMaster.DECIMAL_SIZE == null) ||
                            (oCustomCharMaster.DECIMAL_SIZE < 1))
                            {
                                isValid = false;
                                // Passes "Decimal value" as the substitution text for message 87.
                                mailSrtCOnd = new List<string>();
                                mailSrtCOnd.Add("Decimal value");
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 87, mailSrtCOnd));
                            }

                            if ((oCustomCharMaster.DECIMAL_SIZE != null) &&
                                (oCustomCharMaster.FIELD_SIZE != null))
                            {
                                if (oCustomCharMaster.DECIMAL_SIZE >= oCustomCharMaster.FIELD_SIZE)
                                {

                                    isValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 86));
                                }
                            }

                            break;
                        // SQLDateTime clears the sizes and QUERY on the caller's object, so later
                        // FIELD_SIZE checks see 0. CHAR_TYPE may be null or SQLInteger here, but a
                        // null CHAR_TYPE still fails the required check that follows.
                        case (int)CEnumerator.DBManager.DataTypes.SQLDateTime:
                            oCustomCharMaster.DECIMAL_SIZE = 0;
                            oCustomCharMaster.FIELD_SIZE = 0;
                            oCustomCharMaster.QUERY = null;
                            if ((oCustomCharMaster.CHAR_TYPE != null) &&
                                (oCustomCharMaster.CHAR_TYPE != (int)CEnumerator.DBManager.DataTypes.SQLInteger))
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 89));
                            }
                            break;
                    }
                }

               
                // CHAR_TYPE is required and must name a DataTypes member, whatever DATA_TYPE is.
                if ((oCustomCharMaster.CHAR_TYPE == null) ||
                    (!Enum.IsDefined(typeof(CEnumerator.DBManager.DataTypes), oCustomCharMaster.CHAR_TYPE)))
                {
                    isValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 306));
                }
                else
                {
                    switch (oCustomCharMaster.CHAR_TYPE)
                    {
                        // SQLInteger has no extra rule.
                        case (int)CEnumerator.DBManager.DataTypes.SQLInteger:
                            break;
                        // SQLChar limits FIELD_SIZE to 256, tighter than the 4000 allowed for a
                        // SQLChar DATA_TYPE.
                        case (int)CEnumerator.DBManager.DataTypes.SQLChar:
                            if ((oCustomCharMaster.FIELD_SIZE != null) &&
                                (oCustomCharMaster.FIELD_SIZE > 256))
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 88));
                            }
                            break;
                        // SQLDecimal needs a QUERY, which is executed here through GetData; a null
                        // result counts the same as a missing query.
                        case (int)CEnumerator.DBManager.DataTypes.SQLDecimal:
                            if ((oCustomCharMaster.QUERY == null) ||
                              (oCustomCharMaster.QUERY.ToString().Length == 0))
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 303));
                            }
                            else
                            {
                                moData = shmDB.GetData(oCustomCharMaster.QUERY.ToString(),false);
                                if (moData == null)
                                {
                                    isValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 303));
                                }
                                else if (moData.Tables.Count > 1)
                                {
                                    isValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 81));
                                }
                                else if ((moData.Tables.Count > 0) &&
                                   (moData.Tables[0].Columns.Count > 2))
                                {
                                    isValid = false;
                                    moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 82));
                                }
                                else if ((moData.Tables.Count > 0) &&
                                   (moData.Tables[0].Columns.Count <= 2))
                                {
                                    // The first column's .NET type name must match DATA_TYPE:
                                    // SQLInteger expects System.Int32, SQLChar System.String and
                                    // SQLDecimal System.Decimal. Any other DATA_TYPE leaves
                                    // sDBType empty, which never equals a type name, so the
                                    // message is always added.
                                    var sDBType = string.Empty;
                                    var sSelType = moData.Tables[0].Columns[0].DataType.ToString();
                                    if (oCustomCharMaster.DATA_TYPE.Value == (int)CEnumerator.DBManager.DataTypes.SQLInteger)
                                    {
                                        sDBType = "System.Int32";
                                    }
                                    else if (oCustomCharMaster.DATA_TYPE.Value == (int)CEnumerator.DBManager.DataTypes.SQLChar)
                                    {
                                        sDBType = "System.String";
                                    }
                                    else if (oCustomCharMaster.DATA_TYPE.Value == (int)CEnumerator.DBManager.DataTypes.SQLDecimal)
                                    {
                                        sDBType = "System.Decimal";
                                    }

                                    if (sDBType != sSelType)
                                    {
                                        isValid = false;
                                        moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 83));
                                    }

                                }
                            }
                            break;
                    }
                }

                // The length check applies only when FIELD_SIZE is positive, so a SQLDateTime
                // type, whose FIELD_SIZE was reset to 0 above, skips it.
                if (oCustomCharMaster.DEFAULT_VALUE != null)
                {
                    if ((oCustomCharMaster.FIELD_SIZE != null) &&
                        (oCustomCharMaster.FIELD_SIZE > 0))
                    {
                        if (oCustomCharMaster.DEFAULT_VALUE.Length > oCustomCharMaster.FIELD_SIZE)
                        {
                            isValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 84));
                        }

                    }

                    // The content must parse for the DATA_TYPE, possibly coerced above; SQLChar
                    // and other types have no content rule.
                    switch (oCustomCharMaster.DATA_TYPE)
                    {
                        case (int)CEnumerator.DBManager.DataTypes.SQLInteger:
                            // Both integer rules can fire for one value: "1.5" fails int.TryParse
                            // and contains '.', so messages 75 and 85 are both added, while
                            // "12345678901" fails only the first because it is beyond the int
                            // range.
                            if (!int.TryParse(oCustomCharMaster.DEFAULT_VALUE.ToString(), out int sInt))
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 75));
                            }

                            if (oCustomCharMaster.DEFAULT_VALUE.ToString().Contains("."))
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 85));
                            }
                            break;
                        case (int)CEnumerator.DBManager.DataTypes.SQLDecimal:
                            if (!((shmTools.IsNumeric(oCustomCharMaster.DEFAULT_VALUE.ToString()))))
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 75));
                            }
                            break;
                        case (int)CEnumerator.DBManager.DataTypes.SQLDateTime:
                            // DateTime.TryParse uses the current culture, so the accepted day and
                            // month order depends on the settings of the running process.
                            if (!DateTime.TryParse(oCustomCharMaster.DEFAULT_VALUE.ToString(), out DateTime sDT))
                            {
                                isValid = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 75));
                            }
                            break;
                    }
                }

                // IS_MANDATORY may be null; otherwise only 0 or 1 is accepted, and the message
                // gets "value for Mandatory property" as substitution text.
                if (oCustomCharMaster.IS_MANDATORY != null)
                {
                    if ((oCustomCharMaster.IS_MANDATORY != 0) &&
                        (oCustomCharMaster.IS_MANDATORY != 1))
                    {
                        isValid = false;
                        mailSrtCOnd = new List<string>();
                        mailSrtCOnd.Add("value for Mandatory property");
                        moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 75, mailSrtCOnd));
                    }
                }

                // Success only when no rule cleared isValid.
                if (isValid)
                {
                    enReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception errObj)
            {
                // Any exception, including one raised while running the query, becomes message 1
                // with its text; Failure is returned because enReturnCode is set only at the end
                // of the try block.
                mailSrtCOnd = new List<string>();
                mailSrtCOnd.Add(errObj.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(BizLogic, 1, mailSrtCOnd));
            }
            finally
            {
                // Stop the WrenchDiagnose, OUT
                shmDgs.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);

                // Garbage collection
                shmDgs = null;
                shmDB = null;
                shmTools = null;
                mailSrtCOnd = null;
                ShmData = null;
                moData = null;
                moMessages = null;
            }
            return enReturnCode;
        }

        #endregion
    }
}
