/*
 * In debug builds, shows the loaded scene name in upper case after the text mesh's starting text.
 * Other builds clear and hide the text. The starting text is captured once in Start, so reloads
 * replace the suffix rather than append to it.
 */
using System;
using UnityEngine;

public class ShowLevelName : MonoBehaviour
{
	public TextMesh textMesh;

	private string originalText = string.Empty;

	private void Start()
	{
		this.originalText = this.textMesh.text;
		if (Debug.isDebugBuild)
		{
			this.textMesh.renderer.enabled = Debug.isDebugBuild;
			this.textMesh.text = this.originalText + Application.loadedLevelName.ToUpper();
		}
		else
		{
			this.textMesh.text = string.Empty;
			this.textMesh.renderer.enabled = false;
		}
	}

	private void OnLevelWasLoaded(int levelIndex)
	{
		if (Debug.isDebugBuild)
		{
			this.textMesh.renderer.enabled = Debug.isDebugBuild;
			this.textMesh.text = this.originalText + Application.loadedLevelName.ToUpper();
		}
	}
}
