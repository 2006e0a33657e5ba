/*
 * Dual interface, callable early-bound or through IDispatch, with one method taking two strings.
 */
using System;
using System.Runtime.InteropServices;

namespace SESealClientOcx
{
    [Guid("3AC40E36-A518-49D5-8AD3-99E2AC32D908")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IMonitor
    {
        void SetUrlText(string strUrl, string pra);
    }
}
