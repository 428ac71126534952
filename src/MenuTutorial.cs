/*
 * Runs a one-time main-menu tutorial: 1.5 seconds after a panel appears, the first tutorial page
 * shows with skip and next buttons. Next steps through the pages by index and hands control to a
 * spin wheel at step 4. DoneTutorial hides the component and stores a PlayerPrefs flag so that
 * Start skips the tutorial on later runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuTutorial : MonoBehaviour {
    [SerializeField]
    private GameObject skipBtn, bg, nextBtn, panel;
    [SerializeField]
    private GameObject[] tutorials;
    [SerializeField]
    private SpinWheelController spinWheel;
    private int index = 0;

    private void Start () {
        if (PlayerPrefs.GetInt("MenuTutorial",0) == 0) {
            // A stored value of 1 under "Chapter1Level3" also counts as done, so the tutorial is
            // skipped and marked finished.
            if (PlayerPrefs.GetInt("Chapter" + (0 + 1) + "Level" + (2 + 1),0) == 1) {
                DoneTutorial();
                return;
            }
            panel.active = true;
            Invoke("ActiveTutorial",1.5f);
        }
	}

    private void ActiveTutorial()
    {
        panel.active = false;
        bg.active = true;
        nextBtn.active = true;
        tutorials[index].active = true;
        skipBtn.active = true;
    }

    public void DoneTutorial()
    {
        gameObject.SetActive(false);
        PlayerPrefs.SetInt("MenuTutorial",1);
    }

    public void Next()
    {
        if (spinWheel.IsActive())
            return;
        // Page 4 stays shown after it is left, which is why step 5 re-enables its inner child.
        if (index != 4)
            tutorials[index].active = false;
        // Index never passes 8, so tutorials needs at least nine entries.
        if (index == 8)
        {
            MenuController.Instance.ChangeToMode(1);
            DoneTutorial();
            return;
        }
        index++;        
        tutorials[index].active = true;
        if (index == 3)
        {
            nextBtn.active = false;
        }
        if (index == 4)
        {
            skipBtn.active = false;
            bg.active = false;
            nextBtn.active = false;
            tutorials[index].transform.GetChild(1).GetChild(1).gameObject.active = false;
            spinWheel.ActiveWheel();
            // Next ignores calls while the wheel is active, so this coroutine advances to step 5
            // once the wheel stops.
            StartCoroutine(WaitForWheel());
        }
        if (index == 5)
        {
            tutorials[4].transform.GetChild(1).GetChild(1).gameObject.active = true;
        }
        if (index == 7)
        {
            skipBtn.active = true;
            bg.active = true;
            nextBtn.active = true;
            MenuController.Instance.ChangeToMode(-1);
        }
    }

    IEnumerator WaitForWheel()
    {
        yield return new WaitForSeconds(0.5f);
        while (spinWheel.IsActive())
        {
            yield return null;
        }
        Next();
    }

    public void ClaimReward()
    {
        Invoke("Next",0.5f);
    }

    private void OnApplicationQuit()
    {
        DoneTutorial();
    }
}
