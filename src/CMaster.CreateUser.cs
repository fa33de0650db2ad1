/*
 * Creates a user and everything attached to it in one database transaction, which the finally
 * block commits or rolls back. CreateUser validates the input, reserves a new user id, and builds
 * one batch of statements: the user row, plants, Windows logins and cost history. It runs that
 * batch once the transaction is open. It then adds group membership, project resources and roles,
 * custom properties and control settings through the helper classes, uploads the image and
 * signature files and writes their ids back. Last, it mails a readable password to external users.
 * Early exits return Failure, while failed project resource updates turn an otherwise full success
 * into WindowsUserMultipleAddition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Master = Wrench_DataContract.Master;
using Utilities = Wrench_DataContract.Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Includes operations performed by the user master
    /// </summary>
    public partial class CMaster
    {
        #region Public Methods

        /// <summary>
        /// This method will be used to create new user 
        /// </summary>
        /// <param name="oUser">User object contains the details of user to be created</param>
        /// <returns>Specific </returns>
        public CEnumerator.ReturnCode CreateUser(Master.User oUser)
        {
            // Holds the validation result. Only Failure and None stop the method; any other code
            // lets creation go on.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.None;

            /*initialize the return as failure*/
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.Failure;

            // Records the result of opening the transaction. The finally block commits or rolls
            // back only when this is Success, so an exit before the transaction opens touches
            // neither.
            CEnumerator.ReturnCode eDBTrans = CEnumerator.ReturnCode.None;

            /*Instantiate the CDiagnostics class to use, local methods for performing the diagnosis task*/
            CDiagnostics oDiagnosis = new CDiagnostics(ref moBaton);

            /*Instantiate the CDBManager class to use, local methods for performing select,update tasks*/
            CDBManager oDBManager = new CDBManager(ref moBaton);

            /*Instantiate the CTools class to use, local methods for performing common tasks*/
            CTools oTools = new CTools(ref moBaton);

            /*Instantiate the custom representative class, class to use local methods for performing tasks realtes to custom properties*/
            CCustomProperties oCustomProperty = new CCustomProperties(ref moBaton);

            /*Instantiate the utility representative class, class to use local methods for performing control settings details*/
            CUtility oUtility = new CUtility(ref moBaton);

            /*instantiate control setting dc to prepare control setting*/
            Utilities.Config oConfig = new Utilities.Config();

            /*instantiate document representative class, class to use local methods for * * performing tasks realted to document*/
            CDocument oDoc = null;

            /*Instantiate the projects class*/
            CProjects oProject = new CProjects(ref moBaton);

            /*Instantiate a dataset to handle the result*/
            DataSet dsResult = new DataSet();

            /*get database --> true database*/
            DataSet dsDbaseCheck = new DataSet();

            DataSet dsControl = new DataSet();

            DataSet dsProjectChanges = new DataSet();

            /*instantiate datarow*/
            DataRow oRow = null;

            /*instantiate parameter*/
            List<string> asParameter = null;

            /* Instantiate a list of string to handle the create user sql and the create calendar sql */
            List<string> asCreateUser = new List<string>();

            List<string> asInputs = null;

            List<Master.UserGroup> oUserGroups = null;

            List<Master.UserGroup> lstUserGroup = null;

            Dictionary<string, List<string>> dicKeysVals = null;

            Master.GroupUsersInfo oGroupUsers = null;

            Master.GroupUsers oUsers = null;

            Wrench_DataContract.CustomProperties.CustomProperty oCustomPropertyDetails = null;

            Utilities.ControlSetting oControlSettings = null;

            /*initialize new user id*/
            Int32 iNewUserId = -1;

            /*initialize image*/
            Int32 iImageId = -1;

            /*initialize sign file id*/
            Int32 iSignId = -1;

            /*initialize the local variable for the method*/
            String sOriginStr = String.Empty;
            String sOriginCode = String.Empty;
            String sPwd = String.Empty;
            String sDecryptPwd = String.Empty;
            String sUserName = String.Empty;

            Boolean bProjectError = false;
            Boolean bDispError = false;

            // Every return inside this block leaves eRetVal at its initial Failure, so the finally
            // block rolls back whatever the open transaction has done so far. Only reaching the
            // last line of the block sets Success.
            try
            {
                /*Get the diagnosis details*/
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodStarted);

                //validate the create user parameters.
                eRetCode = this.ValidateCreateUser(oUser);

                // Returning here happens before the transaction opens and before any statement is
                // built, so nothing is written to the database.
                if (eRetCode == CEnumerator.ReturnCode.Failure || eRetCode == CEnumerator.ReturnCode.None) return CEnumerator.ReturnCode.Failure;
                // WindowsUserMultipleAddition is not treated as a failure. It is remembered in
                // bProjectError and, if every later step succeeds, becomes the method's return
                // code in place of Success.
                if (eRetCode == CEnumerator.ReturnCode.WindowsUserMultipleAddition) bProjectError = true;

                /*get new user id*/
                iNewUserId = this.GetNextId(CEnumerator.Masters.Identifiers.User, 1);
                // Kept for the project resource and role rows built later, which name the user by
                // LOGIN_NAME rather than by the new id.
                sUserName = oUser.userInfo.LOGIN_NAME;

                /*get details from user masters instance object*/

                if (oUser.userInfo.ORIGIN_ID != null && oUser.userInfo.ORIGIN_ID > 0)
                {
                    //get the origin type string
                    asInputs = new List<string>();
                    // The origin lookup runs only for a positive ORIGIN_ID. A null, zero or
                    // negative id skips it and leaves both origin strings empty.
                    asInputs.Add(oUser.userInfo.ORIGIN_ID.ToString());

                    //execute the sql
                    dsDbaseCheck = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MasterMgr, 104, asInputs), false);

                    // An origin id with no matching row aborts with message 287 before any
                    // statement is built and before the transaction opens.
                    if (dsDbaseCheck == null || dsDbaseCheck.Tables.Count == 0 || dsDbaseCheck.Tables[0].Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterMgr, 287), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        return CEnumerator.ReturnCode.Failure;
                    }

                    /*assign the origin values*/
                    sOriginStr = dsDbaseCheck.Tables[0].Rows[0]["ORIGIN_STR"].ToString();
                    // ORIGIN_STR is written later to the ORIGIN_CODE column and ORIGIN_CODE to
                    // DISPLN_CODE. Keep that pairing in mind when changing either assignment or
                    // the parameters at the ORIGIN_ID block.
                    sOriginCode = dsDbaseCheck.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
                }

                /*Initialize the parameter list*/
                asCreateUser = new List<string>();

                /* Define the parameters required for creating the user*/
                dsResult = new DataSet();

                // Each MakeParm call adds a column name, data type, text value and operator to
                // dsResult, and GetSQL later turns the whole set into one USER_MSTR statement.
                // LOGIN_ID carries the id reserved above, and the same id is repeated in every
                // child row below. Optional fields get a parameter only when they are not null,
                // unless a branch explicitly writes null or "0".
                CSQLManager.MakeParm(ref dsResult, "LOGIN_ID", CEnumerator.DBManager.DataTypes.Int, iNewUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref dsResult, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.LOGIN_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref dsResult, "USER_NAME", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.USER_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                /*check password*/
                if (oUser.userInfo.PASSWORD != null && oUser.userInfo.PASSWORD.Length > 0)
                {
                    // A supplied password goes unchanged into both PASSWORD and TEMP_PASSWORD. It
                    // is decrypted only to keep a readable copy for the external-user mail, so the
                    // caller must pass it in the form DecryptString accepts.
                    CSQLManager.MakeParm(ref dsResult, "PASSWORD", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.PASSWORD.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    CSQLManager.MakeParm(ref dsResult, "TEMP_PASSWORD", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.PASSWORD.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    CCryptography oCryptography = new CCryptography(ref moBaton);

                    sDecryptPwd = oCryptography.DecryptString(oUser.userInfo.PASSWORD.ToString());
                }
                else if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0)
                {
                    //generate password

                    sPwd = this.CreatePassword(5);

                    //store the password for sending
                    sDecryptPwd = sPwd;

                    // With no supplied password but an external email, a password from
                    // CreatePassword(5) is generated. Its readable form stays in sDecryptPwd for
                    // the mail, and its encrypted form goes into both password columns. When
                    // neither a password nor an email is given, no password parameter is added.
                    CCryptography oCryptography = new CCryptography(ref moBaton);

                    sPwd = oCryptography.EncryptString(sPwd);

                    CSQLManager.MakeParm(ref dsResult, "PASSWORD", CEnumerator.DBManager.DataTypes.String, sPwd.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    CSQLManager.MakeParm(ref dsResult, "TEMP_PASSWORD", CEnumerator.DBManager.DataTypes.String, sPwd, CEnumerator.DBManager.DBOperators.Equal);
                }

                // The address, contact and profile fields below each become a parameter only when
                // not null. An empty string still counts as present and is written as given.
                if (oUser.userInfo.ADDRESS1 != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "ADD1", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.ADDRESS1.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.ADDRESS2 != null)
                {

                    CSQLManager.MakeParm(ref dsResult, "ADD2", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.ADDRESS2.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.ADDRESS3 != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "ADD3", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.ADDRESS3.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.ADDRESS4 != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "ADD4", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.ADDRESS4.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.CITY != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "CITY", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.CITY.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }

                if (oUser.userInfo.PIN != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "PIN", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.PIN.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }

                if (oUser.userInfo.PHONE != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "PHONE", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.PHONE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.MOBILE_NO != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "MOBILE_NO", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.MOBILE_NO.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.MOBILE_COUNTRY_CODE != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "COUNTRY_CODE", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.MOBILE_COUNTRY_CODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // MOBILE joins country code and number, with a missing part read as empty. For
                // example, code "44" and number "7000" give "447000", and a number alone gives
                // just the number. No MOBILE parameter is added only when both are null.
                if (oUser.userInfo.MOBILE_NO != null || oUser.userInfo.MOBILE_COUNTRY_CODE != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "MOBILE", CEnumerator.DBManager.DataTypes.String, (oUser.userInfo.MOBILE_COUNTRY_CODE == null ? String.Empty : oUser.userInfo.MOBILE_COUNTRY_CODE) +
                        (oUser.userInfo.MOBILE_NO == null ? String.Empty : oUser.userInfo.MOBILE_NO), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.FAX != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "FAX", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.FAX.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.DESIGNATION != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "DESIGNATION", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.DESIGNATION.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.EXTERNAL_EMAIL_ID != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "EXT_MAIL_ID", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.EXTERNAL_EMAIL_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }

                /*manage sign file id and image id*/

                /*if image needs to be saved, update the image id*/
                if (iSignId > 0)
                {
                    CSQLManager.MakeParm(ref dsResult, "SIGN_FILE_ID", CEnumerator.DBManager.DataTypes.Int, iSignId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                /*if image needs to be disassociated, update image id to null*/
                else if (iSignId == 0)
                {
                    CSQLManager.MakeParm(ref dsResult, "SIGN_FILE_ID", CEnumerator.DBManager.DataTypes.Int, null, CEnumerator.DBManager.DBOperators.Equal);
                }

                /*if image is associated, update the image id*/
                if (oUser.userInfo.IMAGE_FILE_ID != null)
                {
                    // A caller-supplied IMAGE_FILE_ID goes into the insert. If an image URL is
                    // also given, the uploaded file's id is written over it later by statement
                    // 1014.
                    CSQLManager.MakeParm(ref dsResult, "IMAGE_FILE_ID", CEnumerator.DBManager.DataTypes.Int, oUser.userInfo.IMAGE_FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }
                /*if image needs to be saved, update the image id*/
                else if (iImageId > 0)
                {
                    CSQLManager.MakeParm(ref dsResult, "IMAGE_FILE_ID", CEnumerator.DBManager.DataTypes.Int, iImageId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }
                /*if image needs to be disassociated, update image id to null*/
                else if (iImageId == 0)
                {
                    CSQLManager.MakeParm(ref dsResult, "IMAGE_FILE_ID", CEnumerator.DBManager.DataTypes.Int, null, CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.VALID_FROM != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "VALID_FROM", CEnumerator.DBManager.DataTypes.DateTime, oUser.userInfo.VALID_FROM.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }
                else
                {
                    // Unlike most optional fields, a missing VALID_FROM or VALID_TO is sent as an
                    // explicit null parameter rather than left out.
                    CSQLManager.MakeParm(ref dsResult, "VALID_FROM", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.VALID_TO != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "VALID_TO", CEnumerator.DBManager.DataTypes.DateTime, oUser.userInfo.VALID_TO.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }
                else
                {
                    CSQLManager.MakeParm(ref dsResult, "VALID_TO", CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.WITH_VALID_FROM != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "WITH_VALID_FROM", CEnumerator.DBManager.DataTypes.DateTime, oUser.userInfo.WITH_VALID_FROM.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.COST_PER_HR != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "COST_PER_HR", CEnumerator.DBManager.DataTypes.Decimal, oUser.userInfo.COST_PER_HR.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }

                if (oUser.userInfo.STAFF_CODE != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "STAFF_CODE", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.STAFF_CODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }

                if (oUser.userInfo.ORIGIN_ID != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Int, oUser.userInfo.ORIGIN_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // A non-null ORIGIN_ID of zero or less still writes ORIGIN_ID here together
                    // with the two empty origin strings, because the lookup above ran only for
                    // positive ids.
                    CSQLManager.MakeParm(ref dsResult, "ORIGIN_CODE", CEnumerator.DBManager.DataTypes.String, sOriginStr.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref dsResult, "DISPLN_CODE", CEnumerator.DBManager.DataTypes.String, sOriginCode.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.SHORT_NAME != null)
                {
                    // SHORT_NAME is stored in the INITIAL column.
                    CSQLManager.MakeParm(ref dsResult, "INITIAL", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.SHORT_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }

                if (oUser.userInfo.NATIONALITY != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "NATIONALITY", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.NATIONALITY.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }

                if (oUser.userInfo.IS_VIP_USER != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "IS_VIP_USER", CEnumerator.DBManager.DataTypes.Int, oUser.userInfo.IS_VIP_USER.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }
                else
                {
                    // IS_VIP_USER, AUTHENTICATION_MODE and USERDISABLED are never left unset; a
                    // null value is written as "0".
                    CSQLManager.MakeParm(ref dsResult, "IS_VIP_USER", CEnumerator.DBManager.DataTypes.Int, "0", CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.AUTHENTICATION_MODE != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "AUTHENTICATION_MODE", CEnumerator.DBManager.DataTypes.Int, oUser.userInfo.AUTHENTICATION_MODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }
                else
                {
                    CSQLManager.MakeParm(ref dsResult, "AUTHENTICATION_MODE", CEnumerator.DBManager.DataTypes.Int, "0", CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.IS_USER_DISABLED != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "USERDISABLED", CEnumerator.DBManager.DataTypes.Int, oUser.userInfo.IS_USER_DISABLED.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                }
                else
                {
                    CSQLManager.MakeParm(ref dsResult, "USERDISABLED", CEnumerator.DBManager.DataTypes.Int, "0", CEnumerator.DBManager.DBOperators.Equal);
                }

                if (oUser.userInfo.LANGUAGE != null)
                {
                    CSQLManager.MakeParm(ref dsResult, "LANGUAGE", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.LANGUAGE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                // The server id and the creator's login come from the shared baton. The created,
                // last-edited and password-edited timestamps each come from a separate GetDate
                // call at second accuracy in serial format.
                CSQLManager.MakeParm(ref dsResult, "SRV_ID", CEnumerator.DBManager.DataTypes.Int, this.moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref dsResult, "CREATED_BY", CEnumerator.DBManager.DataTypes.String, this.moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref dsResult, "CREATED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.Serial), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref dsResult, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String, this.moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref dsResult, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.Serial), CEnumerator.DBManager.DBOperators.Equal);

                CSQLManager.MakeParm(ref dsResult, "PWD_LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false, CEnumerator.Utilities.CustomDateFormat.Serial), CEnumerator.DBManager.DBOperators.Equal);

                /*Build the sql string by calling the execute query by passing sqlbank method , parameters to be used in stored procedure i.e modulecode,sequence */

                asCreateUser.Add(CSQLManager.GetSQL("USER_MSTR", dsResult));

                //define the parameteres required for inserting user plant details
                if (oUser.userPlants != null && oUser.userPlants.Count > 0)
                {
                    // Each plant gets its own parameter set and its own USER_PLANTS statement in
                    // the same batch. dsResult is replaced on every pass so that parameters from
                    // the previous plant do not carry over.
                    for (int iCtr = 0; iCtr < oUser.userPlants.Count; iCtr++)
                    {
                        dsResult = new DataSet();

                        CSQLManager.MakeParm(ref dsResult, "USER_ID", CEnumerator.DBManager.DataTypes.Int, iNewUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        CSQLManager.MakeParm(ref dsResult, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.LOGIN_NAME, CEnumerator.DBManager.DBOperators.Equal);

                        // PLANT_ID and IS_DEFAULT are passed through as text exactly as the caller
                        // set them; the code sets no rule on how many plants may be default.
                        CSQLManager.MakeParm(ref dsResult, "PLANT_ID", CEnumerator.DBManager.DataTypes.Int, oUser.userPlants[iCtr].PLANT_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        CSQLManager.MakeParm(ref dsResult, "IS_DEFAULT", CEnumerator.DBManager.DataTypes.Int, oUser.userPlants[iCtr].IS_DEFAULT.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        asCreateUser.Add(CSQLManager.GetSQL("USER_PLANTS", dsResult));

                    }
                }

                /*save the user authentication list*/
                if (oUser.windowsAuthenticationList != null && oUser.windowsAuthenticationList.Count > 0)
                {
                    // Only entries with OPERATION_ID 0 are inserted, and entries with any other
                    // operation value are skipped. Each insert takes a fresh id from GetNextId, so
                    // three new entries use three UserAuthentication ids.
                    for (int iCtr = 0; iCtr < oUser.windowsAuthenticationList.Count; iCtr++)
                    {
                        if (oUser.windowsAuthenticationList[iCtr].OPERATION_ID == 0)
                        {
                            dsResult = new DataSet();
                            CSQLManager.MakeParm(ref dsResult, "USER_AUTHENTICATION_ID", CEnumerator.DBManager.DataTypes.Int, (this.GetNextId(CEnumerator.Masters.Identifiers.UserAuthentication, 1)).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsResult, "USER_ID", CEnumerator.DBManager.DataTypes.Int, iNewUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsResult, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, oUser.userInfo.LOGIN_NAME, CEnumerator.DBManager.DBOperators.Equal);
                            // AD_USER_NAME and AD_DOMAIN_NAME go to WINDOWS_USER_NAME and
                            // DOMAIN_MACID. A null in either throws at ToString; this is still
                            // before the transaction opens, so the catch block records the message
                            // and nothing is rolled back.
                            CSQLManager.MakeParm(ref dsResult, "WINDOWS_USER_NAME", CEnumerator.DBManager.DataTypes.String, oUser.windowsAuthenticationList[iCtr].AD_USER_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsResult, "DOMAIN_MACID", CEnumerator.DBManager.DataTypes.String, oUser.windowsAuthenticationList[iCtr].AD_DOMAIN_NAME.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            asCreateUser.Add(CSQLManager.GetSQL("USER_AUTHENTICATION_DETAILS", dsResult));
                        }
                    }
                }

                //save the cost details

                if (oUser.userCostDetails != null && oUser.userCostDetails.Count > 0)
                {
                    // OPERATION_ID picks the statement. 0 inserts a row with a fresh UserCost id.
                    // 1 updates the row named by USER_COST_ID through statement 1076, using a SET
                    // clause from GetSetStatement in the client time zone. 2 deletes that row
                    // through statement 2147. Any other value adds nothing.
                    for (int iCtr = 0; iCtr < oUser.userCostDetails.Count; iCtr++)
                    {
                        if (oUser.userCostDetails[iCtr].OPERATION_ID == 0)
                        {
                            //insert
                            dsResult = new DataSet();
                            CSQLManager.MakeParm(ref dsResult, "USER_COST_ID", CEnumerator.DBManager.DataTypes.Int, (this.GetNextId(CEnumerator.Masters.Identifiers.UserCost, 1)).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsResult, "USER_ID", CEnumerator.DBManager.DataTypes.Int, iNewUserId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // The caller's WITH_EEFECT_FROM value, spelled as the contract has it,
                            // is written to the WITH_EFFECT_FROM column.
                            CSQLManager.MakeParm(ref dsResult, "WITH_EFFECT_FROM", CEnumerator.DBManager.DataTypes.DateTime, oUser.userCostDetails[iCtr].WITH_EEFECT_FROM.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsResult, "COST_INTERNAL", CEnumerator.DBManager.DataTypes.Decimal, oUser.userCostDetails[iCtr].COST_INTERNAL.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            asCreateUser.Add(CSQLManager.GetSQL("USER_COST_DETAILS", dsResult));

                        }
                        else if (oUser.userCostDetails[iCtr].OPERATION_ID == 1)
                        {
                            //update
                            dsResult = new DataSet();
                            CSQLManager.MakeParm(ref dsResult, "WITH_EFFECT_FROM", CEnumerator.DBManager.DataTypes.DateTime, oUser.userCostDetails[iCtr].WITH_EEFECT_FROM.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref dsResult, "COST_INTERNAL", CEnumerator.DBManager.DataTypes.String, oUser.userCostDetails[iCtr].COST_INTERNAL.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            asInputs = new List<string>();
                            asInputs.Add(CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, dsResult));
                            asInputs.Add(oUser.userCostDetails[iCtr].USER_COST_ID.ToString());
                            asCreateUser.Add(CSQLManager.GetSQL(CEnumerator.Modules.MasterMgr, 1076, asInputs));
                        }
                        else if (oUser.userCostDetails[iCtr].OPERATION_ID == 2)
                        {
                            //delete
                            asInputs = new List<string>();
                            asInputs.Add(oUser.userCostDetails[iCtr].USER_COST_ID.ToString());
                            asCreateUser.Add(CSQLManager.GetSQL(CEnumerator.Modules.MasterMgr, 2147, asInputs));
                        }
                    }

                    /*delete the latest cost pointer before inserting a new cost detail entry*/

                    asInputs = new List<string>();
                    asInputs.Add(iNewUserId.ToString());
                    // Statement 1077 is queued once with the new user id, after every per-row cost
                    // statement, so it is last among the cost statements in the batch. It is
                    // queued only when the cost list is not empty.
                    asCreateUser.Add(CSQLManager.GetSQL(CEnumerator.Modules.MasterMgr, 1077, asInputs));
                }

                //post transaction control
                eDBTrans = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.TransBegin);

                // The transaction opens only now, after every statement is built and every id
                // reserved. If it fails to open, the method returns while eDBTrans is not Success,
                // so no rollback is attempted.
                if (eDBTrans == CEnumerator.ReturnCode.Failure) return CEnumerator.ReturnCode.Failure;

                if (asCreateUser.Count > 0)
                {
                    // The batch always holds at least the USER_MSTR insert. All queued statements
                    // go to ExecuteSQL in one call, and a non-Success result leads the finally
                    // block to roll back.
                    if (oDBManager.ExecuteSQL(asCreateUser) != CEnumerator.ReturnCode.Success) return CEnumerator.ReturnCode.Failure;
                }

                /*Log the operation performed*/
                if (LogOperation(CEnumerator.Masters.Operations.User, 88, iNewUserId, "User " + oUser.userInfo.USER_NAME + " has been created") != CEnumerator.ReturnCode.Success)
                    return CEnumerator.ReturnCode.Failure;

                /*Assign user group to user*/
                if (oUser.userGroup != null && oUser.userGroup.Count > 0)
                {
                    //get all user group to be inserted
                    oUserGroups = new List<Master.UserGroup>();
                    // Only groups marked OPERATION_ID 0 are added. Each is sent to
                    // ManageUsersInGroup as its own GroupUsersInfo that holds just the new user
                    // with OPERATION_ID 0, so the first failure stops the loop and fails the whole
                    // creation.
                    oUserGroups = oUser.userGroup.Where(x => x.OPERATION_ID == 0).ToList();

                    //prepare the dto
                    if (oUserGroups != null && oUserGroups.Count > 0)
                    {
                        for (int iCtr = 0; iCtr < oUserGroups.Count; iCtr++)
                        {
                            oGroupUsers = new Master.GroupUsersInfo();
                            oGroupUsers.GROUP_CODE = oUserGroups[iCtr].GROUP_CODE;
                            oUsers = new Master.GroupUsers();
                            oUsers.OPERATION_ID = 0;
                            oUsers.USER_ID = iNewUserId;
                            oGroupUsers.groupUsers = new List<Master.GroupUsers>();
                            oGroupUsers.groupUsers.Add(oUsers);

                            if (this.ManageUsersInGroup(oGroupUsers) != CEnumerator.ReturnCode.Success)
                                return CEnumerator.ReturnCode.Failure;
                        }
                    }

                    //update primary group
                    lstUserGroup = new List<Master.UserGroup>();
                    // Primary flags are set after membership is added. Every group with IS_PRIMARY
                    // 1 and an operation other than 2 gets one statement 1012 from a SET clause,
                    // the group code and the user id. This includes a primary group that was not
                    // marked for insertion above.
                    lstUserGroup = oUser.userGroup.Where(x => x.IS_PRIMARY == 1 && x.OPERATION_ID != 2).ToList();
                    if (lstUserGroup != null && lstUserGroup.Count > 0)
                    {
                        // asCreateUser is reused here as a fresh batch; the first batch has
                        // already run.
                        asCreateUser = new List<string>();

                        for (int iCtr = 0; iCtr < lstUserGroup.Count; iCtr++)
                        {
                            dsResult = new DataSet();
                            if (lstUserGroup[iCtr].IS_PRIMARY != null)
                            {
                                CSQLManager.MakeParm(ref dsResult, "IS_PRIMARY", CEnumerator.DBManager.DataTypes.Int, lstUserGroup[iCtr].IS_PRIMARY.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            }

                            // A statement is queued only when MakeParm has produced at least one
                            // parameter row for this group.
                            if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                            {
                                asInputs = new List<string>();
                                asInputs.Add(CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, dsResult));
                                asInputs.Add(lstUserGroup[iCtr].GROUP_CODE.ToString());
                                asInputs.Add(iNewUserId.ToString());
                                asCreateUser.Add(CSQLManager.GetSQL(CEnumerator.Modules.MasterMgr, 1012, asInputs));
                            }
                        }

                        if (asCreateUser != null && asCreateUser.Count > 0)
                        {
                            if (oDBManager.ExecuteSQL(asCreateUser) != CEnumerator.ReturnCode.Success)
                                return CEnumerator.ReturnCode.Failure;
                        }
                    }
                }

                //manage user project details

                if (oUser.userProjects != null && oUser.userProjects.Count > 0)
                {
                    // Each project entry loads a fresh schema from GetSchemaUpdateProject(2),
                    // fills it and sends it to UpdateProject on its own, so rows from different
                    // projects never share one call. A null schema aborts with message 407.
                    for (int iCtr = 0; iCtr < oUser.userProjects.Count; iCtr++)
                    {
                        //bring the project structure
                        dsControl = oProject.GetSchemaUpdateProject(2);

                        if (dsControl == null)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterMgr, 407), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            return CEnumerator.ReturnCode.Failure;
                        }

                        // OPERATION_ID 0 adds the user as an order resource and 2 removes them.
                        // Both write an INPUT_MAIN row with the ORDER_ID and a resource row with
                        // the login name, each with PROCESS_ID 1. Any other value sends the empty
                        // schema to UpdateProject.
                        if (oUser.userProjects[iCtr].OPERATION_ID == 0)
                        {
                            //add an input in the inputmain table
                            oRow = dsControl.Tables["INPUT_MAIN"].NewRow();
                            oRow["PROCESS_ID"] = 1;
                            oRow["ORDER_ID"] = oUser.userProjects[iCtr].ORDER_ID;
                            dsControl.Tables["INPUT_MAIN"].Rows.Add(oRow); //adding input row to the dataset

                            oRow = dsControl.Tables["ADD_ORDER_RESOURCES"].NewRow();
                            oRow["PROCESS_ID"] = 1;
                            oRow["LOGIN_NAME"] = sUserName;
                            dsControl.Tables["ADD_ORDER_RESOURCES"].Rows.Add(oRow);
                        }
                        else if (oUser.userProjects[iCtr].OPERATION_ID == 2)
                        {
                            oRow = dsControl.Tables["INPUT_MAIN"].NewRow();
                            oRow["PROCESS_ID"] = 1;
                            oRow["ORDER_ID"] = oUser.userProjects[iCtr].ORDER_ID;
                            dsControl.Tables["INPUT_MAIN"].Rows.Add(oRow); //adding input row to the dataset

                            oRow = dsControl.Tables["REMOVE_ORDER_RESOURCES"].NewRow();
                            oRow["PROCESS_ID"] = 1;
                            oRow["LOGIN_NAME"] = sUserName;
                            dsControl.Tables["REMOVE_ORDER_RESOURCES"].Rows.Add(oRow);
                        }

                        //call the method for updating the project
                        dsControl.AcceptChanges();

                        // AcceptChanges runs before this call, so the rows just added reach
                        // UpdateProject as Unchanged rather than Added. A failed update does not
                        // abort: it sets bProjectError, the remaining projects are still
                        // processed, and a run that otherwise succeeds returns
                        // WindowsUserMultipleAddition.
                        if (oProject.UpdateProject(dsControl) != CEnumerator.ReturnCode.Success)
                        {
                            bProjectError = true;
                        }
                    }
                }

                //manage project roles

                if (oUser.userProjectRoles != null && oUser.userProjectRoles.Count > 0)
                {
                    // Project roles follow the same one-schema-per-entry pattern with schema 3.
                    // The role rows are ADD_USER_ROLE or REMOVE_USER_ROLE and carry GROUP_CODE as
                    // USER_GROUP_ID besides the login name.
                    for (int iCtr = 0; iCtr < oUser.userProjectRoles.Count; iCtr++)
                    {
                        //bring the project structure
                        dsControl = oProject.GetSchemaUpdateProject(3);

                        if (dsControl == null)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterMgr, 407), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            return CEnumerator.ReturnCode.Failure;
                        }

                        if (oUser.userProjectRoles[iCtr].OPERATION_ID == 0)
                        {
                            //add an input in the inputmain table
                            oRow = dsControl.Tables["INPUT_MAIN"].NewRow();
                            oRow["PROCESS_ID"] = 1;
                            oRow["ORDER_ID"] = oUser.userProjectRoles[iCtr].ORDER_ID;
                            dsControl.Tables["INPUT_MAIN"].Rows.Add(oRow); //adding input row to the dataset

                            oRow = dsControl.Tables["ADD_USER_ROLE"].NewRow();
                            oRow["PROCESS_ID"] = 1;
                            oRow["USER_GROUP_ID"] = oUser.userProjectRoles[iCtr].GROUP_CODE;
                            oRow["LOGIN_NAME"] = sUserName;
                            dsControl.Tables["ADD_USER_ROLE"].Rows.Add(oRow);
                        }
                        else if (oUser.userProjectRoles[iCtr].OPERATION_ID == 2)
                        {
                            oRow = dsControl.Tables["INPUT_MAIN"].NewRow();
                            oRow["PROCESS_ID"] = 1;
                            oRow["ORDER_ID"] = oUser.userProjectRoles[iCtr].ORDER_ID;
                            dsControl.Tables["INPUT_MAIN"].Rows.Add(oRow); //adding input row to the dataset

                            oRow = dsControl.Tables["REMOVE_USER_ROLE"].NewRow();
                            oRow["PROCESS_ID"] = 1;
                            oRow["USER_GROUP_ID"] = oUser.userProjectRoles[iCtr].GROUP_CODE;
                            oRow["LOGIN_NAME"] = sUserName;
                            dsControl.Tables["REMOVE_USER_ROLE"].Rows.Add(oRow);
                        }

                        //call the method for updating the project
                        dsControl.AcceptChanges();

                        // Unlike the resource loop above, a failed role update fails the whole
                        // creation, and the finally block rolls the transaction back.
                        if (oProject.UpdateProject(dsControl) != CEnumerator.ReturnCode.Success)
                            return CEnumerator.ReturnCode.Failure;

                    }
                }

                //save the custom property values for this object

                if (oUser.customProperty != null && oUser.customProperty.Count > 0)
                {
                    // Custom property values are saved against the new user id with OBJECT_TYPE 20
                    // and INT_REV_NO 0, under the caller's PROCESS_ID. The control settings below
                    // use the same object type value and the same id.
                    oCustomPropertyDetails = new Wrench_DataContract.CustomProperties.CustomProperty();

                    oCustomPropertyDetails.PROCESS_ID = oUser.PROCESS_ID;

                    oCustomPropertyDetails.CustomPropertyHeader = new Wrench_DataContract.CustomProperties.CustomPropertyHeader();

                    oCustomPropertyDetails.CustomPropertyHeader.OBJECT_ID = iNewUserId;

                    oCustomPropertyDetails.CustomPropertyHeader.OBJECT_TYPE = 20;

                    oCustomPropertyDetails.CustomPropertyHeader.INT_REV_NO = 0;

                    oCustomPropertyDetails.CustomPropertyDetails = oUser.customProperty;

                    if (oCustomProperty.SaveCustomProperties(oCustomPropertyDetails) != CEnumerator.ReturnCode.Success)
                    {
                        return CEnumerator.ReturnCode.Failure;
                    }
                }

                /*get the control details*/

                dsDbaseCheck = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MasterMgr, 107), false);

                // Statement 107 returns the control row whose columns drive the settings below.
                // Only its first row is read, and an empty result aborts with message 255.
                if (dsDbaseCheck == null || dsDbaseCheck.Tables.Count == 0 || dsDbaseCheck.Tables[0].Rows.Count == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterMgr, 255), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return CEnumerator.ReturnCode.Failure;
                }

                //prepare the control setting dc
                oControlSettings = new Wrench_DataContract.Utilities.ControlSetting();
                oControlSettings.PROCESS_ID = oUser.PROCESS_ID;
                oControlSettings.oControlSettingMain = new Wrench_DataContract.Utilities.ControlSettingMain();
                oControlSettings.oControlSettingMain.OBJECT_TYPE_ID = 20;
                oControlSettings.oControlSettingMain.OBJECT_ID = iNewUserId;
                oControlSettings.oControlSettingMain.OPERATION_ID = 1; //add since object record is not saved
                oControlSettings.oConfig = new List<Wrench_DataContract.Utilities.Config>();

                /*prepare the behavior for authorizing project for windows user*/

                if (dsDbaseCheck.Tables[0].Rows[0]["PROJECT_SEC_BEHAVIOR"].ToString().Equals("0"))
                {
                    // PROJECT_SEC_BEHAVIOR picks the values of configs 333 and 332: "0" gives 1
                    // and 1, "1" gives 0 and 1, and "2" gives 0 and 0. Any other value, including
                    // an empty one, adds neither config.
                    oConfig = new Wrench_DataContract.Utilities.Config();
                    oConfig.CONFIG_ID = 333;
                    oConfig.OPERATION_ID = 1;
                    oConfig.VALUE = 1;
                    oControlSettings.oConfig.Add(oConfig);

                    oConfig = new Wrench_DataContract.Utilities.Config();
                    oConfig.CONFIG_ID = 332;
                    oConfig.OPERATION_ID = 1;
                    oConfig.VALUE = 1;
                    oControlSettings.oConfig.Add(oConfig);
                }
                else if (dsDbaseCheck.Tables[0].Rows[0]["PROJECT_SEC_BEHAVIOR"].ToString().Equals("1"))
                {
                    oConfig = new Wrench_DataContract.Utilities.Config();
                    oConfig.CONFIG_ID = 333;
                    oConfig.OPERATION_ID = 1;
                    oConfig.VALUE = 0;
                    oControlSettings.oConfig.Add(oConfig);

                    oConfig = new Wrench_DataContract.Utilities.Config();
                    oConfig.CONFIG_ID = 332;
                    oConfig.OPERATION_ID = 1;
                    oConfig.VALUE = 1;
                    oControlSettings.oConfig.Add(oConfig);
                }
                else if (dsDbaseCheck.Tables[0].Rows[0]["PROJECT_SEC_BEHAVIOR"].ToString().Equals("2"))
                {
                    oConfig = new Wrench_DataContract.Utilities.Config();
                    oConfig.CONFIG_ID = 333;
                    oConfig.OPERATION_ID = 1;
                    oConfig.VALUE = 0;
                    oControlSettings.oConfig.Add(oConfig);

                    oConfig = new Wrench_DataContract.Utilities.Config();
                    oConfig.CONFIG_ID = 332;
                    oConfig.OPERATION_ID = 1;
                    oConfig.VALUE = 0;
                    oControlSettings.oConfig.Add(oConfig);

                }

                oConfig = new Wrench_DataContract.Utilities.Config();
                oConfig.CONFIG_ID = 429;
                oConfig.OPERATION_ID = 1;
                // Config 429 is always added. Convert.ToInt32 throws on empty or non-numeric text,
                // and a database null reads as an empty string. In that case the catch block
                // records the message and the open transaction is rolled back.
                oConfig.VALUE = Convert.ToInt32(dsDbaseCheck.Tables[0].Rows[0]["USE_COMMA_SEPERATD_FOR_NUMERIC_VALUES"].ToString());
                oControlSettings.oConfig.Add(oConfig);

                // The DataRow indexer returns DBNull rather than null, and DBNull's text is empty.
                // So the length check is what keeps configs 342 and 343 out when the column holds
                // no value.
                if (dsDbaseCheck.Tables[0].Rows[0]["DEFAULT_XREF_GENO_KEY"] != null &&
                    dsDbaseCheck.Tables[0].Rows[0]["DEFAULT_XREF_GENO_KEY"].ToString().Length > 0)
                {
                    oConfig = new Wrench_DataContract.Utilities.Config();
                    oConfig.CONFIG_ID = 342;
                    oConfig.OPERATION_ID = 1;
                    // VALUE receives the raw column object, not its text, unlike config 429 above,
                    // which is converted to an integer.
                    oConfig.VALUE = dsDbaseCheck.Tables[0].Rows[0]["DEFAULT_XREF_GENO_KEY"];
                    oControlSettings.oConfig.Add(oConfig);
                }

                if (dsDbaseCheck.Tables[0].Rows[0]["DEFAULT_XREF_SHT_SIZE"] != null &&
                    dsDbaseCheck.Tables[0].Rows[0]["DEFAULT_XREF_SHT_SIZE"].ToString().Length > 0)
                {
                    oConfig = new Wrench_DataContract.Utilities.Config();
                    oConfig.CONFIG_ID = 343;
                    oConfig.OPERATION_ID = 1;
                    oConfig.VALUE = dsDbaseCheck.Tables[0].Rows[0]["DEFAULT_XREF_SHT_SIZE"];
                    oControlSettings.oConfig.Add(oConfig);
                }
                /*save control setting*/
                if (oUtility.SaveControlSettings(oControlSettings) != CEnumerator.ReturnCode.Success)
                    return CEnumerator.ReturnCode.Failure;

                /*upload the image file*/
                if (oUser.userInfo.IMAGE_FILE_URL != null && oUser.userInfo.IMAGE_FILE_URL.Length > 0)
                {
                    // ManageFile returns the new file id through iImageId, and statement 1014
                    // below then writes that id to the user row. A failed upload records a message
                    // and returns Failure, which rolls back the database work.
                    oDoc = new CDocument(ref moBaton);
                    if (oDoc.ManageFile(CEnumerator.Document.DocumentType.UserImage, oUser.userInfo.IMAGE_FILE_NAME, oUser.userInfo.IMAGE_FILE_URL,
                            "", 0, ref iImageId) != CEnumerator.ReturnCode.Success)
                    {
                        asInputs = new List<string>();
                        asInputs.Add("Failed to update image file");
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterMgr, 1, asInputs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                        return CEnumerator.ReturnCode.Failure;
                    }
                }

                /*upload the signature file*/
                if (oUser.userInfo.SIGN_FILE_URL != null && oUser.userInfo.SIGN_FILE_URL.Length > 0)
                {
                    // The signature upload mirrors the image upload, returning its id through
                    // iSignId for the same update statement.
                    oDoc = new CDocument(ref moBaton);
                    if (oDoc.ManageFile(CEnumerator.Document.DocumentType.UserSignature, oUser.userInfo.SIGN_FILE_NAME, oUser.userInfo.SIGN_FILE_URL,
                            "", 0, ref iSignId) != CEnumerator.ReturnCode.Success)
                    {
                        asInputs = new List<string>();
                        asInputs.Add("Failed to update signature file");
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterMgr, 1, asInputs), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);

                        return CEnumerator.ReturnCode.Failure;
                    }
                }

                /*update the image id and sign file id*/
                dsResult = new DataSet();

                // Only a successful upload makes these ids positive; otherwise they stay at their
                // initial -1. With neither upload, no parameter is added and no update runs.
                if (iSignId > 0)
                {
                    CSQLManager.MakeParm(ref dsResult, "SIGN_FILE_ID", CEnumerator.DBManager.DataTypes.Int, iSignId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                if (iImageId > 0)
                {
                    CSQLManager.MakeParm(ref dsResult, "IMAGE_FILE_ID", CEnumerator.DBManager.DataTypes.Int, iImageId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                }

                /*save the changes only of the table contained atleast an eventual column*/

                if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                {
                    // Statement 1014 updates the new user's row with a SET clause built from
                    // whichever file ids the uploads produced, inside the same transaction.
                    asCreateUser = new List<string>();

                    asInputs = new List<string>();
                    asInputs.Add(CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, dsResult));
                    asInputs.Add(iNewUserId.ToString());
                    asCreateUser.Add(CSQLManager.GetSQL(CEnumerator.Modules.MasterMgr, 1014, asInputs));

                    if (asCreateUser.Count > 0)
                    {
                        if (oDBManager.ExecuteSQL(asCreateUser) != CEnumerator.ReturnCode.Success)
                        {
                            return CEnumerator.ReturnCode.Failure;
                        }
                    }
                }

                //send mail for external user
                if (oUser.userInfo.EXTERNAL_EMAIL_ID != null && oUser.userInfo.EXTERNAL_EMAIL_ID.Length > 0)
                {
                    // The mail gets the readable password under the key USER_PWD. This is the
                    // generated one, or the decrypted supplied one when the caller passed a
                    // password. A failed send fails the whole creation and rolls the database work
                    // back.
                    dicKeysVals = new Dictionary<string, List<string>>();
                    dicKeysVals.Add("USER_PWD", new List<string> { sDecryptPwd });

                    if (SendMail(CEnumerator.Masters.MasterItems.User, iNewUserId, CEnumerator.Masters.MailSubOperations.ExternalUser, dicKeysVals) != CEnumerator.ReturnCode.Success)
                        return CEnumerator.ReturnCode.Failure;
                }

                // Success is set only here, as the last step of the try block; the finally block
                // reads it to choose between commit and rollback.
                eRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Any exception becomes message 1 with the exception text. eRetVal stays Failure,
                // so the finally block rolls back an open transaction and the method returns
                // Failure.
                asParameter = new List<string>();
                asParameter.Add(e.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MasterMgr, 1, asParameter), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                if (eRetVal == CEnumerator.ReturnCode.Success)
                {
                    //commit transaction
                    if (eDBTrans == CEnumerator.ReturnCode.Success)
                    {
                        // eDBTrans is cleared before the commit call. A failed commit is logged
                        // through TransactionErrorLogger and turns the result into Failure.
                        eDBTrans = CEnumerator.ReturnCode.None;

                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.TransCommit) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + "CreateUser" + "\t" + " Transaction Commit Failed", null);
                            eRetVal = CEnumerator.ReturnCode.Failure;
                        }
                    }

                    //return the user id
                    oUser.userInfo.USER_ID = iNewUserId;
                }
                else
                {
                    if (eDBTrans == CEnumerator.ReturnCode.Success)
                    {
                        eDBTrans = CEnumerator.ReturnCode.None;

                        // On every failure path with an open transaction, the rollback runs here.
                        // A failed rollback is logged and the result stays Failure.
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.TransRollback) != CEnumerator.ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + "CreateUser" + "\t" + " Transaction Rollback Failed", null);
                            eRetVal = CEnumerator.ReturnCode.Failure;
                        }
                    }
                }

                /*Get the diagnosis details*/
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnded);
                // The references are dropped after the end-of-method diagnosis call; this does not
                // change the returned value.
                oDiagnosis = null;
                oDBManager = null;
                oTools = null;
                asParameter = null;
                oConfig = null;
                oUserGroups = null;
                lstUserGroup = null;
                oGroupUsers = null;
                oUsers = null;
                oCustomPropertyDetails = null;
                oControlSettings = null;
                asInputs = null;
                asCreateUser = null;
                oCustomProperty = null;
                oUtility = null;
            }

            // bProjectError comes from a WindowsUserMultipleAddition validation result or from a
            // failed project resource update, and it replaces only a full success. For example, if
            // validation succeeds, one of three project updates fails and everything else commits,
            // the caller gets WindowsUserMultipleAddition with USER_ID already set.
            if (bProjectError && eRetVal == CEnumerator.ReturnCode.Success)
                return CEnumerator.ReturnCode.WindowsUserMultipleAddition;

            return eRetVal;
        }
        #endregion Public Methods
    }
}
