/*
 * When an object whose tag contains "Ball" leaves this trigger, hides it and starts the launcher's
 * LightOn coroutine.
 */
using UnityEngine;

public class BallCatcher : MonoBehaviour
{
    void Start()
    {
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        GameObject ball = collision.gameObject;
        string tag = ball.tag;
        if (tag.Contains("Ball"))
        {
            collision.gameObject.active = false;
            // The fifth tag character is parsed as the index, e.g. "Ball3" gives 3. A shorter tag
            // or a non-digit there throws.
            StartCoroutine(MiniGameEagleAttack_Launcher.Instance.LightOn(int.Parse(tag[4].ToString())));
        }
        
    }
}
