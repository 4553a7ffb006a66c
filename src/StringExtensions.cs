namespace MileZo.TestingFramework
{
    internal static class StringExtensions
    {
        /// <summary>
        /// True when the string is null or empty.
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
