using Org.BouncyCastle.OpenSsl;

namespace Zalriza.Common.gm
{
    /// <summary>
    /// Hands the password of an encrypted PEM private key to BouncyCastle's PemReader.
    /// </summary>
    public class MyPasswordFinder : IPasswordFinder
    {
        private readonly string password;

        public MyPasswordFinder(string password)
        {
            this.password = password;
        }

        public char[] GetPassword()
        {
            return password == null ? null : password.ToCharArray();
        }
    }
}
