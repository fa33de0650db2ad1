/*
 * Reads origin master data for callers and maintains the sub-origin links of one origin.
 * GetOriginList and GetOriginDetails read options from the request's property list and check the
 * caller's rights per origin type. They then build named SQL statements from numbered templates
 * through CSQLManager and run them in one GetData call, whose result sets carry the dictionary key
 * names. ManageSubOrigin first runs ValidateManageSubOrigin and only then builds add and delete
 * statements for the sub-entries. Every method passes the shared moBaton by ref to its helpers,
 * brackets its work with diagnostics Start and Finish calls, and turns caught exceptions into
 * messages on moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
namespace PelvaNix
{
    /// <summary>
    /// Provides methods to manage Origins...
    /// </summary>
    public partial class CMaster
    {
        /// <summary>
        /// Method used to get origin list...
        /// </summary>
        /// <param name="oDataRequest">DataRequest object containing filter criteria. </param>
        /// <returns>DataResponse object containing  recordset of Origin list and Origin type list</returns>
        public Wrench_DataContract.Utilities.DataResponse GetOriginList(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            // Define variable declaration(s)...
            Wrench_Utilities.CDiagnostics oDiagnostics = null;
            Wrench_Utilities.CDBManager oDBManager = null;
            CSecurity oSecurity = null;
            CUtility oUtility = new CUtility(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            List<string> parameterList = null;
            Dictionary<string, string> sqlsToProcess = null;
            string sWhereCondition = string.Empty;
            string lsSqlFormat = null;
            // -1 means no ORIGIN_TYPE was sent. While it stays below 0, the type check fails when
            // ORIGIN_PROPERTIES is 1, and the ORIGIN clause is left out of the condition.
            int iOriginType = -1;
            // Defaults to 1, which picks the full list query and makes ORIGIN_TYPE and a rights
            // check mandatory. 2 trims the same query to a fixed column set, and 7 picks a
            // different query.
            int originProperties = 1;
            // Only the value 1 turns on the per-user restriction of origins and the extra
            // OriginTypeList result set. -1 or any other value leaves both off.
            int iOriginWiseFilterRequired = -1;
            try
            {
                // Start diagnostics...
                oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Initialize variable(s)...
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    // Properties are scanned in order, so a repeated name takes its last value.
                    // ORIGIN_TYPE is converted even when its text is empty, while the other two
                    // are only read when their text is non-empty, so an empty value keeps their
                    // default.
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        string sFieldName = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY);

                        if (sFieldName == "ORIGIN_TYPE")
                        {
                            iOriginType = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        if (sFieldName == "ORIGIN_PROPERTIES" && Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                        {
                            originProperties = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                        if (sFieldName == "ORGIN_WISE_FILTER_REQUIRED" && Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                        {
                            iOriginWiseFilterRequired = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                }

                // Only the full list (value 1) demands a type and checks the caller's rights.
                // Values 2 and 7 go straight to building the condition.
                if (originProperties == 1)
                {
                    if (iOriginType < 0)
                    {
                        // A missing or negative type posts message 2 as a failure and returns the
                        // empty response. The finally block still finishes diagnostics, but
                        // ProcessStatus is not set to Return on this path.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Masters_Origin, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Clear, null, CEnumerator.ReturnCode.Failure, null);
                        return oDataResponse;
                    }
                    else
                    {
                        // Each type 0 to 3 maps to its own security entry (OriginEntry,
                        // FacilityEntry, DoctorEntry, MasterData) under OriginDetails. When
                        // CheckSecurity returns anything but Allowed, the empty response is
                        // returned at once and no query runs.
                        if (iOriginType == 0)
                        {
                            oSecurity = new CSecurity(ref moBaton);
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.Masters, (int)CEnumerator.Masters.Security.OriginEntry, CEnumerator.Masters.Security.OriginDetails, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                                return oDataResponse;
                        }
                        else if (iOriginType == 1)
                        {
                            oSecurity = new CSecurity(ref moBaton);
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.Masters, (int)CEnumerator.Masters.Security.FacilityEntry, CEnumerator.Masters.Security.OriginDetails, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                                return oDataResponse;
                        }
                        else if (iOriginType == 2)
                        {
                            oSecurity = new CSecurity(ref moBaton);
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.Masters, (int)CEnumerator.Masters.Security.DoctorEntry, CEnumerator.Masters.Security.OriginDetails, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                                return oDataResponse;
                        }
                        else if (iOriginType == 3)
                        {
                            oSecurity = new CSecurity(ref moBaton);
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.Masters, (int)CEnumerator.Masters.Security.MasterData, CEnumerator.Masters.Security.OriginDetails, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                                return oDataResponse;
                        }
                    }
                }

                // Set filter condition(s)...
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    (from x in oDataRequest.filterCriteria
                     where x.PROPERTY == "ORIGIN_ID"
                     select x).Select(u => { u.PROPERTY = "O.ORIGIN_ID"; return u; }).ToList();

                    // The query just above renames every ORIGIN_ID criterion to O.ORIGIN_ID in
                    // place, on the request's own objects. Its ToList call is what forces the
                    // deferred Select to run, so without it no criterion would be renamed. The O
                    // alias matches the one used in the IN clause below.
                    sWhereCondition = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                    if (sWhereCondition.Length > 0)
                    {
                        // Each piece of the condition starts with AND so the whole string can be
                        // appended after the template's own text. For example, a returned text of
                        // "X = 1" becomes " AND X = 1".
                        sWhereCondition = " AND " + sWhereCondition.Trim();
                    }
                }

                // For ORIGIN_TYPE 2 and no criteria, the condition becomes " AND ORIGIN = 2". With
                // criteria already present, the type clause is appended after them.
                if (iOriginType.ToString().Length > 0 && iOriginType > -1)
                {
                    if (sWhereCondition.Length > 0)
                    {
                        sWhereCondition += " AND ORIGIN = " + iOriginType;
                    }
                    else
                    {
                        sWhereCondition = " AND ORIGIN = " + iOriginType;
                    }
                }

                // The login name is compared through ToUpper, so admin or Admin also counts as
                // ADMIN and is not restricted.
                if (iOriginWiseFilterRequired == 1 && !moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                {
                    string lsSql = null;
                    parameterList = new List<string>();
                    parameterList.Add(((int)CEnumerator.Masters.Security.OriginDetails).ToString());
                    parameterList.Add((moBaton.iUserId).ToString());

                    // Query 295 gets the OriginDetails security value and the user id, is narrowed
                    // to its ORIGIN_ID column by FilterFields, and is embedded as a subquery. For
                    // example, the condition then reads " AND ORIGIN = 2 AND O.ORIGIN_ID
                    // IN(<subquery>)".
                    lsSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 295, parameterList), "ORIGIN_ID");
                    sWhereCondition = sWhereCondition + " AND O.ORIGIN_ID IN(" + lsSql + ")";
                }

                sqlsToProcess = new Dictionary<string, string>();
                parameterList = new List<string>();

                // Parameter order matters: position 0 is the language-specific DESCR field name
                // and position 1 is the assembled condition. The same list is passed to whichever
                // template is chosen below.
                parameterList.Add(oTools.GetLanguageSpecificField("DESCR"));
                parameterList.Add(sWhereCondition);

                // For 2, the full query 257 is cut down by FilterFields to the nine listed
                // columns. For 7, query 324 is used with the same two parameters.
                if (originProperties == 1)
                    lsSqlFormat = CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 257, parameterList);
                else if (originProperties == 2)
                    lsSqlFormat = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 257, parameterList), "ORIGIN_ID,ORIGIN,ORIGIN_STR,ORIGIN_TYPE,ORIGIN_CODE,ORIGIN_NAME,CITY,PHONE,SYSTEM_ID");
                else if (originProperties == 7)
                    lsSqlFormat = CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 324, parameterList);

                // The dictionary key becomes the name of the result set in the response, so
                // callers look for OriginList.
                sqlsToProcess.Add("OriginList", lsSqlFormat);

                // A second result set, OriginTypeList, is added only when the per-user filter flag
                // is 1. Its query depends on whether the login is ADMIN.
                if (iOriginWiseFilterRequired == 1)
                {
                    if (moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                    {
                        // The list still holds the DESCR field and the condition, so query 244
                        // receives three parameters in this order: DESCR field, condition, DESCR
                        // field again.
                        parameterList.Add(oTools.GetLanguageSpecificField("DESCR"));

                        lsSqlFormat = CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 244, parameterList);
                        sqlsToProcess.Add("OriginTypeList", lsSqlFormat);
                    }
                    else
                    {
                        string lsSql = null;
                        // A fresh list is built because query 297 expects the security value, the
                        // user id and the DESCR field in that order, not the list-query
                        // parameters.
                        parameterList = new List<string>();

                        parameterList.Add(((int)CEnumerator.Masters.Security.OriginDetails).ToString());
                        parameterList.Add((moBaton.iUserId).ToString());
                        parameterList.Add(oTools.GetLanguageSpecificField("DESCR"));

                        lsSql = CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 297, parameterList);
                        sqlsToProcess.Add("OriginTypeList", lsSql);
                    }
                }

                // All collected queries run in one GetData call, and its response replaces the
                // empty one created at the start.
                oDataResponse = oDBManager.GetData(sqlsToProcess, false, null);

                // ProcessStatus is set to Return only on this path; the early returns and the
                // catch block leave it unchanged.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.MessageOperation.Return;
            }
            catch (Exception oException)
            {
                List<string> lsArguments = new List<string>();
                lsArguments.Add(oException.Message);
                // Any exception, such as a failed conversion of a property value, becomes message
                // 1 carrying the exception text. The method still returns a response, so callers
                // must check moBaton.Messages.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Masters_Origin, 1, lsArguments, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Clear, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Finilize Diagnostics...
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                oDiagnostics = null;
                oDBManager = null;
                oSecurity = null;
                oUtility = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Method used to get Origin details...
        /// </summary>
        /// <param name="oDataRequest">DataRequest object containing filter criteria. </param>
        /// <returns>DataResponse object containing  recordset of Origin details</returns>
        public Wrench_DataContract.Utilities.DataResponse GetOriginDetails(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            // Define variable declaration(s)...
            Wrench_Utilities.CDiagnostics oDiagnostics = null;
            Wrench_Utilities.CDBManager oDBManager = null;
            CSecurity oSecurity = null;
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            List<string> parameterList = null;
            DataSet oDataset = null;
            Dictionary<string, string> sqlsToProcess = null;
            // Stays -1 when no ORIGIN_ID property is sent, and the check below treats that as
            // missing.
            int iOriginId = -1;
            int iOriginType = -1;

            try
            {
                // Start diagnostics...
                oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Initialize variable(s)...
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        string sFieldName = Convert.ToString(oDataRequest.objectProperties[i].PROPERTY);
                        // Only ORIGIN_ID is read and other properties are ignored. A repeated
                        // ORIGIN_ID takes its last value.
                        if (sFieldName == "ORIGIN_ID")
                        {
                            iOriginId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                }

                if (iOriginId < 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Masters_Origin, 2, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Clear, null, CEnumerator.ReturnCode.Failure, null);
                    return oDataResponse;
                }
                else
                {
                    oDataset = new DataSet();
                    // The request carries no type here, so the origin's stored ORIGIN value is
                    // fetched using an ORIGIN_ID = id condition built by MakeParm. The rights
                    // check below then uses the record's own type.
                    CSQLManager.MakeParm(ref oDataset, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Integer, iOriginId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                    // If that lookup does not return Success, message 215 is posted and the empty
                    // response is returned before any rights check.
                    if (oDBManager.GetFieldValue("ORIGIN", "ORIGIN", ref iOriginType, oDataset) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Masters_Origin, 215, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Clear, null, CEnumerator.ReturnCode.Failure, null);
                        return oDataResponse;
                    }

                    // Uses the same type-to-security mapping as GetOriginList. A denied check
                    // returns the empty response with no data fetched.
                    if (iOriginType == 0) // Origin...
                    {
                        oSecurity = new CSecurity(ref moBaton);
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.Masters, (int)CEnumerator.Masters.Security.OriginEntry, CEnumerator.Masters.Security.OriginDetails, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                            return oDataResponse;
                    }
                    else if (iOriginType == 1) // Facility...
                    {
                        oSecurity = new CSecurity(ref moBaton);
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.Masters, (int)CEnumerator.Masters.Security.FacilityEntry, CEnumerator.Masters.Security.OriginDetails, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                            return oDataResponse;
                    }
                    else if (iOriginType == 2) // Doctor...
                    {
                        oSecurity = new CSecurity(ref moBaton);
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.Masters, (int)CEnumerator.Masters.Security.DoctorEntry, CEnumerator.Masters.Security.OriginDetails, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                            return oDataResponse;
                    }
                    else if (iOriginType == 3) // Master...
                    {
                        oSecurity = new CSecurity(ref moBaton);
                        if (oSecurity.CheckSecurity(CEnumerator.Objects.Masters, (int)CEnumerator.Masters.Security.MasterData, CEnumerator.Masters.Security.OriginDetails, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                            return oDataResponse;
                    }

                    sqlsToProcess = new Dictionary<string, string>();
                    parameterList = new List<string>();

                    // The single id parameter is shared by all three templates. The three keys
                    // name the result sets the caller reads from the response.
                    parameterList.Add(iOriginId.ToString());
                    sqlsToProcess.Add("ORIGIN", CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 258, parameterList));
                    sqlsToProcess.Add("ORIGIN_SPECIALISATION_LINK", CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 259, parameterList));
                    sqlsToProcess.Add("ORIGIN_LOCATION_LINK", CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 260, parameterList));

                    oDataResponse = oDBManager.GetData(sqlsToProcess, false, null);
                }
                // Set only after the data fetch; every early return above leaves ProcessStatus as
                // it was.
                moBaton.Messages.ProcessStatus = (int)CEnumerator.MessageOperation.Return;
            }
            catch (Exception oException)
            {
                List<string> lsArguments = new List<string>();
                lsArguments.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Masters_Origin, 1, lsArguments, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Clear, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Finilize Diagnostics...
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);

                oDiagnostics = null;
                oDBManager = null;
                oSecurity = null;
            }
            return oDataResponse;
        }

        /// <summary>
        /// Method used to Manage subOrigin(s)...
        /// </summary>
        /// <param name="oOrigin">Data contract object containing record set of Origin & subOrigin(s).</param>
        /// <returns>ReturnCode.Success if success; otherwise ReturnCode.Failure.</returns>
        public CEnumerator.ReturnCode ManageSubOrigin(Wrench_DataContract.Master.Origin oOrigin)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            Wrench_Utilities.CDiagnostics oDiagnostics = null;
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            List<string> lsArguments = null;
            List<string> lsSQLs = new List<string>();
            List<string> parameterList = null;

            try
            {
                oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Validation runs first and posts its own messages. If it returns Failure, this
                // method returns Failure with no statement built or run.
                if (ValidateManageSubOrigin(oOrigin) == CEnumerator.ReturnCode.Failure)
                    return eReturnCode;

                if (oOrigin.subOrigin != null && oOrigin.subOrigin.Count > 0)
                {
                    // For a Facility origin, both statement kinds get -1 in place of the origin
                    // id; any other type uses its own ORIGIN_ID. For example, a non-Facility
                    // origin 40 with sub-entry 12 passes "40" and "12".
                    int iOriginId = (oOrigin.ORIGIN_TYPE == (int)CEnumerator.Document.OriginType.Facility ? -1 : (int)oOrigin.ORIGIN_ID);
                    lsSQLs = new List<string>();

                    for (int i = 0; i < oOrigin.subOrigin.Count; i++)
                    {
                        // Delete entries use query 2143 and Add entries use query 3014, both with
                        // the origin id first and the sub-entry id second. Entries with any other
                        // OPERATION_ID are skipped without a message.
                        if (oOrigin.subOrigin[i].OPERATION_ID == (int)CEnumerator.Operation.Delete)
                        {
                            parameterList = new List<string>();
                            parameterList.Add(iOriginId.ToString());
                            parameterList.Add(oOrigin.subOrigin[i].SUB_ORIGIN_ID.ToString());
                            lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 2143, parameterList));
                        }
                        else if (oOrigin.subOrigin[i].OPERATION_ID == (int)CEnumerator.Operation.Add)
                        {
                            parameterList = new List<string>();
                            parameterList.Add(iOriginId.ToString());
                            parameterList.Add(oOrigin.subOrigin[i].SUB_ORIGIN_ID.ToString());
                            lsSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 3014, parameterList));
                        }
                    }
                }

                // All statements go to ExecuteSQL in one call, in list order. When the list is
                // empty, for instance because every entry had another operation, the method
                // returns Failure without touching the database.
                if (lsSQLs.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(lsSQLs) == CEnumerator.ReturnCode.Success)
                        eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                lsArguments = new List<string>();
                lsArguments.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Masters_Origin, 1, lsArguments, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Clear, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                lsArguments = null;
                lsSQLs = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Method used to validate the parameters on Manage subOrigin ...
        /// </summary>
        /// <param name="oOrigin">Data contract object containing record set of Origin & subOrigins.</param>
        /// <returns>ReturnCode.Success if success; Otherwise ReturnCode.Failure.</returns>
        private CEnumerator.ReturnCode ValidateManageSubOrigin(Wrench_DataContract.Master.Origin oOrigin)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            Wrench_Utilities.CDiagnostics oDiagnostics = null;
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet ldsData = new DataSet();
            List<string> lsArguments = null;
            List<string> parameterList = null;
            string lsOrigins = string.Empty;
            // Each check below clears this flag and adds its message instead of returning, so one
            // call reports every failed rule. Only a ValidateInputData failure returns at once.
            bool valid = true;

            try
            {
                oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oUtility.ValidateInputData(oOrigin) != CEnumerator.ReturnCode.Success)
                {
                    return eReturnCode;
                }
                // ORIGIN_TYPE must match a defined OriginType value, otherwise message 195 is
                // posted.
                if (!Enum.IsDefined(typeof(CEnumerator.Document.OriginType), oOrigin.ORIGIN_TYPE))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Masters_Origin, 195, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Clear, null, CEnumerator.ReturnCode.Failure, null);
                    valid = false;
                }
                // A sub-entry may not point at the origin itself. The comparison is on nullable
                // ints, so a null ORIGIN_ID also matches a sub-entry whose id is null.
                if (oOrigin.subOrigin != null && oOrigin.subOrigin.Where(x => x.SUB_ORIGIN_ID == oOrigin.ORIGIN_ID).Count() > 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Masters_Origin, 452, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Clear, null, CEnumerator.ReturnCode.Failure, null);
                    valid = false;
                }

                //Validate if subOrigin is selected from Facilities or Facilities Group
                //Doctors or Doctor Group only can be added as subOrigin
                lsOrigins = oOrigin.subOrigin == null ? string.Empty : string.Join(",", oOrigin.subOrigin.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.Add && x.SUB_ORIGIN_ID > 0).Select(x => x.SUB_ORIGIN_ID.ToString()).Distinct().ToList());
                // Only Add entries with a positive id are checked against the database. Their ids
                // are de-duplicated and joined, so adds of 12, 7 and 12 give "12,7". Null ids fail
                // the > 0 test and are left out.
                if (lsOrigins.Length > 0)
                {
                    parameterList = new List<string>();
                    parameterList.Add(lsOrigins);
                    ldsData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Masters_Origin, 296, parameterList), false);
                    // Any row returned by query 296 for those ids marks the set invalid with
                    // message 451. A null or empty result passes.
                    if (ldsData != null && ldsData.Tables.Count > 0 && ldsData.Tables[0].Rows.Count > 0)
                    {
                        valid = false;
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Masters_Origin, 451, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Clear, null, CEnumerator.ReturnCode.Failure, null);
                    }
                }

                //Check if subOrigins are added to origin
                if (oOrigin.subOrigin != null && (oOrigin.subOrigin.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.Add && x.SUB_ORIGIN_ID < 0).Count() > 1 || oOrigin.subOrigin.Where(x => x.OPERATION_ID == (int)CEnumerator.Operation.Add && x.SUB_ORIGIN_ID < 0 && x.SUB_ORIGIN_TYPE != (int)CEnumerator.Document.OriginType.Facility).Count() > 0))
                {
                    // Add entries with a negative id are checked here: more than one of them, or
                    // any one whose SUB_ORIGIN_TYPE is not Facility, fails with message 451. For
                    // example, one Add with id -1 and type Facility passes, while two Adds with
                    // ids -1 and -2 fail.
                    valid = false;
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Masters_Origin, 451, null, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Clear, null, CEnumerator.ReturnCode.Failure, null);
                }
                // Success is returned only when no check cleared the flag. An exception leaves the
                // result at Failure after posting message 1.
                if (valid)
                    eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                lsArguments = new List<string>();
                lsArguments.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Masters_Origin, 1, lsArguments, 1), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Clear, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiagnostics = null;
                oDBManager = null;
                lsArguments = null;
                oUtility = null;
            }
            return eReturnCode;

        }
    }
}
