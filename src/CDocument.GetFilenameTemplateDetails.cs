/*
 * Builds and reads file name templates for documents. GenerateRuleTextForFileTemplate turns a
 * FileTemplate's ordered detail rows into one T-SQL string expression, using statement 413 to find
 * each property's column, then runs statement 414 with that expression and returns it through
 * sRuleText only if that run does not throw. GetFilenameTemplateDetails fetches template header
 * and detail rows in one batched call keyed by table name. Both methods report problems by adding
 * messages to the shared moBaton instead of throwing, and both log diagnosis entry and exit in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract.Document;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
  
    public partial class CDocument
    {

        /// <summary>
        /// Returns Success or Failed; sRuleText is overwritten only on the full success path, so
        /// callers keep their own value on every failure and on the early success when no template
        /// type is found.
        /// </summary>
        private CEnumerator.ReturnCode GenerateRuleTextForFileTemplate(FileTemplate oFileTemplate, ref string sRuleText)
        {
            // Starts as Failed so every early return below reports failure unless it sets Success
            // first.
            CEnumerator.ReturnCode lenReturn = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMan = null;
            List<string> lostrParameters = null, lilst = null;
            CTools oTools = new CTools(ref moBaton);
            string lsFileNameTemplate = string.Empty, lsFileSeperator = string.Empty, lsSQLQuery = string.Empty, lsDBFieldName = string.Empty, 
                lsValue = string.Empty, lsData = string.Empty;
            List<fileTemplateDetails> lstFTD = null;
            DataSet loDs = null;
            DataRow[] ldr;
            int lnFileTemplateType = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                
                oDbMan = new CDBManager(ref moBaton);

                if (oFileTemplate == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2)); // Invalid input..
                    return lenReturn;
                }

                if (oFileTemplate.fileTemplateHeader != null)
                {
                    // For operation 31 the type comes straight from the header; otherwise it is
                    // read from FILE_NAME_TEMPLATE_HEADER, and a -1 result from that read stops
                    // with message 258. A null header leaves the type at -1.
                    if (oFileTemplate.fileTemplateHeader.OPERATION_ID == 31)
                    {
                        lnFileTemplateType = (int)oFileTemplate.fileTemplateHeader.FILE_NAME_TEMPLATE_TYPE;
                    }
                    else if ((int)oDbMan.GetFieldValue<int>("FILE_NAME_TEMPLATE_HEADER", "FILE_NAME_TEMPLATE_TYPE", ref lnFileTemplateType) == -1)
                    {
                        // Error.. Failed to get RuleType
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 258));
                        return lenReturn;
                    }
                }

                // When no template type has been resolved, this returns Success at once. No
                // expression is built and sRuleText keeps its incoming value.
                if (lnFileTemplateType == -1)
                {
                    lenReturn = CEnumerator.ReturnCode.Success;
                    return lenReturn;
                }

                loDs = new DataSet();
                // Statement 413 supplies the lookup rows that map each PROPERTY_ID to a FIELD_NAME
                // column; if it yields no table or no rows, the method stops with message 227.
                lsSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 413);

                loDs = oDbMan.GetData(lsSQLQuery, false);
                if (loDs == null || loDs.Tables.Count < 1 || loDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RULEENGINE, 227)); // No rules are found..
                    return lenReturn;
                }

                // This marker is written in pairs as the ISNULL fallback and on both sides of
                // every separator literal in the built expression.
                lsData = "*_ZENDAVO_SINGLE_QUOTES_*";

                if (oFileTemplate.fileTemplateDetails != null && oFileTemplate.fileTemplateDetails.Count > 0)
                {
                    // Only details with operation 34 take part, and sorting by SL_NO fixes the
                    // order of the pieces in the final expression.
                    lstFTD = oFileTemplate.fileTemplateDetails.Where(x => x.OPERATION_ID == 34).OrderBy(x => x.SL_NO).ToList();

                    if (lstFTD != null && lstFTD.Count > 0)
                    {
                        for (int lnFTDCounter = 0; lnFTDCounter < lstFTD.Count; lnFTDCounter++)
                        {
                            if (lstFTD[lnFTDCounter].PROPERTY_ID != null)
                            {
                                // A detail whose PROPERTY_ID has no matching lookup row adds
                                // nothing to the expression and is skipped silently.
                                ldr = loDs.Tables[0].Select("PROPERTY_ID= " + lstFTD[lnFTDCounter].PROPERTY_ID);

                                if (ldr != null && ldr.Length > 0)
                                {
                                    // Type 0 uses the column as is, qualified with DI. for
                                    // property 110 and OM. for property 106; type 1 wraps the bare
                                    // column in CAST to NVARCHAR.
                                    if (lstFTD[lnFTDCounter].PROPERTY_TYPE.Value == 0)
                                    {
                                        if (lstFTD[lnFTDCounter].PROPERTY_ID.Value == 110)
                                        {
                                            lsDBFieldName = "DI." + ldr[0]["FIELD_NAME"].ToString();
                                        }
                                        else if (lstFTD[lnFTDCounter].PROPERTY_ID.Value == 106)
                                        {
                                            lsDBFieldName = "OM." + ldr[0]["FIELD_NAME"].ToString();
                                        }
                                        else
                                        {
                                            lsDBFieldName = ldr[0]["FIELD_NAME"].ToString();
                                        }
                                    }
                                    else if (lstFTD[lnFTDCounter].PROPERTY_TYPE.Value == 1)
                                    {
                                        lsDBFieldName = "CAST(" + ldr[0]["FIELD_NAME"].ToString() + " AS NVARCHAR)";
                                    }

                                    // With a start position of 0, SQL Server's SUBSTRING returns
                                    // one character fewer than the length given, so adding 1 keeps
                                    // exactly PROPERTY_LENGTH characters; a length of 5 becomes 6
                                    // and yields 5 characters. Without a length, the column itself
                                    // is passed on for DATALENGTH.
                                    if (lstFTD[lnFTDCounter].PROPERTY_LENGTH != null && lstFTD[lnFTDCounter].PROPERTY_LENGTH > 0)
                                        lsValue = Convert.ToString(lstFTD[lnFTDCounter].PROPERTY_LENGTH + 1);
                                    else
                                    {
                                        if (lstFTD[lnFTDCounter].PROPERTY_TYPE.Value == 0)
                                            lsValue = lsDBFieldName;
                                        else if (lstFTD[lnFTDCounter].PROPERTY_TYPE.Value == 1)
                                            lsValue = ldr[0]["FIELD_NAME"].ToString();
                                    }

                                    // The first piece opens the outer parenthesis and later pieces
                                    // are joined with a leading plus. For example, an OM. column X
                                    // with length 5, then separator _, then a type 1 column Y with
                                    // no length, give "(ISNULL(SUBSTRING(OM.X,0,6),MM)+M_M+
                                    // ISNULL(SUBSTRING(CAST(Y AS NVARCHAR),0,DATALENGTH (Y)),MM)",
                                    // where M stands for the marker.
                                    if (lsFileNameTemplate.Length > 0)
                                    {
                                        if (lstFTD[lnFTDCounter].PROPERTY_LENGTH != null
                                            && lstFTD[lnFTDCounter].PROPERTY_LENGTH > 0)
                                        {
                                            lsFileNameTemplate = lsFileNameTemplate + "+ ISNULL(SUBSTRING(" + lsDBFieldName + ",0," + lsValue + ")" + "," + lsData + lsData + ")";
                                        }
                                        else
                                            lsFileNameTemplate = lsFileNameTemplate + "+ ISNULL(SUBSTRING(" + lsDBFieldName + ",0,DATALENGTH (" + lsValue + ")" + ")" + "," + lsData + lsData + ")";
                                    }
                                    else
                                    {
                                        // A null PROPERTY_LENGTH formats as an empty string, so it
                                        // falls to the DATALENGTH form just like a zero or
                                        // negative length.
                                        if (lstFTD[lnFTDCounter].PROPERTY_LENGTH.ToString().Length > 0)
                                        {
                                            if (lstFTD[lnFTDCounter].PROPERTY_LENGTH > 0)
                                            {
                                                lsFileNameTemplate = "(ISNULL(SUBSTRING(" + lsDBFieldName + ",0," + lsValue + ")" + "," + lsData + lsData + ")";
                                            }
                                            else
                                            {
                                                lsFileNameTemplate = "(ISNULL(SUBSTRING(" + lsDBFieldName + ",0,DATALENGTH (" + lsValue + ")" + ")" + "," + lsData + lsData + ")";
                                            }
                                        }
                                        else
                                        {
                                            lsFileNameTemplate = "(ISNULL(SUBSTRING(" + lsDBFieldName + ",0,DATALENGTH (" + lsValue + ")" + ")" + "," + lsData + lsData + ")";
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Details without a PROPERTY_ID are separators; doubling single
                                // quotes keeps them valid inside a SQL string literal.
                                lsFileSeperator = lstFTD[lnFTDCounter].SEPARATOR.ToString().Replace("'", "''");

                                if (lsFileNameTemplate.Length > 0)
                                    lsFileNameTemplate = lsFileNameTemplate + "+" + lsData + lsFileSeperator + lsData + "+";
                                else
                                    lsFileNameTemplate = "(" + lsData + lsFileSeperator + lsData + "+";
                            }
                        }
                    }
                }

                // A separator always ends with a plus. Dropping the last one here keeps the
                // expression from ending in a dangling operator before the closing parenthesis.
                if (lsFileNameTemplate.EndsWith("+"))
                {
                    lsFileNameTemplate = lsFileNameTemplate.Remove(lsFileNameTemplate.Length - 1);
                }

                lsFileNameTemplate += ")";

                if (lsFileNameTemplate.Length > 0)
                {
                    lilst = new List<string>();
                    lilst.Add(lsFileNameTemplate);
                    lilst.Add("0");

                    // Statement 414 is built from the expression and a literal "0". Its result set
                    // is not read; only whether running it throws decides the outcome, and a throw
                    // gives message 303 and Failed.
                    lsSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 414, lilst);
                    loDs = new DataSet();

                    try
                    {
                        loDs = oDbMan.GetData(lsSQLQuery, false);
                    }
                    catch (Exception)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RULEENGINE, 303));
                        return lenReturn;
                    }
                }

                // Reached only after statement 414 has run without error, so callers receive an
                // expression that the database has already run once.
                sRuleText = lsFileNameTemplate;
                lenReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any other exception is reported as message 1 carrying its text, and the method
                // returns the initial Failed.
                lostrParameters = new List<string>();
                lostrParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 1, lostrParameters));
            }
            finally
            {
                // Runs on every exit, including the early returns, so each entry log has a
                // matching exit log.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDbMan = null;
                lostrParameters = null;
                lilst = null;
            }

            return lenReturn;
        }

        /// <summary>
        /// This method is used to get the FileNameTempalteDetail Information.
        /// </summary>
        public DataResponse GetFilenameTemplateDetails(DataRequest oFileNameTemplateDetailRequest)
        {
            // Returns null when the request or its objectProperties is missing; otherwise returns
            // the batched result of statements 415 and 416, with ProcessStatus set to 1 on success
            // and -1 on invalid input.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDbMan = null;
            List<string> lostrParameters = null, lostrQueryParams = null;
            List<ProcessDetail> lstProcessDetail = new List<ProcessDetail>();
            long lnDocumentID = -1;
            string lsFileNameTemplateHeaderSql = string.Empty, lsFileNameTemplateDetailSql = string.Empty;
            DataResponse loDataResponse = null;
            Dictionary<string, string> dicSQLCol = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                DataResponse lDataResponse = new DataResponse();
                oDbMan = new CDBManager(ref moBaton);

                // A null request or objectProperties sets ProcessStatus to -1 and adds message 2,
                // and the method returns the still-null response.
                if (oFileNameTemplateDetailRequest == null || oFileNameTemplateDetailRequest.objectProperties == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 2)); // Invalid input..

                    moBaton.Messages.ProcessStatus = -1;
                    return loDataResponse;
                }

                dicSQLCol = new Dictionary<string, string>();
                lostrQueryParams = new List<string>();

                // The one query parameter is lnDocumentID, which is still -1 here; the same list
                // is passed to both statements.
                lostrQueryParams.Add(lnDocumentID.ToString());

                lsFileNameTemplateHeaderSql = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 415, lostrQueryParams);
                // The dictionary keys name the header and detail result sets that the batched
                // GetData call returns.
                dicSQLCol.Add("FILE_NAME_TEMPLATE_HDR", lsFileNameTemplateHeaderSql);

                lsFileNameTemplateDetailSql = CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, 416, lostrQueryParams);
                dicSQLCol.Add("FILE_NAME_TEMPLATE_DTL", lsFileNameTemplateDetailSql);

                loDataResponse = new DataResponse();

                loDataResponse = oDbMan.GetData(dicSQLCol, false);

                // ProcessStatus is set only when GetData returns without throwing; the exception
                // path leaves it unchanged.
                moBaton.Messages.ProcessStatus = 1;
            }
            catch (Exception ex)
            {
                // The exception text goes into message 1; loDataResponse stays null if the failure
                // came before GetData returned.
                lostrParameters = new List<string>();
                lostrParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCUMENT, 1, lostrParameters));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiag = null;
                oDbMan = null;
                lostrParameters = null;
                lostrQueryParams = null;
                dicSQLCol = null;
            }

            // The response from GetData is returned as it is, without any filtering or reshaping
            // in this method.
            return loDataResponse;
        }
    }

}
