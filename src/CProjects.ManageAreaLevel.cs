/*
 * Maintains a hierarchy of order areas and validates requests that attach group-wise transmittal
 * or submittal type codes to a project. ManageAreaLevel works on one row of the ADD_AREA and
 * UPDATE_AREA input tables, chosen by iCounter. An added area takes its parent's LEVEL plus one,
 * widens ORDER_AREA with a LEVEL_n and LEVEL_DESC_n column pair when that level is new, and
 * appends its level, its ancestors' codes and descriptions and its own code to the caller's
 * parameter set. An updated area has its code or description column rewritten in place. The three
 * ValidateData methods check the shape of INPUT_MAIN and the add and remove tables through CTools;
 * ValidateManageGroupWiseTransTypeForProject runs the trans-type one first, then checks
 * permission, the order, its status and each added code against the database, reporting problems
 * as showstopper messages on moBaton and returning Failure.
 */
using System.Collections.Generic;
using System;
using System.Data;
using Radar = Wrench_Radar;
using System.Linq;
using System.Data.SqlClient;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_DataContract;
using System.Net.NetworkInformation;

namespace PelvaNix
{
	public partial class CProjects
	{
        #region
        /// <summary>
        /// Returns Success when the selected rows were handled, including when neither table has
        /// rows; each failure path returns Failure early, and any exception becomes PROJECTS
        /// message 1 carrying the exception text. Only the add branch appends to oDsParams, leaving
        /// row values for the caller, while the update branch builds and executes its own SQL.
        /// </summary>
        private CEnumerator.ReturnCode ManageAreaLevel(DataSet oDsInput, ref DataSet oDsParams, int iCounter)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Failure;
            List<string> loMsgArgs = null;
            List<string> loWhere = null;
            List<string> loMsgArgsTemp = new List<string>();
            string lsSQL = string.Empty;
            DataSet loDs, loDsTemp;
            DataSet loDSCheck = null;
            int liLevel = -1;
            int liMaxLevel = -1;
            string lsAreaCode = string.Empty;
            string lsAreaDesc = string.Empty;
            string lsSetParam = string.Empty;
            int liOrdAreaId = -1, liParentOrdAreaId = -1;

            try
            {
                // The Start trigger here is paired with the Finish trigger in the finally block,
                // so every exit path, early returns included, closes the diagnosis.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oDBManager = new CDBManager(ref moBaton);

                //ADD AREA
                if (oDsInput.Tables["ADD_AREA"] != null && oDsInput.Tables["ADD_AREA"].Rows.Count > 0)
                {
                    // iCounter must be a valid row index in each table that has rows; if both
                    // ADD_AREA and UPDATE_AREA are filled, the same index is used in both branches
                    // during one call.
                    lsAreaCode = oDsInput.Tables["ADD_AREA"].Rows[iCounter]["AREA_CODE"].ToString();

                    // TryParse writes 0 on a blank or non-numeric value, overriding the -1 initial
                    // value, so such a row is treated as having no parent and the lookup is
                    // skipped.
                    int.TryParse(oDsInput.Tables["ADD_AREA"].Rows[iCounter]["PARENT_ORD_AREA_ID"].ToString(), out liParentOrdAreaId);
                    if (liParentOrdAreaId > 0)
                    {
                        loDs = new DataSet();
                        // The filter set holds a single ORD_AREA_ID equality on the parent id, so
                        // GetFieldValue reads the parent's LEVEL into liLevel.
                        CSQLManager.MakeParm(ref loDs, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.INTEGERTYPE, liParentOrdAreaId.ToString(), CEnumerator.DBManager.DBOperators.EQ);

                        // If the parent row is not found, a showstopper message is recorded and
                        // the method returns Failure.
                        if (oDBManager.GetFieldValue<int>("ORDER_AREA", "LEVEL", ref liLevel, loDs) != CEnumerator.ReturnCode.DataFound)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 238), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                            return oRC;
                        }
                    }

                    // Derives the new area's level: a root area keeps liLevel at -1 and becomes
                    // level 0, while a child of a level-2 parent becomes level 3.
                    liLevel = liLevel + 1;
                    // Query 111 takes no arguments, and MAX_LEVEL from its first row gives the
                    // deepest level that already has columns; with no rows liMaxLevel stays -1,
                    // and a non-numeric value parses to 0.
                    lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 111);

                    loDsTemp = new DataSet();
                    loDsTemp = oDBManager.GetData(lsSQL, false);

                    if (loDsTemp != null && loDsTemp.Tables.Count > 0 && loDsTemp.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(loDsTemp.Tables[0].Rows[0]["MAX_LEVEL"].ToString(), out liMaxLevel);
                    }

                    // The column pair is added only when the new level exceeds MAX_LEVEL; for
                    // example level 3 against MAX_LEVEL 2 creates LEVEL_3 with length 100 and
                    // LEVEL_DESC_3 with length 250. If LEVEL_3 is created and LEVEL_DESC_3 then
                    // fails, the method returns Failure with only the first column added.
                    if (liLevel > liMaxLevel)
                    {
                        if (oDBManager.CreateColumn("ORDER_AREA", "LEVEL_" + liLevel, CEnumerator.DBManager.DataTypes.STRINGTYPE, "100") == CEnumerator.ReturnCode.Failure)
                        {
                            return oRC;
                        }

                        if (oDBManager.CreateColumn("ORDER_AREA", "LEVEL_DESC_" + liLevel, CEnumerator.DBManager.DataTypes.STRINGTYPE, "250") == CEnumerator.ReturnCode.Failure)
                        {
                            return oRC;
                        }
                    }

                    // From here on the parameters go into the caller's oDsParams, which is passed
                    // by ref and accumulates across these MakeParm calls.
                    CSQLManager.MakeParm(ref oDsParams, "LEVEL", CEnumerator.DBManager.DataTypes.INTEGERTYPE, liLevel.ToString(), CEnumerator.DBManager.DBOperators.EQ);

                    lsSQL = string.Empty;
                    loMsgArgs = new List<string>();
                    loMsgArgs.Add(liParentOrdAreaId.ToString());
                    // Query 112 takes the parent id as its only argument; for a root area that
                    // argument is zero or negative. The copy loop below expects its first row to
                    // hold LEVEL_k and LEVEL_DESC_k columns.
                    lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 112, loMsgArgs);

                    loDsTemp = new DataSet();
                    loDsTemp = oDBManager.GetData(lsSQL, false);

                    if (loDsTemp != null && loDsTemp.Tables.Count > 0 && loDsTemp.Tables[0].Rows.Count > 0)
                    {
                        // Copies the ancestor path from the parent's row: for a new level-3 area,
                        // k runs 0, 1 and 2, adding LEVEL_0 to LEVEL_2 and LEVEL_DESC_0 to
                        // LEVEL_DESC_2 as string equality parameters. For a root area liLevel is
                        // 0, so the body never runs, and if query 112 returns no rows nothing is
                        // copied.
                        for (int liLoopCnt = 0; liLoopCnt <= liLevel - 1; liLoopCnt++)
                        {
                            CSQLManager.MakeParm(ref oDsParams, "LEVEL_" + liLoopCnt, CEnumerator.DBManager.DataTypes.STRINGTYPE, loDsTemp.Tables[0].Rows[0]["LEVEL_" + liLoopCnt.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EQ);
                            CSQLManager.MakeParm(ref oDsParams, "LEVEL_DESC_" + liLoopCnt, CEnumerator.DBManager.DataTypes.STRINGTYPE, loDsTemp.Tables[0].Rows[0]["LEVEL_DESC_" + liLoopCnt.ToString()].ToString(), CEnumerator.DBManager.DBOperators.EQ);
                        }
                    }

                    // The new area's own code and description fill the column pair of its level,
                    // so the copied path plus this pair spans the chain from level 0 down to the
                    // new area.
                    CSQLManager.MakeParm(ref oDsParams, "LEVEL_" + liLevel, CEnumerator.DBManager.DataTypes.STRINGTYPE, lsAreaCode, CEnumerator.DBManager.DBOperators.EQ);
                    CSQLManager.MakeParm(ref oDsParams, "LEVEL_DESC_" + liLevel, CEnumerator.DBManager.DataTypes.STRINGTYPE, oDsInput.Tables["ADD_AREA"].Rows[iCounter]["AREA_DESCRIPTION"].ToString(), CEnumerator.DBManager.DBOperators.EQ);
                }

                //UPDATE AREA
                if (oDsInput.Tables["UPDATE_AREA"] != null && oDsInput.Tables["UPDATE_AREA"].Rows.Count > 0)
                {
                    // An empty code or description leaves that column unchanged, because only
                    // non-empty values become SET parameters below.
                    lsAreaCode = oDsInput.Tables["UPDATE_AREA"].Rows[iCounter]["AREA_CODE"].ToString();
                    lsAreaDesc = oDsInput.Tables["UPDATE_AREA"].Rows[iCounter]["AREA_DESCRIPTION"].ToString();

                    // As in the add branch, a missing or non-numeric ORD_AREA_ID parses to 0, and
                    // a non-positive id skips the whole update while the method still returns
                    // Success.
                    int.TryParse(oDsInput.Tables["UPDATE_AREA"].Rows[iCounter]["ORD_AREA_ID"].ToString(), out liOrdAreaId);
                    if (liOrdAreaId > 0)
                    {
                        loDs = new DataSet();
                        CSQLManager.MakeParm(ref loDs, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.INTEGERTYPE, liOrdAreaId.ToString(), CEnumerator.DBManager.DBOperators.EQ);

                        // LEVEL is read here from the area's own row, not from a parent, so the
                        // update targets the columns of the level the area already sits at; a
                        // missing row gives PROJECTS message 239 and Failure.
                        if (oDBManager.GetFieldValue<int>("ORDER_AREA", "LEVEL", ref liLevel, loDs) != CEnumerator.ReturnCode.DataFound)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 239), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                            return oRC;
                        }

                        if (lsAreaCode.Length > 0)
                        {
                            // loDSCheck starts as null and is passed by ref, gaining parameters
                            // only for the values present; for an area at level 2 with both values
                            // given it holds LEVEL_2 and LEVEL_DESC_2.
                            CSQLManager.MakeParm(ref loDSCheck, "LEVEL_" + liLevel, CEnumerator.DBManager.DataTypes.STRINGTYPE, lsAreaCode, CEnumerator.DBManager.DBOperators.EQ);
                        }

                        if (lsAreaDesc.Length > 0)
                        {
                            CSQLManager.MakeParm(ref loDSCheck, "LEVEL_DESC_" + liLevel, CEnumerator.DBManager.DataTypes.STRINGTYPE, lsAreaDesc, CEnumerator.DBManager.DBOperators.EQ);
                        }

                        // When neither value was given, nothing was added to loDSCheck and no SQL
                        // runs.
                        if (loDSCheck != null && loDSCheck.Tables.Count > 0 && loDSCheck.Tables[0].Rows.Count > 0)
                        {
                            //Set Values for columns to be updated
                            lsSetParam = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDSCheck);

                            lsSQL = string.Empty;
                            loMsgArgs = new List<string>();
                            loMsgArgs.Add(lsSetParam.ToString());
                            loMsgArgs.Add(liOrdAreaId.ToString());
                            // Query 1027 receives the SET clause built from loDSCheck and the area
                            // id as its two arguments, in that order.
                            lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, 1027, loMsgArgs);

                            // ExecuteSQL takes a list of statements, and here the list holds just
                            // this one update.
                            loMsgArgsTemp.Add(lsSQL);

                            if (loMsgArgsTemp.Count > 0)
                            {
                                // Any result other than Success returns Failure; if ADD_AREA also
                                // had rows, its parameters are already in oDsParams by then.
                                if (oDBManager.ExecuteSQL(loMsgArgsTemp) != CEnumerator.ReturnCode.Success)
                                {
                                    return oRC;
                                }
                            }
                        }
                    }
                }

                // Reached when every branch that ran finished without an early return.
                oRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // Exceptions, such as an iCounter beyond the row count or a missing column, are
                // reported as PROJECTS message 1 with the exception text, and oRC keeps Failure.
                loMsgArgs = new List<string>();
                loMsgArgs.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, loMsgArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiag = null;
                loMsgArgsTemp = null;
                oDBManager = null;
                loDs = null;
                loDsTemp = null;
                loMsgArgs = null;
                loDSCheck = null;
                loWhere = null;
            }

            return oRC;
        }

        #region "Manage Group and TransType Project Wise"

        /// <summary>
        /// Checks the input structure for group-wise trans type changes: at least three tables,
        /// then INPUT_MAIN keyed and sorted by PROCESS_ID and ORDER_ID, and the add and remove
        /// tables keyed by PROCESS_ID, TRANS_TYPE_CODE and GROUP_CODE. All three tables are
        /// validated even when an earlier one fails, so messages for every table are collected;
        /// Success needs all three to pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageGroupWiseTransTypeForProject(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Failure;
            string lsQueue = string.Empty;
            string lsKey = string.Empty;
            string lsSort = string.Empty;
            List<CMessage> loMessages = null;
            List<string> loMsgArgs = null;

            bool lbInputMain = false;
            bool lbAddValues = false;
            bool lbRemoveValues = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {
                    loMessages = new List<CMessage>();

                    // Fewer than three tables fails with ORDERS message 36 before any table is
                    // checked; only the count is tested here, not the table names.
                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 36), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                        return oRC;
                    }

                    //validate INPUT_MAIN
                    CTools oTools = new CTools(ref moBaton);
                    lsQueue = "INPUT_MAIN";
                    lsKey = "PROCESS_ID, ORDER_ID";
                    lsSort = "PROCESS_ID, ORDER_ID";
                    // ValidateInputDataTable receives loMessages by ref and adds its messages
                    // there rather than to moBaton; the finally block merges them.
                    lbInputMain = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref loMessages, ref oDsInput, lsQueue, lsKey, lsSort);

                    //validate INPUT_DETAILS
                    lsQueue = "INPUT_TRANS_TYPE_CODE_ADD";
                    lsKey = "PROCESS_ID, TRANS_TYPE_CODE, GROUP_CODE";
                    lsSort = "";
                    lbAddValues = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref loMessages, ref oDsInput, lsQueue, lsKey, lsSort);

                    lsQueue = "INPUT_TRANS_TYPE_CODE_REMOVE";
                    lsKey = "PROCESS_ID, TRANS_TYPE_CODE, GROUP_CODE";
                    lsSort = "";
                    lbRemoveValues = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref loMessages, ref oDsInput, lsQueue, lsKey, lsSort);

                    // The nested checks require all three results to be true; otherwise oRC keeps
                    // its Failure value.
                    if (lbInputMain)
                    {
                        if (lbAddValues)
                        {
                            if (lbRemoveValues)
                            {
                                oRC = CEnumerator.ReturnCode.Success;
                            }
                        }
                    }
                }
                else
                {
                    // A null input produces PROJECTS message 2 and Failure.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                }
            }
            catch (Exception oEx)
            {
                loMsgArgs = new List<string>();
                loMsgArgs.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, loMsgArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                //merge messages
                if (loMessages != null && loMessages.Count > 0)
                {
                    // Merging in finally means messages from the table checks reach moBaton even
                    // when the method returns Failure or catches an exception, and they land after
                    // any message the catch block added.
                    moBaton.Messages.AddRange(loMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiag = null;
                loMessages = null;
                lsKey = null;
                loMsgArgs = null;
            }
            return oRC;
        }

        /// <summary>
        /// Runs the same checks as the trans type validator, with the same table names
        /// INPUT_TRANS_TYPE_CODE_ADD and INPUT_TRANS_TYPE_CODE_REMOVE and the same keys, so input
        /// for this method follows that layout.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageGroupWiseTransmittalTypeForProject(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Failure;
            string lsQueue = string.Empty;
            string lsKey = string.Empty;
            string lsSort = string.Empty;
            List<CMessage> loMessages = null;
            List<string> loMsgArgs = null;

            bool lbInputMain = false;
            bool lbAddValues = false;
            bool lbRemoveValues = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {
                    loMessages = new List<CMessage>();

                    // As in the other validators, the three-table minimum is checked first and
                    // reported with ORDERS message 36.
                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 36), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                        return oRC;
                    }

                    //validate INPUT_MAIN
                    CTools oTools = new CTools(ref moBaton);
                    lsQueue = "INPUT_MAIN";
                    lsKey = "PROCESS_ID, ORDER_ID";
                    lsSort = "PROCESS_ID, ORDER_ID";
                    lbInputMain = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref loMessages, ref oDsInput, lsQueue, lsKey, lsSort);

                    //validate INPUT_DETAILS
                    lsQueue = "INPUT_TRANS_TYPE_CODE_ADD";
                    lsKey = "PROCESS_ID, TRANS_TYPE_CODE, GROUP_CODE";
                    lsSort = "";
                    lbAddValues = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref loMessages, ref oDsInput, lsQueue, lsKey, lsSort);

                    lsQueue = "INPUT_TRANS_TYPE_CODE_REMOVE";
                    lsKey = "PROCESS_ID, TRANS_TYPE_CODE, GROUP_CODE";
                    lsSort = "";
                    lbRemoveValues = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref loMessages, ref oDsInput, lsQueue, lsKey, lsSort);

                    if (lbInputMain)
                    {
                        if (lbAddValues)
                        {
                            if (lbRemoveValues)
                            {
                                oRC = CEnumerator.ReturnCode.Success;
                            }
                        }
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                }
            }
            catch (Exception oEx)
            {
                loMsgArgs = new List<string>();
                loMsgArgs.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, loMsgArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                //merge messages
                if (loMessages != null && loMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(loMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiag = null;
                loMessages = null;
                lsKey = null;
                loMsgArgs = null;
            }
            return oRC;
        }

        /// <summary>
        /// Follows the same sequence as the two methods above but validates
        /// INPUT_SUBMITTAL_TYPE_CODE_ADD and INPUT_SUBMITTAL_TYPE_CODE_REMOVE, keyed by PROCESS_ID,
        /// SUBMITTAL_TYPE_CODE and GROUP_CODE; INPUT_MAIN is checked the same way, and all three
        /// must pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageGroupWiseSubmittalTypeForProject(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Failure;
            string lsQueue = string.Empty;
            string lsKey = string.Empty;
            string lsSort = string.Empty;
            List<CMessage> loMessages = null;
            List<string> loMsgArgs = null;

            bool lbInputMain = false;
            bool lbAddValues = false;
            bool lbRemoveValues = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {
                    loMessages = new List<CMessage>();

                    if (oDsInput.Tables.Count < 3)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ORDERS, 36), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                        return oRC;
                    }

                    //validate INPUT_MAIN
                    CTools oTools = new CTools(ref moBaton);
                    lsQueue = "INPUT_MAIN";
                    lsKey = "PROCESS_ID, ORDER_ID";
                    lsSort = "PROCESS_ID, ORDER_ID";
                    lbInputMain = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref loMessages, ref oDsInput, lsQueue, lsKey, lsSort);

                    //validate INPUT_DETAILS
                    lsQueue = "INPUT_SUBMITTAL_TYPE_CODE_ADD";
                    lsKey = "PROCESS_ID, SUBMITTAL_TYPE_CODE, GROUP_CODE";
                    lsSort = "";
                    lbAddValues = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref loMessages, ref oDsInput, lsQueue, lsKey, lsSort);

                    lsQueue = "INPUT_SUBMITTAL_TYPE_CODE_REMOVE";
                    lsKey = "PROCESS_ID, SUBMITTAL_TYPE_CODE, GROUP_CODE";
                    lsSort = "";
                    lbRemoveValues = oTools.ValidateInputDataTable(CEnumerator.Modules.PROJECTS, ref loMessages, ref oDsInput, lsQueue, lsKey, lsSort);

                    // Each result is kept separately so that a failing INPUT_MAIN does not stop
                    // the detail tables from adding their own messages.
                    if (lbInputMain)
                    {
                        if (lbAddValues)
                        {
                            if (lbRemoveValues)
                            {
                                oRC = CEnumerator.ReturnCode.Success;
                            }
                        }
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                }
            }
            catch (Exception oEx)
            {
                loMsgArgs = new List<string>();
                loMsgArgs.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, loMsgArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                //merge messages
                if (loMessages != null && loMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(loMessages);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiag = null;
                loMessages = null;
                lsKey = null;
                loMsgArgs = null;
            }
            return oRC;
        }

        /// <summary>
        /// Validates a request to add group-wise trans type codes to a project in a fixed order,
        /// stopping at the first failure: input shape, structural validation, edit-transmittal
        /// permission, order existence, project status, then each row of INPUT_TRANS_TYPE_CODE_ADD.
        /// In this method the remove table is examined only by the structural check.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageGroupWiseTransTypeForProject(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Failure;
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet oDS = null;
            List<string> loMsgArgs = null;
            CSecurity loSecurity;
            int liOrdId = -1;
            int liParam = -1;

            List<string> loWhere = null;
            int liProjectStatus = 0;

            int liProjectEnquiry = 0;
            string lsColumns = string.Empty;
            DataSet oDSProjectStatus = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The guard requires INPUT_MAIN with at least one row; the NucleusException thrown
                // on failure is caught below and reported as PROJECTS message 1 carrying the text
                // of message 2, not as message 2 itself.
                if (!(oDsInput != null && oDsInput.Tables.Count >= 3 && oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count >= 1))
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 2));
                }
                else
                {
                    // The structural validator returns either Success or Failure, and Failure
                    // stops here with its messages already merged onto moBaton.
                    if (ValidateDataManageGroupWiseTransTypeForProject(oDsInput) == CEnumerator.ReturnCode.Failure)
                    {
                        return oRC;
                    }
                }

                if (oDB == null)
                {
                    oDB = new CDBManager(ref moBaton);
                }

                // Only the first INPUT_MAIN row supplies ORDER_ID; a non-numeric value parses to 0
                // and is passed as 0 to the checks below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out liOrdId);

                //Security  check
                loSecurity = new CSecurity(ref moBaton);
                // A login named ADMIN in any letter case skips the EDIT_TRANSMITTAL check; any
                // other user must get Allow, and a denial returns Failure with no message added
                // here.
                if (!(moBaton.msLoginName.ToUpper().Equals("ADMIN")))
                {
                    if (loSecurity.CheckSecurity(CEnumerator.Objects.ORDERS, liOrdId, CEnumerator.Project.Security.EDIT_TRANSMITTAL, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                    {
                        return oRC;
                    }
                }              

                oDS = new DataSet();
                CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGERTYPE, liOrdId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                // GetRowCount with an ORDER_ID equality must find the order in ORDER_MASTER,
                // otherwise PROJECTS message 11 and Failure.
                if (oDB.GetRowCount("ORDER_MASTER", "ORDER_ID", oDS) == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 11), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                    return oRC;
                }

                //Validation whether Project is Enquiry or closed  
                if (oDB == null)
                {
                    oDB = new CDBManager(ref moBaton);
                }
                
                loWhere = new List<string>();
                loWhere.Add(liOrdId.ToString());

                //SCR#385008 - For Enquiry Projects transmittal should not get added.
                oDSProjectStatus = new DataSet();
                lsColumns = "PROJECT_ENQUIRY,ORDER_STATUS";
                // Query 1 is built with the order id and narrowed by FilterFields to
                // PROJECT_ENQUIRY and ORDER_STATUS; if it returns no rows the status checks are
                // skipped and validation continues.
                oDSProjectStatus = oDB.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL (CEnumerator.Modules.PROJECTS, 1, loWhere),lsColumns), false);
                if (oDSProjectStatus != null && oDSProjectStatus.Tables.Count > 0 && oDSProjectStatus.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDSProjectStatus.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out liProjectStatus);
                    int.TryParse(oDSProjectStatus.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out liProjectEnquiry);
                    // An ORDER_STATUS of 1 blocks the request: with PROJECT_ENQUIRY also 1 the
                    // message is PROJECTS 379, otherwise 380. Non-numeric values parse to 0 and do
                    // not block.
                    if (liProjectStatus == 1)
                    {
                        loMsgArgs = new List<string>();
                        if (liProjectEnquiry == 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 379), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 380), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                        }
                        return oRC;
                    }
                }

                ///validate details add
                for (int liCounter = 0; liCounter < oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows.Count; liCounter++)
                {
                    // Each row gets a fresh filter set; the first failing row returns Failure with
                    // a message naming its code, so later rows are not checked.
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGERTYPE, liOrdId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                    CSQLManager.MakeParm(ref oDS, "TRANS_TYPE_CODE", CEnumerator.DBManager.DataTypes.STRINGTYPE, oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[liCounter]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQ);
                    // The code must already be linked to this order in ORDER_TRANSMITTAL_TYPES;
                    // for order 12 and code X the filter is ORDER_ID equal to 12 and
                    // TRANS_TYPE_CODE equal to X, and zero rows gives PROJECTS message 84.
                    if (oDB.GetRowCount("ORDER_TRANSMITTAL_TYPES", "TRANS_TYPE_CODE", oDS) == 0)
                    {
                        loMsgArgs = new List<string>();
                        loMsgArgs.Add(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[liCounter]["TRANS_TYPE_CODE"].ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 84, loMsgArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                        return oRC;
                    }

                    liParam = -1;
                    // liParam is reset to -1 for each row, but TryParse writes 0 on a blank or
                    // non-numeric GROUP_CODE, so IsValidGroup then sees 0.
                    int.TryParse(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[liCounter]["GROUP_CODE"].ToString(), out liParam);
                    if (!(oUtility.IsValidGroup(liParam)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LOOKUP, 256), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                        return oRC;
                    }

                    oDS = new DataSet();
                    int liFixedTrans = 0;
                    // The master lookup requires CATEGORY 0 together with the code in
                    // TRANSMITTAL_TYPE_MSTR; a code present only under another category fails with
                    // PROJECTS message 107.
                    CSQLManager.MakeParm(ref oDS, "CATEGORY", CEnumerator.DBManager.DataTypes.INTEGERTYPE, liFixedTrans.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                    CSQLManager.MakeParm(ref oDS, "TRANS_CODE", CEnumerator.DBManager.DataTypes.STRINGTYPE, oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[liCounter]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQ);
                    if (oDB.GetRowCount("TRANSMITTAL_TYPE_MSTR", "TRANS_CODE", oDS) == 0)
                    {
                        loMsgArgs = new List<string>();
                        loMsgArgs.Add(oDsInput.Tables["INPUT_TRANS_TYPE_CODE_ADD"].Rows[liCounter]["TRANS_TYPE_CODE"].ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 107, loMsgArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
                        return oRC;
                    }
                }

                // Reached only when every add row passed all three checks, or when the add table
                // has no rows.
                oRC = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                loMsgArgs = new List<string>();
                loMsgArgs.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTS, 1, loMsgArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.SHOWSTOPPER, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                oDiag = null;
                oDB = null;
                oUtility = null;
                oDS = null;
                loMsgArgs = null;
                loSecurity = null;
                loWhere = null;
                oDSProjectStatus = null;
            }
            return oRC;
        }

        #endregion
        #endregion

    }
}
