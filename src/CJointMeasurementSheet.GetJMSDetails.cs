/*
 * Reads one or more Joint Measurement Sheets and fills the response with up to four named result
 * sets: header details, attachments, items and references. GetJMSDetails takes the sheet ids and
 * an optional section list from the request's property pairs. It stops if any id has a rejection
 * logged or fails the read-permission check. It then builds one SQL text per requested section,
 * all sharing one WHERE fragment that limits rows to those ids plus any caller filter, and runs
 * them together in a single database call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using Wrench_DataContract.JointMeasurementSheet;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    /// <summary>
    /// This methods of this class are used to manage the  Joint Measurement Sheet (JMS) DataEntities.(i.e. JMSDetails)
    /// </summary>
    public partial class CJointMeasurementSheet
    {
        #region Public Methods



        /// <summary>
        /// This method gets all the list of JMS which matches the input criteria and their details and any attachments
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <param name="oDataResponse"></param>
        /// <returns></returns>
        public ReturnCode GetJMSDetails(DataRequest oDataRequest, ref DataResponse oDataResponse)
        {
            List<string> loMessageParm = null;
            List<string> loSQLParm = null;
            List<int> loJMSIds = null;
            Dictionary<string, string> loSQLCollection = null;
            DataSet loDataset = null;
            string lsJoin = string.Empty;
            List<int> loJMSProperties = null;

            // Starts as a failure code and becomes SuccessCompleted only after the final data
            // fetch, so every early return, denied permission, logged rejection and caught
            // exception reports FailedToGetAnyData.
            ReturnCode loReturn = ReturnCode.FailedToGetAnyData;
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            // Entry is logged before the try block; the matching Exit is logged in finally, which
            // also runs for the early returns inside try.
            loDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
            CDBManager loDB = new CDBManager(ref moBaton);
            CUtility loUtility = new CUtility(ref moBaton);
            CTools loTools = new CTools(ref moBaton);
            try
            {

                //---------------------------------------------------------------------------                
                if (oDataRequest == null)
                {
                    // A missing request is reported through the baton's message list rather than
                    // an exception, and finally still records the failure status.
                    CMsgManager.AddMessage(ref moBaton, Modules.JOINTMEASUREMENTSHEET,
                       (int)Messages.MessageType.DATA_NOT_PROVIDED);
                    return loReturn;
                }
                //---------------------------------------------------------------------------                
                for (int liLoopInd = 0; liLoopInd < oDataRequest.objectProperties.Count; liLoopInd++)
                {

                    if (((oDataRequest.objectProperties[liLoopInd].PROPERTY is string &&
                            oDataRequest.objectProperties[liLoopInd].PROPERTY.ToUpper() == "JMS_ID")) &&
                         (oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE is Int64 ||
                          oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE is Int32))
                    {
                        // A single numeric id becomes a one-element list, e.g. JMS_ID = 12 gives
                        // [12].
                        loJMSIds = new List<int>();
                        loJMSIds.Add((int)oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE);
                    }
                    else if (((oDataRequest.objectProperties[liLoopInd].PROPERTY is string &&
                            oDataRequest.objectProperties[liLoopInd].PROPERTY.ToUpper() == "JMS_ID")) &&
                             (oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE is List<int>))
                    {
                        // The request's own list object is kept, not copied, so the id list read
                        // below is that same list.
                        loJMSIds = new List<int>();
                        loJMSIds = (List<int>)oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE;
                    }
                    else if (((oDataRequest.objectProperties[liLoopInd].PROPERTY is string &&
                            oDataRequest.objectProperties[liLoopInd].PROPERTY.ToUpper() == "JMS_ID")) &&
                             (oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE.ToObject<List<long>>() is List<long>))
                    {
                        // Fallback for other value shapes: the value is converted with ToObject
                        // and, when that yields a list, its items are copied in as ints.
                        loJMSIds = new List<int>();
                        loJMSIds.AddRange((List<int>)oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE.ToObject<List<int>>());
                    }

                    // JMS_PROPERTIES is parsed with the same three shapes; it picks which result
                    // sets are built further down, and leaving it out builds all of them.
                    if (((oDataRequest.objectProperties[liLoopInd].PROPERTY is string &&
                            oDataRequest.objectProperties[liLoopInd].PROPERTY.ToUpper() == "JMS_PROPERTIES")) &&
                        (oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE is Int64 ||
                         oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE is Int32))
                    {
                        loJMSProperties = new List<int>();
                        loJMSProperties.Add((int)oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE);
                    }
                    else if (((oDataRequest.objectProperties[liLoopInd].PROPERTY is string &&
                             oDataRequest.objectProperties[liLoopInd].PROPERTY.ToUpper() == "JMS_PROPERTIES")) &&
                            (oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE is List<int>))
                    {
                        loJMSProperties = new List<int>();
                        loJMSProperties = (List<int>)oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE;
                    }
                    else if (((oDataRequest.objectProperties[liLoopInd].PROPERTY is string &&
                            oDataRequest.objectProperties[liLoopInd].PROPERTY.ToUpper() == "JMS_PROPERTIES")) &&
                             (oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE.ToObject<List<long>>() is List<long>))
                    {
                        loJMSProperties = new List<int>();
                        loJMSProperties.AddRange((List<int>)oDataRequest.objectProperties[liLoopInd].PROPERTY_VALUE.ToObject<List<int>>());
                    }
                }

                // Without at least one id nothing is queried; an empty list from the caller is
                // handled the same way as a missing one.
                if (loJMSIds == null || loJMSIds.Count == 0)
                {
                    CMsgManager.AddMessage(ref moBaton, Modules.JOINTMEASUREMENTSHEET,
                       (int)Messages.MessageType.DATA_NOT_PROVIDED);
                    return loReturn;
                }

                // Getting Row Count based on JMS_ID
                foreach (int liRejectJMSId in loJMSIds)
                {
                    // Each id gets a fresh parameter set that matches JMS_ID and the REJECTED
                    // operation type. One matching row in JMS_OPERATION_LOG for any id stops the
                    // whole request, so ids [4, 8] with only 8 rejected still return nothing.
                    loDataset = new DataSet();
                    CSQLManager.MakeParm(ref loDataset, "JMS_ID", DBManager.DataTypes.Integer, liRejectJMSId.ToString(), DBManager.DBOperators.Equal);
                    CSQLManager.MakeParm(ref loDataset, "OPERATION_TYPE", DBManager.DataTypes.Integer, ((int)OperationType.REJECTED).ToString(), DBManager.DBOperators.Equal);

                    if (loDB.GetRowCount("JMS_OPERATION_LOG", "JMS_ID", loDataset) > 0)
                    {
                        CMsgManager.AddMessage(ref moBaton, Modules.JOINTMEASUREMENTSHEET,
                            (int)Messages.MessageType.JOINTMEASUREMENTSHEET_HAS_BEEN_REJECTED);
                        return loReturn;
                    }
                }

                // Read permission is checked per id after the rejection scan; the first id not
                // GRANTED ends the call with the failure code, and no message is added here.
                CSecurity loCSecurity = new CSecurity(ref moBaton);
                foreach (int liJMSId in loJMSIds)
                {
                    if (loCSecurity.CheckSecurity<JointMeasurementSheet.Security>(
                                                                        Objects.JOINTMEASUREMENTSHEET, liJMSId,
                                                                        JointMeasurementSheet.Security.CAN_READ_JOINTMEASUREMENTSHEET,
                                                                        moBaton.msLoginName) != SecurityAccess.GRANTED)
                    {
                        return loReturn;
                    }
                }


                if (oDataRequest.filterCriteria != null && oDataRequest.filterCriteria.Count > 0)
                {
                    // Caller filter criteria become a condition wrapped in parentheses after AND,
                    // so OR terms inside it cannot widen the id restriction that is added next.
                    lsJoin = loUtility.MakeFilterCondition(oDataRequest.filterCriteria);

                    if (lsJoin.Length > 0)
                    {
                        lsJoin = " AND " + "( " + lsJoin + " )";
                    }
                }

                // The id restriction goes in front of the filter: ids [5, 9] with filter X give
                // "AND JH.JMS_ID IN(5,9)  AND ( X )". This single fragment is the first SQL
                // parameter for every section below.
                lsJoin = "AND JH.JMS_ID IN(" + string.Join<int>(",", loJMSIds.ToArray()) + ") " + lsJoin;


                loSQLCollection = new Dictionary<string, string>();
                // Each section is keyed by the name its result set is returned under; a null
                // section list builds all four, otherwise only those whose AttachmentType value is
                // listed.
                if (loJMSProperties == null || loJMSProperties.Contains((int)AttachmentType.JMS))
                {
                    loSQLParm = new List<string>();
                    loSQLParm.Add(lsJoin);
                    // The language-specific DESCRIPTION field name is passed as a second
                    // parameter, and only the details query gets it.
                    loSQLParm.Add(loTools.GetLanguageSpecificField("DESCRIPTION"));


                    loSQLCollection.Add("JMS_DETAILS",
                                        CSQLManager.GetSQL(Modules.JOINTMEASUREMENTSHEET,
                                                           (int)JointMeasurementSheet.SQL.GET_JMS,
                                                           loSQLParm));
                }

                if (loJMSProperties == null || loJMSProperties.Contains((int)AttachmentType.JMS_ATTACHMENTS))
                {
                    loSQLParm = new List<string>();
                    loSQLParm.Add(lsJoin);
                    loSQLCollection.Add("JMS_ATTACHMENTS",
                                    CSQLManager.GetSQL(Modules.JOINTMEASUREMENTSHEET,
                                                        (int)JointMeasurementSheet.SQL.GET_JMS_ATTACHMENT,
                                                        loSQLParm));
                }

                if (loJMSProperties == null || loJMSProperties.Contains((int)AttachmentType.JMS_ITEMS))
                {

                    if (oDataRequest.filterProperties != null && oDataRequest.filterProperties.Count > 0)
                    {
                        string.Join(",", oDataRequest.filterProperties.ToArray());
                    }
                    loSQLParm = new List<string>();
                    loSQLParm.Add(lsJoin);

                    loSQLCollection.Add("JMS_ITEMS",
                                        CSQLManager.GetSQL(Modules.JOINTMEASUREMENTSHEET,
                                                            (int)JointMeasurementSheet.SQL.GET_JMS_ITEMS,
                                                            loSQLParm));
                }

                if (loJMSProperties == null || loJMSProperties.Contains((int)AttachmentType.JMS_REFERENCE))
                {
                    loSQLParm = new List<string>();
                    loSQLParm.Add(lsJoin.ToString());

                    loSQLCollection.Add("JMS_REFERENCE",
                                        CSQLManager.GetSQL(Modules.JOINTMEASUREMENTSHEET,
                                                           (int)JointMeasurementSheet.SQL.GET_JMS_REFERENCE,
                                                           loSQLParm));
                }

                // All collected SQL texts run in one GetData call, whose DataList replaces the
                // response's list; if the section list matched none of the four types, an empty
                // collection is passed.
                oDataResponse.DataList = loDB.GetData(loSQLCollection).DataList;
                loReturn = ReturnCode.SuccessCompleted;
            }

            catch (Exception ex)
            {
                // The exception text becomes a message parameter, and loReturn keeps its failure
                // value, so the method returns that code instead of rethrowing.
                loMessageParm = new List<string>();
                loMessageParm.Add(ex.Message);
                CMsgManager.AddMessage(ref moBaton, Modules.JOINTMEASUREMENTSHEET,
                    (int)Messages.MessageType.ERROR_OCCURRED, loMessageParm);
            }
            finally
            {

                // Runs on every return, including the early ones inside try, so the baton's
                // process status matches the value this method returns.
                moBaton.Messages.ProcessStatus = (int)loReturn;
                loDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                loDiag = null;
                loDB = null;
                loMessageParm = null;
                loSQLParm = null;
                loSQLCollection = null;
                loUtility = null;
            }
            return loReturn;
        }



        #endregion
    }

}
