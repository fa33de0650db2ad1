/*
 * Provides helper operations that share the caller's moBaton, which gathers messages, and bracket
 * their work with diagnosis Start and End calls in finally blocks. The operations look up an
 * object's revision number, build and validate an input table for removing a mail mapping and run
 * the removal, and check whether a login's recorded workstation addresses fall inside IP ranges
 * configured for an order. Most methods report failure by adding a message to moBaton.Messages and
 * returning NoSuccess rather than throwing. RemoveMailMappingDetails runs
 * ValidateDataRemoveMailMapping itself before touching the database. IsProjectConfiguredIPAddress
 * calls IsInIPAddressRange once for each pairing of workstation address and configured range.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{

    /// <summary>
    /// Summary description for CUtility
    /// </summary>
    public partial class CUtility
    {

        #region Declaration Section

        #region Private Variables


        #endregion

        #endregion

        #region CORE
        /// <summary>
        /// Method to Get Object Revision Number
        /// </summary>
        /// <param name="oObject"></param>
        /// <param name="iObjectId"></param>
        /// <param name="iObjectRevisionNo"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetObjectRevision(CEnumerator.Objects oObject, int iObjectId, ref int iObjectRevisionNo)
        {
            // local variables
            CDiagnostics moDx = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;
            // Starts as NoSuccess, so every early return and every failed lookup reports failure
            // unless the success assignment below is reached.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.NoSuccess;
            List<string> saData = null;
            DataSet oDataSetWhereParameters = null;
            // Stays true unless the field lookup for the chosen object kind fails; it alone
            // decides success once a supported kind has been queried.
            bool bRecordFound = true;
            try
            {
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // Ids of zero or below are rejected with a GENERALTASK message before any database
                // object is created.
                if (iObjectId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERALTASK, 2, null), "", -1, -1, "", 1);
                    return oReturnCode;
                }
                moDBManager = new CDBManager(ref moBaton);
                saData = new List<string>();
                // INITIUM reads INT_REV_NO from DOC_INFO where IDOC_ID equals the id;
                // iObjectRevisionNo is handed by ref to GetFieldValue, which fills it.
                if (oObject == CEnumerator.Objects.INITIUM)
                {
                    oDataSetWhereParameters = new DataSet();
                    CSQLManager.MakeParm(ref oDataSetWhereParameters, "IDOC_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    if (moDBManager.GetFieldValue("DOC_INFO", "INT_REV_NO", ref iObjectRevisionNo, oDataSetWhereParameters) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.NUCLEUS, 258, null), "", -1, -1, "", 1);
                        bRecordFound = false;
                    }
                }
                else if (oObject == CEnumerator.Objects.SCHEDULE)
                {
                    // SCHEDULE reads TASK_REVNO from WBS_DETAILS where TASK_ID equals the id,
                    // using the same ref output.
                    oDataSetWhereParameters = new DataSet();
                    CSQLManager.MakeParm(ref oDataSetWhereParameters, "TASK_ID", CEnumerator.DBManager.DataTypes.INTEGER, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    if (moDBManager.GetFieldValue("WBS_DETAILS", "TASK_REVNO", ref iObjectRevisionNo, oDataSetWhereParameters) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SCHEDULING, 515, null), "", -1, -1, "", 1);
                        bRecordFound = false;
                    }
                }
                else
                {
                    // Any other object kind returns NoSuccess without adding a message, so callers
                    // see a failure with no explanation in moBaton.
                    oReturnCode = CEnumerator.ReturnCode.NoSuccess;
                    return oReturnCode;
                }
                if (bRecordFound)
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                // Exceptions are turned into a UTILITY message carrying the exception text, and
                // the method returns NoSuccess instead of rethrowing.
                saData = new List<string>();
                saData.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, saData), "", -1, -1, "", 1);
                oReturnCode = CEnumerator.ReturnCode.NoSuccess;
            }
            finally
            {
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                moDx = null;
                moDBManager = null;
                saData = null;
            }
            return oReturnCode;
        }

        #endregion
      

        #region Remove Mail Mapping

        /// <summary>
        /// Builds the expected shape of the remove-mail-mapping input: one INPUT_MAIN table with
        /// six INTEGER columns keyed on PROCESS_ID. There is no catch block, so an exception
        /// reaches the caller, while the finally block still logs the End diagnosis.
        /// </summary>
        public DataSet GetSchemaRemoveMailMapping()
        {
            //Local Variable Declaration
            CDiagnostics moDx = new CDiagnostics(ref moBaton);
            DataSet oDataSetSchema = null;
            DataTable oTable = null;

            try
            {
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);

                //Input: Common Part 
                oTable = new DataTable();
                oDataSetSchema = new DataSet();
                oTable.TableName = "INPUT_MAIN";

                //Input: Common Part 
                oTools.AddInputDataColumn(ref oTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                oTools.AddInputDataColumn(ref oTable, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                oTools.AddInputDataColumn(ref oTable, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                oTools.AddInputDataColumn(ref oTable, "SOURCE_STAGE_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                oTools.AddInputDataColumn(ref oTable, "DESTINATION_STAGE_ID", CEnumerator.DBManager.DataTypes.INTEGER, false, false);
                oTools.AddInputDataColumn(ref oTable, "RESPONSE", CEnumerator.DBManager.DataTypes.INTEGER, false, false);

                oDataSetSchema.Tables.Add(oTable);

                // Making PROCESS_ID the primary key means a DataSet filled against this schema
                // cannot hold two rows with the same PROCESS_ID.
                oDataSetSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSetSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                return oDataSetSchema;
            }
            finally
            {
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oTable = null;
                moDx = null;
            }
        }

        public CEnumerator.ReturnCode ValidateDataRemoveMailMapping(DataSet oDsInput)
        {
            //Local Variable Declaration
            CDiagnostics moDx = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.NoSuccess;
            string sTableName = string.Empty;
            string sColumnName = string.Empty;
            string sMandatoryColumns = string.Empty;
            List<CMessage> oMessages = null;
            List<string> saData = null;


            try
            {
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A null input throws, and the method's own catch turns that into a UTILITY
                // message and a NoSuccess result rather than letting it escape.
                if (oDsInput == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 2, null));
                }
                oMessages = new List<CMessage>();
                CTools oTools = new CTools(ref moBaton);

                sTableName = "INPUT_MAIN";
                // The checked columns and the mandatory columns are the same six names, so every
                // column of the schema must be present and filled.
                sColumnName = "PROCESS_ID, WF_TEAM_ID, OBJECT_TYPE, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, RESPONSE";
                sMandatoryColumns = "PROCESS_ID, WF_TEAM_ID, OBJECT_TYPE, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, RESPONSE";

                // ValidateInputDataTable collects its problems in oMessages instead of writing to
                // moBaton directly; the result stays NoSuccess when it returns false.
                if (oTools.ValidateInputDataTable(CEnumerator.Modules.UTILITY, ref oMessages, ref oDsInput, sTableName, sColumnName, sMandatoryColumns))
                {
                    oReturnCode = CEnumerator.ReturnCode.Success;
                }
                
            }
            catch (Exception oException)
            {
                saData = new List<string>();
                saData.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, saData), "", -1, -1, "", 1);
                oReturnCode = CEnumerator.ReturnCode.NoSuccess;
            }
            finally
            {
                // The collected validation messages are copied into moBaton here, so they reach
                // the caller whether validation passed, failed or threw.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                moDx = null;
                sTableName = null;
                sColumnName = null;
                sMandatoryColumns = null;
                oMessages = null;
                saData = null;
            }
            return oReturnCode;
        }

        public CEnumerator.ReturnCode RemoveMailMappingDetails(DataSet oDsInput)
        {
            //Local Variable Declaration
            CDiagnostics moDx = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.NoSuccess;
            CTools moTools = new CTools(ref moBaton);
            List<string> saData = null;
            List<string> saParameter = null;
            List<string> oListQuery = null;
            int iTeamId = -1;
            int iObjectId = -1;
            int iSrcStageId = -1;
            int iDestId = -1;
            int iResponse = -1;


            try
            {
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Validation runs first; if it fails, its messages are already in moBaton and
                // nothing is executed against the database.
                if (ValidateDataRemoveMailMapping(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return oReturnCode;
                }



                // Only the first row of INPUT_MAIN is read. int.TryParse sets its output to 0 when
                // parsing fails, so the -1 starting values are always overwritten. PROCESS_ID is
                // validated but not read here.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"].ToString(), out iTeamId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_TYPE"].ToString(), out iObjectId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SOURCE_STAGE_ID"].ToString(), out iSrcStageId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DESTINATION_STAGE_ID"].ToString(), out iDestId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RESPONSE"].ToString(), out iResponse);


                CDBManager moDBManager = new CDBManager(ref moBaton);
                #region  REMOVE MAIL MAPPING DETAILS

                // The parameter order is team, object type, source stage, destination stage,
                // response; both SQL templates below receive this same list.
                saParameter = new List<string>();
                saParameter.Add(iTeamId.ToString());
                saParameter.Add(iObjectId.ToString());
                saParameter.Add(iSrcStageId.ToString());
                saParameter.Add(iDestId.ToString());
                saParameter.Add(iResponse.ToString());
                oListQuery = new List<string>();
                // Two statements are sent together in a single ExecuteSQL call; a failure of that
                // call adds one UTILITY message and returns NoSuccess.
                oListQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, 2007, saParameter));
                oListQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, 2012, saParameter));
                if (moDBManager.ExecuteSQL(oListQuery) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 26, null), "", -1, -1, "", 1);
                    oReturnCode = CEnumerator.ReturnCode.NoSuccess;
                    return oReturnCode;
                }
                #endregion

                oReturnCode = CEnumerator.ReturnCode.Success;

            }
            catch (Exception oException)
            {
                saData = new List<string>();
                saData.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, saData), "", -1, -1, "", 1);
                oReturnCode = CEnumerator.ReturnCode.NoSuccess;
            }
            finally
            {
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                moDx = null;
                saData = null;
                saParameter = null;
                oListQuery = null;
            }
            return oReturnCode;
        }

        #endregion
        /// <summary>
        /// Check whether ip address is in the range
        /// </summary>
        /// <param name="sIPAddressStart"></param>
        /// <param name="sIPAddressEnd"></param>
        /// <param name="sIPAddress"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode IsInIPAddressRange(string sIPAddressStart, string sIPAddressEnd, string sIPAddress)
        {
            // local variables
            CDiagnostics moDx = new CDiagnostics(ref moBaton);
            // Stays NoSuccess on unparsable input, a family mismatch, an out-of-range byte or an
            // exception, so only a completed scan yields Success.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.NoSuccess;
            List<string> saData = null;
            IPAddress oIPAddressStart = null;
            IPAddress oIPAddressEnd = null;
            IPAddress oIPAddress = null;
            byte[] baIPAddressStart = null; // Store Ip Address in byte array : Start value of Subnet 
            byte[] baIPAddressEnd = null;// Store Ip Address in byte array: End value of Subnet 
            byte[] baIPAddress = null;  // Store Ip Address in byte array: Address of system which will start the server.
            bool bLowerBoundary = false; // to check whether the value is lower than ip start ip address=> out of range
            bool bUpperBoundary = false; // to check whether the value is higher than ip end ip address=> out of range
            try
            {
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools moTools = new CTools(ref moBaton);

                // All three strings must parse as IP addresses; an empty string fails TryParse, so
                // a missing bound or workstation value counts as out of range.
                if (!IPAddress.TryParse(sIPAddressStart, out oIPAddressStart) || !IPAddress.TryParse(sIPAddressEnd, out oIPAddressEnd) || !IPAddress.TryParse(sIPAddress, out oIPAddress))
                {
                    return oReturnCode;
                }
                // Ip address family to check whether two IP addresses are using the same protocol, they must both use InterNetwork (IPv4) or both use InterNetworkV6 (IPv6).
                if (oIPAddress.AddressFamily != oIPAddressStart.AddressFamily)
                {
                    return oReturnCode;
                }
                baIPAddressStart = oIPAddressStart.GetAddressBytes();
                baIPAddressEnd = oIPAddressEnd.GetAddressBytes();
                baIPAddress = oIPAddress.GetAddressBytes();

                // For IPv4 is 4, while for IPv6 is 16.
                bLowerBoundary = true; bUpperBoundary = true;

                // Compares the addresses byte by byte from the most significant byte, as an
                // inclusive range check. The loop stops early once both flags are false, because
                // an earlier byte has already placed the address strictly between the bounds.
                for (int i = 0; i < baIPAddressStart.Length && (bLowerBoundary || bUpperBoundary); i++)
                {
                    if ((bLowerBoundary && baIPAddress[i] < baIPAddressStart[i]) || (bUpperBoundary && baIPAddress[i] > baIPAddressEnd[i]))
                    {
                        return oReturnCode;
                    }
                    // Each flag stays true only while the address matches that bound exactly so
                    // far; once it differs, that bound can no longer be crossed.
                    bLowerBoundary &= (baIPAddress[i] == baIPAddressStart[i]);
                    bUpperBoundary &= (baIPAddress[i] == baIPAddressEnd[i]);
                }
                // Reached only when no byte fell below the start or above the end, so both
                // endpoints count as inside the range.
                oReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // Exceptions are logged as a FRAMEWORK message and the result stays NoSuccess, so
                // the caller treats a failing comparison as not matching.
                saData = new List<string>();
                saData.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FRAMEWORK, 1, saData), "", -1, -1, "", 1);
            }
            finally
            {
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                saData = null;
                moDx = null;
            }
            return oReturnCode;
        }

        /// <summary>
        /// This method check the IP Address of requestor logged in is configured for project.
        /// If the user is logged in through WebSite, hence no check is needed.
        /// </summary>
        /// <param name="iOrderId"></param>
        /// <param name="iLoginID"></param>
        /// <param name="bMessageRequried">bMessageRequried:1 Field Level - No Msg is required if Return code is failed; no Code 0; yes Code1</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode IsProjectConfiguredIPAddress(int iOrderId, int iLoginID, bool bMessageRequried)
        {
            // local variables
            CDiagnostics moDx = new CDiagnostics(ref moBaton);
            // Left as NoSuccess on every path that does not set it explicitly, including the catch
            // block.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.NoSuccess;
            List<string> saData = null;
            DataSet oDsRecord = null;
            List<string> saParameter = null;
            List<SQL> oListQuery = null;

            try
            {
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools moTools = new CTools(ref moBaton);

                // A login id of exactly -1 means no check applies and returns NotApplicable; this
                // test must precede the range test below, which would otherwise reject it.
                if (iLoginID == -1)
                {
                    oReturnCode = CEnumerator.ReturnCode.NotApplicable;
                    return oReturnCode;
                }

                // Other ids below 1, such as 0 or -2, return NoSuccess without a message, even
                // when bMessageRequried is true.
                if (iOrderId < 1 || iLoginID < 1)
                {
                    return oReturnCode;
                }
                CDBManager oDBManager = new CDBManager(ref moBaton);

                //Before this for Project CNFG: To check whether project is configured with allowed IP address
                oListQuery = new List<SQL>();
                saParameter = new List<string>();
                //To select from Project Configuration
                saParameter.Add(iOrderId.ToString());
                oListQuery.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.FRAMEWORK, 280), Parameter = saParameter });
                //To validate if
                saParameter = new List<string>();
                saParameter.Add(iOrderId.ToString());
                saParameter.Add(iLoginID.ToString());
                oListQuery.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.FRAMEWORK, 279), Parameter = saParameter });


                //To fetch from wftransaction- IP ADDRESS table
                saParameter = new List<string>();
                saParameter.Add(iLoginID.ToString());
                oListQuery.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, 302), Parameter = saParameter });

                oDsRecord = new DataSet();
                // The code reads Tables[0], Tables[1] and Tables[2] as the results of the three
                // queries in the order they were added. Table 0 holds rows with IP_ADDRESS_START
                // and IP_ADDRESS_END, table 1 comes from the order-and-login query, and table 2
                // holds WORKSTATION_ID values for the login.
                oDsRecord = oDBManager.GetData(oListQuery);

                //If IP address is allowed
                if (oDsRecord != null && oDsRecord.Tables.Count > 0 && oDsRecord.Tables[0].Rows.Count > 0)
                {
                    // Any row in table 1 skips the address comparison and grants Success directly.
                    if(oDsRecord.Tables[1].Rows.Count<1)
                    {
                        if (oDsRecord.Tables[2].Rows.Count > 0)
                        {
                            // Each workstation address is tried against each configured range, and
                            // the first match returns Success. With two addresses and three
                            // ranges, up to six comparisons are made.
                            for (int i = 0; i < oDsRecord.Tables[2].Rows.Count; i++)
                            {
                                for (int j = 0; j < oDsRecord.Tables[0].Rows.Count; j++)
                                {
                                    // Ranges whose end value is DBNull or empty are skipped; a
                                    // missing start value becomes an empty string, which fails to
                                    // parse, so that range never matches.
                                    if (oDsRecord.Tables[0].Rows[j]["IP_ADDRESS_END"] != DBNull.Value && oDsRecord.Tables[0].Rows[j]["IP_ADDRESS_END"].ToString().Length > 0)
                                    {
                                        // DBNull values turn into an empty string through
                                        // ToString, so each argument is either the stored text or
                                        // an empty string.
                                        if (IsInIPAddressRange(string.IsNullOrEmpty(oDsRecord.Tables[0].Rows[j]["IP_ADDRESS_START"].ToString()) ? "" : oDsRecord.Tables[0].Rows[j]["IP_ADDRESS_START"].ToString(), string.IsNullOrEmpty(oDsRecord.Tables[0].Rows[j]["IP_ADDRESS_END"].ToString()) ? "" : oDsRecord.Tables[0].Rows[j]["IP_ADDRESS_END"].ToString(), string.IsNullOrEmpty(oDsRecord.Tables[2].Rows[i]["WORKSTATION_ID"].ToString()) ? "" : oDsRecord.Tables[2].Rows[i]["WORKSTATION_ID"].ToString()) == CEnumerator.ReturnCode.Success)
                                        {
                                            oReturnCode = CEnumerator.ReturnCode.Success;
                                            return oReturnCode;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Success is returned when table 1 has at least one row.
                        oReturnCode = CEnumerator.ReturnCode.Success;
                        return oReturnCode;
                    }
                }
                else
                {
                    // No result set or no configured range rows means the order has no IP
                    // restriction, so access is allowed.
                    oReturnCode = CEnumerator.ReturnCode.Success;
                    return oReturnCode;
                }

                // Reached only when ranges exist, table 1 is empty and no workstation address
                // matched; the message is added only if the caller asked for one.
                if (bMessageRequried)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1403, null), "", -1, -1, "", 1);

                }
                oReturnCode = CEnumerator.ReturnCode.NoSuccess;
            }
            catch (Exception oException)
            {
                // An exception in the queries or the table access is logged as a FRAMEWORK
                // message, and the result stays NoSuccess.
                saData = new List<string>();
                saData.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FRAMEWORK, 1, saData), "", -1, -1, "", 1);
            }
            finally
            {
                moDx.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                saData = null;
                moDx = null;
                oListQuery = null;
                saParameter = null;
                oDsRecord = null;
            }
            return oReturnCode;

        }
    }
}
