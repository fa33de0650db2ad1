/*
 * Checks a package create-or-update request held in a DataSet before anything is saved: the
 * INPUT_MAIN row, the order it belongs to, and the package-user and trans-user add, update and
 * remove tables. Structural faults, such as a missing table, an undefined category or a package
 * number the database already counts, add one message to moBaton.Messages and return Fail at once.
 * Per-user faults instead clear isValidated and carry on, so several messages can build up in one
 * call. The stored assignments are loaded into an in-memory table, the removes, adds and updates
 * are replayed on it in that order, and the result is checked for the Lead and Producer rows that
 * the stored status requires. Per-row failures are written into a process-details table that is
 * attached to the input DataSet as PROCESS_DETAILS, and Success is returned only when no check
 * failed and no exception was thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CPackage
    {
    /// <summary>
    ///     This method is used to validate the package properties.
    /// 
    ///     MANDATORY TABLE(S):
    ///     ===================
    ///     INPUT_MAIN          : DataTable - This DataTable contains the package properties to validate
    /// 
    ///     OPTIONAL TABLE(S):
    ///     ==================  
    ///     INPUT_PACKAGE_USERS_ADD       : DataTable - This DataTable contains the users to assign to the package
    ///
    ///     MANDATORY COLUMN(S):
    ///     ====================
    ///     INPUT_MAIN Table    : Column PROCESS_ID For the process details 
    /// </summary>
    /// <param name="oDsInput">DataSet object containing INPUT TABLE(s) </param>
    /// <returns>
	/// 	ReturnCode Ret_Code = -1;
	/// 	Ret_Code = 1 ... Package Properties validated successfully.
	/// 	Ret_Code = whatever ReturnCode value ... Error in validating Package Properties.
	/// </returns>
    private ReturnCode ValidatePackageProperties(DataSet oDsInput)
    {
        // Diagnostics share moBaton by reference; Start is logged at the top of the try block and
        // End in finally, so both surround every return path, early ones included.
        CDiagnostics                oDiagnostics        = new CDiagnostics(ref moBaton);
        CDBManager                  oCDBManager         = null;
        CTools                      oCTools             = null;
        // Starts as Fail and is set to Success only as the last step of the try block, so every
        // early return and the catch block report Fail.
        ReturnCode                  Ret_Code            = ReturnCode.Fail;
        DataSet                     oDsInParms          = null;
        DataSet                     oDsSelect           = null;
        DataRow []                  DrRemovedPackageUsers  = null;
        DataTable                   oDtAssigned         = null;
        DataTable                   oDtLoginName        = null;
        DataTable                   oDtProcessDetails   = null;
        DataRow []                  DrProcessDetails    = null;
        List<string>                lcmSearchValues     = null;
        List<string>                lcmOtherInfo        = null;
        string                      sSQL                = String.Empty;
        // Holds the input PACKAGE_TYPE, which is later matched against the TRANS_TYPE_CODE values
        // returned for the order.
        string                      sTransUsersForValidate = String.Empty;
        // Reused for two different lists: first the N-prefixed login names of package-user adds,
        // then, after being cleared, the trans-user login names used to spot duplicates.
        string                      sPackageUsersAdd       = String.Empty;
        string                      sPackageUsersRemove    = String.Empty;
        string                      sPackageUsersUpdate    = String.Empty;
        string                      sPackageNumber      = String.Empty;
        // A request without a PACKAGE_ID column is treated as a new package with ID 0; a value
        // that fails to parse also becomes 0, because int.TryParse writes 0 on failure.
        int                         nPackageID          = -1;
        int                         Cnt                 = 0;
        int                         Cat                 = 0;
        // Counts distinct login names in the package-user add list, then is reset and reused to
        // count distinct PACKAGE_SUB_ID values in the update list; each count is compared with a
        // count returned by the database.
        int                         nCountAdded         = 0;

        int                         nCountRemoved       = 0;
        // Cleared by soft failures that must not stop the remaining checks; read once at the end
        // to decide on Success.
        bool                        isValidated         = true;
        // Set by the first duplicate-or-invalid trans-user message, so at most one such message
        // (CTransmittal 58 or 76) is added per call, whichever check fires first.
        bool                        bAlreadyAppendedErrorComments = false;
        int                         nProjID             = -1;
        // Status of the stored package; it stays -1 for a new package, so the status 1 and status
        // 2 assignment checks further down never run for one.
        int                         nStatusOld          = -1;
        int                         nTypePackageUsersHistory = -1;
        int                         nTypeTransUsersHistory = -1;
        int                         nProcessID          = -1;
        // Version of the stored package, used with nPackageID to pick the current assignment and
        // history rows; it stays -1 for a new package.
        int                         nPackageVersionNoOld = -1;
        // Ends up as the input COMPLETION_DUE_ON when one is sent, otherwise the stored due date,
        // otherwise the current time; a PLAN_FINISH_DATE later than it fails with message 51.
        DateTime                    dPlanComplDateNew   = System.DateTime.Now;
        System.Collections.Generic.List<string>        lstUsers = null;
        CUtility                    objUtil             = new CUtility(ref moBaton);
        // Collects the marker-wrapped names of trans users that IsValidUser rejects, comma
        // separated, so a repeated invalid name can be recognised.
        string                      sError              = string.Empty;
        string                      sProcessDescription = "";

        try
        {
            // Diagnostic Information - Start
            oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);


            // The request must carry at least four tables and an INPUT_MAIN table with at least
            // one row; only row 0 of INPUT_MAIN is read anywhere below.
            if ((oDsInput == null) || (oDsInput.Tables.Count < 4) ||
                (!oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1))
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 2), "", -1, -1, "", FilterType.Main);

                return (Ret_Code);
            }

            oCTools                                 = new CTools(ref moBaton);
            oDtProcessDetails                       = new DataTable();
            oDtProcessDetails                       = oCTools.CreateTableProcessDetails();
            // A missing or non-numeric PROCESS_ID yields 0, which is then stamped on every
            // process-detail row and on the trans-user rows fetched later.
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out nProcessID);
            // Default lower bound for plan finish dates; for an existing package it is replaced by
            // the stored CREATED_ON.
            DateTime dCreatedOn = Convert.ToDateTime(oCTools.GetDate());

            // The presence of the PACKAGE_ID column, not its value, decides whether the stored
            // package is looked up.
            if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PACKAGE_ID"))
            {
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), out nPackageID);

                oCDBManager                             = new CDBManager(ref moBaton);
                lcmSearchValues                         = new List<string>();
                oDsSelect                               = new DataSet();

                lcmSearchValues.Add(nPackageID.ToString());
                // Query 4 is fetched by package ID; FilterFields is handed the five columns this
                // branch reads.
                sSQL                                    = CSQLManager.GetSQL(Modules.CPackage, 4, lcmSearchValues);

                sSQL                                    = CSQLManager.FilterFields(sSQL, "VERSION_NO, STATUS, PACKAGE_CATEGORY, COMPLETION_DUE_ON, CREATED_ON");
                oDsSelect                               = oCDBManager.GetData(sSQL);

                // table define to reasign the new calculations
                oDtProcessDetails                       = new DataTable();
                oDtProcessDetails                       = oCTools.CreateTableProcessDetails();

                // An ID with no stored row stops validation with message 3, filled with the word
                // "package".
                if (oDsSelect == null || oDsSelect.Tables.Count <= 0 || oDsSelect.Tables[0].Rows.Count <= 0)
                {
                    lcmOtherInfo                        = new List<string>();
                    lcmOtherInfo.Add("package");
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 3, lcmOtherInfo), "", -1, -1, "", FilterType.Main);

                    return (Ret_Code);
                }

                // These parses overwrite the defaults: a stored value that cannot be parsed leaves
                // 0 from int.TryParse or DateTime.MinValue from DateTime.TryParse, not the earlier
                // -1 or current time.
                int.TryParse(oDsSelect.Tables[0].Rows[0]["VERSION_NO"].ToString(), out nPackageVersionNoOld);
                int.TryParse(oDsSelect.Tables[0].Rows[0]["STATUS"].ToString(), out nStatusOld);

                DateTime.TryParse(oDsSelect.Tables[0].Rows[0]["COMPLETION_DUE_ON"].ToString(), out dPlanComplDateNew);
                DateTime.TryParse(oDsSelect.Tables[0].Rows[0]["CREATED_ON"].ToString(), out dCreatedOn);
            }
            else
            {
                nPackageID = 0;
            }

            //Validate package Plan Completion Date
            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_DUE_ON"] != DBNull.Value)//case may be they are not sending
            {
                DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_DUE_ON"].ToString(), out dPlanComplDateNew);
            }

            //Validate package number within the time frame.
            sPackageNumber = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"].ToString();
            lcmSearchValues = new List<string>();

            lcmSearchValues.Add(sPackageNumber);
            lcmSearchValues.Add(nPackageID.ToString());

            sSQL = CSQLManager.GetSQL(Modules.CPackage, 11, lcmSearchValues);

            oDsSelect = new DataSet();
            oCDBManager = new CDBManager(ref moBaton);

            oDsSelect = oCDBManager.GetData(sSQL);

            if (oDsSelect == null || oDsSelect.Tables.Count < 1 || oDsSelect.Tables[0].Rows.Count < 1)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 69), "", -1, -1, "", FilterType.Main);
                return (Ret_Code);
            }

            // A CNT that cannot be parsed leaves Cnt at 0, which lets the check pass.
            int.TryParse(oDsSelect.Tables[0].Rows[0]["CNT"].ToString(), out Cnt);
            if (Cnt > 0)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 11), "", -1, -1, "", FilterType.Main);

                return (Ret_Code);
            }

            // The category must be a defined Package.Category value; an unparseable value becomes
            // 0 and passes only if 0 is a defined member.
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_CATEGORY"].ToString(), out Cat);
            if (!Enum.IsDefined(typeof(Package.Category), Cat))
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 14, lcmOtherInfo), "", -1, -1, "", FilterType.Main);

                return (Ret_Code);
            }

            // A MinorIterative package must name a LEAD_REVIEWER; whitespace alone counts as empty
            // because of Trim, and message 41 is returned.
            if (Cat == (int)Package.Category.MinorIterative && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"].ToString().Trim().Length == 0)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 41, lcmOtherInfo), "", -1, -1, "", FilterType.Main);

                return (Ret_Code);
            }

            sTransUsersForValidate = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_TYPE"].ToString();

            // ORDER_ID must parse to a positive number and, below, match at least one ORDER_MASTER
            // row counted through GetRowCount with one equality parameter.
            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nProjID);

            if (nProjID <= 0)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 12, lcmOtherInfo), "", -1, -1, "", FilterType.Main);

                return (Ret_Code);
            }

            oDsInParms = new DataSet();

            CSQLManager.MakeParm(ref oDsInParms, "ORDER_ID", DBManager.DataTypes.eNumber, "" + nProjID, DBManager.DBOperators.Equal);
            if (oCDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsInParms) < 1)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CProject, 11), "", -1, -1, "", FilterType.Main);

                return (Ret_Code);
            }

            lcmSearchValues                         = null;
            lcmSearchValues                         = new List<string>();
            lcmSearchValues.Add(nProjID.ToString());

            // Query 9 of CProject lists the order's rows; only TRANS_TYPE_CODE and NUM_TEMPLATE_ID
            // are requested, and an empty result gives message 13.
            sSQL                                    = CSQLManager.GetSQL(Modules.CProject, 9, lcmSearchValues);

            sSQL                                    = CSQLManager.FilterFields(sSQL, "TRANS_TYPE_CODE,NUM_TEMPLATE_ID");

            oDsSelect                               = new DataSet();

            oDsSelect                               = oCDBManager.GetData(sSQL);

            if (oDsSelect == null || oDsSelect.Tables.Count < 1 || oDsSelect.Tables[0].Rows.Count < 1)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 13, lcmOtherInfo), "", -1, -1, "", FilterType.Main);
                return (Ret_Code);
            }

            // The PACKAGE_TYPE value goes through CompileSQL before being placed inside the quoted
            // filter expression; no matching TRANS_TYPE_CODE row gives message 15.
            DrProcessDetails = oDsSelect.Tables[0].Select("TRANS_TYPE_CODE = '" + oCTools.CompileSQL(sTransUsersForValidate) + "'");

            if (DrProcessDetails.Length < 1)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 15, lcmOtherInfo), "", -1, -1, "", FilterType.Main);
                return (Ret_Code);
            }
            oDtAssigned                             = new DataTable();
            lcmSearchValues                         = null;
            lcmSearchValues                         = new List<string>();
            // Query 13 loads the assignments stored for this package and version; for a new
            // package it is asked for ID 0 and version -1.
            lcmSearchValues.Add(nPackageID.ToString());
            lcmSearchValues.Add(nPackageVersionNoOld.ToString());

            sSQL                                    = CSQLManager.GetSQL(Modules.CPackage, 13, lcmSearchValues);

            sSQL                                    = CSQLManager.FilterFields(sSQL, "LOGIN_NAME, TYPE, PACKAGE_SUB_ID");

            oDsSelect                               = new DataSet();

            oDsSelect                               = oCDBManager.GetData(sSQL);

            // A copy is taken so the edits below do not touch oDsSelect; if the query returned no
            // table, the access throws and the catch block reports message 1.
            oDtAssigned                             = oDsSelect.Tables[0].Copy();

            // The key (LOGIN_NAME, TYPE) lets LoadDataRow below find and overwrite an existing
            // assignment instead of appending a second one.
            oDtAssigned.PrimaryKey                  = new DataColumn[] { oDtAssigned.Columns["LOGIN_NAME"], oDtAssigned.Columns["TYPE"] };

            //Apply Removes //Apply Removes //Apply Removes
            if (oDsInput.Tables.Contains("INPUT_PACKAGE_USERS_REMOVE") && oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows.Count > 0)
            {
                // Removes run before adds and updates, so a user removed by PACKAGE_SUB_ID and
                // added again with the same key ends up as one new row; only the first row with
                // each sub ID is removed, and unknown IDs are ignored.
                for (int index = 0; index < oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows.Count; index++)
                {
                    DrRemovedPackageUsers = null;
                    DrRemovedPackageUsers = oDtAssigned.Select("PACKAGE_SUB_ID = " + oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows[index]["PACKAGE_SUB_ID"]);

                    if (DrRemovedPackageUsers != null && DrRemovedPackageUsers.Length > 0)
                    {
                        oDtAssigned.Rows.Remove(DrRemovedPackageUsers[0]);
                    }
                }
            }

            //Apply Adds //Apply Adds //Apply Adds
            if (oDsInput.Tables.Contains("INPUT_PACKAGE_USERS_ADD") && oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows.Count > 0)
            {
                try
                {
                    // Loaded row by row: Merge refuses the input's text TYPE against the stored integer one.
                    foreach (DataRow oAdd in oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows)
                    {
                        // With a primary key set, LoadDataRow updates the row whose LOGIN_NAME and
                        // TYPE match and otherwise appends one; false leaves the changes pending
                        // until AcceptChanges.
                        oDtAssigned.LoadDataRow(new object[] { oAdd["LOGIN_NAME"], oAdd["TYPE"] }, false);
                    }
                }
                catch
                {

                }

                // For MinorIterative the lead reviewer may not also be added as a Lead; the name
                // is trimmed and passed through CompileSQL before matching, and a hit returns
                // message 53.
                if (Cat == (int)Package.Category.MinorIterative)
                {
                    if (oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Select("TYPE = " + (int)Package.Allocation.Lead + " AND LOGIN_NAME = '" + oCTools.CompileSQL(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"].ToString().Trim()) + "'").Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 53), "", -1, -1, "", FilterType.Main);

                        return (Ret_Code);
                    }
                        
                }
            }

            //Apply Updates //Apply Updates //Apply Updates
            if (oDsInput.Tables.Contains("INPUT_PACKAGE_USERS_UPDATE") && oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows.Count > 0)
            {
                try
                {
                    foreach (DataRow oUpdate in oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows)
                    {
                        // Updates are matched on the same (LOGIN_NAME, TYPE) key, so an update
                        // whose key is not present appends a new row rather than failing.
                        oDtAssigned.LoadDataRow(new object[] { oUpdate["LOGIN_NAME"], oUpdate["TYPE"], oUpdate["PACKAGE_SUB_ID"] }, false);
                    }
                }
                catch
                {

                }
            }

            // Commits the replayed removes, adds and updates so oDtAssigned models the assignments
            // as they would be after saving; the Lead and Producer checks further down read it.
            oDtAssigned.AcceptChanges();

            // Every add row must be a Lead or a Producer: three add rows with one of another type
            // give Select 2 against 3 rows and return message 46.
            if (oDsInput.Tables.Contains("INPUT_PACKAGE_USERS_ADD") && oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows.Count != oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Select("TYPE = " + ((int)Package.Allocation.Lead).ToString() + " OR TYPE = " + ((int)Package.Allocation.Producer).ToString()).Length)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 46), "", -1, -1, "", FilterType.Main);

                return (Ret_Code);
            }

            // No (LOGIN_NAME, TYPE) pair may repeat among the adds: rows (a, Lead), (a, Lead), (b,
            // Producer) give 2 distinct rows against 3 and return message 39, while (a, Lead) and
            // (a, Producer) pass.
            if (oDsInput.Tables.Contains("INPUT_PACKAGE_USERS_ADD") && oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows.Count > new DataView(oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"]).ToTable(true, new string[] { "LOGIN_NAME", "TYPE" }).Rows.Count)
            {
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 39), "", -1, -1, "", FilterType.Main);

                return (Ret_Code);
            }

            // Running sequence number for the process-detail rows written by the add and update
            // date checks; it grows once per recorded failure, not once per input row.
            int countPkgRows = 1;
            lstUsers = new List<string>();
            // The Contains test sits in the loop condition, so a request without the add table
            // runs zero iterations.
            for (int index = 0; oDsInput.Tables.Contains("INPUT_PACKAGE_USERS_ADD") && index < oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows.Count; index++)
            {
                // Added following to check project resources for package assignments
                lstUsers.Add(oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString());

                // Added following to check plan completion date for package assignments
                if (oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[index]["PLAN_FINISH_DATE"] != DBNull.Value)
                {
                    if (Convert.ToDateTime(oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[index]["PLAN_FINISH_DATE"].ToString()) > dPlanComplDateNew)
                    {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 51), "", -1, -1, "", FilterType.Main);

                            // The detail row reuses the text of the message just added, read back
                            // as the last entry in moBaton.Messages.
                            oCTools.FillProcessDetails(oDtProcessDetails, nProcessID, "Validate Package Properties", Objects.CPackage, countPkgRows++,
                                                        oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString(),
                                                        ReturnCode.Fail, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(),
                                                        CMsgManager.GetErrorCode(Modules.CPackage, 51), ErrorType.Critical);
                             
                            isValidated = false;
                    }
                    if (Convert.ToDateTime(oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[index]["PLAN_FINISH_DATE"].ToString()) < dCreatedOn)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 83), "", -1, -1, "", FilterType.Main);

                        oCTools.FillProcessDetails(oDtProcessDetails, nProcessID, "Validate Package Properties", Objects.CPackage, countPkgRows++,
                                                    oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString(),
                                                    ReturnCode.Fail, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(),
                                                CMsgManager.GetErrorCode(Modules.CPackage, 52), ErrorType.Critical);
                        isValidated = false;
                    }
                }


                // Builds a comma list of distinct login names, each wrapped in the marker and
                // prefixed with N; for adds a, a, b the list holds a and b and nCountAdded ends at
                // 2, because a repeated name skips the increment through continue.
                if (sPackageUsersAdd.Length == 0)
                {
                    sPackageUsersAdd    = "N*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                }
                else
                {
                    if(sPackageUsersAdd.Contains("N*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*"))
                    {
                        continue;//it should not be duplicated
                    }

                    sPackageUsersAdd    += "," + "N*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                }

                nCountAdded++;
            }

            //Reviewer as an independant user which lead added as a independant use not as a indicaing buy entering reveiwer name.
            //while package creation(LEAD) have valid only we can check like this
            if (Cat == (int)Package.Category.MinorIterative && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"].ToString().Trim().Length > 0)
            {
                if (sPackageUsersAdd.Length == 0)
                {
                    sPackageUsersAdd = "N*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                    nCountAdded++;
                }
                else
                {
                    if (!sPackageUsersAdd.Contains("N*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*"))
                    {
                        sPackageUsersAdd += "," + "N*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                        nCountAdded++;
                    }
                }
            }

            if (sPackageUsersAdd.Length > 0)
            {
                lcmSearchValues                     = null;
                lcmSearchValues                     = new List<string>();
                lcmSearchValues.Add(sPackageUsersAdd);

                // Query 8 of CEmployee receives the list; when it returns a row whose first cell,
                // compared as text, differs from nCountAdded, message CEmployee 13 is added and
                // validation continues. A result with no rows skips the comparison.
                sSQL                                = CSQLManager.GetSQL(Modules.CEmployee, 8, lcmSearchValues);

                oDsSelect                           = new DataSet();

                oDsSelect                           = oCDBManager.GetData(sSQL);

                if (oDsSelect != null && oDsSelect.Tables.Count > 0 && oDsSelect.Tables[0].Rows.Count > 0 && !oDsSelect.Tables[0].Rows[0][0].ToString().Equals(nCountAdded.ToString()))
                {
                    isValidated                     = false;

                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CEmployee, 13), "", -1, -1, "", FilterType.Main);
                }
            }

            // All added package users must be resources of the order; a false result only clears
            // isValidated, and this method adds no message for it.
            if (lstUsers != null && lstUsers.Count > 0 && nProjID > 0)
            {
                if (!new CProjects(ref moBaton).IsProjectResource(lstUsers, nProjID))
                {
                    isValidated = false;
                }
            }


            // Resets the accumulators so the update pass builds its own list and count.
            sPackageUsersUpdate = string.Empty;
            nCountAdded = 0;

            if (oDsInput.Tables.Contains("INPUT_PACKAGE_USERS_UPDATE") && oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows.Count > 0)
            {
                // The same Lead-or-Producer rule as for adds, with message 46 and an immediate
                // return.
                if (oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows.Count != oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Select("TYPE = " + ((int)Package.Allocation.Lead).ToString() + " OR TYPE = " + ((int)Package.Allocation.Producer).ToString()).Length)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 46), "", -1, -1, "", FilterType.Main);

                    return (Ret_Code);
                }

                for (int index = 0; index < oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows.Count; index++)
                {
                    // Added following to check plan completion date for package assignments
                    if (oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[index]["PLAN_FINISH_DATE"] != DBNull.Value)
                    {
                        if (Convert.ToDateTime(oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[index]["PLAN_FINISH_DATE"].ToString()) > dPlanComplDateNew)
                        {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 51), "", -1, -1, "", FilterType.Main);

                                oCTools.FillProcessDetails(oDtProcessDetails, nProcessID,
                                                            "Validate Package Properties", Objects.CPackage, countPkgRows++,
                                                            oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[index]["LOGIN_NAME"].ToString(), ReturnCode.Fail,
                                                            moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(),
                                                            CMsgManager.GetErrorCode(Modules.CPackage, 51), ErrorType.Critical);
                                isValidated = false;
                        }
                        if (Convert.ToDateTime(oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[index]["PLAN_FINISH_DATE"].ToString()) < dCreatedOn)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 83), "", -1, -1, "", FilterType.Main);

                            oCTools.FillProcessDetails(oDtProcessDetails, nProcessID,
                                                        "Validate Package Properties", Objects.CPackage, countPkgRows++,
                                                        oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[index]["LOGIN_NAME"].ToString(), ReturnCode.Fail,
                                                        moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(),
                                                    CMsgManager.GetErrorCode(Modules.CPackage, 52), ErrorType.Critical);
                            isValidated = false;
                        }
                    }

                    // Update rows are identified by PACKAGE_SUB_ID, wrapped in the marker without
                    // the N prefix; repeats are skipped and not counted.
                    if (sPackageUsersUpdate.Length == 0)
                    {
                        sPackageUsersUpdate        = "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[index]["PACKAGE_SUB_ID"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                    }
                    else
                    {
                        if (sPackageUsersUpdate.Contains("*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[index]["PACKAGE_SUB_ID"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*"))
                        {
                            continue;//it should not be duplicated
                        }

                        sPackageUsersUpdate         += "," + "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[index]["PACKAGE_SUB_ID"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                    }

                    nCountAdded++;
                }

                lcmSearchValues                         = null;
                lcmSearchValues                         = new List<string>();
                lcmSearchValues.Add(sPackageUsersUpdate);
                lcmSearchValues.Add(nPackageID.ToString());
                lcmSearchValues.Add(nPackageVersionNoOld.ToString());

                // Query 14 gets the sub-ID list with the package ID and old version; its first
                // cell must equal the number of distinct sub IDs, otherwise message 72 is added.
                sSQL                                    = CSQLManager.GetSQL(Modules.CPackage, 14, lcmSearchValues);

                oDsSelect                               = new DataSet();

                oDsSelect                               = oCDBManager.GetData(sSQL);
                
                if (oDsSelect != null && oDsSelect.Tables.Count > 0 && oDsSelect.Tables[0].Rows.Count > 0)
                {
                    if (!oDsSelect.Tables[0].Rows[0][0].ToString().Equals(nCountAdded.ToString()))
                    {
                        isValidated         = false;

                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 72), "", -1, -1, "", FilterType.Main);
                    }
                }
            }

            sPackageUsersRemove = string.Empty;
            nCountRemoved = 0;

            if (oDsInput.Tables.Contains("INPUT_PACKAGE_USERS_REMOVE") && oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows.Count > 0)
            {
                for (int index = 0; index < oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows.Count; index++)
                {
                    // A fresh parameter set is built for each row so its three equality filters
                    // are not combined with those of earlier rows.
                    oDsInParms = new DataSet();
                    CSQLManager.MakeParm(ref oDsInParms, "PACKAGE_ID", DBManager.DataTypes.eNumber, nPackageID.ToString(), DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsInParms, "VERSION_NO", DBManager.DataTypes.eNumber, nPackageVersionNoOld.ToString(), DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsInParms, "PACKAGE_SUB_ID", DBManager.DataTypes.eNumber, oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows[index]["PACKAGE_SUB_ID"].ToString(), DBManager.DBOperators.Equal);
                    // Reads STATUS of the history row for this package, version and sub ID into
                    // nTypePackageUsersHistory.
                    oCDBManager.GetFieldValue("PACKAGE_USERS_HISTORY", "STATUS", ref nTypePackageUsersHistory, oDsInParms);

                    // A history status of 1 blocks the removal: message 79 for Default and 80 for
                    // MinorIterative, each with a detail row numbered by the remove row's
                    // position; any other category only clears isValidated.
                    if (nTypePackageUsersHistory == 1)
                    {
                        isValidated = false;
                        if (Cat == (int)Package.Category.Default)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 79), "", -1, -1, "", FilterType.Main);
                            oCTools.FillProcessDetails(oDtProcessDetails, nProcessID,
                                                       "Validate Package Properties", Objects.CPackage, index + 1, "",
                                                       ReturnCode.Fail, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(),
                                                       (int)ReturnCode.Fail, ErrorType.Critical);
                        }
                        else if (Cat == (int)Package.Category.MinorIterative)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 80), "", -1, -1, "", FilterType.Main);
                            oCTools.FillProcessDetails(oDtProcessDetails, nProcessID,
                                                     "Validate Package Properties",
                                                     Objects.CPackage, index + 1, "",
                                                     ReturnCode.Fail,
                                                     moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(),
                                                     (int)ReturnCode.Fail, ErrorType.Critical);
                        }
                        
                    }
                    else if (nTypePackageUsersHistory == 0 && nStatusOld == 1)
                    {
                        nTypeTransUsersHistory = -1;
                        sProcessDescription = "";
                        lcmSearchValues = new List<string>();

                        oDsSelect = new DataSet();
                        lcmSearchValues.Add(nPackageID.ToString());
                        lcmSearchValues.Add(nPackageVersionNoOld.ToString());
                        lcmSearchValues.Add(oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows[index]["PACKAGE_SUB_ID"].ToString());

                        sSQL = CSQLManager.GetSQL(Modules.CPackage, 40, lcmSearchValues);

                        oDsSelect = oCDBManager.GetData(sSQL);

                        if (oDsSelect != null && oDsSelect.Tables.Count > 0 && oDsSelect.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsSelect.Tables[0].Rows[0]["TYPE"].ToString(), out nTypeTransUsersHistory);
                            sProcessDescription = Convert.ToString(oDsSelect.Tables[0].Rows[0]["LOGIN_NAME"]);
                        }

                        // Removing a Lead needs a replacement: when query 38 returns an empty
                        // table, the request must add at least one Lead, otherwise message 64
                        // names the removed login and a detail row is written.
                        if (nTypeTransUsersHistory == (int)Package.Allocation.Lead)
                        {
                            lcmSearchValues = new List<string>();
                            lcmSearchValues.Add(nPackageID.ToString());
                            lcmSearchValues.Add(nPackageVersionNoOld.ToString());
                            lcmSearchValues.Add(oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows[index]["PACKAGE_SUB_ID"].ToString());
                            lcmSearchValues.Add(((int)Package.Allocation.Lead).ToString());

                            sSQL = CSQLManager.GetSQL(Modules.CPackage, 38, lcmSearchValues);

                            oDsSelect = new DataSet();
                            oDsSelect = oCDBManager.GetData(sSQL);

                            if (oDsSelect != null && oDsSelect.Tables.Count > 0 && oDsSelect.Tables[0].Rows.Count == 0)
                            {
                                if (oDsInput.Tables.Contains("INPUT_PACKAGE_USERS_ADD") && oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows.Count > 0)
                                {
                                    if (oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Select("TYPE = " + (int)Package.Allocation.Lead).Length == 0)
                                    {
                                        isValidated         = false;
                                        lcmOtherInfo        = new List<string>();
                                        lcmOtherInfo.Add(sProcessDescription);
                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 64, lcmOtherInfo), "", -1, -1, "", FilterType.Main);
                                        oCTools.FillProcessDetails(oDtProcessDetails, nProcessID,
                                                     "Validate Package Properties", Objects.CPackage, index + 1, "",
                                                     ReturnCode.Fail, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(),
                                                     (int)ReturnCode.Fail, ErrorType.Critical);
                                    }
                                }
                                else
                                {
                                    isValidated         = false;
                                    lcmOtherInfo        = new List<string>();
                                    lcmOtherInfo.Add(sProcessDescription);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 64, lcmOtherInfo), "", -1, -1, "", FilterType.Main);
                                    oCTools.FillProcessDetails(oDtProcessDetails, nProcessID,
                                                 "Validate Package Properties", Objects.CPackage, index + 1, "",
                                                 ReturnCode.Fail, moBaton.Messages[(moBaton.Messages.Count - 1)].ToString(),
                                                 (int)ReturnCode.Fail, ErrorType.Critical);
                                }
                            }
                            
                        }
                    }

                    // Builds the distinct sub-ID list for removes the same way as for updates;
                    // this runs for every remove row, blocked ones included.
                    if (sPackageUsersRemove.Length == 0)
                    {
                        sPackageUsersRemove         = "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows[index]["PACKAGE_SUB_ID"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                    }
                    else
                    {
                        if (sPackageUsersRemove.Contains("*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows[index]["PACKAGE_SUB_ID"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*"))
                        {
                            continue;//it should not be duplicated
                        }

                        sPackageUsersRemove         += "," + "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows[index]["PACKAGE_SUB_ID"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                    }

                    nCountRemoved++;
                }

                lcmSearchValues                         = null;
                lcmSearchValues                         = new List<string>();
                lcmSearchValues.Add(sPackageUsersRemove);
                lcmSearchValues.Add(nPackageID.ToString());
                lcmSearchValues.Add(nPackageVersionNoOld.ToString());

                // The same query 14 checks the remove list; a first cell other than nCountRemoved
                // gives message 73.
                sSQL                                    = CSQLManager.GetSQL(Modules.CPackage, 14, lcmSearchValues);

                oDsSelect                               = new DataSet();

                oDsSelect                               = oCDBManager.GetData(sSQL);

                if (oDsSelect != null && oDsSelect.Tables.Count > 0 && oDsSelect.Tables[0].Rows.Count > 0)
                {
                    if (!oDsSelect.Tables[0].Rows[0][0].ToString().Equals(nCountRemoved.ToString()))
                    {
                        isValidated         = false;

                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 73), "", -1, -1, "", FilterType.Main);
                    }
                }
            }
            // A package stored with status 1 must still have at least one Lead and one Producer
            // after the replay; a missing Lead returns with message 74 or 75 by category, a
            // missing Producer with message 76.
            if (nStatusOld == 1)
            {
                if (oDtAssigned.Select("TYPE = " + (int)Package.Allocation.Lead).Length == 0)
                {
                    if (Cat == (int)Package.Category.MinorIterative)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 74), "", -1, -1, "", FilterType.Main);
                    }
                    else if (Cat == (int)Package.Category.Default)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 75), "", -1, -1, "", FilterType.Main);
                    }

                    // The return happens for every category, even one for which neither message
                    // above is added.
                    return (Ret_Code);
                }

                if (oDtAssigned.Select("TYPE = " + (int)Package.Allocation.Producer).Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 76), "", -1, -1, "", FilterType.Main);

                    return (Ret_Code);
                }
            }

            // A package stored with status 2 needs only a Producer; messages 77 and 78 follow the
            // category.
            if (nStatusOld == 2)
            {
                if (oDtAssigned.Select("TYPE = " + (int)Package.Allocation.Producer).Length == 0)
                {
                    if (Cat == (int)Package.Category.MinorIterative)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 77), "", -1, -1, "", FilterType.Main);
                    }
                    else if (Cat == (int)Package.Category.Default)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 78), "", -1, -1, "", FilterType.Main);
                    }

                    return (Ret_Code);
                }
            }

            // oDtAssigned and sPackageUsersAdd are reused from here on for trans users.
            oDtAssigned                     = new DataTable();
            sPackageUsersAdd                = string.Empty;

            // get trans users
            lcmSearchValues                         = null;
            lcmSearchValues                         = new List<string>();
            lcmSearchValues.Add(nPackageID.ToString());
            // Query 7 loads the stored trans users of the package; FilterFields also adds
            // nProcessID as a PROCESS_ID column on every fetched row.
            sSQL                                    = CSQLManager.GetSQL(Modules.CPackage, 7, lcmSearchValues);
            sSQL                                    = CSQLManager.FilterFields(sSQL, "LOGIN_NAME,TYPE," + nProcessID + " AS PROCESS_ID");
            oDsSelect                               = new DataSet();
            oDsSelect                               = oCDBManager.GetData(sSQL);
            oDtAssigned                             = oDsSelect.Tables[0].Copy();
            // Keyed on (LOGIN_NAME, TYPE) so the merges below overwrite matching rows instead of
            // duplicating them.
            oDtAssigned.PrimaryKey                  = new DataColumn[] { oDtAssigned.Columns["LOGIN_NAME"], oDtAssigned.Columns["TYPE"] };

            // remove trans users
            if (oDsInput.Tables.Contains("INPUT_TRANS_USERS_REMOVE") && oDsInput.Tables["INPUT_TRANS_USERS_REMOVE"].Rows.Count > 0)
            {
                for (int index = 0; index < oDsInput.Tables["INPUT_TRANS_USERS_REMOVE"].Rows.Count; index++)
                {
                    DrRemovedPackageUsers       = null;
                    // Trans-user removes match on LOGIN_NAME alone, whatever the TYPE, and remove
                    // the first match; the name goes through CompileSQL before entering the quoted
                    // filter.
                    DrRemovedPackageUsers       = oDtAssigned.Select("LOGIN_NAME = " + "'" + oCTools.CompileSQL(oDsInput.Tables["INPUT_TRANS_USERS_REMOVE"].Rows[index]["LOGIN_NAME"].ToString()) + "'");

                    if (DrRemovedPackageUsers != null && DrRemovedPackageUsers.Length > 0)
                    {
                        oDtAssigned.Rows.Remove(DrRemovedPackageUsers[0]);
                    }
                }
            }

            // add trans users
            if (oDsInput.Tables.Contains("INPUT_TRANS_USERS_ADD") && oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows.Count > 0)
            {
                // DataTable.Merge matches incoming rows on the primary key, updating existing rows
                // and appending new ones.
                oDtAssigned.Merge(oDsInput.Tables["INPUT_TRANS_USERS_ADD"]);
            }

            // add trans users
            if (oDsInput.Tables.Contains("INPUT_TRANS_USERS") && oDsInput.Tables["INPUT_TRANS_USERS"].Rows.Count > 0)
            {
                oDtAssigned.Merge(oDsInput.Tables["INPUT_TRANS_USERS"]);
            }

            // Commits the trans-user removes and merges before the duplicate checks below read
            // oDtAssigned.
            oDtAssigned.AcceptChanges();

            // check whether user is valid user or not
            if (oDsInput.Tables.Contains("INPUT_TRANS_USERS") && oDsInput.Tables["INPUT_TRANS_USERS"].Rows.Count > 0)
            {
                for (int index = 0; index < oDsInput.Tables["INPUT_TRANS_USERS"].Rows.Count; index++)
                {
                    //check whether user is valid user or not
                    if (!objUtil.IsValidUser(oDsInput.Tables["INPUT_TRANS_USERS"].Rows[index]["LOGIN_NAME"].ToString().Trim()))
                    {
                        if (moBaton.Messages.MessageDetails.Exists(x => x.ProcessDesc == "IsValidUser"))
                        {
                            moBaton.Messages.Remove(moBaton.Messages[(moBaton.Messages.Count-1)]);
                        }

                        if (sError.Length == 0)
                        {
                            sError = "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS"].Rows[index]["LOGIN_NAME"].ToString().Trim() + "*_ZENDAVO_SINGLE_QUOTES_*";
                        }
                        else
                        {
                            // The same invalid name appearing twice adds message 76 at once,
                            // provided no duplicate-or-invalid message has been added yet.
                            if (sError.Contains("*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS"].Rows[index]["LOGIN_NAME"].ToString().Trim() + "*_ZENDAVO_SINGLE_QUOTES_*")
                                    && !bAlreadyAppendedErrorComments)
                            {
                                isValidated = false;
                                bAlreadyAppendedErrorComments = true;

                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CTransmittal, 76), "", -1, -1, "", FilterType.Main);
                            }
                            else if (!sError.Contains("*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS"].Rows[index]["LOGIN_NAME"].ToString().Trim() + "*_ZENDAVO_SINGLE_QUOTES_*"))
                            {
                                sError = sError + "," + "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS"].Rows[index]["LOGIN_NAME"].ToString().Trim() + "*_ZENDAVO_SINGLE_QUOTES_*";
                            }
                        }
                    }
                    else
                    {
                        // Valid names go into sPackageUsersAdd untrimmed; a name seen again adds
                        // message 58 unless a duplicate-or-invalid message was already added.
                        if (sPackageUsersAdd.Length == 0)
                        {
                            sPackageUsersAdd            = "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS"].Rows[index]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                        }
                        else
                        {
                            if (sPackageUsersAdd.Contains("*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS"].Rows[index]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*")
                                && !bAlreadyAppendedErrorComments)
                            {
                                isValidated = false;
                                bAlreadyAppendedErrorComments = true;

                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CTransmittal, 58), "", -1, -1, "", FilterType.Main);
                            }
                            else if (!sPackageUsersAdd.Contains("*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS"].Rows[index]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*"))
                            {
                                sPackageUsersAdd = sPackageUsersAdd + "," + "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS"].Rows[index]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                            }
                        }
                    }
                }
            }

            // check whether user is valid user or not
            if (oDsInput.Tables.Contains("INPUT_TRANS_USERS_ADD") && oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows.Count > 0)
            {
                // lstUsers is rebuilt from INPUT_TRANS_USERS_ADD alone and checked against the
                // order's resources after the loop.
                lstUsers = new List<string>();
                for (int index = 0; index < oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows.Count; index++)
                {
                    lstUsers.Add(oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString());
                    //check whether user is valid user or not
                    if (!objUtil.IsValidUser(oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString().Trim()))
                    {
                        if (moBaton.Messages.MessageDetails.Exists(x => x.ProcessDesc == "IsValidUser"))
                        {
                            moBaton.Messages.Remove(moBaton.Messages[(moBaton.Messages.Count - 1)]);
                        }

                        if (sError.Length == 0)
                        {
                            sError = "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString().Trim() + "*_ZENDAVO_SINGLE_QUOTES_*";
                        }
                        else
                        {
                            if (sError.Contains("*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString().Trim() + "*_ZENDAVO_SINGLE_QUOTES_*")
                                    && !bAlreadyAppendedErrorComments)
                            {
                                isValidated = false;
                                bAlreadyAppendedErrorComments = true;

                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CTransmittal, 76), "", -1, -1, "", FilterType.Main);
                            }
                            else if (!sError.Contains("*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString().Trim() + "*_ZENDAVO_SINGLE_QUOTES_*"))
                            {
                                sError = sError + "," + "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString().Trim() + "*_ZENDAVO_SINGLE_QUOTES_*";
                            }
                        }
                    }
                    else
                    {
                        if (sPackageUsersAdd.Length == 0)
                        {
                            sPackageUsersAdd = "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                        }
                        else
                        {
                            if (sPackageUsersAdd.Contains("*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*")
                                && !bAlreadyAppendedErrorComments)
                            {
                                isValidated = false;
                                bAlreadyAppendedErrorComments = true;

                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CTransmittal, 58), "", -1, -1, "", FilterType.Main);
                            }
                            else if (!sPackageUsersAdd.Contains("*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*"))
                            {
                                sPackageUsersAdd = sPackageUsersAdd + "," + "*_ZENDAVO_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[index]["LOGIN_NAME"].ToString() + "*_ZENDAVO_SINGLE_QUOTES_*";
                            }
                        }
                    }
                }

                if (lstUsers != null && lstUsers.Count > 0 && nProjID > 0)
                {
                    if (!new CProjects(ref moBaton).IsProjectResource(lstUsers, nProjID))
                    {
                        isValidated = false;
                    }
                }
            }

            // Invalid names that were never repeated are reported here with one message 76, unless
            // an earlier 58 or 76 was already added.
            if (sError.Length > 0 && !bAlreadyAppendedErrorComments)
            {
                isValidated = false;
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CTransmittal, 76), "", -1, -1, "", FilterType.Main);
            }

            DataRow[] rows = null;
            //validate user duplication in trans users
            rows = oDtAssigned.Select("TYPE =  " + (int)Transmittal.Allocation.Lead + " OR  TYPE =  " + (int)Transmittal.Allocation.Reviewer);
            if (rows.Length > 0)
            {
                DataSet ds = new DataSet();
                // Merging the selected rows into a new DataSet yields a table of just those rows,
                // whose distinct LOGIN_NAME count can be compared with its row count.
                ds.Merge(rows);
                oDtLoginName = new DataTable();
                oDtLoginName = ds.Tables[0].Copy();
                DataTable data = new DataTable();

                if (oDtLoginName.DefaultView.ToTable(true, new string[] { "LOGIN_NAME" }).Rows.Count != oDtLoginName.Rows.Count && !bAlreadyAppendedErrorComments)
                {
                    isValidated = false;
                    bAlreadyAppendedErrorComments = true;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CTransmittal, 58), "", -1, -1, "", FilterType.Main);
                }
            }

            rows = null;
            // The same distinct-name test, on rows whose TYPE equals Package.Allocation.Lead.
            rows = oDtAssigned.Select("TYPE = " + (int)Package.Allocation.Lead);
            if (rows.Length > 0)
            {
                DataSet ds = new DataSet();
                ds.Merge(rows);
                oDtLoginName = new DataTable();
                oDtLoginName = ds.Tables[0].Copy();
                DataTable data = new DataTable();

                if (oDtLoginName.DefaultView.ToTable(true, new string[] { "LOGIN_NAME" }).Rows.Count != oDtLoginName.Rows.Count && !bAlreadyAppendedErrorComments)
                {
                    isValidated = false;
                    bAlreadyAppendedErrorComments = true;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CTransmittal, 58), "", -1, -1, "", FilterType.Main);
                }
            }

            // Detail rows recorded above go back to the caller inside oDsInput: merged into an
            // existing PROCESS_DETAILS table, or attached as that table when none exists.
            if (oDtProcessDetails != null && oDtProcessDetails.Rows.Count > 0)
            {
                oDtProcessDetails.TableName         = "PROCESS_DETAILS";

                if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    oDsInput.Tables["PROCESS_DETAILS"].Merge(oDtProcessDetails);
                }
                else
                {
                    // Once added, the table belongs to oDsInput; clearing the local reference in
                    // finally does not remove it.
                    oDsInput.Tables.Add(oDtProcessDetails);
                }
            }

            // Reached only when no hard check returned; any soft failure leaves Ret_Code at Fail.
            if (isValidated)
            {
                Ret_Code = ReturnCode.Success;
            }
        }
        catch (Exception e)
        {
            // Any exception from the lookups or conversions ends here; its text fills message 1
            // and the method returns Fail.
            lcmOtherInfo = null;
            lcmOtherInfo = new List<string>();
            lcmOtherInfo.Add(e.Message);

            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CPackage, 1, lcmOtherInfo),
                                 "", -1, -1, "", FilterType.Main);
        }
        finally
        {
            // Diagnostic Information - End
            oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.End);

            // Release objects
            oDiagnostics                            = null;
            // Clearing locals only drops references; what was written to moBaton and oDsInput
            // stays there.
            oCDBManager                             = null;
            oCTools                                 = null;
            oDsInParms                              = null;
            oDsSelect                               = null;
            lcmOtherInfo                            = null;
            lcmSearchValues                         = null;
            oDtProcessDetails                       = null;
            oDtLoginName                            = null;
            oDtAssigned                             = null;
            DrRemovedPackageUsers = null;
            DrProcessDetails                        = null;
        }

        // Single exit for the normal and exception paths; early returns inside try leave directly,
        // still running finally first.
        return (Ret_Code);
    }
    }
}
