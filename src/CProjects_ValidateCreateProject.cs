/*
 * Checks a DataSet that asks to create a project or an enquiry, and decides whether creation may
 * go ahead. The checks use the first row of INPUT_MAIN and a few optional tables, and most of them
 * look up the database through CDBManager, with queries built by CSQLManager. A failing check
 * usually adds a message to moBaton.Messages and clears one status flag, and the remaining checks
 * still run, so the caller gets every problem at once. A malformed input, a failed data check or a
 * failed project lookup ends the method early, and any exception becomes a generic message.
 * ToNationalStringLiteral formats login names before they are placed into the SQL templates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix {
    /// <summary>
    /// Contains all the business logic for Projects.
    /// </summary>
    public partial class CProjects {
        #region "Main Functions"
        /// <summary>
        /// Validates the data required to create Project.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCreateProject(DataSet oDsInput)
        {
            // Begin is traced here and End is traced in the finally block, so every exit path,
            // early returns included, closes the diagnostic pair.
            CDiagnostics moDiags = new CDiagnostics(ref this.moBaton);
            CDBManager moDBManager = null;
            CCustomProperties moCustomProperties = null;
            // The result starts as eFailure, so an early return or an exception reports failure.
            // Only the final step after all checks sets eSuccess.
            CEnumerator.ReturnCode oEnReturnCode = CEnumerator.ReturnCode.eFailure;
            
            // Enum.TryParse below overwrites this default in every case. If parsing fails, the out
            // value becomes the enum's zero value rather than Enquiry.
            CEnumerator.Project.ProjectEnquiry oEnRecordType = CEnumerator.Project.ProjectEnquiry.Enquiry;
            List<string> oAL = null;
            List<string> oAlParam = null;
            string sResource = string.Empty;
            string sOrderType = string.Empty;
            string sManager = string.Empty;

            DataSet oDsExsiting = null;
            DataSet oDsDetails = null;
            DataSet oDSSaveCustomPropertiesInput = null;

            // The int.TryParse calls overwrite these -1 starting values. Text that does not parse
            // leaves 0, not -1.
            int iProjectEnquiry = -1;
            int iProjectRevisionSeriesId = -1;
            int iGenoKey = -1;
            DateTime dtStartDate;
            // Collects the outcome of every check. Each failing check sets this to false, and
            // nothing sets it back to true.
            bool bValidationStatus = true;
            bool bIfDateValid = false;
            bool bSkipCustomProperty = false;
            int iLockingIntervalType = -1;
            int iLockingValue = -1;

            try
            {
                moDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // One manager instance serves every lookup in this method. It is released in
                // finally.
                moDBManager = new CDBManager(ref moBaton);

                //Basic Input Validation
                //1) Check if the Input Parameters are available.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    //INPUT IS NOT PROPER
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2));
                }

                //2) Check for data in the Dataset
                if (ValidateDataCreateProject(oDsInput) == CEnumerator.ReturnCode.eFailure)
                {
                    // A failed data check stops here without running the later checks. finally
                    // still runs before the method returns.
                    return oEnReturnCode;
                }

                //3) SubProject cannot be created.
                if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] != null && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString().Trim().Equals(string.Empty))
                {
                    // When a GENO_KEY is supplied, GENEALOGY is counted for rows whose
                    // PARENT_GENO_KEY equals that key. Any match fails validation with message 16
                    // and the checks continue.
                    oDsDetails = new DataSet();
                    
                    //Parent GENO_KEY must be empty
                    CSQLManager.MakeParm(ref oDsDetails, "PARENT_GENO_KEY", CEnumerator.DBManager.DataTypes.eInteger, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    
                    if (moDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsDetails) > 0) //Check for data row count
                    {
                        bValidationStatus = false;
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 16), "");
                    }
                }

                //It will be towards Project
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iProjectEnquiry);

                // A numeric string parses even when no member has that value. For example, 99
                // gives an unnamed value that matches neither the Project branch nor the Enquiry
                // branch below, so both type-specific checks are skipped.
                Enum.TryParse(iProjectEnquiry.ToString(), out oEnRecordType);

                if (oEnRecordType == CEnumerator.Project.ProjectEnquiry.Project)
                {
                    oDsDetails = new DataSet();

                    //Check Project
                    CSQLManager.MakeParm(ref oDsDetails, "GENO_KEY", CEnumerator.DBManager.DataTypes.eInteger, oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    // For a project, PROJECT_REVISION_SERIES_ID is read from DP_LEVEL_PROJECT for
                    // the GENO_KEY. Unlike most checks, a failed lookup is fatal: it adds message
                    // 235 and returns at once.
                    if (moDBManager.GetFieldValue("DP_LEVEL_PROJECT", "PROJECT_REVISION_SERIES_ID", ref iProjectRevisionSeriesId, oDsDetails) == CEnumerator.ReturnCode.eFailure)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 235), "");
                        return oEnReturnCode;
                    }

                    // A series id of 0 fails. The message is picked by comparing the raw
                    // PROJECT_ENQUIRY text with Project's number. A padded value such as one with
                    // a leading space still parses to Project, but it fails the text comparison
                    // and so gets message 263 instead of 262.
                    if (iProjectRevisionSeriesId == 0)
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ENQUIRY"].ToString().Equals(((int)CEnumerator.Project.ProjectEnquiry.Project).ToString()))
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 262), "");
                        else
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 263), "");

                        bValidationStatus = false;
                    }

                    // Projects need both a manager and a customer code, reported separately as 370
                    // and 371. Both may be added in one call.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString().Length <= 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 370), "");
                        bValidationStatus = false;
                    }
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString().Length <= 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 371), "");
                        bValidationStatus = false;
                    }
                }

                //it will be towards Enquiry
                if (oEnRecordType == CEnumerator.Project.ProjectEnquiry.Enquiry)
                {
                    // An enquiry passes with either a customer code or a free-text CUSTOMER_NAME.
                    // Only when both are empty does it get message 371.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString().Length == 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER_NAME"].ToString().Length == 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 371), "");
                        bValidationStatus = false;
                    }
                }

                // This check runs for both record types whenever a manager is given. The name is
                // turned into a literal and passed to SQL template IS 8. The query result must
                // have at least one row with a COUNT column, and the text "0" fails with message
                // 12.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString().Length > 0)
                {
                    sManager = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_MANAGER"].ToString();
                    sManager = ToNationalStringLiteral(sManager);

                    oDsExsiting = new DataSet();
                    oAL = new List<string>();
                    oAlParam = new List<string>();
                    oAlParam.Add(sManager);
                    // The same template receives a comma-joined list of literals in the resource
                    // check below, so it counts matching logins for one or more names.
                    oAL.Add(CSQLManager.GetSQL(CEnumerator.Modules.IS, 8, oAlParam));
                    oDsExsiting = moDBManager.GetData(oAL);

                    if (oDsExsiting.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                    {
                        bValidationStatus = false;
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 12), "");
                    }
                }

                //To check whether Customer exists or not
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString().Length > 0)
                {
                    // The customer code is checked against CUSTOMER_MSTR whenever it is present,
                    // including for enquiries that supply one. No matching row gives message 29
                    // from the RADAR module.
                    oDsDetails = new DataSet();
                    CSQLManager.MakeParm(ref oDsDetails, "CUSTOMER_CODE", CEnumerator.DBManager.DataTypes.eVarchar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUSTOMER"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    
                    if (moDBManager.GetRowCount("CUSTOMER_MSTR", "CUSTOMER_CODE", oDsDetails) == 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADAR, 29), ""); //Customer does not exits in the system.
                        bValidationStatus = false;
                    }
                }

                //To check the user has proper security to modify or not.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                // The user is checked for AddProject rights on the project object. Any result
                // other than eAllowed fails validation, but this method adds no message of its own
                // here.
                CSecurity oSecurity = new CSecurity(ref this.moBaton);
                if (oSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.Project, iGenoKey, CEnumerator.Project.Security.AddProject, this.moBaton.msLoginName, false) != CEnumerator.SecurityAccess.eAllowed)
                {
                    bValidationStatus = false;
                }

                //End Date must be greater than or equal to StartDate
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_DATE"] != null && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_DATE"].ToString().Trim().Equals(string.Empty))
                {
                    // The end/start order is only tested when START_DATE parses. With no usable
                    // start date, the flag stays false and the date check is skipped.
                    if (DateTime.TryParse(oDsInput.Tables[0].Rows[0]["START_DATE"].ToString(), out dtStartDate))
                    {
                        bIfDateValid = true;
                    }

                    // DataTable.Select compares END_DATE with the parsed start date, written into
                    // the filter as text. It tests every row of INPUT_MAIN, not just the first.
                    // For example, an end date one day before the start matches, and message 18 is
                    // added.
                    if (bIfDateValid && oDsInput.Tables["INPUT_MAIN"].Select("END_DATE < '" + dtStartDate + "'").Length > 0)
                    {
                        oAlParam = new List<string>();
                        // The message parameter is the enum member name, Project or Enquiry,
                        // chosen by comparing the raw text as above.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ENQUIRY"].ToString().Equals(((int)CEnumerator.Project.ProjectEnquiry.Project).ToString()))
                        {
                            oAlParam.Add(CEnumerator.Project.ProjectEnquiry.Project.ToString());
                        }
                        else
                        {
                            oAlParam.Add(CEnumerator.Project.ProjectEnquiry.Enquiry.ToString());
                        }

                        bValidationStatus = false;
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 18, oAlParam), "");
                    }
                }

                //Order No must be unique
                if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"] != null && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"].ToString().Trim().Equals(string.Empty))
                {
                    // ORDER_NO must not already exist in ORDER_MASTER. One existing row is enough
                    // to fail with message 19, filled in with the record type name.
                    oDsDetails = new DataSet();
                    CSQLManager.MakeParm(ref oDsDetails, "ORDER_NO", CEnumerator.DBManager.DataTypes.eVarchar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_NO"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    
                    if(moDBManager.GetRowCount("ORDER_MASTER", "ORDER_NO", oDsDetails) > 0)
                    {
                        oAlParam = new List<string>();
                        if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ENQUIRY"].ToString().Equals(((int)CEnumerator.Project.ProjectEnquiry.Project).ToString()))
                        {
                            oAlParam.Add(CEnumerator.Project.ProjectEnquiry.Project.ToString());
                        }
                        else
                        {
                            oAlParam.Add(CEnumerator.Project.ProjectEnquiry.Enquiry.ToString());
                        }

                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 19, oAlParam), "");
                        bValidationStatus = false;
                    }
                }

                //If REV_SERIES_ID passed, it must be valid one
                if(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_REV_SERIES_ID"] != null && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_REV_SERIES_ID"].ToString().Trim().Equals(string.Empty))
                {
                    // DOC_REV_SERIES_ID is matched as a varchar against REV_SERIES_HDR_MST, and no
                    // matching row gives message 271.
                    oDsDetails = new DataSet();
                    CSQLManager.MakeParm(ref oDsDetails, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.eVarchar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_REV_SERIES_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);
                    
                    if(moDBManager.GetRowCount("REV_SERIES_HDR_MST", "REV_SERIES_ID", oDsDetails) == 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 271), ""); //REV_SERIES_ID does not exist
                        bValidationStatus = false;
                    }
                }

                //If PF_FOLDER_ID passed, it must be valid one
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PF_FOLDER_ID"] != null && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["PF_FOLDER_ID"].ToString().Trim().Equals(string.Empty))
                {
                    oDsDetails = new DataSet();
                    // PF_FOLDER_ID is matched as an integer against PERSONAL_FOLDER. A count below
                    // 1 gives message 29 from the PERSONALFOLDER module.
                    CSQLManager.MakeParm(ref oDsDetails, "FOLDER_ID", CEnumerator.DBManager.DataTypes.eInteger, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PF_FOLDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.eEqual);

                    if (moDBManager.GetRowCount("PERSONAL_FOLDER", "FOLDER_ID", oDsDetails) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PERSONALFOLDER, 29), ""); //PF_FOLDER does not exist
                        bValidationStatus = false;
                    }
                }

                //If PROJECT_VIEW_RESOURCES passed, every resource must exist
                if (oDsInput.Tables["PROJECT_VIEW_RESOURCES"] != null && oDsInput.Tables["PROJECT_VIEW_RESOURCES"].Rows.Count > 0)
                {
                    // A missing table name makes the DataTableCollection indexer return null, so
                    // this table is optional. The check runs only when it has rows.
                    oDsExsiting = new DataSet();
                    oAL = new List<string>();
                    oAlParam = new List<string>();
                    
                    // Every LOGIN_NAME becomes a literal, and the literals are joined with commas
                    // into one parameter for template IS 8.
                    sResource = string.Join(",", oDsInput.Tables["PROJECT_VIEW_RESOURCES"].AsEnumerable().Select(row => ToNationalStringLiteral(row.Field<string>("LOGIN_NAME"))));
                    oAlParam.Add(sResource);
                    oAL.Add(CSQLManager.GetSQL(CEnumerator.Modules.IS, 8, oAlParam));
                    oDsExsiting = moDBManager.GetData(oAL); 

                    // The count is compared as text with the number of input rows. For example,
                    // three resource rows but a COUNT of "2" fails with message 293.
                    if (!oDsInput.Tables["PROJECT_VIEW_RESOURCES"].Rows.Count.ToString().Equals(oDsExsiting.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 293), "");
                        bValidationStatus = false;
                    }
                }

                //If ORDER_TYPE passed, every order type must exist
                if (oDsInput.Tables["ORDER_TYPE"] != null && oDsInput.Tables["ORDER_TYPE"].Rows.Count > 0)
                {
                    oDsExsiting = new DataSet();
                    oAL = new List<string>();
                    oAlParam = new List<string>();
                    
                    // ORDER_TYPE_ID values are joined as plain integers without quoting and passed
                    // to template IS 25.
                    sOrderType = string.Join(",", oDsInput.Tables["ORDER_TYPE"].AsEnumerable().Select(row => row.Field<int>("ORDER_TYPE_ID")));
                    oAlParam.Add(sOrderType);
                    oAL.Add(CSQLManager.GetSQL(CEnumerator.Modules.IS, 25, oAlParam));
                    oDsExsiting = moDBManager.GetData(oAL);

                    // As with resources, the returned COUNT must equal the row count. The message
                    // is 317 for a project and 318 otherwise.
                    if (!oDsInput.Tables["ORDER_TYPE"].Rows.Count.ToString().Equals(oDsExsiting.Tables[0].Rows[0]["COUNT"].ToString()))
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ENQUIRY"].ToString().Equals(((int)CEnumerator.Project.ProjectEnquiry.Project).ToString()))
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 317), ""); 
                        else
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 318), ""); 

                        bValidationStatus = false;
                    }
                }

                //Validate custom properties
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_CUSTOM_PROPERTY") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_CUSTOM_PROPERTY"].ToString().Equals("1"))
                {
                    // Only the exact text "1" in the optional SKIP_CUSTOM_PROPERTY column skips
                    // the custom property checks. A missing column or any other value keeps them
                    // on.
                    bSkipCustomProperty = true;
                }
                else
                {
                    bSkipCustomProperty = false;
                }

                if (bSkipCustomProperty == false)
                {
                    // Custom property rows for the Order object type are run through the save
                    // validator. When none are supplied, the properties already stored for the
                    // order are checked for mandatory entries instead.
                    if (oDsInput.Tables["ORDER_CUSTOM_PROPERTY"] != null && oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].Rows.Count > 0)
                    {
                        if (oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].AsEnumerable().Any(row => (int)CEnumerator.Objects.Order == row.Field<int>("OBJECT_TYPE")))
                        {
                            moCustomProperties = new CCustomProperties(ref moBaton);
                            oDsDetails = new DataSet();
                            oDSSaveCustomPropertiesInput = new DataSet();

                            // The schema comes from the custom properties class, and the code
                            // below fills its INPUT_MAIN and INPUT_PROPERTIES tables.
                            oDsDetails = moCustomProperties.GetSchemaSaveCustomProperties();
                            if (oDsDetails == null && oDsDetails.Tables.Count < 2)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 2, oAlParam), "");
                                bValidationStatus = false;
                            }

                            // Only Order rows whose OBJECT_ID equals the parsed GENO_KEY are kept.
                            // CopyToDataTable throws when no row matches, and the catch block then
                            // reports it as message 1.
                            oDSSaveCustomPropertiesInput.Merge(oDsInput.Tables["ORDER_CUSTOM_PROPERTY"].AsEnumerable().Where(row => row.Field<int>("OBJECT_TYPE") == (int)CEnumerator.Objects.Order && row.Field<int>("OBJECT_ID") == iGenoKey).CopyToDataTable());
                            DataRow oDRCustomPropertyMain = null;
                            // A single header row describes the target: the input's PROCESS_ID,
                            // the GENO_KEY as object id, the Order type and revision 0.
                            oDRCustomPropertyMain = oDsDetails.Tables["INPUT_MAIN"].NewRow();
                            oDRCustomPropertyMain["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                            oDRCustomPropertyMain["OBJECT_ID"] = iGenoKey;
                            oDRCustomPropertyMain["OBJECT_TYPE"] = (int)CEnumerator.Objects.Order;
                            oDRCustomPropertyMain["OBJECT_REV_NO"] = 0;
                            oDsDetails.Tables["INPUT_MAIN"].Rows.Add(oDRCustomPropertyMain);
                            // ToTable(false, ...) keeps only four columns and keeps duplicate
                            // rows, so the validator receives exactly the supplied property
                            // values.
                            oDsDetails.Tables["INPUT_PROPERTIES"].Merge(new System.Data.DataView(oDSSaveCustomPropertiesInput.Tables[0]).ToTable(false, new string[] { "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID" }));
                            // The rows are marked unchanged before the dataset is handed to the
                            // validator.
                            oDsDetails.AcceptChanges();

                            // A failure from the save validator only clears the flag. This method
                            // adds no extra message here.
                            if (moCustomProperties.ValidateSaveCustomProperties(ref oDsDetails) == CEnumerator.ReturnCode.eFailure)
                            {
                                bValidationStatus = false;
                            }
                        }
                        else
                        {
                            // This path is taken when supplied rows exist but none are of the
                            // Order type. It checks the order's stored properties.
                            moCustomProperties = new CCustomProperties(ref moBaton);
                            oDsDetails = new DataSet();

                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                            // A GENO_KEY of 0 or less, such as an empty key, skips the
                            // stored-property check entirely.
                            if (iGenoKey > 0)
                            {
                                moCustomProperties.GetCustomProperties(CEnumerator.Objects.Order, iGenoKey, 0, ref oDsDetails);

                                if (oDsDetails != null && oDsDetails.Tables.Count > 0 && oDsDetails.Tables[0].Rows.Count > 0)
                                {
                                    // Any mandatory, non-obsolete property fails with FILE message
                                    // 89. The names of the rows flagged IS_MANDATORY are listed,
                                    // joined with commas.
                                    if (oDsDetails.Tables[0].Select("IS_MANDATORY = 1 AND IS_OBSOLETE = 0").Length > 0)
                                    {
                                        //File Type : @REPLACEMENT0 has mandatory properties.Kindly update these properties to proceed
                                        oAlParam = new List<string>();
                                        oAlParam.Add(string.Join(",", oDsDetails.Tables[0].AsEnumerable().Where(row => row.Field<int>("IS_MANDATORY") == 1).Select(row => row.Field<string>("CHAR_NAME")).ToArray()));
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILE, 89, oAlParam), "");
                                        bValidationStatus = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // This path is taken when no ORDER_CUSTOM_PROPERTY rows are given, and the
                        // stored-property check runs just as in the branch above.
                        moCustomProperties = new CCustomProperties(ref moBaton);
                        oDsDetails = new DataSet();

                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out iGenoKey);
                        if (iGenoKey > 0)
                        {
                            moCustomProperties.GetCustomProperties(CEnumerator.Objects.Order, iGenoKey, 0, ref oDsDetails);

                            if (oDsDetails != null && oDsDetails.Tables.Count > 0 && oDsDetails.Tables[0].Rows.Count > 0)
                            {
                                if (oDsDetails.Tables[0].Select("IS_MANDATORY = 1 AND IS_OBSOLETE = 0").Length > 0)
                                {
                                    //File Type : @REPLACEMENT0 has mandatory properties.Kindly update these properties to proceed
                                    oAlParam = new List<string>();
                                    oAlParam.Add(string.Join(",", oDsDetails.Tables[0].AsEnumerable().Where(row => row.Field<int>("IS_MANDATORY") == 1).Select(row => row.Field<string>("CHAR_NAME")).ToArray()));
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILE, 89, oAlParam), "");
                                    bValidationStatus = false;
                                }
                            }
                        }
                    }
                }

                //Validate Locking Fields
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_TIMESHEET_LOCKING"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_TIMESHEET_LOCKING"].ToString() == "1")
                {
                    // Because && binds tighter than ||, this reduces to a plain OR. A missing or
                    // empty type or value fails, and so does the text of int.MinValue
                    // (-2147483648), which serves as the unset marker. Each gives message 422.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"] == null
                            || (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString().Length == 0)
                                || (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString() == int.MinValue.ToString()
                                    || (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"] == null
                                        || oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"].ToString().Length == 0
                                       || (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"].ToString().Length > 0
                                            && oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"].ToString() == int.MinValue.ToString()))))
                    {
                        //Locking Interval Type and Locking Interval Value are mandatory fields when Timesheet Locking is Enabled.
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 422), "");
                        bValidationStatus = false;
                    }

                    // Text that does not parse leaves 0 in these variables for the checks below.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"].ToString(), out iLockingIntervalType);
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"].ToString(), out iLockingValue);

                    // The type must be a defined LockingIntervelType value, otherwise message 423
                    // is added. This runs even after message 422, so both can appear.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_TYPE"] != null && !Enum.IsDefined(typeof(CEnumerator.Project.LockingIntervelType), iLockingIntervalType))
                    {
                        //Please provide proper Locking Interval Type
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 423), "");
                        bValidationStatus = false;
                    }

                    // For weekly locking, the value must be a defined DaysOfWeek member. For
                    // monthly locking, it must lie from 1 to 31 inclusive, so 31 passes while 0 or
                    // 32 gives message 424.
                    if (iLockingIntervalType == (int) CEnumerator.Project.LockingIntervelType.Weekly) {
                        if (!Enum.IsDefined(typeof(CEnumerator.Project.DaysOfWeek), iLockingValue))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 424), "");
                            bValidationStatus = false;
                        }
                    }
                    else if (iLockingIntervalType == (int) CEnumerator.Project.LockingIntervelType.Monthly)
                    {
                        if (iLockingValue < 1 || iLockingValue > 31)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 424), "");
                            bValidationStatus = false;
                        }                   
                    }
                    else if (iLockingIntervalType == (int)CEnumerator.Project.LockingIntervelType.Monthly_Last_Day)
                    {
                        // For last-day-of-month locking, the caller's input row is overwritten
                        // with the unset marker. The caller sees this change after return, even
                        // when other checks fail.
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOCKING_INTERVAL_VALUE"] = int.MinValue;
                    }
                }

                if (bValidationStatus)
                {
                    // Reached only when no check cleared the flag.
                    oEnReturnCode = CEnumerator.ReturnCode.eSuccess;
                }
            }
            catch (Exception err)
            {
                // Any exception, including the NucleusException for malformed input, is reported
                // as message 1 carrying the exception text. The result stays eFailure.
                oAL = new List<string>();
                oAL.Add(err.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZ, 1, oAL), "");
            }
            finally
            {
                // Runs on every exit, including the early returns, so the End trace always pairs
                // with Begin.
                moDiags.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                moDiags = null;

                oDsExsiting = null;
                oDsDetails = null;

                oDSSaveCustomPropertiesInput = null;
                oAL = null;
                oAlParam = null;
                sResource = string.Empty;
                sOrderType = string.Empty;
                sManager = string.Empty;

                moDBManager = null;
                moCustomProperties = null;
            }

            return oEnReturnCode;
        }

        /// <summary>
        /// Builds an N'...' string literal, doubling any quote inside the value.
        /// </summary>
        private static string ToNationalStringLiteral(string sValue)
        {
            // The value is wrapped as N, then this token, the escaped value and the token again;
            // the token stands where an apostrophe would delimit the literal.
            const string sQuote = "*_NCS_SINGLE_QUOTES_*";
            // null becomes an empty value. Apostrophes are doubled, and so is any copy of the
            // token already in the value. For example, a'b becomes N, token, a''b, token.
            string sEscaped = (sValue ?? string.Empty).Replace("'", "''").Replace(sQuote, sQuote + sQuote);
            return "N" + sQuote + sEscaped + sQuote;
        }
        #endregion
    }
}
