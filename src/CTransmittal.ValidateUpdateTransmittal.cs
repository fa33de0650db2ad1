/*
 * Validates a transmittal update request held in a DataSet, where the first INPUT_MAIN row carries
 * the changed header fields and the other tables carry added document links and custom properties.
 * It reads the stored transmittal, works out which revision mode the added document links use, and
 * checks the user's permissions for that mode. Header fields are locked unless the status is
 * GeneratedSNo, and in that case only an admin or the creator may update. It then lays the
 * non-null input fields over the stored row, builds a merged DataSet, and runs the data, property,
 * category, custom-property and duplicate reference number checks on it. Missing data or failed
 * lookups return Failed at once, while rule failures only clear a flag so that several messages
 * can be collected before the result is decided.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_Utilities;
using Microsoft.Exchange.WebServices.Data;
using static System.Net.Mime.MediaTypeNames;
using System.Net.Mail;
using Wrench_FileManager;
using Newtonsoft.Json;
using System.Web;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CTransmittal
    {

        #region "Update Functions"

        /*
         * Function: ValidateUpdateTransmittal()
         * Description:   
         * Validates if transmittal can be updated 
         * 
         */
        
        private CEnumerator.ReturnCode ValidateUpdateTransmittal(DataSet oDsInput)
        {
            // Start is logged here and End in the finally block, so both are recorded on every
            // exit, including the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            // Stays Failed unless the final bIsValid test passes, so the catch block and the early
            // returns all report Failed.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDBManager oDBmanager = null;
            CCustomProperties oCPbiz = null;
            CSecurity oSecurity = null;
            DataSet oDbDsIn = null;
            DataSet oDbDsOut = null;
            DataSet oDsSchema = null;
            DataSet oDsAllCustomPropertiesSchema = null;
            DataSet oDsAllCustomPropertiesInput = null;
            DataRow[] oDrArray = null;

            DataRow[] oDrArrayDocLinkNew = null;
            DataRow[] oDrArrayDocLinkOld = null;
            List<string> oStringList = null;
            List<string> olstValues = null;
            string msSQL = string.Empty;
            string msMsg = string.Empty;

            // Values of -1 mark "not read yet". int.TryParse replaces them with 0 when parsing
            // fails.
            int intTransID = -1;
            int intTransTypeID = -1;
            int intTranStatusCount = -1;
            int intTransTypeIDCount = -1;

            // Collects soft failures: once cleared, it stays false, but checking goes on so that
            // later messages are still added.
            bool bIsValid = true;
            bool bCustomPropertiesChecked = false;
            int intTransTypeIDReq = -1;
            int intIsOldRevision = -1;
            int intTransmitOldRev = -1;
            int intNewDocLinkStatus = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The input must have at least six tables and an INPUT_MAIN table with at least
                // one row. Only row 0 of INPUT_MAIN is read below.
                if (oDsInput == null || oDsInput.Tables.Count < 6 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 2));
                    return CEnumerator.ReturnCode.Failed;
                }

                // First validation pass on the raw input. The same routine runs again later, with
                // a second argument of true, on the merged DataSet.
                if (ValidateDataUpdateTransmittal(oDsInput).Equals(CEnumerator.ReturnCode.Failed))
                {
                    return CEnumerator.ReturnCode.Failed;
                }

                oDBmanager = new CDBManager(ref this.moBaton);
                // A TRANS_ID that cannot be parsed leaves intTransID at 0, which is then used as
                // the key for every lookup below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out intTransID);

                oDbDsIn = new DataSet();
                CSQLManager.MakeParm(ref oDbDsIn, "TRANS_ID", CEnumerator.DBManager.DataTypes.INT, intTransID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // Reads the revision mode currently stored for this transmittal. That value is the
                // baseline the added document links are compared against.
                if(oDBmanager.GetFieldValue<int>("TRANSMITTAL_MST", "TRANSMIT_OLD_REVISION", ref intTransmitOldRev, oDbDsIn)!= CEnumerator.ReturnCode.Success)

                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90));
                    return CEnumerator.ReturnCode.Failed;
                }

                // With no added document links, the derived mode equals the stored one, so the
                // comparison further down keeps the stored value.
                if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"] == null||
                    oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Rows.Count < 1)
                {
                    intNewDocLinkStatus = intTransmitOldRev;
                }
                else 
                if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"] != null || oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Rows.Count > 0)
                {
                    // Splits the added links into old-revision rows and actual-revision rows,
                    // using the IS_OLD_REVISION column.
                    oDrArrayDocLinkOld = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Select("IS_OLD_REVISION = " + ((int)CEnumerator.TransmittalDocument.TransmitOldRevision.OldRevisionOnly).ToString());
                    oDrArrayDocLinkNew = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Select("IS_OLD_REVISION = " + (int)CEnumerator.TransmittalDocument.TransmitOldRevision.ActualRevisionOnly);
                }
                // Rows of both kinds give BothActualAndOldRevision, only actual rows give
                // ActualRevisionOnly, and only old rows give OldRevisionOnly. If there are added
                // rows but none match either filter, the status stays -1.
                if (oDrArrayDocLinkNew != null && oDrArrayDocLinkNew.Length > 0 && oDrArrayDocLinkOld != null&& oDrArrayDocLinkOld.Length > 0)
                {
                    intNewDocLinkStatus = (int)CEnumerator.TransmittalDocument.TransmitOldRevision.BothActualAndOldRevision;
                }
                else
                {
                    if (oDrArrayDocLinkNew != null && oDrArrayDocLinkNew.Length > 0)
                    {
                        if (oDrArrayDocLinkOld == null || oDrArrayDocLinkOld.Length == 0)
                        {
                            intNewDocLinkStatus = (int)CEnumerator.TransmittalDocument.TransmitOldRevision.ActualRevisionOnly;

                        }
                    }
                    else {

                        if (oDrArrayDocLinkNew == null || oDrArrayDocLinkNew.Length == 0)
                        {
                            if (oDrArrayDocLinkOld != null && oDrArrayDocLinkOld.Length > 0)
                            {
                                intNewDocLinkStatus = (int)CEnumerator.TransmittalDocument.TransmitOldRevision.OldRevisionOnly;

                            }
                        }
                    }
                }

                // If the mode stored on the transmittal differs from the mode of the added links,
                // the value becomes 2; otherwise the shared value is kept. For example, a stored
                // OldRevisionOnly with added links that are all actual revisions gives 2.
                if (intTransmitOldRev != intNewDocLinkStatus)
                {
                    intIsOldRevision = 2;
                }
                else
                {
                    intIsOldRevision = intNewDocLinkStatus;
                }


                // The column is added when it is missing, so the assignment below cannot fail on
                // an input that lacks it.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TRANSMIT_OLD_REVISION"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("TRANSMIT_OLD_REVISION", typeof(int));
                }

                // Writes the result into the caller's own INPUT_MAIN row. The merged DataSet built
                // later takes its INPUT_MAIN from the database instead.
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANSMIT_OLD_REVISION"] = intIsOldRevision;

                oSecurity = new CSecurity(ref this.moBaton);

                // Each mode needs its own permission. Both needs the reference and the transmitted
                // document permissions together. A value matching none of the three members skips
                // these checks. A denial only clears bIsValid and adds no message here.
                if (intIsOldRevision == (int)CEnumerator.TransmittalDocument.TransmitOldRevision.OldRevisionOnly)
                {
                    if (!oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, (int)CEnumerator.ActionType.TRANSMITTAL, CEnumerator.Transmittal.Security.REFERENCE_DOCUMENTS, this.moBaton.msLoginName).Equals(CEnumerator.SecurityAccess.Permitted))
                    {
                        bIsValid = false;
                    }
                }
                else
                if (intIsOldRevision == (int)CEnumerator.TransmittalDocument.TransmitOldRevision.ActualRevisionOnly)
                {

                    if (!oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, (int)CEnumerator.ActionType.TRANSMITTAL, CEnumerator.Transmittal.Security.TRANSMITTED_DOCUMENTS, this.moBaton.msLoginName).Equals(CEnumerator.SecurityAccess.Permitted))
                    {
                        bIsValid = false;
                    }
                }
                else
                if (intIsOldRevision == (int)CEnumerator.TransmittalDocument.TransmitOldRevision.BothActualAndOldRevision)
                {

                    if (!oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, (int)CEnumerator.ActionType.TRANSMITTAL, CEnumerator.Transmittal.Security.REFERENCE_DOCUMENTS, this.moBaton.msLoginName).Equals(CEnumerator.SecurityAccess.Permitted))
                    {
                        bIsValid = false;
                    }
                    if (!oSecurity.CheckSecurity(CEnumerator.Objects.TRANSMITTAL, (int)CEnumerator.ActionType.TRANSMITTAL, CEnumerator.Transmittal.Security.TRANSMITTED_DOCUMENTS, this.moBaton.msLoginName).Equals(CEnumerator.SecurityAccess.Permitted))
                    {
                        bIsValid = false;
                    }
                }

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"].ToString(), out intTransID);
                oDbDsIn = new DataSet();
                CSQLManager.MakeParm(ref oDbDsIn, "TRANS_ID", CEnumerator.DBManager.DataTypes.INT, intTransID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                // Reads the stored TRANS_STATUS, despite the variable's name. It decides below
                // whether header fields may change and who may update.
                if (oDBmanager.GetFieldValue<Int32>("TRANSMITTAL_MST", "TRANS_STATUS", ref intTranStatusCount, oDbDsIn) != CEnumerator.ReturnCode.Success)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90));
                    return CEnumerator.ReturnCode.Failed;
                }
                // Once the status is past GeneratedSNo, sending any of category, type code,
                // project, description or LCS code (even an empty string, which is not NULL) fails
                // at once with message 41.
                if (intTranStatusCount != (int)CEnumerator.TransmittalStatus.GeneratedSNo)
                {
                    oDrArray = oDsInput.Tables["INPUT_MAIN"].Select("(TRANS_CATEGORY IS NOT NULL) OR TRANS_TYPE_CODE IS NOT NULL OR PROJECT_ID IS NOT NULL OR TRANS_DESC IS NOT NULL OR LCS_CODE IS NOT NULL ");

                    if (oDrArray != null && oDrArray.Length > 0)
                    {
                        bIsValid = false;
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 41));
                        return CEnumerator.ReturnCode.Failed;
                    }
                }
                oStringList = new List<string>();
                oStringList.Add(intTransID.ToString());
                // Fetches the stored transmittal row. This row becomes the base of the merged
                // record, and its CREATED_BY is used for the ownership check below.
                msSQL = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.Tasks.GET_TRANS_UPDATE, oStringList);
                oDbDsOut = oDBmanager.GetData(msSQL, false);

                if (oDbDsOut == null || oDbDsOut.Tables.Count <= 0 || oDbDsOut.Tables[0].Rows.Count <= 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90));
                    return CEnumerator.ReturnCode.Failed;
                }

                // For transmittals past GeneratedSNo, only an admin or the user whose login name
                // equals CREATED_BY exactly may continue; anyone else gets message 60.
                if (intTranStatusCount != (int)CEnumerator.TransmittalStatus.GeneratedSNo)
                {
                    if (!new CTools(ref this.moBaton).IsAdminUser(this.moBaton.msLoginName) && !this.moBaton.msLoginName.Equals(oDbDsOut.Tables[0].Rows[0]["CREATED_BY"].ToString()))
                    {
                        oStringList = new List<string>();
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 60));
                        return CEnumerator.ReturnCode.Failed;
                    }
                }
                // Adds PROCESS_ID to the stored row so the input's process id can travel with the
                // merged record.
                oDbDsOut.Tables[0].Columns.Add("PROCESS_ID");

                // Overlay step: each input field that is not DBNull replaces the stored value.
                // Fields left as DBNull keep what is stored.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"] != System.DBNull.Value)
                {
                    oDbDsOut.Tables[0].Rows[0]["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"] != System.DBNull.Value)
                {
                    oDbDsOut.Tables[0].Rows[0]["TRANS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_ID"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"] != System.DBNull.Value)
                {
                    oDbDsOut.Tables[0].Rows[0]["TRANS_REF_NO"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"];
                }
                // An empty string for category, project or report file id is stored as 0 rather
                // than copied. For example, a PROJECT_ID of "" becomes 0.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"] != System.DBNull.Value)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"].ToString().Length > 0)
                        oDbDsOut.Tables[0].Rows[0]["TRANS_CATEGORY"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"];
                    else
                        oDbDsOut.Tables[0].Rows[0]["TRANS_CATEGORY"] = 0;
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"] != System.DBNull.Value)
                {
                    oDbDsOut.Tables[0].Rows[0]["TRANS_TYPE_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"] != System.DBNull.Value)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"].ToString().Length > 0)
                        oDbDsOut.Tables[0].Rows[0]["PROJECT_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROJECT_ID"];
                    else
                        oDbDsOut.Tables[0].Rows[0]["PROJECT_ID"] = 0;
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_DESC"] != System.DBNull.Value)
                {
                    oDbDsOut.Tables[0].Rows[0]["TRANS_DESC"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_DESC"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"] != System.DBNull.Value)
                {
                    oDbDsOut.Tables[0].Rows[0]["CREATED_ON"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["CREATED_ON"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"] != System.DBNull.Value)
                {
                    oDbDsOut.Tables[0].Rows[0]["LCS_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"];
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REPORT_FILE_ID"] != System.DBNull.Value)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REPORT_FILE_ID"].ToString().Length > 0)
                        oDbDsOut.Tables[0].Rows[0]["TRANS_REPORT_FILE_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REPORT_FILE_ID"];
                    else
                        oDbDsOut.Tables[0].Rows[0]["TRANS_REPORT_FILE_ID"] = 0;
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] != System.DBNull.Value)
                {
                    oDbDsOut.Tables[0].Rows[0]["REMARKS"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"];
                }

                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_CODE"] != System.DBNull.Value)
                {
                    oDbDsOut.Tables[0].Rows[0]["XCHANGE_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["XCHANGE_CODE"];
                }

                // Renaming gives the merged record the same table name as the input, so the
                // validators below can read it the same way.
                oDbDsOut.Tables[0].TableName = "INPUT_MAIN";

                #region "Move other tables to final structure"

                // Every other input table is copied across. Copy is required because a DataTable
                // that already belongs to one DataSet cannot be added to another.
                for (int index = 0; index < oDsInput.Tables.Count; index++)
                {
                    if (oDsInput.Tables[index].TableName != "INPUT_MAIN")
                    {
                        oDbDsOut.Tables.Add(oDsInput.Tables[index].Copy());
                    }
                }

                #endregion "Move other tables to final structure"

                // Marks every row of the merged set as Unchanged before the validators read it.
                oDbDsOut.AcceptChanges();

                // Both validators run on the merged record, so they see stored values wherever the
                // input left fields null. Their failures are soft.
                if (ValidateDataUpdateTransmittal(oDbDsOut, true).Equals(CEnumerator.ReturnCode.Failed))
                {
                    bIsValid = false;
                }
                if (ValidateTransmittalProperties(oDbDsOut).Equals(CEnumerator.ReturnCode.Failed))
                {
                    bIsValid = false;
                }

                // When old revisions are involved (OldRevisionOnly or Both), a supplied non-blank
                // category must be REFERENCE_TRANSMITTAL; otherwise message 84 is added.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"] != System.DBNull.Value)
                {
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"].ToString().Trim().Length > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"].ToString(), out intTransTypeIDReq);
                        if (intIsOldRevision == (int)CEnumerator.TransmittalDocument.TransmitOldRevision.OldRevisionOnly || intIsOldRevision ==(int)CEnumerator.TransmittalDocument.TransmitOldRevision.BothActualAndOldRevision)
                        {
                            if (intTransTypeIDReq != ((int)CEnumerator.Transmittal.TransCategoryTypes.REFERENCE_TRANSMITTAL))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 84));
                                bIsValid = false;
                            }
                        }
                    }
                }

                // Custom properties are validated here only when the input has at least one row
                // whose OBJECT_TYPE is TRANSMITTAL. Otherwise the stored mandatory properties are
                // checked further down.
                if (oDsInput.Tables.Contains("TRANS_CUSTOM_PROPERTY") && oDsInput.Tables["TRANS_CUSTOM_PROPERTY"] != null && oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows.Count>0)
                {
                    if (oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].AsEnumerable().Any(row => (int)CEnumerator.Objects.TRANSMITTAL == row.Field<int>("OBJECT_TYPE")))
                    {
                        bCustomPropertiesChecked = true;
                        oCPbiz = new CCustomProperties(ref this.moBaton);
                        oDsAllCustomPropertiesInput = new DataSet();
                        oDsAllCustomPropertiesSchema = new DataSet();
                        oDsAllCustomPropertiesSchema = oCPbiz.GetSchemaSaveCustomProperties();
                        if (oDsAllCustomPropertiesSchema == null || oDsAllCustomPropertiesSchema.Tables.Count < 2)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 2));
                            bIsValid = false;
                        }

                        // Keeps only the property rows for this transmittal. If none carry this
                        // TRANS_ID, CopyToDataTable throws, and the catch block reports the
                        // exception text.
                        oDsAllCustomPropertiesInput.Merge(oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].AsEnumerable().Where(row => row.Field<int>("OBJECT_TYPE") == (int)CEnumerator.Objects.TRANSMITTAL && row.Field<int>("OBJECT_ID") == intTransID).CopyToDataTable());

                        System.Data.DataRow odr = null;

                        // Builds the header row that the custom-property validator expects: this
                        // transmittal, object type TRANSMITTAL, revision number 0.
                        odr = oDsAllCustomPropertiesSchema.Tables["INPUT_MAIN"].NewRow();
                        odr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                        odr["OBJECT_ID"] = intTransID;
                        odr["OBJECT_TYPE"] = (int)CEnumerator.Objects.TRANSMITTAL;
                        odr["OBJECT_REV_NO"] = 0;

                        oDsAllCustomPropertiesSchema.Tables["INPUT_MAIN"].Rows.Add(odr);


                        // Projects the four listed columns into INPUT_PROPERTIES. With distinct
                        // set to false, duplicate rows are kept.
                        oDsAllCustomPropertiesSchema.Tables["INPUT_PROPERTIES"].Merge(new DataView(oDsAllCustomPropertiesInput.Tables[0])
                            .ToTable(false, new string[]
                            {
                        "PROCESS_ID",
                        "CHAR_FIELD",
                        "CHAR_VALUE",
                        "LOV_ID"
                            }
                ));

                        oDsAllCustomPropertiesInput.AcceptChanges();

                        // The schema set is passed by ref, so details the validator adds come back
                        // in it. On failure, its PROCESS_DETAILS are merged into the caller's
                        // input, or copied in when the input has none.
                        if (oCPbiz.ValidateSaveCustomProperties(ref oDsAllCustomPropertiesSchema).Equals(CEnumerator.ReturnCode.Failed))
                        {
                            bIsValid = false;

                            if (oDsAllCustomPropertiesSchema.Tables.Contains("PROCESS_DETAILS") && oDsInput.Tables.Contains("PROCESS_DETAILS"))
                            {
                                oDsInput.Tables["PROCESS_DETAILS"].Merge(oDsAllCustomPropertiesSchema.Tables["PROCESS_DETAILS"]);
                            }
                            else
                            {
                                if (oDsAllCustomPropertiesSchema.Tables.Contains("PROCESS_DETAILS") && !oDsInput.Tables.Contains("PROCESS_DETAILS"))
                                {
                                    oDsInput.Tables.Add(oDsAllCustomPropertiesSchema.Tables["PROCESS_DETAILS"].Copy());
                                }
                            }
                        }
                    }
                }

                // With no transmittal property rows supplied, it checks that mandatory properties
                // are already stored for this transmittal's type.
                if (!bCustomPropertiesChecked)
                {
                    oDBmanager = new CDBManager(ref this.moBaton);
                    oDbDsIn = new DataSet();

                    // This reads TRANS_TYPE_CODE from the merged record, which must happen before
                    // oDbDsOut is replaced by the query result a few lines down.
                    CSQLManager.MakeParm(ref oDbDsIn, "TRANS_CODE", CEnumerator.DBManager.DataTypes.STRING, oDbDsOut.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    oDBmanager.GetFieldValue<Int32>("TRANSMITTAL_TYPE_MSTR", "TRANS_TYPE_ID", ref intTransTypeID, oDbDsIn);
                    oStringList = new List<string>();
                    oStringList.Add(23.ToString());
                    oStringList.Add(intTransTypeID.ToString());
                    // The mandatory-property query takes the fixed value 23 and the transmittal
                    // type id as its arguments. Only the columns FIELD_NAME and CHAR_NAME are kept
                    // from it.
                    msSQL = CSQLManager.GetSQL(CEnumerator.Modules.CUSTOM_PROPERTIES, (int)CEnumerator.CustomProperties.GET_CUSTOM_PROPERTY_SETS_MANDATORY_LIST, oStringList);
                    msSQL = CSQLManager.FilterFields(msSQL, "FIELD_NAME,CHAR_NAME");
                    oDbDsOut = oDBmanager.GetData(msSQL, false);

                    // The stored properties are checked only when the type defines at least one
                    // mandatory property. A failure adds message 82.
                    if (oDbDsOut != null && oDbDsOut.Tables.Count > 0 && oDbDsOut.Tables[0].Rows.Count > 0)
                    {
                        CCustomProperties oCustompro = new CCustomProperties(ref this.moBaton);
                        if (!oCustompro.CheckMandatoryCustomProperties(intTransID, 0,CEnumerator.Objects.TRANSMITTAL).Equals(CEnumerator.ReturnCode.Success))
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, 82));
                            bIsValid = false;
                        }
                    }
                }


                // Duplicate check on the reference number. Single quotes are doubled, the form
                // needed for a quote inside an SQL string literal.
                msMsg = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"].ToString();
                oStringList = new List<string>();
                oStringList.Add(intTransID.ToString());
                oStringList.Add(msMsg.Replace("'", "''"));
                msSQL = CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTAL, (int)CEnumerator.Transmittal.Tasks.DUP_TRANS_UPDATE, oStringList);
                oDbDsOut = oDBmanager.GetData(msSQL, false);

                // An empty result counts as a lookup failure and returns at once with message 90.
                if (oDbDsOut == null || oDbDsOut.Tables.Count < 1 || oDbDsOut.Tables[0].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 90));
                    return CEnumerator.ReturnCode.Failed;
                }
                int.TryParse(oDbDsOut.Tables[0].Rows[0]["TRANS_COUNT"].ToString(), out intTransTypeIDCount);
                // Any other transmittal with this reference number makes TRANS_COUNT greater than
                // 0, which adds message 22.
                if (intTransTypeIDCount > 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 22));
                    bIsValid = false;
                }

                // Success needs every earlier soft check to have left bIsValid true.
                if (bIsValid)
                {
                    eReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // Any exception is reported as message 1 with the exception text, and Failed is
                // returned.
                oStringList = new List<string>();
                oStringList.Add(oEx.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTAL, 1, oStringList));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBmanager = null;
                oSecurity = null;
                oCPbiz = null;
                oDBmanager = null;
                oDbDsIn = null;
                oDbDsOut = null;
                oDsSchema = null;
                oDsAllCustomPropertiesSchema = null;
                oDsAllCustomPropertiesInput = null;
                oDrArray = null;
                oStringList = null;
                olstValues = null;
            }

            return eReturnCode;
        }

        #endregion "Update Functions"
    }
}
