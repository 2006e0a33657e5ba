/*
 * Runs SM4 over a whole buffer in one call, as ECB when no IV is given and as CBC otherwise. The
 * context carries the direction and key set by sm4_setkey_enc or sm4_setkey_dec. isPadding decides
 * whether PKCS#7 padding is added on encryption and stripped on decryption. Crypt returns a new
 * array and leaves input unchanged.
 */
using System;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace Zalriza.Common.gm
{
    /// <summary>
    /// Settings of one SM4 run: mode 1 encrypts, 0 decrypts; isPadding adds/strips PKCS#7 padding.
    /// </summary>
    public class SM4_Context
    {
        public int mode = 1;
        public bool isPadding = true;
        internal byte[] key;
    }

    /// <summary>
    /// SM4 (GB/T 32907) in ECB and CBC over BouncyCastle's SM4Engine.
    /// </summary>
    public class SM4
    {
        private const int SM4_ENCRYPT = 1;
        private const int SM4_DECRYPT = 0;

        public void sm4_setkey_enc(SM4_Context ctx, byte[] key)
        {
            ctx.mode = SM4_ENCRYPT;
            ctx.key = key;
        }

        public void sm4_setkey_dec(SM4_Context ctx, byte[] key)
        {
            ctx.mode = SM4_DECRYPT;
            ctx.key = key;
        }

        public byte[] sm4_crypt_ecb(SM4_Context ctx, byte[] input)
        {
            return Crypt(ctx, null, input);
        }

        public byte[] sm4_crypt_cbc(SM4_Context ctx, byte[] iv, byte[] input)
        {
            // The IV is cloned because Crypt overwrites chain with each ciphertext block, so the
            // caller's IV stays intact.
            return Crypt(ctx, (byte[])iv.Clone(), input);
        }

        private static byte[] Crypt(SM4_Context ctx, byte[] chain, byte[] input)
        {
            bool encrypt = ctx.mode == SM4_ENCRYPT;
            if (ctx.isPadding && encrypt)
            {
                // A whole block is added when the length is already a multiple of 16; e.g. 20
                // bytes get twelve 0x0C bytes to make 32.
                int pad = 16 - input.Length % 16;
                byte[] padded = new byte[input.Length + pad];
                Array.Copy(input, padded, input.Length);
                for (int i = input.Length; i < padded.Length; i++) { padded[i] = (byte)pad; }
                input = padded;
            }
            SM4Engine engine = new SM4Engine();
            engine.Init(encrypt, new KeyParameter(ctx.key));
            byte[] output = new byte[input.Length];
            byte[] block = new byte[16];
            // Without padding, a length that is not a multiple of 16 makes Array.Copy throw on the
            // last partial block.
            for (int off = 0; off < input.Length; off += 16)
            {
                Array.Copy(input, off, block, 0, 16);
                if (chain != null && encrypt)
                {
                    for (int i = 0; i < 16; i++) { block[i] ^= chain[i]; }
                }
                engine.ProcessBlock(block, 0, output, off);
                if (chain != null)
                {
                    if (encrypt)
                    {
                        Array.Copy(output, off, chain, 0, 16);
                    }
                    else
                    {
                        // CBC decryption xors with the previous ciphertext block, then keeps this
                        // block's ciphertext as the next chain value.
                        for (int i = 0; i < 16; i++) { output[off + i] ^= chain[i]; }
                        Array.Copy(input, off, chain, 0, 16);
                    }
                }
            }
            if (ctx.isPadding && !encrypt && output.Length > 0)
            {
                // The pad length comes from the last byte alone; values outside 1..16 or longer
                // than the output throw.
                int pad = output[output.Length - 1];
                if (pad < 1 || pad > 16 || pad > output.Length)
                {
                    throw new ArgumentException("SM4 padding is invalid");
                }
                Array.Resize(ref output, output.Length - pad);
            }
            return output;
        }
    }
}
