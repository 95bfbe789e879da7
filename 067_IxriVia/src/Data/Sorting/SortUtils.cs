namespace IxriVia.Data.Sorting
{
	/// <summary>
	/// Various sorting algorothms.
	/// </summary>
	public static class SortUtils
	{
		#region quickselect

		/// <summary>
		/// Selects the nth largest element, where n is specified but unsortet data.
		/// </summary>
		/// <param name="list">The list of unsortet data.</param>
		/// <param name="max">The length of the list.</param>
		/// <param name="wanted">The value of n.</param>
		/// <returns>Returns the specified element of the list.</returns>
		public unsafe static float QuickSelect(float* list, int max, int wanted)
		{
			int min = 0;

			// Works on indices min..max inclusive, so max is the last index, not the count. The
			// order is descending, so wanted 1 gives the largest.
			while (min < max)
			{
				float x = list[min];
				int low = min;
				int high = max;
				while (true)
				{
					while (list[low] > x)
					{
						++low;
					}

					while (list[high] < x)
					{
						--high;
					}

					if (low >= high)
					{
						break;
					}

					float temp = list[low];
					list[low] = list[high];
					list[high] = temp;
					low++;
					high--;
				}

				// After partitioning, indices min..pivot hold values at least x; num counts them,
				// to choose which side holds the wanted rank.
				int pivot = high;
				int num = pivot - min + 1;
				if (wanted <= num)
				{
					max = pivot;
				}
				else
				{
					min = pivot + 1;
					// The rank is shifted by the elements dropped from the left side.
					wanted = wanted - num;
				}
			}

			return list[min];
		}
		#endregion
	}
}
