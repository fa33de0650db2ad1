/*
 * Holds the shared baton for quality-test work; the constructor only stores the reference it
 * receives.
 */
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public class CQualityTest
    {
        private CBaton moBaton;
        public CQualityTest(ref CBaton roBaton)
        {
            moBaton = roBaton;
        }
    }
}
