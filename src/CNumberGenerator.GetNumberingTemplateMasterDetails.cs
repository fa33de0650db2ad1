/*
 * Maintains number-generator list values and reads numbering templates for the partial
 * CNumberGenerator class. ManageLOV picks a create, update or remove method by operation. The
 * update path runs UpdateLOV, which calls ValidateUpdateLOV, which calls ValidateDataUpdateLOV
 * before its own database checks; only after all of that are the update statement built and
 * executed. GetSchemaManageLOV chooses a schema builder in the same way. The template reads build
 * lists of named queries for a single CDBManager.GetData call, and GetPredefinedNumber reads one
 * field. Every method passes the shared moBaton field to its helpers, adds user messages to it,
 * and catches its own exceptions rather than letting them escape.
 */
namespace PelvaNix
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using Wrench_MessageBank;
    using Wrench_SQLBank;
    using Wrench_Shared;
    using Wrench_Utilities;
    using static Wrench_Shared.CEnumerator.Masters;
    using static Wrench_Shared.CEnumerator;
    using DataContract = Wrench_DataContract;
    using Security = Wrench_Shared.CEnumerator.Masters.Security;

    /// <summary>
    ///  All operations performed on Number Generator
    /// </summary>
    public partial class CNumberGenerator
    {
        /// <summary>
        /// The explicit int values fix each member's number, so reordering or inserting members
        /// does not change the numbers already in use.
        /// </summary>
        public enum NumberGen_ObjectType : int
        {
            DOCUMENT_NUMBER = 0,
            /// <summary>
            /// DOC_NUMBER is a second name for value 0, the same as DOCUMENT_NUMBER. A switch on
            /// this enum therefore cannot have case labels for both names.
            /// </summary>
            DOC_NUMBER = DOCUMENT_NUMBER,
            CLIENT_DOC_NUMBER = 1,
            VENDOR_DOC_NUMBER = 2,
            PROJECT = 3,
            TRANSMITTAL = 4,
            MOM = 5,
            CHANGEREQUEST=6,
            CHANGENOTE=7,
            PART = 8,

        }

        /// <summary>
        /// A single mutex is shared by all instances in the process. It is created unowned (false),
        /// so the first WaitOne on it does not block.
        /// </summary>
        private static readonly Mutex oLock = new Mutex(false);

        /// <summary>
        /// validating LOV while updating
        /// </summary>
        /// <param name="oDsInput">DataSet holding the LOV Input</param>
        /// <returns>Success/Failure</returns>
        private ReturnCode ValidateUpdateLOV(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;
            CDBManager oDBMan = null;
            CTools oTools = null;
            DataSet oDocTypeDs = null;
            DataSet oDs = null;
            List<string> lstMessageParams = null;
            string sSQLQuery = string.Empty;
            int iLength = -1;
            // bSuccess collects the results of the separate checks below, so several failure
            // messages can be reported in one pass. eReturnCode becomes Success only at the end,
            // and only if no check cleared bSuccess.
            bool bSuccess = true;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleEntered);
                // Missing or empty INPUT_MAIN input is thrown as a NucleusException and caught
                // below. The catch turns it into a SYSTEM_ERROR message carrying the exception
                // text, and the result stays Failure.
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                !(oDsInput.Tables.Contains("INPUT_MAIN")) ||
                oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NGENBL,
                        MessageCode.INPUT_DS_EMPTY));
                }
                // The field-level checks run first. If they fail, the method returns at once and
                // none of the database lookups below run.
                if (ValidateDataUpdateLOV(oDsInput) == ReturnCode.Failure) { return eReturnCode; }

                CSecurity securityManager = new CSecurity(ref moBaton);
                // Any access level below FULL on the number generator's system-control right marks
                // the result as failed. The remaining checks still run, so their messages are
                // gathered as well.
                if (securityManager.CheckSecurity(CEnumerator.Objects.NUMBER_GENERATOR,
               44, Security.SYSTEM_CONTROL,
               moBaton.msLoginName) != SecurityAccess.FULL)
                {
                    bSuccess = false;
                }

                // Convert.ToInt32 throws on DBNull or on non-numeric text, and that exception ends
                // up in the catch block as a system error.
                int iNgenListId = Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["NGEN_LIST_ID"]);
                List<string> totalValues = new List<string>();
                totalValues.Add(iNgenListId.ToString());

                // Loads the block definition for this list id, keeping only the listed columns.
                // Its DATA_TYPE and LENGTH values drive the type and length checks further down.
                sSQLQuery = CSQLManager.FilterFields(
                CSQLManager.GetSQL(Modules.NGENBL, (int)SQLQuery.GetSchemaManageLOV, totalValues),
                "BLOCK_TYPE,LENGTH,DATA_TYPE,BLOCK_ID,TEMPLATE_ID,VALUE,DESCRIPTION");


                oDs = new DataSet();
                oDBMan = new CDBManager(ref moBaton);
                oDs = oDBMan.GetData(sSQLQuery);
                // With no definition row the list id is unknown. This is the one check that
                // returns immediately, because the later checks index into oDs.Tables[0].Rows[0].
                if (oDs == null || oDs.Tables.Count < 1
                || oDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NGENBL,
                        MessageCode.NUMBER_GE_INVALID));
                    bSuccess = false;
                    return eReturnCode;
                }

                totalValues = new List<string>();
                // Single quotes are doubled before the value goes into the duplicate-lookup query
                // text; for example, ab'c becomes ab''c. The list id is the second substitution
                // value.
                totalValues.Add(oDsInput.Tables[0].Rows[0]["VALUE"].ToString().Replace("'", "''"));
                totalValues.Add(Convert.ToInt32(oDsInput.Tables[0].Rows[0]["NGEN_LIST_ID"]).ToString());
                sSQLQuery = CSQLManager.GetSQL(Modules.NGENBL,
                (int)SQLQuery.GetSchemaUpdateLOV, totalValues);

                oDocTypeDs = new DataSet();
                oDocTypeDs = oDBMan.GetData(sSQLQuery);


                // If the lookup returns any row, the value already exists for this list, so the
                // update is refused as a duplicate.
                if (oDocTypeDs != null && oDocTypeDs.Tables.Count > 0 && oDocTypeDs.Tables[0].Rows.Count > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NGENBL,
                        MessageCode.NGEN_VALUE_ALREAYDY_EXISTS));
                    bSuccess = false;
                }
                oTools = new CTools(ref moBaton);
                // Only blocks whose DATA_TYPE equals the Number member name, ignoring case, get
                // the numeric test. Other data types accept any text at this step.
                if (oDs.Tables[0].Rows[0]["DATA_TYPE"].ToString().Equals(CEnumerator.NumberGenerator.DataType.Number.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    if (!oTools.IsNumeric(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VALUE"]))
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NGENBL,
                            MessageCode.NGEN_ONLY_INTEGERS));
                        bSuccess = false;


                    }
                }
                // When LENGTH does not parse, TryParse sets iLength to 0, so any non-empty value
                // is then reported as too long. Example: with LENGTH 3, the value 1234 fails and
                // 123 passes.
                int.TryParse(oDs.Tables[0].Rows[0]["LENGTH"].ToString(), out iLength);
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["VALUE"].ToString().Length > iLength)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NGENBL,
                        MessageCode.NGEN_VALUE_TOO_LONG));
                    bSuccess = false;
                }
                if (bSuccess)
                {
                    eReturnCode = ReturnCode.Success;
                }
            }
            catch (Exception oExp)
            {
                // The exception text is passed as the message parameter, so the caller sees the
                // cause in moBaton's messages instead of receiving the exception.
                lstMessageParams = new List<string>();
                lstMessageParams.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NGENBL,
                  MessageCode.SYSTEM_ERROR, lstMessageParams));

            }

            finally
            {
                // This block runs on every exit path, including the early returns inside try, so
                // the entry and exit diagnostics always come in pairs.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleExited);
                oDiag = null;
                oDBMan = null;
                oTools = null;
                oDs = null;
                oDocTypeDs = null;
                lstMessageParams = null;

            }

            return eReturnCode;
        }

        /// <summary>
        /// Update the LOV
        /// </summary>
        /// <param name="oDsInput">DataSet having LOV Updation info</param>
        /// <returns>Success/Failure</returns>
        public ReturnCode UpdateLOV(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;
            DataSet oDs = null;
            List<string> lstMessageParams = null;
            string sSQLQuery = string.Empty;
            string sWhere = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleEntered);
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                !(oDsInput.Tables.Contains("INPUT_MAIN")) ||
                oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.NGENBL,
                        MessageCode.INPUT_DS_EMPTY));
                }
                // On a validation failure the method returns Failure. ValidateUpdateLOV has
                // already added the messages that explain why.
                if (ValidateUpdateLOV(oDsInput) == ReturnCode.Failure) { return eReturnCode; }
                oDs = new DataSet();

                // VALUE and DESCRIPTION are added to oDs as NVarChar equality parameter rows.
                // GetSetStatement then turns these rows, together with the client time zone, into
                // the text passed as the first substitution value of the UpdateLOV query.
                CSQLManager.MakeParm(ref oDs, "VALUE",
                    DBManager.DataTypes.NVarChar, (oDsInput.Tables["INPUT_MAIN"].Rows[0]["VALUE"].ToString()),
                    DBManager.DBOperators.Equals);

                CSQLManager.MakeParm(ref oDs, "DESCRIPTION",
                    DBManager.DataTypes.NVarChar, (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESCRIPTION"].ToString()),
                    DBManager.DBOperators.Equals);
                sWhere = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);
                List<string> totalValues = new List<string>();
                totalValues.Add(sWhere);
                // The list id is the second substitution value and tells the update which list
                // entry to change.
                totalValues.Add(Convert.ToInt32(oDsInput.Tables["INPUT_MAIN"].Rows[0]["NGEN_LIST_ID"]).ToString());

                sSQLQuery = CSQLManager.GetSQL(Modules.NGENBL,
                    (int)SQLQuery.UpdateLOV, totalValues);


                // An empty query text leaves the result at Failure without touching the database.
                // An ExecuteSQL call that does not return Success also leaves Failure.
                if (sSQLQuery.Length > 0)
                {
                    if (new CDBManager(ref moBaton).ExecuteSQL(sSQLQuery) == ReturnCode.Success)
                    {
                        eReturnCode = ReturnCode.Success;
                    }
                }

            }
            catch (Exception oExp)
            {
                lstMessageParams = new List<string>();
                lstMessageParams.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NGENBL,
                  MessageCode.SYSTEM_ERROR, lstMessageParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleExited);
                oDiag = null;
                oDs = null;
                lstMessageParams = null;

            }

            return eReturnCode;
        }

        /// <summary>
        /// Gets the schema for the CRUD of LOV
        /// </summary>
        /// <param name="eLOVOperations">LOV Operation</param>
        /// <param name="roDsSchema">Schema for LOV mapped with operation</param>
        /// <returns>Success/Failure</returns>
        public ReturnCode GetSchemaManageLOV(NumberGenerator.Operations eLOVOperations,
            ref DataSet roDsSchema)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;
            List<string> lstMessageParams = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleEntered);
                // Create, Update and Remove each have their own schema builder. Any other
                // operation adds GET_SCHEMA_FAILED and leaves roDsSchema as the caller passed it.
                switch (eLOVOperations)
                {
                    case NumberGenerator.Operations.Create:
                        roDsSchema = GetSchemaCreateLOV();
                        break;
                    case NumberGenerator.Operations.Update:
                        roDsSchema = GetSchemaUpdateLOV();
                        break;
                    case NumberGenerator.Operations.Remove:
                        roDsSchema = GetSchemaRemoveLOV();
                        break;
                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.LOVBL,
                        MessageCode.GET_SCHEMA_FAILED));
                        break;
                }
                // Success depends only on roDsSchema holding at least one table after the switch.
                // A builder that returns null or a DataSet with no tables gives Failure.
                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                {
                    eReturnCode = ReturnCode.Success;
                }
            }
            catch (Exception oExp)
            {
                lstMessageParams = new List<string>();
                lstMessageParams.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.LOVBL,
                  MessageCode.SYSTEM_ERROR, lstMessageParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleExited);
                oDiag = null;
                lstMessageParams = null;

            }

            return eReturnCode;
        }

        /// <summary>
        /// Facade for LOV CRUD
        /// </summary>
        /// <param name="eLOVOperations">LOV Operation</param>
        /// <param name="oDsInput">Input Ds</param>
        /// <returns>Success/Failure</returns>
        public ReturnCode ManageLOV(NumberGenerator.Operations eLOVOperations,
            ref DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;
            List<string> lstMessageParams = null;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleEntered);
                // A null input is reported as a message rather than thrown. UpdateLOV checks the
                // input's tables itself.
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.LOVBL,
                        MessageCode.INPUT_DS_IS_NULL));
                    return eReturnCode;
                }

                // The result is whatever the chosen operation method returns. An unknown operation
                // adds MANAGE_FAILED and the result stays Failure.
                switch (eLOVOperations)
                {
                    case NumberGenerator.Operations.Create:
                        eReturnCode = CreateLOV(oDsInput);
                        break;
                    case NumberGenerator.Operations.Update:
                        eReturnCode = UpdateLOV(oDsInput);
                        break;
                    case NumberGenerator.Operations.Remove:
                        eReturnCode = RemoveLOV(oDsInput);
                        break;
                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.LOVBL,
                        MessageCode.MANAGE_FAILED));
                        break;
                }

            }
            catch (Exception oExp)
            {
                lstMessageParams = new List<string>();
                lstMessageParams.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.LOVBL,
                  MessageCode.SYSTEM_ERROR, lstMessageParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleExited);
                oDiag = null;
                lstMessageParams = null;

            }

            return eReturnCode;
        }

        /// <summary>       
        /// Gets all the Numbering Templates that are available in the Master Template
        /// </summary>
        /// <param name="oDataRequest">Filter criteria on an object type</param>
        /// <returns>Returns DataResponse object in DataContract projects</returns>
        public DataContract.Utilities.DataResponse GetNumberingTemplateMasterList(DataContract.Utilities.DataRequest oDataRequest)
        {
            var oDiag = new CDiagnostics(ref moBaton);
            var oDBMan = new CDBManager(ref moBaton);
            var oCProps = new CCustomProperties(ref moBaton);
            var utility = new CUtility(ref moBaton);
            var oSec = new CSecurity(ref moBaton);
            var oDataResponse = new DataContract.Utilities.DataResponse();
            List<string> totalValues = null;
            List<string> lstMessageParams = null;
            List<DataContract.Utilities.SQLClass> listOfQuery = null;
            string sSQLWhere = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleEntered);
                oDBMan = new CDBManager(ref moBaton);
                // A null request is thrown and then caught below. The caller gets back the
                // response object constructed at the top, and a SYSTEM_ERROR message is added.
                if (oDataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BIZLOGIC, MessageCode.INPUT_DS_EMPTY));
                }

                //Check the Filter Criteria 
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // Make a WHERE Clause from the criteria >>>
                    sSQLWhere = utility.MakeFilterCondition(oDataRequest.filterCriteria);
                    // The filter text is wrapped so it can follow other conditions; for example,
                    // criteria producing STATUS = 1 become " AND ( STATUS = 1 )". With no criteria
                    // an empty string is substituted and the list is not filtered.
                    if (sSQLWhere.Length > 0)
                    {
                        sSQLWhere = " AND " + "( " + sSQLWhere + " )";
                    }
                    // Make a WHERE Clause from the criteria <<<
                }

                listOfQuery = new List<DataContract.Utilities.SQLClass>();

                totalValues = new List<string>();
                totalValues.Add(sSQLWhere);

                // Only one named query is sent, so the response carries a single table named after
                // TablesInDataSet.TemplateList.
                listOfQuery.Add(new DataContract.Utilities.SQLClass
                {
                    TableName = TablesInDataSet.TemplateList.ToString(),
                    Query = CSQLManager.GetSQL(Modules.NGENBL,
                   (int)SQLQuery.GetNumberingTemplateMasterList, totalValues)
                });
                oDataResponse = oDBMan.GetData(listOfQuery);

                // ProcessStatus is set to 1 only when GetData returns without throwing. After an
                // exception the status is left as it was.
                moBaton.Messages.ProcessStatus = 1;//Success
            }
            catch (Exception oExp)
            {
                lstMessageParams = new List<string>();
                lstMessageParams.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SECURITYBL,
                  MessageCode.SYSTEM_ERROR, lstMessageParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleExited);
                oDiag = null;
                totalValues = null;
                lstMessageParams = null;
                utility = null;
            }
            return oDataResponse;
        }

        /// <summary>       
        /// Gets the details of all the component block of a specific template in the Master Template
        /// </summary>
        /// <param name="oDataRequest">Filter criteria on an object type</param>
        /// <returns>Returns DataResponse object in DataContract projects</returns>
        public DataContract.Utilities.DataResponse GetNumberingTemplateMasterDetails(DataContract.Utilities.DataRequest oDataRequest)
        {
            var oDiag = new CDiagnostics(ref moBaton);
            var oDBMan = new CDBManager(ref moBaton);
            var oCProps = new CCustomProperties(ref moBaton);
            var utility = new CUtility(ref moBaton);
            var oSec = new CSecurity(ref moBaton);
            var oDataResponse = new DataContract.Utilities.DataResponse();
            List<string> totalValues = null;
            List<string> lstMessageParams = null;
            List<DataContract.Utilities.SQLClass> listOfQuery = null;
            int iTemplateId = -1;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleEntered);
                oDBMan = new CDBManager(ref moBaton);
                if (oDataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.BIZLOGIC, MessageCode.INPUT_DS_EMPTY));
                }

                // If several TEMPLATE_ID properties are given, the last non-empty one wins. If
                // none is given, the id stays -1 and the queries run with -1. A non-numeric value
                // makes Convert.ToInt32 throw, which is reported through the catch block.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY) == NGenResultsDictionaryKW.TEMPLATE_ID.ToString() &&
                            Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                        {
                            iTemplateId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }

                    }
                }
                listOfQuery = new List<DataContract.Utilities.SQLClass>();

                totalValues = new List<string>();
                // The same single-value list feeds all three queries. As a result, the template
                // header, its blocks and its block links are fetched for one id in one GetData
                // call, each into its own named table.
                totalValues.Add(iTemplateId.ToString());

                listOfQuery.Add(new DataContract.Utilities.SQLClass
                {
                    TableName = TablesInDataSet.TemplateMaster.ToString(),
                    Query = CSQLManager.GetSQL(Modules.NGENBL,
                   (int)SQLQuery.GetNumberingTemplateMasterDetails, totalValues)
                });
                listOfQuery.Add(new DataContract.Utilities.SQLClass
                {
                    TableName = TablesInDataSet.BlockDetails.ToString(),
                    Query = CSQLManager.GetSQL(Modules.NGENBL,
                   (int)SQLQuery.GetNumberingTemplateMasterBlockDetails, totalValues)
                });
                listOfQuery.Add(new DataContract.Utilities.SQLClass
                {
                    TableName = TablesInDataSet.BlockLinks.ToString(),
                    Query = CSQLManager.GetSQL(Modules.NGENBL,
                   (int)SQLQuery.GetNumberingTemplateMasterBlockLinks, totalValues)
                });

                if (listOfQuery.Count > 0)
                {
                    oDataResponse = oDBMan.GetData(listOfQuery);
                }

                // Success is recorded only after the combined fetch returns. An exception skips
                // this line, and the caught message is added instead.
                moBaton.Messages.ProcessStatus = 1;//Success
            }
            catch (Exception oExp)
            {
                lstMessageParams = new List<string>();
                lstMessageParams.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SECURITYBL,
                  MessageCode.SYSTEM_ERROR, lstMessageParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleExited);
                oDiag = null;
                oDBMan = null;
                totalValues = null;
                lstMessageParams = null;
            }
            return oDataResponse;
        }


        /// <summary>
        /// Method to retrieve the predefined number of the block based on the given block id. 
        /// </summary>
        /// <param name="iBlockLovId">Block Lov Id Number.</param>
        /// <param name="sPredefinedNumber">Predefined Block Number String.</param>
        /// <returns>Returns Success/Failure</returns>
        public ReturnCode GetPredefinedNumber(int iBlockLovId, ref string sPredefinedNumber)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode eReturnCode = ReturnCode.Failure;
            DataSet oDs = null;
            List<string> lstMessageParams = null;

            CDBManager oCDbManager = null;

            // The output is cleared before anything else, so the caller sees an empty string when
            // the id is rejected.
            sPredefinedNumber = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleEntered);
                oCDbManager = new CDBManager(ref moBaton);

                // Ids below NumberConstant.ONE are rejected with an INPUT_DS_IS_EMPTY message, and
                // no query is run.
                if (iBlockLovId < NumberConstant.ONE)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NGENBL, MessageCode.INPUT_DS_IS_EMPTY));
                    return eReturnCode;
                }

                oDs = new DataSet();

                // The id becomes an Int equality parameter. GetFieldValue then reads LOV_VALUE
                // from BLOCK_PREDEFINED_LOV for the matching row into sPredefinedNumber.
                CSQLManager.MakeParm(ref oDs, NumberGeneratorBlockPredefinedLovKW.BLOCK_LOV_ID.ToString(),
                    DBManager.DataTypes.Int, (iBlockLovId.ToString()),
                    DBManager.DBOperators.Equals);

                oCDbManager.GetFieldValue<string>("BLOCK_PREDEFINED_LOV",
                    NumberGeneratorBlockPredefinedLovKW.LOV_VALUE.ToString(), ref sPredefinedNumber, oDs);

                // Success only means the lookup did not throw. Whether a row was found shows only
                // in the content of sPredefinedNumber.
                eReturnCode = ReturnCode.Success;
            }
            catch (Exception oExp)
            {
                lstMessageParams = new List<string>();
                lstMessageParams.Add(oExp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.NGENBL, MessageCode.SYSTEM_ERROR, lstMessageParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.ModuleExited);
                oDiag = null;
                oDs = null;
                lstMessageParams = null;
                oCDbManager = null;
            }
            return eReturnCode;
        }
    }
}
