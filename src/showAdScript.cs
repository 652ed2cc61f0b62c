/*
 * Registers the ad publisher key and caches ads at start; showAd then displays one.
 */
using UnityEngine;

public class showAdScript : MonoBehaviour {

   // Use this for initialization
	void Start () {
        AdBuddizBinding.SetAndroidPublisherKey("YOUR_ADBUDDIZ_PUBLISHER_KEY");
        AdBuddizBinding.CacheAds();
   }
	
	public void showAd(){
		AdBuddizBinding.ShowAd ();
	}
}
