/*
 * Manages an order's IP address ranges and its project booking data, and checks the input of a
 * timesheet booking-code request. ManageProjectIPAddress turns the REMOVE_, ADD_ and
 * UPDATE_IP_ADDRESS tables of an input DataSet into one list of SQL statements and runs them in a
 * single ExecuteSQL call. CompareIPAddress, CheckIpv4Valid and CheckIpv6Valid check IP strings and
 * ranges without touching the database. The two split-up methods read a booking header row, then
 * use its order, activity, discipline, resource and dates to fetch detail rows into a
 * caller-supplied DataSet. Every method that returns a ReturnCode starts as TechnicalFailure, logs
 * begin and end through CDiagnostics, and reports errors as messages added to the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Radar;
using System.Net;
using System.Text.RegularExpressions;
using System.Globalization;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region "project service IP Address"

        /// <summary>
        /// Applies one request of IP address changes for the order in INPUT_MAIN. It returns
        /// Success only after all queued statements have run, or when there is nothing to run.
        /// Every failure path returns TechnicalFailure.
        /// </summary>
        public CEnumerator.ReturnCode ManageProjectIPAddress(DataSet oDsInput)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            // Starting at TechnicalFailure means each early return below reports failure without
            // setting the code again.
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.TechnicalFailure;
            List<string> oMessageParms = null;
            List<string> oSQL = null;
            CDBManager oDBManager = null;
            List<string> oParameters = null;
            // Receives a fresh id for each added row; -1 is only the value before the first add.
            int iOrderIpAddressId = -1;
            int iExistingIpAddressId;
            DataSet oDsParms = null;
            string sSetSQL = string.Empty;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                CTools moWrenchTools = new CTools(ref moBaton);
                //Validate input dataset
                if (oDsInput == null || oDsInput.Tables.Count <= 0 ||
                        oDsInput.Tables.Contains("INPUT_MAIN") == false ||
                        oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    // The same BizLogic message 2 (subId 1) is used for every malformed-input case
                    // in this method, including unparsable row ids further down.
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2,
                        subId: 1));

                    return eRC;
                }
                // A failed check here returns without adding a message of its own in this method.
                if (ValidateManageProjectWorkStation(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return eRC;
                }
                // Statements are only collected in oSQL and are executed together at the end. A
                // bad row anywhere therefore returns before any removal, insert or update reaches
                // the database.
                oSQL = new List<string>();
                oDBManager = new CDBManager(ref moBaton);
                // Removals are queued first, then adds, then updates, and ExecuteSQL receives them
                // in that order.
                if (oDsInput.Tables.Contains("REMOVE_IP_ADDRESS") == true &&
                        oDsInput.Tables["REMOVE_IP_ADDRESS"].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables["REMOVE_IP_ADDRESS"].Rows.Count; iIndex++)
                    {
                        // ToString turns DBNull into an empty string, which fails the parse and
                        // aborts the whole request. For example, "42" queues a delete for id 42,
                        // while "" or "abc" stops with the input message.
                        if (!int.TryParse(oDsInput.Tables["REMOVE_IP_ADDRESS"].Rows[iIndex]["ORDER_IP_ADDRESS_ID"].ToString(),
                                NumberStyles.Integer, CultureInfo.InvariantCulture, out iExistingIpAddressId))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2,
                                subId: 1));
                            return eRC;
                        }
                        oParameters = new List<string>();
                        // Formatting with the invariant culture keeps the id free of any
                        // culture-specific characters before it goes into the SQL text.
                        oParameters.Add(iExistingIpAddressId.ToString(CultureInfo.InvariantCulture));
                        // Statement 2163 takes the row id as its single parameter.
                        oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 2163,
                            oParameters));
                    }
                }
                // Each ADD_IP_ADDRESS row becomes one insert built from a parameter DataSet
                // instead of a numbered statement.
                if (oDsInput.Tables.Contains("ADD_IP_ADDRESS") == true &&
                        oDsInput.Tables["ADD_IP_ADDRESS"].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables["ADD_IP_ADDRESS"].Rows.Count; iIndex++)
                    {
                        // One id is requested per row, so three add rows use three separate
                        // GetNextId calls.
                        iOrderIpAddressId = GetNextId(CEnumerator.Project.Identifiers.OrderIPAddressID, 1);
                        oDsParms = new DataSet();
                        // ORDER_ID always comes from the first INPUT_MAIN row, so every added
                        // range belongs to that single order.
                        CSQLManager.MakeParm(ref oDsParms, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int,
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(),
                            CEnumerator.DBManager.DBOperators.IsEqual);
                        CSQLManager.MakeParm(ref oDsParms, "ORDER_IP_ADDRESS_ID", CEnumerator.DBManager.DataTypes.Int,
                            iOrderIpAddressId.ToString(),
                            CEnumerator.DBManager.DBOperators.IsEqual);
                        CSQLManager.MakeParm(ref oDsParms, "IP_ADDRESS_TYPE", CEnumerator.DBManager.DataTypes.String,
                            oDsInput.Tables["ADD_IP_ADDRESS"].Rows[iIndex]["IP_ADDRESS_TYPE"].ToString(),
                            CEnumerator.DBManager.DBOperators.IsEqual);
                        CSQLManager.MakeParm(ref oDsParms, "IP_ADDRESS_START", CEnumerator.DBManager.DataTypes.String,
                            oDsInput.Tables["ADD_IP_ADDRESS"].Rows[iIndex]["IP_ADDRESS_START"].ToString(),
                            CEnumerator.DBManager.DBOperators.IsEqual);
                        CSQLManager.MakeParm(ref oDsParms, "IP_ADDRESS_END", CEnumerator.DBManager.DataTypes.String,
                            oDsInput.Tables["ADD_IP_ADDRESS"].Rows[iIndex]["IP_ADDRESS_END"].ToString(),
                            CEnumerator.DBManager.DBOperators.IsEqual);
                        CSQLManager.MakeParm(ref oDsParms, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String,
                            oDsInput.Tables["ADD_IP_ADDRESS"].Rows[iIndex]["DESCRIPTION"].ToString(),
                            CEnumerator.DBManager.DBOperators.IsEqual);
                        // Builds the statement for the ORDER_IP_ADDRESS table from the parameters
                        // collected in oDsParms.
                        oSQL.Add(CSQLManager.GetSQL("ORDER_IP_ADDRESS", oDsParms));
                    }
                }
                // An update row changes only the columns it supplies. A column left as DBNull
                // keeps its stored value.
                if (oDsInput.Tables.Contains("UPDATE_IP_ADDRESS") == true &&
                        oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows.Count; iIndex++)
                    {
                        // A new DataSet for each row keeps one row's columns out of the next row's
                        // SET clause.
                        oDsParms = new DataSet();
                        // With only DESCRIPTION filled in a row, just that one parameter is added
                        // and only DESCRIPTION is updated.
                        if (oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[iIndex]["IP_ADDRESS_TYPE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "IP_ADDRESS_TYPE", CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[iIndex]["IP_ADDRESS_TYPE"].ToString(),
                                CEnumerator.DBManager.DBOperators.IsEqual);
                        }
                        if (oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[iIndex]["IP_ADDRESS_START"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "IP_ADDRESS_START", CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[iIndex]["IP_ADDRESS_START"].ToString(),
                                CEnumerator.DBManager.DBOperators.IsEqual);
                        }
                        if (oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[iIndex]["IP_ADDRESS_END"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "IP_ADDRESS_END", CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[iIndex]["IP_ADDRESS_END"].ToString(),
                                CEnumerator.DBManager.DBOperators.IsEqual);
                        }
                        if (oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[iIndex]["DESCRIPTION"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String,
                                oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[iIndex]["DESCRIPTION"].ToString(),
                                CEnumerator.DBManager.DBOperators.IsEqual);
                        }
                        // If all four columns were DBNull, MakeParm was never called and the new
                        // DataSet has no tables. The row is then skipped, and its
                        // ORDER_IP_ADDRESS_ID is not even parsed.
                        if (oDsParms != null && oDsParms.Tables.Count > 0
                                && oDsParms.Tables[0].Rows.Count > 0)//Validate if atleast 1 column to update
                        {
                            if (!int.TryParse(oDsInput.Tables["UPDATE_IP_ADDRESS"].Rows[iIndex]["ORDER_IP_ADDRESS_ID"].ToString(),
                                    NumberStyles.Integer, CultureInfo.InvariantCulture, out iExistingIpAddressId))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2,
                                    subId: 1));
                                return eRC;
                            }
                            // The SET clause is produced from the collected parameters, with the
                            // client's time zone passed along.
                            sSetSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParms);
                            oParameters = new List<string>();
                            oParameters.Add(sSetSQL);
                            oParameters.Add(iExistingIpAddressId.ToString(CultureInfo.InvariantCulture));
                            // Statement 1050 takes the SET clause as its first parameter and the
                            // target row id as its second.
                            oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1050,
                                oParameters));
                        }
                    }
                }
                // When no table produced a statement, the database is not called and the method
                // still returns Success.
                if (oSQL.Count > 0)
                {
                    // Only a TechnicalFailure result stops the method here. Any other code from
                    // ExecuteSQL falls through to Success.
                    if (oDBManager.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.TechnicalFailure)
                    {
                        eRC = CEnumerator.ReturnCode.TechnicalFailure;
                        return eRC;
                    }
                }
                eRC = CEnumerator.ReturnCode.Success;
                return eRC;
            }
            catch (Exception ex)
            {
                // Any exception is turned into a Common message carrying ex.Message. eRC is still
                // TechnicalFailure at this point, because Success is only assigned just before its
                // return.
                oMessageParms = new List<string>();
                oMessageParms.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 1,
                    oMessageParms, subId: 1));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oMessageParms = null;
                oCDiagnostics = null;

            }
            // Reached only through the catch block, so this always returns TechnicalFailure.
            return eRC;
        }

        /// <summary>
        /// Compare the given IP address if it is valid which IP address start should be less than IP address end
        /// </summary>
        public CEnumerator.ReturnCode CompareIPAddress(string sIPAddressStart, string sIPAddressEnd)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.TechnicalFailure;
            List<string> oMessageParms = null;
            IPAddress oIPAddressStart, oIPAddressEnd;

            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                CTools moWrenchTools = new CTools(ref moBaton);

                // If either string fails to parse, the method returns TechnicalFailure without
                // adding a message.
                if (false == IPAddress.TryParse(sIPAddressStart, out oIPAddressStart) ||
                    false == IPAddress.TryParse(sIPAddressEnd, out oIPAddressEnd))
                {
                    return eRC;
                }

                // The address bytes are in network order, most significant first, so comparing
                // them byte by byte compares the addresses numerically.
                byte[] oIPAddressStartBytes = oIPAddressStart.GetAddressBytes();
                byte[] oIPAddressEndBytes = oIPAddressEnd.GetAddressBytes();
                // An IPv4 address gives 4 bytes and an IPv6 address gives 16, so a range that
                // mixes the two families is rejected.
                if (oIPAddressStartBytes.Length != oIPAddressEndBytes.Length)
                {
                    return eRC;
                }

                // Stays true while every byte so far is equal. Once start is found smaller at some
                // byte, the later bytes no longer matter.
                bool equalSoFar = true;

                for (int i = 0; i < oIPAddressStartBytes.Length && equalSoFar; i++)
                {
                    if (equalSoFar && (oIPAddressStartBytes[i] > oIPAddressEndBytes[i]))
                    {
                        return eRC;
                    }
                    equalSoFar &= (oIPAddressEndBytes[i] == oIPAddressStartBytes[i]);
                }
                // Identical start and end addresses also reach this point, so a single-address
                // range counts as valid.
                eRC = CEnumerator.ReturnCode.Success;
                return eRC;
            }
            catch (Exception ex)
            {
                oMessageParms = new List<string>();
                oMessageParms.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1,
                    oMessageParms, subId: 1));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oMessageParms = null;
                oCDiagnostics = null;

            }
            return eRC;
        }

        public bool CheckIpv4Valid(string sIPv4)
        {
            char sDelimiter = '.';
            // Splitting an address that ends with a dot gives an empty last part, and int.TryParse
            // rejects that part.
            string[] addressArray = sIPv4.Split(sDelimiter);
            if (addressArray.Length != 4)
            {
                return false;
            }

            short Maxval = 255;
            int num;
            foreach (string address in addressArray)
            {
                // Checking the length first rejects parts like "0001" even though their numeric
                // value would be in range.
                if (address.Length > 3) return false;
                if (!int.TryParse(address, out num)) return false;
                if ((num > Maxval) || (num < 0)) return false;
            }
            return true;
        }

        /// <summary>
        /// Accepts only the full eight-group IPv6 form, with each group holding one to four
        /// hexadecimal digits.
        /// </summary>
        public bool CheckIpv6Valid(string sIPv6)
        {
            char sDelimiter = ':';
            string[] addressArray = sIPv6.Split(sDelimiter);
            // Compressed notation fails here. For example, "2001:db8::1" splits into four parts,
            // not eight.
            if (addressArray.Length != 8)
            {
                return false;
            }

            foreach (string address in addressArray)
            {
                if (string.IsNullOrEmpty(address) || address.Length == 0 || address.Length > 4)
                {
                    return false;
                }
                // The pattern allows only the digits 0-9 and the letters a-f in either case. A
                // group such as "12g4" is rejected.
                if (!Regex.IsMatch(address, @"^[a-fA-F0-9]+$"))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region "Resource Actual Duration Split Up details"

        /// <summary>
        /// Fetches the resource booking header for iBookingId and its detail rows. They are
        /// returned as tables named ORDER_RESOURCE_BOOKING_HDR and ORDER_RESOURCE_BOOKING_DTL in a
        /// new DataSet assigned to the ref parameter. If no header row exists, the ref DataSet is
        /// left as the caller passed it and Success is still returned.
        /// </summary>
        public CEnumerator.ReturnCode GetResourceActualDurationSplitUpDetails(int iBookingId,
                ref DataSet oDsResourceActualDurationDetails)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.TechnicalFailure;
            List<string> oMessageParms = null;
            List<string> oParameters = null;
            string sSql = string.Empty;
            string sSqlPlanned = string.Empty;
            DataSet oDsOrderResourceBooking = null;
            DataSet oDsOrderResourceBookingDetails = null;
            DataTable oDtOrderResourceBooking = null;
            DateTime sPlanStartDate;
            DateTime sPlanFinishDate;
            DateTime sForecastFinishDate;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                // Booking ids below 1 are rejected before any query, with a DAL message.
                if (iBookingId < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL,
                        2, subId: 1));
                    return eRC;
                }
                oDBManager = new CDBManager(ref moBaton);

                oParameters = new List<string>();
                oParameters.Add(iBookingId.ToString());
                // Statement 296 reads the header by booking id. Only its first row is used below.
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 296,
                    oParameters);
                oDsOrderResourceBooking = new DataSet();
                oDsOrderResourceBooking = oDBManager.GetData(sSql);
                if (oDsOrderResourceBooking != null && oDsOrderResourceBooking.Tables.Count > 0
                      && oDsOrderResourceBooking.Tables[0].Rows.Count > 0)
                {
                    oDsResourceActualDurationDetails = new DataSet();
                    oDtOrderResourceBooking = new DataTable();

                    //Copy the ORDER_RESOURCE_BOOKING_HDR values to another Dataset
                    oDtOrderResourceBooking = oDsOrderResourceBooking.Tables[0].Copy();
                    // Renaming the copied table gives callers a fixed name to look up, whatever
                    // name the query result had.
                    oDtOrderResourceBooking.TableName = "ORDER_RESOURCE_BOOKING_HDR";
                    oDsResourceActualDurationDetails.Tables.Add(oDtOrderResourceBooking);

                    //To get ORDER_RESOURCE_BOOKING_DTL values
                    oParameters = new List<string>();
                    // These four header values are always the first four parameters of the detail
                    // query, in this order.
                    oParameters.Add(oDsOrderResourceBooking.Tables[0].Rows[0]["ORDER_ID"].ToString());
                    oParameters.Add(oDsOrderResourceBooking.Tables[0].Rows[0]["ACTIVITY_ID"].ToString());
                    oParameters.Add(oDsOrderResourceBooking.Tables[0].Rows[0]["DISCIPLINE_CODE"].ToString());
                    oParameters.Add(oDsOrderResourceBooking.Tables[0].Rows[0]["RESOURCE"].ToString());
                    // The dated query 297 is used when either start date is filled. Otherwise
                    // query 336 runs with only the four key parameters.
                    if ((oDsOrderResourceBooking.Tables[0].Rows[0]["PLAN_START_DATE"] != DBNull.Value &&
                        oDsOrderResourceBooking.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Length > 0)
                        || (oDsOrderResourceBooking.Tables[0].Rows[0]["FORECAST_START_DATE"] != DBNull.Value &&
                        oDsOrderResourceBooking.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0))
                    {
                        // A forecast start date takes priority over the planned start date. The
                        // chosen value becomes the fifth parameter.
                        if (oDsOrderResourceBooking.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(oDsOrderResourceBooking.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString(),
                                out sForecastFinishDate);
                            // Formatting with en-US and the pattern yyyy/MM/dd gives a four-digit
                            // year, two-digit month and two-digit day separated by slashes,
                            // whatever the server culture is.
                            oParameters.Add(sForecastFinishDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }
                        else if (oDsOrderResourceBooking.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(oDsOrderResourceBooking.Tables[0].Rows[0]["PLAN_START_DATE"].ToString(),
                                out sPlanStartDate);
                            oParameters.Add(sPlanStartDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }
                        // A forecast finish date likewise takes priority over the planned finish
                        // date, giving the sixth parameter.
                        if (oDsOrderResourceBooking.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(oDsOrderResourceBooking.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString(),
                                out sForecastFinishDate);
                            oParameters.Add(sForecastFinishDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }
                        else
                        {
                            // If parsing fails, TryParse leaves the out value at
                            // DateTime.MinValue, and that value is what gets formatted.
                            DateTime.TryParse(oDsOrderResourceBooking.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString(),
                                out sPlanFinishDate);
                            oParameters.Add(sPlanFinishDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }
                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 297,
                            oParameters);
                    }
                    else
                    {
                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 336,
                            oParameters);
                    }
                    oDsOrderResourceBookingDetails = new DataSet();
                    // When the detail query returns no rows, only the header table is returned.
                    oDsOrderResourceBookingDetails = oDBManager.GetData(sSql);
                    if (oDsOrderResourceBookingDetails != null && oDsOrderResourceBookingDetails.Tables.Count > 0
                         && oDsOrderResourceBookingDetails.Tables[0].Rows.Count > 0)
                    {
                        //Copy the ORDER_RESOURCE_BOOKING_DTL values to another Dataset
                        oDtOrderResourceBooking = new DataTable();
                        oDtOrderResourceBooking = oDsOrderResourceBookingDetails.Tables[0].Copy();
                        oDtOrderResourceBooking.TableName = "ORDER_RESOURCE_BOOKING_DTL";
                        oDsResourceActualDurationDetails.Tables.Add(oDtOrderResourceBooking);
                    }
                }
                // Success here covers both the case with detail rows and the case with only a
                // header or nothing at all.
                eRC = CEnumerator.ReturnCode.Success;
                return eRC;
            }
            catch (Exception ex)
            {
                oMessageParms = new List<string>();
                oMessageParms.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL, 1,
                    oMessageParms, subId: 1));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oCDiagnostics = null;
                oMessageParms = null;
                oParameters = null;
                oDBManager = null;
            }
            return eRC;
        }

        /// <summary>
        /// Works like GetResourceActualDurationSplitUpDetails but for role bookings. It uses
        /// queries 298, 299 and 337 and returns tables named ORDER_GROUP_BOOKING_HDR and
        /// ORDER_GROUP_BOOKING_DTL.
        /// </summary>
        public CEnumerator.ReturnCode GetRoleActualDurationSplitUpDetails(int iBookingId,
                ref DataSet oDsRoleActualDurationDetails)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.TechnicalFailure;
            List<string> oMessageParms = null;
            List<string> oParameters = null;
            string sSql = string.Empty;
            string sSqlPlanned = string.Empty;
            DataSet oDsOrderGroupBooking = null;
            DataSet oDsOrderGroupBookingDetails = null;
            DataTable oDtOrderGroupBooking = null;
            DateTime sPlanStartDate;
            DateTime sPlanFinishDate;
            DateTime sForecastFinishDate;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                // There is no range check on iBookingId here. An id with no header row leaves the
                // ref DataSet untouched and returns Success.
                oDBManager = new CDBManager(ref moBaton);

                oParameters = new List<string>();
                oParameters.Add(iBookingId.ToString());
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 298,
                    oParameters);
                oDsOrderGroupBooking = new DataSet();
                oDsOrderGroupBooking = oDBManager.GetData(sSql);
                // Only the first header row feeds the parameters of the detail query.
                if (oDsOrderGroupBooking != null && oDsOrderGroupBooking.Tables.Count > 0
                     && oDsOrderGroupBooking.Tables[0].Rows.Count > 0)
                {
                    oParameters = new List<string>();
                    oParameters.Add(oDsOrderGroupBooking.Tables[0].Rows[0]["ORDER_ID"].ToString());
                    oParameters.Add(oDsOrderGroupBooking.Tables[0].Rows[0]["ACTIVITY_ID"].ToString());
                    oParameters.Add(oDsOrderGroupBooking.Tables[0].Rows[0]["DISCIPLINE_CODE"].ToString());
                    oParameters.Add(oDsOrderGroupBooking.Tables[0].Rows[0]["RESOURCE"].ToString());
                    // The output DataSet is created only once a header row exists.
                    oDsRoleActualDurationDetails = new DataSet();
                    oDtOrderGroupBooking = new DataTable();

                    //Copy the ORDER_GROUP_BOOKING_HDR values to another Dataset
                    oDtOrderGroupBooking = oDsOrderGroupBooking.Tables[0].Copy();
                    oDtOrderGroupBooking.TableName = "ORDER_GROUP_BOOKING_HDR";
                    oDsRoleActualDurationDetails.Tables.Add(oDtOrderGroupBooking);

                    // Date selection follows the same rules as the resource variant: forecast
                    // dates before planned ones, and query 299 only when a start date is present.
                    if ((oDsOrderGroupBooking.Tables[0].Rows[0]["PLAN_START_DATE"] != DBNull.Value &&
                        oDsOrderGroupBooking.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Length > 0)
                        || (oDsOrderGroupBooking.Tables[0].Rows[0]["FORECAST_START_DATE"] != DBNull.Value &&
                        oDsOrderGroupBooking.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0))
                    {
                        if (oDsOrderGroupBooking.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(oDsOrderGroupBooking.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString(),
                                out sForecastFinishDate);
                            oParameters.Add(sForecastFinishDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }
                        else if (oDsOrderGroupBooking.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(oDsOrderGroupBooking.Tables[0].Rows[0]["PLAN_START_DATE"].ToString(),
                                out sPlanStartDate);
                            oParameters.Add(sPlanStartDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }
                        if (oDsOrderGroupBooking.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(oDsOrderGroupBooking.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString(),
                                out sForecastFinishDate);
                            oParameters.Add(sForecastFinishDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }
                        else
                        {
                            DateTime.TryParse(oDsOrderGroupBooking.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString(),
                                out sPlanFinishDate);
                            oParameters.Add(sPlanFinishDate.ToString("yyyy/MM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        }
                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 299,
                            oParameters);
                    }
                    else
                    {
                        // Query 337 receives only the four key parameters when neither start date
                        // is filled.
                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 337,
                            oParameters);
                    }

                    oDsOrderGroupBookingDetails = new DataSet();
                    oDsOrderGroupBookingDetails = oDBManager.GetData(sSql);
                    if (oDsOrderGroupBookingDetails != null && oDsOrderGroupBookingDetails.Tables.Count > 0
                         && oDsOrderGroupBookingDetails.Tables[0].Rows.Count > 0)
                    {
                        //Copy the ORDER_GROUP_BOOKING_DTL values to another Dataset
                        oDtOrderGroupBooking = new DataTable();
                        oDtOrderGroupBooking = oDsOrderGroupBookingDetails.Tables[0].Copy();
                        oDtOrderGroupBooking.TableName = "ORDER_GROUP_BOOKING_DTL";
                        oDsRoleActualDurationDetails.Tables.Add(oDtOrderGroupBooking);
                    }
                }

                // Success is returned whether or not detail rows were found.
                eRC = CEnumerator.ReturnCode.Success;
                return eRC;
            }
            catch (Exception ex)
            {
                oMessageParms = new List<string>();
                oMessageParms.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DAL, 1,
                    oMessageParms, subId: 1));
            }
            finally
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oCDiagnostics = null;
                oMessageParms = null;
                oParameters = null;
                oDBManager = null;
            }
            return eRC;
        }

        #endregion

        /// <summary>
        /// Checks a timesheet booking-code request by passing INPUT_MAIN and the three change
        /// tables to ValidateInputDataTable. It returns Success only when all four checks pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataValidateManageTimeSheetBookingCode(DataSet oDsInput)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRC = CEnumerator.ReturnCode.TechnicalFailure;
            string sTables = string.Empty;
            string sPKeys = string.Empty;
            string sFKeys = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oMessageParms = null;
            bool bInputMain_Validated = false;
            bool bAddBookingCode_Validated = false;
            bool bUpdateBookingCode_Validated = false;
            bool bRemoveBookingCode_Validated = false;
            try
            {
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);
                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    // Fewer than four tables fails immediately with a Utilities message, before
                    // any table-level check runs.
                    if (oDsInput.Tables.Count < 4)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utilities, 36, subId: 1));
                        return eRC;
                    }
                    CTools moWrenchTools = new CTools(ref moBaton);

                    // INPUT_MAIN always receives the same non-empty key lists. The change tables
                    // below keep their sPKeys and blank sFKeys when the table is absent or has no
                    // rows.
                    sTables = "INPUT_MAIN";
                    sPKeys = "PROCESS_ID,ORDER_ID";
                    sFKeys = "PROCESS_ID,ORDER_ID";
                    bInputMain_Validated = moWrenchTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic,
                        ref oMessages, ref oDsInput, sTables, sPKeys, sFKeys);

                    sTables = "ADD_BOOKING_CODE";
                    sPKeys = "PROCESS_ID,BOOKING_CODE,BOOKING_CODE_DESC,STATUS";
                    // For ADD_BOOKING_CODE, sFKeys lists the same four columns as sPKeys whenever
                    // the table has rows.
                    if (oDsInput.Tables.Contains("ADD_BOOKING_CODE") && oDsInput.Tables["ADD_BOOKING_CODE"].Rows.Count > 0)
                    {
                        sFKeys = "PROCESS_ID,BOOKING_CODE,BOOKING_CODE_DESC,STATUS";
                    }
                    else
                    {
                        sFKeys = string.Empty;
                    }
                    // All four checks run one after another without stopping early, so messages
                    // from every failing table are gathered into oMessages in one pass.
                    bAddBookingCode_Validated = moWrenchTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic,
                       ref oMessages, ref oDsInput, sTables, sPKeys, sFKeys);

                    sTables = "REMOVE_BOOKING_CODE";
                    sPKeys = "PROCESS_ID,BOOKING_CODE_ID";
                    if (oDsInput.Tables.Contains("REMOVE_BOOKING_CODE") && oDsInput.Tables["REMOVE_BOOKING_CODE"].Rows.Count > 0)
                    {
                        sFKeys = "PROCESS_ID,BOOKING_CODE_ID";
                    }
                    else
                    {
                        sFKeys = string.Empty;
                    }
                    bRemoveBookingCode_Validated = moWrenchTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic,
                      ref oMessages, ref oDsInput, sTables, sPKeys, sFKeys);

                    sTables = "UPDATE_BOOKING_CODE";
                    sPKeys = "PROCESS_ID,BOOKING_CODE_ID,BOOKING_CODE,BOOKING_CODE_DESC,STATUS";
                    if (oDsInput.Tables.Contains("UPDATE_BOOKING_CODE") && oDsInput.Tables["UPDATE_BOOKING_CODE"].Rows.Count > 0)
                    {
                        // For UPDATE_BOOKING_CODE, sFKeys is narrower than sPKeys and names only
                        // PROCESS_ID and BOOKING_CODE_ID.
                        sFKeys = "PROCESS_ID,BOOKING_CODE_ID";
                    }
                    else
                    {
                        sFKeys = string.Empty;
                    }
                    bUpdateBookingCode_Validated = moWrenchTools.ValidateInputDataTable(CEnumerator.Modules.BizLogic,
                     ref oMessages, ref oDsInput, sTables, sPKeys, sFKeys);

                    // A single false result leaves eRC at TechnicalFailure, and the gathered
                    // messages explain which check failed.
                    if (bInputMain_Validated && bAddBookingCode_Validated
                        && bRemoveBookingCode_Validated && bUpdateBookingCode_Validated)
                    {
                        eRC = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, subId: 1));
                }
                return eRC;
            }
            catch (Exception ex)
            {
                oMessageParms = new List<string>();
                oMessageParms.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1,
                    oMessageParms, subId: 1));
            }
            finally
            {
                // Moving the gathered messages to moBaton in finally means they are kept on every
                // exit, including after an exception.
                if (oMessages != null && oMessages.Count > 0)
                {
                    this.moBaton.Messages.AddRange(oMessages);
                }
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oCDiagnostics = null;
                oMessages = null;
                oMessageParms = null;

            }
            return eRC;
        }
    }
}
