using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Kept across scenes with the ads and Facebook managers on its object; hands ads, rewards,
/// purchases and sharing on to them.
/// </summary>
public class Support : MonoBehaviour, IStoreListener
{
    public static Support Instance { get; set; }

    private string rewardType;
    private IStoreController store;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        UnityPurchasing.Initialize(this);
    }

    public void HideBanner()
    {
        AdsManager.Instance.HideBanner();
    }

    public void ShowInterstitialAd()
    {
        AdsManager.Instance.ShowIntersititalAd();
    }

    public bool IsRewardedAdInit()
    {
        return AdsManager.Instance.IsAdInit();
    }

    public void ShowRewardedAd(string type)
    {
        rewardType = type;
        FBManager.Instance.LogAdClick(type);
        AdsManager.Instance.ShowRewardedAd();
    }

    public void OnRewardedAd()
    {
        if (rewardType == "CONTINUE_MINIGAME_FLAPPYDUNK")
        {
            MiniGame_FlappyDunk_GameController.Instance.OnContinue();
        }
        else if (rewardType == "CONTINUE_MINIGAME_THEDEFENDER")
        {
            MiniGameEagleAttack_GameController.Instance.OnContinue();
        }
        else if (rewardType == "CONTINUE_GAME")
        {
            GameController.Instance.OnContinue();
        }
        else if (rewardType == "OFFER")
        {
            OfferManager.Instance.Grant();
        }
    }

    public void Share()
    {
        FBManager.Instance.Login();
    }

    public void Purchase(string id)
    {
        store.InitiatePurchase(id);
    }

    public void OnInitialized(IStoreController controller)
    {
        store = controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string id = e.purchasedProduct.id;
        FBManager.Instance.LogPurchase(id);
        if (id.ToLower().Contains("energypack"))
        {
            EnergyManager.Instance.OnPurchaseEnergy(id);
        }
        else if (id.ToLower().Contains("birdeffect"))
        {
            EffectStore.Instance.OnPurchase(id);
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        MessageDialog.Instance.ShowMessage("Purchase failed");
    }
}
