using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ShopTests : SceneTest
{
    public ShopTests()
    {
        Billing.paid = false;
        Billing.owned.Clear();
    }

    [Fact]
    public void purchaseAndRestoreCompleteOnlyWhenPaidOrOwnedAndNotAfterTheEngineIsDestroyed()
    {
        var engine = Scene.shop();
        MonoBehaviour.StepFrame();
        var raised = new List<(object, string)>();
        engine.onPurchaseComplete += (sender, e) => raised.Add((sender, ((PurchaseEventArgs)e).productId));
        engine.showShopDialog();
        var dialog = GameObject.Find("ShopDlg(Clone)");
        Scene.click(dialog, 0);
        Scene.click(dialog, 1);
        Assert.Empty(raised);

        Billing.paid = true;
        Billing.owned.Add("no_ads");
        Scene.click(dialog, 0);
        Scene.click(dialog, 1);
        Assert.Equal(new (object, string)[] { (engine, "coins_100"), (engine, "no_ads") }, raised);

        // Destroy calls the engine's OnDestroy, after which a paid purchase raises nothing more.
        Object.Destroy(engine.gameObject);
        Scene.click(dialog, 0);
        Assert.Equal(2, raised.Count);
    }

    [Fact]
    public void anExistingShopCanvasIsReused()
    {
        var engine = Scene.shop();
        // An existing ShopCanvas is made before showShopDialog, which must then use it as the
        // dialog's parent.
        var canvas = new GameObject("ShopCanvas", typeof(Canvas));
        engine.showShopDialog();
        Assert.Same(canvas.transform, GameObject.Find("ShopDlg(Clone)").transform.parent);
    }
}
