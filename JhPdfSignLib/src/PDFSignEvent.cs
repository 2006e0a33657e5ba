using System.Runtime.InteropServices;
namespace JhPdfSignLib
{
    /// <summary>
    /// PDFSignImpl 的 COM 事件接口（ComSourceInterfaces）；PDFSignImpl 不触发事件
    /// </summary>
    [Guid("D0958B2A-EB5A-4EBE-A3F0-6A1C58487320")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface PDFSignEvent
    {
    }
}
