/*
 * Validates a requested change to a stored RFI before it is applied. It first loads the RFI by id
 * to get its order and category, then checks the request's objects, then its references, then its
 * recipients. Most failed checks add a message to moBaton.Messages, and every failed check clears
 * a shared validity flag. Checks on different lists keep running, so several messages can pile up,
 * but a failed per-item database or permission check ends the loop for that list. The method
 * returns Success only when no check cleared the flag; an exception becomes a generic message and
 * Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_Radar;
using Wrench_DataContract;
using RequestForInformation = Wrench_DataContract.RequestForInformation;
using static Wrench_Shared.CEnumerator;
using RFI = Wrench_Shared.CEnumerator.RequestForInformation;

namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        #region Validate RFI

        /// <summary>
        /// ValidateManageRFI
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageRFI(RequestForInformation.RFI oRfi)
        {
            // Starts as Failure and is set to Success only at the end when bValid still holds, so
            // the early return and any exception both yield Failure.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failure;

            // Every helper is built on the same moBaton by ref, so their messages, login name and
            // user id all come from this instance's baton.
            CDiagnostics diag = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oSQLDB = new CDBManager(ref moBaton);
            CTools oTool = new CTools(ref moBaton);

            DataSet oDS = null;
            DataSet oData = null;
            DataSet oRFIDS = null;
            List<string> lstParams = null;
            List<string> topOrder = null;
            string strRfiObjects = string.Empty;
            string strRName = string.Empty;
            bool bValid = true;
            int iRfiId = -1;
            int iOrderId = -1;
            int iRfiCategory = -1;

            try
            {
                // Diagnosis is switched ON here and OFF in the finally block, which pairs them on
                // every exit path, including the early return when the RFI is not found.
                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ON);

                //Check if the RFI ID is exists.
                iRfiId = oRfi.rfiDetails.RFI_ID != null ? oRfi.rfiDetails.RFI_ID.Value : -1;
                // A null RFI_ID becomes -1, and that value is sent as the only positional
                // parameter of the GET_RFI query.
                lstParams = new List<string>();
                lstParams.Add(iRfiId.ToString());

                //Get the Order ID.
                oRFIDS = oSQLDB.GetData(CSQLManager.GetSQL(Modules.RFI, (int)RFI.SQL.GET_RFI, lstParams), false);

                // A missing dataset, table or row means the RFI is unknown. The method returns
                // Failure at once, so no object, reference or recipient checks run.
                if (oRFIDS == null || oRFIDS.Tables.Count == 0 || oRFIDS.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, (int)RFI.Messages.RFI_DOESNOT_EXIST), MessageLocation: "",
                                         MessageLine: -1, MessageColumn: -1);
                    bValid = false;
                    return iRetVal;
                }
                // The order id later scopes the tender and recipient lookups, and the category
                // decides whether mixed object types are allowed. An empty value makes
                // Convert.ToInt32 throw, and the catch turns that into the generic message.
                iOrderId = Convert.ToInt32(oRFIDS.Tables[0].Rows[0]["ORDER_ID"].ToString());
                iRfiCategory = Convert.ToInt32(oRFIDS.Tables[0].Rows[0]["RFI_CATEGORY"].ToString());

                if (oRfi.rfiObjects != null && oRfi.rfiObjects.Count > 0)
                {
                    // Entries are grouped on OBJECT_ID, OBJECT_TYPE and OPERATION_ID, and any
                    // group with more than one entry is a duplicate. For example, two entries (5,
                    // tender, 0) are duplicates, but (5, tender, 0) and (5, tender, 2) are not.
                    // The query is lazy and runs when Count() is called. A duplicate only clears
                    // the flag; the checks below still run.
                    var dupRfiObjects = oRfi.rfiObjects
                            .GroupBy(i => new
                            {
                                i.OBJECT_ID,
                                i.OBJECT_TYPE,
                                i.OPERATION_ID
                            })
                            .Where(g => g.Count() > 1)
                            .Select(g => g.Key);

                    //Validate duplicate objects.
                    if (dupRfiObjects != null && dupRfiObjects.Count() > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, (int)RFI.Messages.DUPLICATE_RFI_OBJECTS), MessageLocation: "",
                                         MessageLine: -1, MessageColumn: -1);
                        bValid = false;
                    }

                    //Check if all objects are from single module.
                    if (iRfiCategory != (int)RFI.RFICategory.IMPACT
                        && oRfi.rfiObjects.Where(x => x.OBJECT_TYPE != iRfiCategory).Count() > 0)
                    {
                        // Reached when the category is not IMPACT and any object's OBJECT_TYPE
                        // differs from the category number, which is compared directly with object
                        // type numbers. The TENDERS category selects MIXED_TENDER_RFI_REFS, and
                        // any other non-IMPACT category selects MIXED_SUBM_RFI_REFS.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, iRfiCategory == (int)RFI.RFICategory.TENDERS ?
                                             (int)RFI.Messages.MIXED_TENDER_RFI_REFS : (int)RFI.Messages.MIXED_SUBM_RFI_REFS), MessageLocation: "",
                                             MessageLine: -1, MessageColumn: -1);
                        bValid = false;
                    }

                    // Only entries with OPERATION_ID 0 get per-item checks here. Documents and
                    // tenders get type-specific checks; other types only get the existing-row
                    // check. Each failure breaks out of the loop, so at most one per-item failure
                    // is recorded for objects.
                    for (int i = 0; i < oRfi.rfiObjects.Count; i++)
                    {
                        if (oRfi.rfiObjects[i].OPERATION_ID == 0)
                        {
                            //Check if the RFI object is already added.
                            oDS = new DataSet();
                            // MakeParm appends equality filters to oDS, and GetRowCount counts
                            // RFI_OBJECTS rows that match all three. A null OBJECT_ID or
                            // OBJECT_TYPE makes .Value throw, which lands in the catch.
                            CSQLManager.MakeParm(ref oDS, "RFI_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                                 iRfiId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                                 oRfi.rfiObjects[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER,
                                                 oRfi.rfiObjects[i].OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            // A row for the same RFI, object id and type means the object is
                            // already attached to this RFI.
                            if (oSQLDB.GetRowCount("RFI_OBJECTS", "RFI_ID", oDS) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI,
                                     (int)RFI.Messages.REFERENCED_OBJECT_EXIST_IN_RFI), "",
                                     MessageLine: -1, MessageColumn: -1);
                                bValid = false;
                                break;//Stop here
                            }

                            //Security on Document.
                            if (oRfi.rfiObjects[i].OBJECT_TYPE == (int)CEnumerator.Objects.DOCUMENT
                                   && !new CDocument(ref moBaton).IsDocumentExists(oRfi.rfiObjects[i].OBJECT_ID.Value))
                            {
                                //RFI Document is not available.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, (int)RFI.Messages.RFI_DOC_NOT_EXIST), "",
                                                     MessageLine: -1, MessageColumn: -1);
                                // Document existence is checked before document security, so a
                                // missing document is reported with its own message rather than
                                // going to the permission check.
                                bValid = false;
                                break;//Stop here
                            }
                            else if (oRfi.rfiObjects[i].OBJECT_TYPE == (int)CEnumerator.Objects.DOCUMENT
                                && new CSecurity(ref moBaton).CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.DOCUMENT,
                                    oRfi.rfiObjects[i].OBJECT_ID.Value, CEnumerator.Document.Security.ADD_EDIT,
                                    moBaton.msLoginName, false) == CEnumerator.SecurityAccess.NoAccess)
                            {
                                //NO PERMISSION
                                bValid = false;
                                // A document where the current login has NoAccess for ADD_EDIT
                                // clears the flag, but this branch adds no message of its own.
                                break;
                            }
                            else if (oRfi.rfiObjects[i].OBJECT_TYPE == (int)CEnumerator.Objects.DOCUMENT)
                            {
                                // A document that exists and passes security skips the tender
                                // checks below and moves to the next entry.
                                continue;
                            }

                            //Security and validate based on object type
                            if (oRfi.rfiObjects[i].OBJECT_TYPE == (int)CEnumerator.Objects.TENDER)
                            {
                                //Check if the tender belongs to the order.
                                oDS = new DataSet();
                                // The tender must belong to this RFI's order, which means a
                                // TENDER_DTL row must match both this TENDER_ID and the ORDER_ID
                                // read from the RFI.
                                CSQLManager.MakeParm(ref oDS, "TENDER_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                             oRfi.rfiObjects[i].OBJECT_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                                     iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                                if (oSQLDB.GetRowCount("TENDER_DTL", "TENDER_ID", oDS) == 0)
                                {
                                    // No matching tender row in this order is reported as
                                    // NOT_A_TENDER, and the loop stops.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, (int)RFI.Messages.NOT_A_TENDER),
                                                      MessageLocation: "", MessageLine: -1, MessageColumn: -1);
                                    bValid = false;
                                    break;//Stop here
                                }
                                //Security On Tender.
                                else if ((int)new CTender(ref moBaton).CanUserDoThisOperation(oRfi.rfiObjects[i].OBJECT_ID.Value,
                                    CEnumerator.Tender.TeamOperationsPermission.ID_AllowToAddRFI) == -1)
                                {
                                    //NO PERMISSION
                                    bValid = false;
                                    // A result of -1 from CanUserDoThisOperation for
                                    // ID_AllowToAddRFI is treated as no permission. Like the
                                    // ADD_AND_EDIT_TENDERS check below, it clears the flag without
                                    // adding a message here.
                                    break;
                                }
                                else if (new CSecurity(ref moBaton).CheckSecurity<CEnumerator.Tender.Security>(
                                    CEnumerator.Objects.TENDER, oRfi.rfiObjects[i].OBJECT_ID.Value,
                                    CEnumerator.Tender.Security.ADD_AND_EDIT_TENDERS,
                                    moBaton.msLoginName, false) == CEnumerator.SecurityAccess.NoAccess)
                                {
                                    //NO PERMISSION
                                    bValid = false;
                                    break;
                                }
                            }
                        }
                    }

                    // Applies when the category is not IMPACT and every listed object has
                    // OPERATION_ID 2, meaning the request removes all the objects it names. The
                    // RFI must then still keep at least one other object.
                    if (iRfiCategory != (int)RFI.RFICategory.IMPACT &&
                        oRfi.rfiObjects.Count == oRfi.rfiObjects.Where(x => x.OPERATION_ID == 2).Count())
                    {
                        // The removed ids are joined with commas. For example, objects 7 and 8
                        // give "7,8", which becomes the clause NOT IN(7,8).
                        strRfiObjects = string.Join(",", oRfi.rfiObjects.Where(x => x.OPERATION_ID == 2).Select(x => x.OBJECT_ID.ToString()).ToArray());

                        topOrder = new List<string>();
                        // The whole filter clause is built as text and passed as the only list
                        // item to GET_RFI_OBJECTS. If that query returns no row, the update would
                        // leave the RFI with no objects.
                        topOrder.Add(" AND RH.RFI_ID = " + iRfiId + " AND RO.OBJECT_ID NOT IN(" + strRfiObjects + ")");
                        oData = oSQLDB.GetData(CSQLManager.GetSQL(Modules.RFI, (int)RFI.SQL.GET_RFI_OBJECTS, topOrder), false);

                        if (oData == null || oData.Tables.Count == 0 || oData.Tables[0].Rows.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, (int)RFI.Messages.RFI_UPDATE_WITH_NO_OBJECTS),
                                                 MessageLocation: "",
                                                 MessageLine: -1, MessageColumn: -1);
                            bValid = false;
                        }
                    }
                }

                //Validate the Rfi References
                if (oRfi.rfiReferences != null && oRfi.rfiReferences.Count > 0)
                {
                    // References are checked for duplicates with the same three-part key as
                    // objects, and a duplicate only clears the flag.
                    var dupRfiRefererences = oRfi.rfiReferences
                            .GroupBy(i => new
                            {
                                i.OBJECT_ID,
                                i.OBJECT_TYPE,
                                i.OPERATION_ID
                            })
                            .Where(g => g.Count() > 1)
                            .Select(g => g.Key);

                    //Validate duplicate references.
                    if (dupRfiRefererences != null && dupRfiRefererences.Count() > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, (int)RFI.Messages.DUPLICATE_RFI_REFERENCES), MessageLocation: "",
                                         MessageLine: -1, MessageColumn: -1);
                        bValid = false;
                    }


                    // Only references with OPERATION_ID 0 are checked. Every type gets the
                    // existing-row check, and only RFI-type references get the further checks. The
                    // first failure ends the loop.
                    for (int i = 0; i < oRfi.rfiReferences.Count; i++)
                    {
                        if (oRfi.rfiReferences[i].OPERATION_ID == 0)
                        {
                            //Check if the Reference is already added.
                            oDS = new DataSet();
                            // The same three equality filters used for objects, here counted
                            // against RFI_REFFERENCES.
                            CSQLManager.MakeParm(ref oDS, "RFI_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                                 iRfiId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oDS, "OBJECT_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                                 oRfi.rfiReferences[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oDS, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.INTEGER,
                                                 oRfi.rfiReferences[i].OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);

                            // An existing reference row for this RFI, object and type is reported
                            // with the REFERENCED_OBJECT_EXIST_IN_RFI message.
                            if (oSQLDB.GetRowCount("RFI_REFFERENCES", "RFI_ID", oDS) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI,
                                     (int)RFI.Messages.REFERENCED_OBJECT_EXIST_IN_RFI), "",
                                     MessageLine: -1, MessageColumn: -1);
                                bValid = false;
                                break; //Stop here
                            }

                            //available RFI.
                            else if (oRfi.rfiReferences[i].OBJECT_TYPE == (int)CEnumerator.Objects.REQUEST_FOR_INFORMATION)
                            {
                                // Compares the referenced id with the id of the RFI being
                                // validated, so an RFI cannot list itself as a reference.
                                if (oRfi.rfiReferences[i].OBJECT_ID.Value == oRfi.rfiDetails.RFI_ID.Value)
                                {
                                    //An RFI cannot reference itself.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, (int)RFI.Messages.CANNOT_ADD_SELF_RFI),
                                        MessageLocation: "", MessageLine: -1, MessageColumn: -1);
                                    bValid = false;
                                    break;//Stop here
                                }

                                //Check RFI is available for specific project order and user
                                List<string> lstRfiUserParams = new List<string>();
                                // The positional parameters for
                                // GET_RFI_DETAILS_BASED_ON_PROJ_AND_USER are, in order: the order
                                // id, the current user id, a filter clause, and two
                                // language-specific column names from CTools. The filter clause
                                // selects the referenced id and excludes the UNASSIGNED and
                                // PENDING statuses.
                                lstRfiUserParams.Add(iOrderId.ToString());
                                lstRfiUserParams.Add(moBaton.iUserId.ToString());
                                lstRfiUserParams.Add(" AND RH.RFI_ID = " + oRfi.rfiReferences[i].OBJECT_ID.Value 
                                                      + " AND RH.RFI_STATUS NOT IN(" 
                                                      + (int)RFI.RFIStatus.UNASSIGNED
                                                      + "," + (int)RFI.RFIStatus.PENDING +")");
                                lstRfiUserParams.Add(oTool.GetLanguageSpecificField("DESCRIPTION"));
                                lstRfiUserParams.Add(oTool.GetLanguageSpecificField("OBJECT_TYPE_DESC"));

                                oDS = oSQLDB.GetData(CSQLManager.GetSQL(Modules.RFI,
                                    (int)RFI.SQL.GET_RFI_DETAILS_BASED_ON_PROJ_AND_USER, lstRfiUserParams), false);
                                // No row means the referenced RFI is not found for this order and
                                // user, or it has one of the excluded statuses.
                                if (oDS == null || oDS.Tables.Count == 0 || oDS.Tables[0].Rows.Count == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI,
                                                     (int)RFI.Messages.REFERENCED_RFI_NOT_EXIST), MessageLocation: "",
                                                      MessageLine: -1, MessageColumn: -1);
                                    bValid = false;
                                    break;//Stop here
                                }

                            }
                        }
                    }
                }


                //Validate the Recipients.
                if (oRfi.rfiRecipients != null && oRfi.rfiRecipients.Count > 0)
                {
                    // Recipients are keyed on USER_ID, RECIPIENT_TYPE and OPERATION_ID. The
                    // stored-row check below filters only on USER_ID, so a user already on the RFI
                    // is rejected whatever the recipient type.
                    var dupRfiRecipients = oRfi.rfiRecipients
                            .GroupBy(i => new
                            {
                                i.USER_ID,
                                i.RECIPIENT_TYPE,
                                i.OPERATION_ID
                            })
                            .Where(g => g.Count() > 1)
                            .Select(g => g.Key);

                    //Validate duplicate recipients.
                    if (dupRfiRecipients != null && dupRfiRecipients.Count() > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, (int)RFI.Messages.DUPLICATE_RFI_RECIPIENTS), MessageLocation: "",
                                         MessageLine: -1, MessageColumn: -1);
                        bValid = false;
                    }

                    //Validate each recipients.
                    for (int i = 0; i < oRfi.rfiRecipients.Count; i++)
                    {
                        // A new recipient passes three checks in order: it is not already in
                        // RFI_RECIPIENTS, it is an enabled user, and its login is a resource of
                        // the order. The first check that fails ends the loop.
                        if (oRfi.rfiRecipients[i].OPERATION_ID == 0)
                        {
                            //Check if the Recipient has been already added to RFI.
                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, "RFI_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                                 iRfiId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                                 oRfi.rfiRecipients[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            if (oSQLDB.GetRowCount("RFI_RECIPIENTS", "RFI_ID", oDS) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI,
                                     (int)RFI.Messages.RECIPIENT_ALREADY_ADDED), "",
                                     MessageLine: -1, MessageColumn: -1);
                                bValid = false;
                                break;
                            }

                            //Check user is available for specific project.
                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                                 oRfi.rfiRecipients[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oDS, "USERDISABLED", CEnumerator.DBManager.DataTypes.INTEGER,
                                                 "0", CEnumerator.DBManager.DBOperators.EQUAL);
                            // Looks up an enabled user (USERDISABLED 0) and writes its LOGIN_NAME
                            // into strRName by ref. Any result other than Success is reported as
                            // RESOURCE_DOESNOT_EXIST.
                            if (oSQLDB.GetFieldValue<string>("USER_MSTR", "LOGIN_NAME", ref strRName, oDS)
                                != CEnumerator.ReturnCode.Success)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, (int)RFI.Messages.RESOURCE_DOESNOT_EXIST),
                                    MessageLocation: "", MessageLine: -1, MessageColumn: -1);
                                bValid = false;
                                break;
                            }

                            // Must run after the lookup above, because ORDER_RESOURCES is matched
                            // on the login name read there, not on the user id.
                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.INTEGER,
                                                 iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EQUAL);
                            CSQLManager.MakeParm(ref oDS, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.STRING,
                                                 strRName, CEnumerator.DBManager.DBOperators.EQUAL);
                            if (oSQLDB.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDS) == 0)
                            {
                                //Recipient doesn't have access to this project.
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI,
                                     (int)RFI.Messages.RESOURCE_NOT_IN_PROJECT), MessageLocation: "",
                                                      MessageLine: -1, MessageColumn: -1);
                                bValid = false;
                                break;
                            }
                        }
                    }
                }

                // Any check that failed has cleared bValid, so Success needs every object,
                // reference and recipient check to pass.
                if (bValid)
                {
                    iRetVal = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception ex)
            {
                // lstParams is reused to carry the exception text into the GENERIC_EXCEPTION
                // message, and iRetVal stays Failure.
                lstParams = new List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.RFI, (int)RFI.Messages.GENERIC_EXCEPTION, lstParams), MessageLocation: "",
                                        MessageLine: -1, MessageColumn: -1);
            }
            finally
            {
                // The finally block also runs on the early return, so diagnosis is always switched
                // off.
                diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.OFF);
                diag = null;
                oSQLDB = null;
                lstParams = null;
            }
            // Failure comes with the collected messages in moBaton.Messages, though the permission
            // branches add none of their own.
            return iRetVal;
        }

        #endregion
    }
}
