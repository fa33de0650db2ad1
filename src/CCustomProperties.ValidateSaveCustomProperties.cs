/*
 * Validates one object's custom property values before they are saved, and annotates the caller's
 * DataSet in place. Its input is the INPUT_MAIN row, which names the object, type and revision,
 * and the INPUT_PROPERTIES rows, one per characteristic value. A switch on the object type
 * resolves the module ID, current revision and order, and decides which object type drives the
 * security check and which drives the characteristic lookups. The method then checks security for
 * the object and walks each property row against its characteristic definition: list values,
 * duplicates, modify or add permission, obsolete flags, defaults, mandatory fields and sizes.
 * Last, it checks required characteristics that the input omits. Errors accumulate in
 * moBaton.Messages, and the method returns RecordFound only when no check failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CCustomProperties
    {

        /// <summary>
        /// The DataSet is passed by ref and changed in place: columns are added, and OBJECT_REV_NO,
        /// IS_LATEST_REV, UPDATE_PROPERTY, CHAR_VALUE, CHECK_SECURITY, the LOV columns and
        /// PROCESS_DETAILS may be written. The caller gets RecordFound when every check passed and
        /// Fail otherwise. On Fail the reasons are in moBaton.Messages, not in the return value.
        /// </summary>
        public CEnumerator.ReturnCode ValidateSaveCustomProperties(ref DataSet oDsInput)
        {

            #region Declarations

            // The diagnostics object is bound to the shared baton. It is told when the method
            // starts, and again in the finally block when it ends, so the trace pair closes on
            // every exit path, early returns included.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB;
            CSecurity oSec;
            CTools oTools;

            // Starts as Fail and changes only at the very end of the try block, when blnResult is
            // still true. Every early return inside the try therefore reports Fail without
            // reassigning it.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Fail;
            // Both start from the OBJECT_TYPE number, and the switch may change either one.
            // objPropertyCurrentRevisionObject is the type given to the security check.
            // objPropertyRevisionObject is the type sent to the characteristic lookups and to the
            // process-details record.
            CEnumerator.Objects objPropertyRevisionObject, objPropertyCurrentRevisionObject;
            CEnumerator.DBManager.DataTypes eDataType;


            DataSet odsChkReq = null, odsRevisionVersions = null, odsObjectDetails = null;
            DataSet odsSpecialisation = null, odsTask = null, odsCustomProperty = null, odsDocument = null, odsSystem = null, odsBOM = null, odsSecurityTable = null;
            DataSet odsDocSource = null, odsLOV = null, odsDuplicate = null, odsUserProps = null, odsSubmissionTransType = null, odsDirectorytypes = null;
            DataTable odtProperties = null, odtProcessDetails = null;
            // odrDuplicate holds the input rows for one list-valued field, and its CHECK_SECURITY
            // cells are written through these row references. odrSecurity holds the permission row
            // matched for a field.
            DataRow[] odrProp = null, odrSecurity = null, odrDuplicate = null, odrCustom = null, odrMultiple = null;

            // arrMandatoryFields gathers CHAR_NAME values for the single mandatory message near
            // the end. arrFieldNames gathers the FIELD_NAME of rows refused by modify or add
            // permission, without duplicates.
            List<string> strMsgParams = null, arrMandatoryFields = null, arrFieldNames = null, arrDuplicateParams = null;
            string[] arrFields = null;
            string strValue = string.Empty;
            string strReflectValue = string.Empty;
            string strFieldsList = string.Empty;
            string strLOVValue = string.Empty;
            string strLOVDisplay = string.Empty;
            string strOthers = string.Empty;
            string strFieldName = string.Empty;
            string strList = string.Empty;
            string strFieldAdded = string.Empty;
            string strProcess = string.Empty;
            // -1 marks a value not yet resolved. Most of these are filled by int.TryParse, which
            // writes 0 rather than leaving -1 when the text does not parse.
            int intObjectID = -1, intModuleID = -1, intObjectType = -1, intRevisionNumber = -1, intCurrentRevision = -1;
            int intGroupID = -1, intOrder = -1, intOrderType = -1, intSelectedLOVID = -1, intLOVID = -1;
            // These are reused for unrelated purposes. intRecordCount holds FIELD_SIZE of the
            // current characteristic. intCheckSecurity holds the allowed digit count before the
            // decimal point. intChkUoMFamily first serves as a scratch value for LOV_ID and later
            // holds a CHAR_ID read from CUSTOM_LOV_MSTR.
            int intChkUoMFamily = -1, intIsLOV = -1, intRecordCount = -1, intCheckSecurity = -1, intDecimalSize = -1;
            int intOrderID = -1, intManageCustomProperty = -1, intNonApplicableCount = -1, intProcessID = -1;
            // blnRevRow is true when a stored property row exists for the object, which switches
            // the loop to comparing against stored values. blnResult turns false on any failure
            // and never turns back. blnFlag records whether one input LOV row matched a stored
            // one.
            bool blnRevRow = false, blnResult = true, blnFlag = false;
            // Cleared by any missing mandatory value, whether it is found inside the row loop or
            // by the final check of characteristics left out of the input.
            bool blnMandatory = true;
            // Also reused in the decimal check to hold the digits after the point, while strList
            // holds the digits before it.
            string strMandatoryFields = string.Empty;

            DateTime dtVal;
            decimal decIn;
            decimal decOut;
            List<Wrench_DataContract.Utilities.SQL> oSQLDtls = null;


            #endregion

            try
            {
                #region try block

                // Opens the diagnosis trace for this call. The finally block closes it with the
                // Completed trigger.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Functions);

                // The structural checks come first, before any lookup. There must be at least two
                // tables, an INPUT_MAIN table with at least one row, and an OBJECT_ID that parses
                // as an integer. Only row 0 of INPUT_MAIN is ever read, so extra rows are ignored.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || (!oDsInput.Tables.Contains(enumCustomPropertyDs.INPUT_MAIN.ToString()))
                                 || oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows.Count < 1
                                 || !int.TryParse(oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_ID"].ToString(), out intObjectID))
                {
                    // Message 2 of the BizLogic module is the generic rejection. The same one is
                    // reused below for a bad object type and for a requested revision newer than
                    // the current one.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                    return eRetCode;
                }
                // Further data checks are delegated. Any result other than RecordFound ends the
                // method with Fail, and this method adds no message of its own.
                if (ValidateDataSaveCustomProperties(oDsInput) != CEnumerator.ReturnCode.RecordFound) { return eRetCode; }

                // Any property row that carries a positive LOV_ID has its CHAR_VALUE blanked, so
                // that the value is taken from the list master instead of the caller's text. For
                // example, a row with LOV_ID 7 and CHAR_VALUE "Red" becomes an empty value. The
                // LOV branch in the main loop then writes back the LOV_VALUE stored for 7.
                for (var iRow = 0; iRow < oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows.Count; iRow++)
                {
                    // A LOV_ID that is empty or not numeric parses to 0, so that row keeps its
                    // CHAR_VALUE.
                    int.TryParse(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["LOV_ID"].ToString(), out intChkUoMFamily);
                    if (intChkUoMFamily > 0) { oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["CHAR_VALUE"] = string.Empty; }
                }
                // Resets the scratch value so its later use as a CHAR_ID starts from -1.
                intChkUoMFamily = -1;

                // Writing to a missing DataColumn throws. These two int columns are therefore
                // added up front, before UPDATE_PROPERTY and IS_LATEST_REV are assigned below, and
                // rows that are never assigned keep DBNull.
                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Columns.Contains(enumCustomPropertyDs.UPDATE_PROPERTY.ToString())) { oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Columns.Add(enumCustomPropertyDs.UPDATE_PROPERTY.ToString(), typeof(int)); }
                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Columns.Contains(enumCustomPropertyDs.IS_LATEST_REV.ToString())) { oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Columns.Add(enumCustomPropertyDs.IS_LATEST_REV.ToString(), typeof(int)); }
                oDB = new CDBManager(ref moBaton);
                oSec = new CSecurity(ref moBaton);
                oTools = new CTools(ref moBaton);
                odtProcessDetails = new DataTable();
                // The empty DataTable created on the line above is replaced at once. This table
                // only gains rows through FillProcessDetails in the mandatory-failure step, and it
                // is attached to the input only when validation fails.
                odtProcessDetails = oTools.CreateTableProcessDetails();

                // The parse result is not checked, so a missing or non-numeric PROCESS_ID reaches
                // the process details as 0.
                int.TryParse(oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["PROCESS_ID"].ToString(), out intProcessID);
                strProcess = "Validate Custom Properties";


                // A numeric string makes Enum.TryParse succeed even for a number with no named
                // member. Such a value then drops to the switch's default case.
                if (int.TryParse(oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_TYPE"].ToString(), out intObjectType))
                {
                    Enum.TryParse(intObjectType.ToString(), out objPropertyRevisionObject);
                    Enum.TryParse(intObjectType.ToString(), out objPropertyCurrentRevisionObject);
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                    return eRetCode;
                }
                // The stored-revision query runs only for a numeric revision that is 0 or above,
                // or -10 and below. Values -1 to -9 and non-numeric text take the else branch. For
                // example, "3" is looked up as revision 3, while "-1" or an empty cell are not; an
                // empty cell also leaves intRevisionNumber at 0.
                if (int.TryParse(oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"].ToString(), out intRevisionNumber)
                    && (intRevisionNumber >= 0 || intRevisionNumber <= -10))
                {
                    // The parameter order matters to the query: object type, object ID and
                    // revision. Two table names are appended further down.
                    strMsgParams = new List<string>();
                    strMsgParams.Add(intObjectType.ToString());
                    strMsgParams.Add(intObjectID.ToString());
                    strMsgParams.Add(intRevisionNumber.ToString());

                    // Only the FIELDS_LIST column of the first returned row is used. It becomes
                    // the column list for the stored-row query below.
                    odsRevisionVersions = oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 25, strMsgParams));

                    if (odsRevisionVersions != null && odsRevisionVersions.Tables[0].Rows.Count > 0)
                        strFieldsList = odsRevisionVersions.Tables[0].Rows[0]["FIELDS_LIST"].ToString();

                    // When no field list comes back, a single literal column expression fills that
                    // parameter slot instead.
                    if (strFieldsList.Length > 0)
                        strMsgParams.Add(strFieldsList);
                    else
                        strMsgParams.Add("NULL AS FIELD");

                    // The custom table name for the type is passed twice, once plain and once with
                    // the flag set. The stored-row query takes both.
                    strMsgParams.Add(GetCustomObjectTableName(intObjectType));
                    strMsgParams.Add(GetCustomObjectTableName(intObjectType, true));

                    // A returned row means property values are already stored for this object and
                    // revision. Its columns, named by CHAR_FIELD, supply the old values compared
                    // in the main loop.
                    odsCustomProperty = oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 10, strMsgParams));

                    if (odsCustomProperty != null && odsCustomProperty.Tables.Count > 0 && odsCustomProperty.Tables[0].Rows.Count > 0)
                    {
                        blnRevRow = true;
                        // UPDATE_PROPERTY = 1 tells later save code that a stored row exists.
                        // Without a stored row the cell stays DBNull.
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0][enumCustomPropertyDs.UPDATE_PROPERTY.ToString()] = 1;
                    }
                }
                else
                {
                    // Clearing OBJECT_REV_NO to DBNull makes its ToString() empty. The revisioned
                    // cases of the switch test for exactly that, and replace it with the object's
                    // current revision.
                    oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = DBNull.Value;
                    strMsgParams = new List<string>();
                    strMsgParams.Add(intObjectType.ToString());
                    strMsgParams.Add(intObjectID.ToString());
                    strMsgParams.Add(GetCustomObjectTableName(intObjectType));

                    // Without a revision, the stored-row lookup uses only type, ID and the plain
                    // table name.
                    odsCustomProperty = oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 06, strMsgParams));
                    if (odsCustomProperty != null && odsCustomProperty.Tables.Count > 0 && odsCustomProperty.Tables[0].Rows.Count > 0)
                    {
                        blnRevRow = true;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0][enumCustomPropertyDs.UPDATE_PROPERTY.ToString()] = 1;
                    }
                }

                // Each case resolves intModuleID, and where relevant the current revision, order
                // ID or group ID. It fixes OBJECT_REV_NO and IS_LATEST_REV, and it may redirect
                // the two object-type variables. strOthers is set to a label that is inserted into
                // the LOV-not-found and mandatory messages.
                switch (objPropertyRevisionObject)
                {
                    #region Document
                    case CEnumerator.Objects.Document:

                        strMsgParams = new List<string>();
                        strMsgParams.Add(intObjectID.ToString());
                        oSQLDtls = new List<Wrench_DataContract.Utilities.SQL>();
                        // FilterFields narrows the Document query's select list to the three
                        // aliased columns read below. The object ID goes in as the query
                        // parameter.
                        oSQLDtls.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Document, 1), "GENO_KEY AS MODULE_ID, INT_REV_NO,ORDER_ID"), Parameter = strMsgParams });
                        odsDocument = oDB.GetData(oSQLDtls);

                        if (odsDocument != null && odsDocument.Tables.Count > 0 && odsDocument.Tables[0].Rows.Count > 0)
                        {
                            // If no document row comes back, none of this runs. intModuleID then
                            // stays -1 for the security check, and no error is raised here.
                            int.TryParse(odsDocument.Tables[0].Rows[0]["MODULE_ID"].ToString(), out intModuleID);
                            int.TryParse(odsDocument.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out intCurrentRevision);
                            int.TryParse(odsDocument.Tables[0].Rows[0]["ORDER_ID"].ToString(), out intOrderID);
                            // The security check for a document runs under Independant_Column,
                            // while characteristic lookups still use the Document type.
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Independant_Column;

                            // A requested revision newer than the current one is rejected. With
                            // current revision 4, a request for 5 fails, while 4, 2 or -10 pass
                            // this test.
                            if (intRevisionNumber > intCurrentRevision)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                            }
                            // True only when the earlier else branch cleared OBJECT_REV_NO. The
                            // current revision is then filled in, and the row is marked as latest.
                            if (oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"].ToString().Equals(string.Empty))
                            {
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = intCurrentRevision;
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            }

                            // When an older revision is requested, IS_LATEST_REV stays DBNull.
                            if (intRevisionNumber == intCurrentRevision) { oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1; }
                        }
                        strOthers = "Document ";
                        break;
                    #endregion

                    #region TASK
                    case CEnumerator.Objects.Task:

                        strMsgParams = new List<string>();
                        strMsgParams.Add(intObjectID.ToString());
                        // TASK_REVNO is aliased to INT_REV_NO, so the same column names can be
                        // read as in the document case.
                        odsTask = oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Task, 4, strMsgParams), "GENO_KEY AS MODULE_ID, TASK_REVNO AS INT_REV_NO,ORDER_ID"));

                        if (odsTask != null && odsTask.Tables.Count > 0 && odsTask.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsTask.Tables[0].Rows[0]["MODULE_ID"].ToString(), out intModuleID);
                            int.TryParse(odsTask.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out intCurrentRevision);
                            int.TryParse(odsTask.Tables[0].Rows[0]["ORDER_ID"].ToString(), out intOrderID);
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Independant_Column;
                            if (intRevisionNumber > intCurrentRevision)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                            }
                            if (oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"].ToString().Equals(string.Empty))
                            {
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = intCurrentRevision;
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;

                            }

                            if (intRevisionNumber == intCurrentRevision) { oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1; }
                        }
                        strOthers = "Task ";
                        break;
                    #endregion

                    #region Part
                    case CEnumerator.Objects.Part:

                        strMsgParams = new List<string>();
                        strMsgParams.Add(intObjectID.ToString());
                        // The Part query does not return ORDER_ID, so intOrderID stays -1 and the
                        // order-level LOV restriction is never applied to parts.
                        odsDocSource = oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Part, 02, strMsgParams), "GENO_KEY AS MODULE_ID, INT_REV_NO"));

                        if (odsDocSource != null && odsDocSource.Tables.Count > 0 && odsDocSource.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsDocSource.Tables[0].Rows[0]["MODULE_ID"].ToString(), out intModuleID);
                            int.TryParse(odsDocSource.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out intCurrentRevision);
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Independant_Column;
                            if (intRevisionNumber > intCurrentRevision)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                            }
                            if (oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"].ToString().Equals(string.Empty))
                            {
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = intCurrentRevision;
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            }
                            if (intRevisionNumber == intCurrentRevision) { oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1; }
                        }
                        strOthers = "Part ";

                        break;

                    #endregion

                    #region Project
                    case CEnumerator.Objects.Project:

                        strMsgParams = new List<string>();
                        strMsgParams.Add(intObjectID.ToString());
                        // Project follows the document pattern, except that the order is the
                        // project itself, as set below.
                        odsDocSource = oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Project, 01, strMsgParams), "GENO_KEY AS MODULE_ID, INT_REV_NO"));

                        if (odsDocSource != null && odsDocSource.Tables.Count > 0 && odsDocSource.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsDocSource.Tables[0].Rows[0]["MODULE_ID"].ToString(), out intModuleID);
                            int.TryParse(odsDocSource.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out intCurrentRevision);
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Independant_Column;
                            if (intRevisionNumber > intCurrentRevision)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                            }
                            if (oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"].ToString().Equals(string.Empty))
                            {
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = intCurrentRevision;
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            }
                            if (intRevisionNumber == intCurrentRevision) { oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1; }
                            // The project's own ID serves as the order ID, which enables the
                            // order-level LOV restriction for projects.
                            intOrderID = intObjectID;
                        }
                        strOthers = "Project ";

                        break;

                    #endregion

                    #region BOM
                    case CEnumerator.Objects.BOM:

                        strMsgParams = new List<string>();
                        strMsgParams.Add(intObjectID.ToString());
                        // For BOM, BOM_USAGE_ID is read as the module ID.
                        odsBOM = oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BOM, 01, strMsgParams), "BOM_USAGE_ID AS MODULE_ID, INT_REV_NO"));

                        if (odsBOM != null && odsBOM.Tables.Count > 0 && odsBOM.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsBOM.Tables[0].Rows[0]["MODULE_ID"].ToString(), out intModuleID);
                            int.TryParse(odsBOM.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out intCurrentRevision);
                            if (intRevisionNumber > intCurrentRevision)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                            }
                            if (oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"].ToString().Equals(string.Empty))
                            {
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = intCurrentRevision;
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            }
                            if (intRevisionNumber == intCurrentRevision) { oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1; }
                            // Characteristic lookups switch to BOM_Usage, while the security check
                            // keeps the BOM type, because this case never changes
                            // objPropertyCurrentRevisionObject.
                            objPropertyRevisionObject = CEnumerator.Objects.BOM_Usage;
                        }
                        strOthers = "BOM ";

                        break;
                    #endregion

                    #region SYSTEM
                    case CEnumerator.Objects.System:

                        strMsgParams = new List<string>();
                        strMsgParams.Add(intObjectID.ToString());
                        // The System query also returns GROUP_ID. It replaces the module ID in the
                        // characteristic lookups once the type becomes System_Group.
                        odsSystem = oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Project, 16, strMsgParams), "GROUP_ID,ORD_SYS_ID AS MODULE_ID, INT_REV_NO,ORDER_ID"));

                        if (odsSystem != null && odsSystem.Tables.Count > 0 && odsSystem.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsSystem.Tables[0].Rows[0]["MODULE_ID"].ToString(), out intModuleID);
                            int.TryParse(odsSystem.Tables[0].Rows[0]["GROUP_ID"].ToString(), out intGroupID);
                            int.TryParse(odsSystem.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out intCurrentRevision);
                            int.TryParse(odsSystem.Tables[0].Rows[0]["ORDER_ID"].ToString(), out intOrderID);
                            if (intRevisionNumber > intCurrentRevision)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                            }
                            // Unlike the other revisioned cases, a negative requested revision is
                            // also replaced by the current one. A request of -10 is stored as the
                            // current revision and marked as latest.
                            if (oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"].ToString().Equals(string.Empty) || intRevisionNumber < 0)
                            {
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = intCurrentRevision;
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            }
                            if (intRevisionNumber == intCurrentRevision) { oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1; }
                            // Switching to System_Group makes the object-details query and each
                            // characteristic query pass intGroupID instead of intModuleID.
                            objPropertyRevisionObject = CEnumerator.Objects.System_Group;
                        }
                        strOthers = "System ";

                        break;
                    #endregion

                    #region CHANGE_PROPOSAL
                    case CEnumerator.Objects.Change_Proposal:

                        odsDuplicate = new DataSet();
                        // The filter names only the Change_Proposal type number and LEVEL_NUMBER
                        // -1. The GENO_KEY found therefore does not depend on intObjectID, and it
                        // becomes the module for every change proposal.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "OBJECT", CEnumerator.DBManager.DataTypes.StringType, ((int)CEnumerator.Objects.Change_Proposal).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.StringType, (-1).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        if (oDB.GetFieldValue("GENEALOGY", "GENO_KEY", ref intOrder, odsDuplicate) == CEnumerator.ReturnCode.RecordFound)
                        {
                            // The revision is fixed at 0 and marked as latest, because change
                            // proposals are not looked up by revision here.
                            intModuleID = intOrder;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Independant_Column;
                        }
                        else
                        {
                            // No matching genealogy row is a hard stop with message 41. Setting
                            // blnResult has no effect because the method returns at once.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 41, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false;
                            return eRetCode;
                        }

                        strOthers = "Change Proposal ";
                        break;
                    #endregion

                    #region CHANGE_NOTE
                    case CEnumerator.Objects.Change_Note:

                        odsDuplicate = new DataSet();
                        // Same lookup as the change proposal case, keyed on the Change_Note type.
                        // The failure message is 42.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "OBJECT", CEnumerator.DBManager.DataTypes.StringType, ((int)CEnumerator.Objects.Change_Note).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.StringType, (-1).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        if (oDB.GetFieldValue("GENEALOGY", "GENO_KEY", ref intOrder, odsDuplicate) == CEnumerator.ReturnCode.RecordFound)
                        {
                            intModuleID = intOrder;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Independant_Column;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 42, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false;
                            return eRetCode;
                        }

                        strOthers = "Change Note ";
                        break;
                    #endregion

                    #region BOM_ITEM
                    case CEnumerator.Objects.BOM_Item:

                        strMsgParams = new List<string>();
                        strMsgParams.Add(intObjectID.ToString());
                        // The query always yields 0 as INT_REV_NO, and only MODULE_ID is read from
                        // it. A missing BOM item is rejected with message 55.
                        odsDocSource = oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BOM, 03, strMsgParams), "GENO_KEY AS MODULE_ID, 0 AS INT_REV_NO"));

                        if (odsDocSource != null && odsDocSource.Tables.Count > 0 && odsDocSource.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsDocSource.Tables[0].Rows[0]["MODULE_ID"].ToString(), out intModuleID);
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Independant_Column;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 55, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false; return eRetCode;
                        }
                        strOthers = "BOM Item ";

                        break;
                    #endregion

                    #region PROJECT_TYPE
                    case CEnumerator.Objects.Project_Type:

                        odsDuplicate = new DataSet();
                        // The ORDER_TYPE row for the item supplies both the module, through
                        // ORDER_TYPE_ID, and, in a second lookup, the order ID. Either one missing
                        // stops the method with message 44.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "ORD_ITEM_ID", CEnumerator.DBManager.DataTypes.StringType, intObjectID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                        if (oDB.GetFieldValue("ORDER_TYPE", "ORDER_TYPE_ID", ref intOrderType, odsDuplicate) == CEnumerator.ReturnCode.RecordFound)
                        {
                            intModuleID = intOrderType;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            // Characteristic lookups use Project_Type_Revision, while the security
                            // check keeps Project_Type.
                            objPropertyRevisionObject = CEnumerator.Objects.Project_Type_Revision;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 44, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false;
                            return eRetCode;
                        }

                        odsDuplicate = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "ORD_ITEM_ID", CEnumerator.DBManager.DataTypes.StringType, intObjectID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                        if (!(oDB.GetFieldValue("ORDER_TYPE", "ORDER_ID", ref intOrderID, odsDuplicate) == CEnumerator.ReturnCode.RecordFound))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 44, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false;
                            return eRetCode;
                        }

                        strOthers = "Project Type ";
                        break;
                    #endregion

                    #region INDEPENDANT_COLUMN
                    case CEnumerator.Objects.Independant_Column:

                        //Code for getting GenoKey from geneology table against OrderId if exists.
                        odsDuplicate = new DataSet();
                        // The object ID is treated as a genealogy key. The OBJECT stored for it is
                        // read into intOrderType, and that number becomes the type used for
                        // characteristic lookups.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "GENO_KEY", CEnumerator.DBManager.DataTypes.StringType, intObjectID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                        if (oDB.GetFieldValue("GENEALOGY", "OBJECT", ref intOrderType, odsDuplicate) == CEnumerator.ReturnCode.RecordFound)
                        {
                            intModuleID = intObjectID;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            Enum.TryParse(intOrderType.ToString(), out objPropertyRevisionObject);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 45, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false;
                            return eRetCode;
                        }

                        // The label comes from the resolved type's description in lower case, not
                        // from a fixed string.
                        strOthers = oTools.GetObjectDescription(objPropertyRevisionObject).ToLower();
                        break;
                    #endregion

                    #region TRANSMITTAL
                    case CEnumerator.Objects.Transmittal:
                        odsDuplicate = new DataSet();
                        List<string> arrTransmittalParams = new List<string>();
                        arrTransmittalParams.Add(intObjectID.ToString());
                        // The transmittal query supplies the transmittal type, used as the module,
                        // and the order. Both object-type variables become Transmittal_Type.
                        odsDuplicate = oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Transmittal, 43, arrTransmittalParams));

                        if (odsDuplicate != null && odsDuplicate.Tables.Count > 0 && odsDuplicate.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsDuplicate.Tables[0].Rows[0]["TRANS_TYPE_ID"].ToString(), out intModuleID);
                            int.TryParse(odsDuplicate.Tables[0].Rows[0]["ORDER_ID"].ToString(), out intOrderID);
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Transmittal_Type;
                            objPropertyRevisionObject = CEnumerator.Objects.Transmittal_Type;
                            // A TRANS_TYPE_ID that is zero, negative or not numeric (parsed as 0)
                            // is treated the same as no row, with message 46.
                            if (intModuleID <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 46, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 46, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                        }
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;

                        strOthers = "Transmittal";
                        break;
                    #endregion

                    #region TRANSMITTAL_TYPE
                    case CEnumerator.Objects.Transmittal_Type:
                        // For a type-level object the ID is the module itself, so no lookup is
                        // needed.
                        intModuleID = intObjectID;
                        objPropertyRevisionObject = CEnumerator.Objects.Transmittal_Type;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                        strOthers = "Transmittal Type";
                        break;
                    #endregion

                    #region USER
                    case CEnumerator.Objects.User:

                        odsUserProps = new DataSet();
                        List<string> arrUserParams = new List<string>();
                        arrUserParams.Add(intObjectID.ToString());
                        // The user query must return MODULE_ID. Only a negative value is rejected
                        // here, so 0 passes, unlike the transmittal and submittal cases.
                        odsUserProps = oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.User, 49, arrUserParams));
                        if (odsUserProps != null && odsUserProps.Tables.Count > 0 && odsUserProps.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsUserProps.Tables[0].Rows[0]["MODULE_ID"].ToString(), out intModuleID);
                            if (intModuleID < 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 47, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 47, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                        }
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                        strOthers = "User";
                        break;
                    #endregion
                    #region MANDATORY PROPERTY
                    case CEnumerator.Objects.Mandatory_Property:
                        intModuleID = intObjectID;
                        // Characteristic lookups use the User type, while the security check keeps
                        // Mandatory_Property. The empty label leaves the object name out of later
                        // messages.
                        objPropertyRevisionObject = CEnumerator.Objects.User;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                        strOthers = "";
                        break;
                    #endregion
                    #region TIMESHEET
                    case CEnumerator.Objects.Timesheet:

                        odsDuplicate = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "OBJECT", CEnumerator.DBManager.DataTypes.StringType, ((int)CEnumerator.Objects.Timesheet).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.StringType, (-1).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        // Timesheet uses the same type-wide genealogy lookup as change proposals,
                        // keeps Timesheet for the security check and reports message 48 on
                        // failure.
                        if (oDB.GetFieldValue("GENEALOGY", "GENO_KEY", ref intOrder, odsDuplicate) == CEnumerator.ReturnCode.RecordFound)
                        {
                            intModuleID = intOrder;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Timesheet;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 48, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false;
                            return eRetCode;
                        }

                        strOthers = "Timesheet ";
                        break;
                    #endregion

                    #region SUBMITTAL
                    case CEnumerator.Objects.Submittal:


                        odsSubmissionTransType = new DataSet();
                        List<string> arrSubmittalParams = new List<string>();
                        arrSubmittalParams.Add(intObjectID.ToString());
                        // Submittal mirrors the transmittal case, with Submittal_Type as both
                        // object types and message 49 on failure.
                        odsSubmissionTransType = oDB.GetData(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Submittal, 16, arrSubmittalParams));

                        if (odsSubmissionTransType != null && odsSubmissionTransType.Tables.Count > 0 && odsSubmissionTransType.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsSubmissionTransType.Tables[0].Rows[0]["TRANS_TYPE_ID"].ToString(), out intModuleID);
                            int.TryParse(odsSubmissionTransType.Tables[0].Rows[0]["ORDER_ID"].ToString(), out intOrderID);

                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Submittal_Type;
                            objPropertyRevisionObject = CEnumerator.Objects.Submittal_Type;
                            if (intModuleID <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 49, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 49, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                        }
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;

                        strOthers = "Submittal";
                        break;
                    #endregion

                    #region SUBMITTAL_TYPE
                    case CEnumerator.Objects.Submittal_Type:

                        // Type-level submittal: the object ID is used directly as the module.
                        intModuleID = intObjectID;
                        objPropertyRevisionObject = CEnumerator.Objects.Submittal_Type;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                        strOthers = "Submittal Type";
                        break;
                    #endregion
                    #region SPECIALIZATION
                    case CEnumerator.Objects.Specialization:

                        odsSpecialisation = new DataSet();
                        List<string> arrSpecializationParams = new List<string>();
                        arrSpecializationParams.Add(intObjectID.ToString());
                        // SPECIALISATION_ID is the module. Both object types become
                        // Specialisation, the other spelling of the enum member, which is handled
                        // by its own case below.
                        odsSpecialisation = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Project_Mapping, 2, arrSpecializationParams), "ORDER_ID,INT_REV_NO,SPECIALISATION_ID"));

                        if (odsSpecialisation != null && odsSpecialisation.Tables.Count > 0 && odsSpecialisation.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsSpecialisation.Tables[0].Rows[0]["SPECIALISATION_ID"].ToString(), out intModuleID);
                            int.TryParse(odsSpecialisation.Tables[0].Rows[0]["ORDER_ID"].ToString(), out intOrderID);
                            int.TryParse(odsSpecialisation.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out intCurrentRevision);
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Specialisation;
                            objPropertyRevisionObject = CEnumerator.Objects.Specialisation;
                            if (intModuleID <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 49, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                return eRetCode;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 49, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                            return eRetCode;
                        }
                        // The revision checks run after the lookup block rather than inside it,
                        // because every failure inside that block has already returned.
                        if (intRevisionNumber > intCurrentRevision)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 2, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); return eRetCode;
                        }
                        if (oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"].ToString().Equals(string.Empty))
                        {
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = intCurrentRevision;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                        }

                        if (intRevisionNumber == intCurrentRevision) { oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1; }
                        strOthers = "Specialization";
                        break;
                    #endregion

                    #region SPECIALIZATION_TYPE
                    case CEnumerator.Objects.Specialisation:
                        // Type-level specialisation: the object ID is the module, with no
                        // revision.
                        intModuleID = intObjectID;
                        objPropertyRevisionObject = CEnumerator.Objects.Specialisation;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                        strOthers = "Specialisation";
                        break;
                    #endregion

                    #region COMMENT_RESPONSE_SHEET
                    case CEnumerator.Objects.Comment_Response_Sheet:


                        odsDuplicate = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "OBJECT", CEnumerator.DBManager.DataTypes.StringType, ((int)CEnumerator.Objects.Comment_Response_Sheet).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.StringType, (-1).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        // Same type-wide genealogy lookup. The failure message takes the object
                        // name as a parameter instead of having a dedicated number.
                        if (oDB.GetFieldValue("GENEALOGY", "GENO_KEY", ref intOrder, odsDuplicate) == CEnumerator.ReturnCode.RecordFound)
                        {
                            intModuleID = intOrder;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Comment_Response_Sheet;
                        }
                        else
                        {
                            strMsgParams = new List<string>();
                            strMsgParams.Add("Comment Response Sheet");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 3, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false;
                            return eRetCode;
                        }


                        strOthers = "Comment Response Sheet ";
                        break;
                    #endregion

                    #region SNAGLIST
                    case CEnumerator.Objects.Snag_List:


                        odsDuplicate = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "OBJECT", CEnumerator.DBManager.DataTypes.StringType, ((int)CEnumerator.Objects.Snag_List).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.StringType, (-1).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        // Snag List, Issue List, NCR Safety and NCR File share this genealogy
                        // pattern. All four run the security check as Independant_Column and
                        // report message 42 on failure.
                        if (oDB.GetFieldValue("GENEALOGY", "GENO_KEY", ref intOrder, odsDuplicate) == CEnumerator.ReturnCode.RecordFound)
                        {
                            intModuleID = intOrder;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Independant_Column;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 42, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false;
                            return eRetCode;
                        }


                        strOthers = "Snag List ";
                        break;
                    #endregion

                    #region ISSUELIST
                    case CEnumerator.Objects.ISSUE_LIST:


                        odsDuplicate = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "OBJECT", CEnumerator.DBManager.DataTypes.StringType, ((int)CEnumerator.Objects.ISSUE_LIST).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.StringType, (-1).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        if (oDB.GetFieldValue("GENEALOGY", "GENO_KEY", ref intOrder, odsDuplicate) == CEnumerator.ReturnCode.RecordFound)
                        {
                            intModuleID = intOrder;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Independant_Column;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 42, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false;
                            return eRetCode;
                        }


                        strOthers = "Issue List ";
                        break;
                    #endregion

                    #region NCR_SAFETY
                    case CEnumerator.Objects.NCR_Safety:


                        odsDuplicate = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "OBJECT", CEnumerator.DBManager.DataTypes.StringType, ((int)CEnumerator.Objects.NCR_Safety).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.StringType, (-1).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        if (oDB.GetFieldValue("GENEALOGY", "GENO_KEY", ref intOrder, odsDuplicate) == CEnumerator.ReturnCode.RecordFound)
                        {
                            intModuleID = intOrder;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Independant_Column;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 42, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false;
                            return eRetCode;
                        }


                        strOthers = "NCR Safety ";
                        break;
                    #endregion

                    #region NCR_QUALITY
                    case CEnumerator.Objects.NCR_File:


                        odsDuplicate = new DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "OBJECT", CEnumerator.DBManager.DataTypes.StringType, ((int)CEnumerator.Objects.NCR_File).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.StringType, (-1).ToString(), CEnumerator.DBManager.DBOperators.AND);
                        if (oDB.GetFieldValue("GENEALOGY", "GENO_KEY", ref intOrder, odsDuplicate) == CEnumerator.ReturnCode.RecordFound)
                        {
                            intModuleID = intOrder;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Independant_Column;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 42, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail); blnResult = false;
                            return eRetCode;
                        }


                        strOthers = "NCR Quality ";
                        break;
                    #endregion

                    #region RULE
                    case CEnumerator.Objects.Rule:

                        strMsgParams = new List<string>();
                        strMsgParams.Add(intObjectID.ToString());
                        // If no rule row is found, nothing is set and no error is raised.
                        // intModuleID stays -1, both types remain Rule, and OBJECT_REV_NO keeps
                        // its earlier value.
                        odsLOV = oDB.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.Task, 364, strMsgParams), "GENO_KEY AS MODULE_ID"));

                        if (odsLOV != null && odsLOV.Tables.Count > 0 && odsLOV.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(odsLOV.Tables[0].Rows[0]["MODULE_ID"].ToString(), out intModuleID);
                            objPropertyCurrentRevisionObject = CEnumerator.Objects.Rule_Revision;
                            objPropertyRevisionObject = CEnumerator.Objects.Rule_Revision;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                            oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                        }
                        strOthers = "Rule ";
                        break;
                    #endregion

                    #region RULE_TYPE
                    case CEnumerator.Objects.Rule_Revision:
                        // Type-level rule: the object ID is the module.
                        intModuleID = intObjectID;
                        objPropertyRevisionObject = CEnumerator.Objects.Rule_Revision;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                        strOthers = "Rule";
                        break;
                    #endregion

                    default:
                        // Any type without a case, including an undefined number, uses the object
                        // ID as its module with revision 0. strOthers stays empty.
                        intModuleID = intObjectID;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"] = 0;
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["IS_LATEST_REV"] = 1;
                        break;

                }

                // The main loop writes these columns. Adding any that are missing, typed as shown,
                // keeps those assignments from throwing. Existing columns keep whatever type the
                // caller gave them.
                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Contains(enumCustomPropertyDs.CHAR_ID.ToString()))
                {
                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Add(enumCustomPropertyDs.CHAR_ID.ToString(), typeof(int));
                }
                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Contains(enumCustomPropertyDs.LOV_ID.ToString()))
                {
                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Add(enumCustomPropertyDs.LOV_ID.ToString(), typeof(int));
                }
                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Contains(enumCustomPropertyDs.DATA_TYPE.ToString()))
                {
                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Add(enumCustomPropertyDs.DATA_TYPE.ToString(), typeof(int));
                }
                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Contains(enumCustomPropertyDs.LOV_TYPE.ToString()))
                {
                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Add(enumCustomPropertyDs.LOV_TYPE.ToString(), typeof(int));
                }
                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Contains(enumCustomPropertyDs.LOV_VALUE.ToString()))
                {
                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Add(enumCustomPropertyDs.LOV_VALUE.ToString(), typeof(string));
                }
                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Contains(enumCustomPropertyDs.LOV_DISPLAY.ToString()))
                {
                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Add(enumCustomPropertyDs.LOV_DISPLAY.ToString(), typeof(string));
                }
                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Contains(enumCustomPropertyDs.FIELD_NAME.ToString()))
                {
                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Add(enumCustomPropertyDs.FIELD_NAME.ToString(), typeof(string));
                }
                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Contains(enumCustomPropertyDs.CHECK_SECURITY.ToString()))
                {
                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Add(enumCustomPropertyDs.CHECK_SECURITY.ToString(), typeof(int));
                }
                // Flags rows whose characteristic has no definition for this object, so that they
                // are skipped rather than failed.
                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Contains("PROPERTY_NOT_APPLICABLE"))
                {
                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Add("PROPERTY_NOT_APPLICABLE", typeof(int));
                }

                //CHECK FOR OBJECT SECURITY
                if (oSec.CheckCustomPropertySecurity(intModuleID, objPropertyCurrentRevisionObject, ref odsSecurityTable, moBaton.msLoginName) != CEnumerator.ReturnCode.RecordFound) { return eRetCode; }

                // Rows in CUSTOM_PROJECT_LOV for the order switch on the order-level check of list
                // values further down. For parts and other types that leave intOrderID at -1 or 0,
                // the check is off.
                if (intOrderID > 0)
                {
                    odsDuplicate = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "ORDER_ID", CEnumerator.DBManager.DataTypes.StringType, intOrderID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                    var intProjectType = oDB.GetRowCount("CUSTOM_PROJECT_LOV", "ORDER_ID", odsDuplicate);
                    if (intProjectType > 0)
                    {
                        intManageCustomProperty = 1;
                    }
                }

                // Query 14 takes the lookup type, the module or group, and the object ID. After
                // the row loop, every row it returns is treated as required, and counts as missing
                // when the input leaves it out and no stored value exists.
                odsObjectDetails = new DataSet();
                strMsgParams = new List<string>();
                strMsgParams.Add(((int)objPropertyRevisionObject).ToString());
                if (objPropertyRevisionObject == CEnumerator.Objects.System_Group)
                {
                    strMsgParams.Add(intGroupID.ToString());
                }
                else
                {
                    strMsgParams.Add(intModuleID.ToString());
                }
                // The object too: a document has the classes linked to its organisation as well.
                strMsgParams.Add(intObjectID.ToString());

                oSQLDtls = new List<Wrench_DataContract.Utilities.SQL>();
                oSQLDtls.Add(new Wrench_DataContract.Utilities.SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 14), Parameter = strMsgParams });
                odsObjectDetails = oDB.GetData(oSQLDtls);

                odtProperties = new DataTable();
                // ToTable(true, …) keeps distinct combinations of PROCESS_ID, CHAR_FIELD,
                // CHAR_VALUE and LOV_ID. Two input rows identical in all four make the distinct
                // table one row shorter, so the whole call fails with message 25 before any
                // per-row check.
                odtProperties = oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].DefaultView.ToTable(true, new string[] { enumCustomPropertyDs.PROCESS_ID.ToString(), enumCustomPropertyDs.CHAR_FIELD.ToString(), enumCustomPropertyDs.CHAR_VALUE.ToString(), enumCustomPropertyDs.LOV_ID.ToString() });

                //MAKE CHECK HERE FOR DUPLICATE INSIDE THE INPUT_PROPERTIES DATATABLE
                if (oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows.Count > odtProperties.Rows.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 25, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                    return eRetCode;
                }
                arrMandatoryFields = new List<string>();
                arrFieldNames = new List<string>();

                // The main pass, one input row at a time. The LOV and comparison state is reset
                // for each row. intLOVID, intNonApplicableCount and intChkUoMFamily carry over
                // unless they are reassigned.
                for (var iRow = 0; iRow < oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows.Count; iRow++)
                {
                    strReflectValue = string.Empty;
                    intSelectedLOVID = -1;
                    strLOVValue = string.Empty;
                    strLOVDisplay = string.Empty;
                    //GET CHARID ATTRIBUTES FROM CHARACTERISTIC MASTER AGAINST THE CHAR_FIELD
                    List<string> arrChkReqParams = new List<string>();
                    // The definition lookup needs the CHAR_FIELD, the lookup type, the module (or
                    // group for systems) and the object ID, in that order.
                    arrChkReqParams.Add(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString());

                    arrChkReqParams.Add(((int)objPropertyRevisionObject).ToString());

                    if (objPropertyRevisionObject == CEnumerator.Objects.System_Group)
                    {
                        arrChkReqParams.Add(intGroupID.ToString());
                    }
                    else
                    {
                        arrChkReqParams.Add(intModuleID.ToString());
                    }
                    arrChkReqParams.Add(intObjectID.ToString());

                    oSQLDtls = new List<Wrench_DataContract.Utilities.SQL>();
                    // FilterFields limits the definition query to the attributes read below.
                    // FIELD_NAME here is the definition's column name; it is matched against
                    // CHAR_FIELD in the input.
                    oSQLDtls.Add(new Wrench_DataContract.Utilities.SQL() { Query = CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 1),
                    "CHAR_ID,CHAR_NAME,FIELD_NAME,DATA_TYPE,FIELD_SIZE,DECIMAL_SIZE,IS_MANDATORY,LOV_TYPE,DEFAULT_VALUE,TABLE_ID,CLASS_ID,IS_OBSOLETE,MULTIPLE_LOV,OBJ_TYPE_ID,OBJ_TYPE,IS_MODIFIED"), Parameter = arrChkReqParams });

                    odsChkReq = oDB.GetData(oSQLDtls);

                    // A characteristic with no definition for this object is marked not applicable
                    // and skipped. It does not make the validation fail.
                    if (odsChkReq == null || odsChkReq.Tables.Count < 1 || odsChkReq.Tables[0].Rows.Count < 1)
                    {
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["PROPERTY_NOT_APPLICABLE"] = 1;
                        continue;
                    }
                    else
                    {
                        // The input row's FIELD_NAME is overwritten with the display name
                        // CHAR_NAME. This is the text reported in the permission messages.
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["FIELD_NAME"] = odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString();
                        // A missing or non-numeric size parses to 0. Every size check is guarded
                        // by a value above 0, so 0 means no limit.
                        int.TryParse(odsChkReq.Tables[0].Rows[0]["FIELD_SIZE"].ToString(), out intRecordCount);
                        int.TryParse(odsChkReq.Tables[0].Rows[0]["DECIMAL_SIZE"].ToString(), out intDecimalSize);
                        intCheckSecurity = -1;
                        arrFields = null;
                        arrFields = new string[2];
                        strMandatoryFields = string.Empty;
                        strList = string.Empty;
                        // For rows whose LOV_ID was positive, this is already empty because of the
                        // clearing loop at the start.
                        strValue = oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHAR_VALUE.ToString()].ToString();

                        // For list characteristics with a chosen LOV_ID, the value text is fetched
                        // from CUSTOM_LOV_MSTR by CHAR_ID, CLASS_ID and LOV_ID. GetFieldValue
                        // writes it into strValue through the ref argument.
                        if (odsChkReq.Tables[0].Rows[0]["LOV_TYPE"] != DBNull.Value && odsChkReq.Tables[0].Rows[0]["LOV_TYPE"].ToString().Equals("1"))
                        {

                            int.TryParse(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.LOV_ID.ToString()].ToString(), out intLOVID);
                            if (intLOVID > 0)
                            {
                                odsDuplicate = new DataSet();
                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "CHAR_ID", CEnumerator.DBManager.DataTypes.StringType, odsChkReq.Tables[0].Rows[0]["CHAR_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "CLASS_ID", CEnumerator.DBManager.DataTypes.StringType, odsChkReq.Tables[0].Rows[0]["CLASS_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LOV_ID", CEnumerator.DBManager.DataTypes.StringType, intLOVID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                                if (oDB.GetFieldValue("CUSTOM_LOV_MSTR", "LOV_VALUE", ref strValue, odsDuplicate) == CEnumerator.ReturnCode.Fail)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 56, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                    return eRetCode;
                                }
                                // A null value fails the call with message 32, naming the
                                // characteristic and the object label from the switch.
                                if (strValue == null)
                                {
                                    strMsgParams = new List<string>();
                                    strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString()); strMsgParams.Add(strOthers);
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 32, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                    return eRetCode;
                                }
                                // The resolved list text replaces the blanked CHAR_VALUE, so the
                                // duplicate, default and type checks that follow see the real
                                // value.
                                if (strValue.Length > 0) { oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["CHAR_VALUE"] = strValue; }
                                if (strValue.Length > 0)
                                {
                                    // Finds input rows with the same field and resolved value,
                                    // both passed through CompileSQL before being placed in the
                                    // filter. More than one match means the same list entry was
                                    // given twice.
                                    odrProp = oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Select("CHAR_FIELD='" + oTools.CompileSQL(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString()) + "' AND CHAR_VALUE='" + oTools.CompileSQL(strValue) + "'");
                                    if (odrProp != null && odrProp.Length > 1)
                                    {
                                        strMsgParams = new List<string>();
                                        strMsgParams.Add(oTools.CompileSQL(strValue));
                                        strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                        // The message text is compared, so the same duplicate
                                        // reported by several rows is added only once. The row
                                        // still fails each time.
                                        if (!moBaton.Messages.Contains((string)CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 26, strMsgParams)))
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 26, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                        }
                                        blnResult = false;
                                    }
                                }
                            }
                        }

                        // With a stored row, CHECK_SECURITY is set to 1 when the value changes and
                        // 0 when it does not. Only changed values are then tested against
                        // CAN_MODIFY. Without a stored row, every non-empty value is tested
                        // against CAN_ADD.
                        if (blnRevRow)
                        {
                            // The stored row is indexed by CHAR_FIELD. A field that is not a
                            // column of that row leaves strReflectValue empty, and it is then
                            // treated as a new value.
                            if (odsCustomProperty.Tables[0].Columns.Contains(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString()))
                            {
                                strReflectValue = odsCustomProperty.Tables[0].Rows[0][oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString()].ToString();
                            }

                            if (strReflectValue.Length > 0)
                            {

                                // For list fields, the comparison is between sets of LOV IDs
                                // rather than one value, because a field may carry several input
                                // rows.
                                if ((odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.LOV_TYPE.ToString()] != DBNull.Value) && odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.LOV_TYPE.ToString()].ToString().Equals("1"))
                                {

                                    // Query 20 takes the object ID, the now-resolved
                                    // OBJECT_REV_NO, the object type and the CHAR_ID. Its rows
                                    // carry the stored LOV_ID values of this field.
                                    arrDuplicateParams = new List<string>();
                                    arrDuplicateParams.Add(oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_ID"].ToString());
                                    arrDuplicateParams.Add(oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_REV_NO"].ToString());
                                    arrDuplicateParams.Add(oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_TYPE"].ToString());
                                    arrDuplicateParams.Add(odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.CHAR_ID.ToString()].ToString());

                                    oSQLDtls = new List<Wrench_DataContract.Utilities.SQL>();
                                    oSQLDtls.Add(new Wrench_DataContract.Utilities.SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 20), Parameter = arrDuplicateParams });
                                    odsDuplicate = oDB.GetData(oSQLDtls);

                                    // The inner LOV test repeats the enclosing one, so
                                    // odrDuplicate is always assigned before it is used below.
                                    if ((odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.LOV_TYPE.ToString()] != DBNull.Value) && (odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.LOV_TYPE.ToString()].ToString().Equals("1")))
                                    {
                                        // Collects every input row of this field, selected by the
                                        // definition's FIELD_NAME.
                                        odrDuplicate = oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Select("CHAR_FIELD='" + odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.FIELD_NAME.ToString()].ToString() + "'");
                                    }

                                    // Equal counts let each input LOV be matched against the
                                    // stored ones. Different counts mean the set changed, and
                                    // every row of the field is marked 1. For example, stored {5}
                                    // against input {5, 9} marks both input rows as changed.
                                    if (odsDuplicate != null && odsDuplicate.Tables[0].Rows.Count == odrDuplicate.Length)
                                    {
                                        for (var iPos = 0; iPos < odrDuplicate.Length; iPos++)
                                        {

                                            // A row already marked 1, possibly while an earlier
                                            // row of the same field was being processed, stops the
                                            // matching for this field, so a change found before is
                                            // not undone.
                                            if (!(odrDuplicate[iPos][enumCustomPropertyDs.CHECK_SECURITY.ToString()] is DBNull) && Convert.ToInt32(odrDuplicate[iPos][enumCustomPropertyDs.CHECK_SECURITY.ToString()].ToString()) == 1) { break; }

                                            blnFlag = false;
                                            for (var iOuterRow = 0; iOuterRow < odsDuplicate.Tables[0].Rows.Count; iOuterRow++)
                                            {

                                                // LOV_IDs are compared as strings. The first stored
                                                // row with the same text ends the inner search.
                                                if (odrDuplicate[iPos][enumCustomPropertyDs.LOV_ID.ToString()].ToString() == odsDuplicate.Tables[0].Rows[iOuterRow][enumCustomPropertyDs.LOV_ID.ToString()].ToString())
                                                {

                                                    int.TryParse(odrDuplicate[iPos][enumCustomPropertyDs.LOV_ID.ToString()].ToString(), out intLOVID);
                                                    if ((intLOVID > 0) && (int.Parse(odsDuplicate.Tables[0].Rows[iOuterRow][enumCustomPropertyDs.LOV_ID.ToString()].ToString()) != intLOVID))
                                                    {
                                                        odrProp = oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Select("CHAR_FIELD='" + oTools.CompileSQL(odrDuplicate[iPos][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString())
                                                                                                                                               + "' AND CHAR_VALUE='" + oTools.CompileSQL(odrDuplicate[iPos][enumCustomPropertyDs.CHAR_VALUE.ToString()].ToString()) + "'");
                                                        if (odrProp != null && odrProp.Length > 1)
                                                        {
                                                            strMsgParams = new List<string>();
                                                            strMsgParams.Add(oTools.CompileSQL(odrDuplicate[iPos][enumCustomPropertyDs.CHAR_VALUE.ToString()].ToString()));
                                                            strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                                            if (!moBaton.Messages.Contains((string)CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 26, strMsgParams)))
                                                            {
                                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 26, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                                            }
                                                            blnResult = false;
                                                        }
                                                    }
                                                    // A match marks only this input row as unchanged, 0.
                                                    blnFlag = true;
                                                    break;
                                                }

                                            }
                                            // With no stored match, every input row of the field
                                            // is marked 1. For example, stored {5, 8} against
                                            // input {5, 9}: row 5 gets 0, then row 9 marks both
                                            // rows as changed.
                                            if (!blnFlag)
                                            {
                                                strFieldName = odrDuplicate[iPos][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString();
                                                for (int i = 0; i < odrDuplicate.Length; i++)
                                                {
                                                    if (odrDuplicate[i][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString() == strFieldName)
                                                    {
                                                        odrDuplicate[i][enumCustomPropertyDs.CHECK_SECURITY.ToString()] = 1;
                                                    }
                                                }
                                            }
                                            else
                                                odrDuplicate[iPos][enumCustomPropertyDs.CHECK_SECURITY.ToString()] = 0;
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < odrDuplicate.Length; i++)
                                        {
                                            odrDuplicate[i][enumCustomPropertyDs.CHECK_SECURITY.ToString()] = 1;
                                        }
                                    }
                                }

                                else if (Convert.ToInt32(odsChkReq.Tables[0].Rows[0]["DATA_TYPE"].ToString()) == CEnumerator.DBManager.DataTypes.DateType.GetHashCode())
                                {
                                    if (strValue.Length > 0)
                                    {
                                        if (IsValidDataType(strValue, CEnumerator.DBManager.DataTypes.DateType))
                                        {
                                            // Both dates are formatted to the minute with en-US,
                                            // so values that differ only in seconds count as
                                            // unchanged.
                                            if (Convert.ToDateTime(strValue).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) == Convert.ToDateTime(strReflectValue).ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")))
                                            {
                                                oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHECK_SECURITY.ToString()] = 0;
                                            }
                                            else
                                                oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHECK_SECURITY.ToString()] = 1;
                                        }
                                        else
                                            oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHECK_SECURITY.ToString()] = 1;

                                    }
                                    else
                                        oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHECK_SECURITY.ToString()] = 1;
                                }
                                else
                                {
                                    // Other types compare the raw text exactly, so "1.0" against a
                                    // stored "1" counts as a change.
                                    if (strReflectValue == strValue)
                                        oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHECK_SECURITY.ToString()] = 0;
                                    else
                                        oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHECK_SECURITY.ToString()] = 1;
                                }



                                // A changed value needs CAN_MODIFY = "1" in the security row for
                                // its CHAR_FIELD. A field with no security row is allowed through.
                                if (Convert.ToInt32(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHECK_SECURITY.ToString()].ToString()) == 1)
                                {
                                    odrSecurity = odsSecurityTable.Tables[0].Select("FIELD_NAME = " + "'" + oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString() + "'");
                                    if (odrSecurity != null && odrSecurity.Length > 0)
                                    {
                                        if (!(odrSecurity[0][enumCustomPropertyDs.CAN_MODIFY.ToString()].ToString().Equals("1")))
                                        {
                                            // The same display name is added only once, so the
                                            // combined message lists each refused field a single
                                            // time.
                                            if (arrFieldNames.Count > 0)
                                            {
                                                if (!arrFieldNames.Contains(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["FIELD_NAME"].ToString()))
                                                    arrFieldNames.Add(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["FIELD_NAME"].ToString());
                                            }
                                            else
                                                arrFieldNames.Add(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["FIELD_NAME"].ToString());
                                            blnResult = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An empty stored value makes this an addition. It is refused only
                                // when a value is given and the security row's CAN_ADD is not "1".
                                odrSecurity = odsSecurityTable.Tables[0].Select("FIELD_NAME = " + "'" + oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString() + "'");
                                if (odrSecurity != null && odrSecurity.Length > 0 && (strValue.Length > 0) && !(odrSecurity[0][enumCustomPropertyDs.CAN_ADD.ToString()].ToString().Equals("1")))
                                {
                                    if (arrFieldNames.Count > 0)
                                    {
                                        if (!arrFieldNames.Contains(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["FIELD_NAME"].ToString()))
                                            arrFieldNames.Add(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["FIELD_NAME"].ToString());
                                    }
                                    else
                                        arrFieldNames.Add(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["FIELD_NAME"].ToString());

                                    blnResult = false;
                                }
                            }
                        }
                        else
                        {
                            // With no stored row at all, the same add rule applies as for an empty
                            // stored value.
                            odrSecurity = odsSecurityTable.Tables[0].Select("FIELD_NAME = " + "'" + oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString() + "'");
                            if (odrSecurity != null && odrSecurity.Length > 0 && (strValue.Length > 0) && !(odrSecurity[0][enumCustomPropertyDs.CAN_ADD.ToString()].ToString().Equals("1")))
                            {
                                if (arrFieldNames.Count > 0)
                                {
                                    if (!arrFieldNames.Contains(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["FIELD_NAME"].ToString()))
                                        arrFieldNames.Add(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["FIELD_NAME"].ToString());
                                }
                                else
                                    arrFieldNames.Add(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["FIELD_NAME"].ToString());

                                blnResult = false;
                            }
                        }

                        // Supplying any value for an obsolete characteristic fails with message
                        // 15. An empty value for it passes.
                        if ((strValue.Length > 0) && odsChkReq.Tables[0].Rows[0]["IS_OBSOLETE"].ToString().Equals("1"))
                        {
                            strMsgParams = new List<string>();
                            strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 15, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                            blnResult = false;
                        }


                        // Defaults and the mandatory rule apply only when IS_OBSOLETE is exactly
                        // "0". A NULL flag skips both.
                        if (odsChkReq.Tables[0].Rows[0]["IS_OBSOLETE"].ToString().Equals("0"))
                        {
                            // An empty value takes DEFAULT_VALUE. The default is written to
                            // CHAR_VALUE and to strValue, so the type and size checks below
                            // validate the default.
                            if (strValue.Length == 0 && odsChkReq.Tables[0].Rows[0]["DEFAULT_VALUE"].ToString().Length > 0)
                            {
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHAR_VALUE.ToString()] = odsChkReq.Tables[0].Rows[0]["DEFAULT_VALUE"];
                                strValue = odsChkReq.Tables[0].Rows[0]["DEFAULT_VALUE"].ToString();
                            }
                            else if (strValue.Length == 0 && odsChkReq.Tables[0].Rows[0]["IS_MANDATORY"].ToString().Equals("1"))
                            {
                                // A SKIP_MANDATORY_CHECK column with "1" on this row exempts an
                                // empty mandatory value. Without that column, the rule always
                                // applies.
                                if (!oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Columns.Contains("SKIP_MANDATORY_CHECK") || !(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow]["SKIP_MANDATORY_CHECK"].ToString() == "1"))
                                {
                                    if (!arrMandatoryFields.Contains(odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.CHAR_NAME.ToString()].ToString()))
                                    {
                                        arrMandatoryFields.Add(odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.CHAR_NAME.ToString()].ToString());
                                    }
                                    blnMandatory = false;
                                    blnResult = false;
                                }
                            }
                        }


                        // Every check from here on needs a non-empty value, after any default has
                        // been applied.
                        if (strValue.Length > 0)
                        {
                            if ((odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.LOV_TYPE.ToString()] != DBNull.Value) && (odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.LOV_TYPE.ToString()].ToString().Equals("1")))
                            {
                                int.TryParse(oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.LOV_ID.ToString()].ToString(), out intLOVID);
                                // With an LOV_ID, the entry must exist in CUSTOM_LOV_MSTR for this
                                // CHAR_ID and CLASS_ID. A failed lookup stops everything with
                                // message 56.
                                if (intLOVID > 0)
                                {
                                    odsDuplicate = new DataSet();
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "CHAR_ID", CEnumerator.DBManager.DataTypes.StringType, odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.CHAR_ID.ToString()].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "CLASS_ID", CEnumerator.DBManager.DataTypes.StringType, odsChkReq.Tables[0].Rows[0]["CLASS_ID"].ToString(), CEnumerator.DBManager.DBOperators.AND);
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LOV_ID", CEnumerator.DBManager.DataTypes.StringType, intLOVID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                                    if (oDB.GetFieldValue("CUSTOM_LOV_MSTR", "LOV_ID", ref intSelectedLOVID, odsDuplicate) == CEnumerator.ReturnCode.Fail)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 56, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                        return eRetCode;
                                    }
                                }


                                else
                                {
                                    // Without an LOV_ID, query 39 looks up the text among the
                                    // characteristic's list entries. One hit gives its LOV_ID, and
                                    // several hits are reported as ambiguous with message 24.
                                    arrDuplicateParams = new List<string>();
                                    arrDuplicateParams.Add(odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.CHAR_ID.ToString()].ToString());
                                    arrDuplicateParams.Add(odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.CLASS_ID.ToString()].ToString());
                                    arrDuplicateParams.Add(strValue);

                                    odsDuplicate = new DataSet();
                                    oSQLDtls = new List<Wrench_DataContract.Utilities.SQL>();
                                    oSQLDtls.Add(new Wrench_DataContract.Utilities.SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 39), Parameter = arrDuplicateParams });
                                    odsDuplicate = oDB.GetData(oSQLDtls);

                                    if (odsDuplicate != null && odsDuplicate.Tables.Count > 0)
                                    {
                                        // No hit leaves intSelectedLOVID at -1, and the value is
                                        // then rejected below with message 16.
                                        if (odsDuplicate.Tables[0].Rows.Count == 1)
                                        {
                                            int.TryParse(odsDuplicate.Tables[0].Rows[0][enumCustomPropertyDs.LOV_ID.ToString()].ToString(), out intSelectedLOVID);
                                        }
                                        else if (odsDuplicate.Tables[0].Rows.Count > 1)
                                        {
                                            strMsgParams = new List<string>();
                                            strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 24, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                            blnResult = false;
                                        }
                                    }
                                }
                                // A resolved entry is written back as CHAR_ID, LOV_ID and LOV_TYPE
                                // = 1, with its stored value and display text taken from query 42.
                                if (intSelectedLOVID > 0)
                                {
                                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHAR_ID.ToString()] = odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.CHAR_ID.ToString()];
                                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.LOV_ID.ToString()] = intSelectedLOVID;
                                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.LOV_TYPE.ToString()] = 1;
                                    arrDuplicateParams = new List<string>();
                                    arrDuplicateParams.Add(intSelectedLOVID.ToString());
                                    odsDuplicate = new DataSet();
                                    oSQLDtls = new List<Wrench_DataContract.Utilities.SQL>();
                                    oSQLDtls.Add(new Wrench_DataContract.Utilities.SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 42), Parameter = arrDuplicateParams });

                                    odsDuplicate = oDB.GetData(oSQLDtls);

                                    if (odsDuplicate != null && odsDuplicate.Tables.Count > 0)
                                    {
                                        strLOVValue = odsDuplicate.Tables[0].Rows[0]["LOV_VALUE"].ToString();
                                        strLOVDisplay = odsDuplicate.Tables[0].Rows[0]["LOV_DISPLAY"].ToString();
                                    }
                                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.LOV_VALUE.ToString()] = strLOVValue;
                                    oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.LOV_DISPLAY.ToString()] = strLOVDisplay;
                                }
                                else
                                {
                                    strMsgParams = new List<string>();
                                    strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 16, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                    blnResult = false;
                                }

                                // When the order restricts list values, an entry missing from its
                                // CUSTOM_PROJECT_LOV rows is checked further. The entry's CHAR_ID
                                // feeds query 29 with the order, the module and the object type,
                                // and a positive CNT fails the row with message 22.
                                if (intSelectedLOVID > 0 && intManageCustomProperty == 1)
                                {
                                    odsDuplicate = new DataSet();
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "ORDER_ID", CEnumerator.DBManager.DataTypes.StringType, intOrderID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LOV_ID", CEnumerator.DBManager.DataTypes.StringType, intSelectedLOVID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                                    var inRowCount = oDB.GetRowCount("CUSTOM_PROJECT_LOV", "LOV_ID", odsDuplicate);
                                    if (inRowCount <= 0)
                                    {
                                        intChkUoMFamily = -1;
                                        odsDuplicate = new DataSet();
                                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsDuplicate, "LOV_ID", CEnumerator.DBManager.DataTypes.StringType, intSelectedLOVID.ToString(), CEnumerator.DBManager.DBOperators.AND);
                                        if (oDB.GetFieldValue("CUSTOM_LOV_MSTR", "CHAR_ID", ref intChkUoMFamily, odsDuplicate) == CEnumerator.ReturnCode.Fail)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 56, null), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                            return eRetCode;
                                        }
                                        if (intChkUoMFamily > 0)
                                        {
                                            arrDuplicateParams = new List<string>();
                                            arrDuplicateParams.Add(intOrderID.ToString());
                                            arrDuplicateParams.Add(intChkUoMFamily.ToString());
                                            arrDuplicateParams.Add(intModuleID.ToString());
                                            arrDuplicateParams.Add(oDsInput.Tables[enumCustomPropertyDs.INPUT_MAIN.ToString()].Rows[0]["OBJECT_TYPE"].ToString());
                                            oSQLDtls = new List<Wrench_DataContract.Utilities.SQL>();
                                            oSQLDtls.Add(new Wrench_DataContract.Utilities.SQL() { Query = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 29), Parameter = arrDuplicateParams });
                                            odsDirectorytypes = oDB.GetData(oSQLDtls);
                                            if (odsDirectorytypes != null && odsDirectorytypes.Tables[0].Rows.Count > 0)
                                            {
                                                int.TryParse(odsDirectorytypes.Tables[0].Rows[0]["CNT"].ToString(), out intNonApplicableCount);
                                            }
                                            if (intNonApplicableCount > 0)
                                            {
                                                strMsgParams = new List<string>();
                                                strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 22, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                                blnResult = false;
                                            }
                                        }
                                    }
                                }
                            }

                            // The type check runs on list values too. intIsLOV only decides
                            // whether the length and precision checks apply.
                            Enum.TryParse(odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.DATA_TYPE.ToString()].ToString(), out eDataType);
                            intIsLOV = 0;
                            if (odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.LOV_TYPE.ToString()] != DBNull.Value && odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.LOV_TYPE.ToString()].ToString().Equals("1"))
                            {
                                intIsLOV = 1;
                            }
                            if (IsValidDataType(strValue, eDataType))
                            {
                                if (intIsLOV == 0)
                                {
                                    switch (eDataType)
                                    {
                                        case CEnumerator.DBManager.DataTypes.NumberType:
                                        case CEnumerator.DBManager.DataTypes.StringType:
                                            // For number and string types, the whole text length
                                            // is measured. With FIELD_SIZE 5, "123456" (6
                                            // characters) fails with message 12, and for numbers
                                            // any sign or point counts toward the length.
                                            if (intRecordCount > 0 && strValue.Length > intRecordCount)
                                            {
                                                strMsgParams = new List<string>();
                                                strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 12, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                                blnResult = false;
                                            }
                                            break;
                                        case CEnumerator.DBManager.DataTypes.DecimalType:
                                            // The absolute value is split at the period into whole
                                            // and fractional digits. For FIELD_SIZE 8 and
                                            // DECIMAL_SIZE 2, "-12345.678" gives "12345" and
                                            // "678". Three fraction digits exceed 2 (message 17),
                                            // while five whole digits fit the limit of 6.
                                            decimal.TryParse(strValue, out decIn);
                                            decOut = Math.Abs(decIn);
                                            strValue = decOut.ToString();
                                            arrFields = strValue.Split('.');
                                            if (arrFields.Length > 1)
                                            {
                                                strList = arrFields[0].ToString();
                                                strMandatoryFields = arrFields[1].ToString();
                                            }
                                            else
                                                strList = strValue;

                                            // The whole-digit limit is FIELD_SIZE minus
                                            // DECIMAL_SIZE. With FIELD_SIZE 8 and DECIMAL_SIZE 2,
                                            // "1234567.1" has 7 whole digits, more than 6, and
                                            // fails with message 18. With DECIMAL_SIZE 0 the limit
                                            // is the full FIELD_SIZE and fractions go unchecked.
                                            intCheckSecurity = intRecordCount - intDecimalSize;
                                            if (intRecordCount > 0 && intDecimalSize > 0)
                                            {
                                                if (strMandatoryFields.Length > intDecimalSize)
                                                {
                                                    strMsgParams = new List<string>();
                                                    strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                                    strMsgParams.Add(intDecimalSize.ToString());
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 17, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                                    blnResult = false;
                                                }
                                            }
                                            if (intRecordCount > 0 && strList.Length > intCheckSecurity)
                                            {
                                                strMsgParams = new List<string>();
                                                strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                                strMsgParams.Add(intCheckSecurity.ToString());
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 18, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                                blnResult = false;
                                            }

                                            break;
                                        case CEnumerator.DBManager.DataTypes.DateType:
                                            dtVal = new DateTime();
                                            // The negated condition fails only a value that parses
                                            // as a date with a year before 1800, with message 23.
                                            // Text that does not parse is left to the earlier type
                                            // check.
                                            if (!(strValue.Length <= 0 || !DateTime.TryParse(strValue, out dtVal) || dtVal.Year >= 1800))
                                            {
                                                strMsgParams = new List<string>();
                                                strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 23, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                                blnResult = false;
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }

                            }
                            else
                            {
                                // A value that does not fit the characteristic's data type fails
                                // with message 11, and no size checks run for it.
                                strMsgParams = new List<string>();
                                strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 11, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                blnResult = false;
                            }
                        }


                        // Runs even for empty values. Several input rows for one list field are
                        // allowed only when MULTIPLE_LOV is "1"; otherwise they fail with message
                        // 24. A single or permitted row gets CHAR_ID and LOV_TYPE written.
                        if ((odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.LOV_TYPE.ToString()] != DBNull.Value) && odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.LOV_TYPE.ToString()].ToString().Equals("1"))
                        {
                            odrMultiple = oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Select("CHAR_FIELD ='" + odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.FIELD_NAME.ToString()].ToString() + "'");
                            if (odrMultiple != null && (odrMultiple.Length > 1)
                                && (odsChkReq.Tables[0].Rows[0]["MULTIPLE_LOV"] == DBNull.Value || (!odsChkReq.Tables[0].Rows[0]["MULTIPLE_LOV"].ToString().Equals("1"))))
                            {
                                strMsgParams = new List<string>();
                                strMsgParams.Add(odsChkReq.Tables[0].Rows[0]["CHAR_NAME"].ToString());
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 24, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                                blnResult = false;
                            }
                            else
                            {
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.CHAR_ID.ToString()] = odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.CHAR_ID.ToString()];
                                oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.LOV_TYPE.ToString()] = 1;
                            }
                        }
                        // Every applicable row receives the definition's DATA_TYPE, whatever the
                        // outcome of its checks.
                        oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Rows[iRow][enumCustomPropertyDs.DATA_TYPE.ToString()] = odsChkReq.Tables[0].Rows[0][enumCustomPropertyDs.DATA_TYPE.ToString()];
                    }
                }

                // Refused fields are reported in one message. Message 38 or 39 is chosen by
                // strReflectValue, which holds whatever the final loop iteration left there.
                if ((blnResult != true) && arrFieldNames.Count > 0)
                {
                    strFieldAdded = string.Join(",", arrFieldNames);
                    strMsgParams = new List<string>();
                    strMsgParams.Add(strFieldAdded);
                    if (strReflectValue.Length > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 38, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 39, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                    }
                }

                if (odsObjectDetails != null && odsObjectDetails.Tables.Count > 0)
                {
                    if (odsObjectDetails.Tables[0].Columns.Contains(enumCustomPropertyDs.FIELD_NAME.ToString()))
                    {
                        // The returned FIELD_NAME column is renamed to CHAR_FIELD, so that the
                        // select filter below and the stored-row column lookup use the same key.
                        odsObjectDetails.Tables[0].Columns[enumCustomPropertyDs.FIELD_NAME.ToString()].ColumnName = enumCustomPropertyDs.CHAR_FIELD.ToString();
                    }
                    for (var iRow = 0; iRow < odsObjectDetails.Tables[0].Rows.Count; ++iRow)
                    {
                        odrCustom = oDsInput.Tables[enumCustomPropertyDs.INPUT_PROPERTIES.ToString()].Select(enumCustomPropertyDs.CHAR_FIELD.ToString() + " = " + "'" + odsObjectDetails.Tables[0].Rows[iRow][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString() + "'");

                        // Only characteristics left out of the input are checked here, because
                        // supplied ones were handled in the loop. The field counts as missing when
                        // there is no stored row or its stored value is empty.
                        if (odrCustom.Length == 0)
                        {
                            if (odsCustomProperty == null || odsCustomProperty.Tables.Count <= 0 ||
                                odsCustomProperty.Tables[0].Rows.Count <= 0 ||
                                odsCustomProperty.Tables[0].Rows[0][odsObjectDetails.Tables[0].Rows[iRow][enumCustomPropertyDs.CHAR_FIELD.ToString()].ToString()].ToString().Length <= 0)
                            {
                                if (!arrMandatoryFields.Contains(odsObjectDetails.Tables[0].Rows[iRow][enumCustomPropertyDs.CHAR_NAME.ToString()].ToString()))
                                {
                                    arrMandatoryFields.Add(odsObjectDetails.Tables[0].Rows[iRow][enumCustomPropertyDs.CHAR_NAME.ToString()].ToString());
                                }
                                blnMandatory = false;
                                blnResult = false;
                            }
                        }
                    }
                }

                // All missing mandatory fields go into a single message 21, with the object label
                // and a comma-separated list of names. When no name was collected, the message
                // gets no parameters.
                if (!blnMandatory)
                {
                    strMsgParams = new List<string>();

                    if (arrMandatoryFields.Count > 0)
                    {
                        strMandatoryFields = string.Join(", ", arrMandatoryFields);
                        strMsgParams.Add(strOthers);
                        strMsgParams.Add(strMandatoryFields);
                    }

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 21, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                    // The process-details row records the message just added, read as the last
                    // item of moBaton.Messages, along with the error code for message 21. Only a
                    // mandatory failure adds such a row here.
                    oTools.FillProcessDetails(odtProcessDetails, intProcessID, strProcess, objPropertyRevisionObject, intObjectID, string.Empty, CEnumerator.ReturnCode.Fail, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.BizLogic, 21), CEnumerator.ErrorType.Mandatory);
                }

                if (blnResult)
                {
                    eRetCode = CEnumerator.ReturnCode.RecordFound;
                }
                else if (odtProcessDetails != null && odtProcessDetails.Rows.Count > 0)
                {
                    // On failure with details, the rows are merged into an existing
                    // PROCESS_DETAILS table, or the table itself is renamed and attached. Nulling
                    // the local in finally does not detach the table from the DataSet.
                    if (oDsInput.Tables.Contains(enumCustomPropertyDs.PROCESS_DETAILS.ToString()))
                    {
                        oDsInput.Tables[enumCustomPropertyDs.PROCESS_DETAILS.ToString()].Merge(odtProcessDetails);
                    }
                    else
                    {
                        odtProcessDetails.TableName = enumCustomPropertyDs.PROCESS_DETAILS.ToString();
                        oDsInput.Tables.Add(odtProcessDetails);
                    }
                }

                #endregion
            }
            catch (Exception oExec)
            {
                #region CATCH BLOCK
                // Any exception becomes message 1 carrying the exception text, with Fail as the
                // result. Changes already made to oDsInput stay in place.
                strMsgParams = new List<string>();
                eRetCode = CEnumerator.ReturnCode.Fail;
                strMsgParams.Add(oExec.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, strMsgParams), string.Empty, -1, -1, string.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Fail);
                #endregion
            }
            finally
            {
                #region FINALLY BLOCK
                // Runs after every return in the try block as well, so the Completed trigger is
                // always sent. The local references are then cleared.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completed);
                oDiag = null;
                odsChkReq = null;
                odsCustomProperty = null;
                odsDuplicate = null;
                odsRevisionVersions = null;
                strMsgParams = null;
                odsDocument = null;
                odsTask = null;
                odsDocSource = null;
                odsBOM = null;
                odsSystem = null;
                odsLOV = null;
                odsSecurityTable = null;
                odrSecurity = null;
                arrFields = null;
                oDB = null;
                oSec = null;
                odsSubmissionTransType = null;
                odsObjectDetails = null;
                arrMandatoryFields = null;
                odsUserProps = null;
                odrMultiple = null;
                odtProperties = null;
                odtProcessDetails = null;
                odsSpecialisation = null;
                odsDirectorytypes = null;
                #endregion
            }
            // Reached only when the try block ran to its end or an exception was caught. Early
            // returns in the try block have already returned Fail.
            return eRetCode;
        }

    }
}
