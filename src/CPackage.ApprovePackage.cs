/*
 * Runs the submit and approve steps of a package. Each step reads the package row, builds a list
 * of SQL statements, and passes them in one call to CDBManager.ExecuteSQL, then sends mail and
 * logs the operation. SubmitPackage sets the package to Submitted and updates the approver and
 * developer user rows. It also builds statements for the PACKAGE_USERS_HISTORY table for the
 * submitter and, on code-review packages, the lead reviewer. ApprovePackage finishes the current
 * user's due entry and, depending on two values read before the batch runs, may also mark the
 * package Approved and set deployer rows Due. GetSchemaApprovePackage builds the input shape that
 * ValidateDataApprovePackage checks. Both public operations report problems through
 * moBaton.Messages and return Success, SuccessWithAlert or Undefined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CPackage
    {
        #region PUBLIC METHODS

        #region "SubmitPackage"

        /// <summary>
        /// Needs an INPUT_MAIN table with at least one row holding PACKAGE_ID; only row 0 is used.
        /// On success it writes MAIL_IDS back into that row when the mail step returned any ids.
        /// The caller therefore sees the changed DataSet.
        /// </summary>
        public CEnumerator.ReturnCode SubmitPackage(ref DataSet oDsInput)
        {
            // Undefined is the starting value, so every early return below reports Undefined
            // without setting it again.
            CEnumerator.ReturnCode iRetValue = CEnumerator.ReturnCode.Undefined;
            CDiagnostics oDiags = new CDiagnostics(ref moBaton);
            CDBManager oDBM = null;
            List<string> moParameters = null;
            List<string> loSqls = null;
            List<string> loParameters = null;
            string lsMessage = string.Empty;
            string lsSQL = string.Empty;
            string lsPackageName = string.Empty;
            // The -1 starting values don't survive a failed int.TryParse, which writes 0 to its
            // out argument. A package id or version that can't be parsed therefore becomes 0, not
            // -1.
            int liPackageId = -1;
            int pkgVersion = -1;
            int iPakgCategory = -1;
            string lsMailIds = "";
            DataSet dsUpdate = null;
            DataSet dsTable = null;

            try
            {
                // Opens the diagnostic trace; the matching Out call is in the finally block, so it
                // runs on early returns and exceptions too.
                oDiags.WrenchDiagnosis();
                // Rejects a null DataSet, a missing INPUT_MAIN table or an empty one before
                // anything is read. Each case adds the same message and returns Undefined.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 2), "", -1, -1, "");
                    return iRetValue;
                }
                // Only an explicit Failure from ValidateSubmitPackage stops the method here; any
                // other code lets processing continue.
                if (ValidateSubmitPackage(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return iRetValue;
                }

                #region GET DATA
               

                // If PACKAGE_ID is empty or not a number, liPackageId becomes 0, and 0 is then
                // used in every query and statement below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), out liPackageId);

                dsUpdate = new DataSet();
                oDBM = new CDBManager(ref this.moBaton);


                moParameters = new List<string>();
                dsTable = new DataSet();
                CTools oTools = new CTools(ref moBaton);


                moParameters.Add(liPackageId.ToString());

                // Passes the four columns read further down as the field list for the
                // package-details query, so the result row holds the version, number, category and
                // lead reviewer.
                lsSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.GetPackageDetails, moParameters),
                    CPackage.CPackageColumnsCSV.VERSION_NO + ", "
                    + CPackage.CPackageColumnsCSV.PACKAGE_NUMBER + ", "
                    + CPackage.CPackageColumnsCSV.PACKAGE_CATEGORY + ", "
                    + CPackage.CPackageColumnsCSV.LEAD_REVIEWER);

                dsTable = oDBM.GetData(lsSQL, false);

                // A package id that matches no row ends the method with message 69 before any
                // statement is built or run.
                if (dsTable == null || dsTable.Tables.Count <= 0 || dsTable.Tables[0].Rows.Count <= 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, 69), "", -1, -1, "");
                    return iRetValue;
                }
                int.TryParse(dsTable.Tables[0].Rows[0][CPackage.CPackageColumnsCSV.VERSION_NO].ToString(), out pkgVersion);
                int.TryParse(dsTable.Tables[0].Rows[0][CPackage.CPackageColumnsCSV.PACKAGE_CATEGORY].ToString(), out iPakgCategory);
                lsPackageName = dsTable.Tables[0].Rows[0][CPackage.CPackageColumnsCSV.PACKAGE_NUMBER].ToString();

                // An empty or null LEAD_REVIEWER gives an empty string here, which later skips the
                // reviewer history row.
                var reviewer = dsTable.Tables[0].Rows[0][CPackage.CPackageColumnsCSV.LEAD_REVIEWER].ToString();
                #endregion GET DATA


                #region QUERY DATA


                dsUpdate = new DataSet();

                loSqls = new List<string>();

                // First statement in the batch updates the package master: status Submitted,
                // submitted date and last-edited date from GetDate at day accuracy, and the
                // current login as editor.
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackageColumnsCSV.STATUS, CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.PackageStatus.Submitted).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackageColumnsCSV.SUBMITTED_ON, CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Day, true), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackageColumnsCSV.LAST_EDITED_BY, CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackageColumnsCSV.LAST_EDITED_ON, CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Day, true), CEnumerator.DBManager.DBOperators.Equal);

                moParameters = new List<string>();
                // GetSetStatement turns the parameter DataSet into the SET part of the update,
                // using the client's time zone. The package id fills the next placeholder of
                // UpdatePackageMaster.
                moParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone,dsUpdate));
                moParameters.Add(liPackageId.ToString());
                loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.UpdatePackageMaster, moParameters));

                moParameters = new List<string>();

                // A new DataSet is made before each statement because MakeParm adds to the one
                // passed by ref. Reusing it would carry earlier parameters into this SET part.
                dsUpdate = new DataSet();
                // Sets the approver user rows of this package and version to Due, so the package
                // waits on its approvers.
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackageColumnsCSV.STATUS, CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.PackageUsersStatus.Due).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                moParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdate));
                moParameters.Add(liPackageId.ToString());
                moParameters.Add(pkgVersion.ToString());
                moParameters.Add(((int)CEnumerator.PackageUsers.Approver).ToString());
                loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.UpdatePackageUsers, moParameters));

                moParameters = new List<string>();

                dsUpdate = new DataSet();
                // Sets the developer user rows of the same version to Completed; the parameter
                // order matches the UpdatePackageUsers call above, with only the user type
                // changed.
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackageColumnsCSV.STATUS, CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.PackageUsersStatus.Completed).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                moParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdate));
                moParameters.Add(liPackageId.ToString());
                moParameters.Add(pkgVersion.ToString());
                moParameters.Add(((int)CEnumerator.PackageUsers.Developer).ToString());
                loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.UpdatePackageUsers, moParameters));

                dsUpdate = null;

                dsUpdate = new DataSet();
                // Builds a PACKAGE_USERS_HISTORY row for the submitter: package, next sub id,
                // version, login, type SubmittedBy and status Completed.
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.PACKAGE_ID, CEnumerator.DBManager.DataTypes.Int, liPackageId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.PACKAGE_SUB_ID, CEnumerator.DBManager.DataTypes.Int, GetNextPackageSubId(liPackageId, (int)CEnumerator.PackageUsers.SubmittedBy).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.VERSION_NO, CEnumerator.DBManager.DataTypes.Int, pkgVersion.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.LOGIN_NAME, CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.TYPE, CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.PackageUsers.SubmittedBy).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.STATUS, CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.PackageUsersStatus.Completed).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                loSqls.Add(CSQLManager.GetSQL(CDBNames.PACKAGE_USERS_HISTORY, dsUpdate));

                // The lead reviewer gets a Due history row only when the package category is
                // CodeReview and the reviewer string from the details row is not empty.
                if(iPakgCategory == (int)CEnumerator.PackageCategory.CodeReview && reviewer.Length > 0)
                {
                    dsUpdate = null;

                    dsUpdate = new DataSet();
                    CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.PACKAGE_ID, CEnumerator.DBManager.DataTypes.Int, liPackageId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.PACKAGE_SUB_ID, CEnumerator.DBManager.DataTypes.Int, GetNextPackageSubId(liPackageId, (int)CEnumerator.PackageUsers.SubmittedBy).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.VERSION_NO, CEnumerator.DBManager.DataTypes.Int, pkgVersion.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.LOGIN_NAME, CEnumerator.DBManager.DataTypes.String, reviewer, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.TYPE, CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.PackageUsers.Reviewer).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.STATUS, CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.PackageUsersStatus.Due).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    loSqls.Add(CSQLManager.GetSQL(CDBNames.PACKAGE_USERS_HISTORY, dsUpdate));
                }

                moParameters = new List<string>();
                moParameters.Add(liPackageId.ToString());
                moParameters.Add(pkgVersion.ToString());
                // The third parameter is the Approver and Reviewer type values joined by a comma
                // with no space, so one MarkComplete statement covers both user types.
                moParameters.Add(((int)CEnumerator.PackageUsers.Approver).ToString()+","+((int)CEnumerator.PackageUsers.Reviewer).ToString());
                loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.MarkComplete, moParameters));

                // All statements built so far go in one ExecuteSQL call. If it does not return
                // Success, the method returns Undefined and skips mail and logging.
                if (oDBM.ExecuteSQL(loSqls) != CEnumerator.ReturnCode.Success)
                {
                    return iRetValue;
                }


                #endregion


                #region MAILS
                //Mail Send
                // SendPackageMail answers Failure, never Undefined (CPackage.ManagePackageDocsResponse compares FAILURE)
                if (SendPackageMail(liPackageId, CEnumerator.Package.Operations.Submitted, ref lsMailIds) == CEnumerator.ReturnCode.Failure)
                {
                    // A mail failure comes after the database statements have run, so it only
                    // downgrades the result to SuccessWithAlert and does not stop the method.
                    iRetValue = CEnumerator.ReturnCode.SuccessWithAlert;
                }
                #endregion

                // The MAIL_IDS column is added whenever it is missing, even when no mail ids come
                // back, so callers can rely on the column existing after a run that reaches this
                // point.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAIL_IDS");

                }
                // Row 0's MAIL_IDS is only written when SendPackageMail filled lsMailIds;
                // otherwise the cell keeps its earlier value or stays empty.
                if (lsMailIds.Length > 0)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"] = lsMailIds;
                }

                #region LOGGING

                //Log Operation
                lsMessage = "Package '" + lsPackageName + "' has been submitted. ";

                // LogOperation answers Failure, never Undefined (CPackage.UpdatePackage compares FAULT)
                if (LogOperation(CEnumerator.Package.Operations.Submitted, liPackageId, pkgVersion, lsMessage) == CEnumerator.ReturnCode.Failure)
                {
                    // A logging failure, like a mail failure, leaves the database changes in place
                    // and turns the result into SuccessWithAlert.
                    iRetValue = CEnumerator.ReturnCode.SuccessWithAlert;
                }

                #endregion

                // Success is set last so that an alert raised by either the mail step or the
                // logging step is not overwritten.
                if (iRetValue != CEnumerator.ReturnCode.SuccessWithAlert)
                {
                    iRetValue = CEnumerator.ReturnCode.Success;
                }

            }

            catch (Exception oEx)
            {
                // Any exception in the method ends up here as Undefined, with the exception text
                // passed into the EXECUTION_EXCEPTION message.
                iRetValue = CEnumerator.ReturnCode.Undefined;
                loParameters = new List<string>();
                loParameters.Add(oEx.Message);
                //Error occured while executing query
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, CEnumerator.PackageMsgs.EXECUTION_EXCEPTION, loParameters), "", -1, -1, "");
            }

            finally
            {
                // Closes the diagnostic trace opened at entry, then drops the local references.
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                oDiags = null;
                moParameters = null;
                loSqls = null;
                oDBM = null;
                loParameters = null;
                dsUpdate = null;
                dsTable = null;
            }

            return iRetValue;
        }
        #endregion

        #region "ApprovePackage"

        /// <summary>
        /// Returns an empty input DataSet with one table named CInputDataTables.MAIN holding
        /// integer PROCESS_ID and PACKAGE_ID columns, keyed on PROCESS_ID. There is no catch block,
        /// so an exception while building it reaches the caller, after the diagnostic Out call in
        /// finally.
        /// </summary>
        public DataSet GetSchemaApprovePackage()
        {
            CDiagnostics oDiags = new CDiagnostics(ref moBaton);
            DataSet oDsInput = new DataSet();
            DataTable dtInput = null;

            try
            {
                oDiags.WrenchDiagnosis();

                CTools moTools = new CTools(ref moBaton);

                dtInput = new DataTable();
                dtInput.TableName = CInputDataTables.MAIN;
                moTools.AddInputDataColumn(ref dtInput, CPackage.CPackagePackageUsersColumnsCSV.PROCESS_ID, CEnumerator.DBManager.DataTypes.Int, false, false);
                moTools.AddInputDataColumn(ref dtInput, CPackage.CPackageColumnsCSV.PACKAGE_ID, CEnumerator.DBManager.DataTypes.Int, true, false);
                oDsInput.Tables.Add(dtInput);
                // Making PROCESS_ID the primary key means two input rows with the same process id
                // are refused when added to this table.
                oDsInput.Tables[CInputDataTables.MAIN].PrimaryKey = new DataColumn[] { oDsInput.Tables[CInputDataTables.MAIN].Columns[CPackage.CPackagePackageUsersColumnsCSV.PROCESS_ID] };
                
            }
            finally
            {
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                oDiags = null;
                dtInput = null;
            }
            return oDsInput;
        }

        /// <summary>
        /// Returns only Success or Undefined, never Failure. A null DataSet or one with no tables
        /// throws inside the try, and the catch turns it into Undefined with an EXECUTION_EXCEPTION
        /// message.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataApprovePackage(DataSet oDsInput)
        {
            CDiagnostics oDiags = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iRetValue = CEnumerator.ReturnCode.Success;
            string lsInputTables = string.Empty;
            string lsMandatoryColumns = string.Empty;
            string lsValidatableColumns = string.Empty;
            List<CMessage> lc_Messages = null;
            List<string> loParameters = null;

            try
            {
                oDiags.WrenchDiagnosis();
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Package, CEnumerator.PackageMsgs.INVALID_INPUT));
                }
                else if (oDsInput.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.CommonUI, CEnumerator.CommonuiMsgs.INVALID_INPUT_TABLES_COUNT));
                }

                lc_Messages = new List<CMessage>();
                CTools oTools = new CTools(ref this.moBaton);
                lsInputTables = CInputDataTables.MAIN;
                // Both PROCESS_ID and PACKAGE_ID are passed as mandatory and as columns to
                // validate, matching the two columns created by GetSchemaApprovePackage.
                lsMandatoryColumns = CPackage.CPackagePackageUsersColumnsCSV.PROCESS_ID+", "+CPackage.CPackageColumnsCSV.PACKAGE_ID;
                lsValidatableColumns = CPackage.CPackagePackageUsersColumnsCSV.PROCESS_ID+", "+ CPackage.CPackageColumnsCSV.PACKAGE_ID;
                // ValidateInputDataTable collects its own messages in lc_Messages; a false result
                // only sets Undefined here.
                if (!oTools.ValidateInputDataTable(CEnumerator.Modules.Package, ref lc_Messages, ref oDsInput, lsInputTables, lsMandatoryColumns, lsValidatableColumns))
                {
                    iRetValue = CEnumerator.ReturnCode.Undefined;
                }
            }

            catch (Exception oEx)
            {
                iRetValue = CEnumerator.ReturnCode.Undefined;
                loParameters = new List<string>();
                loParameters.Add(oEx.Message);
                //Error occured while executing query
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, CEnumerator.PackageMsgs.EXECUTION_EXCEPTION, loParameters), "", -1, -1, "");
            }
            finally
            {

                // Messages collected during validation are copied to moBaton in finally, so they
                // reach the caller whether validation passed, failed or threw.
                if (lc_Messages != null && lc_Messages.Count > 0)
                {
                    moBaton.Messages.AddRange(lc_Messages);
                }

                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                oDiags = null;
                lsInputTables = null;
                lsMandatoryColumns = null;
                lsValidatableColumns = null;
                lc_Messages = null;
                loParameters = null;
            }
            return iRetValue;
        }

        /// <summary>
        /// Needs an INPUT_MAIN row with PACKAGE_ID, and the current login must have a Due user
        /// entry on the package's current version. All reads happen before the statement batch is
        /// run, so the decision to approve the whole package uses the state from before this user's
        /// entry is finished.
        /// </summary>
        public CEnumerator.ReturnCode ApprovePackage(ref DataSet oDsInput)
        {
            CEnumerator.ReturnCode iRetValue = CEnumerator.ReturnCode.Undefined;
            CDiagnostics oDiags = new CDiagnostics(ref moBaton);
            CDBManager oDBM = null;
            CTools oTools = null;
            List<string> loParameters = null;
            List<string> loSqls = null;
            List<string> moParameters = null;
            string strSql = string.Empty;
            string lsMessage = string.Empty;
            string lsPackageName = string.Empty;
            int liPackageId = -1;
            int pkgVersion = -1;
            int processId = -1;
            int nextUserType = -1;
            string lsMailIds = "";
            int allotment = -1;
            int psType = -1;
            DataSet dsUpdate = null;

            DataSet dsTable = null;

            try
            {
                oDiags.WrenchDiagnosis();

                // This check uses CInputDataTables.MAIN, while the reads below use the literal
                // INPUT_MAIN. A change to either name must keep the two in step.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains(CInputDataTables.MAIN) || oDsInput.Tables[CInputDataTables.MAIN].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, CEnumerator.PackageMsgs.INVALID_INPUT), "", -1, -1, "");
                    return iRetValue;
                }

                // If ValidateApprovePackage refuses (Failure), the method returns before anything
                // is read or written.
                if (ValidateApprovePackage(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return iRetValue;
                }

                #region GET DATA

               
                // As in SubmitPackage, a missing or non-numeric PACKAGE_ID leaves liPackageId at
                // 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), out liPackageId);

                oTools = new CTools(ref moBaton);
                loSqls = new List<string>();
                oDBM = new CDBManager(ref this.moBaton);
                moParameters = new List<string>();
                dsTable = new DataSet();

                moParameters.Add(liPackageId.ToString());

                loSqls.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.GetPackageDetails, moParameters),
                    CPackage.CPackageColumnsCSV.VERSION_NO + ", "
                    + CPackage.CPackageColumnsCSV.PACKAGE_NUMBER));

                // GetData gets a one-item list here; the first table of the result carries the
                // package's version and number.
                dsTable = oDBM.GetData(loSqls, false);

                if (dsTable == null || dsTable.Tables.Count <= 0 || dsTable.Tables[0].Rows.Count <= 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, CEnumerator.PackageMsgs.ERROR_FETCHING_DATA), "", -1, -1, "");
                    return iRetValue;
                }

                int.TryParse(dsTable.Tables[0].Rows[0][CPackage.CPackageColumnsCSV.VERSION_NO].ToString(), out pkgVersion);
                lsPackageName = dsTable.Tables[0].Rows[0][CPackage.CPackageColumnsCSV.PACKAGE_NUMBER].ToString();
                loSqls = new List<string>();
                moParameters = new List<string>();


                moParameters.Add(liPackageId.ToString());
                moParameters.Add(pkgVersion.ToString());
                moParameters.Add(((int)CEnumerator.PackageUsersStatus.Due).ToString());
                // The package-users query is narrowed to this package, this version, status Due
                // and the current login, so a row is found only when this user has a pending step.
                moParameters.Add(moBaton.msLoginName);



                loSqls.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.GetPackageUsers, moParameters),
                CPackage.CPackagePackageUsersColumnsCSV.SEQUENCE + "," + CPackage.CPackagePackageUsersColumnsCSV.TYPE));

                dsTable = oDBM.GetData(loSqls, false);

                // No matching row means the current user has nothing due on this package, so the
                // method stops with INVALID_USER before any statement runs.
                if (dsTable == null || dsTable.Tables.Count <= 0 || dsTable.Tables[0].Rows.Count <= 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, CEnumerator.PackageMsgs.INVALID_USER), "", -1, -1, "");
                    return iRetValue;
                }
                // Only the first matching row is used. Its SEQUENCE is kept as allotment for the
                // mail call and its TYPE as psType, which decides later whether mail is sent.
                int.TryParse(dsTable.Tables[0].Rows[0][CPackage.CPackagePackageUsersColumnsCSV.SEQUENCE].ToString(), out allotment);
                int.TryParse(dsTable.Tables[0].Rows[0][CPackage.CPackagePackageUsersColumnsCSV.TYPE].ToString(), out psType);

                dsUpdate = new DataSet();
                loSqls = new List<string>();
                // The first statement sets RESPONSE to Accepted on this user's Due rows for the
                // package and version.
                CSQLManager.MakeParm(ref dsUpdate, CPackageUsersHistoryColumnsCSV.RESPONSE, CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.PackageUserResponse.Accepted).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                moParameters = new List<string>();
                moParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdate));
                moParameters.Add(liPackageId.ToString());
                moParameters.Add(pkgVersion.ToString());
                moParameters.Add(moBaton.msLoginName);
                moParameters.Add(((int)CEnumerator.PackageUsersStatus.Due).ToString());
                loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.PackageResponseUpdate, moParameters));

                moParameters = new List<string>();
                moParameters.Add(liPackageId.ToString());
                moParameters.Add(pkgVersion.ToString());
                // Clears the process id on the package's user rows for this version; it sits
                // between the response update and the finish update in the batch.
                loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.ClearProcessIdFromPackageUsers, moParameters));

                oTools = new CTools(ref moBaton);

                dsUpdate = new DataSet();
                moParameters = new List<string>();
                // Finishes this user's Due rows: status Completed with a COMPLETED_ON date at day
                // accuracy.
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.STATUS, CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.PackageUsersStatus.Completed).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackagePackageUsersColumnsCSV.COMPLETED_ON, CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Day, true), CEnumerator.DBManager.DBOperators.Equal);

                moParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdate));
                moParameters.Add(liPackageId.ToString());
                moParameters.Add(pkgVersion.ToString());
                moParameters.Add(((int)CEnumerator.PackageUsersStatus.Due).ToString());
                moParameters.Add(moBaton.msLoginName);
                loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.PackageUserFinish, moParameters));

                moParameters = new List<string>();

                moParameters.Add(liPackageId.ToString());
                moParameters.Add(pkgVersion.ToString());
                moParameters.Add(((int)CEnumerator.PackageUsersStatus.Due).ToString());
                moParameters.Add(moBaton.msLoginName);

                strSql = CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.GetProcessId, moParameters);

                dsTable = new DataSet();
                // Runs straight away, not in the batch, so the count read here is taken before the
                // response and finish statements above have run.
                dsTable = oDBM.GetData(strSql, false);

                // A missing table aborts with ERROR_FETCHING_DATA, and nothing in loSqls is run;
                // an empty table is allowed and leaves processId at -1.
                if (dsTable == null || dsTable.Tables.Count <= 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, CEnumerator.PackageMsgs.ERROR_FETCHING_DATA), "", -1, -1, "");
                    return iRetValue;
                }

                if (dsTable.Tables[0].Rows.Count > 0)
                {
                    // The first row's CNT value becomes processId; a value that can't be parsed
                    // gives 0, which the approval test below treats like a real zero.
                    int.TryParse(dsTable.Tables[0].Rows[0]["CNT"].ToString(), out processId);
                }

                moParameters = new List<string>();

                moParameters.Add(liPackageId.ToString());
                moParameters.Add(pkgVersion.ToString());
                moParameters.Add(((int)CEnumerator.PackageUsersStatus.Due).ToString());
                moParameters.Add(moBaton.msLoginName);

                strSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.GetPackageUserType, moParameters),
                CPackage.CPackagePackageUsersColumnsCSV.TYPE);

                dsTable = new DataSet();
                // Also read before the batch runs; it gives the user type used to choose the extra
                // statements below.
                dsTable = oDBM.GetData(strSql, false);

                if (dsTable == null || dsTable.Tables.Count <= 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, CEnumerator.PackageMsgs.ERROR_FETCHING_DATA), "", -1, -1, "");
                    return iRetValue;
                }

                // With no row, nextUserType stays -1, which matches neither Reviewer nor Approver,
                // so only the three finishing statements are run.
                if (dsTable.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsTable.Tables[0].Rows[0]["TYPE"].ToString(), out nextUserType);
                }

                // For a Reviewer, BackTrackPackageUsers and then ReRunPackageUsers are added to
                // the batch, in that order, after the finishing statements.
                if (nextUserType == (int)CEnumerator.PackageUsers.Reviewer)
                {
                    moParameters = new List<string>();

                    moParameters.Add(liPackageId.ToString());
                    moParameters.Add(pkgVersion.ToString());

                    loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.BackTrackPackageUsers, moParameters));

                    moParameters = new List<string>();

                    moParameters.Add(liPackageId.ToString());
                    moParameters.Add(pkgVersion.ToString());

                    loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.ReRunPackageUsers, moParameters));

                }

                // The package is approved in two cases: a Reviewer type (nothing else is checked),
                // or an Approver type with a count of 0. For example, an Approver with a count of
                // 2 only finishes this user's entry, and the package status is left unchanged.
                if ((processId == 0 && nextUserType == (int)CEnumerator.PackageUsers.Approver) || nextUserType == (int)CEnumerator.PackageUsers.Reviewer)
                {
                    dsUpdate = new DataSet();
                    oTools = new CTools(ref moBaton);
                    // Sets the package master to Approved with approval and last-edited dates and
                    // the current login as editor.
                    CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackageColumnsCSV.STATUS, CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.PackageStatus.Approved).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsUpdate, CPackageColumnsCSV.APPROVED_ON, CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Day, true), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackageColumnsCSV.LAST_EDITED_BY, CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackageColumnsCSV.LAST_EDITED_ON, CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Day, true), CEnumerator.DBManager.DBOperators.Equal);

                    moParameters = new List<string>();
                    moParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdate));
                    moParameters.Add(liPackageId.ToString());
                    loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.UpdatePackageMaster, moParameters));

                    dsUpdate = new DataSet();
                    // Sets the deployer user rows of this version to Due, handing the package on
                    // to its deployers.
                    CSQLManager.MakeParm(ref dsUpdate, CPackage.CPackageColumnsCSV.STATUS, CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.PackageUsersStatus.Due).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    moParameters = new List<string>();
                    moParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsUpdate));
                    moParameters.Add(liPackageId.ToString());
                    moParameters.Add(pkgVersion.ToString());
                    moParameters.Add(((int)CEnumerator.PackageUsers.Deployer).ToString());
                    loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.UpdatePackageUsers, moParameters));

                    moParameters = new List<string>();
                    moParameters.Add(liPackageId.ToString());
                    moParameters.Add(pkgVersion.ToString());
                    moParameters.Add(((int)CEnumerator.PackageUsers.Deployer).ToString());
                    // MarkComplete is called with the Deployer type only, following the same
                    // parameter order as in SubmitPackage.
                    loSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.Package, CEnumerator.PackageSQLs.MarkComplete, moParameters));
                }

                // The whole batch runs in one call; a result other than Success returns Undefined
                // and skips mail and logging.
                if (oDBM.ExecuteSQL(loSqls) != CEnumerator.ReturnCode.Success)
                {
                    return iRetValue;
                }

                #endregion

                #region MAILS
                //Mail Send
                if ((psType == (int)CEnumerator.PackageUsers.Approver) || (psType == (int)CEnumerator.PackageUsers.Reviewer))
                {
                    // SendPackageMail answers Failure, never Undefined (CPackage.ManagePackageDocsResponse compares FAILURE)
                    if (SendPackageMail(liPackageId, CEnumerator.Package.Operations.Approved, ref lsMailIds, allotment) == CEnumerator.ReturnCode.Failure)
                    {
                        iRetValue = CEnumerator.ReturnCode.SuccessWithAlert;
                    }
                }
                #endregion

                // The MAIL_IDS column is added if missing, as in SubmitPackage, so the caller's
                // input table has the column after any run that reaches here.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAIL_IDS");
                }

                if (lsMailIds.Length > 0)
                {
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"] = lsMailIds;
                }

                #region LOGGING

                // The log message names the package number and the approving login.
                lsMessage = " Package '" + lsPackageName + "' has been approved by " + moBaton.msLoginName + ".";

                // LogOperation answers Failure, never Undefined (CPackage.UpdatePackage compares FAULT)
                if (LogOperation(CEnumerator.Package.Operations.Approved, liPackageId, pkgVersion, lsMessage) == CEnumerator.ReturnCode.Failure)
                {
                    // A logging failure, like a mail failure, only turns the result into
                    // SuccessWithAlert because the database batch has already run.
                    iRetValue = CEnumerator.ReturnCode.SuccessWithAlert;
                }

                #endregion

                // Success is set last so that an alert from either mail or logging is kept.
                if (iRetValue != CEnumerator.ReturnCode.SuccessWithAlert)
                {
                    iRetValue = CEnumerator.ReturnCode.Success;
                }

            }

            catch (Exception oEx)
            {
                // Any exception, including one from the reads or the batch, returns Undefined with
                // the exception text in the EXECUTION_EXCEPTION message.
                iRetValue = CEnumerator.ReturnCode.Undefined;
                loParameters = new List<string>();
                loParameters.Add(oEx.Message);
                //Error occured while executing query
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Package, CEnumerator.PackageMsgs.EXECUTION_EXCEPTION, loParameters), "", -1, -1, "");
            }

            finally
            {
                // Closes the diagnostic trace opened at entry; finally also runs on every early
                // return above.
                oDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Out);
                oDiags = null;
                loParameters = null;
                loSqls = null;
                oDBM = null;
                moParameters = null;
                dsUpdate = null;
                dsTable = null;
                oTools = null;
            }

            return iRetValue;
        }
        #endregion
        #endregion
    }
}
