/*
 * Captures a screenshot with a real alpha channel and saves it as a PNG. It renders the main
 * camera once on black and once on white, then solves for each pixel's alpha. The static helper
 * class does the capture. The `MonoBehaviour` calls it when X is pressed, after waiting for end of
 * frame so the frame's rendering is finished before pixels are read. The camera's clear flags and
 * background are restored afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// This class contains a method that captures screenshots with transparency by rendering
// the main camera once against black and once against white and deriving the alpha channel.

public class zzTransparencyCapture
{
	public static Texture2D capture(Rect pRect) {

		Camera camera = Camera.main;
		Texture2D backupResult,
					blackshot, whiteshot, result;
		CameraClearFlags backupCameraClearFlags = camera.clearFlags;
		Color backupBackgroundColor = camera.backgroundColor;


		// A solid clear colour makes the background exactly black and then exactly white, so the
		// only difference between the two shots comes from transparency.
		camera.clearFlags = CameraClearFlags.SolidColor;
		camera.backgroundColor = Color.black;
		camera.Render();
		blackshot = captureView (pRect);

		camera.backgroundColor = Color.white;
		camera.Render();
		whiteshot = captureView (pRect);


		// The white shot's texture is reused as the result. Pixels whose black-shot colour equals
		// `Color.clear` keep their white-shot value.
		for(int x = 0; x <whiteshot.width; x++) {
			for (int y = 0; y <whiteshot.height; y++) {
				Color colorWhenBlack = blackshot.GetPixel(x, y);
				Color colorWhenWhite = whiteshot.GetPixel(x, y);
				if (colorWhenBlack != Color.clear) {
					whiteshot.SetPixel (x, y, getColor (colorWhenBlack, colorWhenWhite));
				}
			}
		}
		whiteshot.Apply ();


		backupResult = whiteshot;


		// Only the black shot is freed here; the white shot is returned and the caller owns it.
		GameObject.DestroyImmediate(blackshot);


		camera.backgroundColor = backupBackgroundColor;
		camera.clearFlags = backupCameraClearFlags;


		return result = backupResult;
	}

	public static Texture2D captureScreenshot() {
		return capture (new Rect(0, 0, Screen.width, Screen.height));
	}

	public static void captureScreenshot(string pFileName) {
		Texture2D snapshot = captureScreenshot();

		// The `finally` block frees the texture even if creating or writing the file fails.
		try {
			using (FileStream fStream = new FileStream(pFileName, FileMode.Create)) {

				BinaryWriter writer = new BinaryWriter(fStream);
				writer.Write(snapshot.EncodeToPNG());

			}
		} finally {

			GameObject.DestroyImmediate(snapshot);
		}
	}

	/// <summary>
	/// On black, a pixel reads a·c; on white it reads a·c + (1 − a). Alpha is therefore 1 + black −
	/// white, and the colour is black / alpha. For example, a red of 0.3 on black and 0.5 on white
	/// gives alpha 0.8 and colour 0.375. Alpha is taken from the red channel only.
	/// </summary>
	private static Color getColor(Color pColorWhenBlack, Color pColorWhenWhite) {
		float alpha = getAlpha (pColorWhenBlack.r, pColorWhenWhite.r);
		return new Color (
			pColorWhenBlack.r / alpha,
			pColorWhenBlack.g / alpha, 
			pColorWhenBlack.b / alpha, 
			alpha);
	}

	private static float getAlpha(float pColorWhenZero, float pColorWhenOne) {
		return  1 + pColorWhenZero - pColorWhenOne;
	}

	private static Texture2D captureView(Rect pRect) {
		// `ReadPixels` copies from the current render target starting at the rect's corner into a
		// new ARGB32 texture without mipmaps.
		Texture2D result = new Texture2D((int)pRect.width, (int)pRect.height, TextureFormat.ARGB32, false);
		result.ReadPixels(pRect, 0, 0, false);
		return result;
	}
}


public class TransparencyCaptureToFile_modded : MonoBehaviour
{

	public string NameOfScreenCaptureFile;

	public IEnumerator capture() {
		yield return new WaitForEndOfFrame();


		// The path is relative to the working directory, and the file name comes from the
		// inspector field.
		zzTransparencyCapture.captureScreenshot("Assets/UI/Splash/ImitateParticles/" + NameOfScreenCaptureFile + ".png");
	}

	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.X)) {
			StartCoroutine(capture());
		}
	}
}
