using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds each scenario's scene as the editor would: the prefabs under an inactive holder, the
/// engines with their inspector fields set. The example and the tests both build through it.
/// </summary>
public static class Scene
{
    private static Transform newScene()
    {
        SceneManager.LoadScene("Example");
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        return prefabs.transform;
    }

    private static GameObject ui(string name, Transform parent, params Type[] components)
    {
        var obj = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        obj.transform.parent = parent;
        return obj;
    }

    private static GameObject button(string name, Transform parent, Action onClick)
    {
        var obj = ui(name, parent, typeof(Button));
        obj.GetComponent<Button>().onClick.AddListener(onClick);
        return obj;
    }

    private static T engine<T>() where T : Component
    {
        return new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// Clicks the index-th button under root, as the player would.
    /// </summary>
    public static void click(GameObject root, int index)
    {
        root.GetComponentsInChildren<Button>()[index].onClick.Invoke();
    }

    /// <summary>
    /// The rate dialog prefab holds its RateBtnCallback and the OK and No buttons wired to it.
    /// </summary>
    public static RateEngine rate(string googleUrl)
    {
        var dlg = ui("RateDlg", newScene(), typeof(Canvas), typeof(RateBtnCallback));
        var callback = dlg.GetComponent<RateBtnCallback>();
        button("Ok", dlg.transform, callback.OnOkBtnClick);
        button("No", dlg.transform, callback.OnNoBtnClick);
        var rate = engine<RateEngine>();
        rate.googleUrl = googleUrl;
        rate.rateDlgPrefab = dlg;
        return rate;
    }

    /// <summary>
    /// The banner panel, hidden, holds the picture, a button to the store, and a close button.
    /// </summary>
    public static PromoteEngine image(string configBaseUrl)
    {
        newScene();
        var promote = engine<PromoteEngine>();
        promote.mMode = PromoteEngine.PromoteMode.MODE_IMAGE;
        promote.configBaseUrl = configBaseUrl;
        promote.mImagePanel = ui("ImagePanel", null);
        promote.mImagePanel.SetActive(false);
        promote.mPicImage = button("Pic", promote.mImagePanel.transform, promote.openAppStoreUrl).AddComponent<Image>();
        button("Close", promote.mImagePanel.transform, promote.hidePromotePanel);
        return promote;
    }

    /// <summary>
    /// The icon panel prefab has a size, its PromoteIconPanel, and a child Image that clicks it.
    /// </summary>
    public static PromoteEngine icon()
    {
        var panel = ui("IconPanel", newScene(), typeof(PromoteIconPanel));
        ((RectTransform)panel.transform).sizeDelta = new Vector2(200, 100);
        button("Icon", panel.transform, panel.GetComponent<PromoteIconPanel>().onIconClick).AddComponent<Image>();
        var promote = engine<PromoteEngine>();
        promote.iconPanelPrefab = panel;
        return promote;
    }

    /// <summary>
    /// Two consumables with their rewards, one non-consumable, and the shop dialog prefab: an Image
    /// with the purchase and restore buttons.
    /// </summary>
    public static PurchaseEngine shop()
    {
        var dlg = ui("ShopDlg", newScene(), typeof(Image));
        ui("Purchase", dlg.transform, typeof(Button));
        ui("Restore", dlg.transform, typeof(Button));
        var purchase = engine<PurchaseEngine>();
        purchase.kConsumProductIds = new[] { "coins_100", "coins_500" };
        purchase.kRewardCoins = new[] { 100, 500 };
        purchase.kNonConsumProductIds = new[] { "no_ads" };
        purchase.shopDlgPrefab = dlg;
        return purchase;
    }
}
