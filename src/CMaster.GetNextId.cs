/*
 * Hands out numeric identifiers from database counters and writes master-data operations to an
 * operation log. The Identifiers overload maps an identifier kind to a counter row (a table plus a
 * counter name) and runs a settings SQL template that returns the counter value. It then steps
 * that value back by the requested count and glues the native server id and a 0 digit in front of
 * it. Four custom kinds, and the MasterItems overload generally, read a master table's id column
 * instead and return that value plus the count. Both overloads throw NucleusException on failure.
 * LogOperation takes an id from the first overload, inserts a log row and reports any exception as
 * a message on the shared moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Remoting.Channels;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator.Masters;
using static Wrench_Shared.CEnumerator.TimeAccuracy;
using Wrench_Radar;


#region Description
/*

Module code      : 26
Module Name      : Settings
Project key code : 11202
project area     : BizLogic
Project name     : Settings and Masters
Belongs to       : Wrench
Version          : 7.0

Description :

The CMaster class contains methods to return the next Identifiers (ID) for all tables used in Nucleus.

*/
#endregion Description
namespace PelvaNix
{
    #region CMaster

    public partial class CMaster
    {
        #region Declarations


        #endregion Declarations

        #region Methods

        #region Get Next Available Identifiers
        /// <summary>
        /// Returns one identifier, or the first of a block of iIdentifierCount identifiers, for the
        /// given kind; errors surface as NucleusException because there is no catch here, only a
        /// finally that closes the diagnosis.
        /// </summary>
        public int GetNextId(CEnumerator.Masters.Identifiers eIdentifierType, int iIdentifierCount = 1)
        {
            // The diagnostics object and every database helper below take moBaton by reference, so
            // messages and session data such as the user id go through that one shared context.
            CDiagnostics objBzDiag = new CDiagnostics(ref moBaton);
            string sProjectKeyCode = string.Empty;
            string sModuleCode = string.Empty;
            string sProjectArea = string.Empty;
            string sProjectName = string.Empty;
            string sSQL = string.Empty;
            string sServerID = string.Empty;
            List<string> lstStrings = null;
            DataTable lodtbCounter = null;
            int iCounterValue = -1;
            int iNatIdCntr = -1;
            int iNextId = -1;
            string sCounterName = string.Empty;
            string sTableName = string.Empty;

            try
            {
                objBzDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                // CUSTOM_CHAR_ID, CUSTOM_CLASS_ID, CUSTOM_OBJ_TYPE_CLASS_CHAR_LINK_ID and BLOCK_ID
                // do not use a counter row; their ids come from the MasterItems overload, which
                // reads the owning master table.
                if ((eIdentifierType == CEnumerator.Masters.Identifiers.CUSTOM_CHAR_ID ||
                     eIdentifierType == CEnumerator.Masters.Identifiers.CUSTOM_CLASS_ID ||
                     eIdentifierType == CEnumerator.Masters.Identifiers.CUSTOM_OBJ_TYPE_CLASS_CHAR_LINK_ID ||
                     eIdentifierType == CEnumerator.Masters.Identifiers.BLOCK_ID))
                {
                    // The nested ternary has no BLOCK branch, so BLOCK_ID first lands on
                    // CUSTOM_OBJ_TYPE_CLASS_LINK here; the if lines below settle the final item.
                    CEnumerator.Masters.MasterItems eMasterItem = eIdentifierType == CEnumerator.Masters.Identifiers.CUSTOM_CHAR_ID ? 
                                     CEnumerator.Masters.MasterItems.CUSTOM_CHAR_MSTR : 
                                     eIdentifierType == CEnumerator.Masters.Identifiers.CUSTOM_CLASS_ID ?
                                     CEnumerator.Masters.MasterItems.CUSTOM_CLASS_MSTR : CEnumerator.Masters.MasterItems.CUSTOM_OBJ_TYPE_CLASS_LINK;
                    if (eIdentifierType == CEnumerator.Masters.Identifiers.CUSTOM_CHAR_ID) eMasterItem = CEnumerator.Masters.MasterItems.CUSTOM_CHAR_MSTR;
                    if (eIdentifierType == CEnumerator.Masters.Identifiers.CUSTOM_CLASS_ID) eMasterItem = CEnumerator.Masters.MasterItems.CUSTOM_CLASS_MSTR;
                    if (eIdentifierType == CEnumerator.Masters.Identifiers.CUSTOM_OBJ_TYPE_CLASS_CHAR_LINK_ID) eMasterItem = CEnumerator.Masters.MasterItems.CUSTOM_OBJ_TYPE_CLASS_LINK;
                    // This line is the only place BLOCK_ID becomes MasterItems.BLOCK; removing it
                    // would send block ids to the object-type/class link table.
                    if (eIdentifierType == CEnumerator.Masters.Identifiers.BLOCK_ID) eMasterItem = CEnumerator.Masters.MasterItems.BLOCK;
                    // Always asks for a single id, whatever iIdentifierCount was passed, and
                    // returns the MasterItems result as is, without the server-id prefix used
                    // further down.
                    return GetNextId(eMasterItem, 1);
                }

                CDBManager lObjDbManager = new CDBManager(ref moBaton);

                // SYS_COUNTERS is the default counter table; branches below override it with
                // COUNTERS_MASTER, CONFIG_TRANSMITTAL or WF_IDS where that kind's counter lives.
                sTableName = "SYS_COUNTERS";

                // Each branch picks the counter name, and sometimes the table, for one identifier
                // kind. A kind that matches no branch reaches the SQL with an empty counter name
                // and the SYS_COUNTERS table.
                if (eIdentifierType == CEnumerator.Masters.Identifiers.OPERATION_LOG_ID)
                {
                    sCounterName = "NEXT_OPERATION_LOG_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.USER_LOGINS_ID)
                {
                    sCounterName = "NEXT_LOGIN_ID";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.USER_ACTIVITY_ID)
                {
                    sCounterName = "NEXT_ACTIVITY_ID";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.TSHT_TASK_ID)
                {
                    sCounterName = "NEXT_TSHT_TASK_ID";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.DISTRIBUTION_LIST_ID)
                {
                    sCounterName = "NEXT_DIST_LIST_ID";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.TRANSMITTAL_TYPE_ID)
                {
                    sCounterName = "NEXT_TRANS_TYPE_ID";
                    sTableName = "CONFIG_TRANSMITTAL";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.CALENDAR_ID)
                {
                    sCounterName = "NEXT_CALENDAR_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.CUSTOM_CHAR_ID)
                {
                    sCounterName = "NEXT_CUSTOM_CHAR_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.CUSTOM_CLASS_ID)
                {
                    sCounterName = "NEXT_CUSTOM_CLASS_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.TEMPLATE_ID)
                {
                    sCounterName = "NEXT_TEMPLATE_ID";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.TEMPLATE_DETAILS_OBJECT_TYPE_ID)
                {
                    sCounterName = "NEXT_TEMPLATE_DETAILS_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.CUSTOM_LOV_ID)
                {
                    sCounterName = "NEXT_CUSTOM_LOV_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.BLOCK_ID)
                {
                    sCounterName = "NEXT_BLOCK_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.WORKFLOW_ID)
                {
                    sCounterName = "NEXT_WF_ID";
                    sTableName = "WF_IDS";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.WORKFLOW_TEAM_ID)
                {
                    sCounterName = "NEXT_TEAM_ID";
                    sTableName = "WF_IDS";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.GROUP_CODE)
                {
                    sCounterName = "NEXT_GROUP_CODE";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.EMAIL_TMPL_ID)
                {
                    sCounterName = "NEXT_TRANS_MAIL_TMPL_ID";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.USER_AUTHENTICATION_ID)
                {
                    sCounterName = "NEXT_USER_AUTHENTICATION_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.HOLIDAY_ID)
                {
                    sCounterName = "NEXT_HOLIDAY_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if(eIdentifierType == CEnumerator.Masters.Identifiers.MESSAGE_ID)
                {
                    sCounterName = "NEXT_MESSAGE_ID";
                }
                else if(eIdentifierType == CEnumerator.Masters.Identifiers.TEMPLATE_PROPERTY_ID)
                {
                    sCounterName = "NEXT_TEMPLATE_PROPERTY_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if(eIdentifierType == CEnumerator.Masters.Identifiers.Vendor_Register_Index_ID)
                {
                    sCounterName = "NEXT_VENDOR_REGISTER_INDEX_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.USER_DISABLE_ID)
                {
                    sCounterName = "NEXT_USER_DISABLE_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.USER_COST_ID)
                {
                    sCounterName = "NEXT_USER_COST_ID";
                    sTableName = "COUNTERS_MASTER";
                }
                else if (eIdentifierType == CEnumerator.Masters.Identifiers.BLOCK_LOV_ID)
                {
                    sCounterName = "NEXT_BLOCK_LOV_ID";
                    sTableName = "COUNTERS_MASTER";
                }

                // The order table, counter name, count is the parameter order template 1035
                // expects; the MasterItems overload sends the same three values in the same order.
                lstStrings = new List<string>();
                lstStrings.Add(sTableName);
                lstStrings.Add(sCounterName);
                lstStrings.Add(Convert.ToString(iIdentifierCount));

                // Template 1035 of the settings module is filled with the three strings; its
                // result set is read as a single counter value in the first cell of the first row.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.SETTINGS, 1035, lstStrings);

                lodtbCounter = new DataTable();

                // SQLOutOfTrans runs the statement outside any open transaction and fills the
                // DataTable; a non-Success code becomes a FAILED_TO_GET_NEXT_COUNTER exception.
                if (lObjDbManager.SQLOutOfTrans(sSQL, ref lodtbCounter) != CEnumerator.ReturnCode.Success)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SETTINGS, 
                                               CEnumerator.ModSettingMessageCodes.FAILED_TO_GET_NEXT_COUNTER, 
                                               null, 1));

                // No rows means the named counter was not found, reported as COUNTER_NOT_AVAILABLE
                // rather than returning a default id.
                if (lodtbCounter == null || lodtbCounter.Rows.Count <= 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SETTINGS, 
                                               CEnumerator.ModSettingMessageCodes.COUNTER_NOT_AVAILABLE, 
                                               null, 1));

                // TryParse leaves iCounterValue at 0 when the cell is empty or not an integer, so
                // a bad cell does not throw here. It is caught only later, when the composed id
                // fails the range check.
                Int32.TryParse(lodtbCounter.Rows[0][0].ToString(), out iCounterValue);
                
                // Decrease the value by the Identifier count before returning as the counter stores the next available id
                iCounterValue = iCounterValue - iIdentifierCount;

                // For use with unique Native ID generation in other apps
                if (lObjDbManager.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iNatIdCntr) == CEnumerator.ReturnCode.Failure || iNatIdCntr <= 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SETTINGS, CEnumerator.ModSettingMessageCodes.INVALID_NATIVE_SERVER_ID));

                // The id is the server id, a literal 0, then the counter, joined as text. Server
                // id 3 and counter 107 give "30107", so 30107. A negative counter gives text like
                // "30-1", which fails to parse and leaves iNextId at 0. A result above
                // Int32.MaxValue (2147483647), such as server 3 with counter 1234567890, also
                // leaves 0.
                Int32.TryParse(iNatIdCntr.ToString() + "0" + iCounterValue.ToString(), out iNextId);

                // Catches every failed parse above, because TryParse sets iNextId to 0 on failure,
                // and raises INVALID_IDENTIFIER_GENERATED instead of returning it.
                if (iNextId < 1)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SETTINGS, CEnumerator.ModSettingMessageCodes.INVALID_IDENTIFIER_GENERATED));
            }
            finally
            {
                // Runs on success and on every throw, so each Start diagnosis call is matched by
                // an End call.
                objBzDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                objBzDiag = null;
                lstStrings = null;
                sSQL = null;
                lodtbCounter = null;
            }

            // Reached only when no exception was thrown, so the value here has passed the check
            // that it is at least 1.
            return iNextId;

        }
        #endregion End Get Next Available Identifiers

        #region Master Id Overload adding Counters Master Settings back into Counter method
        /// <summary>
        /// Returns the next id for a master item. The seven items in the switch read a master table
        /// and return the value read plus iIdentifierCount. Three further items use the
        /// SYS_COUNTERS path with the server-id prefix.
        /// </summary>
        public Int32 GetNextId(CEnumerator.Masters.MasterItems iMasterItem, int iIdentifierCount = 1)
        {
            CDiagnostics objBzDiag = new CDiagnostics(ref moBaton);
            CDBManager lObjDbManager_MasterDb = null;
            string sProjectKeyCode = string.Empty;
            string sModuleCode = string.Empty;
            string sProjectArea = string.Empty;
            string sProjectName = string.Empty;
            string sSQL = string.Empty;
            string sServerID = string.Empty;
            List<string> lstStrings = null;
            DataTable lodtbCounter = null;
            DataSet ldstbCounter = null;
            int iCounterValue = -1;
            // -2 is what the method returns for an item that neither the switch nor the counter
            // mapping below recognises; no exception is raised in that case.
            int iNextId = -2;
            int iNatIdCntr = -1;
            string sCounterName = string.Empty;
            string sTableName = string.Empty;

            try
            {
                objBzDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                lObjDbManager_MasterDb = new CDBManager(ref moBaton);

                // Each case names the master table and its id column. An item without a case
                // leaves both strings empty, so the next block is skipped.
                switch (iMasterItem)
                {
                    case CEnumerator.Masters.MasterItems.CUSTOM_CHAR_MSTR:
                        sTableName = "CUSTOM_CHAR_MSTR";
                        sCounterName = "CHAR_ID";
                        break;
                    case CEnumerator.Masters.MasterItems.CUSTOM_CLASS_MSTR:
                        sTableName = "CUSTOM_CLASS_MSTR";
                        sCounterName = "CLASS_ID";
                        break;
                    case CEnumerator.Masters.MasterItems.CUSTOM_OBJ_TYPE_CLASS_LINK:
                        sTableName = "CUSTOM_OBJ_TYPE_CLASS_LINK";
                        sCounterName = "O_C_LINK_ID";
                        break;
                    case CEnumerator.Masters.MasterItems.BLOCK:
                        sTableName = "NGEN_BLOCK_MASTER";
                        sCounterName = "BLOCK_ID";
                        break;
                    case CEnumerator.Masters.MasterItems.DIST_LIST_MSTR:
                        sTableName = "PART_GROUP_MSTR";
                        sCounterName = "GROUP_ID";
                        break;
                    case CEnumerator.Masters.MasterItems.LINK_TYPES:
                        sTableName = "DOC_LINK_TYPES";
                        sCounterName = "LINK_TYPE_ID";
                        break;
                    case CEnumerator.Masters.MasterItems.SHEET_SIZE:
                        sTableName = "DOC_SIZE_MSTR";
                        sCounterName = "SHT_SIZE";
                        break;
                }
                if (sTableName.Length > 0 && sCounterName.Length > 0)
                {
                    // The list holds the column first, then the table, which is the order template
                    // 302 of the general module expects; it is the reverse of template 1035's
                    // table-first order.
                    lstStrings = new List<string>();
                    lstStrings.Add(sCounterName);
                    lstStrings.Add(sTableName);
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.GENERAL, 302, lstStrings);
                    lodtbCounter = new DataTable();

                    // GetData returns a DataSet; null, no tables or an empty first table are all
                    // treated as COUNTER_NOT_AVAILABLE.
                    ldstbCounter = lObjDbManager_MasterDb.GetData(sSQL);
                    if (ldstbCounter == null || ldstbCounter.Tables.Count <= 0 || ldstbCounter.Tables[0].Rows.Count <= 0)
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SETTINGS,
                                                       CEnumerator.ModSettingMessageCodes.COUNTER_NOT_AVAILABLE,
                                                       null, 1));
                    // An empty or non-numeric cell, for example a null value from the query,
                    // parses to 0. With a count of 1 the method then returns 1.
                    Int32.TryParse(ldstbCounter.Tables[0].Rows[0][0].ToString(), out iCounterValue);

                    // Increase the value by the Identifier count before returning
                    iCounterValue = iCounterValue + iIdentifierCount;
                    // Returns the value read plus the count, for example 41 plus 1 gives 42. There
                    // is no server-id prefix and no lower-bound check, and the finally block still
                    // runs before the value leaves.
                    return iCounterValue;
                }
                // From here on only the counter-table path remains, always on SYS_COUNTERS, for
                // ASSO_PURPOSES, LIFE_CYCLE_STATUSES and ORDER_TYPES.
                sTableName = "SYS_COUNTERS";
                if (iMasterItem == CEnumerator.Masters.MasterItems.ASSO_PURPOSES)
                {
                    sCounterName = "NEXT_ASSO_PURPOSE_ID";
                }
                if (iMasterItem == CEnumerator.Masters.MasterItems.LIFE_CYCLE_STATUSES)
                {
                    sCounterName = "NEXT_LIFECYCLE_STATUS_MASTER_STATUS_ID";
                }
                if (iMasterItem == CEnumerator.Masters.MasterItems.ORDER_TYPES)
                {
                    sCounterName = "NEXT_ORDER_TYPE_ID";
                }
              // The table name is always set at this point, so this test really checks that one of
              // the three items above supplied a counter name.
              if (sTableName.Length > 0 && sCounterName.Length > 0)
                {
                    lstStrings = new List<string>();
                    // Same parameter order and template as the Identifiers overload, so both paths
                    // read SYS_COUNTERS rows the same way.
                    lstStrings.Add(sTableName);
                    lstStrings.Add(sCounterName);
                    lstStrings.Add(Convert.ToString(iIdentifierCount));
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.SETTINGS, 1035, lstStrings);
                    lodtbCounter = new DataTable();

                    if (lObjDbManager_MasterDb.SQLOutOfTrans(sSQL, ref lodtbCounter) != CEnumerator.ReturnCode.Success)
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SETTINGS,
                                                       CEnumerator.ModSettingMessageCodes.FAILED_TO_GET_NEXT_COUNTER,
                                                       null, 1));

                    if (lodtbCounter == null || lodtbCounter.Rows.Count <= 0)
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SETTINGS,
                                                    CEnumerator.ModSettingMessageCodes.COUNTER_NOT_AVAILABLE,
                                                    null, 1));

                    // As in the other overload, a cell that cannot be parsed yields 0, and the
                    // value is then stepped back by iIdentifierCount before the prefix is added.
                    Int32.TryParse(lodtbCounter.Rows[0][0].ToString(), out iCounterValue);

                    // Decrease the value by the Identifier count before returning as the counter stores the next available id
                    iCounterValue = iCounterValue - iIdentifierCount;

                    // For use with unique Native ID generation in other apps
                    if (lObjDbManager_MasterDb.GetFieldValue("SYS_CONFIG", "NATIVE_SERVER_ID", ref iNatIdCntr) == CEnumerator.ReturnCode.Failure || iNatIdCntr <= 0)
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SETTINGS, CEnumerator.ModSettingMessageCodes.INVALID_NATIVE_SERVER_ID));

                    // Same composition as above: server id 2 and counter 15 give "2015", so 2015;
                    // a negative counter or an overflow fails to parse and leaves 0.
                    Int32.TryParse(iNatIdCntr.ToString() + "0" + iCounterValue.ToString(), out iNextId);
                    // Catches a failed parse, which TryParse reports as 0, and raises
                    // INVALID_IDENTIFIER_GENERATED rather than returning it.
                    if (iNextId < 1)
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.SETTINGS, CEnumerator.ModSettingMessageCodes.INVALID_IDENTIFIER_GENERATED));
                }
            }
            finally
            {
                // Also runs for the early return inside the switch-mapped block, so the End
                // diagnosis is recorded on that path too.
                objBzDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                objBzDiag = null;
                sSQL = null;
                lstStrings = null;
                lodtbCounter = null;
                lObjDbManager_MasterDb = null;
            }
            // Holds the composed id from the counter path, or -2 when the item was not mapped
            // anywhere.
            return iNextId;
        }
        #endregion Master Id
        
        #region Log operations

        /// <summary>
        /// Writes one operation log row and reports the outcome as a ReturnCode instead of
        /// throwing. Any problem is also added as a message to moBaton.Messages for the caller to
        /// read.
        /// </summary>
        public CEnumerator.ReturnCode LogOperation(CEnumerator.Masters.Operations eOperation, int iMasterId, int iObjectID, string sDescription)
        {
            CDiagnostics objBzDiag = new CDiagnostics(ref moBaton);
            CTools objTool = null;
            // Starts as Failure so that every early return and the catch path report failure
            // without setting it again.
            CEnumerator.ReturnCode iRet = CEnumerator.ReturnCode.Failure;

            DataSet lodsParms = null;
            List<string> lstStrings = null;

            string lsSQL = string.Empty;
            int liOperId = 0;

            try
            {
                objBzDiag.WrenchDiagnosis(DiagnosisTrigger.Start);
                // An invalid master id adds a message and returns Failure before anything is
                // logged.
                if (iMasterId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITIES,
                                                      CEnumerator.UtilsMessageCodes.INVALID_PARAMETER,
                                                      null, 1));
                    return iRet;
                }

                CDBManager loDBManager = new CDBManager(ref moBaton);
                objTool = new CTools(ref moBaton);

                // Takes its id from the OPERATION_LOG_ID counter in COUNTERS_MASTER. If no valid
                // id can be produced, GetNextId throws and the catch below turns that into an
                // EXCEPTION message.
                liOperId = GetNextId(CEnumerator.Masters.Identifiers.OPERATION_LOG_ID);

                // Each MakeParm call appends one column, type and value to lodsParms, which starts
                // null; the column set here must match what the MASTER_OPERATION_LOG statement
                // template uses.
                CSQLManager.MakeParm(ref lodsParms, "OPERATION_LOG_ID", CEnumerator.DBManager.DataTypes.NUMBER, liOperId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The operation is stored as its underlying enum number.
                CSQLManager.MakeParm(ref lodsParms, "OPERATION_TYPE", CEnumerator.DBManager.DataTypes.NUMBER, ((int)eOperation).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lodsParms, "MASTER_ID", CEnumerator.DBManager.DataTypes.NUMBER, iMasterId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lodsParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NUMBER, iObjectID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lodsParms, "USER_ID", CEnumerator.DBManager.DataTypes.NUMBER, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The log time is today's date and time from the tools helper in the LOCALE custom
                // format, passed as a DATE parameter.
                CSQLManager.MakeParm(ref lodsParms, "LOG_TIME", CEnumerator.DBManager.DataTypes.DATE, objTool.GetDate(CurrentDateAndTime, false, CEnumerator.Utilities.CustomDateFormat.LOCALE), CEnumerator.DBManager.DBOperators.EQUALS);
                CSQLManager.MakeParm(ref lodsParms, "DESCRIPTION", CEnumerator.DBManager.DataTypes.CHAR, sDescription, CEnumerator.DBManager.DBOperators.EQUALS);
                // The IP_ADDRESS column is filled from the workstation id held on moBaton.
                CSQLManager.MakeParm(ref lodsParms, "IP_ADDRESS", CEnumerator.DBManager.DataTypes.CHAR, moBaton.msWorkStationID.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // Builds the statement for MASTER_OPERATION_LOG from the collected parameters.
                lsSQL = CSQLManager.GetSQL("MASTER_OPERATION_LOG", lodsParms);

                // A failed insert adds a settings message and returns Failure. The id taken from
                // the counter just before is not given back.
                if (loDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                {
                    //Unable to Log
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SETTINGS,
                                                                    CEnumerator.ModSettingMessageCodes.FAILED_TO_GET_NEXT_COUNTER));
                    return iRet;
                }
                // Success is set only after the insert returns Success.
                iRet = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // The exception text becomes the single argument of the EXCEPTION message, so the
                // caller sees why logging failed without the exception itself.
                lstStrings = new List<string>();
                lstStrings.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SETTINGS, CEnumerator.ModSettingMessageCodes.EXCEPTION,
                                    lstStrings));

                // Resets the result to Failure explicitly, since the exception can occur after
                // nothing else has touched iRet.
                iRet = CEnumerator.ReturnCode.Failure;
            }
            finally
            {
                // Closes the diagnosis on every path, including the early returns for an invalid
                // master id and for a failed insert.
                objBzDiag.WrenchDiagnosis(DiagnosisTrigger.End);
                objBzDiag = null;
                lodsParms = null;
                objTool = null;
                lstStrings = null;
            }
            // Success only when the insert succeeded; every other path has added at least one
            // message to moBaton.Messages.
            return iRet;
        }

        #endregion Log operations

        #endregion Methods
    }
    #endregion
}
