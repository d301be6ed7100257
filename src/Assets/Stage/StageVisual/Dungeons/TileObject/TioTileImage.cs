using System.Collections;
using UnityEngine;

/// <summary>
/// The picture of a dungeon map tile (one of the tileset's TilePrefabs): fades its sprites in when the tile is seen
/// and out when the map is put away.
/// </summary>
public class TioTileImage : MonoBehaviour
{
    public float FadeTime = 0.5f;

    private Coroutine mFade;

    public void FadeIn()
    {
        StartFade(1f);
    }

    public void FadeOut()
    {
        StartFade(0f);
    }

    private void StartFade(float alpha)
    {
        if (!gameObject.activeInHierarchy)
        {
            SetAlpha(alpha);
            return;
        }
        if (mFade != null)
            StopCoroutine(mFade);
        mFade = StartCoroutine(_fade(alpha));
    }

    private IEnumerator _fade(float alpha)
    {
        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
        float start = renderers.Length > 0 ? renderers[0].color.a : alpha;
        for (float t = 0f; t < FadeTime; t += Time.deltaTime)
        {
            SetAlpha(Mathf.Lerp(start, alpha, t / FadeTime));
            yield return null;
        }
        SetAlpha(alpha);
        mFade = null;
    }

    private void SetAlpha(float alpha)
    {
        foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
        {
            Color c = sr.color;
            c.a = alpha;
            sr.color = c;
        }
    }
}
