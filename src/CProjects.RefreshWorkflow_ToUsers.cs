/*
 * Rebuilds and re-runs the workflow for one order after resources or roles were added or removed,
 * then hands any resulting batch mail off to run in the background. The order ID and a system
 * setting pick four SQL texts; these are run unfiltered or wrapped per change list with the
 * affected logins. The returned rows are merged and split into INPUT_MAIN, INPUT_RESOURCES and
 * PROCESS_DETAILS tables for CWorkflow.WFProcess. On success any batch mail IDs become
 * MAIL_PROCESS rows for CMail; on failure per-process status and error columns are merged back
 * into the caller's PROCESS_DETAILS table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Refreshes the workflow of an order for the resources and roles that were added or removed.
        /// </summary>
        public CEnumerator.ReturnCode RefreshWorkflow_ToUsers(ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            CMail oCMail = new CMail(ref moBaton);
            // rc stays Failed unless the workflow call succeeds or no data is found, so every
            // early throw reports Failed.
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.Failed;
            CWorkflow oWorkFlow = null;
            List<string> oTokens = null;
            List<string> lSQL = null;
            List<string> lSQLQuery = new List<string>();
            string sSQL1 = string.Empty, sSQL2 = string.Empty, sSQL = string.Empty, sCSVSecuredResources = string.Empty;
            string sSQLSecuritySQL1 = string.Empty, sSQlSecuritySQL2 = string.Empty;
            DataSet oDsInputLocalSQL = null;
            DataTable dt = null, dtFinal = null, dtInputResources = null, dtTblProcessDetailsWithProcessID = null;

            DataColumn dcRDoNow = null;
            int iOrderID = -1, iShowWfEntry = 0;
            DataSet oDsMailSchema = new DataSet();
            DataSet result = null; CTools oTools = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDB = new CDBManager(ref moBaton);
                // The caller must pass at least five tables and an INPUT_MAIN row; anything less
                // throws and lands in the catch, which logs the message and returns Failed.
                if (oDsInput == null || oDsInput.Tables.Count < 5 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2, null, 1));
                }
                // If ORDER_ID does not parse, TryParse sets iOrderID to 0 rather than keeping -1,
                // and the queries then run for order 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                // A failed config read is only logged; iShowWfEntry stays 0, so the status filter
                // below is applied.
                if (oDB.GetFieldValue<int>("SYS_CONFIG", "SHOW_FC_WF_ENTRY", ref iShowWfEntry, null) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 234, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);
                }

                // Each of SQL 29 to 32 takes the same two tokens: the order ID and either nothing
                // or a status filter clause. With iShowWfEntry 0 and order 57 the tokens are "57"
                // and "AND ISNULL(WRSS2.STATUS,-1)=-1".
                oTokens = new List<string>();
                oTokens.Add(iOrderID.ToString());
                if (iShowWfEntry == 1)
                {
                    oTokens.Add("");
                }
                else { oTokens.Add("AND ISNULL(WRSS2.STATUS,-1)=-1"); }

                sSQL1 = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 29, oTokens);

                oTokens = new List<string>();
                oTokens.Add(iOrderID.ToString());
                if (iShowWfEntry == 1) {
                    oTokens.Add("");
                }
                else { oTokens.Add("AND ISNULL(WRSS2.STATUS,-1)=-1"); }

                sSQL2 = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 30, oTokens);

                oTokens = new List<string>();
                oTokens.Add(iOrderID.ToString());

                if (iShowWfEntry == 1)
                {
                    oTokens.Add("");
                }
                else { oTokens.Add("AND ISNULL(WRSS2.STATUS,-1)=-1"); }
                
                sSQLSecuritySQL1 = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 31, oTokens);

                oTokens = new List<string>();
                oTokens.Add(iOrderID.ToString());
                if (iShowWfEntry == 1)
                {
                    oTokens.Add("");
                }
                else { oTokens.Add("AND ISNULL(WRSS2.STATUS,-1)=-1"); }
                sSQlSecuritySQL2 = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 32, oTokens);

                // With no change lists at all, one query joins all four texts with UNION ALL, so
                // the four must return the same column layout.
                if (oDsInput.Tables["INPUT_ADD_RESOURCES"].Rows.Count < 1 && oDsInput.Tables["INPUT_ADD_ROLE"].Rows.Count < 1 &&
                    oDsInput.Tables["INPUT_REMOVE_RESOURCES"].Rows.Count < 1 && oDsInput.Tables["INPUT_REMOVE_ROLE"].Rows.Count < 1)
                {
                     sSQL =  $"{sSQL1 } UNION ALL {sSQL2} UNION ALL {sSQLSecuritySQL1} UNION ALL {sSQlSecuritySQL2}";
                    lSQLQuery.Add(sSQL);
                }
                else
                {
                    #region WF Load
                    // Each non-empty change list adds its own query to lSQLQuery, and GetData
                    // returns all of their results together.
                    if (oDsInput.Tables["INPUT_ADD_RESOURCES"].Rows.Count > 0)
                    {
                        // Each login becomes N followed by the name wrapped in the quote marker,
                        // and an apostrophe inside the name becomes two markers. With M as the
                        // marker, logins ann and o'neil give NMannM,NMoMMneilM.
                        for (int iLoop = 0; iLoop < oDsInput.Tables["INPUT_ADD_RESOURCES"].Rows.Count; iLoop++)
                        {
                            if (sCSVSecuredResources.Length < 1)
                            {
                                sCSVSecuredResources = "N*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_ADD_RESOURCES"].Rows[iLoop]["LOGIN_NAME"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*") + "*_NCS_SINGLE_QUOTES_*";
                            }
                            else { sCSVSecuredResources += ",N*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_ADD_RESOURCES"].Rows[iLoop]["LOGIN_NAME"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*") + "*_NCS_SINGLE_QUOTES_*"; }
                        }
                        // The inner SQL has its own quotes swapped for the marker before it is
                        // passed as a token to SQL 33, together with the login list.
                        sSQL = sSQL1 + " UNION ALL " + sSQL2;
                        oTokens = new List<string>();
                        oTokens.Add(sSQL.Replace("'",@"*_NCS_SINGLE_QUOTES_*"));
                        oTokens.Add(sCSVSecuredResources);
                        lSQLQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 33, oTokens));
                    }
                    if (oDsInput.Tables["INPUT_ADD_ROLE"].Rows.Count > 0)
                    {
                        // sCSVSecuredResources is not cleared between sections, so this list also
                        // carries every login from the added resources before it.
                        for (int iLoop = 0; iLoop < oDsInput.Tables["INPUT_ADD_ROLE"].Rows.Count; iLoop++)
                        {
                            if (sCSVSecuredResources.Length < 1)
                            {
                                sCSVSecuredResources = "N*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_ADD_ROLE"].Rows[iLoop]["LOGIN_NAME"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*") + "*_NCS_SINGLE_QUOTES_*";
                            }
                            else { sCSVSecuredResources += ",N*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_ADD_ROLE"].Rows[iLoop]["LOGIN_NAME"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*") + "*_NCS_SINGLE_QUOTES_*"; }
                        }
                        // Added roles use only SQL 30, while added resources use SQL 29 and 30.
                        sSQL = sSQL2;
                        oTokens = new List<string>();
                        oTokens.Add(sSQL.Replace("'", @"*_NCS_SINGLE_QUOTES_*"));
                        oTokens.Add(sCSVSecuredResources);
                        lSQLQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 33, oTokens));
                    }
                    #endregion
                    #region Security load
                    if (oDsInput.Tables["INPUT_REMOVE_RESOURCES"].Rows.Count > 0)
                    {
                        for (int iLoop = 0; iLoop < oDsInput.Tables["INPUT_REMOVE_RESOURCES"].Rows.Count; iLoop++)
                        {
                            if (sCSVSecuredResources.Length < 1)
                            {
                                sCSVSecuredResources = "N*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_REMOVE_RESOURCES"].Rows[iLoop]["LOGIN_NAME"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*") + "*_NCS_SINGLE_QUOTES_*";
                            }
                            else { sCSVSecuredResources += ",N*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_REMOVE_RESOURCES"].Rows[iLoop]["LOGIN_NAME"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*") + "*_NCS_SINGLE_QUOTES_*"; }
                        }
                        // Removals use the security texts SQL 31 and 32, and the login list still
                        // holds the logins of both add sections.
                        sSQL = sSQLSecuritySQL1 + " UNION ALL " + sSQlSecuritySQL2;
                        oTokens = new List<string>();
                        oTokens.Add(sSQL.Replace("'", @"*_NCS_SINGLE_QUOTES_*"));
                        oTokens.Add(sCSVSecuredResources);
                        lSQLQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 33, oTokens));
                    }
                    if (oDsInput.Tables["INPUT_REMOVE_ROLE"].Rows.Count > 0)
                    {
                        for (int iLoop = 0; iLoop < oDsInput.Tables["INPUT_REMOVE_ROLE"].Rows.Count; iLoop++)
                        {
                            if (sCSVSecuredResources.Length < 1)
                            {
                                sCSVSecuredResources = "N*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_REMOVE_ROLE"].Rows[iLoop]["LOGIN_NAME"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*") + "*_NCS_SINGLE_QUOTES_*";
                            }
                            else { sCSVSecuredResources += ",N*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_REMOVE_ROLE"].Rows[iLoop]["LOGIN_NAME"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_**_NCS_SINGLE_QUOTES_*") + "*_NCS_SINGLE_QUOTES_*"; }
                        }
                        // Removed roles use only SQL 32.
                        sSQL = sSQlSecuritySQL2;
                        oTokens = new List<string>();
                        oTokens.Add(sSQL.Replace("'", @"*_NCS_SINGLE_QUOTES_*"));
                        oTokens.Add(sCSVSecuredResources);
                        lSQLQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 33, oTokens));
                    }
                    #endregion
                }
                // All queries built above are sent in a single call; a null or table-less result
                // yields NOTFOUND.
                result = oDB.GetData(lSQLQuery, false);
                if (result != null && result.Tables.Count > 0)
                {
                    
                    oDsInputLocalSQL = new DataSet();

                    //DataSets for Workflow

                    dt = new DataTable();
                    dtFinal = new DataTable();
                    dtInputResources = new DataTable();
                    dtTblProcessDetailsWithProcessID = new DataTable();

                    // DataTable.Merge without a primary key appends the rows and adds any columns
                    // it lacks, so dt ends up holding the rows of every result table.
                    for (int i = 0; i < result.Tables.Count; i++)
                    { /// Merge all the datatables in the dataset returned from the above refresh queries into a single DT for further processing
                      /// which will have all processes refreshed, co-workers and the list of resources
                        dt.Merge(result.Tables[i]);
                    }

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        DataTable CopyUniCDT = new DataTable();

                        #region Main Merging
                        string[] cols = { "PROCESS_ID", "RUN_ID", "STAGE_ID", "ROUTING_COMMENTS" };

                        //merging the datatables with the key of  processid runid and stagid using copytable method
                        DataView view = new DataView(dt); 
                        // ToTable with true keeps only distinct combinations of the listed
                        // columns, so rows that differ only in other columns collapse here.
                        CopyUniCDT = view.ToTable(true, cols); //Special parameter to set to true only single/distinct rows are copied
                        // The key joins the four values with a pipe. PROCESS_ID 12, RUN_ID 3, a
                        // null STAGE_ID and comment ok give 12|3||ok, because a null int? turns
                        // into an empty string. Field<long> and Field<int> throw if the columns
                        // hold other types.
                        dtFinal = (from row in CopyUniCDT.AsEnumerable()

                                   group row by(row.Field<long>("PROCESS_ID").ToString() + "|" + row.Field<int>("RUN_ID").ToString() + "|" + row.Field<int?>("STAGE_ID").ToString() + "|" + (row.Field<string>("ROUTING_COMMENTS"))) into g


                                   select g.OrderBy(r => r.Field<Int64>("PROCESS_ID"))
                                           .First()).CopyToDataTable(); //Convert the query-result back to a datatable

                        dtFinal.TableName = "INPUT_MAIN";

                        // A new column with a DefaultValue fills every existing row, so each
                        // process starts with SKIP_REASSIGN_SECURITY 1.
                        if (!dtFinal.Columns.Contains("SKIP_REASSIGN_SECURITY"))
                        {
                            dcRDoNow = new DataColumn();
                            dcRDoNow.ColumnName = "SKIP_REASSIGN_SECURITY";
                            dcRDoNow.DataType = typeof(int);
                            dcRDoNow.AllowDBNull = false;
                            dcRDoNow.DefaultValue = 1;
                            dtFinal.Columns.Add(dcRDoNow);
                        }
                        // Setting this key requires each PROCESS_ID to appear only once in
                        // dtFinal. Two runs, stages or comments for the same process make it
                        // throw, and the catch then returns Failed.
                        dtFinal.PrimaryKey = new DataColumn[] { dtFinal.Columns["PROCESS_ID"] };

                        // The resource rows list each login and its change type per process.
                        // ROUTING_SUB_ID is copied along but is not part of the grouping key.
                        cols = new string[] { "PROCESS_ID", "ROUTING_SUB_ID", "LOGIN_NAME", "RESOURCE_TYPE", "ADD_UPDATE_DELETE_REOPEN" };
                        CopyUniCDT = view.ToTable(true, cols);

                        // This key joins the values with no separator, and the first row of each
                        // group is kept.
                        dtInputResources = (from row in CopyUniCDT.AsEnumerable()

                                            group row by(row.Field<long>("PROCESS_ID").ToString() + row.Field<string>("LOGIN_NAME") + row.Field<int?>("RESOURCE_TYPE").ToString() + row.Field<int>("ADD_UPDATE_DELETE_REOPEN")) into g


                                            select g.OrderBy(r => r.Field<Int64>("PROCESS_ID"))
                                                    .First()).CopyToDataTable(); //Convert the query-result back to a datatable

                        dtInputResources.TableName = "INPUT_RESOURCES";
                        #endregion
                        #region Input Resource transformation as per CWorkflow expects
                        oTools = new CTools(ref moBaton);
                        // SEQUENCE and PLAN_DATE are added because the workflow's resource input
                        // has these columns, even though the queries do not return them.
                        oTools.AddInputDataColumn(ref dtInputResources, "SEQUENCE", CEnumerator.DBManager.DataTypes.INT, true, false, null, null, null, false, false, 0);
                        oTools.AddInputDataColumn(ref dtInputResources, "PLAN_DATE", CEnumerator.DBManager.DataTypes.DATE, true, false, null, null, null, false, false, 0);

                        cols = new string[] { "PROCESS_ID", "OBJECT_DESC", "OBJECT_TYPE", "PROCESS_DESC" };
                        CopyUniCDT = view.ToTable(true, cols);

                        // One row per process and object gives the descriptions used later to
                        // report per-process errors.
                        dtTblProcessDetailsWithProcessID = (from row in CopyUniCDT.AsEnumerable()

                                                            group row by(row.Field<long>("PROCESS_ID").ToString() + row.Field<string>("OBJECT_DESC") + row.Field<int>("OBJECT_TYPE")) into g
                                                            select g.OrderBy(r => r.Field<Int64>("PROCESS_ID"))
                                                                    .First()).CopyToDataTable(); //Convert the query-result back to a datatable

                        dtTblProcessDetailsWithProcessID.TableName = "PROCESS_DETAILS";
                        // Keying PROCESS_DETAILS on PROCESS_ID lets the later Merge match
                        // INPUT_MAIN rows to these rows by process instead of appending them.
                        dtTblProcessDetailsWithProcessID.PrimaryKey = new DataColumn[] { dtTblProcessDetailsWithProcessID.Columns["PROCESS_ID"] };

                        oDsInputLocalSQL.Tables.Add(dtFinal);
                        oDsInputLocalSQL.Tables.Add(dtInputResources);
                        oDsInputLocalSQL.Tables.Add(dtTblProcessDetailsWithProcessID);
                        // AcceptChanges marks all rows as unchanged before they go to the
                        // workflow.
                        oDsInputLocalSQL.AcceptChanges();
                        #endregion
                        #region INPUT_MAIN Table Column Adding for Worklfow

                        // REASSIGN_TYPE defaults to 0 on every existing process row, in the same
                        // way as SKIP_REASSIGN_SECURITY above.
                        if (oDsInputLocalSQL.Tables["INPUT_MAIN"].Columns.Contains("REASSIGN_TYPE") == false)
                        {
                            dcRDoNow = new DataColumn();
                            dcRDoNow.ColumnName = "REASSIGN_TYPE";
                            dcRDoNow.DataType = typeof(int);
                            dcRDoNow.DefaultValue = 0;
                            oDsInputLocalSQL.Tables["INPUT_MAIN"].Columns.Add(dcRDoNow);
                        }
                        // The delegation columns are added empty, so every resource row has a null
                        // DELEGATION_ID and BATCH_DELEGATION_ID.
                        if (oDsInputLocalSQL.Tables["INPUT_RESOURCES"].Columns.Contains("DELEGATION_ID") == false)
                        {
                            oDsInputLocalSQL.Tables["INPUT_RESOURCES"].Columns.Add("DELEGATION_ID", typeof(int));
                        }
                        if (oDsInputLocalSQL.Tables["INPUT_RESOURCES"].Columns.Contains("BATCH_DELEGATION_ID") == false)
                        {
                            oDsInputLocalSQL.Tables["INPUT_RESOURCES"].Columns.Add("BATCH_DELEGATION_ID", typeof(int));
                        }
                        oDsInputLocalSQL.AcceptChanges();

                        #endregion
                        #region Wrench Workflow Datatable Schema Cration
                        
                        oWorkFlow = new CWorkflow(ref moBaton);

                        // This column has no default value, so the loop below sets it to 1 on each
                        // process row.
                        if (oDsInputLocalSQL.Tables["INPUT_MAIN"].Columns.Contains("IS_FROM_REFRESH_WORKFLOW") == false)
                        {
                            oDsInputLocalSQL.Tables["INPUT_MAIN"].Columns.Add("IS_FROM_REFRESH_WORKFLOW", typeof(int));
                        }
                        for (int iCount = 0; iCount < oDsInputLocalSQL.Tables["INPUT_MAIN"].Rows.Count; iCount++)
                        {
                            oDsInputLocalSQL.Tables["INPUT_MAIN"].Rows[iCount]["IS_FROM_REFRESH_WORKFLOW"] = 1;
                        }

                        // WFProcess receives the local dataset by ref and may add columns to it,
                        // such as the batch mail IDs and status columns read in both branches.
                        if (oWorkFlow.WFProcess(CEnumerator.Workflow.Operations.EW_REFRESHWORKFLOW, ref oDsInputLocalSQL, true) == CEnumerator.ReturnCode.Success)
                        {
                            rc = CEnumerator.ReturnCode.Success;
                            // Mail is queued only when the workflow added a batch mail ID column
                            // and at least one process row exists. Only the first row's value is
                            // read.
                            if ((oDsInputLocalSQL.Tables["INPUT_MAIN"].Columns.Contains("BATCH_MAIL_IDS") || oDsInputLocalSQL.Tables["INPUT_MAIN"].Columns.Contains("BATCH_MAIL_ID")) && oDsInputLocalSQL.Tables["INPUT_MAIN"].Rows.Count > 0)
                            {
                                
                                    List<string> tokens = new List<string>();
                                    if (oDsInputLocalSQL.Tables["INPUT_MAIN"].Columns.Contains("BATCH_MAIL_IDS"))
                                    {
                                        // BATCH_MAIL_IDS holds a comma list. "4,,9 " is trimmed
                                        // and split into 4 and 9, with empty entries dropped.
                                        tokens = oDsInputLocalSQL.Tables["INPUT_MAIN"].Rows[0]["BATCH_MAIL_IDS"].ToString().Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    }
                                    else
                                    {
                                        tokens.Add(oDsInputLocalSQL.Tables["INPUT_MAIN"].Rows[0]["BATCH_MAIL_ID"].ToString());
                                    }
                                    // The mail input schema must be loaded before rows are added,
                                    // because each new row needs the PROCESS_ID and BATCH_MAIL_ID
                                    // columns to exist.
                                    oCMail.GetInputSchema(CEnumerator.Mail.Operations.MAIL_PROCESS, ref oDsMailSchema);

                                    // PROCESS_ID here is only a running number from 1 that gives
                                    // each mail row its own ID; it is not the workflow's process
                                    // ID.
                                    int iCount = 1;
                                    for (int iLoop = 0; iLoop < tokens.Count; iLoop++)
                                    {
                                        DataRow dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                        dr["PROCESS_ID"] = iCount;
                                        dr["BATCH_MAIL_ID"] = tokens[iLoop];
                                        oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);
                                        iCount++;
                                    }
                                CBaton newMoBaton;
                                CUtility oCUtil = new CUtility(ref moBaton);
                                // The background mail object uses the baton returned by CopyBaton
                                // instead of moBaton itself.
                                newMoBaton = oCUtil.CopyBaton(moBaton);
                                CMail oMailThread = null;
                                oMailThread = new CMail(ref newMoBaton);
                                // The task is not awaited, so rc is already Success and the method
                                // returns while mail processing may still be running. The lambda
                                // holds on to oDsMailSchema, which the finally block does not
                                // clear.
                                Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.MAIL_PROCESS, ref oDsMailSchema, true, true));
                                
                            }
                        }
                        else
                        {
                            // On failure, the status and error columns that WFProcess left in
                            // INPUT_MAIN are merged by PROCESS_ID into the process descriptions.
                            dtTblProcessDetailsWithProcessID.Merge(oDsInputLocalSQL.Tables["INPUT_MAIN"]);
                            DataTable oCombinedError = new DataTable(); 
                            oCombinedError = dtTblProcessDetailsWithProcessID.Copy();
                            // The columns are renamed without underscores before being returned to
                            // the caller.
                            if (oCombinedError.Columns.Contains("_PROCESS_STATUS_")==true)
                            {
                                oCombinedError.Columns["_PROCESS_STATUS_"].ColumnName = "PROCESS_STATUS";
                            }
                            if (oCombinedError.Columns.Contains("_NUCLEUS_ERROR_MESSAGE_") == true)
                            {
                                oCombinedError.Columns["_NUCLEUS_ERROR_MESSAGE_"].ColumnName = "NUCLEUS_ERROR_MESSAGE";
                            }
                            oCombinedError.AcceptChanges();
                            // If the caller already has a PROCESS_DETAILS table, these rows merge
                            // into it; otherwise the copy, which keeps that table name, is added.
                            // rc stays Failed.
                            if (oDsInput.Tables.Contains("PROCESS_DETAILS") == true)
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(oCombinedError.Copy());
                            }
                            else 
                            {
                                oDsInput.Tables.Add(oCombinedError.Copy());
                            }
                           
                            #endregion
                        }
                      
                    }
                    else
                    { rc = CEnumerator.ReturnCode.NOTFOUND; }
                }
                else { rc = CEnumerator.ReturnCode.NOTFOUND; }
            }
            catch (Exception exc)
            {
                // The exception text becomes the token of message 1, so the caller sees the cause
                // in moBaton.Messages.
                lSQL = new List<string>();
                lSQL.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, lSQL, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failed, null);



                // This returns rc as it stands when the exception is thrown: Failed, or Success if
                // the throw came after the workflow had succeeded.
                return rc;
            }
            finally
            {
                // The finally block runs on every exit, including the return in the catch, so the
                // End diagnosis always pairs with the Start.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                
                
                //Null clear all vars
                oDsInputLocalSQL = null;
                sSQL1 = null;
                sSQL2 = null;
                sSQL = null;
                sSQLSecuritySQL1 = null;
                sSQlSecuritySQL2 = null;
                dt = null;
                dtFinal = null;
                dtInputResources = null;
                dcRDoNow = null;
                oCMail = null;
                oTokens = null; 
                dtTblProcessDetailsWithProcessID = null;
                lSQL = null;
                result = null;
                oDB = null;
                oWorkFlow = null;
                sCSVSecuredResources = null;             
                lSQLQuery = null;
                oTools = null;
            }
            // The result is Success, Failed or NOTFOUND. NOTFOUND means either no result tables or
            // merged results with no rows.
            return rc;
        }
    }
}
