namespace dratelor.zenralia.Common.Helper
{
  public static class StringExtensions
  {
    /// <summary>
    /// Creates a string no longer than maxLength.
    /// </summary>
    /// <param name="value">A string to truncate.</param>
    /// <param name="maxLength">Integer value representing the maximum length of the returned string. If less than zero returns empty string.</param>
    /// <returns></returns>
    public static string Truncate(this string value, int maxLength)
    {
      // A negative length would make Substring throw, so it yields an empty string instead.
      if (maxLength < 0) return string.Empty;
      // A null value throws here; when maxLength is at least the length, the same instance comes
      // back unchanged.
      return value.Length <= maxLength ? value : value.Substring(0, maxLength);
    }
  }

}
