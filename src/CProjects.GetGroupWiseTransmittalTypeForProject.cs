/*
 * Handles per-project, per-group type-code settings in three layers: two schema methods build
 * empty input DataSets, ManageGroupWiseTransTypeForProject turns the add and remove rows of such a
 * DataSet into one batch of SQL statements, and three getter methods read settings into a
 * caller-supplied DataSet. Every statement text comes from CSQLManager.GetSQL by module and number
 * with a positional parameter list, and runs through a CDBManager created per call. The getters
 * choose a query from whether the order id is positive, the login name's group codes and the
 * login's project security flags, and fall back to another query when the project-specific result
 * is empty. Each method wraps its work in Entry and Exit diagnoses on the shared moBaton and
 * reports errors as messages there rather than by throwing, except the schema builders, which have
 * no catch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;

using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// * Purpose			: Get schema for Project wise trans/transmittal type config
        /// * DataProvided		: None
        /// * DataReturned		: Dataset
        ///                         Table name INPUT_MAIN with columns:
        ///                             1. PROCESS_ID
        ///                             2. ORDER_ID
        ///                         Table name INPUT_TRANS_TYPE_CODE_ADD with columns:
        ///                             1. PROCESS_ID
        ///                             2. TRANS_TYPE_CODE
        ///                             3. GROUP_CODE
        ///                         Table name INPUT_TRANS_TYPE_CODE_REMOVE with columns:
        ///                             1. PROCESS_ID
        ///                             2. TRANS_TYPE_CODE
        ///                             3. GROUP_CODE
        /// </summary>
        public DataSet GetSchemaManageGroupWiseTransTypeForProject()
        {
            // There is no catch block here, so an exception from CTools while adding a column
            // reaches the caller, while the finally still records the Exit diagnosis. Each call
            // builds a new DataSet, so a caller filling it never affects what later callers
            // receive.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDtTemp = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);
                oDsSchema = new DataSet();

                // INPUT_MAIN carries the header row; ManageGroupWiseTransTypeForProject reads only
                // its first row, and only for ORDER_ID.
                oDtTemp = new DataTable();
                oDtTemp.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref oDtTemp, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number);
                oDsSchema.Tables.Add(oDtTemp);

                // Each row in this table becomes one SQL 3005 statement in
                // ManageGroupWiseTransTypeForProject; the table has no key, so duplicate rows
                // produce duplicate statements.
                oDtTemp = new DataTable();
                oDtTemp.TableName = "INPUT_TRANS_TYPE_CODE_ADD";
                oTools.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref oDtTemp, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDtTemp, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Number);
                oDsSchema.Tables.Add(oDtTemp);

                // Each row here becomes one SQL 2071 statement, queued after all the statements
                // built from the add table.
                oDtTemp = new DataTable();
                oDtTemp.TableName = "INPUT_TRANS_TYPE_CODE_REMOVE";
                oTools.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref oDtTemp, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDtTemp, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Number);
                oDsSchema.Tables.Add(oDtTemp);


                // Keying INPUT_MAIN on PROCESS_ID makes the DataTable reject a second row with the
                // same PROCESS_ID by throwing a ConstraintException; the add and remove tables get
                // no key.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // The finally also runs on early returns and exceptions, so every Entry diagnosis
                // in these methods gets a matching Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDtTemp = null;
            }
            return oDsSchema;
        }

        /// <summary>
        /// * Purpose			: Manage Project wise trans/transmittal type config
        /// * DataProvided		: Dataset as per GetSchemaManageGroupWiseTransTypeForProject
        /// * DataReturned		: CEnumerator.ReturnCode
        /// </summary>
        public CEnumerator.ReturnCode ManageGroupWiseTransTypeForProject(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            // Starts as Failure so every early return and the catch path report Failure; only the
            // last step of the try sets Success.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            List<string> oListError = null;
            List<string> oListParam = null;
            List<string> oListSQL = null;
            int iOrderId = -1;
            int iGroupCode = -1;
            string sTransTypeCode = string.Empty;
            DataSet oDsTemp = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Validation runs before any database object is created; when it fails, nothing is
                // read or written.
                if (ValidateManageGroupWiseTransTypeForProject(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return eRetVal;
                }
                oDBManager = new CDBManager(ref moBaton);

                // Called before any statement is built or run, so whatever it reads into oDsTemp
                // is read before this call's adds and removes take effect; oDsTemp is later passed
                // to ManageLog alongside the input.
                GetProjectOldData(oDsInput, ref oDsTemp);

                // Only the first INPUT_MAIN row is used. An empty table makes Rows[0] throw, which
                // the catch turns into message PRM 1 and Failure. If ORDER_ID is DBNull or not
                // numeric, TryParse sets iOrderId to 0 rather than leaving -1, and every statement
                // then receives "0".
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);

                oListSQL = new List<string>();
                // Add rows pass GROUP_CODE and TRANS_TYPE_CODE through ToString without parsing,
                // so a GROUP_CODE of 12 reaches GetSQL as "12" and a DBNull reaches it as an empty
                // string. The parameter order is order id, group code, trans type code, the same
                // as for removes.
                for (int iRow = 0; iRow < oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Count; iRow++)
                {
                    oListParam = new List<string>();
                    // iOrderId = Code of table (PROJECTS)
                    // iGroupCode = group code of table (PROJECTS_TRANS_TYPES)
                    oListParam.Add(iOrderId.ToString());
                    oListParam.Add(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[iRow]["GROUP_CODE"].ToString());
                    oListParam.Add(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[iRow]["TRANS_TYPE_CODE"].ToString());
                    oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 3005, oListParam));
                }

                for (int iRow = 0; iRow < oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows.Count; iRow++)
                {
                    // Reset per row so an earlier row's values never carry over. TryParse also
                    // writes 0 on a failed parse, so a GROUP_CODE of "abc" is sent as "0".
                    iGroupCode = -1;
                    sTransTypeCode = string.Empty;
                    // iOrderId = Code of table (PROJECTS)
                    // iGroupCode = group code of table (PROJECTS_TRANS_TYPES)
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows[iRow]["GROUP_CODE"].ToString(), out iGroupCode);
                    sTransTypeCode = oDsInput.Tables["INPUT_TRANS_TYPE_CODE_REMOVE"].Rows[iRow]["TRANS_TYPE_CODE"].ToString();

                    oListParam = new List<string>();
                    oListParam.Add(iOrderId.ToString());
                    oListParam.Add(iGroupCode.ToString());
                    oListParam.Add(sTransTypeCode);
                    oListSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 2071, oListParam));
                }

                // All add statements precede all remove statements in one list handed to a single
                // ExecuteSQL call. When both input tables are empty, nothing is executed, but the
                // method still writes the log and returns Success.
                if (oListSQL.Count > 0)
                {
                    // On any result other than Success, the method adds message PRMWEB 26 and
                    // returns Failure before ManageLog is reached, so no log entry is written for
                    // a failed batch.
                    if (oDBManager.ExecuteSQL(oListSQL) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRMWEB, 26, null, 1));
                        return eRetVal;
                    }
                }


                List<string> olstLogContent = new List<string>();

                // The log content is this single fixed key; ManageLog receives it together with
                // the input and the data read before the changes.
                olstLogContent.Add("sOrderLifecycleSuccess");
                
                ManageLog(oDsInput, oDsTemp, olstLogContent);
                
                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // Any exception is reduced to its message, wrapped in message PRM 1 and added to
                // moBaton, and eRetVal stays Failure. This includes an exception from ManageLog,
                // so the method can report Failure even though ExecuteSQL already ran the
                // statements.
                oListError = new List<string>();
                oListError.Add(exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRM, 1, oListError, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oListError = null;
                oListParam = null;
                oListSQL = null;
            }

            return eRetVal;
        }

        /// <summary>
        /// * Purpose			: Get Project wise group trans type config
        /// * DataProvided		: Order id, login name
        /// * DataReturned		: CEnumerator.ReturnCode
        /// </summary>
        public CEnumerator.ReturnCode GetGroupWiseTransTypeForProject(int iOrderId, string sLoginName, ref DataSet oDsTransTypeDetails)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            DataSet dsTemp = null;
            List<string> oListError = null;
            List<string> olstParams = null;
            List<string> olstSQLs = null;
            // Both flags start at -1, which matches neither query branch in the login-only path,
            // and they keep it only when the CD 2 lookup returns no row.
            int iSecurityEnabled = -1;
            int iShowIndepDocsFlag = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);

                // When validation fails, the method returns Failure without touching
                // oDsTransTypeDetails.
                if (ValidateGetGroupWiseTransTypeForProject(iOrderId,sLoginName) != CEnumerator.ReturnCode.Success)
                {
                    return eRetVal;
                }

                // A positive order id selects the project-specific lookup; zero or a negative
                // value selects the login-based lookup further down.
                if (iOrderId > 0)
                {
                    olstParams = new List<string>();
                    olstSQLs = new List<string>();
                    string sgroup_codes = string.Empty;

                    if (sLoginName.Length > 0)
                    {
                        DataSet ogroupset = new DataSet();

                        olstParams = new List<string>();
                        olstParams.Add(sLoginName);
                        olstParams.Add(iOrderId.ToString());

                        // SQL 331 receives the login name first, then the order id.
                        ogroupset = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 331, olstParams), false);

                        if ((ogroupset != null) && (ogroupset.Tables.Count > 0) && (ogroupset.Tables[0].Rows.Count > 0))
                        {
                            // The distinct GROUP_CODE values are joined with commas, so rows
                            // holding 5, 7 and 5 give "5,7". Field<int> throws if the column holds
                            // DBNull or a non-int type, and the catch then reports Failure.
                            sgroup_codes = string.Join(",", ogroupset.Tables[0].AsEnumerable().Select(x => x.Field<int>("GROUP_CODE")).Distinct().ToList());
                        }
                        olstParams = new List<string>();
                        olstParams.Add(iOrderId.ToString());
                        // The group list becomes two parameters, "IN" and " ( 5,7 ) " for the
                        // example above; with no groups, "=" and "0" are passed instead. Either
                        // way SQL 124 receives three parameters with the order id first.
                        if (sgroup_codes.Length > 0)
                        {
                            olstParams.Add("IN");
                            olstParams.Add(" ( " + sgroup_codes + " ) ");
                        }
                        else
                        {
                            olstParams.Add("=");
                            olstParams.Add("0");
                        }
                    }
                    else
                    {
                        // With no login name, SQL 124 receives ">" and "0" in place of a group
                        // filter.
                        olstParams.Add(iOrderId.ToString());
                        olstParams.Add(">");
                        olstParams.Add("0");
                    }

                    olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 124, olstParams));

                    // This overwrites the caller's DataSet, even when GetData returns null.
                    oDsTransTypeDetails = oDBManager.GetData(olstSQLs, false);

                    // Fallback: when SQL 124 yields null, no tables or no rows, SQL 72 with the
                    // order id and "0" replaces the result, and its result is kept whatever it
                    // holds.
                    if (oDsTransTypeDetails == null || oDsTransTypeDetails.Tables.Count <= 0 || oDsTransTypeDetails.Tables[0].Rows.Count <= 0)
                    {
                        olstParams = new List<string>();
                        olstSQLs = new List<string>();
                        olstParams.Add(iOrderId.ToString());
                        olstParams.Add("0");
                        olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 72, olstParams));
                        oDsTransTypeDetails = oDBManager.GetData(olstSQLs, false);
                    }

                    // Only the first table is renamed, and callers find it as TRANS_TYPE_DETAILS.
                    // A null result is left null and the method still returns Success, so Success
                    // does not promise any rows.
                    if (oDsTransTypeDetails != null && oDsTransTypeDetails.Tables.Count > 0)
                    {
                        oDsTransTypeDetails.Tables[0].TableName = "TRANS_TYPE_DETAILS";
                    }
                }
                else
                {
                    olstParams = new List<string>();
                    dsTemp = new DataSet();

                    olstParams.Add(sLoginName);
                    // CD 2 takes only the login name; its first row supplies both security flags.
                    dsTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CD, 2, olstParams), false);
                    if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                    {
                        // TryParse writes 0 on failure, so a row whose ENABLE_PROJ_SECURITY is
                        // DBNull gives 0, not -1, and selects SQL 129 below.
                        int.TryParse(dsTemp.Tables[0].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iSecurityEnabled);
                        int.TryParse(dsTemp.Tables[0].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowIndepDocsFlag);
                    }

                    olstParams = new List<string>();
                    olstSQLs = new List<string>();

                    olstParams.Add(sLoginName);
                    olstParams.Add("0");

                    // The flag pairs map as follows: security 0 gives SQL 129, security 1 with
                    // independent docs 1 gives SQL 129, and security 1 with independent docs 0
                    // gives SQL 130. Any other pair builds no statement, for example -1 and -1
                    // when CD 2 returned no row. Both queries receive the login name and "0".
                    if (iSecurityEnabled == 0 || (iSecurityEnabled == 1 && iShowIndepDocsFlag == 1))
                    {
                        olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 129, olstParams));
                    }
                    else if (iSecurityEnabled == 1 && iShowIndepDocsFlag == 0)
                    {
                        olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 130, olstParams));
                    }

                    // With no statement built, GetData is skipped, and oDsTransTypeDetails keeps
                    // whatever the caller passed in while the method still returns Success.
                    if (olstSQLs.Count > 0)
                    {
                        oDsTransTypeDetails = oDBManager.GetData(olstSQLs, false);
                    }

                    if (oDsTransTypeDetails != null && oDsTransTypeDetails.Tables.Count > 0)
                    {
                        oDsTransTypeDetails.Tables[0].TableName = "TRANS_TYPE_DETAILS";
                    }
                }

                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                oListError = new List<string>();
                oListError.Add(exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRM, 1, oListError, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oListError = null;
                olstParams = null;
                olstSQLs = null;
                dsTemp = null;
            }

            return eRetVal;
        }

        /// <summary>
        /// * Purpose			: Get Project wise group transmittal type config
        /// * DataProvided		: Order id, login name
        /// * DataReturned		: CEnumerator.ReturnCode
        /// </summary>
        public CEnumerator.ReturnCode GetGroupWiseTransmittalTypeForProject(int iOrderId, string sLoginName, ref DataSet oDsTransTypeDetails)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            List<string> oListError = null;
            List<string> olstParams = null;
            List<string> olstSQLs = null;
            DataSet dsTemp = null;
            int iSecurityEnabled = -1;
            int iShowIndepDocsFlag = -1;
            // Set true only when SQL 216 returns rows; once true, it blocks the SQL 72 fallback.
            Boolean bTransmitToFlag = false;
            DataSet groupset = null;
            string sgroup_codes = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);

                // Both inputs missing gives message PRM 89 and Failure. A null sLoginName throws
                // NullReferenceException here, which ends in the catch with message PRM 1.
                if (iOrderId <= 0 && sLoginName.Length <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRM, 89, null, 1));
                    return eRetVal;
                }

                // Group codes are gathered whenever a login name is given, before the order-id
                // branch, so both branches can use them. SQL 332 receives the login name, then the
                // order id, which may be zero or negative here.
                if (sLoginName.Length > 0)
                {
                    groupset = new DataSet();

                    olstParams = new List<string>();
                    olstParams.Add(sLoginName);
                    olstParams.Add(iOrderId.ToString());

                    groupset = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 332, olstParams), false);

                    if ((groupset != null) && (groupset.Tables.Count > 0) && (groupset.Tables[0].Rows.Count > 0))
                    {
                        // This uses the same join as above: rows 5, 7 and 5 give "5,7".
                        sgroup_codes = string.Join(",", groupset.Tables[0].AsEnumerable().Select(x => x.Field<int>("GROUP_CODE")).Distinct().ToList());
                    }
                }

                if (iOrderId > 0)
                {
                    olstParams = new List<string>();
                    olstSQLs = new List<string>();


                    // Unlike SQL 124 above, SQL 213 receives the bare comma list, such as "5,7",
                    // with no operator or parentheses. Its parameters are the order id, the codes,
                    // "0" and the login name.
                    if (sgroup_codes.Length > 0)
                    {
                        olstParams.Add(iOrderId.ToString());

                        olstParams.Add(sgroup_codes);
                        olstParams.Add("0");
                        olstParams.Add(sLoginName);

                        olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 213, olstParams));
                        olstParams = new List<string>();
                        olstParams.Add(iOrderId.ToString());

                        olstParams.Add("0");
                        
                        dsTemp = new DataSet();                        
                        // SQL 216, with the order id and "0", runs at once through its own GetData
                        // call, separately from the main query list, and any row it returns sets
                        // the flag.
                        dsTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 216, olstParams), false);
                        if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                        {
                            bTransmitToFlag = true;
                        }
                    }
                    else
                    {
                        olstParams.Add(iOrderId.ToString());

                        olstParams.Add("0");
                        olstParams.Add(sLoginName);
                        // Without group codes, SQL 212 receives the order id, "0" and the login
                        // name, which is empty when only an order id was given.
                        olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 212, olstParams));
                    }

                    // The main query runs after SQL 216 and overwrites the caller's DataSet.
                    oDsTransTypeDetails = oDBManager.GetData(olstSQLs, false);

                    // The fallback to SQL 72 runs only when SQL 216 found nothing and the main
                    // result is empty. Example: groups are found, SQL 213 returns no rows and SQL
                    // 216 returns one row, so the empty SQL 213 result is kept.
                    if (!bTransmitToFlag)
                    {
                        if (oDsTransTypeDetails == null || oDsTransTypeDetails.Tables.Count <= 0 || oDsTransTypeDetails.Tables[0].Rows.Count <= 0)
                        {
                            olstParams = new List<string>();
                            olstSQLs = new List<string>();
                            olstParams.Add(iOrderId.ToString());
                            olstParams.Add("0");
                            olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 72, olstParams));
                            oDsTransTypeDetails = oDBManager.GetData(olstSQLs, false);
                        }
                    }

                    if (oDsTransTypeDetails != null && oDsTransTypeDetails.Tables.Count > 0)
                    {
                        // Only the first table is renamed; a null result stays null under Success.
                        oDsTransTypeDetails.Tables[0].TableName = "TRANS_TYPE_DETAILS";
                    }
                }
                else
                {
                    olstParams = new List<string>();
                    dsTemp = new DataSet();
                    olstParams.Add(sLoginName);
                    // The guard above ensures the login name is non-empty in this branch, so the
                    // group lookup has already run.
                    dsTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CD, 2, olstParams), false);
                    if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsTemp.Tables[0].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iSecurityEnabled);
                        int.TryParse(dsTemp.Tables[0].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowIndepDocsFlag);
                    }

                    olstParams = new List<string>();
                    olstSQLs = new List<string>();


                    // This uses the same flag table as the trans type method, with SQL 214 and 215
                    // in place of 129 and 130. The first parameter is the group list, or "-1" when
                    // the login has no groups, followed by "0" and the login name.
                    if (iSecurityEnabled == 0 || (iSecurityEnabled == 1 && iShowIndepDocsFlag == 1))
                    {
                        if (sgroup_codes.Length > 0)
                        {
                            olstParams.Add(sgroup_codes);
                        }
                        else
                        {
                            olstParams.Add("-1");
                        }
                        olstParams.Add("0");
                        olstParams.Add(sLoginName);
                        olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 214, olstParams));
                    }
                    else if (iSecurityEnabled == 1 && iShowIndepDocsFlag == 0)
                    {
                        if (sgroup_codes.Length > 0)
                        {
                            olstParams.Add(sgroup_codes);
                        }
                        else
                        {
                            olstParams.Add("-1");
                        }
                        olstParams.Add("0");
                        olstParams.Add(sLoginName);
                        olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 215, olstParams));
                    }

                    // Flag pairs outside both branches build no statement, and the caller's
                    // DataSet is left as passed while Success is still returned.
                    if (olstSQLs.Count > 0)
                    {
                        oDsTransTypeDetails = oDBManager.GetData(olstSQLs, false);
                    }

                    if (oDsTransTypeDetails != null && oDsTransTypeDetails.Tables.Count > 0)
                    {
                        oDsTransTypeDetails.Tables[0].TableName = "TRANS_TYPE_DETAILS";
                    }
                }

                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // This reports the same way as the other methods: the exception message is wrapped
                // in message PRM 1 on moBaton, and eRetVal stays Failure.
                oListError = new List<string>();
                oListError.Add(exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRM, 1, oListError, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oListError = null;
                olstParams = null;
                olstSQLs = null;
                dsTemp = null;
                groupset = null;
            }

            return eRetVal;
        }

        /// <summary>
        /// * Purpose			: Get Project wise group submittal type config
        /// * DataProvided		: Order id, login name
        /// * DataReturned		: CEnumerator.ReturnCode
        /// </summary>
        public CEnumerator.ReturnCode GetGroupWiseSubmittalTypeForProject(int iOrderId, string sLoginName, ref DataSet oDsSubmittalTypeDetails)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;
            DataSet dsTemp = null;
            DataSet dsTemp1 = null;
            List<string> olstErrorList = null;
            List<string> olstParams = null;
            List<string> olstSQLs = null;
            // Holds a single group code, not a list; it stays -1 when no login name is given.
            int iDocNumSeqGroupCode = -1;
            int iSecurityEnabled = -1;
            int iShowIndepDocsFlag = -1;
            Boolean bTransmitToFlag = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);

                if (iOrderId <= 0 && sLoginName.Length <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRM, 89, null, 1));
                    return eRetVal;
                }

                if (sLoginName.Length > 0)
                {
                    dsTemp = null;
                    dsTemp = new DataSet();

                    // The parameter DataSet pairs LOGIN_NAME with the login and IS_PRIMARY with 1;
                    // GetFieldValue uses it to read GROUP_CODE from USERS_IN_GROUP into
                    // iDocNumSeqGroupCode.
                    CSQLManager.MakeParm(ref dsTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String,
                        sLoginName);
                    CSQLManager.MakeParm(ref dsTemp, "IS_PRIMARY", CEnumerator.DBManager.DataTypes.Number,
                        "1");
                    oDBManager.GetFieldValue<int>("USERS_IN_GROUP", "GROUP_CODE", ref iDocNumSeqGroupCode, dsTemp);
                }

                if (iOrderId > 0)
                {
                    olstParams = new List<string>();
                    olstSQLs = new List<string>();

                    // Only a positive group code counts. SQL 213 then receives the order id, that
                    // one code, "1" and the login name, which is the same SQL number the
                    // transmittal method uses, with "1" where that method passes "0".
                    if (iDocNumSeqGroupCode > 0)
                    {
                        olstParams.Add(iOrderId.ToString());

                        olstParams.Add(iDocNumSeqGroupCode.ToString());
                        olstParams.Add("1");
                        olstParams.Add(sLoginName);
                        olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 213, olstParams));
                        olstParams = new List<string>();
                        olstParams.Add(iOrderId.ToString());

                        olstParams.Add("1");

                        dsTemp1 = new DataSet();
                        // SQL 216, with the order id and "1", runs on its own, and any row it
                        // returns sets the flag that blocks the fallback.
                        dsTemp1 = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 216, olstParams), false);
                        if (dsTemp1 != null && dsTemp1.Tables.Count > 0 && dsTemp1.Tables[0].Rows.Count > 0)
                        {
                            bTransmitToFlag = true;
                        }
                    }
                    else
                    {
                        olstParams.Add(iOrderId.ToString());

                        olstParams.Add("1");
                        olstParams.Add(sLoginName);
                        // Without a positive group code, SQL 212 receives the order id, "1" and
                        // the login name.
                        olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 212, olstParams));
                    }

                    oDsSubmittalTypeDetails = oDBManager.GetData(olstSQLs, false);



                    // The fallback to SQL 72 (order id and "1") runs only when SQL 216 found
                    // nothing and the main result is empty.
                    if (!bTransmitToFlag)
                    {
                        if (oDsSubmittalTypeDetails == null || oDsSubmittalTypeDetails.Tables.Count <= 0 || 
                            oDsSubmittalTypeDetails.Tables[0].Rows.Count <= 0)
                        {
                            olstParams = new List<string>();
                            olstSQLs = new List<string>();
                            olstParams.Add(iOrderId.ToString());
                            olstParams.Add("1");
                            olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 72, olstParams));
                            oDsSubmittalTypeDetails = oDBManager.GetData(olstSQLs, false);
                        }
                    }

                    if (oDsSubmittalTypeDetails != null && oDsSubmittalTypeDetails.Tables.Count > 0)
                    {
                        // Callers find the first table as SUBMITTAL_TYPE_DETAILS; a null result
                        // stays null under Success.
                        oDsSubmittalTypeDetails.Tables[0].TableName = "SUBMITTAL_TYPE_DETAILS";
                    }
                }
                else
                {
                    olstParams = new List<string>();
                    dsTemp = new DataSet();
                    olstParams.Add(sLoginName);
                    // The guard ensures the login name is non-empty here, so the group-code lookup
                    // above has run.
                    dsTemp = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.CD, 2, olstParams), false);
                    if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsTemp.Tables[0].Rows[0]["ENABLE_PROJ_SECURITY"].ToString(), out iSecurityEnabled);
                        int.TryParse(dsTemp.Tables[0].Rows[0]["SHOW_PROJ_INDEPENDENT_DOCS"].ToString(), out iShowIndepDocsFlag);
                    }

                    olstParams = new List<string>();
                    olstSQLs = new List<string>();
                    // Only ENABLE_PROJ_SECURITY decides here: 1 gives SQL 339, and anything else,
                    // including -1 and 0, gives SQL 340. Unlike the other two getters, this path
                    // always builds a statement. Both queries receive the group code (possibly
                    // -1), "1" and the login name.
                    if (iSecurityEnabled == 1)
                    {
                        olstParams.Add(iDocNumSeqGroupCode.ToString());
                        olstParams.Add("1");

                        olstParams.Add(sLoginName);

                        olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 339, olstParams));
                    }
                    else
                    {
                        olstParams.Add(iDocNumSeqGroupCode.ToString());
                        olstParams.Add("1");
                        olstParams.Add(sLoginName);
                        olstSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.PRM, 340, olstParams));
                    }



                    if (olstSQLs.Count > 0)
                    {
                        oDsSubmittalTypeDetails = oDBManager.GetData(olstSQLs, false);
                    }

                    if (oDsSubmittalTypeDetails != null && oDsSubmittalTypeDetails.Tables.Count > 0)
                    {
                        oDsSubmittalTypeDetails.Tables[0].TableName = "SUBMITTAL_TYPE_DETAILS";
                    }
                }

                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception exc)
            {
                // This error path matches the other getters: message PRM 1 carrying the exception
                // text, with Failure returned.
                olstErrorList = new List<string>();
                olstErrorList.Add(exc.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PRM, 1, olstErrorList, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                dsTemp = null;
                dsTemp1 = null;
                olstErrorList = null;
                olstParams = null;
                olstSQLs = null;
            }

            return eRetVal;
        }

        /// <summary>
        /// * Purpose			: Get schema for Project wise group transmittal type config
        /// * DataProvided		: None
        /// * DataReturned		: Dataset
        ///                         Table name INPUT_MAIN with columns:
        ///                             1. PROCESS_ID
        ///                             2. ORDER_ID
        ///                         Table name INPUT_TRANS_TYPE_CODE_ADD with columns:
        ///                             1. PROCESS_ID
        ///                             2. TRANS_TYPE_CODE
        ///                             3. GROUP_CODE
        ///                         Table name INPUT_TRANS_TYPE_CODE_REMOVE with columns:
        ///                             1. PROCESS_ID
        ///                             2. TRANS_TYPE_CODE
        ///                             3. GROUP_CODE
        /// </summary>
        public DataSet GetSchemaManageGroupWiseTransmittalTypeForProject()
        {
            // Builds the same three tables and key as GetSchemaManageGroupWiseTransTypeForProject.
            // The two methods are written separately, so a column change in one does not carry
            // over to the other.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDtTemp = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);
                oDsSchema = new DataSet();

                oDtTemp = new DataTable();
                oDtTemp.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref oDtTemp, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number);
                oDsSchema.Tables.Add(oDtTemp);

                oDtTemp = new DataTable();
                oDtTemp.TableName = "INPUT_TRANS_TYPE_CODE_ADD";
                oTools.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref oDtTemp, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDtTemp, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Number);
                oDsSchema.Tables.Add(oDtTemp);

                oDtTemp = new DataTable();
                oDtTemp.TableName = "INPUT_TRANS_TYPE_CODE_REMOVE";
                oTools.AddInputDataColumn(ref oDtTemp, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                oTools.AddInputDataColumn(ref oDtTemp, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oDtTemp, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Number);
                oDsSchema.Tables.Add(oDtTemp);


                // PROCESS_ID is unique in INPUT_MAIN only; a second row with the same value throws
                // a ConstraintException, which reaches the caller because there is no catch.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDtTemp = null;
            }
            return oDsSchema;
        }
    }
}
