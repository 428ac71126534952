/*
 * Runs one round of the FlappyDunk mini game. It fades a black loading overlay, starts the player
 * and camera on the first tap, counts the score and a persistent best, and switches between the
 * game, pause and result panels. The player controller calls UpdateScore, GameOver and
 * CollectConcrate, and the rewarded-ad flow answers ContinueClick through OnContinue. Home and
 * RetryClick both leave through LoadScene, and every fifth such exit in an app run also requests
 * an interstitial when ads are on. A shared click flag blocks double presses until GameOver,
 * OnContinue or a failed continue clears it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MiniGame_FlappyDunk_GameController : MonoBehaviour
{
    public static MiniGame_FlappyDunk_GameController Instance { get; set; }
    [SerializeField] private GameObject pauseUI;
    [SerializeField] private GameObject resultUI;
    [SerializeField] private GameObject gameUI;
    [SerializeField] private GameObject startBtn;
    [SerializeField] private GameObject rewardUI;
    [SerializeField] private GameObject shiny;
    [SerializeField] private GameObject continueBtn;
    [SerializeField] private AudioSource bgMusic;
    private bool isStarted;
    private bool isGameOver;

    private int score;
    private int best;

    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI bestText;
    [SerializeField] private TextMeshProUGUI bestResultText;
    [SerializeField] private Image flash;

    [SerializeField] private Transform loadingBG;
    [SerializeField] private Transform tap;
    /// <summary>
    /// Static, so the count survives scene reloads; it goes back to zero only when an interstitial
    /// is requested.
    /// </summary>
    private static int ROUND_TIL_AD = 0;
    private void Start()
    {
        Instance = this;
        loadingBG.gameObject.active = true;
        // The overlay starts opaque; FadeBlack fades it out shortly after start and then
        // deactivates it.
        Invoke("FadeBlack", 0.1f);
        Application.targetFrameRate = 60;
        best = PlayerPrefs.GetInt("MiniGameFlappyDunk_BestScore", 0);
        UpdateBest(best);
    }

    /// <summary>
    /// Fades the overlay image and each direct child's image; every child needs an Image component
    /// for the loop to work.
    /// </summary>
    private void FadeOutBlack(float time)
    {
        loadingBG.GetComponent<Image>().CrossFadeAlpha(0, time, true);
        int transformCount = loadingBG.childCount;
        for (int transformI = 0; transformI < transformCount; transformI++)
        {
            Image img = loadingBG.GetChild(transformI).GetComponent<Image>();
            img.CrossFadeAlpha(0, time, true);
        }
    }

    private void FadeInBlack(float time)
    {
        loadingBG.GetComponent<Image>().CrossFadeAlpha(1, time, true);
        int transformCount = loadingBG.childCount;
        for (int transformI = 0; transformI < transformCount; transformI++)
        {
            Image img = loadingBG.GetChild(transformI).GetComponent<Image>();
            img.CrossFadeAlpha(1, time, true);
        }
    }

    private void FadeBlack()
    {
        FadeOutBlack(0.6f);
        Invoke("DeactiveBlack", 0.6f);
    }

    private void DeactiveBlack()
    {
        loadingBG.gameObject.active = false;
    }

    public void LoadScene(string scene)
    {
        // Time is set back to normal so the WaitForSeconds and the delta-time timer in Load
        // advance even if the game was paused.
        Time.timeScale = 1;
        loadingBG.gameObject.active = true;
        // Snaps to transparent first so the 0.5 s fade always rises from zero.
        FadeOutBlack(0);
        FadeInBlack(0.5f);
        StartCoroutine(Load(scene));
    }

    /// <summary>
    /// Waits for the fade-in, then loads with activation held back; Unity holds progress at 0.9
    /// until activation is allowed. The second loop keeps the overlay up for at least 0.5 s after
    /// the load began, e.g. a load ready after 0.2 s still waits 0.3 s more.
    /// </summary>
    IEnumerator Load(string scene)
    {
        yield return new WaitForSeconds(0.5f);
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);
        async.allowSceneActivation = false;
        float timer = 0;
        while (async.progress < 0.9f)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        while (timer < 0.5f)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        async.allowSceneActivation = true;
    }

    private bool click;
    public void Home()
    {
        if (click) return;
        click = true;
        ROUND_TIL_AD++;
        // The counter runs 1 to 5 across exits; the fifth exit passes the > 4 test, requests an
        // interstitial and resets the counter.
        if (PlayerPrefs.GetInt("Ads", 0) == 0 && ROUND_TIL_AD > 4)
        {
            Debug.Log("SHOW VIDEO AD");
            Support.Instance.ShowInterstitialAd();
            ROUND_TIL_AD = 0;
        }
        LoadScene("Menu");
    }

    /// <summary>
    /// At Start the score is 0, so a stored best above 0 shows as "best: N". During play
    /// UpdateScore passes the score itself, so this.best &lt;= score holds and the label reads "new
    /// Best", e.g. with a stored best of 3 once the score reaches 3. A best of 0 clears the label,
    /// and both the result text and the saved value are refreshed in every case.
    /// </summary>
    public void UpdateBest(int best)
    {
        if (best == 0)
        {
            bestText.text = string.Empty;
        }
        else
        {
            if (this.best <= score)
            {
                this.best = best;
                bestText.text = "new Best";
            }
            else
            {
                this.best = best;
                bestText.text = "best: <size=60>" + best;
            }
        }
        bestResultText.text = "best: <size=60>" + best;
        PlayerPrefs.SetInt("MiniGameFlappyDunk_BestScore", this.best);
    }
    public void UpdateScore()
    {
        BackGroudController.Instance.Spin();
        score++;
        scoreText.text = score + string.Empty;
        // Ties count as well, so matching the old best already saves it and shows "new Best".
        if (score >= best)
        {
            UpdateBest(score);
        }
        StartCoroutine(ScorePopUp());
    }
    /// <summary>
    /// Grows the label by 0.05 per frame for 0.1 s, then shrinks it by the same for 0.1 s; the two
    /// halves can take different frame counts, so the scale is snapped back to one at the end.
    /// </summary>
    IEnumerator ScorePopUp()
    {

        float timer = .1f;
        Transform t = scoreText.transform;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            t.localScale += new Vector3(0.05f, 0.05f);
            yield return null;
        }
        timer = .1f;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            t.localScale -= new Vector3(0.05f, 0.05f);
            yield return null;
        }
        t.localScale = Vector3.one;

    }

    public bool IsGameStarted()
    {
        return isStarted;
    }
    public void ActiveGame()
    {
        // Only the first tap starts the round.
        if (isStarted) return;
        gameUI.active = true;
        shiny.active = false;
        isStarted = true;
        bgMusic.Play();
        MiniGame_FlappyDunk_PlayerController.Instance.Active();
        MiniGame_FlappyDunk_CameraFlow.Instance.Active();
        
        MiniGame_FlappyDunk_CameraFlow.Instance.ActiveSideScroll();
        startBtn.active = false;

        StartCoroutine(HideTap());
    }

    /// <summary>
    /// Each frame fades the hint text by 30/255 alpha and grows the hint by 0.1 until its x scale
    /// reaches 2.3; from a scale of 1 that takes about 13 frames.
    /// </summary>
    IEnumerator HideTap()
    {
        TextMeshProUGUI t = tap.GetComponentInChildren<TextMeshProUGUI>();
        while (tap.localScale.x < 2.3f)
        {
            t.color-=new Color(0,0,0,30/255f);
            tap.localScale+=new Vector3(0.1f, 0.1f);
            yield return null;
        }
        tap.gameObject.active = false;
    }
    
    public void RetryClick()
    {
        if (click) return;
        click = true;

        ROUND_TIL_AD++;
        if (PlayerPrefs.GetInt("Ads", 0) == 0 && ROUND_TIL_AD > 4)
        {
            Debug.Log("SHOW VIDEO AD");
            Support.Instance.ShowInterstitialAd();
            ROUND_TIL_AD = 0;
        }
        LoadScene("MiniGame_FlappyDunk");
    }

    public void GameOver()
    {
        if (isGameOver) return;
        isGameOver = true;
        // Clearing click here lets the result panel buttons respond.
        click = false;
        resultUI.active = true;
        gameUI.active = false;
        MiniGame_FlappyDunk_CameraFlow.Instance.Deactive();
        // The reward panel appears only if a heart was picked up this round.
        if (isCollected)
        {
            rewardUI.active = true;
        }
    }

    public void ContinueClick()
    {
        if (click) return;
        click = true;
        // Without a ready rewarded ad the flag is cleared so the player can try again; otherwise
        // click stays set until OnContinue runs.
        if (!Support.Instance.IsRewardedAdInit())
        {
            MessageDialog.Instance.ShowMessage("<size=40>You need some Wifi to continue playing");
            click = false;
            return;
        }
        Support.Instance.ShowRewardedAd("CONTINUE_MINIGAME_FLAPPYDUNK");
       
    }

    /// <summary>
    /// Undoes GameOver's state, hides the continue button for the rest of the round and revives the
    /// player.
    /// </summary>
    public void OnContinue()
    {
        continueBtn.active = false;
        click = false;
        isGameOver = false;
        resultUI.active = false;
        gameUI.active = true;
        MiniGame_FlappyDunk_PlayerController.Instance.Resurect();
    }
    public void Share()
    {
        Support.Instance.Share();
    }
    private float currentVolume;
    private bool canPause;
    /// <summary>
    /// A timeScale of 0 also stops the player's Update; canPause makes UnpauseClick act only after
    /// a pause, so volume is restored only from a saved value.
    /// </summary>
    public void PauseClick()
    {
        currentVolume = bgMusic.volume;
        bgMusic.volume = 0.05f;
        pauseUI.gameObject.active = true;
        Time.timeScale = 0;
        canPause = true;
    }

    public void UnpauseClick()
    {
        if (!canPause) return;
        canPause = false;
        bgMusic.volume = currentVolume;
        Time.timeScale = 1;
        if (pauseUI.gameObject.active)
        {
            pauseUI.gameObject.active = false;
        }
    }

    private bool isCollected;



    public void CollectConcrate()
    {
        isCollected = true;
    }

    /// <summary>
    /// Adds one to the persistent MiniGameRewardEnergy counter and clears the pickup so it is
    /// claimed only once.
    /// </summary>
    public void ClaimConcrate()
    {
        isCollected = false;
        PlayerPrefs.SetInt("MiniGameRewardEnergy", PlayerPrefs.GetInt("MiniGameRewardEnergy", 0) + 1);
        StartCoroutine(Flashing());
    }

    /// <summary>
    /// Snaps the flash image to transparent, waits a frame, fades it up over 0.05 s, holds, fades
    /// it back down and hides it.
    /// </summary>
    IEnumerator Flashing()
    {
        flash.gameObject.active = true;
        flash.CrossFadeAlpha(0, 0, true);
        yield return null;
        flash.CrossFadeAlpha(1, 0.05f, true);
        yield return new WaitForSeconds(0.1f);
        flash.CrossFadeAlpha(0, 0.05f, true);
        yield return new WaitForSeconds(0.05f);
        flash.gameObject.active = false;
    }
}
