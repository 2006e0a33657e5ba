/*
 * Holds one SM2 encryption or decryption session whose shared point p2 seeds two SM3 states, one
 * for keystream blocks and one accumulating C3. Call Init_enc or Init_dec first, then Encrypt or
 * Decrypt on successive chunks, then Dofinal. Chunks may have any size because keyOff carries the
 * keystream position across calls.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Math.EC;

namespace Zalriza.Common.gm
{
    /// <summary>
    /// SM2 public-key encryption (GM/T 0003.4) in steps: Init_enc/Init_dec derive the shared point,
    /// Encrypt/Decrypt xor the data in place with the SM3 KDF stream, Dofinal gives C3 = SM3(x2 || M || y2).
    /// </summary>
    public class Cipher
    {
        /// <summary>
        /// Big-endian 32-bit counter of the KDF; it starts at 1 and advances after each 32-byte
        /// block.
        /// </summary>
        private int ct;
        private ECPoint p2;
        private SM3Digest sm3keybase;
        private SM3Digest sm3c3;
        private readonly byte[] key = new byte[32];
        /// <summary>
        /// Next unused byte of key; reaching 32 makes Xor fetch a new block.
        /// </summary>
        private int keyOff;

        private byte[] X2 { get { return p2.AffineXCoord.GetEncoded(); } }
        private byte[] Y2 { get { return p2.AffineYCoord.GetEncoded(); } }

        private void Reset()
        {
            sm3keybase = new SM3Digest();
            sm3c3 = new SM3Digest();
            // The fixed 32-byte lengths match sm2p256v1, whose coordinates encode to 32 bytes.
            sm3keybase.BlockUpdate(X2, 0, 32);
            sm3keybase.BlockUpdate(Y2, 0, 32);
            sm3c3.BlockUpdate(X2, 0, 32);
            ct = 1;
            NextKey();
        }

        private void NextKey()
        {
            // Copying the base state keeps x2||y2 absorbed once, so block i is SM3(x2 || y2 || i),
            // e.g. the second block is SM3(x2 || y2 || 00 00 00 02).
            SM3Digest sm3keycur = new SM3Digest(sm3keybase);
            sm3keycur.Update((byte)(ct >> 24));
            sm3keycur.Update((byte)(ct >> 16));
            sm3keycur.Update((byte)(ct >> 8));
            sm3keycur.Update((byte)ct);
            sm3keycur.DoFinal(key, 0);
            keyOff = 0;
            ct++;
        }

        /// <summary>
        /// Picks a random k and returns C1 = kG; the shared point is k times the receiver's key.
        /// </summary>
        public ECPoint Init_enc(SM2 sm2, ECPoint userKey)
        {
            AsymmetricCipherKeyPair pair = sm2.ecc_key_pair_generator.GenerateKeyPair();
            BigInteger k = ((ECPrivateKeyParameters)pair.Private).D;
            ECPoint c1 = ((ECPublicKeyParameters)pair.Public).Q.Normalize();
            p2 = userKey.Multiply(k).Normalize();
            Reset();
            return c1;
        }

        public void Encrypt(byte[] data)
        {
            sm3c3.BlockUpdate(data, 0, data.Length);
            Xor(data);
        }

        public void Init_dec(BigInteger userD, ECPoint c1)
        {
            p2 = c1.Multiply(userD).Normalize();
            Reset();
        }

        public void Decrypt(byte[] data)
        {
            // Decryption must xor before hashing because C3 covers the plaintext; Encrypt hashes
            // before xoring for the same reason.
            Xor(data);
            sm3c3.BlockUpdate(data, 0, data.Length);
        }

        public void Dofinal(byte[] c3)
        {
            sm3c3.BlockUpdate(Y2, 0, 32);
            sm3c3.DoFinal(c3, 0);
            Reset();
        }

        private void Xor(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                if (keyOff == key.Length)
                {
                    NextKey();
                }
                data[i] ^= key[keyOff++];
            }
        }
    }
}
