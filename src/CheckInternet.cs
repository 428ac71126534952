/*
 * Probes connectivity by downloading from a configurable address and, on failure, retrying once
 * against a fixed address. The outcome is exposed through the isDone and connected flags. Instance
 * is set in Start, so callers see null before then. IsDone turns true once Check finishes, and
 * IsConnected then holds the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using System;
using UnityEngine.Networking;
using UnityEngine.Events;

public class CheckInternet : MonoBehaviour
{
    public static CheckInternet Instance
    {
        get; set;
    }

    void Start()
    {

        Instance = this;

    }
    bool isDone;
    bool connected;

    public bool CheckInternetAvailablity()
    {
        bool check = false;
        // Clearing isDone makes pollers wait for this probe rather than read an older result.
        isDone = false;
       StartCoroutine(Check((bool isConnected) =>
        {
            if (isConnected)
            {
                check = true;
            }
            else
            {
                check = false;
            }
        }));
        return check;
    }

    public bool IsDone()
    {
        return isDone; 
    }

    public bool IsConnected()
    {
        return connected;
    }


    IEnumerator Check(Action<bool> action)
    {
        // The address comes from PlayerPrefs; an empty stored value falls back to the built-in
        // one.
        string url = PlayerPrefs.GetString("InternetCheckingServer", "https://updates.example/game/master/HeroParrot_AutoUpdate");
        if (string.IsNullOrEmpty(url))
        {
            url = "https://updates.example/game/master/HeroParrot_AutoUpdate";
        }
        WWW www = new WWW(url);

        yield return www;

       
        // Any downloaded byte counts as connected; otherwise a second request is made once before
        // no connection is reported.
        if (www.isDone&& www.bytesDownloaded>0)
        {       
            Debug.Log("CONNECTED");
            action.Invoke(true);
        
            connected = true;
            isDone = true;
        }
        else
        {
            Debug.Log("CHECK AGAIN");
            WWW backUpWWW = new WWW("https://updates.example/game/master/HeroParrot_AutoUpdate");
            yield return backUpWWW;
            if (backUpWWW.isDone && backUpWWW.bytesDownloaded > 0)
            {
                Debug.Log("CONNECTED");
                action.Invoke(true);
                connected = true;
                isDone = true;
            }
            else
            {
                Debug.Log("NO CONNECTION");
                connected = false;
                isDone = true;
                action.Invoke(false);
            }
        }
    }
}
