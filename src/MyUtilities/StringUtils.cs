namespace MyUtilities
{
    /// <summary>
    /// Text helpers.
    /// </summary>
    public class StringUtils
    {
        private const string Base62Digits = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Reads base-62 text (0-9, then a-z, then A-Z) as a number; empty text gives 0.
        /// </summary>
        public static long Base62toBase10(string base62Value)
        {
            long result = 0;
            foreach (char digit in base62Value)
            {
                result = result * 62 + Base62Digits.IndexOf(digit);
            }
            return result;
        }
    }
}
