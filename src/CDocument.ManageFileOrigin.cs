/*
 * Maps document types to object subtypes, describes the input DataSet for linking one file to its
 * origins, and applies removals, share type updates and additions of those links.
 * GetSchemaManageFileOrigin builds empty INPUT_MAIN, INPUT_FILE_ORIGIN_ADD,
 * INPUT_FILE_ORIGIN_UPDATE and INPUT_FILE_ORIGIN_REMOVE tables for a caller to fill and pass to
 * ManageFileOrigin. ManageFileOrigin takes FILE_ID from the first INPUT_MAIN row and may call
 * ValidateManageFileOrigin. It then collects SQL statements in remove, update, add order and hands
 * the whole list to one ExecuteSQL call. Each method logs entry and exit through CDiagnostics on
 * the shared moBaton, and ManageFileOrigin reports failures by adding messages to
 * moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using System.Data;
using System.Linq;


using static Wrench_Shared.CEnumerator;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Wrench_Utilities;
using System.Data.SqlClient;

namespace PelvaNix
{    
    public partial class CDocument
    {
        /// <summary>
        /// Picks a fixed subtype per document type, for example Picture gives JPG and PriceList
        /// gives Excel; only Catalogs also looks at iObjectType.
        /// </summary>
        private int GetObjectSubtypeByDocumentType(int iDocumentType, int iObjectType)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Stays -1 for any document type with no case below, so callers must treat -1 as no
            // known subtype.
            int iObjectSubtype = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEnter);

                switch (iDocumentType)
                {
                    case ((int)DocumentType.Picture):
                        {
                            iObjectSubtype = (int)ObjectSubtype.JPG;
                            break;
                        }
                    case ((int)DocumentType.Other):
                        {
                            iObjectSubtype = (int)ObjectSubtype.JPG;
                            break;
                        }
                    case ((int)DocumentType.PriceList):
                        {
                            iObjectSubtype = (int)ObjectSubtype.Excel;
                            break;
                        }
                    case ((int)DocumentType.AttachedPlans):
                        {
                            iObjectSubtype = (int)ObjectSubtype.PDF;
                            break;
                        }
                    case ((int)DocumentType.SellingSheet):
                        {
                            iObjectSubtype = (int)ObjectSubtype.Word;
                            break;
                        }
                    case ((int)DocumentType.SalesBrochure):
                        {
                            iObjectSubtype = (int)ObjectSubtype.PDF;
                            break;
                        }
                    case ((int)DocumentType.Catalogs):
                        {
                            // A Manufacturer catalog maps to PDFWeb, while any other object type's
                            // catalog maps to PDF.
                            if (iObjectType == (int)ObjectType.Manufacturer)
                            {
                                iObjectSubtype = (int)ObjectSubtype.PDFWeb;
                            }
                            else
                            {
                                iObjectSubtype = (int)ObjectSubtype.PDF;
                            }
                            break;
                        }
                    case ((int)DocumentType.EmailLogo):
                        {
                            iObjectSubtype = (int)ObjectSubtype.JPG;
                            break;
                        }
                    case ((int)DocumentType.Presentation):
                        {
                            iObjectSubtype = (int)ObjectSubtype.HTML;
                            break;
                        }
                }
            }
            catch
            {
                // skip any exceptions
            }
            finally
            {
                // Runs on every exit path, so the exit log pairs with the entry log even when an
                // exception was swallowed.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
            }

            return iObjectSubtype;
        }

        /// <summary>
        /// Has no catch, so a failure while building the tables reaches the caller after the exit
        /// is logged.
        /// </summary>
        public DataSet GetSchemaManageFileOrigin()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDtTable = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEnter);

                CTools oTools = new CTools(ref moBaton);

                oDtTable = new DataTable();
                oDsSchema = new DataSet();

                oDtTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", DBManager.DataTypes.@int);
                oTools.AddInputDataColumn(ref oDtTable, "FILE_ID", DBManager.DataTypes.@int);
                // Each table is added before oDtTable is pointed at a new table, so the DataSet
                // keeps all four.
                oDsSchema.Tables.Add(oDtTable);

                oDtTable = new DataTable();
                oDtTable.TableName = "INPUT_FILE_ORIGIN_ADD";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", DBManager.DataTypes.@int);
                oTools.AddInputDataColumn(ref oDtTable, "ORIGIN_ID", DBManager.DataTypes.@int);
                oTools.AddInputDataColumn(ref oDtTable, "SHARE_TYPE", DBManager.DataTypes.@int);
                oDsSchema.Tables.Add(oDtTable);

                oDtTable = new DataTable();
                oDtTable.TableName = "INPUT_FILE_ORIGIN_UPDATE";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", DBManager.DataTypes.@int);
                oTools.AddInputDataColumn(ref oDtTable, "ORIGIN_ID", DBManager.DataTypes.@int);
                oTools.AddInputDataColumn(ref oDtTable, "SHARE_TYPE", DBManager.DataTypes.@int);
                oDsSchema.Tables.Add(oDtTable);

                oDtTable = new DataTable();
                // The remove table has no SHARE_TYPE because its rows only name the origins to
                // unlink.
                oDtTable.TableName = "INPUT_FILE_ORIGIN_REMOVE";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", DBManager.DataTypes.@int);
                oTools.AddInputDataColumn(ref oDtTable, "ORIGIN_ID", DBManager.DataTypes.@int);
                oDsSchema.Tables.Add(oDtTable);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                oDtTable = null;
            }

            return oDsSchema;
        }

        /// <summary>
        ///     This method add new record in the file_origin table witht he file_id, origin_id and dateTime. 
        /// </summary>
        public ReturnCode ManageFileOrigin(DataSet oDsInput)
        {

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDatabase = null;
            CTools oTools = null;
            // Starts as NotImplemented, so every early return and the catch path report this code
            // rather than success.
            ReturnCode oReturn = ReturnCode.NotImplemented;
            DataSet oDsData = null;           
            List<string> oMessageArgs = null;
            string sQuery = string.Empty;
            string sScanned = string.Empty;
            string sScannedBy = string.Empty;
            string sFileName = string.Empty;
            string sInkInspection = string.Empty;
            int iFileId = 0;
            List<string> oQuery = null;
            int iIndex = 0;
            List<string> oParms = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEnter);

                // Only the first INPUT_MAIN row is read, and its FILE_ID must parse as an int; a
                // missing table, empty table or value such as "abc" adds message 2 and returns
                // NotImplemented.
                if ((oDsInput == null)
                    || (oDsInput.Tables.Count < 1)
                    || (oDsInput.Tables.Contains("INPUT_MAIN") == false)
                    || (oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                    || (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId) == false))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 2, null, 1));
                    return oReturn;
                }

                oTools = new CTools(ref moBaton);
                oDatabase = new CDBManager(ref moBaton);
                oQuery = new List<string>();

                //Just used to add another layer of control. Exceptions can be made by using SKIP_SECURITY flag.
                if ((!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_SECURITY") || oDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_SECURITY"].ToString() != "1"))
                {
                    // A failed validation returns NotImplemented without adding a message here.
                    if (ValidateManageFileOrigin(oDsInput) != ReturnCode.Successful)
                    {
                        return oReturn;
                    }
                }

                // Replaces the database and tools objects created above with new instances before
                // any statement is built.
                oDatabase = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                oDsData = new DataSet();


                //remove files from origin
                if ((oDsInput.Tables["INPUT_FILE_ORIGIN_REMOVE"] != null) && (oDsInput.Tables["INPUT_FILE_ORIGIN_REMOVE"].Rows.Count > 0))
                {
                    oParms = new List<string>();
                    oParms.Add(iFileId.ToString());
                    //linq only works for int not string
                    oParms.Add(string.Join(",", oDsInput.Tables["INPUT_FILE_ORIGIN_REMOVE"].AsEnumerable().Select(x => x.Field<int>("ORIGIN_ID")).ToList().Select(i => i.ToString())));
                    oQuery.Add(CSQLManager.GetSQL((Modules)Modules.Document, (int)DBProcedures.DocumentFileOriginRemove, oParms));
                }


                // update share_type from origin
                if ((oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"] != null) && (oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"].Rows.Count > 0))
                {
                    // Builds one update statement per row, with parameters in the order file id,
                    // share type, origin id.
                    for (int iRowIndex = 0; iRowIndex < oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"].Rows.Count; iRowIndex++)
                    {
                        oParms = new List<string>();
                        oParms.Add(iFileId.ToString()); // file id
                        oParms.Add(oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"].Rows[iRowIndex]["SHARE_TYPE"].ToString());
                        oParms.Add(oDsInput.Tables["INPUT_FILE_ORIGIN_UPDATE"].Rows[iRowIndex]["ORIGIN_ID"].ToString());
                        oQuery.Add(CSQLManager.GetSQL((Modules)Modules.Document, (int)DBProcedures.DocumentFileOriginUpdate, oParms));
                    }
                }


                // add new files from origin
                if ((oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"] != null) && (oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Count > 0))
                {
                    iIndex = oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Rows.Count;
                    
                    if (iIndex>0)
                    {
                        for (int iRowIndex = 0; iRowIndex < iIndex;iRowIndex++)
                        {
                            // A new DataSet per row keeps parameters from earlier rows out of this
                            // row's insert.
                            oDsData = new DataSet();
                            CSQLManager.MakeParm(ref oDsData, "FILE_ID", DBManager.DataTypes.@int, iFileId.ToString());
                            CSQLManager.MakeParm(ref oDsData, "ORIGIN_ID", DBManager.DataTypes.@int, oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Rows[iRowIndex]["ORIGIN_ID"].ToString());
                            CSQLManager.MakeParm(ref oDsData, "SHARE_TYPE", DBManager.DataTypes.@int, oDsInput.Tables["INPUT_FILE_ORIGIN_ADD"].Rows[iRowIndex]["SHARE_TYPE"].ToString());
                            // SHARED_ON comes from the tools date and SHARED_BY from the current
                            // user id on moBaton, not from the input row.
                            CSQLManager.MakeParm(ref oDsData, "SHARED_ON", DBManager.DataTypes.DateTime, oTools.GetDate());
                            CSQLManager.MakeParm(ref oDsData, "SHARED_BY", DBManager.DataTypes.@int, moBaton.iUserId.ToString());                           

                            // Builds an insert for the FILE_ORIGIN table from the parameter set
                            // made above.
                            sQuery = CSQLManager.GetSQL("FILE_ORIGIN", oDsData);
                            oQuery.Add(sQuery);
                        }                       
                    }
                }

                // For example, two remove rows, one update row and three add rows give 1 + 1 + 3 =
                // 5 statements, sent together in the order they were added.
                if ((oQuery != null) && (oQuery.Count > 0))
                {
                    // A failed execution returns NotImplemented; success is set only after
                    // ExecuteSQL reports Successful.
                    if (oDatabase.ExecuteSQL(oQuery) != ReturnCode.Successful)
                    {
                        return oReturn;
                    }

                    oReturn = ReturnCode.Successful;
                }
                else
                {
                    oReturn = ReturnCode.NoDataFound;
                }
            }
            catch (Exception oEx)
            {
                // The exception text becomes the argument of message 1, and oReturn keeps whatever
                // value it had when the exception was thrown.
                oMessageArgs = new List<string>();
                oMessageArgs.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, 1, oMessageArgs, 1));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                oDatabase = null;
                oTools = null;
                oDsData = null;
                oMessageArgs = null;
            }

            return oReturn;
        }
    }    
}
