using TMPro;
using UnityEngine;

/// <summary>
/// The menu: the page of each play mode, the stars collected and the coin labels.
/// </summary>
public class MenuController : MonoBehaviour
{
    public static MenuController Instance { get; set; }

    /// <summary>
    /// One page per mode, from mode -1 (story) at index 0.
    /// </summary>
    [SerializeField]
    private GameObject[] modePages;

    [SerializeField]
    private TextMeshProUGUI[] coinBoards;

    [SerializeField]
    private EnergyManager energyManager;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        UpdateAllCoinBoard(PlayerPrefs.GetInt("Coin", 0));
        ChangeToMode(PlayerPrefs.GetInt("Mode", -1));
        int reward = PlayerPrefs.GetInt("MiniGameRewardEnergy", 0);
        if (reward > 0)
        {
            PlayerPrefs.SetInt("MiniGameRewardEnergy", 0);
            energyManager.EnergyRefill(reward);
        }
    }

    public void ChangeToMode(int mode)
    {
        PlayerPrefs.SetInt("Mode", mode);
        for (int i = 0; i < modePages.Length; i++)
        {
            modePages[i].SetActive(i == mode + 1);
        }
    }

    public int GetTotalStar()
    {
        return PlayerPrefs.GetInt("TotalStar", 0);
    }

    public void UpdateAllCoinBoard(int coin)
    {
        for (int i = 0; i < coinBoards.Length; i++)
        {
            coinBoards[i].text = coin + "<sprite=2>";
        }
    }
}
