/*
 * Builds and runs a document search from a request DataSet made of named criteria tables, and
 * hands back the result rows through a ref DataSet. The main overload reads the input in a fixed
 * order: content search, personal folders, search purpose, standard criteria, custom index
 * criteria, listing filter fields, an optional extra condition from the caller, and then sort and
 * paging. Along the way it grows four strings: a select list, a WHERE clause, a space-separated
 * fragment string and a comma-separated column list. Boolean flags shared by those sections stop a
 * fragment pair from being added twice when one field shows up in several sections. The strings,
 * keyword and paging values go to MakeQueryCreation, and the query and CN list it returns are run
 * through CDBManager.GetData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using Newtonsoft.Json;
using PelvaNix;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns Success only after the query has been built and run. Every early return and any
        /// exception leaves GenericError, with a message added to moBaton. The input must hold
        /// every named table read below; a missing name makes the Tables indexer return null, and
        /// the throw that follows is caught. sAdditionalFilterCondition must not be null, because
        /// its Length is always read further down.
        /// </summary>
        public ReturnCode SearchDocument(DataSet oDsInput, ref DataSet oDsSearchResults,string sAdditionalFilterCondition)
        {
            // Starts as GenericError so that each early return below reports failure without
            // setting rc again.
            ReturnCode rc = ReturnCode.GenericError;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Project is the default search type. Only a SEARCH_TYPE equal to the numeric value of
            // SearchType.All switches it.
            Document.SearchType eSearchType = CEnumerator.Document.SearchType.Project;  // Default
            CDBManager oDBManager = null;
            // The select list always starts with the document id under the alias ITEM_ID. Listing
            // filter fields or default column sets are appended after it.
            string sItemSelect = "IDOC_ID AS ITEM_ID";
            // The base filter leaves out id -1, shortcut and email document types, dependent
            // documents and confidential ones. ISNULL counts a null confidential flag as 0, so
            // those rows stay in.
            string sWhereCondition = "WHERE IDOC_ID <> -1 AND DOC_TYPE <> " + (int)CEnumerator.Document.Type.Shortcut + " AND  DOC_TYPE <> " + (int)CEnumerator.Document.Type.Email + " AND IS_DEPENDENT = 0 AND ISNULL(IS_CONFIDENTIAL, 0) <> " + (int)CEnumerator.Document.IsConfidential.Yes;
            string sOrderByConditions = string.Empty;
            string sQuery = string.Empty;
            string sSQL = string.Empty;
            // The column list starts with a placeholder alias, so it is never empty and later
            // appends can safely lead with " , ".
            string sDocListingCondition = ",'' AS TEMP_DOC_NO";
            // Space-separated fragments from the sections below are collected here and passed to
            // MakeQueryCreation with the personal-folder flag.
            string sPersonalCondition = string.Empty;
            string sCNList = string.Empty;
            string sKeyword = string.Empty;
            List<string> szSQL = null;
            List<string> szParameters = null;
            int iPageSize = -1;
            int iCurrentPage = -1;
            DataTable dtIndex = null;
            DataSet oDsCustSearch = null;
            DataSet oDsData = null;
            Boolean isPersonalChecked = false;

            // These flags are shared across the criteria, filter-field and extra-condition
            // sections. Each fragment pair is emitted at most once per call, whichever section
            // sees its field first.
            bool bGroupCodeAdded = false;
            bool bGroupCodeFieldAdded = false;
            bool bAreaCodeAdded = false;
            bool bAreaFieldAdded = false;
            bool bTransmittalRefNoAdded = false;
            bool bLatestTransRefNoAdded = false;
            bool bGroupDescriptionAdded = false;
            bool bWorkFlowTeamIdAdded = false;
            bool bWorkFlowStageAdded = false;
            string sFilterFields = string.Empty;
            bool bResourceAdded = false;
            bool bStageAdded = false;
            bool bCorrespondenceReferenceAdded = false;
            bool bCompanyOrderTypeAdded = false;
            try
            {
                // Diagnostic logs
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                // Missing or table-less input is reported as InputNotExist before any validation
                // or database work takes place.
                if (oDsInput == null || oDsInput.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Message.Code.InputNotExist), "", (int)CEnumerator.Message.Type.Error);
                    return rc;
                }

                // ValidateDocumentSearch is responsible for its own error message; this method
                // just returns GenericError.
                if (ValidateDocumentSearch(oDsInput) == ReturnCode.GenericError) { return rc; }

                oDBManager = new CDBManager(ref moBaton);
                CTools oTools = new CTools(ref moBaton);
                // SEARCH_TYPE is compared as the text of the enum's integer value, for example "1"
                // rather than the enum name.
                if (oDsInput.Tables[0].Rows[0]["SEARCH_TYPE"].ToString().Equals(((int)Document.SearchType.All).ToString()))
                {
                    eSearchType = CEnumerator.Document.SearchType.All;
                }

                // A non-empty content criteria table turns on the content search, which limits
                // results to whatever filter text ContentSearch returns.
                if (oDsInput.Tables["INPUT_CONTENT_SEARCH_CRITERIA_DETAILS"].Rows.Count > 0) // Content's Search
                {
                    int iContentSearchLimit = 1000;
                    // ROW_COUNT doubles as the content result limit. When parsing fails, TryParse
                    // writes 0 over the 1000 set just above, so the check below restores 1000 for
                    // both a blank value and an explicit zero.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROW_COUNT"].ToString(), out iContentSearchLimit);
                    if (iContentSearchLimit == 0)
                    {
                        iContentSearchLimit = 1000;
                    }

                       oDsData = null;
                       dtIndex = null;
                       oDsData = new DataSet();
                       dtIndex = new DataTable();
                       // The criteria table is copied because a DataTable can belong to only one
                       // DataSet, and the original still belongs to oDsInput.
                       dtIndex = oDsInput.Tables["INPUT_CONTENT_SEARCH_CRITERIA_DETAILS"].Copy();
                       oDsData.Tables.Add(dtIndex);
                    // RETRIEVE TC SEARCH TOOL'S RESULT ROWS.
                    // ContentSearch (CDocument.CollectPersonalFolderDetails) answers WrenchExceptionOccurred on each refusal, never the GenericError compared here
                    if (ContentSearch(oDsData, iContentSearchLimit, ref sFilterFields) != ReturnCode.WrenchSuccess) { return rc; }
                    // ContentSearch fills sFilterFields through ref. When it has text, that text
                    // is added to the WHERE clause inside parentheses.
                    if (sFilterFields.Length > 0)
                    {
                        sWhereCondition = sWhereCondition + " AND (" + sFilterFields + ")";
                    }
                    else
                    {
                        // When there is no filter text, the FILE_ID=-1 condition is added, so a
                        // content search with no hits narrows the results instead of dropping the
                        // content restriction.
                        sWhereCondition += " AND (FILE_ID=-1)";
                    }
                }

                // The personal folder criteria also go to their helper as a copied table, for the
                // same single-owner reason as the content criteria.
                if (oDsInput.Tables["INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    List<string> szSQLList = null;
                       oDsData = null;
                       dtIndex = null;
                       szSQLList = new List<string>();
                       oDsData = new DataSet();
                       dtIndex = new DataTable();
                       dtIndex = oDsInput.Tables["INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS"].Copy();
                       oDsData.Tables.Add(dtIndex);

                    // Only a GenericError result ends the search here. Any other return code lets
                    // processing continue with whatever szSQLList holds.
                    if (CollectPersonalFolderDetails(oDsData, ref szSQLList) == ReturnCode.GenericError) { return rc; }

                    if (szSQLList != null && szSQLList.Count > 0)
                    {
                        // Only the first statement in the list is used. It marks the search as
                        // personal, and that flag changes how MakeQueryCreation builds the query.
                        sPersonalCondition = sPersonalCondition + " " + szSQLList[0];
                        isPersonalChecked = true;
                    }
                    else
                    {
                        // When no personal folder fragment comes back, the FILE_ID=-1 condition is
                        // added, the same narrowing used for an empty content search.
                        sWhereCondition += " AND (FILE_ID=-1)";
                    }
                }

                // A DBNull value gives an empty string from ToString, so the length test also
                // skips a purpose that was never set.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEARCH_PURPOSE"] != null && oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEARCH_PURPOSE"].ToString().Length > 0)
                {
                    // Unlike SEARCH_TYPE, the purpose is compared with the enum member's name, so
                    // the input must carry the name text rather than a number.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEARCH_PURPOSE"].ToString().Equals(CEnumerator.Document.SearchPurpose.DocumentRecall.ToString()))
                    {
                        // For document recall, a fixed condition is ANDed into the WHERE clause.
                        // No join fragment is added.
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ConditionIsDocumentRecallOrNot);
                        sWhereCondition = sWhereCondition + " AND " + sSQL;
                    }
                    else if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SEARCH_PURPOSE"].ToString().Equals(CEnumerator.Document.SearchPurpose.UserFile.ToString()))
                    {
                        // For the user-file purpose, the logged-in user's id is filled into the
                        // UserFilesJoin statement, and the result goes into the fragment string,
                        // not the WHERE clause.
                        szParameters = new List<string>();
                        szParameters.Add(moBaton.miLoginId.ToString());
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.UserFilesJoin, szParameters);
                        sPersonalCondition = sPersonalCondition + " " + sSQL;
                    }
                }

                // Each block below looks for a field name anywhere in the standard criteria. It
                // adds a join fragment to sPersonalCondition and a matching column to
                // sDocListingCondition, then sets the flag so later sections skip that pair.
                if (oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    if (!bGroupCodeAdded)
                    {
                        // A criterion on either GROUP_CODE or GROUP_DESC brings in the single
                        // group fragment pair. The filter-field section will then leave out its
                        // separate group code and description columns.
                        if (oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Select("FIELD_NAME = 'GROUP_CODE' OR FIELD_NAME = 'GROUP_DESC'").Length > 0)
                        {
                            bGroupCodeAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.TablePRProjectGroupINDOCUMENTTABLE);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.FindGroupMatchInDocumentTable);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    if (!bAreaCodeAdded)
                    {
                        if (oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Select("FIELD_NAME = 'AREA_CODE'").Length > 0)
                        {
                            // Both area flags are set. This stops the filter-field loop from
                            // adding its own area column on top of the area match column added
                            // here.
                            bAreaCodeAdded = bAreaFieldAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProjectResourcesJoininDocTable);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.FindAreaMatchInDocumentTable);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    if (!bTransmittalRefNoAdded)
                    {
                        if (oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Select("FIELD_NAME = 'TRANSMITTAL_REF_NO'").Length > 0)
                        {
                            bTransmittalRefNoAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.TableTransDocINDOCUMENTTABLE);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.FindTransdocMatchInDocumentTable);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    if (!bWorkFlowTeamIdAdded)
                    {
                        //IMPLEMENT WORKFLOW AS SIMILARLY CHECK IN TRANSMITTAL'S SEARCH
                        if (oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Select("FIELD_NAME = 'WF_TEAM_ID'").Length > 0)
                        {
                            bWorkFlowTeamIdAdded = true;
                            // The workflow join is added only when no keyword search is present.
                            // The workflow column is added in both cases.
                            if (oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count == 0)//IF NO KEYWORD SEARCH
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.JoinWFWORKFLOWINDOCUMENTTABLE);
                                sPersonalCondition = sPersonalCondition + " " + sSQL;
                            }

                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessWFWORKFLOWINDOCTABLE);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    if (!bCorrespondenceReferenceAdded)
                    {
                        if (oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Select("FIELD_NAME = 'CORRESPONDENCE_REF_NO'").Length > 0)
                        {
                            bCorrespondenceReferenceAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.TableCorrespondenceIndexItemsINDOCUMENTTABLE);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessCorrespondenceIndexItemsINDOCTABLE);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    if (!bCompanyOrderTypeAdded)
                    {
                        if (oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Select("FIELD_NAME = 'ORDER_TYPE_DESC'").Length > 0)
                        {
                            bCompanyOrderTypeAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.TableCompanyOrderTypeINDOCUMENTTABLE);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessCompanyOrderTypeINDOCTABLE);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }

                    if (!bResourceAdded)
                    {
                        // Resources need only a column fragment and no join, so only the column
                        // list changes.
                        if (oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Select("FIELD_NAME = 'CURRENT_STAGE_RESOURCES'").Length > 0)
                        {
                            bResourceAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.FindResourcesMatchInDocumentTable);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }

                    // Standard criteria are turned into conditions with the custom flag false.
                    // Both the WHERE clause and the fragment string can be extended through ref.
                    if (MakeFilterCondition(false, oDsInput.Tables["INPUT_DOC_CRITERIA_DETAILS"], ref sWhereCondition, ref sPersonalCondition) == ReturnCode.GenericError)
                        return rc;
                }

                // Custom index columns are needed for any of three cases: custom criteria exist, a
                // listing filter field name starts with "Char_", or the extra condition mentions
                // "Char_".
                if (oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Rows.Count > 0 ||
                    (oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows.Count > 0 && oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME like 'Char_%'").Length > 0)
                    || (sAdditionalFilterCondition.Length > 0 && sAdditionalFilterCondition.Contains("Char_")))
                {
                    oDsCustSearch = null;
                    oDsCustSearch = new DataSet();
                    List<string> szSQLList = new List<string>();
                    // The DocumentIndexTables statement takes a single parameter, passed here as
                    // the text "0".
                    szSQLList.Add(0.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CustomIndex, (int)CEnumerator.SQLStatement.Code.DocumentIndexTables, szSQLList);
                    oDsCustSearch = oDBManager.GetData(sSQL, false);
                    if (oDsCustSearch != null && oDsCustSearch.Tables.Count > 0 && oDsCustSearch.Tables[0].Rows.Count > 0)
                    {
                        // The database returns the custom columns as one ready-made list in
                        // FIELDS_LIST. Only the first row is read, and when nothing comes back no
                        // custom columns are added.
                        sDocListingCondition = sDocListingCondition + " , " + oDsCustSearch.Tables[0].Rows[0]["FIELDS_LIST"].ToString();
                    }

                    if (oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"].Rows.Count > 0)
                    {
                        // Custom criteria go through the same builder with the custom flag true.
                        // The custom columns are added even when only filter fields or the extra
                        // condition asked for them.
                        if (MakeFilterCondition(true, oDsInput.Tables["INPUT_DOC_CUST_CRITERIA_DETAILS"], ref sWhereCondition, ref sPersonalCondition) == ReturnCode.GenericError)
                            return rc;
                    }
                }

                // Every filter field row adds its name to the select list. The fragment checks
                // inside the loop either scan the whole table, firing on the first pass and then
                // held off by their flag, or test only the current row.
                if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows.Count > 0) // On Listing page, user will select filter fields other than Document Criteria/index fields
                {
                    for (int count = 0; count < oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows.Count; count++)
                    {
                        // The group code and description columns are considered only when the
                        // standard criteria have not already added the group fragment pair.
                        if (bGroupCodeAdded == false)
                        {
                            if (!bGroupCodeFieldAdded)
                            {
                                if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'GROUP_CODE'").Length > 0)
                                {
                                    bGroupCodeFieldAdded = true;
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ZENDAVOClientGroupDetail);
                                    sDocListingCondition = sDocListingCondition + " , " + sSQL;
                                }
                            }

                            if (!bGroupDescriptionAdded)
                            {
                                if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'GROUP_DESC'").Length > 0)
                                {
                                    bGroupDescriptionAdded = true;
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ZENDAVOClientGroupDescription);
                                    sDocListingCondition = sDocListingCondition + " , " + sSQL;
                                }
                            }
                        }
                        if (!bLatestTransRefNoAdded)
                        {
                            // The latest transmittal reference needs both a join and a column, and
                            // it can also be switched on later by the extra condition.
                            if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'LATEST_TRANS_REFNO'").Length > 0)
                            {
                                bLatestTransRefNoAdded = true;
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.TableLatestTransDocINDOCUMENTTABLE);
                                sPersonalCondition = sPersonalCondition + " " + sSQL;
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.JoinDocTransAsassociateDocTransinDocumentTable);
                                sDocListingCondition = sDocListingCondition + " , " + sSQL;
                            }
                        }

                        if (!bResourceAdded)
                        {
                            if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows[count]["FIELD_NAME"].ToString().Equals("CURRENT_STAGE_RESOURCES"))
                            {
                                bResourceAdded = true;
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.FindResourcesMatchInDocumentTable);
                                sDocListingCondition = sDocListingCondition + " , " + sSQL;
                            }
                        }

                        if (!bStageAdded)
                        {
                            if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows[count]["FIELD_NAME"].ToString().Equals("CURRENT_STAGE"))
                            {
                                bStageAdded = true;
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.GetCurrentStage);
                                sDocListingCondition = sDocListingCondition + " , " + sSQL;
                            }
                        }

                        if (!bWorkFlowStageAdded)
                        {
                            if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows[count]["FIELD_NAME"].ToString().Equals("STAGE_NAME") || oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows[count]["FIELD_NAME"].ToString().Equals("SENT_TO"))
                            {
                                bWorkFlowStageAdded = true;
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.JoinWFStageINDOCUMENTTABLE);
                                sPersonalCondition = sPersonalCondition + " " + sSQL;
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessWFStageINDOCTABLE);
                                sDocListingCondition = sDocListingCondition + " , " + sSQL;
                            }
                        }

                        // CN_REF_NO and CR_REF_NO have no flag. Each row with one of those names
                        // appends its fragment, and the extra-condition section checks this table
                        // so it does not add them again.
                        if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows[count]["FIELD_NAME"].ToString().Equals("CN_REF_NO"))
                        {
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessCNCodeFromDT);
                            // When the column list is empty, the fragment still gets a leading
                            // comma, so the list always begins with a separator.
                            if (sDocListingCondition.Length > 0)
                            {
                                sDocListingCondition = sDocListingCondition + " , " + sSQL;
                            }
                            else
                            {
                                sDocListingCondition = " , " + sSQL;
                            }
                        }
                        if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows[count]["FIELD_NAME"].ToString().Equals("CR_REF_NO"))
                        {
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessCRCodeFromDT);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                        if (!bAreaFieldAdded)
                        {
                            // Area code is tested on the current row only, and only when the
                            // standard criteria or the extra condition have not already set the
                            // area flag.
                            if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows[count]["FIELD_NAME"].ToString().Equals("AREA_CODE"))
                            {
                                bAreaFieldAdded = true;
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessAreaCodeINDOCTABLE);
                                sDocListingCondition = sDocListingCondition + " , " + sSQL;
                            }
                        }
                        //DASHBOARD WORKFLOW PROJECT CHANGE ITEM
                        if (!bWorkFlowTeamIdAdded)  // SERACH BY ANY WORKFLOW TEAM SELECTED ON DASHBOARD SCREEN
                        {
                            //IMPLEMENT WORKFLOW AS SIMILARLY CHECK IN TRANSMITTAL'S SEARCH
                            if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'WF_TEAM_NAME'").Length > 0)
                            {
                                bWorkFlowTeamIdAdded = true;
                                if (oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count == 0)//IF NO KEYWORD SEARCH
                                {
                                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.JoinWFWORKFLOWINDOCUMENTTABLE);
                                    sPersonalCondition = sPersonalCondition + " " + sSQL;
                                }
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessWFWORKFLOWINDOCTABLE);
                                sDocListingCondition = sDocListingCondition + " , " + sSQL;
                            }
                        }
                        // The raw field name is added to the select list, so every filter field
                        // must name a column that the built query exposes.
                        sItemSelect = sItemSelect + " , " + oDsInput.Tables["INPUT_FILTER_FIELDS"].Rows[count]["FIELD_NAME"].ToString();
                    }
                    // The correspondence reference is checked once, after the loop, because it
                    // scans the whole filter table rather than the current row.
                    if (!bCorrespondenceReferenceAdded)
                    {
                        if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'CORRESPONDENCE_REF_NO'").Length > 0)
                        {
                            bCorrespondenceReferenceAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.TableCorrespondenceIndexItemsINDOCUMENTTABLE);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessCorrespondenceIndexItemsINDOCTABLE);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                }
                else if (oDsInput.Tables[0].Rows[0]["SEARCH_TYPE"].ToString().Equals(((int)Document.SearchType.All).ToString()))
                {
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ListingFilterFieldsDefaultFields);
                    sItemSelect = sItemSelect + " , " + sSQL;
                }
                else
                {
                    // This is done as we have placed OR Condition after 1=1 and without having any result stage is displayed in Simple Search which is not expected.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.SimpleSearchFilterFieldsDefaultFields);
                    sItemSelect = sItemSelect + " , " + sSQL;
                }

                // The extra condition is matched by substring, so a field name is seen even when
                // it sits inside a longer expression. For example, "CURRENT_STAGE_RESOURCES" also
                // matches the CURRENT_STAGE test further down.
                if (sAdditionalFilterCondition.Length > 0) // On Dashboard page, we are passing additional condition.
                {
                    if (!bGroupCodeAdded)
                    {
                        if (sAdditionalFilterCondition.Contains("GROUP_CODE") || sAdditionalFilterCondition.Contains("GROUP_DESC"))
                        {
                            // The group pair is added here only if the filter loop added neither
                            // group column. This keeps the two group fragment styles apart.
                            if (!bGroupCodeFieldAdded && !bGroupDescriptionAdded)
                            {
                                bGroupCodeAdded = true;
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.TablePRProjectGroupINDOCUMENTTABLE);
                                sPersonalCondition = sPersonalCondition + " " + sSQL;
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.FindGroupMatchInDocumentTable);
                                sDocListingCondition = sDocListingCondition + " , " + sSQL;
                            }
                        }
                    }
                    if (!bAreaCodeAdded)
                    {
                        if (sAdditionalFilterCondition.Contains("AREA_CODE"))
                        {
                            bAreaCodeAdded = bAreaFieldAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProjectResourcesJoininDocTable);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.FindAreaMatchInDocumentTable);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    if (!bTransmittalRefNoAdded)
                    {
                        if (sAdditionalFilterCondition.Contains("TRANSMITTAL_REF_NO"))
                        {
                            bTransmittalRefNoAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.TableTransDocINDOCUMENTTABLE);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.FindTransdocMatchInDocumentTable);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    if (!bWorkFlowTeamIdAdded)
                    {
                        //IMPLEMENT WORKFLOW AS SIMILARLY CHECK IN TRANSMITTAL'S SEARCH
                        if (sAdditionalFilterCondition.Contains("WF_TEAM_ID"))
                        {
                            bWorkFlowTeamIdAdded = true;
                            if (oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count == 0)//IF NO KEYWORD SEARCH
                            {
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.JoinWFWORKFLOWINDOCUMENTTABLE);
                                sPersonalCondition = sPersonalCondition + " " + sSQL;
                            }
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessWFWORKFLOWINDOCTABLE);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    if (!bCorrespondenceReferenceAdded)
                    {
                        if (sAdditionalFilterCondition.Contains("CORRESPONDENCE_REF_NO"))
                        {
                            bCorrespondenceReferenceAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.TableCorrespondenceIndexItemsINDOCUMENTTABLE);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessCorrespondenceIndexItemsINDOCTABLE);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    if (!bCompanyOrderTypeAdded)
                    {
                        if (sAdditionalFilterCondition.Contains("ORDER_TYPE_DESC"))
                        {
                            bCompanyOrderTypeAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.TableCompanyOrderTypeINDOCUMENTTABLE);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessCompanyOrderTypeINDOCTABLE);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }

                    if (!bResourceAdded)
                    {
                        if (sAdditionalFilterCondition.Contains("CURRENT_STAGE_RESOURCES"))
                        {
                            bResourceAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.FindResourcesMatchInDocumentTable);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }

                    if (!bLatestTransRefNoAdded)
                    {
                        if (sAdditionalFilterCondition.Contains("LATEST_TRANS_REFNO"))
                        {
                            bLatestTransRefNoAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.TableLatestTransDocINDOCUMENTTABLE);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.JoinDocTransAsassociateDocTransinDocumentTable);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    if (!bStageAdded)
                    {
                        if (sAdditionalFilterCondition.Contains("CURRENT_STAGE"))
                        {
                            bStageAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.GetCurrentStage);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    if (!bWorkFlowStageAdded)
                    {
                        if (sAdditionalFilterCondition.Contains("SENT_TO") || sAdditionalFilterCondition.Contains("STAGE_NAME"))
                        {
                            bWorkFlowStageAdded = true;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.JoinWFStageINDOCUMENTTABLE);
                            sPersonalCondition = sPersonalCondition + " " + sSQL;
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessWFStageINDOCTABLE);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    // The CN and CR columns are added from the extra condition only when the
                    // filter fields did not already add them in the loop.
                    if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'CN_REF_NO'").Length == 0)
                    {
                        if (sAdditionalFilterCondition.Contains("CN_REF_NO"))
                        {
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessCNCodeFromDT);
                            if (sDocListingCondition.Length > 0)
                            {
                                sDocListingCondition = sDocListingCondition + " , " + sSQL;
                            }
                            else
                            {
                                sDocListingCondition = " , " + sSQL;
                            }
                        }
                    }
                    if (oDsInput.Tables["INPUT_FILTER_FIELDS"].Select("FIELD_NAME = 'CR_REF_NO'").Length == 0)
                    {
                        if (sAdditionalFilterCondition.Contains("CR_REF_NO"))
                        {
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, (int)CEnumerator.SQLStatement.Code.ProcessCRCodeFromDT);
                            sDocListingCondition = sDocListingCondition + " , " + sSQL;
                        }
                    }
                    // Single quotes in the extra condition are swapped for a marker token before
                    // the condition is ANDed into the WHERE clause, so the clause carries the
                    // marker instead of quotes.
                    sAdditionalFilterCondition = sAdditionalFilterCondition.Replace("'", "*_ZENDAVO_SINGLE_QUOTES_*");
                    sWhereCondition = sWhereCondition + " AND ( " + sAdditionalFilterCondition + " )";
                }
                
                sOrderByConditions = string.Empty;
                // The default sort key is DOC_ID_ASSO for All searches and IDOC_ID for others. It
                // is added to the select list when the list text does not already contain that
                // name.
                if (oDsInput.Tables[0].Rows[0]["SEARCH_TYPE"].ToString().Equals(((int)Document.SearchType.All).ToString()))
                {
                    sOrderByConditions = "DOC_ID_ASSO";
                    if (!sItemSelect.Contains("DOC_ID_ASSO"))
                    {
                        sItemSelect = sItemSelect + ", DOC_ID_ASSO";
                    }
                }
                else
                {
                    sOrderByConditions = "IDOC_ID";
                    if (!sItemSelect.Contains("IDOC_ID"))
                    {
                        sItemSelect = sItemSelect + ", IDOC_ID";
                    }
                }
                // Caller sort fields come after the default key, so the default stays primary. For
                // an All search with TITLE and REV, the result is "DOC_ID_ASSO , TITLE , REV".
                if (oDsInput.Tables["INPUT_SORT_ORDER"].Rows.Count > 0)
                {
                    for (int count = 0; count < oDsInput.Tables["INPUT_SORT_ORDER"].Rows.Count; count++)
                    {
                        sOrderByConditions = sOrderByConditions + " , " + oDsInput.Tables["INPUT_SORT_ORDER"].Rows[count]["FIELD_NAME"].ToString();
                    }
                }

                // GET VALUES OF PARAMETERS RELATED TO THE PAGING
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ROW_COUNT"].ToString(), out iPageSize);
                // When either value fails to parse, TryParse writes 0 over the -1 initial value,
                // and MakeQueryCreation receives that 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PAGE_NUMBER"].ToString(), out iCurrentPage);


                // Only the VALUE of the first keyword row is used. Further keyword rows are
                // ignored.
                if (oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows.Count > 0)
                {
                    sKeyword = oDsInput.Tables["INPUT_KEYWORD_SERACH_CRITERIA_DETAILS"].Rows[0]["VALUE"].ToString();
                }
                // MakeQueryCreation puts every collected piece together and returns through ref
                // both the main query and the CN list statement.
                if (MakeQueryCreation(eSearchType, iPageSize, iCurrentPage, sDocListingCondition, sPersonalCondition,
                    sWhereCondition, sOrderByConditions, sItemSelect, sKeyword, isPersonalChecked, ref sQuery, ref sCNList) == ReturnCode.GenericError)
                    return rc;


                // The query and the CN list statement are passed together as a list to GetData,
                // and the DataSet it returns becomes the search result.
                szSQL = new List<string>();
                szSQL.Add(sQuery);
                szSQL.Add(sCNList);
                if (szSQL != null && szSQL.Count > 0)
                {
                    oDsSearchResults = new DataSet();
                    oDsSearchResults = oDBManager.GetData(szSQL, false);
                }
                
                // Success is set only after GetData returns without throwing.
                rc = ReturnCode.Success;
            }
            catch (System.Exception exc)
            {
                // An exception's message is wrapped in the generic exception message, and rc is
                // left at GenericError.
                szParameters = new List<string>();
                szParameters.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Message.Code.ExceptionGeneric, szParameters), "", (int)CEnumerator.Message.Type.Error);              
            }
            finally
            {
                // Diagnostic logs
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);

                // The locals are released in finally, so the exit diagnostic and the cleanup run
                // on every return path, early ones included.
                szSQL = null;
                szParameters = null;
                oDsData = null;
                dtIndex = null;
                oDBManager = null;
                oDsCustSearch = null;
                oDiagnostics = null;
            }
            return rc;
        }

        /// <summary>
        /// This convenience overload runs the full search with an empty extra condition. It returns
        /// the inner result code and wraps the call in its own entry and exit diagnostics.
        /// </summary>
        public ReturnCode SearchDocument(DataSet oDsInput, ref DataSet oDsSearchResults)
        {
            ReturnCode rc = ReturnCode.GenericError;
            List<string> szParameters = null;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            try
            {
                // Diagnostic logs
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEntry);

                // string.Empty is passed rather than null, because the main overload reads the
                // condition's Length without a null check.
                rc = SearchDocument(oDsInput, ref oDsSearchResults, string.Empty);
            }
            catch (System.Exception exc)
            {
                szParameters = new List<string>();
                szParameters.Add(exc.Message);
                // This catches anything that escapes the inner call. rc then keeps GenericError,
                // and the message is added to moBaton.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, (int)CEnumerator.Message.Code.ExceptionGeneric, szParameters), "", (int)CEnumerator.Message.Type.Error);              
            }
            finally
            {
                // Diagnostic logs
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionExit);

                oDiagnostics = null;
                szParameters = null;
            }
            return rc;
        }
    }
}
