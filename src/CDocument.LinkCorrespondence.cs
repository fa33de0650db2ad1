/*
 * Creates file index records and links reply correspondence records into a parent's correspondence
 * group, building SQL through CSQLManager and running it through CDBManager. Every method wraps
 * its work in a CDiagnostics Start/Stop pair. CreateFileInfo and LinkCorrespondence catch
 * exceptions, add a message to moBaton, and return a CEnumerator.ReturnCode that starts as
 * MinusOne and becomes One only on success. The two GetSchema methods build an empty INPUT_MAIN
 * table keyed on PROCESS_ID for a caller to fill. LinkCorrespondence validates that input, reads
 * the parent's group rows, queues insert, update and delete statements, and runs them in one
 * ExecuteSQL call. After that call succeeds, it writes a history entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Methods

        /// <summary>
        /// This function is purely dedicated to all the MODULES_CORE that refferences the tool DMS. 
        /// </summary>
        /// <param name="iFileId">RETURN THE NEWLY ADDED file id.</param>
        public CEnumerator.ReturnCode CreateFileInfo(CEnumerator.Document.DocumentType eDocType, ref int iFileId, int iServerId, bool bPhysicalFileAvailable = true)
        {
            // The Start call in the try block and the Stop call in the finally block are a pair,
            // so Stop runs on every exit, including the early return for an undefined document
            // type.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            // Stays MinusOne unless the generated insert runs and ExecuteSQL returns anything
            // other than MinusOne.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.MinusOne;
            DataSet oDSFields = null;
            List<string> oaParms = null;
            string sSQL = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // An undefined type adds message 126 and returns before an id is drawn, so iFileId
                // keeps whatever value the caller passed in.
                if (eDocType == CEnumerator.Document.DocumentType.Undefined)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOC_CORE, 126), "", -1, -1, "");
                    return eReturnCode;
                }
                // The new id is written to the ref parameter before the insert runs. If GetSQL
                // returns nothing or ExecuteSQL fails, the caller still holds this id while the
                // method returns MinusOne.
                iFileId = GetNextId(CEnumerator.Document.Identifiers.FileId);
                
                oDSFields = new DataSet();
                // Each MakeParm call adds one column name, type and value to oDSFields, and GetSQL
                // later builds the statement from it. VAULT_PATH is the only field added without a
                // value argument.
                CSQLManager.MakeParm(ref oDSFields, "FILE_ID", CEnumerator.DBManager.DataTypes.NumberType, iFileId.ToString());
                CSQLManager.MakeParm(ref oDSFields, "VAULT_PATH", CEnumerator.DBManager.DataTypes.TextType);
                // PDF_CREATION_STATUS and TN_STATUS both start at "0" for every new file row.
                CSQLManager.MakeParm(ref oDSFields, "PDF_CREATION_STATUS", CEnumerator.DBManager.DataTypes.NumberType, "0");
                CSQLManager.MakeParm(ref oDSFields, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.TextType, this.moBaton.msLoginName);
                CSQLManager.MakeParm(ref oDSFields, "TN_STATUS", CEnumerator.DBManager.DataTypes.NumberType, "0");
                CSQLManager.MakeParm(ref oDSFields, "SERVER_ID", CEnumerator.DBManager.DataTypes.NumberType, iServerId.ToString());
                CSQLManager.MakeParm(ref oDSFields, "DOC_TYPE", CEnumerator.DBManager.DataTypes.NumberType, ((int)eDocType).ToString());

                // With the default bPhysicalFileAvailable = true, UPLOAD_STATUS is Complete.
                // Passing false records Incomplete instead.
                if(bPhysicalFileAvailable == false)
                {
                    CSQLManager.MakeParm(ref oDSFields, "UPLOAD_STATUS", CEnumerator.DBManager.DataTypes.NumberType, ((int)CEnumerator.Document.UploadStatus.Incomplete).ToString());
                }
                else
                {
                    CSQLManager.MakeParm(ref oDSFields, "UPLOAD_STATUS", CEnumerator.DBManager.DataTypes.NumberType, ((int)CEnumerator.Document.UploadStatus.Complete).ToString());
                }

                // If GetSQL yields an empty string, nothing is executed and the method returns
                // MinusOne without adding a message.
                sSQL = CSQLManager.GetSQL("FILE_INDEX", oDSFields);
                oCDBManager = new CDBManager(ref this.moBaton);

                if (sSQL.Length > 0)
                {
                    // Success here means "not MinusOne". It is not an exact match on One, so any
                    // other return code from ExecuteSQL counts as success.
                    if (oCDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.MinusOne)
                    {
                        eReturnCode = CEnumerator.ReturnCode.One;
                    }
                }
            }
            catch (Exception oCException)
            {
                // The exception text becomes the parameter of message 1, and the method falls
                // through to return MinusOne.
                oaParms = new List<string>();
                oaParms.Add(oCException.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOC_CORE, 1, oaParms), "", -1, -1, "");
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oCDBManager = null;
                oDSFields = null;
                oaParms = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Builds the input shape that LinkCorrespondence expects: PROCESS_ID, PARENT_CORR_ID,
        /// REPLY_CORR_ID and CORR_GROUP_ID as number columns. LinkCorrespondence reads only the
        /// first row of this table.
        /// </summary>
        public DataSet GetSchemaLinkCorrespondence()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDSInput = null;
            DataTable oDTInput = null;
            // There is no catch block, so an exception from CTools reaches the caller after the
            // finally block stops diagnostics.
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);
                oDSInput = new DataSet();
                oDTInput = new DataTable();
                oDTInput.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberType, true, true, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTInput, "PARENT_CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTInput, "REPLY_CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTInput, "CORR_GROUP_ID", CEnumerator.DBManager.DataTypes.NumberType, true, false, null, null, null, false, false, 0);

                oDSInput.Tables.Add(oDTInput);

                // With PROCESS_ID as the primary key, the DataTable rejects a second row with the
                // same PROCESS_ID when it is added.
                oDSInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDTInput = null;
            }
            return oDSInput;
        }

        /// <summary>
        /// Links the reply correspondence (REPLY_CORR_ID) under the parent (PARENT_CORR_ID),
        /// optionally within one group (CORR_GROUP_ID). Returns One only when the queued batch
        /// executes with result One.
        /// </summary>
        public CEnumerator.ReturnCode LinkCorrespondence(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.MinusOne;
            CTools oTools = new CTools(ref moBaton);
            DataSet oDSWhereParms = null;
            DataSet oDsParentGroupData = null;
            List<string> oaParms = null;
            List<string> oaSQL = null;
            string sSQL = string.Empty;
            string sCorrespondence = string.Empty;

            int iCorrGroupId = 0;
            int iParentCorrId = 0;
            int iReplyCorrId = 0;
            int iReplyGroupCorrId = 0;
            int iReplyObjTypeId = 0;
            int iReplyObjId = 0;
            // Starts at -1, but the int.TryParse below overwrites it, and TryParse sets it to 0
            // when the IDOC_ID text does not parse.
            int iReplyIDocId = -1;
            decimal dActualIDocId = 0;
            int iMaxRevNo = -1;
            int iMaxVerNo = -1;
            string sIDocKey = string.Empty;
            string sChangeRemarks = string.Empty;

            DataSet oDSAreCorrRevOfSameDoc = null;

            int iSourceLinkFlag = -1;
            DataSet oDS = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                // The NucleusException thrown here is caught by this method's own catch block. The
                // caller therefore receives message 1 carrying message 2's text and a MinusOne
                // result, not an exception.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DOC_CORE, 2));
                }
                // Any result other than One from ValidateLinkCorrespondence ends the method with
                // MinusOne before any query runs.
                if (ValidateLinkCorrespondence(oDsInput) != CEnumerator.ReturnCode.One)
                {
                    return eReturnCode;
                }
                // An empty or DBNull cell gives "" from ToString, so TryParse fails and leaves 0.
                // For example, an unset CORR_GROUP_ID becomes 0 and selects the no-group path
                // below.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CORR_GROUP_ID"].ToString(), out iCorrGroupId); //DMS_1.1.0.0
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_CORR_ID"].ToString(), out iParentCorrId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["REPLY_CORR_ID"].ToString(), out iReplyCorrId);
                oCDBManager = new CDBManager(ref moBaton);
                oDsParentGroupData = new DataSet();
                oDSAreCorrRevOfSameDoc = new DataSet();

                #region start
                // Reads the reply's own group rows. If any exist, the non-source branch later
                // updates those rows instead of inserting new ones.
                oaParms = new List<string>();
                oaParms.Add(iReplyCorrId.ToString());
                sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOC_CORE, (int)CEnumerator.LinkCorrespondence.CorrespondenceGroupDetails, oaParms),
                    "DISTINCT CORR_ID,GROUP_CORR_ID,GROUP_CAPTION,OBJECT_TYPE,OBJECT_ID,IDOC_ID");
                oDSAreCorrRevOfSameDoc = oCDBManager.GetData(sSQL);

                // A positive group id restricts the parent query to that group. If the parent has
                // no rows in it, message 258 is added and MinusOne returned.
                if (iCorrGroupId > 0)
                {
                    oaParms = new List<string>();
                    oaParms.Add(iParentCorrId.ToString());
                    oaParms.Add(iCorrGroupId.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOC_CORE, (int)CEnumerator.LinkCorrespondence.ParentGroupCorrespondenceDetails, oaParms),
                        "DISTINCT CORR_ID,GROUP_CORR_ID,GROUP_CAPTION,OBJECT_TYPE,OBJECT_ID,IDOC_ID");
                    oDsParentGroupData = oCDBManager.GetData(sSQL);
                    if (oDsParentGroupData == null || oDsParentGroupData.Tables.Count < 1 || oDsParentGroupData.Tables[0].Rows.Count < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOC_CORE, 258), "", -1, -1, "");
                        return eReturnCode;
                    }
                }
                else
                {
                    // Without a group id, all of the parent's group rows are read, including
                    // CORR_SOURCE.
                    oaParms = new List<string>();
                    oaParms.Add(iParentCorrId.ToString());
                    sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOC_CORE, (int)CEnumerator.LinkCorrespondence.CorrespondenceGroupDetails, oaParms),
                        "DISTINCT CORR_ID,GROUP_CORR_ID,GROUP_CAPTION,OBJECT_TYPE,OBJECT_ID,IDOC_ID,CORR_SOURCE");
                    oDsParentGroupData = oCDBManager.GetData(sSQL);
                    if (oDsParentGroupData == null || oDsParentGroupData.Tables.Count < 1 || oDsParentGroupData.Tables[0].Rows.Count < 1)
                    {
                        //The parent has no group yet, so it becomes the head of its own group
                        oDSWhereParms = new DataSet();
                        // Writes the parent as its own group head: GROUP_CORR_ID equals the
                        // parent's CORR_ID, with PARENT_CORR_ID -1, OBJECT_TYPE -1, OBJECT_ID -2
                        // and an empty caption, exactly as given.
                        CSQLManager.MakeParm(ref oDSWhereParms, "CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, iParentCorrId.ToString());
                        CSQLManager.MakeParm(ref oDSWhereParms, "PARENT_CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, "-1");
                        CSQLManager.MakeParm(ref oDSWhereParms, "GROUP_CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, iParentCorrId.ToString());
                        CSQLManager.MakeParm(ref oDSWhereParms, "GROUP_CAPTION", CEnumerator.DBManager.DataTypes.TextType, "");
                        CSQLManager.MakeParm(ref oDSWhereParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NumberType, "-1");
                        CSQLManager.MakeParm(ref oDSWhereParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NumberType, "-2");
                        sSQL = CSQLManager.GetSQL("DOC_CORRESPONDENCE_DET", oDSWhereParms);
                        if (sSQL.Length > 0)
                        {
                            // This insert must return exactly One. Any other result returns
                            // MinusOne before the re-query, without a message.
                            if (oCDBManager.ExecuteSQL(sSQL) != CEnumerator.ReturnCode.One)
                            {
                                return eReturnCode;
                            }
                            oaParms = new List<string>();
                            oaParms.Add(iParentCorrId.ToString());
                            sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOC_CORE, (int)CEnumerator.LinkCorrespondence.CorrespondenceGroupDetails, oaParms),
                                "DISTINCT CORR_ID,GROUP_CORR_ID,GROUP_CAPTION,OBJECT_TYPE,OBJECT_ID,IDOC_ID,CORR_SOURCE");
                            // Re-reads the parent's group rows so the loops below see the row just
                            // inserted. If it is still missing, message 258 is added.
                            oDsParentGroupData = oCDBManager.GetData(sSQL);
                            if (oDsParentGroupData == null || oDsParentGroupData.Tables.Count < 1 || oDsParentGroupData.Tables[0].Rows.Count < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOC_CORE, 258), "", -1, -1, "");
                                return eReturnCode;
                            }
                        }
                    }
                }

                // oaSQL collects every statement queued below, and they are all run together in
                // one ExecuteSQL call.
                oaSQL = new List<string>();
                oDSWhereParms = new DataSet();
                CSQLManager.MakeParm(ref oDSWhereParms, "CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, iReplyCorrId.ToString());
                // iSourceLinkFlag starts at -1. Only a CORR_SOURCE of 1 for the reply selects the
                // first branch; any other value takes the second.
                oCDBManager.GetFieldValue<int>("DOC_CORRESPONDENCE", "CORR_SOURCE", ref iSourceLinkFlag, oDSWhereParms);

                oDS = new DataSet();
                oaParms = new List<string>();
                oaParms.Add(iReplyCorrId.ToString());
                // oDS holds the reply's existing link rows. Both branches consult it so they do
                // not queue a second link for the same parent and group.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DOC_CORE, (int)CEnumerator.LinkCorrespondence.ValidateCorrespondenceLink, oaParms);
                oDS = oCDBManager.GetData(sSQL);

                // Source branch: for each parent group row, queue a DOC_CORRESPONDENCE_DET insert
                // unless a link already exists. For example, if the parent is 10 with group ids 10
                // and 25, and oDS already has PARENT_CORR_ID=10 AND GROUP_CORR_ID=25, only the
                // group-10 insert is queued.
                if (iSourceLinkFlag == 1)
                {
                    int iRow = 0;
                    for (iRow = 0; iRow < oDsParentGroupData.Tables[0].Rows.Count; iRow++)
                    {
                        oDSWhereParms = null;
                        int.TryParse(oDsParentGroupData.Tables[0].Rows[iRow]["GROUP_CORR_ID"].ToString(), out iReplyGroupCorrId);
                        //Checking for 1 to 1 link 
                        if (oDS == null || oDS.Tables.Count <= 0 || oDS.Tables[0].Rows.Count <= 0 || oDS.Tables[0].Select("PARENT_CORR_ID=" + iParentCorrId 
                                                                                                                          + " AND GROUP_CORR_ID=" + iReplyGroupCorrId).Count() <= 0)
                        {
                            // The new link copies caption, object type and object id from the
                            // parent's group row, so the reply joins that group with the same
                            // labels.
                            sCorrespondence = oDsParentGroupData.Tables[0].Rows[iRow]["GROUP_CAPTION"].ToString();
                            int.TryParse(oDsParentGroupData.Tables[0].Rows[iRow]["OBJECT_TYPE"].ToString(), out iReplyObjTypeId);
                            int.TryParse(oDsParentGroupData.Tables[0].Rows[iRow]["OBJECT_ID"].ToString(), out iReplyObjId);

                            oDSWhereParms = new DataSet();
                            CSQLManager.MakeParm(ref oDSWhereParms, "CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, iReplyCorrId.ToString());//DMS_1.1.0.0
                            CSQLManager.MakeParm(ref oDSWhereParms, "PARENT_CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, iParentCorrId.ToString());//DMS_1.1.0.0
                            CSQLManager.MakeParm(ref oDSWhereParms, "GROUP_CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, iReplyGroupCorrId.ToString());//DMS_1.1.0.0
                            CSQLManager.MakeParm(ref oDSWhereParms, "GROUP_CAPTION", CEnumerator.DBManager.DataTypes.TextType, sCorrespondence);
                            CSQLManager.MakeParm(ref oDSWhereParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NumberType, iReplyObjTypeId.ToString());
                            CSQLManager.MakeParm(ref oDSWhereParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NumberType, iReplyObjId.ToString());
                            CSQLManager.MakeParm(ref oDSWhereParms, "REPLIED_BY", CEnumerator.DBManager.DataTypes.TextType, this.moBaton.msLoginName);
                            // REPLIED_ON comes from CTools.GetDate at minute accuracy in the
                            // database date format. REPLIED_BY is the current login name.
                            CSQLManager.MakeParm(ref oDSWhereParms, "REPLIED_ON", CEnumerator.DBManager.DataTypes.DateTimeType, oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.DatabaseDateFormat));
                            sSQL = CSQLManager.GetSQL("DOC_CORRESPONDENCE_DET", oDSWhereParms);
                            oaSQL.Add(sSQL);
                        }
                    }
                }
                else
                {
                    // Non-source branch: it treats each parent group row the same way as the
                    // source branch, except when the reply already belongs to a group.
                    int iRow = 0;
                    for (iRow = 0; iRow < oDsParentGroupData.Tables[0].Rows.Count; iRow++)
                    {
                        oDSWhereParms = null;
                        int.TryParse(oDsParentGroupData.Tables[0].Rows[iRow]["GROUP_CORR_ID"].ToString(), out iReplyGroupCorrId);
                        sCorrespondence = oDsParentGroupData.Tables[0].Rows[iRow]["GROUP_CAPTION"].ToString();
                        int.TryParse(oDsParentGroupData.Tables[0].Rows[iRow]["OBJECT_TYPE"].ToString(), out iReplyObjTypeId);
                        int.TryParse(oDsParentGroupData.Tables[0].Rows[iRow]["OBJECT_ID"].ToString(), out iReplyObjId);

                        // If the reply already has group rows, each parent group row queues
                        // UpdateRevCorrespondence with the reply, parent and group ids instead of
                        // an insert, and no 1-to-1 check is made.
                        if (oDSAreCorrRevOfSameDoc != null && oDSAreCorrRevOfSameDoc.Tables.Count > 0 && oDSAreCorrRevOfSameDoc.Tables[0].Rows.Count > 0)
                        {
                            oaParms = new List<string>();
                            oaParms.Add(iReplyCorrId.ToString());
                            oaParms.Add(iParentCorrId.ToString());
                            oaParms.Add(iReplyGroupCorrId.ToString());
                            oaSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOC_CORE, (int)CEnumerator.LinkCorrespondence.UpdateRevCorrespondence, oaParms));
                        }
                        else
                        {
                            //Checking for 1 to 1 link 
                            if ( oDS == null || oDS.Tables.Count <= 0 || oDS.Tables[0].Rows.Count <= 0 || oDS.Tables[0].Select("PARENT_CORR_ID=" + iParentCorrId 
                                                                                                                              + " AND GROUP_CORR_ID=" + iReplyGroupCorrId).Count() <= 0)
                            {
                                // Builds the same insert fields as the source branch, including
                                // REPLIED_BY and REPLIED_ON.
                                oDSWhereParms = new DataSet();
                                CSQLManager.MakeParm(ref oDSWhereParms, "CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, iReplyCorrId.ToString());//DMS_1.1.0.0
                                CSQLManager.MakeParm(ref oDSWhereParms, "PARENT_CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, iParentCorrId.ToString());//DMS_1.1.0.0
                                CSQLManager.MakeParm(ref oDSWhereParms, "GROUP_CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, iReplyGroupCorrId.ToString());//DMS_1.1.0.0
                                CSQLManager.MakeParm(ref oDSWhereParms, "GROUP_CAPTION", CEnumerator.DBManager.DataTypes.TextType, sCorrespondence);
                                CSQLManager.MakeParm(ref oDSWhereParms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.NumberType, iReplyObjTypeId.ToString());
                                CSQLManager.MakeParm(ref oDSWhereParms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.NumberType, iReplyObjId.ToString());
                                CSQLManager.MakeParm(ref oDSWhereParms, "REPLIED_BY", CEnumerator.DBManager.DataTypes.TextType, this.moBaton.msLoginName);
                                CSQLManager.MakeParm(ref oDSWhereParms, "REPLIED_ON", CEnumerator.DBManager.DataTypes.DateTimeType, oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false, CEnumerator.Utilities.CustomDateFormat.DatabaseDateFormat));
                                sSQL = CSQLManager.GetSQL("DOC_CORRESPONDENCE_DET", oDSWhereParms);
                                oaSQL.Add(sSQL);
                            }
                        }
                    }
                    // After the loop, if the first parent group row has a positive GROUP_CORR_ID,
                    // DeleteGroupCorrespondence is queued with the reply id and that group id. It
                    // is placed after the inserts and updates in the batch order. The source
                    // branch never queues this statement.
                    if (oDsParentGroupData != null && oDsParentGroupData.Tables.Count > 0 && oDsParentGroupData.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsParentGroupData.Tables[0].Rows[0]["GROUP_CORR_ID"].ToString(), out iReplyGroupCorrId);
                        if (iReplyGroupCorrId > 0)
                        {
                            oaParms = new List<string>();
                            oaParms.Add(iReplyCorrId.ToString());
                            oaParms.Add(iReplyGroupCorrId.ToString());
                            oaSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOC_CORE, (int)CEnumerator.LinkCorrespondence.DeleteGroupCorrespondence, oaParms));
                        }
                    }
                }

                // This statement is queued on both branches, with the reply id first and the
                // parent id second.
                oaParms = new List<string>();
                oaParms.Add(iReplyCorrId.ToString());//DMS_1.1.0.0
                oaParms.Add(iParentCorrId.ToString());//DMS_1.1.0.0
                oaSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOC_CORE, (int)CEnumerator.LinkCorrespondence.UpdateParentCorrespondenceReferenceNumber, oaParms));

                // The statement just added means oaSQL always holds at least one entry here, so
                // this test always passes.
                if (oaSQL.Count > 0)
                {
                    // The list overload runs the whole batch. Only an exact One marks success;
                    // otherwise the method returns MinusOne and writes no history.
                    if (oCDBManager.ExecuteSQL(oaSQL) == CEnumerator.ReturnCode.One)
                    {
                        // eReturnCode is set before the follow-up steps, so their outcomes do not
                        // change the result. If one of them throws, the catch block adds message 1
                        // but the method still returns One.
                        eReturnCode = CEnumerator.ReturnCode.One;

                        //Linking parent corr reference number to child idoc_id
                        LinkParentCorresponceReferenceNumber(iReplyCorrId);

                        //add in document history
                        oDSWhereParms = new DataSet();
                        // Reads the reply's IDOC_ID. The history entry is written only when this
                        // read returns One.
                        CSQLManager.MakeParm(ref oDSWhereParms, "CORR_ID", CEnumerator.DBManager.DataTypes.NumberType, iReplyCorrId.ToString());
                        if (oCDBManager.GetFieldValue<decimal>("DOC_CORRESPONDENCE", "IDOC_ID", ref dActualIDocId, oDSWhereParms)
                            == CEnumerator.ReturnCode.One)
                        {
                            // The history entry goes against the document of the first parent
                            // group row, while the reply's document number appears only in the
                            // remark text.
                            int.TryParse(oDsParentGroupData.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iReplyIDocId);
                            oaParms = new List<string>();
                            oaParms.Add(iReplyIDocId.ToString());
                            sSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DOC_CORE, (int)CEnumerator.Document.Queries.DocumentInfo, oaParms),
                                "VERSION_NO,INT_REV_NO");
                            // oDsParentGroupData is reused for the document info result, so the
                            // parent group rows are no longer available after this point.
                            oDsParentGroupData = oCDBManager.GetData(sSQL);
                            if (oDsParentGroupData != null && oDsParentGroupData.Tables.Count > 0 && oDsParentGroupData.Tables[0].Rows.Count > 0)
                            {
                                // A value that does not parse leaves 0 in iMaxVerNo or iMaxRevNo,
                                // and that 0 is then passed to LogOperation.
                                int.TryParse(oDsParentGroupData.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iMaxVerNo);
                                int.TryParse(oDsParentGroupData.Tables[0].Rows[0]["INT_REV_NO"].ToString(), out iMaxRevNo);

                                oDSWhereParms = new DataSet();
                                CSQLManager.MakeParm(ref oDSWhereParms, "IDOC_ID", CEnumerator.DBManager.DataTypes.NumberType, dActualIDocId.ToString());
                                // Looks up DOC_NO of the reply's document using the decimal
                                // IDOC_ID read above, for use in the remark.
                                oCDBManager.GetFieldValue<string>("DOC_INFO", "DOC_NO", ref sIDocKey, oDSWhereParms);
                                sChangeRemarks = "Reply correspondence document " + "'" + sIDocKey + "'" + " has been  added.";
                                // The result of LogOperation is not checked, and
                                // LinkParentCorresponceReferenceNumber's result is not checked
                                // either.
                                LogOperation(CEnumerator.Document.Operations.Modified, iReplyIDocId, -1, iMaxRevNo, iMaxVerNo, sChangeRemarks);
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception oCException)
            {
                // An exception reaching this catch block is reported as message 1 with its text.
                // The return value is MinusOne or One depending on whether the batch had already
                // succeeded.
                oaParms = new List<string>();
                oaParms.Add(oCException.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOC_CORE, 1, oaParms), "", -1, -1, "");
            }
            finally
            {
                // Stop runs on every exit, including the early returns after validation and after
                // the group queries.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oCDBManager = null;
                oDSWhereParms = null;
                oDsParentGroupData = null;
                oTools = null;
                oaParms = null;
                oaSQL = null;
                oDS = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Builds the input table for deleting document links: PROCESS_ID as the key, plus IDOC_ID
        /// and INT_REV_NO number columns. INT_REV_NO is the only column given a non-null fifth
        /// argument, "-1".
        /// </summary>
        public DataSet GetSchemaDeleteDocumentLinks()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDSInput = null;
            DataTable oDTInput = null;
            // As with the other schema method, there is no catch block, so exceptions from CTools
            // reach the caller.
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);
                oDTInput = new DataTable();
                oDSInput = new DataSet();
                oDTInput.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NumberType, true, true, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTInput, "IDOC_ID", CEnumerator.DBManager.DataTypes.NumberType, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDTInput, "INT_REV_NO", CEnumerator.DBManager.DataTypes.NumberType, false, false, "-1", null, null, false, false, 0);
                oDSInput.Tables.Add(oDTInput);
                // The PROCESS_ID key makes the DataTable reject a second row with the same
                // PROCESS_ID.
                oDSInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDSInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                oDiagnostics = null;
                oDTInput = null;
            }
            return oDSInput;
        }

        #endregion Methods
    }
}
