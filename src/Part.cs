/*
 * Creates a new part master record and its core dependent data inside one database transaction,
 * then attaches secondary data once the transaction is committed. CreatePart first defaults the
 * plant from miPlantId and validates the part. It takes a new id from GetNextId and builds a
 * parameter DataSet column by column for CSQLManager.GetSQL. Between Begin and Commit or Rollback
 * it runs the insert, the custom property saves, the part orders and ManagePartPlant. Documents,
 * related items, source vendors and alternative units are added only after the commit, so their
 * failures yield PartialSuccess rather than undoing the part. The method writes PART_ID, PLANT_ID,
 * APPROVAL_MODE and a default PartPlant entry back into the caller's oPart, and it reports
 * failures through moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.Part;
using static Wrench_Shared.CEnumerator.Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Utilities.Constants;
using System.IO;
using Wrench_FileManager;
using Wrench_DataContract.Part;
using Part = Wrench_DataContract.Part.Part;

namespace PelvaNix
{
    /// <summary>
    /// Class Part
    /// </summary>
    public partial class CPart
    {

        #region Create

        #endregion

        /// <summary>
        /// Returns Success, PartialSuccess when the part committed but a post-commit attachment
        /// step failed, or Failure. The tools, diagnostics and DB manager helpers are all built on
        /// the same moBaton that carries the messages, login name and server id used below.
        /// </summary>
        private ReturnCode CreatePart(ref Part oPart)
        {
            ReturnCode iRetVal = ReturnCode.Success;
            // Tracks this method's own transaction. It holds Begin's result until the commit or
            // rollback resets it to 0, its value before Begin, and the finally block rolls back
            // whenever it still equals Success.
            ReturnCode iTransactionRC = 0;
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            // Used only when the caller supplied no PartPlant list, in which case it becomes the
            // single default entry.
            PartPlant oPartPlant = new PartPlant();
            DataSet oPartMasterDS = null;
            List<string> sMessageParams = new List<string>();
            List<string> sSQLList = null;
            int iPartId = -1;
            int iPlantPartID = -1;
            // Cleared by any failing post-commit step, and decides between Success and
            // PartialSuccess at the end.
            bool bIsSuccess = true;
            try
            {                
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // A missing or non-positive plant id falls back to the session plant. For example,
                // PLANT_ID null or 0 becomes miPlantId, and because oPart is the caller's object,
                // the caller sees the new value.
                if ((oPart.PartInfo.PLANT_ID == null) || (oPart.PartInfo.PLANT_ID <= 0))
                {
                    // Setting Plant Id from Baton
                    oPart.PartInfo.PLANT_ID = miPlantId;
                }
                // Validation runs after the plant default, so it sees the final PLANT_ID. A
                // failure returns before any id is taken or any transaction is opened.
                if (ValidateCreatePart(oPart) == ReturnCode.Failure)
                {
                    iRetVal = ReturnCode.Failure;
                    return iRetVal;
                }
                //------------------- Get next PartID for new Part --------
                iPartId = GetNextId(CEnumerator.Part.Identifiers.Part, 1);
                // The id is stored back on the part because the custom property save and
                // LogOperation read PART_ID.Value from oPart, and the later helpers receive the
                // same object.
                oPart.PartInfo.PART_ID = iPartId;

                // Each MakeParm call adds one column name, data type and string value. Optional
                // columns are added only when the source value is set, so no parameter exists for
                // absent ones.
                oPartMasterDS = new DataSet();
                CSQLManager.MakeParm(ref oPartMasterDS, EQUIP_COL.PART_ID.ToString(), DataTypes.Number, iPartId.ToString());
                // PART_NO and PART_DESC are added without a null check, so a null value throws
                // here and is reported through the catch block as an exception message.
                CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.PART_NO.ToString(), DataTypes.String, oPart.PartInfo.PART_NO.ToString());
                CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.PART_DESC.ToString(), DataTypes.String, oPart.PartInfo.PART_DESC.ToString());
                // String columns are tested with IsNullOrEmpty, so an empty string is treated like
                // a missing value and not written.
                if (!string.IsNullOrEmpty(oPart.PartInfo.PART_LONG_DESC))
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.PART_LONG_DESC.ToString(), DataTypes.String, oPart.PartInfo.PART_LONG_DESC.ToString());
                }
                if (oPart.PartInfo.GENO_KEY != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.GENO_KEY.ToString(), DataTypes.Number, oPart.PartInfo.GENO_KEY.ToString());
                }
                if (oPart.PartInfo.REV_SERIES_ID != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.REV_SERIES_ID.ToString(), DataTypes.Number, oPart.PartInfo.REV_SERIES_ID.ToString());
                }
                // A new part starts at internal revision 0 with status 0. The custom property save
                // and LogOperation below use the same revision 0.
                CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.INT_REV_NO.ToString(), DataTypes.Number, "0");
                if (oPart.PartInfo.UOM_ID != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.UOM_ID.ToString(), DataTypes.Number, oPart.PartInfo.UOM_ID.ToString());
                }
                if (oPart.PartInfo.SOURCE_ID != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.SOURCE_ID.ToString(), DataTypes.Number, oPart.PartInfo.SOURCE_ID.ToString());
                }
                if (oPart.PartInfo.PART_TYPE_ID != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.PART_TYPE_ID.ToString(), DataTypes.Number, oPart.PartInfo.PART_TYPE_ID.ToString());
                }
                CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.PART_STATUS.ToString(), DataTypes.Number, "0");
                if (oPart.PartInfo.APPROVAL_MODE != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.APPROVAL_MODE.ToString(), DataTypes.Number, oPart.PartInfo.APPROVAL_MODE.ToString());
                }
                else
                {
                    // default value 0 as defined in DB
                    oPart.PartInfo.APPROVAL_MODE = (int)ChangeApproval.Normal;
                    // When no approval mode is given, ChangeApproval.Normal is both written to the
                    // row and stored back on oPart, so the caller sees the effective value.
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.APPROVAL_MODE.ToString(), DataTypes.Number, oPart.PartInfo.APPROVAL_MODE.ToString());
                }
                if (oPart.PartInfo.IS_CONFIGURABLE != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.IS_CONFIGURABLE.ToString(), DataTypes.Number, oPart.PartInfo.IS_CONFIGURABLE.ToString());
                }
                if (oPart.PartInfo.IS_APPROVAL_REQD != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.IS_APPROVAL_REQD.ToString(), DataTypes.Number, oPart.PartInfo.IS_APPROVAL_REQD.ToString());
                }
                if (oPart.PartInfo.IS_CIR_REF_REQD != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.IS_CIR_REF_REQD.ToString(), DataTypes.Number, oPart.PartInfo.IS_CIR_REF_REQD.ToString());
                }
                if (oPart.PartInfo.IS_ASSEMBLY != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.IS_ASSEMBLY.ToString(), DataTypes.Number, oPart.PartInfo.IS_ASSEMBLY.ToString());
                }
                if (oPart.PartInfo.WF_TEAM_ID != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.WORK_FLOW_TEAM_ID.ToString(), DataTypes.Number, oPart.PartInfo.WF_TEAM_ID.ToString());
                }
                if (oPart.PartInfo.END_OF_LIFE != null)
                {
                    // Dates are passed as their ToString text, tagged DataTypes.DateTime, and
                    // CSQLManager interprets that text.
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.END_OF_LIFE.ToString(), DataTypes.DateTime, oPart.PartInfo.END_OF_LIFE.ToString());
                }
                // Creator and last editor are both the logged-in user, and both timestamps come
                // from separate GetDate calls at minute accuracy, so they normally match for a new
                // part.
                CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.CREATED_BY.ToString(), DataTypes.String, moBaton.msLoginName);
                CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.CREATED_ON.ToString(), DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Minute, false, CustomDateFormat.DBTimeStamp));
                CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.LAST_EDITED_BY.ToString(), DataTypes.String, moBaton.msLoginName);
                CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.LAST_EDITED_ON.ToString(), DataTypes.DateTime, oTools.GetDate(TimeAccuracy.Minute, false, CustomDateFormat.DBTimeStamp));
                if (!string.IsNullOrEmpty(oPart.PartInfo.CLBTR_PART_NO))
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.CLBTR_PART_NO.ToString(), DataTypes.String, oPart.PartInfo.CLBTR_PART_NO.ToString());
                }
                if (oPart.PartInfo.COST != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.COST.ToString(), DataTypes.Decimal, oPart.PartInfo.COST.ToString());
                }
                if (!string.IsNullOrEmpty(oPart.PartInfo.CURRENCY))
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.CURRENCY.ToString(), DataTypes.String, oPart.PartInfo.CURRENCY.ToString());
                }
                //-------------Additional props
                if (oPart.PartInfo.IMAGE_FILE_ID != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.IMAGE_FILE_ID.ToString(), DataTypes.Number, oPart.PartInfo.IMAGE_FILE_ID.ToString());
                }
                if (oPart.PartInfo.SHAPE_ID != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.SHAPE_ID.ToString(), DataTypes.Number, oPart.PartInfo.SHAPE_ID.ToString());
                }
                if (oPart.PartInfo.DIM_VALUE_1 != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.DIM_VALUE_1.ToString(), DataTypes.Decimal, oPart.PartInfo.DIM_VALUE_1.ToString());
                }
                if (oPart.PartInfo.DIM_VALUE_2 != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.DIM_VALUE_2.ToString(), DataTypes.Decimal, oPart.PartInfo.DIM_VALUE_2.ToString());
                }
                if (oPart.PartInfo.DIM_VALUE_3 != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.DIM_VALUE_3.ToString(), DataTypes.Decimal, oPart.PartInfo.DIM_VALUE_3.ToString());
                }
                if (oPart.PartInfo.DIM_VALUE_4 != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.DIM_VALUE_4.ToString(), DataTypes.Decimal, oPart.PartInfo.DIM_VALUE_4.ToString());
                }
                if (oPart.PartInfo.DIM_VALUE_5 != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.DIM_VALUE_5.ToString(), DataTypes.Decimal, oPart.PartInfo.DIM_VALUE_5.ToString());
                }
                if (oPart.PartInfo.DIM_VALUE_6 != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.DIM_VALUE_6.ToString(), DataTypes.Decimal, oPart.PartInfo.DIM_VALUE_6.ToString());
                }
                if (oPart.PartInfo.DIM_VALUE_7 != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.DIM_VALUE_7.ToString(), DataTypes.Decimal, oPart.PartInfo.DIM_VALUE_7.ToString());
                }
                if (oPart.PartInfo.DIM_VALUE_8 != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.DIM_VALUE_8.ToString(), DataTypes.Decimal, oPart.PartInfo.DIM_VALUE_8.ToString());
                }
                if (oPart.PartInfo.DIM_VALUE_9 != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.DIM_VALUE_9.ToString(), DataTypes.Decimal, oPart.PartInfo.DIM_VALUE_9.ToString());
                }

                if (!string.IsNullOrEmpty(oPart.PartInfo.MANUFACTURER_PART_NO))
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.MANUFACTURER_PART_NO.ToString(), DataTypes.String, oPart.PartInfo.MANUFACTURER_PART_NO.ToString());
                }
                if (oPart.PartInfo.PERCENT_COMPLETED != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.PERCENT_COMPLETED.ToString(), DataTypes.Decimal, oPart.PartInfo.PERCENT_COMPLETED.ToString());
                }
                if (oPart.PartInfo.VALID_FROM != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.VALID_FROM.ToString(), DataTypes.DateTime, oPart.PartInfo.VALID_FROM.ToString());
                }
                if (oPart.PartInfo.UNIT_WEIGHT != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.UNIT_WEIGHT.ToString(), DataTypes.Decimal, oPart.PartInfo.UNIT_WEIGHT.ToString());
                }
                if (oPart.PartInfo.WEIGHT_UOM_ID != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.WEIGHT_UOM_ID.ToString(), DataTypes.Number, oPart.PartInfo.WEIGHT_UOM_ID.ToString());
                }
                if (oPart.PartInfo.REV_NO_INDEX != null)
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.REV_NO_INDEX.ToString(), DataTypes.Number, oPart.PartInfo.REV_NO_INDEX.ToString());
                }
                if (!string.IsNullOrEmpty(oPart.PartInfo.SIZE_DIMENSIONS))
                {
                    CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.SIZE_DIMENSIONS.ToString(), DataTypes.String, oPart.PartInfo.SIZE_DIMENSIONS.ToString());
                }
                // Server and plant ids close the parameter set. PLANT_ID here is the possibly
                // defaulted value from the top of the method.
                CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.SRV_ID.ToString(), DataTypes.Number, moBaton.iServerId.ToString());
                CSQLManager.MakeParm(ref oPartMasterDS, PART_COL.PLANT_ID.ToString(), DataTypes.Number, oPart.PartInfo.PLANT_ID.ToString());
                sSQLList = new List<string>();
                // The whole part row becomes one statement for PART_MASTER. Because it is built
                // before Begin, an exception while building parameters reaches the catch block
                // with no transaction open.
                sSQLList.Add(CSQLManager.GetSQL("PART_MASTER", oPartMasterDS));
                //----------- Begin Transaction --------------
                iTransactionRC = oDBManager.DBTransaction(DBTransactionCode.Begin);
                // If Begin fails, nothing has been written, so the method returns Failure at once.
                // The finally block then skips its rollback because iTransactionRC holds Failure,
                // not Success.
                if (iTransactionRC == ReturnCode.Failure)
                {
                    return ReturnCode.Failure;
                }
                //----------- Insert Part Record ---------------
                if (oDBManager.ExecuteSQL(sSQLList) != ReturnCode.Success)
                {
                    // A failed insert records a message and marks Failure. The custom property and
                    // order steps test iRetVal and are skipped, but ManagePartPlant still runs
                    // before the rollback.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterData, (int)PartManagementMessages.PART_CREATION_FAILED), "",
                    -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                    iRetVal = ReturnCode.Failure;
                }
                //--------- Save custom Properties -------------------------------------                
                if (iRetVal == ReturnCode.Success && oPart.PartCustomPropertyDetails != null && oPart.PartCustomPropertyDetails.Count > 0)
                {
                    // Custom properties are keyed by part id and the internal revision 0 written
                    // to the row.
                    if (SaveCustomProperties(oPart.PartCustomPropertyDetails, oPart.PartInfo.PART_ID.Value, 0, Objects.Part) == ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterData, (int)PartManagementMessages.PART_PROPERTY_SAVE_FAILED), "",
                    -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                        iRetVal = ReturnCode.Failure;
                    }
                }
                // Only the first PartPlant entry's custom properties are saved here, and only when
                // every step so far has succeeded.
                if (iRetVal == ReturnCode.Success && oPart.PartPlant != null && oPart.PartPlant.Count > 0
                    && oPart.PartPlant[0].PartPlantCustomPropertyDetails != null && oPart.PartPlant[0].PartPlantCustomPropertyDetails.Count > 0)
                {
                    if (SaveCustomProperties(oPart.PartPlant[0].PartPlantCustomPropertyDetails, iPlantPartID, 0, Objects.PartPlant) == ReturnCode.Failure)
                    {
                        // This failure only adds a message: ManagePartPlant below saves the plant's
                        // properties under its PART_PLANT_ID, and its failure fails the creation.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterData, (int)PartManagementMessages.PART_PLANT_PROPERTY_SAVE_FAILED), "",
                    -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                    }
                }
                //Add Part orders  
                if (iRetVal == ReturnCode.Success && oPart.PartOrders != null && oPart.PartOrders.Count > 0)
                {
                    // Orders are added only when at least one entry carries the CREATE operation.
                    // AddPartOrders decides which entries it processes.
                    if (oPart.PartOrders.Where(a => a.OPERATION_ID == (int)PartOperations.CREATE).ToList().Count > 0)
                    {
                        if (AddPartOrders(oPart) == ReturnCode.Failure)
                        {
                            iRetVal = ReturnCode.Failure;
                        }
                    }
                }
                // Every part gets a plant link. With no PartPlant list, a single CREATE entry for
                // miPlantId is added, rather than for PartInfo.PLANT_ID, and it also appears in
                // the caller's oPart.
                if (oPart.PartPlant == null)
                {
                    oPart.PartPlant = new List<PartPlant>();
                    oPartPlant.OPERATION_ID = (int)PartPlantOperations.CREATE;
                    oPartPlant.PLANT_ID = miPlantId;
                    oPart.PartPlant.Add(oPartPlant);
                }
                // ManagePartPlant runs whatever iRetVal holds at this point. Its failure turns the
                // whole creation into Failure and a rollback.
                if (ManagePartPlant(oPart) != ReturnCode.Success)
                {
                    iRetVal = ReturnCode.Failure;
                }
                // Commit or roll back only when this method's own Begin succeeded. iTransactionRC
                // is reset first so the finally block treats the transaction as closed.
                if (iRetVal == ReturnCode.Success)
                {
                    if (iTransactionRC == ReturnCode.Success)
                    {
                        //Commit transaction if initiated in this module
                        iTransactionRC = 0;
                        // A failed commit is logged and returns Failure directly. iTransactionRC
                        // was already reset, so the finally block attempts no rollback.
                        if (oDBManager.DBTransaction(DBTransactionCode.Commit) != ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreatePart" + "\t" + " Transaction Commit Failed", null);
                            return ReturnCode.Failure;
                        }
                    }
                }
                else
                {
                    if (iTransactionRC == ReturnCode.Success)
                    {
                        iTransactionRC = 0;
                        // The rollback discards the part row inserted in this transaction. A
                        // failed rollback is logged and returns Failure. Otherwise the failing
                        // code from the steps above is returned.
                        if (oDBManager.DBTransaction(DBTransactionCode.Rollback) != ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : CreatePart" + "\t" + " Transaction Rollback Failed", null);
                            return ReturnCode.Failure;
                        }
                    }
                    return iRetVal;
                }
                // Everything below runs after the commit, so the part already exists. Each step is
                // called only if some entry carries its matching operation id, and a failure only
                // makes the result PartialSuccess.
                if (oPart.PartDocuments != null && oPart.PartDocuments.Count > 0)
                {
                    // Same gate as the part orders: AttachDocument is called only if some entry
                    // has the DOCUMENT operation.
                    if (oPart.PartDocuments.Where(a => a.OPERATION_ID == (int)PartOperations.DOCUMENT).ToList().Count > 0)
                    {
                        if (AttachDocument(oPart) == ReturnCode.Failure)
                        {
                            bIsSuccess = false;
                        }
                    }
                }
                if (oPart.PartRelatedItems != null && oPart.PartRelatedItems.Count > 0)
                {
                    if (oPart.PartRelatedItems.Where(a => a.OPERATION_ID == (int)PartOperations.RELATED_ITEM).ToList().Count > 0)
                    {
                        if (AttachRelatedItem(oPart) == ReturnCode.Failure)
                        {
                            bIsSuccess = false;
                        }
                    }
                }
                // Source and vendor details follow the same pattern, gated on the SNV operation.
                if (oPart.PartSourceVendorDetails != null && oPart.PartSourceVendorDetails.Count > 0)
                {
                    if (oPart.PartSourceVendorDetails.Where(a => a.OPERATION_ID == (int)PartOperations.SNV).ToList().Count > 0)
                    {
                        if (AddPartSourceVendor(oPart) == ReturnCode.Failure)
                        {
                            bIsSuccess = false;
                        }
                    }
                }

                // Alternative units follow the same pattern, gated on ALTERNATIVE_UOM, and are the
                // last step before logging.
                if (oPart.PartUOMConvFactor != null && oPart.PartUOMConvFactor.Count > 0)
                {
                    if (oPart.PartUOMConvFactor.Where(a => a.OPERATION_ID == (int)PartOperations.ALTERNATIVE_UOM).ToList().Count > 0)
                    {
                        if (AddPartUOMConvFactor(oPart) == ReturnCode.Failure)
                        {
                            bIsSuccess = false;
                        }
                    }
                }
                // The creation is logged at revision 0 even when an attachment step failed,
                // because the part is committed by this point.
                LogOperation(CEnumerator.Part.LogOperations.Create, oPart.PartInfo.PART_ID.Value, 0, "Part created.");
                if (bIsSuccess == true)
                {
                    iRetVal = ReturnCode.Success;
                }
                else
                {
                    // PartialSuccess tells the caller the part exists but at least one of the four
                    // attachment steps returned Failure.
                    iRetVal = ReturnCode.PartialSuccess;
                }
            }
            catch (Exception ex)
            {
                // Any exception, before or after the commit, ends here: its text goes into a
                // message and Failure is returned. An exception after the commit still returns
                // Failure although the part row stays committed, since iTransactionRC was reset.
                sMessageParams = new List<string>
                {
                    ex.Message
                };
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.MasterData, (int)PartManagementMessages.INSERT_PART_EXP_LOG_FAILED, sMessageParams), "",
                            -1, -1, "", 1, null, MessageType.Error, null, ReturnCode.Failure);
                iRetVal = ReturnCode.Failure;
            }
            finally
            {
                //------ Trace out of the method -----
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                // Covers an exception thrown while the transaction is open. iTransactionRC still
                // equals Success then, so the pending work is rolled back, and only a failed
                // rollback is logged.
                if (iTransactionRC == ReturnCode.Success && oDBManager.DBTransaction(DBTransactionCode.Rollback) != ReturnCode.Success)
                {
                    oTools.TransactionErrorLogger("Method Name : CreatePart" + "\t" + " Transaction Rollback Failed", null);
                }
                oTools = null;
                sMessageParams = null;
                sSQLList = null;
                oDiag = null;
                oDBManager = null;
            }
            // Reached after the try completes or the catch runs. Early returns inside the try skip
            // this line but still run the finally block.
            return iRetVal;
        }
    }
}
