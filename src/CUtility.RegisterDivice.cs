/*
 * Adds four helpers to the partial CUtility class: a reflection helper that turns a typed sequence
 * into a DataTable, plus three instance methods that register a device, remove a device
 * registration and check whether an OTP request is allowed. The three instance methods follow one
 * pattern. Each logs ENTER through CDiagnostics and validates its input. On bad input it adds an
 * error message to moBaton.Messages and returns UNEXPECTED early. Otherwise it builds SQL through
 * CSQLManager and runs it through a CDBManager, turns any exception into message 1 carrying the
 * exception text, and logs EXIT in a finally block. Callers read the outcome from the ReturnCode
 * and from moBaton.Messages; RegisterDivice also writes the encrypted registration code back onto
 * the object it was given.
 */
using System;
using System.Collections.Generic;
using Wrench_DataContract.Utilities;



namespace PelvaNix
{
	public partial class CUtility
	{
        #region Utility Methods
        /// <summary>
        /// Builds one column per public property of T and one row per item. Properties are read
        /// through reflection, so T's declared properties, not the runtime type of each item,
        /// decide the columns. An empty sequence yields a table with columns but no rows. A null
        /// sequence throws at the foreach.
        /// </summary>
        public static System.Data.DataTable CreateDataTable<T>(System.Collections.Generic.IEnumerable<T> TObject)
        {
            //Create a DataTable for the Type
            System.Reflection.PropertyInfo[] props = typeof(T).GetProperties();

            System.Data.DataTable CreateDataTableObject = new System.Data.DataTable();

            foreach (System.Reflection.PropertyInfo prop in props)
            {
                // DataColumn cannot take Nullable<T>, so nullable properties are unwrapped to
                // their underlying type; for example, int Id and DateTime? Seen become columns
                // Id:Int32 and Seen:DateTime.
                CreateDataTableObject.Columns.Add(new System.Data.DataColumn(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType));
            }

            foreach (T item in TObject)
            {
                // A fresh array per item, filled by the same index as props, keeps each value
                // under the column that was created from that property.
                object[] values = new object[props.Length];

                for (int i = 0; i < props.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }

                CreateDataTableObject.Rows.Add(values);
            }
            return CreateDataTableObject;
        }
        #endregion

        #region Device Registration
        /// <summary>
        /// 1. Generate unique registration code which consists of USER_ID+REGISTRATION_ID+EXTERNAL_DEVICE_ID 
        /// 2.validate the device details
        /// 3.Save Device deatils and unique registration code
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode RegisterDivice(DeviceRegistration oDeviceRegistration)
        {
            Wrench_Utilities.CDiagnostics MoDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Collections.Generic.List<string> loErrorDetail = null;
            System.Collections.Generic.List<string> lsExcludeColumn = null;

            Wrench_Utilities.CCryptography oCryptography;
            // Starts as UNEXPECTED, so every early return and any failure before ExecuteSQL
            // reports UNEXPECTED; it changes only when ExecuteSQL returns.
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED;
            Wrench_Utilities.CDBManager moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools moTools = new Wrench_Utilities.CTools(ref moBaton);

            #region Variables
            string sUserid = string.Empty;
            string sRegistrationId = string.Empty;
            string sExternalDeviceId = string.Empty;
            int nRegistrationId;
            string sRegistrationCode = string.Empty;
            #endregion

            try
            {
                #region Diagnostics
                MoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTER);
                #endregion

                #region Validation
                //a. check object putted into model
                if (oDeviceRegistration == null)
                {
                    // A null model stops here with message 2; the finally block still runs and
                    // logs EXIT.
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 2), sTimeStamp: "", nSource: -1, nWarpId: -1, sWarpSource: "", nComponent: 1, nExternalId: null, eMessageType: Wrench_Shared.CEnumerator.MessageType.ERROR, nCloneId: null, eReturnCode: Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED);
                    return eReturnCode;
                }

                //b.Check device type legal or not                
                if (oDeviceRegistration.DEVICE_TYPE != null)
                {
                    // Enum.IsDefined accepts only declared members; a value whose type differs
                    // from the enum's underlying type makes it throw, and the catch below then
                    // reports the exception as message 1 instead of message 1406.
                    if (!System.Enum.IsDefined(typeof(Wrench_Shared.CEnumerator.Utilities.DeviceType), oDeviceRegistration.DEVICE_TYPE))
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 1406), sTimeStamp: "", nSource: -1, nWarpId: -1, sWarpSource: "", nComponent: 1, nExternalId: null, eMessageType: Wrench_Shared.CEnumerator.MessageType.ERROR, nCloneId: null, eReturnCode: Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED);
                        return eReturnCode;
                    }
                }
                #endregion


                oCryptography = new Wrench_Utilities.CCryptography(ref moBaton);
                // The same identifier goes both into the plain registration code and into the
                // REGISTRATION_ID column, tying the stored row to its code.
                nRegistrationId = GetNextId(Wrench_Shared.CEnumerator.Utilities.Identifiers.DEVICE_REGISTRATION_ID);

                // PadLeft(16) right-aligns the number to 16 characters with leading spaces and
                // never truncates; user 42 becomes fourteen spaces followed by "42".
                sUserid = moBaton.iUserId.ToString().PadLeft(16);
                sRegistrationId = nRegistrationId.ToString().PadLeft(16);

                // A null, empty or whitespace-only external id leaves sExternalDeviceId empty; a
                // non-blank one is kept untrimmed, including any surrounding spaces.
                if (oDeviceRegistration.EXTERNAL_DEVICE_ID != null && oDeviceRegistration.EXTERNAL_DEVICE_ID.ToString().Trim().Length > 0)
                {
                    sExternalDeviceId = oDeviceRegistration.EXTERNAL_DEVICE_ID;
                }
                // For user 42, registration 1001 and device "ABC", the plain code is the 16-wide
                // "42", a comma, the 16-wide "1001", a comma and "ABC". With no external id, the
                // code ends in a trailing comma.
                sRegistrationCode = sUserid + "," + sRegistrationId + "," + sExternalDeviceId;

                moTools = new Wrench_Utilities.CTools(ref moBaton);
                // Only the encrypted string is stored and handed back; the plain comma-joined form
                // is dropped after this line.
                sRegistrationCode = oCryptography.EncryptString(sRegistrationCode);

                // MakeParm collects each column value and operator into the DataSet, and GetSQL
                // later reads that DataSet to build the statement for
                // EXTERNAL_DEVICE_REGISTRATION.
                System.Data.DataSet oDataSet = new System.Data.DataSet();

                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "REGISTRATION_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, nRegistrationId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "USER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "EXTERNAL_DEVICE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.NVARCHAR, sExternalDeviceId, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "REGISTRATION_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.NVARCHAR, sRegistrationCode, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "DEVICE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, oDeviceRegistration.DEVICE_TYPE.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);
                // REGISTERED_BY and USER_ID both come from moBaton.iUserId, so the registering
                // user is also the owner of the device.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "REGISTERED_BY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);
                // The timestamp comes from CTools.GetDate as a string at SECONDS_3 accuracy and is
                // passed as a DATETIME parameter.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDataSet, "REGISTERED_ON", Wrench_Shared.CEnumerator.DBManager.DataTypes.DATETIME, moTools.GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.SECONDS_3, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.NONE), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQ);

                lsExcludeColumn = new System.Collections.Generic.List<string>();
                // The list holds exactly one generated statement, which ExecuteSQL runs.
                lsExcludeColumn.Add(Wrench_SQLBank.CSQLManager.GetSQL("EXTERNAL_DEVICE_REGISTRATION", oDataSet));


                // The count is always 1 here, so the branch always runs.
                if ((lsExcludeColumn.Count > 0))
                {
                    eReturnCode = moDBManager.ExecuteSQL(lsExcludeColumn);
                    if ((eReturnCode == Wrench_Shared.CEnumerator.ReturnCode.SUCCESS))
                    {
                        // The code is copied onto the caller's object only on SUCCESS, so a failed
                        // save leaves REGISTRATION_CODE as it was.
                        oDeviceRegistration.REGISTRATION_CODE = sRegistrationCode;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The catch does not change eReturnCode, so the method returns whatever value it
                // held when the exception was thrown.
                loErrorDetail = new System.Collections.Generic.List<string>();
                loErrorDetail.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 1, loErrorDetail), sTimeStamp: "", nSource: -1, nWarpId: -1, sWarpSource: "", nComponent: 1, nExternalId: null, eMessageType: Wrench_Shared.CEnumerator.MessageType.ERROR, nCloneId: null, eReturnCode: Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED);
            }
            finally
            {
                #region Finally
                // Logging EXIT in finally pairs it with the ENTER call on every path, including
                // the early returns and the catch.
                MoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                MoDiagnostics = null;
                moDBManager = null;
                loErrorDetail = null;
                lsExcludeColumn = null;
                moTools = null;
                #endregion
            }
            return eReturnCode;
        }
        #endregion

        #region Remove Device Registration
        /// <summary>
        /// Deletes a registration identified only by REGISTRATION_CODE. The code string on the
        /// object is passed unchanged as the sole parameter to statement 2092, and RegisterDivice
        /// stores the encrypted form in that property. The result of ExecuteSQL becomes the return
        /// value.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode RemoveDivice(DeviceRegistration oDeviceRegistration)
        {
            Wrench_Utilities.CDiagnostics MoDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            Wrench_Shared.CEnumerator.ReturnCode eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED;
            Wrench_Utilities.CDBManager moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            Wrench_Utilities.CTools moTools = new Wrench_Utilities.CTools(ref moBaton);

            System.Collections.Generic.List<string> loErrorDetail = null;

            System.Collections.Generic.List<string> oBuildSQL = null;
            System.Collections.Generic.List<string> lsParameters = null;

            try
            {
                #region Diagnostics
                MoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTER);
                #endregion

                #region Validation
                //a. check object putted into model
                if (oDeviceRegistration == null || (oDeviceRegistration.REGISTRATION_CODE == null || oDeviceRegistration.REGISTRATION_CODE.Trim().Length == 0))
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 2),
                    sTimeStamp: "",
                    nSource: -1,
                    nWarpId: -1,
                    sWarpSource: "",
                    nComponent: 1,
                    nExternalId: null,
                    eMessageType: Wrench_Shared.CEnumerator.MessageType.ERROR,
                    nCloneId: null,
                    eReturnCode: Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED);
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED;
                    return eReturnCode;
                }
                #endregion

                oBuildSQL = new System.Collections.Generic.List<string>();
                lsParameters = new System.Collections.Generic.List<string>();

                #region PREPARE SQL
                // The code is not trimmed, so leading or trailing spaces reach the SQL parameter
                // as they are.
                lsParameters.Add(oDeviceRegistration.REGISTRATION_CODE.ToString());
                oBuildSQL.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 2092, lsParameters));

                #endregion

                // Whatever ReturnCode ExecuteSQL reports is returned as is; no message is added
                // here for a non-success result.
                eReturnCode = moDBManager.ExecuteSQL(oBuildSQL);
            }
            catch (System.Exception ex)
            {
                // eReturnCode keeps its starting value of UNEXPECTED unless ExecuteSQL had already
                // returned.
                loErrorDetail = new System.Collections.Generic.List<string>();
                loErrorDetail.Add(ex.Message.ToString());
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 1, loErrorDetail), sTimeStamp: "", nSource: -1, nWarpId: -1, sWarpSource: "", nComponent: 1, nExternalId: null, eMessageType: Wrench_Shared.CEnumerator.MessageType.ERROR, nCloneId: null, eReturnCode: Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED);
            }
            finally
            {
                #region Finally
                MoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                MoDiagnostics = null;
                moDBManager = null;
                loErrorDetail = null;
                oBuildSQL = null;
                #endregion
            }
            return eReturnCode;
        }
        #endregion

        #region GENERATE OTP 
        /// <summary>
        /// Decides whether an OTP may be generated. It checks, in order, that the request exists,
        /// that the authentication type is EMAIL or SMS, and that the object type is on an allowed
        /// list. It then rejects the request when query 273, keyed by authentication type,
        /// authentication id and object type, reports a CNT above 10. It returns SUCCESS only when
        /// every check passes, and each rejection adds its own message number: 2, 203, 208 or 1404.
        /// </summary>
        Wrench_Shared.CEnumerator.ReturnCode ValidateGenerateOTP(Wrench_DataContract.Utilities.WrenchOTP oGenerateOTP)
        {
            Wrench_Utilities.CDiagnostics MoDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            System.Collections.Generic.List<string> loErrorDetail = null;
            System.Collections.Generic.List<string> lsParameters = null;
            Wrench_Utilities.CDBManager moDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            CUtility moCommon = new CUtility(ref moBaton);
            System.Data.DataSet oDataSet = null;
            Wrench_Shared.CEnumerator.ReturnCode eReturnCode =
            Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED;
            System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL> laSql = null;
            DateTime dDateColDate = new DateTime();

            try
            {
                #region Diagnostics
                MoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTER);
                #endregion

                #region Validation
                //a. check object putted is model 
                if (oGenerateOTP == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 2),
                    sTimeStamp: "",
                    nSource: -1,
                    nWarpId: -1,
                    sWarpSource: "",
                    nComponent: 1,
                    nExternalId: null,
                    eMessageType: Wrench_Shared.CEnumerator.MessageType.ERROR,
                    nCloneId: null,
                    eReturnCode: Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED);
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED;
                    return eReturnCode;
                }
                //b. Authentication Type Id
                if (oGenerateOTP.AUTHENTICATION_TYPE != (int)Wrench_Shared.CEnumerator.Utilities.AuthenticationType.EMAIL &&
                oGenerateOTP.AUTHENTICATION_TYPE != (int)Wrench_Shared.CEnumerator.Utilities.AuthenticationType.SMS)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 203),
                    sTimeStamp: "",
                    nSource: -1,
                    nWarpId: -1,
                    sWarpSource: "",
                    nComponent: 1,
                    nExternalId: null,
                    eMessageType: Wrench_Shared.CEnumerator.MessageType.ERROR,
                    nCloneId: null,
                    eReturnCode: Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED);
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED;
                    return eReturnCode;
                }
                //c. Object Type Id
                if (oGenerateOTP.OBJECT_TYPE != (int)Wrench_Shared.CEnumerator.Utilities.ObjectType.EMAIL_SERVER_CONFIGURATION_SETTING &&
                    oGenerateOTP.OBJECT_TYPE != (int)Wrench_Shared.CEnumerator.Utilities.ObjectType.CRADLE_POINT_NET_LOGIN &&
                    oGenerateOTP.OBJECT_TYPE != (int)Wrench_Shared.CEnumerator.Utilities.ObjectType.WRENCH_RESET_ADMIN_PASSWORD &&
                    oGenerateOTP.OBJECT_TYPE != (int)Wrench_Shared.CEnumerator.Utilities.ObjectType.WRENCH_RESET_USER_PASSWORD &&
                    oGenerateOTP.OBJECT_TYPE != (int)Wrench_Shared.CEnumerator.Utilities.ObjectType.NET_DMS_SMTP_CONFIGURATION &&
                    oGenerateOTP.OBJECT_TYPE != (int)Wrench_Shared.CEnumerator.Utilities.ObjectType.DEVICE_PROFILING_CONFIGURATION &&
                    oGenerateOTP.OBJECT_TYPE != (int)Wrench_Shared.CEnumerator.Utilities.ObjectType.ACTIVITY_DETAIL &&
                    oGenerateOTP.OBJECT_TYPE != (int)Wrench_Shared.CEnumerator.Utilities.ObjectType.SMS_SERVER_CONFIGURATION_SETTING &&
                    oGenerateOTP.OBJECT_TYPE != (int)Wrench_Shared.CEnumerator.Objects.WRENCH_XCHANGE &&
                    oGenerateOTP.OBJECT_TYPE != (int)Wrench_Shared.CDBEnumManager.EnumObjectType.Tender)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 208),
                    sTimeStamp: "",
                    nSource: -1,
                    nWarpId: -1,
                    sWarpSource: "",
                    nComponent: 1,
                    nExternalId: null,
                    eMessageType: Wrench_Shared.CEnumerator.MessageType.ERROR,
                    nCloneId: null,
                    eReturnCode: Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED);
                    eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED;
                    return eReturnCode;
                }

                Wrench_Utilities.CDBManager oDbMngr = new Wrench_Utilities.CDBManager(ref moBaton);

                lsParameters = new System.Collections.Generic.List<string>();
                // The parameter order (authentication type, authentication id, object type) must
                // match the placeholders in statement 273.
                lsParameters.Add(oGenerateOTP.AUTHENTICATION_TYPE.ToString());
                lsParameters.Add(oGenerateOTP.AUTHENTICATION_ID);
                lsParameters.Add(oGenerateOTP.OBJECT_TYPE.ToString());
                laSql = new System.Collections.Generic.List<Wrench_DataContract.Utilities.SQL>();
                laSql.Add(new Wrench_DataContract.Utilities.SQL()
                {
                    Query = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 273),
                    Parameter = lsParameters
                });
                oDataSet = new System.Data.DataSet();
                // GetData replaces the empty DataSet created on the line above; a null result or
                // one with no tables or rows skips the limit check and leads to SUCCESS.
                oDataSet = oDbMngr.GetData(laSql);

                DateTime.TryParse(new Wrench_Utilities.CTools(ref moBaton).GetDate(Wrench_Shared.CEnumerator.TimeAccuracy.SECONDS_3, false, Wrench_Shared.CEnumerator.Utilities.CustomDateFormat.NONE), out dDateColDate);

                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    // Only the first row's CNT is read. A count of 10 passes and 11 is rejected. A
                    // DBNull CNT turns into an empty string, which makes Convert.ToInt32 throw a
                    // FormatException, and that is reported as message 1.
                    if (Convert.ToInt32(oDataSet.Tables[0].Rows[0]["CNT"].ToString()) > 10)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 1404),
                        sTimeStamp: "",
                        nSource: -1,
                        nWarpId: -1,
                        sWarpSource: "",
                        nComponent: 1,
                        nExternalId: null,
                        eMessageType: Wrench_Shared.CEnumerator.MessageType.ERROR,
                        nCloneId: null,
                        eReturnCode: Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED);
                        eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED;
                        return eReturnCode;
                    }
                }
                // SUCCESS is reached only after every validation step above has passed without
                // returning.
                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.SUCCESS;
                #endregion
            }
            catch (Exception ex)
            {
                loErrorDetail = new System.Collections.Generic.List<string>();
                loErrorDetail.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 1, loErrorDetail), sTimeStamp: "", nSource: -1, nWarpId: -1, sWarpSource: "", nComponent: 1, nExternalId: null, eMessageType: Wrench_Shared.CEnumerator.MessageType.ERROR, nCloneId: null, eReturnCode: Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED);
                // Unlike RegisterDivice, the catch here forces UNEXPECTED, so an exception can
                // never leave SUCCESS in place.
                eReturnCode = Wrench_Shared.CEnumerator.ReturnCode.UNEXPECTED;
            }
            finally
            {
                #region Finally
                MoDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                MoDiagnostics = null;
                loErrorDetail = null;
                lsParameters = null;
                #endregion
            }
            return eReturnCode;
        }
        #endregion


    }
}
