/*
 * Validates and applies attach and detach requests for a part's related items, working on the
 * entries of oPart.PartRelatedItems chosen by OPERATION_ID: 12 for attach and 13 for detach. The
 * two validators run a series of in-memory and database checks. Each failed check adds a message
 * to moBaton.Messages and clears one flag, and Success is returned only when no check failed.
 * DetachRelatedItem calls ValidateDetachRelatedItem first and touches the database only after it
 * succeeds. It then runs one statement per item in a single ExecuteSQL call and logs an Unlink
 * operation.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Part;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using Part = Wrench_DataContract.Part.Part;

namespace PelvaNix
{
    public partial class CPart
    {
        /// <summary>
        /// Function to Validate the Attach Related Item.
        /// </summary>
        /// <param name="oPart">Part</param>
        /// <returns>ReturnCode</returns>
        private ReturnCode ValidateAttachRelatedItem(Part? oPart)

        {

            // All three helpers take moBaton by reference, and that same baton's Messages
            // collection receives every message added below.
            CDiagnostics oDiag = new(ref moBaton);
            CTools oTools = new(ref moBaton);
            CDBManager DBMgr = new(ref moBaton);
            ReturnCode iReturnValue = ReturnCode.Failure;
            DataSet ds = null;
            List<string> sErrors = null;
            List<string> lParms = null;
            List<PartRelatedItems>? oPartRelatedItems = null;
            // blnIsLoad starts true, and every failed check sets it to false; nothing sets it
            // back, so one failed check leaves iReturnValue at its Failure default.
            bool blnIsLoad = true;
            int iPartID = -1;
            string sExistingRelatedItemCollection = string.Empty;
            string sSQL = string.Empty;


            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Method);
                // Only items marked with OPERATION_ID 12 are checked here; items with other
                // operation ids in the same list are ignored.
                oPartRelatedItems = oPart.PartRelatedItems.Where(a => a.OPERATION_ID == 12).ToList();
                if (oPart == null || oPartRelatedItems.Count < 0)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 2, null, 1), "");

                }
                else
                {
                    // PART_ID is read through Value, so a part without an id throws here and ends
                    // in the catch block with message 1.
                    iPartID = oPart.PartInfo.PART_ID!.Value;

                    // An item whose RELATED_PART_ID equals the part's own id means a part related
                    // to itself, and adds message 20.
                    List<PartRelatedItems>? oStoredRelatedItems = oPartRelatedItems.Where(a => a.RELATED_PART_ID == iPartID).ToList();
                    if (oStoredRelatedItems is not null && oStoredRelatedItems.Count > 0)
                    {
                        blnIsLoad = false;
                        _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 20, null, 1), "");
                    }

                    oStoredRelatedItems = null;
                    // Keeps items whose RELATED_PART_ID also appears on another item in the list;
                    // for ids 5, 7, 5 both items with id 5 are kept and message 17 is added.
                    oStoredRelatedItems = oPartRelatedItems.Where(a => oPartRelatedItems.Except(new List<PartRelatedItems>() { a }).Any(x => x.RELATED_PART_ID == a.RELATED_PART_ID)).ToList();
                    if (oStoredRelatedItems is not null && oStoredRelatedItems.Count > 0)
                    {
                        blnIsLoad = false;
                        sErrors = new List<string>();
                        sErrors.Add("Related Item");
                        _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 17, null, 1), "");


                    }

                    // Distinct related ids joined with commas, e.g. "5,7", form the first
                    // parameter of SQL templates 13, 25 and 14.
                    sExistingRelatedItemCollection = string.Join(",", oPartRelatedItems.Select(a => a.RELATED_PART_ID).Distinct());
                    lParms = new List<string>();
                    lParms.Add(sExistingRelatedItemCollection);
                    lParms.Add(miPlantId.ToString());

                    // Template 13 takes the id list and the plant id.
                    sSQL = CSQLManager.GetSQL(Modules.PART, 13, lParms);

                    ds = DBMgr.GetData(sSQL);
                    // The rows returned must equal the number of attach items; a null DataSet or a
                    // different row count adds message 21, while a DataSet with no tables passes
                    // this check.
                    if (ds is null || (ds is not null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count != oPartRelatedItems.Count))
                    {
                        blnIsLoad = false;
                        _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 21, null, 1), "");
                    }


                    lParms = new List<string>();
                    lParms.Add(sExistingRelatedItemCollection);

                    // Template 25 takes only the id list, with no plant id, and is judged by the
                    // same row-count rule, adding message 23 on mismatch.
                    sSQL = CSQLManager.GetSQL(Modules.PART, 25, lParms);

                    ds = DBMgr.GetData(sSQL);
                    if (ds is null || (ds is not null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count != oPartRelatedItems.Count))
                    {
                        blnIsLoad = false;
                        _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 23, null, 1), "");
                    }

                    lParms = new List<string>();
                    lParms.Add(oPart.PartInfo.PART_ID.ToString());
                    lParms.Add(sExistingRelatedItemCollection);
                    // Template 14 takes the part id followed by the id list; any row returned
                    // fails the check with message 18.
                    sSQL = CSQLManager.GetSQL(Modules.PART, 14, lParms);

                    ds = DBMgr.GetData(sSQL);
                    if (ds is not null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        blnIsLoad = false;
                        sErrors = new List<string>();
                        sErrors.Add("Part");
                        _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 18, null, 1), "");
                    }

                    // Only items with RELATION_TYPE 1 go through the per-item check below.
                    List<int> oSubstituteParts = oPartRelatedItems.Where(a => a.RELATION_TYPE == 1).Select(a => a.RELATED_PART_ID).ToList();
                    if (oSubstituteParts is not null)
                    {
                        List<int> oPartsToValidate = oSubstituteParts.ToList();
                        for (int i = 0; i < oSubstituteParts.Count; i++)
                        {
                            lParms = new List<string>();
                            lParms.Add(oPart.PartInfo.PART_ID.ToString());
                            lParms.Add(oPartsToValidate[i].ToString());
                            lParms.Add(miPlantId.ToString());
                            // Each query uses template 15 with the part id, one related id and the
                            // plant id, in that order.
                            sSQL = CSQLManager.GetSQL(Modules.PART, 15, lParms);

                            ds = DBMgr.GetData(sSQL);
                            // The first related id that returns any row adds message 22 and stops
                            // the loop, so at most one message 22 is added per call.
                            if (ds is not null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                            {
                                blnIsLoad = false;
                                _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 22, null, 1), "");
                                break;
                            }
                        }
                    }
                }
                if (blnIsLoad)
                {
                    iReturnValue = ReturnCode.Success;
                }


            }
            catch (Exception ex)
            {
                // Any exception is reported as message 1, with the full exception text as its
                // parameter, and the method then returns Failure.
                sErrors = new List<string>();
                sErrors.Add(ex.ToString());
                _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 1, sErrors));

            }
            finally
            {
                // Exit diagnostics run on every path, including after an exception has been
                // caught.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                sErrors = null;
                DBMgr = null;
            }
            return iReturnValue;
        }

        /// <summary>
        /// Detaches the part's OPERATION_ID 13 items only after ValidateDetachRelatedItem succeeds.
        /// It builds one statement per item from template 2004 and runs them all through a single
        /// ExecuteSQL call. On success it logs an Unlink operation and returns Success. A failed
        /// validation or execution returns Failure; a failed execution also adds PROCESS message
        /// 26. Exceptions are rethrown as a new Exception carrying only the original message, so
        /// the original type and stack trace are not kept.
        /// </summary>
        private ReturnCode DetachRelatedItem(Part? oPart)
        {
            CDiagnostics oDiag = new(ref moBaton);
            CTools oTools = new(ref moBaton);
            CDBManager DBMgr = new(ref moBaton);
            ProcessDetail Log = new ProcessDetail();
            ReturnCode iReturnValue = ReturnCode.Failure;
            DataSet ds = new DataSet();
            List<string> sErrors = new List<string>();
            List<string> lParms = new List<string>();
            List<string>? lSQL = new List<string>();
            List<PartRelatedItems>? oPartRelatedItems = null;

            string sSQL = string.Empty;
            int iPartID = -1;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Method);
                // On a failed validation nothing is run, and the validator has already added its
                // messages.
                if (ValidateDetachRelatedItem(oPart) == ReturnCode.Success)
                {
                    iPartID = oPart.PartInfo.PART_ID!.Value;
                    oPartRelatedItems = oPart.PartRelatedItems.Where(a => a.OPERATION_ID == 13).ToList();
                    for (int i = 0; i < oPartRelatedItems.Count; i++)
                    {
                        // Parameters go in the order part id, related part id, relation type; for
                        // example, part 10 with two detach items yields two statements.
                        lParms = new List<string>();
                        lParms.Add(iPartID.ToString());
                        lParms.Add(oPartRelatedItems[i].RELATED_PART_ID.ToString());
                        lParms.Add(oPartRelatedItems[i].RELATION_TYPE.ToString());
                        lSQL.Add(CSQLManager.GetSQL(Modules.PART, 2004, lParms));
                    }

                    // A non-Success result adds message 26 and returns before the log entry is
                    // written; the finally block still runs.
                    if (DBMgr.ExecuteSQL(lSQL) != ReturnCode.Success)
                    {
                        _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROCESS, 26, null, 1), "");
                        return iReturnValue;
                    }

                    // The log entry is written only after every statement has been executed
                    // successfully.
                    LogOperation(CEnumerator.Part.LogOperations.Unlink, iPartID, 0, "Part Related Item detached");

                    iReturnValue = ReturnCode.Success;

                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                DBMgr = null;
                sSQL = string.Empty;
                lSQL = null;
                lParms = null;
                oPartRelatedItems = null;

            }
            return iReturnValue;
        }

        /// <summary>
        /// Function to Validate the Detach Related Items.
        /// </summary>
        /// <param name="oPart">Part</param>
        /// <returns>ReturnCode</returns>
        private ReturnCode ValidateDetachRelatedItem(Part? oPart)
        {
            // CDiagnostics, CTools and CDBManager are given the same moBaton by reference, so
            // messages added here reach the caller's baton.
            CDiagnostics oDiag = new(ref moBaton);
            CTools oTools = new(ref moBaton);
            CDBManager DBMgr = new(ref moBaton);
            ReturnCode iReturnValue = ReturnCode.Failure;
            List<string> sErrors = null;
            List<PartRelatedItems>? oPartRelatedItems = null;
            DataSet ds = null;
            bool blnIsLoad = true;
            string sSQL = string.Empty;
            string sFieldName = string.Empty;


            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Method);
                // Only items marked with OPERATION_ID 13 are checked, the same selection
                // DetachRelatedItem later executes.
                oPartRelatedItems = oPart.PartRelatedItems.Where(a => a.OPERATION_ID == 13).ToList();
                if (oPart == null || oPartRelatedItems.Count < 0)
                {
                    _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 2, null, 1), "");

                }

                // Every item is checked even after one fails, so each link that does not exist
                // adds its own message 79.
                for (int i = 0; i < oPartRelatedItems.Count; i++)
                {
                    // A fresh DataSet per item holds the three equality parameters built by
                    // MakeParm for the row count.
                    ds = new DataSet();
                    CSQLManager.MakeParm(ref ds, "PART_ID", DBManager.DataTypes.Int, oPart.PartInfo.PART_ID!.ToString(), DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref ds, "RELATED_PART_ID", DBManager.DataTypes.Int, oPartRelatedItems[i].RELATED_PART_ID!.ToString(), DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref ds, "RELATION_TYPE", DBManager.DataTypes.Int, oPartRelatedItems[i].RELATION_TYPE!.ToString(), DBManager.DBOperators.Equal);
                    // Each link is counted in PART_RELATED_ITEMS by part, related part and
                    // relation type. A count of zero adds message 79 and clears blnIsLoad.
                    if (DBMgr.GetRowCount("PART_RELATED_ITEMS", "PART_ID", ds) <= 0)
                    {
                        _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 79, null, 1), "");
                        blnIsLoad = false;
                    }

                }

                // Success requires that every requested link was found; one missing link returns
                // Failure.
                if (blnIsLoad)
                {
                    iReturnValue = ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are caught and turned into message 1 with the exception text, so
                // DetachRelatedItem sees Failure rather than an exception from validation.
                sErrors = new List<string>();
                sErrors.Add(ex.ToString());
                _ = moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PART, 1, sErrors));
            }
            finally
            {
                // Exit diagnostics run whether validation passed, failed or threw.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                sErrors = null;
                DBMgr = null;
            }
            return iReturnValue;
        }
    }
}
