/*
 * Validation and attach logic for part data inside the partial CPart class. Each method creates
 * its own helpers around the shared moBaton, brackets its work with start and end diagnosis calls,
 * and records problems as messages in moBaton.Messages. Each returns Succeeded or the -1 return
 * code. Detached documents are checked against the user's update permission and against existing
 * PART_DOCUMENTS rows. Shape dimensions are checked against the attribute rows that the database
 * returns for the part's SHAPE_ID. Attached related items are first validated, then turned into
 * one SQL statement each, run through a single ExecuteSQL call, and finally logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PelvaNix;
using Wrench_DataContract.Part;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    #region Class CPart

    /// <summary>
    /// Part business logic
    /// </summary>
    public partial class CPart
    {
        /// <summary>
        /// Validate for detach document
        /// </summary>
        /// <param name="oPart"> Part datacontract</param>
        /// <returns> return code</returns>
        private CEnumerator.ReturnCode ValidateDetachDocument(Part oPart)
        {
            // The helpers take moBaton by reference, so the messages they add and the login name
            // they read are the same ones this method uses.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            // The -1 cast is the failure result. Only the final success branch replaces it, so an
            // early failure or an exception returns -1.
            CEnumerator.ReturnCode enuReturnCode = (CEnumerator.ReturnCode)(-1);
            DataSet odsData = null;
            List<string> osVariables = null;
            List<PartDocuments> ooDocument = null;
            bool blnReturn = true;
            int pmVALUE = -1;
            string mmDOCUMENT_NAME = string.Empty;
            string mmPROJECT_ACCESS = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // The filter is skipped for a null oPart or null PartDocuments, leaving ooDocument
                // null so that the check below reports message 2.
                ooDocument = (oPart == null || oPart.PartDocuments == null) ? null : (from a in oPart.PartDocuments
                              where a.OPERATION_ID == (int)CEnumerator.Part.DocumentOperations.DETACHED
                              select a).ToList();

                // ooDocument is null here only when oPart or its document list is null.
                if (oPart == null || ooDocument == null)
                {
                    // Part object is empty, record in message manager
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 2));
                    // Setting the flag here is enough, because the else branch with the security
                    // and row checks does not run.
                    blnReturn = false;
                }
                else
                {
                    // Validate for security
                    pmVALUE = (int)oPart.PartInfo.PART_ID;
                    // A failed security check only clears the flag. No message is added in this
                    // method and the loop still runs, so message 78 can still be recorded for
                    // missing documents.
                    if (oSecurity.CheckSecurity<CEnumerator.Part.Security>(CEnumerator.Objects.Part, pmVALUE, CEnumerator.Part.Security.Update, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                    {
                        blnReturn = false;
                    }

                    // Every detached document is checked, even after one fails. A part with two
                    // missing links therefore gets two message-78 entries.
                    for (int iDocument = 0; iDocument < ooDocument.Count; iDocument++)
                    {
                        // A fresh DataSet on each pass keeps one document's PART_ID, IDOC_ID and
                        // LINK_TYPE parameters apart from the next document's.
                        odsData = new DataSet();
                        CSQLManager.MakeParm(ref odsData, "PART_ID", CEnumerator.DBManager.DataTypes.Text, oPart.PartInfo.PART_ID.ToString());
                        CSQLManager.MakeParm(ref odsData, "IDOC_ID", CEnumerator.DBManager.DataTypes.Text, ooDocument[iDocument].IDOC_ID.ToString());
                        CSQLManager.MakeParm(ref odsData, "LINK_TYPE", CEnumerator.DBManager.DataTypes.Text, ooDocument[iDocument].LINK_TYPE.ToString());

                        // The count of PART_DOCUMENTS rows matching the parameters is read, and
                        // zero means the link being detached does not exist.
                        if (oDBManager.GetRowCount("PART_DOCUMENTS",
                            "IDOC_ID", odsData) == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 78));
                            blnReturn = false;
                            continue;
                        }
                    }
                }

                // Return the result
                if (blnReturn)
                {
                    enuReturnCode = CEnumerator.ReturnCode.Succeeded;
                }
            }
            catch (Exception oEx)
            {
                // ToString is used here, so message 1 carries the full exception text rather than
                // just its message.
                osVariables = new List<string>();
                osVariables.Add(oEx.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 1, osVariables));
            }
            finally
            {
                // This runs on both success and exception, so every start diagnosis is paired with
                // an end.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                osVariables = null;
                oSecurity = null;
                oDBManager = null;
            }

            // Succeeded is returned only when every check passed and no exception was thrown.
            // Otherwise the result is -1.
            return enuReturnCode;
        }

        /// <summary>
        /// Validate part shape dimensions
        /// </summary>
        /// <param name="oPart">Part</param>
        private CEnumerator.ReturnCode ValidatePartShapeAttributes(Part oPart)
        {
            // The result stays -1 unless the attribute checks finish without an exception.
            CEnumerator.ReturnCode enuReturnCode = (CEnumerator.ReturnCode)(-1);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet oDataSet = null;
            Boolean bvalidated = false;
            Boolean blnReturn = true;
            List<string> osVariables = null;
            List<string> ossql = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // create dataset
                oDataSet = new DataSet();

                // get the query and execute
                ossql = new List<string>();
                // SHAPE_ID is the only argument given to the GET_SHAPEATTRIBUTES query. A null
                // oPart or PartInfo throws here, which the catch turns into message 1 and a -1
                // result.
                ossql.Add(oPart.PartInfo.SHAPE_ID.ToString());
                oDataSet = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.BusinessLogic,
                                            (int)CEnumerator.BizLogic.BizLogicFunctions.GET_SHAPEATTRIBUTES, ossql));

                // An empty or missing result skips all checks and leaves blnReturn true, so a
                // shape with no attribute rows passes.
                if ((oDataSet != null) && (oDataSet.Tables.Count > 0) &&
                    (oDataSet.Tables[0].Rows.Count > 0))
                {
                    for (int iCtr = 0; iCtr < oDataSet.Tables[0].Rows.Count; iCtr++)
                    {
                        // The flag is reset for each row so that each attribute gets its own
                        // verdict, while blnReturn collects the overall result.
                        bvalidated = true;

                        // Based on the shape need to check it dim value has a valid value
                        switch (oDataSet.Tables[0].Rows[iCtr]["CONSTANT"].ToString())
                        {
                            // The CONSTANT column picks which DIM_VALUE field must be present and
                            // above zero. For example, with CONSTANT "3" and DIM_VALUE_3 equal to
                            // 0, the check fails and message 32 is recorded with "3". Text other
                            // than "1" through "9" matches no case and passes.
                            case "1":
                                if (oPart.PartInfo.DIM_VALUE_1 == null || oPart.PartInfo.DIM_VALUE_1 <= 0 || oPart.PartInfo.DIM_VALUE_1 == -1)
                                {
                                    bvalidated = false;
                                }
                                break;
                            case "2":
                                if (oPart.PartInfo.DIM_VALUE_2 == null || oPart.PartInfo.DIM_VALUE_2 <= 0 || oPart.PartInfo.DIM_VALUE_2 == -1)
                                {
                                    bvalidated = false;
                                }
                                break;
                            case "3":
                                if (oPart.PartInfo.DIM_VALUE_3 == null || oPart.PartInfo.DIM_VALUE_3 <= 0 || oPart.PartInfo.DIM_VALUE_3 == -1)
                                {
                                    bvalidated = false;
                                }
                                break;
                            case "4":
                                if (oPart.PartInfo.DIM_VALUE_4 == null || oPart.PartInfo.DIM_VALUE_4 <= 0 || oPart.PartInfo.DIM_VALUE_4 == -1)
                                {
                                    bvalidated = false;
                                }
                                break;
                            case "5":
                                if (oPart.PartInfo.DIM_VALUE_5 == null || oPart.PartInfo.DIM_VALUE_5 <= 0 || oPart.PartInfo.DIM_VALUE_5 == -1)
                                {
                                    bvalidated = false;
                                }
                                break;
                            case "6":
                                if (oPart.PartInfo.DIM_VALUE_6 == null || oPart.PartInfo.DIM_VALUE_6 <= 0 || oPart.PartInfo.DIM_VALUE_6 == -1)
                                {
                                    bvalidated = false;
                                }
                                break;
                            case "7":
                                if (oPart.PartInfo.DIM_VALUE_7 == null || oPart.PartInfo.DIM_VALUE_7 <= 0 || oPart.PartInfo.DIM_VALUE_7 == -1)
                                {
                                    bvalidated = false;
                                }
                                break;
                            case "8":
                                if (oPart.PartInfo.DIM_VALUE_8 == null || oPart.PartInfo.DIM_VALUE_8 <= 0 || oPart.PartInfo.DIM_VALUE_8 == -1)
                                {
                                    bvalidated = false;
                                }
                                break;
                            case "9":
                                if (oPart.PartInfo.DIM_VALUE_9 == null || oPart.PartInfo.DIM_VALUE_9 <= 0 || oPart.PartInfo.DIM_VALUE_9 == -1)
                                {
                                    bvalidated = false;
                                }
                                break;
                        }

                        // If not validate, record in message manger
                        if (!bvalidated)
                        {
                            // Each failing row adds its own message 32 carrying the CONSTANT text,
                            // so several missing dimensions give several messages.
                            osVariables = new List<string>();
                            osVariables.Add(oDataSet.Tables[0].Rows[iCtr]["CONSTANT"].ToString());
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 32, osVariables));
                            blnReturn = false;
                        }
                    }
                }

                // Return the result
                if (blnReturn)
                {
                    enuReturnCode = CEnumerator.ReturnCode.Succeeded;
                }
                else
                {
                    // The failure code is set again here, although the initial value already holds
                    // it.
                    enuReturnCode = (CEnumerator.ReturnCode)(-1);
                }
            }
            catch (Exception oEx)
            {
                osVariables = new List<string>();
                // Only the exception message is passed to message 1 here, unlike the detach check,
                // which passes the full ToString text.
                osVariables.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BusinessLogic, 1, osVariables));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;
            }

            return enuReturnCode;
        }

        /// <summary>
        /// method to attach part related item data
        /// </summary>
        /// <param name="oPart"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode AttachRelatedItem(Wrench_DataContract.Part.Part oPart)
        {
            // The diagnostics, tools and database helpers share moBaton. oTools supplies the edit
            // timestamp.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            Wrench_DataContract.Utilities.ProcessDetail oReturn = new Wrench_DataContract.Utilities.ProcessDetail();
            CEnumerator.ReturnCode enuReturnCode = (CEnumerator.ReturnCode)(-1);
            DataSet oDataSet = new DataSet();
            DataSet odsData = new DataSet();
            List<string> osVariables = new List<string>();
            List<string> ossql = new List<string>();
            List<PartRelatedItems> ooPartRelatedItems = null;
            string sItemPartNumber = string.Empty;
            int iPartId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // server side validations goes here
                if (ValidateAttachRelatedItem(oPart) == CEnumerator.ReturnCode.Succeeded)
                {
                    // filter out only attached items
                    iPartId = (int)oPart.PartInfo.PART_ID;

                    // Only items marked ATTACHED become insert statements. When validation does
                    // not return Succeeded, this block is skipped and -1 is returned with no
                    // message added here.
                    ooPartRelatedItems = (from a in oPart.PartRelatedItems
                                          where a.OPERATION_ID == (int)CEnumerator.Part.RelatedParts.ATTACHED
                                          select a).ToList();

                    for (int iCtr = 0; iCtr < ooPartRelatedItems.Count; iCtr++)
                    {
                        // Setting odsData to null makes each item's parameters start fresh through
                        // MakeParm's ref argument, so one item's values never carry into the next
                        // statement.
                        odsData = null;
                        CSQLManager.MakeParm(ref odsData, "PART_ID", CEnumerator.DBManager.DataTypes.Number, iPartId.ToString());
                        CSQLManager.MakeParm(ref odsData, "RELATED_PART_ID", CEnumerator.DBManager.DataTypes.Number, ooPartRelatedItems[iCtr].RELATED_PART_ID.ToString());
                        CSQLManager.MakeParm(ref odsData, "RELATION_TYPE", CEnumerator.DBManager.DataTypes.Number, ooPartRelatedItems[iCtr].RELATION_TYPE.ToString());
                        CSQLManager.MakeParm(ref odsData, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName);
                        // All statements built in this call take the login name and an exact
                        // timestamp from oTools.GetDate.
                        CSQLManager.MakeParm(ref odsData, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Exact));
                        // Each item adds one SQL statement built from the PART_RELATED_ITEMS name
                        // and its parameters. The whole list is later handed to one ExecuteSQL
                        // call.
                        ossql.Add(CSQLManager.GetSQL("PART_RELATED_ITEMS", odsData));
                    }

                    // execute the transactions in db
                    if (oDBManager.ExecuteSQL(ossql) != CEnumerator.ReturnCode.Succeeded)
                    {
                        // On a failed execute, message 26 of the Part module is recorded and the
                        // method returns -1 before any logging takes place.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, 26));
                        return enuReturnCode;
                    }
                    // Object Logging
                    LogOperation(CEnumerator.Part.LogOperations.AttachRelatedItem, iPartId, 0, "Part Related Item attached");

                    // Success is reported only after the statements have run and the attach has
                    // been logged against iPartId.
                    enuReturnCode = CEnumerator.ReturnCode.Succeeded;
                    return enuReturnCode;
                }
            }
            catch (Exception oEx)
            {
                // Unlike the two validations, an error here leaves as a new Exception carrying
                // only the original message. Callers must handle the throw rather than read
                // moBaton.Messages.
                throw new Exception(oEx.Message);
            }
            finally
            {
                // This runs before either early return and on an exception, so the end diagnosis
                // is always recorded.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oTools = null;
                sItemPartNumber = string.Empty;
                oDBManager = null;
            }

            // This is reached only when validation did not succeed, and it returns the -1 code.
            return enuReturnCode;
        }
    }
    #endregion
}
