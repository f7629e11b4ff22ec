using UnityEngine;

/// <summary>
/// Static entry point for a platform review prompt; it currently has no body.
/// </summary>
public class NativeReviewRequest
{
    public static void RequestReview()
    {
    }
}
