/*
 * Package identifiers, sub-identifiers, operation-log rows, workspace lists and package detail
 * sets are built here from SQL bank queries run through CDBManager, with every method sharing
 * moBaton for messages and tracing entry and exit with CDiagnostics. GetNextId turns a counter
 * read from the database into a number prefixed with the native server id, and LogOperation calls
 * it to key each log row it writes. GetNextId, GetNextPackageSubId and GetPackageWorkspace have no
 * catch block, so their NucleusException and other errors reach the caller. LogOperation and
 * GetPackageDetails catch exceptions instead, add a message to moBaton.Messages and return
 * Failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Web.Services; 

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_Radar;



namespace PelvaNix
{
    #region Class CPackage
    public partial class CPackage
    {
        #region Methods
        #region Public
        #region Messages
        /// <summary>
        /// Returns a new identifier of the requested kind, formed from the server id, a zero digit
        /// and a counter value. Any error, including a failed query or a bad server id, is thrown
        /// as NucleusException rather than returned, so callers must catch it.
        /// </summary>
        public int GetNextId(CEnumerator.Package.Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> oSqlParams = null;
            string sSQL = String.Empty;
            string sNextID = String.Empty;
            string sIdentifierName = String.Empty;
            string sConfigField = String.Empty;
            DataTable oDtIdentifier = null;
            int iCurrentID = -1;
            int iServerId = -1;
            int iNewId = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // The configuration field name and the counter name below are the first two
                // parameters of the GetNextId query, followed by the count.
                sConfigField = "CONFIG_PACKAGE";
                // A count of zero or less is raised to 1, so at least one value is always
                // requested.
                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }

                // Only PACKAGE_ID and OPERATION_LOG_ID set a counter name; any other value leaves
                // sIdentifierName empty and it is passed to the query as it is.
                switch (eIdentifiers)
                {
                    case CEnumerator.Package.Identifiers.PACKAGE_ID:
                        sIdentifierName = "NEXT_PACKAGE_ID";
                        break;

                    case CEnumerator.Package.Identifiers.OPERATION_LOG_ID:
                        sIdentifierName = "NEXT_OPERATION_LOG_ID";
                        break;
                }

                oSqlParams = new List<string>();
                oSqlParams.Add(sConfigField);
                oSqlParams.Add(sIdentifierName);
                oSqlParams.Add(iIdentifierCount.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetNextId, oSqlParams);

                oDtIdentifier = new DataTable();
                // A non-Success result from the query throws GetNextIdSQL, and a null or empty
                // result table throws InvalidIdentifier, so the first cell read below always
                // exists.
                if (oDBManager.SQLOutOfTrans(sSQL, ref oDtIdentifier) != CEnumerator.ReturnCode.Success)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.GetNextIdSQL, null, 1));
                }
                else if (oDtIdentifier == null || oDtIdentifier.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.InvalidIdentifier, null, 1));
                }

                // If the first cell does not parse as an integer, iCurrentID becomes 0 before the
                // count is subtracted.
                int.TryParse(oDtIdentifier.Rows[0][0].ToString(), out iCurrentID);
                // The count is taken off the value read back, so a result of 105 with a count of 5
                // leaves 100.
                iCurrentID -= iIdentifierCount;

                // NATIVE_SERVER_ID is read from SYS_CONFIG with no filter, and a failed read or a
                // value of zero or less throws InvalidServerId.
                if (oDBManager.GetFieldValue<int>(CEnumerator.Tables.SYS_CONFIG.ToString(), CEnumerator.Fields.NATIVE_SERVER_ID.ToString(), ref iServerId, null) == CEnumerator.ReturnCode.Failure || iServerId <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.InvalidServerId, null, 1));
                }

                // The id is built as text, server id then the digit 0 then the counter, so server
                // 7 and counter 100 give "70100" and 70100. A negative counter such as -3 gives
                // "70-3", and text too long for an int also fails to parse; both leave iNewId at
                // 0, which the check below rejects.
                int.TryParse(iServerId.ToString() + 0 + iCurrentID, out iNewId);
                if (iNewId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.InvalidPackageId, null, 1));
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oSqlParams = null;
                oDiagnostics = null;
                oDBManager = null;
                oDtIdentifier = null;
            }

            return iNewId;
        }

        /// <summary>
        /// Reserves iCount consecutive sub-ids on a package and returns the first one, reading the
        /// stored next value and then advancing it by iCount.
        /// </summary>
        public int GetNextPackageSubId(int iPackageId, int iCount = 1)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = new CDBManager(ref moBaton);
            List<string> oSqlParams = null;
            string sSQL = String.Empty;
            DataSet oDsFilters = null;
            int iPackageSubId = -1;
            int iNewPackageSubId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A package id or count of zero or less throws InvalidInfoFromUser before any
                // database work.
                if (iPackageId <= 0 || iCount <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.InvalidInfoFromUser, null, 1));
                }

                oDsFilters = null;
                oDsFilters = new DataSet();
                // The filter set holds one PACKAGE_ID equality condition, so the read below
                // targets only this package's header row.
                CSQLManager.MakeParm(ref oDsFilters, CEnumerator.Fields.PACKAGE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, iPackageId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                // ISNULL makes an unset column read as 1. A failed read only adds
                // FetchingPackageSubId to the messages; the method goes on with iPackageSubId
                // still -1, runs the update and returns -1 if that succeeds.
                if (oDbManager.GetFieldValue<int>(CEnumerator.Tables.PACKAGE_HDR.ToString(), "ISNULL(" + CEnumerator.Fields.NEXT_PACKAGE_SUB_ID.ToString() + ", 1)", ref iPackageSubId, oDsFilters) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.FetchingPackageSubId, null, 1));
                }
                // The value returned is the one read before the update, so a stored 4 with a count
                // of 3 returns 4 and leaves 7 in the column, reserving 4, 5 and 6.
                iNewPackageSubId = iPackageSubId;

                oSqlParams = new List<string>();
                // The first query parameter is a whole SET clause that adds iCount to the column,
                // again treating null as 1, and the second is the package id.
                oSqlParams.Add(CEnumerator.Fields.NEXT_PACKAGE_SUB_ID + " = ISNULL(" + CEnumerator.Fields.NEXT_PACKAGE_SUB_ID + ", 1) + " + iCount.ToString());
                oSqlParams.Add(iPackageId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.UpdatePackageSubId, oSqlParams);

                // A failed update throws SqlError, so the caller gets no sub-id when the counter
                // could not be advanced.
                if (oDbManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.Success)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.SqlError, null, 1));
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oSqlParams = null;
                oDiagnostics = null;
                oDbManager = null;
                oDsFilters = null;
            }

            return iNewPackageSubId;
        }

        /// <summary>
        /// Writes one row to PACKAGE_OPERATION_LOG for an operation on a package version and
        /// returns Success only when that statement runs.
        /// </summary>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.Package.Operations eOperation, int iPackageId, int iVersionNo, string sDescription)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            CTools oTools = null;
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            DataSet oDsLogg = null;
            List<string> oTags = null;
            string sSql = String.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Only negative package ids are rejected here, so a package id of 0 is still
                // logged.
                if (iPackageId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.InvalidInfoFromUser, null, 1));
                    return eReturn;
                }

                oDbManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                oDsLogg = new DataSet();
                // GetNextId is called inside this try block, so its NucleusException is caught
                // below and reported as an Exception message with Failure returned, and nothing is
                // written.
                CSQLManager.MakeParm(ref oDsLogg, CEnumerator.Fields.OPERATION_LOG_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, GetNextId(CEnumerator.Package.Identifiers.OPERATION_LOG_ID, 1).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsLogg, CEnumerator.Fields.OPERATION_TYPE.ToString(), CEnumerator.DBManager.DataTypes.INT, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsLogg, CEnumerator.Fields.PACKAGE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, iPackageId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsLogg, CEnumerator.Fields.VERSION_NO.ToString(), CEnumerator.DBManager.DataTypes.INT, iVersionNo.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                // Login name and workstation id come from moBaton, so the row records the current
                // session's user and station rather than values passed in.
                CSQLManager.MakeParm(ref oDsLogg, CEnumerator.Fields.LOGIN_NAME.ToString(), CEnumerator.DBManager.DataTypes.STRING, this.moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUALTO);
                // LOG_TIME is taken from CTools.GetDate at second accuracy, formatted with the
                // dMMMyyyy custom format.
                CSQLManager.MakeParm(ref oDsLogg, CEnumerator.Fields.LOG_TIME.ToString(), CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.dMMMyyyy), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsLogg, CEnumerator.Fields.DESCRIPTION.ToString(), CEnumerator.DBManager.DataTypes.STRING, sDescription, CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref oDsLogg, CEnumerator.Fields.IP_ADDRESS.ToString(), CEnumerator.DBManager.DataTypes.STRING, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.EQUALTO);

                // The statement is generated from the table name and the parameter set built
                // above, one entry per column.
                sSql = CSQLManager.GetSQL(CEnumerator.Tables.PACKAGE_OPERATION_LOG.ToString(), oDsLogg);

                // An empty statement skips execution and returns Failure without adding a message.
                if (sSql.Length > 0)
                {
                    if (oDbManager.ExecuteSQL(sSql) == CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.SqlError, null, 1));
                        return eReturn;
                    }
                    eReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                List<string> sMessageTags = new List<string>();
                sMessageTags.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.Exception, sMessageTags, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDbManager = null;
                oTools = null;
                oDsLogg = null;
                oTags = null;
            }

            return eReturn;
        }

        #endregion
        #region Package
        /// <summary>
        /// Returns a DataSet of packages for one user's workspace view, optionally paged, with a
        /// row count table appended when iCountRequired is 1.
        /// </summary>
        public DataSet GetPackageWorkspace(string sLoginName, CEnumerator.Package.WorkStatus eWorkStatus, string sFieldList, int iPageNumber, int iRowCount, int iCountRequired = 0)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsWorkSpaceDetails = new DataSet();
            List<string> sParams = null;
            string sWorkspaceSql = string.Empty;
            string sCountSql = string.Empty;
            List<string> oSqlStrList = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // An empty login name throws InvalidInfoFromUser; a null one throws from Length,
                // and neither is caught in this method.
                if (sLoginName.Length <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.InvalidInfoFromUser, null, 1));
                }

                if (eWorkStatus == CEnumerator.Package.WorkStatus.UnassignedWork)
                {
                    sParams = new List<string>();
                    // Single quotes in the login name are doubled before it is placed into the
                    // query text.
                    sParams.Add(sLoginName.Replace("'", "''"));
                    sWorkspaceSql = CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetUnassignedPackages, sParams);

                    if ( iCountRequired == 1 )
                    {
                        sCountSql = CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetUnassignedPackagesCount, sParams);
                    }
                }

                else if (eWorkStatus == CEnumerator.Package.WorkStatus.UnapprovedPackages)
                {
                    sParams = new List<string>();
                    sParams.Add(sLoginName.Replace("'", "''"));
                    sParams.Add(((int)CEnumerator.Package.ApprovalResult.Pending).ToString());
                    // The status parameter is one comma-joined string holding both the Submitted
                    // and WIP values.
                    sParams.Add(((int)CEnumerator.Package.PackageSystemStatus.Submitted).ToString() + "," + ((int)CEnumerator.Package.PackageSystemStatus.WIP).ToString());
                    sWorkspaceSql = CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetUnapprovedPackages, sParams);

                    if (iCountRequired == 1)
                    {
                        sCountSql = CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetUnapprovedPackagesCount, sParams);
                    }
                }

                else if (eWorkStatus == CEnumerator.Package.WorkStatus.FailedWork)
                {
                    sParams = new List<string>();
                    sParams.Add(sLoginName.Replace("'", "''"));
                    sParams.Add(((int)CEnumerator.Package.ApprovalResult.Rejected).ToString());
                    sWorkspaceSql = CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetFailedPackages, sParams);

                    if (iCountRequired == 1)
                    {
                        sCountSql = CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetFailedPackagesCount, sParams);
                    }
                }

                // A work status other than the three handled above leaves sWorkspaceSql empty, and
                // the method then returns an empty DataSet without querying.
                if (sWorkspaceSql.Length > 0)
                {
                    // An empty field list becomes "*", and FilterFields narrows the workspace
                    // query to the listed columns.
                    if (sFieldList.Length <= 0)
                    {
                        sFieldList = "*";
                    }

                    sWorkspaceSql = CSQLManager.FilterFields(sWorkspaceSql, sFieldList);

                    // A page number of zero or less returns all rows; otherwise the query is
                    // wrapped to number rows by CREATED_BY and MakePageWise keeps iRowCount rows
                    // of that page.
                    if (iPageNumber > 0)
                    {
                        sWorkspaceSql = CSQLManager.MakePageWise("SELECT ROW_NUMBER() OVER (ORDER BY CREATED_BY) AS ROWNUM,* FROM (" + sWorkspaceSql + ") ROW_NUM", iRowCount, iPageNumber);
                    }

                    CDBManager oDbManager = new CDBManager(ref moBaton);
                    oSqlStrList = new List<string>();
                    oSqlStrList.Add(sWorkspaceSql);
                    // The workspace statement always runs first and the count statement second, so
                    // the workspace rows are in the first table and the count, when asked for, in
                    // the second.
                    if (sCountSql.Length > 0)
                    {
                        oSqlStrList.Add(sCountSql);
                    }
                    dsWorkSpaceDetails = oDbManager.GetData(oSqlStrList, false);
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                sParams = null;
                oSqlStrList = null;
            }

            return dsWorkSpaceDetails;
        }

        /// <summary>
        /// Fills oDsPackageDetails with the requested parts of one package, each as a named table,
        /// and returns Success or Failure with a message in moBaton.
        /// </summary>
        public CEnumerator.ReturnCode GetPackageDetails(int iPackageId, ref DataSet oDsPackageDetails, List<CEnumerator.Package.Properties> ePackageProperties = null)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.Failure;
            CDBManager oDbManager = null;
            CTools oTools = null;
            List<string> oSqlParams = null;
            List<string> oSqls = null;
            List<string> oTags = null;
            bool bGetAll = false;
            DataSet oDsFilters = null;
            int iVersionNo = -1;
            DataTable oDtPackageDetails = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A package id of zero or less adds InvalidInfoFromUser and returns Failure,
                // leaving the passed DataSet as it was.
                if (iPackageId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.InvalidInfoFromUser, null, 1));
                    return eReturn;
                }

                // A null or empty property list selects every part of the package.
                if (ePackageProperties == null || ePackageProperties.Count <= 0)
                {
                    bGetAll = true;
                }

                oDbManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oDtPackageDetails = new DataTable();
                oDtPackageDetails = oTools.CreateTableProcessDetails();

                oDsFilters = null;
                oDsFilters = new DataSet();
                CSQLManager.MakeParm(ref oDsFilters, CEnumerator.Fields.PACKAGE_ID.ToString(), CEnumerator.DBManager.DataTypes.INT, iPackageId.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                oDbManager = new CDBManager(ref moBaton);
                // The package's current VERSION_NO is read first because the approver and
                // controller queries filter on it; a failed read adds NotBeingReviewedByYou and
                // returns Failure.
                if (oDbManager.GetFieldValue<int>(CEnumerator.Tables.PACKAGE_HDR.ToString(), CEnumerator.Fields.VERSION_NO.ToString(), ref iVersionNo, oDsFilters) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.NotBeingReviewedByYou, null, 1));
                    oTools.FillProcessDetails(oDtPackageDetails, iPackageId, "Get Package Details", CEnumerator.Objects.PACKAGE, iPackageId, "", CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count-1].ToString(), -1, CEnumerator.ErrorType.Critical);
                    return eReturn;
                }

                oSqls = new List<string>();
                // sTableNoList grows in step with oSqls, holding the name for each result table in
                // the same order the queries are added, since tables are later renamed by
                // position.
                List<string> sTableNoList = new List<string>();
                if (bGetAll || ePackageProperties.Contains(CEnumerator.Package.Properties.Header))
                {
                    oSqlParams = new List<string>();
                    oSqlParams.Add(iPackageId.ToString());
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetPackageHeader, oSqlParams));
                    sTableNoList.Add(CEnumerator.Tables.PACKAGE_HEADER.ToString());
                }

                if (bGetAll || ePackageProperties.Contains(CEnumerator.Package.Properties.Documents))
                {
                    oSqlParams = new List<string>();
                    oSqlParams.Add(iPackageId.ToString());
                    oSqlParams.Add(moBaton.msLoginName.Replace("'", "''"));
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetPackageDocuments, oSqlParams));
                    sTableNoList.Add(CEnumerator.Tables.DOCUMENTS.ToString());
                }

                // Approvers and document controllers both use GetPackageReviewers and differ only
                // in the approval type passed with the version number.
                if (bGetAll || ePackageProperties.Contains(CEnumerator.Package.Properties.Approvers))
                {
                    oSqlParams = new List<string>();
                    oSqlParams.Add(iPackageId.ToString());
                    oSqlParams.Add(((int)CEnumerator.Package.ApprovalType.Reviewer).ToString());
                    oSqlParams.Add(iVersionNo.ToString());
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetPackageReviewers, oSqlParams));
                    sTableNoList.Add(CEnumerator.Tables.APPROVERS.ToString());
                }

                if (bGetAll || ePackageProperties.Contains(CEnumerator.Package.Properties.DocumentControllers))
                {
                    oSqlParams = new List<string>();
                    oSqlParams.Add(iPackageId.ToString());
                    oSqlParams.Add(((int)CEnumerator.Package.ApprovalType.DocumentController).ToString());
                    oSqlParams.Add(iVersionNo.ToString());
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetPackageReviewers, oSqlParams));
                    sTableNoList.Add(CEnumerator.Tables.DOCUMENT_CONTROLLERS.ToString());
                }

                // Transmittal letter data adds two queries and two names: the header query
                // narrowed to the transmittal columns, then the transmittal users.
                if (bGetAll || ePackageProperties.Contains(CEnumerator.Package.Properties.TransmittalLetter))
                {
                    oSqlParams = new List<string>();
                    oSqlParams.Add(iPackageId.ToString());
                    oSqls.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetPackageHeader, oSqlParams)
                                                                               , CEnumerator.Fields.PACKAGE_ID.ToString() + ", "
                                                                               + CEnumerator.Fields.TRANS_CATEGORY.ToString() + ", "
                                                                               + CEnumerator.Fields.TRANS_TYPE.ToString() + ", "
                                                                               + CEnumerator.Fields.LCS_CODE.ToString() + ", "
                                                                               + CEnumerator.Fields.TRANS_CATEGORY_DESC.ToString() + ", "
                                                                               + CEnumerator.Fields.TRANS_DESCRIPTION.ToString() + ", "
                                                                               + CEnumerator.Fields.TRANS_REAMARKS.ToString() + ", "
                                                                               + CEnumerator.Fields.TRANS_ID.ToString()));   
                    sTableNoList.Add(CEnumerator.Tables.TRANSMITTAL_HEADER.ToString());

                    oSqlParams = new List<string>();
                    oSqlParams.Add(iPackageId.ToString());
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetPackageTransUsers, oSqlParams));
                    sTableNoList.Add(CEnumerator.Tables.TRANSMITTAL_USERS.ToString());
                }

                if (bGetAll || ePackageProperties.Contains(CEnumerator.Package.Properties.ReviewHistory))
                {
                    oSqlParams = new List<string>();
                    oSqlParams.Add(iPackageId.ToString());
                    // Review history is fetched for both approval types at once, passed as one
                    // comma-joined string.
                    oSqlParams.Add(((int)CEnumerator.Package.ApprovalType.DocumentController).ToString() + "," + ((int)CEnumerator.Package.ApprovalType.Reviewer).ToString());
                    oSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PACKAGE, (int)CEnumerator.Queries.PACKAGE.GetPackageReviewHistory, oSqlParams));
                    sTableNoList.Add(CEnumerator.Tables.APPROVAL_HISTORY.ToString());
                }

                // All selected queries run in one GetData call, which returns one table per query
                // in the order they were added.
                oDsPackageDetails = oDbManager.GetData(oSqls, false);

                // Fewer tables than queries is treated as an SQL error; otherwise table i is
                // renamed to sTableNoList[i], so with Header and Documents selected the first two
                // tables become PACKAGE_HEADER and DOCUMENTS.
                if (oDsPackageDetails == null || oDsPackageDetails.Tables.Count < sTableNoList.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.SqlError, null, 1));
                    oTools.FillProcessDetails(oDtPackageDetails, iPackageId, "Get Package Details", CEnumerator.Objects.PACKAGE, iPackageId, "", CEnumerator.ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Critical);
                    return eReturn;
                }
                else
                {
                    for (int iTableCount = 0; iTableCount < sTableNoList.Count; iTableCount++)
                    {
                        oDsPackageDetails.Tables[iTableCount].TableName = sTableNoList[iTableCount];
                    }
                }

                eReturn = CEnumerator.ReturnCode.Success;

                // Any process detail rows are attached under PROCESS_DETAILS, merged into an
                // existing table of that name or added as a new one.
                if (oDtPackageDetails != null && oDtPackageDetails.Rows.Count > 0)
                {
                    oDtPackageDetails.TableName = CEnumerator.Tabulars.PROCESS_DETAILS.ToString();

                    if (oDsPackageDetails.Tables.Contains(CEnumerator.Tabulars.PROCESS_DETAILS.ToString()))
                    {
                        oDsPackageDetails.Tables[CEnumerator.Tabulars.PROCESS_DETAILS.ToString()].Merge(oDtPackageDetails);
                    }
                    else
                    {
                        oDsPackageDetails.Tables.Add(oDtPackageDetails);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception sets Failure and adds its message to moBaton, whatever was already
                // placed in oDsPackageDetails.
                eReturn = CEnumerator.ReturnCode.Failure;
                List<string> sMessageTags = new List<string>();
                sMessageTags.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, (long)CEnumerator.MessageBank.Exception, sMessageTags, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oDbManager = null;
                oTags = null;
                oSqls = null;
                oTools = null;
                oDtPackageDetails = null;
                oDsFilters = null;
            }

            return eReturn;
        }
        #endregion
        #endregion
        #endregion
    }
    #endregion
}
