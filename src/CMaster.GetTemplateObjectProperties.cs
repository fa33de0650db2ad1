using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;


namespace PelvaNix
{
    public partial class CMaster
    {
        #region Initialization
        #endregion

        #region Existing Template Properties

        /// <summary>
        /// get the template properties
        /// </summary>
        public DataResponse GetTemplateObjectProperties(DataRequest oDataRequest)
        {
            CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = new CDBManager(ref moBaton);
            CSecurity moSecurity = new CSecurity(ref moBaton);
            CUtility moUtility = new CUtility(ref moBaton);
            DataResponse oDataResponse = new DataResponse();
            CTools moTools = new CTools(ref moBaton);
            Dictionary<string, string> oSQLs = null;
            List<string> lstParameters = null;

            List<string> oArrayList = null;
            List<int> lstObjectId = null;
            string mcSQLCondition = String.Empty;
            int tempCategoryId = -1;
            int propertyType = -1;

            try
            {
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Break);

                //initialize the manager references
                moDBManager = new CDBManager(ref moBaton);

                //check for object type and template category
                if (oDataRequest.objectProperties != null && oDataRequest.objectProperties.Count > 0)
                {
                    //loop through the object properties and check for template category
                    for (int i = 0; i < oDataRequest.objectProperties.Count; i++)
                    {
                        //check if the object property is template category
                        if (oDataRequest.objectProperties[i].PROPERTY is string && (oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "TEMPLATE_CATEGORY_ID")
                        {
                            //take the template category id if a value is given
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                tempCategoryId = Convert.ToInt32((oDataRequest.objectProperties[i].PROPERTY_VALUE));

                            }//if (Convert.ToString(objectProperties[i].PROPERTY_VALUE).Length > 0)


                        }//if (objectProperties[i].PROPERTY is string && (objectProperties[i].PROPERTY).ToUpper() == "TEMPLATE_CATEGORY_ID")

                        //check if the object property is object type
                        if (oDataRequest.objectProperties[i].PROPERTY is string && (oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "OBJECT_TYPE")
                        {
                            if (oDataRequest.objectProperties[i].PROPERTY_VALUE is long || oDataRequest.objectProperties[i].PROPERTY_VALUE is int)
                            {
                                lstObjectId = new List<int>();
                                lstObjectId.Add((int)oDataRequest.objectProperties[i].PROPERTY_VALUE);
                            }
                            else if (oDataRequest.objectProperties[i].PROPERTY_VALUE is List<int>)
                            {
                                lstObjectId = new List<int>();
                                lstObjectId = oDataRequest.objectProperties[i].PROPERTY_VALUE;
                            }
                            else if (oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<long>>() is List<long>)
                            {
                                lstObjectId = new List<int>();
                                lstObjectId.AddRange(oDataRequest.objectProperties[i].PROPERTY_VALUE.ToObject<List<int>>());
                            }
                        }

                        //check if the object property is property type
                        if (oDataRequest.objectProperties[i].PROPERTY is string && (oDataRequest.objectProperties[i].PROPERTY).ToUpper() == "PROPERTY_TYPE")
                        {
                            //take the property type if a value is given
                            if (Convert.ToString(oDataRequest.objectProperties[i].PROPERTY_VALUE).Length > 0)
                            {
                                propertyType = Convert.ToInt32((oDataRequest.objectProperties[i].PROPERTY_VALUE));

                            }//if (Convert.ToString(objectProperties[i].PROPERTY_VALUE).Length > 0)

                        }//if (objectProperties[i].PROPERTY is string && (objectProperties[i].PROPERTY).ToUpper() == "PROPERTY_TYPE")

                    }//for (int i = 0; i < objectProperties.Count; i++)

                }//if (objectProperties != null && objectProperties.Count > 0) 




                //check any filter criteria does exists
                moUtility = new CUtility(ref moBaton);
                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    mcSQLCondition = moUtility.MakeFilterCondition(oDataRequest.filterCriteria);
                    if (mcSQLCondition.Length > 0) //condition does exists
                    {
                        //make a sql condition
                        mcSQLCondition = " AND " + "( " + mcSQLCondition + " )";
                    }//if (mcSQLCondition.Length > 0)

                }//if (filterCriteria != null && filterCriteria.Count > 0)


                //add object type condition if any
                if (lstObjectId != null && lstObjectId.Count > 0)
                {
                    mcSQLCondition = mcSQLCondition + " AND " + "OBJECT_TYPE_ID IN" + "(" + string.Join(",", lstObjectId.ToArray()) + ")";
                }

                //add property type condition if any
                if (propertyType != -1)
                {
                    mcSQLCondition = mcSQLCondition + " AND " + "PROPERTY_TYPE = " + Convert.ToString(propertyType);
                }

                oSQLs = new Dictionary<string, string>();

                oArrayList = new List<string>();
                oArrayList.Add(tempCategoryId.ToString());
                oArrayList.Add(moTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                oArrayList.Add(mcSQLCondition);
                oSQLs.Add("TEMPLATE_OBJECT_PROPERTIES", CSQLManager.GetSQL(CEnumerator.Modules.Tenant, 154, oArrayList));

                // get the data from the manager
                // call to database utitlity class
                oDataResponse.DataList = moDBManager.GetData(oSQLs).DataList;

                moBaton.Messages.ProcessStatus = 1;
            }//try
            catch (Exception exc)
            {
                //create error messages            
                oArrayList = new List<string>();
                oArrayList.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Tenant, 1, oArrayList, 1),
                    "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                //dispose the object creation unused variables
                moDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Continue);
                // Dispose all the used up variables


                moDiagnostics = null;
                moDBManager = null;
                oArrayList = null;
                lstParameters = null;
                moUtility = null;
            }//finally

            //return the data response back to the calling objects
            return oDataResponse;
        }//GetTemplateObjectProperties()
        #endregion
    }
}
