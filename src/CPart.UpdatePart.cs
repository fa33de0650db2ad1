/*
 * Updates an existing part in several steps. It first validates the part, then builds a SET-style
 * update from the part properties that carry a value, and runs that update, the custom-property
 * save and the part-order inserts and deletes inside one database transaction. After that
 * transaction commits, it applies document, related-item, source-vendor and unit-conversion
 * changes one by one, each chosen by the OPERATION_ID of the entries in the matching list. The
 * shared moBaton supplies the login name, the client time zone and the message list used
 * throughout. dbTransCode tracks whether a transaction is still open, so the finally block can
 * roll it back after an early return or an exception.
 */
#region USING_DIRECTIVES

using System;
using System.Collections.Generic;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using System.Data;
using System.Linq;
using Wrench_DataContract.Part;
using static Wrench_Shared.CEnumerator.Part;
using Wrench_FileManager;
using System.IO;
using SPParms = Wrench_Shared.CEnumerator.DBManager.StoreProcedureParameters;
using StoreProcedureParameters = Wrench_Shared.CEnumerator.DBManager.StoreProcedureParameters;
using Wrench_DataContract;
using System.Reflection;

#endregion

namespace PelvaNix
{
    /// <summary>
    /// This Class handles all the Biz logic related to Part Watch
    /// </summary>
    public partial class CPart
    {

        #region UPDATE_PART
        /// <summary>
        /// Returns SUCCESS when every requested change applied and CONDITIONAL_FAILURE when the
        /// part row committed but a post-commit linked change failed. It returns FAILURE on a
        /// validation, transaction, SQL, custom-property, part-order, commit or rollback failure,
        /// or on any exception. An exception thrown after the commit still yields FAILURE, even
        /// though the part row is already saved.
        /// </summary>
        private CEnumerator.ReturnCode UpdatePart(Part oPart)
        {
            CEnumerator.ReturnCode retValue = CEnumerator.ReturnCode.SUCCESS;
            // Starts as FAILURE so the finally block attempts no rollback if the method leaves
            // before a transaction is opened. It becomes SUCCESS only when START succeeds. It is
            // switched to SUCCESS_NO_DATA just before the explicit commit or rollback, so the
            // finally block never acts on the same transaction a second time.
            CEnumerator.ReturnCode dbTransCode = CEnumerator.ReturnCode.FAILURE;

            CTools oTools = new CTools(ref moBaton);
            CDiagnostics wD = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);

            DataSet dsData = null;
            List<string> oParam = new List<string>();

            List<string> sList = new List<string>();
            List<string> values = null;

            string prmValues = string.Empty;

            // Collects failures of the linked-change steps. Once false it stays false, and at the
            // end it decides between SUCCESS and CONDITIONAL_FAILURE.
            bool isSuccessful = true;

            try
            {
                // Paired with the END trigger in the finally block, so the diagnosis is closed on
                // every exit path, early returns included.
                wD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // A validation failure returns before any parameter is built or any transaction is
                // opened; dbTransCode is still FAILURE, so the finally block does nothing to the
                // database. The part is passed by ref, so validation may replace the object used
                // below.
                if ( ValidateUpdatePart(ref oPart) == CEnumerator.ReturnCode.FAILURE) /// Validate Part Properties
                {

                    retValue = CEnumerator.ReturnCode.FAILURE;
                    return retValue;

                }

                /// Update Part Properties

                int PART_ID = oPart.PartInfo.PART_ID.Value;


                // dsData collects one parameter per column to update, each with a name, a type
                // code and the value as text. String fields are added only when neither null nor
                // empty, so an empty string leaves the stored value unchanged rather than clearing
                // it. PART_ID was read with .Value just above, which throws when it is null and
                // ends in the catch block.
                dsData = new DataSet();
                if (!string.IsNullOrEmpty(oPart.PartInfo.PART_NO))
                    CSQLManager.MakeParm(ref dsData, "PART_NO", CEnumerator.DBManager.DataTypes.V, oPart.PartInfo.PART_NO.ToString()); /// Part No

                if (!string.IsNullOrEmpty(oPart.PartInfo.PART_DESC))
                    CSQLManager.MakeParm(ref dsData, "PART_DESC", CEnumerator.DBManager.DataTypes.V, oPart.PartInfo.PART_DESC.ToString()); /// Part Desc

                if (!string.IsNullOrEmpty(oPart.PartInfo.PART_LONG_DESC))
                    CSQLManager.MakeParm(ref dsData, "PART_LONG_DESC", CEnumerator.DBManager.DataTypes.V, oPart.PartInfo.PART_LONG_DESC.ToString()); /// Part Desc


                // Nullable fields are added only when they hold a value. For example, GENO_KEY 42
                // becomes the text "42" with type code N; a null GENO_KEY adds no parameter and
                // leaves the column unchanged.
                if (oPart.PartInfo.GENO_KEY != null)
                    CSQLManager.MakeParm(ref dsData, "GENO_KEY", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.GENO_KEY.ToString()); /// Geno Key


                if (oPart.PartInfo.REV_SERIES_ID != null)
                    CSQLManager.MakeParm(ref dsData, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.REV_SERIES_ID.ToString()); /// Rev Series Id

                if (oPart.PartInfo.INT_REV_NO != null)
                    CSQLManager.MakeParm(ref dsData, "INT_REV_NO", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.INT_REV_NO.ToString()); /// Internal Rev No

                if (oPart.PartInfo.UOM_ID != null)
                    CSQLManager.MakeParm(ref dsData, "UOM_ID", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.UOM_ID.ToString()); /// UOM Id

                if (oPart.PartInfo.SOURCE_ID != null)
                    CSQLManager.MakeParm(ref dsData, "SOURCE_ID", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.SOURCE_ID.ToString()); /// SOURCE_ID

                if (oPart.PartInfo.PART_TYPE_ID != null)
                    CSQLManager.MakeParm(ref dsData, "PART_TYPE_ID", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.PART_TYPE_ID.ToString()); /// PART_TYPE_ID

                if (oPart.PartInfo.APPROVAL_MODE != null)
                    CSQLManager.MakeParm(ref dsData, "APPROVAL_MODE", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.APPROVAL_MODE.ToString()); /// Approval Mode

                if (oPart.PartInfo.IS_CONFIGURABLE != null)
                    CSQLManager.MakeParm(ref dsData, "IS_CONFIGURABLE", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.IS_CONFIGURABLE.ToString()); /// Is_Configurable

                if (oPart.PartInfo.IS_APPROVAL_REQD != null)
                    CSQLManager.MakeParm(ref dsData, "IS_APPROVAL_REQD", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.IS_APPROVAL_REQD.ToString()); /// Is Approval Reqd

                if (oPart.PartInfo.IS_CIR_REF_REQD != null)
                    CSQLManager.MakeParm(ref dsData, "IS_CIR_REF_REQD", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.IS_CIR_REF_REQD.ToString()); /// Is Is Cir Ref Reqd

                if (oPart.PartInfo.IS_ASSEMBLY != null)
                    CSQLManager.MakeParm(ref dsData, "IS_ASSEMBLY", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.IS_ASSEMBLY.ToString()); /// Is Is Assembly

                // The property WF_TEAM_ID is sent under the parameter name WORK_FLOW_TEAM_ID.
                // Renaming either side must keep the parameter name the update statement expects.
                if (oPart.PartInfo.WF_TEAM_ID != null)
                    CSQLManager.MakeParm(ref dsData, "WORK_FLOW_TEAM_ID", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.WF_TEAM_ID.ToString()); /// Is Is Work flow Team Id

                if (oPart.PartInfo.END_OF_LIFE != null)
                    CSQLManager.MakeParm(ref dsData, "END_OF_LIFE", CEnumerator.DBManager.DataTypes.D, oPart.PartInfo.END_OF_LIFE.ToString()); /// End Of Life

                // LAST_EDITED_BY and LAST_EDITED_ON are added unconditionally, so the parameter
                // set is never empty even when no other property has a value. The timestamp comes
                // from oTools.GetDate at timestamp accuracy, not from the incoming part.
                CSQLManager.MakeParm(ref dsData, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.V, moBaton.msLoginName); /// Last Edited By
                CSQLManager.MakeParm(ref dsData, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.D, oTools.GetDate(CEnumerator.TimeAccuracy.Timestamp)); /// Last Edited On

                if (!string.IsNullOrEmpty(oPart.PartInfo.CLBTR_PART_NO))
                    CSQLManager.MakeParm(ref dsData, "CLBTR_PART_NO", CEnumerator.DBManager.DataTypes.V, oPart.PartInfo.CLBTR_PART_NO.ToString()); /// CLBTR Part No

                if (oPart.PartInfo.COST != null)
                    CSQLManager.MakeParm(ref dsData, "COST", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.COST.ToString()); /// Cost
                if (!string.IsNullOrEmpty(oPart.PartInfo.CURRENCY))
                    CSQLManager.MakeParm(ref dsData, "CURRENCY", CEnumerator.DBManager.DataTypes.V, oPart.PartInfo.CURRENCY.ToString()); /// Currency
                
                if (oPart.PartInfo.IMAGE_FILE_ID != null)
                    CSQLManager.MakeParm(ref dsData, "IMAGE_FILE_ID", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.IMAGE_FILE_ID.ToString()); /// Image File Id

                if (oPart.PartInfo.SHAPE_ID != null)
                    CSQLManager.MakeParm(ref dsData, "SHAPE_ID", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.SHAPE_ID.ToString()); /// Shape Id

                // The nine dimension values are handled the same way: each is added with type code
                // F only when it is not null.
                if (oPart.PartInfo.DIM_VALUE_1 != null)
                    CSQLManager.MakeParm(ref dsData, "DIM_VALUE_1", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.DIM_VALUE_1.ToString()); /// Dim Value 1
                if (oPart.PartInfo.DIM_VALUE_2 != null)
                    CSQLManager.MakeParm(ref dsData, "DIM_VALUE_2", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.DIM_VALUE_2.ToString()); /// Dim Value 2
                if (oPart.PartInfo.DIM_VALUE_3 != null)
                    CSQLManager.MakeParm(ref dsData, "DIM_VALUE_3", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.DIM_VALUE_3.ToString()); /// Dim Value 3
                if (oPart.PartInfo.DIM_VALUE_4 != null)
                    CSQLManager.MakeParm(ref dsData, "DIM_VALUE_4", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.DIM_VALUE_4.ToString()); /// Dim Value 4
                if (oPart.PartInfo.DIM_VALUE_5 != null)
                    CSQLManager.MakeParm(ref dsData, "DIM_VALUE_5", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.DIM_VALUE_5.ToString()); /// Dim Value 5
                if (oPart.PartInfo.DIM_VALUE_6 != null)
                    CSQLManager.MakeParm(ref dsData, "DIM_VALUE_6", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.DIM_VALUE_6.ToString()); /// Dim Value 6
                if (oPart.PartInfo.DIM_VALUE_7 != null)
                    CSQLManager.MakeParm(ref dsData, "DIM_VALUE_7", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.DIM_VALUE_7.ToString()); /// Dim Value 7
                if (oPart.PartInfo.DIM_VALUE_8 != null)
                    CSQLManager.MakeParm(ref dsData, "DIM_VALUE_8", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.DIM_VALUE_8.ToString()); /// Dim Value 8
                if (oPart.PartInfo.DIM_VALUE_9 != null)
                    CSQLManager.MakeParm(ref dsData, "DIM_VALUE_9", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.DIM_VALUE_9.ToString()); /// Dim Value 9

                if (!string.IsNullOrEmpty(oPart.PartInfo.MANUFACTURER_PART_NO))
                    CSQLManager.MakeParm(ref dsData, "MANUFACTURER_PART_NO", CEnumerator.DBManager.DataTypes.V, oPart.PartInfo.MANUFACTURER_PART_NO.ToString()); /// Manfacturer Part No

                if (oPart.PartInfo.PERCENT_COMPLETED != null)
                    CSQLManager.MakeParm(ref dsData, "PERCENT_COMPLETED", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.PERCENT_COMPLETED.ToString()); /// Percent Completed

                if (oPart.PartInfo.VALID_FROM != null)
                    CSQLManager.MakeParm(ref dsData, "VALID_FROM", CEnumerator.DBManager.DataTypes.D, oPart.PartInfo.VALID_FROM.ToString()); /// Valid From
                if (oPart.PartInfo.UNIT_WEIGHT != null)
                    CSQLManager.MakeParm(ref dsData, "UNIT_WEIGHT", CEnumerator.DBManager.DataTypes.F, oPart.PartInfo.UNIT_WEIGHT.ToString()); /// Unit Weight
                
                if (oPart.PartInfo.WEIGHT_UOM_ID != null)
                    CSQLManager.MakeParm(ref dsData, "WEIGHT_UOM_ID", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.WEIGHT_UOM_ID.ToString()); /// Weight UOM Id

                if (oPart.PartInfo.REV_NO_INDEX != null)
                    CSQLManager.MakeParm(ref dsData, "REV_NO_INDEX", CEnumerator.DBManager.DataTypes.N, oPart.PartInfo.REV_NO_INDEX.ToString()); /// Revision No Index

                if (!string.IsNullOrEmpty(oPart.PartInfo.SIZE_DIMENSIONS))
                    CSQLManager.MakeParm(ref dsData, "SIZE_DIMENSIONS", CEnumerator.DBManager.DataTypes.V, oPart.PartInfo.SIZE_DIMENSIONS.ToString()); /// Size Dimensions


                // Must run after every MakeParm call, because only parameters already in dsData
                // are turned into the set text. The client time zone is passed along with them.
                prmValues = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsData);

                // The order matters: the set text comes first and PART_ID second, and both are
                // handed to GetSQL in this order as the values for the UpdatePart criteria. For
                // part 1005 the list is the set text followed by "1005".
                oParam = new List<string> { prmValues };
                oParam.Add(PART_ID.ToString());

                // sList holds this single update statement, and ExecuteSQL below takes the whole
                // list.
                sList.Add(CSQLManager.GetSQL(CEnumerator.Modules.PART, Convert.ToInt32(CEnumerator.Part.Criteria.UpdatePart), oParam));

                // Transaction start

                dbTransCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.START);

                // If the transaction cannot start, the method returns FAILURE without adding a
                // message. dbTransCode is not SUCCESS, so the finally block attempts no rollback.
                if (dbTransCode == CEnumerator.ReturnCode.FAILURE)
                {
                    retValue = CEnumerator.ReturnCode.FAILURE;
                    return retValue;
                }

                // The method adds a database error message from the SQLBANK module and returns.
                // dbTransCode is still SUCCESS here, so the finally block rolls the open
                // transaction back.
                if (oDBManager.ExecuteSQL(sList) != CEnumerator.ReturnCode.SUCCESS)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SQLBANK, Convert.ToInt32(CEnumerator.SQLBank.SQLDB.DBError), null, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE);
                    retValue = CEnumerator.ReturnCode.FAILURE;
                    return retValue;
                }

                // Custom properties are saved inside the same transaction, keyed by part id and
                // internal revision. On failure the method returns and the finally block rolls
                // back the part update too. INT_REV_NO.Value throws when it is null, which leads
                // to the catch block and the same rollback.
                if (oPart.PartCustomPropertyDetails != null && oPart.PartCustomPropertyDetails.Count > 0)
                {
                    if (SaveCustomProperties(oPart.PartCustomPropertyDetails, oPart.PartInfo.PART_ID.Value, oPart.PartInfo.INT_REV_NO.Value, CEnumerator.Objects.Part) == CEnumerator.ReturnCode.FAILURE)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, Convert.ToInt32(CEnumerator.Part.Message.UNABLE_TO_SAVE_CUSTOM_PROPERTIES), null, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE);
                        retValue = CEnumerator.ReturnCode.FAILURE;
                        return retValue;
                    }
                }

                // Part orders are handled inside the transaction. The step runs when any entry
                // carries the ConversionFactorInsert operation id, and the whole part is passed to
                // AddPartOrders. A failure does not return at once: the delete step below still
                // runs, and the FAILURE then sends control to the rollback branch.
                if (oPart.PartOrders != null && oPart.PartOrders.Count > 0)
                {
                    if (oPart.PartOrders.Where(a => a.OPERATION_ID == ((Int32)CEnumerator.EditOperationType.ConversionFactorInsert)).ToList().Count > 0)
                        if (AddPartOrders(oPart) == CEnumerator.ReturnCode.FAILURE)
                        {
                            isSuccessful = false;
                            retValue = CEnumerator.ReturnCode.FAILURE;                               
                        }
                }

                // Runs even when the insert step failed. For example, if the insert fails and the
                // delete succeeds, retValue stays FAILURE, the transaction is rolled back and none
                // of the post-commit linked steps run.
                if (oPart.PartOrders != null && oPart.PartOrders.Count > 0)
                {
                    if (oPart.PartOrders.Where(a => a.OPERATION_ID == ((Int32)CEnumerator.EditOperationType.ConversionFactorDelete)).ToList().Count > 0)
                        if (DeletePartOrders(oPart) == CEnumerator.ReturnCode.FAILURE)
                        {
                            isSuccessful = false;
                            retValue = CEnumerator.ReturnCode.FAILURE;
                        }
                }

                // retValue is still SUCCESS here only if neither part-order step failed, because
                // every earlier failure returned before this point.
                if (retValue == CEnumerator.ReturnCode.SUCCESS)
                {
                    // dbTransCode is SUCCESS here, since a failed START returned earlier. It is
                    // marked SUCCESS_NO_DATA before the commit, so a failed commit is not followed
                    // by a rollback attempt in the finally block.
                    if (dbTransCode == CEnumerator.ReturnCode.SUCCESS)
                    {
                        // Commit strated           
                        dbTransCode = CEnumerator.ReturnCode.SUCCESS_NO_DATA;

                        // A failed commit is only written through TransactionErrorLogger; no entry
                        // is added to moBaton.Messages, and the method returns FAILURE.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.END) != CEnumerator.ReturnCode.SUCCESS) // DB Commit
                        {
                            oTools.TransactionErrorLogger("Method Name : UpdatePart" + "\t" + " Transaction Commit Failed", null);
                            retValue = CEnumerator.ReturnCode.FAILURE;
                            return retValue;
                        }
                    }
                }
                else
                {
                    // Reached when a part-order step failed. The transaction is rolled back
                    // explicitly, and the flag is changed first so the finally block does not roll
                    // back again.
                    if (dbTransCode == CEnumerator.ReturnCode.SUCCESS)
                    {
                        dbTransCode = CEnumerator.ReturnCode.SUCCESS_NO_DATA;

                        // After a successful rollback the method returns FAILURE and skips the
                        // steps below.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.FAIL) != CEnumerator.ReturnCode.SUCCESS) // DB Rollback
                        {
                            // A failed rollback is logged in the same way as a failed commit, and
                            // the result is still FAILURE.
                            oTools.TransactionErrorLogger("Method Name : UpdatePart" + "\t" + " Transaction Rollback Failed", null);
                            retValue = CEnumerator.ReturnCode.FAILURE;
                            return retValue;
                        }
                    }
                    // Returns the FAILURE set by the part-order step, so the post-commit linked
                    // changes and the log entry are skipped.
                    return retValue;
                }

                // Documents, related items, vendors and unit conversions are applied after the
                // commit, outside the transaction. Their failures cannot undo the part
                // update. They only turn the final result into CONDITIONAL_FAILURE.
                if (oPart.PartDocuments != null && oPart.PartDocuments.Count > 0)
                {
                    // Document inserts run before document deletes when the list mixes both
                    // operations. AttachDocument's failure also sets retValue to FAILURE, but
                    // retValue is reassigned from isSuccessful at the end, so the outcome is
                    // CONDITIONAL_FAILURE as with the other linked steps.
                    if (oPart.PartDocuments.Where(a => a.OPERATION_ID == ((Int32)CEnumerator.EditOperationType.DocInsert)).ToList().Count > 0)
                        if (AttachDocument(oPart) == CEnumerator.ReturnCode.FAILURE)
                        {
                            isSuccessful = false;
                            retValue = CEnumerator.ReturnCode.FAILURE;
                        }
                }

                // The list is checked again on its own, so a delete still runs after a failed
                // insert; a failure here only clears isSuccessful.
                if (oPart.PartDocuments != null && oPart.PartDocuments.Count > 0)
                {
                    if (oPart.PartDocuments.Where(a => a.OPERATION_ID == ((Int32)CEnumerator.EditOperationType.DocDelete)).ToList().Count > 0)
                        if (DetachDocument(oPart) == CEnumerator.ReturnCode.FAILURE)
                        {
                            isSuccessful = false;
                        }
                }

                // Related items follow the same pattern as documents: inserts first, then deletes,
                // each run only when at least one entry carries the matching operation id.
                if (oPart.PartRelatedItems != null && oPart.PartRelatedItems.Count > 0)
                {
                    if (oPart.PartRelatedItems.Where(a => a.OPERATION_ID == ((Int32)CEnumerator.EditOperationType.RelatedItemInsert)).ToList().Count > 0)
                        if (AttachRelatedItem(oPart) == CEnumerator.ReturnCode.FAILURE)
                        {
                            isSuccessful = false;
                        }
                }

                if (oPart.PartRelatedItems != null && oPart.PartRelatedItems.Count > 0)
                {
                    if (oPart.PartRelatedItems.Where(a => a.OPERATION_ID == ((Int32)CEnumerator.EditOperationType.RelatedItemDelete)).ToList().Count > 0)
                        if (DetachRelatedItem(oPart) == CEnumerator.ReturnCode.FAILURE)
                        {
                            isSuccessful = false;
                        }
                }

                // Source-vendor changes follow the same insert-then-delete pattern. Each failure
                // only clears isSuccessful and does not stop the remaining steps.
                if (oPart.PartSourceVendorDetails != null && oPart.PartSourceVendorDetails.Count > 0)
                {
                    if (oPart.PartSourceVendorDetails.Where(a => a.OPERATION_ID == ((Int32)CEnumerator.EditOperationType.VendorDetailInsert)).ToList().Count > 0)
                        if (AddPartSourceVendor(oPart) == CEnumerator.ReturnCode.FAILURE)
                        {
                            isSuccessful = false;
                        }
                }

                if (oPart.PartSourceVendorDetails != null && oPart.PartSourceVendorDetails.Count > 0)
                {
                    if (oPart.PartSourceVendorDetails.Where(a => a.OPERATION_ID == ((Int32)CEnumerator.EditOperationType.VendorDetailDelete)).ToList().Count > 0)
                        if (DeletePartSourceVendor(oPart) == CEnumerator.ReturnCode.FAILURE)
                        {
                            isSuccessful = false;
                        }
                }

                /// Add Conversion factors

                if (oPart.PartUOMConvFactor != null && oPart.PartUOMConvFactor.Count > 0)
                {
                    // Unit-conversion inserts and deletes run last, after the vendor steps, with
                    // the same failure handling.
                    if (oPart.PartUOMConvFactor.Where(a => a.OPERATION_ID == ((Int32)CEnumerator.EditOperationType.PartUOMConversionInsert)).ToList().Count > 0)
                        if (AddPartUOMConvFactor(oPart) == CEnumerator.ReturnCode.FAILURE)
                        {
                            isSuccessful = false;
                        }
                }

                if (oPart.PartUOMConvFactor != null && oPart.PartUOMConvFactor.Count > 0)
                {
                    if (oPart.PartUOMConvFactor.Where(a => a.OPERATION_ID == ((Int32)CEnumerator.EditOperationType.PartUOMConversionDelete)).ToList().Count > 0)
                        if (DeletePartUOMConvFactor(oPart) == CEnumerator.ReturnCode.FAILURE)
                        {
                            isSuccessful = false;
                        }
                }

                // The log entry is written even when some linked changes failed.
                LogOperation(LogOperations.PART, oPart.PartInfo.PART_ID.Value, oPart.PartInfo.INT_REV_NO.Value,
                  "Part updated.");

                // Any partial failure of a linked change ends as
                // CONDITIONAL_FAILURE rather than FAILURE. Callers must treat CONDITIONAL_FAILURE
                // as "part row possibly saved, some linked items not".
                if (isSuccessful)
                {
                    // Reached only after the part update committed. SUCCESS means every requested
                    // post-commit step succeeded, or none was requested.
                    retValue = CEnumerator.ReturnCode.SUCCESS;
                }
                else
                {
                    retValue = CEnumerator.ReturnCode.CONDITIONAL_FAILURE;
                }

            }

            catch (Exception err)
            {

                // The exception message becomes the single argument of the GENERIC_EXCEPTION_
                // message. retValue is FAILURE whether or not the part update had already
                // committed.
                List<string> lstErrMessages = new List<string>();

                lstErrMessages.Add(err.Message);
                retValue = CEnumerator.ReturnCode.FAILURE;

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PART, Convert.ToInt32(CEnumerator.Part.Message.GENERIC_EXCEPTION_), lstErrMessages, 1),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.FAILURE);

            }

            finally
            {
                // Runs on every exit, including the early returns inside the try block, and closes
                // the diagnosis opened at the start.
                wD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);

                oParam = null;
                sList = null;
                wD = null;

                // dbTransCode is still SUCCESS only when a transaction was opened and neither
                // commit nor rollback was attempted. That happens on the ExecuteSQL and
                // custom-property early returns, or on an exception between START and the commit.
                // A failed rollback here is only logged and does not change retValue.
                if (dbTransCode == CEnumerator.ReturnCode.SUCCESS)
                {
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.FAIL) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        oTools.TransactionErrorLogger("Method Name : UpdatePart" + "\t" + " Transaction Rollback Failed", null);
                    }
                }

                oTools = null;
                oDBManager = null;
                dsData = null;
                values = null;
            }

            // Reached after normal completion or after the catch block. Early returns inside the
            // try block do not reach this line, but they still pass through the finally block.
            return retValue;

        } /// This Method is used to Update Part
        #endregion
    }
}
