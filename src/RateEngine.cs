using UnityEngine;

/// <summary>
/// Shows the rate dialog, whose buttons RateBtnCallback handles, until the player has chosen to rate;
/// sInstance is set in Start.
/// </summary>
public class RateEngine : MonoBehaviour
{
    public string googleUrl = string.Empty;
    public GameObject rateDlgPrefab;
    private GameObject mRateDlg;

    public static RateEngine sInstance;

    void Start()
    {
        sInstance = this;
    }

    public void showRateDlg()
    {
        // RateBtnCallback.OnOkBtnClick stores is_rated once the player chose to rate.
        if (PlayerPrefs.GetInt("is_rated") == 1)
        {
            Debug.Log("already rated");
            return;
        }
        if (mRateDlg == null)
        {
            mRateDlg = Instantiate(rateDlgPrefab) as GameObject;
        }
        mRateDlg.SetActive(true);
    }

    public void dismissRateDlg()
    {
        if (mRateDlg != null)
        {
            mRateDlg.SetActive(false);
        }
    }
}
