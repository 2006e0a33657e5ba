/*
 * Declares the IDispatch-only callback interface; each of its three notifications keeps a fixed
 * DispId.
 */
using System.Runtime.InteropServices;
namespace SESealClientOcx
{
    /// <summary>
    /// 定义控件发生的事件函数
    /// </summary>
    [Guid("1B7D80AC-2E8B-42CE-8F30-EA4D0D92FC43")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ControlEvents
    {
        /// <summary>
        /// 接收到消息，通知WEB页面提示消息
        /// </summary>
        [DispId(1)]
        void OnRecvMsg(string msg);

        /// <summary>
        /// Takes no arguments; only signals a stop.
        /// </summary>
        [DispId(2)]
        void OnRecordStopped();

        /// <summary>
        /// Passes its result as one string.
        /// </summary>
        [DispId(3)]
        void OnUploadImgFinished(string value);
    }
}
