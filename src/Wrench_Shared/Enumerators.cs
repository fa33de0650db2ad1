namespace Wrench_Shared
{
    /// <summary>
    /// The enums of CEnumerator under the name CMasters.CreateDefectCategory.cs and CProjects.RemoveProject.cs read them by
    /// (Enumerators.ReturnCode, Enumerators.DBManager, Enumerators.Modules, ...).
    /// </summary>
    public class Enumerators : CEnumerator
    {
        public enum ExceptionTypes
        {
            DOMAIN = 1,
        }
    }
}
