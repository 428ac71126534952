/*
 * Moves the camera in FixedUpdate, and only after Active has been called. In side-scroll mode it
 * either drifts forward at a speed that ramps up, or snaps toward the player when the player gets
 * close to or ahead of it. Otherwise, if following is enabled, it eases toward the player.
 * Side-scroll takes precedence over following.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MiniGame_FlappyDunk_CameraFlow : MonoBehaviour
{
    public static MiniGame_FlappyDunk_CameraFlow Instance { get; set; }

    private Transform _transform;
    public Transform _transformPlayer;

    private bool isActivated;

    private bool isOff;

    private float speed = 0.02f;

    private bool isSideScroll;
    private bool canFollowPlayer;
    private bool startUp;

    private Vector3 pivot;

    private float scrollSpeed = 2;
    private float defaultScrollSpeed = 1.9f;
    private float posX;

    private bool isBoostModeActivated;

    private int step = 1;

    private void Start()
    {
        Instance = this;
        _transform = transform;

        // Start overrides the field initializers so that the scroll speed ramps up from 0.1.
        defaultScrollSpeed = 0.1f;

        scrollSpeed = 0;
    }

    /// <summary>
    /// Adds 0.01 each frame, so it takes about 215 frames to climb from 0.1 to 2.25.
    /// </summary>
    private IEnumerator StartUp()
    {
        while(defaultScrollSpeed < 2.25f)
        {
            defaultScrollSpeed += 0.01f;
            yield return null;
        }
    }

    public void StopCamera() => isActivated = false;
    public void ContinueCamera() => Active();
    public void ResetPosition() => _transform.position = Vector3.zero;

    public void ActiveFollowCam()
    {
        canFollowPlayer = true;
    }

    public void DeactiveFollowCam()
    {
        canFollowPlayer = false;
    }

    public void ActiveSideScroll()
    {
        pivot = _transform.position;
        isSideScroll = true;
    }

    public void DeactiveSideScroll()
    {
        isSideScroll = false;
    }

    public void Active()
    {
        isActivated = true;
        // The ramp starts only on the first Active call. Later calls, such as ContinueCamera,
        // resume movement without resetting the speed.
        if (startUp) return;
        startUp = true;
        StartCoroutine(StartUp());
    }

    public void Deactive()
    {
        isActivated = false;
    }

    private void FixedUpdate()
    {
        if (!isActivated)
            return;

        if(isSideScroll)
        {
            Vector3 pos = _transform.position;
            Vector3 posTarget = _transformPlayer.position;

            float x1 = posTarget.x;
            float x2 = pos.x;

            scrollSpeed = defaultScrollSpeed;

            // If the player is at least 1 unit behind the camera, the camera advances steadily;
            // for example, a speed of 2 with a 0.02 step moves it 0.04. Otherwise it closes 20% of
            // the gap to 1.2 units ahead of the player and keeps its own y.
            if(x1 <= x2 - 1)
            {
                _transform.position += new Vector3(scrollSpeed, 0) * Time.deltaTime;
            }
            else
            {
                _transform.position = Vector3.Lerp(_transform.position , new Vector3(_transformPlayer.position.x + 1.2f, _transform.position.y), 0.2f);
            }
        }
        else if (canFollowPlayer)
        {
            // Closes 9% of the gap to the full player position each fixed step, including z.
            _transform.position = Vector3.Lerp(_transform.position, _transformPlayer.position, 0.09f);
        }
    }

}
