/*
 * Reads origins through one shared query and saves them either by inserting with a computed id or
 * by updating through Save. The query returns ORIGIN_NAME a second time as ORIGIN_DESCR, and both
 * save paths write ORIGIN_DESCR back into ORIGIN_NAME, so a value read and then saved keeps the
 * same name.
 */
using System.Data;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The origins (ORIGIN).</summary>
    public class COrigin : CDBoc
    {
        #region Constants

        /// <summary>The origins with their name (ORIGIN_NAME) as ORIGIN_DESCR.</summary>
        internal const string ORIGINS = "SELECT O.*, O.ORIGIN_NAME AS ORIGIN_DESCR FROM ORIGIN O ";

        #endregion

        /// <summary>Every origin.</summary>
        public DataSet GetOriginData()
        {
            return Read(ORIGINS + "ORDER BY O.ORIGIN_NAME");
        }

        /// <summary>An origin, or null.</summary>
        public Origin GetOriginDetails(int iOriginID)
        {
            return ToObject<Origin>(Read(ORIGINS + "WHERE O.ORIGIN_ID = {0}", iOriginID).Tables[0]);
        }

        /// <summary>Adds (no ORIGIN_ID: the next free one) or changes an origin (ORIGIN_DESCR its name): its id, or -1.</summary>
        public int SaveOrigin(Origin oOrigin)
        {
            // A null or zero ORIGIN_ID takes the insert path.
            if (oOrigin.ORIGIN_ID.GetValueOrDefault() == 0)
            {
                // The new id is one more than the highest one in the table: ids 1, 2 and 7 give 8,
                // and an empty table gives 1. Scalar returns the id from RETURNING.
                return Scalar("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN_TYPE, ORIGIN_DESCR_REGIONAL, ENTRY_TYPE_ID, PLANT_ID, PARENT_ORIGIN_ID, IS_TRANSMITTAL) SELECT COALESCE(MAX(ORIGIN_ID), 0) + 1, " +
                    "{0}, {1}::int, {2}, {3}::int, {4}::int, {5}::int, {6}::int FROM ORIGIN RETURNING ORIGIN_ID", oOrigin.ORIGIN_DESCR, oOrigin.ORIGIN_TYPE, oOrigin.ORIGIN_DESCR_REGIONAL, oOrigin.ENTRY_TYPE_ID, oOrigin.PLANT_ID, oOrigin.PARENT_ORIGIN_ID, oOrigin.IS_TRANSMITTAL);
            }
            // An existing origin is updated by key, with ORIGIN_DESCR stored as ORIGIN_NAME.
            return Save("ORIGIN", "ORIGIN_ID", oOrigin.ORIGIN_ID, false, ("ORIGIN_NAME", oOrigin.ORIGIN_DESCR), ("ORIGIN_TYPE", oOrigin.ORIGIN_TYPE), ("ORIGIN_DESCR_REGIONAL", oOrigin.ORIGIN_DESCR_REGIONAL),
                ("ENTRY_TYPE_ID", oOrigin.ENTRY_TYPE_ID), ("PLANT_ID", oOrigin.PLANT_ID), ("PARENT_ORIGIN_ID", oOrigin.PARENT_ORIGIN_ID), ("IS_TRANSMITTAL", oOrigin.IS_TRANSMITTAL));
        }
    }
}
