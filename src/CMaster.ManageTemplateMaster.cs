/*
 * Saves a template definition for an Add, Edit or Delete request and, for vendor management
 * templates, keeps a linked spreadsheet and vendor register entry in step with it. The method
 * validates the request and, for vendor management templates, reads the uploaded spreadsheet. It
 * registers the template file, then queues SQL for the header and for each detail row and its
 * extra settings, and runs them in one ExecuteSQL call. A second batch built from the spreadsheet
 * rows runs only after the first succeeds. Finally it updates the vendor register index, sets the
 * returned file URL and template id, and logs the operation.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Document;
using Wrench_DataContract.Master;
using Wrench_DataContract.VendorManagement;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Document;
using static Wrench_Shared.CEnumerator.Masters;
using static Wrench_Shared.CEnumerator.Security;
using DocumentType = Wrench_Shared.CEnumerator.Document.DocumentType;
using Identifiers = Wrench_Shared.CEnumerator.Document.Identifiers;

namespace PelvaNix
{
    #region Master

    public partial class CMaster
    {

        //The function Manages Template Master

        public ReturnCode ManageTemplateMaster(TemplateMaster oTemplateMaster)
        {
            // Starts as Failure and only becomes Success through ExecuteSQL, so any early return
            // before the SQL runs reports Failure.
            ReturnCode returnCode = ReturnCode.Failure;
            var oDiag = new CDiagnostics(ref moBaton);
            var oDBManager = new CDBManager(ref moBaton);
            var oTools = new CTools(ref moBaton);
            var oDocument = new CDocument(ref moBaton);
            var oFileManager = new Wrench_FileManager.CFileManager(ref moBaton);
            int iNextId;                                                                            // Next number in the Id
            // Stays -1 when the header OPERATION_ID is not Add, Edit or Delete; detail rows queued
            // in that case are then keyed to template -1.
            int iTemplateId                                      = -1;
            // Holds the id reserved for the latest detail Add, so the extra-settings row written
            // just after it can reference that same detail.
            int iTemplateDetailsId                               = -1;
            // Filled by reference from ManageFile; a value above zero later means a file was
            // registered during this call, and it feeds the FILE_ID column and the vendor register
            // step.
            int iFileId                                          = -1;
            CUtility oUtility                                    = null;
            // The Edit branch of the header switch writes into this initial instance, while Add
            // and every detail row replace it with a fresh DataSet first.
            DataSet oDataSet                                     = new DataSet();
            // Holds the rows read from a vendor management spreadsheet; it stays null for other
            // categories and decides both the desktop-connector switch and the second SQL batch.
            DataSet oDataSetOnlyXLData                           = null;
            List<string> slParam                                 = null;
            List<string> slList                                  = null;
            List<string> slSql                                   = new List<string>();
            // Filled by ManageVendorManagementTemplate with statements derived from the
            // spreadsheet rows, run only after the main batch succeeds.
            List<string> slSqlVendComp                           = new List<string>();
            string sFileName                                     = string.Empty;
            string sTempUrl                                      = string.Empty;
            // Despite its name, this is reused in the detail Delete branch to build the extra
            // filter fragment passed to DeleteTemplateMoreInfo2.
            string sFilePath                                     = string.Empty;
            string sFileUrl                                      = string.Empty;

            List<string> slReadErrors                            = new List<string>();
            // Zero means no existing vendor register index row was found, or none was looked up as
            // on Add; a positive value selects the edit path for the register.
            int iVendorRegisterIndexId                           = 0;
            DataSet oDSVendorRegisterIndex                       = null;

            // Turned off when the uploaded spreadsheet has an empty first table, which stops file
            // registration and the vendor register step that depend on it.
            bool bUseDesktopConnector                            = true;

            try
            {
                // Paired with the EndMethod call in the finally block, which runs on every exit
                // including the early returns.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.StartMethod);

                // A request rejected by validation returns Failure before any file or database
                // work is done.
                if (ValidateManageTemplateMaster(oTemplateMaster) == ReturnCode.Failure)
                {
                    return returnCode;
                }

                oUtility = new CUtility(ref moBaton);

                if (oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Add || oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Edit)
                {
                    // Both checks must hold; if the URL is set but TEMPLATE_FILE_NAME is null, the
                    // Length access throws and the catch block reports the exception message.
                    if (oTemplateMaster.templateHeader.TEMPLATE_FILE_URL != null && oTemplateMaster.templateHeader.TEMPLATE_FILE_NAME.Length > 0)
                    {
                        if (oTemplateMaster.templateHeader.TEMPLATE_CATEGORY_ID == (int)TemplateCategory.VendorManagement)
                        {
                            oDataSetOnlyXLData = new DataSet();
                            // The final argument true is passed through to the reader; any read
                            // errors it collects are copied to the baton messages and the method
                            // stops with Failure.
                            if (ReadVendorManagementTemplateFile(oTemplateMaster.templateHeader.TEMPLATE_FILE_URL, ref oDataSetOnlyXLData, ref slReadErrors, true) != ReturnCode.Success)
                            {
                                moBaton.Messages.AddRange(slReadErrors);
                                return returnCode;
                            }

                            // Example: a spreadsheet whose first sheet yields zero rows sets the
                            // flag to false and clears the URL, so ManageFile below is skipped and
                            // the second SQL batch has nothing to add.
                            if (oDataSetOnlyXLData != null && oDataSetOnlyXLData.Tables.Count > 0 && oDataSetOnlyXLData.Tables[0].Rows.Count == 0)
                            {
                                bUseDesktopConnector = false;
                                oTemplateMaster.templateHeader.TEMPLATE_FILE_URL = null;
                            }
                        }
                    }
                }

                if (oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Add || oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Edit)
                {
                    // Re-checks the URL because the step above may have cleared it; the file is
                    // registered only when a URL, a non-empty name and the connector flag are all
                    // present.
                    if (oTemplateMaster.templateHeader.TEMPLATE_FILE_URL != null & bUseDesktopConnector && oTemplateMaster.templateHeader.TEMPLATE_FILE_NAME.Length > 0)
                    {
                        // ManageFile registers the template file under the Masters_Template
                        // document type and returns its id through iFileId, which the header
                        // columns and the vendor register condition use later.
                        if (oDocument.ManageFile(DocumentType.Masters_Template, oTemplateMaster.templateHeader.TEMPLATE_FILE_NAME, oTemplateMaster.templateHeader.TEMPLATE_FILE_URL, "", 0, ref iFileId, "", -1, "", "", 0, 0, 0, null, -1, -1) != ReturnCode.Success)
                        {
                            slParam = new List<string>();
                            slParam.Add("Failed to update template file");
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, MessageId.GeneralException, slParam), "");
                            return returnCode;
                        }
                    }
                }

                // Only the three known operations produce header SQL; any other value queues
                // nothing here, leaving the detail statements, if any, as the only batch.
                switch (oTemplateMaster.templateHeader.OPERATION_ID)
                {
                    case (int)OperationType.Add:
                        // Reserves the next TEMPLATE_ID before any SQL runs, so the new id can key
                        // both the header row and every detail row queued in this same batch.
                        iNextId = GetNextId(CEnumerator.Masters.Identifiers.TEMPLATE_ID, 1);
                        iTemplateId = iNextId;
                        oDataSet = new DataSet();

                        // MakeParm appends one column and value pair to the DataSet; the collected
                        // pairs are later turned into a statement by GetSQL or GetSetStatement.
                        CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_ID", DBManager.DataTypes.Integer, iNextId.ToString(), DBManager.DBOperators.SET);

                        if (oTemplateMaster.templateHeader.TEMPLATE_NAME != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_NAME", DBManager.DataTypes.String, oTemplateMaster.templateHeader.TEMPLATE_NAME, DBManager.DBOperators.SET);
                        }

                        CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_CATEGORY_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.TEMPLATE_CATEGORY_ID.ToString(), DBManager.DBOperators.SET);
                        // TEMPLATE_FILE_TYPE and OBJECT_TYPE are written without a null check on
                        // Add, while every optional field below is only written when supplied.
                        CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_FILE_TYPE ", DBManager.DataTypes.String, oTemplateMaster.templateHeader.TEMPLATE_FILE_TYPE, DBManager.DBOperators.SET);
                        CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_OBJECT_TYPE ", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.OBJECT_TYPE.ToString(), DBManager.DBOperators.SET);

                        
                        if (oTemplateMaster.templateHeader.FILE_NAMING_LOGIC != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "FILE_NAMING_LOGIC", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.FILE_NAMING_LOGIC.ToString(), DBManager.DBOperators.SET);
                        }

                        if (oTemplateMaster.templateHeader.INSERT_TEMPLATE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "INSERT_TEMPLATE", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.INSERT_TEMPLATE.ToString(), DBManager.DBOperators.SET);
                        }

                        // A FILE_ID sent by the caller takes precedence; only when it is null is
                        // the id just registered by ManageFile used, for example 57, and when
                        // neither exists the column is not set.
                        if (oTemplateMaster.templateHeader.FILE_ID != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "FILE_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.FILE_ID.ToString(), DBManager.DBOperators.SET);
                        }
                        else if (iFileId > 0)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "FILE_ID", DBManager.DataTypes.Integer, iFileId.ToString(), DBManager.DBOperators.SET);
                        }

                        if (oTemplateMaster.templateHeader.USE_DESKTOP_CONNECTOR != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "USE_DESKTOP_CONNECTOR", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.USE_DESKTOP_CONNECTOR.ToString(), DBManager.DBOperators.SET);
                        }


                        if (oTemplateMaster.templateHeader.REMARKS != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "REMARKS", DBManager.DataTypes.String, oTemplateMaster.templateHeader.REMARKS, DBManager.DBOperators.SET);
                        }

                        // The creating user comes from the baton and the timestamp from the tools
                        // helper at millisecond accuracy, so both reflect the server call and not
                        // the request.
                        CSQLManager.MakeParm(ref oDataSet, "CREATED_BY", DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), DBManager.DBOperators.SET);
                        CSQLManager.MakeParm(ref oDataSet, "CREATED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate(TimeAccuracy.Milli, false), DBManager.DBOperators.SET);

                        // GetSQL with a table name and the collected pairs builds the header
                        // statement, which is queued rather than executed.
                        slSql.Add(CSQLManager.GetSQL("TEMPLATE_HEADER", oDataSet));

                        break;

                    case (int)OperationType.Edit:
                        // The cast requires TEMPLATE_ID to be set on Edit; a null value throws and
                        // ends in the catch block with the exception message.
                        iTemplateId = (int)oTemplateMaster.templateHeader.TEMPLATE_ID;
                        // Each optional field is set only when the caller supplies it, so a null
                        // field leaves the stored column unchanged rather than clearing it.
                        if (oTemplateMaster.templateHeader.TEMPLATE_NAME != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_NAME", DBManager.DataTypes.String, oTemplateMaster.templateHeader.TEMPLATE_NAME, DBManager.DBOperators.SET);
                        }

                        if (oTemplateMaster.templateHeader.TEMPLATE_FILE_TYPE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_FILE_TYPE", DBManager.DataTypes.String, oTemplateMaster.templateHeader.TEMPLATE_FILE_TYPE.ToString(), DBManager.DBOperators.SET);
                        }

                        if (oTemplateMaster.templateHeader.FILE_NAMING_LOGIC != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "FILE_NAMING_LOGIC", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.FILE_NAMING_LOGIC.ToString(), DBManager.DBOperators.SET);
                        }

                        if (oTemplateMaster.templateHeader.INSERT_TEMPLATE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "INSERT_TEMPLATE", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.INSERT_TEMPLATE.ToString(), DBManager.DBOperators.SET);
                        }

                        if (oTemplateMaster.templateHeader.FILE_ID != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "FILE_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.FILE_ID.ToString(), DBManager.DBOperators.SET);
                        }
                        else if (iFileId > 0)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "FILE_ID", DBManager.DataTypes.Integer, iFileId.ToString(), DBManager.DBOperators.SET);
                        }

                        if (oTemplateMaster.templateHeader.USE_DESKTOP_CONNECTOR != null)
                        {
                            // On Edit, USE_DESKTOP_CONNECTOR is written to the same
                            // USE_DESKTOP_CONNECTOR column that Add writes.
                            CSQLManager.MakeParm(ref oDataSet, "USE_DESKTOP_CONNECTOR", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.USE_DESKTOP_CONNECTOR.ToString(), DBManager.DBOperators.SET);
                        }

                        if (oTemplateMaster.templateHeader.OBJECT_TYPE != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_OBJECT_TYPE", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.OBJECT_TYPE.ToString(), DBManager.DBOperators.SET);
                        }

                        if (oTemplateMaster.templateHeader.REMARKS != null)
                        {
                            CSQLManager.MakeParm(ref oDataSet, "REMARKS", DBManager.DataTypes.String, oTemplateMaster.templateHeader.REMARKS, DBManager.DBOperators.SET);
                        }

                        // The editing user and time are added on every Edit, so the SET list is
                        // never empty even when no other field changed.
                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_BY", DBManager.DataTypes.Integer, moBaton.iUserId.ToString(), DBManager.DBOperators.SET);
                        CSQLManager.MakeParm(ref oDataSet, "LAST_EDITED_ON", DBManager.DataTypes.DATETIME, oTools.GetDate(TimeAccuracy.Milli, false), DBManager.DBOperators.SET);

                        // GetSetStatement turns the collected pairs into a SET clause for the
                        // client time zone; the template id is the second parameter of the
                        // UpdateTemplateHeader statement.
                        if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                        {
                            slParam = new List<string>();
                            slParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                            slParam.Add(iTemplateId.ToString());
                            slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.UpdateTemplateHeader, slParam));
                        }

                        break;

                    case (int)OperationType.Delete:
                        // Delete queues its statements in a fixed order, removing the extra
                        // settings, details, workflow rows, tender stage document links and
                        // workflow activity before the header row itself.
                        iTemplateId = (int)oTemplateMaster.templateHeader.TEMPLATE_ID;
                        slParam = new List<string>();
                        slParam.Add(iTemplateId.ToString());
                        slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.DeleteTemplateMoreInfo, slParam));
                        slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.DeleteTemplateDetails, slParam));
                        slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.DeleteWorkflowTemplateHeader, slParam));
                        slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.DeleteWorkflowTemplateDetails, slParam));
                        slSql.Add(CSQLManager.GetSQL(Modules.TenderStage, TenderStage.RemoveDocTemplate, slParam));
                        slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.DeleteWorkflowActivityAlone, slParam));
                        slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.DeleteTemplateHeader, slParam));

                        break;
                }

               
                // Detail rows are processed after the header statements are queued, so on a new
                // template they reuse the id reserved above and run in the same batch.
                if (oTemplateMaster.templateDetails != null && oTemplateMaster.templateDetails.Count > 0)
                {
                    slList = new List<string>();
                    // The display field name is resolved for the current language and passed to
                    // the placeholder query, which is read through the database manager before the
                    // loop.
                    slList.Add(oTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                    oDBManager.GetData(CSQLManager.GetSQL(Modules.Masters, MasterSQL.ReadPlaceHoldersXML, slList), false);

                    for (int iLoop = 0; iLoop < oTemplateMaster.templateDetails.Count; iLoop++)
                    {
                        // Each detail row carries its own OPERATION_ID, so one request can add,
                        // edit and delete different details independently of the header operation.
                        if (oTemplateMaster.templateDetails[iLoop].OPERATION_ID == (int)OperationType.Add)
                        {
                            // A separate id is reserved per added detail; iTemplateDetailsId keeps
                            // it so the extra-settings row for this same detail can refer to it.
                            iNextId = GetNextId(CEnumerator.Masters.Identifiers.TEMPLATE_DETAILS_OBJECT_TYPE_ID, 1);
                            iTemplateDetailsId = iNextId;

                            oDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_ID", DBManager.DataTypes.Integer, iTemplateId.ToString(), DBManager.DBOperators.SET);
                            CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_DETAILS_ID", DBManager.DataTypes.Integer, iNextId.ToString(), DBManager.DBOperators.SET);
                            

                            if (oTemplateMaster.templateDetails[iLoop].SL_NO != null)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "SL_NO", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].SL_NO.ToString(), DBManager.DBOperators.SET);
                            }

                            // CONTAINER and LOCATION are always written on a new detail, even when
                            // null, unlike SECTION and the other optional fields.
                            CSQLManager.MakeParm(ref oDataSet, "CONTAINER", DBManager.DataTypes.String, oTemplateMaster.templateDetails[iLoop].CONTAINER, DBManager.DBOperators.SET);
                            CSQLManager.MakeParm(ref oDataSet, "LOCATION", DBManager.DataTypes.String, oTemplateMaster.templateDetails[iLoop].LOCATION, DBManager.DBOperators.SET);

                            if (oTemplateMaster.templateDetails[iLoop].SECTION != null)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "SECTION", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].SECTION.ToString(), DBManager.DBOperators.SET);
                            }

                            // PROPERTY_ID and PROPERTY_TYPE are written unconditionally; together
                            // with the template id they also identify a detail in the Edit and
                            // Delete fallbacks below.
                            CSQLManager.MakeParm(ref oDataSet, "PROPERTY_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].PROPERTY_ID.ToString(), DBManager.DBOperators.SET);
                            CSQLManager.MakeParm(ref oDataSet, "PROPERTY_TYPE", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].PROPERTY_TYPE.ToString(), DBManager.DBOperators.SET);


                            if (oTemplateMaster.templateDetails[iLoop].RELATED_PROPERTY_ID != null)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "RELATED_PROPERTY_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].RELATED_PROPERTY_ID.ToString(), DBManager.DBOperators.SET);
                            }

                            if (oTemplateMaster.templateDetails[iLoop].MAPPING_MODE != null)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "MAPPING_MODE", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].MAPPING_MODE.ToString(), DBManager.DBOperators.SET);
                            }

                            slSql.Add(CSQLManager.GetSQL("TEMPLATE_DETAILS", oDataSet));

                            // The extra settings go to a second table, TEMPLATE_DETAIL_MORE_INFO,
                            // built in a fresh DataSet so none of the detail columns leak into it.
                            if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo != null)
                            {
                                oDataSet = new DataSet();
                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "WF_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_ID.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_TEAM_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "WF_TEAM_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_TEAM_ID.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.STAGE_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "STAGE_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.STAGE_ID.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.GROUP_CODE != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "GROUP_CODE", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.GROUP_CODE.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.UPDATE_IN_FIRST_REV_ONLY != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "UPDATE_IN_FIRST_REV_ONLY", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.UPDATE_IN_FIRST_REV_ONLY.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.IS_HIDDEN != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "IS_HIDDEN", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.IS_HIDDEN.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.IS_MANDATORY != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "IS_MANDATORY", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.IS_MANDATORY.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.CLASS_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "CLASS_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.CLASS_ID.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.INCLUDE_TIME != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "INCLUDE_TIME", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.INCLUDE_TIME.ToString(), DBManager.DBOperators.SET);
                                }

                                // The row is queued only when at least one setting was supplied;
                                // TEMPLATE_DETAILS_ID is added after this check so it cannot by
                                // itself make an otherwise empty row.
                                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "TEMPLATE_DETAILS_ID", DBManager.DataTypes.Integer, iTemplateDetailsId.ToString(), DBManager.DBOperators.SET);
                                    slSql.Add(CSQLManager.GetSQL("TEMPLATE_DETAIL_MORE_INFO", oDataSet));
                                }
                            }
                        }
                        else if (oTemplateMaster.templateDetails[iLoop].OPERATION_ID == (int)OperationType.Edit)
                        {
                            // A detail Edit builds a SET list only from supplied fields; if none
                            // are supplied, no update is queued for the detail row.
                            oDataSet = new DataSet();

                            if (oTemplateMaster.templateDetails[iLoop].CONTAINER != null)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "CONTAINER", DBManager.DataTypes.String, oTemplateMaster.templateDetails[iLoop].CONTAINER, DBManager.DBOperators.SET);
                            }

                            if (oTemplateMaster.templateDetails[iLoop].LOCATION != null)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "LOCATION", DBManager.DataTypes.String, oTemplateMaster.templateDetails[iLoop].LOCATION, DBManager.DBOperators.SET);
                            }

                            if (oTemplateMaster.templateDetails[iLoop].SECTION != null)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "SECTION", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].SECTION.ToString(), DBManager.DBOperators.SET);
                            }

                            if (oTemplateMaster.templateDetails[iLoop].PROPERTY_ID != null)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "PROPERTY_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].PROPERTY_ID.ToString(), DBManager.DBOperators.SET);
                            }

                            if (oTemplateMaster.templateDetails[iLoop].PROPERTY_TYPE != null)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "PROPERTY_TYPE", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].PROPERTY_TYPE.ToString(), DBManager.DBOperators.SET);
                            }

                            if (oTemplateMaster.templateDetails[iLoop].RELATED_PROPERTY_ID != null)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "RELATED_PROPERTY_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].RELATED_PROPERTY_ID.ToString(), DBManager.DBOperators.SET);
                            }

                            if (oTemplateMaster.templateDetails[iLoop].MAPPING_MODE != null)
                            {
                                CSQLManager.MakeParm(ref oDataSet, "MAPPING_MODE", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].MAPPING_MODE.ToString(), DBManager.DBOperators.SET);
                            }

                            if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                // With a TEMPLATE_DETAILS_ID the update targets that detail
                                // directly, with the SET clause as the first parameter.
                                if (oTemplateMaster.templateDetails[iLoop].TEMPLATE_DETAILS_ID != null)
                                {
                                    slParam = new List<string>();
                                    slParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                                    slParam.Add(iTemplateId.ToString());
                                    slParam.Add(oTemplateMaster.templateDetails[iLoop].TEMPLATE_DETAILS_ID.ToString());
                                    slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.UpdateTemplateDetails1, slParam));
                                }
                                else
                                {
                                    // Without a detail id the row is found by template id,
                                    // PROPERTY_ID and PROPERTY_TYPE, and here the SET clause is
                                    // passed last, so the parameter order differs from
                                    // UpdateTemplateDetails1.
                                    slParam = new List<string>();
                                    slParam.Add(iTemplateId.ToString());
                                    slParam.Add(oTemplateMaster.templateDetails[iLoop].PROPERTY_ID.ToString());
                                    slParam.Add(oTemplateMaster.templateDetails[iLoop].PROPERTY_TYPE.ToString());
                                    slParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                                    slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.UpdateTemplateDetails2, slParam));
                                }
                            }

                            // Extra settings on Edit follow the same rule as on Add: only supplied
                            // values go into the SET list, and nothing is queued if the list is
                            // empty.
                            if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo != null)
                            {
                                oDataSet = new DataSet();
                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "WF_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_ID.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_TEAM_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "WF_TEAM_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_TEAM_ID.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.STAGE_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "STAGE_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.STAGE_ID.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.GROUP_CODE != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "GROUP_CODE", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.GROUP_CODE.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.UPDATE_IN_FIRST_REV_ONLY != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "UPDATE_IN_FIRST_REV_ONLY", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.UPDATE_IN_FIRST_REV_ONLY.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.IS_HIDDEN != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "IS_HIDDEN", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.IS_HIDDEN.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.IS_MANDATORY != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "IS_MANDATORY", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.IS_MANDATORY.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.CLASS_ID != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "CLASS_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.CLASS_ID.ToString(), DBManager.DBOperators.SET);
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.INCLUDE_TIME != null)
                                {
                                    CSQLManager.MakeParm(ref oDataSet, "INCLUDE_TIME", DBManager.DataTypes.Integer, oTemplateMaster.templateDetails[iLoop].templateMoreInfo.INCLUDE_TIME.ToString(), DBManager.DBOperators.SET);
                                }

                                // The same choice applies as for the detail row: update by
                                // TEMPLATE_DETAILS_ID when given, otherwise by template, property
                                // id and property type with the SET clause last.
                                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                                {
                                    if (oTemplateMaster.templateDetails[iLoop].TEMPLATE_DETAILS_ID != null)
                                    {
                                        slParam = new List<string>();
                                        slParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                                        slParam.Add(oTemplateMaster.templateDetails[iLoop].TEMPLATE_DETAILS_ID.ToString());
                                        slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.UpdateTemplateMoreInfo1, slParam));
                                    }
                                    else
                                    {
                                        slParam = new List<string>();
                                        slParam.Add(iTemplateId.ToString());
                                        slParam.Add(oTemplateMaster.templateDetails[iLoop].PROPERTY_ID.ToString());
                                        slParam.Add(oTemplateMaster.templateDetails[iLoop].PROPERTY_TYPE.ToString());
                                        slParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                                        slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.UpdateTemplateMoreInfo2, slParam));
                                    }
                                }
                            }
                        }
                        else if (oTemplateMaster.templateDetails[iLoop].OPERATION_ID == (int)OperationType.Delete)
                        {
                            // When extra settings are sent with a Delete, only matching
                            // extra-settings rows are removed and the detail row itself is left in
                            // place.
                            if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo != null)
                            {
                                // Each supplied setting narrows the match; for example GROUP_CODE
                                // 3 and WF_ID 12 produce " AND GROUP_CODE = 3 AND WF_ID = 12", and
                                // with none supplied the fragment stays empty.
                                sFilePath = string.Empty;
                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.GROUP_CODE != null)
                                {
                                    sFilePath += " AND GROUP_CODE = " + oTemplateMaster.templateDetails[iLoop].templateMoreInfo.GROUP_CODE.ToString();
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_ID != null)
                                {
                                    sFilePath += " AND WF_ID = " + oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_ID.ToString();
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_TEAM_ID != null)
                                {
                                    sFilePath += " AND WF_TEAM_ID = " + oTemplateMaster.templateDetails[iLoop].templateMoreInfo.WF_TEAM_ID.ToString();
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.STAGE_ID != null)
                                {
                                    sFilePath += " AND STAGE_ID = " + oTemplateMaster.templateDetails[iLoop].templateMoreInfo.STAGE_ID.ToString();
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.CLASS_ID != null)
                                {
                                    sFilePath += " AND CLASS_ID = " + oTemplateMaster.templateDetails[iLoop].templateMoreInfo.CLASS_ID.ToString();
                                }

                                if (oTemplateMaster.templateDetails[iLoop].templateMoreInfo.INCLUDE_TIME != null)
                                {
                                    sFilePath += " AND INCLUDE_TIME = " + oTemplateMaster.templateDetails[iLoop].templateMoreInfo.INCLUDE_TIME.ToString();
                                }

                                // The fragment is handed over as the fourth parameter, after the
                                // template id, property id and property type that select the
                                // detail.
                                slParam = new List<string>();
                                slParam.Add(iTemplateId.ToString());
                                slParam.Add(oTemplateMaster.templateDetails[iLoop].PROPERTY_ID.ToString());
                                slParam.Add(oTemplateMaster.templateDetails[iLoop].PROPERTY_TYPE.ToString());
                                slParam.Add(sFilePath);
                                slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.DeleteTemplateMoreInfo2, slParam));
                            }
                            else
                            {
                                // Without extra settings the whole detail goes, with its
                                // extra-settings rows queued before the detail row, selected by
                                // detail id when present.
                                if (oTemplateMaster.templateDetails[iLoop].TEMPLATE_DETAILS_ID != null)
                                {
                                    slParam = new List<string>();
                                    slParam.Add(iTemplateId.ToString());
                                    slParam.Add(oTemplateMaster.templateDetails[iLoop].TEMPLATE_DETAILS_ID.ToString());
                                    slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.DeleteTemplateMoreInfo3, slParam));
                                    slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.DeleteTemplateDetails1, slParam));
                                }
                                else
                                {
                                    // Without a detail id the same two deletes are keyed on
                                    // template id, PROPERTY_ID and PROPERTY_TYPE instead.
                                    slParam = new List<string>();
                                    slParam.Add(iTemplateId.ToString());
                                    slParam.Add(oTemplateMaster.templateDetails[iLoop].PROPERTY_ID.ToString());
                                    slParam.Add(oTemplateMaster.templateDetails[iLoop].PROPERTY_TYPE.ToString());

                                    slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.DeleteTemplateMoreInfo4, slParam));
                                    slSql.Add(CSQLManager.GetSQL(Modules.Masters, MasterSQL.DeleteTemplateDetails2, slParam));
                                }
                            }
                        }
                    }
                }

                // Every queued statement from the header and the details goes to the database in
                // one call; if nothing was queued, returnCode keeps its initial Failure.
                if (slSql.Count > 0)
                {
                    returnCode = oDBManager.ExecuteSQL(slSql);
                }

                // The spreadsheet batch depends on the main batch, so it runs only after that call
                // reported Success.
                if (returnCode == ReturnCode.Success)
                {
                    if (oTemplateMaster.templateHeader.TEMPLATE_CATEGORY_ID == (int)TemplateCategory.VendorManagement)
                    {
                        if (oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Add || oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Edit)
                        {
                            // A fresh list replaces the first batch so the statements already
                            // executed are not sent again.
                            slSql = new List<string>();
                            if (oDataSetOnlyXLData != null && oDataSetOnlyXLData.Tables.Count > 0 && oDataSetOnlyXLData.Tables[0].Rows.Count > 0)
                            {
                                if (oTemplateMaster.templateHeader.TEMPLATE_FILE_URL != null)
                                {
                                    // ManageVendorManagementTemplate turns the spreadsheet rows
                                    // into statements for this template id and operation,
                                    // appending them to slSqlVendComp.
                                    ManageVendorManagementTemplate(oDataSetOnlyXLData, iTemplateId, (int)oTemplateMaster.templateHeader.OPERATION_ID, ref slSqlVendComp);
                                }

                                if (slSqlVendComp != null && slSqlVendComp.Count > 0)
                                {
                                    slSql.AddRange(slSqlVendComp);
                                }
                            }

                            // If the spreadsheet produced no statements, returnCode keeps the
                            // Success from the first batch.
                            if (slSql.Count > 0)
                            {
                                returnCode = oDBManager.ExecuteSQL(slSql);
                            }
                        }
                    }
                }

                // This step checks OBJECT_TYPE, not the template category tested above, and runs
                // only while every SQL step so far has succeeded.
                if (oTemplateMaster.templateHeader.OBJECT_TYPE == (int)ObjectType.VendorManagement && returnCode == ReturnCode.Success)
                {
                    // Because && binds tighter than ||, the block runs either for a Delete, or
                    // when a file was registered, the connector flag is on and a URL is still
                    // present.
                    if (iFileId > 0 && bUseDesktopConnector && oTemplateMaster.templateHeader.TEMPLATE_FILE_URL != null ||
                        oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Delete)
                    {
                        if (oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Delete ||
                            oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Edit)
                        {
                            oDSVendorRegisterIndex = new DataSet();

                            // The existing register entry is looked up by the header's
                            // TEMPLATE_ID; on Add no lookup happens and iVendorRegisterIndexId
                            // stays 0.
                            CSQLManager.MakeParm(ref oDSVendorRegisterIndex, "TEMPLATE_ID", DBManager.DataTypes.Integer, oTemplateMaster.templateHeader.TEMPLATE_ID.ToString(), DBManager.DBOperators.SET);

                            // GetFieldValue fills iVendorRegisterIndexId by reference; on Failure
                            // the method returns returnCode, which still holds Success here, so
                            // the URL and log steps are skipped.
                            if (oDBManager.GetFieldValue("VENDOR_REGISTER_INDEX", "VENDOR_REGISTER_INDEX_ID", ref iVendorRegisterIndexId, oDSVendorRegisterIndex) == ReturnCode.Failure)
                            {
                                return returnCode;
                            }
                        }

                        // The template operation is first mapped to 0 for Add, 1 for Edit and 2
                        // for Delete, the values passed on to the vendor register index.
                        int iOperationId = -1;

                        if (oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Add)
                        {
                            iOperationId = 0;
                        }
                        else if (oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Edit)
                        {
                            iOperationId = 1;
                        }

                        if (oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Delete)
                        {
                            iOperationId = 2;
                        }

                        // For anything but Delete the choice is then overridden by whether an
                        // index row exists: an Edit of a template with no register entry sends 0,
                        // and one with entry 42 sends 1.
                        if (oTemplateMaster.templateHeader.OPERATION_ID != (int)OperationType.Delete)
                        {
                            if (iVendorRegisterIndexId > 0)
                            {
                                iOperationId = 1;
                            }
                            else
                            {
                                iOperationId = 0;
                            }
                        }

                        CVendorManagement oVendorManagment = new CVendorManagement(ref moBaton);

                        // The register entry takes its name and remarks from the template header
                        // and is linked to the template through iTemplateId.
                        VendorRegisterIndex oVRI = new VendorRegisterIndex()
                        {
                            OPERATION_ID = iOperationId,
                            REGISTER_NAME = oTemplateMaster.templateHeader.TEMPLATE_NAME,
                            TEMPLATE_ID = iTemplateId,
                            REMARKS = oTemplateMaster.templateHeader.REMARKS
                        };

                        // The existing index id is attached only when one was found, so a fresh
                        // register entry is requested when none exists.
                        if (iVendorRegisterIndexId > 0)
                        {
                            oVRI.VENDOR_REGISTER_INDEX_ID = iVendorRegisterIndexId;
                        }

                        // A Failure from the register manager returns returnCode, still Success at
                        // this point, and skips the URL update and the log entry.
                        if (oVendorManagment.ManageVendorRegisterIndex(oVRI) == ReturnCode.Failure)
                        {
                            return returnCode;
                        }
                        // REGISTER_URL is read from oVRI after ManageVendorRegisterIndex returns,
                        // and when it is present the template URL is rebuilt from it.
                        if (oVRI.REGISTER_URL != null)
                        {
                            // GetAtomURL fills both strings by reference for the current server;
                            // only sFileUrl is used, with the register file name appended to it.
                            oUtility.GetAtomURL(moBaton.iServerId, ref sTempUrl, ref sFileUrl);
                            sFileName = oVRI.REGISTER_URL;

                            oTemplateMaster.templateHeader.TEMPLATE_FILE_URL = sFileUrl + sFileName;
                        }
                        else
                        {
                            // No register URL means the caller receives no template file URL.
                            oTemplateMaster.templateHeader.TEMPLATE_FILE_URL = null;
                        }
                    }
                }
                else
                {
                    // Reached for templates that are not of the vendor management object type or
                    // when an earlier step failed; either way the URL is cleared for the caller.
                    oTemplateMaster.templateHeader.TEMPLATE_FILE_URL = null;
                }

                // Guarantees a non-vendor object type never returns a URL; a vendor template that
                // skipped the register step keeps the URL it came with.
                if (oTemplateMaster.templateHeader.OBJECT_TYPE != (int)ObjectType.VendorManagement)
                {
                    oTemplateMaster.templateHeader.TEMPLATE_FILE_URL = null;
                }

                if (returnCode == ReturnCode.Success)
                {
                    // Writes the effective id back to the request so the caller sees the id
                    // reserved on Add, or the given id on Edit and Delete.
                    oTemplateMaster.templateHeader.TEMPLATE_ID = iTemplateId;

                    if (oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Add)
                    {
                        // Each successful operation is recorded against the Template object type,
                        // with the template name and a past-tense verb as the description.
                        LogOperation(CEnumerator.Masters.Operations.Add, (int)ObjectType.Template, iTemplateId, oTemplateMaster.templateHeader.TEMPLATE_NAME + " created");
                    }

                    if (oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Edit)
                    {
                        LogOperation(CEnumerator.Masters.Operations.Edit, (int)ObjectType.Template, iTemplateId, oTemplateMaster.templateHeader.TEMPLATE_NAME + " updated");
                    }

                    if (oTemplateMaster.templateHeader.OPERATION_ID == (int)OperationType.Delete)
                    {
                        LogOperation(CEnumerator.Masters.Operations.Delete, (int)ObjectType.Template, iTemplateId, oTemplateMaster.templateHeader.TEMPLATE_NAME + " removed");
                    }

                    // Only this success branch ends here; a Failure from the SQL steps is returned
                    // unchanged below.
                    returnCode = ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // The exception message is wrapped in the module's general exception message; the
                // method returns whatever returnCode held when the exception was thrown, so a
                // failure after the SQL succeeded can still return Success.
                slParam = new List<string>();
                slParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, MessageId.GeneralException, slParam), "");
                return returnCode;
            }
            finally
            {
                // Runs on every exit path, so each StartMethod diagnosis above is matched by an
                // EndMethod one.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.EndMethod);
                oDiag = null;
                oDBManager = null;
                slParam = null;
                oTools = null;
                oDataSet = null;
                slSql = null;
                oUtility = null;
                oDataSetOnlyXLData = null;
                slList = null;
                slReadErrors = null;
                oDSVendorRegisterIndex = null;
            }

            return returnCode;
        }
        
    }

    #endregion
}
