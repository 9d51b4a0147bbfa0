namespace Licensing
{
    /// <summary>
    /// Encodes serial numbers and other stored secrets so they are not kept as plain text.
    /// </summary>
    public static class LicenseController
    {
        private static readonly byte[] key = { 0x5A, 0xC3, 0x17, 0x8E, 0x2B, 0xF4, 0x61, 0x9D };

        /// <summary>
        /// XORs each byte with a repeating key, so the result has the same length and encoding it
        /// again gives back the original bytes.
        /// </summary>
        public static byte[] EncodeSerialNumber(byte[] data)
        {
            byte[] encoded = new byte[data.Length];

            for (int i = 0; i < data.Length; i++)
            {
                encoded[i] = (byte)(data[i] ^ key[i % key.Length]);
            }

            return encoded;
        }
    }
}
