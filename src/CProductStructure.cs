/*
 * Reads a bill of materials' BOM_STATUS from BOM_HDR and returns it as a ProductStructure.Status.
 * Each failure case throws a NucleusException carrying a BOM_STRUCTURE message.
 */
using System.Data;

namespace PelvaNix
{
	internal class CProductStructure
	{
		/// <summary>
		/// Baton passed to every diagnostics and database helper this class creates.
		/// </summary>
		private Wrench_Shared.CBaton moBaton;

		public CProductStructure(ref Wrench_Shared.CBaton roBaton)
		{
			moBaton = roBaton;
		}

		/// <summary>
		/// Gets the status of a bom
		/// </summary>
		public Wrench_Shared.CEnumerator.ProductStructure.Status GetStatus(int iBOMId)
		{
			Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
			Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
			Wrench_Shared.CEnumerator.ProductStructure.Status result = 0;
			DataSet argsDS = null;
			// -1 marks "no value read". If GetFieldValue reports OK but leaves -1, message 15 is
			// thrown.
			int iStatus = -1;

			try
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.START);

				if (iBOMId > 0)
				{
					argsDS = new DataSet();
					Wrench_SQLBank.CSQLManager.MakeParm(ref argsDS, "BOM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iBOMId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);

					// The lookup filters on BOM_ID equal to iBOMId, and a non-OK return code
					// throws message 13. A stored status of 2 is cast straight to the enum value
					// 2.
					if (oDBManager.GetFieldValue<int>("BOM_HDR", "BOM_STATUS", ref iStatus, argsDS) == Wrench_Shared.CEnumerator.ReturnCode.OK)
					{
						if (iStatus != -1)
						{
							result = (Wrench_Shared.CEnumerator.ProductStructure.Status)iStatus;
						}
						else
						{
							throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOM_STRUCTURE, 15, null));
						}
					}
					else
					{
						throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOM_STRUCTURE, 13, null));
					}
				}
				else
				{
					// Ids of zero or below throw message 1 before any database call. There is no
					// catch, so every exception reaches the caller after finally logs END.
					throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BOM_STRUCTURE, 1, null));
				}
			}
			finally
			{
				oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.END);
				argsDS = null;
				oDBManager = null;
				oDiagnostics = null;
			}

			return result;
		}

	}
}
