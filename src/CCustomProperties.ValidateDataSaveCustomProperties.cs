/*
 * Validates the input DataSet for save, remove and revise requests on custom properties before
 * further processing. Each validator first rejects a null DataSet, or one with too few tables, by
 * throwing. Its own catch turns that into a general-error message. Otherwise it hands the
 * INPUT_MAIN table to CTools.ValidateInputDataTable, with a list of mandatory columns and a list
 * of columns to check for uniqueness. Messages from that check are gathered locally and appended
 * to the shared moBaton.Messages in the finally block. The returned code is SuccessNoDataReturned
 * when everything passes and Error otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_SQLBank;

namespace PelvaNix
{
  public partial class CCustomProperties
  {
		#region ValidatePrivates

		/// <summary>
		/// Save input needs at least two tables. Unlike remove and revise, it also requires
		/// OBJECT_REV_NO in INPUT_MAIN.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataSaveCustomProperties(DataSet oDsInput)
		{
			CDiagnostics								oDiagnostics								= new CDiagnostics(ref moBaton);
			string											strLocalInputMainTable			= string.Empty;
			string											strMandatoryInputMainColumns= string.Empty;
			string											strUniqueInputColumns				= string.Empty;
			List<CMessage>							oMessages										= null;
			List<string>								strMessageContent						= null;
			// Starts at SuccessNoDataReturned and is only ever changed to Error, so a validation
			// that passes returns this default.
			CEnumerator.ReturnCode			enumResult									= CEnumerator.ReturnCode.SuccessNoDataReturned;

				
			try
			{			
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
				
				// Thrown rather than returned so that the catch below reports it; the exception
				// text becomes the parameter of the general-error message.
				if ( oDsInput == null )
					{	throw new NucleusException( CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC,(int)CEnumerator.BIZLOGIC_MSGS_PACKAGE_CUSTOMPROPERTIES.DATASET_NULLORNOTENOUGHDATA, null, CommonConstants.PRIMARY) );	}

				if ( oDsInput.Tables.Count < 2 )
					{	throw new NucleusException( CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_CUSTOMPROPERTIES,(int)CEnumerator.BIZLOGIC_MSGS_PACKAGE_CUSTOMPROPERTIES.REMOVECUSTOMPROPERTIES_DATASET_NOTENOUGHDATA, null, CommonConstants.PRIMARY) );	}

				// Created only after the DataSet checks, so when those throw it is still null and
				// the finally block appends nothing from it.
				oMessages = new List<CMessage>();			
				CTools							oTools						= new CTools(ref moBaton);			

				strLocalInputMainTable				= "INPUT_MAIN";
				strMandatoryInputMainColumns	= "PROCESS_ID,OBJECT_TYPE,OBJECT_ID,OBJECT_REV_NO";
				// OBJECT_REV_NO is mandatory above but is not in this list, so it plays no part in
				// the uniqueness check.
				strUniqueInputColumns					= "PROCESS_ID,OBJECT_TYPE,OBJECT_ID";

				// Passes oMessages and oDsInput by reference; the helper adds any problems it
				// finds to oMessages, and a false result marks the whole validation as failed.
				if ( !oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref oDsInput, strLocalInputMainTable, strMandatoryInputMainColumns, strUniqueInputColumns, null) )
				{	enumResult = CEnumerator.ReturnCode.Error;	}

			}
			catch ( Exception ex )
			{	
				enumResult = CEnumerator.ReturnCode.Error;								
				strMessageContent = new List<string>();
				strMessageContent.Add( ex.Message );
				// This message goes into moBaton.Messages directly, so it lands ahead of any
				// validation messages that the finally block appends afterwards.
				moBaton.Messages.Add( CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BIZLOGIC_MSGS_PACKAGE_CUSTOMPROPERTIES.EXCEPTION_GENERALERROR, strMessageContent	) );
			}
			finally
			{ 
				// Runs on both the success and the exception path, so messages collected before an
				// exception inside the helper still reach the baton.
				if( oMessages != null && oMessages.Count > 0 )
				{
					moBaton.Messages.AddRange( oMessages );
				}

				// Placed in finally so it always pairs with the start-of-method diagnosis, whether
				// validation passed, failed or threw.
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod); 
				oDiagnostics				= null;			
				strLocalInputMainTable							= null;
				strMandatoryInputMainColumns				= null;
				strUniqueInputColumns								= null;
				oMessages														= null;
				strMessageContent										= null;
			}

			return enumResult;
		}		


		/// <summary>
		/// Remove input needs only one table. INPUT_MAIN must carry PROCESS_ID, OBJECT_TYPE and
		/// OBJECT_ID, and the same three columns are checked for uniqueness.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataRemoveCustomProperties(DataSet oDsInput)
		{
			CDiagnostics								oDiagnostics								= new CDiagnostics(ref moBaton);
			string											strLocalInputMainTable			= string.Empty;
			string											strMandatoryInputMainColumns= string.Empty;
			string											strUniqueInputColumns				= string.Empty;
			List<CMessage>							oMessages										= null;
			List<string>								strMessageContent						= null;
			CEnumerator.ReturnCode			enumResult									= CEnumerator.ReturnCode.SuccessNoDataReturned;

				
			try
			{			
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
				
				if ( oDsInput == null )
					{	throw new NucleusException( CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC,(int)CEnumerator.BIZLOGIC_MSGS_PACKAGE_CUSTOMPROPERTIES.DATASET_NULLORNOTENOUGHDATA, null, CommonConstants.PRIMARY) );	}

				if ( oDsInput.Tables.Count < 1 )
					{	throw new NucleusException( CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_CUSTOMPROPERTIES,(int)CEnumerator.BIZLOGIC_MSGS_PACKAGE_CUSTOMPROPERTIES.REMOVECUSTOMPROPERTIES_DATASET_NOTENOUGHDATA, null, CommonConstants.PRIMARY) );	}

				oMessages = new List<CMessage>();			
				CTools							oTools						= new CTools(ref moBaton);			

				strLocalInputMainTable				= "INPUT_MAIN";
				strMandatoryInputMainColumns	= "PROCESS_ID,OBJECT_TYPE,OBJECT_ID";
				strUniqueInputColumns					= "PROCESS_ID,OBJECT_TYPE,OBJECT_ID";

				if ( !oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref oDsInput, strLocalInputMainTable, strMandatoryInputMainColumns, strUniqueInputColumns, null) )
				{	enumResult = CEnumerator.ReturnCode.Error;	}

			}
			catch ( Exception ex )
			{	
				enumResult = CEnumerator.ReturnCode.Error;								
				strMessageContent = new List<string>();
				strMessageContent.Add( ex.Message );
				moBaton.Messages.Add( CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BIZLOGIC_MSGS_PACKAGE_CUSTOMPROPERTIES.EXCEPTION_GENERALERROR, strMessageContent	) );
			}
			finally
			{ 
				if( oMessages != null && oMessages.Count > 0 )
				{
					moBaton.Messages.AddRange( oMessages );
				}

				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod); 
				oDiagnostics				= null;			
				strLocalInputMainTable							= null;
				strMandatoryInputMainColumns				= null;
				strUniqueInputColumns								= null;
				oMessages														= null;
				strMessageContent										= null;
			}

			return enumResult;
		}	

		/// <summary>
		/// Applies the same rules as the remove validator: at least one table, with the three
		/// identifying columns both mandatory and checked for uniqueness.
		/// </summary>
		private CEnumerator.ReturnCode ValidateDataReviseCustomProperties(DataSet oDsInput)
		{
			CDiagnostics								oDiagnostics								= new CDiagnostics(ref moBaton);
			string											strLocalInputMainTable			= string.Empty;
			string											strMandatoryInputMainColumns= string.Empty;
			string											strUniqueInputColumns				= string.Empty;
			List<CMessage>							oMessages										= null;
			List<string>								strMessageContent						= null;
			CEnumerator.ReturnCode			enumResult									= CEnumerator.ReturnCode.SuccessNoDataReturned;

				
			try
			{			
				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartOfMethod);
				
				if ( oDsInput == null )
					{	throw new NucleusException( CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC,(int)CEnumerator.BIZLOGIC_MSGS_PACKAGE_CUSTOMPROPERTIES.DATASET_NULLORNOTENOUGHDATA, null, CommonConstants.PRIMARY) );	}

				if ( oDsInput.Tables.Count < 1 )
					{	throw new NucleusException( CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_CUSTOMPROPERTIES,(int)CEnumerator.BIZLOGIC_MSGS_PACKAGE_CUSTOMPROPERTIES.REMOVECUSTOMPROPERTIES_DATASET_NOTENOUGHDATA, null, CommonConstants.PRIMARY) );	}

				oMessages = new List<CMessage>();			
				CTools							oTools						= new CTools(ref moBaton);			

				strLocalInputMainTable				= "INPUT_MAIN";
				strMandatoryInputMainColumns	= "PROCESS_ID,OBJECT_TYPE,OBJECT_ID";
				strUniqueInputColumns					= "PROCESS_ID,OBJECT_TYPE,OBJECT_ID";

				if ( !oTools.ValidateInputDataTable(CEnumerator.Modules.BIZLOGIC, ref oMessages, ref oDsInput, strLocalInputMainTable, strMandatoryInputMainColumns, strUniqueInputColumns, null) )
				{	enumResult = CEnumerator.ReturnCode.Error;	}

			}
			catch ( Exception ex )
			{	
				enumResult = CEnumerator.ReturnCode.Error;								
				strMessageContent = new List<string>();
				strMessageContent.Add( ex.Message );
				moBaton.Messages.Add( CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, (int)CEnumerator.BIZLOGIC_MSGS_PACKAGE_CUSTOMPROPERTIES.EXCEPTION_GENERALERROR, strMessageContent	) );
			}
			finally
			{ 
				if( oMessages != null && oMessages.Count > 0 )
				{
					moBaton.Messages.AddRange( oMessages );
				}

				oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndOfMethod); 
				oDiagnostics				= null;			
				strLocalInputMainTable							= null;
				strMandatoryInputMainColumns				= null;
				strUniqueInputColumns								= null;
				oMessages														= null;
				strMessageContent										= null;
			}

			// Error when any check failed or threw, otherwise the initial SuccessNoDataReturned.
			return enumResult;
		}	
		#endregion
	}
}
