using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using System.Web;

namespace PelvaNix
{
    /// <summary>
    /// This module includes all the services that are to be 
    /// performed through Security 
    /// </summary>
    /// 

    public partial class CSecurity
    {
        #region Non-conformance Object Security
        private CEnumerator.SecurityAccess CheckNonConformanceQualityObjectSecurity(int iObjectId, CEnumerator.NCRQuality.Security eSecurityType, string sLoginName, CEnumerator.Objects eObjects)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.SecurityAccess eAccess = CEnumerator.SecurityAccess.NOACCESS;
            DataSet oDstemp;
            string sRoleGroups = string.Empty;
            string sMessage = string.Empty;
            int iOrderID = -1;


            try
            {
                //Check Diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                //Start Validation

                //If they do not send the login name as an argument.
                if (sLoginName.Trim().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_OBJECT_ID_NULL));
                }

                //If the Object Id is not passed we cannot get the security, we need to throw an Exception here
                if (eSecurityType != CEnumerator.NCRQuality.Security.PROJECT_SECURITY && iObjectId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_OBJECT_ID_NULL));
                }
                //Create a database access object
                CDBManager oDb = new CDBManager(ref moBaton);

                //If Security Type is of Object Type, then we cannot get any Order ID through the ObjectId itself, hence we need to get a little more information out.
                if (eSecurityType == CEnumerator.NCRQuality.Security.OBJECT_SECURITY)
                {
                    if (eObjects == CEnumerator.Objects.NCR_QUALITY)
                    {
                        oDstemp = new DataSet();
                        CSQLManager.MakeParm(ref oDstemp, "NCR_ID", CEnumerator.DBManager.DataTypes.INTY, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                        CSQLManager.MakeParm(ref oDstemp, "NCR_TYPE_ID", CEnumerator.DBManager.DataTypes.INTY, ((int)CEnumerator.NCRTypOthers.QUALITY).ToString(), CEnumerator.DBManager.DBOperators.EQ);

                        if ((int)oDb.GetFieldValue<int>("NCR_HDR", "ORDER_ID", ref iOrderID, oDstemp) == -1)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.VALIDATION, CMsgManager.MESSAGE.FAIL_NON_CONFORMANCE_QUALITY_NULL));
                        }
                    }
                    else if (eObjects == CEnumerator.Objects.NCR_QUALITY_GROUP)
                    {
                        oDstemp = new DataSet();
                        CSQLManager.MakeParm(ref oDstemp, "NCR_GROUP_ID", CEnumerator.DBManager.DataTypes.INTY, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                        CSQLManager.MakeParm(ref oDstemp, "NCR_TYPE_ID", CEnumerator.DBManager.DataTypes.INTY, ((int)CEnumerator.NCRTypOthers.QUALITY).ToString(), CEnumerator.DBManager.DBOperators.EQ);

                        if ((int)oDb.GetFieldValue<int>("NCR_GROUP_HDR", "ORDER_ID", ref iOrderID, oDstemp) == -1)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.VALIDATION, CMsgManager.MESSAGE.FAIL_NON_CONFORMANCE_GROUP_QUALITY_NULL));
                        }
                    }
                }

                //If the Security Type is PROJECT SECURITY, then we do not require to execute the above block
                if (eSecurityType == CEnumerator.NCRQuality.Security.PROJECT_SECURITY)
                {
                    iOrderID = iObjectId;

                }

                //Validate Project Security
                if ((iOrderID > 0))
                {
                    eAccess = GetSecurityAccess(CEnumerator.SecurityLevel.PROJECT, eSecurityType, sLoginName, ref sRoleGroups, iOrderID);
                    if (eAccess == CEnumerator.SecurityAccess.NOACCESS)
                    {
                        eAccess = CEnumerator.SecurityAccess.NOACCESS;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_USER_DOES_NOT_HAVE_NECESSARY_SECURITY));
                        return eAccess;
                    }
                    else if (eAccess == CEnumerator.SecurityAccess.EVERYTHING)
                    {
                        //User Has Everything, You need not proceed forward.
                        eAccess = CEnumerator.SecurityAccess.EVERYTHING;
                        return eAccess;
                    }
                }

                //Seems the user does not have Project Security, hence try SD level role security
                eAccess = GetSecurityAccess(CEnumerator.SecurityLevel.SD_PROJECTRISK, eSecurityType, sLoginName, ref sRoleGroups, iObjectId);

                if (eAccess == CEnumerator.SecurityAccess.NOACCESS || eAccess == CEnumerator.SecurityAccess.READ_ONLY)
                {
                    eAccess = CEnumerator.SecurityAccess.NOACCESS;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_USER_DOES_NOT_HAVE_NECESSARY_SECURITY));
                    return eAccess;
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDstemp = null;
            }

            return eAccess;
        }
        #endregion

        #region Non-conformance Safety Security
        private CEnumerator.SecurityAccess CheckNonConformanceSafetyObjectSecurity(int iObjectId, CEnumerator.NCRSafety.Security eSecurityType, string sLoginName, CEnumerator.Objects eObjects)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.SecurityAccess eAccess = CEnumerator.SecurityAccess.NOACCESS;
            DataSet oDstemp;
            string sRoleGroups = string.Empty;
            string sMessage = string.Empty;
            int iOrderID = -1;


            try
            {
                //Check Diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                //Start Validation

                //If they do not send the login name as an argument.
                if (sLoginName.Trim().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_OBJECT_ID_NULL));
                }

                //If the Object Id is not passed we cannot get the security, we need to throw an Exception here
                if (eSecurityType != CEnumerator.NCRSafety.Security.PROJECT_SECURITY && iObjectId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_OBJECT_ID_NULL));
                }
                //Create a database access object
                CDBManager oDb = new CDBManager(ref moBaton);

                //If Security Type is of Object Type, then we cannot get any Order ID through the ObjectId itself, hence we need to get a little more information out.
                if (eSecurityType == CEnumerator.NCRSafety.Security.OBJECT_SECURITY)
                {
                    if (eObjects == CEnumerator.Objects.NCR_SAFETY)
                    {
                        oDstemp = new DataSet();
                        CSQLManager.MakeParm(ref oDstemp, "NCR_ID", CEnumerator.DBManager.DataTypes.INTY, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                        CSQLManager.MakeParm(ref oDstemp, "NCR_TYPE_ID", CEnumerator.DBManager.DataTypes.INTY, ((int)CEnumerator.NCRTypOthers.SAFETY).ToString(), CEnumerator.DBManager.DBOperators.EQ);

                        if ((int)oDb.GetFieldValue<int>("NCR_HDR", "ORDER_ID", ref iOrderID, oDstemp) == -1)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.VALIDATION, CMsgManager.MESSAGE.FAIL_NON_CONFORMANCE_QUALITY_NULL));
                        }
                    }
                    else if (eObjects == CEnumerator.Objects.NCR_SAFETY_GROUP)
                    {
                        oDstemp = new DataSet();
                        CSQLManager.MakeParm(ref oDstemp, "NCR_GROUP_ID", CEnumerator.DBManager.DataTypes.INTY, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                        CSQLManager.MakeParm(ref oDstemp, "NCR_TYPE_ID", CEnumerator.DBManager.DataTypes.INTY, ((int)CEnumerator.NCRTypOthers.SAFETY).ToString(), CEnumerator.DBManager.DBOperators.EQ);

                        if ((int)oDb.GetFieldValue<int>("NCR_GROUP_HDR", "ORDER_ID", ref iOrderID, oDstemp) == -1)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.VALIDATION, CMsgManager.MESSAGE.FAIL_NON_CONFORMANCE_GROUP_QUALITY_NULL));
                        }
                    }
                }

                //If the Security Type is PROJECT SECURITY, then we do not require to execute the above block
                if (eSecurityType == CEnumerator.NCRSafety.Security.PROJECT_SECURITY)
                {
                    iOrderID = iObjectId;

                }

                //Validate Project Security
                if ((iOrderID > 0))
                {
                    eAccess = GetSecurityAccess(CEnumerator.SecurityLevel.PROJECT, eSecurityType, sLoginName, ref sRoleGroups, iOrderID);
                    if (eAccess == CEnumerator.SecurityAccess.NOACCESS)
                    {
                        eAccess = CEnumerator.SecurityAccess.NOACCESS;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_USER_DOES_NOT_HAVE_NECESSARY_SECURITY));
                        return eAccess;
                    }
                    else if (eAccess == CEnumerator.SecurityAccess.EVERYTHING)
                    {
                        //User Has Everything, You need not proceed forward.
                        eAccess = CEnumerator.SecurityAccess.EVERYTHING;
                        return eAccess;
                    }
                }

                //Seems the user does not have Project Security, hence try SD level role security
                eAccess = GetSecurityAccess(CEnumerator.SecurityLevel.SD_PROJECTRISK, eSecurityType, sLoginName, ref sRoleGroups, iObjectId);

                if (eAccess == CEnumerator.SecurityAccess.NOACCESS || eAccess == CEnumerator.SecurityAccess.READ_ONLY)
                {
                    eAccess = CEnumerator.SecurityAccess.NOACCESS;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_USER_DOES_NOT_HAVE_NECESSARY_SECURITY));
                    return eAccess;
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDstemp = null;
            }

            return eAccess;
        }
        #endregion
        #region Risk Object Security
        /// <summary> 
        /// 
        /// This function checks if the passed login has access to Risk by passing it either the ORDER_ID field
        /// or the SD_ID field.  MUST pass ONE or the OTHER. SYNTAX too. 
        /// 
        /// </summary>
        /// <param name="iObjectId">The Risk ORDER_ID</param> 
        /// <param name="eSecurityType">Checking On Project Wide or Object Type Security. Object type is different for different sections.</param>
        /// <param name="sLoginName">The login to check for ORDER_ID</param>
        /// <returns>Returns Security Access value</returns>
        /// 
        private CEnumerator.SecurityAccess CheckRiskObjectSecurity(int iObjectId, CEnumerator.Risk.Security eSecurityType, string sLoginName, CEnumerator.Objects eObject)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.SecurityAccess eAccess = CEnumerator.SecurityAccess.NOACCESS;
            DataSet oDstemp;
            DataSet oDs = null;
            List<string> oOptions = null;
            string sRoleGroups = string.Empty;
            string sQry = string.Empty;
            int iOrderID = -1;

            try
            {
                //Check Diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                //Start Validation

                //If they do not send the object Id as an argument.
                if (iObjectId < 1 || sLoginName.Trim().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_OBJECT_ID_NULL));
                }

                //Create a database access object
                CDBManager oDb = new CDBManager(ref moBaton);

                //If the Security Type is Object Type, then we cannot get the ORDER_ID using the
                //iObjectId directly. Not always do they send the correct Order id. Hence we convert it.
                if (eSecurityType == CEnumerator.Risk.Security.OBJECT_SECURITY)
                {
                    if (eObject == CEnumerator.Objects.RISK_ASSESSMENT)
                    {
                        oOptions = new List<string>();
                        oOptions.Add(iObjectId.ToString());
                        sQry = CSQLManager.GetSQL(CEnumerator.Modules.PROJECT_RISK, CEnumerator.ProjectRisk.GRAB_ORDERID_FROM_OBJ_SECURITY, oOptions);
                        oDs = new DataSet();
                        oDs = oDb.GetData(sQry, false);
                        if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.VALIDATION, CMsgManager.MESSAGE.FAIL_PROEJCT_RISK_ASSESSMENT_NULL));
                        }
                        int.TryParse(oDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                    }
                    else if (eObject == CEnumerator.Objects.RISK)
                    {
                        oDstemp = new DataSet();
                        CSQLManager.MakeParm(ref oDstemp, "RISK_REGISTER_ID", CEnumerator.DBManager.DataTypes.INTY, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                        if ((int)oDb.GetFieldValue<int>("RISK_REGISTER", "ORDER_ID", ref iOrderID, oDstemp) == -1)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.VALIDATION, CMsgManager.MESSAGE.FAIL_RISK_NULL));
                        }
                    }
                }

                //If the Security Type is PROJECT SECURITY, then we do not require to execute the above block
                if (eSecurityType == CEnumerator.Risk.Security.PROJECT_SECURITY)
                {
                    iOrderID = iObjectId;

                }

                //Validate Risk Security
                if ((iOrderID > 0))
                {
                    eAccess = GetSecurityAccess(CEnumerator.SecurityLevel.PROJECT, eSecurityType, sLoginName, ref sRoleGroups, iOrderID);
                    if (eAccess == CEnumerator.SecurityAccess.NOACCESS)
                    {
                        eAccess = CEnumerator.SecurityAccess.NOACCESS;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_USER_DOES_NOT_HAVE_NECESSARY_SECURITY));
                        return eAccess;
                    }
                    else if (eAccess == CEnumerator.SecurityAccess.EVERYTHING)
                    {
                        //User Has Everything, You need not proceed forward.
                        eAccess = CEnumerator.SecurityAccess.EVERYTHING;
                        return eAccess;
                    }
                }                                               

                //Seems the user does not have Risk Register Role Security, hence try SD_LEVEL role security
                eAccess = GetSecurityAccess(CEnumerator.SecurityLevel.SD_PROJECTRISK, eSecurityType, sLoginName, ref sRoleGroups, iObjectId);
                if (eAccess == CEnumerator.SecurityAccess.NOACCESS || eAccess == CEnumerator.SecurityAccess.READ_ONLY)
                {
                    eAccess = CEnumerator.SecurityAccess.NOACCESS;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_USER_DOES_NOT_HAVE_NECESSARY_SECURITY));
                    return eAccess;
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDstemp = null;
            }

            return eAccess;
        }
        #endregion

        #region Vendor Management Object Security
        /// <summary>
        /// 
        /// This function checks if the passed login has access to Vendor by passing it either the ORDER_ID field
        /// or the VEN_ID field.  MUST pass ONE or the OTHER. SYNTAX too.
        /// 
        /// NOTE: DOES NOT have GUEST access by default. User has to be given explicit access to Vendor Management
        /// or he will not have any access through GUEST.
        /// 
        /// </summary>
        /// <param name="iObjectId">The Vendor Management ORDER_ID / VEND_ID</param>
        /// <param name="eSecurityType">Checking Project Wide or Object Type Security. Object type is for future enhancements.</param>
        /// <param name="sLoginName">The login for the ORDER_ID</param>
        /// <returns>Returns Security Access value</returns>
        /// 
        private CEnumerator.SecurityAccess CheckVendorManagementSecurity(int iObjectId, CEnumerator.VendorManagement.Security eSecurityType, string sLoginName)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDb;
            CEnumerator.SecurityAccess eAccess = CEnumerator.SecurityAccess.NOACCESS;
            DataSet oDs = null;
            List<string> oOptions = null;
            string sQry = string.Empty;
            int iOrderID = -1;

            try
            {
                //Check Diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                //Start Validation

                //If they do not send the object Id as an argument.
                if (iObjectId < 1 || sLoginName.Trim().Length == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_OBJECT_ID_NULL));
                }

                //Create a database access object
                oDb = new CDBManager(ref moBaton);

                //If the Security Type is Project Type, then we have the ID.
                if (eSecurityType == CEnumerator.VendorManagement.Security.PROJECT_SECURITY)
                {
                    iOrderID = iObjectId;
                }

                    //If the Security Type is Object Type, then we cannot get the ORDER_ID using the
                    //iObjectId directly. Not always do they send the correct Order id. Hence we convert it.
                    else if (eSecurityType == CEnumerator.VendorManagement.Security.OBJECT_SECURITY_VENDOR_REGISTRATION || eSecurityType == CEnumerator.VendorManagement.Security.OBJECT_SECURITY_VENDOR_SUPPLY)
                    {
                        oOptions = new List<string>();
                        oOptions.Add(iObjectId.ToString());
                        sQry = CSQLManager.GetSQL(CEnumerator.Modules.SECURITY, CEnumerator.VendorManagement.GET_ORDERID_FROM_VEN_ID, oOptions);
                        oDs = new DataSet();
                        oDs = oDb.GetData(sQry, false);
                        if (oDs == null || oDs.Tables.Count < 1 || oDs.Tables[0].Rows.Count < 1)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_VENDOR_MANAGEMENT_NULL));
                        }
                        int.TryParse(oDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                    }

                //Call CanUserManageVendorRegistration Logic
                eAccess = CanManageVendorRegistration(iOrderID, eSecurityType, sLoginName);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDb = null;
            }
            return eAccess;
        }
       
        private CEnumerator.SecurityAccess CanManageVendorRegistration(int riProjectID, CEnumerator.VendorManagement.Security eSecurityType, string sLoginName)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDb;
            CEnumerator.SecurityAccess eAccess = CEnumerator.SecurityAccess.NOACCESS;
          
            DataSet oDs = null;
            string sRoleGroups = string.Empty;
            int iLoginID = -1;
            int iUserId = -1;
            byte bIsConfidential = 0;

            try
            {
                //Check Diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                //Start Validation

                //Create a database access object
                oDb = new CDBManager(ref moBaton);


                #region Check Project Confidentiality

                if (riProjectID > 0)
                {
                    //Get Project Confidentiality
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTY, riProjectID.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                    if ((int)oDb.GetFieldValue<byte>("ORDER_MASTER", "IS_CONFIDENTIAL", ref bIsConfidential, oDs) == -1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_VENDOR_REGISTRATION_PROJECT_CONFIDENTIALITY_NULL));
                        return eAccess;
                    }
                    else
                    {
                        iLoginID = Convert.ToInt32(bIsConfidential);
                    }

                   
                }
                #endregion 
                #region Check User ID
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRV, sLoginName, CEnumerator.DBManager.DBOperators.EQ);
                if (oDb.GetFieldValue<int>("USER_MSTR", "USER_ID", ref iUserId, oDs) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_USER_NULL));
                    return eAccess;
                }
                #endregion
                #region Seed Data

                //Check ORDER_RESOURCES
                if (iLoginID == 1)
                {
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTY, riProjectID.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                    CSQLManager.MakeParm(ref oDs, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRV, sLoginName, CEnumerator.DBManager.DBOperators.EQ);
                    if (oDb.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDs) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UPDATE, CMsgManager.MESSAGE.AUTHORIZATION_PROJECT_LEVEL));
                        return eAccess;
                    }
                }


   
                //IsNotificationEnabled
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "USER_ID", CEnumerator.DBManager.DataTypes.INTY, iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                if (oDb.GetRowCount("VENDOR_REGISTRATION_NOTIFICATION_POOL", "USER_ID", oDs) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SECURITY, CMsgManager.MESSAGE.FAIL_USER_NOT_SUBSCRIBED));
                    return eAccess;
                }
                #endregion
                else
                {
                    eAccess = CEnumerator.SecurityAccess.EVERYTHING;
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oDb = null;
            }
            return eAccess;
        }

        #endregion

        #region Vendor Template Master
        private CEnumerator.SecurityAccess CheckVendorTemplateMasterSecurity(CEnumerator.VendorManagement.Security eSecurityType, string sLoginName)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.SecurityAccess eAccess = CEnumerator.SecurityAccess.NOACCESS;
            string sRoleGroups = string.Empty;

            try
            {
                //Check Diagnosis
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BEGIN);
                //Start Validation
                //All we have to do is to call the CanManageVendorRegitration Method
                //passing -1 base project id
                eAccess = CanManageVendorRegistration(-1, eSecurityType, sLoginName);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiag = null;
                oTools = null;
            }
            return eAccess;
        }
        #endregion
    }
}
