/*
 * Reads a file's properties and works out where the file stands in its document's revision and
 * version history, reports whether a file id exists in FILE_INDEX, and returns the input schema
 * DataSet for a chosen document operation. GetFileProperties runs a base query and copies its
 * first table. It then runs a chain of follow-up queries chosen by the file's document type, using
 * each later query only when the one before returns no rows. The identifiers and latest flags it
 * finds are written into extra columns of row 0 of that copy. Each method logs entry and exit
 * through a CDiagnostics object built on the shared moBaton, which is also passed by reference to
 * every database and tool helper they create. GetFileProperties and IsFileExists let errors reach
 * the caller, while GetInputSchemaManageDocument turns exceptions into moBaton messages and a
 * return code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using W_DM = Wrench_SQLBank.CSQLManager;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Global Variables Decalaration
        #endregion

        /// <summary>
        /// To Fetch File Properties
        /// </summary>
        /// <param name="iFileId">File Id of the Document</param>
        /// <returns>Datatable containing the details for Selected File</returns>
        public DataTable GetFileProperties(int iFileId)
        {
            // Entry and exit are logged through this object; the exit call sits in the finally
            // block, so it runs on every return and on every exception that propagates.
            CDiagnostics oFunctionName = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager = null;
            CTools oCTools;
            CEnumerator.Document.DocumentType eDocType;

            // The only value returned: a copy of the base query's first table with six numeric
            // columns appended, and only row 0 is ever read or written.
            DataTable oDataTable = null;
            DataSet oDsData = null;
            DataSet oDsDocData = null;
            DataSet oDsDocMajVer = null;
            List<string> oListSQLParameters = null;

            // Every branch of the type switch below sets these three flags and the identifiers,
            // and they are copied into the row only when bIsLatestRev ends up true; -1 is the
            // value written when a branch finds nothing.
            bool bIsLatestRev = false;
            bool bIsLatestVer = false;
            bool bIsImplicitLatestVer = false;
            int iIdocId = -1;
            int iVersion = -1;
            int iIntRevNo = -1;
            int iRelFileId = -1;
            int iDocType = -1;
            int iIsDeleted = -1;
            int iIsLatest = -1;

            List<SQL> lstUserSQLs = null;

            try
            {
                oFunctionName.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Zero and negative ids are rejected before any database work, so the queries
                // below only ever receive a positive id.
                if (iFileId < 1)
                {
                    // There is no catch in this method, so this NucleusException reaches the
                    // caller after the exit log in finally.
                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Errors.DOCUMENT_ID_CANT_BE_BLANK, null, 1));
                }

                oCDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);

                // GET_FILE_PROPERTIES takes the file id as its single positional parameter, passed
                // as text like every query parameter in this method.
                oListSQLParameters = new List<string>();
                oListSQLParameters.Add(iFileId.ToString());
                lstUserSQLs = new List<SQL>();
                lstUserSQLs.Add(new SQL { Query = W_DM.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLQueryIndex.GET_FILE_PROPERTIES), Parameter = oListSQLParameters });
                // This base result is what the caller sees; the later queries only add derived
                // fields to a copy of it.
                oDsData = oCDBManager.GetData(lstUserSQLs);


                // A null DataSet, no tables, or an empty first table all mean the id has no file
                // record, and each is reported as a missing document rather than as a database
                // failure.
                if (oDsData == null || oDsData.Tables.Count < 1 || oDsData.Tables[0].Rows.Count < 1)
                {
                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Errors.DOC_DOESNT_EXISTS,null,1));
                }

                // Working on a copy lets columns be added and values written without touching the
                // DataSet the database manager returned.
                oDataTable = oDsData.Tables[0].Copy();

                //Add Additional Fields in oDataTable
                oCTools.AddInputDataColumn(ref oDataTable, CEnumerator.Document.ColumnName.IDOC_ID, CEnumerator.DBManager.DataTypes.Num, true, false);
                oCTools.AddInputDataColumn(ref oDataTable, CEnumerator.Document.ColumnName.INT_REV_NO, CEnumerator.DBManager.DataTypes.Num, true, false);
                oCTools.AddInputDataColumn(ref oDataTable, CEnumerator.Document.ColumnName.VERSION_NO, CEnumerator.DBManager.DataTypes.Num, true, false);
                oCTools.AddInputDataColumn(ref oDataTable, CEnumerator.Document.ColumnName.IS_LATEST_REV, CEnumerator.DBManager.DataTypes.Num, true, false);
                oCTools.AddInputDataColumn(ref oDataTable, CEnumerator.Document.ColumnName.IS_LATEST_VER, CEnumerator.DBManager.DataTypes.Num, true, false);
                // These columns are added before the deleted check, so even a deleted file's
                // result carries all six added columns, though none of them is filled in.
                oCTools.AddInputDataColumn(ref oDataTable, CEnumerator.Document.ColumnName.RELATED_FILE_ID, CEnumerator.DBManager.DataTypes.Num, true, false);

                // This DataSet first holds the filter for the DOC_TYPE lookup and is later
                // overwritten by query results.
                oDsDocData = new DataSet();
                // int.TryParse leaves 0 when the text is not a number, so a null IS_DELETED
                // (DBNull renders as an empty string) counts as not deleted; only an exact 1 takes
                // the early return.
                int.TryParse(oDsData.Tables[0].Rows[0][CEnumerator.Document.ColumnName.IS_DELETED.ToString()].ToString(), out iIsDeleted);

                if (iIsDeleted == 1)
                {
                    // Deleted files skip all history lookups; the finally block still runs and
                    // logs the exit.
                    return oDataTable;
                }

                // Builds a FILE_ID equal-to filter so that GetFieldValue reads DOC_TYPE for this
                // file from FILE_INDEX into iDocType.
                W_DM.MakeParm(ref oDsDocData, CEnumerator.Document.ColumnName.FILE_ID, CEnumerator.DBManager.DataTypes.Num, iFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Here a non-Success return code signals the lookup failure, and the code turns it
                // into a DOCUMENT_GET_FAIL exception.
                if (oCDBManager.GetFieldValue(CEnumerator.Document.TableName.FILE_INDEX.ToString(), CEnumerator.Document.ColumnName.DOC_TYPE.ToString(), ref iDocType, oDsDocData) != CEnumerator.ReturnCode.Success)
                {
                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Errors.DOCUMENT_GET_FAIL));
                }

                // Enum.TryParse accepts any numeric string, even one that matches no named member,
                // so an unlisted type code ends up in the default branch below.
                Enum.TryParse(iDocType.ToString(), out eDocType);
                // The document type picks the query chain. The first group runs the revision and
                // version checks on IDOC_ID, INT_REV_NO and VERSION_NO. The minor-version group
                // checks DOC_ID_ASSO and ASSO_VER_NO. Deviation minor versions use a Deviation
                // module query. Any other type is treated as latest with no identifiers.
                switch (eDocType)
                {
                    case CEnumerator.Document.DocumentType.DOCUMENT:
                    case CEnumerator.Document.DocumentType.DRAWING:
                    case CEnumerator.Document.DocumentType.File:
                    case CEnumerator.Document.DocumentType.Folder:
                    case CEnumerator.Document.DocumentType.Template:
                    case CEnumerator.Document.DocumentType.Tracking_File:
                    case CEnumerator.Document.DocumentType.Transaction:
                        // Fresh parameter and SQL lists are built for every query, so no earlier
                        // parameter or query is carried into the next call.
                        oListSQLParameters = new List<string>();
						lstUserSQLs = new List<SQL>();
                        oListSQLParameters.Add(iFileId.ToString());
                        // FilterFields receives the IDOC_ID, INT_REV_NO and VERSION_NO field list,
                        // which are the three values later read back from row 0.
                        lstUserSQLs.Add(new SQL { Query = W_DM.FilterFields(W_DM.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLQueryIndex.GET_DOC_FOR_CHECK_LATEST_VER_REV), $"{CEnumerator.Document.ColumnName.IDOC_ID},{CEnumerator.Document.ColumnName.INT_REV_NO},{CEnumerator.Document.ColumnName.VERSION_NO}"), Parameter = oListSQLParameters });
                        oDsDocData = oCDBManager.GetData(lstUserSQLs);

                        // Unlike the base query, a missing table here is treated as a database
                        // execution failure, while an empty table is a valid answer that moves on
                        // to the next query.
                        if (oDsDocData == null || oDsDocData.Tables.Count < 1)
                        {
                            throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.General, (int)CEnumerator.General.Errors.DBMANAGER_EXECUTION_FAIL));
                        }

                        // A row from the first check sets all three flags and supplies the
                        // identifiers, and the related file id is forced to -1.
                        if (oDsDocData.Tables[0].Rows.Count > 0)
                        {
                            bIsLatestRev = true;
                            bIsLatestVer = true;
                            bIsImplicitLatestVer = true;
                            int.TryParse(oDsDocData.Tables[0].Rows[0][CEnumerator.Document.ColumnName.IDOC_ID.ToString()].ToString(), out iIdocId);
                            int.TryParse(oDsDocData.Tables[0].Rows[0][CEnumerator.Document.ColumnName.INT_REV_NO.ToString()].ToString(), out iIntRevNo);
                            int.TryParse(oDsDocData.Tables[0].Rows[0][CEnumerator.Document.ColumnName.VERSION_NO.ToString()].ToString(), out iVersion);
                            iRelFileId = -1;
                        }
                        else
                        {
                            // No row came back, so GET_DOC_FOR_CHECK_LATEST_REV is tried next with
                            // the same file id.
                            oListSQLParameters = new List<string>();
                            lstUserSQLs = new List<SQL>();
                            
                            oListSQLParameters.Add(iFileId.ToString());
                            lstUserSQLs.Add(new SQL { Query = W_DM.FilterFields(W_DM.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLQueryIndex.GET_DOC_FOR_CHECK_LATEST_REV), $"{CEnumerator.Document.ColumnName.IDOC_ID},{CEnumerator.Document.ColumnName.INT_REV_NO},{CEnumerator.Document.ColumnName.VERSION_NO}"), Parameter = oListSQLParameters });
                            oDsDocMajVer = oCDBManager.GetData(lstUserSQLs);

                            if (oDsDocMajVer == null || oDsDocMajVer.Tables.Count < 1)
                            {
                                throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.General, (int)CEnumerator.General.Errors.DBMANAGER_EXECUTION_FAIL));
                            }

                            // When that query finds a row, its IDOC_ID and INT_REV_NO become the
                            // two parameters of a third query, GET_DOC_FOR_CHECK_IMPLICIT_MAJ_VER.
                            if (oDsDocMajVer.Tables[0].Rows.Count > 0)
                            {
                                oListSQLParameters = new List<string>();
								lstUserSQLs = new List<SQL>();
                                
                                // Parameter order matters: IDOC_ID is added first and INT_REV_NO
                                // second, in the order the positional query expects them.
                                oListSQLParameters.Add(oDsDocMajVer.Tables[0].Rows[0][CEnumerator.Document.ColumnName.IDOC_ID.ToString()].ToString());
                                oListSQLParameters.Add(oDsDocMajVer.Tables[0].Rows[0][CEnumerator.Document.ColumnName.INT_REV_NO.ToString()].ToString());
                                lstUserSQLs.Add(new SQL { Query = W_DM.FilterFields(W_DM.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLQueryIndex.GET_DOC_FOR_CHECK_IMPLICIT_MAJ_VER), $"{CEnumerator.Document.ColumnName.IDOC_ID},{CEnumerator.Document.ColumnName.INT_REV_NO},{CEnumerator.Document.ColumnName.VERSION_NO}"), Parameter = oListSQLParameters });
                                oDsDocData = oCDBManager.GetData(lstUserSQLs);

                                if (oDsDocData == null || oDsDocData.Tables.Count < 1)
                                {
                                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.General, (int)CEnumerator.General.Errors.DBMANAGER_EXECUTION_FAIL));
                                }

                                // An empty result from the third query sets latest revision and
                                // latest version but not implicit latest version; any row sets
                                // latest revision only. Either way the identifiers come from the
                                // second query's row, not the third.
                                if (oDsDocData.Tables[0].Rows.Count < 1)
                                {
                                    bIsLatestRev = true;
                                    bIsLatestVer = true;
                                    bIsImplicitLatestVer = false;
                                }
                                else
                                {
                                    bIsLatestRev = true;
                                    bIsLatestVer = false;
                                    bIsImplicitLatestVer = false;
                                }

                                // Read from oDsDocMajVer because oDsDocData now holds the third
                                // query's result.
                                int.TryParse(oDsDocMajVer.Tables[0].Rows[0][CEnumerator.Document.ColumnName.IDOC_ID.ToString()].ToString(), out iIdocId);
                                int.TryParse(oDsDocMajVer.Tables[0].Rows[0][CEnumerator.Document.ColumnName.INT_REV_NO.ToString()].ToString(), out iIntRevNo);
                                int.TryParse(oDsDocMajVer.Tables[0].Rows[0][CEnumerator.Document.ColumnName.VERSION_NO.ToString()].ToString(), out iVersion);
                                iRelFileId = -1;
                            }
                            else
                            {
                                // Neither earlier check returned a row, so
                                // GET_DOC_FOR_CHECK_MAJ_VER is the last attempt for this group.
                                oListSQLParameters = new List<string>();
								lstUserSQLs = new List<SQL>();
                                
                                oListSQLParameters.Add(iFileId.ToString());
                                lstUserSQLs.Add(new SQL { Query = W_DM.FilterFields(W_DM.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLQueryIndex.GET_DOC_FOR_CHECK_MAJ_VER), $"{CEnumerator.Document.ColumnName.IDOC_ID},{CEnumerator.Document.ColumnName.INT_REV_NO},{CEnumerator.Document.ColumnName.VERSION_NO}"), Parameter = oListSQLParameters });
                                oDsDocMajVer = oCDBManager.GetData(lstUserSQLs);

                                if (oDsDocMajVer == null || oDsDocMajVer.Tables.Count < 1)
                                {
                                    throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.General, (int)CEnumerator.General.Errors.DBMANAGER_EXECUTION_FAIL));
                                }

                                // A row here sets latest revision only and supplies the
                                // identifiers, while iRelFileId keeps its initial -1 because
                                // nothing on this path changes it.
                                if (oDsDocMajVer.Tables[0].Rows.Count > 0)
                                {
                                    bIsLatestRev = true;
                                    bIsLatestVer = false;
                                    bIsImplicitLatestVer = false;

                                    int.TryParse(oDsDocMajVer.Tables[0].Rows[0][CEnumerator.Document.ColumnName.IDOC_ID.ToString()].ToString(), out iIdocId);
                                    int.TryParse(oDsDocMajVer.Tables[0].Rows[0][CEnumerator.Document.ColumnName.INT_REV_NO.ToString()].ToString(), out iIntRevNo);
                                    int.TryParse(oDsDocMajVer.Tables[0].Rows[0][CEnumerator.Document.ColumnName.VERSION_NO.ToString()].ToString(), out iVersion);
                                }
                                else
                                {
                                    // No query matched, so all flags are false; because
                                    // bIsLatestRev is false, none of these -1 values is written to
                                    // the row.
                                    bIsLatestRev = false;
                                    bIsLatestVer = false;
                                    bIsImplicitLatestVer = false;

                                    iIdocId = -1;
                                    iIntRevNo = -1;
                                    iVersion = -1;
                                    iRelFileId = -1;
                                }
                            }
                        }
                        break;

                    // In this group versions are tracked through DOC_ID_ASSO and ASSO_VER_NO;
                    // INT_REV_NO has no source here and is always written as -1.
                    case CEnumerator.Document.DocumentType.File_Minor_Version:
                    case CEnumerator.Document.DocumentType.Tracking_File_Minor_Version:
                    case CEnumerator.Document.DocumentType.Transaction_Minor_Version:
                    case CEnumerator.Document.DocumentType.Folder_Minor_Version:
                    case CEnumerator.Document.DocumentType.Template_Minor_Version:
                    case CEnumerator.Document.DocumentType.Work_In_Progress:
                    case CEnumerator.Document.DocumentType.Archived_Document:
                    case CEnumerator.Document.DocumentType.WIP_Archived_Document:
                    case CEnumerator.Document.DocumentType.Print_Job:
                    case CEnumerator.Document.DocumentType.Transmital_Document:
                    case CEnumerator.Document.DocumentType.eCTD_File:
                    case CEnumerator.Document.DocumentType.Tracking_Transaction_Minor_Version:
                    case CEnumerator.Document.DocumentType.Tasks:
                    case CEnumerator.Document.DocumentType.Email_Attachment_Document:
                        //Checking is_latest column in file_minor_ver
                        oListSQLParameters = new List<string>();
						lstUserSQLs = new List<SQL>();
                        
                        oListSQLParameters.Add(iFileId.ToString());
                        // A row from GET_FILE_FOR_CHECK_LATEST_VER sets all three flags and
                        // supplies the associated document id and version number.
                        lstUserSQLs.Add(new SQL { Query = W_DM.FilterFields(W_DM.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLQueryIndex.GET_FILE_FOR_CHECK_LATEST_VER), $"{CEnumerator.Document.ColumnName.DOC_ID_ASSO},{CEnumerator.Document.ColumnName.ASSO_VER_NO}"), Parameter = oListSQLParameters });
                        oDsDocData = oCDBManager.GetData(lstUserSQLs);

                        if (oDsDocData == null || oDsDocData.Tables.Count < 1)
                        {
                            throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.General, (int)CEnumerator.General.Errors.DBMANAGER_EXECUTION_FAIL));
                        }

                        if (oDsDocData.Tables[0].Rows.Count > 0)
                        {
                            bIsLatestRev = true;
                            bIsLatestVer = true;
                            bIsImplicitLatestVer = true;
                            int.TryParse(oDsDocData.Tables[0].Rows[0][CEnumerator.Document.ColumnName.DOC_ID_ASSO.ToString()].ToString(), out iIdocId);
                            int.TryParse(oDsDocData.Tables[0].Rows[0][CEnumerator.Document.ColumnName.ASSO_VER_NO.ToString()].ToString(), out iVersion);
                            iIntRevNo = -1;

                            // A separate FILE_ID filter is built to read RELATED_FILE_ID from
                            // FILE_INDEX; oDsDocMajVer serves here only as that filter holder.
                            oDsDocMajVer = new DataSet();
                            W_DM.MakeParm(ref oDsDocMajVer, CEnumerator.Document.ColumnName.FILE_ID, CEnumerator.DBManager.DataTypes.Num, iFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            // A failed read of the related file id does not stop the method: the
                            // value falls back to -1 and the rest of the result is kept.
                            if (oCDBManager.GetFieldValue(CEnumerator.Document.TableName.FILE_INDEX.ToString(), CEnumerator.Document.ColumnName.RELATED_FILE_ID.ToString(), ref iRelFileId, oDsDocMajVer) != CEnumerator.ReturnCode.Success)
                            {
                                iRelFileId = -1;
                            }
                        }
                        else
                        {
                            oListSQLParameters = new List<string>();
							lstUserSQLs = new List<SQL>();

                            oListSQLParameters.Add(iFileId.ToString());
                            // With no row from the first check, GET_FILE_FOR_CHECK_VER decides
                            // between latest revision and version without implicit latest, and no
                            // match at all.
                            lstUserSQLs.Add(new SQL { Query = W_DM.FilterFields(W_DM.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLQueryIndex.GET_FILE_FOR_CHECK_VER), $"{CEnumerator.Document.ColumnName.DOC_ID_ASSO},{CEnumerator.Document.ColumnName.ASSO_VER_NO}"), Parameter = oListSQLParameters });
                            oDsDocMajVer = oCDBManager.GetData(lstUserSQLs);

                            if (oDsDocMajVer == null || oDsDocMajVer.Tables.Count < 1)
                            {
                                throw new NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.General, (int)CEnumerator.General.Errors.DBMANAGER_EXECUTION_FAIL));
                            }

                            if (oDsDocMajVer.Tables[0].Rows.Count > 0)
                            {
                                bIsLatestRev = true;
                                bIsLatestVer = true;
                                bIsImplicitLatestVer = false;

                                // These values are read before oDsDocMajVer is replaced with the
                                // filter DataSet a few lines below, which discards these rows.
                                int.TryParse(oDsDocMajVer.Tables[0].Rows[0][CEnumerator.Document.ColumnName.DOC_ID_ASSO.ToString()].ToString(), out iIdocId);
                                int.TryParse(oDsDocMajVer.Tables[0].Rows[0][CEnumerator.Document.ColumnName.ASSO_VER_NO.ToString()].ToString(), out iVersion);
                                iIntRevNo = -1;

                                oDsDocMajVer = new DataSet();
                                W_DM.MakeParm(ref oDsDocMajVer, CEnumerator.Document.ColumnName.FILE_ID, CEnumerator.DBManager.DataTypes.Num, iFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                if (oCDBManager.GetFieldValue(CEnumerator.Document.TableName.FILE_INDEX.ToString(), CEnumerator.Document.ColumnName.RELATED_FILE_ID.ToString(), ref iRelFileId, oDsDocMajVer) != CEnumerator.ReturnCode.Success)
                                {
                                    iRelFileId = -1;
                                }
                            }                            
                            else
                            {
                                // With no match the flags end up false, so the row's added columns
                                // are left unwritten.
                                bIsLatestRev = false;
                                bIsLatestVer = false;
                                bIsImplicitLatestVer = false;

                                iIdocId = -1;
                                iIntRevNo = -1;
                                iVersion = -1;
                                iRelFileId = -1;
                            }
                        }
                        break;

                    // Deviation minor versions use a Deviation module query; unlike the other
                    // branches, a null, empty or table-less result is not treated as an error.
                    case CEnumerator.Document.DocumentType.Deviation_Minor_Version:
                        oListSQLParameters = new List<string>();
						lstUserSQLs = new List<SQL>();

                        oListSQLParameters.Add(iFileId.ToString());
                        lstUserSQLs.Add(new SQL { Query = W_DM.FilterFields(W_DM.GetSQL(CEnumerator.Modules.Deviation, (int)CEnumerator.Deviation.SQLQueryIndex.GET_VERSION_FOR_DEV_OBSO), $"{CEnumerator.Document.ColumnName.RELATED_FILE_ID},{CEnumerator.Document.ColumnName.IS_LATEST}"), Parameter = oListSQLParameters });
                        oDsDocData = oCDBManager.GetData(lstUserSQLs);

                        // RELATED_FILE_ID and IS_LATEST are read only when a row exists; otherwise
                        // iRelFileId and iIsLatest keep their initial -1.
                        if (oDsDocData != null && oDsDocData.Tables.Count > 0 && oDsDocData.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsDocData.Tables[0].Rows[0][CEnumerator.Document.ColumnName.RELATED_FILE_ID.ToString()].ToString(), out iRelFileId);
                            // A blank IS_LATEST counts as latest (1); any other value goes through
                            // Convert.ToInt32, which throws for text that is not an integer.
                            if (oDsDocData.Tables[0].Rows[0][CEnumerator.Document.ColumnName.IS_LATEST.ToString()].ToString().Trim().Length > 0)
                            {
                                iIsLatest = Convert.ToInt32(oDsDocData.Tables[0].Rows[0][CEnumerator.Document.ColumnName.IS_LATEST.ToString()].ToString());
                            }
                            else
                            {
                                iIsLatest = 1;
                            }
                        }

                        // Latest revision is always set for this type, so the row is always
                        // filled. Example: with no result iIsLatest stays -1, which writes
                        // IS_LATEST_REV 0, IS_LATEST_VER 0, RELATED_FILE_ID -1 and -1 for all
                        // three identifiers.
                        bIsLatestRev = true;
                        if (iIsLatest == 1)
                        {
                            bIsLatestVer = true;
                            bIsImplicitLatestVer = true;
                        }
                        else
                        {
                            bIsLatestVer = false;
                            bIsImplicitLatestVer = false;
                        }

                        // Identifiers are not taken from the deviation query; only the related
                        // file id and the latest flag come from it.
                        iIdocId = -1;
                        iIntRevNo = -1;
                        iVersion = -1;
                        break;

                    default:
                        // Unlisted types, including numeric codes that name no member, are
                        // reported as latest with every identifier and the related file id set to
                        // -1.
                        bIsLatestRev = true;
                        bIsLatestVer = true;
                        bIsImplicitLatestVer = true;
                        iIdocId = -1;
                        iIntRevNo = -1;
                        iVersion = -1;
                        iRelFileId = -1;
                        break;
                }

                // The added columns are written only when bIsLatestRev is true; otherwise the
                // copied row is returned with them unset.
                if (bIsLatestRev)
                {
                    oDataTable.Rows[0][CEnumerator.Document.ColumnName.IDOC_ID] = iIdocId;
                    oDataTable.Rows[0][CEnumerator.Document.ColumnName.INT_REV_NO] = iIntRevNo;
                    oDataTable.Rows[0][CEnumerator.Document.ColumnName.VERSION_NO] = iVersion;

                    // Example: a GET_DOC_FOR_CHECK_LATEST_REV row combined with an empty implicit
                    // check gives bIsLatestVer true and bIsImplicitLatestVer false, so 1 is
                    // written here and 0 into IS_LATEST_VER below.
                    if (bIsLatestVer)
                    {
                        oDataTable.Rows[0][CEnumerator.Document.ColumnName.IS_LATEST_REV] = 1;
                    }
                    else
                    {
                        oDataTable.Rows[0][CEnumerator.Document.ColumnName.IS_LATEST_REV] = 0;
                    }

                    if (bIsImplicitLatestVer)
                    {
                        oDataTable.Rows[0][CEnumerator.Document.ColumnName.IS_LATEST_VER] = 1;
                    }
                    else
                    {
                        oDataTable.Rows[0][CEnumerator.Document.ColumnName.IS_LATEST_VER] = 0;
                    }

                    oDataTable.Rows[0][CEnumerator.Document.ColumnName.RELATED_FILE_ID] = iRelFileId;
                    // AcceptChanges marks the written values as unchanged, so the returned row
                    // shows no pending modifications.
                    oDataTable.AcceptChanges();
                }
            }
            finally
            {
                // Runs on the normal path, on the early return for deleted files, and when a
                // NucleusException or database error propagates.
                oFunctionName.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                // Clearing these locals does not affect oDataTable, which is returned after the
                // finally block.
                oFunctionName = null;
                oCDBManager = null;
                oDsDocMajVer = null;
                oDsDocData = null;
                oDsData = null;
                oListSQLParameters = null;
                oCTools = null;
                lstUserSQLs = null;
            }

            // Reached only when no exception escaped; the deleted-file case has already returned
            // the same table earlier.
            return oDataTable;
        }

        /// <summary>
        /// Method to investigate if Wrench.File exists in Database
        /// </summary>
        /// <param name="iFileId">File Id</param>
        /// <returns>True or False</returns>
        public bool IsFileExists(int iFileId)
        {
            // Logs entry and exit like the other methods; there is no catch, so any database
            // exception reaches the caller after the exit log.
            CDiagnostics oFunctionName = new CDiagnostics(ref moBaton);
            DataSet oDsData = null;
            bool bRetVal = false;

            try
            {
                oFunctionName.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // The helper is created inside the try, so a failure in its constructor is also
                // covered by the finally block.
                CDBManager oCDBManager = new CDBManager(ref moBaton);
                oDsData = new DataSet();
                // The id is not checked first; zero or negative ids are passed straight into the
                // count filter.
                W_DM.MakeParm(ref oDsData, CEnumerator.Document.ColumnName.FILE_ID, CEnumerator.DBManager.DataTypes.Num, iFileId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // Any positive count of FILE_INDEX rows with this FILE_ID gives true; a count of 0
                // leaves the default false.
                if (oCDBManager.GetRowCount(CEnumerator.Document.TableName.FILE_INDEX.ToString(), CEnumerator.Document.ColumnName.FILE_ID.ToString(), oDsData) > 0)
                {
                    bRetVal = true;
                }
            }
            finally
            {
                oFunctionName.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oFunctionName = null;
                oDsData = null;
            }

            return bRetVal;
        }

        /// <summary>
        /// Method to get Input Schema
        /// </summary>
        /// <param name="eOperation">Operation to get</param>
        /// <param name="roDsSchema">Dataset to be populated</param>
        /// <returns></returns>
        public CEnumerator.ReturnCode GetInputSchemaManageDocument
        (
            CEnumerator.Document.Operations eOperation, 
            ref DataSet roDsSchema
        )
        {
            // Starts as GeneralError and becomes Success only once a schema with at least one
            // table has been obtained.
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.GeneralError;
            CDiagnostics oFunctionName = new CDiagnostics(ref moBaton);
            List<string> lsMsgParameters = null;

            try
            {
                oFunctionName.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Once this line runs, the caller's DataSet has been replaced, so an unsupported
                // operation returns an empty DataSet rather than the one passed in.
                roDsSchema = new DataSet();
                // Each supported operation maps to one schema builder; the braces around each case
                // only scope the call.
                switch (eOperation)
                {
                    case CEnumerator.Document.Operations.Release:
                        {
                            roDsSchema = GetSchemaRelease();
                        }
                        break;
                    case CEnumerator.Document.Operations.CopyDocument:
                        {
                            roDsSchema = GetSchemaCopyDocument();
                        }
                        break;
                    case CEnumerator.Document.Operations.Delete:
                        {
                            roDsSchema = GetSchemaDeleteDocument();
                        }
                        break;
                    case CEnumerator.Document.Operations.Add:
                        {
                            roDsSchema = GetSchemaAddDocument();
                        }
                        break;
                    case CEnumerator.Document.Operations.Revise:
                        {
                            roDsSchema = GetSchemaRevise();
                        }
                        break;
                    case CEnumerator.Document.Operations.Obsolete:
                        {
                            roDsSchema = GetSchemaObsolete();
                        }
                        break;
                    case CEnumerator.Document.Operations.Revoke:
                        {
                            roDsSchema = GetSchemaRevoke();
                        }
                        break;
                    case CEnumerator.Document.Operations.CheckIn:
                        {
                            roDsSchema = GetSchemaCheckin();
                        }
                        break;
                    case CEnumerator.Document.Operations.CheckOut:
                        {
                            roDsSchema = GetSchemaCheckOut();
                        }
                        break;
                    case CEnumerator.Document.Operations.ReplaceDocument:
                        {
                            roDsSchema = GetSchemaReplace();
                        }
                        break;
                    case CEnumerator.Document.Operations.UndoCheckOut:
                        {
                            roDsSchema = GetSchemaUndoCheckOut();
                        }
                        break;
                    case CEnumerator.Document.Operations.RollBackVersion:
                        {
                            roDsSchema = GetSchemaRollBackVersion();
                        }
                        break;
					case CEnumerator.Document.Operations.LinkDocument:
                        {
                            roDsSchema = GetSchemaLinkDocument();
                        }
                        break;	
                    // An unsupported operation adds an error message to moBaton and leaves the
                    // empty DataSet, which fails the table check below and keeps GeneralError.
                    default:
                        {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Errors.DOCUMENT_ID_CANT_BE_BLANK, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        }
                        break;
                }
                // A builder that returns null or a DataSet with no tables also ends in
                // GeneralError, but no message is added for it.
                if (roDsSchema != null && roDsSchema.Tables.Count > 0)
                {
                    eRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                //Update exception
                lsMsgParameters = new List<string>();
                // Exceptions are not rethrown: the message text is wrapped in an EXCEPTION error
                // on moBaton and the method returns GeneralError, so callers see failures only
                // through the code and the messages.
                lsMsgParameters.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Errors.EXCEPTION, lsMsgParameters, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                oFunctionName.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oFunctionName = null;
                lsMsgParameters = null;
            }
            // Returned after the finally block has logged the exit.
            return eRetCode;
        }
    }
}
