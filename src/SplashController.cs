/*
 * Centers the first GUITexture found on screen, waits waitTime seconds, then loads the scene at
 * levelToLoadIndex.
 */
using System.Collections;
using UnityEngine;

public class SplashController : MonoBehaviour
{
    public float waitTime = 4.0f;
    public int levelToLoadIndex = 1;
    
	IEnumerator Start()
	{
		GUITexture texture = (GUITexture)FindObjectOfType(typeof(GUITexture));
		if(texture != null)
		{
			Rect pixelInset = texture.pixelInset;
			float dWidth, dHeight;
			// Leftover screen space is split evenly; an 800-wide screen and a 200-wide inset give
			// x = 300.
			dWidth = Screen.width - texture.pixelInset.width;
			dHeight = Screen.height - texture.pixelInset.height;
			pixelInset.x = dWidth / 2;
			pixelInset.y = dHeight / 2;
			texture.pixelInset = pixelInset;
			Debug.Log(texture.pixelInset);
		}
		
		yield return new WaitForSeconds(waitTime);
		Application.LoadLevel(this.levelToLoadIndex);
    }
	

}
