/*
 * Builds a texture from a TextAsset's encoded image bytes; LoadImage replaces the 0 by 0 starting
 * size.
 */
using UnityEngine;

public static class TextureCustom {
	// 画像データ(PNG)からテクスチャを作る
	public static Texture2D ToTexture2D(TextAsset t, FilterMode filterMode) {
		Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
		texture.LoadImage(t.bytes);
		texture.filterMode = filterMode;
		return texture;
	}
}
