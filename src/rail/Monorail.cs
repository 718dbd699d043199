/*
 * Slides an object back and forth in a straight line along its local facing, centred on its
 * starting position. Speed comes from the scene's BalconyShot tweak values, looked up and cached
 * on first use. Each pass lasts a random time; when it ends, ResetTime jumps the object back to
 * the start of a new pass.
 */
using System;
using System.Linq;
using UnityEngine;
public class Monorail : MonoBehaviour {
    bool _bVelocitySet = false;
    Vector3 _velocity = Vector3.zero;
    Vector3 m_Velocity {
        get {
            if (!_bVelocitySet) {
                if (bstweak == null) {
                    _velocity = new Vector3(0f, 0f, -50.003998f);
                } else {
                    _velocity = new Vector3(0f, 0f, -bstweak.m_Monorail * 0.2778f); // Convert from km/h to m/s
                }
            }
            // Cached after the first read, so a missing BalconyShot at that moment fixes the
            // fallback speed for good.
            _bVelocitySet = true;
            return _velocity;
        }
    }
    bool _bDirectedVelocitySet = false;
    Vector3 _directedVelocity = Vector3.zero;
    Vector3 m_DirectedVelocity {
        get {
            if(!_bDirectedVelocitySet) {
                _directedVelocity = transform.localRotation * m_Velocity;
            }
            return _directedVelocity;
        }
    }
    float m_RepeatTime = 20f;
    Vector3 m_StartPosition;
    float m_IterationTime;
    Vector3 m_IterationStartPosition;
    float m_StartTime;
    BalconyShotVariables _bstweak = null;
    public BalconyShotVariables bstweak {
        get {
            if(_bstweak == null) {
                BalconyShot bshot = FindObjectOfType(typeof(BalconyShot)) as BalconyShot;
                if(bshot != null) {
                    _bstweak = bshot.tweak;
                }
            }
            return _bstweak;
        }
    }
    BalconyShotSounds _sounds = null;
    public BalconyShotSounds sounds {
        get {
            if (_sounds == null) {
                BalconyShot bshot = FindObjectOfType(typeof(BalconyShot)) as BalconyShot;
                if (bshot != null) {
                    _sounds = bshot.sound;
                }
            }
            return _sounds;
        }
    }
    void Start() {
        m_StartPosition = transform.localPosition;
        ResetTime();
    }
    void ResetTime() {
        // Between 10 and 30 seconds, since the repeat time is 20.
        m_IterationTime = UnityEngine.Random.Range(0.5f, 1.5f) * m_RepeatTime;
        m_StartTime = Time.time;
        // Starting half a pass behind centres the run: with speed 50 along -z and a 20 second
        // pass, the object goes from 500 units +z of its start to 500 units -z.
        m_IterationStartPosition = m_StartPosition - 0.5f * m_IterationTime * m_DirectedVelocity;
        transform.localPosition = m_IterationStartPosition;
    }
    void Update() {
        float elapsed = Time.time - m_StartTime;
        if (elapsed > m_IterationTime) {
            ResetTime();
        } else {
            transform.localPosition = m_IterationStartPosition + elapsed * m_DirectedVelocity;
        }
    }
    protected void OnDestroy() {
        _bstweak = null;
        _sounds = null;
    }
}
