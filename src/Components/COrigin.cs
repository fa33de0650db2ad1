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
            Origin o = oOrigin;
            if (o.ORIGIN_ID.GetValueOrDefault() == 0)
            {
                return Scalar("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN_TYPE, ORIGIN_DESCR_REGIONAL, ENTRY_TYPE_ID, PLANT_ID, PARENT_ORIGIN_ID, IS_TRANSMITTAL) SELECT COALESCE(MAX(ORIGIN_ID), 0) + 1, " +
                    "{0}, {1}::int, {2}, {3}::int, {4}::int, {5}::int, {6}::int FROM ORIGIN RETURNING ORIGIN_ID", o.ORIGIN_DESCR, o.ORIGIN_TYPE, o.ORIGIN_DESCR_REGIONAL, o.ENTRY_TYPE_ID, o.PLANT_ID, o.PARENT_ORIGIN_ID, o.IS_TRANSMITTAL);
            }
            return Save("ORIGIN", "ORIGIN_ID", o.ORIGIN_ID, false, ("ORIGIN_NAME", o.ORIGIN_DESCR), ("ORIGIN_TYPE", o.ORIGIN_TYPE), ("ORIGIN_DESCR_REGIONAL", o.ORIGIN_DESCR_REGIONAL),
                ("ENTRY_TYPE_ID", o.ENTRY_TYPE_ID), ("PLANT_ID", o.PLANT_ID), ("PARENT_ORIGIN_ID", o.PARENT_ORIGIN_ID), ("IS_TRANSMITTAL", o.IS_TRANSMITTAL));
        }
    }
}
