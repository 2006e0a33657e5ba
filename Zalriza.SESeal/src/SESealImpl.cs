/*
 * Declares a class that holds no state and has only an empty constructor.
 */
namespace Zalriza.SESeal
{
    public class SESealImpl
    {
        public SESealImpl()
        {
        }
    }
}
