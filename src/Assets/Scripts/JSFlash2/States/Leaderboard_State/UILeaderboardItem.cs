/*
 * Shows one leaderboard row with score, position, player name and rank icon, each found by name
 * among the immediate children and cached on first use. When laid out as an array item, the row
 * spaces itself, hides every child UI element and paints the normal color. The highlighted
 * property repaints all four parts, but only when its value changes. The random setters fill the
 * row with placeholder values.
 */
using System;
using UnityEngine;

public class UILeaderboardItem : MonoBehaviour
{
	private bool _highlighted = false;

    public Color highlightedColor = Color.blue;
    public  Color normalColor = Color.white;    
    public float anchorOffsetSpacing = 0.0f; 

	private UIAnchor _Anchor = null;
    private UITextGO _Score = null;
    private UITextGO _PlayerPos = null;
    private UITextGO _PlayerName = null;
    private UITextureGO _Rank = null;


    public bool highlighted
    {
        get
        {
            return _highlighted;
        }
        set
        {
            if (value != _highlighted)
            {
                _highlighted = value;
                SetColor(_highlighted);
            }
        }
    }

    void Start()
    {
    }

    protected UIAnchor Anchor
    {
        get
        {
            if (_Anchor == null)
                _Anchor = gameObject.GetComponent<UIAnchor>();
            return _Anchor;
        }
    }

    protected UITextGO Score
    {
        get
        {
            if (_Score == null)
            {
                string name = "Score";
                GameObject child = gameObject.FindImmediateChildByName(name);
                _Score = child.GetComponent<UITextGO>();
            }
            return _Score;
        }
    }
    
    protected UITextGO PlayerPos
    {
        get
        {
            if (_PlayerPos == null)
            {
                string name = "Position";
				GameObject child = gameObject.FindImmediateChildByName(name);
                _PlayerPos = child.GetComponent<UITextGO>();
            }
            return _PlayerPos;
        }
    }

	protected UITextGO PlayerName
	{
		get
		{
			if (_PlayerName == null)
			{
                string name = "Name";
                GameObject child = gameObject.FindImmediateChildByName(name);
                _PlayerName = child.GetComponent<UITextGO>();
			}
			return _PlayerName;
		}
	}

    protected UITextureGO Rank
    {
        get
        {
            if (_Rank == null)
            {
                string name = "Rank";
                GameObject child = gameObject.FindImmediateChildByName(name);
                _Rank = child.GetComponent<UITextureGO>();
            }
            return _Rank;
        }
    }

    void InitArrayItem(UIArray.UIItem item)
	{
		switch (Anchor.AnchorPrecision)
		{
			case UIPrecision.Pixels:
				break;
			case UIPrecision.RateOfParent:
				// A count of 4 adds 3 × 0.25 = 0.75 to item 3's y offset.
				anchorOffsetSpacing = 1.0f/item.count;
				Anchor.AnchorOffset.y += item.index*anchorOffsetSpacing;
				break;
		}

		// Hides every UIElementGO under the row; none of the setters in this class unhide them.
		UIElementGO[] textGOs = gameObject.GetComponentsInChildren<UIElementGO>();
		foreach (UIElementGO textGO in textGOs)
		{
			if (textGO != null)
				textGO.Hide(true);
		}
        // Applies normalColor directly; this call does not change the _highlighted flag.
        SetColor(false);
	}

    protected void SetColor(bool highlighted)
    {
        Color color = highlighted ? highlightedColor : normalColor;
        Score.setColor(color);
        PlayerPos.setColor(color);
        PlayerName.setColor(color);
        Rank.texture.color = color;
    }

	public void SetRandomScore()
	{
		// UnityEngine.Random.Range with int arguments excludes the maximum, so the score falls
		// between 90000 and 99998.
		SetScore(string.Format("{0:0}",UnityEngine.Random.Range(90000,99999)));
	}

	public void SetScore(string text)
	{
		Score.text = text; Score.resetText();
	}
	
	public void SetRandomPlayerPos()
	{
		// Gives a position from 400 to 498, because the upper bound is exclusive.
		SetPlayerPos(string.Format("{0}",UnityEngine.Random.Range(400,499)));
	}

	public void SetPlayerPos(string text)
	{
		PlayerPos.text = text; PlayerPos.resetText();
	}

    public int GetPlayerPos()
    {
        // int.Parse throws FormatException when the position text is not a whole number, for
        // example text containing letters.
        return  int.Parse(PlayerPos.text);

    }
    
    public void SetPlayerName(string text)
	{
		PlayerName.text = text; PlayerName.resetUIText(); PlayerName.resetText();
	}

    public void SetPlayerRank(string rankName)
    {
        // Appends .png to the rank name, so a rank "Gold" loads "Gold.png". It then re-applies the
        // current highlight color to the icon.
        Rank.setImage(rankName + ".png");
        var color = highlighted ? highlightedColor : normalColor;
        Rank.texture.color = color;
    }

    protected void OnDestroy()
    {
        _Anchor = null;
        _Score = null;
        _PlayerPos = null;
        _PlayerName = null;
        _Rank = null;
    }
}
