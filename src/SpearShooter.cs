using UnityEngine;

/// <summary>
/// One spear of a door; its Animator plays the shot.
/// </summary>
public class SpearShooter : MonoBehaviour
{
    public void Shoot()
    {
        GetComponent<Animator>().SetTrigger("Shoot");
    }
}
