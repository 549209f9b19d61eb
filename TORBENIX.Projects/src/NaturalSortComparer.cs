/*
 * Orders strings naturally: spaces are removed, each string is split into digit and non-digit
 * runs, and runs are compared pairwise, numerically when both parse as int. The split results are
 * cached per string until Dispose empties the cache.
 */
using System.Collections.Generic;
namespace TORBENIX.Projects
{
    public class NaturalSortComparer<T> : IComparer<string>, System.IDisposable
    {
        private bool isAscending;
        private Dictionary<string, string[]> table;
        public NaturalSortComparer(bool inAscendingOrder = true)
        {
            this.isAscending = inAscendingOrder;
            this.table = new Dictionary<string, string[]>();
        }
        public int Compare(string x, string y)
        {
            // Two nulls compare equal here; a single null throws at Replace.
            if (x == y)
            {
                return 0;
            }
            string[] xParts;
            if (!this.table.ContainsKey(x))
            {
                // The capture group keeps the digit runs in the result: track10 gives track, 10
                // and an empty string, track2 gives track, 2 and an empty string, so the second
                // runs decide and 2 sorts before 10.
                xParts = System.Text.RegularExpressions.Regex.Split(x.Replace(" ", ""), "([0-9]+)");
                this.table.Add(x, xParts);
            }
            else
            {
                xParts = this.table[x];
            }
            string[] yParts;
            if (!this.table.ContainsKey(y))
            {
                yParts = System.Text.RegularExpressions.Regex.Split(y.Replace(" ", ""), "([0-9]+)");
                this.table.Add(y, yParts);
            }
            else
            {
                yParts = this.table[y];
            }
            int index = 0;
            // When one part list is a prefix of the other, the side that runs out first sorts first
            // (in ascending order); equal part lists compare as 0.
            while (xParts[index] == yParts[index])
            {
                index++;
                if (xParts.Length == index || yParts.Length == index)
                {
                    int lengthOrder = xParts.Length.CompareTo(yParts.Length);
                    return this.isAscending ? lengthOrder : -lengthOrder;
                }
            }
            if (this.isAscending)
            {
                return NaturalSortComparer<T>.PartCompare(xParts[index], yParts[index]);
            }
            // Descending order negates the part comparison.
            return NaturalSortComparer<T>.PartCompare(xParts[index], yParts[index]) * -1;
        }
        int IComparer<string>.Compare(string x, string y)
        {
            return this.Compare(x, y);
        }
        private static int PartCompare(string left, string right)
        {
            int leftNumber;
            int rightNumber;
            // A run too long for int fails TryParse and falls back to culture string comparison,
            // under which 2 sorts after 10000000000.
            if (int.TryParse(left, out leftNumber) && int.TryParse(right, out rightNumber))
            {
                return leftNumber.CompareTo(rightNumber);
            }
            return left.CompareTo(right);
        }
        public void Dispose()
        {
            // Only empties the cache; the comparer keeps working afterwards and refills it.
            this.table.Clear();
        }
    }
}
