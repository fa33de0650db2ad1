/*
 * Checks whether a time entry would push the time booked on an activity past its configured limit,
 * and also holds recursive data-annotation validation and the insert of a guest authentication
 * record. CheckTimeSpanforActvity loads the activity's limit rows and picks the row for the
 * discipline. It then works out a date window: mode 2 reads the window from the limit row, and
 * modes 0 and 1 ask GetStartDateAndEndDatefromCalendar. GetActivityBasedTotalTime then sums the
 * booked time in that window, and the result is compared with the limit. The public methods catch
 * exceptions raised in their try blocks, add a message to moBaton.Messages and return a ReturnCode
 * instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml.XPath;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns Failure only when the entry would exceed a non-zero limit, the input is
        /// rejected, or a lookup fails. A missing limit configuration counts as Success. iObjectID
        /// identifies an existing record to leave out of the total, so re-saving an entry does not
        /// count its old duration twice.
        /// </summary>
        public CEnumerator.ReturnCode CheckTimeSpanforActvity(int iActvityID, String sDisciplineCode, DateTime oTlDate, decimal dDuration, int iDurationType, int iObjectID)
        {
            // Starts as Failure so any path that returns before setting it reports failure.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            int iMode = 0;
            String sSQL = string.Empty;
            String sCondition = string.Empty;
            String sErrDescription = string.Empty;
            DataSet oDS = null;
            List<String> sErrParam = null;
            List<String> sSqlParam = null;
            DataRow[] oRows = null;
            DataSet oDSActivityLimit = new DataSet();
            decimal dTimeLimitIntervalVal = 0;
            decimal dTotalTime = 0;
            DateTime dtdateFrom = default(DateTime);
            DateTime dtdateTo = default(DateTime);

            try
            {
                // Paired with the End call in the finally block, so End is logged on early returns
                // and on exceptions too.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBMgr = new CDBManager(ref moBaton);

                // A zero duration or a non-positive activity id is rejected with message 2. A
                // negative duration still passes this check.
                if (iActvityID <= 0 || dDuration == Decimal.Zero)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 2, null));
                    eRetVal = CEnumerator.ReturnCode.Failure;
                    return eRetVal;
                }

                //Get Activity Info
                sSQL = String.Empty;
                sSqlParam = new List<String>();
                sSqlParam.Add(iActvityID.ToString()); //0.Activity_Id
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Utility, /*fn_GetActivityLimitInfo*/ 59, sSqlParam);
                oDS = new DataSet();
                oDS = oDBMgr.GetData(sSQL, false);

                // An activity with no limit rows has no limit to break, so it passes.
                if (oDS == null || oDS.Tables.Count == 0 || oDS.Tables[0].Rows.Count == 0)
                {
                    eRetVal = CEnumerator.ReturnCode.Success;
                    return eRetVal;
                }

                // Single quotes in the discipline code are doubled so the value stays one literal
                // inside the DataTable filter expression. A null code is matched as an empty
                // string.
                oRows = oDS.Tables[0].Select("DISPLN_CODE='" + (sDisciplineCode ?? string.Empty).Replace("'", "''") + "'");

                // With no row for this discipline, it falls back to the rows that have no
                // discipline.
                if(oRows == null || oRows.Length == 0) 
                {
                    // Clearing the code here means the total built later is not filtered by
                    // discipline, which matches the general limit row now in use.
                    sDisciplineCode = string.Empty;
                    oRows = oDS.Tables[0].Select("ISNULL(DISPLN_CODE,'') = ''");
                }

                // Neither a discipline row nor a general row exists, so no limit applies.
                if(oRows == null || oRows.Length == 0)
                {
                    eRetVal = CEnumerator.ReturnCode.Success;
                    return eRetVal;
                }

                // Copies the chosen rows into their own DataSet, giving them a Tables[0] with the
                // same columns for the reads below.
                oDSActivityLimit.Merge(oRows);
                //Get Activity Limit Values
                int.TryParse(oDSActivityLimit.Tables[0].Rows[0]["MODE"].ToString(), out iMode);

                //If AcitivyWiseSetting
                if (iMode == 2)
                {
                    //Check if the timelog Date between Activity limit Start Date and End Date
                    oRows = oDSActivityLimit.Tables[0].Select("TIME_SPAN_FROM <='" + oTlDate.Date.ToString("yyyy/MM/dd") +
                       "' AND TIME_SPAN_TO >='" + oTlDate.Date.ToString("yyyy/MM/dd") + "'");

                    // If no limit row's span covers the entry date, dTotalTime and
                    // dTimeLimitIntervalVal both stay 0, and the check below lets the entry
                    // through.
                    if (oRows != null && oRows.Length > 0)
                    {
                        //Get Activity Start and End Date Info
                        decimal.TryParse(oRows[0]["TIMELOG_LIMIT_INTERVAL"].ToString(), out dTimeLimitIntervalVal);
                        DateTime.TryParse(oRows[0]["TIME_SPAN_FROM"].ToString(), out dtdateFrom);
                        DateTime.TryParse(oRows[0]["TIME_SPAN_TO"].ToString(), out dtdateTo);
                        // The window here is the limit row's own span. Only the first matching row
                        // is used.
                        eRetVal = GetActivityBasedTotalTime(iActvityID, sDisciplineCode, dDuration, dtdateFrom, dtdateTo, iDurationType, iObjectID, ref dTotalTime);
                        if (eRetVal == CEnumerator.ReturnCode.Failure)
                        {
                            return eRetVal;
                        }
                    }
                }
                //If Day Wise Setting
                else if (iMode == 1 || iMode == 0)
                {
                    // Modes 0 and 1 take the limit from the first chosen row and let the calendar
                    // query set the window around the entry date.
                    decimal.TryParse(oDSActivityLimit.Tables[0].Rows[0]["TIMELOG_LIMIT_INTERVAL"].ToString(), out dTimeLimitIntervalVal);
                    eRetVal = GetStartDateAndEndDatefromCalendar(iMode, oTlDate, ref dtdateFrom, ref dtdateTo);
                    
                    // A Failure here means the calendar lookup already added its own message, so
                    // this method returns without adding another.
                    if (eRetVal == CEnumerator.ReturnCode.Failure)
                    {
                        return eRetVal;
                    }

                    eRetVal = GetActivityBasedTotalTime(iActvityID, sDisciplineCode, dDuration, dtdateFrom, dtdateTo,
                        iDurationType, iObjectID, ref dTotalTime);
                    if (eRetVal == CEnumerator.ReturnCode.Failure)
                    {
                        return eRetVal;
                    }
                    
                }

                // A zero total, from an empty result or a value that does not parse, falls back to
                // the new entry's duration alone. This way a single entry longer than the limit is
                // still caught.
                if (dTotalTime == Decimal.Zero)
                {
                    dTotalTime = dDuration;
                }
                // A limit of zero means no limit. Example: limit 8 and total 9.5 fails with
                // message 82, which carries "8". A total of exactly 8 passes.
                if (dTimeLimitIntervalVal != Decimal.Zero && dTimeLimitIntervalVal < dTotalTime)
                {
                    sErrParam = new List<String>();
                    sErrParam.Add(dTimeLimitIntervalVal.ToString());
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 82, sErrParam));
                    eRetVal = CEnumerator.ReturnCode.Failure;
                    return eRetVal;
                }

                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                sErrParam = new List<string>();
                sErrParam.Add(ex.Message);
                // Any exception becomes message 1 of the Data module, carrying the exception text.
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Data, 1, sErrParam));
                eRetVal = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiag = null;
                oDSActivityLimit = null;
                oRows = null;
                oDBMgr = null;
                sSqlParam = null;
                sErrParam = null;
                oDS = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Gets the booked time for an activity between dStart and dEnd and writes it to
        /// dTotalTime. It returns Success even when the query returns no rows, in which case
        /// dTotalTime keeps the value the caller passed.
        /// </summary>
        public CEnumerator.ReturnCode GetActivityBasedTotalTime(int iActvityID, String sDisciplineCode, decimal dDuration, DateTime dStart, DateTime dEnd, int DurationType,
            int iObjectID, ref decimal dTotalTime)
        {
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CUtility oCUtility = null;
            List<String> sErrParam = null;
            List<String> sSqlParam = null;
            String sSQL = string.Empty;
            DataSet oDS = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CDBManager oDBMgr = new CDBManager(ref moBaton);
                oCUtility = new CUtility(ref moBaton);
                sSQL = String.Empty;

                sSqlParam = new List<String>();
                sSqlParam.Add(iActvityID.ToString()); //0.Activity ID
                // Dates use the invariant culture so the yyyy/MM/dd text does not vary with the
                // server's regional settings.
                sSqlParam.Add(dStart.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));//1.From 
                sSqlParam.Add(dEnd.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));//2.Upto
                // Parameter positions 0 to 8 must match the placeholders of SQL template 61, so
                // the number and order of Add calls matter.
                sSqlParam.Add(dDuration.ToString()); //3. Duration

                if (!String.IsNullOrEmpty(sDisciplineCode))
                {
                    // Inside the SQL fragment, single quotes are written as this token rather than
                    // as literal quotes.
                    const String sQuoteToken = "*_NCS_SINGLE_QUOTES_*";
                    // The code first doubles any copy of the token already in the value, then
                    // turns each single quote into two tokens. The whole literal is then wrapped
                    // in single tokens.
                    String sDisciplineLiteral = sDisciplineCode
                        .Replace(sQuoteToken, sQuoteToken + sQuoteToken)
                        .Replace("'", sQuoteToken + sQuoteToken);
                    sSqlParam.Add("AND DISCIPLINE_CODE =" + sQuoteToken + sDisciplineLiteral + sQuoteToken); //4. Discipline code
                }
                else
                {
                    // Slots that are not used get a single space, so the template still receives a
                    // value at each position.
                    sSqlParam.Add(" ");//4. Discipline code
                }

                //Add AND clause if the iObjectID) is greater than 0
                if(iObjectID > 0) 
                {
                    if (DurationType == (Int32)CEnumerator.OrderAck_DurationType.Resource)
                    {
                        // Example: resource type with iObjectID 42 puts "WHERE
                        // ORDER_RESOURCE_ACTUAL_ID <> 42" in slot 5 and blanks in slots 6 and 7.
                        sSqlParam.Add("WHERE ORDER_RESOURCE_ACTUAL_ID <> " + iObjectID.ToString()); //5. P6Obj
                        sSqlParam.Add(" ");//6. SST6Obj
                        sSqlParam.Add(" ");//7. TLObj
                    }
                    if (DurationType == (Int32)CEnumerator.OrderAck_DurationType.Group)
                    {
                        sSqlParam.Add(" ");//5. P6Obj
                        sSqlParam.Add("WHERE ORDER_GROUP_ACTUAL_ID <> " + iObjectID.ToString()); //6. SST6Obj
                        sSqlParam.Add(" ");//7. TLObj
                    }
                    if (DurationType == (Int32)CEnumerator.OrderAck_DurationType.Order)
                    {
                        sSqlParam.Add(" ");//5. P6Obj
                        sSqlParam.Add(" ");//6. SST6Obj
                        sSqlParam.Add("WHERE TL_ID <> " + iObjectID.ToString()); //7. TLObj
                    }
                }
                else 
                { 
                    // With no object to exclude, all three exclusion slots are blank and every
                    // matching record counts.
                    sSqlParam.Add(" ");
                    sSqlParam.Add(" ");
                    sSqlParam.Add(" ");
                }
                

                // The client's UTC offset, taken from its time zone id, is passed to the query as
                // slot 8.
                sSqlParam.Add(oCUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString())); //8.UTCOffset

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Utility, /*fn_GetTotalTimeSpan*/ 61, sSqlParam);
                oDS = new DataSet();
                oDS = oDBMgr.GetData(sSQL, false);

                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    // Only the first row's DURATION is read. If the value does not parse, TryParse
                    // sets dTotalTime to 0.
                    decimal.TryParse(oDS.Tables[0].Rows[0]["DURATION"].ToString(), out dTotalTime);
                }
                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                sErrParam = new List<string>();
                sErrParam.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 1, sErrParam));
                eRetVal = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDS = null;
                sErrParam = null;
                sSqlParam = null;
                oCUtility = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Asks the calendar query for the first and last calendar dates around dTlDate for the
        /// given mode, and returns them through dStart and dEnd.
        /// </summary>
        public CEnumerator.ReturnCode GetStartDateAndEndDatefromCalendar(int TimeLimit_Mode, DateTime dTlDate, ref DateTime dStart, ref DateTime dEnd)
        {
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<String> sErrParam = null;
            List<String> sSqlParam = null;
            String sSQL = string.Empty;
            DataSet oDS = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CDBManager oDBMgr = new CDBManager(ref moBaton);

                sSQL = String.Empty;
                sSqlParam = new List<String>();
                // Only the date part is sent, in invariant yyyy/MM/dd form, so the time of day has
                // no effect on which calendar period is found.
                sSqlParam.Add(dTlDate.Date.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)); //0.Tldate 
                sSqlParam.Add(TimeLimit_Mode.ToString()); //1.Mode
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Utility, /*fn_GetCalenderFromTLDate*/ 60, sSqlParam);
                oDS = new DataSet();
                oDS = oDBMgr.GetData(sSQL, false);
                if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                {
                    // A value that does not parse leaves the out date at DateTime.MinValue, while
                    // the method still returns Success.
                    DateTime.TryParse(oDS.Tables[0].Rows[0]["MIN_CALENDAR_DATE"].ToString(), out dStart);
                    DateTime.TryParse(oDS.Tables[0].Rows[0]["MAX_CALENDAR_DATE"].ToString(), out dEnd);
                }
                else
                {
                    // No calendar row for the date is reported as message 83 and returned as
                    // Failure, which the caller passes on.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 83, null));
                    return eRetVal;
                }
                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                sErrParam = new List<string>();
                sErrParam.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 1, sErrParam));
                eRetVal = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                sErrParam = null;
                sSqlParam = null;
                oDS = null;
            }
            return eRetVal;
        }

        /// <summary>
        /// Runs data-annotation validation on obj with all properties checked, then walks into its
        /// reference-type properties. It returns false if the object itself or any nested object
        /// fails. Nested errors come back with the property name as a prefix on their member names.
        /// </summary>
        private bool TryValidateObjectRecursive<T>(T obj, List<ValidationResult> validationMessages)
        {
            var result = Validator.TryValidateObject(obj, new ValidationContext(obj, null, null), validationMessages, true);

            // Perform validation recursively on all complex properties
            var complexProperties = obj.GetType().GetProperties()
                .Where((System.Reflection.PropertyInfo prop) => prop.CanRead
                    && !prop.GetCustomAttributes(typeof(Wrench_DataContract.Utilities.IsMandatory), false).Any()
                    && prop.GetIndexParameters().Length == 0).ToList();

            foreach (var complexProperty in complexProperties)
            {
                // Strings and value types are skipped: they have no nested annotated members to
                // walk, and strings would otherwise be treated as collections of characters.
                if (complexProperty.PropertyType == typeof(string) || complexProperty.PropertyType.IsValueType)
                    continue;

                var value = obj.GetType().GetProperty(complexProperty.Name).GetValue(obj, null);
                if (value == null)
                    continue;

                // For a collection, each element is validated on its own. The element's errors are
                // prefixed with the collection property's name, not with an index.
                if (value is System.Collections.IEnumerable enumerable)
                {
                    foreach (var item in enumerable)
                    {
                        var itemValidationResults = new List<ValidationResult>();
                        if (!TryValidateObjectRecursive(item, itemValidationResults))
                        {
                            result = false;
                            foreach (var ivr in itemValidationResults)
                            {
                                // Example: an element failing on City inside property Addresses
                                // adds the member name "Addresses.City". Deeper levels chain the
                                // same way.
                                validationMessages.Add(new ValidationResult(ivr.ErrorMessage, ivr.MemberNames.Select((string x) => complexProperty.Name + "." + x)));
                            }
                        }
                    }
                }
                else
                {
                    var valueValidationResults = new List<ValidationResult>();
                    // A single nested object gets the same treatment as a collection element, with
                    // its property name as the prefix.
                    if (!TryValidateObjectRecursive(value, valueValidationResults))
                    {
                        result = false;
                        foreach (var ivr in valueValidationResults)
                        {
                            validationMessages.Add(new ValidationResult(ivr.ErrorMessage, ivr.MemberNames.Select((string x) => complexProperty.Name + "." + x)));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Method to validate textbox input by user
        /// </summary>
        /// <param name="obj">The object which we wish to validate</param>
        /// <returns>Returns Success if the object has passed all validations</returns>
        public CEnumerator.ReturnCode ValidateInputData<T>(T obj)
        {
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            try
            {
                var validationMessages = new List<ValidationResult>();
                if (TryValidateObjectRecursive<T>(obj, validationMessages))
                {
                    eRetVal = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    //Foreach message we get back, we will add it to the baton errors collection to be sent back to the calling client
                    foreach (ValidationResult msg in validationMessages)
                    {
                        // Only the error text goes to the baton. The member names built during
                        // recursion are not passed on.
                        moBaton.Messages.Add(msg.ErrorMessage);
                        
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception during validation is added as raw text and the method returns
                // Failure.
                moBaton.Messages.Add(ex.Message);
                
            }
            return eRetVal;
        }

        /// <summary>
        /// Inserts one GUEST_USER_AUTHENTICATION row linking a new guest id to an object, with the
        /// authentication id and password as given. It returns Failure if the insert fails or
        /// throws.
        /// </summary>
        public CEnumerator.ReturnCode CreateGuestAuthentication(int iObjectId, CEnumerator.Objects eObjects, string sAuthenticationId, string sPassword)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> oErrParam = null;
            List<string> oSQLParam = null;
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            CTools oTools = null;
            String sGetSQL = String.Empty;
            String sTrans = String.Empty;
            int iGuestUserId = -1;
            DataSet oDSet = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDBMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                CAccessControl oCAccessControl = new CAccessControl(ref moBaton);

                
                oSQLParam = new List<string>();

                // The next guest user id is reserved from the access-control id sequence before
                // the row is built, and is used as the new row's key.
                iGuestUserId = oCAccessControl.GetNextId(CEnumerator.AccessControl.Identifiers.GuestUser, 
                    1);

                oDSet = new DataSet();
                // Each MakeParm call adds one column and value to oDSet, and GetSQL then builds
                // the statement for the named table from that set.
                CSQLManager.MakeParm(ref oDSet, "GUEST_USER_ID", CEnumerator.DBManager.DataTypes.Integer,
                    iGuestUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer,
                    iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer,
                    ((int)eObjects).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSet, "AUTHENTICATION_ID", CEnumerator.DBManager.DataTypes.String,
                    sAuthenticationId, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSet, "PASSWORD", CEnumerator.DBManager.DataTypes.String,
                    sPassword, CEnumerator.DBManager.DBOperators.Equal);
                // Both timestamps use the same GetDate call at day accuracy, so a new row has
                // equal created and last-edited values.
                CSQLManager.MakeParm(ref oDSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date,
                    oTools.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.SQLDatetime), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDSet, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date,
                    oTools.GetDate(CEnumerator.TimeAccuracy.Day, false, CEnumerator.Utilities.CustomDateFormat.SQLDatetime), CEnumerator.DBManager.DBOperators.Equal);

                oSQLParam.Add(CSQLManager.GetSQL("GUEST_USER_AUTHENTICATION", oDSet));

                if (oSQLParam.Count > 0)
                {
                    // When the insert fails, the method returns Failure and adds no message of its
                    // own.
                    if (oDBMgr.ExecuteSQL(oSQLParam) == CEnumerator.ReturnCode.Failure)
                    {
                        return eRetVal;
                    }
                }

                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oErrParam = new List<string>();
                oErrParam.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Data, 1, oErrParam));
                eRetVal = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiag = null;
                oErrParam = null;
                oDBMgr = null;
                oSQLParam = null;

            }
            return eRetVal;
        }
    }
}
