using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Recolors a sprite or UI image by writing palette colors into a 256x1 lookup texture bound as the
/// material's _SwapTex, indexed by the red byte of each marked pixel.
/// </summary>
public class ColorSwapper
{
    private List<int> RedColorValues = new List<int>();

    private Texture2D mColorSwapTex;
    private int mNumPalettes;
    private int mColorsInPalette;
    public int NumPalettes => mNumPalettes;

    /// <summary>
    /// Debug: RedColorValues is used to debug WHICH pixels in a spritesheet have been turned red.
    /// </summary>
    /// <param name="image"></param>
    /// <param name="basePaletteLoc">the loc of sheet we're swapping FROM</param>
    /// <param name="paletteAlts">the loc of sheet we're swapping TO</param>
    public ColorSwapper(Image image, Texture2D basePaletteLoc, Texture2D paletteAlts)
    {
        mUiImage = image;
        // mUiImage must already be set here, because mSpriteRenderer is still null and
        // InitColorSwapTex binds the texture to the image's material.
        InitColorSwapTex();

        mSpriteColors = basePaletteLoc.GetPixels();
        mSpriteColorsAlt = paletteAlts.GetPixels();
        // The alt sheet holds whole palettes back to back, e.g. 8 base colors and 32 alt pixels
        // give 4 palettes; integer division drops any partial trailing palette.
        mNumPalettes = mSpriteColorsAlt.Length / mSpriteColors.Length;
        mColorsInPalette = mSpriteColors.Length;
    }
    private Color[] mSpriteColors;
    private Color[] mSpriteColorsAlt;
    private SpriteRenderer mSpriteRenderer;
    private Image mUiImage;

    public ColorSwapper(SpriteRenderer sprite, Texture2D basePaletteLoc, Texture2D paletteAlts)
    {
        mSpriteRenderer = sprite;
        InitColorSwapTex();

        mSpriteColors = basePaletteLoc.GetPixels();
        mSpriteColorsAlt = paletteAlts.GetPixels();
        mNumPalettes = mSpriteColorsAlt.Length / mSpriteColors.Length;
        mColorsInPalette = mSpriteColors.Length;
    }

    ~ColorSwapper()
    {
    }

    /// <summary>
    /// Changes the palette to the skin id passed in
    /// </summary>
    public void ChangePalette(int skin)
    {
        if (skin >= mNumPalettes)
        {
            Debug.LogWarning("Tried to change a palette to a skin we don't have");
            return;
        }

        // this loop assumes that mSpriteColors contains the collection of "pixelmap" or "patches" of pixels.

        // we run through all of the pixel groups we needed to swap out
        for (int i = 0; i < mSpriteColors.Length; i++)
        {
            // Palettes are read from the end of the alt sheet, so skin 0 is the last block. With 4
            // palettes of 8 colors, skin 1 reads from index 3*8 - 1*8 = 16.
            SwapColor(
                Utility.RoundToInt(mSpriteColors[i].r * 255.0f), // we pull out the color of the main texture pixels
                mSpriteColorsAlt[
                    Utility.RoundToInt((mNumPalettes - 1) * mColorsInPalette - skin * mColorsInPalette) +
                    i]
            );
        }

        // Apply uploads all the SetPixel changes in one go; until it runs, the swap is not
        // visible.
        mColorSwapTex.Apply();
    }


    /// <summary>
    /// The index is a static value. It is the bytevalue of the red color in the spritesheets we use to 
    /// determine what colors we are swapping between.
    /// </summary>
    /// <param name="index">*Index is a static byte value that represents the clothing, skin, eyes points on the spritesheet. This info is why we can't have 2 people with the same hair/skin by design.</param>
    public void SwapColor(int index, Color color)
    {
        // index must be in 0 to 255 to land inside the 256-wide lookup texture.
        mColorSwapTex.SetPixel(index, 0, color);
    }

    private void InitColorSwapTex()
    {
        Texture2D tex = new Texture2D(256, 1, TextureFormat.RGBA32, false, false);
        // Point filtering stops a lookup from blending with neighboring palette entries.
        tex.filterMode = FilterMode.Point;
        for (int i = 0; i < tex.width; i++)
        {
            // Every entry starts as transparent black until a palette is applied.
            tex.SetPixel(i, 0, new Color(0f, 0f, 0f, 0f));
        }
        tex.Apply();

        if (mSpriteRenderer != null)
        {
            mSpriteRenderer.material.SetTexture("_SwapTex", tex);
        }
        else
        {
            mUiImage.material.SetTexture("_SwapTex", tex);
        }

        mColorSwapTex = tex;
    }
}
