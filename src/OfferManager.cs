using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Queues coin and energy offers; an accepted offer plays a rewarded video and is granted when the
/// video ends.
/// </summary>
public class OfferManager : MonoBehaviour
{
    public static OfferManager Instance { get; set; }

    private class Offer
    {
        public string type;
        public string message;
        public int amount;
    }

    [SerializeField]
    private GameObject offerButton, offerPanel;

    [SerializeField]
    private TextMeshProUGUI messageText;

    private readonly List<Offer> offers = new List<Offer>();
    private Offer current;

    private void Awake()
    {
        Instance = this;
    }

    public void PushOffer(string type, string message, int amount, bool isVideo)
    {
        offers.Add(new Offer { type = type, message = message, amount = amount });
    }

    /// <summary>
    /// Opens the newest offer; the offer button calls it too.
    /// </summary>
    public void ForceActiveOffer()
    {
        current = offers[offers.Count - 1];
        offers.RemoveAt(offers.Count - 1);
        offerButton.SetActive(offers.Count > 0);
        messageText.text = current.message;
        offerPanel.SetActive(true);
    }

    public void Active()
    {
        offerButton.SetActive(true);
    }

    public void Accept()
    {
        offerPanel.SetActive(false);
        Support.Instance.ShowRewardedAd("OFFER");
    }

    public void Decline()
    {
        offerPanel.SetActive(false);
        current = null;
    }

    public void Grant()
    {
        if (current.type == "coin")
        {
            int coin = PlayerPrefs.GetInt("Coin", 0) + current.amount;
            PlayerPrefs.SetInt("Coin", coin);
            MenuController.Instance.UpdateAllCoinBoard(coin);
        }
        else
        {
            EnergyManager.Instance.EnergyRefill(current.amount);
        }
        current = null;
    }
}
