/*
 * Works out whether an object still lacks values for the custom properties its module requires,
 * and builds the text that records custom-property value changes for a log.
 * CheckMandatoryCustomProperties first turns the object into a module key. Depending on the object
 * type, that key comes from a genealogy key, a type id, a group id or the object id itself. It
 * then reads a CHAR_LIST for that module and, if the list is not empty, checks the object's
 * custom-property rows against it. ManageLog is independent: each call compares one field's old
 * and new value and appends a sentence to a running description the caller keeps between calls.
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
    //Custom Properties
    public partial class CCustomProperties
    {
        /// <summary>
        /// Checks the mandatory custom properties with valid values.
        /// </summary>
        /// <param name="iObjectId"></param>
        /// <param name="iObjRevNo"></param>
        /// <param name="eObjecttype"></param>
        /// <param name="iModuleId"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CheckMandatoryCustomProperties(int iObjectId, int iObjRevNo, CEnumerator.Objects eObjecttype, int iModuleId = -1)
        {
            // The diagnostics object shares the class baton, so entry and exit traces land with
            // the messages this method adds to moBaton.Messages.
            CDiagnostics MoDiag = new CDiagnostics(ref moBaton);
            CDBManager MoDBManager;
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Pass;
            CEnumerator.Objects eModObjType;
            List<string> msMSGparam = null;
            List<string> nidval = null;
            DataSet DS = null;
            DataSet Resultsset = new DataSet();
            DataSet outds = new DataSet();
            DataSet parms = null;
            string sSql = string.Empty;
            string mcList = string.Empty;
            // INVALID marks a value that has not been read yet; the lookups below overwrite it
            // only when their query returns a row or a Pass.
            const int INVALID = -1;
            int iObject = INVALID;
            int iModType = INVALID;
            int iegenoKey = INVALID;
            string sCustomProp = string.Empty;
            string sCustomPropValid = string.Empty;
            try
            {
                // The matching exit trace sits in the finally block, so it is written on every
                // path, including the early returns inside the switch.
                MoDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryToMethod);
                MoDBManager = new CDBManager(ref moBaton);
                // Two object types are tracked from here on. eModObjType is sent to the rule-list
                // query, while eObjecttype is used for the custom-property rows. Some cases below
                // change only one of them.
                eModObjType = eObjecttype;
                // Both table names come from the caller's object type before the switch runs, so
                // remapping eObjecttype later does not change which tables are read.
                sCustomProp = GetCustomObjectTableName((int)eObjecttype, false);
                sCustomPropValid = GetCustomObjectTableName((int)eObjecttype, true);

                //If required get right Genealogy key for task, user & job.
                #region if required get genealogy key
                switch (eObjecttype)
                {
                    // Each case must leave iModuleId holding the key the rule-list query expects.
                    // Cases that guard with iModuleId <= 0 honour a positive key passed by the
                    // caller; the other cases overwrite it.
                    case CEnumerator.Objects.Task://0
                        if (iModuleId <= 0)
                        {
                            #region Get Job Key
                            DS = new DataSet();
                            nidval = new List<string>
                            {
                                iObjectId.ToString()
                            };

                            // FilterFields narrows the query to one column and aliases it as
                            // MODULE_ID, which is why every such branch reads the same column
                            // name.
                            DS = MoDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Task, 1, nidval), "GENO_KEY AS MODULE_ID"));
                            if (DS != null && DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
                            {
                                // If no row comes back, iModuleId keeps its incoming value, for
                                // example the default -1. If the value does not parse, TryParse
                                // sets iModuleId to 0, and the rule-list query then runs with that
                                // key.
                                Int32.TryParse(DS.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            }
                            #endregion
                        }
                        break;
                    // The Job case follows the Task pattern but takes its GENO_KEY from a Job
                    // query.
                    case CEnumerator.Objects.Job://1
                        if (iModuleId <= 0)
                        {
                            #region Get Job Key
                            nidval = new List<string>
                            {
                                iObjectId.ToString()
                            };

                            DS = MoDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Job, 4, nidval), "GENO_KEY AS MODULE_ID"));
                            if (DS != null && DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
                            {
                                Int32.TryParse(DS.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            }
                            #endregion
                        }
                        break;
                    case CEnumerator.Objects.Type://2
                        if (iModuleId <= 0)
                        {
                            #region Get Type Key
                            nidval = new List<string>
                            {
                                iObjectId.ToString()
                            };

                            DS = MoDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Type, 2, nidval), "GENO_KEY AS MODULE_ID"));
                            if (DS != null && DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
                            {
                                Int32.TryParse(DS.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            }
                            #endregion
                        }
                        break;
                    // The Person case follows the same pattern, using a Person query to find the
                    // user's genealogy key.
                    case CEnumerator.Objects.Person://5
                        if (iModuleId <= 0)
                        {
                            #region Get User Key
                            nidval = new List<string>
                            {
                                iObjectId.ToString()
                            };

                            DS = MoDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Person, 1, nidval), "GENO_KEY AS MODULE_ID"));
                            if (DS != null && DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
                            {
                                Int32.TryParse(DS.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            }
                            #endregion
                        }
                        break;
                    // Unlike the Task and Job cases, the BOM case always queries, even when the
                    // caller passed a module id. It uses BOM_USAGE_ID as the key.
                    case CEnumerator.Objects.BOM://8
                        nidval = new List<string>
                        {
                            iObjectId.ToString()
                        };

                        DS = MoDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CEDMD, 1, nidval), "BOM_USAGE_ID AS MODULE_ID"));
                        if (DS != null && DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(DS.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                        }
                        break;
                    // For Priority the key is the GROUP_ID returned by a Person query, not a
                    // genealogy key.
                    case CEnumerator.Objects.Priority://36
                        #region Priority
                        nidval = new List<string>
                            {
                                iObjectId.ToString()
                            };

                        DS = MoDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Person, 16, nidval), "GROUP_ID AS MODULE_ID"));
                        if (DS != null && DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(DS.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                        }
                        #endregion
                        break;
                    // BOM1 does not use iObjectId. Its key is the GENO_KEY of the GENEALOGY row
                    // whose OBJECT is the BOM1 type number and whose LEVEL_NUMBER is -1.
                    case CEnumerator.Objects.BOM1://3
                        #region Get BOM1 Genealogy key
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.BOM1).ToString());
                        CSQLManager.MakeParm(ref parms, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, (-1).ToString());
                        if (MoDBManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iegenoKey, parms) == CEnumerator.ReturnCode.Pass)
                        {
                            iModuleId = iegenoKey;
                        }
                        else
                        {
                            // When that row cannot be read, a message is added and the method
                            // stops before the property check. The finally block still runs.
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 41), "");
                            return oRC;
                        }
                        #endregion
                        break;
                    // BOM2 repeats the BOM1 lookup with its own type number and message 42.
                    case CEnumerator.Objects.BOM2://4
                        #region Get BOM2 Genealogy key
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.BOM2).ToString());
                        CSQLManager.MakeParm(ref parms, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, (-1).ToString());
                        if (MoDBManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iegenoKey, parms) == CEnumerator.ReturnCode.Pass)
                        {
                            iModuleId = iegenoKey;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 42), "");
                            return oRC;
                        }
                        #endregion
                        break;
                    // A usage part is checked under its genealogy key. Its custom-property rows
                    // are then looked up as a BOM.
                    case CEnumerator.Objects.UsagesPart://15
                        #region Get Part key
                        nidval = new List<string>
                            {
                                iObjectId.ToString()
                            };

                        DS = MoDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CEDMD, 3, nidval), "GENO_KEY AS MODULE_ID"));
                        if (DS != null && DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(DS.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            // Only eObjecttype changes here, so the rule list is still read for
                            // the usage-part type, while OBJECT_TYPE in the row checks becomes
                            // BOM.
                            eObjecttype = CEnumerator.Objects.BOM;//15-->8
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 55), "");
                            return oRC;
                        }
                        #endregion
                        break;
                    // An order line takes its module key from the ORDER_TYPE_ID of its order item.
                    // After that it is checked as an Order, with iObjectId still the order-item
                    // id.
                    case CEnumerator.Objects.OrderLine://37
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "ORD_ITEM_ID", CEnumerator.DBManager.DataTypes.Integer, iObjectId.ToString());
                        if (MoDBManager.GetFieldValue<int>("ORDER_TYPE", "ORDER_TYPE_ID", ref iModType, parms) == CEnumerator.ReturnCode.Pass)
                        {
                            iModuleId = iModType;
                            eObjecttype = CEnumerator.Objects.Order;//33
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 44), "");
                            return oRC;
                        }
                        break;
                    // For CEDM, iObjectId is itself a genealogy key. The GENEALOGY row it points
                    // to supplies the real object type.
                    case CEnumerator.Objects.CEDM://10
                        #region Get Moe key
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "GENO_KEY", CEnumerator.DBManager.DataTypes.Integer, iObjectId.ToString());
                        if (MoDBManager.GetFieldValue<int>("GENEALOGY", "OBJECT", ref iObject, parms) == CEnumerator.ReturnCode.Pass)
                        {
                            iModuleId = iObjectId;
                            // The numeric OBJECT value replaces eObjecttype, so the row checks use
                            // that type. eModObjType keeps CEDM for the rule-list query.
                            Enum.TryParse(iObject.ToString(), out eObjecttype);
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 45), "");
                            return oRC;
                        }
                        #endregion
                        break;
                    // An engineering change uses the TRANS_TYPE_ID of its change-note row as its
                    // module key.
                    case CEnumerator.Objects.EngChange://13
                        DS = new DataSet();
                        nidval = new List<string>
                        {
                            iObjectId.ToString()
                        };
                        DS = MoDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ChangeNote, 43, nidval));
                        if (DS != null && DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(DS.Tables[0].Rows[0]["TRANS_TYPE_ID"].ToString(), out iModuleId);
                            // A missing row and a key of zero or less both end with message 46, so
                            // a change note with no transaction type is never checked.
                            if (iModuleId <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 46), "");
                                return oRC;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 46), "");
                            return oRC;
                        }
                        break;
                    // Change requests and notifications act as their own module key.
                    case CEnumerator.Objects.CECR://23,CheckingForCR
                        iModuleId = iObjectId;
                        break;
                    case CEnumerator.Objects.Notification://41,Notifications
                        iModuleId = iObjectId;
                        break;
                    // For a Comment with no key from the caller, the key is read from GENEALOGY in
                    // the same way as BOM1. A failed read is not reported, so iModuleId keeps
                    // whatever value it had.
                    case CEnumerator.Objects.Comment://14
                        if (iModuleId <= 0)
                        {
                            parms = new DataSet();
                            CSQLManager.MakeParm(ref parms, "OBJECT", CEnumerator.DBManager.DataTypes.String, ((int)CEnumerator.Objects.Comment).ToString());
                            CSQLManager.MakeParm(ref parms, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, (-1).ToString());
                            MoDBManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iModuleId, parms);
                        }
                        break;
                    // A change-note approval also uses TRANS_TYPE_ID from its own query. Any
                    // failure reports message 49.
                    case CEnumerator.Objects.ChangeNoteApproval://39
                        DS = new DataSet();
                        nidval = new List<string>
                        {
                            iObjectId.ToString()
                        };
                        DS = MoDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.ChangeNoteApproval, 16, nidval));
                        if (DS != null && DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(DS.Tables[0].Rows[0]["TRANS_TYPE_ID"].ToString(), out iModuleId);
                            if (iModuleId <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 49), "");
                                return oRC;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 49), "");
                            return oRC;
                        }
                        break;
                    case CEnumerator.Objects.ChangeApproval://29
                        iModuleId = iObjectId;
                        break;
                    // An affected-item approval uses its SPECIALISATION_ID as the key. Its rule
                    // list is read under the ChangeApproval type, while the row checks keep the
                    // affected-item type.
                    case CEnumerator.Objects.ChangeNoteAffecteditemApproval://30
                        DS = new DataSet();
                        nidval = new List<string>
                        {
                            iObjectId.ToString()
                        };
                        DS = MoDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CARR, 2, nidval), "SPECIALISATION_ID"));
                        if (DS != null && DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
                        {
                            Int32.TryParse(DS.Tables[0].Rows[0]["SPECIALISATION_ID"].ToString(), out iModuleId);
                            if (iModuleId <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 49), "");
                                return oRC;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 49), "");
                            return oRC;
                        }
                        eModObjType = CEnumerator.Objects.ChangeApproval;//30-->29
                        break;
                    // The CheckSheetQC lookup matches the genealogy pattern. On failure it reports
                    // message 3 with a text parameter instead of a fixed message.
                    case CEnumerator.Objects.CheckSheetQC://53
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.CheckSheetQC).ToString());
                        CSQLManager.MakeParm(ref parms, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, (-1).ToString());
                        if (MoDBManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iegenoKey, parms) == CEnumerator.ReturnCode.Pass)
                        {
                            iModuleId = iegenoKey;
                        }
                        else
                        {
                            msMSGparam = new List<string>
                            {
                                "Comment Response Sheet"
                            };
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 3, msMSGparam), "");
                            return oRC;
                        }
                        break;
                    // COCFContainedObj, COCFRef, COCR and COCN all use the genealogy-by-type
                    // lookup, and all report message 41 on failure.
                    case CEnumerator.Objects.COCFContainedObj://69
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.COCFContainedObj).ToString());
                        CSQLManager.MakeParm(ref parms, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, (-1).ToString());
                        if (MoDBManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iegenoKey, parms) == CEnumerator.ReturnCode.Pass)
                        {
                            iModuleId = iegenoKey;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 41), "");
                            return oRC;
                        }
                        break;
                    case CEnumerator.Objects.COCFRef://70
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.COCFRef).ToString());
                        CSQLManager.MakeParm(ref parms, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, (-1).ToString());
                        if (MoDBManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iegenoKey, parms) == CEnumerator.ReturnCode.Pass)
                        {
                            iModuleId = iegenoKey;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 41), "");
                            return oRC;
                        }
                        break;
                    case CEnumerator.Objects.COCR://79
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.COCR).ToString());
                        CSQLManager.MakeParm(ref parms, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, (-1).ToString());
                        if (MoDBManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iegenoKey, parms) == CEnumerator.ReturnCode.Pass)
                        {
                            iModuleId = iegenoKey;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 41), "");
                            return oRC;
                        }
                        break;
                    case CEnumerator.Objects.COCN://78
                        parms = new DataSet();
                        CSQLManager.MakeParm(ref parms, "OBJECT", CEnumerator.DBManager.DataTypes.Integer, ((int)CEnumerator.Objects.COCN).ToString());
                        CSQLManager.MakeParm(ref parms, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Integer, (-1).ToString());
                        if (MoDBManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iegenoKey, parms) == CEnumerator.ReturnCode.Pass)
                        {
                            iModuleId = iegenoKey;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 41), "");
                            return oRC;
                        }
                        break;
                    // For CC, a caller-supplied positive key is kept; otherwise the genealogy key
                    // comes from a Job query.
                    case CEnumerator.Objects.CC://44
                        if (iModuleId <= 0)
                        {
                            #region Get CECI
                            nidval = new List<string>
                            {
                                iObjectId.ToString()
                            };

                            DS = MoDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Job, 364, nidval), "GENO_KEY AS MODULE_ID"));
                            if (DS != null && DS.Tables.Count > 0 && DS.Tables[0].Rows.Count > 0)
                            {
                                Int32.TryParse(DS.Tables[0].Rows[0]["MODULE_ID"].ToString(), out iModuleId);
                            }
                            #endregion
                        }
                        // CC always reads its rule list under the ECI type, while its own type is
                        // used for the row checks.
                        eModObjType = CEnumerator.Objects.ECI;//44-->48
                        break;
                    default:
                        // Any type not listed uses the object id as the module key, replacing any
                        // key passed by the caller.
                        iModuleId = iObjectId;
                        break;
                }
                #endregion

                // The query parameters are positional: module object type first, then module key.
                nidval = new List<string>
                {
                    ((int)eModObjType).ToString(),//eObjecttype-->eModObjType
                    iModuleId.ToString()
                };
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 16, nidval);
                Resultsset = MoDBManager.GetData(sSql);
                if (Resultsset != null && Resultsset.Tables.Count > 0 && Resultsset.Tables[0].Rows.Count > 0)
                {
                    // CHAR_LIST is trimmed. If it is empty, or no row is returned, nothing is
                    // checked and the result stays Pass.
                    mcList = Resultsset.Tables[0].Rows[0]["CHAR_LIST"].ToString().Trim();
                    if (mcList.Length > 0)
                    {
                        parms = new DataSet();
                        // These parameters use the possibly remapped eObjecttype. For an order
                        // line, for example, that means the Order type with the order-item id.
                        CSQLManager.MakeParm(ref parms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, ((int)eObjecttype).ToString());
                        CSQLManager.MakeParm(ref parms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, iObjectId.ToString());
                        // The check fails here when the object has no rows in its
                        // custom-property table.
                        if (MoDBManager.GetRowCount(sCustomProp, "OBJECT_ID", parms) > 0)
                        {
                            // If COUNT does not parse, TryParse sets iCount to 0, so an unreadable
                            // count does not fail the check.
                            int iCount = INVALID;
                            sSql = string.Empty;
                            // The six values are positional for the query: the CHAR_LIST text,
                            // object id, object type, revision number, then both custom-property
                            // table names.
                            nidval = new List<string>
                            {
                                mcList,
                                iObjectId.ToString(),
                                ((int)eObjecttype).ToString(),
                                iObjRevNo.ToString(),
                                sCustomProp,
                                sCustomPropValid
                            };
                            sSql = CSQLManager.GetSQL(CEnumerator.Modules.BizLogic, 17, nidval);
                            outds = MoDBManager.GetData(sSql);

                            if (outds != null && outds.Tables.Count > 0 && outds.Tables[0].Rows.Count > 0)
                            {
                                Int32.TryParse(outds.Tables[0].Rows[0]["COUNT"].ToString().Trim(), out iCount);
                                // Any positive COUNT fails the check. For example, COUNT = 2 gives
                                // Fail, and COUNT = 0 leaves Pass.
                                if (iCount > 0)
                                {
                                    oRC = CEnumerator.ReturnCode.Fail;
                                }
                            }
                        }
                        else
                        {
                            oRC = CEnumerator.ReturnCode.Fail;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception in the lookups or queries turns the result into Fail. The
                // exception message is added to the baton through message 1.
                oRC = CEnumerator.ReturnCode.Fail;
                msMSGparam = new List<string>
                {
                    Ex.Message
                };
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, msMSGparam), "");
            }
            finally
            {
                // References are cleared after the exit trace. Clearing them does not affect the
                // value already chosen for oRC.
                MoDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFromMethod);
                MoDiag = null;
                MoDBManager = null;
                Resultsset = null;
                parms = null;
                DS = null;
                nidval = null;
                msMSGparam = null;
            }
            return oRC;
        }

        /// <summary>
        /// Checks Values and updates the log
        /// </summary>
        /// <param name="sCharField"></param>
        /// <param name="sCharValueOld"></param>
        /// <param name="sCharValueNew"></param>
        /// <param name="sLogDescription"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode ManageLog(string sCharField, string sCharValueOld, string sCharValueNew, ref string sLogDescription)
        {
            CDiagnostics MoDiag = new CDiagnostics(ref moBaton);
            string sDescription = string.Empty;
            // The result starts as Fail and becomes Pass only after the description has been
            // updated, so an exception always reports Fail.
            CEnumerator.ReturnCode oRC = CEnumerator.ReturnCode.Fail;
            List<string> msMSGparam = null;
            try
            {
                MoDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EntryToMethod);
                // Equals is an ordinal, case-sensitive comparison, so "Red" and "red" count as a
                // change. A null new value throws, and the catch block handles it.
                if (!(sCharValueNew.Equals(sCharValueOld)))
                {
                    // A new value that is empty or only whitespace is logged as a removal. For
                    // example, old "" and new "  " are unequal, so the result is "value Removed.".
                    if (sCharValueNew.ToString().Trim().Length <= 0)
                    {
                        sDescription = sCharField + " value Removed.; ";
                    }
                    else
                    {
                        // When the old value is blank but the new one has text, the change is
                        // worded as an addition and the new value is quoted trimmed.
                        if (sCharValueOld.ToString().Trim().Length <= 0)
                        {
                            sDescription = sCharField + " value '" + sCharValueNew.ToString().Trim() + "' Added.; ";
                        }
                        else
                        {
                            // Only the new value is trimmed here. The old value is quoted exactly
                            // as passed.
                            sDescription = sCharField + " value changed from '" + sCharValueOld + "' to '" + sCharValueNew.ToString().Trim() + "'.; ";
                        }
                    }
                }
                // The "Custom Property: " prefix is added only when the running description is
                // still blank and this call has something to add. Repeated calls therefore share
                // one prefix.
                if ((sLogDescription.ToString().Trim().Length == 0) && (sDescription.Length > 0))
                {
                    sLogDescription = "Custom Property: ";
                }
                // For example, starting from "" with field Colour, old "Red" and new "Blue", the
                // result is "Custom Property: Colour value changed from 'Red' to 'Blue'.; ". A
                // later call with Size, "" and "L" appends "Size value 'L' Added.; ".
                sLogDescription += sDescription;
                oRC = CEnumerator.ReturnCode.Pass;
            }
            catch (Exception Ex)
            {
                msMSGparam = new List<string>
                {
                    Ex.Message
                };
                // A null argument, such as a null sLogDescription, ends up here. The description
                // is left unchanged and the result stays Fail.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BizLogic, 1, msMSGparam), "");
            }
            finally
            {
                MoDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFromMethod);
                MoDiag = null;
                msMSGparam = null;
                sDescription = string.Empty;
            }
            // Pass means the description was processed, whether or not a sentence was appended. An
            // unchanged value still returns Pass.
            return oRC;
        }
    }
}
