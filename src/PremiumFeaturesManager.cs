/*
 * Holds a persistent singleton with a switch for premium features that survives scene loads.
 */
using UnityEngine;

public class PremiumFeaturesManager : MonoBehaviour
{
    [Header("Check to enable premium features (require EasyMobile plugin)")]
    public bool enablePremiumFeatures = true;

    public static PremiumFeaturesManager Instance { get; private set; }

    void Awake()
    {
        // A later duplicate destroys its own object, so the first instance stays.
        if (Instance)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
