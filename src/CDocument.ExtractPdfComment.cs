/*
 * Groups four document operations on this partial class: unlinking a part from a document, raising
 * a document's version above the highest stored version, collecting a drawing's external-reference
 * tree, and extracting PDF comments. The reference scan shares instance state. CollectXrefPath
 * resets oDtXrefinformation and iChildSerialNo and adds the root as serial 1. GetAllReferences
 * then loads each drawing through the reader type found by StartCadLib, and GetSubReference
 * appends child rows until no row is left untraversed. Results are copied into a dataset built by
 * MakeXrefDataSet, so that method must run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SysIO = System.IO;
using DBManager = Wrench_Utilities.CDBManager;
using SysSecurity = System.Security.Cryptography;
using System.Reflection;
using Wrench_Shared;
using Wrench_DataContract;
using PelvaNix.WrenchSatelliteFileServer;
using Wrench_Utilities;
using Wrench_FileManager;
using System.Net;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Text.RegularExpressions;
using System.IO;
using Newtonsoft.Json;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region "Document"
        /// <summary>
        /// This function removes part from the tree and database based on the given parameters.This function tells whether the given part can be deleted or not based on Release/Revise policy.
        /// </summary>
        /// <param name="iPartId">ID of the part</param>
        /// <param name="iDocId">ID of the document</param>
        /// <param name="sErr">Error text</param>
        public int RemoveRelatedItemPart(int iPartId, int iDocId, ref string sErr)
        {
            // Every failure path returns -1 and reports through moBaton.Messages; sErr is not
            // written.
            DBManager oDBManager = null;
            CSecurity oCSecurity = null;
            DataSet odsPart = null;
            List<string> oSQL = null;
            int iReturn = -1;
            int iLinkType = -1;
            int iStatus = -1;
            int iResult = -1;
            try
            {
                // Both helpers share moBaton, so security checks and messages apply to the current
                // session.
                oDBManager = new DBManager(ref moBaton);
                oCSecurity = new CSecurity(ref moBaton);
                oSQL = new List<string>();
                // The UNION looks for the link in both the current and the revision link tables,
                // so a link found in either one lets removal go ahead.
                oSQL.Add("SELECT PM.PART_ID,PART_NO,PART_DESC,PART_LONG_DESC,PM.GENO_KEY,PM.PART_STATUS,PD.IDOC_ID,PD.LINK_TYPE" +
                                         $@" FROM PART_MASTER PM  INNER JOIN PART_DOCUMENTS PD  
                                         ON PM.PART_ID = PD.PART_ID WHERE PD.IDOC_ID = {iDocId} AND PD.PART_ID = {iPartId}" +
                                         $@"UNION SELECT PM.PART_ID,PART_NO,PART_DESC,PART_LONG_DESC,PM.GENO_KEY,PM.PART_STATUS,PD.IDOC_ID,PD.LINK_TYPE 
                                         FROM PART_MASTER PM  INNER JOIN PART_DOCUMENTS_REV PD 
                                         ON PM.PART_ID = PD.PART_ID WHERE PD.IDOC_ID = {iDocId} AND PD.PART_ID = {iPartId}");
                odsPart = oDBManager.GetData(oSQL);
                //Check if the given part is ok to delete from the database
                if (odsPart != null && odsPart.Tables.Count > 0 && odsPart.Tables[0].Rows.Count > 0)
                {
                    // Only the first returned row is read. If the two tables disagree, whichever
                    // row comes first decides the link type and status.
                    int.TryParse(odsPart.Tables[0].Rows[0]["LINK_TYPE"].ToString(), out iLinkType);
                    // The security and release-status checks run only for link type 0; any other
                    // link type goes straight to the delete.
                    if (iLinkType == 0)
                    {
                        //Check Security to make sure the user has write access to the Part
                        iResult = (int)oCSecurity.CheckSecurity(CEnumerator.Objects.Part, iPartId, CEnumerator.Part.Security.Update, moBaton.msLoginName);
                        // Anything short of Modify access returns -1 without adding a message.
                        if (iResult != (int)CEnumerator.SecurityAccess.Modify)
                        {
                            return iReturn;
                        }

                        //The Part will be allowed to delete from database only if it is in WIP state
                        int.TryParse(odsPart.Tables[0].Rows[0]["PART_STATUS"].ToString(), out iStatus);
                        // A status of 2 aborts with the released-part message. The throw is caught
                        // below, so the text ends up in moBaton.Messages and the method returns
                        // -1.
                        if (iStatus == 2)
                        {
                            throw new Exception("The document is linked to a released Part. You need to revise the Part to delete the document.");
                        }
                    }
                    // Both deletes go in one ExecuteSQL batch, so the link is removed from the
                    // current and revision tables together.
                    oSQL = new List<string>();
                    oSQL.Add($@"DELETE FROM PART_DOCUMENTS WHERE PART_ID= {iPartId} AND IDOC_ID= {iDocId}");
                    oSQL.Add($@"DELETE FROM PART_DOCUMENTS_REV WHERE PART_ID = {iPartId} AND IDOC_ID={iDocId}");
                    if (oDBManager.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Part, 26));
                        return iReturn;
                    }
                    iReturn = (int)CEnumerator.ReturnCode.Success;
                }
                else
                {
                    // Reached when the link exists in neither table, or when the query fails and
                    // returns null.
                    throw new Exception("Failed to get part details");
                }
            }
            catch (Exception ex)
            {
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDBManager = null;
                odsPart = null;
                oSQL = null;
            }
            return iReturn;
        }

        /// <summary>
        /// Ensures the document's VERSION_NO is strictly greater than the highest version returned
        /// by GetMaxVersionForName. For example, a document at version 3 whose maximum is also 3 is
        /// updated to 4, while a document at 5 against a maximum of 4 is left alone.
        /// </summary>
        public CEnumerator.ReturnCode ResolveVersionConflict(int iDocId)
        {
            CDiagnostics oWrenchLifeIn = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;
            List<string> oMessages;
            DBManager oDBManager;
            List<string> oSQL;
            List<string> oParms;
            DataSet odsDocDetails = new DataSet();
            DataSet odsMaxDocVersion = null;
            int iDocVersion = 0;
            int iMaxDocVersion = -1;
            string sSet = string.Empty;
            try
            {
                // Diagnosis is bracketed: the finally block always sends the matching
                // EndOfPrimitive, even on early return.
                oWrenchLifeIn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfPrimitive);
                oSQL = new List<string>();
                oParms = new List<string>();
                oParms.Add(iDocId.ToString());
                // The two queries share oParms (the document id) and come back as Tables[0] and
                // Tables[1] of one DataSet.
                oSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, CEnumerator.Document.ReadDocumentHeaderInfo, oParms), "VERSION_NO"));
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, CEnumerator.Document.TreeView.GetMaxVersionForName, oParms));
                oDBManager = new DBManager(ref moBaton);
                odsDocDetails = oDBManager.GetData(oSQL);
                // Both result tables must exist and the document row must be present. Otherwise
                // the method returns Failure without adding a message.
                if (odsDocDetails != null && odsDocDetails.Tables.Count > 1 &&
                    odsDocDetails.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(odsDocDetails.Tables[0].Rows[0]["VERSION_NO"].ToString(), out iDocVersion);
                    //If Document version is less than the version in database, Update with higher version No.
                    if (odsDocDetails.Tables[1].Rows.Count > 0 && odsDocDetails.Tables[1].Rows[0]["VERSION_NO"].ToString().Trim().Length > 0)
                    {
                        // If the maximum row is missing or blank, iMaxDocVersion stays -1. A
                        // document version parsed as 0 or above then skips the update.
                        int.TryParse(odsDocDetails.Tables[1].Rows[0]["VERSION_NO"].ToString(), out iMaxDocVersion);
                    }
                    // Equality also triggers the update, so a document whose version ties the
                    // maximum is moved one above it.
                    if (iMaxDocVersion >= iDocVersion)
                    {
                        sSet = string.Empty;
                        odsMaxDocVersion = new DataSet();
                        iMaxDocVersion = iMaxDocVersion + 1;
                        // The new number is passed as a Char parameter and turned into a SET
                        // clause by GetSetStatement for the UpdateDocument statement.
                        CSQLManager.MakeParm(ref odsMaxDocVersion, "VERSION_NO", CEnumerator.DBManager.DataTypes.Char, iMaxDocVersion.ToString(), CEnumerator.DBManager.DBOperators.IsEqualTo);
                        sSet = CSQLManager.GetSetStatement(moBaton.clientTimeZone, odsMaxDocVersion);
                        oSQL = new List<string>();
                        oParms = new List<string>();
                        oParms.Add(sSet);
                        oParms.Add(iDocId.ToString());
                        oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, CEnumerator.Document.UpdateDocument, oParms));
                        if (oDBManager.ExecuteSQL(oSQL) != CEnumerator.ReturnCode.Success)
                        {
                            // A failed update returns Failure without a message of its own.
                            return iReturn;
                        }
                    }
                    iReturn = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    iReturn = CEnumerator.ReturnCode.Failure;
                }
            }
            catch (Exception ex)
            {
                oMessages = new List<string>();
                oMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, oMessages));
            }
            finally
            {
                oWrenchLifeIn.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfPrimitive);
                oWrenchLifeIn = null;
                oDBManager = null;
                oMessages = null;
            }

            return iReturn;
        }

        /// <summary>
        /// Replaces rDSXrefs with an empty dataset holding a FILES table and a GENEALOGY table, and
        /// returns 1, or -1 if construction throws. CollectXrefPath fills FILES by column name but
        /// GENEALOGY by index 1, so the table order here matters.
        /// </summary>
        public int MakeXrefDataSet(ref DataSet rDSXrefs)
        {
            int iResult = -1;
            List<string> sMessages;
            try
            {
                rDSXrefs = null;
                rDSXrefs = new DataSet();
                // IS_DEPENDENT, WRENCH_STATUS and MESSAGE are not filled by CollectXrefPath and
                // stay DBNull in rows it adds.
                DataTable oDTFile = rDSXrefs.Tables.Add("FILES");
                oDTFile.Columns.Add("SL_NO", typeof(int));
                oDTFile.Columns.Add("READ_STATUS", typeof(int));
                oDTFile.Columns.Add("FILE_NAME", typeof(string));
                oDTFile.Columns.Add("FILE_PATH", typeof(string));
                oDTFile.Columns.Add("IS_ROOT", typeof(int));
                oDTFile.Columns.Add("IS_DEPENDENT", typeof(int));
                oDTFile.Columns.Add("WRENCH_STATUS", typeof(int));
                oDTFile.Columns.Add("IS_FIRST_LEVEL", typeof(int));
                oDTFile.Columns.Add("MESSAGE", typeof(string));
                oDTFile.Columns.Add("HAS_CHILD", typeof(int));
                oDTFile.Columns.Add("IS_ASSEMBLY", typeof(int));

                // Each GENEALOGY row links a parent serial number to a child serial number from
                // the FILES table.
                DataTable oDtGenealogy = rDSXrefs.Tables.Add("GENEALOGY");
                oDtGenealogy.Columns.Add("PARENT_SL_NO", typeof(int));
                oDtGenealogy.Columns.Add("CHILD_SL_NO", typeof(int));

                iResult = 1;
            }
            catch (Exception ex)
            {
                sMessages = new List<string>();
                sMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, sMessages));
            }
            return iResult;
        }

        /// <summary>
        /// Scans sMainFilePath for external references and appends the results to oDsXrf, which
        /// must already have the MakeXrefDataSet layout. Errors raised during the scan are only
        /// appended to sErr; once the root row is added the method returns 1 even if the scan
        /// reported errors.
        /// </summary>
        public int CollectXrefPath(
                                        ref DataSet oDsXrf
                                        , string sMainFilePath
                                        , ref string sErr
                                  )
        {
            int iResult = -1;
            try
            {
                // CreateDatatable replaces this table anyway; these two lines reset the shared
                // scan state before each scan.
                oDtXrefinformation = new DataTable();
                // Serial 1 is kept for the root, so discovered references are numbered from 2.
                iChildSerialNo = 2;
                iResult = CreateDatatable(ref oDtXrefinformation, ref sErr);
                if (iResult == 1)
                {
                    iResult = AddRootFile(sMainFilePath, ref sErr);
                    if (iResult == 1)
                    {
                        // Serial 1 matches the root row added just before, which GetAllReferences
                        // looks up to mark as traversed.
                        GetAllReferences(sMainFilePath, 1, ref sErr);
                        if (oDtXrefinformation != null && oDtXrefinformation.Rows.Count > 0)
                        {
                            DataRow drXrfData = null;
                            foreach (DataRow drFiles in oDtXrefinformation.Rows)
                            {
                                drXrfData = oDsXrf.Tables["FILES"].NewRow();
                                drXrfData["SL_NO"] = int.Parse(drFiles["SL_NO"].ToString());
                                drXrfData["READ_STATUS"] = 1;
                                drXrfData["FILE_NAME"] = drFiles["FILE_NAME"].ToString();
                                drXrfData["FILE_PATH"] = drFiles["FILE_PATH"].ToString();
                                drXrfData["IS_ROOT"] = int.Parse(drFiles["IS_ROOT"].ToString());
                                // LEVEL is 1 only for direct children of the root, so
                                // IS_FIRST_LEVEL flags first-level references, and the root itself
                                // gets 0.
                                drXrfData["IS_FIRST_LEVEL"] = int.Parse(drFiles["LEVEL"].ToString());
                                // HAS_CHILD is an untyped string column in the scan table, so the
                                // value is parsed back to int here.
                                drXrfData["HAS_CHILD"] = int.Parse(drFiles["HAS_CHILD"].ToString());
                                drXrfData["IS_ASSEMBLY"] = 0;
                                oDsXrf.Tables["FILES"].Rows.Add(drXrfData);
                                drXrfData = null;
                            }

                            DataRow drGenealogy = null;
                            // Parents at serial 1 or below are excluded, so the root row (parent
                            // 0) and direct children of the root get no GENEALOGY row. For
                            // example, with root 1, child 2 under 1 and grandchild 3 under 2, only
                            // the pair (2, 3) is written.
                            DataRow[] drChildRows = oDtXrefinformation.Select("PARENT_SL_NO > 1");
                            foreach (DataRow drChildren in drChildRows)
                            {
                                drGenealogy = oDsXrf.Tables[1].NewRow();
                                drGenealogy["PARENT_SL_NO"] = int.Parse(drChildren["PARENT_SL_NO"].ToString());
                                drGenealogy["CHILD_SL_NO"] = int.Parse(drChildren["SL_NO"].ToString());
                                oDsXrf.Tables[1].Rows.Add(drGenealogy);
                                drGenealogy = null;
                            }
                            // Commits the added rows so they show as unchanged rather than as
                            // Added.
                            oDsXrf.AcceptChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                sErr = ex.Message.ToString();
                iResult = -1;
            }
            return iResult;
        }

        /// <summary>
        /// Finds the reader library in the bin subfolder first and falls back to the application
        /// base directory. It loads the library by reflection and stores the DwgReader type in
        /// oCadLibType for GetAllReferences to construct.
        /// </summary>
        private CDocument.ReturnCodes StartCadLib(ref string sErr)
        {
            try
            {
                sCadLibPath = SysIO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "WW.Cad.dll");

                if (!File.Exists(sCadLibPath))
                {
                    sCadLibPath = SysIO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WW.Cad.dll");
                }

                // The assembly is loaded from the file to get its name, then loaded again by name
                // into the current domain.
                oCadLibAssembly = AppDomain.CurrentDomain.Load(Assembly.LoadFrom(sCadLibPath).GetName()); ;
                oCadLibType = oCadLibAssembly.GetType("WW.Cad.IO.DwgReader");
                return CDocument.ReturnCodes.Success;
            }
            catch (Exception ex)
            {
                sErr = ex.Message;
                return CDocument.ReturnCodes.Failure;
            }
        }

        /// <summary>
        /// Walks the first iCnt blocks of a loaded drawing and adds one row per new external
        /// reference found. Each new row is parented to iParentSlNo, gets the next serial number,
        /// and is marked untraversed so GetAllReferences will visit it later.
        /// </summary>
        private void GetSubReference(object objBlocks, int iCnt, string sPath, int iParentSlNo, ref bool bHasChild, ref string serr)
        {
            object objBlock = null;
            object eXRef = null;
            object mXRef = null;
            object rVal = null;
            object[] parms = new object[1];
            int level = 0;

            try
            {
                // Only references found directly under the root (serial 1) get LEVEL 1; deeper
                // ones get 0.
                level = iParentSlNo == 1 ? 1 : 0;

                for (int i = 0; i < iCnt; i++)
                {
                    try
                    {
                        parms[0] = i;

                        // All block access goes through reflection on Item, ExternalReference,
                        // ExternalModel and Filename, so nothing here is checked when the code is
                        // compiled.
                        objBlock = objBlocks.GetType().InvokeMember("Item", BindingFlags.GetProperty, null, objBlocks, parms);

                        objBlock.GetType().InvokeMember("IsExternalReference", BindingFlags.GetProperty, null, objBlock, null);

                        eXRef = objBlock.GetType().InvokeMember("ExternalReference", BindingFlags.GetProperty, null, objBlock, null);

                        objBlock.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, objBlock, null);

                        mXRef = objBlock.GetType().InvokeMember("ExternalModel", BindingFlags.GetProperty, null, objBlock, null);

                        // When the external model is loaded, its Filename supplies the path;
                        // otherwise the raw ExternalReference value is used.
                        if (mXRef != null)
                        {
                            rVal = mXRef.GetType().InvokeMember("Filename", BindingFlags.GetProperty, null, mXRef, null);
                        }
                        else
                        {
                            rVal = eXRef;
                        }

                        // A block whose reference is null throws on ToString inside this inner try
                        // and is skipped by the empty catch, as is any other per-block failure.
                        if (oDtXrefinformation.Select("FILE_PATH = '" + SysIO.Path.GetFullPath(rVal.ToString()).Replace("'", "''") + "'").Length == 0)
                        {
                            // sFilePath here is the class-level list of collected file names, not
                            // the sPath parameter. A name already collected under any path is not
                            // added twice.
                            if (!sFilePath.Contains(SysIO.Path.GetFileName(rVal.ToString())))
                            {
                                DataRow drWRow = oDtXrefinformation.NewRow();
                                drWRow["SL_NO"] = iChildSerialNo++;
                                drWRow["LEVEL"] = level;
                                drWRow["FILE_NAME"] = SysIO.Path.GetFileName(rVal.ToString());
                                drWRow["FILE_PATH"] = rVal.ToString();
                                // The caller writes this flag into the parent row's HAS_CHILD. New
                                // child rows start at 0 until their own scan runs.
                                bHasChild = true;
                                drWRow["HAS_CHILD"] = 0;
                                drWRow["PARENT_SL_NO"] = iParentSlNo;
                                drWRow["IS_ROOT"] = 0;
                                drWRow["IS_TRAVERSE"] = 0;
                                oDtXrefinformation.Rows.Add(drWRow);
                                sFilePath.Add(SysIO.Path.GetFileName(rVal.ToString()));
                            }
                            else
                            {
                                // A file name already present under a different path is
                                // skipped, and the scan moves on to the next block.
                                continue;
                            }
                        }
                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            {
                serr = serr + ex.Message.ToString();
            }
        }

        /// <summary>
        /// Reads the drawing at sFilePath, adds its references, marks its row (serial islno) as
        /// traversed, then recurses on the first row still untraversed. This works like a queue
        /// over the table, and one recursion level is added for each file visited.
        /// </summary>
        public void GetAllReferences(string sFilePath, int islno, ref string sErr)
        {
            object objApp = null;
            object objDoc = null;
            object objBlocks = null;
            object objImages = null;
            object imCount = null;
            object[] parms = new object[1];
            int cnt = 0;

            try
            {
                // The reader library is located and loaded again on every call, including every
                // recursive call.
                if (StartCadLib(ref sErr) == CDocument.ReturnCodes.Failure)
                {
                    throw new Exception(sErr);
                }

                // If the file is missing, cnt stays 0, so the row is still marked traversed below
                // and the scan continues with the next file.
                if (SysIO.File.Exists(sFilePath))
                {
                    // The reader is constructed with the file path, and Read returns the drawing.
                    // LoadExternalReferences then fills in ExternalModel on reference blocks for
                    // GetSubReference.
                    objApp = Activator.CreateInstance(oCadLibType, new object[] { sFilePath });

                    objDoc = objApp.GetType().InvokeMember("Read", BindingFlags.InvokeMethod, null, objApp, null);

                    objDoc.GetType().InvokeMember("LoadExternalReferences", BindingFlags.InvokeMethod, null, objDoc, null);

                    objBlocks = objDoc.GetType().InvokeMember("Blocks", BindingFlags.GetProperty, null, objDoc, null);

                    cnt = (int)objBlocks.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, objBlocks, null);

                    objImages = objDoc.GetType().InvokeMember("Images", BindingFlags.GetProperty, null, objDoc, null);

                    imCount = objImages.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, objImages, null);
                }

                // Finds this file's own row so its HAS_CHILD and IS_TRAVERSE flags can be set.
                DataRow[] drTreeRows = oDtXrefinformation.Select("SL_NO=" + islno.ToString());

                if (cnt > 0)
                {
                    bool bHasChild = false;
                    GetSubReference(objBlocks, cnt, sFilePath, islno, ref bHasChild, ref sErr);
                    drTreeRows[0]["HAS_CHILD"] = bHasChild ? 1 : 0;

                    if (drTreeRows.Length != 0)
                    {
                        drTreeRows[0]["IS_TRAVERSE"] = 1;
                    }

                    // Any row still marked 0 is taken next, whether it was added in this pass or
                    // an earlier one.
                    DataRow[] drTreeNotTraveresedRows = oDtXrefinformation.Select("IS_TRAVERSE <> 1");
                    if (drTreeNotTraveresedRows != null && drTreeNotTraveresedRows.Length != 0)
                    {
                        GetAllReferences(drTreeNotTraveresedRows[0]["FILE_PATH"].ToString(), int.Parse(drTreeNotTraveresedRows[0]["SL_NO"].ToString()), ref sErr);
                    }
                }
                else if (cnt == 0)
                {
                    // The image count is copied into cnt but is not used to add rows.
                    if (imCount != null)
                    {
                        cnt = (int)imCount;
                    }

                    if (drTreeRows.Length != 0)
                    {
                        drTreeRows[0]["IS_TRAVERSE"] = 1;
                    }

                    DataRow[] drTreeNotTraveresedRows = oDtXrefinformation.Select("IS_TRAVERSE <> 1");
                    if (drTreeNotTraveresedRows != null && drTreeNotTraveresedRows.Length != 0)
                    {
                        GetAllReferences(drTreeNotTraveresedRows[0]["FILE_PATH"].ToString(), int.Parse(drTreeNotTraveresedRows[0]["SL_NO"].ToString()), ref sErr);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are appended to sErr so earlier messages from the recursion are kept.
                sErr = sErr + ex.Message.ToString();
            }
            finally
            {
                // The reader is disposed in finally, so the file is released even when reading
                // throws.
                if (objApp != null)
                {
                    ((IDisposable)objApp).Dispose();
                }
                objApp = null;
                objDoc = null; ;
                objBlocks = null;
                objImages = null;
                imCount = null;
            }
        }

        /// <summary>
        /// Builds the scan table in oDt and returns 1, or -1 with sEr set. HAS_CHILD gets no type,
        /// so it holds strings, while IS_ROOT and IS_TRAVERSE default to 0.
        /// </summary>
        private int CreateDatatable(ref DataTable oDt, ref string sEr)
        {
            DataColumn iDataColumn;

            int iResult = -1;
            try
            {
                oDt = new DataTable();
                oDt.Columns.Add("SL_NO", typeof(int));
                oDt.Columns.Add("LEVEL", typeof(int));
                oDt.Columns.Add("FILE_NAME", typeof(string));
                oDt.Columns.Add("FILE_PATH", typeof(string));
                oDt.Columns.Add("HAS_CHILD");
                oDt.Columns.Add("PARENT_SL_NO", typeof(int));

                iDataColumn = new DataColumn("IS_ROOT", typeof(int));
                iDataColumn.DefaultValue = 0;
                oDt.Columns.Add(iDataColumn);

                iDataColumn = new DataColumn("IS_TRAVERSE", typeof(int));
                iDataColumn.DefaultValue = 0;
                oDt.Columns.Add(iDataColumn);
                iResult = 1;
            }
            catch (Exception ex)
            {
                sEr = ex.Message.ToString();
                iResult = -1;
            }
            return iResult;
        }

        /// <summary>
        /// Adds the root row to oDtXrefinformation: serial 1, parent 0, level 0, root flag set and
        /// not yet traversed. Returns 1, or -1 with sEr set.
        /// </summary>
        private int AddRootFile(
                                            string sFilePath
                                            , ref string sEr
                                     )
        {
            int iResult = -1;
            try
            {
                DataRow drWrow = oDtXrefinformation.NewRow();
                drWrow["SL_NO"] = 1; // Rootfile always 1
                drWrow["LEVEL"] = 0;
                drWrow["FILE_NAME"] = SysIO.Path.GetFileName(sFilePath);
                drWrow["FILE_PATH"] = sFilePath;
                drWrow["HAS_CHILD"] = 0;
                drWrow["PARENT_SL_NO"] = 0;
                drWrow["IS_ROOT"] = 1;
                drWrow["IS_TRAVERSE"] = 0;
                oDtXrefinformation.Rows.Add(drWrow);
                iResult = 1;
            }
            catch (Exception ex)
            {
                sEr = ex.Message.ToString();
                iResult = -1;
            }
            return iResult;
        }

        /// <summary>
        /// Copies a vaulted file to a data path and extracts its PDF comments. A satellite server
        /// is reached through its remote file-manager web service; any other server type is handled
        /// by the local CFileManager. On success, sExpectedFileUrl holds the result URL written by
        /// whichever path ran.
        /// </summary>
        public CEnumerator.ReturnCode ExtractPdfComment(int iFileID, ref string sExpectedFileUrl)
        {
            List<string> sMessages = null;
            List<string> sSQL = null;
            List<string> oParms = null;
            string[] sError = null;
            List<string> sArrParms;
            CTools oCTools = new CTools(ref moBaton);
            WrenchSatelliteFileServer.FileManager oWrenchSatFilserver = null;
            WebProxy myWebProxy = null;
            NetworkCredential myNetworkCredential = null;
            CEnumerator.ReturnCode iReturn = CEnumerator.ReturnCode.Failure;
            DataSet dsServerUrl = null;
            string sURL = string.Empty;
            string sServerUrl = string.Empty;
            string sDataPath = string.Empty;
            int iServerType = 0;
            DataSet odsComments = new DataSet();
            try
            {
                sSQL = new List<string>();
                sArrParms = new List<string>();
                sArrParms.Add(moBaton.iServerId.ToString());
                // Only SERVER_TYPE and SERVER_URL are kept from the current server's details, and
                // they decide the branch taken below.
                sSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Common, CEnumerator.Common.GetServerDetails, sArrParms), "SERVER_TYPE, SERVER_URL"));
                dsServerUrl = new DataSet();
                dsServerUrl = new DBManager(ref moBaton).GetData(sSQL);
                // No server row adds message 258 and returns Failure. If the result has no tables,
                // the Tables[0] access throws and the generic handler reports it instead.
                if (dsServerUrl == null || dsServerUrl.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 258));
                    return iReturn;
                }

                sURL = oCTools.GetServerToServerURL(moBaton.iServerId);
                sServerUrl = dsServerUrl.Tables[0].Rows[0]["SERVER_URL"].ToString();
                int.TryParse(dsServerUrl.Tables[0].Rows[0]["SERVER_TYPE"].ToString(), out iServerType);

                // The vault copy must succeed before extraction, since sDataPath is what both
                // branches process.
                if (CopyFromVault(iFileID
                    , moBaton.iServerId
                    , ref sDataPath) != CEnumerator.ReturnCode.Success)
                {
                    return iReturn;
                }

                if (iServerType == (int)CEnumerator.ServerType.Satellite)
                {
                    try
                    {
                        oWrenchSatFilserver = new WrenchSatelliteFileServer.FileManager();
                        // A timeout of -1 means the web service call never times out.
                        oWrenchSatFilserver.Timeout = -1; 

                        // The server-to-server URL points at the main service page, so its file
                        // name is swapped, ignoring case, to reach the file-manager page on the
                        // same host.
                        oWrenchSatFilserver.Url = Regex.Replace(sURL
                                       , "WrenchENTService.asmx"
                                       , "FileManager.asmx", RegexOptions.IgnoreCase);
                        try //Proxy Details
                        {
                            CConfigurator oCConfigurator = new CConfigurator(ref moBaton);
                            string sProxyIsSet = string.Empty;
                            string sProxyUser = string.Empty;
                            string sProxyURL = string.Empty;
                            oCConfigurator.GetProxyDetails(ref sProxyIsSet, ref sProxyUser, ref sProxyURL);
                            // The proxy is set only when a proxy address is configured. The value
                            // returned in sProxyURL is passed as the credential's password, and
                            // credentials are attached only when both it and the user name are
                            // non-blank.
                            if (sProxyIsSet.Trim().Length > 0)
                            {
                                // The second argument makes local addresses bypass the proxy.
                                myWebProxy = new WebProxy(sProxyIsSet, true);

                                if (sProxyUser.Trim().Length > 0 && sProxyURL.Trim().Length > 0)
                                {
                                    myNetworkCredential = new NetworkCredential(sProxyUser, sProxyURL);
                                    myWebProxy.Credentials = myNetworkCredential;
                                }

                                oWrenchSatFilserver.Proxy = myWebProxy;
                            }
                        }
                        catch { }
                        //Server node credentials
                        myNetworkCredential = null;
                        // Server node credentials are applied only when the lookup succeeds;
                        // otherwise the proxy client keeps its default credentials.
                        if (oCTools.GetServerCredentials(moBaton.iServerId, ref myNetworkCredential) == CEnumerator.ReturnCode.Success)
                        {
                            oWrenchSatFilserver.Credentials = myNetworkCredential;
                        }

                        // The service is initialised with the session token before any file call.
                        oWrenchSatFilserver.InitializeService(moBaton.msToken, ref sError);

                        // The token is passed by ref, so the service can replace moBaton.msToken.
                        // Error strings returned by the service are joined with commas into a
                        // single message.
                        if (oWrenchSatFilserver.ExtractPdfComment(ref moBaton.msToken, sServerUrl, sDataPath, ref sExpectedFileUrl, ref odsComments, ref sError) != (int)CEnumerator.ReturnCode.Success)
                        {
                            if (sError != null && sError.Length > 0)
                            {
                                moBaton.Messages.Add(string.Join(",", sError));
                            }
                            return iReturn;
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions from the remote call are added as raw text and return
                        // Failure, without the module 1 wrapper used by the outer handler.
                        moBaton.Messages.Add(e.Message);
                        return iReturn;
                    }
                }
                else //Primary,Standalone,Replica
                {
                    sMessages = new List<string>();

                    // Messages from the local extractor are copied into moBaton.Messages only when
                    // it fails.
                    if (new CFileManager(ref moBaton).ExtractPdfComment(sServerUrl, sDataPath, ref sExpectedFileUrl, ref odsComments, ref sMessages) != (int)CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.AddRange(sMessages);
                        return iReturn;
                    }
                }
                iReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                sMessages = new List<string>();
                sMessages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, sMessages));
            }
            finally
            {
                sMessages = null;
                sSQL = null;
                oParms = null;
                sError = null;
                sArrParms = null;
                oCTools = null;
                oWrenchSatFilserver = null;
                myNetworkCredential = null;
                myWebProxy = null;
                dsServerUrl = null;
            }
            return iReturn;
        }
        #endregion
    }
    }
