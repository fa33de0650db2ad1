/*
 * Two private members of the partial CPart class: one checks whether a part may be revised, and
 * the other renumbers the part's linked documents from its part number. ValidateRevisePart loads
 * the stored part row. It writes PLANT_ID, INT_REV_NO and, when they are unset, REV_SERIES_ID and
 * REV_NO_INDEX back into the caller's object through ref. It then runs checks that clear one
 * shared flag, most of them also adding an error to moBaton.Messages. UpdateDocNoUsingPartNo reads
 * the part and configuration rows, builds one update row per linked document and sends the batch
 * to CDocument.UpdateDocument. Both methods get their helpers and message list from moBaton, wrap
 * their work in start/stop diagnosis calls, and turn any exception into message 1 with an ERROR
 * result.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Wrench_DataContract.Document;
using Wrench_DataContract.Part;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using CTools = Wrench_Utilities.CTools;

namespace PelvaNix
{
    public partial class CPart
    {
        /// <summary>
        /// Returns OK only when every check passes. oPart is passed by ref and is changed even when
        /// validation fails, so the caller sees the loaded plant, internal revision and, if they
        /// were left null, the series and next revision index.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateRevisePart(ref Wrench_DataContract.Part.Part oPart)
        {
            Wrench_Shared.CEnumerator.ReturnCode r_oReturnCode;

            // ERROR stays the result unless the final flag test sets OK, so any path that skips
            // that test reports failure.
            r_oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;

            CTools lRTools = new CTools(ref moBaton);
            CDiagnostics lRDiag = new CDiagnostics(ref moBaton);
            CDBManager lRDbManager = new CDBManager(ref moBaton);
            CSecurity lRSecurity = new CSecurity(ref moBaton);
            System.Data.DataSet lData = new System.Data.DataSet();
            System.Data.DataSet lPart = new System.Data.DataSet();
            System.Data.DataSet lPartConfiguration = new System.Data.DataSet();

            List<string> lstr_MessageData = new List<string> { };
            List<string> lstr_FilterData = null;

            // Starts true. Each failed check sets it false without returning, so several problems
            // are reported in one call. Only a missing part row or missing configuration ends the
            // method early.
            bool lb_OverallAction = true;
            // These -1 defaults do not survive the TryParse calls below, because TryParse writes 0
            // when a column is empty or not numeric.
            int li_PartStatus = -1;
            int li_PlantId = -1;
            int li_PartNo = -1;
            int li_REV_NO_INDEX = -1;
            int li_RevisionSeriesId = -1;
            int li_InternalRevisionNo = -1;
            int li_GenoTypeKey = -1;
            string lstr_ExternalRevisionNo = string.Empty;

            try
            {
                // Start trace; the matching stop call is in finally, so it runs on every return
                // path.
                lRDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ST);
                // Only the DATA revise operation is accepted; a null part or any other operation
                // id is rejected with message 2.
                if (oPart == null || oPart.PartInfo.OPERATION_ID != (int)Wrench_Shared.CEnumerator.ReviseOperations.DATA)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    r_oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;
                    return r_oReturnCode;
                }

                // PART_INFO takes the part id as its only filter value. If PART_ID has no value,
                // .Value throws and the catch block reports message 1.
                lstr_FilterData = new List<string>();
                lstr_FilterData.Add(oPart.PartInfo.PART_ID.Value.ToString());

                // FilterFields narrows the query to the columns read below.
                lPart = lRDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Part, SQLBank_Part.PART_INFO, lstr_FilterData), "PART_ID,PART_NO,PART_STATUS,GENO_KEY,PLANT_ID,APPROVAL_MODE,REV_SERIES_ID,REV_NO_INDEX,INT_REV_NO"));

                // Only the first row is used. A result table with no rows makes Rows[0] throw,
                // which ends in the catch block rather than in message 57.
                if (lPart == null || lPart.Tables.Count <= 0 || lPart.Tables[0].Rows[0]["PART_ID"].ToString().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 57), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    lb_OverallAction = false;
                    return Wrench_Shared.CEnumerator.ReturnCode.ERROR;
                }

                /* Part Status */
                int.TryParse(lPart.Tables[0].Rows[0]["PART_STATUS"].ToString(), out li_PartStatus);
                // Each TryParse leaves 0 on an empty or non-numeric column. For example, a NULL
                // REV_NO_INDEX becomes 0 and, after the increment below, revision index 1.
                int.TryParse(lPart.Tables[0].Rows[0]["PLANT_ID"].ToString(), out li_PlantId);
                int.TryParse(lPart.Tables[0].Rows[0]["REV_NO_INDEX"].ToString(), out li_REV_NO_INDEX);
                int.TryParse(lPart.Tables[0].Rows[0]["REV_SERIES_ID"].ToString(), out li_RevisionSeriesId);
                int.TryParse(lPart.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out li_InternalRevisionNo);
                int.TryParse(lPart.Tables[0].Rows[0]["GENO_KEY"].ToString(), out li_GenoTypeKey);

                // Plant and internal revision are always taken from the stored row. This means the
                // plant check further down compares the stored plant, not caller input.
                oPart.PartInfo.PLANT_ID = li_PlantId;
                oPart.PartInfo.INT_REV_NO = li_InternalRevisionNo;

                // A series id supplied by the caller wins; the stored one is used only when none
                // was given.
                if(oPart.PartInfo.REV_SERIES_ID == null)
                {
                    oPart.PartInfo.REV_SERIES_ID = li_RevisionSeriesId;
                }


                // The next revision index is the stored one plus one, so a stored 3 gives 4. It is
                // only applied when the caller did not supply an index.
                li_REV_NO_INDEX++;
                /* revision number index */
                if (oPart.PartInfo.REV_NO_INDEX == null)
                {
                    oPart.PartInfo.REV_NO_INDEX = li_REV_NO_INDEX;
                }

                // Only a RELEASED part may be revised. Any other status adds message 46 but lets
                // the remaining checks run.
                if (li_PartStatus != (int)Wrench_Shared.CEnumerator.Part.Status.RELEASED)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 46), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    lb_OverallAction = false;
                }

                /* Security for Revise Operation*/
                if (lRSecurity.CheckSecurity<CEnumerator.Part.Security>(Objects.Part, (int)oPart.PartInfo.PART_ID, CEnumerator.Part.Security.Revise, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Available)
                {
                    // A security result other than Available fails validation; no message is added
                    // here.
                    lb_OverallAction = false;
                }

                /* Same plant for Part */
                if (oPart.PartInfo.PLANT_ID != miPlantId)
                {
                    // miPlantId is the class-level plant. Because PLANT_ID was just loaded from
                    // the part row, a part stored under a different plant fails here.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 41), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    lb_OverallAction = false;
                }


                /* Validate Is Part Installed in a Part */
                lData = new DataSet();
                // Both parameters are compared with EQUALTO, so the count covers only rows of this
                // part with the installed-in-part relation type.
                CSQLManager.MakeParm(ref lData, "PART_ID", CEnumerator.DBManager.DataTypes.INTEGER, ((int)oPart.PartInfo.PART_ID).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                CSQLManager.MakeParm(ref lData, "RELATION_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, ((int)Wrench_Shared.CEnumerator.PartRelationType.PART_INSTALLED_IN_PART).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
               
                // The check passes only when at least one such relation row exists. Zero rows add
                // message 44.
                if (lRDbManager.GetRowCount("PART_RELATED_ITEMS", "PART_ID", lData) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 44), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    lb_OverallAction = false;
                }

                /* Validate Could Change be allowed to related to parent part */
                lstr_FilterData = new List<string>();
                // The configuration is looked up by the part's GENO_KEY, which is 0 if that column
                // did not parse.
                lstr_FilterData.Add(li_GenoTypeKey.ToString());

                lPartConfiguration = lRDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Part, SQLBank_Part.PART_CONFIGURATION, lstr_FilterData), "REL_PART_ON_DOC_REL"));
                if (lPartConfiguration == null || lPartConfiguration.Tables.Count <= 0 || lPartConfiguration.Tables[0].Rows.Count < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 65), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    lb_OverallAction = false;
                    // Without configuration the CR checks cannot run, so validation stops here
                    // instead of collecting further errors.
                    return CEnumerator.ReturnCode.ERROR;
                }

                // li_PartNo is reused to hold the IS_CR_REQ_PART flag from CONFIG_CR, read with no
                // filter. It is not a part number.
                lRDbManager.GetFieldValue<int>("CONFIG_CR", "IS_CR_REQ_PART", ref li_PartNo, null);

                // Two CR checks overlap. With the flag at 1, REL_PART_ON_DOC_REL "1" and CR_ID -1,
                // both message 47 and message 48 are added. With CR_ID null, the lifted comparison
                // null < 0 is false, so only message 48 is added.
                if (li_PartNo == 1 && lPartConfiguration.Tables[0].Rows[0]["REL_PART_ON_DOC_REL"].ToString().Equals("1"))
                {

                    if (oPart.PartInfo.CR_ID < 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 47, lstr_MessageData), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                        lb_OverallAction = false;
                    }
                }

                /* Validate parttype based on config parameter, CR Compulsion */
                if (li_PartNo == 1 && (oPart.PartInfo.CR_ID == null || oPart.PartInfo.CR_ID < 0))
                {
                    // When CR is required, a null or negative CR_ID fails regardless of the
                    // configuration column.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 48, lstr_MessageData), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    lb_OverallAction = false;
                }

                /* Validate for Revision Number is already exist */
                if (oPart.PartInfo.REV_SERIES_ID.ToString().Length > 0 && oPart.PartInfo.REV_NO_INDEX.ToString().Length > 0)
                {

                    // A null nullable value prints as an empty string, so this block runs only
                    // when both series and index are set. The fill-in steps above supply them when
                    // the caller did not.
                    lData = new DataSet();
                    // The proposed REV_NO_INDEX is matched against the INTERNAL_REV_NO column of
                    // the series detail table.
                    CSQLManager.MakeParm(ref lData, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.INTEGER, oPart.PartInfo.REV_SERIES_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    CSQLManager.MakeParm(ref lData, "INTERNAL_REV_NO", CEnumerator.DBManager.DataTypes.INTEGER, oPart.PartInfo.REV_NO_INDEX.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    // Only an ERROR return from the lookup fails this check, adding message 67.
                    if (lRDbManager.GetFieldValue<string>("REV_SERIES_DTL_MSTR", "EXTERNAL_REV_NO", ref lstr_ExternalRevisionNo, lData) == CEnumerator.ReturnCode.ERROR)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 67), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                        lb_OverallAction = false;
                    }
                }

                // OK only if no check cleared the flag.
                if (lb_OverallAction)
                {
                    r_oReturnCode = CEnumerator.ReturnCode.OK;
                }
            }
            catch (Exception ex)
            {
                r_oReturnCode = CEnumerator.ReturnCode.ERROR;

                lstr_MessageData = new List<string>();
                lstr_MessageData.Add(ex.Message);
                // The exception text is passed as the message data for message 1.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 1, lstr_MessageData), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
            }
            finally
            {
                // The finally block runs after the early returns as well, so every start trace
                // gets its stop.
                lRDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.SP);
                lRDiag = null;

                lstr_MessageData = null;
                lstr_FilterData = null;

                lRDbManager = null;
                lRSecurity = null;
                lData = null;
            }

            return r_oReturnCode;
        }

        /// <summary>
        /// Returns OK when no renumbering flag is set, when no linked documents are found, or when
        /// the batch update succeeds. A missing part or configuration row, or a failed update,
        /// returns ERROR with a message.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode UpdateDocNoUsingPartNo(Wrench_DataContract.Part.Part oPart)
        {
            Wrench_Shared.CEnumerator.ReturnCode r_oReturnCode;

            r_oReturnCode = Wrench_Shared.CEnumerator.ReturnCode.ERROR;
            CTools lRTools = new CTools(ref moBaton);
            CDiagnostics lRDiag = new CDiagnostics(ref moBaton);
            CDBManager lRDbManager = new CDBManager(ref moBaton);
            CDocument lRDoc = new CDocument(ref moBaton);
            System.Data.DataSet lSelectQuery = null;
            System.Data.DataSet lPart = null;
            System.Data.DataSet lPartConfig = null;
            System.Data.DataSet lDocument = null;
            DataRow lDataRow = null;
            List<string> lstr_MessageData = new List<string> { };

            string lstrDocNo = string.Empty;
            string lstrPartNoWithSuffix = string.Empty;

            List<string> lKey = null;


            try
            {
                lRDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ST);

                /* obtaining  Part data*/
                int li_PartId = (int)oPart.PartInfo.PART_ID;
                // Like the validation method, it keys PART_INFO by the part id and reads only the
                // first row.
                lKey = new List<string>();
                lKey.Add(oPart.PartInfo.PART_ID.Value.ToString());
                lPart = lRDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Part, SQLBank_Part.PART_INFO, lKey), "PART_ID,PART_NO,PART_TYPE_CODE,GENO_KEY,LEVEL_CODE,INT_REV_NO"));
                if (lPart == null || lPart.Tables.Count <= 0 || lPart.Tables[0].Rows[0]["PART_ID"].ToString().Length == 0)
                {
                    lstr_MessageData = new List<string> { };
                    // "Part" is the message data for message 3, and "Configuration" is used for
                    // the same message below, so one text covers both missing-row cases.
                    lstr_MessageData.Add("Part");
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 3, lstr_MessageData), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return Wrench_Shared.CEnumerator.ReturnCode.ERROR;
                }


                /*obtaining document numbering configuration*/
                lPartConfig = lRDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Part, SQLBank_Part.PART_CONFIGURATION), "DOC_NO_EQLTO_PART_NO,DOC_NO_EQLTO_PART_NO_PART_TYPE,DOC_NO_EQLTO_PART_NO_GENO_CODE"));

                // The configuration query takes no filter list, and only its first row is read.
                if (lPartConfig == null || lPartConfig.Tables.Count <= 0 || lPartConfig.Tables[0].Rows.Count < 1)
                {
                    lstr_MessageData = new List<string> { };
                    lstr_MessageData.Add("Configuration");
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 3, lstr_MessageData), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                    return Wrench_Shared.CEnumerator.ReturnCode.ERROR;
                }


                // The row indexer returns object, so Equals("1") is true only when the stored
                // value is the string "1". A numeric 1 would not match.
                if (lPartConfig.Tables[0].Rows[0]["DOC_NO_EQLTO_PART_NO"].Equals("1") ||
                    lPartConfig.Tables[0].Rows[0]["DOC_NO_EQLTO_PART_NO_PART_TYPE"].Equals("1") ||
                       lPartConfig.Tables[0].Rows[0]["DOC_NO_EQLTO_PART_NO_GENO_CODE"].Equals("1"))
                {
                    /*get documents configured under document combination */
                    lDocument = lRDbManager.GetData(CSQLManager.GetSQL(Modules.Part, SQLBank_Part.DOCUMENT_COMBINATION, new List<string> { li_PartId.ToString() }), false);

                    /*update document number using part number biz function*/
                    if (lDocument != null && lDocument.Tables.Count > 0 && lDocument.Tables[0].Rows.Count > 0)
                    {
                        // The schema dataset from CDocument collects all rows, so the whole set of
                        // documents is updated in a single call after the loop.
                        lSelectQuery = lRDoc.GetSchemaUpdateDocument();

                        for (int i = 0; i < lDocument.Tables[0].Rows.Count; i++)
                        {
                            // The three flags are tested in order and a later match overwrites an
                            // earlier one. With PART_NO "P100", PART_TYPE_CODE "A" and LEVEL_CODE
                            // "L2", and all flags set, the result is "P100L2". The number does not
                            // depend on i, so every document gets the same value.
                            if (lPartConfig.Tables[0].Rows[0]["DOC_NO_EQLTO_PART_NO"].Equals("1"))
                            {
                                lstrDocNo = oPart.PartInfo.PART_NO;
                            }

                            if (lPartConfig.Tables[0].Rows[0]["DOC_NO_EQLTO_PART_NO_PART_TYPE"].Equals("1"))
                            {
                                lstrDocNo = oPart.PartInfo.PART_NO + lPart.Tables[0].Rows[0]["PART_TYPE_CODE"].ToString();
                            }

                            if (lPartConfig.Tables[0].Rows[0]["DOC_NO_EQLTO_PART_NO_GENO_CODE"].Equals("1"))
                            {
                                lstrDocNo = oPart.PartInfo.PART_NO + lPart.Tables[0].Rows[0]["LEVEL_CODE"].ToString();
                            }

                            /* Execute business function */
                            lDataRow = lSelectQuery.Tables["INPUT_MAIN"].NewRow();
                            lDataRow["PROCESS_ID"] = 1;
                            // Each new row targets one document by the IDOC_ID from the
                            // combination result.
                            lDataRow["IDOC_ID"] = lDocument.Tables[0].Rows[i]["IDOC_ID"].ToString();
                            lDataRow["DOC_NO"] = lstrDocNo;
                            lSelectQuery.Tables[0].Rows.Add(lDataRow);

                        }

                        // One failed batch update adds message 45 and returns ERROR. Nothing here
                        // undoes earlier work.
                        if (lRDoc.UpdateDocument(lSelectQuery) != CEnumerator.ReturnCode.OK)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 45), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);
                            return Wrench_Shared.CEnumerator.ReturnCode.ERROR;
                        }

                    }
                }

                // Also reached when no flag is "1" or the combination query returns no rows, so
                // doing nothing counts as success.
                r_oReturnCode = CEnumerator.ReturnCode.OK;
            }
            catch (Exception ex)
            {
                r_oReturnCode = CEnumerator.ReturnCode.ERROR;
                lstr_MessageData = new List<string>();
                lstr_MessageData.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Part, 1, lstr_MessageData), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR);

            }
            finally
            {
                // Stop trace paired with the start call, reached on every exit including early
                // returns and exceptions.
                lRDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.SP);
                lRDbManager = null;
                lstr_MessageData = null;
                lRDiag = null;
            }

            return r_oReturnCode;
        }
    }
}
