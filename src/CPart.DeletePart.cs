/*
 * Deletes a part and validates the deletion, and adds plant records and their custom properties to
 * a part. Problems are reported as messages on the shared moBaton, and each method returns a
 * CEnumerator.ReturnCode. DeletePart calls ValidateDeletePart first, then runs one batch of delete
 * statements, then clears custom properties for the part and for each of its part-plant rows.
 * ManagePartPlant calls ValidateManagePartPlant, then walks the PartPlant list to insert rows,
 * save or remove custom properties, and log the change. Every helper is built around moBaton, so
 * messages from helpers and from these methods gather on the same object, and each method brackets
 * its work with diagnostic Start and Complete calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CPart
    {
        /// <summary>
        /// Returns Failure when validation fails or the delete batch fails. Returns Success when
        /// everything completes, and PartiallySuccessful when the rows are deleted but removing
        /// part or part-plant custom properties fails. An exception leaves the initial Failure
        /// value in place and only adds a GeneralError message.
        /// </summary>
        private CEnumerator.ReturnCode DeletePart(Wrench_DataContract.Part.Part oPart)
        {
            CEnumerator.ReturnCode eFunctionReturnCode = CEnumerator.ReturnCode.Failure;
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);

            CCustomProperties oCP = new CCustomProperties(ref moBaton);

            DataSet dsTransactions = null;
            DataRow drTrans = null;
            DataSet dsData = null;
            List<string> saRetList = new List<string>();
            List<string> saSQL = null;
            List<string> saFields = null;
            string sButtonPressed = string.Empty;
            bool bSuccess = true;
            int iDelPartId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Validation adds its own messages to moBaton, so nothing more is added here
                // before returning.
                if (ValidateDeletePart(ref oPart) == CEnumerator.ReturnCode.Failure)
                {
                    eFunctionReturnCode = CEnumerator.ReturnCode.Failure;
                    return eFunctionReturnCode;
                }

                iDelPartId = oPart.PartInfo.PART_ID.Value;

                saFields = new List<string>();
                // Every delete query gets the same two fields, the part id and the PIT plant code,
                // so the statements act only in that plant.
                saFields.Add(oPart.PartInfo.PART_ID.Value.ToString());
                //Only delete in pit.
                saFields.Add(((int)CEnumerator.Plant.PlantCodes.PIT).ToString());

                saSQL = new List<string>();
                // The dependent records (BOM, group, related parts, where-used, user preferences,
                // security settings) come first, and DeletePart, which removes the part row
                // itself, comes last.
                saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Part, (int)CEnumerator.Part.Queries.DeletePartFromBOM, saFields));
                saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Part, (int)CEnumerator.Part.Queries.DeletePartFromGroup, saFields));
                saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Part, (int)CEnumerator.Part.Queries.DeleteRelatedPart, saFields));
                saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Part, (int)CEnumerator.Part.Queries.DeletePartWhereUsed, saFields));
                saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Part, (int)CEnumerator.Part.Queries.DeletePartUserPrefs, saFields));
                saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Part, (int)CEnumerator.Part.Queries.DeletePartSecuritySettings, saFields));
                saSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Part, (int)CEnumerator.Part.Queries.DeletePart, saFields));

                // All seven statements go to ExecuteSQL as one list. If it does not report
                // Success, the method returns Failure and no custom properties are touched.
                if (oDBMgr.ExecuteSQL(saSQL) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)CEnumerator.Common.Messages.FailedToSave));
                    eFunctionReturnCode = CEnumerator.ReturnCode.Failure;
                    return eFunctionReturnCode;
                }

                //remove part attributes
                dsTransactions = oCP.GetSchemaRemoveCustomProperties();
                drTrans = null;
                // A single INPUT_MAIN row with PROCESS_ID 1, keyed by part id and the Part object
                // type, asks ReviseCustomProperties to drop the part's own attributes.
                drTrans = dsTransactions.Tables["INPUT_MAIN"].NewRow();
                drTrans["PROCESS_ID"] = 1;
                drTrans["OBJECT_ID"] = oPart.PartInfo.PART_ID.ToString();
                drTrans["OBJECT_TYPE"] = (int)CEnumerator.Objects.Part;
                
                dsTransactions.Tables["INPUT_MAIN"].Rows.Add(drTrans);

                // A failure here does not stop the method. It records a message and lowers the
                // result to PartiallySuccessful.
                if (oCP.ReviseCustomProperties(ref dsTransactions) != CEnumerator.ReturnCode.Success)
                {
                    saRetList = new List<string>();
                    saRetList.Add("Failed to save Part custom properties.");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, (int)CEnumerator.Part.Messages.GeneralError, saRetList));
                    bSuccess = false;
                }

                saFields = new List<string>();
                saFields.Add(oPart.PartInfo.PART_ID.ToString());
                saFields.Add(((int)CEnumerator.Objects.PartPlant).ToString());

                // Reads the part's plant rows, using the part id and the PartPlant object type as
                // fields, so their PART_PLANT_ID values can be cleared of custom properties. With
                // no rows this step is skipped.
                dsData = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Part, (int)CEnumerator.Part.Queries.GETPARTPLANTDETAILS, saFields));
                if (dsData != null && dsData.Tables.Count > 0 && dsData.Tables[0].Rows.Count > 0)
                {
                    dsTransactions = oCP.GetSchemaRemoveCustomProperties();
                    for (int tblCount = 0; tblCount < dsData.Tables[0].Rows.Count; tblCount++)
                    {
                        drTrans = null;
                        drTrans = dsTransactions.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID numbers the rows from 1, so three plant rows get 1, 2 and 3
                        // and are all removed in a single RemoveCustomProperties call.
                        drTrans["PROCESS_ID"] = tblCount + 1;
                        drTrans["OBJECT_ID"] = dsData.Tables[0].Rows[tblCount]["PART_PLANT_ID"];
                        drTrans["OBJECT_TYPE"] = (int)CEnumerator.Objects.PartPlant;
                        dsTransactions.Tables["INPUT_MAIN"].Rows.Add(drTrans);
                    }

                    if (oCP.RemoveCustomProperties(ref dsTransactions) != CEnumerator.ReturnCode.Success)
                    {
                        saRetList = new List<string>();
                        saRetList.Add("Failed to save Part plant attributes.");
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, (int)CEnumerator.Part.Messages.GeneralError, saRetList));
                        bSuccess = false;
                    }
                }

                // Logged after both custom-property steps whatever their outcome, because the part
                // rows were already deleted by then.
                LogOperation(CEnumerator.Part.LogOperations.PartUpdated, oPart.PartInfo.PART_ID.Value, oPart.PartInfo.INT_REV_NO.Value, "Part Deleted.");

                // Reaching here means the delete batch succeeded, so the only choice left is
                // Success or PartiallySuccessful.
                if (bSuccess)
                {
                    eFunctionReturnCode = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    eFunctionReturnCode = CEnumerator.ReturnCode.PartiallySuccessful;
                }
            }
            catch (Exception ex)
            {
                saRetList = new List<string>();
                saRetList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, (int)CEnumerator.Part.Messages.GeneralError, saRetList));
            }
            finally
            {
                // Runs on every exit, including the early returns inside try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);

                saRetList = null;
                saSQL = null;
                oDiag = null;
                oDBMgr = null;
                oCP = null;
            }

            return eFunctionReturnCode;
        }

        /// <summary>
        /// After the part is found, runs every check and adds a message for each one that fails, so
        /// the caller sees all reasons at once. Success is returned only when no check cleared
        /// bSuccess. A null part, a wrong operation, a missing part or an exception give Failure.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDeletePart(ref Wrench_DataContract.Part.Part oPart)
        {
            CEnumerator.ReturnCode eFunctionReturnCode = CEnumerator.ReturnCode.Failure;
            CTools oTools = new CTools(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);

            CSecurity oSecurity = new CSecurity(ref moBaton);

            DataSet dsParms = new DataSet();
            DataSet dsData = new DataSet();

            List<string> psErrList = new List<string>();
            List<string> retList = null;
            bool bSuccess = true;

            int iPartStatus = -1;
            int iPlantId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The caller must mark the request as a delete by setting OPERATION_ID to
                // PartDeleted; anything else is treated as missing parameters.
                if (oPart == null || oPart.PartInfo.OPERATION_ID != (int)CEnumerator.Part.LogOperations.PartDeleted)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, (int)CEnumerator.Part.Messages.InsufficientParameter));
                    eFunctionReturnCode = CEnumerator.ReturnCode.Failure;

                    return eFunctionReturnCode;
                }

                retList = new List<string>();
                retList.Add(oPart.PartInfo.PART_ID.Value.ToString());

                // Only PART_ID, PART_NO, PART_STATUS and PLANT_ID are kept from the single-part
                // query.
                dsData = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Part, (int)CEnumerator.Part.Queries.GetSinglePartDetail, retList), "PART_ID,PART_NO,PART_STATUS,PLANT_ID"));

                // A missing table, no rows or an empty PART_ID means the id does not name a stored
                // part, and the method stops here.
                if (dsData == null || dsData.Tables.Count <= 0 || dsData.Tables[0].Rows.Count == 0 || dsData.Tables[0].Rows[0]["PART_ID"].ToString().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, (int)CEnumerator.Part.Messages.InvalidPart));
                    bSuccess = false;

                    return CEnumerator.ReturnCode.Failure;
                }

                // int.TryParse sets its output to 0 when parsing fails. For example, an empty
                // PLANT_ID turns iPlantId from -1 into 0, and 0 is written into the part.
                int.TryParse(dsData.Tables[0].Rows[0]["PART_STATUS"].ToString(), out iPartStatus);
                int.TryParse(dsData.Tables[0].Rows[0]["PLANT_ID"].ToString(), out iPlantId);
                // This writes the stored plant into the passed part object, which DeletePart also
                // holds, so the plant check below compares the database value rather than what the
                // caller sent.
                oPart.PartInfo.PLANT_ID = iPlantId;
                // Released parts may not be deleted.
                if(iPartStatus == (int)CEnumerator.Part.PartStatuses.Released)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, (int)CEnumerator.Part.Messages.InvalidPartStatus));
                    bSuccess = false;
                }

                // The part must grant Edit access to the logged-in user; this check adds no
                // message of its own here.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Part, oPart.PartInfo.PART_ID.Value, CEnumerator.Part.Security.Edit, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                {
                    bSuccess = false;
                }

                // only plants can delete their own parts....
                if (oPart.PartInfo.PLANT_ID.Value != miPlantId)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, (int)CEnumerator.Part.Messages.EditAccessIncorrect));
                    bSuccess = false;
                }

                dsParms = new DataSet();
                // Both parameters go to GetRowCount as filters on PART_RELATED_ITEMS, so the count
                // covers rows for this part with the Made_By_In relation type.
                CSQLManager.MakeParm(ref dsParms, "PART_ID", CEnumerator.DBManager.DataTypes.Alpha, oPart.PartInfo.PART_ID.Value.ToString());
                CSQLManager.MakeParm(ref dsParms, "RELATION_TYPE", CEnumerator.DBManager.DataTypes.Alpha, ((int)CEnumerator.Part.RelationshipTypes.Made_By_In).ToString());

                // A part with no such row has no manufacturing plant set and cannot be deleted.
                if (oDBMgr.GetRowCount("PART_RELATED_ITEMS", "PART_ID", dsParms) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, (int)CEnumerator.Part.Messages.NoManPlantSet));
                    bSuccess = false;
                }

                if (bSuccess)
                {
                    eFunctionReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception gives Failure, with the exception text carried in a GeneralError
                // message.
                eFunctionReturnCode = CEnumerator.ReturnCode.Failure;
                psErrList = new List<string>();
                psErrList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, (int)CEnumerator.Part.Messages.GeneralError, psErrList));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);

                oDiag = null;
                psErrList = null;
                retList = null;
                oDBMgr = null;
                oSecurity = null;
                dsParms = null;
            }

            return eFunctionReturnCode;
        }

        #region "Manage PartPlant"

        /// <summary>
        /// Add's a new Plant to the Part. Aleast one record needs to be their in the PartPlant Object
        /// </summary>
        /// <param name="oPart">Part DataContract Object</param>
        /// <returns>Returns the ourcome as SUCCESS or FAILURE</returns>
        private CEnumerator.ReturnCode ManagePartPlant(Wrench_DataContract.Part.Part oPart)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CCustomProperties oCP = new CCustomProperties(ref moBaton);
            Wrench_DataContract.Utilities.ProcessDetail oProcess = new Wrench_DataContract.Utilities.ProcessDetail();
            CEnumerator.ReturnCode eFunctionReturnCode = CEnumerator.ReturnCode.Failure;
            DataSet dsData = new DataSet();
            DataSet dsParms = new DataSet();
            DataSet dsTransactions = new DataSet();
            DataRow drTrans = null;
            List<string> sErrList = null;
            List<string> retList = new List<string>();
            List<string> sql = new List<string>();

            string sButtonPressed = string.Empty;
            int iPartId = -1;
            int iPartPlantId = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // When validation does not return Success, the method does nothing else and
                // returns the initial Failure.
                if (ValidateManagePartPlant(ref oPart) == CEnumerator.ReturnCode.Success)
                {
                    iPartId = oPart.PartInfo.PART_ID.Value;
                    for (int intCount = 0; intCount < oPart.PartPlant.Count; intCount++)
                    {
                        // The condition looks at the whole PartPlant list, not the current entry,
                        // and the block then works on PartPlant[0]. So when any entry is added or
                        // updated, each pass draws a new id and writes it into the first entry.
                        if (oPart.PartPlant.Where(a => a.OPERATION_ID == (int)CEnumerator.Part.LogOperations.PartPlantAdded || a.OPERATION_ID == (int)CEnumerator.Part.LogOperations.PartPlantUpdated).ToList().Count > 0)
                        {
                            // GetNextId with the Part identifier and a count of 1 supplies the new
                            // PART_PLANT_ID.
                            iPartPlantId = GetNextId(CEnumerator.Part.Identifiers.Part, 1);
                            oPart.PartPlant[0].PART_PLANT_ID = iPartPlantId;

                            CSQLManager.MakeParm(ref dsParms, "PART_PLANT_ID", CEnumerator.DBManager.DataTypes.Alpha, iPartPlantId.ToString());
                            CSQLManager.MakeParm(ref dsParms, "PART_ID", CEnumerator.DBManager.DataTypes.Alpha, oPart.PartInfo.PART_ID.ToString());
                            CSQLManager.MakeParm(ref dsParms, "PLANT_ID", CEnumerator.DBManager.DataTypes.Alpha, oPart.PartPlant[0].PLANT_ID.ToString());

                            CSQLManager.MakeParm(ref dsParms, "ERP_STATUS", CEnumerator.DBManager.DataTypes.Alpha, oPart.PartPlant[0].ERP_STATUS.ToString());
                            // GetSQL builds a statement for the PART_PLANTS table from the
                            // parameter names and values collected in dsParms.
                            sql.Add(CSQLManager.GetSQL("PART_PLANTS", dsParms));

                            // A failed save ends the method with Failure at once, leaving later
                            // entries unprocessed.
                            if (oDBMgr.ExecuteSQL(sql) != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)CEnumerator.Common.Messages.FailedToSave));
                                eFunctionReturnCode = CEnumerator.ReturnCode.Failure;
                                return eFunctionReturnCode;
                            }
                        }

                        // Entries carrying custom property details have them saved against
                        // PartPlant[0]'s PART_PLANT_ID and the part's internal revision. A Failure
                        // result stops the method with a GeneralError message.
                        if (oPart.PartPlant[intCount].PartPlantCustomPropertyDetails != null && oPart.PartPlant[intCount].PartPlantCustomPropertyDetails.Count > 0)
                        {
                            if (SaveCustomProperties(oPart.PartPlant[intCount].PartPlantCustomPropertyDetails, oPart.PartPlant[0].PART_PLANT_ID.Value, oPart.PartInfo.INT_REV_NO.Value, CEnumerator.Objects.PartPlant) == CEnumerator.ReturnCode.Failure)
                            {
                                sErrList = new List<string>();
                                sErrList.Add("Failed to update Part Plant Attributes");
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, (int)CEnumerator.Part.Messages.GeneralError, sErrList));
                                eFunctionReturnCode = CEnumerator.ReturnCode.Failure;
                                return eFunctionReturnCode;
                            }
                        }

                        // Removed entries get their custom properties deleted, keyed by their own
                        // PART_PLANT_ID, the PartPlant object type and the part's internal
                        // revision.
                        if (oPart.PartPlant[intCount].OPERATION_ID == (int)CEnumerator.Part.LogOperations.PartPlantRemoved)
                        {
                            dsTransactions = oCP.GetSchemaRemoveCustomProperties();
                            drTrans = dsTransactions.Tables["INPUT_MAIN"].NewRow();
                            drTrans["PROCESS_ID"] = 1;
                            drTrans["OBJECT_ID"] = oPart.PartPlant[intCount].PART_PLANT_ID.Value;
                            drTrans["OBJECT_TYPE"] = (int)CEnumerator.Objects.PartPlant;
                            drTrans["OBJECT_REV_NO"] = oPart.PartInfo.INT_REV_NO.Value;
                            dsTransactions.Tables["INPUT_MAIN"].Rows.Add(drTrans);
                            // AcceptChanges marks the new row Unchanged before the set is handed
                            // to RemoveCustomProperties.
                            dsTransactions.AcceptChanges();

                            // A Failure here ends the method without adding a message of its own.
                            if(oCP.RemoveCustomProperties(ref dsTransactions) == CEnumerator.ReturnCode.Failure)
                            {
                                eFunctionReturnCode = CEnumerator.ReturnCode.Failure;
                                return eFunctionReturnCode;
                            }
                        }
                    }

                    // Logged once after the loop, and only when every entry went through without
                    // an early return.
                    LogOperation(CEnumerator.Part.LogOperations.PartUpdated, iPartId, oPart.PartInfo.INT_REV_NO.Value, "Updated Plant details.");
                    eFunctionReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception carrying only the message. The caller loses the
                // original type and stack trace, and no message is added to moBaton.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Diagnostics complete on every exit, including early returns and the rethrow.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Complete);
                oDiag = null;
                sButtonPressed = string.Empty;
                oDBMgr = null;
                oCP = null;
                dsTransactions = null;
                dsParms = null;
                sql = null;
            }

            return eFunctionReturnCode;
        }
        #endregion
    }
}
