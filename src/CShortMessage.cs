/*
 * Reads and maintains SMS provider settings and message templates in the database, and reserves
 * new numeric ids for template rows. Every helper object is built with the shared moBaton by
 * reference, so errors go onto that baton's message list, and the two read methods also copy their
 * return code into its ProcessStatus. GetSMSConfigurations and GetSMSTemplates turn a
 * DataRequest's properties into a dictionary of named SQL queries, and the combined result becomes
 * the response's DataList. ManageSMSConfiguration first runs ValidateManageSMSConfiguration, then
 * queues update, insert and delete statements, calling GetNextId for each new template, and sends
 * the whole queue in one ExecuteSQL call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.ShortMessage;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.ShortMessage;
using static Wrench_Shared.CObject;
using static Wrench_SQLBank.CSQLManager;

namespace PelvaNix
{
    /// <summary>
    /// Each public method holds UNDETERMINED_ERROR until its last step, so any early return or
    /// caught exception reports that code, and the details are left on the baton's messages.
    /// </summary>
    public class CShortMessage
    {
        /// <summary>
        /// Baton shared with every helper created in the methods. The methods here catch their own
        /// exceptions and record them on it, apart from GetNextId, which lets its NucleusException
        /// reach the caller.
        /// </summary>
        private CBaton moBaton;



        #region Constructors
        /// <summary>
        /// Creates a baton of its own, for use when the caller has none to pass in.
        /// </summary>
        public CShortMessage()
        {
            List<string> loMessage = null;

            try
            {
                moBaton = new CBaton();
            }
            catch (Exception loEx)
            {
                loMessage = new List<string>();
                loMessage.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SMS, SMSMessages.GENERAL_EXCP, loMessage, (int)HelpContextIDs.NONE), "", -1, -1, "",
                       (int)CMessages.MessageReaction.OKOnly, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode.GENERAL_EXCP),
                      null);
            }
        }

        /// <summary>
        /// Keeps the caller's baton object, so messages and status written by this class's methods
        /// are seen on the same object the caller holds.
        /// </summary>
        public CShortMessage(ref CBaton roBaton)
        {
            List<string> loMessage = null;

            try
            {
                //-- Accept the baton being passed in
                moBaton = roBaton;
            }
            catch (Exception loEx)
            {
                loMessage = new List<string>();
                loMessage.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SMS, SMSMessages.GENERAL_EXCP, loMessage, (int)HelpContextIDs.NONE), "", -1, -1, "",
                       (int)CMessages.MessageReaction.OKOnly, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode.GENERAL_EXCP),
                      null);
            }
        }

        #endregion

        #region Internal Procedures
        /// <summary>
        /// Reserves iIdentifierCount counter values from SMS_COUNTERS and returns an id with the
        /// native server id in front of them. A count of zero or less is treated as 1. Any failure
        /// throws a NucleusException rather than returning a code, so callers must catch it.
        /// </summary>
        private int GetNextId(CEnumerator.ShortMessage.Identifiers eIdentifier, int iIdentifierCount = 1)
        {
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            string lsSQL = string.Empty;
            string lsKeyColName = string.Empty;
            string lsCounterTable = string.Empty;
            int liServerId = -1;
            int liNextId = -1;
            int liIdentifier = -1;
            DataTable loDataSet = null;
            List<string> loParms = null;
            CDBManager loDBManager = null;

            try
            {
                loDiagnostics.WrenchDiagnosis();

                loDBManager = new CDBManager(ref moBaton);


                if (iIdentifierCount <= 0)
                {
                    iIdentifierCount = 1;
                }

                lsCounterTable = "SMS_COUNTERS";

                // TEMPLATE_ID reads the NEXT_SMS_ID column and TEMPLATE_OPERATION_ID reads the
                // NEXT_SMS_TEMPLATE_ID column. Any other identifier leaves the column name empty
                // when it is passed to the SQL builder.
                switch (eIdentifier)
                {
                    case CEnumerator.ShortMessage.Identifiers.TEMPLATE_ID:
                        lsKeyColName = "NEXT_SMS_ID";
                        break;
                    case CEnumerator.ShortMessage.Identifiers.TEMPLATE_OPERATION_ID:
                        lsKeyColName = "NEXT_SMS_TEMPLATE_ID";
                        break;
                }


                // The order table, column, count fills the placeholders of the
                // NUCLEUS_SELECT_NEXT_COUNTER statement, and the count is the step the counter is
                // moved by.
                loParms = new List<string>();
                loParms.Add(lsCounterTable);
                loParms.Add(lsKeyColName);
                loParms.Add(iIdentifierCount.ToString());

                lsSQL = GetSQL(Modules.DATABASES, DBSQLs.NUCLEUS_SELECT_NEXT_COUNTER, loParms);

                loDataSet = new DataTable();

                // A result other than RECORDS_FETCHED, and then an empty table, each stop the
                // method with its own exception, so no id is ever built from missing data.
                if (loDBManager.SQLOutOfTrans(lsSQL, ref loDataSet) != CEnumerator.ReturnCode.RECORDS_FETCHED)
                {
                    //-- Can't get the next ID
                    throw new NucleusException(CMsgManager.GetMessage((int)Modules.DATABASES, DBMessages.COULD_NOT_GET_NEXT_COUNTER));
                }

                if (loDataSet == null || loDataSet.Rows.Count <= 0)
                {
                    //-- Can't update next counter
                    throw new NucleusException(CMsgManager.GetMessage((int)Modules.DATABASES, DBMessages.COULD_NOT_UPDATE_COUNTER));

                }

                // An unparsable first cell leaves liIdentifier at 0 before the subtraction. As a
                // worked case, a returned 56 with a count of 3 gives 53.
                int.TryParse(loDataSet.Rows[0][0].ToString(), out liIdentifier);

                //Need to subtract the incremented value from the selected value.
                liIdentifier = liIdentifier - iIdentifierCount;

                //-- Get the server ID
                if ((int)loDBManager.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref liServerId) == -1
                    || liServerId <= 0)
                {
                    //-- Can't get the server ID
                    throw new NucleusException(CMsgManager.GetMessage((int)Modules.DATABASES, DBMessages.COULD_NOT_GET_SERVER_ID));
                }

                //-- The next ID is the server ID, followed by a zero and the counter value
                //-- e.g. server ID = 7
                //-- counter = 101
                //-- next ID = 70101
                int.TryParse(liServerId.ToString() + "0" + liIdentifier.ToString(), out liNextId);

                // The id is built as text, so it only parses while the server id, the 0 and the
                // counter together stay within int range. Server 21 with counter 4000000 gives
                // "2104000000", which fits. Counter 50000000 gives "21050000000", so TryParse
                // fails, liNextId stays 0 and this check throws. A negative counter makes the text
                // unparsable and ends the same way.
                if (liNextId < 1)
                {
                    //-- The ID is beyond the permissible limit
                    throw new NucleusException(CMsgManager.GetMessage((int)Modules.DATABASES, DBMessages.TXN_ID_OUT_OF_RANGE));
                }
            }
            finally
            {
                // Logs procedure exit both on success and when an exception leaves the method,
                // matching the entry call at the start.
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.PROCEDURE_EXIT);

                loDataSet = null;
                loDiagnostics = null;
                loDBManager = null;
                loParms = null;
            }

            // Only reached when every check passed, so the returned id is at least 1.
            return liNextId;
        }

        /// <summary>
        /// Returns the SMS configuration row, the provider list and one provider's detail rows as
        /// three named result sets. The provider comes from a request property named
        /// SMS_PROVIDER_ID, or otherwise from the configuration row.
        /// </summary>
        public CEnumerator.ReturnCode GetSMSConfigurations(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            CEnumerator.ReturnCode leRetVal = CEnumerator.ReturnCode.UNDETERMINED_ERROR;
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = new CDBManager(ref moBaton);
            CUtility loUtility = new CUtility(ref moBaton);
            CTools loTools = new CTools(ref moBaton);
            DataSet loDataSet = new DataSet();
            List<string> loMessage = null;
            List<string> loParms = null;
            Dictionary<string, string> loSQLDictionary = null;
            string lsFilter = string.Empty;
            int liProviderId = -1;

            try
            {
                loDiagnostics.WrenchDiagnosis();

                // A null request is reported as missing parameters and returns UNDETERMINED_ERROR.
                // The finally block still copies that code into ProcessStatus.
                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.VALIDATIONS, ValidationsMessages.MSG_MISSING_PARAMETERS, null, (int)HelpContextIDs.NONE), "", -1, -1, "",
                           (int)CMessages.MessageReaction.OKOnly, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode.GENERAL_EXCP), null);
                    return leRetVal;
                }

                // Property names are compared after ToUpper, so any case matches. Only int or long
                // values count, and if the property appears more than once the last numeric one
                // wins. A value given as the string "3" is ignored, and the id stays at -1.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string && ((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "SMS_PROVIDER_ID")
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            liProviderId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }
                }

                // With no usable id in the request, the provider recorded in the SMS configuration
                // row is used. If that row is missing, the method returns UNDETERMINED_ERROR
                // without adding a message.
                if (liProviderId < 0)
                {
                    loDataSet = new DataSet();

                    loDataSet = loDBManager.GetData(CSQLManager.GetSQL(Modules.SMS, SMSSQLs.SMS_SELECT_CONFIG), false);

                    if (loDataSet == null || loDataSet.Tables.Count == 0 || loDataSet.Tables[0].Rows.Count == 0)
                    {
                        return leRetVal;
                    }
                    int.TryParse(loDataSet.Tables[0].Rows[0]["SMS_PROVIDER_ID"].ToString(), out liProviderId);
                   
                }

                // The keys CONFIG_SMS, SMS_PROVIDERS and SMS_PROVIDER_DETAILS name the result sets
                // the caller finds in DataList. The configuration query is run again here so that
                // its row is part of the response.
                loSQLDictionary = new Dictionary<string, string>();

                loSQLDictionary.Add("CONFIG_SMS", CSQLManager.GetSQL(Modules.SMS, SMSSQLs.SMS_SELECT_CONFIG));
                loSQLDictionary.Add("SMS_PROVIDERS", CSQLManager.GetSQL(Modules.SMS, SMSSQLs.SMS_SELECT_SMS_PROVIDERS));

                loParms = new List<string>();
                // For example, provider id 4 becomes "4", the single placeholder value of the
                // detail query.
                loParms.Add(liProviderId.ToString());
                loSQLDictionary.Add("SMS_PROVIDER_DETAILS",CSQLManager.GetSQL(Modules.SMS, SMSSQLs.SMS_SELECT_SMS_PROVIDER_DETAILS, loParms));

                // oDataResponse must already exist; a null one throws and is caught below. Only
                // its DataList is replaced, so other members the caller set stay as they were.
                oDataResponse.DataList = loDBManager.GetData(loSQLDictionary).DataList;

                leRetVal = CEnumerator.ReturnCode.PROCESSING_COMPLETED;
            }
            catch (Exception loEx)
            {
                // Any exception is wrapped in the SMS GENERAL_EXCP message, with its text as the
                // single argument, and the method returns the initial UNDETERMINED_ERROR.
                loMessage = new List<string>();
                loMessage.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SMS, SMSMessages.GENERAL_EXCP, loMessage, (int)HelpContextIDs.NONE), "", -1, -1, "",
                       (int)CMessages.MessageReaction.OKOnly, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode.GENERAL_EXCP),
                      null);
            }
            finally
            {
                // Runs on every exit, including the early returns, so ProcessStatus matches the
                // returned code.
                moBaton.Messages.ProcessStatus = (int)leRetVal;
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.PROCEDURE_EXIT);
                loDiagnostics = null;
                loDBManager = null;
                loMessage = null;

                loParms = null;
                loSQLDictionary = null;
            }
            return leRetVal;
        }


        /// <summary>
        /// Returns SMS templates and template operations as up to two named result sets. Request
        /// properties pick a single template id and which sets to fetch. filterCriteria narrow only
        /// the template query.
        /// </summary>
        public CEnumerator.ReturnCode GetSMSTemplates(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            CEnumerator.ReturnCode leRetVal = CEnumerator.ReturnCode.UNDETERMINED_ERROR;
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = new CDBManager(ref moBaton);
            CUtility loUtility = new CUtility(ref moBaton);
            CTools loTools = new CTools(ref moBaton);
            DataSet loDataSet = new DataSet();
            List<string> loMessage = null;
            List<string> loParms = null;
            Dictionary<string, string> loSQLDictionary = null;
            string lsFilter = string.Empty;
            List<int> liOperationIds = null;
            int liTemplateId = -1;

            try
            {
                loDiagnostics.WrenchDiagnosis();

                if (oDataRequest == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)Modules.VALIDATIONS, ValidationsMessages.MSG_MISSING_PARAMETERS, null, (int)HelpContextIDs.NONE), "", -1, -1, "",
                           (int)CMessages.MessageReaction.OKOnly, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode.GENERAL_EXCP), null);
                    return leRetVal;
                }

                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    // Matching works as for SMS_PROVIDER_ID: the name in any case and an int or
                    // long value, with the last match winning. Zero or negative ids are ignored
                    // further down.
                    if (oDataRequest.objectProperties[i].PROPERTY is string && ((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "SMS_TEMPLATE_ID")
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            liTemplateId = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
                        }
                    }

                    // SMS_TEMPLATE_PROPERTIES lists which result sets to return: 0 selects the
                    // templates and 2 selects the operations. It may be a single number, a
                    // List<int>, or another value that the ToObject extension converts into a list
                    // of numbers.
                    if (oDataRequest.objectProperties[i].PROPERTY is string && ((string)oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "SMS_TEMPLATE_PROPERTIES")
                    {
                        if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                        {
                            liOperationIds = new List<int> { (int)oDataRequest.objectProperties[i].PROPERTY_VALUE };
                        }
                        else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<int> list)
                        {
                            liOperationIds = new List<int>();
                            liOperationIds = list;
                        }
                        else
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                liOperationIds = new List<int>();
                                liOperationIds.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }
                    }
                }

                // MakeFilterCondition turns the criteria into one condition. A non-empty condition
                // c is wrapped as " AND ( c )" so it can follow the query's own conditions.
                if(oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    lsFilter = loUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                    if(lsFilter.Length > 0)
                    {
                        lsFilter = " AND " + "( " + lsFilter + " )";
                    }
                }

                // The template id is appended after the criteria. For example, criteria c with id
                // 12 give " AND ( c ) AND SMS_TEMPLATE_ID = 12"; with no criteria only " AND
                // SMS_TEMPLATE_ID = 12" remains.
                if(liTemplateId > 0)
                {
                    lsFilter = lsFilter + " AND SMS_TEMPLATE_ID = " + liTemplateId;
                }

                loSQLDictionary = new Dictionary<string, string>();

                loParms = new List<string>();
                // The whole filter, possibly empty, is the single placeholder value of the
                // template query.
                loParms.Add(lsFilter.ToString());

                // Without the property, both queries run. A list holding neither 0 nor 2 leaves
                // the dictionary empty when it is passed to GetData.
                if (liOperationIds == null || liOperationIds.Contains(0))
                {
                    loSQLDictionary.Add("SMS_TEMPLATES", CSQLManager.GetSQL(Modules.SMS, SMSSQLs.SMS_SELECT_SMS_TEMPLATES, loParms));
                }

                if (liOperationIds == null || liOperationIds.Contains(2))
                {
                    // The operations query takes no parameters, so neither the filter nor the
                    // template id narrows it.
                    loSQLDictionary.Add("SMS_OPERATIONS", CSQLManager.GetSQL(Modules.SMS, SMSSQLs.SMS_SELECT_SMS_TEMPLATES_OPERATION));
                }

                oDataResponse.DataList = loDBManager.GetData(loSQLDictionary).DataList;

                leRetVal = CEnumerator.ReturnCode.PROCESSING_COMPLETED;
            }
            catch (Exception loEx)
            {
                loMessage = new List<string>();
                loMessage.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SMS, SMSMessages.GENERAL_EXCP, loMessage, (int)HelpContextIDs.NONE), "", -1, -1, "",
                       (int)CMessages.MessageReaction.OKOnly, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode.GENERAL_EXCP),
                      null);
            }
            finally
            {
                // Runs on every exit, so the early return for a null request also leaves
                // UNDETERMINED_ERROR in ProcessStatus.
                moBaton.Messages.ProcessStatus = (int)leRetVal;
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.PROCEDURE_EXIT);
                loDiagnostics = null;
                loDBManager = null;
                loMessage = null;

                loParms = null;
                loSQLDictionary = null;
                loUtility = null;
            }
            return leRetVal;
        }


        /// <summary>
        /// Writes provider settings and template changes from one SMSConfigurations object. Nothing
        /// is built unless validation passes. Statements are collected in loQuery and sent
        /// together, so no writes run until every statement is built, apart from the reads and the
        /// GetNextId counter calls made while building.
        /// </summary>
        public CEnumerator.ReturnCode ManageSMSConfiguration(SMSConfigurations oSMSConfigruations)
        {

            CEnumerator.ReturnCode leRetVal = CEnumerator.ReturnCode.UNDETERMINED_ERROR;
            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = new CDBManager(ref moBaton);
            DataSet loParamInfo = null;
            DataSet loDataSet = null;
            DataSet loExistingDataSet = null;
            List<string> loQuery = new List<string>();
            List<string> loParms;
            int liProviderId = -1;
            int liTemplateId = -1;


            try
            {
                loDiagnostics.WrenchDiagnosis();

                // Validation records its own messages, so a failure here just returns
                // UNDETERMINED_ERROR.
                if (ValidateManageSMSConfiguration(oSMSConfigruations) != CEnumerator.ReturnCode.PROCESSING_COMPLETED)
                {
                    return leRetVal;
                }

                if(oSMSConfigruations.sMSProviderDetails != null)
                {
                    // SMS_PROVIDER_ID must have a value here, since .Value on an empty nullable
                    // throws, and the catch below records that as plain text.
                    liProviderId = oSMSConfigruations.sMSProviderDetails.SMS_PROVIDER_ID.Value;

                    loParms = new List<string>(); 
                    loParms.Add(liProviderId.ToString());
                    loParms.Add("1");

                    // The stored detail row is read before any change, so that some fields left
                    // null in the request can keep their stored values below.
                    loExistingDataSet = loDBManager.GetData(CSQLManager.GetSQL(Modules.SMS, SMSSQLs.SMS_SELECT_SMS_PROVIDER_DETAILS, loParms), false);

                    loParamInfo = new DataSet();

                    CSQLManager.MakeParm(ref loParamInfo, "SMS_PROVIDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, liProviderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                    
                    loParms = new List<string>();

                    // The SET clause built from this one parameter writes SMS_PROVIDER_ID into the
                    // configuration update. That is the id GetSMSConfigurations falls back to when
                    // a request names no provider.
                    loParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParamInfo));

                    loQuery.Add(CSQLManager.GetSQL(Modules.SMS, SMSSQLs.SMS_UPDATE_CONFIG, loParms));

                    // A fresh parameter set holds only the provider columns. User name, password,
                    // version and entity id are included only when not null, so a null leaves that
                    // column out of the SET list, while an empty string is written as given.
                    loParamInfo = new DataSet();

                    if(oSMSConfigruations.sMSProviderDetails.SMS_ACCOUNT_USER_NAME != null)
                    {
                        CSQLManager.MakeParm(ref loParamInfo, "SMS_ACCOUNT_USER_NAME", CEnumerator.DBManager.DataTypes.STRING, oSMSConfigruations.sMSProviderDetails.SMS_ACCOUNT_USER_NAME, CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    if (oSMSConfigruations.sMSProviderDetails.SMS_ACCOUNT_PASSWORD != null)
                    {
                        CSQLManager.MakeParm(ref loParamInfo, "SMS_ACCOUNT_PASSWORD", CEnumerator.DBManager.DataTypes.STRING, oSMSConfigruations.sMSProviderDetails.SMS_ACCOUNT_PASSWORD, CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    if (oSMSConfigruations.sMSProviderDetails.SMS_VERSION != null)
                    {
                        CSQLManager.MakeParm(ref loParamInfo, "SMS_VERSION", CEnumerator.DBManager.DataTypes.STRING, oSMSConfigruations.sMSProviderDetails.SMS_VERSION, CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    if (oSMSConfigruations.sMSProviderDetails.SMS_PRINCIPLE_ENTITY_ID != null)
                    {
                        CSQLManager.MakeParm(ref loParamInfo, "SMS_PRINCIPLE_ENTITY_ID", CEnumerator.DBManager.DataTypes.STRING, oSMSConfigruations.sMSProviderDetails.SMS_PRINCIPLE_ENTITY_ID, CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    // Auth scheme, method and format fall back to the stored row when null, so
                    // they are written whenever a stored row exists. With neither a value nor a
                    // row, they are left out.
                    if (oSMSConfigruations.sMSProviderDetails.SMS_AUTH_SCHEME != null)
                    {
                        CSQLManager.MakeParm(ref loParamInfo, "SMS_AUTH_SCHEME", CEnumerator.DBManager.DataTypes.STRING, oSMSConfigruations.sMSProviderDetails.SMS_AUTH_SCHEME, CEnumerator.DBManager.DBOperators.EQUAL);
                    }
                    else if (loExistingDataSet != null && loExistingDataSet.Tables.Count > 0 && loExistingDataSet.Tables[0].Rows.Count > 0)
                    {
                        CSQLManager.MakeParm(ref loParamInfo, "SMS_AUTH_SCHEME", CEnumerator.DBManager.DataTypes.STRING, loExistingDataSet.Tables[0].Rows[0]["SMS_AUTH_SCHEME"].ToString(),
                            CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    if (oSMSConfigruations.sMSProviderDetails.SMS_METHOD != null)
                    {
                        CSQLManager.MakeParm(ref loParamInfo, "SMS_METHOD", CEnumerator.DBManager.DataTypes.STRING, oSMSConfigruations.sMSProviderDetails.SMS_METHOD, CEnumerator.DBManager.DBOperators.EQUAL);
                    }
                    else if (loExistingDataSet != null && loExistingDataSet.Tables.Count > 0 && loExistingDataSet.Tables[0].Rows.Count > 0)
                    {
                        CSQLManager.MakeParm(ref loParamInfo, "SMS_METHOD", CEnumerator.DBManager.DataTypes.STRING, loExistingDataSet.Tables[0].Rows[0]["SMS_METHOD"].ToString(),
                            CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    if (oSMSConfigruations.sMSProviderDetails.SMS_FROMAT != null)
                    {
                        CSQLManager.MakeParm(ref loParamInfo, "SMS_FROMAT", CEnumerator.DBManager.DataTypes.STRING, oSMSConfigruations.sMSProviderDetails.SMS_FROMAT, CEnumerator.DBManager.DBOperators.EQUAL);
                    }
                    else if (loExistingDataSet != null && loExistingDataSet.Tables.Count > 0 && loExistingDataSet.Tables[0].Rows.Count > 0)
                    {
                        CSQLManager.MakeParm(ref loParamInfo, "SMS_FROMAT", CEnumerator.DBManager.DataTypes.STRING, loExistingDataSet.Tables[0].Rows[0]["SMS_FROMAT"].ToString(),
                            CEnumerator.DBManager.DBOperators.EQUAL);
                    }

                    // A separate parameter set is used for the existence check, so that the
                    // provider id does not enter the SET list of the update.
                    loDataSet = new DataSet();

                    CSQLManager.MakeParm(ref loDataSet, "SMS_PROVIDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, liProviderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                    // An existing row is updated with the collected columns. Otherwise the id is
                    // added to the same set, and the two-argument GetSQL builds the statement from
                    // the table name and those parameters.
                    if (loDBManager.GetRowCount("SMS_PROVIDER_DETAILS", "SMS_PROVIDER_ID", loDataSet) > 0)
                    {
                        loParms = new List<string>();
                        loParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParamInfo));
                        loParms.Add(liProviderId.ToString());

                        loQuery.Add(CSQLManager.GetSQL(Modules.SMS, SMSSQLs.SMS_UPDATE_PROVIDER, loParms));
                    }
                    else
                    {
                        CSQLManager.MakeParm(ref loParamInfo, "SMS_PROVIDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, liProviderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                        loQuery.Add(CSQLManager.GetSQL("SMS_PROVIDER_DETAILS", loParamInfo));
                    }
                }

                // Each template entry is handled by its OPERATION_ID. REPLACETEMPLATE queues a
                // delete of its SMS_TEMPLATE_ID from the master table, UPDATE queues a content
                // change, INSERT queues a new row, and any other value adds nothing.
                if (oSMSConfigruations.sMSTemplates != null && oSMSConfigruations.sMSTemplates.Count > 0)
                {
                    for (int i = 0; i < oSMSConfigruations.sMSTemplates.Count; i++)
                    {
                        if (oSMSConfigruations.sMSTemplates[i].OPERATION_ID == (int)MANAGE_OPERATIONS.REPLACETEMPLATE)
                        {
                            liTemplateId = oSMSConfigruations.sMSTemplates[i].SMS_TEMPLATE_ID.Value;
                            loParms = new List<string>();
                            loParms.Add(liTemplateId.ToString());

                            loQuery.Add(CSQLManager.GetSQL(Modules.SMS, SMSSQLs.SMS_DELETE_SMS_TEMPLATE_MASTER, loParms));
                        }
                        else if(oSMSConfigruations.sMSTemplates[i].OPERATION_ID == (int)MANAGE_OPERATIONS.UPDATE)
                        {
                            liTemplateId = oSMSConfigruations.sMSTemplates[i].SMS_TEMPLATE_ID.Value;

                            loParamInfo = new DataSet();
                            CSQLManager.MakeParm(ref loParamInfo, "SMS_CONTENT", CEnumerator.DBManager.DataTypes.STRING, oSMSConfigruations.sMSTemplates[i].SMS_CONTENT, CEnumerator.DBManager.DBOperators.EQUAL);

                            loParms = new List<string>();
                            loParms.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, loParamInfo));
                            loParms.Add(liTemplateId.ToString());

                            loQuery.Add(CSQLManager.GetSQL(Modules.SMS, SMSSQLs.SMS_UPDATE_SMS_TEMPLATES_MASTER, loParms));
                        }
                        else if(oSMSConfigruations.sMSTemplates[i].OPERATION_ID == (int)MANAGE_OPERATIONS.INSERT)
                        {
                            // The new id is drawn from the NEXT_SMS_TEMPLATE_ID counter while the
                            // queue is being built, so it is used up even if ExecuteSQL later
                            // fails. A counter failure throws and is caught below.
                            liTemplateId = GetNextId(CEnumerator.ShortMessage.Identifiers.TEMPLATE_OPERATION_ID);
                            loParamInfo = new DataSet();
                            CSQLManager.MakeParm(ref loParamInfo, "SMS_TEMPLATE_ID", CEnumerator.DBManager.DataTypes.NUMBER, liTemplateId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref loParamInfo, "SMS_OPERATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, oSMSConfigruations.sMSTemplates[i].SMS_OPERATION_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref loParamInfo, "SMS_CONTENT", CEnumerator.DBManager.DataTypes.STRING, oSMSConfigruations.sMSTemplates[i].SMS_CONTENT, CEnumerator.DBManager.DBOperators.EQUAL);
                           
                            loQuery.Add(CSQLManager.GetSQL("SMS_TEMPLATE_MASTER", loParamInfo));
                        }
                    }
                }

                // With an empty queue, for example no provider details and no matching template
                // operations, nothing is executed and the method still reports
                // PROCESSING_COMPLETED.
                if (loQuery.Count > 0 && loDBManager.ExecuteSQL(loQuery) != CEnumerator.ReturnCode.PROCESSING_COMPLETED)
                {
                    return leRetVal;
                }

                leRetVal = CEnumerator.ReturnCode.PROCESSING_COMPLETED;
            }
            catch (Exception loEx)
            {
                // Only the raw exception text is recorded here, not the SMS GENERAL_EXCP message
                // used by the read methods, and ProcessStatus is not set.
                moBaton.Messages.Add(loEx.Message);
            }
            finally
            {
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.PROCEDURE_EXIT);
                loDataSet = null;
                loParamInfo = null;
                loDiagnostics = null;
                loDBManager = null;
                loQuery = null;
            }

            return leRetVal;
        }
               

        /// <summary>
        /// Checks an SMSConfigurations object before ManageSMSConfiguration builds any statement.
        /// It returns PROCESSING_COMPLETED only when all checks pass, and the first failure adds
        /// one message to the baton and ends the checks.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageSMSConfiguration(SMSConfigurations oSMSConfigurations)
        {
            CEnumerator.ReturnCode leRetVal = CEnumerator.ReturnCode.UNDETERMINED_ERROR;

            CDiagnostics loDiagnostics = new CDiagnostics(ref moBaton);
            CUtility loUtility = new CUtility(ref moBaton);
            CDBManager loDBManager = new CDBManager(ref moBaton);
            CTools loTools = new CTools(ref moBaton);
            DataSet loDataSet = null;
            List<string> loMessage = null;
            int iPriority = 1;
            bool lbIsValid = true;

            try
            {
                loDiagnostics.WrenchDiagnosis();

                // A missing object is reported with the SMS NO_PARAM message.
                if (oSMSConfigurations == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SMS, SMSMessages.NO_PARAM, null, (int)HelpContextIDs.NONE), "", -1, -1, "",
                           (int)CMessages.MessageReaction.OKOnly, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode.GENERAL_EXCP),
                      null);

                    return leRetVal;
                }

                // ValidateInputData runs before the SMS-specific checks. This method adds no
                // message of its own when that call fails.
                if(loUtility.ValidateInputData<SMSConfigurations>(oSMSConfigurations) != CEnumerator.ReturnCode.PROCESSING_COMPLETED)
                {
                    return leRetVal;
                }

                if (oSMSConfigurations.sMSProviderDetails != null)
                {
                    if (oSMSConfigurations.sMSProviderDetails.SMS_PROVIDER_ID.HasValue == true)
                    {
                        int liProviderId = oSMSConfigurations.sMSProviderDetails.SMS_PROVIDER_ID.Value;
                    }

                    if (iPriority == 0)
                    {
                        if (oSMSConfigurations.sMSProviderDetails.SMS_ACCOUNT_USER_NAME == null || oSMSConfigurations.sMSProviderDetails.SMS_ACCOUNT_USER_NAME == string.Empty ||
                            oSMSConfigurations.sMSProviderDetails.SMS_ACCOUNT_PASSWORD == null || oSMSConfigurations.sMSProviderDetails.SMS_ACCOUNT_PASSWORD == string.Empty ||
                            oSMSConfigurations.sMSProviderDetails.SMS_VERSION == null || oSMSConfigurations.sMSProviderDetails.SMS_VERSION == string.Empty ||
                            oSMSConfigurations.sMSProviderDetails.SMS_AUTH_SCHEME == null || oSMSConfigurations.sMSProviderDetails.SMS_AUTH_SCHEME == string.Empty ||
                            oSMSConfigurations.sMSProviderDetails.SMS_METHOD == null || oSMSConfigurations.sMSProviderDetails.SMS_METHOD == string.Empty ||
                            oSMSConfigurations.sMSProviderDetails.SMS_FROMAT == null || oSMSConfigurations.sMSProviderDetails.SMS_FROMAT == string.Empty)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SMS, SMSMessages.EMPTY_PROVIDER_DETAILS, null, (int)HelpContextIDs.NONE), "", -1, -1, "",
                                    (int)CMessages.MessageReaction.OKOnly, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode.GENERAL_EXCP),
                                   null);

                            return leRetVal;
                        }
                    }
                }
                if (oSMSConfigurations.sMSTemplates != null && oSMSConfigurations.sMSTemplates.Count > 0)
                {
                    for (int i = 0; i < oSMSConfigurations.sMSTemplates.Count; i++)
                    {


                        // An INSERT is refused when SMS_TEMPLATE_MASTER already holds a row with
                        // the same SMS_OPERATION_ID, so an insert never adds a second template for
                        // an operation already stored.
                        if (oSMSConfigurations.sMSTemplates[i].OPERATION_ID == (int)MANAGE_OPERATIONS.INSERT)
                        {
                            loDataSet = new DataSet();
                            CSQLManager.MakeParm(ref loDataSet, "SMS_OPERATION_ID", CEnumerator.DBManager.DataTypes.NUMBER, oSMSConfigurations.sMSTemplates[i].SMS_OPERATION_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            if (loDBManager.GetRowCount("SMS_TEMPLATE_MASTER", "SMS_OPERATION_ID", loDataSet) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SMS, SMSMessages.DATA_CONSTRAINT_INVALID, null, (int)HelpContextIDs.NONE), "", -1, -1, "",
                                                                   (int)CMessages.MessageReaction.OKOnly, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode.GENERAL_EXCP),
                                                                  null);
                                // break leaves the loop at the first invalid entry, so later
                                // entries are not checked.
                                lbIsValid = false;
                                break;

                            }
                        }

                        // INSERT and UPDATE both need a non-empty SMS_CONTENT, since that is the
                        // value they write. REPLACETEMPLATE entries are not checked here.
                        if ((oSMSConfigurations.sMSTemplates[i].OPERATION_ID == (int)MANAGE_OPERATIONS.INSERT) || (oSMSConfigurations.sMSTemplates[i].OPERATION_ID == (int)MANAGE_OPERATIONS.UPDATE))
                        {
                            if (oSMSConfigurations.sMSTemplates[i].SMS_CONTENT == null || oSMSConfigurations.sMSTemplates[i].SMS_CONTENT == string.Empty)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SMS, SMSMessages.EMPTY_INPUT, null, (int)HelpContextIDs.NONE), "", -1, -1, "",
                                      (int)CMessages.MessageReaction.OKOnly, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode.GENERAL_EXCP),
                                     null);
                                lbIsValid = false;
                                break;


                            }
                        }

                    }
                }

                // lbIsValid is cleared only by a failed template check, so reaching here with it
                // still true means every check passed.
                if (lbIsValid == true)
                    leRetVal = CEnumerator.ReturnCode.PROCESSING_COMPLETED;
            }

            catch (Exception loEx)
            {
                // Exceptions during validation, such as a failing row-count query, are reported as
                // VALIDATION_EXCP and leave UNDETERMINED_ERROR.
                loMessage = new List<string>();
                loMessage.Add(loEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SMS, SMSMessages.VALIDATION_EXCP, loMessage, (int)HelpContextIDs.NONE), "", -1, -1, "",
                       (int)CMessages.MessageReaction.OKOnly, null, CEnumerator.MessageType.Error, null, (CEnumerator.ReturnCode.GENERAL_EXCP),
                      null);
            }
            finally
            {
                // Logs procedure exit on every path, including the early returns above.
                loDiagnostics.WrenchDiagnosis(DiagnosisTrigger.PROCEDURE_EXIT);
                loDiagnostics = null;
                loDBManager = null;
                loUtility = null;
                loMessage = null;
            } return leRetVal;
        }
        #endregion
    }
}
