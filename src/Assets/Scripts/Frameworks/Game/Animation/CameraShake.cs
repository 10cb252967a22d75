/*
 * Shakes the attached camera with DOTween when a CAMERA_SHAKE message arrives through the
 * Controller, and also when Space is pressed. The shakeing flag blocks a new message-driven shake
 * until the current one completes.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CameraShake : MonoBehaviour, IView
{
    /// <summary>
    /// These are the message names this view registers for in Awake.
    /// </summary>
    public List<string> messageList = new List<string>() { "CAMERA_SHAKE" };
    private Camera cam;
    private bool shakeing;

    private void Awake()
    {
        shakeing = false;
        cam = GetComponent<Camera>();
        Controller.Instance.RegisterViewCommand(this, messageList.ToArray());
    }

    void Update()
    {
        // This key-driven shake ignores the shakeing flag, so it can overlap a running shake.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            cam.DOShakePosition(duration: 0.8f,
                strength: 0.2f,
                vibrato: 10,
                randomness: 90,
                fadeOut: true);
        }
    }

    public void OnMessage(IMessage message)
    {
        switch (message.Name)
        {
            case "CAMERA_SHAKE":
                if (!shakeing)
                {
                    shakeing = true;
                    cam.DOShakePosition(duration: 0.6f,
                        strength: 0.1f,
                        vibrato: 10,
                        randomness: 90,
                        fadeOut: true)
                        .OnComplete(() => { shakeing = false; });
                }
                break;
        }
    }
}
