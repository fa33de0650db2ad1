/*
 * Provides part of CUtility: calendar-aware day arithmetic, e-mail address lookup, storage and
 * loading of custom message sets, and creation of property groups. The two GetCalendarDetails
 * overloads are inverses. One counts the days between two dates and the other moves a date forward
 * or back by a number of days. Both query the database when the calendar has detail rows and fall
 * back to plain date arithmetic when it has none. Every method shares the moBaton object: errors
 * and validation results are added to moBaton.Messages, and a ReturnCode is returned.
 * Property-group creation runs in a fixed order. GetSchemaCreatePropertyGroup gives the expected
 * input shape, CreatePropertyGroup calls ValidateCreatePropertyGroup, which calls
 * ValidateDataCreatePropertyGroup, and only then is the insert built and executed.
 */
using Wrench_DataContract;
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_SQLBank;
using System.IO;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.ApplicationProperty;
using static Wrench_Utilities.CDBManager;
using static Wrench_Shared.CEnumerator.Modules;
using static Wrench_Shared.CEnumerator.ObjectProperty;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.EMailService;
using Newtonsoft.Json;
using System.Web.UI.WebControls;
using System.Net.NetworkInformation;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region GetCalendarDetails
        /// <summary>
        /// Writes the signed day distance from dtStartDate to dtEndDate into iDuration, but only
        /// for DurationType.Days; other duration types return Successfull with iDuration untouched.
        /// When the calendar has detail rows, the count comes from the GetDurationDayCount query.
        /// Otherwise it is the plain difference between the two DateTime values, including time of
        /// day. A start date later than the end date gives a negative result.
        /// </summary>
        public CEnumerator.ReturnCode GetCalendarDetails(int iCalendarId, DateTime dtStartDate, DateTime dtEndDate, Wrench_Shared.CEnumerator.Utilities.DurationType eDurationType, ref int iDuration)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> sMessageArgList = null;
            List<string> rsArgList = null;
            string lsSQL = string.Empty;
            string lsParm = string.Empty;
            List<string> rsCriteria = null;
            DataSet oDsInput = null;
            DataSet oDsChecker = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDsChecker = new DataSet();
                // Builds an equality parameter on CALENDAR_ID so that GetRowCount can tell whether
                // this calendar has any rows in the calendar details table.
                CSQLManager.MakeParm(ref oDsChecker, Calendar_Details_Master.CALENDAR_ID.ToString(), CEnumerator.DBManager.DataTypes.Int_Type, iCalendarId.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                // A calendar with detail rows is counted in the database; a calendar with none
                // falls through to TimeSpan arithmetic in the else branch.
                if (oDBManager.GetRowCount(CTables.CALENDARDETAILS, CFields.CALENDARID, oDsChecker) > 0)
                {
                    // Duration as "DAY"
                    if (eDurationType == CEnumerator.Utilities.DurationType.Days)
                    {
                        rsCriteria = new List<string>();
                        rsArgList = new List<string>();
                        // The query is always given the earlier date first. The reversed case
                        // below swaps the two date arguments and negates the result, so one query
                        // serves both directions.
                        if (dtEndDate >= dtStartDate)
                        {
                            rsArgList.Add(iCalendarId.ToString());
                            rsArgList.Add("1");
                            // Dates are formatted as yyyy/MM/dd with the invariant culture, so the
                            // SQL text does not depend on the server's culture, and the time of
                            // day is dropped on this path.
                            rsArgList.Add(dtStartDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            rsArgList.Add(dtEndDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            rsCriteria.Add(CSQLManager.GetSQL(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Query.GetDurationDayCount, rsArgList));

                            oDsInput = new DataSet();
                            oDsInput = oDBManager.GetData(rsCriteria, false);
                            if (oDsInput != null)
                            {
                                if (oDsInput.Tables.Count > 0)
                                {
                                    if (oDsInput.Tables[0].Rows.Count > 0)
                                    {
                                        // If the query returns no rows, iDuration keeps the value
                                        // the caller passed in. If DAY_COUNT does not parse,
                                        // TryParse sets iDuration to 0, and the next line then
                                        // makes it -1.
                                        int.TryParse(oDsInput.Tables[0].Rows[0]["DAY_COUNT"].ToString(), out iDuration);
                                        // The returned count is reduced by one. For example, a
                                        // DAY_COUNT of 5 yields an iDuration of 4.
                                        iDuration = iDuration - 1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            rsArgList.Add(iCalendarId.ToString());
                            rsArgList.Add("1");
                            rsArgList.Add(dtEndDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            rsArgList.Add(dtStartDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            rsCriteria.Add(CSQLManager.GetSQL(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Query.GetDurationDayCount, rsArgList));

                            oDsInput = new DataSet();
                            oDsInput = oDBManager.GetData(rsCriteria, false);
                            if (oDsInput != null)
                            {
                                if (oDsInput.Tables.Count > 0)
                                {
                                    if (oDsInput.Tables[0].Rows.Count > 0)
                                    {
                                        int.TryParse(oDsInput.Tables[0].Rows[0]["DAY_COUNT"].ToString(), out iDuration);
                                        iDuration = iDuration - 1;
                                    }
                                }
                            }
                            // Negation restores the direction after the swapped query. For
                            // example, a DAY_COUNT of 5 becomes 4 and then -4 when dtStartDate is
                            // after dtEndDate.
                            iDuration = -(iDuration);
                        }
                    }

                }
                else
                {
                    // Duration as "DAY"
                    if (eDurationType == CEnumerator.Utilities.DurationType.Days)
                    {
                        TimeSpan oTimespan = new TimeSpan();
                        oTimespan = dtEndDate - dtStartDate;
                        // The cast truncates toward zero, so the time of day matters here. For
                        // example, 2 days 18 hours gives 2, and the same span backwards gives -2.
                        iDuration = (int)oTimespan.TotalDays;
                    }
                }

                // Success is reported even when eDurationType is not Days and nothing was
                // computed.
                eReturnCode = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown. The message text is wrapped as a Utilities
                // exception message in moBaton.Messages and the caller only sees Failure.
                eReturnCode = CEnumerator.ReturnCode.Failure;
                sMessageArgList = new List<string>();
                sMessageArgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.MessageType.Exception, sMessageArgList, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // Runs on every exit from the try block, including exceptions, so entry and exit
                // diagnostics always pair up.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                sMessageArgList = null;
                rsArgList = null;
                rsCriteria = null;
                oDsInput = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Moves dtStartDate by iDuration days and writes the result into dtEndDate; only
        /// DurationType.Days is handled. When the calendar has detail rows, the date comes from the
        /// GetDurationNextDate or GetDurationPreviousDate query. Otherwise AddDays is used. A zero
        /// duration returns at once with dtEndDate unchanged.
        /// </summary>
        public CEnumerator.ReturnCode GetCalendarDetails(int iCalendarId, DateTime dtStartDate, int iDuration, Wrench_Shared.CEnumerator.Utilities.DurationType eDurationType, ref DateTime dtEndDate)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> sMessageArgList = null;
            List<string> rsArgList = null;
            string lsSQL = string.Empty;
            string lsParm = string.Empty;
            List<string> rsCriteria = null;
            DataSet oDsInput = null;
            DataSet oDsChecker = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDsChecker = new DataSet();
                CSQLManager.MakeParm(ref oDsChecker, Calendar_Details_Master.CALENDAR_ID.ToString(), CEnumerator.DBManager.DataTypes.Int_Type, iCalendarId.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                if (oDBManager.GetRowCount(CTables.CALENDARDETAILS, CFields.CALENDARID, oDsChecker) > 0)
                {
                    // Duration as "DAY"
                    if (eDurationType == CEnumerator.Utilities.DurationType.Days)
                    {
                        rsCriteria = new List<string>();
                        rsArgList = new List<string>();
                        if (iDuration > 0)
                        {
                            rsArgList.Add(iCalendarId.ToString());
                            rsArgList.Add("1");
                            // Unlike the counting overload, the start date is passed with its time
                            // (yyyy/MM/dd HH:mm:ss, invariant culture).
                            rsArgList.Add(dtStartDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                            rsArgList.Add(iDuration.ToString());
                            rsCriteria.Add(CSQLManager.GetSQL(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Query.GetDurationNextDate, rsArgList));

                            oDsInput = new DataSet();
                            oDsInput = oDBManager.GetData(rsCriteria, false);
                        }
                        else if (iDuration < 0)
                        {
                            rsArgList.Add(iCalendarId.ToString());
                            rsArgList.Add("1");
                            rsArgList.Add(dtStartDate.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                            // Only the magnitude is passed. The direction comes from choosing
                            // GetDurationPreviousDate, so -3 is sent as "3" to the previous-date
                            // query.
                            rsArgList.Add((-(iDuration)).ToString());
                            rsCriteria.Add(CSQLManager.GetSQL(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Query.GetDurationPreviousDate, rsArgList));

                            oDsInput = new DataSet();
                            oDsInput = oDBManager.GetData(rsCriteria, false);
                        }
                        else
                            return CEnumerator.ReturnCode.Successfull;

                        if (oDsInput != null)
                        {
                            if (oDsInput.Tables.Count > 0)
                            {
                                if (oDsInput.Tables[0].Rows.Count > 0)
                                {
                                    // The last row's CALENDAR_DATE is taken, so the result depends
                                    // on the order in which the query returns its rows.
                                    // DateTime.TryParse uses the current culture, and on failure
                                    // it sets dtEndDate to DateTime.MinValue. If no rows come
                                    // back, dtEndDate keeps the caller's value.
                                    DateTime.TryParse(oDsInput.Tables[0].Rows[oDsInput.Tables[0].Rows.Count - 1]["CALENDAR_DATE"].ToString(), out dtEndDate);
                                }
                            }
                        }
                    }

                }
                else
                {
                    // Duration as "DAY"
                    if (eDurationType == CEnumerator.Utilities.DurationType.Days)
                    {
                        // No calendar rows exist, so every calendar day counts. For example, 10
                        // January with iDuration -3 gives 7 January at the same time of day.
                        dtEndDate = dtStartDate.AddDays(iDuration);
                    }
                }


                eReturnCode = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                eReturnCode = CEnumerator.ReturnCode.Failure;
                sMessageArgList = new List<string>();
                sMessageArgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.MessageType.Exception, sMessageArgList, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                sMessageArgList = null;
                rsArgList = null;
                rsCriteria = null;
                oDsInput = null;
            }
            return eReturnCode;
        }
        #endregion

        /// <summary>
        /// Fills roDsInput with e-mail addresses for sLoginName. For EMailCampaign objects, it runs
        /// a search query that is always paged by iRowCount and iPageNumber. For any other object
        /// type, it runs a view query with an optional filter and field list; that query is paged
        /// when iPageNumber is positive and made distinct otherwise. roDsInput is replaced by
        /// whatever GetData returns.
        /// </summary>
        public CEnumerator.ReturnCode GetExternalEMailIds(CEnumerator.Objects eObjectType, string sLoginName, string sFilterCondition, int iRowCount, int iPageNumber, ref DataSet roDsInput, string sSearchWord = null, string sFieldList = null)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> sMessageArgList = null;
            List<string> rsArgList = null;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            int liLoginId = -1;
            DataSet oDsInternal = new DataSet();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CSQLManager.MakeParm(ref oDsInternal, User_Master.LOGIN_NAME.ToString(), CEnumerator.DBManager.DataTypes.VarChar_Type, sLoginName, CEnumerator.DBManager.DBOperators.Equal_To);
                // Looks up the login id for the login name. liLoginId starts at -1 and is used
                // only by the non-campaign query below.
                oDBManager.GetFieldValue(CTables.USER, CFields.LOGINID, ref liLoginId, oDsInternal);

                if (eObjectType == CEnumerator.Objects.EMailCampaign)
                {
                    rsArgList = new List<string>();
                    List<string> lsSQL = new List<string>();
                    rsArgList.Add(((int)CEnumerator.Objects.EMailCampaign).ToString());
                    rsArgList.Add(((int)(CEnumerator.EntityType.EMailGroup)).ToString());
                    // A null sLoginName throws here. The catch block turns that into a Failure
                    // return and an exception message.
                    rsArgList.Add(sLoginName.ToString());
                    // A null search word is sent as an empty string, so the query always receives
                    // four arguments.
                    rsArgList.Add(sSearchWord == null ? "" : sSearchWord);
                    // MakePageWise wraps the generated query to return page iPageNumber of
                    // iRowCount rows.
                    lsSQL.Add(CSQLManager.MakePageWise(CSQLManager.GetSQL(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Query.GetEMailIdsWithSearch, rsArgList), iRowCount, iPageNumber));
                    roDsInput = oDBManager.GetData(lsSQL, false);

                    eReturnCode = CEnumerator.ReturnCode.Successfull;
                }
                else
                {
                    List<string> lsSQL = new List<string>();
                    rsArgList = new List<string>();
                    rsArgList.Add(Convert.ToString((int)eObjectType));
                    rsArgList.Add(Convert.ToString(liLoginId));
                    rsArgList.Add(sLoginName.ToString());
                    // The filter text is inserted as raw SQL after " WHERE "; a null filter
                    // produces no WHERE clause at all.
                    rsArgList.Add(sFilterCondition == null ? "" : " WHERE " + sFilterCondition);
                    // The default field list selects EMAIL_ADDRESS twice, the second time under
                    // the alias EMAILS.
                    rsArgList.Add(sFieldList == null ? "EMAIL_ADDRESS, EMAIL_ADDRESS EMAILS" : sFieldList);
                    // A page number of zero or less returns the whole result, with DISTINCT
                    // applied across all selected fields instead of paging.
                    if (iPageNumber > 0)
                    {
                        lsSQL.Add(CSQLManager.MakePageWise(CSQLManager.GetSQL(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Query.GetEMailIdsView, rsArgList), iRowCount, iPageNumber));
                    }
                    else
                    {
                        lsSQL.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Query.GetEMailIdsView, rsArgList), (int)(CEnumerator.DistinctFields.DistinctAllFields), ""));
                    }
                    roDsInput = oDBManager.GetData(lsSQL, false);

                    eReturnCode = CEnumerator.ReturnCode.Successfull;
                }
            }
            catch (Exception ex)
            {
                sMessageArgList = new List<string>();
                sMessageArgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.MessageType.Exception, sMessageArgList, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
                eReturnCode = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                sMessageArgList = null;
                oDBManager = null;
                rsArgList = null;
                oDsInternal = null;
            }
            return eReturnCode;
        }

        #region SaveCustomMessage
        /// <summary>
        /// Stores a custom message set by writing the entire DataSet as XML to
        /// CUSTOM_MSG/MODULE_&lt;id&gt;.xml under the application base directory. The id is read
        /// only from MODULE_ID in the first row of the first table. For example, a MODULE_ID of 7
        /// writes MODULE_7.xml and replaces any earlier file for that module.
        /// </summary>
        public CEnumerator.ReturnCode SaveCustomMessage(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            List<string> sMessageArgList = null;
            string sModuleName = string.Empty;
            int iModuleId = -1;
            string sPath = string.Empty;
            string lsSQL = string.Empty;
            string lsParm = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // The conditions short-circuit in order, so each later check only touches objects
                // the earlier checks proved present. An empty dataset or a non-integer MODULE_ID
                // adds Custom_Messages_Empty and returns Failure.
                if (oDsInput == null || oDsInput.Tables.Count <= 0 || oDsInput.Tables[0].Rows.Count <= 0 || (!Int32.TryParse(oDsInput.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId)))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Message.Custom_Messages_Empty, null, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
                    return eReturnCode;
                }
                sPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "CUSTOM_MSG", "MODULE_" + iModuleId + ".xml");
                // WriteXml with a path creates the file but not its folder, so the CUSTOM_MSG
                // directory is created first.
                if (!Directory.Exists(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "CUSTOM_MSG")))
                {
                    Directory.CreateDirectory(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "CUSTOM_MSG"));
                }




                // An existing file is deleted and rewritten. The new file holds only the current
                // dataset, written without its schema under WriteXml's default mode.
                if (!System.IO.File.Exists(sPath))
                {
                    oDsInput.WriteXml(sPath);
                }
                else
                {
                    System.IO.File.Delete(sPath);
                    oDsInput.WriteXml(sPath);
                }


                eReturnCode = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                sMessageArgList = new List<string>();
                sMessageArgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.MessageType.Exception, sMessageArgList, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
            }
            return eReturnCode;
        }
        #endregion

        #region GetCustomMessages
        /// <summary>
        /// Loads the message set for a module through CMsgManager.GetMessages and replaces
        /// oDsCustomMessage with it. The integer is cast straight to the Modules enum, which C#
        /// allows for any value. The switch has only a default branch, so every id takes the same
        /// path. Unlike the other methods here, no entry or exit diagnostics are written.
        /// </summary>
        public CEnumerator.ReturnCode GetCustomMessages(int iModuleId, ref DataSet oDsCustomMessage)
        {
            List<string> sMessageArgList = null;
            string rsFilePath = string.Empty;
            string lsSQL = string.Empty;
            string lsParm = string.Empty;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            try
            {
                switch (iModuleId)
                {
                    default:
                        oDsCustomMessage = CMsgManager.GetMessages((CEnumerator.Modules)iModuleId);
                        eReturnCode = CEnumerator.ReturnCode.Successfull;
                        break;
                }
            }
            catch (Exception ex)
            {
                eReturnCode = CEnumerator.ReturnCode.Failure;
                sMessageArgList = new List<string>();
                sMessageArgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.MessageType.Exception, sMessageArgList, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
            }
            return eReturnCode;
        }
        #endregion

        #region CreatePropertyGroup
        /// <summary>
        /// Builds the empty input dataset that CreatePropertyGroup expects. It has one INPUT_MAIN
        /// table with PROCESS_ID, PROPERTY_GROUP_NAME and OBJECT_TYPE columns, keyed on PROCESS_ID.
        /// There is no catch block, so exceptions reach the caller after the finally block logs the
        /// exit diagnostic.
        /// </summary>
        public DataSet GetSchemaCreatePropertyGroup()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsCreateSchema = new DataSet();
            System.Data.DataTable dtSchemaMainInput = new System.Data.DataTable();
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref this.moBaton);
                dtSchemaMainInput = new System.Data.DataTable();
                dsCreateSchema = new DataSet();
                dtSchemaMainInput.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref dtSchemaMainInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int_Type);
                oTools.AddInputDataColumn(ref dtSchemaMainInput, "PROPERTY_GROUP_NAME", CEnumerator.DBManager.DataTypes.VarChar_Type);
                oTools.AddInputDataColumn(ref dtSchemaMainInput, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int_Type);
                dsCreateSchema.Tables.Add(dtSchemaMainInput);
                // Making PROCESS_ID the primary key means a caller adding a second row with the
                // same PROCESS_ID gets a ConstraintException from the DataTable.
                dsCreateSchema.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { dsCreateSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                dtSchemaMainInput = null;
            }
            return dsCreateSchema;
        }
        /// <summary>
        /// Checks the contents of INPUT_MAIN through CTools.ValidateInputDataTable and returns
        /// Successfull only when that call returns true. A null dataset reports Empty_Dataset, and
        /// a dataset with no tables reports Property_Group_Schema_Is_Empty.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCreatePropertyGroup(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            string strSchemaName = string.Empty;
            string sNotNullExceptionList = string.Empty;
            string sPrimaryKeyExceptionList = string.Empty;
            List<CMessage> oMessages = null;
            List<string> sMessageArgList = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Message.Property_Group_Schema_Is_Empty, null, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
                        return eReturnCode;
                    }
                    CTools oTools = new CTools(ref moBaton);
                    strSchemaName = "INPUT_MAIN";
                    // The same three columns are passed as both the not-null list and the
                    // primary-key list; how each list is applied is decided inside
                    // ValidateInputDataTable.
                    sPrimaryKeyExceptionList = "PROCESS_ID,PROPERTY_GROUP_NAME,OBJECT_TYPE";
                    sNotNullExceptionList = "PROCESS_ID,PROPERTY_GROUP_NAME,OBJECT_TYPE";
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.ModuleList_Utilities, ref oMessages, ref oDsInput, strSchemaName, sNotNullExceptionList, sPrimaryKeyExceptionList, null))
                    {
                        eReturnCode = CEnumerator.ReturnCode.Successfull;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Message.Empty_Dataset, null, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
                }
            }
            catch (Exception ex)
            {
                sMessageArgList = new List<string>();
                sMessageArgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.MessageType.Exception, sMessageArgList, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // Messages gathered by ValidateInputDataTable are moved into moBaton in the
                // finally block, so they reach the caller whether validation passed, failed or
                // threw.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                sMessageArgList = null;
                oMessages = null;
                oDiagnostics = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Runs the checks for creating a property group, cheapest first. It checks that INPUT_MAIN
        /// is present and has rows, validates the data, requires the logged-in user to be an admin,
        /// and rejects an existing group that matches the requested name and object type. Each
        /// failing step returns Failure at once. Every step but data validation adds its own
        /// message; data validation adds its messages itself.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreatePropertyGroup(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oDsInternal = null;
            List<string> sMessageArgList = null;
            string sPropertyGroupName = string.Empty;
            int iObjectType = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                if (oDsInput == null
                    || oDsInput.Tables.Count < 1
                    || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Message.Empty_Dataset, null, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
                    return eReturnCode;
                }
                if (ValidateDataCreatePropertyGroup(oDsInput) != CEnumerator.ReturnCode.Successfull)
                {
                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // The admin check uses the login name held on moBaton, not anything in the input
                // dataset.
                if (!oTools.IsAdminUser(moBaton.msLoginName))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Message.Not_An_Admin, null, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);

                    return eReturnCode;
                }

                oDsInternal = new DataSet();

                // Only the first row of INPUT_MAIN is checked. A non-numeric OBJECT_TYPE makes
                // TryParse set iObjectType to 0, and 0 is used in the lookup.
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                sPropertyGroupName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_GROUP_NAME"].ToString();

                CSQLManager.MakeParm(ref oDsInternal, Property_Group_Master.PROPERTY_GROUP_NAME.ToString(), CEnumerator.DBManager.DataTypes.VarChar_Type, sPropertyGroupName, CEnumerator.DBManager.DBOperators.Equal_To);


                CSQLManager.MakeParm(ref oDsInternal, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int_Type, iObjectType.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);


                // Any row matching the name and object type parameters built above counts as a
                // duplicate and adds Already_Exists.
                if (oDBManager.GetRowCount(CTables.PROPERTYGROUPMASTER, "PROPERTY_GROUP_NAME", oDsInternal) >= 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Message.Already_Exists, null, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
                    return eReturnCode;
                }
                eReturnCode = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception ex)
            {
                sMessageArgList = new List<string>();
                sMessageArgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.MessageType.Exception, sMessageArgList, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oDsInternal = null;
                sMessageArgList = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Inserts one property group built from the first row of INPUT_MAIN once
        /// ValidateCreatePropertyGroup passes. It takes a new id from GetNextId, marks the group as
        /// PropertyGroupType.User_Group, and builds the insert from a parameter dataset. It returns
        /// Successfull only when ExecuteSQL reports success.
        /// </summary>
        public CEnumerator.ReturnCode CreatePropertyGroup(DataSet oDsInput)
        {
            List<string> sMessageArgList = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsInternal = null;
            string lsSQL = string.Empty;
            string sPropertyGroupName = string.Empty;
            int iPropertyGroupId = -1;
            int iObjectType = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // The same structural check runs again here, so a bad dataset fails before any
                // validation message or database lookup.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.Message.Empty_Dataset, null, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
                    return eReturnCode;
                }
                if (ValidateCreatePropertyGroup(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType);
                sPropertyGroupName = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROPERTY_GROUP_NAME"].ToString();
                // The new id is taken before the insert statement is built; GetNextId is called
                // with the PropertyGroup_ID identifier and 1.
                iPropertyGroupId = GetNextId(CEnumerator.Utilities.Identifiers.PropertyGroup_ID, 1);


                DataSet dsInsert = new DataSet();
                CSQLManager.MakeParm(ref dsInsert, Property_Group_Master.PROPERTY_GROUP_ID.ToString(), CEnumerator.DBManager.DataTypes.Int_Type, iPropertyGroupId.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                CSQLManager.MakeParm(ref dsInsert, Property_Group_Master.PROPERTY_GROUP_NAME.ToString(), CEnumerator.DBManager.DataTypes.VarChar_Type, sPropertyGroupName, CEnumerator.DBManager.DBOperators.Equal_To);
                CSQLManager.MakeParm(ref dsInsert, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Int_Type, iObjectType.ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                // GROUP_TYPE is always set to User_Group; no input column can change it.
                CSQLManager.MakeParm(ref dsInsert, Property_Group_Master.GROUP_TYPE.ToString(), CEnumerator.DBManager.DataTypes.Int_Type, ((int)CEnumerator.PropertyGroupType.User_Group).ToString(), CEnumerator.DBManager.DBOperators.Equal_To);
                // This GetSQL overload builds the statement from a table name and the parameter
                // dataset. An empty result skips execution and leaves the return code at Failure.
                lsSQL = CSQLManager.GetSQL("PROPERTY_GROUP_MASTER ", dsInsert);

                if (lsSQL.Length > 0)
                {
                    CDBManager oDBManager = new CDBManager(ref moBaton);
                    if (oDBManager.ExecuteSQL(lsSQL) == CEnumerator.ReturnCode.Successfull)
                    {
                        eReturnCode = CEnumerator.ReturnCode.Successfull;
                    }
                }
            }
            catch (Exception ex)
            {
                sMessageArgList = new List<string>();
                sMessageArgList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ModuleList_Utilities, (int)CEnumerator.MessageType.Exception, sMessageArgList, 1), "", (int)CEnumerator.MessageList.DefaultDestination, (int)CEnumerator.MessageList.DefaultSource, "", MessageLevel: (int)CEnumerator.MessageLevel.InformationOnly, MessageType: CEnumerator.MessageType.Exception, returnCode: CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                sMessageArgList = null;
                oDsInternal = null;
            }
            return eReturnCode;
        }
        #endregion
    }
}
