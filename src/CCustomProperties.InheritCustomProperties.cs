/*
 * Reads the custom property fields stored for an object, or for the record its type depends on,
 * and saves them back for that object with empty values through SaveCustomProperties. A switch on
 * the object type first turns the caller's id and type into the id and type under which the fields
 * are kept. Depending on the type it uses a stored SQL query, a GENEALOGY read or an ORDER_TYPE
 * read for this. Common query 15 then lists the fields for that pair, and each field becomes an
 * INPUT_PROPERTIES row beside one INPUT_MAIN row that names the original type and id. Failures add
 * a message to moBaton.Messages and return GSBGeneralError; finding no fields is still a success
 * with nothing saved.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CCustomProperties
    {
        #region Private Methods



        /// <summary>
        /// This method will inherit the custom properties saved for the object from the persistent object
        /// if the custom properties for the (new) object are equal to those of the persistent object.
        /// </summary>
        ///
        /// <param name="iObjectId">The object Id.</param>
        /// <param name="eObjecttype">The object type.</param>
        /// <returns>Returns the following values:
        /// -1     : if there was an error while updating the custom properties.
        /// 1      : if the custom properties have been updated successfully.
        /// </returns>
        private CEnumerator.ReturnCode InheritCustomProperties(int iObjectId, CEnumerator.Objects eObjecttype)
        {
            // Diagnosis shares the caller's baton. The Entry call at the top of the try block
            // pairs with the Exit call in the finally block, and the finally block also runs on
            // every early return out of the switch.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            // Starts as GSBGeneralError so every early return inside the switch and after the save
            // reports failure without setting it again. Only the last statement of the try block
            // changes it to GSBSuccess.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.GSBGeneralError;
            List<string> oValues = null;
            List<string> oArgs = null;
            DataSet oCustomProperties = null;
            DataSet oCustomPropAgainstHierarchy = new DataSet();
            DataSet oDataSet = null;
            DataSet oSchema = null;
            string sSQL = String.Empty;
            // Holds the id under which the property fields are looked up. It stays -1 when a SQL
            // lookup case finds no row. int.TryParse writes 0 when the column text is not an
            // integer, so a null column read through ToString() gives 0; the Transaction, Stock
            // and Product cases reject that with their "<= 0" test.
            int iUpdateObjectId = -1;
            int iDocType = -1;
            int iTransType = -1;
            int iObjType = -1;
            int iOrderType = -1;
            // Receives the GENO_KEY or OBJECT value that several cases read from GENEALOGY. It is
            // then copied into iUpdateObjectId or cast to an object type.
            int iSpecialisationType = -1;
            // Keeps the caller's type because the switch may replace eObjecttype with a related
            // type such as BomUsage, ORDER, TransactionType or ProductSpecialisation. The
            // INPUT_MAIN row uses this copy, so values are saved against the object passed in and
            // not against the type used only for the field lookup.
            CEnumerator.Objects eOriginalObjectType = eObjecttype;
            try
            {
                //do diagnosis
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //Create DBManager
                oDbManager = new CDBManager(ref moBaton);

                // Each case sets iUpdateObjectId and, where the fields live under a related type,
                // swaps eObjecttype. Cases that read a DataSet use only the first row of its first
                // table.
                switch (eObjecttype)
                {
                    case CEnumerator.Objects.BOM:
                        {
                            // A new empty DataSet is built here, but the GetData result replaces
                            // it at once.
                            oDataSet = new DataSet();
                            oArgs = new List<string>();
                            oArgs.Add(iObjectId.ToString());
                            // Engineering query 1 is fetched with the id as its only argument.
                            // FilterFields is given "GENO_KEY AS MODULE_ID", so the value is read
                            // below under the MODULE_ID column name that most SQL lookup cases
                            // share.
                            oDataSet = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Engineering, 1, oArgs), "GENO_KEY AS MODULE_ID"));
                            if ((oDataSet != null) && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                // If no row comes back, iUpdateObjectId stays -1 and eObjecttype
                                // stays BOM, and the code still goes on to the field query.
                                int.TryParse(oDataSet.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iUpdateObjectId);
                            }
                            break;
                        }
                    case CEnumerator.Objects.Order:
                        {
                            // Fetch the order object Id, against the hierarchy Id.
                            oArgs = new List<string>();
                            oArgs.Add(iObjectId.ToString());
                            // Same pattern with ORD query 4: the returned GENO_KEY becomes the
                            // lookup id while the type stays Order. A missing row falls through
                            // with -1 rather than returning an error.
                            oDataSet = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ORD, 4, oArgs), "GENO_KEY AS MODULE_ID"));
                            if ((oDataSet != null) && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSet.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iUpdateObjectId);
                            }
                            break;
                        }
                    case CEnumerator.Objects.OrderItem:
                        {
                            //  Fetch against Order Item Id, get the item Id
                            oArgs = new List<string>();
                            oArgs.Add(iObjectId.ToString());
                            // OrderItem query 2 gives the GENO_KEY for the item. The type is
                            // unchanged and a missing row again leaves -1.
                            oDataSet = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.OrderItem, 2, oArgs), "GENO_KEY AS MODULE_ID"));
                            if ((oDataSet != null) && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSet.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iUpdateObjectId);
                            }
                            break;
                        }
                    case CEnumerator.Objects.Planning:
                        {
                            // Fetch the planning object Id, against the hierarchy Id.
                            oArgs = new List<string>();
                            oArgs.Add(iObjectId.ToString());
                            // ProductionPlanning query 1 gives the GENO_KEY for the planning
                            // object, with the same fall-through on no row.
                            oDataSet = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ProductionPlanning, 1, oArgs), "GENO_KEY AS MODULE_ID"));
                            if ((oDataSet != null) && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSet.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iUpdateObjectId);
                            }
                            break;
                        }
                    case CEnumerator.Objects.BomUsage:
                        {
                            // Fetch the bom usage Id, against the hierarchy Id.
                            oArgs = new List<string>();
                            oArgs.Add(iObjectId.ToString());
                            // Unlike the other lookups this one reads BOM_USAGE_ID, aliased to
                            // MODULE_ID so the shared read below still works.
                            oDataSet = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BomUsage, 1, oArgs), "BOM_USAGE_ID AS MODULE_ID"));
                            if ((oDataSet != null) && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSet.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iUpdateObjectId);
                            }
                            break;
                        }
                    case CEnumerator.Objects.AttributeGroup:
                        {
                            // Fetch the attribute group object Id, against the hierarchy Id.
                            oArgs = new List<string>();
                            oArgs.Add(iObjectId.ToString());
                            // ProductionPlanning query 16 is reused here but narrowed to GROUP_ID.
                            // A missing row leaves the id at -1 and the type at AttributeGroup.
                            oDataSet = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ProductionPlanning, 16, oArgs), "GROUP_ID AS MODULE_ID"));
                            if ((oDataSet != null) && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSet.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iUpdateObjectId);
                            }
                            break;
                        }
                    case CEnumerator.Objects.GenericNoteHeader1:
                        {
                            oCustomPropAgainstHierarchy = new DataSet();
                            // The note header and comment response cases do not use iObjectId.
                            // They filter GENEALOGY on OBJECT equal to the type's own enum value
                            // and on LEVEL_NUMBER equal to -1. The id therefore comes from that
                            // type's row at that level, and every object of the type resolves to
                            // the same id.
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.GenericNoteHeader1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equal);
                            // GetFieldValue fills iSpecialisationType through ref. Only a
                            // GSBSuccess result is accepted; any other code stops with message 41.
                            CEnumerator.ReturnCode eResult = oDbManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iSpecialisationType, oCustomPropAgainstHierarchy);

                            if (eResult == CEnumerator.ReturnCode.GSBSuccess)
                            {
                                iUpdateObjectId = iSpecialisationType;
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 41, null, 1));
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.GenericNoteHeader2:
                        {
                            oCustomPropAgainstHierarchy = new DataSet();
                            // Same lookup as GenericNoteHeader1, but keyed on GenericNoteHeader2
                            // and failing with message 42.
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.GenericNoteHeader2).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equal);
                            CEnumerator.ReturnCode eResult = oDbManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iSpecialisationType, oCustomPropAgainstHierarchy);

                            if (eResult == CEnumerator.ReturnCode.GSBSuccess)
                            {
                                iUpdateObjectId = iSpecialisationType;
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 42, null, 1));
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.BomUsageItem:
                        {
                            // Fetch the bom usage item Id, against the bom usage Id.
                            oArgs = new List<string>();
                            oArgs.Add(iObjectId.ToString());
                            // BomUsage query 3 maps the item to its bom usage GENO_KEY. Unlike the
                            // earlier SQL lookups, a missing row here is an error (message 55)
                            // rather than a fall-through with -1.
                            oDataSet = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BomUsage, 3, oArgs), "GENO_KEY AS MODULE_ID"));
                            if ((oDataSet != null) && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSet.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iUpdateObjectId);
                                // Reset the object type to BOM USAGE, so that next code can work with ease.
                                eObjecttype = CEnumerator.Objects.BomUsage;
                            }
                            else
                            {
                                // Log error, Bom Usage item not found.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 55, null, 1));
                                return eRetVal;
                            }

                            break;
                        }
                    case CEnumerator.Objects.OrderType:
                        {
                            // Reads ORDER_TYPE_ID from ORDER_TYPE where ORD_ITEM_ID equals the
                            // caller's id. On success the id becomes that order type and the type
                            // becomes ORDER.
                            DataSet oParameters = new DataSet();
                            CSQLManager.MakeParm(ref oParameters, "ORD_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CEnumerator.ReturnCode eResult = oDbManager.GetFieldValue<int>("ORDER_TYPE", "ORDER_TYPE_ID", ref iOrderType, oParameters);
                            if (eResult == CEnumerator.ReturnCode.GSBSuccess)
                            {
                                iUpdateObjectId = iOrderType;

                                eObjecttype = CEnumerator.Objects.ORDER;
                            }
                            else
                            {
                                // Any result other than GSBSuccess, including a failed read, stops
                                // here with message 44.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 44, null, 1));
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.OrderNoteHeader:
                        {
                            // Reverse lookup: reads the OBJECT column of the GENEALOGY row whose
                            // GENO_KEY is the caller's id.
                            DataSet oParameters = new DataSet();
                            CSQLManager.MakeParm(ref oParameters, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CEnumerator.ReturnCode eResult = oDbManager.GetFieldValue<int>("GENEALOGY", "OBJECT", ref iSpecialisationType, oParameters);
                            if (eResult == CEnumerator.ReturnCode.GSBSuccess)
                            {
                                // The id is kept as passed and only the type changes, to the enum
                                // value stored in OBJECT. The cast does not check that the stored
                                // number is a defined member of the enum.
                                iUpdateObjectId = iObjectId;
                                eObjecttype = (CEnumerator.Objects)iSpecialisationType;
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 45, null, 1));
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.Transaction:
                        {
                            // Accounting query 43 is used without FilterFields and must return a
                            // TRANS_TYPE_ID column.
                            oDataSet = new DataSet();
                            oArgs = new List<string>();
                            oArgs.Add(iObjectId.ToString());
                            oDataSet = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Accounting, 43, oArgs));
                            if ((oDataSet != null) && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSet.Tables[0].Rows[0]["TRANS_TYPE_ID"].ToString(), out iUpdateObjectId);
                                // A value of zero or below means the transaction has no type, and
                                // the method stops with message 46. For example, TRANS_TYPE_ID 7
                                // switches the lookup to TransactionType with id 7, while a null
                                // column parses to 0 and fails.
                                if (iUpdateObjectId <= 0)
                                {
                                    // No specialisation exists.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 46, null, 1));
                                    return eRetVal;
                                }
                                eObjecttype = CEnumerator.Objects.TransactionType;
                            }
                            else
                            {
                                // No specialisation exists.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 46, null, 1));
                                // An empty result gets the same message 46 as a non-positive type
                                // id.
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.Stock:
                        {
                            // Fetch the stock type Id, against the stock Id.
                            oDataSet = new DataSet();
                            // OPS query 16 is also read through a TRANS_TYPE_ID column. A positive
                            // value switches the type to ArticleStockType; zero, a negative value
                            // or no row fails with message 49.
                            oArgs = new List<string>();
                            oArgs.Add(iObjectId.ToString());
                            oDataSet = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.OPS, 16, oArgs));
                            if ((oDataSet != null) && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSet.Tables[0].Rows[0]["TRANS_TYPE_ID"].ToString(), out iUpdateObjectId);
                                if (iUpdateObjectId <= 0)
                                {
                                    // No specialisation exists.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 49, null, 1));
                                    return eRetVal;
                                }
                                eObjecttype = CEnumerator.Objects.ArticleStockType;
                            }
                            else
                            {
                                // No specialisation exists.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 49, null, 1));
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.Product:
                        {
                            // Fetch the product specialisation, against the product Id.
                            oDataSet = new DataSet();
                            // Item query 2 narrowed to SPECIALISATION_ID gives the product's
                            // specialisation. A positive id moves the lookup to
                            // ProductSpecialisation.
                            oArgs = new List<string>();
                            oArgs.Add(iObjectId.ToString());
                            oDataSet = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Item, 2, oArgs), "SPECIALISATION_ID"));
                            if ((oDataSet != null) && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSet.Tables[0].Rows[0]["SPECIALISATION_ID"].ToString(), out iUpdateObjectId);

                                if (iUpdateObjectId <= 0)
                                {
                                    // No specialisation exists.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 49, null, 1));
                                    return eRetVal;
                                }
                                eObjecttype = CEnumerator.Objects.ProductSpecialisation;
                            }
                            else
                            {
                                // No specialisation exists.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 49, null, 1));
                                // Products with no row share message 49 with the Stock case.
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.CommentResponse:
                        {
                            // Fetch the hierarchy Id, against the comment response object.
                            oCustomPropAgainstHierarchy = new DataSet();
                            // Same GENEALOGY level -1 lookup as the note headers, keyed on
                            // CommentResponse.
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.CommentResponse).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equal);
                            CEnumerator.ReturnCode eResult = oDbManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iSpecialisationType, oCustomPropAgainstHierarchy);

                            if (eResult == CEnumerator.ReturnCode.GSBSuccess)
                            {
                                iUpdateObjectId = iSpecialisationType;
                            }
                            else
                            {
                                // This failure uses the parameterised message 3, filled with the
                                // sheet name, instead of a fixed message.
                                oValues = new List<string> { "Comment Response Sheet" };
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 3, oValues, 1));
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.NoteHeader1:
                        {
                            oCustomPropAgainstHierarchy = new DataSet();
                            // NoteHeader1 through NoteHeader4 repeat this lookup with their own
                            // enum value, and all four fail with message 41.
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.NoteHeader1).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equal);
                            CEnumerator.ReturnCode eResult = oDbManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iSpecialisationType, oCustomPropAgainstHierarchy);

                            if (eResult == CEnumerator.ReturnCode.GSBSuccess)
                            {
                                iUpdateObjectId = iSpecialisationType;
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 41, null, 1));
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.NoteHeader2:
                        {
                            oCustomPropAgainstHierarchy = new DataSet();
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.NoteHeader2).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equal);
                            CEnumerator.ReturnCode eResult = oDbManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iSpecialisationType, oCustomPropAgainstHierarchy);

                            if (eResult == CEnumerator.ReturnCode.GSBSuccess)
                            {
                                iUpdateObjectId = iSpecialisationType;
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 41, null, 1));
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.NoteHeader3:
                        {
                            oCustomPropAgainstHierarchy = new DataSet();
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.NoteHeader3).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equal);
                            CEnumerator.ReturnCode eResult = oDbManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iSpecialisationType, oCustomPropAgainstHierarchy);

                            if (eResult == CEnumerator.ReturnCode.GSBSuccess)
                            {
                                iUpdateObjectId = iSpecialisationType;
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 41, null, 1));
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.NoteHeader4:
                        {
                            oCustomPropAgainstHierarchy = new DataSet();
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.NoteHeader4).ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oCustomPropAgainstHierarchy, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, "-1", CEnumerator.DBManager.DBOperators.Equal);
                            CEnumerator.ReturnCode eResult = oDbManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iSpecialisationType, oCustomPropAgainstHierarchy);

                            if (eResult == CEnumerator.ReturnCode.GSBSuccess)
                            {
                                iUpdateObjectId = iSpecialisationType;
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 41, null, 1));
                                return eRetVal;
                            }
                        }
                        break;
                    case CEnumerator.Objects.OrderItem2:
                        {
                            // Fetch the order item2 object Id, against the hierarchy Id.
                            oArgs = new List<string>();
                            oArgs.Add(iObjectId.ToString());
                            // ORD query 364 gives the GENO_KEY. The type switches to
                            // OrderItem2Type whether or not a row is found; with no row the id
                            // stays -1.
                            oDataSet = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ORD, 364, oArgs), "GENO_KEY AS MODULE_ID"));
                            if ((oDataSet != null) && oDataSet.Tables.Count > 0 && oDataSet.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDataSet.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iUpdateObjectId);
                            }
                            eObjecttype = CEnumerator.Objects.OrderItem2Type;
                        }
                        break;
                    default:
                        {
                            // Any other type uses the caller's id and type directly.
                            iUpdateObjectId = iObjectId;
                            break;
                        }
                }

                // Arguments go in the order type, then id. For example, a Product whose
                // SPECIALISATION_ID is 12 yields the integer value of ProductSpecialisation
                // followed by "12".
                oArgs = new List<string> { ((int)eObjecttype).ToString(), iUpdateObjectId.ToString() };

                // Common query 15 returns the property fields kept under that type and id. Only
                // its FIELD_NAME column is used below.
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Common, 15, oArgs);

                // Execute the query.
                oCustomProperties = oDbManager.GetData(sSQL);
                // With no rows, nothing is saved and the method still returns GSBSuccess.
                if ((oCustomProperties != null) && oCustomProperties.Tables.Count > 0 && oCustomProperties.Tables[0].Rows.Count > 0)
                {
                    oSchema = new DataSet();
                    DataRow dr = null;

                    // Get the schema.
                    oSchema = GetSchemaSaveCustomProperties();
                    // GetSchemaSaveCustomProperties supplies the input tables for
                    // SaveCustomProperties. Rows are added only when it has exactly two tables,
                    // which are then read by name as INPUT_MAIN and INPUT_PROPERTIES.
                    if ((oSchema != null) && oSchema.Tables.Count == 2)
                    {
                        // Create the input main.

                        dr = oSchema.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID 1 on the main row matches the PROCESS_ID given to every
                        // property row below.
                        dr["PROCESS_ID"] = 1;
                        // Uses the saved original type and id, so fields found under a
                        // specialisation, type or hierarchy record are written for the object the
                        // caller passed.
                        dr["OBJECT_TYPE"] = (int)eOriginalObjectType;
                        dr["OBJECT_ID"] = iObjectId;
                        oSchema.Tables["INPUT_MAIN"].Rows.Add(dr);

                        // Check if the column SKIP_MANDATORY_CHECK is there in the datatable or not.
                        if (!oSchema.Tables["INPUT_PROPERTIES"].Columns.Contains("SKIP_MANDATORY_CHECK"))
                        {
                            // Adds the column when the schema lacks it. Without it, assigning
                            // SKIP_MANDATORY_CHECK below would throw for an unknown column.
                            oSchema.Tables["INPUT_PROPERTIES"].Columns.Add("SKIP_MANDATORY_CHECK", typeof(int));
                        }

                        // Create the input properties.
                        for (int iCounter = 0; iCounter < oCustomProperties.Tables[0].Rows.Count; iCounter++)
                        {
                            // Builds one row per field. For example, three fields from query 15
                            // give three rows, each with PROCESS_ID 1, an empty CHAR_VALUE and
                            // SKIP_MANDATORY_CHECK set to 1.
                            dr = oSchema.Tables["INPUT_PROPERTIES"].NewRow();
                            dr["PROCESS_ID"] = 1;
                            dr["CHAR_FIELD"] = oCustomProperties.Tables[0].Rows[iCounter]["FIELD_NAME"].ToString();
                            dr["CHAR_VALUE"] = string.Empty;
                            dr["SKIP_MANDATORY_CHECK"] = 1;
                            oSchema.Tables["INPUT_PROPERTIES"].Rows.Add(dr);
                        }

                        // Commits the added rows so each row's RowState is Unchanged before the
                        // schema is handed on.
                        oSchema.AcceptChanges();
                    }

                    // Call Save Custom Properties API.
                    if (SaveCustomProperties(ref oSchema) != CEnumerator.ReturnCode.GSBSuccess)
                    {
                        // SaveCustomProperties receives the schema by ref. Any result other than
                        // GSBSuccess adds message 51 and returns the general error.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 51, null, 1));
                        return eRetVal;
                    }
                }

                // Everything went well, return success.
                eRetVal = CEnumerator.ReturnCode.GSBSuccess;
            }
            catch (Exception ex)
            {
                // Any exception from the lookups, the schema building or the save ends here. Its
                // text is passed as the value of message 1, and the method returns the general
                // error.
                eRetVal = CEnumerator.ReturnCode.GSBGeneralError;
                oValues = new List<string> { ex.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 1, oValues, 1));
            }
            finally
            {
                // do diagnosis
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                //clean up
                oDiagnostics = null;
                // These lines only drop local references. The finally block runs after early
                // returns too, so the Exit diagnosis is logged on every path.
                oDbManager = null;
                oDataSet = null;
                oCustomProperties = null;
                oCustomPropAgainstHierarchy = null;
                oArgs = null;
                oValues = null;
                oSchema = null;
            }
            // This is GSBSuccess only when the end of the try block was reached.
            return eRetVal;
        }
        #endregion
    }
}
