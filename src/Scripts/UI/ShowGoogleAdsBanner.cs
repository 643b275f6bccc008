/*
 * Requests a banner ad on Start and either hides it or shows it with a set percentage chance. The
 * AdLoaded handler repeats that choice once, on the first load. OnDestroy hides and releases the
 * banner.
 */
using UnityEngine;

using GoogleMobileAds.Api;

public class ShowGoogleAdsBanner : MonoBehaviour {

	private BannerView bannerView;
	public AdPosition adPosition = AdPosition.Bottom;
	public bool showOnStart = true;
	public float showAdLikelihoodPercentage = 100f;
	
	void Start () {
		bannerView = new BannerView("ca-app-pub-1111111111111111/3333333333", AdSize.Banner, adPosition);

		AdRequest request = new AdRequest.Builder().Build();
		bannerView.LoadAd(request);

		bool done = false;
		bannerView.AdLoaded += (object sender, System.EventArgs args) => {
			if (done) {
				return;
			}
			if (!showOnStart) {
				hide();
			} else {
				show();
			}
			done = true;
		};

		if (showAdLikelihoodPercentage < 0.01f) {
			showAdLikelihoodPercentage = 5;
		}

		if (!showOnStart) {
			hide();
		} else {
			show();
		}
	}
	
	public void hide() {
		bannerView.Hide();
	}
	
	public void show() {
		if (showAdLikelihoodPercentage < 0.1f) {
			showAdLikelihoodPercentage = 5;
		}
		// Values near zero are reset to 5 above, so e.g. 0 becomes a 5% chance.
		if (Random.Range(0f, 100f) <= showAdLikelihoodPercentage) {
			bannerView.Show();
		}
	}

	void OnDestroy() {
		bannerView.Hide();
		bannerView.Destroy();
	}
}
