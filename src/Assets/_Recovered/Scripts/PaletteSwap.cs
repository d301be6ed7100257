/*
 * Recolors a sprite through a 256-wide, one-pixel-high lookup texture bound to its material's
 * _SwapTex. The skin, outfit and hair textures each hold one palette per row, and the top row is
 * the base palette. Each base color's red channel, times 255, picks a lookup column. UpdatePalette
 * writes the chosen row's colors into those columns, mapping every base red value to its
 * replacement color. The lookup texture must exist before any swap, so the constructor creates it
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaletteSwap {
    public PaletteSwap(SpriteRenderer sprite, Texture2D skin, Texture2D outfit, Texture2D hair) {
        this.mSpriteRenderer = sprite;
        this.InitColorSwapTex();
        Color[] skinPixels = skin.GetPixels();
        Color[] outfitPixels = outfit.GetPixels();
        Color[] hairPixels = hair.GetPixels();
        // Hair offers one fewer palette than it has rows, because UpdatePalette's index math never
        // reaches hair's top row.
        this.mNumHairPalettes = hair.height - 1;
        this.mColorsInHairPalette = hair.width;
        this.mNumOutfitPalettes = outfit.height;
        this.mColorsInOutfitPalette = outfit.width;
        this.mNumSkinPalettes = skin.height;
        this.mColorsInSkinPalette = skin.width;
        this.BuildPalette(skinPixels, this.mColorsInSkinPalette, out this.mSkin, out this.mSkinAlts);
        this.BuildPalette(outfitPixels, this.mColorsInOutfitPalette, out this.mOutfit, out this.mOutfitAlts);
        this.BuildPalette(hairPixels, this.mColorsInHairPalette, out this.mHair, out this.mHairAlts);
        List<Color> list = new List<Color>();
        // The copied hair colors leave out only the array's final pixel.
        for (int i = 0; i < this.mHairAlts.Length - 1; i++) {
            list.Add(this.mHairAlts[i]);
        }
        this.mHairAlts = list.ToArray();
    }

    public int NumHairPalettes {
        get {
            return this.mNumHairPalettes;
        }
    }

    public int NumOutfitPalettes {
        get {
            return this.mNumOutfitPalettes;
        }
    }

    public int NumSkinPalettes {
        get {
            return this.mNumSkinPalettes;
        }
    }

    /// <summary>
    /// Base colors are the last colorsInPalette pixels. Unity's GetPixels returns rows from bottom
    /// to top, so these pixels form the texture's top row. altColors is set to the whole incoming
    /// array.
    /// </summary>
    private void BuildPalette(Color[] colorArray, int colorsInPalette, out Color[] baseColors, out Color[] altColors) {
        baseColors = new Color[colorsInPalette];
        altColors = colorArray;
        int num = 0;
        for (int i = colorArray.Length - colorsInPalette; i < colorArray.Length; i++) {
            if (num >= colorsInPalette) {
                break;
            }
            baseColors[num++] = colorArray[i];
        }
    }

    /// <summary>
    /// Indices are flipped so that 0 means the topmost selectable row. With 4 skin rows, index 0
    /// becomes row 3 (the base row itself) and index 3 becomes row 0. A row's colors start at row
    /// times palette width in the alt array.
    /// </summary>
    public void UpdatePalette(int skinIndex, int outfitIndex, int hairIndex) {
        skinIndex = this.mNumSkinPalettes - skinIndex - 1;
        outfitIndex = this.mNumOutfitPalettes - outfitIndex - 1;
        hairIndex = this.mNumHairPalettes - hairIndex - 1;
        for (int i = 0; i < this.mSkin.Length; i++) {
            int num = Utility.RoundToInt((float)skinIndex * (float)this.mColorsInSkinPalette) + i;
            this.SwapColor(Utility.RoundToInt(this.mSkin[i].r * 255f), this.mSkinAlts[num]);
        }
        // Hair is skipped when the texture has only one row, because mNumHairPalettes is then 0.
        if (this.mNumHairPalettes > 0) {
            for (int j = 0; j < this.mHair.Length; j++) {
                int num2 = Utility.RoundToInt((float)hairIndex * (float)this.mColorsInHairPalette) + j;
                this.SwapColor(Utility.RoundToInt(this.mHair[j].r * 255f), this.mHairAlts[num2]);
            }
        }
        // Outfit is written last, so if base colors in different groups share a red value, the
        // outfit color wins that column.
        for (int k = 0; k < this.mOutfit.Length; k++) {
            int num3 = Utility.RoundToInt((float)outfitIndex * (float)this.mColorsInOutfitPalette) + k;
            this.SwapColor(Utility.RoundToInt(this.mOutfit[k].r * 255f), this.mOutfitAlts[num3]);
        }
        // A single Apply uploads all the SetPixel writes together.
        this.mColorSwapTex.Apply();
    }

    public void SwapColor(int index, Color color) {
        this.mColorSwapTex.SetPixel(index, 0, color);
    }

    private void InitColorSwapTex() {
        // Every column starts fully transparent. Point filtering stops neighboring columns from
        // blending when the texture is sampled.
        Texture2D texture2D = new Texture2D(256, 1, TextureFormat.RGBA32, false, false);
        texture2D.filterMode = FilterMode.Point;
        for (int i = 0; i < texture2D.width; i++) {
            texture2D.SetPixel(i, 0, new Color(0f, 0f, 0f, 0f));
        }
        texture2D.Apply();
        // Reading .material gives this renderer its own material instance, so the swap texture
        // does not spread to other sprites sharing the material.
        this.mSpriteRenderer.material.SetTexture("_SwapTex", texture2D);
        this.mColorSwapTex = texture2D;
    }

    private Texture2D mColorSwapTex;

    private int mNumHairPalettes;

    private int mColorsInHairPalette;

    private int mNumOutfitPalettes;

    private int mColorsInOutfitPalette;

    private int mNumSkinPalettes;

    private int mColorsInSkinPalette;

    private Color[] mSkin;

    private Color[] mOutfit;

    private Color[] mHair;

    private Color[] mSkinAlts;

    private Color[] mOutfitAlts;

    private Color[] mHairAlts;

    private SpriteRenderer mSpriteRenderer;
}
