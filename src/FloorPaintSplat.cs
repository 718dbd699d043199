    /*
     * Pooled paint splat that, on spawn, lies flat on the highest surface below it with a random
     * yaw and size. It then grows and fades along two tweakable curves until either curve ends,
     * when it despawns. The first SetAlpha call swaps in a private copy of the material and keeps
     * the original. LateUpdate then writes the original colour, with the current alpha, into the
     * copy every frame.
     */
    using UnityEngine;

    public class FloorPaintSplat : Spawnable
    {

        public TweakableAnimationCurve m_Scale;
        public TweakableAnimationCurve m_Alpha;
        float m_RandomScale = 1.0f;
        float m_BirthTime;
        float m_AlphaValue = 1f;
        Material m_OriginalMaterial = null;

        Quaternion DEFAULT_ROTATION
        {
            // Each read yields a new random yaw; the 90° X tilt lays the splat flat on the floor.
            get { return Quaternion.Euler(90.0f, Random.Range(0.0f, 360.0f), 0.0f); }
        }

        protected override void OnSpawn()
        {
            base.OnSpawn();

            // RandomScale
            m_RandomScale = Random.Range(0.5f, 1.5f);

            // Set Initial
            transform.localScale = Vector3.zero;

            // Raycast
            RaycastHit[] cHits = Physics.RaycastAll(transform.position + Vector3.up, Vector3.down);

            // Rotate
            transform.rotation = DEFAULT_ROTATION;

            // Height
            float fHeight = Mathf.NegativeInfinity;
            foreach (RaycastHit cHit in cHits)
            {
                GameObject go = cHit.collider.gameObject;
                if (go.GetComponent<StreetStyleBall>() != null) { continue; }
                if (go.GetComponent<StreetStyleFoot>() != null) { continue; }
                fHeight = Mathf.Max(cHit.point.y, fHeight);
            }

            // Only hits that were not the ball or a foot raise fHeight, so when there is no such
            // hit the splat keeps its spawn height.
            if (fHeight > Mathf.NegativeInfinity)
            {
                Vector3 vSpot = transform.position;
                vSpot.y = fHeight;
                transform.position = vSpot;
            }

            // Begin Life
            SetAlpha(1f);
            m_BirthTime = Time.time;
        }

        private void Update()
        {
            float fAge = (Time.time - m_BirthTime);

            if (m_Scale == null || m_Alpha == null)
                return;

            // Evaluate Curves
            float scale = m_Scale.m_Curve.Evaluate(fAge) * m_RandomScale;
            // Curves are sampled by seconds since spawn, and the 0.5 to 1.5 factor from OnSpawn
            // scales the whole scale curve, e.g. a curve value of 2 becomes anywhere from 1 to 3.
            float alpha = m_Alpha.m_Curve.Evaluate(fAge);

            // Despawn?
            if (m_Scale.HasEnded(fAge) || m_Alpha.HasEnded(fAge))
                Despawn();
            else
            {
                transform.localScale = Vector3.one * scale;
                SetAlpha(alpha);
            }
        }

        private void LateUpdate()
        {
            if (m_OriginalMaterial != null)
            {
                Color color = m_OriginalMaterial.color;
                color.a = m_AlphaValue;
                renderer.sharedMaterial.color = color;
            }
        }

        void SetAlpha(float alpha)
        {
            if(m_OriginalMaterial == null)
            {
                m_OriginalMaterial = renderer.sharedMaterial;
                renderer.sharedMaterial = new Material(renderer.sharedMaterial);
            }
            
            m_AlphaValue = alpha;
        }

    }
