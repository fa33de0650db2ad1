/*
 * Part revision query numbers as int constants, used with no cast.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by Part.RevisePart.cs.
    /// </summary>
    public static class CBizSQL
    {
        public const int CHECK_COMPONENT_PART = 1;
        public const int GET_PART = 2;
        /// <summary>
        /// Outside the run of the others: 30028, while 3 goes to no member.
        /// </summary>
        public const int GET_PART_PART_PLANT_IDs = 30028;
        public const int REVISE_PART_COMMENTS = 4;
        public const int UPDATE_PART = 5;
        public const int UPDATE_PART_LATEST_REV_NO = 6;
    }
}
