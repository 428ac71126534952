/*
 * Lays out an endless course by reusing a fixed pool of ring and door transforms. Generate places
 * the pair at index current at x = root, giving the ring a random height, tilt and scale. Pass
 * calls the game controller's UpdateScore, fires the door's effect and starts a coroutine that
 * hides the passed pair once the player is beyond it. It then moves root on by 10, steps current
 * round the pool and generates the next pair. Every seventh round the tilt and scale ranges widen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniGame_FlappyDunk_BlockGenerator : MonoBehaviour
{
    public static MiniGame_FlappyDunk_BlockGenerator Instance { get; set; }

    [SerializeField] private Transform player;

    [SerializeField] private Transform heart;
    [SerializeField] private Transform tut;

    [SerializeField] private List<Transform> rings;
    [SerializeField] private List<Transform> doors;

    private Transform lastRing;
    private Transform lastDoor;

    private int current;

    private float root = 5;

    private float minR;
    private float maxR;

    private int roundTilHeart = 25;

    private float minS = 1f;
    private float maxS = 1f;

    private int round = 1;

    private bool isTut = true;

    private void Start()
    {
        Application.targetFrameRate = 60;
   
        Instance = this;
        // The int overload excludes its upper bound, so a heart appears every 25 to 34 rounds.
        roundTilHeart = Random.RandomRange(25, 35);
        Generate();
    }

    private Transform GetRing()
    {
        return rings[current];
    }

    private Transform GetDoor()
    {
        return doors[current];
    }

    public void Generate()
    {
        // minS drops by 0.015 per step until it is no longer above 0.85, while maxS stays 1, so
        // ring sizes spread further.
        if(round % 7 == 0)
        {
            if (minS > 0.85f)
                minS -= 0.015f;
        }

        if (round % 7 == 0)
        {
            // minR and maxR start at 0, so the tilt range grows -2..9, -4..18, and so on until it
            // stops at -10..45 degrees.
            if (minR > -10)
            {
                minR -= 2;
                maxR += 9;
            }
        }

        var ring = GetRing();
        var door = GetDoor();

        // Child 2 is switched off by Pass and DeactiveRing, so a reused ring must turn it back on.
        ring.transform.GetChild(2).gameObject.active = true;

        float ranY  =Random.Range(-2.2f, 2.2f);
        float ranAngle = Random.Range(minR, maxR);

        float ranScl = Random.RandomRange(minS, maxS);

        ring.transform.localPosition = new Vector3(root, ranY);
        ring.transform.localScale = Vector3.one * ranScl;
        
        door.transform.localPosition = new Vector3((root + 4), 0);
        ring.transform.localEulerAngles = new Vector3(0, 0, ranAngle);

        // Only the first generated ring gets the tutorial marker.
        if(isTut)
        {
            tut.gameObject.active = true;
            tut.localPosition = new Vector3(root - 0.452f, ranY + 0.93f);
            isTut = false;
        }

        // With roundTilHeart = 30, for example, the heart shows on rounds 30, 60 and 90.
        if(round % roundTilHeart == 0)
        {
            heart.gameObject.active = true;
            heart.localPosition = new Vector3(root - 2, ranY + 0.5f);
        }

        ring.gameObject.active = true;
        door.gameObject.active = true;

        round++;

    }

    private bool canPass = true;

    private void ResetPass()
    {
        canPass = true;
    }

    public void Pass()
    {

        MiniGame_FlappyDunk_GameController.Instance.UpdateScore();

        rings[current].transform.GetChild(2).gameObject.active = false;

        // Doors whose name contains "Block12" play an animation. The others expect a SpearShooter
        // on each of their first three children.
        if(doors[current].transform.name.Contains("Block12"))
            doors[current].GetComponent<Animator>().SetTrigger("Active");
        else
        {
            for (int i = 0; i < 3; i++)
            {
                doors[current].transform.GetChild(i).GetComponent<SpearShooter>().Shoot();
            }
        }

        // The pair is captured before current advances, so the coroutine hides the pair that was
        // just passed.
        StartCoroutine(DeactiveDoor(doors[current], rings[current].gameObject));

        root += 10;

        current++;

        if (current >= rings.Count)
            current = 0;

        Generate();
    } 

    public void DeactiveRing()
    {
        rings[current].transform.GetChild(2).gameObject.active = false;
    }

    /// <summary>
    /// Checks once per frame and hides both objects when the player is 3.2 units past the door.
    /// </summary>
    IEnumerator DeactiveDoor(Transform door, GameObject ring)
    {
        while (player.position.x < door.position.x + 3.2f)
        {
            yield return null;
        }
        ring.active = false;
        door.gameObject.active = false;
    }

}
