/*
 * Drives one round of the eagle mini-game. Start fades in from a black overlay and loads the best
 * score, and ActiveGame plays the nest-hiding intro. HideNest then either starts the music, the
 * eagle generator and the launcher, or begins the first-run tutorial. Scoring raises and saves the
 * best, GameOver and OnContinue switch between the result and game UI, and Home or RetryClick
 * count rounds toward an interstitial ad before fading out and loading a scene. A click flag stops
 * these buttons from firing twice.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MiniGameEagleAttack_GameController : MonoBehaviour {
    public static MiniGameEagleAttack_GameController Instance { get; set; }
    /// <summary>
    /// Static, so the count survives scene reloads between rounds.
    /// </summary>
    private static int ROUND_TIL_AD = 0;
    [SerializeField]
    private Transform birdNest;
    [SerializeField]
    private Transform birdGroup;
    [SerializeField]
    private MiniGame_EagleAttack_EagleController eagle1, eagle2;
    [SerializeField]
    private GameObject pauseUI, resultUI, gameUI, buttonPanel, startBtn, rewardUI, tut1, tut2, tut3;
    [SerializeField]
    private AudioSource bgMusic;
    [SerializeField]
    private AudioClip hideSFX, birdFlySFX;
    private bool isStarted, isGameOver, isTut;
    private int score, best;
    [SerializeField]
    private TextMeshProUGUI scoreText, bestText, bestResultText;
    [SerializeField]
    private Image flash;
    [SerializeField]
    private Transform loadingBG;
    private bool click;
    private float currentVolume;
    private bool canPause;
    private bool isCollected;

    void Start () {
        Instance = this;
        loadingBG.gameObject.SetActive(true);
        Invoke("FadeBlack",0.1f);
        Support.Instance.HideBanner();
        Application.targetFrameRate = 60;
        best = PlayerPrefs.GetInt("MiniGameEagleAttack_BestScore",0);
        UpdateBest(best);

        if (PlayerPrefs.GetInt("MiniGameTheDefender_Tutorial", 0) == 0)
            isTut = true;
    }


    void FadeOutBlack(float time)
    {
       // ignoreTimeScale is true, so the fade also runs while the game is paused.
       loadingBG.GetComponent<Image>().CrossFadeAlpha(0, time, true);
        for (int i = loadingBG.childCount, j = 0; j < i; j++)
        {
            Image temp = (loadingBG.GetChild(j).GetComponent<Image>());
            temp.CrossFadeAlpha(0, time, true);
        }
    }

    void FadeInBlack(float time)
    {
        loadingBG.GetComponent<Image>().CrossFadeAlpha(1, time, true);
        for (int i = loadingBG.childCount, j = 0; j < i; j++)
        {
            Image temp = (loadingBG.GetChild(j).GetComponent<Image>());
            temp.CrossFadeAlpha(1, time, true);
        }
    }

    void FadeBlack()
    {
        FadeOutBlack(0.6f);
        Invoke("DeactiveBlack", 0.6f);
    }

    void DeactiveBlack()
    {
        loadingBG.gameObject.SetActive(false);
    }

    public void LoadScene(string scene)
    {
        // Time scale must be 1 here, because Load waits with scaled WaitForSeconds, which would
        // never finish while paused.
        Time.timeScale = 1;
        loadingBG.gameObject.SetActive(true);
        // Alpha jumps to 0 first, so the fade-in always starts from clear.
        FadeOutBlack(0);
        FadeInBlack(0.5f);
        StartCoroutine(Load(scene));
    }    

    IEnumerator Load(string scene)
    {
        yield return new WaitForSeconds(0.5f);
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);
        // With activation held back, Unity stops progress at 0.9 until activation is allowed, so
        // the first loop waits for loading and the second pads the total to at least half a
        // second.
        async.allowSceneActivation = false;       
        float timer = 0;
        while(async.progress < 0.9f)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        while(timer < 0.5f)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        async.allowSceneActivation = true;
    }

    public void Home()
    {
        if (click)
            return;
        click = true;
        ROUND_TIL_AD++;
        // Ads show only while the "Ads" preference is 0, and on every fifth exit: the counter goes
        // 1 to 5, and the fifth exit shows one and resets the counter to 0.
        if(PlayerPrefs.GetInt("Ads",0) == 0 && ROUND_TIL_AD > 4)
        {
            Debug.Log("SHOW VIDEO AD");
            Support.Instance.ShowInterstitialAd();
            ROUND_TIL_AD = 0;
        }
        LoadScene("Menu");
    }

    public void UpdateBest(int best)
    {
        // A stored best of 0 leaves the text blank.
        if (best == 0)
            bestText.text = string.Empty;
        else if (this.best <= score)
        {
            this.best = best;
            bestText.text = "new Best";
        }
        else
        {
            this.best = best;
            bestText.text = "best: <size=60>" + best;
        }
        bestResultText.text = "best: <size=60>" + best;
        PlayerPrefs.SetInt("MiniGameEagleAttack_BestScore", this.best);
    }    

    public void UpdateScore()
    {
        score++;
        scoreText.text = score + string.Empty;

        if (score >= best)
            UpdateBest(score);

        StartCoroutine(ScorePopUp());
        // In the tutorial, the first point starts the music and the real eagle stream.
        if(isTut)
        {
            bgMusic.Play();
            StartCoroutine(DeactiveTutorial());
        }
    }

    IEnumerator DeactiveTutorial()
    {
        isTut = false;
        PlayerPrefs.SetInt("MiniGameTheDefender_Tutorial", 1);
        yield return new WaitForSeconds(0.5f);
        tut2.active = false;
        MiniGameEagleAttack_EagleGenerator.Instance.Active();
        yield return new WaitForSeconds(1);
        tut3.active = true;
        yield return new WaitForSeconds(2);
        tut3.active = false;
    }

    IEnumerator ScorePopUp()
    {
        float timer = 0.1f;
        Transform t = scoreText.transform;
        // Scale steps by 0.05 per frame, so growth depends on frame count (about 0.3 at 60 fps);
        // the final reset keeps it from drifting, also when pop-ups overlap.
        while(timer > 0)
        {
            timer -= Time.deltaTime;
            t.localScale += new Vector3(0.05f, 0.05f);
            yield return null;
        }
        timer = 0.1f;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            t.localScale -= new Vector3(0.05f, 0.05f);
            yield return null;
        }
        t.localScale = Vector3.one;
    }

    IEnumerator HideNest()
    {
        birdGroup.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        // During the tutorial the button panel stays hidden until LauncherActive shows it.
        if(!isTut)
            buttonPanel.active = true;
        SFXPlayer.Instance.PlaySFX(birdFlySFX, 1);
        yield return new WaitForSeconds(0.3f);
        birdNest.GetComponent<Animator>().Play("bird_hide_ani");
        SFXPlayer.Instance.PlaySFX(hideSFX, 1);
        // Slides the nest down 0.05 per frame until it is below y = -5.
        while(birdNest.localPosition.y > -5)
        {
            birdNest.localPosition -= new Vector3(0, 0.05f);
            yield return null;
        }
        birdGroup.gameObject.SetActive(false);
        birdNest.gameObject.SetActive(false);
        if (!isTut)
        {
            bgMusic.Play();
            MiniGameEagleAttack_EagleGenerator.Instance.Active();
            MiniGameEagleAttack_Launcher.Instance.ActiveLauncher();
        }
        else
        {
            tut1.active = true;
            MiniGameEagleAttack_Launcher.Instance.ActiveLauncher();
        }
    }

    public bool IsGameStarted()
    {
        return isStarted;
    }

    public void ActiveGame()
    {
        // The launcher's WaitForGameStart polls isStarted before rising into place.
        if (isStarted)
            return;
        isStarted = true;
        StartCoroutine(HideNest());
        startBtn.SetActive(false);
    }

    public void LauncherShot()
    {
        if (tut2.active)
            tut2.active = false;
    }

    public void LauncherActive()
    {
        // The first upward aim during tutorial step 1 moves to step 2 and spawns a single eagle
        // with fall speed 0 at position 0.
        if(tut1.active)
        {
            tut1.active = false;
            tut2.active = true;
            List<int> list = new List<int>();
            list.Add(1);
            eagle1.Active(list, 0, 0);
            buttonPanel.active = true;
        }
    }

    public void RetryClick()
    {
        if (click)
            return;
        click = true;
        ROUND_TIL_AD++;
        if (PlayerPrefs.GetInt("Ads", 0) == 0 && ROUND_TIL_AD > 4)
        {
            Debug.Log("SHOW VIDEO AD");
            Support.Instance.ShowInterstitialAd();
            ROUND_TIL_AD = 0;
        }
        LoadScene("MiniGame_TheDefender");
    }

    public void GameOver()
    {
        if (isGameOver)
            return;
        isGameOver = true;
        // click is cleared so the result screen's buttons respond again, including after a
        // continue attempt left it set.
        click = false;
        resultUI.SetActive(true);
        gameUI.SetActive(false);
        MiniGameEagleAttack_Launcher.Instance.SetActive(false);

        if (isCollected)
            rewardUI.SetActive(true);
    }

    public void ContinueClick()
    {
        if (click)
            return;
        click = true;
        // Without a ready rewarded ad the player is told and click is released; otherwise click
        // stays set until OnContinue or the next GameOver clears it.
        if (!Support.Instance.IsRewardedAdInit())
        {
            MessageDialog.Instance.ShowMessage("<size=40>You need some Wifi to continue playing");
            click = false;
            return;
        }
        Support.Instance.ShowRewardedAd("CONTINUE_MINIGAME_THEDEFENDER");
    }


    public void OnContinue()
    {
        click = false;
        isGameOver = false;
        MiniGameEagleAttack_Launcher.Instance.SetActive(true);
        // Every eagle is killed, so the resumed round starts with none in play.
        MiniGameEagleAttack_EagleGenerator.Instance.AllDead();
        resultUI.SetActive(false);
        gameUI.SetActive(true);
    }

    public void Share()
    {
        Support.Instance.Share();
    }

    public void PauseClick()
    {
        // The volume is saved so UnpauseClick can restore it, and canPause makes UnpauseClick act
        // only after a pause.
        currentVolume = bgMusic.volume;
        bgMusic.volume = 0.05f;
        pauseUI.gameObject.SetActive(true);
        Time.timeScale = 0;
        canPause = true;
    }

    public void UnpauseClick()
    {
        if(canPause)
        {
            canPause = false;
            bgMusic.volume = currentVolume;
            Time.timeScale = 1;
            if (pauseUI.gameObject.active)
                pauseUI.gameObject.SetActive(false);
        }
    }

    public void CollectConcrate()
    {
        isCollected = true;
    }

    public void ClaimConcrate()
    {
        isCollected = false;
        // Each claim adds 2 to the stored energy count.
        PlayerPrefs.SetInt("MiniGameRewardEnergy", PlayerPrefs.GetInt("MiniGameRewardEnergy", 0) + 2);
        StartCoroutine(Flashing());
    }

    private IEnumerator Flashing()
    {
        flash.gameObject.SetActive(true);
        // Alpha is set to 0 at once; after one frame it rises over 0.05 seconds, holds, and falls
        // again, all in scaled time.
        flash.CrossFadeAlpha(0, 0, true);
        yield return null;
        flash.CrossFadeAlpha(1, 0.05f, true);
        yield return new WaitForSeconds(0.1f);
        flash.CrossFadeAlpha(0, 0.05f, true);
        yield return new WaitForSeconds(0.05f);
        flash.gameObject.SetActive(false);
    }

}
