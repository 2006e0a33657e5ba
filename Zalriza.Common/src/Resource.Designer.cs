namespace Zalriza.Common
{
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Resource.resx: the SM2 test key and certificate, the CA roots and the CRL addresses.
    /// </summary>
    internal class Resource
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Zalriza.Common.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        private static string Get(string name)
        {
            return ResourceManager.GetString(name);
        }

        internal static string SM2TestPrivatekey { get { return Get("SM2TestPrivatekey"); } }
        internal static string SM2TestPublickey { get { return Get("SM2TestPublickey"); } }
        internal static string BJCA_SM2_ROOT { get { return Get("BJCA_SM2_ROOT"); } }
        internal static string HNCA_SM2_ROOT { get { return Get("HNCA_SM2_ROOT"); } }
        internal static string TWCX_SM2_CENTERCA { get { return Get("TWCX_SM2_CENTERCA"); } }
        internal static string BJCA_SM2_CRL { get { return Get("BJCA_SM2_CRL"); } }
        internal static string HNCA_SM2_CRL { get { return Get("HNCA_SM2_CRL"); } }
        internal static string TWCX_SM2_CRL { get { return Get("TWCX_SM2_CRL"); } }
    }
}
