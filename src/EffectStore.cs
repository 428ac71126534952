/*
 * Runs a store of bird effects whose ownership, free-trial state and equipped choice are kept in
 * PlayerPrefs EFFECT_ keys for each effect index. Start loads the choice, may open a one-time gift
 * view, then calls Init to redraw each holder child from those keys. Select chooses between
 * unequip, equip, a free trial through OnPurchase, or a purchase through Support. OnPurchase maps
 * the product id to an index and records ownership.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;

public class EffectStore : MonoBehaviour
{
    [SerializeField]
    private Transform holder;
    /// <summary>
    /// Equipped effect index, or -1 when none is equipped.
    /// </summary>
    int current;
    [SerializeField]
    private GameObject freeGiftPanel;
    [SerializeField]
    private GameObject[] off;
    [SerializeField]
    private GameObject[] on;
    public static EffectStore Instance { get; set; }
    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        current = PlayerPrefs.GetInt("EFFECT_CurrentBirdEffect", -1);
        // The trial flag is set before opening, so the gift view shows once, on the first Start
        // with 7 or more stars.
        if (PlayerPrefs.GetInt("EFFECT_BirdEffectTrial", 0) == 0 && MenuController.Instance.GetTotalStar() > 6)
        {
            PlayerPrefs.SetInt("EFFECT_BirdEffectTrial", 1);
            OpenEffectStore();
        }

        Init();
    }

    void OpenEffectStore()
    {
        freeGiftPanel.SetActive(true);
        for (int i = 0; i < off.Length; i++)
        {
            off[i].SetActive(false);
        }
        for (int i = 0; i < on.Length; i++)
        {
            on[i].SetActive(true);
        }
        MenuController.Instance.ChangeToMode(-1);
    }

    void Init()
    {
        // Walks every holder child except the last. Child 4 is the price or Try button, child 3
        // marks the equipped effect, and child 1 marks an owned one that is not equipped.
        for (int i = 0; i < holder.childCount - 1; i++)
        {
            if(PlayerPrefs.GetInt("EFFECT_BirdEffect" + i, 0) == 0)
            {
                // A free-trial value of -1 shows the price, and any other value shows Try.
                if(PlayerPrefs.GetInt("EFFECT_EffectFreeTrial" + i, 0) == -1)
                {
                    holder.GetChild(i).GetChild(3).gameObject.SetActive(false);
                    holder.GetChild(i).GetChild(1).gameObject.SetActive(false);
                    holder.GetChild(i).GetChild(4).gameObject.SetActive(true);
                    holder.GetChild(i).GetChild(4).GetComponentInChildren<TextMeshProUGUI>().text = "1.99<size=30>$";
                }
                else
                {
                    holder.GetChild(i).GetChild(3).gameObject.SetActive(false);
                    holder.GetChild(i).GetChild(1).gameObject.SetActive(false);
                    holder.GetChild(i).GetChild(4).gameObject.SetActive(true);
                    holder.GetChild(i).GetChild(4).GetComponentInChildren<TextMeshProUGUI>().text = "Try";
                }
            }
            else
            {
                holder.GetChild(i).GetChild(4).gameObject.SetActive(false);
                // Owning an effect marks its free trial as used.
                PlayerPrefs.SetInt("EFFECT_EffectFreeTrial" + i, 1);
                if(i == current)
                {
                    holder.GetChild(i).GetChild(3).gameObject.SetActive(true);
                    holder.GetChild(i).GetChild(1).gameObject.SetActive(false);
                }
                else
                {
                    holder.GetChild(i).GetChild(3).gameObject.SetActive(false);
                    holder.GetChild(i).GetChild(1).gameObject.SetActive(true);
                }
            }
        }
    }
    public void ClaimFreeEffect()
    {
        PlayerPrefs.SetInt("EFFECT_BirdEffectTrial", 1);
        // Sets the in-memory choice without saving it, and Init highlights child 1 only if effect
        // 1 is already owned.
        current = 1;
        freeGiftPanel.GetComponent<Animator>().SetTrigger("Close");
        Init();
    }
    public void Select(int index)
    {
        // While a trial is active, every selection change is refused.
        if(PlayerPrefs.GetInt("EFFECT_IsUsingTrial", 0) == 1)
        {
            MessageDialog.Instance.ShowMessage("Error!\nYou are currently using a Free Trial Effect");
            return;
        }
        if (current == index)
        {
            current = -1;
            PlayerPrefs.SetInt("EFFECT_CurrentBirdEffect", current);
            Init();
        }
        else
        {
            if(PlayerPrefs.GetInt("EFFECT_BirdEffect" + index, 0) == 1)
            {
                current = index;
                PlayerPrefs.SetInt("EFFECT_CurrentBirdEffect", current);
                Init();
            }
            else
            {
                // A value of 0 means the trial is unused, so the flag is raised first to make
                // OnPurchase take its trial branch.
                if (PlayerPrefs.GetInt("EFFECT_EffectFreeTrial" + index, 0) == 0)
                {
                    PlayerPrefs.SetInt("EFFECT_IsUsingTrial", 1);
                    OnPurchase("HeroParrot_birdeffect" + index);
                }
                else Purchase("HeroParrot_birdeffect" + index);
            }
        }
    }
    public void Purchase(string id)
    {
        Support.Instance.Purchase(id);
    }

    public void OnPurchase(string id)
    {
        // Lower-casing makes the match case-insensitive, and an id not in the list leaves index at
        // 0.
        id = id.ToLower();
        int index = 0;
        if (id.Equals("heroparrot_birdeffect0"))
        {
            index = 0;
        }
        else if (id.Equals("heroparrot_birdeffect1"))
        {
            index = 1;
        }
        else if (id.Equals("heroparrot_birdeffect2"))
        {
            index = 2;
        }
        else if (id.Equals("heroparrot_birdeffect3"))
        {
            index = 3;
        }

        // Select then equips the newly owned effect, or unequips it if it was already current.
        if(PlayerPrefs.GetInt("EFFECT_IsUsingTrial", 0) == 0)
        {
            MessageDialog.Instance.ShowMessage("Thank you for your purchasing :)");
            PlayerPrefs.SetInt("EFFECT_BirdEffect" + index, 1);
            Select(index);
        }
        else
        {
            // Equips directly, because Select refuses changes while the trial flag is set.
            MessageDialog.Instance.ShowMessage("Free Trial Effect Activated!");
            current = index;
            PlayerPrefs.SetInt("EFFECT_BirdEffect" + index, 1);
            PlayerPrefs.SetInt("EFFECT_CurrentBirdEffect", current);
            Init();
        }
    }
}
