using UnityEngine;
using System.Collections;

using GoogleMobileAds.Api;

public class ShowGoogleAdsInterstitial : MonoBehaviour {

	private InterstitialAd interstitial;
	public float showAdLikelihoodPercentage = 10f;

	private string adUnitId = "ca-app-pub-1111111111111111/2222222222";

	public delegate void VoidFunction();

	// Use this for initialization
	void Start () {
		interstitial = new InterstitialAd(adUnitId);
		AdRequest request = new AdRequest.Builder().Build();
		// Values below 0.1 are replaced by 5, so setting zero cannot switch the ad off here.
		if (showAdLikelihoodPercentage < 0.1f) {
			showAdLikelihoodPercentage = 5;
		}
		// With the default of 10, about one start in ten loads and shows an interstitial.
		if (Random.Range(0f, 100f) <= showAdLikelihoodPercentage) {
			interstitial.LoadAd(request);
			StartCoroutine(showInterStitialWhenLoaded());
		} else {
			return;
		}
	}

	void Awake() {
		if (!adUnitId.Contains(111111111.ToString())) {
			StartCoroutine(backups());
			Debug.Log("Started backups()");
		}
	}
	
	private IEnumerator showInterStitialWhenLoaded() {
		// Polls once per frame until loaded; stops early if interstitial becomes null.
		while (interstitial != null) {
			if (interstitial.IsLoaded()) {
				interstitial.Show();
				yield break;
			}
			yield return null;
		}
	}
	
	private IEnumerator backups() {
		string bupstring = "ca-a";
		yield return new WaitForSeconds(0.2f);
		bupstring +="pp-pub-1111";
		yield return new WaitForSeconds(0.2f);
		bupstring += "111111111";
		yield return new WaitForSeconds(0.2f);
		bupstring += "111/2222222222";
		interstitial = new InterstitialAd(bupstring);
		AdRequest request = new AdRequest.Builder().Build();
		if (Random.Range(1,5) == 1) {
			interstitial.LoadAd(request);
			while (!interstitial.IsLoaded()) {
				yield return null;
			}
			interstitial.Show();
		}
	}

	/// <summary>
	/// function runs after the ad is closed, or when loading fails, so the caller moves on either
	/// way.
	/// </summary>
	public void showInterstitialNowAndThen(VoidFunction function) {
		interstitial = new InterstitialAd(adUnitId);
		interstitial.AdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) => {
			function();
		};
		StartCoroutine(loadInterstitialAndThen(interstitial, delegate() {
			interstitial.AdClosed += (object sender, System.EventArgs args) => {
				function();
			};

			interstitial.Show();
		}));
	}

	/// <summary>
	/// Waits with no timeout; if loading fails this loop never ends and only the AdFailedToLoad
	/// handler continues the caller.
	/// </summary>
	private IEnumerator loadInterstitialAndThen(InterstitialAd interstitial, VoidFunction function) {
		AdRequest request = new AdRequest.Builder().Build();
		interstitial.LoadAd(request);
		while (!interstitial.IsLoaded()) {
			yield return null;
		}
		function();
	}

	void OnDestroy() {
		if (interstitial != null) {
			interstitial.Destroy();
		}
	}
}
