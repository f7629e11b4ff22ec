/*
 * Shows a cross-promotion for another app, either as a full image panel or as a small icon, and
 * opens that app's store link when tapped. In image mode Start fetches a JSON config over the
 * network and caches its text in PlayerPrefs, then LoadLocalConfig reads pic_url and app_url and
 * GetImage shows the picture. In icon mode Start builds a canvas holding the icon panel prefab,
 * and the icon only appears after onLoadIconConfig supplies an icon URL and a store URL.
 * Downloaded pictures are saved as PNG files named from the URL's hash, so later runs load them
 * from disk instead of the network.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PromoteEngine : MonoBehaviour, Engine {
    public string appName = "PlatBoy";
    public string configBaseUrl = "https://promote.example/promote/game/";
    private Texture2D newTexture;
    public Image mPicImage;
    public GameObject mImagePanel;
    private PromoteIconPanel mIconPanel;
    public GameObject iconPanelPrefab;
    private GameObject iconPanelObj;
    /// <summary>
    /// Guards GetIcon: no icon is fetched until setupIconPanel has built the canvas and found the
    /// panel.
    /// </summary>
    private bool isIconPanelSetup = false;//setup panel in case of icon panel unprepared
    public PromoteMode mMode = PromoteMode.MODE_ICON;
    /// <summary>
    /// These three are set from the config (picture and store link) or from onLoadIconConfig (icon
    /// and store link); an empty value stops the matching download or link.
    /// </summary>
    private string mPicUrl = string.Empty;
    private string mAppUrl = string.Empty;
    private string mIconUrl = string.Empty;
    /// <summary>
    /// PlayerPrefs key holding the last successfully downloaded config JSON, so a failed fetch
    /// still has something to read.
    /// </summary>
    private static string KEY_LOCAL_CONF = "key_local_conf";

    public enum PromoteMode
    {
        MODE_ICON = 0, MODE_IMAGE
    }

    /// <summary>
    /// Set in Start, so it stays null until this component has started; PromoteIconPanel checks it
    /// before use.
    /// </summary>
    public static PromoteEngine sInstance;

    void Start()
    {
        sInstance = this;

        if (mMode == PromoteMode.MODE_IMAGE)
        {
            StartCoroutine(LoadNetworkConfig());
        }
        // Called in both modes, but setupIconPanel does nothing unless the mode is MODE_ICON.
        setupIconPanel();
    }

    public void setupIconPanel()
    {
        if (mMode == PromoteMode.MODE_ICON)
        {
            // Buttons on the panel need an EventSystem to receive clicks, so one is created with a
            // standalone input module when the scene has none.
            if (FindObjectOfType<UnityEngine.EventSystems.EventSystem>() == null)
            {
                var eventSystem = new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
                eventSystem.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
            }
            var newLayer = new GameObject("Canvas");
            Canvas canvas = newLayer.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;//screen space overlay
            CanvasScaler cs = newLayer.AddComponent<CanvasScaler>();
            cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            newLayer.AddComponent<UnityEngine.UI.GraphicRaycaster>();
            iconPanelObj = Instantiate(iconPanelPrefab) as GameObject;
            iconPanelObj.transform.parent = canvas.transform;
            RectTransform rect = iconPanelObj.GetComponent<RectTransform>();
            // Offsets the panel by half its size: a 200x100 panel gets anchored position (-100,
            // 50).
            rect.anchoredPosition = new Vector2(-rect.sizeDelta[0] / 2, rect.sizeDelta[1] / 2);
            // Looks up any PromoteIconPanel in the scene rather than reading it from iconPanelObj;
            // the panel is hidden until an icon is loaded.
            mIconPanel = FindObjectOfType<PromoteIconPanel>();
            if (mIconPanel)
            {
                mIconPanel.hide();
            }
            else
            {
                Debug.Log("no icon panel");
            }
            Debug.Log("setupIconPanel");
            isIconPanelSetup = true;
        }
    }

    private void LoadLocalConfig()
    {
        // GetString returns an empty string when the key was never set, which leads to the else
        // branch below.
        string json = PlayerPrefs.GetString(KEY_LOCAL_CONF);
        if (json != null && !string.Empty.Equals(json))
        {
            var obj = LitJson.JsonMapper.ToObject(json);
            Debug.Log(" name= " + obj["name"] + " pic_url=" + obj["pic_url"] + " app_url=" + obj["app_url"]);
            // The casts expect both fields as JSON strings; mIconUrl is not read from this config.
            mPicUrl = (string)obj["pic_url"];
            mAppUrl = (string)obj["app_url"];

            if (mMode == PromoteMode.MODE_IMAGE)
            {
                StartCoroutine(GetImage());
            }
            else if (mMode == PromoteMode.MODE_ICON)
            {
                StartCoroutine(GetIcon());
            }
        }
        else
        {
            Debug.Log("local cofing is null");
        }
    }

    System.Collections.IEnumerator LoadNetworkConfig()
    {
        string url = configBaseUrl + appName;
        WWW www = new WWW(url);
        // Polls once per frame until the request finishes.
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        // A failed request keeps the config cached by an earlier one.
        if (www.error != null)
        {
            Debug.LogError(www.error);
        }
        else
        {
            PlayerPrefs.SetString(KEY_LOCAL_CONF, www.text);
        }
        // Reached on success and on failure, so a config cached by an earlier run is still used
        // when the fetch fails.
        LoadLocalConfig();
    }

    public void onLoadIconConfig(string icon_url, string store_url)
    {
        Debug.Log("onLoadIconConfig url:" + icon_url);
        mIconUrl = icon_url;
        mAppUrl = store_url;
        StartCoroutine(GetIcon());
    }

    System.Collections.IEnumerator GetIcon()
    {
        if (string.IsNullOrEmpty(mIconUrl) || !isIconPanelSetup)
        {
            yield break;
        }
        // Same path that a successful download writes to below, built from the hash of the URL.
        var imgPath = GetFilePath() + GetFileName(mIconUrl);

        // An icon already saved for this URL is shown from its file instead of downloading it again.
        if (File.Exists(imgPath))
        {
            StartCoroutine(loadLocalIcon());
            yield break;
        }
        WWW www = new WWW(mIconUrl);
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        if (www.error != null)
        {
            Debug.LogError(www.error);
            yield return -1;
        }
        else
        {
            newTexture = www.texture;
            // Encoded before display so the same bytes can be written to the cache file
            // afterwards.
            byte[] pngData = newTexture.EncodeToPNG();
            if (mIconPanel != null)
            {
                mIconPanel.show();
                Image iconImg = mIconPanel.gameObject.GetComponentInChildren<Image>();
                if (iconImg)
                {
                    iconImg.sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    Debug.LogError("can't find iconImg");
                }

                // A failed write is only logged; the icon has already been shown.
                try
                {
                    if (!Directory.Exists(GetFilePath()))
                    {
                        Directory.CreateDirectory(GetFilePath());
                    }
                    string filePath = GetFilePath() + GetFileName(mIconUrl);
                    File.WriteAllBytes(filePath, pngData);
                    Debug.Log("savePath:" + filePath);
                }
                catch (IOException ex)
                {
                    Debug.LogError(ex);
                }
            }
            else
            {
                Debug.Log("GetIcon icon panel is null");
            }
        }
    }

    System.Collections.IEnumerator loadLocalIcon()
    {
        // Reads the cached PNG through WWW with a file URL, so it decodes into a texture the same
        // way a network download does.
        var iconPath = "file:///" + GetFilePath() + GetFileName(mIconUrl);
        Debug.Log("loadLocalImage:" + iconPath);
        WWW www = new WWW(iconPath);
        yield return www;
        if (www.isDone)
        {
            newTexture = www.texture;
            // A file that fails to decode leaves newTexture null, in which case the panel is
            // hidden rather than shown empty.
            if (mIconPanel != null && newTexture != null)
            {
                mIconPanel.show();
                Image iconImg = mIconPanel.gameObject.GetComponentInChildren<Image>();
                if (iconImg)
                {
                    iconImg.sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));
                    Umeng.Analytics.Event("PromoteIconShow");
                }
                else
                {
                    Debug.LogError("can't find iconImg");
                }
            }
            else
            {
                if (mIconPanel == null)
                {
                    Debug.Log("loadLocalIcon icon panel is null");
                }
                if (newTexture == null)
                {
                    Debug.Log("loadLocalIcon newTexture is null");
                    if (mIconPanel != null)
                    {
                        mIconPanel.hide();
                    }
                }
            }
        }
    }

    System.Collections.IEnumerator GetImage()
    {
        if (string.IsNullOrEmpty(mPicUrl))
        {
            yield break;
        }
        var imgPath = GetFilePath() + GetFileName(mPicUrl);

        // A cached copy takes priority; the network is only used when no file exists for this URL.
        if (File.Exists(imgPath))
        {
            StartCoroutine(loadLocalImage());
            yield return -1;
        }
        else
        {

            WWW www = new WWW(mPicUrl);
            yield return www;

            if (www.error != null)
            {
                Debug.LogError(www.error);
                yield break;
            }
            newTexture = www.texture;

            byte[] pngData = newTexture.EncodeToPNG();

            // The rect covers the whole texture and the (0.5, 0.5) pivot centres the sprite.
            mPicImage.sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));

            mImagePanel.SetActive(true);
            Umeng.Analytics.Event("PromoteShow");

            try
            {
                if (!Directory.Exists(GetFilePath()))
                {
                    Directory.CreateDirectory(GetFilePath());
                }
                string filePath = GetFilePath() + GetFileName(mPicUrl);
                File.WriteAllBytes(filePath, pngData);
                Debug.Log("savePath:" + filePath);
            }
            catch (IOException ex)
            {
                Debug.LogError(ex);
            }
        }
    }
    System.Collections.IEnumerator loadLocalImage()
    {
        var imgPath = "file:///" + GetFilePath() + GetFileName(mPicUrl);
        Debug.Log("loadLocalImage:" + imgPath);
        WWW www = new WWW(imgPath);
        yield return www;
        if (www.isDone)
        {
            newTexture = www.texture;
            mPicImage.sprite = Sprite.Create(newTexture, new Rect(0, 0, newTexture.width, newTexture.height), new Vector2(0.5f, 0.5f));

            mImagePanel.SetActive(true);
            Umeng.Analytics.Event("PromoteShow");
            Debug.Log("load local");
        }
    }

    string GetFilePath()
    {
        // All saved promotion images share the engine's folder for files the app writes.
        return Application.persistentDataPath + "/";
    }
    /// <summary>
    /// The file name is the decimal text of the URL string's hash code, so the same URL maps to the
    /// same file it was saved under.
    /// </summary>
    string GetFileName(string url)
    {
        return url.GetHashCode() + string.Empty;
    }

    /// <summary>
    /// Closes the image panel and reports the close to analytics.
    /// </summary>
    public void hidePromotePanel()
    {
        mImagePanel.SetActive(false);
        Umeng.Analytics.Event("PromoteClose");
    }
    public void hideIconPanel()
    {
        if (mIconPanel)
        {
            mIconPanel.hide();
        }
    }
    /// <summary>
    /// Does nothing until a store URL has been set by the config or by onLoadIconConfig.
    /// </summary>
    public void openAppStoreUrl()
    {
        if (!string.IsNullOrEmpty(mAppUrl))
        {
            Application.OpenURL(mAppUrl);
            Umeng.Analytics.Event("PromoteOpen");
        }
    }
    public string getTag()
    {
        return "PromoteEngine";
    }
}
/// <summary>
/// Shows and hides by scaling between zero and one instead of deactivating, so the object stays
/// active and can still be found by FindObjectOfType.
/// </summary>
public class PromoteIconPanel : MonoBehaviour
{
    void Start()
    {
        // Starts collapsed so nothing is visible before an icon loads.
        gameObject.transform.localScale = new Vector3(0, 0);
    }
    public void show()
    {
        gameObject.transform.localScale = new Vector3(1, 1);
    }
    public void hide()
    {
        gameObject.transform.localScale = new Vector3(0, 0);
    }
    /// <summary>
    /// Handler for a click on the icon; it goes through the static instance because the panel holds
    /// no reference to the engine.
    /// </summary>
    public void onIconClick()
    {
        if (PromoteEngine.sInstance)
        {
            PromoteEngine.sInstance.openAppStoreUrl();
        }
    }
}
