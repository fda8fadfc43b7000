namespace Telsavia.Tasks
{
    /// <summary>
    /// A string hash that stays the same across processes and runtimes (the 64-bit .NET Framework
    /// string hash), for keys that are stored or sent to other machines.
    /// </summary>
    public static class StringMethods
    {
        public static int GetLegacyHashCode(this string value)
        {
            int hash1 = 5381;
            int hash2 = hash1;
            for (int i = 0; i < value.Length; i += 2)
            {
                hash1 = ((hash1 << 5) + hash1) ^ value[i];
                if (i + 1 >= value.Length)
                    break;
                hash2 = ((hash2 << 5) + hash2) ^ value[i + 1];
            }
            return hash1 + (hash2 * 1566083941);
        }
    }
}
