/*
 * Records time-sheet booking-code links and removals for an order in one batch.
 * GetSchemaManageTimeSheetBookingCodeLink returns the empty seven-table input layout that
 * ManageTimeSheetBookingCodeLink expects. ManageTimeSheetBookingCodeLink checks that input, then
 * walks the tables in a fixed order: discipline, activity and role delinks first, then new
 * discipline links with their activity and role details, then activity and role links to origins
 * already stored. It queues a SQL string for each change and runs the whole list in one ExecuteSQL
 * call at the end, so nothing is written unless every step before it completed. Both methods push
 * and pop a diagnostics entry on the shared moBaton and report errors through its message list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract;
using Wrench_Shared;
using Wrench_SQLBank;
using System.Net.NetworkInformation;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Methods

        #region GET SCHEMA

        /// <summary>
        /// Builds the input layout for ManageTimeSheetBookingCodeLink: INPUT_MAIN plus three link
        /// and three delink tables, all with integer columns, so a caller can fill rows and pass
        /// the DataSet straight back in.
        /// </summary>
        public DataSet GetSchemaManageTimeSheetBookingCodeLink()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTools = null;
            DataSet oDsDataStructure = null;
            DataTable oDtbInput = null;

            try
            {
                // Paired with the POP in the finally block, so the diagnostics entry is popped
                // even when a column or table add throws.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PUSH);

                //Local variable(s)
                oTools = new CTools(ref moBaton);
                // A fresh DataSet is built on every call, so a caller can fill the returned layout
                // without affecting later callers.
                oDsDataStructure = new DataSet();

                oDtbInput = new DataTable();


                #region INPUT_MAIN

                //Table Name
                oDtbInput.TableName = "INPUT_MAIN";

                //Columns
                oTools.AddInputDataColumn(ref oDtbInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                // ORDER_ID is the one value ManageTimeSheetBookingCodeLink parses from INPUT_MAIN;
                // a row whose ORDER_ID is not an integer makes it fail before any SQL is queued.
                oTools.AddInputDataColumn(ref oDtbInput, "ORDER_ID", CEnumerator.DBManager.DataTypes.INT, false, false);

                oDsDataStructure.Tables.Add(oDtbInput);
                // Keying INPUT_MAIN on PROCESS_ID makes the DataSet reject a second row with the
                // same PROCESS_ID; the save reads only the first row anyway.
                oDsDataStructure.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsDataStructure.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                #endregion

                // A new DataTable is needed for each section because a DataTable can belong to
                // only one DataSet, and adding the same instance again would throw.
                oDtbInput = new DataTable();

                #region BOOKINGCODE_DISCIPLINE_LINK

                //Table Name
                oDtbInput.TableName = "BOOKINGCODE_DISCIPLINE_LINK";

                //Columns
                oTools.AddInputDataColumn(ref oDtbInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                // BOOKING_CODE_ID and ORIGIN_ID together name one discipline link; the save uses
                // this pair to find the matching rows in the activity and role link tables.
                oTools.AddInputDataColumn(ref oDtbInput, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtbInput, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, false, false);

                oDsDataStructure.Tables.Add(oDtbInput);

                #endregion 

                oDtbInput = new DataTable();

                #region BOOKINGCODE_ACTIVITY_LINK

                //Table Name
                oDtbInput.TableName = "BOOKINGCODE_ACTIVITY_LINK";

                //Columns
                oTools.AddInputDataColumn(ref oDtbInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                // The activity link table repeats the BOOKING_CODE_ID and ORIGIN_ID pair so each
                // row can be matched to a discipline link in this call or to one already stored.
                oTools.AddInputDataColumn(ref oDtbInput, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtbInput, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtbInput, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, false, false);


                oDsDataStructure.Tables.Add(oDtbInput);

                #endregion 

                oDtbInput = new DataTable();

                #region BOOKINGCODE_ROLE_LINK

                //Table Name
                oDtbInput.TableName = "BOOKINGCODE_ROLE_LINK";

                //Columns
                oTools.AddInputDataColumn(ref oDtbInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtbInput, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtbInput, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                // GROUP_CODE here plays the part ACTIVITY_ID plays in the activity table: one role
                // row per group code to attach.
                oTools.AddInputDataColumn(ref oDtbInput, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, false, false);

                oDsDataStructure.Tables.Add(oDtbInput);
                #endregion 

                oDtbInput = new DataTable();

                #region BOOKINGCODE_DISCIPLINE_DELINK

                //Table Name
                oDtbInput.TableName = "BOOKINGCODE_DISCIPLINE_DELINK";

                //Columns
                oTools.AddInputDataColumn(ref oDtbInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                // Delink tables refer to an existing link by its BOOKING_CODE_ORIGIN_ID, the id
                // given out when the discipline link was created, not by the booking code and
                // origin pair.
                oTools.AddInputDataColumn(ref oDtbInput, "BOOKING_CODE_ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, false, false);

                oDsDataStructure.Tables.Add(oDtbInput);
                #endregion 

                oDtbInput = new DataTable();

                #region BOOKINGCODE_ACTIVITY_DELINK

                //Table Name
                oDtbInput.TableName = "BOOKINGCODE_ACTIVITY_DELINK";

                //Columns
                oTools.AddInputDataColumn(ref oDtbInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtbInput, "BOOKING_CODE_ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtbInput, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, false, false);

                oDsDataStructure.Tables.Add(oDtbInput);
                #endregion 

                oDtbInput = new DataTable();

                #region BOOKINGCODE_ROLE_DELINK

                //Table Name
                oDtbInput.TableName = "BOOKINGCODE_ROLE_DELINK";

                //Columns
                oTools.AddInputDataColumn(ref oDtbInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtbInput, "BOOKING_CODE_ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, false, false);
                oTools.AddInputDataColumn(ref oDtbInput, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, false, false);

                oDsDataStructure.Tables.Add(oDtbInput);

                #endregion 
            }
            finally
            {
                // Clearing the locals here does not touch the returned DataSet, which is still
                // returned after the finally block.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.POP);
                oDiag = null;
                oTools = null;
                oDtbInput = null;
            }

            return oDsDataStructure;
        }

        #endregion 

        #region Save ManageTimeSheetBookingCodeLink

        /// <summary>
        /// Applies the link and delink requests in oDsInput and returns SUCCESS, WARNING when there
        /// was nothing to write, or FAILURE on bad input, failed validation, any exception or a
        /// failed batch.
        /// </summary>
        public CEnumerator.ReturnCode ManageTimeSheetBookingCodeLink(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbManager = null;
            // Starts as FAILURE so every early return and the catch path report failure without
            // setting it again.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;

            DataSet oDsSql = null;
            List<string> lsMessageArguments = null;
            List<string> lsSqlArguments = null;
            List<string> lsSqls = null;
            int iOrderId = -1;

            int iRows = -1;
            int iBookingCodeId = -1;
            string sBookingCodeIds = string.Empty;
            string sSql = string.Empty;
            int iStartID = -1;
            int iBookingCodeOriginId = -1;
            DataRow[] oDataRow = null;
            int iOriginId = -1;
            string sOriginId = string.Empty;
            string sBookingCodeOriginIds = string.Empty;
            DataSet oDs = null;
            int iActivityId = -1; 
            int iGroupCode = -1; 
            List<int> lsBookingCodeOriginIds = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.PUSH);

                // All seven tables must be present and INPUT_MAIN must have a first row whose
                // ORDER_ID parses as an integer; a missing table or column makes this check throw
                // instead, which the catch below also handles.
                if (oDsInput == null || oDsInput.Tables.Count < 7
                    || oDsInput.Tables.Contains("INPUT_MAIN") == false
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId) == false)
                {
                    // The throw is caught by this method's own catch, which adds a message to
                    // moBaton and leaves the result at FAILURE.
                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PELVANIX, 2, null, 1));
                }
                //For internal validation 
                if (ValidateManageTimeSheetBookingCodeLink(oDsInput) == CEnumerator.ReturnCode.FAILURE)
                {
                    return eReturnCode;
                } 
                
                // Every change is added here as a SQL string and run together at the end; the list
                // order is the order the statements run.
                lsSqls = new List<string>();

                oDbManager = new CDBManager(ref moBaton);

                #region Delink BOOKINGCODE_DISCIPLINE_DELINK

                if (oDsInput.Tables.Contains("BOOKINGCODE_DISCIPLINE_DELINK") 
                    && oDsInput.Tables["BOOKINGCODE_DISCIPLINE_DELINK"].Rows.Count > 0)
                {
                    lsBookingCodeOriginIds = new List<int>();
                    // Field<int> needs a non-null int value; a DBNull or a column of another type
                    // throws, and the catch turns that into a FAILURE.
                    lsBookingCodeOriginIds = (from p in oDsInput.Tables["BOOKINGCODE_DISCIPLINE_DELINK"].AsEnumerable() select p.Field<int>("BOOKING_CODE_ORIGIN_ID")).Distinct().ToList();

                    // Duplicate ids are merged, so rows 12, 12 and 15 give the single argument
                    // "12,15" shared by the three statements below.
                    sBookingCodeOriginIds = string.Join<int>(",", lsBookingCodeOriginIds);

                    lsSqlArguments = new List<string>();
                    lsSqlArguments.Add(sBookingCodeOriginIds);

                    // The three discipline-delink statements use the same id list and are queued
                    // in this order, ahead of any link inserts.
                    lsSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PELVANIX, CEnumerator.SqlStatements.SQL_6_BOOKINGCODEDISCIPLINELINK_BOOKINGCODEACTIVITYLINK_MANAGETIMESHEETBOOKINGCODELINK, lsSqlArguments)); 

                    lsSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PELVANIX, CEnumerator.SqlStatements.SQL_8_BOOKINGCODEDISCIPLINELINK_BOOKINGCODEROLELINK_MANAGETIMESHEETBOOKINGCODELINK, lsSqlArguments));

                    lsSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PELVANIX, CEnumerator.SqlStatements.SQL_7_BOOKINGCODEDISCIPLINELINK_MANAGETIMESHEETBOOKINGCODELINK, lsSqlArguments));
                    
                }

                #endregion 

                #region DelinK BOOKINGCODE_ACTIVITY_DELINK

                if (oDsInput.Tables.Contains("BOOKINGCODE_ACTIVITY_DELINK") 
                    && oDsInput.Tables["BOOKINGCODE_ACTIVITY_DELINK"].Rows.Count > 0)
                {
                    // Activity delinks are done per row, each with its own origin id and activity
                    // id pair.
                    for (int iIndex = 0; iIndex < oDsInput.Tables["BOOKINGCODE_ACTIVITY_DELINK"].Rows.Count; iIndex++) 
                    {
                        lsSqlArguments = new List<string>();

                        // TryParse sets the value to 0 when the text does not parse, so a bad cell
                        // is passed on as 0 rather than stopping the loop.
                        int.TryParse(oDsInput.Tables["BOOKINGCODE_ACTIVITY_DELINK"].Rows[iIndex]["BOOKING_CODE_ORIGIN_ID"].ToString(), out iBookingCodeOriginId);
                        lsSqlArguments.Add(iBookingCodeOriginId.ToString());

                        int.TryParse(oDsInput.Tables["BOOKINGCODE_ACTIVITY_DELINK"].Rows[iIndex]["ACTIVITY_ID"].ToString(), out iActivityId);
                        lsSqlArguments.Add(iActivityId.ToString());
                        
                        // A new argument list is made per row so one row's values never carry into
                        // the next statement.
                        lsSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PELVANIX, CEnumerator.SqlStatements.SQL_9_BOOKINGCODEACTIVITYDELINK_MANAGETIMESHEETBOOKINGCODELINK, lsSqlArguments));

                    }//end cyle of delink BOOKINGCODE_ACTIVITY_DELINK
                }

                #endregion 
                
                #region DelinK BOOKINGCODE_ROLE_DELINK

                if (oDsInput.Tables.Contains("BOOKINGCODE_ROLE_DELINK") 
                    && oDsInput.Tables["BOOKINGCODE_ROLE_DELINK"].Rows.Count > 0)
                {
                    for (int iIndex = 0; iIndex < oDsInput.Tables["BOOKINGCODE_ROLE_DELINK"].Rows.Count; iIndex++)
                    {
                        lsSqlArguments = new List<string>();

                        // Role delinks follow the activity pattern, pairing the origin id with
                        // GROUP_CODE.
                        int.TryParse(oDsInput.Tables["BOOKINGCODE_ROLE_DELINK"].Rows[iIndex]["BOOKING_CODE_ORIGIN_ID"].ToString(), out iBookingCodeOriginId);
                        int.TryParse(oDsInput.Tables["BOOKINGCODE_ROLE_DELINK"].Rows[iIndex]["GROUP_CODE"].ToString(), out iGroupCode);
                        lsSqlArguments.Add(iBookingCodeOriginId.ToString());
                        lsSqlArguments.Add(iGroupCode.ToString());

                        lsSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.PELVANIX, CEnumerator.SqlStatements.SQL_10_BOOKINGCODEROLEDELINK_MANAGETIMESHEETBOOKINGCODELINK, lsSqlArguments));

                    }//end cyle of delink BOOKINGCODE_ROLE_DELINK
                }

                #endregion


                #region BOOKINGCODE_DISCIPLINE_LINK

                if (oDsInput.Tables.Contains("BOOKINGCODE_DISCIPLINE_LINK") 
                    && oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].Rows.Count > 0)
                {
                    // All rows are counted first so one GetNextId call can reserve a block of ids
                    // for the whole table.
                    iRows = oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].Rows.Count;

                    // iStartID is the first id of a block of iRows consecutive ids reserved for
                    // new discipline links.
                    iStartID = GetNextId(CEnumerator.Project.Identifiers.TIMELOG_BOOKINGCODEDISCIPLINELINK, iRows);

                    for (int iIndex = 0; iIndex < iRows; iIndex++)
                    {
                        int.TryParse(oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].Rows[iIndex]["BOOKING_CODE_ID"].ToString(), out iBookingCodeId);
                        int.TryParse(oDsInput.Tables["BOOKINGCODE_DISCIPLINE_LINK"].Rows[iIndex]["ORIGIN_ID"].ToString(), out iOriginId);

                        oDsSql = new DataSet();
                        

                        // Each row takes the next id in the block: with iStartID 500 and three
                        // rows, the links get 500, 501 and 502.
                        iBookingCodeOriginId = iStartID + iIndex;
                        CSQLManager.MakeParm(ref oDsSql, "BOOKING_CODE_ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, iBookingCodeOriginId.ToString(), CEnumerator.DBManager.DBOperators.SIGN_EQUAL);
                        CSQLManager.MakeParm(ref oDsSql, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.INT, iBookingCodeId.ToString(), CEnumerator.DBManager.DBOperators.SIGN_EQUAL);
                        CSQLManager.MakeParm(ref oDsSql, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, iOriginId.ToString(), CEnumerator.DBManager.DBOperators.SIGN_EQUAL);
                        

                        // Inserts the discipline link under its new origin id; its activity and
                        // role details below reuse the same id, so they must be queued after this
                        // insert.
                        lsSqls.Add(CSQLManager.GetSQL("ORDER_TIMELOG_BOOKINGCODE_ORIGIN", oDsSql));

                    #region BOOKINGCODE_ACTIVITY_LINK

                        if (oDsInput.Tables.Contains("BOOKINGCODE_ACTIVITY_LINK") 
                            && oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows.Count > 0)
                        {
                            // Finds the activity rows for this booking code and origin pair; both
                            // values are integers, so the filter text is plain digits.
                            oDataRow = oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].
                                Select("BOOKING_CODE_ID=" 
                                    + iBookingCodeId + " AND " 
                                    + "ORIGIN_ID=" + iOriginId);

                            if (oDataRow != null && oDataRow.Length > 0)
                            {
                                foreach (DataRow dr in oDataRow)
                                {
                                    oDsSql = new DataSet();

                                    // Each matching activity row becomes a detail row under the
                                    // origin id just created, not under any origin already stored.
                                    CSQLManager.MakeParm(ref oDsSql, "BOOKING_CODE_ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, iBookingCodeOriginId.ToString(), CEnumerator.DBManager.DBOperators.SIGN_EQUAL);
                                    CSQLManager.MakeParm(ref oDsSql, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, dr["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.SIGN_EQUAL);
                                    

                                    lsSqls.Add(CSQLManager.GetSQL("ORDER_TIMELOG_BOOKINGCODE_ACTIVITY_DTL", oDsSql));
                                
                                }//end cyle of BOOKINGCODE_ACTIVITY_LINK

                            }                           

                        }//BOOKINGCODE_ACTIVITY_LINK
                    #endregion


                    #region BOOKINGCODE_ROLE_LINK
                        // Role details are attached the same way as activities, one insert per
                        // matching GROUP_CODE row.
                        if (oDsInput.Tables.Contains("BOOKINGCODE_ROLE_LINK")
                            && oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].Rows.Count > 0)
                        {
                            oDataRow = oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].
                                  Select("BOOKING_CODE_ID="
                                      + iBookingCodeId + " AND "
                                      + "ORIGIN_ID=" + iOriginId);

                            if (oDataRow != null && oDataRow.Length > 0)
                            {
                                foreach (DataRow dr in oDataRow)
                                {
                                    oDsSql = new DataSet();

                                    CSQLManager.MakeParm(ref oDsSql, "BOOKING_CODE_ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, iBookingCodeOriginId.ToString(), CEnumerator.DBManager.DBOperators.SIGN_EQUAL);
                                    CSQLManager.MakeParm(ref oDsSql, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, dr["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.SIGN_EQUAL);
                                    

                                    lsSqls.Add(CSQLManager.GetSQL("ORDER_TIMELOG_BOOKINGCODE_ROLE_DTL", oDsSql));

                                }//end cyle of BOOKINGCODE_ROLE_LINK

                            }


                        }//BOOKINGCODE_ROLE_LINK
                    #endregion
                    }//end cyle of BOOKINGCODE_DISCIPLINE_LINK

                }//BOOKINGCODE_DISCIPLINE_LINK

                #endregion



                #region BOOKINGCODE_ACTIVITY_LINK

                // This second pass over the activity links handles booking code and origin pairs
                // that already have a stored origin id.
                if (oDsInput.Tables.Contains("BOOKINGCODE_ACTIVITY_LINK") 
                    && oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows.Count > 0)
                {
                    // The booking code ids and origin ids are joined into separate lists, so the
                    // query can return pairs that were not asked for; the per-row Select below
                    // keeps only the exact pair.
                    sBookingCodeIds = string.Join<int>(",", (from p in oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].AsEnumerable() select p.Field<int>("BOOKING_CODE_ID")).Distinct().ToList());
                    sOriginId = string.Join<int>(",", (from p in oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].AsEnumerable() select p.Field<int>("ORIGIN_ID")).Distinct().ToList());

                    lsSqlArguments = new List<string>();
                    lsSqlArguments.Add(sBookingCodeIds);
                    lsSqlArguments.Add(sOriginId);

                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.PELVANIX, CEnumerator.SqlStatements.SQL_1_TIMELOG_BOOKINGCODEORIGINBC_GETDETAIL, lsSqlArguments);


                    oDs = new DataSet();

                    // The lookup runs before the batch executes, so it sees only stored rows and
                    // none of the inserts queued above in this call.
                    oDs = oDbManager.GetData(sSql, false);
                    if (oDs != null 
                        && oDs.Tables.Count > 0 
                        && oDs.Tables[0].Rows.Count > 0)
                    {
                        // When the query returns no rows, this pass is skipped and no activity
                        // detail is added to stored origins.
                        for (int iIndex = 0; iIndex < oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows.Count; iIndex++)
                        {
                            int.TryParse(oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows[iIndex]["BOOKING_CODE_ID"].ToString(), out iBookingCodeId);
                            int.TryParse(oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows[iIndex]["ORIGIN_ID"].ToString(), out iOriginId);
                            int.TryParse(oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows[iIndex]["ACTIVITY_ID"].ToString(), out iActivityId);

                            // Rows for the same pair can repeat, one per stored detail, so the
                            // activity check below looks at all of them.
                            oDataRow = oDs.Tables[0].Select("BOOKING_CODE_ID="
                                    + iBookingCodeId + " AND "
                                    + "ORIGIN_ID=" + iOriginId);

                            if (oDataRow != null && oDataRow.Length > 0)
                            {
                                // The origin id is read from the first matching row; a value that
                                // does not parse becomes 0 and the row is skipped.
                                int.TryParse(oDataRow[0]["BOOKING_CODE_ORIGIN_ID"].ToString(), out iBookingCodeOriginId);

                                if (iBookingCodeOriginId > 0)
                                {
                                    // Field<int?> lets rows with no activity be read; a null never
                                    // equals iActivityId, so such rows do not count as a match.
                                    var row = from data in oDataRow.AsEnumerable() where data.Field<int?>("ACTIVITY_ID") == iActivityId select data;
                                    if (row.ToList().Count == 0)
                                    {   
                                        // Origins queued for discipline delink in this call get no
                                        // new activity details; lsBookingCodeOriginIds is null
                                        // when no discipline delinks were sent.
                                        if (lsBookingCodeOriginIds == null || lsBookingCodeOriginIds.Count == 0 || !lsBookingCodeOriginIds.Contains(iBookingCodeOriginId))
                                        {
                                            oDsSql = new DataSet();

                                            CSQLManager.MakeParm(ref oDsSql, "BOOKING_CODE_ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, iBookingCodeOriginId.ToString(), CEnumerator.DBManager.DBOperators.SIGN_EQUAL);
                                            // The detail uses the raw ACTIVITY_ID text from the
                                            // input row, not the parsed iActivityId used for the
                                            // duplicate check.
                                            CSQLManager.MakeParm(ref oDsSql, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows[iIndex]["ACTIVITY_ID"].ToString(), CEnumerator.DBManager.DBOperators.SIGN_EQUAL);
                                         

                                            // The duplicate check compares only with stored rows,
                                            // not with statements already queued, so two identical
                                            // input rows each queue an insert.
                                            lsSqls.Add(CSQLManager.GetSQL("ORDER_TIMELOG_BOOKINGCODE_ACTIVITY_DTL", oDsSql));
                                        }
                                        
                                    }

                                }

                            }

                        }//end cycle of BOOKINGCODE_ACTIVITY_LINK

                    }

                }

                #endregion

                #region BOOKINGCODE_ROLE_LINK

                // Role links to stored origins follow the same steps as the activity pass above,
                // with GROUP_CODE in place of ACTIVITY_ID.
                if (oDsInput.Tables.Contains("BOOKINGCODE_ROLE_LINK") 
                    && oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].Rows.Count > 0)
                {
                    sBookingCodeIds = string.Join<int>(",", (from p in oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].AsEnumerable() select p.Field<int>("BOOKING_CODE_ID")).Distinct().ToList());
                    sOriginId = string.Join<int>(",", (from p in oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].AsEnumerable() select p.Field<int>("ORIGIN_ID")).Distinct().ToList());

                    lsSqlArguments = new List<string>();
                    lsSqlArguments.Add(sBookingCodeIds);
                    lsSqlArguments.Add(sOriginId);

                    // The role pass uses its own lookup statement, with the same two comma-joined
                    // id lists as arguments.
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.PELVANIX, CEnumerator.SqlStatements.SQL_4_TIMELOG_BOOKINGCODEORIGINBC_MANAGETIMESHEETBOOKINGCODELINK, lsSqlArguments);


                    oDs = new DataSet();

                    oDs = oDbManager.GetData(sSql, false);
                    if (oDs != null 
                        && oDs.Tables.Count > 0 
                        && oDs.Tables[0].Rows.Count > 0)
                    {
                        for (int iIndex = 0; iIndex < oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].Rows.Count; iIndex++)
                        {
                            int.TryParse(oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].Rows[iIndex]["BOOKING_CODE_ID"].ToString(), out iBookingCodeId);
                            int.TryParse(oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].Rows[iIndex]["ORIGIN_ID"].ToString(), out iOriginId);
                            int.TryParse(oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].Rows[iIndex]["GROUP_CODE"].ToString(), out iGroupCode);

                            oDataRow = oDs.Tables[0].Select("BOOKING_CODE_ID="
                                    + iBookingCodeId + " AND "
                                    + "ORIGIN_ID=" + iOriginId);

                            if (oDataRow != null && oDataRow.Length > 0)
                            {
                                int.TryParse(oDataRow[0]["BOOKING_CODE_ORIGIN_ID"].ToString(), out iBookingCodeOriginId);

                                if (iBookingCodeOriginId > 0)
                                {
                                    // A stored row with a null GROUP_CODE never matches, so only
                                    // an equal group code stops the insert.
                                    var row = from data in oDataRow.AsEnumerable() where data.Field<int?>("GROUP_CODE") == iGroupCode select data;
                                    if (row.ToList().Count == 0)
                                    {
                                        // As in the activity pass, origins being
                                        // discipline-delinked in this call get no new role
                                        // details.
                                        if (lsBookingCodeOriginIds == null || lsBookingCodeOriginIds.Count == 0 || !lsBookingCodeOriginIds.Contains(iBookingCodeOriginId))
                                        {
                                            oDsSql = new DataSet();

                                            CSQLManager.MakeParm(ref oDsSql, "BOOKING_CODE_ORIGIN_ID", CEnumerator.DBManager.DataTypes.INT, iBookingCodeOriginId.ToString(), CEnumerator.DBManager.DBOperators.SIGN_EQUAL);
                                            CSQLManager.MakeParm(ref oDsSql, "GROUP_CODE", CEnumerator.DBManager.DataTypes.INT, oDsInput.Tables["BOOKINGCODE_ROLE_LINK"].Rows[iIndex]["GROUP_CODE"].ToString(), CEnumerator.DBManager.DBOperators.SIGN_EQUAL);


                                            lsSqls.Add(CSQLManager.GetSQL("ORDER_TIMELOG_BOOKINGCODE_ROLE_DTL", oDsSql));
                                        }

                                    }

                                }

                            }

                        }//end cycle of BOOKINGCODE_ROLE_LINK

                    }
                }

                #endregion

                // An input that produced no statements, such as empty link and delink tables or
                // pairs that already have every detail, returns WARNING and never calls the
                // database.
                if (lsSqls.Count > 0)
                {
                    // The whole list goes to the database in one call; any result other than
                    // SUCCESS leaves the return value at FAILURE.
                    if (oDbManager.ExecuteSQL(lsSqls) == CEnumerator.ReturnCode.SUCCESS)
                    {
                        eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                    }
                }
                else
                {         
                    eReturnCode = CEnumerator.ReturnCode.WARNING;
                }
                    
            }
            catch (Exception oException)
            {
                // Every exception, including the input check and Field<int> cast errors, ends
                // here; its text is passed as the argument of the message added to moBaton.
                lsMessageArguments = new List<string>();
                lsMessageArguments.Add(oException.Message);

                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.PELVANIX, 1, lsMessageArguments, 1));
            }
            finally
            {
                // Pops the diagnostics entry pushed at the start, on every path including the
                // early return after validation.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.POP);
                oDiag = null;
                oDbManager = null;
                lsMessageArguments = null;
                oDsSql = null;
                lsSqlArguments = null;
                lsSqls = null;
            }

            // The caller reads the outcome from this code and any details from moBaton.Messages.
            return eReturnCode;
        }


        #endregion
        #endregion
    }
}
