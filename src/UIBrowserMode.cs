/*
 * Drives a menu screen that slides between a mode-selection panel, a gallery-picker panel and a
 * settings panel, and leaves it by loading another scene. Start restores every setting from
 * PlayerPrefs into the widgets before attaching their listeners, then each widget handler writes
 * its change straight back to PlayerPrefs. Button presses all funnel into Click, which starts
 * paired slide coroutines or opens the Android picker. Picker results arrive through static
 * PickerEventListener events subscribed in Start and removed in OnDisable; a chosen file's path is
 * stored in PlayerPrefs for the next scene to read.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ImageVideoContactPicker;
using System.IO;

public class UIBrowserMode : MonoBehaviour {
	public Button gallery;
	public Button browse;
	public Button video;
	public Button image;
	public Button back;

	public Button backPicker;

	public Button settings;
	public Button backSettings;

	public GameObject panelPicker;
	public GameObject panelSelectMode;
	public GameObject panelSettings;

	public GameObject loading;

	public GameObject giroscopio;

	public Toggle vrControl;
	public Toggle trueColor;
	public Toggle imageSettings;

	public Toggle lensDistortion;
	public Toggle hardwareAcceleration;

	public Button previousVideoMode;
	public Button nextVideoMode;

	public Button previousPlayingMode;
	public Button nextPlayingMode;

	/// <summary>
	/// Index into videoModes, kept within 0..2 by the wraparound in Click.
	/// </summary>
	private int vm;
	/// <summary>
	/// Index into playingModes, kept within 0..1 by the wraparound in Click.
	/// </summary>
	private int pm;

	private GameObject currentVideoMode;
	private GameObject currentVideoModeDescription;

	private GameObject currentPlayingMode;
	private GameObject currentPlayingModeDescription;

	private string[] videoModes = {"FORMAT:RGB24","FORMAT:RGB16","FORMAT:YUV"};
	/// <summary>
	/// Parallel to videoModes: the same index selects a label and its description.
	/// </summary>
	private string[] videoModesDescription = {"Best quality","","Best performance"};

	private string[] playingModes = {"MODE:LITE","MODE:FULL"};
	private string[] playingModesDescription = {"Max performance, no codecs, no subtitles","All options"};

	public Slider networkCaching;
	public Text networkCachingText;
	
	void Start () {
		
		PlayerPrefs.SetString ("SelectedSubtitle", null);

		loading.SetActive (false);

		// Without a gyroscope the warning object fades in and out for as long as this screen is
		// active.
		if (!SystemInfo.supportsGyroscope) {
			StartCoroutine (NoGiroscopio ());
		}

		gallery.onClick.AddListener (()=>Click(gallery));
		browse.onClick.AddListener (()=>Click(browse));

		video.onClick.AddListener (()=>Click(video));
		image.onClick.AddListener (()=>Click(image));

		back.onClick.AddListener (()=>Click(back));

		backPicker.onClick.AddListener (()=>Click(backPicker));

		settings.onClick.AddListener (()=>Click(settings));
		backSettings.onClick.AddListener (()=>Click(backSettings));

		previousVideoMode.onClick.AddListener (()=>Click(previousVideoMode));
		nextVideoMode.onClick.AddListener (()=>Click(nextVideoMode));

		previousPlayingMode.onClick.AddListener (()=>Click(previousPlayingMode));
		nextPlayingMode.onClick.AddListener (()=>Click(nextPlayingMode));

		PickerEventListener.onImageSelect += OnImageSelect;
		PickerEventListener.onImageLoad += OnImageLoad;
		PickerEventListener.onVideoSelect += OnVideoSelect;
		PickerEventListener.onError += OnError;
		PickerEventListener.onCancel += OnCancel;

		// Each widget's stored value is applied before its listener is added, so the startup
		// assignment does not call a handler that would flip and rewrite the stored preference.
		int vrOn = PlayerPrefs.GetInt ("VRControl", 0);
		if (vrOn == 1) {
			vrControl.isOn = true;
		} else {
			vrControl.isOn = false;
		}
		vrControl.onValueChanged.AddListener (VRControl);

		trueColor.isOn = PlayerPrefs.GetInt ("TrueColor", 1) == 1;
		trueColor.onValueChanged.AddListener (TrueColor);

		// Defaults to 1, the middle entry (RGB16), when no mode has been saved yet.
		vm = PlayerPrefs.GetInt ("VideoMode",1);
		currentVideoMode = GameObject.Find ("CurrentVideoMode");
		currentVideoModeDescription = GameObject.Find ("CurrentVideoModeDescription");
		currentVideoMode.GetComponent<Text> ().text = videoModes [vm];
		currentVideoModeDescription.GetComponent<Text> ().text = videoModesDescription [vm];

		// Defaults to 1, MODE:FULL.
		pm = PlayerPrefs.GetInt ("PlayingMode",1);
		currentPlayingMode = GameObject.Find ("CurrentPlayingMode");
		currentPlayingModeDescription = GameObject.Find ("CurrentPlayingModeDescription");
		currentPlayingMode.GetComponent<Text> ().text = playingModes [pm];
		currentPlayingModeDescription.GetComponent<Text> ().text = playingModesDescription [pm];

		int imageOn = PlayerPrefs.GetInt ("ImageSettings", 1);
		if (imageOn == 1) {
			imageSettings.isOn = true;
			GameObject.Find ("ImageSettingsDescription").GetComponent<Text>().text = "Disable to increase performance";
		} else {
			imageSettings.isOn = false;
			GameObject.Find ("ImageSettingsDescription").GetComponent<Text>().text = "Brightness, Color and Contrast settings";
		}
		imageSettings.onValueChanged.AddListener (ImageSettings);

		int lensOn = PlayerPrefs.GetInt ("LensDistortion", 1);
		if (lensOn == 1) {
			lensDistortion.isOn = true;
			GameObject.Find ("LensDistortionDescription").GetComponent<Text>().text = "Disable to increase performance";
		} else {
			lensDistortion.isOn = false;
			GameObject.Find ("LensDistortionDescription").GetComponent<Text>().text = "Real time lens correction";
		}
		lensDistortion.onValueChanged.AddListener (LensDistortion);

		// Defaults to 3, shown as "3s".
		networkCaching.value = PlayerPrefs.GetFloat ("NetworkCaching", 3);
		networkCachingText.text = networkCaching.value.ToString() + "s";
		networkCaching.onValueChanged.AddListener (NetworkCaching);

		int hwOn = PlayerPrefs.GetInt ("HardwareAcceleration", 1);
		if (hwOn == 1) {
			hardwareAcceleration.isOn = true;
			GameObject.Find ("HWDescription").GetComponent<Text>().text = "Disable if there is pixelation or artifacts";
		} else {
			hardwareAcceleration.isOn = false;
			GameObject.Find ("HWDescription").GetComponent<Text>().text = "Enable to increase performance";
		}
		hardwareAcceleration.onValueChanged.AddListener (HardwareAcceleration);

	}

	/// <summary>
	/// The bool argument is ignored: the new state is the inverse of the stored value, written to
	/// PlayerPrefs and mirrored onto the toggle.
	/// </summary>
	void VRControl(bool toogle)
	{
		if (PlayerPrefs.GetInt ("VRControl", 0) == 0) {
			PlayerPrefs.SetInt ("VRControl", 1);
			vrControl.isOn = true;
		} else {
			PlayerPrefs.SetInt ("VRControl", 0);
			vrControl.isOn = false;
		}
	}

	/// <summary>
	/// Same flip-and-mirror pattern, but this key defaults to 1 (on) when unset.
	/// </summary>
	void TrueColor(bool toogle)
	{
		if (PlayerPrefs.GetInt ("TrueColor", 1) == 0) {
			PlayerPrefs.SetInt ("TrueColor", 1);
			trueColor.isOn = true;
		} else {
			PlayerPrefs.SetInt ("TrueColor", 0);
			trueColor.isOn = false;
		}
	}

	/// <summary>
	/// Also swaps the description text so it always matches the new state, as Start does on load.
	/// </summary>
	void ImageSettings(bool toogle)
	{
		if (PlayerPrefs.GetInt ("ImageSettings", 1) == 0) {
			PlayerPrefs.SetInt ("ImageSettings", 1);
			imageSettings.isOn = true;
			GameObject.Find ("ImageSettingsDescription").GetComponent<Text>().text = "Disable to increase performance";
		} else {
			PlayerPrefs.SetInt ("ImageSettings", 0);
			imageSettings.isOn = false;
			GameObject.Find ("ImageSettingsDescription").GetComponent<Text>().text = "Brightness, Color and Contrast settings";
		}
	}

	void LensDistortion(bool toogle)
	{
		if (PlayerPrefs.GetInt ("LensDistortion", 1) == 0) {
			PlayerPrefs.SetInt ("LensDistortion", 1);
			lensDistortion.isOn = true;
			GameObject.Find ("LensDistortionDescription").GetComponent<Text>().text = "Disable to increase performance";
		} else {
			PlayerPrefs.SetInt ("LensDistortion", 0);
			lensDistortion.isOn = false;
			GameObject.Find ("LensDistortionDescription").GetComponent<Text>().text = "Real time lens correction";
		}
	}

	/// <summary>
	/// The slider's current value is used for the label, so it matches the value just stored.
	/// </summary>
	void NetworkCaching(float value)
	{
		PlayerPrefs.SetFloat ("NetworkCaching", value);
		networkCachingText.text = networkCaching.value.ToString() + "s";
	}

	void HardwareAcceleration(bool toogle)
	{
		if (PlayerPrefs.GetInt ("HardwareAcceleration", 1) == 0) {
			PlayerPrefs.SetInt ("HardwareAcceleration", 1);
			hardwareAcceleration.isOn = true;
			GameObject.Find ("HWDescription").GetComponent<Text>().text = "Disable if there is pixelation or artifacts";
		} else {
			PlayerPrefs.SetInt ("HardwareAcceleration", 0);
			hardwareAcceleration.isOn = false;
			GameObject.Find ("HWDescription").GetComponent<Text>().text = "Enable to increase performance";
		}
	}

	/// <summary>
	/// Alpha rises from 0 to about 1 over roughly one second of frame time, holds for one second,
	/// then falls back below 0. The coroutine then starts a fresh copy of itself, so the fade
	/// repeats until the object is disabled or destroyed.
	/// </summary>
	IEnumerator NoGiroscopio()
	{
		float t = 0;
		while (t<1) {
			giroscopio.GetComponent<CanvasGroup>().alpha = t;
			t+=Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForSeconds (1f);
		
		while (t>0) {
			giroscopio.GetComponent<CanvasGroup>().alpha = t;
			t-=Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		StartCoroutine (NoGiroscopio ());
	}

	void Update()
	{
		// On Android the system back button is reported as Escape, so it returns to the main menu.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.LoadLevel ("MainMenu");
		}
	}

	/// <summary>
	/// Identifies the pressed button by reference, since every listener passes its own button here.
	/// </summary>
	void Click(Button go)
	{
		if (go == gallery) {
			// Slide-out and slide-in run as separate coroutines in the same frame, so the two
			// panels move together.
			StartCoroutine (PanelFuera (panelSelectMode));
			StartCoroutine (PanelDentro (panelPicker));
		}

		if (go == browse) {
			Application.LoadLevel ("Browser");
		}

		if (go == video) {
			AndroidPicker.BrowseVideo ();
		}

		if (go == image) {
			AndroidPicker.BrowseImage ();
		}

		if (go == back) {
			Application.LoadLevel ("MainMenu");
		}

		if (go == backPicker) {
			StartCoroutine (PanelFuera (panelPicker));
			StartCoroutine (PanelDentro (panelSelectMode));
		}

		if (go == settings) {
			StartCoroutine (PanelFuera (panelSelectMode));
			StartCoroutine (PanelDentro (panelSettings));
		}

		if (go == backSettings) {
			StartCoroutine (PanelFuera (panelSettings));
			StartCoroutine (PanelDentro (panelSelectMode));
		}

		if (go == previousVideoMode) {
			// Wraps backwards: from 0, vm becomes -1 and is reset to 2, the last of the three
			// formats.
			vm--;
			if (vm<0) {
				vm = 2;
			}
			PlayerPrefs.SetInt("VideoMode",vm);
			currentVideoMode.GetComponent<Text>().text = videoModes[vm];
			currentVideoModeDescription.GetComponent<Text>().text = videoModesDescription[vm];
		}

		if (go == nextVideoMode) {
			// Wraps forwards: from 2, vm becomes 3 and is reset to 0.
			vm++;
			if (vm>2) {
				vm = 0;
			}
			PlayerPrefs.SetInt("VideoMode",vm);
			currentVideoMode.GetComponent<Text>().text = videoModes[vm];
			currentVideoModeDescription.GetComponent<Text>().text = videoModesDescription[vm];
		}

		if (go == previousPlayingMode) {
			// Only two playing modes exist, so stepping back from 0 lands on 1.
			pm--;
			if (pm<0) {
				pm = 1;
			}
			PlayerPrefs.SetInt("PlayingMode",pm);
			currentPlayingMode.GetComponent<Text>().text = playingModes[pm];
			currentPlayingModeDescription.GetComponent<Text>().text = playingModesDescription[pm];
		}

		if (go == nextPlayingMode) {
			pm++;
			if (pm>1) {
				pm = 0;
			}
			PlayerPrefs.SetInt("PlayingMode",pm);
			currentPlayingMode.GetComponent<Text>().text = playingModes[pm];
			currentPlayingModeDescription.GetComponent<Text>().text = playingModesDescription[pm];
		}
	}

	/// <summary>
	/// Each frame lerps from the panel's current position, not its start, toward x = 1000 with a
	/// factor t that grows from 0 to 0.5. The motion therefore eases out over about half a second.
	/// The final assignment snaps it exactly to the target, because the loop ends before it gets
	/// there.
	/// </summary>
	IEnumerator PanelFuera(GameObject go)
	{
		float t = 0;
		Vector3 finalPos = new Vector3(1000,0,0);
		while(t<.5)
		{
			go.transform.localPosition = Vector3.Lerp(go.transform.localPosition,finalPos,t);
			t+=Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		go.transform.localPosition = finalPos;
	}

	/// <summary>
	/// Mirror of PanelFuera, easing the panel back to the local origin.
	/// </summary>
	IEnumerator PanelDentro(GameObject go)
	{
		float t = 0;
		Vector3 finalPos = new Vector3 (0, 0, 0);
		while (t < .5) {
			go.transform.localPosition = Vector3.Lerp (go.transform.localPosition, finalPos,t);
			t += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}
		go.transform.localPosition = finalPos;
	}

	void OnEnable ()
	{
	}

	/// <summary>
	/// The picker events are static, so this removes the handlers added in Start; otherwise they
	/// would keep calling into this object after it is gone.
	/// </summary>
	void OnDisable ()
	{
		PickerEventListener.onImageSelect -= OnImageSelect;
		PickerEventListener.onImageLoad -= OnImageLoad;
		PickerEventListener.onVideoSelect -= OnVideoSelect;
		PickerEventListener.onError -= OnError;
		PickerEventListener.onCancel -= OnCancel;
	}

	/// <summary>
	/// Shows the loading indicator and records the image path and the "Gallery" source before the
	/// camera scene is loaded.
	/// </summary>
	void OnImageSelect (string imgPath)
	{
		loading.SetActive (true);
		PlayerPrefs.SetString ("SelectedFile", imgPath);
		PlayerPrefs.SetString ("BrowserMode", "Gallery");
		StartCoroutine (CargarImagen ());
		Debug.Log ("Image Location : " + imgPath);
	}

	void OnImageLoad (string imgPath, Texture2D tex)
	{
		Debug.Log ("Image Location : " + imgPath);
	}

	void OnVideoSelect (string vidPath)
	{
		PlayerPrefs.SetString ("SelectedFile", "file://" + vidPath);
		PlayerPrefs.SetString ("FileName",Path.GetFileName(vidPath));
		PlayerPrefs.SetString ("BrowserMode", "Gallery");
		Application.LoadLevel ("SelectMode");
		Debug.Log ("Video Location : " + vidPath);
	}

	void OnError (string errorMsg)
	{
		Debug.Log ("Error : " + errorMsg);
	}

	void OnCancel ()
	{
		Debug.Log ("Cancel by user");
	}

	/// <summary>
	/// The short wait lets the loading indicator enabled in OnImageSelect appear before the scene
	/// switch blocks.
	/// </summary>
	IEnumerator CargarImagen()
	{
		yield return new WaitForSeconds (.05f);
		Application.LoadLevel ("CameraCardboard");
	}
}
