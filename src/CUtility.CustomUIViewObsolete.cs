/*
 * Handles two custom UI view actions for a genealogy key: marking views obsolete and making one
 * view the default. Each public action checks the input DataSet's shape, runs a private validator,
 * then builds numbered SQL statements through CSQLManager.GetSQL and sends them together in one
 * ExecuteSQL call. The validators look up the genealogy string, check admin rights and database
 * rows, and record failures as rows in a PROCESS_DETAILS table that ends up in the caller's
 * DataSet. Messages pile up on the shared moBaton, and a ReturnCode tells the caller whether to go
 * on. GetSchema methods build the empty input DataSets callers fill in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Obsolete
        /// <summary>
        /// Validates an obsolete request before any SQL runs. It returns NO_ERROR_SUCCESSFUL_RESULT
        /// only when every check passes. On failure, reasons go to moBaton.Messages and, for the
        /// later checks, to PROCESS_DETAILS rows merged into oDsInput.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCustomUIViewObsolete(DataSet oDsInput)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            // Every early return and the catch leave this as failed. It becomes success only at
            // the end, when mbRet is still true.
            CEnumerator.ReturnCode lrRet = CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT;
            CDBManager moDBManager = null;
            CTools moTools = null;
            List<string> lrList = null;
            // Later checks clear this flag instead of returning, so one call can record the admin,
            // missing-link and view-link failures together.
            bool mbRet = true;
            DataTable moDtProcessDetails = null;
            int miCustUIViewID = -1;
            int miGenealogyKey = -1;
            DataSet oDsParm = null;
            string msProduct = string.Empty;
            List<string> lrList2 = null;
            List<string> lrList3 = null;

            try
            {
                //***** Do not remove this comment *****
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INITIALIZE);

                moDBManager = new CDBManager(ref moBaton);
                moTools = new CTools(ref moBaton);

                // Two tables are required. INPUT_MAIN must be one of them and must have a row;
                // only its first row is read below. INPUT_VIEW_DTL is read later without its own
                // presence check here.
                if (oDsInput == null || oDsInput.Tables.Count < 2
                    || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 2));
                    return lrRet;
                }

                if (ValidateDataCustomUIViewObsolete(oDsInput) != CEnumerator.ReturnCode.NO_ERROR_SUCCESSFUL_RESULT)
                {
                    return lrRet;
                }

                moDBManager = new CDBManager(ref moBaton);

                moDtProcessDetails = new DataTable();

                // If GENO_KEY does not parse, TryParse sets the key to 0. For example, "abc"
                // becomes 0, and the lookup then runs for key "0".
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out miGenealogyKey);
                oDsParm = new DataSet();
                CSQLManager.MakeParm(ref oDsParm, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, miGenealogyKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // The genealogy string becomes the product text written into each PROCESS_DETAILS
                // row below.
                moDBManager.GetFieldValue<string>("GENEALOGY", "GENEALOGY_STRING", ref msProduct, oDsParm);

                // An empty result means no usable genealogy. The method returns with message 275
                // before any PROCESS_DETAILS table is created.
                if (String.IsNullOrEmpty(msProduct))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 275));
                    return lrRet;
                }

                // When the caller has no PROCESS_DETAILS table, the new one is added to oDsInput,
                // so filled rows land there directly. When one already exists, a separate table is
                // built, and its rows reach the caller only through the Merge calls on failure.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    moDtProcessDetails = moTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(moDtProcessDetails);
                }
                else
                {
                    moDtProcessDetails = moTools.CreateTableProcessDetails();
                }

                //******************************************************************
                //***** Only admin users can obsolete Custom UI views          *****
                //******************************************************************
                if (moTools.IsAdminUser(moBaton.msLoginName) == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 318));
                    // The detail text is the message just appended, taken as the last item of
                    // moBaton.Messages. The genealogy key fills both id slots, and -1 fills the
                    // numeric slot after the text.
                    moTools.FillProcessDetails(moDtProcessDetails, miGenealogyKey, "Obsolete", CEnumerator.Objects.CUSTOM_UI_VIEW, miGenealogyKey, msProduct, CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Error); ;
                    mbRet = false;
                }

                //**********************************************************************
                //***** Should not proceed if any required data is missing
                //***** in the UIView being obsoleted
                //**********************************************************************
                lrList2 = new List<string>();
                // Parameters for SQL 167 are the key and a comma list of distinct view IDs. For
                // example, key 12 with detail rows 4, 4, 9 gives ["12", "4,9"].
                lrList2.Add(miGenealogyKey.ToString());
                // Field<int> reads CUST_UI_VIEW_ID as an int, so the column must hold int values
                // for this cast to succeed.
                lrList2.Add(string.Join(",", oDsInput.Tables["INPUT_VIEW_DTL"].AsEnumerable().Select(row => row.Field<int>("CUST_UI_VIEW_ID")).Distinct().ToArray<int>()));
                lrList3 = new List<string>();
                lrList3.Add(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 167, lrList2));
                DataSet moDsLinksWithMissingRequiredDataOrLink = new DataSet();
                // The query's row count is compared with the full INPUT_VIEW_DTL row count,
                // duplicates included. In the example above that target is 3, even though only two
                // IDs were sent.
                if (moDBManager.GetData(lrList3).Tables[0].Rows.Count != oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 128));
                    moTools.FillProcessDetails(moDtProcessDetails, miGenealogyKey, "Obsolete", CEnumerator.Objects.CUSTOM_UI_VIEW, miGenealogyKey, msProduct, CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Error); ;
                    mbRet = false;
                }

                
                // Every detail row is checked, even after an earlier failure, so every failing
                // view leaves its own process detail.
                for (int liInd = 0; liInd < oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count; liInd++)
                {
                    // A CUST_UI_VIEW_ID that fails to parse is passed on as 0.
                    int.TryParse(oDsInput.Tables["INPUT_VIEW_DTL"].Rows[liInd]["CUST_UI_VIEW_ID"].ToString(), out miCustUIViewID);
                    
                    // The process details table is passed by ref, and the final argument is true.
                    // Any failed result clears mbRet and merges the current detail rows into
                    // oDsInput right away.
                    if (CheckViewLinkAffectivity(miCustUIViewID, miGenealogyKey, ref moDtProcessDetails, true) == CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT)
                    {
                        mbRet = false;
                        oDsInput.Merge(moDtProcessDetails);
                    }
                }

                // One final decision covers all checks. A single cleared flag turns the whole
                // request into a failure.
                if (mbRet)
                {
                    lrRet = CEnumerator.ReturnCode.NO_ERROR_SUCCESSFUL_RESULT;
                }
                else
                {
                    lrRet = CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT;
                    // The merge into oDsInput is what gets the detail rows back to the caller when
                    // the table was built separately above.
                    oDsInput.Merge(moDtProcessDetails);
                }
            }
            catch (Exception ex)
            {
                // An exception adds message 1 carrying the exception text. lrRet is assigned
                // success only as the last statement in the try, so this path always returns
                // failed.
                lrList = new List<string>();
                lrList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 1, lrList));
            }
            finally
            {
                //***** Do not remove this comment *****
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINALIZE);

                moDiagnostics = null;
                moDBManager = null;
                lrList = null;
                moTools = null;
                oDsParm = null;
                lrList2 = null;
                lrList3 = null;
            }
            return lrRet;
        }


        /// <summary>
        /// Public entry for obsoleting views. It rechecks the input shape, validates with
        /// ValidateCustomUIViewObsolete, then runs SQL 1023 once for each INPUT_VIEW_DTL row.
        /// Success means the validator passed and ExecuteSQL reported success.
        /// </summary>
        public CEnumerator.ReturnCode CustomUIViewObsolete(DataSet oDsInput)
        {
            List<string> oSQLList = null;
            CEnumerator.ReturnCode lrRet = CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT;
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            List<string> lrList = null;
            List<string> sqlParams = null;
            
            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INITIALIZE);

                // The same shape check as the validator runs here too, so a bad DataSet stops with
                // message 2 before validation starts.
                if (oDsInput == null || oDsInput.Tables.Count < 2
                    || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 2));
                    return lrRet;
                }

                // Only an explicit failed code stops the run here. The validator shown assigns
                // only the failed and successful codes.
                if (ValidateCustomUIViewObsolete(oDsInput) == CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT)
                {
                    return lrRet;
                }

                oSQLList = new List<string>();
                moDBManager = new CDBManager(ref moBaton);

                // With no INPUT_VIEW_DTL rows, no statements are built, and the method ends up
                // returning failed without adding a message of its own.
                if (oDsInput.Tables.Contains("INPUT_VIEW_DTL") && oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count > 0)
                {
                    for (int lCntr = 0; lCntr < oDsInput.Tables["INPUT_VIEW_DTL"].Rows.Count; lCntr++)
                    {
                        sqlParams = new List<string>();

                        // Each statement gets the single INPUT_MAIN genealogy key plus that row's
                        // view ID. Two detail rows with IDs 4 and 9 and key 12 give statements
                        // from ["12","4"] and ["12","9"].
                        sqlParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString());
                        sqlParams.Add(oDsInput.Tables["INPUT_VIEW_DTL"].Rows[lCntr]["CUST_UI_VIEW_ID"].ToString());

                        oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 1023, sqlParams));
                    }
                }

                if (oSQLList.Count > 0)
                {
                    // All statements go to ExecuteSQL in one list. Only its successful code turns
                    // lrRet to success.
                    if (moDBManager.ExecuteSQL(oSQLList) == CEnumerator.ReturnCode.NO_ERROR_SUCCESSFUL_RESULT)
                    {
                        lrRet = CEnumerator.ReturnCode.NO_ERROR_SUCCESSFUL_RESULT;
                    }
                }
            }
            catch (Exception ex)
            {
                lrList = new List<string>();
                lrList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 1, lrList));
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINALIZE);

                moDiagnostics = null;
                lrList = null;
                moDBManager = null;
                oSQLList = null;
                sqlParams = null;
            }

            return lrRet;
        }
        #endregion Obsolete

        /// <summary>
        /// Builds the empty input DataSet for the make-default action: one INPUT_MAIN table with
        /// PROCESS_ID, GENO_KEY and CUST_UI_VIEW_ID number columns. There is no catch, so an
        /// exception passes to the caller after FINALIZE runs.
        /// </summary>
        public DataSet GetSchemaCustomUIMakeDefault()
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            DataSet lrDSet = null;
            DataTable lrDTable = null;
            try
            {
                //***** Do not remove this comment *****
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INITIALIZE);

                CTools moTools = new CTools(ref moBaton);

                lrDTable = new DataTable();
                lrDSet = new DataSet();

                lrDTable.TableName = "INPUT_MAIN";
                moTools.AddInputDataColumn(ref lrDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                moTools.AddInputDataColumn(ref lrDTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number);
                moTools.AddInputDataColumn(ref lrDTable, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.Number);
                lrDSet.Tables.Add(lrDTable);
                // PROCESS_ID is the primary key, so adding a second row with the same PROCESS_ID
                // throws a ConstraintException in the DataTable itself.
                lrDSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { lrDSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                //***** Do not remove this comment *****
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINALIZE);

                moDiagnostics = null;
                lrDTable = null;
            }
            return lrDSet;
        }


        /// <summary>
        /// Checks the make-default input's columns before any database work. Null input gives
        /// message 2 and no tables gives message 36. Otherwise CTools.ValidateInputDataTable
        /// decides the result, and its messages are gathered into oMsgList.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCustomUIMakeDefault(DataSet oDsInput)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lrRet = CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT;
            string msTablesToCheck = string.Empty;
            string msNonNullColumnsToCheck = string.Empty;
            string msUniqueColumnsToCheck = string.Empty;
            List<CMessage> oMsgList = null;
            List<string> lrList = null;

            try
            {
                //***** Do not remove this comment *****
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INITIALIZE);

                if (oDsInput != null)
                {
                    // This early return happens before oMsgList is created, so the finally block
                    // adds nothing extra for this case.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 36));
                        return lrRet;
                    }

                    oMsgList = new List<CMessage>();
                    CTools moTools = new CTools(ref moBaton);

                    msTablesToCheck = "INPUT_MAIN";
                    // Column lists are comma-separated names handed to ValidateInputDataTable as
                    // one string. All three input columns must be non-null.
                    msNonNullColumnsToCheck = "PROCESS_ID,GENO_KEY,CUST_UI_VIEW_ID";
                    // The same three columns are named for the uniqueness check.
                    msUniqueColumnsToCheck = "PROCESS_ID,GENO_KEY,CUST_UI_VIEW_ID";

                    // Only a true result from the table validation sets success; a false result
                    // keeps failed with whatever messages it put in oMsgList.
                    if (moTools.ValidateInputDataTable(CEnumerator.Modules.Utility, ref oMsgList, ref oDsInput, msTablesToCheck, msNonNullColumnsToCheck, msUniqueColumnsToCheck))
                    {
                        lrRet = CEnumerator.ReturnCode.NO_ERROR_SUCCESSFUL_RESULT;                        
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 2));
                }
            }
            catch (Exception ex)
            {
                lrList = new List<string>();
                lrList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 1, lrList));
            }
            finally
            {
                // The copy is done in finally, so messages gathered before an exception still
                // reach moBaton after message 1.
                if (oMsgList != null && oMsgList.Count > 0)
                {
                    moBaton.Messages.AddRange(oMsgList);
                }

                //***** Do not remove this comment *****
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINALIZE);

                lrList = null;
                oMsgList = null;
                moDiagnostics = null;
            }
            return lrRet;
        }


        /// <summary>
        /// Validates a make-default request. The input must have a genealogy string, the user must
        /// be an admin, and the named view must have a CUSTOM_UI_VIEW_LINK row for the genealogy
        /// key. Failures after the genealogy lookup are recorded in PROCESS_DETAILS and merged into
        /// oDsInput.
        /// </summary>
        private CEnumerator.ReturnCode ValidateCustomUIMakeDefault(DataSet oDsInput)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lrRet = CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT;
            CDBManager moDBManager = null;
            CTools moTools = null;
            List<string> lrList = null;
            bool mbRet = true;
            DataTable moDtProcessDetails = null;
            int miCustUIViewID = -1;
            int miGenealogyKey = -1;
            DataSet oDsParm = null;
            string msProduct = string.Empty;
            

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INITIALIZE);

                moDBManager = new CDBManager(ref moBaton);
                moTools = new CTools(ref moBaton);

                // Unlike the obsolete path, one table is enough here, since only INPUT_MAIN is
                // read.
                if (oDsInput == null || oDsInput.Tables.Count < 1
                    || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 2));
                    return lrRet;
                }

                if (ValidateDataCustomUIMakeDefault(oDsInput) != CEnumerator.ReturnCode.NO_ERROR_SUCCESSFUL_RESULT)
                {
                    return lrRet;
                }

                moDBManager = new CDBManager(ref moBaton);

                moDtProcessDetails = new DataTable();

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString(), out miCustUIViewID);
                // An unparsable GENO_KEY becomes 0, and every lookup below then uses key "0".
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString(), out miGenealogyKey);

                oDsParm = new DataSet();

                CSQLManager.MakeParm(ref oDsParm, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, miGenealogyKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                moDBManager.GetFieldValue<string>("GENEALOGY", "GENEALOGY_STRING", ref msProduct, oDsParm);


                // An empty genealogy string returns failed with message 275 before any
                // PROCESS_DETAILS table exists.
                if (String.IsNullOrEmpty(msProduct))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 275));
                    return lrRet;
                }

                // As in the obsolete validator, only a newly added table gets rows directly; an
                // existing one receives them only through the merge at the end.
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    moDtProcessDetails = moTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(moDtProcessDetails);
                }
                else
                {
                    moDtProcessDetails = moTools.CreateTableProcessDetails();
                }

                //******************************************************************
                //***** Only admin users can set default Custom UI views        *****
                //******************************************************************
                if (moTools.IsAdminUser(moBaton.msLoginName) == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 319));
                    // The failure is recorded with the action text "Set Default View". The message
                    // just added to moBaton is the detail text.
                    moTools.FillProcessDetails(moDtProcessDetails, miGenealogyKey, "Set Default View", CEnumerator.Objects.CUSTOM_UI_VIEW, miGenealogyKey, msProduct, CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Error); ;
                    mbRet = false;
                }

                
                


                //********************************************************************
                //***** Validate that Custom UI View being set as "Default" exists
                //********************************************************************
                oDsParm = new DataSet();
                // A new parameter set is started for the count, filtering CUSTOM_UI_VIEW_LINK on
                // the raw CUST_UI_VIEW_ID text and the parsed genealogy key together.
                CSQLManager.MakeParm(ref oDsParm, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref oDsParm, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, miGenealogyKey.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                // Zero matching rows means the view is not linked to this genealogy. That adds
                // message 128 and a detail row, but checking still finishes normally.
                if (moDBManager.GetRowCount("CUSTOM_UI_VIEW_LINK", "CUST_UI_VIEW_ID", oDsParm) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 128));
                    moTools.FillProcessDetails(moDtProcessDetails, miGenealogyKey, "Set Default View", CEnumerator.Objects.CUSTOM_UI_VIEW, miGenealogyKey, msProduct, CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Error); ;
                    mbRet = false;
                }

                if (mbRet)
                {
                    lrRet = CEnumerator.ReturnCode.NO_ERROR_SUCCESSFUL_RESULT;
                }
                else
                {
                    lrRet = CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT;
                    // Detail rows are merged only on failure. A successful validation leaves
                    // oDsInput unchanged apart from a PROCESS_DETAILS table possibly added above.
                    oDsInput.Merge(moDtProcessDetails);
                }
            }
            catch (Exception ex)
            {
                lrList = new List<string>();
                lrList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 1, lrList));
            }
            finally
            {
                //***** Do not remove this comment *****
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINALIZE);

                moDiagnostics = null;
                moDBManager = null;
                lrList = null;
                moTools = null;
                oDsParm = null;
            }
            return lrRet;
        }

        /// <summary>
        /// Public entry for setting the default view. After validation it runs SQL 1020 with the
        /// genealogy key, then SQL 1021 with the key and view ID, both in one ExecuteSQL call, in
        /// that order.
        /// </summary>
        public CEnumerator.ReturnCode CustomUIMakeDefault(DataSet oDsInput)
        {
            List<string> oSQLList = null;
            CEnumerator.ReturnCode lrRet = CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT;
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            List<string> lrList = null;
            List<string> sqlParams = null;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INITIALIZE);

                if (oDsInput == null || oDsInput.Tables.Count < 1
                    || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 2));
                    return lrRet;
                }

                // A failed validation returns here; its messages and process details are already
                // in moBaton and oDsInput.
                if (ValidateCustomUIMakeDefault(oDsInput) == CEnumerator.ReturnCode.NO_ERROR_FAILED_RESULT)
                {
                    return lrRet;
                }

                oSQLList = new List<string>();
                moDBManager = new CDBManager(ref moBaton);

                sqlParams = new List<string>();
                // Both statements use the first INPUT_MAIN row only. Extra rows in INPUT_MAIN are
                // ignored.
                sqlParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"].ToString());
                // GetSQL returns a string, so statement 1020 is built from the list as it stands
                // now, holding only the genealogy key.
                oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 1020, sqlParams));

                // The same list is then extended, so statement 1021 gets [GENO_KEY,
                // CUST_UI_VIEW_ID]. For example, key 12 and view 7 give ["12"] for 1020 and
                // ["12","7"] for 1021.
                sqlParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CUST_UI_VIEW_ID"].ToString());
                oSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Utility, 1021, sqlParams));


                // Two statements were just added, so this test always passes on this path.
                if (oSQLList.Count > 0)
                {
                    if (moDBManager.ExecuteSQL(oSQLList) == CEnumerator.ReturnCode.NO_ERROR_SUCCESSFUL_RESULT)
                    {
                        lrRet = CEnumerator.ReturnCode.NO_ERROR_SUCCESSFUL_RESULT;
                    }
                }
            }
            catch (Exception ex)
            {
                lrList = new List<string>();
                lrList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Utility, 1, lrList));
            }
            finally
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINALIZE);

                moDiagnostics = null;
                lrList = null;
                moDBManager = null;
                oSQLList = null;
                sqlParams = null;
            }

            return lrRet;
        }


        /// <summary>
        /// Builds the empty input DataSet for ordering view links. INPUT_MAIN holds PROCESS_ID,
        /// GENO_KEY and CUST_UI_VIEW_ID, and INPUT_ORDER_DTL holds PROCESS_ID and ORDER_ID rows.
        /// There is no catch, so exceptions reach the caller after FINALIZE.
        /// </summary>
        public DataSet GetSchemaCustomUIViewOrderLink()
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            DataSet lrDSet = null;
            DataTable lrDTable = null;
            try
            {
                //***** Do not remove this comment *****
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.INITIALIZE);

                CTools moTools = new CTools(ref moBaton);

                lrDTable = new DataTable();
                lrDSet = new DataSet();

                lrDTable.TableName = "INPUT_MAIN";
                moTools.AddInputDataColumn(ref lrDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                moTools.AddInputDataColumn(ref lrDTable, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number);
                moTools.AddInputDataColumn(ref lrDTable, "CUST_UI_VIEW_ID", CEnumerator.DBManager.DataTypes.Number);
                lrDSet.Tables.Add(lrDTable);

                // The variable is pointed at a new table only after the first one was added to the
                // DataSet, so INPUT_MAIN keeps its columns.
                lrDTable = new DataTable();
                lrDTable.TableName = "INPUT_ORDER_DTL";
                moTools.AddInputDataColumn(ref lrDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Number);
                moTools.AddInputDataColumn(ref lrDTable, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number);
                lrDSet.Tables.Add(lrDTable);

                // Only INPUT_MAIN gets a primary key. INPUT_ORDER_DTL accepts repeated PROCESS_ID
                // or ORDER_ID values.
                lrDSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { lrDSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                //***** Do not remove this comment *****
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINALIZE);

                moDiagnostics = null;
                lrDTable = null;
            }
            return lrDSet;
        }
    }
}
