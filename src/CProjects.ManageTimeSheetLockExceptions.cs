using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Wrench_Radar;
namespace PelvaNix
{
    public partial class CProjects
    {
        #region  Manage TimeSheet Lock Exceptions
        /// <summary>
        /// Returns Success only when validation passes and either the batch of statements succeeds
        /// or there was nothing to run; every other path returns Exception. INPUT_MAIN and all
        /// three change tables must be present, as reading Rows on a missing table throws and ends
        /// in the catch below.
        /// </summary>
        public CEnumerator.ReturnCode ManageTimeSheetLockExceptions(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            // Stays Exception until the final step, which is why the early returns can hand it
            // back unchanged.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Exception;
            List<string> asParamValues = null;
            int liExceptionID = 0;
            int liIsActive = 0;
            int liOrderId = 0;
            List<string> asSQLsCollection = null;
            List<string> asParamList = null;
            string lsSQL = string.Empty;
            string lsUpdateValues = string.Empty;
            string lsUserID = string.Empty;
            string lsExceptionID = string.Empty;
            string lsIsActive = string.Empty;
            bool blnSQLLockExceptionExecuted = true;
            CTools oTools;
            DataSet oDsSQLExecute = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                #region Check Input Data And Data Prerequisites


                // Only the first table's row count is checked here; an empty DataSet or an empty
                // first table is reported with the BatonEmpty message.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectMessageCode.BatonEmpty, null), "", -1, -1, "");
                    return eReturnCode;
                }

                // Must run before any statement is built, because the validator can fill missing
                // DATE_FROM or DATE_TO cells of UPDATE rows that the update section below reads.
                if (ValidateManageTimeSheetLockExceptions(oDsInput) == CEnumerator.ReturnCode.Exception)
                {
                    return eReturnCode;
                }

                #endregion

                // Every statement is appended to this one list in order (removals, additions,
                // updates), and nothing reaches the database until the single ExecuteSQL call
                // further down.
                asSQLsCollection = new List<string>();
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
               
                #region Process Timelog Lock Exception requests

                #region Remove Timelog Lock Exceptions if any

                if (oDsInput.Tables["REMOVE_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count > 0)
                {
                    // Getting unique list of exception ids
                    string[] ids = oDsInput.Tables["REMOVE_TIMELOG_LOCK_EXCEPTIONS"].AsEnumerable().Select(row => row.Field<int?>("EXCEPTION_ID").ToString()).Distinct().ToArray();
                    ids = ids.Where((removeValue) => removeValue != null).ToArray();
                    string removeExceptionIDs = string.Join(",", ids);
                    // One DeleteTimelogLockExceptionsByExceptionId statement per REMOVE row, so a
                    // repeated id gives a repeated statement; REMOVE rows get no checks in the
                    // validator.
                    for (int index = 0; index < oDsInput.Tables["REMOVE_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count; index++)
                    {
                        asParamValues = new List<string>();
                        // A DBNull EXCEPTION_ID turns into an empty string parameter here.
                        asParamValues.Add(oDsInput.Tables["REMOVE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["EXCEPTION_ID"].ToString());
                        asSQLsCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Projects, (int)CEnumerator.Project.SQLs.DeleteTimelogLockExceptionsByExceptionId, asParamValues));
                    }

                }

                #endregion
                #region Add Timelog Lock Exceptions if any

                if (oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count > 0)
                {
                    for (int index = 0; index < oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count; index++)
                    {
                        // Each added row takes a fresh EXCEPTION_ID from GetNextId; the ADD table
                        // supplies no id of its own.
                        liExceptionID = GetNextId(CEnumerator.Project.Identifiers.EXCEPTION_ID);
                        // A new parameter set per row keeps the previous row's parameters out of
                        // this statement.
                        oDsSQLExecute = new DataSet();
                        CSQLManager.MakeParm(ref oDsSQLExecute, "EXCEPTION_ID", CEnumerator.DBManager.DataTypes.Integer, liExceptionID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsSQLExecute, "USER_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["USER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // ORDER_ID is taken from the first INPUT_MAIN row for every added
                        // exception, not from the ADD row.
                        CSQLManager.MakeParm(ref oDsSQLExecute, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsSQLExecute, "DATE_FROM", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_FROM"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsSQLExecute, "DATE_TO", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_TO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsSQLExecute, "VALIDITY_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["VALIDITY_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // The acting user is both creator and last editor, and the two timestamps
                        // come from separate server-time GetDate calls.
                        CSQLManager.MakeParm(ref oDsSQLExecute, "CREATED_BY", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsSQLExecute, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Server, false, CEnumerator.Utilities.CustomDateFormat.None), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsSQLExecute, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDsSQLExecute, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Server, false, CEnumerator.Utilities.CustomDateFormat.None), CEnumerator.DBManager.DBOperators.Equals);
                        // New exceptions start Active whatever the input says.
                        CSQLManager.MakeParm(ref oDsSQLExecute, "STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Project.TimelogLockExceptionsStatus.Active).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // The statement is built from the table name and the collected parameter
                        // set.
                        asSQLsCollection.Add(CSQLManager.GetSQL("ORDER_TIMELOG_LOCK_EXCEPTIONS", oDsSQLExecute));
                    }
                }

                #endregion
                #region Update Timelog Lock Exceptions if any

                if (oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count > 0)
                {
                    for (int index = 0; index < oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count; index++)
                    {
                        // A non-numeric EXCEPTION_ID leaves liExceptionID at 0, since TryParse
                        // writes 0 on failure, so that statement then targets id 0.
                        int.TryParse(oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["EXCEPTION_ID"].ToString(), out liExceptionID);
                        oDsSQLExecute = new DataSet();
                        // Only cells that hold a value go into the SET list; a DBNull date leaves
                        // the stored column unchanged, though the validator may already have
                        // copied the stored value in.
                        if (oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_FROM"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsSQLExecute, "DATE_FROM", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_FROM"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_TO"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsSQLExecute, "DATE_TO", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_TO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["VALIDITY_DATE"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsSQLExecute, "VALIDITY_DATE", CEnumerator.DBManager.DataTypes.Date, oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["VALIDITY_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        // STATUS is written for every row: IS_ACTIVE 0 or non-numeric (TryParse
                        // yields 0) gives InActive, any other number gives Active, and a null
                        // IS_ACTIVE also gives Active. For example "1" gives Active and "abc"
                        // gives InActive.
                        if (oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["IS_ACTIVE"] != DBNull.Value)
                        {
                            int.TryParse(oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["IS_ACTIVE"].ToString(), out liIsActive);
                            if (liIsActive == 0)
                            {
                                CSQLManager.MakeParm(ref oDsSQLExecute, "STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Project.TimelogLockExceptionsStatus.InActive).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oDsSQLExecute, "STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Project.TimelogLockExceptionsStatus.Active).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            }
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDsSQLExecute, "STATUS", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Project.TimelogLockExceptionsStatus.Active).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        }
                        // GetSetStatement renders the collected parameters into a SET clause using
                        // the client time zone; that clause and the exception id are the two
                        // parameters of UpdateTimelogLockExceptionsDetails.
                        lsUpdateValues = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsSQLExecute);
                        asParamValues = new List<string>();
                        asParamValues.Add(lsUpdateValues);
                        asParamValues.Add(liExceptionID.ToString());
                        asSQLsCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Projects, (int)CEnumerator.Project.SQLs.UpdateTimelogLockExceptionsDetails, asParamValues));
                    }

                }

                #endregion
                #region Execute The Timelog Lock Exception Queries

                // When all three change tables are empty, no call is made and the flag stays true,
                // so the method still reports Success.
                if (asSQLsCollection.Count > 0)
                {

                    // Any result other than Success from the batch turns the whole call into an
                    // Exception return.
                    if (oDBManager.ExecuteSQL(asSQLsCollection) != CEnumerator.ReturnCode.Success)
                    {
                        blnSQLLockExceptionExecuted = false;
                    }
                }

                #endregion
                #endregion
                if (blnSQLLockExceptionExecuted)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                // The exception text becomes the parameter of the ExceptionOccuredDuringValidation
                // message, and eReturnCode is still Exception here.
                asParamValues = new List<string>();
                asParamValues.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectMessageCode.ExceptionOccuredDuringValidation, asParamValues), "", -1, -1, "");
            }
            finally
            {
                // The finally block also runs on the early returns above, so every entry diagnosis
                // gets a matching exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
             
                oDsSQLExecute = null;
                oDiagnostics = null;
                oDBManager = null;
                asParamValues = null;
                asSQLsCollection = null;
                oTools = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Returns Success only when every check passes. Missing input, a failed data check or an
        /// unknown order return at once; the later checks keep running after a failure so that
        /// several kinds of error can be reported together. The method also changes oDsInput,
        /// filling missing UPDATE dates and possibly adding a PROCESS_DETAILS table.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageTimeSheetLockExceptions(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Exception;
            DataTable oProcessDetailsTable = null;
            DataSet oDsTimelogLockExceptions = null;
            List<string> asParamValues = null;
            string lsWrenchCode = string.Empty;
            string lsErrorLevel = string.Empty;
            string lsRecordID = string.Empty;
            string lsRecordDesc = string.Empty;
            string lsMessage = string.Empty;
            // TryParse below overwrites this start value, with 0 when ORDER_ID is not a number.
            int liOrderId = -2;
            List<string> asSQLsCollection = null;
            List<string> asParamList = null;
            string lsSQL = string.Empty;
            DataSet oDsOutputSchema = null;
            DataSet oDsLockSequenceData = null;
            bool isValidationSuccessfull = true;
            CDBManager oDBManager;
            DateTime ldLockExceptionFromDate;
            DateTime ldLockExceptionToDate;
            DateTime ldLockExceptionValidityDate;
            DateTime ldCurrentDateTime;
            bool isDatesValidationError = false;
            bool isRemovedExceptionStatusValidationError = false;
            bool isValidityDateValidationError = false;

            int liExceptionID = 0;
            int liStatus = 0;
            #region Declare String Variable
            string lsExceptionId = string.Empty;
            string lsUpdateExceptionIds = string.Empty;
            DataRow[] oDrLockedExceptions = null;
            #endregion
            
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                #region Check Input Data And Data Prerequisites

                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectMessageCode.BatonEmpty, null), "", -1, -1, "");
                    return eReturnCode;
                }

                // This is a separate data check that runs ahead of the business rules below; it
                // answers Failed or Passed (CProjects.ManageRuleAccess), and Failed stops validation straight away.
                if (ValidateDataManageTimeSheetLockExceptions(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }

                #endregion

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out liOrderId);

                oProcessDetailsTable = new DataTable();
                oTools = new CTools(ref moBaton);
                // Any rows this table gets are copied into oDsInput near the end of the method.
                oProcessDetailsTable = oTools.CreateTableProcessDetails();

                DataSet oDsChanges = new DataSet();
                oDBManager = new CDBManager(ref moBaton);
                asSQLsCollection = new List<string>();
                oDsTimelogLockExceptions = new DataSet();
                
                #region Check order Already Exists or Not

                asParamValues = new List<string>();
                asParamValues.Add(liOrderId.ToString());
                // Only whether a row comes back matters; the query is cut down to three fields,
                // and no row gives OrderNotExist and an immediate return.
                lsSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Projects, (int)CEnumerator.Project.SQLs.GetOrderDetails, asParamValues), "ORDER_NO,START_DATE,END_DATE");
                asSQLsCollection.Add(lsSQL);
                oDsTimelogLockExceptions = oDBManager.GetData(asSQLsCollection);

                if (oDsTimelogLockExceptions == null || oDsTimelogLockExceptions.Tables.Count == 0 || oDsTimelogLockExceptions.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectMessageCode.OrderNotExist, null, (int)CEnumerator.MessageType.Error), "", -1, -1, "");
                    return eReturnCode;
                }
                // Today's server date is the lower bound for validity dates; if it cannot be
                // parsed it becomes DateTime.MinValue and no validity date can fail.
                DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.Server, false, CEnumerator.Utilities.CustomDateFormat.None), out ldCurrentDateTime);
                #endregion


                if (oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count > 0)
                {
                    asSQLsCollection = new List<string>();
                    // Each USER_ID is wrapped in the marker strings and joined with commas into
                    // one list parameter for GetUserIdsFromList; a DBNull USER_ID makes Field<int>
                    // throw, which ends in the catch.
                    string[] userIds = oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<int>("USER_ID").ToString() + "*_NCS_SINGLE_QUOTES_*").ToArray();
                    string lsSubUserIds = string.Join(",", userIds);
                    asParamValues = new List<string>();
                    asParamValues.Add(lsSubUserIds);
                    asSQLsCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Users, (int)CEnumerator.Users.SQLs.GetUserIdsFromList, asParamValues));

                    DataSet oDsUser = new DataSet();
                    oDsUser = oDBManager.GetData(asSQLsCollection);

                    // The count comparison also runs when the query returns no row, so a list in
                    // which no user matches is reported too. The stored users are compared with the
                    // distinct ids, as a user may have several lock exceptions: ids 5,5 against one
                    // stored user gives 1 == 1.
                    if (oDsUser != null && oDsUser.Tables.Count > 0 && oDsUser.Tables[0].Rows.Count != userIds.Distinct().Count())
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Activity, (int)CEnumerator.Activity.ActivityValidationCodes.UserNotValid, null, (int)CEnumerator.MessageType.Error), "", -1, -1, "");
                        isValidationSuccessfull = false;

                    }
                    // Unparsable dates become DateTime.MinValue: a bad DATE_FROM can never be
                    // later than DATE_TO, while a bad VALIDITY_DATE always falls before today.
                    for (int index = 0; index < oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count; index++)
                    {
                        DateTime.TryParse(oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_FROM"].ToString(), out ldLockExceptionFromDate);
                        DateTime.TryParse(oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_TO"].ToString(), out ldLockExceptionToDate);
                        DateTime.TryParse(oDsInput.Tables["ADD_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["VALIDITY_DATE"].ToString(), out ldLockExceptionValidityDate);

                        // Comparing .Date ignores the time of day: from day 10 at 18:00 to day 10
                        // at 08:00 passes. The flag limits this section to one message, while
                        // isValidationSuccessfull still records the failure.
                        if (ldLockExceptionToDate.Date < ldLockExceptionFromDate.Date && !isDatesValidationError)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectMessageCode.ToDateLessThanFromDate, null, (int)CEnumerator.MessageType.Error), "", -1, -1, "");
                            isValidationSuccessfull = false;
                            isDatesValidationError = true;
                        }
                        if (ldLockExceptionValidityDate.Date < ldCurrentDateTime.Date && !isValidityDateValidationError)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectMessageCode.ValidityDateCannotBelessThanCurrentDate, null, (int)CEnumerator.MessageType.Error), "", -1, -1, "");
                            isValidationSuccessfull = false;
                            isValidityDateValidationError = true;
                        }

                    }
                }

                // The message flags are reset so the UPDATE section can report the same kinds of
                // error again.
                isValidityDateValidationError = false;
                isDatesValidationError = false;
                if (oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count > 0)
                {
                    asSQLsCollection = new List<string>();
                    // The list is built the same way as the user list; a DBNull EXCEPTION_ID makes
                    // Field<int> throw.
                    string[] exceptionIds = oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].AsEnumerable().Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<int>("EXCEPTION_ID").ToString() + "*_NCS_SINGLE_QUOTES_*").ToArray();
                    lsUpdateExceptionIds = string.Join(",", exceptionIds);
                    asParamValues = new List<string>();
                    asParamValues.Add(lsUpdateExceptionIds);
                    asSQLsCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.Projects, (int)CEnumerator.Project.SQLs.CheckTimelogLockExceptionStatusByExceptionId, asParamValues));
                    oDsLockSequenceData = new DataSet();
                    // The stored rows for all UPDATE ids are fetched in one query and then looked
                    // up per row with DataTable.Select.
                    oDsLockSequenceData = oDBManager.GetData(asSQLsCollection);

                    for (int index = 0; index < oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count; index++)
                    {
                        int.TryParse(oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["EXCEPTION_ID"].ToString(), out liExceptionID);
                        oDrLockedExceptions = oDsLockSequenceData.Tables[0].Select("EXCEPTION_ID=" + liExceptionID);
                        // An id with no stored row passes this check without a message; only a
                        // stored STATUS other than Active gives CantUpdateDeletedException, and
                        // only once.
                        if (oDrLockedExceptions != null && oDrLockedExceptions.Length > 0)
                        {
                            int.TryParse(oDrLockedExceptions[0]["STATUS"].ToString(), out liStatus);
                            if (liStatus != (int)CEnumerator.Project.TimelogLockExceptionsStatus.Active && !isRemovedExceptionStatusValidationError)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectMessageCode.CantUpdateDeletedException, null, (int)CEnumerator.MessageType.Error), "", -1, -1, "");
                                isValidationSuccessfull = false;
                                isRemovedExceptionStatusValidationError = true;
                            }

                        }
                        // After a date error has been reported in this section, later rows skip
                        // both the date fill-in and the range check.
                        if (!isDatesValidationError)
                        {
                            if (oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_FROM"] != DBNull.Value || oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_TO"] != DBNull.Value)
                            {
                                // When exactly one end is given, the other is copied from the
                                // stored record into the input row, where it stays for the update
                                // statement. Example: DATE_FROM day 5 and a null DATE_TO, with a
                                // stored DATE_TO of day 1, become day 5 to day 1 and fail the
                                // check below.
                                if (oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_FROM"] == DBNull.Value || oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_TO"] == DBNull.Value)
                                {
                                    if (oDsLockSequenceData != null && oDsLockSequenceData.Tables.Count > 0 && oDsLockSequenceData.Tables[0].Rows.Count > 0)
                                    {
                                        oDrLockedExceptions = oDsLockSequenceData.Tables[0].Select("EXCEPTION_ID=" + liExceptionID);
                                        if (oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_FROM"] == DBNull.Value)
                                        {
                                            oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_FROM"] = oDrLockedExceptions[0]["DATE_FROM"];
                                        }
                                        if (oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_TO"] == DBNull.Value)
                                        {
                                            oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_TO"] = oDrLockedExceptions[0]["DATE_TO"];
                                        }
                                    }
                                }
                                // Both ends now come from the input row, partly filled or fully
                                // given, and are compared by day.
                                DateTime.TryParse(oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_FROM"].ToString(), out ldLockExceptionFromDate);
                                DateTime.TryParse(oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["DATE_TO"].ToString(), out ldLockExceptionToDate);
                                if (ldLockExceptionToDate.Date < ldLockExceptionFromDate.Date && !isDatesValidationError)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectMessageCode.ToDateLessThanFromDate, null, (int)CEnumerator.MessageType.Error), "", -1, -1, "");
                                    isValidationSuccessfull = false;
                                    isDatesValidationError = true;
                                }
                            }

                        }

                        // A null VALIDITY_DATE keeps the stored value and is not checked against
                        // today.
                        if (oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["VALIDITY_DATE"] != DBNull.Value)
                        {
                            DateTime.TryParse(oDsInput.Tables["UPDATE_TIMELOG_LOCK_EXCEPTIONS"].Rows[index]["VALIDITY_DATE"].ToString(), out ldLockExceptionValidityDate);
                            if (ldLockExceptionValidityDate.Date < ldCurrentDateTime.Date && !isValidityDateValidationError)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectMessageCode.ValidityDateCannotBelessThanCurrentDate, null, (int)CEnumerator.MessageType.Error), "", -1, -1, "");
                                isValidationSuccessfull = false;
                                isValidityDateValidationError = true;
                            }
                        }

                    }

                }
                int liRemoveCount = oDsInput.Tables["REMOVE_TIMELOG_LOCK_EXCEPTIONS"].Rows.Count;

                #region Process TimeLog Lock Execption Messages
                // Any process detail rows are exposed on oDsInput as PROCESS_DETAILS, merged into
                // a table of that name if the input already has one, otherwise added as a new
                // table.
                if (oProcessDetailsTable != null && oProcessDetailsTable.Rows.Count > 0)
                {
                    oProcessDetailsTable.TableName = "PROCESS_DETAILS";
                    if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(oProcessDetailsTable);
                    }
                    else
                    {
                        oDsInput.Tables.Add(oProcessDetailsTable);
                    }
                }
                #endregion
                // Reached only when no check set the failure flag and nothing threw.
                if (isValidationSuccessfull)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception oException)
            {
                // Exceptions, including those from Field<int> on null ids, are reported with their
                // text, and the method returns Exception.
                asParamValues = new List<string>();
                asParamValues.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, (int)CEnumerator.ProjectMessageCode.ExceptionOccuredDuringValidation, asParamValues), "", -1, -1, "");
            }
            finally
            {
                // Runs on every return path, so the exit diagnosis always pairs with the entry
                // one.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                asParamValues = null;
                asSQLsCollection = null;
                oDsTimelogLockExceptions = null;
                oTools = null;
                oProcessDetailsTable = null;
                oDsLockSequenceData = null;
                
            }
            return eReturnCode;
        }
        #endregion
    }
}
