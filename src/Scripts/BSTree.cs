/*
 * Plays BallHitTree when a SoccerBall enters this spawnable tree's trigger. The sounds are found
 * once through the scene's BalconyShot and then cached.
 */
using UnityEngine;

public class BSTree : Spawnable
{
    private BalconyShotSounds _sounds = null;
    public BalconyShotSounds sounds
    {
        get
        {
            if (_sounds == null)
            {
                BalconyShot bs = GameObject.FindObjectOfType(typeof(BalconyShot)) as BalconyShot;
                if (bs != null)
                    _sounds = bs.sound;
            }
            return _sounds;
        }
    }
    void OnTriggerEnter(Collider other)
    {
        SoccerBall sb = other.gameObject.GetComponent<SoccerBall>();
        if (sb != null)
        {
            sounds.Play("BallHitTree");
        }
    }
}
