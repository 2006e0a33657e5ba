namespace Zalriza.Common
{
    /// <summary>
    /// The {"Code":..., "Reason":...} reply of the servers.
    /// </summary>
    public class ReturnValBase
    {
        public int Code { get; set; }
        public string Reason { get; set; }
    }
}
