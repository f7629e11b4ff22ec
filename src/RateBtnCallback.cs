/*
 * Rate dialog button handlers: OK opens RateEngine's store link and records is_rated, and both
 * buttons dismiss the dialog.
 */
using UnityEngine;

public class RateBtnCallback : MonoBehaviour
{
    public RateBtnCallback()
    {
    }
    public void OnOkBtnClick()
    {
        Application.OpenURL(RateEngine.sInstance.googleUrl);
        PlayerPrefs.SetInt("is_rated", 1);
        RateEngine.sInstance.dismissRateDlg();
    }

    public void OnNoBtnClick()
    {
        RateEngine.sInstance.dismissRateDlg();

    }
}
