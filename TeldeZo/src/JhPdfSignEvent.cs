using System.Runtime.InteropServices;

namespace TeldeZo
{
    /// <summary>
    /// JhPdfSignImpl 的 COM 事件接口（ComSourceInterfaces），没有事件函数
    /// </summary>
    [Guid("5E0B6C2A-3F1D-4C8E-9A7B-2D4F6E8A0C13")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface JhPdfSignEvent
    {
    }
}
