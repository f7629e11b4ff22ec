/*
 * Each scenario except review builds its scene through Scene, then calls MonoBehaviour.StepFrame
 * so that every engine's Start runs before anything is asked of it. It then drives the engine as
 * the player or the game would, and logs what a player would see after each step. A missing or
 * unknown scenario prints the usage and returns 1; every listed scenario returns 0.
 */
using UnityEngine;
using UnityEngine.UI;

// Does the engine's part for the scenario that the arguments name: builds its scene, steps the
// first frame, then plays it as the player or the game would.
string scenario = args.Length > 0 ? args[0] : string.Empty;
switch (scenario)
{
    case "rate":
        var rate = Scene.rate("https://play.google.com/store/apps/details?id=com.example.platboy");
        // Runs RateEngine.Start, which sets RateEngine.sInstance, before the dialog is shown.
        MonoBehaviour.StepFrame();
        rate.showRateDlg();
        // FindObjectOfType skips the prefab under the inactive Prefabs holder, so it can only find
        // the clone that showRateDlg made; if is_rated is already 1 in the saved PlayerPrefs,
        // there is none and the log shows false.
        var dlg = Object.FindObjectOfType<RateBtnCallback>();
        Debug.Log("rate dialog shown: " + (bool)dlg);
        if (dlg)
        {
            bool ok = args.Length > 1 && args[1] == "ok";
            Debug.Log(ok ? "click OK" : "click No");
            // The dialog root has no Button, so index 0 is the Ok child and index 1 the No child,
            // in the order Scene.rate adds them.
            Scene.click(dlg.gameObject, ok ? 0 : 1);
            Debug.Log("rate dialog shown: " + (bool)Object.FindObjectOfType<RateBtnCallback>());
        }
        break;
    case "image":
        var banner = Scene.image(args[1]);
        MonoBehaviour.StepFrame();
        Debug.Log("banner shown: " + banner.mImagePanel.activeSelf);
        if (banner.mImagePanel.activeSelf)
        {
            var picture = banner.mPicImage.sprite.texture;
            Debug.Log("picture: " + picture.width + "x" + picture.height + "; click the banner");
            // Scene.image adds Pic, which opens the store, before Close, so index 0 clicks the
            // picture and index 1 closes the panel.
            Scene.click(banner.mImagePanel, 0);
            Debug.Log("close the banner");
            Scene.click(banner.mImagePanel, 1);
            Debug.Log("banner shown: " + banner.mImagePanel.activeSelf);
        }
        break;
    case "icon":
        var promote = Scene.icon();
        MonoBehaviour.StepFrame();
        // The config is given after StepFrame; the test
        // nothingShowsWhenADownloadFailsOrTheIconConfigComesBeforeThePanel shows that one given
        // before leaves the panel hidden.
        promote.onLoadIconConfig(args[1], args[2]);
        var panel = Object.FindObjectOfType<PromoteIconPanel>();
        // The panel counts as shown while its x scale is positive.
        Debug.Log("icon shown: " + (panel.transform.localScale.x > 0));
        if (panel.transform.localScale.x > 0)
        {
            var icon = panel.gameObject.GetComponentInChildren<Image>().sprite.texture;
            Debug.Log("icon: " + icon.width + "x" + icon.height + "; click the icon");
            Scene.click(panel.gameObject, 0);
            promote.hideIconPanel();
            Debug.Log("icon shown: " + (panel.transform.localScale.x > 0));
        }
        break;
    case "shop":
        var shop = Scene.shop();
        MonoBehaviour.StepFrame();
        int raised = 0;
        // Billing.paid is never set here and Billing.owned starts empty, so neither click
        // completes a purchase and raised stays 0.
        shop.onPurchaseComplete += (sender, e) => raised++;
        shop.showShopDialog();
        // Find skips the prefab under the inactive holder, so this is the clone that
        // showShopDialog made.
        var dialog = GameObject.Find("ShopDlg(Clone)");
        Debug.Log("shop shown: " + dialog.activeSelf + "; click purchase");
        Scene.click(dialog, 0);
        Debug.Log("onPurchaseComplete raised: " + raised + "; click restore");
        Scene.click(dialog, 1);
        Debug.Log("onPurchaseComplete raised: " + raised + "; hide the shop");
        shop.hideShopDialog();
        Debug.Log("shop shown: " + dialog.activeSelf + "; open the shop");
        shop.showShopDialog();
        // A different object under the same name means showShopDialog made a new dialog instead of
        // showing the hidden one again.
        Debug.Log("shop shown: " + dialog.activeSelf + ", built again: " + (GameObject.Find("ShopDlg(Clone)") != dialog));
        break;
    case "review":
        Debug.Log("the game asks for a review");
        NativeReviewRequest.RequestReview();
        break;
    default:
        Debug.Log("usage: dotnet run --project example -- rate ok|no | image BASE_URL | icon ICON_URL STORE_URL | shop | review");
        return 1;
}
return 0;
