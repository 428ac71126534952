/*
 * Spawns falling eagles on a timer: Update runs every pooled eagle each frame and, when the
 * countdown expires, calls Generate. Generate chooses a group, a set of distinct indices from 0 to
 * 3, a position and a fall speed, and hands them to a free eagle in that group. Groups come from
 * the children of eagleHolder, and every five spawns the phase rises to a faster row of level, up
 * to phase 4.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniGameEagleAttack_EagleGenerator : MonoBehaviour {
    [SerializeField]
    private Transform eagleHolder;
    [SerializeField]
    private float spawnDelay = 1f, initFallSpeed = 0.01f, nextPoint;
    private int totalSpawn, phase;
    private List<List<MiniGame_EagleAttack_EagleController>> listEagle = new List<List<MiniGame_EagleAttack_EagleController>>();
    /// <summary>
    /// Each row is one phase: the spawn delay in seconds, the base fall speed, then a value copied
    /// into nextPoint.
    /// </summary>
    private float[,] level = {{3f, 0.028f, 5}, {2.4f, 0.028f, 20}, {2f, 0.03f, 35}, {1.5f, 0.031f, 50}, {1.2f, 0.03f, 75}};
    private int chestSpawn = 25;
    private bool isActivated;
    public static MiniGameEagleAttack_EagleGenerator Instance { get; set; }
    private float timer;

    void Start () {
        Instance = this;
        for (int i = 0; i < eagleHolder.childCount; i++)
        {
            Transform clump = eagleHolder.GetChild(i);
            listEagle.Add(new List<MiniGame_EagleAttack_EagleController>());
            for (int j = 0; j < clump.childCount; j++)
            {
                listEagle[i].Add(clump.GetChild(j).GetComponent<MiniGame_EagleAttack_EagleController>());
            }
        }
        initFallSpeed = level[phase, 1];
        spawnDelay = level[phase, 0];
        nextPoint = level[phase, 2];
        // RandomRange with int arguments returns 35 to 44; the spawn whose count equals it uses
        // group 3 with four indices.
        chestSpawn = Random.RandomRange(35,45);
    }

    public void Active()
    {
        StartCoroutine(WaitForGameStart());
    }

    IEnumerator WaitForGameStart()
    {
        yield return new WaitForSeconds(0.5f);
        isActivated = true;
    }

    IEnumerator DelayGenerate(float mirrorPos)
    {
        yield return new WaitForSeconds(0.5f);
        Generate(mirrorPos);
    }

    void Generate(float mirrorPos)
    {
        int phaseIndex = Random.RandomRange(0, listEagle.Count);
        float pos = Random.Range(-2.2f, 2.2f);
        // 1000 means pick a random position; any other value is used as given.
        if (mirrorPos != 1000)
            pos = mirrorPos;
        float rand = Random.Range(0f, 1f);
        float plusSpeed = 0;
        // A 20% chance adds 0.01 to this eagle's fall speed.
        if (rand > 0.8f)
        {
            plusSpeed = 0.01f;
        }
        else if (rand > 0.85f)
        {
            timer += 0.5f;
            StartCoroutine(DelayGenerate(-pos));
        }
        int index = 0;
        // Update reset timer to spawnDelay just before this call, so the additions below lengthen
        // the next wait; in phase 0 a group-2 spawn waits 3 + 3 = 6 seconds, while the chestSpawn
        // spawn forces 2.
        if (totalSpawn == chestSpawn)
        {
            index = 3;
            timer = 2f;
        }
        else
        {
            rand = Random.RandomRange(0f, 1f);
            if (rand > 0.8f && totalSpawn > 35)
            {
                index = 2;
                timer += 3f;
            }
            else if (rand > 0.5f && rand <= 0.8f && totalSpawn > 20)
            {
                index = 1;
                timer += 0.5f;
            }
        }
        List<int> listEagleIndex = new List<int>();
        // A repeated value is redrawn via i--, so the list ends with index + 1 distinct values,
        // and the four possible values are enough for group 3.
        for (int i = 0; i < index + 1; i++)
        {
            int eagleIndex = Random.Range(0, 4);
            bool same = false;
            for (int j = 0; j < i; j++)
            {
                if (listEagleIndex[j] == eagleIndex)
                {
                    same = true;
                    break;
                }
            }
            if (!same)
                listEagleIndex.Add(eagleIndex);
            else
                i--;
        }

        // Random picks repeat until an eagle in the chosen group accepts the spawn.
        while (!listEagle[index][phaseIndex].Active(listEagleIndex, initFallSpeed + plusSpeed, pos))
            phaseIndex = Random.RandomRange(0, listEagle[index].Count);

        totalSpawn++;
        if (phase < 4)
        {
            // Spawns 5, 10, 15 and 20 raise the phase to 1 through 4.
            if (totalSpawn % 5 == 0)
            {
                phase++;
                initFallSpeed = level[phase, 1];
                spawnDelay = level[phase, 0];
                nextPoint = level[phase, 2];
            }
        }
    }

    public void AllDead()
    {
        for(int i = 0; i < listEagle.Count; i++)
        {
            for(int j = 0; j < listEagle[i].Count; j++)
            {
                listEagle[i][j].Dead();
            }
        }
    }

    void Update () {
        if (!isActivated || Time.timeScale == 0)
            return;
        for (int i = 0; i < listEagle.Count; i++)
        {
            for (int j = 0, total = listEagle[i].Count; j < total; j++)
            {
                listEagle[i][j].Run();
            }
        }
        if (timer <= 0)
        {
            timer = spawnDelay;
            Generate(1000);
        }
        else
            timer -= Time.deltaTime;
	}
}
