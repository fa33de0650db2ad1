/*
 * Applies one batch of area changes for an order inside a single database transaction: area
 * removals, area inserts, area updates, and area resource removals and inserts. Lookups for
 * existing area details and sequence numbers run directly against the database. The changes
 * themselves are queued as SQL strings and sent in one ExecuteSQL call, followed by two further
 * statements for each updated area flagged EXTEND_TO_CHILD. The finally block commits only when
 * eReturnCode ends as Successfull and the transaction was started; any other outcome rolls it
 * back. New area ids are written back into the caller's ADD_AREA table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// To Manage Areas Under The Project (Add,Remove,Update) with Resources
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <returns>ReturnCode</returns>
        public ReturnCode ManageArea(DataSet oDsInput)
        {
            #region Declaration

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);   //Diagnosis Start
            CDBManager oDbManager = null;
            CTools oTools = null;
            // Starts as GeneralError, so any early return inside try reaches finally as a failure
            // and triggers a rollback.
            ReturnCode eReturnCode = ReturnCode.GeneralError;
            // NoDataFound here means no open transaction. Finally commits or rolls back only when
            // this holds Successfull, and resets it first so the transaction is ended once.
            ReturnCode eTransactionCode = ReturnCode.NoDataFound;
            List<string> oErrorParam = null;
            List<string> oSqlParams = null;
            List<string> olstQueries = null;
            string sQuery = string.Empty;
            string sSetStatement = string.Empty;
            int iSlNo = 0;
            // Holds the ORD_AREA_ID drawn from GetNextId in the insert loop, and is reused for the
            // updated area's ORD_AREA_ID in the extend-to-child step.
            int iMaxSlNo;
            int iParentOrdAreaId = -1;
            int iOrderId = -1;
            int iExtendToChild;
            DataSet oDsParms = null;
            DataSet oDsMaxId = null;
            DataSet oDsAreaDetails = null;

            #endregion End of Declaration

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.PositionEntry);
                oDbManager = new CDBManager(ref moBaton);

                // Six tables and a non-empty INPUT_MAIN are required. The throw is caught locally
                // and reported as ManageAreaExceptionOccured with GeneralError before any
                // transaction is opened.
                if (oDsInput == null || oDsInput.Tables.Count < 6 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.PM, 2));
                }

                // A validation failure returns before the transaction starts, so finally has
                // nothing to roll back.
                if (ValidateManageArea(oDsInput) == ReturnCode.GeneralError) { return eReturnCode; }

                // From here on, every exit path goes through finally, which ends this transaction.
                eTransactionCode = oDbManager.DBTransaction(DBManager.DBTransactionCode.StartTransaction);

                if (eTransactionCode == ReturnCode.GeneralError) { return eReturnCode; }

                olstQueries = new List<string>();

                #region Remove Area
                // DataTableCollection's string indexer returns null for a missing table, so each
                // section is skipped when its table is absent.
                if (oDsInput.Tables["REMOVE_AREA"] != null && oDsInput.Tables["REMOVE_AREA"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["REMOVE_AREA"].Rows.Count; ++i)
                    {
                        // Area details are read per row before any queued statement runs, so SL_NO
                        // reflects the stored state. A missing area aborts the whole call and the
                        // transaction is rolled back.
                        oDsAreaDetails = new DataSet();
                        oSqlParams = new List<string>();
                        oSqlParams.Add(oDsInput.Tables["REMOVE_AREA"].Rows[i]["ORD_AREA_ID"].ToString());
                        sQuery = CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.GetAreaDetailsByOrdAreaId, oSqlParams);
                        oDsAreaDetails = oDbManager.GetData(sQuery, false);

                        if (oDsAreaDetails == null || oDsAreaDetails.Tables.Count < 1 || oDsAreaDetails.Tables[0].Rows.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CommonMessages, (int)CommonMessages.RecordNotFound));
                            return eReturnCode;
                        }

                        // DELETE_SUB_AREA chooses the variant. Any value other than the string
                        // "1", including DBNull, 0 or "true", uses the Sub statements; exactly "1"
                        // uses the by-ORD_AREA_ID statements. Both variants end with
                        // UpdateInstanceOrderAreaMap for the order and the removed area's SL_NO.
                        if (oDsInput.Tables["REMOVE_AREA"].Rows[i]["DELETE_SUB_AREA"] == System.DBNull.Value || !oDsInput.Tables["REMOVE_AREA"].Rows[i]["DELETE_SUB_AREA"].ToString().Equals("1"))
                        {
                            oSqlParams = new List<string>();
                            oSqlParams.Add(oDsInput.Tables["REMOVE_AREA"].Rows[i]["ORD_AREA_ID"].ToString());
                            olstQueries.Add(CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.RemoveOrderAreaSUb, oSqlParams));

                            oSqlParams = new List<string>();
                            oSqlParams.Add(oDsInput.Tables["REMOVE_AREA"].Rows[i]["ORD_AREA_ID"].ToString());
                            olstQueries.Add(CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.RemoveOrderAreaResourcesSub, oSqlParams));

                            oSqlParams = new List<string>();
                            oSqlParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                            oSqlParams.Add(oDsAreaDetails.Tables[0].Rows[0]["SL_NO"].ToString());
                            olstQueries.Add(CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.UpdateInstanceOrderAreaMap, oSqlParams));
                        }
                        else
                        {

                            oSqlParams = new List<string>();
                            oSqlParams.Add(oDsInput.Tables["REMOVE_AREA"].Rows[i]["ORD_AREA_ID"].ToString());
                            olstQueries.Add(CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.RemoveOrderAreaSUbByORDAREAID, oSqlParams));

                            oSqlParams = new List<string>();
                            oSqlParams.Add(oDsInput.Tables["REMOVE_AREA"].Rows[i]["ORD_AREA_ID"].ToString());
                            olstQueries.Add(CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.RemoveOrderAreaResources, oSqlParams));

                            oSqlParams = new List<string>();
                            oSqlParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                            oSqlParams.Add(oDsAreaDetails.Tables[0].Rows[0]["SL_NO"].ToString());
                            olstQueries.Add(CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.UpdateInstanceOrderAreaMap, oSqlParams));
                        }

                    }
                }
                #endregion Remove Area

                #region Add Area
                if (oDsInput.Tables["ADD_AREA"] != null && oDsInput.Tables["ADD_AREA"].Rows.Count > 0)
                {
                    // ORD_AREA_ID is added to the caller's ADD_AREA table when absent, so the
                    // generated id can be stored back in each row at the end of the loop.
                    if (oDsInput.Tables.Contains("ADD_AREA") && !oDsInput.Tables["ADD_AREA"].Columns.Contains("ORD_AREA_ID"))
                    {
                        oDsInput.Tables["ADD_AREA"].Columns.Add("ORD_AREA_ID", typeof(int));
                    }

                    for (int i = 0; i < oDsInput.Tables["ADD_AREA"].Rows.Count; ++i)
                    {
                        oSqlParams = new List<string>();
                        oDsParms = new DataSet();

                        // The id from GetNextId becomes the ORD_AREA_ID of the inserted row and is
                        // later written back to the input row.
                        iMaxSlNo = GetNextId(Project.Identifiers.AREAID, 1);

                        // oDsParms is created fresh for this row and passed by reference; the area
                        // columns below are appended to the same set, which becomes the insert. A
                        // failure here returns GeneralError and rolls back.
                        if (ManageAreaLevel(oDsInput, ref oDsParms, i) != ReturnCode.Successfull)
                        {
                            return eReturnCode;
                        }

                        iSlNo = 0;
                        // A missing or non-numeric parent parses to 0 and takes the top-level
                        // branch.
                        Int32.TryParse(oDsInput.Tables["ADD_AREA"].Rows[i]["PARENT_ORD_AREA_ID"].ToString(), out iParentOrdAreaId);
                        // Child area: SL_NO continues after the largest sibling number, and a
                        // DBNull MAX_SLNO leaves the base at 0. Example: MAX_SLNO 7 gives SL_NO 8,
                        // and a parent with no children gives 1. No result row at all is treated
                        // as RecordNotFound.
                        if (iParentOrdAreaId > 0)
                        {
                            oSqlParams = new List<string>();
                            oSqlParams.Add(iParentOrdAreaId.ToString());
                            sQuery = CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.GetMaxSlNoByParentOrdAreaId, oSqlParams);
                            oDsMaxId = oDbManager.GetData(sQuery, false);

                            if (oDsMaxId != null && oDsMaxId.Tables.Count > 0 && oDsMaxId.Tables[0].Rows.Count > 0)
                            {
                                if (oDsMaxId.Tables[0].Rows[0]["MAX_SLNO"] != DBNull.Value)
                                {
                                    Int32.TryParse(oDsMaxId.Tables[0].Rows[0]["MAX_SLNO"].ToString(), out iSlNo);
                                }
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CommonMessages, (int)CommonMessages.RecordNotFound));
                                return eReturnCode;
                            }
                        }
                        else
                        {
                            // Top-level area: the SL_NO of the first row from GetOrderAreaDetails
                            // is the base. No rows leave the base at 0, so the new area gets 1,
                            // while a missing result set is treated as RecordNotFound.
                            oSqlParams = new List<string>();
                            oSqlParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                            sQuery = CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.GetOrderAreaDetails, oSqlParams);
                            oDsMaxId = oDbManager.GetData(sQuery, false);

                            if (oDsMaxId != null && oDsMaxId.Tables.Count > 0)
                            {
                                if (oDsMaxId.Tables[0].Rows.Count > 0)
                                {
                                    Int32.TryParse(oDsMaxId.Tables[0].Rows[0]["SL_NO"].ToString(), out iSlNo);
                                }
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CommonMessages, (int)CommonMessages.RecordNotFound));
                                return eReturnCode;
                            }
                        }



                        // The lookups above read the database, which does not yet reflect
                        // statements queued earlier in this call. Two new areas under the same
                        // parent in one request therefore read the same base number.
                        iSlNo += 1;

                        oSqlParams = new List<string>();
                        oSqlParams.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString());
                        oSqlParams.Add(iSlNo.ToString());
                        // UpdateOrderAreaSlNo for this order and SL_NO is queued ahead of the
                        // insert.
                        olstQueries.Add(CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.UpdateOrderAreaSlNo, oSqlParams));

                        CSQLManager.MakeParm(ref oDsParms, "ORDER_ID", DBManager.DataTypes.NumberType, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDsParms, "ORD_AREA_ID", DBManager.DataTypes.NumberType, iMaxSlNo.ToString(), DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDsParms, "SL_NO", DBManager.DataTypes.NumberType, iSlNo.ToString(), DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDsParms, "AREA_CODE", DBManager.DataTypes.StringType, oDsInput.Tables["ADD_AREA"].Rows[i]["AREA_CODE"].ToString(), DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDsParms, "AREA_DESCRIPTION", DBManager.DataTypes.StringType, oDsInput.Tables["ADD_AREA"].Rows[i]["AREA_DESCRIPTION"].ToString(), DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDsParms, "FILTER_TASK_RES_AREA", DBManager.DataTypes.NumberType, oDsInput.Tables["ADD_AREA"].Rows[i]["FILTER_TASK_RES_AREA"].ToString(), DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDsParms, "WF_TEAM_ID", DBManager.DataTypes.NumberType, oDsInput.Tables["ADD_AREA"].Rows[i]["WF_TEAM_ID"].ToString(), DBManager.DBOperators.EqualsTo);


                        // PARENT_ORD_AREA_ID and WEIGHTAGE are included only when not DBNull; the
                        // other columns are always sent, even when empty.
                        if (oDsInput.Tables["ADD_AREA"].Rows[i]["PARENT_ORD_AREA_ID"] != System.DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "PARENT_ORD_AREA_ID", DBManager.DataTypes.NumberType, oDsInput.Tables["ADD_AREA"].Rows[i]["PARENT_ORD_AREA_ID"].ToString(), DBManager.DBOperators.EqualsTo);
                        }
                        if (oDsInput.Tables["ADD_AREA"].Rows[i]["WEIGHTAGE"] != System.DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "WEIGHTAGE", DBManager.DataTypes.DoubleType, oDsInput.Tables["ADD_AREA"].Rows[i]["WEIGHTAGE"].ToString(), DBManager.DBOperators.EqualsTo);
                        }

                        olstQueries.Add(CSQLManager.GetSQL("ORDER_AREA", oDsParms));

                        // Stores the new id in the caller's row, so the caller can see which
                        // ORD_AREA_ID each added area received.
                        oDsInput.Tables["ADD_AREA"].Rows[i]["ORD_AREA_ID"] = iMaxSlNo;
                    }
                }

                #endregion Add Area

                #region Update Area
                if (oDsInput.Tables["UPDATE_AREA"] != null && oDsInput.Tables["UPDATE_AREA"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["UPDATE_AREA"].Rows.Count; ++i)
                    {
                        // ManageAreaLevel is called for each update row before oDsParms is
                        // replaced by a fresh set; a failure stops the call and rolls back.
                        if (ManageAreaLevel(oDsInput, ref oDsParms, i) != ReturnCode.Successfull)
                        {
                            return eReturnCode;
                        }

                        oDsParms = new DataSet();

                        sSetStatement = string.Empty;
                        if (oDsInput.Tables["UPDATE_AREA"].Rows[i]["SL_NO"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "SL_NO", DBManager.DataTypes.NumberType, oDsInput.Tables["UPDATE_AREA"].Rows[i]["SL_NO"].ToString(), DBManager.DBOperators.EqualsTo);
                        }

                        // Blank text after trimming leaves AREA_CODE, AREA_DESCRIPTION and
                        // FILTER_TASK_RES_AREA unchanged. This includes DBNull, since it renders
                        // as an empty string.
                        if (oDsInput.Tables["UPDATE_AREA"].Rows[i]["AREA_CODE"] != null && oDsInput.Tables["UPDATE_AREA"].Rows[i]["AREA_CODE"].ToString().Trim().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "AREA_CODE", DBManager.DataTypes.StringType, oDsInput.Tables["UPDATE_AREA"].Rows[i]["AREA_CODE"].ToString(), DBManager.DBOperators.EqualsTo);
                        }

                        if (oDsInput.Tables["UPDATE_AREA"].Rows[i]["AREA_DESCRIPTION"] != null && oDsInput.Tables["UPDATE_AREA"].Rows[i]["AREA_DESCRIPTION"].ToString().Trim().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "AREA_DESCRIPTION", DBManager.DataTypes.StringType, oDsInput.Tables["UPDATE_AREA"].Rows[i]["AREA_DESCRIPTION"].ToString(), DBManager.DBOperators.EqualsTo);
                        }

                        if (oDsInput.Tables["UPDATE_AREA"].Rows[i]["FILTER_TASK_RES_AREA"] != null && oDsInput.Tables["UPDATE_AREA"].Rows[i]["FILTER_TASK_RES_AREA"].ToString().Trim().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "FILTER_TASK_RES_AREA", DBManager.DataTypes.NumberType, oDsInput.Tables["UPDATE_AREA"].Rows[i]["FILTER_TASK_RES_AREA"].ToString(), DBManager.DBOperators.EqualsTo);
                        }

                        // WF_TEAM_ID has three outcomes. A non-blank value is set, an exactly
                        // empty string clears it with a null parameter, and DBNull or whitespace
                        // such as "  " leaves the column untouched.
                        if (oDsInput.Tables["UPDATE_AREA"].Rows[i]["WF_TEAM_ID"] != DBNull.Value && oDsInput.Tables["UPDATE_AREA"].Rows[i]["WF_TEAM_ID"].ToString().Trim().Length > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "WF_TEAM_ID", DBManager.DataTypes.NumberType, oDsInput.Tables["UPDATE_AREA"].Rows[i]["WF_TEAM_ID"].ToString(), DBManager.DBOperators.EqualsTo);
                        }
                        else if (oDsInput.Tables["UPDATE_AREA"].Rows[i]["WF_TEAM_ID"] != DBNull.Value && oDsInput.Tables["UPDATE_AREA"].Rows[i]["WF_TEAM_ID"].ToString() == string.Empty)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "WF_TEAM_ID", DBManager.DataTypes.NumberType, null, DBManager.DBOperators.EqualsTo);
                        }

                        if (oDsInput.Tables["UPDATE_AREA"].Rows[i]["WEIGHTAGE"] != System.DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParms, "WEIGHTAGE", DBManager.DataTypes.DoubleType, oDsInput.Tables["UPDATE_AREA"].Rows[i]["WEIGHTAGE"].ToString(), DBManager.DBOperators.EqualsTo);
                        }

                        // When no column qualified, no UpdateOrderArea statement is queued for the
                        // row. Otherwise the SET fragment, built with the client time zone, is
                        // applied to the row's ORD_AREA_ID.
                        if (oDsParms != null && oDsParms.Tables.Count > 0 && oDsParms.Tables[0].Rows.Count > 0)
                        {
                            sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParms);

                            oSqlParams = new List<string>();
                            oSqlParams.Add(sSetStatement.ToString());
                            oSqlParams.Add(oDsInput.Tables["UPDATE_AREA"].Rows[i]["ORD_AREA_ID"].ToString());
                            olstQueries.Add(CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.UpdateOrderArea, oSqlParams));
                        }

                    }
                }
                #endregion Update Area

                #region Remove Area Resource

                if (oDsInput.Tables["REMOVE_AREA_RESOURCES"] != null && oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows.Count > 0)
                {
                    // Each row removes one resource assignment, matched on area, user group, login
                    // name and resource type.
                    for (int i = 0; i < oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows.Count; ++i)
                    {
                        oSqlParams = new List<string>();
                        oSqlParams.Add(oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows[i]["ORD_AREA_ID"].ToString());
                        oSqlParams.Add(oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows[i]["USER_GROUP_ID"].ToString());
                        oSqlParams.Add(oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString());
                        oSqlParams.Add(oDsInput.Tables["REMOVE_AREA_RESOURCES"].Rows[i]["RESOURCE_TYPE"].ToString());
                        olstQueries.Add(CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.RemoveOrderAreaResources1, oSqlParams));

                    }
                }

                #endregion Remove Area Resource

                #region Add Area Resource

                if (oDsInput.Tables["ADD_AREA_RESOURCES"] != null && oDsInput.Tables["ADD_AREA_RESOURCES"].Rows.Count > 0)
                {
                    // Resource inserts use the ORD_AREA_ID given in each ADD_AREA_RESOURCES row,
                    // together with INPUT_MAIN's ORDER_ID.
                    for (int i = 0; i < oDsInput.Tables["ADD_AREA_RESOURCES"].Rows.Count; ++i)
                    {
                        oDsParms = new DataSet();
                        CSQLManager.MakeParm(ref oDsParms, "ORDER_ID", DBManager.DataTypes.NumberType, oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDsParms, "ORD_AREA_ID", DBManager.DataTypes.NumberType, oDsInput.Tables["ADD_AREA_RESOURCES"].Rows[i]["ORD_AREA_ID"].ToString(), DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDsParms, "USER_GROUP_ID", DBManager.DataTypes.NumberType, oDsInput.Tables["ADD_AREA_RESOURCES"].Rows[i]["USER_GROUP_ID"].ToString(), DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDsParms, "LOGIN_NAME", DBManager.DataTypes.StringType, oDsInput.Tables["ADD_AREA_RESOURCES"].Rows[i]["LOGIN_NAME"].ToString(), DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref oDsParms, "RESOURCE_TYPE", DBManager.DataTypes.NumberType, oDsInput.Tables["ADD_AREA_RESOURCES"].Rows[i]["RESOURCE_TYPE"].ToString(), DBManager.DBOperators.EqualsTo);
                        olstQueries.Add(CSQLManager.GetSQL("ORDER_AREA_RESOURCES", oDsParms));
                    }
                }

                #endregion Add Area Resource

                // All queued statements go out in one call within the open transaction, in this
                // order: removals, area inserts, area updates, resource removals, resource
                // inserts. An empty list sets NoDataFound, which finally rolls back unless the
                // extend step below sets Successfull.
                if (olstQueries.Count > 0)
                {
                    if (oDbManager.ExecuteSQL(olstQueries) != ReturnCode.Successfull)
                    {
                        return eReturnCode;
                    }

                    eReturnCode = ReturnCode.Successfull;
                }
                else
                {
                    eReturnCode = ReturnCode.NoDataFound;
                }
                #region Update Task Proj Wbs And Order Task Map For Area Map

                // Runs after the main batch, inside the same transaction, so a failure here also
                // rolls back the main batch's changes.
                if (oDsInput.Tables["UPDATE_AREA"] != null && oDsInput.Tables["UPDATE_AREA"].Rows.Count > 0)
                {
                    Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                    for (int i = 0; i < oDsInput.Tables["UPDATE_AREA"].Rows.Count; ++i)
                    {
                        iExtendToChild = -1;
                        // Only a value that parses to a positive integer triggers the extra
                        // statements; DBNull, 0 or text leave the area alone.
                        Int32.TryParse(oDsInput.Tables["UPDATE_AREA"].Rows[i]["EXTEND_TO_CHILD"].ToString(), out iExtendToChild);
                        if (iExtendToChild > 0)
                        {
                            Int32.TryParse(oDsInput.Tables["UPDATE_AREA"].Rows[i]["ORD_AREA_ID"].ToString(), out iMaxSlNo);
                            oDsAreaDetails = new DataSet();
                            olstQueries = new List<string>();
                            oSqlParams = new List<string>();
                            oSqlParams.Add(iMaxSlNo.ToString());
                            oSqlParams.Add(iOrderId.ToString());
                            // Both statements take the same parameters: the updated area's
                            // ORD_AREA_ID, then the order id.
                            olstQueries.Add(CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.UpdateTaskProjWbArea, oSqlParams));
                            olstQueries.Add(CSQLManager.GetSQL(Modules.PM, (int)PMSQLs.UpdateOrderTaskMapArea, oSqlParams));

                            if (olstQueries.Count > 0)
                            {
                                if (oDbManager.ExecuteSQL(olstQueries) != ReturnCode.Successfull)
                                {
                                    eReturnCode = ReturnCode.GeneralError;
                                    return eReturnCode;
                                }

                                eReturnCode = ReturnCode.Successfull;
                            }
                            else
                            {
                                eReturnCode = ReturnCode.NoDataFound;
                            }
                        }
                    }
                }


                #endregion
            }

            catch (Exception ex)
            {
                // Any exception forces GeneralError, so finally rolls back an open transaction.
                oErrorParam = new List<string>();
                oErrorParam.Add(ex.Message);
                eReturnCode = ReturnCode.GeneralError;
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PM, (int)PMMessages.ManageAreaExceptionOccured, oErrorParam));
            }
            finally
            {
                //Transaction
                if (eReturnCode == ReturnCode.Successfull)
                {
                    // Commits only when the method succeeded and the transaction was actually
                    // started; a failed commit downgrades the result to GeneralError.
                    if (eTransactionCode == ReturnCode.Successfull)
                    {
                        eTransactionCode = ReturnCode.NoDataFound;

                        if (oDbManager.DBTransaction(DBManager.DBTransactionCode.Commit) != ReturnCode.Successfull)
                        {
                            oTools?.TransactionErrorLogger(@"Method Name : Create Project" + '\t' + " Transaction Commit Failed", null);
                            eReturnCode = ReturnCode.GeneralError;
                        }
                    }
                }
                else
                {
                    // The rollback path covers GeneralError, NoDataFound and every early return
                    // taken after the transaction started.
                    if (eTransactionCode == ReturnCode.Successfull)
                    {
                        eTransactionCode = ReturnCode.NoDataFound;
                        if (oDbManager.DBTransaction(DBManager.DBTransactionCode.Rollback) != ReturnCode.Successfull)
                        {
                            oTools?.TransactionErrorLogger(@"Method Name : Create Project" + '\t' + " Transaction Rollback Failed", null);
                            eReturnCode = ReturnCode.GeneralError;
                        }
                    }
                }
                // Diagnosis End
                oDiag.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiag = null;
                olstQueries = null;
                oSqlParams = null;
                //Clean DBManager object
                oDbManager = null;
                oDsParms = null;
                oDsAreaDetails = null;
                oErrorParam = null;
            }
        return eReturnCode;
        }
    }
}
