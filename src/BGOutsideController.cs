/*
 * Scrolls background layers to the left at three speeds while activated, and wraps four of them
 * back to fixed start positions so they loop. Active and Deactive only flip the flag that Update
 * checks. Start publishes this component through the static Instance.
 */
using UnityEngine;

public class BGOutsideController : MonoBehaviour
{
    [SerializeField] Transform[] layers;
    /// <summary>
    /// Per-frame speed factors by tier: tier 0 moves layers 0 and 3, tier 1 moves layers 1 and 4,
    /// and tier 2 moves layer 2.
    /// </summary>
    float[] layerSpeed = {3f, 0.2f, 0.015f};
    bool isActivated;
    Vector3 speed = new Vector3();
    Vector3 defPosL1 = new Vector3(5.6f, -4.39f);
    Vector3 defPosL2 = new Vector3(5.6f, -1.89f);

    public static BGOutsideController Instance
    {
        get; set;
    }

    void Start()
    {
        Instance = this;
    }

    public void Active()
    {
        isActivated = true;
    }

    public void Deactive()
    {
        isActivated = false;
    }

    void Update()
    {
        if (!isActivated) return;

        // The step uses a fixed 0.016 instead of Time.deltaTime, so scroll speed follows the frame
        // rate. For example, tier 1 moves 0.2 × 0.016 = 0.0032 units per frame. Only x of the
        // shared speed vector is set.
        speed.x = layerSpeed[2] * 0.016f;
        layers[2].localPosition -= speed;

        speed.x = layerSpeed[1] * 0.016f;
        layers[1].localPosition -= speed;
        layers[4].localPosition -= speed;

        // Once past -5.6, the layer jumps back to x 5.6, giving an 11.2-unit loop. Layer 2 has no
        // such check.
        if (layers[1].localPosition.x <= -5.6f)
            layers[1].localPosition = defPosL2;
        if (layers[4].localPosition.x <= -5.6f)
            layers[4].localPosition = defPosL2;

        speed.x = layerSpeed[0] * 0.016f;
        layers[0].localPosition -= speed;
        layers[3].localPosition -= speed;

        if (layers[0].localPosition.x <= -5.6f)
            layers[0].localPosition = defPosL1;
        if (layers[3].localPosition.x <= -5.6f)
            layers[3].localPosition = defPosL1;
    }
}
