using UnityEngine;

/// <summary>
/// Follows the bird's height, zooms out in boost mode and carries the spike row.
/// </summary>
public class CameraFlow : MonoBehaviour
{
    public static CameraFlow Instance { get; set; }

    [SerializeField]
    private Camera cam;

    [SerializeField]
    private GameObject spikeRow;

    [SerializeField]
    private float boostSize = 7f;

    private Transform _transform;
    private float normalSize;
    private bool isBoostMode;

    private void Awake()
    {
        Instance = this;
        _transform = transform;
        normalSize = cam.orthographicSize;
    }

    private void Update()
    {
        Vector3 pos = _transform.position;
        pos.y = Mathf.Lerp(pos.y, PlayerController.Instance.GetPosition().y, 0.1f);
        _transform.position = pos;
        cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, isBoostMode ? boostSize : normalSize, 0.05f);
    }

    public bool IsBoostMode()
    {
        return isBoostMode;
    }

    public void ActiveBoostMode()
    {
        isBoostMode = true;
    }

    public void DeactiveBoostMode()
    {
        isBoostMode = false;
    }

    public void ActiveSpike()
    {
        spikeRow.SetActive(true);
    }

    public void DeactiveSpike()
    {
        spikeRow.SetActive(false);
    }
}
