/*
 * Draws a title, help labels and two corner watermark textures, and quits the player when Q is
 * pressed.
 */
using UnityEngine;

public class WatermarkTwoPaths : MonoBehaviour {

    public Texture watermarkLeft,
                   watermarkRight;
    public string title;
    public GUISkin skin;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            Quit();
        }
    }

    private void Quit()
    {
        // Application.ExternalCall asks the hosting web page to run its QuitUnityPlayer function.
        Application.ExternalCall("QuitUnityPlayer");
    }

    void OnGUI()
    {
        GUI.skin = skin;

        // The second argument names a style that is looked up in the assigned skin.
        GUILayout.Label(title, "title");

        GUILayout.Label("'TAB' or 'P' to toggle settings menu");
        GUILayout.Label("'Q' to Quit");

        if (Screen.fullScreen)
        {
            GUI.DrawTexture(new Rect(0, Screen.height - watermarkLeft.height, watermarkLeft.width, watermarkLeft.height), watermarkLeft, ScaleMode.ScaleToFit, true, 0);
            GUI.DrawTexture(new Rect(Screen.width - watermarkRight.width, Screen.height - watermarkRight.height, watermarkRight.width, watermarkRight.height), watermarkRight, ScaleMode.ScaleToFit, true, 0);
        }
        else
        {
            // In a window each watermark is drawn at half size: a 256 by 128 texture becomes a 128
            // by 64 rectangle at the bottom left, with its top at Screen.height - 64.
            GUI.DrawTexture(new Rect(0, Screen.height - watermarkLeft.height * 0.5f, watermarkLeft.width * 0.5f, watermarkLeft.height * 0.5f), watermarkLeft, ScaleMode.ScaleToFit, true, 0);
            GUI.DrawTexture(new Rect(Screen.width - watermarkRight.width * 0.5f, Screen.height - watermarkRight.height * 0.5f, watermarkRight.width * 0.5f, watermarkRight.height * 0.5f), watermarkRight, ScaleMode.ScaleToFit, true, 0);
        }
    }
}
