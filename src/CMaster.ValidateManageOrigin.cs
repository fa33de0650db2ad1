/*
 * Validates an origin master record before it is added, updated or deleted, and reports every
 * problem it finds as an error message on the shared baton. The operation ID decides the path. ADD
 * trusts the supplied origin type, while any other operation reloads the stored origin row and
 * takes the type from the database. After a per-type permission check, ADD and UPDATE are checked
 * for duplicate codes and emails, discontinued specialisations and locations, and default-user
 * email rules. DELETE is instead checked for references that still use the origin. File size,
 * email format, exchange enrollment and license allocation checks then follow. Some failures
 * return at once, while others only clear a validity flag so that several messages can be reported
 * together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Microsoft.Identity.Client;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Radar;
using Microsoft.Exchange.WebServices;
using static Wrench_Shared.CEnumerator.FileManager;
using Wrench_FileManager;
using System.Web.Services.Description;
using static Wrench_Shared.CEnumerator.Tags;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region Origin_Masters

        /// <summary>
        /// Returns Successful only if no check returned early and no check cleared _is_valid. It
        /// writes the resolved origin type back into oOriginMaster.ORIGIN_TYPE when the operation
        /// is not ADD. Any exception is turned into message 1 carrying the exception text, and the
        /// method then returns Unsuccessful.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageOrigin(Wrench_DataContract.Master.OriginMaster oOriginMaster)
        {
            // Starts as Unsuccessful, so every early "return returnCode" reports failure. It
            // changes only in the final _is_valid test.
            CEnumerator.ReturnCode returnCode = CEnumerator.ReturnCode.Unsuccessful;
            // Writes an Entry diagnosis here and an Exit diagnosis in the finally block. Because
            // early returns inside try still run finally, each call logs both.
            CDiagnostics Diag = new CDiagnostics(ref moBaton);
            CDBManager oDB = new CDBManager(ref moBaton);
            CTools oTool = new CTools(ref moBaton);
            CSecurity oSec = new CSecurity(ref moBaton);
            CUtility oUtl= new CUtility(ref moBaton);
            CWrenchXchange oWX = new CWrenchXchange(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse _response = null;
            DataSet oPDS = new DataSet();
            DataSet oDS = new DataSet();
            DataSet oPDSSP = new DataSet();
            DataSet _parameters = new DataSet();
            DataSet oLicenseDS = null;
            List<string> _paramsList = null;
            List<string> oPS = new List<string>();
            string _origin = string.Empty;
            string _origin_code = string.Empty;
            string _origin_type = string.Empty;
            string _origin_name = string.Empty;
            string _origin_email = string.Empty;
            string SPECIALISATION_IDs = string.Empty;
            // Soft failures clear this flag and keep going, so one call can queue several
            // messages. Hard failures return at once instead.
            bool _is_valid = true;
            // These IDs start at -1. On ADD, iORIGIN_ID keeps that value, which later feeds the
            // "ORIGIN_ID not equal" filter in the duplicate email check and query 325 in the
            // license check.
            int iORIGIN_TYPE = -1;
            int iORIGIN_ID = -1;
            int iSKIP_SECURITY = -1;
            int _no_of_license = -1;
            int _total_act_allocated = 0;

            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // General input validation runs first. If it fails, the method ends without adding
                // a message of its own here.
                if (oUtl.ValidateInputData(oOriginMaster) != CEnumerator.ReturnCode.Successful)
                    return returnCode;

                // Rejects operation IDs that are not members of the Operations enum, using message
                // 219.
                if (!Enum.IsDefined(typeof(CEnumerator.Masters.Operations), oOriginMaster.OPERATION_ID.Value))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                        219),
                    MessageType: CEnumerator.MessageType.Error);
                    return returnCode;
                }

                // On ADD there is no stored row yet, so the origin type must come from the request
                // and must be a defined OriginType.
                if (oOriginMaster.OPERATION_ID == Convert.ToInt32(CEnumerator.Masters.Operations.ADD))
                {
                    if (!Enum.IsDefined(typeof(CEnumerator.Document.OriginType), (int)oOriginMaster.ORIGIN_TYPE))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            195),
                        MessageType: CEnumerator.MessageType.Error);
                        return returnCode;
                    }
                    #region Code for check security for user
                    iORIGIN_TYPE = oOriginMaster.ORIGIN_TYPE.Value;
                    #endregion
                }
                else
                {
                    #region Get origin type
                    // For UPDATE, DELETE or any other defined operation, the stored row is loaded
                    // by ID with query 104. The row stays in oPDS because the DELETE branch later
                    // reads its code, type string and name from it.
                    iORIGIN_ID = (int)oOriginMaster.ORIGIN_ID;
                    _paramsList = new List<string>();
                    _paramsList.Add(oOriginMaster.ORIGIN_ID.ToString());
                    oPS = new List<string>();
                    oPS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master,
                        104,
                        _paramsList));

                    oPDS = new DataSet();

                    oPDS = oDB.GetData(oPS);

                    // If the origin ID matches no row, the method stops with message 46.
                    if ((oPDS == null) || (oPDS.Tables.Count < 1) || (oPDS.Tables[0].Rows.Count < 1))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            46),
                        MessageType: CEnumerator.MessageType.Error);
                        return returnCode;
                    }
                    // The stored ORIGIN column replaces whatever type the caller sent. If the text
                    // does not parse, TryParse sets iORIGIN_TYPE to 0.
                    int.TryParse(oPDS.Tables[0].Rows[0]["ORIGIN"].ToString(), out iORIGIN_TYPE);

                    // The type is written back to the request object, so the security and
                    // validation steps below see the stored type rather than the caller's.
                    oOriginMaster.ORIGIN_TYPE = iORIGIN_TYPE;
                    #endregion
                }

                #region skip security checking
                // A missing SKIP_SECURITY counts as 0, which means the permission check runs.
                if (oOriginMaster.SKIP_SECURITY.HasValue)
                {
                    iSKIP_SECURITY = oOriginMaster.SKIP_SECURITY.Value;
                }
                else
                {
                    iSKIP_SECURITY = 0;
                }
                #endregion

                // Only the value 0 runs the permission check, and any other value skips it. Each
                // origin type 0 to 3 is checked against its own security object ID (67, 71, 69 and
                // 50), with the operation ID cast to the Security enum. Types outside 0 to 3 get
                // no check.
                if (iSKIP_SECURITY == 0)
                {
                    if (oOriginMaster.ORIGIN_TYPE == 0)
                    {
                        if ((oSec.CheckSecurity(CEnumerator.Objects.Masters,
                            67,
                            (CEnumerator.Masters.Security)oOriginMaster.OPERATION_ID.Value,
                            moBaton.msLoginName,
                            false) != CEnumerator.SecurityAccess.Granted))
                            return returnCode;
                    }
                    else if (oOriginMaster.ORIGIN_TYPE == 1)
                    {
                        if ((oSec.CheckSecurity(CEnumerator.Objects.Masters,
                            71,
                            (CEnumerator.Masters.Security)oOriginMaster.OPERATION_ID.Value,
                            moBaton.msLoginName,
                            false) != CEnumerator.SecurityAccess.Granted))
                            return returnCode;
                    }
                    else if (oOriginMaster.ORIGIN_TYPE == 2)
                    {
                        if ((oSec.CheckSecurity(CEnumerator.Objects.Masters,
                            69,
                            (CEnumerator.Masters.Security)oOriginMaster.OPERATION_ID.Value,
                            moBaton.msLoginName,
                            false) != CEnumerator.SecurityAccess.Granted))
                            return returnCode;
                    }
                    else if (oOriginMaster.ORIGIN_TYPE == 3)
                    {
                        if ((oSec.CheckSecurity(CEnumerator.Objects.Masters,
                            50,
                            (CEnumerator.Masters.Security)oOriginMaster.OPERATION_ID.Value,
                            moBaton.msLoginName,
                            false) != CEnumerator.SecurityAccess.Granted))
                            return returnCode;
                    }
                }


                // ADD and UPDATE share the duplicate, specialisation, location and default-user
                // checks. DELETE uses the reference checks in the else-if branch below.
                if ((oOriginMaster.OPERATION_ID == Convert.ToInt32(CEnumerator.Masters.Operations.ADD)) ||
                    (oOriginMaster.OPERATION_ID == Convert.ToInt32(CEnumerator.Masters.Operations.UPDATE)))
                {
                    #region Code for checking duplicate entry in ORIGIN table based on Origin code
                    if (oOriginMaster.OPERATION_ID == Convert.ToInt32(CEnumerator.Masters.Operations.ADD))
                    {
                        // On ADD, a supplied code must not already exist for the same origin type.
                        // If no code is supplied, GENERATE_CODE must be set to something other
                        // than NO, or the request fails with message 222, because the origin would
                        // otherwise have no code.
                        if ((oOriginMaster.ORIGIN_CODE != null) && (oOriginMaster.ORIGIN_CODE.ToString().Length > 0))
                        {
                            _parameters = new DataSet();
                            CSQLManager.MakeParm(ref _parameters, "ORIGIN", CEnumerator.DBManager.DataTypes.Number, oOriginMaster.ORIGIN_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            CSQLManager.MakeParm(ref _parameters, "ORIGIN_CODE", CEnumerator.DBManager.DataTypes.String, oOriginMaster.ORIGIN_CODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            if (oDB.GetRowCount("ORIGIN", "ORIGIN_ID", _parameters) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                    34),
                                MessageType: CEnumerator.MessageType.Error);
                                return returnCode;
                            }
                        }
                        else if (((oOriginMaster.GENERATE_CODE != null) && (oOriginMaster.GENERATE_CODE == Convert.ToInt32(CEnumerator.Masters.CodeGeneration.NO))) ||
                            (oOriginMaster.GENERATE_CODE == null))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                222),
                            MessageType: CEnumerator.MessageType.Error);
                            return returnCode;
                        }
                    }

                    // On UPDATE, query 92 receives the code, type and ID in that order. Any row it
                    // returns is treated as a clash, and the method stops with the same message 34
                    // used on ADD.
                    if ((oOriginMaster.OPERATION_ID == Convert.ToInt32(CEnumerator.Masters.Operations.UPDATE)) &&
                        (oOriginMaster.ORIGIN_CODE != null) && (oOriginMaster.ORIGIN_CODE.ToString().Length > 0))
                    {
                        _paramsList = new List<string>();
                        _paramsList.Add(oOriginMaster.ORIGIN_CODE.ToString());
                        _paramsList.Add(oOriginMaster.ORIGIN_TYPE.ToString());
                        _paramsList.Add(oOriginMaster.ORIGIN_ID.ToString());

                        oDS = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master,
                            92,
                            _paramsList));

                        // Any returned row counts as a duplicate, whatever its contents.
                        if ((oDS != null) && (oDS.Tables.Count > 0) && (oDS.Tables[0].Rows.Count > 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                34),
                            MessageType: CEnumerator.MessageType.Error);
                            return returnCode;
                        }
                    }
                    #endregion

                    #region Code for validating Specialisations
                    if (oOriginMaster.originSpecialistaionLink != null && oOriginMaster.originSpecialistaionLink.Count > 0)
                    {
                        #region notify in case of discontinued specialisation.
                        // Distinct IDs are joined with commas, so the list [4, 7, 4] becomes
                        // "4,7". That single string is the only parameter passed to query 254. Any
                        // row returned flags a discontinued specialisation as a soft failure.
                        SPECIALISATION_IDs = string.Join(",", oOriginMaster.originSpecialistaionLink.Select(x => x.SPECIALISATION_ID).Distinct().ToList());
                        _paramsList = new List<string>();
                        _paramsList.Add(SPECIALISATION_IDs);

                        oDS = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master,
                            254,
                            _paramsList));

                        if ((oDS != null) && (oDS.Tables.Count > 0) && (oDS.Tables[0].Rows.Count > 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                213),
                            MessageType: CEnumerator.MessageType.Error);
                            _is_valid = false;
                        }
                        #endregion
                    }
                    #endregion

                    #region Code for validating Locations
                    if (oOriginMaster.originLocationLink != null && oOriginMaster.originLocationLink.Count > 0)
                    {
                        #region notify in case of discontinued locations.
                        // The same string variable is reused to hold the comma-joined distinct
                        // location IDs for query 255. Any row returned flags a discontinued
                        // location.
                        SPECIALISATION_IDs = string.Join(",", oOriginMaster.originLocationLink.Select(x => x.LOCATION_ID).Distinct().ToList());
                        _paramsList = new List<string>();
                        _paramsList.Add(SPECIALISATION_IDs);

                        oDS = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master,
                            255,
                            _paramsList));

                        if ((oDS != null) && (oDS.Tables.Count > 0) && (oDS.Tables[0].Rows.Count > 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                214),
                            MessageType: CEnumerator.MessageType.Error);
                            _is_valid = false;
                        }
                        #endregion
                    }
                    #endregion

                    // This applies only to an existing origin of type 1 that names a default user.
                    // int.MinValue in DEFAULT_USER_ID counts as "no user".
                    if ((oOriginMaster.ORIGIN_TYPE == 1) && ((oOriginMaster.ORIGIN_ID != null) && (oOriginMaster.ORIGIN_ID > 0)) &&
                        ((oOriginMaster.DEFAULT_USER_ID != null) && (oOriginMaster.DEFAULT_USER_ID != int.MinValue)))
                    {

                        #region  code for checking user has set email id or not
                        _parameters = new DataSet();
                        CSQLManager.MakeParm(ref _parameters, "USER_ID", CEnumerator.DBManager.DataTypes.Number, oOriginMaster.DEFAULT_USER_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref _parameters, "USERDISABLED", CEnumerator.DBManager.DataTypes.Number, ((Int32)(CEnumerator.FalseTrue.False)).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref _parameters, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Number, oOriginMaster.ORIGIN_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                        // Looks up EXT_MAIL_ID for a user who matches the given ID, is not
                        // disabled and belongs to this origin. A failed lookup gives message 269,
                        // and an empty email gives message 447. Both are soft failures.
                        if (oDB.GetFieldValue("USER_MSTR", "EXT_MAIL_ID", ref _origin_email, _parameters) != CEnumerator.ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                269),
                            MessageType: CEnumerator.MessageType.Error);
                            _is_valid = false;
                        }
                        else if ((_origin_email == null) || (_origin_email.Length < 1)) 
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                447),
                            MessageType: CEnumerator.MessageType.Error);
                            _is_valid = false;
                        }

                        #endregion

                        #region code for checking origin email id matches the default user email id
                        if ((oOriginMaster.OPERATION_ID == Convert.ToInt32(CEnumerator.Masters.Operations.UPDATE)) &&
                            (oOriginMaster.EMAIL != null) && (!oOriginMaster.EMAIL.Equals(_origin_email)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                             456),
                            MessageType: CEnumerator.MessageType.Error);
                            _is_valid = false;
                        }
                        #endregion
                    }
                }
                else if (oOriginMaster.OPERATION_ID == Convert.ToInt32(CEnumerator.Masters.Operations.DELETE))
                {
                    #region Code for checking origin is in use before delete
                    // Reads the stored row loaded earlier with query 104. That row exists here
                    // because DELETE always takes the non-ADD path, which returns early when no
                    // row is found.
                    _origin_code = oPDS.Tables[0].Rows[0]["ORIGIN_CODE"].ToString();
                    _origin = oPDS.Tables[0].Rows[0]["ORIGIN_STR"].ToString();
                    _origin_name = oPDS.Tables[0].Rows[0]["ORIGIN_NAME"].ToString();

                    _paramsList = new List<string>();
                    _paramsList.Add(_origin);
                    _paramsList.Add(_origin_code);

                    oPS = new List<string>();
                    // The first three queries take the origin string and code. The last two, added
                    // below, take the numeric origin ID. oDB.GetData runs the whole batch, and the
                    // checks below read one table per query in this order.
                    oPS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 296, _paramsList));
                    oPS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, 268, _paramsList));
                    oPS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 103, _paramsList));

                    _paramsList = new List<string>();
                    _paramsList.Add(oOriginMaster.ORIGIN_ID.Value.ToString());
                    oPS.Add(CSQLManager.GetSQL(CEnumerator.Modules.AccessControl, 33, _paramsList));
                    oPS.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 312, _paramsList));

                    oDS = oDB.GetData(oPS);

                    if (oDS == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            46),
                        MessageType: CEnumerator.MessageType.Error);
                        return returnCode;
                    }

                    // Each table is read as a single COUNT row, and any count other than "0"
                    // blocks the delete. The comparison is on text, so a count must be exactly "0"
                    // to pass.
                    if (oDS.Tables.Count > 0)
                    {
                        if ((!oDS.Tables[0].Rows[0]["COUNT"].ToString().Equals("0")) ||
                            (!oDS.Tables[1].Rows[0]["COUNT"].ToString().Equals("0")) ||
                            (!oDS.Tables[2].Rows[0]["COUNT"].ToString().Equals("0")) ||
                            (!oDS.Tables[3].Rows[0]["COUNT"].ToString().Equals("0")) ||
                            (!oDS.Tables[4].Rows[0]["COUNT"].ToString().Equals("0")))
                        {
                            // The fifth table, from Master query 312, takes priority. If its count
                            // is nonzero, only message 474 with the origin name is raised, even
                            // when other counts are also nonzero.
                            if (!oDS.Tables[4].Rows[0]["COUNT"].ToString().Equals("0"))
                            {
                                _paramsList = new List<string>();
                                _paramsList.Add(_origin_name);

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                    474,
                                    _paramsList),
                                MessageType: CEnumerator.MessageType.Error);
                                _is_valid = false;
                            }
                            else
                            {
                                // Type 2 is shown as "Other Units" in message 216. Any other type
                                // is shown by its OriginType enum name. The message is built with
                                // the type label and the origin code.
                                _origin_type = (iORIGIN_TYPE == 2) ? "Other Units" : ((CEnumerator.Document.OriginType)iORIGIN_TYPE).ToString();

                                _paramsList = new List<string>();
                                _paramsList.Add(_origin_type);
                                _paramsList.Add(_origin_code);

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                    216,
                                    _paramsList),
                                MessageType: CEnumerator.MessageType.Error);
                                _is_valid = false;
                            }
                        }
                    }
                    #endregion
                }

                #region Code for validating maximum allowed file size
                // The check runs only for a positive size. Values above 4294967296 (2^32) fail
                // with message 43. For example, 5000000000 has 10 digits, the same as the limit,
                // so it passes the length test but fails the value test.
                if ((oOriginMaster.MAXIMUM_ALLOWED_FILE_SIZE.HasValue) && (oOriginMaster.MAXIMUM_ALLOWED_FILE_SIZE.Value > 0))
                {
                    if ((oOriginMaster.MAXIMUM_ALLOWED_FILE_SIZE.ToString().Length > 4294967296L.ToString().Length) ||
                        (oOriginMaster.MAXIMUM_ALLOWED_FILE_SIZE.Value > 4294967296L))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            43),
                        MessageType: CEnumerator.MessageType.Error);
                        _is_valid = false;
                    }
                }
                #endregion

                #region Code for validating email id format
                // The email format is checked only when no default user is set (null or negative).
                // With a default user, the email comes from that user and is compared in the
                // UPDATE check above.
                if ((oOriginMaster.DEFAULT_USER_ID == null) || (oOriginMaster.DEFAULT_USER_ID < 0))
                {
                    if ((oOriginMaster.EMAIL != null) && (oOriginMaster.EMAIL.Length > 0) && (!oTool.IsValidEmailAddress(oOriginMaster.EMAIL)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            20),
                        MessageType: CEnumerator.MessageType.Error);
                        _is_valid = false;
                    }
                }
                #endregion

                #region code for checking duplicate email id of origin in ADD or UPDATE case
                // For type 1 on ADD or UPDATE, with no default user, the email must not belong to
                // another origin of the same type. The ORIGIN_ID "not equal" filter leaves out the
                // origin being updated. On ADD the filter value is -1.
                if ((iORIGIN_TYPE == 1) &&
                    ((oOriginMaster.OPERATION_ID == Convert.ToInt32(CEnumerator.Masters.Operations.ADD)) ||
                    (oOriginMaster.OPERATION_ID == Convert.ToInt32(CEnumerator.Masters.Operations.UPDATE))))
                {
                    if (((oOriginMaster.DEFAULT_USER_ID == null) || (oOriginMaster.DEFAULT_USER_ID < 0)) &&
                    (oOriginMaster.EMAIL != null) && (oOriginMaster.EMAIL.Length > 0))
                    {
                        _parameters = new DataSet();
                        CSQLManager.MakeParm(ref _parameters, "EMAIL", CEnumerator.DBManager.DataTypes.String, oOriginMaster.EMAIL, CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref _parameters, "ORIGIN", CEnumerator.DBManager.DataTypes.Number, iORIGIN_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref _parameters, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Number, iORIGIN_ID.ToString(), CEnumerator.DBManager.DBOperators.NotEqual);


                        if (oDB.GetRowCount("ORIGIN", "ORIGIN_ID", _parameters) > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                                228),
                            MessageType: CEnumerator.MessageType.Error);
                            _is_valid = false;
                        }
                    }
                }
                #endregion

                #region Code for checking organization is already enrolled in Wrench X(Wrench X referal code is system generated unique code)
                // Runs only when a non-empty SYSTEM_ID is given. A null response, or a response
                // without a non-empty "XchangeEnrollments" list, ends validation at once with
                // message 6 from the WrenchXchange module.
                if (oOriginMaster.originWrenchXchangeDetails != null && oOriginMaster.originWrenchXchangeDetails.SYSTEM_ID != null && oOriginMaster.originWrenchXchangeDetails.SYSTEM_ID.Length > 0)
                {
                    CWrenchXchange oWXc = new CWrenchXchange(ref moBaton);
                    _response = oWXc.GetWrenchXchangeEnrollmentDetails(oOriginMaster.originWrenchXchangeDetails.SYSTEM_ID);
                    if (_response == null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchXchange, 6),
                        MessageType: CEnumerator.MessageType.Error);
                        return returnCode;
                    }
                    else if (_response.DataList == null || _response.DataList.Count <= 0 || !_response.DataList.ContainsKey("XchangeEnrollments") || _response.DataList["XchangeEnrollments"].Count <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchXchange, 6),
                        MessageType: CEnumerator.MessageType.Error);
                        return returnCode;
                    }

                }

                #endregion

                // License checks run only when NO_OF_LICENSE is set to a real value. int.MinValue
                // counts as unset.
                if (((oOriginMaster.NO_OF_LICENSE != null ) && (oOriginMaster.NO_OF_LICENSE != int.MinValue )))
                {
                    CAccessControl oAC = new CAccessControl(ref moBaton);
                    oPDSSP = new DataSet();
                    // Reads the system-wide license total from the access-control details. The
                    // total comes from the first row of the first table, and a value that does not
                    // parse becomes 0.
                    if (oAC.ReadLicenseDetails(ref oPDSSP) == CEnumerator.ReturnCode.Unsuccessful)
                        return returnCode;

                    int.TryParse(oPDSSP.Tables[0].Rows[0]["TOTAL_NO_OF_LICENSE"].ToString(), out _no_of_license);

                    // A total of zero or less means no licenses are available, so the method stops
                    // with System message 32.
                    if (_no_of_license <= 0) 
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.System,
                            32),
                        MessageType: CEnumerator.MessageType.Error);
                        return returnCode;
                    }

                    _paramsList = new List<string>();
                    _paramsList.Add(iORIGIN_ID.ToString());

                    // Query 325 is called with this origin's ID (-1 on ADD) and returns a row
                    // holding the allocated total and this origin's own stored NO_OF_LICENSE. If
                    // no row comes back, the method stops with System message 28.
                    oLicenseDS = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master,
                        325,
                        _paramsList));

                    if ((oLicenseDS == null) || (oLicenseDS.Tables.Count == 0) || (oLicenseDS.Tables[0].Rows.Count == 0))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.System,
                            28),
                        MessageType: CEnumerator.MessageType.Error);
                        return returnCode;
                    }


                    int.TryParse(oLicenseDS.Tables[0].Rows[0]["ACT_TOTAL_ALLOCATED"].ToString(), out _total_act_allocated);
                    // If this origin has no stored license count and the allocations already equal
                    // the total minus one, the request fails with message 489. For example, with a
                    // total of 10 and 9 allocated, no license can be given out.
                    if ((oLicenseDS.Tables[0].Rows[0]["NO_OF_LICENSE"] == DBNull.Value) && (_total_act_allocated == (_no_of_license - 1)))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            489),
                        MessageType: CEnumerator.MessageType.Error);
                        return returnCode;
                    }

                    // The sum must stay strictly below the total, so at least one license is
                    // always left unallocated. For example, with a total of 10 and 6 allocated, a
                    // request of 4 gives 10 >= 10 and is rejected, while a request of 3 gives 9
                    // and passes.
                    if ((oOriginMaster.NO_OF_LICENSE + _total_act_allocated) >= _no_of_license)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                            488),
                        MessageType: CEnumerator.MessageType.Error);
                        return returnCode;
                    }

                }
                // This is reached only when no hard check returned. Any soft failure recorded
                // above still leaves the result Unsuccessful.
                if (_is_valid)
                    returnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception exc)
            {
                // The exception message is passed as the only parameter of message 1, so the
                // caller sees the text instead of an unhandled exception.
                _paramsList = new List<string>();
                _paramsList.Add(exc.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master,
                    1,
                    _paramsList),
                MessageType: CEnumerator.MessageType.Error);
            }
            finally
            {
                // Logs the exit on every path, including early returns and caught exceptions,
                // before the local helpers are released.
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                Diag = null;
                oDB = null;
                oTool = null;

                _paramsList = null;
                oPS = null;

                oPDS = null;
                oDS = null;
                oSec = null;
                oUtl = null;
                oPDSSP = null;
            }
            return returnCode;
        }
        #endregion
    }
}
