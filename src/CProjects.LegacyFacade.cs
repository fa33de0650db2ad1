using System.Collections.Generic;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Project = Wrench_DataContract.Master.Project;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region Legacy admin facade

        /// <summary>A project component on a baton of its own, as the legacy admin facade (CMaster) builds it.</summary>
        public CProjects()
        {
            moBaton = new CBaton();
        }

        /// <summary>Every project of the legacy admin (PROJECT_MSTR).</summary>
        public DataSet GetProjectsData()
        {
            return new CDBManager(ref moBaton).GetData("SELECT * FROM PROJECT_MSTR ORDER BY PROJECT_NAME");
        }

        /// <summary>A project of the legacy admin, or null.</summary>
        public Project GetProjectDetails(int iProjectID)
        {
            return CDBoc.ToObject<Project>(new CDBManager(ref moBaton).GetData(new List<Wrench_DataContract.Utilities.SQL> { CDBoc.Sql("SELECT * FROM PROJECT_MSTR WHERE PROJECT_ID = {0}", iProjectID) }).Tables[0]);
        }

        /// <summary>Adds (no PROJECT_ID) or changes a project of the legacy admin: its id, or -1.</summary>
        public int SaveProject(Project oProject)
        {
            Project o = oProject;
            List<Wrench_DataContract.Utilities.SQL> oStatement = new List<Wrench_DataContract.Utilities.SQL>
            {
                o.PROJECT_ID.GetValueOrDefault() == 0
                    ? CDBoc.Sql("INSERT INTO PROJECT_MSTR (PROJECT_CODE, PROJECT_NAME, PLANT_ID, START_DATE, END_DATE, IS_ACTIVE) VALUES ({0}, {1}, {2}, {3}, {4}, {5}) RETURNING PROJECT_ID",
                        o.PROJECT_CODE, o.PROJECT_NAME, o.PLANT_ID, o.START_DATE, o.END_DATE, o.IS_ACTIVE)
                    : CDBoc.Sql("UPDATE PROJECT_MSTR SET PROJECT_CODE = {1}, PROJECT_NAME = {2}, PLANT_ID = {3}, START_DATE = {4}, END_DATE = {5}, IS_ACTIVE = {6} WHERE PROJECT_ID = {0} RETURNING PROJECT_ID",
                        o.PROJECT_ID, o.PROJECT_CODE, o.PROJECT_NAME, o.PLANT_ID, o.START_DATE, o.END_DATE, o.IS_ACTIVE)
            };
            try
            {
                DataTable oResult = new CDBManager(ref moBaton).GetData(oStatement).Tables[0];
                return oResult.Rows.Count == 0 ? -1 : System.Convert.ToInt32(oResult.Rows[0][0]);
            }
            catch (System.Data.Common.DbException oEx)
            {
                moBaton.Messages.Add(oEx.Message);
                return -1;
            }
        }

        #endregion
    }
}
