/*
 * Turns quick touch swipes into the four button numbers that Spawner.appuiBouton expects. Each
 * frame detectSwipes walks the active touches: Began records the start time and position, Canceled
 * drops the gesture, and Ended classifies the gesture by its dominant axis and calls the matching
 * direction method.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScript : MonoBehaviour
{
    public Spawner mSpawner;

    /// <summary>
    /// Start position and time are shared by all touches, so a second finger's Began overwrites the
    /// first.
    /// </summary>
    private Vector2 fingerStartPos = Vector2.zero;

    // To record the start time of touch
    private float fingerStartTime = 0f;

    //To confirm a touch is a swipe or not
    private bool isSwipe = false;

    // Mimimum distance to recognize a gesture
    float minSwipeDist = 50f;

    // Swipe must within 0.5 sec to be recognized
    float maxSwipeTime = 0.5f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        detectSwipes();
    }

    //Methodes appelées lors du detect swipe en fonction de la direction du swipe
    void upSwipe()
    {
        // Direction-to-button map: up 0, right 1, down 2, left 3.
        mSpawner.appuiBouton(0);
    }

    void rightSwipe()
    {
        mSpawner.appuiBouton(1);
    }

    void downSwipe()
    {
        mSpawner.appuiBouton(2);
    }

    void leftSwipe()
    {
        mSpawner.appuiBouton(3);
    }

    //Gestion du Swipe
    void detectSwipes()
    {

        if (Input.touchCount > 0)
        {

            foreach (Touch touch in Input.touches)
            {

                switch (touch.phase)
                {

                    case TouchPhase.Began:

                        isSwipe = true;
                        fingerStartTime = Time.time;
                        fingerStartPos = touch.position;
                        break;

                    case TouchPhase.Canceled:

                        isSwipe = false;
                        break;

                    case TouchPhase.Ended:

                        float gestureTime = Time.time - fingerStartTime;
                        float gestureDist = (touch.position - fingerStartPos).magnitude;

                        // A swipe needs under 0.5 s and more than 50 pixels; from (100,100) to
                        // (180,120) in 0.3 s the distance is about 82.5, so it counts.
                        if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
                        {

                            Vector2 direction = touch.position - fingerStartPos;
                            Vector2 swipeType = Vector2.zero;

                            // The larger component wins: in that example 80 against 20 gives a
                            // right swipe and appuiBouton(1); equal components count as vertical.
                            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                            {

                                swipeType = Vector2.right * Mathf.Sign(direction.x);
                            }
                            else
                            {

                                swipeType = Vector2.up * Mathf.Sign(direction.y);
                            }

                            // swipeType has only one non-zero component, so exactly one direction
                            // method runs.
                            if (swipeType.x != 0.0f)
                            {

                                if (swipeType.x > 0.0f)
                                {

                                    rightSwipe();
                                }

                                else
                                {

                                    leftSwipe();
                                }
                            }

                            if (swipeType.y != 0.0f)
                            {

                                if (swipeType.y > 0.0f)
                                {

                                    upSwipe();
                                }
                                else
                                {

                                    downSwipe();
                                }
                            }
                        }

                        break;

                }
            }
        }
    }

}
