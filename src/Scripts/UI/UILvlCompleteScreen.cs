/*
 * Drives the level-complete subscreen. Init labels the score rows from LvlCompleteState.statKeys,
 * fills in game, level and medal from that state, and hooks anchor end callbacks so the intro
 * plays as a chain. When the level name lands, Landing_LevelName starts the score rows one at a
 * time through MoveIn_NextScore. MoveIn_Medal flies the medal in, and its landing runs an elastic
 * scale tween. Sounds are preloaded when the data is set and played only while GameStateManager
 * reports LvlCompleteState on top.
 */
using UnityEngine;

public class UILvlCompleteScreen : UIIngameSubscreen
{
    /// <summary>
    /// The Should* flags are set by SetUpInfo from the medal and read later by the landing
    /// callbacks, so they decide which preloaded sounds actually play.
    /// </summary>
    private bool ShouldPlaySwoosh = false;
    public string TitleSlamSFX = "TitleSlam";
    public string SwooshSFX = "Swoosh";
    private bool ShouldPlayMedalImpact = false;
    public string MedalImpactSFX = "ImpactSmash";
    private bool ShouldPlayTaDahHorn = false;
    public string TaDahHornSFX = "TaDahHorn";
    
    string m_gameName;
    string m_levelName;
    int m_score;
    
    public UILvlCompleteScreen() {
    }

    public UITextGO GameName {get {return this.GetUIGOByName<UITextGO>("GameTypeName");}}
    public UITextGO LevelName {get {return this.GetUIGOByName<UITextGO>("GameLevelName");}}
    public UIAnchor LevelNameAnchor {get{return this.GetUIGOByName<UIAnchor>("GameLevelName");}}
    public ParticleSystem LevelNameEffect { get { return this.GetUIGOByName<ParticleSystem>("GameLevelName_effect"); } }

    public UIButtonGO RetryBtn { get { return this.GetUIGO<UIButtonGO>("LvlCompleteMenuRoot/Buttons/RetryBtn");}}
    public UITextGO RetryBtnTxt {get { return this.GetUIGO<UITextGO>("LvlCompleteMenuRoot/Buttons/RetryBtn/Txt");}}
    public UIButtonGO LevelSelectBtn { get { return this.GetUIGO<UIButtonGO>("LvlCompleteMenuRoot/Buttons/LevelSelectBtn");}}
    public UITextGO LevelSelectBtnTxt {get { return this.GetUIGO<UITextGO>("LvlCompleteMenuRoot/Buttons/LevelSelectBtn/Txt");}}
    public UIButtonGO ExitBtn { get { return this.GetUIGO<UIButtonGO>("LvlCompleteMenuRoot/Buttons/ExitBtn");}}
    public UITextGO ExitBtnTxt {get { return this.GetUIGO<UITextGO>("LvlCompleteMenuRoot/Buttons/ExitBtn/Txt");}}
    
    public UITextureGO MedalTex { get { return this.GetUIGOByName<UITextureGO>("Medal"); } }
    public UITextureGO SplatTex { get { return this.GetUIGOByName<UITextureGO>("Medal_splash"); } }
    public ParticleSystem SparkleEffect { get { return this.GetUIGOByName<ParticleSystem>("Medal_sparkle"); } }
    public UIAnchor MedalAnchor { get { return this.GetUIGOByName<UIAnchor>("Medal"); } }
    
    public UIArray Scores { get { return this.GetUIGOByName<UIArray>("ScoreTable"); } }

    public void SetUpInfo()
    {
        SetUpInfo(LvlCompleteState.gameName, LvlCompleteState.levelName, LvlCompleteState.score, LvlCompleteState.medal);
    }
    
    public UILvlCompleteScore GetScore(int index)
    {
        // index must lie within Scores.items; the result is null if that row has no
        // UILvlCompleteScore component.
        return Scores.items[index].GetComponent<UILvlCompleteScore>();
    }
    
    public void SetUpInfo(string gameName, string levelID, int score, GameBase.MedalLevel medal)
    {
        // The labels get the bracketed keys, while m_gameName and m_levelName keep the
        // StringManager lookups used in the social-post text.
        GameName.text = "["+gameName+"]";
        GameName.resetUIText();
        GameName.resetText();
        
        LevelName.text = "["+levelID+"]";
        LevelName.resetText();
        
        m_gameName = StringManager.Get(gameName);
        m_levelName = StringManager.Get(levelID);
        m_score = score;

        // The flags are cleared first so an earlier call's medal cannot leave sounds enabled: NONE
        // leaves all three false, SILVER or BRONZE sets swoosh and impact, and GOLD adds the horn.
        ShouldPlaySwoosh = false;
        ShouldPlayMedalImpact = false;
        ShouldPlayTaDahHorn = false;
        if (medal == GameBase.MedalLevel.NONE)
        {
            // The immediate Hide call is used only while LvlCompleteState is active; otherwise the
            // Was* variant is called with the same flag.
            if (LvlCompleteState.Instance.isActive)
                Utility.HideUIElementInChildren(MedalTex.gameObject, true, true);
            else
                Utility.WasHideUIElementInChildren(MedalTex.gameObject, true);
        }
        else
        {
            if (LvlCompleteState.Instance.isActive)
                Utility.HideUIElementInChildren(MedalTex.gameObject, false, true);
            else
                Utility.WasHideUIElementInChildren(MedalTex.gameObject, false);
            
            ShouldPlaySwoosh = true;
            ShouldPlayMedalImpact = true;

            if (medal == GameBase.MedalLevel.GOLD)
            {
                MedalTex.texture.setSpriteImage("GoldMedal.png");
                ShouldPlayTaDahHorn = true;
            }
            else if (medal == GameBase.MedalLevel.SILVER)
                MedalTex.texture.setSpriteImage("SilverMedal.png");
            else
                MedalTex.texture.setSpriteImage("BronzeMedal.png");
        }

        if (ShouldPlaySwoosh)
            AudioManager.LoadSFX(SwooshSFX);
        if (ShouldPlayMedalImpact)
            AudioManager.LoadSFX(MedalImpactSFX);
        if (ShouldPlayTaDahHorn)
            AudioManager.LoadSFX(TaDahHornSFX);
        // The splash starts at zero scale with a dimmed colour, and its liveUpdateTransform is
        // switched on so ScaleBounce_Medal can grow it later.
        SplatTex.GetComponent<UIElementGO>().liveUpdateTransform = true;
        SplatTex.texture.localScale = Vector3.zero;
        SplatTex.texture.color = new Color(0.65f, 0.65f, 0.65f, 1);
    }

    public override void Init() {
        // Until the score array is built, Init returns at once and does not reach base.Init
        // either.
        if(!Scores.arrayInited)
            return;
        // Rows beyond statKeys.Length are hidden and disabled. Each shown row gets its key text
        // and two end callbacks: RollUp is attached before MoveIn_NextScore, so a row starts
        // rolling its value before the next row starts moving in.
        for(int i=0; i < Scores.itemCount; ++i) {
            if(i < LvlCompleteState.statKeys.Length) {
                UILvlCompleteScore item = GetScore(i);
                UITextGO key = item.Key;
                
                key.text = LvlCompleteState.statKeys[i];
                key.resetText();
                item.ScoreAnchor.onEndCallback += item.RollUp;
                item.ScoreAnchor.onEndCallback += MoveIn_NextScore;
                Utility.WasHideUIElementInChildren(Scores.items[i].gameObject, false);
                Utility.WasDisableUIElementInChildren(Scores.items[i].gameObject, false);
            }
            else {
                Utility.WasHideUIElementInChildren(Scores.items[i].gameObject, true);
                Utility.WasDisableUIElementInChildren(Scores.items[i].gameObject, true);
            }
        }
        
        SetUpInfo();

        GameObject LvlSelectBtn = this.LevelSelectBtn.gameObject;
        // In special event mode the level-select button is hidden and disabled, and the retry and
        // exit buttons get event-specific label keys.
        if (GameBase.specialEventMode)
        {
            Utility.WasHideUIElementInChildren(LvlSelectBtn, true);
            Utility.WasDisableUIElementInChildren(LvlSelectBtn, true);
            RetryBtnTxt.text = "[Retry Event]";
            ExitBtnTxt.text = "[Exit Event]";
        }
        else
        {
            Utility.WasHideUIElementInChildren(LvlSelectBtn, false);
            Utility.WasDisableUIElementInChildren(LvlSelectBtn, false);
            RetryBtnTxt.text = "[Retry]";
            ExitBtnTxt.text = "[Exit]";
        }
        // The label texts were changed above, so both reset calls are needed for the new text to
        // be rebuilt.
        RetryBtnTxt.resetText();
        RetryBtnTxt.resetUIText();
        ExitBtnTxt.resetText();
        ExitBtnTxt.resetUIText();
        LevelNameAnchor.onEndCallback += Landing_LevelName;
        MedalAnchor.onEndCallback += Landing_Medal;

        // The effect is scaled against a 1024-wide screen (a 2048 width gives scale 2) and moved
        // by minus half the level name's height on its y axis.
        float EffectScale = UI.instance.Screen_width/1024f;
        LevelNameEffect.transform.localScale = new Vector3(EffectScale, EffectScale);
        float EffectHeight = -LevelName.GetComponent<UIElementGO>().Height/2f;
        LevelNameEffect.transform.Translate( new Vector3(0, EffectHeight, 0));

        AudioManager.LoadSFX(TitleSlamSFX);

        // Stop and Clear remove particles left from an earlier showing, so the sparkle starts only
        // when Landing_Medal plays it.
        SparkleEffect.Stop();
        SparkleEffect.Clear();

        base.Init();
    }

    protected override YieldInstruction DoAnimateOut()
    {
        SparkleEffect.Stop();
        SparkleEffect.Clear();
        return base.DoAnimateOut();
    }

    public void Landing_Medal(UIAnchor anchor)
    {
        // Nothing happens if the anchor's UIElementGO is disabled.
        if (!anchor.GetComponent<UIElementGO>().enabled)
            return;
        // The tween has duration 0.7 with an elastic ease-out and calls ScaleBounce_Medal each
        // step, then OnEndCallback_Medal. The medal's liveUpdateTransform is on for the tween and
        // turned off again in that end callback.
        Utility.AnimateGeneric(0.7f, Tweens.rpElasticEaseOut, delegate(float t) { ScaleBounce_Medal(t);}, delegate() { OnEndCallback_Medal();}, this);
        MedalTex.GetComponent<UIElementGO>().liveUpdateTransform = true;

        if (GameStateManager.Instance.isStateOnTop(LvlCompleteState.Instance))
        {
            SparkleEffect.Play();

            if (ShouldPlayMedalImpact)
                AudioManager.PlaySFX(MedalImpactSFX, false, 1, 1);
        }
    }

    private void OnEndCallback_Medal()
    {
        MedalTex.GetComponent<UIElementGO>().liveUpdateTransform = false;

        if (ShouldPlayTaDahHorn && GameStateManager.Instance.isStateOnTop(LvlCompleteState.Instance))
            AudioManager.PlaySFX(TaDahHornSFX, false, 1, 1);
    }

    public void ScaleBounce_Medal(float t)
    {
        // At t=0 the medal is at half size and at t=1 at full size. The splash uses t*2 clamped to
        // 0..1, so it already reaches full scale at t=0.5.
        MedalTex.transform.localScale = new Vector3(0.5f + 0.5f*t, 0.5f + 0.5f*t);

        SplatTex.texture.localScale = Vector3.one * Mathf.Clamp01(t * 2);
    }

    public void MoveIn_Medal()
    {
        // When there is no medal the swoosh flag is false, so the medal anchor is not animated at
        // all and its landing callback is not started from here.
        if (!ShouldPlaySwoosh)
            return;

        if (GameStateManager.Instance.isStateOnTop(LvlCompleteState.Instance))
            AudioManager.PlaySFX(SwooshSFX, false, 1, 1);

        MedalAnchor.animatePosition(0.7f, Easing.Linear.easeOut);
    }

    public void Landing_LevelName(UIAnchor anchor)
    {
        if (GameStateManager.Instance.isStateOnTop(LvlCompleteState.Instance))
        {
            LevelNameEffect.Play();
            AudioManager.PlaySFX(TitleSlamSFX, false, 1, 1);
        }
        MoveIn_Scores();
    }

    public void MoveIn_LevelName()
    {
        LevelNameAnchor.animatePosition(0.5f, Easing.Linear.easeOut);
    }

    int moveInScoreIndex = 0;
    public void MoveIn_Scores()
    {
        // Only the first row is started here. MoveIn_NextScore, attached to each row's anchor end,
        // moves the index forward and stops once the index reaches statKeys.Length.
        moveInScoreIndex = 0;
        GetScore(moveInScoreIndex).MoveIn();
    }

    public void MoveIn_NextScore(UIAnchor anchor)
    {
        moveInScoreIndex++;
        if (moveInScoreIndex < LvlCompleteState.statKeys.Length)
            GetScore(moveInScoreIndex).MoveIn();
    }

    public void MoveOut_Stuff()
    {
        // Snaps the level name, the medal and each shown score row straight to their Alternate
        // anchor positions, with no animation.
        LevelNameAnchor.transform.position = LevelNameAnchor.Alternate.GetPosition();
        MedalAnchor.transform.position = MedalAnchor.Alternate.GetPosition();
        for (int i = 0; i < Scores.itemCount; ++i)
        {
            if (i < LvlCompleteState.statKeys.Length)
            {
                UILvlCompleteScore score = GetScore(i);
                score.ScoreAnchor.transform.position = score.ScoreAnchor.Alternate.GetPosition();
            }
        }
    }

    public void Reset_ScoreValues()
    {
        for (int i = 0; i < Scores.itemCount; ++i)
        {
            if (i < LvlCompleteState.statKeys.Length)
            {
                UILvlCompleteScore score = GetScore(i);
                score.ResetValue();
            }
        }
    }
    
    public void FacebookLink(ITouchable sender)
    {
        // The post formats the localized "SN Score Post" string with the score and the "game:
        // level" names saved by SetUpInfo, so SetUpInfo must have run first.
        PluginManager.postToSN(PluginManager.eSNType.FACEBOOK, 
                               "Level Complete",
                               string.Format(StringManager.Get("SN Score Post"), m_score, m_gameName+": "+m_levelName),
                               "https://microsite.example/images/Game_Icon.png"
                               );
    }

    public void TwitterLink(ITouchable sender) {
        // Unlike FacebookLink, the Twitter post waits for a network check and shows a notification
        // popup instead of posting when that check fails.
        PluginManager.checkNetworkStatus(new System.Action(()=>{
            var msg = string.Format(StringManager.Get("SN Score Post"), m_score, m_gameName+": "+m_levelName);
            var name = "Level Complete";
            PluginManager.postToSN(PluginManager.eSNType.TWITTER, 
                               name,
                               msg,
                               "https://microsite.example/images/Game_Icon.png");
        }), new System.Action(()=>{
            PopupState.CreateAndPushNotification(" ", "[No Network]", false);
        }));
    }
}
