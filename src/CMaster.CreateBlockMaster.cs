/*
 * Removes a calendar, reads a calendar's details and the calendar list, and creates block master
 * rows, each through the same pattern. Each method brackets its work with diagnosis start and end
 * calls, reports problems as messages on moBaton, and turns any exception into an UNHANDLED
 * message carrying the exception text. SQL text comes from CSQLManager templates or parameter sets
 * and runs through a CDBManager built on the same moBaton. The remove and create paths call their
 * private validation first and touch the database only when it returns Success, then record the
 * change through LogOperation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_DataContract;
using System.Linq;
using static Wrench_Shared.CEnumerator.NumberGenerator;
using Wrench_DataContract.Master;
using static Wrench_Shared.CEnumerator.Masters;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        //Calendar Master
        /// <summary>
        /// Remove the Calender Master based on Calendar ID
        /// </summary>
        /// <param name="oCalendarMaster"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode RemoveCalendarMaster(Wrench_DataContract.Master.CalendarMaster oCalendarMaster)
        {
            CDiagnostics oDiagnostic;
            CEnumerator.ReturnCode nReturnValue;
            CDBManager oDBManager;
            DataSet oParms;
            List<string> cParams;
            List<string> cSQL;
            int nID;
            string cName;
            string cFieldValue;
            List<string> cErrorMace;

            oDiagnostic = new CDiagnostics(ref moBaton);

            // Starts as FailWithMessage so every early return and every exception path reports
            // failure; only a successful ExecuteSQL batch changes it.
            nReturnValue = CEnumerator.ReturnCode.FailWithMessage;
            oDBManager = new CDBManager(ref moBaton);
            oParms = null;
            cParams = null;
            cSQL = null;
            nID = -1;
            cName = string.Empty;
            cFieldValue = string.Empty;
            cErrorMace = null;

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oCalendarMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_MESSAGES.DATA_FOR_VALIDATION_MISSING, null, 1));
                    return nReturnValue;
                }

                // Only FailWithMessage stops here; the validator puts its own messages on moBaton,
                // so nothing is added at this point.
                if (ValidateRemoveCalendarMaster(oCalendarMaster) == CEnumerator.ReturnCode.FailWithMessage)
                {
                    return nReturnValue;
                }

                // The validator returns Success only when CALENDAR_ID has a value of zero or more,
                // so the nullable cast has a value to read.
                nID = (int)oCalendarMaster.calendarMasterHeader.CALENDAR_ID;

                oParms = new DataSet();
                CSQLManager.MakeParm(ref oParms, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Numeric, nID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The name is read before the delete batch runs because the log text at the end
                // needs it and the master row is gone afterwards; if no row matches, the log text
                // has an empty name.
                oDBManager.GetFieldValue("CALENDAR_MASTER", "CALENDAR_NAME", ref cName, oParms);

                cSQL = new List<string>();
                cParams = new List<string>();


                // All five statements below share this single parameter, the calendar id as text.
                cParams.Add(nID.ToString());

                // The list holds the week, holiday and detail removals before the master delete,
                // then clears the company's primary calendar reference; all five go to ExecuteSQL
                // in this order as one list.
                cSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.REMOVE_FROM_WEEK_CALENDAR_USING_CALENDAR_ID, cParams));
                cSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.REMOVE_FROM_HOLIDAY_CALENDAR_USING_CALENDAR_ID, cParams));
                cSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.REMOVE_FROM_CALENDAR_DETAILS_USING_CALENDAR_ID, cParams));
                cSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.DELETE_FROM_CALENDAR_MASTER_USING_CALENDAR_ID, cParams));
                cSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.CLEAR_PRIMARY_CALENDAR_IN_COMPANY, cParams));
                if (cSQL.Count > 0)
                {
                    // Anything other than Success from the batch leaves the result as
                    // FailWithMessage and writes no log entry.
                    if (oDBManager.ExecuteSQL(cSQL) == CEnumerator.ReturnCode.Success)
                    {
                        nReturnValue = CEnumerator.ReturnCode.Success;
                        // The log entry is keyed by the calendar id under the CALENDAR log table
                        // type and written only after the batch succeeded.
                        LogOperation(CEnumerator.Masters.Operations.Remove, (int)CEnumerator.Masters.LogTableType.CALENDAR, nID, "Calendar Master " + cName + " has been removed");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the single parameter of the UNHANDLED message; the
                // return value stays FailWithMessage.
                cErrorMace = new List<string>();
                cErrorMace.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_MESSAGES.UNHANDLED, cErrorMace, 1));
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try, so every Start
                // diagnosis gets its matching End.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostic = null;
                oDBManager = null;
                cErrorMace = null;
                cSQL = null;
                oParms = null;
                cParams = null;
            }
            return nReturnValue;
        }


        /// <summary>
        /// Runs the remove checks in order: input data validation, Remove permission on the
        /// calendar object for the login name, presence of the header and id, existence of the
        /// calendar, and absence of holiday calendar rows for it. The first three stop at the first
        /// failure; the later checks only clear lValid and add a message, so one call can report
        /// several problems. Example: id 5, the information query returns one row and the holiday
        /// query none, so lValid stays true and Success is returned; if the holiday query returns
        /// two rows, CALENDAR_IN_USE_FOR_HOLIDAY is added and FailWithMessage is returned.
        /// </summary>
        private CEnumerator.ReturnCode ValidateRemoveCalendarMaster(Wrench_DataContract.Master.CalendarMaster oCalendarMaster)
        {
            CEnumerator.ReturnCode nReturnValue;

            CDiagnostics oDiagnostic;
            CDBManager oDBManager;
            CTools oTools;
            CSecurity oCSecurity;

            DataSet oWeekCalendarResultSet;
            DataSet oHolidayCalendarResultSet;
            DataSet oOperationsResultSet;
            DataSet oResultSet;
            DataSet oClockUserResultSet;

            List<string> cErrorMace;
            List<string> oParams;

            List<CMessage> oInvalidMessages;
            Boolean lValid;

            string cCompanyName;
            string cID;
            string cValue1;

            nReturnValue = CEnumerator.ReturnCode.FailWithMessage;

            oCSecurity = new CSecurity(ref moBaton);
            oDiagnostic = new CDiagnostics(ref moBaton);
            oDBManager = new CDBManager(ref moBaton);
            oTools = new CTools(ref moBaton);
            oResultSet = new DataSet();
            oWeekCalendarResultSet = new DataSet();
            oHolidayCalendarResultSet = new DataSet();
            oOperationsResultSet = new DataSet();
            oClockUserResultSet = new DataSet();
            oParams = null;
            cErrorMace = null;
            oInvalidMessages = new List<CMessage>();
            lValid = true;
            cCompanyName = string.Empty;
            cID = string.Empty;
            cValue1 = string.Empty;
            

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);


                // ValidateInputData fills oInvalidMessages with its findings; they are copied to
                // moBaton only when there are any.
                if (!oTools.ValidateInputData(oCalendarMaster, ref oInvalidMessages))
                {
                    if (oInvalidMessages != null && oInvalidMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(oInvalidMessages);
                    }
                    return nReturnValue;
                }

                //Security
                CSecurity oCSecurity1 = new CSecurity(ref moBaton);
                // Any answer other than Allow ends validation; this method adds no message of its
                // own for a denied check.
                if (oCSecurity1.CheckSecurity<Wrench_Shared.CEnumerator.Masters.Security>(CEnumerator.Objects.Mst_Calendars, (int)CEnumerator.Masters.LogTableType.CALENDAR, CEnumerator.Masters.Security.Remove, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                {
                    return nReturnValue;
                }

                // Checked before the id is read so a missing header ends here instead of throwing
                // on the property access below.
                if (oCalendarMaster == null || oCalendarMaster.calendarMasterHeader == null)
                {
                    lValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_MESSAGES.DATA_FOR_VALIDATION_MISSING, null, 1));
                    return nReturnValue;
                }

                // A missing or negative id is flagged but does not return, so the two lookups
                // below still run and may add their own messages.
                if (!oCalendarMaster.calendarMasterHeader.CALENDAR_ID.HasValue || oCalendarMaster.calendarMasterHeader.CALENDAR_ID < 0)
                {
                    lValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_MESSAGES.DATA_FOR_VALIDATION_MISSING, null, 1));
                }

                oParams = new List<string>();
                oParams.Add(oCalendarMaster.calendarMasterHeader.CALENDAR_ID.ToString());

                //validate from Calendar Master table 
                oWeekCalendarResultSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.GET_CALENDAR_INFORMATION_USING_CALENDAR_ID, oParams), false);
                if (oWeekCalendarResultSet == null || oWeekCalendarResultSet.Tables.Count == 0 || oWeekCalendarResultSet.Tables[0].Rows.Count == 0)
                {
                    lValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.CALENDAR_NOT_IN_USE_FOR_WEEK, null, 1));
                }

                //validate from Holiday Calendar table 
                oParams = new List<string>();
                oParams.Add(oCalendarMaster.calendarMasterHeader.CALENDAR_ID.ToString());
                // Here the rule is reversed: any returned row means the calendar is still
                // referenced by holiday calendar data and blocks removal.
                oHolidayCalendarResultSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.VALIDATE_CALENDAR_USEAGE_FROM_HOLIDAY_CALENDAR_TABLE, oParams), false);
                if (oHolidayCalendarResultSet != null && oHolidayCalendarResultSet.Tables.Count > 0 && oHolidayCalendarResultSet.Tables[0].Rows.Count > 0)
                {
                    lValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.CALENDAR_IN_USE_FOR_HOLIDAY, null, 1));
                }

                // Success is set only when none of the checks cleared lValid.
                if (lValid)
                {
                    nReturnValue = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in the checks, including in the queries, leaves the result
                // FailWithMessage and reports the exception text.
                cErrorMace = new List<string>();
                cErrorMace.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_MESSAGES.UNHANDLED, cErrorMace, 1));
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostic = null;
                oDBManager = null;
                oTools = null;
                cErrorMace = null;
                oParams = null;
                oOperationsResultSet = null;
                oResultSet = null;
                oWeekCalendarResultSet = null;
                oHolidayCalendarResultSet = null;
                oInvalidMessages = null;
                oClockUserResultSet = null;

            }
            return nReturnValue;
        }


        /// <summary>
        /// Get the complete details of Calendar Master
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <returns></returns>
        public DataResponse GetCalendarMasterDetails(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostic;
            CDBManager oDBManager;
            DataResponse oDataResponse;
            List<string> cError;
            List<string> cParams;
            Dictionary<string, string> cSQLs;

            int nCalendarId;
            int nWeekYear;
            string cValue;

            oDiagnostic = new CDiagnostics(ref moBaton);
            oDBManager = null;
            oDataResponse = new DataResponse();
            cError = null;
            cParams = null;
            cSQLs = null;

            nCalendarId = -1;
            nWeekYear = -1;
            cValue = string.Empty;

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);

                if (oDataRequest == null)
                {
                    // The thrown exception is caught by this method's own catch, so the caller
                    // sees an UNHANDLED message wrapping this text rather than an exception.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Generic, (int)GENERIC_MESSAGES.DATA_FOR_VALIDATION_MISSING, null, 1));
                }

                //Get ObjectProperties values into local variables
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    // If a property name appears more than once, the last non-empty value wins;
                    // Convert.ToInt32 throws on non-numeric text, which ends in the catch block.
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        cValue = string.Empty;
                        var cField = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY);
                        // Convert.ToString turns a null value into an empty string, so the length
                        // test skips null values without throwing.
                        if (cField == "CALENDAR_ID" && Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                        {
                            nCalendarId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }

                        if (cField == "WEEK_YEAR" && Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                        {
                            nWeekYear = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                }

                // Zero is rejected as well as the -1 left when CALENDAR_ID was not supplied.
                if (nCalendarId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_MESSAGES.DATA_FOR_VALIDATION_MISSING, null, 1));
                    return oDataResponse;
                }

                cSQLs = new Dictionary<string, string>();
                cParams = new List<string>();

                //Collect Calendar Master
                cParams.Add(nCalendarId.ToString());

                // These three queries are built while cParams holds only the calendar id; the
                // operator and year are added afterwards so they reach only the week calendar
                // query.
                cSQLs.Add("CALENDAR_MASTER", CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.GET_CALENDAR_INFORMATION_USING_CALENDAR_ID, cParams));
                cSQLs.Add("CALENDAR_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.GET_CALENDAR_DETAILS_USING_CALENDAR_ID, cParams));
                cSQLs.Add("HOLIDAY_CALENDER", CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.GET_HOLIDAY_CALENDER_LIST, cParams));
                // Builds the second and third parameters of the week query. Example: with id 7 and
                // WEEK_YEAR 3 the list is "7", "=", "3"; with no WEEK_YEAR it is "7", ">", "-1".
                cParams.Add(nWeekYear > 0 ? "=" : ">");
                cParams.Add(nWeekYear.ToString());
                cSQLs.Add("WEEK_CALENDAR", CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.GET_WEEK_CALENDAR_LIST, cParams));
                oDataResponse = new DataResponse();

                //Set the data to data response
                oDataResponse = oDBManager.GetData(cSQLs, false);

                // ProcessStatus is set only on this path; the early return for a bad id and the
                // catch block leave it unchanged.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                cError = new List<string>();
                cError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_MESSAGES.UNHANDLED, cError, 1));
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostic = null;
                oDBManager = null;
                cError = null;
                cParams = null;
            }
            return oDataResponse;
        }


        /// <summary>
        /// Get the list of Calendar Master
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <returns></returns>
        public DataResponse GetCalendarMasterList(DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostic;
            CDBManager oDBManager;
            DataResponse oDataResponse;
            List<string> cError;
            List<string> cParams;
            Dictionary<string, string> cSQLs;

            string cValue;

            oDiagnostic = new CDiagnostics(ref moBaton);
            oDBManager = null;
            oDataResponse = new DataResponse();
            cError = null;
            cParams = null;
            cSQLs = null;

            cValue = string.Empty;

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);

                if (oDataRequest == null)
                {
                    // As in GetCalendarMasterDetails, this is caught locally and reported as
                    // UNHANDLED, and the empty response is returned.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Generic, (int)GENERIC_MESSAGES.DATA_FOR_VALIDATION_MISSING, null, 1));
                }

                //Get ObjectProperties values into local variables
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        cValue = string.Empty;
                        var cField = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY);

                    }
                }

                cSQLs = new Dictionary<string, string>();
                cParams = new List<string>();

                //Collect Calendar list
                cParams.Add(cValue);

                // MakeOrder adds a descending sort on CALENDAR_ID to the list template, so ids 3,
                // 9 and 5 come back as 9, 5, 3.
                cSQLs.Add("CALENDAR_MASTER_LIST", CSQLManager.MakeOrder(CSQLManager.GetSQL(CEnumerator.Modules.Master_Masters, (int)GENERIC_ERROR_MESSAGES.GET_CALENDAR_MASTER_LIST, cParams), "CALENDAR_ID", CEnumerator.DBManager.OrderBy.Desc));
                oDataResponse = new DataResponse();

                //Set the data to data response
                oDataResponse = oDBManager.GetData(cSQLs, false);

                // Reached only when GetData did not throw; an exception skips it and adds the
                // UNHANDLED message instead.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                cError = new List<string>();
                cError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_MESSAGES.UNHANDLED, cError, 1));
            }
            finally
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostic = null;
                oDBManager = null;
                cError = null;
                cParams = null;
            }
            return oDataResponse;
        }      

        /// <summary>
        /// This will be use for creating block
        /// </summary>
        /// <param name="oBlockMaster"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CreateBlockMaster(BlockMaster oBlockMaster)
        {

            CDiagnostics oDiagnostic;
            CEnumerator.ReturnCode nReturnValue;
            CDBManager oDBManager;
            DataSet oParms;
            List<string> cParams;
            List<string> cSQL;
            CTools oTools;
            CUtility oCUtility;

            int nIdentifier;

            oDiagnostic = new CDiagnostics(ref moBaton);
            nReturnValue = CEnumerator.ReturnCode.FailWithMessage;
            oDBManager = new CDBManager(ref moBaton);
            oCUtility = new CUtility(ref moBaton);
            oTools = new CTools(ref moBaton);
            oParms = null;
            cParams = null;
            cSQL = null;

            nIdentifier = -1;

            try
            {
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oBlockMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_MESSAGES.DATA_FOR_VALIDATION_MISSING, null, 1));
                    return nReturnValue;
                }

                // Validation runs before GetNextId, so a rejected block never requests an
                // identifier.
                if (ValidateCreateBlockMaster(oBlockMaster) == CEnumerator.ReturnCode.FailWithMessage)
                {
                    return nReturnValue;
                }

                //Generate a new surrogate key from Identifier table
                nIdentifier = GetNextId(CEnumerator.Masters.Identifiers.BLOCK_ID, 1);

                oParms = new DataSet();
                CSQLManager.MakeParm(ref oParms, "BLOCK_ID", CEnumerator.DBManager.DataTypes.Numeric, nIdentifier.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oParms, "BLOCK_CODE", CEnumerator.DBManager.DataTypes.VarChar, oBlockMaster.BLOCK_CODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oParms, "BLOCK_DESC", CEnumerator.DBManager.DataTypes.VarChar, oBlockMaster.BLOCK_DESC.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The numeric BLOCK_TYPE is cast to the BlockType enum and stored as that member's
                // name; a value with no named member is stored as its digits.
                CSQLManager.MakeParm(ref oParms, "BLOCK_TYPE", CEnumerator.DBManager.DataTypes.VarChar, ((BlockType)oBlockMaster.BLOCK_TYPE).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oParms, "LENGTH", CEnumerator.DBManager.DataTypes.VarChar, oBlockMaster.LENGTH.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // DATA_TYPE goes through the same enum-name conversion using the NumberGenerator
                // DataType enum.
                CSQLManager.MakeParm(ref oParms, "DATA_TYPE", CEnumerator.DBManager.DataTypes.VarChar, ((Wrench_Shared.CEnumerator.NumberGenerator.DataType)oBlockMaster.DATA_TYPE).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                // DEFAULT_VALUE, QUERY and DATE_FORMAT get parameters only when supplied, so
                // absent values add nothing to the parameter set used to build the insert.
                if (oBlockMaster.DEFAULT_VALUE != null)
                {
                    CSQLManager.MakeParm(ref oParms, "DEFAULT_VALUE", CEnumerator.DBManager.DataTypes.VarChar, oBlockMaster.DEFAULT_VALUE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oBlockMaster.QUERY != null)
                {
                    CSQLManager.MakeParm(ref oParms, "QUERY", CEnumerator.DBManager.DataTypes.VarChar, oBlockMaster.QUERY.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                if (oBlockMaster.DATE_FORMAT != null)
                {
                    CSQLManager.MakeParm(ref oParms, "DATE_FORMAT", CEnumerator.DBManager.DataTypes.VarChar, oBlockMaster.DATE_FORMAT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                //Parameters related to LOG table
                CSQLManager.MakeParm(ref oParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VarChar, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oParms, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.DateTime, false, CEnumerator.Utilities.CustomDateFormat.None), CEnumerator.DBManager.DBOperators.Equal);

                cSQL = new List<string>();
                // GetSQL builds the statement for the NGEN_BLOCK_MASTER table from every parameter
                // collected in oParms.
                cSQL.Add(CSQLManager.GetSQL("NGEN_BLOCK_MASTER", oParms));
                if (cSQL.Count > 0)
                {
                    // The result becomes exactly what ExecuteSQL reports, so a failed insert skips
                    // the id write-back, the log entry and the LOV save below.
                    nReturnValue = oDBManager.ExecuteSQL(cSQL);
                }

                if (nReturnValue == CEnumerator.ReturnCode.Success)
                {
                    // The id is written back only after a successful insert, so a failed create
                    // leaves the caller's object without it.
                    oBlockMaster.BLOCK_ID = nIdentifier;
                    LogOperation(CEnumerator.Masters.Operations.Create, (int)CEnumerator.Masters.LogTableType.BLOCK_MASTER, (int)nIdentifier, "Block code " + oBlockMaster.BLOCK_CODE + " has been created");
                    nReturnValue = CEnumerator.ReturnCode.Success;

                    //In case if there are LOV details specified as part of Block master, then save it
                    if (oBlockMaster.blockPredefinedLov != null && oBlockMaster.blockPredefinedLov.Count > 0 && ManagePredefinedLov(oBlockMaster) == CEnumerator.ReturnCode.FailWithMessage)
                    {
                        nReturnValue = CEnumerator.ReturnCode.SuccessWithWarning;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception at any step, including before or after the insert, ends here; the
                // return value keeps whatever it held at that moment.
                var cErrorMessage = new List<string>();
                cErrorMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master_Masters, (int)GENERIC_MESSAGES.UNHANDLED, cErrorMessage, 1));
            }
            finally
            {
                // Closes the diagnosis on every path, including the early returns for a null block
                // and failed validation.
                oDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostic = null;
                oDBManager = null;
                oParms = null;
                cParams = null;
                cSQL = null;
                oTools = null;
            }
            return nReturnValue;
        }
    }
}
