/*
 * Declares an empty notifications gateway class with a parameterless constructor.
 */
namespace PelvaNix.GateWay
{
    public class CNotifications
    {
        public CNotifications() { }
    }
}
