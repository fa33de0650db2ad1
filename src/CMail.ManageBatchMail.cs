/*
 * Groups the mail ids of a batch mail request into batches, gives each batch a new id, stores that
 * id on the mails and returns the ids per process. Every request entry's ids are joined into one
 * comma-separated list. That list goes to one or more queries, chosen by the request's object
 * type, and their rows are grouped by the RNK column. Each group of two or more rows becomes a
 * batch keyed by an id from GetNextId. For SendContract and CaseGeneric requests, each batch is
 * first passed to UpdateBatchMail. The update statements for all batches then run in a single
 * ExecuteSQL call, and any failure or exception adds a message to moBaton and returns an empty
 * list.
 */
#region Namespaces

using System;
using System.Linq;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using Modules = Wrench_Shared.CEnumerator.Modules;

#endregion

namespace PelvaNix
{
    public partial class CMail
    {
        public IEnumerable<BatchMailOutput> ManageBatchMail(BatchMailRequest batchMailRequest)
        {
            #region Variables

            // Diagnostics start at the top of the try and end in the finally block, so every exit
            // path, including early returns, closes the measurement.
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CDBManager loDBM;
            DataSet loDs = null;
            List<string> lstrSQL, lstrTemp;
            int liTempMailId = -1;
            int liChildCount = 0;
            List<int> liInternalMailIds = new List<int>();
            string strQuery = string.Empty;
            string strSecondQuery = string.Empty;
            // Maps each new batch id from GetNextId to the mail ids grouped under it. It is filled
            // by every query branch below and read only once all grouping is done.
            Dictionary<int, InternalMailId> dicBatchMailIds = new Dictionary<int, InternalMailId>();
            int liBatchMailId = -1;
            List<BatchMailOutput> batchMailOutput = new List<BatchMailOutput>();
            UpdateBatchMail updateBatchMail = new UpdateBatchMail();
            string strMailIds = string.Empty;
            List<int> liRnks = null;
            DataRow[] loRows = null;
            // Reset to true for each batch. It turns false when UpdateBatchMail fails, and then
            // that batch's mails get no batch id in the output and no update statement.
            bool blnBatch = true;
            // Filled only on the SendContract path. CaseGeneric batches are sent to
            // UpdateBatchMail with this dictionary still empty.
            Dictionary<string, List<string>> dicAdditionalParams = new Dictionary<string, List<string>>();

            #endregion

            try
            {
                loDiag.WrenchDiagnosis();

                // A null request, a null id list or an empty id list adds message 2 and returns
                // the empty output; the finally block still runs.
                if (batchMailRequest == null || batchMailRequest.internalMailIds == null || batchMailRequest.internalMailIds.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Mail, 2, null));
                    return batchMailOutput;
                }

                lstrSQL = new List<string>();

                loDBM = new CDBManager(ref moBaton);

                // SendContract requests go through up to three lookups: the contract messages,
                // then related mails for the ids split out by that first query, then the user
                // changes from the sort query.
                if (batchMailRequest.ObjectType == (int)CEnumerator.Mail.MailObjectTypes.SendContract)
                {
                    foreach (var internalMailId in batchMailRequest.internalMailIds)
                    {
                        // Flattens all request entries into one comma-separated id list, e.g.
                        // entries [1,2] and [3] give "1,2,3". An entry with no ids is skipped.
                        if (!internalMailId.mailIds.Any()) continue;
                        strQuery = (strQuery.Length > 0 ? strQuery + "," : strQuery) + string.Join(",", internalMailId.mailIds);
                    }
                    if (strQuery.Length > 0)
                    {
                        lstrTemp = new List<string>();
                        lstrSQL = new List<string>();
                        lstrTemp.Add(strQuery);
                        // Every MAIL_ID returned by this query is taken out of the pending list
                        // and moved to a second list that has its own related-mail queries below.
                        lstrSQL.Add(CSQLManager.GetSQL(Modules.Mail, (int)CEnumerator.Mail.SQL.GetMailMessagesContract, lstrTemp));
                        loDs = new DataSet();
                        loDs = loDBM.GetData(lstrSQL, false);
                        if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                        {
                            var liAlreadyBatchMailedMailIds = new List<string>();
                            // Split keeps duplicates, and List.Remove drops only the first match.
                            // For "1,2,2" with a returned row for 2, the list becomes ["1","2"].
                            List<string> liDistinctMailIds = strQuery.Split(',').ToList();
                            for (int i = 0; i < loDs.Tables[0].Rows.Count; i++)
                            {
                                liDistinctMailIds.Remove(loDs.Tables[0].Rows[i]["MAIL_ID"].ToString());
                                liAlreadyBatchMailedMailIds.Add(loDs.Tables[0].Rows[i]["MAIL_ID"].ToString());
                            }

                            // If every id was returned by the first query, strQuery keeps the full
                            // original list, and that list is what the sort query at the end of
                            // this branch receives.
                            if (liDistinctMailIds != null && liDistinctMailIds.Count > 0)
                            {
                                strQuery = String.Join(",", liDistinctMailIds);
                            }

                            lstrSQL = new List<string>();
                            if (liDistinctMailIds.Count > 0)
                            {
                                lstrTemp = new List<string>();
                                lstrTemp.Add(String.Join(",", liDistinctMailIds));
                                // Only ids that the first query did not return are grouped here.
                                lstrSQL.Add(CSQLManager.GetSQL(Modules.Mail, (int)CEnumerator.Mail.SQL.GetBatchMailedSendContractRelatedMails, lstrTemp));
                                loDs = new DataSet();
                                loDs = loDBM.GetData(lstrSQL, false);
                                if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                                {
                                    liRnks = new List<int>();
                                    // RNK is read as Int64. A column of another type, or a DBNull
                                    // value, throws here and ends in the catch block with an empty
                                    // result.
                                    liRnks = loDs.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();
                                    for (int i = 0; i < liRnks.Count; i++)
                                    {
                                        // The filter text is built from the rank, for example "RNK
                                        // = 3". A rank with only one row is skipped, so a mail
                                        // alone in its rank gets no batch.
                                        loRows = loDs.Tables[0].Select("RNK = " + liRnks[i]);
                                        if (loRows != null && loRows.Length > 1)
                                        {
                                            liInternalMailIds = new List<int>();
                                            for (var j = 0; j < loRows.Length; j++)
                                            {
                                                liInternalMailIds.Add(Convert.ToInt32(loRows[j]["MAIL_ID"]));
                                            }
                                            // Each qualifying group draws a fresh id, and a group
                                            // is added only once per distinct rank within this
                                            // result set.
                                            liTempMailId = GetNextId(CEnumerator.Mail.Identifier.BatchMailId);
                                            dicBatchMailIds.Add(liTempMailId, new InternalMailId() { mailIds = liInternalMailIds });
                                        }
                                    }
                                }
                            }
                            // Ids returned by the first query are grouped by
                            // GetSendContractRelatedMails. If that returns no rows, the automation
                            // variant at the else branch is tried with the same id list.
                            if (liAlreadyBatchMailedMailIds.Count > 0)
                            {
                                lstrSQL = new List<string>();
                                lstrTemp = new List<string>();
                                lstrTemp.Add(String.Join(",", liAlreadyBatchMailedMailIds));
                                lstrSQL.Add(CSQLManager.GetSQL(Modules.Mail, (int)CEnumerator.Mail.SQL.GetSendContractRelatedMails, lstrTemp));
                                loDs = new DataSet();
                                loDs = loDBM.GetData(lstrSQL, false);
                                if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                                {
                                    liRnks = new List<int>();
                                    liRnks = loDs.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();
                                    for (int i = 0; i < liRnks.Count; i++)
                                    {
                                        loRows = loDs.Tables[0].Select("RNK = " + liRnks[i]);
                                        if (loRows != null && loRows.Length > 1)
                                        {
                                            liInternalMailIds = new List<int>();
                                            for (var j = 0; j < loRows.Length; j++)
                                            {
                                                liInternalMailIds.Add(Convert.ToInt32(loRows[j]["MAIL_ID"]));
                                            }

                                            liTempMailId = GetNextId(CEnumerator.Mail.Identifier.BatchMailId);
                                            dicBatchMailIds.Add(liTempMailId, new InternalMailId() { mailIds = liInternalMailIds });
                                        }
                                    }
                                }
                                else
                                {
                                    lstrSQL = new List<string>();
                                    lstrTemp = new List<string>();
                                    lstrTemp.Add(String.Join(",", liAlreadyBatchMailedMailIds));
                                    // Fallback query used only when GetSendContractRelatedMails
                                    // returned nothing for these ids. Its rows are grouped by RNK
                                    // in the same way.
                                    lstrSQL.Add(CSQLManager.GetSQL(Modules.Mail, (int)CEnumerator.Mail.SQL.GetAutomationSendContractRelatedMails, lstrTemp));
                                    loDs = new DataSet();
                                    loDs = loDBM.GetData(lstrSQL, false);
                                    if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                                    {
                                        liRnks = new List<int>();
                                        liRnks = loDs.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();
                                        for (int i = 0; i < liRnks.Count; i++)
                                        {
                                            loRows = loDs.Tables[0].Select("RNK = " + liRnks[i]);
                                            if (loRows != null && loRows.Length > 1)
                                            {
                                                liInternalMailIds = new List<int>();
                                                for (var j = 0; j < loRows.Length; j++)
                                                {
                                                    liInternalMailIds.Add(Convert.ToInt32(loRows[j]["MAIL_ID"]));
                                                }

                                                liTempMailId = GetNextId(CEnumerator.Mail.Identifier.BatchMailId);
                                                dicBatchMailIds.Add(liTempMailId, new InternalMailId() { mailIds = liInternalMailIds });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {

                            // When the first query returns no rows, the whole flattened list is
                            // grouped directly with GetBatchMailedSendContractRelatedMails.
                            lstrTemp = new List<string>();
                            lstrSQL = new List<string>();
                            lstrTemp.Add(strQuery);
                            lstrSQL.Add(CSQLManager.GetSQL(Modules.Mail, (int)CEnumerator.Mail.SQL.GetBatchMailedSendContractRelatedMails, lstrTemp));
                            loDs = new DataSet();
                            loDs = loDBM.GetData(lstrSQL, false);
                            if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                            {
                                liRnks = new List<int>();
                                liRnks = loDs.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();
                                for (int i = 0; i < liRnks.Count; i++)
                                {
                                    loRows = loDs.Tables[0].Select("RNK = " + liRnks[i]);
                                    if (loRows != null && loRows.Length > 1)
                                    {
                                        liInternalMailIds = new List<int>();
                                        for (var j = 0; j < loRows.Length; j++)
                                        {
                                            liInternalMailIds.Add(Convert.ToInt32(loRows[j]["MAIL_ID"]));
                                        }
                                        liTempMailId = GetNextId(CEnumerator.Mail.Identifier.BatchMailId);
                                        dicBatchMailIds.Add(liTempMailId, new InternalMailId() { mailIds = liInternalMailIds });
                                    }
                                }
                            }
                        }

                        lstrTemp = new List<string>();
                        lstrSQL = new List<string>();
                        lstrTemp.Add(strQuery);
                        // Runs whether or not any group was found. Only the first row's
                        // REMOVED_USER and ADDED_USER are read, and each is stored as a one-item
                        // list under REMOVE_USERS and ADD_USERS for UpdateBatchMail.
                        lstrSQL.Add(CSQLManager.GetSQL(Modules.CaseGeneric, (int)CEnumerator.CaseGeneric.SQL.GetHighestSortId, lstrTemp));
                        loDs = new DataSet();
                        loDs = loDBM.GetData(lstrSQL, false);
                        if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                        {
                            dicAdditionalParams.Add("REMOVE_USERS", new List<string>() { loDs.Tables[0].Rows[0]["REMOVED_USER"].ToString() });
                            dicAdditionalParams.Add("ADD_USERS", new List<string>() { loDs.Tables[0].Rows[0]["ADDED_USER"].ToString() });
                        }
                    }
                    
                }
                else
                {
                    // All other object types, CaseGeneric included, use the same flattening and a
                    // single GetMailMessages query grouped by RNK.
                    foreach (var internalMailId in batchMailRequest.internalMailIds)
                    {
                        if (!internalMailId.mailIds.Any()) continue;
                        strQuery = (strQuery.Length > 0 ? strQuery + "," : strQuery) + string.Join(",", internalMailId.mailIds);
                    }
                    if (strQuery.Length > 0)
                    {
                        lstrTemp = new List<string>();
                        lstrSQL = new List<string>();
                        lstrTemp.Add(strQuery);
                        lstrSQL.Add(CSQLManager.GetSQL(Modules.Mail, (int)CEnumerator.Mail.SQL.GetMailMessages, lstrTemp));
                        loDs = new DataSet();
                        loDs = loDBM.GetData(lstrSQL, false);
                        if (loDs != null && loDs.Tables.Count > 0 && loDs.Tables[0].Rows.Count > 0)
                        {
                            liRnks = new List<int>();
                            liRnks = loDs.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row.Field<Int64>("RNK"))).Distinct().ToList();
                            for (int i = 0; i < liRnks.Count; i++)
                            {
                                loRows = loDs.Tables[0].Select("RNK = " + liRnks[i]);
                                if (loRows != null && loRows.Length > 1)
                                {
                                    liInternalMailIds = new List<int>();
                                    for (var j = 0; j < loRows.Length; j++)
                                    {
                                        liInternalMailIds.Add(Convert.ToInt32(loRows[j]["MAIL_ID"]));
                                    }
                                    liTempMailId = GetNextId(CEnumerator.Mail.Identifier.BatchMailId);
                                    dicBatchMailIds.Add(liTempMailId, new InternalMailId() { mailIds = liInternalMailIds });
                                }
                            }
                        }
                    }
                }

                // With no groups, nothing is written, and the output stays the empty list created
                // at the start.
                if (dicBatchMailIds.Count > 0)
                {
                    lstrSQL = new List<string>();
                    // One output entry is made per request entry, keeping its PROCESS_ID, with one
                    // item per mail id. Each batchMailId stays at its default until the matching
                    // batch is stored below.
                    batchMailOutput = batchMailRequest.internalMailIds.Select(x => new BatchMailOutput
                    {
                        PROCESS_ID = x.PROCESS_ID,
                        internalBatchMail = x.mailIds.Select(y => new InternalBatchMail { mailId = y }).ToList()
                    }).ToList();

                    for (int i = 0; i < dicBatchMailIds.Count; i++)
                    {
                        liBatchMailId = Convert.ToInt32(dicBatchMailIds.ElementAt(i).Key);
                        liInternalMailIds = dicBatchMailIds.ElementAt(i).Value.mailIds;
                        blnBatch = true;

                        updateBatchMail = new UpdateBatchMail();
                        updateBatchMail.batchMailId = liBatchMailId;
                        updateBatchMail.mailIds = liInternalMailIds;
                        // Header and batch id lists are both sorted before SequenceEqual, so order
                        // does not matter. For example, header [3,1] matches batch [1,3]. If
                        // several headers match, the last one's subject and message win. The
                        // header's own list is also replaced with its sorted copy.
                        if (batchMailRequest.batchMailHeaders != null && batchMailRequest.batchMailHeaders.Count > 0)
                        {
                            foreach (var item in batchMailRequest.batchMailHeaders)
                            {
                                item.mailIds = item.mailIds.OrderBy(x => x).ToList();
                                // Only when headers are present is mailIds replaced with a sorted
                                // copy. Without headers it keeps the list as grouped.
                                updateBatchMail.mailIds = liInternalMailIds.OrderBy(x => x).ToList();
                                if (updateBatchMail.mailIds.SequenceEqual(item.mailIds))
                                {
                                    updateBatchMail.subject = item.subject;
                                    updateBatchMail.message = item.message;
                                }
                            }
                        }

                        // Only these two object types call UpdateBatchMail. Other types move
                        // straight to stamping the output and queuing the update.
                        if (batchMailRequest.ObjectType == (int)CEnumerator.Mail.MailObjectTypes.SendContract || batchMailRequest.ObjectType == (int)CEnumerator.Mail.MailObjectTypes.CaseGeneric)
                        {
                            if (updateBatchMail != null)
                            {
                                updateBatchMail.AdditionalInformation = dicAdditionalParams;
                                // A result other than SUCCESSFUL drops this batch from the output
                                // and from the queued updates, while the other batches continue.
                                if (UpdateBatchMail(updateBatchMail) != CEnumerator.ReturnCode.SUCCESSFUL)
                                {
                                    blnBatch = false;
                                }
                            }
                        }

                        if (blnBatch)
                        {
                            // Every output entry is searched, so a mail id that appears under two
                            // processes gets the batch id in both. SingleOrDefault throws if one
                            // entry lists the same id twice, and that ends in the catch block.
                            for (int j = 0; j < liInternalMailIds.Count; j++)
                            {
                                foreach (var item in batchMailOutput)
                                {
                                    var result = item.internalBatchMail.Where(y => y.mailId == liInternalMailIds[j]).SingleOrDefault();
                                    if (result != null)
                                    {
                                        result.batchMailId = liBatchMailId;
                                    }
                                }
                            }

                            // Builds a SET clause that stores the batch id and blanks SUBJECT and
                            // MESSAGE. The clause is paired with the comma-separated mail ids of
                            // this batch.
                            loDs = new DataSet();
                            CSQLManager.MakeParm(ref loDs, "BATCH_MAIL_ID", CEnumerator.DBManager.DataTypes.NumberType, liBatchMailId.ToString(), CEnumerator.DBManager.DBOperators.SET);
                            CSQLManager.MakeParm(ref loDs, "SUBJECT", CEnumerator.DBManager.DataTypes.StringType, "", CEnumerator.DBManager.DBOperators.SET);
                            CSQLManager.MakeParm(ref loDs, "MESSAGE", CEnumerator.DBManager.DataTypes.StringType, "", CEnumerator.DBManager.DBOperators.SET);
                            lstrTemp = new List<string>();
                            lstrTemp.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDs));
                            lstrTemp.Add(string.Join(",", liInternalMailIds));
                            // Statements are only collected here and are executed together after
                            // the loop.
                            lstrSQL.Add(CSQLManager.GetSQL(Modules.Mail, (int)CEnumerator.Mail.SQL.UpdateBatchMails, lstrTemp));
                        }
                    }

                    // All queued updates run in one ExecuteSQL call. On failure, message 26 is
                    // added and the built output is discarded. The UpdateBatchMail calls above
                    // have already run by that point.
                    if (lstrSQL.Count > 0 && loDBM.ExecuteSQL(lstrSQL) != CEnumerator.ReturnCode.SUCCESSFUL)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CaseGeneric, 26, null));
                        batchMailOutput = new List<BatchMailOutput>();
                        return batchMailOutput;
                    }
                }
            }
            catch (Exception exc)
            {
                // An exception adds its message and the output is discarded, so an empty list is
                // returned.
                moBaton.Messages.Add(exc.Message);
                batchMailOutput = new List<BatchMailOutput>();
            }
            finally
            {
                // Closes the diagnostic started at the top of the try. It runs on normal return,
                // on early returns and after exceptions.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                loDs = null;
                loDiag = null;
                loDBM = null;
                lstrSQL = null;
                lstrTemp = null;
                liInternalMailIds = null;
                loDs = null;
            }
            // Returns the filled output. The list is empty when nothing was grouped, when the
            // input was empty, after a failed update or after an exception.
            return batchMailOutput;
        }
    }
}
