// Zalriza.SESeal.Tool: named by the using directive of asn1/SESESPictureInfo.cs; it holds no type.
namespace Zalriza.SESeal.Tool
{
}
