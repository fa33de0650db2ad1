using System.Data;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The origins of a data-entry type (ORIGIN rows by ENTRY_TYPE_ID): top origins, sub-origins (with a PARENT_ORIGIN_ID) and transmittal origins.</summary>
    public class CDataEntryDetails : CDBoc
    {
        /// <summary>The top origins of a data-entry type.</summary>
        public DataSet GetOrigins(int iEntryTypeID)
        {
            return Read(COrigin.ORIGINS + "WHERE O.ENTRY_TYPE_ID = {0} AND O.PARENT_ORIGIN_ID IS NULL ORDER BY O.ORIGIN_NAME", iEntryTypeID);
        }

        /// <summary>The sub-origins of a data-entry type with their parent's name.</summary>
        public DataSet GetSubOrigins(int iEntryTypeID)
        {
            return Read("SELECT O.*, O.ORIGIN_NAME AS ORIGIN_DESCR, P.ORIGIN_NAME AS PARENT_ORIGIN_NAME FROM ORIGIN O JOIN ORIGIN P ON P.ORIGIN_ID = O.PARENT_ORIGIN_ID WHERE O.ENTRY_TYPE_ID = {0} ORDER BY P.ORIGIN_NAME, O.ORIGIN_NAME", iEntryTypeID);
        }

        /// <summary>The transmittal origins of a data-entry type.</summary>
        public DataSet GetTransOrigins(int iEntryTypeID)
        {
            return Read(COrigin.ORIGINS + "WHERE O.ENTRY_TYPE_ID = {0} AND O.IS_TRANSMITTAL = 1 ORDER BY O.ORIGIN_NAME", iEntryTypeID);
        }

        /// <summary>The (first) top origin of a data-entry type on a plant, or null.</summary>
        public Origin GetOriginDetails(int iEntryTypeID, int iPlantID)
        {
            return ToObject<Origin>(Read(COrigin.ORIGINS + "WHERE O.ENTRY_TYPE_ID = {0} AND O.PLANT_ID = {1} AND O.PARENT_ORIGIN_ID IS NULL ORDER BY O.ORIGIN_ID", iEntryTypeID, iPlantID).Tables[0]);
        }

        /// <summary>Adds or changes an origin of a data-entry type (as COrigin.SaveOrigin): its id, or -1.</summary>
        public int SaveOrigins(Origin oOrigin)
        {
            return new COrigin().SaveOrigin(oOrigin);
        }
    }
}
