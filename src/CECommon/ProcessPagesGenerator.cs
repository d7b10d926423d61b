/*
 * Turns a page expression into page numbers. Items are split on commas: "5" is one page, "3-6" is
 * a range, and "8-" runs up to count. With "1,3-6,8-", count 10 and step 2, the result is 1, 3, 5,
 * 8, 10. Pages beyond count are dropped, duplicates are kept, and a range whose start is above its
 * end adds nothing.
 */
using System.Text.RegularExpressions;

namespace CECommon
{
    public static class ProcessPagesGenerator
    {
        public static List<int> GenerateProcessPages(string pages, int count, int step)
        {
            if (step < 1)
            {
                throw new Exception("Invalid step " + step + " for pages: " + pages);
            }

            var list = new List<int>();
            // A null or blank expression splits into one empty item, which fails the match and
            // throws.
            foreach (string item in (pages ?? "").Split(','))
            {
                Match match = Regex.Match(item.Trim(), @"\A(\d+)(-(\d*))?\z");
                if (!match.Success)
                {
                    throw new Exception("Invalid page expression: " + pages);
                }

                // A digit run too large for an int makes int.Parse throw an OverflowException.
                int start = int.Parse(match.Groups[1].Value);
                int end = !match.Groups[2].Success ? start : match.Groups[3].Value == "" ? count : int.Parse(match.Groups[3].Value);
                for (int i = start; i <= end && i <= count; i += step)
                {
                    list.Add(i);
                }
            }

            return list;
        }
    }
}
