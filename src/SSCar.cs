    /*
     * Repeatedly drives this object out from its starting position along travelDirection. Each
     * pass resets the position, gives the first material a random colour from m_Colors, waits a
     * random time between minRepeatTime and maxRepeatTime, then moves the object out over
     * travelDistance.
     */
    using UnityEngine;
    using System.Collections;

    public class SSCar : MonoBehaviour
    {

        private Vector3 startPosition;

        public float travelDistance = 100.0f;

        public float travelSpeed = 10.0f;

        public Vector3 travelDirection = Vector3.forward;

        public float minRepeatTime = 1.0f;

        public float maxRepeatTime = 3.0f;

        public Color[] m_Colors = new Color[]
        {
            new Color(0.6627451f, 0.011764706f, 0.011764706f),
            new Color(1.0f, 0.9843137f, 0.0f),
            new Color(0.37254903f, 0.007843138f, 0.047058824f),
            new Color(0.03529412f, 0.019607844f, 0.3647059f),
            new Color(0.92941177f, 0.92941177f, 0.92941177f),
            new Color(0.023529412f, 0.39215687f, 0.40784314f),
            new Color(0.10980392f, 0.26666668f, 0.07450981f)
        };

        void Start()
        {
            startPosition = transform.position;
            StartCoroutine(DriveRoutine());

        }

        IEnumerator DriveRoutine()
        {
            while (gameObject != null)
            {
                transform.position = startPosition;

                if (m_Colors.Length > 0 && renderer.materials.Length > 0)
                {
                    renderer.materials[0].color = m_Colors[Random.Range(0, m_Colors.Length)];
                }

                yield return new WaitForSeconds(Random.Range(minRepeatTime, maxRepeatTime));

                // t advances by speed over distance per second, so a pass lasts distance divided
                // by speed, e.g. 100 / 10 = 10 s; Abs keeps the step positive so the loop still
                // ends when the speed is negative.
                float incrementAmount = Mathf.Abs(travelSpeed / travelDistance);

                for (float t = 0; t < 1; t += incrementAmount * Time.deltaTime)
                {
                    // travelDirection is not normalised, so its length scales the distance
                    // covered.
                    transform.position = startPosition + Mathf.Lerp(0, travelDistance, t) * travelDirection;
                    yield return null;
                }
            }

        }

    }
