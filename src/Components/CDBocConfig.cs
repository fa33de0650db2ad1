/*
 * Reads configuration rows from CONFIG_KEY_MSTR, either as Config lists or as raw DataSets, and
 * saves one value together with its CONFIG_CODES rows. A save writes the master row first, because
 * its CONFIG_ID keys every code row; that id comes from the insert's RETURNING or is kept from the
 * input. The codes are then replaced whole, by one delete followed by one insert per collection
 * item.
 */
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>The configuration values of the legacy admin (CONFIG_KEY_MSTR, with their codes in CONFIG_CODES).</summary>
    public class CDBocConfig : CDBoc
    {
        #region Read

        /// <summary>Every configuration value.</summary>
        public List<Config> getConfigValues()
        {
            return ToList<Config>(Read("SELECT CONFIG_ID, CONFIG_KEY, CONFIG_TYPE, VALUE FROM CONFIG_KEY_MSTR ORDER BY CONFIG_ID").Tables[0]);
        }

        /// <summary>The knowledge base link(s).</summary>
        public DataSet getKnowledgeBaseLink()
        {
            return Read("SELECT CONFIG_ID, CONFIG_KEY, VALUE FROM CONFIG_KEY_MSTR WHERE CONFIG_KEY = {0}", "KNOWLEDGE_BASE_LINK");
        }

        /// <summary>The site guide link(s).</summary>
        public DataSet getSiteGuide()
        {
            return Read("SELECT CONFIG_ID, CONFIG_KEY, VALUE FROM CONFIG_KEY_MSTR WHERE CONFIG_KEY = {0}", "SITE_GUIDE");
        }

        /// <summary>The configured activity types.</summary>
        public List<Config> checkActivityType()
        {
            return ToList<Config>(Read("SELECT CONFIG_ID, CONFIG_KEY, CONFIG_TYPE, VALUE FROM CONFIG_KEY_MSTR WHERE CONFIG_TYPE = {0} ORDER BY CONFIG_ID", "ACTIVITY_TYPE").Tables[0]);
        }

        #endregion

        #region Save

        /// <summary>
        /// Removes a value (OPERATION_ID Delete) or adds (CONFIG_ID 0) / changes it and sets its codes
        /// to the given ones. Returns the CONFIG_ID (1 for a removal), or -1.
        /// </summary>
        public int addMaintenance(Config objConfig, CollectionBase objConfigCodesCollectionBase)
        {
            object oValue = objConfig.VALUE;
            if (objConfig.OPERATION_ID == (int)CEnumerator.Action.DELETE)
            {
                // Codes are deleted before the master row because they point at it by CONFIG_ID.
                return Execute(Sql("DELETE FROM CONFIG_CODES WHERE CONFIG_ID = {0}", objConfig.CONFIG_ID), Sql("DELETE FROM CONFIG_KEY_MSTR WHERE CONFIG_ID = {0}", objConfig.CONFIG_ID));
            }
            int iConfigId = objConfig.CONFIG_ID;
            if (iConfigId == 0)
            {
                // RETURNING hands back the new CONFIG_ID; a result of 0 or less is caught by the
                // check below.
                iConfigId = Scalar("INSERT INTO CONFIG_KEY_MSTR (CONFIG_KEY, CONFIG_TYPE, VALUE) VALUES ({0}, {1}, {2}) RETURNING CONFIG_ID", objConfig.CONFIG_KEY, objConfig.CONFIG_TYPE, oValue);
            }
            else if (Execute(Sql("UPDATE CONFIG_KEY_MSTR SET CONFIG_KEY = {1}, CONFIG_TYPE = {2}, VALUE = {3} WHERE CONFIG_ID = {0}", iConfigId, objConfig.CONFIG_KEY, objConfig.CONFIG_TYPE, oValue)) < 0)
            {
                return -1;
            }
            // Keeps code rows from being written under a CONFIG_ID that is 0 or negative after a
            // failed insert.
            if (iConfigId <= 0)
            {
                return -1;
            }
            // Deleting first makes this a replacement, so an empty collection leaves the value
            // with no codes.
            List<SQL> oStatements = new List<SQL> { Sql("DELETE FROM CONFIG_CODES WHERE CONFIG_ID = {0}", iConfigId) };
            foreach (Config objCode in objConfigCodesCollectionBase)
            {
                oStatements.Add(Sql("INSERT INTO CONFIG_CODES (CONFIG_ID, CODE, VALUE) VALUES ({0}, {1}, {2})", iConfigId, objCode.CODE, (object)objCode.VALUE));
            }
            // Any negative Execute result becomes -1; otherwise the master row's id is returned,
            // not Execute's result.
            return Execute(oStatements) < 0 ? -1 : iConfigId;
        }

        #endregion
    }
}
