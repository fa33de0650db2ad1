/*
 * Resets a part and records batches of part changes through the Wrench database layer.
 * ResetPartAsync runs three helper steps in a short-circuit chain, and removes the part's stored
 * documents through the file manager between the reset step and the business-object delete. Push
 * walks each incoming Part, turns the part and selected child rows into XML documents, and appends
 * each one under a procedure name to a single CDBManager shared across the whole call. Each method
 * brackets its work with START and END diagnosis calls on the shared baton. Failures are wrapped
 * and captured on that baton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Wrench_DataContract.Part;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CPart
    {
        /// <summary>
        /// Returns null on every path, so the outcome is visible only through what is captured on
        /// moBaton. The START diagnosis is logged before the try, and the END in finally runs
        /// whether the steps succeed, stop early or throw.
        /// </summary>
        public async Task<int?> ResetPartAsync(int piPartId)
		{
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
			Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
			try
			{
                Wrench_FileManager.CService2 oFM = new Wrench_FileManager.CService2(ref this.moBaton);

				// The empty branches make this a short-circuit chain. A false from Radar_ResetPart
				// stops everything, and a false from SQLBank_ResetPart skips both delete steps.
				// The document and business-object deletes run only when both helpers return true.
				if (!Radar_ResetPart(piPartId))
				{
				}
				else if (!SQLBank_ResetPart(piPartId))
				{
				}
				else
				{
                    // The file-manager document delete is awaited before
                    // SQLBank_DeleteAllBusinessObjects runs. An exception here skips that database
                    // step and lands in the catch below.
                    await oFM.DeleteAllPartDocumentsAsync(piPartId);

                    if (!SQLBank_DeleteAllBusinessObjects(piPartId))
					{
					}
				}
			}
			catch (Exception actualException)
			{
				// The original exception is kept as the inner exception, so the underlying cause
				// stays attached when it is captured.
				Exception exception = new Exception("Could not reset the Part", actualException);
				this.moBaton.Capture(exception);
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
				oDBManager = null;
				oDiagnostics = null;
			}
			return null;
		}

		/// <summary>
		/// Reports success unless an exception is raised inside the try. Any failure is captured on
		/// the baton and returned as false, which ends ResetPartAsync's chain.
		/// </summary>
		private bool Radar_ResetPart(int piPartId)
		{
			Wrench_Utilities.CDiagnostics cDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			cDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
			bool result;
			try
			{
				result = true;
			}
			catch (Exception ex)
			{
				Exception ex2 = new Exception("Could not complete Radar_Reset", ex);
				this.moBaton.Capture(ex2);
				result = false;
			}
			finally
			{
				cDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
				cDiagnostics = null;
			}
			return result;
		}
		/// <summary>
		/// Builds a one-parameter DataSet that matches PART_ID equal to piPartId. Returns true when
		/// building succeeds, and false with the exception captured if MakeParm throws.
		/// </summary>
		private bool SQLBank_ResetPart(int piPartId)
		{
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
			DataSet args = null;
			bool result;
			try
			{
				args = new DataSet();
				CSQLManager.MakeParm(ref args, "PART_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, piPartId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
				result = true;
			}
			catch (Exception ex)
			{
				Exception ex2 = new Exception("Could not complete SQLBank_ResetPart", ex);
				this.moBaton.Capture(ex2);
				result = false;
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
				args = null;
				oDiagnostics = null;
			}
			return result;
		}

		/// <summary>
		/// Builds the same PART_ID equality filter as SQLBank_ResetPart and hands it to a fresh
		/// CDBManager's DeleteDataSet for the PART_DOCUMENTS table. A throw from either step is
		/// captured and returned as false; ResetPartAsync takes no further step on either result.
		/// </summary>
		private bool SQLBank_DeleteAllBusinessObjects(int piPartId)
		{
			Wrench_Utilities.CDiagnostics cDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			cDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
			DataSet oDataSet = null;
			bool result;
			try
			{
				oDataSet = new DataSet();
				CSQLManager.MakeParm(ref oDataSet, "PART_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, piPartId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
				Wrench_Utilities.CDBManager cDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
				cDBManager.DeleteDataSet("PART_DOCUMENTS", Wrench_Shared.CEnumerator.DBManager.DBOperators.IN, oDataSet, "IDOC_ID", 0);
				result = true;
			}
			catch (Exception ex)
			{
				Exception ex2 = new Exception("Could not complete SQLBank_DeleteAllBusinessObjects", ex);
				this.moBaton.Capture(ex2);
				result = false;
			}
			finally
			{
				cDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
				oDataSet = null;
				cDiagnostics = null;
			}
			return result;
		}

		/// <summary>
		/// Returns true only when every part and its child rows have been appended without an
		/// exception. A null poRecords makes the foreach throw, so the method returns false with
		/// the error captured. An exception midway stops the loop, and calls already appended for
		/// earlier parts are not removed here.
		/// </summary>
		public bool Push(List<Part> poRecords)
        {
			Wrench_Utilities.CDiagnostics cDiagnostics = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
			cDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);
			bool result;
			try
			{
				// One manager instance, passed by ref, receives every AppendProc call for all
				// parts. The part rows and child rows therefore accumulate on the same object in
				// the order they are appended below.
				Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
				foreach (Wrench_DataContract.Part.Part oPart in poRecords)
				{
					XDoc oXDoc = new XDoc(ref this.moBaton);
					oXDoc.ResetDoc(oPart, true);
					XEle xEle = oXDoc.SetEle(oPart, ".XMLDATA");
					// The part itself is appended first, as an UPDATE under "Part", ahead of all
					// its child-row calls.
					xEle.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part");
					oXDoc = null;

					// Null child collections are skipped. Each collection selects rows by its own
					// OPERATION_ID codes, and where a collection has both kinds, its delete calls
					// are appended before its insert calls.
					if (oPart.PartDocuments != null)
					{
						List<PartDocuments> oPartDocs = (from a in oPart.PartDocuments
														 where a.OPERATION_ID == new int?(11)
														 select a).ToList<PartDocuments>();
						// Picks rows whose IDOC_ID is shared by another row in the list: Except
						// drops a, and anything Equal to it, before the Any test. With three
						// distinct rows carrying IDOC_ID 5, 5 and 7, both 5 rows are appended and
						// the 7 row is not. Every delete selection below uses this same shared-key
						// test.
						foreach (PartDocuments pd in oPartDocs.Where(a => oPartDocs.Except(new List<PartDocuments> { a }).Any(x => x.IDOC_ID == a.IDOC_ID)))
						{
							XDoc oXDoc2 = new XDoc(ref this.moBaton);
							oXDoc2.ResetDoc(pd, true);
							XEle xEle2 = oXDoc2.SetEle(pd, ".XMLDATA");
							xEle2.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part_Delete_PartDocuments");
							oXDoc2 = null;
						}
					}
					if (oPart.PartRelatedItems != null)
					{
						// Delete candidates must carry OPERATION_ID 12 and point back at this
						// part's own PART_ID. They then pass the shared-key test on
						// RELATED_PART_ID.
						List<PartRelatedItems> oPartRelatedItems = (from a in oPart.PartRelatedItems
																	where a.OPERATION_ID == new int?(12) && a.RELATED_PART_ID == oPart.PART_ID
																	select a).ToList<PartRelatedItems>();
						foreach (PartRelatedItems pd2 in oPartRelatedItems.Where(a => oPartRelatedItems.Except(new List<PartRelatedItems> { a }).Any(x => x.RELATED_PART_ID == a.RELATED_PART_ID)))
						{
							XDoc oXDoc2 = new XDoc(ref this.moBaton);
							oXDoc2.ResetDoc(pd2, true);
							XEle xEle2 = oXDoc2.SetEle(pd2, ".XMLDATA");
							xEle2.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part_Delete_PartRelatedItem");
							oXDoc2 = null;
						}
						List<PartRelatedItems> oPartRelatedItems2 = (from a in oPart.PartRelatedItems
																	 where a.OPERATION_ID == new int?(13)
																	 select a).ToList<PartRelatedItems>();
						// The outer loop yields one RELATED_PART_ID for each op-13 row that points
						// at another part with RELATION_TYPE 1, duplicates included. The inner
						// Where then returns every op-13 row with that id, whatever its
						// RELATION_TYPE.
						foreach (int iPartId in from x in oPartRelatedItems2
												where x.RELATED_PART_ID != oPart.PART_ID && x.RELATION_TYPE == 1
												select x.RELATED_PART_ID)
						{
							// iPartId already differs from PART_ID, so a is itself in source
							// whenever its id matches, and the Any test reduces to that id match.
							// With PART_ID 3 and op-13 rows (8, type 1), (8, type 2) and (9, type
							// 1), the outer ids are 8 then 9. That appends both 8 rows, then the 9
							// row.
							foreach (PartRelatedItems pd3 in oPartRelatedItems2.Where(delegate (PartRelatedItems a)
							{
								if (a.RELATED_PART_ID == iPartId)
								{
									IEnumerable<PartRelatedItems> source = from x in oPartRelatedItems2
																		   where x.RELATED_PART_ID != oPart.PART_ID
																		   select x;
									Func<PartRelatedItems, bool> predicate = delegate (PartRelatedItems x)
									{
										int relatedPartId = x.RELATED_PART_ID;
										PartRelatedItems partRelatedItems = a;
										return partRelatedItems != null && relatedPartId == partRelatedItems.RELATED_PART_ID;
									};
									return source.Any(predicate);
								}
								return false;
							}))
							{
								XDoc oXDoc2 = new XDoc(ref this.moBaton);
								oXDoc2.ResetDoc(pd3, true);
								XEle xEle2 = oXDoc2.SetEle(pd3, ".XMLDATA");
								xEle2.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part_Insert_PartRelatedItem");
								oXDoc2 = null;
							}
						}
					}
					if (oPart.PartSourceVendorDetails != null)
					{
						// Vendor deletes take OPERATION_ID 14 rows whose VENDOR_ID is shared by
						// another such row. Inserts take OPERATION_ID 15.
						List<PartSourceVendorDetails> oPartVendors = (from a in oPart.PartSourceVendorDetails
																	  where a.OPERATION_ID == new int?(14)
																	  select a).ToList<PartSourceVendorDetails>();
						foreach (PartSourceVendorDetails oVendor in oPartVendors.Where(a => oPartVendors.Except(new List<PartSourceVendorDetails> { a }).Any(x => x.VENDOR_ID == a.VENDOR_ID)))
						{
							XDoc oXDoc2 = new XDoc(ref this.moBaton);
							oXDoc2.ResetDoc(oVendor, true);
							XEle xEle2 = oXDoc2.SetEle(oVendor, ".XMLDATA");
							xEle2.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part_Delete_Vendor");
							oXDoc2 = null;
						}
						List<PartSourceVendorDetails> oPartVendors2 = (from a in oPart.PartSourceVendorDetails
																	   where a.OPERATION_ID == new int?(15)
																	   select a).ToList<PartSourceVendorDetails>();
						// Vendor ids are visited in ascending PART_VENDOR_ID order, and OrderBy
						// keeps ties in list order, so inserts are appended in that order. With
						// PART_VENDOR_ID 2 for vendor 40 and 1 for vendor 30, vendor 30's rows go
						// first.
						foreach (int iVendorId in from x in oPartVendors2.OrderBy(x => x.PART_VENDOR_ID)
												  select x.VENDOR_ID)
						{
							// A row qualifies when its VENDOR_ID equals the current id and is
							// nonzero, because a itself then satisfies the Any test. Rows with
							// VENDOR_ID 0 are never appended. A vendor id carried by n rows is
							// visited n times, so each of its rows is appended n times.
							foreach (PartSourceVendorDetails oVendor2 in oPartVendors2.Where(delegate (PartSourceVendorDetails a)
							{
								if (a.VENDOR_ID == iVendorId)
								{
									IEnumerable<PartSourceVendorDetails> source2 = from x in oPartVendors2
																				   where x.VENDOR_ID != 0
																				   select x;
									Func<PartSourceVendorDetails, bool> predicate2 = delegate (PartSourceVendorDetails x)
									{
										int vendorId = x.VENDOR_ID;
										PartSourceVendorDetails partSourceVendorDetails = a;
										return partSourceVendorDetails != null && vendorId == partSourceVendorDetails.VENDOR_ID;
									};
									return source2.Any(predicate2);
								}
								return false;
							}))
							{
								XDoc oXDoc2 = new XDoc(ref this.moBaton);
								oXDoc2.ResetDoc(oVendor2, true);
								XEle xEle2 = oXDoc2.SetEle(oVendor2, ".XMLDATA");
								xEle2.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part_Insert_Vendor");
								oXDoc2 = null;
							}
						}
					}
					if (oPart.PartOrders != null)
					{
						// Orders use OPERATION_ID 20 for deletes and 21 for inserts, keyed on
						// PART_ORDER_ID, with the shared-key test for deletes.
						List<PartOrders> oPartOrders = (from a in oPart.PartOrders
														where a.OPERATION_ID == new int?(20)
														select a).ToList<PartOrders>();
						foreach (PartOrders oOrder in oPartOrders.Where(a => oPartOrders.Except(new List<PartOrders> { a }).Any(x => x.PART_ORDER_ID == a.PART_ORDER_ID)))
						{
							XDoc oXDoc2 = new XDoc(ref this.moBaton);
							oXDoc2.ResetDoc(oOrder, true);
							XEle xEle2 = oXDoc2.SetEle(oOrder, ".XMLDATA");
							xEle2.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part_Delete_PartOrder");
							oXDoc2 = null;
						}
						List<PartOrders> oPartOrders2 = (from a in oPart.PartOrders
														 where a.OPERATION_ID == new int?(21)
														 select a).ToList<PartOrders>();
						foreach (int iPartOrderId in from x in oPartOrders2
													 select x.PART_ORDER_ID)
						{
							// This works as the vendor insert does, without the ordering. Ids are
							// visited in list order, a row needs a nonzero PART_ORDER_ID, and each
							// row is appended once for every row carrying its id.
							foreach (PartOrders oOrder2 in oPartOrders2.Where(delegate (PartOrders a)
							{
								if (a.PART_ORDER_ID == iPartOrderId)
								{
									IEnumerable<PartOrders> source3 = from x in oPartOrders2
																	  where x.PART_ORDER_ID != 0
																	  select x;
									Func<PartOrders, bool> predicate3 = delegate (PartOrders x)
									{
										int partOrderId = x.PART_ORDER_ID;
										PartOrders partOrders = a;
										return partOrders != null && partOrderId == partOrders.PART_ORDER_ID;
									};
									return source3.Any(predicate3);
								}
								return false;
							}))
							{
								XDoc oXDoc2 = new XDoc(ref this.moBaton);
								oXDoc2.ResetDoc(oOrder2, true);
								XEle xEle2 = oXDoc2.SetEle(oOrder2, ".XMLDATA");
								xEle2.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part_Insert_PartOrder");
								oXDoc2 = null;
							}
						}
					}
					if (oPart.PartUOMConvFactor != null)
					{
						// Conversion factors use OPERATION_ID 22 for deletes and 23 for inserts,
						// keyed on PART_UOM_CFCT_ID.
						List<PartUOMConvFactor> oPartUOMConvFactor = (from a in oPart.PartUOMConvFactor
																	  where a.OPERATION_ID == new int?(22)
																	  select a).ToList<PartUOMConvFactor>();
						foreach (PartUOMConvFactor oUOM in oPartUOMConvFactor.Where(a => oPartUOMConvFactor.Except(new List<PartUOMConvFactor> { a }).Any(x => a.PART_UOM_CFCT_ID == x.PART_UOM_CFCT_ID)))
						{
							XDoc oXDoc2 = new XDoc(ref this.moBaton);
							oXDoc2.ResetDoc(oUOM, true);
							XEle xEle2 = oXDoc2.SetEle(oUOM, ".XMLDATA");
							xEle2.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part_Delete_UOM");
							oXDoc2 = null;
						}
						List<PartUOMConvFactor> oPartUOMConvFactor2 = (from a in oPart.PartUOMConvFactor
																	   where a.OPERATION_ID == new int?(23)
																	   select a).ToList<PartUOMConvFactor>();
						foreach (int iPartOrderId2 in from x in oPartUOMConvFactor2
													  select x.PART_UOM_CFCT_ID)
						{
							// As with orders, a row is appended only when its PART_UOM_CFCT_ID is
							// nonzero, once for every row sharing that id.
							foreach (PartUOMConvFactor oUOM2 in oPartUOMConvFactor2.Where(delegate (PartUOMConvFactor a)
							{
								if (a.PART_UOM_CFCT_ID == iPartOrderId2)
								{
									IEnumerable<PartUOMConvFactor> source4 = from x in oPartUOMConvFactor2
																			 where x.PART_UOM_CFCT_ID != 0
																			 select x;
									Func<PartUOMConvFactor, bool> predicate4 = delegate (PartUOMConvFactor x)
									{
										int partUOMCFCTID = x.PART_UOM_CFCT_ID;
										PartUOMConvFactor partUOMConvFactor = a;
										return partUOMConvFactor != null && partUOMCFCTID == partUOMConvFactor.PART_UOM_CFCT_ID;
									};
									return source4.Any(predicate4);
								}
								return false;
							}))
							{
								XDoc oXDoc2 = new XDoc(ref this.moBaton);
								oXDoc2.ResetDoc(oUOM2, true);
								XEle xEle2 = oXDoc2.SetEle(oUOM2, ".XMLDATA");
								xEle2.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part_Insert_UOM");
								oXDoc2 = null;
							}
						}
                    }
					if (oPart.PartPlant != null)
					{
						// Plant deletes take OPERATION_ID 16 or 17 and compare the COMPANY_ID and
						// PLANT_ID pair. Two rows count as sharing a key only when both ids match.
						List<PartPlant> oPartPlant = (from a in oPart.PartPlant
													  where a.OPERATION_ID == new int?(16) || a.OPERATION_ID == new int?(17)
													  select a).ToList<PartPlant>();
						foreach (PartPlant oPlant in oPartPlant.Where(a => oPartPlant.Except(new List<PartPlant> { a }).Any(x => x.COMPANY_ID == a.COMPANY_ID && x.PLANT_ID == a.PLANT_ID)))
						{
							XDoc oXDoc2 = new XDoc(ref this.moBaton);
							oXDoc2.ResetDoc(oPlant, true);
							XEle xEle2 = oXDoc2.SetEle(oPlant, ".XMLDATA");
							xEle2.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part_Delete_Plant");
							oXDoc2 = null;
						}
						// Inserts take OPERATION_ID 17, 18 or 19, so an op-17 row can be appended
						// both as a delete above and as an insert here.
						List<PartPlant> oPartPlant2 = (from a in oPart.PartPlant
													   where a.OPERATION_ID == new int?(17) || a.OPERATION_ID == new int?(19) || a.OPERATION_ID == new int?(18)
													   select a).ToList<PartPlant>();
						foreach (int companyId in from x in oPartPlant2
												  select x.COMPANY_ID)
						{
							foreach (int plantId in from x in oPartPlant2
													where x.COMPANY_ID == companyId
													select x.PLANT_ID)
							{
								// A row qualifies when it matches the current company and plant
								// and both ids are nonzero, since a is then in source. A row is
								// appended once for every pairing of a row with its company and a
								// row with its company and plant. Rows (1,10) and (1,11) visit
								// company 1 twice, and each visit yields plants 10 and 11, so each
								// row is appended twice.
								foreach (PartPlant oPlant2 in oPartPlant2.Where(delegate (PartPlant a)
								{
									if (a.COMPANY_ID == companyId && a.PLANT_ID == plantId)
									{
										IEnumerable<PartPlant> source5 = from x in oPartPlant2
																		 where x.COMPANY_ID != 0 && x.PLANT_ID != 0
																		 select x;
										Func<PartPlant, bool> predicate5 = delegate (PartPlant x)
										{
											int plantId2 = x.PLANT_ID;
											PartPlant partPlant = a;
											if (partPlant != null)
											{
												int? num6 = new int?(partPlant.PLANT_ID);
												if (plantId2 == num6.GetValueOrDefault() && num6 != null)
												{
													int companyId2 = x.COMPANY_ID;
													partPlant = a;
													return partPlant != null && companyId2 == partPlant.COMPANY_ID;
												}
											}
											return false;
										};
										return source5.Any(predicate5);
									}
									return false;
								}))
								{
									XDoc oXDoc2 = new XDoc(ref this.moBaton);
									oXDoc2.ResetDoc(oPlant2, true);
									XEle xEle2 = oXDoc2.SetEle(oPlant2, ".XMLDATA");
									xEle2.ParentDoc.AppendProc(ref oDBManager, Wrench_Shared.CEnumerator.DBOperationMode.UPDATE, "Part_Insert_Plant");
									oXDoc2 = null;
								}
							}
						}
					}
				}
				result = true;
			}
			catch (Exception ex)
			{
				// The loop stops at the failing part. The wrapped exception keeps the original as
				// its inner exception, and false is returned.
				Exception ex2 = new Exception("Could not push Qorus parts", ex);
				this.moBaton.Capture(ex2);
				result = false;
			}
			finally
			{
				cDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
				cDiagnostics = null;
			}
			return result;
		}
	}
}
