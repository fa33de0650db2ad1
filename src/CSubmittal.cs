/*
 * Runs submittal operations against the database for one caller context carried in the shared
 * baton. GetInputSchema, SubmittalOperations and ValidateSubmittalOperations take an operation
 * enum and dispatch to a per-operation schema builder, handler or validator. They report problems
 * by appending text to the baton's Messages list and return a ReturnCode, while GetNextId throws
 * NucleusException instead. GetNextId reserves numbers from a counter and prefixes them with the
 * server id, and LogOperation uses it to key each row it writes to SUBMITTAL_OPERATION_LOG. Every
 * method brackets its work with Enter and Exit diagnosis calls, and the Exit call sits in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Submittal;
using Identifiers = Wrench_Shared.CEnumerator.Submittal.Identifiers;

namespace PelvaNix
{
    public partial class CSubmittal
    {
        /// <summary>
        /// Caller context passed by ref to every CDiagnostics, CDBManager and CTools created here;
        /// its Messages list collects the errors reported by these methods, and LogOperation reads
        /// its login name and workstation id.
        /// </summary>
        private CBaton moBaton;

        public CSubmittal(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }

        /// <summary>
        /// Reserves iIdentifierCount numbers from the chosen counter and returns the first one,
        /// prefixed with the server id and a 0 digit. It reports failure by throwing
        /// NucleusException rather than returning a code, so callers must catch it.
        /// </summary>
        public int GetNextId(Identifiers eIdentifiers, int iIdentifierCount = 1)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = new CDBManager(ref moBaton);
            List<string> laParameters = null;
            string lsSQL = string.Empty;
            DataTable loTable = null;
            string lsReturn = string.Empty;
            string lsField = string.Empty;
            string lsStamp = string.Empty;
            int liLastId = -1;
            int liNextId = -1;
            int liServerId = -1;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Define o incremento da numeração
                if (iIdentifierCount <= 0)
                {
                    // A zero or negative count is treated as 1, so each call reserves at least one
                    // number.
                    iIdentifierCount = 1;
                }

                // COUNTERS_SUBMITTAL is the default counter table; only the OperationLog case
                // below switches it.
                lsStamp = "COUNTERS_SUBMITTAL";

                // Verifica qual contador se refere
                switch (eIdentifiers)
                {
                    case Identifiers.Submittal:
                        lsField = "NEXT_SUBMITTAL_ID";
                        break;
                    case Identifiers.OperationLog:
                        lsField = "NEXT_OPERATION_LOG_ID";
                        lsStamp = "CONFIG_SUBMITTAL";  // Operation Log tem contador em CONFIG_SUBMITTAL
                        break;
                }

                // The order here is the order the IncrementAutonumber SQL expects: table, column,
                // then increment.
                laParameters = new List<string>();
                laParameters.Add(lsStamp);
                laParameters.Add(lsField);
                laParameters.Add(iIdentifierCount.ToString());

                lsSQL = CSQLManager.GetSQL(CEnumerator.Modules.Submittal,
                                           (int)EnumSQL.Submittal.IncrementAutonumber,
                                           laParameters);

                loTable = new DataTable();

                // The counter update goes through SQLOutOfTrans, and its result table must carry
                // the counter value in its first cell.
                if (loDBManager.SQLOutOfTrans(lsSQL, ref loTable) != ReturnCode.Successful)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Submittal,
                                                                      (int)EnumMsg.Submittal.FailedWhileExecutingSQL));
                }

                // An empty result gives no counter to read, so no id can be built.
                if (loTable == null || loTable.Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Submittal,
                                                                      (int)EnumMsg.Submittal.UnableToObtainCounterNumber));
                }

                // A non-numeric first cell leaves liLastId at 0. Subtracting the count turns the
                // returned value into the first number of the reserved block: a returned 105 with
                // a count of 5 gives 100, so the block is 100 to 104.
                Int32.TryParse(loTable.Rows[0][0].ToString(), out liLastId);
                liLastId = liLastId - iIdentifierCount;

                // Obtem o NATIVE_SERVER_ID configurado
                // Caso o retorno seja igual a -1 significa que houve falha ao
                // obtê-lo e, caso o retorno seja igual a 0 quer dizer que a Nucleus
                // pode estar cadastrada incorretamente na SYS_CONFIG
                if (loDBManager.GetFieldValue<Int32>("SYS_CONFIG",
                                                     "NATIVE_SERVER_ID",
                                                     ref liServerId) == ReturnCode.UnSuccessful ||
                                                     liServerId <= 0)
                {
                    // A failed read and a server id of 0 or less are both rejected, because the
                    // server id becomes the leading digits of every generated id.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Submittal,
                                                                      (int)EnumMsg.Submittal.ServerIdNotSet));
                }

                // Define o identificador do registro a ser manipulado
                Int32.TryParse(liServerId.ToString() + 0 + liLastId, out liNextId);

                // Conferindo se o id gerado é válido (podem ser os 2-3 primeiros dígitos de NATIVE_SERVER_ID informados de forma errada)
                // Estes devem sempre ser maiores que 0
                if (liNextId < 1)
                {
                    // The id was built as text: server id digits, a literal 0, then liLastId
                    // digits, so server 12 with liLastId 100 gives "120100". Int32.TryParse leaves
                    // 0 when that text overflows Int32 or when a negative liLastId puts a minus
                    // sign inside it, so those cases also end here.
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Submittal,
                                                                      (int)EnumMsg.Submittal.InvalidRecordId));
                }
            }
            finally
            {
                // Runs on success and on every throw above; exceptions are not caught here and
                // reach the caller after the Exit diagnosis.
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                laParameters = null;
                loDiagnostics = null;
                loDBManager = null;
                loTable = null;
            }

            // Only reached when no exception was thrown, so the value is always at least 1.
            return liNextId;
        }

        /// <summary>
        /// Fills roDsSchema with the input DataSet layout expected by the given operation. It
        /// returns Successful only when the builder produced at least one table.
        /// </summary>
        public ReturnCode GetInputSchema(Operations eOperation, ref DataSet roDsSchema)
        {
            ReturnCode leReturnCode = ReturnCode.UnSuccessful;
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            List<string> laMessageParameters = null;

            try
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Enter);

                // Ensures roDsSchema is not left pointing at the caller's old DataSet; each case
                // below replaces it with the builder's result.
                roDsSchema = new DataSet();

                switch (eOperation)
                {
                    case Operations.CreateSubmittal:
                        roDsSchema = GetSchemaCreateSubmittal();
                        break;
                    case Operations.UpdateSubmittal:
                        roDsSchema = GetSchemaUpdateSubmittal();
                        break;
                    case Operations.RemoveSubmittal:
                        roDsSchema = GetSchemaRemoveSubmittal();
                        break;
                    case Operations.SubmitSubmittal:
                        roDsSchema = GetSchemaSubmitSubmittal();
                        break;
                    case Operations.CompleteSubmittal:
                        roDsSchema = GetSchemaCompleteSubmittal();
                        break;
                    case Operations.RegisterSubmittalFiles:
                        roDsSchema = GetSchemaRegisterSubmittalFiles();
                        break;
                    case Operations.UpdateSubmittalFiles:
                        roDsSchema = GetSchemaUpdateSubmittalFiles();
                        break;
                    default:
                        // Unsupported operations keep the empty DataSet from above, so the table
                        // check below returns UnSuccessful after this message.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common,
                                                                    (int)EnumMsg.Common.InvalidInputSchema));
                        break;
                }

                // A null or table-less result from a builder counts as failure even though no
                // message is added for it.
                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                {
                    leReturnCode = ReturnCode.Successful;
                }
            }
            catch (Exception e)
            {
                // Any exception from a schema builder is turned into an UnableToObtainSchema
                // message carrying the exception text, and UnSuccessful is returned.
                laMessageParameters = new List<string>();
                laMessageParameters.Add(e.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common,
                                                            (int)EnumMsg.Common.UnableToObtainSchema,
                                                            laMessageParameters));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);

                loDiagnostics = null;
                laMessageParameters = null;
            }

            return leReturnCode;
        }
        
        /// <summary>
        /// Runs the chosen operation on the input DataSet and passes back that handler's
        /// ReturnCode. Operations not listed in the switch return UnSuccessful without adding a
        /// message.
        /// </summary>
        public ReturnCode SubmittalOperations(Operations eOperations, ref DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode leReturnCode = ReturnCode.UnSuccessful;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Validação do input
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DataValidation,
                                                                (int)EnumMsg.DataValidation.NullDatasetReference));

                    // Returning inside the try still runs the finally block, so the Exit diagnosis
                    // is recorded.
                    return leReturnCode;
                }

                // Seleciona a operação
                switch(eOperations)
                {
                    case Operations.CreateSubmittal:
                        leReturnCode = CreateSubmittal(oDsInput);
                        break;
                    case Operations.UpdateSubmittal:
                        leReturnCode = UpdateSubmittal(oDsInput);
                        break;
                    case Operations.RemoveSubmittal:
                        leReturnCode = RemoveSubmittal(oDsInput);
                        break;
                    case Operations.SubmitSubmittal:
                        leReturnCode = SubmitSubmittal(oDsInput);
                        break;
                    case Operations.CompleteSubmittal:
                        leReturnCode = CompleteSubmittal(oDsInput);
                        break;
                    case Operations.RegisterSubmittalFiles:
                        leReturnCode = RegisterSubmittalFiles(oDsInput);
                        break;
                    case Operations.UpdateSubmittalFiles:
                        leReturnCode = UpdateSubmittalFiles(oDsInput);
                        break;
                }

            }
            catch (Exception e)
            {
                // Exceptions are reported with their raw message, unlike GetInputSchema and
                // LogOperation, which wrap the text in a catalogue message.
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                loDiagnostics = null;
            }

            return leReturnCode;
        }

        /// <summary>
        /// Checks the input for an operation before it runs. Only Create, Submit and Complete have
        /// a validator; the caller gets that validator's result.
        /// </summary>
        public ReturnCode ValidateSubmittalOperations(Operations eOperations, ref DataSet oDsInput)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode leReturnCode = ReturnCode.UnSuccessful;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Validação do input
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DataValidation,
                                                                (int)EnumMsg.DataValidation.NullDatasetReference));

                    return leReturnCode;
                }

                switch (eOperations)
                {
                    case Operations.CreateSubmittal:
                        leReturnCode = ValidateCreateSubmittal(oDsInput);
                        break;
                    case Operations.UpdateSubmittal:
                        // Update and Remove break without setting the code, so they return
                        // UnSuccessful and add no message, unlike the default case.
                        break;
                    case Operations.RemoveSubmittal:
                        break;
                    case Operations.SubmitSubmittal:
                        leReturnCode = ValidateSubmitSubmittal(oDsInput);
                        break;
                    case Operations.CompleteSubmittal:
                        leReturnCode = ValidateCompleteSubmittal(oDsInput);
                        break;
                    default:
                        leReturnCode = ReturnCode.UnSuccessful;
                        // Operations not named above get this fixed text instead of a catalogue
                        // message.
                        moBaton.Messages.Add("Prevalidation not availabe");
                        break;
                }
            }
            catch (Exception e)
            {
                moBaton.Messages.Add(e.Message);
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                loDiagnostics = null;
            }

            return leReturnCode;
        }

        /// <summary>
        /// Writes one row to SUBMITTAL_OPERATION_LOG recording the operation type, the submittal
        /// id, the user, the time, the description and the workstation. Its id comes from the
        /// OperationLog counter through GetNextId.
        /// </summary>
        public ReturnCode LogOperation(LogOperations eOperation, int iSubmittalId, string sDescription)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            CTools loTools = null;
            ReturnCode leReturnCode = ReturnCode.UnSuccessful;
            DataSet loDsLog = null;
            List<string> laParameters = null;
            string lsSQL = string.Empty;
            int liNextId = 0;

            try
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Only negative ids are rejected; a submittal id of 0 is logged.
                if (iSubmittalId < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SubmittalOperationLog,
                                                                (int)CEnumerator.EnumMsg.SubmittalOperationLog.InvalidParameters));

                    return leReturnCode;
                }

                loDBManager = new CDBManager(ref moBaton);
                loTools = new CTools(ref moBaton);

                // A failure here throws NucleusException, which the catch below turns into an
                // UnableToConcludeOperation message.
                liNextId = GetNextId(Identifiers.OperationLog);

                loDsLog = new DataSet();

                // Each MakeParm call adds one column name, type and value to loDsLog; GetSQL then
                // builds the statement from the table name and these entries.
                CSQLManager.MakeParm(ref loDsLog, "ID", CEnumerator.DBManager.DataTypes.Numerical, liNextId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loDsLog, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.Numerical, ((Int32)eOperation).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loDsLog, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.Numerical, iSubmittalId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loDsLog, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equals);
                // The log time comes from CTools.GetDate.
                CSQLManager.MakeParm(ref loDsLog, "LOG_TIME", CEnumerator.DBManager.DataTypes.DateTime, loTools.GetDate(), CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loDsLog, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, sDescription, CEnumerator.DBManager.DBOperators.Equals);
                CSQLManager.MakeParm(ref loDsLog, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.String, moBaton.msWorkStationID, CEnumerator.DBManager.DBOperators.Equals);

                lsSQL = CSQLManager.GetSQL("SUBMITTAL_OPERATION_LOG",
                                               loDsLog);

                // When GetSQL yields empty text nothing is executed and the method returns
                // UnSuccessful without adding a message.
                if (lsSQL.Length > 0)
                {
                    if (loDBManager.ExecuteSQL(lsSQL) == ReturnCode.UnSuccessful)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal,
                                                                    (int)CEnumerator.EnumMsg.Submittal.FailedWhileExecutingSQL));

                        return leReturnCode;
                    }

                    // Success is set only after the insert statement ran without an UnSuccessful
                    // result.
                    leReturnCode = ReturnCode.Successful;
                }
            }
            catch (Exception e)
            {
                // The exception text is passed as the message parameter, so counter and
                // SQL-building failures both surface under the same catalogue entry.
                laParameters = new List<string>();
                laParameters.Add(e.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SubmittalOperationLog,
                                                            (int)EnumMsg.SubmittalOperationLog.UnableToConcludeOperation,
                                                            laParameters));
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                loDiagnostics = null;
                loDBManager = null;
                loTools = null;
                loDsLog = null;
                laParameters = null;
            }

            return leReturnCode;
        }
    }
}
