/*
 * Issues and checks the one-time passwords that bid evaluators of a tender use, as two methods of
 * the partial CTender class that share the instance baton moBaton for messages, database access
 * and diagnostics. GenerateBidEvaluatorsOTP accepts only object type 90 with a TENDER_DTL row and
 * a BID_EVAL_OTP_VERIFIED flag other than 1. It also needs an external mail id on every evaluator
 * row, then mails one OTP per evaluator from a background task. ValidateBidEvaluatorsOTP repeats
 * the tender and flag checks, validates one user's code and records it with two updates. Once the
 * re-read flag is 1, it mails the evaluators from query 124.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Mail;
using System.Net.Mail;
using Wrench_FileManager;
using System.Threading.Tasks;

namespace PelvaNix
{
    public partial class CTender
    {

        /// <summary>
        /// Generates the bid evaluators OTP.
        /// </summary>
        /// <param name="oGenerateOTP">The o generate otp.</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GenerateBidEvaluatorsOTP(WrenchOTP oGenerateOTP)
        {
            // Diagnostics start here and end in the finally block, so every exit, early returns
            // included, closes the span.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            string sCallCompleteLog = string.Empty;
            List<string> oErrorDetails = null;
            CUtility oCUtility = null;
            CTools oTools = null;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            DataSet oDsMailDetails=null;
            DataSet oDsValue = null;  
            CMail oMail = null;
            CBaton oBaton = null;
            DataSet dSet = null;
            List<string> oSqlParam = null;
            List<SQL> toSQL = null;
            string sSetStatement = string.Empty;
            DataSet dsSet = null;
            List<string> oSqlQueryList = null;
            // flag stays true until the first evaluator row without an external mail id is found,
            // and then gates the rejection that follows the row loop.
            bool flag = true;
            // Starting at -1 means that if query 125 returns no row, the timestamp update is
            // skipped. A CNT that does not parse becomes 0 through TryParse and is skipped as
            // well.
            int iOTPCount =- 1;
            int iCount = -1;
            // Every early return hands back this initial Failed value. Only the last step of the
            // try block sets Success, so any rejected check or exception yields Failed.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);

                oDBManager = new CDBManager(ref moBaton);
                oCUtility = new CUtility(ref moBaton);
                oTools = new CTools(ref moBaton);
                List<SubObject> subObjectList=new List<SubObject>();
                // A null request is rejected with common module message 2 before any member is
                // read.
                if (oGenerateOTP == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CMMN, 2, null, 1), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);

                    return eReturnCode;
                }
                // Only object type 90 is accepted, and its OBJECT_ID must match at least one
                // TENDER_DTL row. Any other type is refused with FNC message 38.
                if (oGenerateOTP.OBJECT_TYPE == 90)
                {
                    dSet = new DataSet();
                    CSQLManager.MakeParm(ref dSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.Int, oGenerateOTP.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oDBManager.GetRowCount("TENDER_DTL", "TENDER_ID", dSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 75, null, 1), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);

                        return eReturnCode;
                    }
                }
                else
                {
                    //FNC_OBJECTTYPE_NOT_VALID
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FNC, 38, null, 1), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);

                    return eReturnCode;
                }

                dSet = new DataSet();
                CSQLManager.MakeParm(ref dSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.Int, oGenerateOTP.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                // The flag value is written into iCount. A value of 1 stops generation with
                // message 163, and any other value lets generation go on.
                oDBManager.GetFieldValue("TENDER_DTL", "BID_EVAL_OTP_VERIFIED", ref iCount, dSet);

                if (iCount == 1 )
                {                    
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 163, null, 1), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);

                    return eReturnCode;
                }

                subObjectList = new List<SubObject>();
                oSqlParam = new List<string>();
                oSqlParam.Add(oGenerateOTP.OBJECT_ID.ToString());
                dSet = new DataSet();
                toSQL = new List<SQL>();
                // Query 123 for this tender, narrowed to USER_ID and EXT_MAIL_ID, yields the
                // evaluator rows. The same dSet is reused later as the recipient list, so the rows
                // checked for mail ids are exactly the rows that receive OTPs.
                toSQL.Add(new SQL()
                {
                    Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 123), "USER_ID,EXT_MAIL_ID"),
                    Parameter = oSqlParam
                });

                dSet = oDBManager.GetData(toSQL);
                if (dSet != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows.Count > 0)
                {
                    for (int iCntr = 0; iCntr < dSet.Tables[0].Rows.Count; iCntr++)
                    {
                        // A row whose EXT_MAIL_ID is empty, including a DBNull value whose
                        // ToString is empty, is recorded as an internal-user sub-object carrying
                        // message 159. For example, with three rows where only the second is
                        // blank, the list holds one entry and the request is rejected.
                        if (!(dSet.Tables[0].Rows[iCntr]["EXT_MAIL_ID"].ToString().Length > 0))
                        {
                            SubObject oSubObject = new SubObject();
                            oSubObject.SubObjectId = Convert.ToInt32(dSet.Tables[0].Rows[iCntr]["USER_ID"].ToString());
                            oSubObject.SubObjectType = (int)CEnumerator.Objects.INTERNALUSER;
                            oSubObject.oErrorMessage = CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 159, null, 1);
                            subObjectList.Add(oSubObject);
                            if (flag)
                            {
                                flag = false;
                            }
                        }
                    }
                }
                // The rejection comes before any OTP is generated, so a single missing mail id
                // means no evaluator gets a code, and the caller receives the sub-object list
                // naming the user ids.
                if (!flag)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 159, null, 1), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage, subObjectList);
                    return eReturnCode;
                }


                 
                 // The mail objects are created only after every evaluator row has passed the mail
                 // id check.
                 oMail = new CMail(ref moBaton);
                 oCUtility = new CUtility(ref moBaton);
                 oDsMailDetails = new DataSet();

                 oMailRequest = new MailRequest();
                 oMailRequest.mailList = new List<MailList>();

                // Each evaluator row gets its own OTP and its own MailList, which holds that user
                // alone as a To recipient.
                if (dSet != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows.Count > 0)
                {
                    for (int iCnt = 0; iCnt < dSet.Tables[0].Rows.Count; iCnt++)
                    {
                        string sOTPCode = string.Empty;
                        // These fields are written on the caller's object on each pass. The same
                        // object goes to GenerateOTP for every user with AUTHENTICATION_ID
                        // switched to the row's user id, so afterwards it holds the last row's id.
                        oGenerateOTP.AUTHENTICATION_TYPE = (int)CEnumerator.Verfication.Email;
                        oGenerateOTP.AUTHENTICATION_ID = dSet.Tables[0].Rows[iCnt]["USER_ID"].ToString();

                        // OTP_TYPE defaults to BID_EVALUATION only when the caller left it unset.
                        // The first pass sets it, and later passes keep it.
                        if (!oGenerateOTP.OTP_TYPE.HasValue)
                        {
                            oGenerateOTP.OTP_TYPE = (int)CEnumerator.OTP.BID_EVALUATION;
                        }

                        // A failed generation returns at once. Mail is framed only after the loop,
                        // so in that case no code from the earlier rows is mailed.
                        if (oCUtility.GenerateOTP(oGenerateOTP, ref sOTPCode) == CEnumerator.ReturnCode.Failed)
                        {
                            return eReturnCode;
                        }

                        oMailList = new MailList();
                        // PROCESS_ID is 1-based: the third evaluator row gets 3.
                        oMailList.PROCESS_ID = iCnt + 1;

                        Dictionary<string, List<string>> sAddtlInfo = new Dictionary<string, List<string>>();
                        // The generated code travels to the mail content in ADDITIONAL_INFORMATION
                        // under the key OTP.
                        sAddtlInfo.Add("OTP", new List<string>() { sOTPCode });

                        oMailList.mailHeader = new MailHeader()
                        {   OBJECT_TYPE = oGenerateOTP.OBJECT_TYPE,
                            OBJECT_ID = new List<int>() { oGenerateOTP.OBJECT_ID },
                            OPERATION_ID = (int)CEnumerator.Mail.Operations.Otp,
                            SUB_OPERATION_ID = (int)CEnumerator.Mail.Suboperations.Otp,
                            EXT_MAIL_TYPE = (int)CEnumerator.Mail.MailType.Mail,
                            CONTENT_TYPE = (int)CEnumerator.Mail.Content.OTP,
                            ADDITIONAL_INFORMATION = sAddtlInfo
                        };

                        oMailList.mailInternalUsers = new List<MailInternalUser>();
                        MailInternalUser oInternalUser = new MailInternalUser()
                        {
                            USER_ID = int.Parse(dSet.Tables[0].Rows[iCnt]["USER_ID"].ToString()),
                            MAIL_MODE = (int)CEnumerator.Mail.Mode.To
                        };
                        oMailList.mailInternalUsers.Add(oInternalUser);
                        oMailRequest.mailList.Add(oMailList);
                    }
                }
                if (oMailRequest != null && oMailRequest.mailList != null && oMailRequest.mailList.Count > 0)
                {
                    // FrameMailStructure turns the request into rows in oDsMailDetails, and
                    // sending starts only if at least one row was produced.
                    oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);


                    if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                    {
                        // The background task gets its own CMail, built on the baton returned by
                        // CopyBaton rather than on moBaton. The task is not awaited, so the method
                        // can return Success before the mails are sent, and a send failure does
                        // not change the return code.
                        oBaton = oCUtility.CopyBaton(moBaton);
                        CMail oMailThread = new CMail(ref oBaton);
                        Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true));

                    }
                }
                dsSet = new DataSet();
                oSqlParam = new List<string>();
                oSqlParam.Add(oGenerateOTP.OBJECT_ID.ToString());
                // Query 125 returns a CNT for this tender. Only a CNT of exactly 1 leads to the
                // generation time being written.
                dsSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 125, oSqlParam));
                if (dsSet != null && dsSet.Tables.Count > 0 && dsSet.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dsSet.Tables[0].Rows[0]["CNT"].ToString(), out iOTPCount);
                }
                oSqlQueryList = new List<string>();
                if (iOTPCount == 1)
                {
                    DataSet dstimeSet = new DataSet();
                    // The current date at second accuracy becomes a SET clause for
                    // BID_EVAL_OTP_GENERATED_ON in the client time zone from moBaton. An empty
                    // clause means query 1001 is not queued.
                    CSQLManager.MakeParm(ref dstimeSet, "BID_EVAL_OTP_GENERATED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equal);
                    sSetStatement = string.Empty;
                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone,dstimeSet);
                    if (sSetStatement.Length != 0)
                    {
                        oSqlParam = new List<string>();
                        oSqlParam.Add(sSetStatement);
                        oSqlParam.Add(oGenerateOTP.OBJECT_ID.ToString());
                        oSqlQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 1001, oSqlParam));
                    }
                }

                if (oSqlQueryList.Count > 0)
                {
                    // A failed update makes the result Failed, even though the OTPs have already
                    // been generated and the mail task may have started.
                    if (oDBManager.ExecuteSQL(oSqlQueryList) != CEnumerator.ReturnCode.Success)
                    {
                        return eReturnCode;
                    }
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Any exception is reported as common module message 1 carrying the exception
                // text, and the method then returns the still-Failed code.
                oErrorDetails = new List<string>();
                oErrorDetails.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CMMN, 1, oErrorDetails, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);
                // DLLEXCEPTION = 1
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oDiagnostics = null;
                oDBManager = null;
                oErrorDetails = null;

            }


            return eReturnCode;
        }

        /// <summary>
        /// Description: Verify's the especified OTP.
        /// </summary>
        /// <param name="oOTPVerification"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ValidateBidEvaluatorsOTP(OTPVerification oOTPVerification)
        {
            // Failed stays the result for every rejection and exception. Success is set only after
            // the updates have run and the optional notification is queued.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;


            CMail oMailThread;
            List<string> oErrorDetails = null;
            CTools oTools = null;

            CUtility oCUtility = null;

            OTPAuthentication oAuthenVerfication = null;
            string sOTPVerifiedOn = string.Empty;
            DataSet dSet = null;
            DataSet oDsValue = null;
            List<string> oSqlParam = null;
            List<string> oSqlQueryList = null;
            string sSetStatement = string.Empty;
            DataSet dsSet = null;
            int iCount = -1;
            List<SQL> toSQL = null;
            DataSet dtSet = null;
            int iOTPCount = -1;
            MailList oMailList = null;
            MailRequest oMailRequest = null;
            DataSet oDsMailDetails = null;

            CMail oMail = null;
            DataSet dsIntenalUserList = null;
            CBaton oBaton = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisStart);

                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oCUtility = new CUtility(ref moBaton);
                
                // This is the same tender check as in GenerateBidEvaluatorsOTP: object type 90
                // with an OBJECT_ID present in TENDER_DTL, otherwise message 75 or FNC message 38.
                if (oOTPVerification.OBJECT_TYPE == 90)
                {
                    dSet = new DataSet();

                    CSQLManager.MakeParm(ref dSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.Int, oOTPVerification.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    if (oDBManager.GetRowCount("TENDER_DTL", "TENDER_ID", dSet) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 75, null, 1), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);

                        return eReturnCode;
                    }
                }
                else
                {
                    //FNC_OBJECTTYPE_NOT_VALID
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FNC, 38, null, 1), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);

                    return eReturnCode;
                }

                dSet = new DataSet();

                // Unlike generation, a failed read of BID_EVAL_OTP_VERIFIED is rejected here with
                // message 75. A flag already at 1 is rejected with message 163, so validation
                // proceeds only while the flag is not 1.
                CSQLManager.MakeParm(ref dSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.Int, oOTPVerification.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                //Select where condition
                if ((oDBManager.GetFieldValue("TENDER_DTL", "BID_EVAL_OTP_VERIFIED", ref iCount, dSet)) == CEnumerator.ReturnCode.Failed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 75, null, 1), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);

                    return eReturnCode;
                }
                else if (iCount == 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 163, null, 1), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);

                    return eReturnCode;
                }
                dtSet = new DataSet();
                oSqlParam = new List<string>();
                oSqlParam.Add(oOTPVerification.OBJECT_ID.ToString());
                oSqlParam.Add(oOTPVerification.USER_ID.ToString());
                // Query 122 takes the tender id and the user id. When its CNT is exactly 1, the
                // request is refused with message 160 before the code itself is checked.
                dtSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 122, oSqlParam));
                if (dtSet != null && dtSet.Tables.Count > 0 && dtSet.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(dtSet.Tables[0].Rows[0]["CNT"].ToString(), out iOTPCount);
                    if (iOTPCount == 1)
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 160, null, 1), "", -1, -1, "", 1, null,
                            CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);
                        return eReturnCode;
                    }
                }

                // Only the user id and the submitted code are passed to ValidateOTP, and a failed
                // validation returns before any update is queued.
                oAuthenVerfication = new OTPAuthentication();
                oAuthenVerfication.AUTHENTICATION_ID = oOTPVerification.USER_ID.ToString();
                oAuthenVerfication.OTP = oOTPVerification.OTP;
                if (oCUtility.ValidateOTP(oAuthenVerfication) == CEnumerator.ReturnCode.Failed)
                {
                    return eReturnCode;
                }
                oSqlQueryList = new List<string>();
                oDsValue = new DataSet();
                // The validation time, at second accuracy in the client time zone, becomes the SET
                // clause of query 1026, which is keyed by tender and user.
                CSQLManager.MakeParm(ref oDsValue, "BID_EVAL_OTP_VALIDATED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second), CEnumerator.DBManager.DBOperators.Equal);
                sSetStatement = string.Empty;
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone,oDsValue);
                if (sSetStatement.Length != 0)
                {
                    oSqlParam = new List<string>();
                    oSqlParam.Add(sSetStatement);
                    oSqlParam.Add(oOTPVerification.OBJECT_ID.ToString());
                    oSqlParam.Add(oOTPVerification.USER_ID.ToString());
                    oSqlQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 1026, oSqlParam));
                }

                // Query 1027 on the tender is always queued, so the list is never empty and
                // ExecuteSQL always runs. Both statements go in one call, with 1026 first when it
                // was built.
                oSqlParam = new List<string>();
                oSqlParam.Add(oOTPVerification.OBJECT_ID.ToString());
                oSqlQueryList.Add(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 1027, oSqlParam));

                if (oSqlQueryList.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(oSqlQueryList) != CEnumerator.ReturnCode.Success)
                    {
                        return eReturnCode;
                    }
                }
                // The flag is read again after the updates. Since a flag of 1 was rejected
                // earlier, the notification below is sent only from the call whose updates leave
                // the flag at 1.
                dsSet = new DataSet();
                CSQLManager.MakeParm(ref dsSet, "TENDER_ID", CEnumerator.DBManager.DataTypes.Int, oOTPVerification.OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                //Select where condition
                if ((oDBManager.GetFieldValue("TENDER_DTL", "BID_EVAL_OTP_VERIFIED", ref iCount, dsSet)) == CEnumerator.ReturnCode.Failed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 75, null, 1), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);

                    return eReturnCode;
                }
                else if (iCount == 1)
                {
                    // Query 124, narrowed to USER_ID and EXT_MAIL_ID, lists the recipients. All of
                    // them go into one MailList with PROCESS_ID 1, and unlike generation no OTP is
                    // placed in ADDITIONAL_INFORMATION.
                    oSqlParam = new List<string>();
                    oSqlParam.Add(oOTPVerification.OBJECT_ID.ToString()); 
                    dsSet = new DataSet();
                    toSQL = new List<SQL>();
                    toSQL.Add(new SQL()
                    {
                        Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TENDER, 124), "USER_ID,EXT_MAIL_ID"),
                        Parameter = oSqlParam
                    });

                    dsSet = oDBManager.GetData(toSQL);

                    oMail = new CMail(ref moBaton);
                    oCUtility = new CUtility(ref moBaton);
                    oDsMailDetails = new DataSet();

                    oMailRequest = new MailRequest();
                    oMailList = new MailList();
                    oMailList.PROCESS_ID = 1;
                    oMailRequest.mailList = new List<MailList>();
                    oMailList.mailHeader = new MailHeader()
                    {
                        OBJECT_TYPE = oOTPVerification.OBJECT_TYPE,
                        OBJECT_ID = new List<int>() { Convert.ToInt32(oOTPVerification.OBJECT_ID) },
                        OPERATION_ID = (int)CEnumerator.Mail.Operations.RegenerateBidEvaluatorsOTP,
                        SUB_OPERATION_ID = (int)CEnumerator.Mail.Suboperations.BidEvalOTPRegenerate,
                        EXT_MAIL_TYPE = (int)CEnumerator.Mail.MailType.Mail,
                        CONTENT_TYPE = (int)CEnumerator.Mail.Content.OTP
                     };

                    oMailList.mailInternalUsers = new List<MailInternalUser>();
                    MailInternalUser oInternalUser = null;
                    if (dsSet != null && dsSet.Tables.Count > 0 && dsSet.Tables[0].Rows.Count > 0)
                    {
                        for (int iCntr = 0; iCntr < dsSet.Tables[0].Rows.Count; iCntr++)
                        {
                            oInternalUser = new MailInternalUser()
                            {
                                USER_ID = int.Parse(dsSet.Tables[0].Rows[iCntr]["USER_ID"].ToString()),
                                MAIL_MODE = (int)CEnumerator.Mail.Mode.To
                            };
                            oMailList.mailInternalUsers.Add(oInternalUser);
                        }
                    }
                    // The MailList is added even when query 124 returned no rows, which leaves it
                    // with no internal users. Whether anything is sent then depends on the rows
                    // FrameMailStructure produces.
                    oMailRequest.mailList.Add(oMailList);
                    if (oMailRequest != null && oMailRequest.mailList != null && oMailRequest.mailList.Count > 0)
                    {
                        oMail.FrameMailStructure(oMailRequest, ref oDsMailDetails);


                        if (oDsMailDetails != null && oDsMailDetails.Tables.Count > 0 && oDsMailDetails.Tables[0].Rows.Count > 0)
                        {
                            // As in generation, sending runs on an unawaited task with its own
                            // CMail on the baton from CopyBaton, so the returned code does not
                            // reflect mail delivery.
                            oBaton = oCUtility.CopyBaton(moBaton);
                            oMailThread = new CMail(ref oBaton);
                            Task.Factory.StartNew(() => oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.Send, ref oDsMailDetails, true, true));

                        }
                    }
                }
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                oErrorDetails = new List<string>();
                oErrorDetails.Add(e.Message);
                // Exceptions here are reported with TENDER module message 1, not the common module
                // message used by GenerateBidEvaluatorsOTP.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TENDER, 1, oErrorDetails, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.BuildFaliedWithMessage);
                // DLLEXCEPTION = 1
            }
            finally
            {
                // This runs on every exit, early returns included, and only closes the diagnostics
                // and clears local references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosisEnd);
                oDiagnostics = null;
                oDBManager = null;
                oSqlQueryList = null;
                oTools = null;
                oErrorDetails = null;

            }
            return eReturnCode;
        }
    }

}
