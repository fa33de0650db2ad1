/*
 * Adds, modifies or deletes a mail template header and its property detail rows. It collects SQL
 * statements in one list and runs them through a single ExecuteSQL call, then logs the operation
 * only when that call returns OK. The header's OPERATION_ID chooses the branch. ADD takes a fresh
 * id from GetNextId and builds header and detail statements. MODIFY builds an update for the
 * header fields that were supplied, plus one insert, update or delete per detail. DELETE removes
 * the details and then the header. Validation runs first, exceptions become Error messages on the
 * baton, and diagnostics are recorded on entry and exit.
 */
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using Wrench_DataContract.Master;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Returns OK only when the built statements ran with an OK result. Validation failure, an
        /// unrecognised operation that builds no statements, or an exception raised before
        /// execution all leave the result as Error.
        /// </summary>
        public CEnumerator.ReturnCode ManageMailTemplateMaster(MailTemplateMaster oMailTemplateMaster)
        {
            // Starts as Error so that every exit path reports failure unless ExecuteSQL succeeds.
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Error;
            // Holds the template id used for the header, every detail row and the log entry. It
            // stays -1 only if no operation branch matches.
            int lnNewId = -1;
            CDiagnostics oDiagnostics = new CDiagnostics(ref this.moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oData = new DataSet();
            
            DataSet odsData = null;
            DataRow[] odrFind = null;

            string lsLogDetails = string.Empty;
            List<string> loParams = null;
            
            List<string> loReplacements = null;

            // Statements are executed in list order. That is why ADD queues the header before its
            // details and DELETE queues the details before the header.
            List<string> saSqls = new List<string>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                // An Error from validation returns before any SQL is built. The finally block
                // still records the Leave diagnosis.
                if (this.ValidateManageMailTemplateMaster(oMailTemplateMaster) == CEnumerator.ReturnCode.Error)
                {
                    return lnReturnCode;
                }
                // OPERATION_ID is read with .Value, so a header without an operation throws here,
                // and the catch block turns that into an error message.
                switch (oMailTemplateMaster.mailTemplateHeader.OPERATION_ID.Value)
                {
                    case (int)CEnumerator.Operations.ADD:
                        // Reserves one new id. The same value becomes TRANS_MAIL_TMPL_ID for the
                        // header and for each detail row below, which ties them together.
                        lnNewId = this.GetNextId(CEnumerator.Masters.Identifiers.M_MAIL_TMPL_ID, 1);
                        oData = new DataSet();
                        CSQLManager.MakeParm(ref oData, "TRANS_MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.Int, lnNewId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // Each header field is converted with ToString without a null check. ADD
                        // therefore needs TEMPLATE_CODE, TEMPLATE_DESCRIPTION, OBJECT_TYPE,
                        // SUBJECT and HEADER_MESSAGE all present, or a NullReferenceException is
                        // raised and reported through the catch.
                        CSQLManager.MakeParm(ref oData, "CODE", CEnumerator.DBManager.DataTypes.String, oMailTemplateMaster.mailTemplateHeader.TEMPLATE_CODE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oData, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oMailTemplateMaster.mailTemplateHeader.TEMPLATE_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oData, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.String, oMailTemplateMaster.mailTemplateHeader.OBJECT_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oData, "SUBJECT", CEnumerator.DBManager.DataTypes.String, oMailTemplateMaster.mailTemplateHeader.SUBJECT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        CSQLManager.MakeParm(ref oData, "HEADER_MESSAGE", CEnumerator.DBManager.DataTypes.String, oMailTemplateMaster.mailTemplateHeader.HEADER_MESSAGE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        // Turns the parameters collected in oData into one statement for
                        // TRANS_MAIL_TMPL_MSTR and queues it.
                        saSqls.Add(CSQLManager.MakeSQL("TRANS_MAIL_TMPL_MSTR", oData));
                        
                        if (oMailTemplateMaster.mailTemplateDetails != null)
                        {
                            loParams = new List<string>();
                            CUtility oUtility = new CUtility(ref moBaton);
                            loParams.Add(oTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                            // Loads the known properties once, passing the language-specific
                            // display field name as the query parameter. The result is only used
                            // to check each detail's PROPERTY_ID.
                            odsData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)(CEnumerator.Masters.Sql.M_MAIL_TMPL_PROPERTY_SELECT), loParams), false);
                            for (int i = 0; i < oMailTemplateMaster.mailTemplateDetails.Count; i++)
                            {
                                DataTable dataTable = odsData.Tables[0];
                                // A detail whose PROPERTY_ID has no match in the loaded table gets
                                // no row and is dropped without a message.
                                odrFind = dataTable.Select("PROPERTY_ID  = " + oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID.ToString());

                                if (odrFind != null && odrFind.Length > 0)
                                {
                                    oData = new DataSet();

                                    CSQLManager.MakeParm(ref oData, "TRANS_MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.Int, lnNewId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    // SLNO comes from the position in the request list, not from a
                                    // count of inserted rows. For example, with three details
                                    // where the second is unknown, the saved rows get SLNO 1 and
                                    // 3.
                                    CSQLManager.MakeParm(ref oData, "SLNO", CEnumerator.DBManager.DataTypes.Int, (i + 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                   
                                    CSQLManager.MakeParm(ref oData, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Int, oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oData, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Int, oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    saSqls.Add(CSQLManager.MakeSQL("TRANS_MAIL_TMPL_DTLS", oData));
                                }
                            }
                        }
                        break;
                    case (int)CEnumerator.Operations.MODIFY:

                        // MODIFY works on the caller's existing TEMPLATE_ID. If it is missing,
                        // .Value throws.
                        lnNewId = oMailTemplateMaster.mailTemplateHeader.TEMPLATE_ID.Value;

                        // Only fields that are present are added to the update, so an omitted
                        // description, subject or header message keeps its stored value. Here
                        // oData is still the empty DataSet created at the start of the method.
                        if (oMailTemplateMaster.mailTemplateHeader.TEMPLATE_DESCRIPTION != null)
                        {
                            CSQLManager.MakeParm(ref oData, "DESCRIPTION", CEnumerator.DBManager.DataTypes.String, oMailTemplateMaster.mailTemplateHeader.TEMPLATE_DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        if (oMailTemplateMaster.mailTemplateHeader.SUBJECT != null)
                        {
                            CSQLManager.MakeParm(ref oData, "SUBJECT", CEnumerator.DBManager.DataTypes.String, oMailTemplateMaster.mailTemplateHeader.SUBJECT.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        if (oMailTemplateMaster.mailTemplateHeader.HEADER_MESSAGE != null)
                        {
                            CSQLManager.MakeParm(ref oData, "HEADER_MESSAGE", CEnumerator.DBManager.DataTypes.String, oMailTemplateMaster.mailTemplateHeader.HEADER_MESSAGE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        }

                        loParams = new List<string>();
                        // The set clause is built from the collected fields in the client's time
                        // zone. It is passed to the header update template ahead of the template
                        // id.
                        loParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oData));
                        loParams.Add(lnNewId.ToString());
                        saSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)(CEnumerator.Masters.Sql.M_MAIL_TMPL_HDR_UPDATE), loParams));

                        if (oMailTemplateMaster.mailTemplateDetails != null)
                        {
                            loParams = new List<string>();
                            CUtility oUtility = new CUtility(ref moBaton);
                            loParams.Add(oTools.GetLanguageSpecificField("DISPLAY_FIELD_NAME"));
                            odsData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)(CEnumerator.Masters.Sql.M_MAIL_TMPL_PROPERTY_SELECT), loParams), false);
                            for (int i = 0; i < oMailTemplateMaster.mailTemplateDetails.Count; i++)
                            {
                                // Each detail carries its own OPERATION_ID. ADD inserts, MODIFY
                                // updates and DELETE removes the row, and any other value is
                                // skipped.
                                if (oMailTemplateMaster.mailTemplateDetails[i].OPERATION_ID == (int)CEnumerator.Operations.ADD)
                                {
                                    oData = new DataSet();
                                    CSQLManager.MakeParm(ref oData, "TRANS_MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.Int, lnNewId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    // New detail rows also take their SLNO from their position in
                                    // this request's list.
                                    CSQLManager.MakeParm(ref oData, "SLNO", CEnumerator.DBManager.DataTypes.Int, (i + 1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                   
                                    CSQLManager.MakeParm(ref oData, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Int, oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oData, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Int, oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    saSqls.Add(CSQLManager.MakeSQL("TRANS_MAIL_TMPL_DTLS", oData));
                                }
                                else if (oMailTemplateMaster.mailTemplateDetails[i].OPERATION_ID == (int)CEnumerator.Operations.MODIFY)
                                {
                                    oData = new DataSet();
                                    // The update writes PROPERTY_ID and PROPERTY_TYPE back. The
                                    // same two values, together with the template id, are passed
                                    // as parameters ahead of the set clause.
                                    CSQLManager.MakeParm(ref oData, "PROPERTY_ID", CEnumerator.DBManager.DataTypes.Int, oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    CSQLManager.MakeParm(ref oData, "PROPERTY_TYPE", CEnumerator.DBManager.DataTypes.Int, oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_TYPE.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    loParams = new List<string>();
                                    loParams.Add(lnNewId.ToString());
                                    loParams.Add(oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID.ToString());
                                    loParams.Add(oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_TYPE.ToString());
                                    loParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oData));
                                    saSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)(CEnumerator.Masters.Sql.M_MAIL_TMPL_PROPS_SETUP_UPDATE), loParams));
                                }
                                else if (oMailTemplateMaster.mailTemplateDetails[i].OPERATION_ID == (int)CEnumerator.Operations.DELETE)
                                {
                                    // A detail row to delete is identified by template id,
                                    // property id and property type, passed in that order.
                                    loParams = new List<string>();
                                    loParams.Add(lnNewId.ToString());
                                    loParams.Add(oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_ID.ToString());
                                    loParams.Add(oMailTemplateMaster.mailTemplateDetails[i].PROPERTY_TYPE.ToString());
                                    loParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oData));
                                    saSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)(CEnumerator.Masters.Sql.M_MAIL_TMPL_PROPS_SETUP_DELETE), loParams));
                                }
                            }
                        }

                        break;
                    case (int)CEnumerator.Operations.DELETE:
                        lnNewId = oMailTemplateMaster.mailTemplateHeader.TEMPLATE_ID.Value;
                        loParams = new List<string>();
                        loParams.Add(lnNewId.ToString());
                        // Both delete templates receive the same single-item list holding the
                        // template id. Details are queued first so that the header is removed
                        // last.
                        saSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)(CEnumerator.Masters.Sql.M_MAIL_TMPL_PROPS_SETUP_DELS), loParams));
                        saSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTERS, (int)(CEnumerator.Masters.Sql.M_MAIL_TMPL_HDR_DELS), loParams));

                        break;
                }

                // When no statements were built, for example for an unrecognised OPERATION_ID, the
                // database is not called and the result stays Error.
                if (saSqls.Count > 0)
                {
                    lnReturnCode = oDBManager.ExecuteSQL(saSqls);
                }

                // Logging happens only after a successful execution, so a failed write leaves no
                // log entry.
                if (lnReturnCode == CEnumerator.ReturnCode.OK)
                {
                    switch (oMailTemplateMaster.mailTemplateHeader.OPERATION_ID)
                    {
                        case (int)CEnumerator.Operations.ADD:
                            // The ADD log text uses the code from the request and the id reserved
                            // by GetNextId.
                            this.LogOperation(CEnumerator.Masters.Operations.ADD, (int)CEnumerator.Masters.LogResources.Messages.MAIL_TEMPLATE_MASTER_DEFINITION, lnNewId, (oMailTemplateMaster.mailTemplateHeader.TEMPLATE_CODE + " created"));

                            break;

                        case (int)CEnumerator.Operations.MODIFY:

                            oData = new DataSet();
                            CSQLManager.MakeParm(ref oData, "TRANS_MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.Int, oMailTemplateMaster.mailTemplateHeader.TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // MODIFY may not carry the code, so the log text reads CODE from
                            // TRANS_MAIL_TMPL_MSTR by template id after the update has run.
                            oDBManager.GetFieldValue("TRANS_MAIL_TMPL_MSTR", "CODE", ref lsLogDetails, oData);
                            this.LogOperation(CEnumerator.Masters.Operations.MODIFY, (int)CEnumerator.Masters.LogResources.Messages.MAIL_TEMPLATE_MASTER_DEFINITION, lnNewId, (lsLogDetails + " updated"));

                            break;

                        case (int)CEnumerator.Operations.DELETE:

                            oData = new DataSet();
                            CSQLManager.MakeParm(ref oData, "TRANS_MAIL_TMPL_ID", CEnumerator.DBManager.DataTypes.Int, oMailTemplateMaster.mailTemplateHeader.TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            // This CODE lookup runs after the delete statements have already
                            // executed.
                            oDBManager.GetFieldValue("TRANS_MAIL_TMPL_MSTR", "CODE", ref lsLogDetails, oData);
                            this.LogOperation(CEnumerator.Masters.Operations.DELETE, (int)CEnumerator.Masters.LogResources.Messages.MAIL_TEMPLATE_MASTER_DEFINITION, lnNewId, (lsLogDetails + " removed"));

                            break;
                    }
                    // The result of LogOperation is not checked, so once execution succeeded the
                    // method reports OK.
                    lnReturnCode = CEnumerator.ReturnCode.OK;
                }
            }
            catch (Exception oException)
            {
                // The exception message fills message 1 of the MASTERS module, which is added to
                // the baton as an Error. If the exception comes from the logging step after a
                // successful ExecuteSQL, the returned code is already OK.
                loReplacements = new List<string>();
                loReplacements.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTERS, 1, loReplacements, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error);
            }
            finally
            {
                // Running in finally pairs this Leave entry with the Enter entry on every path,
                // including the early return after validation.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                loReplacements = null;

                oData = null;
                odsData = null;
                odrFind = null;
                saSqls = null;
            }
            return lnReturnCode;
        }
    }

}
