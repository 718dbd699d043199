    /*
     * At start, wraps each object found under this one whose name begins with b1_, b2_ or b3_ in a
     * new static parent named p_ plus its name, placed where that object was. Each wrapper gets a
     * ScoreEffect for the easy, medium or hard-overflow tier, so the original object becomes a
     * child that ScoreEffect shows or hides.
     */
    using UnityEngine;


    public class ScoreEffectAssigner : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
            SetupEffect(gameObject.FindChildrenByNameStart("b1_"), SSGestureManager.ProgressionTier.EasyTrick);
            SetupEffect(gameObject.FindChildrenByNameStart("b2_"), SSGestureManager.ProgressionTier.MediumTrick);
            SetupEffect(gameObject.FindChildrenByNameStart("b3_"), SSGestureManager.ProgressionTier.HardTrickOverflow);
        }

        private void SetupEffect(GameObject[] objs, SSGestureManager.ProgressionTier minDifficulty)
        {
            foreach (GameObject obj in objs)
            {
                GameObject pGo = new GameObject("p_" + obj.name);
                pGo.transform.parent = obj.transform.parent;
                pGo.isStatic = true;
                obj.transform.parent = pGo.transform;
                ScoreEffect se = pGo.AddComponent<ScoreEffect>();
                se.minDifficulty = minDifficulty;
                se.overflowMin = -1f;
            }
        }
    }
