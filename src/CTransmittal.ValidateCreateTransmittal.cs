/*
 * Validates a request to create a transmittal and returns Success only when every check passes,
 * leaving any problems as messages on moBaton. It first rejects malformed input and calls
 * ValidateDataCreateTransmittal. It then classifies the attached documents as current, old or
 * mixed revisions, stores that class in the caller's INPUT_MAIN row and checks the matching
 * security rights. Custom properties, category rules, the uniqueness of the reference number and
 * its numbering format follow. Most of these checks only clear a shared flag, so later checks
 * still run and add their own messages; a few return Failure at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CTransmittal
    {
        private CEnumerator.ReturnCode ValidateCreateTransmittal(DataSet oDsInput)
        {
            // The diagnostics object records a Start here and an End in the finally block, so both
            // are logged even on an early return.
            CDiagnostics oDiag = new CDiagnostics(ref	moBaton);
            // Starts as Failure, so every early return and the catch path report Failure unless
            // the end of the try is reached with the flag still set.
            CEnumerator.ReturnCode enReturnCode = CEnumerator.ReturnCode.Failure;
            CSecurity oSecurity = null;
            CCustomProperties oCustomProperties = null;
            DataSet odsCustProp = null;
            DataSet odsInputCustProp = null;
            DataSet odsCusProSchema = null;
            DataRow[] odrOldRevisionNo = null;
            DataRow[] odrCurrentRevisionNo = null;
            DataSet odsGetMailingList = null;
            List<string> lsMessageParameters = null;
            List<string> arrsFilter = null;
            string sTransRefNo = string.Empty;
            string sSQL = string.Empty;
            // Despite its name, this flag collects the result of every later check; any failed
            // check clears it.
            bool blnSecurity = true;
            int iTransTypeID = -1;
            // Start at -1 so a value the code never sets is told apart from a real 0.
            int iTransCount = -1;
            int iTransCategory = -1;
            int iOldRevisionCount = -1;
            int iLegacyInd = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The input needs at least three tables and an INPUT_MAIN table with a row,
                // because later steps read INPUT_MAIN.Rows[0] directly.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(intModule: CEnumerator.Modules.DataContentHandling,
                        i: 2), string.Empty, -1, -1, string.Empty, 1);
                    return enReturnCode;
                }

                // A failure in the data check returns at once, so no security or database checks
                // run on data that failed it.
                if (ValidateDataCreateTransmittal(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    return enReturnCode;
                }

                // The DataTableCollection string indexer returns null for a missing table, so this
                // handles both a missing and an empty document table. In that case the request
                // carries no documents and counts as current-revision only.
                if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"] == null ||
                    oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Rows.Count < 1)
                {
                    iOldRevisionCount = 0;
                }
                else if (oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"] != null ||
                    oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].Rows.Count > 0)
                {
                    // Splits the document rows by the IS_OLD_REVISION flag, 0 for current
                    // documents and 1 for old ones.
                    odrCurrentRevisionNo = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].
                        Select("IS_OLD_REVISION =" + 0.ToString());

                    odrOldRevisionNo = oDsInput.Tables["INPUT_TRANS_DOC_DETAILS_ADD"].
                     Select("IS_OLD_REVISION =" + 1.ToString());
                }

                // Encodes the mix as 2 for old and current together, 1 for old only and 0 for
                // current only. For example, two rows flagged 1 and one flagged 0 give 2. If
                // document rows exist but none is flagged 0 or 1, the value stays -1 and no
                // security branch below matches.
                if (((odrOldRevisionNo != null && odrOldRevisionNo.Length > 0) && (odrCurrentRevisionNo != null && odrCurrentRevisionNo.Length > 0)))
                {
                    iOldRevisionCount = 2;
                }
                else if ((odrOldRevisionNo != null && odrOldRevisionNo.Length > 0) && (odrCurrentRevisionNo == null || odrCurrentRevisionNo.Length <= 0))
                {
                    iOldRevisionCount = 1;
                }
                else if ((odrOldRevisionNo == null || odrOldRevisionNo.Length <= 0) && (odrCurrentRevisionNo != null && odrCurrentRevisionNo.Length > 0))
                {
                    iOldRevisionCount = 0;
                }

                // Adds the column to the caller's table if it is absent. The value written next is
                // therefore visible to whatever uses oDsInput after this method.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TRANSMIT_OLD_REVISION"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("TRANSMIT_OLD_REVISION", typeof(int));
                }

                oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANSMIT_OLD_REVISION"] = iOldRevisionCount;

                oSecurity = new CSecurity(ref moBaton);

                // Current documents need the ProcessTransmittal right and old documents need
                // SetTransmittalRevisionForOldDocuments. A mixed request must hold both rights, so
                // either refusal clears the flag.
                if (iOldRevisionCount == 0)
                {
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.Transmittal, (int)CEnumerator.Objects.Transmittal,
                        CEnumerator.Transmittal.Security.ProcessTransmittal, moBaton.msLoginName) !=
                        CEnumerator.SecurityAccess.Allow)
                    {
                        blnSecurity = false;
                    }
                }
                else if (iOldRevisionCount == 1)
                {
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.Transmittal,
                        (int)CEnumerator.Objects.Transmittal,
                        CEnumerator.Transmittal.Security.SetTransmittalRevisionForOldDocuments, moBaton.msLoginName)
                        != CEnumerator.SecurityAccess.Allow)
                    {
                        blnSecurity = false;
                    }
                }
                else if (iOldRevisionCount == 2)
                {
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.Transmittal, (int)CEnumerator.Objects.Transmittal,
                        CEnumerator.Transmittal.Security.ProcessTransmittal, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                    {
                        blnSecurity = false;
                    }
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.Transmittal, (int)CEnumerator.Objects.Transmittal,
                        CEnumerator.Transmittal.Security.SetTransmittalRevisionForOldDocuments, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                    {
                        blnSecurity = false;
                    }
                }

                // Failures from the property check clear the flag but do not stop validation.
                if (ValidateTransmittalProperties(oDsInput) == CEnumerator.ReturnCode.Failure)
                {
                    blnSecurity = false;
                }

                // int.TryParse sets the output to 0 when parsing fails, so an empty or non-numeric
                // category compares as 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_CATEGORY"].ToString(), out iTransCategory);

                // Without an IS_LEGACY column, or with a value that cannot be parsed, the
                // indicator is 0 and the request is treated as non-legacy.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_LEGACY"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_LEGACY"].ToString(), out iLegacyInd);
                }

                // For non-legacy requests that include old revisions, the category must be Submit;
                // otherwise message 84 is added. Legacy requests skip this rule.
                if (iLegacyInd == 0)
                {
                    if (iOldRevisionCount == 1 || iOldRevisionCount == 2)
                    {
                        if (iTransCategory != (int)CEnumerator.Transmittal.Type.Submit)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(intModule: CEnumerator.Modules.DataContentHandling,
                                i: 84), string.Empty, -1, -1, string.Empty, 1);
                            blnSecurity = false;
                        }
                    }
                }

                // If the input carries custom property rows for the transmittal type, those values
                // are checked. Otherwise the stored definitions for the type are checked for
                // mandatory properties.
                if (oDsInput.Tables.Contains("TRANS_CUSTOM_PROPERTY") && oDsInput.Tables["TRANS_CUSTOM_PROPERTY"] != null &&
                    oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].Rows.Count > 0 &&
                    oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].AsEnumerable().Any(row => ((int)CEnumerator.Objects.TransmittalType) == row.Field<int>("OBJECT_TYPE")))
                {
                    oCustomProperties = new CCustomProperties(ref moBaton);
                    odsCustProp = new DataSet();
                    odsInputCustProp = new DataSet();

                    // The type id is taken from the first transmittal-type custom property row. Only
                    // rows with that OBJECT_ID are validated, and rows for other ids are ignored.
                    int.TryParse(oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].AsEnumerable().First(row => row.Field<int>("OBJECT_TYPE") ==
                        ((int)CEnumerator.Objects.TransmittalType))["OBJECT_ID"].ToString(), out iTransTypeID);

                    // Fetches the empty input schema used by the custom property save path. Its
                    // INPUT_MAIN and INPUT_PROPERTIES tables are filled below.
                    odsCustProp = oCustomProperties.GetSchemaSaveCustomProperties();

                    if (odsCustProp == null || odsCustProp.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(intModule: CEnumerator.Modules.CustomProperties,
                        i: 2), string.Empty, -1, -1, string.Empty, 1);
                        blnSecurity = false;
                    }

                    // CopyToDataTable builds a new table from the rows that match, and Merge adds
                    // it as the only table of the empty set. That is why it is read back as
                    // Tables[0].
                    odsInputCustProp.Merge(
                      oDsInput.Tables["TRANS_CUSTOM_PROPERTY"].AsEnumerable().Where(row => row.Field<int>("OBJECT_TYPE") ==
                      ((int)CEnumerator.Objects.TransmittalType) && row.Field<int>("OBJECT_ID") == iTransTypeID).CopyToDataTable());

                    DataRow oDr = null;
                    // Builds the single header row that names the object being validated: the
                    // transmittal type with revision number 0, under the request's PROCESS_ID.
                    oDr = odsCustProp.Tables["INPUT_MAIN"].NewRow();
                    oDr["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"];
                    oDr["OBJECT_ID"] = iTransTypeID;
                    oDr["OBJECT_TYPE"] = (int)CEnumerator.Objects.TransmittalType;
                    oDr["OBJECT_REV_NO"] = 0;
                    odsCustProp.Tables["INPUT_MAIN"].Rows.Add(oDr);

                    // ToTable(false, ...) keeps only the four listed columns and does not remove
                    // duplicate rows before they are merged into INPUT_PROPERTIES.
                    odsCustProp.Tables["INPUT_PROPERTIES"].Merge(
                        new DataView(odsInputCustProp.Tables[0]).ToTable(false, "PROCESS_ID", "CHAR_FIELD", "CHAR_VALUE", "LOV_ID"));

                    // Marks every row in the built set as Unchanged before it is handed to the
                    // validator.
                    odsCustProp.AcceptChanges();

                    // On failure, the validator's PROCESS_DETAILS are carried back into the
                    // caller's input. They are merged into an existing table, or else added as a
                    // copy, since a DataTable can belong to only one DataSet at a time.
                    if (oCustomProperties.ValidateSaveCustomProperties(ref odsCustProp) == CEnumerator.ReturnCode.Failure)
                    {
                        blnSecurity = false;

                        if (odsCustProp.Tables.Contains("PROCESS_DETAILS") && oDsInput.Tables.Contains("PROCESS_DETAILS"))
                        {
                            oDsInput.Tables["PROCESS_DETAILS"].Merge(odsCustProp.Tables["PROCESS_DETAILS"]);
                        }
                        else if (odsCustProp.Tables.Contains("PROCESS_DETAILS") && !oDsInput.Tables.Contains("PROCESS_DETAILS"))
                        {
                            oDsInput.Tables.Add(odsCustProp.Tables["PROCESS_DETAILS"].Copy());
                        }
                    }
                }
                else
                {
                    CDBManager oDbManager = new CDBManager(ref moBaton);
                    odsGetMailingList = new DataSet();
                    // Resolves the numeric type id from TRANSMITTAL_TYPE_MSTR by matching
                    // TRANS_CODE against the request's TRANS_TYPE_CODE.
                    CSQLManager.MakeParm(ref odsGetMailingList, "TRANS_CODE", CEnumerator.DBManager.DataTypes.Varchar,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_TYPE_CODE"].ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                    oDbManager.GetFieldValue("TRANSMITTAL_TYPE_MSTR", "TRANS_TYPE_ID", ref iTransTypeID, odsGetMailingList);

                    arrsFilter = new List<string>();
                    arrsFilter.Add(((int)CEnumerator.Objects.TransmittalType).ToString());
                    arrsFilter.Add(iTransTypeID.ToString());
                    // Loads the custom properties defined for this type, keeping only the
                    // FIELD_NAME and CHAR_NAME fields. The mandatory check runs only when at least
                    // one definition exists.
                    odsCustProp = oDbManager.GetData(CSQLManager.FilterFields(
                        CSQLManager.GetSQL(CEnumerator.Modules.CustomProperties, CEnumerator.CustomProperties.GetObjectCustomPropertyList, arrsFilter),
                        "FIELD_NAME,CHAR_NAME"), false);

                    if (odsCustProp != null && odsCustProp.Tables.Count > 0 && odsCustProp.Tables[0].Rows.Count > 0)
                    {
                        oCustomProperties = new CCustomProperties(ref moBaton);
                        // Checks revision 0 of the transmittal type. Any result other than Success
                        // adds message 81 and clears the flag.
                        if (oCustomProperties.CheckMandatoryCustomProperties(iTransTypeID, 0, CEnumerator.Objects.TransmittalType) !=
                            CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(intModule: CEnumerator.Modules.CustomProperties,
                                    i: 81), string.Empty, -1, -1, string.Empty, 1);
                            blnSecurity = false;
                        }
                    }
                }

                sTransRefNo = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TRANS_REF_NO"].ToString();

                // Query parameters in order: the literal "0", then the reference number from
                // INPUT_MAIN.
                arrsFilter = new List<string>();
                arrsFilter.Add("0");
                arrsFilter.Add(sTransRefNo);


                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DataContentHandling, CEnumerator.DataContentHandling.GetTransmittalCount, arrsFilter);

                odsCusProSchema = new DataSet();
                CDBManager oDb = new CDBManager(ref moBaton);
                odsCusProSchema = oDb.GetData(sSQL, false);

                // A missing or empty result means the count cannot be known, so this returns
                // Failure at once with message 90.
                if (odsCusProSchema == null || odsCusProSchema.Tables.Count < 1 || odsCusProSchema.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(intModule: CEnumerator.Modules.DataContentHandling,
                        i: 90), string.Empty, -1, -1, string.Empty, 1);

                    return enReturnCode;
                }
                int.TryParse(odsCusProSchema.Tables[0].Rows[0]["TRANS_COUNT"].ToString(), out iTransCount);

                // A positive TRANS_COUNT adds message 22 and clears the flag, but the number
                // format is still checked.
                if (iTransCount > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(intModule: CEnumerator.Modules.DataContentHandling,
                        i: 22), string.Empty, -1, -1, string.Empty, 1);

                    blnSecurity = false;
                }

                CNumberGenerator oTransmitGenerator = new CNumberGenerator(ref moBaton);
                // The reference number must also pass the transmittal numbering format check. A
                // failure here returns at once.
                if (oTransmitGenerator.ValidateGeneratedNumber(sTransRefNo, (int)CEnumerator.NumberingFormat.Transmittal) !=
                    CEnumerator.ReturnCode.Success)
                {
                    blnSecurity = false;
                    return enReturnCode;
                }

                // Reached only after every check has run; Success requires that none of them
                // cleared the flag.
                if (blnSecurity)
                {
                    enReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // Any exception is turned into message 1, with the exception text as its
                // parameter, and the method returns the initial Failure.
                lsMessageParameters = new List<string>();
                lsMessageParameters.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(intModule: CEnumerator.Modules.DataContentHandling,
                        i: 1, lsMessageParameters), string.Empty, -1, -1, string.Empty, 1);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oSecurity = null;
                oCustomProperties = null;
                odsCustProp = null;
                odsInputCustProp = null;
                odsGetMailingList = null;
                lsMessageParameters = null;
                arrsFilter = null;
            }

            return enReturnCode;
        }
    }
}
