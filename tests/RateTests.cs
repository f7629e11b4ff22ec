/*
 * Checks the rate dialog: No hides it without opening the store, while Ok opens googleUrl and
 * saves is_rated, so a later scene in the same data folder shows no dialog.
 */
using UnityEngine;
using Xunit;

public class RateTests : SceneTest
{
    private RateEngine showDialog()
    {
        var engine = Scene.rate("https://store.example/app");
        MonoBehaviour.StepFrame();
        engine.showRateDlg();
        return engine;
    }

    [Fact]
    public void noHidesTheDialogAndOkIsRememberedSoItIsNotShownAgain()
    {
        var engine = showDialog();
        // Index 1 is No, the second button that Scene.rate adds.
        Scene.click(Object.FindObjectOfType<RateBtnCallback>().gameObject, 1);
        Assert.Null(Object.FindObjectOfType<RateBtnCallback>());
        Assert.DoesNotContain("OpenURL", Log);

        engine.showRateDlg();
        Scene.click(Object.FindObjectOfType<RateBtnCallback>().gameObject, 0);
        Assert.Contains("OpenURL: https://store.example/app", Log);
        Assert.Null(Object.FindObjectOfType<RateBtnCallback>());

        showDialog();
        Assert.Null(Object.FindObjectOfType<RateBtnCallback>());
    }

    [Fact]
    public void reviewAsksThePlatformForItsPrompt()
    {
        NativeReviewRequest.RequestReview();
        Assert.Contains("RequestStoreReview", Log);
    }
}
