using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>The plants of the users (USER_PLANTS: a user on a plant, one plant the user's default).</summary>
    public class CUserPlants : CDBoc
    {
        /// <summary>The plants of a user with IS_DEFAULT.</summary>
        public DataSet GetUserPlants(int iUserID)
        {
            return Read("SELECT P.PLANT_ID, P.PLANT_CODE, P.PLANT_NAME, UP.IS_DEFAULT FROM USER_PLANTS UP JOIN PLANT_MSTR P ON P.PLANT_ID = UP.PLANT_ID WHERE UP.USER_ID = {0} ORDER BY P.PLANT_NAME", iUserID);
        }

        /// <summary>The users of a plant with IS_DEFAULT.</summary>
        public DataSet GetPlantUserPermission(int iPlantId)
        {
            return Read("SELECT UP.USER_ID, U.LOGIN_NAME, U.USER_NAME, UP.IS_DEFAULT FROM USER_PLANTS UP JOIN USER_MSTR U ON U.USER_ID = UP.USER_ID WHERE UP.PLANT_ID = {0} ORDER BY U.USER_NAME", iPlantId);
        }

        /// <summary>
        /// Takes users off plants (OPERATION_ID Delete) or puts them on, a plant marked IS_DEFAULT
        /// becoming the user's only default one. 1, or -1.
        /// </summary>
        public int AddUserPlants(List<UserPlants> oUserPlants)
        {
            List<SQL> oStatements = new List<SQL>();
            foreach (UserPlants o in oUserPlants)
            {
                oStatements.Add(Sql("DELETE FROM USER_PLANTS WHERE USER_ID = {0} AND PLANT_ID = {1}", o.USER_ID, o.PLANT_ID));
                if (o.OPERATION_ID != (int)CEnumerator.Action.DELETE)
                {
                    if (o.IS_DEFAULT == 1)
                    {
                        oStatements.Add(Sql("UPDATE USER_PLANTS SET IS_DEFAULT = 0 WHERE USER_ID = {0}", o.USER_ID));
                    }
                    oStatements.Add(Sql("INSERT INTO USER_PLANTS (USER_ID, LOGIN_NAME, PLANT_ID, IS_DEFAULT) SELECT USER_ID, LOGIN_NAME, {1}::int, {2}::int FROM USER_MSTR WHERE USER_ID = {0}", o.USER_ID, o.PLANT_ID, o.IS_DEFAULT));
                }
            }
            return Execute(oStatements);
        }
    }
}
