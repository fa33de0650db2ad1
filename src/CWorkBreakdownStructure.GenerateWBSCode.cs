/*
 * Creates and reads baselines of a work breakdown structure and hands out new task codes. All of
 * it works through the shared baton moBaton, which carries messages, the login name and the client
 * time zone. BaselineWBS calls ValidateBaselineWBS, which in turn calls ValidateDataBaselineWBS.
 * Together they check the input shape, the caller's edit rights and the presence of header and
 * detail rows before any SQL is built. BaselineWBS then reads the highest baseline number, builds
 * a list of statements and runs them as one list through CDBManager.ExecuteSQL. GetBaselineList
 * and GetBaselineDetails each run one stored query, GenerateWBSCode returns a table of codes that
 * a count query reports as not in use, and GetSchemaPrevalidateScheduleDates returns an empty
 * INPUT_MAIN table describing input columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Radar;
using Wrench_FileManager;
using ExchangeWebServices = Microsoft.Exchange.WebServices.Data;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region "Private Methods"
        
        /// <summary>
        /// Checks only the shape of the INPUT_MAIN table and returns Success only when
        /// CTools.ValidateInputDataTable accepts it; every other path returns NotSet. Messages
        /// produced by that validation are gathered in a local list and copied onto moBaton in the
        /// finally block, so they are kept even if an exception follows.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataBaselineWBS(DataSet oDsInput)
        {
            // Start and Stop bracket the whole method; Stop sits in finally so the early return
            // for an empty DataSet also closes the diagnosis.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton); //Wrench diagnostics
            CEnumerator.ReturnCode enReturnCode = Wrench_Shared.CEnumerator.ReturnCode.NotSet;
            string sInputTableName = string.Empty;
            string sRequiredColumn = string.Empty;
            string sAllowedColumns = string.Empty;
            List<CMessage> loMessages = null;
            List<string> lsMessagesParam = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {
                    // The list exists only when input is present, which is why the finally block
                    // tests it for null before copying it.
                    loMessages = new List<CMessage>();
                    // A DataSet with no tables gets message 24 and returns NotSet before any
                    // column checks run.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 24, null, 1), "", -1, -1);
                        return enReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    sInputTableName = "INPUT_MAIN";
                    // The same three comma-separated column names are given as both the required
                    // and the allowed set.
                    sRequiredColumn = "PROCESS_ID,WBS_ID,COMMENTS";
                    sAllowedColumns = "PROCESS_ID,WBS_ID,COMMENTS";

                    // Messages and the DataSet are passed by reference, so the validator can add
                    // messages and can replace the DataSet; Success is set only when it returns
                    // true.
                    if (oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, ref loMessages, ref oDsInput, sInputTableName, sRequiredColumn, sAllowedColumns))
                    {
                        enReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    // Null input gets message 2, the same message ValidateBaselineWBS and
                    // BaselineWBS add for missing input.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 2, null, 1), "", -1, -1);
                }
            }
            catch (Exception oEx)
            {
                // Any exception becomes BIZLOGIC message 1 carrying the exception text, and the
                // method returns the code it holds, which is still NotSet.
                lsMessagesParam = new List<string>();
                lsMessagesParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, lsMessagesParam, 1), "");
            }
            finally
            {
                if(loMessages != null && loMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(loMessages);
                }
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
                lsMessagesParam = null;
                loMessages = null;
                oDiagnostics = null;
            }
            return enReturnCode;
        }

        /// <summary>
        /// Checks everything BaselineWBS needs before writing: input shape, data columns, edit
        /// rights on the WBS, and rows in WBS_HEADER and WBS_DETAILS for the given WBS_ID. After
        /// the data check passes, the security and existence checks all run even if one fails, so
        /// every applicable message is added before NotSet is returned.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateBaselineWBS(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton); //Wrench diagnostics
            CEnumerator.ReturnCode enReturnCode = Wrench_Shared.CEnumerator.ReturnCode.NotSet;
            List<string> lsMessagesParam = null;
            CSecurity oSecurity;
            bool blnSuccess = true;
            DataSet roDsData = null;
            CDBManager oDBManager = null;
            int iWBSId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                oSecurity = new CSecurity(ref moBaton);
                oDBManager = new CDBManager(ref moBaton);

                // This guard must run before the WBS_ID read below, which indexes Rows[0] of
                // INPUT_MAIN directly.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 2, null, 1), "", -1, -1);
                    return enReturnCode;
                }

                //Data Validation
                if (ValidateDataBaselineWBS(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // ValidateDataBaselineWBS has already added its own messages, so nothing more
                    // is added here.
                    return enReturnCode;
                }

                // Only the first row of INPUT_MAIN is used; a WBS_ID that does not parse makes
                // TryParse set iWBSId to 0, and 0 is what the security and row-count checks then
                // receive.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString(), out iWBSId);

                //Security Validation
                if (oSecurity.CheckSecurity<Wrench_Shared.CEnumerator.WorkBreakdownStructure.Security>(Wrench_Shared.CEnumerator.Objects.WORK_BREAKDOWN_STRUCTURE, iWBSId, Wrench_Shared.CEnumerator.WorkBreakdownStructure.Security.EDIT, moBaton.msLoginName) != Wrench_Shared.CEnumerator.SecurityAccess.ALLOW)
                {
                    // Any access other than ALLOW marks failure without adding a message and
                    // without returning, so the row checks below still run.
                    blnSuccess = false;
                }
                
                // Each count query gets its own new parameter DataSet holding one WBS_ID equality
                // condition.
                roDsData = new DataSet();
                CSQLManager.MakeParm(ref roDsData, "WBS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, iWBSId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // A count below 1 means no header row exists for this WBS; message 332 is added
                // and failure recorded.
                if (oDBManager.GetRowCount("WBS_HEADER", "WBS_ID", roDsData) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 332, null, 1), "", -1, -1);
                    blnSuccess = false;
                }

                roDsData = new DataSet();
                CSQLManager.MakeParm(ref roDsData, "WBS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, iWBSId.ToString(),CEnumerator.DBManager.DBOperators.EQUAL);
                // The same check against WBS_DETAILS with message 377, so a WBS that has a header
                // but no detail rows cannot be baselined.
                if (oDBManager.GetRowCount("WBS_DETAILS", "WBS_ID", roDsData) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 377, null, 1), "", -1, -1);
                    blnSuccess = false;
                }

                // Success only when security returned ALLOW and both counts were at least 1.
                if (blnSuccess)
                {
                    enReturnCode = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                lsMessagesParam = new List<string>();
                lsMessagesParam.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, lsMessagesParam, 1), "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                lsMessagesParam = null;
                roDsData = null;
                oDBManager = null;
            }
            return enReturnCode;
        }

        #endregion "Private Methods"

        #region "Public Methods"

        /// <summary>
        /// This method creates a baseline of a WBS and its tasks
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns>Success if the baseline was created</returns>
        public Wrench_Shared.CEnumerator.ReturnCode BaselineWBS(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton); // Diagnostics
            Wrench_Shared.CEnumerator.ReturnCode enReturnCode = Wrench_Shared.CEnumerator.ReturnCode.NotSet;
            List<string> lsMessagesParam = null;
            CDBManager oDBManager = null;
            List<string> lsSQLList = null;
            int iBaselineID = -1;
            int iBaselineNo = -1;
            List<string> lsSQLParam = null;
            int iWBSid = -1;
            DataSet oDSGetBaseline = null;
            CTools oTools = null;
            DataSet oDsSetClause = null;

            try
            {
                //Start Diagnostics
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                // Check for input data validity
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Returning here keeps Rows[0] below from being indexed on a missing or empty
                    // INPUT_MAIN table.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 2, null, 1), "", -1, -1);
                    return enReturnCode;
                }

                //Data and Security Validation
                if (ValidateBaselineWBS(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // The validators have already added their messages, so this path only returns
                    // NotSet.
                    return enReturnCode;
                }

                // Get the WBS Baseline Id
                lsSQLList = new List<string>(); //To store the SQLs that will be executed to insert the Baseline records
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // A new baseline id is taken from GetNextId; it becomes BASELINE_ID of the header
                // row and is passed to the later statements.
                iBaselineID = GetNextId(Wrench_Shared.CEnumerator.WorkBreakdownStructure.Identifiers.BASELINE_ID);

                // WBS_ID is read again from the first input row, parsed the same way as in
                // ValidateBaselineWBS.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString(), out iWBSid);

                lsSQLParam = new List<string>();
                lsSQLParam.Add(iWBSid.ToString());
                // Two read queries go to one GetData call, and their results are read back as
                // Tables[0] and Tables[1] in that order: the first must supply MAX_BASELINE_NO,
                // the second PROGRESS_AS_ON_DATE.
                lsSQLList.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 235, lsSQLParam));
                // FilterFields narrows template 1 to the PROGRESS_AS_ON_DATE column.
                lsSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 1, lsSQLParam), "PROGRESS_AS_ON_DATE"));

                oDSGetBaseline = oDBManager.GetData(lsSQLList, false);
                // The list is replaced with an empty one so it can now collect the write
                // statements.
                lsSQLList = new List<string>();

                // If the first result has no rows, no statements are run and the method ends with
                // NotSet without adding a message.
                if (oDSGetBaseline != null && oDSGetBaseline.Tables.Count > 0 && oDSGetBaseline.Tables[0].Rows.Count > 0)
                {
                    // Worked example: MAX_BASELINE_NO of 3 gives baseline number 4; an empty or
                    // non-numeric value parses to 0, so the first baseline is numbered 1.
                    int.TryParse(oDSGetBaseline.Tables[0].Rows[0]["MAX_BASELINE_NO"].ToString(), out iBaselineNo);
                    iBaselineNo = iBaselineNo + 1;

                    //Create Baseline Header
                    oDsSetClause = new DataSet();
                    // The set clause holds the header's column values, each added with EQUAL;
                    // GetSQL with the table name turns them into the statement added for
                    // WBS_BASELINE_HEADER.
                    CSQLManager.MakeParm(ref oDsSetClause, "BASELINE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, iBaselineID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsSetClause, "WBS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, iWBSid.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsSetClause, "BASELINE_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, iBaselineNo.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // COMMENTS is taken as text from the first input row.
                    CSQLManager.MakeParm(ref oDsSetClause, "COMMENTS", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, oDsInput.Tables["INPUT_MAIN"].Rows[0]["COMMENTS"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    CSQLManager.MakeParm(ref oDsSetClause, "BASELINE_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    // BASELINE_ON is the current date from CTools.GetDate at minute accuracy, and
                    // BASELINE_BY is the caller's login name.
                    CSQLManager.MakeParm(ref oDsSetClause, "BASELINE_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.MINUTE), CEnumerator.DBManager.DBOperators.EQUAL);

                    // PROGRESS_AS_ON_DATE is copied only when the second result exists, has a row
                    // and holds a non-blank value; otherwise that column is left out of the header
                    // values.
                    if (oDSGetBaseline.Tables.Count > 1 && oDSGetBaseline.Tables[1].Rows.Count > 0 && oDSGetBaseline.Tables[1].Rows[0]["PROGRESS_AS_ON_DATE"].ToString().Trim().Length > 0)
                    {
                        CSQLManager.MakeParm(ref oDsSetClause, "PROGRESS_AS_ON_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, oDSGetBaseline.Tables[1].Rows[0]["PROGRESS_AS_ON_DATE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    lsSQLList.Add(CSQLManager.GetSQL("WBS_BASELINE_HEADER", oDsSetClause));

                    // Templates 3020 and 3021 both receive the WBS id then the baseline id, in
                    // that order, from the same parameter list.
                    lsSQLParam = new List<string>();
                    lsSQLParam.Add(iWBSid.ToString());
                    lsSQLParam.Add(iBaselineID.ToString());
                    lsSQLList.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 3020, lsSQLParam));

                    lsSQLList.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 3021, lsSQLParam));

                    oDsSetClause = new DataSet();
                    // The SET statement built from this clause carries BASELINE_ID, formatted for
                    // the client time zone, and is the first parameter of template 1001, with the
                    // WBS id second.
                    CSQLManager.MakeParm(ref oDsSetClause, "BASELINE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, iBaselineID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    lsSQLParam = new List<string>();
                    lsSQLParam.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsSetClause));
                    lsSQLParam.Add(iWBSid.ToString());
                    lsSQLList.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 1001, lsSQLParam));

                    lsSQLParam = new List<string>();
                    lsSQLParam.Add(iWBSid.ToString());
                    // Template 1217 takes only the WBS id.
                    lsSQLList.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 1217, lsSQLParam));
                    
                    //Execute the SQLs to insert the Header and Details for a WBS
                    if (lsSQLList.Count > 0)
                    {
                        // All collected statements, header first, go to ExecuteSQL as one list in
                        // the order they were added; any result other than Success returns NotSet.
                        // Both branches return here, so the final return is reached only through
                        // the earlier paths and exceptions.
                        if (oDBManager.ExecuteSQL(lsSQLList) == CEnumerator.ReturnCode.Success)
                        {
                            enReturnCode = CEnumerator.ReturnCode.Success;
                            return enReturnCode;
                        }
                        else
                        {
                            enReturnCode = CEnumerator.ReturnCode.NotSet;
                            return enReturnCode;
                        }
                    }
                }
            }
            catch (Exception oEx)
            {
                lsMessagesParam = new List<string>();
                lsMessagesParam.Add(oEx.Message);
                // The exception text is kept as a BIZLOGIC message and the return code stays
                // NotSet.
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 1, lsMessagesParam, 1), "");
            }
            finally
            {
                // Stop runs for every exit, including the returns inside the try block.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                lsMessagesParam = null;
                oDBManager = null;
                lsSQLParam = null;
                oDSGetBaseline = null;
                oTools = null;
                oDsSetClause = null;
            }
            return enReturnCode;
        }

        /// <summary>
        /// This method gets the list of baseline for a WBS
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetBaselineList(int iWBSId, ref DataSet roDsBaseline)
        {
            Wrench_Shared.CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.NotSet;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            List<string> lsSQLParams = null;
            List<string> lsMessagesParam = null;
            string sSQL = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                // The output DataSet is replaced with an empty one first, so the caller gets an
                // empty DataSet, not its old contents, when the id is not positive or the query
                // throws.
                roDsBaseline = new DataSet();
                // A non-positive id skips the query but still returns Success.
                if (iWBSId > 0)
                {
                    lsSQLParams = new List<string>();
                    lsSQLParams.Add(iWBSId.ToString());
                    // Template 244 takes the WBS id as its single parameter.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 244, lsSQLParams);

                    oDBManager = new CDBManager(ref moBaton);
                    // The DataSet returned by GetData replaces the empty one.
                    roDsBaseline = oDBManager.GetData(sSQL, false);
                }

                enReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                lsMessagesParam = new List<string>();
                lsMessagesParam.Add(oEx.Message);
                // Exceptions here use the module's message 1 rather than BIZLOGIC message 1, and
                // the return code stays NotSet.
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 1, lsMessagesParam, 1), "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDBManager = null;
                lsSQLParams = null;
                lsMessagesParam = null;
            }
            return enReturnCode;
        }

        /// <summary>
        /// This method returns the details for a baseline in a WBS
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode GetBaselineDetails(int iBaselineId, ref DataSet roDsBaselineDetails)
        {
            Wrench_Shared.CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.NotSet;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            List<string> lsSQLParams = null;
            List<string> lsMessagesParam = null;
            string sSQL = string.Empty;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);
                // As in GetBaselineList, the output is reset to an empty DataSet before anything
                // can fail.
                roDsBaselineDetails = new DataSet();
                // A non-positive baseline id skips the query and still returns Success with the
                // empty DataSet.
                if (iBaselineId > 0)
                {
                    lsSQLParams = new List<string>();
                    lsSQLParams.Add(iBaselineId.ToString());
                    // Template 245 takes the baseline id as its single parameter.
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 245, lsSQLParams);

                    oDBManager = new CDBManager(ref moBaton);
                    roDsBaselineDetails = oDBManager.GetData(sSQL, false);
                }

                enReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                lsMessagesParam = new List<string>();
                lsMessagesParam.Add(oEx.Message);
                // The exception text goes to moBaton as the module's message 1, and NotSet is
                // returned.
                moBaton.Messages.Add(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 1, lsMessagesParam, 1), "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDBManager = null;
                lsSQLParams = null;
                lsMessagesParam = null;
            }
            return enReturnCode;
        }
        

        /// <summary>
        /// This method gets the next available codes for tasks in a WBS
        /// </summary>
        public DataSet GenerateWBSCode(int iWbsId, int iParentTaskID, int iCounter)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton); // Diagnostics
            CDBManager oDBManager = null;

            DataSet oDSExportData = new DataSet();
            DataSet roDsData = null;
            DataSet oDSSetClause = null;
            DataTable oDTCodes = null;
            DataRow oDrCode = null;
            List<string> lsMessagesParam = null;
            List<string> lsParams = null;
            List<string> lsSQLList = null;

            string sWBSCode = string.Empty;
            string sNextCodeNoTask = string.Empty;
            string sNewCode = string.Empty;

            string sSQLUpdateCounter = string.Empty;
            int iLastCodeNo = -1;
            int iRunningCodeNo = -1;
            // Counts collisions across the whole call, not per code; it starts at 1 and a
            // collision throws message 342 once it has passed 25, so 25 collisions are tolerated
            // and the 26th fails.
            int iRetryProcess = 1;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                // iParentTaskID may be zero or negative, which selects the WBS root; only the WBS
                // id and the number of codes must be positive.
                if (iWbsId <= 0 || iCounter <= 0)
                {
                    throw (new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 2, null, 1)));
                }

                lsSQLList = new List<string>();

                // Under a parent task, the prefix and running counter come from the task through
                // template 4, narrowed to WBS_CODE and WBS_CODE_COUNTER. At the root, the prefix
                // is WBS_REF_NO from template 1 and the starting count comes from template 240.
                if (iParentTaskID > 0)
                {
                    lsParams = new List<string>();
                    lsParams.Add(iParentTaskID.ToString());
                    lsSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 4, lsParams), "WBS_CODE,WBS_CODE_COUNTER"));
                }
                else
                {
                    lsParams = new List<string>();
                    lsParams.Add(iWbsId.ToString());
                    lsSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 1, lsParams), "WBS_REF_NO"));
                    lsSQLList.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 240, lsParams));
                }

                roDsData = new DataSet();
                oDBManager = new CDBManager(ref moBaton);
                roDsData = oDBManager.GetData(lsSQLList, false);

                if (iParentTaskID > 0)
                {
                    // Make Sure Task is Right
                    if (roDsData == null || roDsData.Tables.Count < 1 || roDsData.Tables[0].Rows.Count < 1)
                    {
                        // Message 383 is thrown when the parent task query returns no row.
                        throw (new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 383, null, 1)));
                    }

                    // Get the Parent Code, and the Last Running Code
                    sWBSCode = roDsData.Tables[0].Rows[0]["WBS_CODE"].ToString();
                    // Worked example: parent code "1.2" with WBS_CODE_COUNTER 4 gives a first
                    // candidate of "1.2.5"; an empty counter parses to 0, so numbering starts at
                    // 1.
                    int.TryParse(roDsData.Tables[0].Rows[0]["WBS_CODE_COUNTER"].ToString(), out iLastCodeNo);
                    iLastCodeNo++;  // To start with the next Number

                }
                else
                {
                    // Make Sure Task is Right
                    if (roDsData == null || roDsData.Tables.Count < 2 || roDsData.Tables[0].Rows.Count < 1)
                    {
                        // The root case needs both result tables and a row in the first; COUNT is
                        // read from the first row of the second table.
                        throw (new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 383, null, 1)));
                    }
                    sWBSCode = roDsData.Tables[0].Rows[0]["WBS_REF_NO"].ToString();
                    // Worked example: COUNT 7 makes the first root candidate number 8.
                    int.TryParse(roDsData.Tables[1].Rows[0]["COUNT"].ToString(), out iLastCodeNo);
                    iLastCodeNo++;  // To start with the next Number
                }

                // The returned table has one string column, WBS_CODE, and receives only codes that
                // passed the uniqueness check.
                oDTCodes = new DataTable();
                oDTCodes.Columns.Add("WBS_CODE", typeof(string));
                iRunningCodeNo = iLastCodeNo;

                // counter counts accepted codes; it is decremented after a collision, so the loop
                // runs until iCounter codes are accepted or the retry limit throws.
                for (int counter = 0; counter < iCounter; counter++)
                {
                    // With an empty prefix the code is the bare number, such as "8"; otherwise it
                    // is prefix, dot, number, such as "1.2.5".
                    if (sWBSCode.Length > 0)
                    {
                        sNextCodeNoTask = sWBSCode + "." + iRunningCodeNo;
                    }
                    else
                    {
                        sNextCodeNoTask = (iRunningCodeNo).ToString();
                    }

                    if (sNewCode.Length == 0)
                    {
                        sNewCode = sNextCodeNoTask;
                    }
                    else
                    {
                        sNewCode = sNewCode + "," + sNextCodeNoTask;
                    }

                    // The number advances before the check, so a rejected candidate is never tried
                    // again: if "1.2.5" is taken, the next pass tries "1.2.6".
                    iRunningCodeNo++;

                    //Check if this code is unique
                    lsParams = new List<string>();
                    lsParams.Add(sNextCodeNoTask);
                    lsParams.Add(iWbsId.ToString());

                    lsSQLList = new List<string>();
                    // Template 241 takes the candidate code and the WBS id and must return a COUNT
                    // row; a missing result throws message 558.
                    lsSQLList.Add(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 241, lsParams));

                    roDsData = new DataSet();
                    roDsData = oDBManager.GetData(lsSQLList, false);

                    if (roDsData == null || roDsData.Tables.Count < 1 || roDsData.Tables[0].Rows.Count < 1)
                    {
                        // Something wrong - error
                        throw (new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 558, null, 1)));
                    }

                    // A code is accepted only when COUNT is exactly the text "0"; any other text,
                    // including a blank, counts as a collision.
                    if (!(roDsData.Tables[0].Rows[0]["COUNT"].ToString().Equals("0")))
                    {
                        if (iRetryProcess > 25)
                        {
                            lsMessagesParam = new List<string>();
                            lsMessagesParam.Add("WBS");
                            throw (new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 342, lsMessagesParam, 1)));
                        }

                        // After this block counter is decremented, so a rejected attempt does not
                        // use up one of the iCounter slots.
                        iRetryProcess++;

                        // Already Exists - Try Again
                        if (iParentTaskID > 0)
                        {
                            /*Update the Counter before retying*/
                            oDSSetClause = null;
                            // In the parent case each collision raises the stored WBS_CODE_COUNTER
                            // by one through template 1003, with the SET statement first and the
                            // parent task id second; the expression is passed as the value text.
                            // At the root nothing is updated and only the local number moves on.
                            CSQLManager.MakeParm(ref oDSSetClause, "WBS_CODE_COUNTER", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "ISNULL(WBS_CODE_COUNTER,0) + 1", CEnumerator.DBManager.DBOperators.EQUAL);
                            sSQLUpdateCounter = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDSSetClause);

                            lsSQLList = new List<string>();
                            lsSQLList.Add(sSQLUpdateCounter);
                            lsSQLList.Add(iParentTaskID.ToString());

                            if (oDBManager.ExecuteSQL(CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZLOGIC_WORKBREAKDOWNSTRUCTURE, 1003, lsSQLList)) != CEnumerator.ReturnCode.Success)
                            {
                                // A failed counter update throws BIZLOGIC message 26 and ends the
                                // whole call.
                                throw (new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZLOGIC, 26, null, 1)));
                            }
                        }
                        /*End of update the Counter before retying*/

                        counter--;
                    }
                    else
                    {
                        // Accepted candidates are added in the order they were generated.
                        oDrCode = oDTCodes.NewRow();
                        oDrCode["WBS_CODE"] = sNextCodeNoTask;
                        oDTCodes.Rows.Add(oDrCode);
                    }
                }

                oDSExportData.Tables.Add(oDTCodes);
                // AcceptChanges marks the added rows as unchanged, so the returned DataSet holds
                // no pending row changes.
                oDSExportData.AcceptChanges();
            }
            finally
            {
                // There is no catch block, so the NucleusExceptions above and any database
                // exception reach the caller; this block still stops diagnostics.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
                oDBManager = null;
                oDiagnostics = null;
                roDsData = null;
                oDTCodes = null;
                oDrCode = null;
                lsMessagesParam = null;
                lsParams = null;
                lsSQLList = null;
            }
            return oDSExportData;
        }

        /// <summary>
        /// This method provides schema information specific to the prevalidation of schedule dates
        /// </summary>
        /// <returns>DataSet containing schema information</returns>
        public DataSet GetSchemaPrevalidateScheduleDates()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton); //Wrench diagnostics since this is a public method
            CTools oTools;
            // The returned DataSet has one table, INPUT_MAIN, holding column definitions and no
            // rows.
            DataSet roDsData = new DataSet();
            DataTable oDTSchema = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Start);

                oTools = new CTools(ref moBaton);

                //INPUT_MAIN Sheet
                oDTSchema = new DataTable();
                oDTSchema.TableName = "INPUT_MAIN";

                // Each column goes through CTools.AddInputDataColumn with a data type and two
                // flags; PROCESS_ID is the only column whose second flag is true.
                oTools.AddInputDataColumn(ref oDTSchema, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, true, true);
                oTools.AddInputDataColumn(ref oDTSchema, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, true, false);
                oTools.AddInputDataColumn(ref oDTSchema, "PARENT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, true, false);
                // The six date columns are typed DATETIME, while the id columns and
                // VALIDATE_IF_CHANGED are NUMBER.
                oTools.AddInputDataColumn(ref oDTSchema, "PLAN_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, true, false);
                oTools.AddInputDataColumn(ref oDTSchema, "PLAN_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, true, false);
                oTools.AddInputDataColumn(ref oDTSchema, "FORECAST_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, true, false);
                oTools.AddInputDataColumn(ref oDTSchema, "FORECAST_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, true, false);
                oTools.AddInputDataColumn(ref oDTSchema, "ACT_START_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, true, false);
                oTools.AddInputDataColumn(ref oDTSchema, "ACT_FINISH_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, true, false);
                oTools.AddInputDataColumn(ref oDTSchema, "VALIDATE_IF_CHANGED", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, true, false);

                roDsData.Tables.Add(oDTSchema);
            }
            finally
            {
                // With no catch block, any exception while building the schema reaches the caller
                // after diagnostics stop.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDTSchema = null;
            }
            return roDsData;
        }
        #endregion "Public Methods"
    }
}
