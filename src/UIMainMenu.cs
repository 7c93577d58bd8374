/*
 * Wires the main menu's seven buttons to one dispatcher. Start gives each button a listener that
 * passes the button itself to Click, and Click compares it by reference against each field.
 * Depending on the match, it loads a scene, opens a URL, quits, or shares. Share builds an Android
 * send intent through the Java bridge and shows it in a system chooser. Separately, the Escape key
 * is polled every frame and quits the app.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIMainMenu : MonoBehaviour
{
    public Button play; 
    public Button facebook;
    public Button moreGames;
    public Button quit;
    public Button rate;
    public Button share;
    public Button pro;
    /// <summary>
    /// subject and body become the EXTRA_SUBJECT and EXTRA_TEXT of the share intent built in Share.
    /// </summary>
    string subject = "VR Video Player";
    string body = "https://play.google.com/store/apps/details?id=com.example.VRVideoPlayer";

    void Start()
    {
        // Each delegate captures its own button field, so Click can tell which one fired; every
        // field must be assigned in the Inspector before Start runs.
        play.onClick.AddListener(delegate { Click(play); });
        facebook.onClick.AddListener(delegate { Click(facebook); });
        moreGames.onClick.AddListener(delegate { Click(moreGames); });
        quit.onClick.AddListener(delegate { Click(quit); });
        rate.onClick.AddListener(delegate { Click(rate); });
        share.onClick.AddListener(delegate { Click(share); });
        pro.onClick.AddListener(delegate { Click(pro); });
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
    private void Click(Button go)
    {
        // These are separate ifs, not else-ifs, but a button equals at most one field unless the
        // same Button is assigned to two, so one branch runs per click.
        if(go == play)
        {
            Application.LoadLevel("BrowserMode");
        }
        if (go == facebook)
        {
            Application.OpenURL("https://www.facebook.com/VRVideoPlayer/");
        }
        if(go == moreGames)
        {
            Application.LoadLevel("MoreGames");
        }
        if(go == rate)
        {
            Application.OpenURL("market://details?id=com.example.VRVideoPlayer");
        }
        if(go == quit)
        {
            Application.Quit();
        }
        if(go == share)
        {
            Share();
        }
        if(go == pro)
        {
            Application.OpenURL("market://details?id=com.example.VRPlayerPRO");
        }
    }
    void Share()
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        // The Intent setters return the Intent itself, hence Call<AndroidJavaObject>; the returned
        // objects are discarded because the same intentObject is modified in place.
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
        AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // startActivity needs an Android Context, so the chooser is launched from Unity's current
        // activity; this path only works when running on Android.
        AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Via");
        currentActivity.Call("startActivity", jChooser);
    }
}
