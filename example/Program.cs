using UnityEngine;

// Does the engine's part for the scenario that the arguments name: builds its scene, steps the
// first frame, then plays it as the player or the game would.
string scenario = args.Length > 0 ? args[0] : string.Empty;
switch (scenario)
{
    case "rate":
        var rate = Scene.rate("https://play.google.com/store/apps/details?id=com.example.platboy");
        MonoBehaviour.StepFrame();
        rate.showRateDlg();
        var dlg = Object.FindObjectOfType<RateBtnCallback>();
        Debug.Log("rate dialog shown: " + (bool)dlg);
        if (dlg)
        {
            bool ok = args.Length > 1 && args[1] == "ok";
            Debug.Log(ok ? "click OK" : "click No");
            Scene.click(dlg.gameObject, ok ? 0 : 1);
            Debug.Log("rate dialog shown: " + (bool)Object.FindObjectOfType<RateBtnCallback>());
        }
        break;
    case "review":
        Debug.Log("the game asks for a review");
        NativeReviewRequest.RequestReview();
        break;
    default:
        Debug.Log("usage: dotnet run --project example -- rate ok|no | review");
        return 1;
}
return 0;
