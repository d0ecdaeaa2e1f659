using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
///  Helper methods for use with IEnumerable class
///  Complexity: O(N)
/// </summary>
internal static class EnumerableExtension
{
    public static T PickRandom<T>(this IEnumerable<T> source)
    {
        System.Random rnd = new System.Random();
 		
		Debug.Log ("Count:"+source.Count ());
		// Next's upper bound is exclusive, so the index is 0..Count-1. An empty source makes
		// Single throw.
		return source.Skip(rnd.Next(source.Count())).Take(1).Single();
    }
    
}
