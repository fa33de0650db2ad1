/*
 * Links a document template to an object or unlinks it, after checking the caller may do so.
 * ManageTemplateObjectLink first calls ValidateManageTemplateObjectLink, then branches on the
 * object type. For type 10 it saves genealogy settings that carry one template entry. For type 5
 * it fills an update DataSet from the project layer with input rows and hands it back for saving.
 * Both methods share the moBaton context for messages, login name and diagnostics, and report
 * outcome only through a ReturnCode.
 */
using System;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using System.Data;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Genealogy;

namespace PelvaNix
{
    public partial class CUtility
    {

        /// <summary>
        /// Returns Success only when validation passes and the branch's save succeeds. An object
        /// type other than 10 or 5 passes validation and returns Success without saving anything.
        /// </summary>
        public CEnumerator.ReturnCode ManageTemplateObjectLink(TemplateObjectLink oTemplateObjectLink)
        {
            // Starts as Failed so every early return and the catch path report failure without
            // setting it again.
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.Failed;
            List<string> lsParams = null;
            GenealogySettings oGenealogySettings = null;
            CGenealogy oGeneology = null;
            CProjects oProject = null;
            DataSet odsSchemaUpdates = null;
            DataRow odrDataRow1 = null;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            try
            {
                // Validation adds its own messages on failure, so a failed check here adds nothing
                // more.
                if (ValidateManageTemplateObjectLink(oTemplateObjectLink) == CEnumerator.ReturnCode.Success)
                {
                    //Genealogy
                    if (oTemplateObjectLink.OBJECT_TYPE == 10)
                    {
                        oGeneology = new CGenealogy(ref moBaton);
                        oGenealogySettings = new GenealogySettings();
                        oGenealogySettings.PROCESS_ID = oTemplateObjectLink.PROCESS_ID;
                        // The object ID is used as the genealogy key, and the template's operation
                        // ID travels inside the single GenoDocTemplates entry.
                        oGenealogySettings.GENO_KEY = (int)oTemplateObjectLink.OBJECT_ID;
                        // Security is already checked by ValidateManageTemplateObjectLink, and
                        // this flag is passed in the settings as 1.
                        oGenealogySettings.SKIP_SECURITY = 1;
                        oGenealogySettings.genoDocTemplates = new List<GenoDocTemplates>();
                        GenoDocTemplates oGenoDocTemplate = new GenoDocTemplates();
                        oGenoDocTemplate.TEMPLATE_ID = oTemplateObjectLink.TEMPLATE_ID;
                        oGenoDocTemplate.OPERATION_ID = oTemplateObjectLink.OPERATION_ID;
                        oGenealogySettings.genoDocTemplates.Add(oGenoDocTemplate);
                        if (oGeneology.SaveGenealogySettings(oGenealogySettings) != CEnumerator.ReturnCode.Success)
                        {
                            // No message is added on this path, so any explanation must come from
                            // SaveGenealogySettings itself.
                            return RetVal;
                        }
                    }
                    //Header
                    else if (oTemplateObjectLink.OBJECT_TYPE == 5)
                    {
                        oProject = new CProjects(ref moBaton);
                        // The DataSet returned for ID 16 must contain the INPUT_MAIN,
                        // ADD_DOC_TEMPLATES and REMOVE_DOC_TEMPLATES tables used below; a missing
                        // table would throw and end in the catch block.
                        odsSchemaUpdates = oProject.GetSchemaUpdateProject(new int[] { 16 });
                        if (odsSchemaUpdates == null)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizcomp, 407));
                            return RetVal;
                        }
                        // Operation 0 adds a template row and operation 2 adds a removal row; both
                        // also add an INPUT_MAIN row that carries the object ID as ORDER_ID. Any
                        // other operation ID adds no rows, yet the update below still runs.
                        if (oTemplateObjectLink.OPERATION_ID == 0)
                        {
                            odrDataRow1 = odsSchemaUpdates.Tables["INPUT_MAIN"].NewRow();
                            odrDataRow1["PROCESS_ID"] = oTemplateObjectLink.PROCESS_ID;
                            odrDataRow1["ORDER_ID"] = oTemplateObjectLink.OBJECT_ID;
                            odsSchemaUpdates.Tables["INPUT_MAIN"].Rows.Add(odrDataRow1);

                            odrDataRow1 = odsSchemaUpdates.Tables["ADD_DOC_TEMPLATES"].NewRow();
                            odrDataRow1["PROCESS_ID"] = oTemplateObjectLink.PROCESS_ID;
                            odrDataRow1["TEMPLATE_ID"] = oTemplateObjectLink.TEMPLATE_ID;
                            odsSchemaUpdates.Tables["ADD_DOC_TEMPLATES"].Rows.Add(odrDataRow1);
                        }
                        else if (oTemplateObjectLink.OPERATION_ID == 2)
                        {
                            odrDataRow1 = odsSchemaUpdates.Tables["INPUT_MAIN"].NewRow();
                            odrDataRow1["PROCESS_ID"] = oTemplateObjectLink.PROCESS_ID;
                            odrDataRow1["ORDER_ID"] = oTemplateObjectLink.OBJECT_ID;
                            odsSchemaUpdates.Tables["INPUT_MAIN"].Rows.Add(odrDataRow1);

                            odrDataRow1 = odsSchemaUpdates.Tables["REMOVE_DOC_TEMPLATES"].NewRow();
                            odrDataRow1["PROCESS_ID"] = oTemplateObjectLink.PROCESS_ID;
                            odrDataRow1["TEMPLATE_ID"] = oTemplateObjectLink.TEMPLATE_ID;
                            odsSchemaUpdates.Tables["REMOVE_DOC_TEMPLATES"].Rows.Add(odrDataRow1);
                        }
                        

                        // AcceptChanges marks every added row as Unchanged before the DataSet is
                        // passed to UpdateProject, so UpdateProject receives the rows in that
                        // state.
                        odsSchemaUpdates.AcceptChanges();
                        if (oProject.UpdateProject(odsSchemaUpdates) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizcomp, 407));
                            return RetVal;
                        }
                    }

                    // Reached only when the chosen branch saved without error, or when no branch
                    // applied.
                    RetVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes Framework message 1 carrying the exception text, and the
                // method returns Failed.
                lsParams = new List<string>();
                lsParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Framework, 1, lsParams));
            }
            finally
            {
                // The finally block runs on early returns too, so diagnostics are recorded for
                // every exit.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Caught);
                oDiag = null;
                oProject = null;
                lsParams = null;
            }

            return RetVal;
        }

        /// <summary>
        /// Returns Success when the link has a template ID, that template's category can be read,
        /// and the user is an admin or holds WRITE on the project security entry for that category.
        /// </summary>
        public CEnumerator.ReturnCode ValidateManageTemplateObjectLink(TemplateObjectLink oTemplateObjectLink)
        {
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.Failed;
            List<string> lsParams = null;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager dbAdmin = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet odsGenetic = new DataSet();
            int nTemplateCategory = -1;
            try
            {
                // TEMPLATE_ID is compared with null, so it is a nullable value; a missing link or
                // template ID adds Bizcomp message 2.
                if (oTemplateObjectLink == null || oTemplateObjectLink.TEMPLATE_ID == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizcomp, 2));
                    return RetVal;
                }

                odsGenetic = new DataSet();
                // Builds one equality parameter on TEMPLATE_ID, which GetFieldValue uses to read
                // TEMPLATE_CATEGORY_ID from TEMPLATE_HEADER.
                CSQLManager.MakeParm(ref odsGenetic, "TEMPLATE_ID", CEnumerator.DBManager.DataTypes.Number, oTemplateObjectLink.TEMPLATE_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                if (dbAdmin.GetFieldValue<int>("TEMPLATE_HEADER", "TEMPLATE_CATEGORY_ID", ref nTemplateCategory, odsGenetic) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Bizcomp, 413));
                    return RetVal;
                }
                
                // Admin users skip both security checks below, whatever the category.
                if (!oTools.IsAdminUser(moBaton.msLoginName))
                {
                    // Category 5 is checked against project security entry 116, and every other
                    // category against entry 43. For example, category 3 leads to the check on 43.
                    if (nTemplateCategory == 5)
                    {
                        CSecurity oSecurityObj = new CSecurity(ref moBaton);
                        if (oSecurityObj.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.Project, 116, CEnumerator.Masters.Security.WRITE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                        {
                            // A denied check returns Failed without adding a message here.
                            return RetVal;
                        }
                    }
                    else
                    {
                        CSecurity oSecurityObj = new CSecurity(ref moBaton);
                        if (oSecurityObj.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.Project, 43, CEnumerator.Masters.Security.WRITE, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                        {
                            return RetVal;
                        }
                    }

                }

                RetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                lsParams = new List<string>();
                lsParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Framework, 1, lsParams));
            }
            finally
            {
                // Runs on every exit, including the early returns above, so diagnostics are always
                // recorded.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Caught);
                oDiag = null;
                dbAdmin = null; 
                lsParams = null;
                oTools = null;
                odsGenetic = null;
            }
            return RetVal;
        }
    }
}
