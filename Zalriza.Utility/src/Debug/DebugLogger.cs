/*
 * Hands out the shared DebugDialog instance as the logger.
 */
namespace Zalriza.Utility.Debug
{
    public static class DebugLogger
    {
        public static IDebugLogger GetLogger()
        {
            return DebugDialog.Instance;
        }

    }
}
