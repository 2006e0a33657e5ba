// Stand-in for the outside library Spire.PDF: SpirePdfOper also imports these namespaces, whose
// types it does not use.
namespace Spire.Pdf.Exporting { internal static class NamespaceMarker { } }
namespace Spire.Pdf.Widget { internal static class NamespaceMarker { } }
namespace Spire.Pdf.General { internal static class NamespaceMarker { } }
