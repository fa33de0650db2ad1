/*
 * Creates a transmittal from a caller-supplied DataSet inside one database transaction. It
 * validates the input and reserves a transmittal id, then inserts the header and the To/CC/DL
 * recipients. After that it saves documents, attachments, distribution options, option files and
 * custom properties, updates any linked package, adds recipient email addresses to the address
 * book and grants the creator originator access. Each SQL statement is built by CSQLManager from a
 * fresh parameter DataSet and run through one CDBManager, so the statements it executes share the
 * transaction opened after validation. Success comes only from reaching the end of the try block;
 * any early return or exception leaves the result FAILED, and the finally block then rolls back
 * whatever transaction was opened instead of committing it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using System.Linq;
using System.Diagnostics.Eventing.Reader;
using System.Net.Mail;
using System.Web.UI;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        /// <summary>
        /// Returns SUCCESS only when every step through the originator-access grant succeeds; every
        /// other exit returns FAILED. Only the first row of INPUT_MAIN is read. The tables
        /// INPUT_TRANS_MAIL_DETAILS_ADD, INPUT_TRANS_DOC_DETAILS_ADD, INPUT_TRANS_ATTACHMENTS_ADD,
        /// INPUT_TRANS_DISTRIBUTION_OPTION_ADD and INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD are
        /// indexed directly. If one is absent, the string indexer yields null, the Rows access
        /// throws, and the catch turns that into FAILED. TRANS_CUSTOM_PROPERTY is optional.
        /// </summary>
        public CEnumerator.ReturnCode CreateTransmittal(DataSet oDsInput)
        {
            // Helpers receive moBaton by reference; the method reads the login name, user id,
            // server id and client time zone from it and adds error messages to its Messages list.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);;
            Wrench_Utilities.CDBManager oDBManager = null;
            Wrench_Utilities.CTools oTools = null;
            CPackage oCPackage = null;
            CUtility oCUtility = null;
            CNumberGenerator oCNumberGenerator = new CNumberGenerator(ref moBaton);
            CCustomProperties _oCCustomProperties = null;

            // rCode is the method result. It is set to SUCCESS only at the very end of the try
            // block, so every earlier return reports FAILED and finally treats the run as failed.
            CEnumerator.ReturnCode rCode = CEnumerator.ReturnCode.FAILED;
            // rc records whether BEGIN succeeded. Finally commits or rolls back only when rc is
            // SUCCESS, so exits before the transaction starts never touch oDBManager, which is
            // still null at that point.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.FAILED;

            DataSet DsParms = null;
            DataSet DsSaveTransDocsInput = null;
            DataSet DsSaveCustomProperties = null;
            DataSet DsCustomProperty = null;

            DataRow dataSetParamRow = null;
            DataRow[] dataTableCustomPropRows = null;
            DataRow dataSetCustomPropRow = null;

            DataColumn dcol = null;
            List<string> arrSql = null;
            List<string> arrPROJECT_ID = null;
            List<string> arrSQLs = null;
            DataTable dtTransDet = null;

            string sLogMsg = string.Empty;
            string sRefNo = string.Empty;
            string sMailNodeEmail = string.Empty;
            string sCompany = string.Empty;

            int iProcessId = 0;

            int iTransId = -1;
            // Numbers the recipient rows as SL_NO, starting at 1.
            int iTransCategory = 1;
            int iPackageId = -1;
            // Holds the number-generator template id first and is later overwritten with the
            // custom-property OBJECT_ID from the input.
            int iCustomObjID = -1;

            try
            {
                // Paired with the EXIT call in finally, which runs on every path, including early
                // returns and exceptions.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTER);

                // Requires at least three tables, an INPUT_MAIN table and at least one row in it.
                // Extra rows in INPUT_MAIN are ignored.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 2), "",
                        -1, -1, "",
                        1, null, CEnumerator.MessageType.ERROR, null, rCode);

                    // Returns before any id is taken or transaction opened, so finally neither
                    // commits nor rolls back.
                    return rCode;
                }

                if (ValidateCreateTransmittal(oDsInput) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                // A non-numeric or empty PROCESS_ID leaves iProcessId at 0. The value is only
                // passed on to the document-attachment step.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                // The id is obtained before the transaction begins. It is reused as TRANS_ID in
                // every insert below, as the object id for custom properties and the package
                // update, for origin access, and in the creation log.
                iTransId = GetNextId(CEnumerator.Transmittal.Identifiers.TRANSMITTAL, 1);

                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                // From here on, any FAILED return or exception causes finally to roll back this
                // transaction, because rc is now SUCCESS.
                rc = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);

                if (rc == CEnumerator.ReturnCode.FAILED)
                {
                    return CEnumerator.ReturnCode.FAILED;
                }

                // The reference number is reused as GEN_NO for the template lookup, as
                // LAST_GENERATED_NO for query 1011, for the number-generation status update and in
                // the log message.
                sRefNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"].ToString();

                oTools = new CTools(ref moBaton);

                DsParms = new DataSet();

                // Each MakeParm call appends one named, typed parameter to DsParms; GetSQL later
                // turns the whole set into a statement. A FAILED result ends the method, and the
                // transaction is rolled back.
                if (CSQLManager.MakeParm(ref DsParms, "TRANS_ID",
                    CEnumerator.DBManager.DataTypes.NUMERIC, iTransId.ToString()) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                if (CSQLManager.MakeParm(ref DsParms, "TRANS_REF_NO", CEnumerator.DBManager.DataTypes.VARCHAR,
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"].ToString()) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                if (CSQLManager.MakeParm(ref DsParms, "TRANS_CATEGORY",
                    CEnumerator.DBManager.DataTypes.NUMERIC,
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"].ToString()) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                if (CSQLManager.MakeParm(ref DsParms, "TRANS_TYPE_CODE",
                    CEnumerator.DBManager.DataTypes.VARCHAR,
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"].ToString()) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                if (CSQLManager.MakeParm(ref DsParms, "PROJECT_ID", CEnumerator.DBManager.DataTypes.NUMERIC,
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"].ToString()) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                if (CSQLManager.MakeParm(ref DsParms, "TRANS_DESC", CEnumerator.DBManager.DataTypes.VARCHAR,
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_DESC"].ToString()) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                // The status always starts as CREATEDOPEN; any status the caller sent is not used.
                if (CSQLManager.MakeParm(ref DsParms, "TRANS_STATUS", CEnumerator.DBManager.DataTypes.NUMERIC,
                    ((int)CEnumerator.TransmittalSts.CREATEDOPEN).ToString()) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                // CREATED_BY and LAST_EDITED_BY both take the login name from moBaton, not from
                // the input.
                if (CSQLManager.MakeParm(ref DsParms, "CREATED_BY", CEnumerator.DBManager.DataTypes.VARCHAR,
                    moBaton.msLoginName) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                // Falls back to the current time when CREATED_ON is null or equals
                // DateTime.MinValue. The comparison is on strings, so it matches only when the
                // input's text equals DateTime.MinValue formatted in the current culture.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"] == DBNull.Value ||
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"].ToString() == DateTime.MinValue.ToString())
                {

                    if (CSQLManager.MakeParm(ref DsParms, "CREATED_ON",
                    CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.ACCURATED,
                    false, CEnumerator.Utilities.CustomDateFormat.DEFAULT)) == CEnumerator.ReturnCode.FAILED)
                    {
                        return rCode;
                    }
                }
                else
                {
                    if (CSQLManager.MakeParm(ref DsParms, "CREATED_ON",
                    CEnumerator.DBManager.DataTypes.DATETIME,
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"].ToString()) == CEnumerator.ReturnCode.FAILED)
                    {
                        return rCode;
                    }
                }

                // SERVER_ID comes from moBaton rather than from the input.
                if (CSQLManager.MakeParm(ref DsParms, "SERVER_ID", CEnumerator.DBManager.DataTypes.NUMERIC,
                    moBaton.iServerId.ToString()) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                if (CSQLManager.MakeParm(ref DsParms, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.VARCHAR,
                    moBaton.msLoginName) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                // LAST_EDITED_ON and CREATED_ON_SYS always take the current time, even when the
                // caller supplied CREATED_ON.
                if (CSQLManager.MakeParm(ref DsParms, "LAST_EDITED_ON",
                    CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.ACCURATED,
                    false, CEnumerator.Utilities.CustomDateFormat.DEFAULT)) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                if (CSQLManager.MakeParm(ref DsParms, "CREATED_ON_SYS",
                                      CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.ACCURATED,
                                      false, CEnumerator.Utilities.CustomDateFormat.DEFAULT)) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                if (CSQLManager.MakeParm(ref DsParms, "LCS_CODE",
                                        CEnumerator.DBManager.DataTypes.VARCHAR,
                                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString()) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                // The parameter REPORT_FILE_ID is filled from the input column
                // TRANS_REPORT_FILE_ID; the two names differ.
                if (CSQLManager.MakeParm(ref DsParms, "REPORT_FILE_ID",
                    CEnumerator.DBManager.DataTypes.NUMERIC,
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REPORT_FILE_ID"].ToString())
                    == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                if (CSQLManager.MakeParm(ref DsParms, "REMARKS",
                                        CEnumerator.DBManager.DataTypes.VARCHAR,
                                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString())
                                        == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                if (CSQLManager.MakeParm(ref DsParms, "DISTRIBUTION_LIST_ID",
                                    CEnumerator.DBManager.DataTypes.NUMERIC,
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISTRIBUTION_LIST_ID"].ToString()) == CEnumerator.ReturnCode.FAILED)
                {
                    return rCode;
                }

                if (CSQLManager.MakeParm(ref DsParms, "XCHANGE_CODE", CEnumerator.DBManager.DataTypes.VARCHAR,
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_CODE"].ToString()) == CEnumerator.ReturnCode.FAILED)
                {
                    return CEnumerator.ReturnCode.FAILED;
                }
                // TRANSMIT_OLD_REVISION and IS_LEGACY are optional. They become parameters only
                // when the column exists and its value is not blank after trimming.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TRANSMIT_OLD_REVISION") && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANSMIT_OLD_REVISION"].ToString().Trim()).Length > 0)
                {
                    if (CSQLManager.MakeParm(ref DsParms, "TRANSMIT_OLD_REVISION", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANSMIT_OLD_REVISION"].ToString()) == CEnumerator.ReturnCode.FAILED)
                    {
                        return CEnumerator.ReturnCode.FAILED;
                    }
                }

                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY") && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_LEGACY"].ToString().Trim()).Length > 0)
                {
                    if (CSQLManager.MakeParm(ref DsParms, "IS_LEGACY", CEnumerator.DBManager.DataTypes.NUMERIC, oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_LEGACY"].ToString()) == CEnumerator.ReturnCode.FAILED)
                    {
                        return CEnumerator.ReturnCode.FAILED;
                    }
                }

                arrSql = new List<string>();
                // The header insert is only built here. It runs later in the same ExecuteSQL batch
                // as the recipients and query 1011, so the header comes first in that batch.
                arrSql.Add(CSQLManager.GetSQL("TRANSMITTAL_MST", DsParms));

                //Include To/CC/DL Details
                for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Count; i++)
                {
                    // Each recipient gets a fresh parameter set, because MakeParm appends to
                    // whatever DsParms already holds.
                    DsParms = new DataSet();

                    if (CSQLManager.MakeParm(ref DsParms, "TRANS_ID",
                                        CEnumerator.DBManager.DataTypes.NUMERIC, iTransId.ToString()) == CEnumerator.ReturnCode.FAILED)
                    {
                        return rCode;
                    }

                    if (CSQLManager.MakeParm(ref DsParms, "USER_ID", CEnumerator.DBManager.DataTypes.VARCHAR,
                            oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]["LOGIN_NAME"].ToString()) == CEnumerator.ReturnCode.FAILED)
                    {
                        return rCode;
                    }

                    if (CSQLManager.MakeParm(ref DsParms, "TO_CC_DL", CEnumerator.DBManager.DataTypes.NUMERIC,
                            oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]["USER_CATEGORY"].ToString()) == CEnumerator.ReturnCode.FAILED)
                    {
                        return rCode;
                    }

                    if (CSQLManager.MakeParm(ref DsParms, "NO_OF_COPIES", CEnumerator.DBManager.DataTypes.NUMERIC,
                            oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows[i]["NO_OF_COPIES"].ToString()) == CEnumerator.ReturnCode.FAILED)
                    {
                        return rCode;
                    }

                    // SL_NO is the running counter. With three recipient rows, they get SL_NO 1, 2
                    // and 3 in table order.
                    if (CSQLManager.MakeParm(ref DsParms, "SL_NO", CEnumerator.DBManager.DataTypes.NUMERIC,
                                            iTransCategory.ToString()) == CEnumerator.ReturnCode.FAILED)
                    {
                        return rCode;
                    }

                    arrSql.Add(CSQLManager.GetSQL("TRANS_TO_CC_DL_DET", DsParms));

                    iTransCategory++;
                }

                // Looks up TEMPLATE_ID in NGEN_NUMBER_DETAILS using the reference number and the
                // transmittal object type.
                DsParms = new DataSet();

                if (CSQLManager.MakeParm(ref DsParms, "GEN_NO",
                                       CEnumerator.DBManager.DataTypes.VARCHAR, sRefNo) == CEnumerator.ReturnCode.FAILED)
                {
                    return CEnumerator.ReturnCode.FAILED;
                }

                if (CSQLManager.MakeParm(ref DsParms, "OBJECT_TYPE",
                    CEnumerator.DBManager.DataTypes.NUMERIC, ((int)CEnumerator.NumberGenerator.Identifiers.TRANSMITTAL).ToString())
                    == CEnumerator.ReturnCode.FAILED)
                {
                    return CEnumerator.ReturnCode.FAILED;
                }

                // The result of this lookup is not checked. If nothing is assigned, iCustomObjID
                // keeps its earlier value of -1 when it is passed to query 1011.
                oDBManager.GetFieldValue<int>("NGEN_NUMBER_DETAILS", "TEMPLATE_ID", ref iCustomObjID, DsParms);

                DsParms = new DataSet();

                // This parameter set feeds the SET statement that GetSetStatement builds with the
                // client time zone.
                if (CSQLManager.MakeParm(ref DsParms,
                                    "LAST_GENERATED_NO", CEnumerator.DBManager.DataTypes.VARCHAR,
                                    sRefNo) == CEnumerator.ReturnCode.FAILED)
                {
                    return CEnumerator.ReturnCode.FAILED;
                }

                // Query 1011 takes its arguments by position: the SET statement, project id,
                // transmittal type code and template id, so this order must match the query.
                arrPROJECT_ID = new List<string>();
                arrPROJECT_ID.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, DsParms));
                arrPROJECT_ID.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"].ToString());
                arrPROJECT_ID.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"].ToString());
                arrPROJECT_ID.Add(iCustomObjID.ToString());


                arrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 1011, arrPROJECT_ID));

                // Runs the header insert, the recipient inserts and query 1011 as one batch within
                // the open transaction.
                if (oDBManager.ExecuteSQL(arrSql) == CEnumerator.ReturnCode.FAILED)
                {
                    return CEnumerator.ReturnCode.FAILED;
                }

                // Marks the reference number as used by this transmittal id. This must follow the
                // header batch because the id has to exist first.
                if (oCNumberGenerator.UpdateNumberGenerationStatus(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"].ToString(), (int)CEnumerator.NumberGenerator.Identifiers.TRANSMITTAL, iTransId, true)
                    == CEnumerator.ReturnCode.FAILED)
                {
                    return CEnumerator.ReturnCode.FAILED;
                }


                // The new id is written back into the caller's INPUT_MAIN. If a TRANS_ID column
                // already exists, Columns.Add throws DuplicateNameException, the catch handles it
                // and the transaction is rolled back.
                dcol = new DataColumn("TRANS_ID", typeof(System.Int32));

                oDsInput.Tables["INPUT_MAIN"].Columns.Add(dcol);

                oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"] = iTransId;

                // Marks the caller's rows as unchanged, so the added column value is not reported
                // as a pending change.
                oDsInput.AcceptChanges();

                // Set once the header batch has run. From here on, finally logs the creation if
                // the transaction is committed.
                sLogMsg = @" Transmittal " + "'" + sRefNo + "'" + @" has been created. ";

                //Save TransDocs
                if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Rows.Count > 0)
                {
                    DsSaveTransDocsInput = new DataSet();
                    // Builds input in the schema AttachTransmittalDocs expects, adding IS_LEGACY
                    // when the caller's input has it but the schema lacks it.
                    DsSaveTransDocsInput = GetSchemaAttachTransmittalDocs();
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY") && !DsSaveTransDocsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                    {
                        DsSaveTransDocsInput.Tables["INPUT_MAIN"].Columns.Add("IS_LEGACY", typeof(System.Int32));
                    }
                    // The single INPUT_MAIN row carries the process id, the new transmittal id
                    // and, when present, the IS_LEGACY value.
                    dataSetParamRow = DsSaveTransDocsInput.Tables["INPUT_MAIN"].NewRow();
                    dataSetParamRow["PROCESS_ID"] = iProcessId;
                    dataSetParamRow["TRANS_ID"] = iTransId;
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                    {
                        dataSetParamRow["IS_LEGACY"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_LEGACY"].ToString();
                    }
                    DsSaveTransDocsInput.Tables["INPUT_MAIN"].Rows.Add(dataSetParamRow);
                    DsSaveTransDocsInput.AcceptChanges();
                    // Merge copies the caller's document rows into INPUT_TRANS_DOC_DETAILS,
                    // matching columns by name.
                    DsSaveTransDocsInput.Tables["INPUT_TRANS_DOC_DETAILS"].Merge(oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"]);

                    // When attachment fails, any PROCESS_DETAILS rows it produced are handed back
                    // in the caller's DataSet before FAILED is returned.
                    if (AttachTransmittalDocs(DsSaveTransDocsInput) == CEnumerator.ReturnCode.FAILED)
                    {
                        if (DsSaveTransDocsInput.Tables.Contains("PROCESS_DETAILS") && DsSaveTransDocsInput.Tables["PROCESS_DETAILS"].Rows.Count > 0)
                        {
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(DsSaveTransDocsInput.Tables["PROCESS_DETAILS"]);
                            }
                            else
                            {
                                dtTransDet = new DataTable();

                                // A copy is added because a DataTable that already belongs to one
                                // DataSet cannot be added to another.
                                dtTransDet = DsSaveTransDocsInput.Tables["PROCESS_DETAILS"].Copy();

                                oDsInput.Tables.Add(dtTransDet);
                            }
                        }
                        return CEnumerator.ReturnCode.FAILED;
                    }
                }

                //Save Trasmittal Attachments
                if (oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows.Count > 0)
                {
                    // Rejects duplicate FILE_IDs by comparing the row count with the count of
                    // distinct FILE_IDs. With files 5, 5 and 7 there are three rows but two
                    // distinct ids, so message 66 is raised and nothing is inserted.
                    if (oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows.Count > (new DataView(oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"])).ToTable(true, "FILE_ID").Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL,
                            66), "", -1,
                            -1, "", 1,
                            null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED);

                        return CEnumerator.ReturnCode.FAILED;
                    }

                    // arrSql is replaced here, so the header batch already executed is not run
                    // again.
                    arrSql = new List<string>();
                    for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows.Count; i++)
                    {
                        DsParms = new DataSet();

                        if (CSQLManager.MakeParm(ref DsParms, "TRANS_ID",
                            CEnumerator.DBManager.DataTypes.NUMERIC,
                            iTransId.ToString()) == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }

                        if (CSQLManager.MakeParm(ref DsParms, "FILE_ID",
                            CEnumerator.DBManager.DataTypes.NUMERIC,
                            oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows[i]["FILE_ID"].ToString()) == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }

                        if (CSQLManager.MakeParm(ref DsParms, "DESCRIPTION", CEnumerator.DBManager.DataTypes.VARCHAR,
                            oDsInput.Tables["INPUT_TRANS_ATTACHMENTS_ADD"].Rows[i]["DESCRIPTION"].ToString()) == CEnumerator.ReturnCode.FAILED)
                        {
                            return CEnumerator.ReturnCode.FAILED;
                        }

                        // ATTACHED_BY is the numeric user id from moBaton, whereas CREATED_BY is
                        // the login name.
                        if (CSQLManager.MakeParm(ref DsParms, "ATTACHED_BY", CEnumerator.DBManager.DataTypes.NUMERIC,
                            moBaton.iUserId.ToString()) == CEnumerator.ReturnCode.FAILED)
                        {
                            return CEnumerator.ReturnCode.FAILED;
                        }

                        if (CSQLManager.MakeParm(ref DsParms, "ATTACHED_ON",
                            CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.ACCURATED,
                            false, CEnumerator.Utilities.CustomDateFormat.DEFAULT)) == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }

                        arrSql.Add(CSQLManager.GetSQL("TRANSMITTAL_ATTACHMENT", DsParms));
                    }

                    if (arrSql.Count > 0)
                    {
                        // All attachment inserts run in one call inside the transaction; a failure
                        // rolls back the header too.
                        if (oDBManager.ExecuteSQL(arrSql) == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }
                    };
                }

                //Save Distribution Options
                if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows.Count > 0)
                {
                    // Each distribution option row becomes one insert keyed by the new transmittal
                    // id and the header's type code.
                    arrSql = new List<string>();
                    for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows.Count; i++)
                    {
                        DsParms = new DataSet();

                        if (CSQLManager.MakeParm(ref DsParms, "TRANS_ID",
                            CEnumerator.DBManager.DataTypes.NUMERIC,
                            iTransId.ToString()) == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }

                        // The type code is repeated from the header row for every option row.
                        if (CSQLManager.MakeParm(ref DsParms, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.VARCHAR,
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"].ToString()) == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }

                        if (CSQLManager.MakeParm(ref DsParms, "DOC_TYPE",
                            CEnumerator.DBManager.DataTypes.NUMERIC,
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows[i]["DOC_TYPE"].ToString())
                            == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }

                        if (CSQLManager.MakeParm(ref DsParms, "NEED_REF_DOC", CEnumerator.DBManager.DataTypes.NUMERIC,
                                oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_ADD"].Rows[i]["NEED_REF_DOC"].ToString()) == CEnumerator.ReturnCode.FAILED)
                        {
                            return CEnumerator.ReturnCode.FAILED;
                        }

                        arrSql.Add(CSQLManager.GetSQL("DISTRIBUTION_OPTION_TRANSMITTAL", DsParms));
                    }

                    if (arrSql.Count > 0)
                    {
                        if (oDBManager.ExecuteSQL(arrSql) == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }
                    };
                }

                //Save Distribution Options Files
                if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count > 0)
                {
                    arrSql = new List<string>();

                    for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Count; i++)
                    {
                        DsParms = new DataSet();

                        // Each option-file row draws its own id from GetNextId, so n rows consume
                        // n ids.
                        if (CSQLManager.MakeParm(ref DsParms, "TRANSMITTAL_DISTRIBUTION_OPTION_FILES_ID",
                            CEnumerator.DBManager.DataTypes.NUMERIC,
                            GetNextId(CEnumerator.Transmittal.Identifiers.TRANSMITTAL_DST_OPTION_FILES, 1).ToString()) == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }

                        if (CSQLManager.MakeParm(ref DsParms, "TRANS_ID",
                            CEnumerator.DBManager.DataTypes.NUMERIC,
                            iTransId.ToString()) == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }

                        if (CSQLManager.MakeParm(ref DsParms, "DOC_TYPE",
                            CEnumerator.DBManager.DataTypes.NUMERIC,
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["DOC_TYPE"].ToString())
                            == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }

                        // IDOC_ID and FILE_ID are added only when the value is non-null and
                        // non-empty, so a row can carry either, both or neither.
                        if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["IDOC_ID"] != DBNull.Value &&
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["IDOC_ID"].ToString().Length > 0)
                        {
                            if (CSQLManager.MakeParm(ref DsParms, "IDOC_ID",
                                CEnumerator.DBManager.DataTypes.NUMERIC,
                                oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["IDOC_ID"].ToString())
                                == CEnumerator.ReturnCode.FAILED)
                            {
                                return rCode;
                            }
                        }

                        if (oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["FILE_ID"] != DBNull.Value &&
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["FILE_ID"].ToString().Length > 0)
                        {
                            if (CSQLManager.MakeParm(ref DsParms, "FILE_ID",
                                CEnumerator.DBManager.DataTypes.NUMERIC,
                                oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["FILE_ID"].ToString())
                                == CEnumerator.ReturnCode.FAILED)
                            {
                                return rCode;
                            }
                        }

                        if (CSQLManager.MakeParm(ref DsParms, "IS_CHECKED",
                            CEnumerator.DBManager.DataTypes.NUMERIC,
                            oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["IS_CHECKED"].ToString())
                            == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }

                        if (CSQLManager.MakeParm(ref DsParms, "REMARKS", CEnumerator.DBManager.DataTypes.VARCHAR,
                                oDsInput.Tables["INPUT_TRANS_DISTRIBUTION_OPTION_FILES_ADD"].Rows[i]["REMARKS"].ToString()) == CEnumerator.ReturnCode.FAILED)
                        {
                            return CEnumerator.ReturnCode.FAILED;
                        }

                        arrSql.Add(CSQLManager.GetSQL("TRANSMITTAL_DISTRIBUTION_OPTION_FILES", DsParms));
                    }

                    if (arrSql.Count > 0)
                    {
                        // Runs all option-file inserts together; a failure returns FAILED and
                        // leads to rollback.
                        if (oDBManager.ExecuteSQL(arrSql) == CEnumerator.ReturnCode.FAILED)
                        {
                            return rCode;
                        }
                    };
                }

                #region Transmittal Custom Property SET UP
                // Custom properties are saved only when TRANS_CUSTOM_PROPERTY exists and has rows.
                if (oDsInput.Tables.Contains("TRANS_CUSTOM_PROPERTY")
                 && oDsInput.Tables.Contains("TRANS_CUSTOM_PROPERTY")
                 && oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    _oCCustomProperties = new CCustomProperties(ref moBaton);
                    DsSaveCustomProperties = _oCCustomProperties.GetSchemaSaveCustomProperties();
                    dataTableCustomPropRows = null;

                    // Takes OBJECT_ID from the first property row. A non-numeric value gives 0,
                    // which then filters out rows that carry a real id.
                    int.TryParse(oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows[0]["OBJECT_ID"].ToString(), out iCustomObjID);
                    // The filter is built as text, for example "OBJECT_TYPE = <transmittal
                    // subscription value> AND OBJECT_ID = 12", and keeps only the rows for that
                    // object.
                    dataTableCustomPropRows = oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].
                        Select("OBJECT_TYPE = " + (int)CEnumerator.SubscriptionObjects.TRANSMITTAL + " AND OBJECT_ID = " + iCustomObjID);

                    if (dataTableCustomPropRows != null && dataTableCustomPropRows.Length > 0)
                    {
                        DsCustomProperty = new DataSet();
                        // Merging the selected rows into an empty DataSet creates one table
                        // holding them, which the loop below reads as Tables[0].
                        DsCustomProperty.Merge(dataTableCustomPropRows);

                        dataSetCustomPropRow = null;

                        // The properties are saved against the new transmittal id with revision 0.
                        // OBJECT_TYPE uses the Objects enum here, whereas the filter above uses
                        // SubscriptionObjects.
                        dataSetCustomPropRow = DsSaveCustomProperties.Tables["INPUT_MAIN"].NewRow();
                        dataSetCustomPropRow["PROCESS_ID"] = 1;
                        dataSetCustomPropRow["OBJECT_ID"] = iTransId;
                        dataSetCustomPropRow["OBJECT_TYPE"] = (int)CEnumerator.Objects.TRANSMITTAL;
                        dataSetCustomPropRow["OBJECT_REV_NO"] = 0;

                        DsSaveCustomProperties.Tables["INPUT_MAIN"].Rows.Add(dataSetCustomPropRow);

                        // Copies only CHAR_FIELD, CHAR_VALUE and LOV_ID from each selected row.
                        for (int iLoop = 0; iLoop < DsCustomProperty.Tables[0].Rows.Count; iLoop++)
                        {
                            dataSetCustomPropRow = null;
                            dataSetCustomPropRow = DsSaveCustomProperties.Tables["INPUT_PROPERTIES"].NewRow();

                            dataSetCustomPropRow["PROCESS_ID"] = 1;
                            dataSetCustomPropRow["CHAR_FIELD"] = DsCustomProperty.Tables[0].Rows[iLoop]["CHAR_FIELD"];
                            dataSetCustomPropRow["CHAR_VALUE"] = DsCustomProperty.Tables[0].Rows[iLoop]["CHAR_VALUE"];
                            dataSetCustomPropRow["LOV_ID"] = DsCustomProperty.Tables[0].Rows[iLoop]["LOV_ID"];

                            DsSaveCustomProperties.Tables["INPUT_PROPERTIES"].Rows.Add(dataSetCustomPropRow);
                        }

                        DsSaveCustomProperties.AcceptChanges();

                        // Any result other than SUCCESS fails the whole creation.
                        if (_oCCustomProperties.SaveCustomProperties(ref DsSaveCustomProperties) !=
                            CEnumerator.ReturnCode.SUCCESS)
                        {
                            rCode = CEnumerator.ReturnCode.FAILED;
                            return rCode;
                        }
                    }
                }
                #endregion

                arrSql = new List<string>();
                arrSQLs = new List<string>();
                arrSql.Add(iTransId.ToString());
                // Query 26 of the RADAR module is given the transmittal id and is expected to
                // return a PACKAGE_ID for a linked package.
                arrSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.RADAR, 26, arrSql));

                //Get Result
                DsParms = new DataSet();
                DsParms = oDBManager.GetData(arrSQLs, false);

                // The package update is skipped when the query returns no rows.
                if (DsParms != null && DsParms.Tables.Count > 0 && DsParms.Tables[0].Rows.Count > 0)
                {
                    if (oCPackage == null)
                    {
                        oCPackage = new CPackage(ref moBaton);
                    }

                    // A non-numeric PACKAGE_ID gives 0, which is then passed to query 1002.
                    int.TryParse(DsParms.Tables[0].Rows[0]["PACKAGE_ID"].ToString(), out iPackageId);

                    DsParms = new DataSet();
                    if (oTools == null)
                    {
                        oTools = new CTools(ref moBaton);
                    }


                    // The return codes of these MakeParm calls are not checked. A failed
                    // ExecuteSQL call below ends the method with FAILED.
                    CSQLManager.MakeParm(ref DsParms, "LAST_EDITED_BY",
                        CEnumerator.DBManager.DataTypes.VARCHAR,
                        moBaton.msLoginName);

                    CSQLManager.MakeParm(ref DsParms, "LAST_EDITED_ON",
                    CEnumerator.DBManager.DataTypes.DATETIME,
                    oTools.GetDate(CEnumerator.TimeAccuracy.ACCURATED, true,
                    CEnumerator.Utilities.CustomDateFormat.DEFAULT));

                    CSQLManager.MakeParm(ref DsParms, "TRANS_ID",
                    CEnumerator.DBManager.DataTypes.NUMERIC, iTransId.ToString());

                    arrPROJECT_ID = new List<string>();
                    arrSql = new List<string>();

                    // Query 1002 takes the SET statement built from the edit user, edit time and
                    // transmittal id, followed by the package id, in that order.
                    arrPROJECT_ID.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, DsParms));
                    arrPROJECT_ID.Add(iPackageId.ToString());

                    arrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.RADAR,
                        1002, arrPROJECT_ID));

                    // A failure here rolls back everything saved so far.
                    if (oDBManager.ExecuteSQL(arrSql) == CEnumerator.ReturnCode.FAILED)
                    {
                        return rCode;
                    }
                }

                // Address-book maintenance runs only when recipients were supplied.
                if (oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"] != null && oDsInput.Tables["INPUT_TRANS_MAIL_DETAILS_ADD"].Rows.Count > 0)
                {
                    arrSql = new List<string>();
                    arrPROJECT_ID = new List<string>();
                    arrPROJECT_ID.Add(iTransId.ToString());
                    arrPROJECT_ID.Add(moBaton.msLoginName.ToString());


                    // Query 81 receives the transmittal id and the login name and is wrapped by
                    // MakeDistinct; its rows are read for EMAIL_ADDRESS.
                    arrSql.Add(CSQLManager.MakeDistinct(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, 81, arrPROJECT_ID), 0));
                    DsParms = oDBManager.GetData(arrSql, false);

                    if (DsParms != null && DsParms.Tables.Count > 0 && DsParms.Tables[0].Rows.Count > 0)
                    {
                        DataSet DsManageAddressBook;
                        DsManageAddressBook = new DataSet();
                        oCUtility = new CUtility(ref moBaton);
                        // The address-book input gets IS_LEGACY when the caller's INPUT_MAIN has
                        // it but the schema lacks it.
                        DsManageAddressBook = oCUtility.GetSchemaManageAddressBook();

                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY") && !DsManageAddressBook.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                        {
                            DsManageAddressBook.Tables["INPUT_MAIN"].Columns.Add("IS_LEGACY", typeof(System.Int32));
                        }
                        // The main row names the current user as the owner (OBJECT_TYPE USERS,
                        // OBJECT_ID login name) under the transmittal routing sub type.
                        DataRow Drow = DsManageAddressBook.Tables["INPUT_MAIN"].NewRow();
                        Drow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                        Drow["OBJECT_TYPE"] = ((int)CEnumerator.Objects.USERS).ToString();
                        Drow["OBJECT_ID"] = moBaton.msLoginName;
                        Drow["OBJECT_SUB_TYPE"] = ((int)CEnumerator.Transmittal.ToCCDistributionList.TRANSMITTALTROUTING).ToString();
                        if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY") && DsManageAddressBook.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                        {
                            Drow["IS_LEGACY"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_LEGACY"].ToString();
                        }
                        DsManageAddressBook.Tables["INPUT_MAIN"].Rows.Add(Drow);

                        for (int i = 0; i < DsParms.Tables[0].Rows.Count; i++)
                        {
                            sMailNodeEmail = "";
                            sCompany = "";

                            // GetEmailName splits an address into a display name and a company.
                            // Addresses for which it does not return SUCCESS are left out of the
                            // address book.
                            if (oCUtility.GetEmailName(DsParms.Tables[0].Rows[i]["EMAIL_ADDRESS"].ToString(), ref sMailNodeEmail, ref sCompany)
                                == CEnumerator.ReturnCode.SUCCESS)
                            {
                                Drow = DsManageAddressBook.Tables["INPUT_ADD_EMAIL_ADDRESS"].NewRow();
                                Drow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();

                                // The email, name and company columns are set only when a value
                                // exists, so empty parts stay unset in the row.
                                if (DsParms.Tables[0].Rows[i]["EMAIL_ADDRESS"] != DBNull.Value)
                                {
                                    Drow["EMAIL_ADDRESS"] = DsParms.Tables[0].Rows[i]["EMAIL_ADDRESS"].ToString();
                                }

                                if (sMailNodeEmail.Length > 0)
                                {
                                    Drow["EMAIL_NAME"] = sMailNodeEmail;
                                }

                                if (sCompany.Length > 0)
                                {
                                    Drow["COMPANY"] = sCompany;
                                }

                                DsManageAddressBook.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Add(Drow);
                            }
                        }

                        if (DsManageAddressBook.Tables["INPUT_ADD_EMAIL_ADDRESS"].Rows.Count > 0)
                        {
                            // The result of ManageAddressBook is not checked, so a failure here
                            // does not stop the transmittal from being created.
                            oCUtility.ManageAddressBook(ref DsManageAddressBook);
                        }
                    }
                }

                // The creator is recorded with ORIGINATOR access. This is the last step, and its
                // failure rolls back everything.
                if (CreateTransmitalUserOriginAccess(iTransId, (int)CEnumerator.Transmittal.TransmittalOriginAccess.ORIGINATOR) == CEnumerator.ReturnCode.FAILED)
                {
                    rCode = CEnumerator.ReturnCode.FAILED;
                    return rCode;
                }
                // This is the only assignment of SUCCESS, which makes finally commit.
                rCode = CEnumerator.ReturnCode.SUCCESS;
                return rCode;

            }
            catch (Exception ex)
            {
                // The exception text becomes an argument of message 1. rCode is still FAILED here,
                // so finally rolls back if a transaction was opened.
                dynamic oList = new List<string>();
                oList.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, oList), "",
                    -1, -1, "",
                    1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILED);
            }
            finally
            {
                if (rCode == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (rc == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // rc is reset before the commit so that finally attempts the commit or
                        // rollback at most once.
                        rc = CEnumerator.ReturnCode.FAILED;

                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) !=
                            CEnumerator.ReturnCode.SUCCESS)
                        {
                            // A failed commit is logged through oTools. rCode becomes FAILED, so
                            // the creation log below is skipped.
                            oTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" +
                                " Transaction Commit Failed", null);
                            rCode = CEnumerator.ReturnCode.FAILED;
                        }
                    }
                }
                else
                {
                    if (rc == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // Reset before the rollback attempt for the same reason as on the commit
                        // path.
                        rc = CEnumerator.ReturnCode.FAILED;

                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK)
                            != CEnumerator.ReturnCode.SUCCESS)
                        {
                            // A failed rollback is logged. rCode was already not SUCCESS on this
                            // path, so no creation log follows.
                            oTools.TransactionErrorLogger("Method Name : CreateTransmittal" +
                                "\t" + " Transaction Rollback Failed", null);
                            rCode = CEnumerator.ReturnCode.FAILED;
                        }
                    }
                }

                // The log is written when the header batch was reached and the transaction
                // was committed.
                if (sLogMsg.Length > 0 && rCode == CEnumerator.ReturnCode.SUCCESS)
                {
                    LogOperation(CEnumerator.LogOperations.CREATE_TRANSMITTAL, iTransId, sLogMsg);
                }

                // Closes the diagnosis opened at entry; it runs after commit or rollback and after
                // the creation log.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);

                // The references are only set to null here; no Dispose call is made on any of
                // these objects.
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oCNumberGenerator = null;
                _oCCustomProperties = null;

                DsParms = null;
                DsCustomProperty = null;
                DsSaveTransDocsInput = null;
                DsSaveCustomProperties = null;
                dataSetParamRow = null;
                dataTableCustomPropRows = null;
                dataSetCustomPropRow = null;
                arrSql = null;
                dcol = null;

                arrSql = null;
                arrPROJECT_ID = null;
                arrSQLs = null;
                oCPackage = null;
                DsParms = null;
                dtTransDet = null;

                oCUtility = null;
            }

            // Reached only after the catch block, because every path through the try block
            // returns. rCode is FAILED here.
            return rCode;
        }
    }
}
