/*
 * Checks a request to link characteristics to a custom characteristic class and reports every
 * problem through the shared moBaton message lists. It returns ReturnCode_Success only when
 * nothing failed. The single method first checks the input shape, write access and that the class
 * exists. It then walks each characteristic entry and branches on its OPERATION_ID: entries with 0
 * get defaults filled in and are checked for existing usage, entries with 0 or 1 get the
 * multiple-value rule, and entries with 2 are checked for data already recorded against them.
 * Structural problems add to moBaton.Messages and stop at once, while rule and usage failures go
 * to moBaton.Messages.MessageDetails and the loop keeps going so that every entry is reported.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Wrench_MessageBank;
using Wrench_SQLBank;
using System.Web.Security;

namespace PelvaNix
{

    /// <summary>
    /// This class will perform all Custom Properties related business operations
    /// </summary>
    public partial class CCustomProperties
    {
        #region "Methods"

        /// <summary>
        /// Returns ReturnCode_NotExecuted on every failure path and when an exception is caught, so
        /// the caller must read moBaton.Messages and moBaton.Messages.MessageDetails to learn why.
        /// Missing defaults on OPERATION_ID 0 entries are written onto the entries passed in, so
        /// the caller sees them after this returns.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageCustomCharClassLink(Wrench_DataContract.CustomProperties.CustomCharClassLinkMaster oCustomCharClassLinkMaster)
        {
            // Stays NotExecuted unless the final bIsValid check passes, so every early return
            // below yields this value.
            Wrench_Shared.CEnumerator.ReturnCode nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ReturnCode_NotExecuted;
            // CDiagnostics, CDBManager and CSecurity all receive moBaton by reference, which is
            // the shared state carrying the login name, the message lists and the process id used
            // below.
            Wrench_Utilities.CDiagnostics DiagTimer = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);

            DataSet oDsCustomCharClassLink = new DataSet();
            DataSet oDsCustomCharClassCharacteristicsData = new DataSet();
            DataSet oDsCharacteristicsData = new DataSet();

            List<string> Parameters = null;
            List<string> oCharName = null;
            List<string> oClassName = null;
            List<Wrench_Shared.CMessage> oMessages = new List<Wrench_Shared.CMessage>();

            List<Wrench_DataContract.CustomProperties.CustomCharClassChars> oCustomCharClassCharacteristics = null;
            bool bIsValid = true;
            string sUsedInObjectsName = string.Empty;
            string sUsedInObjectsMsg = string.Empty;
            string sClassName = string.Empty;
            // The -1 starting values are never read: both are overwritten by int.TryParse before
            // use, and TryParse writes 0 when the text does not parse, so a non-numeric
            // INHERIT_ON_REVISE becomes 0 and a non-numeric LOV_TYPE fails the multiple-value
            // rule.
            int dInheritOnRevise = -1;
            int dListOfValChar = -1;
            Wrench_Shared.CMessageDetail oCMessageDetail = null;

            try
            {
                DiagTimer.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodStart);
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
                // ValidateInputData collects its findings in the local oMessages, which are copied
                // into moBaton only when the input fails; the method then stops before any
                // security or database work.
                if (!oTools.ValidateInputData(oCustomCharClassLinkMaster, ref oMessages)) //Validate the input data.
                {
                    if (oMessages != null && oMessages.Count>0)
                    {
                        moBaton.Messages.AddRange(oMessages);
                    }
                    return nReturnCode;
                }

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Only SecurityAccess_Write lets validation continue; any lesser access returns
                // NotExecuted without this method adding a message of its own.
                if (oSecurity.CheckSecurity(Wrench_Shared.CEnumerator.Objects.ManageCustomCharClassLink,
                                                      32,
                                                      Wrench_Shared.CEnumerator.Masters.Security.MANAGE_Create,
                                                      moBaton.msLoginName, false) != Wrench_Shared.CEnumerator.SecurityAccess.SecurityAccess_Write)
                    return nReturnCode;
                

                // A negative CLASS_ID is rejected here, while zero passes on to the class lookup
                // below.
                if (oCustomCharClassLinkMaster == null || oCustomCharClassLinkMaster.CLASS_ID < 0)
                {
                    bIsValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCUSTOMPROPERTIES,
                                                                Wrench_Shared.CEnumerator.CCustomPropertiesMsgNum.INVALID_INPUT_DATA, null), "", -1, -1, "");
                    return nReturnCode;
                }
                else
                {
                    Parameters = new List<string>();
                    Parameters.Add(oCustomCharClassLinkMaster.CLASS_ID.ToString());
                    // Looks up the class row by CLASS_ID; when no row comes back, validation ends
                    // with EMPTY_INPUT_PARAMETERS_PASSED.
                    oDsCustomCharClassLink = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CCUSTOMPROPERTIES,
                            Wrench_Shared.CEnumerator.CCustomPropertiesSQLNum.CCUSTOMPROPERTIES_CHARCLASS_ID_NAME, Parameters), false);

                    if (oDsCustomCharClassLink != null && oDsCustomCharClassLink.Tables.Count > 0 && oDsCustomCharClassLink.Tables[0].Rows.Count > 0)
                    {
                        // The class-level INHERIT_ON_REVISE becomes the default for OPERATION_ID 0
                        // entries that leave it unset, and sClassName names the class-level detail
                        // raised for OPERATION_ID 2.
                        int.TryParse(oDsCustomCharClassLink.Tables[0].Rows[0]["INHERIT_ON_REVISE"].ToString(), out dInheritOnRevise);
                        sClassName = oDsCustomCharClassLink.Tables[0].Rows[0]["CLASS_NAME"].ToString();
                    }
                    else
                    {
                        bIsValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCUSTOMPROPERTIES,
                                                                 Wrench_Shared.CEnumerator.CCustomPropertiesMsgNum.EMPTY_INPUT_PARAMETERS_PASSED, null), "", -1, -1, "");
                        return nReturnCode;
                    }

                    // When IS_OBSOLETE is set, an empty characteristic list is allowed past this
                    // check. A null customCharClassChars is then treated as an empty list.
                    if (!oCustomCharClassLinkMaster.IS_OBSOLETE.HasValue)
                    {
                        if (oCustomCharClassLinkMaster.customCharClassChars==null || oCustomCharClassLinkMaster.customCharClassChars.Count<1)
                        {
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCUSTOMPROPERTIES,
                                                                    Wrench_Shared.CEnumerator.CCustomPropertiesMsgNum.INVALID_INPUT_DATA, null), "", -1, -1, "");
                            return nReturnCode;
                        }
                    }

                    // ToList copies the list but not its entries; the entries are reference
                    // objects, since their properties are assigned through the list indexer, so
                    // defaults written later land on the caller's objects.
                    oCustomCharClassCharacteristics = oCustomCharClassLinkMaster.customCharClassChars == null
                        ? new List<Wrench_DataContract.CustomProperties.CustomCharClassChars>()
                        : oCustomCharClassLinkMaster.customCharClassChars.ToList();
                    // Entries are checked in input order. A bad CHAR_ID or an unknown
                    // characteristic on any entry aborts the whole validation, but details added
                    // for earlier entries remain in moBaton.
                    for (int i = 0; i < oCustomCharClassCharacteristics.Count; i++)
                    {
                        if (oCustomCharClassCharacteristics[i].CHAR_ID.HasValue && oCustomCharClassCharacteristics[i].CHAR_ID.Value > 0)
                        {
                        
                            Parameters = new List<string>();
                            Parameters.Add(oCustomCharClassCharacteristics[i].CHAR_ID.Value.ToString());
                            // Fetches the characteristic's own row, whose IS_MANDATORY, LOV_TYPE
                            // and CHAR_NAME are read below.
                            oDsCharacteristicsData = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CCUSTOMPROPERTIES,
                                      Wrench_Shared.CEnumerator.CCustomPropertiesSQLNum.CHARCLASS_CHARACTERISTICS_DATA, Parameters), false);

                            // A missing characteristic ends validation with its id in the message;
                            // for example, CHAR_ID 15 gives the parameter "Characteristics (15)".
                            if (oDsCharacteristicsData==null || oDsCharacteristicsData.Tables.Count==0 || oDsCharacteristicsData.Tables[0].Rows.Count==0)
                            {
                                bIsValid = false;
                                oCharName = new List<string>();
                                oCharName.Add("Characteristics (" + oCustomCharClassCharacteristics[i].CHAR_ID.Value.ToString() + ")");
                                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCUSTOMPROPERTIES,
                                                  Wrench_Shared.CEnumerator.CCustomPropertiesMsgNum.INVALID_INPUT_PARAMETERS_PASSED, oCharName), "", -1, -1, "");
                                return nReturnCode;
                            }

                            // OPERATION_ID 0 gets defaults and usage checks, and both 0 and 1 get
                            // the multiple-value rule. OPERATION_ID 2 gets the recorded-data
                            // checks in the else branch, and any other value is accepted after the
                            // existence check alone.
                            if ((oCustomCharClassCharacteristics[i].OPERATION_ID == 0
                                    || oCustomCharClassCharacteristics[i].OPERATION_ID == 1))
                            {
                                if (oCustomCharClassCharacteristics[i].OPERATION_ID == 0)
                                {
                                    // Only unset values are filled: IS_MANDATORY from the
                                    // characteristic row (Convert.ToInt32 throws on non-numeric
                                    // text, which lands in the catch), INHERIT_ON_REVISE from the
                                    // class and MULTIPLE_LOV as 0. Because MULTIPLE_LOV is filled
                                    // here first, an OPERATION_ID 0 entry that leaves it blank
                                    // skips the multiple-value rule below.
                                    if (!oCustomCharClassCharacteristics[i].IS_MANDATORY.HasValue)
                                    {
                                        oCustomCharClassCharacteristics[i].IS_MANDATORY = Convert.ToInt32(oDsCharacteristicsData.Tables[0].Rows[0]["IS_MANDATORY"].ToString());
                                    }
                                    if (!oCustomCharClassCharacteristics[i].INHERIT_ON_REVISE.HasValue)
                                    {
                                        oCustomCharClassCharacteristics[i].INHERIT_ON_REVISE = dInheritOnRevise;
                                    }
                                    if (!oCustomCharClassCharacteristics[i].MULTIPLE_LOV.HasValue)
                                    {
                                        oCustomCharClassCharacteristics[i].MULTIPLE_LOV = 0;
                                    }

                                    Parameters = new List<string>();
                                    Parameters.Add(oCustomCharClassLinkMaster.CLASS_ID.ToString());
                                    Parameters.Add(oCustomCharClassCharacteristics[i].CHAR_ID.Value.ToString());
                                    oDsCustomCharClassCharacteristicsData = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTYSETTING,
                                               Wrench_Shared.CEnumerator.CCustomPropertySettingsSQLNum.CUSTOMCHARCLASSUSEDIN_OBJECTSNAMES, Parameters), false);
                                    // Any row from this lookup on the class and characteristic
                                    // pair is a failure. The CHAR_NAME values are joined with
                                    // commas into the message, for example rows A and B give
                                    // "A,B", while the detail itself names only the first row's
                                    // CHAR_NAME.
                                    if (oDsCustomCharClassCharacteristicsData != null && oDsCustomCharClassCharacteristicsData.Tables.Count > 0 && oDsCustomCharClassCharacteristicsData.Tables[0].Rows.Count > 0)
                                    {
                                        sUsedInObjectsName = string.Empty;
                                        sUsedInObjectsName = string.Join(",", oDsCustomCharClassCharacteristicsData.Tables[0].AsEnumerable().Select(x => x.Field<string>("CHAR_NAME").ToString()).ToArray());
                                        bIsValid = false;
                                        oCharName = new List<string>();
                                        oCharName.Add(sUsedInObjectsName);
                                        sUsedInObjectsMsg = (string)CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTIES, Wrench_Shared.CEnumerator.CustomPropertiesMsgNum.USED_IN_MORE_THAN_ONE_CHAR_EXISTS, oCharName);
                                        // The message text and its Code come from two GetMessage
                                        // calls with the same arguments, and the detail is tied to
                                        // this entry's CHAR_ID as a Custom_Property. bIsValid is
                                        // already cleared, but the loop continues.
                                        oCMessageDetail = new Wrench_Shared.CMessageDetail(sUsedInObjectsMsg, moBaton.Messages.ProcessId, "ValidateManageCustomCharClassLink",
                                            Wrench_Shared.CEnumerator.Objects.Custom_Property, oCustomCharClassCharacteristics[i].CHAR_ID.Value,
                                            oDsCustomCharClassCharacteristicsData.Tables[0].Rows[0]["CHAR_NAME"].ToString(),
                                            CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTIES,Wrench_Shared.CEnumerator.CustomPropertiesMsgNum.USED_IN_MORE_THAN_ONE_CHAR_EXISTS, oCharName).Code,
                                            Wrench_Shared.CEnumerator.ErrorType.Failure);
                                        moBaton.Messages.MessageDetails.Add(oCMessageDetail);

                                    }

                                    // A second lookup on the same class and characteristic pair
                                    // lists objects. Any row is again a failure, and both details
                                    // can be added for one entry.
                                    Parameters = new List<string>();
                                    Parameters.Add(oCustomCharClassLinkMaster.CLASS_ID.ToString());
                                    Parameters.Add(oCustomCharClassCharacteristics[i].CHAR_ID.Value.ToString());
                                    oDsCustomCharClassCharacteristicsData = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTYSETTING,
                                               Wrench_Shared.CEnumerator.CCustomPropertySettingsSQLNum.CUSTOMCHARCLASSUSEDIN_OBJECTS, Parameters), false);
                                    if (oDsCustomCharClassCharacteristicsData!=null && oDsCustomCharClassCharacteristicsData.Tables.Count>0 && oDsCustomCharClassCharacteristicsData.Tables[0].Rows.Count>0)
                                    {
                                        sUsedInObjectsName = string.Empty;
                                        // Object values are joined with "\n\r", and one more
                                        // "\n\r" is put in front so that the list begins on its
                                        // own line within the message.
                                        sUsedInObjectsName = string.Join("\n\r", oDsCustomCharClassCharacteristicsData.Tables[0].AsEnumerable().Select(x => x.Field<string>("Object").ToString()).ToArray());
                                        oCharName = new List<string>();
                                        oCharName.Add("\n\r" + sUsedInObjectsName);
                                        sUsedInObjectsMsg = (string)CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTIES,
                                            Wrench_Shared.CEnumerator.CustomPropertiesMsgNum.REMOVE_CUSTOMCHARCLASSUSEDIN_OBJECTS, oCharName);
                                        oCMessageDetail = new Wrench_Shared.CMessageDetail(sUsedInObjectsMsg, moBaton.Messages.ProcessId, "ValidateManageCustomCharClassLink",
                                            Wrench_Shared.CEnumerator.Objects.Custom_Property, oCustomCharClassCharacteristics[i].CHAR_ID.Value,
                                            oDsCustomCharClassCharacteristicsData.Tables[0].Rows[0]["CHAR_NAME"].ToString(),
                                            CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTIES,
                                            Wrench_Shared.CEnumerator.CustomPropertiesMsgNum.REMOVE_CUSTOMCHARCLASSUSEDIN_OBJECTS, oCharName).Code,
                                            Wrench_Shared.CEnumerator.ErrorType.Failure);
                                        moBaton.Messages.MessageDetails.Add(oCMessageDetail);
                                        bIsValid = false;
                                    }
                                }
                                // Reached for both OPERATION_ID 0 and 1. The multiple-value rule
                                // applies only when MULTIPLE_LOV is exactly 1, and null or any
                                // other value moves straight to the next entry.
                                if (!oCustomCharClassCharacteristics[i].MULTIPLE_LOV.HasValue) { continue; }
                                if (oCustomCharClassCharacteristics[i].MULTIPLE_LOV.Value != 1) { continue; }
                                
                                // LOV_TYPE must parse to 1. Blank or non-numeric text parses to 0
                                // and fails, so for example LOV_TYPE "2" with MULTIPLE_LOV 1 adds
                                // the MULTIPLE_ALLOWED_IS_ONLY_WHEN_LIST_OF_VAL detail.
                                int.TryParse(oDsCharacteristicsData.Tables[0].Rows[0]["LOV_TYPE"].ToString(), out dListOfValChar);

                                if (dListOfValChar == 1) { continue; }
                                bIsValid = false;
                                oClassName = new List<string>();
                                // The characteristic's CHAR_NAME both fills the message and names
                                // the detail.
                                oClassName.Add(oDsCharacteristicsData.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                sUsedInObjectsMsg = (string)CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTIES,
                                                   Wrench_Shared.CEnumerator.CustomPropertiesMsgNum.MULTIPLE_ALLOWED_IS_ONLY_WHEN_LIST_OF_VAL, oClassName);

                                oCMessageDetail = new Wrench_Shared.CMessageDetail(sUsedInObjectsMsg, moBaton.Messages.ProcessId, "ValidateManageCustomCharClassLink",
                                           Wrench_Shared.CEnumerator.Objects.Custom_Property, oCustomCharClassCharacteristics[i].CHAR_ID.Value,
                                           oDsCharacteristicsData.Tables[0].Rows[0]["CHAR_NAME"].ToString(),
                                           CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTIES,
                                           Wrench_Shared.CEnumerator.CustomPropertiesMsgNum.MULTIPLE_ALLOWED_IS_ONLY_WHEN_LIST_OF_VAL, oClassName).Code,
                                           Wrench_Shared.CEnumerator.ErrorType.Failure);
                                moBaton.Messages.MessageDetails.Add(oCMessageDetail);
                            }
                            else if (oCustomCharClassCharacteristics[i].OPERATION_ID == 2)
                            {
                                // For OPERATION_ID 2 the first lookup uses query number 67 with
                                // the class and characteristic pair. Any returned row yields a
                                // detail tied to the class itself (Custom_Char_Class, CLASS_ID,
                                // sClassName) rather than to the characteristic.
                                Parameters = new List<string>();
                                Parameters.Add(oCustomCharClassLinkMaster.CLASS_ID.ToString());
                                Parameters.Add(oCustomCharClassCharacteristics[i].CHAR_ID.Value.ToString());
                                oDsCustomCharClassCharacteristicsData = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTYSETTING,
                                    67, Parameters), false);


                                if (oDsCustomCharClassCharacteristicsData != null &&
                                    oDsCustomCharClassCharacteristicsData.Tables.Count > 0 &&
                                    oDsCustomCharClassCharacteristicsData.Tables[0].Rows.Count > 0)
                                {
                                    sUsedInObjectsName = string.Empty;
                                    // Each row becomes "Object(OBJECT_TYPE)" and Distinct drops
                                    // repeats; for example, rows (P1, Drawing), (P1, Drawing) and
                                    // (P2, Model) give "P1(Drawing)" and "P2(Model)" joined by
                                    // "\n\r".
                                    sUsedInObjectsName = string.Join("\n\r", oDsCustomCharClassCharacteristicsData.Tables[0].AsEnumerable().Select(x => (x.Field<string>("Object").ToString() + "(" + x.Field<string>("OBJECT_TYPE") + ")") ).Distinct().ToArray());

                                    oCharName = new List<string>();
                                    oCharName.Add("\n\r" + sUsedInObjectsName);

                                    oCMessageDetail = new Wrench_Shared.CMessageDetail((string)CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTIES, Wrench_Shared.CEnumerator.CustomPropertiesMsgNum.USERDATA_FOUND_SHOW_COMMENT, oCharName),
                                        moBaton.Messages.ProcessId, "ValidateManageCustomCharClassLink",
                                        Wrench_Shared.CEnumerator.Objects.Custom_Char_Class, oCustomCharClassLinkMaster.CLASS_ID,
                                        sClassName,
                                        CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTIES,Wrench_Shared.CEnumerator.CustomPropertiesMsgNum.USERDATA_FOUND_SHOW_COMMENT, oCharName).Code,
                                        Wrench_Shared.CEnumerator.ErrorType.Failure);
                                    moBaton.Messages.MessageDetails.Add(oCMessageDetail);
                                    bIsValid = false;
                                }
                                // Runs the same CUSTOMCHARCLASSUSEDIN_OBJECTSNAMES lookup as the
                                // OPERATION_ID 0 path, but formats its rows as Object(OBJECT_TYPE)
                                // and raises USERDATA_FOUND instead. It runs even when the
                                // previous check already failed, so one entry can add two details.
                                Parameters = new List<string>();
                                Parameters.Add(oCustomCharClassLinkMaster.CLASS_ID.ToString());
                                Parameters.Add(oCustomCharClassCharacteristics[i].CHAR_ID.Value.ToString());
                                oDsCustomCharClassCharacteristicsData = oDBManager.GetData(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTYSETTING,
                                    Wrench_Shared.CEnumerator.CCustomPropertySettingsSQLNum.CUSTOMCHARCLASSUSEDIN_OBJECTSNAMES, Parameters), false);


                                if (oDsCustomCharClassCharacteristicsData != null &&
                                    oDsCustomCharClassCharacteristicsData.Tables.Count > 0 &&
                                    oDsCustomCharClassCharacteristicsData.Tables[0].Rows.Count > 0)
                                {
                                    sUsedInObjectsName = string.Empty;
                                    sUsedInObjectsName = string.Join("\n\r", oDsCustomCharClassCharacteristicsData.Tables[0].AsEnumerable().Select(x => (x.Field<string>("Object").ToString() + "(" + x.Field<string>("OBJECT_TYPE") + ")")).Distinct().ToArray());

                                    oCharName = new List<string>();
                                    oCharName.Add("\n\r" + sUsedInObjectsName);
                                    oCMessageDetail = new Wrench_Shared.CMessageDetail((string)CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTIES,
                                        Wrench_Shared.CEnumerator.CustomPropertiesMsgNum.USERDATA_FOUND, oCharName),
                                        moBaton.Messages.ProcessId, "ValidateManageCustomCharClassLink",
                                        Wrench_Shared.CEnumerator.Objects.Custom_Property,
                                        Convert.ToInt32(oDsCustomCharClassCharacteristicsData.Tables[0].Rows[0]["CHAR_ID"].ToString()),
                                        oDsCustomCharClassCharacteristicsData.Tables[0].Rows[0]["CHAR_NAME"].ToString(),
                                        CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CUSTOMPROPERTIES,Wrench_Shared.CEnumerator.CustomPropertiesMsgNum.USERDATA_FOUND, oCharName).Code,
                                        Wrench_Shared.CEnumerator.ErrorType.Failure);
                                    moBaton.Messages.MessageDetails.Add(oCMessageDetail);
                                    bIsValid = false;
                                }
                                
                            }
                        }
                        else
                        {
                            // A missing or non-positive CHAR_ID, such as null or 0, stops all
                            // validation with message 317 from the CCUSTOMPROPERTIES module, even
                            // when earlier entries passed.
                            bIsValid = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCUSTOMPROPERTIES,
                                                                     317, null), "", -1, -1, "");
                            return nReturnCode;
                        }
                    }
                    
                }

                // Every failure above clears bIsValid, so Success is returned only when each entry
                // passed every check that applied to it.
                if (bIsValid == true)
                    nReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ReturnCode_Success;
            }
            catch (Exception Ex)
            {
                // Any exception thrown in the try block becomes an
                // ERROR_IN_VALIDATE_MANAGE_CHARACTERISTICS message carrying Ex.Message. The return
                // code stays NotExecuted, and details added before the throw remain.
                oCharName = new List<string>();
                oCharName.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CCUSTOMPROPERTIES,Wrench_Shared.CEnumerator.CCustomPropertiesMsgNum.ERROR_IN_VALIDATE_MANAGE_CHARACTERISTICS, oCharName), "", -1, -1, "");
            }
            finally
            {
                // Runs on every exit, including the early returns, so MethodEnd is recorded
                // whichever path ended the validation.
                DiagTimer.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEnd);
                DiagTimer = null;
                oDBManager = null;
                oCharName = null;
                oDsCustomCharClassLink = null;
                oDsCharacteristicsData = null;
                oDsCustomCharClassCharacteristicsData = null;
                Parameters = null;
                oMessages = null;
                oCustomCharClassCharacteristics = null;
                oCMessageDetail = null;
            }

            return nReturnCode;
        }

        #endregion
    }


}
