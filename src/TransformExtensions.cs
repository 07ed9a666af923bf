/*
 * Copies the direct children of a transform, in hierarchy order, into a new array that does not
 * change if the hierarchy is edited later.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
	public static Transform[] GetChildren(this Transform transform)
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform child in transform)
		{
			children.Add(child);
		}
		return children.ToArray();
	}
}
