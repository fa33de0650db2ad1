using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Web;
using Wrench_MessageBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {

        /// <summary>
        /// To Validate Mandatory and NonMandatory Fields
        /// </summary>
        public bool ValidateMandatoryAndNonMandatoryFields<T>(T obj, List<string> sMandatoryFields, bool bIsCheckNonMandatoryFields, List<string> sErrorMsg)
        {
            bool bStatus = false;
            List<string> sListMessage = null;

            try
            {
                // A null list is replaced by a local one, so a caller that passes null never sees
                // the messages and gets only the return value.
                if (sErrorMsg == null)
                {
                    sErrorMsg = new List<string>();
                }

                // A null object or a null mandatory list skips every field check. The result then
                // depends only on what the message list already holds.
                if (obj != null && sMandatoryFields != null)
                {
                    // These are the public instance properties of the runtime type, including
                    // inherited ones, not just the properties declared on T.
                    PropertyInfo[] aPropInfos = obj.GetType().GetProperties();

                    foreach (var pi in aPropInfos)
                    {
                        //if field is mandatory, check that it has a value
                        if (sMandatoryFields.Any(x => x.Equals(pi.Name)))
                        {
                            // String fields are chosen by declared type, so a null string is still
                            // checked. Other types are chosen by the boxed runtime value, so a
                            // null value matches no branch and is never reported.
                            if (pi.PropertyType == typeof(string))
                            {
                                // Whitespace-only text counts as empty, so "   " gives the same
                                // message as null.
                                string s = (string)pi.GetValue(obj);

                                //for mandatory string field, value should not be null
                                bStatus = String.IsNullOrEmpty(s) || String.IsNullOrWhiteSpace(s);

                                //when value is null 
                                if (bStatus)
                                {
                                    sListMessage = new List<string>();
                                    sListMessage.Add(pi.Name);
                                    // The property name is the only message argument, so the
                                    // localized text names the field as declared in code.
                                    sErrorMsg.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UNKNOWN, (int)MessageBank_Bizlogic.CMessages.FieldEmpty, sListMessage));
                                }

                            }
                            else if (obj.GetType().GetProperty(pi.Name).GetValue(obj, null) is int)
                            {
                                // Zero and negative values both count as empty. For example, 0 or
                                // -3 gives "field empty" and 5 passes.
                                int i = (int)pi.GetValue(obj);

                                //for mandatory int field, value should not be 0 and null
                                bStatus = i <= 0 || i == null;

                                //when value is null 
                                if (bStatus)
                                {
                                    sListMessage = new List<string>();
                                    sListMessage.Add(pi.Name);
                                    sErrorMsg.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UNKNOWN, (int)MessageBank_Bizlogic.CMessages.FieldEmpty, sListMessage));
                                }
                            }
                            else if (obj.GetType().GetProperty(pi.Name).GetValue(obj, null) is bool)
                            {
                                bool b = (bool)pi.GetValue(obj);

                                //for mandatory bool field, value should not be null
                                bStatus = b == null;

                                //when value is null 
                                if (bStatus)
                                {
                                    sListMessage = new List<string>();
                                    sListMessage.Add(pi.Name);
                                    sErrorMsg.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UNKNOWN, (int)MessageBank_Bizlogic.CMessages.FieldEmpty, sListMessage));
                                }
                            }
                            else if (obj.GetType().GetProperty(pi.Name).GetValue(obj, null) is DateTime)
                            {
                                DateTime dt = (DateTime)pi.GetValue(obj);

                                //for mandatory DateTime field, value should not be null
                                bStatus = dt == default(DateTime);

                                //when value is null 
                                if (bStatus)
                                {
                                    sListMessage = new List<string>();
                                    sListMessage.Add(pi.Name);
                                    sErrorMsg.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UNKNOWN, (int)MessageBank_Bizlogic.CMessages.FieldEmpty, sListMessage));
                                }
                            }

                        }
                        else
                        {
                            //for NON mandatory fields validation
                            //non mandatory fields depends on bIsCheckNonMandatoryFields field
                            //eg. if you want to add order,item no. is compulsory
                            //so pass bIsCheckNonMandatoryFields = true for Add and pass bIsCheckNonMandatoryFields = false for edit
                            if (bIsCheckNonMandatoryFields)
                            {
                                if (pi.PropertyType == typeof(string))
                                {
                                    // For non-mandatory text, null, "" and "  " are accepted, and
                                    // any visible character gives "field must be empty".
                                    string s = (string)pi.GetValue(obj);

                                    //for non mandatory string field, value should be empty
                                    bStatus = String.IsNullOrEmpty(s) || String.IsNullOrWhiteSpace(s);

                                    //when value is not null 
                                    if (!bStatus)
                                    {
                                        sListMessage = new List<string>();
                                        sListMessage.Add(pi.Name);
                                        sErrorMsg.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UNKNOWN, (int)MessageBank_Bizlogic.CMessages.FieldNotNull, sListMessage));
                                    }

                                }
                                else if (obj.GetType().GetProperty(pi.Name).GetValue(obj, null) is int)
                                {
                                    // For non-mandatory ints, 0 or -5 is accepted and 1 or more
                                    // gives "field must be empty".
                                    int i = (int)pi.GetValue(obj);

                                    //for non mandatory int field, value should be 0 or null
                                    bStatus = i <= 0 || i == null;

                                    //when value is not null 
                                    if (!bStatus)
                                    {
                                        sListMessage = new List<string>();
                                        sListMessage.Add(pi.Name);
                                        sErrorMsg.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UNKNOWN, (int)MessageBank_Bizlogic.CMessages.FieldNotNull, sListMessage));
                                    }
                                }
                                else if (obj.GetType().GetProperty(pi.Name).GetValue(obj, null) is bool)
                                {
                                    bool b = (bool)pi.GetValue(obj);

                                    //for non mandatory bool field, value should be null
                                    bStatus = b == null;
                                    //when value is not null 
                                    if (!bStatus)
                                    {
                                        sListMessage = new List<string>();
                                        sListMessage.Add(pi.Name);
                                        sErrorMsg.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UNKNOWN, (int)MessageBank_Bizlogic.CMessages.FieldNotNull, sListMessage));
                                    }
                                }
                                else if (obj.GetType().GetProperty(pi.Name).GetValue(obj, null) is DateTime)
                                {
                                    DateTime dt = (DateTime)pi.GetValue(obj);

                                    //for non mandatory DateTime field, value should be null
                                    bStatus = dt == default(DateTime);
                                    //when value is not null 
                                    if (!bStatus)
                                    {
                                        sListMessage = new List<string>();
                                        sListMessage.Add(pi.Name);
                                        sErrorMsg.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.UNKNOWN, (int)MessageBank_Bizlogic.CMessages.FieldNotNull, sListMessage));
                                    }
                                }
                            }

                        }
                    }
                }

                //if no errors in validation then return true
                if (sErrorMsg.Count < 1)
                {
                    // True is set only when the list holds no message, and the list includes any
                    // entries the caller passed in. Pass an empty list, or earlier messages will
                    // make this check fail.
                    bStatus = true;
                }
                else
                {
                    bStatus = false;
                }
            }
            catch (Exception ex)
            {
                // An exception thrown while reading a property, for example from a getter, stops
                // the loop. Its text becomes one more message, and fields after it go unchecked.
                sErrorMsg.Add(ex.Message);
            }
            // Messages stay in the list in property order, with at most one per property.
            return bStatus;
        }
    }
}
