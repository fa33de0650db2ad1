/*
 * Two request handlers on CMaster turn fields of a DataRequest into named SQL statements and run
 * them together through one GetData call. GetTemplateMasterList reads an optional category id from
 * the first object property and an optional filter. It fills a five-slot parameter list and orders
 * the rows by TEMPLATE_ID. GetTemplateMasterDetails reads a template id and reuses that list SQL
 * with the id pinned, adding three more statements keyed by result name. Both log ENTER and EXIT
 * through moBaton and set a success status only on the normal path. On an exception they add an
 * error message to moBaton.Messages instead of throwing.
 */
using System.Collections.Generic;

namespace PelvaNix
{
    public partial class CMaster
    {

        #region Template Master
        
        /// <summary>
        /// Only objectProperties[0] is examined, so any further properties are ignored; the result
        /// table is keyed "TemplateMasterList".
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetTemplateMasterList(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            Wrench_Utilities.CDiagnostics cDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager cDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);
            CSecurity csec = new CSecurity(ref moBaton);
            CUtility cutil = new CUtility(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            List<string> oParameters = null;
            List<string> oMessageParameters = null;
            Dictionary<string, string> oSQLs = null;
            // Stays -1 unless the first property is TEMPLATE_CATEGORY_ID with a non-empty value,
            // and -1 selects the ">" operator below.
            int iCategoryId = -1;
            // Nothing in this method assigns iPageIndex, so its slots are always ">" and "-1".
            int iPageIndex = -1;
            string sFilterCondition = string.Empty;

            try
            {
                cDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTER);
                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);

                #region Process Property

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    switch (System.Convert.ToString(oDataRequest.objectProperties[0].PROPERTY))
                    {
                        case "TEMPLATE_CATEGORY_ID":
                            // Convert.ToString of null gives an empty string, so a null value is
                            // skipped; a non-numeric value makes ToInt32 throw, and the catch
                            // below turns that into an error message.
                            if (System.Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                            {
                                iCategoryId= System.Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE);
                            }
                            break;
                          
                    }

                    //  Process Property
                }

                #endregion Process Property

                #region "WRENCH-592"

                cutil = new CUtility(ref moBaton);
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    sFilterCondition = cutil.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (sFilterCondition.Length > 0)
                    {
                        // The " AND ( ... )" wrapping lets the condition be appended to an
                        // existing WHERE clause; an empty result adds nothing.
                        sFilterCondition = " AND " + "( " + sFilterCondition + " )";
                    }
                }

                #endregion

                #region Get Template List

                //  Get SQLs
                oSQLs = new Dictionary<string, string>();
                oParameters = new List<string>();
                // Each pair gives an operator and its operand: category 5 yields "=" and "5",
                // while no category yields ">" and "-1".
                oParameters.Add(iCategoryId > 0 ? "=" : ">");
                oParameters.Add(iCategoryId.ToString());  
                oParameters.Add(iPageIndex > 0 ? "=" : ">");
                oParameters.Add(iPageIndex.ToString());
                if (sFilterCondition.Length > 0)
                {
                    oParameters.Add(sFilterCondition);
                }
                else
                {
                    // The fifth slot is always filled, empty when there is no filter, so the SQL
                    // template always receives five parameters.
                    oParameters.Add(string.Empty);
                }

                // MakeOrder adds ascending TEMPLATE_ID ordering to the SQL that GetSQL built from
                // the five parameters.
                oSQLs.Add("TemplateMasterList", Wrench_SQLBank.CSQLManager.MakeOrder(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER, Wrench_Shared.CEnumerator.MasterSQL.GetTemplateMasterList, oParameters), "TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.OrderBy.ASC));

                oDataResponse = oDBManager.GetData(oSQLs);

                #endregion Get Template List
                // Reached only if every step above succeeded; the catch does not set a status.
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.SUCCESS;
            }
            catch (System.Exception Ex)
            {
                // The exception is not rethrown, so the caller receives the response created at
                // the top of the method together with an ERROR message holding Ex.Message.
                oMessageParameters = new List<string>();
                oMessageParameters.Add(Ex.Message);
                moBaton.Messages.Add(
                    Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTER, Wrench_Shared.CEnumerator.MasterMessages.MSG_EXCEPTION, oMessageParameters, (int)Wrench_Shared.CEnumerator.SeverityLevels.ERROR));
            }
            finally
            {
                // Runs on both the success and the exception path, so every ENTER is paired with
                // an EXIT.
                cDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                cDiag = null;
                oParameters = null;
                oMessageParameters = null;
                cutil = null;
            }
            return oDataResponse;
        }
       
        public Wrench_DataContract.Utilities.DataResponse GetTemplateMasterDetails(Wrench_DataContract.Utilities.DataRequest oDataRequest)
        {
            Wrench_Utilities.CDiagnostics cDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager cDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);
            CSecurity csec = new CSecurity(ref moBaton);
            Wrench_DataContract.Utilities.DataResponse oDataResponse = new Wrench_DataContract.Utilities.DataResponse();
            Wrench_Utilities.CTools cTools = new Wrench_Utilities.CTools(ref moBaton);
            System.Data.DataSet oDS = null;
            List<string> oParameters = null;
            List<string> oMessageParameters = null;
            Dictionary<string, string> oSQLs = null;
            // Stays -1 when the first property is not TEMPLATE_ID or its value is empty, and -1 is
            // then used as the id in every query below.
            int iTemplateID = -1;
            int iTemplateCategory = -1;

            try
            {
                cDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.ENTER);
                Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                CUtility cutil = new CUtility(ref moBaton);

                #region Process Property

                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    switch (System.Convert.ToString(oDataRequest.objectProperties[0].PROPERTY))
                    {
                        case "TEMPLATE_ID":
                            if (System.Convert.ToString(oDataRequest.objectProperties[0].PROPERTY_VALUE).Length > 0)
                            {
                                iTemplateID = System.Convert.ToInt32(oDataRequest.objectProperties[0].PROPERTY_VALUE);
                            }
                            break;
                    }

                    //  Process Property
                }

                #endregion Process Property

                #region Get Template details

                oDS = new System.Data.DataSet();
                // Builds a TEMPLATE_ID = id condition in oDS, which GetFieldValue uses to pick the
                // header row.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "TEMPLATE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iTemplateID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);

                // Fills iTemplateCategory by reference from TEMPLATE_HEADER.
                oDBManager.GetFieldValue("TEMPLATE_HEADER", "TEMPLATE_CATEGORY_ID", ref iTemplateCategory, oDS);

                //  Get SQLs
                oSQLs = new Dictionary<string, string>();
                oParameters = new List<string>();
                // This uses the same five-slot layout as GetTemplateMasterList, with the first
                // pair as ">" and "0" and the second as "=" and the id. For example, id 12 gives
                // ">", "0", "=", "12", "".
                oParameters.Add(">");
                oParameters.Add("0");
                oParameters.Add("=");
                oParameters.Add(iTemplateID.ToString());
                oParameters.Add(string.Empty);
                oSQLs.Add("TEMPLATE_HEADER", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER, Wrench_Shared.CEnumerator.MasterSQL.GetTemplateMasterList, oParameters));

                oParameters = new List<string>();
                oParameters.Add(iTemplateID.ToString());
                // The language-specific name of DISPLAY_FIELD_NAME is passed as the second
                // parameter of the details SQL.
                oParameters.Add(cTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                oSQLs.Add("TEMPLATE_DETAILS", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER, Wrench_Shared.CEnumerator.MasterSQL.GetTemplateDetails, oParameters));

                // Adding New SQL TEMPLATE_PROPERTIES.

                oParameters = new List<string>();
                // TEMPLATE_PROPERTIES and TEMPLATE_PROPERTY_LOV both use this single-id parameter
                // list.
                oParameters.Add(iTemplateID.ToString());
                oSQLs.Add("TEMPLATE_PROPERTIES", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER, Wrench_Shared.CEnumerator.MasterSQL.GetTemplatePropertiesList, oParameters));
                oSQLs.Add("TEMPLATE_PROPERTY_LOV", Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.MASTER, Wrench_Shared.CEnumerator.MasterSQL.GetTemplatePropertyLOVList, oParameters));
                // All four statements run in one call, and each result is named by its dictionary
                // key.
                oDataResponse = oDBManager.GetData(oSQLs);

                #endregion Get Template details
                 
                moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ProcessStatus.SUCCESS;
            }
            catch (System.Exception Ex)
            {
                // As in the list method, the failure becomes an ERROR message and the response
                // built at the top of the method is returned.
                oMessageParameters = new List<string>();
                oMessageParameters.Add(Ex.Message);
                moBaton.Messages.Add(
                    Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.MASTER, Wrench_Shared.CEnumerator.MasterMessages.MSG_EXCEPTION, oMessageParameters, (int)Wrench_Shared.CEnumerator.SeverityLevels.ERROR));
            }
            finally
            {
                cDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.EXIT);
                cDiag = null;
                oParameters = null;
                oMessageParameters = null;
            }
            return oDataResponse;
        }

        #endregion Template Master

    }
}
