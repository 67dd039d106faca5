/*
 * Builds a sprite from encoded image bytes: LoadImage resizes the 2x2 placeholder texture to the
 * image's size, and the sprite covers the whole texture, with its pivot at bottom centre and one
 * pixel per unit.
 */
using UnityEngine;

public class SpriteUtils 
{
	public static Sprite CreateSprite(byte[] bytes)
	{
		return CreateSprite(bytes, TextureFormat.RGB24, FilterMode.Bilinear);
	}

	public static Sprite CreateSprite(byte[] bytes, FilterMode filterMode)
	{
		return CreateSprite(bytes, TextureFormat.RGB24, filterMode);
	}

	public static Sprite CreateSprite(byte[] bytes, TextureFormat format)
	{
		return CreateSprite(bytes, format, FilterMode.Bilinear);
	}

	public static Sprite CreateSprite(byte[] bytes, TextureFormat format, FilterMode filterMode)
	{
		Texture2D texture = new Texture2D(2, 2, format, false);
		texture.filterMode = filterMode;
		texture.LoadImage(bytes);
		return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0), 1);
	}
}
