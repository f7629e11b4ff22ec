using System.IO;
using UnityEngine;
using Xunit;

public class PromoteTests : SceneTest
{
    /// <summary>
    /// Climbs four folders from the build output, which must sit that deep under the folder holding
    /// stubs.
    /// </summary>
    private static readonly string sServer = "file://" + Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "../../../../stubs/promote")) + "/";

    private static bool shown(PromoteIconPanel panel) => panel.transform.localScale.x > 0;

    private PromoteEngine showBanner(string picture = "banner.png")
    {
        var dir = Path.Combine(Application.persistentDataPath, "server/");
        Directory.CreateDirectory(dir);
        // The engine gets dir as its base URL; the PlatBoy file there names the picture and the
        // store URL that the Pic button opens.
        File.WriteAllText(dir + "PlatBoy", "{\"name\": \"PlatBoy\", \"pic_url\": \"" + sServer + picture + "\", \"app_url\": \"https://store.example/app\"}");
        var engine = Scene.image("file://" + dir);
        MonoBehaviour.StepFrame();
        return engine;
    }

    private PromoteIconPanel showIcon(string iconUrl)
    {
        var engine = Scene.icon();
        MonoBehaviour.StepFrame();
        engine.onLoadIconConfig(iconUrl, "https://store.example/icon");
        return Object.FindObjectOfType<PromoteIconPanel>();
    }

    [Fact]
    public void bannerShowsOpensTheStoreClosesAndIsShownFromItsFileNextTime()
    {
        var engine = showBanner();
        Assert.True(engine.mImagePanel.activeSelf);
        Assert.Equal(16, engine.mPicImage.sprite.texture.width);
        Scene.click(engine.mImagePanel, 0);
        Assert.Contains("OpenURL: https://store.example/app", Log);
        Scene.click(engine.mImagePanel, 1);
        Assert.False(engine.mImagePanel.activeSelf);
        // The first showing fetched the picture, so nothing was loaded locally yet.
        Assert.DoesNotContain("load local", Log);

        // The new scene destroys every object, but the data folder stays for the whole test, so
        // what the first showing saved is still there.
        engine = showBanner();
        Assert.True(engine.mImagePanel.activeSelf);
        Assert.Contains("load local", Log);
    }

    [Fact]
    public void iconShowsOpensTheStoreHidesAndIsShownFromItsFileNextTime()
    {
        var panel = showIcon(sServer + "icon.png");
        Assert.True(shown(panel));
        Assert.Equal(8, panel.gameObject.GetComponentInChildren<UnityEngine.UI.Image>().sprite.texture.height);
        Scene.click(panel.gameObject, 0);
        Assert.Contains("OpenURL: https://store.example/icon", Log);
        PromoteEngine.sInstance.hideIconPanel();
        Assert.False(shown(panel));
        Assert.DoesNotContain("PromoteIconShow", Log);

        Assert.True(shown(showIcon(sServer + "icon.png")));
        Assert.Contains("PromoteIconShow", Log);
    }

    [Fact]
    public void nothingShowsWhenADownloadFailsOrTheIconConfigComesBeforeThePanel()
    {
        // A missing picture keeps the panel hidden and logs no PromoteShow.
        Assert.False(showBanner("missing.png").mImagePanel.activeSelf);
        Assert.DoesNotContain("PromoteShow", Log);

        // The config itself cannot be read here, so WWW sets its error and the engine logs it.
        var engine = Scene.image(sServer + "missing/");
        MonoBehaviour.StepFrame();
        Assert.False(engine.mImagePanel.activeSelf);
        Assert.Contains("Error: ", Log);

        Assert.False(shown(showIcon(sServer + "missing.png")));

        // The config arrives before Start has run; the panel stays hidden and nothing is saved.
        engine = Scene.icon();
        engine.onLoadIconConfig(sServer + "icon.png", "https://store.example/icon");
        MonoBehaviour.StepFrame();
        Assert.False(shown(Object.FindObjectOfType<PromoteIconPanel>()));
        Assert.DoesNotContain("savePath", Log);
    }
}
