/*
 * Validates a specialisation request for an order and returns Passed or Failed, adding an
 * explanation to moBaton.Messages for each rule that fails. It first finds the order id. When
 * OPERATION_ID is zero it takes ORDER_ID. For any other operation it reads ORDER_ID from the
 * ORDER_SPECIALISATION row and writes that value back onto the request. With that id it checks
 * update security and loads the order's status, then checks the specialisation itself, the BOQ
 * links on delete, and the attachment, area and resource lists. Missing records make it return at
 * once, while the later checks clear a shared flag and keep going, so one call can report several
 * problems.
 */
using System;
using Wrench_DataContract.Projects;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_Radar;
using Database = Wrench_Shared.CEnumerator.Database;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Private validator for the partial CProjects class. It changes its argument in place: for
        /// a non-zero operation, specialisationDetails.ORDER_ID is replaced with the order found
        /// through ORDER_SPECIALISATION_ID.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageOrderSpecialisation(Specialisation oSpecialisation)
        {
            // Starts as Failed, so every early return and the exception path report failure; only
            // the bFlag test at the end can set it to Passed.
            CEnumerator.ReturnCode rtn = CEnumerator.ReturnCode.Failed;
            // Each helper is built on the same moBaton by reference, so messages they add land in
            // the same list this method adds to.
            CDiagnostics oDiagonosis = new CDiagnostics(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CMaster oMaster;
            DataSet oDS;
            DataSet oDSOrder;
            List<string> Params;
            List<string> sOrders;
            string sEnquiry = string.Empty;
            // Cleared by the checks that collect errors instead of returning; nothing sets it back
            // to true, so one failed check is enough to fail the whole call.
            bool bFlag = true;
            // iOrderStatus holds the resolved order id, not a status. iProgId receives the order's
            // ORDER_STATUS column and iProEnquiry its PROJECT_ENQUIRY column.
            int iOrderStatus = -1, iProEnquiry = -1, iBoqID = -1, iProgId = -1;
            // Master data validation start

            try
            {
                // Begin marker for diagnosis; the matching EndMethod call sits in finally, so it
                // runs on every return below.
                oDiagonosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.BeginMethod);

                // specialisationDetails is dereferenced on nearly every later line, so both the
                // request and its details must be present before anything else runs.
                if (oSpecialisation is null || oSpecialisation.specialisationDetails is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 2));   // MSG 2:  No specialisation object found.
                    return rtn;
                }
                // No message is added here when input validation fails; the method just returns
                // Failed.
                if (oUtility.ValidateInputData(oSpecialisation) != CEnumerator.ReturnCode.Passed)
                {
                    return rtn;
                }
                // If Order is not available, do not proceed further.
                if (oSpecialisation.specialisationDetails.OPERATION_ID == 0)
                {
                    // ORDER_ID must be present and positive. Null, zero or negative values all
                    // fall to the else branch and produce message 11.
                    if (oSpecialisation.specialisationDetails.ORDER_ID.HasValue && oSpecialisation.specialisationDetails.ORDER_ID > 0)
                    {
                        iOrderStatus = oSpecialisation.specialisationDetails.ORDER_ID.Value;
                        oDS = new DataSet();
                        // MakeParm adds an equality filter on ORDER_ID to oDS, and GetRowCount
                        // counts the ORDER_MASTER rows that match it; a count below one means the
                        // order is unknown.
                        CSQLManager.MakeParm(ref oDS, Database.Param.ORDER_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationDetails.ORDER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);  // DB SP DONOT CHANGE
                        if (oDBManager.GetRowCount(Database.Table.ORDER_MASTER, Database.Param.ORDER_ID, oDS) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 11)); // MSG 11: Order with given Order No does not exists.
                            return rtn;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 11)); // MSG 11: Order with given Order No does not exists.
                        return rtn;
                    }

                }
                else // Operation is based depending on specialisation. We have to reasonate based on predefined specialisation.
                {
                    // For a non-zero operation the order is found through the existing order
                    // specialisation, so ORDER_SPECIALISATION_ID must be present and positive.
                    if (oSpecialisation.specialisationDetails.ORDER_SPECIALISATION_ID.HasValue && oSpecialisation.specialisationDetails.ORDER_SPECIALISATION_ID > 0)
                    {
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, Database.Param.ORDER_SPECIALISATION_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationDetails.ORDER_SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        // Reads ORDER_ID from the matching ORDER_SPECIALISATION row into
                        // iOrderStatus. Message 154 needs both a read that does not pass and a
                        // value below one; for example, a failed read that leaves iOrderStatus at
                        // its initial -1 stops here.
                        if (oDBManager.GetFieldValue<int>(Database.Table.ORDER_SPECIALISATION, Database.Param.ORDER_ID, ref iOrderStatus, oDS) != CEnumerator.ReturnCode.Passed && iOrderStatus < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 154));
                            return rtn;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 154));
                        return rtn;
                    }
                    // Writes the resolved order id back so the later checks and the caller see the
                    // order this specialisation belongs to.
                    oSpecialisation.specialisationDetails.ORDER_ID = iOrderStatus;
                }


                // Validate the security before proceeding further.
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Security is checked on the resolved order id, for the Update right, under the
                // current login. A denial returns Failed and adds no message in this method.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Order, iOrderStatus,
                    CEnumerator.Project.Security.Update, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                {
                    return rtn;
                }


                oDSOrder = new DataSet();
                sOrders = new List<string>();
                sOrders.Add(iOrderStatus.ToString());
                // Query 1 of the Projects SQL bank is filled with the order id and cut down to
                // four columns; only PROJECT_ENQUIRY and ORDER_STATUS are read below.
                oDSOrder = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Projects, 1, sOrders), "PROJECT_ENQUIRY, START_DATE, END_DATE, ORDER_STATUS"), false);
                // A null result, no table or no row means the order could not be loaded, which
                // gives message 221 and an immediate return.
                if (oDSOrder is null || oDSOrder.Tables.Count < 1 || oDSOrder.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 221));
                    return rtn;
                }
                // TryParse sets its output to 0 when the text is not a number, so an empty or
                // non-numeric column gives 0 here instead of the -1 set above.
                Int32.TryParse(oDSOrder.Tables[0].Rows[0]["PROJECT_ENQUIRY"].ToString(), out iProEnquiry);
                Int32.TryParse(oDSOrder.Tables[0].Rows[0]["ORDER_STATUS"].ToString(), out iProgId);
                // A completed order does not stop the method. It adds message 103 and clears
                // bFlag, so the remaining checks still run and can add their own messages.
                if (iProgId == (int)CEnumerator.Project.OrderType.Completed)
                {
                    // Message 264 or 265 is fetched as text and passed as the parameter of message
                    // 103. PROJECT_ENQUIRY 0, or an unparseable value since TryParse then yields
                    // 0, selects 264; any other value selects 265.
                    sEnquiry = CMsgManager.GetMessage(CEnumerator.Modules.Projects, iProEnquiry == 0 ? 264 : 265).ToString();
                    Params = new List<string>();
                    Params.Add(sEnquiry);
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 103, Params));
                    bFlag = false;
                }


                // Second pass for the zero operation: now the specialisation id must exist in the
                // master table and must not already be linked to this order.
                if (oSpecialisation.specialisationDetails.OPERATION_ID == 0)
                {
                    if (oSpecialisation.specialisationDetails.SPECIALISATION_ID.HasValue && oSpecialisation.specialisationDetails.SPECIALISATION_ID > 0) {
                        // In the zero branch ORDER_ID was already checked positive and copied into
                        // iOrderStatus, so this sets the same order id again.
                        iOrderStatus = oSpecialisation.specialisationDetails.ORDER_ID.Value;
                        oDS = new DataSet();
                        CSQLManager.MakeParm(ref oDS, Database.Param.SPECIALISATION_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationDetails.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);  // DB SP DONOT CHANGE
                        if (oDBManager.GetRowCount(Database.Table.SPECIALISATION_MASTER, Database.Param.SPECIALISATION_ID, oDS) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 389)); // MSG 389: Specialisation not marked with the given Id.
                            return rtn;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 389)); // MSG 389: Specialisation not marked with the given Id.
                        return rtn;
                    }
                    // Two MakeParm calls combine into one filter on ORDER_ID and
                    // SPECIALISATION_ID; any matching ORDER_SPECIALISATION row means the pair
                    // already exists and the method returns with message 208.
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, Database.Param.ORDER_ID, CEnumerator.DBManager.DataTypes.MinMax, iOrderStatus.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDS, Database.Param.SPECIALISATION_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationDetails.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetRowCount(Database.Table.ORDER_SPECIALISATION, Database.Param.ORDER_SPECIALISATION_ID, oDS) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 208));    // MSG 208:  Specialisation exists for the given Order.
                        return rtn;
                    }
                }
                // Delete checks look at the BOQ header and its items. Both add messages and clear
                // bFlag rather than returning. ORDER_SPECIALISATION_ID.Value throws if the id is
                // null, and the catch then reports it as message 1.
                if (oSpecialisation.specialisationDetails.OPERATION_ID == (int)CEnumerator.CoreOperation.Delete)
                {
                    // BOQ exists check
                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, Database.Param.ORDER_SPECIALISATION_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationDetails.ORDER_SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);  // DB SP DONOT CHANGE
                    // Reads the BOQ_ID of the BOQ header tied to this order specialisation into
                    // iBoqID; message 209 is added whenever that read does not return Passed.
                    if (oDBManager.GetFieldValue<int>(Database.Table.BOQ_HDR, Database.Param.BOQ_ID, ref iBoqID, oDS) != CEnumerator.ReturnCode.Passed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 209));    // MSG 209:  BOQ already exists. New BOQ cannot be created. Open the existing BOQ and edit.
                        bFlag = false;
                    }

                    // BOQ with Item check
                    oDS = new DataSet();
                    // Uses whatever iBoqID holds after the read above; if the read set nothing,
                    // the item count is taken for -1.
                    CSQLManager.MakeParm(ref oDS, Database.Param.BOQ_ID, CEnumerator.DBManager.DataTypes.MinMax, iBoqID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);  // DB SP DONOT CHANGE
                    if (oDBManager.GetRowCount(Database.Table.BOQ_ITEM_DTL, Database.Param.BOQ_ITEM_ID, oDS) > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 209));    // MSG 209:  BOQ already exists. New BOQ cannot be created. Open the existing BOQ and edit.
                        bFlag = false;
                    }
                }
                if (oSpecialisation.specialisationAttachments != null && oSpecialisation.specialisationAttachments.Count > 0)
                {
                    // duplicate entiries

                    IEnumerable<object> secs;
                    // Groups attachments on a five-field key that includes each entry's own
                    // OPERATION_ID; any group of two or more is a duplicate. Three identical
                    // entries make one group, so message 213 is added once, however many copies
                    // there are.
                    secs = oSpecialisation.specialisationAttachments.GroupBy(i => new { i.OBJECT_ID, i.OBJECT_TYPE, i.FILE_NAME, i.FILE_URL, i.OPERATION_ID }).
                        Where(g => g.Count() > 1).
                        Select(g => g.Key);
                    if (secs != null && secs.Count() > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 213));    // MSG 213: Same Attachment mentioned more than one time for the given Order. Duplicate is not allowed.
                        bFlag = false;
                    }
                    // Only attachments whose own operation is Add get the checks below; entries
                    // with any other operation pass through unchecked.
                    for (int i = 0; i < oSpecialisation.specialisationAttachments.Count; i++)
                    {
                        if (oSpecialisation.specialisationAttachments[i].OPERATION_ID == (int)CEnumerator.CoreOperation.Add)
                        {
                            // The existing-link check runs only when the specialisation as a whole
                            // is being updated. It matches ORDER_SPECIALISATION_ID, OBJECT_ID and
                            // OBJECT_TYPE together in ORDER_SPECIALISATION_ATTACHMENTS.
                            if (oSpecialisation.specialisationDetails.OPERATION_ID == (int)CEnumerator.CoreOperation.Update)
                            {
                                oDS = new DataSet();
                                CSQLManager.MakeParm(ref oDS, Database.Param.ORDER_SPECIALISATION_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationDetails.ORDER_SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDS, Database.Param.OBJECT_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationAttachments[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDS, Database.Param.OBJECT_TYPE, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationAttachments[i].OBJECT_TYPE.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                                if (oDBManager.GetRowCount(Database.Table.ORDER_SPECIALISATION_ATTACHMENTS, Database.Param.ORDER_SPECIALISATION_ID, oDS) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 210));    // MSG 210: Attachment already exists for the given Order.
                                    bFlag = false;
                                }
                            }

                            // A master document attachment must name an existing document through
                            // CDocument. OBJECT_ID.Value throws if the id is null, which ends in
                            // the catch.
                            if (oSpecialisation.specialisationAttachments[i].OBJECT_TYPE == (int)CEnumerator.Project.ObjectType.MasterDocument)
                            {
                                CDocument oDocument = new CDocument(ref moBaton);
                                if (!oDocument.IsDocumentExists(oSpecialisation.specialisationAttachments[i].OBJECT_ID.Value))
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 211));    // MSG 211: Document does not exists.
                                    bFlag = false;
                                }
                            }
                            else if (oSpecialisation.specialisationAttachments[i].OBJECT_TYPE == (int)CEnumerator.Project.ObjectType.MediaNonDocument)
                            {
                                // A media attachment needs either a positive OBJECT_ID that
                                // matches a FILE_INDEX row, or, with no usable id, both a
                                // FILE_NAME and a FILE_URL.
                                if (oSpecialisation.specialisationAttachments[i].OBJECT_ID.HasValue && oSpecialisation.specialisationAttachments[i].OBJECT_ID > 0)
                                {
                                    oDS = new DataSet();
                                    CSQLManager.MakeParm(ref oDS, Database.Param.FILE_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationAttachments[i].OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);  // DB SP DONOT CHANGE
                                    if (oDBManager.GetRowCount(Database.Table.FILE_INDEX, Database.Param.FILE_ID, oDS) < 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 212));    // MSG 212: Media does not exists. Media is required when none-document media is selected.
                                        bFlag = false;
                                    }
                                }
                                else
                                {
                                    // The null tests come first, so the short-circuit OR never
                                    // reads Length on a null string; an empty string fails the
                                    // same way as a null one.
                                    if (oSpecialisation.specialisationAttachments[i].FILE_NAME is null || oSpecialisation.specialisationAttachments[i].FILE_URL is null || oSpecialisation.specialisationAttachments[i].FILE_NAME.Length <= 0 || oSpecialisation.specialisationAttachments[i].FILE_URL.Length <= 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 212));    // MSG 212: Media does not exists. Media is required when none-document media is selected.
                                        bFlag = false;
                                    }
                                }

                                // Only media attachments need a description here; a null or empty
                                // one adds message 213 and clears bFlag.
                                if (oSpecialisation.specialisationAttachments[i].ATTACHMENT_DESCRIPTION is null || oSpecialisation.specialisationAttachments[i].ATTACHMENT_DESCRIPTION.Length < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 213));    // MSG 213: Same Attachment mentioned more than one time for the given Order. Duplicate is not allowed.
                                    bFlag = false;
                                }
                            }
                        }
                    }
                }
                if (oSpecialisation.specialisationAreas != null && oSpecialisation.specialisationAreas.Count > 0)
                {
                    // duplicate entiries
                    IEnumerable<object> secs;
                    // The duplicate key is the area id together with the entry's operation, so the
                    // same area listed once with each of two different operations does not count
                    // as a duplicate.
                    secs = oSpecialisation.specialisationAreas.GroupBy(i => new { i.ORD_AREA_ID, i.OPERATION_ID }).
                        Where(g => g.Count() > 1).
                        Select(g => g.Key);
                    if (secs != null && secs.Count() > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 215));    // MSG 215: Same Area mentioned more than one time for the given Order. Duplicate is not allowed.
                        bFlag = false;
                    }
                    for (int i = 0; i < oSpecialisation.specialisationAreas.Count; i++)
                    {
                        // Only area entries marked Update are checked against the database;
                        // entries with other operations are only part of the duplicate test above.
                        if (oSpecialisation.specialisationAreas[i].OPERATION_ID == (int)CEnumerator.CoreOperation.Update)
                        {
                            /// Check whether the record is there in the Order Area; if Yes, Move forward
                            oDS = new DataSet();
                            // The area must belong to the resolved order: ORDER_ID and ORD_AREA_ID
                            // must together match an ORDER_AREA row.
                            CSQLManager.MakeParm(ref oDS, Database.Param.ORDER_ID, CEnumerator.DBManager.DataTypes.MinMax, iOrderStatus.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDS, Database.Param.ORD_AREA_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationAreas[i].ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBManager.GetRowCount(Database.Table.ORDER_AREA, Database.Param.ORD_AREA_ID, oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 216));    // MSG 216: Specialisation Area record not found in Order Area record. Record not found.
                                bFlag = false;
                            }
                            // This block sits inside the Update test for the area entry, so it
                            // runs only when the area entry is Update and the specialisation
                            // details are Add.
                            if (oSpecialisation.specialisationDetails.OPERATION_ID == (int)CEnumerator.CoreOperation.Add)
                            {
                                oDS = new DataSet();
                                CSQLManager.MakeParm(ref oDS, Database.Param.ORDER_SPECIALISATION_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationDetails.ORDER_SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDS, Database.Param.ORD_AREA_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationAreas[i].ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                                if (oDBManager.GetRowCount(Database.Table.ORDER_SPECIALISATION_AREA, Database.Param.ORD_AREA_ID, oDS) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 217));    // MSG 217: Order Specialisation Area record already exists. New record cannot be added. Kindly edit the record.  ORDER_SPECIALISATION_AREA
                                    bFlag = false;
                                }
                            }
                        }
                    }
                }
                /// Check Order Resources

                if (oSpecialisation.specialisationResources != null && oSpecialisation.specialisationResources.Count > 0)
                {
                    // duplicate entiries
                    IEnumerable<object> secs;
                    // Resources are duplicates when both USER_ID and the entry's own operation
                    // repeat.
                    secs = oSpecialisation.specialisationResources.GroupBy(i => new { i.USER_ID, i.OPERATION_ID }).
                        Where(g => g.Count() > 1).
                        Select(g => g.Key);
                    if (secs != null && secs.Count() > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 218));    // MSG 218: Same Login Name mentioned more than one time for the given Order. Duplicate is not allowed.
                        bFlag = false;
                    }

                    for (int i = 0; i < oSpecialisation.specialisationResources.Count; i++)
                    {
                        // Only resources being added are checked; the existing-row test below
                        // applies only when the specialisation details are an Update.
                        if (oSpecialisation.specialisationResources[i].OPERATION_ID == (int)CEnumerator.CoreOperation.Add)
                        {
                            if (oSpecialisation.specialisationDetails.OPERATION_ID == (int)CEnumerator.CoreOperation.Update)
                            {
                                oDS = new DataSet();
                                CSQLManager.MakeParm(ref oDS, Database.Param.ORDER_SPECIALISATION_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationDetails.ORDER_SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDS, Database.Param.USER_ID, CEnumerator.DBManager.DataTypes.MinMax, oSpecialisation.specialisationResources[i].USER_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                                if (oDBManager.GetRowCount(Database.Table.ORDER_SPECIALISATION_RESOURCES, Database.Param.USER_ID, oDS) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 219));    // MSG 219: Order Specialisation Resources record already exists. New record cannot be added. Kindly edit the record. 
                                    bFlag = false;
                                }
                            }
                            // Add Order Resource check for the specific order - Login Name Mapping
                            oMaster = new CMaster(ref moBaton);
                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, Database.Param.ORDER_ID, CEnumerator.DBManager.DataTypes.MinMax, iOrderStatus.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            // The user's login name is looked up from USER_ID through CMaster and
                            // matched, together with the order id, against ORDER_RESOURCES. A user
                            // must already be mapped to the order before being added to one of its
                            // specialisations.
                            CSQLManager.MakeParm(ref oDS, Database.Param.LOGIN_NAME, CEnumerator.DBManager.DataTypes.Varchar, oMaster.GetUserLoginName(oSpecialisation.specialisationResources[i].USER_ID.Value), CEnumerator.DBManager.DBOperators.EqualTo);

                            if (oDBManager.GetRowCount(Database.Table.ORDER_RESOURCES, Database.Param.LOGIN_NAME, oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 220));    // MSG 220: Login Name not mapped in Order Resources. Add the Login mapping in Order Resource.
                                bFlag = false;
                            }
                        }
                    }
                }

                // bFlag is still true only if no collecting check failed; failures that return
                // early never reach this line.
                if (bFlag)
                {
                    rtn = CEnumerator.ReturnCode.Passed;
                }

            }
            catch (Exception oException)
            {
                // Any exception is turned into message 1 carrying the exception text, including a
                // null Value access on an id, a database failure or a lookup error, and rtn stays
                // Failed.
                Params = new List<string>();
                Params.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 1, Params));     // MSG 1:   ERR:: {0}
            }
            finally
            {
                // Runs on every exit, including each early return and the exception path, so every
                // BeginMethod is matched by an EndMethod.
                oDiagonosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                // Setting the locals to null only drops these references. oMaster is still null
                // here unless a resource with the Add operation was checked.
                oDiagonosis = null;
                oDBManager = null;
                oUtility = null;
                oMaster = null;

                Params = null;
            }

            // Runs after finally. The result is Failed unless every check left bFlag true.
            return rtn;
        }

    }
}
