/*
 * Requests a time string from a web endpoint and logs the byte count, the response text and the
 * device clock side by side; Instance is set in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DateTime2 : MonoBehaviour
{
    public static DateTime2 Instance
    {
        get; set;
    }

    private void Start()
    {
        Instance = this;
      
    }

    public void GetOnlineTime()
    {
        StartCoroutine(GetTime());
    }
    IEnumerator GetTime()
    {
        WWW www = new WWW("http://time.example/gettime.php");
              
        yield return www;
        Debug.Log(www.bytesDownloaded+"   "+www.text+"  "+ System.DateTime.Now);
        System.DateTime time = new System.DateTime();
    }
}
