/*
 * Wraps the Facebook SDK. The first instance to wake becomes Instance and initialises the SDK;
 * InitCompleteCallback logs the outcome, and UnityCallbackDelegate pauses game time while the SDK
 * hides the game. Login either logs in with read permissions and shares a link from LoginCallback,
 * or shares straight away when already logged in. The Log methods send named app events, most with
 * a value of 1 and some with a parameter dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FBManager : MonoBehaviour
{
    public static FBManager Instance { get; set; }

    /// <summary>
    /// Read permissions requested at login.
    /// </summary>
    List<string> perms = new List<string>(){"public_profile", "email", "user_friends"};

    void Awake()
    {
        // Later instances leave both Instance and the SDK untouched.
        if (Instance == null)
        {
            Instance = this;
            FB.Init(InitCompleteCallback, UnityCallbackDelegate);
        }
    }

    public void Login()
    {
        if (!FB.IsLoggedIn)
        {
            FB.LogInWithReadPermissions(perms, LoginCallback);
        }
        else
        {
            ShareLink();
        }
    }

    public void ShareLink()
    {
        // ShareCallback only logs the result; nothing else waits on it.
        FB.ShareLink(
            new System.Uri("https://play.google.com/store/apps/details?id=com.PelviNo.FidgetSpinner.Block"),
             callback: ShareCallback
            );
    }

    public void Invite()
    {
    }


    public void LogPressPlayMiniGame(string name)
    {
       // The mini-game name is appended to the event name, so each name is recorded as its own
       // event.
       FB.LogAppEvent("PRESS_PLAY_MINI_GAME_"+name, 1f);
    }

    public void LogUpgradeChest()
    {
        FB.LogAppEvent("UPGRADE_CHEST", 1f);
    }

    public void LogCompleteLevel(int chapter, int level)
    {
    }

    public void LogGetRewardBonus()
    {
        FB.LogAppEvent("GET_REWARD_BONUS", 1f);
    }
    public void LogGetRewardCompleted()
    {
        FB.LogAppEvent("GET_REWARD_LEVEL_COMPLETED", 1f);
    }

    public void LogOpenBannerAd()
    {
    }

    public void LogSkipIntro()
    {
        // Skip events are sent with a value of 0 rather than 1.
        FB.LogAppEvent("SKIP_INTRO", 0f);
    }
    public void LogNotSkipIntro()
    {
        FB.LogAppEvent("NOT_SKIP_INTRO", 0f);
    }
    public void LogOpenOffer()
    {
        FB.LogAppEvent("OPEN_OFFER", 1f);
    }

    public void LogPressPlayStory(bool finished)
    {
        FB.LogAppEvent("PRESS_PLAY_STORY", 1f);
    }
    public void LogPressPlayEndless()
    {
        FB.LogAppEvent("PRESS_PLAY_ENDLESS", 1f);
    }

    public void LogGameSession()
    {
        FB.LogAppEvent("GAME_SESSION", 1f);
    }
    
    public void LogRetryTime(int chapter, int level)
    {
    }
    
    public void LogPassLevel(int chapter, int level, int star, int retryTime)
    {
    }

    public void LogPassTutorial(bool finished)
    {
        FB.LogAppEvent("PASS_TUTORIAL");
    }

    public void LogPurchaseBird(int birdID)
    {
    }

    public void LogPurchase(string id)
    {
        var purchaseParameters = new Dictionary<string, object>();    
        purchaseParameters.Add("Type", id);    
        // The product id goes in as the Type parameter, so purchases can be split by id.
        FB.LogAppEvent("PURCHASE", 1f, purchaseParameters);    
    }

    public void LogRated(bool action)
    {
        var ratingParameters = new Dictionary<string, object>();
        ratingParameters.Add("Open Rate", action);
        // Sends no numeric value, only the rate choice as a parameter.
        FB.LogAppEvent("RATE", (float?)null, ratingParameters);
    }

    public void LogRefillEnergy()
    {
        FB.LogAppEvent("REFILL_ENERGY", 1f);
    }

    public void LogAdClick(string type)
    {
        var adParameters = new Dictionary<string, object>();
        adParameters.Add("Type", type);
        FB.LogAppEvent("AD_CLICK", 1f, adParameters);
    }

    public void LogResurection()
    {
        FB.LogAppEvent("RESURECTION", 1f);
    }


    void LoginCallback(IResult result)
    {
        // Only a cancelled login stops the flow; every other result goes on to ShareLink.
        if (result.Cancelled)
        {
            Debug.LogError("User Cancelled");
        }
        else
        {
            Debug.Log("Login succesfuly");
           ShareLink();
        }
    }

    void ShareCallback(IShareResult result)
    {
        if (result.Cancelled)
        {
            Debug.LogError("User cancelled inviting");
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("Inviting error");
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.Log("Inviting succesfuly");
        }

    }

    void InviteCallback(IResult result)
    {
        if (result.Cancelled)
        {
            Debug.LogError("User cancelled sharing");
        }
        else if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("Sharing error");
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
        }


    }

    void InitCompleteCallback()
    {
        if (FB.IsInitialized)
        {
            Debug.Log("Successfuly init");
        }
        else
        {
            Debug.Log("Failed init");
        }
    }

    void UnityCallbackDelegate(bool isUnity)
    {
        // A time scale of 0 freezes the game while the SDK has it hidden, and 1 resumes it when
        // the game is shown again.
        if (isUnity)
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }

    }



}
