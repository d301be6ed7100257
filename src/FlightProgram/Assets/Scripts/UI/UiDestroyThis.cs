/*
 * Destroys its GameObject after a timer: directly once DestroyTime elapses, or, with FadeOut set,
 * by lowering a CanvasGroup's alpha linearly to zero over FadeOutTime, starting after
 * FadeOutDelay.
 */
using UnityEngine;

public class UiDestroyThis : MonoBehaviour
{
	public float DestroyTime = 1f;

	public float FadeOutTime = 0.5f;

	public float FadeOutDelay = 0.5f;

	public bool FadeOut;

	private float mTimer;

	private float mCurFadeTimer;

	private CanvasGroup group;

	public bool IsFadingOut { get; set; }

	public void Start()
	{
		group = GetComponent<CanvasGroup>();
		mCurFadeTimer = FadeOutTime;
		IsFadingOut = false;
	}

	private void Update()
	{
		mTimer += Time.deltaTime;
		if (FadeOut)
		{
			if (mTimer >= FadeOutDelay)
			{
				IsFadingOut = true;
				// With FadeOutTime 0.5 and 0.25 seconds left, alpha is 0.5.
				group.alpha = mCurFadeTimer / FadeOutTime;
				mCurFadeTimer -= Time.deltaTime;
				if (mCurFadeTimer <= 0f)
				{
					Object.Destroy(base.gameObject);
				}
			}
		}
		else if (mTimer >= DestroyTime)
		{
			Object.Destroy(base.gameObject);
		}
	}
}
