/*
 * Two private helpers of the change-management class. GetNextId reserves a block of identifiers by
 * running a configured SQL statement against a counter in the CONFIG_CR table, then prefixes the
 * result with the server's NATIVE_SERVER_ID. ValidateDataCreateCR checks that a DataSet used to
 * create a change carries enough tables and the required columns. Both share the moBaton context
 * through their diagnostics, database and tool helpers, and both log an ENTRY diagnosis at the
 * start and an EXIT diagnosis in their finally block. GetNextId lets every failure escape as an
 * exception, while ValidateDataCreateCR turns exceptions into messages on moBaton and returns a
 * return code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        /// <summary>
        /// To get new identifier
        /// </summary>
        private int GetNextId(CEnumerator.ChangeProposal.Identifiers eIdentifierType, int iIdentifierCount = 1)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            string sSQL = string.Empty;
            string sKeyString = string.Empty;
            string sConfigTableName = string.Empty;
            List<string> asModifiers = null;
            DataTable odtTableNextId = null;
            int iNextId = -1;
            int iLastUsedId = -1;
            int iIdForIdentifier = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY); //after initializations

                CDBManager oDBM = new CDBManager(ref moBaton);

                // A count of zero or less is raised to 1, so the SQL increment and the later
                // subtraction never use a non-positive count.
                if (iIdentifierCount <= 0) { iIdentifierCount = 1; }
                sConfigTableName = "CONFIG_CR";
                // If the identifier type matches none of these branches, sKeyString stays empty
                // and is still passed to the SQL as the key.
                if (eIdentifierType == CEnumerator.ChangeProposal.Identifiers.CHANGE_PROPOSAL)
                {
                    sKeyString = "NEXT_CR_ID";
                }
                else if (eIdentifierType == CEnumerator.ChangeProposal.Identifiers.CHANGE_REQUEST)
                {
                    sKeyString = "NEXT_REQUEST_ID";
                }
                else if (eIdentifierType == CEnumerator.ChangeProposal.Identifiers.CHANGE_REQUEST_OBJECT)
                {
                    sKeyString = "NEXT_CR_OBJ_ID";
                }
                else if (eIdentifierType == CEnumerator.ChangeProposal.Identifiers.CHANGE_REQUEST_COMMENT)
                {
                    sKeyString = "NEXT_COMMENT_ID";
                }
                asModifiers = new List<string>();
                asModifiers.Add(sConfigTableName);
                asModifiers.Add(sKeyString);
                asModifiers.Add(iIdentifierCount.ToString()); // the increment by how much we want to update it. that is also the same no.of ids asked for...

                // Statement 1035 is built from the three modifiers in order: table, key and count.
                // Its result is read from the first column of the first row.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.C_CHANGE_MANAGEMENT, 1035, asModifiers);

                odtTableNextId = new DataTable();

                if (oDBM.SQLOutOfTrans(sSQL, ref odtTableNextId) != CEnumerator.ReturnCode.DB_SUCCESS)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.C_CHANGE_MANAGEMENT, 26));
                }
                else
                {
                    if (odtTableNextId != null && odtTableNextId.Rows.Count > 0)
                    {
                        // If the value does not parse, TryParse sets iNextId to 0 rather than
                        // throwing.
                        Int32.TryParse(odtTableNextId.Rows[0][0].ToString(), out iNextId);
                    }
                    else
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.C_CHANGE_MANAGEMENT, 32));
                    }
                }

                // From NEXT ID We are looking for change request id, so now it is incremented by 1 for the ids we asked for, NOW lets make it the last id used,for class usage
                iNextId = iNextId - iIdentifierCount;

                //Get Site Code from Config Table
                if ((int)oDBM.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iLastUsedId) == -1 || iLastUsedId <= 0)
                {
                    // Thrown when the lookup returns -1 or the NATIVE_SERVER_ID read into
                    // iLastUsedId is zero or negative.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.C_CHANGE_MANAGEMENT, 41));
                }
                // The id is the server id, a literal "0", then the adjusted counter joined as
                // text. For example, server id 12 with a counter read of 348 and a count of 3
                // gives 345, then "120345", then 120345. Text beyond the int range, or a negative
                // counter such as "120-5", fails to parse and leaves 0.
                Int32.TryParse((iLastUsedId.ToString() + "0" + iNextId.ToString()), out iIdForIdentifier);
                // This catches the 0 left by a failed parse, so overflowing or malformed ids
                // surface as message 200 instead of being returned.
                if (iIdForIdentifier < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.C_CHANGE_MANAGEMENT, 200));
                }

            }
            finally
            {
                // Runs on success and on every throw. Exceptions are not caught here and propagate
                // to the caller after the EXIT diagnosis is logged.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT); //at end
                oDiagnostics = null;
                sSQL = null;
                asModifiers = null;
                odtTableNextId = null;
            }
            return iIdForIdentifier;
        }

        /// <summary>
        /// To be used for creating CR
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCreateCR(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as failed and only becomes SCS_SUCCESS when all three table checks pass, so
            // any early throw still reports failure.
            CEnumerator.ReturnCode eReturnValue = CEnumerator.ReturnCode.VALIDATION_FAILED;
            string sTableName = string.Empty;
            string sValidateColumns = string.Empty;
            string sNotNullColumns = string.Empty;
            List<CMessage> omessages = null;
            List<string> asMessageParameters = null;
            bool bValidateMain = false;
            bool bValidateObjects = false;
            bool bValidateRequests = false;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY); //after initializations

                //validate input data. 
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.GLOBAL, 2));
                }

                // At least four tables are required, although only three are checked by name
                // below.
                if (oDsInput.Tables.Count < 4)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.C_CHANGE_MANAGEMENT, 36));
                }

                omessages = new List<CMessage>();
                CTools oTools = new CTools(ref moBaton);

                //validate CR + TEST OBJECTS
                sTableName = "INPUT_MAIN";
                sValidateColumns = "PROCESS_ID,CR_REF_NO,CR_MODE,CR_CATEGORY,REMARKS";
                sNotNullColumns = "PROCESS_ID,CR_REF_NO,CR_CATEGORY";

                //validate input for main table
                bValidateMain = oTools.ValidateInputDataTable(CEnumerator.Modules.GLOBAL, ref omessages, ref oDsInput, sTableName, sValidateColumns, sNotNullColumns);

                //validate input for CR objects
                sTableName = "INPUT_CR_OBJECTS";
                sValidateColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,INT_REV_NO,NEXT_USER_REV_NO_VALUE,NEXT_USER_REV_NO_INDEX,NEXT_LCS_CODE,NEXT_REV_NO_INDEX,IS_LCS_USER_REV_NO_OVERRIDEN,NEXT_LCS_REV_SERIES_ID";
                sNotNullColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,INT_REV_NO";

                // Each table is validated by a separate call, so messages for every table are
                // collected even when an earlier table already failed.
                bValidateObjects = oTools.ValidateInputDataTable(CEnumerator.Modules.GLOBAL, ref omessages, ref oDsInput, sTableName, sValidateColumns, sNotNullColumns);

                //validate input for Requests
                sTableName = "INPUT_CR_REQUESTS";
                sValidateColumns = "PROCESS_ID,OBJECT_ID,OBJECT_TYPE,CHANGE_DESCRIPTION,REASON_FOR_CHANGE,CAUSE_CODE,PRIORITY,REQUEST_REMARKS";
                sNotNullColumns = "PROCESS_ID,CHANGE_DESCRIPTION,OBJECT_TYPE,OBJECT_ID";

                bValidateRequests = oTools.ValidateInputDataTable(CEnumerator.Modules.GLOBAL, ref omessages, ref oDsInput, sTableName, sValidateColumns, sNotNullColumns);

                // Success needs all three results. A ValidateInputDataTable call returning false
                // does not throw; its details arrive only through omessages.
                if (bValidateMain && bValidateObjects && bValidateRequests)
                {
                    eReturnValue = CEnumerator.ReturnCode.SCS_SUCCESS;
                }
            }

            catch (Exception oGenEx)
            {
                // Exceptions such as a null DataSet or too few tables are not rethrown. They are
                // wrapped in a MAIN_EXCEPTION message that carries the original text as its
                // parameter.
                eReturnValue = CEnumerator.ReturnCode.VALIDATION_FAILED;
                asMessageParameters = new List<string>();
                asMessageParameters.Add(oGenEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DATA_VALIDATION, (int)CMessageBank.CDataValidation.MAIN_EXCEPTION, asMessageParameters));
            }
            finally
            {
                // Collected column messages are appended in finally, so they reach moBaton even
                // when an exception cut validation short. They are appended after any
                // MAIN_EXCEPTION message.
                if (omessages != null && omessages.Count > 0)
                {
                    moBaton.Messages.AddRange(omessages);
                }

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT); //at end
                oDiagnostics = null;

                sTableName = null;
                sValidateColumns = null;
                sNotNullColumns = null;

                omessages = null;
                asMessageParameters = null;
            }
            return eReturnValue;
        }
    }//end of class
}//end of namespace
