/*
 * Compares int arrays by their elements in order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Beldevo.Year_2021_Rep.Unity
{
    //按内容比较int[]
    public class ArrayIEqualityComparer : IEqualityComparer<int[]>
    {
        public bool Equals(int[] x, int[] y)
        {
            // Two nulls are equal; a null and an array are not.
            if (x == null || y == null)
            {
                return x == y;
            }
            return x.SequenceEqual(y);
        }

        /// <summary>
        /// Order matters: {1,2} gives (17*31+1)*31+2 = 16370 and {2,1} gives 16400. The sum wraps
        /// on overflow in the default unchecked context, and a null array throws.
        /// </summary>
        public int GetHashCode(int[] obj)
        {
            int hash = 17;
            foreach (int item in obj)
            {
                hash = hash * 31 + item;
            }
            return hash;
        }
    }
}
