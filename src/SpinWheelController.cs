using System.Collections;
using UnityEngine;

/// <summary>
/// A wheel of coin slots: it spins, lands on a random slot, pays its coins and hides.
/// </summary>
public class SpinWheelController : MonoBehaviour
{
    [SerializeField]
    private GameObject wheel;

    [SerializeField]
    private int[] slotCoins = { 10, 20, 30, 50, 5, 100 };

    [SerializeField]
    private float spinTime = 3f;

    public void ActiveWheel()
    {
        wheel.SetActive(true);
        StartCoroutine(Spin());
    }

    public bool IsActive()
    {
        return wheel.activeSelf;
    }

    private IEnumerator Spin()
    {
        int slot = Random.Range(0, slotCoins.Length);
        Transform _transform = wheel.transform;
        float timer = spinTime;
        // Slows down linearly from 20 degrees a frame, then snaps to the chosen slot.
        while (timer > 0)
        {
            _transform.localEulerAngles += new Vector3(0, 0, 20 * timer / spinTime);
            timer -= Time.deltaTime;
            yield return null;
        }
        _transform.localEulerAngles = new Vector3(0, 0, slot * 360f / slotCoins.Length);

        int coin = PlayerPrefs.GetInt("Coin", 0) + slotCoins[slot];
        PlayerPrefs.SetInt("Coin", coin);
        MenuController.Instance.UpdateAllCoinBoard(coin);

        yield return new WaitForSeconds(1f);
        wheel.SetActive(false);
    }
}
