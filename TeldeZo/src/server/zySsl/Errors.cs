/*
 * Declares the success code 0, plus two empty marker classes that give their namespaces something
 * to contain.
 */
namespace TeldeZo.server.zySsl
{
    public static class Errors
    {
        public const int SUCCESS = 0;
    }
}

namespace TeldeZo.server.zySsl.crypto
{
    //只在 using 中出现的命名空间
    internal static class NamespaceMarker { }
}

namespace TeldeZo.pdfsign.pdf
{
    //只在 using 中出现的命名空间
    internal static class NamespaceMarker { }
}
