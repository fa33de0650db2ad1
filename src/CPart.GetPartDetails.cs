/*
 * Validates requested plant-link changes on a part and loads a part's details as one set of named
 * tables. ValidateManagePartPlant reads the part's manufacturing plant and internal revision from
 * the database and writes them back onto the passed Part. It then checks each PartPlant entry
 * against PLANT_MASTER and PART_PLANTS according to its operation, filling in PART_PLANT_ID
 * wherever a link row is found. GetPartDetails resolves the revision and the part's link to
 * miPlantId, queues one query per requested section and runs them all in one GetData call. It
 * names the tables by their queue position and merges in custom property sets before converting to
 * a DataResponse.
 */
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
        #region Private Methods

        /// <summary>
        /// Returns Success only when no check cleared lbRet. Checking continues after a failure, so
        /// every problem with every entry adds its message in a single pass. The Part is changed in
        /// place: PartInfo gets INT_REV_NO and PLANT_ID from the database, and each matched entry
        /// gets PART_PLANT_ID.
        /// </summary>
        private ReturnCode ValidateManagePartPlant(ref Part poPart)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CTools loTools = new CTools(ref moBaton);
            CDBManager loDbMgr = new CDBManager(ref moBaton);
            CSecurity loSecurity = new CSecurity(ref moBaton);
            // Starts as Failed, so the exception path, which never assigns it, also returns
            // Failed.
            ReturnCode loRet = ReturnCode.Failed;
            List<string> loParms = null;
            List<PartPlant> loPartPlants = null;
            List<string> loTempList = null;
            DataSet loDS = null;
            DataSet loDS1 = null;
            string lsSql = string.Empty;
            string lsPurchaser = string.Empty;
            bool lbRet = true;
            int liMgfrPlantID = -1;
            int liPartPlantId = -1;
            int liIntRevNo = -1;

            try
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                // Keeps entries whose OPERATION_ID is insert, edit, delete or replace. The loop
                // further down walks poPart.PartPlant itself, so entries with any other operation
                // still get the plant existence check.
                loPartPlants = poPart.PartPlant.Where(a => a.OPERATION_ID == (int)(CEnumerator.Part.ChildObjectOperationTypes.INSERT) || a.OPERATION_ID == (int)(CEnumerator.Part.ChildObjectOperationTypes.EDIT) || a.OPERATION_ID == (int)(CEnumerator.Part.ChildObjectOperationTypes.DELETE) || a.OPERATION_ID == (int)(CEnumerator.Part.ChildObjectOperationTypes.REPLACE)).ToList();
                if (poPart == null || loPartPlants.Count < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                    lbRet = false;
                    return ReturnCode.Failed;
                }
                loTempList = new List<string>();
                // PART_ID.Value throws on a null id; the catch block then turns that into a
                // message and a Failed result.
                loTempList.Add(poPart.PartInfo.PART_ID.Value.ToString());
                // Only the first returned row is read below. Its PLANT_ID is treated as the part's
                // manufacturing plant, which is what the inline comments in the switch call the
                // first plant of the part.
                loDS1 = loDbMgr.GetData((CSQLManager.FilterFields((CSQLManager.GetSQL(modSQL.MsgModules.Part, 3, loTempList))
                                                                  , "PART_ID,PART_NO,PLANT_ID,GENO_KEY,INT_REV_NO")), false);
                // A row whose PART_ID is empty counts as not found, the same as having no rows at
                // all.
                if (loDS1 == null || loDS1.Tables.Count <= 0 || loDS1.Tables[0].Rows.Count <= 0 || loDS1.Tables[0].Rows[0]["PART_ID"].ToString().Length == 0)
                {
                    // Part/Plant not exists
                    moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 1, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                    lbRet = false;
                    return ReturnCode.Failed;
                }
                // TryParse writes 0 when the text does not parse, replacing the -1 default. For
                // example, a DBNull PLANT_ID becomes "" and then 0.
                int.TryParse(loDS1.Tables[0].Rows[0]["PLANT_ID"].ToString(), out liMgfrPlantID);

                int.TryParse(loDS1.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out liIntRevNo);
                // Overwrites whatever revision and plant the caller sent, so the caller sees the
                // database values through the ref parameter.
                poPart.PartInfo.INT_REV_NO = liIntRevNo;
                poPart.PartInfo.PLANT_ID = liMgfrPlantID;

                // When any entry edits, deletes or replaces, the part needs ReadWrite access to
                // ManagePlants. Without it validation fails, and no message is added at this
                // point. A batch of inserts only skips this check.
                if (poPart.PartPlant.Where(a => a.OPERATION_ID == (int)(CEnumerator.Part.ChildObjectOperationTypes.EDIT) || a.OPERATION_ID == (int)(CEnumerator.Part.ChildObjectOperationTypes.DELETE) || a.OPERATION_ID == (int)(CEnumerator.Part.ChildObjectOperationTypes.REPLACE)).Count() > 0)
                {
                    if (loSecurity.CheckSecurity(Objects.Part, (int)poPart.PartInfo.PART_ID, CEnumerator.Part.Security.ManagePlants, moBaton.msLoginName) != CEnumerator.SecurityAccess.ReadWrite)
                    {
                        lbRet = false;
                    }
                }
                for (int liItrLoop = 0; liItrLoop < poPart.PartPlant.Count; liItrLoop++)
                {
                    // Reset for each entry, so the < 0 tests below judge only this entry's lookup
                    // and not a value found for an earlier entry.
                    liPartPlantId = -1;
                    loDS = new DataSet();
                    CSQLManager.MakeParm(ref loDS, "PLANT_ID", CEnumerator.DBManager.DataTypes.StringType, poPart.PartPlant[liItrLoop].PLANT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // Fewer than one PLANT_MASTER row means the plant is unknown. The message gets
                    // "Plant" as its parameter, and the entry still goes through the switch.
                    if (loDbMgr.GetRowCount("PLANT_MASTER", "PLANT_ID", loDS) < 1)
                    {
                        // Part/Plant not exists
                        loTempList = new List<string>();
                        loTempList.Add("Plant");
                        moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 3, loTempList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                        lbRet = false;
                    }

                    // A null OPERATION_ID makes .Value throw, which ends in the catch block.
                    // Values outside the four cases match no branch and get no further checks.
                    switch (poPart.PartPlant[liItrLoop].OPERATION_ID.Value)
                    {
                        case (int)(CEnumerator.Part.ChildObjectOperationTypes.INSERT):
                        case (int)(CEnumerator.Part.ChildObjectOperationTypes.EDIT):
                            // Check plant is manufact site then not allow to add a plant as manufact site
                            if (liMgfrPlantID != miPlantId) // the first plat of the part is manufactures plant
                            {
                                // Manf site can't be changed
                                moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 21, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                                lbRet = false;
                            }
                            loDS = new DataSet();
                            CSQLManager.MakeParm(ref loDS, "PART_ID", CEnumerator.DBManager.DataTypes.StringType, poPart.PartInfo.PART_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref loDS, "PLANT_ID", CEnumerator.DBManager.DataTypes.StringType, poPart.PartPlant[liItrLoop].PLANT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // Looks up the existing PART_PLANTS link for this part and the entry's
                            // plant. Either a Failed return or a negative id counts as no link.
                            if (loDbMgr.GetFieldValue("PART_PLANTS", "PART_PLANT_ID", ref liPartPlantId, loDS) == CEnumerator.ReturnCode.Failed || liPartPlantId < 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 42, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                                // A missing link fails validation only for EDIT. For INSERT the
                                // message is still added, but lbRet is left as it was.
                                if (poPart.PartPlant[liItrLoop].OPERATION_ID == (int)CEnumerator.Part.ChildObjectOperationTypes.EDIT)
                                {
                                    lbRet = false;
                                }
                            }
                            else
                            {
                                // The found id goes onto the entry, and the caller receives it
                                // through the ref Part.
                                poPart.PartPlant[liItrLoop].PART_PLANT_ID = liPartPlantId;
                            }
                            break;

                        case (int)(CEnumerator.Part.ChildObjectOperationTypes.REPLACE):
                        case (int)(CEnumerator.Part.ChildObjectOperationTypes.DELETE):
                            loDS = new DataSet();
                            CSQLManager.MakeParm(ref loDS, "PART_ID", CEnumerator.DBManager.DataTypes.StringType, poPart.PartInfo.PART_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref loDS, "PLANT_ID", CEnumerator.DBManager.DataTypes.StringType, poPart.PartPlant[liItrLoop].PLANT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // Replace and delete both need an existing link. Without one they
                            // fail, unlike an insert.
                            if (loDbMgr.GetFieldValue("PART_PLANTS", "PART_PLANT_ID", ref liPartPlantId, loDS) == CEnumerator.ReturnCode.Failed || liPartPlantId < 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 42, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                                lbRet = false;
                            }
                            else
                            {
                                poPart.PartPlant[liItrLoop].PART_PLANT_ID = liPartPlantId;
                            }
                            // Check plant is manufact site then not allow to add a plant as manufact site
                            if (poPart.PartPlant[liItrLoop].OPERATION_ID == (int)CEnumerator.Part.ChildObjectOperationTypes.REPLACE && liMgfrPlantID == poPart.PartPlant[liItrLoop].PLANT_ID) // the first plat of the part is manufactures plant
                            {
                                // The plant is manufacturer plant ,please choose the other plant.
                                moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 43, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                                lbRet = false;
                            }
                            break;
                    }
                }
                // lbRet stays true only if no branch above cleared it, and only then is Success
                // returned.
                if (lbRet)
                {
                    loRet = ReturnCode.Success;
                }
            }
            catch (System.Exception ex)
            {
                // The full exception text becomes the message parameter. loRet keeps its Failed
                // value.
                loTempList = new List<string>();
                loTempList.Add(ex.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 1, loTempList), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
            }
            finally
            {
                // The nested try/finally clears the locals even if the Leave diagnosis call
                // throws.
                try
                {
                    loDiag.WrenchDiagnosis(DiagnosisTrigger.Leave);
                }
                finally
                {
                    loDiag = null;
                    loTempList = null;
                    loDbMgr = null;
                    loSecurity = null;
                    loDS1 = null;
                }
            }
            return loRet;
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// On every validation or lookup failure, this returns a response that carries only the
        /// request Token, with ProcessStatus set to Failed. On success it returns the converted
        /// data set with ProcessStatus set to Success. The catch path adds a message but does not
        /// set ProcessStatus here.
        /// </summary>
        public DataResponse GetPartDetails(GetPartDetails roGetPartDetails)
        {
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDbMgr = new CDBManager(ref moBaton);
            CCustomProperties loCustomProperties = new CCustomProperties(ref moBaton);
            CUtility utility = new CUtility(ref moBaton);
            DataResponse rsDataResponse = new DataResponse();

            DataSet loDS = null;
            DataSet loDSCustomProp = null;
            DataSet loDSPlantProp = null;
            List<string> loParms = null;
            List<string> loSQLs = null;
            List<string> loTableNames = null;
            bool lbGetOnlyParentData = false;
            int liPartID = -1;
            int liIntRev = -1;
            int liPartPlantId = -1;

            try
            {
                loDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
                rsDataResponse.Token = roGetPartDetails.Token;
                loDbMgr = new CDBManager(ref moBaton);
                // Only negative ids are rejected here, so a PART_ID of 0 goes on to the lookups.
                if (roGetPartDetails.PART_ID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failed;
                    return rsDataResponse;
                }
                liPartID = roGetPartDetails.PART_ID;
                // A null or negative revision falls back to PART_MASTER.INT_REV_NO for the part.
                // For example, INT_REV_NO -1 with PART_ID 7 loads part 7's stored revision. Any
                // non-negative value is used as given.
                if (roGetPartDetails.INT_REV_NO == null || roGetPartDetails.INT_REV_NO < 0)
                {
                    loDS = new DataSet();
                    CSQLManager.MakeParm(ref loDS, "PART_ID", CEnumerator.DBManager.DataTypes.NumberType, liPartID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    if (loDbMgr.GetFieldValue("PART_MASTER", "INT_REV_NO", ref liIntRev, loDS) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 57, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                        moBaton.Messages.ProcessStatus = (int)ReturnCode.Failed;
                        return rsDataResponse;
                    }
                }
                else
                {
                    liIntRev = roGetPartDetails.INT_REV_NO.Value;
                }

                loDS = new DataSet();
                CSQLManager.MakeParm(ref loDS, "PART_ID", CEnumerator.DBManager.DataTypes.NumberType, liPartID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref loDS, "PLANT_ID", CEnumerator.DBManager.DataTypes.NumberType, miPlantId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The part must be linked to plant miPlantId. Otherwise the call stops before any
                // detail query runs.
                if (loDbMgr.GetFieldValue("PART_PLANTS", "PART_PLANT_ID", ref liPartPlantId, loDS) != ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 72, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failed;
                    return rsDataResponse;
                }
                // A missing or empty section list means all seven sections are loaded. The list is
                // replaced with an empty one so the Contains calls below don't hit null.
                if (roGetPartDetails.PartProperty == null || roGetPartDetails.PartProperty.Count < 1)
                {
                    lbGetOnlyParentData = true;
                    roGetPartDetails.PartProperty = new List<int>();
                }
                // loSQLs and loTableNames grow in step, so name i belongs to query i. The renaming
                // loop and the PART_DETAILS check depend on that pairing.
                loSQLs = new List<string>();
                loParms = new List<string>();
                loTableNames = new List<string>();
                // Get Part Details
                if (roGetPartDetails.PartProperty.Contains((int)CEnumerator.Part.GetPartDetailNodeType.Parent) || lbGetOnlyParentData)
                {
                    loParms = new List<string>();
                    loParms.Add(liPartID.ToString());
                    loParms.Add(liIntRev.ToString());
                    loTableNames.Add("PART_DETAILS");
                    // Part details, documents and usage are filtered by part and revision. Related
                    // items, vendors, conversion types and plants use only the part id.
                    loSQLs.Add(CSQLManager.GetSQL(modSQL.MsgModules.Part, 28, loParms));
                }
                // Get Part Documents
                if (roGetPartDetails.PartProperty.Contains((int)CEnumerator.Part.GetPartDetailNodeType.PartDocument) || lbGetOnlyParentData)
                {
                    loParms = new List<string>();
                    loParms.Add(liPartID.ToString());
                    loParms.Add(liIntRev.ToString());
                    loTableNames.Add("PART_DOCUMENTS");
                    loSQLs.Add(CSQLManager.FilterFields((CSQLManager.GetSQL(modSQL.MsgModules.Part, 29, loParms)), ""));
                }
                // Get Related Items
                if (roGetPartDetails.PartProperty.Contains((int)CEnumerator.Part.GetPartDetailNodeType.RelatedItem) || lbGetOnlyParentData)
                {
                    loParms = new List<string>();
                    loParms.Add(liPartID.ToString());
                    loTableNames.Add("RelatedItems");
                    loSQLs.Add(CSQLManager.FilterFields((CSQLManager.GetSQL(modSQL.MsgModules.Part, 30, loParms)), ""));
                }
                // Get Part Vendor
                if (roGetPartDetails.PartProperty.Contains((int)CEnumerator.Part.GetPartDetailNodeType.PartVendor) || lbGetOnlyParentData)
                {
                    loParms = new List<string>();
                    loParms.Add(liPartID.ToString());
                    loTableNames.Add("PartVendors");
                    loSQLs.Add(CSQLManager.FilterFields((CSQLManager.GetSQL(modSQL.MsgModules.Part, 31, loParms)), ""));
                }
                // Get Part Conversion types
                if (roGetPartDetails.PartProperty.Contains((int)CEnumerator.Part.GetPartDetailNodeType.ConversionType) || lbGetOnlyParentData)
                {
                    loParms = new List<string>();
                    loParms.Add(liPartID.ToString());
                    loTableNames.Add("Part_Conv_type_details");
                    loSQLs.Add(CSQLManager.FilterFields((CSQLManager.GetSQL(modSQL.MsgModules.Part, 32, loParms)), ""));
                }
                // Get Part PlantID
                if (roGetPartDetails.PartProperty.Contains((int)CEnumerator.Part.GetPartDetailNodeType.PartPlant) || lbGetOnlyParentData)
                {
                    loParms = new List<string>();
                    loParms.Add(liPartID.ToString());
                    loTableNames.Add("Part_Plant_details");
                    loSQLs.Add(CSQLManager.FilterFields((CSQLManager.GetSQL(modSQL.MsgModules.Part, 33, loParms)), ""));
                }
                // Get usage information
                if (roGetPartDetails.PartProperty.Contains((int)CEnumerator.Part.GetPartDetailNodeType.UsageInformation) || lbGetOnlyParentData)
                {
                    loParms = new List<string>();
                    loParms.Add(liPartID.ToString());
                    loParms.Add(liIntRev.ToString());
                    loTableNames.Add("UsageInformation");
                    loSQLs.Add(CSQLManager.FilterFields((CSQLManager.GetSQL(modSQL.MsgModules.Part, 34, loParms)), ""));
                }
                // Perform sql execution operation
                loDS = loDbMgr.GetData(loSQLs,false);
                // Fewer tables than queries counts as failure. Tables[0] is whichever section was
                // queued first, which is PART_DETAILS only when Parent is requested or all
                // sections are loaded. An empty first table is reported as an invalid part only
                // when that table is PART_DETAILS.
                if (loDS == null || loDS.Tables.Count < loTableNames.Count || (loTableNames.IndexOf("PART_DETAILS") == 0 && loDS.Tables[0].Rows.Count < 1))
                {
                    // Invalid PART_ID
                    moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 57, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failed;
                    return rsDataResponse;
                }
                // Replaces the tables' default names with section names, so each section can be
                // told apart after the merges below.
                for (int liLoop = 0; liLoop < loTableNames.Count; liLoop++)
                {
                    loDS.Tables[liLoop].TableName = loTableNames[liLoop];
                }

                // Custom properties are loaded for the part as a whole, with -1 as the third
                // argument. A failure ends the call with ProcessStatus set to Failed.
                if (loCustomProperties.GetCustomProperties(CEnumerator.Objects.Part, liPartID, -1, ref loDSCustomProp) != ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 58, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                    moBaton.Messages.ProcessStatus = (int)ReturnCode.Failed;
                    return rsDataResponse;
                }
                // Tables[0] is assumed to exist once GetCustomProperties reports Success. Merging
                // adds it to the result as another table.
                loDSCustomProp.Tables[0].TableName = "Part_CustomProperty";
                loDS.Merge(loDSCustomProp);
                loDSCustomProp = null;

                // Plant-level attributes are loaded only for a positive PART_PLANT_ID. Unlike part
                // custom properties, an empty or null result is skipped instead of indexed.
                if (liPartPlantId > 0)
                {
                    if (loCustomProperties.GetCustomProperties(CEnumerator.Objects.PartPlant, liPartPlantId, -1, ref loDSPlantProp) != ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(modSQL.MsgModules.Part, 59, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
                        moBaton.Messages.ProcessStatus = (int)ReturnCode.Failed;
                        return rsDataResponse;
                    }
                    if (loDSPlantProp != null && loDSPlantProp.Tables.Count > 0)
                    {
                        loDSPlantProp.Tables[0].TableName = "Part_Plant_Attributes";
                        loDS.Merge(loDSPlantProp);
                    }
                }

                // Conversion builds a new response object, so the Token is copied onto it again.
                rsDataResponse = utility.ConvertDataSetToDataResponse(loDS);
                rsDataResponse.Token = roGetPartDetails.Token;
                moBaton.Messages.ProcessStatus = (int)ReturnCode.Success;
            }
            catch (System.Exception ex)
            {
                // loTableNames is reused as the message parameter list and carries only
                // ex.Message. The response returned still holds just the Token set at entry.
                loTableNames = new List<string>();
                loTableNames.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.utility, 1, loTableNames), "", -1, -1, "", 1, null, CEnumerator.MessageType.Validation);
            }
            finally
            {
                try
                {
                    loDiag.WrenchDiagnosis(DiagnosisTrigger.Leave);
                }
                finally
                {
                    loDiag = null;
                    loDbMgr = null;
                    loDS = null;
                    loParms = null;
                    loTableNames = null;
                    loCustomProperties = null;
                    utility = null;
                }
            }
            return rsDataResponse;
        }

        #endregion Public Methods
    }
}
