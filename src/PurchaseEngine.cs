/*
 * Sends store purchases and restores through Billing and shows a lazily built shop dialog whose
 * two buttons trigger them. Start subscribes to Billing.purchaseComplete and OnDestroy
 * unsubscribes, and each completion is raised again as onPurchaseComplete with this component as
 * sender.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PurchaseEngine : MonoBehaviour
{
    /// <summary>
    /// Indexed by buyProduct; an index outside the array throws.
    /// </summary>
    public string[] kConsumProductIds;

    public int[] kRewardCoins;

    /// <summary>
    /// Passed whole to Billing.restore.
    /// </summary>
    public string[] kNonConsumProductIds;


    public delegate void EventHandler();
    /// <summary>
    /// Starts with an empty handler so raising it never finds it null, even with no subscribers.
    /// </summary>
    public event System.EventHandler<EventArgs> onPurchaseComplete = (sender, args) => { };
    public GameObject shopDlgPrefab;
    private GameObject shopDlg;
    private Button purchaseBtn;
    private Button restoreBtn;
    void Start()
    {
        Billing.purchaseComplete += purchaseComplete;
    }
    void OnDestroy()
    {
        Billing.purchaseComplete -= purchaseComplete;
    }

    public void buyProduct(int i)
    {
        realBuyProduct(i);
    }

    public void realBuyProduct(int id)
    {
        Billing.purchase(kConsumProductIds[id]);
    }


    public void restoreProduct()
    {
        realRestoreProduct();
    }

    public void realRestoreProduct()
    {
        Billing.restore(kNonConsumProductIds);
    }
    public void purchaseComplete(object sender, EventArgs args)
    {
        onPurchaseComplete(this, args);
    }

    public void showShopDialog()
    {
        if (shopDlg == null)
        {
            if (FindObjectOfType<UnityEngine.EventSystems.EventSystem>() == null)
            {
                var eventSystem = new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
                eventSystem.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
            }
            // Reuses an object named ShopCanvas when present; otherwise a new overlay canvas
            // scaled with screen size is made.
            GameObject canvasObj = GameObject.Find("ShopCanvas");
            Canvas canvas = canvasObj != null ? canvasObj.GetComponent<Canvas>() : null;
            if (canvasObj == null)
            {
                var layerObj = new GameObject("Canvas");
                canvas = layerObj.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;//screen space overlay
                CanvasScaler cs = layerObj.AddComponent<CanvasScaler>();
                cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;

                layerObj.AddComponent<UnityEngine.UI.GraphicRaycaster>();
            }
            shopDlg = Instantiate(shopDlgPrefab) as GameObject;
            shopDlg.transform.parent = canvas.transform;
            Image imgObj = shopDlg.GetComponent<Image>();
            imgObj.rectTransform.anchoredPosition = Vector3.zero;
            // Needs the prefab to hold at least two buttons: the first found buys product 0 and
            // the second restores.
            Button[] btns = shopDlg.GetComponentsInChildren<Button>();
            purchaseBtn = btns[0];
            restoreBtn = btns[1];
            CheckGameObject(shopDlg);
            CheckGameObject(purchaseBtn);
            CheckGameObject(restoreBtn);
            // The dialog is built here at run time, so its buttons are joined here, once.
            purchaseBtn.onClick.AddListener(() => buyProduct(0));
            restoreBtn.onClick.AddListener(restoreProduct);

        }
        shopDlg.SetActive(true);
    }

    public void hideShopDialog()
    {
        if (shopDlg != null)
        {
            shopDlg.SetActive(false);
        }
    }
    /// <summary>
    /// Only logs when a reference is missing; the caller carries on.
    /// </summary>
    private void CheckGameObject(UnityEngine.Object obj)
    {
        if (obj == null)
        {
            Debug.LogException(new UnityException("checkGameObject error"));
        }
    }
}
