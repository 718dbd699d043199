    /*
     * Sets the flare's brightness every frame, in the editor too, from how directly the flare
     * faces the main camera.
     */
    using UnityEngine;

    [ExecuteInEditMode]
    public class LensFlareAware : MonoBehaviour
    {
        public float maxBrightness;
        public float minBrightness = 0.0f;
        public LensFlare lensFlare = null;

        private void Start()
        {
            lensFlare = GetComponent<LensFlare>();
            SetFlareBrightness();
        }

        private void Update()
        {
            SetFlareBrightness();
        }

        private void SetFlareBrightness()
        {
            if (lensFlare == null || Camera.mainCamera == null)
                return;

            Vector3 cameraDirection = Camera.mainCamera.transform.forward;
            // The negated dot is 1 when the flare points straight back at the camera, which gives
            // maxBrightness; it clamps to 0 at or past perpendicular, which gives minBrightness,
            // and a dot of -0.5 gives the midpoint.
            float brightnessMultiplier = Mathf.Clamp01(-Vector3.Dot(cameraDirection, transform.forward));
            lensFlare.brightness = Mathf.Lerp(minBrightness, maxBrightness, brightnessMultiplier);
        }

        protected void OnDestroy()
        {
            lensFlare = null;
        }
    }
