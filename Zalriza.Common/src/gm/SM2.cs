/*
 * Keeps the sm2p256v1 domain parameters in one shared Instance and offers point construction, the
 * Z hash, and signing and verification over a digest e computed by the caller. Cipher.Init_enc
 * draws its ephemeral k from the public key pair generator. One SecureRandom serves both key
 * generation and signing nonces.
 */
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;

namespace Zalriza.Common.gm
{
    /// <summary>
    /// The SM2 curve sm2p256v1 with raw GM/T 0003 signing on a ready digest e (the caller hashes Z and the message).
    /// </summary>
    public class SM2
    {
        /// <summary>
        /// Created by the static initializer; all callers share its generator and random source.
        /// </summary>
        public static SM2 Instance { get; } = new SM2();

        public readonly ECCurve ecc_curve;
        public readonly ECPoint ecc_point_g;
        private readonly BigInteger ecc_n;
        private readonly ECDomainParameters ecc_bc_spec;
        public readonly ECKeyPairGenerator ecc_key_pair_generator;
        private readonly SecureRandom random = new SecureRandom();

        private SM2()
        {
            X9ECParameters x9 = GMNamedCurves.GetByName("sm2p256v1");
            ecc_curve = x9.Curve;
            ecc_point_g = x9.G;
            ecc_n = x9.N;
            ecc_bc_spec = new ECDomainParameters(x9.Curve, x9.G, x9.N, x9.H);
            ecc_key_pair_generator = new ECKeyPairGenerator();
            ecc_key_pair_generator.Init(new ECKeyGenerationParameters(ecc_bc_spec, random));
        }

        public ECPoint getUserKey(BigInteger x, BigInteger y)
        {
            return ecc_curve.CreatePoint(x, y);
        }

        /// <summary>
        /// A point from its coordinates, refused when it is not on the curve.
        /// </summary>
        public ECPoint CreatePoint2(BigInteger x, BigInteger y)
        {
            ECPoint p = ecc_curve.ValidatePoint(x, y);
            return p;
        }

        public byte[] Sm2GetZ(byte[] userId, ECPoint userKey)
        {
            return GMUtils.CreateZ(new SM3Digest(), ecc_curve, ecc_point_g, userKey, userId);
        }

        /// <summary>
        /// Signs the 32-byte digest md with the private key userD; returns { r, s }.
        /// </summary>
        public BigInteger[] sm2Sign(byte[] md, BigInteger userD, ECPoint userKey)
        {
            // The digest is read as an unsigned big-endian number; the Mod applied when forming r
            // reduces it.
            BigInteger e = new BigInteger(1, md);
            while (true)
            {
                // k is drawn from [1, n-1] and redrawn whenever r is 0, r + k equals n, or s is 0.
                BigInteger k = BigIntegers.CreateRandomInRange(BigInteger.One, ecc_n.Subtract(BigInteger.One), random);
                ECPoint kp = ecc_point_g.Multiply(k).Normalize();
                BigInteger r = e.Add(kp.AffineXCoord.ToBigInteger()).Mod(ecc_n);
                if (r.SignValue == 0 || r.Add(k).Equals(ecc_n))
                {
                    continue;
                }
                // s = (1 + d)^-1 * (k - r*d) mod n; when d + 1 is a multiple of n, ModInverse
                // throws.
                BigInteger s = userD.Add(BigInteger.One).ModInverse(ecc_n).Multiply(k.Subtract(r.Multiply(userD))).Mod(ecc_n);
                if (s.SignValue != 0)
                {
                    return new BigInteger[] { r, s };
                }
            }
        }

        public bool sm2Verify(byte[] md, ECPoint userKey, BigInteger r, BigInteger s)
        {
            // Any r or s outside [1, n-1] is rejected before point arithmetic.
            if (r.SignValue <= 0 || r.CompareTo(ecc_n) >= 0 || s.SignValue <= 0 || s.CompareTo(ecc_n) >= 0)
            {
                return false;
            }
            BigInteger t = r.Add(s).Mod(ecc_n);
            if (t.SignValue == 0)
            {
                return false;
            }
            // With t = (r + s) mod n, the point sG + tP gives x1, and the signature holds when (e
            // + x1) mod n equals r, e.g. e + x1 = n + 7 needs r = 7.
            ECPoint x1y1 = ecc_point_g.Multiply(s).Add(userKey.Multiply(t)).Normalize();
            if (x1y1.IsInfinity)
            {
                return false;
            }
            BigInteger R = new BigInteger(1, md).Add(x1y1.AffineXCoord.ToBigInteger()).Mod(ecc_n);
            return R.Equals(r);
        }
    }
}
