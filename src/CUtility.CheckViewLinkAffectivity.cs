using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using System.Web.UI;
using System.DirectoryServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Wrench_Shared.CEnumerator;
using Wrench_MessageBank;

namespace PelvaNix
{
    /// <summary>
    /// Provide utility functions used in the application
    /// </summary> 
    public partial class CUtility
    {
        #region Main Methods

        #region View Link Related Methods
        /// <summary>
        /// Check if given view is affective on Genealogy.
        /// </summary>
        /// <param name="iViewId">View Id</param>
        /// <param name="iGenoKey">Genealogy key</param>
        /// <returns>Whether or not the selection is affective on given Genealogy</returns>
        public CEnumerator.ReturnCode CheckViewLinkAffectivity(int iViewId, int iGenoKey, ref DataTable oDtErrors, bool bCheckAffectivityOnly = false)
        {
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.BadParams;

            //variable and object declarations
            CDiagnostics thisDiagnostics = new CDiagnostics(ref moBaton);
            CTools thisTools = null;
            List<String> sqlList = null;
            List<String> oMsgParams = null;
            List<string> sqlParms = null;
            DataSet dsSql = null;
            DataSet dsData = null;
            bool bIsAffective = true;
            int iObjectType = -1;
            int iViewObjectType = -1;

            try
            {
                // Both ids must be positive. Zero or a negative value is rejected before any
                // database work, and no row is added to oDtErrors.
                if (iViewId <= 0 || iGenoKey <= 0)
                {
                    //Invalid view id
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 2));
                    return eReturn;
                }

                thisTools = new CTools(ref moBaton);

                CDBManager thisDBManager = new CDBManager(ref moBaton);

                //Get the Genealogy data
                dsSql = new DataSet();
                CSQLManager.MakeParm(ref dsSql, Genealogy.GENO_KEY, DBManager.DataTypes.INT, iGenoKey.ToString(), DBManager.DBOperators.EQUAL);
                // Only BadSQL marks the item as not found. Any other return leaves iObjectType at
                // -1, and that -1 is then passed into queries 3 and 4 and compared against the
                // view's object type.
                if (thisDBManager.GetFieldValue(Structures.Genealogy, Columns.OBJECT.ToString(), ref iObjectType, dsSql) == CEnumerator.ReturnCode.BadSQL)
                {
                    //ERROR: "Unable to find Genealogy data."
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 92));
                    bIsAffective = false;
                }

                //Check logic 1, check if selected view is available for current Genealogy. If not an error should be sent.
                sqlList = new List<string>();
                sqlParms = new List<string>();

                //Query 1, get view data for given id
                sqlParms.Add(iViewId.ToString());
                // Queries 1 and 2 both take only the view id. The list is rebuilt afterwards, so
                // query 2 has to be built before the new list replaces it.
                sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, 134, sqlParms));

                //Query 2, get Genealogy-View links
                sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, 135, sqlParms));

                //Query 3, get view property links
                sqlParms = new List<string>();
                // Queries 3 and 4 share this parameter list in the order item key, view id, object
                // type, object type. Object type is added twice, so changing the order or the
                // count changes what every placeholder binds to.
                sqlParms.Add(iGenoKey.ToString());
                sqlParms.Add(iViewId.ToString());
                sqlParms.Add(iObjectType.ToString());
                sqlParms.Add(iObjectType.ToString());
                sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, 133, sqlParms));

                //Query 4, get view-Genealogy links
                sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.UTILITY, 136, sqlParms));

                dsData = new DataSet();
                // GetData returns a new DataSet, so the instance created on the line above is
                // discarded.
                dsData = thisDBManager.GetData(sqlList);

                // Every query result is indexed by position further down: table 0 is the view row,
                // 1 the existing links for the view, 2 and 3 the conflicting property rows. Fewer
                // than four tables, or no view row, ends the check here with BadParams before any
                // of those indexes are read.
                if (dsData == null || dsData.Tables.Count < 4 || dsData.Tables[0].Rows.Count <= 0)
                {
                    //No data
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 88));
                    //Add diagnosis errors
                    thisTools.FillProcessDetails(oDtErrors, iViewId, "View Linking", (CEnumerator.Objects)iObjectType, iViewId, string.Empty, CEnumerator.ReturnCode.BadParams, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                    return eReturn;
                }

                // If the stored object type can't be parsed, TryParse sets iViewObjectType to 0.
                // The type check below then fails unless the item's type is also 0.
                int.TryParse(dsData.Tables[0].Rows[0][UIViews.OBJECT_TYPE].ToString(), out iViewObjectType);

                // Every later check still runs after a failure here, so a single call can record
                // several messages and several rows in oDtErrors. The result becomes Failed if any
                // one check fails.
                if (iObjectType != iViewObjectType)
                {
                    // oMsgParams is filled here and passed to GetMessage, so message 93 is
                    // built with the view name.
                    oMsgParams = new List<string>();
                    oMsgParams.Add(dsData.Tables[0].Rows[0][UIViews.CUST_UI_VIEW_NAME].ToString());
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 93, oMsgParams));
                    //Add diagnosis errors
                    thisTools.FillProcessDetails(oDtErrors, iViewId, "View Linking", (CEnumerator.Objects)iObjectType, iViewId, dsData.Tables[0].Rows[0][UIViews.CUST_UI_VIEW_NAME].ToString(), CEnumerator.ReturnCode.BadParams, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                    bIsAffective = false;
                }

                // A system view is marked by the literal string "1". Any other value, including
                // DBNull, counts as not a system view.
                if (dsData.Tables[0].Rows[0][UIViews.SYSTEM_VIEW].ToString() == "1")
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 95));
                    //Add diagnosis errors
                    thisTools.FillProcessDetails(oDtErrors, iViewId, "View Linking", (CEnumerator.Objects)iObjectType, iViewId, dsData.Tables[0].Rows[0][UIViews.CUST_UI_VIEW_NAME].ToString(), CEnumerator.ReturnCode.BadParams, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                    bIsAffective = false;
                }

                // bCheckAffectivityOnly skips only the already-linked check. All the other checks
                // still apply when it is set.
                if (dsData.Tables[1].Rows.Count > 0 && !bCheckAffectivityOnly)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 96));
                    //Add diagnosis errors
                    thisTools.FillProcessDetails(oDtErrors, iViewId, "View Linking", (CEnumerator.Objects)iObjectType, iViewId, dsData.Tables[0].Rows[0][UIViews.CUST_UI_VIEW_NAME].ToString(), CEnumerator.ReturnCode.BadParams, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                    bIsAffective = false;
                }

                //Check for admin user
                if (!thisTools.IsAdminUser(moBaton.msLoginName))
                {
                    //ERROR: "The user must be a Product Catalog Administrator for this Commodity to create or delete a link."
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 316));

                    //Add diagnosis errors
                    thisTools.FillProcessDetails(oDtErrors, iViewId, "View Linking", (CEnumerator.Objects)iObjectType, iViewId, dsData.Tables[0].Rows[0][UIViews.CUST_UI_VIEW_NAME].ToString(), CEnumerator.ReturnCode.BadParams, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                    bIsAffective = false;
                }

                // Each conflicting property returned by query 3 adds its own message (100) and its
                // own error row, so N conflicts produce N entries.
                if (dsData.Tables[2].Rows.Count > 0)
                {
                    for (int i = 0; i < dsData.Tables[2].Rows.Count; i++)
                    {
                        //Add diagnosis errors
                        oMsgParams = new List<string>();
                        oMsgParams.Add(dsData.Tables[2].Rows[i][Properties.PROPERTY_DISPLAY_NAME].ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 100, oMsgParams));
                        //Add diagnosis errors
                        thisTools.FillProcessDetails(oDtErrors, iViewId, "View Linking", (CEnumerator.Objects)iObjectType, iViewId, dsData.Tables[0].Rows[0][UIViews.CUST_UI_VIEW_NAME].ToString(), CEnumerator.ReturnCode.BadParams, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        bIsAffective = false;
                    }
                }

                // This is the same per-row reporting as above, but for query 4 rows and message
                // 99.
                if (dsData.Tables[3].Rows.Count > 0)
                {
                    for (int i = 0; i < dsData.Tables[3].Rows.Count; i++)
                    {
                        //Add diagnosis errors
                        oMsgParams = new List<string>();
                        oMsgParams.Add(dsData.Tables[3].Rows[i][Properties.PROPERTY_DISPLAY_NAME].ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 99, oMsgParams));
                        //Add diagnosis errors
                        thisTools.FillProcessDetails(oDtErrors, iViewId, "View Linking", (CEnumerator.Objects)iObjectType, iViewId, dsData.Tables[0].Rows[0][UIViews.CUST_UI_VIEW_NAME].ToString(), CEnumerator.ReturnCode.BadParams, moBaton.Messages[moBaton.Messages.Count - 1].ToString());
                        bIsAffective = false;
                    }
                }

                // Successful is returned only when every check passed. An early exit or an
                // exception leaves the BadParams set at the start.
                if (bIsAffective)
                {
                    //Everything is fine!
                    eReturn = CEnumerator.ReturnCode.Successful;
                }
                else
                {
                    //Some error occured!
                    eReturn = CEnumerator.ReturnCode.Failed;
                }
            }
            catch (Exception exc)
            {
                // An exception is turned into message 1 and the method returns BadParams. It is
                // never rethrown.
                oMsgParams = new List<string>();
                oMsgParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, oMsgParams));
            }
            finally
            {
                //send the diagnostics for assembly end
                thisDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AssemblyEnd);

                //derefence all variables
                thisDiagnostics = null;
                oMsgParams = null;
                dsSql = null;
                sqlParms = null;
                sqlList = null;
                thisTools = null;
            }
            return eReturn;
        }

        /// <summary>
        /// Get schema for UI view Link.
        /// </summary>
        /// <returns>Schema for UI View link</returns>
        public DataSet GetSchemaCustomUIViewLink()
        {
            //variable and object declarations
            CDiagnostics thisDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsSchema = null;
            DataTable oDt = null;

            try
            {
                //send the diagnostics for assembly start
                thisDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AssemblyStart);

                CTools oTools = new CTools(ref moBaton);

                oDt = new DataTable();
                dsSchema = new DataSet();

                // The literal "INPUT_MAIN" is used here, while the key line below looks the table
                // up through UIViewPerm.INPUT_MAIN. The two must name the same table, or the
                // lookup returns null.
                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, UIViewPerm.PROCESS_ID, DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDt, UIViewPerm.GENO_KEY, DBManager.DataTypes.INT);

                dsSchema.Tables.Add(oDt);

                oDt = new DataTable();
                oDt.TableName = "INPUT_LINK_DTL";
                oTools.AddInputDataColumn(ref oDt, UIViewPerm.PROCESS_ID, DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDt, UIViews.CUST_UI_VIEW_ID, DBManager.DataTypes.INT);

                dsSchema.Tables.Add(oDt);

                //Add primary key
                dsSchema.Tables[UIViewPerm.INPUT_MAIN].PrimaryKey = new DataColumn[] { dsSchema.Tables[UIViewPerm.INPUT_MAIN].Columns[UIViewPerm.PROCESS_ID] };

            }
            finally
            {
                //send the diagnostics for assembly end
                thisDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AssemblyEnd);

                //derefence all variables
                thisDiagnostics = null;
                oDt = null;
            }

            return dsSchema;
        }

        /// <summary>
        /// Validate dataset for custom UI view link
        /// </summary>
        /// <param name="oDsInput">Dataset to be validated</param>
        /// <returns>Return code indicating if the data is valid or not</returns>
        private CEnumerator.ReturnCode ValidateDataCustomUIViewLink(DataSet oDsInput)
        {
            //variable and object declarations
            CDiagnostics thisDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.BadParams;
            string sDestinationTable = string.Empty;
            string sExtraAllowed = string.Empty;
            string sRequiredColumns = string.Empty;
            List<CMessage> oMsgs = null;
            List<String> oMsgParams = null;
            bool bMainValid = false;
            bool bCustUIViewLinkValid = false;

            try
            {
                //send the diagnostics for assembly start
                thisDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AssemblyStart);

                if (oDsInput != null)
                {
                    oMsgs = new List<CMessage>();

                    if (oDsInput.Tables.Count < 1)
                    {
                        //ERROR: "Function input dataset must have at least 1 table."
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 36));
                        return eReturn;
                    }

                    CTools myTools = new CTools(ref moBaton);

                    //GenoKey check
                    sDestinationTable = UIViewPerm.INPUT_MAIN;
                    // INPUT_MAIN must contain exactly the process id and item key columns. The
                    // required set and the allowed set are the same.
                    sRequiredColumns = UIViewPerm.PROCESS_ID + "," + Genealogy.GENO_KEY;
                    sExtraAllowed = UIViewPerm.PROCESS_ID + "," + Genealogy.GENO_KEY;

                    // Both tables are validated even if the first one fails, so the messages from
                    // both are gathered in oMsgs and flushed together in finally.
                    bMainValid = myTools.ValidateInputDataTable(CEnumerator.Modules.UTILITY, ref oMsgs, ref oDsInput, sDestinationTable, sRequiredColumns,
                                                                sExtraAllowed);

                    //Upload ids
                    sDestinationTable = UIViewPerm.INPUT_LINK_DTL;
                    sRequiredColumns = UIViewPerm.PROCESS_ID + "," + UIViews.CUST_UI_VIEW_ID;
                    // The link detail columns are allowed as extras only when the table exists and
                    // has rows. For an absent or empty table the allowed list is empty.
                    if (oDsInput.Tables[UIViewPerm.INPUT_LINK_DTL] != null && oDsInput.Tables[UIViewPerm.INPUT_LINK_DTL].Rows.Count > 0)
                    {
                        sExtraAllowed = UIViewPerm.PROCESS_ID + "," + UIViews.CUST_UI_VIEW_ID;
                    }
                    else
                    {
                        sExtraAllowed = string.Empty;
                    }

                    bCustUIViewLinkValid = myTools.ValidateInputDataTable(CEnumerator.Modules.UTILITY, ref oMsgs, ref oDsInput, sDestinationTable, sRequiredColumns,
                                                                          sExtraAllowed);

                    //Set the return type based on the validation of the tables
                    if (bMainValid && bCustUIViewLinkValid)
                    {
                        eReturn = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 2));
                }

            }
            catch (Exception exc)
            {
                oMsgParams = new List<String>();
                oMsgParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, oMsgParams));
            }
            finally
            {
                //if there are messages in here then add them
                if (oMsgs != null && oMsgs.Count > 0)
                    moBaton.Messages.AddRange(oMsgs);

                //send the diagnostics for assembly end
                thisDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AssemblyEnd);

                //dereference all variables
                oMsgParams = null;
                oMsgs = null;
                thisDiagnostics = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Validate dataset for custom UI view link
        /// </summary>
        /// <param name="oDsInput">Dataset to be validated</param>
        /// <returns>Validation successful or not</returns>
        private CEnumerator.ReturnCode ValidateCustomUIViewLink(DataSet oDsInput)
        {
            //variable and object declarations
            CDiagnostics thisDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.BadParams;
            List<String> oMsgParams = null;
            DataTable oDtViewErrors = null;
            bool bIsAffective = true;
            int iViewId = -1;
            int iGenoKey = -1;

            try
            {
                //send the diagnostics for assembly start
                thisDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AssemblyStart);

                CDBManager myDBManager = new CDBManager(ref moBaton);
                CTools myTools = new CTools(ref moBaton);

                //Check the dataset and validate mandatory input tables
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains(UIViewPerm.INPUT_MAIN) || oDsInput.Tables[UIViewPerm.INPUT_MAIN].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 2));
                    return eReturn;
                }

                // This is the structural validation. Its messages are already on moBaton, so
                // failing here just returns BadParams.
                if (ValidateDataCustomUIViewLink(oDsInput) != CEnumerator.ReturnCode.Successful)
                {
                    //Validation failed
                    return eReturn;
                }

                myDBManager = new CDBManager(ref moBaton);

                //Create msgs to the dataset, with the structure of process details if it not already exists
                oDtViewErrors = new DataTable();
                // The process-details table is added to the input only when it isn't already
                // there. Otherwise a new table is created that isn't attached, and errors reach
                // the input only through Merge below.
                if (!oDsInput.Tables.Contains(CEnumerator.Diagnosis.PROCESS_DETAILS.ToString()))
                {
                    oDtViewErrors = myTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(oDtViewErrors);
                }
                else
                {
                    //this will clean the table but will keep the columns
                    oDtViewErrors = myTools.CreateTableProcessDetails();
                }

                // An item key that can't be parsed becomes 0. CheckViewLinkAffectivity then
                // rejects each view through its positive-id check.
                int.TryParse(oDsInput.Tables[UIViewPerm.INPUT_MAIN].Rows[0][Genealogy.GENO_KEY].ToString(), out iGenoKey);
                // All detail rows are checked even after one fails, so the caller gets errors for
                // every view that doesn't qualify.
                for (int i = 0; i < oDsInput.Tables[UIViewPerm.INPUT_LINK_DTL].Rows.Count; i++)
                {
                    //WR344085, check if views is able to link with a Genealogy object or not
                    int.TryParse(oDsInput.Tables[UIViewPerm.INPUT_LINK_DTL].Rows[i][UIViews.CUST_UI_VIEW_ID].ToString(), out iViewId);
                    // The same error table is passed to every view's check, so it builds up rows
                    // across views. It is merged only for views that fail, and each merge after
                    // the first brings the earlier rows in again.
                    if (CheckViewLinkAffectivity(iViewId, iGenoKey, ref oDtViewErrors) != CEnumerator.ReturnCode.Successful)
                    {
                        //Link return table to dataset
                        bIsAffective = false;
                        oDsInput.Merge(oDtViewErrors);
                    }
                }

                if (bIsAffective)
                {
                    eReturn = CEnumerator.ReturnCode.Successful;
                }
                else
                {
                    //Some error occured!
                    eReturn = CEnumerator.ReturnCode.Failed;
                }

            }
            catch (Exception exc)
            {
                oMsgParams = new List<string>();
                oMsgParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, oMsgParams));
            }
            finally
            {
                //send the diagnostics for assembly end
                thisDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AssemblyEnd);

                //derefence all variables
                thisDiagnostics = null;
                oMsgParams = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Link the UI view with the selected object
        /// </summary>
        /// <param name="oDsInput">Input dataset</param>
        /// <returns>Link successful or not</returns>
        public CEnumerator.ReturnCode CustomUIViewLink(DataSet oDsInput)
        {
            CEnumerator.ReturnCode eReturn = CEnumerator.ReturnCode.BadParams;

            //variable and object declarations
            CDiagnostics thisDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager thisDBManager = null;
            DataSet dsData = null;
            List<String> oMsgParams = null;
            List<string> sSQLList = null;
            int iCustUIViewLinkId = -1;

            try
            {
                //send the diagnostics for assembly start
                thisDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AssemblyStart);

                //Check the dataset and validate mandatory input tables
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains(UIViewPerm.INPUT_MAIN) || oDsInput.Tables[UIViewPerm.INPUT_MAIN].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 2));
                    return eReturn;
                }

                //Validate the data sent
                if (ValidateCustomUIViewLink(oDsInput) != CEnumerator.ReturnCode.Successful)
                {
                    //Validation failed
                    return eReturn;
                }

                sSQLList = new List<string>();

                //Insert the new links into the t_cust_ui_view_link
                thisDBManager = new CDBManager(ref moBaton);
                CTools thisTools = new CTools(ref moBaton);

                if (oDsInput.Tables.Contains(UIViewPerm.INPUT_LINK_DTL) && oDsInput.Tables[UIViewPerm.INPUT_LINK_DTL].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables[UIViewPerm.INPUT_LINK_DTL].Rows.Count; i++)
                    {
                        //WR362325, dynamically get [CUST_UI_VIEW_LINK_ID], each cust_ui_view can get 5 extension properties, otherwise get exception.
                        iCustUIViewLinkId = GetNextId(CEnumerator.Utilities.Identifiers.ID_CUST_UI_VIEW_LINK, 1);

                        dsData = new DataSet();
                        CSQLManager.MakeParm(ref dsData, UIViews.CUST_UI_VIEW_LINK_ID, DBManager.DataTypes.INT, iCustUIViewLinkId.ToString(), DBManager.DBOperators.EQUAL);
                        // Every link uses the item key from the first INPUT_MAIN row, whatever
                        // process id the detail row has.
                        CSQLManager.MakeParm(ref dsData, Genealogy.GENO_KEY, DBManager.DataTypes.INT, oDsInput.Tables[UIViewPerm.INPUT_MAIN].Rows[0][Genealogy.GENO_KEY].ToString(), DBManager.DBOperators.EQUAL);
                        CSQLManager.MakeParm(ref dsData, UIViews.CUST_UI_VIEW_ID, DBManager.DataTypes.INT, oDsInput.Tables[UIViewPerm.INPUT_LINK_DTL].Rows[i][UIViews.CUST_UI_VIEW_ID].ToString(), DBManager.DBOperators.EQUAL);
                        sSQLList.Add(CSQLManager.GetSQL("CUSTOM_UI_VIEW_LINK", dsData));
                    }
                }

                //WR362325, execute update data as a batch
                if (sSQLList.Count > 0 && thisDBManager.ExecuteSQL(sSQLList) == CEnumerator.ReturnCode.Successful )
                {
                    eReturn = CEnumerator.ReturnCode.Successful;
                }

            }
            catch (Exception exc)
            {
                oMsgParams = new List<string>();
                oMsgParams.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.UTILITY, 1, oMsgParams));
            }
            finally
            {
                //send the diagnostics for assembly end
                thisDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AssemblyEnd);

                //derefence all variables
                thisDiagnostics = null;
                oMsgParams = null;
                thisDBManager = null;
                dsData = null;
                sSQLList = null;
            }

            return eReturn;
        }

        /// <summary>
        /// Get schema for UI view deLink.
        /// </summary>
        /// <returns>Schema for UI View deLink</returns>
        public DataSet GetSchemaCustomUIViewDeLink()
        {
            //variable and object declarations
            CDiagnostics thisDiagnostics = new CDiagnostics(ref moBaton);
            DataSet dsSchema = null;
            DataTable oDt = null;

            try
            {
                //send the diagnostics for assembly start
                thisDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AssemblyStart);

                CTools oTools = new CTools(ref moBaton);

                oDt = new DataTable();
                dsSchema = new DataSet();

                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, UIViewPerm.PROCESS_ID, DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDt, UIViewPerm.GENO_KEY, DBManager.DataTypes.INT);

                dsSchema.Tables.Add(oDt);

                oDt = new DataTable();
                // The delink layout names its detail table INPUT_VIEW_DTL, where the link layout
                // uses INPUT_LINK_DTL, so the two inputs are not interchangeable.
                oDt.TableName = UIViewPerm.INPUT_VIEW_DTL;
                oTools.AddInputDataColumn(ref oDt, UIViewPerm.PROCESS_ID, DBManager.DataTypes.INT);
                oTools.AddInputDataColumn(ref oDt, UIViews.CUST_UI_VIEW_ID, DBManager.DataTypes.INT);

                dsSchema.Tables.Add(oDt);

                //Add primary key
                dsSchema.Tables[UIViewPerm.INPUT_MAIN].PrimaryKey = new DataColumn[] { dsSchema.Tables[UIViewPerm.INPUT_MAIN].Columns[UIViewPerm.PROCESS_ID] };
            }
            finally
            {
                //send the diagnostics for assembly end
                thisDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.AssemblyEnd);

                //derefence all variables
                thisDiagnostics = null;
                oDt = null;
            }

            return dsSchema;
        }

        #endregion

        #endregion

    }
}
