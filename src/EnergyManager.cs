/*
 * Keeps a regenerating energy counter with a capacity, persisted in PlayerPrefs together with the
 * time of the last refill tick. Start loads these values and calls Init, which credits every full
 * interval that passed while the game was closed. While isActivated is true, Update calls
 * CheckTime about once a second, adding one unit per interval and drawing a countdown.
 * DecreaseEnergy spends energy, and coin upgrades or purchases raise the capacity through
 * AddMaxEnergy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EnergyManager : MonoBehaviour
{
    public static EnergyManager Instance
    {
        get; set;
    }

    /// <summary>
    /// Coin cost of the next capacity upgrade, persisted; each upgrade adds 15.
    /// </summary>
    private int upgradeAmount = 10;
     /// <summary>
     /// Seconds per regenerated unit; 300 gives one unit every five minutes.
     /// </summary>
     private int timeBetweenRefill = 300;
    private static System.DateTime lastEnergyRefillTime;

    [SerializeField]
    private TextMeshProUGUI barText, timerText, notifyText, currentMaxEnergyText, upgradeAmountText;


    [SerializeField]
    private Image heartImg;

    private int currentEnergy, maxEnergy;
    /// <summary>
    /// Capacity added by each purchasable pack, indexed by pack number minus one.
    /// </summary>
    int[] pack = new int[] { 10, 25, 50, 100, 999 };
    /// <summary>
    /// The full interval as a TimeSpan, used by SetTimer to turn elapsed time into time left.
    /// </summary>
    private System.TimeSpan t;

    [SerializeField]
    private GameObject hearts;

    [SerializeField]
    private AudioClip upgradeSFX;


    private bool isInit;
    private bool isClicked;
    private float timer;
    private bool isActivated;
    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        maxEnergy = PlayerPrefs.GetInt("MaxEnergy", 15);
        upgradeAmount = PlayerPrefs.GetInt("UpgradeAmount", 10);

        currentEnergy = PlayerPrefs.GetInt("CurrentEnergy", maxEnergy);

        if (currentMaxEnergyText != null)
        {
            currentMaxEnergyText.text = "<size=100>upgrade <size=150><sprite=6></size>+1<size=50>\nincrease max size\n<size=140> "+maxEnergy+" <sprite=6>";
            upgradeAmountText.text = upgradeAmount + "<sprite=2>";
        }



        // A missing stored time defaults to now, so a first launch credits nothing.
        lastEnergyRefillTime = System.DateTime.Parse(PlayerPrefs.GetString("InitRefillTime", System.DateTime.Now.ToString()));
        // Splits the interval into minutes and seconds: 300 gives 5 minutes and 0 seconds.
        t = new System.TimeSpan(0, timeBetweenRefill/60, timeBetweenRefill- timeBetweenRefill/60*60);
        SetEnergyText();
        Init();
    }


    private void Init()
    {
        System.TimeSpan diffTime = System.DateTime.Now.Subtract(lastEnergyRefillTime);
    
        // Example: 700 seconds since the last tick gives count 2 and remainTime 100, so two units
        // are credited and the clock is set 100 seconds into the next interval.
        int count = (int)(diffTime.TotalSeconds) / timeBetweenRefill;

        int remainTime = (int)(diffTime.TotalSeconds - (count * timeBetweenRefill));

        // Each unit goes through IncreaseEnergy, which stops adding once capacity is reached.
        for (int i = 1; i <= count; i++)
        {
            IncreaseEnergy(1);
        }
    
        System.TimeSpan changeTime = new System.TimeSpan(0,0, -remainTime);
      
        SetRefillTime(System.DateTime.Now.Add(changeTime));

        if (currentEnergy >= maxEnergy)
        {
            isActivated = false;
            timerText.gameObject.active = false;
            
        }
        else
        {
            isActivated = true;
            timerText.gameObject.active = true;
        }
        isInit = true;
    }

    public void UpgradeStorage()
    {
        // isClicked blocks repeat taps until PopUp finishes, or is cleared at once when coins fall
        // short.
        if (isClicked)
        {
            return;
        }
        isClicked = true;

        int coin = PlayerPrefs.GetInt("Coin", 0);
        if(coin >= upgradeAmount)
        {
            coin -= upgradeAmount;
            PlayerPrefs.SetInt("Coin", coin);

            MenuController.Instance.UpdateAllCoinBoard(coin);
            AddMaxEnergy();
            // The cost rises after paying, so the label shows the next price: 10, then 25, then
            // 40.
            SetUpgradeAmount();
            upgradeAmountText.text = upgradeAmount + "<sprite=2>";
            currentMaxEnergyText.text= "<size=100>upgrade <size=150><sprite=6></size>+1<size=50>\nincrease max size\n<size=140> " + maxEnergy + " <sprite=6>";
            SetEnergyText();
            StartCoroutine(PopUp());
            SFXPlayer.Instance.PlaySFX(upgradeSFX, 1f);
            FBManager.Instance.LogUpgradeChest();
        }else
        {
            isClicked = false;
            OfferManager.Instance.PushOffer("coin", "You want some <sprite=2>", 50, true);
            OfferManager.Instance.ForceActiveOffer();
        }
    }

    IEnumerator PopUp()
    {
        float s = 0.05f;
        Transform t1 = currentMaxEnergyText.transform;
        Transform t2 = barText.transform;

        // Both labels grow by 0.05 per frame past the upper threshold, pause, then shrink and snap
        // back to their resting scales.
        while (t1.localScale.x < 0.7503787f)
        {
            t1.localScale = t1.localScale + new Vector3(s, s);
            t2.localScale = t2.localScale + new Vector3(s, s);
           
          
            yield return null;
        }

        yield return new WaitForSeconds(0.05f);

        while (t1.localScale.x > 0.5041304f)
        {
            t1.localScale = t1.localScale - new Vector3(s, s);
            t2.localScale = t2.localScale - new Vector3(s, s);
 

            yield return null;
        }
        t1.localScale = new Vector3(0.5041304f, 0.5041304f);
        t2.localScale = Vector3.one;

        isClicked = false;
    }

    public void SetUpgradeAmount()
    {
        upgradeAmount += 15;
        PlayerPrefs.SetInt("UpgradeAmount", upgradeAmount);
    }

    public void AddMaxEnergy()
    {
        maxEnergy++;
        PlayerPrefs.SetInt("MaxEnergy", maxEnergy);
        timerText.gameObject.active = true;
        // The clock is restarted only when idle, so a countdown already running is not reset by an
        // upgrade.
        if (!isActivated)
        {
            isActivated = true;
            SetRefillTime(System.DateTime.Now);
        }
    }

    public void PurchaseEnergy(string id)
    {
        Support.Instance.Purchase(id);
    }
    public void OnPurchaseEnergy(string id)
    {
        int i = 0;
        // Ids are lowercased before matching; an unknown id leaves i at 0 and grants the first
        // pack of 10.
        id = id.ToLower();

        if (id.Equals("heroparrot_energypack1"))
        {
            i = 0;
        }
        else if (id.Equals("heroparrot_energypack2"))
        {
            i = 1;
        }else     if (id.Equals("heroparrot_energypack3"))
        {
            i = 2;
        }else     if (id.Equals("heroparrot_energypack4"))
        {
            i = 3;
        }else     if (id.Equals("heroparrot_energypack5"))
        {
            i = 4;
        }

        Debug.Log("BUY ENERGY "+(i+1));
        AddMaxEnergy(pack[i]);
        // Buying a pack also fills energy to the new capacity.
        EnergyRefill();
        MessageDialog.Instance.ShowMessage("<size=60><sprite=6> capacity increased!\n<size=100>"+pack[i]+"<sprite=6>");
    }
    public void AddMaxEnergy(int amount)
    {
        maxEnergy += amount;
        PlayerPrefs.SetInt("MaxEnergy", maxEnergy);
        currentMaxEnergyText.text = "<size=100>upgrade <size=150><sprite=6></size>+1<size=50>\nincrease max size\n<size=140> " + maxEnergy + " <sprite=6>";
        timerText.gameObject.active = true;

        if (!isActivated)
        {
            isActivated = true;
            SetRefillTime(System.DateTime.Now);
        }
    }

    public int GetEnergy()
    {
        // Reads the stored value rather than the field, defaulting to capacity when nothing is
        // stored.
        return PlayerPrefs.GetInt("CurrentEnergy", GetMaxEnergy());
    }
    public int GetMaxEnergy()
    {
        return PlayerPrefs.GetInt("MaxEnergy", maxEnergy);
    }

    public int GetWaitTime()
    {
        return timeBetweenRefill;
    }

    IEnumerator ShowNotification(string mess)
    {
        notifyText.text = mess;
        notifyText.gameObject.active = true;
        heartImg.gameObject.active = true;

        notifyText.CrossFadeAlpha(0f,0f,true);
        heartImg.CrossFadeAlpha(0f,0f,true);
        yield return null;
    
        notifyText.CrossFadeAlpha(1f, 0.5f, true);
        heartImg.CrossFadeAlpha(1f, 0.5f, true);
        yield return new WaitForSeconds(1f);
       
        notifyText.CrossFadeAlpha(0f, 0.5f, true);
        heartImg.CrossFadeAlpha(0f, 0.5f, true);
        yield return new WaitForSeconds(0.5f);

   
        notifyText.gameObject.active = false;
        heartImg.gameObject.active = false;
    }

    public bool DecreaseEnergy(int step)
    {
        // Refuses when energy is below the cost, for example 2 energy with step 3, and opens an
        // energy offer instead.
        if (currentEnergy <= step-1)
        {
            OfferManager.Instance.PushOffer("energy", "You want some <sprite=4>", 5, true);
            OfferManager.Instance.ForceActiveOffer();

            return false;
        }

        if (currentEnergy <= 5)
        {
           if (OfferManager.Instance != null)
            {
                OfferManager.Instance.Active();
                OfferManager.Instance.PushOffer("energy", "Please accept my gift <sprite=2>",5,true);
            }
        }


        // Spending from full starts the refill interval at this moment rather than at an older
        // tick.
        if (currentEnergy >= maxEnergy)
        {
            SetRefillTime(System.DateTime.Now);
        }

      
        StartCoroutine(ShowNotification("-" + step));

       
      

        currentEnergy -= step;
        PlayerPrefs.SetInt("CurrentEnergy", currentEnergy);
        if (currentEnergy >= maxEnergy)
        {
            isActivated = false;
        }
        else
        {
            isActivated = true;
            timerText.gameObject.active = true;
        }
        SetEnergyText();
        return true;
    }

    public void EnergyRefill(int value)
    {
        hearts.active = true;
        StartCoroutine(RefillFX(value));
    }

    public void EnergyRefill()
    {
        // Fills to capacity and hides the countdown, since nothing is left to regenerate.
        currentEnergy = maxEnergy;
        isActivated = false;
        timerText.gameObject.active = false;

        PlayerPrefs.SetInt("CurrentEnergy", currentEnergy);
        SetEnergyText();
        SetRefillTime(System.DateTime.Now);
        SFXPlayer.Instance.PlaySFX(upgradeSFX, 1f);
        StartCoroutine(RefillFX());
    }

    IEnumerator RefillFX()
    {
        float s = 0.01f;
        Transform t2 = barText.transform;

        while (t2.localScale.x < 1.3f)
        {
            t2.localScale = t2.localScale + new Vector3(s, s);
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        while ( t2.localScale.x > 1f)
        {
            t2.localScale = t2.localScale - new Vector3(s, s);
            yield return null;
        }
        t2.localScale = Vector3.one;
    }

    IEnumerator RefillFX(int value)
    {
        // Adds one unit every 0.1 seconds through the bonus overload, which skips the capacity
        // check, so energy can end above maxEnergy.
        yield return new WaitForSeconds(0.8f);
        for (int i = 0; i < value; i++)
        {
            IncreaseEnergy(1, true);
            yield return new WaitForSeconds(0.1f);
        }
        hearts.active = false;

    }

    public void IncreaseEnergy(int step)
    {
        // The check comes before adding, so a step larger than the gap to capacity can still pass
        // it.
        if (currentEnergy >= maxEnergy)
        {
            isActivated = false;
            timerText.gameObject.active = false;
            return;
        }

        currentEnergy+=step;
        PlayerPrefs.SetInt("CurrentEnergy", currentEnergy);
        SetEnergyText();
    }

    public void IncreaseEnergy(int step, bool bonus)
    {


        currentEnergy += step;
        PlayerPrefs.SetInt("CurrentEnergy", currentEnergy);
        SetEnergyText();
    }
    void SetEnergyText()
    {
        barText.text = currentEnergy + "/" + maxEnergy;
    }



    private void SetTimer(System.TimeSpan current)
    {

        // Turns elapsed time into time left: 70 seconds elapsed gives 3:50, shown as 03:50, and
        // 295 seconds gives 00:05.
        current = t.Subtract(current);
        timerText.text = "0" + current.Minutes + ":";

        if(current.Seconds >= 10)
        {
            timerText.text = timerText.text+ current.Seconds;
        }
        else
        {
            timerText.text = timerText.text +"0"+ current.Seconds;
        }
    }

    public void SetRefillTime(System.DateTime dt)
    {
        lastEnergyRefillTime = dt;
        PlayerPrefs.SetString("InitRefillTime", lastEnergyRefillTime.ToString());
        // Shows the full countdown at once: 299 seconds gives 4 minutes and 59 seconds, displayed
        // as 04:59.
        timerText.text = "0"+(timeBetweenRefill - 1) / 60 + ":" + ((timeBetweenRefill - 1) - ((timeBetweenRefill-1) / 60* 60));
    }

    public void CheckTime()
    {
        if (currentEnergy >= maxEnergy)
        {
            timerText.gameObject.active = false;
            return;
        }
        timerText.gameObject.active = true;
        System.TimeSpan currentTime = System.DateTime.Now.Subtract(lastEnergyRefillTime);

        // After a full interval, one unit is added and the next interval starts now, so time past
        // the interval boundary is not carried over.
        if (currentTime.TotalSeconds < timeBetweenRefill)
        {
            SetTimer(currentTime);
        }
        else
        {

            IncreaseEnergy(1);
            SetRefillTime(System.DateTime.Now);
        }
    }



    // Update is called once per frame
    void Update()
    {
        if (!isActivated)
            return;

        // timer limits CheckTime to roughly once per second.
        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }else{
            timer = 1f;
           CheckTime();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
           
        }
        else
        {
            // Resuming reruns Init to credit the time spent paused, but only after Start has
            // already run Init once.
            if(isInit)
            Init();
        }
    }
}
