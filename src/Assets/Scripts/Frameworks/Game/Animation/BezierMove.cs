/*
 * Moves this object along a cubic Bezier curve, writing anchored position for UI elements and
 * world position otherwise. A Set overload must build the curve before Play. Update then advances
 * the shared time each frame, after an optional start delay, calls the update callback on each
 * moved frame and calls the completion callback once at the end. Pause and ReStart stop or rewind
 * that same time.
 */
using System;
using UnityEngine;

public class BezierMove : MonoBehaviour
{
    private Bezier bezier;
    private bool beStart;
    private float currentTime;
    private float duration;
    private float delay;
    private Action callback;
    private Action updateCallback;
    private RectTransform rectTransform;

    /// <summary>
    /// The type offsets change only the end side of the curve, since both inner control points
    /// become the shifted end point. For type 1 and endPos (300,400) the curve bends toward
    /// (300,350), and types outside 0–3 use the offsets (500,50).
    /// </summary>
    public void Set(Vector3 startPos, Vector3 endPos, float duration, int type, Action callback = null)
    {
        // A random wait of up to 0.3 seconds staggers objects that start together.
        delay = UnityEngine.Random.Range(0.0f, 0.3f);
        this.duration = duration;
        this.callback = callback;

        float p1px = 100;
        float p1py = 50;
        float p4px = 500;
        float p4py = 50;
        if (0 == type)
        {
            p1px = -100;
            p1py = 5;
            p4px = -200;
            p4py = 50;
        }else if (1 == type)
        {
            p1px = -200;
            p1py = 5;
            p4px = 0;
            p4py = -50;
        }
        else if (2 == type)
        {
            p1px = 200;
            p1py = 5;
            p4px = 0;
            p4py = -50;
        }else if (3 == type)
        {
            p1px = 100;
            p1py = 5;
            p4px = -300;
            p4py = 50;
        }

        Vector3 p1 = new Vector3(startPos.x + p1px, startPos.y + p1py);
        Vector3 p4 = new Vector3(endPos.x + p4px, endPos.y + p4py);
        Vector3 p2 = p4;
        Vector3 p3 = p4;

        bezier = new Bezier(startPos, p2, p3, endPos);
    }

    public void Set(Vector3 startPos, Vector3 endPos, float duration, MoveType type, Action callback = null)
    {
        delay = 0;
        this.duration = duration;
        this.callback = callback;
        // Only Point2Point builds a curve, so any other type keeps the previous curve.
        if (type == MoveType.Point2Point)
        {
            Vector3 p1 = startPos;
            Vector3 p2 = startPos + Vector3.down;
            Vector3 p3 = p2;
            Vector3 p4 = endPos;
            bezier = new Bezier(p1, p2, p3, p4);
        }
    }

    private void Awake()
    {
        beStart = false;
        currentTime = 0;
        // This is null for non-UI objects, which makes Update fall back to transform.position.
        rectTransform = transform as RectTransform;
    }

    void Start()
    {

    }

    public void Play()
    {
        beStart = true;
    }

    public void Pause()
    {
        beStart = false;
    }

    public void ReStart()
    {
        // Delay is not reset, so once it has run out a restarted move begins at once.
        beStart = true;
        currentTime = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (beStart)
        {
            // Time is advanced only after this point is placed, so the curve parameter stays at or
            // below 1. The check below ends the move once time passes duration.
            Vector3 point = bezier.GetPointAtTime(currentTime / duration);
            if (delay <= 0)
            {
                if (rectTransform != null)
                {
                    rectTransform.anchoredPosition = point;
                }
                else
                {
                    transform.position = point;
                    
                }
                currentTime += Time.deltaTime;
                if (updateCallback != null)
                    updateCallback.Invoke();
            }
            delay -= Time.deltaTime;


            if(currentTime > duration)
            {
                beStart = false;
                if (callback != null)
                {
                    callback.Invoke();
                }
            }
            
        }
    }

    public void SetUpdate(Action action)
    {
        updateCallback = action;
    }
}
