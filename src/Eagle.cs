using UnityEngine;

public class Eagle : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

     /// <summary>
     /// Forwards the hit to the intro scene controller.
     /// </summary>
     public void Attack()
    {
        IntroController.Instance.BirdHurt();
    }
}
