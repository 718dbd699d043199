/*
 * Picks the special event, if any, that applies to the player's country now or soon, reading it
 * from an XML feed, and keeps per-event consent flags. Load starts a coroutine that waits for
 * PluginManager's user info and country code, then fetches eventURL. The load callback fills the
 * public event fields and restores stored flags. isInited turns true once loading ends, fails or
 * is skipped, and callback fires only after a successful parse. SpecialEventOnNow and
 * SpecialEventUpcoming then judge the chosen event against the current UTC time.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml;

public class SpecialEventManager : MonoBehaviour
{
    public string eventURL;
    public DateTime eventStartTime;
    public DateTime eventEndTime;
    public DateTime eventSoonTime;
	
    public string eventName;
    public string levelName;
    public string internalName;
	
    private static SpecialEventManager _instance = null;
    /// <summary>
    /// Lazily creates a GameObject holding the manager if none exists yet. Start overwrites
    /// _instance with whichever component starts.
    /// </summary>
    public static SpecialEventManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("SpecialEventManager");
                _instance = go.AddComponent<SpecialEventManager>();
            }
            return _instance;
        }
    }

    public PluginManager.eScoreMode eventID;
    public string termsAndConditionsURL;
    private bool userAccepted;
    public bool UserAccepted
    {
        get
        {
            return userAccepted;
        }
        // Acts only on a change. Switching to true grants 25 XP, and the new value is saved as T
        // or F under a key ending in internalName.
        set
        {
            if (value != userAccepted)
            {
                if (value)
                {
                    ScoreManager.Instance.GrantXP(25, "user accepted Terms and Agreements");
                }
                StringExtensions.Save(value ? "T" : "F", "UserHasAccepted-" + internalName);
                userAccepted = value;
            }
        }
    }

    private bool userRegistered;
    public bool UserRegistered
    {
        get
        {
            return userRegistered;
        }
        set
        {
            if (value != userRegistered)
            {
                StringExtensions.Save(value ? "T" : "F", "UserHasRegistered-" + internalName);
                userRegistered = value;
            }
        }
    }

    /// <summary>
    /// Both flags start false until LoadRoutine restores them for an active event.
    /// </summary>
    public void Start()
    {
        _instance = this;
        userAccepted = false;
        userRegistered = false;
    }
    
    public void Load()
    {
        StartCoroutine(LoadRoutine());
    }
    
    private IEnumerator LoadRoutine()
    {
		Debug.Log("Before loading special event");
		if (eventURL != null && eventURL.Length > 0)
		{
			XmlReader reader = gameObject.AddComponent<XmlReader>();
			reader.onLoadCallback = (XmlDocument xml) =>
			{
				if (xml == null)
				{
					Debug.Log("Couldn't retrieve special events");
					// A failed fetch still counts as initialised, but callback is not invoked.
					isInited = true;
				}
				else
				{
					Debug.Log("Special event callback fired with xml: " + xml.ToString());
					XmlNodeList nodes = xml.GetElementsByTagName("SpecialEvent");
					
					for (int i=0;i<nodes.Count;++i)
					{
						string location = nodes[i].SelectSingleNode("Location").InnerText;
						// Events for other countries are skipped.
						if ( location != PluginManager.myUserInfo.countryCode ) 
						{ 
							continue;
						}
						string name	=	nodes[i].Attributes["Name"].Value;
						string levelName = nodes[i].Attributes["Level"].Value;
						string eventIDstr = nodes[i].Attributes["ID"].Value;
						
						string internalName = nodes[i].SelectSingleNode("InternalName").InnerText;
						string termsAndConditions = nodes[i].SelectSingleNode("TandC").InnerText;
						
						XmlNode start = nodes[i].SelectSingleNode("Start");
						// Date and time text are joined with a space. DateTime.Parse throws if the
						// result isn't readable as a date.
						string startMonth = start.SelectSingleNode("Date").InnerText + " " + start.SelectSingleNode("Time").InnerText;
						
						XmlNode end = nodes[i].SelectSingleNode("End");
						string endMonth = end.SelectSingleNode("Date").InnerText + " " + end.SelectSingleNode("Time").InnerText;
						
						XmlNode soon = nodes[i].SelectSingleNode("Soon");
						string soonMonth = soon.SelectSingleNode("Date").InnerText + " " + soon.SelectSingleNode("Time").InnerText;
						
						DateTime startTime = DateTime.Parse(startMonth);
						DateTime endTime = DateTime.Parse(endMonth);
						DateTime soonTime = DateTime.Parse(soonMonth);
						
						// An event running now wins outright and stops the scan, replacing any
						// upcoming event chosen earlier.
						if ( between(startTime, endTime, DateTime.UtcNow) )
						{
							eventName = name;
							this.levelName = levelName;
							this.internalName = internalName;
							
							eventStartTime = startTime;
							eventEndTime = endTime;
							eventSoonTime = soonTime;
							
							eventID = PluginManager.getScoreMode(eventIDstr);
							
							termsAndConditionsURL = termsAndConditions;
							break;
						}
						else if ( between(soonTime, startTime, DateTime.UtcNow) )
						{
							// Among upcoming events, the one starting soonest is kept. A held
							// start 5 days away is replaced by one 2 days away, because the held
							// event's remaining ticks are larger.
							if (eventName == null || eventName == string.Empty || eventStartTime.Subtract(DateTime.UtcNow).Ticks > startTime.Subtract(DateTime.UtcNow).Ticks)
							{
								eventName = name;
								this.levelName = levelName;
								this.internalName = internalName;
								eventStartTime = startTime;
								eventEndTime = endTime;
								eventSoonTime = soonTime;
								eventID = PluginManager.getScoreMode(eventIDstr);
								termsAndConditionsURL = termsAndConditions;
							}
						}
					}
					if ( SpecialEventOnNow )
					{
						// Outside the loop, internalName is the field set for the chosen event. A
						// missing save counts as false; any saved value except F counts as true.
						string userAccepted = StringExtensions.Load("UserHasAccepted-" + internalName);
						this.userAccepted = userAccepted != null && !userAccepted.Equals("F");
						
						string userRegistered = StringExtensions.Load("UserHasRegistered-" + internalName);
						this.userRegistered = userRegistered != null && !userRegistered.Equals("F");
					}

					if ( SpecialEventOnNow )
					{
						checkAllInfo();
					}
					
					isInited = true;
					
					if ( callback != null ) 
					{
						callback();
					}
				}
			};
			
			// Waits a frame at a time until the player's country is known, since events are
			// filtered by it.
			while(PluginManager.Instance == null || PluginManager.myUserInfo == null || PluginManager.myUserInfo.countryCode == string.Empty)
			{
				yield return null;
			}
			
			Debug.Log("Starting special event loading");
			
			reader.Load(eventURL);
		}
		else
		{
			isInited = true;
		}
    }
	
	/// <summary>
	/// Exclusive at both ends, whereas SpecialEventOnNow includes the start instant.
	/// </summary>
	private bool between(DateTime start, DateTime end, DateTime currentTime)
	{
		return currentTime.CompareTo(start) > 0 && currentTime.CompareTo(end) < 0;
	}
	
	/// <summary>
	/// True from the soon time, inclusive, until the start time.
	/// </summary>
	public bool SpecialEventUpcoming
	{
		get
		{
			return eventName != null && DateTime.UtcNow.CompareTo(eventStartTime) < 0 && DateTime.UtcNow.CompareTo(eventSoonTime) >= 0;
		}
	}
	
	public bool SpecialEventOnNow
	{
		get
		{
			return eventName != null && DateTime.UtcNow.CompareTo(eventStartTime) >= 0 && DateTime.UtcNow.CompareTo(eventEndTime) < 0;
		}
	}
	
    public bool isInited = false;
    public System.Action callback;
    
    private void checkAllInfo()
    {
    }
}
