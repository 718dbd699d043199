/*
 * Fills the user account page with name, country, profile picture, rank and experience, and
 * handles its social and popup buttons. RefreshInfo does this work and runs from both Init and
 * DoAnimateIn. DoAnimateIn first zeroes targetXP and the bar, so the XP counter and bar animate up
 * from zero each time the page appears. targetXP remembers the last XP shown, so later refreshes
 * count up from it. The name of the downloaded profile picture is kept in a static field and
 * released from the remote texture cache on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIUserAccount : UISubscreen
{
    /// <summary>
    /// Static, so all instances share it; an empty value means no picture is held.
    /// </summary>
    private static string facebookPicName = string.Empty;
    protected override void OnDestroy()
    {
        // Frees the downloaded texture once and clears the name, so a second destroy does not
        // remove it again.
        if (facebookPicName != string.Empty)
        {
            RemoteTextureManager.Instance.Remove(facebookPicName);
            facebookPicName = string.Empty;
        }
        base.OnDestroy();
    }

    public UITextGO MessageToPost { get { return GetUIGOByName<UITextGO>("MessageToPost"); } }
    public UITextGO UserName { get { return GetUIGOByName<UITextGO>("UserName"); } }
    public UITextGO UserEmail { get { return GetUIGOByName<UITextGO>("UserEmail"); } }
    public UITextGO UserCountry { get { return GetUIGOByName<UITextGO>("UserCountry"); } }
    public UITextureGO UserProfilePic { get { return GetUIGOByName<UITextureGO>("UserProfilePic"); } }
    public UITextureGO XPInfo { get { return GetUIGOByName<UITextureGO>("XPInfo"); } }
    public UIProgressBarGO XPBar { get { return GetUIGOByName<UIProgressBarGO>("XPBar"); } }

    public UITextGO FBLabel { get { return GetUIGO<UITextGO>("UserAccountRoot/IconDock/FacebookLink/Label"); } }
    public UITextGO PanelTitle { get { return GetUIGO<UITextGO>("PanelTitle"); } }

    public UITextureGO RankPic { get { return GetUIGOByName<UITextureGO>("RankPic"); } }
    public UITextGO RankTxt { get { return GetUIGOByName<UITextGO>("Rank"); } }
    public UITextGO ExpTxt { get { return GetUIGOByName<UITextGO>("Experience"); } }

    private float targetXP;
    public override void Init()
    {
        RefreshInfo();
        // Darkens the XP info texture and tints the bar blue (166/255 green) before the base init
        // runs.
        XPInfo.texture.color = new Color(0.2F, 0.2F, 0.2F, 1);
        XPBar.progressBar.color = new Color(0, 166.0F / 255, 1, 1);
        base.Init();
    }

    public void RefreshInfo()
    {
        // Cancel if user already exited page
        if (!GameStateManager.Instance.isStateOnTop(UserPageState.Instance))
            return;

        if (PluginManager.myUserInfo != null)
        {
            setUserName(PluginManager.myUserInfo.name);
            setUserCountry(PluginManager.myUserInfo.countryName);
            // Only users with a Facebook id get a picture. Mobile devices ask the Graph API for
            // the normal size and other devices for the large one.
            if (PluginManager.myUserInfo.fbID != string.Empty)
            {
                string size = GameManager.GetDeviceUIIdentifier() == GameManager.deviceID.Mobile ? "?type=normal" : "?type=large";
                string url = @"https://graph.facebook.com/" + PluginManager.myUserInfo.fbID + @"/picture" + size;
                RemoteTextureManager.Instance.Request("facebookProfilePic", UserProfilePic.gameObject.layer, url, delegate(string name)
                {
                    // On a null name the picture is left unchanged and no name is recorded.
                    if (name == null)
                        return;

                    facebookPicName = name;
                    this.UserProfilePic.croppingEnabled = true;
                    this.UserProfilePic.setImage(name);
                });
            }
        }

        if (PluginManager.isLoggedInSN(PluginManager.eSNType.FACEBOOK))
            FBLabel.text = "[Post Label]";
        else
            FBLabel.text = "[Login]";

        FBLabel.resetUIText();
        FBLabel.resetText();

        // The rank title names both the image, with .png appended, and the bracketed text.
        RankPic.setImage(ScoreManager.Instance.GetRankTitle() + ".png");
        RankTxt.text = "[" + ScoreManager.Instance.GetRankTitle() + "]";
        RankTxt.resetText();

        float newXP = ScoreManager.Instance.GetXP();
        // Animates only when XP has changed since the last refresh. Zero is also let through, so a
        // fresh page still writes its 0 text after DoAnimateIn resets targetXP to 0.
        if (newXP != targetXP || newXP == 0)
        {
            float barTarget;
            string countUpTemplate;
            float nextXP = ScoreManager.Instance.GetNextXPThreshold();
            // With 250 XP and a next threshold of 1000, the text counts to "250/1000 XP" and the
            // bar aims at 0.25. A threshold of zero or less shows only the XP and fills the bar.
            if (nextXP > 0)
            {
                countUpTemplate = "{0}/" + nextXP + " XP";
                barTarget = newXP / nextXP;
            }
            else
            {
                countUpTemplate = "{0} XP";
                barTarget = 1;
            }
            // Counts from the previously shown XP to the new value over a duration of 5 with an
            // exponential ease-out, formatted as whole numbers by F0.
            Utility.CountUpText(ExpTxt, countUpTemplate, this, new Utility.CountUpParams(targetXP, newXP, 5, "F0", Easing.Exponential.easeOut));

            // The bar interpolates from its current fill to barTarget with the same duration and
            // easing as the text.
            float oldBarFill = XPBar.fillValue;
            XPBar.fillSpeed = 0;
            Utility.AnimateGeneric(5, Easing.Exponential.easeOut, delegate(float x)
                {
                    XPBar.fillValue = oldBarFill + (barTarget - oldBarFill) * x;
                }, null, this);
            targetXP = newXP;
        }

        // Repositions the experience label through its anchor after its text changes.
        ExpTxt.GetComponent<UIAnchor>().SetPosition();
    }

    public void setUserName(string msg)
    {
        UserName.text = msg;
        UserName.resetText();
        Utility.UpdateTransformInChildren(gameObject, true);
    }
    public void setUserEmail(string msg) 
    {
        UserEmail.text = msg;
        UserEmail.resetText();
        Utility.UpdateTransformInChildren(gameObject, true);
    }
    public void setUserCountry(string msg)
    {
        UserCountry.text = msg;
        UserCountry.resetText();
        Utility.UpdateTransformInChildren(gameObject, true);
    }
    public void setMessageToPost(string msg)
    {
        MessageToPost.text = msg;
        MessageToPost.resetText();
    }

    
    #region Handler
    public void FacebookLink(ITouchable sender)
    {
        // The first callback runs when the network check succeeds; the second shows a no-network
        // notice.
        PluginManager.checkNetworkStatus(delegate
        {
            if (PluginManager.isLoggedInSN(PluginManager.eSNType.FACEBOOK))
            {
                PluginManager.postToSN(PluginManager.eSNType.FACEBOOK, "User Account", StringManager.Get("post to facebook msg"), "https://cdn.game.example/images/Game_Icon.png");
            }
            else
            {
                // if user have not logged in and click on link button here
                PluginManager.loginSN(PluginManager.eSNType.FACEBOOK, null);
            }
        }, delegate
        {
            PopupState.CreateAndPushNotification(" ", "[No Network]");
        });
    }

    public void TwitterLink(ITouchable sender)
    {
        PluginManager.checkNetworkStatus(delegate
        {
            string tweetMessage = StringManager.Get("post to facebook msg");
            PluginManager.postToSN(PluginManager.eSNType.TWITTER, "User Account", tweetMessage, "https://cdn.game.example/images/Game_Icon.png");
        }, delegate
        {
            PopupState.CreateAndPushNotification(" ", "[No Network]");
        });
    }

    public void ItunesLink(ITouchable sender)
    {
        PluginManager.showMediaPicker();
    }

    public void MoreGamesLink(ITouchable sender)
    {
        // Wait until Done before creating the Cross Product Popup
        if (PopupState.Instance.PopupScreen.IsInited)
            UserPageState.Instance.ShowMoreGamesPopup(PopupState.Instance.PopupScreen);
        else
            PopupState.Instance.onInitDone += UserPageState.Instance.ShowMoreGamesPopup;

        PluginManager.logEvent("MoreGames clicked");
    }

    public void OpenLeaderboard(ITouchable sender)
    {
        // The leaderboard needs a Facebook login; without one, a reminder is shown instead.
        if (PluginManager.isLoggedInSN(PluginManager.eSNType.FACEBOOK))
            LeaderboardState.PushMe(sender);
        else
            UserPageState.ShowLoginReminder();
    }

    /// <summary>
    /// Opens the exp info popup.
    /// </summary>
    /// <param name="sender">Sender.</param>
    public void ExpInfo(ITouchable sender)
    {
        // If the popup screen is not ready, the handler is subscribed to run when the screen
        // finishes initializing.
        if (PopupState.Instance.PopupScreen.IsInited)
            UserPageState.Instance.ShowExpInfoPopup(PopupState.Instance.PopupScreen);
        else
            PopupState.Instance.onInitDone += UserPageState.Instance.ShowExpInfoPopup;
    }
    #endregion Handler

    #region override
    protected override YieldInstruction DoAnimateIn()
    {
        targetXP = 0;
        XPBar.fillValue = 0;
        RefreshInfo();

        return StartCoroutine(FadeIn());
    }

    #endregion override
}
