/*
 * Validates part create and update requests against the database, and saves a part's custom
 * properties through a schema dataset. Each method logs entry and exit diagnostics through
 * CDiagnostics and adds user-facing messages to the shared moBaton.Messages list. Any exception
 * becomes the generic BIZLOGIC message 1 carrying the exception text, and the method returns
 * Failure. The two validation methods check an operation code (1 for create, 2 for update), part
 * number uniqueness in PART_MASTER, the genealogy key in GENEALOGY, CSecurity access and
 * ValidatePartProperties. Update validation also writes stored database values back into the part
 * it receives by reference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Part;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using System.Data.Common;
using Enumerator = Wrench_Shared.CEnumerator;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;
using Modules = Wrench_Shared.CEnumerator.Modules;
using MsgManager = Wrench_MessageBank.CMsgManager;

namespace PelvaNix
{
    public partial class CPart
    {
        #region private Methods 

        /// <summary>
        /// Builds one INPUT_MAIN row that identifies the object and its revision, plus one
        /// INPUT_PROPERTIES row for each entry in oCustPropertyDetails, then hands the dataset to
        /// CCustomProperties.SaveCustomProperties. Returns Successful only when that call does not
        /// report Failure; a null list throws inside the loop and ends in the catch with the
        /// generic message.
        /// </summary>
        private ReturnCode SaveCustomProperties(List<PartCustomPropertyDetails> oCustPropertyDetails, int iObjectID, System.Int32 iObjIntRevNo, Enumerator.Objects oObjType)
        {
            ReturnCode retCode = ReturnCode.Failure;
            var oDiag = new CDiagnostics(ref moBaton);
            var oCustProperty = new CCustomProperties(ref moBaton);
            var oCustPropertyDs = new System.Data.DataSet();
            DataRow drNew = null;
            List<string> olstMsgParam = null;

            try
            {
                oDiag.WrenchDiagnosis(trigger: Enumerator.DiagnosisTrigger.ExternalMethodsEntry);
                #region get the schema of the custom properties
                oCustProperty = new CCustomProperties(ref moBaton);
                oCustPropertyDs = oCustProperty.GetSchemaSaveCustomProperties();
                // The schema must supply at least two tables, because INPUT_MAIN and
                // INPUT_PROPERTIES are both looked up by name below; otherwise message 63 is added
                // and Failure is returned before any row is built.
                if (oCustPropertyDs == null || oCustPropertyDs.Tables.Count < 2)
                {
                    moBaton.Messages.Add(MsgManager.GetMessage(Modules.BIZLOGIC, 63, subId: 1));
                    return retCode;
                }
                #endregion
                #region Add the record to the main custom properties
                drNew = null;
                drNew = oCustPropertyDs.Tables["INPUT_MAIN"].NewRow();
                // The main row and every property row carry the same PROCESS_ID of 1, so all rows
                // built in one call share one process value.
                drNew["PROCESS_ID"] = 1;
                drNew["OBJECT_ID"] = iObjectID;
                drNew["OBJECT_TYPE"] = (int)oObjType;
                drNew["OBJECT_REV_NO"] = iObjIntRevNo;
                oCustPropertyDs.Tables["INPUT_MAIN"].Rows.Add(drNew);
                #endregion
                #region Add the record to the custom properties for each custom property
                // An empty list leaves only the INPUT_MAIN row, which is still passed to the save
                // call.
                for (int i = 0; i < oCustPropertyDetails.Count; i++)
                {
                    drNew = null;
                    drNew = oCustPropertyDs.Tables["INPUT_PROPERTIES"].NewRow();
                    drNew["PROCESS_ID"] = 1;
                    drNew["CHAR_FIELD"] = oCustPropertyDetails[i].CHAR_FIELD;
                    drNew["CHAR_VALUE"] = oCustPropertyDetails[i].CHAR_VALUE;
                    drNew["LOV_ID"] = oCustPropertyDetails[i].LOV_ID;
                    oCustPropertyDs.Tables["INPUT_PROPERTIES"].Rows.Add(drNew);
                }
                #endregion
                // Marks every added row Unchanged before the dataset is passed by reference to the
                // save call.
                oCustPropertyDs.AcceptChanges();
                // A Failure from the save call returns without adding a message here; any message
                // comes from that call.
                if (oCustProperty.SaveCustomProperties(ref oCustPropertyDs) == ReturnCode.Failure)
                {
                    return retCode;
                }
                retCode = ReturnCode.Successful;
            }
            catch (System.Exception e)
            {
                olstMsgParam = new List<string>();
                olstMsgParam.Add(e.Message);
                moBaton.Messages.Add(MsgManager.GetMessage(Modules.BIZLOGIC, 1, olstMsgParam, 1));
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try, so each entry
                // diagnosis is paired with an exit one.
                oDiag.WrenchDiagnosis(trigger: Enumerator.DiagnosisTrigger.ExternalMethodsExit);
                oDiag = null;
                oCustProperty = null;
                olstMsgParam = null;
            }
            return retCode;
        }
        #endregion

        #region ReturnCode ValidateCreatePart(Part oPart)
        /// <summary>
        /// Checks a Part built for creation and returns Successful only when every check passes.
        /// The operation-code and genealogy checks return at once on failure. The duplicate-number,
        /// security and custom-property checks only clear bSuccess, so later checks still run and
        /// add their own messages.
        /// </summary>
        private ReturnCode ValidateCreatePart(Part oPart)
        {
            ReturnCode retCode = ReturnCode.Failure;
            var oCommonFuncs = new CTools(ref moBaton);
            var oDiag = new CDiagnostics(ref moBaton);
            var oDbManager = new CDBManager(ref moBaton);
            var oSecurity = new CSecurity(ref moBaton);
            DataSet dsTableCollection = new DataSet();
            List<string> olstMsgParam = new List<string>();
            List<string> olstCustomGuageValue = new List<string>();
            bool bSuccess = true;

            try
            {
                oDiag.WrenchDiagnosis(trigger: Enumerator.DiagnosisTrigger.ExternalMethodsEntry);
                #region check for the operation ID
                // Operation code 1 marks a create request; a null part or any other code gives
                // message 2 and Failure.
                if (oPart == null || oPart.PartInfo.OPERATION_ID != 1)
                {
                    moBaton.Messages.Add(MsgManager.GetMessage(Modules.BIZLOGIC, 2, subId: 1));
                    retCode = ReturnCode.Failure;
                    return retCode;
                }
                #endregion
                #region check for the duplicate part
                dsTableCollection = new DataSet();
                CSQLManager.MakeParm(ref dsTableCollection, "PART_NO", Enumerator.DBManager.DataTypes.STRING, oPart.PartInfo.PART_NO.ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                // Any PART_MASTER row that already carries this PART_NO counts as a duplicate; for
                // example, a count of 1 adds message 24.
                if (oDbManager.GetRowCount("PART_MASTER", "PART_NO", dsTableCollection) > 0)
                {
                    moBaton.Messages.Add(MsgManager.GetMessage(Modules.BIZLOGIC, 24, subId: 1));
                    bSuccess = false;
                }
                #endregion
                #region Check for the genealogy
                // A null GENO_KEY makes the lifted comparison false, so null, zero and negative
                // keys all fall to the else branch with message 64.
                if (oPart.PartInfo.GENO_KEY > 0)
                {
                    dsTableCollection = new DataSet();
                    CSQLManager.MakeParm(ref dsTableCollection, "GENO_KEY", Enumerator.DBManager.DataTypes.INTEGER, oPart.PartInfo.GENO_KEY.ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref dsTableCollection, "OBJECT", Enumerator.DBManager.DataTypes.INTEGER, ((Int32)Enumerator.Objects.PART).ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                    // The key must exist as a GENEALOGY row of object type PART; a count of 0
                    // gives PM message 305.
                    if (oDbManager.GetRowCount("GENEALOGY", "GENO_KEY", dsTableCollection) < 1)
                    {
                        moBaton.Messages.Add(MsgManager.GetMessage(Modules.PM, 305, subId: 1));
                        retCode = ReturnCode.Failure;
                        return retCode;
                    }
                    dsTableCollection = new DataSet();
                    CSQLManager.MakeParm(ref dsTableCollection, "PARENT_GENO_KEY", Enumerator.DBManager.DataTypes.INTEGER, oPart.PartInfo.GENO_KEY.ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref dsTableCollection, "OBJECT", Enumerator.DBManager.DataTypes.INTEGER, ((Int32)Enumerator.Objects.PART).ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                    // The key must not appear as the PARENT_GENO_KEY of any PART genealogy row, so
                    // only a key with no children is accepted; otherwise PM message 307 is added.
                    if (oDbManager.GetRowCount("GENEALOGY", "GENO_KEY", dsTableCollection) > 0)
                    {
                        moBaton.Messages.Add(MsgManager.GetMessage(Modules.PM, 307, subId: 1));
                        retCode = ReturnCode.Failure;
                        return retCode;
                    }


                }
                else
                {
                    moBaton.Messages.Add(MsgManager.GetMessage(Modules.BIZLOGIC, 64, subId: 1));
                    retCode = ReturnCode.Failure;
                    return retCode;
                }
                #endregion
                #region check for the security
                // GENO_KEY has a value here, because the else branch above returned for null.
                // Security is checked against the genealogy key with the CREATE right for the
                // logged-in user; anything other than ReadWrite clears bSuccess without adding a
                // message here.
                if (oSecurity.CheckSecurity(Enumerator.Objects.PART, oPart.PartInfo.GENO_KEY.Value, Enumerator.Part.Security.CREATE, moBaton.msLoginName) != Enumerator.SecurityAccess.ReadWrite)
                {
                    bSuccess = false;
                }
                #endregion
                #region validate the custom properties
                // Runs even after earlier flag failures, so property messages are collected
                // alongside theirs.
                if (ValidatePartProperties(oPart) == ReturnCode.Failure)
                {
                    bSuccess = false;
                    retCode = ReturnCode.Failure;
                }
                #endregion
                // retCode stays Failure unless no check cleared the flag.
                if (bSuccess)
                {
                    retCode = ReturnCode.Successful;
                }
            }
            catch (System.Exception e)
            {
                retCode = ReturnCode.Failure;
                olstMsgParam = new List<string>();
                olstMsgParam.Add(e.Message);
                moBaton.Messages.Add(MsgManager.GetMessage(Modules.BIZLOGIC, 1, olstMsgParam, 1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(trigger: Enumerator.DiagnosisTrigger.ExternalMethodsExit);
                oDiag = null;
                olstMsgParam = null;
                oDbManager = null;
                oSecurity = null;
                dsTableCollection = null;
            }
            return retCode;
        }
        #endregion

        #region ReturnCode ValidateUpdatePart(ref Part oPart)
        /// <summary>
        /// Checks a Part for update. Because the part is passed by ref, the method fills PLANT_ID,
        /// INT_REV_NO and, when no positive GENO_KEY was given, GENO_KEY from the stored row, so
        /// the caller sees database values after the call. Unlike creation, genealogy failures here
        /// only clear bSuccess, so all checks run and their messages accumulate.
        /// </summary>
        private ReturnCode ValidateUpdatePart(ref Part oPart)
        {
            ReturnCode retCode = ReturnCode.Failure;
            var oCommonFuncs = new CTools(ref moBaton);
            var oDiag = new CDiagnostics(ref moBaton);
            var oDbManager = new CDBManager(ref moBaton);
            var oSecurity = new CSecurity(ref moBaton);
            DataSet dsTableCollection = new DataSet();
            DataSet dsStatus = new DataSet();
            List<string> olstMsgParam = new List<string>();
            bool bSuccess = true;
            System.Int32 iStatus;
            System.Int32 iPlantId;
            System.Int32 iIntRevNo;

            try
            {
                oDiag.WrenchDiagnosis(trigger: Enumerator.DiagnosisTrigger.ExternalMethodsEntry);
                #region check for the operation ID
                // Operation code 2 marks an update request; a null part or any other code gives
                // message 2 and returns.
                if (oPart == null || oPart.PartInfo.OPERATION_ID != 2)
                {
                    moBaton.Messages.Add(MsgManager.GetMessage(Modules.BIZLOGIC, 2, subId: 1));
                    retCode = ReturnCode.Failure;
                    return retCode;
                }
                #endregion
                #region get the part status to compare with the part status on the database
                olstMsgParam = new List<string>();
                olstMsgParam.Add(oPart.PartInfo.PART_ID.Value.ToString());
                // Reads the stored row for PART_ID through BIZLOGIC SQL 3, limited to the listed
                // columns. The first row of the first table supplies the status, plant and
                // revision, and later the genealogy key.
                dsStatus = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.BIZLOGIC, 3, olstMsgParam), "PART_ID,PART_NO,INT_REV_NO,PART_STATUS,PLANT_ID,GENO_KEY"));
                // An empty PART_ID in that row gives message 3 and clears bSuccess, but execution
                // continues to the reads below.
                if (dsStatus == null || dsStatus.Tables.Count <= 0 || dsStatus.Tables[0].Rows[0]["PART_ID"].ToString().Length == 0)
                {
                    olstMsgParam = new List<string>() { "Part" };
                    moBaton.Messages.Add(MsgManager.GetMessage(Modules.BIZLOGIC, 3, subId: 1));
                    bSuccess = false;
                }
                // TryParse leaves 0 in the output when the text does not parse, so a blank column
                // yields 0.
                Int32.TryParse(dsStatus.Tables[0].Rows[0]["PART_STATUS"].ToString(), out iStatus);
                Int32.TryParse(dsStatus.Tables[0].Rows[0]["PLANT_ID"].ToString(),out iPlantId);
                Int32.TryParse(dsStatus.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iIntRevNo);
                // Overwrites the caller's PLANT_ID and INT_REV_NO with the stored values, whatever
                // the request carried.
                oPart.PartInfo.PLANT_ID = iPlantId;
                oPart.PartInfo.INT_REV_NO = iIntRevNo; 
                #region check the part status
                // Only a stored status of 0 allows the update; any other value adds message 14.
                if (iStatus != 0)
                {
                    moBaton.Messages.Add(MsgManager.GetMessage(Modules.BIZLOGIC, 14, subId: 1));
                    bSuccess = false;
                }
                #endregion 
                #endregion
                #region Check for the genealogy
                if (oPart.PartInfo.GENO_KEY > 0)
                {
                    dsTableCollection = new DataSet();
                    CSQLManager.MakeParm(ref dsTableCollection, "GENO_KEY", Enumerator.DBManager.DataTypes.INTEGER, oPart.PartInfo.GENO_KEY.ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref dsTableCollection, "OBJECT", Enumerator.DBManager.DataTypes.INTEGER, ((Int32)Enumerator.Objects.PART).ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                    if (oDbManager.GetRowCount("GENEALOGY", "GENO_KEY", dsTableCollection) < 1)
                    {
                        moBaton.Messages.Add(MsgManager.GetMessage(Modules.PM, 305, subId: 1));
                        bSuccess = false;
                        retCode = ReturnCode.Failure;
                    }
                    else
                    {
                        dsTableCollection = new DataSet();
                        CSQLManager.MakeParm(ref dsTableCollection, "PARENT_GENO_KEY", Enumerator.DBManager.DataTypes.INTEGER, oPart.PartInfo.GENO_KEY.ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                        CSQLManager.MakeParm(ref dsTableCollection, "OBJECT", Enumerator.DBManager.DataTypes.INTEGER, ((Int32)Enumerator.Objects.PART).ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                        if (oDbManager.GetRowCount("GENEALOGY", "GENO_KEY", dsTableCollection) > 0)
                        {
                            moBaton.Messages.Add(MsgManager.GetMessage(Modules.PM, 307, subId: 1));
                            bSuccess = false;
                            retCode = ReturnCode.Failure;
                        }
                    }


                }
                else
                {
                    // With no positive key in the request, the stored GENO_KEY is copied into the
                    // part. A blank stored value makes Convert.ToInt32 throw, which the catch
                    // turns into the generic message.
                    oPart.PartInfo.GENO_KEY = Convert.ToInt32(dsStatus.Tables[0].Rows[0]["GENO_KEY"].ToString()); 
                }
                #endregion
                #region check for the security
                // Unlike creation, security is checked against PART_ID with the MODIFY right.
                if (oSecurity.CheckSecurity(Enumerator.Objects.PART, oPart.PartInfo.PART_ID.Value, Enumerator.Part.Security.MODIFY, moBaton.msLoginName) != Enumerator.SecurityAccess.ReadWrite)
                {
                    bSuccess = false;
                }
                #endregion
                #region to check for duplicate part
                dsTableCollection = new DataSet();
                CSQLManager.MakeParm(ref dsTableCollection, "PART_NO", Enumerator.DBManager.DataTypes.STRING, oPart.PartInfo.PART_NO.ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                // iPartNoCount counts every row with the requested PART_NO, and iSamePartCount
                // counts those that also have this PART_ID, so their difference is the number of
                // other parts using the number. Example: two rows with the number, one of them
                // this part, gives 2 - 1 = 1 and message 1; keeping the part's own unique number
                // gives 1 - 1 = 0.
                var iPartNoCount = oDbManager.GetRowCount("PART_MASTER", "PART_NO", dsTableCollection);
                dsTableCollection = new DataSet();
                CSQLManager.MakeParm(ref dsTableCollection, "PART_NO", Enumerator.DBManager.DataTypes.STRING, oPart.PartInfo.PART_NO.ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref dsTableCollection, "PART_ID", Enumerator.DBManager.DataTypes.INTEGER, oPart.PartInfo.PART_ID.Value.ToString(), Enumerator.DBManager.DBOperators.EQUALS);
                var iSamePartCount = oDbManager.GetRowCount("PART_MASTER", "PART_NO", dsTableCollection);
                if (iPartNoCount - iSamePartCount > 0)
                {
                    moBaton.Messages.Add(MsgManager.GetMessage(Modules.BIZLOGIC, 1, subId: 1));
                    bSuccess = false;
                }
                #endregion
                #region validate the custom properties
                // Custom properties are validated last, after PLANT_ID, INT_REV_NO and GENO_KEY
                // have been refreshed on the part.
                if (ValidatePartProperties(oPart) == ReturnCode.Failure)
                {
                    bSuccess = false;
                    retCode = ReturnCode.Failure;
                }
                #endregion
                // Some failures above set retCode as well as clearing the flag, but the final
                // result rests on bSuccess: Successful is set only if no check cleared it.
                if (bSuccess)
                {
                    retCode = ReturnCode.Successful;
                }
            }
            catch (System.Exception e)
            {
                retCode = ReturnCode.Failure;
                olstMsgParam = new List<string>();
                olstMsgParam.Add(e.Message);
                moBaton.Messages.Add(MsgManager.GetMessage(Modules.BIZLOGIC, 1, olstMsgParam, 1));
            }
            finally
            {
                // Runs on the early return too, pairing the exit diagnosis with the entry one.
                oDiag.WrenchDiagnosis(trigger: Enumerator.DiagnosisTrigger.ExternalMethodsExit);
                oDiag = null;
                olstMsgParam = null;
                oDbManager = null;
                oSecurity = null;
                dsTableCollection = null;
                dsStatus = null;
            }
            return retCode;
        }
        #endregion
    }
}
