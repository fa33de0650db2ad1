/*
 * Checks a request to attach associated documents or files to a main document, without writing
 * anything. It reads the main document id, internal revision and version from INPUT_MAIN and finds
 * the document's key in DOC_INFO or, failing that, DOC_INFO_REV. It then checks document-level
 * rights and walks every INPUT_DOC_ATTACHMENTS row, checking the row's document type, file
 * extension, existing associations, per-type limits and the security right its association type
 * needs. Most failures add an error to moBaton.Messages and clear a shared validity flag, so later
 * rows are still checked; a few stop validation at once. The result is Success only when nothing
 * cleared that flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Every path other than a fully passed run returns Unknown, and the reasons are left in
        /// moBaton.Messages. When bIsPreProcessValidation is true, derived_from, ucpi_artifacts and
        /// toolpath_attachment rows skip the file-existence check. The existing comments say such
        /// rows arrive with an empty file id that is filled in before the association is added.
        /// </summary>
        public CEnumerator.ReturnCode ValidateAddAssoDocument(DataSet oDsInput, Boolean bIsPreProcessValidation = false)
        {
            // Diagnostics start with the Beginning trigger here. The finally block records the End
            // trigger, so every exit logs both: early returns, exceptions and the normal return.
            CDiagnostics woDiag;
            woDiag = new CDiagnostics(ref moBaton);

            CDBManager omCDBManager = null;
            CSecurity omCSecurity = null;
            // This stays Unknown on every early return and on exceptions. Only the check after the
            // attachment loop sets it to Success.
            CEnumerator.ReturnCode slReturn = CEnumerator.ReturnCode.Unknown;
            // This is the security right checked for each attachment after the switch. Each
            // handled association type overwrites it, but it is not reset between rows. A row
            // whose ASSO_TYPE matches no case is therefore checked against the right the previous
            // row chose, or against AddAssoDocument for the first row.
            CEnumerator.Document.Security slSecurity = CEnumerator.Document.Security.AddAssoDocument;
            DataSet oDsTmp = null;
            DataSet oDsTmp2 = null;
            List<string> omLstArgs = null;
            List<string> omLstArgsAlt = null;
            string sSql = string.Empty;
            // This receives the main document's GENO_KEY. Any value below 1, including the
            // MinValue starting value, is treated as "not found". The ref_to_sp case later uses
            // the key to read SPECTER_DISPOSITION from DP_LEVEL_DOC.
            Int32 ilPPDID = Int32.MinValue;
            // This holds the resolved version number. It is passed to CanUserDoThisOperation and
            // to the auto-attach query in the ref_to_sp case.
            Int32 ilVerNo = Int32.MinValue;
            Int32 ilIntRevNo = 0;
            Int32 ilFileId = 0;
            Int32 ilAssoType = 0;
            Int32 ilAssoTyp = 0;
            Int32 ilSpecterCount = 0;
            // This is reused: the ref_to_sp case first reads SPECTER_DISPOSITION into it, and for
            // manually added rows it is then overwritten with DOC_STATUS.
            Int32 ilStatus = Int32.MinValue;
            // This holds the document type of the current attachment. It comes from FILE_INDEX
            // when a file id is given, otherwise from the row's DOC_TYPE column. It is reset at
            // the top of each row.
            Int32 ilDisposition = Int32.MinValue;
            Boolean bIsRevision = true;
            // Any failed check clears this without leaving the loop, so one call can report
            // problems for many rows. It is never set back to true.
            Boolean blIsValid = true;
            // This is set only for a ref_to_sp row with AUTO_ATTACH "1". It makes that row skip
            // the per-row security check after the switch, and it is reset for each row.
            Boolean blIsProcessing = false;
            string slFileType = string.Empty;
            string slFileName = string.Empty;
            Int32 ilDocId = Int32.MinValue;
            Int32 ilObjSubType = Int32.MinValue;
            Int32 ilIsRestricted = Int32.MinValue;
            // This becomes true when DOC_CORRESPONDENCE has rows for the main document. It picks
            // the DocCorr object subtype and the correspondence-specific restricted-file message.
            Boolean ilIsDocCorr = false;
            Int32 ilOrdId = Int32.MinValue;
            CEnumerator.Document.DocumentType eilCurrentDocType = (CEnumerator.Document.DocumentType)int.MinValue;
            // This is read from SYS_CONFIG in the derived_from case. Only the value 0 turns on the
            // limit of one derived_from association.
            Int32 ilAllowMultipleSquadCheck = 0;
            Int32 ilAttchmentCount = 0;

            // These two are passed only to IsRestrictedFileType. The document id comes from
            // MAIN_DOC_ID and the revision is always 0.
            Int32 ltDocId;
            Int32 ltRevNo;
            try
            {
                woDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Beginning);

                //Let's make sure we have the right data
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 ||
                                            !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_ID"].ToString(), out ilDocId))//make sure valid main doc id is there
                {
                    // The guard requires at least two tables, an INPUT_MAIN table with at least
                    // one row, and a MAIN_DOC_ID that parses as an integer. Otherwise this
                    // exception goes to the catch block below, which turns its text into message 1
                    // and leaves the result Unknown.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 2, null));
                }

                //Let's validate all of the strings coming in from the client and clean up passed csv lists
                if (ValidateDataAddAssoDocument(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    // If the string and CSV validation does not return Success, validation stops
                    // with Unknown. Nothing is added to the messages here.
                    return slReturn;
                }

                // Some branches below replace this manager with new instances; every later call
                // uses whichever instance was assigned last.
                omCDBManager = new CDBManager(ref moBaton);

                //Get the Rev No of Incoming Document if it's not provided set it to POST REV 0
                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_REV_NO"].ToString(), out ilIntRevNo);

                // If MAIN_DOC_REV_NO is empty, DBNull or not numeric, TryParse leaves ilIntRevNo
                // at 0, so every lookup targets revision 0. The IDOC_ID and INT_REV_NO pair built
                // here, and rebuilt in each lookup below, identifies the main document row at that
                // revision.
                oDsTmp = new DataSet();
                CSQLManager.MakeParm(ref oDsTmp, ("IDOC_ID"), CEnumerator.DBManager.DataTypes.Integer, ilDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTmp, ("INT_REV_NO"), CEnumerator.DBManager.DataTypes.Integer, ilIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                omCDBManager.GetFieldValue("DOC_INFO", "ORDER_ID", ref ilOrdId, oDsTmp);

                oDsTmp = new DataSet();
                CSQLManager.MakeParm(ref oDsTmp, ("IDOC_ID"), CEnumerator.DBManager.DataTypes.Integer, ilDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDsTmp, ("INT_REV_NO"), CEnumerator.DBManager.DataTypes.Integer, ilIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                //Can't add asso to a non existing document
                if ((int)omCDBManager.GetFieldValue("DOC_INFO", "GENO_KEY", ref ilPPDID, oDsTmp) == (int)CEnumerator.ReturnCode.Failure)
                {
                    // A lookup that returns Failure is reported as message 258 and stops
                    // validation. A lookup that succeeds but yields no positive key falls through
                    // to the DOC_INFO_REV attempt below.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                    return slReturn;
                }

                // A key below 1 means DOC_INFO has no usable row for this id and revision.
                // bIsRevision then becomes false and DOC_INFO_REV is queried with the same
                // parameters. If that also yields no positive key, message 19 is reported and
                // validation stops.
                if (ilPPDID < 1)
                {
                    bIsRevision = false;
                    if ((int)omCDBManager.GetFieldValue("DOC_INFO_REV", "GENO_KEY", ref ilPPDID, oDsTmp) == (int)CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        return slReturn;
                    }

                    if (ilPPDID < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 19), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        return slReturn;
                    }
                }

                // One security object serves both the document-level CanRevision check and the
                // per-attachment right checked at the end of each loop pass.
                omCSecurity = new CSecurity(ref moBaton);

                // Both branches resolve the version number the same way but read different tables.
                // This branch reads DOC_INFO_REV and also requires the CanRevision right; the else
                // branch reads DOC_INFO and checks only CanUserDoThisOperation.
                if (!bIsRevision)
                {
                    // A non-empty MAIN_DOC_VER_NO is parsed and used as is, unless it is negative;
                    // for example "-1" falls back to the stored VERSION_NO. Text that does not
                    // parse leaves ilVerNo at 0, which is not negative and so is kept. An empty or
                    // DBNull value always reads VERSION_NO from the table.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"].ToString().Length > 0)
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"].ToString(), out ilVerNo);
                        if (ilVerNo < 0)
                        {
                            oDsTmp = new DataSet();
                            CSQLManager.MakeParm(ref oDsTmp, ("IDOC_ID"), CEnumerator.DBManager.DataTypes.Integer, ilDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsTmp, ("INT_REV_NO"), CEnumerator.DBManager.DataTypes.Integer, ilIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // A new manager is created before this lookup and replaces the one
                            // used so far.
                            omCDBManager = new CDBManager(ref moBaton);
                            if ((int)omCDBManager.GetFieldValue("DOC_INFO_REV", "VERSION_NO", ref ilVerNo, oDsTmp) == (int)CEnumerator.ReturnCode.Failure)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                                return slReturn;
                            }
                        }
                    }
                    else
                    {
                        oDsTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTmp, ("IDOC_ID"), CEnumerator.DBManager.DataTypes.Integer, ilDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsTmp, ("INT_REV_NO"), CEnumerator.DBManager.DataTypes.Integer, ilIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        omCDBManager = new CDBManager(ref moBaton);
                        if ((int)omCDBManager.GetFieldValue("DOC_INFO_REV", "VERSION_NO", ref ilVerNo, oDsTmp) == (int)CEnumerator.ReturnCode.Failure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            return slReturn;
                        }
                    }

                    // Both permission failures here only clear blIsValid. The attachment loop
                    // still runs, so row-level messages are collected even when the document-level
                    // rights are missing.
                    if (!CanUserDoThisOperation(ilDocId, moBaton.msLoginName, CEnumerator.Document.Operations.AddAssoDocuments, ilIntRevNo, ilVerNo))
                    {
                        blIsValid = false;
                    }

                    // Only documents found in DOC_INFO_REV need the CanRevision right on top of
                    // the operation check.
                    if (omCSecurity.CheckSecurity(CEnumerator.Objects.Document, ilDocId, CEnumerator.Document.Security.CanRevision, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                    {
                        blIsValid = false;
                    }
                }
                else
                {
                    // This follows the same version rules as the branch above, but VERSION_NO is
                    // read from DOC_INFO because the key was found there.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"] != DBNull.Value && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"].ToString().Length > 0)
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_VER_NO"].ToString(), out ilVerNo);
                        if (ilVerNo < 0)
                        {
                            oDsTmp = new DataSet();
                            CSQLManager.MakeParm(ref oDsTmp, ("IDOC_ID"), CEnumerator.DBManager.DataTypes.Integer, ilDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsTmp, ("INT_REV_NO"), CEnumerator.DBManager.DataTypes.Integer, ilIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            omCDBManager = new CDBManager(ref moBaton);
                            if ((int)omCDBManager.GetFieldValue("DOC_INFO", "VERSION_NO", ref ilVerNo, oDsTmp) == (int)CEnumerator.ReturnCode.Failure)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                                return slReturn;
                            }
                        }
                    }
                    else
                    {
                        oDsTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTmp, ("IDOC_ID"), CEnumerator.DBManager.DataTypes.Integer, ilDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsTmp, ("INT_REV_NO"), CEnumerator.DBManager.DataTypes.Integer, ilIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        omCDBManager = new CDBManager(ref moBaton);
                        if ((int)omCDBManager.GetFieldValue("DOC_INFO", "VERSION_NO", ref ilVerNo, oDsTmp) == (int)CEnumerator.ReturnCode.Failure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            return slReturn;
                        }
                    }

                    // For a document found in DOC_INFO, only the per-operation check applies.
                    if (!CanUserDoThisOperation(ilDocId, moBaton.msLoginName, CEnumerator.Document.Operations.AddAssoDocuments, ilIntRevNo, ilVerNo))
                    {
                        blIsValid = false;
                    }
                }

                // Each INPUT_DOC_ATTACHMENTS row is one requested association. The row is read by
                // column name (FILE_ID, DOC_TYPE, FILE_NAME, ASSO_TYPE, AUTO_ATTACH). Indexing a
                // DataRow by a missing column name throws ArgumentException, which ends up in the
                // catch block as message 1.
                for (ilAttchmentCount = 0; ilAttchmentCount < oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows.Count; ilAttchmentCount++)
                {
                    // This reset stops a row with neither FILE_ID nor DOC_TYPE from inheriting the
                    // previous row's type. MinValue matches none of the rejected document types.
                    ilDisposition = Int32.MinValue;
                    Int32.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["FILE_ID"].ToString(), out ilFileId);//file_id is not required in some assos
                    // A DBNull or empty FILE_ID converts to an empty string, which fails TryParse
                    // and gives 0, so the DOC_TYPE column is used instead. A failed FILE_INDEX
                    // read adds message 181 and clears validity, but checking of the row
                    // continues.
                    if (ilFileId > 0)
                    {
                        oDsTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTmp, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, ilFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (omCDBManager.GetFieldValue("FILE_INDEX", "DOC_TYPE", ref ilDisposition, oDsTmp) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 181), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            blIsValid = false;
                        }
                    }
                    else if (oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["DOC_TYPE"].ToString().Length > 0)
                    {
                        Int32.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["DOC_TYPE"].ToString(), out ilDisposition);
                    }

                    //Invalid disposition types
                    Enum.TryParse<CEnumerator.Document.DocumentType>(ilDisposition.ToString(), out eilCurrentDocType);
                    // Enum.TryParse on a numeric string yields that number even when it is not a
                    // defined member, so the comparison is made on the raw type value. A matching
                    // row gets message 182 and is marked invalid, but its remaining checks still
                    // run.
                    if ((eilCurrentDocType == CEnumerator.Document.DocumentType.UCPI_Ref_Specter) || (eilCurrentDocType == CEnumerator.Document.DocumentType.UCPI_Ref_Cecom) ||
                       (eilCurrentDocType == CEnumerator.Document.DocumentType.UCPI_Ref_NonSpecter) || (eilCurrentDocType == CEnumerator.Document.DocumentType.Ref_Specter_Automation) ||
                       (eilCurrentDocType == CEnumerator.Document.DocumentType.Ref_Specter_Internal) || (eilCurrentDocType == CEnumerator.Document.DocumentType.SpecterOrganization) ||
                       (eilCurrentDocType == CEnumerator.Document.DocumentType.SpecterBequeathal) || (eilCurrentDocType == CEnumerator.Document.DocumentType.ArticlesOfBequeathal) ||
                       (eilCurrentDocType == CEnumerator.Document.DocumentType.ArticlesOfIncorporation) || (eilCurrentDocType == CEnumerator.Document.DocumentType.DynamicProcedure) ||
                       (eilCurrentDocType == CEnumerator.Document.DocumentType.DynamicToolPath) || (eilCurrentDocType == CEnumerator.Document.DocumentType.StaticProcedure) ||
                       (eilCurrentDocType == CEnumerator.Document.DocumentType.DynamicProcedure) || (eilCurrentDocType == CEnumerator.Document.DocumentType.FabricationManual) || (eilCurrentDocType == CEnumerator.Document.DocumentType.Snippets))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 182), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        blIsValid = false;
                    }

                    // ltDocId parses the same MAIN_DOC_ID that the guard at the top already
                    // parsed, so it always equals ilDocId. ltRevNo is fixed at 0 for the
                    // restricted-file check.
                    slFileName = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["FILE_NAME"].ToString();
                    ltDocId = Int32.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIN_DOC_ID"].ToString());
                    ltRevNo = 0;
                    oDsTmp = new DataSet();
                    CSQLManager.MakeParm(ref oDsTmp, ("IDOC_ID"), CEnumerator.DBManager.DataTypes.Integer, ilDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    omCDBManager = new CDBManager(ref moBaton);
                    // The query uses only the main document id, so it gives the same answer for
                    // every row. Because the flag is never cleared, it keeps that value for the
                    // whole loop.
                    if (omCDBManager.GetRowCount("DOC_CORRESPONDENCE", "CORR_ID", oDsTmp) > 0)
                        ilIsDocCorr = true;

                    // ASSO_TYPE goes through Int32.Parse here, not TryParse, so an empty or
                    // non-numeric value throws FormatException and ends validation through the
                    // catch block. The second argument is the subtype
                    // GetObjectSubtypeByAssociationType is given: DocCorr for correspondence
                    // documents, Generic otherwise.
                    if (!ilIsDocCorr)
                        ilObjSubType = GetObjectSubtypeByAssociationType(Int32.Parse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["ASSO_TYPE"].ToString()), (Int32)CEnumerator.ObjectSubType.Generic);
                    else
                        ilObjSubType = GetObjectSubtypeByAssociationType(Int32.Parse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["ASSO_TYPE"].ToString()), (Int32)CEnumerator.ObjectSubType.DocCorr);

                    //GENo Validation
                    slFileType = string.Empty;
                    // With only a file name, the extension comes from Path.GetExtension and keeps
                    // its dot: "plan.PDF" gives ".PDF", and "readme" gives an empty string, which
                    // skips the restricted-type check below. With a file id, FILE_INDEX supplies
                    // the stored FILE_TYPE, and a failed read stops validation with message 313.
                    if (slFileName != null && slFileName.Length > 0 && ilFileId <= 0)
                    {
                        //if the file name is provided only, lets extract the file extension for later use
                        slFileType = Path.GetExtension(slFileName);
                    }
                    else if (ilFileId > 0)//If file id is provided GENo will tell us the original filetype
                    {
                        oDsTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTmp, ("FILE_ID"), CEnumerator.DBManager.DataTypes.Integer, ilFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (omCDBManager.GetFieldValue("FILE_INDEX", "FILE_TYPE", ref slFileType, oDsTmp) == CEnumerator.ReturnCode.Failure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 313), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            return slReturn;
                        }
                    }

                    //Let's check the valid extension types
                    if (slFileType != null && slFileType.Length > 0 && IsRestrictedFileType(ltDocId, ltRevNo, ilObjSubType, slFileType, ref ilIsRestricted))
                    {
                        // A restricted extension ends validation at once, so later rows are not
                        // checked. The message depends on the value IsRestrictedFileType wrote to
                        // ilIsRestricted: 0 gives 224; otherwise a correspondence document gives
                        // 418, and any other document gives 424.
                        if (ilIsRestricted == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 224), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        }
                        else if (ilIsDocCorr)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 418), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 424), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        }
                        return slReturn;
                    }

                    // The association type and file id are parsed again for this row with
                    // TryParse, so a value that does not parse becomes 0 here.
                    blIsProcessing = false;
                    Int32.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["ASSO_TYPE"].ToString(), out ilAssoType);
                    Int32.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["FILE_ID"].ToString(), out ilFileId);

                    // These parameters look for an existing DOC_INFO_ASSO row that links this same
                    // file to this document, as a Document object, at the same internal revision.
                    oDsTmp = new DataSet();
                    CSQLManager.MakeParm(ref oDsTmp, ("LINK_OBJECT_ID"), CEnumerator.DBManager.DataTypes.Integer, ilDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsTmp, ("LINK_OBJECT_TYPE"), CEnumerator.DBManager.DataTypes.Integer, ((Int32)CEnumerator.Objects.Document).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsTmp, ("LINK_OBJECT_INT_REV_NO"), CEnumerator.DBManager.DataTypes.Integer, ilIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref oDsTmp, ("FILE_ID"), CEnumerator.DBManager.DataTypes.Integer, ilFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // If such a row exists and reading its ASSOCIATION_TYPE returns a code whose
                    // integer value is above zero, message 203 names the type already in place. It
                    // uses the label matching that existing type. A stored type not listed below
                    // still marks the row invalid, but without a message.
                    if (omCDBManager.GetRowCount("DOC_INFO_ASSO", "ASSO_ID", oDsTmp) > 0 &&
                     (int)omCDBManager.GetFieldValue("DOC_INFO_ASSO", "ASSOCIATION_TYPE", ref ilAssoTyp, oDsTmp) > 0)
                    {
                        omLstArgs = new List<string>();
                        if (ilAssoTyp == (Int32)CEnumerator.Document.Association.ref_to_sp)
                        {
                            omLstArgs = new List<string>();
                            omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 331));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 203, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        }
                        else if (ilAssoTyp == (Int32)CEnumerator.Document.Association.derived_from)
                        {
                            omLstArgs = new List<string>();
                            omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 333));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 203, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        }
                        else if (ilAssoTyp == (Int32)CEnumerator.Document.Association.sop)
                        {
                            omLstArgs = new List<string>();
                            omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 332));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 203, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        }
                        else if (ilAssoTyp == (Int32)CEnumerator.Document.Association.reference)
                        {
                            omLstArgs = new List<string>();
                            omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 330));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 203, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        }
                        else if (ilAssoTyp == (Int32)CEnumerator.Document.Association.manpower)
                        {
                            omLstArgs = new List<string>();
                            omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 329));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 203, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        }
                        else if (ilAssoTyp == (Int32)CEnumerator.Document.Association.tpr)
                        {
                            omLstArgs = new List<string>();
                            omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 1416));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 203, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        }
                        else if (ilAssoTyp == (Int32)CEnumerator.Document.Association.ucpi_artifacts)
                        {
                            omLstArgs = new List<string>();
                            omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 328));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 203, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        }
                        else if (ilAssoTyp == (Int32)CEnumerator.Document.Association.toolpath_attachment)
                        {
                            omLstArgs = new List<string>();
                            omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 1417));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 203, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                        }
                        blIsValid = false;
                    }

                    // For every type except ucpi_artifacts, derived_from and toolpath_attachment,
                    // the query filters only on ASSOCIATION_TYPE and FILE_ID. A file already
                    // linked under the same type to any document therefore blocks the row, with
                    // message 208 naming the type.
                    if (ilAssoType != (Int32)CEnumerator.Document.Association.ucpi_artifacts &&
                            ilAssoType != (Int32)CEnumerator.Document.Association.derived_from &&
                            ilAssoType != (Int32)CEnumerator.Document.Association.toolpath_attachment)
                    {
                        oDsTmp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTmp, ("ASSOCIATION_TYPE"), CEnumerator.DBManager.DataTypes.Integer, ilAssoType.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oDsTmp, ("FILE_ID"), CEnumerator.DBManager.DataTypes.Integer, ilFileId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (omCDBManager.GetRowCount("DOC_INFO_ASSO", "ASSO_ID", oDsTmp) > 0)
                        {
                            omLstArgs = new List<string>();
                            if (ilAssoType == (Int32)CEnumerator.Document.Association.ref_to_sp)
                            {
                                omLstArgs = new List<string>();
                                omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 331));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 208, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            }
                            else if (ilAssoType == (Int32)CEnumerator.Document.Association.derived_from)
                            {
                                omLstArgs = new List<string>();
                                omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 333));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 208, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            }
                            else if (ilAssoType == (Int32)CEnumerator.Document.Association.sop)
                            {
                                omLstArgs = new List<string>();
                                omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 332));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 208, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            }
                            else if (ilAssoType == (Int32)CEnumerator.Document.Association.reference)
                            {
                                omLstArgs = new List<string>();
                                omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 330));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 208, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            }
                            else if (ilAssoType == (Int32)CEnumerator.Document.Association.manpower)
                            {
                                omLstArgs = new List<string>();
                                omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 329));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 208, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            }
                            else if (ilAssoType == (Int32)CEnumerator.Document.Association.tpr)
                            {
                                omLstArgs = new List<string>();
                                omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 1416));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 208, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            }
                            else if (ilAssoType == (Int32)CEnumerator.Document.Association.ucpi_artifacts)
                            {
                                omLstArgs = new List<string>();
                                omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 328));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 208, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            }
                            else if (ilAssoType == (Int32)CEnumerator.Document.Association.toolpath_attachment)
                            {
                                omLstArgs = new List<string>();
                                omLstArgs.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 1417));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 208, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            }
                            blIsValid = false;
                        }
                    }
                    else
                    {
                        // The three excluded types use stored query 34 instead, built from the
                        // document id, internal revision and file id. Any returned row adds
                        // message 382 and marks the row invalid.
                        omLstArgs = new List<string>();
                        omLstArgs.Add(ilDocId.ToString());
                        omLstArgs.Add(ilIntRevNo.ToString());
                        omLstArgs.Add(ilFileId.ToString());
                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.BL_Document, 34, omLstArgs);
                        oDsTmp2 = new DataSet();
                        oDsTmp2 = omCDBManager.GetData(sSql, false);

                        if (oDsTmp2 != null && oDsTmp2.Tables.Count > 0 && oDsTmp2.Tables[0].Rows.Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 382), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                            blIsValid = false;
                        }
                    }

                    // A continue inside a case moves to the next row and skips the security check
                    // after the switch. A break leads into that check. A type with no case keeps
                    // the previously chosen right.
                    switch (ilAssoType)
                    {
                        case ((Int32)CEnumerator.Document.Association.ref_to_sp):
                            {
                                oDsTmp = new DataSet();
                                CSQLManager.MakeParm(ref oDsTmp, ("GENO_KEY"), CEnumerator.DBManager.DataTypes.Integer, ilPPDID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // If SPECTER_DISPOSITION cannot be read for the main document's
                                // key, the row is marked invalid without a message and skipped.
                                if (omCDBManager.GetFieldValue("DP_LEVEL_DOC", "SPECTER_DISPOSITION", ref ilStatus, oDsTmp) != CEnumerator.ReturnCode.Success)
                                {
                                    blIsValid = false;
                                    continue;
                                }

                                // A main document whose disposition is none cannot take a
                                // ref_to_sp association; this adds message 68 but checking of the
                                // row continues.
                                if (ilStatus == (Int32)CEnumerator.Document.SpecterDisposition.none)//Main design document is not a specter so it shouldn't have this type of association
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 68), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                                    blIsValid = false;
                                }

                                // ToUpper makes ".pdf" and ".Pdf" pass as PDF. A
                                // SpecterOrganization row already got message 182 from the
                                // rejected-type list; if it is also not a PDF, message 495 is
                                // added and validation stops.
                                if (!(slFileType.ToUpper() == ".PDF") && ilDisposition == (Int32)CEnumerator.Document.DocumentType.SpecterOrganization)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 495), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                                    return slReturn;
                                }

                                Int32 ilSpecterLimit = 0;
                                // The limit is read from CONFIG_DOC with no filter. A failed read
                                // stops validation with message 258.
                                if (omCDBManager.GetFieldValue("CONFIG_DOC", "SPECTER_COUNT", ref ilSpecterLimit, null) != CEnumerator.ReturnCode.Success)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                                    return slReturn;
                                }

                                //See if we can attach more or if the specters are above the limit
                                omLstArgs = new List<string>();
                                omLstArgs.Add(ilDocId.ToString());
                                omLstArgs.Add(((Int32)CEnumerator.Document.Association.ref_to_sp).ToString());
                                // Stored query 238 returns the number of ref_to_sp associations
                                // already on this document, read from the first row's
                                // SPECTER_COUNT column. If that value does not parse, TryParse
                                // gives 0.
                                sSql = CSQLManager.GetSQL(CEnumerator.Modules.BL_Document, 238, omLstArgs);
                                oDsTmp = new DataSet();
                                oDsTmp = omCDBManager.GetData(sSql, false);

                                // This counts every ref_to_sp row in the request, not just the
                                // current one, so the limit is checked against the whole batch. It
                                // runs once per ref_to_sp row, so an over-limit batch adds message
                                // 213 once for each such row.
                                DataRow[] specterAssoExcelRole = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Select("ASSO_TYPE = " + ((Int32)CEnumerator.Document.Association.ref_to_sp).ToString());

                                // A limit of 0 turns the check off. For example, with a limit of
                                // 3, 2 existing associations and 2 requested rows, 2 + 2 = 4 is
                                // above 3, so message 213 reports the limit of 3.
                                if (ilSpecterLimit != 0 && oDsTmp != null && oDsTmp.Tables.Count > 0 && oDsTmp.Tables[0].Rows.Count > 0)
                                {
                                    ilSpecterCount = -1;
                                    Int32.TryParse(oDsTmp.Tables[0].Rows[0]["SPECTER_COUNT"].ToString(), out ilSpecterCount);
                                    if (specterAssoExcelRole != null && specterAssoExcelRole.Length > 0 && (ilSpecterCount + specterAssoExcelRole.Length) > ilSpecterLimit)//If specter association type AND current associations + specters are over the limmit
                                    {
                                        omLstArgs = new List<string>();
                                        omLstArgs.Add(ilSpecterLimit.ToString());
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 213, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);//current limit of ___ has been reached
                                        blIsValid = false;
                                    }
                                }

                                // Only the exact text "1" counts as auto-attach. Stored query 132,
                                // built from the document id, revision and version, returns a
                                // value in its first cell. A nonzero value blocks the auto-attach
                                // with message 158.
                                if (oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["AUTO_ATTACH"].ToString().Equals("1"))
                                {

                                    omLstArgs = new List<string>();
                                    omLstArgs.Add(ilDocId.ToString());
                                    omLstArgs.Add(ilIntRevNo.ToString());
                                    omLstArgs.Add(ilVerNo.ToString());

                                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.BL_Document, 132, omLstArgs);
                                    oDsTmp = new DataSet();
                                    oDsTmp = omCDBManager.GetData(sSql, false);

                                    if (oDsTmp != null && oDsTmp.Tables.Count > 0 && oDsTmp.Tables[0].Rows.Count > 0)
                                    {
                                        Int32.TryParse(oDsTmp.Tables[0].Rows[0][0].ToString(), out ilAssoTyp);
                                        if (ilAssoTyp != 0)//Can't auto attach if there is already a true specter master association
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 158), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                                            blIsValid = false;
                                        }
                                    }

                                    // Auto-attach rows skip the per-row security check below, so
                                    // slSecurity is not chosen for them.
                                    blIsProcessing = true;
                                }
                                else
                                {
                                    oDsTmp2 = new DataSet();
                                    CSQLManager.MakeParm(ref oDsTmp2, ("IDOC_ID"), CEnumerator.DBManager.DataTypes.Integer, ilDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oDsTmp2, ("INT_REV_NO"), CEnumerator.DBManager.DataTypes.Integer, ilIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    // Manually added specters choose their right from the main
                                    // document's DOC_STATUS in DOC_INFO. A failed read marks the
                                    // row invalid and skips it without a message.
                                    if (omCDBManager.GetFieldValue("DOC_INFO", "DOC_STATUS", ref ilStatus, oDsTmp2) != CEnumerator.ReturnCode.Success)
                                    {
                                        blIsValid = false;
                                        continue;
                                    }
                                    // The login name is upper-cased before comparing, so "admin"
                                    // and "Admin" also count as ADMIN. For example, a released
                                    // document edited by any other login needs AddSpecterManually,
                                    // while ADMIN, or any login on an unreleased document, needs
                                    // AddSpecterManuallyNotReleased.
                                    if (ilStatus == (int)CEnumerator.Document.DocumentStatus.released && !moBaton.msLoginName.ToUpper().Equals("ADMIN"))
                                    {
                                        slSecurity = CEnumerator.Document.Security.AddSpecterManually;
                                    }
                                    else
                                    {
                                        slSecurity = CEnumerator.Document.Security.AddSpecterManuallyNotReleased;
                                    }
                                }
                                break;
                            }
                        case ((Int32)CEnumerator.Document.Association.derived_from):
                            {
                                if (bIsPreProcessValidation == false)//Preporcess will send these with empty id which will be updated before calling add asso docs
                                {
                                    Int32.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["FILE_ID"].ToString(), out ilFileId);//file_id is not required in some assos
                                    // Outside preprocessing, the derived_from file must exist.
                                    // Otherwise message 87 is added with the derived-from label
                                    // and the row is skipped.
                                    if (!IsFileExists(ilFileId))
                                    {
                                        omLstArgsAlt = new List<string>();
                                        omLstArgsAlt.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 333));//derived from
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 87, omLstArgsAlt), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                                        blIsValid = false;
                                        continue;
                                    }
                                }
                                // The setting is read from SYS_CONFIG with no filter. A failed
                                // read adds message 482 and skips the row.
                                if (omCDBManager.GetFieldValue("SYS_CONFIG", "ALLOW_MULTIPLE_SQUAD_CHECK", ref ilAllowMultipleSquadCheck, null) != CEnumerator.ReturnCode.Success)
                                {
                                    omLstArgsAlt = new List<string>();
                                    omLstArgsAlt.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 333));//derived from
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 482, omLstArgsAlt), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                                    blIsValid = false;
                                    continue;
                                }

                                if (ilAllowMultipleSquadCheck == 0)//0=not allowed, 1=allowed, multi squad check will ignore repeat rows in INPUT_DOC_ATTACHMENTS
                                {
                                    oDsTmp = new DataSet();
                                    CSQLManager.MakeParm(ref oDsTmp, "LINK_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((Int32)CEnumerator.Objects.Document).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oDsTmp, "LINK_OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, ilDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oDsTmp, "ASSOCIATION_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((Int32)CEnumerator.Document.Association.derived_from).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oDsTmp, "LINK_OBJECT_INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer, ilIntRevNo.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    // ilAssoType is reused to hold the count of stored
                                    // derived_from associations for this document and revision.
                                    // This only affects the current row, because the next row
                                    // parses ASSO_TYPE again.
                                    ilAssoType = omCDBManager.GetRowCount("DOC_INFO_ASSO", "DOC_ID_ASSO", oDsTmp);

                                    DataRow[] derivedAssoExcelRole = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Select("ASSO_TYPE = '" + ((Int32)CEnumerator.Document.Association.derived_from).ToString() + "'");

                                    // The stored count plus every derived_from row in the request
                                    // may be at most 1. For example, 0 stored and 1 requested
                                    // passes; 1 stored and 1 requested (2), or 0 stored and 2
                                    // requested, adds message 483 for each derived_from row.
                                    if (derivedAssoExcelRole != null && derivedAssoExcelRole.Length > 0 && ((ilAssoType + derivedAssoExcelRole.Length) > 1))//as assuming 1 rev 0 row, the derived from count should never be above 1, can have 0 or 1
                                    {
                                        omLstArgsAlt = new List<string>();
                                        omLstArgsAlt.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 333));//derived from
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 483, omLstArgsAlt), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                                        blIsValid = false;
                                    }
                                }

                                if (ilFileId < 1)
                                {
                                    Int32.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["FILE_ID"].ToString(), out ilFileId);//file_id is not required in some assos
                                }
                                slSecurity = CEnumerator.Document.Security.AddDerivedDocsAsso;

                                break;
                            }
                        // The sop, reference, manpower and tpr types add no checks of their own
                        // here; each only chooses the right checked after the switch, and sop and
                        // reference share one right.
                        case ((Int32)CEnumerator.Document.Association.sop):
                            {
                                slSecurity = CEnumerator.Document.Security.AddReferenceDocsAsso;//sop gets intercepted before this step to re add as reference
                                break;
                            }
                        case ((Int32)CEnumerator.Document.Association.reference):
                            {
                                slSecurity = CEnumerator.Document.Security.AddReferenceDocsAsso;
                                break;
                            }
                        case ((Int32)CEnumerator.Document.Association.manpower):
                            {
                                slSecurity = CEnumerator.Document.Security.AddAssoDocument;
                                break;
                            }
                        case ((Int32)CEnumerator.Document.Association.tpr):
                            {
                                slSecurity = CEnumerator.Document.Security.AddTprDocsAsso;
                                break;
                            }
                        case ((Int32)CEnumerator.Document.Association.ucpi_artifacts):
                            {
                                if (bIsPreProcessValidation == false)//Preporcess will send these with empty id which will be updated before calling add asso docs
                                {
                                    // Outside preprocessing, the artifact file must exist.
                                    // Otherwise message 87 is added with label 328 and the row is
                                    // skipped.
                                    Int32.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["FILE_ID"].ToString(), out ilFileId);//file_id is not required in some assos
                                    if (!IsFileExists(ilFileId))
                                    {
                                        omLstArgsAlt = new List<string>();
                                        omLstArgsAlt.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 328));
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 87, omLstArgsAlt), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                                        blIsValid = false;
                                        continue;
                                    }
                                }

                                slSecurity = CEnumerator.Document.Security.AddUCPIArtifactsDoc;
                                break;
                            }
                        case ((Int32)CEnumerator.Document.Association.toolpath_attachment):
                            {
                                if (bIsPreProcessValidation == false)//Preporcess will send these with empty id which will be updated before calling add asso docs
                                {
                                    // This is the same existence rule for toolpath attachments,
                                    // using label 1417 in message 87.
                                    Int32.TryParse(oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Rows[ilAttchmentCount]["FILE_ID"].ToString(), out ilFileId);//file_id is not required in some assos
                                    if (!IsFileExists(ilFileId))
                                    {
                                        omLstArgsAlt = new List<string>();
                                        omLstArgsAlt.Add(CMsgManager.GetMessage(CEnumerator.Modules.Labels, 1417));//recipe
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 87, omLstArgsAlt), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
                                        blIsValid = false;
                                        continue;
                                    }
                                }
                                slSecurity = CEnumerator.Document.Security.AddToolpathAttachmentDoc;
                                break;
                            }
                    }
                    // The right chosen in the switch is checked against the main document for the
                    // current login. A denial only clears blIsValid and adds no message here.
                    if (!blIsProcessing)
                    {
                        if (omCSecurity.CheckSecurity(CEnumerator.Objects.Document, ilDocId, slSecurity, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allowed)
                        {
                            blIsValid = false;
                        }
                    }
                }

                //Check all attachments and if all are valid, change return code.
                if (blIsValid)
                {
                    // Success requires that no document-level check, row check or security check
                    // cleared the flag at any point.
                    slReturn = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes message 1 carrying the exception text, including the
                // NucleusException from the input guard and parse or missing-column errors. The
                // result stays Unknown, because Success is only assigned as the last statement of
                // the try block.
                omLstArgs = new List<string>();
                omLstArgs.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL_Document, 1, omLstArgs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null);
            }
            finally
            {
                // This runs on every exit. It records the End trigger and drops the references to
                // the helpers and scratch data sets.
                woDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                woDiag = null;
                omCDBManager = null;
                omCSecurity = null;
                oDsTmp = null;
                omLstArgs = null;
                omLstArgsAlt = null;
            }
            return slReturn;
        }
    }
}
