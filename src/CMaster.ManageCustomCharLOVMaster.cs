/*
 * Two database operations on the shared CMaster: one fetches mail-template mapping fields after a
 * read-permission check, and the other inserts, updates or deletes a custom character
 * list-of-values entry. Both pass moBaton by ref into every helper they create, and it carries the
 * login name, client time zone and the message list that callers read. Each method builds ordered
 * parameter lists or parameter DataSets, gets SQL text from CSQLManager, and hands it to
 * CDBManager. Exceptions are caught and turned into messages on moBaton rather than rethrown, and
 * a MethodEND diagnostic is written in every finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using PelvaNix;

namespace PelvaNix
{
    public partial class CMaster
    {

        /// <summary>
        /// Returns the DataResponse from the mapping query, or a newly built empty response when
        /// access is denied or an exception occurs; only the query path touches ProcessStatus or
        /// adds messages.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetMailTemplateMappingFields(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
			CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CSecurity oCSecurity = new CSecurity(ref moBaton);
            CUtility oCBizUtility = new CUtility(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            Wrench_Utilities.CTools oCTools = new Wrench_Utilities.CTools(ref moBaton);

            List<string> sParmValues = null;
            List<string> sErrorList = null;
            Dictionary<string, string> sSQLList = null;

            int intReSetObjectInstance_ID = -1;
            int iSecurity = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodINFO);
                //Initialize
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Checks READ permission on the Options object's AllocationFunctions function for
                // the current login, and converts the result to an int so it can be compared with
                // SecurityAccess.GRANTED.
                iSecurity = Convert.ToInt32(oSecurity.CheckSecurity( //Options, Allocation Functions
                        CEnumerator.Objects.Options,//Object_ID
                        (int)CEnumerator.Masters.OptionsFunctions.AllocationFunctions,//Function_ID
                        CEnumerator.Masters.Security.READ,//Command_ID
                        moBaton.msLoginName,
                        false
                    ));

                // Any result other than GRANTED returns the empty response at once, without adding
                // a message.
                if (iSecurity != (int)CEnumerator.SecurityAccess.GRANTED)
                    return oDataResponse;

                // Only the first property is examined, and only when it is named OBJECT_TYPE_ID
                // and has a non-empty value; otherwise the id stays -1 and -1 is what reaches the
                // query. For example, a value of "7" gives 7, and a non-numeric value throws a
                // FormatException that the catch below reports.
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    if (Convert.ToString(oDataRequest.objectProperties[0].PROPERTY) == "OBJECT_TYPE_ID")
                    {
                        if (Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                        {
                            intReSetObjectInstance_ID = Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE);
                        }
                    }
                }

                sSQLList = new Dictionary<string, string>();

                // The three values are passed to statement 154 in this order: the mapping column,
                // the object id, then the language-specific display field name.
                sParmValues = new List<string>();
                sParmValues.Add("mappings.OBJECT_ID");//For diff obj's
                sParmValues.Add(intReSetObjectInstance_ID.ToString());//For diff obj's
                sParmValues.Add(oCTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));//Class Type
                sSQLList.Add("TemplateMappingFields", CSQLManager.GetSQL(CEnumerator.Modules.CodeLibrary, 154, sParmValues));

                oDataResponse = oDBManager.GetData(sSQLList, false, null);

                // A null result adds message 423, while a non-null result marks the process as
                // SUCCESS; both branches return what GetData produced.
                if (oDataResponse == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CodeLibrary, 423, null, 1));
                    return oDataResponse;
                }
                else
                {
                    moBaton.Messages.ProcessStatus = Convert.ToInt32(CEnumerator.ReturnCode.SUCCESS);
                    return oDataResponse;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the single argument of message 1, so the caller sees
                // the failure reason through moBaton.Messages.
                sErrorList = new List<string>();
                sErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CodeLibrary, 1, sErrorList, 1));
                return oDataResponse;
            }
            finally
            {
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEND);
                oDiag = null;
                oDBManager = null;
                sParmValues = null;
                sErrorList = null;
            }
        }


		/// <summary>
		/// OPERATION_ID selects the action: 0 inserts, 1 updates and 2 deletes. The method returns
		/// SUCCESS only when ExecuteSQL reports it, and FAILURE on null input, failed validation or
		/// any exception.
		/// </summary>
		public CEnumerator.ReturnCode ManageCustomCharLOVMaster(Wrench_DataContract.Master.CustomCharLOVMaster oCustomCharLOVMaster)
        {
			Wrench_Utilities.CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            // Starting at FAILURE means every early return and the exception path report failure
            // without any extra assignment.
            CEnumerator.ReturnCode flgReturnStatus = CEnumerator.ReturnCode.FAILURE;
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            CUtility oCBizUtility = new CUtility(ref moBaton);
            Wrench_Utilities.CTools oCTools = new Wrench_Utilities.CTools(ref moBaton);

            DataSet oDataSet = null;

            List<string> sParmValues = null;
            List<string> sErrorList = null;
            List<string> sSQLList = null;

            int iLOVId = -1;
            int iFORMAT_CUST_LOV = -1;
            string sLOVDISPLAY = string.Empty;

			try
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodINFO);

                if (oCustomCharLOVMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CodeLibrary, 2, null, 1));
                    return flgReturnStatus;
                }

                // Validation failure returns here without adding a message in this method.
                if (ValidateManageCustomCharLOVMaster(oCustomCharLOVMaster) == CEnumerator.ReturnCode.FAILURE)
                {
                    return flgReturnStatus;
                }


                // The new identifier becomes LOV_ID of the inserted row and also links the
                // optional order row; the update and delete branches use the existing LOV_ID from
                // the input instead.
                iLOVId = GetNextId(CEnumerator.Masters.Identifiers.CUSTOM_LOV_MSTR, 1);


                //record from SYS_CONFIG as dynamic LOV display format setting
                if (oCustomCharLOVMaster.OPERATION_ID == 0 || oCustomCharLOVMaster.OPERATION_ID == 1)
                {
                    // The setting is read into an int. Values 0 to 3 pick the layout, and any
                    // other value leaves sLOVDISPLAY empty. For example, with LOV_VALUE "A" and
                    // LOV_DESCRIPTION "Alpha", setting 2 gives "A(Alpha)" and setting 3 gives
                    // "Alpha(A)".
                    oDBManager.GetFieldValue("SYS_CONFIG", "FORMAT_CUST_LOV", ref iFORMAT_CUST_LOV);
                    switch (iFORMAT_CUST_LOV)
                    {
                        //1: display value as 1
                        case 0:
                            sLOVDISPLAY = oCustomCharLOVMaster.LOV_VALUE;
                            break;
                        //2: display value as 2
                        case 1:
                            sLOVDISPLAY = oCustomCharLOVMaster.LOV_DESCRIPTION;
                            break;
                        //3: display value as 1(2)
                        case 2:
                            sLOVDISPLAY = oCustomCharLOVMaster.LOV_VALUE + "(" + oCustomCharLOVMaster.LOV_DESCRIPTION + ")";
                            break;
                        //4: display value as 2(1)
                        case 3:
                            sLOVDISPLAY = oCustomCharLOVMaster.LOV_DESCRIPTION + "(" + oCustomCharLOVMaster.LOV_VALUE + ")";
                            break;
                        default:
                            break;
                    }
                }


                if (oCustomCharLOVMaster.OPERATION_ID == 0)
                {
                    
                    oDataSet = new DataSet();
                    // Each MakeParm call appends a named, typed value to the DataSet. Calling
                    // ToString on a null LOV_VALUE or LOV_DESCRIPTION throws, which the catch
                    // turns into a FAILURE return.
                    CSQLManager.MakeParm(ref oDataSet, "LOV_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iLOVId.ToString(), CEnumerator.DBManager.DBOperators.VALUE_ONLY);
                    CSQLManager.MakeParm(ref oDataSet, "CLASS_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oCustomCharLOVMaster.CLASS_ID.ToString(), CEnumerator.DBManager.DBOperators.VALUE_ONLY);
                    CSQLManager.MakeParm(ref oDataSet, "CHAR_ID", CEnumerator.DBManager.DataTypes.NUMERIC, oCustomCharLOVMaster.CHAR_ID.ToString(), CEnumerator.DBManager.DBOperators.VALUE_ONLY);
                    CSQLManager.MakeParm(ref oDataSet, "LOV_VALUE", CEnumerator.DBManager.DataTypes.VARCHAR, oCustomCharLOVMaster.LOV_VALUE.ToString(), CEnumerator.DBManager.DBOperators.VALUE_ONLY);
                    CSQLManager.MakeParm(ref oDataSet, "LOV_DESCRIPTION", CEnumerator.DBManager.DataTypes.VARCHAR, oCustomCharLOVMaster.LOV_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.VALUE_ONLY);
                    CSQLManager.MakeParm(ref oDataSet, "LOV_DISPLAY", CEnumerator.DBManager.DataTypes.VARCHAR, sLOVDISPLAY, CEnumerator.DBManager.DBOperators.VALUE_ONLY);

                    sSQLList = new List<string>();
                    // The statement for CUSTOM_LOV_MSTR is built from the table name and the
                    // parameter DataSet, so it must come first in the list, ahead of the order row
                    // that reuses the same LOV_ID.
                    sSQLList.Add(CSQLManager.GetSQL("CUSTOM_LOV_MSTR", oDataSet));
                    // ORDER_ID is optional; the CUSTOM_PROJECT_LOV row is queued only for a
                    // positive value, and it gets a fresh DataSet so that no LOV columns leak into
                    // it.
                    if (oCustomCharLOVMaster.ORDER_ID != null && oCustomCharLOVMaster.ORDER_ID > 0)
                    {
                        oDataSet = new DataSet();
                        CSQLManager.MakeParm(ref oDataSet, "LOV_ID", CEnumerator.DBManager.DataTypes.NUMERIC, iLOVId.ToString(), CEnumerator.DBManager.DBOperators.VALUE_ONLY);
                        CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMERIC, ((int)oCustomCharLOVMaster.ORDER_ID).ToString(), CEnumerator.DBManager.DBOperators.VALUE_ONLY);
                        sSQLList.Add(CSQLManager.GetSQL("CUSTOM_PROJECT_LOV", oDataSet));
                    }
                        
                }
                else if (oCustomCharLOVMaster.OPERATION_ID == 1)
                {
                    //Changing Text
                    sSQLList = new List<string>();
                    oDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oDataSet, "LOV_VALUE", CEnumerator.DBManager.DataTypes.VARCHAR, oCustomCharLOVMaster.LOV_VALUE.ToString(), CEnumerator.DBManager.DBOperators.VALUE_ONLY);
                    CSQLManager.MakeParm(ref oDataSet, "LOV_DESCRIPTION", CEnumerator.DBManager.DataTypes.VARCHAR, oCustomCharLOVMaster.LOV_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.VALUE_ONLY);
                    CSQLManager.MakeParm(ref oDataSet, "LOV_DISPLAY", CEnumerator.DBManager.DataTypes.VARCHAR, sLOVDISPLAY, CEnumerator.DBManager.DBOperators.VALUE_ONLY);

                    //Building UPDATE SQL
                    sErrorList = new List<string>();
                    // GetSetStatement turns the three parameters into the SET part of the update
                    // using the client time zone. The existing LOV_ID follows as the second
                    // argument to statement 1031, and a null LOV_ID makes .Value throw, which ends
                    // in FAILURE.
                    sErrorList.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet));//Parm1
                    sErrorList.Add(oCustomCharLOVMaster.LOV_ID.Value.ToString());//Parm2
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CodeLibrary, 1031, sErrorList));
                }
                else if (oCustomCharLOVMaster.OPERATION_ID == 2)
                {
                    //remove the LOV entry (record with LOV_ID) first, as child FK constraint preventing deleting LOV data itself for "CUSTOM_LOV_MSTR"
                    sSQLList = new List<string>();
                    // The one-element list holding LOV_ID feeds both statements 2050 and 2051, and
                    // their order in sSQLList is the order in which they run.
                    sErrorList = new List<string>();
                    sErrorList.Add(oCustomCharLOVMaster.LOV_ID.Value.ToString());//Parm1
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CodeLibrary, 2050, sErrorList));//DeleteCustomLOVRelation
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CodeLibrary, 2051, sErrorList));//DeleteCustomLOV
                }

                // All statements queued for the chosen operation go to ExecuteSQL in a single
                // call, and its return code becomes the method's result.
                if (sSQLList.Count > 0)
                {
                    flgReturnStatus = oDBManager.ExecuteSQL(sSQLList);
                }

                
                if (flgReturnStatus == CEnumerator.ReturnCode.SUCCESS)
                    flgReturnStatus = CEnumerator.ReturnCode.SUCCESS;
			}
			catch (Exception ex)
			{
                // flgReturnStatus is not changed here, so it stays FAILURE unless ExecuteSQL had
                // already returned.
                sErrorList = new List<string>();
                sErrorList.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CodeLibrary, 1, sErrorList, 1));
			}
			finally
			{
				oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEND);
				oDiag = null;
			    oDBManager = null;
			    oDataSet = null;
			    sErrorList = null;
			    sSQLList = null;
			}

			// The single return point sits after the finally block, so the MethodEND diagnostic is
			// written before the status reaches the caller.
			return flgReturnStatus;
		}
    }
}
