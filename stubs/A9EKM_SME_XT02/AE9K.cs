// Stand-in for the native library A9EKM_SME_XT02, which cannot be had: it would yield a hidden
// passphrase. This one never supplies one: the text is left as it is and failure is returned.
namespace A9EKM_SME_XT02
{
    /// <summary>
    /// Passphrase source.
    /// </summary>
    public static class AE9K
    {
        /// <summary>
        /// Gets the passphrase of the given row.
        /// </summary>
        /// <param name="row">row of the passphrase table</param>
        /// <param name="passphrase">receives the passphrase; left unchanged</param>
        /// <returns>-1: no passphrase is available</returns>
        public static int selpc(int row, ref string passphrase)
        {
            return -1;
        }
    }
}
