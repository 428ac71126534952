using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places the wall spikes, the pooled pickups ahead of the bird and the stars, and puts back the
/// obstacles that a shield or booster knocked out.
/// </summary>
public class BlockGenerator : MonoBehaviour
{
    public static BlockGenerator Instance { get; set; }

    /// <summary>
    /// Height where the next pickup goes.
    /// </summary>
    public float rootItem = 10f;
    public bool isBoosting;

    [SerializeField]
    private Transform blockHolder;

    [SerializeField]
    private GameObject[] leftSpikes, rightSpikes;

    [SerializeField]
    private Transform[] items;

    [SerializeField]
    private float itemGap = 8f, itemRange = 1.5f, aheadDistance = 6f;

    private readonly List<GameObject> blocks = new List<GameObject>();
    private int itemIndex;

    private void Awake()
    {
        Instance = this;
        CollectBlocks(blockHolder);
    }

    private void CollectBlocks(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                blocks.Add(child.gameObject);
            }
            CollectBlocks(child);
        }
    }

    private void Update()
    {
        if (isBoosting || items.Length == 0)
        {
            return;
        }

        if (PlayerController.Instance.GetPosition().y > rootItem - aheadDistance)
        {
            Transform item = items[itemIndex];
            item.position = new Vector3(Random.Range(-itemRange, itemRange), rootItem);
            item.gameObject.SetActive(true);
            itemIndex = (itemIndex + 1) % items.Length;
            rootItem += itemGap;
        }
    }

    /// <summary>
    /// side 1 is the right wall, -1 the left.
    /// </summary>
    public void GenerateSpike(int side)
    {
        GameObject[] spikes = side == 1 ? rightSpikes : leftSpikes;
        int count = Random.Range(1, spikes.Length);
        for (int i = 0; i < spikes.Length; i++)
        {
            spikes[i].SetActive(false);
        }
        for (int shown = 0; shown < count;)
        {
            GameObject spike = spikes[Random.Range(0, spikes.Length)];
            if (!spike.activeSelf)
            {
                spike.SetActive(true);
                shown++;
            }
        }
    }

    public void ResetAllBlock()
    {
        for (int i = 0; i < blocks.Count; i++)
        {
            blocks[i].SetActive(true);
        }
    }

    public void GetStar(int chapter, int level, int order, GameObject star)
    {
        star.SetActive(false);
        string key = "Chapter" + chapter + "Level" + level + "Star" + order;
        if (PlayerPrefs.GetInt(key, 0) == 0)
        {
            PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.SetInt("TotalStar", PlayerPrefs.GetInt("TotalStar", 0) + 1);
        }
    }
}
