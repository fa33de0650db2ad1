using System.Data;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The actions of the origins (ORIGIN_ACTION): an action (ACTION_CODE) linked to an origin under ACTION_LINK_CODE.</summary>
    public class COriginAction : CDBoc
    {
        /// <summary>Every action link with its origin's name.</summary>
        public DataSet GetOriginActionData()
        {
            return Read("SELECT A.*, O.ORIGIN_NAME FROM ORIGIN_ACTION A LEFT JOIN ORIGIN O ON O.ORIGIN_ID = A.ORIGIN_ID ORDER BY A.ACTION_NAME");
        }

        /// <summary>An action link, or null.</summary>
        public OriginAction GetOriginActionDetails(int iActionCode, int iActionLinkCode)
        {
            return ToObject<OriginAction>(Read("SELECT * FROM ORIGIN_ACTION WHERE ACTION_CODE = {0} AND ACTION_LINK_CODE = {1}", iActionCode, iActionLinkCode).Tables[0]);
        }

        /// <summary>Adds (no ACTION_LINK_CODE; a new action when no ACTION_CODE) or changes an action link: its ACTION_LINK_CODE, or -1.</summary>
        public int SaveOriginAction(OriginAction oOriginAction)
        {
            if (oOriginAction.ACTION_LINK_CODE.GetValueOrDefault() == 0)
            {
                return Scalar("INSERT INTO ORIGIN_ACTION (ACTION_CODE, ACTION_NAME, ORIGIN_ID) SELECT COALESCE(NULLIF({0}::int, 0), COALESCE(MAX(ACTION_CODE), 0) + 1), {1}, {2}::int FROM ORIGIN_ACTION " +
                    "RETURNING ACTION_LINK_CODE", oOriginAction.ACTION_CODE, oOriginAction.ACTION_NAME, oOriginAction.ORIGIN_ID);
            }
            return Save("ORIGIN_ACTION", "ACTION_LINK_CODE", oOriginAction.ACTION_LINK_CODE, false, ("ACTION_NAME", oOriginAction.ACTION_NAME), ("ORIGIN_ID", oOriginAction.ORIGIN_ID));
        }
    }
}
