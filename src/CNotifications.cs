/*
 * Stores the CBaton given to the constructor in a private field.
 */
namespace PelvaNix
{
    public partial class CNotifications
    {
        private Wrench_Shared.CBaton moBaton;


        public CNotifications(ref Wrench_Shared.CBaton roBaton)
        {
            moBaton = roBaton;
        }
    }
}
