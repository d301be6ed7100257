/*
 * Plays the intro story as a series of text pages over a fading background. A coroutine starts the
 * music and shows the first page, and then each key press or left click moves to the next page
 * through a chain of fades. A request is ignored while a page transition runs, while the intro
 * loading flow is active, or while the page container is not fully opaque. After the last page,
 * and only if a finished callback was set, the loader fades out and the background fades away. The
 * callback runs once the loading screen is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;

public class StoryTextAnimation : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI ScrollingText;
    [SerializeField]
    private Image BG;
    [SerializeField]
    private CanvasGroup ContainerAlpha;
    [SerializeField]
    private CanvasGroup ContinueText;
    /// <summary>
    /// Holds the page texts, with two pages in the chosen language; CurTextIndex is the next page
    /// to show.
    /// </summary>
    private string[] Text;
    public delegate void FinishedFunc();
    private int CurTextIndex = 0;
    private FinishedFunc Callback;
    /// <summary>
    /// This is read only after the one-second wait in _startAnim, so setting it any time before
    /// then swaps in the alternate pages.
    /// </summary>
    public bool SkippingPrologue = false;
    /// <summary>
    /// True while _goToNextText runs; it blocks ShowNextText, so presses during a transition are
    /// dropped.
    /// </summary>
    private bool doingAnim = false;

    void Start()
    {
        ContinueText.alpha = 0.0f;
        ScrollingText.SetText("");
        // The background starts fully transparent at a 0.2 grey, and _startAnim raises its alpha
        // later.
        BG.color = new Color(.2f, .2f, .2f, 0.0f);

        // Each page picks the Chinese or English text according to LanguageManager at start.
        Text = new string[] { 
            LanguageManager.Instance.HasChineseCharacters() ? "很久很久以前，众神曾与人类一起生活在盖拉姆的中心。然而，一场前所未有的浩劫使这个世界陷入了黑暗。人类的历史和众神一起被遗忘在了时间的洪流中。没了众神的庇护，重建社会的人类只好独自与来自虚空的强大黑暗之神进行斗争。\n\n每隔几十年，世上就会出现一场被称为天罚的浩劫，会有一条巨龙给这片土地带来死亡和疾病。那些被巨龙施放的厄运困住的人们会被剥夺肉体和灵魂，逐渐变成可怕的行尸走肉，人们说这是得了枯萎病。" : "In an era all but forgotten, the Gods once lived alongside humanity in the heart of Caelum. However, an unknown cataclysmic event plunged the world into a dark age. History was lost to time, and so too were the Gods. In their absence, a rebuilding humanity was left to contend with the emergence of a great being of darkness from the Void.\n\nEvery few decades, in an event called the Scourge, the dragon's arrival would bring death and disease to the land. Those afflicted by the dragon's blight would lose their minds and bodies as they slowly became abominations of flesh, and outcasts to society known as the Blighted.",
            LanguageManager.Instance.HasChineseCharacters() ? "尽管先锋骑士团和王国最强大的英雄们付出了数百年的努力，却没有人能战胜那条巨龙。\n\n人类已经开始习惯天罚所带来的厄运并与之共存了。尽管如此，世上还是会出现短暂的繁荣。就在天罚之期即将到来的消息在民众之间广为流传的时候，你和同伴来到了离安迪隆城不远的一个地下墓穴里。这一趟就是简单的去那里接一批走私物资，至少你的雇主是这么承诺的……" : "Despite centuries of effort from the Vanguard Order and the realm's greatest heroes, no lasting victory against the dragon could be achieved. Humanity has now come to accept the inevitability of the Scourge as part of life. Enduring, or in some cases thriving despite it.\n\nAs word of the coming Scourge spreads among the people, you and your companions arrive at a catacomb not far from the city of Andilon. A simple pickup of smuggled goods, or so your employer promised…"};

        StartCoroutine(_startAnim());
    }

    private IEnumerator _startAnim()
    {
        FModSounds.Instance.StopMusic();

        yield return new WaitForSeconds(1f);
        if (SkippingPrologue)
        {
            // The first page is unchanged, but the English second page is different.
            Text = new string[]
            {
                LanguageManager.Instance.HasChineseCharacters() ? "很久很久以前，众神曾与人类一起生活在盖拉姆的中心。然而，一场前所未有的浩劫使这个世界陷入了黑暗。人类的历史和众神一起被遗忘在了时间的洪流中。没了众神的庇护，重建社会的人类只好独自与来自虚空的强大黑暗之神进行斗争。\n\n每隔几十年，世上就会出现一场被称为天罚的浩劫，会有一条巨龙给这片土地带来死亡和疾病。那些被巨龙施放的厄运困住的人们会被剥夺肉体和灵魂，逐渐变成可怕的行尸走肉，人们说这是得了枯萎病。" :
                "In an era all but forgotten, the Gods once lived alongside humanity in the heart of Caelum. However, an unknown cataclysmic event plunged the world into a dark age. History was lost to time, and so too were the Gods. In their absence, a rebuilding humanity was left to contend with the emergence of a great being of darkness from the Void.\n\nEvery few decades, in an event called the Scourge, the dragon's arrival would bring death and disease to the land. Those afflicted by the dragon's blight would lose their minds and bodies as they slowly became abominations of flesh, and outcasts to society known as the Blighted.",
                
                LanguageManager.Instance.HasChineseCharacters() ? "尽管先锋骑士团和王国最强大的英雄们付出了数百年的努力，却没有人能战胜那条巨龙。\n\n人类已经开始习惯天罚所带来的厄运并与之共存了。尽管如此，世上还是会出现短暂的繁荣。就在天罚之期即将到来的消息在民众之间广为流传的时候，你和同伴来到了离安迪隆城不远的一个地下墓穴里。这一趟就是简单的去那里接一批走私物资，至少你的雇主是这么承诺的……"  :
                "Despite centuries of effort from the Vanguard Order and the realm's greatest heroes, no lasting victory against the dragon could be achieved.Humanity has now come to accept the inevitability of the Scourge as part of life. Enduring, or in some cases thriving despite it.\n\nBetrayed and left for dead by those you once trusted, the remnants of your company were able to regroup and rebuild in the city of Andilon, assisting the local forces in their time of need.With your coffers filled and the worst of the Scourge behind you, thoughts of vengeance are once again at the forefront of your collective minds."
            };
        }
        
        FModSounds.Instance.PlayMusic(FModEvents.CampingTheme);

        // Shows the first page. This only works if ContainerAlpha is already 1, because
        // ShowNextText checks that.
        ShowNextText();

        var colorT = new TinyTween.ColorTween();
        // The background alpha rises from 0 to 0.2 over 6 seconds, running at the same time as the
        // first page's fades.
        colorT.Start(new Color(.2f, .2f, .2f, 0.0f), new Color(.2f, .2f, .2f, 0.2f), 6.0f, TinyTween.ScaleFuncs.Linear);
        while (colorT.State == TinyTween.TweenState.Running)
        {
            colorT.Update(Time.deltaTime);

            BG.color = colorT.CurrentValue;

            yield return null;
        }
    }

    /// <summary>
    /// Without a callback, the sequence stops on the last page and never exits.
    /// </summary>
    public void SetFinishedCallback(FinishedFunc callback)
    {
        Callback = callback;
    }

    private IEnumerator _exit()
    {
        var colorT = new TinyTween.ColorTween();
        // The fade starts from the current alpha, so leaving during the 6-second fade-in does not
        // jump to 0.2 first.
        colorT.Start(new Color(.2f, .2f, .2f, BG.color.a), new Color(.2f, .2f, .2f, 0.0f), 3.0f, TinyTween.ScaleFuncs.Linear);
        while (colorT.State == TinyTween.TweenState.Running)
        {
            colorT.Update(Time.deltaTime);

            BG.color = colorT.CurrentValue;

            yield return null;
        }

        // The loading screen calls _ReadyToLeave, which invokes Callback; the music stops right
        // after the request.
        GlobalPrefabs.Instance.ShowLoadingScreen(_ReadyToLeave);
        FModSounds.Instance.StopMusic();
    }

    private void _ReadyToLeave()
    {
        Callback();
    }

    public void ShowNextText()
    {
        // All three gates must pass: no intro loading flow, the page fully shown, and no
        // transition running.
        if (!Loader.Instance.DoingIntroLoadingFlow && ContainerAlpha.alpha == 1.0f && !doingAnim)
        {
            if (CurTextIndex >= Text.Length)
            {
                if (Callback != null)
                {
                    // DoingIntroLoadingFlow is set inside the fade-out callback, so presses after
                    // the fade-out fail the first gate.
                    Loader.Instance.FadeOut(() =>
                    {
                        StartCoroutine(_exit());

                        Loader.Instance.DoingIntroLoadingFlow = true;
                    });
                }
            }
            else
            {
                StartCoroutine(_goToNextText());
            }
        }
    }

    /// <summary>
    /// Moves forward one page in this order: the continue prompt fades out in 0.3 s, the page fades
    /// out in 2 s, the text is swapped and the index bumped, the page fades in over 2 s, there is a
    /// 1 s wait, and the prompt fades in over 0.5 s. That is about 5.8 s in all.
    /// </summary>
    private IEnumerator _goToNextText()
    {
        doingAnim = true;

        var floatT = new TinyTween.FloatTween();
        floatT.Start(ContinueText.alpha, 0.0f, 0.3f, TinyTween.ScaleFuncs.Linear);
        while (floatT.State == TinyTween.TweenState.Running)
        {
            floatT.Update(Time.deltaTime);

            ContinueText.alpha = floatT.CurrentValue;

            yield return null;
        }

        floatT = new TinyTween.FloatTween();
        floatT.Start(1f, 0.0f, 2.0f, TinyTween.ScaleFuncs.Linear);
        while (floatT.State == TinyTween.TweenState.Running)
        {
            floatT.Update(Time.deltaTime);

            ContainerAlpha.alpha = floatT.CurrentValue;

            yield return null;
        }

        // The index is bumped midway through the transition, but ShowNextText can only act on it
        // after doingAnim clears.
        ScrollingText.SetText(Text[CurTextIndex++]);

        floatT = new TinyTween.FloatTween();
        floatT.Start(0f, 1.0f, 2.0f, TinyTween.ScaleFuncs.Linear);
        while (floatT.State == TinyTween.TweenState.Running)
        {
            floatT.Update(Time.deltaTime);

            ContainerAlpha.alpha = floatT.CurrentValue;

            yield return null;
        }

        yield return new WaitForSeconds(1.0f);

        floatT = new TinyTween.FloatTween();
        floatT.Start(0f, 1.0f, 0.5f, TinyTween.ScaleFuncs.Linear);
        while (floatT.State == TinyTween.TweenState.Running)
        {
            floatT.Update(Time.deltaTime);

            ContinueText.alpha = floatT.CurrentValue;

            yield return null;
        }

        doingAnim = false;
    }

    private void Update()
    {
        // Any key or left click counts as a request to continue, and ShowNextText decides whether
        // to act on it.
        if (Keyboard.current.anyKey.wasPressedThisFrame|| Mouse.current.leftButton.wasPressedThisFrame)
        {
            ShowNextText();
        }
    }
}
