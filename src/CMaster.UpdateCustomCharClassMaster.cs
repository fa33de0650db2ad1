/*
 * Creates, updates and removes custom characteristic class records in the CUSTOM_CLASS_MSTR table
 * as part of CMaster. Each public method rejects null input, then calls its private validator,
 * which adds its own messages to moBaton.Messages and checks the login's rights. Only then does
 * the public method put column values into a DataSet with CSQLManager.MakeParm, turn them into SQL
 * and run the statements through CDBManager.ExecuteSQL. LogOperation is called only after a
 * successful write. All helpers share moBaton, and each method starts at ReturnCode.Failure and
 * reports Success only when the database call succeeds.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMaster
    {
        #region CreateCustomCharClassMaster

        /// <summary>
        /// Creates the custom charachter class master.
        /// </summary>
        /// <param name="oCustomCharClassMaster">The o custom char class master.</param>
        /// <returns>ReturnCode.</returns>
        public ReturnCode CreateCustomCharClassMaster(Wrench_DataContract.Master.CustomCharClassMaster oCustomCharClassMaster)
        {
            //static method data
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);//diagnostic session

            //working method variables
            ReturnCode eRetStatus = ReturnCode.Failure;
            // Every helper receives moBaton by reference, so it works on the same baton as this
            // method and the messages it adds reach the same list.
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtils = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oDataSet = null;
            List<string> saErrors = null;
            List<string> saSqlStatements = null;
            // Stays -1 until GetNextId supplies the new key. Any CLASS_ID already on the input
            // object is ignored when creating.
            int nNextClassId = -1;
            string sLog = string.Empty;
            string sTimeZone = string.Empty;

            // The try also covers the early returns, so the finally block records the Exit
            // diagnosis on every path, and any exception becomes message 1 instead of reaching the
            // caller.
            try
            {
                //diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                //Check for proper input data
                if (oCustomCharClassMaster == null)
                {
                    // A null request adds message 2 and returns Failure before validation or any
                    // database work.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2), "");
                    return eRetStatus;
                }

                // The validator has already added the reason for a rejection, so nothing more is
                // added here.
                if (ValidateCreateCustomCharClassMaster(oCustomCharClassMaster) == ReturnCode.Failure)
                {
                    return eRetStatus;
                }

                //create new
                nNextClassId = GetNextId(CEnumerator.Masters.Identifiers.CUSTOM_CHAR_CLASS, 1);

                //Create Custom Class Master Data
                oDataSet = new DataSet();

                // Each MakeParm call records a column name, data type, value and operator in
                // oDataSet, and GetSQL below builds the table statement from these entries.
                CSQLManager.MakeParm(ref oDataSet, "CLASS_ID", CEnumerator.DBManager.DataTypes.INTEGER, nNextClassId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // ToString does not meet a null here, because validation has already rejected a
                // null or empty class name.
                CSQLManager.MakeParm(ref oDataSet, "CLASS_NAME", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassMaster.CLASS_NAME.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // INHERIT_ON_REVISE is optional on create: null is stored as "0", and a value of 1
                // is stored as "1".
                if (oCustomCharClassMaster.INHERIT_ON_REVISE != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "INHERIT_ON_REVISE", CEnumerator.DBManager.DataTypes.INTEGER, oCustomCharClassMaster.INHERIT_ON_REVISE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }
                else
                {
                    CSQLManager.MakeParm(ref oDataSet, "INHERIT_ON_REVISE", CEnumerator.DBManager.DataTypes.INTEGER, "0", CEnumerator.DBManager.DBOperators.EQUALS);
                }

                saSqlStatements = new List<string>();
                // One statement for CUSTOM_CLASS_MSTR is built from the table name and the
                // collected parameters.
                saSqlStatements.Add(CSQLManager.GetSQL("CUSTOM_CLASS_MSTR", oDataSet));

                if (saSqlStatements.Count > 0)
                {
                    // The result of ExecuteSQL becomes the return value. On failure nothing is
                    // logged and the caller's CLASS_ID is left unchanged.
                    eRetStatus = oDBManager.ExecuteSQL(saSqlStatements);
                }

                //log operation
                if (eRetStatus == ReturnCode.Success)
                {
                    // The generated key is written back so the caller learns the id of the new
                    // row.
                    oCustomCharClassMaster.CLASS_ID = nNextClassId;

                    // For example, a class named Alpha is logged as "Characteristics Class Alpha
                    // has been created", filed under the CHARQUALIFIER master type.
                    LogOperation(CEnumerator.Masters.Operations.CREATE, (int)CEnumerator.Masters.MastersType.CHARQUALIFIER, nNextClassId, "Characteristics Class " + oCustomCharClassMaster.CLASS_NAME + " has been created");
                }
            }
            catch (Exception oEx)
            {
                // The exception text is wrapped in a list so that message 1 can embed it. If
                // LogOperation throws after a successful write, eRetStatus is already Success and
                // is still returned.
                saErrors = new List<string>();
                saErrors.Add(oEx.Message);

                // The message is added as an ERROR carrying ReturnCode.Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, saErrors), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                //diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //clear the decks
                oDiagnostics = null;
                oDBManager = null;
                oDataSet = null;
                saErrors = null;
                saSqlStatements = null;
            }

            // Failure unless ExecuteSQL reported Success.
            return eRetStatus;
        }

        /// <summary>
        /// Validates the create custom charachter class master.
        /// </summary>
        /// <param name="oCustomCharClassMaster">The o custom char class master.</param>
        /// <returns>ReturnCode.</returns>
        private ReturnCode ValidateCreateCustomCharClassMaster(Wrench_DataContract.Master.CustomCharClassMaster oCustomCharClassMaster)
        {
            // Starts as Failure and is set to Success only at the end when no check cleared
            // bValid. Early returns and exceptions therefore yield Failure.
            ReturnCode eRetStatus = ReturnCode.Failure;

            //static method data
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);//diagnostic session

            //working method variables
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSec = new CSecurity(ref moBaton);
            DataSet oDataSet = new DataSet();
            DataSet oExistsDataSet = new DataSet();
            List<string> saErrors = null;
            List<CMessage> oInputValidationMessageList = new List<CMessage>();
            bool bValid = true;
            string sOutValue = string.Empty;

            try
            {
                // diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                //input data validation
                if (!oTools.ValidateInputData(oCustomCharClassMaster, ref oInputValidationMessageList))
                {
                    // Messages from ValidateInputData are copied only if there are any. A failed
                    // check that produced none still returns Failure, with no text added here.
                    if (oInputValidationMessageList != null && oInputValidationMessageList.Count > 0)
                    {
                        moBaton.Messages.AddRange(oInputValidationMessageList);
                    }
                    return eRetStatus;
                }

                //User Security with role
                oSec = new CSecurity(ref moBaton);

                // The login must hold the ADD_NEW right on the CHARQUALIFIER object. When access
                // is not granted, Failure is returned without a message being added in this
                // method.
                if (oSec.CheckSecurity(CEnumerator.Objects.CHARQUALIFIER, (int)CEnumerator.Masters.MastersType.CHARQUALIFIER, CEnumerator.Masters.Security.ADD_NEW, moBaton.msLoginName) != CEnumerator.SecurityAccess.Success)
                {
                    return eRetStatus;
                }

                //Check for proper input data
                if (oCustomCharClassMaster == null)
                {
                    // This null check runs after ValidateInputData and CheckSecurity have already
                    // received the object.
                    bValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2), "");
                    return eRetStatus;
                }

                //Class name
                if (oCustomCharClassMaster.CLASS_NAME == null || (oCustomCharClassMaster.CLASS_NAME.ToString().Length == 0))
                {
                    // A null or empty name adds message 347 and skips the duplicate lookup.
                    bValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 347), "");
                }
                else
                {
                    //check if class name is already in use
                    oExistsDataSet = new DataSet();
                    // The name is matched with EQUALS, so only an exact stored match counts as a
                    // duplicate.
                    CSQLManager.MakeParm(ref oExistsDataSet, "CLASS_NAME", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassMaster.CLASS_NAME, CEnumerator.DBManager.DBOperators.EQUALS);

                    // Any existing row with the same name adds message 389. For example, creating
                    // Alpha when Alpha exists gives a count of 1 and a result of Failure.
                    if (oDBManager.GetRowCount("CUSTOM_CLASS_MSTR", "CLASS_NAME", oExistsDataSet) > 0)
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 389), "");
                    }
                }

                // The two name checks are exclusive, so at most one of messages 347 and 389 is
                // added.
                if (bValid)
                {
                    eRetStatus = ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                saErrors = new List<string>();
                saErrors.Add(oEx.Message);

                // Unlike the public methods, message 1 is added here with only the text and key
                // arguments.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, saErrors), "");
            }
            finally
            {
                //diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //clear the decks
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                saErrors = null;
                oInputValidationMessageList = null;
                oDataSet = null;
            }

            return eRetStatus;
        }
        #endregion

        #region UpdateCustomCharClassMaster
        /// <summary>
        /// Method used to update the custom charclass master  
        /// </summary>
        /// <param name="oCustomCharClassMaster">Custom charclass master that needs update/change to</param>
        /// <returns>ReturnCode</returns>
        public ReturnCode UpdateCustomCharClassMaster(Wrench_DataContract.Master.CustomCharClassMaster oCustomCharClassMaster)
        {
            //Static method data
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            //working method variables
            ReturnCode eRetStatus = ReturnCode.Failure;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oDataSet = null;
            List<string> saErrors = null;
            List<string> saParams = null;
            List<string> saSqlStatements = null;
            int nClassId = -1;
            string sLog = string.Empty;
            string sTimeZone = string.Empty;
            // Holds the name stored before the update, so the log can show both the old and the
            // new name.
            string sExistingClassName = string.Empty;

            try
            {
                //diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                //Check for proper input data
                if (oCustomCharClassMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2), "");
                    return eRetStatus;
                }

                // Success from the validator means CLASS_ID is non-null, not negative and matches
                // an existing row.
                if (ValidateUpdateCustomCharClassMaster(oCustomCharClassMaster) == ReturnCode.Failure)
                {
                    return eRetStatus;
                }

                // Validation has just confirmed that CLASS_ID has a value, so .Value does not
                // throw here.
                nClassId = oCustomCharClassMaster.CLASS_ID.Value; 

                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "CLASS_ID", CEnumerator.DBManager.DataTypes.INTEGER, nClassId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The current name is read before the update overwrites it.
                oDBManager.GetFieldValue("CUSTOM_CLASS_MSTR", "CLASS_NAME", ref sExistingClassName, oDataSet);

                //Update custom charclass master Data
                oDataSet = new DataSet();

                // Only fields that were supplied go into the SET clause. A null field keeps its
                // stored value.
                if (oCustomCharClassMaster.CLASS_NAME != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "CLASS_NAME", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassMaster.CLASS_NAME.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }
                // Unlike create, a null INHERIT_ON_REVISE is left out here rather than being
                // written as 0.
                if (oCustomCharClassMaster.INHERIT_ON_REVISE != null)
                {
                    CSQLManager.MakeParm(ref oDataSet, "INHERIT_ON_REVISE", CEnumerator.DBManager.DataTypes.INTEGER, oCustomCharClassMaster.INHERIT_ON_REVISE.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                }

                // If neither field was supplied, no statement is built, eRetStatus stays Failure
                // and nothing is logged.
                if (oDataSet != null && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                {
                    saParams = new List<string>();

                    // The first parameter is the SET clause built from the collected entries using
                    // the client time zone. The second is the class id. Both are passed by
                    // position to the CLASS_CUSTOM_MSTR_UPDATE template.
                    saParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));
                    saParams.Add(nClassId.ToString());

                    saSqlStatements = new List<string>();
                    saSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)MasterSQL.CLASS_CUSTOM_MSTR_UPDATE, saParams));
                }

                if (saSqlStatements != null && saSqlStatements.Count > 0)
                {
                    // Only runs when the update statement was built above.
                    eRetStatus = oDBManager.ExecuteSQL(saSqlStatements);
                }

                //log operation
                if (eRetStatus == ReturnCode.Success)
                {
                    // For example, renaming Alpha to Beta logs "Alpha to Beta". When the name is
                    // null or equal to the stored one, only "Alpha" is used.
                    sExistingClassName = (oCustomCharClassMaster.CLASS_NAME == null || sExistingClassName.Equals(oCustomCharClassMaster.CLASS_NAME.ToString())) ? sExistingClassName : sExistingClassName + " to " + oCustomCharClassMaster.CLASS_NAME.ToString();

                    // The log entry is recorded as an EDIT against nClassId.
                    LogOperation(CEnumerator.Masters.Operations.EDIT, (int)CEnumerator.Masters.MastersType.CHARQUALIFIER, nClassId, "Characteristics Class Master " + sExistingClassName + " has been updated"); 
                }
            }
            catch (Exception oEx)
            {
                saErrors = new List<string>();
                saErrors.Add(oEx.Message);

                // The message is added as an ERROR carrying ReturnCode.Failure, the same as on
                // create.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, saErrors), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                //diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);


                //clear the decks
                oDiagnostics = null;
                oDBManager = null;
                saErrors = null;
                saParams = null;
                saSqlStatements = null;
                oDataSet = null;
            }

            // Failure when validation failed, no field was supplied, the statement failed or an
            // exception occurred.
            return eRetStatus;
        }

        /// <summary>
        /// Validates the custom charclass master update.
        /// </summary>
        /// <param name="oCustomCharClassMaster">Response class which contains details on custom char class master to be updated.</param>
        /// <returns>ReturnCode.</returns>
        private ReturnCode ValidateUpdateCustomCharClassMaster(Wrench_DataContract.Master.CustomCharClassMaster oCustomCharClassMaster)
        {
            // Starts as Failure and becomes Success only if every check below leaves bValid true.
            ReturnCode eRetStatus = ReturnCode.Failure;

            //static method data
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);//diagnostic session

            //working method variables
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oSec = new CSecurity(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oClassDataSet = new DataSet();
            DataSet oSubClassCountDataSet = new DataSet();
            DataSet oCbCompCountDataSet = new DataSet();
            List<string> saErrors = null;
            List<string> saParams = null;
            List<CMessage> oInputValidationMessageList = new List<CMessage>();
            bool bValid = true;
            string sOutValue = string.Empty;
            int nInheritInRevise = -1;

            try
            {
                // diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                //input data validation
                if (!oTools.ValidateInputData(oCustomCharClassMaster, ref oInputValidationMessageList))
                {
                    // Messages produced by input validation are passed on to the baton, if there
                    // are any.
                    if (oInputValidationMessageList != null && oInputValidationMessageList.Count > 0)
                    {
                        moBaton.Messages.AddRange(oInputValidationMessageList);
                    }
                    return eRetStatus;
                }

                //User Security with role
                oSec = new CSecurity(ref moBaton);

                // Updating requires the EDIT right, where create requires ADD_NEW.
                if (oSec.CheckSecurity(CEnumerator.Objects.CHARQUALIFIER, (int)CEnumerator.Masters.MastersType.CHARQUALIFIER, CEnumerator.Masters.Security.EDIT, moBaton.msLoginName) != CEnumerator.SecurityAccess.Success)
                {
                    return eRetStatus;
                }

                // A missing or negative id adds message 2 and stops. An id of 0 passes this check.
                if (oCustomCharClassMaster == null || oCustomCharClassMaster.CLASS_ID == null || oCustomCharClassMaster.CLASS_ID < 0)
                {
                    bValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2), "");
                    return eRetStatus;
                }

                // validate the class exists
                saParams = new List<string>();
                saParams.Add(oCustomCharClassMaster.CLASS_ID.ToString());
                // CLASS_CUSTOM_MSTR_SEL is looked up by id. If no row comes back, the class does
                // not exist and message 371 ends validation.
                oClassDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)MasterSQL.CLASS_CUSTOM_MSTR_SEL, saParams));

                if (oClassDataSet != null && oClassDataSet.Tables.Count > 0 && oClassDataSet.Tables[0].Rows.Count > 0)
                {
                    // The stored INHERIT_ON_REVISE is parsed into nInheritInRevise. int.TryParse
                    // sets 0 when the text is not a number.
                    int.TryParse(oClassDataSet.Tables[0].Rows[0]["INHERIT_ON_REVISE"].ToString(), out nInheritInRevise);
                }
                else
                {
                    bValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 371), "");
                    return eRetStatus;
                }

                //Class name
                if (oCustomCharClassMaster.CLASS_NAME != null && (oCustomCharClassMaster.CLASS_NAME.ToString().Length == 0))
                {
                    // An explicitly empty name adds message 347. A null name means the name is not
                    // being changed.
                    bValid = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 347), "");
                }
                else
                {
                    //check if class name is already in use
                    DataSet oExistsDataSet = new DataSet();
                    // The duplicate check matches the new name but excludes this class's own row
                    // with NOT_EQUALS on CLASS_ID.
                    CSQLManager.MakeParm(ref oExistsDataSet, "CLASS_NAME", CEnumerator.DBManager.DataTypes.STRING, oCustomCharClassMaster.CLASS_NAME, CEnumerator.DBManager.DBOperators.EQUALS);
                    CSQLManager.MakeParm(ref oExistsDataSet, "CLASS_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCustomCharClassMaster.CLASS_ID.ToString(), CEnumerator.DBManager.DBOperators.NOT_EQUALS);


                    // For example, resubmitting id 5 with its own name Alpha finds no other Alpha
                    // row, so the count is 0 and the check passes. Another row named Alpha adds
                    // message 389.
                    if (oDBManager.GetRowCount("CUSTOM_CLASS_MSTR", "CLASS_NAME", oExistsDataSet) > 0)
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 389), "");
                    }
                }

                //if inherit on revise is being updated check to see sub classes are using it
                if (oCustomCharClassMaster.INHERIT_ON_REVISE != null && oCustomCharClassMaster.INHERIT_ON_REVISE == 0)
                {
                    saParams = new List<string>();
                    saParams.Add(oCustomCharClassMaster.CLASS_ID.ToString());

                    // CLASS_REVISE_INHERIT_CUSTOM_SEL is run for this id. Any returned row blocks
                    // turning the flag off and adds message 92.
                    oSubClassCountDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)MasterSQL.CLASS_REVISE_INHERIT_CUSTOM_SEL, saParams));

                    if (oSubClassCountDataSet != null && oSubClassCountDataSet.Tables.Count > 0 && oSubClassCountDataSet.Tables[0].Rows.Count > 0)
                    {
                        bValid = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 92), "");
                    }
                }

                // The name check and the inherit check both run, so one call can add message 389
                // and message 92 together.
                if (bValid)
                {
                    eRetStatus = ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                saErrors = new List<string>();
                saErrors.Add(oEx.Message);

                // The exception text becomes part of message 1, and the result stays Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, saErrors), "");
            }
            finally
            {
                //diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //clear the decks
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                saErrors = null;
                saParams = null;
                oInputValidationMessageList = null;
                oClassDataSet = null;
                oSubClassCountDataSet = null;
                oCbCompCountDataSet = null;
            }

            return eRetStatus;
        }
        #endregion

        #region RemoveCustomCharClassMaster
        /// <summary>
        /// Removes the custom charachter class master from CUSTOM_CLASS_MSTR.
        /// </summary>
        /// <param name="oCustomCharClassMaster">Custom char class master to be removed.</param>
        /// <returns>ReturnCode</returns>
        public ReturnCode RemoveCustomCharClassMaster(Wrench_DataContract.Master.CustomCharClassMaster oCustomCharClassMaster)
        {
            //Static method data
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            //working method variables
            ReturnCode eRetStatus = ReturnCode.Failure;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet oDataSet = null;
            List<string> saErrors = null;
            List<string> saSqlStatements = null;
            List<string> saParams = null;
            int nClassId = -1;
            string sExistingClassName = string.Empty;

            try
            {
                //diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                //Check for proper input data
                if (oCustomCharClassMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 2), "");
                    return eRetStatus;
                }

                // The remove validator's result decides whether to go on. On Failure this method
                // returns without adding a message of its own.
                if (ValidateRemoveCustomCharClassMaster(oCustomCharClassMaster) == ReturnCode.Failure)
                {
                    return eRetStatus;
                }

                // .Value throws InvalidOperationException if CLASS_ID is null. The catch below
                // turns that into message 1.
                nClassId = oCustomCharClassMaster.CLASS_ID.Value;

                oDataSet = new DataSet();
                CSQLManager.MakeParm(ref oDataSet, "CLASS_ID", CEnumerator.DBManager.DataTypes.INTEGER, nClassId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                // The name is read before the delete so it can still appear in the log entry.
                oDBManager.GetFieldValue("CUSTOM_CLASS_MSTR", "CLASS_NAME", ref sExistingClassName, oDataSet);

                saSqlStatements = new List<string>();
                saParams = new List<string>();
                // One parameter list holding the id is shared by both delete templates.
                saParams.Add(nClassId.ToString());

                // CLASS_CHAR_QUALIFIER_DEL is added first and CLASS_CUSTOM_MSTR_DELETE second, and
                // both are passed in this order in one list to ExecuteSQL.
                saSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)MasterSQL.CLASS_CHAR_QUALIFIER_DEL, saParams));
                saSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)MasterSQL.CLASS_CUSTOM_MSTR_DELETE, saParams));

                // Success is reported only when ExecuteSQL succeeds. Otherwise the method returns
                // Failure and logs nothing.
                if (saSqlStatements.Count > 0 && oDBManager.ExecuteSQL(saSqlStatements) == ReturnCode.Success)
                {
                    eRetStatus = ReturnCode.Success;

                    // For example, removing Alpha logs "Characteristics Class Master Alpha has
                    // been removed" as a REMOVE entry.
                    LogOperation(CEnumerator.Masters.Operations.REMOVE, (int)CEnumerator.Masters.MastersType.CHARQUALIFIER, nClassId, "Characteristics Class Master " + sExistingClassName + " has been removed");
                }
            }
            catch (Exception oEx)
            {
                saErrors = new List<string>();
                saErrors.Add(oEx.Message);

                // The message is added as an ERROR carrying ReturnCode.Failure, the same as on
                // create and update.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, saErrors), "", -1, -1, "", 1, null, CEnumerator.MessageType.ERROR, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                //diagnostics
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //clear decks
                oDiagnostics = null;
                oDBManager = null;
                saErrors = null;
                saSqlStatements = null;
                saParams = null;
                oDataSet = null;
            }

            // Failure unless both delete statements were run successfully.
            return eRetStatus;
        }
        #endregion
    }
}
