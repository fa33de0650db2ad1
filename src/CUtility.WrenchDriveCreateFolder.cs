/*
 * Creates a folder on a shared drive for a genealogy key and an optional order, then records how
 * its path was built and grants Windows users access to it. WrenchDriveCreateFolder reads the
 * drive header, the system options and the genealogy hierarchy in one batch. It appends one path
 * segment per FOLDER_CREATION_LOGIC row, using hierarchy codes or descriptions or custom strings,
 * and checks that the result stays under the configured root. For a new folder it may build a log
 * dataset from GetSchemaWrenchDriveLogCreation's schema and hand it to WrenchDriveLogCreation. It
 * then applies folder permissions for staff returned by security queries.
 * ValidateWrenchDriveLogCreation and ValidateDataWrenchDriveLogCreation check such a log dataset's
 * shape and confirm that its genealogy and order rows exist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Wrench Drive

        /// <summary>
        /// WrenchDriveCreateFolder
        /// </summary>
        /// <param name="oDsInput">
        /// INPUT_MAIN - PROCESS_ID, ORDER_ID, GENO_KEY  -- oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"]
        /// FOLDER_CREATION_LOGIC - PATH_NODE_TYPE, PATH_NODE_FIELD_NAME, CUSTOM_CHAR_VALUE
        /// </param>
        /// <returns>Returns
        /// 1. Success - ReturnCode.Success
        /// 2. Failure - ReturnCode.Failure</returns>
        public CEnumerator.ReturnCode WrenchDriveCreateFolder(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CDBManager oDB = null;

            // Starts as Failure, so any exit before the Success assignments below reports failure,
            // including the caught exception.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;

            #region Used Variables

            DataSet oDsGen = new DataSet();

            DataSet oDsWDriveCls = new DataSet();
            DataSet oDsWDriveApplySec = new DataSet();

            DataSet oDsExist = new DataSet();

            DataRow[] oDrNodes = null;
            DataRow oDr = null;

            DataTable oDt = null;

            List<string> oMsgs = null;
            List<string> oParms = null;

            List<string> aListSQL = new List<string>();

            string sPathLocation = string.Empty;
            string sRootPath = string.Empty;
            string sPathToBeDisplayed = string.Empty;
            string sBasePath = string.Empty;

            string sWrenchDriveLetter = string.Empty;

            int iGENOKey = -1;
            int iPathNodeType = -1;
            int iPathCreationType = -1;

            int iOrderId = -1;
            int iDispStyle = -1;

            #endregion

            try
            {
                // Diagnosis begins here
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region Validations

                // Validation writes its own messages to the baton, so this exit adds none.
                if (this.ValidateWrenchDriveCreateFolder(oDsInput) != CEnumerator.ReturnCode.ValidationSuccess)
                    return eRetVal;

                #endregion

                // Data Layer
                oDB = new CDBManager(ref this.moBaton);

                // TryParse leaves 0 on unparsable text, so a blank ORDER_ID yields 0 and takes the
                // no-order branches below, the same as a non-positive id.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGENOKey);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                #region Get Data from Table

                aListSQL = new List<string>();

                oParms = new List<string>();

                //WRENCH_DRIVE_HEADER
                oParms.Add(this.moBaton.iServerId.ToString());
                // The three statements go to one GetData call, and the code expects the result
                // tables in this order: 0 is the drive header, 1 is the system options and 2 is
                // the genealogy hierarchy.
                aListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.SYS, (int)CEnumerator.SQL.SYS.Wrench_Drive_Header, oParms));

                //SYSTEM_OPTION
                oParms = new List<string>();
                // With an order, the option query gets the order id and the Wo display style.
                // Without one it gets "-1" and the Lot style. The same choice is written to
                // CONFIG_TYPE further down.
                if (iOrderId > 0)
                {
                    oParms.Add("=");
                    oParms.Add(iOrderId.ToString());
                    oParms.Add(((int)CEnumerator.DisplayStyle.Wo).ToString());
                }
                else
                {
                    oParms.Add("=");
                    oParms.Add("-1");
                    oParms.Add(((int)CEnumerator.DisplayStyle.Lot).ToString());
                }
                // FilterFields limits the option query to the three columns read below.
                aListSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.UTL, (int)CEnumerator.SQL.UTL.System_Option_Code, oParms), "ROOT_PATH,PATH_CREATION_TYPE,GEN_DISP_STYLE"));

                // GENEOLOGY
                oParms = new List<string>();
                oParms.Add(iGENOKey.ToString());
                aListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.SYS, (int)CEnumerator.SQL.SYS.Parent_Genealogy_Order_Display, oParms));

                // The false argument is passed the same way to the later security query.
                oDsExist = oDB.GetData(aListSQL, false);

                #endregion

                // Needs a header row and an option row. If either is missing, nothing is created,
                // no message is added here, and the method returns Failure.
                if (oDsExist != null && oDsExist.Tables.Count > 1 && 
                    oDsExist.Tables[0].Rows.Count > 0 && oDsExist.Tables[1].Rows.Count > 0)
                {
                    #region General Info

                    // The shared path is the network location that stands behind the drive letter.
                    // The root path is read next from the options.
                    sPathLocation = oDsExist.Tables[0].Rows[0]["WRENCH_DRIVE_SHARED_PATH"].ToString();
                    sWrenchDriveLetter = oDsExist.Tables[0].Rows[0]["WRENCH_DRIVE_LETTER"].ToString();

                    sRootPath = oDsExist.Tables[1].Rows[0]["ROOT_PATH"].ToString();
                    int.TryParse(oDsExist.Tables[1].Rows[0]["PATH_CREATION_TYPE"].ToString(), out iPathCreationType);
                    // Creation type 0 takes the display style from the system options, and type 1
                    // takes it from the caller's first input table. For any other value iDispStyle
                    // stays -1, so dynamic nodes add no segment.
                    if (iPathCreationType == 0)
                    {
                        int.TryParse(oDsExist.Tables[1].Rows[0]["GEN_DISP_STYLE"].ToString(), out iDispStyle);
                    }
                    else if (iPathCreationType == 1)
                    {
                        int.TryParse(oDsInput.Tables[0].Rows[0]["GEN_DISP_STYLE"].ToString(), out iDispStyle);
                    }

                    // CONFIG_TYPE is added to the caller's table when absent, so the input dataset
                    // is changed in place and later merged into the log dataset.
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("CONFIG_TYPE"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("CONFIG_TYPE", typeof(int));
                    }

                    if (iOrderId > 0)
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONFIG_TYPE"] = (int)CEnumerator.DisplayStyle.Wo;
                    else
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["CONFIG_TYPE"] = (int)CEnumerator.DisplayStyle.Lot;

                    #endregion

                    //Root Drive and Path should not be null... else exit application
                    if (sRootPath.Trim().Length > 0 && sPathLocation.Trim().Length > 0)
                    {
                        // Hierachy is not yet set up
                        if (oDsExist.Tables[2].Rows.Count <= 0)
                        {
                            // When the hierarchy query returns no rows, a resolvable message is
                            // recorded and Failure is returned before any folder is touched.
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GEN,
                                    (int)CEnumerator.Messages.Hierarchy_Not_Yet_Set_Up), "",
                                    -1, -1, "", (int)CEnumerator.MsgCodeCategoryType.General, null,
                                    CEnumerator.MessageType.Resolvable, null, CEnumerator.ReturnCode.Failure, null);
                            return eRetVal;
                        }

                        // The displayed path keeps the drive letter form, such as "W:\Jobs", while
                        // sPathLocation becomes the shared network form used on disk.
                        sPathToBeDisplayed = sRootPath;

                        #region Build Path Location

                        // Example: drive letter "W" and root "W:\Jobs" give the letter "W:". Every
                        // "W:" in the root is removed, leaving "\Jobs".
                        if (sRootPath.Contains(sWrenchDriveLetter))
                        {
                            sWrenchDriveLetter += ":";
                            sRootPath = sRootPath.Replace(sWrenchDriveLetter, "");
                        }

                        // The two parts are joined without a separator, so the root must start
                        // with one. With shared path "\\srv\wd" this gives "\\srv\wd\Jobs".
                        // sBasePath keeps this value for the containment check.
                        sPathLocation = sPathLocation + sRootPath;
                        sBasePath = sPathLocation;

                        // PATH_NODE_VALUE records each row's resolved segment for the log. Rows
                        // that add no segment keep a null value.
                        if (!oDsInput.Tables["FOLDER_CREATION_LOGIC"].Columns.Contains("PATH_NODE_VALUE"))
                        {
                            oDsInput.Tables["FOLDER_CREATION_LOGIC"].Columns.Add("PATH_NODE_VALUE", typeof(string));
                        }

                        #region Fectch data from LEVEL and Build the Path Location

                        // Rows are applied in table order, so row order decides folder nesting.
                        // Node types other than Dynamic and Custom add nothing.
                        for (int iCtr = 0; iCtr < oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows.Count; iCtr++)
                        {
                            int.TryParse(oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["PATH_NODE_TYPE"].ToString(), out iPathNodeType);
                            switch (iPathNodeType)
                            {
                                // Dynamically Generated
                                // Select Node Code/Description
                                // Always Generated
                                case (int)CEnumerator.NodeType.Dynamic:
                                    // Finds the hierarchy level whose LEVEL_FIELD matches the
                                    // row's field name. When several match, only the first row is
                                    // used.
                                    oDrNodes = oDsExist.Tables[2].Select("LEVEL_FIELD ='" +
                                                    oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["PATH_NODE_FIELD_NAME"].ToString() + "'");

                                    // A field with no hierarchy match is skipped without a segment
                                    // or a message, and the path continues with the next row.
                                    if (oDrNodes.Length <= 0)
                                        continue;

                                    // 0 - Code
                                    // 1 - Description
                                    if (iDispStyle == 0)
                                    {
                                        // Example: level code "C100" turns "\\srv\wd\Jobs" into
                                        // "\\srv\wd\Jobs\C100" and the displayed path into
                                        // "W:\Jobs\C100".
                                        sPathLocation += @"\" + oDrNodes[0]["LEVEL_CODE"].ToString();
                                        sPathToBeDisplayed += @"\" + oDrNodes[0]["LEVEL_CODE"].ToString();
                                        oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["PATH_NODE_VALUE"] = oDrNodes[0]["LEVEL_CODE"].ToString();
                                    }
                                    else if (iDispStyle == 1)
                                    {
                                        sPathLocation += @"\" + oDrNodes[0]["LEVEL_DESCRIPTION"].ToString();
                                        sPathToBeDisplayed += @"\" + oDrNodes[0]["LEVEL_DESCRIPTION"].ToString();
                                        oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["PATH_NODE_VALUE"] = oDrNodes[0]["LEVEL_DESCRIPTION"].ToString();
                                    }
                                    break;
                                // Custom String
                                // Set PathLocation - If the CustomString is not empty
                                case (int)CEnumerator.NodeType.Custom:
                                    // Blank or whitespace-only custom values are skipped. Others
                                    // are trimmed, so " Rev1 " adds "\Rev1".
                                    if (oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["CUSTOM_CHAR_VALUE"].ToString().Trim().Length > 0)
                                    {
                                        sPathLocation += @"\" + oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["CUSTOM_CHAR_VALUE"].ToString().Trim();
                                        sPathToBeDisplayed += @"\" + oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["CUSTOM_CHAR_VALUE"].ToString().Trim();
                                        oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["PATH_NODE_VALUE"] = oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["CUSTOM_CHAR_VALUE"].ToString().Trim();
                                    }
                                    break;
                            }
                        }

                        #endregion

                        #endregion

                        // Custom values or level names containing ".." could climb above the root.
                        // This check resolves both paths first. The exception is caught below and
                        // turns into an Exception_Occurred message and a Failure result.
                        if (!IsPathWithinFolder(sBasePath, sPathLocation))
                        {
                            throw new ArgumentException("The folder path must stay within the root path.");
                        }

                        #region Create Folder and Windows Security Level

                        // Logging and security run only when the folder is newly created. An
                        // existing folder only gets its PATH reported back.
                        if (!System.IO.Directory.Exists(sPathLocation))
                        {
                            System.IO.Directory.CreateDirectory(sPathLocation);

                            if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PATH"))
                            {
                                oDsInput.Tables["INPUT_MAIN"].Columns.Add("PATH", typeof(string));
                            }
                            // The caller reads the drive-letter form of the path back from
                            // INPUT_MAIN.PATH.
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["PATH"] =  sPathToBeDisplayed;

                            // 0 - Automatic
                            // 1 - Manually
                            if (iPathCreationType == 0)
                            {
                                #region Log the Drive Path Creation

                                oDsGen = GetSchemaWrenchDriveLogCreation();

                                // INPUT_MAIN carries PROCESS_ID as its primary key, so Merge
                                // matches rows by that key. Input columns not in the schema, such
                                // as GEN_DISP_STYLE, are added by Merge's default schema handling.
                                oDsGen.Tables["INPUT_MAIN"].Merge(oDsInput.Tables["INPUT_MAIN"]);

                                for (int iCtr = 0; iCtr < oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows.Count; iCtr++)
                                {
                                    int.TryParse(oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["PATH_NODE_TYPE"].ToString(), out iPathNodeType);
                                    oDr = null;
                                    oDr = oDsGen.Tables["WRENCH_DRIVE_PATH_LOG_DET"].NewRow();
                                    // Every detail row uses PROCESS_ID 1 whatever the input's
                                    // PROCESS_ID is. One row is written per creation rule,
                                    // including rules that produced no segment.
                                    oDr["PROCESS_ID"] = 1;
                                    oDr["PATH_NODE_TYPE"] = iPathNodeType;
                                    oDr["PATH_NODE_FIELD_NAME"] = oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["PATH_NODE_FIELD_NAME"];
                                    oDr["PATH_NODE_FIELD_VALUE"] = oDsInput.Tables["FOLDER_CREATION_LOGIC"].Rows[iCtr]["PATH_NODE_VALUE"];
                                    oDsGen.Tables["WRENCH_DRIVE_PATH_LOG_DET"].Rows.Add(oDr);
                                }

                                // Rows are marked unchanged before the dataset is handed on.
                                oDsGen.AcceptChanges();

                                eRetVal = this.WrenchDriveLogCreation(oDsGen);

                                #endregion
                            }

                            #region Apply Windows Security to Directory

                            // The security queries and grants run for each newly created folder,
                            // whether or not a log was written.
                            oDsWDriveApplySec = GetSchemaApplyWindowsSecurityToDirectory();

                            // The order branch passes the order id as a fourth parameter and uses
                            // the order-specific queries. Both branches ask for the
                            // CAN_VIEW_WORK_IN_PROGRESS flag with value "1".
                            if (iOrderId > 0)
                            {
                                aListSQL = new List<string>();

                                #region Account Manager
                                oParms = new List<string>();
                                oParms.Add(iGENOKey.ToString());
                                oParms.Add("CAN_VIEW_WORK_IN_PROGRESS");
                                oParms.Add("1");
                                oParms.Add(iOrderId.ToString());
                                aListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEC, (int)CEnumerator.SQL.SEC.Account_Manager_By_Geno, oParms));
                                #endregion

                                #region Production and Quality Assurance
                                oParms = new List<string>();
                                oParms.Add(iGENOKey.ToString());
                                oParms.Add("CAN_VIEW_WORK_IN_PROGRESS");
                                oParms.Add("1");
                                oParms.Add(iOrderId.ToString());
                                aListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEC, (int)CEnumerator.SQL.SEC.Production_QA_By_Geno_Order, oParms));
                                #endregion
                            }
                            else
                            {
                                // Without an order, the genealogy-only query variants are used.
                                aListSQL = new List<string>();

                                #region Account Manager
                                oParms = new List<string>();
                                oParms.Add(iGENOKey.ToString());
                                oParms.Add("CAN_VIEW_WORK_IN_PROGRESS");
                                oParms.Add("1");
                                aListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEC, (int)CEnumerator.SQL.SEC.Account_Manager_By_Geno_New, oParms));
                                #endregion

                                #region Production and Quality Assurance
                                oParms = new List<string>();
                                oParms.Add(iGENOKey.ToString());
                                oParms.Add("CAN_VIEW_WORK_IN_PROGRESS");
                                oParms.Add("1");
                                aListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.SEC, (int)CEnumerator.SQL.SEC.Production_QA_By_Geno, oParms));
                                #endregion
                            }

                            // Both branches add two statements, so this always runs here.
                            if (aListSQL.Count > 0)
                            {
                                oDsWDriveCls = oDB.GetData(aListSQL, false);
                            }

                            // The second operand tests the production and QA result. So this block
                            // runs only when at least one of the two staff queries returns rows.
                            if (oDsWDriveCls != null && oDsWDriveCls.Tables.Count > 1 &&
                                (oDsWDriveCls.Tables[0].Rows.Count > 0 || oDsWDriveCls.Tables[1].Rows.Count > 0))
                            {
                                // The two staff results are merged into one table by appending
                                // rows, so a user returned by both queries gets two grant rows.
                                oDt = new DataTable();
                                for (int iCtr = 0; iCtr < oDsWDriveCls.Tables.Count; iCtr++)
                                {
                                    oDt.Merge(oDsWDriveCls.Tables[iCtr]);
                                }

                                oDr = null;
                                // A single directory row names the network path, not the
                                // drive-letter form.
                                oDr = oDsWDriveApplySec.Tables["INPUT_DIRECTORY"].NewRow();
                                oDr["PROCESS_ID"] = 1;
                                oDr["DIRECTORY_PATH"] = sPathLocation;
                                oDsWDriveApplySec.Tables["INPUT_DIRECTORY"].Rows.Add(oDr);

                                // Each merged row becomes one grant with WINDOWS_RIGHT 1 and
                                // ACCESS_TYPE 0, keyed by that row's WINDOWS_USER_NAME.
                                for (int iCtr = 0; iCtr < oDt.Rows.Count; iCtr++)
                                {
                                    oDr = null;
                                    oDr = oDsWDriveApplySec.Tables["INPUT_USER_SECURITY"].NewRow();
                                    oDr["PROCESS_ID"] = 1;
                                    oDr["WINDOWS_USER_NAME"] = oDt.Rows[iCtr]["WINDOWS_USER_NAME"].ToString();
                                    oDr["WINDOWS_RIGHT"] = 1;
                                    oDr["ACCESS_TYPE"] = 0;
                                    oDsWDriveApplySec.Tables["INPUT_USER_SECURITY"].Rows.Add(oDr);
                                }

                                oDsWDriveApplySec.AcceptChanges();

                                // The grant result is held in eRetVal only until the Success
                                // assignment after this block.
                                eRetVal = this.ApplyWindowsSecurityToDirectory(oDsWDriveApplySec);
                            }

                            #endregion

                        }
                        else
                        {
                            // An existing folder is left as it is. Only the displayed path is
                            // reported, and no log or permissions are written.
                            if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PATH"))
                            {
                                oDsInput.Tables["INPUT_MAIN"].Columns.Add("PATH", typeof(string));
                            }
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["PATH"] = sPathToBeDisplayed;
                        }

                        #endregion
                    }
                    else
                    {
                        // An empty root path or shared path is treated as nothing to create, and
                        // the method returns Success without touching the disk.
                        eRetVal = CEnumerator.ReturnCode.Success;

                        return eRetVal;
                    }

                    // Reached after the folder was created or found without an exception, and it
                    // sets the result regardless of the log and security calls above.
                    eRetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                // Any exception, including the containment check's, is recorded as a resolvable
                // message. The method then returns the Failure value still held.
                oMsgs = new List<string>();
                oMsgs.Add(exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTL,
                        (int)CEnumerator.Messages.Exception_Occurred, oMsgs),
                        "", -1, -1, "", (int)CEnumerator.MsgCodeCategoryType.General, null,
                        CEnumerator.MessageType.Resolvable, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Diagnosis ends here
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                // free-up resources
                oDiag = null;
                oDB = null;
                oDsExist = new DataSet();
                oDsGen = new DataSet();
                oDsWDriveCls = new DataSet();
                oMsgs = null;
                oParms = null;
                sPathLocation = string.Empty;
                sRootPath = string.Empty;
                oDrNodes = null;
                oDr = null;

                aListSQL = null;
                oDsWDriveApplySec = null;
                oDsWDriveCls = null;
                oDt = null;
                oDsGen = null;
            }

            // Returns Success, or Failure with the reason in moBaton.Messages.
            return eRetVal;
        }

        /// <summary>
        /// Resolves both paths with GetFullPath, so "." and ".." segments are collapsed before
        /// comparing. Example: base "\\srv\wd\Jobs" and path "\\srv\wd\Jobs\..\Other" resolve to
        /// "\\srv\wd\Other\", which fails. A path equal to the base, where no segments were added,
        /// passes.
        /// </summary>
        private static bool IsPathWithinFolder(string sBase, string sPath)
        {
            // A single trailing separator (the one GetFullPath gives, a backslash on Windows) is appended after trimming any trailing separators, so
            // that a base of "\\srv\share\Root" does not accept the sibling "\\srv\share\Root2\x".
            // Without it the plain prefix test would pass for that sibling.
            string sFullBase = System.IO.Path.GetFullPath(sBase).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            string sFullPath = System.IO.Path.GetFullPath(sPath).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
            // The comparison ignores case, so "\\SRV\WD\JOBS\A\" is accepted under base
            // "\\srv\wd\Jobs\".
            return sFullPath.StartsWith(sFullBase, StringComparison.OrdinalIgnoreCase);
        }

        #region Schema

        /// <summary>
        /// Builds the empty log dataset that WrenchDriveCreateFolder fills. Exceptions are not
        /// caught here and reach the caller.
        /// </summary>
        public DataSet GetSchemaWrenchDriveLogCreation()
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);

            DataTable oDt = null;
            DataSet oDs = null;

            try
            {
                // Diagnosis begins here
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // CTools.AddInputDataColumn creates each typed column, and the boolean flag is
                // passed per column.
                CTools oCls = new CTools(ref this.moBaton);
                oDs = new DataSet();

                #region Table: INPUT_MAIN

                // INPUT_MAIN holds one header row per process, keyed by PROCESS_ID.
                oDt = new DataTable();
                oDt.TableName = "INPUT_MAIN";

                oCls.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DBInt, true);
                oCls.AddInputDataColumn(ref oDt, "ORDER_ID", CEnumerator.DBManager.DataTypes.DBInt, true);
                oCls.AddInputDataColumn(ref oDt, "GENO_KEY", CEnumerator.DBManager.DataTypes.DBInt, false);
                // PATH and CONFIG_TYPE appear as optional in the schema, but the data validation
                // rejects null values for both. The numbers are typed as WrenchDriveCreateFolder's input (and its CONFIG_TYPE) has them, whose INPUT_MAIN is merged in.
                oCls.AddInputDataColumn(ref oDt, "PATH", CEnumerator.DBManager.DataTypes.dtNVarChar, false);                
                oCls.AddInputDataColumn(ref oDt, "CONFIG_TYPE", CEnumerator.DBManager.DataTypes.DBInt, false);
                oDs.Tables.Add(oDt);


                #endregion

                #region Table: WRENCH_DRIVE_PATH_LOG_DET
                // WRENCH_DRIVE_PATH_LOG_DET holds one row per path-building rule, with the field
                // name and the resolved segment value.
                oDt = new DataTable();

                oDt.TableName = "WRENCH_DRIVE_PATH_LOG_DET";

                // PROCESS_ID and PATH_NODE_TYPE are typed as character here, while the caller
                // assigns ints to them.
                oCls.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.dtCharacter, false);
                oCls.AddInputDataColumn(ref oDt, "PATH_NODE_TYPE", CEnumerator.DBManager.DataTypes.dtCharacter, false);
                oCls.AddInputDataColumn(ref oDt, "PATH_NODE_FIELD_NAME", CEnumerator.DBManager.DataTypes.dtNVarChar, true);
                oCls.AddInputDataColumn(ref oDt, "PATH_NODE_FIELD_VALUE", CEnumerator.DBManager.DataTypes.dtNVarChar, true);
                oDs.Tables.Add(oDt);
                #endregion

                // The key makes the later Merge update matching PROCESS_ID rows instead of only
                // appending them.
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // Diagnosis ends here
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                // free-up resources
                oDiag = null;
                oDt = null;
            }

            // The finally block clears oDt only, so the built dataset is still returned.
            return oDs;
        }

        #endregion

        #region Validations
        /// <summary>
        /// ValidateDataWrenchDriveLogCreation
        /// </summary>
        /// <param name="oDsInput">
        /// INPUT_MAIN - PROCESS_ID, ORDER_ID, GENO_KEY, PATH, CONFIG_TYPE
        /// WRENCH_DRIVE_PATH_LOG_DET - PROCESS_ID, PATH_NODE_TYPE, PATH_NODE_FIELD_NAME, PATH_NODE_FIELD_VALUE
        /// </param>
        /// <returns>Returns
        /// 1. Success - ReturnCode.ValidationSuccess
        /// 2. Failure - ReturnCode.Failure</returns>
        private CEnumerator.ReturnCode ValidateDataWrenchDriveLogCreation(DataSet oDsInput)
        {
            // Validates the log dataset's two tables against their expected columns and non-null
            // rules. Returns ValidationSuccess only when both checks pass.
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);

            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;

            string sTableName = string.Empty;
            string sColumnFilter = string.Empty;
            string sNonNullableFilter = string.Empty;

            List<CMessage> oMessages = null;
            List<string> oMsgs = null;

            bool bInputHasNoError = false;
            bool bInputHasNoError2 = false;

            try
            {
                // Diagnosis begins here
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region DataSet Validation
                // A null dataset records No_DataSet and returns Failure.
                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();

                    // An empty dataset records a message but still goes on to the table checks,
                    // which add their own messages to oMessages.
                    if (oDsInput.Tables.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTL,
                                (int)CEnumerator.Messages.No_DataSet_Configuration), "",
                                -1, -1, "", (int)CEnumerator.MsgCodeCategoryType.General, null,
                                CEnumerator.MessageType.Resolvable, null, CEnumerator.ReturnCode.Failure, null);
                    }

                    CTools oCls = new CTools(ref this.moBaton);

                    #region Input Table
                    sTableName = "INPUT_MAIN";
                    sColumnFilter = "PROCESS_ID,ORDER_ID,GENO_KEY,PATH,CONFIG_TYPE";
                    sNonNullableFilter = "PROCESS_ID,GENO_KEY,PATH,CONFIG_TYPE";

                    // INPUT_MAIN must have all five columns, and only ORDER_ID may be null.
                    bInputHasNoError = oCls.ValidateInputDataTable(CEnumerator.Modules.UTL, ref oMessages, ref oDsInput, sTableName, sColumnFilter, sNonNullableFilter, null);
                    #endregion

                    #region Wrench Drive Path Log Detail 
                    sTableName = "WRENCH_DRIVE_PATH_LOG_DET";
                    sColumnFilter = "PROCESS_ID,PATH_NODE_TYPE,PATH_NODE_FIELD_NAME,PATH_NODE_FIELD_VALUE";


                    // The DataTableCollection indexer gives null for a missing table. A missing or
                    // empty detail table is validated with no non-null columns, and
                    // PATH_NODE_FIELD_VALUE is never required.
                    if (oDsInput.Tables["WRENCH_DRIVE_PATH_LOG_DET"] != null && oDsInput.Tables["WRENCH_DRIVE_PATH_LOG_DET"].Rows.Count > 0)
                        sNonNullableFilter = "PROCESS_ID,PATH_NODE_TYPE,PATH_NODE_FIELD_NAME";
                    else
                        sNonNullableFilter = string.Empty;

                    // Runs even when the header check failed, so messages for both tables are
                    // collected in one pass.
                    bInputHasNoError2 = oCls.ValidateInputDataTable(CEnumerator.Modules.UTL, ref oMessages, ref oDsInput, sTableName, sColumnFilter, sNonNullableFilter, null);
                    #endregion


                    // Both flags must be true. A failure in either table leaves Failure.
                    if (bInputHasNoError && bInputHasNoError2)
                        eRetVal = CEnumerator.ReturnCode.ValidationSuccess;
                }
                else
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTL,
                            (int)CEnumerator.Messages.No_DataSet), "",
                            -1, -1, "", (int)CEnumerator.MsgCodeCategoryType.General, null,
                            CEnumerator.MessageType.Resolvable, null, CEnumerator.ReturnCode.Failure, null);
                }
                #endregion
            }
            catch (Exception exc)
            {
                oMsgs = new List<string>();
                oMsgs.Add(exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTL,
                        (int)CEnumerator.Messages.Exception_Occurred, oMsgs),
                        "", -1, -1, "", (int)CEnumerator.MsgCodeCategoryType.General, null,
                        CEnumerator.MessageType.Resolvable, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Collected validation messages reach the baton here, even when an exception was
                // caught.
                if (oMessages != null && oMessages.Count > 0)
                {
                    this.moBaton.Messages.AddRange(oMessages);
                }

                // Diagnosis ends here
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                // free-up resources
                oDiag = null;
                oMessages = null;
                oMsgs = null;
            }

            return eRetVal;
        }

        /// <summary>
        /// Checks a log dataset before it is used. It confirms that INPUT_MAIN has a row, that the
        /// data checks pass, that GENO_KEY exists in GENEALOGY and that any positive ORDER_ID
        /// exists in ORDER_MASTER.
        /// </summary>
        private CEnumerator.ReturnCode ValidateWrenchDriveLogCreation(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);

            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;

            CDBManager oDB = null;

            DataSet oDsExist = null;

            int iOrderId = -1;

            List<string> oMsgs = null;

            bool bContinueProcess = true;

            try
            {
                // Diagnosis begins here
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Data Layer
                oDB = new CDBManager(ref this.moBaton);

                #region Validations

                // A null dataset, a missing INPUT_MAIN or an empty INPUT_MAIN returns Failure
                // before the data checks.
                if (oDsInput == null ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTL,
                            (int)CEnumerator.Messages.No_DataSet),
                            "", -1, -1, "", (int)CEnumerator.MsgCodeCategoryType.General, null,
                            CEnumerator.MessageType.Resolvable, null, CEnumerator.ReturnCode.Failure, null);
                    return eRetVal;
                }

                if (this.ValidateDataWrenchDriveLogCreation(oDsInput) != CEnumerator.ReturnCode.ValidationSuccess)
                    return eRetVal;
                #endregion

                #region Genealogy Validations
                oDsExist = new DataSet();
                // The key is passed as a character parameter with the equal operator. Only the
                // first INPUT_MAIN row is checked.
                CSQLManager.MakeParm(ref oDsExist, "GENO_KEY", CEnumerator.DBManager.DataTypes.dtCharacter, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.dbEqual);

                // check if Genealogy Exist
                if (oDB.GetRowCount("GENEALOGY", "GENO_KEY", oDsExist) == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTL,
                            (int)CEnumerator.Messages.Genealogy_Not_Found),
                            "", -1, -1, "", (int)CEnumerator.MsgCodeCategoryType.General, null,
                            CEnumerator.MessageType.Resolvable, null, CEnumerator.ReturnCode.Failure, null);
                    // The flag lets the order check also run, so both not-found messages can be
                    // recorded in one call.
                    bContinueProcess = false;
                }
                #endregion

                #region Order Validations
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                // A blank, zero or negative ORDER_ID skips the order lookup, which matches the
                // no-order case in WrenchDriveCreateFolder.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString().Length > 0 && iOrderId > 0)
                {
                    oDsExist = new DataSet();
                    CSQLManager.MakeParm(ref oDsExist, "ORDER_ID", CEnumerator.DBManager.DataTypes.dtCharacter, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.dbEqual);

                    // check if Order Exist
                    if (oDB.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsExist) == 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTL,
                                (int)CEnumerator.Messages.Order_Not_Found),
                                "", -1, -1, "", (int)CEnumerator.MsgCodeCategoryType.General, null,
                                CEnumerator.MessageType.Resolvable, null, CEnumerator.ReturnCode.Failure, null);
                        bContinueProcess = false;
                    }
                }
                #endregion

                // ValidationSuccess requires that neither lookup reported a missing row.
                if (bContinueProcess)
                    eRetVal = CEnumerator.ReturnCode.ValidationSuccess;
            }
            catch (Exception exc)
            {
                oMsgs = new List<string>();
                oMsgs.Add(exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTL,
                        (int)CEnumerator.Messages.Exception_Occurred, oMsgs),
                        "", -1, -1, "", (int)CEnumerator.MsgCodeCategoryType.General, null,
                        CEnumerator.MessageType.Resolvable, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // Diagnosis ends here
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                // free-up resources
                oDiag = null;
                oDB = null;
                oMsgs = null;
                // Clearing the parameter only affects this method's local copy of the reference.
                oDsInput = null;
                oDsExist = null;
            }

            return eRetVal;
        }
        #endregion

        #endregion
    }
}
