/*
 * Batches workflow mails for sending in two phases inside CMail.UpdateBatchMailId. The first phase
 * walks the MAIN rows of the input and reads each mail's operation and recipients from the
 * database. It files each mail id into an in-memory dictionary keyed by a newly allocated batch
 * id, matching either on an equal recipient set or on the mail's position. The second phase visits
 * the batches in dictionary order and acts only on those with two or more mails: it queues
 * statements that tag the member mails, store one combined mail whose id is the batch id, and
 * reset the members' external pending flag. The combined mail's subject and body come either from
 * an INPUT_MAIL_BULK row or from a workflow routing message built through CWorkflow. Send requests
 * go through CUtility only after the queued list has run, and the BATCH_MAIL_IDS and MAIL_IDS
 * columns are filled in at that point, though per-mail BATCH_MAIL_ID values are set in the input
 * while the statements are still being built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

using Wrench_MessageBank;
using Wrench_DataContract.Mail;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CMail
    {
        #region Public Methods

        /// <summary>
        /// Groups the mails named in the MAIN table of oDsInput into batches that share one
        /// recipient set. Each batch of two or more mails gets one new stored mail whose id is the
        /// batch id, and it is queued for sending. Every statement goes into moSQLList and runs in
        /// a single ExecuteSQL call near the end, so nothing is written unless the grouping
        /// finishes first. A caught exception only adds its message to moBaton.Messages. In that
        /// case, and on every path that reaches the final return, the method gives back
        /// eReturnCode, which is set to BUSINESSLOGIC_SUCCESS only after the statements have run.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode UpdateBatchMailId(ref DataSet oDsInput)
       {
           // The diagnostics object shares moBaton with the other helpers here. It is called with
           // LOGICALLAYER on entry and with LOGICALLAYEREXIT in the finally block.
           CDiagnostics moDiagnostics = new CDiagnostics(ref moBaton);
           CDBManager moDBManager;
           CTools oTools = null;
           CWorkflow oWorkflow = null;
           // Early returns inside the try block hand back this variable while it still holds
           // BUSINESSLOGIC_ERROR, and the finally block runs before each of them.
           Wrench_Shared.CEnumerator.ReturnCode eReturnCode = ReturnCode.BUSINESSLOGIC_ERROR;
           DataSet oDS = null;
           DataSet oDs = null;
           DataSet oDs2 = null;
           DataRow moDSRow = null;

           // Write statements collect here in the order they are built, batch after batch:
           // per-mail batch id updates, the batch mail insert, the folder and content statements,
           // and the pending-flag updates. None of them runs before the single ExecuteSQL call.
           List<string> moSQLList;
           // Rebuilt for each batch with two read queries sent together, so that oDs2 gets the
           // workflow rows as table 0 and the object rows as table 1.
           List<string> moSQLList2;
           // Holds the DataSet returned by GetSchemaWFRoutingMessages. It gets one MAIN row and
           // its OBJECTS rows before GetWFRoutingMessages builds the routing subject and message
           // from it.
           DataSet moSQLList3;
           // Has two roles. During grouping it is a new list that becomes the member list of a new
           // batch. In the second phase it refers to the member list of the batch being processed,
           // so it is that dictionary entry's own list.
           List<string> sInternalMailIds = new List<string>();
           // Collects the member mail ids of batches folded into the preceding one by the
           // reassign-user check. At the end this list, joined with commas, replaces MAIL_IDS in
           // every MAIN row; it is empty when no batch was folded.
           List<string> sInternalMailIds2 = new List<string>();
           // Dictionary keys of the folded batches. They are removed from objBatchMails before the
           // remaining keys are written to BATCH_MAIL_IDS.
           List<string> sUnWantedBatchKeys = new List<string>();
           // Destination stage ids already seen for the current batch. The list is cleared at the
           // start of each batch, so a repeated destination stage in that batch's workflow rows is
           // skipped.
           List<string> sDestStageIds = new List<string>();
           // Batch ids whose mail row was queued. Send requests are made for them only after
           // ExecuteSQL succeeds, so a failed write leaves no scheduled request behind.
           List<int> iScheduledBatchIds = new List<int>();
           int iRows;
           // Keeps the last batch id assigned or processed. If the input has no BATCH_MAIL_ID
           // column at the end, this value becomes that column's expression, so every row then
           // reads this one id.
           int iBatchId = -1;
           int iCurrentBatchId = -1;
           int i = 0;
           int j = 0;
           int iObjId;
           // Shared by the grouping loops and both second-phase paths; each lookup or parse
           // overwrites it.
           int iOperationId = -1;
           int iProcessId = -1;
           int iObjType = -1;
           int iPriority = -1;
           int iDestStageId = -1;
           int iMailOp = -1;
           int iStageId = -1;
           int iCurRouting = -1;
           int iObjUniqueId = -1;
           int iRowId;

           // Default subject prefix. It is kept when the process configuration read fails or its
           // SUBJECT_PREFIX is null.
           string sPrefix = "WRENCH : ";
           string sMessage = string.Empty;
           Match findRegexMatch = null;           
           // A SortedSet, so SetEquals compares recipient sets regardless of the order the query
           // returns them in. Whether two recipients count as equal is decided by the comparison
           // that BatchMailRecipient gives the set.
           SortedSet<BatchMailRecipient> arrBatchMailRecipients = new SortedSet<BatchMailRecipient>();
           BatchMail objBatchMail = null;
           BatchMails objBatchMails = null;

           string sFolderName = string.Empty;
           string sImagePath = string.Empty;
           string sFullAtomURL = string.Empty;
           string sPriSubject = string.Empty;
           string sPriMessage = string.Empty;
           string sNextMessageStage = String.Empty;
           String sAddedReassignedUsers = String.Empty;
           String sRemovedReassignedUsers = String.Empty;

           List<string> oParameters;

           // Used only at the end, to schedule one mail send request per queued batch id.
           var oUtilities = new CUtility(ref moBaton);

           try
           {
               moDiagnostics.WrenchDiagnosis(DiagnosisTrigger.LOGICALLAYER);


               // A null input, an input with no tables, or one without a MAIN table adds a
               // WORKFLOW error message and returns the error code before any database access.
               if (oDsInput == null || oDsInput.Tables.Count <= 0 || !oDsInput.Tables.Contains(WorkFlow.MAIN))
               {
                   moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WORKFLOW, 2, null, 1), "", -1, -1, "", 1, null, MessageType.WRP_ERROR, null, CEnumerator.ReturnCode.BUSINESSLOGIC_ERROR, null);
                   return eReturnCode;
               }
               else if (!oDsInput.Tables[WorkFlow.MAIN].Columns.Contains("MAIL_IDS") && !oDsInput.Tables[WorkFlow.MAIN].Columns.Contains("MAIL_ID"))
               {
                   return eReturnCode;
               }    

               // The row count gates the MAIL_ID branch below. A MAIL_ID is grouped only when MAIN
               // has more than one row, so a single-row input carrying only MAIL_ID queues nothing
               // and ends with the error code.
               iRows = oDsInput.Tables[WorkFlow.MAIN].Rows.Count;
               moSQLList = new List<string>();
               moDBManager = new CDBManager(ref moBaton);
               // Encrypts the batch id. The URL-encoded result replaces the <BatchMailId> token in
               // approve/reject messages.
               CCryptography ocryptography = new CCryptography(ref moBaton);
               CUtility obj = new CUtility(ref moBaton);
               objBatchMail = new BatchMail() { BatchMailRecipients = new SortedSet<BatchMailRecipient>(), InternalMailIds = new List<string>() };
               // objBatchMails maps a batch id, as text, to its recipient set and member mail ids.
               // The position-based grouping and the second phase reach entries through ElementAt,
               // so they depend on the dictionary's enumeration order.
               objBatchMails = new BatchMails() { BatchMailDetails = new Dictionary<string, BatchMail>() };
               // Any failure while reading the process configuration, such as an empty result or a
               // missing column, is swallowed so that the default prefix stays in force.
               try
               {
                   moDBManager = new CDBManager(ref moBaton);
                   oDS = new DataSet();
                   oDS = moDBManager.GetData(CSQLManager.GetSQL(Modules.WORKFLOW, (int)Query.MAIL_GETPROCESSCONFIG), false);
                   if (oDS.Tables[0].Rows[0][MailConfig.SUBJECT_PREFIX] != System.DBNull.Value)
                   {
                       sPrefix = oDS.Tables[0].Rows[0][MailConfig.SUBJECT_PREFIX].ToString();
                   }
               }
               catch { }

               // Each MAIN row can contribute both a comma-separated MAIL_IDS list and a single
               // MAIL_ID, and both are checked for every row.
               for (i = 0; i < oDsInput.Tables[WorkFlow.MAIN].Rows.Count; i++)
               {
                   if (oDsInput.Tables[WorkFlow.MAIN].Columns.Contains("MAIL_IDS") && oDsInput.Tables[WorkFlow.MAIN].Rows[i]["MAIL_IDS"].ToString().Trim().Length > 0)
                   {
                       // Example: "12, 15" splits into "12" and " 15", and Int32.TryParse accepts
                       // the surrounding space, giving 12 and 15. An entry that does not parse
                       // leaves iObjId at 0, and that 0 is still looked up and grouped.
                       string[] mailIdsArray = oDsInput.Tables[WorkFlow.MAIN].Rows[i]["MAIL_IDS"].ToString().Split(',');

                       for (j = 0; j < mailIdsArray.Length; j++)
                       {
                           Int32.TryParse(mailIdsArray[j], out iObjId);

                           moDBManager = new CDBManager(ref moBaton);
                           oDs = new DataSet();
                           CSQLManager.MakeParm(ref oDs, MailBox.MAIL_ID, DBManager.DataTypes.INTEGER, iObjId.ToString(), DBManager.DBOperators.EQUAL);
                           // Reads the mailbox row's OPERATION_ID. That value decides whether the
                           // mail is grouped by recipients or by position.
                           moDBManager.GetFieldValue(MailBox.TABLE, MailBox.OPERATION_ID, ref iOperationId, oDs);

                           // Operations 30 and 145 are grouped by recipient set; every other
                           // operation falls to the position-based branch.
                           if (iOperationId == 30 || iOperationId == 145)
                           {
                               List<string> mailId = new List<string>();

                               mailId.Add(iObjId.ToString());
                               oDs = new DataSet();

                               arrBatchMailRecipients = new SortedSet<BatchMailRecipient>();
                               // Each result row becomes one recipient: LOGIN_NAME takes MAIL_TO,
                               // and the MAIL_TO field takes the integer MAIL_MODE. int.Parse
                               // throws on a non-numeric mode, which ends the method in the outer
                               // catch with nothing written.
                               oDs = moDBManager.GetData(CSQLManager.GetSQL(Modules.WORKFLOW, (int)Query.MAIL_ICONBATCHINGSETOFRECIPIENTS, mailId), false);
                               for (int recpcount = 0; recpcount < oDs.Tables[0].Rows.Count; recpcount++)
                               {
                                   arrBatchMailRecipients.Add(new BatchMailRecipient { LOGIN_NAME = oDs.Tables[0].Rows[recpcount]["MAIL_TO"].ToString(), MAIL_TO = int.Parse(oDs.Tables[0].Rows[recpcount]["MAIL_MODE"].ToString()) });
                               }

                               // Example: mail 12 goes to A and B, mail 15 to B and A, and mail 18
                               // to A only. Mail 12 opens a batch, mail 15 has an equal set and
                               // joins it, and mail 18 opens a second batch. A mail whose query
                               // returns no rows has an empty set and joins the first earlier
                               // batch whose set is also empty.
                               if (objBatchMails.BatchMailDetails.Any(x => x.Value.BatchMailRecipients.SetEquals(arrBatchMailRecipients)))
                               {
                                   if (objBatchMails.BatchMailDetails.TryGetValue(objBatchMails.BatchMailDetails.First(x => x.Value.BatchMailRecipients.SetEquals(arrBatchMailRecipients)).Key, out objBatchMail))
                                   {
                                       // The matching key is found again with First and converted
                                       // to int. The batch's member list is extended in place, and
                                       // the same object is stored back under its key.
                                       iBatchId = Convert.ToInt32(objBatchMails.BatchMailDetails.First(x => x.Value.BatchMailRecipients.SetEquals(arrBatchMailRecipients)).Key);
                                       objBatchMail.InternalMailIds.Add(iObjId.ToString());
                                       objBatchMails.BatchMailDetails[iBatchId.ToString()] = objBatchMail;
                                   }
                               }
                               else
                               {
                                   // A new batch id is taken from the BATCH identifier sequence
                                   // for each new group, even one that stays at a single mail.
                                   // Such a batch gets no mail row of its own, but its id still
                                   // ends up in BATCH_MAIL_IDS.
                                   iBatchId = this.GetNextId(Wrench_Shared.CEnumerator.Mail.Identifier.BATCH, 1);
                                   sInternalMailIds = new List<string>();
                                   sInternalMailIds.Add(iObjId.ToString());

                                   objBatchMails.BatchMailDetails.Add(iBatchId.ToString(), new BatchMail { BatchMailRecipients = arrBatchMailRecipients, InternalMailIds = sInternalMailIds });
                               }
                           }
                           else
                           {
                               arrBatchMailRecipients = new SortedSet<BatchMailRecipient>();
                               // Here the mail's position j in this row's MAIL_IDS list picks the
                               // batch. Example: with two batches in the dictionary, j = 1 joins
                               // the second one, while j = 2 gets the default pair, whose Key is
                               // null, and opens a new batch with an empty recipient set.
                               if (objBatchMails.BatchMailDetails.ElementAtOrDefault(j).Key == null)
                               {
                                   iBatchId = this.GetNextId(Wrench_Shared.CEnumerator.Mail.Identifier.BATCH, 1);
                                   sInternalMailIds = new List<string>();
                                   sInternalMailIds.Add(iObjId.ToString());

                                   objBatchMails.BatchMailDetails.Add(iBatchId.ToString(), new BatchMail { BatchMailRecipients = arrBatchMailRecipients, InternalMailIds = sInternalMailIds });
                               }
                               else if (objBatchMails.BatchMailDetails.TryGetValue(objBatchMails.BatchMailDetails.ElementAt(j).Key, out objBatchMail))
                               {
                                   // A mail joined by position is added whatever that batch's
                                   // recipients are, so a recipient-grouped batch at position j
                                   // can receive it too.
                                   iBatchId = Convert.ToInt32(objBatchMails.BatchMailDetails.ElementAt(j).Key);
                                   objBatchMail.InternalMailIds.Add(iObjId.ToString());
                                   objBatchMails.BatchMailDetails[iBatchId.ToString()] = objBatchMail;
                               }
                           }
                       }
                   }

                   // The row's single MAIL_ID is grouped only when MAIN has more than one row. The
                   // operation id is read the same way as for MAIL_IDS, using the last CDBManager
                   // created.
                   if (iRows > 1 && oDsInput.Tables[WorkFlow.MAIN].Columns.Contains("MAIL_ID") && oDsInput.Tables[WorkFlow.MAIN].Rows[i]["MAIL_ID"].ToString().Trim().Length > 0)
                   {
                       Int32.TryParse(oDsInput.Tables[WorkFlow.MAIN].Rows[i]["MAIL_ID"].ToString(), out iObjId);
                       oDs = new DataSet();
                       CSQLManager.MakeParm(ref oDs, MailBox.MAIL_ID, DBManager.DataTypes.INTEGER, iObjId.ToString(), DBManager.DBOperators.EQUAL);
                       moDBManager.GetFieldValue(MailBox.TABLE, MailBox.OPERATION_ID, ref iOperationId, oDs);

                       // Operations 90, 93 and 96 are grouped by recipient set, with the
                       // recipients query narrowed by FilterFields to the MAIL_TO and MAIL_MODE
                       // columns; other operations use the row position i.
                       if (iOperationId == 90 ||
                          iOperationId == 93 ||
                          iOperationId == 96)
                       {
                            List<string> mailId = new List<string>();

                            mailId.Add(iObjId.ToString());
                            oDs = new DataSet();

                            arrBatchMailRecipients = new SortedSet<BatchMailRecipient>();                         
                            oDs = moDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.WORKFLOW, (int)Query.MAIL_ICONBATCHINGSETOFRECIPIENTS, mailId), $"{MailBox.MAIL_TO}, {MailBox.MAIL_MODE}"), false);
                           for (int r = 0; r < oDs.Tables[0].Rows.Count; r++)
                           {
                               arrBatchMailRecipients.Add(new BatchMailRecipient { LOGIN_NAME = oDs.Tables[0].Rows[r]["MAIL_TO"].ToString(), MAIL_TO = int.Parse(oDs.Tables[0].Rows[r]["MAIL_MODE"].ToString()) });
                           }

                           // Same matching rule as for MAIL_IDS: the first batch with an equal
                           // recipient set takes the mail, otherwise a new batch id is allocated.
                           if (objBatchMails.BatchMailDetails.Any(x => x.Value.BatchMailRecipients.SetEquals(arrBatchMailRecipients)))
                           {
                               if (objBatchMails.BatchMailDetails.TryGetValue(objBatchMails.BatchMailDetails.First(x => x.Value.BatchMailRecipients.SetEquals(arrBatchMailRecipients)).Key, out objBatchMail))
                               {
                                   iBatchId = Convert.ToInt32(objBatchMails.BatchMailDetails.First(x => x.Value.BatchMailRecipients.SetEquals(arrBatchMailRecipients)).Key);
                                   objBatchMail.InternalMailIds.Add(iObjId.ToString());
                                   objBatchMails.BatchMailDetails[iBatchId.ToString()] = objBatchMail;
                               }
                           }
                           else
                           {
                               iBatchId = this.GetNextId(Wrench_Shared.CEnumerator.Mail.Identifier.BATCH, 1);
                               sInternalMailIds = new List<string>();
                               sInternalMailIds.Add(iObjId.ToString());

                               objBatchMails.BatchMailDetails.Add(iBatchId.ToString(), new BatchMail { BatchMailRecipients = arrBatchMailRecipients, InternalMailIds = sInternalMailIds });
                           }

                           // The integer BATCH_MAIL_ID column is added only on this
                           // recipient-grouped path. The second phase writes per-mail batch ids
                           // into the input only when the column exists.
                           if (!oDsInput.Tables[WorkFlow.MAIN].Columns.Contains("BATCH_MAIL_ID"))
                           {
                               oDsInput.Tables[WorkFlow.MAIN].Columns.Add("BATCH_MAIL_ID", typeof(System.Int32));
                           }
                       }
                       else
                       {
                           // These mails are matched by the position i of their input row. A new
                           // batch gets a placeholder recipient with an
                           // empty login and mode 0.
                           if (objBatchMails.BatchMailDetails.ElementAtOrDefault(i).Key == null)
                           {
                               iBatchId = this.GetNextId(Wrench_Shared.CEnumerator.Mail.Identifier.BATCH, 1);
                               sInternalMailIds = new List<string>();
                               sInternalMailIds.Add(iObjId.ToString());
                               objBatchMails.BatchMailDetails.Add(iBatchId.ToString(),
                                   new BatchMail { BatchMailRecipients = new SortedSet<BatchMailRecipient> { new BatchMailRecipient { LOGIN_NAME = "", MAIL_TO = 0 } }, 
                                       InternalMailIds = sInternalMailIds });
                           }
                           else if (objBatchMails.BatchMailDetails.TryGetValue(objBatchMails.BatchMailDetails.ElementAt(i).Key, out objBatchMail))
                           {
                               // Position i counts every batch created so far, including those
                               // opened from MAIL_IDS lists, so a MAIL_ID can join a batch opened
                               // by either kind of grouping.
                               iBatchId = Convert.ToInt32(objBatchMails.BatchMailDetails.ElementAt(i).Key);
                               objBatchMail.InternalMailIds.Add(iObjId.ToString());
                               objBatchMails.BatchMailDetails[iBatchId.ToString()] = objBatchMail;
                           }
                       }
                   }
               }
                
               if (objBatchMails.BatchMailDetails.Count > 0)
               {
                   i = 0;

                   // Batches are visited by position i in dictionary order. The same i indexes
                   // INPUT_MAIL_BULK, and it can be advanced inside the loop when the next batch
                   // is folded into the current one.
                   for (i = 0; i < objBatchMails.BatchMailDetails.Count; i++)
                   {
                        iCurrentBatchId = Convert.ToInt32(objBatchMails.BatchMailDetails.ElementAt(i).Key);
                        sInternalMailIds = objBatchMails.BatchMailDetails.ElementAt(i).Value.InternalMailIds;

                        // A batch with one mail is left out of every write: it gets no tag, no
                        // mail row and no send request. Its key still stays in the dictionary.
                        if (sInternalMailIds.Count >= 2)
                        {
                            iBatchId = iCurrentBatchId;

                            //Update the batch id in the input
                            if (oDsInput.Tables[WorkFlow.MAIN].Columns.Contains("BATCH_MAIL_ID"))
                            {
                                for (int mailcount = 0; mailcount < sInternalMailIds.Count; mailcount++)                            
                                {
                                    // Each member id must match the MAIL_ID of a MAIN row. For a
                                    // member id with no such row, Select returns an empty array
                                    // and indexing it throws, which ends the method in the catch
                                    // block before anything is executed.
                                    oDsInput.Tables[WorkFlow.MAIN].Select("MAIL_ID = " + sInternalMailIds[mailcount])[0]["BATCH_MAIL_ID"] = iBatchId;
                                }
                            }

                           // One update per member mail sets its BATCH_MAIL_ID. These are queued
                           // before the checks below, so they stay in the list even when no batch
                           // mail row is built for this batch.
                           for (int mailcount = 0; mailcount < sInternalMailIds.Count; mailcount++)
                           {
                                oDs = new DataSet();
                                CSQLManager.MakeParm(ref oDs, MailBox.BATCH_MAIL_ID, DBManager.DataTypes.INTEGER, iBatchId.ToString(), DBManager.DBOperators.EQUAL);
                                oParameters = new List<string>();
                                oParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs));
                                oParameters.Add(sInternalMailIds[mailcount].ToString());
                                moSQLList.Add(CSQLManager.GetSQL(Modules.WORKFLOW, (int)Query.MAIL_ICONUPDATEBATCHMAILID, oParameters));
                           }

                           moSQLList2 = new List<string>();
                           oParameters = new List<string>();
                           // Example: members 12 and 15 give the single parameter "12,15" to both
                           // queries.
                           oParameters.Add(String.Join(",", sInternalMailIds));
                           moSQLList2.Add(CSQLManager.GetSQL(Modules.WORKFLOW, (int)BatchQuery.GETENHANCEDMAILLOGICWFWORKFLOWINFOFORMAIL, oParameters));
                           moSQLList2.Add(CSQLManager.GetSQL(Modules.WORKFLOW, (int)BatchQuery.GETWFTEAMINFOFORMAILICON, oParameters));
                           // Both queries are read in one GetData call. Table 0 supplies the
                           // workflow rows, and table 1 supplies the object rows used for routing
                           // and for the approve/reject buttons.
                           oDs2 = moDBManager.GetData(moSQLList2, false);

                           // Both result tables must have rows; otherwise this batch gets only the
                           // BATCH_MAIL_ID updates already queued.
                           if (oDs2 != null && oDs2.Tables.Count > 1 && oDs2.Tables[0].Rows.Count > 0 && oDs2.Tables[1].Rows.Count > 0)
                           {
                               // Type, operation and priority for the bulk path come from the
                               // first workflow row, and a value that does not parse becomes 0.
                               Int32.TryParse(oDs2.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out iObjType);
                               Int32.TryParse(oDs2.Tables[0].Rows[0]["OPERATION_ID"].ToString(), out iOperationId);
                               Int32.TryParse(oDs2.Tables[0].Rows[0]["PRIORITY"].ToString(), out iPriority);

                               // The bulk path needs INPUT_MAIL_BULK to hold exactly one row per
                               // dictionary entry, single-mail batches included, because row i
                               // supplies the subject and content of the batch at position i.
                               // Example: with three batches and three bulk rows, the batch at
                               // position 2 uses bulk row 2. With only two bulk rows, the routing
                               // path below is taken instead.
                               if (oDsInput.Tables.Contains("INPUT_MAIL_BULK") && oDsInput.Tables["INPUT_MAIL_BULK"].Rows.Count > 0 && oDsInput.Tables["INPUT_MAIL_BULK"].Rows.Count == objBatchMails.BatchMailDetails.Count)
                               {
                                   sPriSubject = oDsInput.Tables["INPUT_MAIL_BULK"].Rows[i]["MAIL_SUBJECT"].ToString();
                                   sPriMessage = oDsInput.Tables["INPUT_MAIL_BULK"].Rows[i]["MAIL_CONTENT"].ToString();

                                   oDs = new DataSet();
                                   // The new mailbox row reuses the batch id as its MAIL_ID, is
                                   // sent from the current login, and has the configured prefix in
                                   // front of its subject.
                                   CSQLManager.MakeParm(ref oDs, MailBox.MAIL_ID, DBManager.DataTypes.INTEGER, iBatchId.ToString(), DBManager.DBOperators.EQUAL);
                                   CSQLManager.MakeParm(ref oDs, MailBox.MAIL_FROM, DBManager.DataTypes.STRING, moBaton.msLoginName, DBManager.DBOperators.EQUAL);
                                   CSQLManager.MakeParm(ref oDs, MailBox.SUBJECT, DBManager.DataTypes.STRING, sPrefix + sPriSubject, DBManager.DBOperators.EQUAL);

                                   sFolderName = ocryptography.EncryptString(iBatchId.ToString());
                                   oTools = new CTools(ref moBaton);
                                    //Batch Approval
                                    oWorkflow = new CWorkflow(ref moBaton);
                                   // Per-object approve/reject buttons are built only when table 1
                                   // has more than one row and the object type is 0.
                                   if (oDs2.Tables.Count > 1 && oDs2.Tables[1].Rows.Count >1 && iObjType == 0)
                                   {
                                        for (j = 0; j < oDs2.Tables[1].Rows.Count; j++)
                                        {
                                            sNextMessageStage = String.Empty;
                                            Int32.TryParse(oDs2.Tables[1].Rows[j]["CUR_ROUTING_ID"].ToString(), out iCurRouting);
                                            Int32.TryParse(oDs2.Tables[1].Rows[j]["OBJECT_ID"].ToString(), out iObjUniqueId);
                                            this.GetMailSendApproveRejectButton(iObjUniqueId, iObjType, iCurRouting, ref sNextMessageStage);
                                            // Example: for object 42, the placeholder
                                            // "<doc42></doc42>" in the content is replaced with
                                            // the HTML that GetMailSendApproveRejectButton returns
                                            // for that object and its current routing id.
                                            sPriMessage = sPriMessage.Replace("<doc" + iObjUniqueId.ToString() + "></doc" + iObjUniqueId.ToString() + ">", sNextMessageStage);
                                        }

                                        // The approve-all button and the <BatchMailId> token are
                                        // handled only when GetAtomURL yields a non-empty URL.
                                        // Otherwise the per-object replacements stay and the token
                                        // is left in the text.
                                        obj.GetAtomURL(oTools.GetNativeServerID(), ref sImagePath, ref sFullAtomURL);
                                        if (sFullAtomURL.Length > 0)
                                        {
                                            ManageMailSendApproveRejectAllButton(ref sPriMessage, sFullAtomURL);

                                            if (iBatchId > 0 && sPriMessage.Length > 0)
                                            {
                                                sPriMessage = sPriMessage.Replace("<BatchMailId>", HttpUtility.UrlEncode(sFolderName));
                                            }
                                        }
                                   }

                                   sMessage = string.Empty;
                                   // RightToLeft finds the last </BODY> in any letter case, so the
                                   // identifier footer sits just before the closing body tag.
                                   // Example: "<html><body>Hi</body></html>" for batch 501 becomes
                                   // "<html><body>Hi<p ...>Mail Identifier:
                                   // 501</p></body></html>". Content without the tag gets the
                                   // footer appended at the end.
                                   findRegexMatch = Regex.Match(sPriMessage, "</BODY>", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);

                                   if ((sPriMessage.Length > 0) && (findRegexMatch.Success))
                                   {
                                       sMessage = sPriMessage.Substring(0, findRegexMatch.Index) + "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: " + iBatchId.ToString() + "</p>" + sPriMessage.Substring(findRegexMatch.Index);
                                   }
                                   else
                                   {
                                       sMessage = sPriMessage + "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: " + iBatchId.ToString() + "</p>";
                                   }

                                   CSQLManager.MakeParm(ref oDs, MailBox.MESSAGE, DBManager.DataTypes.STRING, sMessage, DBManager.DBOperators.EQUAL);
                                   oTools = new CTools(ref moBaton);
                                   // DATE_SENT is the current date from CTools without seconds.
                                   // The attachment flag and POP_STATUS are stored as 0, and
                                   // OPERATION_ID is the value read from the first workflow row.
                                   CSQLManager.MakeParm(ref oDs, MailBox.DATE_SENT, DBManager.DataTypes.DATETIME, oTools.GetDate(TimeAccuracy.NOSECONDS, false), DBManager.DBOperators.EQUAL);
                                   CSQLManager.MakeParm(ref oDs, MailBox.OBJECT_TYPE, DBManager.DataTypes.INTEGER, iObjType.ToString(), DBManager.DBOperators.EQUAL);
                                   CSQLManager.MakeParm(ref oDs, MailBox.PRIORITY, DBManager.DataTypes.INTEGER, iPriority.ToString(), DBManager.DBOperators.EQUAL);
                                   CSQLManager.MakeParm(ref oDs, MailBox.HAS_ATTACHMENT, DBManager.DataTypes.INTEGER, "0", DBManager.DBOperators.EQUAL);
                                   CSQLManager.MakeParm(ref oDs, MailBox.POP_STATUS, DBManager.DataTypes.INTEGER, "0", DBManager.DBOperators.EQUAL);
                                   CSQLManager.MakeParm(ref oDs, MailBox.OPERATION_ID, DBManager.DataTypes.INTEGER, iOperationId.ToString(), DBManager.DBOperators.EQUAL);
                                   // The batch mail row is only queued here. The send request is
                                   // scheduled after the list has been executed.
                                   moSQLList.Add(CSQLManager.GetSQL(MailBox.TABLE, oDs));




                                    //Schedule Mail Send Request
                                    iScheduledBatchIds.Add(iBatchId);

                                   oDs = null;

                                   oParameters = new List<string>();
                                   oParameters.Add(iBatchId.ToString());
                                   oParameters.Add(objBatchMails.BatchMailDetails.ElementAt(i).Value.InternalMailIds.First().ToString());
                                   // The folder info statement receives the batch id and the first
                                   // member mail id, and is queued after the insert of the batch
                                   // mail row.
                                   moSQLList.Add(CSQLManager.GetSQL(Modules.WORKFLOW, (int)Query.MAIL_INTERFOLDERINFOFORBATCHMAIL, oParameters));

                                   oParameters = new List<string>();
                                   oParameters.Add(iBatchId.ToString());
                                   // MAIL_UPDATEMAILCONTENT is given only the batch id.
                                   moSQLList.Add(CSQLManager.GetSQL(Modules.WORKFLOW, (int)Query.MAIL_UPDATEMAILCONTENT, oParameters));

                                   //Push in to EXT_MAIL_PENDING table
                                   oDs = new DataSet();
                                   // One set statement with EXT_MAIL_PENDING = 0 is built once and
                                   // reused in an UPDATEMAILCONFIG statement for each member mail.
                                   CSQLManager.MakeParm(ref oDs, Mail.MailConfigs.EXT_MAIL_PENDING, DBManager.DataTypes.INTEGER, 0.ToString(), DBManager.DBOperators.EQUAL);

                                   for (iRowId = 0; iRowId < objBatchMails.BatchMailDetails.ElementAt(i).Value.InternalMailIds.Count; iRowId++)
                                   {
                                       oParameters = new List<string>();
                                       oParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs));
                                       oParameters.Add(objBatchMails.BatchMailDetails.ElementAt(i).Value.InternalMailIds.ElementAt(iRowId).ToString());
                                       moSQLList.Add(CSQLManager.GetSQL(Modules.WORKFLOW, (int)MailQuery.UPDATEMAILCONFIG, oParameters));
                                   }

                               }
                               else
                               {
                                   // The routing path first clears the destination stages seen for
                                   // the previous batch.
                                   sDestStageIds.Clear();
                                   // The MAIL_OPERATION_ID tests read the first workflow row on
                                   // every pass, so all passes for a batch take the same branch;
                                   // only the DESTINATION_STAGE_ID check reads row j. The loop
                                   // ends at the first row whose type, operation and priority all
                                   // parse, because of the break at its end.
                                   for (j = 0; j < oDs2.Tables[0].Rows.Count; j++)
                                   {
                                       // With operation 65, iMailOp keeps the value 65, which
                                       // later turns a non-DELETE operation into POST in the
                                       // routing row.
                                       if (Int32.TryParse(oDs2.Tables[0].Rows[0]["MAIL_OPERATION_ID"].ToString(), out iMailOp) && iMailOp == 65/*iterative commit*/)
                                       {
                                           iOperationId = 19;
                                       }                                
                                       else if (Int32.TryParse(oDs2.Tables[0].Rows[0]["MAIL_OPERATION_ID"].ToString(), out iMailOp) && (iMailOp == 30/*automatic approve*/ || iMailOp == 145 /*ICON_APPROVE_QUERY*/))
                                       {
                                           iOperationId = 11;
                                           // The process is found from the MAIN row whose MAIL_IDS
                                           // list contains the batch's first mail. First throws
                                           // when no row matches, which ends the method in the
                                           // catch block. This step needs MAIL_IDS as a string
                                           // column and PROCESS_ID as an integer column.
                                           iDestStageId = oDsInput.Tables[WorkFlow.MAIN].AsEnumerable().Where(row => row.Field<System.String>("MAIL_IDS").Split(new char[] { ',' }).Contains(sInternalMailIds.First())).Select(row => row.Field<System.Int32>("PROCESS_ID")).First();
                                            Int32.TryParse(iDestStageId.ToString(), out iProcessId);

                                           // The stage comes from the first MAIN row with that
                                           // process id. It becomes the source stage of a
                                           // REASSIGN_WITH_TEAM routing row.
                                           iDestStageId = oDsInput.Tables[WorkFlow.MAIN].AsEnumerable().Where(row => row.Field<System.Int32>("PROCESS_ID").Equals( iProcessId)).Select(row => row.Field<System.Int32>("STAGE_ID")).First();
                                            Int32.TryParse(iDestStageId.ToString(), out iStageId);

                                           // Added users are the distinct logins of
                                           // INPUT_RESOURCES rows for this process that are marked
                                           // ADD or UPDATE. The INPUT_RESOURCES table must exist
                                           // on this path.
                                           string[] oLoginNames = oDsInput.Tables["INPUT_RESOURCES"].AsEnumerable().Where(row => row.Field<System.Int32>("PROCESS_ID").Equals(iProcessId) && (row.Field<System.Int32>("ADD_UPDATE_DELETE_REOPEN").Equals((int)WorkFlow.ResourceActionType.ADD) || row.Field<System.Int32>("ADD_UPDATE_DELETE_REOPEN").Equals((int)WorkFlow.ResourceActionType.UPDATE))).Select(row => row.Field<System.String>("LOGIN_NAME")).Distinct().ToArray();
                                           
                                           // A fixed marker login value is dropped from the list
                                           // before it is joined.
                                           oLoginNames = oLoginNames.Where(removeValue => removeValue != "*_ZENDAVO_SINGLE_QUOTES_**_ZENDAVO_SINGLE_QUOTES_*").ToArray();                                                                                           

                                           sAddedReassignedUsers = String.Empty;
                                           sRemovedReassignedUsers = String.Empty;
                                           List<string> addedResources = new List<string>();
                                           if (oLoginNames.Length > 0)
                                           {
                                               addedResources = oLoginNames.ToList();
                                               // The added list is set only when there are logins.
                                               // If there are none, it stays empty.
                                               sAddedReassignedUsers = String.Join(",", addedResources.ToArray());
                                           }
                                           // Removed users start as the distinct logins of DELETE
                                           // rows for the same process, with the same marker value
                                           // dropped.
                                           string[] sRemovedResources = oDsInput.Tables["INPUT_RESOURCES"].AsEnumerable().Where(row => row.Field<System.Int32>("PROCESS_ID").Equals(iProcessId) && row.Field<System.Int32>("ADD_UPDATE_DELETE_REOPEN").Equals((int)WorkFlow.ResourceActionType.DELETE)).Select(row => row.Field<System.String>("LOGIN_NAME")).Distinct().ToArray();
                                           sRemovedResources = sRemovedResources.Where(removeValue => removeValue != "*_ZENDAVO_SINGLE_QUOTES_**_ZENDAVO_SINGLE_QUOTES_*").ToArray();
                                           List<string> removedResources = new List<string>();
                                           if (sRemovedResources.Length > 0)
                                           {
                                               removedResources = sRemovedResources.ToList();
                                           }

                                            // Each UPDATE row for the process also adds the user
                                            // it was reassigned to. That user is looked up by
                                            // RUN_ID, stage, login and resource type, and is added
                                            // only when non-empty and not yet in the list.
                                            DataRow[] removedResourcesDetails = oDsInput.Tables["INPUT_RESOURCES"].Select("PROCESS_ID = " + iProcessId.ToString() + " AND ADD_UPDATE_DELETE_REOPEN = " + (int)WorkFlow.ResourceActionType.UPDATE);
                                           if (removedResourcesDetails != null && removedResourcesDetails.Length > 0)
                                            {
                                                int stageId;

                                                for (int ResourcesCount = 0; ResourcesCount < removedResourcesDetails.Length; ResourcesCount++)
                                                {
                                                    List<string> RRDSqlParms = new List<string>();
                                                    // stageId is filled from RUN_ID of the first MAIN
                                                    // row for the process, and is passed first, ahead of
                                                    // iStageId.
                                                    Int32.TryParse(oDsInput.Tables[WorkFlow.MAIN].AsEnumerable().Where(row => row.Field<System.Int32>("PROCESS_ID").Equals(iProcessId)).Select(row => row.Field<System.Int32>("RUN_ID")).First().ToString(), out stageId);
                                                    RRDSqlParms.Add(stageId.ToString());
                                                    RRDSqlParms.Add(iStageId.ToString());
                                                    RRDSqlParms.Add(removedResourcesDetails[ResourcesCount][WorkFlow.LOGIN_NAME].ToString());
                                                    RRDSqlParms.Add(removedResourcesDetails[ResourcesCount][WorkFlow.RESOURCE_TYPE].ToString());

                                                    moDBManager = new CDBManager(ref moBaton);
                                                    DataSet firstStageUser = moDBManager.GetData(CSQLManager.GetSQL(Modules.WORKFLOW, (int)WFTran.GET_REASSIGNED_USER_INFO, RRDSqlParms), false);

                                                    if (firstStageUser != null && firstStageUser.Tables.Count > 0 && firstStageUser.Tables[0].Rows.Count > 0)
                                                    {
                                                        if (firstStageUser.Tables[0].Rows[0][WorkFlow.REASSIGNED_USER].ToString().Length > 0 && !removedResources.Contains(firstStageUser.Tables[0].Rows[0][WorkFlow.REASSIGNED_USER].ToString()))
                                                        {
                                                            removedResources.Add(firstStageUser.Tables[0].Rows[0][WorkFlow.REASSIGNED_USER].ToString());
                                                        }
                                                    }
                                                    else if(firstStageUser == null || firstStageUser.Tables.Count <= 0 || firstStageUser.Tables[0].Rows.Count <= 0)
                                                    {
                                                        // A missing reassignment record stops the method at
                                                        // once with a WFTRAN error. Since no queued
                                                        // statement has run yet, nothing from any batch is
                                                        // written, though BATCH_MAIL_ID values already set
                                                        // in oDsInput stay.
                                                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.WFTRAN, (int)WFTran.IDENTFYFIRSTSTAGESUSER, null, 1), "", -1, -1, "", 1, null, MessageType.WRP_ERROR, null, CEnumerator.ReturnCode.BUSINESSLOGIC_ERROR, null);
                                                        return eReturnCode;
                                                    }
                                                }
                                            }
                                           if (removedResources.Count > 0)
                                           {
                                               // Example: removed users "u1" and "u2" become
                                               // "u1,u2"; with no removed users the string stays
                                               // empty.
                                               sRemovedReassignedUsers = String.Join(",", removedResources.ToArray());
                                           }                                           
                                       }
                                       else if (!Int32.TryParse(oDs2.Tables[0].Rows[j]["DESTINATION_STAGE_ID"].ToString(), out iDestStageId) || sDestStageIds.Contains(iDestStageId.ToString()))
                                       {
                                           // A row is skipped when its destination stage does not
                                           // parse or has already been used for this batch.
                                           continue;
                                       }
                                       else
                                       {
                                           sDestStageIds.Add(iDestStageId.ToString());
                                       }

                                       // Type, operation and priority are read from row j here. If
                                       // any of them fails to parse, the row is passed over and
                                       // the loop moves on.
                                       if (Int32.TryParse(oDs2.Tables[0].Rows[j]["OBJECT_TYPE"].ToString(), out iObjType) &&
                                           Int32.TryParse(oDs2.Tables[0].Rows[j]["OPERATION_ID"].ToString(), out iOperationId) &&
                                           Int32.TryParse(oDs2.Tables[0].Rows[j]["PRIORITY"].ToString(), out iPriority))
                                       {
                                           oWorkflow = new CWorkflow(ref moBaton);
                                           // A fresh schema DataSet is taken for each routing
                                           // attempt, so rows from a previous batch never carry
                                           // over.
                                           moSQLList3 = oWorkflow.GetSchemaWFRoutingMessages();

                                           // The reassigned-user columns are added only for
                                           // REASSIGN_WITH_TEAM, and only when the schema lacks
                                           // them.
                                           if (iOperationId == (int)ObjectOperation.REASSIGN_WITH_TEAM)
                                           {
                                               if (!moSQLList3.Tables[WorkFlow.MAIN].Columns.Contains(WorkFlow.REASSIGNED_USERS_ADDED))
                                               {
                                                   moSQLList3.Tables[WorkFlow.MAIN].Columns.Add(WorkFlow.REASSIGNED_USERS_ADDED, typeof(string));
                                               }
                                               if (!moSQLList3.Tables[WorkFlow.MAIN].Columns.Contains(WorkFlow.REASSIGNED_USERS_REMOVED))
                                               {
                                                   moSQLList3.Tables[WorkFlow.MAIN].Columns.Add(WorkFlow.REASSIGNED_USERS_REMOVED, typeof(string));
                                               }
                                           }


                                           moDSRow = moSQLList3.Tables[WorkFlow.MAIN].NewRow();
                                           // PROCESS_ID j + 1 ties this MAIN row to the OBJECTS
                                           // rows added below, which carry the same value.
                                           moDSRow[WorkFlow.PROCESS_ID] = j + 1;
                                           moDSRow[WorkFlow.WF_TEAM_ID] = oDs2.Tables[0].Rows[j][WorkFlow.WF_TEAM_ID].ToString();
                                           moDSRow[WorkFlow.OBJECT_TYPE] = iObjType;
                                           // Example: with iMailOp 65 and a non-DELETE operation,
                                           // the row is sent as POST; a DELETE operation stays
                                           // DELETE, and with any other mail operation the row
                                           // keeps its own operation.
                                           moDSRow[WorkFlow.OPERATION] = (iOperationId != (int)ObjectOperation.DELETE && iMailOp == 65/*iterative commit*/ ? (int)ObjectOperation.POST : iOperationId);
                                           // A REASSIGN_WITH_TEAM row starts at the stage taken
                                           // from the input's MAIN table; any other row uses the
                                           // source stage of workflow row j.
                                           moDSRow[WorkFlow.SOURCE_STAGE_ID] = (iOperationId == (int)ObjectOperation.REASSIGN_WITH_TEAM ? iStageId.ToString() : oDs2.Tables[0].Rows[j][WorkFlow.SOURCE_STAGE_ID].ToString());
                                           moDSRow[WorkFlow.DESTINATION_STAGE_ID] = oDs2.Tables[0].Rows[j][WorkFlow.DESTINATION_STAGE_ID].ToString();
                                           // RESPONSE is taken from the first workflow row,
                                           // whichever row j is.
                                           moDSRow[WorkFlow.RESPONSE] = oDs2.Tables[0].Rows[0][WorkFlow.RESPONSE].ToString();                                           

                                           if (iOperationId == (int)ObjectOperation.REASSIGN_WITH_TEAM)
                                           {
                                               moDSRow[WorkFlow.REASSIGNED_USERS_ADDED] = sAddedReassignedUsers;
                                               moDSRow[WorkFlow.REASSIGNED_USERS_REMOVED] = sRemovedReassignedUsers;
                                           }

                                           moSQLList3.Tables[WorkFlow.MAIN].Rows.Add(moDSRow);
                                           //Add Object Item Details
                                           for (iRowId = 0; iRowId < oDs2.Tables[1].Rows.Count; iRowId++)
                                           {
                                               // Every object row of table 1 is added with the same
                                               // PROCESS_ID, so one routing message covers all
                                               // objects of the batch.
                                               moDSRow = moSQLList3.Tables[WorkFlow.OBJECTS].NewRow();
                                               moDSRow[WorkFlow.PROCESS_ID] = j + 1;
                                               moDSRow[WorkFlow.OBJECT_ID] = oDs2.Tables[1].Rows[iRowId][WorkFlow.OBJECT_ID].ToString();
                                               moDSRow[WorkFlow.ROUTING_ID] = oDs2.Tables[1].Rows[iRowId][WorkFlow.ROUTING_ID].ToString();
                                               moDSRow[WorkFlow.ROUTING_SUB_ID] = oDs2.Tables[1].Rows[iRowId][WorkFlow.ROUTING_SUB_ID].ToString();
                                               moDSRow[WorkFlow.CURR_ROUTING_ID] = oDs2.Tables[1].Rows[iRowId]["CUR_ROUTING_ID"].ToString();

                                               moSQLList3.Tables[WorkFlow.OBJECTS].Rows.Add(moDSRow);
                                           }

                                           // A batch mail is built only when GetWFRoutingMessages
                                           // succeeds. Otherwise nothing beyond the BATCH_MAIL_ID
                                           // updates is queued for this batch, while the folding
                                           // check below still runs.
                                           if (oWorkflow.GetWFRoutingMessages(ref moSQLList3) == CEnumerator.ReturnCode.BUSINESSLOGIC_SUCCESS)
                                           {
                                               // Subject and message come from the first MAIN row
                                               // of the routing DataSet once GetWFRoutingMessages
                                               // has filled it.
                                               sPriSubject = moSQLList3.Tables[WorkFlow.MAIN].Rows[0][WorkFlow.ROUTE_SUBJECT].ToString();
                                               sPriMessage = moSQLList3.Tables[WorkFlow.MAIN].Rows[0][WorkFlow.ROUTE_MESSAGE].ToString();

                                               oDs = new DataSet();
                                               CSQLManager.MakeParm(ref oDs, MailBox.MAIL_ID, DBManager.DataTypes.INTEGER, iBatchId.ToString(), DBManager.DBOperators.EQUAL);
                                               CSQLManager.MakeParm(ref oDs, MailBox.MAIL_FROM, DBManager.DataTypes.STRING, moBaton.msLoginName, DBManager.DBOperators.EQUAL);
                                               CSQLManager.MakeParm(ref oDs, MailBox.SUBJECT, DBManager.DataTypes.STRING, sPrefix + sPriSubject, DBManager.DBOperators.EQUAL);

                                               sFolderName = ocryptography.EncryptString(iBatchId.ToString());
                                               oTools = new CTools(ref moBaton);
                                               //Batch Approval
                                               oWorkflow = new CWorkflow(ref moBaton);
                                               // Buttons are built here when the routing DataSet
                                               // has more than one object row and the object type
                                               // is 0; the steps after this match the bulk path.
                                               if (moSQLList3.Tables[WorkFlow.OBJECTS].Rows.Count > 1 && iObjType == 0)
                                               {
                                                   for (iRowId = 0; iRowId < moSQLList3.Tables[WorkFlow.OBJECTS].Rows.Count; iRowId++)
                                                   {
                                                       sNextMessageStage = String.Empty;
                                                       Int32.TryParse(moSQLList3.Tables[WorkFlow.OBJECTS].Rows[iRowId][WorkFlow.CURR_ROUTING_ID].ToString(), out iCurRouting);
                                                       Int32.TryParse(moSQLList3.Tables[WorkFlow.OBJECTS].Rows[iRowId][WorkFlow.OBJECT_ID].ToString(), out iObjUniqueId);
                                                       this.GetMailSendApproveRejectButton(iObjUniqueId, iObjType, iCurRouting, ref sNextMessageStage);
                                                       sPriMessage = sPriMessage.Replace("<doc" + iObjUniqueId.ToString() + "></doc" + iObjUniqueId.ToString() + ">", sNextMessageStage);
                                                   }

                                                   obj.GetAtomURL(oTools.GetNativeServerID(), ref sImagePath, ref sFullAtomURL);
                                                   if (sFullAtomURL.Length > 0)
                                                   {
                                                       ManageMailSendApproveRejectAllButton(ref sPriMessage, sFullAtomURL);

                                                       if (iBatchId > 0 && sPriMessage.Length > 0)
                                                       {
                                                           sPriMessage = sPriMessage.Replace("<BatchMailId>", HttpUtility.UrlEncode(sFolderName));
                                                       }
                                                   }
                                               }

                                               sMessage = string.Empty;
                                               findRegexMatch = Regex.Match(sPriMessage, "</BODY>", RegexOptions.IgnoreCase | RegexOptions.RightToLeft);

                                               if ((sPriMessage.Length > 0) && (findRegexMatch.Success))
                                               {
                                                   sMessage = sPriMessage.Substring(0, findRegexMatch.Index) + "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: " + iBatchId.ToString() + "</p>" + sPriMessage.Substring(findRegexMatch.Index);
                                               }
                                               else
                                               {
                                                   sMessage = sPriMessage + "<p style='color: #D3D3D3;font-size: 9px;text-align:right;'>Mail Identifier: " + iBatchId.ToString() + "</p>";
                                               }

                                               CSQLManager.MakeParm(ref oDs, MailBox.MESSAGE, DBManager.DataTypes.STRING, sMessage, DBManager.DBOperators.EQUAL);
                                               oTools = new CTools(ref moBaton);
                                               CSQLManager.MakeParm(ref oDs, MailBox.DATE_SENT, DBManager.DataTypes.DATETIME, oTools.GetDate(TimeAccuracy.NOSECONDS, false), DBManager.DBOperators.EQUAL);
                                               CSQLManager.MakeParm(ref oDs, MailBox.OBJECT_TYPE, DBManager.DataTypes.INTEGER, iObjType.ToString(), DBManager.DBOperators.EQUAL);
                                               CSQLManager.MakeParm(ref oDs, MailBox.PRIORITY, DBManager.DataTypes.INTEGER, iPriority.ToString(), DBManager.DBOperators.EQUAL);
                                               CSQLManager.MakeParm(ref oDs, MailBox.HAS_ATTACHMENT, DBManager.DataTypes.INTEGER, "0", DBManager.DBOperators.EQUAL);
                                               CSQLManager.MakeParm(ref oDs, MailBox.POP_STATUS, DBManager.DataTypes.INTEGER, "0", DBManager.DBOperators.EQUAL);
                                               // Unlike the bulk path, OPERATION_ID is stored as
                                               // the MAIL_OPERATION_ID text of the first workflow
                                               // row.
                                               CSQLManager.MakeParm(ref oDs, MailBox.OPERATION_ID, DBManager.DataTypes.INTEGER, oDs2.Tables[0].Rows[0]["MAIL_OPERATION_ID"].ToString(), DBManager.DBOperators.EQUAL);
                                               moSQLList.Add(CSQLManager.GetSQL(MailBox.TABLE, oDs));

                                                //Schedule Mail Send Request
                                                iScheduledBatchIds.Add(iBatchId);

                                               oDs = null;

                                               oParameters = new List<string>();
                                               oParameters.Add(iBatchId.ToString());
                                               oParameters.Add(objBatchMails.BatchMailDetails.ElementAt(i).Value.InternalMailIds.First().ToString());
                                               moSQLList.Add(CSQLManager.GetSQL(Modules.WORKFLOW, (int)Query.MAIL_INTERFOLDERINFOFORBATCHMAIL, oParameters));

                                               oParameters = new List<string>();
                                               oParameters.Add(iBatchId.ToString());
                                               moSQLList.Add(CSQLManager.GetSQL(Modules.WORKFLOW, (int)Query.MAIL_UPDATEMAILCONTENT, oParameters));

                                               //Push in to EXT_MAIL_PENDING table
                                               oDs = new DataSet();
                                               CSQLManager.MakeParm(ref oDs, Mail.MailConfigs.EXT_MAIL_PENDING, DBManager.DataTypes.INTEGER, 0.ToString(), DBManager.DBOperators.EQUAL);

                                               for (iRowId = 0; iRowId < objBatchMails.BatchMailDetails.ElementAt(i).Value.InternalMailIds.Count; iRowId++)
                                               {
                                                   oParameters = new List<string>();
                                                   oParameters.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs));
                                                   oParameters.Add(objBatchMails.BatchMailDetails.ElementAt(i).Value.InternalMailIds.ElementAt(iRowId).ToString());
                                                   moSQLList.Add(CSQLManager.GetSQL(Modules.WORKFLOW, (int)MailQuery.UPDATEMAILCONFIG, oParameters));
                                               }

                                           }

                                           // When there are more batches than workflow rows and
                                           // the operation is not REASSIGN_WITH_TEAM, the next
                                           // batch can be folded into this one.
                                           if (objBatchMails.BatchMailDetails.Count > oDs2.Tables[0].Rows.Count && iOperationId != (int)ObjectOperation.REASSIGN_WITH_TEAM)
                                           {
                                               // With no next batch the loop simply ends.
                                               if (objBatchMails.BatchMailDetails.ElementAtOrDefault(i + 1).Key == null)
                                                   break;

                                               oParameters = new List<string>();
                                               oParameters.Add(oDs2.Tables[0].Rows[j]["DESTINATION_STAGE_ID"].ToString());
                                               oParameters.Add(oDs2.Tables[0].Rows[j]["WF_TEAM_ID"].ToString());
                                               oParameters.Add(iObjType.ToString());
                                               moDBManager = new CDBManager(ref moBaton);
                                               // Checks whether a reassign user exists for this
                                               // row's destination stage, team and object type.
                                               oDs = moDBManager.GetData(CSQLManager.GetSQL(Modules.WFTRAN, (int)WFTran.GET_CHECK_REASSIGN_USER_EXISTS, oParameters), false);
                                               if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                                               {
                                                   // Advancing i here makes the outer loop skip the
                                                   // next batch. Example: with batches at positions 0,
                                                   // 1 and 2, a hit at position 0 records batch 1's key
                                                   // and mail ids, and the loop continues at position
                                                   // 2. Batch 1 then gets no tag updates, mail row or
                                                   // send request of its own.
                                                   i++;
                                                    if (objBatchMails.BatchMailDetails.TryGetValue(objBatchMails.BatchMailDetails.ElementAt(i).Key, out objBatchMail))
                                                    {
                                                        sUnWantedBatchKeys.Add(objBatchMails.BatchMailDetails.ElementAt(i).Key);
                                                        sInternalMailIds2.AddRange(objBatchMail.InternalMailIds);
                                                    }
                                               }
                                           }
                                           // Leaves the workflow row loop after the first row that
                                           // parsed, whether or not a mail was built.
                                           break;
                                       }
                                   }
                               }                             
                           }
                       }
                    }
                   
               }


               // An empty list, for example when every batch held one mail, skips execution and
               // the write-back. The method then returns the error code with no message.
               if (moSQLList.Count > 0)
               {
                   // All queued statements go to the database in one ExecuteSQL call. On failure a
                   // CHANGE message is added and the error code is returned before any send is
                   // scheduled or any batch column is added.
                   if (moDBManager.ExecuteSQL(moSQLList) != CEnumerator.ReturnCode.BUSINESSLOGIC_SUCCESS)
                   {
                       moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CHANGE, (int)Change.COULDNTFIND_AVAILABLE_REASSIGN, null, 1), "", -1, -1, "", 1, null, MessageType.WRP_ERROR, null, CEnumerator.ReturnCode.BUSINESSLOGIC_ERROR, null);
                       return Wrench_Shared.CEnumerator.ReturnCode.BUSINESSLOGIC_ERROR;
                   }

                   // Send requests are scheduled only now, once the batch mail rows have been
                   // written.
                   foreach (int iScheduledBatchId in iScheduledBatchIds)
                   {
                       //Schedule Mail Send Request
                       oUtilities.ScheduledProcessRequest(iScheduledBatchId, Wrench_Shared.CEnumerator.Objects.SYSTEM, (int)OperationType.MAIL, 0);
                   }

                   if (!oDsInput.Tables[WorkFlow.MAIN].Columns.Contains("BATCH_MAIL_ID"))
                   {
                       // The third argument makes this an expression column. Example: if the last
                       // batch id was 501, the expression is "501" and every MAIN row reads 501
                       // from it.
                       oDsInput.Tables[WorkFlow.MAIN].Columns.Add("BATCH_MAIL_ID", typeof(int), Convert.ToString(iBatchId));
                   }

                   // Folding and the BATCH_MAIL_IDS values are applied only when the input did not
                   // already have this column. Otherwise the folded keys stay in the dictionary
                   // and no row is updated.
                   if (!oDsInput.Tables[WorkFlow.MAIN].Columns.Contains("BATCH_MAIL_IDS"))
                   {
                       //remove the unwanted batch keys
                       oDsInput.Tables[WorkFlow.MAIN].Columns.Add("BATCH_MAIL_IDS", typeof(string));
                       if (sUnWantedBatchKeys.Count > 0)
                       {  
                           for (i = 0; i < sUnWantedBatchKeys.Count; i++)
                           {
                               objBatchMails.BatchMailDetails.Remove(sUnWantedBatchKeys[i]);
                           }
                       }

                       for (i = 0; i < oDsInput.Tables[WorkFlow.MAIN].Rows.Count; i++)
                       {
                           // Every MAIN row gets the same list of all remaining batch keys,
                           // single-mail batches included. Example: keys 501, 502 and 503 with 502
                           // folded give "501,503".
                           oDsInput.Tables[WorkFlow.MAIN].Rows[i]["BATCH_MAIL_IDS"] = string.Join(",", objBatchMails.BatchMailDetails.Keys);
                           if (oDsInput.Tables[WorkFlow.MAIN].Columns.Contains("MAIL_IDS"))
                           {
                               // MAIL_IDS in every row is replaced with the folded batches' mail
                               // ids, and becomes an empty string when nothing was folded.
                               oDsInput.Tables[WorkFlow.MAIN].Rows[i]["MAIL_IDS"] = string.Join(",", sInternalMailIds2);
                           }
                       }
                   }

                   eReturnCode = ReturnCode.BUSINESSLOGIC_SUCCESS;
               }
           }
           catch (Exception oException)
           {
               // The exception message is added and the method returns the error code. An
               // exception raised after ExecuteSQL, such as while scheduling, leaves the written
               // rows in place.
               moBaton.Messages.Add(oException.Message);
           }
           finally
           {
               // The exit diagnosis runs on every return, including the early ones inside the try
               // block.
               moDiagnostics.WrenchDiagnosis(DiagnosisTrigger.LOGICALLAYEREXIT);
               oDS = null;
               moDiagnostics = null;
               moDBManager = null;
               moSQLList = null;
               moSQLList2 = null;
               moSQLList3 = null;
               sInternalMailIds = null;
               sInternalMailIds2 = null;
               sDestStageIds = null;
               sUnWantedBatchKeys = null;
               oTools = null;
               findRegexMatch = null;
               oWorkflow = null;
               objBatchMail = null;
               objBatchMails = null;
               arrBatchMailRecipients = null;
               oParameters = null;
               oDs = null;
           }

           return eReturnCode;
       }

       #endregion
    }
}
