/*
 * Builds, checks and applies input DataSets for package document and package update requests. The
 * GetSchema methods return empty table layouts for callers to fill, and GetSchemaUpdatePackage
 * builds part of its layout from the attach and detach schemas. The ValidateData methods run
 * CTools table checks on INPUT_MAIN and one change table, gather the messages locally and merge
 * them into moBaton. AttachPackageDocs reads the package's current version, looks up the revision
 * and version of each document row, builds one statement per row and sends them together to
 * ExecuteSQL. Each method brackets its work with CDiagnostics Begin and End calls. In the attach
 * and validate methods, failures inside the try block come back as GS_INVALID with messages on
 * moBaton rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CPackage
    {
        #region  === Attach Package Documetns ON Duplicate Info Response && Revise Information =======

        //=========================================================================================================================     
        /// <summary>
        /// attaches the documents in the INPUT_PACKAGE_DOC_ADD table to the package at its current version.
        /// </summary>
        /// <param name="oDsInput">DataSet object containing the package and the documents to attach.</param>
        /// <returns>returns a result object</returns>
        //-------------------------------------------------------------------------------------------------------------------------

        private CEnumerator.ReturnCode AttachPackageDocs(ref DataSet oDsInput)
        {
            // Starts as GS_INVALID so that every early return below reports failure; only the
            // final assignment, reached after all statements have run, changes it to GS_VALID.
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.GS_INVALID;

            // The diagnostics calls are paired: Begin at the top of the try and End in the
            // finally, so End also runs on each early return and when an exception is thrown.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = null;

            DataSet oDsSQL = null;
            DataSet oDs = null;

            List<string> oStrParms = null;
            List<string> oSqlList = null;


            // Starts at -1 and is overwritten by the PACKAGE_HDR lookup below; every document row
            // is attached under this single package version.
            int nVersion = -1;

            string stSql = System.String.Empty;

            // Revision and version of the current document row, refreshed on each loop pass from
            // the IDOC lookup.
            int nIntRev;
            int nDocVer;


            try
            {

                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // validate; check for bad input
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // A null input, fewer than two tables, a missing INPUT_MAIN or an empty
                    // INPUT_MAIN all end here with the bad-input message, before any database
                    // work.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, 2));
                    return nRetVal;
                }

                // validate the input tables
                if (ValidateAttachPackageDocs(oDsInput) == CEnumerator.ReturnCode.GS_INVALID)
                {
                    // No message is added at this point; the method returns the GS_INVALID default
                    // when ValidateAttachPackageDocs rejects the input.
                    return nRetVal;
                }

                oDsSQL = new DataSet();
                // Only the first INPUT_MAIN row is read, so one call handles one package; its
                // PACKAGE_ID becomes an equality filter passed as a string.
                CSQLManager.MakeParm(ref oDsSQL, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                int nPackID = System.Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString());

                oDBManager = new CDBManager(ref moBaton);

                // Reads VERSION_NO from PACKAGE_HDR for that package into nVersion through the ref
                // argument; a GS_INVALID result stops the method with message 67 before any
                // document is examined.
                if (oDBManager.GetFieldValue("PACKAGE_HDR", "VERSION_NO", ref nVersion, oDsSQL) == CEnumerator.ReturnCode.GS_INVALID)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, 67));
                    return nRetVal;
                }


                // The loop collects statements instead of executing them, so a failed lookup on
                // any row returns before anything is written. For example, with three rows where
                // the second IDOC lookup finds nothing, no statement runs at all.
                oSqlList = new List<string>();

                // copy each doc in the payload and update it dataline
                for (int i = 0; i < oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows.Count; i++)
                {
                    // A new parameter list for each row holds only that row's IDOC_ID for the IDOC
                    // lookup.
                    oStrParms = new List<string>();
                    oDs = new DataSet();

                    oStrParms.Add(oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows[i]["IDOC_ID"].ToString());
                    // FilterFields narrows the IDOC query to the INT_REV_NO and VERSION_NO columns
                    // that the loop reads back.
                    stSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.IDOC, 1, oStrParms), "INT_REV_NO, VERSION_NO");

                    oDs = oDBManager.GetData(stSql);

                    // A null result, no tables or no rows means the IDOC_ID has no record; the
                    // method stops with message 68, and the statements already built for earlier
                    // rows are dropped.
                    if (oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, 68));
                        return nRetVal;
                    }


                    // int.TryParse sets the out value to 0 when the text is not a number, and that
                    // includes a DBNull, whose ToString gives an empty string. Such a row is then
                    // attached with 0 instead of failing.
                    int.TryParse(oDs.Tables[0].Rows[0]["VERSION_NO"].ToString(), out nDocVer);

                    int.TryParse(oDs.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out nIntRev);

                    // The parameter set is recreated for every row, so each statement carries only
                    // this row's five values: the package, the package version read once above,
                    // the document, and its revision and version.
                    oDsSQL = new DataSet();
                    CSQLManager.MakeParm(ref oDsSQL, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // All five values are passed with the STRING type even when they are numbers,
                    // the same way PACKAGE_ID is passed to the header lookup.
                    CSQLManager.MakeParm(ref oDsSQL, "VERSION_NO", CEnumerator.DBManager.DataTypes.STRING, nVersion.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsSQL, "IDOC_ID", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows[i]["IDOC_ID"].ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsSQL, "INT_REV_NO", CEnumerator.DBManager.DataTypes.STRING, nIntRev.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // The document's own version goes in as DOC_VERSION_NO because VERSION_NO here
                    // holds the package version. With package version 4 and a document at version
                    // 2, revision 7, the statement gets VERSION_NO 4, DOC_VERSION_NO 2 and
                    // INT_REV_NO 7.
                    CSQLManager.MakeParm(ref oDsSQL, "DOC_VERSION_NO", CEnumerator.DBManager.DataTypes.STRING, nDocVer.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                    // GetSQL builds one statement for the PACKAGE_DOC_DET table from the parameter
                    // set; nothing is executed yet.
                    oSqlList.Add(CSQLManager.GetSQL("PACKAGE_DOC_DET", oDsSQL));
                }

                // run all the SQL in one transaction
                if (oSqlList.Count > 0)
                {
                    // An empty INPUT_PACKAGE_DOC_ADD table leaves the list empty, skips the
                    // database call and still returns GS_VALID. A GS_INVALID from ExecuteSQL
                    // returns without this method adding a message.
                    if (oDBManager.ExecuteSQL(oSqlList) == CEnumerator.ReturnCode.GS_INVALID)
                    {
                        return nRetVal;
                    }
                }

                nRetVal = CEnumerator.ReturnCode.GS_VALID;

            }
            catch (Exception excp)
            {
                // Any exception, such as a non-numeric PACKAGE_ID failing Convert.ToInt32 or an
                // error from the database layer, becomes GS_INVALID plus message 1 carrying the
                // exception text, so callers get a return code instead of an exception.
                nRetVal = CEnumerator.ReturnCode.GS_INVALID;

                List<string> strParms = new List<string>();
                strParms.Add(excp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, 1, strParms));
            }

            finally
            {
                // Runs on every exit path, including the early returns inside the loop, so the
                // diagnosis End follows the Begin.
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnose = null;

                oStrParms = null;
                oDsSQL = null;
                oDBManager = null;
                oSqlList = null;

                oDs = null;

            }

            return nRetVal;
        }


        /// <summary>
        /// provides a schema of the input DataSet required to detach package documents
        /// </summary>
        /// <returns>DataSet schema required to detach package documents</returns>
        public DataSet GetSchemaDetachPackageDocs()

        {


            // Builds an empty two-table layout: INPUT_MAIN with PROCESS_ID and PACKAGE_ID, and
            // INPUT_PACKAGE_DOC_REMOVE with PROCESS_ID and IDOC_ID. There is no catch, so an
            // exception from CTools reaches the caller after the finally ends the diagnosis.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            DataSet oDsInput = new DataSet();

            DataTable oDataTable = null;

            try
            {

                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);


                CTools oTools = new CTools(ref moBaton);


                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oDsInput.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_PACKAGE_DOC_REMOVE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "IDOC_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oDsInput.Tables.Add(oDataTable);

                // Only INPUT_MAIN gets a primary key, on PROCESS_ID alone. Adding two INPUT_MAIN
                // rows with the same PROCESS_ID throws a ConstraintException, while the remove
                // table accepts duplicate rows.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnose = null;
                oDataTable = null;

            }

            return oDsInput;
        }


        //=========================================================================================================================     
        /// <summary>
        /// validates the input DataSet for detaching package documents.
        /// </summary>
        /// <param name="oDsInput">DataSet object containing the input tables to validate.</param>
        /// <returns>returns a result object</returns>
        //-------------------------------------------------------------------------------------------------------------------------
        private CEnumerator.ReturnCode ValidateDataDetachPackageDocs(DataSet oDsInput)
        {
            // Variable Declaration
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);

            // Starts as GS_VALID and can only be lowered, either by a failed table check or by the
            // catch.
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.GS_VALID;

            string stTableName = string.Empty;
            string stColumnNames = string.Empty;
            string stPrimeryKeys = string.Empty;

            List<CMessage> oMessages = null;
            List<string> oStrParams = null;

            // These two flags hold the results of the two table checks. Both checks run before the
            // results are combined, so one call gathers the messages for both tables.
            Boolean blMainData = false;
            Boolean blPackageData = true;
            try
            {

                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // The guard failures are thrown and caught by this method's own catch, so they
                // reach the caller as GS_INVALID plus message 1 built from the exception's
                // Message.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, 2));
                }

                // Fewer than two tables fails before any table check, and its message comes from
                // the RM module rather than PACKAGE.
                if (oDsInput.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.RM, 36));
                }


                // Messages from both table checks go into this local list and are copied to
                // moBaton in the finally, so they are kept even if a later step throws.
                oMessages = new List<CMessage>();

                CTools oTool = new CTools(ref moBaton);

                // validate the Input
                stTableName = "INPUT_MAIN";
                stColumnNames = "PROCESS_ID, PACKAGE_ID";
                stPrimeryKeys = "PROCESS_ID, PACKAGE_ID";


                // The check receives the table name, the expected columns and the key columns as
                // comma-separated strings; for INPUT_MAIN the key list is PROCESS_ID and
                // PACKAGE_ID.
                blMainData = oTool.ValidateInputDataTable(CEnumerator.Modules.PACKAGE, ref oMessages, ref oDsInput, stTableName, stColumnNames, stPrimeryKeys);


                stTableName = "INPUT_PACKAGE_DOC_REMOVE";
                stColumnNames = "PROCESS_ID, IDOC_ID";
                stPrimeryKeys = "PROCESS_ID, IDOC_ID";


                // The same check runs for the remove table, keyed on PROCESS_ID and IDOC_ID, even
                // when INPUT_MAIN has already failed.
                blPackageData = oTool.ValidateInputDataTable(CEnumerator.Modules.PACKAGE, ref oMessages, ref oDsInput, stTableName, stColumnNames, stPrimeryKeys);

                // set the return value
                if (blMainData == false || blPackageData == false)
                {
                    nRetVal = CEnumerator.ReturnCode.GS_INVALID;
                }

            }
            catch (Exception excp)
            {
                nRetVal = CEnumerator.ReturnCode.GS_INVALID;

                oStrParams = new List<string>();
                oStrParams.Add(excp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, 1, oStrParams));
            }

            finally
            {
                // Merging here rather than inside the try keeps any messages gathered before an
                // exception. When the input was null or had too few tables, the list is still null
                // and nothing is merged.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnose = null;
                stTableName = null;
                stColumnNames = null;
                stPrimeryKeys = null;
                oMessages = null;
                oStrParams = null;
            }

            return nRetVal;
        }

        #endregion   === Attach Package Documetns ON Duplicate Info  Response ====

        #region === Update Package Documents ON Revision ==========
        /// <summary>
        /// provides a schema of the input DataSet required to update package documents
        /// </summary>
        /// <returns>DataSet schema required to update package documents</returns>
        public DataSet GetSchemaUpdatePackageDocs()

        {
            // Uses the same INPUT_MAIN layout as the detach schema. Its second table adds
            // INT_REV_NO, DOC_VERSION_NO, PACKAGE_SUB_ID and COMMENTS, so each row names one
            // document and the values given for it.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            DataSet oDsInput = new DataSet();

            DataTable oDataTable = null;

            try
            {

                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);


                CTools oTools = new CTools(ref moBaton);


                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oDsInput.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_PACKAGE_DOC_UPDATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "IDOC_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "INT_REV_NO", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DOC_VERSION_NO", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PACKAGE_SUB_ID", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "COMMENTS", CEnumerator.DBManager.DataTypes.TEXT, true, false);


                oDsInput.Tables.Add(oDataTable);

                // As in the other schemas, only INPUT_MAIN is keyed, on PROCESS_ID, so duplicate
                // document rows are not rejected by the DataSet itself.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnose = null;
                oDataTable = null;

            }

            return oDsInput;
        }


        //=========================================================================================================================     
        /// <summary>
        /// validates the input DataSet for updating package documents.
        /// </summary>
        /// <param name="oDsInput">DataSet object containing the input tables to validate.</param>
        /// <returns>returns a result object</returns>
        //-------------------------------------------------------------------------------------------------------------------------
        private CEnumerator.ReturnCode ValidateDataUpdatePackageDocs(DataSet oDsInput)
        {
            // Variable Declaration
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);

            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.GS_VALID;

            string stTableName = string.Empty;
            string stColumnNames = string.Empty;
            string stPrimeryKeys = string.Empty;

            List<CMessage> oMessages = null;
            List<string> oStrParams = null;

            Boolean blMainData = false;
            Boolean blPackageData = true;
            try
            {

                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                // A null DataSet or one with fewer than two tables is thrown and caught locally,
                // so the caller gets GS_INVALID and the wrapped message, not an exception.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, 2));
                }

                if (oDsInput.Tables.Count < 2)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.RM, 36));
                }


                oMessages = new List<CMessage>();

                CTools oTool = new CTools(ref moBaton);

                // validate the Input
                stTableName = "INPUT_MAIN";
                stColumnNames = "PROCESS_ID, PACKAGE_ID";
                stPrimeryKeys = "PROCESS_ID, PACKAGE_ID";


                blMainData = oTool.ValidateInputDataTable(CEnumerator.Modules.PACKAGE, ref oMessages, ref oDsInput, stTableName, stColumnNames, stPrimeryKeys);


                stTableName = "INPUT_PACKAGE_DOC_UPDATE";
                // All six schema columns are listed for the update table, while only PROCESS_ID
                // and IDOC_ID form its key; INPUT_MAIN again uses both of its columns as key
                // columns.
                stColumnNames = "PROCESS_ID, IDOC_ID, INT_REV_NO, DOC_VERSION_NO, PACKAGE_SUB_ID, COMMENTS";
                stPrimeryKeys = "PROCESS_ID, IDOC_ID";


                // Runs whatever the INPUT_MAIN result was, so one call reports problems in both
                // tables.
                blPackageData = oTool.ValidateInputDataTable(CEnumerator.Modules.PACKAGE, ref oMessages, ref oDsInput, stTableName, stColumnNames, stPrimeryKeys);

                // set the return value
                if (blMainData == false || blPackageData == false)
                {
                    nRetVal = CEnumerator.ReturnCode.GS_INVALID;
                }

            }
            catch (Exception excp)
            {
                nRetVal = CEnumerator.ReturnCode.GS_INVALID;

                oStrParams = new List<string>();
                oStrParams.Add(excp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PACKAGE, 1, oStrParams));
            }

            finally
            {
                // The messages reach moBaton whether the checks passed, failed or threw partway
                // through.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnose = null;
                stTableName = null;
                stColumnNames = null;
                stPrimeryKeys = null;
                oMessages = null;
                oStrParams = null;
            }

            return nRetVal;
        }

        #endregion === Update Package Documents ON Revision ==========



        #region === Update Package ==========

        /// <summary>
        /// provides a schema of the input DataSet required to update a package
        /// </summary>
        /// <returns>DataSet schema required to update a package</returns>
        public DataSet GetSchemaUpdatePackage()
        {

            // Builds the widest layout: its own INPUT_MAIN with the package, TRANS_ and
            // LEAD_REVIEWER fields, then one table per change set. These are documents added and
            // removed, package users added, updated and removed, and TRANS users added and
            // removed.
            CDiagnostics oDiagnose = new CDiagnostics(ref moBaton);
            DataSet oDsInput = new DataSet();
            // Receives each borrowed schema in turn; the other tables of those schemas, such as
            // their INPUT_MAIN, are discarded.
            DataSet oDsTemp = new DataSet();

            DataTable oDataTable = null;

            try
            {

                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);


                CTools oTools = new CTools(ref moBaton);


                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PACKAGE_CATEGORY", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PACKAGE_NUMBER", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "DESCRIPTION", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.TEXT, true, false);

                oTools.AddInputDataColumn(ref oDataTable, "PACKAGE_TYPE", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "COMPLETION_DUE_ON", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "APPROVAL_DUE_ON", CEnumerator.DBManager.DataTypes.TEXT, true, false);

                oTools.AddInputDataColumn(ref oDataTable, "TRANS_CATEGORY", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "TRANS_TYPE", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LCS_CODE", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "TRANS_DESCRIPTION", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "TRANS_REAMARKS", CEnumerator.DBManager.DataTypes.TEXT, true, false);

                oTools.AddInputDataColumn(ref oDataTable, "LEAD_REVIEWER", CEnumerator.DBManager.DataTypes.TEXT, true, false);

                oDsInput.Tables.Add(oDataTable);


                // The document tables come from the attach and detach schemas, so their layout
                // stays identical to the one those operations use.
                oDsTemp = GetSchemaAttachPackageDocs();
                // Copy is needed because a DataTable can belong to only one DataSet, and adding
                // the table while it is still in oDsTemp would throw an ArgumentException. Copy
                // keeps the columns and any rows of the source table.
                oDsInput.Tables.Add(oDsTemp.Tables["INPUT_PACKAGE_DOC_ADD"].Copy());

                oDsTemp = GetSchemaDetachPackageDocs();
                oDsInput.Tables.Add(oDsTemp.Tables["INPUT_PACKAGE_DOC_REMOVE"].Copy());


                // The add table has no PACKAGE_SUB_ID, while the update and remove tables below
                // both carry it; the remove table carries nothing else besides PROCESS_ID.
                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_PACKAGE_USERS_ADD";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "TYPE", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "SEQUENCE", CEnumerator.DBManager.DataTypes.STRING, true, false);
                // PLAN_FINISH_DATE is typed DATE here but TEXT in the update table below.
                oTools.AddInputDataColumn(ref oDataTable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATE, true, false);
                oDsInput.Tables.Add(oDataTable);


                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_PACKAGE_USERS_UPDATE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "PACKAGE_SUB_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "TYPE", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "SEQUENCE", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oDsInput.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_PACKAGE_USERS_REMOVE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "PACKAGE_SUB_ID", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oDsInput.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_TRANS_USERS_ADD";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "TYPE", CEnumerator.DBManager.DataTypes.INTEGER, true, false);
                oDsInput.Tables.Add(oDataTable);

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_TRANS_USERS_REMOVE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.STRING, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TEXT, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "TYPE", CEnumerator.DBManager.DataTypes.STRING, true, false);
                oDsInput.Tables.Add(oDataTable);

                // Set after every table is added. INPUT_MAIN is the only keyed table, so the
                // change tables accept any number of rows, duplicates included.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                // There is no catch, so an exception, for example from a borrowed schema that
                // lacks the named table, reaches the caller after the diagnosis End.
                oDiagnose.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnose = null;
                oDataTable = null;
                oDsTemp = null;

            }
            return oDsInput;
        }

        #endregion  === Update Package ==========



    }

}
