/*
 * Applies a batch of predefined list-of-value changes for one block. ManagePredefinedLov rejects
 * an empty request and runs ValidateManagePredefinedLov first. It then turns the items into SQL
 * statements grouped by OPERATION_ID (deletes, then edits, then new rows) and passes them all to a
 * single ExecuteSQL call. ValidateManagePredefinedLov checks data types and the security right for
 * each operation code present. It also looks for duplicate values within the request and against
 * rows read back from the database for the block. Both methods report problems by adding messages
 * to moBaton.Messages and returning a failure code, and both log entry and exit through
 * CDiagnostics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Masters;
using Identifiers = Wrench_Shared.CEnumerator.Masters.Identifiers;
using Security = Wrench_Shared.CEnumerator.Masters.Security;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region "Manage Predefined Lov"
        /// <summary>
        /// Returns Failure unless validation passes and ExecuteSQL reports success. A request whose
        /// items produce no statements also stays at Failure, because rtc is only changed by the
        /// ExecuteSQL call.
        /// </summary>
        public ReturnCode ManagePredefinedLov(BlockMaster oBlockMaster)
        {
            var oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Failure so every early return and the catch path report failure without
            // setting it again.
            var rtc = ReturnCode.Failure;
            var odbManager = new CDBManager(ref moBaton);
            var oUtility = new CUtility(ref moBaton);
            var oTools = new CTools(ref moBaton);
            List<string> sValue1 = null;
            List<string> sSQL1 = null;
            var lSubValues = new List<string>();
            var iBlockId = -1;
            DataSet odata = null;
            var sValues = string.Empty;
            var sSQLval = string.Empty;
            var lstBlockPredefinedLov = new List<BlockPredefinedLov>();


            var iNextId = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // An absent block or an empty item list adds message 2 and stops before
                // validation. Validation itself reads blockPredefinedLov without a null guard, so
                // this check must stay ahead of that call.
                if (oBlockMaster == null || oBlockMaster.blockPredefinedLov == null || oBlockMaster.blockPredefinedLov.Count == 0)
                {
                    //Error R-87931: Master Data values are missing.Please populate the data or click on the Reset button.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 2));
                    return rtc;
                }


                ////if we didn't receive the required information we can go no further
                if ((int)ValidateManagePredefinedLov(oBlockMaster) == -1)
                    return rtc;
                // If BLOCK_ID's text is not a valid integer, TryParse leaves iBlockId at 0, and
                // new rows are then built with BLOCK_ID 0.
                int.TryParse(oBlockMaster.BLOCK_ID.ToString(), out iBlockId);

                sSQL1 = new List<string>();
                // All deleted ids go into one statement as a single comma-joined value. For
                // example, ids 12 and 15 become "12,15".
                lstBlockPredefinedLov = oBlockMaster.blockPredefinedLov.Where(x => Convert.ToInt32(x.OPERATION_ID) == (int)PreDefinedOption.Delete).ToList();
                if (lstBlockPredefinedLov.Count > 0)
                {
                    lSubValues = new List<string>();
                    lSubValues.Add(string.Join(",", lstBlockPredefinedLov.Select(x => x.BLOCK_LOV_ID).ToList()));
                    sSQL1.Add(CSQLManager.GetSQL(Modules.Masters, (int)CSQLManager.SQLs.MasterDelete_PredefinedLov_Old_Delete, lSubValues));
                }

                // Unlike deletes, each edited item gets its own statement, with its new LOV_VALUE
                // first and its BLOCK_LOV_ID second as substitution values.
                lstBlockPredefinedLov = oBlockMaster.blockPredefinedLov.Where(x => Convert.ToInt32(x.OPERATION_ID) == (int)PreDefinedOption.Edit).ToList();
                if (lstBlockPredefinedLov.Count > 0)
                {
                    for (var i = 0; i < lstBlockPredefinedLov.Count; i++)
                    {
                        lSubValues = new List<string>();
                        lSubValues.Add(lstBlockPredefinedLov[i].LOV_VALUE);
                        lSubValues.Add(lstBlockPredefinedLov[i].BLOCK_LOV_ID.ToString());
                        sSQL1.Add(CSQLManager.GetSQL(Modules.Masters, (int)CSQLManager.SQLs.MasterDelete_PredefinedLov_Old_Edit, lSubValues));
                    }
                }

                lstBlockPredefinedLov = oBlockMaster.blockPredefinedLov.Where(x => Convert.ToInt32(x.OPERATION_ID) == (int)PreDefinedOption.New).ToList();
                if (lstBlockPredefinedLov.Count > 0)
                {
                    // Reserves one id per new item in a single call, then numbers them
                    // consecutively. If GetNextId returns 40 for three items, they get
                    // BLOCK_LOV_ID 40, 41 and 42.
                    iNextId = GetNextId(Identifiers.BLOCK_PREDEFINED_LOV, lstBlockPredefinedLov.Count);
                    for (var i = 0; i < lstBlockPredefinedLov.Count; i++)
                    {
                        // A fresh DataSet per item keeps one row's parameters from leaking into
                        // the next statement.
                        odata = new DataSet();
                        CSQLManager.MakeParm(ref odata, "BLOCK_LOV_ID", DataTypes.Integer, (iNextId + i).ToString(), DBOperators.Equal);
                        CSQLManager.MakeParm(ref odata, "BLOCK_ID", DataTypes.Integer, iBlockId.ToString(), DBOperators.Equal);
                        CSQLManager.MakeParm(ref odata, "LOV_VALUE", DataTypes.VarChar, lstBlockPredefinedLov[i].LOV_VALUE, DBOperators.Equal);

                        // The statement is generated from the table name and the three parameters
                        // just added, not from a numbered SQL template like the delete and edit
                        // cases.
                        sSQL1.Add(CSQLManager.GetSQL("BLOCK_PREDEFINED_LOV", odata));
                    }
                }

                // Statements run in the order they were added: deletes, then edits, then new rows.
                if (sSQL1.Count > 0)
                {
                    rtc = odbManager.ExecuteSQL(sSQL1);
                }
                if (rtc == ReturnCode.Success)
                {
                    rtc = ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from building or running SQL, becomes message 1
                // carrying the exception text, and rtc keeps whatever value it had.
                sValue1 = new List<string>();
                sValue1.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 1, sValue1));
            }
            finally
            {
                // Runs on every path, including the early returns, so each Entry log is paired
                // with an Exit.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                odbManager = null;
                odata = null;
                sValue1 = null;
                lSubValues = null;
                sSQL1 = null;
                lstBlockPredefinedLov = null;
            }
            return rtc;
        }
        private ReturnCode ValidateManagePredefinedLov(BlockMaster oBlockMaster)
        {
            ///******************************************************************************
            ///Function Id :  ValidateManagePredefinedLov
            ///Description : It will validate the request to update Lov of selected Block.it
            ///   does not update data to database.this will check weather user has rights
            ///   to update Lov of block.This will also does input validation other of data
            ///   is using DataContract.If validation fails this will set various messages at
            ///   runtime state.
            ///******************************************************************************
            ///Returns :          ReturnCode.Success when Validation passed.,ReturnCode.Failure when
            ///                   Validation failed.
            ///******************************************************************************
            var rtc = ReturnCode.Failure;
            var oDiagnostics = new CDiagnostics(ref moBaton);
            var odbManager = new CDBManager(ref moBaton);
            var oTools = new CTools(ref moBaton);
            var oSecurity = new CSecurity(ref moBaton);
            var odData = new DataSet();
            var odData1 = new DataSet();
            var odata = new DataSet();
            var odata1 = new DataSet();
            var oDatatest = new DataSet();
            List<string> sValues = null;
            var oMessage = new List<CMessage>();
            var bRtc = true;
            var sValue = string.Empty;
            List<string> sValues1 = null;
            int iBlockId = -1;
            List<BlockPredefinedLov> lstBlockPredefinedLovEdit = null;
            List<string> sLovValues = null;
            List<string> lovvalues = null;
            List<int> lBlockLovIds = null;


            try
            {
                // Checks continue after a failed duplicate test, so one call can add several
                // messages. bRtc records whether any check failed.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);

                //validate data type of each property in BlockData objects
                if (!oTools.ValidateInputData(oBlockMaster.blockPredefinedLov, ref oMessage))
                {
                    if (oMessage != null && oMessage.Count > 0)
                        moBaton.Messages.AddRange(oMessage);

                    //we are out of here
                    return rtc;
                }

                // Each operation code present in the request triggers one rights check on the
                // Block master. Codes 1 and 2 need Edit and code 0 needs Add. A failed check
                // returns at once without adding a message here.
                var lstBlockPredefinedLovNewEdit = oBlockMaster.blockPredefinedLov.Where(x => x.OPERATION_ID == 1);
                if (lstBlockPredefinedLovNewEdit != null)
                {
                    if (oBlockMaster.blockPredefinedLov.Where(x => x.OPERATION_ID == 1).ToList().Count > 0)
                    {
                        if (new CSecurity(ref moBaton).CheckSecurity(Objects.Masters, (int)ObjectMaster.Block, Security.Edit, moBaton.msLoginName) != SecurityAccess.Yes)
                            return rtc;

                    }
                }

                var lstBlockPredefinedLovEdite = oBlockMaster.blockPredefinedLov.Where(x => x.OPERATION_ID == 2);
                if (lstBlockPredefinedLovEdite != null)
                {
                    if (oBlockMaster.blockPredefinedLov.Where(x => x.OPERATION_ID == 2).ToList().Count > 0)
                    {
                        if (new CSecurity(ref moBaton).CheckSecurity(Objects.Masters, (int)ObjectMaster.Block, Security.Edit, moBaton.msLoginName) != SecurityAccess.Yes)
                            return rtc;

                    }
                }

                var lstBlockPredefinedLovDelete = oBlockMaster.blockPredefinedLov.Where(x => x.OPERATION_ID == 0);
                if (lstBlockPredefinedLovDelete != null)
                {
                    if (oBlockMaster.blockPredefinedLov.Where(x => x.OPERATION_ID == 0).ToList().Count > 0)
                    {
                        if (new CSecurity(ref moBaton).CheckSecurity(Objects.Masters, (int)ObjectMaster.Block, Security.Add, moBaton.msLoginName) != SecurityAccess.Yes)
                            return rtc;

                    }
                }


                if (oBlockMaster.blockPredefinedLov == null || oBlockMaster.blockPredefinedLov.Count == 0)
                {
                    bRtc = false;
                    //Error R-87931: Master Data values are missing.Please populate the data or click on the Reset button.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 2));
                    return rtc;
                }

                // The same parse rule as the caller applies: a non-numeric BLOCK_ID gives 0, and
                // the database lookup below is then skipped.
                int.TryParse(oBlockMaster.BLOCK_ID.ToString(), out iBlockId);

                lstBlockPredefinedLovEdit = new List<BlockPredefinedLov>();
                lstBlockPredefinedLovEdit = oBlockMaster.blockPredefinedLov.Where(x => x.OPERATION_ID == 2 ).ToList();
                if (lstBlockPredefinedLovEdit != null)
                {
                    if (lstBlockPredefinedLovEdit.Count > 0)
                    {
                        // The distinct ids of code-2 items are passed to the lookup query below.
                        lBlockLovIds = lstBlockPredefinedLovEdit.Select(x => x.BLOCK_LOV_ID).ToList().Distinct().ToList();
                        oDatatest = new DataSet();
                    }
                }

                // The lookup takes the block id and either the comma-joined code-2 ids or "-1"
                // when there are none. For block 7 with edited ids 12 and 15, the values are "7"
                // and "12,15". When iBlockId is not positive, odData stays an empty DataSet and
                // every database comparison below is skipped.
                if (iBlockId > 0)
                {
                    odData = new DataSet();
                    sValues1 = new List<string>();
                    sValues1.Add(iBlockId.ToString());
                    if (lstBlockPredefinedLovEdit != null)
                    {
                        if (lstBlockPredefinedLovEdit.Count > 0)
                        {
                            sValues1.Add(string.Join(",", lBlockLovIds));
                        }
                        else
                        {
                            sValues1.Add("-1");
                        }
                    }
                    else
                    {
                        sValues1.Add("-1");
                    }
                    odData = odbManager.GetData(CSQLManager.GetSQL(Modules.Masters, (int)CSQLManager.SQLs.MasterValidateUpdate_LOVSetting, sValues1), false);
                }


                var lstBlockPredefinedLov = new List<BlockPredefinedLov>();
                // Code-0 items are checked for duplicates. Code-1 items are used both as a clash
                // set for code 0 and, further down, against the database rows.
                lstBlockPredefinedLov = oBlockMaster.blockPredefinedLov.Where(x => x.OPERATION_ID == 0).ToList();
                var lstBlockPredefinedLovupdate = new List<BlockPredefinedLov>();
                lstBlockPredefinedLovupdate = oBlockMaster.blockPredefinedLov.Where(x => x.OPERATION_ID == 1).ToList();
                if (lstBlockPredefinedLov != null && lstBlockPredefinedLov.Count > 0)
                {
                    // The in-request duplicate test compares exact strings. "Red" and "Red" fail
                    // (2 items, 1 distinct), but "Red" and "red" pass here.
                    if (lstBlockPredefinedLov.Count != lstBlockPredefinedLov.Select(x => x.LOV_VALUE).ToList().Distinct().ToList().Count)
                    {
                        bRtc = false;
                        //Error R-78945: You cannot enter duplicate sub-item LOV values.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 151));
                    }
                    if (odData != null && odData.Tables.Count > 0 && odData.Tables[0].Rows.Count > 0)
                    {
                        lovvalues = new List<string>();
                        // Database values are uppercased so the comparison ignores case. A code-0
                        // item "red" clashes with a stored "RED" and adds message 475. A null
                        // LOV_VALUE in a row or item makes ToUpper throw, which ends in the catch
                        // block.
                        lovvalues = odData.Tables[0].AsEnumerable().Select(x => x.Field<string>("LOV_VALUE").ToUpper()).Distinct().ToList();
                        sLovValues = new List<string>();
                        sLovValues = lstBlockPredefinedLov.Where(x => lovvalues.Contains(x.LOV_VALUE.ToUpper())).Select(x => x.LOV_VALUE).ToList();
                        if (sLovValues != null && sLovValues.Count > 0)
                        {
                            bRtc = false;
                            //Error R-87450: This sub-item value already exists in the database.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 475));
                        }
                    }
                    // This clash between code-0 and code-1 values is only tested when code-0 items
                    // exist. It reuses message 151, the same message as the in-request duplicate
                    // test.
                    if (lstBlockPredefinedLovupdate != null && lstBlockPredefinedLovupdate.Count > 0)
                    {
                        lovvalues = new List<string>();
                        lovvalues = lstBlockPredefinedLovupdate.Select(x => x.LOV_VALUE.ToUpper()).Distinct().ToList();
                        sLovValues = new List<string>();
                        sLovValues = lstBlockPredefinedLov.Where(x => lovvalues.Contains(x.LOV_VALUE.ToUpper())).Select(x => x.LOV_VALUE).ToList();
                        if (sLovValues != null && sLovValues.Count > 0)
                        {
                            bRtc = false;
                            //Error R-78945: You cannot enter duplicate sub-item LOV values.
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 151));
                        }
                    }

                }
                if (lstBlockPredefinedLovupdate != null && lstBlockPredefinedLovupdate.Count > 0)
                {

                    sLovValues = new List<string>();
                    if (odData != null && odData.Tables.Count > 0 && odData.Tables[0].Rows.Count > 0)
                    {
                        for (var i = 0; i < lstBlockPredefinedLovupdate.Count; i++)
                        {
                            // A code-1 value clashes only with a stored row of the same value
                            // (ignoring case) whose BLOCK_LOV_ID differs. This lets an item keep
                            // its own current value. For example, item 15 set to "Blue" passes if
                            // the only "BLUE" row is id 15, but fails if id 12 holds it.
                            sLovValues = odData.Tables[0].AsEnumerable().Where(x => x.Field<string>("LOV_VALUE").ToUpper() == lstBlockPredefinedLovupdate[i].LOV_VALUE.ToUpper() && x.Field<int>("BLOCK_LOV_ID") != lstBlockPredefinedLovupdate[i].BLOCK_LOV_ID).Select(X => X.Field<string>("LOV_VALUE")).ToList();
                            if (sLovValues != null && sLovValues.Count > 0)
                            {
                                bRtc = false;
                                //Error R-87450: This sub-item value already exists in the database.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 475));
                                // Stops at the first clash, so message 475 is added at most once
                                // by this loop.
                                break;
                            }
                        }
                    }
                    lBlockLovIds = new List<int>();
                    lBlockLovIds = lstBlockPredefinedLovupdate.Select(x => x.BLOCK_LOV_ID).ToList().Distinct().ToList();
                }

                ////all validation passed
                if (bRtc)
                    rtc = ReturnCode.Success;

            }

            catch (Exception ex)
            {
                // The exception text is passed to message 1 so it appears in the reported error.
                sValues = new List<string>();
                sValues.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Masters, 1, sValues));
            }
            finally
            {
                ///'no longer setting return code here, return code should be set where the function was called
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oTools = null;
                odbManager = null;
                oSecurity = null;
                odData = null;
                odata = null;
                odData1 = null;
                odata1 = null;
                sValues = null;
                sValues1 = null;
                oMessage = null;
                oDatatest = null;
            }
            return rtc;
        }

        #endregion

    }
}
