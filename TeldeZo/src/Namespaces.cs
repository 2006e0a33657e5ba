// A namespace that JhPdfSignImpl names only in a using directive.
namespace Zalriza.SESeal.interfaces
{
}
