using UnityEngine;

public class showbannerads : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Needs an AdsControl already awake in this or an earlier scene, or Instance is null.
        AdsControl.Instance.ShowBannerAds();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
