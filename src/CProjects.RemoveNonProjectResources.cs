/*
 * Checks which logins may stay on a project, removes the rest, gates time recording on resource
 * bookings, and stamps archive fields on an order. All problems go to moBaton.Messages, and each
 * method wraps its work in CDiagnostics start and end calls. IsProjectResource checks a list of
 * logins against the order's ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING setting.
 * RemoveNonProjectResources runs that check on three login sources of the project and queues one
 * delete per source that fails. The queued deletes go to the database in a single ExecuteSQL call.
 * Every method turns an exception into an unhandled-exception message and returns its failure
 * value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Contains all Project Business object methods. It provides methods to add, update, get and delete projects.
    /// </summary>
    public partial class CProjects
    {
        /// <summary>
        /// Returns true when every login may stay on the project, or when the order's setting does
        /// not restrict recipients to order resources. It returns false after adding one message on
        /// each false path, and RemoveNonProjectResources depends on that when it drops the last
        /// message.
        /// </summary>
        public bool IsProjectResource(List<string> sLoginName, int iProjectId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            DataSet oDataSet = null;
            DataSet oDataSetResource = null;
            string sSQL = string.Empty;
            string sResourceLogin = string.Empty;
            List<string> sMessageParm = null;
            List<string> sDeleteSQL = null;
            List<string> sValidLoginName = null;
            bool isProjectResource = false;

            int iResourcesSettings = -1;

            CUtility oUtility = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // A non-positive project id, a null list or an empty list is rejected before any
                // database access.
                if (iProjectId < 1 || sLoginName == null || sLoginName.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMsgEnum.CMessageConstants.INVALID_PARM, null, 1));
                    return isProjectResource;
                }

                oDBManager = new CDBManager(ref moBaton);
                oDataSet = new DataSet();

                CSQLManager.MakeParm(ref oDataSet, CProjectsEnum.ProjectTable.ORDER_ID.ToString(), CEnumerator.DBManager.DataTypes.IntType, iProjectId.ToString(), CEnumerator.DBManager.DBOperators.equals);

                // Only a FAILED read stops here. When the setting does not equal the restricted
                // value, the loop below is skipped and the method returns true.
                if (oDBManager.GetFieldValue(CProjectsEnum.TableName.ORDER_SETTINGS.ToString(), CProjectsEnum.OrderSettingsTableAndAliases.ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.ToString(), ref iResourcesSettings, oDataSet) == CEnumerator.ReturnCode.FAILED)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMsgEnum.CMessageConstants.ORDER_RESOURCE_SETTINGS_NOT_SET, null, 1));
                    return isProjectResource;
                }

                oUtility = new CUtility(ref moBaton);
                sDeleteSQL = new List<string>();
                sValidLoginName = new List<string>();

                // Duplicate logins are removed first. The IN list and sValidLoginName then hold
                // each login once, which keeps the count comparison below meaningful.
                sLoginName = sLoginName.Distinct().ToList();

                // GetHashCode on an int-based enum returns its numeric value, so the setting is
                // compared as a plain number.
                if (iResourcesSettings == CProjectsEnum.AllowOnlyOrderResAsRecpOnDocSharing.ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING.GetHashCode())
                {
                    for (int i = 0; i < sLoginName.Count; i++)
                    {
                        // Logins that pass IsValidUser are gathered into sValidLoginName and into
                        // a comma list, each wrapped in the marker text. For example, logins a and
                        // b give marker+a+marker,marker+b+marker.
                        if (oUtility.IsValidUser(sLoginName[i]))
                        {
                            sValidLoginName.Add(sLoginName[i]);
                            if (sResourceLogin.Length == 0)
                            {
                                sResourceLogin = "N*_ZENDAVO_SINGLE_QUOTES_*" + sLoginName[i] + "*_ZENDAVO_SINGLE_QUOTES_*";
                            }
                            else
                            {
                                sResourceLogin = sResourceLogin + "," + "N*_ZENDAVO_SINGLE_QUOTES_*" + sLoginName[i] + "*_ZENDAVO_SINGLE_QUOTES_*";
                            }
                        }
                        else
                        {
                            // Drops the latest message before this login is looked up in the
                            // database. With an empty message list the index is -1, which throws,
                            // and the catch then reports an unhandled exception.
                            moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                            sMessageParm = new List<string>();
                            sMessageParm.Add("N*_ZENDAVO_SINGLE_QUOTES_*" + sLoginName[i] + "*_ZENDAVO_SINGLE_QUOTES_*");
                            sMessageParm.Add(iProjectId.ToString());

                            // The query takes the wrapped login and the project id. Any returned
                            // row lets the loop go on to the next login, and no row ends the whole
                            // check with false.
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTS, (int)CProjectsEnum.ProjectsSQL.GET_NON_VALID_ORDER_RES_AS_RECP_ON_DOC_SHARING, sMessageParm);
                            oDataSetResource = new DataSet();
                            oDataSetResource = oDBManager.GetData(sSQL, false);
                            if (oDataSetResource == null || oDataSetResource.Tables.Count < 1 || oDataSetResource.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CProjectsEnum.ProjectMsg.NON_VALID_ORDER_RES_AS_RECP_ON_DOC_SHARING, null, 1));
                                return isProjectResource;
                            }
                        }
                    }
                    // This part runs only when at least one login passed IsValidUser. If every
                    // login failed it, the method reaches true through the per-login queries
                    // alone.
                    if (sResourceLogin.Length > 0)
                    {
                        sDeleteSQL = new List<string>();
                        sDeleteSQL.Add(sResourceLogin);
                        sDeleteSQL.Add(iProjectId.ToString());

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CProjectsEnum.ProjectsSQL.REMOVE_ORDER_RESOURCE_WITH_LOGIN_FIELD_CHECK, sDeleteSQL);
                        oDataSetResource = new DataSet();
                        oDataSetResource = oDBManager.GetData(sSQL, false);
                        // The first cell of the result is compared as text with the number of
                        // valid logins. For example, with 3 valid logins the query must return 3,
                        // and any other value fails the check.
                        if (oDataSetResource.Tables[0].Rows[0][0].ToString() != sValidLoginName.Count.ToString())
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CProjectsEnum.ProjectMsg.NON_VALID_ORDER_RES_AS_RECP_ON_DOC_SHARING, null, 1));
                            return isProjectResource;
                        }
                    }


                }

                // Reached by every path that did not return early, including the unrestricted
                // setting.
                isProjectResource = true;
            }
            catch (Exception ex)
            {
                List<string> sError = new List<string>();
                sError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMsgEnum.CMessageConstants.UNHANDLED_EXCEPTION, sError, 1));
            }
            finally
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                sMessageParm = null;
                sDeleteSQL = null;
            }
            return isProjectResource;
        }

        /// <summary>
        /// Checks three login sources of the project, in this order: order resources, document
        /// recipients and order access. Each source that fails IsProjectResource adds one delete
        /// statement, and all the statements then run together.
        /// </summary>
        public CEnumerator.ReturnCode RemoveNonProjectResources(int iProjectId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.FAILED;
            string sSQL = string.Empty;
            List<string> sParm = null;
            List<string> sSQLList = null;

            DataSet oDataSetResource = null;
            DataSet oDataSetSampleViewProject = null;
            DataSet oDataSetSampleViewJobOrder = null;

            List<string> sResource = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // A non-positive id is rejected with a message and FAILED before any query.
                if (iProjectId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMsgEnum.CMessageConstants.INVALID_PARM, null, 1));
                    return iReturn;
                }

                oDBManager = new CDBManager(ref moBaton);
                sSQLList = new List<string>();
                sParm = new List<string>();


                sParm.Add(iProjectId.ToString());

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CProjectsEnum.ProjectsSQL.REMOVE_NON_ORDER_RESOURCE_WITH_LOGIN_FIELD_CHECK, sParm);
                // FilterFields limits the query to the LOGIN_NAME column, and the loop below reads
                // one login from each row.
                sSQL = CSQLManager.FilterFields(sSQL, CProjectsEnum.OrderResourceTableAndAliases.LOGIN_NAME.ToString());

                oDataSetResource = new DataSet();
                oDataSetResource = oDBManager.GetData(sSQL, false);
                if (oDataSetResource != null && oDataSetResource.Tables.Count > 0 && oDataSetResource.Tables[0].Rows.Count > 0)
                {
                    sResource = new List<string>();
                    for (int i = 0; i < oDataSetResource.Tables[0].Rows.Count; i++)
                    {
                        sResource.Add(oDataSetResource.Tables[0].Rows[i][CProjectsEnum.OrderResourceTableAndAliases.LOGIN_NAME.ToString()].ToString());
                    }

                    // When the check fails, the message IsProjectResource added is removed, so a
                    // delete, not an error, is the result. The delete is given only the project
                    // id.
                    if (sResource != null && sResource.Count > 0 && iProjectId > 0 && !IsProjectResource(sResource, iProjectId))
                    {
                        // IsProjectResource adds a message on every false path, so this Remove
                        // takes off that message and no other.
                        moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                        sParm = new List<string>();
                        sParm.Add(iProjectId.ToString());
                        sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CProjectsEnum.ProjectsSQL.DEL_ORDER_RESOURCE_WITH_LOGIN, sParm));
                    }
                }


                // The second source reads document recipient logins with the same pattern and
                // queues its own delete.
                sParm = new List<string>();
                sParm.Add(iProjectId.ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CProjectsEnum.ProjectsSQL.REMOVE_NON_DOCUMENT_RECIPIENT_WITH_LOGIN_FIELD_CHECK, sParm);
                sSQL = CSQLManager.FilterFields(sSQL, CProjectsEnum.DocumentRecipientTableAndAliases.LOGIN_NAME.ToString());

                oDataSetSampleViewProject = new DataSet();
                oDataSetSampleViewProject = oDBManager.GetData(sSQL, false);
                if (oDataSetSampleViewProject != null && oDataSetSampleViewProject.Tables.Count > 0 && oDataSetSampleViewProject.Tables[0].Rows.Count > 0)
                {
                    sResource = new List<string>();
                    for (int i = 0; i < oDataSetSampleViewProject.Tables[0].Rows.Count; i++)
                    {
                        // Rows here are read through the order-resource LOGIN_NAME name, not the
                        // document-recipient one used in the filter above.
                        sResource.Add(oDataSetSampleViewProject.Tables[0].Rows[i][CProjectsEnum.OrderResourceTableAndAliases.LOGIN_NAME.ToString()].ToString());
                    }

                    if (sResource != null && sResource.Count > 0 && iProjectId > 0 && !IsProjectResource(sResource, iProjectId))
                    {
                        moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                        sParm = new List<string>();
                        sParm.Add(iProjectId.ToString());
                        sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CProjectsEnum.ProjectsSQL.DEL_ORDER_DOCUMENT_RECIPIENT_WITH_LOGIN, sParm));
                    }
                }


                sParm = new List<string>();
                // This source takes a ready-made filter fragment instead of bare ids. For example,
                // project 5 gives " AND OBJECT_ID = 5 AND OBJECT_TYPE =" followed by the PROJECT
                // type value.
                sParm.Add(" AND OBJECT_ID = " + iProjectId.ToString() + " AND OBJECT_TYPE =" + CProjectsEnum.ObjectType.PROJECT.GetHashCode());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.ACCESS, (int)CProjectsEnum.ProjectsSQL.REMOVE_NON_ORDER_ACCESS_WITH_LOGIN_FIELD_CHECK, sParm);
                sSQL = CSQLManager.FilterFields(sSQL, CProjectsEnum.OrderAccessTableAndAliases.LOGIN_NAME.ToString());

                oDataSetSampleViewJobOrder = new DataSet();
                oDataSetSampleViewJobOrder = oDBManager.GetData(sSQL, false);
                if (oDataSetSampleViewJobOrder != null && oDataSetSampleViewJobOrder.Tables.Count > 0 && oDataSetSampleViewJobOrder.Tables[0].Rows.Count > 0)
                {
                    sResource = new List<string>();
                    for (int i = 0; i < oDataSetSampleViewJobOrder.Tables[0].Rows.Count; i++)
                    {
                        sResource.Add(oDataSetSampleViewJobOrder.Tables[0].Rows[i][CProjectsEnum.OrderResourceTableAndAliases.LOGIN_NAME.ToString()].ToString());
                    }

                    if (sResource != null && sResource.Count > 0 && iProjectId > 0 && !IsProjectResource(sResource, iProjectId))
                    {
                        moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                        sParm = new List<string>();
                        sParm.Add(iProjectId.ToString());
                        // The access delete also receives the object type, unlike the other two
                        // deletes.
                        sParm.Add(CProjectsEnum.ObjectType.PROJECT.GetHashCode().ToString());
                        sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACCESS, (int)CProjectsEnum.ProjectsSQL.DEL_ORDER_ACCESS_WITH_LOGIN, sParm));
                    }
                }


                // With no failing source the list stays empty, nothing is executed, and the method
                // still returns SUCCESS.
                if (sSQLList != null && sSQLList.Count > 0)
                {
                    // Any result other than SUCCESS from the batch leaves iReturn as FAILED, with
                    // no message added here.
                    if (oDBManager.ExecuteSQL(sSQLList) != CEnumerator.ReturnCode.SUCCESS)
                        return iReturn;
                }

                iReturn = CEnumerator.ReturnCode.SUCCESS;

            }
            catch (Exception ex)
            {
                List<string> sError = new List<string>();
                sError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMsgEnum.CMessageConstants.UNHANDLED_EXCEPTION, sError, 1));
            }
            finally
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                sParm = null;

                oDataSetResource = null;
                oDataSetSampleViewProject = null;
                oDataSetSampleViewJobOrder = null;
                sResource = null;

            }
            return iReturn;
        }

        /// <summary>
        /// Allows time recording on a date when the order does not require bookings, or when a
        /// matching booking exists for the requested mode. In every other case it adds a
        /// not-available message and returns FAILED.
        /// </summary>
        public CEnumerator.ReturnCode IsResourceBookingAvailable(CEnumerator.Project.TimeBookingMode eTimeBookingMode, string sResource, DateTime dtTlDate, int iOrderId, int iActvityID, string sDiscipline, int iGroupCode, int iTaskId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.FAILED;
            int iOriginID = -1;
            List<string> sParm = null;
            List<string> sSQLList = null;
            DataSet oDataSet = null;
            int iResourceBookingId = 0;
            string sTlDate = string.Empty;
            DataSet oDataSetTimeRecording = null;
            int iMandatory = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDBManager = new CDBManager(ref moBaton);
                oDataSetTimeRecording = new DataSet();
                sSQLList = new List<string>();
                sParm = new List<string>();
                sParm.Add(iOrderId.ToString());
                // Reads only the BLOCK_TIMESHEET_WITHOUT_RES_BOOKING setting of the order.
                sSQLList.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CProjectsEnum.ProjectsSQL.GET_ORDER_SETTINGS, sParm), CProjectsEnum.OrderSettingsTableAndAliases.BLOCK_TIMESHEET_WITHOUT_RES_BOOKING.ToString()));
                oDataSetTimeRecording = oDBManager.GetData(sSQLList, false);

                if (oDataSetTimeRecording != null && oDataSetTimeRecording.Tables.Count > 0 && oDataSetTimeRecording.Tables[0].Rows.Count > 0)
                {
                    // If no settings row comes back or the value is not numeric, iMandatory keeps
                    // 0 and is compared as 0.
                    int.TryParse(oDataSetTimeRecording.Tables[0].Rows[0][CProjectsEnum.OrderSettingsTableAndAliases.BLOCK_TIMESHEET_WITHOUT_RES_BOOKING.ToString()].ToString(), out iMandatory);
                }


                // Any setting other than the blocking value returns SUCCESS at once, so no booking
                // queries run.
                if (iMandatory != CProjectsEnum.TlRestrictMode.BLOCK_TIMESHEET_WITHOUT_RES_BOOKING.GetHashCode())
                {
                    return CEnumerator.ReturnCode.SUCCESS;
                }

                // The invariant culture keeps the date text in the "yyyy/MM/dd HH:mm" pattern
                // whatever the server culture is, so the SQL parameter is always formed the same
                // way.
                sTlDate = dtTlDate.ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);


                // An order id and activity id of 1 or more and a non-empty discipline are all
                // required. Without them the booking queries are skipped and the method falls
                // through to the not-available message.
                if (iOrderId > 0 && iActvityID > 0 && sDiscipline!=null && sDiscipline.Length > 0)
                {

                    CSQLManager.MakeParm(ref oDataSet, CProjectsEnum.DisciplineTable.DISPLN_CODE.ToString(), CEnumerator.DBManager.DataTypes.StringType, sDiscipline, CEnumerator.DBManager.DBOperators.equals);

                    // A FAILED discipline lookup only adds a message. The booking query below
                    // still runs.
                    if (oDBManager.GetFieldValue(CProjectsEnum.TableName.DISCIPLINE_MSTR.ToString(), CProjectsEnum.DisciplineTable.ORIGIN_ID.ToString(), ref iOriginID, oDataSet) == CEnumerator.ReturnCode.FAILED)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RESOURCEBOOKING, CMsgEnum.CMessageConstants.VALID_DISCIPLINE_CODE_NOT_FOUND, null, 1));
                    }

                    oDataSet = new DataSet();
                    sParm = new List<string>();
                    DataSet oDataSetResourceBooking = new DataSet();
                    // The parameter order is order id, resource, discipline, activity id, then the
                    // formatted date. Both booking queries receive this same list.
                    sParm.Add(iOrderId.ToString());
                    sParm.Add(sResource);
                    sParm.Add(sDiscipline);
                    sParm.Add(iActvityID.ToString());
                    sParm.Add(sTlDate);

                    // Managed mode looks for a resource booking id, and Anonymous mode looks for a
                    // group booking id. Any other mode runs no query.
                    if (eTimeBookingMode == CEnumerator.Project.TimeBookingMode.Managed)
                    {
                        oDataSetResourceBooking = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCEBOOKING, (int)CProjectsEnum.ProjectsSQL.CHECK_TL_POSSIBLE_MANAGED, sParm), false);

                        if (oDataSetResourceBooking != null && oDataSetResourceBooking.Tables.Count > 0 && oDataSetResourceBooking.Tables[0].Rows.Count > 0)
                        {
                            // A missing or non-numeric id leaves iResourceBookingId at 0, which
                            // does not count as a booking.
                            int.TryParse(oDataSetResourceBooking.Tables[0].Rows[0][CProjectsEnum.ResourceBookingTableAndAliases.ORDER_RESOURCE_BOOKING_ID.ToString()].ToString(), out iResourceBookingId);

                            if (iResourceBookingId > 0)
                                return CEnumerator.ReturnCode.SUCCESS;
                        }

                    }

                    else if (eTimeBookingMode == CEnumerator.Project.TimeBookingMode.Anonymous)
                    {
                        oDataSetResourceBooking = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.RESOURCEBOOKING, (int)CProjectsEnum.ProjectsSQL.CHECK_TL_POSSIBLE_ANONYMOUS, sParm), false);
                        if (oDataSetResourceBooking != null && oDataSetResourceBooking.Tables.Count > 0 && oDataSetResourceBooking.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDataSetResourceBooking.Tables[0].Rows[0][CProjectsEnum.ResourceBookingTableAndAliases.ORDER_GROUP_BOOKING_ID.ToString()].ToString(), out iResourceBookingId);

                            if (iResourceBookingId > 0)
                                return CEnumerator.ReturnCode.SUCCESS;
                        }
                    }

                }
                // Reached on every path that found no booking, including invalid input. iReturn is
                // still FAILED here.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMsgEnum.CMessageConstants.RESOURCE_BOOKING_NOT_AVAILABLE, null, 1));
            }
            catch (Exception ex)
            {
                List<string> sError = new List<string>();
                sError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMsgEnum.CMessageConstants.UNHANDLED_EXCEPTION, sError, 1));
            }
            finally
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                sParm = null;
                sSQLList = null;
                oDataSet = null;
                oDataSetTimeRecording = null;
            }
            return iReturn;
        }


        /// <summary>
        /// Stamps the order's LAST_ARCHIVED_BY with the current user id and LAST_ARCHIVED_ON with
        /// the current date at day accuracy. The order id is not checked first.
        /// </summary>
        public CEnumerator.ReturnCode ArchiveProject(int iOrderId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.FAILED;

            List<string> sParms = null;

            DataSet oDataSet = null;
            string sSQL = string.Empty;
            List<string> sUpdateSQL = null;

            string sDataSetSetStatement = string.Empty;
            CTools oTools = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                sParms = new List<string>();
                sUpdateSQL = new List<string>();
                sDataSetSetStatement = string.Empty;
                oDataSet = new DataSet();

                CSQLManager.MakeParm(ref oDataSet, CProjectsEnum.ProjectArchiveTable.LAST_ARCHIVED_BY.ToString(), CEnumerator.DBManager.DataTypes.IntType, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.equals);
                CSQLManager.MakeParm(ref oDataSet, CProjectsEnum.ProjectArchiveTable.LAST_ARCHIVED_ON.ToString(), CEnumerator.DBManager.DataTypes.DateTimeType, oTools.GetDate(CEnumerator.TimeAccuracy.Day, true), CEnumerator.DBManager.DBOperators.equals);

                // The SET clause is built from the two parameter rows, using the client time zone
                // for the date value.
                sDataSetSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSet);
                // An empty SET clause returns FAILED without adding a message.
                if (sDataSetSetStatement.Length == 0)
                {
                    return iReturn;
                }

                sParms = new List<string>();
                sParms.Add(sDataSetSetStatement);
                sParms.Add(iOrderId.ToString());

                // The SQL receives the SET clause as its first argument and the order id as its
                // second.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, (int)CProjectsEnum.ProjectsSQL.UPD_ORDER_ARCHIVE_FIELD, sParms);

                sUpdateSQL.Add(sSQL);

                // The list always holds the one update built above, so this block always runs.
                // SUCCESS is set only after ExecuteSQL reports SUCCESS.
                if (sUpdateSQL.Count > 0)
                {
                    if (oDBManager.ExecuteSQL(sUpdateSQL) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        return iReturn;
                    }

                    iReturn = CEnumerator.ReturnCode.SUCCESS;

                }
            }
            catch (Exception ex)
            {
                List<string> sError = new List<string>();
                sError.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, CMsgEnum.CMessageConstants.UNHANDLED_EXCEPTION, sError, 1));
            }
            finally
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.END);
                oDiagnostics = null;
                oDBManager = null;
                sParms = null;
                sUpdateSQL = null;
            }

            return iReturn;
        }
    }



}
