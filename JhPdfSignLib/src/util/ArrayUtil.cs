/*
 * Answers whether an int array holds a given value with a linear scan, stopping at the first
 * match; a null or empty array yields false.
 */
namespace JhPdfSignLib.util
{
    class ArrayUtil
    {
        public static bool ContainsInt(int[] pages, int page)
        {
            bool result = false;
            if (pages == null)
            {
                return result;
            }
            for (int i = 0; i < pages.Length; i++)
            {
                if (pages[i] == page)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }
}
