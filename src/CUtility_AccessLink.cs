/*
 * Serves a shared link. It checks the link id and any one-time password in the INPUT_MAIN request,
 * then writes an access audit row. Next it fetches the attachment rows for the link's object type,
 * keeps only the files the link's creator may copy when external access is on, and returns them as
 * an extra table on the caller's dataset. The other two methods build and check the input schema
 * for one-time password generation. All three share moBaton for diagnostics, the login name, the
 * client time zone and the message list. Failures are reported through moBaton.Messages with a
 * Failure return code, not by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// Returns Success only after the LINK_ATTACHMENT_DETAILS table has been added to or merged
        /// into oDsInput; because oDsInput is passed by ref, the caller sees the added table. Most
        /// failure exits add a message here, but the exits after ValidateAccessLink or
        /// GetLinkConfiguredDetails fail add none in this method.
        /// </summary>
        private CEnumerator.ReturnCode AccessLink(ref DataSet oDsInput)
        {
            // Starts as Failure so that every early return and the catch block report failure; it
            // is set to Success at one place only, just before the final return.
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Failure;
            CEnumerator.Objects oObjectType;
            // Created before the try so the finally block can always log the Exit trigger, even
            // when validation returns early.
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager;
            CDocument oDoc;
            CEnumerator.Link.LinkOTPStatus eOTPStatus;
            DataSet oDsTemp = null;
            DataSet oDsFile = null;
            DataSet oDsCopyDoc = null;
            DataSet oDsTempInput = null;
            DataSet oDSLinkConfig = null;
            DataRow oDR;
            DataRow[] dREnabled;
            List<string> oArrSQLToExecute;
            List<string> oArrSQLParamValues;
            string sSQLToExecute = string.Empty;
            string GetSetStatement = string.Empty;
            string sFields = string.Empty;
            // The -1 values mean "not set yet". In particular nOTPId stays -1 when no recipient is
            // given, and that value later becomes OTP_ID in the audit row.
            int nProcessId = -1;
            int nLinkAccessId = -1;
            int nLinkId = -1;
            int nOTPId = -1;
            int nOTP = -1;
            int nVersionSpecific = -1;
            int nAllowExtAccess = -1;
            int nExternalLinkOTPStatus = -1;
            string sRecipient = string.Empty;
            string sCreatedBy = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Rejects the call unless INPUT_MAIN exists, has a row, and that row's LINK_ID
                // parses to a positive integer, so "0", "abc" or an empty value all fail. The
                // checks short-circuit in order, and each one guards the indexing in the next.
                // Only row 0 is read, so any later rows are ignored.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains(CEnumerator.ListOfTables.INPUT_MAIN.ToString()) == false || oDsInput.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].Rows.Count < 1 || int.TryParse(oDsInput.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].Rows[0][CEnumerator.Link.Link_AccessFields.LINK_ID.ToString()].ToString(), out nLinkId) == false || nLinkId < 1)
                {
                    _ = moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.L4NLINK, 2));
                    return oRC;
                }

                if (ValidateAccessLink(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return oRC;
                }
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                oDoc = new CDocument(ref moBaton);
                CTools oTools = new(ref moBaton);

                oArrSQLToExecute = new List<string>();
                // A fresh id for the access-track record is obtained before any lookup, and it is
                // later written as LINK_ACCESS_ID of the audit row.
                nLinkAccessId = GetNextId(CEnumerator.Utilities.Identifiers.LINK_ACCESS_TRACK, 1);
                // The TryParse results are discarded. A blank or non-numeric PROCESS_ID or OTP
                // leaves the value 0, not -1, because TryParse sets its out argument to 0 on
                // failure.
                _ = int.TryParse(oDsInput.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].Rows[0][CEnumerator.Link.Link_AccessFields.PROCESS_ID.ToString()].ToString(), out nProcessId);
                _ = int.TryParse(oDsInput.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].Rows[0][CEnumerator.Link.Link_AccessFields.OTP.ToString()].ToString(), out nOTP);
                // A DBNull recipient converts to an empty string, and an empty recipient skips the
                // whole one-time password check below.
                sRecipient = Convert.ToString(oDsInput.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].Rows[0][CEnumerator.Link.Link_AccessFields.RECIPIENT.ToString()].ToString());

                // If the string from GetDate does not parse, dtCurrentTime is DateTime.MinValue.
                // The same value stamps both VERIFIED_ON and ACCESSED_ON, so the two always match.
                _ = DateTime.TryParse(oTools.GetDate(CEnumerator.TimeAccuracy.Y_M_D_T2, false, CEnumerator.Utilities.CustomDateFormat.None), out DateTime dtCurrentTime);

                oDsTemp = new DataSet();

                oArrSQLParamValues = new List<string>
                {
                    nLinkId.ToString()
                };
                // Reads only the object type, version flag, external-access flag and creator of
                // the link, and takes them from the first returned row.
                oDsTemp = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.L4NLINK, (int)CEnumerator.Link.Link_DataAccess.GET_LINK_TO_ACCESS_DETAILS, oArrSQLParamValues), $"{nameof(CEnumerator.Link.Links.OBJECT_TYPE)},{nameof(CEnumerator.Link.Links.VERSION_SPECIFIC)},{nameof(CEnumerator.Link.Links.ALLOW_EXT_ACCESS)},{nameof(CEnumerator.Link.Links.CREATED_BY)}"), false);
                // Enum.TryParse accepts either a member name or a numeric string; an unparsable
                // value leaves the enum's default value.
                _ = Enum.TryParse(oDsTemp.Tables[0].Rows[0][nameof(CEnumerator.Link.Links.OBJECT_TYPE)].ToString(), out oObjectType);
                _ = int.TryParse(oDsTemp.Tables[0].Rows[0][nameof(CEnumerator.Link.Links.VERSION_SPECIFIC)].ToString(), out nVersionSpecific);
                _ = int.TryParse(oDsTemp.Tables[0].Rows[0][nameof(CEnumerator.Link.Links.ALLOW_EXT_ACCESS)].ToString(), out nAllowExtAccess);
                sCreatedBy = oDsTemp.Tables[0].Rows[0][nameof(CEnumerator.Link.Links.CREATED_BY)].ToString();

                // The one-time password must match only when a recipient is supplied; links opened
                // without a recipient skip straight to the audit insert.
                if (sRecipient.Length > 0)
                {
                    oArrSQLParamValues = new List<string>
                    {
                        nLinkId.ToString(),
                        sRecipient.ToString(),
                        nOTP.ToString()
                    };
                    // Looks up the password record matching this link, recipient and password
                    // together, and keeps only its id and status.
                    sSQLToExecute = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.L4NLINK, (int)CEnumerator.Link.Link_DataAccess.GET_LINK_OTP_DETAILS, oArrSQLParamValues), $"{nameof(CEnumerator.Link.LinkOTP.OTP_ID)}, {nameof(CEnumerator.Link.LinkOTP.STATUS)}");
                    oDsTempInput = oDBManager.GetData(sSQLToExecute, false);

                    // With no matching row, nOTPId keeps -1 and the check below rejects the
                    // request.
                    if (oDsTempInput != null && oDsTempInput.Tables.Count > 0 && oDsTempInput.Tables[0].Rows.Count > 0)
                    {
                        _ = int.TryParse(oDsTempInput.Tables[0].Rows[0][CEnumerator.Link.LinkOTP_Fields.OTP_ID.ToString()].ToString(), out nOTPId);
                        _ = int.TryParse(oDsTempInput.Tables[0].Rows[0][CEnumerator.Link.LinkOTP_Fields.STATUS.ToString()].ToString(), out nExternalLinkOTPStatus);
                    }

                    // A recipient with a wrong or unknown password is reported as invalid
                    // parameters and returns before the audit row is written, so failed attempts
                    // leave no access record.
                    if (nOTPId < 1)
                    {
                        _ = moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.L4NLINK, (int)CEnumerator.Link.Links_Error_Messages.PARAMETERS_PASSED_ARE_INVALID));
                        return oRC;
                    }
                    // The numeric status goes through its string form into the enum; an unknown
                    // number still parses, as an unnamed enum value.
                    _ = Enum.TryParse(nExternalLinkOTPStatus.ToString(), out eOTPStatus);

                    // Only a not-yet-verified record is updated, so VERIFIED_ON keeps the time of
                    // the first successful access and is not moved forward by later ones.
                    if (eOTPStatus != CEnumerator.Link.LinkOTPStatus.VERIFIED)
                    {
                        oDsTempInput = new DataSet();
                        // The parameter dataset is turned into a SET clause by GetSetStatement,
                        // which also receives the client time zone, for the STATUS and VERIFIED_ON
                        // columns.
                        _ = CSQLManager.MakeParm(ref oDsTempInput, $"{nameof(CEnumerator.Link.LinkOTP.STATUS)}", CEnumerator.DBManager.DataTypes.INT, ((int)CEnumerator.Link.LinkOTPStatus.VERIFIED).ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        _ = CSQLManager.MakeParm(ref oDsTempInput, $"{nameof(CEnumerator.Link.LinkOTP.VERIFIED_ON)}", CEnumerator.DBManager.DataTypes.DATETIME, dtCurrentTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), CEnumerator.DBManager.DBOperators.EQUAL);
                        GetSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsTempInput);

                        oArrSQLParamValues = new List<string>
                        {
                            GetSetStatement,
                            nOTPId.ToString()
                        };
                        // The update is only queued here; it runs in the same ExecuteSQL call as
                        // the audit insert further down.
                        oArrSQLToExecute.Add(CSQLManager.GetSQL(CEnumerator.Modules.L4NLINK, (int)CEnumerator.Link.Link_DataAccess.UPDATE_LINK_OTP, oArrSQLParamValues));
                    }
                }

                // Holds the column values for the audit row: access id, link id, the caller's
                // login name, the password id and the access time.
                oDsTemp = new DataSet();
                _ = CSQLManager.MakeParm(ref oDsTemp, $"{nameof(CEnumerator.Link.Link_AccessFields.LINK_ACCESS_ID)}", CEnumerator.DBManager.DataTypes.INT, nLinkAccessId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                _ = CSQLManager.MakeParm(ref oDsTemp, $"{nameof(CEnumerator.Link.Link_AccessFields.LINK_ID)}", CEnumerator.DBManager.DataTypes.INT, nLinkId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                _ = CSQLManager.MakeParm(ref oDsTemp, $"{nameof(CEnumerator.Link.Link_AccessFields.LOGIN_NAME)}", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);

                // The else branch runs only when no recipient was given, because a recipient with
                // nOTPId below 1 has already returned; "-1" then marks an access made without a
                // password.
                if (nOTPId > 0)
                {
                    _ = CSQLManager.MakeParm(ref oDsTemp, $"{nameof(CEnumerator.Link.Link_AccessFields.OTP_ID)}", CEnumerator.DBManager.DataTypes.INT, nOTPId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }
                else
                {
                    _ = CSQLManager.MakeParm(ref oDsTemp, $"{nameof(CEnumerator.Link.Link_AccessFields.OTP_ID)}", CEnumerator.DBManager.DataTypes.INT, "-1", CEnumerator.DBManager.DBOperators.EQUAL);
                }

                _ = CSQLManager.MakeParm(ref oDsTemp, $"{nameof(CEnumerator.Link.Link_AccessFields.ACCESSED_ON)}", CEnumerator.DBManager.DataTypes.DATETIME, dtCurrentTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), CEnumerator.DBManager.DBOperators.EQUAL);

                // The insert statement is built from the LINK_ACCESS_DTLS table name and the
                // parameter set, and appended after any queued password update.
                oArrSQLToExecute.Add(CSQLManager.GetSQL(CEnumerator.ListOfTables.LINK_ACCESS_DTLS.ToString(), oDsTemp));

                // Attachments are returned only if the audit insert, and any password update,
                // execute successfully.
                if (oDBManager.ExecuteSQL(oArrSQLToExecute) != CEnumerator.ReturnCode.Success)
                {
                    _ = moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.L4NLINK, (int)CEnumerator.Link.Links_Error_Messages.ERROR_WHILE_LOGGING_AUDIT));
                    return oRC;
                }

                oArrSQLParamValues = new List<string>
                {
                    nLinkId.ToString()
                };
                // Chooses the attachment query by object type. Each supported case first loads the
                // configured field names for that type and joins them with FieldSeparator into the
                // column list, the second query parameter.
                switch (oObjectType)
                {
                    case CEnumerator.Objects.DOCUMENT:
                        // When the configuration has no rows, sFields stays empty and that empty
                        // list is still passed to the query.
                        if (GetLinkConfiguredDetails((int)CEnumerator.Objects.DOCUMENT, ref oDSLinkConfig) == CEnumerator.ReturnCode.Failure)
                        {
                            return oRC;
                        }

                        if (oDSLinkConfig != null && oDSLinkConfig.Tables.Count > 0 && oDSLinkConfig.Tables[0].Rows.Count > 0)
                        {
                            sFields = string.Join(CEnumerator.FieldSeparator, oDSLinkConfig.Tables[0].AsEnumerable().Select(row => row.Field<string>(CEnumerator.Link.MapTypeFields.FIELD_NAME.ToString())).ToArray());
                        }

                        oArrSQLParamValues = new List<string>
                        {
                            nLinkId.ToString(),
                            sFields
                        };

                        // A VERSION_SPECIFIC of 1 selects the query for the linked version. Any
                        // other value, including -1 when parsing failed, selects the
                        // latest-version query.
                        if (nVersionSpecific == 1)
                        {
                            sSQLToExecute = CSQLManager.GetSQL(CEnumerator.Modules.L4NLINK, (int)CEnumerator.Link.Link_DataAccess.GET_LINK_ATTACHMENT_DETAILS_FOR_DOCS_VERSION_SPECIFIC, oArrSQLParamValues);
                        }
                        else
                        {
                            sSQLToExecute = CSQLManager.GetSQL(CEnumerator.Modules.L4NLINK, (int)CEnumerator.Link.Link_DataAccess.GET_LINK_ATTACHMENT_DETAILS_FOR_DOCS_VERSION_SPECIFIC_LATEST_VERSION, oArrSQLParamValues);
                        }
                        break;

                    case CEnumerator.Objects.DATAFEED_MANAGEMENT:
                        if (GetLinkConfiguredDetails((int)CEnumerator.Objects.DATAFEED_MANAGEMENT, ref oDSLinkConfig) == CEnumerator.ReturnCode.Failure)
                        {
                            return oRC;
                        }

                        if (oDSLinkConfig != null && oDSLinkConfig.Tables.Count > 0 && oDSLinkConfig.Tables[0].Rows.Count > 0)
                        {
                            sFields = string.Join(CEnumerator.FieldSeparator, oDSLinkConfig.Tables[0].AsEnumerable().Select(row => row.Field<string>(CEnumerator.Link.MapTypeFields.FIELD_NAME.ToString())).ToArray());
                        }

                        oArrSQLParamValues = new List<string>
                        {
                            nLinkId.ToString(),
                            sFields
                        };

                        sSQLToExecute = CSQLManager.GetSQL(CEnumerator.Modules.L4NLINK, (int)CEnumerator.Link.Link_DataAccess.GET_LINK_ATTACHMENT_DETAILS_FOR_DATAFEEDS, oArrSQLParamValues);
                        break;

                    case CEnumerator.Objects.JOBSHEET:
                        if (GetLinkConfiguredDetails((int)CEnumerator.Objects.JOBSHEET, ref oDSLinkConfig) == CEnumerator.ReturnCode.Failure)
                        {
                            return oRC;
                        }

                        if (oDSLinkConfig != null && oDSLinkConfig.Tables.Count > 0 && oDSLinkConfig.Tables[0].Rows.Count > 0)
                        {
                            sFields = string.Join(CEnumerator.FieldSeparator, oDSLinkConfig.Tables[0].AsEnumerable().Select(row => row.Field<string>(CEnumerator.Link.MapTypeFields.FIELD_NAME.ToString())).ToArray());
                        }

                        oArrSQLParamValues = new List<string>
                        {
                            nLinkId.ToString(),
                            sFields,
                        };

                        sSQLToExecute = CSQLManager.GetSQL(CEnumerator.Modules.L4NLINK, (int)CEnumerator.Link.Link_DataAccess.GET_LINK_ATTACHMENT_DETAILS_FOR_JOBSHEETS, oArrSQLParamValues);
                        break;

                    // Any other object type is rejected here. The audit row and any password
                    // update were already executed above, so they stay recorded.
                    default:
                        _ = moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.L4NLINK, (int)CEnumerator.Link.Links_Error_Messages.PARAMETERS_PASSED_ARE_INVALID));
                        return oRC;
                }

                oDsFile = oDBManager.GetData(sSQLToExecute, false);

                // An empty result ends the request with a not-found message, even though access
                // was already logged.
                if (oDsFile == null || oDsFile.Tables.Count < 1 || oDsFile.Tables[0].Rows.Count == 0)
                {
                    _ = moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.L4NLINK, (int)CEnumerator.Link.Link_DataAccess.LINK_ATTACHMENT_NOT_FOUND));
                    return oRC;
                }
                // With external access enabled, each returned file is checked against the copy
                // permission of the link's creator, not the caller, and files that fail the check
                // are dropped.
                if (nAllowExtAccess == 1)
                {
                    // CAN_DOWNLOAD is a temporary int column that holds each row's permission
                    // until filtering is done.
                    if (oDsFile.Tables[0].Columns.Contains(CEnumerator.Link.Links.CAN_DOWNLOAD.ToString()) == false)
                    {
                        oDsFile.Tables[0].Columns.Add(CEnumerator.Link.Links.CAN_DOWNLOAD.ToString(), typeof(int));
                    }
                    // The copy-document input schema is reused for the check; LOGIN_NAME is added
                    // if that schema lacks it, so the creator can be passed in.
                    oDsCopyDoc = new DataSet();
                    oDsCopyDoc = oDoc.GetSchemaCopyDocument();
                    if (oDsCopyDoc.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].Columns.Contains(CEnumerator.Link.CopyDocumentExternalAccess.LOGIN_NAME.ToString()) == false)
                    {
                        oDsCopyDoc.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].Columns.Add(CEnumerator.Link.CopyDocumentExternalAccess.LOGIN_NAME.ToString(), typeof(string));
                    }
                    for (int i = 0; i < oDsFile.Tables[0].Rows.Count; i++)
                    {
                        // The single input row is cleared on every pass, so
                        // ValidateLinkCopyDocument always sees exactly one file.
                        oDsCopyDoc.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].Rows.Clear();
                        oDR = oDsCopyDoc.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].NewRow();
                        oDR[CEnumerator.Link.CopyDocumentExternalAccess.PROCESS_ID.ToString()] = nProcessId;
                        oDR[CEnumerator.Link.CopyDocumentExternalAccess.FILE_ID.ToString()] = oDsFile.Tables[0].Rows[i][CEnumerator.Link.CopyDocumentExternalAccess.FILE_ID.ToString()];
                        oDR[CEnumerator.Link.CopyDocumentExternalAccess.LOGIN_NAME.ToString()] = sCreatedBy;
                        oDsCopyDoc.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].Rows.Add(oDR);

                        // On success, the validator's CAN_COPY value in that same input row is
                        // read back and becomes the file's CAN_DOWNLOAD flag.
                        if (oDoc.ValidateLinkCopyDocument(oDsCopyDoc) == CEnumerator.ReturnCode.Success)
                        {
                            oDsFile.Tables[0].Rows[i][CEnumerator.Link.Links.CAN_DOWNLOAD.ToString()] = oDsCopyDoc.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].Rows[0][CEnumerator.Link.Links.CAN_COPY.ToString()];
                        }
                        else
                        {
                            // A failed validation counts as not downloadable; it does not abort
                            // the loop or the request.
                            oDsFile.Tables[0].Rows[i][CEnumerator.Link.Links.CAN_DOWNLOAD.ToString()] = 0;
                        }
                    }

                    // Keeps rows whose flag equals the integer value of ENABLED. For example, with
                    // three files flagged 1, 0 and 1, and ENABLED equal to 1, two rows remain.
                    dREnabled = oDsFile.Tables[0].Select($"{CEnumerator.Link.Links.CAN_DOWNLOAD.ToString()} = {(int)CEnumerator.Link.LinkCopyValidationResponse.ENABLED}");
                    // CopyToDataTable throws on an empty row sequence, so the case with no enabled
                    // rows clears the table instead.
                    if (dREnabled.Length > 0)
                    {
                        // Table 0 is replaced by the filtered copy; it is renamed below, so the
                        // original table name does not matter.
                        oDsFile.Tables.RemoveAt(0);
                        oDsFile.Tables.Add(dREnabled.CopyToDataTable());
                    }
                    else
                    {
                        // With no permitted file the empty table is still returned, and the method
                        // still reports Success.
                        oDsFile.Tables[0].Rows.Clear();
                    }
                    // The temporary flag column is dropped so callers get the query's own columns
                    // back.
                    if (oDsFile.Tables[0].Columns.Contains(CEnumerator.Link.Links.CAN_DOWNLOAD.ToString()))
                    {
                        oDsFile.Tables[0].Columns.Remove(CEnumerator.Link.Links.CAN_DOWNLOAD.ToString());
                    }
                }

                // Renamed so the caller finds the rows under LINK_ATTACHMENT_DETAILS.
                oDsFile.Tables[0].TableName = CEnumerator.ListOfTables.LINK_ATTACHMENT_DETAILS.ToString();

                // A new copy is added the first time. If the caller's dataset already has this
                // table, the rows are merged into it instead of replacing it.
                if (oDsInput.Tables.Contains(CEnumerator.ListOfTables.LINK_ATTACHMENT_DETAILS.ToString()) == false)
                {
                    oDsInput.Tables.Add(oDsFile.Tables[0].Copy());
                }
                else
                {
                    oDsInput.Tables[CEnumerator.ListOfTables.LINK_ATTACHMENT_DETAILS.ToString()].Merge(oDsFile.Tables[0].Copy());
                }

                // Marks every row in the caller's dataset as unchanged, so the added attachment
                // rows carry no pending Added state.
                oDsInput.AcceptChanges();

                oRC = CEnumerator.ReturnCode.Success;
                return oRC;
            }
            catch (Exception e)
            {
                // The exception text goes into message 1 as its only parameter, and oRC stays
                // Failure.
                _ = moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.L4NLINK, 1, new List<string>() { e.Message }));
            }
            finally
            {
                // Runs on every exit path, including early returns, so each Enter has a matching
                // Exit.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDBManager = null;
                oDiag = null;
                sSQLToExecute = null;
                oArrSQLParamValues = null;
                oArrSQLToExecute = null;
            }
            return oRC;
        }

        /// <summary>
        /// Builds an empty dataset with one INPUT_MAIN table holding four columns, with PROCESS_ID
        /// as the primary key. There is no catch, so any exception goes to the caller after the
        /// Exit is logged.
        /// </summary>
        private DataSet GetSchemaGenerateOTP()
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet oDs = new DataSet();
            DataTable oDT = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                CTools oTools = new(ref moBaton);

                oDT = new DataTable();
                oDT.TableName = CEnumerator.ListOfTables.INPUT_MAIN.ToString();
                _ = oTools.AddInputDataColumn(ref oDT, $"{nameof(CEnumerator.DocumentsCL.PROCESS_ID)}", CEnumerator.DBManager.DataTypes.INT, true, true);
                _ = oTools.AddInputDataColumn(ref oDT, $"{nameof(CEnumerator.DocumentsCL.LINK_ID)}", CEnumerator.DBManager.DataTypes.INT, false, false);
                _ = oTools.AddInputDataColumn(ref oDT, $"{nameof(CEnumerator.Link.Link_GenerateOTPFields.RECIPIENT)}", CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                _ = oTools.AddInputDataColumn(ref oDT, $"{nameof(CEnumerator.Link.Link_GenerateOTPFields.REGENERATE_OTP)}", CEnumerator.DBManager.DataTypes.INT, true, false);

                oDs.Tables.Add(oDT);
                // The primary key on PROCESS_ID means that adding a second row with the same
                // process id raises a ConstraintException.
                oDs.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].PrimaryKey = new DataColumn[] { oDs.Tables[CEnumerator.ListOfTables.INPUT_MAIN.ToString()].Columns[$"{nameof(CEnumerator.DocumentsCL.PROCESS_ID)}"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDT = null;
            }
            return oDs;
        }

        /// <summary>
        /// Success depends only on ValidateInputDataTable; the only check done here is that the
        /// dataset exists and has a table.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataGenerateOTP(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Failure;
            string sFields = string.Empty;
            string sPrimaryKeys = string.Empty;
            List<CMessage> oMessages = null;
            List<string> oParams = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Only table presence is checked here; whether INPUT_MAIN itself exists is left to
                // ValidateInputDataTable through sTableName.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    _ = moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.L4NLINK, 2));
                    return oRC;
                }
                CTools oTools = new(ref moBaton);

                oMessages = new List<CMessage>();

                string sTableName = CEnumerator.ListOfTables.INPUT_MAIN.ToString();
                // All four columns of the generate-OTP schema, joined with FieldSeparator in the
                // same order as in GetSchemaGenerateOTP.
                sFields = $"{nameof(CEnumerator.DocumentsCL.PROCESS_ID)}{CEnumerator.FieldSeparator}{nameof(CEnumerator.DocumentsCL.LINK_ID)}" +
                    $"{CEnumerator.FieldSeparator}{nameof(CEnumerator.Link.Link_GenerateOTPFields.RECIPIENT)}" +
                    $"{CEnumerator.FieldSeparator}{nameof(CEnumerator.Link.Link_GenerateOTPFields.REGENERATE_OTP)}";

                // The key list names three fields, PROCESS_ID, LINK_ID and RECIPIENT, and leaves
                // out REGENERATE_OTP, unlike the single-column primary key set in the schema
                // builder.
                sPrimaryKeys = $"{nameof(CEnumerator.DocumentsCL.PROCESS_ID)}{CEnumerator.FieldSeparator}" +
                    $"{nameof(CEnumerator.DocumentsCL.LINK_ID)}{CEnumerator.FieldSeparator}" +
                    $"{nameof(CEnumerator.Link.Link_GenerateOTPFields.RECIPIENT)}";

                // The validator gathers its messages into oMessages instead of moBaton, and may
                // change oDsInput through the ref.
                if (oTools.ValidateInputDataTable(CEnumerator.Modules.L4NLINK, ref oMessages, ref oDsInput, sTableName, sFields, sPrimaryKeys))
                {
                    oRC = CEnumerator.ReturnCode.Success;
                }
                return oRC;
            }
            catch (Exception e)
            {
                oParams = new List<string>() { e.Message };
                _ = moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.L4NLINK, 1, oParams));
            }
            finally
            {
                // The collected messages are copied to moBaton on every path, so warnings from a
                // passing validation also reach the caller.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oMessages = null;
                oDiag = null;
                oParams = null;
            }
            return oRC;
        }
    }
}
