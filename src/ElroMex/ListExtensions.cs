using System;
using System.Collections.Generic;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;

namespace ElroMex
{
	public static class ListExtensions
    {
		/// <summary>
		/// Returns whether the item was actually added to the list.
		/// </summary>
		public static bool TryUniqueAdd<T>(this List<T> list, T item)
		{
			// Contains is a linear scan, so each add costs O(n).
			if (list.Contains(item))
				return false;
			else
			{
				list.Add(item);
				return true;
			}
		}

		/// <summary>
		/// An out-of-range index returns default(T) instead of throwing, so a null or zero result
		/// can mean either a stored value or a miss.
		/// </summary>
		public static T GetSafely<T>(this List<T> list, int index)
		{
			if (index >= 0 && index < list.Count)
				return list[index];
			else
				return default(T);
		}
    }
}
