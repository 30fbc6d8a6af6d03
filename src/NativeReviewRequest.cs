/*
 * Holds a static RequestReview method that callers invoke without an instance.
 */
using UnityEngine;

public class NativeReviewRequest
{
	public static void RequestReview()
	{
	}
}
