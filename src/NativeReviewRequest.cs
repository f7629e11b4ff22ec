using UnityEngine;

/// <summary>
/// Static entry point for a platform review prompt, asked for through the engine.
/// </summary>
public class NativeReviewRequest
{
    public static void RequestReview()
    {
        UnityEngine.iOS.Device.RequestStoreReview();
    }
}
