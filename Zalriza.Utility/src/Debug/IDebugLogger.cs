/*
 * Logging contract, met by DebugDialog, for plain text and structured messages.
 */
namespace Zalriza.Utility.Debug
{
    public interface IDebugLogger
    {
        //初始化
        void Init();

        //输出debug信息
        void Log(DebugMessage message);
        void Log(string message);

    }
}
