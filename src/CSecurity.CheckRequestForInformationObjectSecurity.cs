/*
 * Reads the security operation log and decides a user's access to joint measurement sheets,
 * requests for information and shared files. The two object checks follow one path: find the order
 * behind the object, require the user to be linked to that order, map the object right to a
 * project right, get the order's genealogy key, and ask GetSecurityAccess at Genealogy level.
 * IsFileSharedCheck runs three count queries in a fixed order and returns on the first match.
 * Every method works through the shared moBaton, wraps its work in entry and exit diagnoses, and
 * reports problems by adding warning messages to moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using System.Data;
using System.Data.SqlClient;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Newtonsoft.Json;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    /// <summary>
    /// The CSecurity class provides the business logic related to security configuration. This includes
    /// managing security groups and users and their access to program modules.
    /// </summary>
    public partial class CSecurity
    {
        #region Methods
        #region "GetOperationDetails"
        /// <summary>
        /// Call Procedure for configure operation log and their specifications details
        /// </summary>
        /// <param name="oDataRequest" type="DataRequest">
        /// Filter Value
        /// </param>
        /// <returns>DataResponse</returns> 
        public DataResponse GetSecuirtyOperationLog(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse dRes = new DataResponse();
            List<string> arrSQLParms = null;
            List<string> arrMsgParms = null;
            Dictionary<string, string> arrSQL = null;
            string sSQL = string.Empty;
            String sFilterCond = string.Empty;
            string sOperand = string.Empty;

            try
            {
                // The entry diagnosis pairs with the exit diagnosis in the finally block, which
                // also runs when the catch below handles an exception.
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                oDBManager = new CDBManager(ref moBaton);

                // Scans the request properties for GROUP_DESC, ignoring case. A null
                // objectProperties list throws here, so the method ends in the catch block and
                // returns the empty response created above.
                for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                {
                    if (oDataRequest.objectProperties[i].PROPERTY is string && oDataRequest.objectProperties[i].PROPERTY.ToUpper().Equals("GROUP_DESC"))
                    {
                        string sGroupDesc = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                    }
                }
                // MakeFilterCondition turns the criteria into SQL condition text. A non-empty
                // result gets a leading AND. An empty result adds nothing.
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    //----Converting filter criteria to sql format
                    sFilterCond = oUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                    if (sFilterCond.Length > 0)
                    {
                        sFilterCond = " AND " + sFilterCond.Trim();
                    }
                }
                //----in order to check whether given filter criteria is on role descrpition or not
                if (oDataRequest.filterCriteria == null || oDataRequest.filterCriteria.Where(x => x.PROPERTY == "GROUP_DESC").Count() < 1)
                {
                    // Unless a criterion filters on GROUP_DESC, rows are limited to primary
                    // groups. This property match is exact, unlike the upper-cased check above.
                    // Example: with no criteria, sFilterCond becomes " AND UIG.IS_PRIMARY = 1".
                    // With only a GROUP_DESC criterion, it holds just the converted criteria.
                    sFilterCond = sFilterCond + " AND " + "UIG.IS_PRIMARY = 1";
                }
                arrSQL = new Dictionary<string, string>();
                arrSQLParms = new List<string>();
                // The whole condition string is the only parameter passed to query 53 of the
                // security module.
                arrSQLParms.Add(sFilterCond);
                sSQL = CSQLManager.GetSQL(Modules.SECURITY_MAINTENANCE_MODULE, 53, arrSQLParms);
                // Rows are sorted by LOG_ID ascending and returned under the table name
                // SECURITY_OPERATION_LOG.
                sSQL = CSQLManager.MakeOrder(sSQL, "LOG_ID", DBManager.OrderBy.SortAsc);
                arrSQL.Add("SECURITY_OPERATION_LOG", sSQL);
                dRes = oDBManager.GetData(arrSQL, false);
                // ProcessStatus is set to 1 only when the query ran without throwing.
                moBaton.Messages.ProcessStatus = 1;
            }//----End Try
            catch (Exception eX)
            {
                // Any exception becomes warning message 1, carrying the exception text, with a
                // ConfigurationException code. The method still returns dRes, which stays the
                // empty response if GetData did not finish.
                arrMsgParms = new List<string>();
                arrMsgParms.Add(eX.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SECURITY_MAINTENANCE_MODULE, 1, arrMsgParms, 1), String.Empty, -1, -1, String.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Warning, null, Wrench_Shared.CEnumerator.ReturnCode.ConfigurationException, null);
            }//----End Catch
            finally
            {
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostic = null;
                oDBManager = null;
                oUtility = null;
                arrSQLParms = null;
                arrMsgParms = null;
            }
            return dRes;
        }//----End GetSecuirtyOperationLog() Method       
        #endregion
        #region CheckJointMeasurementSheetObjectSecurity
        public Wrench_Shared.CEnumerator.SecurityAccess CheckJointMeasurementSheetObjectSecurity(int iObjectID, Wrench_Shared.CEnumerator.JointMeasurementSheet.Security eSecurityType, string sLoginName)
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            int iGenoKey = -1;
            // Deny is the starting value, so the early return for a user not linked to the order
            // reports Deny.
            Wrench_Shared.CEnumerator.SecurityAccess eSecurityAccess = Wrench_Shared.CEnumerator.SecurityAccess.Deny;
            DataSet oDataSet = null;
            string sMsg = string.Empty;
            string sFunctionName = string.Empty;
            int iOrderID = -1;
            Wrench_Shared.CEnumerator.Project.Security eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.None;

            try
            {
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                oDBManager = new CDBManager(ref moBaton);


                // A login that is blank or only spaces, or an id below 1, throws instead of
                // returning Deny.
                if (iObjectID < 1 || sLoginName.Trim().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.SECURITY_MAINTENANCE_MODULE, 2));
                }

                // For CreateNew, iObjectID is used directly as the order id. Every other right
                // reads ORDER_ID from JMS_HDR by JMS_ID.
                if (eSecurityType == Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.CreateNew)
                {
                    iOrderID = iObjectID;
                }
                else
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "JMS_ID", DBManager.DataTypes.Number, iObjectID.ToString(), DBManager.DBOperators.Equal);

                    // A return code equal to -1 throws message 293 of the sheet module.
                    if ((int)oDBManager.GetFieldValue("JMS_HDR", "ORDER_ID", ref iOrderID, oDataSet) == -1)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.JMS_MAINTENANCE_MODULE, 293));
                    }
                }

                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", DBManager.DataTypes.Number, iOrderID.ToString(), DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", DBManager.DataTypes.Text, sLoginName, DBManager.DBOperators.Equal);

                // The user must be listed as a resource of the order. Otherwise message 44 is
                // logged and Deny is returned before any role lookup.
                if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSet) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SECURITY_MAINTENANCE_MODULE, 44), String.Empty, -1, -1, String.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Warning, null, Wrench_Shared.CEnumerator.ReturnCode.ConfigurationException, null);
                    return eSecurityAccess;
                }

                // Maps the sheet right to the project right that GetSecurityAccess checks. For
                // example, Delete and isEdit both become JMSLevel3. A right with no case here
                // keeps Project.Security.None.
                switch (eSecurityType)
                {

                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.CreateNew:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.JMSLevel1;
                        break;
                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.UpdateNonDelete:
                    // ManageJMS asks an edit of a sheet as isPost, its removal as isEdit (below).
                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.isPost:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.JMSLevel2;
                        break;
                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.Submit:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.JMSLevel4;
                        break;
                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.Approve:
                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.Approve_JMS:
                    // An edit of a posted sheet (isUnPost) writes only the approver's quantities.
                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.isUnPost:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.JMSLevel5;
                        break;
                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.Reject:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.JMSLevel6;
                        break;
                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.Delete:
                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.isEdit:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.JMSLevel3;
                        break;
                    // GetJMSDetails and GetJMSSummary read a sheet.
                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.CAN_READ_JOINTMEASUREMENTSHEET:
                    case Wrench_Shared.CEnumerator.JointMeasurementSheet.Security.ReadAccess:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.ViewJointMeasurementSheet;
                        break;
                }

                CGenealogy oGenealogy = new CGenealogy(ref moBaton);
                // The role check runs against the order's genealogy key. A key below 1 means the
                // order has no lineage record, which gives Deny with message 60 of the order
                // module.
                iGenoKey = oGenealogy.GetObjectGenokey(Wrench_Shared.CEnumerator.Objects.Order, iOrderID);
                if (iGenoKey < 1)
                {
                    eSecurityAccess = Wrench_Shared.CEnumerator.SecurityAccess.Deny;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ORDER_MODULE, 60), String.Empty, -1, -1, String.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Warning, null, Wrench_Shared.CEnumerator.ReturnCode.ConfigurationException, null);
                    return eSecurityAccess;
                }

                // The result comes from the user's roles on the order's lineage for the mapped
                // project right.
                eSecurityAccess = GetSecurityAccess(Wrench_Shared.CEnumerator.SecurityLevel.Genealogy, eProjectSecurity, sLoginName, ref sFunctionName, iGenoKey);

                // ReadOnly is not enough for any sheet right, read rights included. It is turned
                // into Deny with message 45.
                if (eSecurityAccess == Wrench_Shared.CEnumerator.SecurityAccess.Deny || eSecurityAccess == Wrench_Shared.CEnumerator.SecurityAccess.ReadOnly)
                {
                    eSecurityAccess = Wrench_Shared.CEnumerator.SecurityAccess.Deny;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SECURITY_MAINTENANCE_MODULE, 45), String.Empty, -1, -1, String.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Warning, null, Wrench_Shared.CEnumerator.ReturnCode.ConfigurationException, null);
                    return eSecurityAccess;
                }
                else if (eSecurityAccess == Wrench_Shared.CEnumerator.SecurityAccess.ReadWrite)
                {
                    // ReadWrite is returned as it is. A value that is neither Deny, ReadOnly nor
                    // ReadWrite skips both branches and is returned unchanged after the finally
                    // block.
                    eSecurityAccess = Wrench_Shared.CEnumerator.SecurityAccess.ReadWrite;
                    return eSecurityAccess;
                }


            }//----End Try
            finally
            {
                // Runs on every return and on exceptions, so the exit diagnosis always pairs with
                // the entry.
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostic = null;
                oDBManager = null;
            }//----End Finally
            return eSecurityAccess;
        }//----End CheckJointMeasurementSheetObjectSecurity() Method       
        #endregion

        #region CheckRequestForInformationObjectSecurity
        /// <summary>
        /// Follows the sheet check's path but reads the RFI header, has a second way to pass the
        /// membership test, and maps to the RFI levels.
        /// </summary>
        public Wrench_Shared.CEnumerator.SecurityAccess CheckRequestForInformationObjectSecurity(int iObjectID, Wrench_Shared.CEnumerator.RequestForInformation.Security eSecurityType, string sLoginName)
        {
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            int iGenoKey = -1;
            Wrench_Shared.CEnumerator.SecurityAccess eSecurityAccess = Wrench_Shared.CEnumerator.SecurityAccess.Deny;
            DataSet oDataSet = null;
            DataSet oDataReltSet = null;
            List<string> oParms = null;
            string sMsg = string.Empty;
            string sFunctionName = string.Empty;
            int iOrderID = -1;
            Wrench_Shared.CEnumerator.Project.Security eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.None;

            try
            {
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                oDBManager = new CDBManager(ref moBaton);


                if (iObjectID < 1 || sLoginName.Trim().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.SECURITY_MAINTENANCE_MODULE, 2));
                }

                // CreateNew takes iObjectID as the order id. Otherwise ORDER_ID is read from
                // RFI_HDR by RFI_ID, and any result other than Success throws message 6 of the
                // request module.
                if (eSecurityType == Wrench_Shared.CEnumerator.RequestForInformation.Security.CreateNew)
                {
                    iOrderID = iObjectID;
                }
                else
                {
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "RFI_ID", DBManager.DataTypes.Number, iObjectID.ToString(), DBManager.DBOperators.Equal);

                    if (oDBManager.GetFieldValue("RFI_HDR", "ORDER_ID", ref iOrderID, oDataSet) != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        throw new NucleusException(CMsgManager.GetMessage(Modules.REQUEST_FOR_INFORMATION_MODULE, 6));
                    }
                }

                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", DBManager.DataTypes.Number, iOrderID.ToString(), DBManager.DBOperators.Equal);
                CSQLManager.MakeParm(ref oDataSet, "LOGIN_NAME", DBManager.DataTypes.Text, sLoginName, DBManager.DBOperators.Equal);

                // Unlike the sheet check, a user who is not a resource of the order is not refused
                // yet. Query 14 of the request module runs, limited to this request id and this
                // login, and a returned row lets the check go on to the role lookup.
                if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDataSet) < 1)
                {
                    oParms = new List<string>();
                    // The login is written into the condition text with its single quotes doubled.
                    oParms.Add(" AND RH.RFI_ID = " + iObjectID + " AND UM.LOGIN_NAME = *_ZENDAVO_SINGLE_QUOTES_*" + sLoginName.Replace("'", "''").Replace("*_ZENDAVO_SINGLE_QUOTES_*", "*_ZENDAVO_SINGLE_QUOTES_**_ZENDAVO_SINGLE_QUOTES_*") + "*_ZENDAVO_SINGLE_QUOTES_*");
                    oDataReltSet = oDBManager.GetData(CSQLManager.GetSQL(Modules.REQUEST_FOR_INFORMATION_MODULE, 14, oParms), false);

                    // A null result or a result with no tables gives Deny with message 6 of the
                    // request module. An empty first table gives Deny with message 44, as in the
                    // sheet check.
                    if (oDataReltSet == null || oDataReltSet.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.REQUEST_FOR_INFORMATION_MODULE, 6), String.Empty, -1, -1, String.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Warning, null, Wrench_Shared.CEnumerator.ReturnCode.ConfigurationException, null);
                        return eSecurityAccess;
                    }
                    else if (oDataReltSet.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SECURITY_MAINTENANCE_MODULE, 44), String.Empty, -1, -1, String.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Warning, null, Wrench_Shared.CEnumerator.ReturnCode.ConfigurationException, null);
                        return eSecurityAccess;
                    }
                }

                // Only six RFI rights have a case here. For example, CreateNew becomes RFILevel1
                // and Delete becomes RFILevel3. Any other right keeps Project.Security.None when
                // it is passed to GetSecurityAccess.
                switch (eSecurityType)
                {

                    case Wrench_Shared.CEnumerator.RequestForInformation.Security.CreateNew:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.RFILevel1;
                        break;
                    case Wrench_Shared.CEnumerator.RequestForInformation.Security.UpdateNonDelete:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.RFILevel2;
                        break;
                    case Wrench_Shared.CEnumerator.RequestForInformation.Security.Submit:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.RFILevel4;
                        break;
                    case Wrench_Shared.CEnumerator.RequestForInformation.Security.Approve:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.RFILevel5;
                        break;
                    case Wrench_Shared.CEnumerator.RequestForInformation.Security.Reject:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.RFILevel6;
                        break;
                    case Wrench_Shared.CEnumerator.RequestForInformation.Security.Delete:
                        eProjectSecurity = Wrench_Shared.CEnumerator.Project.Security.RFILevel3;
                        break;
                }

                CGenealogy oGenealogy = new CGenealogy(ref moBaton);
                // A genealogy key below 1 gives Deny with message 60 of the order module before
                // any role lookup.
                iGenoKey = oGenealogy.GetObjectGenokey(Wrench_Shared.CEnumerator.Objects.Order, iOrderID);
                if (iGenoKey < 1)
                {
                    eSecurityAccess = Wrench_Shared.CEnumerator.SecurityAccess.Deny;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ORDER_MODULE, 60), String.Empty, -1, -1, String.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Warning, null, Wrench_Shared.CEnumerator.ReturnCode.ConfigurationException, null);
                    return eSecurityAccess;
                }

                // The user's roles on the order's lineage decide the result for the mapped RFI
                // level.
                eSecurityAccess = GetSecurityAccess(Wrench_Shared.CEnumerator.SecurityLevel.Genealogy, eProjectSecurity, sLoginName, ref sFunctionName, iGenoKey);

                // As in the sheet check, ReadOnly counts as Deny, with message 45. ReadWrite
                // returns at once. Any other value is returned unchanged after the finally block.
                if (eSecurityAccess == Wrench_Shared.CEnumerator.SecurityAccess.Deny || eSecurityAccess == Wrench_Shared.CEnumerator.SecurityAccess.ReadOnly)
                {
                    eSecurityAccess = Wrench_Shared.CEnumerator.SecurityAccess.Deny;
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.SECURITY_MAINTENANCE_MODULE, 45), String.Empty, -1, -1, String.Empty, 1, null, Wrench_Shared.CEnumerator.MessageType.Warning, null, Wrench_Shared.CEnumerator.ReturnCode.ConfigurationException, null);
                    return eSecurityAccess;
                }
                else if (eSecurityAccess == Wrench_Shared.CEnumerator.SecurityAccess.ReadWrite)
                {
                    eSecurityAccess = Wrench_Shared.CEnumerator.SecurityAccess.ReadWrite;
                    return eSecurityAccess;
                }


            }//----End Try
            finally
            {
                // The exit diagnosis runs on every return and on exceptions.
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostic = null;
                oDBManager = null;
            }//----End Finally
            return eSecurityAccess;
        }//----End CheckRequestForInformationObjectSecurity() Method       
        #endregion

        /// <summary>
        /// Method to check the shred status of file in datacloset.
        /// </summary>
        /// <param name="iFileId">Refernce File Id</param>
        /// <param name="sLoginName">Refernce Login Name</param>
        /// <returns>Return status file's shared status</returns>
        public Wrench_Shared.CEnumerator.SecurityAccess IsFileSharedCheck(int iFileId, string sLoginName)
        {
            //----Call diagnostic utility to formalize the stack trace
            CDiagnostics oDiagnostic = new CDiagnostics(ref moBaton);
            //----Declare local vars
            CDBManager oDBManager;
            // ReadOnly is returned when none of the three queries matches, which is the same
            // result as a match on query 57.
            Wrench_Shared.CEnumerator.SecurityAccess eRet = Wrench_Shared.CEnumerator.SecurityAccess.ReadOnly;
            string sSQL = string.Empty;
            String sCAOForClientSQL = string.Empty;
            List<string> oSQLParms = null;

            DataSet oDataSet = null;
            try
            {
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                oDBManager = new CDBManager(ref moBaton);

                //----Ensure that we received valid params
                if (iFileId < 1 || sLoginName.Trim().Length == 0)
                {
                    // Invalid input throws rather than returning an access value.
                    throw new NucleusException(CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SECURITY_MAINTENANCE_MODULE, 2));
                }//----End if

                // Each of the three queries takes the same two parameters, the file id and then
                // the login.
                oSQLParms = new List<string>();
                oSQLParms.Add(iFileId.ToString());
                oSQLParms.Add(sLoginName);
                // check if the file selected for file id and login name is shared by company contract admin or not
                sSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SECURITY_MAINTENANCE_MODULE, 55, oSQLParms);
                oDataSet = new DataSet();
                oDataSet = oDBManager.GetData(sSQL, false);

                // A query matches only when the first row's CNT reads exactly "1". A count of 0 or
                // 2 does not match and moves on to the next query.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["CNT"].ToString() == "1")
                {
                    // The queries run in the order 55, 57, 56 and the first match wins. A file
                    // matching both 55 and 56 therefore gives ReadWrite.
                    eRet = Wrench_Shared.CEnumerator.SecurityAccess.ReadWrite;
                    return eRet;
                }

                oSQLParms = new List<string>();
                oSQLParms.Add(iFileId.ToString());
                oSQLParms.Add(sLoginName);
                // check if the file selected for file id and login name is shared by contractor contract admin or not
                sSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SECURITY_MAINTENANCE_MODULE, 57, oSQLParms);
                oDataSet = new DataSet();
                oDataSet = oDBManager.GetData(sSQL, false);

                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["CNT"].ToString() == "1")
                {
                    // A match on query 57 returns ReadOnly, the same value as the default.
                    eRet = Wrench_Shared.CEnumerator.SecurityAccess.ReadOnly;
                    return eRet;
                }

                oSQLParms = new List<string>();
                oSQLParms.Add(iFileId.ToString());
                oSQLParms.Add(sLoginName);
                // check if the file selected for file id and login name is shared by client admin default library or not
                sSQL = CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SECURITY_MAINTENANCE_MODULE, 56, oSQLParms);
                oDataSet = new DataSet();
                oDataSet = oDBManager.GetData(sSQL, false);

                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0 && oDataSet.Tables[0].Rows[0]["CNT"].ToString() == "1")
                {
                    // Deny is given only when query 56 matches and neither earlier query did.
                    eRet = Wrench_Shared.CEnumerator.SecurityAccess.Deny;
                    return eRet;
                }
            }//----End Try
            finally
            {
                //----Perform garbage collection
                oDiagnostic.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostic = null;
                oDataSet = null;
                oDBManager = null;
                oSQLParms = null;
            }//----End Finally
            // Reached when no query matched, so eRet still holds ReadOnly.
            return eRet;
        }//----End IsFileSharedCheck() Method
        #endregion
    }
}
