/*
 * Plays a full-screen overlay while in-game days are simulated. The background fades in, then the
 * dial and text fade in, and the dial spins while a second coroutine simulates one day per step
 * and refreshes the date and day count. Afterwards everything fades out and the object destroys
 * itself. Both coroutines read the AbortSim flag, set by the world force-stop event, which cuts
 * the spin and the day loop short. It can also bring up the loading screen before fading out.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using TinyTween;
using UnityEngine;
using UnityEngine.UI;

public class DaysPassAnim : InputHandlerBase
{
    [SerializeField]
    Image Fader;
    [SerializeField]
    TextMeshProUGUI DaysText = null, DateText = null;
    [SerializeField]
    CanvasGroup Group = null, DialGroup = null, TextGroup = null;
    [SerializeField]
    RectTransform AnimContainer;

    /// <summary>
    /// Total seconds for the dial spin; the day loop divides this same value across the days so
    /// both take about as long.
    /// </summary>
    float spinTime = 1.25f;
    public bool FadeOutToLoadingScreen;
    bool AbortSim;

    public override void OnEnable()
    {
        base.OnEnable();
        // Sets the base class's solo-focus flag for as long as the overlay plays.
        HasSoloFocus = true;
        DialGroup.alpha = 0;
        TextGroup.alpha = 0;
        DialGroup.gameObject.SetActive(false);
        TextGroup.gameObject.SetActive(false);
        // Paired with the removal in OnDisable so the handler is not left subscribed after the
        // overlay goes away.
        EventManager.Instance.OnForceWorldSimStopped += Instance_OnForceWorldSimStopped;
    }
    protected override void OnDisable()
    {
        EventManager.Instance.OnForceWorldSimStopped -= Instance_OnForceWorldSimStopped;
        base.OnDisable();
    }

    private void Instance_OnForceWorldSimStopped()
    {
        AbortSim = true;
    }

    public void ShowAnimAndSimDays(int numDays)
    {
        StartCoroutine(_showAnim(numDays));
    }
    IEnumerator updateText(int days)
    {
        // Each day is simulated before its text update and wait, so the shown date always reflects
        // the finished day. With 0 days the loop never runs.
        for (int day = 0; day < days; day++)
        {
            RealmSimManager.Instance.SimulateDay();
            // The per-day wait splits the spin time evenly: 5 days gives 0.25 s each, adding up to
            // the 1.25 s spin.
            float time = (spinTime / days);
            DateText.SetText(WorldInfo.Instance.GetDateStringSimple());
            DaysText.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_DayX", WorldInfo.Instance.TotalDaysPlayed.ToString(), true, 0, true, false, null, null));
            yield return new WaitForSeconds(time);
            // The abort check comes after the wait, so the day already simulated is kept.
            if (AbortSim)
                break;
        }
    }
	private IEnumerator _showAnim(int days)
	{
        // The text is set before anything fades in so the starting date is already correct when it
        // becomes visible.
        DateText.SetText(WorldInfo.Instance.GetDateStringSimple());
        DaysText.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_DayX", WorldInfo.Instance.TotalDaysPlayed.ToString(), true, 0, true, false, null, null));
		// fake coroutine that will slowly play anim for each day passed
		//Fade in bg               
		var tween = new FloatTween();
		tween.Start(0, 1, 0.3f, ScaleFuncs.Linear);
		while (tween.State == TinyTween.TweenState.Running)
		{
			tween.Update(Time.deltaTime);
			Group.alpha = tween.CurrentValue;
			yield return null;
		}
		tween = new FloatTween();
		tween.Start(0, 1, 0.2f, ScaleFuncs.Linear);
		DialGroup.gameObject.SetActive(true);
		TextGroup.gameObject.SetActive(true);
		while (tween.State == TinyTween.TweenState.Running)
		{
			tween.Update(Time.deltaTime);
			TextGroup.alpha = tween.CurrentValue;
			DialGroup.alpha = tween.CurrentValue;
			yield return null;
		}
		yield return new WaitForSeconds(0.25f);

		// Spin and update text
		Coroutine simRoutine = StartCoroutine(updateText(days));
		// The dial turns 120 degrees per day; 3 days spins 360 degrees over spinTime with sine
		// easing.
		float change = 120 * days;
		float OrigEuler = AnimContainer.eulerAngles.z;
		tween = new FloatTween();
		tween.Start(OrigEuler, OrigEuler + change, spinTime, ScaleFuncs.SineEaseInOut);
		while (tween.State == TinyTween.TweenState.Running)
		{
			tween.Update(Time.deltaTime);
			AnimContainer.rotation = Quaternion.Euler(0, 0, tween.CurrentValue);
            yield return null;
            if(AbortSim)
            {
                // On abort the dial snaps to the tween's end angle, so it stops where a full spin
                // would have ended.
                AnimContainer.rotation = Quaternion.Euler(0, 0, tween.EndValue);
                break;
            }
		}
        // Also waits for the day-simulation coroutine, so fading never starts while days are still
        // being simulated.
        yield return simRoutine;
        yield return new WaitForSeconds(0.3f);

        if(FadeOutToLoadingScreen)
        {
            // The loading screen is requested before the fade-out begins.
            GlobalPrefabs.Instance.ShowLoadingScreen();
        }

        tween = new FloatTween();
        tween.Start(1, 0, 0.35f, ScaleFuncs.Linear);
        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            DialGroup.alpha = tween.CurrentValue;
            TextGroup.alpha = tween.CurrentValue;
            yield return null;
        }
        DialGroup.gameObject.SetActive(false);
        TextGroup.gameObject.SetActive(false);

        tween = new FloatTween();
        tween.Start(1, 0, 0.35f, ScaleFuncs.Linear);
        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            Group.alpha = tween.CurrentValue;
            yield return null;
        }
        // The overlay is single-use: it destroys itself after the last fade.
        Destroy(gameObject);
    }
    
}
