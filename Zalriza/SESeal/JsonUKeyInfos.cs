/*
 * Plain holder for a numeric code, a reason text and a data string.
 */
namespace Zalriza.SESeal
{
    public class JsonUKeyInfos
    {
        public int Code;
        public string Reason;
        public string Data;
    }
}
