/*
 * Answers two security questions. GetSecurityList reads an object type and a security level from
 * the request's properties, and fetches a security list through generated SQL only when the level
 * is object-level. CheckCertificateOfPaymentObjectSecurity works in four steps: it resolves a
 * certificate of payment to its order, requires the user to be listed among that order's
 * resources, maps the requested certificate action to a project right, and asks GetSecurityAccess
 * about that right on the order's genealogy node. Both methods wrap their work in diagnostics
 * start and stop calls and report problems by adding messages to moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using DC = Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
namespace PelvaNix
{
  public partial class CSecurity
  {
    /// <summary>
    /// Returns Success only after the data call completes. A null request returns Unknown with
    /// message 2. Any exception becomes message 1 carrying the exception text, and the method also
    /// returns Unknown.
    /// </summary>
    public ReturnCode GetSecurityList(DataRequest oDataRequest, ref DataResponse oDataResponse)
    {
      List<string> sParams = new List<string>();
      List<string> SList = new List<string>();
      ReturnCode oReturnCode = ReturnCode.Unknown;
      CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
      var oUtility = new CUtility(ref moBaton);
      var oDBManager = new CDBManager(ref moBaton);
      var oTools = new CTools(ref moBaton);
      Dictionary<string, string> sqlList = null;
      int nObjectType = -1;
      int lSecurityLevel = -1;
      try
      {
        oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);
        if (oDataRequest == null)
        {
          moBaton.Messages.Add(CMsgManager.GetMessage(Modules.GENERAL_OBJECTS, 2, null));
          return oReturnCode;
        }

        // Property names match case-insensitively through ToUpper. A value counts only when it is
        // boxed as Int32 or Int64, so OBJECT_TYPE holding a string or a decimal keeps the -1
        // default. If a name repeats, the last integer value wins. Example: PROPERTY
        // "security_level" with PROPERTY_VALUE (long)5 sets lSecurityLevel to 5.
        for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
        {
          if (oDataRequest.objectProperties[i].PROPERTY is string && "OBJECT_TYPE".Equals(((String)oDataRequest.objectProperties[i].PROPERTY).ToUpper()))
          {
            if (oDataRequest.objectProperties[i].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[i].PROPERTY_VALUE is Int32)
            {
              nObjectType = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
            }
          }
          else
          {
            if (oDataRequest.objectProperties[i].PROPERTY is string && "SECURITY_LEVEL".Equals(((String)oDataRequest.objectProperties[i].PROPERTY).ToUpper()))
            {
              if (oDataRequest.objectProperties[i].PROPERTY_VALUE is Int64 || oDataRequest.objectProperties[i].PROPERTY_VALUE is Int32)
              {
                lSecurityLevel = Convert.ToInt32(oDataRequest.objectProperties[i].PROPERTY_VALUE);
              }
            }
          }
        }
        // For any level other than object-level, including the -1 default, the dictionary stays
        // empty and GetData is still called with it. At object level, a missing OBJECT_TYPE sends
        // "-1" as the first SQL argument.
        sqlList = new Dictionary<string, string>();
        if (lSecurityLevel == Convert.ToInt32(SecurityLevel.Object))
        {
          SList = new List<string>();
          SList.Add(nObjectType.ToString());
          // The second SQL argument is the language-specific column name for DESCRIPTION, as
          // chosen by CTools.
          SList.Add(oTools.GetLanguageSpecificField("DESCRIPTION"));

          sqlList.Add("SECURITYLIST", CSQLManager.GetSQL(Modules.GENERAL_OBJECTS, 58, SList));
        }
        // Only the DataList of the result is copied, so oDataResponse must already exist. If it is
        // null, member access throws, and the catch below reports it as message 1.
        oDataResponse.DataList = oDBManager.GetData(sqlList).DataList;
        oReturnCode = ReturnCode.Success;
      }
      catch (Exception exc)
      {
        sParams = new List<string>();
        sParams.Add(exc.Message);
        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.GENERAL_OBJECTS, 1, sParams));
      }
      finally
      {
        oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Stop);
        oDiagnostics = null;
        sParams = null;
        SList = null;
        sqlList = null;
      }
      return oReturnCode;
    }



    /// <summary>
    /// Check object security
    /// </summary>
    /// <param name="iObjectID">Object Id for the object whom need security</param>
    /// <param name="eSecurityType">Security type to check</param>
    /// <param name="sLoginName">User login name</param>
    ///<returns>Returns security access level</returns>
    public SecurityAccess CheckCertificateOfPaymentObjectSecurity(int iObjectID, Wrench_Shared.CEnumerator.CertificateOfPayment.Security eSecurityType, string sLoginName)
    {
      

      CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
      CDBManager oDBManager;
      int nGenoKey = -1;
      List<string> sParams = null;
      SecurityAccess eAccessGranted = SecurityAccess.None;
      DataSet oParamList = null;
      string sDBUser = string.Empty;
      string sGeneologyString = string.Empty;
      int nOrderId = -1;
      Project.Security eSecurityCase = Project.Security.All;
      // There is no catch here, so each NucleusException thrown below reaches the caller. These
      // cover bad input, an unknown certificate and a missing genealogy string.
      try
      {
        oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Start);

        oDBManager = new CDBManager(ref moBaton);
        

        //check securitylevel for object, not for class or type
        if (iObjectID < 1 || sLoginName.Trim().Length == 0)
        {
          // An id below 1 or a whitespace-only login name is rejected by throwing rather than by
          // returning None.
          throw (new NucleusException(CMsgManager.GetMessage(Modules.GENERAL_OBJECTS, 2, null)));
        }

        // For CopApprover the id is already an order id and is used unchanged. Every other type
        // treats the id as a COP_ID and reads its ORDER_ID from COP_HDR.
        if (eSecurityType == Wrench_Shared.CEnumerator.CertificateOfPayment.Security.CopApprover)
        {
          nOrderId = iObjectID;
        }
        else { 
          oParamList = new DataSet();
          CSQLManager.MakeParm(ref oParamList, "COP_ID", DBManager.DataTypes.Long, iObjectID.ToString(), DBManager.DBOperators.Equal);
         
          // A certificate that is not found is refused here: GetFieldValue answers Failure when no row matches, as the twins in CSecurity.CheckCostObjectSecurity/31 compare (Unknown is None).
          if (oDBManager.GetFieldValue("COP_HDR", "ORDER_ID", ref nOrderId, oParamList) == ReturnCode.Failure)
          {
            throw (new NucleusException(CMsgManager.GetMessage(Modules.CERTIFICATE_OF_PAYMENT, 293, null)));
          }
        }

        //MoPPA checking
        oParamList = new DataSet();
        // This is a membership gate. The login must appear at least once in ORDER_RESOURCES for
        // this order. Otherwise the method returns None with message 44 before any right is
        // examined, whatever the security type.
        CSQLManager.MakeParm(ref oParamList, "ORDER_ID", DBManager.DataTypes.Long, nOrderId.ToString(), DBManager.DBOperators.Equal);
        CSQLManager.MakeParm(ref oParamList, "LOGIN_NAME", DBManager.DataTypes.String, sLoginName, DBManager.DBOperators.Equal);
        if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oParamList) < 1)
        {
          moBaton.Messages.Add(CMsgManager.GetMessage(Modules.GENERAL_OBJECTS, 44, null));
          return eAccessGranted;
        }

        // A security type without a case here leaves eSecurityCase at its initial
        // Project.Security.All, and the check continues with that right.
        switch (eSecurityType)
        {
          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.CopApprover:
          // ApproveCOP asks the right to approve a certificate as Approve (its id a COP_ID, resolved above).
          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.Approve:
            eSecurityCase = Project.Security.CertificateOfPaymentApprove;
            break;
          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.View:
            eSecurityCase = Project.Security.CertificateOfPaymentView;
            break;
          // SubmitCOP and CertifyCOP ask the project's rights to submit and to certify a certificate.
          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.Submit:
            eSecurityCase = Project.Security.SubmitCertificateOfPayment;
            break;
          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.Certify:
          // RejectCOP is the certifier's other answer: it takes the certificates CertifyCOP takes (submitted or returned).
          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.Reject:
            eSecurityCase = Project.Security.CertifyCertificateOfPayment;
            break;
          // RemoveCOP (ValidateRemoveCOP) asks ManageCertificateOfPayment: the project's right to delete a certificate.
          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.ManageCertificateOfPayment:
            eSecurityCase = Project.Security.DeleteCertificateOfPayment;
            break;
         

          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.Write:
            eSecurityCase = Project.Security.CertificateOfPaymentWrite;
            break;

          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.Comment:
            eSecurityCase = Project.Security.CertificateOfPaymentComment;
            break;

          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.Edit:
            eSecurityCase = Project.Security.CertificateOfPaymentEdit;
            break;

          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.Sign:
            eSecurityCase = Project.Security.CertificateOfPaymentSign;
            break;

          case Wrench_Shared.CEnumerator.CertificateOfPayment.Security.Revision:
            eSecurityCase = Project.Security.CertificateOfPaymentRevision;
            break;
        }

        var oGeneData = new CGenealogy(ref moBaton);
        // A genokey below 1 means the order has no genealogy node. In that case access is None and
        // a genealogy message is added.
        nGenoKey = oGeneData.GetObjectGenokey(Objects.ORDER, nOrderId);
        if (nGenoKey < 1)
        {
          eAccessGranted = SecurityAccess.None;
          moBaton.Messages.Add(CMsgManager.GetMessage(Modules.GENEALOGY, 60, null));
          return eAccessGranted;
        }
        // The check reads the rights granted on the order's genealogy node (or a parent). sDBUser is filled by
        // this call and is used in the denial message below.
        eAccessGranted = GetSecurityAccess(SecurityLevel.Genealogy, eSecurityCase, sLoginName, ref sDBUser, nGenoKey, 0);
        if (eAccessGranted == SecurityAccess.None || eAccessGranted == SecurityAccess.DenyAccess)
        {
            // DenyAccess is folded into None, so this method never returns DenyAccess.
            eAccessGranted = SecurityAccess.None;
            oParamList = new DataSet();
            // The node's genealogy string is read only to build message 12, together with the DB
            // user that GetSecurityAccess filled. If this lookup fails, the method throws instead
            // of returning None.
            CSQLManager.MakeParm(ref oParamList, "GENO_KEY", DBManager.DataTypes.Long, nGenoKey.ToString(), DBManager.DBOperators.Equal);

            oDBManager = new CDBManager(ref moBaton);
            if (oDBManager.GetFieldValue("GENEALOGY", "GENEALOGY_STRING", ref sGeneologyString, oParamList) != ReturnCode.Success)
            {
              throw (new NucleusException(CMsgManager.GetMessage(Modules.GENEALOGY, 3, null)));
            }
            sParams = new List<string>();
            sParams.Add(sDBUser);
            sParams.Add(sGeneologyString);

            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.GENERAL_OBJECTS, 12, sParams));
            return eAccessGranted;

        }
        // Granted returns at once. Any other value from GetSecurityAccess falls through to the
        // final return unchanged.
        if (eAccessGranted == SecurityAccess.Granted)
        {
          eAccessGranted = SecurityAccess.Granted;
          return eAccessGranted;
        }

      }
      finally
      {
        // This runs on every exit, including early returns and thrown exceptions, so each
        // diagnostics start is matched by a stop.
        oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Stop);
        oDiagnostics = null;
        oDBManager = null;
      }
      //no problem
      return eAccessGranted;
    }
  }
}
