using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Drives one round of the main game: start, score, coins, game over, rewarded continue and the
/// level-cleared screen.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController Instance { get; set; }

    [SerializeField]
    private GameObject startBtn, gameUI, resultUI, winUI;

    [SerializeField]
    private TextMeshProUGUI scoreText, coinText;

    private int score;
    private bool isStarted;
    private bool click;
    private bool hasFollower;
    private int followerIndex;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        coinText.text = PlayerPrefs.GetInt("Coin", 0) + string.Empty;
    }

    public void SetBird(int index)
    {
        hasFollower = true;
        followerIndex = index;
    }

    public void ActiveGame()
    {
        if (isStarted)
        {
            return;
        }
        isStarted = true;
        startBtn.SetActive(false);
        gameUI.SetActive(true);
        PlayerController.Instance.Active();
        if (hasFollower)
        {
            PlayerController.Instance.ActiveFollower(BirdFollow.Instance);
        }
    }

    public bool isZoomOut()
    {
        return CameraFlow.Instance.IsBoostMode();
    }

    public void UpdateScore()
    {
        score++;
        scoreText.text = score + string.Empty;
    }

    public void UpdateCoin(int coin)
    {
        int total = PlayerPrefs.GetInt("Coin", 0) + coin;
        PlayerPrefs.SetInt("Coin", total);
        coinText.text = total + string.Empty;
    }

    /// <summary>
    /// 0: the bird died, the result screen offers a continue. 1: the level is cleared and saved.
    /// </summary>
    public void GameOver(int type)
    {
        click = false;
        gameUI.SetActive(false);
        if (type == 0)
        {
            resultUI.SetActive(true);
        }
        else
        {
            int chapter = PlayerPrefs.GetInt("Chapter", 1);
            int level = PlayerPrefs.GetInt("Level", 1);
            PlayerPrefs.SetInt("Chapter" + chapter + "Level" + level, 1);
            winUI.SetActive(true);
        }
    }

    public void ContinueClick()
    {
        if (click)
        {
            return;
        }
        click = true;
        if (!Support.Instance.IsRewardedAdInit())
        {
            MessageDialog.Instance.ShowMessage("<size=40>You need some Wifi to continue playing");
            click = false;
            return;
        }
        Support.Instance.ShowRewardedAd("CONTINUE_GAME");
    }

    public void OnContinue()
    {
        click = false;
        resultUI.SetActive(false);
        gameUI.SetActive(true);
        PlayerController.Instance.Resurect();
    }

    public void RetryClick()
    {
        if (click)
        {
            return;
        }
        click = true;
        SceneManager.LoadSceneAsync("Game");
    }

    public void Home()
    {
        if (click)
        {
            return;
        }
        click = true;
        SceneManager.LoadSceneAsync("Menu");
    }

    public void SetCanClickRetryAndHomeButton()
    {
        click = false;
    }
}
