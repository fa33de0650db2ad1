/*
 * Reads document revision rows and file-type restriction data for the document engine, building
 * each query from numbered SQL templates and running it through a database manager. Most methods
 * report problems by adding messages to the shared moBaton message list and returning a Fail code
 * or a default value; those without a catch block let exceptions reach the caller. Each method
 * brackets its work with Entry and Exit diagnosis calls, and the Exit call sits in a finally block
 * so it runs on every return path. The schema methods build empty INPUT_MAIN tables that callers
 * fill and pass back, as the DataSet overload of GetDocumentRevisionDetails expects. The
 * restriction checks build on GetRestrictedFileTypes, and the four-argument check calls the
 * five-argument one once for each revision.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using DataType = Wrench_Shared.CEnumerator.DBManager.DataTypes;
using DBOperator = Wrench_Shared.CEnumerator.DBManager.DBOperators;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Method to get Document Revision details
        /// </summary>
        /// <param name="iDocID"></param>
        /// <param name="sRevisionNumber"></param>
        /// <param name="oDsDocumentDetails"></param>
        /// <returns></returns>
        private CEnumerator.ReturnCode GetDocumentRevisionDetails(int iDocID, string sRevisionNumber, ref DataSet oDsDocumentDetails, bool bAllowDirtyReads = false)
        {
            // Fetches the revision rows for one document and revision number with SQL template
            // 272, passing the id and revision as the query's two parameters in that order. On
            // success the first result table is renamed DOC_DETAILS so callers can address it by
            // name. A null or table-less result adds message 258 and returns Fail.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Fail;

            List<string> oParam = null;
            List<string> oTableNames = null;
            List<string> oQueries = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Only negative ids are rejected. An id of 0 passes and is sent to the query,
                // which is what happens when the DataSet overload cannot parse a row's IDOC_ID.
                if (iDocID < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return iReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);
                oTableNames = new List<string>();
                oParam = new List<string>();
                oQueries = new List<string>();

                oQueries.Add(iDocID.ToString());
                // A null revision number throws here, and the catch turns that into message 1 and
                // a Fail return.
                oQueries.Add(sRevisionNumber.ToString());

                List<SQL> oSqlParam = new List<SQL>();
                // The id and revision travel as separate parameters of an SQL object alongside
                // template 272, not as part of the template number lookup.
                oSqlParam.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.DocEngine, 272), Parameter = oQueries });

                // The list of expected table names drives both the count check below and the
                // renaming loop, so a second query needs its name added here in the same position.
                oTableNames.Add("DOC_DETAILS");

                // The second argument carries the caller's dirty-read flag through to the database
                // manager unchanged.
                oDsDocumentDetails = oDBManager.GetData(oSqlParam, bAllowDirtyReads);
                if (oDsDocumentDetails == null || oDsDocumentDetails.Tables.Count < oTableNames.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return iReturnCode;
                }

                // Renames tables by position, so table 0 becomes DOC_DETAILS.
                for (int iLoop = 0; iLoop < oTableNames.Count; iLoop++)
                {
                    oDsDocumentDetails.Tables[iLoop].TableName = oTableNames[iLoop];
                }

                iReturnCode = CEnumerator.ReturnCode.Success;
                return iReturnCode;
            }
            catch (Exception ex)
            {
                List<string> oDeveloperMessageParam = new List<string>();
                oDeveloperMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 1, oDeveloperMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                return iReturnCode;
            }
            finally
            {
                // Runs on every path, including the early returns, so the Entry and Exit diagnosis
                // calls stay paired.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oParam = null;
                oTableNames = null;
                oQueries = null;
            }
        }

        /// <summary>
        /// Method to get Document Revision details
        /// </summary>
        /// <param name="iDocID"></param>
        /// <param name="oDsDocumentDetails"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetDocumentRevisions(int[] iDocID, ref DataSet oDsDocumentDetails)
        {
            // Loads revision details for many documents in one query by joining the ids into a
            // comma-separated list for SQL template 273. The result's first table is named
            // DOC_DETAILS and its changes are accepted, so every loaded row reads as unchanged.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Fail;

            List<string> oParam = null;
            List<string> oQueries = null;
            string sDocIDs = string.Empty;
            string[] sDocIDsStr;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // An empty array adds message 2. A null array throws on Length and is reported
                // through the catch as message 1.
                if (iDocID.Length < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return iReturnCode;
                }

                // Caps the batch at 2000 ids, so a caller with more must split them. An array of
                // 2000 passes, while 2001 adds message 235 and returns Fail.
                if (iDocID.Length > 2000)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 235), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return iReturnCode;
                }

                oDBManager = new CDBManager(ref moBaton);

                // Turns each id into its decimal text, so {5, 12} becomes "5" and "12", and after
                // the join below the list reads "5,12".
                sDocIDsStr = iDocID.Select(row => { int iRow = row; return iRow.ToString(); }).ToArray();

                // remove if null from array
                sDocIDsStr = sDocIDsStr.Where(removeValue => removeValue != null).ToArray<string>();

                // array to string
                sDocIDs = string.Join(",", sDocIDsStr);

                oParam = new List<string>();
                oQueries = new List<string>();

                oQueries.Add(sDocIDs);
                // Here the id list goes to GetSQL together with the template number, and only the
                // resulting string is handed to GetData. The other queries in this class instead
                // pass their values separately inside an SQL object.
                oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.DocEngine, 273, oQueries));

                // Dirty reads are always off for this batch query.
                oDsDocumentDetails = oDBManager.GetData(oParam, false);
                if (oDsDocumentDetails == null || oDsDocumentDetails.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 258), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return iReturnCode;
                }

                oDsDocumentDetails.Tables[0].TableName = "DOC_DETAILS";
                // Marks the loaded rows as unchanged, so a later Merge or update does not see the
                // load itself as pending edits.
                oDsDocumentDetails.AcceptChanges() ;

                iReturnCode = CEnumerator.ReturnCode.Success;
                return iReturnCode;
            }
            catch (Exception ex)
            {
                List<string> oDeveloperMessageParam = new List<string>();
                oDeveloperMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 1, oDeveloperMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                return iReturnCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oParam = null;
                oQueries = null;
            }
        }

        public DataSet GetSchemaDocumentRevisionDetails()
        {
            // Returns an empty input DataSet whose single INPUT_MAIN table callers fill with one
            // row per document and revision they want. There is no catch block, so a failure while
            // building the table reaches the caller.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDataset = null;
            DataTable oDTInput = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);

                oDTInput = new DataTable();
                oDataset = new DataSet();

                oDTInput.TableName = "INPUT_MAIN";

                // These two column names are the ones the DataSet overload of
                // GetDocumentRevisionDetails reads from each row, so renaming either breaks that
                // lookup.
                oTools.AddInputDataColumn(ref oDTInput, "IDOC_ID", DataType.Number);
                oTools.AddInputDataColumn(ref oDTInput, "USER_REV_NO_VALUE", DataType.String);

                oDataset.Tables.Add(oDTInput);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDTInput = null;
            }

            return oDataset;
        }

        /// <summary>
        /// Method to Get Document Revision Details
        /// </summary>
        /// <param name="oDsInput"></param>
        /// <param name="oDsDocumentDetails"></param>
        public CEnumerator.ReturnCode GetDocumentRevisionDetails(DataSet oDsInput, ref DataSet oDsDocumentDetails, bool bAllowDirtyReads = false)
        {
            // Runs the single-document lookup once per INPUT_MAIN row and merges each successful
            // result into one output DataSet. The first success is cloned to copy the DOC_DETAILS
            // schema without rows. Every success, that first one included, is then merged in, so
            // each row is added once. Rows whose lookup fails are skipped, leaving only the
            // private method's message. For three rows where the second fails, the output holds
            // the rows of the first and third.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Fail;

            List<string> oDeveloperMessageParam = null;
            int iDocID = -1;
            DataSet oDsTemp = null;
            bool bFirstTime = true;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Requires an INPUT_MAIN table with at least one row. Any other shape adds message
                // 2 and returns Fail.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return iReturnCode;
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDsTemp = new DataSet();

                for (int iLoop = 0; iLoop < oDsInput.Tables["INPUT_MAIN"].Rows.Count; iLoop++)
                {
                    //Getting the values from DataSet
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iLoop]["IDOC_ID"].ToString(), out iDocID);

                    if (GetDocumentRevisionDetails(iDocID, oDsInput.Tables["INPUT_MAIN"].Rows[iLoop]["USER_REV_NO_VALUE"].ToString(), ref oDsTemp, bAllowDirtyReads) == CEnumerator.ReturnCode.Success)
                    {
                        // bFirstTime makes the schema clone happen only once, because cloning on
                        // every row would replace the rows merged so far with an empty copy.
                        if (bFirstTime)
                        {
                            bFirstTime = false;
                            oDsDocumentDetails = oDsTemp.Clone();
                        }
                        oDsDocumentDetails.Merge(oDsTemp);
                    }
                }

                // Success is returned even when no row succeeded. In that case oDsDocumentDetails
                // keeps whatever the caller passed in.
                iReturnCode = CEnumerator.ReturnCode.Success;
                return iReturnCode;
            }
            catch (Exception ex)
            {
                oDeveloperMessageParam = new List<string>();
                oDeveloperMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 1, oDeveloperMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                return iReturnCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDeveloperMessageParam = null;
            }
        }

        public DataSet GetSchemaManageFile()
        {
            // Builds the empty INPUT_MAIN table for file management requests. It covers the
            // process and operation, the document type and file identity, the source, encryption,
            // GPS position, thumbnail and base64 content, and the object, related and parent file
            // links. There is no catch block, so errors from CTools reach the caller.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDataset = null;
            DataTable oDTInput = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);

                oDTInput = new DataTable();
                oDataset = new DataSet();

                oDTInput.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDTInput, "PROCESS_ID", DataType.Number);
                oTools.AddInputDataColumn(ref oDTInput, "OPERATION_ID", DataType.Number, true);
                //Requiring for creation of file from e-Office
                oTools.AddInputDataColumn(ref oDTInput, "DOC_TYPE", DataType.Number);
                oTools.AddInputDataColumn(ref oDTInput, "FILE_ID", DataType.Number, true);
                oTools.AddInputDataColumn(ref oDTInput, "FILE_NAME", DataType.String, true);
                oTools.AddInputDataColumn(ref oDTInput, "FILE_URL", DataType.String, true);
                oTools.AddInputDataColumn(ref oDTInput, "SOURCE_LOCATION", DataType.String, true);
                oTools.AddInputDataColumn(ref oDTInput, "IS_ENCRYPTED", DataType.Number, true);
                oTools.AddInputDataColumn(ref oDTInput, "FILE_TYPE", DataType.String, true);
                oTools.AddInputDataColumn(ref oDTInput, "SOURCE_PATH", DataType.String, true);
                oTools.AddInputDataColumn(ref oDTInput, "GPS_LATITUDE", DataType.Double, true);
                oTools.AddInputDataColumn(ref oDTInput, "GPS_LONGITUDE", DataType.Double, true);
                oTools.AddInputDataColumn(ref oDTInput, "GPS_ALTITUDE", DataType.Float, true);
                oTools.AddInputDataColumn(ref oDTInput, "GPS_LOCATION", DataType.String, true);
                oTools.AddInputDataColumn(ref oDTInput, "IS_THUMBNAIL_REQUIRED", DataType.Number, true);
                oTools.AddInputDataColumn(ref oDTInput, "BASE64_STRING", DataType.String, true);

                // Requiring this for creation of inbox/outbox 
                oTools.AddInputDataColumn(ref oDTInput, "OBJECT_ID", DataType.Number, true);
                oTools.AddInputDataColumn(ref oDTInput, "OBJECT_TYPE", DataType.Number, true);  //CEnumerator.Objects
                oTools.AddInputDataColumn(ref oDTInput, "RELATED_FILE_ID", DataType.Number, true);
                //Source file Id in the case of relative document
                oTools.AddInputDataColumn(ref oDTInput, "PARENT_FILE_ID", DataType.Number, true);
                //Parent file Id in the case of relative document

                oDataset.Tables.Add(oDTInput);
                // PROCESS_ID becomes the primary key, so the table rejects two rows with the same
                // PROCESS_ID and rows where it is null. A request that carries several files needs
                // a distinct PROCESS_ID for each row.
                oDataset.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { oDataset.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDTInput = null;
            }

            return oDataset;
        }

        /// <summary>
        /// Method to Check & Generate Dummy Number for Document
        /// </summary>
        /// <param name="iDocID"></param>
        /// <returns></returns>
        public string GenerateDummyNumber(int iDocID, int iCounter = 1)
        {
            // Produces a placeholder document number of the form _Temporary-<id>_<counter> that no
            // DOC_INFO row uses yet as its DOC_NO, trying higher counters recursively. For
            // document 42 it first checks _Temporary-42_1, and if a row already has that number it
            // calls itself with counter 2, then 3, and so on.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            string sDummyDocNo = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Ids below 1 throw. With no catch here, the exception goes to the caller after
                // the Exit diagnosis runs.
                if (iDocID < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 2));
                }

                sDummyDocNo = "_Temporary-" + iDocID + "_" + iCounter;

                CDBManager oDBManager = new CDBManager(ref moBaton);
                DataSet oDsCheckDocumentNumber = new DataSet();
                CSQLManager.MakeParm(ref oDsCheckDocumentNumber, "DOC_NO", DataType.String, sDummyDocNo, DBOperator.Equal);
                // Counts DOC_INFO rows whose DOC_NO equals the candidate. A count of zero means
                // the name is free, and it is returned.
                if (oDBManager.GetRowCount("DOC_INFO", "IDOC_ID", oDsCheckDocumentNumber) > 0)
                {
                    // Bounds the recursion. Once the counter passes 1000, the candidate is
                    // returned as is even though a row already has it, so at most 1001 names are
                    // checked.
                    if (iCounter > 1000)
                    {
                        return sDummyDocNo;
                    }
                    iCounter++;
                    // The recursive call's result replaces the candidate, so every level returns
                    // the first free name found deeper in the chain.
                    sDummyDocNo = GenerateDummyNumber(iDocID, iCounter);
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
            }

            return sDummyDocNo;
        }

        /// <summary>
        /// Method to check whether the logged in user is a recipient of the document revision
        /// </summary>
        /// <param name="iDocID"></param>
        /// <returns></returns>
        private bool IsMyCorrespondenceAttachment(int iDocID, int iIntRevNo)
        {
            // Asks SQL template 316 for a RECIPIENT_COUNT, passing the document id, internal
            // revision number and the logged-in user's login name as parameters. Answers true only
            // when the first row's count is above zero.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oDeveloperMessageParam = null;
            List<string> oQueries = null;
            DataSet oDsRecipientCount = null;
            string sSQL = string.Empty;
            bool IsMyCorrespondence = false;
            int iRecipientCount = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Document ids must be at least 1, while revision 0 is allowed. Bad input adds
                // message 2 and answers false.
                if (iDocID < 1 || iIntRevNo < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return IsMyCorrespondence;
                }

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oQueries = new List<string>();

                oQueries.Add(iDocID.ToString());
                oQueries.Add(iIntRevNo.ToString());
                oQueries.Add(moBaton.msLoginName);
                
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.DocEngine, 316); 

                List<SQL> oSqlParam = new List<SQL>();
                oSqlParam.Add(new SQL() { Query = sSQL, Parameter = oQueries });

                oDsRecipientCount = new DataSet();
                oDsRecipientCount = oDBManager.GetData(oSqlParam, false);

                if (oDsRecipientCount != null && oDsRecipientCount.Tables.Count > 0 && oDsRecipientCount.Tables[0].Rows.Count > 0)
                {
                    // A value that does not parse as an integer becomes 0, so it counts as not a
                    // recipient.
                    int.TryParse(oDsRecipientCount.Tables[0].Rows[0]["RECIPIENT_COUNT"].ToString(), out iRecipientCount);
                    if (iRecipientCount > 0)
                    {
                        IsMyCorrespondence = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the method answers false, so a failed query reads the same
                // as not being a recipient.
                oDeveloperMessageParam = new List<string>();
                oDeveloperMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 1, oDeveloperMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDeveloperMessageParam = null;
            }
            return IsMyCorrespondence;
        }

        #region FILE TYPES

        /// <summary>
        /// Overloaded method to Get Restricted file types
        /// </summary>
        /// <param name="iObjectType"></param>
        /// <param name="oDsRestrictedFileTypes"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetRestrictedFileTypes(int iObjectID, int iObjectType, int iObjectSubType, ref DataSet oDsRestrictedFileTypes)
        {
            // Loads the restricted file type rows for an object into oDsRestrictedFileTypes. It
            // chooses between SQL template 318, which takes object type, id and subtype in that
            // order, and template 319, which takes no parameters. A lookup that yields nothing
            // returns Fail without adding a message, so callers decide how to report it.
            List<string> oPara = null;
            List<string> oDeveloperMessageParam = null;
            List<SQL> oSqlParam = null;
            string sSQL = string.Empty;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode iReturnCode = CEnumerator.ReturnCode.Fail;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // An object type of 0 is treated as an inbox document. GENO_KEY is read from the
                // DOC_INFO row whose IDOC_ID equals iObjectID, and a result of -1 ends the call
                // with Fail. iObjectID is passed by reference, so that call may change the id used
                // by the branches below.
                if (iObjectType == 0)
                {
                    iObjectType = (int)CEnumerator.Objects.InboxDocument;
                    int iDocID;
                    DataSet oDsParam = new DataSet();
                    CSQLManager.MakeParm(ref oDsParam, "IDOC_ID", DataType.Number, iObjectID.ToString(), DBOperator.Equal);
                    iDocID = (int)oDBManager.GetFieldValue<Int32>("DOC_INFO", "GENO_KEY", ref iObjectID, oDsParam);
                    if (iDocID == -1)
                    {
                        return iReturnCode;
                    }
                }
            
                oSqlParam = new List<SQL>();
                // Template 318 is used when the id is positive, the type is positive and the
                // subtype is zero or more, as in id 7, type 3, subtype 0. Profile objects also use
                // it when those bounds fail, such as with an id of 0 or a negative subtype. Every
                // other case falls to template 319.
                if (iObjectID > 0 && iObjectType > 0 && iObjectSubType >= 0)
                {
                    oPara = new List<string>();
                    oPara.Add(iObjectType.ToString());
                    oPara.Add(iObjectID.ToString());
                    oPara.Add(iObjectSubType.ToString());
                    oSqlParam.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.DocEngine, 318), Parameter = oPara });
                }
                else if (iObjectType == (int)CEnumerator.Objects.Profile)
                {
                    oPara = new List<string>();
                    oPara.Add(iObjectType.ToString());
                    oPara.Add(iObjectID.ToString());
                    oPara.Add(iObjectSubType.ToString());
                    oSqlParam.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.DocEngine, 318), Parameter = oPara });
                }
                else
                {
                    oSqlParam.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.DocEngine, 319) });
                }


                // Dirty reads are always allowed for this lookup.
                oDsRestrictedFileTypes = oDBManager.GetData(oSqlParam, true);
                if (oDsRestrictedFileTypes == null || oDsRestrictedFileTypes.Tables.Count < 1)
                {
                    return iReturnCode;
                }

                iReturnCode = CEnumerator.ReturnCode.Success;
                return iReturnCode;
            }
            catch (Exception ex)
            {
                oDeveloperMessageParam = new List<string>();
                oDeveloperMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 1, oDeveloperMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                return iReturnCode;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDBManager = null;
                oDiagnostics = null;
                oPara = null;
                oDeveloperMessageParam = null;
                sSQL = null;
            }
        }

        /// <summary>
        /// Overloaded method to Check if the file type is restricted for the given object
        /// </summary>
        /// <param name="iObjectType"></param>
        /// <param name="sFileType"></param>
        /// <returns></returns>
        public bool IsRestrictedFileType(int iObjectID, int iObjectType, int iObjectSubType, string sFileType, ref int iModuleTypeRestriction)
        {
            // Decides whether one file type is restricted for an object by loading its restriction
            // rows and looking for a FILE_TYPE match. A failed lookup adds message 1 and answers
            // true, so the file is treated as restricted when the rules cannot be read.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsRestrictedFileTypes = null;
            bool IsRestrictedFileType = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // check restricted file types details in DB 
                if (GetRestrictedFileTypes(iObjectID, iObjectType, iObjectSubType, ref oDsRestrictedFileTypes) == CEnumerator.ReturnCode.Fail)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    return true;
                }

                // Builds a DataTable.Select filter. Single quotes are doubled, so a type such as
                // o'x becomes FILE_TYPE ='o''x', and a null type matches rows whose FILE_TYPE is
                // empty text.
                string sFilter = "FILE_TYPE ='" + (sFileType ?? string.Empty).Replace("'", "''") + "'";

                //  Getting only exception file types 
                if (oDsRestrictedFileTypes.Tables[0].Select(sFilter).Count() > 0)
                {
                    DataTable oDt = oDsRestrictedFileTypes.Tables[0].Select(sFilter).CopyToDataTable();
                    // Takes IS_MODULE_RESTRICTION_EXIST from the first matching row only.
                    // int.Parse throws on a null or non-numeric value, and with no catch here that
                    // exception reaches the caller.
                    iModuleTypeRestriction = int.Parse(oDt.Rows[0]["IS_MODULE_RESTRICTION_EXIST"].ToString());
                    IsRestrictedFileType = true;
                }                
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
            }

            return IsRestrictedFileType;
        }

        /// <summary>
        /// Method to Check whether if the document attachment contains restricted file types for Corrospendence module objects
        /// </summary>
        /// <param name="iObjectID"></param>
        /// <param name="iModuleObjectID"></param>
        /// <param name="iModuleObjectType"></param>
        /// <returns></returns>
        public bool IsRestrictedFileType(int iObjectID, int iObjecType, int iModuleObjectID, int iModuleObjectType)
        {
            // Checks every revision of a document for a restricted file type. It loads the
            // revisions with SQL template 321, then passes each one's subtype and file type to the
            // five-argument check under the module object's id, always as an inbox document. It
            // stops at the first restricted revision. Any exception is logged and also answers
            // true, in line with how the five-argument check treats a failed lookup.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> oParam = null;
            string sSQL = string.Empty;
            List<SQL> oSQLParam = null;
            bool bIsRestricted = false;
            DataSet oDsRevisions;
            int iModuleTypeRestriction = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                if (iObjectID < 0 || iObjecType < 0 || iModuleObjectID < 0 || iModuleObjectType < 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                }

                CDBManager oDBmgr = new CDBManager(ref moBaton);
                oParam = new List<string>();
                oParam.Add(iObjectID.ToString());
                oSQLParam = new List<SQL>();
                oSQLParam.Add(new SQL() { Query = CSQLManager.GetSQL(CEnumerator.Modules.DocEngine, 321), Parameter = oParam });

                oDsRevisions = oDBmgr.GetData(oSQLParam, true);

                if (oDsRevisions != null && oDsRevisions.Tables[0].Rows.Count > 0)
                {
                    for (int iLoopRev = 0; iLoopRev < oDsRevisions.Tables[0].Rows.Count; iLoopRev++)
                    {
                        // Rows with a null OBJECT_SUB_TYPE or FILE_TYPE are skipped. The && order
                        // makes both null checks run before int.Parse and the nested call. Because
                        // a failed rule lookup inside the nested call answers true, such a failure
                        // also ends the loop with true.
                        if (oDsRevisions.Tables[0].Rows[iLoopRev]["OBJECT_SUB_TYPE"] != DBNull.Value
                                            && oDsRevisions.Tables[0].Rows[iLoopRev]["FILE_TYPE"] != DBNull.Value
                                            && IsRestrictedFileType(iModuleObjectID, (int)CEnumerator.Objects.InboxDocument
                                                , int.Parse(oDsRevisions.Tables[0].Rows[iLoopRev]["OBJECT_SUB_TYPE"].ToString())
                                                , oDsRevisions.Tables[0].Rows[iLoopRev]["FILE_TYPE"].ToString(), ref iModuleTypeRestriction))
                        {
                            bIsRestricted = true;
                            return bIsRestricted;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                List<string> oDeveloperMessageParam = new List<string>();
                oDeveloperMessageParam.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocEngine, 1, oDeveloperMessageParam), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                bIsRestricted = true;
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
            }

            return bIsRestricted;
        }

        /// <summary>
        /// Method to Get Object Subtype by Assocition Type
        /// </summary>
        /// <param name="iAssociationType"></param>
        /// <returns></returns>
        private int GetObjectSubtypeByAssociationType(int iAssociationType, int iObjectType)
        {
            // Maps an association type to an object subtype, so Note gives NoteAttachment and
            // Adhoc gives AdHocAttachment. Any association not listed leaves the result at -1.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            int iObjectSubType = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                switch (iAssociationType)
                {
                    case (int)CEnumerator.Associations.Main:
                        iObjectSubType = (int)CEnumerator.ObjectSubTypes.InboxAttachment;
                        break;

                    case (int)CEnumerator.Associations.Supporting:
                        iObjectSubType = (int)CEnumerator.ObjectSubTypes.OutboxAttachment;
                        break;

                    case (int)CEnumerator.Associations.Note:
                        iObjectSubType = (int)CEnumerator.ObjectSubTypes.NoteAttachment;
                        break;

                    case (int)CEnumerator.Associations.Adhoc:
                        iObjectSubType = (int)CEnumerator.ObjectSubTypes.AdHocAttachment;
                        break;

                    case (int)CEnumerator.Associations.Main_In:
                        iObjectSubType = (int)CEnumerator.ObjectSubTypes.Main_InAttachment;
                        break;

                    case (int)CEnumerator.Associations.Supporting_In:
                        iObjectSubType = (int)CEnumerator.ObjectSubTypes.Supporting_InAttachment;
                        break;

                    // Only this case depends on iObjectType. A Collaboration object gets the plain
                    // Attachment subtype, and any other object gets ReadsAttachment.
                    case (int)CEnumerator.Associations.CollaborationAttachment:
                        if (iObjectType == (int)CEnumerator.Objects.Collaboration)
                        {
                            iObjectSubType = (int)CEnumerator.ObjectSubTypes.Attachment;
                        }
                        else
                        {
                            iObjectSubType = (int)CEnumerator.ObjectSubTypes.ReadsAttachment;
                        }
                        break;

                    case (int)CEnumerator.Associations.DocumentAttachment:
                        iObjectSubType = (int)CEnumerator.ObjectSubTypes.DocumentAttachment;
                        break;
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null; ;
            }

            return iObjectSubType;
        }
        #endregion
    }
}
