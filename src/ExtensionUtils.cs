/*
 * Static helpers: SetLayerRecursively sets one layer on an object and every descendant, ToOrdinal
 * gives a number's English suffix, and Shuffle reorders a list in place.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ExtensionUtils {

	public static void SetLayerRecursively (GameObject go, int layer) {
		go.layer = layer;
		foreach (Transform child in go.transform) {
			SetLayerRecursively (child.gameObject, layer);
		}
	}

	/// <summary>
	/// The suffix shown beside a standing: 1 "st", 2 "nd", 3 "rd", 11 to 13 "th".
	/// </summary>
	public static string ToOrdinal (this int number) {
		// Checked first so that 11, 112 and 213 give th rather than st, nd or rd.
		if (number % 100 >= 11 && number % 100 <= 13) {
			return "th";
		}
		switch (number % 10) {
		case 1:
			return "st";
		case 2:
			return "nd";
		case 3:
			return "rd";
		default:
			return "th";
		}
	}

	public static void Shuffle<T> (this IList<T> list) {
		for (int i = list.Count - 1; i > 0; i--) {
			int j = Random.Range (0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}
