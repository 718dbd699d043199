    /*
     * Makes this renderer trail m_Follow by one Update, copying its world position, world scale
     * and half-strength colour. Setup waits for the first Update with a target: the follower then
     * gets its own copy of the target's material, and the history arrays are seeded with the
     * target's current state. Each later Update applies the entry recorded on the previous frame,
     * then records the target's current state. On low-end assets the follower instead snaps to the
     * target every frame, with no history and no copied material.
     */
    using UnityEngine;

    public class DelayedFollow : MonoBehaviour
    {
        private const int HISTORY = 1;
        public GameObject m_Follow;
        private bool m_bInitialized = false;
        private int m_iCurrent = 0;
        private Vector3[] m_OldPositions = new Vector3[HISTORY];
        private Vector3[] m_OldScales = new Vector3[HISTORY];
        private Color[] m_OldColors = new Color[HISTORY];
        private Transform m_ParentTransform;
        private Material m_Material;

        void Init()
        {
            if (m_Follow == null)
            {
                return;
            }
            if (GameManager.UseLowEndAssets())
            {
                m_ParentTransform = transform.parent;
                return;
            }
            
            renderer.sharedMaterial = m_Material = new Material(m_Follow.renderer.sharedMaterial);
            m_OldPositions[0] = m_Follow.transform.position;
            m_OldScales[0] = m_Follow.transform.lossyScale;
            m_OldColors[0] = Color.clear;
            for (int i = 1; i < HISTORY; i++)
            {
                m_OldPositions[i] = m_OldPositions[0];
                m_OldScales[i] = m_OldScales[0];
                m_OldColors[i] = m_OldColors[0];
            }
            m_ParentTransform = transform.parent;
        }

        /// <summary>
        /// Divides component by component, e.g. (2,4,6) by (2,2,2) gives (1,2,3); when the
        /// divisor's x is at most 0.01 the result is zero instead.
        /// </summary>
        Vector3 Div(Vector3 a, Vector3 b)
        {
            if (b.x <= 0.01f)
            { return Vector3.zero; }

            a.x /= b.x;
            a.y /= b.y;
            a.z /= b.z;

            return a;
        }

        void Update()
        {
            if (m_Follow == null)
            {
                return;
            }
            if (!m_bInitialized)
            {
                Init();
                m_bInitialized = true;
            }

            if (GameManager.UseLowEndAssets())
            {                
                transform.position = m_Follow.transform.position;
                // Dividing by the parent's lossy scale turns the target's world scale into a local
                // scale that reproduces it under this parent.
                transform.localScale = Div(m_Follow.transform.lossyScale, m_ParentTransform.lossyScale);
                Color c = m_Follow.renderer.sharedMaterial.color;
                c.r *= 0.5f;
                c.g *= 0.5f;
                c.b *= 0.5f;
                c.a *= 0.5f;
                renderer.sharedMaterial.color = c;
                return;
            }
            

            // With HISTORY at 1 both indices are 0, so the stored entry is read before it is
            // overwritten, which gives a one-frame lag.
            int iOld = m_iCurrent;
            if (iOld < 0) { iOld = 0; }
            iOld = iOld % HISTORY;
            int iNew = m_iCurrent % HISTORY;

            transform.position = m_OldPositions[iOld];
            transform.localScale = Div(m_OldScales[iOld], m_ParentTransform.lossyScale);
            renderer.sharedMaterial.color = m_OldColors[iOld];
            m_OldPositions[iNew] = m_Follow.transform.position;
            m_OldScales[iNew] = m_Follow.transform.lossyScale;
            Color co = m_Follow.renderer.sharedMaterial.color;
            co.r *= 0.5f;
            co.g *= 0.5f;
            co.b *= 0.5f;
            co.a *= 0.5f;
            m_OldColors[iNew] = co;

            m_iCurrent++;
        }

        protected void OnDestroy()
        {
            m_Follow = null;
            m_OldPositions = null;
            m_OldScales = null;
            m_OldColors = null;
            m_ParentTransform = null;
            if (m_Material != null)
                Destroy(m_Material);
        }
    }
