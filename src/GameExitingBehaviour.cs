/*
 * Quits the application on a timer, with an optional ad interstitial before quitting. Start reads
 * the "dontshowexitad" preference. When it is present and 0, Start destroys the interstitial
 * object and quits after 1.5 s. When it is absent, Start stores 0, so the quick path applies from
 * the next run. In every case a backup coroutine destroys the interstitial and quits after 5 s.
 * showInterstitialAndThenExitGame runs at most once, shows the interstitial and quits from its
 * completion callback.
 */
using System.Collections;
using UnityEngine;

public class GameExitingBehaviour : MonoBehaviour
{
    /// <summary>
    /// Guard that makes showInterstitialAndThenExitGame act only on its first call.
    /// </summary>
    private bool doOnce = false;

	void Start ()
    {
        if (PlayerPrefs.HasKey("dontshowexitad"))
        {
            if (PlayerPrefs.GetInt("dontshowexitad") == 0)
            {
                Destroy(GameObject.Find("ShowGoogleAdsInterstitial"));
                StartCoroutine(quickExit());
            }
        }
        else
        {
            // Saved immediately so the stored value persists even though the app quits within
            // seconds.
            PlayerPrefs.SetInt("dontshowexitad", 0);
            PlayerPrefs.Save();
        }
        // Started unconditionally, so the game exits within about 5 s even if no other path quits
        // first.
        StartCoroutine(backupExit());
	}

    IEnumerator quickExit()
    {
        yield return new WaitForSeconds(1.5f);
        Application.Quit();
    }

    IEnumerator backupExit()
    {
        yield return new WaitForSeconds(5);
        Destroy(GameObject.Find("ShowGoogleAdsInterstitial"));
        // Waits one frame so the Destroy takes effect before Application.Quit.
        yield return null;
        Application.Quit();
    }

    /// <summary>
    /// The whole sequence is wrapped in try/catch, and any exception quits immediately instead of
    /// leaving the exit screen open.
    /// </summary>
    void showInterstitialAndThenExitGame()
    {
        if (doOnce) return;
        doOnce = true;
        try
        {
            GameObject interstitialObject = GameObject.Find("ShowGoogleAdsInterstitial");

            ShowGoogleAdsInterstitial interstitialShower;
            if (interstitialObject != null)
            {
                // Takes the component from this game object, not from the object found by name.
                interstitialShower = base.gameObject.GetComponent<ShowGoogleAdsInterstitial>();
            }
            else
            {

                Debug.Log("adding interstitial shower to this");
                // Adds the shower component here when no interstitial object exists in the scene.
                base.gameObject.AddComponent<ShowGoogleAdsInterstitial>();
                interstitialShower = base.gameObject.GetComponent<ShowGoogleAdsInterstitial>();
            }
            // Quitting happens only through this callback, once the interstitial reports it is
            // done, or through backupExit.
            interstitialShower.showInterstitialNowAndThen(delegate() 
            {
                Application.Quit();
                return;
            });
        }
        catch (System.Exception)
        {
            Application.Quit();
        }
    }
}
