/*
 * Gives the security module an integer id generator and a set of entry points for property
 * security. GetNextId raises one counter column in the database and reads the new value back. It
 * then puts the server's NATIVE_SERVER_ID and a zero in front of that value to form the id, and it
 * rethrows any failure. The schema, create, update and remove methods each switch on an operation
 * mode and hand off to a group-wise, user-wise or finer-grained worker. GetObjectProperties and
 * IsPropertyRestrictionEnabled fill SQL bank queries with positional values and run them. Every
 * method except GetNextId records errors in moBaton.Messages instead of throwing, and all of them
 * write ENTRY and EXIT diagnostics on the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace PelvaNix
{
    #region CSecurity
    /// <summary>
    /// CSecurity Class contains all the business logic required to handle security related various tasks.
    /// This class uses CSQLManager and CSQLBank facility to generate required SQL depending on the situation.
    /// </summary>
    public partial class CSecurity
    {
        #region GetNextId


        /// <summary>
        /// Returns the next group property id.
        /// </summary>
        /// <returns>int. Returns next group property id.</returns>
        public int GetNextId
            (
            Wrench_Shared.CEnumerator.Security.Identifiers eIdentifiers
            )
        {
            // Variable declarations.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Holds the parameter for whichever identifier branch runs; each branch replaces it
            // with a fresh DataSet before adding its single parameter.
            System.Data.DataSet roDataSet = null;
            System.Data.DataTable oDataTable = new System.Data.DataTable();
            List<string> oReplaceColumn = null;
            string sSQL = string.Empty;
            string sComSQL = string.Empty;
            string sFilteredSQL = string.Empty;
            // Stays -1 only until the fetched cell is parsed. If that cell cannot be parsed as an
            // int, TryParse sets it to 0, so server 7 would then compose to "700".
            int iNextId = -1;
            // The value returned to the caller. A failed parse of the composed text leaves it at
            // 0, which the final range check rejects.
            int iNextCompositeId = -1;
            // Read from SYS_CONFIG.NATIVE_SERVER_ID; a value of zero or below stops the call
            // before any id is composed.
            int iNativeServerId = -1;
            try
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                // Create an instance of resource manager class.
                Wrench_Utilities.CDBManager DBManager = new Wrench_Utilities.CDBManager(ref moBaton);


                // Preapare filtered SQL for Update Current Next ID query.
                // Update current next id variable in database.
                if (eIdentifiers == Wrench_Shared.CEnumerator.Security.Identifiers.SEC_GROUP_PROPERTY_ID)
                {
                    // Each branch follows the same pattern. It narrows bank query 35 to one
                    // counter column for the read-back, then builds a set statement from a NUMBER
                    // parameter whose value is the expression column+1 rather than a literal
                    // number. If no branch matches, sSQL and sComSQL both stay empty, and query
                    // 1017 is built with an empty value.
                    sComSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 35), "NEXT_SEC_GROUP_PROPERTY_ID");
                    roDataSet = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref roDataSet, "NEXT_SEC_GROUP_PROPERTY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "NEXT_SEC_GROUP_PROPERTY_ID+1", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    sSQL = string.Empty;
                    sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, roDataSet);
                }
                if (eIdentifiers == Wrench_Shared.CEnumerator.Security.Identifiers.SEC_OBJECT_DTL_ID)
                {
                    sComSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 35), "NEXT_SEC_OBJECT_DTL_ID");
                    roDataSet = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref roDataSet, "NEXT_SEC_OBJECT_DTL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "NEXT_SEC_OBJECT_DTL_ID+1", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    sSQL = string.Empty;
                    sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, roDataSet);
                }
                // SEC_OBJECT_MTS_DTL_ID reads and increments the same NEXT_SEC_OBJECT_DTL_ID
                // column as the SEC_OBJECT_DTL_ID branch above, so ids for both identifiers come
                // from one shared sequence.
                if (eIdentifiers == Wrench_Shared.CEnumerator.Security.Identifiers.SEC_OBJECT_MTS_DTL_ID)
                {
                    sComSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 35), "NEXT_SEC_OBJECT_DTL_ID");
                    roDataSet = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref roDataSet, "NEXT_SEC_OBJECT_DTL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "NEXT_SEC_OBJECT_DTL_ID+1", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    sSQL = string.Empty;
                    sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, roDataSet);
                }
                // The branches are separate if statements, not else-if, so each condition is
                // tested in turn; a later matching branch would overwrite the SQL built by an
                // earlier one.
                if (eIdentifiers == Wrench_Shared.CEnumerator.Security.Identifiers.SEC_USER_PROPERTY_ID)
                {
                    sComSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 35), "NEXT_SEC_USER_PROPERTY_ID");
                    roDataSet = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref roDataSet, "NEXT_SEC_USER_PROPERTY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "NEXT_SEC_USER_PROPERTY_ID+1", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    sSQL = string.Empty;
                    sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, roDataSet);
                }
                if (eIdentifiers == Wrench_Shared.CEnumerator.Security.Identifiers.SEC_USER_OBJECT_DTL_ID)
                {
                    sComSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 35), "NEXT_SEC_USER_OBJECT_DTL_ID");
                    roDataSet = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref roDataSet, "NEXT_SEC_USER_OBJECT_DTL_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "NEXT_SEC_USER_OBJECT_DTL_ID+1", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    sSQL = string.Empty;
                    sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, roDataSet);
                }


                // Regenrate the filtered SQL query
                if (eIdentifiers == Wrench_Shared.CEnumerator.Security.Identifiers.SEC_LOG_ID)
                {
                    // The log id counter is handled like the security counters, with NEXT_LOG_ID
                    // used both as the incremented column and as the read-back column.
                    sComSQL = Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 35), "NEXT_LOG_ID");
                    roDataSet = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref roDataSet, "NEXT_LOG_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NUMBER, "NEXT_LOG_ID+1", Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    sSQL = string.Empty;
                    sSQL = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, roDataSet);
                }

                // Filtered SQL
                oReplaceColumn = new List<string>();
                // The set statement is the only positional value substituted into bank query 1017,
                // which turns it into the update text.
                oReplaceColumn.Add(sSQL);
                sFilteredSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 1017, oReplaceColumn);


                // Execute query and fetch Next ID.
                sFilteredSQL += ";" + sComSQL;
                // The update text and the filtered select are joined with a semicolon and sent
                // together. The update comes first, so the value read back is the raised one: a
                // stored 41 becomes 42, and 42 is returned.
                oDataTable = new System.Data.DataTable();
                // SQLOutOfTrans runs the combined text and fills oDataTable; any return code other
                // than TRUE becomes an OPERATION_FAILED exception.
                if (DBManager.SQLOutOfTrans(sFilteredSQL, ref oDataTable) != Wrench_Shared.CEnumerator.ReturnCode.TRUE)
                {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SECURITY, (int)Wrench_Shared.CEnumerator.GeneralResources.OPERATION_FAILED, null));
                }

                // Validate Datatable returned from execution.
                if (oDataTable == null || oDataTable.Rows.Count <= 0)
                {
                    // A missing or empty result fails the call rather than letting the -1 default
                    // flow into the composed id.
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SECURITY, (int)Wrench_Shared.CEnumerator.GeneralResources.NO_DATA_AVAILABLE_FOR_GIVEN_CRITERIA, null));
                }
                // Only the first column of the first row is used; any further rows or columns are
                // ignored.
                int.TryParse(oDataTable.Rows[0][0].ToString(), out iNextId);

                // Now get the native server id from the database
                if (DBManager.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iNativeServerId) == Wrench_Shared.CEnumerator.ReturnCode.UNSUCCESSFUL || iNativeServerId <= 0)
                {
                    // Thrown both when the lookup reports UNSUCCESSFUL and when it yields zero or
                    // a negative number, since neither can serve as the leading server part of the
                    // id.
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SECURITY, (int)Wrench_Shared.CEnumerator.GeneralResources.NO_RECORDS_RETRIEVED_BY_ID, null));
                }
                // Now compose the composite id  and parse it to integer
                int.TryParse(iNativeServerId.ToString() + "0" + iNextId.ToString(), out iNextCompositeId);

                // Validate the composed id.
                if (iNextCompositeId < 1)
                {
                    // The composite is the server id, a literal 0 and the counter as decimal text:
                    // server 3 and counter 42 give "3042", which parses to 3042. If the text is
                    // longer than int.MaxValue (2147483647) allows, for example server 99 with a
                    // ten-digit counter, TryParse fails and leaves 0, so this check throws message
                    // 200.
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SECURITY, 200, null));
                }
            }
            catch
            {
                // Unlike the other methods in this class, failures here propagate to the caller
                // unchanged. The finally block still writes the EXIT diagnostic before the
                // exception leaves the method.
                throw;
            }
            finally
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                // Cleanup variable here.
                moDiag = null;
                oDataTable = null;
                oReplaceColumn = null;
                roDataSet = null;
            }
            // Reached only when every check passed, so the id returned here is always at least 1.
            return iNextCompositeId;

        }

        #endregion

        #region GetObjectProperties


        /// <summary>
        /// This method fetches object properties associated with the object type specified.
        /// </summary>
        /// <param name="eObjectType">Enumerator Objects: Object code for which properties are to be
        /// fetched.</param>
        /// <returns>DataSet. Object properties supported by the specified object type, ordered by
        /// PROPERTY_TYPE, PROPERTY_TYPE_DESC and DISPLAY_FIELD_NAME.</returns>
        public DataSet GetObjectProperties
            (
            Wrench_Shared.CEnumerator.Objects eObjectType
            )
        {
            // Builds the property list for one object type. It fills bank query 36 with five
            // positional values, wraps that query as distinct and ordered, and runs it through
            // CDBManager.GetData. Any exception is logged as CRITICAL_EXCEPTION in
            // moBaton.Messages, and the DataSet is returned as it stood, usually the empty one
            // created before the query.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet roDataSet = null;
            string sSQL = string.Empty;
            List<string> oReplaceColumn = null;
            List<string> oOptionalStatement = null;
            string sGeneratedSQL = string.Empty;

            Wrench_Utilities.CTools moTools = new Wrench_Utilities.CTools(ref moBaton);
            try
            {
                // Diagnostics information.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                // Initiate dataset.
                roDataSet = new DataSet();

                // Initiate util class.
                new CUtility(ref moBaton);

                // Prepare an array of values to be replaced in SQL. And grab SQL from SQL Query Bank.
                oReplaceColumn = new List<string>();
                // The order of the five values must match the placeholders in bank query 36: the
                // object type as its integer code, then the language-specific display column, then
                // three message-bank strings.
                oReplaceColumn.Add(((int)eObjectType).ToString()); // Object Type replaced in SQL
                // Resolves which display column name to use for the current language before it
                // goes into the query text.
                oReplaceColumn.Add(moTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                oReplaceColumn.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.UtilityString.MESSAGE)); // Property Type
                oReplaceColumn.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.UtilityString.DISPLAY_MESSAGE)); // Property Type Description
                oReplaceColumn.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.UtilityString.MODULE_ID_CODE)); // Module Id

                // Create an instance of database manager class.
                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // Query 36 is made distinct with the arguments 0 and an empty string, then sorted
                // ascending on PROPERTY_TYPE, PROPERTY_TYPE_DESC and DISPLAY_FIELD_NAME, in that
                // priority order.
                sGeneratedSQL = Wrench_SQLBank.CSQLManager.MakeOrder(Wrench_SQLBank.CSQLManager.MakeDistinct(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 36, oReplaceColumn), 0, String.Empty), "PROPERTY_TYPE,PROPERTY_TYPE_DESC,DISPLAY_FIELD_NAME", Wrench_Shared.CEnumerator.DBManager.OrderBy.ASCENDING);
                // GetData's result replaces the empty DataSet assigned earlier, so if GetData
                // returns null, null is what the caller receives.
                roDataSet = oDBManager.GetData(sGeneratedSQL, false);
            }
            catch (Exception oExp)
            {
                // The exception text becomes the single optional value substituted into the
                // CRITICAL_EXCEPTION message.
                oOptionalStatement = new List<string>();
                oOptionalStatement.Add(oExp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.CRITICAL_EXCEPTION, oOptionalStatement), string.Empty);
            }
            finally
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                moDiag = null;
                oOptionalStatement = null;
                oReplaceColumn = null;
            }
            return roDataSet;
        }
        #endregion

        #region GetSchemaCreatePropertySecurity


        /// <summary>
        /// This method returns only the dataset schema object based on the operation mode specified.
        /// </summary>
        /// <param name="eOperationMode">Enumerator Security.OperationMode: Specifies security operation mode.</param>
        /// <param name="roDsSchema">Dataset. Dataset object filled with input dataset with only the schema and no data.</param>
        /// <returns>ReturnCode: SUCCESS if dataset return with schema. else UNSUCCESSFUL.</returns>
        public Wrench_Shared.CEnumerator.ReturnCode GetSchemaCreatePropertySecurity
            (
            Wrench_Shared.CEnumerator.Security.OperationMode eOperationMode,
            ref DataSet roDsSchema
            )
        {
            // Picks the schema builder for group-wise or user-wise creation and returns TRUE only
            // when the resulting DataSet holds at least one table. Any other mode adds
            // PARAM_VALUE_ERROR and leaves roDsSchema as the caller passed it.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNSUCCESSFUL;
            List<string> oOptionalStatement = null;
            try
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                switch (eOperationMode)
                {
                    case Wrench_Shared.CEnumerator.Security.OperationMode.GROUP_WISE:
                        roDsSchema = GetSchemaCreatePropertySecurityGroupWise();
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_WISE:
                        roDsSchema = GetSchemaCreatePropertySecurityUserWise();
                        break;
                    default:
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.PARAM_VALUE_ERROR, null), string.Empty);
                        break;
                }
                // The return code depends on the DataSet, not on which branch ran. A null or
                // table-less schema stays UNSUCCESSFUL, while a caller-supplied DataSet that
                // already has tables yields TRUE even after the default branch.
                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.TRUE;
                }
            }
            catch (Exception oExp)
            {
                // Exceptions from the schema builders are not rethrown; the message is queued and
                // the method returns UNSUCCESSFUL.
                oOptionalStatement = new List<string>();
                oOptionalStatement.Add(oExp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.CRITICAL_EXCEPTION, oOptionalStatement), string.Empty);
            }
            finally
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                // Cleanup variable here.
                moDiag = null;
                oOptionalStatement = null;
            }
            return eReturnCode;

        }
        #endregion

        #region CreatePropertySecurity


        /// <summary>
        /// This method manages operations for creating property security.
        /// </summary>
        /// <param name="eOperationMode">Enumerator Security.OperationMode: Specifies security operation mode.</param>
        /// <param name="oDsInput">Dataset. Required details for creation operation.</param>
        /// <returns>ReturnCode: SUCCESS if creation succeeds. else UNSUCCESSFUL.</returns>
        public Wrench_Shared.CEnumerator.ReturnCode CreatePropertySecurity
            (
            Wrench_Shared.CEnumerator.Security.OperationMode eOperationMode,
            ref DataSet oDsInput
            )
        {
            // Checks that input was supplied, then hands the DataSet to the group-wise or
            // user-wise creation worker and returns that worker's code unchanged. Null input, an
            // unknown mode or an exception all end with UNSUCCESSFUL and a message in
            // moBaton.Messages.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNSUCCESSFUL;
            List<string> oOptionalStatement = null;
            try
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                if (oDsInput == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.PARAM_VALUE_ERROR, null), string.Empty);
                    // Returning from inside try still runs the finally block, so the EXIT
                    // diagnostic is written on this early path too.
                    return eReturnCode;
                }
                // oDsInput arrives by reference but is forwarded by value. The workers can change
                // its tables and rows, but they cannot replace the caller's DataSet object.
                switch (eOperationMode)
                {
                    case Wrench_Shared.CEnumerator.Security.OperationMode.GROUP_WISE:
                        eReturnCode = CreatePropertySecurityGroupWise(oDsInput);
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_WISE:
                        eReturnCode = CreatePropertySecurityUserWise(oDsInput);
                        break;
                    default:
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.PARAM_VALUE_ERROR, null), string.Empty);
                        break;
                }
            }
            catch (Exception oExp)
            {
                // A worker that throws never completes its assignment, so eReturnCode is still
                // UNSUCCESSFUL. The exception text is queued as CRITICAL_EXCEPTION.
                oOptionalStatement = new List<string>();
                oOptionalStatement.Add(oExp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.CRITICAL_EXCEPTION, oOptionalStatement), string.Empty);
            }
            finally
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                // Cleanup variable here.
                moDiag = null;
                oOptionalStatement = null;
            }
            return eReturnCode;

        }
        #endregion

        #region GetSchemaUpdatePropertySecurity


        /// <summary>
        /// This method returns only the dataset schema object based on the operation mode specified.
        /// </summary>
        /// <param name="eOperationMode">Enumerator Security.OperationMode: Specifies security operation mode.</param>
        /// <param name="roDsSchema">Dataset. Dataset object filled with input dataset with only the schema and no data.</param>
        /// <returns>ReturnCode: SUCCESS if dataset return with schema. else UNSUCCESSFUL.</returns>
        public Wrench_Shared.CEnumerator.ReturnCode GetSchemaUpdatePropertySecurity
            (
            Wrench_Shared.CEnumerator.Security.OperationMode eOperationMode,
            ref DataSet roDsSchema
            )
        {
            // Same dispatch as the create schema method, but it calls the update schema builders;
            // TRUE is returned only when the resulting DataSet holds at least one table.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNSUCCESSFUL;
            List<string> oOptionalStatement = null;
            try
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                switch (eOperationMode)
                {
                    case Wrench_Shared.CEnumerator.Security.OperationMode.GROUP_WISE:
                        roDsSchema = GetSchemaUpdatePropertySecurityGroupWise();
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_WISE:
                        roDsSchema = GetSchemaUpdatePropertySecurityUserWise();
                        break;
                    // An unrecognised mode leaves roDsSchema untouched, so the table check below
                    // still inspects whatever DataSet the caller passed in.
                    default:
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.PARAM_VALUE_ERROR, null), string.Empty);
                        break;
                }
                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.TRUE;
                }
            }
            catch (Exception oExp)
            {
                oOptionalStatement = new List<string>();
                oOptionalStatement.Add(oExp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.CRITICAL_EXCEPTION, oOptionalStatement), string.Empty);
            }
            finally
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                // Cleanup variable here.
                moDiag = null;
                oOptionalStatement = null;
            }
            return eReturnCode;

        }
        #endregion

        #region UpdatePropertySecurity


        /// <summary>
        /// This method manages operations to update property security.
        /// </summary>
        /// <param name="eOperationMode">Enumerator Security.OperationMode: Specifies security operation mode.</param>
        /// <param name="oDsInput">Dataset. Required details for updation operation.</param>
        /// <returns>ReturnCode: SUCCESS if updation succeeds. else UNSUCCESSFUL.</returns>
        public Wrench_Shared.CEnumerator.ReturnCode UpdatePropertySecurity
            (
            Wrench_Shared.CEnumerator.Security.OperationMode eOperationMode,
            ref DataSet oDsInput
            )
        {
            // Mirrors CreatePropertySecurity with the update workers. Null input is rejected
            // first, the mode selects group-wise or user-wise handling, and the worker's return
            // code is passed back as is.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNSUCCESSFUL;
            List<string> oOptionalStatement = null;
            try
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                // The null check comes before the switch, so no worker is called without input.
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.PARAM_VALUE_ERROR, null), string.Empty);
                    return eReturnCode;
                }
                switch (eOperationMode)
                {
                    case Wrench_Shared.CEnumerator.Security.OperationMode.GROUP_WISE:
                        eReturnCode = UpdatePropertySecurityGroupWise(oDsInput);
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_WISE:
                        eReturnCode = UpdatePropertySecurityUserWise(oDsInput);
                        break;
                    default:
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.PARAM_VALUE_ERROR, null), string.Empty);
                        break;
                }
            }
            catch (Exception oExp)
            {
                // Worker exceptions end here: the text is queued as CRITICAL_EXCEPTION and
                // UNSUCCESSFUL is returned.
                oOptionalStatement = new List<string>();
                oOptionalStatement.Add(oExp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.CRITICAL_EXCEPTION, oOptionalStatement), string.Empty);
            }
            finally
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                // Cleanup variable here.
                moDiag = null;
                oOptionalStatement = null;
            }
            return eReturnCode;
        }
        #endregion

        #region GetSchemaRemovePropertySecurity


        /// <summary>
        /// This method returns only the dataset schema object based on the operation mode specified.
        /// </summary>
        /// <param name="eOperationMode">Enumerator Security.OperationMode: Specifies security operation mode.</param>
        /// <param name="roDsSchema">Dataset. Dataset object filled with input dataset with only the schema and no data.</param>
        /// <returns>ReturnCode: SUCCESS if dataset return with schema. else UNSUCCESSFUL.</returns>
        public Wrench_Shared.CEnumerator.ReturnCode GetSchemaRemovePropertySecurity
            (
            Wrench_Shared.CEnumerator.Security.OperationMode eOperationMode,
            ref DataSet roDsSchema
            )
        {
            // Maps six removal modes to schema builders: group-wise, property-wise and
            // object-detail-wise for user groups, and user-wise, property-wise and
            // object-detail-wise for users. The schema counts as valid when it has at least one
            // table.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNSUCCESSFUL;
            List<string> oOptionalStatement = null;
            try
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                switch (eOperationMode)
                {
                    case Wrench_Shared.CEnumerator.Security.OperationMode.GROUP_WISE:
                        roDsSchema = GetSchemaRemoveUserGroupPropertySecurityGroupWise();
                        break;
                    // USER_GROUP_PROPERTYWISE, USER_GROUP_OBJECT_DTLWISE and their user
                    // counterparts appear only in the removal methods; the create and update
                    // dispatchers send them to their default branch.
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_GROUP_PROPERTYWISE:
                        roDsSchema = GetSchemaRemoveUserGroupPropertySecurityPropertyWise();
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_GROUP_OBJECT_DTLWISE:
                        roDsSchema = GetSchemaRemoveUserGroupPropertySecurityObjectDetailWise();
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_WISE:
                        roDsSchema = GetSchemaRemoveUserPropertySecurityUserWise();
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_PROPERTYWISE:
                        roDsSchema = GetSchemaRemoveUserPropertySecurityPropertyWise();
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_OBJECT_DTLWISE:
                        roDsSchema = GetSchemaRemoveUserPropertySecurityObjectDetailWise();
                        break;
                    // Any other mode queues PARAM_VALUE_ERROR, and the table check below then
                    // decides the result from the DataSet the caller supplied.
                    default:
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.PARAM_VALUE_ERROR, null), string.Empty);
                        break;
                }
                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                {
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.TRUE;
                }
            }
            catch (Exception oExp)
            {
                oOptionalStatement = new List<string>();
                oOptionalStatement.Add(oExp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.CRITICAL_EXCEPTION, oOptionalStatement), string.Empty);
            }
            finally
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                // Cleanup variable here.
                moDiag = null;
                oOptionalStatement = null;
            }
            return eReturnCode;

        }
        #endregion

        #region RemovePropertySecurity


        /// <summary>
        /// This method manages operations for removing property security.
        /// </summary>
        /// <param name="eOperationMode">Enumerator Security.OperationMode: Specifies security operation mode.</param>
        /// <param name="oDsInput">Dataset. Required details for removal operation.</param>
        /// <returns>ReturnCode: SUCCESS if removal succeeds. else UNSUCCESSFUL.</returns>
        public Wrench_Shared.CEnumerator.ReturnCode RemovePropertySecurity
            (
            Wrench_Shared.CEnumerator.Security.OperationMode eOperationMode,
            ref DataSet oDsInput
            )
        {
            // Checks for input, then routes it to one of six removal workers, using the same modes
            // that GetSchemaRemovePropertySecurity accepts. The worker's return code is passed
            // back unchanged.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNSUCCESSFUL;
            List<string> oOptionalStatement = null;
            try
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                // Null input is reported and returns UNSUCCESSFUL before any worker runs; the
                // finally block still writes the EXIT diagnostic.
                if (oDsInput == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.PARAM_VALUE_ERROR, null), string.Empty);
                    return eReturnCode;
                }
                switch (eOperationMode)
                {
                    case Wrench_Shared.CEnumerator.Security.OperationMode.GROUP_WISE:
                        eReturnCode = RemoveUserGroupPropertySecurityGroupWise(oDsInput);
                        break;
                    // Each case forwards the same DataSet by value, so a worker may change its
                    // contents but not replace the caller's reference.
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_GROUP_PROPERTYWISE:
                        eReturnCode = RemoveUserGroupPropertySecurityPropertyWise(oDsInput);
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_GROUP_OBJECT_DTLWISE:
                        eReturnCode = RemoveUserGroupPropertySecurityObjectDetailWise(oDsInput);
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_WISE:
                        eReturnCode = RemoveUserPropertySecurityUserWise(oDsInput);
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_PROPERTYWISE:
                        eReturnCode = RemoveUserPropertySecurityPropertyWise(oDsInput);
                        break;
                    case Wrench_Shared.CEnumerator.Security.OperationMode.USER_OBJECT_DTLWISE:
                        eReturnCode = RemoveUserPropertySecurityObjectDetailWise(oDsInput);
                        break;
                    // Modes outside the six removal cases queue PARAM_VALUE_ERROR and return
                    // UNSUCCESSFUL.
                    default:
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.PARAM_VALUE_ERROR, null), string.Empty);
                        break;
                }
            }
            catch (Exception oExp)
            {
                // Exceptions from the removal workers are queued as CRITICAL_EXCEPTION rather than
                // rethrown, leaving the return code at UNSUCCESSFUL.
                oOptionalStatement = new List<string>();
                oOptionalStatement.Add(oExp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.CRITICAL_EXCEPTION, oOptionalStatement), string.Empty);
            }
            finally
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                // Cleanup variable here.
                moDiag = null;
                oOptionalStatement = null;
            }
            return eReturnCode;

        }
        #endregion

        #region IsPropertyRestrictionEnabled

        /// <summary>
        /// This method fetches and processes if view property restriction is enabled for user
        /// </summary>
        /// <param name="eObjectType">Wrench_Shared.CEnumerator.Objects: Object type for which details are to be fetched.</param>
        /// <param name="sLoginName"> string: Login Name to be checked.</param>
        /// <param name="roDsProperty">DataSet : Object's associated properties that are to be fetched.</param>
        /// <param name="iOrderID"> List<int> List of order ids which need to checked if the vew restriction is enabled</param>
        /// <param name="iGenokey"> List<int> List of genokeys which need to checked if the vew restriction is enabled</param>
        /// <returns>bool: true if restriction is enabled else false</returns>
        public bool IsPropertyRestrictionEnabled
            (
            Wrench_Shared.CEnumerator.Objects eObjectType,
            string sLoginName,
            ref DataSet roDsProperty,
            List<int> iOrderID,
            List<int> iGenokey
           )
        {
            // Looks up the user id for a login and builds query 39 from the object type, user id,
            // display column and two IN lists. It reports a restriction as enabled when that query
            // returns at least one row, and the rows themselves go back through roDsProperty. Any
            // exception, including a null list argument, is logged and yields false.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools moTools = new Wrench_Utilities.CTools(ref moBaton);
            bool isRestrictionEnabled = false;
            List<string> oOptionalStatement = null;
            Wrench_Utilities.CDBManager DBManager = null;
            List<string> oParameters = null;
            string sSQL = string.Empty;
            string sViewPropSqlStmt = string.Empty;
            string sGenoKeyList = string.Empty;
            string sOrderIdList = string.Empty;
            // Starts at -1; the USER_MSTR lookup below writes the matching USER_ID into it by
            // reference.
            int iUserId = -1;
            DataSet roDataSet = null;
            try
            {
                // diagnostics information.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTRY);

                // Initiate data manager and util class.
                DBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                new CUtility(ref moBaton);

                // Getting UserId to check Security
                roDataSet = new DataSet();
                // The login name is passed as a STRING parameter with the EQUAL operator, so the
                // lookup targets the USER_MSTR row whose LOGIN_NAME equals sLoginName.
                Wrench_SQLBank.CSQLManager.MakeParm(ref roDataSet, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.STRING, sLoginName, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                DBManager.GetFieldValue<int>("USER_MSTR", "USER_ID", ref iUserId, roDataSet);

                // Convert List of orderIDs and Genokeys to comma seperated list to be placed in IN clause in the SQL.
                if (iGenokey.Count > 0)
                {
                    // An empty genokey list becomes "-1", as the order list does below.
                    sGenoKeyList = String.Join(",", iGenokey);
                }
                else
                {
                    sGenoKeyList = "-1";
                }
                // Order ids are joined the same way, so [1001, 1002] becomes "1001,1002". A null
                // list makes the Count access throw, which the catch turns into a false result.
                if (iOrderID.Count > 0)
                {
                    sOrderIdList = String.Join(",", iOrderID);
                }
                else
                {
                    sOrderIdList = "-1";
                }

                // Prepare an array of values to be replaced in SQL. And grab SQL from SQL Query Bank.
                oParameters = new List<string>();
                // Five positional values for bank query 39, in the order its placeholders expect:
                // object type code, user id, display column, genokey list and order id list. The
                // two lists go in as comma-separated text for an IN clause.
                oParameters.Add(((int)eObjectType).ToString()); // Object Type replaced in SQL
                oParameters.Add(iUserId.ToString());
                oParameters.Add(moTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                oParameters.Add(sGenoKeyList);
                oParameters.Add(sOrderIdList);

                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.GENERAL, 39, oParameters);

                // The empty DataSet assigned here is replaced by GetData's result. roDsProperty
                // therefore carries the fetched rows back to the caller, or null if GetData
                // returns null.
                roDsProperty = new DataSet();
                roDsProperty = DBManager.GetData(sSQL, false);
                // Only the first table is inspected. Any row in it means a restriction applies,
                // while a null result, no tables or zero rows all count as not restricted.
                if (roDsProperty != null && roDsProperty.Tables.Count > 0 && roDsProperty.Tables[0].Rows.Count > 0)
                {
                    isRestrictionEnabled = true;
                }
                else
                {
                    isRestrictionEnabled = false;
                }
            }
            catch (Exception oExp)
            {
                oOptionalStatement = new List<string>();
                oOptionalStatement.Add(oExp.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.GENERAL, (int)Wrench_Shared.CEnumerator.GeneralResources.CRITICAL_EXCEPTION, oOptionalStatement), string.Empty);
                // On failure roDsProperty keeps its value from the moment of the exception, which
                // may be the caller's original DataSet or the empty one created above.
                isRestrictionEnabled = false;
            }
            finally
            {
                // Writing diagnostics.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);

                // Cleanup variable here.
                moDiag = null;
                oOptionalStatement = null;
                DBManager = null;
                oParameters = null;
                roDataSet = null;
            }
            // The result is true only when the query returned at least one row in its first table;
            // every error path yields false.
            return isRestrictionEnabled;
        }
        #endregion

    }
    #endregion
}
