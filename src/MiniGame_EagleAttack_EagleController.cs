using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled group of eagles falling toward the nest; slot i holds the eagle that a ball of type i
/// knocks out.
/// </summary>
public class MiniGame_EagleAttack_EagleController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] eagles;

    [SerializeField]
    private bool isChest;

    [SerializeField]
    private float topY = 6f, nestY = -2.5f;

    private float fallSpeed;
    private bool isOut;

    public bool Active(List<int> slots, float fallSpeed, float x)
    {
        if (isOut)
        {
            return false;
        }
        isOut = true;
        this.fallSpeed = fallSpeed;
        transform.localPosition = new Vector3(x, topY);
        for (int i = 0; i < eagles.Length; i++)
        {
            eagles[i].SetActive(slots.Contains(i));
        }
        gameObject.SetActive(true);
        return true;
    }

    public void Run()
    {
        if (!isOut)
        {
            return;
        }
        transform.localPosition -= new Vector3(0, fallSpeed);
        if (transform.localPosition.y <= nestY)
        {
            MiniGameEagleAttack_GameController.Instance.GameOver();
            Dead();
        }
    }

    public void Dead()
    {
        isOut = false;
        gameObject.SetActive(false);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        string tag = collision.gameObject.tag;
        if (!isOut || !tag.StartsWith("Ball"))
        {
            return;
        }

        int type = int.Parse(tag.Substring(4));
        if (!eagles[type].activeSelf)
        {
            return;
        }
        eagles[type].SetActive(false);
        MiniGameEagleAttack_GameController.Instance.UpdateScore();

        for (int i = 0; i < eagles.Length; i++)
        {
            if (eagles[i].activeSelf)
            {
                return;
            }
        }
        if (isChest)
        {
            MiniGameEagleAttack_GameController.Instance.CollectConcrate();
        }
        Dead();
    }
}
