/*
 * Creates a link record from a caller-filled input DataSet and supplies the empty input tables for
 * link updates, as part of a shared utilities class. The create path checks and validates the
 * input, reserves a new link id, and reads link settings from INPUT_MAIN, falling back to defaults
 * where a value is missing. It then gathers object ids and distribution options, looks up the
 * files to attach according to the object type, and queues SQL statements that run together in one
 * ExecuteSQL call. On success it writes the new LINK_ID back into the caller's INPUT_MAIN row.
 * Failures are reported through moBaton.Messages and a return code rather than thrown to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;


namespace PelvaNix
{
    /// <summary>
    /// To create and maintain utilities used by different modules
    /// </summary>
    public partial class CUtility
    {
        #region Private Methods
        #region Create Methods

        /// <summary>
        /// Builds every insert statement for a new link in memory first, then executes them as one
        /// list, so nothing is written until all lookups have finished. The header goes first, then
        /// one row per linked object, one per distribution option, and one per attachment file.
        /// roDsInput is changed in place: the DOCUMENT and EXPORT_FILE branches can append a
        /// default option row, and LINK_ID is added to INPUT_MAIN. The result is WrenchSucceed or
        /// BIZ_WARNING on success and WrenchFailed otherwise.
        /// </summary>
        private CEnumerator.ReturnCode CreateLink(ref DataSet roDsInput)
        {
            // Entry here is paired with the Exit call in the finally block, so every return path,
            // including the early ones, logs both.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            CDocument oDocument = null;
            CEnumerator.Document.AssociationType eAssociationType;
            // Starting at WrenchFailed means each early return and the catch path report failure
            // without assigning the code again; it changes only at the very end.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.WrenchFailed;
            CEnumerator.ReturnCode eValidationReturnCode = CEnumerator.ReturnCode.WrenchFailed;
            CEnumerator.Objects eObjectType;
            List<string> loDataList = new List<string>();
            List<string> loLinkObject = new List<string>();
            List<string> loStrSQLs = new List<string>();
            List<string> loLinkDistributionOption = new List<string>();
            List<string> loParameters = null;
            DataRow loDataRow = null;
            DataSet loParamDataSet = null;
            DataSet loDsLinkObject = null;
            DataSet loQueryDocument = null;
            DataRow[] roDataRows = null;
            DataColumn loDataColumn = null;

            string strLinkObjectIDs = string.Empty;
            string strLinkDistributionOptions = string.Empty;
            string strCreatedBy = string.Empty;
            string strLinkDesc = string.Empty;

            // These -1 values are placeholders; each one is overwritten before use, either by a
            // parse or by its default.
            int iVersionSpecific = -1;
            int iAllowExternalAccess = -1;
            int iLinkID = -1;
            int iObjectType = -1;
            int iDirectDownload = -1;
            int iProcessID = -1;
            int iEnableOTP = -1;

            DateTime dtExpiresOn;
            DateTime dtCreatedOn;

            // Starts true and is cleared either when no EXPIRY_DATE is supplied or when the
            // auto-expire lookup returns "0"; EXPIRES_ON is sent only while it stays true.
            bool bExpiresOnAvailable = true;

            DataSet loAutoExpireSetting = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Precondition: the first table must have a first row with numeric OBJECT_TYPE and
                // PROCESS_ID. This check reads Tables[0], while later reads use
                // Tables["INPUT_MAIN"], so the two agree only when INPUT_MAIN is the first table.
                if (roDsInput == null || roDsInput.Tables.Count == 0 || roDsInput.Tables[0].Rows.Count == 0
                    || int.TryParse(roDsInput.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectType) == false
                    || int.TryParse(roDsInput.Tables[0].Rows[0]["PROCESS_ID"].ToString(), out iProcessID) == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, (int)CEnumerator.ResourceDataMessages.INPUT_DATA_NOT_AVAILABLE), "", -1, -1, "", 1, default(int?),
                                            CEnumerator.MessageType.Error, default(int?), CEnumerator.ReturnCode.WrenchFailed, default(List<SubObject>));

                    return eReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // Only WrenchFailed stops creation here. A BIZ_WARNING result lets creation go on
                // and is carried through to the final return code.
                eValidationReturnCode = ValidateCreateLink(roDsInput);

                if (eValidationReturnCode == CEnumerator.ReturnCode.WrenchFailed)
                {
                    return eReturnCode;
                }

                // The id is reserved before any SQL runs. If a later step fails, this id stays
                // consumed and is not reused here.
                iLinkID = this.GetNextId(CEnumerator.Utilities.Identifiers.Link, 1);

                // A numeric string always parses into an enum, even for a value with no named
                // member. An unlisted object type therefore falls through the switch below and
                // leaves loDsLinkObject null.
                Enum.TryParse(iObjectType.ToString(), out eObjectType);

                strCreatedBy = moBaton.msLoginName;

                // The creation time comes back from the tools layer as text and is parsed again.
                // If that parse fails, dtCreatedOn is DateTime.MinValue and that value flows into
                // both LINK_DESC and CREATED_ON.
                DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.DateMonthYear), out dtCreatedOn);
                // The description has the form type-code/ddMMyy/link-id. For example, link id 42
                // created on the 5th day of the 3rd month of a year ending in 24 gives code +
                // "/050324/42".
                strLinkDesc = CSQLManager.GetObjectTypeCode(eObjectType, CEnumerator.Modules.DOCUMENT) + "/" + dtCreatedOn.ToString("ddMMyy") + "/" + iLinkID.ToString(); ;

                // Missing or empty means default 1. A present but non-numeric value, such as
                // "abc", makes int.TryParse set 0 rather than the default. The same rule applies
                // to the three flags that follow.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_SPECIFIC"] != DBNull.Value && roDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_SPECIFIC"].ToString().Length > 0)
                {
                    int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_SPECIFIC"].ToString(), out iVersionSpecific);
                }
                else
                {
                    iVersionSpecific = 1; //Default value
                }

                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_EXTERNAL_ACCESS"] != DBNull.Value && roDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_EXTERNAL_ACCESS"].ToString().Length > 0)
                {
                    int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["ALLOW_EXTERNAL_ACCESS"].ToString(), out iAllowExternalAccess);
                }
                else
                {
                    iAllowExternalAccess = 0; //Default value
                }

                //OTP setting
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_OTP"] != DBNull.Value && roDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_OTP"].ToString().Length > 0)
                {
                    int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["ENABLE_OTP"].ToString(), out iEnableOTP);  //To integer parse
                }
                else
                {
                    iEnableOTP = 0; //Default value
                }

                // A DBNull or empty EXPIRY_DATE marks the expiry as absent. A value that fails to
                // parse leaves dtExpiresOn at DateTime.MinValue while bExpiresOnAvailable stays
                // true.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRY_DATE"] != DBNull.Value && roDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRY_DATE"].ToString().Length > 0)
                {
                    DateTime.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRY_DATE"].ToString(), out dtExpiresOn);
                }
                else
                {
                    bExpiresOnAvailable = false;
                    dtExpiresOn = default(DateTime);
                }

                // A date-only expiry, at midnight, is stretched to the last second of that day, so
                // 00:00:00 becomes 23:59:59. A value such as 14:30:00 is kept as it is. The
                // default date used when no expiry exists is also stretched, but it is not sent.
                if (dtExpiresOn.TimeOfDay == TimeSpan.Zero)
                {
                    dtExpiresOn = dtExpiresOn.AddHours(23).AddMinutes(59).AddSeconds(59);
                }

                // Joins every OBJECT_ID into one comma list; for example, rows 7, 9 and 12 give
                // "7,9,12". When the table is absent or empty, the list stays an empty string, and
                // that empty string is still passed to the queries below.
                if (roDsInput.Tables.Contains("INPUT_LINK_OBJECT_ADD") && roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Count > 0)
                {
                    for (int iCounter = 0; iCounter < roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Count; iCounter++)
                    {
                        loLinkObject.Add(roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows[iCounter]["OBJECT_ID"].ToString());
                    }

                    strLinkObjectIDs = string.Join(",", loLinkObject.ToArray());
                }

                loDataList = new List<string>();
                loDataList.Add(strLinkObjectIDs);
                loAutoExpireSetting = new DataSet();

                // Query 319 receives the joined id list. Only the first returned row is checked:
                // when its AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK is "0", the link gets no expiry
                // even if the caller supplied one.
                loAutoExpireSetting = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.LINK, 319, loDataList), false);

                if (loAutoExpireSetting != null && loAutoExpireSetting.Tables.Count > 0 && loAutoExpireSetting.Tables[0].Rows.Count > 0 && loAutoExpireSetting.Tables[0].Rows[0]["AUTO_EXPIRE_TRANS_DISTRIBUTION_LINK"].ToString() == "0")
                {
                    bExpiresOnAvailable = false;
                }

                // Missing or empty means default 0, and non-numeric text also ends up as 0 through
                // int.TryParse.
                if (roDsInput.Tables["INPUT_MAIN"].Rows[0]["DIRECT_DOWNLOAD"] != DBNull.Value && roDsInput.Tables["INPUT_MAIN"].Rows[0]["DIRECT_DOWNLOAD"].ToString().Length > 0)
                {
                    int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["DIRECT_DOWNLOAD"].ToString(), out iDirectDownload);
                }
                else
                {
                    iDirectDownload = 0; //Default value
                }

                // This header statement is added to loStrSQLs first, ahead of the object, option
                // and attachment rows that refer to the same LINK_ID.
                loParamDataSet = new DataSet();
                CSQLManager.MakeParm(ref loParamDataSet, "LINK_ID", CEnumerator.DBManager.DataTypes.INT, iLinkID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loParamDataSet, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, iObjectType.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loParamDataSet, "LINK_DESC", CEnumerator.DBManager.DataTypes.STRING, strLinkDesc, CEnumerator.DBManager.DBOperators.Equals);

                // EXPIRES_ON is omitted entirely, rather than sent as null, when no expiry
                // applies.
                if (bExpiresOnAvailable)
                {
                    CSQLManager.MakeParm(ref loParamDataSet, "EXPIRES_ON", CEnumerator.DBManager.DataTypes.DATETIME, dtExpiresOn.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                }

                CSQLManager.MakeParm(ref loParamDataSet, "VERSION_SPECIFIC", CEnumerator.DBManager.DataTypes.INT, iVersionSpecific.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loParamDataSet, "ALLOW_EXT_ACCESS", CEnumerator.DBManager.DataTypes.INT, iAllowExternalAccess.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loParamDataSet, "ENABLE_OTP", CEnumerator.DBManager.DataTypes.INT, iEnableOTP.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loParamDataSet, "DIRECT_DOWNLOAD", CEnumerator.DBManager.DataTypes.INT, iDirectDownload.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loParamDataSet, "CREATED_BY", CEnumerator.DBManager.DataTypes.STRING, strCreatedBy, CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loParamDataSet, "CREATED_ON", CEnumerator.DBManager.DataTypes.DATETIME, dtCreatedOn.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                loStrSQLs.Add(CSQLManager.GetSQL("LINK_HDR", loParamDataSet));

                // Each branch sets loDsLinkObject to the files to attach. FOLDER, EXCEL and any
                // object type not listed leave it null.
                switch (eObjectType)
                {
                    case CEnumerator.Objects.DOCUMENT:
                        // The option string is rebuilt after every row, so once the loop ends it
                        // holds all recognised options in input order. Enum.TryParse accepts both
                        // numbers and member names, and a value outside the listed cases is left
                        // out of the string.
                        if (roDsInput.Tables.Contains("INPUT_LINK_DISTRIBUTION_OPTION_ADD") && roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count > 0)
                        {
                            for (int iCounter = 0; iCounter < roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count; iCounter++)
                            {
                                if (Enum.TryParse(roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows[iCounter]["DISTRIBUTION_OPTION"].ToString(), out eAssociationType))
                                {
                                    switch (eAssociationType)
                                    {
                                        case CEnumerator.Document.AssociationType.UNKNOWN: //-1 --- All related and unrelated documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.UNKNOWN).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.REFERENCE_DOCUMENTS: //13 --- All reference documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.REFERENCE_DOCUMENTS).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.SUPPORTING_DOCUMENTS: //11 --- All supporting documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.SUPPORTING_DOCUMENTS).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.CONTINUATION: //6 --- Continuation documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.CONTINUATION).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.AMENDMENT: //1 --- Only Amendment documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.AMENDMENT).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.ISSUE: //4 --- Only Issue documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.ISSUE).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.LATEST: //0 --- Only latest documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.LATEST).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.CANCELLED: //10 --- Only cancelled documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.CANCELLED).ToString());
                                            break;
                                    }
                                }

                                if (loLinkDistributionOption.Count > 0)
                                {
                                    strLinkDistributionOptions = string.Join(",", loLinkDistributionOption.ToArray());
                                }
                            }
                        }

                        // When no row gave a recognised option, the link falls back to UNKNOWN
                        // (-1). That fallback row is also appended to the caller's table, so the
                        // option loop further down stores it as a distribution row. If the table
                        // does not exist, this append throws and the catch block reports the
                        // error.
                        if (strLinkDistributionOptions.Length == 0)
                        {
                            strLinkDistributionOptions = ((int)CEnumerator.Document.AssociationType.UNKNOWN).ToString();
                            loDataRow = roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                            loDataRow["PROCESS_ID"] = iProcessID;
                            loDataRow["DISTRIBUTION_OPTION"] = (int)CEnumerator.Document.AssociationType.UNKNOWN;
                            roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(loDataRow);
                        }

                        // Query 146 takes three values in order: the option list, the object id
                        // list and the comparison "=". FilterFields is given the columns that the
                        // attachment loop reads later.
                        loDataList = new List<string>();
                        loDataList.Add(strLinkDistributionOptions);
                        loDataList.Add(strLinkObjectIDs);
                        loDataList.Add("=");

                        loDsLinkObject = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.LINK, 146, loDataList), "LINK_OBJECT_ID, FILE_ID, ASSOCIATION_TYPE, DOC_TYPE"), false);

                        break;

                    case CEnumerator.Objects.DOCUMENT_REVISION:
                        // Document revisions take each DISTRIBUTION_OPTION text as it is, with no
                        // enum check and no UNKNOWN fallback. With no option rows, the option list
                        // passed to query 147 is an empty string.
                        if (roDsInput.Tables.Contains("INPUT_LINK_DISTRIBUTION_OPTION_ADD") && roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count > 0)
                        {
                            for (int iCounter = 0; iCounter < roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count; iCounter++)
                            {
                                loLinkDistributionOption.Add(roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows[iCounter]["DISTRIBUTION_OPTION"].ToString());
                            }

                            if (loLinkDistributionOption.Count > 0)
                            {
                                strLinkDistributionOptions = string.Join(",", loLinkDistributionOption.ToArray());
                            }
                        }

                        loDataList = new List<string>();
                        loDataList.Add(strLinkDistributionOptions);
                        loDataList.Add(strLinkObjectIDs);
                        loDataList.Add("=");

                        loDsLinkObject = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.LINK, 147, loDataList), "LINK_OBJECT_ID, LINK_OBJECT_INT_REV_NO, FILE_ID, ASSOCIATION_TYPE, DOC_TYPE"), false);

                        #region Applying Document download policy before creating link
                        // The lookup result may not carry CAN_DOWNLOAD, so the column is added
                        // here before each row's download flag is written into it.
                        if (loDsLinkObject.Tables[0].Columns.Contains("CAN_DOWNLOAD") == false)
                        {
                            loDataColumn = new DataColumn("CAN_DOWNLOAD", typeof(int));
                            loDsLinkObject.Tables[0].Columns.Add(loDataColumn);
                        }

                        loQueryDocument = new DataSet();
                        oDocument = new CDocument(ref moBaton);
                        // One query DataSet is reused for every file. Its INPUT_MAIN is cleared at
                        // the start of each pass, so Rows[0] always refers to the current file.
                        loQueryDocument = oDocument.GetSchemaCopyDocument();

                        for (int iCounter = 0; iCounter < loDsLinkObject.Tables[0].Rows.Count; iCounter++)
                        {
                            loQueryDocument.Tables["INPUT_MAIN"].Rows.Clear();
                            loDataRow = loQueryDocument.Tables["INPUT_MAIN"].NewRow();
                            loDataRow["PROCESS_ID"] = iProcessID;
                            loDataRow["FILE_ID"] = loDsLinkObject.Tables[0].Rows[iCounter]["FILE_ID"];
                            loQueryDocument.Tables["INPUT_MAIN"].Rows.Add(loDataRow);

                            // On success, the validator's CAN_COPY value from the same INPUT_MAIN
                            // row becomes the file's CAN_DOWNLOAD flag. Any other result counts as
                            // 0, so the file cannot be downloaded.
                            if (oDocument.ValidateLinkCopyDocument(loQueryDocument) == CEnumerator.ReturnCode.WrenchSucceed)
                            {
                                loDsLinkObject.Tables[0].Rows[iCounter]["CAN_DOWNLOAD"] = loQueryDocument.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"];
                            }
                            else
                            {
                                loDsLinkObject.Tables[0].Rows[iCounter]["CAN_DOWNLOAD"] = 0;
                            }
                        }

                        // Only files flagged 1 are kept. Select returns rows that still belong to
                        // the old table, so they are copied into a new table before the old one is
                        // removed. The new table lands at index 0 only when the set held a single
                        // table.
                        roDataRows = loDsLinkObject.Tables[0].Select("CAN_DOWNLOAD = 1");

                        if (roDataRows != null && roDataRows.Length > 0)
                        {
                            loDsLinkObject.Tables.RemoveAt(0);
                            loDsLinkObject.Tables.Add(roDataRows.CopyToDataTable());
                        }
                        else
                        {
                            // When no file passes, the rows are cleared rather than the table
                            // removed, so the attachment loop finds Tables[0] with zero rows and
                            // adds nothing.
                            loDsLinkObject.Tables[0].Rows.Clear();
                        }
                        #endregion Applying Document download policy before creating link

                        break;
                    // Export files handle options the same way as documents, including the UNKNOWN
                    // fallback row. Query 349, however, receives only the object ids, so the
                    // options are stored but do not filter the attachment lookup.
                    case CEnumerator.Objects.EXPORT_FILE: //19
                        if (roDsInput.Tables.Contains("INPUT_LINK_DISTRIBUTION_OPTION_ADD") && roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count > 0)
                        {
                            for (int iCounter = 0; iCounter < roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count; iCounter++)
                            {
                                if (Enum.TryParse(roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows[iCounter]["DISTRIBUTION_OPTION"].ToString(), out eAssociationType))
                                {
                                    switch (eAssociationType)
                                    {
                                        case CEnumerator.Document.AssociationType.UNKNOWN: //-1 --- All related and unrelated documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.UNKNOWN).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.REFERENCE_DOCUMENTS: //13 --- All reference documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.REFERENCE_DOCUMENTS).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.SUPPORTING_DOCUMENTS: //11 --- All supporting documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.SUPPORTING_DOCUMENTS).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.CONTINUATION: //6 --- Continuation documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.CONTINUATION).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.AMENDMENT: //1 --- Only Amendment documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.AMENDMENT).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.ISSUE: //4 --- Only Issue documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.ISSUE).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.LATEST: //0 --- Only latest documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.LATEST).ToString());
                                            break;
                                        case CEnumerator.Document.AssociationType.CANCELLED: //10 --- Only cancelled documents
                                            loLinkDistributionOption.Add(((int)CEnumerator.Document.AssociationType.CANCELLED).ToString());
                                            break;
                                    }
                                }

                                if (loLinkDistributionOption.Count > 0)
                                {
                                    strLinkDistributionOptions = string.Join(",", loLinkDistributionOption.ToArray());
                                }
                            }
                        }

                        if (strLinkDistributionOptions.Length == 0)
                        {
                            strLinkDistributionOptions = ((int)CEnumerator.Document.AssociationType.UNKNOWN).ToString();
                            loDataRow = roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].NewRow();
                            loDataRow["PROCESS_ID"] = iProcessID;
                            loDataRow["DISTRIBUTION_OPTION"] = (int)CEnumerator.Document.AssociationType.UNKNOWN;
                            roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Add(loDataRow);
                        }

                        loDataList = new List<string>();
                        loDataList.Add(strLinkObjectIDs);

                        loDsLinkObject = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.LINK, 349, loDataList), "LINK_OBJECT_ID, FILE_ID, ASSOCIATION_TYPE, DOC_TYPE"), false);

                        break;

                    // Folders and Excel objects leave loDsLinkObject null, so the attachment loop
                    // below adds no attachments for these types.
                    case CEnumerator.Objects.FOLDER: //1
                        break;
                    case CEnumerator.Objects.EXCEL:
                        break;
                }

                // One LINK_OBJECTS row per input object. This loop reads INPUT_LINK_OBJECT_ADD
                // without checking that it exists; a missing table throws and is reported by the
                // catch block.
                for (int iLinkObject = 0; iLinkObject < roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows.Count; iLinkObject++)
                {
                    loParamDataSet = new DataSet();
                    CSQLManager.MakeParm(ref loParamDataSet, "LINK_ID", CEnumerator.DBManager.DataTypes.INT, iLinkID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loParamDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows[iLinkObject]["OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    // Only the DOCUMENT type records revision and version numbers. These come from
                    // OBJECT_INT_REV_NO and OBJECT_VER_NO, which must therefore be present in the
                    // object rows for documents.
                    if (eObjectType == CEnumerator.Objects.DOCUMENT)
                    {
                        CSQLManager.MakeParm(ref loParamDataSet, "INT_REV_NO", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows[iLinkObject]["OBJECT_INT_REV_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref loParamDataSet, "VERSION_NO", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_LINK_OBJECT_ADD"].Rows[iLinkObject]["OBJECT_VER_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    }

                    loStrSQLs.Add(CSQLManager.GetSQL("LINK_OBJECTS", loParamDataSet));
                }

                // Stores every option row, including a fallback row appended above and rows whose
                // value was left out of the option string. For example, rows "4" and "99" on a
                // document give the string "4" but produce two stored rows.
                for (int iCounter = 0; iCounter < roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows.Count; iCounter++)
                {
                    loParamDataSet = new DataSet();
                    CSQLManager.MakeParm(ref loParamDataSet, "LINK_ID", CEnumerator.DBManager.DataTypes.INT, iLinkID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loParamDataSet, "DIST_OPTION", CEnumerator.DBManager.DataTypes.INT, roDsInput.Tables["INPUT_LINK_DISTRIBUTION_OPTION_ADD"].Rows[iCounter]["DISTRIBUTION_OPTION"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    loStrSQLs.Add(CSQLManager.GetSQL("LINK_OBJECT_DIST_OPTIONS", loParamDataSet));
                }

                // The null check comes first so that object types without an attachment lookup
                // skip the loop without error. Each attachment is recorded as a FILE object, and
                // its association type becomes the attachment type.
                for (int iCounter = 0; loDsLinkObject != null && iCounter < loDsLinkObject.Tables[0].Rows.Count; iCounter++)
                {
                    loParamDataSet = new DataSet();
                    CSQLManager.MakeParm(ref loParamDataSet, "LINK_ID", CEnumerator.DBManager.DataTypes.INT, iLinkID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loParamDataSet, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, loDsLinkObject.Tables[0].Rows[iCounter]["LINK_OBJECT_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loParamDataSet, "ATTACHMENT_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Objects.FILE).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loParamDataSet, "ATTACHMENT_OBJECT_ID", CEnumerator.DBManager.DataTypes.INT, loDsLinkObject.Tables[0].Rows[iCounter]["FILE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref loParamDataSet, "ATTACHMENT_TYPE", CEnumerator.DBManager.DataTypes.INT, loDsLinkObject.Tables[0].Rows[iCounter]["ASSOCIATION_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    loStrSQLs.Add(CSQLManager.GetSQL("LINK_OBJECT_ATTACHMENTS", loParamDataSet));
                }

                // All statements go to one call, in the order they were queued. On any result
                // other than WrenchSucceed, a DB_UPDATE_FAILED message is added and the caller's
                // DataSet is not given a LINK_ID.
                if (oDBManager.ExecuteSQL(loStrSQLs) != CEnumerator.ReturnCode.WrenchSucceed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, (int)CEnumerator.ACCT_MASTER_Messages.DB_UPDATE_FAILED), "", -1, -1, "", 1, default(int?),
                                            CEnumerator.MessageType.Error, default(int?), CEnumerator.ReturnCode.WrenchFailed, default(List<SubObject>));

                    return eReturnCode;
                }

                // The new id is returned to the caller by writing it into INPUT_MAIN. The column
                // is created first when the caller's schema lacks it.
                if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("LINK_ID") == false)
                {
                    loDataColumn = new DataColumn("LINK_ID", typeof(int));
                    roDsInput.Tables["INPUT_MAIN"].Columns.Add(loDataColumn);
                }

                loDataRow = roDsInput.Tables["INPUT_MAIN"].Rows[0];
                loDataRow["LINK_ID"] = (int)iLinkID;
                // AcceptChanges marks the added LINK_ID and any appended option row as unchanged,
                // so a later change scan of roDsInput does not see them as pending edits.
                roDsInput.AcceptChanges();

                if (eValidationReturnCode == CEnumerator.ReturnCode.BIZ_WARNING)
                {
                    eReturnCode = CEnumerator.ReturnCode.BIZ_WARNING;
                }
                else
                {
                    eReturnCode = CEnumerator.ReturnCode.WrenchSucceed;
                }

            }
            catch (Exception ex)
            {
                // Any exception along the way becomes an EXCEPTION_OCCURED message carrying
                // ex.Message, and the method returns WrenchFailed.
                loParameters = new List<string>();
                loParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LINK, (int)CEnumerator.ResourceDataMessages.EXCEPTION_OCCURED, loParameters), "", -1, -1, "", 1, default(int?),
                                        CEnumerator.MessageType.Error, default(int?), CEnumerator.ReturnCode.WrenchFailed, default(List<SubObject>));
            }
            finally
            {
                // Cleaning up our memory before jumping out of this function
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // Runs on every exit, including the early returns, after logging the Exit
                // diagnostic.
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                loDataColumn = null;
                loDataRow = null;
                loParamDataSet = null;
                loStrSQLs = null;
                loLinkObject = null;
                loParameters = null;
                loDataList = null;
                loLinkDistributionOption = null;
            }

            return eReturnCode;
        }

        #endregion Create Methods

        /// <summary>
        /// Maps an association type to the distribution option stored for a link. For DOCUMENT,
        /// each listed value maps to itself, so 4 gives 4. A value not listed keeps the starting
        /// -1, so 7 gives -1. Every other object type always gets UNKNOWN.
        /// </summary>
        private int GetLinkDistributionOption(CEnumerator.Objects eObjectType, int iAssociationType)
        {
            int iLinkDistributionOption = -1;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (eObjectType == CEnumerator.Objects.DOCUMENT)
                {
                    switch (iAssociationType)
                    {
                        case (int)CEnumerator.Document.AssociationType.UNKNOWN: //-1 --- All related and unrelated documents
                            iLinkDistributionOption = (int)CEnumerator.Document.AssociationType.UNKNOWN;
                            break;
                        case (int)CEnumerator.Document.AssociationType.REFERENCE_DOCUMENTS: //13 --- All reference documents
                            iLinkDistributionOption = (int)CEnumerator.Document.AssociationType.REFERENCE_DOCUMENTS;
                            break;
                        case (int)CEnumerator.Document.AssociationType.SUPPORTING_DOCUMENTS: //11 --- All supporting documents
                            iLinkDistributionOption = (int)CEnumerator.Document.AssociationType.SUPPORTING_DOCUMENTS;
                            break;
                        case (int)CEnumerator.Document.AssociationType.CONTINUATION: //6 --- Continuation documents
                            iLinkDistributionOption = (int)CEnumerator.Document.AssociationType.CONTINUATION;
                            break;
                        case (int)CEnumerator.Document.AssociationType.AMENDMENT: //1 --- Only Amendment documents
                            iLinkDistributionOption = (int)CEnumerator.Document.AssociationType.AMENDMENT;
                            break;
                        case (int)CEnumerator.Document.AssociationType.ISSUE: //4 --- Only Issue documents
                            iLinkDistributionOption = (int)CEnumerator.Document.AssociationType.ISSUE;
                            break;
                        case (int)CEnumerator.Document.AssociationType.LATEST: //0 --- Only latest documents
                            iLinkDistributionOption = (int)CEnumerator.Document.AssociationType.LATEST;
                            break;
                        case (int)CEnumerator.Document.AssociationType.CANCELLED: //10 --- Only cancelled documents
                            iLinkDistributionOption = (int)CEnumerator.Document.AssociationType.CANCELLED;
                            break;
                    }
                }
                else
                {
                    // For any object type other than DOCUMENT, the association type is ignored.
                    iLinkDistributionOption = (int)CEnumerator.Document.AssociationType.UNKNOWN;
                }

            }
            finally
            {
                // There is no catch block here, so an exception still logs the Exit diagnostic and
                // then propagates to the caller.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
            }

            return iLinkDistributionOption;
        }

        #endregion Private Methods

        #region Begin Schema Methods

        /// <summary>
        /// Returns an empty DataSet that gives callers the table and column names to fill in for a
        /// link update. Its five tables are INPUT_MAIN, plus an add table and a remove table for
        /// objects and for distribution options.
        /// </summary>
        private DataSet GetSchemaUpdateLink()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet loDataSet = new DataSet();
            DataTable loInputDataTable = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                loInputDataTable = new DataTable();
                CTools oTools = new CTools(ref moBaton);

                loInputDataTable = new DataTable();
                loInputDataTable.TableName = "INPUT_MAIN";
                // PROCESS_ID is the only INPUT_MAIN column given two extra true flags. It is also
                // the column made the table's primary key below.
                oTools.AddInputDataColumn(ref loInputDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, true, true);
                oTools.AddInputDataColumn(ref loInputDataTable, "LINK_ID", CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref loInputDataTable, "EXPIRY_DATE", CEnumerator.DBManager.DataTypes.DATETIME, true);
                oTools.AddInputDataColumn(ref loInputDataTable, "VERSION_SPECIFIC", CEnumerator.DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref loInputDataTable, "ALLOW_EXTERNAL_ACCESS", CEnumerator.DBManager.DataTypes.INT, true);
                oTools.AddInputDataColumn(ref loInputDataTable, "ENABLE_OTP", CEnumerator.DBManager.DataTypes.INT, true); //OTP setting
                oTools.AddInputDataColumn(ref loInputDataTable, "DIRECT_DOWNLOAD", CEnumerator.DBManager.DataTypes.INT, true);
                loDataSet.Tables.Add(loInputDataTable);

                loInputDataTable = new DataTable();
                loInputDataTable.TableName = "INPUT_LINK_OBJECT_ADD";
                oTools.AddInputDataColumn(ref loInputDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref loInputDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT);
                loDataSet.Tables.Add(loInputDataTable);

                loInputDataTable = new DataTable();
                // CreateLink reads neither remove table; these two tables mirror the add tables'
                // columns so that callers can list objects and options to drop.
                loInputDataTable.TableName = "INPUT_LINK_OBJECT_REMOVE";
                oTools.AddInputDataColumn(ref loInputDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref loInputDataTable, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INT);
                loDataSet.Tables.Add(loInputDataTable);

                loInputDataTable = new DataTable();
                loInputDataTable.TableName = "INPUT_LINK_DISTRIBUTION_OPTION_ADD";
                oTools.AddInputDataColumn(ref loInputDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref loInputDataTable, "DISTRIBUTION_OPTION", CEnumerator.DBManager.DataTypes.INT);
                loDataSet.Tables.Add(loInputDataTable);

                loInputDataTable = new DataTable();
                loInputDataTable.TableName = "INPUT_LINK_DISTRIBUTION_OPTION_REMOVE";
                oTools.AddInputDataColumn(ref loInputDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref loInputDataTable, "DISTRIBUTION_OPTION", CEnumerator.DBManager.DataTypes.INT);
                loDataSet.Tables.Add(loInputDataTable);

                // Keying INPUT_MAIN on PROCESS_ID makes the table reject a second row with the
                // same process id.
                loDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { loDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {

                // Perform cleanup and exit
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiagnostics = null;
                loInputDataTable = null;
            }

            // When a column or table add throws, the finally block still runs its Exit diagnostic
            // and the exception propagates, so no partly built DataSet is returned.
            return loDataSet;
        }

        #endregion End Schema Methods
    }

}
