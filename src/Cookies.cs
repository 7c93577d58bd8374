/*
 * Routes the app at start-up from the URI returned by AndroidLauncher: a .jpg goes to the
 * CameraCardboard scene and any other file to SelectMode, with the path and mode saved in
 * PlayerPrefs. With no URI, it loads Splash if consent was saved, or else shows the consent panel,
 * whose buttons Update picks by raycast.
 */
using UnityEngine;

public class Cookies : MonoBehaviour {

	public GameObject go;
	private RaycastHit hit;
	private Ray ray;
	public LayerMask layer;
	private Camera camera;

	public GameObject panelCookies;
	public GameObject loading;

	string uri;

	void Start () {

		panelCookies.SetActive (false);
		loading.SetActive (false);
		uri = AndroidLauncher.getLauncherURI ();

		if (uri != null) {
			// Decoding happens before the extension test, so the test and the saved path both see
			// the decoded text.
			uri = System.Uri.UnescapeDataString (uri);
			Debug.Log (uri);

			if (uri.EndsWith(".jpg", System.StringComparison.OrdinalIgnoreCase)) 
			{
				loading.SetActive (true);
				// Drops the first 7 characters, the URI scheme prefix file://, and keeps the path.
				uri = uri.Substring (7, uri.Length - 7);
				PlayerPrefs.SetString ("SelectedFile", uri);
				PlayerPrefs.SetString ("BrowserMode", "Gallery");
				Application.LoadLevel ("CameraCardboard");
			} 
			else 
			{
				PlayerPrefs.SetString ("FileName", System.IO.Path.GetFileName (uri));
				PlayerPrefs.SetString ("SelectedFile", uri);
				PlayerPrefs.SetString ("BrowserMode", "Gallery");
				Application.LoadLevel ("SelectMode");
			}
		}

		else 
		{
			// The camera is set only in this branch, and Update needs it for its raycast.
			camera = GameObject.Find ("Camera").GetComponent<Camera> ();

			if (PlayerPrefs.GetInt ("Cookies") == 1) 
			{
				panelCookies.SetActive (false);
				Application.LoadLevel ("Splash");
			} 
			else 
			{
				panelCookies.SetActive (true);
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown (KeyCode.Mouse0)) 
		{
			ray = camera.ScreenPointToRay (Input.mousePosition);

			// Only colliders on the masked layers within 1000 units count as hits.
			if (Physics.Raycast (ray.origin, ray.direction, out hit, 1000f, layer)) {
				go = hit.collider.gameObject;
				Click();
			}
		}
	}

	void Click()
	{
		// Buttons are told apart by GameObject name, and saving Cookies as 1 makes later starts
		// skip the panel.
		if (go.name == "Continue") {
			PlayerPrefs.SetInt ("Cookies", 1);
			Application.LoadLevel ("Splash");
		}

		if (go.name == "MoreInfo") {
			Application.OpenURL ("http://studio.example/privacy-policy/");
		}
	}
}
