using UnityEngine;
using System;

/// <summary>
/// Full-screen fade overlay that survives scene loads. Show fades a splash image in over black and
/// Hide fades it out. Each runs its callback once, when the fade finishes.
/// </summary>
public class LoadingScreen : MonoBehaviour {

	//singleton instance
	private static LoadingScreen Instance = null;

    private float alpha = 0f;

	public Texture2D texture;
    private Texture2D bg;

	private enum Direction {
		FadeIn = 0,
		FadeOut = 1
	};

	private Direction FadeDirection { get; set; }
	private Action Action { get; set; }

	void Awake () {
		// The most recent Awake becomes the instance. Show and Hide do nothing until one exists.
		Instance = this;
		FadeDirection = Direction.FadeOut;

        // Set up black background
        bg = new Texture2D(1,1);
        bg.SetPixel(0, 0, Color.black);
        bg.wrapMode = TextureWrapMode.Repeat;
        bg.Apply();

		DontDestroyOnLoad (this);
	}

	public static void Show(string splashImage, Action action)
	{
		if(null != Instance) // check to see if we created it
		{
			string texturePath = "Location_Splashes/" + splashImage;
			Debug.Log("Splash image: " + texturePath);
			Instance.texture = (Texture2D)Resources.Load(texturePath);
            Instance.Action = action;
			Instance.FadeDirection = Direction.FadeIn;
		}
	}

	public static void Hide(Action action)
	{
		if(null != Instance) // check to see if we created it
		{
			Instance.Action = action;
			Instance.FadeDirection = Direction.FadeOut;
		}
	}

	void Start () {

	}

	// Update is called once per frame
	void Update () {

        // Fade out background
		if (FadeDirection == Direction.FadeIn) {
			// Each fade takes one second: alpha moves by frame time, so at 60 fps it takes about
			// 60 frames.
			alpha = Mathf.Clamp(alpha + Time.deltaTime, 0f, 1f);
            // Clamp makes alpha land exactly on 1, so this equality test holds, also for a Show
            // while already shown. Clearing Action makes the callback run only once.
            if (alpha == 1f && null != Action)
            {
                Action();
				Action = null;
            }
		}
        // Fade in background
		if (FadeDirection == Direction.FadeOut) {
			alpha = Mathf.Clamp(alpha - Time.deltaTime, 0f, 1f);
            if (alpha == 0f && null != Action)
            {
                Action();
				Action = null;
            }
		}
		
	}

	void OnGUI()
	{
		if (alpha > 0f) {
			// Negative depth draws above other OnGUI layers. The 1x1 black texture fills the
			// screen behind the letterboxed splash.
			GUI.depth = -10;
			
			// Define the rectangle the texture will take up
			Rect r = new Rect(0, 0,Screen.width, Screen.height);
			
			// Set the alpha before drawing the texture
			GUI.color = new Color(1f, 1f, 1f, alpha);
            GUI.DrawTexture(r, bg);
			GUI.DrawTexture (r, texture, ScaleMode.ScaleToFit);			
		}
	}
}
