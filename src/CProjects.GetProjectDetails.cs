/*
 * Loads a project's details for an order into one DataSet, with one named table per detail group,
 * after checking that the login may see them. GetProjectDetails first calls
 * ValidateGetProjectDetails. That method confirms the login and the order exist and, unless the
 * request is one of the exempted single-property cases, runs the project security checks. It logs
 * a message to moBaton for every failed check and reports success only when none failed.
 * GetProjectDetails then builds parallel lists of SQL statements and table names, runs them in one
 * GetData call, and names the returned tables by position. It then converts date-valued rule
 * attributes to the client time zone and appends custom properties fetched by a separate call.
 * Both methods share moBaton for messages and diagnostics, and they turn exceptions into a logged
 * message and a Failure code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_DataContract;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using Wrench_FileManager;
using System.Data.SqlClient;
using System.Data.Common;
using Configuration = Wrench_Shared.CEnumerator.Configuration;
using Wrench_Radar;
using Wrench_SQLBank;
using System.Diagnostics;
using System.Net.NetworkInformation;
using Microsoft.Exchange.WebServices.Data;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns Successfull only when validation passes, every expected table arrives and any
        /// custom-property call succeeds; otherwise it returns Failure and the reason is in
        /// moBaton.Messages. A null or empty eProjectProperties, or one containing OrderDetails,
        /// loads every group; otherwise only the listed groups are queried. oDsProjectDetails is
        /// replaced, not merged, and the caller's DataSet is left untouched only when the method
        /// returns before the query stage.
        /// </summary>
        public CEnumerator.ReturnCode GetProjectDetails(int iOrderID, string sLoginName, ref DataSet oDsProjectDetails, List<CEnumerator.Project.ProjectProperties> eProjectProperties = null, bool bAllowDirtyReads = false)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            DataSet oDsTemplateDetails = null;
            List<string> aSql = null;
            List<string> aDBTableNames = null;
            List<string> aParm = null;
            List<string> aMessage = null;
            List<string> aValues = null;
            int iValue = 0;
            // Set when every detail group must be loaded. Each block below tests it first, so a
            // null eProjectProperties is never dereferenced.
            bool bProjectPropertiesNull = false;
            CTools oCTools = new CTools(ref moBaton);

            try
            {
                //Diagnose Wrench Invocation
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                
                // Instantiation
                CUtility oCUtility = new CUtility(ref moBaton);
                
                // Order ID zero passes and only negative IDs are rejected here, before validation
                // runs any of its database lookups.
                if (iOrderID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null, 1), "", -1, -1, "", (int)CEnumerator.Message.GeneralType.Internal, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return eReturnCode;
                }

                // Validation has already logged its own messages, so a failure here just returns
                // Failure without adding another.
                if (ValidateGetProjectDetails(iOrderID, sLoginName, eProjectProperties) == CEnumerator.ReturnCode.Failure)
                {
                    return eReturnCode;
                }

                // Generate SQL to get the details

                //If there are no Project Properties defined that means A Single Shot Project is to be performed and all Properties are to be fetched in a single shot
                //The same will happen if Project Properties are explicitly defined and contain Order Details also
                if ((eProjectProperties == null) || (eProjectProperties.Count <= 0) || (eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.OrderDetails)))
                {
                    // The || short-circuits, so Contains is never called on a null list. Example:
                    // [Rules] leaves this false and loads only the four rule tables, while [Rules,
                    // OrderDetails] sets it and loads everything.
                    bProjectPropertiesNull = true;
                }

                // aValues is the shared parameter list for most queries and starts with the order
                // ID as its only entry; for example, order 42 gives ["42"].
                aValues = new List<string>();
                aValues.Add(iOrderID.ToString());

                // aSql and aDBTableNames are parallel lists, and each block adds a statement and
                // its name together. The index of a statement must equal the index of its name,
                // because the returned tables are named by position further down.
                aSql = new List<string>();
                aDBTableNames = new List<string>();

                // ORDER_DETAILS is loaded for an OrderComment request as well as in the
                // load-everything case.
                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.OrderComment))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 67, aValues)); // ORDER_DETAILS
                    aDBTableNames.Add("ORDER_DETAILS");
                }

                // Members also adds ORDER_RESOURCES_EXT in a later block, so a Members request
                // yields three tables. The third one comes after every table appended by the
                // blocks in between.
                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Members))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 69, aValues)); // ORDER_RESOURCES
                    aDBTableNames.Add("ORDER_RESOURCES");
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 70, aValues)); // ORDER_GROUP_RESOURCE
                    aDBTableNames.Add("ORDER_GROUP_RESOURCE");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.SystemTypes))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 71, aValues)); // SYSTEM_DETAILS
                    aDBTableNames.Add("SYSTEM_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.ApplicationCodes))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 73, aValues)); // APP_CODE_DETAILS
                    aDBTableNames.Add("APP_CODE_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.StatusCodes))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 74, aValues)); // INT_STATUS_CODE_DETAILS
                    aDBTableNames.Add("INT_STATUS_CODE_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Boards))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 75, aValues)); // BOARDS_DETAILS
                    aDBTableNames.Add("BOARDS_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Documents))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 76, aValues)); // DOC_DETAILS
                    aDBTableNames.Add("DOC_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.ViewResources))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 77, aValues)); // VIEW_RESOURCES_DETAILS
                    aDBTableNames.Add("VIEW_RESOURCES_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.TypeDetails))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 78, aValues)); // TYPE_DETAILS
                    aDBTableNames.Add("TYPE_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Correspondence))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 79, aValues)); // CORRESPONDENCE_DETAILS
                    aDBTableNames.Add("CORRESPONDENCE_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Reference))
                {
                    // Reference adds two consecutive tables from the same single-entry parameter
                    // list.
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 80, aValues)); // REF_DETAILS
                    aDBTableNames.Add("REF_DETAILS");
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 81, aValues)); // REFERED_DETAILS
                    aDBTableNames.Add("REFERED_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Areas))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 82, aValues)); // AREA_DETAILS
                    aDBTableNames.Add("AREA_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Rules))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 83, aValues)); // RULE_DETAILS
                    aDBTableNames.Add("RULE_DETAILS");
                    
                    // The two rule attribute queries take their own parameter list: the order ID
                    // plus the language-specific column name that GetLanguageSpecificField returns
                    // for ATTRIBUTE_NAME. Both queries share this list.
                    aParm = new List<string>();
                    aParm.Add(iOrderID.ToString());
                    aParm.Add(oCTools.GetLanguageSpecificField("ATTRIBUTE_NAME"));

                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 183, aParm)); // RULE_ATTRIBUTE_LIST
                    aDBTableNames.Add("RULE_ATTRIBUTE_LIST");
                    
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 184, aParm)); // RULE_ATTRIBUTE_DETAILS
                    aDBTableNames.Add("RULE_ATTRIBUTE_DETAILS");

                    // RULE_SET goes back to aValues, and its table position follows the two
                    // attribute tables.
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 90, aValues)); // RULE_SET
                    aDBTableNames.Add("RULE_SET");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Lcs))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 85, aValues)); // LCS_DETAILS
                    aDBTableNames.Add("LCS_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.TransmittalLetters))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 86, aValues)); // TEMPLATE_DETAILS
                    aDBTableNames.Add("TEMPLATE_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.MeetingTemplate))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 233, aValues)); // MEETING_TEMPLATE_DETAILS
                    aDBTableNames.Add("MEETING_TEMPLATE_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Activity))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 102, aValues)); // TIMESHEET_ACTIVITY_DETAILS
                    aDBTableNames.Add("TIMESHEET_ACTIVITY_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.InitialLetters))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 87, aValues)); // LINEITEM_DETAILS
                    aDBTableNames.Add("LINEITEM_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.ResponseLetters))
                {
                    // Appending "0,1,2" grows aValues to two entries for the rest of the method.
                    // Every later query built from aValues, such as FILE_MATCHING_HDR or
                    // PROJECT_SETTINGS, then receives ["42", "0,1,2"] when ResponseLetters is
                    // requested or everything is loaded, and ["42"] otherwise.
                    aValues.Add("0,1,2");
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 72, aValues)); // TRANSMITTAL_DETAILS
                    aDBTableNames.Add("TRANSMITTAL_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.FileMatching))
                {
                    // FileMatching adds a header table and a detail table as a consecutive pair.
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 177, aValues)); // FILE_MATCHING_HDR
                    aDBTableNames.Add("FILE_MATCHING_HDR");
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 178, aValues)); // FILE_MATCHING_DTL
                    aDBTableNames.Add("FILE_MATCHING_DTL");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.LcsDistListUser))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 180, aValues)); // LCS_DIST_OPTION_USER_DTL
                    aDBTableNames.Add("LCS_DIST_OPTION_USER_DTL");
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 181, aValues)); // LCS_DIST_OPTION_USER_GROUP_DTL
                    aDBTableNames.Add("LCS_DIST_OPTION_USER_GROUP_DTL");
                }
                
                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.AprReqCode))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 10, aValues)); // APR_REQ_CODE_DETAILS
                    aDBTableNames.Add("APR_REQ_CODE_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.TransTypeLcs))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 194, aValues)); // TRANS_TYPE_LCS_DTL
                    aDBTableNames.Add("TRANS_TYPE_LCS_DTL");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.DocNum))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 206, aValues)); // DOC_NUM_TEMPLATES
                    aDBTableNames.Add("DOC_NUM_TEMPLATES");
                }

                // ResponseLetters is tested in four separate blocks, and each block adds one table
                // at its own position. One ResponseLetters request therefore yields
                // TRANSMITTAL_DETAILS, ORDER_TRANS_TYPE_MAIL_TMPL, TRANS_DISTRIBUTION_OPTION and
                // TRANS_AUTO_GEN_VALUES in that order, interleaved with whatever else is selected.
                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.ResponseLetters))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 220, aValues)); // ORDER_TRANS_TYPE_MAIL_TMPL
                    aDBTableNames.Add("ORDER_TRANS_TYPE_MAIL_TMPL");
                }
                
                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.ProjectSettings))
                {
                    // ProjectSettings adds two consecutive tables, PROJECT_SETTINGS then
                    // ORDER_SETTINGS.
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 221, aValues)); // PROJECT_SETTINGS
                    aDBTableNames.Add("PROJECT_SETTINGS");
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 330, aValues)); // ORDER_SETTINGS
                    aDBTableNames.Add("ORDER_SETTINGS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Members))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 222, aValues)); // ORDER_RESOURCES_EXT
                    aDBTableNames.Add("ORDER_RESOURCES_EXT");
                }

                // LcsDistListUser already added two tables earlier. This third one lands after the
                // intervening blocks, so its index depends on which other properties were
                // requested.
                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.LcsDistListUser))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 223, aValues)); // LCS_DIST_OPTION_USER_EXT_DTL
                    aDBTableNames.Add("LCS_DIST_OPTION_USER_EXT_DTL");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.TransTypeDistUser))
                {
                    // One TransTypeDistUser request adds three consecutive tables.
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 224, aValues)); // TRANS_TYPE_DIST_USER_DTL
                    aDBTableNames.Add("TRANS_TYPE_DIST_USER_DTL");
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 225, aValues)); // TRANS_TYPE_DIST_USER_GROUP_DTL
                    aDBTableNames.Add("TRANS_TYPE_DIST_USER_GROUP_DTL");
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 226, aValues)); // TRANS_TYPE_DIST_USER_EXT_DTL
                    aDBTableNames.Add("TRANS_TYPE_DIST_USER_EXT_DTL");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.AgeingDays))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 236, aValues)); // AGEING_DAYS_DETAILS
                    aDBTableNames.Add("AGEING_DAYS_DETAILS");
                }
                
                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Genealogy))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 238, aValues)); // GENEALOGY_DETAILS
                    aDBTableNames.Add("GENEALOGY_DETAILS");
                }
                
                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.DocAndLinkTypes))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 243, aValues)); // DOC_LINK_TYPES
                    aDBTableNames.Add("DOC_LINK_TYPES");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.ResponseLetters))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 244, aValues)); // TRANS_DISTRIBUTION_OPTION
                    aDBTableNames.Add("TRANS_DISTRIBUTION_OPTION");
                }
                
                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.TenderIntDistList))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 276, aValues)); // TENDER_INT_DIST_LIST
                    aDBTableNames.Add("TENDER_INT_DIST_LIST");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.OrderIpAddressCheck))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 280, aValues)); // ORDER_IP_ADDRESS_DTLS
                    aDBTableNames.Add("ORDER_IP_ADDRESS_DTLS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.IncludeRoleCosts))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 295, aValues)); // ROLE_COST_DETAILS
                    aDBTableNames.Add("ROLE_COST_DETAILS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.IncludeBookingCode))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 306, aValues)); // BOOKINGCODE
                    aDBTableNames.Add("BOOKINGCODE");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.TimeSheetLockExceptions))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 324, aValues)); // TIME_SHEET_LOCKING_EXCEPTIONS
                    aDBTableNames.Add("TIME_SHEET_LOCKING_EXCEPTIONS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.RuleAccess))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 326, aValues)); // RULE_ACCESS
                    aDBTableNames.Add("RULE_ACCESS");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.TransTypeExchangeOrigin))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 331, aValues)); // TRANS_TYPE_EXCHANGE_ORIGIN
                    aDBTableNames.Add("TRANS_TYPE_EXCHANGE_ORIGIN");
                }

                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.ResponseLetters))
                {
                    aSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 338, aValues)); // TRANS_AUTO_GEN_VALUES
                    aDBTableNames.Add("TRANS_AUTO_GEN_VALUES");
                }

                // oDsProjectDetails is reset to an empty DataSet before the query. When no
                // statement was selected, for example with eProjectProperties =
                // [CustomProperties], the caller still gets a non-null DataSet that ends up
                // holding only CUSTOM_PROPERTIES.
                oCDBManager = new CDBManager(ref moBaton);
                oDsProjectDetails = new DataSet();

                // aSql is never null at this point, so the Count test is what skips the database
                // call when no block matched.
                if (aSql != null && aSql.Count > 0 )
                {
                    // All selected statements go to the database in one GetData call with the
                    // dirty-read flag passed through, and the result replaces the empty DataSet.
                    oDsProjectDetails = oCDBManager.GetData(aSql, bAllowDirtyReads);
                    // Fewer tables than names would make the positional naming below run off the
                    // end, so the method stops with message 221. More tables than names is
                    // accepted, and the extra tables keep their default names. If GetData returned
                    // null, the caller's reference is now null too.
                    if ((oDsProjectDetails == null) || (oDsProjectDetails.Tables.Count < aDBTableNames.Count))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 221, null, 1), "", -1, -1, "", (int)CEnumerator.Message.GeneralType.Internal, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        return eReturnCode;
                    }

                    // Give names to each tables 
                    for (int iCtr = 0; iCtr < aDBTableNames.Count; iCtr++)
                    {
                        // Tables are named by index, which relies on GetData returning one table
                        // per statement in aSql order. For example, a [Rules] request names tables
                        // 0 to 3 RULE_DETAILS, RULE_ATTRIBUTE_LIST, RULE_ATTRIBUTE_DETAILS and
                        // RULE_SET.
                        oDsProjectDetails.Tables[iCtr].TableName = aDBTableNames[iCtr];
                    }

                    // Convert To Client Time Zone
                    if (oDsProjectDetails.Tables.Contains("RULE_ATTRIBUTE_LIST") && oDsProjectDetails.Tables["RULE_ATTRIBUTE_LIST"].Rows.Count > 0)
                    {
                        // Date-typed rule attribute values are treated as server local time and
                        // rewritten in place into moBaton.clientTimeZone. Rows of other types and
                        // empty values are left unchanged, and an ATTRIBUTE_DATA_TYPE that fails
                        // to parse sets iValue to 0 before the comparison.
                        for (int iCtr = 0; iCtr < oDsProjectDetails.Tables["RULE_ATTRIBUTE_LIST"].Rows.Count; iCtr++)
                        {
                            int.TryParse(oDsProjectDetails.Tables["RULE_ATTRIBUTE_LIST"].Rows[iCtr]["ATTRIBUTE_DATA_TYPE"].ToString(), out iValue);

                            if (iValue == (int)CEnumerator.Project.RuleAttributeDataType.Date && oDsProjectDetails.Tables["RULE_ATTRIBUTE_LIST"].Rows[iCtr]["ATTRIBUTE_VALUE"].ToString().Length > 0)
                            {
                                // ConvertTimeZone takes the stored string, and its result
                                // overwrites ATTRIBUTE_VALUE in the same row.
                                oDsProjectDetails.Tables["RULE_ATTRIBUTE_LIST"].Rows[iCtr]["ATTRIBUTE_VALUE"] = CSQLManager.ConvertTimeZone(oDsProjectDetails.Tables["RULE_ATTRIBUTE_LIST"].Rows[iCtr]["ATTRIBUTE_VALUE"].ToString(), System.TimeZoneInfo.Local, moBaton.clientTimeZone);
                            }
                        }
                    }

                    if (oDsProjectDetails.Tables.Contains("RULE_ATTRIBUTE_DETAILS") && oDsProjectDetails.Tables["RULE_ATTRIBUTE_DETAILS"].Rows.Count > 0)
                    {
                        // Same conversion for the attribute detail table. Both rule attribute
                        // tables exist only when Rules was requested or everything was loaded, and
                        // the Contains checks skip them otherwise.
                        for (int iCtr = 0; iCtr < oDsProjectDetails.Tables["RULE_ATTRIBUTE_DETAILS"].Rows.Count; iCtr++)
                        {
                            int.TryParse(oDsProjectDetails.Tables["RULE_ATTRIBUTE_DETAILS"].Rows[iCtr]["ATTRIBUTE_DATA_TYPE"].ToString(), out iValue);

                            if (iValue == (int)CEnumerator.Project.RuleAttributeDataType.Date && oDsProjectDetails.Tables["RULE_ATTRIBUTE_DETAILS"].Rows[iCtr]["ATTRIBUTE_VALUE"].ToString().Length > 0)
                            {
                                oDsProjectDetails.Tables["RULE_ATTRIBUTE_DETAILS"].Rows[iCtr]["ATTRIBUTE_VALUE"] = CSQLManager.ConvertTimeZone(oDsProjectDetails.Tables["RULE_ATTRIBUTE_DETAILS"].Rows[iCtr]["ATTRIBUTE_VALUE"].ToString(), System.TimeZoneInfo.Local, moBaton.clientTimeZone);
                            }
                        }
                    }
                }

                //custom properties are stored in different tables - a call is made separately to retrieve the custom properties.
                if (bProjectPropertiesNull || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.CustomProperties))
                {
                    // Custom properties come from CCustomProperties rather than the batched SQL.
                    // They are appended after the positional naming, so they never shift any table
                    // index.
                    CCustomProperties oCCustomProperties = new CCustomProperties(ref moBaton);
                    oDsTemplateDetails = new DataSet();
                    CEnumerator.ReturnCode retCodeComments = oCCustomProperties.GetCustomProperties(CEnumerator.Objects.Project, iOrderID, -1, ref oDsTemplateDetails);
                    // This returns Failure even though oDsProjectDetails already holds the batched
                    // tables, so callers must check the return code rather than the DataSet
                    // contents.
                    if (retCodeComments == CEnumerator.ReturnCode.Failure)
                    {
                        return eReturnCode;
                    }
                    if (oDsTemplateDetails != null && oDsTemplateDetails.Tables.Count > 0)
                    {
                        // Only the first returned table is carried over. It is renamed and then
                        // copied, because a DataTable that already belongs to oDsTemplateDetails
                        // cannot be added to a second DataSet.
                        oDsTemplateDetails.Tables[0].TableName = "CUSTOM_PROPERTIES";
                        oDsProjectDetails.Tables.Add(oDsTemplateDetails.Tables["CUSTOM_PROPERTIES"].Copy());
                    }
                }

                // Success is set only after every step above completes without an early return or
                // exception.
                eReturnCode = CEnumerator.ReturnCode.Successfull;
            }
            catch (Exception Ex)
            {
                // Any exception, such as a missing column in a rule table, becomes message 1
                // carrying the exception text, and eReturnCode stays Failure.
                aMessage = new List<string>();
                aMessage.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, aMessage, 1), "", -1, -1, "", (int)CEnumerator.Message.GeneralType.Internal, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // Diagnose Wrench Invocation
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // Exit Cleanup
                oCDiagnostics = null;
                // The exit diagnosis above runs on every path, including the early returns inside
                // try. Nulling the locals does not affect oDsProjectDetails, which the caller
                // keeps through the ref parameter.
                oCDBManager = null;
                oDsTemplateDetails = null;
                aSql = null;
                aDBTableNames = null;
                aParm = null;
                aMessage = null;
                aValues = null;
                aValues = null;
            }

            // Reached after try completes or after the catch; early returns inside try skip this
            // line but still run finally.
            return eReturnCode;
        }

        /// <summary>
        /// Runs a series of checks and keeps going after most failures, logging a message for each
        /// one and setting bIncludeMembersWithOutRule. User and order existence are checked
        /// whenever the parameter test passes, while the project security checks are skipped for
        /// exempted requests. The method returns Successfull only if no check set the flag.
        /// </summary>
        public CEnumerator.ReturnCode ValidateGetProjectDetails(int iOrderID, string sLoginName, List<CEnumerator.Project.ProjectProperties> eProjectProperties)
        {
            CDiagnostics oCDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oCDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            DataSet oDsParameters = null;
            DataSet oDsTemp = null;
            List<string> aMessage = null;
            List<string> aValues = null;
            string sSql = string.Empty;
            // Holds the user's ENABLE_PROJ_SECURITY value, and the -1 start value is what the
            // below-zero test later treats as a failed lookup.
            int iEnableProjectSecurity = -1;    //Fix 4500 -0 Disabled, 1 - Enabled
            int iCount = -1;
            // When true, the whole project security block is skipped.
            bool bIgnoreProjetSecuity = false;           // Fix 4500
            // This is the failure flag for the entire validation: any failing check sets it, and
            // it alone decides the return code at the end.
            bool bIncludeMembersWithOutRule = false;
            
            try
            {
                // Diagnose Wrench Invocation
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // A null sLoginName throws here and ends in the catch path with message 1 and
                // Failure, while an empty one gets message 2.
                if (iOrderID < 0 || sLoginName.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null, 1), "", -1, -1, "", (int)CEnumerator.Message.GeneralType.Internal, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    return eReturnCode;
                }
                
                oCDBManager = new CDBManager(ref moBaton);

                //check whether user exist or not
                oDsParameters = new DataSet();
                // Parameters are rebuilt for each lookup, so a condition from one query never
                // carries into the next.
                CSQLManager.MakeParm(ref oDsParameters, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, sLoginName, CEnumerator.DBManager.DBOperators.Equals);
                // A missing user is logged with message 278 but does not stop the order check, so
                // the caller can receive both messages from one call.
                if (oCDBManager.GetRowCount("USER_MSTR", "USER_NAME", oDsParameters) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 278, null, 1), "", -1, -1, "", (int)CEnumerator.Message.GeneralType.Internal, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    bIncludeMembersWithOutRule = true;
                }

                //check whether Order exist or not
                oDsParameters = new DataSet();
                CSQLManager.MakeParm(ref oDsParameters, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iOrderID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oCDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsParameters) < 1)
                {
                    // A missing order is logged with message 279, and processing continues.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 279, null, 1), "", -1, -1, "", (int)CEnumerator.Message.GeneralType.Internal, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                    bIncludeMembersWithOutRule = true;
                }

                // check whether user has right to view the Order 
                oDsParameters = new DataSet();
                CSQLManager.MakeParm(ref oDsParameters, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text, sLoginName, CEnumerator.DBManager.DBOperators.Equals);
                // Read unconditionally, before the exemption tests decide whether the security
                // block runs.
                oCDBManager.GetFieldValue("USER_MSTR", "ENABLE_PROJ_SECURITY", ref iEnableProjectSecurity, oDsParameters);

                // Fix 4500 -Start
                if (eProjectProperties != null && eProjectProperties.Count == 1 && eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Members))
                {
                    // if user has right to view only the member details bIgnoreProjetSecuity is true
                    aValues = new List<string>();
                    aValues.Add(sLoginName);
                    aValues.Add(iOrderID.ToString());

                    // Only a request for exactly one property, Members, can be exempted here, and
                    // only if this query returns at least one row for the login and order. An
                    // empty or missing result leaves the flag false.
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 286, aValues); // CHECK_USER_TO_VIEW_ONLY_MEMBERS_DETAILS
                    oDsTemp = new DataSet();
                    oDsTemp = oCDBManager.GetData(sSql);
                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                    {
                        bIgnoreProjetSecuity = true;
                    }
                }

                // The request is also exempt when exactly one property is requested and it is
                // Rules, ProjectSettings, ResponseLetters or FileMatching; a list such as [Rules,
                // Boards] is not exempt. The trailing || keeps an exemption already granted by the
                // Members check.
                if ((eProjectProperties != null 
                    && eProjectProperties.Count == 1 
                    && ( eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.Rules)
                    || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.ProjectSettings)          // Fix 8309
                    || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.ResponseLetters)          //Fix 9178
                    || eProjectProperties.Contains(CEnumerator.Project.ProjectProperties.FileMatching))            //Fix 20335
                    ) || bIgnoreProjetSecuity)
                {
                    // if user has to view the rule details bIgnoreProjetSecuity is true
                    bIgnoreProjetSecuity = true;
                }

                if (!bIgnoreProjetSecuity) // Fix 4500
                {
                    // Below zero means the ENABLE_PROJ_SECURITY lookup gave no usable value, so
                    // message 221 is logged and the checks continue.
                    if (iEnableProjectSecurity < 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 221, null, 1), "", -1, -1, "", (int)CEnumerator.Message.GeneralType.Internal, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                        bIncludeMembersWithOutRule = true;
                    }

                    // Only a value of 1 triggers the membership query. A value of 0 skips it, but
                    // CheckSecurity below still runs.
                    if (iEnableProjectSecurity == 1)
                    {
                        aValues = new List<string>();
                        aValues.Add(sLoginName);
                        aValues.Add(iOrderID.ToString());

                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 88, aValues); // CHECK_USER_TO_VIEW_PROJECT
                        oDsTemp = new DataSet();
                        oDsTemp = oCDBManager.GetData(sSql);
                        // A null or table-less result ends validation at once with message 26 of
                        // the Shared module, unlike the other checks, which continue.
                        if (oDsTemp == null || oDsTemp.Tables.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Shared, 26, null, 1), "", -1, -1, "", (int)CEnumerator.Message.GeneralType.Internal, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                            return eReturnCode;
                        }

                        // Reads COUNT from the first row, and a non-numeric value leaves iCount at
                        // 0, which counts as no access. Example: COUNT 0 logs Security message 60
                        // with "view" and "project" as its arguments.
                        int.TryParse(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString(), out iCount);
                        if (iCount < 1)
                        {
                            aMessage = new List<string>();
                            aMessage.Add("view");
                            aMessage.Add("project");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Security, 60, aMessage, 1), "", -1, -1, "", (int)CEnumerator.Message.GeneralType.Internal, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
                            bIncludeMembersWithOutRule = true;
                        }
                    }

                    CSecurity oCSecurity = new CSecurity(ref moBaton);
                    // Every non-exempt request also goes through CheckSecurity for ViewProject.
                    // Any result other than Allowed fails validation without adding a message
                    // here.
                    if (oCSecurity.CheckSecurity(CEnumerator.Objects.Project, iOrderID, CEnumerator.Project.Security.ViewProject, sLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                    {
                        bIncludeMembersWithOutRule = true;
                    }
                }

                if (!bIncludeMembersWithOutRule)
                {
                    // Reached only when none of the user, order, setting, membership or
                    // CheckSecurity checks set the flag.
                    eReturnCode = CEnumerator.ReturnCode.Successfull;
                }
            }
            catch (Exception Ex)
            {
                aMessage = new List<string>();
                aMessage.Add(Ex.Message);
                // Exceptions become message 1 with the exception text, and the return code stays
                // Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, aMessage, 1), "", -1, -1, "", (int)CEnumerator.Message.GeneralType.Internal, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // Diagnose Wrench Invocation
                oCDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // Exit Cleanup
                oCDiagnostics = null;
                oCDBManager = null;
                oDsParameters = null;
                oDsTemp = null;
                aMessage = null;
                aValues = null;
            }

            return eReturnCode;
        }
    }
}
