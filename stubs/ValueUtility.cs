// Stand-in for the framework's value helpers.
namespace BrariVan.Utility.Common
{
    /// <summary>
    /// Checks on values.
    /// </summary>
    public static class ValueUtility
    {
        /// <summary>
        /// True when the text is null or empty.
        /// </summary>
        public static bool IsEmptyOrNullString(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// True when the text holds at least one character.
        /// </summary>
        public static bool IsNotEmptyOrNullString(string value)
        {
            return !IsEmptyOrNullString(value);
        }
    }
}
