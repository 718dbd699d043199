/*
 * Drives the player's child Animation, which is cached on first use and released on destroy. Kick
 * replays the clip from the start and schedules Idle after 2.5 seconds by name. Idle replays the
 * clip, calls RemoveDelayedMessages and then schedules Stop after 0.1 seconds.
 */
using UnityEngine;
using System;
using System.Runtime;

public class SoccerPlayer : RBObject {
  //Object Cache -  performance gain through not continually gameObject searching
  protected Animation _playerAnimation;
  protected Animation playerAnimation
  {
    get
    {
      if (_playerAnimation == null)
      {
        _playerAnimation = gameObject.GetComponentInChildren<Animation>();
      }
      return _playerAnimation;
    }
  }

  public void Stop()
  {
    playerAnimation.Stop();
  }

  public void Idle()
  {
    playerAnimation.Rewind();
    playerAnimation.Play();

    RemoveDelayedMessages();
    SetTimer("Stop", 0.1f);
  }

  public void Kick()
  {
    playerAnimation.Rewind();
    playerAnimation.Play();

    SetTimer("Idle", 2.5f);
  }

  public void Rewind()
  {
    playerAnimation.Rewind();
  }

  protected override void OnDestroy()
  {
    _playerAnimation = null;
    base.OnDestroy();
  }
}
