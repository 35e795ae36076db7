/*
 * Keeps a name-to-sprite cache behind a lazily created singleton. The two cache methods look for
 * each name in memory, then for a file under Application.persistentDataPath, and otherwise start
 * an EasyRequest.GetImage download as a coroutine on the given MonoBehaviour. Topic images are
 * also written to disk after download, while question images stay only in memory. Loads finish
 * later, so getImage returns null for a name until its coroutine has stored the sprite.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ImageModel
{
	private static ImageModel instance;

	private Dictionary<string, Sprite> imageCache = new Dictionary<string, Sprite>();

	public static ImageModel Instance => instance ?? (instance = new ImageModel());

	public Sprite getImage(string name)
	{
		if (name == string.Empty || name == null)
		{
			return null;
		}
		if (imageCache.ContainsKey(name))
		{
			return imageCache[name];
		}
		return null;
	}

	public void cacheTopicImages(MonoBehaviour obj, List<string> names)
	{
		foreach (string name in names)
		{
			if (!checkCachedImage(obj, name))
			{
				obj.StartCoroutine(EasyRequest.GetImage(name, delegate(WWW req, string imgName)
				{
					cacheImage(req, imgName);
				}, null));
			}
		}
	}

	public void cacheQuestionImages(MonoBehaviour obj, List<string> names)
	{
		foreach (string name in names)
		{
			if (!checkCachedImage(obj, name))
			{
				obj.StartCoroutine(EasyRequest.GetImage(name, delegate(WWW req, string imgName)
				{
					cacheImage(req, imgName, saveToFile: false);
				}, null));
			}
		}
	}

	/// <summary>
	/// Builds a sprite over the whole texture with a centered pivot; an existing file is not
	/// overwritten.
	/// </summary>
	private void cacheImage(WWW req, string name, bool saveToFile = true)
	{
		Texture2D texture = req.texture;
		if (!(texture == null))
		{
			Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			imageCache[name] = sprite;
			if (saveToFile)
			{
				string fileName = name.Replace("/", "_");
				string filePath = Application.persistentDataPath + "/" + fileName;
				if (!File.Exists(filePath))
				{
					File.WriteAllBytes(filePath, req.bytes);
				}
			}
		}
	}

	/// <summary>
	/// Returns true once a file load has only started, so the sprite may not be cached yet.
	/// Replacing '/' with '_' means names such as a/b and a_b share one file.
	/// </summary>
	private bool checkCachedImage(MonoBehaviour obj, string name)
	{
		if (name == null || name == string.Empty || name == string.Empty)
		{
			return false;
		}
		if (imageCache.ContainsKey(name))
		{
			return true;
		}
		string fileName = name.Replace("/", "_");
		string filePath = Application.persistentDataPath + "/" + fileName;
		if (File.Exists(filePath))
		{
			obj.StartCoroutine(loadImageFromFile(filePath, name));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fills a fresh texture with LoadImageIntoTexture and destroys the texture read from the
	/// request before making the sprite.
	/// </summary>
	private IEnumerator loadImageFromFile(string filename, string cacheName)
	{
		WWW req = new WWW("file:///" + filename);
		yield return req;
		Texture2D texture = req.texture;
		if (texture)
		{
			Texture2D mainTexture = new Texture2D(2, 2);
			req.LoadImageIntoTexture(mainTexture);
			UnityEngine.Object.Destroy(texture);
			Sprite sprite = Sprite.Create(mainTexture, new Rect(0, 0, mainTexture.width, mainTexture.height), new Vector2(0.5f, 0.5f));
			imageCache[cacheName] = sprite;
		}
		else
		{
			UnityEngine.Debug.LogFormat("Error: failed to load an image from fname[{0}] and cacheName[{1}]", filename, cacheName);
		}
	}
}
