namespace ZeroHub.Engine.Utilities
{
    /// <summary>
    /// RFC 4648 Base32, as ADC writes CIDs, PIDs and password salts.
    /// </summary>
    internal static class Base32
    {
        public static string Encode(byte[] data, bool padding)
        {
            return SimpleBase.Base32.Rfc4648.Encode(data, padding);
        }

        public static byte[] Decode(string text)
        {
            return SimpleBase.Base32.Rfc4648.Decode(text);
        }
    }
}
