/*
 * Keeps this object's Animation component busy: whenever nothing plays, Update starts a random
 * clip chosen from a cached list of state names, built on first use from the component's animation
 * states.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomAnimation : MonoBehaviour 
{
    private string[] m_List = null;
    
    public Animation GetAnimaton()
    {
        return GetComponent<Animation>();
    }
    
    public AnimationState[] GetAnimatonStates()
    {
        List<AnimationState> List = new List<AnimationState>();
        
        Animation Animations = GetAnimaton();
        
        foreach( AnimationState State in Animations )
        {
            List.Add( State );
        }
        
        return List.ToArray();
    }
    
    public string[] GetAnimatonNames()
    {
        // Rebuilds when the cache is null or empty, so an object with no clips rescans on every
        // call.
        if ( m_List == null || m_List.Length == 0 )
        {
            AnimationState[] States = GetAnimatonStates();
            
            m_List = new string[States.Length];
            
            for ( int Index = 0 ; Index < m_List.Length ; ++Index )
            {
                m_List[Index] = States[Index].name;
            }
        }
        
        return m_List;
    }
    
    // Use this for initialization
    void Start() 
    {
    }
    
    // Update is called once per frame
    void Update() 
    {
        // Does nothing when the object has no Animation component.
        Animation Animation = GetComponent<Animation>();
        
        if ( Animation != null && Animation.isPlaying == false )
        {
            Animation.Play( GetAnimatonNames().RandomElement() );
        }
    }

    protected void OnDestroy()
    {
        m_List = null;        
    }
}
