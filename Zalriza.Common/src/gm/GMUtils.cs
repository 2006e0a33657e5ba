/*
 * Computes the SM2 identity hash Z from the ID, the curve coefficients, the base point and the
 * public key; the public overload takes the curve, base point and key from the key parameters.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math.EC;

namespace Zalriza.Common.gm
{
    /// <summary>
    /// SM2 helpers of GM/T 0003.
    /// </summary>
    public class GMUtils
    {
        /// <summary>
        /// The user hash Z = H(ENTL || ID || a || b || xG || yG || xA || yA); the digest is left reset.
        /// </summary>
        public static byte[] CreateZ(IDigest digest, ECPublicKeyParameters pubKey, byte[] userId)
        {
            return CreateZ(digest, pubKey.Parameters.Curve, pubKey.Parameters.G, pubKey.Q, userId);
        }

        internal static byte[] CreateZ(IDigest digest, ECCurve curve, ECPoint g, ECPoint q, byte[] userId)
        {
            digest.Reset();
            // ENTL is the ID length in bits as two big-endian bytes, e.g. 16 bytes gives 128 = 00
            // 80; only the low 16 bits are kept.
            int bits = userId.Length * 8;
            digest.Update((byte)(bits >> 8));
            digest.Update((byte)bits);
            digest.BlockUpdate(userId, 0, userId.Length);
            // Affine coordinates are only defined on normalized points, so both points are
            // normalized first.
            ECPoint pub = q.Normalize();
            g = g.Normalize();
            foreach (ECFieldElement e in new[] { curve.A, curve.B, g.AffineXCoord, g.AffineYCoord, pub.AffineXCoord, pub.AffineYCoord })
            {
                byte[] v = e.GetEncoded();
                digest.BlockUpdate(v, 0, v.Length);
            }
            byte[] z = new byte[digest.GetDigestSize()];
            digest.DoFinal(z, 0);
            return z;
        }
    }
}
