/*
 * Builds empty input DataSets that describe the tables and columns each submittal operation
 * accepts: create, update, remove, attach, update and detach files, submit, complete and register
 * files. Every method follows the same pattern. It logs an entry diagnosis, builds each DataTable
 * with CTools.AddInputDataColumn, keys INPUT_MAIN on PROCESS_ID, and logs the exit diagnosis in a
 * finally block. The create and update schemas reuse the file schemas by cloning single tables out
 * of GetSchemaAttachSubmittalFiles, GetSchemaUpdateSubmittalFiles and
 * GetSchemaDetachSubmittalFiles. The register schema merges in renamed tables from CDocument.
 * Every helper receives moBaton by ref, so all of them share that one object.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Xml.Linq;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CSubmittal
    {
        #region Input Schema Methods
        /// <summary>
        /// Returns four tables: INPUT_MAIN, INPUT_SUBMITTAL_RECIPIENTS_ADD,
        /// INPUT_SUBMITTAL_FILES_ADD (cloned from the attach schema) and SUBMITTAL_CUSTOM_PROPERTY.
        /// Unlike the other main tables here, INPUT_MAIN has no SUBMITTAL_ID column, and ORDER_ID
        /// is declared BigInt.
        /// </summary>
        private DataSet GetSchemaCreateSubmittal()
        {
            CTools ctl;
            CDiagnostics wDiag = new CDiagnostics(ref moBaton);
            DataSet inputDS = new DataSet();
            DataTable dt = null;
            DataSet docFilesDS;

            try
            {
                // The entry diagnosis pairs with the exit diagnosis in the finally block, so the
                // exit is logged even when building a table throws.
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionEntryPoint);

                ctl = new CTools(ref moBaton);

                #region Section for INPUT_MAIN

                dt = new DataTable();
                dt.TableName = "INPUT_MAIN";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_REF_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_DESC", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, true);
                ctl.AddInputDataColumn(ref dt, "EXT_AGENCY_TRN_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "REPORT_FILE_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "REPORT_FILE_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);

                inputDS.Tables.Add(dt);

                // The key is set only after the table is in the DataSet, because the columns are
                // looked up through inputDS by name. A primary key makes PROCESS_ID unique and
                // non-null, so a second INPUT_MAIN row with the same PROCESS_ID raises a
                // ConstraintException.
                inputDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]
                    {
                        inputDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
                // Clears the reference so that the next section starts from a fresh table instead
                // of reusing this one.
                dt = null;

                #endregion

                #region Section for INPUT_SUBMITTAL_RECIPIENTS_ADD
                // No primary key is set on this table, so any number of recipient rows, duplicates
                // included, may share one PROCESS_ID.
                dt = new DataTable();
                dt.TableName = "INPUT_SUBMITTAL_RECIPIENTS_ADD";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer);
                ctl.AddInputDataColumn(ref dt, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, false);
                // RECIPIENT_TYPE is passed "0" as its sDefaultValue, so rows added without it
                // carry that value.
                ctl.AddInputDataColumn(ref dt, "RECIPIENT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, false, sDefaultValue: "0");
                
                inputDS.Tables.Add(dt);
                #endregion

                #region Section for INPUT_SUBMITTAL_FILES_ADD
                docFilesDS = new DataSet();
                // The file-add schema is taken from GetSchemaAttachSubmittalFiles so that both
                // operations keep identical columns and keys. The DataSet created on the previous
                // line is simply replaced by the returned one.
                docFilesDS = GetSchemaAttachSubmittalFiles();
                // Only INPUT_SUBMITTAL_FILES_ADD is taken from the returned set; its INPUT_MAIN is
                // skipped because inputDS already has a table of that name. If the returned set
                // lacks INPUT_SUBMITTAL_FILES_ADD, the name lookup yields null and Clone throws.
                if (docFilesDS != null && docFilesDS.Tables.Count > 0)
                {
                    dt = null;
                    dt = new DataTable();
                    // Clone copies the columns and the PROCESS_ID plus FILE_URL primary key
                    // without rows. It gives a table that belongs to no DataSet, which is needed
                    // because a table already owned by docFilesDS cannot be added to inputDS.
                    dt = docFilesDS.Tables["INPUT_SUBMITTAL_FILES_ADD"].Clone();
                    inputDS.Tables.Add(dt);
                }
                #endregion

                #region Section for SUBMITTAL_CUSTOM_PROPERTY

                // Custom properties have no primary key, so several CHAR_FIELD rows per PROCESS_ID
                // are allowed.
                dt = new DataTable();
                dt.TableName = "SUBMITTAL_CUSTOM_PROPERTY";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "OBJECT_ID");
                ctl.AddInputDataColumn(ref dt, "OBJECT_TYPE");
                ctl.AddInputDataColumn(ref dt, "CHAR_FIELD", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, false);
                ctl.AddInputDataColumn(ref dt, "CHAR_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "LOV_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, true);

                inputDS.Tables.Add(dt);
                dt = null;

                #endregion

            }
            finally
            {
                // Runs on both success and exception; the locals are cleared only as references
                // and nothing is disposed.
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionExitPoint);
                ctl = null;
                wDiag = null;
                dt = null;
                docFilesDS = null;
            }

            // Reached only when the try block completes; an exception propagates after the finally
            // block and no DataSet is returned.
            return inputDS;
        }
        /// <summary>
        /// Extends the create schema with SUBMITTAL_ID and REMOVE_REPORT in INPUT_MAIN. It adds
        /// tables for removing recipients and for updating and detaching files, giving seven tables
        /// in all. ORDER_ID is declared varchar here but BigInt in the create schema, so each
        /// schema must be filled according to its own type.
        /// </summary>
        private DataSet GetSchemaUpdateSubmittal()
        {
            CTools ctl;
            CDiagnostics wDiag = new CDiagnostics(ref moBaton);
            DataSet inputDS = new DataSet();
            DataTable dt = null;
            DataSet docFilesDS;
            DataSet docFilesUpdDS;
            DataSet docFilesDetachDS;

            try
            {
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionEntryPoint);

                ctl = new CTools(ref moBaton);

                #region Section for INPUT_MAIN

                dt = new DataTable();
                dt.TableName = "INPUT_MAIN";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_ID");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_REF_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_DESC", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "EXT_AGENCY_TRN_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "REPORT_FILE_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "REPORT_FILE_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "REMOVE_REPORT", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, true);

                inputDS.Tables.Add(dt);

                inputDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]
                    {
                        inputDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
                dt = null;

                #endregion

                #region Section for INPUT_SUBMITTAL_RECIPIENTS_ADD
                dt = new DataTable();
                dt.TableName = "INPUT_SUBMITTAL_RECIPIENTS_ADD";

                // PROCESS_ID is given an explicit Integer type here, while the remove-recipients
                // table below leaves the type to AddInputDataColumn's default.
                ctl.AddInputDataColumn(ref dt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer);
                ctl.AddInputDataColumn(ref dt, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, false);
                ctl.AddInputDataColumn(ref dt, "RECIPIENT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, false, sDefaultValue: "0");

                inputDS.Tables.Add(dt);
                #endregion

                #region Section for INPUT_SUBMITTAL_RECIPIENTS_REMOVE
                // Clearing dt drops the reference to the add-recipients table, which stays owned
                // by inputDS.
                dt = null;
                dt = new DataTable();
                dt.TableName = "INPUT_SUBMITTAL_RECIPIENTS_REMOVE";

                // As with the add table, there is no primary key, so repeated LOGIN_NAME rows per
                // PROCESS_ID are accepted.
                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, false);
                ctl.AddInputDataColumn(ref dt, "RECIPIENT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, false, sDefaultValue: "0");

                inputDS.Tables.Add(dt);
                #endregion

                #region Section for INPUT_SUBMITTAL_FILES_ADD
                docFilesDS = new DataSet();
                // The same attach schema feeds the create method, so a column change there reaches
                // both create and update.
                docFilesDS = GetSchemaAttachSubmittalFiles();
                if (docFilesDS != null && docFilesDS.Tables.Count > 0)
                {
                    dt = null;
                    dt = new DataTable();
                    // The cloned table keeps the composite key of PROCESS_ID and FILE_URL, so two
                    // file rows with the same URL under one PROCESS_ID are rejected.
                    dt = docFilesDS.Tables["INPUT_SUBMITTAL_FILES_ADD"].Clone();
                    inputDS.Tables.Add(dt);
                }
                #endregion

                #region Section for INPUT_SUBMITTAL_FILES_UPDATE
                docFilesUpdDS = new DataSet();
                // The update-files table comes from GetSchemaUpdateSubmittalFiles; its INPUT_MAIN
                // is ignored for the same name-clash reason as above.
                docFilesUpdDS = GetSchemaUpdateSubmittalFiles();
                if (docFilesUpdDS != null && docFilesUpdDS.Tables.Count > 0)
                {
                    dt = null;
                    dt = new DataTable();
                    // The clone carries the PROCESS_ID plus SUBMITTAL_FILE_ID key, so each file id
                    // can appear once per PROCESS_ID.
                    dt = docFilesUpdDS.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Clone();
                    inputDS.Tables.Add(dt);
                }
                #endregion

                #region Section for INPUT_SUBMITTAL_FILES_DETACH
                docFilesDetachDS = new DataSet();
                // The detach table comes from GetSchemaDetachSubmittalFiles and defines no key, so
                // its clone accepts duplicate SUBMITTAL_FILE_ID rows.
                docFilesDetachDS = GetSchemaDetachSubmittalFiles();
                if (docFilesDetachDS != null && docFilesDetachDS.Tables.Count > 0)
                {
                    dt = null;
                    dt = new DataTable();
                    dt = docFilesDetachDS.Tables["INPUT_SUBMITTAL_FILES_DETACH"].Clone();
                    inputDS.Tables.Add(dt);
                }
                #endregion

                #region Section for SUBMITTAL_CUSTOM_PROPERTY

                // Same custom-property layout as in the create schema; the two definitions must be
                // kept in step by hand.
                dt = new DataTable();
                dt.TableName = "SUBMITTAL_CUSTOM_PROPERTY";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "OBJECT_ID");
                ctl.AddInputDataColumn(ref dt, "OBJECT_TYPE");
                ctl.AddInputDataColumn(ref dt, "CHAR_FIELD", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, false);
                ctl.AddInputDataColumn(ref dt, "CHAR_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "LOV_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, true);

                inputDS.Tables.Add(dt);
                dt = null;

                #endregion

            }
            finally
            {
                // Clears all three helper DataSets; the cloned tables survive because inputDS
                // holds them.
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionExitPoint);
                ctl = null;
                wDiag = null;
                dt = null;
                docFilesDS = null;
                docFilesUpdDS = null;
                docFilesDetachDS = null;
            }

            return inputDS;
        }
        /// <summary>
        /// Returns only INPUT_MAIN, with PROCESS_ID and SUBMITTAL_ID, keyed on PROCESS_ID. ctl is
        /// declared inside the try block, so the finally block does not clear it.
        /// </summary>
        private DataSet GetSchemaRemoveSubmittal()
        {
            CDiagnostics wDiag = new CDiagnostics(ref moBaton);
            DataSet inputDS = new DataSet();
            DataTable dt = null;

            try
            {
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionEntryPoint);
                CTools ctl = new CTools(ref moBaton);

                #region Section for INPUT_MAIN

                dt = new DataTable();
                dt.TableName = "INPUT_MAIN";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_ID");

                inputDS.Tables.Add(dt);

                // With PROCESS_ID as key, rows for several submittals are possible only under
                // distinct PROCESS_ID values.
                inputDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]
                    {
                        inputDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
                #endregion
            }
            finally
            {
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionExitPoint);
                wDiag = null;
                dt = null;
            }
            return inputDS;
        }
        /// <summary>
        /// Returns INPUT_MAIN plus INPUT_SUBMITTAL_FILES_ADD. The create and update schemas also
        /// call it to borrow the second table.
        /// </summary>
        private DataSet GetSchemaAttachSubmittalFiles()
        {
            CTools ctl;
            CDiagnostics wDiag = new CDiagnostics(ref moBaton);
            DataSet inputDS = new DataSet();
            DataTable dt = null;

            try
            {
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionEntryPoint);

                ctl = new CTools(ref moBaton);

                #region Section for INPUT_MAIN
                dt = new DataTable();
                dt.TableName = "INPUT_MAIN";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_ID");

                inputDS.Tables.Add(dt);

                inputDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]
                    {
                        inputDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
                dt = null;
                #endregion

                #region Section for INPUT_SUBMITTAL_FILES_ADD
                dt = new DataTable();
                dt.TableName = "INPUT_SUBMITTAL_FILES_ADD";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                // FILE_URL is passed false for its flag and is also part of the key below, which
                // on its own forces the column to be non-null.
                ctl.AddInputDataColumn(ref dt, "FILE_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, false);
                ctl.AddInputDataColumn(ref dt, "FILE_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, false);
                ctl.AddInputDataColumn(ref dt, "REMARKS", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "SOURCE_LOCATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                // IS_ENCRYPTED is passed "0" as its sDefaultValue, so rows that omit it carry that
                // value.
                ctl.AddInputDataColumn(ref dt, "IS_ENCRYPTED", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, false, sDefaultValue: "0");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_DOC_TYPE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, true);

                inputDS.Tables.Add(dt);


                // Composite key example: rows (1, "a") and (1, "b") are accepted, but a further
                // (1, "a") raises a ConstraintException. The same URL under PROCESS_ID 2 is
                // accepted.
                inputDS.Tables["INPUT_SUBMITTAL_FILES_ADD"].PrimaryKey = new DataColumn[]
                    {
                        inputDS.Tables["INPUT_SUBMITTAL_FILES_ADD"].Columns["PROCESS_ID"],
                        inputDS.Tables["INPUT_SUBMITTAL_FILES_ADD"].Columns["FILE_URL"]
                    };
                #endregion
            }
            finally
            {
                // Exit diagnosis and reference clearing, as in the other builders; the returned
                // DataSet is unaffected.
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionExitPoint);
                ctl = null;
                wDiag = null;
                dt = null;
            }

            return inputDS;
        }
        /// <summary>
        /// Returns INPUT_MAIN plus INPUT_SUBMITTAL_FILES_UPDATE. The update-submittal schema clones
        /// the second table.
        /// </summary>
        private DataSet GetSchemaUpdateSubmittalFiles()
        {
            CTools ctl;
            CDiagnostics wDiag = new CDiagnostics(ref moBaton);
            DataSet inputDS = new DataSet();
            DataTable dt = null;

            try
            {
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionEntryPoint);

                ctl = new CTools(ref moBaton);

                #region Section for INPUT_MAIN
                dt = new DataTable();
                dt.TableName = "INPUT_MAIN";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_ID");

                inputDS.Tables.Add(dt);

                inputDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]
                    {
                        inputDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
                dt = null;
                #endregion

                #region Section for INPUT_SUBMITTAL_FILES_UPDATE
                dt = new DataTable();
                dt.TableName = "INPUT_SUBMITTAL_FILES_UPDATE";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_FILE_ID");
                // Here FILE_URL and FILE_NAME are passed true for the flag that the attach schema
                // passes as false for them, because rows are identified by SUBMITTAL_FILE_ID
                // rather than by URL.
                ctl.AddInputDataColumn(ref dt, "FILE_URL", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "FILE_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "REMARKS", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "SOURCE_LOCATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.varchar, true);
                ctl.AddInputDataColumn(ref dt, "IS_ENCRYPTED", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, false, sDefaultValue: "0");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_DOC_TYPE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, true);

                inputDS.Tables.Add(dt);


                // Keyed on PROCESS_ID plus SUBMITTAL_FILE_ID. For example (1, 10) and (1, 11) are
                // accepted, but a repeated (1, 10) is rejected.
                inputDS.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].PrimaryKey = new DataColumn[]
                    {
                        inputDS.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Columns["PROCESS_ID"],
                        inputDS.Tables["INPUT_SUBMITTAL_FILES_UPDATE"].Columns["SUBMITTAL_FILE_ID"]
                    };
                #endregion
            }
            finally
            {
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionExitPoint);
                ctl = null;
                wDiag = null;
                dt = null;
            }

            return inputDS;
        }
        /// <summary>
        /// Returns INPUT_MAIN plus INPUT_SUBMITTAL_FILES_DETACH, which carries only PROCESS_ID and
        /// SUBMITTAL_FILE_ID.
        /// </summary>
        private DataSet GetSchemaDetachSubmittalFiles()
        {
            CTools ctl;
            CDiagnostics wDiag = new CDiagnostics(ref moBaton);
            DataSet inputDS = new DataSet();
            DataTable dt = null;

            try
            {
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionEntryPoint);

                ctl = new CTools(ref moBaton);

                #region Section for INPUT_MAIN
                dt = new DataTable();
                dt.TableName = "INPUT_MAIN";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_ID");

                inputDS.Tables.Add(dt);

                inputDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]
                    {
                        inputDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
                dt = null;
                #endregion

                #region Section for INPUT_SUBMITTAL_FILES_DETACH
                dt = new DataTable();
                dt.TableName = "INPUT_SUBMITTAL_FILES_DETACH";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_FILE_ID");

                // The detach table gets no primary key, unlike the add and update file tables.
                inputDS.Tables.Add(dt);
                #endregion
            }
            finally
            {
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionExitPoint);
                ctl = null;
                wDiag = null;
                dt = null;
            }

            return inputDS;
        }

        /// <summary>
        /// Same single-table layout as the remove and complete schemas: INPUT_MAIN with PROCESS_ID
        /// and SUBMITTAL_ID, keyed on PROCESS_ID.
        /// </summary>
        private DataSet GetSchemaSubmitSubmittal()
        {
            CDiagnostics wDiag = new CDiagnostics(ref moBaton);
            DataSet inputDS = new DataSet();
            DataTable dt = null;

            try
            {
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionEntryPoint);
                CTools ctl = new CTools(ref moBaton);

                #region Section for INPUT_MAIN

                dt = new DataTable();
                dt.TableName = "INPUT_MAIN";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_ID");

                inputDS.Tables.Add(dt);

                inputDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]
                    {
                        inputDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
                #endregion
            }
            finally
            {
                // The exit diagnosis fires even if table construction throws.
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionExitPoint);
                wDiag = null;
                dt = null;
            }
            return inputDS;
        }

        /// <summary>
        /// Identical in structure to GetSchemaSubmitSubmittal; the two differ only in which
        /// operation requests them.
        /// </summary>
        private DataSet GetSchemaCompleteSubmittal()
        {
            CDiagnostics wDiag = new CDiagnostics(ref moBaton);
            DataSet inputDS = new DataSet();
            DataTable dt = null;

            try
            {
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionEntryPoint);
                CTools ctl = new CTools(ref moBaton);

                #region Section for INPUT_MAIN

                dt = new DataTable();
                dt.TableName = "INPUT_MAIN";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_ID");

                inputDS.Tables.Add(dt);

                inputDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]
                    {
                        inputDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
                #endregion
            }
            finally
            {
                // ctl lives inside the try block here, so only wDiag and dt are cleared.
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionExitPoint);
                wDiag = null;
                dt = null;
            }
            return inputDS;
        }

        /// <summary>
        /// Builds INPUT_MAIN with SUBMITTAL_ID, SUBMITTAL_FILE_ID and FILE_ID. It then merges in
        /// two CDocument schemas whose INPUT_MAIN tables are renamed to INPUT_DOC_DETAILS and
        /// INPUT_REPLACE_FILE_DETAILS.
        /// </summary>
        private DataSet GetSchemaRegisterSubmittalFiles()
        {
            CDiagnostics wDiag = new CDiagnostics(ref moBaton);
            DataSet inputDS = new DataSet();
            DataTable dt = null;
            DataSet nestedDS;

            // Created before the try block and before the entry diagnosis, so a failure in this
            // constructor is not bracketed by the diagnosis calls.
            CDocument objCDocument = new CDocument(ref moBaton);

            try
            {
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionEntryPoint);
                CTools ctl = new CTools(ref moBaton);

                #region Section for INPUT_MAIN

                dt = new DataTable();
                dt.TableName = "INPUT_MAIN";

                ctl.AddInputDataColumn(ref dt, "PROCESS_ID");
                // These id columns are passed true for their flag, unlike the bare PROCESS_ID.
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, true);
                ctl.AddInputDataColumn(ref dt, "SUBMITTAL_FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, true);
                ctl.AddInputDataColumn(ref dt, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.BigInt, true);

                inputDS.Tables.Add(dt);

                inputDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[]
                    {
                        inputDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]
                    };
                #endregion

                #region Section for Nested DS
                nestedDS = new DataSet();
                nestedDS = objCDocument.GetSchemaAddDocument();
                if (nestedDS != null && nestedDS.Tables.Count > 0)
                {
                    // The rename must come before Merge, because Merge matches tables by name.
                    // Without it, the document INPUT_MAIN would be merged into this method's
                    // INPUT_MAIN, and the missing columns would be added to it. Other tables in
                    // the returned set are merged under their own names.
                    nestedDS.Tables["INPUT_MAIN"].TableName = "INPUT_DOC_DETAILS";
                    inputDS.Merge(nestedDS);
                }

                nestedDS = new DataSet();
                // A fresh result is fetched, so the renamed set from GetSchemaAddDocument is not
                // reused.
                nestedDS = objCDocument.GetSchemaReplace();
                if (nestedDS != null && nestedDS.Tables.Count > 0)
                {
                    // Columns.Remove throws if TEMP_FILE_URL is absent, so this line depends on
                    // GetSchemaReplace defining that column in its INPUT_MAIN.
                    nestedDS.Tables["INPUT_MAIN"].Columns.Remove("TEMP_FILE_URL");
                    nestedDS.Tables["INPUT_MAIN"].TableName = "INPUT_REPLACE_FILE_DETAILS";
                    // The merged result now holds INPUT_MAIN, INPUT_DOC_DETAILS and
                    // INPUT_REPLACE_FILE_DETAILS, plus any other tables the CDocument schemas
                    // returned.
                    inputDS.Merge(nestedDS);
                }
                #endregion
            }
            finally
            {
                // objCDocument is cleared together with the diagnostics object; inputDS keeps the
                // merged tables.
                wDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.SearchFunctionExitPoint);
                wDiag = null;
                dt = null;
                nestedDS = null;
                objCDocument = null;
            }
            return inputDS;
        }

        #endregion

    }
}
