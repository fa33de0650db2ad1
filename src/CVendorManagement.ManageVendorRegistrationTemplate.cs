/*
 * Saves the property values of a vendor registration template and checks a registration's
 * attachment list against size and count limits. ManageVendorRegistrationTemplate checks its
 * input, finds the template through the registration index and loads the template's defined
 * properties. It then queues two deletes and one statement per submitted property and per
 * list-of-values entry, and runs the whole list through CDBManager.ExecuteSQL.
 * ValidateManageVendorRegistrationAttachment splits attachments into uploads and removals,
 * combines new file sizes with stored ones and enforces a byte limit and a file-count limit. Both
 * methods share moBaton, passing it by ref into every helper, and report problems by adding a
 * Critical message to moBaton.Messages and returning ReturnCode.Failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.VendorManagement;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

using static Wrench_Shared.CEnumerator;
using VendorRegistration = Wrench_DataContract.VendorManagement.VendorRegistration;

namespace PelvaNix
{
    public partial class CVendorManagement
    {
        #region Manage Registration Template
        /// <summary>
        /// This function saves the vendor registration template properties.
        /// </summary>
        /// <param name="oManageVendorRegistrationTemplate">VendorRegistration Class Object</param>
        /// <returns>ReturnCode - function result</returns>
        public Wrench_Shared.CEnumerator.ReturnCode ManageVendorRegistrationTemplate(VendorRegistration oManageVendorRegistrationTemplate)
        {
            // Entry is logged here and Exit in the finally block, so each call is traced once on
            // every return path, early returns included.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            List<string> asMessageParam = null;
            List<string> asParams = null;
            List<string> SQLs = null;
            List<Wrench_DataContract.Utilities.SQL> oSQL = null;
            
            CDBManager oDBManager = null;

            DataRow[] oExistingRows = null;

            DataSet odsParams = null;
            DataSet odsResult = null;

            // Starts at -1 and is filled by reference from GetFieldValue with the TEMPLATE_ID
            // found for the registration index.
            int miTemplateID = -1;
            int miIndexID = -1;
            string strProcessName = string.Empty;
            string strSQLName = string.Empty;
            string strParameters = string.Empty;
            // Starts as Failed, so every early return reports failure; only the end of the try
            // block sets SUCCESSFUL.
            ReturnCode RetCode = ReturnCode.Failed;

            try
            {
                // Diagnostics
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // ----
                if (oManageVendorRegistrationTemplate == null || oManageVendorRegistrationTemplate.vendorAuthentication == null)
                {
                    // Only a null request or a null vendorAuthentication is caught here; other
                    // null members fail later and reach the catch block.
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                        Wrench_Shared.CEnumerator.Modules.VENDORMANAGEMENT,
                        (int)CMsgManager.MessageIndex.PARAMETER_NULL,
                        null,
                        (int)ReturnCode.SUCCESSFULL_OPERATION),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        MessageType.Critical,
                        null,
                        ReturnCode.Failed);
                    return RetCode;
                }

                // A failed validation returns at once; no message is added at this point.
                if (ValidateManageVendorRegistrationTemplate(oManageVendorRegistrationTemplate) == ReturnCode.Failed)
                {
                    return RetCode;
                }
                // The manager is built only after validation passes, so rejected requests never
                // reach the database.
                oDBManager = new CDBManager(ref moBaton);

                // One ordered list collects every statement and is handed to ExecuteSQL as a
                // single batch near the end.
                SQLs = new List<string>();

                asParams = new List<string>();
                // The LOV rows for the registration are queued for deletion before the property
                // rows, and both deletes sit ahead of the new statements, so old values are
                // cleared before new ones are written.
                asParams.Add(oManageVendorRegistrationTemplate.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.ToString());
                SQLs.Add(CSQLManager.GetSQL(
                                Wrench_Shared.CEnumerator.Modules.BP1,
                                (int)CSQLManager.SQLIndex.DELETE_REGISTRATION_TEMPLATE_PROPERTIES_LOV_BY_REGISTRATION_ID,
                                asParams));


                // A fresh parameter list for the second delete, which targets the property rows
                // with the same registration ID.
                asParams = new List<string>();
                asParams.Add(oManageVendorRegistrationTemplate.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.ToString());
                SQLs.Add(CSQLManager.GetSQL(
                                Wrench_Shared.CEnumerator.Modules.BP1,
                                (int)CSQLManager.SQLIndex.DELETE_REGISTRATION_TEMPLATE_PROPERTIES_BY_REGISTRATION_ID,
                                asParams));


                // An explicit cast of a nullable index ID throws when it has no value, and the
                // catch reports that as ERROR_IN_FUNCTION.
                miIndexID = (int)oManageVendorRegistrationTemplate.vendorRegistrationHeader.VENDOR_REGISTER_INDEX_ID;
                // Builds a one-condition filter, VENDOR_REGISTER_INDEX_ID equal to the index, for
                // the lookup below.
                odsParams = new DataSet();
                CSQLManager.MakeParm(
                    ref odsParams,
                    "VENDOR_REGISTER_INDEX_ID",
                    Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER,
                    miIndexID.ToString(),
                    Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                // Reads TEMPLATE_ID from the VENDOR_REGISTER_INDEX row that matches the filter
                // into miTemplateID; a failed lookup means the index is unknown.
                if (oDBManager.GetFieldValue<int>("VENDOR_REGISTER_INDEX",
                                                                "TEMPLATE_ID",
                                                                ref miTemplateID,
                                                                odsParams) == ReturnCode.Failed)
                {
                    // Nothing has run against the database yet, so returning here discards the
                    // queued deletes.
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                    Wrench_Shared.CEnumerator.Modules.BP1,
                                    (int)CMsgManager.MessageIndex.REGISTRATION_INDEXID_NOT_EXIST_IN_TABLE,
                                    null,
                                    (int)ReturnCode.SUCCESSFULL_OPERATION),
                                    "",
                                    -1,
                                    -1,
                                    "",
                                    1,
                                    null,
                                    MessageType.Critical,
                                    null,
                                    ReturnCode.Failed);
                    return RetCode;
                }

                // GetData takes SQL objects that pair a query with its parameters, unlike the
                // plain strings queued in SQLs.
                oSQL = new List<Wrench_DataContract.Utilities.SQL>();

                asParams = new List<string>();
                // The template ID found above is the only parameter of the query that returns the
                // template's defined properties.
                asParams.Add(miTemplateID.ToString());
                oSQL.Add(new Wrench_DataContract.Utilities.SQL
                {
                    Query = CSQLManager.GetSQL(
                                Wrench_Shared.CEnumerator.Modules.BP1,
                                (int)CSQLManager.SQLIndex.GET_START_HERE_TEMPLATE_PROPERTIES),
                    Parameter = asParams
                });

                // The new DataSet is replaced at once by what GetData returns.
                odsResult = new DataSet();
                odsResult = oDBManager.GetData(oSQL);

                // Set the Name of Returned Data Table for Better Understanding/Reference
                odsResult.Tables[0].TableName = "TEMPLATE_PROPERTIES";

                // A template with no defined properties is rejected, since no submitted property
                // could be matched against it.
                if (odsResult.Tables["TEMPLATE_PROPERTIES"] == null
                    || odsResult.Tables["TEMPLATE_PROPERTIES"].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                                    Wrench_Shared.CEnumerator.Modules.BP1,
                                    (int)CMsgManager.MessageIndex.REGISTRATION_TEMPLATE_NOT_EXIST,
                                    null,
                                    (int)ReturnCode.SUCCESSFULL_OPERATION),
                                    "",
                                    -1,
                                    -1,
                                    "",
                                    1,
                                    null,
                                    MessageType.Critical,
                                    null,
                                    ReturnCode.Failed);
                    return RetCode;
                }



                CDocument oDocument = new CDocument(ref moBaton);


                // Each submitted property must match a row in the template; the first one that
                // doesn't ends the call with nothing executed.
                for (int indCount = 0; indCount < oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty.Count; indCount++)
                {
                    // DataTable.Select filters on the ID; for PROPERTY_ID 12 the expression is
                    // "PROPERTY_ID =12", and an unmatched ID gives an empty array.
                    oExistingRows = odsResult.Tables["TEMPLATE_PROPERTIES"].Select("PROPERTY_ID =" + oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[indCount].PROPERTY_ID.ToString());
                    if (oExistingRows == null || oExistingRows.Length < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(
                                    Wrench_Shared.CEnumerator.Modules.BP1,
                                    (int)CMsgManager.MessageIndex.REGISTRATION_TEMPLATE_PROPERTY_NOT_EXIST,
                                    null,
                                    (int)ReturnCode.SUCCESSFULL_OPERATION),
                                    "",
                                    -1,
                                    -1,
                                    "",
                                    1,
                                    null,
                                    MessageType.Critical,
                                    null,
                                    ReturnCode.Failed);
                        return RetCode;
                    }

                    // A fresh parameter set per property, so values from the previous pass don't
                    // carry into this statement.
                    odsParams = new DataSet();
                    CSQLManager.MakeParm(
                        ref odsParams,
                        "VENDOR_REGISTRATION_ID",
                        Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER,
                        oManageVendorRegistrationTemplate.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString(),
                        Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                    CSQLManager.MakeParm(
                        ref odsParams,
                        "PROPERTY_ID",
                        Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER,
                        oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[indCount].PROPERTY_ID.ToString(),
                        Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                    // A DATE property whose value parses to DateTime.MinValue, for example
                    // "0001-01-01", is stored as null. The && order means Convert.ToDateTime runs
                    // only for DATE properties with a non-empty value; an unparsable date throws a
                    // FormatException that the catch reports.
                    if ((int)oExistingRows[0]["PROPERTY_TYPE"] == (int)CEnumerator.TemplateProperties.DATE
                        && !string.IsNullOrEmpty(oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[indCount].PROPERTY_VALUE)
                        && Convert.ToDateTime(oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[indCount].PROPERTY_VALUE) == DateTime.MinValue)
                    {
                        CSQLManager.MakeParm(
                        ref odsParams,
                        "PROPERTY_VALUE",
                        Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING,
                        null,
                        Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    }
                    else
                    {
                        // Every other case passes the submitted string through unchanged,
                        // including null or empty values on non-date properties.
                        CSQLManager.MakeParm(
                        ref odsParams,
                        "PROPERTY_VALUE",
                        Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING,
                        oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[indCount].PROPERTY_VALUE,
                        Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);
                    }

                    // Queues a statement for VENDOR_REGISTRATION_TEMPLATE_PROPERTIES built from
                    // the registration ID, property ID and value parameters set above.
                    SQLs.Add(CSQLManager.GetSQL(
                                "VENDOR_REGISTRATION_TEMPLATE_PROPERTIES",
                                odsParams));

                    // VendorRegistration PropertyLOV list insertion
                    if (oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[indCount].vendorRegistrationTemplatePropertyLov != null)
                    {
                        // A property with a null LOV list adds no LOV statements; each entry that
                        // is present adds one statement.
                        for (int lovCount = 0; lovCount < oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[indCount].vendorRegistrationTemplatePropertyLov.Count; lovCount++)
                        {
                            // Overwrites odsParams per entry, so each LOV statement carries only
                            // its own four parameters.
                            odsParams = new DataSet();
                            CSQLManager.MakeParm(
                                ref odsParams,
                                "VENDOR_REGISTRATION_ID",
                                Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER,
                                oManageVendorRegistrationTemplate.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString(),
                                Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                            // The PROPERTY_ID here comes from the LOV entry itself, not from the
                            // parent property.
                            CSQLManager.MakeParm(
                                ref odsParams,
                                "PROPERTY_ID",
                                Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER,
                                oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[indCount].vendorRegistrationTemplatePropertyLov[lovCount].PROPERTY_ID.ToString(),
                                Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                            CSQLManager.MakeParm(
                                ref odsParams,
                                "LOV_ID",
                                Wrench_Shared.CEnumerator.DBManager.DataTypes.INTEGER,
                                oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[indCount].vendorRegistrationTemplatePropertyLov[lovCount].LOV_ID.ToString(),
                                Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                            CSQLManager.MakeParm(
                            ref odsParams,
                            "LOV_VALUE",
                            Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING,
                            oManageVendorRegistrationTemplate.vendorRegistrationTemplateProperty[indCount].vendorRegistrationTemplatePropertyLov[lovCount].LOV_VALUE,
                            Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL_TO);

                            // Queues a statement for VENDOR_REGISTRATION_TEMPLATE_PROPERTY_LOV;
                            // like the property statements, it sits after the two deletes in the
                            // batch.
                            SQLs.Add(CSQLManager.GetSQL(
                                        "VENDOR_REGISTRATION_TEMPLATE_PROPERTY_LOV",
                                        odsParams));
                        }
                    }
                }

                // The list always holds at least the two deletes at this point, so the batch is
                // run whenever the loop finishes.
                if (SQLs.Count > 0)
                {
                    // A failed ExecuteSQL returns Failed without adding a message here.
                    if (oDBManager.ExecuteSQL(SQLs) == ReturnCode.Failed)
                    {
                        return RetCode;
                    }
                }

                // Reached only when every lookup, every property match and the batch all succeed.
                RetCode = ReturnCode.SUCCESSFUL;
            }
            catch (Exception exc)
            {
                // Any exception, such as a bad date string or a missing ID value, is recorded with
                // its message text and turned into a Failed result.
                asMessageParam = new List<string>();
                asMessageParam.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.VENDORMANAGEMENT,
                            (int)CMsgManager.MessageIndex.ERROR_IN_FUNCTION,
                            asMessageParam,
                            (int)ReturnCode.SUCCESSFULL_OPERATION),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            MessageType.Critical,
                            null,
                            ReturnCode.Failed);

                // Set again here because an exception can be thrown after RetCode was set to
                // SUCCESSFUL.
                RetCode = ReturnCode.Failed;
            }
            finally
            {
                // Diagnostics
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                // ----
                oDiagnostics = null;
                // The finally block runs before every return, so Exit is logged and locals are
                // cleared even on the early returns.
                asMessageParam = null;
                oDBManager = null;
                SQLs = null;
                asParams = null;
                oSQL = null;
                oExistingRows = null;
                odsParams = null;
                odsResult = null;
            }

            // Returns SUCCESSFUL only when the try block ran to its end.
            return RetCode;
        }

        #endregion
        #region ValidateManageVendorRegistrationTemplateAttachment
        /// <summary>
        /// This function Validate Attachments.
        /// </summary>
        /// <param name="oManageVendorRegistrationAttachement">VendorRegistration Class Object</param>
        /// <returns>ReturnCode - function result</returns>
        private ReturnCode ValidateManageVendorRegistrationAttachment(VendorRegistration oManageVendorRegistrationAttachement)
        {
            // Checks attachment changes against a byte limit and a count limit before they are
            // saved; this method writes nothing to the database.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            List<string> asMessageParam = null;
            List<string> asParams = null;
            List<string> SQLs = null;

            ReturnCode RetCode = ReturnCode.Failed;

            // Requests with OPERATION_ID INSERT go here and REMOVE into oDeleteRecords; other
            // operations fall into neither list and are not counted.
            List<VendorRegistrationAttachement> oUploadRecords = null;
            List<VendorRegistrationAttachement> oDeleteRecords = null;

            // Despite its name, it holds the stored attachment rows that are being removed.
            DataRow[] odrErrors = null;

            // Counts the attachments the registration would hold afterwards: stored files that
            // remain plus the new uploads.
            int miArrLength = 0;
            // Byte total of the stored files that remain after removals, set only on the removal
            // path below.
            long mlTotalExistingFileSize = 0;
            CFileManager oCFileManager = new CFileManager(ref moBaton);

            string strTempUploadPath = string.Empty;
            string strFileName = string.Empty;
            long mlFileSize = -1;

            List<string> asFileArrtibutesAndCleanedContent = null;
            string strFileHash = string.Empty;
            string strMIMEType = string.Empty;
            DataSet odsResult = null;

            // Byte total of the new uploads, to which the remaining stored size is added before
            // the total check.
            long mlTotalRequestFileSize = 0;

            try
            {
                // Diagnostics
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // ----
                if (oManageVendorRegistrationAttachement == null || oManageVendorRegistrationAttachement.vendorRegistrationAttachement == null)
                {
                    // A null request or a null attachment list is rejected before any database
                    // work.
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                        Wrench_Shared.CEnumerator.Modules.VENDORMANAGEMENT,
                        (int)CMsgManager.MessageIndex.PARAMETER_NULL,
                        null,
                        (int)ReturnCode.SUCCESSFULL_OPERATION),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        MessageType.Critical,
                        null,
                        ReturnCode.Failed);
                    return RetCode;
                }
                // The database manager is scoped to the try block and is only used for the size
                // query.
                CDBManager oDBManager = new CDBManager(ref moBaton);

                oUploadRecords = new List<VendorRegistrationAttachement>();
                oDeleteRecords = new List<VendorRegistrationAttachement>();

                // Filters the same list twice by operation, so a record with any other
                // OPERATION_ID is ignored by both counts.
                oUploadRecords = oManageVendorRegistrationAttachement.vendorRegistrationAttachement
                                .Where(x => x.OPERATION_ID == (int)CEnumerator.DataOperation.INSERT).ToList();

                oDeleteRecords = oManageVendorRegistrationAttachement.vendorRegistrationAttachement
                                .Where(x => x.OPERATION_ID == (int)CEnumerator.DataOperation.REMOVE).ToList();

                /* Get total size of existing attachment in DB */
                asParams = new List<string>();
                // Reading .Value throws if the registration ID is null; the catch reports this as
                // ERROR_IN_FUNCTION.
                asParams.Add(oManageVendorRegistrationAttachement.vendorRegistrationHeader.VENDOR_REGISTRATION_ID.Value.ToString());
                SQLs = new List<string>();
                // The query results must have FILE_ID and FILE_SIZE_B columns, because the removal
                // filter and the size sum below read them.
                SQLs.Add(CSQLManager.GetSQL(
                                Wrench_Shared.CEnumerator.Modules.BP1,
                                (int)CSQLManager.SQLIndex.GET_SOWBOQ_FILE_SIZE_BASE_ON_REGISTRATION_ID,
                                asParams));

                // The new DataSet is replaced at once by what GetData returns.
                odsResult = new DataSet();
                odsResult = oDBManager.GetData(SQLs);

                // Stored sizes are read only when there are stored rows and at least one removal
                // request.
                if (odsResult != null && odsResult.Tables.Count > 0 && odsResult.Tables[0].Rows.Count > 0
                    && oDeleteRecords.Count > 0)
                {
                    /* Get files info and remove size from total size of existing attachment in DB */
                    odrErrors = odsResult.Tables[0].Select("FILE_ID IN ( " + string.Join(",", oDeleteRecords.Select(x => x.FILE_ID)) + " )");
                    // The Select above matches stored rows whose FILE_ID is in the removal list;
                    // removals with FILE_ID 7 and 9 build "FILE_ID IN ( 7,9 )".
                    if (odrErrors != null && odrErrors.Length != 0)
                    {
                        // Make the data changes
                        for (int rowCount = 0; rowCount < odrErrors.Length; rowCount++)
                        {
                            // Remove the DataRows
                            odsResult.Tables[0].Rows.Remove(odrErrors[rowCount]);
                        }

                        // After the removed rows are dropped, the rows left are the stored files
                        // that stay and count toward the limit of five.
                        miArrLength = odsResult.Tables[0].Rows.Count;

                        if (odsResult.Tables[0].Rows.Count > 0)
                        {
                            // Sums FILE_SIZE_B as long over the remaining rows; rows of 100 and
                            // 250 bytes give 350. A column that isn't Int64 makes Field<long>
                            // throw, and the catch reports it.
                            mlTotalExistingFileSize = odsResult.Tables[0].AsEnumerable().Select(row => row.Field<long>("FILE_SIZE_B")).Sum();
                        }
                    }
                }

                // New files are read from the temporary upload folder, not from the path sent in
                // FILE_URL.
                if (oUploadRecords.Count > 0)
                {
                    // Base path for uploaded files
                    strTempUploadPath = oCFileManager.GetTempFilePath();

                    // Each upload is checked on its own against the byte limit before it is added
                    // to the request total.
                    for (int indCount = 0; indCount < oUploadRecords.Count; indCount++)
                    {
                        // FILE_URL shall never be null here. This shall be caught by UI and appropriate error arisen for empty fileattachment.
                        // FILE_URL shall contain the Base64 encoded Content while saving the filecontent inside the DB
                        if (string.IsNullOrEmpty(oUploadRecords[indCount].FILE_URL))
                        {
                            // An empty FILE_URL is rejected only when FILE_ID is also null; a
                            // record with a FILE_ID goes on to the file lookup.
                            if (oUploadRecords[indCount].FILE_ID == null)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(
                                            Wrench_Shared.CEnumerator.Modules.BP1,
                                            (int)CMsgManager.MessageIndex.REGISTRATION_ATTACHMENT_CONTENT_NOT_EXIST,
                                            null,
                                            (int)ReturnCode.SUCCESSFULL_OPERATION),
                                            "",
                                            -1,
                                            -1,
                                            "",
                                            1,
                                            null,
                                            MessageType.Critical,
                                            null,
                                            ReturnCode.Failed);

                                return RetCode;
                            }
                        }

                        /* 
                         * Get New File size and sum up with all files size in attachment list
                         * BASE64 uses six bits to represent every character. 
                         * For every 3 8-bit number groups, we get 4 characters (encoded). Hence, character count in a BASE64 encoded string is almost 4/3 of the characters in the original stream. 
                         * This also includes some padding characters for ‘=’. Hence there will be almost 25% bloating in the original file size.
                        */
                        strFileName = System.IO.Path.GetFileName(oUploadRecords[indCount].FILE_URL);
                        // GetFileName removes any folder part, so "docs/a.pdf" becomes "a.pdf" and
                        // is looked up as a.pdf inside the temp upload path.
                        strFileName = System.IO.Path.Combine(strTempUploadPath, strFileName);

                        // Clean up the base64 encoded content and get only base64 content
                        // Example: Before cleanup --> content type:image/jpeg;filename:chair.jpg;fileSize:424331;data:/9j/4AAQSkZJRgABAQEASABIAAD/4QBYRXhpZgAATU0AKgAAAAgAAgESAAMAAAABAAEAAIdpAAQAAAABAAAAJgAAAAAAA6ABAAMAAAABAAEAAKACAAQAAAABAAAB9KADAAQAAAABAAACWAAAAAD/..
                        //            After Cleanup: /9j/4AAQSkZJRgABAQEASABIAAD/4QBYRXhpZgAATU0AKgAAAAgAAgESAAMAAAABAAEAAIdpAAQAAAABAAAAJgAAAAAAA6ABAAMAAAABAAEAAKACAAQAAAABAAAB9KADAAQAAAABAAACWAAAAAD/..

                        asFileArrtibutesAndCleanedContent = new List<string>();
                        // GetFileInfo fills the hash, MIME type, size and content list through ref
                        // parameters. Its int result is compared with the Failed code, and a
                        // failure returns without a message added here.
                        if (oCFileManager.GetFileInfo(strFileName, ref strFileHash, ref strMIMEType, ref mlFileSize, ref asFileArrtibutesAndCleanedContent) == (int)ReturnCode.Failed)
                        {
                            return RetCode;
                        }

                        // A single file over 2147483648 bytes (2^31) is rejected; a file of
                        // exactly that size passes.
                        if (mlFileSize > 2147483648L)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(
                            Wrench_Shared.CEnumerator.Modules.BP1,
                            (int)CMsgManager.MessageIndex.REGISTRATIONFILE_SIZE_EXCEEDED,
                            null,
                            (int)ReturnCode.SUCCESSFULL_OPERATION),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            MessageType.Critical,
                            null,
                            ReturnCode.Failed);

                            return RetCode;
                        }

                        // Adds the size GetFileInfo reported for this upload to the running total
                        // of the request.
                        mlTotalRequestFileSize += mlFileSize;
                    }
                }

                // For example, 3 stored files left plus 3 uploads gives 6, which fails the count
                // check below.
                miArrLength += oUploadRecords.Count;
                // The limit applies to the combined size of the remaining stored files and the new
                // uploads.
                mlTotalRequestFileSize += mlTotalExistingFileSize;

                /* Validate total size of attachment for register template and throws attechment max size
                   message if exceeded the max size */
                if (mlTotalRequestFileSize > 0 && mlTotalRequestFileSize > 2147483648L)
                {
                    // For example, 1500000000 stored bytes plus a 700000000-byte upload gives
                    // 2200000000, which is over 2147483648 and fails even though each file passes
                    // on its own.
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                        Wrench_Shared.CEnumerator.Modules.BP1,
                        (int)CMsgManager.MessageIndex.REGISTRATIONFILE_SIZE_EXCEEDED,
                        null,
                        (int)ReturnCode.SUCCESSFULL_OPERATION),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        MessageType.Critical,
                        null,
                        ReturnCode.Failed);

                    return RetCode;
                }

                /* Validate total number of attachment for register template and throws message if exceeded the max count */
                if (miArrLength > 5)
                {
                    // Checked after the size limit, so a request over both limits reports only the
                    // size message.
                    moBaton.Messages.Add(CMsgManager.GetMessage(
                        Wrench_Shared.CEnumerator.Modules.BP1,
                        (int)CMsgManager.MessageIndex.REGISTRATIONFILECOUNT_SIZE_EXCEEDED,
                        null,
                        (int)ReturnCode.SUCCESSFULL_OPERATION),
                        "",
                        -1,
                        -1,
                        "",
                        1,
                        null,
                        MessageType.Critical,
                        null,
                        ReturnCode.Failed);

                    return RetCode;
                }

                // Reached only when every upload was found and both limits hold.
                RetCode = ReturnCode.SUCCESSFUL;
            }
            catch (Exception exc)
            {
                // Exceptions from the query, the row filter, the size sum or the file lookup all
                // end here as ERROR_IN_FUNCTION with the exception text.
                asMessageParam = new List<string>();
                asMessageParam.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(
                            Modules.VENDORMANAGEMENT,
                            (int)CMsgManager.MessageIndex.ERROR_IN_FUNCTION,
                            asMessageParam,
                            (int)ReturnCode.SUCCESSFULL_OPERATION),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            MessageType.Critical,
                            null,
                            ReturnCode.Failed);

                // Set again because an exception can be thrown after RetCode was set to
                // SUCCESSFUL.
                RetCode = ReturnCode.Failed;
            }
            finally
            {
                // Diagnostics
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                // ----
                oDiagnostics = null;
                // Logs Exit on every path, including each early return from the try block.
                asMessageParam = null;
            }

            // SUCCESSFUL only when the try block ran to its end; every other path returns Failed.
            return RetCode;
        }

        #endregion
    }
}
