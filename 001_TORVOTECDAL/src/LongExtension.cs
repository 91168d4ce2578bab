namespace TORVOTEC.DAL
{
    /// <summary>
    /// Formats a byte count for display. Results from k upward are HTML markup, while smaller
    /// values are plain text.
    /// </summary>
    public static class LongExtension
    {
        /// <summary>
        /// a helper function that returns the respective byte size format 
        /// 1024 B = 1 KiB = 1,024 bytes
        /// 1024 KiB = 1 MiB = 1,048,576 bytes
        /// 1024 MiB = 1 GiB = 1,073,741,824 bytes
        /// 1000 B = 1 KB = 1,000 bytes
        /// 1000 KB = 1 MB = 1,000,000 bytes
        /// 1000 MB = 1 GB = 1,000,000,000 bytes
        /// </summary>
        /// <param name="byteLength">length in bytes (ex. 85 B, 8,4 KiB, 162 MiB)</param>
        /// <param name="isISO">ISO vs Legacy</param>
        public static string ToSizeString(this long byteLength, bool isISO = true)
        {
            // Prefix values to use
            int k = 1024;
            string suffix = "b";

            // Legacy mode uses powers of 1000 and the suffix "o".
            if (!isISO)
            {
                suffix = "o";
                k = 1000;
            }

            // Byte size
            if (byteLength < k)
            {
                // Below one unit of k the number is shown unscaled, for example "85 b".
                return string.Format("{0} {1}", byteLength, suffix);
            }

            // calculate
            int i = (int)(Math.Log(byteLength) / Math.Log(k));
            // i is floor(log base k of byteLength). For 1,500,000 with k = 1024, i = 2 and
            // 1,500,000 / 1,048,576 ≈ 1.43, giving "1.43 Mb". The largest long gives i = 6 ("E"),
            // which stays inside the prefix string.
            double byteCount = byteLength / Math.Pow(k, i);

            // Get suffix value
            return $"<span class='number'>{byteCount:##.##}</span> <span class='unit'>{"KMGTPEZY"[i - 1]}{suffix}</span>";
        }
    }
}
