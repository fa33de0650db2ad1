/*
 * Holds the CBaton given to the constructor in a private field for later use.
 */
using Wrench_SQLBank;
using Wrench_Shared;
#nullable enable
namespace PelvaNix
{
    public partial class CTender
    {
        private CBaton moBaton;
        public CTender(ref CBaton roBaton)
        {

            this.moBaton = roBaton;
        }
    }
}
