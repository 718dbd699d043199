    /*
     * Shows this object's children once the gesture manager's trick meter tier reaches
     * minDifficulty. Start sets the children to match the current tier, and after that Update acts
     * only on an off-to-on change, returning at once while the children are active. Switching on
     * waits until StreetStyle allows a camera transition. It then starts a camera zoom unless one
     * is already running and turns the children on either at once or at the zoom's midpoint. The
     * static camZoomTransitioning flag is shared by every instance, so overlapping activations
     * start only one zoom.
     */
    using UnityEngine;
    using System.Collections;


    public class ScoreEffect : MonoBehaviour
    {
        public SSGestureManager.ProgressionTier minDifficulty;
        public float overflowMin;
        bool childrenActive = false;
        public bool waitForMidTrans = true;
        static bool camZoomTransitioning = false;
        /// <summary>
        /// Zoom length in real seconds, shared by all instances; the delayed child activation waits
        /// half of it.
        /// </summary>
        public static float transitionTime = 1.0f;

        // Use this for initialization
        void Start()
        {
            ResetComponents();
        }

        void ResetComponents()
        {
            bool activate = (SSGestureManager.Instance.currentTrickMeterTier >= minDifficulty);
            foreach (Transform child in transform)
            {
                child.gameObject.SetActiveRecursively(activate);
            }
            childrenActive = activate;
        }

        // Update is called once per frame
        void Update()
        {
            if (childrenActive)
            {
                return;
            }

            bool activate = (SSGestureManager.Instance.currentTrickMeterTier >= minDifficulty);

            if (activate != childrenActive)
            {
                if (activate)
                {
                    // Only transition into next state if it is done transitioning
                    if (StreetStyle.Instance.CanCamTrans())
                    {
                        // DO CAM TRANSITION
                        if (!camZoomTransitioning)
                        {
                            DoCamZoomTransition();
                        }

                        // Half of transitionTime is where the zoom reaches its narrowest field of
                        // view, so the children appear at the peak of the zoom.
                        if (waitForMidTrans)
                        {
                            StartCoroutine(Utility.delay(transitionTime * 0.5f, () =>
                            {
                                foreach (Transform child in transform)
                                {
                                    child.gameObject.SetActiveRecursively(true);
                                }
                            }));
                        }
                        else
                        {
                            foreach (Transform child in transform)
                            {
                                child.gameObject.SetActiveRecursively(true);
                            }
                        }
                        // Setting childrenActive now, before a delayed activation has run, stops
                        // later frames from scheduling it again.
                        childrenActive = activate;
                    }
                }
                else
                {
                    foreach (Transform child in transform)
                    {
                        child.gameObject.SetActiveRecursively(false);
                    }
                    childrenActive = activate;
                }
            }
        }

        void DoCamZoomTransition()
        {
            StartCoroutine(CamZoomRoutine());
            camZoomTransitioning = true;
        }

        IEnumerator CamZoomRoutine()
        {
            Camera cam = Camera.mainCamera;
            Vector3 startForward = cam.transform.forward;
            Transform focusOn = SSAnimationPlayer.Instance.GetGuy().FindChildByName("spine_3").transform;
            float startFOV = cam.fov;
            float midFOV = 20.0f;
            float twistAngle = 0.0f;
            
            SSAnimationPlayer.Instance.ForceCameraChange(false);
            Vector3 camUp = SSAnimationPlayer.camera.CurrentCamera.transform.up;

            // Real time is used so the zoom takes the same time whatever Time.timeScale is.
            float lastTime = Time.realtimeSinceStartup;
            for (float t = 0f; t < 1f; )
            {
                // In the first half, t from 0 to 0.5 is rescaled to 0 to 1 and eased, narrowing
                // the FOV toward 20 while turning from the start direction to the spine_3 bone. In
                // the second half the FOV widens back and the view turns from the bone to the
                // active camera's forward.
                if (t < 0.5f)
                {
                    float nt = Easing.Quartic.easeInOut(t * 2.0f);
                    cam.fov = startFOV * (1.0f - nt) + midFOV * nt;
                    cam.transform.LookAt(cam.transform.position + Vector3.Slerp(startForward, (focusOn.position - cam.transform.position).normalized, nt), Vector3.up);
                }
                else
                {
                    float nt = Easing.Quartic.easeInOut((t - 0.5f) * 2.0f);
                    cam.fov = midFOV * (1.0f - nt) + startFOV * nt;
                    Vector3 endForward = SSAnimationPlayer.camera.CurrentCamera.transform.forward;
                    cam.transform.LookAt(cam.transform.position + Vector3.Slerp(endForward, (focusOn.position - cam.transform.position).normalized, 1.0f - nt), Vector3.up);
                }

                yield return null;

                float deltaTime = (Time.realtimeSinceStartup - lastTime);
                // Progress is added after each frame, e.g. with transitionTime 1 a 0.02 s frame
                // adds 0.02 to t.
                t += deltaTime / transitionTime;
                lastTime = Time.realtimeSinceStartup;
            }

            // Output end keyframe
            Vector3 endRef = SSAnimationPlayer.camera.CurrentCamera.transform.forward;
            // After the loop, the FOV and orientation are set exactly to the start FOV and to the
            // active camera's direction and up, since t can overshoot 1 by up to one frame.
            camUp = SSAnimationPlayer.camera.CurrentCamera.transform.up;
            cam.fov = startFOV;
            cam.transform.up = camUp;
            cam.transform.LookAt(cam.transform.position + endRef, camUp);

            camZoomTransitioning = false;
        }
    }
