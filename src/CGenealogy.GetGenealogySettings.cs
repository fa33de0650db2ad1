/*
 * Builds a response holding the genealogy settings for one genealogy key. The request's properties
 * supply GENO_KEY and an optional SETTINGS_PROPERTIES selection, and section numbers 0–2 and 4–13
 * choose what is loaded. Each chosen section from 0 to 12 adds a named SQL query, with the key as
 * its only parameter, to one dictionary that the database manager runs in a single GetData call.
 * Section 13 is handled after that: the request is rewritten and sent to the utility's
 * control-settings lookup, and its "Settings" rows are appended to the response. Problems are
 * reported through the shared baton's message list, and the method returns Processed only when the
 * whole try block finishes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;



namespace PelvaNix
{
    /// <summary>
    /// Biz Logic for Genealogy Parameters. 
    /// </summary>
    public partial class CGenealogy
    {
        /// <summary>
        /// Load control settings based on the Req GENO_KEY.
        /// </summary>
        /// <param name="oDataRequest"></param>
        /// <param name="odataResponse"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetGenealogySettings(DataRequest oDataRequest, ref DataResponse odataResponse)
        {
            // Set up variables
            CEnumerator.ReturnCode eRtn = CEnumerator.ReturnCode.Undefined;
            // Created before the try so that the finally block can always log the exit that pairs
            // with the entry logged at the start of the try.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CUtility oCUtility = new CUtility(ref moBaton);
            // Built inside the try, so a failure in its constructor is caught and logged like any
            // other error.
            CDBManager oDBManager = null;
            DataResponse objectResponse = null;
            // Used only in the catch block, to pass the exception message into the error text.
            List<string> oParms = new List<string>();
            List<string> lstParms = new List<string>();
            // Starts null. If SETTINGS_PROPERTIES is absent, the null branches of the checks
            // below load all sections.
            List<int> lstSectionsToLoad = null;
            // Maps a section name to its SQL text, and each key is added at most once. When
            // nothing is selected it stays empty and no database call is made.
            Dictionary<string, string> oLoadDSSectionsDictionary = null;
            // Stays -1 when GENO_KEY is missing or is not an Int32 or Int64, and that -1 is then
            // used as both the SQL parameter and the OBJECT_ID.
            int iGenoKey = -1;

            try 
            {
                // Set up base items
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Uses the same shared baton as the diagnostics and utility objects, so all of
                // their messages go to one list.
                oDBManager = new CDBManager(ref moBaton);

                // Check to see if any data exists in the request
                if (oDataRequest == null)
                {
                    // On a null request, one error message is queued and ProcessStatus is set to
                    // -1. The method then returns Undefined, and the finally block still logs the
                    // exit.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.Message_Codes.MISSING_DATA, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                    moBaton.Messages.ProcessStatus = -1;
                    return eRtn;
                }

                // Top-Level token and properties
                foreach (ObjectProperty oProp in oDataRequest.objectProperties)
                {
                    // Property names are compared case-insensitively through ToUpper. If GENO_KEY
                    // appears twice, the later value replaces the earlier one.
                    if (oProp.PROPERTY is string && ((string)oProp.PROPERTY).ToUpper() == "GENO_KEY")
                    {
                        // If property has a numeric value, keep it
                        if (oProp.PROPERTY_VALUE is Int64 || oProp.PROPERTY_VALUE is Int32)
                        {
                            // An Int64 outside the Int32 range, such as 5000000000, makes
                            // Convert.ToInt32 throw an OverflowException, which the catch block
                            // logs; the method then returns Undefined.
                            iGenoKey = Convert.ToInt32(oProp.PROPERTY_VALUE);
                        }
                    }
                    else if (oProp.PROPERTY is string && ((string)oProp.PROPERTY).ToUpper() == "SETTINGS_PROPERTIES")
                    {
                        //Check to see if the property provided is a list or an int or ToObject to List<Long>
                        if (oProp.PROPERTY_VALUE is Int64 || oProp.PROPERTY_VALUE is Int32)
                        {
                            // Object as int
                            lstSectionsToLoad = new List<int>();
                            lstSectionsToLoad.Add((int)oProp.PROPERTY_VALUE);
                        }
                        else if (oProp.PROPERTY_VALUE is List<int>)
                        {
                            // Object as list of int
                            lstSectionsToLoad = new List<int>();
                            // The request's own list object is used directly rather than copied,
                            // so the section checks below read the caller's list.
                            lstSectionsToLoad = (List<int>)oProp.PROPERTY_VALUE;
                        }
                        else if (oProp.PROPERTY_VALUE.ToObject<List<Int64>>() is List<Int64>)
                        {
                            // Object as list of Int64 (because JSON doesn't do numbers real well)
                            lstSectionsToLoad = new List<int>();
                            // This branch covers values deserialized from JSON, so an array such
                            // as [0, 13] ends up as sections 0 and 13.
                            lstSectionsToLoad.AddRange(oProp.PROPERTY_VALUE.ToObject<List<int>>());
                        }
                    }
                }

                oLoadDSSectionsDictionary = new Dictionary<string, string>();

                // Set up SQL parameters
                lstParms = new List<string>();
                // The key becomes the single string parameter shared by every query below, so key
                // 42 is passed as "42".
                lstParms.Add(iGenoKey.ToString());


                // Load Genealogy basic details
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(0))
                {
                    // Each block below follows the same rule: a section is loaded when no
                    // selection was given or when the selection contains its number. A null
                    // selection therefore loads every section.
                    oLoadDSSectionsDictionary.Add("GENEALOGY_DETAILS", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_GENEALOGY_DETAILS, lstParms));
                }

                // Load  DP_LEVEL_DOC_NUMBERING_OPTION
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(1))
                {
                    oLoadDSSectionsDictionary.Add("DP_LEVEL_DOC_AD_NUMBER_OPTION", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_GENEALOGY_DOC_NUMBERING_OPTION, lstParms));
                }

                // Load DP_LEVEL_DOC_APPR_MAP
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(2))
                {
                    oLoadDSSectionsDictionary.Add("DP_LEVEL_DOC_APPR_MAP", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_GENEALOGY_DOC_APPR_MAP, lstParms));
                }
                // Load  DOC_COPYOUT_PATH_CONFIG
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(4))
                {
                    oLoadDSSectionsDictionary.Add("DOC_COPYOUT_PATH_CONFIG", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_GENEALOGY_COPYOUT_PATH_CONFIG, lstParms));
                }
                // Load DOC_CHECKOUT_PATH_CONFIG
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(5))
                {
                    oLoadDSSectionsDictionary.Add("DOC_CHECKOUT_PATH_CONFIG", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_GENEALOGY_CHECKOUT_PATH_CONFIG, lstParms));
                }

                // Load  DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(6))
                {
                    oLoadDSSectionsDictionary.Add("DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_GENEALOGY_DOC_NOTIFICATION_RESOURCE_POOL, lstParms));
                }

                // Load  DP_LEVEL_DOC_NOTIFICATION_GROUP_POOL
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(7))
                {
                    oLoadDSSectionsDictionary.Add("DP_LEVEL_DOC_NOTIFICATION_GROUP_POOL", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_GENEALOGY_DOC_NOTIFICATION_GROUP_POOL, lstParms));
                }

                // Load  DP_LEVEL_DOC_RESOURCE_POOL
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(8))
                {
                    oLoadDSSectionsDictionary.Add("DP_LEVEL_DOC_RESOURCE_POOL", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_GENEALOGY_DOC_RESOURCE_POOL, lstParms));
                }


                // Load  DP_LEVEL_DOC_GRP_RESOURCE_POOL
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(9))
                {
                    oLoadDSSectionsDictionary.Add("DP_LEVEL_DOC_GRP_RESOURCE_POOL", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_GENEALOGY_DOC_GRP_RESOURCE_POOL, lstParms));
                }
                
                // Load  DISTRIBUTION_OPTION_GENEALOGY
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(10))
                {
                    oLoadDSSectionsDictionary.Add("DISTRIBUTION_OPTION_GENEALOGY", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_GENEALOGY_DISTRIBUTION_OPTION, lstParms));
                }
                
                // Load  DP_LEVEL_STAGE_RES_DOC_TYPES
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(11))
                {
                    oLoadDSSectionsDictionary.Add("DP_LEVEL_STAGE_RES_DOC_TYPES", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_DP_LEVEL_STAGE_RESPONSE_DOC_TYPES, lstParms));
                }
                
                // Load  DP_LEVEL_DOC_DEFAULT_GENO_KEY
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(12))
                {
                    // Sections 0 through 12 end here. Section 13 is fetched separately below
                    // because it comes from the control-settings lookup rather than from this
                    // dictionary of SQL queries.
                    oLoadDSSectionsDictionary.Add("DP_LEVEL_DOC_DEFAULT_GENO_KEY", CSQLManager.GetSQL(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.SQLMapping.GET_GENEALOGY_DOCTYPE_DEFAULT_GENOKEY, lstParms));
                }

                // Check to see if there are any selected sections to load
                if (oLoadDSSectionsDictionary != null && oLoadDSSectionsDictionary.Count > 0)
                {
                    // Get Genealogy related settings
                    odataResponse.DataList = oDBManager.GetData(oLoadDSSectionsDictionary, false).DataList;
                }

                // If includes Control Settings section, get control settings
                if (lstSectionsToLoad == null || lstSectionsToLoad.Contains(13))
                {
                    // Set the object tokens/ids to get settings
                    oDataRequest.Token = oDataRequest.Token;
                    // The caller's request object is changed in place, and its property list is
                    // replaced by these two entries so that GetControlSettings sees only the
                    // object id and type. After the method returns, the caller sees the replaced
                    // list.
                    oDataRequest.objectProperties = new List<ObjectProperty>();
                    oDataRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "OBJECT_ID", PROPERTY_VALUE = iGenoKey });
                    oDataRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "OBJECT_TYPE_ID", PROPERTY_VALUE = (int)CEnumerator.WFObjectType.GENO_KEY });
                    // A null result adds nothing to the response, and the method still returns
                    // Processed.
                    objectResponse = oCUtility.GetControlSettings(oDataRequest);
                    if (objectResponse != null)
                    {
                        // Only the "Settings" entry of the lookup's result is carried over; any
                        // other entries are dropped.
                        if (objectResponse.DataList.ContainsKey("Settings"))
                        {
                            // Initialize DataList responses
                            if (odataResponse.DataList == null)
                            {
                                // The DataList can still be null here when section 13 is the only
                                // one selected, because in that case the dictionary is empty and
                                // GetData is skipped.
                                odataResponse.DataList = new Dictionary<string, List<List<BaseDataType>>>();
                            }
                            // The settings rows are added under the name GENEALOGY_SETTINGS,
                            // beside the section results already in the DataList.
                            odataResponse.DataList.Add("GENEALOGY_SETTINGS", objectResponse.DataList["Settings"]);
                        }



                    }
                }

                // Set up return code
                eRtn = CEnumerator.ReturnCode.Processed;
            }
            catch (Exception oException)
            {
                // Log Errors
                oParms = new List<string>();
                // The exception text is the only detail passed into the error message.
                oParms.Add(oException.Message);
                // Unlike the null-request path, this path does not set ProcessStatus, and it
                // leaves the return code at Undefined. Any sections already placed in the response
                // stay there.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic_Expid, (int)CBizLogic_Expid_Enums.Message_Codes.ERROR, oParms), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
            }
            finally
            {
                // Set up exit code
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                // Clear local variables
                oDiagnostics = null;
                // Only these locals are set to null here; the database manager and the
                // control-settings response are left as they are.
                oParms = null;
                lstParms = null;
                oLoadDSSectionsDictionary = null;
            }

            // Return output
            return eRtn;
        }
    }
}
