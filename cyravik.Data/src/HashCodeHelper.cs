/*
 * Folds nullable hash codes into one int, starting at 17 and multiplying by 31 per element; nulls
 * count as 0.
 */
namespace cyravik.Data
{
public static class HashCodeHelper
{
    public static int Combine(params int?[] hashCodes)
    {
        if (hashCodes == null || hashCodes.Length == 0)
            return 0;

        unchecked
        {
            int hash = 17;
            foreach (int? h in hashCodes)
            {
                hash = hash * 31 + h.GetValueOrDefault();
            }
            return hash;
        }
    }
}
}
