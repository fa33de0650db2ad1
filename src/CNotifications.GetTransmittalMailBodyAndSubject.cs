/*
 * Builds the subject and HTML body of a transmittal notification mail from the caller's template
 * text and from database data. Both main methods first replace <<NAME>> tags in the subject and
 * body with the object's custom property values. They then run both strings through the shared
 * message interpreter and turn line breaks into <br>. Next they load the mail template's field
 * list and fetch the transmittal's document rows, whose columns they rename, drop and reorder to
 * match that list. The rows are rendered as an HTML table and placed where the body had <<Insert
 * Table>>. GetCustomPropretyValue supplies the caption data that both methods merge into the
 * property rows before the tags are filled.
 */
using System;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace PelvaNix
{
    public partial class CNotifications
    {

        /// <summary>
        /// Returns 1 when done, or -1 when the message interpreter reports an error or an exception
        /// is caught; the exception text is then added to moBaton.Messages. mailsubject and
        /// mailmessage are the input templates and also the outputs. Each is overwritten only when
        /// its new value is not blank. A non-empty sDocumentIDs limits the table to those
        /// documents.
        /// </summary>
        public int GetTransmittalMailBodyAndSubject(int iTrans_id, ref string mailsubject, ref string mailmessage, string sDocumentIDs, int imailTemplateID, int sendOutLook, int LinkConfigured)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string errmsg = string.Empty;
            string ltrdocumentnumber = string.Empty;
            string subject = string.Empty;
            string mailmessageDB = string.Empty;
            string strmessagepath = string.Empty;
            string filepath = string.Empty;
            string notes = string.Empty;
            string custompropName = string.Empty;
            string custompropValue = string.Empty;
            string custampropdatetime = string.Empty;
            string charIDs = string.Empty;
            string dateval = string.Empty;
            string[] oSendText;
            DataSet dsTransmittalInfo;
            DataSet dsTransmittalDetails = new DataSet();
            DataSet dsTransmittalTransferDetails = new DataSet();
            DataSet dsTransmittalMailInfo = new DataSet();

            System.Collections.Generic.List<string> lstData;
            System.Collections.Generic.List<string> lstPars;
            DataRow[] foundRows;
            DataSet dsDuplicateTransAttachment = null;
            var dtTransferAttachment = new System.Data.DataTable();
            DataSet dsFiles = new DataSet();
            string customproperty = string.Empty;
            string customTableHtml = string.Empty;
            CCustomProperties moCustprop = new CCustomProperties(ref moBaton);
            CUtility moUtility = new CUtility(ref moBaton);
            CTransmittal moTransmittal = new CTransmittal(ref moBaton);
            CDBManager moDBManager = null;
            DataSet dsTransmittalFieldCaption = null;
            DataTable dtDistinctDocuments = null;
            CTools moTools = new CTools(ref moBaton);
            List<Wrench_Shared.CEnumerator.Transmittal.TransmittalProperties> transProperties = null;

            try
            {
                moDBManager = new CDBManager(ref moBaton);
                // Paired with the Exit call in finally, which runs on every path out of the
                // method, including the early -1 return after a failed interpretation.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // The tag pass runs only when a subject was supplied. With an empty subject the
                // body is not touched here either, and only the table insertion at the end can
                // change mailmessage.
                if (mailsubject.Length > 0)
                {
                    subject = mailsubject;
                    mailmessageDB = mailmessage;
                    // The table tag is swapped for an internal token before any tag replacement,
                    // so the << >> passes below leave it alone. The token is replaced with the
                    // rendered HTML table at the very end.
                    if (mailmessageDB.Contains("<<Insert Table>>"))
                    {
                        mailmessageDB = mailmessageDB.Replace("<<Insert Table>>", "@#@AR_**_AR@#@");
                    }

                    #region CustomPropertyMerging
                    var pSearchResult = new DataSet();
                    // Reads the transmittal's custom property rows at revision 0. The tag pass
                    // runs only when this call reports EXECUTED and returns at least one row.
                    if (moCustprop.GetCustomProperties(CEnumerator.Objects.TRANSMITTALS, iTrans_id, 0, ref pSearchResult) == CEnumerator.ReturnCode.EXECUTED && pSearchResult != null && pSearchResult.Tables.Count > 0 && pSearchResult.Tables[0].Rows.Count > 0)
                    {
                        // The return code is not checked; the caption merge is attempted only if a
                        // set with at least one table came back.
                        GetCustomPropretyValue((int)CEnumerator.Objects.TRANSMITTALS, iTrans_id, 0, ref dsTransmittalFieldCaption, ref errmsg);
                        if (dsTransmittalFieldCaption != null && dsTransmittalFieldCaption.Tables.Count > 0)
                        {
                            // Keying the property rows on CHAR_ID lets Merge copy each
                            // LOV_DESCRIPTION onto the property row that has the same CHAR_ID.
                            pSearchResult.Tables[0].PrimaryKey = new System.Data.DataColumn[] { pSearchResult.Tables[0].Columns["CHAR_ID"] };
                            // ToTable(true, ...) keeps only distinct CHAR_ID and LOV_DESCRIPTION
                            // pairs, so repeated caption rows collapse before the merge.
                            pSearchResult.Tables[0].Merge(new DataView(dsTransmittalFieldCaption.Tables[0]).ToTable(true, new string[] { "CHAR_ID", "LOV_DESCRIPTION" }));
                        }

                        foreach (DataRow drItem in pSearchResult.Tables[0].Rows)
                        {
                            // Each property yields a tag built from its trimmed name. For example,
                            // a property named Due Date becomes <<Due Date>>, and Replace swaps
                            // every occurrence of that tag.
                            dateval = "<<" + drItem["CHAR_NAME"].ToString().Trim() + ">>";
                            if (!string.IsNullOrWhiteSpace(mailmessageDB) && mailmessageDB.Contains(dateval))
                            {
                                // List-of-values properties (LOV_TYPE 1) show their description
                                // instead of the stored value. Once that replacement has run the
                                // tag is gone, so the DATA_TYPE branch that follows has nothing
                                // left to replace.
                                if (drItem["LOV_TYPE"].ToString().Trim().Equals("1"))
                                {
                                    mailmessageDB = mailmessageDB.Replace(dateval, drItem["LOV_DESCRIPTION"].ToString().Trim());
                                }
                                // Date properties go in exactly as stored, trimmed, with no time
                                // zone conversion in this method.
                                if (drItem["DATA_TYPE"].ToString().Trim() == ((int)CEnumerator.CustomPropertyDataType.DATETIME).ToString())
                                {
                                    custampropdatetime = drItem["CHAR_VALUE"].ToString().Trim();
                                    mailmessageDB = mailmessageDB.Replace(dateval, custampropdatetime);
                                }
                                else
                                {
                                    mailmessageDB = mailmessageDB.Replace(dateval, drItem["CHAR_VALUE"].ToString().Trim());
                                }
                            }

                            // The subject gets the same substitution but has no separate date
                            // branch: every property that is not a list of values uses CHAR_VALUE.
                            if (!string.IsNullOrWhiteSpace(subject) && subject.Contains(dateval))
                            {
                                if (drItem["LOV_TYPE"].ToString().Trim().Equals("1"))
                                {
                                    subject = subject.Replace(dateval, drItem["LOV_DESCRIPTION"].ToString().Trim());
                                }
                                else
                                {
                                    subject = subject.Replace(dateval, drItem["CHAR_VALUE"].ToString().Trim());
                                }
                            }
                        }
                    }
                    #endregion CustomPropertyMerging

                    pSearchResult = null;
                    var dsMessageInterpreter = new DataSet();
                    // The interpreter schema supplies the INPUT_MAIN and INPUT_OBJECTS tables. A
                    // single process row (PROCESS_ID 1) links the transmittal object type to this
                    // transmittal id, with both routing ids set to 0.
                    dsMessageInterpreter = moUtility.GetSchemaMessageInterpreter();

                    oSendText = new string[2];
                    oSendText[0] = subject;
                    oSendText[1] = mailmessageDB;
                    var dr = dsMessageInterpreter.Tables["INPUT_MAIN"].NewRow();
                    dr["PROCESS_ID"] = 1;
                    dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.TRANSMITTALS;
                    dsMessageInterpreter.Tables["INPUT_MAIN"].Rows.Add(dr);
                    dr = dsMessageInterpreter.Tables["INPUT_OBJECTS"].NewRow();
                    dr["PROCESS_ID"] = 1;
                    dr["OBJECT_ID"] = iTrans_id;
                    dr["ROUTING_ID"] = 0;
                    dr["ROUTING_SUB_ID"] = 0;
                    dsMessageInterpreter.Tables["INPUT_OBJECTS"].Rows.Add(dr);
                    // MessageInterpreter works on oSendText in place: index 0 holds the subject
                    // and index 1 the body, and both are read back from the same array below.
                    if (moUtility.MessageInterpreter(ref oSendText, ref dsMessageInterpreter, null) == CEnumerator.ReturnCode.ERROR)
                    {
                        subject = string.Empty;
                        return -1;
                    }
                    if (oSendText != null && oSendText.Length > 0)
                    {
                        subject = oSendText[0];
                        // "\r\n" must be replaced before "\n". For "a\r\nb" this order gives
                        // "a<br>b", while the reverse order would leave "a\r<br>b".
                        var linebreakRetSpaceC = "\r\n";
                        subject = subject.Replace(linebreakRetSpaceC, "<br>");
                        var linebreakN = "\n";
                        subject = subject.Replace(linebreakN, "<br>");
                    }

                    if (oSendText != null && oSendText.Length > 1)
                    {
                        mailmessageDB = oSendText[1];
                        var linebreakRetSpaceC = "\r\n";
                        mailmessageDB = mailmessageDB.Replace(linebreakRetSpaceC, "<br>");
                        var linebreakN = "\n";
                        mailmessageDB = mailmessageDB.Replace(linebreakN, "<br>");
                    }

                    if (!string.IsNullOrEmpty(notes))
                    {
                        mailmessageDB += "<br>" + notes;
                    }
                }

                #region GetTransmittalDetails
                // The table is built only when this details call returns EXECUTED. Otherwise the
                // method still returns 1, with only the tag-filled text.
                transProperties = new List<Wrench_Shared.CEnumerator.Transmittal.TransmittalProperties>();
                transProperties.Add(CEnumerator.Transmittal.TransmittalProperties.ALL);
                transProperties.Add(CEnumerator.Transmittal.TransmittalProperties.ALL_CUSTPROPS);

                if (moTransmittal.GetTransmittalDetails(iTrans_id, ref dsTransmittalDetails, transProperties, true) == CEnumerator.ReturnCode.EXECUTED)
                {
                    lstData = new System.Collections.Generic.List<string>();
                    lstPars = new System.Collections.Generic.List<string>();
                    lstPars.Add(imailTemplateID.ToString());
                    // Loads the rows of the chosen mail template. The code below reads FIELD_NAME,
                    // FIELD_CAPTION and SLNO from them.
                    lstData.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTALS, (int)CEnumerator.TransmittalsSQL.GET_TRANSMITTALMAILTEMPLATETABLEDATA, lstPars));

                    dsTransmittalMailInfo = moDBManager.GetData(lstData, false);

                    if (dsTransmittalMailInfo != null && dsTransmittalMailInfo.Tables.Count > 0 && dsTransmittalMailInfo.Tables[0].Rows.Count > 0)
                    {
                        if (dsTransmittalMailInfo.Tables.Count > 0 && dsTransmittalMailInfo.Tables[0].Rows.Count > 0)
                        {
                            // Joins the template fields whose names start with CHAR_, separated by
                            // commas. For example, rows CHAR_4, DOC_NO and CHAR_9 give
                            // "CHAR_4,CHAR_9", which is passed to the document details call.
                            charIDs = string.Join(",", dsTransmittalMailInfo.Tables[0].AsEnumerable()
                            .Where(x => x.Field<string>("FIELD_NAME").StartsWith("CHAR_"))
                            .Select(x => x.Field<string>("FIELD_NAME")));
                        }

                        // A one-row table holding TRANS_ID and SERVER_ID is the input set for the
                        // document details call. The int columns accept the string values through
                        // DataRow conversion.
                        var TransmittalTable = new System.Data.DataTable();
                        var TransmittalSet = new DataSet();

                        TransmittalTable.Columns.Add("TRANS_ID", typeof(int));
                        TransmittalTable.Columns.Add("SERVER_ID", typeof(int));

                        var drTransmittal = TransmittalTable.NewRow();
                        drTransmittal["TRANS_ID"] = iTrans_id.ToString();
                        drTransmittal["SERVER_ID"] = moBaton.iServerId.ToString();

                        TransmittalTable.Rows.Add(drTransmittal);
                        TransmittalSet.Tables.Add(TransmittalTable);
                        dsTransmittalMailInfo.Tables[0].TableName = "DOC_DETAILS";

                        #region GetTransmittalDocumentRelatedDetailsForMailSending
                        // The call refills dsTransmittalDetails. The method throws only when the
                        // call fails and has also set errmsg, so a failure with an empty errmsg
                        // carries on with whatever the set holds.
                        var returntype = GetTransmittalDocumentRelatedDetailsForMailSending(TransmittalSet, charIDs, ref dsTransmittalDetails, ref errmsg);
                        if (returntype != 1 && !string.IsNullOrWhiteSpace(errmsg))
                            throw new Exception(errmsg);
                        #endregion GetTransmittalDocumentRelatedDetailsForMailSending
                        if (dsTransmittalMailInfo.Tables.Count > 0)
                        {
                            dsTransmittalMailInfo.Tables[0].TableName = "MAIL_DETAILS";
                        }

                        // DefaultView.ToTable makes a copy, because a DataTable that already
                        // belongs to one DataSet cannot be added to another.
                        dsTransmittalTransferDetails.Tables.Add(dsTransmittalMailInfo.Tables["MAIL_DETAILS"].DefaultView.ToTable());

                        // With document ids such as "12,15", only DOC_DETAILS rows whose IDOC_ID
                        // is in that list are kept. When no row matches, the table is left
                        // unfiltered.
                        if (sDocumentIDs.Length > 0)
                        {
                            dsDuplicateTransAttachment = new DataSet();
                            if (dsTransmittalDetails != null)
                            {
                                if (dsTransmittalDetails != null && dsTransmittalDetails.Tables.Count > 0 && dsTransmittalDetails.Tables[0].Rows.Count > 0)
                                {
                                    foundRows = dsTransmittalDetails.Tables["DOC_DETAILS"].Select("IDOC_ID in (" + sDocumentIDs + ")");

                                    if (foundRows != null && foundRows.Length > 0)
                                    {
                                        // The matching rows are copied into a separate set first,
                                        // because Clear on DOC_DETAILS would otherwise remove the
                                        // very rows being merged back.
                                        dsDuplicateTransAttachment.Merge(foundRows);
                                        dsTransmittalDetails.Tables["DOC_DETAILS"].Clear();
                                        dsTransmittalDetails.Tables["DOC_DETAILS"].Merge(dsDuplicateTransAttachment.Tables[0]);
                                    }
                                }
                            }
                        }
                        dsTransmittalDetails.AcceptChanges();

                        DataRow[] foundSubstitution = null;
                        // Renames each detail column whose name matches a template FIELD_NAME to
                        // that row's FIELD_CAPTION. For example, CHAR_4 becomes Revision when a
                        // template row maps CHAR_4 to Revision. Single quotes are doubled so the
                        // name stays a valid string literal in the Select filter.
                        for (int count = 0; count < dsTransmittalDetails.Tables["DOC_DETAILS"].Columns.Count; count++)
                        {
                            foundSubstitution = dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Select("FIELD_NAME ='" + dsTransmittalDetails.Tables["DOC_DETAILS"].Columns[count].ColumnName.Replace("'", "''") + "'");
                            if (foundSubstitution != null && foundSubstitution.Length > 0)
                            {
                                dsTransmittalDetails.Tables["DOC_DETAILS"].Columns[count].ColumnName = foundSubstitution[0]["FIELD_CAPTION"].ToString();
                            }
                        }
                        dsTransmittalDetails.AcceptChanges();

                        // The primary key is cleared first because a column that is part of the
                        // primary key cannot be removed from the table.
                        dsTransmittalDetails.Tables["DOC_DETAILS"].PrimaryKey = null;

                        // Walks backwards so that each removal does not shift the columns still to
                        // be checked. A column whose name is not now a FIELD_CAPTION is removed,
                        // but the loop stops above index 0, so the first column is kept either
                        // way.
                        for (int count = dsTransmittalDetails.Tables["DOC_DETAILS"].Columns.Count - 1; count > 0; count--)
                        {
                            foundSubstitution = dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Select("FIELD_CAPTION ='" + dsTransmittalDetails.Tables["DOC_DETAILS"].Columns[count].ColumnName.Replace("'", "''") + "'");
                            if (foundSubstitution == null || foundSubstitution.Length == 0)
                            {
                                dsTransmittalDetails.Tables["DOC_DETAILS"].Columns.Remove(dsTransmittalDetails.Tables["DOC_DETAILS"].Columns[count]);
                            }
                        }
                        // TRANS_ID is dropped if it survived the caption filter, so it never
                        // appears in the mail table.
                        if (dsTransmittalDetails.Tables["DOC_DETAILS"].Columns.Contains("TRANS_ID"))
                        {
                            dsTransmittalDetails.Tables["DOC_DETAILS"].Columns.Remove(dsTransmittalDetails.Tables["DOC_DETAILS"].Columns["TRANS_ID"]);
                        }

                        int index = 0;
                        // Moves each captioned column to its 1-based SLNO position, applying
                        // template rows in order, so a later move can shift columns placed
                        // earlier. SLNO values that are empty, not numeric, 0 or above the column
                        // count are skipped; with 5 columns, for example, SLNO 6 is ignored.
                        for (int count = 0; count < dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Rows.Count; count++)
                        {
                            if (dsTransmittalDetails.Tables["DOC_DETAILS"].Columns.Contains(dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Rows[count]["FIELD_CAPTION"].ToString()) && dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Rows[count]["SLNO"].ToString().Length > 0)
                            {
                                if (int.TryParse(dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Rows[count]["SLNO"].ToString(), out index) && index > 0 && index <= dsTransmittalDetails.Tables["DOC_DETAILS"].Columns.Count)
                                //index - 1 bcz of array structure indexing starts with 0.
                                    dsTransmittalDetails.Tables["DOC_DETAILS"].Columns[dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Rows[count]["FIELD_CAPTION"].ToString()].SetOrdinal(index - 1);
                            }
                        }
                        dsTransmittalDetails.AcceptChanges();

                        // The rendered HTML is held until the token replacement after this block.
                        customTableHtml = moTools.CreateHTMLTable(dsTransmittalDetails.Tables["DOC_DETAILS"], true);
                    }
                }

                    // Blank results leave the caller's strings unchanged. When no subject was
                    // given, mailmessage is therefore still the caller's original text at this
                    // point.
                    if (!string.IsNullOrWhiteSpace(subject))
                    {
                        mailsubject = subject;
                    }
                    if (!string.IsNullOrWhiteSpace(mailmessageDB))
                    {
                        mailmessage = mailmessageDB;
                    }
                    // The table goes in only where the internal token is present, with blank lines
                    // around it. The tag pass adds that token for <<Insert Table>>; without the
                    // token, the built table is not used.
                    if (!string.IsNullOrWhiteSpace(customTableHtml) && mailmessage.Contains("@#@AR_**_AR@#@"))
                    {
                        mailmessage = mailmessage.Replace("@#@AR_**_AR@#@", "\r\n\n" + customTableHtml + "\r\n\n");
                    }
                #endregion GetTransmittalDetails

                return 1;
            }
            catch (Exception exc)
            {
                // Exceptions are reported through moBaton.Messages with their raw text and a -1
                // result, and are not rethrown.
                moBaton.Messages.Add(exc.Message);
                return -1;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                dsTransmittalInfo = null;
                dsTransmittalDetails = null;
                dsTransmittalMailInfo = null;
                dsTransmittalTransferDetails = null;
                oSendText = null;
                lstData = null;
                lstPars = null;
                foundRows = null;
                dsDuplicateTransAttachment = null;
                dsTransmittalFieldCaption = null;
                moUtility = null;
                moCustprop = null;
                moTransmittal = null;
                moDBManager = null;
                dsTransmittalFieldCaption = null;
                dtDistinctDocuments = null;
                dtTransferAttachment = null;
                moTools = null;
            }
        }

        /// <summary>
        /// Runs the object custom property query for the given type, id and revision and hands back
        /// the whole result set. Returns 1 on success. On an exception it returns -1 with the
        /// message in errorMessage, and objectCustomProperties is not assigned. Both callers here
        /// ignore the return code and check the set for tables instead.
        /// </summary>
        public int GetCustomPropretyValue(int objectType, int objectId, int objectRevisionNumber, ref DataSet objectCustomProperties, ref string errorMessage)
        {

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            int iRetVal = -1;
            System.Collections.Generic.List<string> lstPars;
            string strQuery = string.Empty;
            CDBManager moDBManager = new CDBManager(ref moBaton);

            try
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                lstPars = new System.Collections.Generic.List<string>();
                lstPars.Add(objectType.ToString());
                lstPars.Add(objectId.ToString());
                lstPars.Add(objectRevisionNumber.ToString());
                // The parameters fill the SQL template in the order object type, object id,
                // revision.
                strQuery = CSQLManager.GetSQL(CEnumerator.Modules.OBJECTS, (int)CEnumerator.ObjectsSQL.GET_OBJECT_CUSTOM_PROPERTIES, lstPars);
                objectCustomProperties = moDBManager.GetData(strQuery, false);

                iRetVal = 1;
            }
            catch (Exception exc)
            {
                errorMessage = exc.Message;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                lstPars = null;
                moDBManager = null;
            }
            return iRetVal;
        }


        /// <summary>
        /// Works like the method above, but tags are filled for any object type while the document
        /// table is built only for transmittals. It returns EXECUTED on success, or ERROR when the
        /// interpreter fails. When an exception is caught, a formatted notifications error message
        /// is added to moBaton.Messages. In this version, date properties are converted to the
        /// client time zone and the template is read only for a positive template id.
        /// </summary>
        public CEnumerator.ReturnCode GetTransmittalMailBodyAndSubjectNew(CEnumerator.Objects eObject, int iObjectID, int imailTemplateID,
            ref string mailsubject, ref string mailmessage, string sDocumentIDs)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string errmsg = string.Empty;
            string subject = string.Empty;
            string mailmessageDB = string.Empty;
            string customTableHtml = string.Empty;
            string notes = string.Empty;
            string dateval = string.Empty;

            string custampropdatetime = string.Empty;
            string charIDs = string.Empty;
            string[] oSendText;
            System.Data.DataSet dsTransmittalMailInfo = new System.Data.DataSet();

            System.Collections.Generic.List<string> lstData;
            System.Collections.Generic.List<string> lstPars;
            System.Collections.Generic.List<string> lstErrors = null;
            DataRow[] foundRowsTransmittal;
            DataRow[] foundSubstitution;
            DataSet dsTransmittalDetails = new DataSet();
            DataSet dsTransmittalTransferDetails = new DataSet();
            DataSet dsDuplicateTransAttachment = null;
            DataSet dsTransmittalFieldCaption = null;
            CDBManager moDBManager = null;
            var dtTransferAttachment = new System.Data.DataTable();
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ERROR;
            CCustomProperties moCustprop = new CCustomProperties(ref moBaton);
            CUtility moUtility = new CUtility(ref moBaton);
            CTransmittal moTransmittal = new CTransmittal(ref moBaton);
            CTools moTools = new CTools(ref moBaton);
            List<CEnumerator.Transmittal.TransmittalProperties> transProperties = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                moDBManager = new CDBManager(ref moBaton);

                // As above, the tag pass runs only when a subject was supplied; with an empty
                // subject the body is left for the table step alone.
                if (mailsubject.Length > 0)
                {
                    subject = mailsubject;
                    mailmessageDB = mailmessage;
                    if (mailmessageDB.Contains("<<Insert Table>>"))
                    {
                        mailmessageDB = mailmessageDB.Replace("<<Insert Table>>", "@#@AR_**_AR@#@");
                    }

                    #region CustomPropertyMerging
                    var pSearchResult = new DataSet();
                    // Reads the custom properties for the given object type and id at revision 0.
                    if (moCustprop.GetCustomProperties(eObject, iObjectID, 0, ref pSearchResult) == CEnumerator.ReturnCode.EXECUTED && pSearchResult != null && pSearchResult.Tables.Count > 0 && pSearchResult.Tables[0].Rows.Count > 0)
                    {
                        GetCustomPropretyValue((int)eObject, iObjectID, 0, ref dsTransmittalFieldCaption, ref errmsg);
                        if (dsTransmittalFieldCaption != null && dsTransmittalFieldCaption.Tables.Count > 0)
                        {
                            pSearchResult.Tables[0].PrimaryKey = new System.Data.DataColumn[] { pSearchResult.Tables[0].Columns["CHAR_ID"] };
                            pSearchResult.Tables[0].Merge(new DataView(dsTransmittalFieldCaption.Tables[0]).ToTable(true, new string[] { "CHAR_ID", "LOV_DESCRIPTION" }));
                        }

                        for (int i = 0; i < pSearchResult.Tables[0].Rows.Count; i++)
                        {
                            dateval = "<<" + pSearchResult.Tables[0].Rows[i]["CHAR_NAME"].ToString().Trim() + ">>";
                            if (!string.IsNullOrWhiteSpace(mailmessageDB) && mailmessageDB.Contains(dateval))
                            {
                                if (pSearchResult.Tables[0].Rows[i]["LOV_TYPE"].ToString().Trim().Equals("1"))
                                {
                                    mailmessageDB = mailmessageDB.Replace(dateval, pSearchResult.Tables[0].Rows[i]["LOV_DESCRIPTION"].ToString().Trim());
                                }
                                // A non-empty date value is converted from the server's local time
                                // zone to moBaton.clientTimeZone before it is inserted. An empty
                                // date value falls to the else branch, which replaces the tag with
                                // an empty string.
                                if (pSearchResult.Tables[0].Rows[i]["DATA_TYPE"].ToString().Trim() == ((int)CEnumerator.CustomPropertyDataType.DATETIME).ToString() && pSearchResult.Tables[0].Rows[i]["CHAR_VALUE"].ToString().Length > 0)
                                {
                                    custampropdatetime = CSQLManager.ConvertTimeZone(pSearchResult.Tables[0].Rows[i]["CHAR_VALUE"].ToString().Trim(), TimeZoneInfo.Local, moBaton.clientTimeZone);
                                    mailmessageDB = mailmessageDB.Replace(dateval, custampropdatetime);
                                }
                                else
                                {
                                    mailmessageDB = mailmessageDB.Replace(dateval, pSearchResult.Tables[0].Rows[i]["CHAR_VALUE"].ToString().Trim());
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(subject) && subject.Contains(dateval))
                            {
                                if (pSearchResult.Tables[0].Rows[i]["LOV_TYPE"].ToString().Trim().Equals("1"))
                                {
                                    subject = subject.Replace(dateval, pSearchResult.Tables[0].Rows[i]["LOV_DESCRIPTION"].ToString().Trim());
                                }
                                else if (pSearchResult.Tables[0].Rows[i]["DATA_TYPE"].ToString().Trim() == ((int)CEnumerator.CustomPropertyDataType.DATETIME).ToString() && pSearchResult.Tables[0].Rows[i]["CHAR_VALUE"].ToString().Length > 0)
                                {
                                    custampropdatetime = CSQLManager.ConvertTimeZone(pSearchResult.Tables[0].Rows[i]["CHAR_VALUE"].ToString().Trim(), TimeZoneInfo.Local, moBaton.clientTimeZone);
                                    subject = subject.Replace(dateval, custampropdatetime);
                                }
                                else
                                {
                                    subject = subject.Replace(dateval, pSearchResult.Tables[0].Rows[i]["CHAR_VALUE"].ToString().Trim());
                                }
                            }
                        }
                    }
                    #endregion CustomPropertyMerging

                    pSearchResult = null;
                    var dsMessageInterpreter = new DataSet();
                    dsMessageInterpreter = moUtility.GetSchemaMessageInterpreter();

                    oSendText = new string[2];
                    oSendText[0] = subject;
                    oSendText[1] = mailmessageDB;

                    var dr = dsMessageInterpreter.Tables["INPUT_MAIN"].NewRow();
                    dr["PROCESS_ID"] = 1;
                    // OBJECT_TYPE is filled only for transmittals; for any other type the column
                    // keeps its default value in the new row.
                    if (eObject == CEnumerator.Objects.TRANSMITTALS)
                    {
                        dr["OBJECT_TYPE"] = (int)CEnumerator.Objects.TRANSMITTALS;
                    }
                    dsMessageInterpreter.Tables["INPUT_MAIN"].Rows.Add(dr);
                    dr = dsMessageInterpreter.Tables["INPUT_OBJECTS"].NewRow();
                    dr["PROCESS_ID"] = 1;
                    dr["OBJECT_ID"] = iObjectID;
                    dr["ROUTING_ID"] = 0;
                    dr["ROUTING_SUB_ID"] = 0;
                    dsMessageInterpreter.Tables["INPUT_OBJECTS"].Rows.Add(dr);
                    // The interpreter's ERROR result becomes this method's result directly, with
                    // the subject cleared and the ref strings left as the caller passed them.
                    eReturnCode = moUtility.MessageInterpreter(ref oSendText, ref dsMessageInterpreter, null);
                    if (eReturnCode == CEnumerator.ReturnCode.ERROR)
                    {
                        subject = string.Empty;
                        return eReturnCode;
                    }
                    if (oSendText != null && oSendText.Length > 0)
                    {
                        subject = oSendText[0];
                        var linebreakRetSpaceC = "\r\n";
                        subject = subject.Replace(linebreakRetSpaceC, "<br>");
                        var linebreakN = "\n";
                        subject = subject.Replace(linebreakN, "<br>");
                    }

                    if (oSendText != null && oSendText.Length > 1)
                    {
                        mailmessageDB = oSendText[1];
                        var linebreakRetSpaceC = "\r\n";
                        mailmessageDB = mailmessageDB.Replace(linebreakRetSpaceC, "<br>");
                        var linebreakN = "\n";
                        mailmessageDB = mailmessageDB.Replace(linebreakN, "<br>");
                    }

                    if (!string.IsNullOrEmpty(notes))
                    {
                        mailmessageDB += "<br>" + notes;
                    }
                }

                // With a template id of 0 or less, no template rows are loaded and the table step
                // below is skipped.
                if (imailTemplateID > 0)
                {
                    lstData = new System.Collections.Generic.List<string>();
                    lstPars = new System.Collections.Generic.List<string>();
                    lstPars.Add(imailTemplateID.ToString());
                    lstData.Add(CSQLManager.GetSQL(CEnumerator.Modules.TRANSMITTALS, (int)CEnumerator.TransmittalsSQL.GET_TRANSMITTALMAILTEMPLATETABLEDATA, lstPars));

                    dsTransmittalMailInfo = moDBManager.GetData(lstData, false);
                }

                // Resets the result so the value from the interpreter call does not carry into the
                // later steps.
                eReturnCode = CEnumerator.ReturnCode.ERROR;

                #region Transmittal
                if (eObject == CEnumerator.Objects.TRANSMITTALS)
                {
                    #region GetTransmittalDetails
                    transProperties = new List<CEnumerator.Transmittal.TransmittalProperties>();
                    transProperties.Add(CEnumerator.Transmittal.TransmittalProperties.ALL);
                    transProperties.Add(CEnumerator.Transmittal.TransmittalProperties.ALL_CUSTPROPS);

                    // The result is kept. If the details lookup below fails, the method returns
                    // ERROR.
                    eReturnCode = moTransmittal.GetTransmittalDetails(iObjectID, ref dsTransmittalDetails, transProperties, true);

                    if (sDocumentIDs.Length > 0)
                    {
                        dsDuplicateTransAttachment = new DataSet();
                        if (dsTransmittalDetails != null)
                        {
                            if (dsTransmittalDetails != null && dsTransmittalDetails.Tables.Count > 0 && dsTransmittalDetails.Tables[0].Rows.Count > 0)
                            {
                                // Same filter as in the first method: only rows whose IDOC_ID is
                                // in the list remain, and the table stays whole when none match.
                                foundRowsTransmittal = dsTransmittalDetails.Tables["DOC_DETAILS"].Select("IDOC_ID in (" + sDocumentIDs + ")");

                                if (foundRowsTransmittal != null && foundRowsTransmittal.Length > 0)
                                {
                                    dsDuplicateTransAttachment.Merge(foundRowsTransmittal);
                                    dsTransmittalDetails.Tables["DOC_DETAILS"].Clear();
                                    dsTransmittalDetails.Tables["DOC_DETAILS"].Merge(dsDuplicateTransAttachment.Tables[0]);
                                }
                            }
                        }
                    }
                    // The document table is renamed to OBJECT_DETAILS, with or without filtering.
                    if (dsTransmittalDetails.Tables.Contains("DOC_DETAILS"))
                        dsTransmittalDetails.Tables["DOC_DETAILS"].TableName = "OBJECT_DETAILS";
                    dsTransmittalDetails.AcceptChanges();
                    #endregion GetTransmittalDetails
                }
                #endregion Transmittal

                // The column mapping runs only for transmittals whose template has rows. Otherwise,
                // customTableHtml stays empty and no table is inserted.
                if (eObject == CEnumerator.Objects.TRANSMITTALS && dsTransmittalMailInfo != null && dsTransmittalMailInfo.Tables.Count > 0 && dsTransmittalMailInfo.Tables[0].Rows.Count > 0)
                {
                    #region Transmittal
                    if (eObject == CEnumerator.Objects.TRANSMITTALS)
                    {
                        if (dsTransmittalMailInfo.Tables.Count > 0 && dsTransmittalMailInfo.Tables[0].Rows.Count > 0)
                        {
                            charIDs = string.Join(",", dsTransmittalMailInfo.Tables[0].AsEnumerable()
                            .Where(x => x.Field<string>("FIELD_NAME").StartsWith("CHAR_"))
                            .Select(x => x.Field<string>("FIELD_NAME")));
                        }

                        // The template table is named DOC_DETAILS during the details call and
                        // renamed MAIL_DETAILS afterwards, matching the first method.
                        dsTransmittalMailInfo.Tables[0].TableName = "DOC_DETAILS";

                        #region GetTransmittalDocumentRelatedDetailsForMailSending
                        // The newer details call takes the transmittal id and the server id
                        // directly. Any result other than EXECUTED throws with errmsg, and the
                        // catch below then reports the error.
                        if (GettransmittalDocumentRelatedDetailsForMailSendingNew(iObjectID, moBaton.iServerId, charIDs, ref dsTransmittalDetails, ref errmsg) != CEnumerator.ReturnCode.EXECUTED)
                        {
                            eReturnCode = CEnumerator.ReturnCode.ERROR;
                            throw new Exception(errmsg);
                        }
                        #endregion GetTransmittalDocumentRelatedDetailsForMailSending

                        dsTransmittalMailInfo.Tables[0].TableName = "MAIL_DETAILS";
                        // Copied with DefaultView.ToTable because the original table already
                        // belongs to dsTransmittalMailInfo.
                        dsTransmittalTransferDetails.Tables.Add(dsTransmittalMailInfo.Tables["MAIL_DETAILS"].DefaultView.ToTable());
                    }
                    #endregion Transmittal

                    // Same caption mapping as in the first method, applied to OBJECT_DETAILS: a
                    // column named after a FIELD_NAME takes that row's FIELD_CAPTION.
                    for (int count = 0; count < dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns.Count; count++)
                    {
                        foundSubstitution = dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Select("FIELD_NAME ='" + dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns[count].ColumnName.Replace("'", "''") + "'");
                        if (foundSubstitution != null && foundSubstitution.Length > 0)
                        {
                            dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns[count].ColumnName = foundSubstitution[0]["FIELD_CAPTION"].ToString();
                        }
                    }
                    dsTransmittalDetails.AcceptChanges();

                    // Cleared so that removing key columns below does not fail.
                    dsTransmittalDetails.Tables["OBJECT_DETAILS"].PrimaryKey = null;

                    // Backwards walk that removes uncaptioned columns; column 0 is never checked
                    // and always stays.
                    for (int count = dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns.Count - 1; count > 0; count--)
                    {
                        foundSubstitution = dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Select("FIELD_CAPTION ='" + dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns[count].ColumnName.Replace("'", "''") + "'");
                        if (foundSubstitution == null || foundSubstitution.Length == 0)
                        {
                            dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns.Remove(dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns[count]);
                        }
                    }
                    // TRANS_ID is removed if it is still present after the caption filter.
                    if (dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns.Contains("TRANS_ID"))
                    {
                        dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns.Remove(dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns["TRANS_ID"]);
                    }

                    int index = 0;
                    // Reorders columns by 1-based SLNO, skipping values that are empty, not
                    // numeric, 0 or above the column count.
                    for (int count = 0; count < dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Rows.Count; count++)
                    {
                        if (dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns.Contains(dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Rows[count]["FIELD_CAPTION"].ToString()) && dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Rows[count]["SLNO"].ToString().Length > 0)
                        {
                            if (int.TryParse(dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Rows[count]["SLNO"].ToString(), out index) && index > 0 && index <= dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns.Count)
                                dsTransmittalDetails.Tables["OBJECT_DETAILS"].Columns[dsTransmittalTransferDetails.Tables["MAIL_DETAILS"].Rows[count]["FIELD_CAPTION"].ToString()].SetOrdinal(index - 1);
                        }
                    }
                    dsTransmittalDetails.AcceptChanges();

                    // Renders the filtered, renamed and reordered rows as the HTML table for the
                    // token.
                    customTableHtml = moTools.CreateHTMLTable(dsTransmittalDetails.Tables["OBJECT_DETAILS"], true);
                }

                // Only non-blank results replace the caller's strings.
                if (!string.IsNullOrWhiteSpace(subject))
                {
                    mailsubject = subject;
                }
                if (!string.IsNullOrWhiteSpace(mailmessageDB))
                {
                    mailmessage = mailmessageDB;
                }
                // The table replaces the internal token wherever it appears, framed by blank
                // lines; without the token the table is not used.
                if (!string.IsNullOrWhiteSpace(customTableHtml) && mailmessage.Contains("@#@AR_**_AR@#@"))
                {
                    mailmessage = mailmessage.Replace("@#@AR_**_AR@#@", "\r\n\n" + customTableHtml + "\r\n\n");
                }
                // Every path that reaches this point returns EXECUTED.
                eReturnCode = CEnumerator.ReturnCode.EXECUTED;
            }
            catch (Exception exc)
            {
                lstErrors = new System.Collections.Generic.List<string>();
                lstErrors.Add(exc.Message);
                // The exception text is wrapped in the notifications error message instead of
                // being added raw.
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.TRANSMITTALS, (int)CEnumerator.TransmittalsMessages.ERROR_IN_NOTIFICATIONS, lstErrors));
            }
            finally
            {
                // Runs after both the early interpreter return and the catch, so Enter and Exit
                // stay paired.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oSendText = null;
                lstData = null;
                lstPars = null;
                foundRowsTransmittal = null;
                dsDuplicateTransAttachment = null;
                dsTransmittalFieldCaption = null;
                moCustprop = null;
                moUtility = null;
                moTransmittal = null;
                dsTransmittalDetails = null;
                dsTransmittalTransferDetails = null;
                foundRowsTransmittal = null;
                foundSubstitution = null;
                dsTransmittalMailInfo = null;
                moDBManager = null;
                dsTransmittalFieldCaption = null;
                dtTransferAttachment = null;
                moTools = null;
            }
            // On the success path this is EXECUTED. After a caught exception it is whatever value
            // was last assigned before the throw.
            return eReturnCode;
        }
    }
}
