/*
 * Applies an edit to an existing package inside one database transaction. It validates the input
 * DataSet and reads the package's stored version, number, category and status before the
 * transaction starts. It then queues the SQL for the main row, package users, lead reviewer,
 * transmittal users and number-generation details, and runs the whole list in one ExecuteSQL call.
 * After that it updates the number-generation status, detaches and attaches documents through
 * sibling methods, and logs the operation. The finally block commits or rolls back according to
 * the final retVal, and every error message goes to moBaton.Messages.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.DirectoryServices;
    using System.Linq;
    using System.Web.UI.WebControls;
    using Wrench_DataContract;
    using Wrench_FileManager;
    using Wrench_MessageBank;
    using Wrench_Shared;
    using Wrench_SQLBank;
    using Wrench_Utilities;

    public partial class CPackage
    {
        /// <summary>
        /// Returns AOK when the batch, the document steps and the log all succeed, and NOT_AOK when
        /// only the log fails; both of these commit. Every other path returns FAULT and rolls back
        /// any open transaction. Apart from INPUT_MAIN, the input tables (package users
        /// remove/update/add, transmittal users remove/add, document remove/add) are looked up by
        /// name with no existence check. A missing one throws inside the try, and the catch turns
        /// that into a message and FAULT.
        /// </summary>
        public CEnumerator.ReturnCode UpdatePackage(DataSet oDsInput)
        {
            // OBJECT DECLARATIONS
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CTools oTools = null;
            CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);

            // Starts as FAULT so that any early return or exception leaves the finally block on
            // its rollback branch.
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.FAULT;
            // Becomes AOK only once the transaction has started. The finally block commits or
            // rolls back only in that state, so the early returns before Step 3 never touch oDBMgr
            // while it is still null.
            CEnumerator.ReturnCode eDBTransaction = CEnumerator.ReturnCode.UNDEFINED;

            DataSet oParmDS = null;
            DataSet oTemDs = null;
            DataRow oTemDR = null;

            DataSet dsResult = null;
            List<string> saSQLs = null;
            List<string> saTemp = null;

            string strDetailedDesc = string.Empty;
            string strPackNo = string.Empty;
            bool bTransStatus = true;
            bool bAttachDetachResult = true;

            int nPackId = 0;
            // int.TryParse writes 0 to its out argument when parsing fails, so a PROCESS_ID that
            // can't be parsed becomes 0, not this -1.
            int nProcessId = -1;
            int nOldVersionNo = -1;
            int nOldPackCat = -1;
            int nOldStatus = -1;
            int nTemplateId = -1;
            int nDestType = -1;
            int nNextPackageSubId = -1;

            try
            {
                #region  Diagnosis START

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                #endregion  Diagnosis START

                // Only INPUT_MAIN is checked by name here. The count of 3 does not guarantee that
                // the other named tables used below are present.
                if (oDsInput is null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CommonModule, 2), string.Empty);
                    return CEnumerator.ReturnCode.FAULT;
                }

                // Step 1 : Validate input
                if (ValidateUpdatePackage(oDsInput) == CEnumerator.ReturnCode.FAULT)
                {
                    return CEnumerator.ReturnCode.FAULT;
                }

                #region     MAIN PROCESS

                // Step 2 : Data Extraction into class

                oTools = new CTools(ref moBaton);

                // Parse results are discarded. A PACKAGE_ID that can't be parsed becomes 0 and is
                // carried into every statement below.
                _ = int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_ID"].ToString(), out nPackId);
                _ = int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out nProcessId);

                // Check whether the package is in correct state to edit
                oDBMgr = new CDBManager(ref moBaton);

                saTemp = new List<string>();
                dsResult = new DataSet();

                saTemp.Add(nPackId.ToString());
                saSQLs = new List<string>();
                // Package query 4 takes the package id as its only argument. FilterFields narrows
                // its columns to the four read into the snapshot below.
                saSQLs.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PackageModule, 4, saTemp), "VERSION_NO, PACKAGE_NUMBER,PACKAGE_CATEGORY,STATUS"));

                dsResult = oDBMgr.GetData(saSQLs);

                // A missing package is reported before any transaction exists, so nothing needs
                // rolling back.
                if (dsResult is null || dsResult.Tables.Count <= 0 || dsResult.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PackageModule, 69), string.Empty);
                    return CEnumerator.ReturnCode.FAULT;
                }

                // Take a snapshot of the existing data.
                _ = int.TryParse(dsResult.Tables[0].Rows[0]["VERSION_NO"].ToString(), out nOldVersionNo);

                strPackNo = dsResult.Tables[0].Rows[0]["PACKAGE_NUMBER"].ToString();

                _ = int.TryParse(dsResult.Tables[0].Rows[0]["PACKAGE_CATEGORY"].ToString(), out nOldPackCat);
                _ = int.TryParse(dsResult.Tables[0].Rows[0]["STATUS"].ToString(), out nOldStatus);

                // Step 3 : Start the transaction.

                eDBTransaction = oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.START);

                if (eDBTransaction == CEnumerator.ReturnCode.FAULT)
                {
                    return CEnumerator.ReturnCode.FAULT;
                }

                // A non-null input value overrides the stored one. From here strPackNo and
                // nOldPackCat hold the new values when supplied. For example, a stored category 0
                // with an input of 1 leaves nOldPackCat at 1, which steers the lead-reviewer
                // branches below.
                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"] is DBNull))
                {
                    strPackNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"].ToString();
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_CATEGORY"] is DBNull))
                {
                    _ = int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_CATEGORY"].ToString(), out nOldPackCat);
                }

                // Step 4 : Save the package
                oTools = new CTools(ref moBaton);
                oParmDS = new DataSet();

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_CATEGORY"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "PACKAGE_CATEGORY", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_CATEGORY"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "PACKAGE_NUMBER", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESCRIPTION"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_TYPE"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "PACKAGE_TYPE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                // The editor and edit date are always added, so the SET list is never empty even
                // when every optional input column is null.
                _ = CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EQUAL);
                _ = CSQLManager.MakeParm(ref oParmDS, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.DAY, true, CEnumerator.Utilities.CustomDateFormat.ORACLE), CEnumerator.DBManager.DBOperators.EQUAL);

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_DUE_ON"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "COMPLETION_DUE_ON", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_DUE_ON"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPROVAL_DUE_ON"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "APPROVAL_DUE_ON", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_MAIN"].Rows[0]["APPROVAL_DUE_ON"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "TRANS_CATEGORY", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "TRANS_TYPE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "LCS_CODE", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_DESCRIPTION"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "TRANS_DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REAMARKS"] is DBNull))
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "TRANS_REAMARKS", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REAMARKS"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }

                // With category 1 and a supplied reviewer, the reviewer is written. With category
                // 0, the column is set to an empty string whatever the input holds. Any other
                // category, or category 1 with a null reviewer, leaves the column out.
                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"] is DBNull) && nOldPackCat == 1)
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "LEAD_REVIEWER", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                }
                else if (nOldPackCat == 0)
                {
                    _ = CSQLManager.MakeParm(ref oParmDS, "LEAD_REVIEWER", CEnumerator.DBManager.DataTypes.STRING, string.Empty, CEnumerator.DBManager.DBOperators.EQUAL);
                }

                saTemp = new List<string>();
                // Arguments are positional: the SET clause first, then the package id, matching
                // what package query 1002 expects.
                saTemp.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDS));
                saTemp.Add(nPackId.ToString());

                saSQLs = new List<string>();

                // The main-row update is the first statement in the batch. Removals, updates and
                // additions follow in the order they are queued below.
                saSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PackageModule, 1002, saTemp));

                // Each removed user queues two statements, 2012 and then 2008, both keyed by
                // package id and PACKAGE_SUB_ID.
                for (int i = 0; i < oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows.Count; i++)
                {
                    saTemp = new List<string>();
                    saTemp.Add(nPackId.ToString());
                    saTemp.Add(oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows[i]["PACKAGE_SUB_ID"].ToString());
                    saSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PackageModule, 2012, saTemp));

                    saTemp = new List<string>();
                    saTemp.Add(nPackId.ToString());
                    saTemp.Add(oDsInput.Tables["INPUT_PACKAGE_USERS_REMOVE"].Rows[i]["PACKAGE_SUB_ID"].ToString());
                    saSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PackageModule, 2008, saTemp));
                }

                // If there are any users to be updated with their plan finish date
                for (int i = 0; i < oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows.Count; i++)
                {
                    // A fresh parameter set for each row keeps one user's columns from leaking
                    // into the next row's SET clause.
                    oParmDS = new DataSet();

                    if (!(oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[i]["LOGIN_NAME"] is DBNull))
                    {
                        _ = CSQLManager.MakeParm(ref oParmDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    if (!(oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[i]["TYPE"] is DBNull))
                    {
                        _ = CSQLManager.MakeParm(ref oParmDS, "TYPE", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[i]["TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    if (!(oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[i]["SEQUENCE"] is DBNull))
                    {
                        _ = CSQLManager.MakeParm(ref oParmDS, "SEQUENCE", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[i]["SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    if (!(oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[i]["PLAN_FINISH_DATE"] is DBNull))
                    {
                        _ = CSQLManager.MakeParm(ref oParmDS, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[i]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    saTemp = new List<string>();
                    saTemp.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDS));
                    saTemp.Add(nPackId.ToString());
                    saTemp.Add(oDsInput.Tables["INPUT_PACKAGE_USERS_UPDATE"].Rows[i]["PACKAGE_SUB_ID"].ToString());

                    // Package query 1007 takes the SET clause, the package id and the row's
                    // PACKAGE_SUB_ID.
                    saSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PackageModule, 1007, saTemp));
                }

                // If there are any users to be added
                for (int i = 0; i < oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows.Count; i++)
                {
                    oParmDS = null;
                    oParmDS = new DataSet();

                    nNextPackageSubId = -1;
                    // A new sub id is fetched for every added user while the insert statements are
                    // still only queued.
                    nNextPackageSubId = GetNextPackageSubId(nPackId);

                    _ = CSQLManager.MakeParm(ref oParmDS, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.INTEGER, nPackId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    _ = CSQLManager.MakeParm(ref oParmDS, "PACKAGE_SUB_ID", CEnumerator.DBManager.DataTypes.INTEGER, nNextPackageSubId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    _ = CSQLManager.MakeParm(ref oParmDS, "VERSION_NO", CEnumerator.DBManager.DataTypes.INTEGER, nOldVersionNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // Unlike the update loop, these columns are added without DBNull checks, so
                    // every added row supplies all four values.
                    _ = CSQLManager.MakeParm(ref oParmDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    _ = CSQLManager.MakeParm(ref oParmDS, "TYPE", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[i]["TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    _ = CSQLManager.MakeParm(ref oParmDS, "SEQUENCE", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[i]["SEQUENCE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    _ = CSQLManager.MakeParm(ref oParmDS, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[i]["PLAN_FINISH_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    // A TYPE that can't be parsed yields 0, which matches neither status pairing
                    // below.
                    _ = int.TryParse(oDsInput.Tables["INPUT_PACKAGE_USERS_ADD"].Rows[i]["TYPE"].ToString(), out nDestType);

                    // STATUS 0 is added only for these two pairings. Example: a stored status of 2
                    // and an added user of type 3 gives a history row with STATUS 0, plus
                    // statement 3005 below. Any other pairing leaves STATUS out of the parameters.
                    if (nOldStatus == 1 && nDestType == 2)
                    {
                        _ = CSQLManager.MakeParm(ref oParmDS, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, 0.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }
                    else if (nOldStatus == 2 && nDestType == 3)
                    {
                        _ = CSQLManager.MakeParm(ref oParmDS, "STATUS", CEnumerator.DBManager.DataTypes.INTEGER, 0.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    // The table-name overload of GetSQL builds the statement for
                    // PACKAGE_USERS_HISTORY directly from the parameter set.
                    saSQLs.Add(CSQLManager.GetSQL("PACKAGE_USERS_HISTORY", oParmDS));
                    // The same pairings as above queue package query 3005 with package id,
                    // snapshot version and the new sub id.
                    if ((nOldStatus == 1 && nDestType == 2) || (nOldStatus == 2 && nDestType == 3))
                    {
                        saTemp = new List<string>();
                        saTemp.Add(nPackId.ToString());
                        saTemp.Add(nOldVersionNo.ToString());
                        saTemp.Add(nNextPackageSubId.ToString());
                        saSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PackageModule, 3005, saTemp));
                    }
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"] is DBNull) && nOldPackCat == 1)
                {
                    oParmDS = new DataSet();
                    _ = CSQLManager.MakeParm(ref oParmDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LEAD_REVIEWER"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    saTemp = new List<string>();
                    saTemp.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDS));
                    saTemp.Add(nPackId.ToString());
                    saTemp.Add(nOldVersionNo.ToString());
                    saTemp.Add(4.ToString());
                    
                    saSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PackageModule, 1011, saTemp));
                }
                else if (nOldPackCat == 0)
                {
                     saTemp = new List<string>();
                     saTemp.Add(nPackId.ToString());
                     saTemp.Add(nOldVersionNo.ToString());
                     saTemp.Add(4.ToString());
                     saSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PackageModule, 2013, saTemp));
                }

                // Transmittal users are removed by package id, login name and type through package
                // query 2009, not by sub id.
                for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_USERS_REMOVE"].Rows.Count; i++)
                {
                    saTemp = new List<string>();
                    saTemp.Add(nPackId.ToString());
                    saTemp.Add(oDsInput.Tables["INPUT_TRANS_USERS_REMOVE"].Rows[i]["LOGIN_NAME"].ToString());
                    saTemp.Add(oDsInput.Tables["INPUT_TRANS_USERS_REMOVE"].Rows[i]["TYPE"].ToString());
                    saSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PackageModule, 2009, saTemp));
                }

                // Each added transmittal user gets its own parameter set, keyed by package id,
                // login name and type.
                for (int i = 0; i < oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows.Count; i++)
                {
                    oParmDS = null;
                    oParmDS = new DataSet();

                    _ = CSQLManager.MakeParm(ref oParmDS, "PACKAGE_ID", CEnumerator.DBManager.DataTypes.INTEGER, nPackId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    _ = CSQLManager.MakeParm(ref oParmDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    _ = CSQLManager.MakeParm(ref oParmDS, "TYPE", CEnumerator.DBManager.DataTypes.INTEGER, oDsInput.Tables["INPUT_TRANS_USERS_ADD"].Rows[i]["TYPE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    saSQLs.Add(CSQLManager.GetSQL("PACKAGE_TRANS_USERS", oParmDS));
                }

                // Update NUMBER GENERATION DETAILS table
                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_CATEGORY"] is DBNull))
                {
                    oParmDS = null;
                    oParmDS = new DataSet();

                    // The TEMPLATE_ID lookup runs immediately inside the open transaction, before
                    // the queued batch executes. It matches GEN_NO against strPackNo, which is the
                    // input number when one was given, together with object type 40.
                    _ = CSQLManager.MakeParm(ref oParmDS, "GEN_NO", CEnumerator.DBManager.DataTypes.STRING, strPackNo, CEnumerator.DBManager.DBOperators.EQUAL);
                    _ = CSQLManager.MakeParm(ref oParmDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, 40.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    // The return value is ignored. If the lookup leaves the ref value untouched,
                    // nTemplateId stays -1 in the statement below.
                    _ = oDBMgr.GetFieldValue("NGEN_NUMBER_DETAILS", "TEMPLATE_ID", ref nTemplateId, oParmDS);

                    oParmDS = null;
                    oParmDS = new DataSet();

                    _ = CSQLManager.MakeParm(ref oParmDS, "LAST_GENERATED_NO", CEnumerator.DBManager.DataTypes.STRING, strPackNo, CEnumerator.DBManager.DBOperators.EQUAL);

                    saTemp = new List<string>();
                    saTemp.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oParmDS));
                    saTemp.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                    saTemp.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_TYPE"].ToString());
                    saTemp.Add(nTemplateId.ToString());
                    // Order query 1011 takes the SET clause for LAST_GENERATED_NO, then ORDER_ID,
                    // PACKAGE_TYPE and the template id, in that order.
                    saSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.OrderModule, 1011, saTemp));
                }

                // All queued statements run in one call. On failure the return hands back FAULT,
                // and the finally block rolls back.
                if (oDBMgr.ExecuteSQL(saSQLs) == CEnumerator.ReturnCode.FAULT)
                {
                    bTransStatus = false;
                    return CEnumerator.ReturnCode.FAULT;
                }

                if (!(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PACKAGE_NUMBER"] is DBNull))
                {
                    // Runs only after the batch succeeded, using the same object type 40 as the
                    // lookup above. Its result does not affect retVal.
                    oNumberGenerator.UpdateNumberGenerationStatus(strPackNo, 40, nPackId, false);
                }

                // The description is non-empty, so LogOperation is always called once this point
                // is reached.
                strDetailedDesc = " Package " + "'" + strPackNo + "'" + " is updated. ";

                // Builds a separate input for DetachPackageDocs: a single INPUT_MAIN row with the
                // process and package ids, plus the caller's removal rows merged in.
                if (oDsInput.Tables["INPUT_PACKAGE_DOC_REMOVE"].Rows.Count > 0)
                {
                    oTemDs = new DataSet();
                    oTemDs = GetSchemaDetachPackageDocs();

                    oTemDR = oTemDs.Tables["INPUT_MAIN"].NewRow();

                    oTemDR["PROCESS_ID"] = nProcessId;
                    oTemDR["PACKAGE_ID"] = nPackId;

                    oTemDs.Tables["INPUT_MAIN"].Rows.Add(oTemDR);
                    // AcceptChanges marks the new INPUT_MAIN row as Unchanged before the removal
                    // rows are merged.
                    oTemDs.AcceptChanges();

                    oTemDs.Tables["INPUT_PACKAGE_DOC_REMOVE"].Merge(oDsInput.Tables["INPUT_PACKAGE_DOC_REMOVE"]);

                    if (DetachPackageDocs(oTemDs) == CEnumerator.ReturnCode.FAULT)
                    {
                        bAttachDetachResult = false;
                    }
                }

                if (bAttachDetachResult == false && oTemDs != null && oTemDs.Tables.Count > 0 && oTemDs.Tables.Contains("PROCESS_DETAILS"))
                {
                    if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(oTemDs.Tables["PROCESS_DETAILS"]);
                    }
                    else
                    {
                        oDsInput.Tables.Add(oTemDs.Tables["PROCESS_DETAILS"].Copy());
                    }

                    oTemDs = null;
                }

                // Attach follows the same pattern. oTemDs is passed by ref, so AttachPackageDocs
                // may replace it, and the read-back below uses whatever it left there.
                if (oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Rows.Count > 0)
                {
                    oTemDs = new DataSet();
                    oTemDs = GetSchemaAttachPackageDocs();

                    oTemDR = oTemDs.Tables["INPUT_MAIN"].NewRow();

                    oTemDR["PROCESS_ID"] = nProcessId;
                    oTemDR["PACKAGE_ID"] = nPackId;

                    oTemDs.Tables["INPUT_MAIN"].Rows.Add(oTemDR);
                    oTemDs.AcceptChanges();

                    oTemDs.Tables["INPUT_PACKAGE_DOC_ADD"].Merge(oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"]);

                    if (AttachPackageDocs(ref oTemDs) == CEnumerator.ReturnCode.FAULT)
                    {
                        bAttachDetachResult = false;
                    }

                    // Merges the attach table back into the caller's INPUT_PACKAGE_DOC_ADD, so the
                    // caller can see any values AttachPackageDocs wrote.
                    oDsInput.Tables["INPUT_PACKAGE_DOC_ADD"].Merge(oTemDs.Tables["INPUT_PACKAGE_DOC_ADD"]);
                }

                // A failed detach or attach leaves retVal at FAULT, so the finally block rolls
                // back the batch that already executed.
                if (bTransStatus)
                {
                    if (bAttachDetachResult)
                    {
                        retVal = CEnumerator.ReturnCode.AOK;
                    }
                }

                // A failed log only downgrades AOK to NOT_AOK. NOT_AOK still commits in the
                // finally block.
                if (strDetailedDesc.Length > 0 && LogOperation(CEnumerator.Package.Operations.UPDATE, nPackId, nOldVersionNo, strDetailedDesc) == CEnumerator.ReturnCode.FAULT)
                {
                    // This is not an exception. Just message to the user.
                    if (retVal == CEnumerator.ReturnCode.AOK)
                    {
                        retVal = CEnumerator.ReturnCode.NOT_AOK;
                    }
                }

                // By here oTemDs is either null or the attach data set. Whenever either document
                // step failed, this copies the attach step's PROCESS_DETAILS into the caller's
                // data set.
                if (bAttachDetachResult == false && oTemDs != null && oTemDs.Tables.Count > 0 && oTemDs.Tables.Contains("PROCESS_DETAILS"))
                {
                    if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(oTemDs.Tables["PROCESS_DETAILS"]);
                    }
                    else
                    {
                        oDsInput.Tables.Add(oTemDs.Tables["PROCESS_DETAILS"].Copy());
                    }
                }

                #endregion   MAIN PROCESS
            }
            catch (Exception e)
            {
                saTemp = new List<string>();
                saTemp.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.OrderModule, 1, saTemp), string.Empty);
            }
            finally
            {
                // Only AOK and NOT_AOK lead to a commit. FAULT and any other value lead to a
                // rollback, and only when a transaction was actually started.
                if (!(retVal == CEnumerator.ReturnCode.AOK || retVal == CEnumerator.ReturnCode.NOT_AOK))
                {
                    if (eDBTransaction == CEnumerator.ReturnCode.AOK)
                    {
                        // Reset before ending the transaction, so the transaction state no longer
                        // reads AOK once it has been closed.
                        eDBTransaction = CEnumerator.ReturnCode.UNDEFINED;

                        // A failed rollback is logged and forces FAULT.
                        if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.AOK)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Rollback Failed");
                            retVal = CEnumerator.ReturnCode.FAULT;
                        }
                    }
                }
                else
                {
                    if (eDBTransaction == CEnumerator.ReturnCode.AOK)
                    {
                        eDBTransaction = CEnumerator.ReturnCode.UNDEFINED;

                        if (oDBMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.AOK)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreateTransmittal" + "\t" + " Transaction Commit Failed");
                            retVal = CEnumerator.ReturnCode.FAULT;
                        }
                    }
                }

                #region  Diagnosis END

                // Runs on every exit, including the early returns, so each START is paired with an
                // END.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);

                #endregion  Diagnosis END

                // Drops the references to the helpers and working data sets once the transaction
                // has ended.
                oDiag = null;
                oDBMgr = null;
                oTools = null;
                oNumberGenerator = null;

                oParmDS = null;
                oTemDs = null;
                oTemDR = null;

                dsResult = null;
                saSQLs = null;
                saTemp = null;
            }

            // The early return statements inside try return their own FAULT values. Only the
            // normal path returns retVal as adjusted by the finally block.
            return retVal;
        }
    }
}
