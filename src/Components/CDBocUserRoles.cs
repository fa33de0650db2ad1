using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;

namespace PelvaNix
{
    /// <summary>
    /// User roles (USER_GROUP_MSTR with their privileges in USER_GROUP_PRIVILEGE), their activity
    /// responsibilities, functional areas and the moves of cost codes and functional areas to others.
    /// </summary>
    public class CDBocUserRoles : CDBoc
    {
        #region Roles

        /// <summary>Every role.</summary>
        public List<UserGroup> getUserRoles()
        {
            return ToList<UserGroup>(Read("SELECT GROUP_CODE, GROUP_NAME, FNA_ID FROM USER_GROUP_MSTR ORDER BY GROUP_NAME").Tables[0]);
        }

        /// <summary>The privileges role USER_ROLE_ID must keep.</summary>
        public DataSet getMandatoryUserRole(int USER_ROLE_ID)
        {
            return Read("SELECT * FROM USER_GROUP_PRIVILEGE WHERE GROUP_CODE = {0} AND IS_MANDATORY = 1", USER_ROLE_ID);
        }

        /// <summary>
        /// Removes a role (OPERATION_ID Delete) or adds (GROUP_CODE 0) / changes it and sets its
        /// privileges to the mapped ones. Returns the GROUP_CODE (1 for a removal), or -1.
        /// </summary>
        public int UserRolesMaintainance(UserGroup objUser, CollectionBase objUserCollectionBase)
        {
            if (objUser.OPERATION_ID == (int)CEnumerator.Action.DELETE)
            {
                return Execute(Sql("DELETE FROM USER_GROUP_PRIVILEGE WHERE GROUP_CODE = {0}", objUser.GROUP_CODE), Sql("DELETE FROM USER_GROUP_MSTR WHERE GROUP_CODE = {0}", objUser.GROUP_CODE));
            }
            int iGroupCode = objUser.GROUP_CODE;
            if (iGroupCode == 0)
            {
                iGroupCode = Scalar("INSERT INTO USER_GROUP_MSTR (GROUP_NAME, FNA_ID) VALUES ({0}, {1}) RETURNING GROUP_CODE", objUser.GROUP_NAME, objUser.FNA_ID);
            }
            else if (Execute(Sql("UPDATE USER_GROUP_MSTR SET GROUP_NAME = {1}, FNA_ID = {2} WHERE GROUP_CODE = {0}", iGroupCode, objUser.GROUP_NAME, objUser.FNA_ID)) < 0)
            {
                return -1;
            }
            if (iGroupCode <= 0)
            {
                return -1;
            }
            List<SQL> oStatements = new List<SQL> { Sql("DELETE FROM USER_GROUP_PRIVILEGE WHERE GROUP_CODE = {0}", iGroupCode) };
            foreach (UserGroup objPrivilege in objUserCollectionBase)
            {
                oStatements.Add(Sql("INSERT INTO USER_GROUP_PRIVILEGE (GROUP_CODE, PRIVILEGE_ID, IS_MANDATORY) VALUES ({0}, {1}, COALESCE({2}::int, 0))", iGroupCode, objPrivilege.PRIVILEGE_ID, objPrivilege.IS_MANDATORY));
            }
            return Execute(oStatements) < 0 ? -1 : iGroupCode;
        }

        /// <summary>The number of roles holding privilege OperationId.</summary>
        public int CheckOperation(int OperationId)
        {
            return Scalar("SELECT COUNT(*) FROM USER_GROUP_PRIVILEGE WHERE PRIVILEGE_ID = {0}", OperationId);
        }

        /// <summary>
        /// The roles (with their users) of user UserId (-1: of everyone) that hold a privilege of
        /// the operation and action type (null or empty: any).
        /// </summary>
        public DataSet getRolesUsers(decimal UserId, string OperationType, string ActionType)
        {
            return Read("SELECT DISTINCT G.GROUP_CODE, G.GROUP_NAME, U.USER_ID, U.USER_NAME FROM USER_GROUP_MSTR G JOIN USER_GROUP UG ON UG.GROUP_CODE = G.GROUP_CODE " +
                "JOIN USER_MSTR U ON U.USER_ID = UG.USER_ID JOIN USER_GROUP_PRIVILEGE P ON P.GROUP_CODE = G.GROUP_CODE WHERE ({0}::numeric = -1 OR U.USER_ID = {0}::numeric) " +
                "AND (COALESCE({1}, '') = '' OR P.OPERATION_TYPE = {1}) AND (COALESCE({2}, '') = '' OR P.ACTION_TYPE = {2}) ORDER BY G.GROUP_NAME, U.USER_NAME", UserId, OperationType, ActionType);
        }

        #endregion

        #region Activity

        /// <summary>The roles and responsibilities of the activity users of project type proj_type_id.</summary>
        public DataSet getActivityUserRandR(int proj_type_id)
        {
            return Read("SELECT R.*, G.GROUP_NAME FROM ACTIVITY_USER_RANDR R LEFT JOIN USER_GROUP_MSTR G ON G.GROUP_CODE = R.GROUP_CODE WHERE R.PROJ_TYPE_ID = {0} ORDER BY R.STAGE_ID", proj_type_id);
        }

        #endregion

        #region Replace

        /// <summary>
        /// Moves everything on the cost code to REPLACE_CA_CODE (user cost rows, child codes) and
        /// makes the cost code inactive: 1, or -1.
        /// </summary>
        public int replaceCostCode(CostCodeMaster objCostCodeMaster, int REPLACE_CA_CODE)
        {
            return Execute(Sql("UPDATE USER_COST_DETAILS SET CA_CODE = {1} WHERE CA_CODE = {0}", objCostCodeMaster.COST_CODE_ID, REPLACE_CA_CODE),
                Sql("UPDATE COST_CODE_MSTR SET COST_CODE_PARENT_ID = {1} WHERE COST_CODE_PARENT_ID = {0}", objCostCodeMaster.COST_CODE_ID, REPLACE_CA_CODE),
                Sql("UPDATE COST_CODE_MSTR SET IS_ACTIVE = 0 WHERE COST_CODE_ID = {0}", objCostCodeMaster.COST_CODE_ID));
        }

        /// <summary>
        /// The functional areas: ACTION_TYPE REPLACE gives the active ones that can replace FNA_ID,
        /// else FNA_ID alone (all when -1).
        /// </summary>
        public List<UserGroup> getFNAList(string ACTION_TYPE, int FNA_ID)
        {
            return ToList<UserGroup>(Read("SELECT FNA_ID, FNA_NAME FROM FUNCTIONAL_AREA WHERE CASE WHEN UPPER({0}::text) = 'REPLACE' THEN IS_ACTIVE = 1 AND FNA_ID <> {1}::int " +
                "ELSE {1}::int = -1 OR FNA_ID = {1}::int END ORDER BY FNA_NAME", ACTION_TYPE ?? string.Empty, FNA_ID).Tables[0]);
        }

        /// <summary>Moves the cost codes, roles and user cost rows of functional area FNA_ID to the other one and makes FNA_ID inactive: 1, or -1.</summary>
        public int replaceCostCodeFNA(int FNA_ID, int REPLACE_FUNCTIONALAREA_ID)
        {
            return Execute(Sql("UPDATE COST_CODE_MSTR SET FNA_ID = {1} WHERE FNA_ID = {0}", FNA_ID, REPLACE_FUNCTIONALAREA_ID),
                Sql("UPDATE USER_GROUP_MSTR SET FNA_ID = {1} WHERE FNA_ID = {0}", FNA_ID, REPLACE_FUNCTIONALAREA_ID),
                Sql("UPDATE USER_COST_DETAILS SET FNA_CODE = {1} WHERE FNA_CODE = {0}", FNA_ID, REPLACE_FUNCTIONALAREA_ID),
                Sql("UPDATE FUNCTIONAL_AREA SET IS_ACTIVE = 0 WHERE FNA_ID = {0}", FNA_ID));
        }

        #endregion
    }
}
