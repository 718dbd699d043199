/*
 * Shows the current RSS news item as a page on the GameStateManager stack. The singleton component
 * sits on an object under the state manager. The page and its widgets are found by name on first
 * use and cached. On resume it fills the title and body from RSSNewsFeed.m_RSS, checks the network
 * before fetching the item's texture, and fades the page in; Update then polls each frame until
 * that texture exists and sizes the image and its border. On suspend it swaps the image, drops the
 * feed's texture and hides the page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewsFeedState : GameState
{
    #region Singleton

    private static NewsFeedState _instance = null;

    /// <summary>
    /// On first access it reuses a scene object named NewsFeedState or creates one, adds this
    /// component to it and parents it under the state manager.
    /// </summary>
    public static NewsFeedState Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject obj = GameObject.Find("NewsFeedState");
                if (obj == null)
                {
                    obj = new GameObject("NewsFeedState");
                }
                _instance = obj.AddComponent<NewsFeedState>();

                obj.transform.parent = GameStateManager.Instance.transform;
            }

            return _instance;
        }
    }

    #endregion

    private GameObject _NewsFeedPage;
    /// <summary>
    /// Found by name once and then cached; if the page is not in the scene the result stays null
    /// and the search runs again on the next access.
    /// </summary>
    public GameObject NewsFeedPage
    {
        get
        {
            if (_NewsFeedPage == null)
            {
                string objStr = "NewsFeedPage";
                _NewsFeedPage = GameObject.Find(objStr);
            }
            return _NewsFeedPage;
        }
    }

    private UITextGO _NewsFeedTitle;
    /// <summary>
    /// The title, text and image widgets below are children of NewsFeedPage, found by name and
    /// cached after the first hit, so they depend on the page being present.
    /// </summary>
    public UITextGO NewsFeedTitle
    {
        get
        {
            if (_NewsFeedTitle == null)
            {
                string objStr = "NewsFeedTitle";
                GameObject obj = NewsFeedPage.FindChildByName(objStr);
                _NewsFeedTitle = obj.GetComponent<UITextGO>();
            }
            return _NewsFeedTitle;
        }
    }

    private UITextGO _NewsFeedText;
    protected UITextGO NewsFeedText
    {
        get
        {
            if (_NewsFeedText == null)
            {
                string objStr = "NewsFeedText";
                GameObject obj = NewsFeedPage.FindChildByName(objStr);
                _NewsFeedText = obj.GetComponent<UITextGO>();
            }
            return _NewsFeedText;
        }
    }

    private UITextureGO _NewsFeedImage;
    protected UITextureGO NewsFeedImage
    {
        get
        {
            if (_NewsFeedImage == null)
            {
                string objStr = "NewsFeedImage";
                GameObject obj = NewsFeedPage.FindChildByName(objStr);
                _NewsFeedImage = obj.GetComponent<UITextureGO>();
            }
            return _NewsFeedImage;
        }
    }

    UITextureGO newsFeedImageBdr;
    /// <summary>
    /// The border is the UITextureGO on the parent of the image's texture, so it can be found only
    /// once NewsFeedImage exists.
    /// </summary>
    protected UITextureGO NewsFeedImageBdr
    {
        get
        {
            if (newsFeedImageBdr == null && NewsFeedImage != null)
            {
                newsFeedImageBdr = NewsFeedImage.texture.parent.GetComponent<UITextureGO>();
            }
            return newsFeedImageBdr;
        }
    }

    /// <summary>
    /// Set once a downloaded image has been sized. OnAdd clears it, and while it is false Update
    /// keeps the border hidden.
    /// </summary>
    bool imageLoaded = false;
    /// <summary>
    /// Border size captured on the first layout and kept as the upper bound for the image; -1 means
    /// not yet captured.
    /// </summary>
    float maxBorderWidth = -1, maxBorderHeight = -1;

    /// <summary>
    /// Runs every frame: hides the page whenever another state is on top, otherwise polls the feed
    /// until its texture is ready.
    /// </summary>
    void Update()
    {
        if (!GameStateManager.Instance.isStateOnTop(this))
        {
            NewsFeedPage.HideUIElementInChildren(true);
            return;
        }
        
        if (NewsFeedImage != null && RSSNewsFeed.m_RSS != null && RSSNewsFeed.m_RSS.HasTexture())
        {
            // The image is rebuilt only when it has no texture or its texture is hidden, so an
            // image that is already sized is not redone every frame.
            if (NewsFeedImage.texture == null || NewsFeedImage.texture.hidden)
            {
                // load the fallback image temporarily until the main 
                // image can be downloaded from the internet.
                NewsFeedImage.setImage("alphaBox.png");

                // GetImageName may return null; in that case only the fallback image is shown and
                // nothing is sized.
                string img = RSSNewsFeed.m_RSS.GetImageName();
                if (img != null)
                {
                    NewsFeedImage.setImage(img);
                    // On the first pass the border's current size is recorded as the maximum that
                    // later images are bound to.
                    if (maxBorderWidth < 0)
                    {
                        maxBorderWidth = NewsFeedImageBdr.texture.width;
                    }
                    if (maxBorderHeight < 0)
                    {
                        maxBorderHeight = NewsFeedImageBdr.texture.height;
                    }

                    // An image smaller than the border on an axis is scaled up with its aspect
                    // ratio kept. Example: border 200x100 and image 100x80: the width pass gives
                    // 200 by 80*200/100 = 160, and the height check then leaves it, since 160 is
                    // not below 100. The result is then bound to 95% of the captured maximum.
                    float thresholdH = NewsFeedImageBdr.texture.width;
                    float thresholdV = NewsFeedImageBdr.texture.height;

                    if (NewsFeedImage.texture.width < thresholdH)
                        NewsFeedImage.texture.setSize(thresholdH,
                                                       NewsFeedImage.texture.height * thresholdH / NewsFeedImage.texture.width);
                    if (NewsFeedImage.texture.height < thresholdV)
                        NewsFeedImage.texture.setSize(NewsFeedImage.texture.width * thresholdV / NewsFeedImage.texture.height,
                                                       thresholdV);
                    NewsFeedImage.bound(maxBorderWidth * 0.95f, maxBorderHeight * 0.95f);

                    NewsFeedImage.texture.refreshPosition();

                    // The padding scales with screen height at 10 units per 320, so a 640-high
                    // screen gives 20, and the border is that much larger than the image in each
                    // dimension.
                    float borderPadding = UI.instance.Screen_height / 320 * 10;

                    NewsFeedImageBdr.texture.setSize(NewsFeedImage.texture.width + borderPadding, NewsFeedImage.texture.height + borderPadding);
                    NewsFeedImageBdr.texture.refreshPosition();

                    NewsFeedImageBdr.gameObject.HideUIElementInChildren(false);
                    imageLoaded = true;
                }
            }
        }

        // Rechecked every frame, so the border stays hidden for as long as no image has been
        // placed.
        if (!imageLoaded && !NewsFeedImageBdr.texture.hidden)
        {
            NewsFeedImageBdr.gameObject.HideUIElementInChildren(true);
        }
    }

    #region GameState
    public override YieldInstruction OnAdd()
    {
        // Reset so the border stays hidden until a new image has been sized for this visit.
        imageLoaded = false;
        return null;
    }

    public override YieldInstruction OnRemove()
    {
        return null;
    }

    public override YieldInstruction OnSuspend()
    {
        return StartCoroutine(CoOnSuspend());
    }

    /// <summary>
    /// Disables and hides the page. If a feed exists, the image is switched to the shade texture
    /// and the feed's texture is cleared, so the next resume fetches it again.
    /// </summary>
    IEnumerator CoOnSuspend()
    {
        NewsFeedPage.DisableUIElementInChildren(true, true);
        if (RSSNewsFeed.m_RSS != null)
        {
            if (NewsFeedImage != null)
            {
                NewsFeedImage.setImage("fullscreenShade.png");
            }

            RSSNewsFeed.m_RSS.ClearTexture();
        }

        NewsFeedPage.HideUIElementInChildren(true, true);

        yield break;
    }

    public override YieldInstruction OnResume()
    {
        return StartCoroutine(CoOnResume());
    }

    IEnumerator CoOnResume()
    {
        NewsFeedPage.HideUIElementInChildren(false, true);
        NewsFeedPage.DisableUIElementInChildren(false, true);

        // hide alert first. We don't know yet if there is a problem.
        Utility.HideUIElementInChildren(NewsFeedPage.FindChildByName("NoNetwork"), true);

        if (RSSNewsFeed.m_RSS != null)
        {
            // Only the success callback fetches the texture, which Update then picks up. Each
            // callback also sets the no-network alert to match the result.
            PluginManager.checkNetworkStatus(() =>
            {
                RSSNewsFeed.m_RSS.FetchTexture();

                // hide the problem alert, as network is now ok.
                Utility.HideUIElementInChildren(NewsFeedPage.FindChildByName("NoNetwork"), true);
            },
            () =>
            {
                // show the problem alert, as network is not ok.
                Utility.HideUIElementInChildren(NewsFeedPage.FindChildByName("NoNetwork"), false);
            });

            // The body and the title are each set and laid out again through their anchors, and
            // each is skipped when its widget is missing.
            if (NewsFeedText != null)
            {    
                NewsFeedText.text = RSSNewsFeed.m_RSS.GetBody();
                NewsFeedText.resetUIText();
                NewsFeedText.resetText();
                NewsFeedText.GetComponent<UIAnchor>().SetPosition();
            }

            if (NewsFeedTitle != null)
            {
                NewsFeedTitle.text = RSSNewsFeed.m_RSS.GetTitle();
                NewsFeedTitle.resetUIText();
                NewsFeedTitle.resetText();
                NewsFeedTitle.GetComponent<UIAnchor>().SetPosition();
            }
        }

        // The page fades in over 0.7 seconds and the coroutine waits for the fade. On the
        // Performance quality setting the fade is near instant and there is no wait.
        if (GameManager.GetGameQualitySetting() != GameManager.GameQualitySetting.Performance)
        {
            NewsFeedPage.FadeUIInChildren(true, 0.7f);
            yield return new WaitForSeconds(0.7f);
        }
        else
        {
            NewsFeedPage.FadeUIInChildren(true, 0.01f);
        }
    }
    #endregion


    /// <summary>
    /// Button callback; the sender is not used.
    /// </summary>
    public static void PushMe(ITouchable sender)
    {
        GameStateManager.Instance.pushState(Instance);
    }

    /// <summary>
    /// Pops one state only when getState(0) returns this state, so a call at any other time does
    /// nothing. After the pop, the main menu's news feed toggles its page.
    /// </summary>
    public static void PopMe(ITouchable sender)
    {
        NewsFeedState n = Instance;
        GameStateManager sm = GameStateManager.Instance;
        if (sm.getState(0) == n)
        {
            sm.popState(1);
            MainMenuState.Instance.NewsFeed.TogglePage();
        }
    }
}
